/*
 * Drives the gamepad trigger page. For each of the left and right triggers it holds a mode from 0
 * to 5, five parameters, a response curve and, in mode 5, a vibration binding, together with the
 * state of a per-game mod that applies an automatic trigger profile. UpdatePageData copies the
 * selected game's GameConfig into the bound properties. Their setters write each change back into
 * that same object, and the commands persist it through _configManager.UpdateConfig. The mod side
 * takes ModInfo from the local page's matched list and builds a GameModService for it, and
 * IsOpenAutoTrigger runs OperaterAutoTrigger, which applies ModInfo as JSON.
 */
#region

using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Interface;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views.Dialog.Windwos;
using LibCommon.Model;
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Application = System.Windows.Application;
#endregion

namespace TorsaRa.ViewModels.GamePad.Config
{
    public class TriggerK1ViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Filter and scale given to LeftFilter/RightFilter and LeftScale/RightScale when a trigger
        /// is switched into mode 5 from another mode; UpdatePageData restores the saved values
        /// instead.
        /// </summary>
        public static int defaultTriggerFilter = 10;
        public static int defaultTriggerScale = 50;

        /// <summary>
        /// Default five parameters per mode: the row is the mode index 0 to 5 and the columns feed
        /// Params1 to Params5 of the trigger whose mode changed. Switching a trigger to mode 3, for
        /// example, sets its params to 50, 30, 1, 0, 1.
        /// </summary>
        public static byte[,] defaultModeParamsNew =
        {
            {0, 0, 0, 0, 0},
            {0, 30, 0, 0, 0},
            {0, 1, 50, 15, 1},
            {50, 30, 1, 0, 1},
            {80, 255, 0, 1, 0},
            {1, 10, 1, 90, 0}
        };

        /// <summary>
        /// Last constructed instance; each constructor overwrites it, and getInstance builds one
        /// only when none exists yet.
        /// </summary>
        public static TriggerK1ViewModel instance;

        /// <summary>
        /// Mode whose parameters are currently loaded, per trigger. -1 means none, so the first
        /// mode set through the mode setters counts as a change and loads defaultModeParamsNew.
        /// UpdatePageData sets these first so that a saved mode keeps its saved params. The mode
        /// setters also fall back to this value when the device lacks modes 4 and 5.
        /// </summary>
        public int CurrentLeftMode = -1;
        public int CurrentRightMode = -1;

        /// <summary>
        /// Mods matched to the selected game, one per platform, copied from LocalIndexViewModel in
        /// UpdatePageData; ExecuteSelPlatformCmd picks ModInfo from it by platform.
        /// </summary>
        public List<GameListTriggerModel> MatchModList;


        /// <summary>
        /// Holds up to ten MixedParams of a trigger. UpdatePageData copies min(10, saved length)
        /// values in, so a five-value array fills slots 0 to 4 and leaves the rest as they were.
        /// </summary>
        public int[] LeftTmpParams = new int[10];
        /// <summary>
        /// Mode last persisted per trigger. The mode setters call UpdateConfig only when the new
        /// index differs from this value, and UpdatePageData seeds it from the saved config so that
        /// reloading the stored mode does not save again.
        /// </summary>
        public int LastLeftTriggerMode = -1;
        public int LastRightTriggerMode = -1;
        public int[] RightTmpParams = new int[10];


        /// <summary>
        /// Notice window opened by OpenHelpWindow; each call replaces the reference with a new
        /// window.
        /// </summary>
        public WindowWebNotice WebNoticeWindow;

        /// <summary>
        /// Registers itself as the shared instance and takes the selected game config before any
        /// setter runs, because the parameter setters write into gSelGameConfig.
        /// SelectedModBoxIndex goes from 0 to 1, so its setter already runs ChangeTabBox.
        /// SelectedTriggerTypeIndex is already 0, so its setter returns early, and
        /// ChangeTriggerTabBox must be called directly to show the left trigger box.
        /// </summary>
        public TriggerK1ViewModel()
        {
            instance = this;
            gSelGameConfig = GetInstance().SelGameConfig;


            SelectedModBoxIndex = 1;
            SelectedTriggerTypeIndex = 0;
            ModPlatformList = new ObservableCollection<ModPlatformInfo>();
            ChangeTabBox();
            ChangeTriggerTabBox();
        }


        /// <summary>
        /// Returns the shared instance, creating it on first use.
        /// </summary>
        public static TriggerK1ViewModel getInstance()
        {
            if (instance == null) instance = new TriggerK1ViewModel();
            return instance;
        }


