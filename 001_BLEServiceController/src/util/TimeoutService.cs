/*
 * Provides a lazily created shared logger and a one-shot timer wrapper that logs a timeout warning
 * when its interval elapses.
 */
using System;
using System.Timers;
using Util.LevelLogger;
namespace BLEServiceController.util
{
    class StaticLog
    {
        static internal Logger? log = null;
        static internal Logger Log
        {
            get
            {
                // The first read creates a default Logger unless the setter has already assigned
                // one.
                log ??= new Logger();
                return log;
            }
            set
            {
                log = value;
            }
        }
    }
    /// <summary>
    /// 并没有使用 单单是维护超时时间的计数器而已
    /// </summary>
    public class TimeOutCounter
    {
        private System.Timers.Timer timer;
        public TimeOutCounter(int failureInterval)
        {
            timer = new System.Timers.Timer(failureInterval);
            // With AutoReset off, the timer fires once per Start and must be started again to
            // rearm.
            timer.AutoReset = false;
            // The warning handler is attached first; AddEvent adds further handlers that run on
            // the same Elapsed event.
            AddEvent(TimeUp);
        }
        public void Start()
        {
            try
            {
                // Exceptions from starting or stopping the timer are swallowed, so callers get no
                // failure signal.
                timer?.Start();
            }
            catch (Exception) { }
        }

        public void Stop()
        {
            try
            {
                timer?.Stop();
            }
            catch (Exception) { }
        }


        public void AddEvent(ElapsedEventHandler ev)
        {
            timer.Elapsed += ev;
        }

        private void TimeUp(object sender, ElapsedEventArgs e)
        {
            StaticLog.Log.Warn(this, 0, "timeout!");
        }
    }
}
