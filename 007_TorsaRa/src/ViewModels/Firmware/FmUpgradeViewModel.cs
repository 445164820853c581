/*
 * Drives a firmware upgrade dialog. The user picks a device model from a fixed catalogue, sees the
 * cloud release notes for it, and flashes a downloaded hex file through a WchIspManager. Choosing
 * a model in SelectGamepadInfo configures the manager's chip settings, restarts device scanning
 * and looks up firmware info on a background thread. When the manager raises DeviceConnected,
 * UpdateGamePad moves the dialog to the "ready" stage. The start command runs StartUpdateGamePad,
 * which downloads the file on a new thread and, once the progress callback reports 200, writes it
 * to the chip. Each attempt ends in DownLoadSuccess or DownLoadFail, and both restart scanning.
 * The three Show*Button flags together encode which stage the dialog is in, and closing the dialog
 * stops the scan.
 */
using LibCommon.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using TorsaRa.Assets.Localization.Language;
using LibCommon.Common.Delegate;
using LibCommon.Services.FirmwareDriver.WchIsp;
using TorsaRa.Common;
using LibCommon.Services.Driver;
using System.Linq;
using LibCommon.Utils;
using TorsaRa.Common.Utils;
using TorsaRa.Common.Services.Api;
using System.Windows;

namespace TorsaRa.ViewModels.Firmware
{
    /// <summary>
    /// Hosted as a Prism dialog through IDialogAware. All UI state is exposed as bindable
    /// properties whose setters return early when the value is unchanged, so PropertyChanged fires
    /// only on real changes.
    /// </summary>
    class FmUpgradeViewModel : BindableBase, IConfigureService, IDialogAware
    {
        private readonly IRegionManager regionManager;
        private IRegionNavigationJournal journal;
        public static String currentLanguage;
        public static FDGDeviceFirmware gamepadModel;

        #region 字段
        private string _appTitle;
        private string _mClearDataFlashText;
        private ObservableCollection<FDGDeviceFirmware> _gamepadInfo;
        private ObservableCollection<FirmwareUpgreadeInfo> _upgreadeInfo;
        private ObservableCollection<ProductSnModel> productSn;
        private FDGDeviceFirmware _selectGamepadInfo;
        private ProductSnModel _selectProductSn;
        private String _gamepadConnectStatus;
        private String _gamepadEndStatus;
        private String _upgradeHelpTip;
        private String _upgradeTitle;
        private String _upgradeContent;
        private int _downloadProgress;
        private int _selectIndex;
        /// <summary>
        /// The single ISP manager, created in the constructor. All scanning, chip configuration and
        /// flashing go through it, and its connect and disconnect events feed the view model.
        /// </summary>
        private WchIspManager _wchIspManager;
        private bool _isIndicatorVisible;
        private bool _isProductSnVisible;
        /// <summary>
        /// Defaults to false, so data flash is not cleared unless the user opts in. The value is
        /// pushed to the manager both by the IsClearDataFlash setter and whenever a device is
        /// selected.
        /// </summary>
        private bool isClearDataFlash = false;
        private String _currentLanguage;
        private readonly IEventAggregator _eventAggregator;
        #endregion

        public bool ShowProductSnBox
        {
            get { return _showProductSnBox; }
            set
            {
                if (_showProductSnBox == value)
                    return;
                _showProductSnBox = value;
                RaisePropertyChanged("ShowProductSnBox");
            }
        }


        /// <summary>
        /// 请求关闭对话时引发的事件,参数为DialogResult
        /// </summary>
        public event Action<IDialogResult> RequestClose;


        public DelegateCommand UploadFileCommand { get; private set; }


        public DelegateCommand GoConnectSuccessCommand { get; private set; }


        public DelegateCommand GoFirstCommand { get; private set; }
        /// <summary>
        /// These three flags mark the stage. The dialog starts with only the "unconnected" button
        /// shown. UpdateGamePad, goCheckGamePadFirstStatus, DownLoadFail and DownLoadSuccess each
        /// set all three so that exactly one is visible.
        /// </summary>
        private bool _showUnConnectButton = true;

