using GameController.ServiceHandler;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace GameControllerService
{
    /// <summary>
    /// Runs the monitor from the program's own folder: as Windows service FDGMonitorService when
    /// the service manager starts it, otherwise in the console until Ctrl+C or SIGTERM.
    /// </summary>
    public class Program : ServiceBase
    {
        public Program()
        {
            ServiceName = "FDGMonitorService";
        }

        protected override void OnStart(string[] args)
        {
            GamepadMonitorCenter.OnStart();
        }

        protected override void OnStop()
        {
            GamepadMonitorCenter.OnStop();
        }

        public static void Main(string[] args)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (OperatingSystem.IsWindows() && !Environment.UserInteractive)
            {
                ServiceBase.Run(new Program());
                return;
            }

            using var stopped = new ManualResetEventSlim();
            using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stopped.Set(); });
            using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stopped.Set(); });
            GamepadMonitorCenter.OnStart();
            stopped.Wait();
            GamepadMonitorCenter.OnStop();
        }
    }
}
