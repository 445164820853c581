/*
 * Connects the program to a native Xbox communication library and the filter driver it installs,
 * so it can receive USB data through a callback and write data back. Native functions are reached
 * in two ways: DllImport declarations bound to the 64-bit library name, and delegates that InitObj
 * resolves by name from a library handle loaded through FDllWrapper. StartMonitor loads those
 * delegates on first use, registers a data callback with the driver path chosen by Initialize, and
 * marks the monitor as started. writeData and canWrite go through the same delegates. RemoveDirver
 * uninitializes the driver and drops the delegates and handle, so the next InitObj loads them
 * again.
 */
using LibCommon.Model;
using LibCommon.Utils;
using System;
using System.Runtime.InteropServices;
using LibCommon.Common.Lib;
using System.IO;
using LibCommon.Services.Driver;
using Newtonsoft.Json;

namespace LibCommon.Services.Driver
{
    public class XBoxFilter
    {
        public const String dllPath = "XboxComm64.dll";
        public const String dllPathX86 = "XboxComm32.dll";
        public const String dllPathX64 = "XboxComm64.dll";
        public const String dllPathCom = "XboxComm.dll"; //new com
        /// <summary>
        /// Handle of the loaded library; while it is zero, InitObj or writeData loads the library.
        /// </summary>
        public static IntPtr pXBoxHelperHandle = IntPtr.Zero;
        /// <summary>
        /// Guards StartMonitor so the callback is registered only once.
        /// </summary>
        public static bool IsCurrentServerStart = false;

        public static string runtimePath = System.AppDomain.CurrentDomain.BaseDirectory;
        public static string sysPath = "Xbox360Filter64.sys";
        /// <summary>
        /// Static initializers run in textual order, so runtimePath is already set here. This path
        /// is the driver copy next to the program, used when the system drivers path has no file.
        /// </summary>
        public static string sysFullPathRunBak = runtimePath + sysPath;
        public static string sysFullPath = "C:\\Windows\\System32\\drivers\\Xbox360Filter64.sys";
        public static string sysFullPathX86 = "C:\\Windows\\System32\\drivers\\XboxFilter.sys";




        /// <summary>
        /// Every DllImport here names dllPathX64, which is the same file name as dllPath.
        /// </summary>
        [DllImport(dllPathX64)]
        public static extern bool GetDataTest(
        PXBOX_DATA_ITEM Data,
        [In][MarshalAs(UnmanagedType.U4)] uint Context
        );

        //////////////////////////////////////////////////////////////////////
        [DllImport(dllPathX64)]
        public static extern bool LoadDriver(
                IntPtr v_szDriverPath,
                IntPtr v_dwError,
                [MarshalAs(UnmanagedType.I1)] bool v_bStartWithSystem);


        [DllImport(dllPathX64)]
        public static extern int OpenDriver();

        [DllImport(dllPathX64)]
        public static extern bool UnLoadDriver(
            IntPtr v_szDriverPath,
            IntPtr v_dwError);



        [DllImport(dllPathX64)]
        public static extern IntPtr GetFileNameFromPath(
        IntPtr szFullPath   //"C:\\Xbox360Device.sys",  //字符串类型
        );

     
        //////////////////////////////////////////////////////////////////////

        [DllImport(dllPathX64)]
        public static extern int GetMacIndexByAddr(
            IntPtr MacAddr,
            int AddrLen);

        [DllImport(dllPathX64)]
        public static extern void GetMessageLoop(
        uint Context);

