using System.Collections.Generic;
using LibCommon.Model.GamepadConfigBean;

namespace LibCommon.Utils
{
    /// <summary>
    /// Config version 2 and the new LED config. No version-2 button layout is written down
    /// anywhere, so those conversions are GamepadConfigUtilsV3's. The LED block is
    /// NewLedConfigBean in field order: version (2), type, loop start, loop end, loop time, light
    /// scale, RGB count, LED mode, reserve (11), then 16 groups of 10 units of R, G, B.
    /// </summary>
    public class GamepadConfigUtilsV2 : GamepadConfigUtilsV3
    {
        public const int LedGroupNum = 16;
        public const int LedUnitNum = 10;
        public const int LedHeadLength = 20;
        public const int LedConfigLength = LedHeadLength + LedGroupNum * LedUnitNum * 3;

        public static NewLedConfigBean ConvertLEDConfigByByte(List<byte> listByte)
        {
            if (listByte == null || listByte.Count < LedConfigLength)
            {
                return null;
            }
            var led = new NewLedConfigBean();
            led.Version = new[] { listByte[0], listByte[1] };
            led.Type = listByte[2];
            led.Loop_start = listByte[3];
            led.Loop_end = listByte[4];
            led.Loop_time = listByte[5];
            led.Light_scale = listByte[6];
            led.Rgb_num = listByte[7];
            led.LedMode = listByte[8];
            led.Reserve = listByte.GetRange(9, 11).ToArray();
            var groups = new LedGroup[LedGroupNum];
            int index = LedHeadLength;
            for (int i = 0; i < LedGroupNum; i++)
            {
                groups[i] = new LedGroup();
                for (int j = 0; j < LedUnitNum; j++)
                {
                    groups[i].Units[j] = new LedUnit { R = listByte[index], G = listByte[index + 1], B = listByte[index + 2] };
                    index += 3;
                }
            }
            led.LedGroups = groups;
            return led;
        }

        public static List<byte> ConvertByteByLedConfig(AllConfigBean config)
        {
            var list = new List<byte>();
            NewLedConfigBean led = config?.Basic?.NewLedConfig;
            if (led == null)
            {
                return list;
            }
            list.AddRange(led.Version ?? new byte[2]);
            list.Add(led.Type);
            list.Add(led.Loop_start);
            list.Add(led.Loop_end);
            list.Add(led.Loop_time);
            list.Add(led.Light_scale);
            list.Add(led.Rgb_num);
            list.Add(led.LedMode);
            list.AddRange(led.Reserve ?? new byte[11]);
            for (int i = 0; i < LedGroupNum; i++)
            {
                for (int j = 0; j < LedUnitNum; j++)
                {
                    LedUnit unit = led.LedGroups?[i]?.Units?[j];
                    list.Add(unit?.R ?? 0);
                    list.Add(unit?.G ?? 0);
                    list.Add(unit?.B ?? 0);
                }
            }
            return list;
        }
    }
}
