using System;
using System.Runtime.InteropServices;

namespace LibCommon.Utils
{
    /// <summary>
    /// Loads a native library at run time and binds its exports to delegates. A library or
    /// function that cannot be found gives IntPtr.Zero or null; nothing throws.
    /// </summary>
    public static class FDllWrapper
    {
        public static IntPtr LoadSDK(string path)
        {
            return NativeLibrary.TryLoad(path, typeof(FDllWrapper).Assembly, null, out var handle) ? handle : IntPtr.Zero;
        }

        /// <summary>Same as LoadSDK (the ANSI-path variant of the Windows loader).</summary>
        public static IntPtr LoadSDKA(string path)
        {
            return LoadSDK(path);
        }

        public static Delegate GetFunctionAddress(IntPtr handle, string functionName, Type delegateType)
        {
            if (handle == IntPtr.Zero || !NativeLibrary.TryGetExport(handle, functionName, out var address))
            {
                return null;
            }
            return Marshal.GetDelegateForFunctionPointer(address, delegateType);
        }
    }
}
