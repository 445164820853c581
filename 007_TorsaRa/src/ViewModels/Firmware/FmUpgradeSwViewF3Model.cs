/*
 * Downloads a firmware zip, finds a HID device and streams the image to it in packets, while
 * exposing bindable state to a dialog view. The constructor starts the download on a background
 * task. Unless the device is in xinput mode, it also starts a one-second timer that searches for
 * the device by fixed vendor and product IDs and the usage page in USPAGE. Once the device is
 * open, a chain of async reads feeds each reply into ota_write, which sends the next packet, so
 * the device paces the transfer. CloseDevice resets the shared state and restarts the search after
 * a disconnect or stall.
 */
using TorsaRa.Assets.Localization.Language;
using Language = TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Model;
using LibCommon.Utils;
using Microsoft.Win32.SafeHandles;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using TorsaRa.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using LibCommon;

namespace TorsaRa.ViewModels.Firmware
{
    /// <summary>
    /// Prism dialog view model; its fields are read and written from the UI thread, the timer
    /// thread, async read callbacks and tasks started in this class.
    /// </summary>
    class FmUpgradeSwViewF3Model : BindableBase, IDialogAware, IConfigureService
    {
        /// <summary>
        /// Set once the end packet is sent; after that TimerUp stops searching and CloseDevice no
        /// longer shows the retry view.
        /// </summary>
        public bool IsUpgradeSuccess = false;
        public string FirmwareName;
        /// <summary>
        /// Static, so one value is shared by every instance; set true when USB_SearchDevice opens
        /// the device and false in CloseDevice and in the constructor.
        /// </summary>
        public static bool IsFoundDevice;
        /// <summary>
        /// Taken only by ExecuteRetryCommand, and only while its task is created and started, not
        /// while the task runs.
        /// </summary>
        public object lockobj = new object();

        /// <summary>
        /// Compared with "xinput"; in that mode the constructor skips the device search and
        /// ExecuteUpdateCommand switches the device to DInput first.
        /// </summary>
        public string GamepadMode;


        #region PROPERTY

        // 产品名称
        private string _productName;

        // 产品图片
        private string _mainPic;
        private string startBackground;
        private string statusForeground;

        // 显示更新部分
        private bool isShowUpgrade;

        // 显示升级中
        private bool isShowProcess;

        // 显示升级成功
        private bool isShowSuccess;

        // 显示升级失败
        private bool isShowError;
        private FirmwareApiModel firmwareModel;
        private FDGDeviceInfo currentFDGDeviceInfo;

        #endregion

        #region COMMAND

        private DelegateCommand _CloseCommand;

        private DelegateCommand _RetryCommand;

        private DelegateCommand<string> _UpdateCommand;

        #endregion

        #region VARIABLE

        /// <summary>
        /// Size of every report buffer and of the packet built by ota_write.
        /// </summary>
        private const int MAX_REPORT_DATA_NUM = 64;
        /// <summary>
        /// Read from offset 2 of the image in ExecDownloadFile and only logged.
        /// </summary>
        private uint bin_fw_version = 0;
        /// <summary>
        /// Working copy of sendBytes that ota_write fills for each packet; a List so the last byte
        /// can be dropped and the report ID inserted in front.
        /// </summary>
        List<byte> sendLists = null;
        /// <summary>
        /// Set when the start packet goes out; used to log the total transfer time when the end
        /// packet is built.
        /// </summary>
        private DateTime otaStartTime;

        /// <summary>
        /// A flags enum, but user_sendDataToDevice compares with ==, so only a single value selects
        /// a branch.
        /// </summary>
        [Flags]
        private enum SENDTYPE
        {
            FEATURE = 0x01,
            OUTPUT = 0x02,
            WRITE = 0x04,
        }

        /// <summary>
        /// Percent progress computed in ota_write; the 4 s and 6 s checks scheduled there read it
        /// to detect a transfer that never started.
        /// </summary>
        private long ota_jindu = 0;

        /// <summary>
        /// 2 MiB buffer holding the firmware image followed by 16 bytes of 0xFF, so the last
        /// 16-byte block can be read past the end of the image.
        /// </summary>
        private byte[] source_binchar = new byte[1024 * 1024 * 2];
        /// <summary>
        /// Image length in bytes, read from offset 24 of the bin file; 0 until the download
        /// finishes.
        /// </summary>
        private uint source_bin_size = 0;
        /// <summary>
        /// Last four bytes of the image; 0 or 0xFFFFFFFF make check_bin_is_ok refuse the upgrade,
        /// and it stays 0 if no image was loaded.
        /// </summary>
        private uint bin_crc = 0;

        //段包
        private ushort ota_index = 0;
        /// <summary>
        /// Transfer state: 0 idle, 1 start packet pending, 2 sending data blocks. ExecuteStartWrite
        /// sets 1, ota_write moves it to 2 and back to 0 after the end packet, and a device error
        /// or CloseDevice resets it to 0. ota_index above counts 16-byte blocks.
        /// </summary>
        private byte start_ota_flag = 0;

        /// <summary>
        /// Static buffer filled with 0xFF in USB_SearchDevice, so every instance shares it.
        /// </summary>
        static byte[] DefaultSendBytes = new byte[MAX_REPORT_DATA_NUM];
        /// <summary>
        /// Never written, so each packet starts as 64 zero bytes when ota_write copies it.
        /// </summary>
        private byte[] sendBytes = new byte[MAX_REPORT_DATA_NUM];
        /// <summary>
        /// Prepended to each packet in ota_write just before it is written.
        /// </summary>
        byte report_id = 0x05;

        /// <summary>
        /// Native handles filled by UsbAPI.findDevice; -1 means none. The FileStream wraps the read
        /// handle, while the feature and output report calls in user_sendDataToDevice use the write
        /// handle.
        /// </summary>
        int hWriteDevHandle = -1;
        int hReadDevHandle = -1;
        /// <summary>
        /// Report sizes reported by findDevice and reset to 0 before each search. BeginAsyncRead
        /// sizes its buffer from the input length, and ota_write writes OutputReportByteLength
        /// bytes.
        /// </summary>
        int InputReportByteLength = 0xffff;
        int OutputReportByteLength = 0xffff;
        int FeatureReportByteLength = 0xffff;

        /// <summary>
        /// Created by SetTimer; it ticks every second until a device is found.
        /// </summary>
        public System.Timers.Timer checkTimer;
        /// <summary>
        /// True while the device is open. The commands busy-wait on it, ota_write and
        /// user_sendDataToDevice send nothing without it, and CloseDevice clears it.
        /// </summary>
        bool findDev_flag = false;
        /// <summary>
        /// user_sendDataToDevice replaces this with the caller's array on every send.
        /// </summary>
        byte[] sendReportDataBuf = new byte[MAX_REPORT_DATA_NUM];
        byte[] getReportDataBuf = new byte[MAX_REPORT_DATA_NUM];

