namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// Parameters bound to an auto mode. Its members keep defaults (0 and null) unless they are
    /// set.
    /// </summary>
    public class Vibrationbind
    {
        /// <summary>
        /// 自动模式的类型
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 自动模式的最小过滤
        /// </summary>
        public int minFilter { get; set; }
        /// <summary>
        /// 自动模式的比例
        /// </summary>
        public int scale { get; set; }
        /// <summary>
        /// 自动模式的参数列表
        /// </summary>
        public int[] triggerParams { get; set; }
    }
}
