/*
 * Shows and edits the LED effect and vibration-motor settings of the selected gamepad's current
 * game configuration. The constructor builds the list of effect types for the device family.
 * UpdatePageData reloads the page from BaseSwitchModel's SelGameConfig. Property setters write
 * each change straight into that configuration's Basic section, and the Sub, Add and slider-drag
 * commands and a change of effect pass it to the config manager's UpdateConfig. The hue slider and
 * the three RGB channel setters feed one another; the _isSyncingChannels flag and a temporarily
 * null SelColor keep that loop from writing back. Each constructor call replaces the static
 * instance that getInstance returns.
 */
#region using
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorsaRa.Common;
using TorsaRa.Common.DataManager;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Mvvm;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Utils;
using System.Drawing.Drawing2D;
using static TorsaRa.Common.DataManager.UniqueData;
using System.Security.Cryptography;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using static TorsaRa.Common.Model.UI.NewLedTypeDto;
using TorsaRa.Common.Model.UI;
using NewLedTypeDto = TorsaRa.Common.Model.UI.NewLedTypeDto;
#endregion
namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class NewBasicViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Holds the most recently constructed view model, because the constructor overwrites it.
        /// getInstance therefore returns whichever instance was created last, not necessarily the
        /// one it created itself.
        /// </summary>
        private static NewBasicViewModel instance = null;

        /// <summary>
        /// The game configuration that the setters write into. LightScale, LoopTime, MainSwitch,
        /// Scale and the hue slider dereference it without a null check, so it has to be set before
        /// they run.
        /// </summary>
        GameConfig gSelGameConfig = null;

        #region
        /// <summary>
        /// Picks the default effect list by device family. Both K2 variants get 4 entries whatever
        /// the device reports, while the other branches take LedNum from the selected device.
        /// </summary>
        public NewBasicViewModel()
        {
            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                // K2 EVA is tested inside the K2 branch, so an EVA device is handled as a special
                // case of the K2 series.
                if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                {
                    NewLedTypeList = NewLedTypeDto.GetDefaultConfigK2EVA(4);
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
               
            instance = this;
            // Captures the configuration selected at construction time; UpdatePageData fetches it
            // again before each refresh.
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;

        }
        #endregion
        #region
        /// <summary>
        /// Creates the instance on first use; after that it returns whatever the most recent
        /// constructor call stored.
        /// </summary>
        public static NewBasicViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new NewBasicViewModel();
            }
            return instance;
        }

        /// <summary>
        /// Order matters here: NewLedConfigModel is assigned before SelLedMode. The setter then
        /// compares against the current LedMode, so matching the stored effect by Id does not write
        /// anything back or save.
        /// </summary>
        public void UpdatePageData(NewLedConfigBean newLedConfig)
        {
            UpdateThemeColor();
            // 确保使用最新的配置数据，而不是旧的newLedConfig参数
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig ;
            if (gSelGameConfig == null)
            {
                // With no selected configuration, the page keeps its previous values apart from
                // the theme and background.
                return;
            }   
            // 从当前配置重新初始化，确保数据同步
            NewLedConfigModel = gSelGameConfig.Config.Basic.NewLedConfig;
            MotorModel = gSelGameConfig.Config.Basic.Motor;
            IsShowLEDBox = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);

            // An empty effect list skips selection and the colour boxes, leaving SelLedMode as it
            // was.
            if (NewLedTypeList.Count != 0)
            {
                var ledmode = NewLedConfigModel.LedMode;
                SelLedMode = NewLedTypeList.FirstOrDefault(t => t.Id == ledmode);
                if (SelLedMode == null)
                {
                    // 如果找不到对应的配置，使用第一个作为默认值
                    SelLedMode = NewLedTypeList.FirstOrDefault();
                }
                if (SelLedMode != null)
                {
                    // Loads the stored LED groups into the effect before UpdateColorList runs, so
                    // the colour list is built with the saved groups in place.
                    SelLedMode.LedGroup = NewLedConfigModel.LedGroups.ToList();
                    UpdateColorList();
                    IsShowTimeAdjustBox = SelLedMode.IsShowAdjustTimeBox;
                    IsShowLightAdjustBox = SelLedMode.IsShowAdjustLightBox;
                }
                // The colour box is shown only when the list has entries; a null list compares as
                // false through the null-conditional and hides it.
                IsShowColorAdjustBox = false;
                if (ColorList?.Count > 0) {
                    IsShowColorAdjustBox = true;
                }
            }

            // These setters return early when the value is unchanged. Otherwise they write the
            // value back into gSelGameConfig, which holds it already, because NewLedConfigModel is
            // the same object.
            LightScale = NewLedConfigModel.Light_scale;
            LoopTime = NewLedConfigModel.Loop_time;
            MainSwitch = MotorModel.MainSwitch;
            // Scale is read from the right motor only. When this changes the field, the setter
            // copies the value to both motors.
            Scale = MotorModel.RightMotor.Scale;
        }
        public void UpdateThemeColor()
        {
           
            ThemeModel = ThemeUtils.GetThemeInfo();
            // If no device is selected, resName is null and the path gets an empty folder segment,
            // as in "/Assets/Resources/product//led_bg.png".
            var resName = UniqueData.SelFDGDeviceInfo?.ResName;
            BasicBgPic = $"/Assets/Resources/product/{resName}/led_bg.png";
        }
        /// <summary>
        /// Copies the selected effect into the stored LED configuration, points the motor settings
        /// at MotorModel, and saves. The LoopTime and LightScale assignments go through their
        /// setters, which also write into gSelGameConfig.
        /// </summary>
        public void UpdateGamepadLedInfo()
        {
            if (SelLedMode == null) return;
            if (gSelGameConfig == null)
            {
                gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;
            }
            LoopTime = SelLedMode.LoopTime;
            LightScale = SelLedMode.LightScale;

            // update gameconfig
            gSelGameConfig.Config.Basic.NewLedConfig.LedMode = (byte)SelLedMode.Id;
            gSelGameConfig.Config.Basic.NewLedConfig.LedGroups = SelLedMode.LedGroup.ToArray();
            gSelGameConfig.Config.Basic.NewLedConfig.Rgb_num = SelLedMode.RgbNum;
            gSelGameConfig.Config.Basic.NewLedConfig.Loop_end = SelLedMode.LoopEnd;
            gSelGameConfig.Config.Basic.NewLedConfig.Loop_time = SelLedMode.LoopTime;
            gSelGameConfig.Config.Basic.NewLedConfig.Type = SelLedMode.MapType;
            gSelGameConfig.Config.Basic.Motor = MotorModel;
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }
        /// <summary>
        /// Builds the selected effect's colour list with the builder for the device family and
        /// exposes that same collection as ColorList. SelLedMode must be non-null; every caller
        /// shown checks it first.
        /// </summary>
        public void UpdateColorList() {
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
            
            // ColorList and SelLedMode.ColorList are one collection. Editing an entry through
            // SelColor therefore changes the list that the slider later passes to the LED-group
            // builders.
            ColorList = SelLedMode.ColorList;
        }
        #endregion

        #region Properties
        private NewLedTypeDto selLedMode;
        /// <summary>
        /// Selecting an effect whose Id differs from the stored LedMode rebuilds the colours,
        /// updates the visible boxes and saves. Reselecting the stored mode only updates the
        /// property.
        /// </summary>
        public NewLedTypeDto SelLedMode
        {
            get => selLedMode;
            set
            {
                if (Equals(selLedMode, value)) return;
                selLedMode = value;
                // Raises a change for the command property so that bindings read it again.
                OnPropertyChanged(nameof(AdjustColorCommand));
                RaisePropertyChanged(nameof(SelLedMode));
                if (NewLedConfigModel != null && SelLedMode != null && NewLedConfigModel.LedMode != SelLedMode.Id)
                {
                    UpdateColorList();
                    IsShowColorAdjustBox = false;
                    if (ColorList?.Count > 0) {
                        IsShowColorAdjustBox = true;
                    }
                    // Runs after UpdateColorList, so the LED groups it stores are the ones the new
                    // effect holds at that moment.
                    UpdateGamepadLedInfo();
                    IsShowTimeAdjustBox = SelLedMode.IsShowAdjustTimeBox;
                    IsShowLightAdjustBox = SelLedMode.IsShowAdjustLightBox;
                    BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
                }
                
            }
        }
  

        private bool _IsOpenColorSetBox;
        public bool IsOpenColorSetBox
        {
            get => _IsOpenColorSetBox;
            set
            {
                if (_IsOpenColorSetBox == value) return;
                _IsOpenColorSetBox = value;
                RaisePropertyChanged(nameof(IsOpenColorSetBox));
            }
        }

        DelegateCommand<ColorListModel> _AdjustColorCommand;
        /// <summary>
        /// 调色
        /// </summary>
        public DelegateCommand<ColorListModel> AdjustColorCommand =>
            _AdjustColorCommand ?? (_AdjustColorCommand = new DelegateCommand<ColorListModel>(ExecuteAdjustColorCommand));

        /// <summary>
        /// Opens the colour editor on the clicked entry and loads its colour into the RGB channels
        /// and hue slider.
        /// </summary>
        void ExecuteAdjustColorCommand(ColorListModel mColor)
        {
            if (SelLedMode!=null)
            {
                IsOpenColorSetBox = true;
                // SelColor is cleared while ColorRGB is loaded, so the hues the channel setters
                // pass to ColorSliderValue do not overwrite the stored entry and LED groups.
                SelColor = null;
                ColorRGB = mColor.Color;
                // SelColor is set only after loading, so from now on slider moves write into this
                // entry.
                SelColor = mColor;
            }
        }

        private NewLedConfigBean newLedConfigModel;
        /// <summary>
        /// After UpdatePageData this refers to the LED section of gSelGameConfig, not to a copy
        /// made here.
        /// </summary>
        public NewLedConfigBean NewLedConfigModel
        {
            get => newLedConfigModel;
            set
            {
                if (Equals(newLedConfigModel, value)) return;
                newLedConfigModel = value;

                OnPropertyChanged(nameof(NewLedConfigModel));
            }
        }

        private MotorBean motorModel;
        public MotorBean MotorModel
        {
            get => motorModel;
            set
            {
                if (Equals(motorModel, value)) return;
                motorModel = value;

                OnPropertyChanged(nameof(MotorModel));
            }
        }

        private string basicBgPic;
        public string BasicBgPic
        {
            get => basicBgPic;
            set
            {
                if (string.Equals(basicBgPic, value, StringComparison.Ordinal)) return;
                basicBgPic = value;

                OnPropertyChanged(nameof(BasicBgPic));
            }
        }

        private string _colorValue;
        public string ColorValue
        {
            get => _colorValue;
            set
            {
                if (string.Equals(_colorValue, value, StringComparison.Ordinal)) return;
                _colorValue = value;
                RaisePropertyChanged(nameof(ColorValue));
            }
        }

        private ColorListModel selColor;
        public ColorListModel SelColor
        {
            get => selColor;
            set
            {
                if (Equals(selColor, value)) return;
                selColor = value;
                OnPropertyChanged(nameof(AdjustColorCommand));
                RaisePropertyChanged(nameof(SelColor));
            }
        }

        private float _ColorSliderValue;
        private bool _isSyncingChannels;
        /// <summary>
        /// Hue of the colour being edited, taken from GetHue on the RGB channels. Setting it
        /// recolours the editor at full saturation and brightness and, when an entry is selected,
        /// rebuilds the LED groups. It only writes them into gSelGameConfig; nothing is saved until
        /// a command calls UpdateConfig.
        /// </summary>
        public float ColorSliderValue
        {
            get => _ColorSliderValue;
            set
            {
                if (_ColorSliderValue == value) return;

                _ColorSliderValue = value;
                // The RGB and hex setters below do not call back into this setter while the
                // channels are filled from the hue.
                var a = ConvertUtils.HsbToRgb(_ColorSliderValue, 1, 1);

                _isSyncingChannels = true;
                ColorR = a.R;
                ColorG = a.G;
                ColorB = a.B;
                // Builds a two-digit hex code per channel; R=255, G=128, B=0 gives "#FF8000". The
                // ColorRGB setter then finds the channels equal and leaves them unchanged.
                ColorRGB = "#" + ColorR.ToString("X2") + ColorG.ToString("X2") + ColorB.ToString("X2");
                _isSyncingChannels = false;
                // Both must be set: SelColor says which entry to recolour, and SelLedMode supplies
                // the group builder.
                if (SelColor!=null && SelLedMode!=null)
                {
                    SelColor.Color = ColorRGB;
                    if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                    {
                        if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                        {
                            // The groups are rebuilt from the whole colour list, which already
                            // holds the new colour in the selected entry.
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
                    
                    // Only the LED groups are stored here; mode, loop and brightness fields are
                    // left as they are.
                    gSelGameConfig.Config.Basic.NewLedConfig.LedGroups = SelLedMode.LedGroup.ToArray();
                }
                RaisePropertyChanged(nameof(ColorSliderValue));
            }
        }

        private bool _isShowTimeAdjustBox;
        public bool IsShowTimeAdjustBox
        {
            get => _isShowTimeAdjustBox;
            set
            {
                if (_isShowTimeAdjustBox == value) return;
                _isShowTimeAdjustBox = value;
                RaisePropertyChanged(nameof(IsShowTimeAdjustBox));

            }
        }
        private bool _isShowLightAdjustBox;
        public bool IsShowLightAdjustBox
        {
            get => _isShowLightAdjustBox;
            set
            {
                if (_isShowLightAdjustBox == value) return;
                _isShowLightAdjustBox = value;
                RaisePropertyChanged(nameof(IsShowLightAdjustBox));
            }
        }
        /// <summary>
        /// Effect brightness. Sub and Add keep it between 1 and 100. It is stored as a byte, and
        /// copied to SelLedMode when an effect is selected.
        /// </summary>
        private int lightScale;
        public int LightScale
        {
            get => lightScale;
            set
            {
                if (lightScale == value) return;
                lightScale = value;
                // Re-notifies the Sub and Add commands so that bindings read them again after the
                // value changes.
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                if (SelLedMode != null)
                    SelLedMode.LightScale = (byte)lightScale;
                // The byte cast keeps only the low 8 bits, so 300 would be stored as 44; Sub and
                // Add stay within 1 to 100. The value is written into gSelGameConfig but saved
                // only by a later UpdateConfig call.
                gSelGameConfig.Config.Basic.NewLedConfig.Light_scale = (byte)lightScale;
                RaisePropertyChanged(nameof(LightScale));
            }
        }

        /// <summary>
        /// Effect cycle time, stored as a byte. Sub and Add keep it between 1 and 100. It is
        /// copied to SelLedMode when an effect is selected.
        /// </summary>
        private int loopTime;
        public int LoopTime
        {
            get => loopTime;
            set
            {
                if (loopTime == value) return;
                loopTime = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                if (SelLedMode != null)
                    SelLedMode.LoopTime = (byte)LoopTime;
                // Same storage as LightScale: a byte cast, written into gSelGameConfig, saved only
                // later.
                gSelGameConfig.Config.Basic.NewLedConfig.Loop_time = (byte)LoopTime;
                RaisePropertyChanged(nameof(LoopTime));
            }
        }

        private bool mainSwitch;
        /// <summary>
        /// Motor on/off switch. It is written into gSelGameConfig but saved only when a later
        /// command calls UpdateConfig.
        /// </summary>
        public bool MainSwitch
        {
            get => mainSwitch;
            set
            {
                if (mainSwitch == value) return;
                mainSwitch = value;
                gSelGameConfig.Config.Basic.Motor.MainSwitch = mainSwitch;
                RaisePropertyChanged(nameof(MainSwitch));
            }
        }

        private int scale;
        /// <summary>
        /// Vibration strength, kept between 1 and 100 by Sub and Add. It is applied to both motors
        /// equally.
        /// </summary>
        public int Scale
        {
            get => scale;
            set
            {
                if (scale == value) return;
                scale = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                gSelGameConfig.Config.Basic.Motor.RightMotor.Scale = scale;
                gSelGameConfig.Config.Basic.Motor.LeftMotor.Scale = scale;
                RaisePropertyChanged(nameof(Scale));
            }
        }
        
        private string _colorRGB;
        /// <summary>
        /// Hex colour for the editor. A missing '#' is added, so "FF8000" becomes "#FF8000", and
        /// the value is split into the three channel properties.
        /// </summary>
        public string ColorRGB
        {
            get => _colorRGB;
            set
            {
                if (string.Equals(_colorRGB, value, StringComparison.Ordinal)) return;
                _colorRGB = value;

                if (!_colorRGB.StartsWith("#"))
                {
                    _colorRGB = "#" + _colorRGB;
                }

                var a = ConvertUtils.StringToColor(_colorRGB);

                // Outside a slider update, each channel assignment passes a new hue to
                // ColorSliderValue, which refills the channels from that hue.
                ColorR = a.R;
                ColorG = a.G;
                ColorB = a.B;
                RaisePropertyChanged(nameof(ColorRGB));
            }
        }

        private byte _ColorR;
        /// <summary>
        /// A red channel change made on its own moves the hue slider, which then recolours the
        /// selected entry.
        /// </summary>
        public byte ColorR
        {
            get => _ColorR;
            set
            {
                if (_ColorR == value) return;
                _ColorR = value;

                if (ColorR > 255)
                {
                    ColorR = 255;
                }
                // A channel change made on its own recomputes the hue from all three channels.
                // Changes made while the hue slider fills the channels leave the hue alone.
                var a = ConvertUtils.RGBBytesToColor(new byte[] { ColorR, ColorG, ColorB });
                if (!_isSyncingChannels) ColorSliderValue = a.GetHue();
                RaisePropertyChanged(nameof(ColorR));
            }
        }
        private byte _ColorG;
        public byte ColorG
        {
            get => _ColorG;
            set
            {
                if (_ColorG == value) return;
                _ColorG = value;
                if (ColorG > 255)
                {
                    ColorG = 255;
                }
                // Same hue recomputation as ColorR, using the new green value with the current red
                // and blue.
                var a = ConvertUtils.RGBBytesToColor(new byte[] { ColorR, ColorG, ColorB });
                if (!_isSyncingChannels) ColorSliderValue = a.GetHue();
                RaisePropertyChanged(nameof(ColorG));
            }
        }
        private byte _ColorB;
        public byte ColorB
        {
            get => _ColorB;
            set
            {
                if (_ColorB == value) return;
                _ColorB = value;

                if (ColorB > 255)
                {
                    ColorB = 255;
                }
                // Same hue recomputation as ColorR, using the new blue value with the current red
                // and green.
                var a = ConvertUtils.RGBBytesToColor(new byte[] { ColorR, ColorG, ColorB });
                if (!_isSyncingChannels) ColorSliderValue = a.GetHue();
                RaisePropertyChanged(nameof(ColorB));
            }
        }

        private ObservableCollection<ColorListModel> _colorList;
        public ObservableCollection<ColorListModel> ColorList
        {
            get => _colorList;
            set
            {
                if (Equals(_colorList, value)) return;
                _colorList = value;
                RaisePropertyChanged(nameof(ColorList));
            }
        }

        private bool _isShowColorAdjustBox;
        /// <summary>
        /// True only when the selected effect has at least one colour entry.
        /// </summary>
        public bool IsShowColorAdjustBox
        {
            get => _isShowColorAdjustBox;
            set
            {
                if (_isShowColorAdjustBox == value) return;
                _isShowColorAdjustBox = value;
                RaisePropertyChanged(nameof(IsShowColorAdjustBox));
            }
        }

        private List<NewLedTypeDto> _newLedTypeList;
        /// <summary>
        /// Fixed by the constructor for the device family; UpdatePageData chooses SelLedMode from
        /// it.
        /// </summary>
        public List<NewLedTypeDto> NewLedTypeList
        {
            get => _newLedTypeList;
            set
            {
                if (Equals(_newLedTypeList, value)) return;
                _newLedTypeList = value;
                OnPropertyChanged(nameof(NewLedTypeList));
            }
        }
        /// <summary>
        /// Starts visible and is set by UpdatePageData from whether the device supports LED
        /// functions.
        /// </summary>
        private bool _IsShowLEDBox = true;
        public bool IsShowLEDBox
        {
            get => _IsShowLEDBox;
            set
            {
                if (_IsShowLEDBox == value) return;
                _IsShowLEDBox = value;
                RaisePropertyChanged(nameof(IsShowLEDBox));
            }
        }


        DelegateCommand<string> _SubCommand;
        public DelegateCommand<string> SubCommand =>
           _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// The parameter picks the value: "2" brightness, "3" loop time, "4" motor scale. Each
        /// stops at 1, so 50 becomes 49 while 1 stays 1. Any other parameter changes nothing but
        /// still saves.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            if (param == "2")
            {
                if (LightScale > 1)//特效1-100
                {
                    LightScale--;
                }
            }
            else if (param == "3")
            {
                if (LoopTime > 1)//特效1-100
                {
                    LoopTime--;
                }
            }
            else if (param == "4")
            {
                if (Scale > 1)//特效1-100
                {
                    Scale--;
                }
            }
            // Saves after every step, since the setters only write into gSelGameConfig.
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
           
        }

        DelegateCommand<string> _AddCommand;
        public DelegateCommand<string> AddCommand =>
           _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Mirror of Sub with an upper bound of 100: 99 becomes 100, and 100 stays 100.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            if (param == "2")
            {
                if (LightScale < 100)//特效1-100
                {
                    LightScale++;
                }
            }
            else if (param == "3")
            {
                if (LoopTime < 100)//特效1-100
                {
                    LoopTime++;
                }
            }
            else if (param == "4")
            {
                if (Scale < 100)//特效1-100
                {
                    Scale++;
                }
            }
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }

        DelegateCommand<string> _SliderDragCompletedCommand;
        public DelegateCommand<string> SliderDragCompletedCommand =>
           _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Saves once when a slider drag ends, because the setters that fire during the drag only
        /// write into gSelGameConfig.
        /// </summary>
        void ExecuteSliderDragCompletedCommand(string param)
        {
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }

    DelegateCommand<string> _TestCommand;
    public DelegateCommand<string> TestCommand =>
       _TestCommand ?? (_TestCommand = new DelegateCommand<string>(ExecuteTestCommand));

    /// <summary>
    /// Runs the motor test with fixed arguments, ignoring param and the current Scale.
    /// </summary>
    void ExecuteTestCommand(string param)
    {
        GamePadConfigService.TestMotor(255, 255);
    }

    private string _selectedColor;
    public string SelectedColor
    {
        get => _selectedColor;
        set
        {
            if (string.Equals(_selectedColor, value, StringComparison.Ordinal)) return;
            _selectedColor = value;
            RaisePropertyChanged(nameof(SelectedColor));
        }
    }
        #endregion
    }
}
