/*
 * Backs the linear trigger settings page of a gamepad by mirroring BaseSwitchModel's selected game
 * config into bindable properties and writing user edits back into that same object.
 * UpdatePageData loads the right trigger's gear Scale and Filter, both triggers' curve handle
 * positions and the main switch, and sets the theme and box visibility from the selected device.
 * The Scale, Filter and MainSwitch setters push each change into the config and call UpdateConfig.
 * The drag handlers only reshape the in-memory curve, and the slider drag-completed command saves
 * it.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.UI;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.Model.Game;
using LibCommon.Model.GamepadConfigBean;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class TriggerLinearViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Last constructed instance; the constructor overwrites it, so creating a second view
        /// model replaces the one getInstance returns.
        /// </summary>
        public static TriggerLinearViewModel? instance;
        /// <summary>
        /// Reference to BaseSwitchModel's selected game config, taken in the constructor and
        /// refreshed by UpdatePageData; the setters and drag handlers edit this object in place and
        /// dereference it directly, so it must be non-null before they run.
        /// </summary>
        private GameConfig gSelGameConfig;
        private TriggerMappingBean CurrentTriggerMapping;

        private AllConfigBean currentGamepadConfig;

        public AllConfigBean CurrentGPConfig
        {
            get
            {
                return currentGamepadConfig;
            }
            set
            {
                if (object.Equals(currentGamepadConfig, value)) return;
                currentGamepadConfig = value;
                RaisePropertyChanged("CurrentGPConfig");
            }
        }

        private DelegateCommand _ScaleValueChanged;
        /// <summary>
        /// Created on first access and cached, so bindings always receive the same command object.
        /// </summary>
        public DelegateCommand ScaleValueChanged => _ScaleValueChanged ?? (_ScaleValueChanged = new DelegateCommand(ExecuteScaleValueChanged));

        void ExecuteScaleValueChanged()
        {
        }

        private bool isShowTriggerVibBox = false;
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
                RaisePropertyChanged("IsShowTriggerVibBox");
            }
        }

        private string _triggerBgPic;

        public string TriggerBgPic
        {
            get => _triggerBgPic;
            set
            {
                if (string.Equals(_triggerBgPic, value, StringComparison.Ordinal)) return;
                _triggerBgPic = value;
                RaisePropertyChanged("TriggerBgPic");
            }
        }

        private int scale;

        public int Scale
        {
            get
            {
                return scale;
            }
            // Applies the new gear scale to both triggers and saves: the left trigger is skipped
            // when absent, the right trigger is written unconditionally. The notices for
            // SubCommand and AddCommand make bound controls re-read those commands.
            set
            {
                if (scale == value) return;
                scale = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                RaisePropertyChanged("Scale");
                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Scale = scale;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale = scale;
                FLog.d("Scale____SelGameConfig_aaaa");
                // UpdateConfig is skipped silently when BaseSwitchModel has no config manager.
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private int filter;
        public int Filter
        {
            get
            {
                return filter;
            }
            // Same flow as Scale for the gear filter: both triggers get the value and the config
            // is saved, but only when the value differs, so assigning the current value neither
            // writes nor saves.
            set
            {
                if (filter == value) return;
                filter = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                RaisePropertyChanged("Filter");
                if (gSelGameConfig.Config.TriggerMapping.LeftTrigger != null)
                    gSelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Filter = filter;
                gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter = filter;
                FLog.d("Filter2____SelGameConfig_aaaa");
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _mainSwitch;
        public bool MainSwitch
        {
            get => _mainSwitch;
            // Keeps three places in step on each real change: the config's TriggerMapping flag,
            // BaseSwitchModel's TriggerMotorMainSwitch, and the saved config.
            set
            {
                if (_mainSwitch == value) return;
                _mainSwitch = value;
                RaisePropertyChanged("MainSwitch");
                gSelGameConfig.Config.TriggerMapping.MainSwitch = _mainSwitch;
                BaseSwitchModel.GetInstance().TriggerMotorMainSwitch = _mainSwitch;
                BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private DelegateCommand<string> _SliderDragCompletedCommand;
        public DelegateCommand<string> SliderDragCompletedCommand =>
            _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Persists whatever the drag handlers have already written into gSelGameConfig; the string
        /// parameter is not read.
        /// </summary>
        void ExecuteSliderDragCompletedCommand(string param)
        {
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }

        private int rCenterLength;
        public int RCenterLength
        {
            get => rCenterLength;
            // Mirrors the right curve's Point1_X; a change also raises a notice for
            // DragDeltaRAfterButtonCommand.
            set
            {
                if (rCenterLength == value) return;
                rCenterLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRAfterButtonCommand)));
                RaisePropertyChanged("RCenterLength");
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
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRBeforeButtonCommand)));
                RaisePropertyChanged("RFrontLength");
            }
        }
        private int rFrontButtonLength;
        /// <summary>
        /// The code that sets this keeps it 12 below RFrontLength; the setter itself does not
        /// enforce that relation.
        /// </summary>
        public int RFrontButtonLength
        {
            get => rFrontButtonLength;
            set
            {
                if (rFrontButtonLength == value) return;
                rFrontButtonLength = value;
                RaisePropertyChanged("RFrontButtonLength");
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
                RaisePropertyChanged("RCenterButtonLength");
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
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaAfterButtonCommand)));
                RaisePropertyChanged("LCenterLength");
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
                RaisePropertyChanged("LCenterButtonLength");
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
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaBeforeButtonCommand)));
                RaisePropertyChanged("LFrontLength");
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
                RaisePropertyChanged("LFrontButtonLength");
            }
        }


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;

        public DelegateCommand<DragDeltaEventArgs> DragDeltaBeforeButtonCommand =>
    _DragDeltaBeforeButtonCommand ?? (_DragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));
        /// <summary>
        /// Moves the left trigger's start handle: Zero becomes LFrontLength plus the horizontal
        /// drag delta, is held below Point1_X and at or above 0, and the midpoint Point0 is
        /// recomputed. Example: LFrontLength 40, drag +20 and Point1_X 200 give Zero 60, Point0_X
        /// (200+60)/2 = 130 and Point0_Y (255+60)/2 = 157 by integer division, then LFrontLength 60
        /// and LFrontButtonLength 48.
        /// </summary>
        void ExecuteDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = (int)(LFrontLength + e.HorizontalChange);
            // Point1_Y is pinned to 255 on every drag, which fixes the upper value used in the
            // Point0_Y average below.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = 255;

            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero > gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X - 1;
            }

            // The floor runs after the upper clamp, so when Point1_X is 0 or less, Zero ends at 0
            // rather than Point1_X - 1.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero < 0)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero = 0;
            }


            // Point0_X averages Point1_X and Zero, and Point0_Y averages Point1_Y and Zero, both
            // with integer division.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X
                + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y
                + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:"
                   + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));

            // Feeding the clamped Zero back into LFrontLength makes the next drag event start from
            // the clamped position, not from where the pointer went.
            LFrontLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero;
            LFrontButtonLength = LFrontLength - 12;
        }


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRBeforeButtonCommand =>
    _DragDeltaRBeforeButtonCommand ?? (_DragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));
        /// <summary>
        /// Right-trigger counterpart of the left start-handle drag, with the same clamping order
        /// and midpoint update; it writes no log entry.
        /// </summary>
        void ExecuteDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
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

            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X
                + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y
                + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;
            
            RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero;
            RFrontButtonLength = RFrontLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaAfterButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaAfterButtonCommand =>
    _DragDeltaAfterButtonCommand ?? (_DragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));
        /// <summary>
        /// Moves the left trigger's end handle: Point1_X becomes LCenterLength plus the drag delta,
        /// is kept above the current Point0_X and at most 255, then Point0 is re-averaged with
        /// Zero. Example: LCenterLength 200 and drag +80 give 280, capped to 255; with Zero 60,
        /// Point0_X becomes 157 and LCenterButtonLength 243.
        /// </summary>
        void ExecuteDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = (int)(LCenterLength + e.HorizontalChange);
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y = 255;

            // The lower bound uses Point0_X from before this drag, and the 255 cap runs second, so
            // the cap wins if Point0_X is 255 or more.
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X < gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X + 1;
            }
            if (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X > 255)
            {
                gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X = 255;
            }
            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:"
                   + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.LeftTrigger));
            // Point0 is recomputed only after clamping so the midpoint follows the final Point1_X.
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X
                + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_Y
                + gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Zero) / 2;
            LCenterLength = gSelGameConfig.Config.TriggerMapping.LeftTrigger.curve.Point1_X;
            LCenterButtonLength = LCenterLength - 12;
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRAfterButtonCommand =>
    _DragDeltaRAfterButtonCommand ?? (_DragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));
        /// <summary>
        /// Right end-handle drag; same steps as the left one, plus copying the clamped Point1_X
        /// into curve.End.
        /// </summary>
        void ExecuteDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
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

            // End tracks Point1_X on the right trigger; the start-handle drags do not touch End.
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.End = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;

            FLog.d("gSelGameConfig.Config.TriggerMapping.LeftTrigger:"
                   + JsonConvert.SerializeObject(gSelGameConfig.Config.TriggerMapping.RightTrigger.curve));
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_X = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X
                + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;
            gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point0_Y = (gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_Y
                + gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero) / 2;
            RCenterLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Point1_X;
            RCenterButtonLength = RCenterLength - 12;
        }
        private DelegateCommand _DragCompletedBeforeButtonCommand;
        public DelegateCommand DragCompletedBeforeButtonCommand =>
    _DragCompletedBeforeButtonCommand ?? (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));
        void ExecuteDragCompletedBeforeButtonCommand()
        {


        }

        /// <summary>
        /// Registers itself as the shared instance and captures the currently selected game config,
        /// which can still be null at this point; UpdatePageData reads it again.
        /// </summary>
        public TriggerLinearViewModel()
        {
            instance = this;
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;
            ThemeModel = new ThemeModel();
        }

        /// <summary>
        /// Returns the shared instance, constructing one on first use.
        /// </summary>
        public static TriggerLinearViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new TriggerLinearViewModel();
            }

            return instance;
        }


        DelegateCommand<string>? _SubCommand;
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// "0" lowers Scale and "1" lowers Filter, each by one and never below 1; any other value
        /// does nothing. Going through the setters means every step is written to both triggers and
        /// saved.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            if (param == "0")
            {
                if (Scale > 1)
                {
                    Scale = Scale - 1;
                }
            }
            else if (param == "1")
            {
                if (Filter > 1)
                {
                    Filter = Filter - 1;
                }
            }
        }


        DelegateCommand<string>? _AddCommand;
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Mirror of the decrement command: "0" raises Scale up to 100 and "1" raises Filter up to
        /// 255, one step per call. These limits apply only here; values loaded by UpdatePageData
        /// are not clamped.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            if (param == "0")
            {
                if (Scale < 100)
                {
                    Scale = Scale + 1;
                }
            }
            else if (param == "1")
            {
                if (Filter < 255)
                {
                    Filter = Filter + 1;
                }
            }

        }

         /// <summary>
         /// Refreshes the whole page from BaseSwitchModel's selected config and stops before
         /// touching any property when none is selected.
         /// </summary>
         public void UpdatePageData(TriggerMappingBean triggerMapping)
         {
             gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;

             if (gSelGameConfig is null)
             {
                 return;
             }

             CurrentTriggerMapping = gSelGameConfig.Config.TriggerMapping;
             

             string resNameSel = UniqueData.SelFDGDeviceInfo?.ResName;
             // ResName picks the device's asset folder; with no selected device it is null and the
             // path gets an empty folder segment.
             TriggerBgPic = "/Assets/Resources/product/" + resNameSel + "/led_bg.png";

             ThemeModel.IsIP = UniqueData.SelFDGDeviceInfo?.IsIP == true;
             // Colour strings get a leading '#'; with no selected device each becomes just "#".
             ThemeModel.ThemeBgColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
             ThemeModel.ThemeFrColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
             ThemeModel.ThemeFrHoverColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;
             ThemeModel.ThemeHomeResource = "/Assets/Resources/product/" + resNameSel + "/ip_home.png";
             ThemeModel.ThemeTestResource = "/Assets/Resources/product/" + resNameSel + "/test_bg.png";


             if (gSelGameConfig.Config.TriggerMapping != null)
             {
                 if (gSelGameConfig.Config.TriggerMapping.RightTrigger != null)
                 {
                     // Scale and Filter are read from the right trigger only, and because they go
                     // through the setters, a changed value is also written to the left trigger
                     // and saved at once.
                     Filter = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter;
                     Scale = gSelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale;

                     // Handle positions come from curve.Zero and Point1_X, each button offset set
                     // 12 below its length, the same relation the drag handlers keep.
                     RFrontLength = gSelGameConfig.Config.TriggerMapping.RightTrigger.curve.Zero;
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


                 // The setter also updates BaseSwitchModel.TriggerMotorMainSwitch and saves, but
                 // only when the stored flag differs from the page's current value.
                 MainSwitch = gSelGameConfig.Config.TriggerMapping.MainSwitch;
             }

             // Devices that IsTriggerVib accepts show the trigger box and all others the motion
             // box, so exactly one of the two is visible.
             if (GamePadVersionUtils.IsTriggerVib(UniqueData.SelFDGDeviceInfo))
             {
                 IsShowTriggerBox = true;
                 IsShowMotionBox = false;
             }
             else
             {
                 IsShowTriggerBox = false;
                 IsShowMotionBox = true;
             }

         }

    }

}
