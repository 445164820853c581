/*
 * Drives a gamepad's trigger settings page. UpdatePageData loads the selected game's saved trigger
 * mapping into bindable properties. The user then picks one of six auto-trigger modes per trigger,
 * steps or drags its parameters, and manages an optional game mod: install, update, uninstall,
 * folder, platform and on/off. Every parameter setter writes straight into gSelGameConfig's
 * MixedParams and, in mode 5, into VibrationBind; the config manager saves only from the step
 * commands, checkbox setters, mode changes and drag completion. UpdatePageData sets
 * CurrentLeftMode/CurrentRightMode before the mode indexes so the mode setters keep saved params
 * instead of loading defaults. Mod state lives in ModInfo and a GameModService built from it, and
 * IsOpenAutoTrigger's setter runs OperaterAutoTrigger, which serialises ModInfo and applies it
 * through GamePadTriggerService.
 */
using TorsaRa.Assets.Localization.Language;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.Common.Utils;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Database;
using LibCommon;
using LibCommon.Model;
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using System.Windows;
using TorsaRa.Views.Dialog.Windwos;
using LibCommon.Enums;
using Prism.Commands;
using System.Windows.Documents;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    /// <summary>
    /// For Switch 240hz 长条扳机调度
    /// </summary>
    public class TriggerK1ViewModel : BaseGamePadModel
    {
        //默认MOD触发参数（L+R）
        public static byte[,] defaultModeParamsNew = new byte[,]
        {
             {0,0,0,0,0}, //无模式
             {0,30,0,0,0}, //单点触发
             {0,1,50,15,1}, //敏感触发
             {50,30,1,0,1}, //弹跳触发
             {80,255,0,1,0}, //连点触发
             {1,10,1,90,0} //震动触发
        };


       
        /// <summary>
        /// 默认震动滤波
        /// </summary>
        public static int defaultTriggerFilter = 10;
        /// <summary>
        /// 默认震动缩放
        /// </summary>
        public static int defaultTriggerScale = 50;


        /// <summary>
        /// Shared instance; getInstance creates one on first use, and the constructor also stores
        /// every new object here, so the most recently constructed view model is the one other code
        /// reaches.
        /// </summary>
        public static TriggerK1ViewModel instance;

        /// <summary>
        /// Returns the shared view model, constructing it only when none exists yet; a construction
        /// made anywhere else replaces it because the constructor overwrites instance.
        /// </summary>
        public static TriggerK1ViewModel getInstance()
        {
            if (instance==null)
            {
                instance = new TriggerK1ViewModel();
            }
            return instance;
        }

        /// <summary>
        /// Mods matched for the selected game, copied from LocalIndexViewModel in UpdatePageData;
        /// ExecuteSelPlatformCmd picks ModInfo from this list by Platform, so it is null until
        /// UpdatePageData has reached that step.
        /// </summary>
        public List<GameListTriggerModel> MatchModList;

        #region 相关窗口

        /// <summary>
        /// 高级设置
        /// </summary>
        public WindowWebNotice WebNoticeWindow;

        #endregion

        #region Game相关命令

        /// <summary>
        /// Command backing fields are filled lazily by their properties, so each command object is
        /// built on first binding and the same object is reused afterwards.
        /// </summary>
        private DelegateCommand _InstallModCmd;
        /// <summary>
        /// Service constructed with the current ModInfo and rebuilt whenever ModInfo changes
        /// (UpdatePageData, ExecuteSelPlatformCmd); it answers install and update state, supplies
        /// the game path and shows the success and error messages. Several commands call it without
        /// a null check, so it has to exist before they run.
        /// </summary>
        private GameModService gameModSer;
        private DelegateCommand _UpdateModCmd;
        private DelegateCommand _UnInstallModCmd;
        private DelegateCommand _SelectedDirectoryCommand;
        private DelegateCommand<object> _SelPlatformCmd;
        private DelegateCommand<string> _LeftAddCommand;
        private DelegateCommand<string> _LeftSubCommand;
        private DelegateCommand<string> _rightAddCommand;
        private DelegateCommand<string> _rightSubCommand;
        private DelegateCommand<string> _LeftVibSubCommand;
        private DelegateCommand<string> _LeftVibAddCommand;
        private DelegateCommand<string> _rightVibSubCommand;
        private DelegateCommand<string> _rightVibAddCommand;
        private DelegateCommand _helpCmd;

        #endregion

        //兼容问题反馈链接
        private DelegateCommand _commentCmd;
        //游戏兼容列表
        private DelegateCommand _adaptListCmd;
        
        //模式触发类型
        private DelegateCommand<string> _TriggerTypeCmd;

        /// <summary>
        /// The mod record shown on the page; null means no mod is chosen for the game, which
        /// UpdateGameTriggerInfo turns into the no-auto-trigger view.
        /// </summary>
        private GameListTriggerModel _modInfo;
        /// <summary>
        /// 游戏mod
        /// </summary>
        public GameListTriggerModel ModInfo
        {
            get { return _modInfo; }
            set
            {
                if (Equals(_modInfo, value)) return;
                _modInfo = value;
                // Besides its own change notice, four command properties are re-notified so their
                // bindings are read again after the mod switches.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UnInstallModCmd)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDirectoryCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HelpCmd)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TriggerTypeCmd)));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The selected game's config taken from BaseSwitchModel; every param, mode and curve
        /// setter writes into its TriggerMapping directly, and UpdateConfig is always handed this
        /// same object.
        /// </summary>
        private GameConfig gSelGameConfig;

        private GamepadConfigBean.TriggerMappingBean _currentTriggerMapping;

        /// <summary>
        /// Exposes the loaded TriggerMapping for binding; only UpdatePageData assigns it, and
        /// assigning an equal value raises nothing.
        /// </summary>
        public GamepadConfigBean.TriggerMappingBean CurrentTriggerMapping
        {
            get => _currentTriggerMapping;
            private set
            {
                if (Equals(_currentTriggerMapping, value)) return;
                _currentTriggerMapping = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentTriggerMapping)));
            }
        }

        public TriggerK1ViewModel()
        {
            instance = this;
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;
            // The backing field starts at 0, so assigning 1 runs the setter, which calls
            // ChangeTabBox and shows the custom box.
            SelectedModBoxIndex = 1;
            // Assigning 0 matches the field's default, so the setter returns early without
            // touching the panels.
            SelectedTriggerTypeIndex = 0;
            ModPlatformList = new ObservableCollection<ModPlatformInfo>();

            // Both tab layouts are computed explicitly here so the visibility flags are set even
            // where an index setter returned early.
            ChangeTabBox();
            ChangeTriggerTabBox();
        }

        /// <summary>
        /// Scratch copies of the saved MixedParams, ten slots each, filled by UpdatePageData with
        /// Array.Copy; only as many values as both arrays hold are copied, so a longer saved array
        /// is cut at ten and a shorter one leaves the later slots as they were.
        /// </summary>
        public int[] LeftTmpParams = new int[10];
        public int[] RightTmpParams = new int[10];

        /// <summary>
        /// 左扳机触发模式
        /// </summary>
        public int CurrentLeftMode = -1;

        /// <summary>
        /// 右扳机触发模式
        /// </summary>
        public int CurrentRightMode = -1;

        /// <summary>
        /// Mode last loaded or saved per trigger, -1 before any load; the mode setters call
        /// UpdateConfig only when the newly selected mode differs from it.
        /// </summary>
        public int LastLeftTriggerMode = -1;
        public int LastRightTriggerMode = -1;

        /// <summary>
        /// 切换mod
        /// </summary>
        /// <param name="triggerMapping"></param>
        public async void UpdatePageData(GamepadConfigBean.TriggerMappingBean triggerMapping)
        {
            // Loads the page from BaseSwitchModel's current game config; the main body runs only
            // when that config exists and the left trigger has MixedParams, otherwise the page
            // keeps its previous values. Being async void, callers get no completion signal.
            try
            {
                UpdateThemeColor();
                // Clearing ModInfo first means the UpdateGameTriggerInfo call further down shows
                // the no-mod state; a mod is chosen later through SelPlatformCmd.
                ModInfo = null;

                // The mod box is hidden when the page mode is "switch" and shown for every other
                // page mode.
                if (TorsaRa.Common.DataManager.UniqueData.PageMode == "switch")
                {
                    IsShowTriggerModBox = false;
                }
                else
                {
                    IsShowTriggerModBox = true;
                }


                gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;

                if (gSelGameConfig != null && gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams != null)
                {
                    // Seeding the last-mode fields with the saved modes makes the mode setters
                    // below see no change of mode, so loading does not save the config again.
                    LastLeftTriggerMode = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                    LastRightTriggerMode = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;

                    #region 扳机调度滑动块宽度设置
                    if (gSelGameConfig.Config.TriggerMapping.RightTrigger != null)
                    {
                        // Slider geometry follows the curve points: the bar length is the point's
                        // X and its handle offset is 12 less, e.g. Point0_X 40 gives RFrontLength
                        // 40 and RFrontButtonLength 28.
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
                    #endregion

                    CurrentTriggerMapping = gSelGameConfig.Config.TriggerMapping;

                    FLog.d("LeftTmpParams:" + LeftTmpParams.Length);
                    FLog.d("RightTmpParams:" + RightTmpParams.Length);
                    // Copies as many values as both arrays hold: with ten scratch slots and five
                    // saved params, leftLength is 5 and slots 5 to 9 keep their earlier contents.
                    int leftLength = Math.Min(LeftTmpParams.Length,
                        gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams.Length);
                    Array.Copy(gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams, 0, (Array)LeftTmpParams, 0,
                        leftLength);
                    int rightLength = Math.Min(RightTmpParams.Length,
                        gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams.Length);
                    Array.Copy(gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams, 0,
                        (Array)RightTmpParams, 0, rightLength);

                    // The saved scale and filter are read first, because the param setters below
                    // rewrite VibrationBind while the previous mode is still selected.
                    int savedLeftScale = 0, savedLeftFilter = 0, savedRightScale = 0, savedRightFilter = 0;
                    // Only mode 5 keeps scale and filter; for other modes the zeros stay unused,
                    // because the restore below is gated on mode 5 as well.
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

                    ///从保存加载值
                    LeftParams1 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0];
                    LeftParams2 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1];
                    LeftParams3 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2];
                    LeftParams4 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3];
                    LeftParams5 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4];

                    // Each param setter writes its value back into the same MixedParams slot it
                    // came from and then runs the trigger's special-info update, which at this
                    // point still sees the previously selected mode.
                    RightParams1 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0];
                    RightParams2 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1];
                    RightParams3 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2];
                    RightParams4 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3];
                    RightParams5 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4];

                    // CurrentLeftMode is set before SelectedLeftTriggerModeIndex on purpose: the
                    // mode setter loads defaultModeParamsNew only when CurrentLeftMode differs
                    // from the new index, so this order keeps the saved params just assigned
                    // instead of replacing them with defaults.
                    CurrentLeftMode = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                    CurrentRightMode = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;

                    // Restored once the saved mode is known; the scale and filter setters reach
                    // VibrationBind only if the selected index is already 5, and the mode setter
                    // below writes them again after it becomes 5.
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


                    // If the saved mode equals the index already selected, the setter returns at
                    // once; otherwise it writes Mode, forces LeftParams3 for modes 1 and 4, syncs
                    // the mode 2/3 checkboxes and shows the matching mode box.
                    SelectedLeftTriggerModeIndex = CurrentLeftMode;
                    SelectedRightTriggerModeIndex = CurrentRightMode;

                    // ModInfo is still null here, so the service is built without a mod and
                    // UpdateGameTriggerInfo takes its no-mod branch.
                    gameModSer = new GameModService(ModInfo);
                    UpdateGameTriggerInfo();
                    // The platforms of the selected game's mods, as the local page matched them
                    // (GetSelGameMod); SelPlatformCmd takes the mod of the platform chosen.
                    MatchModList = LocalIndexViewModel.GetInstance()?.MatchModList?.ToList() ?? new List<GameListTriggerModel>();
                    // Each matched mod's Platform is mapped through ModPlatformDic.GetPlatforms
                    // and null results are dropped, so the list can be shorter than MatchModList.
                    ModPlatformList = new ObservableCollection<ModPlatformInfo>(MatchModList.Select(t => ModPlatformDic.GetPlatforms(t.Platform)).Where(t => t != null));
                }
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Reloads the theme and points the trigger background at the product folder named by the
        /// selected device's ResName, e.g. ResName "abc" gives
        /// /Assets/Resources/product/abc/trigger_bg.jpg.
        /// </summary>
        public void UpdateThemeColor()
        {
            ThemeModel = ThemeUtils.GetThemeInfo();
            string resName = TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo?.ResName;
            TriggerBgPic = $"/Assets/Resources/product/{resName}/trigger_bg.jpg";
        }

        /// <summary>
        /// 更新游戏触发中配置状态
        /// </summary>
        public void UpdateGameTriggerInfo()
        {
            // Recomputes every mod-panel flag from ModInfo and gameModSer, so it has to run after
            // gameModSer is rebuilt for the current ModInfo, as UpdatePageData and
            // ExecuteSelPlatformCmd do. Exceptions are logged locally and sent to the server log.
            try
            {
                // Exactly one of the auto and no-auto views is shown; without a mod the method
                // stops right after this choice.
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
                {
                    return;
                }
                
                if (ModInfo != null)
                {
                    // An empty stored path is filled from the service once and then kept on
                    // ModInfo.
                    if (string.IsNullOrEmpty(ModInfo.GamePath))
                    {
                        ModInfo.GamePath = gameModSer?.GetGamePath();
                    }

                    // LocalGameInstallPath now equals ModInfo.GamePath, so its setter does not
                    // share the record again.
                    LocalGameInstallPath = ModInfo?.GamePath;
                    // Assigning IsOpenAutoTrigger runs OperaterAutoTrigger whenever the value
                    // differs from the current one, so loading a mod whose IsOpen differs from the
                    // switch state applies that mod's config at once.
                    IsOpenAutoTrigger = ModInfo != null && ModInfo.IsOpen;
                    IsShowModInstallDir = ModInfo != null && ModInfo.IsAllowSelectDir == 1;
                    IsShowUpgrade = gameModSer.IsModUpdate();
                    bool isNeedDownloadMod = ModInfo != null && ModInfo.IsNeedDownMod == 1;
                    // Install and uninstall buttons appear only for mods that need a download, and
                    // then exactly one of the pair is visible; other mods show neither.
                    if (isNeedDownloadMod)
                    {
                        IsShowInstallMod = !gameModSer.IsInstallMod();
                        IsShowUnInstallMod = !IsShowInstallMod;
                    }
                    else
                    {
                        IsShowInstallMod = false;
                        IsShowUnInstallMod = false;
                    }
                
                    IsShowUpdate = !string.IsNullOrEmpty(ModInfo?.Update);
                    IsShowScenes = !string.IsNullOrEmpty(ModInfo?.Scenes);
                    // In "switch" page mode the custom box is selected; elsewhere the mod's
                    // TriggerType value becomes the tab index, and 0 shows the auto box through
                    // ChangeTabBox.
                    if (TorsaRa.Common.DataManager.UniqueData.PageMode == "switch")
                    {
                        SelectedModBoxIndex = 1;
                    }
                    else
                    {
                        SelectedModBoxIndex = (int)ModInfo?.TriggerType;
                    }

                    IsRepair = ModInfo != null && ModInfo.IsRepair;
                }

            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
        }

        private string _triggerBgPic;

        /// <summary>
        /// Background image path set by UpdateThemeColor; compared ordinally so only a real text
        /// change raises a notice.
        /// </summary>
        public string TriggerBgPic
        {
            get { return _triggerBgPic; }
            set
            {
                if (String.Equals(_triggerBgPic, value, StringComparison.Ordinal)) return;
                _triggerBgPic = value;
                RaisePropertyChanged();
            }
        }

        private int _selectedModBoxIndex;

        /// <summary>
        /// Tab index for the mod box; every change re-runs ChangeTabBox so the two box flags follow
        /// it.
        /// </summary>
        public int SelectedModBoxIndex
        {
            get { return _selectedModBoxIndex; }
            set
            {
                if (_selectedModBoxIndex == value) return;
                _selectedModBoxIndex = value;
                RaisePropertyChanged();
                ChangeTabBox();
            }
        }

        /// <summary>
        /// 改变界面显示
        /// </summary>
        public void ChangeTabBox()
        {
            // Index 0 shows the auto-trigger box; every other value, including the 1 set by the
            // constructor, shows the custom box.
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

        /// <summary>
        /// 调整预设模式盒子位置（目前手动调整，影响位置逻辑）
        /// </summary>
        public void ChangeTriggerTabBox()
        {
            // Index 0 shows the left trigger panel and any other value the right one, so this
            // method never leaves both flags true.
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
        /// 左扳机触发模式
        /// </summary>
        public void ChangeLeftTriggerModeBox()
        {
            // All six flags are cleared first so only the selected mode's box stays visible; an
            // index outside 0 to 5 leaves every box hidden.
            IsShowLeftMode0 = false;
            IsShowLeftMode1 = false;
            IsShowLeftMode2 = false;
            IsShowLeftMode3 = false;
            IsShowLeftMode4 = false;
            IsShowLeftMode5 = false;

            if (SelectedLeftTriggerModeIndex == 0)
            {
                IsShowLeftMode0 = true;
            }
            else if (SelectedLeftTriggerModeIndex == 1)
            {
                IsShowLeftMode1 = true;
            }
            else if (SelectedLeftTriggerModeIndex == 2)
            {
                IsShowLeftMode2 = true;
            }
            else if (SelectedLeftTriggerModeIndex == 3)
            {
                IsShowLeftMode3 = true;
            }
            else if (SelectedLeftTriggerModeIndex == 4)
            {
                IsShowLeftMode4 = true;
            }
            else if (SelectedLeftTriggerModeIndex == 5)
            {
                IsShowLeftMode5 = true;
            }

        }
        /// <summary>
        /// 右扳机触发模式
        /// </summary>
        public void ChangeRightTriggerModeBox()
        {
            // Same scheme as the left side: clear all six, then show the box for
            // SelectedRightTriggerModeIndex, or none for an index outside 0 to 5.
            IsShowRightMode0 = false;
            IsShowRightMode1 = false;
            IsShowRightMode2 = false;
            IsShowRightMode3 = false;
            IsShowRightMode4 = false;
            IsShowRightMode5 = false;

            if (SelectedRightTriggerModeIndex == 0)
            {
                IsShowRightMode0 = true;
            }
            else if (SelectedRightTriggerModeIndex == 1)
            {
                IsShowRightMode1 = true;
            }
            else if (SelectedRightTriggerModeIndex == 2)
            {
                IsShowRightMode2 = true;
            }
            else if (SelectedRightTriggerModeIndex == 3)
            {
                IsShowRightMode3 = true;
            }
            else if (SelectedRightTriggerModeIndex == 4)
            {
                IsShowRightMode4 = true;
            }
            else if (SelectedRightTriggerModeIndex == 5)
            {
                IsShowRightMode5 = true;
            }


        }


        
        /// <summary>
        /// 共享
        /// </summary>
        public void UpdateLocalTriggerInfo()
        {
            // Delegates to LocalIndexViewModel; callers use it right after changing ModInfo fields
            // such as IsOpen, GamePath or TriggerType.
            LocalIndexViewModel.GetInstance().UpdateLocalTriggerGameFull();
        }

        /// <summary>
        /// Decides whether switching the auto trigger on needs a mod download. The checks run in
        /// order: no download needed, under repair (shows an error), already installed; only then
        /// does ModUtils choose between installing again and switching the auto trigger back off.
        /// </summary>
        public void CheckDownloadMod()
        {
            if (ModInfo.IsNeedDownMod == 0)
            {
                return;
            }
        
            if (ModInfo.IsRepair)
            {
                gameModSer.ShowError("维护中...");
                return;
            }

            if (gameModSer.IsInstallMod())
            {
                return;
            }

            bool isNeedDownload = TorsaRa.Common.Utils.ModUtils.IsNeedDownloadMod(ModInfo);
            if (isNeedDownload)
            {
                //重新下载mod
                ExecuteInstallModCmd();
            }
            else
            {
                // Setting the flag to false re-enters OperaterAutoTrigger through the setter and
                // runs its off branch.
                IsOpenAutoTrigger = false;
            }
        }

        /// <summary>
        /// 操作触发开关事件
        /// </summary>
        public void OperaterAutoTrigger()
        {
            // Runs from the IsOpenAutoTrigger setter each time the switch changes. Off: records
            // IsOpen false, shares it and applies the serialised ModInfo. On: checks repair and
            // download state, may show the notice, copies both triggers' saved mode and five
            // params into ModInfo, then shares and applies it.
            if (ModInfo == null)
            {
                return;
            }
        
            if (ModInfo.IsVibration == 1)
            {
                // For mods flagged for vibration a temporary vibration binding is sent first: the
                // mod's VibType when switching on, bind type 0 when switching off, with the mod's
                // params, filter and PWM scale either way.
                TriggerVibModel vibModel = new TriggerVibModel();
                if (IsOpenAutoTrigger)
                {
                    vibModel.BindType = (TriggerVibBindType)ModInfo.VibType;
                }
                else
                {
                    vibModel.BindType = 0;
                }

                vibModel.BindParams = ModInfo.VibParams;
                vibModel.VibFilter = (byte)ModInfo.VibFilter;
                vibModel.PwmScal = ModInfo.PwmScal;
                gameModSer.SendTmpVibTrigger(vibModel);
            }

            if (!IsOpenAutoTrigger)
            {
                ModInfo.IsOpen = IsOpenAutoTrigger;
                UpdateLocalTriggerInfo();
                // ModInfo is serialised to JSON with Newtonsoft and handed to
                // GamePadTriggerService, so fields set just before this line are part of what is
                // applied.
                string modConfJson = Newtonsoft.Json.JsonConvert.SerializeObject(ModInfo);
                GamePadTriggerService.ApplyModConfig(modConfJson);
            }
            else
            {
                if (ModInfo.IsNeedDownMod == 1)
                {
                    if (ModInfo.IsRepair)
                    {
                        // Resetting the flag re-enters this method through the setter, which runs
                        // the off branch and applies the config with IsOpen false before this call
                        // returns.
                        IsOpenAutoTrigger = false;
                        gameModSer.ShowError("维护中...");
                        return;
                    }

                    // CheckDownloadMod can switch the flag off; the rest of this branch then still
                    // runs with IsOpenAutoTrigger false, so the notice is skipped and IsOpen is
                    // stored as false.
                    CheckDownloadMod();
                }

                // The notice opens only on a first switch-on: ModInfo.IsOpen still holds the
                // previous value here and must be false, the mod needs a notice picture and the
                // service must allow showing it.
                if (IsOpenAutoTrigger && !ModInfo.IsOpen &&
                    !string.IsNullOrEmpty(ModInfo.NoticePicUrl) && gameModSer.IsShowNotice())
                {
                    OpenHelpWindow();
                }

                if (ModInfo != null) ModInfo.IsOpen = IsOpenAutoTrigger;
                if (ModInfo != null && IsOpenAutoTrigger != ModInfo.IsOpen)
                {
                    UpdateLocalTriggerInfo();
                }

                // Modes and params come from the saved config rather than the page properties,
                // which the param setters keep in step. E.g. left mode 3 with MixedParams
                // {50,30,1,0,1} becomes mode 3 with params1 to params5 = 50, 30, 1, 0, 1.
                ModInfo.LeftTrigger = new TriggerInfo()
                {
                    mode = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode,
                    params1 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0],
                    params2 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1],
                    params3 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2],
                    params4 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3],
                    params5 = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4]
                };
                ModInfo.RightTrigger = new TriggerInfo()
                {
                    mode = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode,
                    params1 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0],
                    params2 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1],
                    params3 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2],
                    params4 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3],
                    params5 = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4]
                };
                UpdateLocalTriggerInfo();

                string modConfJson = Newtonsoft.Json.JsonConvert.SerializeObject(ModInfo);
                GamePadTriggerService.ApplyModConfig(modConfJson);
                // When the device is in DInput mode it is asked to switch to XInput after the mod
                // config has been applied.
                if (TorsaRa.Common.DataManager.UniqueData.IsDInput())
                {
                    GamePadModeService.SwitchMode("XInput");
                }
            }
        }

        /// <summary>
        /// 打开帮助窗口
        /// </summary>
        public void OpenHelpWindow()
        {
            // Opens the notice non-modally, owned by the main window and placed 78 units below and
            // 226 to the right of its top-left corner; it reads ModInfo's NoticePicUrl and Id, so
            // a mod has to be selected.
            WebNoticeWindow = new WindowWebNotice(this.ModInfo.NoticePicUrl,this.ModInfo.Id,true);
            WebNoticeWindow.Owner = System.Windows.Application.Current.MainWindow;
            WebNoticeWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            WebNoticeWindow.Top = System.Windows.Application.Current.MainWindow.Top + 78;
            WebNoticeWindow.Left = System.Windows.Application.Current.MainWindow.Left + 226;
            WebNoticeWindow.Show();
        }
        /// <summary>
        /// Also called directly by CheckDownloadMod; as an async void handler its caller does not
        /// wait for the install to finish.
        /// </summary>
        public DelegateCommand InstallModCmd => _InstallModCmd ?? (_InstallModCmd = new DelegateCommand(ExecuteInstallModCmd));

        private async void ExecuteInstallModCmd()
        {
            // A mod under repair is refused before any install starts.
            if (ModInfo.IsRepair)
            {
                gameModSer.ShowError("维护中...");
                return;
            }

            bool installRes = await gameModSer.InstallMod();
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

            // Clears the main window's loading indicator once the install attempt has finished,
            // whether it succeeded or failed.
            MainWindowViewModel.GetInstance().UpdateLoading(false, "");
        }


        public DelegateCommand UpdateModCmd => _UpdateModCmd ?? (_UpdateModCmd = new DelegateCommand(ExecuteUpdateModCmd));

        private async void ExecuteUpdateModCmd()
        {
            // Reinstalls only when the service reports an update; on success the upgrade button is
            // hidden, and when no update is reported the command does nothing.
            if (gameModSer.IsModUpdate())
            {
                bool installRes = await gameModSer.InstallMod();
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

        public DelegateCommand UnInstallModCmd => _UnInstallModCmd ?? (_UnInstallModCmd = new DelegateCommand(ExecuteUnInstallModCmd));

        /// <summary>
        /// Removes the installed mod. On success it flips the buttons back to install, turns the
        /// switch off (which applies the off config through OperaterAutoTrigger), stores IsOpen
        /// false and shares the record; a failed uninstall leaves the page as it was.
        /// </summary>
        private void ExecuteUnInstallModCmd()
        {
            if (ModInfo == null)
            {
                gameModSer.ShowError("该游戏不支持Mod");
                return;
            }

            bool res = gameModSer.UnInstallMod();
            if (res)
            {
                IsShowInstallMod = true;
                IsShowUnInstallMod = false;
                IsOpenAutoTrigger = false;
                ModInfo.IsOpen = false;
                UpdateLocalTriggerInfo();
            }
        }

        public DelegateCommand SelectedDirectoryCommand =>
            _SelectedDirectoryCommand ?? (_SelectedDirectoryCommand = new DelegateCommand(ExecuteSelectedDirectoryCommand));

        /// <summary>
        /// Lets the user pick the game folder, starting the dialog at the current GamePath when one
        /// is set; cancelling changes nothing.
        /// </summary>
        private void ExecuteSelectedDirectoryCommand()
        {
            try
            {
                FolderBrowserDialog dialog = new FolderBrowserDialog();
                dialog.Description = "Lannomex Trigger";
                dialog.ShowNewFolderButton = false;
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;

                if (!string.IsNullOrEmpty(ModInfo.GamePath))
                {
                    dialog.SelectedPath = ModInfo.GamePath;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        //卸载旧mod
                        if (gameModSer.IsInstallMod())
                        {
                            // The mod installed under the old folder is removed first, which also
                            // switches the auto trigger off.
                            ExecuteUnInstallModCmd();
                        }
                        
                        string dirPath = dialog.SelectedPath;
                        
                        // This assignment is made while ModInfo.GamePath still holds the old path,
                        // so the setter shares the change. The mod's path is then updated, shared
                        // again and the page is refreshed.
                        LocalGameInstallPath = dirPath;
                        ModInfo.GamePath = dirPath;
                        UpdateLocalTriggerInfo();
                        // Re-evaluates install and update state, now against the new folder.
                        UpdateGameTriggerInfo();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while opening the dialog are logged with message and stack trace.
                FLog.d("Adapt Trigger Selected Directory Exception:" + ex.Message + " Error StackTrace:" + ex.StackTrace);
                FLog.LogException(ex);
            }
        }
        //选择平台命令
        public DelegateCommand<object> SelPlatformCmd =>
            _SelPlatformCmd ?? (_SelPlatformCmd = new DelegateCommand<object>(ExecuteSelPlatformCmd));

        /// <summary>
        /// Backing field for SelPlatformIndex, starting at 1.
        /// </summary>
        int _SelPlatformIndex = 1;
        private void ExecuteSelPlatformCmd(object index)
        {
            // The command parameter has to be a boxed int matching a ModPlatformInfo.Index; the
            // unboxing cast throws for any other type.
            int plt = (int)index;
            //更新已选中平台mod
            ModPlatformInfo platInfo = ModPlatformList.FirstOrDefault(t => t.Index == plt);
            // An unknown index leaves the current mod, service and stored platform untouched.
            if (platInfo != null)
            {
                platInfo.IsSelected = true; //设置选中
                // The first mod whose Platform matches becomes ModInfo; if none matches, ModInfo
                // becomes null and the panel switches to its no-mod view.
                ModInfo = MatchModList.FirstOrDefault(t => t.Platform == platInfo.Platform);
                // As UpdatePageData ends: the service and the mod panel follow the chosen mod.
                gameModSer = new GameModService(ModInfo);
                UpdateGameTriggerInfo();

                // The chosen platform is stored for the game currently selected in
                // LocalIndexViewModel.
                TorsaRa.Common.Database.GameConfigDb.SetModPlatform(LocalIndexViewModel.GetInstance().SelectGameModel, platInfo.Platform);

            }
        }

        /// <summary>
        /// 左扳机参数增加
        /// </summary>
        public DelegateCommand<string> LeftAddCommand => _LeftAddCommand ??
                                                         (_LeftAddCommand = new DelegateCommand<string>(ExecuteLeftAddCommand));

        /// <summary>
        /// 左扳机参数1
        /// </summary>
        /// <param name="parm"></param>
        public void ExecuteLeftAddCommand(string parm)
        {
            // parm picks the field to raise by one, with limits set by the mode: "0" is LeftScale
            // up to 200 in mode 5, LeftParams1 up to 200 in mode 4 and 192 otherwise; "1" is
            // LeftFilter in mode 5, else LeftParams2, both to 255; "2" is LeftParams3 to 255; "3"
            // is LeftParams4 to 200 in mode 5, else 255; "4" is LeftParams5 to 255. Any other
            // string changes nothing, yet the config is still saved.
            if (parm == "0")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftScale < 200) LeftScale++;
                }
                else if (SelectedLeftTriggerModeIndex == 4)
                {
                    // E.g. in mode 4 LeftParams1 at 199 rises to 200 and stops there, while in
                    // other modes below 5 a value of 192 or more is not raised at all.
                    if (LeftParams1 < 200) LeftParams1++;
                }
                else
                {
                    if (LeftParams1 < 192) LeftParams1++;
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
         
            }else if (parm == "2")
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
            // Each click saves the whole game config through the config manager; the setter has
            // already written the value into MixedParams or VibrationBind.
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        /// <summary>
        /// 左扳机参数减
        /// </summary>
        public DelegateCommand<string> LeftSubCommand => _LeftSubCommand ??
                                                         (_LeftSubCommand = new DelegateCommand<string>(ExecuteLeftLeftSubCommand));

        /// <summary>
        /// 左扳机参数减
        /// </summary>
        /// <param name="parm"></param>
        public void ExecuteLeftLeftSubCommand(string parm)
        {
            // Mirror of the add command with lower bounds: "0" is LeftScale down to 0 in mode 5,
            // LeftParams1 down to 20 in mode 4 and 0 otherwise; "1" is LeftFilter or LeftParams2
            // down to 1; "2", "3" and "4" stop LeftParams3, LeftParams4 and LeftParams5 at 1. A
            // value already below its bound, such as 0, stays as it is.
            if (parm == "0")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftScale > 0) LeftScale--;
                }
                else if (SelectedLeftTriggerModeIndex == 4)
                {
                    // Mode 4 keeps LeftParams1 at 20 or more: from its default of 80, sixty clicks
                    // reach 20 and later clicks do nothing.
                    if (LeftParams1 > 20) LeftParams1--;
                }
                else
                {
                    if (LeftParams1 > 0) LeftParams1--;
                }

             
            }else if (parm == "1")
            {
                if (SelectedLeftTriggerModeIndex == 5)
                {
                    if (LeftFilter > 1) LeftFilter--;
                }
                else
                {
                    if (LeftParams2 > 1) LeftParams2--;
                }

            }else if (parm == "2")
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
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        /// <summary>
        /// 右扳机参数增加
        /// </summary>
        public DelegateCommand<string> RightAddCommand => _rightAddCommand ??
                                                          (_rightAddCommand = new DelegateCommand<string>(ExecuteRightAddCommand));

        /// <summary>
        /// 右扳机参数增加
        /// </summary>
        /// <param name="parm"></param>
        public void ExecuteRightAddCommand(string parm)
        {
            // Same limits as ExecuteLeftAddCommand, applied to the right-trigger fields and
            // SelectedRightTriggerModeIndex.
            if (parm == "0")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightScale < 200) RightScale++;
                }
                else if (SelectedRightTriggerModeIndex == 4)
                {
                    if (RightParams1 < 200) RightParams1++;
                }
                else
                {
                    if (RightParams1 < 192) RightParams1++;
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
            // Saves the config after every click, as the left commands do.
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        /// <summary>
        /// 右扳机参数减
        /// </summary>
        public DelegateCommand<string> RightSubCommand => _rightSubCommand ??
                                                          (_rightSubCommand = new DelegateCommand<string>(ExecuteRightSubCommand));

        /// <summary>
        /// 右扳机参数减
        /// </summary>
        /// <param name="parm"></param>
        public void ExecuteRightSubCommand(string parm)
        {
            // Same lower bounds as the left subtract command, applied to the right-trigger fields.
            if (parm == "0")
            {
                if (SelectedRightTriggerModeIndex == 5)
                {
                    if (RightScale > 0) RightScale--;
                }
                else if(SelectedRightTriggerModeIndex == 4)
                {
                    if (RightParams1 > 20) RightParams1--;
                }
                else
                {
                    if (RightParams1 > 0) RightParams1--;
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
            }else if (parm == "2")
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
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        public DelegateCommand<string> LeftVibSubCommand =>
            _LeftVibSubCommand ?? (_LeftVibSubCommand = new DelegateCommand<string>(ExecuteLeftVibSubCommand));
        /// <summary>
        /// 左扳机震动模式2/3
        /// </summary>
        /// <param name="parm"></param>
        private void ExecuteLeftVibSubCommand(string parm)
        {
            // Only "0" and "3" are handled: LeftParams1 or LeftParams4 drops by one but not below
            // 1, with no mode check on this side.
            if (parm == "0")
            {
                if (LeftParams1 > 1) LeftParams1--;
            }else if (parm == "3")
            {
                if (LeftParams4 > 1) LeftParams4--;
            }
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        public DelegateCommand<string> LeftVibAddCommand =>
            _LeftVibAddCommand ?? (_LeftVibAddCommand = new DelegateCommand<string>(ExecuteLeftVibAddCommand));
        /// <summary>
        /// 左扳机震动模式2/3
        /// </summary>
        /// <param name="parm"></param>
        private void ExecuteLeftVibAddCommand(string parm)
        {
            // Raises LeftParams1 up to 200 in mode 5 and 255 otherwise, or LeftParams4 up to 255
            // for "3"; in mode 5 the param setters also rebuild VibrationBind.triggerParams, so a
            // click on "0" changes its first entry as well.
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
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);

        }

        public DelegateCommand<string> RightVibSubCommand =>
            _rightVibSubCommand ?? (_rightVibSubCommand = new DelegateCommand<string>(ExecuteRightVibSubCommand));
        /// <summary>
        /// 右扳机震动模式2/3
        /// </summary>
        /// <param name="parm"></param>
        private void ExecuteRightVibSubCommand(string parm)
        {
            // Right-side counterpart: RightParams1 or RightParams4 drops by one, stopping at 1.
            if (parm == "0")
            {
                if (RightParams1 > 1) RightParams1--;
            }
            else if (parm == "3")
            {
                if (RightParams4 > 1) RightParams4--;
            }
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        public DelegateCommand<string> RightVibAddCommand =>
            _rightVibAddCommand ?? (_rightVibAddCommand = new DelegateCommand<string>(ExecuteRightVibAddCommand));
        /// <summary>
        /// 右扳机震动模式2/3
        /// </summary>
        /// <param name="parm"></param>
        private void ExecuteRightVibAddCommand(string parm)
        {
            // Right-side counterpart of ExecuteLeftVibAddCommand, with the same 200 and 255
            // limits.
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
            BaseSwitchModel._configManager.UpdateConfig(gSelGameConfig);
        }

        public DelegateCommand HelpCmd => _helpCmd ?? (_helpCmd = new DelegateCommand(ExecuteHelpCmd));

        private void ExecuteHelpCmd()
        {
            // A notice value not starting with "http" opens in the in-app notice window, one
            // starting with "http" opens in the browser, and an empty value opens a fixed help
            // page; NoticePicUrl is read first, so a mod has to be selected.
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
                Link.OpenInBrowser("https://docs.example/docx/trigger-help");
            }
        }
        public DelegateCommand CommentCmd => _commentCmd ?? (_commentCmd = new DelegateCommand(ExecuteCommentCmd));

       

        private void ExecuteCommentCmd()
        {
            // Opens a fixed feedback page in the browser.
            Link.OpenInBrowser("https://survey.example/m/trigger-feedback");
        }
        public DelegateCommand AdaptListCmd => _adaptListCmd ?? (_adaptListCmd = new DelegateCommand(ExecuteAdaptListCmd));

       

        private void ExecuteAdaptListCmd()
        {
            // Opens a fixed compatibility-list page in the browser.
            Link.OpenInBrowser("https://docs.example/docx/trigger-adapt-list");
        }

        public DelegateCommand<string> TriggerTypeCmd => _TriggerTypeCmd ?? (_TriggerTypeCmd = new DelegateCommand<string>(ExecuteTriggerTypeCmd));

        private void ExecuteTriggerTypeCmd(string param)
        {
            if (ModInfo != null)
            {
                // The parameter is parsed case-insensitively as a TriggerTypeEnum name or number;
                // Enum.Parse throws for text matching neither. Without a mod the command does
                // nothing.
                ModInfo.TriggerType = (TriggerTypeEnum)System.Enum.Parse(typeof(TriggerTypeEnum), param, true);
                UpdateLocalTriggerInfo();
            }
        }

        #region 锁按钮（默认绑定左扳机，SwitchMode原选项卡）

        /// <summary>
        /// 自定义触发盒子显示
        /// </summary>
        private bool _isShowAutoTriggerBox;

        /// <summary>
        /// Written only by ChangeTabBox, always as the opposite of IsShowCustomTriggerBox.
        /// </summary>
        public bool IsShowAutoTriggerBox
        {
            get { return _isShowAutoTriggerBox; }
            set
            {
                if (_isShowAutoTriggerBox == value) return;
                _isShowAutoTriggerBox = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ini触发盒子显示
        /// </summary>
        private bool _isShowCustomTriggerBox;
        public bool IsShowCustomTriggerBox
        {
            get { return _isShowCustomTriggerBox; }
            set
            {
                if (_isShowCustomTriggerBox == value) return;
                _isShowCustomTriggerBox = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 左扳机触发盒子显示
        /// </summary>
        private bool _isShowLeftTriggerBox;
        /// <summary>
        /// Written by ChangeTriggerTabBox together with IsShowRightTriggerBox, one true and one
        /// false.
        /// </summary>
        public bool IsShowLeftTriggerBox
        {
            get { return _isShowLeftTriggerBox; }
            set
            {
                if (_isShowLeftTriggerBox == value) return;
                _isShowLeftTriggerBox = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 右扳机触发盒子显示
        /// </summary>
        private bool _isShowRightTriggerBox;
        public bool IsShowRightTriggerBox
        {
            get { return _isShowRightTriggerBox; }
            set
            {
                if (_isShowRightTriggerBox == value) return;
                _isShowRightTriggerBox = value;
                RaisePropertyChanged();
            }
        }

        private int _selectedTriggerTypeIndex;
        /// <summary>
        /// 扳机触发类型，0-左，1-右
        /// </summary>
        public int SelectedTriggerTypeIndex
        {
            get { return _selectedTriggerTypeIndex; }
            // Changing the side re-runs ChangeTriggerTabBox so the left and right panels swap.
            set
            {
                if (_selectedTriggerTypeIndex == value) return;
                _selectedTriggerTypeIndex = value;
                RaisePropertyChanged();
                ChangeTriggerTabBox();
            }
        }


        /// <summary>
        /// 左扳机模式是否显示
        /// </summary>
        private bool _isShowLeftMode0;

        /// <summary>
        /// Six flags per trigger, one per mode 0 to 5; only ChangeLeftTriggerModeBox writes them,
        /// and it leaves at most one true.
        /// </summary>
        public bool IsShowLeftMode0
        {
            get { return _isShowLeftMode0; }
            set
            {
                if (_isShowLeftMode0 == value) return;
                _isShowLeftMode0 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowLeftMode1;

        public bool IsShowLeftMode1
        {
            get { return _isShowLeftMode1; }
            set
            {
                if (_isShowLeftMode1 == value) return;
                _isShowLeftMode1 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowLeftMode2;

        public bool IsShowLeftMode2
        {
            get { return _isShowLeftMode2; }
            set
            {
                if (_isShowLeftMode2 == value) return;
                _isShowLeftMode2 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowLeftMode3;

        public bool IsShowLeftMode3
        {
            get { return _isShowLeftMode3; }
            set
            {
                if (_isShowLeftMode3 == value) return;
                _isShowLeftMode3 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowLeftMode4;

        public bool IsShowLeftMode4
        {
            get { return _isShowLeftMode4; }
            set
            {
                if (_isShowLeftMode4 == value) return;
                _isShowLeftMode4 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowLeftMode5;

        public bool IsShowLeftMode5
        {
            get { return _isShowLeftMode5; }
            set
            {
                if (_isShowLeftMode5 == value) return;
                _isShowLeftMode5 = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 右扳机模式是否显示
        /// </summary>
        private bool _isShowRightMode0;

        /// <summary>
        /// Right-side set, written only by ChangeRightTriggerModeBox.
        /// </summary>
        public bool IsShowRightMode0
        {
            get { return _isShowRightMode0; }
            set
            {
                if (_isShowRightMode0 == value) return;
                _isShowRightMode0 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowRightMode1;

        public bool IsShowRightMode1
        {
            get { return _isShowRightMode1; }
            set
            {
                if (_isShowRightMode1 == value) return;
                _isShowRightMode1 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowRightMode2;

        public bool IsShowRightMode2
        {
            get { return _isShowRightMode2; }
            set
            {
                if (_isShowRightMode2 == value) return;
                _isShowRightMode2 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowRightMode3;

        public bool IsShowRightMode3
        {
            get { return _isShowRightMode3; }
            set
            {
                if (_isShowRightMode3 == value) return;
                _isShowRightMode3 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowRightMode4;

        public bool IsShowRightMode4
        {
            get { return _isShowRightMode4; }
            set
            {
                if (_isShowRightMode4 == value) return;
                _isShowRightMode4 = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowRightMode5;

        public bool IsShowRightMode5
        {
            get { return _isShowRightMode5; }
            set
            {
                if (_isShowRightMode5 == value) return;
                _isShowRightMode5 = value;
                RaisePropertyChanged();
            }
        }

        private int _selectedLeftTriggerModeIndex;

        /// <summary>
        /// 左扳机触发模式用MixedParams
        /// </summary>
        public int SelectedLeftTriggerModeIndex
        {
            get { return _selectedLeftTriggerModeIndex; }
            set
            {
                // Selecting a left mode: the index is stored, checked against the firmware,
                // written to the saved Mode, given default params when it differs from
                // CurrentLeftMode, pushed into VibrationBind, adjusted for modes 1 to 4, shown,
                // and saved when it differs from LastLeftTriggerMode. The index has to be 0 to 5,
                // as it picks a row of defaultModeParamsNew.
                if (_selectedLeftTriggerModeIndex == value) return;
                _selectedLeftTriggerModeIndex = value;
                
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftVibAddCommand)));

                //如果选择触发模式大于3，且不是线控版本，则弹窗提示更新固件
                if (_selectedLeftTriggerModeIndex >= 4 &&
                    !GamePadVersionUtils.IsSupport6TriggerMode(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo))
                {
                    // The field already holds the rejected index, so assigning CurrentLeftMode
                    // runs this setter again with the old mode, and that pass keeps the params
                    // because CurrentLeftMode equals the index. E.g. firmware without six-mode
                    // support, mode 2 loaded, user picks 4: the index returns to 2 and the update
                    // message shows for 2000.
                    SelectedLeftTriggerModeIndex = CurrentLeftMode;
                    MainWindowViewModel.GetInstance().ShowError(StrResources.Trigger_Mod_Support_By_update, 2000,false);
                    return;
                }
                    
                RaisePropertyChanged();
                
                // Mode is written before the params so the saved mapping and the selected index
                // agree even when the params do not change.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode = _selectedLeftTriggerModeIndex;
                if (CurrentLeftMode != SelectedLeftTriggerModeIndex)
                {
                    // A mode switch loads that mode's row of defaultModeParamsNew into the five
                    // params, each setter writing its MixedParams slot. E.g. mode 3 gives 50, 30,
                    // 1, 0, 1; mode 5 gives 1, 10, 1, 90, 0 plus scale 50 and filter 10 from the
                    // static defaults.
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

                // Rebuilds or clears VibrationBind for the new mode; in mode 5 it also moves the
                // vibration slider handles to LeftParams3 and LeftParams4.
                UpdateLeftSpecialTriggerInfo();

                //模式3，压感强度需要强制为1
                if (SelectedLeftTriggerModeIndex == 4)
                {
                    // Applied on every pass through the setter, loading included, so a saved
                    // mode-4 value other than 1 is replaced with 1; mode 4's default row holds 0
                    // in this slot.
                    LeftParams3 = 1;
                }

                //模式1，压感强度需要强制为0-不启用
                if (SelectedLeftTriggerModeIndex == 1)
                {
                    // Likewise mode 1 always ends with LeftParams3 at 0, whatever value was saved.
                    LeftParams3 = 0;
                }

                if (SelectedLeftTriggerModeIndex == 2)
                {
                    // The checkbox follows LeftParams5 for modes 2 and 3; if the box changes, its
                    // setter writes 0 or 1 back and saves, e.g. mode 2's default LeftParams5 of 1
                    // ticks the box.
                    IsLMode2Check = LeftParams5 == 1;
                }

                if (SelectedLeftTriggerModeIndex == 3)
                {
                    IsLMode3Check = LeftParams5 == 1;
                }
                
                ChangeLeftTriggerModeBox();

                // Saved only when the mode differs from the one last loaded or saved, so
                // re-selecting the same mode or loading the page does not write the config.
                if (LastLeftTriggerMode != SelectedLeftTriggerModeIndex)
                {
                    BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
                }

                LastLeftTriggerMode = SelectedLeftTriggerModeIndex;
            }
        }
        /// <summary>
        /// Mode-5 vibration filter for the left trigger; it is not kept in MixedParams but copied
        /// into VibrationBind.minFilter by UpdateLeftSpecialTriggerInfo, which does so only while
        /// mode 5 is selected. The step commands keep it within 1 to 255.
        /// </summary>
        public int LeftFilter
        {
            get => leftFilter;
            set
            {
                if (leftFilter == value) return;
                leftFilter = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                UpdateLeftSpecialTriggerInfo();
                RaisePropertyChanged();
            }
        }private int leftFilter;
        /// <summary>
        /// Mode-5 vibration scale, copied into VibrationBind.scale on the same terms; the step
        /// commands keep it within 0 to 200.
        /// </summary>
        public int LeftScale
        {
            get => leftScale;
            set
            {
                if (leftScale == value) return;
                leftScale = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                UpdateLeftSpecialTriggerInfo();
                RaisePropertyChanged();
            }
        }private int leftScale;

        /// <summary>
        /// Right-side filter, copied into the right VibrationBind.minFilter while the right trigger
        /// is in mode 5.
        /// </summary>
        public int RightFilter
        {
            get => rightFilter;
            set
            {
                if (rightFilter == value) return;
                rightFilter = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                UpdateRightSpecialTriggerInfo();
                RaisePropertyChanged();
            }
        }private int rightFilter;
        /// <summary>
        /// Right-side scale, handled the same way as LeftScale.
        /// </summary>
        public int RightScale
        {
            get => rightScale;
            set
            {
                if (rightScale == value) return;
                rightScale = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                UpdateRightSpecialTriggerInfo();
                RaisePropertyChanged();
            }
        }private int rightScale;


        private int _selectedRightTriggerModeIndex;

        /// <summary>
        /// 右扳机触发模式用MixedParams
        /// </summary>
        public int SelectedRightTriggerModeIndex
        {
            get { return _selectedRightTriggerModeIndex; }
            set
            {
                // Right-trigger counterpart of SelectedLeftTriggerModeIndex: the same firmware
                // check and revert, default rows, mode 1 and 4 adjustments, checkbox sync and save
                // rule, using the right fields.
                if (_selectedRightTriggerModeIndex == value) return;
                _selectedRightTriggerModeIndex = value;
                
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightVibAddCommand)));

                //如果选择触发模式大于3，且不是线控版本，则弹窗提示更新固件
                if (_selectedRightTriggerModeIndex >= 4 &&
                    !GamePadVersionUtils.IsSupport6TriggerMode(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo))
                {
                    // Reverts to CurrentRightMode by re-entering this setter, as the left side
                    // does.
                    SelectedRightTriggerModeIndex = CurrentRightMode;
                    MainWindowViewModel.GetInstance().ShowError(StrResources.Trigger_Mod_Support_By_update, 2000,false);
                    return;
                }

                RaisePropertyChanged();
                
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

                //模式3，压感强度需要强制为1
                if (SelectedRightTriggerModeIndex == 4)
                {
                    RightParams3 = 1;
                }

                //模式1，压感强度需要强制为0-不启用
                if (SelectedRightTriggerModeIndex == 1)
                {
                    RightParams3 = 0;
                }

                if (SelectedRightTriggerModeIndex == 2)
                {
                    IsRMode2Check = RightParams5 == 1;
                }

                if (SelectedRightTriggerModeIndex == 3)
                {
                    IsRMode3Check = RightParams5 == 1;
                }
                
                ChangeRightTriggerModeBox();

                // Saved only when the mode differs from LastRightTriggerMode.
                if (LastRightTriggerMode != SelectedRightTriggerModeIndex)
                {
                    BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
                }

                LastRightTriggerMode = SelectedRightTriggerModeIndex;
            }
        }

        //---以下修改是由于双击下拉会跳过单次触发模式，和打开折叠的逻辑应该一样，参数发生改变即觉得是新的模式需要保存

        /// <summary>
        /// 更新左扳机特殊触发模式信息
        /// </summary>
        public void UpdateLeftSpecialTriggerInfo()
        {
            //震动
            if (SelectedLeftTriggerModeIndex == 5)
            {
                // Called by every left param, scale and filter setter and by the mode setter, so
                // VibrationBind follows each edit in mode 5; the vibration slider handles are
                // moved first, to LeftParams3 and LeftParams4 with the 12 offset.
                UpdateLeftVibDoubleUI();
                if (gSelGameConfig != null)
                {
                    var c = gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.VibrationBind;
                    c.type = 2; //默认震动为频率缩放
                    c.minFilter = LeftFilter;
                    c.scale = LeftScale;
                    // The fifth trigger param is sent as 0 whatever LeftParams5 holds, e.g. params
                    // 1, 10, 1, 90, 1 produce triggerParams {1, 10, 1, 90, 0}.
                    c.triggerParams = new []{LeftParams1,LeftParams2,LeftParams3,LeftParams4,0};
                }
            }
            else
            {
                // Any other mode sets only the bind type to 0 and leaves filter, scale and params
                // in VibrationBind as they were.
                if (gSelGameConfig != null) gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.VibrationBind.type = 0;
            }
        }
        /// <summary>
        /// 更新右扳机特殊触发模式信息
        /// </summary>
        public void UpdateRightSpecialTriggerInfo()
        {
            //震动
            if (SelectedRightTriggerModeIndex == 5)
            {
                // Right-side counterpart: moves the right vibration handles, then writes type 2,
                // filter, scale and the first four params with a trailing 0 into the right
                // VibrationBind.
                UpdateRightVibDoubleUI();
                if (gSelGameConfig != null)
                {
                    var c = gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.VibrationBind;
                    c.type = 2; //默认震动为频率缩放
                    c.minFilter = RightFilter;
                    c.scale = RightScale;
                    c.triggerParams = new []{RightParams1,RightParams2,RightParams3,RightParams4,0};
                }
            }
            else
            {
                // Only the type is changed here, as on the left.
                if (gSelGameConfig != null) gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.VibrationBind.type = 0;
            }
        }

        private DelegateCommand<string> _TestCommand;

        public DelegateCommand<string> TestCommand =>
            _TestCommand ?? (_TestCommand = new DelegateCommand<string>(ExecuteTestCommand));

        /// <summary>
        /// 测试用
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteTestCommand(string param)
        {
            // Runs both motors at 255 through GamePadConfigService.
            GamePadConfigService.TestMotor(255, 255);
        }


        private int _leftParams1;

        public int LeftParams1
        {
            get { return _leftParams1; }
            set
            {
                if (_leftParams1 == value) return;
                _leftParams1 = value;
                // Notices go out for the command properties that step this value so their bindings
                // are read again.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftVibSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftVibAddCommand)));
                RaisePropertyChanged();
                // The value lands in MixedParams slot 0 at once; nothing is saved here, the
                // calling command, checkbox or drag completion calls UpdateConfig.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[0] = LeftParams1;

                // In mode 5 this also rebuilds VibrationBind.triggerParams from the new value.
                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams2;

        public int LeftParams2
        {
            get { return _leftParams2; }
            set
            {
                if (_leftParams2 == value) return;
                _leftParams2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                RaisePropertyChanged();
                // Slot 1 of the left MixedParams.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[1] = LeftParams2;

                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams3;

        public int LeftParams3
        {
            get { return _leftParams3; }
            set
            {
                if (_leftParams3 == value) return;
                _leftParams3 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibBeforeButtonCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibAfterButtonCommand)));
                RaisePropertyChanged();
                // Slot 2; in mode 5 this is also the left vibration front handle, so its drag
                // commands are notified and UpdateLeftSpecialTriggerInfo moves the handle.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[2] = LeftParams3;

                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams4;

        public int LeftParams4
        {
            get { return _leftParams4; }
            set
            {
                if (_leftParams4 == value) return;
                _leftParams4 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftVibSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftVibAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibBeforeButtonCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibAfterButtonCommand)));
                RaisePropertyChanged();
                // Slot 3, also the left vibration center handle in mode 5.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[3] = LeftParams4;

                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _leftParams5;

        public int LeftParams5
        {
            get { return _leftParams5; }
            set
            {
                if (_leftParams5 == value) return;
                _leftParams5 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LeftSubCommand)));
                RaisePropertyChanged();
                // Slot 4; modes 2 and 3 drive it from the checkboxes as 0 or 1, and it never
                // reaches VibrationBind because the fifth trigger param is sent as 0.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.MixedParams[4] = LeftParams5;

                UpdateLeftSpecialTriggerInfo();
            }
        }

        private int _rightParams1;

        public int RightParams1
        {
            get { return _rightParams1; }
            set
            {
                if (_rightParams1 == value) return;
                _rightParams1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightVibSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightVibAddCommand)));
                RaisePropertyChanged();
                // Right params mirror the left ones: slot 0 of the right MixedParams, then a
                // VibrationBind refresh in mode 5.
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[0] = _rightParams1;

                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams2;

        public int RightParams2
        {
            get { return _rightParams2; }
            set
            {
                if (_rightParams2 == value) return;
                _rightParams2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                RaisePropertyChanged();
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[1] = _rightParams2;

                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams3;

        public int RightParams3
        {
            get { return _rightParams3; }
            set
            {
                if (_rightParams3 == value) return;
                _rightParams3 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibRBeforeButtonCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibRAfterButtonCommand)));
                RaisePropertyChanged();
                // Slot 2, also the right vibration front handle.
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[2] = _rightParams3;

                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams4;

        public int RightParams4
        {
            get { return _rightParams4; }
            set
            {
                if (_rightParams4 == value) return;
                _rightParams4 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightVibSubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightVibAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibRBeforeButtonCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibRAfterButtonCommand)));
                RaisePropertyChanged();
                // Slot 3, also the right vibration center handle.
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[3] = _rightParams4;
                UpdateRightSpecialTriggerInfo();
            }
        }

        private int _rightParams5;

        public int RightParams5
        {
            get { return _rightParams5; }
            set
            {
                if (_rightParams5 == value) return;
                _rightParams5 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightAddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RightSubCommand)));
                RaisePropertyChanged();
                // Slot 4, driven by the right mode 2/3 checkboxes.
                gSelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.MixedParams[4] = _rightParams5;
                UpdateRightSpecialTriggerInfo();
            }
        }

        #endregion

        private ThemeModel themeModel;

        /// <summary>
        /// Theme from ThemeUtils, reloaded on every UpdatePageData.
        /// </summary>
        public ThemeModel ThemeModel
        {
            get { return themeModel; }
            set
            {
                if (Equals(themeModel, value)) return;
                themeModel = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsShowAutoTrigger;

        /// <summary>
        /// Shown when a mod is selected; IsShowNoAutoTrigger is its opposite, both set by
        /// UpdateGameTriggerInfo.
        /// </summary>
        public bool IsShowAutoTrigger
        {
            get { return _IsShowAutoTrigger; }
            set
            {
                if (_IsShowAutoTrigger == value) return;
                _IsShowAutoTrigger = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsShowNoAutoTrigger;

        public bool IsShowNoAutoTrigger
        {
            get { return _IsShowNoAutoTrigger; }
            set
            {
                if (_IsShowNoAutoTrigger == value) return;
                _IsShowNoAutoTrigger = value;
                RaisePropertyChanged();
            }
        }


        private bool _IsOpenAutoTrigger;

        public bool IsOpenAutoTrigger
        {
            get { return _IsOpenAutoTrigger; }
            set
            {
                if (_IsOpenAutoTrigger == value) return;
                _IsOpenAutoTrigger = value;
                RaisePropertyChanged();
                // Every change, from the UI or from code such as CheckDownloadMod, the uninstall
                // command or UpdateGameTriggerInfo, runs OperaterAutoTrigger; setting the same
                // value again does nothing.
                OperaterAutoTrigger();
            }
        }

        private bool _IsShowModInstallDir;

        public bool IsShowModInstallDir
        {
            get { return _IsShowModInstallDir; }
            set
            {
                if (_IsShowModInstallDir == value) return;
                _IsShowModInstallDir = value;
                RaisePropertyChanged();
            }
        }

        private string _localGameInstallPath;

        public string LocalGameInstallPath
        {
            get { return _localGameInstallPath; }
            set
            {
                if (String.Equals(_localGameInstallPath, value, StringComparison.Ordinal)) return;
                _localGameInstallPath = value;
                RaisePropertyChanged();

                // Shares the record only while ModInfo holds a different path, so
                // UpdateGameTriggerInfo's copy from ModInfo does not share, but the folder
                // picker's assignment does.
                if (ModInfo != null && ModInfo.GamePath != _localGameInstallPath)
                {
                    this.UpdateLocalTriggerInfo();
                }
            }
        }

        //游戏修复
        private bool _IsShowUpgrade;

        public bool IsShowUpgrade
        {
            get { return _IsShowUpgrade; }
            set
            {
                if (_IsShowUpgrade == value) return;
                _IsShowUpgrade = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsShowInstallMod;

        public bool IsShowInstallMod
        {
            get { return _IsShowInstallMod; }
            set
            {
                if (_IsShowInstallMod == value) return;
                _IsShowInstallMod = value;
                // The folder command is re-notified whenever the install button's visibility
                // changes.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDirectoryCommand)));
                RaisePropertyChanged();
            }
        }

        private bool _IsShowUnInstallMod;

        public bool IsShowUnInstallMod
        {
            get { return _IsShowUnInstallMod; }
            set
            {
                if (_IsShowUnInstallMod == value) return;
                _IsShowUnInstallMod = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<ModPlatformInfo> _modPlatformList;

        public ObservableCollection<ModPlatformInfo> ModPlatformList
        {
            get { return _modPlatformList; }
            set
            {
                if (Equals(_modPlatformList, value)) return;
                _modPlatformList = value;
                // Replacing the list also re-notifies SelPlatformCmd; UpdatePageData assigns a new
                // collection on each load rather than editing the old one.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelPlatformCmd)));
                RaisePropertyChanged();
            }
        }

        public int SelPlatformIndex
        {
            get { return _SelPlatformIndex; }
            set
            {
                if (_SelPlatformIndex == value) return;
                _SelPlatformIndex = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowUpdate;

        /// <summary>
        /// True when the mod has Update text, set by UpdateGameTriggerInfo.
        /// </summary>
        public bool IsShowUpdate
        {
            get { return _isShowUpdate; }
            set
            {
                if (_isShowUpdate == value) return;
                _isShowUpdate = value;
                RaisePropertyChanged();
            }
        }

        private bool _isShowScenes;

        /// <summary>
        /// True when the mod has Scenes text.
        /// </summary>
        public bool IsShowScenes
        {
            get { return _isShowScenes; }
            set
            {
                if (_isShowScenes == value) return;
                _isShowScenes = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsRepair;

        /// <summary>
        /// Copy of ModInfo.IsRepair for binding; the install and switch-on paths read
        /// ModInfo.IsRepair directly.
        /// </summary>
        public bool IsRepair
        {
            get { return _IsRepair; }
            set
            {
                if (_IsRepair == value) return;
                _IsRepair = value;
                RaisePropertyChanged();
            }
        }

        //针对Switch240手柄，扳机自动调度hID上传不生效，扳机参数用MD5，但是现在确认设备版本不统一故暂时采用SD的方式
        private bool _IsShowTriggerModBox;

        /// <summary>
        /// False in "switch" page mode and true otherwise, set by UpdatePageData.
        /// </summary>
        public bool IsShowTriggerModBox
        {
            get { return _IsShowTriggerModBox; }
            set
            {
                if (_IsShowTriggerModBox == value) return;
                _IsShowTriggerModBox = value;
                RaisePropertyChanged();
            }
        }
        #region 扳机条配置（8建兼容）
        /// <summary>
        /// Right curve Point1_X as a slider length; its handle sits at this value minus 12, and the
        /// setter notifies the matching drag command.
        /// </summary>
        public int RCenterLength
        {
            get => rCenterLength;
            set
            {
                if (rCenterLength == value) return;
                rCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRAfterButtonCommand)));
                RaisePropertyChanged();
            }
        }private int rCenterLength;

        /// <summary>
        /// Right curve Point0_X as a slider length, notifying the before-handle drag command.
        /// </summary>
        public int RFrontLength
        {
            get => rFrontLength;
            set
            {
                if (rFrontLength == value) return;
                rFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRBeforeButtonCommand)));
                RaisePropertyChanged();
            }
        }private int rFrontLength;
        /// <summary>
        /// Handle offset, set to RFrontLength minus 12 wherever the length is changed.
        /// </summary>
        public int RFrontButtonLength
        {
            get => rFrontButtonLength;
            set
            {
                if (rFrontButtonLength == value) return;
                rFrontButtonLength = value;
                RaisePropertyChanged();
            }
        }private int rFrontButtonLength;

        public int RCenterButtonLength
        {
            get => rCenterButtonLength;
            set
            {
                if (rCenterButtonLength == value) return;
                rCenterButtonLength = value;
                RaisePropertyChanged();
            }
        }private int rCenterButtonLength;

        /// <summary>
        /// Right vibration center position, equal to RightParams4 once UpdateRightVibDoubleUI or
        /// its drag has run.
        /// </summary>
        public int RVibCenterLength
        {
            get => rVibCenterLength;
            set
            {
                if (rVibCenterLength == value) return;
                rVibCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibRAfterButtonCommand)));
                RaisePropertyChanged();
            }
        }private int rVibCenterLength;

        /// <summary>
        /// Right vibration front position, equal to RightParams3 in the same way.
        /// </summary>
        public int RVibFrontLength
        {
            get => rVibFrontLength;
            set
            {
                if (rVibFrontLength == value) return;
                rVibFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibRBeforeButtonCommand)));
                RaisePropertyChanged();
            }
        }private int rVibFrontLength;
        public int RVibFrontButtonLength
        {
            get => rVibFrontButtonLength;
            set
            {
                if (rVibFrontButtonLength == value) return;
                rVibFrontButtonLength = value;
                RaisePropertyChanged();
            }
        }private int rVibFrontButtonLength;

        public int RVibCenterButtonLength
        {
            get => rVibCenterButtonLength;
            set
            {
                if (rVibCenterButtonLength == value) return;
                rVibCenterButtonLength = value;
                RaisePropertyChanged();
            }
        }private int rVibCenterButtonLength;

        /// <summary>
        /// Left curve Point1_X as a slider length, tied to the after-handle drag.
        /// </summary>
        public int LCenterLength
        {
            get => lCenterLength;
            set
            {
                if (lCenterLength == value) return;
                lCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaAfterButtonCommand)));
                RaisePropertyChanged();
            }
        }private int lCenterLength;


        public int LCenterButtonLength
        {
            get => lCenterButtonLength;
            set
            {
                if (lCenterButtonLength == value) return;
                lCenterButtonLength = value;
                RaisePropertyChanged();
            }
        }private int lCenterButtonLength;

        /// <summary>
        /// Left curve Point0_X as a slider length, tied to the before-handle drag.
        /// </summary>
        public int LFrontLength
        {
            get => lFrontLength;
            set
            {
                if (lFrontLength == value) return;
                lFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaBeforeButtonCommand)));
                RaisePropertyChanged();
            }
        }private int lFrontLength;
        public int LFrontButtonLength
        {
            get => lFrontButtonLength;
            set
            {
                if (lFrontButtonLength == value) return;
                lFrontButtonLength = value;
                RaisePropertyChanged();
            }
        }private int lFrontButtonLength;

        /// <summary>
        /// Left vibration center position, equal to LeftParams4.
        /// </summary>
        public int LVibCenterLength
        {
            get => lVibCenterLength;
            set
            {
                if (lVibCenterLength == value) return;
                lVibCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibAfterButtonCommand)));
                RaisePropertyChanged();
            }
        }private int lVibCenterLength;
        public int LVibCenterButtonLength
        {
            get => lVibCenterButtonLength;
            set
            {
                if (lVibCenterButtonLength == value) return;
                lVibCenterButtonLength = value;
                RaisePropertyChanged();
            }
        }private int lVibCenterButtonLength;

        /// <summary>
        /// Left vibration front position, equal to LeftParams3.
        /// </summary>
        public int LVibFrontLength
        {
            get => lVibFrontLength;
            set
            {
                if (lVibFrontLength == value) return;
                lVibFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaVibBeforeButtonCommand)));
                RaisePropertyChanged();
            }
        }private int lVibFrontLength;
        public int LVibFrontButtonLength
        {
            get => lVibFrontButtonLength;
            set
            {
                if (lVibFrontButtonLength == value) return;
                lVibFrontButtonLength = value;
                RaisePropertyChanged();
            }
        }private int lVibFrontButtonLength;
        #region 左扳机/左扳机震动按钮滑动

        /// <summary>
        /// 左扳机Farward
        /// </summary>
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaBeforeButtonCommand =>
            _DragDeltaBeforeButtonCommand ??
            (_DragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));

        private void ExecuteDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            // Moves the left curve's start point by the drag's horizontal change from
            // LFrontLength, truncated to int. A result past Point1_X becomes Point1_X − 1 and a
            // negative one 0; Point0_Y and Zero then copy X. E.g. length 40, change +25.7,
            // Point1_X 60: 65 exceeds 60, so X, Y and Zero become 59 and the handle offset 47.
            // Nothing is saved until the drag completes.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (int)(LFrontLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X > gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X - 1;
            }

            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X < 0)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = 0;
            }

            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            // Logs the whole left trigger as JSON after each move.
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" +
                   Newtonsoft.Json.JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));
            // The slider is redrawn from the clamped config value, so the handle follows the
            // limits applied above.
            LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            LFrontButtonLength = LFrontLength - 12;
        }


        /// <summary>
        /// 右扳机Forward
        /// </summary>
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRBeforeButtonCommand =>
            _DragDeltaRBeforeButtonCommand ??
            (_DragDeltaRBeforeButtonCommand =
                new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));

        private void ExecuteDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            // Same as the left start-point drag, on the right curve: clamp below Point1_X and at
            // 0, then mirror into Point0_Y and Zero.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (int)(RFrontLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X > gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X - 1;
            }

            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X < 0)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = 0;
            }

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            RFrontButtonLength = RFrontLength - 12;
        }


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaAfterButtonCommand =>
            _DragDeltaAfterButtonCommand ??
            (_DragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));

        private void ExecuteDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            // Moves the left curve's second point; a result below Point0_X becomes Point0_X + 1
            // and anything over 255 becomes 255, so with Point0_X 59 a drag to 50 gives 60 and a
            // drag to 300 gives 255. Point1_Y and End then copy X.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = (int)(LCenterLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X + 1;
            }

            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X > 255)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = 255;
            }


            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" +
                   Newtonsoft.Json.JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));
            LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            LCenterButtonLength = LCenterLength - 12;
        }

        /// <summary>
        /// 右扳机Farward
        /// </summary>
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRAfterButtonCommand =>
            _DragDeltaRAfterButtonCommand ??
            (_DragDeltaRAfterButtonCommand =
                new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));

        private void ExecuteDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            // Same rule on the right curve: Point0_X + 1 when it would fall below Point0_X, at
            // most 255, then mirrored into Point1_Y and End.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = (int)(RCenterLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X + 1;
            }

            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X > 255)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = 255;
            }

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" +
                   Newtonsoft.Json.JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.RightTrigger.curve));
            RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            RCenterButtonLength = RCenterLength - 12;
        }
        private DelegateCommand _DragCompletedBeforeButtonCommand;

        public DelegateCommand DragCompletedBeforeButtonCommand =>
            _DragCompletedBeforeButtonCommand ??
            (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));

        private void ExecuteDragCompletedBeforeButtonCommand()
        {
        }

        /// <summary>
        /// 左扳机震动
        /// </summary>
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibBeforeButtonCommand =>
            _DragDeltaVibBeforeButtonCommand ??
            (_DragDeltaVibBeforeButtonCommand =
                new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibBeforeButtonCommand));

        private void ExecuteDragDeltaVibBeforeButtonCommand(DragDeltaEventArgs e)
        {
            // Sets LeftParams3 from the front handle plus the horizontal change, then clamps it to
            // 0 at the low end and to LeftParams4 at the high end, so this drag cannot move the
            // front handle past the center one. Each assignment passes through the setter and so
            // reaches MixedParams slot 2 and, in mode 5, VibrationBind. E.g. front 10, change −15
            // gives −5, stored as 0.
            LeftParams3 = (int)(LVibFrontLength + e.HorizontalChange);
            if (LeftParams3 < 0)
            {
                LeftParams3 = 0;
            }

            if (LeftParams3 > LeftParams4)
            {
                LeftParams3 = LeftParams4;
            }

            LVibFrontLength = LeftParams3;
            LVibFrontButtonLength = LVibFrontLength - 12;
        }
        /// <summary>
        /// 右扳机震动
        /// </summary>
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibRBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibRBeforeButtonCommand =>
            _DragDeltaVibRBeforeButtonCommand ??
            (_DragDeltaVibRBeforeButtonCommand =
                new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibRBeforeButtonCommand));

        private void ExecuteDragDeltaVibRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            // Same clamp on RightParams3: not below 0 and not above RightParams4.
            RightParams3 = (int)(RVibFrontLength + e.HorizontalChange);
            if (RightParams3 < 0)
            {
                RightParams3 = 0;
            }

            if (RightParams3 > RightParams4)
            {
                RightParams3 = RightParams4;
            }

            RVibFrontLength = RightParams3;
            RVibFrontButtonLength = RVibFrontLength - 12;
        }

        public void UpdateRightVibDoubleUI()
        {
            // Places the two right vibration handles at RightParams3 and RightParams4 with the 12
            // offset; called from UpdateRightSpecialTriggerInfo in mode 5.
            RVibFrontLength = RightParams3;
            RVibFrontButtonLength = RVibFrontLength - 12;
            RVibCenterLength = RightParams4;
            RVibCenterButtonLength = RVibCenterLength - 12;
        }

        public void UpdateLeftVibDoubleUI()
        {
            // Left counterpart, placing the handles at LeftParams3 and LeftParams4.
            LVibFrontLength = LeftParams3;
            LVibFrontButtonLength = LVibFrontLength - 12;
            LVibCenterLength = LeftParams4;
            LVibCenterButtonLength = LVibCenterLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibAfterButtonCommand =>
            _DragDeltaVibAfterButtonCommand ??
            (_DragDeltaVibAfterButtonCommand =
                new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibAfterButtonCommand));

        private void ExecuteDragDeltaVibAfterButtonCommand(DragDeltaEventArgs e)
        {
            // Sets LeftParams4 from the center handle plus the change, capped at 255 and raised to
            // LeftParams3 when it would fall below it. E.g. center 90, change +200 gives 290,
            // stored as 255.
            LeftParams4 = (int)(LVibCenterLength + e.HorizontalChange);
            if (LeftParams4 > 255)
            {
                LeftParams4 = 255;
            }

            if (LeftParams4 < LeftParams3)
            {
                LeftParams4 = LeftParams3;
            }

            LVibCenterLength = LeftParams4;
            LVibCenterButtonLength = LVibCenterLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaVibRAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaVibRAfterButtonCommand =>
            _DragDeltaVibRAfterButtonCommand ??
            (_DragDeltaVibRAfterButtonCommand =
                new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaVibRAfterButtonCommand));

        private void ExecuteDragDeltaVibRAfterButtonCommand(DragDeltaEventArgs e)
        {
            // Same for RightParams4: at most 255 and not below RightParams3.
            RightParams4 = (int)(RVibCenterLength + e.HorizontalChange);
            if (RightParams4 > 255)
            {
                RightParams4 = 255;
            }

            if (RightParams4 < RightParams3)
            {
                RightParams4 = RightParams3;
            }

            RVibCenterLength = RightParams4;
            RVibCenterButtonLength = RVibCenterLength - 12;
        }

        private DelegateCommand<string> _SliderDragCompletedCommand;

        public DelegateCommand<string> SliderDragCompletedCommand =>
            _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        private void ExecuteSliderDragCompletedCommand(string param)
        {
            FLog.d("UpdateConfig:ExecuteSliderDragCompletedCommand");
            // Saves the whole game config once a drag ends, since the drag-delta handlers only
            // change it in memory; the string parameter is not read.
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }
        #endregion
        #endregion


        private bool _IsLMode2Check;
        public bool IsLMode2Check
        {
            get { return _IsLMode2Check; }
            set
            {
                if (_IsLMode2Check == value) return;
                _IsLMode2Check = value;
                RaisePropertyChanged();
                // Writes the box as 0 or 1 into LeftParams5 and saves at once; the mode setter
                // sets this box when selecting mode 2, so a change made there is saved too.
                LeftParams5 = Convert.ToInt32(IsLMode2Check);
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsLMode3Check;
        public bool IsLMode3Check
        {
            get { return _IsLMode3Check; }
            set
            {
                if (_IsLMode3Check == value) return;
                _IsLMode3Check = value;
                RaisePropertyChanged();

                // The mode-3 box shares LeftParams5 with the mode-2 box, so whichever setter ran
                // last decides the stored value.
                LeftParams5 = Convert.ToInt32(IsLMode3Check);
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsRMode2Check;
        public bool IsRMode2Check
        {
            get { return _IsRMode2Check; }
            set
            {
                if (_IsRMode2Check == value) return;
                _IsRMode2Check = value;
                RaisePropertyChanged();

                // Right mode-2 box, writing 0 or 1 into RightParams5 and saving.
                RightParams5 = Convert.ToInt32(IsRMode2Check);
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsRMode3Check;
        public bool IsRMode3Check
        {
            get { return _IsRMode3Check; }
            set
            {
                if (_IsRMode3Check == value) return;
                _IsRMode3Check = value;
                RaisePropertyChanged();

                // Right mode-3 box, sharing RightParams5 with the mode-2 box.
                RightParams5 = Convert.ToInt32(IsRMode3Check);
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }
    }
}
