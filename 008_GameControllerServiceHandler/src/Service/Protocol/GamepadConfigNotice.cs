/*
 * Each method is a single PostMessage call, with the action code the app listens on for that
 * result and the argument serialized or turned to text.
 */
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.Service.Protocol
{
    /// <summary>
    /// Sends config read, write and flash results to the app. Results are "True"/"False" text,
    /// models are JSON.
    /// </summary>
    public class GamepadConfigNotice : BaseProtocolService
    {
        public static void ReadConfigCB(GamepadConfigReport config)
        {
            PostMessage(FDGComPtoAction.UpdateGamepadConfigInfo, JsonConvert.SerializeObject(config));
        }

        /// <summary>
        /// Takes the same report type as ReadConfigCB; only the action code differs,
        /// GetGamepadConfigIdCB instead of UpdateGamepadConfigInfo.
        /// </summary>
        public static void ReadConfigOnlyCFGIDCB(GamepadConfigReport config)
        {
            PostMessage(FDGComPtoAction.GetGamepadConfigIdCB, JsonConvert.SerializeObject(config));
        }

        public static void ApplyConfigResultCB(bool success)
        {
            PostMessage(FDGComPtoAction.ApplyGamepadConfigCB, success.ToString());
        }

        /// <summary>
        /// The flash config result and the LED config result go out under separate codes,
        /// ApplyTempConfigCB and ApplyTempLEDConfigCB, so the app can tell them apart.
        /// </summary>
        public static void ApplyFlashConfigResultCB(bool success)
        {
            PostMessage(FDGComPtoAction.ApplyTempConfigCB, success.ToString());
        }

        public static void ApplyFlashLEDConfigResultCB(bool success)
        {
            PostMessage(FDGComPtoAction.ApplyTempLEDConfigCB, success.ToString());
        }

        public static void SaveFlashConfigCB(GamepadConfigSaveReport saveFlashConfigReport)
        {
            PostMessage(FDGComPtoAction.SaveFlashConfigCB, JsonConvert.SerializeObject(saveFlashConfigReport));
        }

        /// <summary>
        /// Packs the two ids into a new GamepadRandomConfigReport before serializing, so callers
        /// need not build the report themselves.
        /// </summary>
        public static void ReadRandomIdCB(int configId, int randomId)
        {
            PostMessage(FDGComPtoAction.ReadConfigRandomCB, JsonConvert.SerializeObject(
                new GamepadRandomConfigReport { GamepadConfigId = configId, RandomId = randomId }));
        }

        public static void ReadAllConfigRandomIDCB(GamepadAllConfigRandomReport report)
        {
            PostMessage(FDGComPtoAction.ReadAllConfigRandomCB, JsonConvert.SerializeObject(report));
        }

        /// <summary>
        /// The flag is inverted: failFlag false posts "True" and failFlag true posts "False";
        /// configId is not included in what is sent.
        /// </summary>
        public static void SwitchConfigCB(bool failFlag, int configId)
        {
            PostMessage(FDGComPtoAction.SwichConfigIDCB, (!failFlag).ToString());
        }

        public static void GetGamepadMapConfigStatusCB(GamepadSetReport gamepadSetReport)
        {
            PostMessage(FDGComPtoAction.GetAllFuncSetConfigCB, JsonConvert.SerializeObject(gamepadSetReport));
        }
    }
}
