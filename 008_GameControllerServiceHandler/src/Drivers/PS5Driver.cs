/*
 * Installs a virtual gamepad driver through a native library and manages a single virtual pad.
 * Install passes .sys and .inf paths under the app's base directory to the native InstallViGem and
 * records the result in IsInstallSuccess. GeneratePS5Device then creates the pad, stores its
 * handle in pPs5GamePad and registers PS5DataManager.callbackDataReceive as its native data
 * callback. RemoveDevice and UnInstall unregister and destroy the pad, and UnInstall also clears
 * IsInstallSuccess. All state is static.
 */
using LibCommon.Utils;
using Microsoft.Win32;
using System;
using System.Timers;
using LibCommon.Services;
using LibCommon.Model.Ps5;
using GameController.ServiceHandler.DataManager;

namespace GameController.ServiceHandler.Drivers
{
    public class AppOtaHdrT
    {
        public byte Result;
        public byte OrgOpcode;
        public ushort Length;
        public object Response;
    };

    public class PS5Driver
    {
        /// <summary>
        /// BaseDirectory ends with a directory separator, so Install can join file names to it by
        /// plain concatenation.
        /// </summary>
        public static string runtimePath = AppDomain.CurrentDomain.BaseDirectory;
        public static string sysPs5FileName = "hidvirtualdriver.sys";
        public static string infPs5FileName = "hiddevicedriver.inf";

        /// <summary>
        /// Zero means no pad exists. GeneratePS5Device, the write path and teardown all test this
        /// value, and teardown sets it back to zero.
        /// </summary>
        public static IntPtr pPs5GamePad = IntPtr.Zero;
        public static IntPtr pXBoxOneHandle = IntPtr.Zero;

        private static System.Timers.Timer tmr;
        public static bool IsInstallSuccess = false;

        /// <summary>
        /// Holding the delegate in a static field keeps it reachable, so the garbage collector
        /// cannot reclaim it while the native library still holds the function pointer made from
        /// it.
        /// </summary>
        private static DELEGATE_XGIP_GETDATA_CB callbackGetData;

        /// <summary>
        /// With no marshaling attributes, the bool return is marshaled as a four-byte Win32 BOOL.
        /// userData is int here, while RegisterDs4GetDataCb takes uint.
        /// </summary>
        public delegate bool DELEGATE_XGIP_GETDATA_CB(IntPtr pClient, IntPtr pGamePad, IntPtr pData, int Length,
            int userData);
        public static void Install()
        {
            if (GetInstallStatus())
            {
                return;
            }

            string sysFullPath = runtimePath + sysPs5FileName;
            string infFullPath = runtimePath + infPs5FileName;

            LogInstallPaths(sysFullPath, infFullPath);

            // This result gates GeneratePS5Device and WriteReportData2PS5, which both do nothing
            // while it is false. A missing native library throws here, since Install has no
            // try/catch.
            IsInstallSuccess = InstallViGem(infFullPath, sysFullPath);

            LogInstallResult(IsInstallSuccess);

            SetInstallStatus();
        }

        private static void LogInstallPaths(string sysPath, string infPath)
        {
            FLog.d("PS5 sysFullPath:" + sysPath);
            FLog.d("PS5 infFullPath:" + infPath);
        }

        private static void LogInstallResult(bool result)
        {
            string logMessage = result
                ? "ps5 driver initialize success, install ps5 driver result: " + result
                : "ps5 driver initialize failed, install ps5 driver result: " + result;
            FLog.d(logMessage);
        }
        #region 安装状态
        public static bool GetInstallStatus()
        {
            return false;
        }

        public static void SetInstallStatus()
        {
        }
        #endregion

        #region 定时器
        /// <summary>
        /// The timer raises OnTmrTrg on a pool thread every 1000 ms and keeps repeating because
        /// AutoReset is true. UnInstall stops it if it exists.
        /// </summary>
        private static void SetupTimer()
        {
            tmr = new System.Timers.Timer();
            tmr.Elapsed += OnTmrTrg;
            tmr.Interval = 1000;
            tmr.AutoReset = true;
            tmr.Enabled = true;
        }

        private static void OnTmrTrg(object sender, ElapsedEventArgs e)
        {
        }
        #endregion

