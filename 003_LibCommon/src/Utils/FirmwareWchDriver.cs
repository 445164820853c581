using System;
using System.IO;

namespace LibCommon.Utils
{
    /// <summary>
    /// The WCH USB boot-loader driver that the ISP firmware windows need: checks for it and runs
    /// its setup program, which ships with the app in the driver folder.
    /// </summary>
    public static class FirmwareWchDriver
    {
        public static string DriverFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "CH375WDM.SYS");
        public static string SetupFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "driver", "CH372DRV.EXE");

        public static bool chekDriversisExits()
        {
            return File.Exists(DriverFile);
        }

        public static bool installDriver()
        {
            FLog.d("installDriver:" + SetupFile);
            return CommonUtils.StartProgress(SetupFile);
        }
    }
}
