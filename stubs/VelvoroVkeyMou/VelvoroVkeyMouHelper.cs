// Stand-in for the virtual keyboard/mouse driver helper (a Windows device driver, not rebuilt).
// It keeps which keys and mouse buttons it holds down and logs the calls the service makes; no
// key or mouse event reaches the system. Compiled into 008_GameControllerServiceHandler.
using System.Collections.Generic;
using LibCommon.Utils;

namespace GameController.ServiceHandler
{
    public class VelvoroVkeyMouHelper
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The keys and mouse buttons held down now, by name.</summary>
        public static readonly HashSet<string> Held = new HashSet<string>();

        public static void Initialize()
        {
            IsInitialized = true;
            FLog.d("VelvoroVkeyMouHelper stand-in: no virtual keyboard/mouse driver here");
        }

        public static void SendKey(bool isMouse, string key, bool isDown)
        {
            lock (Held)
            {
                if (isDown) Held.Add(key); else Held.Remove(key);
            }
            FLog.d($"VelvoroVkeyMouHelper stand-in: {(isMouse ? "mouse" : "key")} {key} {(isDown ? "down" : "up")}");
        }
    }
}