        #region 发送数据
        /**
         * 发送自定义数据给 PS5 手柄
         * bus -> usb -> 手柄数据
         */
        private static bool WriteReportData2PS5(UsbPS5Data mUsbXpadData)
        {
            // Returns false without touching native code when there is no pad or the driver is not
            // installed. Exceptions from the native call are logged and also become false.
            if (pPs5GamePad == IntPtr.Zero || !IsInstallSuccess)
            {
                return false;
            }
            try
            {
                // The Motion array is passed as a pointer to its bytes with no length, so the
                // native side decides how many bytes it reads.
                bool result = SendReportData2Ds4GamePad(pPs5GamePad, mUsbXpadData.ThumbLX,
                    mUsbXpadData.ThumbLY, mUsbXpadData.ThumbRX, mUsbXpadData.ThumbRY, mUsbXpadData.LeftTrigger,
                    mUsbXpadData.RightTrigger, mUsbXpadData.Button1, mUsbXpadData.Button2, mUsbXpadData.Special,
                    mUsbXpadData.Motion);
                return result;
            }
            catch (Exception e)
            {
                FLog.d("SendReportData2GamePad error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The library is loaded by name through the normal DLL search order on the first call to
        /// any function below. If it cannot be found, that call throws DllNotFoundException.
        /// </summary>
        public const string dllPath = "lannomexmapclient.dll";

        /// <summary>
        /// No CharSet is given, so both path strings are marshaled as ANSI, the DllImport default.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "InstallViGem",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        extern public static bool InstallViGem(string infPath,string DrvPath);

        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "UnloadDriver",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        extern public static bool UnloadDriver();

        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "GenerateXgipGamePad",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        extern public static IntPtr GenerateXgipGamePad();

        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "DestroyXgipGamePad",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        extern public static void DestroyXgipGamePad(IntPtr pGamePad);

        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "RegisterDs4GetDataCb",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        extern public static bool RegisterDs4GetDataCb(IntPtr pGamePad, DELEGATE_XGIP_GETDATA_CB? DELEGATE_XGIP_GETDATA_CB,
            uint userData);

        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "UnRegisterDs4GetDataCb",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        extern public static void UnRegisterDs4GetDataCb(IntPtr pGamePad);

        [System.Runtime.InteropServices.DllImport(dllPath, EntryPoint = "SendReportData2Ds4GamePad",
            CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool
            SendReportData2Ds4GamePad(IntPtr pGamePad, byte ThumbLX, byte ThumbLY,
                byte ThumbRX, byte ThumbRY, byte LeftTrigger, byte RightTrigger,
                byte Buttons1, byte Buttons2, byte Special, byte[] bMotion12);
        /// <summary>
        /// Creates the virtual pad once and registers PS5DataManager as its data callback.
        /// </summary>
        public static void GeneratePS5Device()
        {
            // Returns early when a pad already exists or the install did not succeed, so repeat
            // calls create at most one pad.
            if (pPs5GamePad != IntPtr.Zero || !IsInstallSuccess)
            {
                return;
            }
            pPs5GamePad = GenerateXgipGamePad();
            // On failure the handle stays zero, so a later call can try again.
            if (pPs5GamePad == IntPtr.Zero)
            {
                FLog.d("GeneratePS5Device failed");
                return;
            }
            callbackGetData = PS5DataManager.callbackDataReceive;
            RegisterDs4GetDataCb(pPs5GamePad, callbackGetData, 0);
            FLog.d("GeneratePS5Device::GamePad generated and registered");
        }

        /// <summary>
        /// Unlike UnInstall, this leaves IsInstallSuccess set, so GeneratePS5Device can create a
        /// new pad afterwards. Native errors are logged, not thrown.
        /// </summary>
        public static void RemoveDevice()
        {
            try
            {
                UnRegisterAndDestroyGamePad();
            }
            catch (Exception ex)
            {
                FLog.d("PS5 Driver RemoveDevice error: " + ex.Message);
            }
        }

        public static void UnInstall()
        {
            FLog.d("UnInstall::Start");
            // Cleared before teardown so that, even if teardown throws, GeneratePS5Device and the
            // write path refuse to run until Install succeeds again.
            IsInstallSuccess = false;
            try
            {
                tmr?.Stop();
                // 先注销和销毁游戏手柄
                UnRegisterAndDestroyGamePad();
            }
            catch (Exception ex)
            {
                FLog.d("PS5 Driver UnInstall error: " + ex.Message);
            }
        }

        private static void UnRegisterAndDestroyGamePad()
        {
            // Returns when no pad exists, so repeat calls do nothing. The handle is zeroed only
            // after both native calls return; if either call throws, the handle stays set.
            if (pPs5GamePad == IntPtr.Zero)
            {
                return;
            }
            // 注销回调函数
            UnRegisterDs4GetDataCb(pPs5GamePad);
            // 销毁游戏手柄
            DestroyXgipGamePad(pPs5GamePad);
            // 清除对游戏手柄的引用
            pPs5GamePad = IntPtr.Zero;
            FLog.d("UnInstall::GamePad unregistered and destroyed");
        }
        #endregion
    }
}
