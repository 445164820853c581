using Middleware.Base;
using TorsaRa.Common.Utils;
using Xunit;

namespace TorsaRa.Tests
{
    public class AppTests
    {
        // The cooler page's gear selectors: three rows of three points for a BS2, four for a BS2 Pro.
        [Fact]
        public void GearPointsAndDefaultLevelHaveSpeeds()
        {
            foreach (var (type, modes) in new[] { (TestBLEDeviceType.BS2, 3), (TestBLEDeviceType.BS2Pro, 4), (TestBLEDeviceType.BS2ProIP, 4) })
            {
                for (var mode = 0; mode < modes; mode++)
                {
                    for (var point = 0; point < 3; point++)
                        Assert.NotEqual(0, FanSpeedHelper.GetFanSpeedModeByIndex(type, mode, point).speed);
                    Assert.NotEqual(0, FanSpeedHelper.GetDefaultFanSpeed(type, mode));
                }
            }
        }
    }
}
