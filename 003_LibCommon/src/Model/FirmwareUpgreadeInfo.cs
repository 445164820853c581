namespace LibCommon.Model
{
    /// <summary>
    ///     固件升级类
    /// </summary>
    public class FirmwareUpgreadeInfo
    {
        /// <summary>
        ///     升级文件类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        ///     升级文件名称
        /// </summary>
        public string Name { get; set; }
    }
}
