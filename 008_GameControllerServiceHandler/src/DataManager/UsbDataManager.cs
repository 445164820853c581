/*
 * Holds static state for connected gamepads, keyed by report index, and turns USB reply buffers
 * into report objects that it passes to the GamepadConfigNotice and GamepadNativeDataNotice
 * callbacks. GetCmdKey and GetCmdKeyV3 turn two or three bytes of a buffer into a hyphen-separated
 * hex string that can be looked up in a dictionary. SetCurrentReportId must select a device before
 * any Handler method runs, because the handlers read FDGDeviceInfo.ConnectMode to choose the
 * payload offset. DisConnect clears that selection. The switch and config handlers share the
 * static retry counter and the cts token with the code that sends requests.
 */
using LibCommon;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Model;
using LibCommon.Model.Game;
using LibCommon.Model.ProtocolModel;
using LibCommon.Services;
using LibCommon.Services.UsbHook;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Threading;


namespace GameController.ServiceHandler.DataManager
{
    public class UsbDataManager : IUsbOperatDataEvent
    {
        /// <summary>
        /// Key into gFdgDeviceDic for the selected device. DisConnect sets it to -1, so the
        /// parameterless GetCurrentDeviceInfo returns null afterwards unless -1 is a key.
        /// </summary>
        public static int ReportIndex;
        public static FDGDeviceInfo FDGDeviceInfo = null;

        /// <summary>
        /// Device info keyed by report index. SetCurrentReportId accepts only keys found here, and
        /// DisConnect empties it.
        /// </summary>
        public static Dictionary<int, FDGDeviceInfo> gFdgDeviceDic = new Dictionary<int, FDGDeviceInfo>();
        public static bool IsFirstInstall = true;//第一次安装

        public static bool IsListenOperationData = false;//是否监听手柄操作数据
        public static bool IsListenMappingData = false;//是否监听映射数据

        public static bool IsFMUpgrade = false;//是否正在升级固件

        public List<byte[]> packets = new List<byte[]>();

        /// <summary>
        /// Cancelled by the switch and config handlers when a reply arrives, and by StopAllTask. It
        /// is null until something assigns it, which is why every use goes through ?. here.
        /// </summary>
        public static CancellationTokenSource cts = null;
        public static CancellationTokenSource dongle_cts = null;

        /// <summary>
        /// Shared retry count. Each switch or config reply handler resets it to 0.
        /// </summary>
        public static int retries = 0;
        protected static int MaxRetryNum = 5;
        protected static int MaxRetryGamepadInfoNum = 10;
        protected static int RetrayDelayCheckTime = 100;
        protected static int RetrayGamePadInfoDelayCheckTime = 3000;
        protected static int RetraySwitchTimeOut = 500;
        protected static int ApplyConfigDelayCheckTime = 6000;
        //当前手柄配置版本号
        public static int CurrentConfigVersion = 0;

        //是否开启键鼠功能
        public static bool IsOpenKeyMouFunc = true;


        #region Usb Operat Data Event
        //单例
        public static UsbDataManager instance = null;
        public static int PkgNum;
        public event EventHandler<byte[]> OnUsbOperatData;
        public IUsbOperatDataEvent mIUsbOperatDataEvent = null;
        /// <summary>
        /// Replaced by reference with each buffer passed to InvokeUsbData. The initial 15-byte
        /// array lasts only until the first packet.
        /// </summary>
        public byte[] LastBuffer = new byte[15];
        /// <summary>
        /// Wraps within 0..1000. At 1000 the next increment gives 1001, which is over the limit, so
        /// it becomes 0.
        /// </summary>
        public static int packageCounter = 0;
        public static void InitData()
        {
            FLog.d("UsbDataManager:InitData");
        }

        public  void InvokeUsbData(byte[] buffer)
        {
            // Forwards the raw buffer to the native callback before updating the counter and
            // LastBuffer.
            GamepadNativeDataNotice.NativeOperateDataCB(buffer);
            packageCounter++;
            if (packageCounter > 1000)
            {//重新计数判断
                packageCounter = 0;
            }
            LastBuffer = buffer;
        }

        public void InvokeUsbMappingData(byte[] buffer)
        {
            GamepadNativeDataNotice.MappingOperateDataCB(buffer);
        }

        #endregion

