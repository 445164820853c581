namespace TorsaRa.Common.Constant
{
    /// <summary>
    /// State of the config read and flash save shared by the config pages and the service replies.
    /// </summary>
    public static class FlashConfigStatus
    {
        /// <summary>
        /// False from a partial write until the service reports the flash save has ended.
        /// </summary>
        public static bool IsFlashSaveEnd = true;

        /// <summary>
        /// Set by the service's flash save reply; cleared before each write.
        /// </summary>
        public static bool IsFlashSaveSuccess = false;

        /// <summary>
        /// True while a config is being applied to the pad.
        /// </summary>
        public static bool IsOperating = false;

        /// <summary>
        /// Random id reports from the pad are handled only while this is true.
        /// </summary>
        public static bool IsRandomChangeNotifyByGP = true;

        /// <summary>
        /// True while a config is being read from the pad.
        /// </summary>
        public static bool IsReadingConfig = false;
    }
}
