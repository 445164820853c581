/*
 * Runs a gamepad firmware-upgrade dialog. It picks the product image and name by CPU type, then
 * starts a download or upgrade on a background task. For the screen path (cpuType 3) it downloads
 * a zip that holds a bin file, sends an upgrade command to the device, launches esptool.exe and
 * reads its console output for a percentage. Each parsed percentage restarts a watchdog timer. If
 * no progress ever arrives, the code shows an error and a guide window, then retries once a second
 * later. Static fields let other code reach the latest instance, the guide window and the
 * watchdog, and OnDialogClosed unsubscribes the output handler and disposes both timers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Controls;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Utils.Firmware;
using ICSharpCode.SharpZipLib.Zip;
using LibCommon.Utils;
using Prism.Services.Dialogs;
using TorsaRa.Common.DataManager;
using WebClient = System.Net.WebClient;
using TorsaRa.Common.Utils;
using TorsaRa.Common.Services;
using System.Globalization;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services.Protocol;
using System.Text.RegularExpressions;
using LibCommon.Enums;
using System.Timers;
using System.Media;
using Timer = System.Timers.Timer;
using Prism.Events;
using TorsaRa.Views.Dialog.Windwos;

namespace TorsaRa.ViewModels.Firmware
{
    public partial class FmUpgradeFPViewModel : BindableBase, IDialogAware
    {
        private FirmwareApiModel firmwareModel;
        public FirmwareApiModel FirmwareModel
        {
            get { return firmwareModel; }
            set
            {
                if (Equals(firmwareModel, value))
                    return;
                firmwareModel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Watchdog interval in seconds; it is multiplied by 1000 when the timer is built, so each
        /// tick comes 10 s apart.
        /// </summary>
        private int ScreenUpgradeTimeout = 10;
        /// <summary>
        /// Starts at -1 so the first tick never matches a current value of 0. With no esptool
        /// output, tick one moves 0 into this field and tick two finds 0 == 0 and reports an error,
        /// about 20 s after start.
        /// </summary>
        private int _lastDownloadedSize = -1;
        /// <summary>
        /// Holds the latest percentage parsed from esptool output, not a byte count.
        /// </summary>
        private int _currentDownloadedSize = 0; // 当前已下载的大小
        private bool IsScreenUpgradeTimeOut = false;//是否超时
        public bool IsStopCheckTimeOut=false;
        /// <summary>
        /// The constructor treats 2 as the dongle, whose image and name are swapped. It treats 3 as
        /// the screen, which subscribes to esptool output. StartUpdateGamePad also routes zip URLs
        /// to UpgradeScreen only for 3.
        /// </summary>
        public int CpuType;//10 单片机  40 无线模块2 , 130 屏幕升级
        public bool IsRetrayScreen=false;
        public bool IsRetrayChecking = false;
        private bool IsDownLoadSuccess = false;
        public string ScreenBinFullPath;

        /// <summary>
        /// Set by every constructor call, so the most recently built view model is the one
        /// GetInstance returns.
        /// </summary>
        public static FmUpgradeFPViewModel instance;
        private Timer _checkTimer;
        /// <summary>
        /// Static and shared by all instances; StartUpgradeScreenWithTimeout disposes the previous
        /// one before creating its own.
        /// </summary>
        private static Timer _timeoutTimer;
        public static WindowScreenUpgradeGuide _guideView;
        /// <summary>
        /// Guard so at most one guide window is open; ShowGuideWindow sets it and CloseGuideWindow
        /// clears it.
        /// </summary>
        public static bool IsShowGuideWindow = false;
        public FmUpgradeFPViewModel(FirmwareApiModel fmModel,int cpuType)
        {
            FirmwareModel = fmModel;
            CpuType = cpuType;
            MainPic = "\\Assets\\Resources\\product\\" + UniqueData.SelFDGDeviceInfo?.ResName +"\\main.png";
            // If SelFDGDeviceInfo is null, the null-conditional skips the whole chain including
            // ToUpper, and the key becomes just "GamePad_".
            string gamepadKey = "GamePad_" + UniqueData.SelFDGDeviceInfo?.ResName.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
            ProductName = GamePadConfig.GetGamepadName(gamepadKey, UniqueData.SelFDGDeviceInfo?.ShowGameHadleName);
            if (cpuType == 2)
            {
                MainPic = "\\Assets\\Resources\\images\\product\\common\\dongle.png";
                ProductName = StrResources.Upgrade_Dongle;
            }
            else if (cpuType == 3)
            {
                // Removed again in OnDialogClosed; without that the static event would keep
                // calling into a closed dialog.
                CommonUtils.OnOutputReceived += HandleEspExeOutput;
            }
            UpgradeButtonText = StrResources.Upgrad_button;
            instance = this;
        }
       
        public static FmUpgradeFPViewModel GetInstance()
        {
            return instance;
        }
        /// <summary>
        /// Called from ExtractProgress for every parsed percentage. Stop followed by Start restarts
        /// the interval, so the watchdog only ticks after a full 10 s with no new output.
        /// </summary>
        private void UpdateDownloadProgress(int totalRead)
        {
            _currentDownloadedSize = totalRead;
            _timeoutTimer?.Stop();
            _timeoutTimer?.Start();    // 重置定时器

        }
        /// <summary>
        /// 开启检查屏幕升级超时.
        /// </summary>
        public void StartUpgradeScreenWithTimeout()
        {
            IsScreenUpgradeTimeOut = false;
            // Disposes any watchdog left from an earlier attempt, so a retry does not leave two
            // timers comparing the same fields.
            StopUpgradeTimeoutTimer();
            _timeoutTimer = new System.Timers.Timer(ScreenUpgradeTimeout * 1000); 
            // Repeats every interval until StopUpgradeTimeoutTimer runs or completion sets
            // IsStopCheckTimeOut.
            _timeoutTimer.AutoReset = true;
            _timeoutTimer.Elapsed += (sender, e) =>
            {
                // Set once esptool reports 100 %, so ticks already queued do nothing.
                if (IsStopCheckTimeOut)//固件升级完会关闭检测屏通讯
                {
                    return;
                }
                
                FLog.d($"_currentDownloadedSize:{_currentDownloadedSize}____lastDownloadedSize:{_lastDownloadedSize}");
                //判断当前下载的文件大小和上次记录的是否相同
                if (_currentDownloadedSize == _lastDownloadedSize)
                {
                    // A stall above zero (for example 35 then 35 again) only sets this flag; an
                    // error is shown only when no progress has ever been seen.
                    IsScreenUpgradeTimeOut = true;
                    //如果_currentDownloadedSize<=0代表没有发生升级过程中的EXE进度消息 ,则超时
                    if (_currentDownloadedSize <= 0)
                    {
                        FLog.d("ERROR01");
                        ShowScreenError();
                    }
                }
                else if(_currentDownloadedSize==100)
                {
                    StopUpgradeTimeoutTimer();
                }else
                {
                    // Stores the value for the next tick's comparison. For example, readings of 20
                    // then 45 on successive ticks count as movement.
                    _lastDownloadedSize = _currentDownloadedSize;
                }
            };
            try
            {
                _timeoutTimer.Start();
            }finally
            {

            }
            
        } 
        /// <summary>
        /// 关闭屏幕升级超时，表示升级成功.
        /// </summary>
        public void StopUpgradeTimeoutTimer()
        {
            _timeoutTimer?.Stop();
            _timeoutTimer?.Dispose();
            _timeoutTimer = null;
        }
        /// <summary>
        /// 开启检测cpu是否为屏升级模式.
        /// </summary>
        public async void StartCheckCpuStatus()
        {
            // One-shot timer (AutoReset false): after 1 s OnTimedEvent retries the screen upgrade
            // once.
            _checkTimer = new System.Timers.Timer(1000); 
            _checkTimer.Elapsed += OnTimedEvent;
            _checkTimer.AutoReset = false; 
            _checkTimer.Start();
        }
        /// <summary>
        /// 关闭检测cpu是否为屏升级模式定时器.
        /// </summary>
        public void StopCheckCpuStatus()
        {
            _checkTimer?.Stop();
            _checkTimer?.Dispose();
            _checkTimer = null;
        }
        private void OnTimedEvent(System.Object source, ElapsedEventArgs e)
        {
            // Clearing this lets a later ShowScreenError schedule another retry. The timer is
            // disposed before the upgrade is restarted.
            IsRetrayChecking = false;
            FLog.d("重新检测中.....");
            StopCheckCpuStatus();
            StartScreenUpgrade(130);
        }
        /// <summary>
        /// Static lock so the watchdog thread and the esptool output handler cannot both schedule a
        /// retry at once.
        /// </summary>
        private static readonly object lockObject = new object();
        public void ShowScreenError()
        {
            FLog.d("升级失败");
            lock (lockObject)
            {
                // Makes the next StartUpdateGamePad call skip the download and go straight to
                // StartScreenUpgrade.
                IsRetrayScreen = true;
                if (!IsRetrayChecking)
                {
                    IsRetrayChecking = true;
                    StartCheckCpuStatus();
                }
                ShowTipInfo("请手动进入升级模式:  按住FN键的同时开机，即可进入屏幕升级模式");
                ShowGuideWindow(false);
            }
        }

        public  void ShowGuideWindow(bool isSuccess)
        {
            if (!IsShowGuideWindow)
            {
                IsShowGuideWindow = true;
                // Callers run on timer or process-output threads, so the window is created through
                // the dispatcher. ShowDialog blocks only inside that dispatched callback.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _guideView = new WindowScreenUpgradeGuide(isSuccess);
                    _guideView.Owner = Application.Current.MainWindow;
                    _guideView.ShowDialog();
                }), null);
            }
           
        }
        public void CloseGuideWindow()
        {
            if (IsShowGuideWindow)
            {
                IsShowGuideWindow = false;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // _guideView is assigned inside the dispatched show callback; both callbacks
                    // go through the same dispatcher, so the show runs before this close.
                    _guideView.Close();
                }), null);
            }

        }
        #region 执行屏幕升级
        /// <summary>
        /// Receives esptool console lines for cpuType 3. A "Found 0 serial ports" line means the
        /// device was not found and triggers the retry path; any other line is parsed for a
        /// percentage.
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
                FLog.d("output2:"+output);
                IsShowProcess = true;
                int process = 0;
                try
                {
                    // A parse failure leaves process at 0, which changes neither the bar nor the
                    // guide window.
                    process = ExtractProgress(output);
                }
                catch (Exception)
                {

                }
                
                FLog.d("[LCD]Esp tools response:" + output + " process:" + process);
                // The first positive percentage shows the device is flashing, so the manual-mode
                // guide window is closed.
                if (process > 0)
                {
                    ProgressBar = process;
                    CloseGuideWindow();//关闭引导窗口
                }
                if (process == 100)
                {
                    UpgradeButtonText = StrResources.Upgrade_finish;
                    ShowTipInfo(StrResources.Connect_Mode2_3_K2);
                    IsRetrayScreen = false;
                    StopUpgradeTimeoutTimer();
                    IsStopCheckTimeOut = true;
                    ShowGuideWindow(true);
                }
            }
           
           
        }
        #endregion

        #region UpdateCommand

        private DelegateCommand _UpdateCommand;

        public DelegateCommand UpdateCommand =>
            _UpdateCommand ?? (_UpdateCommand = new DelegateCommand(ExecuteUpdateCommand));

        /// <summary>
        /// The button shows the upgrading tip first, then starts the flow; the same command also
        /// serves retry and close after success.
        /// </summary>
        private void ExecuteUpdateCommand()
        {
            ShowTipInfo(StrResources.UpgradingTips);
            StartUpdateGamePad();
        }

        #endregion

        #region DialogAware

        public event Action CloseRequest;

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Prism calls this when the dialog closes. It detaches the static output event and
        /// disposes both timers so no tick or retry runs afterwards.
        /// </summary>
        public void OnDialogClosed()
        {
            CommonUtils.OnOutputReceived -= HandleEspExeOutput;
            StopUpgradeTimeoutTimer();
            StopCheckCpuStatus();
        }

        #endregion

        #region 开始下载固件
        /// <summary>
        /// 单片机 和 无限模块，默认自动开始执行升级
        /// 屏幕升级按钮执行，多一步，需要用户点击开始升级。
        /// </summary>
        /// <returns></returns>
        public async void StartUpdateGamePad()
        {
            // After a screen error, the button reruns flashing with the bin already downloaded.
            if (IsRetrayScreen)
            {
                StartScreenUpgrade(130);
                return;
            }
            // After a successful download, a second click just closes the dialog.
            if(IsDownLoadSuccess)
            {
                CloseRequest?.Invoke();
                return;
            }
            // Fire-and-forget: an exe URL goes to FmUtils.UpdateFirmware with cpuType cast to a
            // byte; a zip URL with cpuType 3 goes to UpgradeScreen.
            Task.Run(async () =>
            {
                if (FirmwareModel != null && UrlUtils.IsExeUrl(FirmwareModel.url))
                {
                    FmUtils fmUtils = new FmUtils();
                    fmUtils.UpdateFirmware(FirmwareModel.url, (byte)CpuType);
                }
                else if (CpuType == 3 && UrlUtils.IsZipUrl(FirmwareModel.url))
                {
                    UpgradeScreen();
                }
            }).ConfigureAwait(false);
            
            /**
             * 此处需要等待下载完成才能关闭升级窗口.
             */
            while (!FmUtils.IsDownLoadSuccess)
            {
                // Polls the static FmUtils.IsDownLoadSuccess every 100 ms. If it is never set, the
                // loop keeps polling for as long as the object lives.
                await Task.Delay(100);
            }
            IsDownLoadSuccess = FmUtils.IsDownLoadSuccess;
            if (FmUtils.IsDownLoadSuccess)
            {
                // For the screen, the dialog stays open because flashing continues after the
                // download; other types close once the download succeeds.
                if (CpuType == 3)
                {

                }
                else
                {
                    CloseRequest?.Invoke();
                }
            }
        }

        #endregion

        #region 开始下载屏幕bin文件并执行升级流程
        public async void UpgradeScreen()
        {
            Task.Run(async () =>
            {
                if (UrlUtils.IsZipUrl(FirmwareModel.url))
                {
                    // In DInput mode only a message dialog is shown; nothing is downloaded or
                    // flashed.
                    if (UniqueData.IsDInput())
                    {
                        WindowDialogHelper.ShowDialog("异常提示", "DIput模式下暂不支持升级，请切换到XIpunt模式进行升级", StrResources.Confirm);
                        return;
                    }
                    UpgradeButtonText = StrResources.Start_Download_FPSerial_FirmwareTool;
                    // 130 is passed both to the zip download and, through StartScreenUpgrade, to
                    // the device upgrade command.
                    byte mcuType = 130;
                    FmUtils fmUtils = new FmUtils();
                  
                    // The download result is the path of the bin file taken from the zip. It is
                    // kept in a field so retries can reuse it.
                    ScreenBinFullPath = await fmUtils.DownloadZipFile(FirmwareModel.url, mcuType, "bin"); 
                       StartScreenUpgrade(mcuType);
                }
            });   
        }
        /// <summary>
        /// 开始屏幕升级
        /// </summary>
        /// <param name="mcuType"></param>
        public void StartScreenUpgrade(byte mcuType = 130)
        {
            // Does nothing until a bin path exists, so a retry that fires before the download
            // finishes is dropped.
            if (!string.IsNullOrEmpty(ScreenBinFullPath))
            {
                // Order of steps: the upgrade command is sent now, esptool starts after 1 s, and
                // the watchdog starts after 5 s, once the tool has had time to print progress.
                Task.Delay(5000).ContinueWith(t =>
                {
                    StartUpgradeScreenWithTimeout();
                });
                GamePadSetService.SendUpgradeCmd(mcuType);
                // esptool.exe is expected in the application's base directory.
                string exeFullPath = AppDomain.CurrentDomain.BaseDirectory + "esptool.exe";
                Task.Delay(1000).ContinueWith(t =>
                {
                    CommonUtils.StartProgress(exeFullPath, ScreenBinFullPath);
                });
            }
        }
        #endregion

        #region Properties

        private string _mainPic;
        public string MainPic
        {
            get { return _mainPic; }
            set
            {
                // Each setter here uses the same pattern: an ordinal or value comparison skips the
                // change notification when the value is the same.
                if (String.Equals(_mainPic, value, StringComparison.Ordinal))
                    return;
                _mainPic = value;
                RaisePropertyChanged();
            }
        }

        private string _productName;
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (String.Equals(_productName, value, StringComparison.Ordinal))
                    return;
                _productName = value;
                RaisePropertyChanged();
            }
        }

        private string _UpgradeButtonText;
        public string UpgradeButtonText
        {
            get { return _UpgradeButtonText; }
            set
            {
                if (String.Equals(_UpgradeButtonText, value, StringComparison.Ordinal))
                    return;
                _UpgradeButtonText = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsShowProcess;
        private int _ProgressBar;
        private bool _IsShowTipInfo;
        private string _TipInfo;

        public bool IsShowProcess
        {
            get { return _IsShowProcess; }
            set
            {
                if (_IsShowProcess == value)
                    return;
                _IsShowProcess = value;
                RaisePropertyChanged();
            }
        }
        public int ProgressBar
        {
            get { return _ProgressBar; }
            set
            {
                if (_ProgressBar == value)
                    return;
                _ProgressBar = value;
                RaisePropertyChanged();
            }
        }
       
        public bool IsShowTipInfo
        {
            get { return _IsShowTipInfo; }
            set
            {
                if (_IsShowTipInfo == value)
                    return;
                _IsShowTipInfo = value;
                RaisePropertyChanged();
            }
        }
        public string TipInfo
        {
            get { return _TipInfo; }
            set
            {
                if (String.Equals(_TipInfo, value, StringComparison.Ordinal))
                    return;
                _TipInfo = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Sets visibility before the text, so the tip area is shown whenever a message is set.
        /// </summary>
        public void ShowTipInfo(string Message)
        {
            IsShowTipInfo = true;
            TipInfo = Message;
        }
        #endregion

        #region 提取esp.exe升级进度
        /// <summary>
        /// Matches text such as "(35 %)" in an esptool line and returns 35. A match also restarts
        /// the watchdog through UpdateDownloadProgress. Lines with no match return 0 and leave the
        /// watchdog alone.
        /// </summary>
        public  int ExtractProgress(string input)
        {
            
            string regexStr = "\\((\\d+) %\\)";
            var patternProcess = new Regex(regexStr);
            var matchProcess = patternProcess.Match(input);
            if (matchProcess.Success && matchProcess.Groups.Count > 1)
            {
                // 提取进度并转换为整数
                if (int.TryParse(matchProcess.Groups[1].Value, out int process))
                {
                    UpdateDownloadProgress(process);
                    return process;
                }

            }
            return 0;
        }
        #endregion
    }
}
