/*
 * Has the same four members and types as Mouse but is a separate class, so a Mouse can't be passed
 * where a VMouse is expected. Converting between them means copying AxisX, AxisY, Mode and
 * SimulateType one by one. The offsets stay signed and SimulateType stays unsigned.
 */
namespace LibCommon.Model.KeyBoardMouse
{
    public class VMouse
    {
        /// <summary>
        /// X轴偏移量
        /// </summary>
        private int axisX;

        public int AxisX
        {
            get
            {
                return axisX;
            }
            set
            {
                axisX = value;
            }
        }

        /// <summary>
        /// Y轴偏移量
        /// </summary>
        private int axisY;

        public int AxisY
        {
            get
            {
                return axisY;
            }
            set
            {
                axisY = value;
            }
        }

        /// <summary>
        /// Like Mouse.Mode, this is an unchecked int, so 0 is the default until a value is
        /// assigned.
        /// </summary>
        private int mode;

        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        private ushort simulateType;

        public ushort SimulateType
        {
            get
            {
                return simulateType;
            }
            set
            {
                simulateType = value;
            }
        }
    }
}
