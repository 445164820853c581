
/*
 * Central names for Prism regions and views used in registration and navigation. Most use nameof,
 * so the string equals the field name; literals can differ, as marked below. Being static readonly
 * rather than const, they cannot appear in attribute arguments or switch case labels.
 */
namespace TorsaRa.Common.Extensions
{
    public static class PrismManager
    {
        public static readonly string MainViewRegionName = "MainViewRegion";
        public static readonly string ScreenMainRegionName = "ScreenMainViewRegion";
        public static readonly string GamePadIndexView = nameof(GamePadIndexView);
        /// <summary>
        /// The string is "GamepadTestView" with a lowercase p, unlike the field name.
        /// </summary>
        public static readonly string GamePadTestView = "GamepadTestView";
        public static readonly string AutoTriggerView = nameof(AutoTriggerView);
        public static readonly string LocalIndexView = nameof(LocalIndexView);
        public static readonly string UnConnectView = nameof(UnConnectView);
        public static readonly string UnConnectView2 = nameof(UnConnectView2);
        public static readonly string UnConDetailView = nameof(UnConDetailView);
        public static readonly string UCView = nameof(UCView);
        public static readonly string BS1Config = nameof(BS1Config);
        public static readonly string BS1ConnectView = nameof(BS1ConnectView);
        /// <summary>
        /// Resolves to "ShopMall", without the View suffix.
        /// </summary>
        public static readonly string ShopMallView = "ShopMall";
        public static readonly string ScreenIndexView = nameof(ScreenIndexView);
        public static readonly string AnimationSettingView = nameof(AnimationSettingView);
        public static readonly string ConfigMainViewRegionName = "ConfigMainViewRegion";
        public static readonly string ConfigManagerRegionName = "ConfigManagerRegionName";
        public static readonly string ConfigKeyDetailRegionName = "ConfigKeyDetailRegionName";

        public static readonly string ManagerIndexView = nameof(ManagerIndexView);
        public static readonly string KeyView = nameof(KeyView);
        /// <summary>
        /// Resolves to "JoystickView", with a lowercase s.
        /// </summary>
        public static readonly string JoyStickView = "JoystickView";
        public static readonly string MotionView = nameof(MotionView);
        public static readonly string TriggerView = nameof(TriggerView);
        public static readonly string BasicView = nameof(BasicView);

    }
}
