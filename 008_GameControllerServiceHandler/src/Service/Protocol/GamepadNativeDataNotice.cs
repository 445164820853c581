/*
 * Forwards native and mapped gamepad operation bytes as events. The bytes are Base64-encoded so
 * the binary data fits the string ActionData field of the JSON message.
 */
using LibCommon.Model;

namespace GameController.ServiceHandler.Service.Protocol
{

    class GamepadNativeDataNotice : BaseProtocolService
    {
        public static void NativeOperateDataCB(byte[] data)
        {
            // For example, bytes {1,2,3} become "AQID", and an empty array gives an empty string.
            string NativeOperateDataStr = System.Convert.ToBase64String(data);
            PostMessage(FDGComPtoAction.ACTION_EVENT_GAMEPAD_UPDATE_NATIVE_DATA_NOTICE, NativeOperateDataStr);
        }

        public static void MappingOperateDataCB(byte[] data)
        {
            string MappingOperateDataStr = System.Convert.ToBase64String(data);
            PostMessage(FDGComPtoAction.ACTION_EVENT_GAMEPAD_MAPPING_DATA_NOTICE, MappingOperateDataStr);
        }
    }
}
