/*
 * Backs the basic settings page of a gamepad profile: LED mode and colors, brightness, cycle time
 * and motor strength. UpdatePageData copies the selected GameConfig into bindable properties. The
 * setters of LightScale, LoopTime, MainSwitch, Scale and SelMotor write back into that same
 * config, so gSelGameConfig must be set before they run. Colors go round a loop: ColorRGB parses
 * into the R, G and B channels, a channel change sets the hue in ColorSliderValue, and that setter
 * rebuilds the channels and hex and stores them in the selected entry. Changes reach storage
 * through _configManager.UpdateConfig, called from the commands, UpdateGamepadLedInfo and
 * SelMotor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Constant.GamePadConfig;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;

namespace TorsaRa.ViewModels.GamePad.Config;

public class CommonBasicViewModel : BaseGamePadModel
{
    /// <summary>
    /// Holds the most recently constructed view model, because the constructor overwrites it;
    /// getInstance hands out that one.
    /// </summary>
    private  static     CommonBasicViewModel instance;

    public CommonBasicViewModel()
    {
        // Registering here means an instance built by a container, not only one made by
        // getInstance, is what getInstance returns afterwards.
        instance = this;
        InitData();
    }

    /// <summary>
    /// Caches the current selection, which can be null if none is chosen yet; UpdatePageData
    /// refreshes it later.
    /// </summary>
    public void InitData()
    {
        NewLedTypeList  = CommonLedTypeDto.GetDefaultConfig();
        gSelGameConfig  = BaseGamePadModel.GetInstance().SelGameConfig;
        BasicMotorList  = BasicMotor.TypeList;
        ThemeModel      = ThemeUtils.GetThemeInfo();
    }

    /// <summary>
    /// Creates an instance only when none has been constructed yet.
    /// </summary>
    public static CommonBasicViewModel getInstance()
    {
        if (instance == null)
        {
            instance = new CommonBasicViewModel();
        }

        return instance;
    }

    /// <summary>
    /// 更新基础设置页面
    /// </summary>
    public void UpdatePageData(NewLedConfigBean newLedConfig)
    {
        // The selection is re-read on every call, so a profile switched elsewhere is picked up;
        // with no selection the page keeps its previous values.
        var selGameConfig = BaseGamePadModel.GetInstance().SelGameConfig;
        if (selGameConfig == null)
        {
            return;
        }
        gSelGameConfig = selGameConfig;

        // LED controls show only when the selected device's version supports the LED function.
        IsShowLedBox   = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);
        NewLedConfigModel = gSelGameConfig.Config.Basic.Led;
        MotorModel     = gSelGameConfig.Config.Basic.Motor;

        var resName = UniqueData.SelFDGDeviceInfo?.ResName;
        // A null ResName concatenates as an empty string, giving
        // "/Assets/Resources/product//led_bg.png".
        BasicBgPic = "/Assets/Resources/product/" + resName + "/led_bg.png";

        if (NewLedTypeList.Count != 0)
        {
            // The stored mode is matched by Id. Assigning SelLedMode runs its setter, but because
            // the match has the stored Id, the setter does not reset colors or save. No match
            // leaves SelLedMode null and ColorList as it was before.
            byte mLedMode = (byte)NewLedConfigModel.Mode;

            SelLedMode = NewLedTypeList.FirstOrDefault(t => t.Id == mLedMode);
            if (SelLedMode != null)
            {
                // The stored LED config is passed here, while the mode-change path in the
                // SelLedMode setter calls the overload without it.
                SelLedMode.ColorList = SelLedMode.GetColorList(NewLedConfigModel);
                ColorList            = SelLedMode.ColorList;
            }

            // A null ColorList counts as empty, because a lifted null > 0 comparison is false.
            IsShowColorAdjustBox = false;
            if (ColorList?.Count > 0)
            {
                IsShowColorAdjustBox = true;
            }
        }

        if (BasicMotorList.Count > 0)
        {
            // The option is chosen from the left motor's scale only. If the selection changes, the
            // SelMotor setter writes both scales and saves, so loading the page can trigger a
            // save.
            int MotorType = MotorModel.LeftMotor.Scale;
            SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == MotorType);
        }

        // These setters write back into gSelGameConfig the values just read from it, each one cast
        // to its field's type.
        LightScale  = NewLedConfigModel.Light;
        LoopTime    = NewLedConfigModel.Peroid;
        MainSwitch = MotorModel.MainSwitch;
        Scale     = MotorModel.LeftMotor.Scale;
    }

    /// <summary>
    /// 更新手柄灯光
    /// </summary>
    public void UpdateGamepadLedInfo()
    {
        // Nothing is written unless a mode is selected.
        if (SelLedMode == null)
        {
            return;
        }

        // Falls back to the shared selection when page data was never loaded.
        if (gSelGameConfig == null)
        {
            gSelGameConfig = BaseGamePadModel.GetInstance().SelGameConfig;
        }
        
        // In an unchecked context the cast keeps only the low 8 bits of the Id.
        gSelGameConfig.Config.Basic.Led.Mode =  (byte)SelLedMode.Id;
        
        if (SelLedMode.ColorList?.Count >= 1)
        {
            // Only index 0 and index 1 are stored, into RgbColor0 and RgbColor1. Further entries
            // are ignored, and a single-color mode leaves RgbColor1 as it was.
            for (int i = 0; i < SelLedMode.ColorList.Count; i++)
            {
              var item = SelLedMode.ColorList[i];
              switch (i)
              {
                  case 0:
                      gSelGameConfig.Config.Basic.Led.RgbColor0 = ConvertUtils.ColorStringToList(item.Color);
                      break;
                  case 1:
                      gSelGameConfig.Config.Basic.Led.RgbColor1 = ConvertUtils.ColorStringToList(item.Color);
                      break;
              }
            }
        }

        // The current motor model goes into the config with every LED save.
        gSelGameConfig.Config.Basic.Motor = MotorModel;
        // Nothing is saved when no config manager is set.
        _configManager?.UpdateConfig(gSelGameConfig);
    }

    #region 属性

    private DelegateCommand<string> _SubCommand;
    public DelegateCommand<string> SubCommand
    {
        get
        {
            return _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));
        }
    }

    /// <summary>
    /// param "2" steps brightness and "3" steps cycle time; other values do nothing. Each step
    /// saves the profile.
    /// </summary>
    void ExecuteSubCommand(string param)
    {
        // Brightness stops at 1 and cycle time at 14, the lower ends of the ranges whose upper
        // ends ExecuteAddCommand keeps at 255 and 44.
        if (param == "2")
        {
            if (LightScale > 1)
            {
                LightScale--;
            }
        }
        else if (param == "3")
        {
            if (LoopTime > 14)
            {
                LoopTime--;
            }
        }
        // The save runs even when the value is already at its limit or the param is unrecognized.
        _configManager?.UpdateConfig(gSelGameConfig);
    }

    private DelegateCommand<string> _AddCommand;
    public DelegateCommand<string> AddCommand
    {
        get
        {
            return _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));
        }
    }

    /// <summary>
    /// "2" raises brightness up to 255 and "3" raises cycle time up to 44. The profile is saved
    /// either way.
    /// </summary>
    void ExecuteAddCommand(string param)
    {
        if (param == "2")
        {
            if (LightScale < 255)
            {
                LightScale++;
            }
        }
        else if (param == "3")
        {
            if (LoopTime < 44)
            {
                LoopTime++;
            }
        }
        _configManager?.UpdateConfig(gSelGameConfig);
    }

    /// <summary>
    /// The profile that the setters and saves work on, set by InitData and refreshed by
    /// UpdatePageData.
    /// </summary>
    private GameConfig gSelGameConfig;

    private CommonLedTypeDto selLedMode;
    public CommonLedTypeDto SelLedMode
    {
        get => selLedMode;
        set
        {
            // Assigning the same mode object again does nothing, including no save.
            if (Equals(selLedMode, value)) return;
            selLedMode = value;
            OnPropertyChanged(nameof(AdjustColorCommand));
            RaisePropertyChanged("SelLedMode");
            if (NewLedConfigModel != null)
            {
                //如果灯模式改变了  需要切换颜色配置
                if (SelLedMode != null && NewLedConfigModel.Mode != SelLedMode.Id)
                {
                    // A mode that differs from the stored one takes the parameterless color list
                    // and is saved at once through UpdateGamepadLedInfo, which writes the new mode
                    // Id into the config.
                    SelLedMode.ColorList = SelLedMode.GetColorList();
                    ColorList            = SelLedMode.ColorList;
                    IsShowColorAdjustBox = false;
                    if (ColorList?.Count > 0)
                    {
                        IsShowColorAdjustBox = true;
                    }
                    UpdateGamepadLedInfo();
                }
            }
           
            if (SelLedMode != null)
            {
                // With a null mode the cycle-time box keeps its last visibility.
                IsShowTimeAdjustBox = SelLedMode.IsShowTimeAdjustBox;
            }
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
            RaisePropertyChanged("IsShowTimeAdjustBox");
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
            RaisePropertyChanged("IsOpenColorSetBox");
        }
    }

    private DelegateCommand<ColorListModel> _AdjustColorCommand;
    public DelegateCommand<ColorListModel> AdjustColorCommand
    {
        get
        {
            return _AdjustColorCommand ?? (_AdjustColorCommand = new DelegateCommand<ColorListModel>(ExecuteAdjustColorCommand));
        }
    }

    void ExecuteAdjustColorCommand(ColorListModel mColor)
    {
        if (SelLedMode != null)
        {
            // The color editor opens only while a mode is selected.
            IsOpenColorSetBox = true;
            // SelColor is cleared while ColorRGB is loaded, so the hues the channel setters pass
            // to ColorSliderValue do not overwrite and save the stored entry.
            SelColor          = null;
            ColorRGB          = mColor.Color;
            SelColor          = mColor;
        }
    }

    private LedBean newLedConfigModel;
    public LedBean NewLedConfigModel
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
            RaisePropertyChanged("BasicBgPic");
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
            RaisePropertyChanged("ColorValue");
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
            RaisePropertyChanged("SelColor");
        }
    }

    private float _ColorSliderValue;
    private bool _isSyncingChannels;
    public float ColorSliderValue
    {
        get => _ColorSliderValue;
        set
        {
            if (_ColorSliderValue == value) return;
            _ColorSliderValue = value;
            // Saturation and brightness are fixed at 1, so any RGB entry ends up as the HsbToRgb
            // result for its hue.
            // The channels filled here do not call back into this setter.
            Color mColor = ConvertUtils.HsbToRgb(_ColorSliderValue, 1, 1);
            _isSyncingChannels = true;
            ColorR      = mColor.R;
            ColorG      = mColor.G;
            ColorB      = mColor.B;
            // Each channel is formatted as two uppercase hex digits, so R=255, G=128, B=0 gives
            // "#FF8000".
            ColorRGB     = "#" + ColorR.ToString("X2") + ColorG.ToString("X2") + ColorB.ToString("X2");
            _isSyncingChannels = false;
            // The edited color is stored and saved only while both an entry and a mode are
            // selected.
            if (SelColor != null && SelLedMode != null)
            {
                SelColor.Color = ColorRGB;
                UpdateGamepadLedInfo();
            }

            RaisePropertyChanged("ColorSliderValue");
        }
    }

    private int lightScale;
    public  int LightScale
    {
        get => lightScale;
        set
        {
            if (lightScale == value) return;
            lightScale = value;
            OnPropertyChanged(nameof(SubCommand));
            OnPropertyChanged(nameof(AddCommand));
            // The byte field takes the low 8 bits. The add and subtract commands keep the value
            // between 1 and 255, so it fits.
            gSelGameConfig.Config.Basic.Led.Light = (byte)lightScale;
            RaisePropertyChanged("LightScale");
        }
    }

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
            // The commands keep the cycle time between 14 and 44 before it is stored as a byte.
            gSelGameConfig.Config.Basic.Led.Peroid = (byte)loopTime;
            RaisePropertyChanged("LoopTime");
        }
    }

    private bool mainSwitch;
    public bool MainSwitch
    {
        get => mainSwitch;
        set
        {
            if (mainSwitch == value) return;
            mainSwitch                           = value;
            // The value is written to the config but not saved here; it goes out with the next
            // UpdateConfig call.
            gSelGameConfig.Config.Basic.Motor.MainSwitch = mainSwitch;
            RaisePropertyChanged("MainSwitch");
        }
    }

    private int scale;
    public  int Scale
    {
        get => scale;
        set
        {
            if (scale == value) return;
            scale                                         = value;
            // Both motors get the same value, and UpdatePageData reads it back from the left motor
            // only. Like MainSwitch, it is not saved until a later UpdateConfig call.
            gSelGameConfig.Config.Basic.Motor.RightMotor.Scale = scale;
            gSelGameConfig.Config.Basic.Motor.LeftMotor.Scale  = scale;
            RaisePropertyChanged("Scale");
        }
    }

    private string _colorRGB;
    public string ColorRGB
    {
        get => _colorRGB;
        set
        {
            if (string.Equals(_colorRGB, value, StringComparison.Ordinal)) return;
            _colorRGB = value;
            // A missing leading "#" is added, so "FF8000" and "#FF8000" parse alike. The value
            // must be non-null, since StartsWith is called on it.
            if (!_colorRGB.StartsWith("#"))
            {
                _colorRGB = "#" + _colorRGB;
            }

            Color mColor = ConvertUtils.StringToColor(_colorRGB);

            // Channels are assigned R, then G, then B. Outside a hue change, each assignment
            // recomputes the hue from the partly updated channels.
            ColorR = mColor.R;
            ColorG = mColor.G;
            ColorB = mColor.B;
            RaisePropertyChanged("ColorRGB");
        }
    }

    private byte _ColorR;
    public  byte ColorR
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

            // System.Drawing's GetHue returns degrees from 0 to 360, and 0 for greys, where R, G
            // and B are equal.
            Color mColor = ConvertUtils.RGBBytesToColor(new[] { ColorR, ColorG, ColorB });
            if (!_isSyncingChannels) ColorSliderValue = mColor.GetHue();
            RaisePropertyChanged("ColorR");
        }
    }

    private byte _ColorG;
    public  byte ColorG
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

            // The hue is taken from the three channels as they currently stand, as in ColorR.
            Color mColor = ConvertUtils.RGBBytesToColor(new[] { ColorR, ColorG, ColorB });
            if (!_isSyncingChannels) ColorSliderValue = mColor.GetHue();
            RaisePropertyChanged("ColorG");
        }
    }

    private byte _ColorB;
    public  byte ColorB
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

            // The hue update is the same as for ColorR and ColorG.
            Color mColor = ConvertUtils.RGBBytesToColor(new[] { ColorR, ColorG, ColorB });
            if (!_isSyncingChannels) ColorSliderValue = mColor.GetHue();
            RaisePropertyChanged("ColorB");
        }
    }

    private ObservableCollection<ColorListModel> _colorList;
    public ObservableCollection<ColorListModel> ColorList
    {
        get => _colorList;
        set
        {
            // ObservableCollection compares by reference here, so assigning the same collection
            // raises no change even if its items differ.
            if (Equals(_colorList, value)) return;
            _colorList = value;
            RaisePropertyChanged("ColorList");
        }
    }

    private bool _isShowColorAdjustBox;
    public bool IsShowColorAdjustBox
    {
        get => _isShowColorAdjustBox;
        set
        {
            if (_isShowColorAdjustBox == value) return;
            _isShowColorAdjustBox = value;
            RaisePropertyChanged("IsShowColorAdjustBox");
        }
    }

    private List<CommonLedTypeDto> _newLedTypeList;
    public List<CommonLedTypeDto> NewLedTypeList
    {
        get => _newLedTypeList;
        set
        {
            if (Equals(_newLedTypeList, value)) return;
            _newLedTypeList = value;
            OnPropertyChanged(nameof(NewLedTypeList));
        }
    }

    private List<BasicMotorDto> _basicMotorList;
    public List<BasicMotorDto> BasicMotorList
    {
        get => _basicMotorList;
        set
        {
            if (Equals(_basicMotorList, value)) return;
            _basicMotorList = value;
            OnPropertyChanged(nameof(BasicMotorList));
        }
    }

    private BasicMotorDto _selMotor;
    public BasicMotorDto SelMotor
    {
        get => _selMotor;
        set
        {
            // Picking an option writes its Id into both motor scales and saves at once, unlike
            // Scale, which only writes. With no loaded config, nothing is written.
            if (Equals(_selMotor, value)) return;
            _selMotor = value;
            OnPropertyChanged(nameof(SelMotor));
            if (SelMotor != null)
            {
                if (gSelGameConfig != null)
                {
                    gSelGameConfig.Config.Basic.Motor.RightMotor.Scale = SelMotor.Id;
                    gSelGameConfig.Config.Basic.Motor.LeftMotor.Scale  = SelMotor.Id;

                    _configManager?.UpdateConfig(gSelGameConfig);
                }
            }
        }
    }

    private bool _IsShowLedBox;
    public bool IsShowLedBox
    {
        get => _IsShowLedBox;
        set
        {
            if (_IsShowLedBox == value) return;
            _IsShowLedBox = value;
            RaisePropertyChanged("IsShowLedBox");
        }
    }

    #endregion

    #region 事件
    private DelegateCommand<string> _SliderDragCompletedCommand;
    public DelegateCommand<string> SliderDragCompletedCommand
    {
        get
        {
            return _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));
        }
    }

    /// <summary>
    /// The slider setters have already written their values into the config; releasing the slider
    /// is what saves them.
    /// </summary>
    void ExecuteSliderDragCompletedCommand(string param)
    {
        _configManager?.UpdateConfig(gSelGameConfig);
    }

    private DelegateCommand<string> _TestCommand;
    public DelegateCommand<string> TestCommand
    {
        get
        {
            return _TestCommand ?? (_TestCommand = new DelegateCommand<string>(ExecuteTestCommand));
        }
    }

    /// <summary>
    /// Both byte arguments are fixed at 255, regardless of the configured scale.
    /// </summary>
    void ExecuteTestCommand(string param)
    {
        GamePadConfigService.TestMotor((byte)255, (byte)255);
    }
    #endregion
}
