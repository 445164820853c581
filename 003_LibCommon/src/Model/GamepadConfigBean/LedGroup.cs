/*
 * Ten LedUnit slots, null until assigned; a replaced array may have any length.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class LedGroup
    {
        private LedUnit[] units = new LedUnit[10];

        public LedUnit[] Units
        {
            get { return units; }
            set { units = value; }
        }
    }
}
