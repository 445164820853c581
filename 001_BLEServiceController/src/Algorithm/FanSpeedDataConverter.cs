/*
 * Picks a fan speed from CPU or GPU lookup tables, which subclasses must fill before Convert is
 * called.
 */
using System;


namespace BLEServiceController.Algorithm
{
    public abstract class FanSpeedDataConverter: TemperatureDataConverter
    {
        public ushort Convert(double cpu_temp, double gpu_temp)
        {
            // Ties and NaN readings go to the GPU table, so 60 and 60 uses gpuRange.
            if (!(gpu_temp < cpu_temp))
            {
                return gpuRange.Find(gpu_temp);
            }

            return cpuRange.Find(cpu_temp);
        }


        protected FuzzyDict<ushort> cpuRange = new FuzzyDict<ushort>();
        protected FuzzyDict<ushort> gpuRange = new FuzzyDict<ushort>();

    }

}
