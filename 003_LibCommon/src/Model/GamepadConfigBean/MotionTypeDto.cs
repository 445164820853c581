namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// 陀螺仪映射类型的映射 类型
    /// </summary>
    public class MotionTypeDto
    {
        /// <summary>
        /// 第几种
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 赋值，绝对，最大值B，翻转
        /// </summary>
        public string TypeName { get; set; }
    }
}
