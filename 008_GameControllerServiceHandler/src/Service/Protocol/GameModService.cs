/*
 * Both methods serialize a GameModTriggerReport to JSON and post it to the app; they differ only
 * in the action code used.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.Service.Protocol
{
    /// <summary>
    /// Reports game-mod start/stop and the mod's UDP data state to the app.
    /// </summary>
    public class GameModService : BaseProtocolService
    {
        /// <summary>
        /// Builds a new report from the mod and its outcome; NofityUDP instead posts a report the
        /// caller has already filled in.
        /// </summary>
        public static void Notify(GameListTriggerModel modInfo, bool isModSuccess)
        {
            var report = new GameModTriggerReport();
            report.GameMod = modInfo;
            report.IsModSuccess = isModSuccess;
            PostMessage(FDGComPtoAction.GameModServiceNotify, JsonConvert.SerializeObject(report));
        }

        public static void NofityUDP(GameModTriggerReport report)
        {
            PostMessage(FDGComPtoAction.NotifyModUDPState, JsonConvert.SerializeObject(report));
        }
    }
}
