/*
 * Holds public static default values for the gamepad's LED and trigger settings: a single LED
 * mode, brightness and three-byte color, nine-entry per-slot versions of each, and two trigger
 * tables. The fields are shared and mutable, so writing into one of these arrays changes the
 * default that every later reader sees.
 */
namespace TorsaRa.Common.Config.GamePadConfig
{
    public class DefaultConfig
    {
        public static byte defaultLedModeConfig = 0;

        public static byte defaultLedLightConfig = 150;

        public static byte[] defaultLedRgbConfig = new byte[] { 0, 116, 255 };

        public static byte[] defaultLedModeConfigS = new byte[] { 4, 0, 1, 3, 4, 0, 1, 3, 4 };

        public static byte[] defaultLedLightConfigS = new byte[] { 40, 50, 60, 30, 40, 50, 60, 30, 40 };

        /// <summary>
        /// Nine rows, as many as the nine-entry arrays above, of six bytes each, which is twice the
        /// length of defaultLedRgbConfig.
        /// </summary>
        public static byte[,] defaultLedRgbConfigS = new byte[,]
        {
            { 0, 116, 255, 0, 0, 0 },
            { 0, 116, 255, 0, 0, 0 },
            { 0, 170, 255, 212, 0, 255 },
            { 0, 116, 255, 0, 0, 0 },
            { 0, 116, 255, 0, 0, 0 },
            { 0, 116, 255, 0, 0, 0 },
            { 0, 170, 255, 212, 0, 255 },
            { 0, 116, 255, 0, 0, 0 },
            { 0, 116, 255, 0, 0, 0 }
        };

        /// <summary>
        /// Nine rows of two bytes; triggerModeParams below has four rows of five bytes.
        /// </summary>
        public static byte[,] triggerConfigMode = new byte[,]
        {
            { 0, 0 },
            { 1, 1 },
            { 0, 3 },
            { 1, 2 },
            { 0, 0 },
            { 1, 1 },
            { 0, 3 },
            { 1, 2 },
            { 0, 0 }
        };

        public static byte[,] triggerModeParams = new byte[,]
        {
            { 0, 0, 0, 0, 0 },
            { 0, 30, 0, 0, 0 },
            { 0, 80, 255, 10, 1 },
            { 50, 30, 255, 0, 1 }
        };
    }
}
