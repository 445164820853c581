/*
 * Decodes a four-byte buffer into two fan speeds: the first two bytes become CurrentSpeed and the
 * remaining bytes TargetSpeed, each converted by Util.Bytes.Bytes2UShort.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Middleware.Base.Struct.FanSpeed
{
    public class FanSpeedConsultStruct
    {
        public UInt16 CurrentSpeed { get; set; }
        public UInt16 TargetSpeed { get; set; }

        public static explicit operator FanSpeedConsultStruct(byte[] src)
        {
            byte[] CurrentSpeed;
            byte[] TargetSpeed;
            FanSpeedConsultStruct result = new FanSpeedConsultStruct();
            Trace.Assert(src.Length == 4);
            CurrentSpeed = src.Take(2).ToArray();
            // Skip(2) keeps every byte after the first two, so this is exactly two bytes only when
            // the asserted length of four holds.
            TargetSpeed = src.Skip(2).ToArray();
            result.CurrentSpeed = global::Util.Bytes.Bytes2UShort(CurrentSpeed);
            result.TargetSpeed = global::Util.Bytes.Bytes2UShort(TargetSpeed);
            return result;
        }
    }
}