        /// <summary>
        /// Builds a two-byte lookup key and returns string.Empty when the buffer is too short. ACK
        /// buffers need at least 16 bytes; other buffers need at least 10. For example, a normal
        /// buffer starting 0xFF,0x01 gives "FF-01".
        /// </summary>
        public string GetCmdKey(byte[] receivedData, bool isAck = false, bool isDInput = false)
        {
            byte[] commandKey;

            if (isAck)
            {
                // ACK command uses the bytes at index 14 and 15
                if (receivedData.Length < 16)
                {
                    FLog.d("Received data is too short for ACK command.");
                    return string.Empty;
                }
                if (isDInput)
                {
                    // The DInput ACK key fixes its first byte at 0x05 and takes only byte 15 from
                    // the reply.
                    commandKey = new byte[] { 0x05, receivedData[15] };
                }
                else
                {
                    commandKey = new byte[] { receivedData[14], receivedData[15] };
                }

            }
            else
            {
                // Normal command uses the 1st and 2nd bytes
                if (receivedData.Length < 10)
                {

                    FLog.d("Received data is too short for ACK command.");
                    return string.Empty;
                }
                commandKey = new byte[] { receivedData[0], receivedData[1] };
            }

            return BitConverter.ToString(commandKey); // Convert to hex string (e.g., "FF-01")
        }

        /// <summary>
        /// Three-byte version of GetCmdKey. It throws ArgumentException on a short buffer instead
        /// of returning an empty string, so callers must handle the exception.
        /// </summary>
        public string GetCmdKeyV3(byte[] receivedData, bool isAck = false, bool isDInput = false)
        {
            byte[] commandKey;

            if (isAck)
            {
                // ACK 命令使用第 15、16 和 17 字节，因为响应数据比请求数据多了一位
                if (receivedData.Length < 16)
                {
                    throw new ArgumentException("Received data is too short for ACK command.", nameof(receivedData));
                }
                if (isDInput)
                {
                    // The DInput ACK key is 5 followed by bytes 3 and 4. For example, bytes 3 and
                    // 4 of 0x10,0x02 give "05-10-02".
                    commandKey = new byte[] { 5, receivedData[3], receivedData[4]  };
                }
                else
                {
                    commandKey = new byte[] { receivedData[14], receivedData[15], receivedData[16] };
                }

            }
            else
            {
                // 正常命令使用第 0、1 和 2 字节
                if (receivedData.Length < 10)
                {
                    throw new ArgumentException("Received data is too short.", nameof(receivedData));
                }
                commandKey = new byte[] { receivedData[0], receivedData[1], receivedData[2] };
            }

            return BitConverter.ToString(commandKey); // 再转置16进制 用以字典字符串对照
        }
        /// <summary>
        /// 获取当前使用的设备信息
        /// </summary>
        /// <param name="tReportIndex"></param>
        /// <returns></returns>
        public FDGDeviceInfo GetCurrentDeviceInfo(int tReportIndex)
        {
            // Returns null for an unknown index instead of throwing.
            if (!gFdgDeviceDic.ContainsKey(tReportIndex))
            {
                return null;
            }
            return gFdgDeviceDic[tReportIndex];
        }

        /// <summary>
        /// 设置当前Report ID
        /// </summary>
        /// <param name="tReportIndex"></param>
        public void SetCurrentReportId(int tReportIndex)
        {
            // An unknown index is ignored, so the earlier selection in ReportIndex and
            // FDGDeviceInfo stays in place.
            if (!gFdgDeviceDic.ContainsKey(tReportIndex))
            {
                return;
            }
            ReportIndex = tReportIndex;
            FDGDeviceInfo = gFdgDeviceDic[ReportIndex];
        }

        public FDGDeviceInfo GetCurrentDeviceInfo()
        {
            if (!gFdgDeviceDic.ContainsKey(ReportIndex))
            {
                return null;
            }

            return gFdgDeviceDic[ReportIndex];
        }

        public static void DisConnect()
        {
            // Clears every device together with the current selection. Any handler that reads
            // FDGDeviceInfo after this needs SetCurrentReportId first.
            gFdgDeviceDic.Clear();
            FDGDeviceInfo = null;
            ReportIndex = -1;
        }

        protected static Dictionary<string, bool> _ackCmdFlags = new Dictionary<string, bool>();

        /// <summary>
        /// 处理获取ACK后的数据回调
        /// </summary>
        /// <param name="readBuffer"></param>
        public void HandlerSaveFlashConfigCB(byte[] readBuffer)
        {
            GamepadConfigSaveReport saveFlashConfigReport = new GamepadConfigSaveReport();
            // DInput replies carry the status byte at index 5; other modes carry it at 17, after
            // the 17-byte header. Only 0x01 counts as success.
            if (FDGDeviceInfo.ConnectMode.ToLower() == "dinput")
            {
                saveFlashConfigReport.status = readBuffer[5] == 0x01;
            }
            else
            {
                saveFlashConfigReport.status = readBuffer[17] == 0x01;
            }

            GamepadConfigNotice.SaveFlashConfigCB(saveFlashConfigReport);
        }

