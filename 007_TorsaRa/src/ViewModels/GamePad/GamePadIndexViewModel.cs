/*
 * Drives a Prism WPF page for choosing, reading and applying gamepad configuration slots, and for
 * editing the per-game config entries kept in GameConfigDb. Two platform modes each build four
 * slot entries: xinput entries carry device slots 0-3 and switch entries carry slots 4-7.
 * GetConfig asks GamePadConfigService to read a slot. The answer comes back later through
 * GamePadConfigEvent, which is subscribed in OnNavigatedTo and released in OnNavigatedFrom.
 * OnUpdateGamepadConfigModel stores that answer in SelectGamepadConfig, and ApplyConfig writes a
 * copy of it into UniqueData.GPConfig. The constructor publishes itself in the static Instance so
 * other view models can reach the page.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Database;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using LibCommon;
using LibCommon.Model;
using LibCommon.Model.Ad;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace TorsaRa.ViewModels.GamePad
{
    /// <summary>
    /// Implementing IConfirmNavigationRequest makes Prism call ConfirmNavigationRequest before
    /// leaving this page, so the page can veto the move or clean up regions first.
    /// </summary>
    public class GamePadIndexViewModel : BaseSwitchModel, IConfirmNavigationRequest
    {
        #region 变量
        /// <summary>
        /// Each constructor call overwrites this, so it always points at the most recently built
        /// page, or is null before the first one.
        /// </summary>
        public static GamePadIndexViewModel Instance;

        private DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs> _tabSelectionChangedCommand;
        private DelegateCommand<string> _PlatformModeCommand;

        /// <summary>
        /// Id of the slot last requested from the device, used by GetConfig to skip a repeat read.
        /// -1 is the "nothing requested" value: no slot Id in either list is negative, so it never
        /// matches.
        /// </summary>
        public int currentConfigId = -1;

        private double _DelConfigOpacity;
        #region 只读
        private readonly IContainerProvider containerProvider;
        private readonly IRegionManager regionManager;
        #endregion
        /// <summary>
        /// This flag and the next back the two platform-mode radio buttons, and
        /// ExecutePlatformModeCommand keeps them mutually exclusive.
        /// </summary>
        private bool isPlatformModeCheckd0 = false;
        private bool isPlatformModeCheckd1 = false;
        private int selectedIndex = 0;
        private List<IndexBanner> indexBanners;
        private GamepadConfigModel selectGamepadConfig;
        private ObservableCollection<GamepadConfigModel> gpConfigList;
        private Action focusAction;
        private Action selectAllAction;
        private List<GameModel> _gameList;
        private ObservableCollection<GameConfig> gameConfigList;
        private GameListDb gameListDb;
        private bool isShowSaveButtonTest = false;
        private int selectGameId = 0;
        private int selectGameConfigId = 0;
        private bool toggleButtonIsChecked = false;
        private bool configToggleButtonIsChecked = false;
        private bool configNameIsReadOnly = true;
        #endregion

        #region 构造函数
        /// <summary>
        /// The base InitData runs before this class's InitData. Instance is assigned only
        /// afterwards, so anything reached during InitData that calls GetInstance sees the previous
        /// page or null. CurrentMode "switch" matches the switch list that InitData builds.
        /// </summary>
        public GamePadIndexViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider)
        {
            this.containerProvider = containerProvider;
            this.regionManager = regionManager;
            base.InitData();
            InitData();
            Instance = this;
            CurrentMode = "switch";
            DelConfigOpacity = 1;
        }

        /// <summary>
        /// Wires every command to its handler and creates both databases. It finishes by loading
        /// the switch slot list, which also fires the first device read when a device is connected.
        /// </summary>
        public void InitData()
        {
            ThemeModel = new ThemeModel();//界面整体颜色；
            ModifyConfigNameCmd = new DelegateCommand<GameConfig>(RenameGameConfig);
            SaveConfigNameCmd = new DelegateCommand<GameConfig>(SaveConfig);
            CopyConfigNameCmd = new DelegateCommand<GameConfig>(CopyConfig);
            DelConfigNameCmd = new DelegateCommand<GameConfig>(DelConfig);
            ModifyConfigCmd = new DelegateCommand<GameConfig>(ModifyConfig);
            ConfigNameLostFocusCmd = new DelegateCommand<GameConfig>(GameConfigLostFocus);
            ReadGamePadConfigCmd = new DelegateCommand<object>(ReadGamePadConfig);
            ApplyConfigCmd = new DelegateCommand<object>(ApplyConfig);
            GetConfigCmd = new DelegateCommand<GamepadConfigModel>(GetConfig);
            SelectionChangedCmd = new DelegateCommand<GamepadConfigModel>(ConfigItemSelectionChanged);
            gameListDb = new GameListDb();
            // This must be set before the next line, because GameConfigDb receives the game id
            // when it is constructed. Nothing in this class rebuilds gameConfigDb when
            // SelectGameId changes later.
            SelectGameId = 374;//默认值
            gameConfigDb = new GameConfigDb(UniqueData.SelFDGDeviceInfo, SelectGameId);

            IndexBanners = new List<IndexBanner>
            {
                new IndexBanner { Id = 1,Title = "banner1",Url = "/Assets/Resources/images/index/index_banner_1.png" },
                new IndexBanner { Id = 2,Title = "banner2",Url = "/Assets/Resources/images/index/index_banner_2.png" },
                new IndexBanner { Id = 3,Title = "banner3",Url = "/Assets/Resources/images/index/index_banner_3.png" },
            };

            // The page opens in switch mode, so the switch slot list is built first.
            InitSwitchGPConfigList();
        }
        #endregion

        #region 获取当前的实例对象
        /// <summary>
        /// Returns the page built most recently, or null if no page has been constructed yet.
        /// </summary>
        public static GamePadIndexViewModel GetInstance()
        {
            if (Instance == null)
            {
                return null;
            }

            return Instance;
        }

        public DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs> TabSelectionChangedCommand =>
            _tabSelectionChangedCommand ?? (_tabSelectionChangedCommand = new DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs>(OnTabSelectionChanged));

        /// <summary>
        /// SelectionChanged also bubbles up from nested selectors, so only events whose first added
        /// item is a TabItem are handled. Tab 0 refreshes the main UI data and tab 2 loads the
        /// joystick config. Any other tab only records its position.
        /// </summary>
        private void OnTabSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is TabItem tabItem)
            {
                TabControl parentTabControl = tabItem.Parent as TabControl;
                SelectedMainTabIndex = parentTabControl.Items.IndexOf(tabItem);
                if (SelectedMainTabIndex == 0)
                {
                    FLog.d("GamePadIndexViewModel OnTabSelectionChanged ConvertConfig");
                    InitUIData();
                }
                if (SelectedMainTabIndex == 2)
                {
                    InitJSUIConfigData();
                }
            }
        }
        #endregion

        #region xinput模式的手柄配置列表初始化
        //获取手柄配置列表
        public void InitXInputGPConfigList()
        {
            // In xinput mode the Ids are 1-4 and Index holds the device slot 0-3. Index is the
            // value that is sent to the device.
            this.GPConfigList = new ObservableCollection<GamepadConfigModel> {
               new GamepadConfigModel { Id = 1,Index = 0, Name = StrResources.config+1, Config = new AllConfigBean { } },
               new GamepadConfigModel { Id = 2,Index = 1 , Name = StrResources.config+2, Config = new AllConfigBean { } },
               new GamepadConfigModel { Id = 3,Index = 2 , Name = StrResources.config+3, Config = new AllConfigBean { } },
               new GamepadConfigModel { Id = 4,Index = 3 , Name = StrResources.config+4, Config = new AllConfigBean { } },
            };

            // A stored xinput slot below 4 becomes the list position directly, and anything else
            // falls back to 0. For example, SelCfgId 2 gives SelectedIndex 2, which matches the
            // entry with Index 2 (Id 3), so GetConfig reads device slot 2.
            if (UniqueData.SelFDGDeviceInfo.SelCfgId < 4)
            {
                SelectedIndex = UniqueData.SelFDGDeviceInfo.SelCfgId;
            }
            else
            {
                SelectedIndex = 0;
            }
            var gamepadConfigModel = GPConfigList.FirstOrDefault(t => t.Index == SelectedIndex);
            GetConfig(gamepadConfigModel);
        }
        #endregion

        #region switch模式的手柄配置列表初始化
        //获取手柄配置列表
        public void InitSwitchGPConfigList()
        {
            // In switch mode the Ids 0-3 equal the list positions, and Index holds the device slot
            // 4-7.
            this.GPConfigList = new ObservableCollection<GamepadConfigModel> {
               new GamepadConfigModel { Id = 0,Index = 4, Name = StrResources.ControllerSettings_Configuration+1, Config = new AllConfigBean { } },
               new GamepadConfigModel { Id = 1,Index = 5 , Name = StrResources.ControllerSettings_Configuration +2, Config = new AllConfigBean { } },
               new GamepadConfigModel { Id = 2,Index = 6 , Name = StrResources.ControllerSettings_Configuration +3, Config = new AllConfigBean { } },
               new GamepadConfigModel { Id = 3,Index = 7 , Name = StrResources.ControllerSettings_Configuration +4, Config = new AllConfigBean { } },
            };

            // The stored switch slot is mapped back to a list position by subtracting 4, and
            // values outside 4-7 fall back to 0. For example, SelSwitchCfgId 6 gives SelectedIndex
            // 2. The Id lookup then finds the entry with Index 6.
            if (UniqueData.SelFDGDeviceInfo.SelSwitchCfgId >= 8)
            {
                SelectedIndex = 0;
            }
            else if (UniqueData.SelFDGDeviceInfo.SelSwitchCfgId >= 4)
            {
                SelectedIndex = (int)(UniqueData.SelFDGDeviceInfo.SelSwitchCfgId - 4);
            }
            else
            {
                SelectedIndex = 0;
            }

            var gpConfigModel = GPConfigList.FirstOrDefault(t => t.Id == SelectedIndex);
            GetConfig(gpConfigModel);
        }
        #endregion

        #region 手柄当前配置名称编辑
        /// <summary>
        /// Hides the save button and then persists the entry, including its edited name, through
        /// gameConfigDb.
        /// </summary>
        public void SaveConfig(GameConfig gameConfig)
        {
            gameConfig.IsShowSaveButton = false;
            FLog.d("SaveConfig UpdateGameConfigs");
            gameConfigDb.UpdateGameConfigs(gameConfig);         
        }

        /// <summary>
        /// After the copy is stored, the whole list is reloaded from the database, so bindings
        /// receive a new collection rather than an in-place update.
        /// </summary>
        public void CopyConfig(GameConfig gameConfig)
        {
            gameConfig.IsCheckedToggleButton = false;
            gameConfigDb.CopyGameConfig(gameConfig);
            GameConfigList = gameConfigDb.GetGameConfigsObs();
        }

        /// <summary>
        /// As with copying, the list is rebuilt from the database so the deleted entry drops out of
        /// the view.
        /// </summary>
        public void DelConfig(GameConfig gameConfig)
        {
            gameConfigDb.DelGameConfig(gameConfig);
            GameConfigList = gameConfigDb.GetGameConfigsObs();
        }

        /// <summary>
        /// Makes the name editable and shows its save button. It then selects all of the text and
        /// moves focus into it, through actions that the view supplies on the entry.
        /// IsShowSaveButtonTest is set even when no entry is passed.
        /// </summary>
        public void RenameGameConfig(GameConfig gameConfig)
        {
            if (gameConfig != null)
            {
                gameConfig.IsReadOnlyConfigName = false;
                gameConfig.IsCheckedToggleButton = false;
                gameConfig.IsShowSaveButton = true;
                gameConfig.SelectAllAction?.Invoke();
                gameConfig.FocusAction?.Invoke();
            }

            IsShowSaveButtonTest = true;
        }

        /// <summary>
        /// Returns the name to read-only and hides the save button. It does not write to
        /// gameConfigDb; only SaveConfig persists the name.
        /// </summary>
        public void ModifyConfig(GameConfig gameConfig)
        {
            gameConfig.IsReadOnlyConfigName = true;
            gameConfig.IsShowSaveButton = false;
        }
        /// <summary>
        /// Lost focus ends editing in the same way as ModifyConfig and does not persist anything.
        /// </summary>
        public void GameConfigLostFocus(GameConfig gameConfig)
        {
            gameConfig.IsReadOnlyConfigName = true;
            gameConfig.IsShowSaveButton = false;
        }
        #endregion

        #region 手柄配置当前配置
        /// <summary>
        /// A null device dictionary means no device is connected, so no read is sent.
        /// Convert.ToInt32 accepts the command parameter as either a number or a numeric string,
        /// and a non-numeric string throws FormatException.
        /// </summary>
        public void ReadGamePadConfig(object ConfigId)
        {
            if (UniqueData.FDGDeviceDic == null)
            {
                return;
            }

            FLog.d("Read Switch ConfigId：" + ConfigId);

            GamePadConfigService.ReadGamePadConfig(Convert.ToInt32(ConfigId));
        }
        //获取配置文件
        public void GetConfig(GamepadConfigModel configModel)
        {
            if (configModel == null)
            {
                return;
            }
            //增加还未连接的代码
            if (UniqueData.FDGDeviceDic == null)
            {
                return;
            }
            //防止读取自身配置  
            if (this.currentConfigId == configModel.Id)
            {
                return;
            }

            Task.Run(async () =>
            {
                UpdateLoading(true);
                await Task.Delay(6000);
                UpdateLoading(false);
            });

            FLog.d("Read Switch ConfigId：" + configModel.Index.ToString());

            GamePadConfigService.ReadGamePadConfig(configModel.Index);
            this.currentConfigId = configModel.Id;
            // Stores the list Id, not the device slot. In switch mode that is 0-3, while the slot
            // in Index is 4-7.
            GlbData.SwitchConfigId = (uint)currentConfigId;
        }
        #endregion

        #region 手柄当前配置改变
        //获取选中的配置 selectConfig
        public void ConfigItemSelectionChanged(GamepadConfigModel configModel)
        {
            if (configModel == null)
            {
                this.SelectedIndex = 1;
                configModel = GPConfigList.FirstOrDefault(t => t.Id == SelectedIndex);
            }

            FLog.d("Selected change id:" + configModel?.Id);
            if (configModel?.Id >= 0)
            {
                GetConfig(configModel);
            }
        }
        #endregion

        #region 应用当前的配置
        /// <summary>
        /// RemoveIDeviceOperateData runs before any guard, so it runs even when the apply is then
        /// refused. IsWritingConfig blocks overlapping writes and shows an error for 2 seconds.
        /// This method sets the flag, but nothing in this class clears it.
        /// </summary>
        public void ApplyConfig(object applyType)
        {
            RemoveIDeviceOperateData();
            if (UniqueData.GPConfig == null || SelectGamepadConfig == null)
            {
                return;
            }
            if (UniqueData.IsWritingConfig)
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.ApplyConfig_error_tip1, 2000, false);
                return;
            }

            UniqueData.IsWritingConfig = true;
            UpdateLoading(true);

            if (App.SelGameConfig == null)
            {
                App.SelGameConfig = new GameConfig();
            }
            // SelectGamepadConfig is set only by OnUpdateGamepadConfigModel, so applying before a
            // config has arrived from the device is refused above.
            App.SelGameConfig.Config = SelectGamepadConfig.Config;

            // Serialising and deserialising gives GPConfig.ConfigBean its own object graph. Later
            // edits to App.SelGameConfig.Config therefore do not reach the config that is being
            // written.
            UniqueData.GPConfig.ConfigBean = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(App.SelGameConfig.Config));
            UniqueData.GPConfig.GamepadConfigId = SelectGamepadConfig.Index;


            GamePadConfigService.ApplyConfig(FDGComPtoActionParams.GamePadSpaceId, true);
            // Records the applied device slot so that InitSwitchGPConfigList reselects it next
            // time. For example, slot 6 maps back to list position 2.
            UniqueData.SelFDGDeviceInfo.SelSwitchCfgId = UniqueData.GPConfig.GamepadConfigId;
        }
        #endregion

        #region 初始化时获取数据监听
        /// <summary>
        /// Must be paired with UnSetSubscribe. OnNavigatedTo subscribes and OnNavigatedFrom
        /// unsubscribes, so each visit adds and removes exactly one handler.
        /// </summary>
        public void SetSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigEvent>().Subscribe(OnUpdateGamepadConfigModel);
        }

        public void UnSetSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigEvent>().Unsubscribe(OnUpdateGamepadConfigModel);
        }

        //获取最新的数据
        public void OnUpdateGamepadConfigModel(GamepadConfigModel gConfigModel)
        {
            if (gConfigModel.Config == null)
            {
                return;
            }

            SelectGamepadConfig = gConfigModel;
            SelGameConfig = new GameConfig();
            SelGameConfig.Config = gConfigModel.Config;
            SelGameConfig.GPCfgId = gConfigModel.Index;
            _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);

            FLog.d("OnUpdateGamepadConfigModel:" + UniqueData.PageMode);
            InitUIData();
        }
        #endregion

        #region 导航的跳转事件区域
        /// <summary>
        /// Every path reaches continuationCallback exactly once. Going to an unconnected view is
        /// refused while any device is in the dictionary; otherwise this page's region is removed.
        /// Going to the local index view removes the region and switches the navigation bar to
        /// local config.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            bool result = true;

            if (navigationContext.Uri.ToString() == PrismManager.UnConnectView ||
              navigationContext.Uri.ToString() == PrismManager.UnConDetailView)
            {
                if (UniqueData.FDGDeviceDic != null && UniqueData.FDGDeviceDic.Count > 0)
                {
                    result = false;
                }
                else
                {
                    regionManager.Regions.Remove(PrismManager.GamePadIndexView);//添加后防止重新加载
                }
            }

            if (navigationContext.Uri.ToString() == PrismManager.LocalIndexView)
            {
                regionManager.Regions.Remove(PrismManager.GamePadIndexView);//添加后防止重新加载
                MainWindowViewModel.GetInstance().IsShowLocalConfigNav = true;
                MainWindowViewModel.GetInstance().IsShowNavGamePad = false;
            }
            continuationCallback(result);
        }

        /// <summary>
        /// Subscribes for device answers first so that reads made from this page are received. It
        /// then sets the panel flags from the device series. F3, K1, K2 and F4 show the trigger tab
        /// and hide both motion and motor info. M1 also hides motion but shows motor info. Any
        /// other series shows motor info only when motion is not supported.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            SetSubscribe();

            UniqueData.PageMode = "switch";

            MainWindowViewModel.GetInstance().CurrentUri = navigationContext.Uri.ToString();
            MainWindowViewModel.GetInstance().IsShowNavGamePad = true;
            MainWindowViewModel.GetInstance().IsShowLocalConfigNav = true;

            IsShowMotionTabBox = false;
            IsShowMotionInfoBox = false;
            IsShowMotionBox = GamePadVersionUtils.IsSupportMotion(UniqueData.SelFDGDeviceInfo);

            if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerTabBox = true;
                IsShowMotionBox = false;
                IsShowMotorInfoBox = false;
            }
            else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerTabBox = true;
                IsShowMotionBox = false;
                IsShowMotorInfoBox = false;
            }
            else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerTabBox = true;
                IsShowMotionBox = false;
                IsShowMotorInfoBox = false;
            }
            else if (GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerTabBox = true;
                IsShowMotionBox = false;
                IsShowMotorInfoBox = false;
            }
            else if (GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo))
            {
                IsShowMotionBox = false;
                IsShowTriggerTabBox = true;
                IsShowMotorInfoBox = true;
            }
            else
            {
                IsShowTriggerTabBox = true;
                IsShowMotorInfoBox = !IsShowMotionBox;
            }

            //出现保存按钮
            IsShowSaveButtonBox = !ConfigManagerUtils.IsSupportFlashAndConfigSave();
        }

        /// <summary>
        /// Returning false tells Prism not to reuse an existing page for this navigation. Each
        /// visit therefore constructs a new view model and reassigns Instance.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            UnSetSubscribe();
        }
        #endregion

        #region 事件处理区域
        public DelegateCommand<string> PlatformModeCommand =>
                    _PlatformModeCommand ?? (_PlatformModeCommand = new DelegateCommand<string>(ExecutePlatformModeCommand));
        /// <summary>
        /// "0" selects xinput and "1" selects switch; any other value only refreshes the
        /// save-button flag. currentConfigId is reset before the list is rebuilt, otherwise
        /// GetConfig could skip a needed read. For example, if switch Id 1 (slot 5) was last read
        /// and xinput then selects its first entry, that entry also has Id 1, and without the reset
        /// slot 0 would never be read.
        /// </summary>
        void ExecutePlatformModeCommand(string param)
        {
            if (param == "0")
            {
                IsPlatformModeCheckd0 = true;
                IsPlatformModeCheckd1 = false;
                UniqueData.PageMode = "xinput";
                this.currentConfigId = -1;
                InitXInputGPConfigList();
            }
            else if (param == "1")
            {
                IsPlatformModeCheckd1 = true;
                IsPlatformModeCheckd0 = false;
                UniqueData.PageMode = "switch";
                this.currentConfigId = -1;
                InitSwitchGPConfigList();
            }

            IsShowSaveButtonBox = !ConfigManagerUtils.IsSupportFlashAndConfigSave();
        }
        /// <summary>
        /// Only the constructor sets this, to 1.
        /// </summary>
        public double DelConfigOpacity
        {
            get { return _DelConfigOpacity; }
            private set => SetProperty(ref _DelConfigOpacity, value);
        }
        #endregion
        #region 手柄管理区域

        #region 重命名配置文件名称事件
        /// <summary>
        /// These commands are created in InitData and bound to the per-game config entries.
        /// </summary>
        public DelegateCommand<GameConfig> ModifyConfigNameCmd { get; private set; }
        public DelegateCommand<GameConfig> CopyConfigNameCmd { get; private set; }
        public DelegateCommand<GameConfig> DelConfigNameCmd { get; private set; }
        public DelegateCommand<GameConfig> SaveConfigNameCmd { get; private set; }
        public DelegateCommand<GameConfig> ModifyConfigCmd { get; private set; }
        public DelegateCommand<GameConfig> ConfigNameLostFocusCmd { get; private set; }
        #endregion 重命名配置文件名称事件

        /// <summary>
        /// These commands are created in InitData, and each forwards to the method with the
        /// matching name.
        /// </summary>
        public DelegateCommand<object> ReadGamePadConfigCmd { get; private set; }
        public DelegateCommand<object> ApplyConfigCmd { get; private set; }
        public DelegateCommand<GamepadConfigModel> GetConfigCmd { get; private set; }
        public DelegateCommand<GamepadConfigModel> SelectionChangedCmd { get; private set; }

        #endregion
        #region 通用逻辑处理方法区域
        /// <summary>
        /// Clears both the page's selected game config and the app-wide one. ApplyConfig recreates
        /// App.SelGameConfig when it finds it null.
        /// </summary>
        public void ClearData()
        {
            this.SelGameConfig = null;
            App.SelGameConfig = null;
        }
        #endregion

        #region 绑定属性
        public bool IsPlatformModeCheckd0
        {
            get { return isPlatformModeCheckd0; }
            set => SetProperty(ref isPlatformModeCheckd0, value);
        }

        public bool IsPlatformModeCheckd1
        {
            get { return isPlatformModeCheckd1; }
            set => SetProperty(ref isPlatformModeCheckd1, value);
        }

        /// <summary>
        /// Position in GPConfigList. It is set from the stored device slot when a list is built,
        /// and set to 1 by the null-selection fallback.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { SetProperty(ref selectedIndex, value); }
        }
        public List<IndexBanner> IndexBanners
        {
            get { return indexBanners; }
            set => SetProperty(ref indexBanners, value);
        }

        /// <summary>
        /// Stays null until the first device answer arrives, and ApplyConfig returns early while it
        /// is null.
        /// </summary>
        public GamepadConfigModel SelectGamepadConfig
        {
            get { return selectGamepadConfig; }
            set => SetProperty(ref selectGamepadConfig, value);
        }

        /// <summary>
        /// The whole collection is replaced whenever the platform mode changes.
        /// </summary>
        public ObservableCollection<GamepadConfigModel> GPConfigList
        {
            get { return gpConfigList; }
            set { SetProperty(ref gpConfigList, value); }
        }

        public Action FocusAction
        {
            get { return focusAction; }
            set => SetProperty(ref focusAction, value);
        }

        public Action SelectAllAction
        {
            get { return selectAllAction; }
            set => SetProperty(ref selectAllAction, value);
        }

        /// <summary>
        /// Replaced with a fresh collection from gameConfigDb after every copy or delete.
        /// </summary>
        public ObservableCollection<GameConfig> GameConfigList
        {
            get { return gameConfigList; }
            set => SetProperty(ref gameConfigList, value);
        }

        public List<GameModel> GameList
        {
            get { return _gameList; }
            set => SetProperty(ref _gameList, value);
        }

        public bool IsShowSaveButtonTest
        {
            get { return isShowSaveButtonTest; }
            set { SetProperty(ref isShowSaveButtonTest, value); }
        }
        public int SelectGameConfigId
        {
            get { return selectGameConfigId; }
            set { SetProperty(ref selectGameConfigId, value); }
        }
        public int SelectGameId
        {
            get { return selectGameId; }
            set { SetProperty(ref selectGameId, value); }
        }
        public bool ConfigToggleButtonIsChecked
        {
            get { return configToggleButtonIsChecked; }
            set { SetProperty(ref configToggleButtonIsChecked, value); }
        }

        public bool ToggleButtonIsChecked
        {
            get { return toggleButtonIsChecked; }
            set { SetProperty(ref toggleButtonIsChecked, value); }
        }
        public bool ConfigNameIsReadOnly
        {
            get { return configNameIsReadOnly; }
            set { SetProperty(ref configNameIsReadOnly, value); }
        }
        #endregion 绑定数据
    }
}
