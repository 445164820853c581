namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// 开启方式的 类型
    /// </summary>
    public class MotionOpenTypeDto
    {
        /// <summary>
        /// 第几种
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 按键，切换，长按
        /// </summary>
        public string TypeName { get; set; }
    }
}
