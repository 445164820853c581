/*
 * One RGB colour; each channel is a byte, so values range from 0 to 255 and larger numbers cannot
 * be stored.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class LedUnit
    {

        private byte r;

        public byte R
        {
            get { return r; }
            set { r = value; }
        }

        private byte g;

        public byte G
        {
            get { return g; }
            set { g = value; }
        }

        private byte b;

        public byte B
        {
            get { return b; }
            set { b = value; }
        }
    }
}
