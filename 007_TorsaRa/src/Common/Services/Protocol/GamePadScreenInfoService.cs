/*
 * Reads the screen settings cached in UniqueData.FDGDeviceDic for the current device, and posts
 * requests to fetch or update those settings on the gamepad. Both request methods wrap their data
 * in a ScreenInfoReport tagged with UniqueData.ReportId.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    class GamePadScreenInfoService : BaseProtocolService
    {
        /// <summary>
        /// 获取缓存中保存的屏幕设置信息
        /// </summary>
        public static FDGDeviceScreenInfo GetScreenInfo()
        {
            // Returns null when the current ReportId has no entry, so callers must check before
            // using the result.
            if (UniqueData.FDGDeviceDic.ContainsKey(UniqueData.ReportId))
            {
                return UniqueData.FDGDeviceDic[UniqueData.ReportId].ScreenInfo;
            }
            return null; 
        }

        /// <summary>
        /// 获取手柄屏幕配置
        /// </summary>
        public static void GetScreenInfoSendEventMsg()
        {
            FLog.d("GetScreenInfoSendEventMsg");
            ScreenInfoReport report = new ScreenInfoReport();
            report.ReportId = UniqueData.ReportId;
            report.ScreenInfo = null;//仅用来配合底层的解析配置
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.GET_GAMEPAD_SCREEN_INFO, msg);
        }

        /// <summary>
        /// 应用屏幕设置
        /// </summary>
        public static void ApplyScreenSettingSendEventMsg(FDGDeviceScreenInfo screenInfo)
        {
            FLog.d("ApplyScreenSettingSendEventMsg");
            ScreenInfoReport report = new ScreenInfoReport();
            report.ReportId = UniqueData.ReportId;
            // The caller's settings go out unchanged; nothing here validates them.
            report.ScreenInfo = screenInfo;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.UPDATE_GAMEPAD_SCREEN_INFO, msg);
        }
    }
}
