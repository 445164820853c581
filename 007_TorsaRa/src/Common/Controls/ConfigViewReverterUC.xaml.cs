/*
 * Resets one section of the selected gamepad configuration to its default once the user confirms.
 * The restore button opens a modal dialog whose callback runs ConfigRestore. That method picks the
 * local (xinput) or switch page by UniqueData.PageMode and fetches the default configuration for
 * the device firmware and the selected config id. It copies the section that matches the page's
 * selected tab into the page's config, App.SelGameConfig and UniqueData.GPConfig. It then rebuilds
 * the page's UI data and applies the changed configuration through that page's own path.
 */
using System.Windows.Controls;
using System.Windows;
using LibCommon.Common;
using LibCommon.Common.Delegate;
using LibCommon.Utils;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.GamePad;
using TorsaRa.Views;
using TorsaRa.Common.Services;

using MaterialDesignThemes.Wpf;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using GPConfigBean = LibCommon.Model.GamepadConfigBean;
using System.Security.Cryptography;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Views.Dialog.Windwos;
using TorsaRa.Common.Constant;


namespace TorsaRa.Common.Controls
{
    /// <summary>
    /// ConfigViewReverter.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigViewReverter : UserControl
    {
        public ConfigViewReverter()
        {
            InitializeComponent();
        }

  
        /// <summary>
        /// 当前通用配置复位
        /// </summary>
        private void ShowConfirmDialog()
        {
            WindowDialogCallback.isShow = true;
            var res = new WindowDialogCommon(2, StrResources.config_reset_single_dialog_title, StrResources.config_reset_single_dialog_content, StrResources.yes, StrResources.no,
                DialogCallBack);
            // Owned by the main window and shown modally, so this call returns only after the
            // dialog has closed.
            res.Owner = App.Current.MainWindow;
            res.ShowDialog();
        }
        /// <summary>
        /// 当前配置复位的提示框按键处理回调
        /// </summary>
        /// <param name="res"></param>
        public void DialogCallBack(int res)
        {
            // Only a result of 1 restores; any other value leaves the configuration untouched.
            if (res == 1)
            {
                ConfigRestore();
            }
        }

        /// <summary>
        /// Static, so it needs no control instance; it works on whichever view-model singleton
        /// matches PageMode.
        /// </summary>
        public static void ConfigRestore()
        {
            int id = 0;
            GameConfig defaultGameConfig = null;
            AllConfigBean config = null;
            int curTag = 0;
            // "local" uses the xinput default set and SelCfgId; every other mode uses the switch
            // set and SelSwitchCfgId.
            if (UniqueData.PageMode == "local")
            {
                id = UniqueData.SelFDGDeviceInfo.SelCfgId;
                defaultGameConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo?.FirmwareName, "xinput", id);
                config = LocalIndexViewModel.GetInstance().SelGameConfig.Config;
                // The page's own tab, as its config above: GetInstance() is the last page model made,
                // a config window page once that window has opened.
                curTag = LocalIndexViewModel.GetInstance().SelectedMainTabIndex;

            }
            else
            {
                id = UniqueData.SelFDGDeviceInfo.SelSwitchCfgId;
                defaultGameConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo?.FirmwareName, "switch", id);
                config = GamePadIndexViewModel.GetInstance().SelectGamepadConfig.Config;
                curTag = GamePadIndexViewModel.GetInstance().SelectedMainTabIndex;
            }
            // If either the page config or the default is missing, nothing is changed or applied.
            if (config == null || defaultGameConfig == null) return;

            // The tab chooses exactly one section; each case writes the default section into the
            // page config and both cached copies so that the three agree.
            switch (curTag)
            {
                case (int)VisibleConfigType.KeyMapping:
                    {
                        config.KeyMapping = defaultGameConfig.Config.KeyMapping;
                        // Resetting key mapping also clears macros by replacing them with a fresh
                        // MacroGPBean, in the page config only.
                        config.Macro = new MacroGPBean();
                        //同步缓存中的默认值。Fix bug:APP-2955
                        App.SelGameConfig.Config.KeyMapping = defaultGameConfig.Config.KeyMapping;
                        UniqueData.GPConfig.ConfigBean.KeyMapping = defaultGameConfig.Config.KeyMapping;
                        // FP-series devices also get GamePadConfigService.ApplyDefault.
                        if (GamePadVersionUtils.IsFPSerial(UniqueData.SelFDGDeviceInfo))
                        {
                            GamePadConfigService.ApplyDefault();
                        }
                        break;
                    }
                case (int)VisibleConfigType.JoyMapping:
                    {
                        config.JoyMapping = defaultGameConfig.Config.JoyMapping;
                        App.SelGameConfig.Config.JoyMapping = defaultGameConfig.Config.JoyMapping;
                        UniqueData.GPConfig.ConfigBean.JoyMapping = defaultGameConfig.Config.JoyMapping;
                        break;
                    }
                case (int)VisibleConfigType.MotionMapping:
                    {
                        config.MotionMapping = defaultGameConfig.Config.MotionMapping;
                        App.SelGameConfig.Config.MotionMapping = defaultGameConfig.Config.MotionMapping;
                        UniqueData.GPConfig.ConfigBean.MotionMapping = defaultGameConfig.Config.MotionMapping;
                        break;
                    }
                case (int)VisibleConfigType.TriggerMapping:
                    {
                        config.TriggerMapping = defaultGameConfig.Config.TriggerMapping;
                        App.SelGameConfig.Config.TriggerMapping = defaultGameConfig.Config.TriggerMapping;
                        UniqueData.GPConfig.ConfigBean.TriggerMapping = defaultGameConfig.Config.TriggerMapping;
                        break;
                    }
                case (int)VisibleConfigType.Basic:
                    {
                        config.Basic = defaultGameConfig.Config.Basic;
                        App.SelGameConfig.Config.Basic = defaultGameConfig.Config.Basic;
                        UniqueData.GPConfig.ConfigBean.Basic = defaultGameConfig.Config.Basic;
                        break;
                    }
                // A tab with no matching section returns before the refresh and apply steps below,
                // so nothing is applied.
                default:
                    return;
            }

            // InitUIData runs first so that the page shows the restored values, and only then is
            // the configuration applied.
            if (UniqueData.PageMode == "local")
            {
                LocalIndexViewModel.GetInstance().InitUIData();
                var config1 = LocalIndexViewModel.GetInstance().SelGameConfig;
                //应用本地配置
                BaseGamePadModel._configManager.UpdateConfig(config1);
            }
            else
            {
                // Switch mode applies through ApplyConfig with default action parameters.
                GamePadIndexViewModel.GetInstance().InitUIData();
                //沿用原代码进行操作
                GamePadIndexViewModel.GetInstance().ApplyConfig(default(FDGComPtoActionParams));
            }
        }

        /// <summary>
        /// Only opens the confirmation; the reset itself happens in DialogCallBack.
        /// </summary>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowConfirmDialog();
        }
    }
}
