/*
 * Turns LED-mode and joystick-curve enum values into the localized strings shown in the UI. It
 * uses two static lookup tables that are filled from StrResources when the class is first used.
 */
using TorsaRa.Assets.Localization.Language;
using LibCommon.Model.GamepadConfigBean;
using System.Collections.Generic;

namespace TorsaRa.Common.Model.IndexModel
{ 
    public static class GamepadResConverter
    {
        /// <summary>
        /// 将LED模式转换成界面显示的字符串
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ConvertLEDModeToString(LEDModeEnum type)
        {
            // A value missing from the table, such as an unlisted member or an out-of-range cast,
            // returns the literal "Unknow" rather than throwing.
            if (LEDModeDic.ContainsKey(type))
            {
                return LEDModeDic[type];
            }
            else return "Unknow";
        }

        public static string ConvertCurveToString(JoystickCurveTypeEnum curve)
        {
            if (CurveToStringMap.ContainsKey(curve))
            {
                return CurveToStringMap[curve];
            }
            else return "Unknow";
        }

        /// <summary>
        /// The strings are read once, when the tables are built, so the tables keep whatever
        /// StrResources returned at that moment. Any curve type not listed here gets the "Unknow"
        /// fallback.
        /// </summary>
        private static readonly Dictionary<JoystickCurveTypeEnum, string> CurveToStringMap = new Dictionary<JoystickCurveTypeEnum, string>
        {
            {JoystickCurveTypeEnum.Default, StrResources.Joystick_Default },
            {JoystickCurveTypeEnum.Immediate, StrResources.Joystick_Immediate },
            {JoystickCurveTypeEnum.Delayed, StrResources.Joystick_Delay },
            {JoystickCurveTypeEnum.Custom, StrResources.Joystick_Customizable },
            {JoystickCurveTypeEnum.Classic, StrResources.Joystick_Classic },
        };

       

        /// <summary>
        /// LEDModeEnum.Close maps to the shared Close string rather than to a Basic_ entry like the
        /// other modes.
        /// </summary>
        private static readonly Dictionary<LEDModeEnum, string> LEDModeDic = new Dictionary<LEDModeEnum, string>
        {
            {LEDModeEnum.Flowinglight,StrResources.Basic_Flowinglight },
            {LEDModeEnum.Breathing,StrResources.Basic_Breathing },
            {LEDModeEnum.Feedback,StrResources.Basic_Feedback },
            {LEDModeEnum.Gradient,StrResources.Basic_Gradient },
            {LEDModeEnum.Steadylight,StrResources.Basic_Steadylight },
            {LEDModeEnum.Close,StrResources.Close },

        };
    }
}
