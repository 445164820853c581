/*
 * Holds the shared state behind the gamepad configuration screen: series-specific basic and
 * trigger sub-view-models, the joystick curve points and lines, motion map choices, and many panel
 * visibility flags. The container-aware constructor records itself as the static instance,
 * unchecks two main-window buttons, subscribes to events, picks sub-view-models by device series
 * and seeds default curve geometry through InitData. InitUIData runs once a game config is
 * selected; it fills picture paths, ad content and per-series panels from SelGameConfig, then
 * waits on the static IsConverting flag before starting ConvertConfig on a background task. Device
 * identity comes from UniqueData.SelFDGDeviceInfo throughout, and InitData and InitUIData return
 * early when it is null.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Database;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.IndexModel;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.Views;
using TorsaRa.Views.GamePad;
using TorsaRa.Views.GamePad.SwitchConfig;
using H.NotifyIcon;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseSwitchModel : NavigationViewModel, SwitchConfig.IDeviceOperateData
    {
        /// <summary>
        /// Assigned by the container-aware constructor and lazily created by GetInstance; each
        /// construction through that constructor overwrites it, so the latest one wins.
        /// </summary>
        static BaseSwitchModel instance;

        public static ConfigManager _configManager;
        /// <summary>
        /// Static, so the selected top config type is shared by every instance of this view-model.
        /// </summary>
        public static int SelectedConfigType;//当前配置项最上面的类型
        /// <summary>
        /// 游戏配置数据库类
        /// </summary>
        public GameConfigDb gameConfigDb;

        #region 摇杆区域
        private int _joystickCurveType;
        public int JoystickCurveType
        {
            get => _joystickCurveType;
            set
            {
                // The equality check skips SetProperty when the value is unchanged, so repeated
                // assignments raise no change notification; InitData resets the value to 1 on each
                // load.
                if (_joystickCurveType == value) return;
                SetProperty(ref _joystickCurveType, value, nameof(JoystickCurveType));
            }
        }

        public bool IsFirstLoading = true;

        public bool IsNewConnect = false;
        public object lockOjb = new object();

        #endregion


        public static FuncSettingView funcSettingView;//功能设置窗口
        private DelegateCommand _FuncSettingCommand;

        private DelegateCommand _ScreenSettingCmd;
        private DelegateCommand<KeyMappingBean> _SettingCommand;

        public static KeyDetailView keyDetailView;//按键设置窗口
        private DelegateCommand<string> _GoNavTabCommand;

        KeyMappingBean currentKeyMapping;

        KeyMappingBean lastCurrentKeyMapping;

        /// <summary>
        /// Starts Hidden rather than Collapsed, so the reverter area keeps its layout space while
        /// invisible.
        /// </summary>
        private Visibility _ConfigViewReverterVisibility = Visibility.Hidden;

        DelegateCommand<String> _ImageClickCommand;

        private DelegateCommand<string> _SubCommand;
        private DelegateCommand<string> _AddCommand;
        private DelegateCommand<string> _NavigateStrCommand;

        private bool isShowMacroButtonBox;
        private bool isShowBrustButtonBox;
        protected string resName;
        private ThemeModel themeModel;

        /// <summary>
        /// Used by GetInstance when no instance exists; unlike the container-aware constructor it
        /// neither subscribes to events nor builds sub-view-models, and it only creates the UI
        /// model. For any device outside the F3 series it overwrites the global macro limits:
        /// MacMaxActionNum becomes GamepadRealMaxXYValue (128) and SingleMacMaxActionNum half of
        /// that.
        /// </summary>
        public BaseSwitchModel()
        {
            GamePadUIModel = new GamePadUIModel();
            if (!GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo))
            {
                GlbConstant.MacMaxActionNum = GamepadRealMaxXYValue;
                // The division is done in int before the byte cast, so 128 / 2 gives 64, which
                // fits in a byte.
                GlbConstant.SingleMacMaxActionNum = (byte)(GlbConstant.MacMaxActionNum / 2);
            }
            IsShowAllConfigStackPanel = false;
        }

        /// <summary>
        /// Setting instance first lets GetInstance return this object even while the rest of
        /// construction is still running. SetSubscribe and InitPageInstance run before InitData,
        /// and InitData leaves the curve geometry unbuilt when no device is selected.
        /// </summary>
        public BaseSwitchModel(IContainerProvider containerProvider) : base(containerProvider)
        {
            instance = this;

            // Unchecks the software and gamepad-info buttons on the main window view-model each
            // time this constructor runs.
            MainWindowViewModel.GetInstance().IsSofeWareButtonChecked = false;
            MainWindowViewModel.GetInstance().IsGamepadInfoButtonChecked = false;

            SetSubscribe();
            InitPageInstance();
            InitData();
        }

        /// <summary>
        /// Chooses the basic and trigger sub-view-models by device series. F3, F4, FP3 and FP4 use
        /// NewBasicViewModel with TriggerViewModel; K1 pairs CommonBasicViewModel with
        /// TriggerK1ViewModel; K2 combines NewBasicViewModel with TriggerK1ViewModel; any other
        /// device gets CommonBasicViewModel and TriggerLinearViewModel. InitUIData repeats this
        /// branching to push config data through each class's getInstance, so the two must stay in
        /// step when a series is added.
        /// </summary>
        public void InitPageInstance()
        {
            IsShowJoystickClassicType = false;
            JoystickTypeDefaultTip = StrResources.Joystick_Default_Describe;

            if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo)
                || GamePadVersionUtils.IsFP3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsFP4Serial(UniqueData.SelFDGDeviceInfo))
            {
                CurrentBasicViewModel = new SwitchConfig.NewBasicViewModel();
                CurrentTriggerViewModel = new SwitchConfig.TriggerViewModel();
            }
            else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
            {
                CurrentBasicViewModel = new SwitchConfig.CommonBasicViewModel();
                CurrentTriggerViewModel = new SwitchConfig.TriggerK1ViewModel();
            }
            else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                CurrentBasicViewModel = new SwitchConfig.NewBasicViewModel();
                CurrentTriggerViewModel = new SwitchConfig.TriggerK1ViewModel();
            }
            else
            {
                CurrentBasicViewModel = new SwitchConfig.CommonBasicViewModel();
                CurrentTriggerViewModel = new SwitchConfig.TriggerLinearViewModel();
            }
        }

        /// <summary>
        /// Builds fresh curve geometry for both sticks, then loads joystick and motion defaults.
        /// Every draggable point starts at (-15, -15), the same value as MinXYValue, and the first
        /// line of each stick spans (0, 250) to (0, 0), with 250 equal to MaxUIValue; the second
        /// and third lines start collapsed at the origin.
        /// </summary>
        public void InitData()
        {
            // With no selected device nothing here runs, so the points, lines and motor list keep
            // whatever they held before.
            if (null == UniqueData.SelFDGDeviceInfo) return;

            // Replaces any earlier UI model with an empty one; InitUIData fills its picture paths
            // and connect mode later.
            GamePadUIModel = new GamePadUIModel();

            // InitUIData builds every product picture path from this value; a null ResName
            // concatenates as an empty string, giving a path with an empty folder segment.
            resName = UniqueData.SelFDGDeviceInfo?.ResName;

            Point1 = new DraggablePointViewModel { X = -15, Y = -15 };
            Point2 = new DraggablePointViewModel { X = -15, Y = -15 };
            RPoint1 = new DraggablePointViewModel { X = -15, Y = -15 };
            RPoint2 = new DraggablePointViewModel { X = -15, Y = -15 };
            Line1 = new LineViewModel { X1 = 0, Y1 = 250, X2 = 0, Y2 = 0 };
            Line2 = new LineViewModel { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };
            Line3 = new LineViewModel { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };

            RLine1 = new LineViewModel { X1 = 0, Y1 = 250, X2 = 0, Y2 = 0 };
            RLine2 = new LineViewModel { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };
            RLine3 = new LineViewModel { X1 = 0, Y1 = 0, X2 = 0, Y2 = 0 };

            JoystickCurveType = 1;

            InitDataJoystick();

            InitDataMotion();

            // Must be filled before InitUIData, whose K1 and fallback branches pick SelMotor only
            // when this list has items.
            BasicMotorList = Common.Constant.GamePadConfig.BasicMotor.TypeList;
        }

        /// <summary>
        /// Returns the static instance, creating one with the parameterless constructor if none
        /// exists yet; that fallback object skips event subscription, page setup and InitData.
        /// </summary>
        public static BaseSwitchModel GetInstance()
        {
            if (instance == null)
            {
                instance = new BaseSwitchModel();
            }
            return instance;
        }

        /// <summary>
        /// Fills the page from SelGameConfig and the selected device, returning with nothing
        /// changed if either is null. Callers cannot await this method, and the trailing background
        /// task is started without being awaited, so the method returns before ConvertConfig
        /// finishes.
        /// </summary>
        public async void InitUIData()
        {
            if (null == UniqueData.SelFDGDeviceInfo) return;

            if (SelGameConfig==null)
            {
                return;
            }

            GamePadUIModel.ConnectMode = UniqueData.SelFDGDeviceInfo?.ConnectMode;
            // Picture paths follow /Assets/Resources/product/{resName}/{file}; for example a
            // resName of abc gives /Assets/Resources/product/abc/main.png for the main picture.
            GamePadUIModel.MainPic = "/Assets/Resources/product/" + resName + "/main.png";
            GamePadUIModel.BasicBgPic = "/Assets/Resources/product/" + resName + "/led_bg.png";
            GamePadUIModel.MotionBgPic = "/Assets/Resources/product/" + resName + "/motion_bg.jpg";
            GamePadUIModel.TriggerBgPic = "/Assets/Resources/product/" + resName + "/trigger_bg.jpg";
            GamePadUIModel.JoystickBgPic = "/Assets/Resources/product/" + resName + "/joystick_bg.jpg";
            // Only the exact code zh selects the Chinese ad picture and link; any other value,
            // including a regional form such as zh-CN, takes the English pair.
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

            ThemeModel = ThemeUtils.GetThemeInfo();//UI相关

            // These flags are derived again from the device on every call, so selecting another
            // device updates them without a separate reset.
            IsShowLedBox = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);

            IsShowBrustBox = GamePadVersionUtils.IsShowBurstBox(UniqueData.SelFDGDeviceInfo);

            IsShowV30VersionJoystickConfig = !GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);
            IsShowV30VersionJoystickConfig = true;

            if (SelGameConfig!=null)
            {
                SelectedConfigNameText = SelGameConfig.Name;

                // TriggerMapping is read without a null check here and in the trigger boxes below,
                // so every selected config must carry it.
                IsMotorMainSwitch = SelGameConfig.Config.TriggerMapping.MainSwitch;

                // Only the right trigger's LineGear supplies Filter and Scale; when RightTrigger
                // is null both keep their previous values.
                if (null != SelGameConfig.Config.TriggerMapping.RightTrigger)
                {

                    Filter = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                    Scale = SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;

                }

                // Pushes LED and trigger data into the sub-view-model picked by the same series
                // tests as InitPageInstance. Any exception is logged locally and sent to the
                // server, after which the method goes on to the trigger boxes and motion data.
                try
                {
                    if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo)
                        || GamePadVersionUtils.IsFP3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsFP4Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        SwitchConfig.NewBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        SwitchConfig.TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    }
                    else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        SwitchConfig.CommonBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        SwitchConfig.TriggerK1ViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                        if (BasicMotorList.Count > 0)
                        {
                            // The left motor's Scale value is matched against each BasicMotorList
                            // entry's Id; FirstOrDefault leaves SelMotor null when no entry
                            // matches.
                            int MotorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                            SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == MotorType);
                        }
                    }
                    else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        SwitchConfig.NewBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        SwitchConfig.TriggerK1ViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    }
                    else
                    {
                        SwitchConfig.CommonBasicViewModel.getInstance().UpdatePageData(SelGameConfig.Config.Basic.NewLedConfig);
                        SwitchConfig.TriggerLinearViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                        if (BasicMotorList.Count > 0)
                        {
                            int MotorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                            SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == MotorType);
                        }
                    }
                }

                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                }

                // Both boxes are cleared first so at most one ends up shown; because of the
                // else-if order, a device with trigger vibration never reaches the K1 and K2
                // branches.
                IsShowTriggerBox = false;
                IsShowK1TriggerBox = false;

                if (GamePadVersionUtils.IsTriggerVib(UniqueData.SelFDGDeviceInfo))//扳机震动开关
                {
                    IsShowTriggerBox = true;
                }
                else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowK1TriggerBox = true;
                    // K1 and K2 are handled identically: the trigger mode box index is fixed at 1,
                    // the second auto box is hidden, and each side's AutoTrigger.Mode number is
                    // turned into text by TriggerResources.GetTriggerMode; a null trigger side
                    // keeps its previous text.
                    SelectedTriggerModeBoxIndex = 1;
                    IsShowAutoTriggerBox2 = false;
                    if (SelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    {
                        int lmode = SelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                        LeftTriggerMode = TriggerResources.GetTriggerMode(lmode);
                    }
                    if (SelGameConfig.Config.TriggerMapping.RightTrigger != null)
                    {
                        int rmode = SelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;
                        RightTriggerMode = TriggerResources.GetTriggerMode(rmode);
                    }
                }
                else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowK1TriggerBox = true;
                    SelectedTriggerModeBoxIndex = 1;
                    IsShowAutoTriggerBox2 = false;
                    if (SelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    {
                        int lmode = SelGameConfig.Config.TriggerMapping.LeftTrigger.AutoTrigger.Mode;
                        LeftTriggerMode = TriggerResources.GetTriggerMode(lmode);
                    }
                    if (SelGameConfig.Config.TriggerMapping.RightTrigger != null)
                    {
                        int rmode = SelGameConfig.Config.TriggerMapping.RightTrigger.AutoTrigger.Mode;
                        RightTriggerMode = TriggerResources.GetTriggerMode(rmode);
                    }
                }

                IsSupportMotionMouseFunc =GamePadVersionUtils.IsSupportKbMou(UniqueData.SelFDGDeviceInfo);

                // Called only inside the SelGameConfig check, which InitMotionUIData relies on for
                // the sensitivity values it reads at its end.
                InitMotionUIData();
            }

            // Polls every 10 ms on a background thread until the static IsConverting flag clears,
            // then runs ConvertConfig, so the UI thread is not blocked while a conversion from any
            // instance is still in progress.
            Task.Run(async () =>
            {
                while (IsConverting)
                {
                    await Task.Delay(10);
                }

                await ConvertConfig();

            });
        }

        /// <summary>
        /// Selects the motion map type from SelGameConfig. Mode 1 looks up MapType in
        /// SaicheMotionMapTypeList and hides the extra map type list; any other mode uses
        /// MotionMapTypeList and shows it. With no matching Id the list's first item is taken, or
        /// null if the list is empty; for example MapType 3 with no item of Id 3 selects the first
        /// item.
        /// </summary>
        public void InitMotionUIData()
        {
            // Starts as shown, so it stays true when no config is selected; only the Mode 1 branch
            // clears it.
            IsShowExtMotionMapTypeList = true;

            if (SelGameConfig!=null)
            {
                if (SelGameConfig.Config.MotionMapping.Mode == 1)//赛车模式
                {
                    int MapType = SelGameConfig.Config.MotionMapping.MapType;

                    var selItem = SaicheMotionMapTypeList.FirstOrDefault(item => item.Id == MapType);

                    if (selItem != null)
                    {
                        SaicheSelectedMotionMapType = selItem;
                    }
                    else
                    {
                        SaicheSelectedMotionMapType = SaicheMotionMapTypeList.FirstOrDefault();
                    }

                    IsShowExtMotionMapTypeList = false;
                }
                else
                {
                    int MapType = SelGameConfig.Config.MotionMapping.MapType;

                    var selItem = MotionMapTypeList.FirstOrDefault(item => item.Id == MapType);

                    if (selItem != null)
                    {
                        SelectedMotionMapType = selItem;
                    }
                    else
                    {
                        SelectedMotionMapType = MotionMapTypeList.FirstOrDefault();
                    }

                    IsShowExtMotionMapTypeList = true;
                }

            }

            // These reads sit outside the null check above, so SelGameConfig must be non-null when
            // this method is called. The int casts truncate toward zero, so a stored sensitivity
            // of 7.8 becomes 7.
            MotionSensity = (int)SelGameConfig.Config.MotionMapping.Sensity;
            MotionSensityX = (int)SelGameConfig.Config.MotionMapping.SensX;
            MotionSensityY = (int)SelGameConfig.Config.MotionMapping.SensY;
            MotionZeroValue = (int)SelGameConfig.Config.MotionMapping.Zero;
        }

        #region 游戏配置界面数据
        /// <summary>
        /// Static and shared by all instances; the background task in InitUIData waits until this
        /// is false before calling ConvertConfig.
        /// </summary>
        public static bool IsConverting = false;

        /// <summary>
        /// 基础配置的游戏配置实体
        /// </summary>
        GameConfig selGameConfig;

        GameConfig LastSelGameConfig;

        /// <summary>
        /// 用于读取数据库 修改后的实体
        /// </summary>
        public GameConfig ReadTmpGameConfig;

        bool IsCheckingConsistance = false;

        bool IsOpenGamepadSelWindow = false;

        private GamePadUIModel _gamepadUIModel;
        private int _selectedMainTabIndex;
        private bool isMotorMainSwitch;
        private bool _triggerMotorMainSwitch;

        private bool _isShowSaveButtonBox;

        #endregion

        #region 功能设置界面
        private GamepadConfigInfoShow gamepadConfigInfo;

        DelegateCommand _joystickRoundTypeCmd;

        //初始化下载数据
        private int MaxDataValue = 254;
        /// <summary>
        /// MaxUIValue (250) equals the length of the first curve line built in InitData, and
        /// PointHalf (15) has the same magnitude as the -15 start coordinates of every draggable
        /// point.
        /// </summary>
        private int MaxUIValue = 250;
        private int PointHalf = 15;


        #endregion

        #region 顶部主按钮逻辑
        DelegateCommand<string> _GoJoyNav;
        DelegateCommand<string> _SliderDragCompletedCommand;
        DelegateCommand<string> _PointSliderDragCompletedCommand;
        private bool _isToolTipVisible;

        #endregion

        #region 摇杆曲线区域

        #region 摇杆公共数据

        bool isFocusConfigNameTextBox;

        string selectedConfigNameText;

        string imagePath;

        bool isOpenPopupCfgListBox;

        /// <summary>
        /// 扳机设置区域
        /// </summary>
        int scale;
        int filter;

        List<KeyMappingBean> extKeys;
        List<KeyMappingBean> frontKeys;
        List<KeyMappingBean> sideKeys;

        private ObservableCollection<KeyMappingBean> czExtKeyList;

        private ObservableCollection<KeyMappingBean> msExtKeyList;

        KeyMappingBean selKeyMapping = null;

        #endregion

        #region 配置区域数据

        /// <summary>
        /// 是否显示扳机震动开关
        /// </summary>
        bool isShowTriggerBox;

        bool isShowK1TriggerBox;

        private int _SelectedTriggerModeBoxIndex;


        #region 自动模式框数据
        private bool _isShowCustomTriggerBox;

        private bool _isShowAutoTriggerBox;

        #endregion
        #endregion

        /// <summary>
        /// 摇杆映射区域
        /// </summary>
        bool isShowMotionBox;

        private const int GamepadMaxXYValue = 100;
        /// <summary>
        /// Besides the curve area, this value (128) is also the macro action limit the
        /// parameterless constructor sets for devices outside the F3 series.
        /// </summary>
        private const int GamepadRealMaxXYValue = 128;
        private const int RealMaxXYValue = 235;
        private const int RealCalMaxXYValue = 250;

        /// <summary>
        /// 扳机背景图
        /// </summary>
        private string joystickBgPic;

        #region 曲线区域 
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedRightPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragRightPoint2CompletedCommand;
        int _showJoyEdgeL;
        int _showJoyEdgeR;

        #endregion

        #region 曲线改变调试区域

        DelegateCommand<DragDeltaEventArgs> _DragDeltaPoint1Command;
        DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint1Command;
        DelegateCommand<DragDeltaEventArgs> _DragDeltaCommand;

        DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint2Command;

        #endregion

        #region 调整曲线区域

        DelegateCommand<Object> _AdjustCurveCommand;
        DelegateCommand<Object> _AdjustRightCurveCommand;

        #endregion

        #region 左摇杆 左侧界面元素
        DraggablePointViewModel point1;
        DraggablePointViewModel point2;
        LineViewModel line1;
        LineViewModel line2;
        LineViewModel line3;

        //给调试区域使用
        DraggablePointViewModel.PointModel showPoint = new DraggablePointViewModel.PointModel();
        #endregion

        #region 右摇杆 右侧界面元素
        DraggablePointViewModel rpoint1;
        DraggablePointViewModel rpoint2;
        LineViewModel rLine1;
        LineViewModel rLine2;
        LineViewModel rLine3;
        #endregion

        #region 左摇杆
        private JoystickMap selRightJoystickMap;
        JoystickMap selJoystickMap;

        List<JoystickMap> joyMapList;

        int leftJoyY;
        int leftJoyX;
        int rightJoyY;
        int rightJoyX;

        private string _selectedCurveType;
        private int _selectedCurveTypeIndex;
        private int _selectedRightCurveTypeIndex;

        private double _zeroValueL;
        /// <summary>
        /// MaxXYValue is 100 and MinXYValue is -15; -15 is also the start X and Y that InitData
        /// gives every draggable point.
        /// </summary>
        const int MaxXYValue = 100;
        const int MinXYValue = -15;

        //右侧数值使用
        private double _zeroValueR;

        private bool _isShowLeft;
        private bool _isShowRight;
        private DelegateCommand<string> _OpenKeySettingCommand;

        #endregion
        #endregion

        #region  查询按键数据
        public bool IsStartListing = false;
        public object lockObject = new object();

        #endregion

        public string CurrentListenType;
        private DelegateCommand<JoyMapKeyboardUIData> _JoyKeySettingCommand;
        private JoyMapKeyboardUIData CurrentJoyKey;
        private SwitchConfig.IDeviceOperateData mIDeviceOperateData;

        private ObservableCollection<MotionTypeDto> _MotionTypeList;
        private ObservableCollection<JoystickMapTypeDto> _joystickMapList;
        private ObservableCollection<JoystickMapTypeDto> _rightJoystickMapList;
        private int _selectedMotionTypeIndex;
        private MotionTypeDto _selectedMotionType;
        private ObservableCollection<MotionMapTypeDto> _MotionMapTypeList;
        /// <summary>
        /// Searched instead of _MotionMapTypeList when the motion mapping Mode is 1.
        /// </summary>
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
        /// Typed as object so the view can bind whichever series-specific view-model
        /// InitPageInstance assigns.
        /// </summary>
        private object _currentBasicViewModel;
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
        private string joyCurverTip;
        private DelegateCommand<string> _joyZoneEdgeCompletedCmd;

        DelegateCommand<String> _ShowPopBox1;
        DelegateCommand<String> _ShowPopBox2;

        private bool _IsOpenTipBox1;

        private bool _IsOpenTipBox2;

        DelegateCommand<String> _ShowPopBox3;
        DelegateCommand<String> _ShowPopBox4;

        private bool _IsOpenTipBox3;

        private bool _IsOpenTipBox4;
        private DelegateCommand<string> _ShowAutoTriggerPopBox;
        private bool _IsOpenAutoTriggerPopBox;

        /// <summary>
        /// InitMotionUIData sets this true first and clears it only for motion mapping Mode 1.
        /// </summary>
        private bool _IsShowExtMotionMapTypeList;
        private bool _IsShowExtMotionMapTypeList2;

        #region 基础LED配置相关属性

        /// <summary>
        /// Filled by InitData from the constant motor type list; InitUIData picks SelMotor from it
        /// by matching Id.
        /// </summary>
        private List<BasicMotorDto> _basicMotorList;
        private BasicMotorDto _selMotor;
        private bool _IsShowMotorInfoBox;
        private bool _isShowGuide;

        private string _SaveStatus;

        #endregion

        private bool _isShowJoystickClassicType;

        private string _JoystickTypeDefaultTip;
        private ObservableCollection<JoyMapKeyboardUIData> leftJoyKeys;
        private ObservableCollection<JoyMapKeyboardUIData> rightJoyKeys;
        int _DirectNumL;
        int _DirectNumR;

        DelegateCommand<String> _joyDirectLeftCmd;
        DelegateCommand<String> _joyDirectRightCmd;
        int _joyDeadZoneL;
        int _joyDeadZoneR;

        private int _joyCenter;
        private int _joyEdge;
        private int _joyCenterR;
        private int _joyEdgeR;
        private int _joyLeftIsRound;
        private int _joyRightIsRound;
        private int _joySensXL;
        private int _joySensYL;
        private int _joySensXR;
        private int _joySensYR;

        /// <summary>
        /// Each maximum starts at 100, the same value as MaxXYValue.
        /// </summary>
        private int _maxJoyCenter = 100;
        private int _maxJoyEdge = 100;
        private int _maxJoyCenterR = 100;
        private int _maxJoyEdgeR = 100;
        private int _joystickTypeNum = 4;

        #region 摇杆配置数据1.3以上
        private bool _isShowV30VersionJoystickConfig;

        private bool _isShowV31VersionJoystickConfig;

        /// <summary>
        /// Set by InitMotionUIData from the motion mapping's Sensity, SensX, SensY and Zero after
        /// truncation to int.
        /// </summary>
        private int _motionSensity;
        private int _motionSensityX;
        private int _motionSensityY;
        private int _motionZeroValue;


        #endregion

    }
}
