namespace Middleware.Base.Struct.FanSpeed
{
    /// <summary>
    /// This enum and FanSpeedDeviceMode number their modes differently, so map between them
    /// explicitly.
    /// </summary>
    public enum FanSpeedMode
    {
        INTELLIGENT = 0,
        MANUAL = 1,
        STOP = 2,
        TEMP_CLOSE_INTELLIGENT = 3

    }

    public enum FanSpeedDeviceMode
    {
        MODE1 = 0,
        MODE2 = 1,
        MODE3 = 2,
        MODE4 = 3,
        SMART = 4,
        SHUTDOWN = 5
    }

    public enum FanSpeedType
    {
        SmartType = 0,
        FixedType = 1,
    }

    public enum ManualFanSpeedMode
    {
        CPU = 0,
        GPU = 1
    }


}
