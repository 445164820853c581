using System.Globalization;
using TorsaRa.Assets.Localization.Language;

namespace TorsaRa.Common.Utils
{
    public static class GamePadConfig
    {
        /// <summary>
        /// The localized product name under key ("GamePad_" + the pad's resource name, in any
        /// case), or fallback when the resources have none.
        /// </summary>
        public static string GetGamepadName(string key, string fallback)
        {
            foreach (var culture in new[] { CultureInfo.CurrentUICulture, CultureInfo.InvariantCulture })
            {
                var name = StrResources.ResourceManager.GetResourceSet(culture, true, true)?.GetString(key, true);
                if (!string.IsNullOrEmpty(name)) return name;
            }
            return fallback;
        }
    }
}
