/*
 * Starts tool/BurnTool.exe from the application's base directory through
 * CommonUtils.StartWeltaRexProgress, passing ScreenBinFullPath and UsePage (default "0xffb1") as
 * set beforehand.
 */
using System;
using System.Threading.Tasks;
using LibCommon.Utils;

namespace TorsaRa.ViewModels
{
    class WeltarexTestFmUpgrade
    {
        public string ScreenBinFullPath;
        public string UsePage;
        public WeltarexTestFmUpgrade(string usePage = "0xffb1")
        {
            InitData();
            UsePage = usePage;
        }
        public void InitData()
        {
        }
        public void Start()
        {
            // With no path set, Start does nothing; otherwise the launch runs on a thread-pool
            // task, so Start returns at once and reports no result.
            if (ScreenBinFullPath == null)
            {
                return;
            }
            Task.Run(() =>
            {
                string espToolPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tool", "BurnTool.exe");
                LibCommon.Utils.CommonUtils.StartWeltaRexProgress(espToolPath, ScreenBinFullPath, UsePage);
            });
        }
        private void HandleEspExeOutput(string output)
        {
            FLog.d("weltarex output:"+output);
        }
    }
}