        public void HandlerReadRandomIdCB(byte[] readBuffer)
        {
            byte[] setID;
            int randomId;
            if (FDGDeviceInfo.ConnectMode.ToLower() == "dinput")
            {
                // The two ID bytes and the random ID sit at 5–7 for DInput and at 17–19 otherwise.
                setID = new byte[] { readBuffer[5], readBuffer[6] };
                randomId = readBuffer[7];
            }
            else
            {
                setID = new byte[] { readBuffer[17], readBuffer[18] };
                randomId = readBuffer[19];
            }
            if (setID.Length >= 2)
            {
                // Joins the ID bytes big-endian. For example, 0x01,0x02 gives (1 << 8) | 2 = 258.
                GamepadConfigNotice.ReadRandomIdCB((setID[0] << 8) | setID[1], randomId);
            }
        }

        public void HandlerSwitchConfigIdCB(byte[] readBuffer)
        {
            // Resetting the counter and cancelling cts stops the pending retry or timeout loop for
            // the switch request.
            retries = 0; // 在成功接收到响应后重置重试次数  
            // 终止切换配置计时器
            cts?.Cancel();
            bool failFlag = false;
            if (FDGDeviceInfo.ConnectMode.ToLower() == "dinput")
            {
                // A status byte of 0 marks failure. Any other value passes false to
                // SwitchConfigCB.
                failFlag= readBuffer[5] == 0;
            }
            else
            {
                failFlag = readBuffer[17] == 0;
            }

            GamepadConfigNotice.SwitchConfigCB(failFlag, 0); // Switch config project by id
        }

        public void HandlerReadAllConfigRandomIDCB(byte[] readBuffer)
        {
            retries = 0; // 在成功接收到响应后重置重试次数  
            // 终止切换配置计时器
            cts?.Cancel();
            // DInput replies are acknowledged by cancelling cts but produce no report. Only other
            // modes parse the data.
            if (FDGDeviceInfo.ConnectMode.ToLower() == "dinput")
            {
            }
            else
            {
                // Payload offset for non-DInput replies, the same 17 the other handlers use.
                int configNum = 17;
                GamepadAllConfigRandomReport allConfigRandomReport = new GamepadAllConfigRandomReport();
                allConfigRandomReport.ReadData(readBuffer, configNum);
                GamepadConfigNotice.ReadAllConfigRandomIDCB(allConfigRandomReport);
            }
        }

        public void HandlerAllFuncSetConfigCB(byte[] readBuffer)
        {
            retries = 0; // 在成功接收到响应后重置重试次数  

            // 终止切换配置计时器
            cts?.Cancel();
            // Unlike the other handlers, this one tests for "xinput". Any mode other than XInput,
            // not just DInput, reads the payload from offset 5.
            int configNum = FDGDeviceInfo.ConnectMode.ToLower() == "xinput" ? 17 : 5;
            GamepadSetReport gamepadSetReport = new GamepadSetReport();
            gamepadSetReport.funcSetConfig = new FuncSetConfig();
            gamepadSetReport.funcSetConfig.GamepadMapConfigStatus = readBuffer[configNum + 0] == 0x01;// iAP未登录/0x00-无授权模式 0x01-授权模式
            // This flag and the auto-correct and rebounce flags below are inverted: 0x00 means on.
            // The mapping status and shift switch treat 0x01 as on.
            gamepadSetReport.funcSetConfig.isTriggerEliminateJitter = readBuffer[configNum + 1] == 0x00;//扳机防抖开关 0x00-开，0x01-关
            gamepadSetReport.funcSetConfig.isJoyAutoCorrect = readBuffer[configNum + 2] == 0x00;//摇杆回中自动校准
            // Stored as the decimal text of the byte. For example, 0x1E becomes "30".
            gamepadSetReport.funcSetConfig.sleepTime = readBuffer[configNum + 3].ToString();//休眠配置
            gamepadSetReport.funcSetConfig.shiftConfigSwitch = readBuffer[configNum + 4] == 0x01;//换挡配置开关
            gamepadSetReport.funcSetConfig.returnRate = readBuffer[configNum + 5];//回弹速率
            gamepadSetReport.funcSetConfig.JSResolution = readBuffer[configNum + 6];//摇杆分辨率
            gamepadSetReport.funcSetConfig.JSLineCenterSensitive = readBuffer[configNum + 7];//回中线灵敏度
            gamepadSetReport.funcSetConfig.isJSRebounceAlgorithm = readBuffer[configNum + 8] == 0x00;//回中算法开关
            gamepadSetReport.funcSetConfig.RoundType = readBuffer[configNum + 9];//1-圆形摇杆 2-椭圆形
            // Logs the parsed report and the raw hex buffer before passing the report on, so the
            // two can be compared.
            FLog.d("gamepadSetReport:" + JsonConvert.SerializeObject(gamepadSetReport));
            FLog.d("readBuffer:" + readBuffer.byteToHexString());
            GamepadConfigNotice.GetGamepadMapConfigStatusCB(gamepadSetReport);
        }

        /// <summary>
        /// Cancels both request tokens; either may still be null. The tokens are neither disposed
        /// nor set to null here.
        /// </summary>
        public static void StopAllTask()
        {
            cts?.Cancel();
            dongle_cts?.Cancel();
        }
    }
}
