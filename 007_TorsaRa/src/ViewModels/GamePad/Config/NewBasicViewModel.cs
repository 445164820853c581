/*
 * Backs a gamepad's basic settings page, covering the LED lighting mode, its colours, brightness
 * and loop time, and the motor switch, strength and left/right range limits. UpdatePageData reads
 * the selected game profile into gSelGameConfig and then drives the property setters in order.
 * After that, each setter writes the user's edits back into that same profile object. Some edits
 * are saved at once through _configManager.UpdateConfig, while others wait for an add/subtract
 * step, a slider drag end or a mode change. Device-family checks choose the LED defaults, colour
 * lists and LED-group builders. Colour editing runs a hue-to-RGB round trip that is guarded by
 * _isSyncingChannels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon;
using LibCommon.Utils;
using LibCommon.Model.GamepadConfigBean;
using Prism.Commands;
using Prism.Events;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    ///     基础页面ViewModel
    /// </summary>
    public class NewBasicViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Holds the most recently constructed page model. The constructor sets this on every
        /// construction, so getInstance returns the last instance built, not necessarily the first.
        /// </summary>
        private static NewBasicViewModel instance;

        /// <summary>
        /// The profile that all LED and motor edits are written into. Many setters below
        /// dereference it without a check, so it must be non-null before any of them run with a
        /// changed value.
        /// </summary>
        private GameConfig gSelGameConfig;

        public NewBasicViewModel()
        {
            // Picks the default LED mode list by device family, and the first matching check wins.
            // K2-series devices (EVA, ACC, GS, SRS or plain K2) use a fixed count of 4, and every
            // other device uses its own LedNum.
            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigK2EVA(4);
                }
                else if (GamePadVersionUtils.IsK2ACC(UniqueData.SelFDGDeviceInfo))
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigK2ACC(4);
                }
                else if (GamePadVersionUtils.IsK2GS(UniqueData.SelFDGDeviceInfo))
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigK2GS(4);
                }
                else if (GamePadVersionUtils.IsK2SRS(UniqueData.SelFDGDeviceInfo))
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigK2SRS(4);
                }
                else
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigK2(4);
                }
            }
            else
            {
                if (GamePadVersionUtils.IsF4ACC(UniqueData.SelFDGDeviceInfo))
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigF4ACC(UniqueData.SelFDGDeviceInfo.LedNum);
                }
                else
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfig(UniqueData.SelFDGDeviceInfo.LedNum);
                }
            }
            // The static instance is set before the profile is read, so getInstance called from
            // anywhere during later construction steps returns this object rather than building
            // another.
            instance = this;
            // This can be null if no profile is selected yet. UpdatePageData and
            // UpdateGamepadLedInfo read it again later.
            gSelGameConfig = GetInstance().SelGameConfig;
            // The debug area starts hidden, and nothing in this class sets it to anything else.
            DebugVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Creates the page model on first call only. Any later explicit construction replaces what
        /// this returns, because the constructor overwrites instance.
        /// </summary>
        public static NewBasicViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new NewBasicViewModel();
            }

            return instance;
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private  Visibility  _DebugVisibility;
        public Visibility DebugVisibility 
        {
            get => _DebugVisibility;
            set
            {
                if (_DebugVisibility == value) return;
                _DebugVisibility = value;
                OnPropertyChanged(nameof(DebugVisibility));
            }
        }

        /// <summary>
        /// Refreshes the page from the current profile. It reloads the theme, chooses the LED mode,
        /// copies the stored LED groups into it, and then sets the brightness, loop time, motor and
        /// range fields. The order matters because several of those setters write back into the
        /// mode and profile.
        /// </summary>
        public void UpdatePageData(NewLedConfigBean newLedConfig)
        {
            UpdateThemeColor();

            gSelGameConfig = GetInstance().SelGameConfig;

            // Without a profile the method stops here, leaving every LED and motor field holding
            // whatever the previous load set.
            if (gSelGameConfig == null)
            {
                return;
            }
            else
            {
                // These two models are read from the profile before SelLedMode is set, because the
                // SelLedMode setter compares the new mode's Id against NewLedConfigModel.LedMode.
                NewLedConfigModel = gSelGameConfig.Config.Basic.NewLedConfig;
                MotorModel = gSelGameConfig.Config.Basic.Motor;
            }

            // The LED box is shown only when the selected device supports the LED function. The
            // LED mode is still loaded either way.
            IsShowLEDBox = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);

            if (NewLedTypeList.Count > 0)
            {
                // Looks for the mode whose Id matches the stored LedMode. For example, a stored
                // LedMode of 3 selects the list entry with Id 3. If no entry matches, the first
                // entry is used. That fallback has a different Id, so it goes through the
                // SelLedMode setter's write-and-save path.
                var ledMode = NewLedConfigModel.LedMode;
                SelLedMode = NewLedTypeList.FirstOrDefault(t => t.Id == ledMode);
                if (SelLedMode == null)
                    SelLedMode = NewLedTypeList.FirstOrDefault();
                if (SelLedMode != null)
                {
                    // Copies the profile's stored LED groups into the chosen mode. That mode
                    // object is an entry of NewLedTypeList, so the list entry itself now carries
                    // the stored colours before the colour list is rebuilt.
                    SelLedMode.LedGroup = NewLedConfigModel.LedGroups.ToList();

                    UpdateColorList();
                    IsShowTimeAdjustBox = SelLedMode.IsShowAdjustTimeBox;
                    IsShowLightAdjustBox = SelLedMode.IsShowAdjustLightBox;
                }
                
                // The colour box is shown only when the mode produced at least one colour entry. A
                // null or empty list keeps it hidden.
                IsShowColorAdjustBox = false;
                if (ColorList?.Count > 0)
                {
                    IsShowColorAdjustBox = true;
                }
            }

            // These run after SelLedMode is chosen because the LightScale and LoopTime setters
            // write into SelLedMode when it is set; with an empty NewLedTypeList it stays null.
            LightScale = NewLedConfigModel.Light_scale;
            LoopTime = NewLedConfigModel.Loop_time;
            // MainSwitch saves the profile as soon as its value changes, so a load that flips the
            // switch also triggers a save.
            MainSwitch = MotorModel.MainSwitch;
            // The right motor's scale is loaded into the single shared Scale. When it differs from
            // the current value, the setter writes it to both motors.
            Scale = MotorModel.RightMotor.Scale;

            // The motor Min and Max values become the slider lengths, and each button length is
            // the length minus 12. For example, a RightMotor.Min of 60 gives an RFrontLength of 60
            // and an RFrontButtonLength of 48.
            RFrontLength = gSelGameConfig.Config.Basic.Motor.RightMotor.Min;
            RFrontButtonLength = RFrontLength - 12;
            RCenterLength = gSelGameConfig.Config.Basic.Motor.RightMotor.Max;
            RCenterButtonLength = RCenterLength - 12;

            LFrontLength = gSelGameConfig.Config.Basic.Motor.LeftMotor.Min;
            LFrontButtonLength = LFrontLength - 12;
            LCenterLength = gSelGameConfig.Config.Basic.Motor.LeftMotor.Max;
            LCenterButtonLength = LCenterLength - 12;
        }

        /// <summary>
        /// Reloads the theme and points the background image at the selected product's resource
        /// folder.
        /// </summary>
        public void UpdateThemeColor()
        {
            //刷新主题色
            ThemeModel = ThemeUtils.GetThemeInfo();

            //背景图刷新
            var pid = UniqueData.SelFDGDeviceInfo?.ResName;
            // A missing device info makes pid null. C# concatenation treats that as empty, so the
            // path becomes "/Assets/Resources/product//led_bg.png".
            BasicBgPic = "/Assets/Resources/product/" + pid + "/led_bg.png";
        }
        
        /// <summary>
        /// 更新LED信息
        /// </summary>
        public void UpdateGamepadLedInfo()
        {
            // Does nothing without a selected mode.
            if (SelLedMode == null)
                return;

            // Reads the profile again if none has been loaded yet. The lines below dereference it.
            if (gSelGameConfig == null)
            {
                gSelGameConfig = GetInstance().SelGameConfig;
            }

            // These pass through the LoopTime and LightScale setters, so the page values and the
            // profile's Light_scale and Loop_time follow the mode's own values.
            LoopTime = SelLedMode.LoopTime;
            LightScale = SelLedMode.LightScale;
            // Copies the selected mode's settings into the profile. The groups are copied as a new
            // array, so later edits to SelLedMode.LedGroup reach the profile only when they are
            // copied again.
            gSelGameConfig.Config.Basic.NewLedConfig.LedMode = (byte) SelLedMode.Id;
            gSelGameConfig.Config.Basic.NewLedConfig.LedGroups = SelLedMode.LedGroup.ToArray();
            gSelGameConfig.Config.Basic.NewLedConfig.Rgb_num = SelLedMode.RgbNum;
            gSelGameConfig.Config.Basic.NewLedConfig.Loop_end = SelLedMode.LoopEnd;
            gSelGameConfig.Config.Basic.NewLedConfig.Loop_time = SelLedMode.LoopTime;
            gSelGameConfig.Config.Basic.NewLedConfig.Type = SelLedMode.MapType;

            // The motor model is written back before saving, so the profile sent to UpdateConfig
            // carries both the LED and the motor settings.
            gSelGameConfig.Config.Basic.Motor = MotorModel;
            _configManager?.UpdateConfig(gSelGameConfig);
        }

        /// <summary>
        /// Builds the colour list for the selected mode. K2 EVA devices use their own list, other
        /// K2 devices share one, and every other device uses the general list. SelLedMode must be
        /// non-null, and each caller checks that first.
        /// </summary>
        public void UpdateColorList()
        {
            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                {
                    SelLedMode.ColorList = SelLedMode.GetK2EVAColorList();
                }
                else
                {
                    SelLedMode.ColorList = SelLedMode.GetK2ColorList();
                }
            }
            else
            {
                SelLedMode.ColorList = SelLedMode.GetColorList();
            }

            // ColorList holds the same collection object as the mode's ColorList, so changing an
            // entry's Color through SelColor is seen by both.
            ColorList = SelLedMode.ColorList;
        }

        private NewLedTypeDto selLedMode;

        public NewLedTypeDto SelLedMode
        {
            get
            {
                return selLedMode;
            }
            set
            {
                // Reselecting the same mode object returns before any notification or write.
                if (Equals(selLedMode, value))
                    return;
                selLedMode = value;
                OnPropertyChanged(nameof(AdjustColorCommand));
                RaisePropertyChanged("SelLedMode");

                // Stops after notifying when the profile model is not loaded, when the selection
                // is cleared, or when the new mode's Id equals the stored LedMode. Loading the
                // stored mode therefore does not rewrite or save the profile.
                if (NewLedConfigModel == null || SelLedMode == null || (NewLedConfigModel.LedMode == SelLedMode.Id))
                {
                    return;
                }

                // A genuine mode change rebuilds the colours, shows the colour box if there are
                // any colours, writes the mode into the profile and saves it.
                UpdateColorList();
                IsShowColorAdjustBox = false;
                if (ColorList?.Count > 0)
                {
                    IsShowColorAdjustBox = true;
                }

                UpdateGamepadLedInfo();
                IsShowTimeAdjustBox = SelLedMode.IsShowAdjustTimeBox;
                IsShowLightAdjustBox = SelLedMode.IsShowAdjustLightBox;
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }

        private bool _IsOpenColorSetBox = false;
        /// <summary>
        /// Set to true when a colour entry is opened for editing. No code in this class sets it
        /// back to false.
        /// </summary>
        public bool IsOpenColorSetBox
        {
            get { return _IsOpenColorSetBox; }
            set
            {
                if (_IsOpenColorSetBox == value)
                    return;
                _IsOpenColorSetBox = value;
                this.RaisePropertyChanged("IsOpenColorSetBox");
            }
        }
        private DelegateCommand<ColorListModel> _AdjustColorCommand;
        public DelegateCommand<ColorListModel> AdjustColorCommand =>
            _AdjustColorCommand ?? (_AdjustColorCommand = new DelegateCommand<ColorListModel>(ExecuteAdjustColorCommand));

        /// <summary>
        /// The command parameter is the colour entry that was clicked, and it must be non-null.
        /// Without a selected mode, nothing opens.
        /// </summary>
        void ExecuteAdjustColorCommand(ColorListModel mColor)
        {
            //open_adjust_page
            if (SelLedMode != null)
            {
                IsOpenColorSetBox = true;
                // SelColor is cleared while ColorRGB is loaded. Setting ColorRGB updates the
                // channels, which update ColorSliderValue, which would otherwise write the derived
                // colour into SelColor and rebuild the LED groups. So just opening the box leaves
                // the stored entry as it is.
                SelColor = null;
                ColorRGB = mColor.Color;
                SelColor = mColor;
            }
        }        
        private NewLedConfigBean newLedConfigModel;

        public NewLedConfigBean NewLedConfigModel
        {
            get
            {
                return newLedConfigModel;
            }
            set
            {
                if (Equals(newLedConfigModel, value))
                    return;
                newLedConfigModel = value;
                OnPropertyChanged(nameof(NewLedConfigModel));
            }
        }        
        private MotorBean motorModel;
        public MotorBean MotorModel
        {
            get
            {
                return motorModel;
            }
            set
            {
                if (Equals(motorModel, value))
                    return;
                motorModel = value;
                OnPropertyChanged(nameof(MotorModel));
            }
        }        
        private string basicBgPic;
        public string BasicBgPic
        {
            get { return basicBgPic; }
            set
            {
                if (string.Equals(basicBgPic, value, StringComparison.Ordinal))
                    return;
                basicBgPic = value;
                OnPropertyChanged(nameof(BasicBgPic));
            }
        }
        private string _colorValue;
        public string ColorValue
        {
            get { return _colorValue; }
            set
            {
                if (string.Equals(_colorValue, value, StringComparison.Ordinal))
                    return;
                _colorValue = value;
                this.RaisePropertyChanged("ColorValue");
            }
        }        
        private ColorListModel selColor;
        /// <summary>
        /// The colour entry currently being edited. While it is null, hue changes update only the
        /// preview channels and the hex string, not the mode or the profile.
        /// </summary>
        public ColorListModel SelColor
        {
            get
            {
                return selColor;
            }
            set
            {
                if (Equals(selColor, value))
                    return;
                selColor = value;
                OnPropertyChanged(nameof(AdjustColorCommand));
                RaisePropertyChanged("SelColor");
            }
        }
        /// <summary>
        /// The hue slider value, which the channel setters below keep in degrees from Color.GetHue.
        /// </summary>
        private float _ColorSliderValue;
        /// <summary>
        /// True while ColorSliderValue writes the three channels. It stops each channel setter from
        /// turning a partly updated colour back into a hue and re-entering this setter.
        /// </summary>
        private bool _isSyncingChannels;
        public float ColorSliderValue
        {
            get { return _ColorSliderValue; }
            set
            {
                // Uses exact float equality, so any hue change, however small, recomputes the
                // channels.
                if (_ColorSliderValue == value)
                    return;
                // The field is stored before the channels are written. The ColorR, ColorG and
                // ColorB setters do not assign a hue here while the channels are filled from it.
                _ColorSliderValue = value;
                // Converts the hue at full saturation and full brightness. With the standard HSB
                // mapping, a hue of 120 gives (0, 255, 0), and ColorRGB becomes "#00FF00".
                Color color = ConvertUtils.HsbToRgb(_ColorSliderValue, 1.0, 1.0);
                _isSyncingChannels = true;
                ColorR = color.R;
                ColorG = color.G;
                ColorB = color.B;
                ColorRGB = "#" + ColorR.ToString("X2") + ColorG.ToString("X2") + ColorB.ToString("X2");
                _isSyncingChannels = false;
                // With an entry and a mode selected, the new colour is stored in the entry. The
                // mode's LED groups are then rebuilt from the whole colour list using the device
                // family's builder.
                if (SelColor != null && SelLedMode != null)
                {
                    SelColor.Color = ColorRGB;

                    if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                        {
                            SelLedMode.LedGroup = SelLedMode.GetK2EVALedGroupListByCustom(ColorList.ToList());
                        }
                        else
                        {
                            SelLedMode.LedGroup = SelLedMode.GetK2LedGroupListByCustom(ColorList.ToList());
                        }
                    }
                    else
                    {
                        SelLedMode.LedGroup = SelLedMode.GetLedGroupListByCustom(ColorList.ToList());
                    }

                    // The rebuilt groups go into the profile but are not saved here. Saving
                    // happens on the next UpdateConfig call, such as the one from
                    // SliderDragCompletedCommand.
                    gSelGameConfig.Config.Basic.NewLedConfig.LedGroups = SelLedMode.LedGroup.ToArray();
                }


                RaisePropertyChanged("ColorSliderValue");
            }
        }
        private bool _isShowTimeAdjustBox = false;
        public bool IsShowTimeAdjustBox
        {
            get { return _isShowTimeAdjustBox; }
            set
            {
                if (_isShowTimeAdjustBox == value)
                    return;
                _isShowTimeAdjustBox = value;
                this.RaisePropertyChanged("IsShowTimeAdjustBox");
            }
        }
        private bool _isShowLightAdjustBox = false;
        public bool IsShowLightAdjustBox
        {
            get { return _isShowLightAdjustBox; }
            set
            {
                if (_isShowLightAdjustBox == value)
                    return;
                _isShowLightAdjustBox = value;
                this.RaisePropertyChanged("IsShowLightAdjustBox");
            }
        }       
        private int lightScale;
        /// <summary>
        /// Screen brightness for the LED mode. The add and subtract commands step it only between 1
        /// and 100, so the byte casts in its setter keep the value unchanged.
        /// </summary>
        public int LightScale
        {
            get { return lightScale; }
            set
            {
                if (lightScale == value)
                    return;
                lightScale = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                // gSelGameConfig must be set. Brightness goes to the mode, when one is selected,
                // and the profile but is not saved here.
                if (SelLedMode != null)
                    SelLedMode.LightScale = (byte) lightScale;
                gSelGameConfig.Config.Basic.NewLedConfig.Light_scale = (byte) lightScale;
                this.RaisePropertyChanged("LightScale");
            }
        }
        
        private bool _IsShowLEDBox = true;
        public bool IsShowLEDBox
        {
            get { return _IsShowLEDBox; }
            set
            {
                if (_IsShowLEDBox == value)
                    return;
                _IsShowLEDBox = value;
                this.RaisePropertyChanged("IsShowLEDBox");
            }
        }        
        private int loopTime;
        /// <summary>
        /// Loop time for the LED mode, written to the selected mode when there is one and to the
        /// profile's Loop_time. Like brightness, it is not saved by its setter, and the add and
        /// subtract commands keep it between 1 and 100.
        /// </summary>
        public int LoopTime
        {
            get { return loopTime; }
            set
            {
                if (loopTime == value)
                    return;
                loopTime = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                if (SelLedMode != null)
                    SelLedMode.LoopTime = (byte) LoopTime;
                gSelGameConfig.Config.Basic.NewLedConfig.Loop_time = (byte) LoopTime;
                this.RaisePropertyChanged("LoopTime");
            }
        }               
        private bool mainSwitch;
        /// <summary>
        /// Motor on/off. Unlike the other motor fields, a change is written into the profile's
        /// motor model and saved immediately.
        /// </summary>
        public bool MainSwitch
        {
            get { return mainSwitch; }
            set
            {
                if (mainSwitch == value)
                    return;
                mainSwitch = value;
                gSelGameConfig.Config.Basic.Motor.MainSwitch = mainSwitch;
                this.RaisePropertyChanged("MainSwitch");
                _configManager?.UpdateConfig(gSelGameConfig);
            }
        }
        /// <summary>
        /// 马达强度
        /// </summary>
        private int scale;

        /// <summary>
        /// One strength value drives both motors. Any change sets LeftMotor.Scale and
        /// RightMotor.Scale to the same number, with no save until a command calls UpdateConfig.
        /// </summary>
        public int Scale
        {
            get { return scale; }
            set
            {
                if (scale == value)
                    return;
                scale = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                gSelGameConfig.Config.Basic.Motor.RightMotor.Scale = scale;
                gSelGameConfig.Config.Basic.Motor.LeftMotor.Scale = scale;
                this.RaisePropertyChanged("Scale");
            }
        }
        private string _colorRGB;
        /// <summary>
        /// Accepts a hex colour with or without a leading "#". For example, "FF0000" is stored as
        /// "#FF0000" and then parsed into the three channels.
        /// </summary>
        public string ColorRGB
        {
            get { return _colorRGB; }
            set
            {
                // The comparison uses the raw input before the "#" is added. Passing "FF0000" when
                // "#FF0000" is stored is therefore treated as a change and parsed again.
                if (string.Equals(_colorRGB, value, StringComparison.Ordinal))
                    return;

                _colorRGB = value;
                if (!_colorRGB.StartsWith("#"))
                {
                    _colorRGB = "#" + _colorRGB;
                }

                // Outside a slider sync, each of the three assignments below can push a new hue
                // into ColorSliderValue. That rewrites the channels and this property, so the
                // values left are those from the last hue pushed.
                Color color = ConvertUtils.StringToColor(_colorRGB);
                ColorR = color.R;
                ColorG = color.G;
                ColorB = color.B;
                this.RaisePropertyChanged("ColorRGB");
            }
        }
        private Byte _ColorR;
        /// <summary>
        /// Red channel. Green and blue below follow the same steps.
        /// </summary>
        public Byte ColorR
        {
            get { return _ColorR; }
            set
            {
                if (_ColorR == value)
                    return;
                _ColorR = value;
                if (ColorR > 255)
                {
                    ColorR = 255;
                }

                // For example, from (0, 255, 0) at hue 120, lowering G to 100 keeps hue 120, so
                // nothing is rewritten and (0, 100, 0) stays. Raising R to 255 instead gives hue
                // 60, and the slider setter rewrites the colour to (255, 255, 0).
                Color cc = ConvertUtils.RGBBytesToColor(new byte[]
                {
                    ColorR, ColorG, ColorB
                });
                // A channel change made on its own becomes a hue in degrees and is pushed into
                // ColorSliderValue. When that hue differs, that setter rewrites all three
                // channels, including the one just set.
                if (!_isSyncingChannels) ColorSliderValue = cc.GetHue();
                this.RaisePropertyChanged("ColorR");
            }
        }
        private Byte _ColorG;
        public Byte ColorG
        {
            get { return _ColorG; }
            set
            {
                if (_ColorG == value)
                    return;
                _ColorG = value;
                if (ColorG > 255)
                {
                    ColorG = 255;
                }

                Color cc = ConvertUtils.RGBBytesToColor(new byte[]
                {
                    ColorR, ColorG, ColorB
                });
                // Same hue round trip as for red, skipped while the slider is filling the
                // channels.
                if (!_isSyncingChannels) ColorSliderValue = cc.GetHue();
                this.RaisePropertyChanged("ColorG");
            }
        }

        private Byte _ColorB;
        public Byte ColorB
        {
            get { return _ColorB; }
            set
            {
                if (_ColorB == value)
                    return;
                _ColorB = value;
                if (ColorB > 255)
                {
                    ColorB = 255;
                }

                Color cc = ConvertUtils.RGBBytesToColor(new byte[]
                {
                    ColorR, ColorG, ColorB
                });
                // Same hue round trip as for red, skipped while the slider is filling the
                // channels.
                if (!_isSyncingChannels) ColorSliderValue = cc.GetHue();
                this.RaisePropertyChanged("ColorB");
            }
        }
        private ObservableCollection<ColorListModel> _colorList;
        /// <summary>
        /// Colour entries of the selected mode, one per editable colour. The colour box is visible
        /// only when this list has entries.
        /// </summary>
        public ObservableCollection<ColorListModel> ColorList
        {
            get { return _colorList; }
            set
            {
                if (Equals(_colorList, value))
                    return;
                _colorList = value;
                this.RaisePropertyChanged("ColorList");
            }
        }        
        private bool _isShowColorAdjustBox = false;
        public bool IsShowColorAdjustBox
        {
            get { return _isShowColorAdjustBox; }
            set
            {
                if (_isShowColorAdjustBox == value)
                    return;
                _isShowColorAdjustBox = value;
                this.RaisePropertyChanged("IsShowColorAdjustBox");
            }
        }       
        private List<NewLedTypeDto> _newLedTypeList;

        /// <summary>
        /// The LED modes available for the device, set once by the constructor. SelLedMode is one
        /// of these entries, so writes to SelLedMode change the list's objects.
        /// </summary>
        public List<NewLedTypeDto> NewLedTypeList
        {
            get { return _newLedTypeList; }
            set
            {
                if (Equals(_newLedTypeList, value))
                    return;
                _newLedTypeList = value;
                OnPropertyChanged(nameof(NewLedTypeList));
            }
        }
        //SubCommand
        private DelegateCommand<string> _SubCommand;
        public DelegateCommand<string> SubCommand =>
            _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));
        /// <summary>
        /// Steps a value down by one and then saves. "2" is brightness, "3" is loop time and "4" is
        /// motor strength. Each stops at 1, so a value of 1 stays 1. Any other parameter changes
        /// nothing but still saves the profile.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            if (param == "2")
            {
                if (LightScale > 1)
                {
                    LightScale--;
                }
            }
            else if (param == "3")
            {
                if (LoopTime > 1)
                {
                    LoopTime--;
                }
            }
            else if (param == "4")
            {
                if (Scale > 1)
                {
                    Scale--;
                }
            }
            _configManager?.UpdateConfig(gSelGameConfig);
        }
        //AddCommand
        private DelegateCommand<string> _AddCommand;
        public DelegateCommand<string> AddCommand =>
            _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Steps a value up by one and then saves, using the same parameter codes as the subtract
        /// command. Each value stops at 100, so 100 stays 100.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            if (param == "2")
            {
                if (LightScale < 100)
                {
                    LightScale++;
                }
            }
            else if (param == "3")
            {
                if (LoopTime < 100)
                {
                    LoopTime++;
                }
            }
            else if (param == "4")
            {
                if (Scale < 100)
                {
                    Scale++;
                }
            }
            _configManager?.UpdateConfig(gSelGameConfig);
        }        
        //SliderDragCompletedCommand
        private DelegateCommand<string> _SliderDragCompletedCommand;
        public DelegateCommand<string> SliderDragCompletedCommand =>
            _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Saves the profile when a slider drag ends. This is where edits made through the
        /// non-saving setters, such as brightness, loop time, strength and hue, reach storage.
        /// </summary>
        void ExecuteSliderDragCompletedCommand(string param)
        {
            _configManager?.UpdateConfig(gSelGameConfig);
        }        
        //TestCommand
        private DelegateCommand<string> _TestCommand;
        public DelegateCommand<string> TestCommand =>
            _TestCommand ?? (_TestCommand = new DelegateCommand<string>(ExecuteTestCommand));

        /// <summary>
        /// Runs a motor test with fixed arguments. It ignores the parameter and does not touch the
        /// profile.
        /// </summary>
        void ExecuteTestCommand(string param)
        {
            GamePadConfigService.TestMotor(0xff, 0xff);
        }
        private string _selectedColor;
        public string SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (string.Equals(_selectedColor, value, StringComparison.Ordinal))
                    return;
                _selectedColor = value;
                this.RaisePropertyChanged("SelectedColor");
            }
        }

        /// <summary>
        /// Mirrors RightMotor.Max. The matching button length is kept 12 smaller by the callers.
        /// </summary>
        private int rCenterLength;
        public int RCenterLength
        {
            get { return rCenterLength; }
            set
            {
                if (rCenterLength == value)
                    return;
                rCenterLength = value;
                OnPropertyChanged(nameof(DragDeltaRAfterButtonCommand));
                this.RaisePropertyChanged("RCenterLength");
            }
        }

        /// <summary>
        /// Mirrors RightMotor.Min, which the range drag keeps between 0 and RightMotor.Max.
        /// </summary>
        private int rFrontLength;
        public int RFrontLength
        {
            get { return rFrontLength; }
            set
            {
                if (rFrontLength == value)
                    return;
                rFrontLength = value;
                OnPropertyChanged(nameof(DragDeltaRBeforeButtonCommand));
                this.RaisePropertyChanged("RFrontLength");
            }
        }

        private int rFrontButtonLength;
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

        private int lCenterLength;
        /// <summary>
        /// Mirrors LeftMotor.Max, which the range drag keeps between LeftMotor.Min and 255.
        /// </summary>
        public int LCenterLength
        {
            get { return lCenterLength; }
            set
            {
                if (lCenterLength == value)
                    return;
                lCenterLength = value;
                OnPropertyChanged(nameof(DragDeltaAfterButtonCommand));
                this.RaisePropertyChanged("LCenterLength");
            }
        }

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

        private int lFrontLength;
        /// <summary>
        /// Mirrors LeftMotor.Min, which the range drag keeps between 0 and LeftMotor.Max.
        /// </summary>
        public int LFrontLength
        {
            get { return lFrontLength; }
            set
            {
                if (lFrontLength == value)
                    return;
                lFrontLength = value;
                OnPropertyChanged(nameof(DragDeltaBeforeButtonCommand));
                this.RaisePropertyChanged("LFrontLength");
            }
        }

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
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaBeforeButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaBeforeButtonCommand =>
            _DragDeltaBeforeButtonCommand ?? (_DragDeltaBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaBeforeButtonCommand));

        /// <summary>
        /// Moves the left motor's lower limit by the horizontal drag distance. The limit is clamped
        /// to [0, LeftMotor.Max], so it can never pass the upper limit.
        /// </summary>
        void ExecuteDragDeltaBeforeButtonCommand(DragDeltaEventArgs e)
        {
            var change = LFrontLength + e.HorizontalChange;
            var max = gSelGameConfig.Config.Basic.Motor.LeftMotor.Max;
            // Clamping happens on the double value and the int cast then truncates. For example,
            // with LFrontLength at 50, Max at 70 and a drag of +30, 80 clamps to 70 and the button
            // length becomes 58. A drag of +12.7 gives 62.
            gSelGameConfig.Config.Basic.Motor.LeftMotor.Min = (int)Math.Clamp(
                change,
                0,
                max);
            // The page length is read back from the profile so that the view and the stored limit
            // stay equal. The drag itself does not save.
            LFrontLength = gSelGameConfig.Config.Basic.Motor.LeftMotor.Min;
            LFrontButtonLength = LFrontLength - 12;
        }
        //DragDeltaRBeforeButtonCommand
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRBeforeButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRBeforeButtonCommand =>
            _DragDeltaRBeforeButtonCommand ?? (_DragDeltaRBeforeButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRBeforeButtonCommand));

        /// <summary>
        /// Same as the left lower limit, but for the right motor, clamped to [0, RightMotor.Max].
        /// </summary>
        void ExecuteDragDeltaRBeforeButtonCommand(DragDeltaEventArgs e)
        {
            var change = RFrontLength + e.HorizontalChange;
            var max = gSelGameConfig.Config.Basic.Motor.RightMotor.Max;
            gSelGameConfig.Config.Basic.Motor.RightMotor.Min = (int)Math.Clamp(
                change,
                0,
                max);
            RFrontLength = gSelGameConfig.Config.Basic.Motor.RightMotor.Min;
            RFrontButtonLength = RFrontLength - 12;
        }
        //DragDeltaAfterButtonCommand
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaAfterButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaAfterButtonCommand =>
            _DragDeltaAfterButtonCommand ?? (_DragDeltaAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaAfterButtonCommand));
        
        /// <summary>
        /// Moves the left motor's upper limit, clamped to [LeftMotor.Min, 255], so the pair keeps
        /// Min &lt;= Max. For example, with Min at 40 and a drag that would reach 30, the upper
        /// limit stops at 40.
        /// </summary>
        void ExecuteDragDeltaAfterButtonCommand(DragDeltaEventArgs e)
        {
            var change = LCenterLength + e.HorizontalChange;
            var min = gSelGameConfig.Config.Basic.Motor.LeftMotor.Min;
            gSelGameConfig.Config.Basic.Motor.LeftMotor.Max = (int)Math.Clamp(
                change,
                min,
                255);
            LCenterLength = gSelGameConfig.Config.Basic.Motor.LeftMotor.Max;
            LCenterButtonLength = LCenterLength - 12;
        }
        //DragDeltaRAfterButtonCommand
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRAfterButtonCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRAfterButtonCommand =>
            _DragDeltaRAfterButtonCommand ?? (_DragDeltaRAfterButtonCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRAfterButtonCommand));

        /// <summary>
        /// Same as the left upper limit, but for the right motor, clamped to [RightMotor.Min, 255].
        /// </summary>
        void ExecuteDragDeltaRAfterButtonCommand(DragDeltaEventArgs e)
        {
            var change = RCenterLength + e.HorizontalChange;
            var min = gSelGameConfig.Config.Basic.Motor.RightMotor.Min;
            gSelGameConfig.Config.Basic.Motor.RightMotor.Max = (int)Math.Clamp(
                change,
                min,
                255);
            RCenterLength = gSelGameConfig.Config.Basic.Motor.RightMotor.Max;
            RCenterButtonLength = RCenterLength - 12;
        }
        //DragCompletedBeforeButtonCommand
        private DelegateCommand _DragCompletedBeforeButtonCommand;
        public DelegateCommand DragCompletedBeforeButtonCommand =>
            _DragCompletedBeforeButtonCommand ?? (_DragCompletedBeforeButtonCommand = new DelegateCommand(ExecuteDragCompletedBeforeButtonCommand));

        /// <summary>
        /// The body is empty, so ending a range drag saves nothing. The new limits are stored at
        /// the next UpdateConfig call made elsewhere.
        /// </summary>
        void ExecuteDragCompletedBeforeButtonCommand()
        {
        }
    }
}
