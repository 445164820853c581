/*
 * Enumerates fan control settings: the fan mode, a separate device mode numbering from zero to
 * five, the fan type, and whether manual control follows CPU or GPU. Most members are aliases that
 * share a value with an earlier name, so comparisons see only the number and aliases are
 * interchangeable.
 */
namespace Middleware.Base.Struct.FanSpeed
{
    public enum FanSpeedMode
    {
        INTELLIGENT = 0,
        Intelligent = INTELLIGENT,
        SMART = INTELLIGENT,
        INTELLIGENT_MODE = INTELLIGENT,
        AUTO_MODE = INTELLIGENT,
        MANUAL = 1,
        Manually = MANUAL,
        STOP = 2,
        Stop = STOP,
        FanSpeedIntegerMode = STOP,
        TEMP_CLOSE_INTELLIGENT = 3,
        FanSpeedForcedMode = TEMP_CLOSE_INTELLIGENT

    }

    public enum FanSpeedDeviceMode
    {
        MODE1 = 0,
        LevelZero = MODE1,
        MODE2 = 1,
        LevelOne = MODE2,
        MODE3 = 2,
        LevelTwo = MODE3,
        MODE4 = 3,
        LevelThree = MODE4,
        SMART = 4,
        LevelFour = SMART,
        Smart = SMART,
        Handle_SmartForcedMode = SMART,
        OPEN_INTELLIGENT_MODE = SMART,
        /// <summary>
        /// None, Unknown, Auto and the other aliases here share value 5 with SHUTDOWN, so a stored
        /// value cannot tell them apart.
        /// </summary>
        SHUTDOWN = 5,
        FixedFrequency = SHUTDOWN,
        None = SHUTDOWN,
        Unknown = SHUTDOWN,
        Auto = SHUTDOWN,
        INTELLIGENT_MODE = SHUTDOWN
    }

    public enum FanSpeedType
    {
        SmartType = 0,
        SMART = SmartType,
        Cylclone = SmartType,
        FixedType = 1,
        FIXED = FixedType,
        Precision = FixedType,
    }

    public enum ManualFanSpeedMode
    {
        CPU = 0,
        GPU = 1
    }


}
