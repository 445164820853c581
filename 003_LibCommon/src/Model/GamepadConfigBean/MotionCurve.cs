/*
 * Stores a motion response curve. The two control points are plain auto-properties, while the
 * setters for End and Zero store the value and then call the inherited OnPropertyChanged with the
 * property name.
 */
using LibCommon.Common.Constant;
namespace LibCommon.Model.GamepadConfigBean
{
    public class MotionCurve : BaseDto
    {

        /// <summary>
        /// p0横坐标=staticOrDynamicData[33],p0纵坐标=staticOrDynamicData[34],p1横坐标=staticOrDynamicData[35],p1纵坐标=staticOrDynamicData[36],type=staticOrDynamicData[39], Zero=staticOrDynamicData[40]
        /// </summary>
        public int Point0_X { get; set; }
        public int Point0_Y { get; set; }
        public int Point1_X { get; set; }
        public int Point1_Y { get; set; }
        private int type;
        private int zero;
        /// <summary>
        /// staticOrDynamicData[39]
        /// </summary>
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
        /// staticOrDynamicData[40]
        /// </summary>
        public int Zero
        {
            get { return zero; }
            set
            {
                zero = value;
                OnPropertyChanged("Zero");
            }
        }
        /// <summary>
        /// Backing field for End. It is declared after its property, and in C# the order of field
        /// declarations does not affect the property.
        /// </summary>
        private int end;

        /// <summary>
        /// The empty constructor leaves every point, End and Zero at 0.
        /// </summary>
        public MotionCurve()
        {

        }
    }
}
