/*
 * Names three start/stop settings, off, instant and delayed, numbered zero to two.
 */
namespace Middleware.Base
{
    public enum SmartStartStopMode
    {
        OFF = 0,
        INSTANT = 1,
        DELAY = 2
    }
}