        /// <summary>
        /// Reloads the page from the selected game's config. The body runs only when a config
        /// exists and its left trigger has MixedParams. Any exception is swallowed, so a failure
        /// leaves the properties as far as they got.
        /// </summary>
        public async void UpdatePageData(GamepadConfigBean.TriggerMappingBean triggerMapping)
        {
            try
            {
                UpdateThemeColor();
                ModInfo = null;

                // In switch page mode the mod box is hidden; UpdateGameTriggerInfo also keeps
                // SelectedModBoxIndex on 1 there.
                if (UniqueData.PageMode == "switch")
                    IsShowTriggerModBox = false;
                else
                    IsShowTriggerModBox = true;

                gSelGameConfig = GetInstance().SelGameConfig;
                if (gSelGameConfig != null && gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams != null)
                {
                    //防止界面oper出现异常时候不保存导致数据和界面不匹配
                    LastLeftTriggerMode = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                    // Because the last modes are seeded with the saved ones, the mode setters
                    // below see no change from them and skip their UpdateConfig call.
                    LastRightTriggerMode = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;
                    if (gSelGameConfig.Config.TriggerMapping.RightTrigger != null)
                    {
                        // Curve handles: the length is the point's X value and the button sits 12
                        // below it. For example, a Point0_X of 40 gives RFrontLength 40 and
                        // RFrontButtonLength 28. The drag commands keep the same offset.
                        RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
                        RFrontButtonLength = RFrontLength - 12;
                        RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
                        RCenterButtonLength = RCenterLength - 12;
                    }

                    if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    {
                        LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
                        LFrontButtonLength = LFrontLength - 12;
                        LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
                        LCenterButtonLength = LCenterLength - 12;
                    }

                    CurrentTriggerMapping = gSelGameConfig.Config.TriggerMapping;

                    FLog.d("LeftTmpParams:" + LeftTmpParams.Length);
                    FLog.d("RightTmpParams:" + RightTmpParams.Length);

                    // Copies only as many values as both arrays hold: with ten slots and five
                    // saved params, leftLength is 5.
                    var leftLength = Math.Min(LeftTmpParams.Length, gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams.Length);

                    Array.Copy(gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams, 0, LeftTmpParams, 0,
                        leftLength);

                    var rightLength = Math.Min(RightTmpParams.Length, gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams.Length);

                    Array.Copy(gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams, 0, RightTmpParams, 0,
                        rightLength);

                    // The saved scale and filter are read first, because the param setters below
                    // rewrite VibrationBind while the previous mode is still selected.
                    int savedLeftScale = 0, savedLeftFilter = 0, savedRightScale = 0, savedRightFilter = 0;
                    if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode == 5)
                    {
                        savedLeftScale = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.VibrationBind.scale;
                        savedLeftFilter = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.VibrationBind.minFilter;
                    }

                    if (gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode == 5)
                    {
                        savedRightScale = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.VibrationBind.scale;
                        savedRightFilter = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.VibrationBind.minFilter;
                    }

                    // Each ParamsN setter stores its value back into the same MixedParams slot it
                    // was read from. Loading therefore leaves the params unchanged and only
                    // refreshes VibrationBind.
                    LeftParams1 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0];
                    LeftParams2 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1];
                    LeftParams3 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2];
                    LeftParams4 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3];
                    LeftParams5 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4];

                    RightParams1 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0];
                    RightParams2 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1];
                    RightParams3 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2];
                    RightParams4 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3];
                    RightParams5 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4];

                    // These must be set before the mode index setters. Those setters load
                    // defaultModeParamsNew whenever the current mode differs from the new index,
                    // which would overwrite the params just read.
                    CurrentLeftMode = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                    CurrentRightMode = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;
                    //双震动强度和过滤时间
                    if (CurrentLeftMode == 5)
                    {
                        LeftScale = savedLeftScale;
                        LeftFilter = savedLeftFilter;
                    }

                    if (CurrentRightMode == 5)
                    {
                        RightScale = savedRightScale;
                        RightFilter = savedRightFilter;
                    }


                    // When the index differs from the one already shown, the setter writes the
                    // mode back, refreshes VibrationBind, applies the mode 1 and mode 4 overrides
                    // and the mode 2 and mode 3 checkboxes, and shows the box for that mode.
                    SelectedLeftTriggerModeIndex = CurrentLeftMode;

                    SelectedRightTriggerModeIndex = CurrentRightMode;


                    // The platforms of the selected game's mods, as the local page matched them
                    // (GetSelGameMod); SelPlatformCmd takes the mod of the platform chosen.
                    MatchModList = LocalIndexViewModel.GetInstance()?.MatchModList?.ToList() ?? new List<GameListTriggerModel>();
                    // Platforms that ModPlatformDic cannot resolve are dropped, so this list can
                    // be shorter than MatchModList.
                    ModPlatformList = new ObservableCollection<ModPlatformInfo>(MatchModList.Select(t => ModPlatformDic.GetPlatforms(t.Platform)).Where(t => t != null));
                    // The mod of the platform saved for the game, as GetSelGameMod picks it; with no
                    // mod UpdateGameTriggerInfo shows the no-auto-trigger state and returns early.
                    ModInfo = MatchModList.FirstOrDefault(t => t.Platform == GameConfigDb.GetModPlatform(LocalIndexViewModel.GetInstance()?.SelectGameModel, MatchModList));
                    // A new GameModService is built for each ModInfo, even a null one.
                    // UpdateGameTriggerInfo then stops on null before the service is used.
                    gameModSer = new GameModService(ModInfo);

                    UpdateGameTriggerInfo();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Reloads the theme colours and points TriggerBgPic at the background of the selected
        /// device: a ResName of X gives /Assets/Resources/product/X/trigger_bg.jpg.
        /// </summary>
        public void UpdateThemeColor()
        {
            ThemeModel = ThemeUtils.GetThemeInfo();
            var pid = UniqueData.SelFDGDeviceInfo?.ResName;
            TriggerBgPic = "/Assets/Resources/product/" + pid + "/trigger_bg.jpg";
        }


        /// <summary>
        /// Mirrors ModInfo into the mod panel's flags; with no mod, only the no-auto-trigger panel
        /// is shown. When the value assigned to IsOpenAutoTrigger here differs from the current
        /// toggle, it runs OperaterAutoTrigger, so loading a mod can also apply it. Errors are
        /// logged and also passed to SendLogToServer.
        /// </summary>
        public void UpdateGameTriggerInfo()
        {
            try
            {
                if (ModInfo != null)
                {
                    IsShowAutoTrigger = true;
                    IsShowNoAutoTrigger = false;
                }
                else
                {
                    IsShowAutoTrigger = false;
                    IsShowNoAutoTrigger = true;
                }


                if (ModInfo == null)
                    return;
                if (ModInfo != null)
                {
                    // A mod with no stored path asks the service for one. The result is written
                    // into ModInfo so later calls reuse it.
                    if (string.IsNullOrEmpty(ModInfo.GamePath)) ModInfo.GamePath = gameModSer?.GetGamePath();

                    // The LocalGameInstallPath setter refreshes the local list only when the path
                    // differs from ModInfo.GamePath. It does not here, since both come from the
                    // same value.
                    LocalGameInstallPath = ModInfo?.GamePath;

                    IsOpenAutoTrigger = ModInfo != null ? ModInfo.IsOpen : false;
                    IsShowModInstallDir = ModInfo != null ? ModInfo.IsAllowSelectDir == 1 : false;
                    // IsModUpdate decides the upgrade prompt; ExecuteUpdateModCmd asks it again
                    // before installing.
                    IsShowUpgrade = gameModSer.IsModUpdate();
                    var isNeedDownMod = ModInfo != null ? ModInfo.IsNeedDownMod == 1 : false;
                    // Install and uninstall are offered only for mods that must be downloaded. In
                    // that case exactly one of the two buttons shows, depending on whether the
                    // service finds the mod installed.
                    if (isNeedDownMod)
                    {
                        IsShowInstallMod = !gameModSer.IsInstallMod();
                        IsShowUnInstallMod = !IsShowInstallMod;
                    }
                    else
                    {
                        IsShowInstallMod = false;
                        IsShowUnInstallMod = false;
                    }


                    // The update and scenes areas show only when the mod carries non-empty text
                    // for them.
                    IsShowUpdate = !string.IsNullOrEmpty(ModInfo?.Update);
                    IsShowScenes = !string.IsNullOrEmpty(ModInfo?.Scenes);

                    // The mod box index follows the mod's TriggerType, except in switch mode where
                    // it stays on 1. The SelectedModBoxIndex setter then swaps the auto and custom
                    // boxes.
                    if (UniqueData.PageMode == "switch")
                        SelectedModBoxIndex = 1;
                    else
                        SelectedModBoxIndex = (int) ModInfo?.TriggerType;
                    IsRepair = ModInfo != null ? ModInfo.IsRepair : false;
                }
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
        }

        /// <summary>
        /// Asks the local game page to refresh its trigger game list after ModInfo has changed.
        /// </summary>
        public void UpdateLocalTriggerInfo()
        {
            LocalIndexViewModel.GetInstance().UpdateLocalTriggerGameFull();
        }

        /// <summary>
        /// Acts only for mods that need a download. While the repair flag is on, it shows the
        /// repair error. Otherwise it does nothing if the mod is installed and starts the install
        /// when ModUtils says a download is needed. Failing both, it turns the toggle off, which
        /// re-enters OperaterAutoTrigger on its off path.
        /// </summary>
        public void CheckDownloadMod()
        {
            if (ModInfo.IsNeedDownMod != 0)
            {
                if (ModInfo.IsRepair)
                {
                    gameModSer.ShowError("维护中...");
                }
                else
                {
                    var isInstallMod = gameModSer.IsInstallMod();
                    if (isInstallMod)
                        return;


                    var needDownLoad = ModUtils.IsNeedDownloadMod(ModInfo);

                    if (needDownLoad)
                        ExecuteInstallModCmd();
                    else
                        IsOpenAutoTrigger = false;
                }
            }
        }


        /// <summary>
        /// Runs on every change of IsOpenAutoTrigger. The off path saves IsOpen false and applies
        /// the mod as JSON. The on path checks repair and download, may show the notice, copies
        /// both triggers' mode and MixedParams into ModInfo, saves, applies, and moves a DInput pad
        /// to XInput. Turning the toggle off inside this method runs a nested call first; the outer
        /// call then goes on with the toggle off.
        /// </summary>
        public void OperaterAutoTrigger()
        {
            if (ModInfo == null)
            {
                return;
            }

            // Mods with vibration send a temporary vibration trigger first. When the toggle is
            // off, the bind type is the enum's default value, while params, filter and PwmScal
            // still come from the mod.
            if (ModInfo.IsVibration == 1)
            {
                var triggerVibModel = new TriggerVibModel();
                if (IsOpenAutoTrigger)
                    triggerVibModel.BindType = (TriggerVibBindType) ModInfo.VibType;
                else
                    triggerVibModel.BindType = default(TriggerVibBindType);
                triggerVibModel.BindParams = ModInfo.VibParams;
                triggerVibModel.VibFilter = (byte) ModInfo.VibFilter;
                triggerVibModel.PwmScal = ModInfo.PwmScal;
                gameModSer.SendTmpVibTrigger(triggerVibModel);
            }

            if (!IsOpenAutoTrigger)
            {
                // ModInfo records the closed state before the list refresh and before the whole
                // mod, with its last trigger values, is serialized and applied.
                ModInfo.IsOpen = IsOpenAutoTrigger;
                UpdateLocalTriggerInfo();
                var str = Newtonsoft.Json.JsonConvert.SerializeObject(ModInfo);
                GamePadTriggerService.ApplyModConfig(str);
            }
            else
            {
                if (ModInfo.IsNeedDownMod == 1)
                {
                    // A mod under repair cannot be opened. The toggle goes back off, whose nested
                    // call applies the off state; then the error is shown and nothing else runs.
                    if (ModInfo.IsRepair)
                    {
                        IsOpenAutoTrigger = false;
                        gameModSer.ShowError("维护中...");
                        return;
                    }

                    CheckDownloadMod();
                }

                // The notice shows only on the first opening, while ModInfo.IsOpen is still false,
                // and only if the service allows it and a picture URL exists. It is skipped if
                // CheckDownloadMod has just turned the toggle off.
                if (IsOpenAutoTrigger && !ModInfo.IsOpen && gameModSer.IsShowNotice() &&
                    !string.IsNullOrEmpty(ModInfo.NoticePicUrl)) OpenHelpWindow();

                if (ModInfo != null) ModInfo.IsOpen = IsOpenAutoTrigger;
                if (ModInfo != null && IsOpenAutoTrigger != ModInfo.IsOpen) UpdateLocalTriggerInfo();

                // The mod carries the game's current mode and the first five MixedParams of each
                // trigger, so MixedParams must hold at least five values.
                ModInfo.LeftTrigger = new TriggerInfo
                {
                    mode = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode,
                    params1 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0],
                    params2 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1],
                    params3 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2],
                    params4 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3],
                    params5 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4]
                };

                ModInfo.RightTrigger = new TriggerInfo
                {
                    mode = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode,
                    params1 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0],
                    params2 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1],
                    params3 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2],
                    params4 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3],
                    params5 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4]
                };

                UpdateLocalTriggerInfo();


                var str = Newtonsoft.Json.JsonConvert.SerializeObject(ModInfo);
                GamePadTriggerService.ApplyModConfig(str);

                if (UniqueData.IsDInput())
                {
                    GamePadModeService.SwitchMode("XInput");
                }
            }
        }


        /// <summary>
        /// Opens the mod's notice as a non-modal child of the main window, offset 226 right and 78
        /// down from its top-left corner. A main window at Left 100, Top 50 puts the notice at Left
        /// 326, Top 128.
        /// </summary>
        public void OpenHelpWindow()
        {
            WebNoticeWindow = new WindowWebNotice(ModInfo.NoticePicUrl, ModInfo.Id, true);
            WebNoticeWindow.Owner = Application.Current.MainWindow;

            WebNoticeWindow.WindowStartupLocation = WindowStartupLocation.Manual;

            WebNoticeWindow.Top = Application.Current.MainWindow.Top + 78;
            WebNoticeWindow.Left = Application.Current.MainWindow.Left + 226;

            WebNoticeWindow.Show();
        }


        #region 安装游戏Mod

        /// <summary>
        /// Service for the current ModInfo, replaced whenever ModInfo is chosen in UpdatePageData
        /// or ExecuteSelPlatformCmd. The commands below use it directly, so one of those must have
        /// run first.
        /// </summary>
        private GameModService gameModSer;

        private DelegateCommand _InstallModCmd;

        /// <summary>
        /// Each command is created on first read and cached in its backing field. The
        /// RaisePropertyChanged calls naming these commands make bindings read the same cached
        /// instance again.
        /// </summary>
        public DelegateCommand InstallModCmd =>
            _InstallModCmd ?? (_InstallModCmd = new DelegateCommand(ExecuteInstallModCmd));

        /// <summary>
        /// Installs the mod unless the repair flag is on; on success the install button is swapped
        /// for the uninstall one. The loading overlay is hidden after either result, but not on the
        /// early repair return.
        /// </summary>
        private async void ExecuteInstallModCmd()
        {
            if (ModInfo.IsRepair)
            {
                gameModSer.ShowError("维护中...");
                return;
            }

            var installRes = await gameModSer.InstallMod();
            if (installRes)
            {
                gameModSer.ShowSuccess("Mod安装成功");
                IsShowInstallMod = false;
                IsShowUnInstallMod = true;
            }
            else
            {
                gameModSer.ShowError("Mod安装失败");
            }

            MainWindowViewModel.GetInstance().UpdateLoading(false, "");
        }

        private DelegateCommand _UpdateModCmd;

        public DelegateCommand UpdateModCmd =>
            _UpdateModCmd ?? (_UpdateModCmd = new DelegateCommand(ExecuteUpdateModCmd));

        /// <summary>
        /// Reinstalls the mod through InstallMod when the service reports an update; on success the
        /// upgrade prompt is hidden.
        /// </summary>
        private async void ExecuteUpdateModCmd()
        {
            if (gameModSer.IsModUpdate())
            {
                var installRes = await gameModSer.InstallMod();
                if (installRes)
                {
                    gameModSer.ShowSuccess("Mod更新成功");
                    IsShowUpgrade = false;
                }
                else
                {
                    gameModSer.ShowError("Mod更新失败");
                }
            }
        }

        private DelegateCommand _UnInstallModCmd;

        public DelegateCommand UnInstallModCmd =>
            _UnInstallModCmd ?? (_UnInstallModCmd = new DelegateCommand(ExecuteUnInstallModCmd));


        /// <summary>
        /// Uninstalls the mod; a failed uninstall changes nothing. On success it offers install
        /// again and turns the toggle off. That applies the off state through OperaterAutoTrigger
        /// before IsOpen is cleared and the local list is refreshed.
        /// </summary>
        private void ExecuteUnInstallModCmd()
        {
            if (ModInfo == null)
            {
                gameModSer.ShowError("该游戏不支持Mod");
                return;
            }

            var unInstallRes = gameModSer.UnInstallMod();
            if (unInstallRes)
            {
                IsShowInstallMod = true;
                IsShowUnInstallMod = false;
                IsOpenAutoTrigger = false;
                ModInfo.IsOpen = false;
                UpdateLocalTriggerInfo();
            }
        }

        private DelegateCommand _SelectedDirectoryCommand;

        public DelegateCommand SelectedDirectoryCommand =>
            _SelectedDirectoryCommand ??
            (_SelectedDirectoryCommand = new DelegateCommand(ExecuteSelectedDirectoryCommand));


        /// <summary>
        /// Lets the user pick the game folder, starting from the stored path when one exists. An
        /// installed mod is removed from the old folder first. Setting LocalGameInstallPath while
        /// ModInfo.GamePath still holds the old path refreshes the local list once. Setting
        /// GamePath and refreshing again stores the new path, and UpdateGameTriggerInfo recomputes
        /// the buttons for it. Errors after the choice are ignored, while errors around the dialog
        /// are logged.
        /// </summary>
        private void ExecuteSelectedDirectoryCommand()
        {
            try
            {
                var path = string.Empty;
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Lannomex Trigger";
                dialog.ShowNewFolderButton = false;
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                if (!string.IsNullOrEmpty(ModInfo.GamePath)) dialog.SelectedPath = ModInfo.GamePath;


                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    try
                    {
                        if (gameModSer.IsInstallMod()) ExecuteUnInstallModCmd();

                        path = dialog.SelectedPath;

                        LocalGameInstallPath = path;
                        ModInfo.GamePath = path;
                        UpdateLocalTriggerInfo();
                        UpdateGameTriggerInfo();
                    }
                    catch (Exception)
                    {
                    }
            }
            catch (Exception e)
            {
                FLog.d("Adapt Trigger Selected Directory Exception:" + e.Message +
                       " Error StackTrace:" + e.StackTrace);
                FLog.LogException(e);
            }
        }

        #endregion

        #region 修改平台

        private DelegateCommand<object> _SelPlatformCmd;
        public DelegateCommand<object> SelPlatformCmd =>
            _SelPlatformCmd ?? (_SelPlatformCmd = new DelegateCommand<object>(ExecuteSelPlatformCmd));


        /// <summary>
        /// The command parameter must be a boxed int, the Index of a ModPlatformList entry; an
        /// index with no entry does nothing. The chosen platform is saved with
        /// GameConfigDb.SetModPlatform, which UpdatePageData reads back through GetModPlatform.
        /// Only the chosen entry is marked selected here.
        /// </summary>
        private void ExecuteSelPlatformCmd(object index)
        {
            var i = (int) index;

            var platInfo = ModPlatformList.FirstOrDefault(t => t.Index == i);
            if (platInfo != null)
            {
                platInfo.IsSelected = true;
                ModInfo = MatchModList.FirstOrDefault(t => t.Platform == platInfo.Platform);
                // As UpdatePageData ends: the service and the mod panel follow the chosen mod.
                gameModSer = new GameModService(ModInfo);
                UpdateGameTriggerInfo();
                GameConfigDb.SetModPlatform(LocalIndexViewModel.GetInstance().SelectGameModel, platInfo.Platform);
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// Backing value of SelPlatformIndex, starting at 1.
        /// </summary>
        private int _SelPlatformIndex = 1;

        private DelegateCommand<string> _LeftAddCommand;

        public DelegateCommand<string> LeftAddCommand =>
            _LeftAddCommand ?? (_LeftAddCommand = new DelegateCommand<string>(ExecuteLeftAddCommand));

        /// <summary>
        /// Steps one left value up by one; parm names the slot. In mode 5, slot 0 is LeftScale (to
        /// 200); otherwise it is LeftParams1, capped at 200 in mode 4 and 192 in other modes. Slot
        /// 1 is LeftFilter in mode 5, else LeftParams2, both to 255. Slot 3 caps LeftParams4 at 200
        /// in mode 5 and at 255 otherwise, and slots 2 and 4 cap at 255. Example: LeftParams1 at
        /// 192 stays there in mode 2 but becomes 193 in mode 4.
        /// </summary>
        public void ExecuteLeftAddCommand(string parm)
        {
            if (parm == "0")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftScale < 200) LeftScale++;
                }
                else
                {
                    if ((SelectedLeftTriggerModeIndex == 4))
                    {
                        if (LeftParams1 < 200) LeftParams1++;
                    }
                    else
                    {
                        if (LeftParams1 < 192) LeftParams1++;
                    }
                }
            }
            else if (parm == "1")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftFilter < 255) LeftFilter++;
                }
                else
                {
                    if (LeftParams2 < 255) LeftParams2++;
                }
            }
            else if (parm == "2")
            {
                if (LeftParams3 < 255) LeftParams3++;
            }
            else if (parm == "3")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftParams4 < 200) LeftParams4++;
                }
                else
                {
                    if (LeftParams4 < 255) LeftParams4++;
                }
            }
            else if (parm == "4")
            {
                if (LeftParams5 < 255) LeftParams5++;
            }

            // The setters have already written into gSelGameConfig; this persists the whole config
            // after every click, even for an unknown parm.
            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _LeftSubCommand;

        public DelegateCommand<string> LeftSubCommand =>
            _LeftSubCommand ?? (_LeftSubCommand = new DelegateCommand<string>(ExecuteLeftLeftSubCommand));

        /// <summary>
        /// Steps one left value down. Slot 0 stops at 0 for LeftScale in mode 5 and for LeftParams1
        /// in modes other than 4, and at 20 for LeftParams1 in mode 4. Every other slot stops at 1.
        /// So in mode 4 a click on LeftParams1 at 21 gives 20, and the next click leaves it there.
        /// </summary>
        public void ExecuteLeftLeftSubCommand(string parm)
        {
            if (parm == "0")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftScale > 0) LeftScale--;
                }
                else
                {
                    if (SelectedLeftTriggerModeIndex == 4)
                    {
                        if (LeftParams1 > 20) LeftParams1--;
                    }
                    else
                    {
                        if (LeftParams1 > 0) LeftParams1--;
                    }
                }
            }
            else if (parm == "1")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftFilter > 1) LeftFilter--;
                }
                else
                {
                    if (LeftParams2 > 1) LeftParams2--;
                }
            }
            else if (parm == "2")
            {
                if (LeftParams3 > 1) LeftParams3--;
            }
            else if (parm == "3")
            {
                if (LeftParams4 > 1) LeftParams4--;
            }
            else if (parm == "4")
            {
                if (LeftParams5 > 1) LeftParams5--;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _rightAddCommand;

        public DelegateCommand<string> RightAddCommand =>
            _rightAddCommand ?? (_rightAddCommand = new DelegateCommand<string>(ExecuteRightAddCommand));

        /// <summary>
        /// Right-trigger copy of ExecuteLeftAddCommand with the same slots and caps, acting on
        /// RightScale, RightFilter and RightParams1 to RightParams5 according to
        /// SelectedRightTriggerModeIndex.
        /// </summary>
        public void ExecuteRightAddCommand(string parm)
        {
            if (parm == "0")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightScale < 200) RightScale++;
                }
                else
                {
                    if ((SelectedRightTriggerModeIndex == 4))
                    {
                        if (RightParams1 < 200) RightParams1++;
                    }
                    else
                    {
                        if (RightParams1 < 192) RightParams1++;
                    }
                }
            }
            else if (parm == "1")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightFilter < 255) RightFilter++;
                }
                else
                {
                    if (RightParams2 < 255) RightParams2++;
                }
            }
            else if (parm == "2")
            {
                if (RightParams3 < 255) RightParams3++;
            }
            else if (parm == "3")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightParams4 < 200) RightParams4++;
                }
                else
                {
                    if (RightParams4 < 255) RightParams4++;
                }
            }
            else if (parm == "4")
            {
                if (RightParams5 < 255) RightParams5++;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _rightSubCommand;

        public DelegateCommand<string> RightSubCommand =>
            _rightSubCommand ?? (_rightSubCommand = new DelegateCommand<string>(ExecuteRightSubCommand));


        /// <summary>
        /// Right-trigger copy of ExecuteLeftLeftSubCommand. RightScale in mode 5 and RightParams1
        /// outside mode 4 stop at 0, RightParams1 in mode 4 stops at 20, and every other slot stops
        /// at 1.
        /// </summary>
        public void ExecuteRightSubCommand(string parm)
        {
            if (parm == "0")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightScale > 0) RightScale--;
                }
                else
                {
                    if (SelectedRightTriggerModeIndex == 4)
                    {
                        if (RightParams1 > 20) RightParams1--;
                    }
                    else
                    {
                        if (RightParams1 > 0) RightParams1--;
                    }
                }
            }
            else if (parm == "1")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightFilter > 1) RightFilter--;
                }
                else
                {
                    if (RightParams2 > 1) RightParams2--;
                }
            }
            else if (parm == "2")
            {
                if (RightParams3 > 1) RightParams3--;
            }
            else if (parm == "3")
            {
                if (RightParams4 > 1) RightParams4--;
            }
            else if (parm == "4")
            {
                if (RightParams5 > 1) RightParams5--;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _LeftVibSubCommand;

        public DelegateCommand<string> LeftVibSubCommand =>
            _LeftVibSubCommand ?? (_LeftVibSubCommand = new DelegateCommand<string>(ExecuteLeftVibSubCommand));

        /// <summary>
        /// Steps LeftParams1 (slot 0) or LeftParams4 (slot 3) down, not below 1; any other slot
        /// only saves.
        /// </summary>
        private void ExecuteLeftVibSubCommand(string parm)
        {
            if (parm == "0")
            {
                if (LeftParams1 > 1) LeftParams1--;
            }
            else if (parm == "3")
            {
                if (LeftParams4 > 1) LeftParams4--;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _LeftVibAddCommand;

        public DelegateCommand<string> LeftVibAddCommand =>
            _LeftVibAddCommand ?? (_LeftVibAddCommand = new DelegateCommand<string>(ExecuteLeftVibAddCommand));

        /// <summary>
        /// Steps LeftParams1 up to 200 in mode 5 or 255 otherwise, or LeftParams4 up to 255. In
        /// mode 5 each step also reaches VibrationBind through the setters.
        /// </summary>
        private void ExecuteLeftVibAddCommand(string parm)
        {
            if (parm == "0")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftParams1 < 200) LeftParams1++;
                }
                else
                {
                    if (LeftParams1 < 255) LeftParams1++;
                }
            }
            else if (parm == "3")
            {
                if (LeftParams4 < 255) LeftParams4++;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _rightVibSubCommand;

        public DelegateCommand<string> RightVibSubCommand =>
            _rightVibSubCommand ?? (_rightVibSubCommand = new DelegateCommand<string>(ExecuteRightVibSubCommand));

        /// <summary>
        /// Right counterparts of the two vibration step commands, with the same slots, floors and
        /// caps.
        /// </summary>
        private void ExecuteRightVibSubCommand(string parm)
        {
            if (parm == "0")
            {
                if (RightParams1 > 1) RightParams1--;
            }
            else if (parm == "3")
            {
                if (RightParams4 > 1) RightParams4--;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _rightVibAddCommand;

        public DelegateCommand<string> RightVibAddCommand =>
            _rightVibAddCommand ?? (_rightVibAddCommand = new DelegateCommand<string>(ExecuteRightVibAddCommand));

        private void ExecuteRightVibAddCommand(string parm)
        {
            if (parm == "0")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightParams1 < 200) RightParams1++;
                }
                else
                {
                    if (RightParams1 < 255) RightParams1++;
                }
            }
            else if (parm == "3")
            {
                if (RightParams4 < 255) RightParams4++;
            }

            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand _helpCmd;

        public DelegateCommand HelpCmd => _helpCmd ?? (_helpCmd = new DelegateCommand(ExecuteHelpCmd));

        /// <summary>
        /// Picks where help comes from, and needs ModInfo to be set. A notice value that does not
        /// start with http opens the in-app notice window. One that does start with http, which
        /// also matches https, opens in the browser. An empty one falls back to the fixed help
        /// page.
        /// </summary>
        private void ExecuteHelpCmd()
        {
            if (!string.IsNullOrEmpty(ModInfo.NoticePicUrl) && !ModInfo.NoticePicUrl.StartsWith("http"))
            {
                OpenHelpWindow();
            }
            else if (!string.IsNullOrEmpty(ModInfo.NoticePicUrl) && ModInfo.NoticePicUrl.StartsWith("http"))
            {
                Link.OpenInBrowser(ModInfo.NoticePicUrl);
            }
            else
            {
                Link.OpenInBrowser("https://docs.vendor.example/docx/trigger-help");
            }
        }

        private DelegateCommand _commentCmd;

        public DelegateCommand CommentCmd =>
            _commentCmd ?? (_commentCmd = new DelegateCommand(ExecuteCommentCmd));

        private void ExecuteCommentCmd()
        {
            Link.OpenInBrowser("https://survey.vendor.example/m/feedback");
        }

        private DelegateCommand _adaptListCmd;

        public DelegateCommand AdaptListCmd =>
            _adaptListCmd ?? (_adaptListCmd = new DelegateCommand(ExecuteAdaptListCmd));

        private void ExecuteAdaptListCmd()
        {
            Link.OpenInBrowser("https://docs.vendor.example/docx/adapt-list");
        }

        private DelegateCommand<string> _TriggerTypeCmd;

        public DelegateCommand<string> TriggerTypeCmd =>
            _TriggerTypeCmd ?? (_TriggerTypeCmd = new DelegateCommand<string>(ExecuteTriggerTypeCmd));

        /// <summary>
        /// The parameter is matched to a TriggerTypeEnum name ignoring case, and a name that
        /// matches none makes Enum.Parse throw. The new type is stored on ModInfo and the local
        /// list is refreshed. Outside switch mode, SelectedModBoxIndex picks it up on the next
        /// UpdateGameTriggerInfo.
        /// </summary>
        private void ExecuteTriggerTypeCmd(string param)
        {
            if (ModInfo != null)
            {
                ModInfo.TriggerType = (TriggerTypeEnum) Enum.Parse(typeof(TriggerTypeEnum), param, true);
                UpdateLocalTriggerInfo();
            }
        }

        #endregion

        #region 1

        private GameListTriggerModel _modInfo;

        public GameListTriggerModel ModInfo
        {
            get => _modInfo;
            set
            {
                // Skips when Equals reports the same mod. On a change it re-raises the commands
                // that read ModInfo so that bound controls query them again.
                if (Equals(_modInfo, value)) return;
                _modInfo = value;
                RaisePropertyChanged(nameof(UnInstallModCmd));
                RaisePropertyChanged(nameof(SelectedDirectoryCommand));
                RaisePropertyChanged(nameof(HelpCmd));
                RaisePropertyChanged(nameof(TriggerTypeCmd));
                RaisePropertyChanged(nameof(ModInfo));
            }
        }


        private GamepadConfigBean.TriggerMappingBean _currentTriggerMapping;

        /// <summary>
        /// Set only in UpdatePageData, to the loaded game's TriggerMapping, for binding.
        /// </summary>
        public GamepadConfigBean.TriggerMappingBean CurrentTriggerMapping
        {
            get => _currentTriggerMapping;
            private set
            {
                if (Equals(_currentTriggerMapping, value)) return;
                _currentTriggerMapping = value;
                RaisePropertyChanged(nameof(CurrentTriggerMapping));
            }
        }


        /// <summary>
        /// Refers to the same object as the selected game config. Every ParamsN setter, mode
        /// setter, drag command and VibrationBind update writes into it, and
        /// _configManager.UpdateConfig persists it. The param setters and drag commands need it to
        /// be non-null.
        /// </summary>
        private GameConfig gSelGameConfig;

        #endregion

        #region 背景图片

        private string _triggerBgPic;

        public string TriggerBgPic
        {
            get => _triggerBgPic;
            set
            {
                if (string.Equals(_triggerBgPic, value, StringComparison.Ordinal)) return;
                _triggerBgPic = value;
                RaisePropertyChanged(nameof(TriggerBgPic));
            }
        }

        #endregion

        #region Index0

        private int _selectedModBoxIndex;

        /// <summary>
        /// 0 shows the auto trigger box and any other value the custom one, through ChangeTabBox.
        /// </summary>
        public int SelectedModBoxIndex
        {
            get => _selectedModBoxIndex;
            set
            {
                if (_selectedModBoxIndex == value) return;
                _selectedModBoxIndex = value;
                RaisePropertyChanged(nameof(SelectedModBoxIndex));
                ChangeTabBox();
            }
        }

        public void ChangeTabBox()
        {
            if (SelectedModBoxIndex == 0)
            {
                IsShowCustomTriggerBox = false;
                IsShowAutoTriggerBox = true;
            }
            else
            {
                IsShowCustomTriggerBox = true;
                IsShowAutoTriggerBox = false;
            }
        }


        public void ChangeTriggerTabBox()
        {
            // 0 shows the left trigger box and any other value the right one, so exactly one is
            // visible.
            if (SelectedTriggerTypeIndex == 0)
            {
                IsShowLeftTriggerBox = true;
                IsShowRightTriggerBox = false;
            }
            else
            {
                IsShowLeftTriggerBox = false;
                IsShowRightTriggerBox = true;
            }
        }

        /// <summary>
        /// Hides all six left mode boxes, then shows the one for SelectedLeftTriggerModeIndex; an
        /// index outside 0 to 5 leaves them all hidden.
        /// </summary>
        public void ChangeLeftTriggerModeBox()
        {
            IsShowLeftMode0 = false;
            IsShowLeftMode1 = false;
            IsShowLeftMode2 = false;
            IsShowLeftMode3 = false;
            IsShowLeftMode4 = false;
            IsShowLeftMode5 = false;
            if (SelectedLeftTriggerModeIndex == 0)
                IsShowLeftMode0 = true;
            else if (SelectedLeftTriggerModeIndex == 1)
                IsShowLeftMode1 = true;
            else if (SelectedLeftTriggerModeIndex == 2)
                IsShowLeftMode2 = true;
            else if (SelectedLeftTriggerModeIndex == 3)
                IsShowLeftMode3 = true;
            else if (SelectedLeftTriggerModeIndex == 4)
                IsShowLeftMode4 = true;
            else if (SelectedLeftTriggerModeIndex == 5) IsShowLeftMode5 = true;
        }

        /// <summary>
        /// Right-trigger copy of ChangeLeftTriggerModeBox.
        /// </summary>
        public void ChangeRightTriggerModeBox()
        {
            IsShowRightMode0 = false;
            IsShowRightMode1 = false;
            IsShowRightMode2 = false;
            IsShowRightMode3 = false;
            IsShowRightMode4 = false;
            IsShowRightMode5 = false;
            if (SelectedRightTriggerModeIndex == 0)
                IsShowRightMode0 = true;
            else if (SelectedRightTriggerModeIndex == 1)
                IsShowRightMode1 = true;
            else if (SelectedRightTriggerModeIndex == 2)
                IsShowRightMode2 = true;
            else if (SelectedRightTriggerModeIndex == 3)
                IsShowRightMode3 = true;
            else if (SelectedRightTriggerModeIndex == 4)
                IsShowRightMode4 = true;
            else if (SelectedRightTriggerModeIndex == 5) IsShowRightMode5 = true;
        }

        #endregion

        #region index1

        private int _selectedTriggerTypeIndex;

        public int SelectedTriggerTypeIndex
        {
            get => _selectedTriggerTypeIndex;
            set
            {
                if (_selectedTriggerTypeIndex == value) return;
                _selectedTriggerTypeIndex = value;
                RaisePropertyChanged(nameof(SelectedTriggerTypeIndex));
                ChangeTriggerTabBox();
            }
        }

        #endregion

        #region 左右键

        private bool _isShowAutoTriggerBox;

        public bool IsShowAutoTriggerBox
        {
            get => _isShowAutoTriggerBox;
            set
            {
                if (_isShowAutoTriggerBox == value) return;
                _isShowAutoTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowAutoTriggerBox));
            }
        }

        private bool _isShowCustomTriggerBox;

        public bool IsShowCustomTriggerBox
        {
            get => _isShowCustomTriggerBox;
            set
            {
                if (_isShowCustomTriggerBox == value) return;
                _isShowCustomTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowCustomTriggerBox));
            }
        }

        private bool _isShowLeftTriggerBox;

        public bool IsShowLeftTriggerBox
        {
            get => _isShowLeftTriggerBox;
            set
            {
                if (_isShowLeftTriggerBox == value) return;
                _isShowLeftTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowLeftTriggerBox));
            }
        }

        private bool _isShowRightTriggerBox;

        public bool IsShowRightTriggerBox
        {
            get => _isShowRightTriggerBox;
            set
            {
                if (_isShowRightTriggerBox == value) return;
                _isShowRightTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowRightTriggerBox));
            }
        }

        #endregion


        #region 左键

        private int _selectedLeftTriggerModeIndex;

        /// <summary>
        /// Switching the left mode drives most of the left panel. The value is stored first and
        /// checked against device support. It is then written to the config's Mode, and only after
        /// that are defaults, overrides, boxes and saving handled.
        /// </summary>
        public int SelectedLeftTriggerModeIndex
        {
            get => _selectedLeftTriggerModeIndex;
            set
            {
                if (_selectedLeftTriggerModeIndex == value) return;
                _selectedLeftTriggerModeIndex = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(LeftVibAddCommand));
                // Modes 4 and 5 need device support. Without it, the setter calls itself with
                // CurrentLeftMode. Since the field already holds the rejected value, that inner
                // call is a real change, and for a previous mode below 4 it redoes every step for
                // that mode before the error shows.
                if (_selectedLeftTriggerModeIndex >= 4)
                {
                    if (!GamePadVersionUtils.IsSupport6TriggerMode(UniqueData.SelFDGDeviceInfo))
                    {
                        //不支持
                        SelectedLeftTriggerModeIndex = CurrentLeftMode;
                        MainWindowViewModel.GetInstance().ShowError(StrResources.Trigger_Mod_Support_By_update, 2000, false);
                        return;
                    }
                }

                RaisePropertyChanged(nameof(SelectedLeftTriggerModeIndex));
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode = _selectedLeftTriggerModeIndex;

                // Only a real mode change loads defaults. For example, going to mode 2 sets
                // LeftParams1 to LeftParams5 to 0, 1, 50, 15, 1, and entering mode 5 also resets
                // LeftScale to 50 and LeftFilter to 10. UpdatePageData avoids this by setting
                // CurrentLeftMode first.
                if (CurrentLeftMode != SelectedLeftTriggerModeIndex)
                {
                    LeftParams1 = defaultModeParamsNew[SelectedLeftTriggerModeIndex, 0];
                    LeftParams2 = defaultModeParamsNew[SelectedLeftTriggerModeIndex, 1];
                    LeftParams3 = defaultModeParamsNew[SelectedLeftTriggerModeIndex, 2];
                    LeftParams4 = defaultModeParamsNew[SelectedLeftTriggerModeIndex, 3];
                    LeftParams5 = defaultModeParamsNew[SelectedLeftTriggerModeIndex, 4];
                    CurrentLeftMode = SelectedLeftTriggerModeIndex;
                    if (CurrentLeftMode == 5)
                    {
                        LeftScale = defaultTriggerScale;
                        LeftFilter = defaultTriggerFilter;
                    }
                }

                // Refreshes VibrationBind for the new mode before the per-mode overrides below,
                // each of which refreshes it again through the setters.
                UpdateLeftSpecialTriggerInfo();

                // Mode 4 forces LeftParams3 to 1 and mode 1 forces it to 0, after the defaults.
                // For example, mode 4 loads 80, 255, 0, 1, 0 and ends with LeftParams3 at 1. Modes
                // 2 and 3 set their checkbox from LeftParams5, and the checkbox setter writes
                // LeftParams5 back and saves.
                if (SelectedLeftTriggerModeIndex == 4) LeftParams3 = 1;

                if (SelectedLeftTriggerModeIndex == 1) LeftParams3 = 0;

                if (SelectedLeftTriggerModeIndex == 2) IsLMode2Check = LeftParams5 == 1;

                if (SelectedLeftTriggerModeIndex == 3) IsLMode3Check = LeftParams5 == 1;

                ChangeLeftTriggerModeBox();
                // Saves only when the mode differs from the last saved one, then records it.
                if (LastLeftTriggerMode != SelectedLeftTriggerModeIndex) _configManager?.UpdateConfig(gSelGameConfig);
                LastLeftTriggerMode = SelectedLeftTriggerModeIndex;
            }
        }

        private int leftFilter;

        /// <summary>
        /// Filter and scale for mode 5; each change rewrites the left VibrationBind through
        /// UpdateLeftSpecialTriggerInfo.
        /// </summary>
        public int LeftFilter
        {
            get => leftFilter;
            set
            {
                if (leftFilter == value) return;
                leftFilter = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                UpdateLeftSpecialTriggerInfo();
                RaisePropertyChanged(nameof(LeftFilter));
            }
        }

        private int leftScale;

        public int LeftScale
        {
            get => leftScale;
            set
            {
                if (leftScale == value) return;
                leftScale = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                UpdateLeftSpecialTriggerInfo();
                RaisePropertyChanged(nameof(LeftScale));
            }
        }

        private int rightFilter;

        /// <summary>
        /// Right counterparts, each rewriting the right VibrationBind.
        /// </summary>
        public int RightFilter
        {
            get => rightFilter;
            set
            {
                if (rightFilter == value) return;
                rightFilter = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                UpdateRightSpecialTriggerInfo();
                RaisePropertyChanged(nameof(RightFilter));
            }
        }

        private int rightScale;

        public int RightScale
        {
            get => rightScale;
            set
            {
                if (rightScale == value) return;
                rightScale = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                UpdateRightSpecialTriggerInfo();
                RaisePropertyChanged(nameof(RightScale));
            }
        }

        #endregion

        #region 右键

        private int _selectedRightTriggerModeIndex;

        /// <summary>
        /// Right-trigger copy of the SelectedLeftTriggerModeIndex setter. It has the same support
        /// check and fallback, defaults from defaultModeParamsNew, and mode 1 and mode 4 overrides
        /// on RightParams3. Checkboxes are set from RightParams5, and the config is saved on a
        /// change from LastRightTriggerMode.
        /// </summary>
        public int SelectedRightTriggerModeIndex
        {
            get => _selectedRightTriggerModeIndex;
            set
            {
                if (_selectedRightTriggerModeIndex == value) return;
                _selectedRightTriggerModeIndex = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(RightVibAddCommand));
                if (_selectedRightTriggerModeIndex >= 4)
                {
                    if (!GamePadVersionUtils.IsSupport6TriggerMode(UniqueData.SelFDGDeviceInfo))
                    {
                        //不支持
                        SelectedRightTriggerModeIndex = CurrentRightMode;
                        MainWindowViewModel.GetInstance().ShowError(StrResources.Trigger_Mod_Support_By_update, 2000, false);
                        return;
                    }
                }
                RaisePropertyChanged(nameof(SelectedRightTriggerModeIndex));

                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode = _selectedRightTriggerModeIndex;

                if (CurrentRightMode != SelectedRightTriggerModeIndex)
                {
                    RightParams1 = defaultModeParamsNew[SelectedRightTriggerModeIndex, 0];
                    RightParams2 = defaultModeParamsNew[SelectedRightTriggerModeIndex, 1];
                    RightParams3 = defaultModeParamsNew[SelectedRightTriggerModeIndex, 2];
                    RightParams4 = defaultModeParamsNew[SelectedRightTriggerModeIndex, 3];
                    RightParams5 = defaultModeParamsNew[SelectedRightTriggerModeIndex, 4];
                    CurrentRightMode = SelectedRightTriggerModeIndex;
                    if (CurrentRightMode == 5)
                    {
                        RightScale = defaultTriggerScale;
                        RightFilter = defaultTriggerFilter;
                    }
                }

                UpdateRightSpecialTriggerInfo();
                if (SelectedRightTriggerModeIndex == 4) RightParams3 = 1;

                if (SelectedRightTriggerModeIndex == 1) RightParams3 = 0;

                if (SelectedRightTriggerModeIndex == 2) IsRMode2Check = RightParams5 == 1;

                if (SelectedRightTriggerModeIndex == 3) IsRMode3Check = RightParams5 == 1;

                ChangeRightTriggerModeBox();
                if (LastRightTriggerMode != SelectedRightTriggerModeIndex) _configManager?.UpdateConfig(gSelGameConfig);
                LastRightTriggerMode = SelectedRightTriggerModeIndex;
            }
        }

        /// <summary>
        /// Keeps the left VibrationBind in step with the panel, without saving. In mode 5 it places
        /// the vibration handles and writes type 2, LeftFilter, LeftScale and the first four params
        /// followed by 0; params 5, 10, 20, 90, 7 give triggerParams 5, 10, 20, 90, 0. In any other
        /// mode only the type is reset to 0, and the rest of the binding stays as it was.
        /// </summary>
        public void UpdateLeftSpecialTriggerInfo()
        {
            if (SelectedLeftTriggerModeIndex == 5)
            {
                UpdateLeftVibDoubleUI();
                if (gSelGameConfig != null)
                {
                    var vibrationBind = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.VibrationBind;
                    vibrationBind.type = 2;
                    vibrationBind.minFilter = LeftFilter;
                    vibrationBind.scale = LeftScale;
                    vibrationBind.triggerParams = new[] {LeftParams1, LeftParams2, LeftParams3, LeftParams4, 0};
                }
            }
            else
            {
                if (gSelGameConfig != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.VibrationBind.type = 0;
            }
        }

        /// <summary>
        /// Right-trigger copy of UpdateLeftSpecialTriggerInfo.
        /// </summary>
        public void UpdateRightSpecialTriggerInfo()
        {
            if (SelectedRightTriggerModeIndex == 5)
            {
                UpdateRightVibDoubleUI();
                if (gSelGameConfig != null)
                {
                    var vibrationBind = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.VibrationBind;
                    vibrationBind.type = 2;
                    vibrationBind.minFilter = RightFilter;
                    vibrationBind.scale = RightScale;
                    vibrationBind.triggerParams = new[] {RightParams1, RightParams2, RightParams3, RightParams4, 0};
                }
            }
            else
            {
                if (gSelGameConfig != null)
                    gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.VibrationBind.type = 0;
            }
        }


        private DelegateCommand<string> _TestCommand;

        public DelegateCommand<string> TestCommand =>
            _TestCommand ?? (_TestCommand = new DelegateCommand<string>(ExecuteTestCommand));

        /// <summary>
        /// Runs the motors at 255, 255 whatever the parameter.
        /// </summary>
        private void ExecuteTestCommand(string param)
        {
            GamePadConfigService.TestMotor(255, 255);
        }


        #region LeftMode

        private bool _isShowLeftMode0;

        public bool IsShowLeftMode0
        {
            get => _isShowLeftMode0;
            set
            {
                if (_isShowLeftMode0 == value) return;
                _isShowLeftMode0 = value;
                RaisePropertyChanged(nameof(IsShowLeftMode0));
            }
        }

        private bool _isShowLeftMode1;

        public bool IsShowLeftMode1
        {
            get => _isShowLeftMode1;
            set
            {
                if (_isShowLeftMode1 == value) return;
                _isShowLeftMode1 = value;
                RaisePropertyChanged(nameof(IsShowLeftMode1));
            }
        }

        private bool _isShowLeftMode2;

        public bool IsShowLeftMode2
        {
            get => _isShowLeftMode2;
            set
            {
                if (_isShowLeftMode2 == value) return;
                _isShowLeftMode2 = value;
                RaisePropertyChanged(nameof(IsShowLeftMode2));
            }
        }

        private bool _isShowLeftMode3;

        public bool IsShowLeftMode3
        {
            get => _isShowLeftMode3;
            set
            {
                if (_isShowLeftMode3 == value) return;
                _isShowLeftMode3 = value;
                RaisePropertyChanged(nameof(IsShowLeftMode3));
            }
        }

        private bool _isShowLeftMode4;

        public bool IsShowLeftMode4
        {
            get => _isShowLeftMode4;
            set
            {
                if (_isShowLeftMode4 == value) return;
                _isShowLeftMode4 = value;
                RaisePropertyChanged(nameof(IsShowLeftMode4));
            }
        }

        private bool _isShowLeftMode5;

        public bool IsShowLeftMode5
        {
            get => _isShowLeftMode5;
            set
            {
                if (_isShowLeftMode5 == value) return;
                _isShowLeftMode5 = value;
                RaisePropertyChanged(nameof(IsShowLeftMode5));
            }
        }

        #endregion

        #region RightMode

        private bool _isShowRightMode0;

        public bool IsShowRightMode0
        {
            get => _isShowRightMode0;
            set
            {
                if (_isShowRightMode0 == value) return;
                _isShowRightMode0 = value;
                RaisePropertyChanged(nameof(IsShowRightMode0));
            }
        }

        private bool _isShowRightMode1;

        public bool IsShowRightMode1
        {
            get => _isShowRightMode1;
            set
            {
                if (_isShowRightMode1 == value) return;
                _isShowRightMode1 = value;
                RaisePropertyChanged(nameof(IsShowRightMode1));
            }
        }

        private bool _isShowRightMode2;

        public bool IsShowRightMode2
        {
            get => _isShowRightMode2;
            set
            {
                if (_isShowRightMode2 == value) return;
                _isShowRightMode2 = value;
                RaisePropertyChanged(nameof(IsShowRightMode2));
            }
        }

        private bool _isShowRightMode3;

        public bool IsShowRightMode3
        {
            get => _isShowRightMode3;
            set
            {
                if (_isShowRightMode3 == value) return;
                _isShowRightMode3 = value;
                RaisePropertyChanged(nameof(IsShowRightMode3));
            }
        }

        private bool _isShowRightMode4;

        public bool IsShowRightMode4
        {
            get => _isShowRightMode4;
            set
            {
                if (_isShowRightMode4 == value) return;
                _isShowRightMode4 = value;
                RaisePropertyChanged(nameof(IsShowRightMode4));
            }
        }

        private bool _isShowRightMode5;

        public bool IsShowRightMode5
        {
            get => _isShowRightMode5;
            set
            {
                if (_isShowRightMode5 == value) return;
                _isShowRightMode5 = value;
                RaisePropertyChanged(nameof(IsShowRightMode5));
            }
        }

        #endregion

        #endregion

        #region 左键参数

        private int _leftParams1;

        /// <summary>
        /// Each left param setter raises the commands bound to it, writes the value into the
        /// matching MixedParams slot (Params1 into index 0 through Params5 into index 4) and
        /// refreshes VibrationBind. It does not save, and it needs MixedParams to hold at least
        /// five values.
        /// </summary>
        public int LeftParams1
        {
            get => _leftParams1;
            set
            {
                if (_leftParams1 == value) return;
                _leftParams1 = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                RaisePropertyChanged(nameof(LeftVibSubCommand));
                RaisePropertyChanged(nameof(LeftVibAddCommand));
                RaisePropertyChanged(nameof(LeftParams1));
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0] = LeftParams1;
                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams2;

        public int LeftParams2
        {
            get => _leftParams2;
            set
            {
                if (_leftParams2 == value) return;
                _leftParams2 = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                RaisePropertyChanged(nameof(LeftParams2));
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1] = LeftParams2;
                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams3;

        public int LeftParams3
        {
            get => _leftParams3;
            set
            {
                if (_leftParams3 == value) return;
                _leftParams3 = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                RaisePropertyChanged(nameof(DragDeltaVibBeforeButtonCommand));
                RaisePropertyChanged(nameof(DragDeltaVibAfterButtonCommand));
                RaisePropertyChanged(nameof(LeftParams3));
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2] = LeftParams3;
                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams4;

        public int LeftParams4
        {
            get => _leftParams4;
            set
            {
                if (_leftParams4 == value) return;
                _leftParams4 = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                RaisePropertyChanged(nameof(LeftVibSubCommand));
                RaisePropertyChanged(nameof(LeftVibAddCommand));
                RaisePropertyChanged(nameof(DragDeltaVibBeforeButtonCommand));
                RaisePropertyChanged(nameof(DragDeltaVibAfterButtonCommand));
                RaisePropertyChanged(nameof(LeftParams4));
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3] = LeftParams4;
                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams5;

        public int LeftParams5
        {
            get => _leftParams5;
            set
            {
                if (_leftParams5 == value) return;
                _leftParams5 = value;
                RaisePropertyChanged(nameof(LeftAddCommand));
                RaisePropertyChanged(nameof(LeftSubCommand));
                RaisePropertyChanged(nameof(LeftParams5));
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4] = LeftParams5;
                UpdateLeftSpecialTriggerInfo();
            }
        }

        #endregion

        #region 右键参数

        private int _rightParams1;

        /// <summary>
        /// Right param setters follow the same pattern, writing into the right trigger's
        /// MixedParams.
        /// </summary>
        public int RightParams1
        {
            get => _rightParams1;
            set
            {
                if (_rightParams1 == value) return;
                _rightParams1 = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(RightVibSubCommand));
                RaisePropertyChanged(nameof(RightVibAddCommand));
                RaisePropertyChanged(nameof(RightParams1));
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0] = _rightParams1;
                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams2;

        public int RightParams2
        {
            get => _rightParams2;
            set
            {
                if (_rightParams2 == value) return;
                _rightParams2 = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(RightParams2));
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1] = _rightParams2;
                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams3;

        public int RightParams3
        {
            get => _rightParams3;
            set
            {
                if (_rightParams3 == value) return;
                _rightParams3 = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(DragDeltaVibRBeforeButtonCommand));
                RaisePropertyChanged(nameof(DragDeltaVibRAfterButtonCommand));
                RaisePropertyChanged(nameof(RightParams3));
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2] = _rightParams3;
                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams4;

        public int RightParams4
        {
            get => _rightParams4;
            set
            {
                if (_rightParams4 == value) return;
                _rightParams4 = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(RightVibSubCommand));
                RaisePropertyChanged(nameof(RightVibAddCommand));
                RaisePropertyChanged(nameof(DragDeltaVibRBeforeButtonCommand));
                RaisePropertyChanged(nameof(DragDeltaVibRAfterButtonCommand));
                RaisePropertyChanged(nameof(RightParams4));
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3] = _rightParams4;
                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams5;

        public int RightParams5
        {
            get => _rightParams5;
            set
            {
                if (_rightParams5 == value) return;
                _rightParams5 = value;
                RaisePropertyChanged(nameof(RightAddCommand));
                RaisePropertyChanged(nameof(RightSubCommand));
                RaisePropertyChanged(nameof(RightParams5));
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4] = _rightParams5;
                UpdateRightSpecialTriggerInfo();
            }
        }

        #endregion

        #region viewModel

        private ThemeModel themeModel;

        public ThemeModel ThemeModel
        {
            get => themeModel;
            set
            {
                if (Equals(themeModel, value)) return;
                themeModel = value;
                RaisePropertyChanged(nameof(ThemeModel));
            }
        }

        private bool _IsShowAutoTrigger;

        public bool IsShowAutoTrigger
        {
            get => _IsShowAutoTrigger;
            set
            {
                if (_IsShowAutoTrigger == value) return;
                _IsShowAutoTrigger = value;
                RaisePropertyChanged(nameof(IsShowAutoTrigger));
            }
        }

        private bool _IsShowNoAutoTrigger;

        public bool IsShowNoAutoTrigger
        {
            get => _IsShowNoAutoTrigger;
            set
            {
                if (_IsShowNoAutoTrigger == value) return;
                _IsShowNoAutoTrigger = value;
                RaisePropertyChanged(nameof(IsShowNoAutoTrigger));
            }
        }

        private bool _IsOpenAutoTrigger;

        /// <summary>
        /// Every change runs OperaterAutoTrigger, whether it comes from the user or from code such
        /// as UpdateGameTriggerInfo, CheckDownloadMod or ExecuteUnInstallModCmd.
        /// </summary>
        public bool IsOpenAutoTrigger
        {
            get => _IsOpenAutoTrigger;
            set
            {
                if (_IsOpenAutoTrigger == value) return;
                _IsOpenAutoTrigger = value;
                RaisePropertyChanged(nameof(IsOpenAutoTrigger));
                OperaterAutoTrigger();
            }
        }

        private bool _IsShowModInstallDir;

        public bool IsShowModInstallDir
        {
            get => _IsShowModInstallDir;
            set
            {
                if (_IsShowModInstallDir == value) return;
                _IsShowModInstallDir = value;
                RaisePropertyChanged(nameof(IsShowModInstallDir));
            }
        }

        private string _localGameInstallPath;

        /// <summary>
        /// Refreshes the local list when the new path differs from the mod's stored GamePath;
        /// GamePath itself is not changed here.
        /// </summary>
        public string LocalGameInstallPath
        {
            get => _localGameInstallPath;
            set
            {
                if (string.Equals(_localGameInstallPath, value, StringComparison.Ordinal)) return;
                _localGameInstallPath = value;
                RaisePropertyChanged(nameof(LocalGameInstallPath));
                if (ModInfo != null)
                    if (ModInfo.GamePath != _localGameInstallPath)
                        UpdateLocalTriggerInfo();
            }
        }

        private bool _IsShowUpgrade;

        public bool IsShowUpgrade
        {
            get => _IsShowUpgrade;
            set
            {
                if (_IsShowUpgrade == value) return;
                _IsShowUpgrade = value;
                RaisePropertyChanged(nameof(IsShowUpgrade));
            }
        }

        private bool _IsShowInstallMod;

        /// <summary>
        /// Also re-raises SelectedDirectoryCommand so that its binding is queried again when the
        /// install button appears or goes.
        /// </summary>
        public bool IsShowInstallMod
        {
            get => _IsShowInstallMod;
            set
            {
                if (_IsShowInstallMod == value) return;
                _IsShowInstallMod = value;
                RaisePropertyChanged(nameof(SelectedDirectoryCommand));
                RaisePropertyChanged(nameof(IsShowInstallMod));
            }
        }

        private bool _IsShowUnInstallMod;

        public bool IsShowUnInstallMod
        {
            get => _IsShowUnInstallMod;
            set
            {
                if (_IsShowUnInstallMod == value) return;
                _IsShowUnInstallMod = value;
                RaisePropertyChanged(nameof(IsShowUnInstallMod));
            }
        }

        private ObservableCollection<ModPlatformInfo> _modPlatformList;

        /// <summary>
        /// Raises SelPlatformCmd as well, so the platform buttons rebind when the list is replaced.
        /// </summary>
        public ObservableCollection<ModPlatformInfo> ModPlatformList
        {
            get => _modPlatformList;
            set
            {
                if (Equals(_modPlatformList, value)) return;
                _modPlatformList = value;
                RaisePropertyChanged(nameof(SelPlatformCmd));
                RaisePropertyChanged(nameof(ModPlatformList));
            }
        }

        public int SelPlatformIndex
        {
            get => _SelPlatformIndex;
            set
            {
                if (_SelPlatformIndex == value) return;
                _SelPlatformIndex = value;
                RaisePropertyChanged(nameof(SelPlatformIndex));
            }
        }

        private bool _isShowUpdate;

        public bool IsShowUpdate
        {
            get => _isShowUpdate;
            set
            {
                if (_isShowUpdate == value) return;
                _isShowUpdate = value;
                RaisePropertyChanged(nameof(IsShowUpdate));
            }
        }

        private bool _isShowScenes;

        public bool IsShowScenes
        {
            get => _isShowScenes;
            set
            {
                if (_isShowScenes == value) return;
                _isShowScenes = value;
                RaisePropertyChanged(nameof(IsShowScenes));
            }
        }

        private bool _IsRepair;

        /// <summary>
        ///     是否开启维修
        /// </summary>
        public bool IsRepair
        {
            get => _IsRepair;
            set
            {
                if (_IsRepair == value) return;
                _IsRepair = value;
                RaisePropertyChanged(nameof(IsRepair));
            }
        }

        private bool _IsShowTriggerModBox;

        public bool IsShowTriggerModBox
        {
            get => _IsShowTriggerModBox;
            set
            {
                if (_IsShowTriggerModBox == value) return;
                _IsShowTriggerModBox = value;
                RaisePropertyChanged(nameof(IsShowTriggerModBox));
            }
        }

        #endregion

        #region 滑动块

        private int rCenterLength;

        /// <summary>
        /// Slider positions. The Length values track curve points or vibration params, the
        /// ButtonLength values sit 12 below them, and each Length setter re-raises its drag
        /// command.
        /// </summary>
        public int RCenterLength
        {
            get => rCenterLength;
            set
            {
                if (rCenterLength == value) return;
                rCenterLength = value;
                RaisePropertyChanged(nameof(DragDeltaRAfterButtonCommand));
                RaisePropertyChanged(nameof(RCenterLength));
            }
        }

        private int rFrontLength;

        public int RFrontLength
        {
            get => rFrontLength;
            set
            {
                if (rFrontLength == value) return;
                rFrontLength = value;
                RaisePropertyChanged(nameof(DragDeltaRBeforeButtonCommand));
                RaisePropertyChanged(nameof(RFrontLength));
            }
        }

        private int rFrontButtonLength;

        public int RFrontButtonLength
        {
            get => rFrontButtonLength;
            set
            {
                if (rFrontButtonLength == value) return;
                rFrontButtonLength = value;
                RaisePropertyChanged(nameof(RFrontButtonLength));
            }
        }

        private int rCenterButtonLength;

        public int RCenterButtonLength
        {
            get => rCenterButtonLength;
            set
            {
                if (rCenterButtonLength == value) return;
                rCenterButtonLength = value;
                RaisePropertyChanged(nameof(RCenterButtonLength));
            }
        }

        private int rVibCenterLength;

        public int RVibCenterLength
        {
            get => rVibCenterLength;
            set
            {
                if (rVibCenterLength == value) return;
                rVibCenterLength = value;
                RaisePropertyChanged(nameof(DragDeltaVibRAfterButtonCommand));
                RaisePropertyChanged(nameof(RVibCenterLength));
            }
        }

        private int rVibFrontLength;

        public int RVibFrontLength
        {
            get => rVibFrontLength;
            set
            {
                if (rVibFrontLength == value) return;
                rVibFrontLength = value;
                RaisePropertyChanged(nameof(DragDeltaVibRBeforeButtonCommand));
                RaisePropertyChanged(nameof(RVibFrontLength));
            }
        }

        private int rVibFrontButtonLength;

        public int RVibFrontButtonLength
        {
            get => rVibFrontButtonLength;
            set
            {
                if (rVibFrontButtonLength == value) return;
                rVibFrontButtonLength = value;
                RaisePropertyChanged(nameof(RVibFrontButtonLength));
            }
        }

        private int rVibCenterButtonLength;

        public int RVibCenterButtonLength
        {
            get => rVibCenterButtonLength;
            set
            {
                if (rVibCenterButtonLength == value) return;
                rVibCenterButtonLength = value;
                RaisePropertyChanged(nameof(RVibCenterButtonLength));
            }
        }

        private int lCenterLength;

        public int LCenterLength
        {
            get => lCenterLength;
            set
            {
                if (lCenterLength == value) return;
                lCenterLength = value;
                RaisePropertyChanged(nameof(DragDeltaAfterButtonCommand));
                RaisePropertyChanged(nameof(LCenterLength));
            }
        }

        private int lCenterButtonLength;

        public int LCenterButtonLength
        {
            get => lCenterButtonLength;
            set
            {
                if (lCenterButtonLength == value) return;
                lCenterButtonLength = value;
                RaisePropertyChanged(nameof(LCenterButtonLength));
            }
        }

        private int lFrontLength;

        public int LFrontLength
        {
            get => lFrontLength;
            set
            {
                if (lFrontLength == value) return;
                lFrontLength = value;
                RaisePropertyChanged(nameof(DragDeltaBeforeButtonCommand));
                RaisePropertyChanged(nameof(LFrontLength));
            }
        }

        private int lFrontButtonLength;

        public int LFrontButtonLength
        {
            get => lFrontButtonLength;
            set
            {
                if (lFrontButtonLength == value) return;
                lFrontButtonLength = value;
                RaisePropertyChanged(nameof(LFrontButtonLength));
            }
        }

        private int lVibCenterLength;

        public int LVibCenterLength
        {
            get => lVibCenterLength;
            set
            {
                if (lVibCenterLength == value) return;
                lVibCenterLength = value;
                RaisePropertyChanged(nameof(DragDeltaVibAfterButtonCommand));
                RaisePropertyChanged(nameof(LVibCenterLength));
            }
        }

        private int lVibCenterButtonLength;

        public int LVibCenterButtonLength
        {
            get => lVibCenterButtonLength;
            set
            {
                if (lVibCenterButtonLength == value) return;
                lVibCenterButtonLength = value;
                RaisePropertyChanged(nameof(LVibCenterButtonLength));
            }
        }

        private int lVibFrontLength;

        public int LVibFrontLength
        {
            get => lVibFrontLength;
            set
            {
                if (lVibFrontLength == value) return;
                lVibFrontLength = value;
                RaisePropertyChanged(nameof(DragDeltaVibBeforeButtonCommand));
                RaisePropertyChanged(nameof(LVibFrontLength));
            }
        }

        private int lVibFrontButtonLength;

        public int LVibFrontButtonLength
        {
            get => lVibFrontButtonLength;
            set
            {
                if (lVibFrontButtonLength == value) return;
                lVibFrontButtonLength = value;
                RaisePropertyChanged(nameof(LVibFrontButtonLength));
            }
        }

        #endregion

        #region 滑动块事件

        /// <summary>
        /// The drag commands receive the thumb's DragDeltaEventArgs, and only HorizontalChange is
        /// used.
        /// </summary>
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaBeforeButtonCommand =>
            _DragDeltaBeforeButtonCommand ?? (_DragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));

        /// <summary>
        /// Moves the left curve's first point by the drag's horizontal change, truncated to int,
        /// then keeps it below Point1_X (at Point1_X - 1) and not under 0; Y and Zero follow X.
        /// Example: LFrontLength 40, Point1_X 100 and a change of +70.6 give 110, which becomes 99,
        /// with the button at 87. If Point1_X is 0, the first clamp gives -1 and the second gives
        /// 0. Nothing is saved until SliderDragCompletedCommand.
        /// </summary>
        private void ExecuteDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (int) (LFrontLength + e.HorizontalChange);

            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X >
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X)
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X =
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X - 1;
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X < 0)
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = 0;

            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y =
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero =
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));
            LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            LFrontButtonLength = LFrontLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRBeforeButtonCommand =>
            _DragDeltaRBeforeButtonCommand ?? (_DragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));

        /// <summary>
        /// Right-trigger copy of the first-point drag.
        /// </summary>
        private void ExecuteDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (int) (RFrontLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X >
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X)
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X =
                    gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X - 1;
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X < 0)
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = 0;

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y =
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero =
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            RFrontButtonLength = RFrontLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaAfterButtonCommand =>
            _DragDeltaAfterButtonCommand ?? (_DragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));

        /// <summary>
        /// Moves the left curve's second point. X is kept above Point0_X (raised to Point0_X + 1)
        /// and at most 255, and Y and End follow it. Example: LCenterLength 200 and a change of +80
        /// give 280, capped at 255, with the button at 243. With Point0_X at 60, a result of 30
        /// becomes 61.
        /// </summary>
        private void ExecuteDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = (int) (LCenterLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X <
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X)
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X =
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X + 1;
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X > 255)
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = 255;


            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y =
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.End =
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));
            LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            LCenterButtonLength = LCenterLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRAfterButtonCommand =>
            _DragDeltaRAfterButtonCommand ?? (_DragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));

        /// <summary>
        /// Right-trigger copy of the second-point drag.
        /// </summary>
        private void ExecuteDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = (int) (RCenterLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X <
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X)
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X =
                    gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X + 1;
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X > 255)
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = 255;

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y =
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.End =
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.RightTrigger.curve));
            RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;

            RCenterButtonLength = RCenterLength - 12;
        }


        private DelegateCommand _DragCompletedBeforeButtonCommand;

        public DelegateCommand DragCompletedBeforeButtonCommand =>
            _DragCompletedBeforeButtonCommand ?? (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));

        private void ExecuteDragCompletedBeforeButtonCommand()
        {
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibBeforeButtonCommand =>
            _DragDeltaVibBeforeButtonCommand ?? (_DragDeltaVibBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibBeforeButtonCommand));

        /// <summary>
        /// Moves the mode 5 left front vibration handle. LeftParams3 becomes LVibFrontLength plus
        /// the change, then is held between 0 and LeftParams4. Each assignment goes through the
        /// setter, so intermediate values also reach MixedParams and VibrationBind. Example:
        /// LVibFrontLength 50, LeftParams4 90 and a change of +60 give 110, then 90, with the
        /// button at 78.
        /// </summary>
        private void ExecuteDragDeltaVibBeforeButtonCommand(DragDeltaEventArgs e)
        {
            LeftParams3 = (int) (LVibFrontLength + e.HorizontalChange);
            if (LeftParams3 < 0) LeftParams3 = 0;
            if (LeftParams3 > LeftParams4) LeftParams3 = LeftParams4;
            LVibFrontLength = LeftParams3;
            LVibFrontButtonLength = LVibFrontLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibRBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibRBeforeButtonCommand =>
            _DragDeltaVibRBeforeButtonCommand ?? (_DragDeltaVibRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibRBeforeButtonCommand));

        /// <summary>
        /// Right-trigger copy, bounded by RightParams4.
        /// </summary>
        private void ExecuteDragDeltaVibRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            RightParams3 = (int) (RVibFrontLength + e.HorizontalChange);
            if (RightParams3 < 0) RightParams3 = 0;

            if (RightParams3 > RightParams4)
                RightParams3 = RightParams4;
            RVibFrontLength = RightParams3;
            RVibFrontButtonLength = RVibFrontLength - 12;
        }

        /// <summary>
        /// Places the right vibration handles from RightParams3 and RightParams4;
        /// UpdateRightSpecialTriggerInfo calls it in mode 5.
        /// </summary>
        public void UpdateRightVibDoubleUI()
        {
            RVibFrontLength = RightParams3;
            RVibFrontButtonLength = RVibFrontLength - 12;
            RVibCenterLength = RightParams4;
            RVibCenterButtonLength = RVibCenterLength - 12;
        }


        /// <summary>
        /// Places the left vibration handles from LeftParams3 and LeftParams4;
        /// UpdateLeftSpecialTriggerInfo calls it in mode 5.
        /// </summary>
        public void UpdateLeftVibDoubleUI()
        {
            LVibFrontLength = LeftParams3;
            LVibFrontButtonLength = LVibFrontLength - 12;
            LVibCenterLength = LeftParams4;
            LVibCenterButtonLength = LVibCenterLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibAfterButtonCommand =>
            _DragDeltaVibAfterButtonCommand ?? (_DragDeltaVibAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibAfterButtonCommand));

        /// <summary>
        /// Moves the left back vibration handle: LeftParams4 is capped at 255, then raised to
        /// LeftParams3 if below it. With LeftParams3 at 40, a result of 25 becomes 40.
        /// </summary>
        private void ExecuteDragDeltaVibAfterButtonCommand(DragDeltaEventArgs e)
        {
            LeftParams4 = (int) (LVibCenterLength + e.HorizontalChange);
            if (LeftParams4 > 255)
                LeftParams4 = 255;
            if (LeftParams4 < LeftParams3)
                LeftParams4 = LeftParams3;

            LVibCenterLength = LeftParams4;
            LVibCenterButtonLength = LVibCenterLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibRAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibRAfterButtonCommand =>
            _DragDeltaVibRAfterButtonCommand ?? (_DragDeltaVibRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibRAfterButtonCommand));

        /// <summary>
        /// Right-trigger copy of the back vibration drag.
        /// </summary>
        private void ExecuteDragDeltaVibRAfterButtonCommand(DragDeltaEventArgs e)
        {
            RightParams4 = (int) (RVibCenterLength + e.HorizontalChange);
            if (RightParams4 > 255)
                RightParams4 = 255;
            if (RightParams4 < RightParams3)
                RightParams4 = RightParams3;

            RVibCenterLength = RightParams4;

            RVibCenterButtonLength = RVibCenterLength - 12;
        }

        private DelegateCommand<string> _SliderDragCompletedCommand;

        public DelegateCommand<string> SliderDragCompletedCommand =>
            _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Persists the config once a slider drag ends, since the drag delta commands only change
        /// it in memory.
        /// </summary>
        private void ExecuteSliderDragCompletedCommand(string param)
        {
            FLog.d("UpdateConfig:ExecuteSliderDragCompletedCommand");
            _configManager?.UpdateConfig(gSelGameConfig);
        }

        #endregion

        #region 复选框

        private bool _IsLMode2Check;

        /// <summary>
        /// Checkbox for mode 2: checked writes 1 into LeftParams5 and unchecked writes 0, then the
        /// config is saved. The mode setter sets it from LeftParams5 == 1, so a LeftParams5 other
        /// than 0 or 1 becomes 0 only when that flips the checkbox.
        /// </summary>
        public bool IsLMode2Check
        {
            get => _IsLMode2Check;
            set
            {
                if (_IsLMode2Check == value) return;
                _IsLMode2Check = value;
                RaisePropertyChanged(nameof(IsLMode2Check));
                LeftParams5 = Convert.ToInt32(IsLMode2Check);
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsLMode3Check;

        /// <summary>
        /// Same mapping for mode 3 onto LeftParams5.
        /// </summary>
        public bool IsLMode3Check
        {
            get => _IsLMode3Check;
            set
            {
                if (_IsLMode3Check == value) return;
                _IsLMode3Check = value;
                RaisePropertyChanged(nameof(IsLMode3Check));
                LeftParams5 = Convert.ToInt32(IsLMode3Check);
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsRMode2Check;

        /// <summary>
        /// The right-trigger checkboxes map onto RightParams5 the same way.
        /// </summary>
        public bool IsRMode2Check
        {
            get => _IsRMode2Check;
            set
            {
                if (_IsRMode2Check == value) return;
                _IsRMode2Check = value;
                RaisePropertyChanged(nameof(IsRMode2Check));
                RightParams5 = Convert.ToInt32(IsRMode2Check);
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsRMode3Check;

        public bool IsRMode3Check
        {
            get => _IsRMode3Check;
            set
            {
                if (_IsRMode3Check == value) return;
                _IsRMode3Check = value;
                RaisePropertyChanged(nameof(IsRMode3Check));
                RightParams5 = Convert.ToInt32(IsRMode3Check);
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        #endregion
    }
}
