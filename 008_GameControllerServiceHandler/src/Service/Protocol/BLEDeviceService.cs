/*
 * Reports Bluetooth LE device connect and disconnect events by posting fixed status strings
 * through the shared event-message path inherited from BaseProtocolService.
 */
using LibCommon.Model;

namespace GameController.ServiceHandler.Service.Protocol
{
    public class BLEDeviceService : BaseProtocolService
    {
        public static void ConnectedCB()
        {
            PostMessage(FDGComPtoAction.ACTION_EVENT_BLE_DEVICE_CONNECT, "connected");
        }

        public static void UnConnectedCB()
        {
            PostMessage(FDGComPtoAction.ACTION_EVENT_BLE_DEVICE_DISCONNECT, "disconnected");
        }
    }
}
