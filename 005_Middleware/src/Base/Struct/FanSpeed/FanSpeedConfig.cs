/*
 * Groups a fan speed mode, a CPU-or-GPU choice for manual mode, and a manual curve of double keys
 * to double values that starts empty.
 */
using System.Collections.Generic;

namespace Middleware.Base.Struct.FanSpeed
{
    public class FanSpeedConfig
    {
        public FanSpeedMode FanSpeedMode { get; set; }
        public ManualFanSpeedMode ManualFanSpeedMode { get; set; }

        public Dictionary<double, double> ManualFanSpeedSpecifyCurve { get; set; }

        public FanSpeedConfig()
        {
            this.ManualFanSpeedSpecifyCurve = new Dictionary<double, double>();
        }
    }
}
