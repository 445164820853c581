/*
 * Turns still images and animated GIFs into .bin files and fills a ScreenPicModel with size, frame
 * count, frame rate and output length. GifToBin calls ConvertGif, which reads the delay through
 * GetGifDelay, writes each frame as a numbered PNG in a temp folder named after the file, and
 * returns unmanaged path pointers for the LvImage2binHelper converters. For a GIF, MergeBgLayer
 * reads that same folder, so ConvertGif must first have run for a file of that name. All
 * conversions share one static progress callback.
 */
using TorsaRa.Common.DataManager;
using ImageMagick;
using LibCommon.Common.Lib;
using LibCommon.Model;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace TorsaRa.Common.Utils
{
    public class PicUtils
    {
        public const int DEFAULT_GIF_FREQ = 100;
        public const int MAX_GIF_FRAME = 17;
        public const int MAX_GIF_FRAME_K2 = 35;

        private const int PropertyTagFrameDelay = 0x5100;

        /// <summary>
        /// Held in a static field so the delegate stays reachable while the converter may call it;
        /// JpgToBin reads it without assigning it, so it is null there until GifToBin or
        /// JpgsDirToBin has run.
        /// </summary>
        private static LvImage2bin.CONVERT_PROCESS_CALLBACK callbackCvProcess;

        /// <summary>
        /// Returns 0 for an image with at most one frame; otherwise the delay of the first frame
        /// found with the delay tag, never below DEFAULT_GIF_FREQ.
        /// </summary>
        public static int GetGifDelay(string sfile)
        {
            Image image = Image.FromFile(sfile);
            FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[0]);
            int frameCount = image.GetFrameCount(dimension);
            if (frameCount <= 1)
            {
                return 0;
            }
            int delay = 0;
            bool found = false;
            for (int frame = 0; frame < frameCount; frame++)
            {
                if (found)
                {
                    break;
                }
                image.SelectActiveFrame(dimension, frame);
                for (int i = 0; i < image.PropertyIdList.Length; i++)
                {
                    if ((int)image.PropertyIdList.GetValue(i) == PropertyTagFrameDelay)
                    {
                        PropertyItem item = (PropertyItem)image.PropertyItems.GetValue(i);
                        byte[] delayBytes = new byte[4];
                        // The tag value packs one 4-byte delay per frame, so frame n's delay
                        // starts at byte n*4.
                        delayBytes[0] = item.Value[frame * 4];
                        delayBytes[1] = item.Value[1 + frame * 4];
                        delayBytes[2] = item.Value[2 + frame * 4];
                        delayBytes[3] = item.Value[3 + frame * 4];
                        // The delay is in hundredths of a second: bytes 8,0,0,0 give 80 ms, which
                        // the check below raises to 100, while 20,0,0,0 give 200 ms and are kept.
                        delay = BitConverter.ToInt32(delayBytes, 0) * 10;
                        found = true;
                        break;
                    }
                }
            }
            if (delay <= DEFAULT_GIF_FREQ)
            {
                delay = DEFAULT_GIF_FREQ;
            }
            return delay;
        }

        public static int GetGifFramNum(string filePath)
        {
            Image image = Image.FromFile(filePath);
            FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[0]);
            int frameCount = image.GetFrameCount(dimension);
            return frameCount;
        }

        public static void ReSolvesPicWidthHeight(string filePath, ScreenPicModel screenPic)
        {
            Image image = Image.FromFile(filePath);
            screenPic.PicWidth = image.Width;
            screenPic.PicHeight = image.Height;
        }

        public static void ReSolvesPic(string filePath, ScreenPicModel screenPic)
        {
            Image image = Image.FromFile(filePath);
            screenPic.PicWidth = image.Width;
            screenPic.PicHeight = image.Height;
            screenPic.GifNum = 1;
            screenPic.GifType = 1;
        }

        public static nint[] ConvertGif(string filePath, ScreenPicModel screenPic)
        {
            Image image;
            try
            {
                // If GDI+ rejects the file here, it is reopened from a stream with image-data
                // validation turned off.
                image = Image.FromFile(filePath);
            }
            catch (Exception)
            {
                FileStream stream = new FileStream(filePath, FileMode.Open);
                image = Image.FromStream(stream, true, false);
            }
            FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[0]);
            int frameCount = image.GetFrameCount(dimension);
            screenPic.GifNum = frameCount;
            screenPic.PicWidth = image.Width;
            screenPic.PicHeight = image.Height;
            // Freq is in hundredths of a second, so a 200 ms delay stores 20 and a still image
            // stores 0; the byte cast keeps only the low 8 bits, so delays above 2550 ms wrap.
            screenPic.Freq = (byte)(GetGifDelay(filePath) / 10);
            nint[] framePaths = new nint[frameCount];
            var name = Path.GetFileNameWithoutExtension(filePath);
            var frameDir = Path.Combine(FileUtils.GetAppTmpDirectory(), name);
            if (!Directory.Exists(frameDir))
            {
                Directory.CreateDirectory(frameDir);
            }
            for (int i = 0; i < frameCount; i++)
            {
                image.SelectActiveFrame(dimension, i);
                var framePath = Path.Combine(frameDir, $"{i}.png");
                image.Save(framePath, ImageFormat.Png);
                // Each entry is an unmanaged ANSI copy of the path, made with StringToHGlobalAnsi;
                // that memory stays allocated until it is passed to Marshal.FreeHGlobal.
                framePaths[i] = Marshal.StringToHGlobalAnsi(framePath);
            }
            return framePaths;
        }

        public static int GifToBin(string filePath, ScreenPicModel screenPic)
        {
            int result = -1;
            nint[] framePaths = ConvertGif(filePath, screenPic);
            callbackCvProcess = new LvImage2bin.CONVERT_PROCESS_CALLBACK(CallBackConvertProcess);
            long timestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
            // The name is the Unix time in whole seconds, so two conversions within the same
            // second share one .bin path.
            screenPic.BinFullPath = FileUtils.GetAppTmpDirectory() + timestamp.ToString() + ".bin";
            try
            {
                // K1-series devices get every frame in one .bin and other devices get one .bin per
                // frame; TotalPicNum and TotalLength follow that choice.
                if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
                {
                    result = LvImage2binHelper.Images2BinDll(framePaths, screenPic.BinFullPath, callbackCvProcess);
                    UniqueData.TotalPicNum = 1;
                    using (FileStream stream = new FileStream(screenPic.BinFullPath, FileMode.Open))
                    {
                        screenPic.TotalLength = stream.Length;
                    }
                }
                else
                {
                    // Sized to the frame count before conversion; the loop below opens each listed
                    // path, and a missing file throws, which the catch logs.
                    screenPic.BinFullPaths = new string[framePaths.Length];
                    result = LvImage2binHelper.Images2BinDlls(framePaths, screenPic.BinFullPaths, callbackCvProcess);
                    UniqueData.TotalPicNum = screenPic.GifNum;
                    screenPic.TotalLength = 0;
                    for (int i = 0; i < UniqueData.TotalPicNum; i++)
                    {
                        using (FileStream stream = new FileStream(screenPic.BinFullPaths[i], FileMode.Open))
                        {
                            screenPic.TotalLength += stream.Length;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
            return result;
        }

        public static int JpgToBin(string JpgPath, ScreenPicModel screenPic)
        {
            int result;
            long timestamp = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
            ReSolvesPic(JpgPath, screenPic);
            screenPic.BinFullPath = FileUtils.GetAppTmpDirectory() + timestamp.ToString() + ".bin";
            try
            {
                result = LvImage2binHelper.Image2BinDll(JpgPath, screenPic.BinFullPath, callbackCvProcess);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                result = LvImage2binHelper.Image2Bin(JpgPath, screenPic.BinFullPath, callbackCvProcess);
            }
            // TotalLength is set only on a result of 0, so after a failure it keeps its earlier
            // value.
            if (result == 0)
            {
                using (FileStream stream = new FileStream(screenPic.BinFullPath, FileMode.Open))
                {
                    screenPic.TotalLength = stream.Length;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes to the BinFullPath the caller has already set; the log line reads jpgsDirPath[0]
        /// outside the try, so an empty array throws to the caller.
        /// </summary>
        public static int JpgsDirToBin(nint[] jpgsDirPath, ScreenPicModel screenPic)
        {
            int result = -1;
            callbackCvProcess = new LvImage2bin.CONVERT_PROCESS_CALLBACK(CallBackConvertProcess);
            FLog.d("JpgsDirToBin defaultJpg[i]:" + jpgsDirPath[0].ToString());
            try
            {
                result = LvImage2binHelper.Images2BinDll(jpgsDirPath, screenPic.BinFullPath, callbackCvProcess);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
            return result;
        }

        public static void CallBackConvertProcess(int progress, nint arg)
        {
        }

        public static bool IsGif(string imagePath)
        {
            // Only the extension decides, after lowercasing, so a.GIF counts while a GIF saved
            // under another extension does not.
            var ext = Path.GetExtension(imagePath).ToLower();
            return ext == ".gif";
        }

        /// <summary>
        /// Centres the image on a black width×height canvas and writes it to a temp file named by
        /// local time to the second plus the original extension, returning that path.
        /// </summary>
        public static string MergeBgLayer(string openFilePath, int width, int height, int MaxGifFrameNum = MAX_GIF_FRAME)
        {
            var outPath = FileUtils.GetAppTmpDirectory() + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(openFilePath);
            if (IsGif(openFilePath))
            {
                var frameDir = FileUtils.GetAppTmpDirectory() + Path.GetFileNameWithoutExtension(openFilePath);
                string[] frameFiles = Directory.GetFiles(frameDir);
                // Sorts by the number in each name so 10.png follows 9.png, which plain string
                // order would not; a non-numeric name makes int.Parse throw.
                Array.Sort(frameFiles, (x, y) =>
                {
                    int xIndex = int.Parse(Path.GetFileNameWithoutExtension(x));
                    int yIndex = int.Parse(Path.GetFileNameWithoutExtension(y));
                    return yIndex > xIndex ? -1 : 1;
                });
                using (MagickImageCollection collection = new MagickImageCollection())
                {
                    for (int i = 0; i < frameFiles.Length; i++)
                    {
                        // Frames beyond the limit are dropped: a 40-frame GIF with the default of
                        // 17 keeps frames 0 to 16.
                        if (i == MaxGifFrameNum)
                        {
                            break;
                        }
                        var frame = MergeLayer(new MagickImage(frameFiles[i]), width, height);
                        // ImageMagick counts this delay in hundredths of a second, so every frame
                        // lasts 100 ms whatever the source delay was.
                        frame.AnimationDelay = 10;
                        collection.Add(frame);
                    }
                    collection.Write(outPath);
                }
            }
            else
            {
                var merged = MergeLayer(new MagickImage(openFilePath), width, height);
                merged.Write(outPath);
            }
            return outPath;
        }

        private static IMagickImage<byte> MergeLayer(IMagickImage<byte> second, int width, int height)
        {
            using (MagickImageCollection collection = new MagickImageCollection())
            {
                collection.Add(second);
                var settings = new MontageSettings
                {
                    Gravity = Gravity.Center,
                    Geometry = new MagickGeometry(0, 0, (uint)width, (uint)height),
                    BackgroundColor = new MagickColor((byte)0, (byte)0, (byte)0)
                };
                return collection.Montage(settings);
            }
        }
    }
}
