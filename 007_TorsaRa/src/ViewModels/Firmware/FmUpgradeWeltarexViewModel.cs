/*
 * Drives a firmware upgrade dialog for a receiver (cpuType 2), a screen (3) or a data chip (4). It
 * downloads a zip package, launches an external flashing tool and parses that tool's console lines
 * into a 0–100 progress value. An upgrade button starts the flow, which downloads and then calls
 * StartProcessUpgrade. Output lines arrive through the static CommonUtils.OnOutputReceived event,
 * and a repeating stall timer compares progress snapshots. A one-shot recheck timer relaunches the
 * tool after connection errors. Static fields (instance, IsShowGuideWindow, _guideView,
 * lockObject) are shared with every other instance of the class.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Common.Utils.Firmware;
using TorsaRa.Views.Dialog;
using TorsaRa.Views.Dialog.Windwos;
using LibCommon.Model;
using LibCommon.Utils;

using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace TorsaRa.ViewModels.Firmware;

/// <summary>
/// Several flags are written from timer, thread-pool and tool-output callbacks as well as from the
/// UI thread. Maintainers should treat IsRetrayScreen, IsStartCheckTimer and IsRetrayChecking as
/// cross-thread state.
/// </summary>
public class FmUpgradeWeltarexViewModel : BindableBase, IDialogAware
{
    private FirmwareApiModel firmwareModel;
    /// <summary>
    /// Page argument passed to the flashing tool. The constructor sets it only for cpuType 2 and 4,
    /// so for type 3 it is still null when StartProcessUpgrade passes it on.
    /// </summary>
    private string UsePage;

    /// <summary>
    /// Stall-check interval in seconds. It becomes 2000 ms in StartUpgradeScreenWithTimeout.
    /// </summary>
    private int ScreenUpgradeTimeout = 2;

    public FirmwareApiModel FirmwareModel
    {
        get => firmwareModel;
        set
        {
            // The equality guard suppresses redundant change notifications. The same pattern
            // repeats in every bindable setter below.
            if (Equals(firmwareModel, value)) return;
            firmwareModel = value;
            RaisePropertyChanged("FirmwareModel");
        }
    }

    private FDGDeviceInfo currentFDGDeviceInfo;

    public FDGDeviceInfo CurrentFDGDeviceInfo
    {
        get => currentFDGDeviceInfo;
        set
        {
            if (Equals(currentFDGDeviceInfo, value)) return;
            currentFDGDeviceInfo = value;
            // Also raises a change notification for UpdateCommand, so bindings on the command
            // re-read it when the device changes.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateCommand)));
            RaisePropertyChanged("CurrentFDGDeviceInfo");
        }
    }

    /// <summary>
    /// Starts at -1 so the first stall tick (current 0 vs last -1) is never treated as a stall.
    /// </summary>
    private int _lastDownloadedSize = -1;
    private int _currentDownloadedSize = 0;
    /// <summary>
    /// Set by the stall timer when two consecutive snapshots match. Cleared each time the stall
    /// check is re-armed.
    /// </summary>
    private bool IsScreenUpgradeTimeOut = false;
    /// <summary>
    /// Once true, the stall timer's Elapsed handler returns immediately. Both completion paths set
    /// it.
    /// </summary>
    public bool IsStopCheckTimeOut = false;

    /// <summary>
    /// One-shot 1 s timer that relaunches the flashing tool. Created by StartCheckCpuStatus and
    /// disposed by StopCheckCpuStatus.
    /// </summary>
    private Timer _checkTimer;
    /// <summary>
    /// Repeating stall detector. UpdateDownloadProgress restarts it on every parsed percentage.
    /// </summary>
    private Timer _timeoutTimer;
    public int CpuType;
    public string GamepadMode;
    /// <summary>
    /// Overwritten by each constructor call, so GetInstance returns the most recently created
    /// dialog.
    /// </summary>
    public static FmUpgradeWeltarexViewModel instance;
    public bool IsStartCheckTimer = false;
    /// <summary>
    /// Static, so the retry check-and-set in ShowScreenError is serialized across all instances.
    /// </summary>
    private static readonly object lockObject = new();
    public bool IsRetrayScreen = false;
    public bool IsRetrayChecking = false;
    /// <summary>
    /// Static re-entry guard. While true, ShowGuideWindow and ShowRetrayWIndow do nothing, even
    /// when called from another instance.
    /// </summary>
    public static bool IsShowGuideWindow = false;
    public static WindowScreenUpgradeGuide _guideView;
    public string ScreenBinFullPath;
    private bool IsDownLoadSuccess = false;
    private bool IsFmUpgradeSuccess = false;

    /// <summary>
    /// Reads UniqueData.SelFDGDeviceInfo for the picture, name and connect mode. These are replaced
    /// for the receiver type.
    /// </summary>
    public FmUpgradeWeltarexViewModel(FirmwareApiModel fmModel, int cpuType)
    {
        FirmwareModel = fmModel;
        CpuType = cpuType;
        CurrentFDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
        GamepadMode = currentFDGDeviceInfo.ConnectMode.ToLower();
        MainPic = "\\Assets\\Resources\\product\\" + UniqueData.SelFDGDeviceInfo?.ResName + "\\main.png";
        var name = "GamePad_" + UniqueData.SelFDGDeviceInfo?.ResName.ToUpper();
        ProductName = GamePadConfig.GetGamepadName(name, UniqueData.SelFDGDeviceInfo?.ShowGameHadleName);

        // cpuType 2 is the receiver and 4 is the data chip; each passes its own page value to the
        // flashing tool. Only type 3 subscribes to the ESP-style output here. Every type
        // subscribes to the WELTAREX handler when flashing starts.
        if (cpuType == 2)
        {
            MainPic = @"\Assets\Resources\images\product\common\dongle.png";
            ProductName = StrResources.Upgrade_Dongle;
            UsePage = "0xffee";
        }
        else  if (cpuType == 3)
        {
            CommonUtils.OnOutputReceived += HandleEspExeOutput;
        }
        else  if (cpuType == 4)
        {
            UsePage = "0xffef";
        }
        UpgradeButtonText = StrResources.Upgrad_button;
        instance = this;
    }

    /// <summary>
    /// Returns the last constructed instance, or null before any construction.
    /// </summary>
    public static FmUpgradeWeltarexViewModel GetInstance()
    {
        return instance;
    }

    /// <summary>
    ///     更新下载进度
    /// </summary>
    /// <param name="totalRead"></param>
    private void UpdateDownloadProgress(int totalRead)
    {
        // Records the latest percentage for the stall timer to compare.
        _currentDownloadedSize = totalRead;
        // Stop followed by Start resets the countdown. The next Elapsed therefore comes 2 s after
        // the latest percentage, not 2 s after the previous tick.
        _timeoutTimer?.Stop();
        _timeoutTimer?.Start(); // 重新启动定时器
    }

    /// <summary>
    ///     升级超时
    /// </summary>
    public void StartUpgradeScreenWithTimeout()
    {
        // Clears the stall flag and disposes any previous timer before building a new one.
        IsScreenUpgradeTimeOut = false;
        StopUpgradeTimeoutTimer();
        // AutoReset is true, so Elapsed fires every two seconds until StopUpgradeTimeoutTimer
        // disposes the timer. Each call stops the previous timer and makes a new one. No
        // Start call is made here; counting begins only when UpdateDownloadProgress restarts it.
        _timeoutTimer = new Timer(ScreenUpgradeTimeout * 1000.0);
        _timeoutTimer.AutoReset = true;
        // The handler runs on a thread-pool thread. Any UI it touches, through ShowRetrayButton,
        // goes through bound property setters.
        _timeoutTimer.Elapsed += (sender, e) =>
        {
            if (IsStopCheckTimeOut)
            {
                return;
            }

            FLog.d($"_currentDownloadedSize:{_currentDownloadedSize}____lastDownloadedSize:{_lastDownloadedSize}");
            // Example ticks: 45 vs 30 stores 45; 45 vs 45 is a stall and shows the retry button.
            // _lastDownloadedSize is only written in the last branch, where the value is not 100,
            // so a reported 100 always reaches the 100 branch instead of looking like a stall.
            if (_currentDownloadedSize == _lastDownloadedSize)
            {
                IsScreenUpgradeTimeOut = true;
                if (_currentDownloadedSize < 0)
                {
                    return;
                }

                FLog.d("ERROR01");
                ShowRetrayButton();
            }
            else if (_currentDownloadedSize == 100)
            {
                StopUpgradeTimeoutTimer();
                StopCheckCpuStatus();
            }
            else
            {
                // Progress moved since the last tick, so any pending relaunch from
                // StartCheckCpuStatus is cancelled.
                _lastDownloadedSize = _currentDownloadedSize;
                StopCheckCpuStatus();
            }
        };
    }

    public void StopUpgradeTimeoutTimer()
    {
        // Stop and Dispose, then null, so a later Elapsed or restart through the null-conditional
        // calls does nothing.
        _timeoutTimer?.Stop();
        _timeoutTimer?.Dispose();
        _timeoutTimer = null;
    }

    /// <summary>
    ///     1秒后重新执行一次升级检测
    /// </summary>
    public async void StartCheckCpuStatus()
    {
        // Marks a relaunch as pending. The output handlers check this before scheduling another
        // one.
        IsStartCheckTimer = true;
        // AutoReset false makes this fire once, 1 s later, into OnTimedEvent. Each call allocates
        // a new timer and does not stop an existing one.
        _checkTimer = new Timer(1000);
        _checkTimer.Elapsed += OnTimedEvent;
        _checkTimer.AutoReset = false;
        _checkTimer.Start();
    }

    public void StopCheckCpuStatus()
    {
        _checkTimer?.Stop();
        _checkTimer?.Dispose();
        _checkTimer = null;
        IsStartCheckTimer = false;
    }


    private void OnTimedEvent(object source, ElapsedEventArgs e)
    {
        // Clears the flag first, so a later connection error can schedule another relaunch.
        IsRetrayChecking = false;
        FLog.d("重新检测中.....");
        StartProcessUpgrade();
    }

    /// <summary>
    ///     屏幕升级失败执行过程
    /// </summary>
    public void ShowScreenError()
    {
        FLog.d("升级失败");
        // The lock makes the test and set of IsRetrayChecking atomic. Two "Found 0 serial ports"
        // lines arriving together therefore schedule a single relaunch.
        lock (lockObject)
        {
            IsRetrayScreen = true;
            if (!IsRetrayChecking)
            {
                IsRetrayChecking = true;
                StartCheckCpuStatus();
            }

            // With false, the dispatched action opens no window and only resets IsShowGuideWindow.
            ShowGuideWindow(false);
        }
    }

    /// <summary>
    /// 屏幕升级完成
    /// </summary>
    /// <param name="isSuccess"></param>
    public void ShowGuideWindow(bool isSuccess)
    {
        // Only the first caller proceeds until the dispatched action clears the flag.
        if (!IsShowGuideWindow)
        {
            IsShowGuideWindow = true;
            // BeginInvoke queues the work on the UI thread and returns at once to the timer or
            // tool-output thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isSuccess)
                {
                    // On success the upgrade dialog is asked to close before the modal guide
                    // window opens.
                    CloseRequest?.Invoke();
                    _guideView = new WindowScreenUpgradeGuide(isSuccess);
                    _guideView.Owner = Application.Current.MainWindow;
                    // ShowDialog blocks this dispatcher action until the guide closes. Only then
                    // is the static flag cleared.
                    _guideView.ShowDialog();
                    _guideView = null;
                }

                IsShowGuideWindow = false;
            }));
        }
    }

    public void ShowRetrayButton()
    {
        IsRetrayScreen = true;
        // Resets the bar and turns the upgrade button into a retry button. Because IsRetrayScreen
        // is true, the next press takes the retry branch of StartUpdateGamePad.
        ProgressBar = 0;
        IsShowUpgradeButtonBox = true;
        UpgradeButtonText = StrResources.Upgrade_LCD_Retray_Button;
        IsStartCheckTimer = false;
        ShowTipInfo(StrResources.Upgrade_LCD_Error_Guild_retray_content);
    }

    public void HideRetrayButton()
    {
        // Called once a real percentage is parsed. It also cancels any pending relaunch.
        IsRetrayScreen = false;
        IsStartCheckTimer = false;
        ShowTipInfo("");
        StopCheckCpuStatus();
    }

    public void ShowRetrayWIndow(bool isSuccess)
    {
        if (!IsShowGuideWindow)
        {
            IsShowGuideWindow = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Passes the caller's flag straight to the guide window. StartUpdateGamePad calls
                // this with false for a retry.
                _guideView = new WindowScreenUpgradeGuide(isSuccess);
                _guideView.Owner = Application.Current.MainWindow;
                _guideView.ShowDialog();
                _guideView = null;
                IsShowGuideWindow = false;
            }));
        }
    }

    public void CloseGuideWindow()
    {
        // Closes only a window opened through this flag. If the flag was set but no window was
        // created, there is nothing to close.
        if (IsShowGuideWindow)
        {
            IsShowGuideWindow = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { _guideView?.Close(); }));
        }
    }

    private async void HandleEspExeOutput(string output)
    {
        
        FLog.d("output1:" + output);
        // This check runs before any parsing. It returns early after starting the error and
        // relaunch path.
        if (output.Contains("Found 0 serial ports"))
        {
            FLog.d("ERROR02");
            ShowScreenError();
            return;
        }

        // Schedules a relaunch only if none is pending. The line still goes on to progress parsing
        // below.
        if (output.Contains("No serial data received"))
        {
            FLog.d("ERROR03_0");
            // StopCheckCpuStatus disposes a leftover timer before a new one is built.
            if (!IsStartCheckTimer)
            {
                FLog.d("ERROR03_1:No serial data received再次开启检测");
                StopCheckCpuStatus();
                StartCheckCpuStatus();
            }
        }

        // Reveals the progress area on the first output line of any kind, including error lines.
        IsShowProcess = true;
        var process = 0;
        try
        {
            // ExtractProgress matches only "(NN %)". Any other line yields 0 and leaves the bar
            // unchanged.
            process = ExtractProgress(output);
            if (process > 0) HideRetrayButton();
        }
        catch (Exception)
        {
        }

        FLog.d("[LCD]Esp tools response:" + output + " process:" + process);
        if (process > 0)
        {
            ProgressBar = process;
            CloseGuideWindow();
        }

        // Same 60-second reconnect wait as the WELTAREX path. Here the finish state is set on the
        // calling thread, and the success guide window is opened.
        if (process == 100)
        {
            ShowTipInfo("手柄正在连接中...请勿插拔和开关手柄！");
            int time = 60;
            while (!UniqueData.IsConnected)
            {
                await Task.Delay(1000);
                time -= 1;
                if (time <= 0)
                {
                    break;
                }
            }

            UpgradeButtonText = StrResources.Upgrade_finish;
            ShowTipInfo(StrResources.Connect_Mode2_3_K2);
            IsRetrayScreen = false;
            StopUpgradeTimeoutTimer();
            IsStopCheckTimeOut = true;
            ShowGuideWindow(true);
        }
    }

    /// <summary>
    /// Counts tool lines containing "Retrying" during one launch. StartProcessUpgrade resets it to
    /// 0.
    /// </summary>
    private int _weltaRexErrorTime;

    public int WeltaRexErrorTime
    {
        get => _weltaRexErrorTime;
        set
        {
            if (_weltaRexErrorTime == value) return;
            _weltaRexErrorTime = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(WeltaRexErrorTime)));
        }
    }

    /// <summary>
    /// 升级执行
    /// </summary>
    /// <param name="output"></param>
    private async void HandleWELTAREXExeOutput(string output)
    {
        // Set as soon as 100 % is parsed. Lines arriving during the reconnect wait, or from a
        // killed process, are then ignored.
        if (IsFmUpgradeSuccess) return;
        if (output.Contains("Found 0 serial ports"))
        {
            FLog.d("ERROR02");
            ShowScreenError();
            return;
        }

        if (output.Contains("No serial data received"))
        {
            FLog.d("ERROR03_0");
            if (!IsStartCheckTimer)
            {
                FLog.d("ERROR03_1:No serial data received再次开启检测");
                StopCheckCpuStatus();
                StartCheckCpuStatus();
            }
        }

        // Example: the 51st "Retrying" line makes the count 51, which exceeds 50 and kills the
        // tool process.
        if (output.Contains("Retrying"))
        {
            WeltaRexErrorTime++;
        }

        // The kill repeats for every later line while the count stays above 50. The
        // null-conditional skips it when no process is held.
        if (WeltaRexErrorTime > 50)
        {
            CommonUtils.weltarexProcess?.Kill();
        }

        // Same progress handling as the screen path, but it uses WeltaRexExtractProgress, which
        // accepts "NN%" without parentheses.
        IsShowProcess = true;
        var process = 0;
        // A parse failure leaves process at 0. Only a matched percentage hides the retry state and
        // cancels a pending recheck.
        try
        {
            process = WeltaRexExtractProgress(output);
            if (process > 0) HideRetrayButton();
        }
        catch (Exception)
        {
        }

        if (process > 0)
        {
            ProgressBar = process;
            CloseGuideWindow();
        }

        if (process == 100)
        {
            // Set before the wait, so this branch runs at most once per instance.
            IsFmUpgradeSuccess = true;
            ShowTipInfo("手柄正在连接中...请勿插拔和开关手柄！");
            int time = 60;
            while (!UniqueData.IsConnected)
            {
                await Task.Delay(1000);
                time -= 1;
                if (time <= 0)
                {
                    break;
                }
            }

            // The finish state is marshalled to the UI thread. Polling continues for up to 60 s
            // whether or not the device reconnected.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpgradeButtonText = StrResources.Upgrade_finish;
                ShowTipInfo(StrResources.Connect_Mode2_3_K2);
                IsRetrayScreen = false;
                IsShowSuccess = true;
                StopUpgradeTimeoutTimer();
                IsStopCheckTimeOut = true;
                IsShowProcess = false;
            }));

            // The tool is stopped after completion is recorded. Any further output is dropped by
            // the guard at the top.
            CommonUtils.weltarexProcess?.Kill();
        }
    }

    #region CommandEvent

    private DelegateCommand _UpdateCommand;

    public DelegateCommand UpdateCommand
    {
        get
        {
            // Created lazily on first read and reused afterwards.
            return _UpdateCommand ??
                   (_UpdateCommand = new DelegateCommand(ExecuteUpdateCommand));
        }
    }

    /// <summary>
    /// IDialogAware title. It is always empty here.
    /// </summary>
    public string Title => string.Empty;

    private void ExecuteUpdateCommand()
    {
        // The receiver and data chip are switched to DInput from the device's current connect
        // mode. StartUpdateGamePad may request the switch again based on the cached GamepadMode.
        if (CpuType == 2 ||CpuType == 4)
        {
            if (CurrentFDGDeviceInfo?.ConnectMode.ToLower() == "xinput")
            {
                GamePadModeService.SwitchMode("DInput");
            }
        }
        
        StartUpdateGamePad();
    }

    /// <summary>
    /// 切换手柄到DInput模式并开始升级
    /// </summary>
    public async void StartUpdateGamePad()
    {
        // GamepadMode is the value cached at construction or by the 2 s refresh below.
        if (GamepadMode.ToLower() == "xinput")
        {
            GamePadModeService.SwitchMode("DInput");
            // The cache is set to "dinput" right away. The continuation re-reads the device's
            // actual mode 2 s later on a thread-pool thread.
            GamepadMode = "dinput";
            _ = Task.Delay(2000).ContinueWith(t =>
            {
                if (UniqueData.SelFDGDeviceInfo != null)
                {
                    GamepadMode = UniqueData.SelFDGDeviceInfo.ConnectMode.ToLower();
                }
            });
        }

        // Retry press: shows the failure guide and schedules a relaunch unless one is pending. No
        // new download happens.
        if (IsRetrayScreen)
        {
            ShowRetrayWIndow(false);
            if (!IsStartCheckTimer)
            {
                StartCheckCpuStatus();
            }

            return;
        }

        // After success the button reads "finish", and pressing it only closes the dialog.
        if (IsFmUpgradeSuccess)
        {
            CloseRequest?.Invoke();
            return;
        }

        IsShowUpgradeButtonBox = false;
        ShowTipInfo(StrResources.Upgrading);
        // The screen type is started only for zip URLs. For other types and URLs no upgrade branch
        // runs, but the wait below still does.
        if (CpuType == 3 && UrlUtils.IsZipUrl(FirmwareModel.url))
        {
            UpgradeScreen();
        }
        else if (CpuType == 4)
        {
            UpgradeDataChip();
        }
        else if (CpuType == 2)
        {
            UpgradeDongle();
        }

        // Polls a static flag every 100 ms. UpgradeDongle is the only path here that clears it
        // before its download.
        while (!FmUtils.IsDownLoadSuccess)
        {
            await Task.Delay(100);
        }

        IsDownLoadSuccess = FmUtils.IsDownLoadSuccess;
    }

    private DelegateCommand _CloseCommand;

    public DelegateCommand CloseCommand
    {
        get
        {
            return _CloseCommand ??
                   (_CloseCommand = new DelegateCommand(ExecuteCloseCommand));
        }
    }

    private void ExecuteCloseCommand()
    {
        // Mode restore and notices run on the thread pool. The dialog closes right away without
        // waiting for them.
        Task.Run(async () =>
        {
            FLog.d("【FirmwareUpgrade】：ExecuteCloseCommand");
            MainWindowViewModel.fmSwUpgradeView = null;
            FLog.d("【FirmwareUpgrade】：Change XInput Mode Start");
            FmUpgradeNotice.NoticeFMUpgrade(true);
            GamePadInfoService.GetGamepadInfo();
            if (UniqueData.SelFDGDeviceInfo != null)
            {
                if (UniqueData.IsDInput())
                {
                    GamePadModeService.SwitchMode("XInput");
                }
            }

            FLog.d("【FirmwareUpgrade】：Change XInput Mode Over");
            // Cleared last, after the XInput switch attempt has finished.
            UniqueData.IsFirmwareUpdating = false;
        });
        CloseRequest?.Invoke();
        // Cleared both here and inside the task, so the reference is null whichever runs first.
        MainWindowViewModel.fmSwUpgradeView = null;
    }

    /// <summary>
    ///     升级失败
    /// </summary>
    /// <param name="msg"></param>
    public void ShowError(string msg)
    {
        Task.Run(async () => { await Task.Delay(2000); });
    }

    #endregion

    #region Upgrader

    /// <summary>
    ///     执行下载
    /// </summary>
    /// <returns></returns>
    public void UpgradeScreen()
    {
        // The whole download runs on the thread pool, and the button text is set from that thread.
        Task.Run(async () =>
        {
            if (UrlUtils.IsZipUrl(FirmwareModel.url))
            {
                UpgradeButtonText = StrResources.Start_Download_FPSerial_FirmwareTool;
                byte mcuType = 130;
                FmUtils fmUtils = new FmUtils();
                // Downloads and unpacks the zip with type 130, looking for a "bin" entry. The path
                // is passed to the tool without an emptiness check.
                ScreenBinFullPath = await fmUtils.DownloadZipFile(FirmwareModel.url, mcuType, "bin").ConfigureAwait(false);
                StartProcessUpgrade();
            }
        });
    }

    /// <summary>
    /// 电脑快拆执行下载
    /// </summary>
    /// <returns></returns>
    public void UpgradeDataChip()
    {
        Task.Run(async () =>
        {
            if (UrlUtils.IsZipUrl(FirmwareModel.url))
            {
                UpgradeButtonText = StrResources.Start_Download_FPSerial_FirmwareTool;
                byte mcuType = 130;
                FmUtils fmUtils = new FmUtils();
                ScreenBinFullPath = await fmUtils.DownloadZipFile(FirmwareModel.url, mcuType,"fwpkg").ConfigureAwait(false);
                // An empty path stops here without launching the tool, so no progress output or
                // stall timer follows.
                if (string.IsNullOrEmpty(ScreenBinFullPath))
                {
                    FLog.d("升级文件为空");
                    return;
                }
                StartProcessUpgrade();
            }
        });
    }

    public void UpgradeDongle()
    {
        if (UrlUtils.IsZipUrl(FirmwareModel.url))
        {
            UpgradeButtonText = StrResources.Start_Download_FPSerial_FirmwareTool;
            byte mcuType = 130;
            // Cleared on the calling thread before the task starts. StartUpdateGamePad's wait then
            // blocks until this download sets the flag again.
            FmUtils.IsDownLoadSuccess = false;
            // The download runs in the background. StartUpdateGamePad continues into its polling
            // loop immediately.
            Task.Run(async () =>
            {
                FmUtils fmUtils = new FmUtils();
                var result = await fmUtils.DownloadZipFile(FirmwareModel.url, mcuType, "fwpkg").ConfigureAwait(false);
                ScreenBinFullPath = result;
                if (string.IsNullOrEmpty(ScreenBinFullPath))
                {
                    FLog.d("升级文件为空");
                    return;
                }
                StartProcessUpgrade();
            });
        }
    }

    /// <summary>
    /// 开始固件升级
    /// cpuType=1 手柄MCU
    /// cpuType=2 接收器
    /// cpuType=3 屏幕相关
    /// cputType=4 DataChip
    /// </summary>
    public void StartProcessUpgrade(byte mcuType = 130)
    {
        // The stall check is armed one second after launch on a thread-pool continuation. It
        // replaces any earlier timer.
        _ = Task.Delay(1000).ContinueWith(t =>
        {
            //开启超时检测
            StartUpgradeScreenWithTimeout();
        });

        #region ESP.EXE升级

        // Each launch, including relaunches from the recheck timer, starts the "Retrying" count
        // from 0.
        WeltaRexErrorTime = 0;
        // Unsubscribing first keeps a relaunch from attaching the handler twice. Without it, each
        // line would be processed once per launch.
        CommonUtils.OnOutputReceived -= HandleWELTAREXExeOutput;
        CommonUtils.OnOutputReceived += HandleWELTAREXExeOutput;

        // A new tool runner is built per launch from the page and the downloaded package path. Its
        // output reaches the handlers through CommonUtils.OnOutputReceived.
        WeltarexTestFmUpgrade tEsptoolTestBack = new WeltarexTestFmUpgrade(UsePage);
        tEsptoolTestBack.ScreenBinFullPath = ScreenBinFullPath;
        tEsptoolTestBack.Start();

        #endregion
    }

    #endregion

    #region 界面绑定Model

    private bool _IsShowUpgradeButtonBox = true;

    public bool IsShowUpgradeButtonBox
    {
        get { return _IsShowUpgradeButtonBox; }
        set
        {
            // Notifications use literal property names. Renaming a property requires updating the
            // string as well.
            if (_IsShowUpgradeButtonBox == value) return;
            _IsShowUpgradeButtonBox = value;
            RaisePropertyChanged("IsShowUpgradeButtonBox");
        }
    }

    private bool _IsShowSuccess = false;

    public bool IsShowSuccess
    {
        get { return _IsShowSuccess; }
        set
        {
            if (_IsShowSuccess == value) return;
            _IsShowSuccess = value;
            RaisePropertyChanged("IsShowSuccess");
        }
    }

    private string _mainPic;

    public string MainPic
    {
        get { return _mainPic; }
        set
        {
            if (string.Equals(_mainPic, value, StringComparison.Ordinal)) return;
            _mainPic = value;
            RaisePropertyChanged("MainPic");
        }
    }

    private string _productName;

    public string ProductName
    {
        get { return _productName; }
        set
        {
            if (string.Equals(_productName, value, StringComparison.Ordinal)) return;
            _productName = value;
            RaisePropertyChanged("ProductName");
        }
    }

    private string _UpgradeButtonText;

    public string UpgradeButtonText
    {
        get { return _UpgradeButtonText; }
        set
        {
            if (string.Equals(_UpgradeButtonText, value, StringComparison.Ordinal)) return;
            _UpgradeButtonText = value;
            RaisePropertyChanged("UpgradeButtonText");
        }
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
        // Unsubscribing from the static event stops output from reaching a closed dialog. Both
        // timers are disposed so no callback relaunches the tool.
        CommonUtils.OnOutputReceived -= HandleEspExeOutput;
        CommonUtils.OnOutputReceived -= HandleWELTAREXExeOutput;
        StopUpgradeTimeoutTimer();
        StopCheckCpuStatus();
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
    }

    #endregion

    #region 升级相关Model

    private bool _IsShowProcess;

    public bool IsShowProcess
    {
        get { return _IsShowProcess; }
        set
        {
            if (_IsShowProcess == value) return;
            _IsShowProcess = value;
            RaisePropertyChanged("IsShowProcess");
        }
    }

    private int _ProgressBar;

    public int ProgressBar
    {
        get { return _ProgressBar; }
        set
        {
            if (_ProgressBar == value) return;
            _ProgressBar = value;
            RaisePropertyChanged("ProgressBar");
        }
    }

    private bool _IsShowTipInfo;

    public bool IsShowTipInfo
    {
        get { return _IsShowTipInfo; }
        set
        {
            if (_IsShowTipInfo == value) return;
            _IsShowTipInfo = value;
            RaisePropertyChanged("IsShowTipInfo");
        }
    }

    private string _TipInfo;

    public string TipInfo
    {
        get { return _TipInfo; }
        set
        {
            if (string.Equals(_TipInfo, value, StringComparison.Ordinal)) return;
            _TipInfo = value;
            RaisePropertyChanged("TipInfo");
        }
    }

    /// <summary>
    /// 校验失败
    /// </summary>
    /// <param name="Message"></param>
    public void ShowTipInfo(string Message)
    {
        IsShowTipInfo = true;
        TipInfo = Message;
    }

    #endregion

    /// <summary>
    /// Only CloseRequest is raised in this class. RequestClose is declared to satisfy IDialogAware.
    /// </summary>
    public event Action CloseRequest;
    public event Action<IDialogResult> RequestClose;

    /// <summary>
    /// Example: "Writing at 0x1000... (42 %)" returns 42 and restarts the stall timer. A line
    /// without that form, or a number too large for int, returns 0.
    /// </summary>
    public int ExtractProgress(string input)
    {
        // 使用正则表达式匹配括号内的数字
        Regex pattern = new Regex("\\((\\d+) %\\)");
        // Only the first "(NN %)" occurrence in the line is used.
        Match match = pattern.Match(input);

        // 如果匹配成功，获取括号内的数字值
        if (match.Success && match.Groups.Count > 1)
        {
            int percentage;
            if (int.TryParse(match.Groups[1].Value, out percentage))
            {
                UpdateDownloadProgress(percentage);
                return percentage;
            }
        }

        return 0;
    }
    /// <summary>
    /// Example: "Progress 37%" returns 37. The first "digits%" in the line wins, so "12% of 100%"
    /// yields 12.
    /// </summary>
    public int WeltaRexExtractProgress(string input)
    {
        // The pattern requires no space before the percent sign, unlike ExtractProgress.
        string pattern = @"(\d+)%";
        int percentage = 0;

        Match match = Regex.Match(input, pattern);
        if (match.Success)
        {
            // int.Parse throws OverflowException for very long digit runs. The caller's catch then
            // leaves progress at 0.
            percentage = int.Parse(match.Groups[1].Value);
            UpdateDownloadProgress(percentage);
            Console.WriteLine("Extracted percentage: " + percentage);
        }
        else
        {
            Console.WriteLine("No match found.");
        }

        return percentage;
    }
}
