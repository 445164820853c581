/*
 * Process-wide static state that other classes read and assign directly: the selected device and
 * its connection mode, known devices by integer key, the gamepad config, progress counters, and
 * busy flags that gate config writes. IsDInput treats "no device selected" as not DInput.
 */
using System;
using System.Collections.Generic;
using LibCommon.Model;
using TorsaRa.Common.Services;
using TorsaRa.Common.Model;
using Gma.System.MouseKeyHook;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;

namespace TorsaRa.Common.DataManager
{
    public class UniqueData
    {
        public static bool IsConnected = false;
        /// <summary>
        /// The setter logs the new selection's SelCfgId; assigning null logs an empty value instead
        /// of throwing.
        /// </summary>
        public static FDGDeviceInfo SelFDGDeviceInfo
        {
            get => _selFDGDeviceInfo;
            set
            {
                _selFDGDeviceInfo = value;
                FLog.d("_selFDGDeviceInfo SelCfgId:" + _selFDGDeviceInfo?.SelCfgId);
            }
        }
        public static TCPClient tcpClient;
        public static Dictionary<int, FDGDeviceInfo> FDGDeviceDic = new Dictionary<int, FDGDeviceInfo>();
        public static GamepadConfigReport GPConfig;
        public static bool IsFirmwareUpdating = false;
        public static bool IsSyncConfig = false;
        public static bool IsReadingGamepadConfigSuccess = false;
        public static int ReportId = 0;
        /// <summary>
        /// ConfigManagerUtils and ConfigManager.IsNeedTip compare this with "switch" to turn off
        /// flash saving. It starts as "local".
        /// </summary>
        public static string PageMode = "local";
        public static List<GameListTriggerModel> FullTriggerGameList;
        public static string AppVersion;
        public static Dictionary<string, GamePlatformsInfo> LocalGameList = new Dictionary<string, GamePlatformsInfo> { };

        public static bool IsWritingConfig = false; // 判断是否正在执行配置
        public static bool IsHaveMoreWriteConfig = false;
        public static int TotalPicNum = 0;
        public static int CurrentPicNum = 0;
        public static int TotalGroupNum = 0;
        public static int CurentGroupNum = 0;
        public static IKeyboardMouseEvents m_GlobalHook;
        private static FDGDeviceInfo _selFDGDeviceInfo = null;

        /// <summary>
        /// Ids 1 to 3 are stored as given; any other value, for example 0 or 5, is stored as 8.
        /// Nothing changes while GPConfig is null.
        /// </summary>
        public static void UpdateGamepadConfigId(int id)
        {
            if (GPConfig == null)
            {
                return;
            }
            if (id > 0 && id < 4)
            {
                GPConfig.GamepadConfigId = id;
            }
            else
            {
                GPConfig.GamepadConfigId = 8;
            }
        }
        public static string GetConnectMode()
        {
            if (SelFDGDeviceInfo != null)
            {
                return SelFDGDeviceInfo.ConnectMode;
            }
            return "";
        }
        /// <summary>
        /// With no device selected the mode is "", so this returns false and ConfigManager takes
        /// its XInput branches.
        /// </summary>
        public static bool IsDInput()
        {
            return GetConnectMode().ToLower() == "dinput";
        }
    }
}
