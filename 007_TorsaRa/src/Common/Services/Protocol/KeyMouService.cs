/*
 * Switches the keyboard-and-mouse service on or off by posting a KeyMouServiceReport with the flag
 * under SMART_VIRTUAL. No ReportId is assigned, so it keeps the model's default.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    class KeyMouService : BaseProtocolService
    {
        /// <summary>
        /// 键鼠服务开关
        /// </summary>
        /// <param name="isOpen"></param>
        public static void SwitchStatus(bool isOpen)
        {
            KeyMouServiceReport report = new KeyMouServiceReport();
            report.isOpen = isOpen;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(LibCommon.Model.FDGComPtoAction.SMART_VIRTUAL, msg);
        }
    }
}
