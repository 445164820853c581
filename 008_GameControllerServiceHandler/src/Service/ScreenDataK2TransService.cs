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
    /// Sends the K2 screen pictures group by group (BinFullPaths[group - 1]) in 64-byte frames
    /// (5A A5, sub-command, data, checksum). The pad's D0/D1 reply gives the result and the size it
    /// has taken; D2/D3 end a group.
    /// </summary>
    public class ScreenDataK2TransService
    {
        public static Stream ResoucesStream;
        private static bool IsXInput;
        private static ScreenPicModel CurrentPic;
        private static int CurrentGroupNum;
        private static bool IsEndSent;

        public static void StartWrite(bool isXInput, ScreenPicModel screenPicModel, int groupNum)
        {
            ResoucesStream?.Close();
            IsXInput = isXInput;
            CurrentPic = screenPicModel;
            CurrentGroupNum = groupNum;
            IsEndSent = false;
            try
            {
                string path = screenPicModel.BinFullPaths != null && screenPicModel.BinFullPaths.Length >= groupNum
                    ? screenPicModel.BinFullPaths[groupNum - 1] : screenPicModel.BinFullPath;
                ResoucesStream = File.OpenRead(path);
            }
            catch (Exception e)
            {
                FLog.d("K2 StartWrite Exception:" + e.Message);
                ResoucesStream = null;
                GamepadScreenPicNotice.ApplyScreenPicResult(JsonConvert.SerializeObject(new ScreenPicCBReport { CurrentGroupNum = groupNum, Status = PicCBStatusEnum.TimeOut }));
                return;
            }
            Send(XinputCommand.getK2PicPerDataCmd(0xD0));
        }

        /// <summary>
        /// ret 0 is a good reply; the next frame is read from the stream and sent.
        /// </summary>
        public static void HandlerPicData(byte ret, int size)
        {
            if (ResoucesStream == null || !ResoucesStream.CanRead)
            {
                return;
            }
            if (ret != 0)
            {
                FLog.d("K2 HandlerPicData ret:" + ret + " size:" + size);
            }
            // The stream is spent: a DInput pad is sent the end packet once it has answered the last
            // data packet, and its answer to the end packet is the group's result (an XInput pad
            // sends its own D2/D3 reply).
            if (ResoucesStream.Position >= ResoucesStream.Length)
            {
                if (IsXInput) return;
                if (!IsEndSent)
                {
                    IsEndSent = true;
                    Send(XinputCommand.getK2PicPerDataCmd(0xD2));
                    return;
                }
                HandlerPicTransferResult(0xD2, ret, (byte)CurrentGroupNum);
                return;
            }
            var cmd = XinputCommand.getK2PicPerDataCmd(0xD1);
            int len = ResoucesStream.Read(cmd, 3, IsXInput ? cmd.Length - 4 : XinputCommand.K2PerPackageDataLength);
            Send(XinputCommand.CrcData(cmd));
            GamepadScreenPicNotice.ApplyScreenPicCB(JsonConvert.SerializeObject(new ScreenPicCBReport
            {
                CurrentGroupNum = CurrentGroupNum,
                TotalLength = ResoucesStream.Length,
                SendLength = (int)ResoucesStream.Position,
                Progress = ResoucesStream.Position * 100.0 / Math.Max(1, ResoucesStream.Length),
                Status = PicCBStatusEnum.Transmitting
            }));
            if (IsXInput && len > 0 && ResoucesStream.Position >= ResoucesStream.Length)
            {
                Send(XinputCommand.getK2PicPerDataCmd(0xD2));
            }
        }

        public static void HandlerPicTransferResult(byte cmdId, byte ret, byte num)
        {
            ResoucesStream?.Close();
            ResoucesStream = null;
            GamepadScreenPicNotice.ApplyScreenSinglePicSuccessCB(ret == 0);
            // A good group is followed by the next; the app gets the result after the last.
            if (ret == 0 && CurrentPic.BinFullPaths != null && CurrentGroupNum < CurrentPic.BinFullPaths.Length)
            {
                StartWrite(IsXInput, CurrentPic, CurrentGroupNum + 1);
                return;
            }
            GamepadScreenPicNotice.ApplyScreenPicResult(JsonConvert.SerializeObject(new ScreenPicCBReport
            {
                CurrentGroupNum = CurrentGroupNum,
                CurrentPicNum = num,
                Progress = 100,
                Status = ret == 0 ? PicCBStatusEnum.Success : PicCBStatusEnum.TimeOut
            }));
        }

        private static void Send(byte[] cmd)
        {
            if (IsXInput)
                XInputDataManager.GetCurrentInstance().SendByteArray(cmd);
            else
            {
                // A DInput output report holds the 5A A5 header, the sub-command,
                // K2PerPackageDataLength data bytes and the checksum.
                DInputDataManager.GetCurrentInstance().SendByteArray(DongleCommand.Frame(XinputCommand.CrcData(cmd[..(XinputCommand.K2PerPackageDataLength + 4)])));
            }
        }
    }
}
