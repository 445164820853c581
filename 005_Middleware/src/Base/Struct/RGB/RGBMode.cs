/*
 * Enumerates lighting settings: three speed levels, two separate mode numberings, and
 * intelligent-lighting levels from zero to five. BS2RGBMode keys RGBConfig's per-mode table and
 * one of its SetColor overloads, while RGBMode drives the other. The two mode enums number
 * similarly named modes differently, for example STOP is 0 in BS2RGBMode but 5 in RGBMode, and
 * PURE is 4 against 0, so a value must not be cast from one enum to the other.
 */
namespace Middleware.Base.Struct.RGB
{
    public enum RGBSpeedMode
    {
        FAST = 0,
        High = FAST,
        MIDDIUM = 1,
        Medium = MIDDIUM,
        SLOW = 2,
        Low = SLOW
    }

    public enum BS2RGBMode
    {
        STOP = 0,
        Off = STOP,
        Streamer = 1,
        BreathStreamer = Streamer,
        Rotate = 2,
        ColorReverse = Rotate,
        BREATHE = 3,
        Breath = BREATHE,
        PURE = 4,
        Smart = PURE,
        Multicolor = 5,
        AccumulateColor = Multicolor,
        INTELLIGENT = 6,
        Auto = INTELLIGENT,
        Intelligent = INTELLIGENT,

    }

    public enum RGBMode
    {
        PURE = 0,
        Static = PURE,
        Default = PURE,
        BREATHE = 1,
        Breath = BREATHE,
        TWINKLING = 2,
        Spray = TWINKLING,
        FADE = 3,
        Flowing = FADE,
        INTELLIGENT = 4,
        Intelligent = INTELLIGENT,
        Smart = INTELLIGENT,
        Auto = INTELLIGENT,
        STOP = 5,
        Off = STOP
    }

    public enum RGBIntelligentMode
    {
        SHUTDOWN = 0, //关机
        Normal = SHUTDOWN,
        MODE1 = 1,    //MODE1
        MiddleIntelligent = MODE1,
        MODE2 = 2,    //MODE2
        UpIntelligent = MODE2,
        MODE3 = 3,    //MODE3
        UpUpIntelligent = MODE3,
        MODE4 = 4,    //MODE4
        FullBlown = MODE4,
        OVERCLOCKING = 5, //超频
        breath = OVERCLOCKING
    }
}
