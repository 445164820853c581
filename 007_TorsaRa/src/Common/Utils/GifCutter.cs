using System;
using System.Windows;
using ImageMagick;

namespace TorsaRa.Common.Utils
{
    public class GifCutter
    {
        /// <summary>
        /// Writes the first maxFrameNum frames of a GIF, each cut to sourceRect (picture pixels)
        /// and scaled by enlargementFactor, keeping the frames' delays.
        /// </summary>
        public static void CutAndEnlargeGif(string inPath, string outPath, Int32Rect sourceRect, double enlargementFactor, int maxFrameNum)
        {
            using (MagickImageCollection frames = new MagickImageCollection(inPath))
            {
                // Frames that store only what changed are made whole before cutting.
                frames.Coalesce();
                while (frames.Count > maxFrameNum)
                {
                    frames.RemoveAt(frames.Count - 1);
                }
                foreach (IMagickImage<byte> frame in frames)
                {
                    frame.Crop(new MagickGeometry(sourceRect.X, sourceRect.Y, (uint)sourceRect.Width, (uint)sourceRect.Height));
                    frame.ResetPage();
                    frame.Resize(new Percentage(enlargementFactor * 100));
                }
                frames.Write(outPath);
            }
        }
    }
}
