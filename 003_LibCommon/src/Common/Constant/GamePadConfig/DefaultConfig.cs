/*
 * Supplies default LED and trigger settings as public static byte values and tables, with no
 * methods. The LED mode, brightness and colour tables and the trigger-mode table each hold nine
 * entries in the same order. None is readonly, so a write to any element changes the defaults that
 * every later reader sees.
 */
using System;


namespace LibCommon.Common.Constant.GamePadConfig
{

    public class DefaultConfig
    {
		public static Byte defaultLedModeConfig = 0x00;
		public static Byte defaultLedLightConfig = 0x96;
		public static Byte[] defaultLedRgbConfig = new Byte[] { 0x00, 0x74, 0xFF };

        public static Byte[] defaultLedModeConfigS = new Byte[] { 0x04, 0x00, 0x01, 0x03, 0x04, 0x00, 0x01, 0x03, 0x04 };
        public static Byte[] defaultLedLightConfigS = new Byte[] { 0x28, 0x32, 0x3C, 0x1E, 0x28, 0x32, 0x3C, 0x1E, 0x28 };

        /// <summary>
        /// Nine rows of six bytes each; row i lines up with index i of the two nine-entry arrays
        /// above it.
        /// </summary>
        public static Byte[,] defaultLedRgbConfigS = new Byte[,]
        {
            { 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
	        { 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
			{ 0x00, 0xAA, 0xFF, 0xD4, 0x00, 0xFF },
			{ 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
	        { 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
	        { 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
			{ 0x00, 0xAA, 0xFF, 0xD4, 0x00, 0xFF },
			{ 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
	        { 0x00, 0x74, 0xFF, 0x00, 0x00, 0x00 },
        };

        public static Byte[,] triggerConfigMode = new Byte[,]
        {
            { 0x00, 0x00 },
            { 0x01, 0x01 },
            { 0x00, 0x03 },
            { 0x01, 0x02 },
            { 0x00, 0x00 },
            { 0x01, 0x01 },
            { 0x00, 0x03 },
            { 0x01, 0x02 },
            { 0x00, 0x00 },
        };

        /// <summary>
        /// Only four rows of five bytes, unlike the nine-row tables above.
        /// </summary>
        public static Byte[,] triggerModeParams = new Byte[,]
        {
            { 0x00, 0x00, 0x00, 0x00, 0x00 },
            { 0x00, 0x1E, 0x00, 0x00, 0x00 },
            { 0x00, 0x50, 0xFF, 0x0A, 0x01 },
            { 0x32, 0x1E, 0xFF, 0x00, 0x01 },
        };

    }
}
