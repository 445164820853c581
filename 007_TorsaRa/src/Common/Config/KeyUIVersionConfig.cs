/*
 * Writes and reads the KeyUIVersion key in the GameConfig section of the LocalGameConfig INI file,
 * with SetKeyUIversion storing "1" when called without an argument.
 */
using TorsaRa.Common.Config.Local;

namespace TorsaRa.Common.Config
{
    public class KeyUIVersionConfig
    {
        public static void SetKeyUIversion(string version = "1")
        {
            LocalGameConfig.getInstance().WriteIni("GameConfig", "KeyUIVersion", version);
        }

        public static string GetKeyUIversion()
        {
            var version = LocalGameConfig.getInstance().ReadIni("GameConfig", "KeyUIVersion");
            return version;
        }
    }
}
