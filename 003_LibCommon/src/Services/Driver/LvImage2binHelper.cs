/*
 * Converts image files into .bin output through the LvImage2bin library, logging the inputs and
 * the returned code around each call. Every method creates a fresh LvImage2bin and returns its
 * result unchanged. The Dll variants use the library's New entry points and take either a path
 * string or an array of unmanaged string pointers. Images2BinDlls converts a list one image at a
 * time: it generates each output path in the app temp directory and records it in the caller's
 * array. lastBinTimestamp is the only state shared across calls.
 */
using Newtonsoft.Json;
using System;

using System.Runtime.InteropServices;
using static LibCommon.Common.Lib.LvImage2bin;

namespace LibCommon.Services.Driver
{
    public class LvImage2binHelper
    {
        public const string ImagePath = "E:\\vscode\\lvImage2binDemo\\lvImage2binDemo\\images\\V17_164.jpg";
        public static string[] ImagePaths =
        {
            "E:\\vscode\\lvImage2binDemo\\lvImage2binDemo\\images\\V17_164.jpg",
            "E:\\vscode\\lvImage2binDemo\\lvImage2binDemo\\images\\V17_169.jpg",

        };
        public const string DstPath = "E:\\vscode\\lvImage2binDemo\\lvImage2binDemo\\outBin\\V17_164.bin";
        public static string[] DstPaths =
        {
            "E:\\vscode\\lvImage2binDemo\\lvImage2binDemo\\outBin\\V17_164s.bin",
            "E:\\vscode\\lvImage2binDemo\\lvImage2binDemo\\outBin\\V17_169s.bin",
        };


        private static CONVERT_PROCESS_CALLBACK callbackCvProcess;
        private static ConvertProgress callbackCvProcessNew;
        /// <summary>
        /// Holds the last millisecond value used to name an output file. Because it is static,
        /// names stay strictly increasing across all Images2BinDlls calls in the process.
        /// </summary>
        private static long lastBinTimestamp;



        public static int Image2Bin(string ImageAbsPath, String dstAbsPath, LibCommon.Common.Lib.LvImage2bin.CONVERT_PROCESS_CALLBACK cbkCvProcess)
        {
            Utils.FLog.d("ImageAbsPath:" + ImageAbsPath);
            Utils.FLog.d("dstAbsPath:" + dstAbsPath);
            LibCommon.Common.Lib.LvImage2bin image2bin = new LibCommon.Common.Lib.LvImage2bin();
            int res = image2bin.Image2Bin(ImageAbsPath, dstAbsPath, cbkCvProcess);
            Utils.FLog.d("LvImage2binHelper Image2Bin res:" + res);

            return res;
        }

        public static int Images2Bin(string[] imageAbsPaths, String dstAbsPath, LibCommon.Common.Lib.LvImage2bin.CONVERT_PROCESS_CALLBACK cbkCvProcess)
        {
            // An empty list returns -1 without reaching the library. Otherwise the count passed to
            // the library is the array length.
            if (imageAbsPaths.Length == 0)
            {
                return -1;
            }
            Utils.FLog.d("ImageAbsPaths:" + imageAbsPaths);
            Utils.FLog.d("dstAbsPath:" + dstAbsPath);

            LibCommon.Common.Lib.LvImage2bin image2bin = new LibCommon.Common.Lib.LvImage2bin();
            int res = image2bin.Images2Bin(imageAbsPaths, imageAbsPaths.Length, dstAbsPath, cbkCvProcess);
            Utils.FLog.d("LvImage2binHelper Images2Bin res:" + res);
            return res;
        }



        /// <summary>
        /// Logs and returns the same way as Image2Bin, but calls the library's Image2BinNew entry
        /// point.
        /// </summary>
        public static int Image2BinDll(string ImageAbsPath, string dstAbsPath, LibCommon.Common.Lib.LvImage2bin.CONVERT_PROCESS_CALLBACK cbkCvProcess)
        {
            Utils.FLog.d("ImageAbsPath:" + ImageAbsPath);

            Utils.FLog.d("dstAbsPath:" + dstAbsPath);
           
            LibCommon.Common.Lib.LvImage2bin image2bin = new LibCommon.Common.Lib.LvImage2bin();
            int res = image2bin.Image2BinNew(ImageAbsPath, dstAbsPath, cbkCvProcess);
            Utils.FLog.d("LvImage2binHelper Image2BinDll res:" + res);
            return res;
        }

        public static int Images2BinDll(IntPtr[] imageAbsPaths, String dstAbsPath, LibCommon.Common.Lib.LvImage2bin.CONVERT_PROCESS_CALLBACK cbkCvProcess)
        {

            Utils.FLog.d("ImageAbsPaths:" + JsonConvert.SerializeObject(imageAbsPaths));
            Utils.FLog.d("dstAbsPath:" + dstAbsPath);

            LibCommon.Common.Lib.LvImage2bin image2bin = new LibCommon.Common.Lib.LvImage2bin();
            int res = image2bin.Images2BinNew(imageAbsPaths, imageAbsPaths.Length, dstAbsPath, cbkCvProcess);
            Utils.FLog.d("LvImage2binHelper Images2BinDll res:" + res);
            Utils.FLog.d("LvImage2binHelper Images2BinDll ImagePaths 0:" + imageAbsPaths[0].ToString());
            return res;
        }
        /// <summary>
        /// dstAbsPath is filled rather than read, so it must have at least as many slots as
        /// imageAbsPaths. Conversion stops at the first nonzero result, which is returned. A result
        /// of 0 means every image converted, and an empty input also returns 0.
        /// </summary>
        public static int Images2BinDlls(IntPtr[] imageAbsPaths, string[] dstAbsPath, LibCommon.Common.Lib.LvImage2bin.CONVERT_PROCESS_CALLBACK cbkCvProcess)
        {
            int index = 0;
            for (int i = 0; i < imageAbsPaths.Length; i++)
            {
                long timestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
                // Example: if the clock reads 5000 and the last value was also 5000, the file
                // becomes 5001.bin. A later clock reading of 5001 then becomes 5002.bin.
                if (timestamp <= lastBinTimestamp)
                {
                    timestamp = lastBinTimestamp + 1;
                }
                lastBinTimestamp = timestamp;
                dstAbsPath[i] = Utils.FileUtils.GetAppTmpDirectory() + timestamp.ToString() + ".bin";
                // Each output file is named by the current Unix time in milliseconds, advanced past
                // the previously used value so conversions within the same millisecond get distinct
                // paths.
                index = Image2BinDll(Marshal.PtrToStringAnsi(imageAbsPaths[i]), dstAbsPath[i], cbkCvProcess);
                if (index != 0)
                {
                    return index;
                }
            }
            return index;
        }

        /// <summary>
        /// Logs each progress value it receives and ignores the pointer argument.
        /// </summary>
        public static void CallBackConvertProcess(int progress, IntPtr arg)
        {
            Utils.FLog.d("progress:" + progress);
        }

    }
   



}
