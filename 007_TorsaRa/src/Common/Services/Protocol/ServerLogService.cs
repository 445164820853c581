/*
 * Switches service logging and a check feature on or off, each by posting a report that carries
 * the flag and the current UniqueData.ReportId.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    class ServerLogService : BaseProtocolService
    {
        /// <summary>
        /// 服务日志开关
        /// </summary>
        /// <param name="isOpen"></param>
        public static void SetLog(bool isOpen)
        {
            ServiceLogReport report = new ServiceLogReport();
            report.ReportId = DataManager.UniqueData.ReportId;
            report.isOpen = isOpen;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.SET_SERVICE_LOG, msg);
        }

        /// <summary>
        /// 设置门槛检测开关
        /// </summary>
        /// <param name="isOpen"></param>
        public static void SetCheckStatus(bool isOpen = true)
        {
            // isOpen defaults to true, so calling SetCheckStatus() with no argument sends an "on"
            // flag.
            ServiceCheckReport report = new ServiceCheckReport();
            report.ReportId = DataManager.UniqueData.ReportId;
            report.isOpen = isOpen;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage(FDGComPtoAction.SET_SERVICE_LOG, msg);
        }
    }
}
