/*
 * View model for a gamepad function settings page. It mirrors the selected device's stored
 * configuration into bindable properties, and it sends user changes to the device through the
 * settings services. The constructor subscribes to sleep-time and config-map events. If the
 * selected device has no cached configuration, it requests one; otherwise it fills the UI from the
 * cache. Incoming reports flow through UpdateUIBySetConfig and UpdateSleepUIBySetConfig into the
 * property setters. Those setters write changes back to UniqueData.SelFDGDeviceInfo, and some also
 * send commands. Joystick auto-correct is tied to trigger de-jitter, and CheckLimitRule enforces
 * that pairing.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Common.Delegate;
using LibCommon.Enums;
using LibCommon.Model;
using LibCommon.Model.Game;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace TorsaRa.ViewModels.GamePad
{
    public class FuncSettingViewModel : BindableBase
    {
        private bool _IsShowJoyExt;

        /// <summary>
        /// Holds the most recently constructed instance. GetInstance returns it, and it stays null
        /// until the first construction.
        /// </summary>
        public static FuncSettingViewModel instace;

        public FuncSettingViewModel()
        {
            // Loading starts as true. A continuation sets it back to false about one second later,
            // whatever the config requests return.
            IsLoading = true;
            instace = this;
            SetSubscribe();
            UpdateThemeColor();

            IsShowFastChangeConfig = GamePadVersionUtils.IsSupportFastChangeConfig(UniqueData.SelFDGDeviceInfo);
            Task.Delay(1000).ContinueWith(t =>
            {
                IsLoading = false;
            });

            IsShowF4Config = GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);
            IsShowGamepadMapConfig = GamePadVersionUtils.IsFPSerial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo);
            // When no device is selected, control goes to the else branch. UpdateUIBySetConfig
            // then receives null, and its try/catch absorbs the resulting exception, so the fields
            // keep their defaults.
            if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig == null)
            {
                // A missing cached config means the UI waits for the sleep-time and config-map
                // events subscribed above.
                GetGamepadConfig();
            }
            else
            {
                if (IsSupportFastChangeConfigAndSleepTime(UniqueData.SelFDGDeviceInfo))
                {
                    UpdateSleepUIBySetConfig(UniqueData.SelFDGDeviceInfo?.ScreenInfo);
                }
                UpdateUIBySetConfig(UniqueData.SelFDGDeviceInfo?.SetConfig);
            }
            IsShowJoyExt = GamePadVersionUtils.IsSupportShowJoyExt(UniqueData.SelFDGDeviceInfo);


            IsShowGlbJSRoundType = GamePadVersionUtils.IsM1(UniqueData.SelFDGDeviceInfo);
            IsShowGlbJSRoundType = false;
        }
        /// <summary>
        /// Sleep time is requested first, then the full config. The replies arrive through
        /// OnSleepTimeInfoDataRec and OnGamePadConfigMap rather than as return values.
        /// </summary>
        public void GetGamepadConfig()
        {
            GamePadSetService.GetSleepTime();
            GamePadSetService.GetAllGamepadConfig();
        }



        /// <summary>
        /// Sets WindowDialogCallback.isShow before the dialog opens. The dialog is modal and owned
        /// by the main window, so this call blocks until it is closed, and the chosen answer goes
        /// to DialogCallBack.
        /// </summary>
        private void ShowConfirmDialog()
        {
            WindowDialogCallback.isShow = true;
            Views.Dialog.Windwos.WindowDialogCommon windowDialogCommon = new Views.Dialog.Windwos.WindowDialogCommon(2, StrResources.joystick_Debounce_dialog_title,
                                                                                                StrResources.joystick_Debounce_dialog_content,
                                                                                                StrResources.yes, StrResources.no, DialogCallBack);
            windowDialogCommon.Owner = System.Windows.Application.Current.MainWindow;

            windowDialogCommon.ShowDialog();
        }


        public void DialogCallBack(int res)
        {
        }


        public static FuncSettingViewModel GetInstance()
        {
            return instace;
        }

        public bool IsShowJoyExt
        {
            get { return _IsShowJoyExt; }
            set
            {
                if (_IsShowJoyExt == value) return;
                _IsShowJoyExt = value;
                RaisePropertyChanged();
            }
        }


        #region SubScribe
        /// <summary>
        /// Handlers are registered on the shared event aggregator. UnSubScirbe removes the same two
        /// handlers, and the owner must call it when the page goes away.
        /// </summary>
        private void SetSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadSleepTimeEvent>().Subscribe(OnSleepTimeInfoDataRec);
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigMapEvent>().Subscribe(OnGamePadConfigMap);
        }
        public void UnSubScirbe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadSleepTimeEvent>().Unsubscribe(OnSleepTimeInfoDataRec);
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigMapEvent>().Unsubscribe(OnGamePadConfigMap);
        }

        /// <summary>
        /// 手柄休眠时间回调
        /// </summary>
        /// <param name="fdgDeviceInfo"></param>
        private void OnSleepTimeInfoDataRec(FDGDeviceInfo fdgDeviceInfo)
        {
            // A sleep-time report changes the UI only for device series that take part in the
            // sleep and fast-switch settings.
            if (IsSupportFastChangeConfigAndSleepTime(fdgDeviceInfo))
            {
                UpdateSleepUIBySetConfig(fdgDeviceInfo.ScreenInfo);
            }
        }
        /// <summary>
        /// 判断是否支持快捷切换配置和休眠设置的设备
        /// </summary>
        /// <param name="fdgDeviceInfo"></param>
        /// <returns></returns>
        public bool IsSupportFastChangeConfigAndSleepTime(FDGDeviceInfo fdgDeviceInfo)
        {
            // Returns true as soon as any one of the eight series checks matches the given device.
            if (GamePadVersionUtils.IsK2Serial(fdgDeviceInfo) || GamePadVersionUtils.IsK1Serial(fdgDeviceInfo) ||
                GamePadVersionUtils.IsM1(fdgDeviceInfo) || GamePadVersionUtils.IsFPSerial(fdgDeviceInfo) ||
                GamePadVersionUtils.IsF3Serial(fdgDeviceInfo) || GamePadVersionUtils.IsF4Serial(fdgDeviceInfo) ||
                GamePadVersionUtils.IsFP3Serial(fdgDeviceInfo) || GamePadVersionUtils.IsFP4Serial(fdgDeviceInfo))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 手柄映射之歌配置回调
        /// </summary>
        /// <param name="config"></param>
        private void OnGamePadConfigMap(GamepadSetReport config)
        {
            // Only the funcSetConfig part of the report is used here.
            UpdateUIBySetConfig(config.funcSetConfig);
        }
        #endregion

        /// <summary>
        /// Copies a device config into the properties through their setters. For the boolean
        /// settings, each changed value is also sent back to the device through the service calls
        /// in those setters.
        /// </summary>
        private void UpdateUIBySetConfig(FuncSetConfig functionSetConfig)
        {
            try
            {
                IsSwitchGamepadMapConfig = functionSetConfig.GamepadMapConfigStatus;
                // De-jitter is assigned before auto-correct because the IsJoyAutoCorrect setter
                // rejects true while de-jitter is off.
                IsTriggerEliminateJitter = functionSetConfig.isTriggerEliminateJitter;
                IsJSRebounceAlgorithm = functionSetConfig.isJSRebounceAlgorithm;
                IsJoyAutoCorrect = functionSetConfig.isJoyAutoCorrect;
                // When the device reports auto-correct on but de-jitter off, the setter has just
                // refused the value, so the field is forced to true directly. Then CheckLimitRule
                // sees the conflict, queues the warning dialog, and turns auto-correct off through
                // the setter, which sends false to the device.
                if (functionSetConfig.isJoyAutoCorrect && !IsTriggerEliminateJitter) _isJoyAutoCorrect = true;
                ReturnRate = functionSetConfig.returnRate;
                JsLineCenterSens = functionSetConfig.JSLineCenterSensitive;
                JSResolution = functionSetConfig.JSResolution;
                JSRoundType = functionSetConfig.RoundType;
                if (IsJoyAutoCorrect)
                {
                    FLog.d("UpdateUIBySetConfig");
                    CheckLimitRule();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher because sleep-time events may arrive on another thread.
        /// </summary>
        private void UpdateSleepUIBySetConfig(FDGDeviceScreenInfo screenInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // With a null screenInfo, SleepTime becomes null. The .Value on the next line
                    // then throws InvalidOperationException, the catch swallows it, and
                    // IsSwitchConfig keeps its previous value.
                    SleepTime = screenInfo?.sleepTime.ToString();
                    IsSwitchConfig = (screenInfo?.isSwitch).Value;
                }
                catch (Exception)
                {

                }
            }));

        }

        /// <summary>
        /// The sleep time is kept as text so it can bind to a selector. An ordinal comparison
        /// avoids repeat notifications.
        /// </summary>
        private string sleepTime;
        public string SleepTime
        {
            get { return sleepTime; }
            set
            {
                if (string.Equals(sleepTime, value, StringComparison.Ordinal)) return;
                sleepTime = value;
                RaisePropertyChanged();
            }
        }
        private DelegateCommand<string> _SleepTimeCmd;
        public DelegateCommand<string> SleepTimeCmd => _SleepTimeCmd ?? (_SleepTimeCmd = new DelegateCommand<string>(ExecuteSleepTimeCmd));


        /// <summary>
        /// The raw string goes to the service first. The cached ScreenInfo is then updated by
        /// parsing the same string; a non-numeric value such as "abc" makes int.TryParse store 0.
        /// </summary>
        void ExecuteSleepTimeCmd(string param)
        {
            GamePadSetService.SetApplyTime(param);
            if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.ScreenInfo != null)
            {
                int.TryParse(param, out UniqueData.SelFDGDeviceInfo.ScreenInfo.sleepTime);
            }
        }
        private byte returnRate;

        /// <summary>
        /// Holds only the UI copy and the cached config. The value reaches the device through
        /// JsReturnRateCmd, not through this setter.
        /// </summary>
        public byte ReturnRate
        {
            get { return returnRate; }
            set
            {
                if (returnRate == value) return;
                returnRate = value;
                RaisePropertyChanged();
                if (UniqueData.SelFDGDeviceInfo.SetConfig != null)
                {
                    UniqueData.SelFDGDeviceInfo.SetConfig.returnRate = value;
                }
            }
        }

        private byte _JsLineCenterSens; //摇杆归中灵敏度
        /// <summary>
        /// Same pattern as ReturnRate: it notifies, then mirrors into the cached SetConfig;
        /// JsSensitivityCmd sends it to the device.
        /// </summary>
        public byte JsLineCenterSens
        {
            get { return _JsLineCenterSens; }
            set
            {
                if (_JsLineCenterSens == value) return;
                _JsLineCenterSens = value;
                RaisePropertyChanged();
                if (UniqueData.SelFDGDeviceInfo.SetConfig != null)
                {
                    UniqueData.SelFDGDeviceInfo.SetConfig.JSLineCenterSensitive = value;
                }
            }
        }
        private byte js_resolution;  //分辨率
        /// <summary>
        /// Mirrors into SetConfig only when both the device and its config are present.
        /// JsResolutionCmd sends the value to the device.
        /// </summary>
        public byte JSResolution
        {
            get { return js_resolution; }
            set
            {
                if (js_resolution == value) return;
                js_resolution = value;
                RaisePropertyChanged();
                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null)
                {
                    UniqueData.SelFDGDeviceInfo.SetConfig.JSResolution = value;
                }
            }
        }
        private byte _js_RoundType; //摇杆圆形 
        /// <summary>
        /// The sending command for this value is JoystickRoundTypeCmd.
        /// </summary>
        public byte JSRoundType
        {
            get { return _js_RoundType; }
            set
            {
                if (_js_RoundType == value) return;
                _js_RoundType = value;
                RaisePropertyChanged();
                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null)
                {
                    UniqueData.SelFDGDeviceInfo.SetConfig.RoundType = value;
                }
            }
        }
        private bool isSwitchConfig;
        /// <summary>
        /// Every change sends SetSwitchConfig, including a change applied from a device sleep-time
        /// report. Then the cache is updated in both SetConfig and ScreenInfo.
        /// </summary>
        public bool IsSwitchConfig
        {
            get { return isSwitchConfig; }
            set
            {
                if (isSwitchConfig == value) return;
                isSwitchConfig = value;
                GamePadSetService.SetSwitchConfig(isSwitchConfig);
                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null)
                {
                    UniqueData.SelFDGDeviceInfo.SetConfig.shiftConfigSwitch = value;
                    UniqueData.SelFDGDeviceInfo.ScreenInfo.isSwitch = value;
                }
                RaisePropertyChanged();

            }
        }

        private bool _isTriggerEliminateJitter = false; //防抖
        /// <summary>
        /// Any change sends the new state, updates the cache, and rechecks the auto-correct rule.
        /// That recheck also updates TextColor.
        /// </summary>
        public bool IsTriggerEliminateJitter
        {
            get { return _isTriggerEliminateJitter; }
            set
            {
                if (_isTriggerEliminateJitter == value) return;
                _isTriggerEliminateJitter = value;
                RaisePropertyChanged();
                GamePadSetService.SetTriggerEliminateJitter(_isTriggerEliminateJitter);
                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null) UniqueData.SelFDGDeviceInfo.SetConfig.isTriggerEliminateJitter = value;
                FLog.d("IsTriggerEliminateJitter");
                CheckLimitRule();
            }
        }

        private bool _isisJSRebounceAlgorithm = false; //遥杆回弹
        /// <summary>
        /// Sends the new rebound setting and mirrors it into the cached config. No dependency rule
        /// is applied here.
        /// </summary>
        public bool IsJSRebounceAlgorithm
        {
            get { return _isisJSRebounceAlgorithm; }

            set
            {
                if (_isisJSRebounceAlgorithm == value) return;
                _isisJSRebounceAlgorithm = value;
                RaisePropertyChanged();
                GamePadSetService.SetJSRebounceAlgorithm(value);

                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null) UniqueData.SelFDGDeviceInfo.SetConfig.isJSRebounceAlgorithm = value;
                FLog.d("_isisJSRebounceAlgorithm");

            }
        }

        private bool _isJoyAutoCorrect;

        /// <summary>
        /// Auto-correct may only be on while de-jitter is on.
        /// </summary>
        public bool IsJoyAutoCorrect
        {
            get { return _isJoyAutoCorrect; }
            set
            {
                if (_isJoyAutoCorrect == value) return;
                _isJoyAutoCorrect = value;

                // A request to enable auto-correct with de-jitter off is dropped. The field is
                // reset, and nothing is raised or sent to the device.
                if (!IsTriggerEliminateJitter && _isJoyAutoCorrect)
                {
                    _isJoyAutoCorrect = false;
                    return;
                }

                RaisePropertyChanged();
                GamePadSetService.SetJoyAutoCorrect(_isJoyAutoCorrect);
                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null) UniqueData.SelFDGDeviceInfo.SetConfig.isJoyAutoCorrect = value;

                // Enabling runs CheckLimitRule, which here only refreshes TextColor because
                // de-jitter is known to be on.
                if (_isJoyAutoCorrect)
                {
                    CheckLimitRule();
                }

            }
        }

        /// <summary>
        /// 特殊判断
        /// </summary>
        public void CheckLimitRule()
        {
            // The dialog is queued with BeginInvoke, so it opens after the current setter chain
            // finishes. Auto-correct is switched off immediately, and that sends false to the
            // device.
            if (!IsTriggerEliminateJitter && IsJoyAutoCorrect)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowConfirmDialog();
                }));
                IsJoyAutoCorrect = false;
            }

            // The text is white when de-jitter is on and grey when it is off, which signals
            // whether auto-correct is available.
            if (IsTriggerEliminateJitter)
            {
                TextColor = "#FFFFFF";

            }
            else
            {
                TextColor = "#888888";
            }

        }


        private bool _isSwitchGamepadMapConfig;
        /// <summary>
        /// Sends 0x01 to enable the gamepad map config and 0x00 to disable it, then mirrors the
        /// state into the cached config.
        /// </summary>
        public bool IsSwitchGamepadMapConfig
        {
            get { return _isSwitchGamepadMapConfig; }
            set
            {
                if (_isSwitchGamepadMapConfig == value) return;
                _isSwitchGamepadMapConfig = value;
                RaisePropertyChanged(nameof(IsSwitchGamepadMapConfig));

                byte b = _isSwitchGamepadMapConfig ? (byte)0x01 : (byte)0x00;
                GamePadConfigService.SwitchGamepadMapConfig(b);
                if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.SetConfig != null) UniqueData.SelFDGDeviceInfo.SetConfig.GamepadMapConfigStatus = value;
            }
        }

        private bool _IsLoading;
        /// <summary>
        /// Bound by the view to show a busy state during the first second after construction.
        /// </summary>
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                if (_IsLoading == value) return;
                _IsLoading = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsShowFastChangeConfig;
        /// <summary>
        /// Set once in the constructor from the fast-change capability check on the selected
        /// device.
        /// </summary>
        public bool IsShowFastChangeConfig
        {
            get { return _IsShowFastChangeConfig; }
            set
            {
                if (_IsShowFastChangeConfig == value) return;
                _IsShowFastChangeConfig = value;
                RaisePropertyChanged();
            }
        }
        private bool _isShowF4Config;
        /// <summary>
        /// Set once in the constructor from the V31 capability check.
        /// </summary>
        public bool IsShowF4Config
        {
            get { return _isShowF4Config; }
            set
            {
                if (_isShowF4Config == value) return;
                _isShowF4Config = value;
                RaisePropertyChanged();
            }
        }
        ThemeModel themeModel;
        /// <summary>
        /// Reads the current theme through ThemeUtils. Object.Equals in the setter skips the
        /// notification when the same instance is returned.
        /// </summary>
        public void UpdateThemeColor()
        {
            ThemeModel = ThemeUtils.GetThemeInfo();
        }
        public ThemeModel ThemeModel
        {
            get { return themeModel; }
            set
            {
                if (object.Equals(themeModel, value)) return;
                themeModel = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsShowGamepadMapConfig;
        /// <summary>
        /// True for FP-series or M1 devices, as set in the constructor.
        /// </summary>
        public bool IsShowGamepadMapConfig
        {
            get { return _IsShowGamepadMapConfig; }
            set
            {
                if (_IsShowGamepadMapConfig == value) return;
                _IsShowGamepadMapConfig = value;
                RaisePropertyChanged();
            }
        }

        private DelegateCommand<string> _jsResolutionCmd;
        public DelegateCommand<string> JsResolutionCmd => _jsResolutionCmd ?? (_jsResolutionCmd = new DelegateCommand<string>(ExecuteJsResolutionCmd));

        /// <summary>
        /// Accepts only text that parses as a byte. For example, "5" sends 5, while "300" or "" is
        /// ignored. The property is not updated here; it changes when a config report comes back.
        /// </summary>
        void ExecuteJsResolutionCmd(string param)
        {
            byte setValue;
            if (byte.TryParse(param, out setValue))
            {
                GamePadSetService.SetJSResolution(setValue);
            }

        }
        private DelegateCommand<string> _jsSensitivityCmd;
        public DelegateCommand<string> JsSensitivityCmd => _jsSensitivityCmd ?? (_jsSensitivityCmd = new DelegateCommand<string>(ExecuteJsSensitivityCmd));

        /// <summary>
        /// Uses the same byte parsing as the resolution command and sends the value as the joystick
        /// centre sensitivity.
        /// </summary>
        void ExecuteJsSensitivityCmd(string param)
        {
            byte setValue;
            if (byte.TryParse(param, out setValue))
            {
                GamePadSetService.SetJsSensitivity(setValue);
            }

        }
        private DelegateCommand<string> _JsReturnRateCmd;
        public DelegateCommand<string> JsReturnRateCmd => _JsReturnRateCmd ?? (_JsReturnRateCmd = new DelegateCommand<string>(ExecuteJsReturnRateCmd));

        /// <summary>
        /// Values outside 0 to 255 or non-numeric text are ignored.
        /// </summary>
        void ExecuteJsReturnRateCmd(string param)
        {
            byte setValue;
            if (byte.TryParse(param, out setValue))
            {
                GamePadSetService.SetJsReturnRate(setValue);
            }

        }
        private DelegateCommand<string> _JoystickRoundTypeCmd;
        public DelegateCommand<string> JoystickRoundTypeCmd => _JoystickRoundTypeCmd ?? (_JoystickRoundTypeCmd = new DelegateCommand<string>(ExecuteJoystickRoundTypeCmd));

        /// <summary>
        /// Sends the parsed round type. The JSRoundType property follows later, through config
        /// reports.
        /// </summary>
        void ExecuteJoystickRoundTypeCmd(string param)
        {
            byte setValue;
            if (byte.TryParse(param, out setValue))
            {
                GamePadSetService.SetJsRoundType(setValue);
            }

        }

        /// <summary>
        /// The initial value is the grey used when de-jitter is off, so the text matches the
        /// default before any config arrives.
        /// </summary>
        private string _TextColor = "#888888";
        public string TextColor
        {
            get { return _TextColor; }
            set
            {
                if (string.Equals(_TextColor, value, StringComparison.Ordinal)) return;
                _TextColor = value;
                RaisePropertyChanged();

            }
        }


        private bool _IsShowGlbJSRoundType;

        /// <summary>
        /// The constructor assigns this from the M1 check and then sets it to false.
        /// </summary>
        public bool IsShowGlbJSRoundType
        {
            get { return _IsShowGlbJSRoundType; }
            set
            {
                if (_IsShowGlbJSRoundType == value) return;
                _IsShowGlbJSRoundType = value;
                RaisePropertyChanged();
            }
        }
    }
}