        /// <summary>
        /// Async stream over the read handle; it carries both the chain of reads and the packet
        /// writes.
        /// </summary>
        FileStream hidDevice = null;

        bool get_fw_version = false;

        private string uspage;

        private string binFullPath;

        /// <summary>
        /// Copy of the last input report; ReadCompleted writes it and Read_File_Data_Process_YKQ
        /// parses it on a separate task.
        /// </summary>
        private byte[] readFileDataBuf = new byte[MAX_REPORT_DATA_NUM];

        private int progressBar;

        private string status;

        private string statusStyle;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Builds the dialog state for the given firmware record from UniqueData.SelFDGDeviceInfo
        /// and starts the download at once. IsHideCLoseButton is set to the negation of IsForce.
        /// CurrentFDGDeviceInfo must be non-null, because its ResName is read without a check.
        /// </summary>
        public FmUpgradeSwViewF3Model(FirmwareApiModel ForceUpgradeModel, string mode, bool IsForce = false)
        {
            // The flag is static, so a previous dialog may have left it set.
            IsFoundDevice = false;
            GamepadMode = mode;
            FirmwareModel = ForceUpgradeModel;
            IsHideCLoseButton = !IsForce;
            CurrentFDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
            StartBackground = "#3F3F3F";
            StatusForeground = "#00ffff";
            findDev_flag = false;

            // Usage page used by USB_SearchDevice: gamepads use FFEF, and the dongle branch below
            // switches to FFEE. The setter calls CloseDevice, which does nothing here because
            // findDev_flag is still false.
            USPAGE = "FFEF";

            // K2-series devices take the picture folder from the device's resource name; all
            // others take it from the firmware record's ShowPicRes.
            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                MainPic = "\\Assets\\Resources\\product\\" + UniqueData.SelFDGDeviceInfo?.ResName + "\\main.png";
            }
            else
            {
                MainPic = "\\Assets\\Resources\\product\\" + FirmwareModel.ShowPicRes + "\\main.png";
            }

            // For example, a ResName of "abc" gives the key "GamePad_ABC"; ShowGameHadleName is
            // passed along with the key.
            String gamepadNameKey = "GamePad_" + CurrentFDGDeviceInfo.ResName.ToUpper();

            ProductName = GamePadConfig.GetGamepadName(gamepadNameKey, CurrentFDGDeviceInfo.ShowGameHadleName);

            //dongle设备
            if (FirmwareModel.DeviceType == UpgradeDeviceTypeEnum.Dongle)
            {
                USPAGE = "FFEE";
                MainPic = "\\Assets\\Resources\\images\\product\\common\\dongle.png";
                ProductName = Language.StrResources.Upgrade_Dongle;
            }

            //升级按钮默认文本
            UpgradeButtonText = Language.StrResources.Upgrad_button;

            // ExecDownloadFile is async void, so this task ends at its first await and the image
            // fields are filled later. An upgrade started before then fails the CRC check.
            new Task(() =>
            {
                ExecDownloadFile();

            }).Start();


            IsShowUpgrade = true;
            IsShowProcess = false;
            IsShowSuccess = false;
            IsShowError = false;
            UpdateErrorMsg(false, "");

            // In xinput mode no search timer starts here; ExecuteUpdateCommand switches the mode
            // and starts the search itself.
            if (GamepadMode == "xinput")
            {
                UpgradeButtonText = Language.StrResources.Upgrad_button;
                StartBackground = "#0074FF";
            }
            else
            {
                SetTimer();
            }

            // A gamepad connected over WIFI gets the tip shown from the start.
            if (FirmwareModel.DeviceType == UpgradeDeviceTypeEnum.GamePad && CurrentFDGDeviceInfo.ConnectType == FDGConncetType.WIFI)
            {
                UpdateErrorMsg(true, Language.StrResources.Upgrade_1tishi);
                StartBackground = "#0074ff";
            }
        }

        /// <summary>
        /// Sets the visibility and the text of the tip line together; UpdateErrorMsg(false, "")
        /// hides it.
        /// </summary>
        public void UpdateErrorMsg(bool isShow, string msg)
        {
            IsShowTipInfo = isShow;
            TipInfo = msg;
        }

        #endregion

        public string Title => string.Empty;

