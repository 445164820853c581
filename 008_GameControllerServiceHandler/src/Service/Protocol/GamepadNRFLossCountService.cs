/*
 * Passes the pad's NRF loss-count string on to the app unchanged, under the NRFLossCountCB action.
 */
using LibCommon.Model;

namespace GameController.ServiceHandler.Service.Protocol
{
    public class GamepadNRFLossCountService : BaseProtocolService
    {
        public static void NRFLossCountCB(string gamepadCountStr)
        {
            PostMessage(FDGComPtoAction.NRFLossCountCB, gamepadCountStr);
        }
    }
}
