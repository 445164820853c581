/*
 * Starts and stops listening for the gamepad's raw data and its mapping data. Raw-data requests
 * send only a fixed text, while mapping-data requests send an OperateDataStatusReport with the
 * current ReportId and an isListen flag that matches the action. Start and stop use separate
 * actions, so stopping needs its matching stop method.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Protocol
{
    class GamepadNativeDataService : BaseProtocolService
    {
        /// <summary>
        /// 开始监听手柄原始数据
        /// </summary>
        public static void StartListen()
        {
            PostMessage(LibCommon.Model.FDGComPtoAction.START_LISTEN_GAMEPAD_DATA, "start listen native data");
        }

        /// <summary>
        /// 手柄原始数据停止监听
        /// </summary>
        public static void StopListen()
        {
            PostMessage(LibCommon.Model.FDGComPtoAction.STOP_LISTEN_GAMEPAD_DATA, "stop listen native data");
        }

        /// <summary>
        /// 开始监听手柄映射数据
        /// </summary>
        public static void StartMappingListen()
        {
            OperateDataStatusReport report = new();
            // The flag is true here and false in StopMappingListen, matching the action each one
            // sends.
            report.isListen = true;
            report.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage((LibCommon.Model.FDGComPtoAction.START_LISTEN_MAPPING_DATA), msg);
        }

        /// <summary>
        /// 手柄映射数据停止监听
        /// </summary>
        public static void StopMappingListen()
        {
            OperateDataStatusReport report = new();
            report.isListen = false;
            report.ReportId = DataManager.UniqueData.ReportId;
            string msg = JsonConvert.SerializeObject(report);
            PostMessage((LibCommon.Model.FDGComPtoAction.STOP_LISTEN_MAPPING_DATA), msg);
        }
    }
}
