/*
 * Builds the byte packets written to a device and remaps raw input reports into a fixed 15-byte
 * layout. The write builders share one pattern. First comes a start packet from
 * XinputCommand.getSendData, carrying a package count and sometimes a config ID, a start index or
 * a save flag. Then the payload is split into chunks of XinputCommand.PerPackageDataLength bytes,
 * each wrapped by getSendData with a sub-command from CommandDic.SubCmdId. The result is a list of
 * packets in send order, with the header first when there is one. Partial-write variants pick a
 * section by number and send only that section's packages.
 */
using LibCommon.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LibCommon.Utils
{
    public static class XInputDataUtils
    {
        /// <summary>
        /// Reorders bytes of a report of at least 27 bytes into 15 bytes. Position 10 is always
        /// zero, and the last byte comes from report byte 3.
        /// </summary>
        public static byte[] FormatDataFromXInput32(byte[] data)
        {
            var tmpData = new byte[]
            {
                data[21],
                data[22],
                data[23],
                data[24],
                data[17],
                data[18],
                data[25],
                data[26],
                data[20],
                data[19],
                0,
                data[14],
                data[15],
                data[16],
                data[3]
            };
            return tmpData;
        }

        public static byte[] FormatDataFromXInput32Motion(byte[] data)
        {
            // Same layout as FormatDataFromXInput32, except the first four bytes come from every
            // other report byte (7, 9, 11, 13). Four zero bytes are appended, giving 19 bytes.
            var tmpData = new byte[]
            {
                //手柄数据                     
                data[7],
                data[9],
                data[11],
                data[13],
                data[17],
                data[18],
                data[25],
                data[26],
                data[20],
                data[19],
                0,
                data[14],
                data[15],
                data[16],
                data[3],
                //体感灯数据
                0x00,
                0x00,
                0x00,
                0x00
            };
            return tmpData;
        }

        public static byte[] FormatDataFromDInput32(byte[] data)
        {
            // The DInput counterpart: the same 15-byte shape with zero at position 10, drawn from
            // a report of at least 24 bytes.
            var tmpData = new byte[]
            {
                data[17],
                data[19],
                data[21],
                data[22],
                data[9],
                data[10],
                data[23],
                data[24],
                data[8],
                data[7],
                0,
                data[4],
                data[5],
                data[6],
                data[3]
            };
            return tmpData;
        }

        public static List<List<byte>> FormatterWriteFlashFullData(List<List<byte>> configDataList, byte ConfigID,
            byte StartPkgIndex)
        {
            var sendFullList = new List<List<byte>>();
            // This flash start sub-command also heads the test writes further down.
            var cmdDataType = CommandDic.SubCmdId["StartFLashDataKMPC"];
            // Here configDataList already holds built packets, so the header count is the number
            // of packets, cast to byte.
            sendFullList.Add(FormatterFlashStartDataSpecifyId((byte)configDataList.Count, cmdDataType, ConfigID, StartPkgIndex));
            for (int i = 0; i < configDataList.Count; i++)
            {
                // Patches in place each packet whose byte 1 is 36: byte 12 becomes 160 and byte 13
                // becomes the packet's position, so the third packet gets 2. The caller's lists
                // are modified, and the same list objects end up in the result. A packet with that
                // marker and fewer than 14 bytes makes the assignment throw.
                if (configDataList[i][1] == 36)
                {
                    configDataList[i][12] = 160;
                    configDataList[i][13] = (byte)i;
                }
            }

            // Header first, then the patched packets in their original order.
            sendFullList.AddRange(configDataList);
            return sendFullList;
        }


        public static List<List<byte>> FormatterWriteFlashLEDFullData(List<List<byte>> configDataList, byte ConfigID,
            byte StartPkgIndex)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartFLashLEDDataKMPC"];
            sendFullList.Add(FormatterFlashStartDataSpecifyId((byte)configDataList.Count, cmdDataType, ConfigID,
                StartPkgIndex));
            for (int i = 0; i < configDataList.Count; i++)
            {
                // Same in-place patch for packets whose byte 1 is 41, setting only byte 13 to the
                // position.
                if (configDataList[i][1] == 41)
                {
                    configDataList[i][13] = (byte)i;
                }
            }

            sendFullList.AddRange(configDataList);
            return sendFullList;
        }

        /// <summary>
        /// No start packet; chunks are wrapped without a sequence number.
        /// </summary>
        public static List<List<byte>> FormatterTempWriteFullData(List<byte> configDataList)
        {
            var sendFullList = new List<List<byte>>();
            FormatterTempWriteData(sendFullList, configDataList);
            return sendFullList;
        }

        /// <summary>
        /// No start packet here either, but the LED chunks do carry sequence numbers.
        /// </summary>
        public static List<List<byte>> FormatterFlashLEDTempWriteFullData(List<byte> configDataList)
        {
            var sendFullList = new List<List<byte>>();
            LedFormatterWriteData(sendFullList, configDataList);
            return sendFullList;
        }

        public static List<List<byte>> FormatterWriteFullData(List<byte> configDataList, byte ConfigID)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartKMPC"];
            // The start packet's payload is the count, the SpecifyConfigId sub-command and the
            // config ID; data packets follow, numbered from 0.
            sendFullList.Add(FormatterStartDataSpecifyId(configDataList, cmdDataType, ConfigID));
            FormatterWriteData(sendFullList, configDataList);

            return sendFullList;
        }

        public static List<List<byte>> LedFormatterWriteFullData(List<byte> configDataList, byte ConfigID)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartWriteLed"];
            // The LED start packet puts the config ID before the count, the reverse of
            // FormatterStartDataSpecifyId, and has no SpecifyConfigId byte.
            sendFullList.Add(FormatterStartLEDDataSpecifyId(configDataList, cmdDataType, ConfigID));
            LedFormatterWriteData(sendFullList, configDataList);

            return sendFullList;
        }

        public static List<List<byte>> FormatterWriteFullData(List<byte> configDataList)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartKMPC"];
            // The start packet carries only the package count.
            sendFullList.Add(FormatterStartData(configDataList, cmdDataType));
            FormatterWriteData(sendFullList, configDataList);

            return sendFullList;
        }

        public static List<List<byte>> FormatterWriteTestFullData(List<byte> configDataList)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartFLashDataKMPC"];
            byte startIndex = 0;
            byte isSave = 0;
            // Ceiling of bytes over package length: with length L, 2L+1 bytes give 3 packages. A
            // count above 255 wraps in the byte cast.
            byte packageCount = (byte)Math.Ceiling((float)configDataList.Count / XinputCommand.PerPackageDataLength);
            // The header says: start at package 0, send all packages, do not save permanently.
            sendFullList.Add(FormatterStartTestData(configDataList, cmdDataType, startIndex, packageCount, isSave));
            FormatterWriteData(sendFullList, configDataList);

            return sendFullList;
        }

        public static List<List<byte>> FormatterWriteTestPartlyData(List<byte> configDataList, byte partlyType,
            bool isPermanentlySaved = false)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartFLashDataKMPC"];
            byte writeIndexStart = 0;
            byte packageCount = (byte)Math.Ceiling((float)configDataList.Count / XinputCommand.PerPackageDataLength);
            // Each section maps to a start package and a count: 0 covers packages 1-2, 1 covers
            // 5-7, 2 and 3 both cover 7-8, and 4 covers 52-55. Any other value keeps start 0 and
            // the full count.
            switch (partlyType)
            {
                case 0:
                    //设置灯光部分
                    writeIndexStart = 1;
                    packageCount = 2;
                    break;
                case 1:
                    //设置钢琴键部分
                    writeIndexStart = 5;
                    packageCount = 3;
                    break;
                case 2:
                    //设置侧键部分
                    writeIndexStart = 7;
                    packageCount = 2;
                    break;
                case 3:
                    //设置扳机部分
                    writeIndexStart = 7;
                    packageCount = 2;
                    break;
                case 4:
                    //体感数据区域
                    writeIndexStart = 52;
                    packageCount = 4;
                    break;
            }
            // The save flag travels only in the start packet; data packets have none.
            byte isSave = (byte)(isPermanentlySaved ? 0x01 : 0x00);
            sendFullList.Add(FormatterStartTestData(configDataList, cmdDataType, writeIndexStart, packageCount, isSave));
            // The full payload is chunked and only packages start through start+count-1 are kept,
            // so configDataList must cover the whole area. For example, section 4 needs at least
            // 56 chunks, or fewer packets follow than the header announces.
            FormatterWriteData(sendFullList, configDataList, writeIndexStart, packageCount);

            return sendFullList;
        }

        public static List<List<byte>> FormatterWriteTestPartlyAppointData(List<byte> configDataList, byte partlyType,
            bool isPermanentlySaved = false)
        {
            var sendFullList = new List<List<byte>>();
            var cmdDataType = CommandDic.SubCmdId["StartFLashDataKMPC"];
            byte writeIndexStart = 0;
            // The default count covers the whole payload; the switch overrides it for known
            // sections.
            byte packageCount = (byte)Math.Ceiling((float)configDataList.Count / XinputCommand.PerPackageDataLength);
            switch (partlyType)
            {
                case 0:
                    //设置灯光部分
                    writeIndexStart = 1;
                    packageCount = 2;
                    break;
                case 1:
                    //设置钢琴键部分
                    writeIndexStart = 5;
                    packageCount = 3;
                    break;
                case 2:
                    //设置侧键部分
                    writeIndexStart = 7;
                    packageCount = 2;
                    break;
                case 3:
                    //设置扳机部分
                    writeIndexStart = 7;
                    packageCount = 2;
                    break;
                case 4:
                    //体感数据区域
                    writeIndexStart = 52;
                    packageCount = 4;
                    break;
            }
            // Same section table and save flag as FormatterWriteTestPartlyData; only the chunk
            // selection below differs.
            byte isSave = (byte)(isPermanentlySaved ? 0x01 : 0x00);
            sendFullList.Add(FormatterStartTestData(configDataList, cmdDataType, writeIndexStart, packageCount, isSave));
            // Here the first packageCount chunks of configDataList are sent, while the header
            // still names writeIndexStart as the target.
            FormatterWriteAppointData(sendFullList, configDataList, writeIndexStart, packageCount);

            return sendFullList;
        }

        /// <summary>
        /// An empty configDataList yields no packets and leaves sendFullList unchanged.
        /// </summary>
        private static void FormatterTempWriteData(List<List<byte>> sendFullList, List<byte> configDataList)
        {
            var tmpPacket = new byte[XinputCommand.PerPackageDataLength];
            int packageLength = XinputCommand.PerPackageDataLength;
            int configDataListIndex = packageLength;

            int cntSend = 0;
            // Take(i + L).Skip(i) yields bytes i to i+L-1, because configDataListIndex stays L
            // ahead of i; the last chunk may be shorter.
            for (int i = 0; i < configDataList.Count; i += packageLength)
            {
                tmpPacket = configDataList.Take(configDataListIndex).Skip(i).ToArray();
                configDataListIndex += packageLength;
                var sendDataList = XinputCommand
                    .getSendData(CommandDic.SubCmdId["WriteDataKMPC"], tmpPacket)
                    .ToList();
                sendFullList.Add(sendDataList);
                cntSend++;
            }
        }

        private static void FormatterWriteData(List<List<byte>> sendFullList, List<byte> configDataList)
        {
            var tmpPacket = new byte[XinputCommand.PerPackageDataLength];
            int packageLength = XinputCommand.PerPackageDataLength;
            int configDataListIndex = packageLength;

            int cntSend = 0;
            // Same chunking as FormatterTempWriteData, but each chunk gets its sequence number
            // cntSend, starting at 0.
            for (int i = 0; i < configDataList.Count; i += packageLength)
            {
                tmpPacket = configDataList.Take(configDataListIndex).Skip(i).ToArray();
                configDataListIndex += packageLength;
                var sendDataList = XinputCommand
                    .getSendData(CommandDic.SubCmdId["WriteDataKMPC"], tmpPacket, cntSend)
                    .ToList();
                sendFullList.Add(sendDataList);
                cntSend++;
            }
        }
        
        private static void LedFormatterWriteData(List<List<byte>> sendFullList, List<byte> configDataList)
        {
            var tmpPacket = new byte[XinputCommand.PerPackageDataLength];
            int packageLength = XinputCommand.PerPackageDataLength;
            int configDataListIndex = packageLength;

            int cntSend = 0;
            for (int i = 0; i < configDataList.Count; i += packageLength)
            {
                tmpPacket = configDataList.Take(configDataListIndex).Skip(i).ToArray();
                configDataListIndex += packageLength;
                // Same as FormatterWriteData, using the WriteLed sub-command.
                var sendDataList = XinputCommand
                    .getSendData(CommandDic.SubCmdId["WriteLed"], tmpPacket, cntSend)
                    .ToList();
                sendFullList.Add(sendDataList);
                cntSend++;
            }
        }

        private static void FormatterWriteData(List<List<byte>> sendFullList, List<byte> configDataList,
            byte startIndex, byte packageCount)
        {
            var tmpPacket = new byte[XinputCommand.PerPackageDataLength];
            int packageLength = XinputCommand.PerPackageDataLength;
            int configDataListIndex = packageLength;

            int cntSend = 0;

            for (int i = 0; i < configDataList.Count; i += packageLength)
            {
                tmpPacket = configDataList.Take(configDataListIndex).Skip(i).ToArray();
                configDataListIndex += packageLength;
                var sendDataList = XinputCommand
                    .getSendData(CommandDic.SubCmdId["WriteDataKMPC"], tmpPacket)
                    .ToList();
                // Every chunk is built, but only those at positions from startIndex up to, not
                // including, startIndex + packageCount are kept; start 5 with count 3 keeps chunks
                // 5, 6 and 7. Kept packets carry no sequence number.
                if (cntSend >= startIndex && cntSend < startIndex + packageCount)
                {
                    sendFullList.Add(sendDataList);
                }

                cntSend++;
            }
        }

        private static void FormatterWriteAppointData(List<List<byte>> appointList, List<byte> configDataList,
            byte startIndex, byte packageCount)
        {
            var tmpPacket = new byte[XinputCommand.PerPackageDataLength];
            int packageLength = XinputCommand.PerPackageDataLength;
            int configDataListIndex = packageLength;

            int cntSend = 0;

            for (int i = 0; i < configDataList.Count; i += packageLength)
            {
                tmpPacket = configDataList.Take(configDataListIndex).Skip(i).ToArray();
                configDataListIndex += packageLength;
                var sendDataList = XinputCommand
                    .getSendData(CommandDic.SubCmdId["WriteDataKMPC"], tmpPacket)
                    .ToList();
                // Selection counts positions from 0, so the first packageCount chunks are kept.
                if (cntSend >= 0 && cntSend < packageCount)
                {
                    appointList.Add(sendDataList);
                }

                cntSend++;
            }
        }

        private static List<byte> FormatterFlashStartDataSpecifyId(byte packageCount, byte subCmdDataType,
            byte ConfiID, byte startPkgIndex)
        {
            var sendHeaderDataList = new List<byte>();
            var data = new byte[4];
            // Payload order: first package index, package count, the SpecifyConfigId sub-command,
            // then the config ID.
            data[0] = startPkgIndex;
            data[1] = packageCount;
            data[2] = CommandDic.SubCmdId["SpecifyConfigId"];
            data[3] = ConfiID;
            var sendData = XinputCommand.getSendData(subCmdDataType, data);
            sendHeaderDataList.AddRange(sendData.ToList());
            return sendHeaderDataList;
        }

        /// <summary>
        /// The count is computed from the raw payload length, with the same ceiling as in
        /// FormatterWriteTestFullData.
        /// </summary>
        private static List<byte> FormatterStartDataSpecifyId(List<byte> configDataList,
            byte startDataType, byte ConfiID)
        {
            var sendHeaderDataList = new List<byte>();
            byte packageCount = (byte)Math.Ceiling((float)configDataList.Count / XinputCommand.PerPackageDataLength);
            var data = new byte[3];
            data[0] = packageCount;
            data[1] = CommandDic.SubCmdId["SpecifyConfigId"];
            data[2] = ConfiID;
            var sendData = XinputCommand.getSendData(startDataType, data);
            sendHeaderDataList.AddRange(sendData.ToList());
            return sendHeaderDataList;
        }

        private static List<byte> FormatterStartLEDDataSpecifyId(List<byte> configDataList,
            byte startDataType, byte ConfiID)
        {
            var sendHeaderDataList = new List<byte>();
            byte packageCount = (byte)Math.Ceiling((float)configDataList.Count / XinputCommand.PerPackageDataLength);
            var data = new byte[2];
            data[0] = ConfiID;
            data[1] = packageCount;
            var sendData = XinputCommand.getSendData(startDataType, data);
            sendHeaderDataList.AddRange(sendData.ToList());
            return sendHeaderDataList;
        }

        private static List<byte> FormatterStartData(List<byte> configDataList, byte startDataType)
        {
            var sendHeaderDataList = new List<byte>();
            byte packageCount = (byte)Math.Ceiling((float)configDataList.Count / XinputCommand.PerPackageDataLength);
            // The count is the only argument passed after the sub-command.
            var sendData = XinputCommand.getSendData(startDataType, packageCount);
            sendHeaderDataList.AddRange(sendData.ToList());
            return sendHeaderDataList;
        }

        private static List<byte> FormatterStartTestData(List<byte> configDataList, byte startDataType,
            byte startIndex, byte packageCount, byte isSave = 0)
        {
            var sendHeaderDataList = new List<byte>();
            // Start index, count and save flag are passed in that order.
            var sendData = XinputCommand.getSendData(startDataType, startIndex, packageCount, isSave);
            sendHeaderDataList.AddRange(sendData.ToList());
            return sendHeaderDataList;
        }
    }
}
