/*
 * Runs the gamepad configuration workflow of this view model: it turns "add" button presses into
 * bounded increments of trigger, LED, motor, joystick and motion settings. It reacts to a newly
 * selected configuration by publishing its IDs and starting a consistency check. It reconciles
 * local and onboard configurations, either by reading the device's copy or by pushing the local
 * one with ApplyConfig and polling ServiceStatus.IsApplyConfigSuccess. SelGameConfig is the hub:
 * most edits write into its Config and then call _configManager.UpdateConfig, while the
 * consistency routines replace or re-save it. The flags IsCheckingConsistance,
 * IsOpenGamepadSelWindow and MainWindowViewModel.IsShowMask keep the check and the selection
 * dialog from re-entering each other.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using TorsaRa.ViewModels.Dialog.Windwos;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using TorsaRa.Views.Dialog.Windwos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using LibCommon.Enums;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseSwitchModel : NavigationViewModel, IDeviceOperateData
    {
        #region 公用命令属性
        /// <summary>
        /// The command is created on first access and cached in _NavigateStrCommand, so every
        /// binding shares one instance that forwards its string parameter to
        /// ExecuteNavigateStrCommand.
        /// </summary>
        public DelegateCommand<string> NavigateStrCommand => _NavigateStrCommand ?? (_NavigateStrCommand = new DelegateCommand<string>(ExecuteNavigateStrCommand));

        /// <summary>
        /// The string parameter picks which setting goes up by one step, and each branch keeps its
        /// own upper bound. An unknown parameter changes nothing but still reaches the UpdateConfig
        /// call at the end.
        /// </summary>
        private void ExecuteAddCommand(string param)
        {
            if (param == "0") //强度调节
            {
                // Scale stops at 100. Going through the property setter also copies the value into
                // both triggers' LineGear and refreshes the trigger page.
                if (Scale < 100)
                {
                    Scale++;
                }
            }
            else if (param == "1") //频率调节
            {
                // Filter uses a wider range than the other settings and stops at 255.
                if (Filter < 255)
                {
                    Filter++;
                }
            }
            else if (param == "2")//光效亮度
            {
                // LED brightness is edited directly on the config object, so no property-changed
                // event is raised from this method for it.
                if (SelGameConfig.Config.Basic.NewLedConfig.Light_scale < 100)
                {
                    SelGameConfig.Config.Basic.NewLedConfig.Light_scale++;
                }
            }
            else if (param == "3")//个性化时间速度
            {
                if (SelGameConfig.Config.Basic.NewLedConfig.Loop_time < 100)
                {
                    SelGameConfig.Config.Basic.NewLedConfig.Loop_time++;
                }
            }
            else if (param == "4") //震动强度
            {
                // Only the right motor is checked against the limit of 100; the left motor is then
                // set to the same value, so the two scales stay equal.
                if (SelGameConfig.Config.Basic.Motor.RightMotor.Scale < 100)
                {
                    SelGameConfig.Config.Basic.Motor.RightMotor.Scale++;
                    SelGameConfig.Config.Basic.Motor.LeftMotor.Scale = SelGameConfig.Config.Basic.Motor.RightMotor.Scale;
                }
            }
            else if (param == "5")
            {
                // The upper bound for the left zero value comes from the converted X position of
                // Point1, capped at 100. For example, a converted value of 60 makes ZeroValueL
                // stop at 60.
                int tmpUiY = JoystickDataConvert.UIToGamepadData((int)Point1.X);
                int maxUiY = Math.Min(100, tmpUiY);

                if (ZeroValueL < maxUiY)
                {
                    ZeroValueL++;
                }
            }
            else if (param == "6")
            {
                // The right-side bound is taken from RPoint1.X through GamepadToShowData and
                // capped at 100 the same way.
                int tmpRaioY = JoystickDataConvert.GamepadToShowData(RPoint1.X);
                int maxRaioY = Math.Min(100, tmpRaioY);

                if (ZeroValueR < maxRaioY)
                {
                    ZeroValueR++;
                }
            }
            else if (param == "7")
            {
                if (MotionSensity < 100)
                {
                    MotionSensity += 1;
                }
            }
            else if (param == "8")
            {
                if (MotionZeroValue < 100)
                {
                    MotionZeroValue += 1;
                }
            }
            else if (param == "9")
            {
                // The stored float grows by 1 and is rounded to two decimals, and the integer
                // property is set by truncating it. For example, SensX 2.5 becomes 3.5 and
                // MotionSensityX becomes 3, so the check against 30 compares the truncated value.
                if (MotionSensityX < 30)
                {
                    SelGameConfig.Config.MotionMapping.SensX = (float)Math.Round((SelGameConfig.Config.MotionMapping.SensX + 1), 2);
                    MotionSensityX = (int)SelGameConfig.Config.MotionMapping.SensX;
                }
            }
            else if (param == "10")
            {
                if (MotionSensityY < 30)
                {
                    SelGameConfig.Config.MotionMapping.SensY = (float)Math.Round((SelGameConfig.Config.MotionMapping.SensY + 1), 2);
                    MotionSensityY = (int)SelGameConfig.Config.MotionMapping.SensY;
                }
            }
            else if (param == "20") //左边死区
            {
                // These branches increment first and clamp afterwards, so 100 becomes 101 and is
                // clamped back to 100. The result is then written into the left joystick config.
                JoyDeadZoneL++;
                JoyDeadZoneL = Math.Min(100, JoyDeadZoneL);
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone = JoyDeadZoneL;
            }
            else if (param == "21") //左边灵敏度X
            {
                JoySensXL++;
                JoySensXL = Math.Min(100, JoySensXL);
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX = JoySensXL;
            }
            else if (param == "22") //左边灵敏度Y
            {
                JoySensYL++;
                JoySensYL = Math.Min(100, JoySensYL);
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY = JoySensYL;
            }
            else if (param == "30")//右边死区
            {
                // The right joystick branches follow the same increment-then-clamp pattern as the
                // left ones, but write into RightJoystic.Config.
                JoyDeadZoneR++;
                JoyDeadZoneR = Math.Min(100, JoyDeadZoneR);
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone = JoyDeadZoneR;
            }
            else if (param == "31")//右边灵敏度X
            {
                JoySensXR++;
                JoySensXR = Math.Min(100, JoySensXR);
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX = JoySensXR;
            }
            else if (param == "32")//右边灵敏度Y
            {
                JoySensYR++;
                JoySensYR = Math.Min(100, JoySensYR);
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY = JoySensYR;
            }
            // The null-conditional call skips saving while no config manager exists, and the
            // increments above stay only in memory until one is set.
            _configManager?.UpdateConfig(SelGameConfig);
        }

        private void ExecuteNavigateStrCommand(string str)
        {
            //导航到指定页面
            MainWindowViewModel.GetInstance().NavigateTo(str);
        }

        //isShowBrustButtonBox

        public bool IsShowBrustButtonBox
        {
            // The setter returns early when the value is unchanged, so the view is only notified
            // of real changes.
            get { return isShowBrustButtonBox; }
            set
            {
                if (isShowBrustButtonBox == value)
                    return;
                isShowBrustButtonBox = value;
                RaisePropertyChanged(nameof(IsShowBrustButtonBox));
            }
        }

        /// <summary>
        /// 宏配置
        /// </summary>
        public bool IsShowMacroButtonBox
        {
            get { return isShowMacroButtonBox; }
            set
            {
                if (isShowMacroButtonBox == value)
                    return;
                isShowMacroButtonBox = value;
                RaisePropertyChanged(nameof(IsShowMacroButtonBox));
            }
        }

        #endregion

        #region

        public ThemeModel ThemeModel
        {
            get { return themeModel; }
            set
            {
                // object.Equals treats the same reference, or two nulls, as equal, so assigning
                // the current theme again raises no notification.
                if (object.Equals(themeModel, value))
                    return;
                themeModel = value;

                RaisePropertyChanged(nameof(ThemeModel));
            }
        }

        #endregion

        #region 当前配置 首次选择手柄启用一次
        /// <summary>
        /// 当前配置
        /// </summary>
        public GameConfig SelGameConfig
        {
            get { return selGameConfig; }
            set
            {
                // Assigning the same reference again skips everything below, including the
                // consistency check.
                if (object.Equals(selGameConfig, value))
                    return;
                selGameConfig = value;

                // Change notifications are raised for every command bound to the config, so the
                // view reads them again against the new SelGameConfig.
                OnPropertyChanged(nameof(SettingCommand));
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(DragCompletedCommand));
                OnPropertyChanged(nameof(DragRightPoint2CompletedCommand));
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(SliderDragCompletedCommand));
                OnPropertyChanged(nameof(PointSliderDragCompletedCommand));
                OnPropertyChanged(nameof(OpenKeySettingCommand));
                OnPropertyChanged(nameof(JoyKeySettingCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyDirectLeftCmd));
                OnPropertyChanged(nameof(JoyDirectRightCmd));
                OnPropertyChanged(nameof(JoystickRoundTypeCmd));

                // The whole config is serialized to JSON for the log on every real change, even
                // when no controller is connected.
                FLog.d("Switch SelGameConfig---2:" + JsonConvert.SerializeObject(selGameConfig));
                //切换配置
                if (SelGameConfig != null && SelGameConfig?.Config != null && UniqueData.IsConnected)
                {
                    // A config without a random bean gets a new one here, so the Random reads
                    // below and in CheckConsistencyAsync do not hit a null bean.
                    if (SelGameConfig.Config.ConfigRandomBean == null)
                    {
                        SelGameConfig.Config.ConfigRandomBean = new ConfigRandomBean();
                    }
                    FLog.d($"选择配置ID:{SelGameConfig.GPCfgId} 实际配置配置：{UniqueData.SelFDGDeviceInfo.SelCfgId}");
                    var vm = MainWindowViewModel.GetInstance();
                    // Random is formatted as at least two uppercase hex digits; for example, 26 is
                    // shown as "1A".
                    vm.LocalRandomId = selGameConfig.Config.ConfigRandomBean.Random.ToString("X2");
                    vm.GamepadCFGID = selGameConfig.GPCfgId;
                    // While HandleUserSelectionAsync has the mask up, it sets SelGameConfig
                    // itself, and this check prevents a second reconciliation from starting.
                    if (!MainWindowViewModel.GetInstance().IsShowMask)
                    {
                        // The task is started but not awaited, so the setter returns before the
                        // check finishes.
                        CheckConsistencyAsync().ConfigureAwait(false);
                    }
                }


                RaisePropertyChanged("SelGameConfig");
            }
        }
        #endregion

        Object consistencyLock = new object();
        #region 启动检测配置一致性

        /// <summary>
        /// Reconciles the selected config with the device. When GPCfgId is 0 or more, the config is
        /// linked to an onboard slot and the device's data takes priority. Otherwise the local
        /// config is written to the device. It returns false when no tip is needed, no config is
        /// selected, a check is already running, or the local apply fails; it returns true when it
        /// reaches the end, including after a caught exception.
        /// </summary>
        public async Task<bool> CheckConsistencyAsync()
        {            
            //获取配置 不同提示
            var isNeedTip = ConfigManager.IsNeedTip();
            if (!isNeedTip || SelGameConfig == null)
            {

                return false;
            }
            // This flag is the only re-entry guard. A nested call, such as the one caused by
            // restoring SelGameConfig on failure below, returns false at this point because the
            // flag is still set.
            if (IsCheckingConsistance)
            {
                return false;
            }

            IsCheckingConsistance = true;
            // BeginInvoke queues the loading indicator on the UI thread without waiting for it, so
            // the check can carry on from a background thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(true);
            }));

            try
            {
                int CurrentGamepadCFGID = SelGameConfig.GPCfgId;
                bool isAssociate = CurrentGamepadCFGID >= 0;

                if (isAssociate)
                {
                    // Any pending ApplyDelayTime is waited out once, and then reset to 0 so that
                    // later checks do not wait again.
                    await Task.Run(async () =>
                    {
                        if (GlbConstant.ApplyDelayTime > 0)
                        {
                            await Task.Delay(GlbConstant.ApplyDelayTime).ContinueWith(t =>
                            {
                                GlbConstant.ApplyDelayTime = 0;
                            }).ConfigureAwait(false);
                        }
                    }).ConfigureAwait(false);

                    LocalIndexViewModel vm = LocalIndexViewModel.GetInstance();
                    // This loop waits with no limit until LocalIndexViewModel has an instance,
                    // polling every 20 ms.
                    while (vm == null)
                    {
                        vm = LocalIndexViewModel.GetInstance();
                        await Task.Delay(20);
                    }

                    //以板载为主进行数据更新 完成了配置更新
                    await _configManager.ConsistencyService.SwitchConfig().ConfigureAwait(false);
                }
                else
                {

                    if (SelGameConfig == null)
                    {
                        UpdateLoading(false);
                        return false;
                    }
                    //以本地为主
                    FlashConfigStatus.IsOperating = true;
                    UpdateLoading(true);

                    FLog.d("写入本地随机数：" + SelGameConfig.Config.ConfigRandomBean.Random);
                    // The saved, last and last-saved references are all set to the local config
                    // before it is sent, so the manager treats it as the current baseline.
                    _configManager.SetCurrentSavedConfig(SelGameConfig);
                    _configManager.SetLastConfig(SelGameConfig);
                    _configManager.SetLastSavedConfig(SelGameConfig);
                    //应用配置到板载的操作
                    GamePadConfigService.ApplyConfig(0, SelGameConfig.Config, UniqueData.SelFDGDeviceInfo.SelCfgId);
                    // The loop polls up to 600 times at 10 ms, about 6 seconds, for the device to
                    // confirm the apply.
                    int LoopTimes = 600;
                    while (LoopTimes > 0 && !ServiceStatus.IsApplyConfigSuccess)
                    {
                        await Task.Delay(10).ConfigureAwait(false);
                        LoopTimes--;
                    }

                    FLog.d("LoopTimes:" + LoopTimes + " ServiceStatus.IsApplyConfigSuccess" + ServiceStatus.IsApplyConfigSuccess);

                    // On timeout or no confirmation, the previous selection is restored through
                    // the setter. Because IsCheckingConsistance is still true, the nested check it
                    // starts exits at once, and the UI data is rebuilt from the restored config.
                    if ((LoopTimes <= 0) || !ServiceStatus.IsApplyConfigSuccess)
                    {
                        ///目前依旧存在发送不过去导致板载未重启的情况
                        FLog.d("CheckConsistencyAsync____SelGameConfig_aaaa");
                        SelGameConfig = LastSelGameConfig;
                        InitUIData();
                        UpdateLoading(false);
                        return false;
                    }

                    // The wait for LocalIndexViewModel here is bounded at 50 polls of 20 ms, about
                    // 1 second. The GetInstance call below still runs if no instance appeared by
                    // then.
                    LoopTimes = 50;
                    LocalIndexViewModel vm = LocalIndexViewModel.GetInstance();
                    while (vm == null && LoopTimes > 0)
                    {
                        vm = LocalIndexViewModel.GetInstance();
                        await Task.Delay(20);
                        LoopTimes--;
                    }

                    //保存关联数据到数据库
                    LocalIndexViewModel.GetInstance().gameConfigDb.UpdateAssociatedConfig(UniqueData.SelFDGDeviceInfo.SelCfgId, SelGameConfig.LocalCfgId);
                    //更新随机数
                    MainWindowViewModel.GetInstance().GamepadCFGID = UniqueData.SelFDGDeviceInfo.SelCfgId;
                    MainWindowViewModel.GetInstance().LocalRandomId = (SelGameConfig.Config.ConfigRandomBean.Random).ToString("X2");
                    MainWindowViewModel.GetInstance().GamepadRandomId = (SelGameConfig.Config.ConfigRandomBean.Random).ToString("X2");

                }
            }
            catch (Exception ex)
            {
                FLog.d("Exception in CheckConsistencyAsync: " + ex.Message);
            }
            finally
            {
                IsCheckingConsistance = false;
                // Unlike the BeginInvoke at the start, Invoke blocks until the UI thread has
                // hidden the consistency indicator.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(false);
                }));
                FlashConfigStatus.IsOperating = false;
                UpdateLoading(false);
            }
            // This line is reached only when the try block finishes or an exception is caught.
            // Early returns skip it, so a failed apply leaves LastSelGameConfig pointing at the
            // previous config.
            LastSelGameConfig = selGameConfig;
            return true;
        }

        #endregion

        #region 手柄断开连接时配置选择自动弹窗处理
        /// <summary>
        /// 处理判断是否连接手柄来弹出配置选择窗口
        /// </summary>
        public async Task ExecuteGamepadConfigSelAsync()
        {
            FLog.d("ExecuteGamepadConfigSelAsync:" + IsOpenGamepadSelWindow);
            // If the selection window is already open, the call returns at once, so only one
            // dialog is shown at a time.
            if (IsOpenGamepadSelWindow)
                return;
            // The dialog is held back by polling every 50 ms until the splash advertisement is no
            // longer showing.
            while (SplashAdvertiseViewModel.SplashAdvertiseShowing)
                await Task.Delay(50);//等待广告结束

            IsOpenGamepadSelWindow = true;
            var isClose = false;
            // ShowDialog blocks inside the dispatcher call until the window closes, so the code
            // below runs only after the user has finished with the dialog. CloseRequest from the
            // view model closes the window.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IsFirstLoading = false;
                var View = App.Container.Resolve<GamepadConfigSel>();
                var viewModel = new GamepdConfigSelViewModel();
                View.DataContext = viewModel;
                viewModel.CloseRequest += () =>
                {
                    View?.Close();
                };
                View.Owner = Application.Current.MainWindow;
                View.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                View.ShowDialog();
            });

            // 调用处理用户选择逻辑的方法
            var isSuccess = await HandleUserSelectionAsync(isClose).ConfigureAwait(false);

            // The flag is cleared before a possible retry, so the call below passes the re-entry
            // guard and opens the window again.
            IsOpenGamepadSelWindow = false;
            if (!isSuccess)
            {
                // After a failed reconciliation the method calls itself without awaiting, so the
                // window reopens while this call completes.
                ExecuteGamepadConfigSelAsync();
            }
        }

        /// <summary>
        /// Returns true when no controller is connected, because there is nothing to reconcile.
        /// Otherwise it returns true after the onboard branch finishes without an exception, or in
        /// the local branch only if the device confirmed the apply. Any exception is logged and
        /// leaves the result false, which makes the caller reopen the window.
        /// </summary>
        private async Task<bool> HandleUserSelectionAsync(bool isClose = false)
        {
            if (!UniqueData.IsConnected)
                return true;
            if (isClose)
                return true;
            bool result = false;
            // Raising the mask stops the SelGameConfig setter from starting CheckConsistencyAsync
            // while this method changes the selection.
            MainWindowViewModel.GetInstance().IsShowMask = true;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(true);
            }));
            //以板载为主
            try
            {
                // The consistency service decides whether the device's copy or the local copy
                // wins.
                var IsUseGamepadBranch = _configManager.ConsistencyService.IsGamepadBranch();
                if (IsUseGamepadBranch)
                {
                    //以板载为主
                    FLog.d("以板载为主");

                    int CurrentGamepadCFGID = 0;
                    // Only the first ID in GPCfgIds is used. If the list is null or empty, slot 0
                    // is read.
                    if (SelGameConfig.GPCfgIds != null)
                    {
                        foreach (var id in SelGameConfig.GPCfgIds)
                        {
                            CurrentGamepadCFGID = id;
                            break;
                        }
                    }
                    // When the device returns a config, it replaces the local Config. A new
                    // ConfigManager is then built around the updated selection and written to the
                    // database; a null read leaves the local config as it is.
                    ReadTmpGameConfig = await gameConfigDb.ReadGamepadConfigCBAsync(CurrentGamepadCFGID).ConfigureAwait(false);
                    if (ReadTmpGameConfig != null)
                    {
                        //更新本地
                        SelGameConfig.Config = ReadTmpGameConfig.Config;
                        _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);
                        //数据库更新  记录配置
                        LocalIndexViewModel.GetInstance().gameConfigDb?.UpdateGameConfigById(SelGameConfig);
                    }

                    FLog.d("结束读取板载");
                    result = true;
                }
                else
                {
                    FLog.d("以本地为主");
                    // Devices without the new LED configuration are given up to 20 polls of 500
                    // ms, about 10 seconds, to finish reading their config, plus a fixed 500 ms,
                    // before anything is written.
                    if (!LibCommon.Utils.GamePadVersionUtils.IsSupportNewLedConfig(UniqueData.SelFDGDeviceInfo))
                    {
                        int countTimes = 20;
                        while (!UniqueData.IsReadingGamepadConfigSuccess && countTimes > 0)
                        {
                            countTimes--;
                            await Task.Delay(500).ConfigureAwait(false);
                        }
                        await Task.Delay(500).ConfigureAwait(false);
                    }
                    FLog.d("写入本地随机数：" + SelGameConfig.Config.ConfigRandomBean.Random);
                    GamePadConfigService.ApplyConfig(0, SelGameConfig.Config, SelGameConfig.GPCfgId);
                    // The apply confirmation is polled up to 120 times at 50 ms, about 6 seconds,
                    // and the final flag value becomes the result.
                    int times = 120;
                    while (!ServiceStatus.IsApplyConfigSuccess && times > 0)
                    {
                        times--;
                        await Task.Delay(50);
                    }
                    result = ServiceStatus.IsApplyConfigSuccess;
                }
                // The baseline references and the UI are refreshed in both branches, even when the
                // local apply was not confirmed.
                _configManager.SetCurrentSavedConfig(SelGameConfig);
                _configManager.SetLastConfig(SelGameConfig);
                _configManager.SetLastSavedConfig(SelGameConfig);
                InitUIData();
            }
            catch (Exception ex)
            {
                FLog.d("Exception in HandleUserSelectionAsync: " + ex.Message);
            }
            finally
            {
                // The mask and both loading indicators are cleared on every path out of the try,
                // including after an exception.
                MainWindowViewModel.GetInstance().IsShowMask = false;
                MainWindowViewModel.GetInstance().Loadding(false);
                MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(false);
            }
            return result;
        }
        #endregion

        #region WS配置随机数配置冲突处理

        /// <summary>
        /// 提取单词板载WS随机数获取
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ProcessConsistency()
        {
            // Holds the last slot that was overwritten; it is written in the loop but not read
            // afterwards.
            int lastConfigId = -1;

            ConfigCounter[] configRandoms;
            configRandoms = await ConfigService.ReadAllRandomID();

            // Conflicts are only resolved when the device reports exactly four counters and at
            // least four local configs exist. Otherwise the method does nothing and still returns
            // true.
            if (configRandoms.Length == 4 && gameConfigDb.gameConfigLs.Count >= 4)
            {
                //配置冲突直接走上面的检查方法直接使用固件配置覆盖本地批量操作先判断实际设置的随机数是否和固件返回的随机数一致
                int configId = 0;
                for (; configId < configRandoms.Length; configId++)
                {

                    // Each device slot index is matched to the local config whose GPCfgId is that
                    // index, and slots with no match are skipped.
                    GameConfig currentConfigItem = gameConfigDb.gameConfigLs.FirstOrDefault(t => t.GPCfgId == configId);
                    if (currentConfigItem != null)
                    {
                        //大于则冲突进行更新
                        bool isConflict = configRandoms[configId].Value > currentConfigItem.Config.ConfigRandomBean.Random;

                        FLog.d($"检测是否冲突：{configId}_" + isConflict);
                        if (isConflict)
                        {
                            var res = await UpdateConfigByGamepadId(currentConfigItem);
                            lastConfigId = configId;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 根据ID更新配置到数据库
        /// </summary>
        /// <param name="cfgInfo"></param>
        /// <returns></returns>
        public async Task<bool> UpdateConfigByGamepadId(GameConfig cfgInfo)
        {
            // The device slot is read by the config's GPCfgId. The local Config is replaced and
            // saved only if the read returns data, and the method returns true either way.
            int CurrentGamepadCFGID = cfgInfo.GPCfgId;
            FLog.d("配置冲突处理，配置ID：" + CurrentGamepadCFGID);
            ReadTmpGameConfig = await gameConfigDb.ReadGamepadConfigCBAsync(CurrentGamepadCFGID).ConfigureAwait(false);
            if (ReadTmpGameConfig != null)
            {
                //更新本地
                cfgInfo.Config = ReadTmpGameConfig.Config;
                //数据库更新
                FLog.d("ConfigManager UpdateGameConfigs");
                gameConfigDb.UpdateGameConfigs(cfgInfo);
            }
            return true;
        }

        /// <summary>
        /// 推送配置到手柄
        /// </summary>
        /// <returns></returns>
        public async Task<bool> UpdateConfigToGamepad()
        {
            //先初始化原配置数据

            MainWindowViewModel.GetInstance().UpdateLoading(true);
            // The UI is rebuilt from the current selection before the push, while the loading
            // overlay is already shown.
            InitUIData();
            //进行数据更新到固件然后通过重置生效
            if (!LibCommon.Utils.GamePadVersionUtils.IsSupportNewLedConfig(UniqueData.SelFDGDeviceInfo))
            {
                int countTimes = 20;
                while (!UniqueData.IsReadingGamepadConfigSuccess && countTimes > 0)
                {
                    countTimes--;
                    await Task.Delay(500).ConfigureAwait(false);
                }
                await Task.Delay(500).ConfigureAwait(false);
            }
            // With no selected config, the overlay is hidden and false is returned before anything
            // is sent to the device.
            if (SelGameConfig == null)
            {
                MainWindowViewModel.GetInstance().UpdateLoading(false);
                return false;
            }
            GamePadConfigService.ApplyConfig(0, SelGameConfig.Config, SelGameConfig.GPCfgId);
            // The confirmation is polled for about 6 seconds, but the result is not checked. The
            // baseline references and the database are updated, and true is returned, whether or
            // not the device confirmed.
            int times = 120;
            while (!ServiceStatus.IsApplyConfigSuccess && times > 0)
            {
                times--;
                await Task.Delay(50);
            }
            _configManager.SetCurrentSavedConfig(SelGameConfig);
            _configManager.SetLastConfig(SelGameConfig);
            _configManager.SetLastSavedConfig(SelGameConfig);
            FLog.d("UpdateConfigToGamepad UpdateGameConfigs");
            //数据库更新
            gameConfigDb.UpdateGameConfigs(SelGameConfig);
            MainWindowViewModel.GetInstance().UpdateLoading(false);

            return true;
        }
        #endregion

        #region 手柄UI模型数据
        /// <summary>
        /// 默认还原功能一起去处理
        /// </summary>
        public GamePadUIModel GamePadUIModel
        {
            get { return _gamepadUIModel; }
            set
            {
                if (object.Equals(_gamepadUIModel, value))
                    return;
                _gamepadUIModel = value;
                OnPropertyChanged(nameof(GamePadUIModel));
            }
        }

        #endregion

        #region SubPage 首页

        public int SelectedMainTabIndex
        {
            get => _selectedMainTabIndex;
            set
            {
                // Each real tab change saves the flash config through the manager, if one exists,
                // and shows the reverter on every tab except the first.
                if (_selectedMainTabIndex == value) return;
                _selectedMainTabIndex = value;
                FLog.d("SelectedMainTabIndex:" + SelectedMainTabIndex);
                RaisePropertyChanged(nameof(SelectedMainTabIndex));
                //切换将配置渐进到存储区?
                _configManager?.SaveFlashConfig();

                if (_selectedMainTabIndex == 0)
                    ConfigViewReverterVisibility = Visibility.Hidden;
                else
                    ConfigViewReverterVisibility = Visibility.Visible;
            }
        }



        public Visibility ConfigViewReverterVisibility
        {
            get { return _ConfigViewReverterVisibility; }
            set
            {
                if (_ConfigViewReverterVisibility == value)
                    return;
                _ConfigViewReverterVisibility = value;
                RaisePropertyChanged(nameof(ConfigViewReverterVisibility));
            }
        }
        #endregion

        #region  Page Buttuns

        /// <summary>
        /// 马达实时
        /// </summary>
        public bool IsMotorMainSwitch
        {
            get { return isMotorMainSwitch; }
            set
            {
                if (isMotorMainSwitch == value)
                    return;
                isMotorMainSwitch = value;
                // The main switch and its status text change only when both a config and the info
                // object exist. The backing field is updated even when they are missing.
                if (SelGameConfig != null && GamepadConfigInfo != null)
                {
                    SelGameConfig.Config.TriggerMapping.MainSwitch = isMotorMainSwitch;
                    GamepadConfigInfo.TriggerStatus = SelGameConfig.Config.TriggerMapping.MainSwitch ? StrResources.Open : StrResources.Close;
                }
                RaisePropertyChanged(nameof(IsMotorMainSwitch));
            }
        }


        /// <summary>
        /// This setter writes the same MainSwitch as IsMotorMainSwitch, but also refreshes the
        /// trigger page and saves the config through the manager.
        /// </summary>
        public bool TriggerMotorMainSwitch
        {
            get { return _triggerMotorMainSwitch; }
            set
            {
                if (_triggerMotorMainSwitch == value)
                    return;
                _triggerMotorMainSwitch = value;

                if (SelGameConfig != null && GamepadConfigInfo != null)
                {
                    SelGameConfig.Config.TriggerMapping.MainSwitch = _triggerMotorMainSwitch;
                    GamepadConfigInfo.TriggerStatus = SelGameConfig.Config.TriggerMapping.MainSwitch ? StrResources.Open : StrResources.Close;
                    TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    _configManager?.UpdateConfig(SelGameConfig);
                }
                RaisePropertyChanged(nameof(TriggerMotorMainSwitch));
            }
        }

        #endregion

        #region 隐藏编辑框
        /// <summary>
        /// 编辑框处理
        /// </summary>
        public bool IsFocusConfigNameTextBox
        {
            get { return isFocusConfigNameTextBox; }
            set
            {
                if (isFocusConfigNameTextBox == value)
                    return;
                isFocusConfigNameTextBox = value;
                RaisePropertyChanged(nameof(IsFocusConfigNameTextBox));
            }
        }

        /// <summary>
        /// 配置名称
        /// </summary>
        public string SelectedConfigNameText
        {
            get { return selectedConfigNameText; }
            set
            {
                // An ordinal comparison means that a change in letter case alone counts as a new
                // name and raises a notification.
                if (string.Equals(selectedConfigNameText, value, StringComparison.Ordinal))
                    return;
                selectedConfigNameText = value;
                RaisePropertyChanged(nameof(SelectedConfigNameText));
            }
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                if (string.Equals(imagePath, value, StringComparison.Ordinal))
                    return;
                imagePath = value;
                RaisePropertyChanged(nameof(ImagePath));
            }
        }
        #endregion

        #region 配置管理相关
        /// <summary>
        /// 打开配置列表Popupx
        /// </summary>
        public bool IsOpenPopupCfgListBox
        {
            get { return isOpenPopupCfgListBox; }
            set
            {
                if (isOpenPopupCfgListBox == value)
                    return;
                isOpenPopupCfgListBox = value;
                RaisePropertyChanged(nameof(IsOpenPopupCfgListBox));
            }
        }
        #endregion

        #region 震动刹车配置相关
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
                RaisePropertyChanged(nameof(Scale));
                // This reads SelGameConfig.Config, so SelGameConfig must be set before Scale is
                // assigned. The value is written to both triggers, then the trigger page is
                // refreshed and the config is saved.
                if (SelGameConfig.Config != null)
                {
                    SelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Scale = scale;
                    SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Scale = scale;
                    TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    _configManager?.UpdateConfig(SelGameConfig);
                }
            }
        }

        public int Filter
        {
            get { return filter; }
            set
            {
                if (filter == value)
                    return;
                filter = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(Filter));

                // Filter is mirrored to both triggers' LineGear in the same way as Scale, with the
                // same need for SelGameConfig to be set first.
                if (SelGameConfig.Config != null)
                {
                    SelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Filter = filter;
                    SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter = filter;
                    TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                    _configManager?.UpdateConfig(SelGameConfig);
                }
            }
        }
        #endregion

        #region 按键设置相关
        /// <summary>
        /// 按键码列表
        /// </summary>
        public List<KeyMappingBean> ExtKeys
        {
            get { return extKeys; }
            set
            {
                // Only replacing the whole list raises a notification here; adding to or removing
                // from the existing list does not.
                if (object.Equals(extKeys, value))
                    return;
                extKeys = value;
                RaisePropertyChanged(nameof(ExtKeys));
            }
        }

        public List<KeyMappingBean> FrontKeys
        {
            get { return frontKeys; }
            set
            {
                if (object.Equals(frontKeys, value))
                    return;
                frontKeys = value;
                RaisePropertyChanged(nameof(FrontKeys));
            }
        }

        public List<KeyMappingBean> SideKeys
        {
            get { return sideKeys; }
            set
            {
                if (object.Equals(sideKeys, value))
                    return;
                sideKeys = value;
                RaisePropertyChanged(nameof(SideKeys));
            }
        }

        /// <summary>
        /// CZExtKeyList
        /// </summary>
        public ObservableCollection<KeyMappingBean> CZExtKeyList
        {
            get { return czExtKeyList; }
            set
            {
                // The setter notifies only when a different collection is assigned. Changes to
                // items inside it are reported by the ObservableCollection itself.
                if (object.Equals(czExtKeyList, value))
                    return;
                czExtKeyList = value;
                OnPropertyChanged(nameof(CZExtKeyList));
            }
        }

        /// <summary>
        /// MS按键额外键码
        /// </summary>
        public ObservableCollection<KeyMappingBean> MsExtKeyList
        {
            get { return msExtKeyList; }
            set
            {
                if (object.Equals(msExtKeyList, value))
                    return;
                msExtKeyList = value;
                OnPropertyChanged(nameof(MsExtKeyList));
            }
        }
        #endregion
    }
}
