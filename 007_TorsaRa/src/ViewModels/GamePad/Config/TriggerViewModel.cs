using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// 扳机 ViewModel
    /// </summary>
    public class TriggerViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Every constructor call overwrites this field, so it holds the most recently constructed
        /// view model, not necessarily the one created by getInstance.
        /// </summary>
        public static TriggerViewModel instance;

        #region 游戏配置项
        //选择的游戏配置
        private Common.Model.Game.GameConfig gSelGameConfig;
        //Runtime配置
        private LibCommon.Model.GamepadConfigBean.TriggerMappingBean CurrentTriggerMapping;

        private LibCommon.Model.GamepadConfigBean.AllConfigBean currentGamepadConfig;

        #endregion
        private DelegateCommand _ScaleValueChanged;

        private bool isShowTriggerVibBox ;

        private string _triggerBgPic;
        private int scale;
        private int filter;
        private bool _mainSwitch;
        private DelegateCommand<string> _SliderDragCompletedCommand;
        /// <summary>
        /// Curve handle positions for both triggers: each *FrontLength mirrors curve.Point0_X, each
        /// *CenterLength mirrors curve.Point1_X, and each *ButtonLength is that value minus
        /// ButtonLengthOffset, used to place the draggable button.
        /// </summary>
        private int rCenterLength;
        private int rFrontLength;
        private int rFrontButtonLength;
        private int rCenterButtonLength;
        private int lCenterLength;
        private int lCenterButtonLength;
        private int lFrontLength;
        private int lFrontButtonLength;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaAfterButtonCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;
        private DelegateCommand _DragCompletedBeforeButtonCommand;
        private DelegateCommand<string> _SubCommand;

        private DelegateCommand<string> _AddCommand;
        /// <summary>
        /// Motor range handle positions: the *AmplitudeFrontLength values mirror
        /// TriggerMotor.LineGear.Min and the *AmplitudeCenterLength values mirror LineGear.Max. The
        /// *ShowTextValue fields hold those values passed through RangeConverter.Convert255To100
        /// for display.
        /// </summary>
        private int rAmplitudeCenterLength;
        private int rAmplitudeFrontLength;
        private int rAmplitudeFrontButtonLength;
        private int rAmplitudeCenterButtonLength;
        private int lAmplitudeCenterLength;
        private int _LAmplitudeLeftShowTextValue;
        private int _LAmplitudeRightShowTextValue;
        private int _RAmplitudeLeftShowTextValue;
        private int _RAmplitudeRightShowTextValue;
        /// <summary>
        /// Upper bound for curve Point1_X, for LineGear.Max in the amplitude drags, and for Filter
        /// in AddCommand.
        /// </summary>
        private const int MaxLength = 255;
        private const int MinLength = 0;
        private int lAmplitudeCenterButtonLength;
        private int lAmplitudeFrontLength;
        private int lAmplitudeFrontButtonLength;

        // This offset is used to correct the positioning of the buttons when they are dragged.
        private const int ButtonLengthOffset = 12;

        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaBeforeButtonCommand;
        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaRBeforeButtonCommand;
        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaAfterButtonCommand;
        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaRAfterButtonCommand;

        /// <summary>
        /// Reads SelGameConfig once here, and it may still be null; UpdatePageData reads it again
        /// before filling any properties.
        /// </summary>
        public TriggerViewModel()
        {
            instance = this;
            gSelGameConfig = GetInstance().SelGameConfig;
            ThemeModel = new ThemeModel();
        }

        /// <summary>
        /// Creates a view model only when no constructor has run yet; otherwise it returns whatever
        /// the constructor last stored.
        /// </summary>
        public static TriggerViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new TriggerViewModel();
            }
            return instance;
        }

        /// <summary>
        /// Refreshes the page from the currently selected game configuration rather than from the
        /// triggerMapping argument, so a caller must select the configuration first. Scale and
        /// Filter come from the right trigger alone, and MainSwitch is loaded after both triggers.
        /// </summary>
        public void UpdatePageData(LibCommon.Model.GamepadConfigBean.TriggerMappingBean triggerMapping)
        {
            gSelGameConfig = GetInstance().SelGameConfig;
            // Without a selected configuration every property keeps its previous value, including
            // theme and panel visibility.
            if (gSelGameConfig == null)
            {
                return;
            }

            CurrentTriggerMapping=gSelGameConfig.Config.TriggerMapping;

            // With no device selected, spPath is null and interpolates as an empty string, giving
            // paths such as "/Assets/Resources/product//led_bg.png".
            string spPath = UniqueData.SelFDGDeviceInfo?.ResName;
            TriggerBgPic = $"/Assets/Resources/product/{spPath}/led_bg.png";
            // When no device is selected, SelFDGDeviceInfo is null and IsIP falls back to
            // false.
            ThemeModel.IsIP = UniqueData.SelFDGDeviceInfo?.IsIP ?? false;
            // The device colours are stored without a leading '#', so one is added here; with no
            // device the result is just "#".
            ThemeModel.ThemeBgColor = $"#{UniqueData.SelFDGDeviceInfo?.ThemeBgColor}";
            ThemeModel.ThemeFrColor = $"#{UniqueData.SelFDGDeviceInfo?.ThemeFrColor}";
            ThemeModel.ThemeFrHoverColor = $"#{UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor}";
            ThemeModel.ThemeHomeResource = $"/Assets/Resources/product/{spPath}/ip_home.png";
            ThemeModel.ThemeTestResource = $"/Assets/Resources/product/{spPath}/test_bg.png";
            // If the configuration has no TriggerMapping, the trigger values keep their previous
            // contents, but the panel visibility below is still recomputed.
            if (gSelGameConfig.Config.TriggerMapping!=null)
            {
                if (gSelGameConfig.Config.TriggerMapping.RightTrigger != null)
                {
                    // Assigning Scale and Filter here goes through their setters, so a value that
                    // differs from the current field is also copied into the left trigger's
                    // LineGear.
                    Filter = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                    Scale = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;
                    //前段值
                    RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
                    // Example: Point0_X = 60 gives RFrontLength = 60 and a button position of 60 -
                    // 12 = 48; values below 12 give negative button positions.
                    RFrontButtonLength = RFrontLength - ButtonLengthOffset;
                    //中间值
                    RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
                    RCenterButtonLength = RCenterLength - ButtonLengthOffset;


                    //前段值
                    RAmplitudeFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Min;
                    RAmplitudeFrontButtonLength = RAmplitudeFrontLength - ButtonLengthOffset;
                    //中间值
                    RAmplitudeCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Max;
                    RAmplitudeCenterButtonLength = RAmplitudeCenterLength - ButtonLengthOffset;
                }



                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                {
                    //前段值
                    LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
                    LFrontButtonLength = LFrontLength - ButtonLengthOffset;
                    //中间值
                    LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
                    LCenterButtonLength = LCenterLength - ButtonLengthOffset;


                    //前段值
                    LAmplitudeFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Min;
                    LAmplitudeFrontButtonLength = LAmplitudeFrontLength - ButtonLengthOffset;
                    //中间值
                    LAmplitudeCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Max;
                    LAmplitudeCenterButtonLength = LAmplitudeCenterLength - ButtonLengthOffset;
                }


                // Through the MainSwitch setter, a changed value is also pushed to
                // GetInstance().TriggerMotorMainSwitch.
                MainSwitch = gSelGameConfig.Config.TriggerMapping.MainSwitch;

            }

            // Trigger vibration devices show the trigger box and hide the motion box; other
            // devices hide the trigger box and show the motion box unless IsM1 matches.
            if (LibCommon.Utils.GamePadVersionUtils.IsTriggerVib(UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerBox = true;
                IsShowMotionBox = false;
            }
            else
            {
                IsShowTriggerBox = false;

                if (LibCommon.Utils.GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowMotionBox = false;
                }
                else
                {
                    IsShowMotionBox = true;
                }

            }
        }

        /// <summary>
        /// Uses Equals, so an assignment that compares equal raises no change notification.
        /// </summary>
        public LibCommon.Model.GamepadConfigBean.AllConfigBean CurrentGPConfig { get => currentGamepadConfig; set { if (Equals(currentGamepadConfig, value)) return; currentGamepadConfig = value; RaisePropertyChanged("CurrentGPConfig"); } }

        public DelegateCommand ScaleValueChanged => _ScaleValueChanged ?? (_ScaleValueChanged = new DelegateCommand(ExecuteScaleValueChanged));

        void ExecuteScaleValueChanged()
        {

        }

        /// <summary>
        /// 扳机振动是否显示左右扳机震动幅度设置
        /// </summary>
        public bool IsShowTriggerVibBox { get => isShowTriggerVibBox; set { if (isShowTriggerVibBox == value) return; isShowTriggerVibBox = value; RaisePropertyChanged("IsShowTriggerVibBox"); } }


        /// <summary>
        /// Ordinal comparison: only an exactly identical path string skips the notification.
        /// </summary>
        public string TriggerBgPic { get => _triggerBgPic; set { if (string.Equals(_triggerBgPic, value, StringComparison.Ordinal)) return; _triggerBgPic = value; RaisePropertyChanged("TriggerBgPic"); } }
        #region 幅度部分
        /// <summary>
        /// 幅度梯度
        /// </summary>
        public int Scale
        {
            get
            {
                return scale;
            }

            set
            {
                // The early return stops an unchanged value from being written back to the
                // configuration. Otherwise the value is copied to both triggers, which assumes
                // RightTrigger is non-null; a missing LeftTrigger is skipped.
                if (scale == value)
                    return;
                scale = value;
                // Raises change notifications under the names of the two command properties as
                // well as Scale itself.
                this.RaisePropertyChanged(nameof(SubCommand));
                this.RaisePropertyChanged(nameof(AddCommand));
                RaisePropertyChanged("Scale");

                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Scale = scale;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale = scale;
            }
        }

        /// <summary>
        ///力度
        /// </summary>
        public int Filter
        {
            get
            {
                return filter;
            }

            set
            {
                // Works like the Scale setter: an unchanged value returns early, and a new one is
                // copied to the right trigger and to the left trigger when that trigger exists.
                if (filter == value)
                    return;
                filter = value;
                this.RaisePropertyChanged(nameof(SubCommand));
                this.RaisePropertyChanged(nameof(AddCommand));
                RaisePropertyChanged("Filter");
                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Filter = filter;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter = filter;
            }
        }
        #endregion

        /// <summary>
        /// 手柄震动模式（0: 不震动; 1: 游戏专用）
        /// </summary>
        public bool MainSwitch
        {
            get
            {
                return _mainSwitch;
            }

            // Writes the value into the configuration and into
            // GetInstance().TriggerMotorMainSwitch, but does not call UpdateConfig; the change is
            // persisted only when one of the saving commands runs later.
            set
            {
                if (_mainSwitch == value)
                    return;

                _mainSwitch = value;
                RaisePropertyChanged("MainSwitch");

                gSelGameConfig.Config.TriggerMapping.MainSwitch= _mainSwitch;
                GetInstance().TriggerMotorMainSwitch = _mainSwitch;
            }
        }

        public DelegateCommand<string> SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        void ExecuteSliderDragCompletedCommand(string param)
        {
              // The drag handlers below change only the in-memory configuration; this command, run
              // when a slider drag ends, hands the whole selected configuration to _configManager,
              // and does nothing when _configManager is null.
              _configManager?.UpdateConfig(this.gSelGameConfig);
              
        }


        /// <summary>
        /// 右扳机中间值长度
        /// </summary>
        public int RCenterLength { get => rCenterLength; set { if (rCenterLength == value) return; rCenterLength = value; OnPropertyChanged(nameof(DragDeltaRAfterButtonCommand)); RaisePropertyChanged("RCenterLength"); } }

        /// <summary>
        /// 右扳机前段值长度
        /// </summary>
        public int RFrontLength { get => rFrontLength; set { if (rFrontLength == value) return; rFrontLength = value; OnPropertyChanged(nameof(DragDeltaRBeforeButtonCommand)); RaisePropertyChanged("RFrontLength"); } }

        /// <summary>
        /// 右扳机前段值按钮长度
        /// </summary>
        public int RFrontButtonLength { get => rFrontButtonLength; set { if (rFrontButtonLength == value) return; rFrontButtonLength = value; RaisePropertyChanged("RFrontButtonLength"); } }

        /// <summary>
        /// 右扳机中间值按钮长度
        /// </summary>
        public int RCenterButtonLength { get => rCenterButtonLength; set { if (rCenterButtonLength == value) return; rCenterButtonLength = value; RaisePropertyChanged("RCenterButtonLength"); } }

        /// <summary>
        /// 左扳机中间值长度
        /// </summary>
        public int LCenterLength { get => lCenterLength; set { if (lCenterLength == value) return; lCenterLength = value; OnPropertyChanged(nameof(DragDeltaAfterButtonCommand)); RaisePropertyChanged("LCenterLength"); } }

        /// <summary>
        /// 左扳机中间值按钮长度
        /// </summary>
        public int LCenterButtonLength { get => lCenterButtonLength; set { if (lCenterButtonLength == value) return; lCenterButtonLength = value; RaisePropertyChanged("LCenterButtonLength"); } }

        /// <summary>
        /// 左扳机前段值长度
        /// </summary>
        public int LFrontLength { get => lFrontLength; set { if (lFrontLength == value) return; lFrontLength = value; OnPropertyChanged(nameof(DragDeltaBeforeButtonCommand)); RaisePropertyChanged("LFrontLength"); } }

        /// <summary>
        /// 左扳机按钮长度
        /// </summary>
        public int LFrontButtonLength { get => lFrontButtonLength; set { if (lFrontButtonLength == value) return; lFrontButtonLength = value; RaisePropertyChanged("LFrontButtonLength"); } }

        /// <summary>
        /// Created on first access and then reused; the LFrontLength setter raises a change
        /// notification under this property's name.
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragDeltaBeforeButtonCommand => _DragDeltaBeforeButtonCommand ?? (_DragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));

        /// <summary>
        /// Moves the left trigger's curve start: the new Point0_X is the current LFrontLength plus
        /// the drag's horizontal change, one unit per pixel, with the fraction truncated by the int
        /// cast.
        /// </summary>
        void ExecuteDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (int)(LFrontLength + e.HorizontalChange);
            // Keeps the start from passing the end point; a value equal to Point1_X passes
            // unchanged.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X > gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X - 1;
            }
            // The lower bound is checked last, so it wins: if Point1_X is 0, the clamp above gives
            // -1 and this resets it to 0.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X < 0)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = 0;
            }
            // Point0_Y and Zero follow Point0_X, so the start point lies on the diagonal. Example:
            // LFrontLength = 50, HorizontalChange = 30.7, Point1_X = 70 gives 80, then 69 for X, Y
            // and Zero.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            // Logs the whole left trigger after the change, serialized with Newtonsoft.Json.
            LibCommon.Utils.FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + Newtonsoft.Json.JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));



            // Storing the clamped value back makes it the base for the next drag delta and moves
            // the button to that value minus ButtonLengthOffset.
            LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            LFrontButtonLength = LFrontLength - ButtonLengthOffset;

        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRBeforeButtonCommand => _DragDeltaRBeforeButtonCommand ?? (_DragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));

        /// <summary>
        /// Right trigger counterpart of ExecuteDragDeltaBeforeButtonCommand, with the same clamping
        /// order (first below Point1_X, then at least 0) but without logging.
        /// </summary>
        void ExecuteDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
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
            RFrontButtonLength = RFrontLength - ButtonLengthOffset;
        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaAfterButtonCommand => _DragDeltaAfterButtonCommand ?? (_DragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));

        /// <summary>
        /// Moves the left trigger's curve end: the new Point1_X is LCenterLength plus the
        /// horizontal change.
        /// </summary>
        void ExecuteDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {

            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = (int)(LCenterLength + e.HorizontalChange);
            // Keeps the end above the start point; a value equal to Point0_X passes unchanged.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X + 1;
            }
            // The MaxLength cap is checked last, so it wins over the Point0_X + 1 value set above.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X > MaxLength)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = MaxLength;
            }
            // Point1_Y and End follow Point1_X. Example: LCenterLength = 250, HorizontalChange =
            // 20 gives 270, capped to 255 for X, Y and End, and a button position of 243.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;

            LibCommon.Utils.FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + Newtonsoft.Json.JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));


       

            LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            LCenterButtonLength = LCenterLength - ButtonLengthOffset;
        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRAfterButtonCommand => _DragDeltaRAfterButtonCommand ?? (_DragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));

        void ExecuteDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            // Same steps as the left version: the result is at least Point0_X + 1 when it falls
            // below Point0_X, and at most MaxLength, and Point1_Y and End copy it.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = (int)(RCenterLength + e.HorizontalChange);
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X + 1;
            }
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X > MaxLength)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = MaxLength;
            }
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;

            LibCommon.Utils.FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + Newtonsoft.Json.JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.RightTrigger.curve));



            // The stored value becomes the base for the next drag event.
            RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            RCenterButtonLength = RCenterLength - ButtonLengthOffset;
        }

        public DelegateCommand DragCompletedBeforeButtonCommand => _DragCompletedBeforeButtonCommand ?? (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));

        void ExecuteDragCompletedBeforeButtonCommand()
        {

        }

        /// <summary>
        /// The string parameter selects the target: "0" changes Scale and "1" changes Filter.
        /// </summary>
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        void ExecuteSubCommand(string param)
        {

            // Decrements stop at 1; for example, Scale = 1 stays 1. Any other parameter changes
            // nothing.
            if (param == "0")
            {
                if (Scale > 1)
                {
                    Scale -= 1;
                }
            }
            else if (param == "1")
            {
                if (Filter > 1)
                {
                    Filter -= 1;
                }
            }
            // Saves the configuration on every call, even when nothing changed; unlike
            // SliderDragCompletedCommand, this call has no null check on _configManager.
            _configManager.UpdateConfig(this.gSelGameConfig);
        }

        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Increments stop at 100 for Scale ("0") and at MaxLength, 255, for Filter ("1"). Example:
        /// Filter = 255 stays 255.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            if (param == "0")
            {
                if (Scale < 100)
                {
                    Scale += 1;
                }
            }
            else if (param == "1")
            {
                if (Filter < MaxLength)
                {
                    Filter += 1;
                }
            }
            // Saves the configuration on every call, even at a bound.
            _configManager.UpdateConfig(this.gSelGameConfig);
        }


        #region 右扳机幅度

        /// <summary>
        /// 右扳机中间值长度
        /// </summary>
        public int RAmplitudeCenterLength
        {
            get => rAmplitudeCenterLength;
            set
            {
                if (rAmplitudeCenterLength == value) return;

                rAmplitudeCenterLength = value;

                // Raises a change notification under the name of the drag command that reads this
                // value as its base.
                OnPropertyChanged(nameof(AmplitudeDragDeltaRAfterButtonCommand));
                RaisePropertyChanged("RAmplitudeCenterLength");


                // The display value is derived here only when the length changes, since an
                // unchanged value returns early above.
                RAmplitudeRightShowTextValue = RangeConverter.Convert255To100(value);

            }
        }

        /// <summary>
        /// 右扳机前段值长度
        /// </summary>
        public int RAmplitudeFrontLength
        {
            get => rAmplitudeFrontLength;
            set
            {
                if (rAmplitudeFrontLength == value) return;

                rAmplitudeFrontLength = value;

                OnPropertyChanged(nameof(AmplitudeDragDeltaRBeforeButtonCommand));
                RaisePropertyChanged("RAmplitudeFrontLength");

                // Keeps the right trigger's left-hand display value in step with the front handle,
                // which mirrors LineGear.Min.
                RAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(value);
            }
        }

        /// <summary>
        /// 右扳机前段值按钮长度
        /// </summary>
        public int RAmplitudeFrontButtonLength
        {
            get => rAmplitudeFrontButtonLength;
            set
            {
                if (rAmplitudeFrontButtonLength == value) return;

                rAmplitudeFrontButtonLength = value;

                RaisePropertyChanged("RAmplitudeFrontButtonLength");
            }
        }

        /// <summary>
        /// 右扳机中间值按钮长度
        /// </summary>
        public int RAmplitudeCenterButtonLength
        {
            get => rAmplitudeCenterButtonLength;
            set
            {
                if (rAmplitudeCenterButtonLength == value) return;

                rAmplitudeCenterButtonLength = value;

                RaisePropertyChanged("RAmplitudeCenterButtonLength");
            }
        }
        #endregion

        #region 左扳机幅度
        /// <summary>
        /// 左扳机中间值长度
        /// </summary>
        public int LAmplitudeCenterLength
        {
            get => lAmplitudeCenterLength;
            set
            {
                if (lAmplitudeCenterLength == value) return;

                lAmplitudeCenterLength = value;

                OnPropertyChanged(nameof(AmplitudeDragDeltaAfterButtonCommand));

                // The display value is updated before the change notification for the length
                // itself is raised.
                LAmplitudeRightShowTextValue = RangeConverter.Convert255To100(value);
                RaisePropertyChanged("LAmplitudeCenterLength");
            }
        }

        /// <summary>
        /// LAmplitudeLeftShowTextValue
        /// </summary>
        public int LAmplitudeLeftShowTextValue
        {
            // Holds the converted display value of the left trigger's front handle; the
            // LAmplitudeFrontLength setter and ExecuteAmplitudeDragDeltaBeforeButtonCommand set
            // it.
            get => _LAmplitudeLeftShowTextValue;
            set
            {
                if (_LAmplitudeLeftShowTextValue == value) return;

                _LAmplitudeLeftShowTextValue = value;

                RaisePropertyChanged("LAmplitudeLeftShowTextValue");
            }
        }

        /// <summary>
        /// LAmplitudeRightShowTextValue
        /// </summary>
        public int LAmplitudeRightShowTextValue
        {
            // Holds the converted display value of the left trigger's center handle; the
            // LAmplitudeCenterLength setter sets it.
            get => _LAmplitudeRightShowTextValue;
            set
            {
                if (_LAmplitudeRightShowTextValue == value) return;

                _LAmplitudeRightShowTextValue = value;

                RaisePropertyChanged("LAmplitudeRightShowTextValue");
            }
        }

        /// <summary>
        /// RAmplitudeLeftShowTextValue
        /// </summary>
        public int RAmplitudeLeftShowTextValue
        {
            // Holds the converted display value of the right trigger's front handle.
            get => _RAmplitudeLeftShowTextValue;
            set
            {
                if (_RAmplitudeLeftShowTextValue == value) return;

                _RAmplitudeLeftShowTextValue = value;

                RaisePropertyChanged("RAmplitudeLeftShowTextValue");
            }
        }

        /// <summary>
        /// RAmplitudeRightShowTextValue
        /// </summary>
        public int RAmplitudeRightShowTextValue
        {
            // Holds the converted display value of the right trigger's center handle.
            get => _RAmplitudeRightShowTextValue;
            set
            {

                if (_RAmplitudeRightShowTextValue == value) return;

                _RAmplitudeRightShowTextValue = value;

                RaisePropertyChanged("RAmplitudeRightShowTextValue");
            }
        }

        /// <summary>
        /// 左扳机中间值按钮长度
        /// </summary>
        public int LAmplitudeCenterButtonLength
        {
            get => lAmplitudeCenterButtonLength;
            set
            {
                if (lAmplitudeCenterButtonLength == value) return;

                lAmplitudeCenterButtonLength = value;

                RaisePropertyChanged("LAmplitudeCenterButtonLength");
            }
        }

        /// <summary>
        /// 左扳机前段值长度
        /// </summary>
        public int LAmplitudeFrontLength
        {
            get => lAmplitudeFrontLength;
            set
            {
                if (lAmplitudeFrontLength == value) return;

                lAmplitudeFrontLength = value;

                OnPropertyChanged(nameof(AmplitudeDragDeltaBeforeButtonCommand));
                RaisePropertyChanged("LAmplitudeFrontLength");
                // This is what keeps the left-hand display value in step when UpdatePageData loads
                // LineGear.Min.
                LAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(value);
            }
        }

        /// <summary>
        /// 左扳机前段值按钮长度
        /// </summary>
        public int LAmplitudeFrontButtonLength
        {
            get => lAmplitudeFrontButtonLength;
            set
            {
                if (lAmplitudeFrontButtonLength == value) return;

                lAmplitudeFrontButtonLength = value;

                RaisePropertyChanged("LAmplitudeFrontButtonLength");
            }
        }





        #endregion
        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaBeforeButtonCommand => _AmplitudeDragDeltaBeforeButtonCommand ?? (_AmplitudeDragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaBeforeButtonCommand));

        /// <summary>
        /// Moves the left trigger's minimum motor level, clamped between 0 and the current
        /// LineGear.Max, so Min never exceeds Max; it may equal Max.
        /// </summary>
        void ExecuteAmplitudeDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            int y = (int)(LAmplitudeFrontLength + e.HorizontalChange);
            int maxLenght = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Max;
            // Example: LAmplitudeFrontLength = 100 and HorizontalChange = -120 give -20; Math.Min
            // with Max leaves -20 and Math.Max gives 0.
            y = Math.Max(Math.Min(y, maxLenght), 0);
            // Writes into the shared configuration object; the change is persisted only when a
            // saving command runs.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Min = y;
            LAmplitudeFrontLength = y;
            // Sets the display value again so that it matches y even if the length setter returned
            // early.
            LAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(y);
            // With y below 12, the button position is negative; for y = 0 it is -12.
            LAmplitudeFrontButtonLength = LAmplitudeFrontLength - ButtonLengthOffset;
        }

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaRBeforeButtonCommand => _AmplitudeDragDeltaRBeforeButtonCommand ?? (_AmplitudeDragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaRBeforeButtonCommand));

        /// <summary>
        /// Right trigger counterpart: clamps the new LineGear.Min between 0 and the right trigger's
        /// LineGear.Max.
        /// </summary>
        void ExecuteAmplitudeDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            int y = (int)(RAmplitudeFrontLength + e.HorizontalChange);
            int maxLenght = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Max;
            y = Math.Max(Math.Min(y, maxLenght), 0);
            gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Min = y;
            RAmplitudeFrontLength = y;
            RAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(y);
            RAmplitudeFrontButtonLength = RAmplitudeFrontLength - ButtonLengthOffset;
        }

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaAfterButtonCommand => _AmplitudeDragDeltaAfterButtonCommand ?? (_AmplitudeDragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaAfterButtonCommand));

        /// <summary>
        /// Moves the left trigger's maximum motor level; the setter of LAmplitudeCenterLength
        /// updates the display value.
        /// </summary>
        void ExecuteAmplitudeDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            int y = (int)(LAmplitudeCenterLength + e.HorizontalChange);
            int minLenght = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Min;
            // The lower bound is applied last, so LineGear.Min wins over MaxLength. Example:
            // LAmplitudeCenterLength = 200, HorizontalChange = 80, Min = 30 gives 280, then 255.
            y = Math.Max(Math.Min(y, MaxLength), minLenght);
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Max = y;
            LAmplitudeCenterLength = y;
            LAmplitudeCenterButtonLength = LAmplitudeCenterLength - ButtonLengthOffset;
        }

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaRAfterButtonCommand => _AmplitudeDragDeltaRAfterButtonCommand ?? (_AmplitudeDragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaRAfterButtonCommand));

        /// <summary>
        /// Right trigger counterpart: LineGear.Max is clamped between the right trigger's
        /// LineGear.Min and MaxLength.
        /// </summary>
        void ExecuteAmplitudeDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            int y = (int)(RAmplitudeCenterLength + e.HorizontalChange);
            int minLenght = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Min;
            y = Math.Max(Math.Min(y, MaxLength), minLenght);
            gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Max = y;
            RAmplitudeCenterLength = y;
            // Sets the display value again so that it matches y even if the length setter returned
            // early.
            RAmplitudeRightShowTextValue = RangeConverter.Convert255To100(y);
            RAmplitudeCenterButtonLength = RAmplitudeCenterLength - ButtonLengthOffset;
        }


    }
}
