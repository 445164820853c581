/*
 * Vibration settings: MotorBean holds a main switch and a left and right MotorNewBean, both
 * created in its constructor, so neither starts null. MotorNewBean carries type, range and scale,
 * and only Scale raises change notification. MotorOld is a separate plain holder with a type and
 * three levels.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class MotorBean
    {

        /// <summary>
        /// MainSwitch is not set here, so vibration starts switched off (false).
        /// </summary>
        public MotorBean()
        {
            this.LeftMotor = new MotorNewBean();
            this.RightMotor = new MotorNewBean();
        }
        /// <summary>
        /// 震动总开关
        /// false 关闭
        /// true 打开
        /// </summary>
        public bool MainSwitch { get; set; }

        /// <summary>
        /// 左马达配置，单马达设备只用这个
        /// </summary>
        public MotorNewBean LeftMotor { get; set; }
        /// <summary>
        /// 右马达设置,单马达设备不用这个
        /// </summary>
        public MotorNewBean RightMotor { get; set; }
    }

    /// <summary>
    /// No setter here checks that Min stays at or below Max or that Type is one of the listed
    /// values.
    /// </summary>
    public class MotorNewBean : BaseDto
    {

        /// <summary>
        /// 震动类型,使用HostConst.MotorGearEnum中的类型
        /// 0：ON，1：MIN~MAX，2：AUTO
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 震动最小值
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        /// 震动最大值
        /// </summary>
        public int Max { get; set; }


        private int scale;
        /// <summary>
        /// 震动比例
        /// </summary>
        public int Scale
        {
            get { return scale; }
            set { scale = value; OnPropertyChanged("Scale"); }
        }
    }

    /// <summary>
    /// No defaults are set, so the type and all three levels start at 0.
    /// </summary>
    public class MotorOld
    {
        private int type;

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        private int rightLevel;

        /// <summary>
        /// 右马达强度
        /// </summary>
        public int RightLevel
        {
            get { return rightLevel; }
            set { rightLevel = value; }
        }

        private int leftLevel;

        /// <summary>
        /// 左马达强度
        /// </summary>
        public int LeftLevel
        {
            get { return leftLevel; }
            set { leftLevel = value; }
        }
        private int level;

        public int Level
        {
            get { return level; }
            set { level = value; }
        }
    }
}
