namespace TorsaRa.Common.Constant
{
    /// <summary>
    /// Values shared by the config pages and the main window.
    /// </summary>
    public static class GlbConstant
    {
        /// <summary>
        /// One-shot wait in ms before the next apply, set after a partial config write and reset
        /// to 0 once waited.
        /// </summary>
        public static int ApplyDelayTime = 0;

        /// <summary>
        /// True while the key edit window is open; the main window then ignores its own keys.
        /// </summary>
        public static bool IsOpenKeyEditWindows = false;

        /// <summary>
        /// Macro action limit of the whole config; the pad pages set it to 128 for every model but
        /// the F3 series, which keeps these values.
        /// </summary>
        public static int MacMaxActionNum = 128;

        public static byte SingleMacMaxActionNum = 64;
    }
}
