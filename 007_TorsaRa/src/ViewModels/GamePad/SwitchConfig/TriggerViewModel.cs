/*
 * Backs the WPF trigger settings page for the selected gamepad game config. UpdatePageData copies
 * the config's left and right trigger values into bindable properties, the theme strings and the
 * panel visibility flags. Thumb drag commands then write clamped positions back into that same
 * config and mirror them into the properties. The Add and Sub commands step the Scale and Filter
 * values through their setters. Only the MainSwitch setter and SliderDragCompletedCommand call the
 * config manager's UpdateConfig; the other handlers change the config object in memory and leave
 * it for a later UpdateConfig call.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;



namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class TriggerViewModel : BaseGamePadModel
    {

        /// <summary>
        /// Shared instance returned by getInstance. Every constructor call also stores itself here,
        /// so the most recently built view model replaces any earlier one.
        /// </summary>
        public static TriggerViewModel instance;

        /// <summary>
        /// Cached reference to BaseSwitchModel's selected game config; the setters and drag
        /// handlers read and write through it, so it must be non-null, with a TriggerMapping and
        /// RightTrigger, before any of them run.
        /// </summary>
        GameConfig gSelGameConfig;

        TriggerMappingBean CurrentTriggerMapping;


        AllConfigBean currentGamepadConfig;


        /// <summary>
        /// Caches the selected game config when constructed, but UpdatePageData reads it again, so
        /// the page should be filled through that method rather than relying on this snapshot.
        /// </summary>
        public TriggerViewModel()
        {
            instance = this;
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;

            ThemeModel = new ThemeModel();
        }


        /// <summary>
        /// Lazily creates the view model the first time it is asked for; later calls return the
        /// stored instance.
        /// </summary>
        public static TriggerViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new TriggerViewModel();
            }

            return instance;
        }


        //调用这个方法一次性更新所有的UI显示   防止ui卡顿
        public void UpdatePageData(TriggerMappingBean triggerMapping)
        {
            // The page is filled from BaseSwitchModel's currently selected game config, read fresh
            // on each call; when none is selected the method returns before touching any property.
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;

            if (gSelGameConfig == null)
            {
                return;
            }


            CurrentTriggerMapping = gSelGameConfig.Config.TriggerMapping;

            // With no selected device ResName is null, which interpolates as empty, so the paths
            // become "/Assets/Resources/product//led_bg.png" and similar.
            string ResName = UniqueData.SelFDGDeviceInfo?.ResName;
            TriggerBgPic = $"/Assets/Resources/product/{ResName}/led_bg.png";

            ThemeModel.IsIP = UniqueData.SelFDGDeviceInfo?.IsIP ?? false;
            // The device stores colours without the leading hash, so one is prefixed here; with no
            // selected device each colour string is just "#".
            ThemeModel.ThemeBgColor = $"#{UniqueData.SelFDGDeviceInfo?.ThemeBgColor}";
            ThemeModel.ThemeFrColor = $"#{UniqueData.SelFDGDeviceInfo?.ThemeFrColor}";
            ThemeModel.ThemeFrHoverColor = $"#{UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor}";
            ThemeModel.ThemeHomeResource = $"/Assets/Resources/product/{ResName}/ip_home.png";
            ThemeModel.ThemeTestResource = $"/Assets/Resources/product/{ResName}/test_bg.png";


            if (gSelGameConfig.Config.TriggerMapping != null)
            {
                if (gSelGameConfig.Config.TriggerMapping.RightTrigger != null)
                {
                    // The Scale and Filter setters write to both triggers, so when these differ
                    // from the view model's current values, assigning them here also copies the
                    // right trigger's Scale and Filter onto the left trigger's LineGear.
                    Filter = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                    Scale = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;

                    RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
                    // Each thumb is drawn ButtonLengthOffset (12) units left of the stored point,
                    // so a Point0_X of 100 puts the front thumb at 88.
                    RFrontButtonLength = RFrontLength - ButtonLengthOffset;
                    RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
                    RCenterButtonLength = RCenterLength - ButtonLengthOffset;

                    // The amplitude thumbs track the motor LineGear Min and Max rather than the
                    // curve points; their setters also refresh the 0–100 display values.
                    RAmplitudeFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Min;
                    RAmplitudeFrontButtonLength = RAmplitudeFrontLength - ButtonLengthOffset;
                    RAmplitudeCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Max;
                    RAmplitudeCenterButtonLength = RAmplitudeCenterLength - ButtonLengthOffset;
                }

                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                {
                    LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
                    LFrontButtonLength = LFrontLength - ButtonLengthOffset;
                    LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
                    LCenterButtonLength = LCenterLength - ButtonLengthOffset;

                    LAmplitudeFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Min;
                    LAmplitudeFrontButtonLength = LAmplitudeFrontLength - ButtonLengthOffset;
                    LAmplitudeCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Max;
                    LAmplitudeCenterButtonLength = LAmplitudeCenterLength - ButtonLengthOffset;


                }

                // If this differs from the view model's previous value, the MainSwitch setter
                // writes it back and calls UpdateConfig, so loading the page can trigger a config
                // update.
                MainSwitch = gSelGameConfig.Config.TriggerMapping.MainSwitch;
            }

            // Devices with trigger vibration show the trigger panel and hide the motion panel;
            // other devices hide the trigger panel and show the motion panel unless they are an
            // M1.
            if (GamePadVersionUtils.IsTriggerVib(UniqueData.SelFDGDeviceInfo))
            {
                IsShowTriggerBox = true;
                IsShowMotionBox = false;
            }
            else
            {
                IsShowTriggerBox = false;

                if (GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo))
                {
                    IsShowMotionBox = false;
                }
                else
                {
                    IsShowMotionBox = true;
                }
            }

        }

        public AllConfigBean CurrentGPConfig
        {
            get
            {

                return currentGamepadConfig;
            }
            set
            {
                // Uses object Equals, so assigning the same instance or an equal one raises no
                // change notification.
                if (Equals(currentGamepadConfig, value)) return;
                currentGamepadConfig = value;
                RaisePropertyChanged();
            }
        }



        private DelegateCommand _ScaleValueChanged;

        public DelegateCommand ScaleValueChanged => _ScaleValueChanged ?? (_ScaleValueChanged = new DelegateCommand(ExecuteScaleValueChanged));

        void ExecuteScaleValueChanged()
        {
           
        }

        bool isShowTriggerVibBox = false;
        public bool IsShowTriggerVibBox
        {
            get
            {
                return isShowTriggerVibBox;
            }
            set
            {
                if (isShowTriggerVibBox == value) return;

                isShowTriggerVibBox = value;
                RaisePropertyChanged();

            }
        }


        string _triggerBgPic;
        public string TriggerBgPic
        {
            get
            {
                return _triggerBgPic;
            }
            set
            {
                // Ordinal comparison means only an exactly identical path string is treated as
                // unchanged.
                if (string.Equals(_triggerBgPic, value, StringComparison.Ordinal)) return;

                _triggerBgPic = value;
                RaisePropertyChanged();
            }
        }

        int scale;
        /// <summary>
        /// Valid range is kept by the Add and Sub commands at 1 to 100. The setter itself applies
        /// no bounds, so any value assigned directly is stored as given.
        /// </summary>
        public int Scale
        {
            get
            {
                return scale;
            }
            set
            {
                if (scale == value) return;
                scale = value;

                // Change notifications are raised for the SubCommand and AddCommand properties as
                // well as Scale itself, so bindings re-read those command properties after each
                // change.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                RaisePropertyChanged();

                // The left trigger may be absent and is skipped then; the right trigger is
                // dereferenced without a check, so it must exist.
                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Scale = scale;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale = scale;

            }
        }


        //滤波级别
        int filter;
        /// <summary>
        /// Kept at 1 to 255 by the Add and Sub commands; like Scale, it is written to both
        /// triggers' LineGear but not sent through UpdateConfig.
        /// </summary>
        public int Filter
        {
            get
            {
                return filter;
            }
            set
            {
                if (filter == value) return;
                filter = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                RaisePropertyChanged();


                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Filter = filter;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter = filter;
            }
        }


        bool _mainSwitch;
        /// <summary>
        /// Turning the switch updates the config, the shared BaseSwitchModel flag and, through
        /// UpdateConfig, the config manager in one step; unchanged values return early and send
        /// nothing.
        /// </summary>
        public bool MainSwitch
        {
            get { return _mainSwitch; }
            set
            {
                if (_mainSwitch == value) return;

                _mainSwitch = value;
                RaisePropertyChanged();

                gSelGameConfig.Config.TriggerMapping.MainSwitch = _mainSwitch;

                BaseSwitchModel.GetInstance().TriggerMotorMainSwitch = _mainSwitch;

                // The null-conditional call means the update is silently skipped when no config
                // manager has been set.
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }



        #region  力度滑动条


        private DelegateCommand<string> _SliderDragCompletedCommand;

        public DelegateCommand<string> SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Pushes the whole selected config to the config manager; the parameter is ignored, so
        /// every slider bound to this command triggers the same full update.
        /// </summary>
        void ExecuteSliderDragCompletedCommand(string param)
        {
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }

        #endregion


        #region 扳机静态按钮的坐标


        //右后段点坐标
        int rCenterLength;
        /// <summary>
        /// Position of the right curve's end point (Point1_X), between the right front point and
        /// 255 when changed by dragging.
        /// </summary>
        public int RCenterLength
        {
            get { return rCenterLength; }
            set
            {
                if (rCenterLength == value) return;
                rCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRAfterButtonCommand)));
                RaisePropertyChanged();

            }
        }

        //右前段点坐标
        int rFrontLength;
        public int RFrontLength
        {
            get { return rFrontLength; }
            set
            {
                if (rFrontLength == value) return;
                rFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRBeforeButtonCommand)));
                RaisePropertyChanged();

            }
        }


        /// <summary>
        /// Bound thumb position, always set as the stored point minus ButtonLengthOffset, so it can
        /// be negative (point 5 gives -7).
        /// </summary>
        int rFrontButtonLength;
        public int RFrontButtonLength
        {
            get { return rFrontButtonLength; }
            set
            {
                if (rFrontButtonLength == value) return;
                rFrontButtonLength = value;
                RaisePropertyChanged();

            }
        }


        int rCenterButtonLength;
        public int RCenterButtonLength
        {
            get { return rCenterButtonLength; }
            set
            {
                if (rCenterButtonLength == value) return;
                rCenterButtonLength = value;
                RaisePropertyChanged();

            }
        }


        //左后段点坐标
        int lCenterLength;
        public int LCenterLength
        {
            get { return lCenterLength; }
            set
            {
                if (lCenterLength == value) return;
                lCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaAfterButtonCommand)));
                RaisePropertyChanged();

            }
        }

        int lCenterButtonLength;
        public int LCenterButtonLength
        {
            get { return lCenterButtonLength; }
            set
            {
                if (lCenterButtonLength == value) return;
                lCenterButtonLength = value;
                RaisePropertyChanged();

            }
        }


        //左前段点坐标
        int lFrontLength;
        public int LFrontLength
        {
            get { return lFrontLength; }
            set
            {
                if (lFrontLength == value) return;
                lFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaBeforeButtonCommand)));
                RaisePropertyChanged();

            }
        }

        int lFrontButtonLength;
        public int LFrontButtonLength
        {
            get { return lFrontButtonLength; }
            set
            {
                if (lFrontButtonLength == value) return;
                lFrontButtonLength = value;
                RaisePropertyChanged();

            }
        }


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaBeforeButtonCommand => _DragDeltaBeforeButtonCommand ?? (_DragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));

        /// <summary>
        /// Moves the left curve's start point by the drag amount and keeps it within 0 up to the
        /// end point; requires the left trigger and its curve to exist.
        /// </summary>
        void ExecuteDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            // The new position is truncated toward zero by the cast: 95 plus a change of 10.7
            // gives 105.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (int)(LFrontLength + e.HorizontalChange);

            //拖动超过右侧时，不能超过右侧
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X > gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X)
            {
                // Only values strictly past the end point are pulled back, to one below it: with
                // Point1_X at 100, 105 becomes 99, while exactly 100 is kept.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X - 1;
            }

            //不允许值为负数
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X < 0)
            {
                // This check runs after the end-point check, so with Point1_X at 0 the value first
                // becomes -1 and then 0, equal to the end point.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = 0;
            }

            // The start point's Y and the curve's Zero are kept identical to its X, so the start
            // of the curve moves along the diagonal.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;


            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));

            // Storing the clamped value back updates the bound thumb and feeds the next drag step,
            // which starts from this position.
            LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X;

            LFrontButtonLength = LFrontLength - ButtonLengthOffset;

        }




        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRBeforeButtonCommand => _DragDeltaRBeforeButtonCommand ?? (_DragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));

        /// <summary>
        /// Same steps as the left start-point handler, applied to the right curve and its RFront
        /// properties, without the log line.
        /// </summary>
        void ExecuteDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (int)(RFrontLength + e.HorizontalChange);

            //拖动超过右侧时，不能超过右侧
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X > gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X - 1;
            }

            //不允许值为负数
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X < 0)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = 0;
            }

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;

            RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X;
            RFrontButtonLength = RFrontLength - ButtonLengthOffset;
        }



        private DelegateCommand<DragDeltaEventArgs> _DragDeltaAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaAfterButtonCommand => _DragDeltaAfterButtonCommand ?? (_DragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));

        /// <summary>
        /// Moves the left curve's end point by the drag amount, keeping it at least one past the
        /// start point and at most MaxLength (255).
        /// </summary>
        void ExecuteDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = (int)(LCenterLength + e.HorizontalChange);

            //拖动超过左侧时，不能超过左侧
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X)
            {
                // The start-point check runs first, so with Point0_X at 255 the value becomes 256
                // and the next check lowers it to 255, equal to the start point.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X + 1;
            }

            //不允许超过255
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X > TriggerViewModel.MaxLength)
            {
                // Caps the end point at 255: a stored 250 dragged by 12.4 gives 262, which is
                // clamped to 255.
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = TriggerViewModel.MaxLength;
            }

            // The end point's Y and the curve's End mirror its X, just as Zero mirrors the start
            // point.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;


            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));


            LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            LCenterButtonLength = LCenterLength - ButtonLengthOffset;


        }




        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRAfterButtonCommand => _DragDeltaRAfterButtonCommand ?? (_DragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));

        /// <summary>
        /// Right-trigger version of the end-point drag, with the same order of clamping and the
        /// same mirroring into Point1_Y and End.
        /// </summary>
        void ExecuteDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = (int)(RCenterLength + e.HorizontalChange);

            //拖动超过左侧时，不能超过左侧
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X + 1;
            }

            //不允许超过255
            if (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X > TriggerViewModel.MaxLength)
            {
                gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X = TriggerViewModel.MaxLength;
            }

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;

            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:" + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.RightTrigger.curve));


            RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            RCenterButtonLength = RCenterLength - ButtonLengthOffset;
        }


        private DelegateCommand _DragCompletedBeforeButtonCommand;

        public DelegateCommand DragCompletedBeforeButtonCommand => _DragCompletedBeforeButtonCommand ?? (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));

        void ExecuteDragCompletedBeforeButtonCommand()
        {

        }


        #endregion




        private DelegateCommand<string> _SubCommand;

        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// Parameter "0" lowers Scale and "1" lowers Filter, neither below 1; any other string does
        /// nothing.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            //减   平滑力度
            if (param == "0")
            {
                if (Scale > 1)
                {
                    Scale--;
                }
            }
            else if (param == "1")
            {
                if (Filter > 1)
                {
                    Filter--;
                }
            }
        }

        private DelegateCommand<string> _AddCommand;

        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Parameter "0" raises Scale up to 100 and "1" raises Filter up to MaxLength (255); any
        /// other string does nothing.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            //加   平滑力度
            if (param == "0")
            {
                if (Scale < 100)
                {
                    Scale++;
                }
            }
            else if (param == "1")
            {
                if (Filter < MaxLength)
                {
                    Filter++;
                }
            }

        }


        #region 振幅的坐标


        /// <summary>
        /// Upper bound for the curve end points, the amplitude maximum and Filter.
        /// </summary>
        const int MaxLength = 255;
        const int MinLength = 0;
        /// <summary>
        /// Distance between a stored point and its thumb's bound position; every ButtonLength
        /// property is its Length minus this.
        /// </summary>
        const int ButtonLengthOffset = 12;


        //右后段点坐标
        int rAmplitudeCenterLength;
        /// <summary>
        /// Right amplitude maximum (LineGear.Max); each change also refreshes the right-hand
        /// display value, converted with RangeConverter.Convert255To100.
        /// </summary>
        public int RAmplitudeCenterLength
        {
            get { return rAmplitudeCenterLength; }
            set
            {
                if (rAmplitudeCenterLength == value) return;
                rAmplitudeCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AmplitudeDragDeltaRAfterButtonCommand)));
                RaisePropertyChanged();

                // The display value is recalculated only when the stored position actually
                // changes, because of the early return above.
                RAmplitudeRightShowTextValue = RangeConverter.Convert255To100(value);

            }
        }

        //右前段点坐标
        int rAmplitudeFrontLength;
        public int RAmplitudeFrontLength
        {
            get { return rAmplitudeFrontLength; }
            set
            {
                if (rAmplitudeFrontLength == value) return;
                rAmplitudeFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AmplitudeDragDeltaRBeforeButtonCommand)));
                RaisePropertyChanged();


                RAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(value);
            }
        }


        int rAmplitudeFrontButtonLength;
        public int RAmplitudeFrontButtonLength
        {
            get { return rAmplitudeFrontButtonLength; }
            set
            {
                if (rAmplitudeFrontButtonLength == value) return;
                rAmplitudeFrontButtonLength = value;
                RaisePropertyChanged();

            }
        }


        int rAmplitudeCenterButtonLength;
        public int RAmplitudeCenterButtonLength
        {
            get { return rAmplitudeCenterButtonLength; }
            set
            {
                if (rAmplitudeCenterButtonLength == value) return;
                rAmplitudeCenterButtonLength = value;
                RaisePropertyChanged();

            }
        }


        //左后段点坐标
        int lAmplitudeCenterLength;
        public int LAmplitudeCenterLength
        {
            get { return lAmplitudeCenterLength; }
            set
            {
                if (lAmplitudeCenterLength == value) return;
                lAmplitudeCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AmplitudeDragDeltaAfterButtonCommand)));
                LAmplitudeRightShowTextValue = RangeConverter.Convert255To100(value);
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// These four display values are only written from the amplitude Length setters and drag
        /// handlers, never read back into the config.
        /// </summary>
        int _LAmplitudeLeftShowTextValue;
        /// <summary>
        /// 左前的振幅左显示值
        /// </summary>
        public int LAmplitudeLeftShowTextValue
        {
            get => _LAmplitudeLeftShowTextValue;
            set
            {
                if (_LAmplitudeLeftShowTextValue == value) return;

                _LAmplitudeLeftShowTextValue = value;
                RaisePropertyChanged();
            }
        }


        int _LAmplitudeRightShowTextValue;
        /// <summary>
        /// 左前的振幅右显示值
        /// </summary>
        public int LAmplitudeRightShowTextValue
        {
            get => _LAmplitudeRightShowTextValue;
            set
            {
                if (_LAmplitudeRightShowTextValue == value) return;

                _LAmplitudeRightShowTextValue = value;
                RaisePropertyChanged();
            }
        }



        int _RAmplitudeLeftShowTextValue;
        /// <summary>
        /// 右前的振幅左显示值
        /// </summary>
        public int RAmplitudeLeftShowTextValue
        {
            get => _RAmplitudeLeftShowTextValue;
            set
            {
                if (_RAmplitudeLeftShowTextValue == value) return;

                _RAmplitudeLeftShowTextValue = value;
                RaisePropertyChanged();
            }
        }


        int _RAmplitudeRightShowTextValue;
        /// <summary>
        /// 右前的振幅右显示值
        /// </summary>
        public int RAmplitudeRightShowTextValue
        {
            get => _RAmplitudeRightShowTextValue;
            set
            {
                if (_RAmplitudeRightShowTextValue == value) return;

                _RAmplitudeRightShowTextValue = value;
                RaisePropertyChanged();
            }
        }



        int lAmplitudeCenterButtonLength;
        public int LAmplitudeCenterButtonLength
        {
            get { return lAmplitudeCenterButtonLength; }
            set
            {
                if (lAmplitudeCenterButtonLength == value) return;
                lAmplitudeCenterButtonLength = value;
                RaisePropertyChanged();

            }
        }


        //左前段点坐标
        int lAmplitudeFrontLength;
        public int LAmplitudeFrontLength
        {
            get { return lAmplitudeFrontLength; }
            set
            {
                if (lAmplitudeFrontLength == value) return;
                lAmplitudeFrontLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AmplitudeDragDeltaBeforeButtonCommand)));
                RaisePropertyChanged();
                LAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(value);

            }
        }

        int lAmplitudeFrontButtonLength;
        public int LAmplitudeFrontButtonLength
        {
            get { return lAmplitudeFrontButtonLength; }
            set
            {
                if (lAmplitudeFrontButtonLength == value) return;
                lAmplitudeFrontButtonLength = value;
                RaisePropertyChanged();

            }
        }


        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaBeforeButtonCommand => _AmplitudeDragDeltaBeforeButtonCommand ?? (_AmplitudeDragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaBeforeButtonCommand));

        /// <summary>
        /// Moves the left amplitude minimum by the drag amount, clamped to 0 through the current
        /// LineGear.Max: with Max 200, 230 becomes 200, and -10 becomes 0.
        /// </summary>
        void ExecuteAmplitudeDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            int newLAmplitudeFrontLength = (int)(LAmplitudeFrontLength + e.HorizontalChange);
            // If Max is below 0, the outer Math.Max wins and the minimum is set to 0.
            int lMaxValue = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Max;

            // 限制 newLAmplitudeFrontLength 在有效的范围内
            newLAmplitudeFrontLength = Math.Max(Math.Min(newLAmplitudeFrontLength, lMaxValue), 0);
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Min = newLAmplitudeFrontLength;

            // 更新 LAmplitudeFrontLength 和其他相关属性
            LAmplitudeFrontLength = newLAmplitudeFrontLength;
            // Sets the same converted value the LAmplitudeFrontLength setter already produced, so
            // no second notification follows.
            LAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(newLAmplitudeFrontLength);
            LAmplitudeFrontButtonLength = LAmplitudeFrontLength - ButtonLengthOffset;
        }





        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaRBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaRBeforeButtonCommand => _AmplitudeDragDeltaRBeforeButtonCommand ?? (_AmplitudeDragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaRBeforeButtonCommand));

        /// <summary>
        /// Right-trigger version of the amplitude minimum drag, clamped to 0 through the right
        /// LineGear.Max.
        /// </summary>
        void ExecuteAmplitudeDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            int newRAmplitudeFrontLength = (int)(RAmplitudeFrontLength + e.HorizontalChange);
            int rMaxValue = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Max;

            // 限制 newRAmplitudeFrontLength 在有效的范围内
            newRAmplitudeFrontLength = Math.Max(Math.Min(newRAmplitudeFrontLength, rMaxValue), 0);
            gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Min = newRAmplitudeFrontLength;

            // 更新 RAmplitudeFrontLength 和其他相关属性
            RAmplitudeFrontLength = newRAmplitudeFrontLength;
            RAmplitudeLeftShowTextValue = RangeConverter.Convert255To100(newRAmplitudeFrontLength);
            RAmplitudeFrontButtonLength = RAmplitudeFrontLength - ButtonLengthOffset;
        }





        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaAfterButtonCommand => _AmplitudeDragDeltaAfterButtonCommand ?? (_AmplitudeDragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaAfterButtonCommand));

        /// <summary>
        /// Moves the left amplitude maximum by the drag amount, clamped from the current
        /// LineGear.Min up to 255.
        /// </summary>
        void ExecuteAmplitudeDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            int newLAmplitudeCenterLength = (int)(LAmplitudeCenterLength + e.HorizontalChange);
            // Math.Max is applied last, so Min wins over the cap: with Min 60, a drag down to 30
            // gives 60, and a Min above 255 would push the maximum above 255.
            int lMinValue = gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Min;

            // 限制 newLAmplitudeCenterLength 的范围到 [lMinValue, MaxLength]
            newLAmplitudeCenterLength = Math.Max(Math.Min(newLAmplitudeCenterLength, MaxLength), lMinValue);

            // 更新属性和模型
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Max = newLAmplitudeCenterLength;
            // The left display value is refreshed through this setter alone; the right-trigger
            // handler below also sets its display value explicitly.
            LAmplitudeCenterLength = newLAmplitudeCenterLength;
            LAmplitudeCenterButtonLength = LAmplitudeCenterLength - ButtonLengthOffset;
        }






        private DelegateCommand<DragDeltaEventArgs> _AmplitudeDragDeltaRAfterButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> AmplitudeDragDeltaRAfterButtonCommand => _AmplitudeDragDeltaRAfterButtonCommand ?? (_AmplitudeDragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteAmplitudeDragDeltaRAfterButtonCommand));

        /// <summary>
        /// Right-trigger version of the amplitude maximum drag, clamped from the right LineGear.Min
        /// up to 255.
        /// </summary>
        void ExecuteAmplitudeDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            int newRAmplitudeCenterLength = (int)(RAmplitudeCenterLength + e.HorizontalChange);
            int rMinValue = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Min;

            // 限制 newRAmplitudeCenterLength 在有效的范围内
            newRAmplitudeCenterLength = Math.Max(Math.Min(newRAmplitudeCenterLength, MaxLength), rMinValue);
            gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Max = newRAmplitudeCenterLength;

            // 更新 RAmplitudeCenterLength 和其他相关属性
            RAmplitudeCenterLength = newRAmplitudeCenterLength;
            // Sets the same converted value the RAmplitudeCenterLength setter already produced, so
            // no second notification follows.
            RAmplitudeRightShowTextValue = RangeConverter.Convert255To100(newRAmplitudeCenterLength);
            RAmplitudeCenterButtonLength = RAmplitudeCenterLength - ButtonLengthOffset;
        }




        #endregion

    }
}
