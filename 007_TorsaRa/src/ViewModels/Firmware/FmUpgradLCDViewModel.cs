/*
 * Runs a dialog that flashes screen firmware onto a gamepad and shows its progress. A click
 * downloads a zip and sends an upgrade command to the pad. CpuType 3 then runs esptool.exe, and
 * CpuType 4 sends the file through OtaSerialPortUpdater on a serial port looked up by VID/PID.
 * Handlers attached in the constructor to static output events turn the tools' text lines into
 * ProgressBar values, retry handling or the finished state. A repeating stall timer, a one-second
 * one-shot retry check, the public flags and the static IsShowGuideWindow share the retry state.
 * OnDialogClosed must run to detach the handlers and stop both timers.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using TorsaRa.Assets.Localization.Language;
using System.Threading.Tasks;
using LibCommon.Utils;
using TorsaRa.Views.Dialog.Windwos;
using System.Timers;
using System.Text.RegularExpressions;
using TorsaRa.Common.Utils.Firmware;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;

namespace TorsaRa.ViewModels.Firmware
{
    /// <summary>
    /// Prism dialog view model; each construction also overwrites the static instance returned by
    /// GetInstance.
    /// </summary>
    public class FmUpgradLCDViewModel : BindableBase, IDialogAware
    {
        private FirmwareApiModel firmwareModel;
        /// <summary>
        /// Raises PropertyChanged only when the new model differs by Equals; UpgradeScreen reads
        /// its url to download the zip.
        /// </summary>
        public FirmwareApiModel FirmwareModel
        {
            get { return firmwareModel; }
            set
            {
                if (Equals(firmwareModel, value))
                    return;
                firmwareModel = value;
                RaisePropertyChanged(nameof(FirmwareModel));
            }
        }
        /// <summary>
        /// Selects the flash path: 2 only swaps picture and name, 3 uses esptool output, 4 uses the
        /// serial OTA updater; any other value starts no download and only waits for
        /// FmUtils.IsDownLoadSuccess.
        /// </summary>
        public int CpuType;

        /// <summary>
        /// Refers to the most recently constructed dialog, which need not still be open.
        /// </summary>
        public static FmUpgradLCDViewModel instance;
        /// <summary>
        /// One-shot retry timer, created by StartCheckCpuStatus and released by StopCheckCpuStatus.
        /// </summary>
        private System.Timers.Timer _checkTimer;
        /// <summary>
        /// Repeating stall timer; StartUpgradeScreenWithTimeout creates it stopped, and it first
        /// runs when UpdateDownloadProgress restarts it on a progress line.
        /// </summary>
        private System.Timers.Timer _timeoutTimer;
        
        /// <summary>
        /// Static so CloseGuideWindow can close the window opened by an earlier dispatched action;
        /// CpuType 4 uses the WELTAREX variant below.
        /// </summary>
        public static WindowScreenUpgradeGuide _guideView;//普通
        public  static WindowScreenUpgradeGuideWELTAREX _weltarex_guideView;
        
        // 强制升级超时 秒
        private int ScreenUpgradeTimeout = 2;

        // 上次下载的大小  
        private int _lastDownloadedSize = -1;

        // 本次下载的大小
        private int _currentDownloadedSize = 0;

        //升级超时
        private bool IsScreenUpgradeTimeOut = false;

        //是否进入屏幕异常的检测
        public bool IsStopCheckTimeOut = false;

        //检测时是否已经开启定时任务
        public bool IsStartCheckTimer = false;

        //是否进入屏幕异常时
        public bool IsRetrayScreen = false;

        //是否检测屏幕是否恢复
        public bool IsRetrayChecking = false;


        public FmUpgradLCDViewModel(FirmwareApiModel fmModel, int cpuType)
        {
            FirmwareModel = fmModel;
            CpuType = cpuType;
            MainPic = @"\Assets\Resources\product\" + UniqueData.SelFDGDeviceInfo?.ResName + @"\main.png";

            // With a null SelFDGDeviceInfo the null-conditional chain yields null, so the key
            // becomes just "GamePad_".
            string key = "GamePad_" + UniqueData.SelFDGDeviceInfo?.ResName.ToUpper();
            ProductName = GamePadConfig.GetGamepadName(key, UniqueData.SelFDGDeviceInfo?.ShowGameHadleName);

            // The dongle case replaces the device picture and name computed above.
            if (cpuType == 2)
            {
                MainPic = @"\Assets\Resources\images\product\common\dongle.png";
                ProductName = StrResources.Upgrade_Dongle;
            }

            if (cpuType == 3)
            {
                // These events are static, so the handler keeps this instance referenced until
                // OnDialogClosed removes it.
                CommonUtils.OnOutputReceived += HandleEspExeOutput;
            }
            
            
            if (cpuType == 4)
            {
                OtaSerialPortUpdater.OnOutputReceived += HandleEspExeOutputFREQ;
            }

            UpgradeButtonText = StrResources.Upgrad_button;
            
            instance = this;
        }



        /// <summary>
        /// Returns null until the first constructor call.
        /// </summary>
        public static FmUpgradLCDViewModel GetInstance()
        {
            return instance;
        }
        
        
        //==进度 开始==//

        private void UpdateDownloadProgress(int totalRead)
        {
            // Called only from ExtractProgress. Stop then Start restarts the full interval, so the
            // stall timer fires only after a quiet period; while _timeoutTimer is null this does
            // nothing.
            _currentDownloadedSize = totalRead;
            _timeoutTimer?.Stop();
            _timeoutTimer?.Start();
        }

        #region 升级超时

        /// <summary>
        /// Replaces any earlier stall timer with a fresh, stopped one that ticks every
        /// ScreenUpgradeTimeout seconds.
        /// </summary>
        public void StartUpgradeScreenWithTimeout()
        {
            IsScreenUpgradeTimeOut = false;
            StopUpgradeTimeoutTimer();
            _timeoutTimer = new System.Timers.Timer(ScreenUpgradeTimeout * 1000);
            _timeoutTimer.AutoReset = true;

            _timeoutTimer.Elapsed += (sender, e) =>
            {
                // Once the 100 % line has set IsStopCheckTimeOut, remaining ticks return at once.
                if (IsStopCheckTimeOut)
                {
                    return;
                }
                FLog.d($"_currentDownloadedSize:{_currentDownloadedSize}____lastDownloadedSize:{_lastDownloadedSize}");

                // _lastDownloadedSize starts at -1, so a first tick never counts as a stall.
                // Example: a 25 % line, then silence; tick one compares 25 with -1 and records 25,
                // tick two compares 25 with 25 and shows the retry button, so about two quiet
                // intervals trigger it.
                if (_currentDownloadedSize == _lastDownloadedSize)
                {
                    IsScreenUpgradeTimeOut = true;
                    if (_currentDownloadedSize >= 0)
                    {
                        FLog.d("ERROR01");
                        ShowRetrayButton();
                    }
                }
                else if (_currentDownloadedSize == 100)
                {
                    StopUpgradeTimeoutTimer();
                    StopCheckCpuStatus();
                }
                else
                {
                    // Progress moved since the last tick: remember it and cancel any pending
                    // one-shot retry check.
                    _lastDownloadedSize = _currentDownloadedSize;
                    StopCheckCpuStatus();
                }
            };
        }

        /// <summary>
        /// Null-tolerant, so it can run whether or not a timer exists; the null also turns
        /// UpdateDownloadProgress into a no-op.
        /// </summary>
        public void StopUpgradeTimeoutTimer()
        {
            _timeoutTimer?.Stop();
            _timeoutTimer?.Dispose();
            _timeoutTimer = null;
        }

        #endregion

        #region 重试

        /// <summary>
        /// IsStartCheckTimer stops the output handlers and StartUpdateGamePad from scheduling a
        /// second check while this one is pending.
        /// </summary>
        public async void StartCheckCpuStatus()
        {
            IsStartCheckTimer = true;
            // One-shot check: after one second it relaunches the flash path once; another
            // check needs another call.
            _checkTimer = new System.Timers.Timer(1000 * 1);
            _checkTimer.Elapsed += OnTimedEvent;
            _checkTimer.AutoReset = false;
            _checkTimer.Start();
        }

        /// <summary>
        /// Cancels a pending check and clears IsStartCheckTimer so a later error line can schedule
        /// a new one.
        /// </summary>
        public void StopCheckCpuStatus()
        {
            _checkTimer?.Stop();
            _checkTimer?.Dispose();
            _checkTimer = null;
            IsStartCheckTimer = false;
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Clearing IsRetrayChecking lets the next ShowScreenError schedule another check;
            // IsStartCheckTimer stays true until a Stop, Show or Hide retry call clears it.
            IsRetrayChecking = false;
            FLog.d("重新检测中.....");
            // The retry uses the path matching CpuType, and does nothing when ScreenBinFullPath
            // is still empty.
            StartScreenUpgrade(0x82, CpuType == 4 ? "freq" : "esp32");
        }

        #endregion 

        #region 升级异常

        /// <summary>
        /// Runs on a "Found 0 serial ports" line. The lock makes the test-and-set of
        /// IsRetrayChecking atomic, so concurrent error lines schedule only one check.
        /// </summary>
        public void ShowScreenError()
        {
            FLog.d("升级失败");
            lock (lockObject)
            {
                IsRetrayScreen = true;
                if (!IsRetrayChecking)
                {
                    IsRetrayChecking = true;
                    StartCheckCpuStatus();
                }
                // With false, the dispatched action opens no window; it only resets
                // IsShowGuideWindow.
                ShowGuideWindow(false);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance and blocks a second guide window while one is
        /// queued or open.
        /// </summary>
        public static bool IsShowGuideWindow = false;

        public void ShowGuideWindow(bool isSuccess)
        {
            if (!IsShowGuideWindow)
            {
                IsShowGuideWindow = true;
                // The flag stays set until ShowDialog returns, because the modal call blocks this
                // action; on success the dialog is closed through CloseRequest before the guide
                // opens.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (isSuccess)
                    {
                        CloseRequest?.Invoke();
                        if (CpuType==4)
                        {
                            _weltarex_guideView = new WindowScreenUpgradeGuideWELTAREX(isSuccess);
                            _weltarex_guideView.Owner = System.Windows.Application.Current.MainWindow;
                            _weltarex_guideView.ShowDialog();
                        }
                        else
                        {
                            _guideView = new WindowScreenUpgradeGuide(isSuccess);
                            _guideView.Owner = System.Windows.Application.Current.MainWindow;
                            _guideView.ShowDialog();
                        }
                    }
                    IsShowGuideWindow = false;
                });
            }
        }

        /// <summary>
        /// Called from the stall timer. Setting IsRetrayScreen sends the next click to the retry
        /// branch of StartUpdateGamePad, and the button box reappears with ProgressBar back at 0.
        /// </summary>
        public void ShowRetrayButton()
        {
            IsRetrayScreen = true;
            ProgressBar = 0;
            IsShowUpgradeButtonBox = true;
            UpgradeButtonText = StrResources.Upgrade_LCD_Retray_Button;
            IsStartCheckTimer = false;
            ShowTipInfo(StrResources.Upgrade_LCD_Error_Guild_retray_content);
        }

        /// <summary>
        /// Runs on every positive progress line, so resumed progress undoes ShowRetrayButton and
        /// cancels a pending check; the tip box stays visible with empty text.
        /// </summary>
        public void HideRetrayButton()
        {
            IsRetrayScreen = false;
            IsShowUpgradeButtonBox = false;
            UpgradeButtonText = "";
            IsStartCheckTimer = false;
            ShowTipInfo("");
            StopCheckCpuStatus();
        }

        /// <summary>
        /// Unlike ShowGuideWindow, it ignores CpuType, always uses the standard guide window and
        /// does not close the dialog.
        /// </summary>
        public void ShowRetrayWIndow(bool isSuccess)
        {
            if (!IsShowGuideWindow)
            {
                IsShowGuideWindow = true;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _guideView = new WindowScreenUpgradeGuide(isSuccess);
                    _guideView.Owner = System.Windows.Application.Current.MainWindow;
                    _guideView.ShowDialog();
                    IsShowGuideWindow = false;
                });
            }
        }

        /// <summary>
        /// Clears the flag at once, then closes the window for the current CpuType on the UI
        /// thread; the handlers call it on each positive progress line.
        /// </summary>
        public void CloseGuideWindow()
        {
            if (IsShowGuideWindow)
            {
                IsShowGuideWindow = false;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (CpuType==4)
                    {
                        _weltarex_guideView?.Close();
                    }
                    else
                    {
                        _guideView?.Close();
                    }
                });
            }
        }

        #endregion


        #region 命令行通知输出
        
        
        /// <summary>
        /// Handles CpuType 3 lines. A zero-ports line only reports the error; otherwise a no-data
        /// line may reschedule the retry check, and the same line is still parsed for a percentage.
        /// </summary>
        private void HandleEspExeOutput(string output)
        {
            FLog.d("output1:"+output);
            if (output.Contains("Found 0 serial ports"))
            {
                FLog.d("ERROR02");
                
                ShowScreenError();
            }
            else
            {
                if (output.Contains("No serial data received"))
                {
                    FLog.d("ERROR03_0");
                    // Skipped while a check is pending; Stop before Start releases any old timer
                    // first.
                    if (!IsStartCheckTimer)
                    {
                        
                        FLog.d("ERROR03_1:No serial data received再次开启检测");
                        StopCheckCpuStatus();
                        StartCheckCpuStatus();
                    }
                }

                IsShowProcess = true;
                int process = 0;
                try
                {
                    // ExtractProgress returns 0 when the line has no "(N %)" pattern; only a
                    // line with a percentage runs HideRetrayButton, clearing the retry state.
                    process = ExtractProgress(output);
                    if (process > 0)
                    {
                        HideRetrayButton();
                    }
                }
                catch (Exception)
                {
                }

                FLog.d("[LCD]Esp tools response:" + output + " process:" + process);
                // Example: a line containing "(45 %)" sets ProgressBar to 45 and closes any guide
                // window, and ExtractProgress has already restarted the stall timer.
                if (process > 0)
                {
                    ProgressBar = process;
                    CloseGuideWindow();
                }

                // At 100 the stall timer stops and IsStopCheckTimeOut is set before the success
                // guide opens, so no later tick can show the retry button.
                if (process == 100)
                {
                    UpgradeButtonText = StrResources.Upgrade_finish;
                    ShowTipInfo(StrResources.Connect_Mode2_3_K2);
                    IsRetrayScreen = false;
                    // 停止超时检测
                    StopUpgradeTimeoutTimer();
                    IsStopCheckTimeOut = true;
                    ShowGuideWindow(true);
                }
            }
        }

        /// <summary>
        /// Same flow as HandleEspExeOutput for CpuType 4, except that the whole line is read as a
        /// number and the stall timer is never restarted here.
        /// </summary>
        private void HandleEspExeOutputFREQ(string output)
        {
            FLog.d("output1:" + output);
            if (output.Contains("Found 0 serial ports"))
            {
                FLog.d("ERROR02");

                ShowScreenError();
            }
            else
            {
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

                IsShowProcess = true;
                int process = 0;
                try
                {
                    decimal result;
                    // TryParse uses the current culture and leaves 0 on failure; the cast
                    // truncates, so with '.' as decimal separator "37.9" gives 37, and any
                    // non-numeric line gives 0.
                    decimal.TryParse(output, out result);
                    process = (int)result;
                    if (process > 0)
                    {
                        HideRetrayButton();
                    }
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

                if (process == 100)
                {
                    UpgradeButtonText = StrResources.Upgrade_finish;
                    ShowTipInfo(StrResources.Connect_Mode2_3_K2);
                    IsRetrayScreen = false;
                    // 停止超时检测
                    StopUpgradeTimeoutTimer();
                    IsStopCheckTimeOut = true;
                    ShowGuideWindow(true);
                }
            }
        }


        #endregion


        #region IViewModel
        /// <summary>
        /// IDialogAware member; the dialog has an empty title.
        /// </summary>
        public string Title => string.Empty;




        #endregion

        #region 事件

        #region 点击命令

        private DelegateCommand _UpdateCommand;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand UpdateCommand => _UpdateCommand ??= new DelegateCommand(ExecuteUpdateCommand);


        //=========点击升级=========//

        private void ExecuteUpdateCommand()
        {
            StartUpdateGamePad();
        }

        //点击升级 开始
        public string ScreenBinFullPath;

        /// <summary>
        /// Static, so ShowScreenError is serialized across all instances, not just this one.
        /// </summary>
        private static readonly object lockObject = new object();


        /// <summary>
        /// A pending retry reopens the guide and makes sure a check is scheduled. A finished
        /// CpuType 3 download closes the dialog. Otherwise flashing starts in the background and
        /// this method awaits the shared download flag.
        /// </summary>
        public async void StartUpdateGamePad()
        {
            if (IsRetrayScreen)
            {
                ShowRetrayWIndow(false);
                if (!IsStartCheckTimer)
                {
                    StartCheckCpuStatus();
                }
                return;
            }
            
           // IsDownLoadSuccess is only set after the wait below, so this branch applies to a later
           // click.
           if (IsDownLoadSuccess && CpuType == 3)
           {
               CloseRequest?.Invoke(); //强制关闭窗体
               return;
           }


            IsShowUpgradeButtonBox = false;
            ShowTipInfo(StrResources.Upgrading);


            //LCD屏幕这里，不等升级完成，直接结束升级进程，所有步骤都放在ESP工具里操作
           
            if (CpuType == 3)
            {
                // A non-zip url for CpuType 3 starts no download, yet the wait below still runs.
                if (UrlUtils.IsZipUrl(FirmwareModel.url))
                {
                    UpgradeScreen();
                }
            }
            if (CpuType == 4)
            {
                UpgradeScreen();
            }


            //等待下载好固件后再执行切屏升级
            while (!FmUtils.IsDownLoadSuccess)
            {
                // Polls the static FmUtils flag every 100 ms with no upper bound; the loop ends
                // only when that flag becomes true.
                await Task.Delay(100);
            }
            IsDownLoadSuccess = FmUtils.IsDownLoadSuccess;
            //升级成功

            if (FmUtils.IsDownLoadSuccess)
            {
                // Types 3 and 4 stay open to show flashing progress; other types close as soon as
                // the download finishes.
                if (CpuType != 3&& CpuType !=4)
                {
                 CloseRequest?.Invoke();//强制关闭窗体
                }
            }
        }

        /// <summary>
        /// Copy of the static download flag, taken after the wait in StartUpdateGamePad.
        /// </summary>
        private bool IsDownLoadSuccess = false;
        public void UpgradeScreen()
        {
            // Runs on the thread pool; ConfigureAwait(false) keeps the continuations there as
            // well.
            Task.Run(async () =>
            {
                if (CpuType == 3)
                {
                    if (UrlUtils.IsZipUrl(FirmwareModel.url))
                    {
                        UpgradeButtonText = StrResources.Start_Download_FPSerial_FirmwareTool;

                        byte mcuType = 0x82;
                        // 下载文件.zip
                        ScreenBinFullPath = await new FmUtils().DownloadZipFile(FirmwareModel.url, mcuType, "bin").ConfigureAwait(false);
                        // ScreenBinFullPath is shared state: OnTimedEvent reuses it for retries,
                        // and StartScreenUpgrade does nothing while it is null or empty.
                        StartScreenUpgrade(mcuType);
                    }
                }
                if (CpuType==4)
                {
                    byte mcuType = 0x82;
                    // 下载文件.zip
                    ScreenBinFullPath = await new FmUtils().DownloadZipFile(FirmwareModel.url, mcuType, "bin").ConfigureAwait(false);
                    StartScreenUpgrade(mcuType, "freq");
                }
                    
            });
        }


        #endregion

        #region ESP32升级

        /// <summary>
        /// Both branches need ScreenBinFullPath. esp32: arms the stall timer after 1 s, sends the
        /// upgrade command after 1 s, and launches esptool.exe a second later. freq: sends the
        /// command, then looks once a second, up to 10 times, for the port with the given VID/PID
        /// pair; if none appears, nothing further happens.
        /// </summary>
        public async void StartScreenUpgrade(byte mcuType = 0x82, string lcdType = "esp32")
        {
            if (lcdType=="esp32")
            {
                if (!string.IsNullOrEmpty(ScreenBinFullPath))
                {
                    // Not awaited, so the stall timer is created on a pool thread while this
                    // method goes on.
                    Task.Delay(1000).ContinueWith(t =>
                    {
                        //开始检测esp32屏幕状态
                        StartUpgradeScreenWithTimeout();
                    });
                    //1.发送升级指令到夜灯MCU双核的MCU就是故障显示屏显示正在升级,不能使用手柄
                    await Task.Delay(1000).ConfigureAwait(false);
                    GamePadSetService.SendUpgradeCmd(mcuType);
                    //2.发送升级
                    var exeFullPath = AppDomain.CurrentDomain.BaseDirectory + "esptool.exe";
                    FLog.d("启动Esp32屏幕升级工具_exePath：" + exeFullPath + "_BinPath:" + ScreenBinFullPath);
                    // Also not awaited: the tool starts about one second after the command is
                    // sent, with the downloaded file path as its input.
                    Task.Delay(1000).ContinueWith(t => { CommonUtils.StartProgress(exeFullPath, ScreenBinFullPath); });
                }

            }
            if (lcdType=="freq")
            {
                if (!string.IsNullOrEmpty(ScreenBinFullPath))
                {
                   
                    //1.发送升级指令到夜灯MCU双核的MCU就是故障显示屏显示正在升级,不能使用手柄
                    GamePadSetService.SendUpgradeCmd(mcuType);
                    SerialPortDetails portDetails = null;

                    // Up to 10 attempts one second apart; the first match ends the loop.
                    for (int i = 0; i < 10; i++)
                    {
                        await Task.Delay(1000).ConfigureAwait(false);
                        portDetails = SerialPortManager.GetPortWithVidPid("FFAA", "5555");
                        if (portDetails != null)
                        {
                            break;
                        }
                    }
                    
                    if (portDetails != null)
                    {
                        // The updater gets the port name found above and the downloaded file path.
                        OtaSerialPortUpdater updater = new OtaSerialPortUpdater(portDetails.PortName);
                        updater.Start(ScreenBinFullPath);
                    }
                }
            }
            
        }

        /// <summary>
        /// Starts visible so the first click is possible; hidden while upgrading and shown again by
        /// ShowRetrayButton.
        /// </summary>
        private bool _IsShowUpgradeButtonBox = true;
        public bool IsShowUpgradeButtonBox
        {
            get { return _IsShowUpgradeButtonBox; }
            set
            {
                if (_IsShowUpgradeButtonBox == value)
                    return;
                _IsShowUpgradeButtonBox = value;
                RaisePropertyChanged(nameof(IsShowUpgradeButtonBox));
            }
        }

        private string _mainPic;

        public string MainPic
        {
            get { return _mainPic; }
            set
            {
                if (string.Equals(_mainPic, value, StringComparison.Ordinal))
                    return;
                _mainPic = value;
                RaisePropertyChanged(nameof(MainPic));
            }
        }

        private string _productName = "";

        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (string.Equals(_productName, value, StringComparison.Ordinal))
                    return;
                _productName = value;
                RaisePropertyChanged(nameof(ProductName));
            }
        }

        private string _UpgradeButtonText = "";

        public string UpgradeButtonText
        {
            get { return _UpgradeButtonText; }
            set
            {
                if (string.Equals(_UpgradeButtonText, value, StringComparison.Ordinal))
                    return;
                _UpgradeButtonText = value;
                RaisePropertyChanged(nameof(UpgradeButtonText));
            }
        }

        #endregion

        #region 窗体事件

        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Detaches from both static events (removing a handler that was never added has no effect)
        /// and disposes both timers, so later tool output and ticks no longer drive this instance.
        /// </summary>
        public void OnDialogClosed()
        {
            CommonUtils.OnOutputReceived -= HandleEspExeOutput;
            OtaSerialPortUpdater.OnOutputReceived -= HandleEspExeOutputFREQ;
            StopUpgradeTimeoutTimer();
            StopCheckCpuStatus();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        #endregion

        #endregion

        #region 窗体关闭事件

        /// <summary>
        /// Raised by this class to close its window; RequestClose below is the IDialogAware event
        /// declared with it.
        /// </summary>
        public event Action CloseRequest;
        public event Action<IDialogResult> RequestClose;

        #endregion

        #region 升级进度过程中的弹框显示

        private bool _IsShowProcess;

        public bool IsShowProcess
        {
            get { return _IsShowProcess; }
            set
            {
                if (_IsShowProcess == value)
                    return;
                _IsShowProcess = value;
                RaisePropertyChanged(nameof(IsShowProcess));
            }
        }

        private int _ProgressBar;

        /// <summary>
        /// Set by the output handlers from parsed percentages; ShowRetrayButton resets it to 0.
        /// </summary>
        public int ProgressBar
        {
            get { return _ProgressBar; }
            set
            {
                if (_ProgressBar == value)
                    return;
                _ProgressBar = value;
                RaisePropertyChanged(nameof(ProgressBar));
            }
        }

        private bool _IsShowTipInfo;

        public bool IsShowTipInfo
        {
            get { return _IsShowTipInfo; }
            set
            {
                if (_IsShowTipInfo == value)
                    return;
                _IsShowTipInfo = value;
                RaisePropertyChanged(nameof(IsShowTipInfo));
            }
        }

        private string _TipInfo;

        public string TipInfo
        {
            get { return _TipInfo; }
            set
            {
                if (string.Equals(_TipInfo, value, StringComparison.Ordinal))
                    return;
                _TipInfo = value;
                RaisePropertyChanged(nameof(TipInfo));
            }
        }

        /// <summary>
        /// Always makes the tip box visible, even for an empty message.
        /// </summary>
        public void ShowTipInfo(string Message)
        {
            IsShowTipInfo = true;
            TipInfo = Message;
        }
        
        
        /// <summary>
        /// Example: text containing "(45 %)" yields 45, while "(45%)" without the space, or a
        /// number too large for int, yields 0. A successful parse also restarts the stall timer
        /// through UpdateDownloadProgress.
        /// </summary>
        public int ExtractProgress(string input)
        {
            Regex regex = new Regex(@"\((\d+) %\)");
            Match match = regex.Match(input);
            if (match.Success && match.Groups.Count > 1)
            {
                if (int.TryParse(match.Groups[1].Value, out int progress))
                {
                    UpdateDownloadProgress(progress);
                    return progress;
                }
            }
            return 0;
        }

        #endregion
    }
}
