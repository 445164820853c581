/*
 * Contract for turning CPU and GPU temperatures into one fan speed.
 */
using System;

namespace BLEServiceController.Algorithm
{
    public interface TemperatureDataConverter
    {
        public ushort Convert(double cpu_temp, double gpu_temp);
    }
}
