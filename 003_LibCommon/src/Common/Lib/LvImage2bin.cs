/*
 * Wraps a native image-to-firmware converter in two ways. Initialize loads the library at runtime
 * from the application's base directory, falls back to the _old file, and binds exports into the
 * static delegates FnLvImage2Bin and FnLvImages2Bin, which Image2Bin and Images2Bin call. The
 * static DllImport declarations, used by Lv_Image2bin, Lv_Images2bin and the *New methods, bind
 * lvImage2bin_x64 through the runtime's own DLL search and do not use that handle. The handle and
 * delegates are static, so every instance shares them. The int-returning wrappers report a caught
 * exception or an unbound delegate as -1, the same value the native side returns on failure.
 */
using System;
using System.Runtime.InteropServices;
using LibCommon.Utils;

namespace LibCommon.Common.Lib
{
    public class LvImage2bin
    {
        /// <summary>
        /// Static initializers run in textual order, so runtimePath must stay above dllFullPath and
        /// dllFullOldPath, which concatenate it; the constants they add need no ordering.
        /// </summary>
        public static string runtimePath = AppDomain.CurrentDomain.BaseDirectory;
        public static string dllFullPath = runtimePath + dllFIle;

        public static string dllFullOldPath = runtimePath + dllFIleOld;

        public static Delegate_FnLvImage2Bin FnLvImage2Bin;

        public static Delegate_FnLvImages2Bin FnLvImages2Bin;

        /// <summary>
        /// IntPtr.Zero means no library is loaded yet; Initialize tests this so a later instance
        /// reuses the handle instead of loading again.
        /// </summary>
        public static IntPtr pLvImage2BinHandle = IntPtr.Zero;

        public const string dllFIle = "lvImage2bin_x64.dll";

        public const string dllFIleOld = "lvImage2bin_x64_old.dll";

        // LvImage2bin.dll库文件
        public const string LibFile = "lvImage2bin_x64";

        /// <summary>
        /// Progress callback type shared by every wrapper here; passing null marshals as a null
        /// function pointer, which the native side treats as no progress output.
        /// </summary>
        public delegate void CONVERT_PROCESS_CALLBACK(int progress, IntPtr arg);

        private static CONVERT_PROCESS_CALLBACK callbackCvProcess;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ConvertProgress(float progress, IntPtr arg);

        /// <summary>
        /// Lv_Image2bin - 这个​C# p/invoke的声明封装​C 函数：int lv_image2bin(const char * image_path, const char* bin_path, ConvertProgress function_progress)
        /// 将一张或多张图片转换为固件
        /// </summary>
        /// <param name="image_path">输入图片文件列表，如果将多张图片转换为单个固件，不同文件路径用;分割，例如"D:\image1.bmp;D:\image2.bmp;D:\image3.bmp"；</param>
        /// <param name="bin_path">输出固件文件路径；</param>
        /// <param name="function_progress">进度回调函数，如果设置为空则不进行进度输出。例如：function_progress=cb_progress。其中cb_progress通rust说明。</param>
        /// <returns>返回0成功，返回-1失败</returns>
        public static bool Lv_Image2bin([MarshalAs(UnmanagedType.LPStr)] string image_path,
            [MarshalAs(UnmanagedType.LPStr)] string bin_path, CONVERT_PROCESS_CALLBACK cbCvProcess)
        {
            // Maps the native result to a bool, so only 0 gives true and -1 or any other value
            // gives false; loading or binding exceptions are not caught here and reach the caller.
            return lv_image2bin(image_path, bin_path, cbCvProcess) == 0;
        }


        /// <summary>
        /// Calls the same native export, lv_image2bin, as the method above, so it takes one path
        /// string, not an array.
        /// </summary>
        public static bool Lv_Images2bin([MarshalAs(UnmanagedType.LPStr)] string image_path,
            [MarshalAs(UnmanagedType.LPStr)] string bin_path, CONVERT_PROCESS_CALLBACK cbCvProcess)
        {
            return lv_image2bin(image_path, bin_path, cbCvProcess) == 0;
        }