        #region FUNCTIONS

        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Raised by ExecuteCloseCommand to close the dialog.
        /// </summary>
        public event Action CloseRequest;

        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Closes the search timer when the dialog goes away; the HID stream is not closed here.
        /// </summary>
        public void OnDialogClosed()
        {
            checkTimer?.Close();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        #endregion


        #region PROPERTY

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName
        {
            get { return _productName; }
            set
            {
                if (string.Equals(_productName, value, StringComparison.Ordinal)) return;
                _productName = value;
                RaisePropertyChanged(nameof(ProductName));
            }
        }

        /// <summary>
        /// 产品图片
        /// </summary>
        public string MainPic
        {
            get { return _mainPic; }
            set
            {
                if (string.Equals(_mainPic, value, StringComparison.Ordinal)) return;
                _mainPic = value;
                RaisePropertyChanged(nameof(MainPic));
            }
        }

        /// <summary>
        /// 页码
        /// </summary>
        public string USPAGE
        {
            get
            {
                return uspage;
            }
            // Changing the page closes an open device; the timer restarted by CloseDevice then
            // searches with the new page.
            set
            {
                if (string.Equals(uspage, value, StringComparison.Ordinal)) return;
                uspage = value;
                RaisePropertyChanged(nameof(USPAGE));
                CloseDevice();
            }
        }

        /// <summary>
        /// 状态文本颜色
        /// </summary>
        public string StatusStyle
        {
            get
            {
                return statusStyle;
            }
            set
            {
                if (string.Equals(statusStyle, value, StringComparison.Ordinal)) return;
                statusStyle = value;
                RaisePropertyChanged(nameof(StatusStyle));
            }
        }

        /// <summary>
        /// 升级进度条
        /// </summary>
        public int ProgressBar
        {
            get
            {
                return progressBar;
            }
            set
            {
                if (progressBar == value) return;
                progressBar = value;
                RaisePropertyChanged(nameof(ProgressBar));
            }
        }

        /// <summary>
        /// 升级文件地址
        /// </summary>
        public string BinFullPath
        {
            get
            {
                return binFullPath;
            }
            set
            {
                if (string.Equals(binFullPath, value, StringComparison.Ordinal)) return;
                binFullPath = value;
                RaisePropertyChanged(nameof(BinFullPath));
            }
        }

        /// <summary>
        /// 升级状态
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                if (string.Equals(status, value, StringComparison.Ordinal)) return;
                status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// 状态背景颜色
        /// </summary>
        public string StartBackground
        {
            get
            {
                return startBackground;
            }
            set
            {
                if (string.Equals(startBackground, value, StringComparison.Ordinal)) return;
                startBackground = value;
                RaisePropertyChanged(nameof(StartBackground));
            }
        }

        /// <summary>
        /// 状态文本颜色
        /// </summary>
        public string StatusForeground
        {
            get
            {
                return statusForeground;
            }
            set
            {
                if (string.Equals(statusForeground, value, StringComparison.Ordinal)) return;
                statusForeground = value;
                RaisePropertyChanged(nameof(StatusForeground));
            }
        }

        /// <summary>
        /// 显示升级部分
        /// </summary>
        public bool IsShowUpgrade
        {
            get
            {
                return isShowUpgrade;
            }
            set
            {
                if (isShowUpgrade == value) return;
                isShowUpgrade = value;
                RaisePropertyChanged(nameof(IsShowUpgrade));
            }
        }

        /// <summary>
        /// 显示升级中
        /// </summary>
        public bool IsShowProcess
        {
            get
            {
                return isShowProcess;
            }
            set
            {
                if (isShowProcess == value) return;
                isShowProcess = value;
                RaisePropertyChanged(nameof(IsShowProcess));
            }
        }

        /// <summary>
        /// 显示升级成功
        /// </summary>
        public bool IsShowSuccess
        {
            get
            {
                return isShowSuccess;
            }
            set
            {
                if (isShowSuccess == value) return;
                isShowSuccess = value;
                RaisePropertyChanged(nameof(IsShowSuccess));
            }
        }

        /// <summary>
        /// 显示升级失败
        /// </summary>
        public bool IsShowError
        {
            get
            {
                return isShowError;
            }
            set
            {
                if (isShowError == value) return;
                isShowError = value;
                RaisePropertyChanged(nameof(IsShowError));
            }
        }

        /// <summary>
        /// 需要强制升级的固件数据
        /// </summary>
        public FirmwareApiModel FirmwareModel
        {
            get
            {
                return firmwareModel;
            }
            set
            {
                if (Equals(firmwareModel, value)) return;
                firmwareModel = value;
                RaisePropertyChanged(nameof(FirmwareModel));
            }
        }

        public FDGDeviceInfo CurrentFDGDeviceInfo
        {
            get
            {
                return currentFDGDeviceInfo;
            }
            set
            {
                if (Equals(currentFDGDeviceInfo, value)) return;
                currentFDGDeviceInfo = value;
                RaisePropertyChanged(nameof(CurrentFDGDeviceInfo));
            }
        }

        #endregion

        #region COMMANDS

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public DelegateCommand CloseCommand => _CloseCommand ?? (_CloseCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// Closes the dialog at once and leaves clearing the main window's loading state to a
        /// background task.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            // The timer is stopped here, again inside the task and once more afterwards; it can
            // still be null in xinput mode, hence the null checks.
            checkTimer?.Stop();
            checkTimer?.Close();
            Task.Run(async () =>
            {
                checkTimer?.Stop();
                checkTimer?.Close();
                FLog.d("【FirmwareUpgrade】：ExecuteCloseCommand");
                {
                    // Clears the main window's reference to this dialog and sends the upgrade
                    // notice with true.
                    MainWindowViewModel.fmSwUpgradeView = null;
                    FmUpgradeNotice.NoticeFMUpgrade(true);

                    // Waits until the device drops off or 10 s pass: the continuation sets
                    // isTimeout while the loop polls IsConnected every 50 ms. If the device stays
                    // connected, the loading overlay shows for the full 10 s.
                    bool isTimeout = false;
                    Task.Delay(10000).ContinueWith((t) =>
                    {
                        isTimeout = true;
                    });
                    await Task.Delay(200);
                    MainWindowUpdateLoading(true, Language.StrResources.Upgrade_checking);
                    while (UniqueData.IsConnected && !isTimeout)
                    {
                        await Task.Delay(50);
                    }
                }
                // Reached after either exit from the loop, so IsFirmwareUpdating is cleared even
                // after a timeout.
                MainWindowUpdateLoading(false);
                UniqueData.IsFirmwareUpdating = false;
            });

            checkTimer?.Stop();
            checkTimer?.Close();
            // Raised without waiting for the task above.
            CloseRequest?.Invoke();
        }


        public DelegateCommand RetryCommand => _RetryCommand ?? (_RetryCommand = new DelegateCommand(ExecuteRetryCommand));

        /// <summary>
        /// Restarts the transfer on the open device without the 4 s delay that ExecuteUpdateCommand
        /// adds.
        /// </summary>
        private void ExecuteRetryCommand()
        {
            lock (lockobj)
            {

                new Task(() =>
                {
                    // While disconnected, shows a tip and schedules another retry 1 s later, so
                    // the command keeps polling until the connection returns; each attempt starts
                    // a new task.
                    if (!UniqueData.IsConnected)
                    {

                        FLog.d("Checking Connected Status:" + UniqueData.IsConnected);

                        StartBackground = "#3F3F3F";
                        UpdateErrorMsg(true, Language.StrResources.Upgrade_Erro_Tip2);
                        Task.Delay(1000).ContinueWith((t) =>
                        {
                            ExecuteRetryCommand();
                        }).ConfigureAwait(false);
                        return;
                    }

                    IsShowProcess = true;
                    IsShowUpgrade = false;
                    IsShowSuccess = false;
                    IsShowError = false;
                    // Blocks this task, polling every 50 ms with no timeout, until the
                    // timer-driven search finds the device.
                    while (!findDev_flag)
                    {
                        Thread.Sleep(50);
                    }
                    UpdateErrorMsg(true, "");
                    // If a transfer is already running, ExecuteStartWrite returns at its
                    // start_ota_flag check.
                    ExecuteStartWrite();
                }).Start();
            }
        }


        public DelegateCommand<string> UpdateCommand => _UpdateCommand ?? (_UpdateCommand = new DelegateCommand<string>(ExecuteUpdateCommand));
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="uspageType"></param>
        private void ExecuteUpdateCommand(string uspageType)
        {
            // An xinput device is switched to DInput, and 2 s later the mode is read back from the
            // selected device.
            if (GamepadMode == "xinput")
            {
                GamePadModeService.SwitchMode("DInput");

                GamepadMode = "dinput";

                System.Threading.Tasks.Task.Delay(2000).ContinueWith(t =>
                {
                    if (UniqueData.SelFDGDeviceInfo != null)
                    {
                        GamepadMode = UniqueData.SelFDGDeviceInfo.ConnectMode.ToLower();
                    }
                });
            }


            // A gamepad on a WIFI connection that has not been found yet gets an error toast, and
            // the command stops here.
            if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIFI && FirmwareModel.DeviceType == UpgradeDeviceTypeEnum.GamePad && !findDev_flag)
            {
                ShowError(Language.StrResources.Upgrade_Erro_Tip1);
            }
            else
            {
                // A dongle upgrade with a BLE device shows an error toast but still continues.
                if (UniqueData.SelFDGDeviceInfo != null && FirmwareModel.DeviceType == UpgradeDeviceTypeEnum.Dongle)
                {
                    if (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.BLE)
                    {
                        ShowError(Language.StrResources.Error_tip1);
                    }
                }


                // Starts a search if the device has not been found yet; in xinput mode the
                // constructor never started one.
                if (!findDev_flag)
                {
                    if (GamepadMode == "XInput")
                    {
                        GamePadModeService.SwitchMode("DInput");
                    }
                    SetTimer();
                }
                // Shows the progress view right away, before the device is found.
                IsShowProcess = true;
                IsShowUpgrade = false;
                new Task(() =>
                {
                    // Polls every 100 ms with no timeout until USB_SearchDevice sets the flag.
                    while (!findDev_flag)
                    {
                        Thread.Sleep(100);
                    }



                    IsShowSuccess = false;
                    IsShowError = false;
                    // Marks the global updating state and pauses the server log check before the
                    // transfer starts.
                    UniqueData.IsFirmwareUpdating = true;
                    ServerLogService.SetCheckStatus(false);
                    FLog.d("【FirmwareUpgrade】：Start Upgrade Firmware");
                    // The first packet goes out 4 s after the device is found.
                    Task.Delay(4000).ContinueWith(t =>
                    {
                        FLog.d("【FirmwareUpgrade】：Start Upgrade Firmware：delay 4000ms");
                        ExecuteStartWrite();
                    });
                }).Start();


            }
        }