        /// <summary>
        /// Uses Cdecl and passes the path as an ANSI string. It returns a pointer, whereas the
        /// delegate version used by StartMonitor returns an int.
        /// </summary>
        [DllImport(dllPathX64, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr InitXboxMonitorRes(
            string v_szDriverPath,    //"",  //字符串类型
            [In][MarshalAs(UnmanagedType.I1)] bool v_bStartWithSystem,
            GET_DATA_CALLBACK Callback,
            uint Context
            );

        /// <summary>
        /// The signature native code calls back with, passing a pointer to received data; both
        /// registrations here pass a Context of 0.
        /// </summary>
        public delegate bool GET_DATA_CALLBACK(
        System.IntPtr Data,
        [In][MarshalAs(UnmanagedType.U4)] uint Context
        );


        /// <summary>
        /// The static reference keeps the delegate handed to native code reachable, so the garbage
        /// collector does not free it while the library can still call it.
        /// </summary>
        private static GET_DATA_CALLBACK callbackGetData;


        [DllImport(dllPathX64)]
        public static extern IntPtr UninitXboxMonitorRes(string v_szDriverPath);

        
        [DllImport(dllPathX64)]
        public static extern Boolean IsCurrentUsbCanWrite();

        [DllImport(dllPathX64)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool WriteData2Usb(
                IntPtr v_uData,
                [In][MarshalAs(UnmanagedType.U4)] uint v_uDataLength);

        public XBoxFilter()
        {
            Initialize();
        }

        public static XBoxFilter instance;

        /// <summary>
        /// Creates the instance on the first call, and constructing it runs Initialize.
        /// </summary>
        public static XBoxFilter GetInstance()
        {
            if (instance == null)
            {
                instance = new XBoxFilter();
            }
            return instance;
        }
        /// <summary>
        /// Falls back to the driver copy in the program directory when the system drivers path has
        /// no file. Later calls use whichever path is set here.
        /// </summary>
        public void Initialize()
        {
            Utils.FLog.d("sysFullPath:" + sysFullPath);
            if (!File.Exists(sysFullPath))
            {
                sysFullPath = sysFullPathRunBak;
            }

            FLog.d("XBoxFilter Initialize");
          
        }

        /// <summary>
        /// Registers the callback through the DllImport binding without touching
        /// IsCurrentServerStart, and only logs the returned pointer.
        /// </summary>
        public void StartMonitorServer(GET_DATA_CALLBACK callBack)
        {
            FLog.d("Server startMonitor");
            FLog.d("sysFullPath:" + sysFullPath);
            callbackGetData = callBack;
            IntPtr r = InitXboxMonitorRes(sysFullPath, false, callbackGetData, (uint)0);
            FLog.d("Server Init Xbox Res:"+ r);
        }
        /// <summary>
        /// Returns true when the monitor is already started, without replacing the callback. The
        /// native result is only logged, so any value still gives true. False comes only from a
        /// missing export or an exception.
        /// </summary>
        public bool StartMonitor(GET_DATA_CALLBACK callBack)
        {
            try
            {
                if (!IsCurrentServerStart)
                {
                    // The flag is set before initialization and cleared again if the start fails,
                    // so a later call tries again.
                    IsCurrentServerStart = true;
                    Utils.FLog.d("startMonitor");
                    String dllFullPath = runtimePath +dllPathX64;
                    Utils.FLog.d("dllFullPath:"+ dllFullPath);
                    Utils.FLog.d("sysFullPath:" + sysFullPath);
                    if (FnInitXboxMonitorRes == null)
                    {
                        InitObj();
                    }

                    if (FnInitXboxMonitorRes != null)
                    {
                        callbackGetData = callBack;
                        int result = FnInitXboxMonitorRes(sysFullPath, false, callbackGetData, 0);
                        FLog.d("Init Xbox res:"+ result);
                        GC.KeepAlive( callbackGetData);
                        return true;
                    }
                    else
                    {
                        Utils.FLog.d("xbox filter load error:InitXboxMonitorRes");
                        IsCurrentServerStart = false;
                        return false;
                    }
                }
            }catch (Exception e)
            {
                IsCurrentServerStart = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each delegate's calling convention has to match the native export it is bound to: init
        /// uses Cdecl and the other three use StdCall.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int Delegate_FnInitXboxMonitorRes(
            [MarshalAs(UnmanagedType.LPStr)] string v_szDriverPath,    //"",  //字符串类型
            [In][MarshalAs(UnmanagedType.I1)] bool v_bStartWithSystem,
            GET_DATA_CALLBACK Callback,
            uint Context
            );

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate int Delegate_FnUninitXboxMonitorRes([MarshalAs(UnmanagedType.LPStr)]  string v_szDriverPath);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate bool Delegate_FnIsCurrentUsbCanWrite();


        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public delegate bool Delegate_FnWriteData2Usb(IntPtr v_uData, uint v_uDataLength);

        public static Delegate_FnInitXboxMonitorRes FnInitXboxMonitorRes = null;
        public static Delegate_FnUninitXboxMonitorRes FnUnInitXboxMonitorRes = null;
        public static Delegate_FnWriteData2Usb FnWriteData2Usb = null;
        public static Delegate_FnIsCurrentUsbCanWrite FnIsCurrentUsbCanWrite = null;

        /// <summary>
        /// 初始化驱动
        /// </summary>
        public static void InitObj()
        {
            // Loads the library only while the handle is zero. It resolves the four exports by
            // name on every call, overwriting any delegates already set.
            Utils.FLog.d("Xbox driver InitObj"); 
            
            if (pXBoxHelperHandle == System.IntPtr.Zero)
            {
                pXBoxHelperHandle = FDllWrapper.LoadSDK(dllPath);
            }
            FnInitXboxMonitorRes = (Delegate_FnInitXboxMonitorRes)FDllWrapper.GetFunctionAddress(pXBoxHelperHandle, "InitXboxMonitorRes", typeof(Delegate_FnInitXboxMonitorRes));
            FnUnInitXboxMonitorRes = (Delegate_FnUninitXboxMonitorRes)FDllWrapper.GetFunctionAddress(pXBoxHelperHandle, "UninitXboxMonitorRes", typeof(Delegate_FnUninitXboxMonitorRes));
            FnWriteData2Usb = (Delegate_FnWriteData2Usb)FDllWrapper.GetFunctionAddress(pXBoxHelperHandle, "WriteData2Usb", typeof(Delegate_FnWriteData2Usb));
            FnIsCurrentUsbCanWrite = (Delegate_FnIsCurrentUsbCanWrite)FDllWrapper.GetFunctionAddress(pXBoxHelperHandle, "IsCurrentUsbCanWrite", typeof(Delegate_FnIsCurrentUsbCanWrite));

            
        }

        /// <summary>
        /// Returns -999 when the uninit export was never resolved. Unlike RemoveDirver, it keeps
        /// the delegates and handle.
        /// </summary>
        public static int UnloadDrivers()
        {
            if (FnUnInitXboxMonitorRes != null)
            {
                int r = FnUnInitXboxMonitorRes(sysFullPath);
                return r;
            }
            else
            {
                return -999;
            }
        }
        /// <summary>
        /// Calls the native check twice, once for the log line and once for the result.
        /// </summary>
        public static bool CanWriteServer()
        {
            FLog.d("Xbox CanWrite:" + IsCurrentUsbCanWrite()) ;
            return IsCurrentUsbCanWrite();
        }

        public static bool canWrite()
        {
            FLog.d("xbox canWrite:"+ FnIsCurrentUsbCanWrite());
            return FnIsCurrentUsbCanWrite();
        }

        /// <summary>
        /// Queries writability through the DllImport binding and always returns false; no data is
        /// written.
        /// </summary>
        public static bool WriteDataServer(IntPtr sendUData, uint sendLength)
        {
            CanWriteServer();
            return false;
        }

        /// <summary>
        /// The write delegate runs only when the can-write delegate returns true, because
        /// &amp;&amp; short-circuits. Both are the delegates bound by InitObj.
        /// </summary>
        public static bool writeData(IntPtr sendUData, uint sendLength)
        {
            if (pXBoxHelperHandle == System.IntPtr.Zero)
            {
                FLog.d("pXBoxHelperHandle init");
                pXBoxHelperHandle = FDllWrapper.LoadSDKA(dllPath);
            }
            return FnIsCurrentUsbCanWrite() && FnWriteData2Usb(sendUData, sendLength);
        }


        /// <summary>
        /// Returns true even for a null pointer. The data is marshalled into PXBOX_DATA_ITEM and
        /// the first 20 bytes of usbData are logged, so usbData must hold at least 20 bytes.
        /// </summary>
        public static bool callbackDataReceive(IntPtr pData, uint Context)
        {
            if (pData == IntPtr.Zero)
            {
                FLog.d("xboxfilter callback error");
                return true;
            }
            //  Parsing   解析
            
            PXBOX_DATA_ITEM dataItem = (PXBOX_DATA_ITEM)Marshal.PtrToStructure(pData, typeof(PXBOX_DATA_ITEM));

            if (dataItem.usbData != null)
            {
                FLog.d("xboxCallbackDataReceive:" + showBytes(dataItem.usbData, 20));
            }

            return true;
        }

        /// <summary>
        /// Formats the first uiTransmitted bytes as two-digit uppercase hex, each followed by a
        /// space: {0x0A, 0xFF} with a count of 2 gives "0A FF ". uiTransmitted must not exceed the
        /// array length.
        /// </summary>
        public static string showBytes(byte[] readBuffer, uint uiTransmitted)
        {
            String readData = "";
            for (int i = 0; i < uiTransmitted; i++)
            {
                readData += readBuffer[i].ToString("X2") + " ";
            }
            return readData;
        }
        /// <summary>
        /// Resolves the exports first if needed, so it can uninitialize even when monitoring never
        /// started. The result is -1 when the uninit export still cannot be found.
        /// </summary>
        public int RemoveDirver()
        {
            FLog.d("RemoveDirver:" + FnUnInitXboxMonitorRes);
            if (FnUnInitXboxMonitorRes == null)
            {
                InitObj();
            }

            int r = -1;
            if (FnUnInitXboxMonitorRes != null)
            {
                FLog.d("RemoveDirver sysFullPath:" + sysFullPath);
                r = FnUnInitXboxMonitorRes(sysFullPath);
                FLog.d("remove xbox driver res:" + r);
                FnUnInitXboxMonitorRes = null;
                FnInitXboxMonitorRes = null;
                pXBoxHelperHandle = IntPtr.Zero;
            }

            return r;
        }

    }
}
