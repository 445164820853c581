/*
 * Joystick section of a configuration: JoyMappingBean holds a left and a right JoyStickBean, each
 * combining a JoyStickCurve with a JoyStickConfig. The JoyMappingBean constructor gives both
 * sticks identical curve points; they differ only in the map type passed to JoyStickConfig, 0 for
 * the left and 1 for the right. Only some setters raise change notification, so bindings refresh
 * only for those.
 */
using System;
using System.Collections.Generic;

namespace LibCommon.Model.GamepadConfigBean
{
    public class JoyMappingBean : BaseDto
    {
        private JoyStickBean leftJoystic;
        private JoyStickBean rightJoystic;
        public JoyStickBean LeftJoystic
        {
            get { return leftJoystic; }
            set
            {
                leftJoystic = value;
                OnPropertyChanged("LeftJoystic");
            }
        }
        public JoyStickBean RightJoystic
        {
            get { return rightJoystic; }
            set
            {
                rightJoystic = value;
                OnPropertyChanged("RightJoystic");
            }
        }

        public JoyMappingBean()
        {
            // JoyStickBean's own constructor already made a curve and a config; both are replaced
            // here with explicit values.
            JoyStickBean js5 = new JoyStickBean();
            js5.Curve = new JoyStickCurve();
            js5.Curve.Zero = 0;
            js5.Curve.Point0_X = 0x40;
            js5.Curve.Point0_Y = 0x40;
            js5.Curve.Point1_X = 0x7F;
            js5.Curve.Point1_Y = 0x7F;
            js5.Config = new JoyStickConfig(0);
            LeftJoystic = js5;
            JoyStickBean js6 = new JoyStickBean();
            js6.Curve = new JoyStickCurve();
            js6.Curve.Zero = 0;
            js6.Curve.Point0_X = 0x40;
            js6.Curve.Point0_Y = 0x40;
            js6.Curve.Point1_X = 0x7F;
            js6.Curve.Point1_Y = 0x7F;
            js6.Config = new JoyStickConfig(1);
            RightJoystic = js6;
        }
    }

    public class JoyStickBean
    {
        public JoyStickBean()
        {
            Curve = new JoyStickCurve();
            Config = new JoyStickConfig(0);
        }

        /// <summary>
        /// Both start non-null from the constructor, but the setters accept null.
        /// </summary>
        public JoyStickCurve Curve { get; set; }

        public JoyStickConfig Config { get; set; }
    }

    public class JoyStickCurve : BaseDto
    {

        private int type;

        public int Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        private int zero;

        public int Zero
        {
            get { return zero; }
            set
            {
                zero = value;
                OnPropertyChanged("Zero");
            }
        }

        private int end;

        public int End
        {
            get { return end; }
            set
            {
                end = value;
                OnPropertyChanged("End");
            }
        }

        /// <summary>
        /// The point coordinates are plain auto-properties and raise no change notification, unlike
        /// Type, Zero and End.
        /// </summary>
        public int Point0_X { get; set; }

        public int Point0_Y { get; set; }

        public int Point1_X { get; set; }

        public int Point1_Y { get; set; }

        /// <summary>
        /// Starts as nine zero bytes; nothing checks the length of an array assigned later.
        /// </summary>
        public byte[] Points = new byte[9];
        public byte RoundType;//圆圈弄模式 默认1 ， 2则象限计算
        /// <summary>
        /// RoundType and Edge start at zero, since nothing here initializes them.
        /// </summary>
        public int Edge;
    }

    public class JoyStickConfig : BaseDto
    {
        /// <summary>
        /// This is the only constructor, so every config needs a map type; DirectNum, Sens, SensX,
        /// SensY and DeadZone start at 8, 1, 6, 6 and 10, while MapKeyboardList, OpenMethod,
        /// MapData and DirectAlg stay null.
        /// </summary>
        public JoyStickConfig(int mapType)
        {
            this.MapType = mapType;
            this.DirectNum = 8;
            this.Sens = 1;
            this.SensX = 6;
            this.SensY = 6;
            this.DeadZone = 10;
        }

        public object OpenMethod { get; set; }

        public int MapType { get; set; }

        public object MapData { get; set; }

        public double Sens { get; set; }
        public double SensX { get; set; }
        public double SensY { get; set; }

        /// <summary>
        /// 摇杆死区% 1% ~ 50%
        /// </summary>
        public int DeadZone { get; set; }

        /// <summary>
        /// 八方向映射 前左后右
        /// </summary>
        public object DirectAlg { get; set; }

        public List<string> MapKeyboardList { get; set; }

        public int DirectNum { get; set; }
    }
}