        /// <summary>
        /// 设置定时器
        /// </summary>
        private void SetTimer()
        {
            // One-second repeating timer whose ticks run TimerUp on a pool thread; each call
            // creates a new timer and replaces the field.
            checkTimer = new System.Timers.Timer(1000);
            checkTimer.AutoReset = true;
            checkTimer.Enabled = true;
            checkTimer.Elapsed += TimerUp;
            checkTimer.Start();


            // If nothing is found within 3 s, shows a tip; dongles and gamepads get different
            // tips.
            Task.Delay(3000).ContinueWith((t) =>
            {
                if (!findDev_flag)
                {
                    if (FirmwareModel.DeviceType == UpgradeDeviceTypeEnum.Dongle)
                    {
                        UpdateErrorMsg(true, Language.StrResources.Upgrade_2tishi);
                    }
                    else
                    {
                        UpdateErrorMsg(true, Language.StrResources.Upgrade_1tishi);
                    }
                }
            });
        }


        /// <summary>
        /// Each tick stops the timer once a device is open, does nothing after a successful
        /// upgrade, and otherwise searches again. Exceptions are logged and reported, so the timer
        /// keeps running.
        /// </summary>
        private void TimerUp(object sender, ElapsedEventArgs e)
        {
            try
            {


                if (findDev_flag)
                {
                    checkTimer.Stop();
                    return;
                }
                if (IsUpgradeSuccess)
                {
                    return;
                }
                USB_SearchDevice();
            }
            catch (Exception ee)
            {
                FLog.LogException(ee);
                ALiErrLogUtils.SendLogToServer(ee);
                FLog.d("【FirmwareUpgrade】：" + "TimerUpNew ERROR:" + ee.Message);
            }
        }

        /// <summary>
        /// Looks for the HID device by fixed vendor ID, product ID and the usage page in USPAGE,
        /// and opens it when found. If the device is already open, it returns true at once.
        /// </summary>
        private bool USB_SearchDevice()
        {


            if (findDev_flag)
            {
                return findDev_flag;
            }

            FLog.d("【FirmwareUpgrade】：USB_SearchDevice");
            String pathName = "";
            String device_unique_id = "";
            String hidString = "";
            String serial = "";
            String VID_s, PID_s, PAGE_s;
            ushort VID, PID, PAGEID;
            // Resets the handles and sizes so a failed search leaves no old values behind.
            hWriteDevHandle = -1;
            hReadDevHandle = -1;
            InputReportByteLength = 0;
            OutputReportByteLength = 0;
            FeatureReportByteLength = 0;


            VID_s = "04B4";
            PID_s = "2412";
            PAGE_s = USPAGE;

            // The hex text is parsed in base 16; for example, USPAGE "FFEF" gives 0xFFEF.
            VID = Convert.ToUInt16(VID_s, 16);
            PID = Convert.ToUInt16(PID_s, 16);
            PAGEID = Convert.ToUInt16(PAGE_s, 16);

            // findDevice fills the handles, the report sizes and the path and ID strings through
            // its ref arguments.
            findDev_flag = UsbAPI.findDevice(VID, PID, PAGEID, (ushort)0, ref hReadDevHandle, ref hWriteDevHandle, ref InputReportByteLength, ref OutputReportByteLength, ref FeatureReportByteLength, ref pathName, ref device_unique_id, ref hidString, ref serial);
            if (findDev_flag)
            {
                // Wraps the read handle without taking ownership (false), with async I/O and a
                // buffer of one input report. It then starts the read chain that feeds the
                // device's replies into ota_write.
                hidDevice = new System.IO.FileStream(new SafeFileHandle(((IntPtr)hReadDevHandle), false), FileAccess.ReadWrite, InputReportByteLength, true);
                BeginAsyncRead();
                checkTimer.Stop();
                UpgradeButtonText = Language.StrResources.Upgrad_button;

                FLog.d("【FirmwareUpgrade】：Found Device" + Language.StrResources.Upgrad_button);
                IsFoundDevice = true;
                // Fills the first OutputReportByteLength bytes of the shared static buffer with
                // 0xFF.
                for (int k = 0; k < OutputReportByteLength; k++)
                {
                    DefaultSendBytes[k] = (byte)(0xff);
                }

                Status = "连接成功";
                StatusStyle = "ButtonSuccess";

                StartBackground = "#0074ff";
                StatusForeground = "#0074ff";
            }
            return findDev_flag;
        }

        /// <summary>
        /// Checks the image, the state and the device before sending the start packet, in that
        /// order. A bad CRC ends the update with the error view even if a transfer is running; a
        /// running transfer or a closed device just returns.
        /// </summary>
        private void ExecuteStartWrite()
        {
            FLog.d("【FirmwareUpgrade】：Execute Start Write :0");
            if (!check_bin_is_ok())
            {
                UniqueData.IsFirmwareUpdating = false;
                UpdateUI(false);
                return;
            }

            FLog.d("【FirmwareUpgrade】：Execute Start Write :1");
            if (start_ota_flag > 0) return;

            FLog.d("【FirmwareUpgrade】：Execute Start Write :2");
            if (!findDev_flag)
            {
                FLog.d("【FirmwareUpgrade】：device disconnect");
                return;
            }


            FLog.d("【FirmwareUpgrade】：Execute Start Write :3");
            upgradeLoading(true);

            // State 1 makes ota_write send the start packet; the device's reply then drives each
            // following packet.
            ota_index = 0;
            start_ota_flag = 1;
            FLog.d("【FirmwareUpgrade】：Execute Start Write :Start");
            ota_write();
        }

