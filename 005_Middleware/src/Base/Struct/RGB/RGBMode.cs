namespace Middleware.Base.Struct.RGB
{
    /// <summary>
    /// Numeric values may be sent to the device as is, so do not renumber them.
    /// </summary>
    public enum RGBSpeedMode
    {
        FAST = 0,
        MIDDIUM = 1,
        SLOW = 2
    }

    /// <summary>
    /// The values differ from RGBMode; for example, PURE is 4 here but 0 in RGBMode, so the two
    /// enums cannot be cast into each other.
    /// </summary>
    public enum BS2RGBMode
    {
        STOP = 0,
        Streamer = 1,
        Rotate = 2,
        BREATHE = 3,
        PURE = 4,
        Multicolor = 5,
        INTELLIGENT = 6,

    }

    public enum RGBMode
    {
        PURE = 0,
        BREATHE = 1,
        TWINKLING = 2,
        FADE = 3,
        INTELLIGENT = 4,
        STOP = 5
    }

    public enum RGBIntelligentMode
    {
        SHUTDOWN = 0, //关机
        MODE1 = 1,    //MODE1
        MODE2 = 2,    //MODE2
        MODE3 = 3,    //MODE3
        MODE4 = 4,    //MODE4
        OVERCLOCKING = 5 //超频
    }
}
