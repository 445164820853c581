/*
 * Holds one trigger's settings as nine int properties: mode and type, a bind flag, a maximum and a
 * minimum, a vibration filter, a minimum vibration time, a start position and a strength. Nothing
 * here checks that MinValue is at most MaxValue, or that any value fits in a byte, so callers have
 * to check ranges themselves.
 */
namespace LibCommon.Model
{
    public class TriggerF3Model
    {
        private int triggerMode;

        public int TriggerMode
        {
            get { return triggerMode; }
            set { triggerMode = value; }
        }

        private int triggerType;

        public int TriggerType
        {
            get { return triggerType; }
            set { triggerType = value; }
        }

        /// <summary>
        /// IsBind is an int rather than a bool, so values other than 0 and 1 are kept as given.
        /// </summary>
        private int isBind;

        public int IsBind
        {
            get { return isBind; }
            set { isBind = value; }
        }

        private int maxValue;

        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        private int minValue;

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        private int vibFilter;

        public int VibFilter
        {
            get { return vibFilter; }
            set { vibFilter = value; }
        }

        private int vibMinTime;

        public int VibMinTime
        {
            get { return vibMinTime; }
            set { vibMinTime = value; }
        }

        private int startPos;

        public int StartPos
        {
            get { return startPos; }
            set { startPos = value; }
        }

        private int vibStrength;

        public int VibStrength
        {
            get { return vibStrength; }
            set { vibStrength = value; }
        }
    }
}
