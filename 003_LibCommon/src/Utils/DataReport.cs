using LibCommon.Model;
using Newtonsoft.Json;

namespace LibCommon.Utils
{
    /// <summary>
    /// Usage events (app start, device connect, cooler state, key counts). The maker's report
    /// server is not reachable from here, so each event is only written to the log (FLog);
    /// nothing is sent out.
    /// </summary>
    public static class DataReport
    {
        public static FDGDeviceInfo mFDGDeviceInfo;
        public static string mCurrentLanguage;
        private static readonly FDGCoolerInfo CoolerInfo = new FDGCoolerInfo();

        public static FDGCoolerInfo GetFDGCoolerInfo()
        {
            return CoolerInfo;
        }

        public static void LannomexPostEvent(string action)
        {
            FLog.d($"[DataReport] {action} lang:{mCurrentLanguage} device:{mFDGDeviceInfo?.ProductName} {mFDGDeviceInfo?.FirmwareVersion}");
        }

        public static void LannomexPostCoolerInfoEvent(string action)
        {
            CoolerInfo.Action = action;
            CoolerInfo.Lang = mCurrentLanguage;
            FLog.d("[DataReport] cooler " + JsonConvert.SerializeObject(CoolerInfo));
        }

        public static void PostKeyCount(string json)
        {
            FLog.d("[DataReport] key count " + json);
        }
    }
}