        /// <summary>
        /// Resolved by name on the first call; if the DLL or export is missing the runtime throws
        /// DllNotFoundException or EntryPointNotFoundException, which the *New methods catch and
        /// turn into -1.
        /// </summary>
        [DllImport(LibFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lv_image2bin([MarshalAs(UnmanagedType.LPStr)] string image_path, string bin_path,
            CONVERT_PROCESS_CALLBACK function_progress);

        /// <summary>
        /// Paths arrive as native string pointers that the caller builds and frees; imageCount
        /// tells the native side how many entries to read, so it should equal the array length.
        /// </summary>
        [DllImport(LibFile, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lv_images2bin(IntPtr[] image_path, int imageCount, string bin_path,
            CONVERT_PROCESS_CALLBACK function_progress);

        public LvImage2bin()
        {
            Initialize();
        }

        public void Initialize()
        {
            //  /start dynamic link library
            FLog.d($"dllFullPath:{dllFullPath}");
            if (pLvImage2BinHandle == IntPtr.Zero)
            {
                pLvImage2BinHandle = FDllWrapper.LoadSDKA(dllFullPath); //加载c++库
                // If the new-named library fails to load, the old-named file is tried; if both
                // fail the handle stays zero.
                if (pLvImage2BinHandle == IntPtr.Zero) //新库加载失败，使用旧库
                {
                    pLvImage2BinHandle = FDllWrapper.LoadSDKA(dllFullOldPath); //使用旧库进行加载
                }
            }

            // Binding runs even when the handle is zero, and any exception is swallowed, leaving
            // the delegates unchanged (null on a first run); a failure on the second lookup still
            // leaves the first delegate bound.
            try
            {
                FnLvImage2Bin = (Delegate_FnLvImage2Bin)FDllWrapper.GetFunctionAddress(pLvImage2BinHandle,
                    "lv_image2bin", typeof(Delegate_FnLvImage2Bin));
                FnLvImages2Bin = (Delegate_FnLvImages2Bin)FDllWrapper.GetFunctionAddress(pLvImage2BinHandle,
                    "lv_images2bin", typeof(Delegate_FnLvImages2Bin));
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Image2Bin - 将一张图片转换为固件
        /// </summary>
        /// <param name="imagePath"> imagePath 输入图片文件路径；</param>
        /// <param name="dstPath">dstPath 输出固件文件路径；</param>
        /// <returns>返回0成功，返回-1失败</returns>
        public int Image2Bin(string imagePath, string dstPath, CONVERT_PROCESS_CALLBACK cvProcessCallBack)
        {
            // A null delegate means Initialize could not bind the export, so -1 is returned
            // without calling native code.
            if (FnLvImage2Bin != null)
            {
                try
                {
                    int res = FnLvImage2Bin(imagePath, dstPath, cvProcessCallBack);
                    return res;
                }
                catch (Exception e)
                {
                    FLog.d(
                        $"Image to Bin fn exception:{e.Message}; error Stack Trace{e.StackTrace}");
                    return -1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Images2Bin - 将多张图片转换为固件
        /// </summary>
        /// <param name="imagePaths">imagePaths 输入图片文件路径列表；</param>
        /// <param name="imageCount">imageCount 输入图片文件数量；</param>
        /// <param name="dstPath">dstPath 输出固件文件路径；</param>
        /// <returns>返回0成功，返回-1失败</returns>
        public int Images2Bin(string[] imagePaths, int imageCount, string dstPath,
            CONVERT_PROCESS_CALLBACK cvProcessCallBack)
        {
            if (FnLvImages2Bin != null)
            {
                try
                {
                    // The delegate marshals string[] as an array of ANSI char pointers built for
                    // this call; imageCount is passed separately and should match
                    // imagePaths.Length.
                    int res = FnLvImages2Bin(imagePaths, imageCount, dstPath, cvProcessCallBack);
                    return res;
                }
                catch (Exception e)
                {
                    FLog.d(
                        $"Images to Bin fn exception:{e.Message}; error Stack Trace{e.StackTrace}");
                    return -1;
                }
            }

            return -1;
        }

        public int Image2BinNew(string imagePath, string dstPath, CONVERT_PROCESS_CALLBACK cvProcessCallBack)
        {
            try
            {
                // Goes through the DllImport binding, so it does not depend on the handle or
                // delegates set by Initialize.
                return lv_image2bin(imagePath, dstPath, cvProcessCallBack);
            }
            catch (Exception e)
            {
                FLog.d(
                    $"Images to Bin dll exception:{e.Message}; error Stack Trace{e.StackTrace}");
                return -1;
            }
        }

        public int Images2BinNew(IntPtr[] imagePaths, int imageCount, string dstPath,
            CONVERT_PROCESS_CALLBACK cvProcessCallBack)
        {
            try
            {
                return lv_images2bin(imagePaths, imageCount, dstPath, cvProcessCallBack);
            }
            catch (Exception e)
            {
                FLog.d(
                    $"Images to Bin dll exception:{e.Message}; error Stack Trace{e.StackTrace}");
                return -1;
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int Delegate_FnLvImage2Bin([MarshalAs(UnmanagedType.LPStr)] string image_path,
            [MarshalAs(UnmanagedType.LPStr)] string bin_path, CONVERT_PROCESS_CALLBACK cbCvProcess);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int Delegate_FnLvImages2Bin([MarshalAs(UnmanagedType.LPArray)] string[] image_path,
            int imageCount, [MarshalAs(UnmanagedType.LPStr)] string bin_path, CONVERT_PROCESS_CALLBACK cbCvProcess);
    }
}
