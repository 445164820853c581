/*
 * Holds one gamepad input state: two button bytes, a special byte, both trigger values and four
 * stick axes, each a byte from 0 to 255, plus a motion byte array. No member checks or converts
 * its value.
 */
namespace LibCommon.Model.Ps5
{
    public class UsbPS5Data
    {
        private byte button1;
        /// <summary>
        /// 当前按键数据
        /// </summary>
        public byte Button1 { get => button1; set => button1 = value; }

        private byte button2;

        public byte Button2 { get => button2; set => button2 = value; }

        private byte special;

        public byte Special { get => special; set => special = value; }

        private byte leftTrigger;
        /// <summary>
        /// 左扳机
        /// </summary>
        public byte LeftTrigger { get => leftTrigger; set => leftTrigger = value; }

        private byte rightTrigger;
        /// <summary>
        /// 右扳机
        /// </summary>
        public byte RightTrigger { get => rightTrigger; set => rightTrigger = value; }

        /// <summary>
        /// 左杆X轴数据
        /// </summary>
        private byte thumbLX;

        public byte ThumbLX { get => thumbLX; set => thumbLX = value; }
        private byte thumbLY;

        public byte ThumbLY { get => thumbLY; set => thumbLY = value; }
        private byte thumbRX;

        public byte ThumbRX { get => thumbRX; set => thumbRX = value; }

        /// <summary>
        /// 右杆Y轴数据
        /// </summary>
        private byte thumbRY;

        public byte ThumbRY { get => thumbRY; set => thumbRY = value; }
        /// <summary>
        /// The array is stored by reference and is null until assigned. Its length is not checked,
        /// so readers must check it before indexing.
        /// </summary>
        private byte[] motion;

        public byte[] Motion { get => motion; set => motion = value; }
    }
}
