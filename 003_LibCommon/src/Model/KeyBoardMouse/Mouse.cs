/*
 * Plain holder for a mouse movement: X and Y offsets, a mode and a simulate type, each a
 * field-backed property with no checks. The offsets are signed ints, so negative movement is kept
 * as given. SimulateType is a ushort, so it holds 0 to 65535. VMouse has an identical shape, but
 * the two share no base type.
 */
namespace LibCommon.Model.KeyBoardMouse
{
    public class Mouse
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
        /// Mode is an unchecked int, so any value is accepted. The class defines no named modes.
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
