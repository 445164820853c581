/*
 * Two-stage fan curve: a temperature is matched to a percentage by floor lookup, then that
 * percentage to a fan speed in a second table, and only existing entries can be changed.
 */
using static BLEServiceController.Algorithm.PercentageFanSpeedMap;

namespace BLEServiceController.Algorithm
{
    public interface PercentageFanSpeedMapSetter
    {
        public void SetMap(PercentageFanSpeedMap map);
    }

    public class PercentageFanSpeedMap: ChangeableMap
    {
        internal FuzzyDict<ushort> percentageCache = new FuzzyDict<ushort>();
        internal FuzzyDict<double> changeablePercentageMap = new FuzzyDict<double>();

        public bool SetValue(double key, double value)
        {
            // Both the key and the new percentage must already exist, so SetValue never adds
            // entries; SetValue(50, 70) fails unless 50 and 70 are both present.
            if(changeablePercentageMap.ContainsKey(key) && percentageCache.ContainsKey(value))
            {
                changeablePercentageMap[key] = value;
                return true;
            }

            return false;
        }

        public ushort GetFanSpeed(double temp)
        {
            return percentageCache.Find(
                changeablePercentageMap.Find(temp)
                );
        }

        public void Clear()
        {
            percentageCache.Clear();
            changeablePercentageMap.Clear();
        }

    }

    public interface ChangeableMap
    {
        bool SetValue(double key, double value);
    }

}
