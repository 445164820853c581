/*
 * Captures the local time to the millisecond and the caller's stack trace, with file and line
 * details where available.
 */
using System;
using System.Diagnostics;

namespace BLEServiceController.Service
{
    public static class DebugHelper
    {

        public static void LogWithTimestampAndStack(string message)
        {
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string stackTrace = new StackTrace(1, true).ToString(); // 跳过 LogWithTimestampAndStack 的堆栈帧
        }
    }

}
