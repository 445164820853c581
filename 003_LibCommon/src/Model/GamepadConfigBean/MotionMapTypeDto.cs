namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// 陀螺仪映射类型的映射 类型
    /// </summary>
    public class MotionMapTypeDto
    {
        /// <summary>
        /// 第几种
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 摇杆，鼠标
        /// </summary>
        public string TypeName { get; set; }
    }
}
