/*
 * Translates a gamepad's version-3 configuration between a flat byte packet and an AllConfigBean
 * object tree, and builds a default configuration for a device. ConvertGPConfigByByte cuts the
 * packet at fixed offsets and hands each slice to a private Get...ByListByte reader.
 * ConvertByteByGPConfig appends the output of the matching Get...List writers in one fixed order,
 * so the writer's section sizes and the reader's offsets must be changed together. The static
 * IsConverting flag and ProtorVersion are shared by all callers. ConvertKeyId and ConvertKeyString
 * hold the key-remapping rule used by the reader and by GetDefaultConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LibCommon.Common;
using LibCommon.Config;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using Newtonsoft.Json;

namespace LibCommon.Utils
{
    /// <summary>
    /// Every member is static. Apart from the fields below, the only outside state read is
    /// CurrentDeviceId, which the key-mapping code takes from GamepadConfigBase.
    /// </summary>
    public class GamepadConfigUtilsV3 : GamepadConfigBase
    {
        public static int MaxLengthEveryParcel = 10; //每个分包长度 字节
        /// <summary>
        /// Count of 0xFF filler bytes the writer puts right after the two config-random bytes. They
        /// fill packet offsets 227 to 229, so the macro block starts at 230, where the reader
        /// expects it.
        /// </summary>
        public static int ConfigRevNum = 3;
        /// <summary>
        /// Count of 0xFF filler bytes after the 16-byte name. They fill offsets 786 to 789, so the
        /// joystick extra data starts at 790, where the reader looks for it.
        /// </summary>
        public static int ConfigNameRevNum = 4;
        /// <summary>
        /// Count of 0xFF filler bytes after the 538-byte macro block. They fill offsets 768 and
        /// 769, ahead of the name at 770.
        /// </summary>
        public static int MacroRevNum = 2;
        /// <summary>
        /// Set from the second packet byte on each call to ConvertGPConfigByByte that gets past the
        /// guard, including calls whose version is not 3. It keeps the last value read.
        /// </summary>
        public static int ProtorVersion; //配置协议版本号
        /// <summary>
        /// Guard for ConvertGPConfigByByte: while it is true, further calls return null instead of
        /// parsing. It is a plain static field, read and set without a lock.
        /// </summary>
        private static bool IsConverting = false;

        /// <summary>
        ///     转换手柄数据报文
        /// </summary>
        /// <param name="listByte"></param>
        /// <returns></returns>
        public static AllConfigBean ConvertGPConfigByByte(List<byte> listByte)
        {
            // Null comes back both for an empty packet and for a call made while another
            // conversion is still running.
            if (IsConverting || listByte.Count == 0)
            {
                return null;
            }
            IsConverting = true;
            try
            {
            AllConfigBean config = new AllConfigBean();
            // The second byte is the part GetConfigVersionByListByte prints before the dot. Only 3
            // is parsed; any other value returns a bare AllConfigBean with none of its sections
            // filled here.
            ProtorVersion = listByte[1];
            if (ProtorVersion == 3)
            {
                // Offsets used below: 0 version, 2 length, 3 LED, 13 keys, 109 joysticks, 123
                // trigger curves, 137 motion, 145 motor, 154 trigger motor, 183 lunpan, 185 auto
                // trigger, 225 random, 230 macros, 770 name, 790 joystick extra, 820 macro cycles,
                // 830 motion curve.
                config.Version = GetConfigVersionByListByte(listByte.GetRange(0, 2)); //版本号
                config.PackageLength = GetPackageLength(listByte.GetRange(2, 1)); //配置长度
                // GetRange throws when a fixed range runs past the end of the packet, and the name
                // alone needs at least 786 bytes. Every packet must therefore reach past the name.
                config.Name = GetConfigNameByListByte(listByte.GetRange(770, 16)); //名称
                config.Basic = GetBasicByListByte(listByte.GetRange(3, 10), listByte.GetRange(145, 9),
                    listByte.GetRange(183, 2)); //基本设置映射
                config.KeyMapping = GetKeyMappingByListByte(listByte.GetRange(13, 96)); //键位映射
                // The tail sections are read only when the packet is longer than their start
                // offset. Otherwise an empty list is passed, and the reader leaves those fields as
                // constructed.
                config.JoyMapping = GetJoyMappingByListByte(listByte.GetRange(109, 14),
                    listByte.Count > 790
                        ? listByte.GetRange(790, 24)
                        : new List<byte>()); //摇杆映射
                // The slices are passed as curve bytes at 123, auto trigger at 185, then trigger
                // motor at 154, which is not the order in which they sit in the packet.
                config.TriggerMapping = GetTriggerMappingByListByte(listByte.GetRange(123, 14),
                    listByte.GetRange(185, 40), listByte.GetRange(154, 29)); //扳机映射
                // Packets built by ConvertByteByGPConfig end at offset 830 at most, so the motion
                // curve is only filled from packets that carry more bytes than that writer
                // produces.
                config.MotionMapping = GetMotionMappingByListByte(listByte.GetRange(137, 8),
                    listByte.Count > 830
                        ? listByte.GetRange(830, 6)
                        : new List<byte>()); //陀螺仪映射
                // Only the first five cycle bytes are read, one per possible macro slot. The
                // writer pads that section to 10 bytes with 0xFF.
                config.Macro = GetMacroByListByte(listByte.GetRange(230, 539),
                    listByte.Count > 820
                        ? listByte.GetRange(820, 5)
                        : new List<byte>()); //宏映射
                // Two bytes at offset 225, read high byte first.
                config.ConfigRandomBean = GetConfigRandomByListBytes(listByte.GetRange(225, 2));
            }

            return config;
            }
            finally
            {
                // Cleared on every exit, also when a short input makes GetRange throw.
                IsConverting = false;
            }
        }

        /// <summary>
        /// Byte 1 goes before the dot and byte 0 after it, so bytes {5, 2} give "2.5".
        /// GetConfigVersionList writes the same order back.
        /// </summary>
        private static string GetConfigVersionByListByte(List<byte> data)
        {
            string result;
            result = data[1] + "." + data[0];
            return result;
        }

        /// <summary>
        /// Big-endian 16-bit value: {0x01, 0x02} gives 258.
        /// </summary>
        private static ConfigRandomBean GetConfigRandomByListBytes(List<byte> data)
        {
            return new ConfigRandomBean((data[0] << 8) | data[1]);
        }

        /// <summary>
        ///     读取配置包长度
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static int GetPackageLength(IReadOnlyList<byte> data)
        {
            // The 73 fallback applies only when the slice is not exactly one byte, and
            // ConvertGPConfigByByte always passes one. The result is that byte minus 1, so a
            // stored 0 gives -1.
            var num = 73;
            if (data.Count == 1)
            {
                num = data[0] - 1;
            }

            return num;
        }

        private static string GetConfigNameByListByte(List<byte> data)
        {
            // Encoding.Unicode is UTF-16 little-endian, so 16 bytes hold 8 characters. Zero
            // padding from the writer decodes as '\0' characters that stay in the returned string.
            return Encoding.Unicode.GetString(data.ToArray());
        }

        /// <summary>
        ///     读取基本映射数据
        /// </summary>
        /// <param name="ledData"></param>
        /// <param name="lunpanData"></param>
        /// <param name="motorData"></param>
        /// <returns></returns>
        private static BasicBean GetBasicByListByte(IReadOnlyList<byte> ledData, IReadOnlyList<byte> motorData,
            List<byte> lunpanData)
        {
            // Header is read from the packet, but GetLedList always writes 32 in that byte, so the
            // value read here is never written back.
            var basic = new BasicBean
            {
                Led = new LedBean
                {
                    Header = ledData[0], Mode = ledData[1], Peroid = ledData[2], Light = ledData[3]
                }
            };
            // Bytes 4 to 6 and 7 to 9 are the two colours in component order. GetLedList writes
            // back entries 0 to 2 of each list, so each list needs at least three entries.
            basic.Led.RgbColor0.Add(ledData[4]);
            basic.Led.RgbColor0.Add(ledData[5]);
            basic.Led.RgbColor0.Add(ledData[6]);
            basic.Led.RgbColor1.Add(ledData[7]);
            basic.Led.RgbColor1.Add(ledData[8]);
            basic.Led.RgbColor1.Add(ledData[9]);
            // Motor comes back null unless its slice is exactly 9 bytes. The lunpan mapping comes
            // back as constructed unless its slice is exactly 2 bytes.
            basic.Motor = GetMotorByListByte(motorData);
            basic.LunpanMapping = GetLunpanMappingByListByte(lunpanData);
            return basic;
        }

        /// <summary>
        ///     读取震动映射配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static MotorBean GetMotorByListByte(IReadOnlyList<byte> data)
        {
            // Any other length yields null rather than a partial bean. GetMotorList dereferences
            // basic.Motor, so such a config can only be written back after Motor is set.
            if (data.Count != 9)
            {
                return null;
            }

            // MainSwitch is inverted on the wire: a 0 byte means true. GetMotorList writes 0 for
            // true and 1 for false.
            var bean = new MotorBean
            {
                LeftMotor = new MotorNewBean(), RightMotor = new MotorNewBean(), MainSwitch = data[0] == 0
            };
            bean.LeftMotor.Type = data[1];
            // The two limits are sorted so Min is never above Max: bytes 80 and 20 give Min 20 and
            // Max 80.
            if (data[2] > data[3])
            {
                bean.LeftMotor.Min = data[3];
                bean.LeftMotor.Max = data[2];
            }
            else
            {
                bean.LeftMotor.Min = data[2];
                bean.LeftMotor.Max = data[3];
            }

            // Each motor takes type, two limits and scale: the left motor at bytes 1 to 4, the
            // right at 5 to 8.
            bean.LeftMotor.Scale = data[4];
            bean.RightMotor.Type = data[5];
            if (data[6] > data[7])
            {
                bean.RightMotor.Min = data[7];
                bean.RightMotor.Max = data[6];
            }
            else
            {
                bean.RightMotor.Min = data[6];
                bean.RightMotor.Max = data[7];
            }

            bean.RightMotor.Scale = data[8];
            return bean;
        }

        /// <summary>
        ///     读取轮盘映射配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static LunpanMappingBean GetLunpanMappingByListByte(IReadOnlyList<byte> data)
        {
            // A slice of the wrong length returns a bean whose Type and Rev are left as
            // constructed.
            var maping = new LunpanMappingBean();
            if (data.Count != 2)
            {
                return maping;
            }

            maping.Type = data[0];
            maping.Rev = data[1];
            return maping;
        }

        /// <summary>
        ///     读取按键映射配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static List<KeyMappingBean> GetKeyMappingByListByte(IReadOnlyList<byte> data)
        {
            var listMaping = new List<KeyMappingBean>();
            // Longer input gives an empty list. Otherwise there is one entry per full 3-byte
            // group, so 96 bytes make 32 keys and a trailing partial group is dropped.
            if (data.Count > 96)
            {
                return listMaping;
            }

            for (var i = 0; i < data.Count / 3; i++)
            {
                var map = new KeyMappingBean();
                // Each key's three bytes are target key id, turbo type and turbo, in that order.
                var st = i * 3;
                map.KeyId = i;
                var targetKeyId = data[st];
                map.TurboType = data[st + 1];
                map.Turbo = data[st + 2];
                // Key falls back to "unknown" when the id has no name, while MapKey becomes an
                // empty string for a target with no name.
                map.Key = Constant.GamePadKeyString.KeyStrDic.TryGetValue(map.KeyId, out var value) ? value : "unknown";
                // Without special conversion, a target of 32 or more names the key itself, so a
                // stored 255 gives a MapKey equal to Key.
                map.MapKey = ConvertKeyString(map.KeyId, targetKeyId);
                // A non-zero turbo byte marks the key as Burst, and target 32 as Macro. Otherwise it
                // is a plain GamePad mapping, and a turbo type of 0 is raised to 1.
                if (map.Turbo > 0)
                {
                    map.MapType = KeyMapType.Burst;
                }
                else if (targetKeyId == 32)
                {
                    map.MapType = KeyMapType.Macro;
                }
                else
                {
                    map.MapType = KeyMapType.GamePad;
                    if (map.TurboType == 0)
                    {
                        map.TurboType = 1;
                    }
                }

                // Targets of 32 and above fold back to the key's own id. The 255 that
                // GetKeyMappingList writes for an unmapped key, and the 254 and 32 markers,
                // therefore all read as IsMap false.
                var keyId = ConvertKeyId(map.KeyId, targetKeyId);
                map.IsMap = map.KeyId != keyId;
                map.MapData = keyId.ToString();
                // These per-key tables are indexed by position, so they must hold at least as many
                // entries as there are 3-byte groups.
                map.Priority = Constant.GamepadKeyPriority[i];
                map.ListPriority = Constant.GamepadKeyListPriority[i];
                map.KeyPosType = Constant.GamepadKeyPosType[i];
                map.ShowRes = Constant.GamePadKeyConfigDic[i].ShowRes;
                map.MapShowRes = Constant.GamePadKeyConfigDic[i].MapShowRes;
                map.IsShow = Constant.GamePadKeyConfigDic[i].IsShow;
                map.IsShowPic = Constant.GamePadKeyConfigDic[i].IsShowPic;
                // IsOwn comes from the per-device table for CurrentDeviceId when that device has
                // an entry, otherwise from the default table.
                map.IsOwn = Constant.KeyOwnSetsDic.TryGetValue(CurrentDeviceId, out var isOwn)
                    ? isOwn[i]
                    : Constant.DefaultKeyOwnSetsDic[i];
                listMaping.Add(map);
            }

            return listMaping;
        }

        /// <summary>
        ///     读取摇杆映射配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ext_data"></param>
        /// <returns></returns>
        private static JoyMappingBean GetJoyMappingByListByte(List<byte> data, List<byte> ext_data)
        {
            // Each stick takes 7 bytes: type, zero, point0 x and y, point1 x and y, end. The left
            // stick is at bytes 0 to 6, the right at 7 to 13.
            var leftJoystic = new JoyStickBean();
            // Points are raised so X never falls below the zero value and point1 never below
            // point0. With zero 10 and stored X values 5 and 8, Point0_X and Point1_X both become
            // 10.
            var joyStickCurve = new JoyStickCurve
            {
                Type = data[0],
                Zero = data[1],
                Point0_X = Math.Max(data[1], data[2]),
                Point0_Y = data[3]
            };
            // The extra block holds 12 bytes per stick. Byte 0 repeats the type and is skipped,
            // bytes 1 to 9 are Points, 10 is RoundType and 11 is Edge. Without the block these
            // fields keep their constructed values.
            if (ext_data.Count > 0)
            {
                joyStickCurve.RoundType = ext_data[10];
                joyStickCurve.Points = ext_data.GetRange(1, 9).ToArray();
                joyStickCurve.Edge = ext_data[11];
            }

            joyStickCurve.Point1_X = Math.Max(joyStickCurve.Point0_X, data[4]);
            joyStickCurve.Point1_Y = Math.Max(joyStickCurve.Point0_Y, data[5]);
            joyStickCurve.End = data[6];
            leftJoystic.Curve = joyStickCurve;
            var rightJoystic = new JoyStickBean();
            var joyStickCurve2 = new JoyStickCurve
            {
                Type = data[7],
                Zero = data[8],
                Point0_X = Math.Max(data[8], data[9]),
                Point0_Y = data[10]
            };
            // The right stick's extra bytes start 12 later: Points at 13 to 21, RoundType at 22
            // and Edge at 23.
            if (ext_data.Count > 0)
            {
                joyStickCurve2.RoundType = ext_data[22];
                joyStickCurve2.Points = ext_data.GetRange(13, 9).ToArray();
                joyStickCurve2.Edge = ext_data[23];
            }

            joyStickCurve2.Point1_X = Math.Max(joyStickCurve2.Point0_X, data[11]);
            joyStickCurve2.Point1_Y = Math.Max(joyStickCurve2.Point0_Y, data[12]);
            joyStickCurve2.End = data[13];
            rightJoystic.Curve = joyStickCurve2;
            var joyMapping = new JoyMappingBean
            {
                LeftJoystic = leftJoystic, RightJoystic = rightJoystic
            };
            return joyMapping;
        }

        /// <summary>
        ///     读取扳机按键映射配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="listAutoTrigger"></param>
        /// <param name="listTriggerMotor"></param>
        /// <returns></returns>
        private static TriggerMappingBean GetTriggerMappingByListByte(IReadOnlyList<byte> data,
            IReadOnlyList<byte> listAutoTrigger, IReadOnlyList<byte> listTriggerMotor)
        {
            // Trigger curves are copied as stored, with none of the ordering the joystick reader
            // applies.
            var leftTrigger = new Trigger();
            var rightTrigger = new Trigger();
            leftTrigger.TriggerMotor = new TriggerMotor();
            rightTrigger.TriggerMotor = new TriggerMotor();
            leftTrigger.curve = new Curve
            {
                Type = data[0],
                Zero = data[1],
                Point0_X = data[2],
                Point0_Y = data[3],
                Point1_X = data[4],
                Point1_Y = data[5],
                End = data[6]
            };
            var curve = new Curve
            {
                Type = data[7],
                Zero = data[8],
                Point0_X = data[9],
                Point0_Y = data[10],
                Point1_X = data[11],
                Point1_Y = data[12],
                End = data[13]
            };
            rightTrigger.curve = curve;
            var triggerMapping = new TriggerMappingBean();
            // The motor settings are filled only for exactly 29 bytes: the switch byte, then 7
            // bytes each for left line gear, left micr gear, right line gear and right micr gear.
            // Each group holds type, min, max, filter, vibrlimit, scale and time limit. Otherwise
            // the gear objects are not created here.
            if (listTriggerMotor.Count == 29)
            {
                // Same inverted switch as the vibration motor: a 0 byte means true.
                triggerMapping.MainSwitch = listTriggerMotor[0] == 0;
                leftTrigger.TriggerMotor.LineGear = new TriggerMotorSet();
                leftTrigger.TriggerMotor.MicrGear = new TriggerMotorSet();
                rightTrigger.TriggerMotor.LineGear = new TriggerMotorSet();
                rightTrigger.TriggerMotor.MicrGear = new TriggerMotorSet();
                leftTrigger.TriggerMotor.LineGear.Type = listTriggerMotor[1];
                leftTrigger.TriggerMotor.LineGear.Min = listTriggerMotor[2];
                leftTrigger.TriggerMotor.LineGear.Max = listTriggerMotor[3];
                leftTrigger.TriggerMotor.LineGear.Filter = listTriggerMotor[4];
                leftTrigger.TriggerMotor.LineGear.Vibrlimit = listTriggerMotor[5];
                leftTrigger.TriggerMotor.LineGear.Scale = listTriggerMotor[6];
                leftTrigger.TriggerMotor.LineGear.TimeLimit = listTriggerMotor[7];
                leftTrigger.TriggerMotor.MicrGear.Type = listTriggerMotor[8];
                leftTrigger.TriggerMotor.MicrGear.Min = listTriggerMotor[9];
                leftTrigger.TriggerMotor.MicrGear.Max = listTriggerMotor[10];
                leftTrigger.TriggerMotor.MicrGear.Filter = listTriggerMotor[11];
                leftTrigger.TriggerMotor.MicrGear.Vibrlimit = listTriggerMotor[12];
                leftTrigger.TriggerMotor.MicrGear.Scale = listTriggerMotor[13];
                leftTrigger.TriggerMotor.MicrGear.TimeLimit = listTriggerMotor[14];
                rightTrigger.TriggerMotor.LineGear.Type = listTriggerMotor[15];
                rightTrigger.TriggerMotor.LineGear.Min = listTriggerMotor[16];
                rightTrigger.TriggerMotor.LineGear.Max = listTriggerMotor[17];
                rightTrigger.TriggerMotor.LineGear.Filter = listTriggerMotor[18];
                rightTrigger.TriggerMotor.LineGear.Vibrlimit = listTriggerMotor[19];
                rightTrigger.TriggerMotor.LineGear.Scale = listTriggerMotor[20];
                rightTrigger.TriggerMotor.LineGear.TimeLimit = listTriggerMotor[21];
                rightTrigger.TriggerMotor.MicrGear.Type = listTriggerMotor[22];
                rightTrigger.TriggerMotor.MicrGear.Min = listTriggerMotor[23];
                rightTrigger.TriggerMotor.MicrGear.Max = listTriggerMotor[24];
                rightTrigger.TriggerMotor.MicrGear.Filter = listTriggerMotor[25];
                rightTrigger.TriggerMotor.MicrGear.Vibrlimit = listTriggerMotor[26];
                rightTrigger.TriggerMotor.MicrGear.Scale = listTriggerMotor[27];
                rightTrigger.TriggerMotor.MicrGear.TimeLimit = listTriggerMotor[28];
            }

            triggerMapping.LeftTrigger = leftTrigger;
            triggerMapping.RightTrigger = rightTrigger;
            // The call below sets both sides' AutoTrigger on triggerMapping itself and returns the
            // left one. The right side is set only inside that call, and a null return for short
            // data clears only the left side.
            if (listAutoTrigger.Count > 0)
            {
                triggerMapping.LeftTrigger.AutoTrigger = GetAutoTriggerByListByte(triggerMapping, listAutoTrigger);
            }

            return triggerMapping;
        }

        /// <summary>
        ///     读取自动扳机配置数据
        /// </summary>
        /// <param name="tm"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static Autotrigger GetAutoTriggerByListByte(TriggerMappingBean tm, IReadOnlyList<byte> data)
        {
            // Each side takes 20 bytes: mode, vibration type, min filter, scale, 5 trigger params,
            // mixed border and 10 mixed params. The right side starts at byte 20.
            if (data.Count < 39)
            {
                return null;
            }

            var leftAutoTrigger = new Autotrigger();
            var rightAutoTrigger = new Autotrigger();
            leftAutoTrigger.Mode = data[0];
            var vibrationBind = new Vibrationbind
            {
                type = data[1], minFilter = data[2], scale = data[3]
            };
            var num = new int[5];
            num[0] = data[4];
            num[1] = data[5];
            num[2] = data[6];
            num[3] = data[7];
            num[4] = data[8];
            vibrationBind.triggerParams = num;
            leftAutoTrigger.VibrationBind = vibrationBind;
            leftAutoTrigger.MixedBorder = data[9];
            num = new int[10];
            num[0] = data[10];
            num[1] = data[11];
            num[2] = data[12];
            num[3] = data[13];
            num[4] = data[14];
            num[5] = data[15];
            num[6] = data[16];
            num[7] = data[17];
            num[8] = data[18];
            num[9] = data[19];
            leftAutoTrigger.MixedParams = num;
            rightAutoTrigger.Mode = data[20];
            var vibrationBind2 = new Vibrationbind
            {
                type = data[21], minFilter = data[22], scale = data[23]
            };
            num = new int[5];
            num[0] = data[24];
            num[1] = data[25];
            num[2] = data[26];
            num[3] = data[27];
            num[4] = data[28];
            vibrationBind2.triggerParams = num;
            rightAutoTrigger.VibrationBind = vibrationBind2;
            rightAutoTrigger.MixedBorder = data[29];
            num = new int[10];
            num[0] = data[30];
            num[1] = data[31];
            num[2] = data[32];
            num[3] = data[33];
            num[4] = data[34];
            num[5] = data[35];
            num[6] = data[36];
            num[7] = data[37];
            num[8] = data[38];
            num[9] = data[39];
            rightAutoTrigger.MixedParams = num;
            tm.LeftTrigger.AutoTrigger = leftAutoTrigger;
            tm.RightTrigger.AutoTrigger = rightAutoTrigger;
            return leftAutoTrigger;
        }

        /// <summary>
        ///     读取陀螺仪映射配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="motionCuverData"></param>
        /// <returns></returns>
        private static MotionMappingBean GetMotionMappingByListByte(List<byte> data,
            List<byte> motionCuverData)
        {
            // The eight bytes are map type, open key id, open map method, zero, X sensity, Y
            // sensity, mode and open key ext id.
            var motion = new MotionMappingBean
            {
                MapType = data[0], OpenKeyId = data[1], OpenMapMethod = data[2]
            };

            // Zero bytes are replaced with defaults, 15 for zero and 25 for each sensity, by
            // writing into the slice itself. The slice is a GetRange copy, so the caller's packet
            // is not changed.
            if (data[3] == 0)
            {
                data[3] = 15;
            }

            motion.Zero = data[3];
            // DeadZero is always 0 after reading. GetMotionMappingList writes DeadZero in the zero
            // slot when MapType is 3, so such a config writes 0 there, which reads back as a Zero
            // of 15.
            motion.DeadZero = 0;
            if (data[4] == 0)
            {
                data[4] = 25;
            }

            if (data[5] == 0)
            {
                data[5] = 25;
            }

            motion.Sensity = data[4];
            // Sensity is clamped to the range 1 to 127, so a stored 200 gives 127.
            motion.Sensity = motion.Sensity < 1 ? 1 : (motion.Sensity > 127 ? 127 : motion.Sensity);
            motion.SensityX = data[4];
            motion.SensityY = data[5];
            motion.Mode = data[6];
            motion.OpenKeyExtId = data[7];
            // The cap applies after the default: a stored 150 gives 100, and a stored 0 gives 15.
            if (motion.Zero > 100)
            {
                motion.Zero = 100;
            }

            // The curve is read only with at least 6 bytes; otherwise MotionCurve is not set here.
            if (motionCuverData.Count >= 6)
            {
                motion.MotionCurve = new MotionCurve
                {
                    Zero = motionCuverData[0],
                    Point0_X = motionCuverData[1],
                    Point0_Y = motionCuverData[2],
                    Point1_X = motionCuverData[3],
                    Point1_Y = motionCuverData[4],
                    End = motionCuverData[5]
                };
            }

            return motion;
        }

        /// <summary>
        ///     读取宏配置数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="macroCycle"></param>
        /// <returns></returns>
        private static MacroGPBean GetMacroByListByte(List<byte> data, List<byte> macroCycle)
        {
            var macro = new MacroGPBean();
            // With three bytes or fewer, or a macro count outside 1 to 5, the bean comes back with
            // its lists not created here.
            if (data.Count <= 3)
            {
                return macro;
            }

            var num = data[0];
            if (num < 1 || num > 5)
            {
                return macro;
            }

            // In the header, byte 0 is the macro count and bytes 1 to 5 give each macro's start,
            // in 4-byte units counted from byte 6.
            macro.ListOffset = new List<int>();
            macro.ListMacro = new List<OneMacroBeanGP>();
            for (var i = 0; i < num; i++)
            {
                macro.ListOffset.Add(data[i + 1]);
                var num2 = 6;
                // Macro i spans from 6 + offset[i]*4 up to 6 + offset[i+1]*4. Two macros with 3
                // and 2 steps have offsets 0 and 4, so the first covers bytes 6 to 21 and the
                // second starts at 22.
                var num3 = num2 + data[i + 1] * 4;
                var num4 = num2 + data[i + 2] * 4;
                // The last macro's end is moved to the end of the slice, padding included.
                // getOneMacroByByteArray then takes only as many 4-byte steps as its step count
                // allows.
                if (i == num - 1)
                {
                    num4 = data.Count;
                }

                var byteArrayByStartAndEnd = GetByteArrayByStartAndEnd(data, num3, num4);
                // An empty range (start at or past end) skips the slot without adding a macro.
                if (byteArrayByStartAndEnd.Count <= 0)
                {
                    continue;
                }

                var oneMacroByByteArray = getOneMacroByByteArray(byteArrayByStartAndEnd);
                // Cycle bytes are matched to macros by slot index. 0xFF, the writer's padding
                // value, becomes 3; any other byte is used as is.
                if (macroCycle.Count > 0 && i < macroCycle.Count)
                {
                    if (macroCycle[i] == byte.MaxValue)
                    {
                        oneMacroByByteArray.CycleInterval = 3;
                    }
                    else
                    {
                        oneMacroByByteArray.CycleInterval = macroCycle[i];
                    }
                }

                FLog.d("getConfigByListByte OneMacro：" + JsonConvert.SerializeObject(oneMacroByByteArray));
                // Only macros with at least one step are kept. Nums counts those, so it can be
                // less than the count in the header.
                if (oneMacroByByteArray != null && oneMacroByByteArray.ListStep.Count > 0)
                {
                    macro.ListMacro.Add(oneMacroByByteArray);
                }
            }

            macro.Nums = macro.ListMacro.Count;
            return macro;
        }

        private static List<byte> GetByteArrayByStartAndEnd(IReadOnlyList<byte> data, int start, int end)
        {
            var list = new List<byte>();
            // The end is clipped to the list length, so an end past the data gives a shorter
            // slice, and start >= end gives an empty one.
            for (var i = start; i < Math.Min(end, data.Count); i++)
            {
                list.Add(data[i]);
            }

            return list;
        }

        private static OneMacroBeanGP getOneMacroByByteArray(List<byte> data)
        {
            // The step count comes from byte 1, also kept as Count_l. If the slice is shorter than
            // count*4 bytes, the count drops to (length-4)/4 full steps: 20 bytes with a count of
            // 9 give 4.
            int num = data[1];
            if (data.Count < num * 4)
            {
                num = (data.Count - 4) / 4;
            }

            var oneMacroBeanGP = new OneMacroBeanGP
            {
                Btn = data[0],
                Count_l = data[1],
                Count_h = data[2],
                TriggerType = data[3],
                ListStep = new List<MacroActionBeanGP>()
            };
            for (var i = 0; i < num; i++)
            {
                var macroActionBeanGP = new MacroActionBeanGP();
                // Steps follow the 4-byte header, 4 bytes each: time low byte, time high byte,
                // button, state.
                var num2 = 4 + 4 * i;
                // A step whose last byte lies beyond the slice ends the loop instead of throwing.
                if (num2 + 3 >= data.Count)
                {
                    break;
                }

                // The time is little-endian and multiplied by 10 when read, as the writer divides
                // it by 10. A stored 25 reads as 250.
                var num3 = BitConverter.ToUInt16(new[]
                {
                    data[num2], data[num2 + 1]
                }, 0) * 10;
                macroActionBeanGP.TriggerTime = num3;
                macroActionBeanGP.Btn = data[num2 + 2];
                macroActionBeanGP.State = data[num2 + 3];

                oneMacroBeanGP.ListStep.Add(macroActionBeanGP);
            }

            return oneMacroBeanGP;
        }

        /// <summary>
        ///     键位兼容
        /// </summary>
        /// <param name="currentKeyId"></param>
        /// <param name="targetKeyId"></param>
        /// <param name="specialKeyConvert"></param>
        /// <returns></returns>
        private static int ConvertKeyId(int currentKeyId, int targetKeyId, bool specialKeyConvert = false)
        {
            // A target of 32 or more means no remap and yields the current key. Special
            // conversion, passed as true only from GetDefaultConfig in this class, maps current
            // keys 16 to 21 to 14, 15, 0, 2, 1 and 3: ConvertKeyId(18, 18, true) returns 0.
            targetKeyId = targetKeyId >= 32 ? currentKeyId : targetKeyId;
            if (specialKeyConvert)
            {
                if (targetKeyId is >= 16 and <= 21)
                {
                    // The switch is on the current key id, so a target in 16 to 21 on any other
                    // key is left unchanged.
                    targetKeyId = currentKeyId switch
                    {
                        18 => 0,
                        19 => 2,
                        20 => 1,
                        21 => 3,
                        16 => 14,
                        17 => 15,
                        _ => targetKeyId
                    };
                }
            }

            return targetKeyId;
        }

        /// <summary>
        ///     键位兼容
        /// </summary>
        /// <param name="currentKeyId"></param>
        /// <param name="targetKeyId"></param>
        /// <param name="specialKeyConvert"></param>
        /// <returns></returns>
        private static string ConvertKeyString(int currentKeyId, int targetKeyId, bool specialKeyConvert = false)
        {
            // Same folding rule as ConvertKeyId. The result is the target's name, or an empty
            // string when the name table has no entry for it.
            var result = "";
            targetKeyId = targetKeyId >= 32 ? currentKeyId : targetKeyId;
            if (specialKeyConvert)
            {
                if (targetKeyId is >= 16 and <= 21)
                {
                    targetKeyId = currentKeyId switch
                    {
                        18 => 0,
                        19 => 2,
                        20 => 1,
                        21 => 3,
                        16 => 14,
                        17 => 15,
                        _ => targetKeyId
                    };
                }
            }

            if (Constant.GamePadKeyString.KeyStrDic.TryGetValue(targetKeyId, out var value))
            {
                result = value;
            }

            return result;
        }

        public static AllConfigBean GetDefaultConfig(int deviceId)
        {
            // All 32 default keys map to ConvertKeyId(i, i, true). Each key maps to itself except
            // 16 to 21, which get 14, 15, 0, 2, 1 and 3.
            var basic = new BasicBean(24, 0);
            var listKeyMapping = new List<KeyMappingBean>();

            for (var i = 0; i < 32; i++)
            {
                // IsOwn uses CurrentDeviceId from the base class. The deviceId argument only
                // chooses the version string below.
                var map = new KeyMappingBean
                {
                    MapType = KeyMapType.GamePad,
                    KeyId = i,
                    Key = Constant.GamePadKeyString.KeyStrDic.TryGetValue(i, out var value) ? value : "unknown",
                    MapData = ConvertKeyId(i, i, true).ToString(),
                    Priority = Constant.GamepadKeyPriority[i],
                    ListPriority = Constant.GamepadKeyListPriority[i],
                    KeyPosType = Constant.GamepadKeyPosType[i],
                    IsOwn = Constant.KeyOwnSetsDic.TryGetValue(CurrentDeviceId, out var isOwn)
                        ? isOwn[i]
                        : Constant.DefaultKeyOwnSetsDic[i]
                };
                listKeyMapping.Add(map);
            }

            var joyMapping = new JoyMappingBean();
            // Joystick and motion mappings stay as their constructors build them. Writing this
            // config back needs both sticks, their curves and nine Points per curve.
            var motionMapping = new MotionMappingBean();
            var triggerMapping = new TriggerMappingBean(24, 0);
            // The table gives the auto trigger no parameters (the right one nothing at all): zeros.
            foreach (var trigger in new[] { triggerMapping.LeftTrigger, triggerMapping.RightTrigger })
            {
                trigger.AutoTrigger.VibrationBind ??= new Vibrationbind();
                trigger.AutoTrigger.VibrationBind.triggerParams ??= new int[5];
                trigger.AutoTrigger.MixedParams ??= new int[10];
            }
            var config = new AllConfigBean
            {
                // Tagged as the pad's own configs are, so a read-back takes its packet count.
                Version = GamePadVersionUtils.IsSupportV31Config(new FDGDeviceInfo { DeviceId = deviceId }) ? "3.1" : "3.0",
                Name = "",
                Macro = new MacroGPBean(),
                Basic = basic,
                KeyMapping = listKeyMapping,
                JoyMapping = joyMapping,
                MotionMapping = motionMapping,
                TriggerMapping = triggerMapping
            };
            return config;
        }

        /// <summary>
        ///     配置信息转换字节数组
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static List<byte> ConvertByteByGPConfig(AllConfigBean config)
        {
            // Sections are appended in packet order, and their sizes fix every offset the reader
            // uses. With 32 keys and 5 trigger params per side, the part before the macros is 230
            // bytes, the macro block 538, and the name starts at 770.
            var listByte = new List<byte>();
            // The version text must be major.minor with numeric parts, as GetConfigVersionList
            // splits and parses it.
            listByte.AddRange(GetConfigVersionList(config.Version)); //固件版本号
            listByte.AddRange(GetPackageLengthList(config.PackageLength)); //包配置包长度
            listByte.AddRange(GetLedList(config.Basic)); //led配置 10byte
            listByte.AddRange(GetKeyMappingList(config.KeyMapping)); //按键映射 3*32=96byte
            listByte.AddRange(GetJoyMappingList(config.JoyMapping)); //摇杆映射 7*2=14byte
            listByte.AddRange(GetTriggerMappingList(config.TriggerMapping)); //板机映射 7*2=14byte
            listByte.AddRange(GetMotionMappingList(config.MotionMapping)); //陀螺仪映射 8byte
            listByte.AddRange(GetMotorList(config.Basic)); //震动映射 9byte
            listByte.AddRange(GetTriggerMotorList(config.TriggerMapping));
            listByte.AddRange(GetLunpanList(config.Basic)); //轮盘配置
            listByte.AddRange(GetAutoTriggerList(config.TriggerMapping)); //自动扳机映射 2*20=40byte
            // A null ConfigRandomBean writes no bytes and moves every later section two bytes
            // earlier.
            listByte.AddRange(GetConfigRandomList(config.ConfigRandomBean));
            listByte.AddRange(GetRevData(ConfigRevNum)); //提前修改预留
            // A macro block whose content exceeds 538 bytes is neither cut nor padded, and it
            // moves every later section by the excess.
            listByte.AddRange(GetMacroList(config.Macro)); //宏配置 538byte
            listByte.AddRange(GetRevData(MacroRevNum)); //提前修改预留
            listByte.AddRange(GetConfigNameList(config.Name)); //配置名称 16byte
            listByte.AddRange(GetRevData(ConfigNameRevNum));
            // The joystick extras are always 30 bytes, 24 plus 6 of padding, ending at offset 819,
            // so macro cycles start at 820.
            listByte.AddRange(GetJoyMappingExtraDataList(config.JoyMapping));
            // Zero macros add nothing here, giving an 820-byte packet; one to five macros add 10
            // bytes.
            listByte.AddRange(GetMarcoRepeatDataList(config.Macro));
            return listByte;
        }

        /// <summary>
        ///     获取宏循环数据
        /// </summary>
        /// <param name="configMacro"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetMarcoRepeatDataList(MacroGPBean configMacro)
        {
            var listByte = new List<byte>();
            // One cycle byte per macro, in list order, cast to byte.
            for (var i = 0; i < configMacro.ListMacro.Count; i++)
            {
                listByte.Add((byte)configMacro.ListMacro[i].CycleInterval);
            }

            // 0xFF padding rounds the length up to a multiple of 10: 3 macros give 3 + 7 = 10
            // bytes, and none gives an empty list.
            var num = listByte.Count % 10;
            if (num != 0)
            {
                var num2 = 10 - num;
                listByte.AddRange(Enumerable.Repeat(byte.MaxValue, num2));
            }

            return listByte;
        }

        /// <summary>
        ///     获取摇杆额外数据（周边减速）
        /// </summary>
        /// <param name="joy"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetJoyMappingExtraDataList(JoyMappingBean joy)
        {
            // Per stick 12 bytes: type, nine Points, RoundType and Edge. Points must have at least
            // 9 entries.
            var listByte = new List<byte>
            {
                (byte)joy.LeftJoystic.Curve.Type, joy.LeftJoystic.Curve.Points[0], joy.LeftJoystic.Curve.Points[1],
                joy.LeftJoystic.Curve.Points[2], joy.LeftJoystic.Curve.Points[3], joy.LeftJoystic.Curve.Points[4],
                joy.LeftJoystic.Curve.Points[5], joy.LeftJoystic.Curve.Points[6], joy.LeftJoystic.Curve.Points[7],
                joy.LeftJoystic.Curve.Points[8], joy.LeftJoystic.Curve.RoundType, (byte)joy.LeftJoystic.Curve.Edge,
                (byte)joy.RightJoystic.Curve.Type, joy.RightJoystic.Curve.Points[0], joy.RightJoystic.Curve.Points[1],
                joy.RightJoystic.Curve.Points[2], joy.RightJoystic.Curve.Points[3], joy.RightJoystic.Curve.Points[4],
                joy.RightJoystic.Curve.Points[5], joy.RightJoystic.Curve.Points[6], joy.RightJoystic.Curve.Points[7],
                joy.RightJoystic.Curve.Points[8], joy.RightJoystic.Curve.RoundType, (byte)joy.RightJoystic.Curve.Edge
            };
            // 10 - 24 % 10 is 6, so six 0xFF bytes follow, 30 bytes in all. A count already a
            // multiple of 10 would get a full 10 here.
            listByte.AddRange(Enumerable.Repeat(byte.MaxValue, 10 - listByte.Count % 10).ToList());
            return listByte;
        }

        /// <summary>
        ///     获取自动扳机映射字节数组
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetAutoTriggerList(TriggerMappingBean trigger)
        {
            var listByte = new List<byte>();
            // A missing trigger writes no bytes, moving later sections 40 bytes earlier. Present
            // triggers need AutoTrigger, VibrationBind, triggerParams and MixedParams to be
            // non-null.
            if (trigger?.LeftTrigger == null || trigger.RightTrigger == null)
            {
                return listByte;
            }

            listByte.Add((byte)trigger.LeftTrigger.AutoTrigger.Mode);
            listByte.Add((byte)trigger.LeftTrigger.AutoTrigger.VibrationBind.type);
            listByte.Add((byte)trigger.LeftTrigger.AutoTrigger.VibrationBind.minFilter);
            listByte.Add((byte)trigger.LeftTrigger.AutoTrigger.VibrationBind.scale);
            // Every triggerParams entry is written, so each side keeps the 20 bytes the reader
            // expects only when the array has exactly 5 entries.
            listByte.AddRange(trigger.LeftTrigger.AutoTrigger.VibrationBind.triggerParams.Select(delegate(int t)
            {
                return (byte)t;
            }));
            listByte.Add((byte)trigger.LeftTrigger.AutoTrigger.MixedBorder);
            // Each side's mixed parameters take 10 bytes, as the reader reads them: a shorter list
            // (the left default has 5) is padded with zeros, a longer one cut.
            for (var i = 0; i < 10; i++)
            {
                listByte.Add((byte)(i < trigger.LeftTrigger.AutoTrigger.MixedParams.Length ? trigger.LeftTrigger.AutoTrigger.MixedParams[i] : 0));
            }
            listByte.Add((byte)trigger.RightTrigger.AutoTrigger.Mode);
            listByte.Add((byte)trigger.RightTrigger.AutoTrigger.VibrationBind.type);
            listByte.Add((byte)trigger.RightTrigger.AutoTrigger.VibrationBind.minFilter);
            listByte.Add((byte)trigger.RightTrigger.AutoTrigger.VibrationBind.scale);
            listByte.AddRange(trigger.RightTrigger.AutoTrigger.VibrationBind.triggerParams.Select(delegate(int t)
            {
                return (byte)t;
            }));
            listByte.Add((byte)trigger.RightTrigger.AutoTrigger.MixedBorder);
            for (var i = 0; i < 10; i++)
            {
                listByte.Add((byte)(i < trigger.RightTrigger.AutoTrigger.MixedParams.Length ? trigger.RightTrigger.AutoTrigger.MixedParams[i] : 0));
            }

            return listByte;
        }

        /// <summary>
        ///     获取配置随机数
        /// </summary>
        /// <param name="configRandom"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetConfigRandomList(ConfigRandomBean configRandom)
        {
            var listByte = new List<byte>();
            if (configRandom == null)
            {
                return listByte;
            }

            // The short's two bytes are swapped so the high byte goes first, which on a
            // little-endian machine matches the reader: 258 writes {0x01, 0x02}.
            var bytes = BitConverter.GetBytes((short)configRandom.Random);
            var array = new byte[] { bytes[1], bytes[0] };
            listByte.AddRange(array);
            return listByte;
        }

        /// <summary>
        ///     获取空白数据
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetRevData(int num)
        {
            // A run of num 0xFF bytes, used as reserved filler between sections.
            var list = ((IEnumerable<byte>)Enumerable.Repeat(byte.MaxValue, num)).ToList();
            return list;
        }

        /// <summary>
        ///     获取配置版本号
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetConfigVersionList(string name)
        {
            var listByte = new List<byte>();
            var separator = new[] { '.' };
            // The text after the dot goes first, as the reader takes it. "2.5" writes {5, 2}, and
            // the input must contain a dot with numeric parts.
            var array = name.Split(separator);
            listByte.Add((byte)int.Parse(array[1]));
            listByte.Add((byte)int.Parse(array[0]));
            return listByte;
        }

        /// <summary>
        ///     获取配置名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetConfigNameList(string name)
        {
            // UTF-16 little-endian, cut or zero-padded to 16 bytes. "AB" gives 4 bytes and 12
            // zeros, and only the first 8 characters of a longer name are kept.
            var bytes = Encoding.Unicode.GetBytes(name);
            var num = 16;
            var array = new byte[num];
            var num2 = Math.Min(bytes.Length, num);
            for (var i = num2; i < num; i++)
            {
                array[i] = 0;
            }

            Array.Copy(bytes, array, num2);
            return new List<byte>(array);
        }

        /// <summary>
        ///     获取配置包长度
        /// </summary>
        /// <param name="packageLength"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetPackageLengthList(int packageLength)
        {
            // The reader takes the stored byte minus 1, so 73 is stored as 74.
            var listByte = new List<byte> { (byte)(packageLength + 1) };

            return listByte;
        }

        /// <summary>
        ///     获取led映射字节数组
        /// </summary>
        /// <param name="basic"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetLedList(BasicBean basic)
        {
            // The first byte is always 32, whatever led.Header holds. RgbColor0 and RgbColor1 need
            // at least three entries each.
            var led = basic.Led;
            var list = new List<byte>
            {
                32, (byte)led.Mode, (byte)led.Peroid, (byte)led.Light, (byte)led.RgbColor0[0], (byte)led.RgbColor0[1],
                (byte)led.RgbColor0[2], (byte)led.RgbColor1[0], (byte)led.RgbColor1[1], (byte)led.RgbColor1[2]
            };
            return list;
        }

        /// <summary>
        ///     获取按键映射字节数组
        /// </summary>
        /// <param name="keyMappingList"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetKeyMappingList(IReadOnlyList<KeyMappingBean> keyMappingList)
        {
            var listByte = new List<byte>();
            // Three bytes per list entry, so 32 entries give the 96 bytes the reader expects at
            // offset 13.
            for (var i = 0; i < keyMappingList.Count; i++)
            {
                // A native-trigger key that is not a plain GamePad mapping is written as 254, with
                // its turbo type and turbo unchanged. The reader folds 254 back to the key itself.
                if (keyMappingList[i].IsTriggerNative && keyMappingList[i].MapType != KeyMapType.GamePad)
                {
                    listByte.Add(254);
                    listByte.Add((byte)keyMappingList[i].TurboType);
                    listByte.Add((byte)keyMappingList[i].Turbo);
                }
                else
                {
                    // Turbo is kept only for Burst keys; every other type writes 0.
                    var turbo = (byte)keyMappingList[i].Turbo;
                    if (keyMappingList[i].MapType != KeyMapType.Burst)
                    {
                        turbo = 0;
                    }

                    if (keyMappingList[i].MapType == KeyMapType.GamePad ||
                        keyMappingList[i].MapType == KeyMapType.Burst)
                    {
                        int num;
                        try
                        {
                            // MapData is parsed as a number. Text that can't be parsed falls back
                            // to the key's own index, meaning no remap.
                            num = Convert.ToInt16(keyMappingList[i].MapData);
                        }
                        catch (Exception)
                        {
                            num = i;
                        }

                        // A key mapped to itself is written as 255, which the reader treats as
                        // unmapped. Key 5 with MapData "5" writes {255, turbo type, turbo}; with
                        // "7" it writes {7, turbo type, turbo}.
                        if (i == num)
                        {
                            listByte.Add(byte.MaxValue);
                            listByte.Add((byte)keyMappingList[i].TurboType);
                            listByte.Add(turbo);
                        }
                        else
                        {
                            listByte.Add((byte)num);
                            listByte.Add((byte)keyMappingList[i].TurboType);
                            listByte.Add(turbo);
                        }
                    }
                    else if (keyMappingList[i].MapType == KeyMapType.Macro)
                    {
                        // Macro keys are written as target 32, which the reader takes back as a
                        // macro key mapped to itself.
                        listByte.Add(32);
                        listByte.Add(0);
                        listByte.Add(turbo);
                    }
                    else
                    {
                        // Any other map type writes 254, 0 and the zeroed turbo. The reader takes
                        // that back as a GamePad key mapped to itself, with turbo type 1.
                        listByte.Add(254);
                        listByte.Add(0);
                        listByte.Add(turbo);
                    }
                }
            }

            return listByte;
        }

        /// <summary>
        ///     获取摇杆映射字节数组
        /// </summary>
        /// <param name="joy"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetJoyMappingList(JoyMappingBean joy)
        {
            // Seven bytes per stick, in the order GetJoyMappingByListByte reads them. The casts
            // keep only the low byte of larger values.
            var list = new List<byte>
            {
                (byte)joy.LeftJoystic.Curve.Type, (byte)joy.LeftJoystic.Curve.Zero, (byte)joy.LeftJoystic.Curve.Point0_X,
                (byte)joy.LeftJoystic.Curve.Point0_Y, (byte)joy.LeftJoystic.Curve.Point1_X,
                (byte)joy.LeftJoystic.Curve.Point1_Y, (byte)joy.LeftJoystic.Curve.End,
                (byte)joy.RightJoystic.Curve.Type, (byte)joy.RightJoystic.Curve.Zero,
                (byte)joy.RightJoystic.Curve.Point0_X, (byte)joy.RightJoystic.Curve.Point0_Y,
                (byte)joy.RightJoystic.Curve.Point1_X, (byte)joy.RightJoystic.Curve.Point1_Y,
                (byte)joy.RightJoystic.Curve.End
            };
            return list;
        }

        /// <summary>
        ///     获取模拟扳机震动映射
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetTriggerMotorList(TriggerMappingBean trigger)
        {
            var listByte = new List<byte>();
            // Inverted: true writes 0 and false writes 1, matching the reader's rule that a 0 byte
            // means true.
            var b = (byte)(!trigger.MainSwitch ? 1 : 0);
            listByte.Add(b);
            // The order is the 29-byte layout GetTriggerMappingByListByte expects, and all four
            // gear objects must be non-null.
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.Type);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.Min);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.Max);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.Filter);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.Vibrlimit);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.Scale);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.LineGear.TimeLimit);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.Type);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.Min);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.Max);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.Filter);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.Vibrlimit);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.Scale);
            listByte.Add((byte)trigger.LeftTrigger.TriggerMotor.MicrGear.TimeLimit);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.Type);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.Min);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.Max);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.Filter);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.Vibrlimit);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.Scale);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.LineGear.TimeLimit);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.Type);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.Min);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.Max);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.Filter);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.Vibrlimit);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.Scale);
            listByte.Add((byte)trigger.RightTrigger.TriggerMotor.MicrGear.TimeLimit);
            return listByte;
        }

        /// <summary>
        ///     获取模拟扳机映射
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetTriggerMappingList(TriggerMappingBean trigger)
        {
            var listByte = new List<byte>();
            // A null mapping writes nothing, moving later sections 14 bytes earlier. A non-null
            // one needs both triggers and their curves.
            if (trigger == null)
            {
                return listByte;
            }

            listByte.Add((byte)trigger.LeftTrigger.curve.Type);
            listByte.Add((byte)trigger.LeftTrigger.curve.Zero);
            listByte.Add((byte)trigger.LeftTrigger.curve.Point0_X);
            listByte.Add((byte)trigger.LeftTrigger.curve.Point0_Y);
            listByte.Add((byte)trigger.LeftTrigger.curve.Point1_X);
            listByte.Add((byte)trigger.LeftTrigger.curve.Point1_Y);
            listByte.Add((byte)trigger.LeftTrigger.curve.End);
            listByte.Add((byte)trigger.RightTrigger.curve.Type);
            listByte.Add((byte)trigger.RightTrigger.curve.Zero);
            listByte.Add((byte)trigger.RightTrigger.curve.Point0_X);
            listByte.Add((byte)trigger.RightTrigger.curve.Point0_Y);
            listByte.Add((byte)trigger.RightTrigger.curve.Point1_X);
            listByte.Add((byte)trigger.RightTrigger.curve.Point1_Y);
            listByte.Add((byte)trigger.RightTrigger.curve.End);
            return listByte;
        }

        private static IEnumerable<byte> GetLunpanList(BasicBean basic)
        {
            // Two bytes, type then rev, landing at offsets 183 and 184.
            var list = new List<byte>
            {
                (byte)basic.LunpanMapping.Type, (byte)basic.LunpanMapping.Rev
            };
            return list;
        }

        /// <summary>
        ///     获取震动映射
        /// </summary>
        /// <param name="basic"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetMotorList(BasicBean basic)
        {
            var listByte = new List<byte>();
            // The left scale is overwritten with the right one on the bean itself, so the caller's
            // config changes and both scale bytes come out equal.
            basic.Motor.LeftMotor.Scale = basic.Motor.RightMotor.Scale;
            var b = (byte)(!basic.Motor.MainSwitch ? 1 : 0);
            listByte.Add(b);
            listByte.Add((byte)basic.Motor.LeftMotor.Type);
            listByte.Add((byte)basic.Motor.LeftMotor.Min);
            listByte.Add((byte)basic.Motor.LeftMotor.Max);
            listByte.Add((byte)basic.Motor.LeftMotor.Scale);
            listByte.Add((byte)basic.Motor.RightMotor.Type);
            listByte.Add((byte)basic.Motor.RightMotor.Min);
            listByte.Add((byte)basic.Motor.RightMotor.Max);
            listByte.Add((byte)basic.Motor.RightMotor.Scale);
            return listByte;
        }

        /// <summary>
        ///     获取陀螺仪映射
        /// </summary>
        /// <param name="motion"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetMotionMappingList(MotionMappingBean motion)
        {
            var list = new List<byte>
            {
                (byte)motion.MapType, (byte)motion.OpenKeyId, (byte)motion.OpenMapMethod
            };
            // For MapType 3, DeadZero is written in the zero slot instead of Zero.
            if (motion.MapType == 3)
            {
                list.Add((byte)motion.DeadZero);
            }
            else
            {
                list.Add((byte)motion.Zero);
            }

            // Sensity itself is not written, only the X and Y values, and the reader rebuilds
            // Sensity from the X byte.
            list.Add((byte)motion.SensityX);
            list.Add((byte)motion.SensityY);
            list.Add((byte)motion.Mode);
            list.Add((byte)motion.OpenKeyExtId);
            return list;
        }

        /// <summary>
        ///     获取宏映射字节数组
        /// </summary>
        /// <param name="macro"></param>
        /// <returns></returns>
        private static IEnumerable<byte> GetMacroList(MacroGPBean macro)
        {
            // The header is the macro count followed by five offset bytes, all starting at 0.
            var lenEveryParcels = new List<byte> { (byte)macro.ListMacro.Count };
            for (var j = 0; j < 5; j++)
            {
                lenEveryParcels.Add(0);
            }

            var num = 0;
            // Offsets count 4-byte units from byte 6. Each macro takes one unit for its header
            // plus one per step, so each stored offset is a running sum. Macros with 3 and 2 steps
            // give offsets 0 and 4, and the last macro sets no following offset.
            for (var i = 0; i < macro.ListMacro.Count; i++)
            {
                if (i != macro.ListMacro.Count - 1)
                {
                    num += macro.ListMacro[i].ListStep.Count + 1;
                    lenEveryParcels[i + 2] = (byte)num;
                }
            }

            foreach (var oneMacroBeanGP in macro.ListMacro)
            {
                // Count_l and Count_h are written as stored. The reader takes Count_l as the step
                // count, so it must match ListStep.Count for every step to be read back.
                lenEveryParcels.Add((byte)oneMacroBeanGP.Btn);
                lenEveryParcels.Add(oneMacroBeanGP.Count_l);
                lenEveryParcels.Add(oneMacroBeanGP.Count_h);
                lenEveryParcels.Add((byte)oneMacroBeanGP.TriggerType);
                foreach (var macroActionBeanGP in oneMacroBeanGP.ListStep)
                {
                    // The time is divided by 10, and the int's first two bytes are written, low
                    // byte first on a little-endian machine. 250 writes {25, 0}, and values of
                    // 655360 or more lose their upper bits.
                    var bytes = BitConverter.GetBytes(macroActionBeanGP.TriggerTime / 10);
                    lenEveryParcels.Add(bytes[0]);
                    lenEveryParcels.Add(bytes[1]);
                    lenEveryParcels.Add((byte)macroActionBeanGP.Btn);
                    lenEveryParcels.Add((byte)macroActionBeanGP.State);
                }
            }

            // The block is padded with 0xFF to 538 bytes; five macros of 10 steps each use 6 +
            // 5*44 = 226 bytes. Content that already reaches 538 bytes is returned without
            // padding.
            var num2 = 538 - lenEveryParcels.Count;
            if (num2 <= 0)
            {
                return lenEveryParcels;
            }

            var array = Enumerable.Repeat(byte.MaxValue, num2).ToArray();
            lenEveryParcels.AddRange(array);
            return lenEveryParcels;
        }
    }
}
