/*
 * Holds the static state shared with the command router and the controller managers, chiefly the
 * report-id device dictionary and the listen and firmware-upgrade flags. Each instance has two
 * jobs. It passes raw input reports on to the native-data notice while keeping a rolling counter
 * and the latest buffer. It also derives a hex key that names the command a received report
 * belongs to.
 */
using GameControllerService.Service;
using LibCommon.Model;
using LibCommon.Services.UsbHook;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GameControllerService.DataManager
{
    public class UsbDataManager : IUsbOperatDataEvent
    {
        public IUsbOperatDataEvent mIUsbOperatDataEvent;

        /// <summary>
        /// Keyed by ReportId. OBTAROTransData handlers ignore commands whose id is missing, and the
        /// upgrade command empties this dictionary.
        /// </summary>
        public static Dictionary<int, OBTARODeviceInfo> gObtaroDeviceDic = new Dictionary<int, OBTARODeviceInfo>();

        public static bool IsFirstInstall = true;

        protected static CancellationTokenSource cts;

        public byte[] LastBuffer = new byte[15];

        public static bool IsListenOperationData = false;
        public static bool IsFMUpgrade = false;

        public event EventHandler<byte[]> OnUsbOperatData;

        protected const int MaxRetryNum = 3;

        protected static int retries = 0;

        protected static int RetrayDelayCheckTime = 100;
        protected static int ApplyConfigDelayCheckTime = 8000;

        protected static Dictionary<string, bool> _ackCmdFlags = new Dictionary<string, bool>();

        public static int packageCounter = 0;

        /// <summary>
        /// create an instance
        /// </summary>
        public UsbDataManager() { }


        public static UsbDataManager instance = null;


        public static void InitData()
        {
            FSLog.DebugMessages("UsbDataManager:InitData");
            
        }


        public void InvokeUsbData(byte[] buffer)
        {
            Service.Protocol.GamepadNativeDataNotice.NativeOperateDataCB(buffer);
            packageCounter++;
            // The counter resets to 0 when it reaches 1001, so after each call it holds a value
            // from 0 to 1000.
            if (packageCounter > 1000)
            {
                packageCounter = 0;
            }
            // Stores a reference to the caller's array, not a copy.
            LastBuffer = buffer;
        }
        /**
         *根据反馈数据 获取指令ID
         *
         * @param receivedData 反馈数据
         * @return 指令ID
         */
        public string GetCmdKey(byte[] receivedData, bool isAck = false, bool isDInput = false)
        {
            // ACK reports need at least 16 bytes and take the key from bytes 14 and 15, except for
            // DInput, which pairs a fixed 0x05 with byte 15. Other reports need at least 10 bytes
            // and use bytes 0 and 1. Shorter input throws ArgumentException.
            byte[] first2Bytes;
            if (isAck)
            {
                if (receivedData.Length < 16)
                {
                    throw new ArgumentException("Received data is too short for ACK command.", nameof(receivedData));
                }
                if (isDInput)
                {
                    first2Bytes = new byte[] { 0x05, receivedData[15] };
                }
                else
                {
                    first2Bytes = new byte[] { receivedData[14], receivedData[15] };
                }
            }
            else
            {
                if (receivedData.Length < 10)
                {
                    throw new ArgumentException("Received data is too short.", nameof(receivedData));
                }
                first2Bytes = new byte[] { receivedData[0], receivedData[1] };
            }
            // BitConverter gives uppercase hex pairs joined by a hyphen; for example, bytes 0x05
            // and 0x3A become "05-3A".
            return BitConverter.ToString(first2Bytes);
        }

    }
}
