/*
 * Turns raw packets handed over by a native callback into PS5 controller output: motor rumble
 * strengths and adaptive-trigger effect settings. callbackDataReceive copies each packet of 1 to
 * 64 bytes into managed memory and passes it to SendGamePadVibData. SendGamePadVibData decodes the
 * packet with ProcessDataWithResult, sends motor values at once, and passes each trigger effect
 * through GetSaveTriggerCmdPS5 and a per-side duplicate check. SendCmdToGamePad then writes
 * everything out through the current DInputDataManager instance. All fields are static and shared
 * by every caller: the last trigger command sent per side, two motor bytes that earlier packets
 * save and later trigger decoding reuses, and a packet counter.
 */
using LibCommon.Command;
using LibCommon.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameController.ServiceHandler.DataManager
{
    public class PS5DataManager
    {

        /// <summary>
        /// Last command sent for trigger type 1, compared by content in IsNewLeftData. It is null
        /// until the first command, so the first type-1 command is always sent.
        /// </summary>
        static byte[] lastLeftReceivedData;
        /// <summary>
        /// Last command sent for trigger type 2, with the same null-first rule as the type-1 cache.
        /// </summary>
        static byte[] lastRightReceivedData;
        /// <summary>
        /// These three caches back the motor duplicate checks below. Those checks keep the same
        /// compare-and-replace rule as the trigger checks, each against its own cache.
        /// </summary>
        static byte[] lastRightMotorReceivedData;
        static byte[] lastLeftMotorReceivedData;
        static byte[] lastRightLeftMotorReceivedData;
        /// <summary>
        /// Bytes saved from packets where data[0] is 0x02 and data[1] is 0x01 or 0x40: leftTmpData
        /// takes data[4] and rightTmpData takes data[3]. They persist across calls, so a later 0x26
        /// trigger packet can reuse a value from an earlier packet. Both start at 0.
        /// </summary>
        static int leftTmpData = 0;
        static int rightTmpData = 0;
        /// <summary>
        /// Counts packets accepted by callbackDataReceive, those of 1 to 64 bytes. Nothing in this
        /// class resets it.
        /// </summary>
        public static int packageCount = 0;
        /// <summary>
        /// Decodes one packet and acts on each part on its own. Motor values go out on a new thread
        /// whenever they are present, with no duplicate check. Each trigger command is built and
        /// logged, and is sent only when its bytes differ from the previous command for that
        /// trigger type. Exceptions from decoding a packet that is too short reach the caller.
        /// </summary>
        public static bool SendGamePadVibData(byte[] data)
        {
            // Decoding also updates leftTmpData and rightTmpData, so it has to run before any
            // trigger command is built from the result.
            var result = ProcessDataWithResult(data);

            // 处理电机数据
            if (result.HasValidMotorData)
            {
                // The thread is started and not awaited. Two packets arriving close together may
                // therefore have their motor commands delivered in either order.
                DInputSendMotorTestDataNew(result.LeftMotor, result.RightMotor);
            }

            // 处理左扳机数据
            if (result.HasValidLeftTriggerData)
            {
                // The result's Left fields hold the effect decoded from data[22] onward, and they
                // go out as trigger type 1. The array puts the mode first and then the five
                // parameters, the six-byte layout GetSaveTriggerCmdPS5 requires.
                byte[] leftArr = { result.LeftMode, result.LeftParam[0], result.LeftParam[1], result.LeftParam[2], result.LeftParam[3], result.LeftParam[4] };
                byte[] leftCmdData = GetSaveTriggerCmdPS5(1, leftArr);
                FLog.d("PS5 Auto trigger apply leftCmdData:" + CommonUtils.byteToHexString(leftCmdData));

                // The log line above is written even when the command repeats; only the send is
                // suppressed.
                if (IsNewLeftData(leftCmdData))
                {
                    SendCmdToGamePad(leftCmdData);
                }
            }

            // 处理右扳机数据
            if (result.HasValidRightTriggerData)
            {
                // The result's Right fields come from the block starting at data[11] and go out as
                // trigger type 2.
                byte[] rightArr = { result.RightMode, result.RightParam[0], result.RightParam[1], result.RightParam[2], result.RightParam[3], result.RightParam[4] };
                byte[] rightCmdData = GetSaveTriggerCmdPS5(2, rightArr);
                FLog.d("PS5 Auto trigger apply rightCmdData:" + CommonUtils.byteToHexString(rightCmdData));
                if (IsNewRightData(rightCmdData))
                {
                    SendCmdToGamePad(rightCmdData);
                }
            }
            // Returns true in every case, including when nothing was sent.
            return true;
        }

        /// <summary>
        /// Decodes a packet into a PS5DataResult without sending anything, though it does update
        /// leftTmpData and rightTmpData. It always reads data[0], data[1], data[11] and data[22],
        /// and some branches read up to data[31]. The array must therefore hold at least 23 bytes,
        /// and 32 for those branches, or an IndexOutOfRangeException is thrown. For each side, a
        /// selector byte (data[11] or data[22]) picks a mode, and the bytes that follow feed the
        /// five parameters.
        /// </summary>
        public static PS5DataResult ProcessDataWithResult(byte[] data)
        {
            // A new result starts with both modes at 0xFF and every HasValid flag false, so any
            // part not set below reads as absent.
            var result = new PS5DataResult();

            // 处理震动数据
            if ((data[0] == 0x02 && (data[1] == 0x03 || data[1] == 0x01)))
            {
                // The motor bytes are swapped relative to their order in the packet: data[4] is
                // left and data[3] is right. For example, a packet 02 03 xx 40 C0 gives LeftMotor
                // 0xC0 and RightMotor 0x40.
                result.LeftMotor = data[4];
                result.RightMotor = data[3];
                result.HasValidMotorData = true;
            }
            else
            {
                result.HasValidMotorData = false;
            }

            // 保存临时数据
            if ((data[0] == 0x02 && (data[1] == 0x01 || data[1] == 0x40)))
            {
                // This check is independent of the motor check above. A data[1] of 0x01 satisfies
                // both, while 0x40 only saves the values and produces no motor output. The saved
                // left value is read by the data[22] 0x26 branch, in this call or a later one.
                leftTmpData = data[4];
                rightTmpData = data[3];
            }

            if ((data[1] & 0x0F) != 0x01 || (data[1] & 0x0F) != 0x02 || (data[1] & 0x0F) != 0x03 || (data[1] & 0x0F) != 0x00)
            {
                // 0xFF marks a side with no decoded effect. A selector value that no case matches,
                // or a branch that sets no mode, leaves it at 0xFF, and that side is left out of
                // the result.
                byte rightMode = 0xFF;
                byte leftMode = 0xFF;
                // The parameter arrays are new and zeroed on each call, so any index a branch does
                // not assign stays 0.
                byte[] rightParam = new byte[5];
                byte[] leftParam = new byte[5];

                // Selector for the block whose effect ends up in the result's Right fields.
                // Parameters come from data[12] to data[14], plus data[20] for 0x26.
                switch (data[11])
                {
                    case 0x01:
                        // Mode 0x01 with two parameters copied unchanged. For example,
                        // data[12..13] = 0x10, 0x80 gives {0x10, 0x80, 0, 0, 0}.
                        leftMode = 0x01;
                        leftParam[0] = data[12];
                        leftParam[1] = data[13];
                        leftParam[2] = 0x00;
                        leftParam[3] = 0x00;
                        leftParam[4] = 0x00;
                        break;
                    case 0x02:
                        // Three raw parameters under mode 0x03. For example, data[12..14] = 0x0A,
                        // 0x14, 0x1E gives {0x0A, 0x14, 0x1E, 0, 0}.
                        leftMode = 0x03;
                        leftParam[0] = data[12];
                        leftParam[1] = data[13];
                        leftParam[2] = data[14];
                        leftParam[3] = 0x00;
                        leftParam[4] = 0x00;
                        break;
                    case 0x05:
                        // Selector 0x05 gives mode 0x00 with all parameters zero. Unlike 0xFF,
                        // this still counts as a valid effect and is sent.
                        leftMode = 0x00;
                        leftParam[0] = 0x00;
                        leftParam[1] = 0x00;
                        leftParam[2] = 0x00;
                        leftParam[3] = 0x00;
                        leftParam[4] = 0x00;
                        break;
                    case 0x06:
                        // Reorders the bytes: data[14] first, then data[13] twice, then data[12].
                        // For data[12..14] = 0x01, 0x02, 0x03 the parameters are {0x03, 0x02,
                        // 0x02, 0x01, 0}.
                        leftMode = 0x02;
                        leftParam[0] = data[14];
                        leftParam[1] = data[13];
                        leftParam[2] = data[13];
                        leftParam[3] = data[12];
                        leftParam[4] = 0x00;
                        break;
                    case 0x21:
                        leftMode = 0x01;
                        // The first matching test sets parameters 0 and 1. For data[12] = 0xFF and
                        // data[13] = 0x03 that is {0x01, 0x40}.
                        if (data[12] == 0x00)
                        {
                            leftParam[0] = 0x78;
                            leftParam[1] = 0x01;
                            leftParam[2] = 0x00;
                            leftParam[3] = 0x00;
                            leftParam[4] = 0x00;
                        }
                        else if (data[12] == 0xff && data[13] == 0x03)
                        {
                            leftParam[0] = 0x01;
                            leftParam[1] = 0x40;
                            leftParam[2] = 0x00;
                            leftParam[3] = 0x00;
                            leftParam[4] = 0x00;
                        }
                        else
                        {
                            leftParam[0] = 0x01;
                            leftParam[1] = 0x01;
                            leftParam[2] = 0x00;
                            leftParam[3] = 0x00;
                            leftParam[4] = 0x00;
                        }
                        // This runs after the tests above and replaces their parameters. For
                        // data[12..14] = 0xFF, 0x03, 0xFF the result is {0x6E, 0x32, 0, 0, 0}
                        // instead of {0x01, 0x40, ...}.
                        if (data[12] == 0xff && data[13] == 0x03 && data[14] == 0xff)
                        {
                            leftMode = 0x01;
                            leftParam[0] = 0x6e;
                            leftParam[1] = 0x32;
                            leftParam[2] = 0x00;
                        }
                        break;
                    case 0x25:
                        // Second-level selector in data[12], with data[14] choosing further under
                        // 0x14 and 0x24. Most branches here ignore the packet's values and use
                        // fixed parameters.
                        switch (data[12])
                        {
                            case 0x14:
                                switch (data[14])
                                {
                                    // In these fixed tables, parameter 4 stays 0 unless the branch
                                    // sets it, as case 0x03 and the default do.
                                    case 0x02:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x46;
                                        leftParam[1] = 0x14;
                                        leftParam[2] = 0x14;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x06:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x46;
                                        leftParam[1] = 0x3c;
                                        leftParam[2] = 0x14;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x01:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x14;
                                        leftParam[1] = 0x0a;
                                        leftParam[2] = 0x14;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x03:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x32;
                                        leftParam[1] = 0x1e;
                                        leftParam[2] = 0x01;
                                        leftParam[3] = 0x00;
                                        leftParam[4] = 0x01;
                                        break;
                                    default:
                                        leftMode = 0x02;
                                        leftParam[0] = 0x32;
                                        leftParam[1] = 0x01;
                                        leftParam[2] = 0x0a;
                                        leftParam[3] = 0x0a;
                                        leftParam[4] = 0x0a;
                                        break;
                                }
                                break;
                            case 0x0c:
                                leftMode = 0x03;
                                leftParam[0] = 0x46;
                                leftParam[1] = 0x00;
                                leftParam[2] = 0x0c;
                                leftParam[3] = 0x00;
                                break;
                            case 0x24:
                                // Values of data[14] from 0x00 to 0x06 raise parameter 2 in steps
                                // of 10, from 0x0A to 0x46. For example, data[14] = 0x03 gives
                                // {0x0A, 0x24, 0x28, 0}. Any other data[14] matches no case, so
                                // leftMode stays 0xFF and this side is left out of the result.
                                switch (data[14])
                                {
                                    case 0x00:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x0a;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x01:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x14;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x02:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x1e;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x03:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x28;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x04:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x32;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x05:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x3c;
                                        leftParam[3] = 0x00;
                                        break;
                                    case 0x06:
                                        leftMode = 0x03;
                                        leftParam[0] = 0x0a;
                                        leftParam[1] = 0x24;
                                        leftParam[2] = 0x46;
                                        leftParam[3] = 0x00;
                                        break;
                                }
                                break;
                            case 0x44:
                                leftMode = 0x03;
                                leftParam[0] = 0x46;
                                leftParam[1] = 0x32;
                                leftParam[2] = 0x44;
                                leftParam[3] = 0x00;
                                break;
                            case 0x48:
                                // Copies data[12] (here 0x48) into parameter 1 and data[14] into
                                // parameter 3, with parameter 4 set to 1.
                                if (data[13] == 0x00 && data[14] == 0x04)
                                {
                                    leftMode = 0x03;
                                    leftParam[0] = 0x40;
                                    leftParam[1] = data[12];
                                    leftParam[2] = 0x00;
                                    leftParam[3] = data[14];
                                    leftParam[4] = 0x01;
                                }
                                else
                                {
                                    leftMode = 0x03;
                                    leftParam[0] = 0x40;
                                    leftParam[1] = data[12];
                                    leftParam[2] = 0x00;
                                    leftParam[3] = data[14];
                                    leftParam[4] = 0x01;
                                }
                                break;
                            default:
                                // Two fixed patterns are checked before the fallback. A break
                                // inside either if leaves the data[12] switch and skips the
                                // fallback. For example, data[12..14] = 0x04, 0x01, 0x05 gives
                                // {0x50, 0xC8, 0x5A, 0}, while 0x04, 0x01, 0x06 reaches the
                                // fallback and gives {0x40, 0x04, 0x00, 0x06, 0x01}.
                                if ((data[12] == 0x04 && data[13] == 0x01))
                                {
                                    if ((data[14] == 0x05 || data[14] == 0x07))
                                    {
                                        leftMode = 0x03;
                                        leftParam[0] = 0x50;
                                        leftParam[1] = 0xc8;
                                        leftParam[2] = 0x5a;
                                        leftParam[3] = 0x00;
                                        break;
                                    }
                                }

                                // Exact triple 0x40, 0x01, 0x03 maps to the fixed set {0x78, 0x96,
                                // 0x3C, 0}; any other value of data[14] falls through.
                                if ((data[12] == 0x40 && data[13] == 0x01 && data[14] == 0x03))
                                {
                                    leftMode = 0x03;
                                    leftParam[0] = 0x78;
                                    leftParam[1] = 0x96;
                                    leftParam[2] = 0x3c;
                                    leftParam[3] = 0x00;
                                    break;
                                }

                                leftMode = 0x03;
                                leftParam[0] = 0x40;
                                leftParam[1] = data[12];
                                leftParam[2] = 0x00;
                                leftParam[3] = data[14];
                                leftParam[4] = 0x01;
                                break;
                        }
                        break;
                    case 0x26:
                        // Parameter 0 inverts data[12]. Parameter 2 scales data[13] + 1 by 30 and
                        // truncates the result to a byte in the default unchecked context. For
                        // example, data[12] = 0xF0 and data[13] = 0x01 give 0x0F and 60, while
                        // data[13] = 0x08 gives 270, which is kept as 14.
                        leftMode = 0x02;
                        leftParam[0] = (byte)(0xff - data[12]);
                        leftParam[1] = 0x01;
                        leftParam[2] = (byte)((data[13] + 1) * 30);
                        leftParam[3] = data[20];
                        leftParam[4] = 0x00;
                        break;
                }

                // Selector for the block that ends up in the result's Left fields. It uses the
                // same kinds of selector values shifted by eleven bytes, so data[23] to data[25]
                // play the part of data[12] to data[14]. Branches 0x21 and 0x26 also read data[26]
                // to data[31].
                switch (data[22])
                {
                    case 0x01:
                        rightMode = 0x01;
                        rightParam[0] = data[23];
                        rightParam[1] = data[24];
                        rightParam[2] = 0x00;
                        rightParam[3] = 0x00;
                        rightParam[4] = 0x00;
                        break;
                    case 0x02:
                        rightMode = 0x03;
                        rightParam[0] = data[23];
                        rightParam[1] = data[24];
                        rightParam[2] = data[25];
                        rightParam[3] = 0x00;
                        rightParam[4] = 0x00;
                        break;
                    case 0x05:
                        rightMode = 0x00;
                        rightParam[0] = 0x00;
                        rightParam[1] = 0x00;
                        rightParam[2] = 0x00;
                        rightParam[3] = 0x00;
                        rightParam[4] = 0x00;
                        break;
                    case 0x06:
                        rightMode = 0x02;
                        rightParam[0] = data[25];
                        rightParam[1] = data[24];
                        rightParam[2] = data[24];
                        rightParam[3] = data[23];
                        rightParam[4] = 0x00;
                        break;
                    case 0x21:
                        // The first match sets parameters 0 and 1, and then two overrides apply in
                        // order. data[24] = 0x03 sets {0x8C, data[28] + 1}, and then data[23] =
                        // 0x80 sets {0x80, data[27]}, which wins if both hold. For data[23] =
                        // 0xC0, data[24] = 0x03 and data[28] = 0x09 the result is {0x8C, 0x0A, 0,
                        // 0, 0}; a data[28] of 0xFF wraps to 0.
                        if (data[23] == 0x00)
                        {
                            rightMode = 0x01;
                            rightParam[0] = 0x78;
                            rightParam[1] = 0x01;
                            rightParam[2] = 0x00;
                            rightParam[3] = 0x00;
                            rightParam[4] = 0x00;
                        }
                        else if (data[23] == 0xfc)
                        {
                            rightMode = 0x01;
                            rightParam[0] = 0x01;
                            rightParam[1] = 0x60;
                            rightParam[2] = 0x00;
                            rightParam[3] = 0x00;
                            rightParam[4] = 0x00;
                        }
                        else if (data[23] == 0xc0 && data[24] == 0x03)
                        {
                            rightMode = 0x01;
                            rightParam[0] = 0x01;
                            rightParam[1] = 0x60;
                            rightParam[2] = 0x00;
                            rightParam[3] = 0x00;
                            rightParam[4] = 0x00;
                        }
                        else
                        {
                            rightMode = 0x01;
                            rightParam[0] = 0x00;
                            rightParam[1] = 0x01;
                            rightParam[2] = 0x00;
                            rightParam[3] = 0x00;
                            rightParam[4] = 0x00;
                        }
                        if (data[24] == 0x03)
                        {
                            rightParam[0] = 0x8c;
                            rightParam[1] = (byte)(data[28] + 1);
                        }
                        if (data[23] == 0x80)
                        {
                            rightParam[0] = 0x80;
                            rightParam[1] = data[27];
                        }
                        break;
                    case 0x25:
                        // Unlike the data[11] side, 0x25 has no sub-cases here. It copies data[23]
                        // and data[25] into parameters 1 and 3 under mode 0x03.
                        rightMode = 0x03;
                        rightParam[0] = 0x40;
                        rightParam[1] = data[23];
                        rightParam[2] = 0x00;
                        rightParam[3] = data[25];
                        rightParam[4] = 0x01;
                        break;
                    case 0x26:
                        // Uses leftTmpData, the data[4] byte saved from this or an earlier 0x01 or
                        // 0x40 packet. If no such packet has arrived yet, the value is 0.
                        if (data[23] == 0xf0 && data[24] == 0x03 && data[26] == 0x00)
                        {
                            rightMode = 0x01;
                            rightParam[0] = 0x1e;
                            rightParam[1] = (byte)leftTmpData;
                            rightParam[2] = 0x00;
                            rightParam[3] = 0x00;
                            rightParam[4] = 0x00;
                        }
                        else if (data[23] == 0xff && data[24] == 0x03 && data[26] == 0xff)
                        {
                            // This pattern gives 0xFF, so the result's Left fields stay invalid
                            // and no type-1 command is built for this packet.
                            rightMode = 0xFF;
                        }
                        else
                        {
                            rightMode = 0x02;
                            rightParam[0] = (byte)(0xff - data[23]);
                            rightParam[1] = 0x01;
                            // Parameter 2 is data[24] + 1 scaled by 30 when data[25] is zero, and
                            // otherwise the largest of data[25] to data[28]. For example, 0x10,
                            // 0x40, 0x20, 0x05 gives 0x40, and data[24] = 0x01 with data[25] = 0
                            // gives 60.
                            if (data[25] == 0x00)
                            {
                                rightParam[2] = (byte)((data[24] + 1) * 30);
                            }
                            else
                            {
                                rightParam[2] = Math.Max(Math.Max(data[25], data[26]), Math.Max(data[27], data[28]));
                            }
                            rightParam[3] = data[31];
                            rightParam[4] = 0x00;
                        }
                        break;
                }

                // 仅当检测到有效的扳机数据时才更新结果
                if (rightMode >= 0 && rightMode < 0xff)
                {
                    // Cross-over: the effect decoded from data[22] (rightMode) fills the result's
                    // Left fields and is sent as trigger type 1. The effect from data[11]
                    // (leftMode) fills the Right fields and is sent as type 2. Array.Copy copies
                    // the bytes, so the result shares no arrays with this method.
                    result.HasValidLeftTriggerData = true;
                    result.LeftMode = rightMode;
                    Array.Copy(rightParam, result.LeftParam, 5);
                }

                if (leftMode >= 0 && leftMode < 0xff)
                {
                    result.HasValidRightTriggerData = true;
                    result.RightMode = leftMode;
                    Array.Copy(leftParam, result.RightParam, 5);
                }
            }

            // A side with no decoded effect keeps the constructor defaults: HasValid false and
            // mode 0xFF.
            return result;
        }

        /// <summary>
        /// Decodes a packet and sends trigger commands directly, without building a PS5DataResult
        /// and without any motor output. The data[11] block fills rightMode and goes out as trigger
        /// type 2, and the data[22] block fills leftMode and goes out as type 1, the same routing
        /// as SendGamePadVibData. Several selectors decode differently here, however, so a change
        /// to one decoder does not carry over to the other.
        /// </summary>
        private static void ProcessData(byte[] data)
        {
            if ((data[0] == 0x02 && (data[1] == 0x01 || data[1] == 0x40)))
            {
                leftTmpData = data[4];
                rightTmpData = data[3];
            }

            if ((data[1] & 0x0F) != 0x01 || (data[1] & 0x0F) != 0x02 || (data[1] & 0x0F) != 0x03 || (data[1] & 0x0F) != 0x00)
            {

                byte leftMode = 0xFF, rightMode = 0xFF;
                byte[] leftParam = new byte[5];
                byte[] rightParam = new byte[5];

                // Selector handling differs from ProcessDataWithResult. Here 0x24 handles only
                // data[14] values 0x04 to 0x06, with 0x46 as the first parameter. The fallback for
                // any other data[12] copies data[12] and data[14].
                if (data[11] == 0x25)
                {
                    if (data[12] == 0x14)
                    {
                        if (data[14] == 0x02)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x46;
                            rightParam[1] = 0x14;
                            rightParam[2] = 0x14;
                            rightParam[3] = 0x00;
                        }
                        else if (data[14] == 0x06)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x46;
                            rightParam[1] = 0x3c;
                            rightParam[2] = 0x14;
                            rightParam[3] = 0x00;
                        }
                        else if (data[14] == 0x01)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x14;
                            rightParam[1] = 0x0a;
                            rightParam[2] = 0x14;
                            rightParam[3] = 0x00;
                        }
                        else if (data[14] == 0x03)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x32;
                            rightParam[1] = 0x1e;
                            rightParam[2] = 0x01;
                            rightParam[3] = 0x00;
                            rightParam[4] = 0x01;
                        }
                        else
                        {
                            rightMode = 0x02;
                            rightParam[0] = 0x32;
                            rightParam[1] = 0x01;
                            rightParam[2] = 0x0a;
                            rightParam[3] = 0x0a;
                            rightParam[4] = 0x0a;
                        }
                    }
                    else if (data[12] == 0x0c)
                    {
                        rightMode = 0x03;
                        rightParam[0] = 0x46;
                        rightParam[1] = 0x00;
                        rightParam[2] = 0x0c;
                        rightParam[3] = 0x00;
                    }
                    else if (data[12] == 0x24)
                    {
                        if (data[14] == 0x04)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x46;
                            rightParam[1] = 0x28;
                            rightParam[2] = 0x24;
                            rightParam[3] = 0x00;
                        }
                        else if (data[14] == 0x05)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x46;
                            rightParam[1] = 0x32;
                            rightParam[2] = 0x24;
                            rightParam[3] = 0x00;
                        }
                        else if (data[14] == 0x06)
                        {
                            rightMode = 0x03;
                            rightParam[0] = 0x46;
                            rightParam[1] = 0x3c;
                            rightParam[2] = 0x24;
                            rightParam[3] = 0x00;
                        }
                    }
                    else if (data[12] == 0x44)
                    {
                        rightMode = 0x03;
                        rightParam[0] = 0x46;
                        rightParam[1] = 0x32;
                        rightParam[2] = 0x44;
                        rightParam[3] = 0x00;
                    }
                    else
                    {
                        rightMode = 0x03;
                        rightParam[0] = 0x40;
                        rightParam[1] = data[12];
                        rightParam[2] = 0x00;
                        rightParam[3] = data[14];
                        rightParam[4] = 0x01;
                    }
                }
                else if (data[11] == 0x02)
                {
                    rightMode = 0x03;
                    rightParam[0] = data[12];
                    rightParam[1] = data[13];
                    rightParam[2] = data[14];
                    rightParam[3] = 0x00;
                    rightParam[4] = 0x00;
                }
                else if (data[11] == 0x01)
                {
                    // Mode 0x01 here takes data[12] and data[14] and skips data[13], whereas
                    // ProcessDataWithResult uses data[12] and data[13].
                    rightMode = 0x01;
                    rightParam[0] = data[12];
                    rightParam[1] = data[14];
                    rightParam[2] = 0x00;
                    rightParam[3] = 0x00;
                    rightParam[4] = 0x00;
                }
                else if (data[11] == 0x21)
                {
                    rightMode = 0x01;
                    if (data[12] == 0x00)
                    {
                        rightParam[0] = 0x78;
                    }
                    else
                    {
                        rightParam[0] = 0x00;
                    }
                    rightParam[1] = 0x01;
                    rightParam[2] = 0x00;
                    rightParam[3] = 0x00;
                    rightParam[4] = 0x00;
                }
                else if (data[11] == 0x26)
                {
                    // Uses rightTmpData (the saved data[3]), where the data[22] side below uses
                    // leftTmpData. A data[12] of 0xFE passes data[15], data[16] and data[20]
                    // through behind a fixed 0x32. Any other pattern takes the largest of data[14]
                    // to data[17].
                    if (data[12] == 0xf0 && data[13] == 0x03 && data[15] == 0x00)
                    {
                        rightMode = 0x01;
                        rightParam[0] = 0x1e;
                        rightParam[1] = (byte)rightTmpData;
                        rightParam[2] = 0x00;
                        rightParam[3] = 0x00;
                        rightParam[4] = 0x00;
                    }
                    else if (data[12] == 0xfe)
                    {
                        rightMode = 0x02;
                        rightParam[0] = 0x32;
                        rightParam[1] = data[15];
                        rightParam[2] = data[16];
                        rightParam[3] = data[20];
                        rightParam[4] = 0x00;
                    }
                    else
                    {
                        rightMode = 0x02;
                        rightParam[0] = 0x80;
                        rightParam[1] = 0x01;
                        rightParam[2] = Math.Max(Math.Max(data[14], data[15]), Math.Max(data[16], data[17]));
                        rightParam[3] = data[20];
                        rightParam[4] = 0x00;
                    }
                }
                else if (data[11] == 0x05)
                {
                    rightMode = 0x00;
                    rightParam[0] = 0x00;
                    rightParam[1] = 0x00;
                    rightParam[2] = 0x00;
                    rightParam[3] = 0x00;
                    rightParam[4] = 0x00;
                }

                // The data[22] block follows the same selector set as the data[11] block above,
                // with every byte index shifted by eleven.
                if (data[22] == 0x25)
                {
                    leftMode = 0x03;
                    leftParam[0] = 0x40;
                    leftParam[1] = data[23];
                    leftParam[2] = 0x00;
                    leftParam[3] = data[25];
                    leftParam[4] = 0x01;
                }
                else if (data[22] == 0x02)
                {
                    leftMode = 0x03;
                    leftParam[0] = data[23];
                    leftParam[1] = data[24];
                    leftParam[2] = data[25];
                    leftParam[3] = 0x00;
                    leftParam[4] = 0x00;
                }
                else if (data[22] == 0x01)
                {
                    // Mode 0x01 reads data[23] and data[25], mirroring the data[12] and data[14]
                    // choice on the data[11] side.
                    leftMode = 0x01;
                    leftParam[0] = data[23];
                    leftParam[1] = data[25];
                    leftParam[2] = 0x00;
                    leftParam[3] = 0x00;
                    leftParam[4] = 0x00;
                }
                else if (data[22] == 0x21)
                {
                    leftMode = 0x01;
                    if (data[23] == 0x00)
                    {
                        leftParam[0] = 0x78;
                    }
                    else
                    {
                        leftParam[0] = 0x00;
                    }
                    leftParam[1] = 0x01;
                    leftParam[2] = 0x00;
                    leftParam[3] = 0x00;
                    leftParam[4] = 0x00;
                    // The same two overrides as in ProcessDataWithResult: data[24] = 0x03 sets
                    // {0x8C, data[28] + 1}, and then data[23] = 0x80 sets {0x80, data[27]}.
                    if (data[24] == 0x03)
                    {
                        leftParam[0] = 0x8c;
                        leftParam[1] = (byte)(data[28] + 1);
                    }
                    if (data[23] == 0x80)
                    {
                        leftParam[0] = 0x80;
                        leftParam[1] = data[27];
                    }
                }
                else if (data[22] == 0x26)
                {
                    if (data[23] == 0xf0 && data[24] == 0x03 && data[26] == 0x00)
                    {
                        leftMode = 0x01;
                        leftParam[0] = 0x1e;
                        leftParam[1] = (byte)leftTmpData;
                        leftParam[2] = 0x00;
                        leftParam[3] = 0x00;
                        leftParam[4] = 0x00;
                    }
                    else if (data[23] == 0xff && data[24] == 0x03 && data[26] == 0xff)
                    {
                        leftMode = 0xFF;
                    }
                    else
                    {
                        leftMode = 0x02;
                        leftParam[0] = 0x80;
                        leftParam[1] = 0x01;
                        // Unlike ProcessDataWithResult, a zero data[25] gives parameter 2 the
                        // fixed value 1 instead of a value scaled by 30.
                        if (data[25] == 0x00)
                        {
                            leftParam[2] = 0x01;
                        }
                        else
                        {
                            leftParam[2] = Math.Max(Math.Max(data[25], data[26]), Math.Max(data[27], data[28]));
                        }
                        leftParam[3] = data[31];
                        leftParam[4] = 0x00;
                    }
                }
                else if (data[22] == 0x05)
                {
                    leftMode = 0x00;
                    leftParam[0] = 0x00;
                    leftParam[1] = 0x00;
                    leftParam[2] = 0x00;
                    leftParam[3] = 0x00;
                    leftParam[4] = 0x00;
                }

                if (leftMode >= 0 && leftMode < 0xff)
                {
                    // Type 1 is built, deduplicated and sent before type 2, and each mode is
                    // logged before its command bytes.
                    byte[] leftArr = { leftMode, leftParam[0], leftParam[1], leftParam[2], leftParam[3], leftParam[4] };
                    byte[] leftCmdData = GetSaveTriggerCmdPS5(1, leftArr);
                    FLog.d("left trigger Mode:" + leftMode.ToString());
                    FLog.d("PS5 Auto trigger apply leftCmdData:" + CommonUtils.byteToHexString(leftCmdData));

                    if (IsNewLeftData(leftCmdData))
                    {
                        SendCmdToGamePad(leftCmdData);
                    }
                }
                if (rightMode >= 0 && rightMode < 0xff)
                {
                    byte[] rightArr = { rightMode, rightParam[0], rightParam[1], rightParam[2], rightParam[3], rightParam[4] };
                    byte[] rightCmdData = GetSaveTriggerCmdPS5(2, rightArr);
                    FLog.d("right trigger Mode:" + rightMode.ToString());
                    FLog.d("PS5 Auto trigger apply rightCmdData:" + CommonUtils.byteToHexString(rightCmdData));

                    if (IsNewRightData(rightCmdData))
                    {
                        SendCmdToGamePad(rightCmdData);
                    }
                }
            }
        }







        /// <summary>
        /// Compares by content with SequenceEqual, not by reference. On a new value it stores the
        /// caller's array itself and returns true; a repeat returns false. A caller that changes
        /// the array after passing it also changes the stored value, so each call should pass a
        /// fresh array. Both outcomes write a line to the console.
        /// </summary>
        private static bool IsNewRightLeftMotorData(byte[] data)
        {
            if (lastRightLeftMotorReceivedData == null || !lastRightLeftMotorReceivedData.SequenceEqual(data))
            {
                Console.WriteLine($"处理新数据包: {BitConverter.ToString(data)}");
                lastRightLeftMotorReceivedData = data;
                return true;
            }
            else
            {
                Console.WriteLine("数据包与上次相同，跳过处理");
                return false;
            }
        }

        /// <summary>
        /// Same compare-and-store rule as IsNewRightLeftMotorData, against its own cache.
        /// </summary>
        private static bool IsNewRightMotorData(byte[] data)
        {
            if (lastRightMotorReceivedData == null || !lastRightMotorReceivedData.SequenceEqual(data))
            {
                Console.WriteLine($"处理新数据包: {BitConverter.ToString(data)}");
                lastRightMotorReceivedData = data;
                return true;
            }
            else
            {
                Console.WriteLine("数据包与上次相同，跳过处理");
                return false;
            }
        }

        /// <summary>
        /// Same compare-and-store rule, against the left-motor cache.
        /// </summary>
        private static bool IsNewLeftMotorData(byte[] data)
        {
            if (lastLeftMotorReceivedData == null || !lastLeftMotorReceivedData.SequenceEqual(data))
            {
                Console.WriteLine($"处理新数据包: {BitConverter.ToString(data)}");
                lastLeftMotorReceivedData = data;
                return true;
            }
            else
            {
                Console.WriteLine("数据包与上次相同，跳过处理");
                return false;
            }
        }

        /// <summary>
        /// Used by both trigger paths for type-1 commands, so SendGamePadVibData and ProcessData
        /// share one last-sent value. A command sent by one path suppresses an identical command
        /// from the other.
        /// </summary>
        private static bool IsNewLeftData(byte[] data)
        {
            if (lastLeftReceivedData == null || !lastLeftReceivedData.SequenceEqual(data))
            {
                Console.WriteLine($"处理新数据包: {BitConverter.ToString(data)}");
                lastLeftReceivedData = data;
                return true;
            }
            else
            {
                Console.WriteLine("数据包与上次相同，跳过处理");
                return false;
            }
        }

        /// <summary>
        /// Shared in the same way by both paths for type-2 commands.
        /// </summary>
        private static bool IsNewRightData(byte[] data)
        {
            if (lastRightReceivedData == null || !lastRightReceivedData.SequenceEqual(data))
            {
                Console.WriteLine($"处理新数据包: {BitConverter.ToString(data)}");
                lastRightReceivedData = data;
                return true;
            }
            else
            {
                Console.WriteLine("数据包与上次相同，跳过处理");
                return false;
            }
        }
        /// <summary>
        /// Runs on a new thread so the calling thread is not held by the wait. It sends the default
        /// test motor command, waits 2000 ms, and then sends getTestMotorCommand(0, 0).
        /// </summary>
        private static void DInputSendMotorTestData()
        {
            Thread thread = new Thread((o) => {
                SendCmdToGamePad(DongleCommand.getTestMotorCommand());
                Thread.Sleep(2000);
                SendCmdToGamePad(DongleCommand.getTestMotorCommand(0, 0));
            });
            thread.Start();
        }

        /// <summary>
        /// The same two-step sequence with strengths given by the caller. Overlapping calls each
        /// run their own 2000 ms wait, so an earlier call's (0, 0) command can arrive after a later
        /// call's values.
        /// </summary>
        private static void DInputSendMotorTestData(byte leftMotor, byte rightMotor)
        {
            Thread thread = new Thread((o) => {
                SendCmdToGamePad(DongleCommand.getTestMotorCommand(leftMotor, rightMotor));
                Thread.Sleep(2000);
                SendCmdToGamePad(DongleCommand.getTestMotorCommand(0, 0));
            });
            thread.Start();
        }

        /// <summary>
        /// Sends the strengths once on a new thread with no later (0, 0) command. Only the next
        /// motor packet changes the values sent.
        /// </summary>
        private static void DInputSendMotorTestDataNew(byte leftMotor, byte rightMotor)
        {
            Thread thread = new Thread((o) => {
                    SendCmdToGamePad(DongleCommand.getTestMotorCommand(leftMotor, rightMotor));
                });
            thread.Start();
        }


        /// <summary>
        /// 			 只处理新数据包
        /// </summary>
        public static bool callbackDataReceive(IntPtr pClient, IntPtr pTarget, IntPtr pData, int Length, int UserData)
        {
            // A zero target is only logged; the packet is still processed below.
            if (pTarget == IntPtr.Zero)
            {
                FLog.d("ps5 controller callback error");

            }
            // Packets outside 1 to 64 bytes are ignored without a log entry and are not counted.
            if (Length > 0 && Length <= 64)
            {
                byte[] vibReceived = new byte[Length];
                // Copies Length bytes from the unmanaged pData into a new managed array, so
                // nothing after this point reads the native buffer.
                Marshal.Copy(pData, vibReceived, 0, Length);

                FLog.d("ps5 vib CallbackData:" + CommonUtils.byteToHexString(vibReceived));
                // packageCount is incremented only after SendGamePadVibData returns, so a packet
                // whose decoding throws is not counted.
                SendGamePadVibData(vibReceived);
                packageCount++;
            }

            // Returns true for every packet, whether accepted or not.
            return true;
        }

        /// <summary>
        /// 软扳机组合
        /// </summary>
        /// <param name="TriggerType">ADC_CHANEL_LEFT = 1,ADC_CHANEL_RIGHT = 2</param>
        /// <param name="paramsArr">index0:model(0-*)</param>
        public static byte[] GetSaveTriggerCmdPS5(byte TriggerType, byte[] paramsArr)
        {
            // A zeroed 11-byte array is returned unchanged when paramsArr is not exactly six
            // bytes, so a wrong length yields a zeroed command instead of an exception. A null
            // paramsArr throws at the Length check.
            byte[] customDate = new byte[11];
            if (paramsArr.Length != 6)
            {
                return customDate;
            }


            // Byte 0 of paramsArr is the mode, and bytes 1 to 5 become the parameter block. For
            // example, {0x03, 0x46, 0x14, 0x14, 0, 0} passes mode 0x03 and {0x46, 0x14, 0x14, 0,
            // 0}.
            byte[] params_Config = new byte[5];
            params_Config[0] = paramsArr[1];
            params_Config[1] = paramsArr[2];
            params_Config[2] = paramsArr[3];
            params_Config[3] = paramsArr[4];
            params_Config[4] = paramsArr[5];

            // The first argument is 0x00 for every call from this class; TriggerType and the mode
            // are passed on unchanged.
            customDate = DongleCommand.SetTriggerParams(0x00, TriggerType, paramsArr[0], params_Config);

            return customDate;
        }




        /// <summary>
        /// //切换至支持震动和自适应扳机。改变发送数据方式（sony dualsense
        /// </summary>
        public static void SwitchPs5Mode(bool IsOpen)
        {
            FLog.d("飞鼠/多媒体设备：");
            // Two commands go out in a fixed order. The standard-control command with the inverted
            // flag comes first, then the PS5 mode command with 1 when IsOpen is true and 0
            // otherwise.
            SendCmdToGamePad(DongleCommand.getSTDControl(!IsOpen));
            FLog.d("PS模式数据：");
            if (IsOpen)
            {
                SendCmdToGamePad(DongleCommand.GetPS5ModeCommand((byte)(1)));
            }
            else
            {
                SendCmdToGamePad(DongleCommand.GetPS5ModeCommand((byte)(0)));
            }
        }

        public static void SendCmdToGamePad(byte[] cmdBytes)
        {
            // Every command in this class, from any thread, goes out through this call on the
            // current DInputDataManager instance.
            DInputDataManager.GetCurrentInstance().SendByteArray(cmdBytes);


        }
    }
}
