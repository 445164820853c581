/*
 * Builds the theme for the selected device from its colours and resource name. It reuses one
 * static ThemeModel, so every caller gets the same instance and each call overwrites it; it
 * returns null while no device is selected.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.UI;

namespace TorsaRa.Common.Utils
{
    public static class ThemeUtils
    {

        public static ThemeModel themeModel;
        public static ThemeModel GetThemeInfo()
        {
            if (UniqueData.SelFDGDeviceInfo == null)
            {
                return null;
            }
            var resName = UniqueData.SelFDGDeviceInfo?.ResName;
            if (themeModel == null)
            {
                themeModel = new ThemeModel();
            }
            themeModel.IsIP = (bool)UniqueData.SelFDGDeviceInfo?.IsIP;
            // A '#' is prepended to each colour value, so a null value yields just "#".
            themeModel.ThemeBgColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
            themeModel.ThemeFrColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
            themeModel.ThemeFrHoverColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;
            themeModel.ThemeHomeResource = "/Assets/Resources/product/" + resName + "/ip_home.png";
            themeModel.ThemeTestResource = "/Assets/Resources/product/" + resName + "/test_bg.png";
            return themeModel;
        }

    }
}