        /// <summary>
        /// Accepts any CRC except 0 and 0xFFFFFFFF; 0 is also the value before any image has been
        /// loaded.
        /// </summary>
        private bool check_bin_is_ok()
        {
            if (bin_crc == 0xFFFFFFFF || bin_crc == 0)
            {
                string infTip = "【FirmwareUpgrade】：Firmware CRC is wrong，illegal firmware";
                FLog.d(infTip);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty, so calls to it have no effect.
        /// </summary>
        public void upgradeLoading(bool isOpen)
        {
        }

        /// <summary>
        /// Switches the dialog to its success or error view. On success, a background task shows
        /// the loading overlay while waiting for the device to come back.
        /// </summary>
        public void UpdateUI(bool isSuccess)
        {
            if (isSuccess)
            {
                IsShowUpgrade = false;
                IsShowProcess = false;
                IsShowSuccess = true;
                IsShowError = false;
                Task.Run(async () =>
                {

                    UpdateLoading(true, Language.StrResources.Upgrade_connectloading);
                    // Each pass waits 5 s and ends the loop once UniqueData.SelFDGDeviceInfo is
                    // set. Otherwise the 20 s continuation from the first pass ends it, so the
                    // overlay stays for roughly 5 s at least and about 24 s at most.
                    bool IsLoadingConnect = true;
                    while (IsLoadingConnect)
                    {
                        FLog.d("等待回连中...1");
                        Task.Delay(20000).ContinueWith(t =>
                        {
                            IsLoadingConnect = false;
                        });
                        await Task.Delay(5000);
                        if (UniqueData.SelFDGDeviceInfo == null)
                        {
                            await Task.Delay(1000);
                        }
                        else
                        {
                            IsLoadingConnect = false;
                        }
                        FLog.d("等待回连中...2");
                    }
                    UpdateLoading(false);

                });

            }
            else
            {
                IsShowUpgrade = false;
                IsShowProcess = false;
                IsShowSuccess = false;
                IsShowError = true;
            }
        }

        /// <summary>
        /// Shows a success toast and clears it 2 s later on a pool thread.
        /// </summary>
        public void ShowSuccess(string msg)
        {
            IsShowSuccessInfo = true;
            SuccessInfo = msg;
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                IsShowSuccessInfo = false;
                SuccessInfo = "";
            });
        }

