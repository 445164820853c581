/*
 * Builds the byte frames sent to the gamepad and its dongle. Most builders start from a fresh
 * zeroed buffer with 0xA5 in byte 0 (15 bytes from getData, 24 from getPicData), put a sub-command
 * id in byte 1 and arguments from byte 2 on, then pass it to CrcData, which writes the 8-bit sum
 * of all earlier bytes into the last byte. K2 image frames use a 64-byte buffer headed 0x5A 0xA5
 * instead, with the type in byte 2. The named builders look up ids in CommandDic.SubCmdId by
 * string key and funnel into the getSendData overloads, so those overloads decide where every
 * argument lands. An argument array that is too long is dropped whole, and a checksummed frame is
 * still returned.
 */
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;

namespace LibCommon.Command
{
    public class XinputCommand
    {
        /// <summary>
        /// Length of the image-chunk frame from getPicData, whose checksum therefore sits in byte
        /// 23.
        /// </summary>
        public static int PerPicPackageMaxLength = 24;
        public static byte MaxLengthPerPackageDataWired = 20;
        /// <summary>
        /// Length of every standard frame from getData. The array bounds in the getSendData
        /// overloads are computed from data.Length and move with it. The packageIndex overload
        /// writes bytes 12 and 13 by index, though, and those stay in front of the checksum only
        /// while this is at least 15.
        /// </summary>
        public static int PerPackageMaxLength = 15;
        public static int PerPackageDataLength = 10;
        public static int K2PerPackageDataLength = 26;
        #region 其他
        /// <summary>
        /// 获取没有SubCmd的指令
        /// </summary>
        /// <param name="subCmd">指令</param>
        /// <returns></returns>
        public static byte[] getSendData(byte subCmd)
        {
            // For subCmd 0x10 the result is A5 10, twelve zero bytes, then the checksum 0xA5 +
            // 0x10 = 0xB5 in byte 14.
            var data = getData();
            data[1] = subCmd;
            return CrcData(data);
        }

        public static byte[] getSendData(byte subCmd, byte pArgs1)
        {
            var data = getData();
            data[1] = subCmd;
            data[2] = pArgs1;
            return CrcData(data);
        }

        private static byte[] getPicSendData(byte subCmd, byte pArgs1)
        {
            // Same layout as getSendData(subCmd, pArgs1) but 24 bytes long, so bytes 3..22 stay
            // zero and the checksum lands in byte 23.
            var data = getPicData();
            data[1] = subCmd;
            data[2] = pArgs1;
            return CrcData(data);
        }
        /// <summary>
        /// 有两个参数的指令
        /// </summary>
        /// <param name="subCmd"></param>
        /// <param name="pArgs"></param>
        /// <returns></returns>
        public static byte[] getSendData(byte subCmd, byte pArgs1, byte[] pArgs)
        {
            var data = getData();
            data[1] = subCmd;
            data[2] = pArgs1;
            // Too long an array leaves bytes 3..13 zero but still returns a valid frame carrying
            // subCmd and pArgs1, so the caller gets no sign that the arguments were dropped. A
            // null pArgs throws here.
            if (pArgs.Length > data.Length - 4)
            {
                return CrcData(data);
            }
            // The bound is data.Length - 4 = 11, the bytes 3..13 that sit before the checksum in
            // byte 14.
            for (int i = 0; i < pArgs.Length; i++)
            {
                data[i + 3] = pArgs[i];
            }
            return CrcData(data);
        }
        #endregion
        /// <summary>
        /// 停止按键映射
        /// </summary>
        /// <returns></returns>
        public static byte[] getStopKeyMapCmd()
        {
            // The stop and open builders differ only in byte 2, which is 1 here and 2 in
            // getOpenKeyMapCmd, under the same IsUseKeyMap id.
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["IsUseKeyMap"], 1);
        }

