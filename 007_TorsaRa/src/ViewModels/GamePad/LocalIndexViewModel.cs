/*
 * Drives the local gamepad page: it lists the stored configs for the selected game and device,
 * selects one, copies it into the shared report UniqueData.GPConfig and writes it to the pad's
 * slots. It also handles the game's auto-trigger mod, game launch and one-shot capture of an input
 * into a mapping. The constructor runs InitData, which awaits UpdateGameConfigList; that builds a
 * GameConfigDb, sets the static InitDataStatus and selects a default config through
 * ExecuteConfigItemSelectedCommand, which refreshes sub-pages via InitUIData after a delay. State
 * is shared through statics (instance, InitDataStatus) and UniqueData flags such as
 * IsWritingConfig. Prism navigation callbacks attach and drop event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Gma.System.MouseKeyHook;
using LibCommon.Utils;
using System.Windows.Controls;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Config;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.Dialog.Windwos;
using TorsaRa.ViewModels.GamePad.Config;
using TorsaRa.Views.Dialog.Windwos;
using TorsaRa.Views.GamePad.Config;
using MaterialDesignThemes.Wpf;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.Event;

namespace TorsaRa.ViewModels.GamePad
{
    /// <summary>
    /// View model for the local page. It also implements Prism's navigation confirmation, so
    /// leaving the page goes through ConfirmNavigationRequest before OnNavigatedFrom.
    /// </summary>
    public class LocalIndexViewModel : BaseGamePadModel, IConfirmNavigationRequest, INavigationAware, IGamepadConfigUpdateService
    {
        /// <summary>
        /// Ini section under which InitData reads and writes the stored SelectGameId.
        /// </summary>
        public const string ConfigRegion = "GameConfig";
        public const string SelGameConfigRegion = "SelGameConfigId";
        public static bool IsStartReadNextCfgId;
        public static int ReadCfgId;
        public static int CurrentReadRandomId;
        /// <summary>
        /// Holds the dialog opened by ModifyGameConfig so the static CloseConfigIndex can close it
        /// without a reference to this view model.
        /// </summary>
        public static ConfigIndexView ConfigIndexView;
        /// <summary>
        /// Set at the end of the constructor, so it points to the most recently constructed
        /// instance; GetInstance returns it.
        /// </summary>
        public static LocalIndexViewModel instance;
        /// <summary>
        /// Refreshed from UniqueData.SelFDGDeviceInfo whenever OnGamePadInfoUpdate runs.
        /// </summary>
        public FDGDeviceInfo CurrentFDGDeviceInfo;

        /// <summary>
        /// Catalogue of trigger-capable games, fetched on a worker thread in
        /// GenerateTriggerGameList and merged with LocalFullGameList into TriggerGameList.
        /// </summary>
        private List<LibCommon.Model.GameListTriggerModel> FullGameList;
        private ObservableCollection<LibCommon.Model.GameListTriggerModel> _triggerGameList;
        public WindowWebNotice WebNoticeWindow;
        /// <summary>
        /// Rebuilt for the current SelGameMod in OperaterAutoTrigger and UpdateGameMod.
        /// CheckDownloadMod and ExecuteInstallModCmd use whichever instance was built last, so they
        /// must run after one of those.
        /// </summary>
        private GameModService gameModSer;
        #region property
        private bool _isOpenAutoTrigger;
        private bool _IsShowModRepairBox;
        private bool _IsShowUnSupportAutoTrigger;
        private bool _IsShowSupportAutoTrigger;
        private DelegateCommand<string> _TriggerTypeCmd;
        #endregion
        /// <summary>
        /// Trigger-game list as last read from the local file; UpdateLocalTriggerGame writes it
        /// back as it is, without the merge.
        /// </summary>
        public List<GameListTriggerModel> LocalFullGameList;
        /// <summary>
        /// Entries of TriggerGameList whose Gid equals the selected game's id, rebuilt on every
        /// GetSelGameMod call.
        /// </summary>
        public List<GameListTriggerModel> MatchModList;
        public ObservableCollection<ModPlatformInfo> ModPlatformList;

        /// <summary>
        /// Besides its own change, announces TriggerTypeCmd so bindings re-read it together with
        /// the new list.
        /// </summary>
        public ObservableCollection<GameListTriggerModel> TriggerGameList { get => _triggerGameList; set { if (Equals(_triggerGameList, value)) return; _triggerGameList = value; RaisePropertyChanged(nameof(TriggerTypeCmd)); RaisePropertyChanged(); } }

        /// <summary>
        /// Applies the auto-trigger toggle to the selected mod; the IsOpenAutoTrigger setter calls
        /// it on every change. It acts only when a mod is selected and its TriggerType is Auto.
        /// Turning off marks the mod closed and saves the list. Turning on either refuses a mod
        /// under repair, or checks and installs the mod, may show the notice window, and then
        /// saves. Setting IsOpenAutoTrigger to false inside this method re-enters it through the
        /// setter, and the off branch runs before the outer call continues.
        /// </summary>
        public void OperaterAutoTrigger()
        {
            if (SelGameMod == null)
            {
                return;
            }
            if (SelGameMod.TriggerType != TriggerTypeEnum.Auto)
            {
                return;
            }
            // A new service for each call, bound to the mod selected right now.
            gameModSer = new GameModService(SelGameMod);
            if (!IsOpenAutoTrigger)
            {
                //关闭
                SelGameMod.IsOpen = false;
                UpdateLocalTriggerGameFull();
            }
            else
            {
                if (SelGameMod.IsRepair)
                {
                    // Reverting the toggle re-enters this method via the setter, which sets IsOpen
                    // to false and saves the list before the error message is shown.
                    IsOpenAutoTrigger = false;
                    gameModSer.ShowError("维护中...");
                }
                else
                {
                    // May switch IsOpenAutoTrigger off (mod not installed and nothing to
                    // download); the condition below is then false and no notice is shown.
                    CheckDownloadMod();
                    // The notice appears only on the change from closed to open, and only when the
                    // mod has a notice image URL and the service agrees to show it.
                    if (IsOpenAutoTrigger && !SelGameMod.IsOpen && !string.IsNullOrEmpty(SelGameMod.NoticePicUrl) && gameModSer.IsShowNotice())
                    {
                        //打开弹窗
                        OpenHelpWindow();
                    }

                    // SelGameMod is taken from TriggerGameList in GetSelGameMod, so
                    // UpdateLocalTriggerGameFull below saves this IsOpen value with the rest of
                    // the list.
                    if (SelGameMod != null) SelGameMod.IsOpen = IsOpenAutoTrigger;
                    if (SelGameMod != null && IsOpenAutoTrigger != SelGameMod.IsOpen)
                    {
                        UpdateLocalTriggerGameFull();
                    }
                    UpdateLocalTriggerGameFull();
                }
            }
        }
        /// <summary>
        /// Makes sure the selected mod is installed before auto trigger is used. It needs
        /// SelGameMod and gameModSer to be set, as OperaterAutoTrigger does. It returns early when
        /// the mod needs no download (IsNeedDownMod is 0), is under repair, or is already
        /// installed. Otherwise, if a download is available, an install starts and runs on without
        /// being awaited. If there is nothing to download, both the toggle and the mod's IsOpen are
        /// switched off.
        /// </summary>
        public void CheckDownloadMod()
        {
            if (SelGameMod.IsNeedDownMod == 0)
            {
                return;
            }
            if (SelGameMod.IsRepair)
            {
                gameModSer.ShowError("维护中...");
                return;
            }
            //检测是否安装了mod
            bool j = gameModSer.IsInstallMod();
            if (j)
            {
                return;
            }
            //是否下载文件包
            bool res = ModUtils.IsNeedDownloadMod(SelGameMod);
            if (res)
            {
                // Returns at the install's first await; the result arrives later as a toast.
                ExecuteInstallModCmd();
            }
            else
            {
                // Goes through the IsOpenAutoTrigger setter, so when this is called from
                // OperaterAutoTrigger the off branch runs again and saves the list.
                IsOpenAutoTrigger = false;
                SelGameMod.IsOpen = IsOpenAutoTrigger;
            }
        }
        /// <summary>
        /// async void, so the caller learns nothing of the outcome. Success or failure is shown as
        /// a toast, and the main window's loading indicator is turned off in both cases.
        /// </summary>
        private async void ExecuteInstallModCmd()
        {
            bool installRes = await gameModSer.InstallMod();
            if (installRes)
            {
                gameModSer.ShowSuccess("Mod安装成功");
            }
            else
            {
                gameModSer.ShowError("Mod安装失败");
            }
            MainWindowViewModel.GetInstance().UpdateLoading(false, "");
        }
        /// <summary>
        /// Opens the game's notice picture as a non-modal child of the main window, placed 78
        /// pixels below and 226 to the right of the main window's top-left corner. The window stays
        /// referenced in WebNoticeWindow.
        /// </summary>
        public void OpenHelpWindow()
        {
            WebNoticeWindow = new WindowWebNotice(SelGameMod.NoticePicUrl, SelGameMod.Id, true)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Top = Application.Current.MainWindow.Top + 78,
                Left = Application.Current.MainWindow.Left + 226
            };
            WebNoticeWindow.Show();
        }
        /// <summary>
        /// Setting this from code (InitUIData does) also runs OperaterAutoTrigger, so it can save
        /// the list or start a mod install, not just update the view.
        /// </summary>
        public bool IsOpenAutoTrigger
        {
            get => _isOpenAutoTrigger;
            set { if (_isOpenAutoTrigger == value) return; _isOpenAutoTrigger = value; RaisePropertyChanged(); OperaterAutoTrigger(); }
        }
        public bool IsShowModRepairBox
        {
            get => _IsShowModRepairBox;
            set { if (_IsShowModRepairBox == value) return; _IsShowModRepairBox = value; RaisePropertyChanged(); }
        }
        public bool IsShowUnSupportAutoTrigger
        {
            get => _IsShowUnSupportAutoTrigger;
            set { if (_IsShowUnSupportAutoTrigger == value) return; _IsShowUnSupportAutoTrigger = value; RaisePropertyChanged(); }
        }
        public bool IsShowSupportAutoTrigger
        {
            get => _IsShowSupportAutoTrigger;
            set { if (_IsShowSupportAutoTrigger == value) return; _IsShowSupportAutoTrigger = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public DelegateCommand<string> TriggerTypeCmd => _TriggerTypeCmd ?? (_TriggerTypeCmd = new DelegateCommand<string>(ExecuteTriggerTypeCmd));

        /// <summary>
        /// Parses the command parameter as a TriggerTypeEnum name, ignoring case (Enum.Parse also
        /// accepts a numeric string), stores it on the selected mod and saves the list. An unknown
        /// name throws from Enum.Parse. With no mod selected, nothing happens.
        /// </summary>
        private void ExecuteTriggerTypeCmd(string param)
        {
            if (SelGameMod != null)
            {
                SelGameMod.TriggerType = (TriggerTypeEnum)Enum.Parse(typeof(TriggerTypeEnum), param, true);
                UpdateLocalTriggerGameFull();
            }
        }
        /// <summary>
        /// Saves the file-loaded list as it is; UpdateLocalTriggerGameFull saves the merged
        /// TriggerGameList instead.
        /// </summary>
        public void UpdateLocalTriggerGame()
        {
            LocalTriggerGameConfig.WriteLoaclFile(LocalFullGameList);
        }
        /// <summary>
        /// Needs TriggerGameList to be non-null; GenerateTriggerGameList sets it before calling
        /// this.
        /// </summary>
        public void UpdateLocalTriggerGameFull()
        {
            LocalTriggerGameConfig.WriteLoaclFile(TriggerGameList.ToList());
        }
        /// <summary>
        /// Rebuilds TriggerGameList. It empties the list, reads the saved local list and fetches
        /// the catalogue on a worker thread. It then merges the two when a saved list exists, or
        /// takes the catalogue alone. The result is saved back and the selected game's mod is
        /// picked again. Because of ConfigureAwait(false), the part after the fetch may run off the
        /// UI thread.
        /// </summary>
        public async void GenerateTriggerGameList()
        {
            // Gives bindings an empty list while the catalogue is fetched.
            TriggerGameList = new ObservableCollection<LibCommon.Model.GameListTriggerModel>();
            LocalFullGameList = LocalTriggerGameConfig.ReadLocalList();
            await Task.Run(async () =>
            {
                FullGameList = TriggerGameService.GetTriggerGameList("zh");
            }).ConfigureAwait(false);
            if (LocalFullGameList != null)
            {
                TriggerGameList = LocalTriggerGameConfig.MergeList(FullGameList, LocalFullGameList);
            }
            else
            {
                TriggerGameList = new ObservableCollection<LibCommon.Model.GameListTriggerModel>(FullGameList);
            }
            UpdateLocalTriggerGameFull();
            UpdateGameMod();
        }
        /// <summary>
        /// Picks the mod for the current game. When one is found, it rebuilds gameModSer, sets the
        /// trigger-mode index to the numeric value of its TriggerType, and decides whether to show
        /// the mod-update box. With no mod, those two view values keep their previous state.
        /// </summary>
        public void UpdateGameMod()
        {
            SelGameMod = GetSelGameMod();
            if (SelGameMod != null)
            {
                //设置是否显示更新mod提示
                gameModSer = new GameModService(SelGameMod);
                SelectedTriggerModeBoxIndex = (int)SelGameMod.TriggerType;
                IsShowModUpdateBox = gameModSer.IsModUpdate();
            }
        }
        /// <summary>
        /// Finds the mod entry for the selected game on the platform GameConfigDb reports for it,
        /// and stores it in SelGameMod as well as returning it. It returns null when no game is
        /// selected, the list is not built, the game id is 0, or no entry matches the platform.
        /// Example: game 42 has entries for "steam" and "epic" and the platform is "epic", so the
        /// epic entry is chosen. If both had the matching platform, the later entry would win.
        /// </summary>
        public GameListTriggerModel GetSelGameMod()
        {
            if (SelectGameModel == null || TriggerGameList == null)
            {
                return null;
            }
            else
            {
                int currentSelGameId = SelectGameModel.game_id;
                // Empties the previous match list object before a new list replaces it.
                MatchModList?.Clear();
                MatchModList = TriggerGameList.Where(t => t.Gid == currentSelGameId).ToList();
                // Game id 0 is the placeholder DefaultGameModel, which never gets a mod.
                if (currentSelGameId == 0)
                {
                    MatchModList.Clear();
                }
                SelGameModPlatform = GameConfigDb.GetModPlatform(SelectGameModel, MatchModList);
                ModPlatformList = new ObservableCollection<ModPlatformInfo>();
                bool isFind = false;
                // Any exception in the loop, for example from a platform lookup, is swallowed; the
                // result then depends only on whether a match was found before it.
                try
                {
                    foreach (LibCommon.Model.GameListTriggerModel game in MatchModList)
                    {
                        // IsSelected is set on the platform info that ModPlatformDic returns for
                        // each entry.
                        ModPlatformInfo mp = ModPlatformDic.GetPlatforms(game.Platform);
                        if (mp.Platform == SelGameModPlatform)
                        {
                            mp.IsSelected = true;
                            SelGameMod = game;
                            isFind = true;
                        }
                        else
                        {
                            mp.IsSelected = false;
                        }
                    }
                }
                catch(Exception)
                {
                }
                if (!isFind)
                {
                    SelGameMod = null;
                }
                return SelGameMod;
            }
        }
        #region Command
        private DelegateCommand<SelectionChangedEventArgs> _tabSelectionChangedCommand;
        private bool _isConfigItemSelectable = true;
        /// <summary>
        /// Bound to the main tab control's selection change.
        /// </summary>
        public DelegateCommand<SelectionChangedEventArgs> TabSelectionChangedCommand => _tabSelectionChangedCommand ?? (_tabSelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(OnTabSelectionChanged));

        /// <summary>
        /// Refreshes the data of the tab just shown. Tab 0 rebuilds the page data, tab 2 the stick
        /// settings, and tab 4 the trigger page (only on devices with trigger support); tab 3
        /// clears the motion page's device data, and tab 1 does nothing. Only the first added item
        /// is used, and only when it is a TabItem, so selection changes bubbling up from lists or
        /// combo boxes inside a tab are ignored. Exceptions are swallowed.
        /// </summary>
        private void OnTabSelectionChanged(SelectionChangedEventArgs e)
        {
            TabItem addedItem;
            try
            {
                if (e.AddedItems.Count > 0 && (addedItem = (e.AddedItems[0] as TabItem)) != null)
                {
                    TabControl selItemParent = (addedItem.Parent as TabControl);
                    // The index comes from the parent TabControl's Items, so it follows the tab
                    // order in the view.
                    SelectedMainTabIndex = selItemParent.Items.IndexOf(addedItem);
                    if (SelectedMainTabIndex == 0)
                    {
                        FLog.d("LocalIndexViewModel OnTabSelectionChanged ConvertConfig");
                        InitUIData();
                    }
                    else if (SelectedMainTabIndex == 2)
                    {
                        InitJSUIConfigData();
                    }
                    else if (SelectedMainTabIndex == 4)
                    {
                        if (GamePadVersionUtils.IsSupportTrigger(UniqueData.SelFDGDeviceInfo))
                        {
                            TriggerK1ViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                        }
                    }
                    else if(SelectedMainTabIndex==3)
                    {
                        MotionViewModel.GetInstance()?.RemoveIDeviceOperateData();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Launches the selected game. With no mod entry, or with a steam mod that is closed, the
        /// game starts normally through steam. An open steam mod starts the game (GameStartType 0)
        /// or the mod launcher (1); other start types do nothing. An epic entry starts through
        /// epic, and other platforms do nothing.
        /// </summary>
        public void StartGame()
        {
            if (SelGameMod != null)
            {
                if (SelGameMod.Platform == "steam")
                {
                    if (SelGameMod.IsOpen)
                    {
                        //判断是否开启内置启动器
                        if (SelGameMod.GameStartType == 0)
                        {
                            GameHelper.StartGame(SelectGameModel, "steam");
                        }
                        else if (SelGameMod.GameStartType == 1)
                        {
                            GameHelper.StartLauncher(SelGameMod);
                        }
                    }
                    else
                    {
                        //原生游戏启动
                        GameHelper.StartGame(SelectGameModel, "steam");
                    }
                }
                else if (SelGameMod.Platform == "epic")
                {
                    GameHelper.StartGame(SelectGameModel, SelGameMod.Platform);
                }
            }
            else
            {
                //原生游戏启动
                GameHelper.StartGame(SelectGameModel, "steam");
            }

        }
        /// <summary>
        /// 导入配置
        /// </summary>
        public void ImportConfig(GameConfig gameConfig)
        {
            // Blocks until the import dialog closes. The dialog is centred on the main window, and
            // the config list is not refreshed here afterwards.
            ImportConfigWindow jp = new ImportConfigWindow(gameConfig)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            jp.ShowDialog();
        }
        /// <summary>
        /// 分享配置
        /// </summary>
        public void ExportConfig(GameConfig gameConfig)
        {
            // Same modal pattern for sharing a config: centred on the main window, blocking until
            // closed.
            ExportConfigWindow ep = new ExportConfigWindow(gameConfig)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            ep.ShowDialog();
        }
        /// <summary>
        /// Makes a game the current one and reloads its configs; a null game hides the config panel
        /// instead. Otherwise the loading overlay is shown and the id is stored through GameListDb.
        /// UpdateGameConfigList then builds a new GameConfigDb for this game and selects a default
        /// config. The start button is shown only for a real game (id not 0).
        /// </summary>
        public async void SelGame(GameModel gameModel)
        {
            FLog.d("选择游戏");
            // The constructor clears IsNewUser after reading it, so this normally hides the guide.
            IsShowGuide = IsNewUser;
            if (gameModel == null)
            {
                IsShowConfig = false;
                // Set explicitly because, when IsShowConfig was already false, its setter returned
                // early without touching IsHideConfig.
                IsHideConfig = true;
                return;
            }
            UpdateLoading(true);
            SelectGameModel = gameModel;
            SelectGameId = gameModel.game_id;
            GameListDb.SetSelGameId(SelectGameId);
            FLog.d("UpdateGameConfigList:2");
            await UpdateGameConfigList();
            if (SelectGameModel.game_id == 0)
            {
                IsShowStartGameButton = false;
            }
            else
            {
                IsShowStartGameButton = true;
            }
            UpdateLoading(false);
        }
        public DelegateCommand GameAddConfigCmd => _GameAddConfigCmd ?? (_GameAddConfigCmd = new DelegateCommand(ExecuteGameAddConfig));
        private DelegateCommand _GameAddConfigCmd;


        /// <summary>
        /// Firmware name of the device seen by the last OnGamePadInfoUpdate.
        /// </summary>
        public string lastResName;
        /// <summary>
        /// Opens the create-config dialog for the selected game, or shows an error when no game is
        /// selected. The main window's mask stays on while the modal dialog is open and is removed
        /// after it returns. The dialog closes itself through its view model's CloseRequest.
        /// </summary>
        public void ExecuteGameAddConfig()
        {
            FLog.d("游戏添加配置");
            if (SelectGameModel == null)
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.GameUnSelectedError, 2000, false);
            }
            else
            {
                MainWindowViewModel.GetInstance().IsShowMask = true;
                IsFirstLoading = false;
                //开启弹窗
                CreateConfigHome CreateConfigHomeView = containerProvider.Resolve<CreateConfigHome>();
                CreateConfigHomeViewModel vm = new CreateConfigHomeViewModel();
                CreateConfigHomeView.DataContext = vm;
                vm.CloseRequest += () =>
                {
                    CreateConfigHomeView?.Close();
                };

                // With Topmost off, the dialog does not stay above windows of other applications.
                CreateConfigHomeView.Topmost = false;
                CreateConfigHomeView?.ShowDialog();
                MainWindowViewModel.GetInstance().IsShowMask = false;
            }
        }
        #endregion
        #region GamePad test

        public void CheckAndApplyConfig()
        {
        }
        public void IDChangeCheckAndApplyConfig()
        {
        }
        #endregion
        #region GamePad index-GPIndex

        /// <summary>
        /// 获取配置初始化状态
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public static async Task<bool> IsLoadSuccess()
        {
            // Completes with true once InitDataStatus is set. It polls every 10 ms with no
            // timeout, so it waits for as long as loading has not succeeded; CloseConfigIndex also
            // resets the flag.
            while (!InitDataStatus)
            {
                await Task.Delay(10);
            }
            return true;
        }
        #endregion

        #region Page Config control

        private ObservableCollection<GameConfig> gameConfigList;
        /// <summary>
        /// Prism container used to resolve dialogs such as CreateConfigHome and ConfigIndexView.
        /// </summary>
        private readonly IContainerProvider containerProvider;
        /// <summary>
        /// Used in ConfirmNavigationRequest to drop the pad index and test regions when leaving for
        /// the unconnected views.
        /// </summary>
        private readonly IRegionManager regionManager;
        public GameListDb gameListDb;
        private bool isShowSaveButtonTest;
        private int selectGameId;

        private int selectGameConfigId;

        /// <summary>
        /// Also announces ClearBorderContentCommand and NewAddConfigCmd so their bindings refresh
        /// with the list.
        /// </summary>
        public ObservableCollection<GameConfig> GameConfigList { get => gameConfigList; set { if (Equals(gameConfigList, value)) return; gameConfigList = value; RaisePropertyChanged(nameof(ClearBorderContentCommand)); RaisePropertyChanged(nameof(NewAddConfigCmd)); RaisePropertyChanged(); } }

        /// <summary>
        /// Commits an edited config name; an empty name is refused with an error. The name is cut
        /// to 16 bytes of UTF-16, which is 8 code units: "Controller01" (12 units, 24 bytes)
        /// becomes "Controll". If the cut falls inside a surrogate pair, Encoding.Unicode decodes
        /// the lone half as U+FFFD. The config is then written to the database, native pad
        /// listening stops, the item returns to read-only display, and the selected config is
        /// passed to the config manager.
        /// </summary>
        public void SaveConfig(GameConfig gameConfig)
        {
            if (string.IsNullOrEmpty(gameConfig.Name))
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_config_empty_error_tip, 2000, false);
            }
            else
            {
                byte[] configNameByteArray = Encoding.Unicode.GetBytes(gameConfig.Name);
                if (configNameByteArray.Length > 16)
                {
                    byte[] newNameByteArray = new byte[16];
                    Array.Copy(configNameByteArray, newNameByteArray, 16);
                    gameConfig.Name = Encoding.Unicode.GetString(newNameByteArray);
                }
                FLog.d("开始保存配置1");
                gameConfigDb.UpdateGameConfigs(gameConfig);
                FLog.d("开始保存配置2");
                GamepadNativeDataService.StopListen();
                gameConfig.IsShowSaveButton = false;
                gameConfig.IsReadOnlyConfigName = true;
                gameConfig.IsShowOperatButton = true;
                // Keeps the name inside the config payload in step with the list item and the
                // header text.
                gameConfig.Config.Name = gameConfig.Name;
                SelectedConfigNameText = gameConfig.Name;
                if (SelGameConfig != null)
                {
                    // This passes SelGameConfig, the config currently selected, which is not
                    // necessarily the one just renamed.
                    _configManager.UpdateConfig(SelGameConfig);
                }
            }
        }
        /// <summary>
        /// Duplicates a config unless the list is over its limit. The list is then reloaded from
        /// the database, and the copy goes straight into rename mode.
        /// </summary>
        public void CopyConfig(GameConfig gameConfig)
        {
            if (!CheckConfigListNum()) return;
            gameConfig.IsCheckedToggleButton = false;
            GameConfig item = gameConfigDb.CopyGameConfig(gameConfig);
            GameConfigList = gameConfigDb.GetGameConfigsObs();
            RenameGameConfig(item);
        }
        /// <summary>
        /// Deletes a config other than the selected one, compared by LocalCfgId; trying to delete
        /// the selected one shows an error. The list is reloaded from the database afterwards.
        /// </summary>
        public void DelConfig(GameConfig gameConfig)
        {
            if (SelGameConfig.LocalCfgId == gameConfig.LocalCfgId)
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_Error_tip2, 2000, false);
            }
            else
            {
                gameConfigDb.DelGameConfig(gameConfig);
                GameConfigList = gameConfigDb.GetGameConfigsObs();
            }
        }
        /// <summary>
        /// Reloads the list from the database and re-selects the current config. If nothing is
        /// selected, the config tied to the device's active slot is taken. The selection is then
        /// swapped for the object with the same LocalCfgId in the fresh list, so later edits go to
        /// the instance the list shows. That object is re-selected, which rebuilds the page. If the
        /// fresh list lacks it, the old object stays selected and nothing is reloaded.
        /// </summary>
        public async void UpdateConfigList()
        {
            GameConfigList = gameConfigDb.UpdateGameConfigsObs();
            if (SelGameConfig == null)
            {
                FLog.d("UpdateConfigList配置____SelGameConfig_aaaa");
                SelGameConfig = gameConfigDb.GetLocalConfigByGPCFGID(UniqueData.SelFDGDeviceInfo.SelCfgId, false);
            }

            if (SelGameConfig != null)
            {
                GameConfig item = GameConfigList.FirstOrDefault(t => t.LocalCfgId == SelGameConfig.LocalCfgId);
                if (item != null)
                {
                    FLog.d("UpdateConfigList配置2____SelGameConfig_aaaa");
                    SelGameConfig = item;
                    ExecuteConfigItemSelectedCommand(SelGameConfig);
                }
            }
        }
        /// <summary>
        /// Switches a list item into edit mode: the name becomes editable, the save button is shown
        /// and the other buttons are hidden. The view's select-all and focus callbacks run so
        /// typing replaces the name. IsShowSaveButtonTest is set even when the item is null.
        /// </summary>
        public void RenameGameConfig(GameConfig gameConfig)
        {
            if (gameConfig != null)
            {
                gameConfig.IsReadOnlyConfigName = false;
                gameConfig.IsCheckedToggleButton = false;
                gameConfig.IsShowConfigNameBox = false;
                gameConfig.IsShowSaveButton = true;
                gameConfig.IsShowOperatButton = false;
                gameConfig.SelectAllAction?.Invoke();
                gameConfig.FocusAction?.Invoke();
                gameConfig.IsFocusConfigNameTextBox = true;
            }
            IsShowSaveButtonTest = true;
        }
        /// <summary>
        /// Returns the item to read-only display; GameConfigLostFocus does the same.
        /// </summary>
        public void ModifyConfig(GameConfig gameConfig)
        {
            gameConfig.IsReadOnlyConfigName = true;
            gameConfig.IsShowSaveButton = false;
        }
        /// <summary>
        /// Resolves a new ConfigIndexView each time and keeps it in the static field so
        /// CloseConfigIndex can reach it; ShowDialog blocks until the view closes.
        /// </summary>
        public void ModifyGameConfig()
        {
            ConfigIndexView = containerProvider.Resolve<ConfigIndexView>();
            ConfigIndexView.Owner = Application.Current.MainWindow;
            ConfigIndexView.ShowDialog();
        }
        /// <summary>
        /// Detaches both subscription sets on the live instance, then closes the config dialog and
        /// the base class's key-detail and function-setting windows. Resetting InitDataStatus makes
        /// Loading and IsLoadSuccess wait again until UpdateGameConfigList sets it.
        /// </summary>
        public static void CloseConfigIndex()
        {
            GetInstance()?.UnSubscribe();
            GetInstance()?.Unsubscribe();
            ConfigIndexView?.Close();
            InitDataStatus = false;
            BaseGamePadModel.keyDetailView?.Close();
            BaseGamePadModel.funcSettingView?.Close();
        }
        public void GameConfigLostFocus(GameConfig gameConfig)
        {
            gameConfig.IsReadOnlyConfigName = true;
            gameConfig.IsShowSaveButton = false;
        }
        /// <summary>
        /// 读取手柄配置: waits for the pad's reply for slot ConfigId, writes it into the local
        /// config tied to that slot and shows that config. A slot no local config is tied to is
        /// not read.
        /// </summary>
        public async void ReadGamePadConfig(object ConfigId)
        {
            // Nothing happens until a device dictionary exists.
            if (UniqueData.FDGDeviceDic == null)
            {
                return;
            }
            FLog.d("ReadGamePadConfig:" + ConfigId);
            // Convert.ToInt32 turns a null parameter into 0 and throws on a non-numeric string;
            // negative slots are ignored below.
            int cfgId = Convert.ToInt32(ConfigId);
            // Takes the first local config whose GPCfgId equals the slot.
            GameConfig item = GameConfigList?.FirstOrDefault(t => t.GPCfgId == cfgId);
            if (cfgId < 0 || item == null)
            {
                return;
            }
            // The pad's data is merged into the item before it becomes the selection, so the page
            // shows what was read.
            await UpdateConfigByGamepadId(item);
            ExecuteConfigItemSelectedCommand(item);
        }
        /// <summary>
        /// 应用配置
        /// </summary>
        public void ApplyConfig(object applyType)
        {
            // Clears stored device data before a write starts.
            RemoveIDeviceOperateData();
            // GPConfig is created when a config is selected; without one there is nothing to
            // write.
            if (UniqueData.GPConfig == null)
            {
                return;
            }
            // Only one write runs at a time: a second apply while UniqueData.IsWritingConfig is
            // set shows an error instead.
            if (UniqueData.IsWritingConfig)
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.ApplyConfig_error_tip1);
            }
            else
            {
                UniqueData.IsWritingConfig = true;
                // Disables ConfigItemSelectedCommand through its CanExecute, so the selection
                // cannot change while slots are being written.
                IsConfigItemSelectable = false;
                UpdateLoading(true);
                // These are the pad slots this local config is tied to. An empty list means it has
                // none yet, and the config is then written to slot 0.
                SelGameConfig.GPCfgIds = GameConfigDb.GetGamePadCFGIdByLocalCFGID(SelGameConfig.LocalCfgId.ToString());
                if (SelGameConfig.GPCfgIds != null && SelGameConfig.GPCfgIds.Count == 0)
                {
                    UniqueData.GPConfig.GamepadConfigId = 0;
                    if (SelectGameModel != null)
                    {
                        SelectGameModel.GamePadConfigId = UniqueData.GPConfig.GamepadConfigId;
                    }
                    // The left trigger takes the right trigger's motor settings, so both triggers
                    // are written with the same motor setup.
                    SelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor;
                    // The JSON round trip gives the report its own copy of the config, so later
                    // edits to SelGameConfig.Config do not change the report being sent.
                    UniqueData.GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(SelGameConfig.Config));

                    // Runs without being awaited; ApplyConfig returns while the write is still
                    // going on.
                    Task.Run(async () =>
                    {
                        // On devices without the new LED config, the slot is read first. That
                        // means up to 20 polls of 500 ms (10 seconds) for the read flag, then
                        // another 500 ms pause.
                        if (!GamePadVersionUtils.IsSupportNewLedConfig(UniqueData.SelFDGDeviceInfo))
                        {
                            GamePadConfigService.ReadGamePadConfigOnlyId(SelGameConfig.GPCfgId);
                            int times = 20;
                            while (!UniqueData.IsReadingGamepadConfigSuccess && times > 0)
                            {
                                times--;
                                await Task.Delay(500);
                            }
                            await Task.Delay(500);
                        }

                        GamePadConfigService.ApplyConfig(FDGComPtoActionParams.Default, false);
                        // Records the tie between this local config and the pad slot it was
                        // written to.
                        GameConfigDb.UpdateLocalCFGIDToGamePadConfigID(SelGameConfig);
                    });
                }
                else
                {
                    try
                    {
                        // One write for each tied slot, spaced by 500 ms. IsHaveMoreWriteConfig
                        // stays true until the last slot: for GPCfgIds [1, 3], slot 1 is written
                        // with it true, and it turns false before slot 3 is written.
                        Task.Run(async () =>
                        {
                                UniqueData.IsHaveMoreWriteConfig = true;
                                int index = 0;
                                int ConfigNum = SelGameConfig.GPCfgIds.Count;
                                foreach (var cfgid in SelGameConfig.GPCfgIds)
                                {
                                    index++;
                                    if(index == ConfigNum)
                                    {
                                        UniqueData.IsHaveMoreWriteConfig = false;
                                    }
                                    await Task.Delay(500);
                                       // Each pass targets the next slot but sends the same config
                                       // copy.
                                       UniqueData.GPConfig.GamepadConfigId = cfgid;
                                       if (SelectGameModel != null)
                                       {
                                            SelectGameModel.GamePadConfigId = UniqueData.GPConfig.GamepadConfigId;
                                       }
                                       SelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor;
                                       UniqueData.GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(SelGameConfig.Config));
                                       if(!GamePadVersionUtils.IsSupportNewLedConfig(UniqueData.SelFDGDeviceInfo))
                                       {
                                            GamePadConfigService.ReadGamePadConfigOnlyId(SelGameConfig.GPCfgId);
                                            int times = 20;
                                            while (!UniqueData.IsReadingGamepadConfigSuccess && times > 0)
                                            {
                                                times--;
                                                await Task.Delay(500);
                                            }
                                            await Task.Delay(500);
                                       }
                                       GamePadConfigService.ApplyConfig(FDGComPtoActionParams.Default, false);
                                        // Polls every 50 ms until the write flag clears, so the
                                        // next slot is not written while the previous write is in
                                        // progress.
                                        while (UniqueData.IsWritingConfig)
                                        {
                                            FLog.d("UniqueData.IsWritingConfig:" + UniqueData.IsWritingConfig);
                                            await Task.Delay(50);
                                        }
                                 }
                                // After all slots, the config is saved and its slot ties are
                                // recorded. On success, the save button is shown only when the
                                // device cannot save to flash, and this config's slot becomes the
                                // device's selected slot.
                                if (gameConfigDb != null)
                                {
                                    FLog.d("LocalIndexViewModel ApplyConfig UpdateGameConfigs");
                                    gameConfigDb.UpdateGameConfigs(SelGameConfig);
                                }
                                GameConfigDb.UpdateLocalCFGIDToGamePadConfigID(SelGameConfig);
                                if (ServiceStatus.IsApplyConfigSuccess)
                                {
                                    IsShowSaveButtonBox = !ConfigManagerUtils.IsSupportFlashAndConfigSave();
                                    UniqueData.SelFDGDeviceInfo.SelCfgId = SelGameConfig.GPCfgId;
                                }
                                SaveStatus = "";
                                UpdateLoading(false);
                        });
                    }
                    catch (Exception ex)
                    {
                        FLog.LogException(ex);
                        ALiErrLogUtils.SendLogToServer(ex);
                    }
                    finally
                    {
                        UniqueData.IsHaveMoreWriteConfig = false;
                    }
                }
            }
        }
        #endregion
        #region INavigationAware and IConfirmNavigationRequest

        /// <summary>
        /// Read from the ini in the constructor and then stored as false, so the guide is shown on
        /// the first run only.
        /// </summary>
        public bool IsNewUser = true;

        /// <summary>
        /// Runs before Prism leaves the page. Pending flash config is saved and every subscription
        /// is dropped. Leaving for the unconnected views is refused while any device is still in
        /// FDGDeviceDic; otherwise the pad index and test regions are removed. Selection data is
        /// cleared in either case. Navigating to this same page is refused. A refusal subscribes to
        /// slot-change events again, since the page stays.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            FLog.d("SelectedMainTabIndex:Leave");
            //触发保存
            _configManager?.SaveFlashConfig();
            UnSubscribe();
            Unsubscribe();
            bool allowNavigation = true;
            // Compares the full URI text with the view names, so a URI carrying extra parameters
            // does not match.
            if (navigationContext.Uri.ToString() == PrismManager.UnConnectView || navigationContext.Uri.ToString() == PrismManager.UnConDetailView)
            {
                if (UniqueData.FDGDeviceDic != null && UniqueData.FDGDeviceDic.Count > 0)
                {
                    allowNavigation = false;
                }
                else
                {
                    regionManager.Regions.Remove(PrismManager.GamePadIndexView);
                    regionManager.Regions.Remove(PrismManager.GamePadTestView);
                }
                ClearData();
            }
            if (navigationContext.Uri.ToString() == PrismManager.LocalIndexView)
            {
                allowNavigation = false;
            }
            if (!allowNavigation)
            {
                SetSubscribe();
            }
            continuationCallback(allowNavigation);
        }
        /// <summary>
        /// Runs on entering the page. It subscribes to slot changes, sets the page mode to "local"
        /// and picks which tabs and boxes the device supports. It also decides whether the save
        /// button is needed, may show the survey, and selects the config tied to the device's
        /// active slot.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            SetSubscribe();
            IsStartListing = false;
            UniqueData.PageMode = "local";
            MainWindowViewModel.GetInstance().CurrentUri = navigationContext.Uri.ToString();

            //控制运动数据的显示
            IsShowMotionTabBox = GamePadVersionUtils.IsSupportMotion(UniqueData.SelFDGDeviceInfo);
            //控制扳机参数的显示隐藏
            IsShowTriggerTabBox = true;

            //控制马达-运动数据的显示
            IsShowMotionInfoBox = true;
            // M1 devices hide the motion info even when motion is supported.
            if(GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo))
            {
                IsShowMotionInfoBox = false;
            }

            //控制马达-马达在两边的显示
            IsShowMotionBox = IsShowMotionTabBox;
            // The motion box and the motor box are shown one or the other, never both.
            IsShowMotorInfoBox = !IsShowMotionTabBox;

            MainWindowViewModel.GetInstance().UpdateLocalGamePadPageData();
            //设置head-基础的颜色
            MainWindowViewModel.GetInstance().MainTabIndex = 1;
            MainWindowViewModel.GetInstance().IsMainTabIndex0 = true;

            //如果是支持svae的设备，立刻更新
            IsShowSaveButtonBox = !ConfigManagerUtils.IsSupportFlashAndConfigSave();
            // A failed flash save forces the save button on, even for devices that support flash
            // save.
            if (!Common.Constant.FlashConfigStatus.IsFlashSaveSuccess)
            {
                IsShowSaveButtonBox = true;
            }
            //控制NPS问卷弹出
            Task.Run(() =>
            {
                // Runs on a worker thread: the survey cache is read, the show count is raised when
                // the survey is shown, and the cache is written back.
                QuestionaireViewModel.logic.ReadCache();
                if (QuestionaireViewModel.logic.EnableToShowNPS())
                {
                    QuestionaireViewModel.logic.SetupCnt++;
                    MainWindowViewModel.GetInstance().ShowQuestionaireDialog();
                }
                QuestionaireViewModel.logic.WriteCache();
            });
            // Looks up the config by the device's active slot, so it relies on
            // UniqueData.SelFDGDeviceInfo being current.
            UpdateSelGameConfig();
        }
        /// <summary>
        /// Selects the local config tied to the device's active slot, on this view model and on the
        /// base singleton. It then rebuilds the page from that config and reloads the list. If no
        /// config is tied to that slot, nothing changes.
        /// </summary>
        public void UpdateSelGameConfig()
        {
            var item= gameConfigDb.GetLocalConfigByGPCFGID(UniqueData.SelFDGDeviceInfo.SelCfgId,true);
            if (item != null)
            {
                FLog.d("UpdateSelGameConfig 配置");
                FLog.d("configItem:"+item.Config.Name);
                SelGameConfig = item;
                BaseGamePadModel.GetInstance().SelGameConfig=item;
                ExecuteConfigItemSelectedCommand(SelGameConfig);
                GameConfigList = gameConfigDb.GetGameConfigsObs();
            }
        }
        /// <summary>
        /// 当前手柄有修改，需要更新本地配置
        /// </summary>
        public void UpdateGameConfigLists()
        {
            // Replaces the list with what ReadLocalConfig returns; the selection is not touched.
            GameConfigList= gameConfigDb.ReadLocalConfig();
        }
        /// <summary>
        /// Always true, so Prism reuses this view model instead of creating another one; it also
        /// sets the page mode.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            var allowNavigation = true;
            UniqueData.PageMode = "local";
            return allowNavigation;
        }
        /// <summary>
        /// Through Dispose, drops the pad-data and slot-change subscriptions and clears device
        /// data.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            FLog.d("OnNavigatedFrom LocalIndexViewModel");
            Dispose();
        }
        #endregion

        #region Global key listening

        /// <summary>
        /// Restarts input capture for the selected mapping. Everything is detached first, so only
        /// one hook and one subscription exist; then Subscribe starts capture again.
        /// </summary>
        public DelegateCommand ClearBorderContentCommand => _ClearBorderContentCommand ?? (_ClearBorderContentCommand = new DelegateCommand(ExecuteClearBorderContentCommand));
        private DelegateCommand _ClearBorderContentCommand;
        /// <summary>
        /// System-wide keyboard and mouse hook from MouseKeyHook, created by Subscribe and disposed
        /// by Unsubscribe.
        /// </summary>
        private IKeyboardMouseEvents m_GlobalHook;

        private void ExecuteClearBorderContentCommand()
        {
            Unsubscribe();
            UnSubscribe();
            Subscribe();
        }

        #region Subscribe for KeyBoard
        /// <summary>
        /// Starts one-shot capture: the next key press, mouse button or pad A/B press is written
        /// into a mapping, and capture stops. Hook.GlobalEvents sees input system-wide, even when
        /// this window does not have focus. Each call makes a new hook, so Unsubscribe should run
        /// first, as ExecuteClearBorderContentCommand does.
        /// </summary>
        public void Subscribe()
        {
            // Note: for the application hook, use the Hook.AppEvents() instead
            m_GlobalHook = Hook.GlobalEvents();
            m_GlobalHook.MouseDownExt += this.GlobalHookMouseDownExt;
            m_GlobalHook.KeyPress += this.GlobalHookKeyPress;

            //开启监听数据
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }
        /// <summary>
        /// Handles raw pad reports while capturing, checking only A and B. B is checked second, so
        /// with both held the mapping becomes "B". The value goes into KeyMapping entry 16 of the
        /// selected config, and the icon path follows it ("B" gives ".../map_B_off.png"); then
        /// capture stops. Reports without A or B leave capture running.
        /// </summary>
        public void OnReceiveData(byte[] data)
        {
            bool isFind = false;
            var g = GamePadController.GetState(data);
            if (g.Buttons.A == ButtonState.Pressed)
            {
                SelGameConfig.Config.KeyMapping[16].MapData = "A";
                isFind = true;
            }
            if (g.Buttons.B == ButtonState.Pressed)
            {
                SelGameConfig.Config.KeyMapping[16].MapData = "B";
                isFind = true;
            }
            if (isFind)
            {
                ImagePath = "/Assets/Resources/images/key/mapkey/map_" + SelGameConfig.Config.KeyMapping[16].MapData + "_off.png";
                Unsubscribe();
            }
        }
        /// <summary>
        /// KeyPress delivers characters, so keys that produce none (arrows, function keys) never
        /// arrive here, and Shift+a is stored as "A". The character goes into SelKeyMapping as a
        /// keyboard mapping, and capture stops.
        /// </summary>
        private void GlobalHookKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            FLog.d($"KeyPress: \t{e.KeyChar}");
            SelKeyMapping.MapData = e.KeyChar.ToString();
            SelKeyMapping.MapType = KeyMapType.KeyBorad;
            Unsubscribe();
        }

        /// <summary>
        /// Stores the mouse button's name (for example "Left", "Right", "XButton1") as a mouse
        /// mapping and stops capture.
        /// </summary>
        private void GlobalHookMouseDownExt(object sender, MouseEventExtArgs e)
        {
            FLog.d($"MouseDown: \t{e.Button}; \t System Timestamp: \t{e.Timestamp}");
            SelKeyMapping.MapData = e.Button.ToString();
            SelKeyMapping.MapType = KeyMapType.Mouse;
            Unsubscribe();
        }

        /// <summary>
        /// Stops capture: detaches and disposes the hook, stops native pad listening and drops
        /// pad-data events. Unlike UnSubscribe, it leaves slot-change events attached.
        /// </summary>
        public void Unsubscribe()
        {
            if (m_GlobalHook != null)
            {
                m_GlobalHook.MouseDownExt -= this.GlobalHookMouseDownExt;
                m_GlobalHook.KeyPress -= this.GlobalHookKeyPress;
                m_GlobalHook.Dispose();
            }
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }
        #endregion
        #endregion

        #region 配置面板设置
        /// <summary>
        /// Commits the name when its text box loses focus.
        /// </summary>
        public DelegateCommand<GameConfig> LostFocusConfigNameCommand => _LostFocusConfigNameCommand ?? (_LostFocusConfigNameCommand = new DelegateCommand<GameConfig>(ExecuteLostFocusConfigNameCommand));

        private DelegateCommand<GameConfig> _LostFocusConfigNameCommand;

        public DelegateCommand<GameConfig> TogglePopupModifyConfigCmd => _TogglePopupModifyConfigCmd ?? (_TogglePopupModifyConfigCmd = new DelegateCommand<GameConfig>(ExecuteTogglePopupModifyConfigCmd));

        private DelegateCommand<GameConfig> _TogglePopupModifyConfigCmd;

        /// <summary>
        /// Same handler as ConfigItemSelectedCommand but without the CanExecute check, so it stays
        /// active while a write is running.
        /// </summary>
        public DelegateCommand<GameConfig> ConfigItemSelectedCommand_Old => _ConfigItemSelectedCommand_Old ?? (_ConfigItemSelectedCommand_Old = new DelegateCommand<GameConfig>(ExecuteConfigItemSelectedCommand));

        private DelegateCommand<GameConfig> _ConfigItemSelectedCommand_Old;

        /// <summary>
        /// Raising CanExecuteChanged makes controls bound to ConfigItemSelectedCommand enable or
        /// disable with this flag.
        /// </summary>
        public bool IsConfigItemSelectable
        {
            get => _isConfigItemSelectable;
            set { if (_isConfigItemSelectable == value) return; _isConfigItemSelectable = value; RaisePropertyChanged(nameof(ConfigItemSelectedCommand)); RaisePropertyChanged(); ConfigItemSelectedCommand.RaiseCanExecuteChanged(); }
        }
        public DelegateCommand<GameConfig> ConfigItemSelectedCommand
        {
            get
            {
                return _configItemSelectedCommand
                    ?? (_configItemSelectedCommand = new DelegateCommand<GameConfig>(ExecuteConfigItemSelectedCommand, CanExecuteConfigItemSelectedCommand));
            }
        }
        private DelegateCommand<GameConfig> _configItemSelectedCommand;

        private bool CanExecuteConfigItemSelectedCommand(object parameter)
        {
            return IsConfigItemSelectable;
        }
        private void ExecuteLostFocusConfigNameCommand(GameConfig gameConfig)
        {
            SaveConfig(gameConfig);
        }
        /// <summary>
        /// Selects another config from the popup list. A null item, or one whose GPCfgId matches
        /// the slot already selected, is ignored. The item goes back to read-only display first.
        /// </summary>
        private void ExecuteTogglePopupModifyConfigCmd(GameConfig gameConfig)
        {
            if (gameConfig == null)
            {
                return;
            }
            if (gameConfig.GPCfgId == SelGameConfig.GPCfgId)
            {
                return;
            }
            gameConfig.IsReadOnlyConfigName = true;
            gameConfig.IsShowSaveButton = false;
            FLog.d("ExecuteTogglePopupModifyConfigCmd");
            ExecuteConfigItemSelectedCommand(gameConfig);
        }
        public DelegateCommand CfgListBoxTogglePopupCommand => _CfgListBoxTogglePopupCommand ?? (_CfgListBoxTogglePopupCommand = new DelegateCommand(ExecuteCfgListBoxTogglePopupCommand));

        private DelegateCommand _CfgListBoxTogglePopupCommand;

        /// <summary>
        /// Opens or closes the config list popup.
        /// </summary>
        private void ExecuteCfgListBoxTogglePopupCommand()
        {
            IsOpenPopupCfgListBox = !IsOpenPopupCfgListBox;
        }
        /// <summary>
        /// Central config selection, used by commands, list reloads and start-up; a null item does
        /// nothing. Pending flash config is saved before the selection changes, so it belongs to
        /// the previous config. The config becomes SelGameConfig and App.SelGameConfig. A new
        /// GPConfig report gets its own JSON copy plus the current report id, and the local config
        /// id is stored. After GlbConstant.ApplyDelayTime, a continuation rebuilds the page, the
        /// joystick data and the keyboard/mouse mapping.
        /// </summary>
        public void ExecuteConfigItemSelectedCommand(GameConfig selectedItem)
        {
            if (selectedItem == null)
            {
                return;
            }
            _configManager?.SaveFlashConfig();
            UpdateLoading(true);
            IsShowConfig = true;
            // The start button is hidden while a config is shown; SelGame turns it back on.
            IsShowStartGameButton = false;
            try
            {
                SelectedConfigNameText = selectedItem.Name;
                IsOpenPopupCfgListBox = false;
                FLog.d("ExecuteConfigItemSelectedCommand");
                SelGameConfig = selectedItem;
                App.SelGameConfig = SelGameConfig;
                UniqueData.GPConfig = new GamepadConfigReport();
                UniqueData.GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(SelGameConfig.Config));
                UniqueData.GPConfig.ReportId = UniqueData.ReportId;
                gameConfigDb.WriteLocalConfigId(SelGameConfig.LocalCfgId);

                FLog.d("选择配置：InitUIData");
                // The refresh runs in a continuation after the delay, so this method returns
                // before the page is rebuilt.
                Task.Delay(GlbConstant.ApplyDelayTime).
                    ContinueWith((t) =>
                    {
                        InitUIData();
                        JoystickViewModel.getInstance().InitJSData();
                        ChangeKbMoConfig();
                    }
                    ).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
            }
        }

        private DelegateCommand<GameConfig> _saveConfigNameCmd;
        private DelegateCommand<GameConfig> _modifyConfigNameCmd;
        private DelegateCommand<GameConfig> _copyConfigNameCmd;
        private DelegateCommand<GameConfig> _delConfigNameCmd;
        private DelegateCommand<GameConfig> _modifyConfigCmd;
        private DelegateCommand _modifyGameConfigCmd;
        private DelegateCommand<GameConfig> _configNameLostFocusCmd;
        private DelegateCommand<GameModel> _selGameCmd;
        private DelegateCommand<GameConfig> _importConfigCmd;
        private DelegateCommand<GameConfig> _exportConfigCmd;
        private DelegateCommand<object> _readGamePadConfigCmd;
        private DelegateCommand<object> _applyConfigCmd;
        private DelegateCommand _startGameCmd;

        /// <summary>
        /// Command properties with private setters; InitData assigns each one its handler.
        /// </summary>
        public DelegateCommand<GameConfig> SaveConfigNameCmd { get => _saveConfigNameCmd; private set { if (Equals(_saveConfigNameCmd, value)) return; _saveConfigNameCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> ModifyConfigNameCmd { get => _modifyConfigNameCmd; private set { if (Equals(_modifyConfigNameCmd, value)) return; _modifyConfigNameCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> CopyConfigNameCmd { get => _copyConfigNameCmd; private set { if (Equals(_copyConfigNameCmd, value)) return; _copyConfigNameCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> DelConfigNameCmd { get => _delConfigNameCmd; private set { if (Equals(_delConfigNameCmd, value)) return; _delConfigNameCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> ModifyConfigCmd { get => _modifyConfigCmd; private set { if (Equals(_modifyConfigCmd, value)) return; _modifyConfigCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand ModifyGameConfigCmd { get => _modifyGameConfigCmd; private set { if (Equals(_modifyGameConfigCmd, value)) return; _modifyGameConfigCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> ConfigNameLostFocusCmd { get => _configNameLostFocusCmd; private set { if (Equals(_configNameLostFocusCmd, value)) return; _configNameLostFocusCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameModel> SelGameCmd { get => _selGameCmd; private set { if (Equals(_selGameCmd, value)) return; _selGameCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> ImportConfigCmd { get => _importConfigCmd; private set { if (Equals(_importConfigCmd, value)) return; _importConfigCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<GameConfig> ExportConfigCmd { get => _exportConfigCmd; private set { if (Equals(_exportConfigCmd, value)) return; _exportConfigCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<object> ReadGamePadConfigCmd { get => _readGamePadConfigCmd; private set { if (Equals(_readGamePadConfigCmd, value)) return; _readGamePadConfigCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand<object> ApplyConfigCmd { get => _applyConfigCmd; private set { if (Equals(_applyConfigCmd, value)) return; _applyConfigCmd = value; RaisePropertyChanged(); } }
        public DelegateCommand StartGameCmd { get => _startGameCmd; private set { if (Equals(_startGameCmd, value)) return; _startGameCmd = value; RaisePropertyChanged(); } }
        #endregion
        #region New Add Config
        public DelegateCommand NewAddConfigCmd => _NewAddConfigCmd ?? (_NewAddConfigCmd = new DelegateCommand(ExecuteNewAddConfigCmd));
        private DelegateCommand _NewAddConfigCmd;
        private double _DelConfigOpacity;
        private bool _IsShowStartGameButton;

        /// <summary>
        /// Set to 0.5 in the constructor; nothing else in this class changes it.
        /// </summary>
        public double DelConfigOpacity
        {
            get => _DelConfigOpacity;
            private set { if (_DelConfigOpacity == value) return; _DelConfigOpacity = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Adds a default config for the connected firmware and page mode. The default template is
        /// fetched before the limit check, and a null template shows an error. The new config is
        /// stored with an empty string and 0, then the list is reloaded from the database.
        /// </summary>
        private void ExecuteNewAddConfigCmd()
        {
            GameConfig config = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo.FirmwareName, UniqueData.PageMode, 0);
            if(config==null)
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Home_newConfig_error);
                return;
            }
            if (!CheckConfigListNum()) return;

            FLog.d("NewAddGameConfig3" );
            gameConfigDb.NewAddGameConfig(config, "", 0);

            GameConfigList = gameConfigDb.GetGameConfigsObs();
            MainWindowViewModel.GetInstance().ShowSuccess(StrResources.Home_newConfig_Success);
        }
        /// <summary>
        /// Refuses only when the list already holds more than 100 configs: at 100 the check passes
        /// and an add makes 101, while at 101 it fails with an error.
        /// </summary>
        public bool CheckConfigListNum()
        {
            if (GameConfigList.Count > 100)
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.Create_Config_Error_tip1);
                return false;
            }
            return true;
        }
        #endregion
        #region GamePad update UI
        public void GPUpdateUI()
        {
        }
        public bool IsShowStartGameButton
        {
            get => _IsShowStartGameButton;
            set { if (_IsShowStartGameButton == value) return; _IsShowStartGameButton = value; RaisePropertyChanged(); }
        }

        #endregion

        #region Page Base
        private GameModel selectGameModel;
        /// <summary>
        /// Mod entry for the selected game on its chosen platform, set by GetSelGameMod; null when
        /// there is none.
        /// </summary>
        private LibCommon.Model.GameListTriggerModel SelGameMod;
        /// <summary>
        /// Platform string from GameConfigDb.GetModPlatform, matched against each entry's
        /// ModPlatformInfo.Platform.
        /// </summary>
        private string SelGameModPlatform;
        #region GameModel

        /// <summary>
        /// Also announces GameAddConfigCmd so its binding refreshes with the new game.
        /// </summary>
        public GameModel SelectGameModel { get => selectGameModel; set { if (Equals(selectGameModel, value)) return; selectGameModel = value; RaisePropertyChanged(nameof(GameAddConfigCmd)); RaisePropertyChanged(); } }
        private GameModel defaultGameModel;
        /// <summary>
        /// Placeholder game with id 0, created in InitData. Id 0 means no real game, so there is no
        /// start button and no mod lookup.
        /// </summary>
        public GameModel DefaultGameModel
        {
            get => defaultGameModel;
            set
            {
                if (Equals(defaultGameModel, value)) return;
                defaultGameModel = value;
                RaisePropertyChanged();
            }
        }
        private bool isDefaultSelect = false;
        /// <summary>
        /// True when the ini holds no SelectGameId.
        /// </summary>
        public bool IsDefaultSelect
        {
            get => isDefaultSelect;
            set
            {
                if (isDefaultSelect == value) return;
                isDefaultSelect = value;
                RaisePropertyChanged();
            }
        }
        private Action _focusAction;
        private Action _selectAllAction;
        public Action FocusAction { get => _focusAction; set { if (Equals(_focusAction, value)) return; _focusAction = value; RaisePropertyChanged(); } }
        public Action SelectAllAction { get => _selectAllAction; set { if (Equals(_selectAllAction, value)) return; _selectAllAction = value; RaisePropertyChanged(); } }
        private List<GameModel> _gameList;
        private List<GameModel> _fullGams;
        /// <summary>
        /// These setters raise change by name; ChangeShowGameList fills GameList from FullGames.
        /// </summary>
        public List<GameModel> FullGames { get => _fullGams; set { if (Equals(FullGames, value)) return; _fullGams = value; RaisePropertyChanged("FullGames"); } }
        public List<GameModel> GameList { get => _gameList; set { if (Equals(_gameList, value)) return; _gameList = value; RaisePropertyChanged("GameList"); } }
        public bool IsShowSaveButtonTest
        {
            get => isShowSaveButtonTest;
            set
            {
                if (isShowSaveButtonTest == value) return;
                isShowSaveButtonTest = value;
                RaisePropertyChanged();
            }
        }
        public int SelectGameConfigId { get => selectGameConfigId; set { if (selectGameConfigId == value) return; selectGameConfigId = value; RaisePropertyChanged(); } }

        public int SelectGameId { get => selectGameId; set { if (selectGameId == value) return; selectGameId = value; RaisePropertyChanged(); } }
        #endregion

        #endregion

        /// <summary>
        /// True after GameConfigDb.InitDataNew reports success in UpdateGameConfigList.
        /// IsLoadSuccess and Loading wait on it, and CloseConfigIndex resets it.
        /// </summary>
        public static bool InitDataStatus;
        private bool configToggleButtonIsChecked = false;
        private bool toggleButtonIsChecked = false;
        private bool configNameIsReadOnly = true;
        private bool _IsShowModUpdateBox;
        private ThemeModel themeModel;

        public bool ConfigToggleButtonIsChecked { get => configToggleButtonIsChecked; set { if (configToggleButtonIsChecked == value) return; configToggleButtonIsChecked = value; RaisePropertyChanged(); } }
        public bool ToggleButtonIsChecked { get => toggleButtonIsChecked; set { if (toggleButtonIsChecked == value) return; toggleButtonIsChecked = value; RaisePropertyChanged(); } }
        public bool ConfigNameIsReadOnly { get => configNameIsReadOnly; set { if (configNameIsReadOnly == value) return; configNameIsReadOnly = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Order matters here. ClearData runs first, so InitData starts with no selection. InitData
        /// is async void and returns at its first await, so the lines after it run while the config
        /// database is still loading. The new-user flag from the ini "Common" section decides
        /// whether the guide shows, and false is written back so later runs skip it. bool.Parse
        /// throws on a stored value other than true or false.
        /// </summary>
        public LocalIndexViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider)
        {
            this.containerProvider = containerProvider;
            this.regionManager = regionManager;
            ClearData();

            //初始化数据
            InitData();
            // GetInstance returns this instance from here on.
            instance = this;
            CurrentMode = "xinput";

            string res = CommonLocalSetting.getInstance().ReadIni("Common", "IsNewUser");
            if (!String.IsNullOrEmpty(res))
            {
                IsNewUser = bool.Parse(res);
            }
            IsShowGuide = IsNewUser;
            IsNewUser = false;
            CommonLocalSetting.getInstance().WriteIni("Common", "IsNewUser", IsNewUser.ToString());

            // UpdateGameConfigList reads this after its first await and then clears it. The
            // consistency check therefore runs at most once for this connection, and only when
            // ConfigManager.IsNeedTip is true.
            IsNewConnect = true;
            DelConfigOpacity = 0.5;
        }
        /// <summary>
        /// Sets up the page. It starts the loading watcher, builds the commands and loads the game
        /// list on a worker thread. It then restores or defaults the selected game id and awaits
        /// UpdateGameConfigList to build the config database and select a config.
        /// </summary>
        public async void InitData()
        {
            Loading();
            ThemeModel = new ThemeModel();
            FLog.d("Local Index View Model");
            //  Prism的命令

            ModifyConfigNameCmd = new DelegateCommand<GameConfig>(RenameGameConfig);
            SaveConfigNameCmd = new DelegateCommand<GameConfig>(SaveConfig);
            CopyConfigNameCmd = new DelegateCommand<GameConfig>(CopyConfig);
            DelConfigNameCmd = new DelegateCommand<GameConfig>(DelConfig);
            ModifyConfigCmd = new DelegateCommand<GameConfig>(ModifyConfig);
            ModifyGameConfigCmd = new DelegateCommand(ModifyGameConfig);
            ConfigNameLostFocusCmd = new DelegateCommand<GameConfig>(GameConfigLostFocus);
            ReadGamePadConfigCmd = new DelegateCommand<object>(ReadGamePadConfig);
            ApplyConfigCmd = new DelegateCommand<object>(ApplyConfig);
            StartGameCmd = new DelegateCommand(StartGame);
            ImportConfigCmd = new DelegateCommand<GameConfig>(ImportConfig);
            ExportConfigCmd = new DelegateCommand<GameConfig>(ExportConfig);
            SelGameCmd = new DelegateCommand<GameModel>(SelGame);

            IsEmptyGameConfig = true;
            IsEmptyGame = false;
            // Not awaited: FullGames and GameList are filled on a worker thread while the code
            // below continues.
            Task.Run(() =>
            {
                FullGames = new GameListDb().GetGames();
                ChangeShowGameList();
            });
            //初始化页面的Tab数据
            SelectedGameTypeIndex = 0;
            if (SelectGameModel != null)
            {
                if (SelectGameModel.game_id == 0)
                {
                    IsShowStartGameButton = false;
                }
                else
                {
                    IsShowStartGameButton = true;
                }
            }
            DefaultGameModel = new GameModel();
            // Id 0 marks the placeholder game used when nothing real is selected.
            DefaultGameModel.game_id = 0;

            string LocalGameId = LocalSetting.getInstance().ReadIni(ConfigRegion, "SelectGameId");
            if (!string.IsNullOrEmpty(LocalGameId))
            {
                // The stored value is replaced right away by the first game in GameList when
                // GameList has games; otherwise the stored value is kept.
                SelectGameId = Convert.ToInt32(LocalGameId);
                SelectGameId = GameList?.FirstOrDefault()?.game_id ?? SelectGameId;
                LocalSetting.getInstance().WriteIni(ConfigRegion, "SelectGameId", SelectGameId.ToString());
            }
            else
            {
                // With no stored id, the default game is marked as selected.
                IsDefaultSelect = true;
            }

            FLog.d("UpdateGameConfigList:1");
            // Builds the config database for SelectGameId and selects the starting config.
            await UpdateGameConfigList();
        }
        /// <summary>
        /// Stops input capture (Unsubscribe, not UnSubscribe) and subscribes to slot-change events
        /// from the pad.
        /// </summary>
        public void SetSubscribe()
        {
            Unsubscribe();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadIdUpdateEvent>().Subscribe(OnCFGIDChange);
        }
        /// <summary>
        /// Stops native pad listening and drops both pad-data and slot-change events; the
        /// keyboard/mouse hook is left to Unsubscribe.
        /// </summary>
        public void UnSubscribe()
        {
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadIdUpdateEvent>().Unsubscribe(OnCFGIDChange);
        }
        /// <summary>
        /// Re-entry guard for OnCFGIDChange; it covers only the synchronous part, not the
        /// background refresh.
        /// </summary>
        private bool IsSwitchConfigId = false;


        /// <summary>
        /// Follows a slot change made on the pad; negative slots and the slot already selected are
        /// ignored. Otherwise the selection is cleared and replaced with the local config tied to
        /// the new slot, which gets a fresh GPConfig copy and the stored local id. The page is then
        /// rebuilt on a worker thread. If no local config is tied to the slot, SelGameConfig stays
        /// null. Unlike ExecuteConfigItemSelectedCommand, this path does no flash save, shows no
        /// loading overlay and assigns no ReportId.
        /// </summary>
        public void OnCFGIDChange(FDGDeviceInfo fdgInfo)
        {
            if (IsSwitchConfigId)
            {
                return;
            }
            IsSwitchConfigId = true;
            // Unsaved edits are only logged; the switch goes ahead and does not save them.
            if (_configManager.IsConfigChange())
                FLog.d("切换配置时候，检测到当前配置被修改，但是未保存");
            FLog.d("ID配置切换-变化：" + fdgInfo.SelCfgId);
            int gpcId = fdgInfo.SelCfgId;
            // Example: the config for slot 1 is selected and the pad reports 2, so the config with
            // GPCfgId 2 is selected; reporting 1 again changes nothing.
            if ((gpcId >= 0) && gpcId != SelGameConfig?.GPCfgId)
            {
                SelGameConfig = null;

                GameConfig gc = GameConfigList.FirstOrDefault(gc => gc.GPCfgId == gpcId);
                if (gc != null)
                {
                    FLog.d("OnCFGIDChange____SelGameConfig_aaaa");
                    SelGameConfig = gc;
                    FLog.d("ID配置切换-成功：" + gpcId);
                    App.SelGameConfig = SelGameConfig;
                    UniqueData.GPConfig = new GamepadConfigReport();
                    UniqueData.GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(SelGameConfig.Config));
                    gameConfigDb.WriteLocalConfigId(SelGameConfig.LocalCfgId);
                    FLog.d("选择配置：InitUIData");
                    Task.Run(()=>
                    {
                        InitUIData();
                        JoystickViewModel.getInstance().InitJSData();
                        ChangeKbMoConfig();
                    }).ConfigureAwait(false);                    
                }
            }
            IsSwitchConfigId = false;
        }

        /// <summary>
        /// Sends the selected config's keyboard/mouse mapping to the service, tagged with the
        /// config's slot id; nothing is sent without a selection.
        /// </summary>
        public void ChangeKbMoConfig()
        {
            GamepadConfigReport GPConfig = new GamepadConfigReport();
            if(SelGameConfig == null)
            {
                return;
            }
            GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(SelGameConfig.Config));
            //不能够使用GamePadConfigId,需要使用配置的ID，告诉CTrl服务套装的ID
            GPConfig.GamepadConfigId = SelGameConfig.GPCfgId;
            GamePadConfigService.ApplyKbMoSpecifyCFG(FDGComPtoActionParams.Default, GPConfig);
        }
        /// <summary>
        /// Stores the random id in the selected config's payload; ignored when no config is
        /// selected.
        /// </summary>
        public void UpdateRandomId(int randomId)
        {
            if (SelGameConfig != null)
            {
                SelGameConfig.Config.ConfigRandomBean.Random = randomId;
            }
        }
        /// <summary>
        /// 当手柄链接数量发生变化，或者配置发生变化时候会触发
        /// </summary>
        public void OnGamePadInfoUpdate(Dictionary<int, FDGDeviceInfo> gamepadModel)
        {
            // Keeps the report id current even when the page is not rebuilt.
            if (UniqueData.GPConfig != null)
            {
                UniqueData.GPConfig.ReportId = UniqueData.ReportId;
            }
            // Rebuilds the page only while a pad is connected and no conversion is running.
            if (UniqueData.IsConnected == true && !IsConverting)
            {
                FLog.d("手柄信息变化：InitUIData");
                InitUIData();
            }
            CurrentFDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
            lastResName = CurrentFDGDeviceInfo?.FirmwareName;
            // The save button is needed only for devices without flash save.
            IsShowSaveButtonBox = !ConfigManagerUtils.IsSupportFlashAndConfigSave();
        }


        /// <summary>
        /// Rebuilds the page for the connected device and the selected config. It resets the main
        /// window's buttons and the sub-page instances, then returns if no device is selected.
        /// Images and theme come from the device's resource name, and feature boxes follow its
        /// version checks. The sub-page view models of the device's series get the config's LED and
        /// trigger data, and trigger boxes and auto-trigger state come from the mod lookup.
        /// ConvertConfig runs last. This method is called from both the UI thread and worker
        /// threads.
        /// </summary>
        public async void InitUIData()
        {
            FLog.d("LocalIndexViewModel InitUIData ConvertConfig");
            MainWindowViewModel.GetInstance().IsSofeWareButtonChecked = false;
            MainWindowViewModel.GetInstance().IsGamepadInfoButtonChecked = false;
            InitPageInstance();
            if (UniqueData.SelFDGDeviceInfo == null) return;
            //每次调用会在这里直接调用下UI界面控制
            resName = UniqueData.SelFDGDeviceInfo.ResName;
            //UI初始化
            GamePadUIModel.ConnectMode = UniqueData.SelFDGDeviceInfo?.ConnectMode;
            // Image paths are set through the dispatcher, which runs them on the UI thread. For
            // example, resource name "k1" gives "/Assets/Resources/product/k1/main.png". Language
            // "zh" picks the zh picture and link; any other language picks the en ones.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                GamePadUIModel.MainPic = "/Assets/Resources/product/" + resName + "/main.png";
                GamePadUIModel.BasicBgPic = "/Assets/Resources/product/" + resName + "/led_bg.png";
                GamePadUIModel.MotionBgPic = "/Assets/Resources/product/" + resName + "/motion_bg.jpg";
                GamePadUIModel.TriggerBgPic = "/Assets/Resources/product/" + resName + "/trigger_bg.jpg";
                GamePadUIModel.JoystickBgPic = "/Assets/Resources/product/" + resName + "/joystick_bg.jpg";
                if (App.lang == "zh")
                {
                    GamePadUIModel.AdPic = "/Assets/Resources/images/index/ad/pic_ad_zh.jpg";
                    GamePadUIModel.AdLink = "https://docs.example/ad/zh";
                }
                else
                {
                    GamePadUIModel.AdPic = "/Assets/Resources/images/index/ad/pic_ad_en.jpg";
                    GamePadUIModel.AdLink = "https://docs.example/ad/en";
                }

            }));
            // Colours get a leading "#", so for example "1E90FF" becomes "#1E90FF".
            ThemeModel.IsIP = (bool)UniqueData.SelFDGDeviceInfo?.IsIP;
            ThemeModel.ThemeBgColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
            ThemeModel.ThemeFrColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
            ThemeModel.ThemeFrHoverColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;
            ThemeModel.ThemeHomeResource = "/Assets/Resources/product/" + resName + "/ip_home.png";
            ThemeModel.ThemeTestResource = "/Assets/Resources/product/" + resName + "/test_bg.png";
            IsShowLedBox = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);
            IsShowBrustBox = GamePadVersionUtils.IsShowBurstBox(UniqueData.SelFDGDeviceInfo);
            // Exactly one of the two joystick layouts is shown, chosen by IsSupportV31Config.
            IsShowV30VersionJoystickConfig = !GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);
            IsShowV31VersionJoystickConfig = GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);

            // Trigger-capable devices also look up the selected game's mod here, which the
            // auto-trigger state below depends on.
            if(GamePadVersionUtils.IsSupportTrigger(UniqueData.SelFDGDeviceInfo))
            {
                IsShowScreenBox = true;
                IsShowFuncBox = true;
                UpdateGameMod();
             }
             else
             {
                IsShowFuncBox = true;
                IsShowScreenBox = false;
             }
             

             if (SelGameConfig != null)
             {
                TriggerMotorMainSwitch = SelGameConfig.Config.TriggerMapping.MainSwitch;
                SelectedConfigNameText = SelGameConfig.Name;
                IsMotorMainSwitch = SelGameConfig.Config.TriggerMapping.MainSwitch;
                if (SelGameConfig.Config.TriggerMapping.RightTrigger != null)
                {
                    Filter = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                    Scale = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;
                }
                // Each device series pairs its own LED page with its own trigger page; K1 and the
                // fallback branch also pick the motor.
                if(GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsFP3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsFP4Serial(UniqueData.SelFDGDeviceInfo))
                {
                        NewBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                }
                else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
                {
                    CommonBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                    TriggerK1ViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    if(BasicMotorList.Count > 0)
                    {
                        // The left motor's Scale is used as the motor type id; when nothing
                        // matches, SelMotor becomes null.
                        int MotorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                        SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == MotorType);
                    }
                }
                else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                {
                    NewBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                    TriggerK1ViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                }
                else
                {
                    CommonBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                    TriggerLinearViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    if (BasicMotorList.Count > 0)
                    {
                        int MotorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                        SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == MotorType);
                    }
                }

                // All three boxes start hidden, and at most one of them is shown by the branches
                // below.
                IsShowTriggerBox = false;
                IsShowMotionBox = false;
                IsShowK1TriggerBox = false;
                if (GamePadVersionUtils.IsTriggerVib(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowTriggerBox = true;
                }
                else if(GamePadVersionUtils.IsSupportTrigger(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowK1TriggerBox = true;
                    IsShowAutoTriggerBox2 = false;
                    IsShowUnSupportAutoTrigger = false;
                    IsShowSupportAutoTrigger = false;
                    // With a mod, its trigger type picks the mode tab, its IsOpen becomes the
                    // toggle, and its repair state shows the repair box. Setting the toggle runs
                    // OperaterAutoTrigger when the value changes. Without a mod, the custom tab
                    // (index 1) is chosen and the not-supported box is shown.
                    if (SelGameMod != null)
                    {
                        IsShowSupportAutoTrigger = true;
                        SelectedTriggerModeBoxIndex = (int)SelGameMod?.TriggerType;
                        IsOpenAutoTrigger = SelGameMod.IsOpen;
                        IsShowModRepairBox = SelGameMod.IsRepair;
                    }
                    else
                    {
                        SelectedTriggerModeBoxIndex = 1;
                        IsShowUnSupportAutoTrigger = true;
                    }
                    // Index 0 shows the auto box; any other value shows the custom box.
                    if (SelectedTriggerModeBoxIndex == 0)
                    {
                        IsShowAutoTriggerBox = true;
                        IsShowCustomTriggerBox = false;
                    }
                    else
                    {
                        IsShowAutoTriggerBox = false;
                        IsShowCustomTriggerBox = true;
                    }

                    if (SelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    {
                        // The stored auto-trigger mode number is turned into its display entry.
                        int lmode = SelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                        LeftTriggerMode = TriggerResources.GetTriggerMode(lmode);
                    }
                    if (SelGameConfig.Config.TriggerMapping.RightTrigger != null)
                    {
                        int rmode = SelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;
                        RightTriggerMode = TriggerResources.GetTriggerMode(rmode);
                    }
                }
                else
                {
                    IsShowTriggerBox = false;
                    if(GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo))
                    {
                        IsShowMotionBox = false;
                    }
                    else
                    {
                        IsShowMotionBox = true;
                    }
                }
                InitMotionUIData();
            }
            try
            {
                // Errors from the conversion are only logged.
                await ConvertConfig();
            }
            catch (Exception ex)
            {
                FLog.d("配置转换异常！" + ex);
            }
        }
        #region Loading handle

        /// <summary>
        /// Shows the loading overlay once the TCP service is up and a pad is connected, and hides
        /// it when InitDataStatus becomes true. Each wait polls every 10 ms with no timeout. The
        /// Task wraps an async lambda, so t completes at the lambda's first await; the loops go on
        /// by themselves and nothing waits on them.
        /// </summary>
        public async void Loading()
        {
            Task t = new Task(async () =>
            {
                //1等待TCPClient线程链接成功
                while (!TCPClient.IsTCPServiceSuccess)
                {
                    await Task.Delay(10);
                }
                //2.等待手柄链接成功，可能会存在手柄未链接，也需要进入页面的场合
                while (!UniqueData.IsConnected)
                {
                    await Task.Delay(10);
                }
                //3.显示
                FLog.d("Show Loading local index view");
                UpdateLoading(true);
                while (!InitDataStatus)
                {
                    await Task.Delay(10); 
                }
                UpdateLoading(false);
                FLog.d("Hide Loading local index view");

            });
            t.Start();
        }
        #endregion
        /// <summary>
        /// Sends the overlay state through the base class's aggregator.
        /// </summary>
        public void UpdateLoading(bool IsOpen)
        {
            FLog.d("Local Index UpdateLoading IsOpen:" + IsOpen);
            aggregator.UpdateLoading(new UpdateModel()
            {
                IsOpen = IsOpen
            });
        }
        /// <summary>
        /// Builds a GameConfigDb for the connected device and SelectGameId and loads it. On success
        /// it fills the list and selects a starting config. On the first call after a new
        /// connection, when ConfigManager.IsNeedTip is true, ProcessConsistency runs first. The
        /// starting config is the one tied to the device's active slot when a tip is needed,
        /// otherwise GetLocalConfig's choice. Returns true in every case; success shows in
        /// InitDataStatus.
        /// </summary>
        public async Task<bool> UpdateGameConfigList()
        {

            gameConfigDb = new GameConfigDb(UniqueData.SelFDGDeviceInfo, SelectGameId);
            IsShowSaveButtonBox = !ConfigManagerUtils.IsSupportFlashAndConfigSave();

            // The slot is read before the await, so the starting config follows the slot that was
            // active when loading began.
            int LocalCfgId = UniqueData.SelFDGDeviceInfo.SelCfgId;
            FLog.d("InitDataNew2" );
            // After this await, the rest of the method may run on a worker thread.
            bool status = await gameConfigDb.InitDataNew().ConfigureAwait(false);
            InitDataStatus = status;
            if (InitDataStatus)
            {
                GameConfigList = gameConfigDb.GetGameConfigsObs();

                FLog.d("配置冲突检测开始");
                if (IsNewConnect)
                {
                    IsNewConnect = false;
                    bool IsShowTipStatus = ConfigManager.IsNeedTip();
                    if (IsShowTipStatus)
                    {
                        bool Ret = await ProcessConsistency().ConfigureAwait(false);
                    }
                }
                FLog.d("配置冲突检测结束");

                GameConfig defaultItem;
                FLog.d("初始化配置:" + UniqueData.SelFDGDeviceInfo?.SelCfgId);
                if (ConfigManager.IsNeedTip())
                {
                    defaultItem = gameConfigDb.GetLocalConfigByGPCFGID(LocalCfgId, false);
                }
                else
                {
                    defaultItem = gameConfigDb.GetLocalConfig();
                }

                FLog.d("UpdateGameConfigList");
                ExecuteConfigItemSelectedCommand(defaultItem);

                // Builds the report when the selection step did not (defaultItem was null) but an
                // earlier config is still selected.
                if (UniqueData.GPConfig == null && SelGameConfig != null)
                {
                    UniqueData.GPConfig = new GamepadConfigReport();
                    UniqueData.GPConfig.ReportId = UniqueData.ReportId;
                    UniqueData.GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(SelGameConfig.Config));
                }
                defaultItem = null;
            }
            return true;
        }
        /// <summary>
        /// Drops the selected config here and in App.
        /// </summary>
        public void ClearData()
        {
            SelGameConfig = null;
            App.SelGameConfig = null;
        }

        /// <summary>
        /// Called from OnNavigatedFrom; drops pad-data and slot-change events and clears device
        /// data.
        /// </summary>
        public void Dispose()
        {
            UnSubscribe();
            RemoveIDeviceOperateData();
        }

        public bool IsShowModUpdateBox
        {
            get => _IsShowModUpdateBox;
            set { if (_IsShowModUpdateBox == value) return; _IsShowModUpdateBox = value; RaisePropertyChanged(); }
        }

        public ThemeModel ThemeModel { get => themeModel; set { if (Equals(themeModel, value)) return; themeModel = value; RaisePropertyChanged(); } }

        private int _selectedGameTypeIndex;
        public int SelectedGameTypeIndex { get => _selectedGameTypeIndex; set { if (_selectedGameTypeIndex == value) return; _selectedGameTypeIndex = value; RaisePropertyChanged(); } }
        private bool _isShowAllMod;
        /// <summary>
        /// Re-filters the game list when toggled, once the games have loaded.
        /// </summary>
        public bool IsShowAllMod { get => _isShowAllMod; set { if (_isShowAllMod == value) return; _isShowAllMod = value; RaisePropertyChanged(); if (FullGames != null) ChangeShowGameList(); } }

        /// <summary>
        /// Shows all games or only those with IsLocalGame. An empty result sets IsEmptyGame and
        /// clears IsEmptyGameConfig; a non-empty result leaves both flags as they were.
        /// </summary>
        public void ChangeShowGameList()
        {
            if (IsShowAllMod)
            {
                GameList = FullGames;
            }
            else
            {
                GameList = FullGames.Where(game => game.IsLocalGame).ToList();
            }
            if (GameList.Count == 0)
            {
                IsEmptyGame = true;
                IsEmptyGameConfig = false;
            }
        }

        private bool _IsShowModOK;
        private bool _IsShowModUDPOK;
        public bool IsShowModOK
        {
            get => _IsShowModOK;
            set { if (_IsShowModOK == value) return; _IsShowModOK = value; RaisePropertyChanged(); }
        }
        public bool IsShowModUDPOK
        {
            get => _IsShowModUDPOK;
            set { if (_IsShowModUDPOK == value) return; _IsShowModUDPOK = value; RaisePropertyChanged(); }
        }


        /// <summary>
        /// Returns the static instance, or null before any instance has been constructed.
        /// </summary>
        public static LocalIndexViewModel GetInstance()
        {
            if (instance == null)
            {
                return null;
            }
            return instance;
        }

        private bool _IsShowConfig;
        private bool _IsHideConfig;
        /// <summary>
        /// Keeps IsHideConfig the opposite of this value whenever it changes; setting IsHideConfig
        /// alone does not change this one.
        /// </summary>
        public bool IsShowConfig
        {
            get => _IsShowConfig;
            set { if (_IsShowConfig == value) return; _IsShowConfig = value; RaisePropertyChanged(); IsHideConfig = !IsShowConfig; }
        }
        public bool IsHideConfig
        {
            get => _IsHideConfig;
            set { if (_IsHideConfig == value) return; _IsHideConfig = value; RaisePropertyChanged(); }
        }

        private bool _IsEmptyGame;
        public bool IsEmptyGame
        {
            get => _IsEmptyGame;
            set { if (_IsEmptyGame == value) return; _IsEmptyGame = value; RaisePropertyChanged(); }
        }

        private bool _IsEmptyGameConfig;
        public bool IsEmptyGameConfig
        {
            get => _IsEmptyGameConfig;
            set { if (_IsEmptyGameConfig == value) return; _IsEmptyGameConfig = value; RaisePropertyChanged(); }
        }
    }
}
