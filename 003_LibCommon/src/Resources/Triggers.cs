/*
 * Holds a loopback IPv4 address and converts a Packet, which wraps an Instruction array, to and
 * from JSON using Newtonsoft.Json default settings.
 */
using System.Net;
using Newtonsoft.Json;

namespace LibCommon.Resources
{
    public static class Triggers
    {

        public static IPAddress localhost = new IPAddress(new byte[] { 127, 0, 0, 1 });

        // 将 Packet 转换为 JSON 字符串
        public static string PacketToJson(Packet packet)
        {
            return JsonConvert.SerializeObject(packet);
        }

        // 将 JSON 字符串转换为 Packet
        public static Packet JsonToPacket(string json)
        {
            return JsonConvert.DeserializeObject<Packet>(json);
        }
    }

    public class Packet
    {
        public Instruction[] instructions;
    }
}
