/*
 * Runs one K1 picture transfer at a time through static state: WritePicData resets the counters,
 * opens the file and sends the start request, and each later HandlerPicData call sends the next
 * chunk and reports progress to the app. WritePicData must come first; HandlerPicData does nothing
 * while no stream is open. Every packet goes out through Send, which picks the XInput or DInput
 * path from ConnectMode. After the last chunk the stream is closed, so later calls are ignored
 * until a new WritePicData.
 */
using GameController.ServiceHandler.DataManager;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.IO;

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// Sends a K1 screen picture (the converted BinFullPath file) in picture packets: A5, K1 command,
    /// sub-command, 20 data bytes, checksum. The pad asks for each next packet (K1 reply 0x10/0x11);
    /// the last packet is sent with sub-command 0x12.
    /// </summary>
    public class ScreenDataK1TransService
    {
        /// <summary>
        /// Null or closed means no transfer is running.
        /// </summary>
        public static Stream ResoucesStream;
        /// <summary>
        /// Only the exact string "XInput" selects the XInput path; any other value, null included,
        /// goes through DongleCommand.Frame and DInput.
        /// </summary>
        private static string ConnectMode;
        private static ScreenPicModel CurrentPic;
        /// <summary>
        /// Bytes read since WritePicData; it is cast to int in each report.
        /// </summary>
        private static long SendLength = 0;

        public static void WritePicData(string connectMode, ScreenPicModel screenPicModel)
        {
            // A new picture abandons any transfer still running.
            ResoucesStream?.Close();
            ConnectMode = connectMode;
            CurrentPic = screenPicModel;
            SendLength = 0;
            try
            {
                ResoucesStream = File.OpenRead(screenPicModel.BinFullPath);
            }
            catch (Exception e)
            {
                // A file that cannot be opened is reported to the app as TimeOut, and no packet is
                // sent.
                FLog.d("K1 WritePicData Exception:" + e.Message);
                ResoucesStream = null;
                GamepadScreenPicNotice.ApplyScreenPicResult(JsonConvert.SerializeObject(new ScreenPicCBReport { Status = PicCBStatusEnum.TimeOut }));
                return;
            }
            Send(XinputCommand.getK1PicPerDataCmd(0x10));
        }

        public static void HandlerPicData()
        {
            if (ResoucesStream == null || !ResoucesStream.CanRead)
            {
                return;
            }
            var buf = new byte[XinputCommand.MaxLengthPerPackageDataWired];
            // The last read may return fewer bytes than the buffer; only len bytes are copied,
            // starting after the three header bytes at index 3.
            int len = ResoucesStream.Read(buf, 0, buf.Length);
            SendLength += len;
            // With a 20-byte buffer and a 45-byte file, reads give 20, 20 and 5, and only the
            // third carries 0x12. With a 40-byte file the second read already ends it, so no empty
            // end packet follows. An empty file sends 0x12 with no data on the first call.
            bool isEnd = ResoucesStream.Position >= ResoucesStream.Length;
            var cmd = XinputCommand.getK1PicPerDataCmd(isEnd ? (byte)0x12 : (byte)0x11);
            Array.Copy(buf, 0, cmd, 3, len);
            Send(XinputCommand.CrcData(cmd));
            // Math.Max keeps an empty file from dividing by zero; 25 of 45 bytes gives about 55.6.
            var report = new ScreenPicCBReport { TotalLength = ResoucesStream.Length, SendLength = (int)SendLength, Progress = SendLength * 100.0 / Math.Max(1, ResoucesStream.Length), Status = isEnd ? PicCBStatusEnum.Success : PicCBStatusEnum.Transmitting };
            if (isEnd)
            {
                // Closing before the report makes further pad replies return at the top.
                ResoucesStream.Close();
                ResoucesStream = null;
                GamepadScreenPicNotice.ApplyScreenPicResult(JsonConvert.SerializeObject(report));
            }
            else
            {
                GamepadScreenPicNotice.ApplyScreenPicCB(JsonConvert.SerializeObject(report));
            }
        }

        private static void Send(byte[] cmd)
        {
            if (ConnectMode == "XInput")
                XInputDataManager.GetCurrentInstance().SendByteArray(cmd);
            else
                DInputDataManager.GetCurrentInstance().SendByteArray(DongleCommand.Frame(cmd));
        }
    }
}
