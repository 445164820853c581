/*
 * Newer LED configuration: a two-byte version, seven single-byte settings, an eleven-byte reserve
 * block and sixteen LedGroup slots of ten LedUnit colours each. Every setter except Version raises
 * change notification through the inherited OnPropertyChanged.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class NewLedConfigBean : BaseDto
    {
        /// <summary>
        /// The arrays start at fixed sizes, but the setters accept arrays of any length, so code
        /// relying on 2, 11 or 16 entries must check after a replacement.
        /// </summary>
        private byte[] version = new byte[2];

        public byte[] Version
        {
            get { return version; }
            set { version = value; }
        }

        private byte type;

        public byte Type
        {
            get { return type; }
            set { type = value; OnPropertyChanged("Type"); }
        }

        private byte loop_start;

        public byte Loop_start
        {
            get { return loop_start; }
            set { loop_start = value; OnPropertyChanged("Loop_start"); }
        }

        private byte loop_end;

        public byte Loop_end
        {
            get { return loop_end; }
            set { loop_end = value; OnPropertyChanged("Loop_end"); }
        }

        private byte loop_time;

        public byte Loop_time
        {
            get { return loop_time; }
            set { loop_time = value; OnPropertyChanged("Loop_time"); }
        }

        private byte light_scale;

        public byte Light_scale
        {
            get { return light_scale; }
            set { light_scale = value; OnPropertyChanged("Light_scale"); }
        }

        private byte rgb_num;

        public byte Rgb_num
        {
            get { return rgb_num; }
            set { rgb_num = value; OnPropertyChanged("Rgb_num"); }
        }

        private byte ledMode;

        public byte LedMode
        {
            get { return ledMode; }
            set { ledMode = value; OnPropertyChanged("LedMode"); }
        }

        private byte[] reserve = new byte[11];

        public byte[] Reserve
        {
            get { return reserve; }
            set { reserve = value; OnPropertyChanged("Reserve"); }
        }

        /// <summary>
        /// The sixteen slots start null, so each LedGroup must be created before its Units are
        /// used; when all are filled, they hold 16 × 10 = 160 colour units.
        /// </summary>
        private LedGroup[] ledGroups = new LedGroup[16];

        public LedGroup[] LedGroups
        {
            get { return ledGroups; }
            set { ledGroups = value; OnPropertyChanged("LedGroups"); }
        }
    }
}
