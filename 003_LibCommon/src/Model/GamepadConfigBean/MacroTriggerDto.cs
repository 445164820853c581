namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// 宏 触发方式 的类型 类
    /// </summary>
    public class MacroTriggerDto
    {
        /// <summary>
        /// 第几种
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// _Pressed, _PressAndRelease, _Press
        /// </summary>
        public string TypeName { get; set; }
    }
}
