/*
 * Turns the gamepad's counting feature on or off by posting a GamePadCountReport with the flag and
 * the current ReportId under GAMEPAD_COUNT.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    public class GamepadCountService : BaseProtocolService
    {
        /// <summary>
        /// 开关统计
        /// </summary>
        /// <param name="isOpen"></param>
        public static void SendCountCmd(bool isOpen)
        {
            GamePadCountReport report = new GamePadCountReport();
            report.isOpen = isOpen;
            report.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.GAMEPAD_COUNT, msg);
        }
    }
}
