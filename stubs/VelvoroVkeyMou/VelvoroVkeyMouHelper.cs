// Stand-in for the virtual keyboard/mouse driver helper (a Windows device driver, not rebuilt).
// It accepts the calls the service makes and only logs them; no key or mouse event reaches the
// system. Compiled into 008_GameControllerServiceHandler.
using LibCommon.Utils;

namespace GameController.ServiceHandler
{
    public class VelvoroVkeyMouHelper
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
            FLog.d("VelvoroVkeyMouHelper stand-in: no virtual keyboard/mouse driver here");
        }

        public static void SendKey(bool isMouse, string key, bool isDown)
        {
            FLog.d($"VelvoroVkeyMouHelper stand-in: {(isMouse ? "mouse" : "key")} {key} {(isDown ? "down" : "up")}");
        }
    }
}
