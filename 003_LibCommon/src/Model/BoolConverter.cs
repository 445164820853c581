/*
 * Lets Json.NET read a bool from either a JSON boolean or an integer, and always writes it back as
 * the number 1 or 0. A bool sent out through this converter therefore comes back as an integer
 * token, and ReadJson accepts it.
 */
using System;
using Newtonsoft.Json;

namespace LibCommon.Model
{
    public class BoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Integer)
            {
                // Any nonzero integer reads as true: 2 or -1 give true, and 0 gives false.
                return Convert.ToInt32(reader.Value) != 0;
            }
            else if (reader.TokenType == JsonToken.Boolean)
            {
                return Convert.ToBoolean(reader.Value);
            }
            // Strings, nulls and every other token type end here with an exception, so a null in
            // the JSON can't be read into a bool through this converter.
            throw new JsonSerializationException("Unexpected token type: " + reader.TokenType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            bool boolValue = (bool)value;
            writer.WriteValue(boolValue ? 1 : 0); // Convert bool to int
        }
    }
}