        private bool _showConnectButton = false;

        private bool _showDownloadEndButton = false;

        private bool _showClearDataFlashBox = false;

        private bool _showProductSnBox = false;

        /// <summary>
        /// Only DownLoadSuccess sets this to true, and DownLoadFail sets it back to false. While it
        /// is true, StartUpdateGamePad does nothing and goCheckGamePadFirstStatus closes the
        /// firmware window instead of just resetting.
        /// </summary>
        public bool IsDownloadSuccess = false;



        /// <summary>
        /// 构造函数
        /// </summary>
        public FmUpgradeViewModel(IRegionManager _regionManager)
        {
            // The event handlers are attached before InitData runs. InitData may set
            // SelectGamepadInfo, which starts a device scan, so the handlers must already be in
            // place to receive any connection that scan finds.
            regionManager = _regionManager;
            //初始化 wchIspManager 添加事件
            _wchIspManager = new WchIspManager();
            _wchIspManager.DeviceConnected += OnDeviceConnected;
            _wchIspManager.DeviceDisconnected += OnDeviceDisconnected;
            
            //初始化数据
            InitData();
            
            // GoConnectSuccessCommand starts the download and flash. GoFirstCommand returns to the
            // first step, or closes the window after a successful flash.
            GoConnectSuccessCommand = new DelegateCommand(StartUpdateGamePad);
            GoFirstCommand = new DelegateCommand(goCheckGamePadFirstStatus);
            // If the WCH driver check reports no driver, installation is started through
            // ExecuteRepairDriverCmd. That call runs on the thread pool, so the constructor does
            // not wait for it.
            if (!FirmwareWchDriver.chekDriversisExits())
            {
                //安装驱动
                ExecuteRepairDriverCmd();
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // The null checks build each catalogue only once, so calling InitData again keeps the
            // existing collections. The status reset and the preselection below still run on every
            // call.
            if (_gamepadInfo == null)
            {
                // Each entry pairs a display name with the values handed to the ISP manager
                // (MucType, ChipSeries, BootPinNum). CpuType and FirmName drive the cloud firmware
                // lookup, and FirmName is also matched against the main window's selection.
                _gamepadInfo = new ObservableCollection<FDGDeviceFirmware>
                {
                    new FDGDeviceFirmware
                    {
                        // Id matters only where entries share a CpuType. For "ch571",
                        // SelectGamepadInfo gives Id 7 the BS1 help tip and every other Id the
                        // dongle tip.
                        Id= 3,
                        Name=StrResources.GamePad_k1,
                        CpuType="ch582",MucType = 0x82,
                        ChipSeries=0x06,
                        BootPinNum=1,
                        FirmName="K1",
                        DeviceType="K1"

                    },
                    new FDGDeviceFirmware
                    {
                        Id= 4,
                        Name=StrResources.GamePad_k1f1f2_dongle,
                        CpuType="ch571",
                        MucType=0x71,
                        ChipSeries=0x03,
                        BootPinNum=1,
                        FirmName="DONGLE",
                        DeviceType= "Dongle"
                    },
                    new FDGDeviceFirmware
                    {
                        Id= 5,
                        Name=StrResources.GamePad_k1_trigger,
                        CpuType="ch547",
                        MucType=0x47,
                        ChipSeries=0x02,
                        BootPinNum=0,
                        FirmName="K1TRIGGER",
                        DeviceType="K1"
                    },

                    new FDGDeviceFirmware
                    {
                        Id= 6,
                        Name= StrResources.GamePad_k2_trigger,
                        CpuType="k2ch547",
                        MucType=0x47,
                        ChipSeries=0x02,
                        BootPinNum=0,
                        FirmName="K2TRIGGER",
                        DeviceType="K2"
                    },
                    new FDGDeviceFirmware
                    {
                        Id= 7,
                        Name= StrResources.Product_BS1,
                        CpuType="ch571",
                        MucType=0x71,
                        ChipSeries=0x03,
                        BootPinNum=1,
                         FirmName="BS1",
                        DeviceType="BS1"
                    },
                    new FDGDeviceFirmware
                    {
                        Id= 8,
                        Name= StrResources.Product_Name_BS2,
                        CpuType="ch591",
                        MucType=0x91,
                        ChipSeries=0x0C,
                        BootPinNum=1,
                         FirmName="BS2",
                        DeviceType="BS2"
                    },
                    new FDGDeviceFirmware
                    {
                        Id= 8,
                        Name= StrResources.Product_Name_BS2Pro,
                        CpuType="ch591",
                        MucType=0x91,
                        ChipSeries=0x0C,
                        BootPinNum=1,
                         FirmName="BS2Pro",
                        DeviceType="BS2Pro"
                    }
                };
            }
            if (_upgreadeInfo == null)
            {
                _upgreadeInfo = new ObservableCollection<FirmwareUpgreadeInfo>
                {
                    new FirmwareUpgreadeInfo
                    {
                        Type= 1,
                        Name="升级手柄"
                    },
                    new FirmwareUpgreadeInfo
                    {
                        Type= 2,
                        Name="升级接收器"
                    }
                };
            }

            if (productSn == null)
            {
                // SelectProductSn compares ShowName against "NR" and "NL" to decide which FirmName
                // to write into the current device entry.
                productSn = new ObservableCollection<ProductSnModel>
                {
                    new ProductSnModel
                    {
                        Type = 1,
                        ShowName ="NR"
                    },
                    new ProductSnModel
                    {
                        Type = 2,
                        ShowName ="NL"
                    }
                };

            }
           

            // Resets the dialog to the unconnected status with the spinner hidden before any
            // preselection happens.
            GamepadConnectStatus = StrResources.GamepadUnConnectStatus;
            IsIndicatorVisible = false;


         


            // Preselects the model the main window already has selected. Its DeviceType is
            // lowercased, and the two "eva" variants are folded onto their base names before
            // matching. For example, "BS2ProEVA" becomes "bs2proeva", then "bs2pro", which matches
            // the entry whose FirmName is "BS2Pro".
            if (MainWindowViewModel.GetInstance().SelFDGDeviceFirmware != null)
            {
                String deviceType = MainWindowViewModel.GetInstance().SelFDGDeviceFirmware.DeviceType.ToLower();
                if (deviceType == "bs2proeva")
                    deviceType = "bs2pro";
                if(deviceType == "bs1eva")
                    deviceType = "bs1";

                // Picks the first entry whose lowercased FirmName equals the adjusted type. If
                // nothing matches, the result is null, the setter skips chip configuration, and no
                // scan starts until the user picks a model.
                SelectGamepadInfo = _gamepadInfo.FirstOrDefault(t => t.FirmName.ToLower() == deviceType);
            }

          

        }

        // 设备连接回调
        private void OnDeviceConnected(object sender, FDGDeviceFirmware deviceInfo)
        {
            FLog.d("设备已连接!");
            FLog.d(deviceInfo.ToString());
            // Forwards the reported device to UpdateGamePad, which decides from IsConnect whether
            // the UI advances.
            UpdateGamePad(deviceInfo);
        }

        // 设备断开回调
        private void OnDeviceDisconnected(object sender, FDGDeviceFirmware deviceInfo)
        {
            FLog.d("设备已断开!");
            FLog.d(deviceInfo.ToString());
        }

        /// <summary>
        /// The parameter hides the static gamepadModel field of the same name, and that field is
        /// not written here.
        /// </summary>
        public void UpdateGamePad(FDGDeviceFirmware gamepadModel)
        {
           
            // Only a connected device changes anything. It hides the spinner, shows only the
            // "start" button and sets the status to the start-upgrade text.
            if (gamepadModel.IsConnect)
            {
                IsIndicatorVisible = false;
                ShowConnectButton = true;
                ShowUnConnectButton = false;
                ShowDownloadEndButton = false;
                GamepadConnectStatus = StrResources.StartUpgrade;
            }

        }


        public void Configure()
        {

        }

        /// <summary>
        /// The command is created lazily on first access. Its handler starts installDriver on the
        /// thread pool and returns at once, so neither completion nor errors are reported back.
        /// </summary>
        private DelegateCommand _RepairDriverCmd; public DelegateCommand RepairDriverCmd => _RepairDriverCmd ?? (_RepairDriverCmd
        = new DelegateCommand(ExecuteRepairDriverCmd)); void ExecuteRepairDriverCmd()
        {
            Task.Run(()=> { 
            FirmwareWchDriver.installDriver();
            });
          
        }

        /// <summary>
        /// 检查固件版本信息
        /// </summary>
        public async void CheckFirmwareVersion()
        {
            // Queries FirmwareService with the selected FirmName, CpuType and FirmwareVersion,
            // always in "zh". SelectGamepadInfo must be non-null because its members are read
            // directly. The setters call this from new threads, so the title and content
            // properties are assigned off the caller's thread.
            FirmwareApiModel firmwareModel = FirmwareService.GetFirmware(SelectGamepadInfo.FirmName, SelectGamepadInfo.CpuType, SelectGamepadInfo.FirmwareVersion, "zh");
            if (firmwareModel != null)
            {
                // A found record fills the release-note title and body; a null record clears both
                // to empty strings.
                UpgradeTitle = firmwareModel.title;
                UpgradeContent = firmwareModel.desc;
              
            }
            else
            {
                UpgradeTitle = "";
                UpgradeContent = "";
            }

        }

        /// <summary>
        /// 跳转到检查手柄状态
        /// </summary>
        public void goCheckGamePadFirstStatus()
        {

            // Returns to the first step by setting SelectIndex to 0, showing only the
            // "unconnected" button and restoring the unconnected status. The same command
            // therefore acts as "back" after a failure and as "finish" after a success.
            SelectIndex = 0;
            ShowUnConnectButton = true;
            ShowConnectButton = false;
            ShowDownloadEndButton = false;
            GamepadConnectStatus = StrResources.GamepadUnConnectStatus;
            if (IsDownloadSuccess)
            {
                // After a successful flash, this same command also asks the main window view model
                // to close the firmware window.
                MainWindowViewModel.GetInstance().CLoseFirmwareWindow();
            }

        }
        /// <summary>
        /// 开始下载文件
        /// </summary>
        public void StartUpdateGamePad()
        {
            // Guard order matters. A finished flash makes the call a no-op. A missing selection or
            // a device the manager does not report as connected goes straight to DownLoadFail,
            // which shows the end button and restarts scanning.
            if (IsDownloadSuccess)
            {
            }
            else if (SelectGamepadInfo == null)
            {
                DownLoadFail();
                return;
            }
            else if (!_wchIspManager.IsConnected)
            {
                DownLoadFail();

                return;
            }
            else
            {
                GamepadConnectStatus = StrResources.Downloading;
                IsIndicatorVisible = true;
                // DownLoadFail clears this shared flag again, so every failure path that follows
                // resets it.
                WchIspHelper.IsDownloading = true;

                // This is the same lookup as CheckFirmwareVersion. A null record, or a record with
                // an empty url, ends in DownLoadFail with the spinner hidden.
                FirmwareApiModel firewareModel = FirmwareService.GetFirmware(SelectGamepadInfo.FirmName, SelectGamepadInfo.CpuType,SelectGamepadInfo.FirmwareVersion, "zh");
                if (firewareModel != null)
                {
                    FLog.d("url:" + firewareModel.url);
                    if (string.IsNullOrEmpty(firewareModel.url))
                    {
                        IsIndicatorVisible = false;
                        DownLoadFail();
                        return;
                    }
                    Random random = new Random();
                    // Builds a name of the form title_version_random.hex. For example, title "K1",
                    // version "1.2" and random 12345 give "K1_1.2_12345.hex", so repeated
                    // downloads are unlikely to reuse an earlier name.
                    string fileName = firewareModel.title + "_" + firewareModel.version + "_" + random.Next().ToString() + ".hex";
                    // Plain concatenation adds no separator, so SavePath must end with one. The
                    // flasher is given this full path while DownloadFile receives only fileName,
                    // so the flasher relies on the file being stored under SavePath.
                    string fileFullPath = FirmwareService.SavePath + fileName;

                    // A dedicated thread keeps the download off the caller's thread. An exception
                    // thrown out of DownloadFile is logged, sent to the server through
                    // ALiErrLogUtils, and ends in DownLoadFail.
                    new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            //文件下载
                            FirmwareService.DownloadFile(firewareModel.url, fileName, new IDelegateCallback(async  (int progress) =>
                            {
                                // The callback value is mapped onto the bar. Values of 100 or more
                                // show as 88, and lower values show as given. For example, 45 sets
                                // the bar to 45 and the status to the downloading text plus "45%",
                                // while 100 and 200 both show 88 and leave the text unchanged.
                                if (progress >= 100)
                                {
                                    DownloadProgress = 88;
                                }
                                else
                                {
                                    DownloadProgress = progress;
                                }
                                // -1 is the callback's failure signal; it is logged and routed to
                                // DownLoadFail.
                                if (progress == -1)
                                {
                                    FLog.d("文件下载失败异常！");
                                    DownLoadFail();
                                }
                                if (progress < 80)
                                {
                                    GamepadConnectStatus = StrResources.Downloading + progress.ToString() + "%";
                                }
                                // 200 is the only value that starts writing the downloaded file to
                                // the chip.
                                if (progress == 200)
                                {
                                    Thread.Sleep(200);
                                   // In this code a return value of 1 from DownloadFirmwareAsync
                                   // means the chip was written; any other value is treated as
                                   // failure.
                                   int downStatus = await _wchIspManager.DownloadFirmwareAsync(fileFullPath);

                                    if (downStatus == 1)
                                    {
                                        DownLoadSuccess();
                                    }
                                    else
                                    {
                                        FLog.d("芯片内容 下载失败！");
                                        DownLoadFail();
                                    }


                                    }

                            }));
                        }
                        catch (System.Exception e)
                        {
                            FLog.LogException(e);
                            ALiErrLogUtils.SendLogToServer(e);
                            DownLoadFail();
                        }
                    })).Start();


                }
                else
                {
                    IsIndicatorVisible = false;
                    DownLoadFail();
                }


            }
        }

        /// <summary>
        /// 下载文件失败
        /// </summary>
        public void DownLoadFail()
        {
            // The failure end state shows only the end button and clears both
            // WchIspHelper.IsDownloading and IsDownloadSuccess. It then restarts scanning so that
            // a re-plugged device can be detected for another attempt.
            FLog.d("downLoadFail");
            ShowDownloadEndButton = true;
            ShowConnectButton = false;
            ShowUnConnectButton = false;
            WchIspHelper.IsDownloading = false;
            IsDownloadSuccess = false;
            StartFoundDeviceThread();

        }

        /// <summary>
        /// 下载文件成功
        /// </summary>
        public void DownLoadSuccess()
        {
            // The success end state sets IsDownloadSuccess, so the next GoFirstCommand closes the
            // window.
            GamepadConnectStatus = StrResources.DownloadSuccess;
            FLog.d("downLoadSuccess");
            ShowDownloadEndButton = true;
            ShowConnectButton = false;
            ShowUnConnectButton = false;
            IsDownloadSuccess = true;

            // CpuType is lowercased before comparing, which covers the two ch547-based entries
            // (the K1 and K2 trigger models). Those entries additionally show a tip message once
            // flashing finishes.
            if (SelectGamepadInfo.CpuType.ToLower() == "ch547" || SelectGamepadInfo.CpuType.ToLower() == "k2ch547")
            {
                IsShowTipInfo = true;
                String strInfo = StrResources.Connect_Mode2_3_K1_old;
                TipInfo = strInfo;

            }
            // Scanning is restarted after success as well, just as on failure.
            StartFoundDeviceThread();
        }

        public bool ShowDownloadEndButton
        {
            get { return _showDownloadEndButton; }
            set
            {
                if (_showDownloadEndButton == value)
                    return;
                _showDownloadEndButton = value;
                RaisePropertyChanged("ShowDownloadEndButton");
            }
        }

        public bool ShowClearDataFlashBox
        {
            get { return _showClearDataFlashBox; }
            set
            {
                if (_showClearDataFlashBox == value)
                    return;
                _showClearDataFlashBox = value;
                RaisePropertyChanged("ShowClearDataFlashBox");
            }
        }

        public bool IsIndicatorVisible
        {
            get { return _isIndicatorVisible; }
            set
            {
                if (_isIndicatorVisible == value)
                    return;
                _isIndicatorVisible = value;
                RaisePropertyChanged("IsIndicatorVisible");
            }
        }

        public bool IsProductSnVisible
        {
            get { return _isProductSnVisible; }
            set
            {
                if (_isProductSnVisible == value)
                    return;
                _isProductSnVisible = value;
                RaisePropertyChanged("IsProductSnVisible");
            }
        }


        public bool ShowUnConnectButton
        {
            get { return _showUnConnectButton; }
            set
            {
                if (_showUnConnectButton == value)
                    return;
                _showUnConnectButton = value;
                RaisePropertyChanged("ShowUnConnectButton");
            }
        }

        public bool ShowConnectButton
        {
            get { return _showConnectButton; }
            set
            {
                if (_showConnectButton == value)
                    return;
                _showConnectButton = value;
                RaisePropertyChanged("ShowConnectButton");
            }
        }


        /// <summary>
        /// Holds the value the callback mapped. It stays at 88 for any reported value of 100 or
        /// more, including the 200 that starts flashing.
        /// </summary>
        public int DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                if (_downloadProgress == value)
                    return;
                _downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }


        public string GamepadConnectStatus
        {
            get { return _gamepadConnectStatus; }
            set
            {
                // String setters use ordinal comparison, so only an exact character-for-character
                // change raises PropertyChanged.
                if (string.Equals(_gamepadConnectStatus, value, StringComparison.Ordinal))
                    return;
                _gamepadConnectStatus = value;
                RaisePropertyChanged("GamepadConnectStatus");
            }
        }

        public string GamepadEndStatus
        {
            get { return _gamepadEndStatus; }
            set
            {
                if (string.Equals(_gamepadEndStatus, value, StringComparison.Ordinal))
                    return;
                _gamepadEndStatus = value;
                RaisePropertyChanged("GamepadEndStatus");
            }
        }

        public string UpgradeHelpTip
        {
            get { return _upgradeHelpTip; }
            set
            {
                if (string.Equals(_upgradeHelpTip, value, StringComparison.Ordinal))
                    return;
                _upgradeHelpTip = value;
                RaisePropertyChanged("UpgradeHelpTip");
            }
        }

        public string UpgradeTitle
        {
            get { return _upgradeTitle; }
            set
            {
                if (string.Equals(_upgradeTitle, value, StringComparison.Ordinal))
                    return;
                _upgradeTitle = value;
                RaisePropertyChanged("UpgradeTitle");
            }
        }

        public string UpgradeContent
        {
            get { return _upgradeContent; }
            set
            {
                if (string.Equals(_upgradeContent, value, StringComparison.Ordinal))
                    return;
                _upgradeContent = value;
                RaisePropertyChanged("UpgradeContent");
            }
        }

        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                if (_selectIndex == value)
                    return;
                _selectIndex = value;
                RaisePropertyChanged("SelectIndex");
            }
        }

        /// <summary>
        /// After notifying, this rewrites FirmName on the currently selected catalogue entry: "NR"
        /// becomes "f1wch" and "NL" becomes "F1P". Because the entry itself is changed, later
        /// firmware lookups and downloads use the new name. The setter expects a non-null value and
        /// an existing device selection, since it reads both.
        /// </summary>
        public ProductSnModel SelectProductSn
        {
            get { return _selectProductSn; }
            set
            {
                if (Equals(_selectProductSn, value)) return;
                _selectProductSn = value;
                RaisePropertyChanged("SelectProductSn");

                if (SelectProductSn.ShowName == "NR")
                {
                    _selectGamepadInfo.FirmName = "f1wch";
                }
                else if (SelectProductSn.ShowName == "NL")
                {
                    _selectGamepadInfo.FirmName = "F1P";
                }

                // Refreshes the release notes on a new thread, using the rewritten FirmName.
                new Thread(new ThreadStart(() =>
                {
                    CheckFirmwareVersion();
                })).Start();
            }
        }

        /// <summary>
        /// A non-null selection sets the help tip from CpuType, pushes the chip settings to the
        /// manager, restarts scanning and fetches the firmware info in the background. For example,
        /// the BS2 entry ("ch591") gets the BS1 help tip, the dongle ("ch571", Id 4) gets the
        /// dongle tip, and an unknown CpuType falls back to the generic tip.
        /// </summary>
        public FDGDeviceFirmware SelectGamepadInfo
        {
            get { return _selectGamepadInfo; }
            set
            {
                if (Equals(_selectGamepadInfo, value))
                    return;
                _selectGamepadInfo = value;
                if (_selectGamepadInfo != null)
                {
                    switch (_selectGamepadInfo.CpuType)
                    {
                        case "ch571":
                            switch (_selectGamepadInfo.Id)
                            {
                                case 7:
                                    {
                                        UpgradeHelpTip = StrResources.upgradeBS1HelpTip;
                                    }
                                    break;
                                default:
                                    {
                                        UpgradeHelpTip = StrResources.upgradeDongleHelpTip;
                                    }
                                    break;
                            }

                            break;

                        case "ch582":
                            UpgradeHelpTip = StrResources.upgradeGamePadK1HelpTip;
                            break;

                        case "ch547":
                            UpgradeHelpTip = StrResources.upgradeGamePadK1TriggerHelpTip;
                            break;

                        case "k2ch547":
                            UpgradeHelpTip = StrResources.upgradeGamePadK2TriggerHelpTip;
                            break;

                        case "ch591":
                            UpgradeHelpTip = StrResources.upgradeBS1HelpTip;
                            break;

                        default:
                            {
                                UpgradeHelpTip = StrResources.GamePadHelpTip;
                            }
                            break;
                    }

                    //设置mcu类型
                    _wchIspManager.SetMcuType(_selectGamepadInfo.MucType);
                    _wchIspManager.SetChipSeries(_selectGamepadInfo.ChipSeries);
                    _wchIspManager.SetBootPinNumber(_selectGamepadInfo.BootPinNum);

                    FLog.d("IsClearDataFlash" + IsClearDataFlash.ToString());

                    // Re-sends the user's current clear-data-flash choice, so it carries over to
                    // the newly selected model.
                    _wchIspManager.SetClearDataFlash(IsClearDataFlash);
                    //开启扫描线程
                    StartFoundDeviceThread();

                    //获取云端固件信息
                    new Thread(new ParameterizedThreadStart((o) =>
                    {
                        CheckFirmwareVersion();
                    })).Start();
                }
                // PropertyChanged is raised after the configuration, and it is also raised when
                // the value is set to null.
                RaisePropertyChanged("SelectGamepadInfo");
            }
        }


        //重新开始扫描设备
        public void StartFoundDeviceThread()
        {
            _wchIspManager.StopDeviceScan();
            _wchIspManager.StartDeviceScan();
        }

        public bool CanCloseDialog()
        {
            // The dialog never blocks closing.
            return true;
        }


        /// <summary>
        /// 对话框被关闭时做相应处理
        /// </summary>
        public void OnDialogClosed()
        {
            // Closing the dialog stops scanning.
            _wchIspManager.StopDeviceScan();
        }


        public void OnDialogOpened(IDialogParameters parameters)
        {

        }


        private DelegateCommand _closeWindowCmd;
        public DelegateCommand CloseWindowCmd => _closeWindowCmd ?? (_closeWindowCmd = new DelegateCommand(ExecuteCloseWindowCmd));


        /// <summary>
        /// Stops scanning first, then asks the main window view model to close the firmware window.
        /// </summary>
        void ExecuteCloseWindowCmd()
        {
            //关闭时停止扫描
            _wchIspManager.StopDeviceScan();
            MainWindowViewModel.GetInstance().CLoseFirmwareWindow();

        }

        //标题
        public string AppTitle
        {
            get => _appTitle;
            set
            {
                if (string.Equals(_appTitle, value, StringComparison.Ordinal))
                    return;
                _appTitle = value;
                RaisePropertyChanged("AppTitle");
            }
        }

        public string mClearDataFlashText
        {
            get => _mClearDataFlashText;
            set
            {
                if (string.Equals(_mClearDataFlashText, value, StringComparison.Ordinal))
                    return;
                _mClearDataFlashText = value;
                RaisePropertyChanged("mClearDataFlashText");
            }
        }


        private bool _dialogResult;
        /// <summary>
        /// 对话框点击的按钮类型
        /// </summary>
        public bool DialogResult
        {
            get => _dialogResult;
            set
            {
                if (_dialogResult == value) return;
                _dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }





        public ObservableCollection<FDGDeviceFirmware> GamepadInfo
        {
            get { return _gamepadInfo; }
            set
            {
                if (Equals(_gamepadInfo, value)) return;
                _gamepadInfo = value;
                RaisePropertyChanged("GamepadInfo");
            }
        }

        public ObservableCollection<FirmwareUpgreadeInfo> UpgreadeInfo
        {
            get { return _upgreadeInfo; }
            set
            {
                if (Equals(_upgreadeInfo, value)) return;
                _upgreadeInfo = value;
                RaisePropertyChanged("UpgreadeInfo");
            }
        }

        public ObservableCollection<ProductSnModel> ProductSn
        {
            get { return productSn; }
            set
            {
                if (Equals(productSn, value)) return;
                productSn = value;
                RaisePropertyChanged("ProductSn");
            }
        }


        /// <summary>
        /// The setter forwards the new value to the manager immediately, so toggling it affects the
        /// currently configured model without reselecting it.
        /// </summary>
        public bool IsClearDataFlash
        {
            get => isClearDataFlash;
            set
            {
                if (isClearDataFlash == value) return;
                isClearDataFlash = value;
                _wchIspManager.SetClearDataFlash(value);
                RaisePropertyChanged("IsClearDataFlash");
            }
        }
        /// <summary>
        /// The title required by IDialogAware simply returns AppTitle.
        /// </summary>
        public String Title => AppTitle;
        //是否显示提示信息
        public bool IsShowTipInfo
        {
            get { return _IsShowTipInfo; }
            set
            {
                if (_IsShowTipInfo == value)
                    return;
                _IsShowTipInfo = value;
                RaisePropertyChanged("IsShowTipInfo");
            }
        }
        //提示信息
        public String TipInfo
        {
            get { return _TipInfo; }
            set
            {
                if (string.Equals(_TipInfo, value, StringComparison.Ordinal))
                    return;
                _TipInfo = value;
                RaisePropertyChanged("TipInfo");
            }
        }

        private bool _IsShowTipInfo;
        private String _TipInfo;


    }
}
