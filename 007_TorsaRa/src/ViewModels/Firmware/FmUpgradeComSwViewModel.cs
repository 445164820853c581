/*
 * Runs a dialog that upgrades the firmware of the selected gamepad, its dongle or its trigger chip
 * over an ISP link. The constructor reads the selected device from UniqueData and sets CpuType
 * from the deviceType argument. InitData then picks a GamepadModel row, and that assignment
 * configures the static WchIspHelper and starts device scanning. A background task fetches the
 * firmware metadata into FirmwareModel. The update command sends the upgrade command, waits for
 * WchIspHelper to connect, downloads a hex file and flashes it, and ends by showing the success or
 * error panel.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Model;
using TorsaRa.Common.Services;
using TorsaRa.Common.Utils;
using LibCommon.Common;
using LibCommon.Common.Delegate;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Threading;
using LibCommon.Services.Driver;
using TorsaRa.Common.Services.Protocol;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Utils;
using TorsaRa.Common.Services.Api;
using System.Diagnostics;
using System.Windows;
using System.Linq.Expressions;
using System.IO;

namespace TorsaRa.ViewModels.Firmware
{
    /// <summary>
    /// Bindable dialog model. Its state is shown through four panel flags (upgrade, process,
    /// success, error) and a tip line. It also writes chip settings into the static WchIspHelper,
    /// which all instances share.
    /// </summary>
    public class FmUpgradeComSwViewModel : BindableBase, IDialogAware, IConfigureService
    {
        /// <summary>
        /// 固件名称实际就是产品的设备型号
        /// </summary>
        public  String FirmwareName; //产品名称-无区分标签
      
        public  String CpuType; // cpu类型；

        public  String DeviceType;  // 设备类型；

        /// <summary>
        /// Static, so it is shared by every instance. Each constructor resets it to false.
        /// </summary>
        public static bool IsFoundDevice = false;  // 是否发现设备；

        public bool IsUpgradeSuccess = false;  // 是否升级成功；

        /// <summary>
        /// 设备列表
        /// </summary>
        private ObservableCollection<GamepadModel> _gamepadInfo;

        /// <summary>
        /// 强制升级的数据模型
        /// </summary>
        public FirmwareApiModel GamepadForceUpgradeModel;

        /// <summary>
        /// 是否下载成功；
        /// </summary>
        bool IsDownloadSuccess = false;
        /// <summary>
        /// 是否下载中；
        /// </summary>
        bool IsDownloadStatus = false;

        /// <summary>
        ///关闭弹窗
        /// </summary>
        private DelegateCommand _CloseCommand;
      
        /// <summary>
        /// 重启寻找设备
        /// </summary>
        private DelegateCommand _RetryCommand;

        /// <summary>
        ///返回弹窗事件
        /// </summary>
        public event Action CloseRequest;
        /// <summary>
        /// 选中的设备；
        /// </summary>
        private GamepadModel _selectGamepadInfo;  //选中的设备；
        /// <summary>
        /// Assigning a different non-null model reconfigures WchIspHelper for that chip and
        /// restarts scanning. Assigning the same instance returns at once, so it does not rescan.
        /// Assigning null stores null but skips both the configuration and the SelectGamepadInfo
        /// notification.
        /// </summary>
        public GamepadModel SelectGamepadInfo 
        {
            get
            {
                return this._selectGamepadInfo;
            }

            set
            {
                if (Equals(this._selectGamepadInfo, value))
                {
                    return;
                }
                this._selectGamepadInfo = value;
                // These notifications fire before the null check, so they are sent even when the
                // selection is cleared.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RetryCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateCommand)));

                if (_selectGamepadInfo != null)
                {
                    RaisePropertyChanged("SelectGamepadInfo");
                    // Matching is exact and case-sensitive. "k2ch547" gets the same series and
                    // boot pin as "ch547", and any other value takes the final branch. For
                    // example, the F1 row ("ch573") gets series 3 and boot pin 1. In every branch
                    // the series goes both to IspOption and to setIspChipSeries.
                    if (_selectGamepadInfo.CpuType == "ch582")
                    {
                        WchIspHelper.IspOption.IspMcuSeries = 6;
                        WchIspHelper.setIspChipSeries(6);
                        WchIspHelper.setBootPinNum(1);
                    }
                    else if (_selectGamepadInfo.CpuType == "ch547")
                    {
                        WchIspHelper.IspOption.IspMcuSeries = 2;
                        WchIspHelper.setIspChipSeries(2);
                        FLog.d("setBootPinNum:ch547");
                        WchIspHelper.setBootPinNum(0);
                    }
                    else if (_selectGamepadInfo.CpuType == "k2ch547")
                    {
                        WchIspHelper.IspOption.IspMcuSeries = 2;
                        WchIspHelper.setIspChipSeries(2);
                        FLog.d("setBootPinNum:ch547");
                        WchIspHelper.setBootPinNum(0);
                    }
                    else
                    {
                        WchIspHelper.IspOption.IspMcuSeries = 3;
                        WchIspHelper.setIspChipSeries(3);
                        WchIspHelper.setBootPinNum(1);
                    }

                    // The model's MucType is passed on after the series and boot pin are set, and
                    // scanning then starts with these settings.
                    WchIspHelper.setIspMcuType(_selectGamepadInfo.MucType);
                    StartScanMcu();
                }
            }
        }

        // 检测cpu
        public void StartScanMcu()
        {
            //先移除
            WchIspHelper.RemoveListen();
            // The listener is removed before it is added, so each selection change registers it
            // again instead of stacking a second registration.
            WchIspHelper.AddListen();
            WchIspHelper.StartEnumIspDeviceProcThread();
        }

        /// <summary>
        /// Backing fields for the bindable properties further down. Each setter below compares
        /// against its field before raising a change notification.
        /// </summary>
        private bool isShowSuccessInfo;
        private bool isShowFailedInfo;
        private string successInfo;
        private string failedInfo;
        private string _TipInfo;
        private bool _IsShowTipInfo;
        private bool _IsHideCLoseButton;
        private string _LoadingTipInfo;
        private string _UpgradeButtonText;
        private string _productName;
        private string _mainPic;
        private string uspage;
        private string statusStyle;
        private int progressBar;
        private string binFullPath;
        private string status;
        private string startBackground;
        private string statusForeground;
        private bool isShowUpgrade;
        private bool isShowProcess;
        private bool isShowSuccess;
        private bool isShowError;
        private FirmwareApiModel firmwareModel;
        private FDGDeviceInfo currentFDGDeviceInfo;
        private string _gamepadConnectStatus;
        private bool _IsLoading;

        /// <summary>
        /// IsForce true leaves IsHideCLoseButton false, and the default false sets it to true.
        /// deviceType is lower-cased before every comparison, so "Dongle" and "dongle" behave
        /// alike. A null deviceType throws at the ToLower call.
        /// </summary>
        public FmUpgradeComSwViewModel(string deviceType,bool IsForce = false)
        {
            IsLoading = false;
            IsFoundDevice = false;
            IsHideCLoseButton = !IsForce;
            DeviceType = deviceType.ToLower();
            CurrentFDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
            // With no selected device the constructor stops here. All panel flags stay false,
            // CpuType stays null, and neither InitData nor the download task runs.
            if(CurrentFDGDeviceInfo == null)
            {
                return;
            }
            MainPic = "\\Assets\\Resources\\product\\"+CurrentFDGDeviceInfo?.ResName+"\\main.png";
            StartBackground = "#3F3F3F";
            StatusForeground = "#00ffff";
            // Builds the lookup key from the resource name. For example, ResName "k1" gives
            // "GamePad_K1".
            string name = "GamePad_" + CurrentFDGDeviceInfo.ResName.ToUpper();
            ProductName = GamePadConfig.GetGamepadName(name, CurrentFDGDeviceInfo.ShowGameHadleName);
            USPAGE = "FFEF";
            // CpuType defaults to the device's own chip. The three overrides below use fixed
            // strings that InitData maps to fixed table rows.
            CpuType = CurrentFDGDeviceInfo?.CpuType;
            if (deviceType.ToLower() == "dongle")
            {
                USPAGE = "FFEE";
                CpuType = "ch571";
                MainPic = "\\Assets\\Resources\\images\\product\\common\\dongle.png";
                ProductName = StrResources.Upgrade_Dongle;
            }
            else if (deviceType.ToLower() == "trigger")
            {
                CpuType = "ch547";
            }
            else if (deviceType.ToLower() == "k2trigger")
            {
                CpuType = "k2ch547";
            }
            // Starting state: only the upgrade panel is visible.
            IsShowUpgrade = true;
            IsShowProcess = false;
            IsShowSuccess = false;
            IsShowError = false;

            // Clears any tip before the dongle check below may set one.
            UpdateErrorMsg(false, "");
            UpgradeButtonText = StrResources.Upgrad_button;

            StartBackground = "#0074FF";
            // CpuType other than "ch571" means a non-dongle upgrade. If the device is connected
            // through a dongle, a tip is shown, and StartUpdateGamePad will also refuse to start
            // in that case.
            if (CpuType != "ch571")
            {
                if (CurrentFDGDeviceInfo.ConnectType == FDGConncetType.Dongle)
                {
                    UpdateErrorMsg(true, StrResources.Upgrade_1tishi);
                    StartBackground = "#0074ff";
                }
            }
            // InitData has to run before ExecDownloadFile, because that method reads
            // SelectGamepadInfo.FirmName.
            InitData();
            // Runs on the thread pool, and the constructor does not wait for it. An update started
            // before FirmwareModel is set therefore goes to the failure path.
            new Task(async () =>
            {
                ExecDownloadFile();
            }).Start();
        }


        /// <summary>
        /// Builds the model table once, on the first call, and then chooses the row for the current
        /// device. The rows at indexes 3, 4 and 5 are addressed by position further down, so
        /// reordering the table changes which chip is chosen.
        /// </summary>
        public void InitData()
        {
            if (_gamepadInfo == null)
            {
                _gamepadInfo = new ObservableCollection<GamepadModel>
            {
                new GamepadModel()
                {
                    Id = 1,
                    Name = "F1",
                    CpuType = "ch573",
                    MucType = 115,
                    FirmName = "f1wch",
                    DeviceType = "F1",
                    ShowName = "F1"
                },
                new GamepadModel()
                {
                    Id = 2,
                    Name = "F1Pro",
                    CpuType = "ch573",
                    MucType = 115,
                    FirmName= "F1P",
                    DeviceType = "F1Pro",
                    ShowName = "F1 Pro"
                },
                new GamepadModel()
                {
                    Id = 3,
                    Name = "K1",
                    CpuType = "ch582",
                    MucType = 130,
                    FirmName= "K1",
                    DeviceType = "K1",
                    ShowName = "K1"
                },
                new GamepadModel()
                {
                    Id = 4,
                    Name = "Dongle",
                    CpuType = "ch571",
                    MucType = 113,
                    FirmName= "DONGLE",
                    DeviceType = "Dongle",
                    ShowName = "Dongle"
                },
                //该方式是强制升级的器件，需要指定到具体的外设
                new GamepadModel()
                {
                    Id = 5,
                    Name = "K1Trigger",
                    CpuType = "ch547",
                    MucType = 71,
                    FirmName= "K1TRIGGER",
                    DeviceType = "K1",
                    ShowName = "K1Trigger"
                },
                new GamepadModel()
                {
                    Id = 6,
                    Name = "K2Trigger",
                    CpuType = "k2ch547",
                    MucType = 71,
                    FirmName= "K2TRIGGER",
                    DeviceType = "K2",
                    ShowName = "K2Trigger"
                },
            };
            }
            //判断firwname是否匹配，匹配则详情，否者则实用 Fw
            for (int i = 0; i < _gamepadInfo.Count; i++)
            {
                // For non-dongle chips, the first row whose FirmName equals the device's
                // FirmwareName ignoring case is taken. Example: FirmwareName "k1" with CpuType
                // "ch582" fails against F1WCH and F1P, then matches K1 (row Id 3), which sets chip
                // series 6. For "ch571" the left operand is false, so FirmwareName is not read.
                // For other chips it is read from UniqueData directly, and a null name would
                // throw.
                if (CpuType != "ch571" && UniqueData.SelFDGDeviceInfo.FirmwareName.ToUpper() == _gamepadInfo[i].FirmName.ToUpper())
                {
                    SelectGamepadInfo = _gamepadInfo[i];
                    break;
                }
                else
                {
                    // For the three fixed chips the row is chosen on the first non-matching pass,
                    // normally i = 0. A trigger on a device whose FirmwareName is "F1WCH" would
                    // match row 0 first. If no row matches and CpuType is not one of these three,
                    // SelectGamepadInfo stays null.
                    if (CpuType == "ch571")
                    {
                        SelectGamepadInfo = _gamepadInfo[3];
                        break;
                    }
                    if (CpuType == "ch547")
                    {
                        SelectGamepadInfo = _gamepadInfo[4];
                        break;
                    }
                    if (CpuType == "k2ch547")
                    {
                        SelectGamepadInfo = _gamepadInfo[5];
                        break;
                    }
                }
            }
        }

        //预先下载固件；
        public async void ExecDownloadFile()
        {
            // Fetches the firmware record for the current chip into FirmwareModel and downloads
            // the file into the internet cache folder. A .zip is also unpacked and its first .bin
            // taken as BinFullPath. The flash step in StartUpdateGamePad takes only FirmwareModel
            // from here and downloads its own copy of the file.
            try
            {
                string firmwareName = SelectGamepadInfo?.FirmName;

                // The name and version sent differ by chip. The dongle uses the selected row's
                // FirmName with DongleVersion. Both trigger chips use TriggerFirmwareName with the
                // external chip version, which is null when ExtChipInfo is null. Gamepads use
                // FirmName with FirmwareVersion. The language argument is always "zh".
                if (CpuType == "ch571")
                {
                    // 下载Dongle;
                    FirmwareModel = FirmwareService.GetFirmware(firmwareName, CpuType, CurrentFDGDeviceInfo.DongleVersion, "zh");

                }
                else if (CpuType == "ch547")
                {
                    // 下载Trigger固件；
                    FirmwareModel = FirmwareService.GetFirmware(CurrentFDGDeviceInfo.TriggerFirmwareName, CpuType, CurrentFDGDeviceInfo.ExtChipInfo?.ExtCpuVerion, "zh");
                }
                else if (CpuType == "k2ch547")
                {
                    // 下载K2Trigger固件；
                    FirmwareModel = FirmwareService.GetFirmware(CurrentFDGDeviceInfo.TriggerFirmwareName, CpuType, CurrentFDGDeviceInfo.ExtChipInfo?.ExtCpuVerion, "zh");
                }
                else
                {
                    // 下载设备固件；
                    FirmwareModel = FirmwareService.GetFirmware(firmwareName, CpuType, CurrentFDGDeviceInfo.FirmwareVersion, "zh");
                }

                // A null record shows a network message and leaves the panels as they are. A later
                // update click then fails, because FirmwareModel is null.
                if (FirmwareModel == null)
                {
                    MainWindowViewModel.GetInstance().ShowMsg(false, "NetWork Error！");
                    return;
                }
                string BinDownLoadUrl = FirmwareModel.url;
                if (string.IsNullOrEmpty(BinDownLoadUrl))
                {
                    return;
                }
                // The extension comes from the URL string, while the file name comes from the
                // URI's local path. For example, ".../fw.zip" gives ".zip" and "fw.zip".
                string fileExtension = Path.GetExtension(BinDownLoadUrl);
                Uri fileUri = new Uri(BinDownLoadUrl);
                string fileName = Path.GetFileName(fileUri.LocalPath);
                string localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), fileName);
                // A millisecond timestamp names the folder, so each extraction goes into a new
                // directory.
                string targetDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), $"LannomexFirmwareDownload\\{TimeUtils.GetCurrentUnixTimestampMillis()}");
                bool isZipFile = fileExtension.Equals(".zip", StringComparison.OrdinalIgnoreCase);

                // For non-zip files BinFullPath is set before the download finishes.
                if (!isZipFile)
                {
                    BinFullPath = localFilePath;
                    await FirmwareService.DownloadFileAsync(BinDownLoadUrl, localFilePath);
                    return;
                }
                await FirmwareService.DownloadFileAsync(BinDownLoadUrl, localFilePath);
                FirmwareService.ExtractZipFile(localFilePath, targetDirectory);
                // Only the top level of the folder is searched, and the order of files is up to
                // the file system. If there is no .bin, BinFullPath keeps its earlier value.
                foreach (var filePath in Directory.EnumerateFiles(targetDirectory, "*.bin"))
                {
                    BinFullPath = filePath;
                    break;
                }

            }catch(Exception e)
            {
                // Exceptions from any step are logged locally and sent to the server. They change
                // no panel state.
                LibCommon.Utils.FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                FLog.d($"【FirmwareUpgrade】：telink bin File format error");
            }
        }

        //执行下载；
        public void StartUpdateGamePad()
        {
            // Returns silently if the upgrade already succeeded or is in progress, or if no device
            // is connected. It also refuses a dongle-connected device unless this dialog was
            // opened for the dongle.
            if (IsDownloadSuccess)
            {
                return;
            }
            if (IsDownloadStatus)
            {
                return;
            }
            if (!UniqueData.IsConnected)
            {
                return;
            }
            if(UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.Dongle)
            {
                if(DeviceType.ToLower() != "dongle")
                {
                    return;
                }
            }
            // Switches to the progress panel on the calling thread. All later state changes come
            // from worker threads.
            IsShowUpgrade = false;
            IsShowProcess = true;
            IsShowSuccess = false;
            IsShowError = false;
            // Set before the worker starts, so a second click returns at the check above.
            // downLoadFail clears it again, but downLoadSuccess does not, so after a success
            // further clicks do nothing.
            IsDownloadStatus = true;
            new Thread((o1) =>
            {
                if (SelectGamepadInfo == null)
                {
                    downLoadFail();
                    return;
                }
                // Casting is not needed here because MucType is passed as a byte, and every table
                // value (71 to 130) fits in that range.
                SendSoftwareUpgradeCmd(SelectGamepadInfo.MucType);
                //等待发送升级命令
                int deleyCount = 0;
                // Polls every 10 ms and gives up once the counter passes 2000. That is 2001
                // sleeps, or roughly 20 seconds, before the connect check below decides.
                while (!WchIspHelper.connectStatus)
                {
                    deleyCount++;
                    Thread.Sleep(10);
                    if (deleyCount > 200 * 10)
                    {
                        break;
                    }
                }
                FLog.d($"WchIspHelper.connectStatus end:"+WchIspHelper.connectStatus.ToString());
                //发送固件升级
                if (WchIspHelper.connectStatus == false)
                {
                    downLoadFail();
                    return;
                }
                FLog.d($"WchIspHelper.IsDownloading :"+WchIspHelper.IsDownloading.ToString());
                // Marked as downloading before the file transfer begins.
                WchIspHelper.IsDownloading = true;
                FirmwareApiModel firewareModel = FirmwareModel;
                if (firewareModel != null)
                {
                    FLog.d("url:" + firewareModel.url);
                    if (firewareModel.url == "" || firewareModel.url == null)
                    {
                        downLoadFail();
                        return;
                    }
                    Random ran = new Random();
                    // A random suffix gives each attempt a new file name, and the extension is
                    // always .hex. The path is joined by plain concatenation, so SavePath has to
                    // end with a directory separator.
                    string fileName = firewareModel.title + "_" + firewareModel.version + "_" + ran.Next().ToString() + ".hex";
                    string fileFullPath = FirmwareService.SavePath + fileName;
                    // A second worker runs the download, and the outer worker ends once it has
                    // started it.
                    new Thread(() =>
                    {
                        try
                        {
                            // Progress values follow a code. Values below 100 are shown as they
                            // are, and 100 or more pin the bar at 88. A value of -1 means failure,
                            // and 200 means the file is ready to flash. Example: 50 shows "…50%"
                            // with the bar at 50, and 200 leaves the bar at 88 and starts
                            // flashing. A value of -1 also reaches the bar and the text, since it
                            // is below 80.
                            FirmwareService.DownloadFile(firewareModel.url, fileName, new IDelegateCallback((progress) =>
                               {
                                   // 100是下载完成；
                                   //  88到100是下载文件
                                   if (progress >= 100)
                                   {
                                       ProgressBar = 88;
                                   }
                                   else
                                   {
                                       ProgressBar = progress;
                                   }
                                   if (progress == -1)
                                   {
                                       FLog.d("文件下载失败异常！");
                                       downLoadFail();
                                   }
                                   if (progress < 80)
                                   {
                                       GamepadConnectStatus = StrResources.Downloading + progress.ToString() + "%";
                                   }

                                   if (progress == 200)
                                   {
                                       // Waits 200 ms before flashing. The flash result 1 means
                                       // success, and any other value goes to the failure panel.
                                       Thread.Sleep(200);
                                       int result = WchIspHelper.ISPFlashDnThread_CH55xUSB(fileFullPath);
                                       if (result == 1)
                                       {
                                           downLoadSuccess();
                                       }
                                       else
                                       {
                                           FLog.d("芯片内容 下载失败！");
                                           downLoadFail();
                                       }
                                   }
                               }));
                        }
                        catch (Exception ex)
                        {
                            // Any exception that reaches this catch from DownloadFile is logged,
                            // sent to the server and shown as failure.
                            LibCommon.Utils.FLog.LogException(ex);
                            ALiErrLogUtils.SendLogToServer(ex);
                            FLog.d($"Firmware download error msg:{ex.Message} exception:{ex.StackTrace}");
                            downLoadFail();
                        }
                    }).Start();
                }
                else
                {
                    // No firmware record, either because the fetch failed or because the
                    // background download has not finished yet.
                    downLoadFail();
                }
            }).Start();
        }

        // 发送固件升级指令；
        public void SendSoftwareUpgradeCmd(byte mcuType)
        {
            // Thin wrapper that passes the chip's MucType to the device service.
            GamePadSetService.SendUpgradeCmd(mcuType);
        }

        /// <summary>
        /// Shows only the error panel and clears the in-progress flag, so the update button works
        /// again. It also drops the ISP listener.
        /// </summary>
        public void downLoadFail()
        {
            IsShowSuccess = false;
            IsShowProcess = false;
            IsShowUpgrade = false;
            IsShowError = true;
            IsDownloadStatus = false;
            WchIspHelper.RemoveListen();
        }

        /// <summary>
        /// Shows only the success panel. Both trigger chips also show a follow-up tip.
        /// SelectGamepadInfo is non-null here, because the worker checked it before flashing.
        /// </summary>
        public void downLoadSuccess()
        {
            IsShowError = false;
            IsShowProcess = false;
            IsShowUpgrade = false;
            IsShowSuccess = true;
            if (SelectGamepadInfo.CpuType == "ch547")
            {
                UpdateErrorMsg(true,StrResources.Connect_Mode2_3_K1_old);
            }
            if (SelectGamepadInfo.CpuType == "k2ch547")
            {
                UpdateErrorMsg(true,StrResources.Connect_Mode2_3_K1_old);
            }
            WchIspHelper.RemoveListen();
        }

        /// <summary>
        /// Used both to show a tip and, with false and an empty string, to clear it.
        /// </summary>
        public void UpdateErrorMsg(bool isShow, string msg)
        {
            IsShowTipInfo = isShow;
            TipInfo = msg;
        }

        #region 接口实现
        /// <summary>
        /// Created on first access and cached, so bindings always receive the same command
        /// instance.
        /// </summary>
        public DelegateCommand CloseCommand =>
            _CloseCommand ?? (_CloseCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// Raises CloseRequest and clears the main window's static reference to this dialog view.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            CloseRequest?.Invoke();
            MainWindowViewModel.fmComSwUpgradeView = null;
        }

        public DelegateCommand RetryCommand =>
           _RetryCommand ?? (_RetryCommand = new DelegateCommand(ExecuteRetryCommand));

        /// <summary>
        /// Starts the driver install on the thread pool without waiting for it. It then asks the
        /// main window to start a new upgrade for the selected FirmName, which is null if nothing
        /// is selected, and closes this dialog.
        /// </summary>
        private void ExecuteRetryCommand()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                LibCommon.Utils.FirmwareWchDriver.installDriver();
            });
            if (SelectGamepadInfo?.DeviceType == "k2")
            {
                MainWindowViewModel.GetInstance().FirmwareUpgrade(SelectGamepadInfo?.FirmName);
            }
            else
            {
                MainWindowViewModel.GetInstance().FirmwareUpgrade(SelectGamepadInfo?.FirmName);
            }
            ExecuteCloseCommand();
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Get-only with no initializer, so Title stays null.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// The dialog and service hooks do nothing. Closing is always allowed, and parameters
        /// passed on open are ignored.
        /// </summary>
        public void Configure()
        {
        }
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
        #endregion

        /// <summary>
        /// 升级固件
        /// </summary>
        public DelegateCommand UpdateCommand =>
            _UpdateCommand ?? (_UpdateCommand = new DelegateCommand(ExecuteUpdateCommand));

        private DelegateCommand _UpdateCommand;
       
        /// <summary>
        /// The command has no CanExecute, so every guard lives in StartUpdateGamePad.
        /// </summary>
        private void ExecuteUpdateCommand()
        {
            StartUpdateGamePad();
        }

        #region 弹窗提示
        /// <summary>
        ///升级成功
        /// </summary>
        public bool IsShowSuccessInfo
        {
            get
            {
                return this.isShowSuccessInfo;
            }
            // Same pattern as every setter below: an equal value returns early, so no redundant
            // notification is raised.
            set
            {
                if (this.isShowSuccessInfo == value)
                {
                    return;
                }
                this.isShowSuccessInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowSuccessInfo)));
            }
        }
       
        /// <summary>
        /// 升级失败
        /// </summary>
        public bool IsShowFailedInfo
        {
            get
            {
                return this.isShowFailedInfo;
            }
            set
            {
                if (this.isShowFailedInfo == value)
                {
                    return;
                }
                this.isShowFailedInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowFailedInfo)));
            }
        }
        /// <summary>
        /// 成功提示
        /// </summary>
        public string SuccessInfo
        {
            get
            {
                return this.successInfo;
            }
            // Raises FailedInfo as well as SuccessInfo, so bindings to both re-read their values.
            set
            {
                if (string.Equals(this.successInfo, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.successInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FailedInfo)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SuccessInfo)));
            }
        }

        /// <summary>
        /// 失败提示
        /// </summary>
        public string FailedInfo
        {
            get
            {
                return this.failedInfo;
            }
            set
            {
                if (string.Equals(this.failedInfo, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.failedInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FailedInfo)));
            }
        }

     

        /// <summary>
        /// 弹窗提示
        /// </summary>
        public string TipInfo
        {
            get
            {
                return _TipInfo;
            }
            set
            {
                if (string.Equals(_TipInfo, value, StringComparison.Ordinal))
                {
                    return;
                }
                _TipInfo = value;
                RaisePropertyChanged("TipInfo");

            }
        }
        /// <summary>
        /// 是否展示弹窗提示
        /// </summary>
        public bool IsShowTipInfo
        {
            get
            {
                return _IsShowTipInfo;
            }
            set
            {
                if (this._IsShowTipInfo == value)
                {
                    return;
                }
                this._IsShowTipInfo = value;
                RaisePropertyChanged("IsShowTipInfo");
            }
        }

        /// <summary>
        /// 是否展示关闭按钮 false:展示  true:隐藏 引导页DFU和不推荐手柄不能关闭
        /// </summary>
        public bool IsHideCLoseButton
        {
            get
            {
                return _IsHideCLoseButton;
            }
            // Written only by the constructor, from IsForce.
            set
            {
                if (this._IsHideCLoseButton == value)
                {
                    return;
                }
                this._IsHideCLoseButton = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsHideCLoseButton)));
            }
        }

        /// <summary>
        /// Loading提示
        /// </summary>
        public string LoadingTipInfo
        {
            get
            {
                return _LoadingTipInfo;
            }
            set
            {
                if (string.Equals(_LoadingTipInfo, value, StringComparison.Ordinal))
                {
                    return;
                }
                _LoadingTipInfo = value;
                RaisePropertyChanged("LoadingTipInfo");

            }
        }
        #endregion

        #region 按键事件


        /// <summary>
        /// 升级固件按钮提示
        /// </summary>
        public string UpgradeButtonText
        {
            get
            {
                return _UpgradeButtonText;
            }
            set
            {
                if (string.Equals(_UpgradeButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _UpgradeButtonText = value;
                RaisePropertyChanged("UpgradeButtonText");

            }
        }

        #endregion


        #region 页面处理

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                if (string.Equals(_productName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _productName = value;
                RaisePropertyChanged("ProductName");

            }
        }

        public string MainPic
        {
            get
            {
                return _mainPic;
            }
            set
            {
                if (string.Equals(_mainPic, value, StringComparison.Ordinal))
                {
                    return;
                }
                _mainPic = value;
                RaisePropertyChanged("MainPic");
            }
        }

        public string USPAGE
        {
            get
            {
                return uspage;
            }
            set
            {
                if (string.Equals(uspage, value, StringComparison.Ordinal))
                {
                    return;
                }
                uspage = value;
                RaisePropertyChanged("USPAGE");
            }
        }

        public string StatusStyle
        {
            get
            {
                return statusStyle;
            }
            set
            {
                if (string.Equals(statusStyle, value, StringComparison.Ordinal))
                {
                    return;
                }
                statusStyle = value;
                RaisePropertyChanged("StatusStyle");
            }
        }

        /// <summary>
        /// Written by the download callback. It holds values 0 to 87 as received, 88 once progress
        /// reaches 100 or more, and -1 on a failed download.
        /// </summary>
        public int ProgressBar
        {
            get
            {
                return progressBar;
            }
            set
            {
                if (progressBar == value)
                {
                    return;
                }
                progressBar = value;
                RaisePropertyChanged("ProgressBar");
            }
        }

        /// <summary>
        /// Written by ExecDownloadFile with the cached file, or with the first .bin extracted from
        /// a zip.
        /// </summary>
        public string BinFullPath
        {
            get
            {
                return binFullPath;
            }
            set
            {
                if (string.Equals(binFullPath, value, StringComparison.Ordinal))
                {
                    return;
                }
                binFullPath = value;
                RaisePropertyChanged("BinFullPath");
            }
        }



        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                if (string.Equals(this.status, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.status = value;
                RaisePropertyChanged("Status");
            }
        }

        public string StartBackground
        {
            get
            {
                return this.startBackground;
            }
            set
            {
                if (string.Equals(this.startBackground, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.startBackground = value;
                RaisePropertyChanged("StartBackground");
            }
        }

        public string StatusForeground
        {
            get
            {
                return this.statusForeground;
            }
            set
            {
                if (string.Equals(this.statusForeground, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.statusForeground = value;
                RaisePropertyChanged("StatusForeground");
            }
        }

        /// <summary>
        /// Exactly one of the four panel flags ends up true after the constructor,
        /// StartUpdateGamePad, downLoadFail and downLoadSuccess. Because each setter notifies on
        /// its own, a binding can briefly see zero or two flags set.
        /// </summary>
        public bool IsShowUpgrade
        {
            get
            {
                return this.isShowUpgrade;
            }
            set
            {
                if (this.isShowUpgrade == value)
                {
                    return;
                }
                this.isShowUpgrade = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowUpgrade)));
            }
        }

        public bool IsShowProcess
        {
            get
            {
                return this.isShowProcess;
            }
            set
            {
                if (this.isShowProcess == value)
                {
                    return;
                }
                this.isShowProcess = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowProcess)));
            }
        }

        public bool IsShowSuccess
        {
            get
            {
                return this.isShowSuccess;
            }
            set
            {
                if (this.isShowSuccess == value)
                {
                    return;
                }
                this.isShowSuccess = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowSuccess)));
            }
        }

        public bool IsShowError
        {
            get
            {
                return this.isShowError;
            }
            set
            {
                if (this.isShowError == value)
                {
                    return;
                }

                this.isShowError = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowError)));
            }
        }

        #endregion

        #region 自动更新
        /// <summary>
        /// 最新固件信息
        /// </summary>
        public FirmwareApiModel FirmwareModel
        {
            get
            {
                return firmwareModel;
            }
            // Set from the background download task, not the UI thread. It also notifies
            // UpdateCommand.
            set
            {
                if (Equals(firmwareModel, value))
                {
                    return;
                }
                firmwareModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateCommand)));
                RaisePropertyChanged("FirmwareModel");
            }
        }


        /// <summary>
        /// 当前设备信息
        /// </summary>
        public FDGDeviceInfo CurrentFDGDeviceInfo
        {
            get
            {
                return currentFDGDeviceInfo;
            }
            // Set once in the constructor from UniqueData.SelFDGDeviceInfo. InitData and
            // StartUpdateGamePad read UniqueData directly, so the two can differ if the global
            // selection changes later.
            set
            {
                if (Equals(currentFDGDeviceInfo, value))
                {
                    return;
                }
                currentFDGDeviceInfo = value;
                RaisePropertyChanged("CurrentFDGDeviceInfo");
            }
        }

        #endregion


        #region 绑定手柄相关

        /// <summary>
        /// 升级固件状态
        /// </summary>
        public string GamepadConnectStatus
        {
            get
            {
                return _gamepadConnectStatus;
            }
            // Updated only while progress is below 80. From that point on the text keeps the last
            // value shown below 80.
            set
            {
                if (string.Equals(_gamepadConnectStatus, value, StringComparison.Ordinal))
                {
                    return;
                }
                _gamepadConnectStatus = value;
                RaisePropertyChanged("GamepadConnectStatus");

            }
        }

        /// <summary>
        /// 是否在加载手柄
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            // Only ever set to false, in the constructor.
            set
            {
                if (this._IsLoading == value)
                {
                    return;
                }
                this._IsLoading = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        #endregion
    }
}
