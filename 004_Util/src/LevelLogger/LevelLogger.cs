/*
 * Filters log calls by per-type level limits and queues the lines that pass for a background
 * thread to flush. Info, Warn and Error tag each line with the source object's type name and a
 * timestamp, then add it to a locked list. Every 200 ms the thread prints the queued lines to the
 * console, appends them to one file per Logger and empties the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime;

namespace Util.LevelLogger
{
    public class LevelController {
        public static bool Enable { get; set; }
        protected Dictionary<Type, UInt16> levelLimit = new();
        /// <summary>
        /// Types with no limit pass at any level, and other types pass up to and including their
        /// limit: with limit 2, levels 0, 1 and 2 pass and 3 is rejected.
        /// </summary>
        public bool CheckLevel(Type t, UInt16 level = 0) {
            if (t == null) return false;
            if (!levelLimit.ContainsKey(t)) {
                return true;
            }
            return level <= levelLimit[t]; 
        }
        public bool CheckLevel(object o, UInt16 level = 0) {
            // The static Enable gate applies only to this overload, and it starts false, so
            // nothing is logged until it is set.
            if (o == null || !Enable) return false;
            return CheckLevel(o.GetType(), level);
        }
        public void SetLimit(Type t, UInt16 limit = 0) {
            levelLimit[t] = limit;
        }
        public void SetLimit(object o, UInt16 limit = 0) {
            SetLimit(o.GetType(), limit);
        }
    }

    public class Logger : LevelController
    {
        private List<string> msgStack = new();
        private StreamWriter? sw;
        private Thread t;
        public Logger() {
            try {
                // The loop never ends, and IsBackground lets the process exit without waiting for
                // it.
                t = new Thread(new ThreadStart(() => {
                    while (true) {
                        PrintAndRecordAll();
                        Thread.Sleep(200);
                    }
                }));
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception) { }
        }
        ~Logger() {
            t.Interrupt();
        }
        private void PrintAndRecordAll() {
            // Holding the list lock during the file write makes PushMsg callers wait until the
            // flush ends, and the list is cleared only after all its lines are written.
            lock (this.msgStack)
            {
                // The file is reopened in append mode on every pass, even when nothing is queued.
                using (var sw = new StreamWriter(LogFilePath, true))
                {
                    for (int i = 0; i < this.msgStack.Count; i++)
                    {
                        Console.WriteLine(this.msgStack[i]);
                        sw.WriteLine(this.msgStack[i]);
                    }
                }
                this.msgStack.Clear();
            }
        }
        private void PushMsg(string msg) {
            lock (this.msgStack)
            {
                this.msgStack.Add(msg);
            }
        }
        private string logFilePath = null;
        private string LogFilePath {
            get {
                if (string.IsNullOrEmpty(logFilePath))
                {
                    var dirpath = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(dirpath))
                    {
                        System.IO.Directory.CreateDirectory(dirpath);
                    }
                    // Computed once and cached, so every flush from one Logger goes to one file
                    // named after its first flush, to the second.
                    logFilePath = dirpath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
                }
                return logFilePath;
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string Now()
            => DateTime.Now.ToString("yyyy.MM.dd-HH:mm:ss.fff");
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static string Package(object o, UInt16 level, string prefix, string msg) {
            var type = o.GetType().Name;
            // Yields lines like "[WRN Logger] [timestamp] msg", and the level argument is not
            // written.
            return $"[{prefix} {type}] [{Now()}] {msg}";
        }
        #region ApiKit
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Info(string msg)
            => Info(this, 0, msg);
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Info(object o, string msg)
            => Info(o, 0, msg);
        public void Info(object o, ushort level, string msg) {
            if (CheckLevel(o, level)) {
                PushMsg(Package(o, level, "INF", msg));
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warn(string msg)
            => Warn(this, 0, msg);
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Warn(object o, string msg)
            => Warn(o, 0, msg);
        public void Warn(object o, ushort level, string msg) {
            if (CheckLevel(o, level)) {
                PushMsg(Package(o, level, "WRN", msg));
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(string msg)
            => Error(this, 0, msg);
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Error(object o, string msg)
            => Error(o, 0, msg);
        public void Error(object o, ushort level, string msg) {
            if (CheckLevel(o, level)) {
                PushMsg(Package(o, level, "ERR", msg));
            }
        }
        #endregion
    }
}
