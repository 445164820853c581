namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// Auto mode settings for a trigger. It has no change notification.
    /// </summary>
    public class Autotrigger
    {
        /// <summary>
        /// 扳机自动模式的模式
        /// </summary>
        public int Mode { get; set; }
        /// <summary>
        /// 模式的绑定器
        /// </summary>
        public Vibrationbind VibrationBind { get; set; }
        /// <summary>
        /// 混合震动的区分
        /// </summary>
        public int MixedBorder { get; set; }
        /// <summary>
        /// When TriggerMappingBean builds it, this holds five entries. Otherwise it is null.
        /// </summary>
        public int[] MixedParams { get; set; }
    }
}
