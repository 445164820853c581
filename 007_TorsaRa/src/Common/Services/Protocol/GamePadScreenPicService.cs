/*
 * Sends a picture for the gamepad screen, then starts a timeout check through TaskServices.
 */
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;
using LibCommon.Model;

namespace TorsaRa.Common.Services.Protocol
{
    class GamePadScreenPicService: BaseProtocolService
    {
        /// <summary>
        /// 应用图片到手柄屏幕
        /// </summary>
        /// <param name="screenPicInfo"></param>
        public static void ApplyPicSendEventMsg(ScreenPicModel screenPicInfo)
        {
            DataManager.ServiceStatus.IsApplyPicTimeOut = false;//应用屏幕中的图片超时
            ScreenPicReport report = new ScreenPicReport();
            report.ReportId = DataManager.UniqueData.ReportId;
            report.ScreenPic = screenPicInfo;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.APPLY_SCREEN_PIC, msg);
            // Started only after the timeout flag has been cleared and the message posted, so the
            // check begins from a reset state.
            TaskServices.StartPicTimeOutCheckTask();
        }
    }
}
