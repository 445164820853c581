/*
 * Runs a firmware upgrade of a gamepad or its dongle over a vendor HID channel, from a Prism
 * dialog. The constructor downloads a zipped image in the background and keeps the validated .bin
 * in source_binchar, while a one-second timer searches for the device. Once the device is found,
 * an asynchronous FileStream read loop passes each input report to Read_File_Data_Process_YKQ.
 * Starting the upgrade sends a start frame through ota_write, and each later report that is not a
 * failure triggers the next frame, so the device paces the transfer. findDev_flag, start_ota_flag
 * and ota_index carry shared state across the timer, command and read-callback threads.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Model;
using LibCommon.Utils;
using Microsoft.Win32.SafeHandles;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;

namespace TorsaRa.ViewModels.Firmware
{
    /// <summary>
    /// HID固件升级
    /// </summary>
    public class FmUpgradeSwViewModel : Prism.Mvvm.BindableBase, IDialogAware, IConfigureService
    {

        public string FirmwareName;
        /// <summary>
        /// Copied from the device info and forced to "ch571" for dongles; "ch571" selects the
        /// dongle firmware name and version in ExecDownloadFile and changes the connection checks
        /// and hint texts.
        /// </summary>
        public string CpuType;

        /// <summary>
        /// Read from offset 2 of the image in ExecDownloadFile and only written to the log.
        /// </summary>
        private uint bin_fw_version = 0;

        /// <summary>
        /// Never written, so every ota_write call starts from a 64-byte all-zero frame that it
        /// copies with ToList.
        /// </summary>
        private byte[] sendBytes = new byte[64];
        private const int MAX_REPORT_DATA_NUM = 64;
        List<Byte> sendLists;
        /// <summary>
        /// Holds the image followed by 16 bytes of 0xFF, so the last 16-byte chunk reads padding
        /// instead of stale data past the image end. ExecDownloadFile rejects any image whose size
        /// plus 16 exceeds this buffer.
        /// </summary>
        private byte[] source_binchar = new byte[2097152];
        private UInt32 source_bin_size = 0;
        private UInt32 bin_crc = 0;
        /// <summary>
        /// Index of the next 16-byte chunk to send. It is also the two-byte sequence number at the
        /// start of each 20-byte packet, and it is used to compute progress.
        /// </summary>
        private UInt16 ota_index = 0;
        /// <summary>
        /// Transfer state: 0 means idle, finished or failed; 1 means the start frame goes next; 2
        /// means data frames. ExecuteStartWrite refuses to start while it is nonzero, and the read
        /// loop calls ota_write only while it is nonzero.
        /// </summary>
        private byte start_ota_flag = 0;
        private DateTime otaStartTime;
        /// <summary>
        /// Progress percentage computed in ota_write, clamped to 100, and read by the delayed hint
        /// check.
        /// </summary>
        private long ota_jindu = 0;
        /// <summary>
        /// 是否升级成功
        /// </summary>
        public bool IsUpgradeSuccess = false;

        public FirmwareApiModel GamepadForceUpgradeModel;

        public bool IsWELTAREX;

        /// <summary>
        /// Both handles are filled by UsbAPI.FindDeviceNew. Writes in SENDTYPE.WRITE mode go
        /// through hidDevice, which wraps the read handle; the write handle is used only by the
        /// feature and output report paths.
        /// </summary>
        private int hWriteDevHandle;
        private int hReadDevHandle;
        /// <summary>
        /// Inserted as byte 0 of every frame ota_write sends; incoming replies are matched against
        /// 0x05 in byte 0.
        /// </summary>
        private byte report_id = 5;

        public Timer checkTimer;
        /// <summary>
        /// These stay at 65535 only until the first search, which sets them to 0 before
        /// FindDeviceNew fills in the real report lengths.
        /// </summary>
        private int InputReportByteLength = 65535;
        private int OutputReportByteLength = 65535;
        private int FeatureReportByteLength = 65535;


        /// <summary>
        /// Set only by USB_SearchDevice and cleared only by CloseDevice. The retry and update tasks
        /// poll it with no timeout.
        /// </summary>
        private bool findDev_flag = false;
        private byte[] sendReportDataBuf = new byte[64];
        private byte[] getReportDataBuf = new byte[64];
        /// <summary>
        /// Async stream over the HID read handle, opened by USB_SearchDevice and closed by
        /// CloseDevice.
        /// </summary>
        private FileStream hidDevice = null;

        /// <summary>
        /// Static, so one instance's detection or closing changes the value seen by every instance.
        /// </summary>
        public static bool IsFoundDevice = false;

        /// <summary>
        /// Static and shared; filled with 0xFF for the output report length when a device is found.
        /// </summary>
        private static byte[] DefaultSendBytes = new byte[64];

        private bool get_fw_version = false;
        private byte[] readFileDataBuf = new byte[64];

        /// <summary>
        /// Sets up the display for the selected device, picks the HID usage page and CPU type,
        /// starts the firmware download, and either starts the device search or, in XInput mode,
        /// waits for the user to press upgrade.
        /// </summary>
        public FmUpgradeSwViewModel(string deviceType, bool IsForce = false,bool isWELTAREX = false)
        {
            IsWELTAREX = isWELTAREX;
            IsFoundDevice = false;
            IsHideCLoseButton = !IsForce;
            CurrentFDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
            MainPic = "\\Assets\\Resources\\product\\" + CurrentFDGDeviceInfo.ResName + "\\main.png";
            StartBackground = "#3F3F3F";
            StatusForeground = "#00ffff";

            string xinGamePadName = "GamePad_" + CurrentFDGDeviceInfo.ResName.ToUpper();
            ProductName = GamePadConfig.GetGamepadName(xinGamePadName, CurrentFDGDeviceInfo.ShowGameHadleName); ;
            findDev_flag = false;
            // The USPAGE setter calls CloseDevice. That does nothing here because findDev_flag is
            // still false.
            USPAGE = "FFEF";

            UpgradeButtonText = StrResources.Upgrade_checking;
            if (CurrentFDGDeviceInfo == null)
            {
                return;
            }

            CpuType = CurrentFDGDeviceInfo.CpuType;
            // Dongles use their own usage page. WELTAREX uses FFB1, the page that USB_SearchDevice
            // flags with 1 as the dedicated OTA channel.
            if (deviceType.ToLower() == "dongle")
            {
                if (IsWELTAREX)
                {
                    USPAGE = "FFB1";
                }
                else
                {
                    USPAGE = "FFEE";
                }
                CpuType = "ch571";
                MainPic = "\\Assets\\Resources\\images\\product\\common\\dongle.png";
                ProductName = StrResources.Upgrade_Dongle;
            }

            // ExecDownloadFile is async void, so this task completes at its first await. If the
            // user starts before the image is parsed, bin_crc is still 0 and check_bin_is_ok
            // rejects the start.
            Task task = new Task(async () =>
            {
                ExecDownloadFile();
            });
            task.Start();

            IsShowUpgrade = true;
            IsShowProcess = false;
            IsShowSuccess = false;
            IsShowError = false;
            UpdateErrorMsg(false, "");

            // In XInput mode no search timer starts here. Searching begins only when
            // ExecuteUpdateCommand switches the mode and calls SetTimer.
            if (CurrentFDGDeviceInfo.ConnectMode.ToLower() == "xinput")
            {
                UpgradeButtonText = StrResources.Upgrad_button;
                StartBackground = "#0074FF";
            }
            else
            {
                // 检测
                SetTimer();
            }
            if ((CpuType != "ch571") && (CurrentFDGDeviceInfo.ConnectType == FDGConncetType.Wire))
            {
                UpdateErrorMsg(true, StrResources.Upgrade_1tishi);// "升级时请用USB线直接连接手柄");
                StartBackground = "#0074ff";
            }

            //新增黑神话遥控器OTA方式
            if (IsWELTAREX)
            {
                // A WELTAREX device already in DInput is moved to its OTA mode right away, so the
                // timer search can find the OTA channel.
                if (CurrentFDGDeviceInfo?.ConnectMode == "DInput")
                {
                    GamePadModeService.SwitchMode("dinput_ota");
                }
            }
        }
        /// <summary>
        /// 设置是否ota专用模式
        /// </summary>
        /// <param name="isWELTAREX"></param>
        public void SetIsWELTAREX(bool isWELTAREX)
        {
            IsWELTAREX = isWELTAREX;
        }

        /// <summary>
        /// 更新错误提示框
        /// </summary>
        public void UpdateErrorMsg(bool isShow, string msg)
        {
            IsShowTipInfo = isShow;
            TipInfo = msg;
        }

        #region 窗口事件

        //窗口标题
        public string Title { get; }

        //请求关闭窗口
        public event Action<IDialogResult> RequestClose;

        //关闭窗口
        public event Action CloseRequest;

        /// <summary>
        /// 执行能否关闭窗口
        /// </summary>
        /// <returns></returns>
        public bool CanCloseDialog()
        {
            return true;
        }
        /// <summary>
        /// 执行关闭
        /// </summary>
        public void OnDialogClosed()
        {

        }
        /// <summary>
        /// 执行打开
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {

        }

        #endregion

        #region UI 绑定事件
        private string _productName;
        public string ProductName { get => _productName; set { if (string.Equals(_productName, value, StringComparison.Ordinal)) return; _productName = value; RaisePropertyChanged(); } }

        private string _mainPic;
        public string MainPic { get => _mainPic; set { if (string.Equals(_mainPic, value, StringComparison.Ordinal)) return; _mainPic = value; RaisePropertyChanged(); } }

        private string uspage;
        /// <summary>
        /// Changing the usage page closes any open device, so the next timer tick searches again on
        /// the new page.
        /// </summary>
        public string USPAGE { get => uspage; set { if (string.Equals(uspage, value, StringComparison.Ordinal)) return; uspage = value; OnPropertyChanged(PropertyChangedArgs.UpdateCommand); RaisePropertyChanged(); CloseDevice(); } }

        private string statusStyle;
        public string StatusStyle { get => statusStyle; set { if (string.Equals(statusStyle, value, StringComparison.Ordinal)) return; statusStyle = value; RaisePropertyChanged(); } }

        private int progressBar;
        public int ProgressBar { get => progressBar; set { if (progressBar == value) return; progressBar = value; RaisePropertyChanged(); } }
        private string binFullPath;
        public string BinFullPath { get => binFullPath; set { if (string.Equals(binFullPath, value, StringComparison.Ordinal)) return; binFullPath = value; RaisePropertyChanged(); } }

        private string status;
        public string Status { get => status; set { if (string.Equals(status, value, StringComparison.Ordinal)) return; status = value; RaisePropertyChanged(); } }

        private string startBackground;
        public string StartBackground { get => startBackground; set { if (string.Equals(startBackground, value, StringComparison.Ordinal)) return; startBackground = value; RaisePropertyChanged(); } }

        private string statusForeground;
        public string StatusForeground { get => statusForeground; set { if (string.Equals(statusForeground, value, StringComparison.Ordinal)) return; statusForeground = value; RaisePropertyChanged(); } }

        private bool isShowUpgrade;
        public bool IsShowUpgrade { get => isShowUpgrade; set { if (isShowUpgrade == value) return; isShowUpgrade = value; OnPropertyChanged(PropertyChangedArgs.IsShowUpgrade); } }

        private bool isShowProcess;
        public bool IsShowProcess { get => isShowProcess; set { if (isShowProcess == value) return; isShowProcess = value; OnPropertyChanged(PropertyChangedArgs.IsShowProcess); } }

        private bool isShowSuccess;
        public bool IsShowSuccess { get => isShowSuccess; set { if (isShowSuccess == value) return; isShowSuccess = value; OnPropertyChanged(PropertyChangedArgs.IsShowSuccess); } }

        private bool isShowError;
        public bool IsShowError { get => isShowError; set { if (isShowError == value) return; isShowError = value; OnPropertyChanged(PropertyChangedArgs.IsShowError); } }

        private FirmwareApiModel firmwareModel;
        public FirmwareApiModel FirmwareModel { get => firmwareModel; set { if (Equals(firmwareModel, value)) return; firmwareModel = value; RaisePropertyChanged(); } }

        private FDGDeviceInfo currentFDGDeviceInfo;
        public FDGDeviceInfo CurrentFDGDeviceInfo { get => currentFDGDeviceInfo; set { if (Equals(currentFDGDeviceInfo, value)) return; currentFDGDeviceInfo = value; OnPropertyChanged(PropertyChangedArgs.UpdateCommand); RaisePropertyChanged(); } }

        #endregion

        #region 绑定命令

        private DelegateCommand _CloseCommand;
        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand CloseCommand => _CloseCommand ?? (_CloseCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// Stops the search first so no tick runs during teardown, then closes the dialog at once.
        /// A background task shows the main-window overlay, waits 2 s, refreshes the gamepad info,
        /// switches a DInput device back to XInput, waits 2 s more, and then clears
        /// IsFirmwareUpdating.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            checkTimer?.Stop();
            checkTimer?.Close();
            Task.Run(async () =>
            {
                FLog.d("【FirmwareUpgrade】：ExecuteCloseCommand");
                // The static dialog reference is cleared both here and after CloseRequest, so it
                // is null whichever finishes first.
                MainWindowViewModel.fmSwUpgradeView = null;
                FLog.d("【FirmwareUpgrade】：Change XInput Mode Start");
                FmUpgradeNotice.NoticeFMUpgrade(true);

                MainWindowUpdateLoading(true, StrResources.Upgrade_modeloading);
                await Task.Delay(2000);
                GamePadInfoService.GetGamepadInfo();
                if (UniqueData.SelFDGDeviceInfo != null)
                {
                    if (UniqueData.IsDInput())
                    {
                        GamePadModeService.SwitchMode("XInput");
                    }
                }
                await Task.Delay(2000);
                MainWindowUpdateLoading(false, "");
                FLog.d("【FirmwareUpgrade】：Change XInput Mode Over");
                UniqueData.IsFirmwareUpdating = false;
            });

            checkTimer?.Stop();
            checkTimer?.Close();
            CloseRequest?.Invoke();
            MainWindowViewModel.fmSwUpgradeView = null;
        }

        private DelegateCommand _RetryCommand;
        /// <summary>
        /// 重试
        /// </summary>
        public DelegateCommand RetryCommand => _RetryCommand ?? (_RetryCommand = new DelegateCommand(ExecuteRetryCommand));

        /// <summary>
        /// The lock only serialises creating and starting the task; the task body runs outside it.
        /// </summary>
        private void ExecuteRetryCommand()
        {
            lock (lockobj)
            {
                Task task = new Task(async () =>
                {
                    await Task.Delay(1000);
                    // While disconnected, this shows a hint and schedules another retry one second
                    // later. Together with the initial 1 s wait, the connection check repeats
                    // about every 2 s until the gamepad is back.
                    if (!UniqueData.IsConnected)
                    {
                        StartBackground = "#3F3F3F";
                        UpdateErrorMsg(true, StrResources.Upgrade_Erro_Tip2);
                        Task.Delay(1000).ContinueWith(t =>
                        {
                            ExecuteRetryCommand();
                        }).ConfigureAwait(false);
                        return;
                    }
                    ShowUpgrading();
                    //新增黑神话遥控器OTA方式
                    if (IsWELTAREX)
                    {
                        await Task.Delay(200);
                        if (CurrentFDGDeviceInfo?.ConnectMode == "XInput")
                        {
                            GamePadModeService.SwitchMode("xinput_ota");
                        }
                        else if (CurrentFDGDeviceInfo?.ConnectMode == "DInput")
                        {
                            GamePadModeService.SwitchMode("dinput_ota");
                        }
                    }
                    // Waits for the timer search with no timeout. findDev_flag becomes true only
                    // through TimerUp, so the search timer has to be running.
                    while (!findDev_flag)
                    {
                        await Task.Delay(50);
                    }
                    UpdateErrorMsg(true, "");
                    // If a transfer is already active, ExecuteStartWrite returns without sending
                    // anything.
                    ExecuteStartWrite();
                });
                task.Start();
            }
        }

        private DelegateCommand<string> _UpdateCommand;
        /// <summary>
        /// 开始升级
        /// </summary>
        public DelegateCommand<string> UpdateCommand => _UpdateCommand ?? (_UpdateCommand = new DelegateCommand<string>(ExecuteUpdateCommand));

        /// <summary>
        /// 开始升级
        /// </summary>
        /// <param name="uspageType">兼容不同的协议</param>
        private void ExecuteUpdateCommand(string uspageType)
        {
            // Both checks only show a 2-second toast; execution continues into the upgrade either
            // way.
            if ((UniqueData.SelFDGDeviceInfo != null))
            {
                if ((CpuType != "ch571") &&
                    (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.Wire))
                {
                    ShowError(StrResources.Upgrade_Erro_Tip1);// "有线模式下无法升级，请切换为无线连接模式");
                }


                if ((CpuType == "ch571") &&
                    (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.Bluetooth))
                {
                    ShowError(StrResources.Error_tip1);
                }
            }

            // 检测停止
            if (findDev_flag == false)
            {
                //黑神话遥控器OTA
                if (IsWELTAREX)
                {
                    if (CurrentFDGDeviceInfo?.ConnectMode == "XInput")
                    {
                        GamePadModeService.SwitchMode("xinput_ota");
                    }
                    else if (CurrentFDGDeviceInfo?.ConnectMode == "DInput")
                    {
                        GamePadModeService.SwitchMode("dinput_ota");
                    }
                }
                else
                {
                    if (CurrentFDGDeviceInfo?.ConnectMode == "XInput")
                    {
                        GamePadModeService.SwitchMode("DInput");
                    }
                }
                SetTimer();
            }
            IsShowProcess = true;
            IsShowUpgrade = false;
            // Polls every 100 ms, blocking a pool thread until the device is found. After that it
            // waits another 2 s before ExecuteStartWrite.
            Task task = new Task(() =>
            {
                while (findDev_flag == false)
                {
                    Task.Delay(100).Wait();
                }
                IsShowSuccess = false;
                IsShowError = false;
                UniqueData.IsFirmwareUpdating = true;
                ServerLogService.SetCheckStatus(false);
                FLog.d("【FirmwareUpgrade】：Start Upgrade Firmware");
                Task.Delay(2000).ContinueWith(t =>
                {
                    FLog.d("【FirmwareUpgrade】：Start Upgrade Firmware：delay 1000ms");
                    ExecuteStartWrite();
                });
            });
            task.Start();
        }

        /// <summary>
        /// 定时器检查设备连接状态
        /// </summary>
        private void SetTimer()
        {
            // Each call creates and starts a new one-second auto-reset timer and overwrites
            // checkTimer. A check 3 s later shows the hint matching CpuType if nothing has been
            // found by then.
            checkTimer = new Timer(1000d);
            checkTimer.AutoReset = true;
            checkTimer.Enabled = true;
            checkTimer.Elapsed += TimerUp;
            checkTimer.Start();
            var task = Task.Delay(3000).ContinueWith(t =>
            {
                if (!findDev_flag)
                {
                    if (CpuType == "ch571")
                    {
                        UpdateErrorMsg(true, StrResources.Upgrade_2tishi);// "升级前请将手柄电源线插入电脑，同玩大师尽量不要运行");
                    }
                    else
                    {
                        UpdateErrorMsg(true, StrResources.Upgrade_1tishi);//"升级时请用USB线直接连接手柄");
                    }
                }
            });
        }


        /// <summary>
        /// Runs on a thread-pool thread. It stops its own timer once a device is open and does no
        /// more searching after a successful upgrade.
        /// </summary>
        private void TimerUp(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (findDev_flag == true)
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
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("【FirmwareUpgrade】：TimerUpNew ERROR:" + ex.Message);
            }
        }
        /// <summary>
        /// Looks for the HID interface with the fixed VID/PID and the usage page from USPAGE. On
        /// success it opens the async stream, starts the read loop, stops the search timer and
        /// marks the UI as connected.
        /// </summary>
        private bool USB_SearchDevice()
        {
            if (findDev_flag == true) {

                return findDev_flag;
            }
            FLog.d("【FirmwareUpgrade】：USB_SearchDevice");
            string PathName = "";
            string DevicePath = "";
            string Serial_Number = "";
            string Manipulate_Path = "";

            string tmpVID = "04B4";
            string tmpPID = "2412";
            hWriteDevHandle = -1; //初始化写设备句柄 
            hReadDevHandle = -1;//初始化读设备句柄 
            InputReportByteLength = 0;  //初始化input report数据长度
            OutputReportByteLength = 0; //初始化Output report数据长度 
            FeatureReportByteLength = 0;//初始化Feature report数据长度

            ushort myVid = Convert.ToUInt16(tmpVID, 16);
            ushort myPid = Convert.ToUInt16(tmpPID, 16);

            // Parsed as hex; for example "FFEE" becomes 0xFFEE, which is 65518.
            ushort usPage = Convert.ToUInt16(USPAGE, 16); ;

            byte uspage = 0;
            if (USPAGE == "FFB1")//新增OTA专用通道
            {
                uspage = 1;
            }

            findDev_flag = UsbAPI.FindDeviceNew(
                myVid,
                myPid,
                usPage,
                 uspage,
                ref hReadDevHandle,
                ref hWriteDevHandle,
                ref InputReportByteLength,
                ref OutputReportByteLength,
                ref FeatureReportByteLength,
                ref DevicePath,
                ref PathName,
                ref Serial_Number,
                ref Manipulate_Path);
            FLog.d($"findDev_flag:{findDev_flag}_usPage:{USPAGE}_uspage:{uspage}");
            // A match counts only if it reports a positive input length. A match with zero length
            // resets the flag, and the next tick searches again.
            if ((findDev_flag == true) && (InputReportByteLength > 0))
            {
                // ownsHandle is false, so closing the stream leaves the raw handle open. isAsync
                // is true because BeginRead is used, and the buffer size equals the input report
                // length.
                hidDevice = new FileStream(new SafeFileHandle((IntPtr)hReadDevHandle, false), FileAccess.ReadWrite, InputReportByteLength, true);
                BeginAsyncRead();
                FLog.d($"findDev_flag:{findDev_flag}_usPage:{USPAGE}_uspage:{uspage}_InputReportByteLength:{InputReportByteLength}");
                checkTimer.Stop();
                UpgradeButtonText = StrResources.Upgrad_button; ;
                FLog.d($"【FirmwareUpgrade】：Found Device{StrResources.Upgrad_button}");
                IsFoundDevice = true;
                // Fills the static buffer with 0xFF, once for each byte of the output report
                // length.
                for (int i = 0; i < OutputReportByteLength; i++)
                {
                    DefaultSendBytes[i] = 0xff;
                }
                Status = "连接成功";
                StatusStyle = "ButtonSuccess";


                StartBackground = "#0074ff";
                StatusForeground = "#0074ff";
            }
            else if (InputReportByteLength <= 0)
            {
                findDev_flag = false;
            }
            return findDev_flag;
        }

        /// <summary>
        /// 开始写入固件
        /// </summary>
        private void ExecuteStartWrite()
        {
            // Checks run in this order: image validity (which shows the error panel even without a
            // device), then an active transfer, then device presence. start_ota_flag is set to 1
            // just before ota_write so that the first frame is the start frame.
            FLog.d("【FirmwareUpgrade】：Execute Start Write :0");
            if (!check_bin_is_ok())
            {
                UniqueData.IsFirmwareUpdating = false;
                UpdateUI(false);
                return;
            }
            FLog.d("【FirmwareUpgrade】：Execute Start Write :1");
            if (start_ota_flag > 0)
            {
                return;
            }
            FLog.d("【FirmwareUpgrade】：Execute Start Write :2");
            if (findDev_flag == false)
            {
                FLog.d("【FirmwareUpgrade】：device disconnect");
                return;
            }
            FLog.d("【FirmwareUpgrade】：Execute Start Write :3");
            upgradeLoading(true);
            IsHideCLoseButton = false;
            ota_index = 0;
            start_ota_flag = 1;
            FLog.d("【FirmwareUpgrade】：Execute Start Write :Start");
            ota_write();
        }

        /// <summary>
        /// 校验固件是否合法
        /// </summary>
        private bool check_bin_is_ok()
        {
            // bin_crc stays 0 until ExecDownloadFile has parsed an image that passes the size
            // check. This therefore also rejects a start made before the download produced a
            // usable image.
            if (bin_crc == 0xffffffff || bin_crc == 0)
            {
                FLog.d("【FirmwareUpgrade】：Firmware CRC is wrong，illegal firmware");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds and sends one frame based on start_ota_flag: the start frame, a data frame of up
        /// to three packets, or the end frame. It is called once by ExecuteStartWrite and then once
        /// for each incoming report.
        /// </summary>
        private async void ota_write()
        {
            bool need_send = false;
            byte[] sendbuf = new byte[60];
            sendLists = sendBytes.ToList();
            int start = 3;

            // Frame layout before the report ID is added: byte 0 is 0x02, byte 1 is the payload
            // length, byte 2 is 0, and the payload starts at byte 3.
            sendLists[0] = 0x02;
            // Start frame: length 2, payload 01 FF. It moves the state to data and records the
            // start time for the duration log.
            if (start_ota_flag == 1)
            {
                sendLists[1] = 0x02;
                sendLists[2] = 0x00;
                sendLists[start] = 0x01;
                sendLists[start + 1] = 0xff;
                ota_index = 0;
                start_ota_flag = 2;
                otaStartTime=DateTime.Now;
                need_send = true;
            }
            else if (start_ota_flag == 2)
            {
                // The length is reset to 0 so that a call producing no complete packet is
                // recognised below as the end of the image.
                need_send = true;
                sendLists[1] = 0x00;
                sendLists[2] = 0x00;
                //1次发送3包数据，每包数据长度为20字节， 序号（2字节）+16字节数据+(序号+16字节)累加和（2字节）包排列如下 
                //      1包       2包       3包
                //	0	1	2	3	4  5  6  7	……	18	19	20	21	40	41	42	43	……	58	59

                byte[] crc_src_buf = new byte[18];
                for (int col = 0; col < 3; col++)
                {

                    // The sequence number is stored low byte first and also copied into the CRC
                    // input.
                    sendbuf[20 * col] = (byte)(ota_index & 0xff);
                    sendbuf[20 * col + 1] = (byte)(ota_index >> 8 & 0xff);

                    //用于计算crc
                    crc_src_buf[0] = sendbuf[20 * col];
                    crc_src_buf[1] = sendbuf[20 * col + 1];

                    // Copies the chunk that starts at offset ota_index*16, which may include the
                    // 0xFF padding after the image.
                    for (int i = 0; i < 16; i++)
                    {
                        //拆分文件成60个字节每次传输
                        sendbuf[20 * col + i + 2] = source_binchar[ota_index * 16 + i];
                        crc_src_buf[i + 2] = source_binchar[ota_index * 16 + i];

                    }

                    //用于crc计算，共计18字节
                    ushort crc = FirmwareUpgradeUtils.crc16(crc_src_buf, (UInt16)18);
                    //用于发送
                    sendbuf[20 * col + 18] = (byte)((crc) & 0xff);
                    sendbuf[20 * col + 19] = (byte)((crc >> 8) & 0xff);
                    ota_index ++;
                    // This stops once a chunk's start offset reaches the image size. Example with
                    // size 40: chunks 0–2 fit into one frame of length 60. On the next call chunk
                    // 3 raises ota_index to 4, 64 >= 56, so ota_index goes back to 3 and the frame
                    // length stays 0.
                    if (ota_index * 16 >= (source_bin_size + 16))
                    {
                        //结束
                        ota_index--;
                        break;
                    }
                    // The length grows only after a packet is accepted, so a packet discarded by
                    // the break is never copied.
                    sendLists[1] = (byte)(20 * col + 20);
                }
                for (int i = 0; i < sendLists[1]; i++)
                {
                    sendLists[start + i] = sendbuf[i];
                }
                //进度条
                ota_jindu = (long)(ota_index * 16 * 100 / (long)source_bin_size);
                // Each data frame schedules its own check 4 s later. The check reads progress at
                // that moment and shows a restart hint only if it is still 0.
                Task.Delay(4000).ContinueWith(t => {
                    if (ota_jindu == 0)
                    {
                        UpdateErrorMsg(true, StrResources.Upgrade_0tishi);//升级进度0时，重启同玩大师进行重试
                    }
                    else
                    {
                        UpdateErrorMsg(false, "");
                    }
                    if (UniqueData.SelFDGDeviceInfo != null)
                    {
                        if (UniqueData.SelFDGDeviceInfo.ConnectMode.ToLower() == "xinput" && ota_jindu == 0)
                        {
                            UpdateErrorMsg(true, StrResources.Upgrade_3tishi);
                        }
                    }
                    
                });

                // The await delays the rest of this call, including the send, by one second when
                // the computed progress reaches 100.
                if (ota_jindu >= 100)
                {
                    await Task.Delay(1000);
                    ota_jindu = 100;
                }
                ProgressBar = (int)(ota_jindu);
                // End frame: payload 02 FF, then the last chunk index, then its 16-bit two's
                // complement. With 3 chunks the last index is 2 and ww is 0xFFFE, so the two
                // values sum to 0x10000. Success is declared as soon as this frame is built,
                // before any device reply.
                if (sendLists[1] == 0)
                {
                    FLog.d("【FirmwareUpgrade】：times:"+(DateTime.Now-otaStartTime).TotalSeconds.ToString());
                    //最后一次数据包
                    sendLists[1] = 0x06;
                    sendLists[2] = 0x00;
                    sendLists[start] = 0x02;
                    sendLists[start + 1] = 0xff;
                    ushort temp_ota_index = (ushort)(ota_index - 1);
                    sendLists[start + 2] = (byte)(temp_ota_index & 0xff);
                    sendLists[start + 3] = (byte)((temp_ota_index >> 8) & 0xff);

                    ushort ww = (UInt16)(0xffff - temp_ota_index + 1);
                    sendLists[start + 4] = (byte)(ww & 0xff);
                    sendLists[start + 5] = (byte)((ww >> 8) & 0xff);
                    // Resetting the state to 0 stops the read loop from calling ota_write again.
                    start_ota_flag = 0;
                    ota_index = 0;
                    Status = "升级成功";
                    FmUpgradeNotice.NoticeFMUpgrade(true); // FM升级成功按时通知LittleBigServer

                    // The timer is closed here, so a later CloseDevice throws
                    // ObjectDisposedException on restart, which it swallows.
                    checkTimer.Stop();
                    checkTimer.Close();
                    StartBackground = "#98FB98";
                    StatusForeground = "#98FB98";
                    upgradeLoading(false);
                    UpdateUI(true);
                    // TimerUp and CloseDevice check this flag, so after success there is no
                    // further search and no retry panel.
                    IsUpgradeSuccess = true;
                    FLog.d("【FirmwareUpgrade】：Upgrade Success!");
                }
                
            }
            if (need_send)
            {
                int errNum = 0;
                string errReason = "";
                // Dropping the last byte and inserting the report ID keeps the frame at 64 bytes:
                // 05, 02, length, 00, then the payload.
                sendLists.RemoveAt(sendLists.Count - 1);
                sendLists.Insert(0, report_id);
                // In WRITE mode errNum is never set and the result is always false, so the error
                // branch below does not react to write failures; those are handled in the catch of
                // user_sendDataToDevice.
                bool success = user_sendDataToDevice(SENDTYPE.WRITE, sendLists.ToArray(), OutputReportByteLength, ref errNum, ref errReason);


            if (errNum != 0)
            {
                Status = "errNum:" + errNum.ToString() + errReason;
                UpdateUI(false);
            }
            }
        }
        /// <summary>
        /// Sends one report in the mode given by sendType. FEATURE and OUTPUT use HID calls on the
        /// write handle and return their result with the system error. WRITE writes
        /// OutputReportByteLength bytes through hidDevice, always returns false, and switches the
        /// UI to the error panel if the write throws.
        /// </summary>
        private bool user_sendDataToDevice(SENDTYPE sendType, byte[] buf, int len, ref int errNum, ref string errReason)
        {
            int outLen;
            if (findDev_flag == false)
            {
                return false;
            }
            outLen = 0;
            //  报告写入1个字节，第1个字节为报告ID 
            Array.Clear(sendReportDataBuf, 0, len);
            // The caller's array is used directly, not copied.
            sendReportDataBuf = buf;
            bool sendFlag = false;
            if (sendType == SENDTYPE.FEATURE)
            {
                outLen = this.FeatureReportByteLength;

                sendFlag = UsbAPI.HidD_SetFeature(new IntPtr(hWriteDevHandle), sendReportDataBuf, outLen);
                if (sendFlag == false)
                {
                    // The error code is read immediately after the failed call, before anything
                    // else can change it.
                    errNum = UsbAPI.GetLastError();
                    errReason = UsbAPI.GetSysErrMsg(errNum);
                    FLog.d("【FirmwareUpgrade】：SetFeatureReport Fail->[" + errNum + "]" + errReason);
                }
                else
                {
                    FLog.d("【FirmwareUpgrade】：SetFeatureReport success");
                }
            }
            else if (sendType == SENDTYPE.OUTPUT)
            {
                outLen = this.OutputReportByteLength;
                sendFlag = UsbAPI.HidD_SetOutputReport(new IntPtr(hWriteDevHandle), sendReportDataBuf, outLen);
                if (sendFlag == false)
                {
                    errNum = UsbAPI.GetLastError();
                    errReason = UsbAPI.GetSysErrMsg(errNum);
                    FLog.d("【FirmwareUpgrade】：SetOutputReport Fail->[" + errNum + "]");
                }
                else
                {
                    FLog.d($"【FirmwareUpgrade】： SetOutputReport Success");
                }
            }
            else if (sendType == SENDTYPE.WRITE)
            {
                try
                {
                    hidDevice.Write(sendReportDataBuf, 0, OutputReportByteLength);


                }
                catch (Exception ex)
                {
                    FLog.LogException(ex);
                    ALiErrLogUtils.SendLogToServer(ex);
                    IsShowUpgrade = false;
                    IsShowProcess = false;
                    IsShowSuccess = false;
                    IsShowError = true;
                    UniqueData.IsFirmwareUpdating = false;
                }
            }
            return sendFlag;


        }
        /// <summary>
        /// Asks the firmware service for the current image, downloads the zip, extracts it, takes
        /// the first .bin, and loads it into source_binchar along with its size, CRC and version.
        /// Any early return leaves bin_crc at 0, which blocks the upgrade.
        /// </summary>
        public async void ExecDownloadFile()
        {
            try
            {
                string firmwareName = CurrentFDGDeviceInfo.FirmwareName;
                // Dongles use their own firmware name and report DongleVersion instead of
                // FirmwareVersion.
                if (CpuType == "ch571")
                {
                    firmwareName = CurrentFDGDeviceInfo.DONGLEFirmwareName;
                }

                //向little大服请求固件下载地址
                if (CpuType == "ch571")
                {

                    FirmwareModel = FirmwareService.GetFirmware(firmwareName, CpuType, CurrentFDGDeviceInfo.DongleVersion, "zh");
                }
                else
                {
                    FirmwareModel = FirmwareService.GetFirmware(firmwareName, CpuType, CurrentFDGDeviceInfo.FirmwareVersion, "zh");
                }
                if (FirmwareModel != null)
                {
                    string BinDownLoadUrl = FirmwareModel.url;
                    if (string.IsNullOrEmpty(BinDownLoadUrl))
                    {
                        return;
                    }

                    // 获取文件扩展名
                    string fileExtension = Path.GetExtension(BinDownLoadUrl);

                    // 解析URL获取文件名
                    Uri fileUri = new Uri(BinDownLoadUrl);

                    string fileName = Path.GetFileName(fileUri.LocalPath);
                    bool isZipFile = fileExtension.Equals(".zip", StringComparison.OrdinalIgnoreCase);
                    // Only zip packages are handled; any other extension returns without loading
                    // an image.
                    if (!isZipFile)
                    {
                        return;
                    }
                    #region 下载并且解压bin文件
                    // The zip is saved under its URL file name in the internet cache. It is
                    // extracted into a new subfolder named with a millisecond timestamp, so each
                    // run extracts into an empty directory.
                    string localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), fileName);
                    string targetDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), $"LannomexFirmwareDownload\\{TimeUtils.GetCurrentUnixTimestampMillis()}");
                    await FirmwareService.DownloadFileAsync(BinDownLoadUrl, localFilePath);
                    // 解压文件
                    FirmwareService.ExtractZipFile(localFilePath, targetDirectory);
                    // 使用 EnumerateFiles 方法遍历目录下的所有 .bin 文件
                    foreach (var filePath in Directory.EnumerateFiles(targetDirectory, "*.bin"))
                    {
                        //保存存储路径
                        BinFullPath = filePath;
                        break;
                    }
                    if (BinFullPath == null)
                    {
                        return;
                    }
                    #endregion

                    byte[] H = new byte[524288];
                    uint length = 0;
                    FirmwareUpgradeUtils.ReadBinFile(BinFullPath, ref H, ref length);

                    // The image size is the 32-bit value at offset 24, read by BitConverter in
                    // machine byte order, which is little-endian on x86/x64 Windows.
                    source_bin_size = BitConverter.ToUInt32(H, 24);
                    // The tests run in order, so the size is known to be at most 524288 before 16
                    // is added, and the uint addition cannot overflow. For example, a size of
                    // 600000 fails the second test.
                    if (source_bin_size < 4 || source_bin_size > H.Length || source_bin_size + 16 > source_binchar.Length)
                    {
                        FLog.d("【FirmwareUpgrade】：bin File size out of range:" + source_bin_size.ToString());
                        source_bin_size = 0;
                        return;
                    }
                    // The image's CRC is its last four bytes; for a 1000-byte image it is read
                    // from offset 996.
                    bin_crc = BitConverter.ToUInt32(H, (int)source_bin_size - 4);

                    for (int i = 0; i < source_bin_size; i++)
                    {
                        source_binchar[i] = H[i];
                    }

                    // Adds 16 bytes of 0xFF after the image so the final partial chunk is padded.
                    for (int i = 0; i < 16; i++)
                    {
                        source_binchar[source_bin_size + i] = 0xff;
                    }
                    bin_fw_version = BitConverter.ToUInt32(H, 2);
                    string bin_inf_label = "Firmware Verson=0x" + bin_fw_version.ToString("X2") + "\r\ncode_Size=" + source_bin_size.ToString() + "(0x" + source_bin_size.ToString("X") + ")code_crc=" + bin_crc.ToString("X2");
                    FLog.d("【FirmwareUpgrade】：" + bin_inf_label);
                }
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("【FirmwareUpgrade】：telink bin File format error");
            }
        }
        /// <summary>
        /// Runs on an I/O thread. It copies the filled buffer into the shared readFileDataBuf,
        /// processes it on a new task, and re-arms the read while the device stays open. Any
        /// exception, such as a removed device or a closed stream, leads to CloseDevice.
        /// </summary>
        private void ReadCompleted(IAsyncResult iResult)
        {
            byte[] newBuffer = (byte[])iResult.AsyncState;
            if (hidDevice == null)
            {
                return;
            }
            try
            {
                hidDevice.EndRead(iResult);
                for (int i = 0; i < newBuffer.Length; i++)
                {
                    readFileDataBuf[i] = newBuffer[i];
                }

                // 创建线程数据处理数据
                Task task = new Task(() =>
                {
                    Read_File_Data_Process_YKQ();
                });
                //启动任务，并安排到当前任务队列线程中执行任务
                task.Start();
                if (findDev_flag)
                {
                    BeginAsyncRead();
                }
            }
            catch (Exception ex)
            {
                ALiErrLogUtils.SendLogToServer(ex);
                EventArgs e = new EventArgs();
                OnDeviceRemoved(e);
                return;
            }
        }
        /// <summary>
        /// A reply matching 05 02 03 00 06 FF carries a status in byte 6. Zero is only logged;
        /// nonzero stops the transfer and shows the error panel. Every other report, while a
        /// transfer is active, calls ota_write again, so the device sends one report per frame to
        /// pace the transfer.
        /// </summary>
        private void Read_File_Data_Process_YKQ()
        {
            try
            {
                bool result = true;
                if ((readFileDataBuf[0] == 0x05) && (readFileDataBuf[1] == 0x02) && (readFileDataBuf[2] == 0x03) && (readFileDataBuf[3] == 0x00) && readFileDataBuf[4] == 0x06 && readFileDataBuf[5] == 0xff)
                {
                    if (readFileDataBuf[6] == 0x00)
                    {
                        FLog.d("OTA Success");

                    }
                    else
                    {
                        result = false;
                        string temp_string = "OTA Fail=" + readFileDataBuf[6].ToString();
                        FLog.d(temp_string);
                        start_ota_flag = 0;
                        UpdateUI(false);
                    }
                }
                else if (get_fw_version)
                {
                    // The version reply is decoded only while get_fw_version is set, and the
                    // result is shown in a message box.
                    if (readFileDataBuf[0] == 0x05 && readFileDataBuf[1] == 0x01 && readFileDataBuf[2] == 0x08 && readFileDataBuf[3] == 0x00)
                    {
                        string further_label = "Version=0x" + BitConverter.ToUInt32(readFileDataBuf, 4).ToString("X2") + "\r\n";
                        further_label += "CRC=0x" + BitConverter.ToUInt32(readFileDataBuf, 8).ToString("X2");
                        FLog.d(further_label);

                        System.Windows.MessageBox.Show(further_label, "USB Device Firmware Inforamtion");
                    }
                }


                if (!result)
                {
                    return;
                }
                else if (start_ota_flag != 0)
                {
                    ota_write();
                }

            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("【FirmwareUpgrade】：progress error");
                upgradeLoading(false);
            }


        }

        private void OnDeviceRemoved(EventArgs e)
        {
            CloseDevice();
        }
        #endregion
        /// <summary>
        /// 关闭设备
        /// </summary>
        public void CloseDevice()
        {
            // Acts only while a device is open, so repeated calls do nothing until the next
            // detection. It resets the transfer so the next start sends a new start frame, and
            // restarts the search timer.
            if (findDev_flag)
            {
                findDev_flag = false;
                if (hidDevice != null)
                {
                    hidDevice.Close();
                }
                checkTimer.Stop();
                start_ota_flag = 0;
                try
                {
                    // Start throws ObjectDisposedException after the timer was closed by a
                    // successful upgrade; the empty catch ignores it.
                    checkTimer.Start();
                }
                catch (ObjectDisposedException)
                {
                }
                Status = "未连接";
                ProgressBar = 0;
                StartBackground = "#3F3F3F";
                StatusForeground = "#FFFFFF";
                UpgradeButtonText = StrResources.Upgrade_checking;//"查找设备...";
                UniqueData.IsFirmwareUpdating = false;
                IsFoundDevice = false;

                // If the device drops before success, the retry panel appears so the user can
                // start again.
                if (IsUpgradeSuccess != true)
                {
                    ShowRetry();
                }
                upgradeLoading(false);
            }
        }

        /// <summary>
        /// Shows only the error/retry panel out of the four panels.
        /// </summary>
        public void ShowRetry()
        {
            IsShowUpgrade = false;
            IsShowProcess = false;
            IsShowSuccess = false;
            IsShowError = true;
        }

        /// <summary>
        /// Shows only the progress panel out of the four panels.
        /// </summary>
        public void ShowUpgrading()
        {
            IsShowUpgrade = false;
            IsShowProcess = true;
            IsShowSuccess = false;
            IsShowError = false;
        }
        /// <summary>
        /// Each read gets a new buffer, passed as the async state, so ReadCompleted receives the
        /// buffer that was filled.
        /// </summary>
        private void BeginAsyncRead()
        {
            Byte[] inputBuffer = new Byte[InputReportByteLength];
            hidDevice.BeginRead(inputBuffer, 0, InputReportByteLength, new AsyncCallback(ReadCompleted), inputBuffer);
        }

        #region 

        public void Configure()
        {
        }
        private bool _IsLoading;
        public bool IsLoading
        {
            get => _IsLoading;
            set
            {
                if (_IsLoading == value)
                    return;
                _IsLoading = value;
                OnPropertyChanged(PropertyChangedArgs.IsLoading);
            }
        }
        /// <summary>
        /// Taken by ExecuteRetryCommand while it creates its task.
        /// </summary>
        public object lockobj = new object();

        private bool isShowSuccessInfo;
        public bool IsShowSuccessInfo
        {
            get => isShowSuccessInfo;
            set
            {
                if (isShowSuccessInfo == value) return;
                isShowSuccessInfo = value;
                OnPropertyChanged(PropertyChangedArgs.IsShowSuccessInfo);
            }
        }
        private bool isShowFailedInfo;
        public bool IsShowFailedInfo
        {
            get => isShowFailedInfo;
            set
            {
                if (isShowFailedInfo == value) return;
                isShowFailedInfo = value;
                OnPropertyChanged(PropertyChangedArgs.IsShowFailedInfo);
            }
        }

        private string successInfo;
        public string SuccessInfo
        {
            get => successInfo;
            set
            {
                if (string.Equals(successInfo, value, StringComparison.Ordinal)) return;
                successInfo = value;
                OnPropertyChanged(PropertyChangedArgs.FailedInfo);
                OnPropertyChanged(PropertyChangedArgs.SuccessInfo);

            }
        }
        private string failedInfo;
        public string FailedInfo
        {
            get => failedInfo;
            set
            {
                if (string.Equals(failedInfo, value, StringComparison.Ordinal)) return;
                failedInfo = value;
                OnPropertyChanged(PropertyChangedArgs.FailedInfo);

            }
        }

        private string _TipInfo;
        public string TipInfo { get => _TipInfo; set { if (string.Equals(_TipInfo, value, StringComparison.Ordinal)) return; _TipInfo = value; RaisePropertyChanged(); } }


        private bool _IsShowTipInfo;
        public bool IsShowTipInfo { get => _IsShowTipInfo; set { if (_IsShowTipInfo == value) return; _IsShowTipInfo = value; RaisePropertyChanged(); } }


        private bool _IsHideCLoseButton;
        public bool IsHideCLoseButton
        {
            get
            {
                return _IsHideCLoseButton;
            }
            set
            {
                if (_IsHideCLoseButton == value)
                    return;
                _IsHideCLoseButton = value;
                OnPropertyChanged(PropertyChangedArgs.IsHideCLoseButton);
            }
        }
        private string _LoadingTipInfo;
        public string LoadingTipInfo { get => _LoadingTipInfo; set { if (string.Equals(_LoadingTipInfo, value, StringComparison.Ordinal)) return; _LoadingTipInfo = value; RaisePropertyChanged(); } }
        private string _UpgradeButtonText;
        public string UpgradeButtonText { get => _UpgradeButtonText; set { if (string.Equals(_UpgradeButtonText, value, StringComparison.Ordinal)) return; _UpgradeButtonText = value; RaisePropertyChanged(); } }

        public void upgradeLoading(bool isOpen)
        {
        }

        /// <summary>
        /// Shows either the success or the error panel and hides the other three. On success, it
        /// also shows this dialog's reconnecting overlay for 10 s.
        /// </summary>
        public void UpdateUI(bool isSuccess)
        {
            if (isSuccess)
            {
                IsShowUpgrade = false;
                IsShowProcess = false;
                IsShowSuccess = true;
                IsShowError = false;
                Task task = Task.Run(async () =>
                {
                    UpdateLoading(true, StrResources.Upgrade_connectloading);//重新连接手柄中...");
                    await Task.Delay(10000);
                    UpdateLoading(false);
                }); ;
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
        /// Shows a success toast and clears it after 2 s.
        /// </summary>
        public void ShowSuccess(string msg)
        {
            IsShowSuccessInfo = true;
            SuccessInfo = msg;
            Task task = Task.Run(async () =>
            {
                await Task.Delay(2000);
                IsShowSuccessInfo = false;
                SuccessInfo = "";
            });
        }
        /// <summary>
        /// Shows an error toast and clears it after 2 s.
        /// </summary>
        public void ShowError(string msg)
        {
            IsShowFailedInfo = true;
            FailedInfo = msg;
            Task task = Task.Run(async () =>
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
        /// Drives the main window's overlay, not this dialog's IsLoading overlay.
        /// </summary>
        public void MainWindowUpdateLoading(bool IsOpen, string msg = "")
        {
            MainWindowViewModel.GetInstance().LoaddingAndMsg(IsOpen, msg);
        }
        #endregion

        /// <summary>
        /// 数据发送方式
        /// </summary>
        [Flags]
        private enum SENDTYPE : int
        {
            /// <summary>
            /// Each value is a single bit, but user_sendDataToDevice compares with ==, so a
            /// combined value matches no branch and sends nothing.
            /// </summary>
            FEATURE = 1,
            OUTPUT = 2,
            WRITE = 4,
        }
    }
}
