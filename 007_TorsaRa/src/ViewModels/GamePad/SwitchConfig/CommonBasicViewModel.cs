/*
 * Backs the basic settings page of a gamepad's switch configuration: LED mode, colours, brightness
 * and gradient period, plus the vibration switch and strength. UpdatePageData pulls the selected
 * game configuration from BaseSwitchModel and copies its LED and motor values into bindable
 * properties. The property setters then write user changes back into that configuration. Colour
 * editing links three views of one colour (a hue slider, a hex string and R/G/B bytes), and a flag
 * stops the slider and the channels from re-triggering each other. Changes are saved through
 * BaseSwitchModel._configManager.UpdateConfig, either at once (mode, colour, motor type, step
 * buttons) or when a slider drag ends.
 */
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class CommonBasicViewModel : BaseGamePadModel
    {
        /// <summary>
        /// Holds the most recently constructed instance. The constructor overwrites it, so
        /// getInstance returns whichever instance was built last rather than guaranteeing a single
        /// one.
        /// </summary>
        private static CommonBasicViewModel instance;
        private DelegateCommand<string> _SubCommand;
        private DelegateCommand<string> _AddCommand;
        /// <summary>
        /// The game configuration that the setters below write into. LightScale, LoopTime,
        /// MainSwitch and Scale dereference it directly, so it must be set before those setters
        /// run.
        /// </summary>
        private GameConfig gSelGameConfig;

        public CommonBasicViewModel()
        {
            instance = this;
            InitData();
        }

        /// <summary>
        /// Loads the LED mode list and motor type list that UpdatePageData later searches by Id. It
        /// also captures the currently selected configuration, which may still be null at this
        /// point.
        /// </summary>
        public void InitData()
        {

            NewLedTypeList = CommonLedTypeDto.GetDefaultConfig();
            gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;
            BasicMotorList = Common.Constant.GamePadConfig.BasicMotor.TypeList;
            ThemeModel = ThemeUtils.GetThemeInfo();
        }

        public static CommonBasicViewModel getInstance()

        {
            if (instance == null)
            {
                instance = new CommonBasicViewModel();
            }
            return instance;
        }
        public void UpdatePageData(NewLedConfigBean newLedConfig)
        {
            // Reads the selection fresh instead of relying on gSelGameConfig. When no
            // configuration is selected, every property is left untouched.
            var selGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;
            if (selGameConfig == null)
            {
                return;
            }
            gSelGameConfig = selGameConfig;
            IsShowLedBox = GamePadVersionUtils.IsSupportLedFunc(UniqueData.SelFDGDeviceInfo);
            // MotorModel is read from the configuration here and written back into it by
            // UpdateGamepadLedInfo, so both methods must agree on which configuration is current.
            NewLedConfigModel = gSelGameConfig.Config.Basic.Led;
            MotorModel = gSelGameConfig.Config.Basic.Motor;
            var ResName = UniqueData.SelFDGDeviceInfo?.ResName;
            // With ResName "X" the path is "/Assets/Resources/product/X/led_bg.png". A null
            // ResName interpolates as empty text, giving "product//led_bg.png".
            var pic = $"/Assets/Resources/product/{ResName}/led_bg.png";

            BasicBgPic = pic;
            //灯效
            if (NewLedTypeList.Count > 0)
            {
                byte ledMode = (byte)NewLedConfigModel.Mode;
                // At this point NewLedConfigModel.Mode equals the chosen Id, so the SelLedMode
                // setter skips its reset-and-save branch. The stored colours are then loaded from
                // the configuration on the next line instead of the mode's defaults.
                SelLedMode = NewLedTypeList.FirstOrDefault(t => t.Id == ledMode);
                if (SelLedMode != null)
                {
                    SelLedMode.ColorList = SelLedMode.GetColorList(NewLedConfigModel);
                    ColorList = SelLedMode.ColorList;
                }
                // The colour adjust box is shown only when the selected mode has at least one
                // colour entry.
                IsShowColorAdjustBox = false;
                if (ColorList?.Count > 0)
                {
                    IsShowColorAdjustBox = true;
                }
            }

            //震动
            if (BasicMotorList.Count > 0)
            {
                // The left motor's scale is used as the lookup Id for the motor type. Assigning
                // SelMotor can itself save the configuration when the selection object changes.
                int MotorType = MotorModel.LeftMotor.Scale;
                SelMotor = BasicMotorList.FirstOrDefault(t => t.Id == MotorType);
            }
            // These setters also write each value back into gSelGameConfig. That is harmless here
            // because the values came from it, and none of these setters calls UpdateConfig.
            LightScale = NewLedConfigModel.Light;
            LoopTime = NewLedConfigModel.Peroid;

            MainSwitch = MotorModel.MainSwitch;
            Scale = MotorModel.LeftMotor.Scale;


        }

        /// <summary>
        /// 更新新灯效数据到本地以及手柄
        /// </summary>
        public void UpdateGamepadLedInfo()
        {
            // Without a selected mode there is nothing to encode, so nothing is written or saved.
            if (SelLedMode == null)
            {
                return;
            }

            if (gSelGameConfig == null)
            {
                gSelGameConfig = BaseSwitchModel.GetInstance().SelGameConfig;
            }

            // Only the first two colour entries are stored, in RgbColor0 and RgbColor1; with three
            // entries, index 2 is dropped. Each entry's hex text is converted by
            // ConvertUtils.ColorStringToList.
            gSelGameConfig.Config.Basic.Led.Mode = (byte)SelLedMode.Id;
            if (SelLedMode.ColorList?.Count >= 1)
            {
                for (int i = 0; i < SelLedMode.ColorList.Count; i++)
                {
                    var mColor = SelLedMode.ColorList[i];
                    switch (i)
                    {
                        case 0:
                            gSelGameConfig.Config.Basic.Led.RgbColor0 = ConvertUtils.ColorStringToList(mColor.Color);
                            break;
                        case 1:
                            gSelGameConfig.Config.Basic.Led.RgbColor1 = ConvertUtils.ColorStringToList(mColor.Color);
                            break;
                    }
                }
            }
            // Motor settings are stored and saved together with the LED settings, so any pending
            // motor change goes out with each LED update.
            gSelGameConfig.Config.Basic.Motor = MotorModel;

            //降低flash写入频率
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);

        }
        #region Command
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// A param of "2" steps LightScale and "3" steps LoopTime. Any other value changes nothing
        /// but still saves.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            // lightScale (light)  	0 - 255 发光强度
            // LoopTime（Peroid）	14 - 44
            if (param == "2")
            {
                // Brightness is lowered no further than 1: for example 2 becomes 1, then 1 stays
                // 1.
                if (LightScale > 1)
                {
                    this.LightScale--;
                }
            }
            else if (param == "3")
            {
                // The period stops at 14: for example 15 becomes 14, then 14 stays 14.
                if (this.LoopTime > 14)
                {
                    LoopTime--;
                }
            }
            // Saves after every press, even when the value was already at its limit and did not
            // change.
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }

        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        void ExecuteAddCommand(string param)
        {
            // lightScale (light)  	0 - 255 发光强度
            // LoopTime（Peroid）	14 - 44
            if (param == "2")
            {
                // The upper limits of 255 and 44 keep both values within the byte casts in their
                // setters.
                if (LightScale < 255)
                {
                    this.LightScale++;
                }
            }
            else if (param == "3")
            {
                if (LoopTime < 44)
                {
                    LoopTime++;
                }
            }
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }
        #endregion

        /// <summary>
        /// 当期灯效
        /// </summary>
        private CommonLedTypeDto selLedMode;
        public CommonLedTypeDto SelLedMode
        {
            get { return selLedMode; }
            set
            {
                // Reselecting the same object returns early, so neither the colour list nor
                // IsShowTimeAdjustBox is refreshed.
                if (object.Equals(selLedMode, value))
                    return;

                selLedMode = value;
                // Raises a change notification for AdjustColorCommand so that bindings re-query
                // it.
                OnPropertyChanged(nameof(this.AdjustColorCommand));
                this.RaisePropertyChanged(nameof(SelLedMode));
                // Runs only when the chosen mode differs from the one stored in the configuration;
                // loading in UpdatePageData selects the stored mode, so it skips this branch. The
                // new mode starts from its default colour list (GetColorList without the config).
                // UpdateGamepadLedInfo then saves that list with the new Mode, after which Mode
                // equals the Id.
                if (this.NewLedConfigModel != null && this.SelLedMode != null && this.NewLedConfigModel.Mode != this.SelLedMode.Id)
                {
                    //切换到当前灯效模式效果 更新颜色列表
                    this.SelLedMode.ColorList = this.SelLedMode.GetColorList();
                    this.ColorList = this.SelLedMode.ColorList;
                    this.IsShowColorAdjustBox = false;
                    if (ColorList?.Count > 0)
                    {
                        this.IsShowColorAdjustBox = true;
                    }

                    //同步到本地/直接发送到手柄
                    UpdateGamepadLedInfo();
                }
                if (this.SelLedMode != null)
                {
                    // Time adjust box visibility follows the mode; a null selection keeps the
                    // previous value.
                    this.IsShowTimeAdjustBox = this.SelLedMode.IsShowTimeAdjustBox;
                }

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
                this.RaisePropertyChanged(nameof(IsShowTimeAdjustBox));
            }
        }


        private bool _IsOpenColorSetBox = false;
        public bool IsOpenColorSetBox
        {
            get { return _IsOpenColorSetBox; }
            set
            {
                if (_IsOpenColorSetBox == value)
                    return;

                _IsOpenColorSetBox = value;
                this.RaisePropertyChanged(nameof(IsOpenColorSetBox));
            }
        }


        private DelegateCommand<ColorListModel> _AdjustColorCommand;
        /// <summary>
        /// 设置颜色
        /// </summary>
        public DelegateCommand<ColorListModel> AdjustColorCommand => _AdjustColorCommand ?? (_AdjustColorCommand = new DelegateCommand<ColorListModel>(ExecuteAdjustColorCommand));

        /// <summary>
        /// A null mColor throws when its Color is read.
        /// </summary>
        void ExecuteAdjustColorCommand(ColorListModel mColor)
        {
            if (this.SelLedMode != null)
            {
                // Opens the colour editor only when a mode is selected, because saving colours
                // needs one.
                this.IsOpenColorSetBox = true;
                // SelColor is cleared while ColorRGB is loaded, so the hues the channel setters
                // pass to ColorSliderValue do not overwrite and save the stored entry.
                this.SelColor = null;
                this.ColorRGB = mColor.Color;
                // SelColor is assigned last, so from here on hue changes write into this entry and
                // save it.
                this.SelColor = mColor;
            }
        }

        /// <summary>
        /// 灯效配置
        /// </summary>
        private LedBean newLedConfigModel;
        public LedBean NewLedConfigModel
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
                OnPropertyChanged(nameof(this.NewLedConfigModel));
            }
        }

        /// <summary>
        /// 震动
        /// </summary>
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
                OnPropertyChanged(nameof(this.MotorModel));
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
                this.RaisePropertyChanged(nameof(BasicBgPic));
            }
        }

        #region 颜色
        private string _colorValue;
        /// <summary>
        /// 当前模式的颜色值序列
        /// </summary>
        public string ColorValue
        {
            get { return _colorValue; }
            set
            {
                if (string.Equals(_colorValue, value, StringComparison.Ordinal))
                    return;

                _colorValue = value;
                this.RaisePropertyChanged(nameof(ColorValue));
            }
        }


        /// <summary>
        /// 选中颜色列表
        /// </summary>
        private ColorListModel selColor;
        public ColorListModel SelColor
        {
            get { return selColor; }
            set
            {
                if (object.Equals(selColor, value))
                    return;

                selColor = value;
                OnPropertyChanged(nameof(this.AdjustColorCommand));
                this.RaisePropertyChanged(nameof(SelColor));
            }
        }
        private float _ColorSliderValue;
        private bool _isSyncingChannels;

        public float ColorSliderValue
        {
            get { return _ColorSliderValue; }
            set
            {
                // Uses an exact float comparison, so any hue change, however small, re-derives the
                // channels.
                if (_ColorSliderValue == value)
                    return;
                _ColorSliderValue = value;
                // The R, G, B and hex setters below do not call back into this setter while the
                // channels are filled from the hue.
                var color = ConvertUtils.HsbToRgb(_ColorSliderValue, 1, 1);
                _isSyncingChannels = true;
                // Channels come from the hue at full saturation and brightness.
                ColorR = color.R;
                ColorG = color.G;
                ColorB = color.B;
                // The channels already hold the new bytes, so the ColorRGB setter re-parses the
                // same values and its channel assignments return early. For example, R=255, G=128,
                // B=0 formats as "#FF8000".
                ColorRGB = "#" + ColorR.ToString("X2") + ColorG.ToString("X2") + ColorB.ToString("X2");
                _isSyncingChannels = false;
                // The colour is stored into the entry and saved only while both an entry and a
                // mode are selected. ExecuteAdjustColorCommand clears SelColor while loading, so
                // loading never saves.
                if (this.SelColor != null && this.SelLedMode != null)
                {
                    this.SelColor.Color = ColorRGB;
                    //同步到本地/直接发送到手柄
                    UpdateGamepadLedInfo();
                }
                this.RaisePropertyChanged(nameof(ColorSliderValue));
            }
        }

        private int lightScale;
        /// <summary>
        /// 发光强度
        /// </summary>
        public int LightScale
        {
            get { return lightScale; }
            set
            {
                if (lightScale == value)
                    return;

                lightScale = value;
                OnPropertyChanged(nameof(this.SubCommand));
                OnPropertyChanged(nameof(this.AddCommand));
                // Mirrors the value into the configuration's Light byte. It is saved only when a
                // step command or a slider release calls UpdateConfig.
                this.gSelGameConfig.Config.Basic.Led.Light = (byte)this.LightScale;
                this.RaisePropertyChanged(nameof(LightScale));


            }
        }
        private int loopTime;
        /// <summary>
        /// 渐变周期
        /// </summary>
        public int LoopTime
        {
            get { return loopTime; }
            set
            {
                if (loopTime == value)
                    return;

                loopTime = value;
                OnPropertyChanged(nameof(this.SubCommand));
                OnPropertyChanged(nameof(this.AddCommand));
                // Mirrors the value into the configuration's Peroid byte, with the same deferred
                // save as LightScale.
                this.gSelGameConfig.Config.Basic.Led.Peroid = (byte)this.LoopTime;
                this.RaisePropertyChanged(nameof(LoopTime));
            }
        }

        private bool mainSwitch;
        /// <summary>
        /// 震动总开关
        /// </summary>
        public bool MainSwitch
        {
            get
            {
                return mainSwitch;
            }
            set
            {
                if (mainSwitch == value)
                    return;

                mainSwitch = value;
                // Written into the configuration but not saved here; it goes out with the next
                // UpdateConfig call, such as an LED update or a slider release.
                this.gSelGameConfig.Config.Basic.Motor.MainSwitch = this.mainSwitch;
                this.RaisePropertyChanged(nameof(this.MainSwitch));
            }
        }

        private int scale;
        /// <summary>
        /// 强度等级
        /// </summary>
        public int Scale
        {
            get { return scale; }
            set
            {
                if (scale == value)
                    return;

                scale = value;
                // Both motors always receive the same scale.
                this.gSelGameConfig.Config.Basic.Motor.RightMotor.Scale = this.scale;
                this.gSelGameConfig.Config.Basic.Motor.LeftMotor.Scale = this.scale;
                this.RaisePropertyChanged(nameof(this.Scale));
            }
        }

        private string _colorRGB;

        public string ColorRGB
        {
            get { return _colorRGB; }
            set
            {
                if (string.Equals(_colorRGB, value, StringComparison.Ordinal))
                    return;

                _colorRGB = value;
                // A value without a leading '#' is normalised before parsing, so "FF8000" becomes
                // "#FF8000".
                if (!_colorRGB.StartsWith("#"))
                {
                    _colorRGB = "#" + _colorRGB;
                }
                var rgb = ConvertUtils.StringToColor(_colorRGB);
                // Channels are applied one at a time. The hue computed after R therefore uses the
                // old G and B, and only the hue computed after B reflects the full new colour.
                ColorR = rgb.R;
                ColorG = rgb.G;
                ColorB = rgb.B;
                this.RaisePropertyChanged(nameof(ColorRGB));
            }
        }

        private byte _ColorR;
        public byte ColorR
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
                // The hue comes from System.Drawing.Color.GetHue, in degrees from 0 to 360; greys
                // such as #808080 give 0.
                var color = ConvertUtils.RGBBytesToColor(new byte[] { ColorR, ColorG, ColorB });
                // Skipped while ColorSliderValue fills the channels, which would otherwise
                // re-enter the slider setter.
                if (!_isSyncingChannels) ColorSliderValue = color.GetHue();
                this.RaisePropertyChanged(nameof(ColorR));


            }
        }

        private byte _ColorG;
        public byte ColorG
        {
            get { return _ColorG; }
            set
            {
                if (_ColorG == value)
                    return;

                _ColorG = value;
                if (ColorG > 255)
                {
                    this.ColorG = 255;
                }
                // Recomputes the hue in the same way as ColorR, combining the new G with the
                // current R and B.
                var color = ConvertUtils.RGBBytesToColor(new byte[] { ColorR, ColorG, ColorB });
                if (!_isSyncingChannels) ColorSliderValue = color.GetHue();
                this.RaisePropertyChanged(nameof(ColorG));


            }
        }

        private byte _ColorB;
        public byte ColorB
        {
            get { return _ColorB; }
            set
            {
                if (_ColorB == value)
                    return;

                _ColorB = value;
                if (ColorB > 255)
                {
                    this.ColorB = 255;
                }
                // Recomputes the hue in the same way as ColorR, combining the new B with the
                // current R and G.
                var color = ConvertUtils.RGBBytesToColor(new byte[] { ColorR, ColorG, ColorB });
                if (!_isSyncingChannels) ColorSliderValue = color.GetHue();
                this.RaisePropertyChanged(nameof(ColorB));


            }
        }

        /// <summary>
        /// 颜色列表
        /// </summary>
        private ObservableCollection<ColorListModel> _colorList;
        public ObservableCollection<ColorListModel> ColorList
        {
            get { return _colorList; }
            set
            {
                if (object.Equals(_colorList, value))
                    return;

                _colorList = value;
                this.RaisePropertyChanged(nameof(ColorList));
            }
        }


        private bool _isShowColorAdjustBox = false;
        /// <summary>
        /// 显示颜色调节框 -
        /// </summary>
        public bool IsShowColorAdjustBox
        {
            get { return _isShowColorAdjustBox; }
            set
            {
                if (_isShowColorAdjustBox == value)
                    return;

                _isShowColorAdjustBox = value;
                this.RaisePropertyChanged(nameof(IsShowColorAdjustBox));
            }
        }
        #endregion

        private List<CommonLedTypeDto> _newLedTypeList;
        public List<CommonLedTypeDto> NewLedTypeList
        {
            get { return _newLedTypeList; }
            set
            {
                if (object.Equals(_newLedTypeList, value))
                    return;

                _newLedTypeList = value;
                OnPropertyChanged(nameof(this.NewLedTypeList));
            }
        }
        private List<BasicMotorDto> _basicMotorList;
        /// <summary>
        /// 震动类型集合
        /// </summary>
        public List<BasicMotorDto> BasicMotorList
        {
            get { return _basicMotorList; }
            set
            {
                if (object.Equals(_basicMotorList, value))
                    return;

                _basicMotorList = value;
                OnPropertyChanged(nameof(this.BasicMotorList));
            }
        }
        private BasicMotorDto _selMotor;
        public BasicMotorDto SelMotor
        {
            get { return _selMotor; }
            set
            {
                if (object.Equals(_selMotor, value))
                    return;

                _selMotor = value;
                OnPropertyChanged(nameof(this.SelMotor));
                // Both motors get the selected Id and the configuration is saved at once. With no
                // configuration loaded, the selection is kept but nothing is written.
                if (SelMotor != null)
                {
                    if (gSelGameConfig != null)
                    {
                        //同一个电机 2挡位
                        gSelGameConfig.Config.Basic.Motor.RightMotor.Scale = SelMotor.Id;
                        gSelGameConfig.Config.Basic.Motor.LeftMotor.Scale = SelMotor.Id;

                        //降低flash写入频率
                        BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
                    }
                }
            }
        }
        private bool _IsShowLedBox;

        /// <summary>
        /// 显示灯效控制框
        /// </summary>
        public bool IsShowLedBox
        {
            get { return _IsShowLedBox; }
            set
            {
                if (_IsShowLedBox == value)
                    return;

                _IsShowLedBox = value;
                this.RaisePropertyChanged(nameof(IsShowLedBox));
            }
        }

        private DelegateCommand<string> _SliderDragCompletedCommand;
        /// <summary>
        /// 当滑动条释放拖动，保存数据到备份文件
        /// </summary>
        public DelegateCommand<string> SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));

        void ExecuteSliderDragCompletedCommand(string param)
        {
            // Saves whatever the setters have already written into gSelGameConfig.
            BaseSwitchModel._configManager?.UpdateConfig(gSelGameConfig);
        }

        private DelegateCommand<string> _TestCommand;
        public DelegateCommand<string> TestCommand => _TestCommand ?? (_TestCommand = new DelegateCommand<string>(ExecuteTestCommand));

        void ExecuteTestCommand(string param)
        {
            // Runs the motor test with the fixed arguments 255 and 255, whatever Scale, SelMotor
            // or MainSwitch hold.
            GamePadConfigService.TestMotor(255, 255);
        }
    }
}