        /// <summary>
        /// Shows an error toast and clears it 2 s later on a pool thread.
        /// </summary>
        public void ShowError(string msg)
        {
            IsShowFailedInfo = true;
            FailedInfo = msg;
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                IsShowFailedInfo = false;
                FailedInfo = "";
            });
        }

        public void UpdateLoading(bool IsOpen, string msg = "")
        {
            IsLoading = IsOpen;
            LoadingTipInfo = msg;
        }
        /// <summary>
        /// Sends the loading overlay to the main window's singleton instead of this dialog.
        /// </summary>
        public void MainWindowUpdateLoading(bool IsOpen, string msg = "")
        {
            MainWindowViewModel.GetInstance().LoaddingAndMsg(IsOpen, msg);
        }
        /// <summary>
        /// 是否显示加载中
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                if (_IsLoading == value) return;
                _IsLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Builds and writes one packet per call according to start_ota_flag; each device reply
        /// calls it again through Read_File_Data_Process_YKQ. Before the report ID is added, the
        /// layout is [0] command 0x02, [1] payload length, [2] 0, then the payload from [3]. It is
        /// async void, so callers do not wait for it.
        /// </summary>
        private async void ota_write()
        {
            bool need_send = false;

            // Payload for up to three blocks of 20 bytes each: a 2-byte index, 16 data bytes and a
            // 2-byte CRC16.
            byte[] sendbuf = new byte[60];

            // Copy of a zeroed 64-byte buffer, so unused bytes are 0.
            sendLists = sendBytes.ToList();
            // 長度為16byte數據包
            int start = 3;

            sendLists[0] = 0x02;//cmd   16bytes data_cmd

            // Start packet with payload length 2 and payload 0x01 0xFF; it moves the state to 2
            // and resets the block index.
            if (start_ota_flag == 1) {

                sendLists[1] = 0x02;
                sendLists[2] = 0x00;
                sendLists[start] = 0x01;//print start cmd
                sendLists[start + 1] = 0xff;//print start cmd

                ota_index = 0;
                start_ota_flag = 2;
                otaStartTime = DateTime.Now;
                need_send = true;
            }
            else if (start_ota_flag == 2)
            {
                need_send = true;
                sendLists[1] = 0x00;
                sendLists[2] = 0x00;//print start cmd
                // The CRC input is the index (2 bytes, low byte first) followed by the 16 data
                // bytes.
                byte[] crc_src_buf = new byte[18];
                // Packs up to three consecutive blocks. Block n covers bytes n*16 to n*16+15 of
                // source_binchar, and its CRC16 is stored low byte first after the data.
                for (var col = 0; col < 3; col++)
                {

                    sendbuf[20 * col] = (byte)(ota_index & 0xff);
                    sendbuf[20 * col + 1] = (byte)((ota_index >> 8) & 0xff);
                    crc_src_buf[0] = sendbuf[20 * col];
                    crc_src_buf[1] = sendbuf[20 * col + 1];

                    for (int i = 0; i < 16; i++)
                    {
                        sendbuf[20 * col + i + 2] = source_binchar[ota_index * 16 + i];
                        crc_src_buf[i + 2] = source_binchar[ota_index * 16 + i];

                    }

                    var crc = FirmwareUpgradeUtils.crc16(crc_src_buf, 18);
                    sendbuf[20 * col + 18] = (byte)(crc & 0xff);
                    sendbuf[20 * col + 19] = (byte)((crc >> 8) & 0xff);



                    ota_index++;

                    // Stops once the new index passes the image plus padding; the block just built
                    // is dropped by undoing the increment and not extending the length. For a
                    // 70-byte image the limit is 86: block 4 fits (index 5 gives 80 < 86) and
                    // carries 6 image bytes and 10 bytes of 0xFF, while block 5 is dropped (96 >=
                    // 86).
                    if ((long)ota_index * 16 >= source_bin_size + 16)//添加crc数据后再判断大小
                    {
                        ota_index--;
                        break;
                    }
                    // The length covers only completed blocks (20, 40 or 60). A break at col 0
                    // leaves it at 0, which marks the end.
                    sendLists[1] = (byte)(20 * col + 20);
                }

                for (int i = 0; i < sendLists[1]; i++)
                {
                    sendLists[start + i] = sendbuf[i];
                }
                // Blocks sent times 16, as a percentage of the image size. The padding can push it
                // past 100: 5 blocks of a 70-byte image give 8000 / 70 = 114, which is clamped
                // below.
                ota_jindu = (ota_index) * 16 * 100 / source_bin_size;

                //一段时间后，进度是0
                Task.Delay(4000).ContinueWith(t =>
                {
                    // Each call schedules this 4 s check. Zero progress shows a tip, and a
                    // different one when the selected device is in xinput mode; otherwise the tip
                    // is hidden.
                    if (ota_jindu == 0)
                    {
                        UpdateErrorMsg(true, Language.StrResources.Upgrade_0tishi);
                    }
                    else
                    {
                        UpdateErrorMsg(false, "");
                    }
                    if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.ConnectMode.ToLower() == "xinput" && ota_jindu == 0)
                    {
                        UpdateErrorMsg(true, Language.StrResources.Upgrade_3tishi);
                    }
                });

                //一段时间后，进度仍是0，则关闭设备
                Task.Delay(6000).ContinueWith(t =>
                {
                    // If progress is still 0 six seconds after a packet, the device is closed,
                    // which resets the state and shows the retry view.
                    if (ota_jindu == 0 )
                    {
                        CloseDevice();
                    }
                });


                // At 100 or more, waits 1 s and clamps, so the bar never passes 100.
                if (ota_jindu >= 100)
                {
                    await Task.Delay(1000);
                    ota_jindu = 100;
                }
                ProgressBar = (int)ota_jindu;

                // A zero length means no block was left, so the end packet is sent. Its payload is
                // 0x02 0xFF, then the last block index and its two's complement, both low byte
                // first; for a last index of 4 that is 04 00 FC FF.
                if (sendLists[1] == 0)
                {
                    FLog.d("【FirmwareUpgrade】：times:" + (DateTime.Now - otaStartTime).TotalSeconds.ToString());
                    sendLists[1] = 6;
                    sendLists[2] = 0x00;//print start cmd
                    sendLists[start] = 0x02;
                    sendLists[start + 1] = 0xff;

                    // ota_index points one past the last block sent, so 1 is subtracted.
                    ushort temp_ota_index = (ushort)(ota_index - 1);
                    sendLists[start + 2] = (byte)(temp_ota_index & 0xff);
                    sendLists[start + 3] = (byte)((temp_ota_index >> 8) & 0xff);

                    // 0xFFFF - n + 1 as a ushort equals 0x10000 - n; for n = 0 it wraps to 0.
                    ushort ww = (ushort)(0xffff - temp_ota_index + 1);
                    sendLists[start + 4] = (byte)(ww & 0xff);
                    sendLists[start + 5] = (byte)((ww >> 8) & 0xff);


                    // Clearing the state before the write means the device's reply to the end
                    // packet does not trigger another ota_write.
                    start_ota_flag = 0;
                    ota_index = 0;

                    Status = "升级成功";
                    // checkTimer is set by now, because the device can only be found through
                    // TimerUp.
                    checkTimer.Stop();
                    checkTimer.Close();
                    StartBackground = "#98FB98";
                    StatusForeground = "#98FB98";
                    upgradeLoading(false);
                    UpdateUI(true);
                    IsUpgradeSuccess = true;
                    FLog.d("【FirmwareUpgrade】：Upgrade Success!");
                }


            }


            // Only states 1 and 2 set need_send; in state 0 nothing is written.
            if (need_send)
            {

                int errNum = 0;
                string errReason = "";

                // Drops the last byte and puts report_id first, keeping 64 bytes: [0] 0x05, [1]
                // command, [2] length, and so on.
                sendLists.RemoveAt(sendLists.Count - 1);
                sendLists.Insert(0, report_id);
                // The returned bool is not used; only errNum is checked.
                bool success = user_sendDataToDevice(SENDTYPE.WRITE, sendLists.ToArray(), OutputReportByteLength, ref errNum, ref errReason);


                // errNum stays 0 unless the send path sets it.
                if (errNum != 0)
                {
                    Status = "errNum:" + errNum.ToString() + errReason;
                    UpdateUI(false);
                }

            }
        }

        //发送数据
        private bool user_sendDataToDevice(SENDTYPE sendType, byte[] buf, int len, ref int errNum, ref string errReason)
        {
            int _reportByteLength; ;
            bool success;
            // Returns false without touching errNum when no device is open.
            if (!findDev_flag)
            {
                return false;
            }

            _reportByteLength = 0;
            //清空缓存
            Array.Clear(sendReportDataBuf, 0, len);
            //此发送数据中应包含report ID
            sendReportDataBuf = buf;

            // FEATURE and OUTPUT use the write handle with the length from findDevice, and on
            // failure set errNum and errReason from the last system error.
            success = false;
            if (sendType == SENDTYPE.FEATURE)
            {
                _reportByteLength = FeatureReportByteLength;
                success = UsbAPI.HidD_SetFeature(new IntPtr(hWriteDevHandle), sendReportDataBuf, _reportByteLength);
                if (!success)
                {
                    errNum = UsbAPI.GetLastError();
                    errReason = UsbAPI.GetSysErrMsg(errNum);
                    FLog.d("【FirmwareUpgrade】：" + "SetFeatureReport Fail->[" + errNum.ToString() + "]" + errReason);
                }
                else
                {
                    FLog.d("【FirmwareUpgrade】：" + "SetFeatureReport success");
                }
            }
            else if (sendType == SENDTYPE.OUTPUT)
            {
                _reportByteLength = OutputReportByteLength;
                success = UsbAPI.HidD_SetOutputReport(new IntPtr(hWriteDevHandle), sendReportDataBuf, _reportByteLength);
                if (!success)
                {
                    errNum = UsbAPI.GetLastError();
                    errReason = UsbAPI.GetSysErrMsg(errNum);
                    FLog.d("【FirmwareUpgrade】：" + "SetOutputReport Fail->[" + errNum.ToString() + "]" + errReason);
                }
                else
                {
                    FLog.d("【FirmwareUpgrade】： SetOutputReport Success");
                }
            }
            else if (sendType == SENDTYPE.WRITE)
            {
                // WRITE goes through the stream on the read handle and writes
                // OutputReportByteLength bytes. success stays false on this path; a failure shows
                // the error view and clears IsFirmwareUpdating without setting errNum.
                try
                {
                    hidDevice.Write(sendReportDataBuf, 0, OutputReportByteLength);
                }
                catch (Exception ee)
                {
                    FLog.LogException(ee);
                    ALiErrLogUtils.SendLogToServer(ee);
                    IsShowUpgrade = false;
                    IsShowProcess = false;
                    IsShowSuccess = false;
                    IsShowError = true;
                    UniqueData.IsFirmwareUpdating = false;
                }

            }

            return success;
        }


        /// <summary>
        /// Downloads the zip named by FirmwareModel.url, extracts it and loads the first .bin found
        /// into source_binchar. Only URLs ending in .zip are handled; anything else leaves the
        /// image fields at 0. Errors are logged and reported, not rethrown.
        /// </summary>
        public async void ExecDownloadFile()
        {
            try
            {
                if (FirmwareModel != null)
                {
                    string BinDownLoadUrl = FirmwareModel.url;
                    if (!string.IsNullOrEmpty(BinDownLoadUrl))
                    {
                        //定义文件保存位置
                        string fileExtension = Path.GetExtension(BinDownLoadUrl);
                        // A relative or malformed URL makes the Uri constructor throw; the catch
                        // below handles it.
                        Uri fileUri = new Uri(BinDownLoadUrl);
                        string fileName = Path.GetFileName(fileUri.LocalPath);

                        //仅支持zip文件
                        bool isZipFile = fileExtension.Equals(".zip", StringComparison.OrdinalIgnoreCase);
                        if (isZipFile)
                        {
                            string localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), fileName);
                            // Each run extracts into a new folder named after the current Unix
                            // time in milliseconds, so repeated downloads land in separate
                            // folders.
                            string targetDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), "LannomexFirmwareDownload\\" + TimeUtils.GetCurrentUnixTimestampMillis());

                            //从URL下载文件
                            await FirmwareService.DownloadFileAsync(BinDownLoadUrl, localFilePath);
                            //解压Zip文件
                            FirmwareService.ExtractZipFile(localFilePath, targetDirectory);
                            //遍历解压后的目录，找到BIN文件
                            foreach (var filePath in Directory.EnumerateFiles(targetDirectory, "*.bin"))
                            {
                                // Takes the first match in enumeration order; BinFullPath stays
                                // null if there is none.
                                BinFullPath = filePath;
                                break;
                            }



                            //从文件中提取bin数据并存储到拼接的变量中
                            if (BinFullPath != null)
                            {
                                // The file is read into a 512 KiB buffer.
                                byte[] H = new byte[1024 * 512];
                                uint length = 0;
                                FirmwareUpgradeUtils.ReadBinFile(BinFullPath, ref H, ref length);

                                //固件大小
                                source_bin_size = BitConverter.ToUInt32(H, 24);
                                // The image size is read little-endian from header offset 24, and
                                // the CRC is the last four bytes of that image; for a size of
                                // 0x1000 the CRC comes from offsets 0xFFC to 0xFFF.
                                bin_crc = BitConverter.ToUInt32(H, (int)source_bin_size - 4);

                                // Copies the image, then writes 16 bytes of 0xFF right after it
                                // for the padded last block in ota_write.
                                for (int i = 0; i < (long)source_bin_size; i++)
                                {
                                    source_binchar[i] = H[i];
                                }

                                for (int i = 0; i < 16; i++)
                                {
                                    source_binchar[source_bin_size + i] = 0xff;

                                }


                                // The version comes from offset 2 and is only logged.
                                bin_fw_version = BitConverter.ToUInt32(H, 2);
                                string bin_inf_label = "Firmware Verson=0x" + bin_fw_version.ToString("X2") +
                                                       "\r\ncode_Size=" + source_bin_size + "(0x" + source_bin_size.ToString("X") +
                                                       ")code_crc=" + bin_crc.ToString("X2");
                                FLog.d("【FirmwareUpgrade】：" + bin_inf_label);

                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                FLog.LogException(ee);
                ALiErrLogUtils.SendLogToServer(ee);
                FLog.d("【FirmwareUpgrade】：" + "telink bin File format error");
            }
        }

        /// <summary>
        /// Callback for each async read. The buffer comes back as AsyncState, is copied into
        /// readFileDataBuf and processed on a new task, and the next read starts while the device
        /// is open. Any exception, such as a removed device, closes the device.
        /// </summary>
        private void ReadCompleted(IAsyncResult iResult)
        {
            byte[] dataBuffer = (byte[])(iResult.AsyncState);

            try
            {
                hidDevice.EndRead(iResult);
                for (var index = 0; index < dataBuffer.Length; index++)
                {
                    readFileDataBuf[index] = dataBuffer[index];
                }
                Task task = new Task(() =>
                {
                    Read_File_Data_Process_YKQ();
                });
                task.Start();
                // CloseDevice clears the flag, which ends the chain of reads here.
                if (!findDev_flag) return;
                BeginAsyncRead();

            }
            catch (Exception ee)
            {
                FLog.LogException(ee);
                ALiErrLogUtils.SendLogToServer(ee);
                EventArgs e = new EventArgs();
                OnDeviceRemoved(e);
            }
        }

        /// <summary>
        /// Parses the last report. A status reply with a non-zero code ends the transfer with the
        /// error view; otherwise, while a transfer is active, any report makes ota_write send the
        /// next packet.
        /// </summary>
        private void Read_File_Data_Process_YKQ()
        {
            try
            {
                bool Read_more = true;
                // The first six bytes must be 05 02 03 00 06 FF; byte 6 is then the status, and 0
                // means the transfer continues.
                if ((readFileDataBuf[0] == 0x05) && (readFileDataBuf[1] == 0x02) &&
                    (readFileDataBuf[2] == 0x03) && (readFileDataBuf[3] == 0x00) &&
                    (readFileDataBuf[4] == 0x06) && (readFileDataBuf[5] == 0xff))
                {
                    if (readFileDataBuf[6] != 0)
                    {
                        Read_more = false;
                        string strError = "OTA Fail=" + readFileDataBuf[6].ToString();
                        FLog.d(strError);
                        start_ota_flag = 0;
                        UniqueData.IsFirmwareUpdating = false;
                        UpdateUI(false);
                    }
                }
                else if (get_fw_version)
                {
                    if (readFileDataBuf[0] == 0x05 && readFileDataBuf[1] == 0x01 &&
                        readFileDataBuf[2] == 0x08 && readFileDataBuf[3] == 0x00)
                    {
                        string strUSBFirmwareVersion = "Version=0x" + BitConverter.ToUInt32(readFileDataBuf, 4).ToString("X2") + "\r\n";
                        strUSBFirmwareVersion += "CRC=0x" + BitConverter.ToUInt32(readFileDataBuf, 8).ToString("X2");
                        FLog.d(strUSBFirmwareVersion);
                        MessageBox.Show(strUSBFirmwareVersion, "USB Device Firmware Inforamtion");
                    }
                }
                if (!Read_more) return;

                // Any other report also advances the transfer, so one reply is expected for each
                // packet sent.
                if (start_ota_flag != 0)
                {
                    ota_write();
                }
            }
            catch (Exception ee)
            {
                FLog.LogException(ee);
                ALiErrLogUtils.SendLogToServer(ee);
                FLog.d("【FirmwareUpgrade】：" + "progress error");
                upgradeLoading(false);
            }
        }

        /// <summary>
        /// A failed read is handled as a removed device.
        /// </summary>
        private void OnDeviceRemoved(EventArgs e)
        {
            CloseDevice();
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public void CloseDevice()
        {
            // Acts only on an open device, so repeated calls do nothing. It restarts the search
            // timer, clears the transfer state and the progress bar, and shows the retry view
            // unless the upgrade already succeeded.
            if (findDev_flag)
            {
                FLog.d("OnDeviceRemoved:" + findDev_flag);
                findDev_flag = false;

                if (hidDevice != null)
                {
                    // The stream was built with ownsHandle false, so closing it does not close the
                    // native handle.
                    hidDevice.Close();
                }
                FLog.d("OnDeviceRemoved:" + findDev_flag);
                try
                {
                    // The timer may already be closed after a success or after the dialog closed;
                    // Start then throws ObjectDisposedException, which is ignored.
                    checkTimer?.Start();
                }
                catch (ObjectDisposedException)
                {
                }
                start_ota_flag = 0;
                ProgressBar = 0;
                StartBackground = "#3F3F3F";
                StatusForeground = "#FFFFFF";
                UpgradeButtonText = Language.StrResources.Upgrade_checking;
                UniqueData.IsFirmwareUpdating = false;
                IsFoundDevice = false;
                FLog.d("OnDeviceRemoved: Start Find again");
                if (!IsUpgradeSuccess)
                {
                    ShowRetry();
                }
                upgradeLoading(false);
            }
        }



        /// <summary>
        /// 显示重试
        /// </summary>
        public void ShowRetry()
        {
            // The retry view is the error view.
            IsShowUpgrade = false;
            IsShowProcess = false;
            IsShowSuccess = false;
            IsShowError = true;
        }


        /// <summary>
        /// Allocates a new buffer for each read and passes it as the state, so ReadCompleted gets
        /// the same array back.
        /// </summary>
        private void BeginAsyncRead()
        {

            byte[] inputBuff = new byte[InputReportByteLength];

            hidDevice.BeginRead(inputBuff, 0, InputReportByteLength, new AsyncCallback(ReadCompleted), inputBuff);

        }

        /// <summary>
        /// Empty implementation of IConfigureService.
        /// </summary>
        public void Configure()
        {
        }





        /// <summary>
        /// 是否显示成功的提示寡
        /// </summary>
        public bool IsShowSuccessInfo
        {
            get
            {
                return isShowSuccessInfo;
            }
            set
            {
                if (isShowSuccessInfo == value) return;
                isShowSuccessInfo = value;
                RaisePropertyChanged(nameof(IsShowSuccessInfo));
            }
        }

        /// <summary>
        /// 是否显示失败的提示寡
        /// </summary>
        public bool IsShowFailedInfo
        {
            get
            {
                return isShowFailedInfo;
            }
            set
            {
                if (isShowFailedInfo == value) return;
                isShowFailedInfo = value;
                RaisePropertyChanged(nameof(IsShowFailedInfo));
            }
        }

        public string SuccessInfo
        {
            get
            {
                return successInfo;
            }
            set
            {
                if (string.Equals(successInfo, value, StringComparison.Ordinal)) return;
                successInfo = value;
                RaisePropertyChanged(nameof(FailedInfo));
                RaisePropertyChanged(nameof(SuccessInfo));
            }
        }
        public string FailedInfo
        {
            get
            {
                return failedInfo;
            }
            set
            {
                if (string.Equals(failedInfo, value, StringComparison.Ordinal)) return;
                failedInfo = value;
                RaisePropertyChanged(nameof(FailedInfo));
            }
        }


        /// <summary>
        /// 提示信息
        /// </summary>
        public string TipInfo
        {
            get
            {
                return _TipInfo;
            }
            set
            {
                if (string.Equals(_TipInfo, value, StringComparison.Ordinal)) return;
                _TipInfo = value;
                RaisePropertyChanged(nameof(TipInfo));
            }
        }

        /// <summary>
        /// 是否显示提示信息
        /// </summary>
        public bool IsShowTipInfo
        {
            get
            {
                return _IsShowTipInfo;
            }
            set
            {
                if (_IsShowTipInfo == value) return;
                _IsShowTipInfo = value;
                RaisePropertyChanged(nameof(IsShowTipInfo));
            }
        }

        /// <summary>
        /// True when the dialog was not opened as a forced upgrade.
        /// </summary>
        public bool IsHideCLoseButton
        {
            get
            {
                return _IsHideCLoseButton;
            }
            set
            {
                if (_IsHideCLoseButton == value) return;
                _IsHideCLoseButton = value;
                RaisePropertyChanged(nameof(IsHideCLoseButton));
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string LoadingTipInfo
        {
            get
            {
                return _LoadingTipInfo;
            }
            set
            {
                if (string.Equals(_LoadingTipInfo, value, StringComparison.Ordinal)) return;
                _LoadingTipInfo = value;
                RaisePropertyChanged(nameof(LoadingTipInfo));
            }
        }



        /// <summary>
        /// 升级按钮文本
        /// </summary>
        public string UpgradeButtonText
        {
            get
            {
                return _UpgradeButtonText;
            }
            set
            {
                if (string.Equals(_UpgradeButtonText, value, StringComparison.Ordinal)) return;
                _UpgradeButtonText = value;
                RaisePropertyChanged(nameof(UpgradeButtonText));
            }
        }



        private string successInfo;
        private string failedInfo;

        /// <summary>
        /// 是否显示加载中
        /// </summary>
        private bool _IsLoading;

        /// <summary>
        /// 是否显示成功的提示寡
        /// </summary>
        private bool isShowSuccessInfo;

        /// <summary>
        /// 是否显示失败的提示寡
        /// </summary>
        private bool isShowFailedInfo;

        /// <summary>
        /// 提示信息
        /// </summary>
        private string _TipInfo;

        /// <summary>
        /// 是否显示提示信息
        /// </summary>
        private bool _IsShowTipInfo;

        /// <summary>
        /// 是否隐藏关闭按钮
        /// </summary>
        private bool _IsHideCLoseButton;

        /// <summary>
        /// 提示信息
        /// </summary>
        private string _LoadingTipInfo;

        /// <summary>
        /// 升级按钮文本
        /// </summary>
        private string _UpgradeButtonText;


        #endregion
    }
}
