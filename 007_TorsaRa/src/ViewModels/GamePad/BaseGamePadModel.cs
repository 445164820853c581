/*
 * Backs the gamepad configuration page as a shared, singleton-style view model. The container
 * constructor stores itself in the static instance, subscribes to events, picks the basic and
 * trigger sub view models for the connected device's series, and builds the default joystick-curve
 * geometry. InitUIData later reads the selected GameConfig into page properties, hands the LED and
 * trigger sections to the matching sub view models, and then awaits ConvertConfig. Device-series
 * checks on UniqueData.SelFDGDeviceInfo drive both construction and UI filling, so their branches
 * must stay in the same order. Most remaining members are backing fields for bound properties and
 * commands.
 */
using TorsaRa.ViewModels.GamePad.Config;
using LibCommon.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Model;
using LibCommon.Enums;
using Newtonsoft.Json;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using TorsaRa.Common.Database;
using Prism.Regions;
using TorsaRa.Common.DataManager;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Model.IndexModel;
using System.Security.Policy;
using TorsaRa.Common.Constant.GamePadConfig;
using LibCommon.Model.GamepadConfigBean;
using System.Windows.Media.Media3D;
using Microsoft.Toolkit.Uwp.Notifications;
using TorsaRa.Views.GamePad.Config;
using TorsaRa.Views.GamePad;
using System.Threading.Channels;
using System.Collections.Concurrent;
using MaterialDesignThemes.Wpf;
using System.Windows.Controls;
using System.Windows.Threading;
using TorsaRa.Assets.Localization.Language;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
    {

        /// <summary>
        /// 实例
        /// </summary>
        private static BaseGamePadModel instance;
        /// <summary>
        /// Static, so every BaseGamePadModel object shares this, both the one made by GetInstance
        /// and the one made through the container.
        /// </summary>
        public static ConfigManager _configManager;
        /// <summary>
        /// Static as well, so the selected config type is shared by all instances, not kept per
        /// page object.
        /// </summary>
        public static int SelectedConfigType;

        public GameConfigDb gameConfigDb;


        #region  ======================= 操作灯台 =======================

        private int _joystickCurveType;
        /// <summary>
        /// InitData resets this to 1 each time a device is present.
        /// </summary>
        public int JoystickCurveType
        {
            get { return _joystickCurveType; }
            set
            {
                // This guard means that assigning the current value raises no property change.
                if (_joystickCurveType != value)
                {
                    SetProperty(ref _joystickCurveType, value);
                }
            }
        }



        /// <summary>
        /// 基础设置页面，
        /// </summary>
        public static FuncSettingView funcSettingView;
        private DelegateCommand _FuncSettingCommand;


        /// <summary>
        /// 截屏设置
        /// </summary>
        private DelegateCommand _ScreenSettingCmd;

        //基础设置
        private DelegateCommand<KeyMappingBean> _SettingCommand;
        /// <summary>
        /// 按鍵配置
        /// </summary>
        private KeyMappingBean currentKeyMapping;
        private KeyMappingBean lastCurrentKeyMapping;
        /// <summary>
        /// Static, so one key detail view is shared by all instances of this model.
        /// </summary>
        public static KeyDetailView keyDetailView;

        private DelegateCommand<string> _GoNavTabCommand;
        private DelegateCommand<string> _ImageClickCommand;
        private DelegateCommand<string> _SubCommand;
        private DelegateCommand<string> _AddCommand;
        private DelegateCommand<string> _NavigateStrCommand;
        private bool isShowMacroButtonBox;
        private bool isShowBrustButtonBox;
        protected string resName;
        private ThemeModel themeModel;
        /// <summary>
        /// Static flag shared by all instances.
        /// </summary>
        public static bool IsConverting;
        private GameConfig selGameConfig;
        private GameConfig LastSelGameConfig;

        /// <summary>
        /// Chooses the basic and trigger sub view models for the selected device series. It also
        /// resets the joystick classic-type flag and the default tip. InitUIData repeats the same
        /// series tests in the same order, so each page gets the data type it was built for.
        /// </summary>
        public void InitPageInstance()
        {
            IsShowJoystickClassicType = false;
            JoystickTypeDefaultTip = StrResources.Joystick_Default_Describe;
            // The F3, F4, FP3 and FP4 tests come first. A device that passes one of these never
            // reaches the K1 or K2 branches.
            if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo) ||
                GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo) ||
                GamePadVersionUtils.IsFP3Serial(UniqueData.SelFDGDeviceInfo) ||
                GamePadVersionUtils.IsFP4Serial(UniqueData.SelFDGDeviceInfo))
            {
                CurrentBasicViewModel = new NewBasicViewModel();
                CurrentTriggerViewModel = new TriggerViewModel();
            }
            else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
            {
                // A K1 device pairs the common basic page with the K1 trigger page.
                CurrentBasicViewModel = new CommonBasicViewModel();
                CurrentTriggerViewModel = new TriggerK1ViewModel();
            }
            else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                // A K2 device mixes the two: the newer basic page with the K1 trigger page.
                CurrentBasicViewModel = new NewBasicViewModel();
                CurrentTriggerViewModel = new TriggerK1ViewModel();
            }
            else
            {
                // Any series not matched above uses the common basic page and the linear trigger
                // page.
                CurrentBasicViewModel = new CommonBasicViewModel();
                CurrentTriggerViewModel = new TriggerLinearViewModel();
            }
        }


        #endregion

        /// <summary>
        /// Rebuilds the per-device UI state from scratch. Returning early when no device is
        /// selected leaves all earlier values in place.
        /// </summary>
        public void InitData()
        {
            if (UniqueData.SelFDGDeviceInfo == null) return;


            GamePadUIModel = new GamePadUIModel();
            // InitUIData builds every product image path from this name, so InitData has to run
            // for a device before its UI data is filled.
            resName = UniqueData.SelFDGDeviceInfo?.ResName;

            // Both left-stick drag handles start at (-15, -15). This equals MinXYValue and the
            // negative of PointHalf.
            Point1 = new DraggablePointViewModel() { X = -15, Y = -15 };
            Point2 = new DraggablePointViewModel() { X = -15, Y = -15 };

            RPoint1 = new DraggablePointViewModel() { X = -15, Y = -15 };
            RPoint2 = new DraggablePointViewModel() { X = -15, Y = -15 };

            // Line1 starts at (0, 250). The 250 matches MaxUIValue and RealCalMaxXYValue, and the
            // other two lines start with zero length.
            Line1 = new LineViewModel() { X1 = 0, Y1 = 250, X2 = 0, Y2 = 0 };
            Line2 = new LineViewModel() { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };
            Line3 = new LineViewModel() { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };


            // The right-stick handles and lines get the same starting values as the left-stick
            // ones.
            RLine1 = new LineViewModel() { X1 = 0, Y1 = 250, X2 = 0, Y2 = 0 };
            RLine2 = new LineViewModel() { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };
            RLine3 = new LineViewModel() { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };

            JoystickCurveType = 1;

            // Joystick and motion defaults are filled after the curve points and lines exist, and
            // before the motor list is set.
            InitDataJoystick();
            InitDataMotion();

            // InitUIData looks up SelMotor in this list, but only when it holds at least one
            // entry.
            BasicMotorList = BasicMotor.TypeList;
        }



        /// <summary>
        /// Lazily creates an object through the parameterless constructor only when no instance is
        /// stored yet. Because the container constructor also assigns instance, later calls return
        /// the container-built page rather than a new object.
        /// </summary>
        public static BaseGamePadModel GetInstance()
        {
            if (instance == null)
            {
                instance = new BaseGamePadModel();
            }

            return instance;
        }



        /// <summary>
        /// Unlike the container constructor, this one subscribes to nothing and does not call
        /// InitPageInstance or InitData. Only the UI model and the global action limits are set
        /// here.
        /// </summary>
        public BaseGamePadModel()
        {
            GamePadUIModel = new GamePadUIModel();

            // Every device that does not pass the F3 test sets the global limits here; F3 devices
            // leave them as they are.
            if (!GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo))
            {
                // For example, 128 is stored here and 128 / 2 = 64 is stored as the single limit,
                // which fits in a byte.
                GlbConstant.MacMaxActionNum = GamepadRealMaxXYValue;
                GlbConstant.SingleMacMaxActionNum = (byte)(GlbConstant.MacMaxActionNum / 2);
            }

            IsShowAllConfigStackPanel = false;

        }
        /// <summary>
        /// Runs setup in a fixed order: events are subscribed first, then the sub view models are
        /// chosen, then the geometry and joystick/motion defaults are built.
        /// </summary>
        public BaseGamePadModel(IContainerProvider containerProvider) : base(containerProvider)
        {
            // Assigned first, so that anything reached through GetInstance during the later setup
            // calls sees this object.
            instance = this;

            // Clears the software and gamepad-info toggle states on the main window's shared view
            // model.
            MainWindowViewModel.GetInstance().IsSofeWareButtonChecked = false;
            MainWindowViewModel.GetInstance().IsGamepadInfoButtonChecked = false;

            SetSubscribe();
            InitPageInstance();
            InitData();
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        public async void InitUIData()
        {
            // Both guards return without touching any page value, so the UI keeps whatever it
            // showed before.
            if (UniqueData.SelFDGDeviceInfo == null) return;
            if (SelGameConfig == null) return;

            GamePadUIModel.ConnectMode = UniqueData.SelFDGDeviceInfo?.ConnectMode;
            // Paths are built by plain concatenation. For example, a resName of "abc" gives
            // "/Assets/Resources/product/abc/main.png".
            GamePadUIModel.MainPic = "/Assets/Resources/product/" + resName + "/main.png";
            GamePadUIModel.BasicBgPic = "/Assets/Resources/product/" + resName + "/led_bg.png";
            GamePadUIModel.MotionBgPic = "/Assets/Resources/product/" + resName + "/motion_bg.jpg";
            GamePadUIModel.TriggerBgPic = "/Assets/Resources/product/" + resName + "/trigger_bg.jpg";
            GamePadUIModel.JoystickBgPic = "/Assets/Resources/product/" + resName + "/joystick_bg.jpg";

            // Only the exact value "zh" picks the Chinese ad; every other language gets the
            // English one.
            if (App.lang == "zh")
            {
                GamePadUIModel.AdPic = "/Assets/Resources/images/index/ad/pic_ad_zh.jpg";
                GamePadUIModel.AdLink = "https://docs.vendor.example/docx/ad-zh";
            }
            else
            {
                GamePadUIModel.AdPic = "/Assets/Resources/images/index/ad/pic_ad_en.jpg";
                GamePadUIModel.AdLink = "https://docs.vendor.example/docx/ad-en";
            }

            ThemeModel = ThemeUtils.GetThemeInfo();
            IsShowLedBox = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);
            IsShowBrustBox = GamePadVersionUtils.IsShowBurstBox(UniqueData.SelFDGDeviceInfo);
            // The V30 joystick layout is shown exactly when the device does not support V31
            // config.
            IsShowV30VersionJoystickConfig = !GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);

            if (SelGameConfig != null)
            {
                SelectedConfigNameText = SelGameConfig.Name;
                // The master switch is copied before the trigger sections so that it does not
                // depend on whether either trigger is present.
                IsMotorMainSwitch = SelGameConfig.Config.TriggerMapping.MainSwitch;
                // Filter and Scale come only from the right trigger's linear gear. Without a right
                // trigger, both keep their previous values.
                if (SelGameConfig.Config.TriggerMapping.RightTrigger != null)
                {
                    Filter = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                    Scale = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;
                }

                // An exception in any series branch is logged locally and sent to the server. The
                // rest of the method, including trigger flags and motion data, still runs.
                try
                {
                    // Each call goes to the sub view model's own getInstance, not to the objects
                    // stored in CurrentBasicViewModel and CurrentTriggerViewModel.
                    if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo) ||
                        GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo) ||
                        GamePadVersionUtils.IsFP3Serial(UniqueData.SelFDGDeviceInfo) ||
                        GamePadVersionUtils.IsFP4Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        NewBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    }
                    else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        CommonBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        TriggerK1ViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                        if (BasicMotorList.Count > 0)
                        {
                            // The left motor's Scale is used as the motor type id. For example,
                            // Scale 2 selects the entry whose Id is 2; FirstOrDefault gives null
                            // when no entry matches.
                            int motorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                            SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == motorType);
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
                            // The fallback series uses the same motor lookup as K1.
                            int motorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                            SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == motorType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    FLog.LogException(ex);
                    ALiErrLogUtils.SendLogToServer(ex);
                }

                // Both flags are cleared first so that at most one trigger box ends up visible.
                IsShowTriggerBox = false;
                IsShowK1TriggerBox = false;
                // The vibrating-trigger test runs before the K1/K2 test, so a device passing both
                // shows only the standard trigger box.
                if (GamePadVersionUtils.IsTriggerVib(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowTriggerBox = true;
                }
                else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo) ||
                         GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                {
                    // K1/K2 always open on tab index 1 and show the auto-trigger mode names for
                    // whichever of LeftTrigger and RightTrigger is present; a missing one keeps
                    // its previous mode name.
                    IsShowK1TriggerBox = true;
                    SelectedTriggerModeBoxIndex = 1;
                    IsShowAutoTriggerBox2 = false;
                    if (SelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    {
                        int lmode = SelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                        // The numeric auto-trigger mode is turned into its display name through
                        // TriggerResources.
                        LeftTriggerMode = TriggerResources.GetTriggerMode(lmode);
                    }
                    if (SelGameConfig.Config.TriggerMapping.RightTrigger != null)
                    {
                        int rmode = SelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;
                        RightTriggerMode = TriggerResources.GetTriggerMode(rmode);
                    }
                }

                IsSupportMotionMouseFunc = GamePadVersionUtils.IsSupportKbMou(UniqueData.SelFDGDeviceInfo);
                // Motion data is filled only inside the selected-config branch, after the
                // motion-mouse support flag is known.
                InitMotionUIData();
            }

            // Conversion runs last, after all page values come from SelGameConfig; a failure is
            // logged, as the local page's InitUIData does.
            try
            {
                // Because InitUIData is async void, callers move on at this await and cannot see
                // completion or exceptions. This catch is the only handler for the conversion.
                await ConvertConfig();
            }
            catch (Exception ex)
            {
                // The exception text is appended to the log message; the page values already set
                // stay unchanged.
                FLog.d("配置转换异常！" + ex);
            }
        }

        /// <summary>
        /// 初始化体感界面数据
        /// </summary>
        public void InitMotionUIData()
        {
            // The extended map-type list is shown by default and hidden only for mode 1.
            IsShowExtMotionMapTypeList = true;
            if (SelGameConfig != null)
            {
                int mapType = SelGameConfig.Config.MotionMapping.MapType;
                // Mode 1 picks from the Saiche list and every other mode from the basic list. An
                // id not in the list falls back to that list's first entry, or to null if the list
                // is empty.
                if (SelGameConfig.Config.MotionMapping.Mode == 1)
                {
                    MotionMapTypeDto saiche = SaicheMotionMapTypeList.FirstOrDefault(item => item.Id == mapType);
                    // For example, a MapType of 5 with no Saiche entry of Id 5 selects the first
                    // Saiche entry.
                    SaicheSelectedMotionMapType = saiche ?? SaicheMotionMapTypeList.FirstOrDefault();
                    IsShowExtMotionMapTypeList = false;
                }
                else
                {
                    MotionMapTypeDto basic = MotionMapTypeList.FirstOrDefault(item => item.Id == mapType);
                    SelectedMotionMapType = basic ?? MotionMapTypeList.FirstOrDefault();
                    IsShowExtMotionMapTypeList = true;
                }
            }

            // The int casts drop any fractional part toward zero, so a stored 1.8 becomes 1.
            MotionSensity = (int)SelGameConfig.Config.MotionMapping.Sensity;
            MotionSensityX = (int)SelGameConfig.Config.MotionMapping.SensX;
            MotionSensityY = (int)SelGameConfig.Config.MotionMapping.SensY;
            MotionZeroValue = SelGameConfig.Config.MotionMapping.Zero;
        }

        /// <summary>
        /// 当前订阅类型
        /// </summary>
        public string CurrentListenType;


        private DelegateCommand<JoyMapKeyboardUIData> _JoyKeySettingCommand;
        private JoyMapKeyboardUIData CurrentJoyKey;


        #region ==================ConfigBasicView绑定属性==========================
        private IDeviceOperateData mIDeviceOperateData;

        private ObservableCollection<MotionTypeDto> _MotionTypeList;

        private ObservableCollection<JoystickMapTypeDto> _joystickMapList;
        private ObservableCollection<JoystickMapTypeDto> _rightJoystickMapList;

        private int _selectedMotionTypeIndex;


        private MotionTypeDto _selectedMotionType;

        private ObservableCollection<MotionMapTypeDto> _MotionMapTypeList;
        private ObservableCollection<MotionMapTypeDto> _SaicheMotionMapTypeList;
        private JoystickMapTypeDto _selectedLeftJoystickMapType;
        private JoystickMapTypeDto _selectedRightJoystickMapType;
        private MotionMapTypeDto _selectedMotionMapType;
        private MotionMapTypeDto _saicheSelectedMotionMapType;

        private bool isSupportMotionMouseFunc;
        private bool isShowAllConfigStackPanel;
        private bool isShowExtButton;
        private ObservableCollection<MotionOpenTypeDto> _MotionOpenTypeList;
        private MotionOpenTypeDto _selectedMotionOpenType;
        private bool isShowLocalContent;
        private bool _isShowGamePadContent;
        private string motionBgPic;

        /// <summary>
        /// Typed as object so that it can hold whichever basic view model InitPageInstance picked
        /// for the series.
        /// </summary>
        private object _currentBasicViewModel;
        /// <summary>
        /// Holds the TriggerViewModel, TriggerK1ViewModel or TriggerLinearViewModel chosen for the
        /// series.
        /// </summary>
        private object _currentTriggerViewModel;

        private string currentMode;
        private bool _isShowScreenBox;
        private bool _IsShowFuncBox;

        private string _leftTriggerMode;
        private string _rightTriggerMode;


        private bool _isShowAutoTriggerBox2;

        private bool _IsShowBasicTriggerBox;
        private bool _IsShowMotionTabBox;
        private bool _IsShowMotionInfoBox;
        private bool _IsShowTriggerTabBox;
        private bool _IsShowLedBox;
        private bool _IsShowBrustBox;
        private bool _isShowSaveButtonBox;

        private string joyCurverTip;
        private DelegateCommand<string> _joyZoneEdgeCompletedCmd;
        private int _joyCenter;
        private int _joyEdge;
        private int _joyCenterR;
        private int _joyEdgeR;


        #endregion

        /// <summary>
        /// View是否第一次加载
        /// </summary>
        public bool IsFirstLoading = true;

        /// <summary>
        /// 新的设备是否第一次连接，新连接的设备需要把App中的配置重载一次,全局变量
        /// </summary>
        public bool IsNewConnect = false;



        /// <summary>
        /// 锁
        /// </summary>
        public object lockOjb = new object();

        /// <summary>
        /// Starts hidden, so the reverter area takes up layout space but is not drawn until shown.
        /// </summary>
        private Visibility _ConfigViewReverterVisibility = Visibility.Hidden;

        /// <summary>
        /// Half the drag handle size. Its negative, -15, is the starting coordinate given to every
        /// handle in InitData.
        /// </summary>
        private int PointHalf = 15;
        private DraggablePointViewModel.PointModel showPoint = new DraggablePointViewModel.PointModel();
        public bool IsStartListing = false;

        public object lockObject = new object();


        /// <summary>
        /// The left-stick center and edge maxima both start at 100, the same as GamepadMaxXYValue
        /// and MaxXYValue.
        /// </summary>
        private int _maxJoyCenter = 100;


        private int _maxJoyEdge = 100; //边缘

        /// <summary>
        /// 遥杆中心值-右遥杆
        /// </summary>
        private int _maxJoyCenterR = 100;


        /// <summary>
        /// The right-stick maxima start at 100, like the left-stick ones.
        /// </summary>
        private int _maxJoyEdgeR = 100; //边缘

        /// <summary>
        /// Starts at 4.
        /// </summary>
        private int _joystickTypeNum = 4;


        #region ==================基础按鍵按钮==================



        private DelegateCommand<string> _ShowPopBox1;
        private DelegateCommand<string> _ShowPopBox2;
        private bool _IsOpenTipBox1;
        private bool _IsOpenTipBox2;

        private DelegateCommand<string> _ShowPopBox3;
        private DelegateCommand<string> _ShowPopBox4;
        private bool _IsOpenTipBox3;
        private bool _IsOpenTipBox4;

        /// <summary>
        /// 高级扳机弹框
        /// </summary>
        private DelegateCommand<string> _ShowAutoTriggerPopBox;

        private bool _IsOpenAutoTriggerPopBox;

        private bool _IsShowExtMotionMapTypeList;
        private bool _IsShowExtMotionMapTypeList2;

        private List<BasicMotorDto> _basicMotorList;
        private BasicMotorDto _selMotor;
        private bool _IsShowMotorInfoBox;
        private string _SaveStatus;
        private bool _isShowJoystickClassicType;
        private string _JoystickTypeDefaultTip;
        private ObservableCollection<JoyMapKeyboardUIData> leftJoyKeys;
        private ObservableCollection<JoyMapKeyboardUIData> rightJoyKeys;
        private int _DirectNumL;
        private int _DirectNumR;
        private DelegateCommand<string> _joyDirectLeftCmd;
        private DelegateCommand<string> _joyDirectRightCmd;
        private int _joyDeadZoneL;
        private int _joyDeadZoneR;
        private int _joyLeftIsRound;
        private int _joyRightIsRound;
        private DelegateCommand _joystickRoundTypeCmd;
        private int _joySensXL;
        private int _joySensYL;
        private int _joySensXR;
        private int _joySensYR;
        private bool _isShowV30VersionJoystickConfig;
        private bool _isShowV31VersionJoystickConfig;
        private int _motionSensity;
        private int _motionSensityX;
        private int _motionSensityY;
        private int _motionZeroValue;


        /// <summary>
        /// Set while a config consistency check is in progress.
        /// </summary>
        private bool IsCheckingConsistance; //是否正在检查配置一致性

        /// <summary>
        /// Starts false; tracks whether the gamepad selection window is open.
        /// </summary>
        private bool IsOpenGamepadSelWindow = false;
        /// <summary>
        /// Public, so other code can read or replace the temporary config read from the device.
        /// </summary>
        public GameConfig ReadTmpGameConfig;

        #endregion


        /// <summary>
        /// 手柄上的一些UI数据
        /// </summary>
        private GamePadUIModel _gamepadUIModel;


        #region ==================基础设置==================





        /// <summary>
        /// 选中的Tab,
        /// </summary>
        private int _selectedMainTabIndex;

        /// <summary>
        /// 扳机开关状态
        /// </summary>
        private bool isMotorMainSwitch;

        /// <summary>
        /// This is a separate field from isMotorMainSwitch, which InitUIData fills from the trigger
        /// mapping's MainSwitch.
        /// </summary>
        private bool _triggerMotorMainSwitch;
        private bool isFocusConfigNameTextBox;
        private string selectedConfigNameText;
        private string imagePath;

        private bool isOpenPopupCfgListBox;
        private int scale;
        private int filter;
        private List<KeyMappingBean> extKeys;
        private List<KeyMappingBean> frontKeys;
        private List<KeyMappingBean> sideKeys;
        private ObservableCollection<KeyMappingBean> czExtKeyList;
        private ObservableCollection<KeyMappingBean> msExtKeyList;
        private KeyMappingBean selKeyMapping;
        private GamepadConfigInfoShow gamepadConfigInfo;
        private bool isShowTriggerBox;
        private bool isShowK1TriggerBox;
        private int _SelectedTriggerModeBoxIndex;
        private bool _isShowCustomTriggerBox;
        private bool _isShowAutoTriggerBox;
        private bool isShowMotionBox;
        private bool _isShowGuide;
        #endregion

        #region ==================遥杆设置==================



        /// <summary>
        /// The data range tops out at 254, while the curve canvas tops out at 250, the same 250
        /// used as Line1's starting Y.
        /// </summary>
        private int MaxDataValue = 254;
        private int MaxUIValue = 250;


        /// <summary>
        /// The gamepad range is 100, while 128 is the value the parameterless constructor writes
        /// into GlbConstant.MacMaxActionNum for non-F3 devices.
        /// </summary>
        private const int GamepadMaxXYValue = 100;
        private const int GamepadRealMaxXYValue = 128;


        private const int RealMaxXYValue = 235; //手柄实际最大值
        private const int RealCalMaxXYValue = 250; //计算时最大值


        private DelegateCommand<DragDeltaEventArgs> _DragCompletedPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedCommand;


        private DelegateCommand<DragDeltaEventArgs> _DragCompletedRightPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragRightPoint2CompletedCommand;


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint1Command;

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint2Command;

        private DelegateCommand<object> _AdjustCurveCommand;

        /// <summary>
        /// 是否展示左边
        /// </summary>
        private bool _isShowLeft;

        /// <summary>
        /// 是否展示右边
        /// </summary>
        private bool _isShowRight;



        /// <summary>
        /// The left curve uses two draggable handles joined by three line segments; InitData
        /// replaces these with fresh defaults.
        /// </summary>
        private DraggablePointViewModel point1;
        private DraggablePointViewModel point2;
        private LineViewModel line1;
        private LineViewModel line2;
        private LineViewModel line3;

        private DelegateCommand<object> _AdjustRightCurveCommand;


        private int _showJoyEdgeL;
        private int _showJoyEdgeR;



        /// <summary>
        /// The right curve uses the same handle-and-line layout as the left one.
        /// </summary>
        private DraggablePointViewModel rpoint1;
        private DraggablePointViewModel rpoint2;
        private LineViewModel rLine1;
        private LineViewModel rLine2;
        private LineViewModel rLine3;

        private JoystickMap selRightJoystickMap;

        /// <summary>
        /// 当前遥杆映射
        /// </summary>
        private JoystickMap selJoystickMap;
        /// <summary>
        /// List of joystick maps; the selected left and right maps are held separately.
        /// </summary>
        private List<JoystickMap> joyMapList;


        private int leftJoyY;
        private int leftJoyX;

        private int rightJoyY;

        private int rightJoyX;

        private string _selectedCurveType;

        private int _selectedCurveTypeIndex;
        private int _selectedRightCurveTypeIndex;

        /// <summary>
        /// 遥杆曲线图片
        /// </summary>
        private string joystickBgPic;

        /// <summary>
        /// Held as double, unlike the int center and edge values.
        /// </summary>
        private double _zeroValueL;
        /// <summary>
        /// -15 here matches the starting X and Y of every drag handle, so a new handle begins at
        /// the lowest allowed coordinate.
        /// </summary>
        private const int MaxXYValue = 100;
        private const int MinXYValue = -15;

        private double _zeroValueR;

        private DelegateCommand<string> _GoJoyNav;

        private DelegateCommand<string> _SliderDragCompletedCommand;
        private DelegateCommand<string> _PointSliderDragCompletedCommand;

        private bool _isToolTipVisible;

        #endregion



        #region ==================操控按钮==================

        /// <summary>
        /// Backing field for the command that opens key settings.
        /// </summary>
        private DelegateCommand<string> _OpenKeySettingCommand;

        #endregion
    }
}
