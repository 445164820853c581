/*
 * Posts the results of applying screen pictures as controller events. ApplyScreenPicResult also
 * clears the IsWriting flag on both the DInput and XInput data managers. ApplyScreenPicCB posts
 * the same action without touching those flags.
 */
using GameController.ServiceHandler.DataManager;
using LibCommon.Model;

namespace GameController.ServiceHandler.Service.Protocol
{
    class GamepadScreenPicNotice : BaseProtocolService
    {
        public static void ApplyScreenPicResult(string ResultData)
        {
            // The flags are cleared before posting, so they end up false even if sending the event
            // fails.
            DInputDataManager.GetCurrentInstance().IsWriting = false;
            XInputDataManager.GetCurrentInstance().IsWriting = false;
            PostMessage(FDGComPtoAction.ACTION_EVENT_GAMEPAD_APPLY_SCREEN_PIC_RESULT, ResultData);
        }

        public static void ApplyScreenPicCB(string ResultData)
        {
            PostMessage(FDGComPtoAction.ACTION_EVENT_GAMEPAD_APPLY_SCREEN_PIC_RESULT, ResultData);
        }

        public static void ApplyScreenSinglePicSuccessCB(bool success)
        {
            // The bool is sent as the text "True" or "False".
            PostMessage(FDGComPtoAction.ACTION_EVENT_GAMEPAD_APPLY_SCREEN_SINGLE_PIC_SUCCESS, success.ToString());
        }
    }
}
