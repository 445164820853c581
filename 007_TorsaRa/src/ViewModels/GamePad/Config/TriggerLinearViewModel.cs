/*
 * Backs the linear trigger pressure-mapping page. It copies the selected game's trigger settings
 * and the selected device's theme into bindable properties, and writes the user's edits back into
 * that same config object. UpdatePageData has to run first, because the setters and drag handlers
 * dereference gSelGameConfig and its TriggerMapping without checks. Scale, Filter and MainSwitch
 * save through _configManager as soon as they change. The curve drag handlers only change the
 * in-memory curve, leaving the save to SliderDragCompletedCommand. The front handlers keep Zero
 * between 0 and Point1_X, the center handlers keep Point1_X at or above the old Point0_X and at
 * most 255, and both recompute Point0 as a midpoint.
 */
using TorsaRa.Common;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Timers;
using System.Windows;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// 压力映射-线性曲线
    /// </summary>
    public class TriggerLinearViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Holds the most recently constructed instance. The constructor overwrites it, so creating
        /// a second view model changes what getInstance returns.
        /// </summary>
        public static TriggerLinearViewModel instance;
        /// <summary>
        /// Captured in the constructor and refreshed by UpdatePageData. Every setter and drag
        /// handler below writes into this object.
        /// </summary>
        private GameConfig gSelGameConfig;
        private TriggerMappingBean CurrentTriggerMapping;
        public TriggerLinearViewModel() : base()
        {
            instance = this;
            // This can still be null if no game is selected yet. UpdatePageData reads it again
            // before using it.
            gSelGameConfig = BaseGamePadModel.GetInstance().SelGameConfig;
            //默认皮肤
            ThemeModel = new ThemeModel();

        }
        /// <summary>
        /// Creates the view model lazily on first use. After that it returns whichever instance was
        /// constructed last, including ones not made through this method.
        /// </summary>
        public static TriggerLinearViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new TriggerLinearViewModel();
            }
            return instance;
        }
        /// <summary>
        /// Refreshes the page from the current selection. It returns early, changing nothing, when
        /// no game config is selected.
        /// </summary>
        public void UpdatePageData(TriggerMappingBean triggerMapping)
        {
            gSelGameConfig = BaseGamePadModel.GetInstance().SelGameConfig;
            if (gSelGameConfig == null)
                return;
            CurrentTriggerMapping = gSelGameConfig.Config.TriggerMapping;
            // This is null when no device is selected. The paths below then contain an empty
            // folder segment, and the colors become just "#".
            string resName = Common.DataManager.UniqueData.SelFDGDeviceInfo?.ResName;

            TriggerBgPic = "/Assets/Resources/product/" + resName + "/led_bg.png";
            // Comparing to true turns a null, from a missing device, into false.
            ThemeModel.IsIP = Common.DataManager.UniqueData.SelFDGDeviceInfo?.IsIP == true;
            ThemeModel.ThemeBgColor = "#" + Common.DataManager.UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
            ThemeModel.ThemeFrColor = "#" + Common.DataManager.UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
            ThemeModel.ThemeFrHoverColor = "#" + Common.DataManager.UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;
            ThemeModel.ThemeHomeResource = "/Assets/Resources/product/" + resName + "/ip_home.png";
            ThemeModel.ThemeTestResource = "/Assets/Resources/product/" + resName + "/test_bg.png";

            if (gSelGameConfig.Config.TriggerMapping != null)
            {
                if (gSelGameConfig.Config.TriggerMapping.RightTrigger != null)
                {
                    // Assigning Filter and Scale runs their setters. When the value differs from
                    // the current field, each setter writes it to both triggers and calls
                    // UpdateConfig, so loading the page can cause a save. Only the right trigger's
                    // line gear seeds these shared values.
                    Filter = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                    Scale = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;
                    RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero;
                    // The button length trails the coordinate by 12; for example, Zero 40 gives a
                    // button length of 28. The drag handlers keep the same offset.
                    RFrontButtonLength = RFrontLength - 12;

                    RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
                    RCenterButtonLength = RCenterLength - 12;
                }
                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                {
                    LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero;
                    LFrontButtonLength = LFrontLength - 12;

                    LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
                    LCenterButtonLength = LCenterLength - 12;
                }

                // Setting MainSwitch also mirrors the value into the base model's
                // TriggerMotorMainSwitch and saves when it changes.
                MainSwitch = gSelGameConfig.Config.TriggerMapping.MainSwitch;
            }

            // Trigger-vibration devices show only the trigger box. Other devices hide it and show
            // the motion box, unless the device is an M1.
            if (GamePadVersionUtils.IsTriggerVib(Common.DataManager.UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerBox = true;
                IsShowMotionBox = false;
            }
            else
            {
                IsShowTriggerBox = false;
                if (GamePadVersionUtils.IsM1(Common.DataManager.UniqueData.SelFDGDeviceInfo))
                {
                    IsShowMotionBox = false;
                }
                else
                {
                    IsShowMotionBox = true; //默认动作的配置都会显示
                }
            }
        }


        /// <summary>
        /// 当前配置
        /// </summary>
        private AllConfigBean currentGamepadConfig;
        public AllConfigBean CurrentGPConfig
        {
            get { return currentGamepadConfig; }
            set
            {
                // Uses object.Equals, which for types without an override means the same
                // reference. An equal object therefore raises no notification.
                if (object.Equals(currentGamepadConfig, value))
                    return;
                currentGamepadConfig = value;

                this.RaisePropertyChanged("CurrentGPConfig");
            }
        }

        private DelegateCommand _ScaleValueChanged;

        /// <summary>
        /// Each command in this class is created on first access and cached in its backing field,
        /// so bindings always get the same instance.
        /// </summary>
        public DelegateCommand ScaleValueChanged => _ScaleValueChanged ?? (_ScaleValueChanged = new DelegateCommand(ExecuteScaleValueChanged));

        void ExecuteScaleValueChanged()
        {

        }


        private bool isShowTriggerVibBox;
        public bool IsShowTriggerVibBox
        {
            get { return isShowTriggerVibBox; }
            set
            {
                if (isShowTriggerVibBox == value)
                    return;
                isShowTriggerVibBox = value;
                this.RaisePropertyChanged("IsShowTriggerVibBox");
            }
        }

        private string _triggerBgPic;
        public string TriggerBgPic
        {
            get { return _triggerBgPic; }
            set
            {
                // The comparison is ordinal, so a path differing only in letter case still raises
                // a notification.
                if (string.Equals(_triggerBgPic, value, System.StringComparison.Ordinal))
                    return;
                _triggerBgPic = value;

                this.RaisePropertyChanged("TriggerBgPic");
            }
        }

        /// <summary>
        /// 第一侧输出
        /// </summary>
        private int scale;
        /// <summary>
        /// There is no range check here. The 1 to 100 bounds come only from AddCommand and
        /// SubCommand, so a value loaded from the config passes through unclamped.
        /// </summary>
        public int Scale
        {
            get { return scale; }
            set
            {
                if (scale == value)
                    return;
                scale = value;

                // Re-announces the two command properties so that bound controls read them again.
                RaisePropertyChanged(nameof(SubCommand));
                RaisePropertyChanged(nameof(AddCommand));


                this.RaisePropertyChanged("Scale");

                // Scale is shared by both triggers, so both line gears get the same value. This
                // throws if the right trigger is null, even though UpdatePageData allows it to be
                // null.
                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Scale = scale;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale = scale;
                FLog.d("Scale____SelGameConfig_aaaa");
                // The save is skipped without notice when no config manager is set.
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }
        /// <summary>
        /// 第一侧滤波
        /// </summary>
        private int filter;
        /// <summary>
        /// Like Scale, Filter is unbounded here. AddCommand and SubCommand keep it between 1 and
        /// 255, and it is written to both triggers' line gears.
        /// </summary>
        public int Filter
        {
            get { return filter; }
            set
            {
                if (filter == value)
                    return;
                filter = value;

                RaisePropertyChanged(nameof(SubCommand));
                RaisePropertyChanged(nameof(AddCommand));

                this.RaisePropertyChanged("Filter");


                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Filter = filter;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter = filter;
                FLog.d("Filter2____SelGameConfig_aaaa");
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        /// <summary>
        /// 震动开关
        /// </summary>
        private bool _mainSwitch;
        public bool MainSwitch
        {
            get { return _mainSwitch; }
            set
            {
                if (_mainSwitch == value)
                    return;
                _mainSwitch = value;

                this.RaisePropertyChanged("MainSwitch");


                // Requires TriggerMapping to be non-null, so UpdatePageData must have found a
                // mapping before this runs.
                gSelGameConfig.Config.TriggerMapping.MainSwitch = _mainSwitch;
                // This GetInstance is the inherited BaseGamePadModel.GetInstance, not this class's
                // getInstance. The switch is therefore mirrored onto the shared base model.
                GetInstance().TriggerMotorMainSwitch = _mainSwitch;
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private DelegateCommand<string> _SliderDragCompletedCommand;

        public DelegateCommand<string> SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Saves the whole config after any slider drag. The parameter does not affect what is
        /// saved.
        /// </summary>
        void ExecuteSliderDragCompletedCommand(string param)
        {
            _configManager?.UpdateConfig(gSelGameConfig);

        }

        /// <summary>
        /// 右侧中间长度
        /// </summary>
        private int rCenterLength;
        /// <summary>
        /// Mirrors the right curve's Point1_X. The right-center drag handler adds its horizontal
        /// change to this value.
        /// </summary>
        public int RCenterLength
        {
            get { return rCenterLength; }
            set
            {
                if (rCenterLength == value)
                    return;
                rCenterLength = value;

                // Re-announces the command property tied to this length so its binding is
                // refreshed.
                RaisePropertyChanged(nameof(DragDeltaRAfterButtonCommand));

                this.RaisePropertyChanged("RCenterLength");


            }
        }

        /// <summary>
        /// 右侧区域最前坐标
        /// </summary>
        private int rFrontLength;
        /// <summary>
        /// Mirrors the right curve's Zero and is the base for each right-front drag step.
        /// </summary>
        public int RFrontLength
        {
            get { return rFrontLength; }
            set
            {
                if (rFrontLength == value)
                    return;
                rFrontLength = value;

                RaisePropertyChanged(nameof(DragDeltaRBeforeButtonCommand));

                this.RaisePropertyChanged("RFrontLength");

            }
        }

        /// <summary>
        /// 右侧最前区域滑块长度
        /// </summary>
        private int rFrontButtonLength;
        /// <summary>
        /// The code that sets this keeps it 12 below RFrontLength. The setter itself does not
        /// enforce that.
        /// </summary>
        public int RFrontButtonLength
        {
            get { return rFrontButtonLength; }
            set
            {
                if (rFrontButtonLength == value)
                    return;
                rFrontButtonLength = value;

                this.RaisePropertyChanged("RFrontButtonLength");

            }
        }
        /// <summary>
        /// 右侧中间区域滑块长度
        /// </summary>
        private int rCenterButtonLength;
        public int RCenterButtonLength
        {
            get { return rCenterButtonLength; }
            set
            {
                if (rCenterButtonLength == value)
                    return;
                rCenterButtonLength = value;

                this.RaisePropertyChanged("RCenterButtonLength");

            }
        }

        /// <summary>
        /// 左侧中间长度
        /// </summary>
        private int lCenterLength;
        /// <summary>
        /// Mirrors the left curve's Point1_X and is the base for each left-center drag step.
        /// </summary>
        public int LCenterLength
        {
            get { return lCenterLength; }
            set
            {
                if (lCenterLength == value)
                    return;
                lCenterLength = value;

                RaisePropertyChanged(nameof(DragDeltaAfterButtonCommand));

                this.RaisePropertyChanged("LCenterLength");

                
            }
        }

        /// <summary>
        /// 左侧中间区域滑块长度
        /// </summary>
        private int lCenterButtonLength;
        public int LCenterButtonLength
        {
            get { return lCenterButtonLength; }
            set
            {
                if (lCenterButtonLength == value)
                    return;
                lCenterButtonLength = value;

                this.RaisePropertyChanged("LCenterButtonLength");

            }
        }

        /// <summary>
        /// 左侧区域最前坐标
        /// </summary>
        private int lFrontLength;
        /// <summary>
        /// Mirrors the left curve's Zero and is the base for each left-front drag step.
        /// </summary>
        public int LFrontLength
        {
            get { return lFrontLength; }
            set
            {
                if (lFrontLength == value)
                    return;
                lFrontLength = value;

                RaisePropertyChanged(nameof(DragDeltaBeforeButtonCommand));

                this.RaisePropertyChanged("LFrontLength");

            }
        }

        /// <summary>
        /// 左侧最前区域滑块长度
        /// </summary>
        private int lFrontButtonLength;
        public int LFrontButtonLength
        {
            get { return lFrontButtonLength; }
            set
            {
                if (lFrontButtonLength == value)
                    return;
                lFrontButtonLength = value;

                this.RaisePropertyChanged("LFrontButtonLength");

            }
        }


        private DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;
        public DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> DragDeltaBeforeButtonCommand =>
            _DragDeltaBeforeButtonCommand ?? (_DragDeltaBeforeButtonCommand = new DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));
        /// <summary>
        /// 左前侧
        /// </summary>
        void ExecuteDragDeltaBeforeButtonCommand(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The drag offset is added to the stored LFrontLength and truncated toward zero, so
            // one unit of horizontal drag moves Zero by one curve unit. LFrontLength is rewritten
            // at the end, so the next delta builds on the clamped value.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = (int)(LFrontLength + e.HorizontalChange);
            // Point1_Y is pinned at 255 on each left-front drag.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = 255;

            // An overshoot past Point1_X lands at Point1_X - 1. A Zero exactly equal to Point1_X
            // is left as it is.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero > gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X)
            {

                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X - 1;
            }

            // This runs after the upper clamp, so when Point1_X is 0, the -1 set above ends at 0.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero < 0)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = 0;
            }

            // Point0 is an integer midpoint. With Point1_X 120 and Zero 50, Point0_X = (120 + 50)
            // / 2 = 85 and Point0_Y = (255 + 50) / 2 = 152.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;



            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));

            // Writing the clamped value back raises change notifications so the button moves to
            // the allowed position. For example, LFrontLength 40 dragged by +10.6 becomes 50, with
            // a button length of 38.
            LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero;
            LFrontButtonLength = LFrontLength - 12;
        }


        /// <summary>
        /// 右前侧
        /// </summary>
        private DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;
        public DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> DragDeltaRBeforeButtonCommand =>
            _DragDeltaRBeforeButtonCommand ?? (_DragDeltaRBeforeButtonCommand = new DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));
        /// <summary>
        /// 右前侧
        /// </summary>
        void ExecuteDragDeltaRBeforeButtonCommand(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Same steps as the left-front handler, applied to the right curve, without the log
            // line.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero = (int)(RFrontLength + e.HorizontalChange);
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y = 255;
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero > gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X)
            {

                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X - 1;
            }

            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero < 0)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero = 0;
            }


            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;



            // The clamped Zero becomes the new base for the next drag delta.
            RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero;
            RFrontButtonLength = RFrontLength - 12;
        }

        private DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> _DragDeltaAfterButtonCommand;
        public DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> DragDeltaAfterButtonCommand =>
            _DragDeltaAfterButtonCommand ?? (_DragDeltaAfterButtonCommand = new DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));
        /// <summary>
        /// 左侧中间
        /// </summary>
        void ExecuteDragDeltaAfterButtonCommand(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Point1_X follows LCenterLength plus the drag. It is checked against the Point0_X
            // left by the previous update, before Point0 is recomputed below.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = (int)(LCenterLength + e.HorizontalChange);
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = 255;
            // For example, LCenterLength 120 dragged by -80 gives 40. With Point0_X 85 that
            // becomes 86, and with Zero 50, Point0_X is then recomputed as (86 + 50) / 2 = 68.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X)
            {

                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X + 1;
            }

            // Capped at 255, the same top as Point1_Y.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X > 255)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = 255;
            }

            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));

            // The recompute comes after both clamps, so Point0 always sits between the final Zero
            // and Point1_X values.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;



            // The clamped Point1_X becomes the new base for the next drag delta.
            LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            LCenterButtonLength = LCenterLength - 12;

        }
        /// <summary>
        /// 右侧中间
        /// </summary>
        private DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;
        public DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs> DragDeltaRAfterButtonCommand =>
            _DragDeltaRAfterButtonCommand ?? (_DragDeltaRAfterButtonCommand = new DelegateCommand<System.Windows.Controls.Primitives.DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));
        /// <summary>
        /// 右侧中间
        /// </summary>
        void ExecuteDragDeltaRAfterButtonCommand(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Same steps as the left-center handler, applied to the right curve.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = (int)(RCenterLength + e.HorizontalChange);
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y = 255;
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X)
            {

                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X + 1;
            }

            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X > 255)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = 255;
            }

            // The right curve's End is set to the clamped Point1_X. The left-center handler leaves
            // End unchanged.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;

            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.RightTrigger.curve));

            // With Point1_X 200 and Zero 40, this gives Point0_X 120 and Point0_Y (255 + 40) / 2 =
            // 147.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;




            // The clamped Point1_X becomes the new base for the next drag delta.
            RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            RCenterButtonLength = RCenterLength - 12;
        }




        /// <summary>
        /// 滑动结束事件
        /// </summary>
        private DelegateCommand _DragCompletedBeforeButtonCommand;
        public DelegateCommand DragCompletedBeforeButtonCommand =>
            _DragCompletedBeforeButtonCommand ?? (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));
        void ExecuteDragCompletedBeforeButtonCommand()
        {
            
        }

        private DelegateCommand<string> _SubCommand;
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// Parameter "0" targets Scale and "1" targets Filter. Each stops at 1, so a value already
        /// at or below 1 stays where it is. Any other parameter changes nothing but still saves.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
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
            // Saves again even when a changed Scale or Filter setter has already called
            // UpdateConfig, and also saves when nothing changed. _configManager is dereferenced
            // directly here, so it must be set.
            _configManager.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _AddCommand;
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Parameter "0" raises Scale up to 100 and "1" raises Filter up to 255. For example,
        /// Filter at 255 stays 255, and only the save runs.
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
                if (Filter < 255)
                {
                    Filter += 1;
                }
            }

            // Like SubCommand, this saves on every call and requires a non-null _configManager.
            _configManager.UpdateConfig(gSelGameConfig);
        }
    }
}
