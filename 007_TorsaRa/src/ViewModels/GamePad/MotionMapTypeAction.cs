/*
 * Maps each of four motion map types to the localized label string shown for it.
 */
using LibCommon.Model;
using System;
using System.Collections.Generic;
using LibCommon.Model.GamepadConfigBean;

namespace TorsaRa.ViewModels.GamePad
{
    public static class MotionMapTypeAction
    {
        /// <summary>
        /// The indexer throws KeyNotFoundException for a type with no entry, so use TryGetValue
        /// when the type may be missing.
        /// </summary>
        public static Dictionary<MapTypeEnum, string> Action = new Dictionary<MapTypeEnum, string>
        {
            {MapTypeEnum.type_close,Assets.Localization.Language.StrResources.Close },
            {MapTypeEnum.type_left_stick,Assets.Localization.Language.StrResources.Joystick_Leftjoystick },
            { MapTypeEnum.type_right_stick, Assets.Localization.Language.StrResources.Joystick_Rightjoystick},
            { MapTypeEnum.type_mouse, Assets.Localization.Language.StrResources.Joystick_Mouse}
        };
    }
}