        /// <summary>
        /// 开发按键映射
        /// </summary>
        /// <returns></returns>
        public static byte[] getOpenKeyMapCmd()
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["IsUseKeyMap"], 2);
        }

        /// <summary>
        /// 获取笔记本升级指令
        /// </summary>
        /// <returns></returns>
        public static byte[] GetSoftUpgradeCmd(byte McuType)
        {
            // 115 and 130 both map to the 582 command, and 113 and 2 both map to the dongle
            // command. Any other value returns null, so callers must check before sending.
            if(McuType == 71)
            {
                return Get547UpgradeCmd();
            }
            else if(McuType == 113)
            {
                return Get571DongleUpgradeCmd();
            }
            else if(McuType == 115)
            {
                return Get582UpgradeCmd();
            }
            else if(McuType == 130)
            {
                return Get582UpgradeCmd();
            }
            else if(McuType == 1)
            {
                return GetFp1GamepadUpgradeCmd();
            }
            else if(McuType == 2)
            {
                return Get571DongleUpgradeCmd();
            }
            return null;
        }

        /// <summary>
        /// 升级CH547
        /// </summary>
        /// <returns></returns>
        public static byte[] Get547UpgradeCmd()
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["WCH547UpgradeCmd"], 12);
        }

        /// <summary>
        /// 582升级指令
        /// </summary>
        /// <returns></returns>
        public static byte[] Get582UpgradeCmd()
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["WCH582UpgradeCmd"], 11);
        }

        /// <summary>
        /// 事件手柄升级指令
        /// </summary>
        /// <returns></returns>
        public static byte[] GetFp1GamepadUpgradeCmd()
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["KZGPUpgradeCmd"], 11);
        }
        /// <summary>
        /// 转接头升级指令
        /// </summary>
        /// <returns></returns>
        public static byte[] Get571DongleUpgradeCmd()
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["Dongle571UpgradeCmd"], 1);
        }

        /// <summary>
        /// 包含数据的指令
        /// </summary>
        /// <param name="subCmd"></param>
        /// <param name="pArgs"></param>
        /// <returns></returns>
        public static byte[] getSendData(byte subCmd, byte[] pArgs)
        {
            var data = getData();
            data[1] = subCmd;
            // The bound is data.Length - 3 = 12, the bytes 2..13 that sit before the checksum in
            // byte 14.
            if (pArgs.Length > data.Length - 3)
            {
                return CrcData(data);
            }
            for (int i = 0; i < pArgs.Length; i++)
            {
                // Arguments start at byte 2 here, one byte earlier than in the overload with
                // pArgs1, which takes byte 2 for itself.
                data[i + 2] = pArgs[i];
            }
            return CrcData(data);
        }

        public static byte[] getSendData(byte subCmd, byte[] pArgs, int packageIndex)
        {
            var data = getData();
            data[1] = subCmd;
            // More than 10 bytes returns a frame with only subCmd: no arguments, no 0xA0 marker
            // and no index.
            if (pArgs.Length > data.Length - 5)
            {
                return CrcData(data);
            }
            for (int i = 0; i < pArgs.Length; i++)
            {
                data[i + 2] = pArgs[i];
            }

            // These two bytes follow the copied arguments, so pArgs is limited to 10 bytes.
            data[12] = 0xA0;
            // In an unchecked context the cast keeps only the low 8 bits, so index 256 is sent as
            // 0 and 300 as 44.
            data[13] = (byte)packageIndex;
            return CrcData(data);
        }

        public static byte[] getSendData(byte subCmd, byte pArgs1, byte pArgs2)
        {
            var data = getData();
            data[1] = subCmd;
            data[2] = pArgs1;
            data[3] = pArgs2;
            return CrcData(data);
        }
        public static byte[] getSendData(byte subCmd, byte pArgs1, byte pArgs2, byte pArgs3)
        {
            var data = getData();
            data[1] = subCmd;
            data[2] = pArgs1;
            data[3] = pArgs2;
            data[4] = pArgs3;
            return CrcData(data);
        }

        #region 新的命令
        /// <summary>
        /// 获取K1图片分片发送指代码
        /// </summary>
        /// <param name="SubCmdType"></param>
        /// <returns></returns>
        public static byte[] getK1PicPerDataCmd(byte SubCmdType)
        {
            // Uses the 24-byte frame, unlike getK1Info, which builds the same first three bytes in
            // a 15-byte frame.
            return XinputCommand.getPicSendData((byte)CommandDic.SubCmdId["K1CmdID"], SubCmdType);
        }

        public static byte[] getK2PicPerDataCmd(byte SubCmdType)
        {
            // K2 frames use their own 64-byte buffer and two-byte header instead of getData, with
            // the checksum in byte 63. For SubCmdType 1 the sum is 0x5A + 0xA5 + 0x01 = 0x100,
            // which wraps to 0x00.
            var data = new byte[64];
            data[0] = 0x5a;
            data[1] = 0xa5;
            data[2] = SubCmdType;
            data = CrcData(data);
            return data;
        }

        public static byte[] getK1Info(byte SubCmdType)
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], SubCmdType);
        }

        public static byte[] getK1ExtInfo()
        {
            // Builds the same frame as getK1Info(1).
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], 1);
        }

        public static byte[] getK1Info(byte SubCmdType, byte pArgs)
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], SubCmdType, pArgs);
        }

        public static byte[] getK1Info(byte SubCmdType, byte[] setParams)
        {
            // Builds exactly the frame that setK1Info builds from the same arguments: SubCmdType
            // in byte 2 and setParams in bytes 3..13, up to 11 bytes.
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], SubCmdType, setParams);
        }
        #region 有设置的命令
        /// <summary>
        /// 设置K1信息，例如灯光，摇杆配置
        /// </summary>
        /// <param name="SubCmdType"></param>
        /// <param name="setParams"></param>
        /// <returns></returns>
        public static byte[] setK1Info(byte SubCmdType, byte[] setParams)
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], SubCmdType, setParams);
        }
        /// <summary>
        /// 设置K1信息，例如灯光，摇杆配置
        /// </summary>
        /// <param name="SubCmdType"></param>
        /// <param name="setParam"></param>
        /// <returns></returns>
        public static byte[] setK1Info(byte SubCmdType, byte setParam)
        {
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], SubCmdType, setParam);
        }

        /// <summary>
        /// 设置连发
        /// </summary>
        /// <param name="keyId"></param>
        /// <param name="triggerType"></param>
        /// <param name="frequence"></param>
        /// <returns></returns>
        public static byte[] getBurstSetCommand(byte keyId, byte triggerType, byte frequence)
        {
            // Fills bytes 3..5 of the frame, after the burst id in byte 1 and the SET sub-id in
            // byte 2. The KeyBurstModel overload below builds the same frame from the model's
            // fields.
            var newParams = new byte[3];
            newParams[0] = keyId;
            newParams[1] = triggerType;
            newParams[2] = frequence;
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["BurstCmdID"], (byte)CommandDic.SubCmdId["SubCmdSETID"], newParams);
        }

        public static byte[] getSwitchIPCommand(byte deviceId)
        {
            var newParams = new byte[3];
            newParams[0] = (byte)deviceId;
            // Only newParams[0] is set, so the frame is A5 50 0F deviceId, then zeros up to the
            // checksum. 0x50 is the same subCmd that GetGamePadMapConfigCmd sends.
            return XinputCommand.getSendData(0x50, 0x0f, newParams);
        }

        public static byte[] getBurstSetCommand(KeyBurstModel keyBurstInfo)
        {
            var newParams = new byte[3];
            newParams[0] = keyBurstInfo.KeyId;
            newParams[1] = keyBurstInfo.TriggerType;
            newParams[2] = keyBurstInfo.Frequence;
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["BurstCmdID"], (byte)CommandDic.SubCmdId["SubCmdSETID"], newParams);
        }

        /// <summary>
        /// 获取连发
        /// </summary>
        /// <param name="keyId"></param>
        /// <returns></returns>
        public static byte[] getBurstCommand(byte keyId)
        {
            // keyId lands in byte 3, after the GET sub-id in byte 2.
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["BurstCmdID"], (byte)CommandDic.SubCmdId["SubCmdGETID"], keyId);
        }
        /// <summary>
        /// 设置触发点
        /// </summary>
        /// <param name="TriggerType"></param>
        /// <param name="paramsArr"></param>
        /// <returns></returns>
        public static byte[] GetK1TempAutoTrigger(byte TriggerType, byte[] paramsArr)
        {
            var data = new byte[11];
            byte lenth = 0;

            // On any other length this returns an 11-byte all-zero array, not a frame. It has no
            // 0xA5 and no checksum, and it is shorter than the 15 bytes the other standard
            // builders return.
            if(paramsArr.Length != 6)
            {
                return data;
            }

            var newParamsArr = new byte[9];
            // The full result is A5, K1CmdID, 06, 00, TriggerType, paramsArr[0..5], three zero
            // bytes, then the checksum, because getSendData copies these 9 bytes into frame bytes
            // 2..10.
            lenth = paramsArr[0];
            newParamsArr[0] = 6; //长度
            newParamsArr[1] = 0;
            newParamsArr[2] = TriggerType; //左扳机
            newParamsArr[3] = lenth;    //轮廓参数个数
            newParamsArr[4] = paramsArr[1];    //rtStart
            newParamsArr[5] = paramsArr[2];    //rtEffectTopForce
            newParamsArr[6] = paramsArr[3];    //rtEffectBottonForce
            newParamsArr[7] = paramsArr[4];    //rtTrigger
            newParamsArr[8] = paramsArr[5];    //rtRetrigger

            //更新目标数据
            data = getSendData((byte)CommandDic.SubCmdId["K1CmdID"], newParamsArr);

            return data;
        }

        /// <summary>
        /// 获取映射配置信息(用于指定映射模式下的配置更新)
        /// </summary>
        /// <param name="SubCmdType"></param>
        /// <returns></returns>
        public static byte[] GetGamePadMapConfigCmd(byte SubCmdType)
        {
            return XinputCommand.getSendData(0x50, SubCmdType);
        }

        /// <summary>
        /// 设置扳机震动
        /// </summary>
        /// <param name="VibFilter"></param>
        /// <param name="param"></param>
        /// <param name="pwmScal"></param>
        /// <returns></returns>
        public static byte[] GetTriggerVibSetCmd(byte TriggerType,byte BindType, byte VibFilter, byte[] param, byte pwmScal = 10)
        {
            byte lenth = 0;
            // A null param counts as zero values, so only the five header bytes of the payload are
            // filled.
            if(param != null)
            {
                lenth = (byte)param.Length;
            }

            var data = new byte[10];
            data[0] = 0x08;
            data[1] = TriggerType;//扳机（左右）
            data[2] = (byte)BindType;
            data[3] = VibFilter;
            data[4] = pwmScal;

            // More than five values copies none of them, silently. The length is cast to byte
            // first, so a 256-element array counts as 0.
            if (lenth >= 0 && lenth <= 5)
            {
                for (int i = 0; i < lenth; i++)
                {
                    data[5 + i] = param[i];
                }
            }

            // The 10-byte payload fills frame bytes 2..11 with 0x08 first, and bytes 12 and 13
            // stay zero.
            return XinputCommand.getSendData((byte)CommandDic.SubCmdId["K1CmdID"], data);
        }
        #endregion
        #endregion
        private static byte[] getData()
        {
            // Each call allocates a new array, so a frame returned earlier is never overwritten by
            // a later build.
            var data = new byte[PerPackageMaxLength];
            data[0] = 0xA5;
            return data;
        }
        /// <summary>
        /// 生成图片数据表示
        /// </summary>
        /// <returns></returns>
        private static byte[] getPicData()
        {
            var data = new byte[PerPicPackageMaxLength];
            data[0] = 0xA5;
            return data;
        }
        /// <summary>
        /// 生成校验值
        /// </summary>
        /// <param name="data">要校验的数据</param>
        public static byte[] CrcData(byte[] data)
        {
            return CrcData(data, 0);
        }
        /// <summary>
        /// Adds bytes start..Length-2 into a wrapping 8-bit sum and overwrites the last byte with
        /// it, changing the caller's array in place and returning that same array. Whatever the
        /// last byte held before is ignored. If start is past the last index, nothing changes, and
        /// an empty array is returned as is.
        /// </summary>
        public static byte[] CrcData(byte[] data, int start)
        {
            byte crc = 0x00;
            for (int i = start; i < data.Length; i++)
            {
                if (i == data.Length - 1)
                {
                    data[i] = crc;
                    break;
                }
                crc += data[i];
            }
            return data;
        }
    }
}
