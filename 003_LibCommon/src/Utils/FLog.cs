using System;
using Util.LevelLogger;

namespace LibCommon.Utils
{
    /// <summary>
    /// The program's debug log, written through Util.LevelLogger (console and log file).
    /// setLog switches logging on or off; it is off until switched on.
    /// </summary>
    public static class FLog
    {
        private static readonly Logger Log = new Logger();

        public static void setLog(bool isOpen)
        {
            LevelController.Enable = isOpen;
        }

        public static void d(string msg)
        {
            Log.Info(msg);
        }

        public static void LogException(Exception e)
        {
            Log.Error(e?.ToString());
        }
    }
}
