/*
 * Keeps the selected game configuration in step with the connected gamepad, and lets the UI change
 * single settings in small steps. Setting SelGameConfig builds a new ConfigManager and, unless the
 * mask is shown, starts CheckConsistencyAsync. That call either switches to the gamepad-linked
 * slot or writes the local config to the device and waits for the apply flag.
 * ExecuteGamepadConfigSelAsync shows a modal selection dialog and then runs
 * HandleUserSelectionAsync, which reads the onboard config or writes the local one. The dialog
 * opens again when that fails. ProcessConsistency and UpdateConfigByGamepadId compare slot random
 * IDs and pull changed slots into the local database. Many property setters write their value into
 * SelGameConfig and push it through _configManager.
 */
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Database;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.Dialog.Windwos;
using TorsaRa.ViewModels.GamePad.Config;
using TorsaRa.Views.Dialog.Windwos;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using TorsaRa.Assets.Localization.Language;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using Path = System.IO.Path;
using System.ComponentModel;

namespace TorsaRa.ViewModels.GamePad;

public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
{
	#region p16

	/// <summary>
	/// Steps one setting up by one, chosen by a numeric string from the view, and stops at that
	/// setting's upper limit. After any branch, including an unknown param, the whole SelGameConfig
	/// is pushed through _configManager when one exists.
	/// </summary>
	private void ExecuteAddCommand(string param)
    {
        if (param == "0")
        {
            // Scale stops at 100 and Filter at 255. Their setters copy the value into both
            // triggers' LineGear.
            if (Scale < 100) Scale++;
        }
        else if (param == "1")
        {
            if (Filter < 255) Filter++;
        }
        else if (param == "2")
        {
            if (SelGameConfig.Config.Basic.NewLedConfig.Light_scale < 100)
                SelGameConfig.Config.Basic.NewLedConfig.Light_scale++;
        }
        else if (param == "3")
        {
            if (SelGameConfig.Config.Basic.NewLedConfig.Loop_time < 100)
                SelGameConfig.Config.Basic.NewLedConfig.Loop_time++;
        }
        else if (param == "4")
        {
            // Only the right motor scale is checked against 100. The left motor is then set to the
            // same value, so both motors stay equal after each step.
            if (SelGameConfig.Config.Basic.Motor.RightMotor.Scale < 100)
            {
                SelGameConfig.Config.Basic.Motor.RightMotor.Scale++;
                SelGameConfig.Config.Basic.Motor.LeftMotor.Scale =
                    SelGameConfig.Config.Basic.Motor.RightMotor.Scale;
            }
        }
        else if (param == "5")
        {
            // The left zero value is capped at the smaller of 100 and Point1.X converted by
            // UIToGamepadData. For example, if the converted value is 40, ZeroValueL stops rising
            // at 40.
            int uiDistToControlnodeV = JoystickDataConvert.UIToGamepadData((int) Point1.X);
            int y = Math.Min(100, uiDistToControlnodeV);
            if (ZeroValueL < y)
                ZeroValueL++;
        }
        else if (param == "6")
        {
            // The right zero value uses GamepadToShowData on RPoint1.X for its cap, which is then
            // clamped to 100 in the same way.
            int uiDistToControlnodeV = JoystickDataConvert.GamepadToShowData(RPoint1.X);
            int y = Math.Min(100, uiDistToControlnodeV);
            if (ZeroValueR < y)
                ZeroValueR++;
        }
        else if (param == "7")
        {
            if (MotionSensity < 100)
                MotionSensity += 1;
        }
        else if (param == "8")
        {
            if (MotionZeroValue < 100)
                MotionZeroValue += 1;
        }
		else if(param == "9")
		{
			// The limit test uses the truncated int MotionSensityX, not the float. For example,
			// SensX 29.5 shows 29, passes the check, and becomes 30.5, with MotionSensityX then
			// 30.
			if (MotionSensityX < 30)
			{
				SelGameConfig.Config.MotionMapping.SensX += 1;
                // Rounding to two decimals keeps the stored float at no more than two fractional
                // digits after the step. The value shown in the UI is its truncated integer part.
                SelGameConfig.Config.MotionMapping.SensX = (float)Math.Round((double)SelGameConfig.Config.MotionMapping.SensX,2);
				MotionSensityX = (int)SelGameConfig.Config.MotionMapping.SensX;
			}
		}
		else if(param == "10")
		{
			if (MotionSensityY < 30)
			{
				SelGameConfig.Config.MotionMapping.SensY += 1;
				SelGameConfig.Config.MotionMapping.SensY = (float)Math.Round((double)SelGameConfig.Config.MotionMapping.SensY,2);
				MotionSensityY = (int)SelGameConfig.Config.MotionMapping.SensY;
			}
		}
        else if (param == "20")
        {
            // Here the value is raised first and then clamped. A value of 100 becomes 101 and goes
            // back to 100, so the config field never exceeds 100. The same pattern is used for the
            // other joystick steps down to the right stick Y sensitivity.
            JoyDeadZoneL++;
            JoyDeadZoneL = Math.Min(100, JoyDeadZoneL);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone = JoyDeadZoneL;
        }
        else if (param == "21")
        {
            JoySensXL++;
            JoySensXL = Math.Min(100, JoySensXL);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX = JoySensXL;
        }
        else if (param == "22")
        {
            JoySensYL++;
            JoySensYL = Math.Min(100, JoySensYL);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY = JoySensYL;
        }
        else if (param == "30")
        {
            JoyDeadZoneR++;
            JoyDeadZoneR = Math.Min(100, JoyDeadZoneR);
            SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone = JoyDeadZoneR;
        }
        else if (param == "31")
        {
            JoySensXR++;
            JoySensXR = Math.Min(100, JoySensXR);
            SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX = JoySensXR;
        }
        else if (param == "32")
        {
            JoySensYR++;
            JoySensYR = Math.Min(100, JoySensYR);
            SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY = JoySensYR;
        }

        _configManager?.UpdateConfig(SelGameConfig);
    }

	/// <summary>
	/// The command is created on first access and cached in _NavigateStrCommand, so bindings always
	/// get the same instance.
	/// </summary>
	public DelegateCommand<string> NavigateStrCommand =>
		_NavigateStrCommand ?? (_NavigateStrCommand = new DelegateCommand<string>(ExecuteNavigateStrCommand));

	void ExecuteNavigateStrCommand(string str)
	{
		// Passes the bound string unchanged to the main window's navigation.
		MainWindowViewModel.GetInstance().NavigateTo(str);
	}

	public bool IsShowBrustButtonBox
	{
		get
		{
			return isShowBrustButtonBox;
		}
		set
		{
			if (isShowBrustButtonBox == value) return;

			isShowBrustButtonBox = value;
			RaisePropertyChanged(nameof(IsShowBrustButtonBox));
		}
	}

	//是否显示宏按键
	public bool IsShowMacroButtonBox
	{
		get
		{
			return isShowMacroButtonBox;
		}
		set
		{
			if (isShowMacroButtonBox == value) return;

			isShowMacroButtonBox = value;
			RaisePropertyChanged(nameof(IsShowMacroButtonBox));
		}
	}

	public ThemeModel ThemeModel
	{
		get
		{
			return themeModel;
		}
		set
		{
			// The static Equals copes with null on either side, so assigning null over null raises
			// no change.
			if (Equals(themeModel, value)) return;

			themeModel = value;
			RaisePropertyChanged(nameof(ThemeModel));
		}
	}

    /// <summary>
    /// 选中的游戏
    /// </summary>
    public GameConfig SelGameConfig
    {
        get
        {
            return selGameConfig;
        }
        set
        {
            if (Equals(selGameConfig, value))
            {
                return;
            }

            selGameConfig = value;

			// The change events for these command names go out before the new config is applied,
			// so bindings fetch the commands again and their handlers see the new selGameConfig.
			OnPropertyChanged(new PropertyChangedEventArgs("SettingCommand"));

			OnPropertyChanged(new PropertyChangedEventArgs("SubCommand"));
            OnPropertyChanged(new PropertyChangedEventArgs("AddCommand"));

			OnPropertyChanged(new PropertyChangedEventArgs("DragCompletedCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("DragRightPoint2CompletedCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("DragDeltaPoint1Command"));
			OnPropertyChanged(new PropertyChangedEventArgs("DragDeltaRightPoint1Command"));
			OnPropertyChanged(new PropertyChangedEventArgs("DragDeltaCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("DragDeltaRightPoint2Command"));
			OnPropertyChanged(new PropertyChangedEventArgs("AdjustCurveCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("AdjustRightCurveCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("SliderDragCompletedCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("PointSliderDragCompletedCommand"));

			OnPropertyChanged(new PropertyChangedEventArgs("OpenKeySettingCommand"));

			OnPropertyChanged(new PropertyChangedEventArgs("JoyKeySettingCommand"));
			OnPropertyChanged(new PropertyChangedEventArgs("JoyZoneEdgeCompletedCmd"));
			OnPropertyChanged(new PropertyChangedEventArgs("JoyDirectLeftCmd"));
			OnPropertyChanged(new PropertyChangedEventArgs("JoyDirectRightCmd"));
			OnPropertyChanged(new PropertyChangedEventArgs("JoystickRoundTypeCmd"));

            FLog.d("Local SelGameConfig---2:" + JsonConvert.SerializeObject(selGameConfig));
            // The checks below run only when both the config and its Config are non-null and a
            // device is connected. Otherwise the value is just stored and announced.
            if (SelGameConfig is {Config: { } } && UniqueData.IsConnected)
            {
#pragma warning disable CS8602 // 解引用可能出现空引用。
                // A missing random bean is created here, so the hex formatting below and the
                // consistency check can read Random.
                if (SelGameConfig.Config.ConfigRandomBean == null)
                {
                    SelGameConfig.Config.ConfigRandomBean = new ConfigRandomBean();
                }
#pragma warning restore CS8602 // 解引用可能出现空引用。

                _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);

#pragma warning disable CS8602 // 解引用可能出现空引用。
                // "X2" writes an integer as at least two upper-case hex digits. For example, a
                // Random of 10 becomes "0A".
                MainWindowViewModel.GetInstance().LocalRandomId = selGameConfig.Config.ConfigRandomBean.Random.ToString("X2");
#pragma warning restore CS8602 // 解引用可能出现空引用。
                MainWindowViewModel.GetInstance().GamepadCFGID = selGameConfig.GPCfgId;
                if (!MainWindowViewModel.GetInstance().IsShowMask)
                {
                    // The check is started without being awaited, so the setter raises its own
                    // change and returns while the check goes on.
                    CheckConsistencyAsync().ConfigureAwait(false);
                }
            }
            RaisePropertyChanged(nameof(SelGameConfig));
        }
    }

    //异步方法：更改手柄状态
    public async Task<bool> CheckConsistencyAsync()
    {
        // Returns false without work when ConfigManager reports no tip is needed, when no config
        // is selected, or when a check is already running. Only the path that finishes its work
        // stores LastSelGameConfig and returns true, and this also happens after a caught
        // exception.
        bool isNeedTip = ConfigManager.IsNeedTip();

        if (!isNeedTip || SelGameConfig == null)
        {
            return false;
        }

        if (IsCheckingConsistance)
        {
            return false;
        }

        // The flag is set before any await and cleared in finally. A second call that arrives
        // meanwhile, including one from the SelGameConfig setter, stops at the guard above.
        IsCheckingConsistance = true;

        // BeginInvoke queues the loading indicator on the UI thread without waiting for it. The
        // matching hide in finally uses Invoke and waits.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(true);
        }));

        try
        {
            int CurrentGamepadCFGID = SelGameConfig.GPCfgId;

            // A non-negative GPCfgId means the config is tied to a gamepad slot. Only then is the
            // slot switched; otherwise the local config is written to the device.
            bool isAssociate = CurrentGamepadCFGID>=0;
            if (isAssociate)
            {
                // The pending apply delay runs on a pool thread. The continuation resets
                // ApplyDelayTime to 0, so the delay is waited only once.
                await Task.Run(async () =>
                {
                    if (GlbConstant.ApplyDelayTime > 0)
                    {
                        UpdateLoading(true);
                        await Task.Delay(GlbConstant.ApplyDelayTime).ContinueWith(t =>
                        {
                            GlbConstant.ApplyDelayTime = 0;
                        }).ConfigureAwait(false);
                    }
                }).ConfigureAwait(false);

                LocalIndexViewModel locViewModel = LocalIndexViewModel.GetInstance();
                // Polls every 20 ms with no limit until the local index view model exists.
                while (locViewModel is null)
                {
                    locViewModel = LocalIndexViewModel.GetInstance();
                    await Task.Delay(20);
                }


                // Awaited, so the finally block clears the loading state only after the switch
                // returns.
                await _configManager.ConsistencyService.SwitchConfig().ConfigureAwait(false);
            }
            else
            {
                if (SelGameConfig == null)
                {
#pragma warning disable CS8625
                    UpdateLoading(false);
#pragma warning restore CS8625
                    return false;
                }

                FlashConfigStatus.IsOperating = true;

#pragma warning disable CS8625 // 无法将 null 字面量转换为非 null 的引用类型。
                UpdateLoading(true);
#pragma warning restore CS8625 // 无法将 null 字面量转换为非 null 的引用类型。

                FLog.d("写入本地随机数：" + SelGameConfig.Config.ConfigRandomBean.Random);

                // The same config becomes the current, last and last-saved baseline before it is
                // written. Later comparisons then start from this state.
                _configManager.SetCurrentSavedConfig(SelGameConfig);
                _configManager.SetLastConfig(SelGameConfig);
                _configManager.SetLastSavedConfig(SelGameConfig);

                GamePadConfigService.ApplyConfig(FDGComPtoActionParams.Default, SelGameConfig.Config,
                    UniqueData.SelFDGDeviceInfo.SelCfgId);

                // Waits up to 600 × 10 ms, about six seconds, for the device to report a
                // successful apply.
                int LoopTimes = 600;
                while (LoopTimes > 0 && !ServiceStatus.IsApplyConfigSuccess)
                {
                    await Task.Delay(10).ConfigureAwait(false);
                    LoopTimes--;
                }

                FLog.d("LoopTimes:" + LoopTimes + " ServiceStatus.IsApplyConfigSuccess" +
                       ServiceStatus.IsApplyConfigSuccess);

                if (LoopTimes <= 0 || !ServiceStatus.IsApplyConfigSuccess)
                {
                    FLog.d("CheckConsistencyAsync____SelGameConfig_aaaa");
                    // On timeout or failure the previous selection is restored through the setter,
                    // the UI is rebuilt, and false is returned. The finally block still runs, but
                    // LastSelGameConfig is not updated.
                    SelGameConfig = LastSelGameConfig;
                    InitUIData();
                    UpdateLoading(false);
                    return false;
                }

                LoopTimes = 50;
                LocalIndexViewModel locViewModel = LocalIndexViewModel.GetInstance();
                // This wait is bounded to 50 × 20 ms. The database call below reads GetInstance
                // again.
                while (locViewModel is null && LoopTimes > 0)
                {
                    locViewModel = LocalIndexViewModel.GetInstance();
                    await Task.Delay(20);
                    LoopTimes--;
                }

                // Stores in the database that the device's selected slot now holds this local
                // config.
                LocalIndexViewModel.GetInstance().gameConfigDb.UpdateAssociatedConfig(
                    UniqueData.SelFDGDeviceInfo.SelCfgId, SelGameConfig.LocalCfgId);

                MainWindowViewModel.GetInstance().GamepadCFGID = UniqueData.SelFDGDeviceInfo.SelCfgId;
                // After a successful write, the local and gamepad random IDs shown are set to the
                // same hex value.
                MainWindowViewModel.GetInstance().LocalRandomId = SelGameConfig.Config.ConfigRandomBean.Random.ToString("X2");
                MainWindowViewModel.GetInstance().GamepadRandomId = SelGameConfig.Config.ConfigRandomBean.Random.ToString("X2");
            }
        }
        catch (Exception ex)
        {
            FLog.d("Exception in CheckConsistencyAsync: " + ex.Message);
        }
        finally
        {
            IsCheckingConsistance = false;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(false);
            }));

            FlashConfigStatus.IsOperating = false;

            UpdateLoading(false);
        }

        LastSelGameConfig = selGameConfig;

        return true;
    }

    /// <summary>
    /// Rebuilds _configManager from SelGameConfig, starts the selection flow without awaiting it,
    /// and returns true at once.
    /// </summary>
    private async Task<bool> PostValueToLocalArendGamepad(GameConfig cfgInfo)
    {
        _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);

        ExecuteGamepadConfigSelAsync().ConfigureAwait(false);

        return true;
    }

    /// <summary>
    /// 加载手柄配置选择和版本检查
    /// </summary>
    /// <returns></returns>
    public async Task ExecuteGamepadConfigSelAsync()
    {
        FLog.d("ExecuteGamepadConfigSelAsync:" + IsOpenGamepadSelWindow);
        // Stops a second dialog while one is open. The flag is cleared only after the user's
        // choice has been handled.
        if (IsOpenGamepadSelWindow)
        {
            return;
        }
        // Polls every 50 ms until the splash advertisement is no longer showing.
        while (SplashAdvertiseViewModel.SplashAdvertiseShowing)
        {
            await Task.Delay(50);
        }
        IsOpenGamepadSelWindow = true;

        bool isClose = false;
        // The dialog is resolved from the container and shown modally on the UI thread. Because
        // ShowDialog blocks, the awaited InvokeAsync finishes only after the dialog closes.
        await Application.Current.Dispatcher.InvokeAsync(new Action(() =>
        {
            IsFirstLoading = false;

            GamepadConfigSel View = IContainerProviderExtensions.Resolve<GamepadConfigSel>(App.Container);
            GamepdConfigSelViewModel viewModel = new();

            View.DataContext = viewModel;
            viewModel.CloseRequest += () => View?.Close();
            View.Owner = Application.Current.MainWindow;
            View.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            View.ShowDialog();
        }));

        // isClose is still false at this point, so the choice is always handled while a device is
        // connected.
        bool isSuccess = await HandleUserSelectionAsync(isClose).ConfigureAwait(false);
        IsOpenGamepadSelWindow = false;
        if (!isSuccess)
        {
            // A failed handling opens the dialog again through a new call that is not awaited.
            // This repeats until handling reports success.
            _ = ExecuteGamepadConfigSelAsync();
        }
    }

    private async Task<bool> HandleUserSelectionAsync(bool isClose = false)
    {
        // Returns true with nothing done when no device is connected, so the caller does not
        // reopen the dialog.
        if (!UniqueData.IsConnected)
        {
            return true;
        }
        if (isClose)
        {
            return true;
        }
        bool result = false;
        MainWindowViewModel.GetInstance().IsShowMask = true;
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(true);
        }));
        try
        {
            // ConsistencyService decides which side wins: the gamepad's onboard config or the
            // local one.
            bool IsUseGamepadBranch = _configManager.ConsistencyService.IsGamepadBranch();
            if (IsUseGamepadBranch)
            {
                FLog.d("以板载为主");
                int CurrentGamepadCFGID = 0;
                // Uses the first entry of GPCfgIds as the slot to read. If the list is null or
                // empty, slot 0 is read.
                if (SelGameConfig.GPCfgIds != null)
                {
                    foreach (int id in SelGameConfig.GPCfgIds)
                    {
                        CurrentGamepadCFGID = id;
                        break;
                    }
                }
                ReadTmpGameConfig = await gameConfigDb.ReadGamepadConfigCBAsync(CurrentGamepadCFGID).ConfigureAwait(false);
                if (ReadTmpGameConfig != null)
                {
                    // Only Config is replaced, not the SelGameConfig object, so the setter and its
                    // consistency check do not run. The manager is rebuilt so it holds the read
                    // config.
                    SelGameConfig.Config = ReadTmpGameConfig.Config;

                    _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);

                    LocalIndexViewModel.GetInstance().gameConfigDb?.UpdateGameConfigById(SelGameConfig);
                }
                FLog.d("结束读取板载");
                // The onboard branch reports success even when the read returned null.
                result = true;
            }
            else
            {
                FLog.d("以本地为主");
                // Devices without the new LED config support are given up to 20 × 500 ms to finish
                // reading their config, and then another 500 ms.
                if (!GamePadVersionUtils.IsSupportNewLedConfig(UniqueData.SelFDGDeviceInfo))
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
                GamePadConfigService.ApplyConfig(FDGComPtoActionParams.Default, SelGameConfig.Config,
                  SelGameConfig.GPCfgId);
                // Waits up to 120 × 50 ms, about six seconds. The result is whatever the apply
                // flag shows afterwards.
                int times = 120;
                while (!ServiceStatus.IsApplyConfigSuccess && times > 0)
                {
                    times--;
                    await Task.Delay(50);
                }
                result = ServiceStatus.IsApplyConfigSuccess;
            }
            // Both branches finish by taking SelGameConfig as the saved baseline and rebuilding
            // the UI. An exception before result is set leaves it false.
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
            // Always removes the mask and both loading indicators, even after an exception.
            MainWindowViewModel.GetInstance().IsShowMask = false;
            MainWindowViewModel.GetInstance().Loadding(false);
            MainWindowViewModel.GetInstance().ConsistencyUpdateLoading(false);
        }

        return result;
    }

    /// 配置一致性处理
    public async Task<bool> ProcessConsistency()
    {
        int lastConfigId = -1;
        bool isConflict = false;

        // Runs the comparison only when exactly four counters are read and the local list has at
        // least four configs. Any other count skips straight to clearing IsSyncConfig.
        ConfigCounter[] configRandoms = await ConfigService.ReadAllRandomID();
        if (configRandoms.Length == 4 && gameConfigDb.gameConfigLs.Count >= 4)
        {
            for (int configId = 0; configId < configRandoms.Length; configId++)
            {
                // Slot index i is matched to the local config whose GPCfgId equals i. Slots with
                // no local config are skipped.
                GameConfig? currentConfigItem = gameConfigDb.gameConfigLs.FirstOrDefault(t => t.GPCfgId == configId);
                if (currentConfigItem == null)
                {
                    continue;
                }

                // A different counter Value and local Random means the slot changed on the device.
                // That slot is then read back into the local database while IsSyncConfig is set.
                isConflict = configRandoms[configId].Value != currentConfigItem.Config.ConfigRandomBean.Random;
                FLog.d($"手柄随机数：{configRandoms[configId].Value}_本地随机数：{currentConfigItem.Config.ConfigRandomBean.Random}");
                FLog.d($"配置冲突检测结果：配置ID：{configId}_是否冲突：{isConflict}");
                if (isConflict)
                {
                    UniqueData.IsSyncConfig = true;
                    bool res = await UpdateConfigByGamepadId(currentConfigItem);
                    lastConfigId = configId;
                }
            }
        }

        UniqueData.IsSyncConfig = false;
        // lastConfigId is set when any compared slot was in conflict and resynced.
        if (lastConfigId >= 0)
        {
            LocalIndexViewModel.GetInstance().UpdateGameConfigLists();
        }

        // Returns true whether or not any slot was in conflict.
        return true;
    }

    public async Task<bool> UpdateConfigByGamepadId(GameConfig cfgInfo)
    {
        // Reads the slot given by cfgInfo.GPCfgId and replaces cfgInfo.Config with what was read
        // before saving. When the read returns null, nothing changes and true is still returned.
        int CurrentGamepadCFGID = cfgInfo.GPCfgId;
        FLog.d("配置冲突处理，配置ID：" + CurrentGamepadCFGID);
        ReadTmpGameConfig = await gameConfigDb.ReadGamepadConfigCBAsync(CurrentGamepadCFGID).ConfigureAwait(false);
        if (ReadTmpGameConfig != null)
        {

            cfgInfo.Config = ReadTmpGameConfig.Config;
            FLog.d("ConfigManager UpdateGameConfigs");
            gameConfigDb.UpdateGameConfigs(cfgInfo);
        }


        return true;
    }

    public async Task<bool> UpdateConfigToGamepad()
    {
        // Shows loading, rebuilds the UI, and waits as in HandleUserSelectionAsync on devices
        // without new LED config support. Then it writes SelGameConfig to its GPCfgId slot.
        MainWindowViewModel.GetInstance().UpdateLoading(true);

        InitUIData();

        if (!GamePadVersionUtils.IsSupportNewLedConfig(UniqueData.SelFDGDeviceInfo))
        {
            int countTimes = 20;
            while (!UniqueData.IsReadingGamepadConfigSuccess && countTimes > 0)
            {
                countTimes--;
                await Task.Delay(500).ConfigureAwait(false);
            }
            await Task.Delay(500).ConfigureAwait(false);
        }

        if (SelGameConfig == null)
        {
            return false;
        }

        GamePadConfigService.ApplyConfig(FDGComPtoActionParams.Default, SelGameConfig.Config,
            SelGameConfig.GPCfgId);
        int times = 120;
        // After at most 120 × 50 ms the method goes on whether or not the apply flag was set. It
        // saves the baselines and the database copy and returns true.
        while (!ServiceStatus.IsApplyConfigSuccess && times > 0)
        {
            times--;
            await Task.Delay(50);
        }

        _configManager.SetCurrentSavedConfig(SelGameConfig);
        _configManager.SetLastConfig(SelGameConfig);
        _configManager.SetLastSavedConfig(SelGameConfig);

        FLog.d("UpdateConfigToGamepad UpdateGameConfigs");
        gameConfigDb.UpdateGameConfigs(SelGameConfig);

        MainWindowViewModel.GetInstance().UpdateLoading(false);

        return true;
    }

    public GamePadUIModel GamePadUIModel
    {
        get
        {
            return _gamepadUIModel;
        }
        set
        {
            if (Equals(_gamepadUIModel, value))
                return;

            _gamepadUIModel = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(GamePadUIModel)));
        }
    }

    /// 设置当前显示的界面
    public int SelectedMainTabIndex
    {
        get => _selectedMainTabIndex;
        set
        {
            // Any real tab change saves the flash config through _configManager when one exists.
            // It also shows the revert control on every tab except tab 0.
            if (_selectedMainTabIndex == value)
            {
                return;
            }

            _selectedMainTabIndex = value;
            FLog.d("SelectedMainTabIndex:" + SelectedMainTabIndex);

            RaisePropertyChanged(nameof(SelectedMainTabIndex));

            if (_configManager != null)
            {
                _configManager.SaveFlashConfig();
            }

            if (_selectedMainTabIndex == 0)
                ConfigViewReverterVisibility = Visibility.Hidden;
            else
                ConfigViewReverterVisibility = Visibility.Visible;
        }
    }

    public Visibility ConfigViewReverterVisibility
    {
        get
        {
            return _ConfigViewReverterVisibility;
        }
        set
        {
            if (_ConfigViewReverterVisibility == value) return;

            _ConfigViewReverterVisibility = value;
            RaisePropertyChanged(nameof(ConfigViewReverterVisibility));
        }
    }

    public bool IsMotorMainSwitch
    {
        get
        {
            return isMotorMainSwitch;
        }
        set
        {
            if (isMotorMainSwitch == value) return;

            isMotorMainSwitch = value;
            // Writes the switch into TriggerMapping and updates the status text. Unlike
            // TriggerMotorMainSwitch, it does not refresh the trigger page or push the config.
            if (SelGameConfig != null && GamepadConfigInfo != null)
            {
                SelGameConfig.Config.TriggerMapping.MainSwitch = isMotorMainSwitch;
                GamepadConfigInfo.TriggerStatus = SelGameConfig.Config.TriggerMapping.MainSwitch ? StrResources.Open : StrResources.Close;
            }

            RaisePropertyChanged(nameof(IsMotorMainSwitch));
        }
    }

    public bool TriggerMotorMainSwitch
    {
        get
        {
            return _triggerMotorMainSwitch;
        }
        set
        {
            if (_triggerMotorMainSwitch == value) return;

            _triggerMotorMainSwitch = value;
            // The switch is stored only when both a config and GamepadConfigInfo exist. After that
            // the trigger page is refreshed from TriggerMapping and the config is pushed.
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

    public bool IsFocusConfigNameTextBox
    {
        get
        {
            return isFocusConfigNameTextBox;
        }
        set
        {
            if (isFocusConfigNameTextBox == value) return;

            isFocusConfigNameTextBox = value;
            RaisePropertyChanged(nameof(IsFocusConfigNameTextBox));
        }
    }

    public string SelectedConfigNameText
    {
        get
        {
            return selectedConfigNameText;
        }
        set
        {
            // Ordinal comparison is case-sensitive, so a change only in letter case still raises a
            // change.
            if (string.Equals(selectedConfigNameText, value, StringComparison.Ordinal)) return;

            selectedConfigNameText = value;
            RaisePropertyChanged(nameof(SelectedConfigNameText));
        }
    }

    public string ImagePath
    {
        get
        {
            return imagePath;
        }
        set
        {
            if (string.Equals(imagePath, value, StringComparison.Ordinal)) return;

            imagePath = value;
            RaisePropertyChanged(nameof(ImagePath));
        }
    }

    public bool IsOpenPopupCfgListBox
    {
        get
        {
            return isOpenPopupCfgListBox;
        }
        set
        {
            if (isOpenPopupCfgListBox == value) return;

            isOpenPopupCfgListBox = value;
            RaisePropertyChanged(nameof(IsOpenPopupCfgListBox));
        }
    }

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
            // The change events for SubCommand and AddCommand go out before the value is copied to
            // both triggers and pushed. The same order is used in Filter.
            OnPropertyChanged(new PropertyChangedEventArgs("SubCommand"));
            OnPropertyChanged(new PropertyChangedEventArgs("AddCommand"));
            RaisePropertyChanged(nameof(Scale));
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
        get
        {
            return filter;
        }
        set
        {
            if (filter == value) return;

            filter = value;
            OnPropertyChanged(new PropertyChangedEventArgs("SubCommand"));
            OnPropertyChanged(new PropertyChangedEventArgs("AddCommand"));

			RaisePropertyChanged(nameof(Filter));
            if (SelGameConfig.Config != null)
            {
                SelGameConfig.Config.TriggerMapping.LeftTrigger.TriggerMotor.LineGear.Filter = filter;
                SelGameConfig.Config.TriggerMapping.RightTrigger.TriggerMotor.LineGear.Filter = filter;
                TriggerViewModel.getInstance().UpdatePageData(SelGameConfig.Config.TriggerMapping);
                _configManager?.UpdateConfig(SelGameConfig);
            }
        }
    }

    public List<KeyMappingBean> ExtKeys
    {
        get
        {
            return extKeys;
        }
        set
        {
            // List does not override Equals, so this is a reference check. A new list with equal
            // contents still raises a change.
            if (Equals(extKeys, value)) return;

            extKeys = value;
            RaisePropertyChanged(nameof(ExtKeys));
        }
    }

    public List<KeyMappingBean> FrontKeys
    {
        get
        {
            return frontKeys;
        }
        set
        {
            if (Equals(frontKeys, value)) return;

            frontKeys = value;
            RaisePropertyChanged(nameof(FrontKeys));
        }
    }

    public List<KeyMappingBean> SideKeys
    {
        get
        {
            return sideKeys;
        }
        set
        {
            if (Equals(sideKeys, value)) return;

            sideKeys = value;
            RaisePropertyChanged(nameof(SideKeys));
        }
    }

    #endregion
}
