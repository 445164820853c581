/*
 * Acts as the shell view model of a WPF Prism window. It owns navigation of the main region, the
 * toast and loading overlays, and modal dialogs. It also runs the firmware and app upgrade flows
 * and a background fan-speed loop for a BLE-connected device. Device events arrive through the
 * shared event aggregator subscribed in SetSubscribe; handlers such as OnGamePadInfoUpdate set
 * bound properties on the UI dispatcher and start forced-upgrade checks. Forced upgrades chain
 * through shared fields: OnGamePadInfoUpdate stores the dongle and gamepad check results,
 * ShowForceFMUpgrade routes by pad series, and ShowF3ForceFMUpgrade offers the pending gamepad
 * step after the dongle window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Database;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.bs1;
using TorsaRa.ViewModels.Dialog;
using TorsaRa.ViewModels.Dialog.Windwos;
using TorsaRa.ViewModels.Firmware;
using TorsaRa.ViewModels.GamePad;
using TorsaRa.Views;
using TorsaRa.Views.bs1;
using TorsaRa.Views.Dialog;
using TorsaRa.Views.Dialog.Windwos;
using TorsaRa.Views.Firmware;
using BLEServiceController;
using LibCommon.Common.Delegate;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Middleware.Base;
using Middleware.ProductTest;
using Middleware.Base.Struct;
using Middleware.Base.Struct.FanSpeed;
using Middleware.Base.Struct.RGB;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Language = TorsaRa.Assets.Localization.Language;

namespace TorsaRa.ViewModels
{
    public partial class MainWindowViewModel : BindableBase, IConfigureService
    {
        /// <summary>
        /// Backing field for FDGDeviceInfo; it is assigned from UniqueData.SelFDGDeviceInfo on
        /// connect and on every info update, and FirmwareSwUpgrade reads it to set the isWeltaRex
        /// flag.
        /// </summary>
        private FDGDeviceInfo fdgDeviceInfo;

        /// <summary>
        /// The setter skips notification when Equals reports the same object, so reassigning the
        /// same reference does not refresh bindings even if the object's contents changed.
        /// </summary>
        public FDGDeviceInfo FDGDeviceInfo
        {
            get => fdgDeviceInfo;
            set { if (Equals(fdgDeviceInfo, value)) return; fdgDeviceInfo = value; RaisePropertyChanged(); }
        }

        private string _title = "Lannomex Application";
        public string Title
        {
            get => _title;
            // Ordinal comparison returns early for an identical title, before SetProperty runs its
            // own check.
            set { if (string.Equals(_title, value,StringComparison.Ordinal)) return; SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Series string from the last GamePadUnConDetailEvent; NavigateTo passes it as the
        /// "series" navigation parameter on every navigation, so it stays set until the next such
        /// event replaces it.
        /// </summary>
        private string CurrentUnConnectGamePadSeries;
        /// <summary>
        /// Last constructed instance, returned by GetInstance; it is assigned in the constructor,
        /// so callers get null until the shell view model has been built.
        /// </summary>
        private static MainWindowViewModel Instance;
        private readonly IDialogHostService dialogHostService;
        private static System.Threading.Timer timer;
        /// <summary>
        /// Sent as the ConnectDeviceType navigation parameter. It starts as "gamepad" and becomes
        /// "bs" in the BS navigation methods, and while it is "bs" NavigateTo clears the journal on
        /// every navigation; nothing in this class sets it back.
        /// </summary>
        private string ConnectDeviceType = "gamepad";
        /// <summary>
        /// Wires every command, reads the close behaviour from the local ini, and starts three
        /// pieces of background work: the app upgrade check, a key count upload on the thread pool,
        /// and a delayed driver and service check.
        /// </summary>
        public MainWindowViewModel(IContainerProvider containerProvider, IRegionManager regionManager,
            IEventAggregator _eventAggregator,IDialogHostService _dialogHostService)
        {
            MenuBars = new ObservableCollection<MenuBar>();
            dialogHostService = _dialogHostService;
            this.containerProvider = containerProvider;
            this.regionManager = regionManager;
            this.eventAggregator = _eventAggregator;
            InstallServerCmd = new DelegateCommand(InstallServer);
            UnInstallServerCmd = new DelegateCommand(UnstallServer);
            NoticeCmd = new DelegateCommand(Notice);
            NavigateCommand = new DelegateCommand<MenuBar>(Navigate);
            NavigateStrCommand = new DelegateCommand<String>(NavigateTo);
            OpenMainWindowCmd = new DelegateCommand(OpenMainWindow);
            CloseMainWindowCmd = new DelegateCommand(CloseMainWindow);
            FirmwareUpgradeCmd = new DelegateCommand<String>(FirmwareUpgrade);
            ShowAppearanceTypeCmd = new DelegateCommand<String>(ShowAppearanceType);
            ResetFactorySettingCmd = new DelegateCommand<String>(ResetFactorySettingDialog);
            FirmwareSwUpgradeCmd = new DelegateCommand<String>(FirmwareSwUpgrade);
            ScreenCmd = new DelegateCommand(Screen);
            GoBackCommand = new DelegateCommand(GoBack);
            NavigateToBS1Command = new DelegateCommand(NavigateToBS1);
            NavigateToBS1ConnectCommand = new DelegateCommand(NavigateToBS1Connect);
            NavigateToBSConnectViewCommand = new DelegateCommand(NavigateToBSUnConnectView);
            // The navigation panels and the mask start hidden; NavigateTo and
            // UpdateLocalGamePadPageData show the panels later.
            IsShowLocalConfigNav = false;
            IsShowNavGamePad = false;
            IsShowMask = false;
            // Published before the background work below is started, so code in it that calls
            // GetInstance finds this object.
            Instance = this;
            var assemblyApp = System.Reflection.Assembly.GetExecutingAssembly();
            AppInfo = new AppInfoDto();
            // The version comes from the executing assembly, so it is the shell's own assembly
            // version as formatted by Version.ToString.
            AppInfo.AppVersion = assemblyApp.GetName().Version.ToString();
            // CloseType "0" shows the tray icon; any other value read from the Common section
            // hides it.
            String closeType = CommonLocalSetting.getInstance().ReadIni("Common", "CloseType");
            if (closeType == "0")
            {
                IsShowTray = true;
            }
            else
            {
                IsShowTray = false;
            }
            // async void call: the constructor does not wait for it, and it may open the app
            // upgrade window later on.
            CheckAppUpgrade();
            // The key count upload runs on the thread pool so the constructor is not held up by
            // it.
            Task.Run(() =>
            {
                KeyCountService.SendData();
            });
            // After a 5000 ms delay on a continuation thread, driver info is fetched and two named
            // Windows services are checked; if either is running, an OK/Cancel dialog with the
            // driver error texts is shown, and ShowCommonOkCancleDialog moves that onto the UI
            // dispatcher itself.
            Task.Delay(5000).ContinueWith((t) =>
            {
                DriverInfoService.GetDriverInfo();
                //检查rewasd服务是否存在，存在则提示
                if (WindowsServiceHelper.IsServiceRun("rwsdsvc")|| WindowsServiceHelper.IsServiceRun("reWASDService")
                    )
                {
                    ShowCommonOkCancleDialog(Language.StrResources.Driver_Error_rewasd_title, Language.StrResources.Driver_Error_rewasd_content,
                        Language.StrResources.Driver_Error_rewasd_OK);
                }
            });
        }

        /// <summary>
        /// Returns the most recently constructed instance, or null before the first one exists.
        /// </summary>
        public static MainWindowViewModel GetInstance()
        {
            return Instance;
        }
        /// <summary>
        /// Bound to InstallServerCmd; installs the named Windows service through
        /// WindowsServiceHelper.
        /// </summary>
        public void InstallServer()
        {
            bool isSucc = WindowsServiceHelper.InstallServiceSC("FDGMonitorService");
            if (isSucc)
            {
            }
            else
            {
            }
        }
        /// <summary>
        /// Bound to UnInstallServerCmd; removes the same named Windows service that InstallServer
        /// installs.
        /// </summary>
        public void UnstallServer()
        {
            bool isSucc = WindowsServiceHelper.UnInstallServiceNew("FDGMonitorService");
            if (isSucc)
            {
            }
            else
            {
            }
        }
        public async void Notice()
        {
        }

        /// <summary>
        /// Window opened by FirmwareUpgrade and by the BS path of FirmwareSwUpgrade;
        /// CLoseFirmwareWindow closes whichever of them was opened last.
        /// </summary>
        public FmUpgradeView FmUpgradeViewWindow;
        /// <summary>
        /// Firmware selection replaced by FirmwareUpgrade and FirmwareSwUpgrade before each upgrade
        /// window is resolved.
        /// </summary>
        public FDGDeviceFirmware SelFDGDeviceFirmware;
        /// <summary>
        /// Maps the device type, case-insensitively, to a CPU type: k1 to ch582, k2trigger to
        /// k2ch547, bs1 to ch571, and other types keep the default CpuType. A null or empty type
        /// leaves the selection from an earlier call untouched, and the window is opened anyway.
        /// </summary>
        public void FirmwareUpgrade(String deviceType)
        {
            if (!String.IsNullOrEmpty(deviceType))
            {
                SelFDGDeviceFirmware = new FDGDeviceFirmware();
                SelFDGDeviceFirmware.DeviceType = deviceType.ToLower();
                if (deviceType.ToLower() == "k1")
                {
                    SelFDGDeviceFirmware.CpuType = "ch582";
                }
                else if (deviceType.ToLower() == "k2trigger")
                {
                    SelFDGDeviceFirmware.CpuType = "k2ch547";
                }
                else if (deviceType.ToLower() == "bs1")
                {
                    SelFDGDeviceFirmware.CpuType = "ch571";
                }
            }
            // Centers the dialog over the main window: with the main window at Left 100 and Width
            // 1200 and a dialog 600 wide, Left becomes 100 + (1200 - 600) / 2 = 400; Top is
            // computed the same way from the heights.
            var mainCtrlWindow = Application.Current.MainWindow;
            FmUpgradeViewWindow = containerProvider.Resolve<FmUpgradeView>();
            FmUpgradeViewWindow.Left = mainCtrlWindow.Left +
                                  (mainCtrlWindow.Width - FmUpgradeViewWindow.Width) / 2;
            FmUpgradeViewWindow.Top = mainCtrlWindow.Top +
                                 (mainCtrlWindow.Height - FmUpgradeViewWindow.Height) / 2;
            // ShowDialog blocks this call until the upgrade window closes.
            FmUpgradeViewWindow.ShowDialog();
        }

        public void CLoseFirmwareWindow()
        {
            // Null-conditional, so the call does nothing if no firmware window has been opened
            // yet.
            FmUpgradeViewWindow?.Close();
        }


        /// <summary>
        /// Result 1 stores the chosen appearance id in the local BS1 input; result 0 and any other
        /// result change nothing.
        /// </summary>
        private static void AppearanceDialogCallBack(int res, int param)
        {
            if (res == 1)
            {
                BS1ConfigViewModel.Input.IpIdLocal = param;
            }
            else if (res == 0)
            {
                //取消
            }
        }
        /// <summary>
        /// Opens the appearance dialog preselected with the local id, falling back to the device's
        /// IpId while the local id is -1; for example IpIdLocal -1 and oc.IpId 3 preselect 3, while
        /// IpIdLocal 5 preselects 5.
        /// </summary>
        private void ShowAppearanceType(String param)
        {
            var saveDialog = new AppearanceChoiceDialog(0, "外观设置", Array.Empty<int>(), BS1ConfigViewModel.Input.IpIdLocal != -1 ? BS1ConfigViewModel.Input.IpIdLocal : BS1ConfigViewModel.oc.IpId, AppearanceDialogCallBack)
            {
                Owner = Application.Current.MainWindow
            };
            saveDialog.ShowDialog();
        }
        /// <summary>
        /// Only result 1 triggers the factory reset on BS1ConfigViewModel.
        /// </summary>
        private static void ResetFactorySettingDialogCallBack(int res)
        {
            if (res == 1)
            {
                BS1ConfigViewModel.ResetFactorySetting();
            }
        }
        /// <summary>
        /// A BS2 device gets a help page opened in the browser instead of a reset; every other
        /// device type is reset at once by calling the callback with 1, with no confirmation dialog
        /// in between.
        /// </summary>
        private static void ResetFactorySettingDialog(String param)
        {
            if (BS1ConfigViewModel.oc.ConnectBLEDeviceType == TestBLEDeviceType.BS2)
            {
                LibCommon.Utils.Link.OpenInBrowser("https://docs.example/wiki/bs2-faq");
            }
            else
            {
                ResetFactorySettingDialogCallBack(1);
            }

        }

        private bool _IsBSUpdateAvailable;
        /// <summary>
        /// Setting true paints the BS status brush red and false makes it transparent; the brush is
        /// replaced only when the value actually changes.
        /// </summary>
        public bool IsBSUpdateAvailable
        {
            get { return _IsBSUpdateAvailable; }
            set
            {
                if (_IsBSUpdateAvailable == value) return;
                _IsBSUpdateAvailable = value;
                RaisePropertyChanged();
                if (value)
                    BS1DeviceOpenStatusBrush = new SolidColorBrush(Colors.Red);
                else
                    BS1DeviceOpenStatusBrush = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// Decides whether and which firmware window to open for the part named by parmas (gamepad,
        /// si, trigger, dongle, lcd or bs21). A BS device type short-circuits into the BS upgrade
        /// window; otherwise a connected pad is required, wireless parts stop with a tip once an
        /// update exists, and the update check result picks a window by pad series.
        /// </summary>
        public async void FirmwareSwUpgrade(String parmas)
        {
            // Closes both settings popups by unchecking their toggle buttons before any dialog
            // appears.
            IsSofeWareButtonChecked = false;
            IsGamepadInfoButtonChecked = false;
            bool isUpgrade = false;
            // The checks below are awaited on the UI thread (no ConfigureAwait(false)), where the
            // upgrade windows they lead to must be built.
            string deviceType = parmas.ToLower(CultureInfo.CurrentCulture);
            // Any BsDeviceType starting with BS overrides the part name, so the BS path below
            // ignores parmas; the property starts empty, so a session with only a pad skips this.
            if (BsDeviceType.StartsWith("BS"))
            {
                deviceType = BsDeviceType.ToLower();
            }
            SelFDGDeviceFirmware = new FDGDeviceFirmware() { DeviceType = deviceType };
            if (BsDeviceType.StartsWith("BS"))
            {
                SelFDGDeviceFirmware.CpuType = "ch571";
                // The BS check uses the ch571 CPU type and the stored BS firmware version, and its
                // result also drives the status brush through IsBSUpdateAvailable.
                isUpgrade = await FirmwareService.IsUpdated(BsDeviceType, SelFDGDeviceFirmware.CpuType, BS1FirmwareVersion);
                IsBSUpdateAvailable = isUpgrade;
                if (!isUpgrade)
                {
                    ShowError(Language.StrResources.Upgrade_Already_New);
                    return;
                }
                FmUpgradeViewWindow = containerProvider.Resolve<FmUpgradeView>();
                var mainWindow = Application.Current.MainWindow;
                FmUpgradeViewWindow.Left = mainWindow.Left +
                                      (mainWindow.Width - FmUpgradeViewWindow.Width) / 2;
                FmUpgradeViewWindow.Top = mainWindow.Top +
                                     (mainWindow.Height - FmUpgradeViewWindow.Height) / 2;
                FmUpgradeViewWindow.ShowDialog();
                return;
            }

            // The pad paths below read UniqueData.SelFDGDeviceInfo directly and need a connected
            // pad, so a disconnected state ends here with a tip.
            if (!UniqueData.IsConnected)
            {
                ShowError(Language.StrResources.Upgrade_Erro_Tip2);
                return;
            }

            // Wireless gamepad, si, trigger and lcd parts are only checked: if an update exists
            // Upgrade_Erro_Tip1 is shown and no window opens. For example parmas "Gamepad" on a
            // wireless pad with newer firmware available ends here with that tip.
            if (deviceType == "gamepad" && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.FirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo?.FirmwareVersion);
                if (!isUpgrade)
                {
                    ShowError(Language.StrResources.Upgrade_Already_New);
                    return;
                }
                ShowError(Language.StrResources.Upgrade_Erro_Tip1);
                return;
            }

            if (deviceType == "si" && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.SIFirmwareVersion, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.SwitchExtCpuVersion);
                if (!isUpgrade)
                {
                    ShowError(Language.StrResources.Upgrade_Already_New);
                    return;
                }
                ShowError(Language.StrResources.Upgrade_Erro_Tip1);
                return;
            }

            if (deviceType == "trigger" && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.TriggerFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.ExtCpuVerion);
                if (!isUpgrade)
                {
                    ShowError(Language.StrResources.Upgrade_Already_New);
                    return;
                }
                ShowError(Language.StrResources.Upgrade_Erro_Tip1);
                return;
            }

            // A dongle request on a wired pad is refused before any network check is made.
            if (deviceType == "dongle" && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRED)
            {
                ShowError(Language.StrResources.Error_tip1);
                return;
            }

            if (deviceType == "lcd" && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.LcdFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.LcdVersion);
                if (!isUpgrade)
                {
                    ShowError(Language.StrResources.Upgrade_Already_New);
                    return;
                }
                ShowError(Language.StrResources.Upgrade_Erro_Tip1);
                return;
            }

            // bs21 is checked against a fixed firmware name. When an update exists on a wired pad,
            // control falls through; the chain below has no bs21 branch, so isUpgrade stays true
            // and the K2 branch opens the bs21_data window.
            if (deviceType == "bs21")
            {
                isUpgrade = await FirmwareService.IsUpdated("K2_BS21_WELTAREX", "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.Bs21Version);
                if (!isUpgrade)
                {
                    ShowError(Language.StrResources.Upgrade_Already_New);
                    return;
                }
                if (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
                {
                    ShowError(Language.StrResources.Upgrade_Erro_Tip1);
                    return;
                }
            }

            // An lcd request on a non-K2 pad gets a fixed unsupported message; wireless lcd
            // requests were already handled above.
            if (deviceType == "lcd" && !UniqueData.SelFDGDeviceInfo.IsK2Serial())
            {
                ShowError("该手柄暂不支持");
                return;
            }

            // Each remaining part is checked with its own firmware name, CPU type and current
            // version; bs21 keeps its earlier result, and any part name not listed leaves
            // isUpgrade false and ends at the already-new message.
            if (deviceType == "dongle")
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.DONGLEFirmwareName, "ch571",
                    UniqueData.SelFDGDeviceInfo?.DongleVersion);
            }
            else if (deviceType == "gamepad")
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.FirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo?.FirmwareVersion);
            }
            else if (deviceType == "lcd")
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.LcdFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.LcdVersion);
            }
            else if (deviceType == "trigger")
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.TriggerFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.ExtCpuVerion);
            }
            else if (deviceType == "si")
            {
                isUpgrade = await FirmwareService.IsUpdated(UniqueData.SelFDGDeviceInfo.SIFirmwareVersion, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.SwitchExtCpuVersion);
            }

            if (!isUpgrade)
            {
                ShowError(Language.StrResources.Upgrade_Already_New);
                return;
            }

            // WELTAREX is read from the bound FDGDeviceInfo, not from UniqueData, so it reflects the
            // last info update shown in the UI.
            bool isWeltaRex = FDGDeviceInfo.IsWELTAREX();
            // Routing by series: F3, F4, FP3 and FP4 open the FP window for si and the sw window
            // for other parts; FP and M1 always open the FP window; K2 maps each part to its own
            // window; any other series uses the common window. parmas is passed in its original
            // case, and the FP, LCD and Weltarex methods lowercase it themselves.
            if (UniqueData.SelFDGDeviceInfo.IsF3Serial() || UniqueData.SelFDGDeviceInfo.IsF4Serial() ||
                UniqueData.SelFDGDeviceInfo.IsFP3Serial() || UniqueData.SelFDGDeviceInfo.IsFP4Serial())
            {
                if (deviceType == "si")
                {
                    ShowFmFPUpgrade(parmas);
                    return;
                }
                ShowFMUpgrade(parmas, false, false);
            }
            else if (UniqueData.SelFDGDeviceInfo.IsFPSerial() || UniqueData.SelFDGDeviceInfo.IsM1())
            {
                ShowFmFPUpgrade(parmas);
            }
            else if (UniqueData.SelFDGDeviceInfo.IsK2Serial())
            {
                if (deviceType == "trigger")
                {
                    // The trigger part of a K2 pad goes to the common window under the k2trigger
                    // name.
                    parmas = "k2trigger";
                    ShowCommonFMUpgrade(parmas, false);
                }
                else if (deviceType == "gamepad")
                {
                    ShowFMUpgrade(parmas, false, isWeltaRex);
                }
                else if (deviceType == "lcd")
                {
                    ShowFmLCDUpgrade(parmas);
                }
                else if (deviceType == "dongle")
                {
                    // The dongle of a pad flagged by isWeltaRex uses the Weltarex window with the
                    // bs21_dongle firmware; other dongles use the sw window.
                    if (isWeltaRex)
                    {
                        ShowFmWeltarexUpgrade("bs21_dongle");
                    }
                    else
                    {
                        ShowFMUpgrade(parmas, false, isWeltaRex);
                    }
                }
                else if (deviceType == "bs21")
                {
                    ShowFmWeltarexUpgrade("bs21_data");
                }
            }
            else
            {
                ShowCommonFMUpgrade(parmas, false);
            }
        }

        /// <summary>
        /// Upgrade windows kept in static fields: the sw and common windows are resolved once and
        /// reused, while the FP, LCD and Weltarex windows are resolved anew for each call and set
        /// back to null after their dialog closes.
        /// </summary>
        public static FmUpgradeSwView fmSwUpgradeView;
        public static FmUpgradeComSwView fmComSwUpgradeView;
        public static FmUpgradeFPView fmFpUpgradeView;
        public static FmUpgradeLCDView fmLcdUpgradeView;
        public static FmUpgradeWeltarexView fmWeltarexUpgradeView;
        public FmUpgradeSwViewF3 fmSwUpgradeViewF3;
        private DelegateCommand _SoftwareCommand;
        /// <summary>
        /// Created on first read via ??=, so every later read returns the same command instance.
        /// </summary>
        public DelegateCommand SoftwareCommand => _SoftwareCommand ??= new DelegateCommand(ExecuteSoftwareCommand);
        /// <summary>
        /// App upgrade type from CheckAppUpgrade; OnGamePadInfoUpdate runs the forced firmware
        /// check only while this is None, so a pending app upgrade suppresses the firmware prompts.
        /// </summary>
        public UpgradeTypeEnum AppNeedUpgradeType;
        /// <summary>
        /// Checks for an app update on demand and opens the optional upgrade window only when one
        /// exists.
        /// </summary>
        private async void ExecuteSoftwareCommand()
        {
            IsSofeWareButtonChecked = false;
            IsGamepadInfoButtonChecked = false;
            bool isNeedUpgrade = await LannomexAppService.IsUpdated();
            if (!isNeedUpgrade)
            {
                ShowError(Language.StrResources.Upgrade_Already_New);
                return;
            }

            ShowAppUpgradeWindow(false);
        }

        /// <summary>
        /// isForce is handed to a new AppUpgradeViewModel, the view closes itself when that view
        /// model raises CloseRequest, and ShowDialog blocks until then. The method contains no
        /// await, so it runs synchronously despite the async modifier.
        /// </summary>
        private async void ShowAppUpgradeWindow(bool isForce)
        {

            IsShowMask = false;
            AppUpgradeView softwareUpgradeView = containerProvider.Resolve<AppUpgradeView>();
            AppUpgradeViewModel softwareUpgradeViewModel = new AppUpgradeViewModel(isForce);
            softwareUpgradeView.DataContext = softwareUpgradeViewModel;
            softwareUpgradeViewModel.CloseRequest += () => softwareUpgradeView.Close();
            softwareUpgradeView.ShowDialog();
            IsShowMask = false;
        }

        /// <summary>
        /// Asks the service for the app upgrade type at start-up; any exception is logged, sent to
        /// the server and treated as None, so a failed check shows no window. Force opens the
        /// forced window, PopWindow the optional one, and other values show nothing.
        /// </summary>
        private async void CheckAppUpgrade()
        {
            try
            {
                AppNeedUpgradeType =  await LannomexAppService.UpdateType();
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                AppNeedUpgradeType = UpgradeTypeEnum.None;
            }
            if (AppNeedUpgradeType == UpgradeTypeEnum.Force)
            {
                ShowAppUpgradeWindow(true);
            }
            else if (AppNeedUpgradeType == UpgradeTypeEnum.PopWindow)
            {
                ShowAppUpgradeWindow(false);
            }
        }

        public void Screen()
        {
        }

        /// <summary>
        /// Before stepping back, the journal's current entry is mapped to a tab: LocalIndexView 1,
        /// AutoTriggerView 2, GamePadTestView 3, ScreenIndexView 4, and the unconnected detail view
        /// sets CurrentUri to UnConnectView without a tab index. After the step, an empty back
        /// history sends the shell to UnConnectView, and exceptions from that navigation are
        /// swallowed.
        /// </summary>
        public void GoBack()
        {
            if (journal != null && journal.CanGoBack)
            {
                if (journal.CurrentEntry.Uri.ToString() == PrismManager.LocalIndexView)
                {
                    CurrentUri = PrismManager.LocalIndexView;
                    MainTabIndex = 1;
                }
                else if (journal.CurrentEntry.Uri.ToString() == PrismManager.AutoTriggerView)
                {
                    CurrentUri = PrismManager.AutoTriggerView;
                    MainTabIndex = 2;
                }
                else if (journal.CurrentEntry.Uri.ToString() == PrismManager.GamePadTestView)
                {
                    CurrentUri = PrismManager.GamePadTestView;
                    MainTabIndex = 3;
                }
                else if (journal.CurrentEntry.Uri.ToString() == PrismManager.ScreenIndexView)
                {
                    CurrentUri = PrismManager.ScreenIndexView;
                    MainTabIndex = 4;
                }
                else if (journal.CurrentEntry.Uri.ToString() == PrismManager.UnConDetailView)
                {
                    CurrentUri = PrismManager.UnConnectView;
                }

                journal.GoBack();
            }

            try
            {
                // journal?.CanGoBack == false holds only for a non-null journal with no back
                // entries, so a null journal skips this navigation.
                if (journal?.CanGoBack == false)
                {
                    NavigateTo(PrismManager.UnConnectView);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts the named program from the app's base directory and blocks the calling thread
        /// until it exits; start failures are logged, sent to the server and rethrown to the
        /// caller.
        /// </summary>
        public void StartProcess(String processName)
        {
            Process process = new Process();
            process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            process.StartInfo.FileName = processName;
            try
            {
                process.Start();
                process.WaitForExit();
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
                throw;
            }
        }

        /// <summary>
        /// Remaining forced firmware checks; it starts at 1 and OnGamePadInfoUpdate decrements it
        /// before checking, so the forced check runs at most once for this view model.
        /// </summary>
        private int CheckTime = 1;

        #region 固件更新逻辑（备份）
        /// <summary>
        /// Opens the shared sw upgrade window modally unless an update is already in progress or a
        /// device has been found. A fresh FmUpgradeSwViewModel is attached each time, and the
        /// finally block clears the mask, re-enables server log checking and resets both guard
        /// flags, so they are cleared even when showing the dialog throws.
        /// </summary>
        public void ShowFMUpgrade(String param, bool isForce = false, bool isWeltaRex = false)
        {
            if (UniqueData.IsFirmwareUpdating || FmUpgradeSwViewModel.IsFoundDevice)
            {
                return;
            }

            // The mask dims the shell while the modal upgrade window is open.
            IsShowMask = true;
            // The window is resolved once and kept in the static field; later calls reuse it with
            // a new DataContext.
            if (fmSwUpgradeView == null)
            {
                fmSwUpgradeView = containerProvider.Resolve<FmUpgradeSwView>();
                fmSwUpgradeView.Owner = Application.Current.MainWindow;
                fmSwUpgradeView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            try
            {
                FmUpgradeSwViewModel swUpgradeViewModel = new FmUpgradeSwViewModel(param, isForce, isWeltaRex);
                fmSwUpgradeView.DataContext = swUpgradeViewModel;
                // IsWELTAREX is set again after construction, with the same value already passed
                // to the constructor.
                swUpgradeViewModel.IsWELTAREX = isWeltaRex;
                swUpgradeViewModel.CloseRequest += () => { fmSwUpgradeView?.Close(); };
                fmSwUpgradeView.Topmost = false;
                fmSwUpgradeView?.ShowDialog();
                IsShowMask = false;
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
                FLog.d("ShowFMUpgrade Windows Exception: " + exception.Message + " StackTrace :" +
                       exception.StackTrace);
            }
            finally
            {
                IsShowMask = false;
                ServerLogService.SetCheckStatus(true);
                UniqueData.IsFirmwareUpdating = false;
                FmUpgradeSwViewModel.IsFoundDevice = false;
            }
        }

        /// <summary>
        /// Fetches firmware info for one part while a checking overlay is shown, then opens a new
        /// FP upgrade window with that info and a CPU code: dongle 0x02, gamepad 0x01, lcd 0x03, si
        /// 0x04. Any other part opens the window with a null model and the default code 0x02.
        /// </summary>
        public async void ShowFmFPUpgrade(String param)
        {
            FirmwareApiModel fmModel = null;
            byte cpuType = 0x02;
            UpdateLoading(true, Language.StrResources.Upgrade_checking);
            string deviceType = param.ToLower();
            if (deviceType == "dongle")
            {
                //按Dongle固件名称获取Dongle的固件信息
                fmModel = await FirmwareService.GetFirmwareInfo(
                    UniqueData.SelFDGDeviceInfo.DONGLEFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo?.FirmwareVersion);
                cpuType = 0x02;
            }
            else if (deviceType == "gamepad")
            {
                //按游戏手柄固件名称获取游戏手柄的固件信息
                fmModel = await FirmwareService.GetFirmwareInfo(
                    UniqueData.SelFDGDeviceInfo.FirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo?.FirmwareVersion);
                cpuType = 0x01;
            }
            else if (deviceType == "lcd")
            {
                fmModel = await FirmwareService.GetFirmwareInfo(
                    UniqueData.SelFDGDeviceInfo.LcdFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.LcdVersion);
                cpuType = 0x03;
            }
            else if (deviceType == "si")
            {
                fmModel = await FirmwareService.GetFirmwareInfo(
                    UniqueData.SelFDGDeviceInfo.SIFirmwareVersion, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.SwitchExtCpuVersion);
                cpuType = 0x04;
            }


            UpdateLoading(false, "");
            try
            {
                fmFpUpgradeView = containerProvider.Resolve<FmUpgradeFPView>();
                IsShowMask = true;
                FmUpgradeFPViewModel fmFpUpgradeViewModel = new FmUpgradeFPViewModel(fmModel, cpuType);
                fmFpUpgradeView.DataContext = fmFpUpgradeViewModel;
                fmFpUpgradeViewModel.CloseRequest += () => { fmFpUpgradeView?.Close(); };
                fmFpUpgradeView.Topmost = false;
                fmFpUpgradeView?.ShowDialog();
                // OnDialogClosed runs after ShowDialog returns, then the static field is cleared
                // so the next call resolves a new window.
                fmFpUpgradeViewModel.OnDialogClosed();
                fmFpUpgradeView = null;
                IsShowMask = false;
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
                IsShowMask = false;
            }
        }

        public async void ShowFmLCDUpgrade(String param)
        {
            FirmwareApiModel fmModel = null;
            byte cpuType = 0x02;
            UpdateLoading(true, Language.StrResources.Upgrade_checking);
            string deviceType = param.ToLower();
            if (deviceType == "lcd")
            {
                fmModel = await FirmwareService.GetFirmwareInfo(
                    UniqueData.SelFDGDeviceInfo.LcdFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.LcdVersion);

                if (GamePadVersionUtils.CompareVersion(UniqueData.SelFDGDeviceInfo.ExtChipInfo?.LcdVersion, "0.1.5.0") >= 0)
                {
                    cpuType = 0x04;
                }
                else
                {
                    cpuType = 0x03;
                }
            }

            UpdateLoading(false, "");
            try
            {
                fmLcdUpgradeView = containerProvider.Resolve<FmUpgradeLCDView>();
                IsShowMask = true;
                FmUpgradLCDViewModel fmLCDUpgradeViewModel = new FmUpgradLCDViewModel(fmModel, cpuType);
                fmLcdUpgradeView.DataContext = fmLCDUpgradeViewModel;
                fmLCDUpgradeViewModel.CloseRequest += () => { fmLcdUpgradeView?.Close(); };
                fmLcdUpgradeView.Topmost = false;
                // Owned by and centered on the main window, which the FP window does not set.
                fmLcdUpgradeView.Owner = Application.Current.MainWindow;
                fmLcdUpgradeView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                fmLcdUpgradeView?.ShowDialog();
                fmLCDUpgradeViewModel.OnDialogClosed();
                fmLcdUpgradeView = null;
                IsShowMask = false;
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
                IsShowMask = false;
            }
        }

        public async void ShowFmWeltarexUpgrade(String param)
        {
            FirmwareApiModel fmModel = null;
            byte cpuType = 0x02;
            UpdateLoading(true, Language.StrResources.Upgrade_checking);
            string deviceType = param.ToLower();
            if (deviceType == "lcd")
            {
                fmModel = await FirmwareService.GetFirmwareInfo(
                    UniqueData.SelFDGDeviceInfo.LcdFirmwareName, "ch573",
                    UniqueData.SelFDGDeviceInfo.ExtChipInfo?.LcdVersion);
                cpuType = 0x03;
            }
            else if (deviceType == "bs21_dongle")
            {
                fmModel = await FirmwareService.GetFirmwareInfo("K2DONGLE_WELTAREX", "ch571", "0.0.0.0");
                cpuType = 0x02;
            }
            else if (deviceType == "bs21_data")
            {
                if (UniqueData.SelFDGDeviceInfo == null)
                {
                    fmModel = await FirmwareService.GetFirmwareInfo("K2_BS21_WELTAREX", "ch571", "0.0.0.0");
                }
                else
                {
                    fmModel = await FirmwareService.GetFirmwareInfo("K2_BS21_WELTAREX", "ch571",
                        UniqueData.SelFDGDeviceInfo.ExtChipInfo?.Bs21Version);
                }

                cpuType = 0x04;
            }

            UpdateLoading(false, "");
            try
            {
                fmWeltarexUpgradeView = containerProvider.Resolve<FmUpgradeWeltarexView>();
                IsShowMask = true;
                FmUpgradeWeltarexViewModel fmWeltarexUpgradeViewModel = new FmUpgradeWeltarexViewModel(fmModel, cpuType);
                fmWeltarexUpgradeView.DataContext = fmWeltarexUpgradeViewModel;
                fmWeltarexUpgradeViewModel.CloseRequest += () => { fmWeltarexUpgradeView?.Close(); };
                fmWeltarexUpgradeView.Topmost = false;
                fmWeltarexUpgradeView.Owner = Application.Current.MainWindow;
                fmWeltarexUpgradeView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                fmWeltarexUpgradeView?.ShowDialog();
                fmWeltarexUpgradeViewModel.OnDialogClosed();
                fmWeltarexUpgradeView = null;
                IsShowMask = false;
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
                IsShowMask = false;
            }
        }

        /// <summary>
        /// Returns false without showing anything while an update is in progress or a device has
        /// been found, and true whenever the window path is taken, even if showing it threw. Unlike
        /// ShowFMUpgrade, its finally block does not reset IsFirmwareUpdating or IsFoundDevice.
        /// </summary>
        public bool ShowCommonFMUpgrade(String param, bool isForce = false)
        {
            if (UniqueData.IsFirmwareUpdating || FmUpgradeSwViewModel.IsFoundDevice)
            {
                return false;
            }
            IsShowMask = true;
            if (fmComSwUpgradeView == null)
            {
                fmComSwUpgradeView = containerProvider.Resolve<FmUpgradeComSwView>();
                fmComSwUpgradeView.Owner = Application.Current.MainWindow;
                fmComSwUpgradeView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            try
            {
                FmUpgradeComSwViewModel swUpgradeViewModel = new FmUpgradeComSwViewModel(param, isForce);
                fmComSwUpgradeView.DataContext = swUpgradeViewModel;
                swUpgradeViewModel.CloseRequest += () => { fmComSwUpgradeView?.Close(); };
                fmComSwUpgradeView.Topmost = false;
                fmComSwUpgradeView?.ShowDialog();
                IsShowMask = false;
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
                FLog.d("ShowFMUpgrade Windows Exception: " + exception.Message + " StackTrace :" +
                       exception.StackTrace);
            }
            finally
            {
                IsShowMask = false;
                ServerLogService.SetCheckStatus(true);
            }
            return true;
        }

        /// <summary>
        /// Routes a prompted or forced firmware upgrade by pad series: F3, F4, FP3, FP4 and non-FP
        /// K2 pads go to ShowF3ForceFMUpgrade; K1 pads show the common window and then the pending
        /// gamepad step; other series do nothing. A null selected pad returns at once.
        /// </summary>
        public async void ShowForceFMUpgrade(FirmwareApiModel fmModel, bool isForce = false)
        {
            if (UniqueData.SelFDGDeviceInfo == null) return;

            if (UniqueData.SelFDGDeviceInfo.IsF3Serial() || UniqueData.SelFDGDeviceInfo.IsF4Serial() ||
                UniqueData.SelFDGDeviceInfo.IsFP3Serial() || UniqueData.SelFDGDeviceInfo.IsFP4Serial())
            {
                ShowF3ForceFMUpgrade(fmModel, isForce);
            }
            else if (UniqueData.SelFDGDeviceInfo.IsK1Serial())
            {
                //Dongle 和游戏手柄需要依次升级
                //一定要开异步线程才能使用ShowCommonFMUpgrade
                String param = fmModel.DeviceType.ToString().ToLower();
                // Queued with BeginInvoke, so this method returns before the window opens; the
                // queued lambda shows the first window modally and then handles
                // GamepadFmUpgradeModel.
                Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    bool res = ShowCommonFMUpgrade(param, isForce);

                    if (GamepadFmUpgradeModel != null)
                    {
                        // Polls for reconnection up to 5 times, 2000 ms apart, so it waits at most
                        // about 10 seconds after the first window closes. The return inside only
                        // leaves this lambda; the gamepad step below still runs whether or not the
                        // pad came back.
                        int waitTime = 5;
                        await Task.Run(() =>
                        {
                            LoaddingAndMsg(true, Language.StrResources.Upgrade_checking);
                            while (!UniqueData.IsConnected && waitTime > 0)
                            {
                                Thread.Sleep(2000);
                                waitTime--;
                            }

                            if (!UniqueData.IsConnected)
                            {
                                return;
                            }

                            LoaddingAndMsg(false, "");
                        }).ConfigureAwait(false);
                        String deviceType = GamepadFmUpgradeModel.DeviceType.ToString().ToLower();
                        try
                        {
                            if (GamepadFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.PopWinodw)
                            {
                                FLog.d("ShowFMUpgrade(gamepad) pop Window");
                                Application.Current.Dispatcher.BeginInvoke(new Action(() => { ShowCommonFMUpgrade(deviceType); }));
                            }
                            else if (GamepadFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.ForceUpgrade)
                            {
                                FLog.d("ShowFMUpgrade(gamepad) force upgrade");
                                Application.Current.Dispatcher.BeginInvoke(new Action(() => { ShowCommonFMUpgrade(deviceType, true); }));
                            }
                        }
                        catch (Exception e)
                        {
                            FLog.LogException(e);
                            ALiErrLogUtils.SendLogToServer(e);
                        }

                        // Cleared so the other paths that read this field do not offer the same
                        // gamepad upgrade again.
                        GamepadFmUpgradeModel = null;
                    }
                }));
            }
            else if (!UniqueData.SelFDGDeviceInfo.IsFPSerial() && UniqueData.SelFDGDeviceInfo.IsK2Serial())
            {
                ShowF3ForceFMUpgrade(fmModel, isForce);
            }
        }

        /// <summary>
        /// Shows the common window for the given model on the UI dispatcher; when a gamepad or
        /// dongle model is still pending, it then shows the F3 upgrade window and, for a wireless
        /// pad, offers the pending gamepad upgrade after a 4000 ms wait. The guard flags make it
        /// return early while an update runs, and both the else branch and the finally block drop
        /// the mask and re-enable server log checking.
        /// </summary>
        public void ShowF3ForceFMUpgrade(FirmwareApiModel fmModel, bool isForce = false)
        {
            if (UniqueData.IsFirmwareUpdating || FmUpgradeSwViewModel.IsFoundDevice)
            {
                return;
            }

            IsShowMask = true;
            //主站线程弹出提示窗口
            Application.Current.Dispatcher.Invoke(async () =>
            {
                bool res = ShowCommonFMUpgrade(fmModel.DeviceType.ToString().ToLower(), isForce);
                if (GamepadFmUpgradeModel != null || DongleFmUpgradeModel != null)
                {
                    try
                    {
                        fmSwUpgradeViewF3 = containerProvider.Resolve<FmUpgradeSwViewF3>();
                        // The F3 window gets the same firmware model and the pad's connect mode in
                        // lower case.
                        var fmModelMain = new FmUpgradeSwViewF3Model(fmModel,
                            UniqueData.SelFDGDeviceInfo.ConnectMode.ToLower(), isForce);
                        fmSwUpgradeViewF3.DataContext = fmModelMain;
                        fmModelMain.CloseRequest += () => { fmSwUpgradeViewF3?.Close(); };
                        fmSwUpgradeViewF3.Topmost = false;
                        fmSwUpgradeViewF3.Owner = Application.Current.MainWindow;
                        fmSwUpgradeViewF3.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        var res1 = fmSwUpgradeViewF3?.ShowDialog();
                        DongleFmUpgradeModel = null;
                        fmModel = null;
                        // Continues when ShowDialog returned true or null; null also covers a
                        // window that was not resolved, because of the ?. call, so only an
                        // explicit false result skips the gamepad step.
                        if (res1.GetValueOrDefault() || (res1.HasValue == false) )
                        {
                            if (UniqueData.SelFDGDeviceInfo == null)
                            {
                            }
                            else if (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
                            {
                                // Wireless pads get a 4000 ms checking overlay before the pending
                                // gamepad upgrade is offered through ShowForceFMUpgrade, after
                                // which the field is cleared.
                                this.LoaddingAndMsg(true, Language.StrResources.Upgrade_checking);
                                await Task.Delay(4000);
                                this.LoaddingAndMsg(false, "");
                                if (GamepadFmUpgradeModel != null)
                                {
                                    if (GamepadFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.PopWinodw)
                                    {
                                        FLog.d("ShowFMUpgrade(dongle) pop Window");
                                        ShowForceFMUpgrade(GamepadFmUpgradeModel);
                                    }
                                    else if (GamepadFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.ForceUpgrade)
                                    {
                                        FLog.d("ShowFMUpgrade(dongle) force upgrade");
                                        ShowForceFMUpgrade(GamepadFmUpgradeModel, true);
                                    }

                                    GamepadFmUpgradeModel = null;
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        FLog.LogException(exception);
                        ALiErrLogUtils.SendLogToServer(exception);
                        FLog.d("ShowFMUpgrade Windows Exception: " + exception.Message + " StackTrace :" +
                               exception.StackTrace);
                    }
                    finally
                    {
                        IsShowMask = false;
                        ServerLogService.SetCheckStatus(true);
                        if (UniqueData.SelFDGDeviceInfo != null)
                        {
                            // After the flow, a pad left in DInput is switched back to XInput, and
                            // if no gamepad step is still pending a mode-loading overlay is shown
                            // for 4000 ms.
                            if (UniqueData.IsDInput())
                            {
                                FLog.d("【Force Upgrade End】：Change XInput Mode Start");
                                GamePadModeService.SwitchMode("XInput");
                                FLog.d("【Force Upgrade End】：Change XInput Mode Over");
                            }

                            if (GamepadFmUpgradeModel == null)
                            {
                                this.LoaddingAndMsg(true, Language.StrResources.Upgrade_modeloading);
                                await Task.Delay(4000);
                                this.LoaddingAndMsg(false, "");
                            }
                        }
                        else
                        {
                            // Without a selected pad, the XInput switch is tried once on a
                            // continuation thread after 4000 ms.
                            Task.Delay(4000).ContinueWith(t =>
                            {
                                if (UniqueData.IsDInput())
                                {
                                    FLog.d("【Force Upgrade End】：Change XInput Mode Start");
                                    GamePadModeService.SwitchMode("XInput");
                                    FLog.d("【Force Upgrade End】：Change XInput Mode Over");
                                }
                            });
                        }
                    }
                }
                else
                {
                    IsShowMask = false;
                    ServerLogService.SetCheckStatus(true);
                }
            });
        }

        #endregion
        private ObservableCollection<TorsaRa.Common.Model.Game.GameConfig> GameConfigList;
        public static bool IsShowChangCFGIDMessage;

        #region 底层事件订阅发布
        /// <summary>
        /// Result of the forced dongle check in OnGamePadInfoUpdate; ShowF3ForceFMUpgrade reads it
        /// to decide whether the F3 window follows and sets it to null once that window has closed.
        /// </summary>
        private FirmwareApiModel DongleFmUpgradeModel;
        /// <summary>
        /// Result of the forced gamepad check; it stays set while the dongle flow runs so the
        /// gamepad upgrade can follow it, and is set to null once it has been offered.
        /// </summary>
        private FirmwareApiModel GamepadFmUpgradeModel;
        /// <summary>
        /// Result of the forced SI check; only a PopWinodw or ForceUpgrade type leads to the SI
        /// dialog.
        /// </summary>
        private FirmwareApiModel SIFmUpgradeModel;
        private String _ConnectType;
        private String _ConnectMode;
        public String ConnectType
        {
            get => _ConnectType;
            set { if (string.Equals(_ConnectType, value,StringComparison.Ordinal)) return; _ConnectType = value; RaisePropertyChanged(); }
        }
        public String ConnectMode
        {
            get => _ConnectMode;
            set { if (string.Equals(_ConnectMode, value,StringComparison.Ordinal)) return; _ConnectMode = value; RaisePropertyChanged(); }
        }
        #region 检测固件升级
        /// <summary>
        /// Handles each device info update: refreshes screenshots and the local config view,
        /// updates bound pad properties on the UI thread and, once per view model while no app
        /// upgrade is pending, runs forced firmware checks for gamepad, dongle and SI and starts
        /// the matching prompts.
        /// </summary>
        public async void OnGamePadInfoUpdate(Dictionary<Int32, FDGDeviceInfo> gamepadModel)
        {
            if (UniqueData.SelFDGDeviceInfo == null) return;
            //检查是否有截图
            if (UniqueData.SelFDGDeviceInfo.IsSupportLcdFunc())
            {
                // For pads with LCD functions, the screenshot list is fetched on the thread pool
                // without waiting for it.
                Task.Run(() =>
                {
                    ScreenPicService screenPicService = new ScreenPicService();
                    screenPicService.GetList();
                });
            }

            //检查配置
            if (LocalIndexViewModel.GetInstance() != null)
            {
                LocalIndexViewModel.GetInstance()?.OnGamePadInfoUpdate(gamepadModel);
            }

            // ConnectMode copies the pad's mode string as reported.
            ConnectMode = UniqueData.SelFDGDeviceInfo.ConnectMode;
            // ConnectType holds one of two fixed display strings, chosen by whether the pad is
            // connected wirelessly.
            ConnectType = UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS ? "无线" : "有线";
            IsSupportSwitchFmUpgrade = UniqueData.SelFDGDeviceInfo.IsSupportSwitchFmUpgrade();
            // After 1000 ms on a continuation thread, ReplaceINIRegionValue is called for the
            // GamePadCFGIDToLocalCFGID region with the pad's MAC, provided a pad is still
            // selected.
            Task.Delay(1000).ContinueWith((t) =>
            {
                if (UniqueData.SelFDGDeviceInfo != null)
                {
                    LocalGameConfig.getInstance().ReplaceINIRegionValue("GamePadCFGIDToLocalCFGID",
                        UniqueData.SelFDGDeviceInfo.DeviceMac);
                }
            });

            try
            {
                // Bound properties are set through Dispatcher.Invoke, which blocks this handler
                // until they are applied; the icon path is built from ResName, so ResName f3 gives
                // /Assets/Resources/product/f3/main.png.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (UniqueData.SelFDGDeviceInfo != null)
                    {
                        this.IconMainPic = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo?.ResName + "/main.png";
                        IsWiressMode = UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS;
                        IsShowTriggerVer = UniqueData.SelFDGDeviceInfo.IsSupportTrigger();
                        IsShowScreenBox = UniqueData.SelFDGDeviceInfo.IsSupportTrigger();
                        IsExtChipInfo = UniqueData.SelFDGDeviceInfo.ExtChipInfo != null;
                        IsShowLcdVersion = UniqueData.SelFDGDeviceInfo.IsSupportLcdFunc();
                        IsShowWeltarexVersion = UniqueData.SelFDGDeviceInfo.IsSupportWeltarexFunc();
                        // The info box is shown on every update and hidden again by
                        // OnGamePadUnConnect.
                        IsShowGamePadInfoBox = true;
                        FDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
                    }
                });
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
            }

            if (UniqueData.SelFDGDeviceInfo != null)
            {
                //当前存在游戏手柄连接的时候才进行检测
                if (AppNeedUpgradeType == UpgradeTypeEnum.None && CheckTime > 0)
                {
                    CheckTime--;
                    if (UniqueData.SelFDGDeviceInfo == null)
                    {
                        return;
                    }
                    // Waits for LocalIndexViewModel.InitDataStatus in 50 ms steps, at most 600
                    // times, so about 30 seconds, then continues even if the data never arrived.
                    int timeOutCount = 600;

                    //F3P, F@P3,等待配置数据
                    while (timeOutCount > 0 && !LocalIndexViewModel.InitDataStatus)
                    {
                        timeOutCount--;
                        await Task.Delay(50);
                    }

                    // A pad that disconnected during the wait ends the check here.
                    if (!UniqueData.IsConnected)
                    {
                        return;
                    }
                    FLog.d("【Force Upgrade Check】GamepadFmUpgradeModel start");
                    // ConfigureAwait(false) lets the rest of this handler run on a thread-pool
                    // thread; the prompts it starts reach the UI through Dispatcher.Invoke or
                    // BeginInvoke inside ShowForceFMUpgrade and ShowSIDialog.
                    GamepadFmUpgradeModel = await FirmwareService
                        .CheckForceUpdated(UniqueData.SelFDGDeviceInfo?.FirmwareName, "ch573",
                            UniqueData.SelFDGDeviceInfo?.FirmwareVersion).ConfigureAwait(false);
                    // No gamepad result, or a pad that went away, ends the check; otherwise
                    // display name, device type and picture are copied onto the model for the
                    // upgrade window.
                    if (GamepadFmUpgradeModel == null || UniqueData.SelFDGDeviceInfo == null) return;
                    GamepadFmUpgradeModel.ShowName = UniqueData.SelFDGDeviceInfo?.ShowGameHadleName;
                    GamepadFmUpgradeModel.DeviceType = UpgradeDeviceTypeEnum.GamePad;
                    GamepadFmUpgradeModel.ShowPicRes = UniqueData.SelFDGDeviceInfo.ResName;
                    FLog.d("GamepadFmUpgradeModel:" + JsonConvert.SerializeObject(GamepadFmUpgradeModel));
                    FLog.d("【GamepadFmUpgradeModel】 Upgrade Type:" +
                           GamepadFmUpgradeModel.ForceUpgradeType.ToString());
                    // Wireless pads also check the dongle; a null dongle result returns here, so
                    // for wireless pads the SI check and every prompt below are skipped.
                    if (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
                    {
                        FLog.d("【Force Upgrade Check】DongleFmUpgradeMode start");
                        DongleFmUpgradeModel = await FirmwareService
                            .CheckForceUpdated(UniqueData.SelFDGDeviceInfo?.DONGLEFirmwareName, "ch571",
                                UniqueData.SelFDGDeviceInfo?.DongleVersion).ConfigureAwait(false);
                        if (DongleFmUpgradeModel == null) return;
                       DongleFmUpgradeModel.ShowName = Language.StrResources.Upgrade_Dongle;
                        DongleFmUpgradeModel.DeviceType = UpgradeDeviceTypeEnum.Dongle;
                        DongleFmUpgradeModel.ShowPicRes = UniqueData.SelFDGDeviceInfo.ResName;
                        FLog.d("DongleFmUpgradeModel:" + JsonConvert.SerializeObject(DongleFmUpgradeModel));
                        FLog.d("【DongleFmUpgradeModel】 Upgrade Type:" +
                               DongleFmUpgradeModel.ForceUpgradeType.ToString());
                    }

                    FLog.d("【Force Upgrade Check】SIFmUpgradeModel 1");
                    // The SI check runs only when the pad reports external chip info with a switch
                    // CPU version other than 0.0.0.
                    if (UniqueData.SelFDGDeviceInfo.ExtChipInfo != null &&
                            UniqueData.SelFDGDeviceInfo.ExtChipInfo.SwitchExtCpuVersion != "0.0.0") 
                    {
                        SIFmUpgradeModel = await FirmwareService
                           .CheckForceUpdated(UniqueData.SelFDGDeviceInfo?.SIFirmwareVersion, "kaizhi",
                               UniqueData.SelFDGDeviceInfo.ExtChipInfo?.SwitchExtCpuVersion).ConfigureAwait(false);
                        FLog.d("【Force Upgrade Check】SIFmUpgradeModel:" +
                               JsonConvert.SerializeObject(SIFmUpgradeModel));
                    }

                    // For wireless pads a dongle prompt or force comes first and the gamepad model
                    // stays pending for the F3 flow to offer afterwards; with no dongle action, a
                    // non-None gamepad type is offered directly. Wired pads go straight to the
                    // gamepad prompt.
                    if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS && DongleFmUpgradeModel != null)
                    {
                        if (DongleFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.PopWinodw)
                        {
                            FLog.d("ShowFMUpgrade(DongleFmUpgradeModel)");
                            ShowForceFMUpgrade(DongleFmUpgradeModel);
                        }
                        else if (DongleFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.ForceUpgrade)
                        {
                            FLog.d("ShowFMUpgrade(DongleFmUpgradeModel)");
                            ShowForceFMUpgrade(DongleFmUpgradeModel, true);
                        }
                        else if (GamepadFmUpgradeModel.ForceUpgradeType != ForceUpgradeTypeEnum.None)
                        {
                            ForceUpgradeGamepad();
                        }
                    }
                    if (UniqueData.SelFDGDeviceInfo != null && UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRED &&
                        GamepadFmUpgradeModel != null)
                    {
                        ForceUpgradeGamepad();
                    }

                    // Both PopWinodw and ForceUpgrade show the same SI dialog.
                    if (SIFmUpgradeModel != null)
                    {
                        if (SIFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.PopWinodw)
                        {
                            ShowSIDialog(Language.StrResources.Upgrade_SItitle, Language.StrResources.Upgrade_SIzw, Language.StrResources.Upgrade_SIbutton);
                        }
                        else if (SIFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.ForceUpgrade)
                        {
                            ShowSIDialog(Language.StrResources.Upgrade_SItitle, Language.StrResources.Upgrade_SIzw, Language.StrResources.Upgrade_SIbutton);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Offers the pending gamepad upgrade as a prompt or as a forced upgrade and then clears
        /// the field; a None type clears it without showing anything.
        /// </summary>
        private void ForceUpgradeGamepad()
        {
            if (GamepadFmUpgradeModel == null)
            {
                return;
            }

            if (GamepadFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.PopWinodw)
            {
                FLog.d("ShowFMUpgrade(GamepadFmUpgradeModel)");
                ShowForceFMUpgrade(GamepadFmUpgradeModel);
            }
            else if (GamepadFmUpgradeModel.ForceUpgradeType == ForceUpgradeTypeEnum.ForceUpgrade)
            {
                FLog.d("ShowFMUpgrade(GamepadFmUpgradeModel)");
                ShowForceFMUpgrade(GamepadFmUpgradeModel, true);
            }

            GamepadFmUpgradeModel = null;
        }

        private String iconMainPic;
        public String IconMainPic
        {
            get => iconMainPic;
            set { if (string.Equals(iconMainPic, value,StringComparison.Ordinal)) return; iconMainPic = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Debounce flag for OnGamePadConnect: it is set on entry and cleared 2000 ms later, so
        /// connect events arriving in between are ignored.
        /// </summary>
        public static bool IsShow = false;
        public static bool IsNotifying = false;
        //左下角提示
        public async void OnGamePadConnect()
        {
            if (IsShow)
                return;
            IsShow = true;

            // Navigation runs on the UI dispatcher and completes before the connected notification
            // is shown with the name from GetGameName.
            Application.Current.Dispatcher.Invoke(() =>
            {
                //切换到外设主页
                NavigateTo(PrismManager.LocalIndexView);
            });
            NotificationHelper.Show(GetGameName(), Language.StrResources.Connect_Connected);

            // The debounce reset runs on a continuation thread after 2000 ms.
            Task.Delay(2000)
                .ContinueWith((t) => { IsShow = false; });
            FDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
        }

        /// <summary>
        /// On a socket error the shell returns to UnConnectView and shows a disconnected notice
        /// naming the current pad, if any.
        /// </summary>
        public void OnSocketError()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                NavigateTo(PrismManager.UnConnectView);
            });
            NotificationHelper.Show(Language.StrResources.Common1 +" "+ UniqueData.SelFDGDeviceInfo?.ShowGameHadleName, Language.StrResources.Connect_Disconnected);
        }

        /// <summary>
        /// "close" hides the loading overlay; any other value is shown as a percentage, so "45"
        /// becomes "45%", with ServiceStatus.IsOpenLoading kept in step with the overlay.
        /// </summary>
        public void OnApplyPicResult(String result)
        {
            FLog.d("OnApplyPicResult result:" + result);
            UpdateModel upModel = new UpdateModel();
            if (result == "close")
            {
                upModel.IsOpen = false;
                ServiceStatus.IsOpenLoading = false;
                upModel.Msg = "";
            }
            else
            {
                upModel.IsOpen = true;
                ServiceStatus.IsOpenLoading = true;
                upModel.Msg = result + "%";
            }

            FLog.d("Main OnApplyPicResult UpdateLoading IsOpen:" + upModel.IsOpen.ToString());
            // The overlay state is published through DialogExtensions on the injected aggregator.
            DialogExtensions.UpdateLoading(eventAggregator, upModel);
        }

        /// <summary>
        /// Publishes a loading overlay state with an optional message through DialogExtensions on
        /// the injected event aggregator.
        /// </summary>
        public void UpdateLoading(bool isOpen, String msg = "")
        {
            UpdateModel up = new UpdateModel();
            up.IsOpen = isOpen;
            up.Msg = msg;
            DialogExtensions.UpdateLoading(eventAggregator, up);
        }
        /// <summary>
        /// Same pattern as UpdateLoading, but for the consistency overlay.
        /// </summary>
        public void ConsistencyUpdateLoading(bool isOpen, String msg = "")
        {
            DialogExtensions.UpdateLoadingConsistency(eventAggregator, new UpdateConsistencyModel { IsOpen = isOpen, Msg = msg });
        }

        /// <summary>
        /// Treats "true" in any letter case as success and anything else as failure, setting the
        /// flash and apply flags to match; a failure also shows the save status on BaseGamePadModel
        /// for 2000 ms. When the apply came from a config switch on a K1 pad, a notice dialog
        /// follows in both cases.
        /// </summary>
        public async void OnApplyResult(String result)
        {
            String showmsg = Language.StrResources.Connect_SavedSuccessfully;
            if (result.ToLower() == "true")
            {
                showmsg = Language.StrResources.Connect_SavedSuccessfully;
                ShowSuccess(showmsg);
                FlashConfigStatus.IsFlashSaveSuccess = true;
                ServiceStatus.IsApplyConfigSuccess = true;
            }
            else
            {
                showmsg = Language.StrResources.Connect_SaveFailed;
                ShowError(showmsg);
                ServiceStatus.IsApplyConfigSuccess = false;
                FlashConfigStatus.IsFlashSaveSuccess = false;
                BaseGamePadModel.GetInstance()?.ShowSaveStatus(Language.StrResources.Connect_SaveFailed, 2000, false);
            }

            if (ServiceStatus.IsSwitchApplyConfig)
            {
                if (UniqueData.SelFDGDeviceInfo.IsK1Serial())
                {
                    WindowDialogHelper.ShowDialog(Language.StrResources.apply_successed_notice,
                        Language.StrResources.config_apply_success_content_tip +
                        Language.StrResources.config_apply_success_content_wired_k1,
                        Language.StrResources.Confirm);
                }
            }
        }

        /// <summary>
        /// Shows a Windows success or error notification under a fixed caption.
        /// </summary>
        public void ShowMsg(Boolean IsSuccess, String message)
        {
            if (IsSuccess)
                NotificationHelper.ShowWinSuccess(message, "操作提示");
            else
                NotificationHelper.ShowWinError(message, "操作提示");
        }

        /// <summary>
        /// Builds the pad name used in notifications: f3, f3p and f3pip use localized names, others
        /// the pad's own name, each after the Common1 prefix. With no selected pad ResName is null,
        /// the default branch throws on SelFDGDeviceInfo, and the exception is logged and the Home
        /// fallback returned.
        /// </summary>
        public String GetGameName()
        {
            String GameName = Language.StrResources.Home_LannomexSpace;
            try
            {
                switch (UniqueData.SelFDGDeviceInfo?.ResName)
                {
                    case "f3":
                        GameName = Language.StrResources.Common1+Language.StrResources.GamePad_f3;
                        break;
                    case "f3p":
                        GameName = Language.StrResources.Common1+Language.StrResources.GamePad_f3p;
                        break;
                    case "f3pip":
                        GameName = Language.StrResources.Common1+Language.StrResources.GamePad_f3pip;
                        break;
                    default:
                        GameName = Language.StrResources.Common1 + UniqueData.SelFDGDeviceInfo.ShowGameHadleName;
                        break;
                }
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
                ALiErrLogUtils.SendLogToServer(exception);
            }

            return GameName;
        }

        /// <summary>
        /// Does nothing without a selected pad; otherwise shows the message with subTitle as the
        /// notification's second argument.
        /// </summary>
        public void ShowGlobalMsg(String subTitle, String message)
        {
            if (UniqueData.SelFDGDeviceInfo == null)
            {
                return;
            }

            String gameName = GetGameName();
            NotificationHelper.Show(message, subTitle);
        }

        /// <summary>
        /// Opens or closes the loading overlay without a message.
        /// </summary>
        public void Loadding(Boolean isloading)
        {
            DialogExtensions.UpdateLoading(eventAggregator, new UpdateModel() { IsOpen = isloading });
        }

        public void LoaddingAndMsg(Boolean isloading, String msg)
        {
            DialogExtensions.UpdateLoading(eventAggregator,
                new UpdateModel() { IsOpen = isloading, Msg = msg });
        }

        /// <summary>
        /// Toggles the main window for OpenAppEvent: a Normal window is minimized, any other state
        /// is restored and briefly made Topmost so Show brings it to the front, then Topmost is
        /// cleared. BeginInvoke queues this, so the publisher is not blocked.
        /// </summary>
        public void OnOpenAppEvent()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Application.Current.MainWindow == null)
                {
                    return;
                }

                if (Application.Current.MainWindow.WindowState == WindowState.Normal)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                }
                else
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.Topmost = true;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Topmost = false;
                }
            }));
        }

        /// <summary>
        /// Stops the native data and mapping listeners, shows a notice, and clears every tab and
        /// toast flag. Nothing else happens when the shell is already on an unconnected view;
        /// otherwise an open BS device keeps the user on BS1Config, and without one the main region
        /// is emptied before going to UnConnectView.
        /// </summary>
        public void OnGamePadUnConnect()
        {
            GamepadNativeDataService.StopListen();
            GamepadNativeDataService.StopMappingListen();
            NotificationHelper.Show(FDGDeviceInfo?.ShowGameHadleName, Language.StrResources.Connect_Disconnected);
            
            IsMainTabIndexSwitch = false;
            IsMainTabIndex0 = false;
            IsMainTabIndex1 = false;
            IsMainTabIndex2 = false;
            IsMainTabIndex3 = false;
            IsMainTabIndex4 = false;
            IsShowGamePadInfoBox = false;
            IsShowFailedInfo = false;
            IsShowSuccessInfo = false;
            if (CurrentUri == PrismManager.UnConnectView
                || CurrentUri == PrismManager.UnConDetailView)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                LocalIndexViewModel.CloseConfigIndex();
                LocalIndexViewModel.InitDataStatus = false;
                if (BS1ConfigViewModel.IsDeviceOpen)
                {
                    NavigateTo(TorsaRa.Common.Extensions.PrismManager.BS1Config);
                }
                else
                {
                    // RemoveAll empties the main region before the unconnected view is requested.
                    regionManager.Regions[PrismManager.MainViewRegionName].RemoveAll();
                    NavigateTo(PrismManager.UnConnectView);
                }
            });
            FLog.d("MainWindowViewModel OnGamePadUnConnect");
        }

        /// <summary>
        /// The series is stored before navigating because NavigateTo passes it as the series
        /// parameter; the config index is closed and its init flag reset in the same dispatcher
        /// call.
        /// </summary>
        public void OnGamePadUnConDetail(String param)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                CurrentUnConnectGamePadSeries = param;
                NavigateTo(PrismManager.UnConDetailView);
                LocalIndexViewModel.CloseConfigIndex();
                LocalIndexViewModel.InitDataStatus = false;
            });
        }
        #endregion
        #endregion


        #region 托盘图标点击
        /// <summary>
        /// The fan loop is cancelled before the application shuts down.
        /// </summary>
        public void CloseMainWindow()
        {
            StopFanSpeedLoop();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Prepares the BS device for exit: sets BS1ConfigViewModel.Close, stops the fan loop and,
        /// if the device is in OPEN_INTELLIGENT_MODE, returns fan and RGB to INTELLIGENT_MODE and
        /// reapplies RGB on or off from the stored input. It contains no await, so all of this runs
        /// on the caller's thread before the returned task completes; errors are only written to
        /// the console.
        /// </summary>
        public async Task CloseBSServiceAsync()
        {
            try
            {
                BS1ConfigViewModel.Close = true;

                // 停止风扇转速循环，避免在关闭期间BLE操作导致的崩溃
                StopFanSpeedLoop();

                if (oc != null && oc.DeviceMode == FanSpeedDeviceMode.OPEN_INTELLIGENT_MODE)
                {
                    oc.FanSpeedMode = FanSpeedMode.INTELLIGENT_MODE;
                    oc.DeviceMode = FanSpeedDeviceMode.INTELLIGENT_MODE;
                    oc.TempFanSpeedMode = FanSpeedMode.INTELLIGENT_MODE;
                    sc["UpdateFanSpeedService"].Run(ref oc);
                    sc["UpdateRGBIntelligentModeService"].Run(ref oc);
                    sc["UpdateFanSpeedService"].Run(ref oc);
                    sc["UpdateRGBIntelligentModeService"].Run(ref oc);
                    // RGB on or off comes from the stored input for this device type: BS1 uses
                    // RGBMode, while BS2, BSMINI and BSPro use BS2RGBMode; other types leave RGB
                    // as it is.
                    var tmpInput = InputCollection.GetInstance(oc.ConnectBLEDeviceType);
                    switch (oc.ConnectBLEDeviceType)
                    {
                        case TestBLEDeviceType.BS1:
                            if (tmpInput.RGBMode == RGBMode.Off)
                                sc["RGBSetOffService"].Run(ref oc);
                            else
                                sc["RGBSetOnService"].Run(ref oc);
                            break;
                        case TestBLEDeviceType.BS2:
                        case TestBLEDeviceType.BSMINI:
                        case TestBLEDeviceType.BSPro:
                            if (tmpInput.BS2RGBMode == BS2RGBMode.Off)
                                sc["RGBSetOffService"].Run(ref oc);
                            else
                                sc["RGBSetOnService"].Run(ref oc);
                            break;
                    }

                    tmpInput = null;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("CloseBSServiceAsync error: " + e.Message);
            }
        }

        /// <summary>
        /// Shows the main window and restores it to the Normal state.
        /// </summary>
        public void OpenMainWindow()
        {
            Application.Current.MainWindow.Show();
            Application.Current.MainWindow.WindowState = WindowState.Normal;
        }
        #endregion

        /// <summary>
        /// Menu navigation ignores a null entry or one with a blank namespace, and keeps the
        /// region's journal from the callback for GoBack.
        /// </summary>
        private void Navigate(MenuBar obj)
        {
            if (obj == null || string.IsNullOrWhiteSpace(obj.NameSpace))
                return;

            regionManager.Regions[PrismManager.MainViewRegionName].RequestNavigate(obj.NameSpace, back => {
                journal = back.Context.NavigationService.Journal;
            });
        }
        #region 消息通知
        /// <summary>
        /// Set from the CloseType ini value in the constructor.
        /// </summary>
        public bool IsShowTray
        {
            get => _isShowTray;
            set { if (_isShowTray == value) return; _isShowTray = value; RaisePropertyChanged(); }
        }

        private Boolean _isShowTray = false;

        /// <summary>
        /// Tab selection flags; NavigateTo, when no pad is connected, and OnGamePadUnConnect clear
        /// all six together.
        /// </summary>
        public Boolean IsMainTabIndexSwitch
        {
            get => _isTabIndexSwitch;
            set { if (_isTabIndexSwitch == value) return; _isTabIndexSwitch = value; RaisePropertyChanged(); }
        }
        private Boolean _isTabIndexSwitch;
        
        public Boolean IsMainTabIndex0
        {
            get => _isTabIndex0;
            set { if (_isTabIndex0 == value) return; _isTabIndex0 = value; RaisePropertyChanged(); }
        }
        private Boolean _isTabIndex0;

        public Boolean IsMainTabIndex1
        {
            get => _isTabIndex1;
            set { if (_isTabIndex1 == value) return; _isTabIndex1 = value; RaisePropertyChanged(); }
        }
        private Boolean _isTabIndex1;

        public Boolean IsMainTabIndex2
        {
            get => _isTabIndex2;
            set { if (_isTabIndex2 == value) return; _isTabIndex2 = value; RaisePropertyChanged(); }
        }
        private Boolean _isTabIndex2;

        public Boolean IsMainTabIndex3
        {
            get => _isTabInde3;
            set { if (_isTabInde3 == value) return; _isTabInde3 = value; RaisePropertyChanged(); }
        }
        private Boolean _isTabInde3;

        public Boolean IsMainTabIndex4
        {
            get => _isTabInde4;
            set { if (_isTabInde4 == value) return; _isTabInde4 = value; RaisePropertyChanged(); }
        }
        private Boolean _isTabInde4;
        private Int32 _mainTabIndex;

        /// <summary>
        /// Selected main tab index; GoBack sets it from the page shown before stepping back.
        /// </summary>
        public Int32 MainTabIndex
        {
            get => _mainTabIndex;
            set { if (_mainTabIndex == value) return; _mainTabIndex = value; RaisePropertyChanged(); }
        }

        private bool isShowMask;
        /// <summary>
        /// Every change is logged before bindings are notified.
        /// </summary>
        public bool IsShowMask
        {
            get => isShowMask;
            set { if (isShowMask == value) return; isShowMask = value;FLog.d("IsShowMask:" + IsShowMask.ToString()); RaisePropertyChanged(); }
        }

        private AppInfoDto appInfo;
        public AppInfoDto AppInfo
        {
            get => appInfo;
            set { if (Equals(appInfo, value)) return; appInfo = value; RaisePropertyChanged(); }
        }
        #endregion


        #region Toast

        /// <summary>
        /// Shows the success toast for 2000 ms, hides any error toast, and re-enables config item
        /// selection when the local index view model exists; a null or empty message shows nothing.
        /// </summary>
        public void ShowSuccess(String msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            IsShowFailedInfo = false;
            IsShowSuccessInfo = true;
            if (LocalIndexViewModel.GetInstance() != null)
            {
                LocalIndexViewModel.GetInstance().IsConfigItemSelectable = true;
            }
            SuccessInfo = msg;
            // The hide runs on the thread pool after the delay, so a newer toast shown within
            // those 2000 ms is hidden at the earlier time.
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                IsShowSuccessInfo = false;
            });
        }

        /// <summary>
        /// Shows the error toast for times milliseconds, 2000 by default, and hides the success
        /// toast. With isShowPermanent the toast stays and config item selection is disabled until
        /// ShowSuccess re-enables it; that path needs LocalIndexViewModel.GetInstance() to be
        /// non-null.
        /// </summary>
        public void ShowError(String msg, int times = 2000, bool isShowPermanent = false)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            IsShowFailedInfo = true;
            IsShowSuccessInfo = false;
            FailedInfo = msg;
            if (!isShowPermanent)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(times);
                    IsShowFailedInfo = false;
                });
            }
            else
            {
                LocalIndexViewModel.GetInstance().IsConfigItemSelectable = false;
            }
        }

        private Boolean _IsGoBackBtnEnabled = true;
        public Boolean IsGoBackBtnEnabled
        {
            get => _IsGoBackBtnEnabled;
            set
            {
                if (_IsGoBackBtnEnabled == value) return;
                _IsGoBackBtnEnabled = value;
                RaisePropertyChanged();
            }
        }

        private bool isShowSuccessInfo;
        public bool IsShowSuccessInfo
        {
            get => isShowSuccessInfo;
            set
            {
                if (isShowSuccessInfo == value) return;
                isShowSuccessInfo = value;
                RaisePropertyChanged();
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
                RaisePropertyChanged();
            }
        }

        private String successInfo;
        public String SuccessInfo
        {
            get => successInfo;
            set
            {
                if (string.Equals(successInfo, value,StringComparison.Ordinal)) return;
                successInfo = value;
                RaisePropertyChanged();
            }
        }

        private String failedInfo;
        public String FailedInfo
        {
            get => successInfo;
            set
            {
                if (string.Equals(failedInfo, value,StringComparison.Ordinal)) return;
                successInfo = value;
                RaisePropertyChanged();
            }
        }
        private Boolean _isWiressMode;

        public Boolean IsWiressMode
        {
            get => _isWiressMode;
            set { if (_isWiressMode == value) return; _isWiressMode = value; RaisePropertyChanged(); }
        }

        private bool _isShowTriggerVer;
        public bool IsShowTriggerVer
        {
            get => _isShowTriggerVer;
            set { if (_isShowTriggerVer == value) return; _isShowTriggerVer = value; RaisePropertyChanged(); }
        }

        private bool _isShowScreenBox;
        public bool IsShowScreenBox
        {
            get => _isShowScreenBox;
            set { if (_isShowScreenBox == value) return; _isShowScreenBox = value; RaisePropertyChanged(); }
        }

        private bool _IsExtChipInfo;
        public bool IsExtChipInfo
        {
            get => _IsExtChipInfo;
            set { if (_IsExtChipInfo == value) return; _IsExtChipInfo = value; RaisePropertyChanged(); }
        }

        private bool _IsShowLcdVersion;
        public bool IsShowLcdVersion
        {
            get => _IsShowLcdVersion;
            set { if (_IsShowLcdVersion == value) return; _IsShowLcdVersion = value; RaisePropertyChanged(); }
        }

        private bool _IsShowWeltarexVersion;
        public bool IsShowWeltarexVersion
        {
            get => _IsShowWeltarexVersion;
            set { if (_IsShowWeltarexVersion == value) return; _IsShowWeltarexVersion = value; RaisePropertyChanged(); }
        }

        private bool _ConnectToBS1BtnVisibility = true;
        public bool ConnectToBS1BtnVisibility
        {
            get => _ConnectToBS1BtnVisibility;
            set { if (_ConnectToBS1BtnVisibility == value) return; _ConnectToBS1BtnVisibility = value; RaisePropertyChanged(); }
        }

        private bool _isSofeWareButtonChecked;
        public bool IsSofeWareButtonChecked
        {
            get => _isSofeWareButtonChecked;
            set { if (_isSofeWareButtonChecked == value) return; _isSofeWareButtonChecked = value; RaisePropertyChanged(); }
        }

        private bool _isGamepadInfoButtonChecked;
        public bool IsGamepadInfoButtonChecked
        {
            get => _isGamepadInfoButtonChecked;
            set { if (_isGamepadInfoButtonChecked == value) return; _isGamepadInfoButtonChecked = value; RaisePropertyChanged(); }
        }

        private bool _isShowGamePadInfoBox;
        public bool IsShowGamePadInfoBox
        {
            get => _isShowGamePadInfoBox;
            set { if (_isShowGamePadInfoBox == value) return; _isShowGamePadInfoBox = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// BS firmware version passed to the BS update check in FirmwareSwUpgrade; empty until set.
        /// </summary>
        private String _BS1FirmwareVersion = "";
        public String BS1FirmwareVersion
        {
            get => _BS1FirmwareVersion;
            set { if (string.Equals(_BS1FirmwareVersion, value,StringComparison.Ordinal)) return; _BS1FirmwareVersion = value; RaisePropertyChanged(); }
        }

        private bool _isShowBS1InfoBox;

        public bool IsShowBS1InfoBox
        {
            get => _isShowBS1InfoBox;
            set
            {
                if (_isShowBS1InfoBox == value)
                    return;
                _isShowBS1InfoBox = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Any value starting with BS routes FirmwareSwUpgrade to the BS path; the empty default
        /// routes it to the pad path.
        /// </summary>
        private String _BsDeviceType = "";

        public String BsDeviceType
        {
            get => _BsDeviceType;
            set { if (string.Equals(_BsDeviceType, value,StringComparison.Ordinal)) return; _BsDeviceType = value; RaisePropertyChanged(); }
        }

        private String _BS1MainPic = "";

        public String BS1MainPic
        {
            get => _BS1MainPic;
            set { if (string.Equals(_BS1MainPic, value,StringComparison.Ordinal)) return; SetProperty(ref _BS1MainPic, value); }
        }

        /// <summary>
        /// Starts red, the same colour IsBSUpdateAvailable uses for an available update.
        /// </summary>
        private SolidColorBrush _BS1DeviceOpenStatusBrush = new SolidColorBrush(Colors.Red);

        public SolidColorBrush BS1DeviceOpenStatusBrush
        {
            get => _BS1DeviceOpenStatusBrush;
            set { if (Equals(_BS1DeviceOpenStatusBrush, value)) return; _BS1DeviceOpenStatusBrush = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Board box visibility; NavigateTo shows it on LocalIndexView, hides it on
        /// GamePadIndexView and leaves it unchanged on other pages.
        /// </summary>
        private bool _IsShowBoardBox;
        public bool IsShowBoardBox
        {
            get => _IsShowBoardBox;
            set
            {
                if (_IsShowBoardBox == value)
                    return;
                _IsShowBoardBox = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shows the local config nav, the gamepad nav and the board box together.
        /// </summary>
        public void UpdateLocalGamePadPageData()
        {
            IsShowLocalConfigNav = true;
            IsShowNavGamePad = true;
            IsShowBoardBox = true;
        }
        private bool isShowLocalConfigNav;
        public bool IsShowLocalConfigNav
        {
            get => isShowLocalConfigNav;
            set { if (isShowLocalConfigNav == value) return; isShowLocalConfigNav = value; RaisePropertyChanged(); }
        }
        private bool isShowNavGamePad;
        public bool IsShowNavGamePad
        {
            get => isShowNavGamePad;
            set { if (isShowNavGamePad == value) return; isShowNavGamePad = value; RaisePropertyChanged(); }
        }

        private String _localRandomId;
        public String LocalRandomId
        {
            get => _localRandomId;
            set { if (string.Equals(_localRandomId, value,StringComparison.Ordinal)) return; _localRandomId = value; RaisePropertyChanged(); }
        }

        private String _gamepadRandomId;
        public String GamepadRandomId
        {
            get => _gamepadRandomId;
            set { if (string.Equals(_gamepadRandomId, value,StringComparison.Ordinal)) return; _gamepadRandomId = value; RaisePropertyChanged(); }
        }

        private Int32 _gamepadCFGID;
        public Int32 GamepadCFGID
        {
            get => _gamepadCFGID;
            set { if (_gamepadCFGID == value) return; _gamepadCFGID = value; RaisePropertyChanged(); }
        }

        /// <summary>The pad switched its config slot (GamePadIdUpdateEvent): the shell shows the new id.</summary>
        public void OnCFGIDChange(FDGDeviceInfo fdgInfo)
        {
            if (fdgInfo == null) return;
            GamepadCFGID = fdgInfo.SelCfgId;
        }

        /// <summary>
        /// Refreshed from the pad on every info update.
        /// </summary>
        private bool _isSupportSwitchFmUpgrade;
        public bool IsSupportSwitchFmUpgrade
        {
            get => _isSupportSwitchFmUpgrade;
            set { if (_isSupportSwitchFmUpgrade == value) return; _isSupportSwitchFmUpgrade = value; RaisePropertyChanged(); }
        }
        #endregion

        #region 设置

        private DelegateCommand _PopupTipCommand;
        public DelegateCommand PopupTipCommand => _PopupTipCommand ??= new DelegateCommand(ExecutePopupTipCommand);

        /// <summary>
        /// Opens the test dialog modally over the main window.
        /// </summary>
        private void ExecutePopupTipCommand()
        {
            TorsaRa.Views.Dialog.Windwos.Test test = new TorsaRa.Views.Dialog.Windwos.Test();
            test.Owner = Application.Current.MainWindow;
            test.ShowDialog();
        }

        /// <summary>
        /// Shows a single-button dialog with WindowDialogCallback.SIDialogCallBack as its callback,
        /// on the UI dispatcher. WindowDialogCallback.isShow keeps a second dialog from opening
        /// while one is up; this method sets the flag before showing, and any exception is
        /// swallowed.
        /// </summary>
        public void ShowSIDialog(String Title,String msg,String OkButton)
        {
            if (WindowDialogCallback.isShow)
            {
                return;
            }

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WindowDialogCallback.isShow = true;
                    String Title1 = Title;
                    String msg1 = msg;
                    String OkButton1 = OkButton;
                    String CancleButton1 = "";
                    Int32 type = 1;

                    TorsaRa.Views.Dialog.Windwos.WindowDialogCommon dialog =
                        new TorsaRa.Views.Dialog.Windwos.WindowDialogCommon(type, Title1, msg1, OkButton1,
                            CancleButton1, WindowDialogCallback.SIDialogCallBack)
                        {
                            Owner = Application.Current.MainWindow
                        };
                    dialog.ShowDialog();
                });
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same dialog and callback as ShowSIDialog, without the exception guard.
        /// </summary>
        public void ShowLinkDialog(String Title, String msg, String OkButton)
        {
            if (WindowDialogCallback.isShow)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                WindowDialogCallback.isShow = true;
                String Title1 = Title;
                String msg1 = msg;
                String OkButton1 = OkButton;
                String CancleButton1 = "";
                Int32 type = 1;

                TorsaRa.Views.Dialog.Windwos.WindowDialogCommon dialog =
                    new TorsaRa.Views.Dialog.Windwos.WindowDialogCommon(type, Title1, msg1, OkButton1,
                        CancleButton1, WindowDialogCallback.SIDialogCallBack)
                    {
                        Owner = Application.Current.MainWindow
                    };
                dialog.ShowDialog();
            });
        }
        //公共信息
        public void ShowCommonDialog(String Title, String msg, String OkButton)
        {
            // Uses DialogCallback and clears WindowDialogCallback.isShow itself once the modal
            // returns.
            if (WindowDialogCallback.isShow)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                WindowDialogCallback.isShow = true;
                String Title1 = Title;
                String msg1 = msg;
                String OkButton1 = OkButton;
                String CancleButton1 = "";
                Int32 type = 1;

                TorsaRa.Views.Dialog.Windwos.WindowDialogCommon dialog =
                    new TorsaRa.Views.Dialog.Windwos.WindowDialogCommon(type, Title1, msg1, OkButton1,
                        CancleButton1, WindowDialogCallback.DialogCallback)
                    {
                        Owner = Application.Current.MainWindow
                    };
                dialog.ShowDialog();
                WindowDialogCallback.isShow = false;
            });
        }
        //通知重启输入服务或监控（rewasd）
        public void ShowCommonOkCancleDialog(String Title, String msg, String OkButton)
        {
            // Two-button variant (type 2) with a localized cancel label and ConfirmCloseServie as
            // its callback; the constructor's delayed service check calls it from a continuation
            // thread, and Dispatcher.Invoke moves the dialog onto the UI thread.
            if (WindowDialogCallback.isShow)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                WindowDialogCallback.isShow = true;
                String Title1 = Title;
                String msg1 = msg;
                String OkButton1 = OkButton;
                String CancleButton1 = Language.StrResources.Cancel11;
                Int32 type = 2;

                TorsaRa.Views.Dialog.Windwos.WindowDialogCommon dialog =
                    new TorsaRa.Views.Dialog.Windwos.WindowDialogCommon(type, Title1, msg1, OkButton1,
                        CancleButton1, WindowDialogCallback.ConfirmCloseServie)
                    {
                        Owner = Application.Current.MainWindow
                    };
                dialog.ShowDialog();
            });
        }

        /// <summary>
        /// Opens the config list window modally with a new view model and always returns true once
        /// it closes.
        /// </summary>
        public bool ShowSelConfigDialog()
        {
            ConfigListSel configListSel = containerProvider.Resolve<ConfigListSel>();
            // The create-config window's view model holds the configs, the selection and Save.
            CreateConfigHomeViewModel configListSelViewModel = new CreateConfigHomeViewModel();
            configListSel.DataContext = configListSelViewModel;
            configListSelViewModel.CloseRequest += () => { configListSel?.Close(); };
            configListSel.Topmost = false;
            configListSel?.ShowDialog();
            return true;
        }

        /// <summary>
        /// Opens the game mode selection window modally; always returns true.
        /// </summary>
        public bool ShowCreateConfigDialog()
        {
            GameModeSel gameModeSel = containerProvider.Resolve<GameModeSel>();
            GameModeSelViewModel gameModeSelViewModel = new GameModeSelViewModel();
            gameModeSel.DataContext = gameModeSelViewModel;
            gameModeSelViewModel.CloseRequest += () => { gameModeSel?.Close(); };
            gameModeSel.Topmost = false;
            gameModeSel?.ShowDialog();
            return true;
        }

        /// <summary>
        /// Queues a non-modal questionnaire window docked to the main window's bottom-left corner
        /// and returns true at once. Top is main.Top + main.Height - view.ActualHeight, for example
        /// 100 + 800 - 200 = 700; ActualHeight is 0 before the first layout, so SizeChanged
        /// corrects Top once the view has a size, and LocationChanged keeps it docked while the
        /// main window moves.
        /// </summary>
        public bool ShowQuestionaireDialog()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Questionaire view = containerProvider.Resolve<Questionaire>();
                QuestionaireViewModel questionaireViewModel = new QuestionaireViewModel();
                view.DataContext = questionaireViewModel;
                questionaireViewModel.CloseRequest += () => { view?.Close(); };
                Window main = Application.Current.MainWindow;
                view.Topmost = true;
                view.Owner = main;
                view.WindowStartupLocation = WindowStartupLocation.Manual;
                view.Top = main.Top + main.Height - view.ActualHeight;
                view.Left = main.Left;
                main.LocationChanged += (sender, e) =>
                {
                    view.Top = main.Top + main.Height - view.ActualHeight;
                    view.Left = main.Left;
                };
                view.SizeChanged += (sender, e) =>
                {
                    view.Top = main.Top + main.Height - view.ActualHeight;
                };
                view?.Show();
            }));
            return true;
        }

        public bool ShowSplashAdvertiseDialog()
        {
            // Delegates to the splash view model's static helper and returns its result.
            return SplashAdvertiseViewModel.ShowSplashAdvertiseDialog(containerProvider);
        }

        public bool ShowBS1ConnectProcessDialog()
        {
            // Delegates to the connect process dialog's static helper and returns its result.
            return BS1ConnectProcessDialogViewModel.ShowBS1ConnectProcessDialog(containerProvider);
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public DelegateCommand GoSetCmd => _GoSetCmd ?? (_GoSetCmd = new DelegateCommand(ExecuteGoSetCmd));
        private DelegateCommand _GoSetCmd;

        /// <summary>
        /// Dims the shell with the mask while the settings window is open modally.
        /// </summary>
        private void ExecuteGoSetCmd()
        {
            IsShowMask = true;
            SetView windown = new SetView();
            windown.Owner = Application.Current.MainWindow;
            windown.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var res = windown.ShowDialog();
            IsShowMask = false;
        }

        public DelegateCommand RecoveryDefaultCmd => _RecoveryDefaultCmd ?? (_RecoveryDefaultCmd = new DelegateCommand(ExecuteRecoveryDefaultCmd));
        private DelegateCommand _RecoveryDefaultCmd;

        /// <summary>
        /// Restores the default config for the current firmware and page mode, slot 0, on the page
        /// in view: LocalIndexView or GamePadIndexView, while other pages get an error. The config
        /// is written to the page, App.SelGameConfig and UniqueData, applied with Save, and the
        /// page UI is reinitialised once the write ends; FP pads also get ApplyDefault.
        /// </summary>
        private async void ExecuteRecoveryDefaultCmd()
        {
            LibCommon.Utils.FLog.d("点击恢复默认");
            IsGamepadInfoButtonChecked = false;
            IsSofeWareButtonChecked = false;
            TorsaRa.Common.Model.Game.GameConfig defaultConfig =
               GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo?.FirmwareName, UniqueData.PageMode, 0);
            if (defaultConfig == null)
            {
                ShowError(Language.StrResources.Setting_Recovery_Error_tip2);
                return;
            }
            if (App.SelGameConfig == null)
            {
                ShowError(Language.StrResources.Setting_Recovery_Error_tip3);
                return;
            }

            if (CurrentUri == PrismManager.LocalIndexView)
            {
                TorsaRa.Common.Model.Game.GameConfig CurrentSelGameConfig =
                    LocalIndexViewModel.GetInstance().SelGameConfig;
                if (CurrentSelGameConfig == null)
                {
                    ShowError(Language.StrResources.Setting_Recovery_Error_tip3);
                    return;
                }

                CurrentSelGameConfig.Config = defaultConfig.Config;
                ShowSuccess(Language.StrResources.Setting_Recovery_Success);
                App.SelGameConfig.Config = defaultConfig.Config;
                UniqueData.GPConfig.ConfigBean = defaultConfig.Config;
                LocalIndexViewModel.GetInstance().ApplyConfig(LibCommon.Model.FDGComPtoActionParams.Save);
                // After the 500 ms delay, IsWritingConfig is polled every 10 ms, so InitUIData
                // reads the config only after the save has finished writing.
                Task.Delay(500).ContinueWith(async (t) =>
                {
                    while (UniqueData.IsWritingConfig)
                    {
                        await Task.Delay(10);
                    }
                    LocalIndexViewModel.GetInstance().InitUIData();
                    FLog.d("恢复默认结束！");
                });
            }
            else if (CurrentUri == PrismManager.GamePadIndexView)
            {
                // An empty selection on the gamepad page gets new config objects so the default
                // has somewhere to be stored.
                if (GamePadIndexViewModel.GetInstance().SelGameConfig == null)
                {
                    GamePadIndexViewModel.GetInstance().SelGameConfig =
                        new GameConfig();
                    GamePadIndexViewModel.GetInstance().SelectGamepadConfig =
                        new GamepadConfigModel();
                }

                GamePadIndexViewModel.GetInstance().SelGameConfig.Config = defaultConfig.Config;
                GamePadIndexViewModel.GetInstance().SelectGamepadConfig.Config = defaultConfig.Config;
                ShowSuccess(Language.StrResources.Setting_Recovery_Success);
                App.SelGameConfig.Config = defaultConfig.Config;
                UniqueData.GPConfig.ConfigBean = defaultConfig.Config;
                GamePadIndexViewModel.GetInstance().ApplyConfig(LibCommon.Model.FDGComPtoActionParams.Save);
                Task.Delay(500).ContinueWith(async (t) =>
                {
                    while (UniqueData.IsWritingConfig)
                    {
                        await Task.Delay(10);
                    }
                    GamePadIndexViewModel.GetInstance().InitUIData();
                    FLog.d("恢复默认结束！");
                });
            }
            else
            {
                ShowError(Language.StrResources.Setting_Recovery_Error_tip1);
                return;
            }

            // FP pads also call GamePadConfigService.ApplyDefault after the page-level save has
            // been started.
            if (UniqueData.SelFDGDeviceInfo.IsFPSerial())
            {
                GamePadConfigService.ApplyDefault();
            }
        }

        /// <summary>
        /// Open state of the product settings popup, notified only on change.
        /// </summary>
        public bool IsProductSettingPopupOpen
        {
            get => isProductSettingPopupOpen;
            set
            {
                if (isProductSettingPopupOpen == value)
                    return;
                isProductSettingPopupOpen = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSoftwareSettingPopupOpen
        {
            get => isSoftwareSettingPopupOpen;
            set
            {
                if (isSoftwareSettingPopupOpen == value)
                    return;
                isSoftwareSettingPopupOpen = value;
                RaisePropertyChanged();
            }
        }

        public DelegateCommand<String> GoSettingCmd =>
            _GoSettingCmd ?? (_GoSettingCmd = new DelegateCommand<String>(ExecuteGoSettingCmd));

        /// <summary>
        /// "0" unchecks the software button; any other value unchecks the gamepad info button.
        /// </summary>
        private void ExecuteGoSettingCmd(String prams)
        {
            if (prams == "0")
            {
                IsSofeWareButtonChecked = false;
            }
            else
            {
                IsGamepadInfoButtonChecked = false;
            }
        }

        private bool isProductSettingPopupOpen;
        private bool isSoftwareSettingPopupOpen;
        private DelegateCommand<String> _GoSettingCmd;

        #endregion

        #region 导航设置
        /// <summary>
        /// Reset by NavigateTo on each call; the navigation callback clears the region journal
        /// while it is true.
        /// </summary>
        public bool ShouldClearNavigationHistory { get; set; }
        public DelegateCommand NavigateToBS1Command { get; private set; }

        public DelegateCommand NavigateToBS1ConnectCommand { get; private set; }

        public DelegateCommand NavigateToBSConnectViewCommand { get; private set; }


        /// <summary>
        /// Navigates the main region to BS1Config with BS1 device info unless it is already there.
        /// The fan loop is stopped first, UnConnectViewModel.ForceOut is raised only while the
        /// request is issued, and CurrentUri is updated after the request.
        /// </summary>
        public void NavigateToBS1()
        {
            if (CurrentUri == PrismManager.BS1Config)
            {
                return;
            }

            LibCommon.Utils.FLog.d("OnGamePadConnect NavigateTo BS1Config");
            
            StopFanSpeedLoop();
            
            UnConnectViewModel.ForceOut = true;

            BLEDeviceTypeInfo info = BLEDeviceTypeInfo.Create(TestBLEDeviceType.BS1);
            NavigationParameters paras = new NavigationParameters();
            paras.Add("deviceInfo", info);
            regionManager.Regions[PrismManager.MainViewRegionName].RequestNavigate(PrismManager.BS1Config,
                navigationCallback => { journal = navigationCallback.Context.NavigationService.Journal; },
                paras);
            CurrentUri = PrismManager.BS1Config;
            UnConnectViewModel.ForceOut = false;
        }
        /// <summary>
        /// Like NavigateToBS1 but for any BLE device type; it neither checks nor updates CurrentUri
        /// and leaves the fan loop running.
        /// </summary>
        public void NavigateToDevice(TestBLEDeviceType deviceType)
        {
            LibCommon.Utils.FLog.d($"NavigateToDevice: {deviceType}");
            
            UnConnectViewModel.ForceOut = true;

            BLEDeviceTypeInfo info = BLEDeviceTypeInfo.Create(deviceType);
            NavigationParameters paras = new NavigationParameters();
            paras.Add("deviceInfo", info);
            regionManager.Regions[PrismManager.MainViewRegionName].RequestNavigate(PrismManager.BS1Config,
                navigationCallback => { journal = navigationCallback.Context.NavigationService.Journal; },
                paras);
            UnConnectViewModel.ForceOut = false;
        }
        /// <summary>
        /// Raises ForceOut on both unconnected view models around the navigation to BS1ConnectView.
        /// </summary>
        public void NavigateToBS1Connect()
        {
            UnConnectViewModel.ForceOut = true;
            UnConnectViewModel2.ForceOut = true;
            NavigateTo(PrismManager.BS1ConnectView);
            UnConnectViewModel.ForceOut = false;
            UnConnectViewModel2.ForceOut = false;

        }
        /// <summary>
        /// Same as NavigateToBS1Connect, but first sets ConnectDeviceType to "bs", which makes
        /// every later NavigateTo call clear the journal.
        /// </summary>
        public void NavigateToBSConnectView()
        {
            UnConnectViewModel.ForceOut = true;
            UnConnectViewModel2.ForceOut = true;
            ConnectDeviceType = "bs";
            NavigateTo(PrismManager.BS1ConnectView);
            UnConnectViewModel.ForceOut = false;
            UnConnectViewModel2.ForceOut = false;


        }

        /// <summary>
        /// Bound to NavigateToBSConnectViewCommand; goes to UnConnectView2 with ConnectDeviceType
        /// set to "bs".
        /// </summary>
        public void NavigateToBSUnConnectView()
        {
            UnConnectViewModel.ForceOut = true;
            UnConnectViewModel2.ForceOut = true;
            ConnectDeviceType = "bs";
            NavigateTo(PrismManager.UnConnectView2);
            UnConnectViewModel.ForceOut = false;
            UnConnectViewModel2.ForceOut = false;
        }

        /// <summary>
        /// Central navigation: decides whether the journal is cleared, resets tabs when no pad is
        /// connected, blocks the screen page in DInput mode, and saves the flash config when
        /// leaving LocalIndexView for GamePadIndexView. It then navigates with the series and
        /// ConnectDeviceType parameters and updates nav and board visibility.
        /// </summary>
        public void NavigateTo(String str)
        {
            ShouldClearNavigationHistory = false;
            // The journal is cleared when leaving BS1Config for BS1ConnectView, when opening
            // BS1ConnectView with no BS device open, or whenever ConnectDeviceType is "bs".
            if ((CurrentUri == PrismManager.BS1Config && str == PrismManager.BS1ConnectView)
                || (!BS1ConfigViewModel.IsDeviceOpen && str == PrismManager.BS1ConnectView)
                || ConnectDeviceType == "bs")
            {
                ShouldClearNavigationHistory = true;
            }

            FLog.d("CurrentUri:" + CurrentUri);
            if (!UniqueData.IsConnected)
            {
                IsMainTabIndexSwitch = false;
                IsMainTabIndex0 = false;
                IsMainTabIndex1 = false;
                IsMainTabIndex2 = false;
                IsMainTabIndex3 = false;
                IsMainTabIndex4 = false;
            }
            // The screen page in DInput mode shows an error and stops before CurrentUri changes.
            if (str == PrismManager.ScreenIndexView && UniqueData.IsDInput())
            {
                GetInstance().ShowError(Language.StrResources.UnSupportDInputScreenTip);
                return;
            }

            // CurrentUri still holds the previous page here, so this saves the flash config only
            // when moving from LocalIndexView to GamePadIndexView.
            if (CurrentUri == PrismManager.LocalIndexView && str == PrismManager.GamePadIndexView)
            {
                BaseGamePadModel._configManager?.SaveFlashConfig();
            }

            NavigationParameters paras = new NavigationParameters();
            paras.Add("series", CurrentUnConnectGamePadSeries);
            paras.Add("ConnectDeviceType", ConnectDeviceType);
            IsSofeWareButtonChecked = false;
            IsGamepadInfoButtonChecked = false;

            FLog.d("NavigateTo:" + str);
            // PageMode becomes "switch" for the gamepad page; nothing in this method sets it back
            // for other pages.
            if (str == PrismManager.GamePadIndexView)
            {
                UniqueData.PageMode = "switch";
            }

            // A null or blank target returns here, after the flags above have already been reset.
            if (string.IsNullOrWhiteSpace(str))
                return;

            // CurrentUri is set before the request, so it names the requested page even if the
            // navigation does not complete.
            CurrentUri = str;
            regionManager.Regions[PrismManager.MainViewRegionName].RequestNavigate(str, back =>
            {
                journal = back.Context.NavigationService.Journal;
                if (ShouldClearNavigationHistory)
                {
                    var regionNavigationService =
                        regionManager.Regions[PrismManager.MainViewRegionName].NavigationService;
                    var journal = regionNavigationService.Journal;
                    regionNavigationService.Journal.Clear();
                }
            }, paras);
            
            if (str == PrismManager.GamePadIndexView)
            {
                IsShowLocalConfigNav = true;
                IsShowNavGamePad = true;
            }
            else
            {
                IsShowLocalConfigNav = false;
                IsShowNavGamePad = false;
            }
            if (CurrentUri == PrismManager.LocalIndexView)
            {
                IsShowBoardBox = true;
            }
            else if (CurrentUri == PrismManager.GamePadIndexView)
            {
                IsShowBoardBox = false;
            }

            // Any device in FDGDeviceDic keeps both navs visible, overriding the choice above.
            if (UniqueData.FDGDeviceDic != null && UniqueData.FDGDeviceDic.Count > 0)
            {
                IsShowLocalConfigNav = true;
                IsShowNavGamePad = true;
            }
        }

        #endregion

        #region UI配置

        

        /// <summary>
        /// Builds the menu, subscribes to device events and shows UnConnectView; menu entries are
        /// appended and handlers subscribed on each call, so calling it twice duplicates them.
        /// </summary>
        public void Configure()
        {
            CreateMenuBar();
            SetSubscribe();
            regionManager.Regions[PrismManager.MainViewRegionName].RequestNavigate(PrismManager.UnConnectView);
        }



        /// <summary>
        /// Subscribes on the aggregator from EventAggregatorRepository rather than the injected
        /// eventAggregator; UnSubscribe removes each handler from that same aggregator.
        /// </summary>
        public void SetSubscribe()
        {
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadInfoUpdateEvent>()
                .Subscribe(OnGamePadInfoUpdate);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadConnectEvent>().Subscribe(OnGamePadConnect);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadUnConnectEvent>().Subscribe(OnGamePadUnConnect);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadUnConDetailEvent>()
                .Subscribe(OnGamePadUnConDetail);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.FDGSocketServerError>().Subscribe(OnSocketError);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.FDGApplyResult>().Subscribe(OnApplyResult);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.FDGApplyPicResult>().Subscribe(OnApplyPicResult);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.OpenAppEvent>().Subscribe(OnOpenAppEvent);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadIdUpdateEvent>().Subscribe(OnCFGIDChange);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.BLEDeviceStatusChangeEvent>().Subscribe(OnBLEDeviceStatusChange);
        }

        /// <summary>
        /// Mirror of SetSubscribe with the same handlers, so after it runs none of these device
        /// events reach this view model.
        /// </summary>
        public void UnSubscribe()
        {
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadInfoUpdateEvent>()
                .Unsubscribe(OnGamePadInfoUpdate);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadConnectEvent>().Unsubscribe(OnGamePadConnect);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadUnConnectEvent>().Unsubscribe(OnGamePadUnConnect);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadUnConDetailEvent>()
                .Unsubscribe(OnGamePadUnConDetail);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.FDGSocketServerError>().Unsubscribe(OnSocketError);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.FDGApplyResult>().Unsubscribe(OnApplyResult);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.FDGApplyPicResult>().Unsubscribe(OnApplyPicResult);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.OpenAppEvent>().Unsubscribe(OnOpenAppEvent);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.GamePadIdUpdateEvent>().Unsubscribe(OnCFGIDChange);
            TorsaRa.Common.Event.EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<TorsaRa.Common.Event.BLEDeviceStatusChangeEvent>().Unsubscribe(OnBLEDeviceStatusChange);
        }
        #endregion

        #region 风扇与灯效

        /// <summary>
        /// Output state of the BLE services, shared by InitBLEDeviceAsync, FanSpeedLoopAsync and
        /// CloseBSServiceAsync; the services in sc update it in place through ref.
        /// </summary>
        public OutputCollection oc;
        /// <summary>
        /// Service factory bound to oc; both are replaced together when a device is initialised or
        /// when the loop finds oc null.
        /// </summary>
        private ServiceFactory sc;
        /// <summary>
        /// Token source of the running fan loop; StopFanSpeedLoop cancels and disposes it, and the
        /// loop compares it with its own copy when it ends.
        /// </summary>
        private CancellationTokenSource _fanSpeedLoopCts;
        private bool _isFanSpeedLoopRunning;
        /// <summary>
        /// Guards start and stop so the running flag and the token source change together.
        /// </summary>
        private readonly object _fanSpeedLockObject = new object();

        /// <summary>
        /// A disconnect stops the fan loop; a connect starts device initialisation on the thread
        /// pool without waiting for it. Exceptions from these calls are swallowed.
        /// </summary>
        public void OnBLEDeviceStatusChange(bool isConnected)
        {
            try
            {
                if (!isConnected)
                {
                    StopFanSpeedLoop();
                    return;
                }

                // Task.Run with the async method runs the whole initialisation on the thread pool.
                Task.Run(InitBLEDeviceAsync);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts one loop at a time, and none while the BS1 config page has the device open.
        /// </summary>
        public void StartFanSpeedLoop()
        {
            lock (_fanSpeedLockObject)
            {
                if (_isFanSpeedLoopRunning || BS1ConfigViewModel.IsDeviceOpen)
                {
                    return;
                }

                _isFanSpeedLoopRunning = true;
                _fanSpeedLoopCts = new CancellationTokenSource();
                // The token is passed to Task.Run, and the loop reads it through its own copy of
                // the source.
                Task.Run(FanSpeedLoopAsync, _fanSpeedLoopCts.Token);
            }
        }

        /// <summary>
        /// Cancels and disposes the current token source; when no loop is running it does nothing.
        /// </summary>
        public void StopFanSpeedLoop()
        {
            lock (_fanSpeedLockObject)
            {
                if (!_isFanSpeedLoopRunning)
                {
                    return;
                }

                _fanSpeedLoopCts?.Cancel();
                _fanSpeedLoopCts?.Dispose();
                _fanSpeedLoopCts = null;
                _isFanSpeedLoopRunning = false;
            }
        }

        /// <summary>
        /// Stop followed by start; if the BS1 device is open, the loop stays stopped.
        /// </summary>
        public void RestartFanSpeedLoop()
        {
            StopFanSpeedLoop();
            StartFanSpeedLoop();
        }

        /// <summary>
        /// Opens a new service factory and tries up to 3 times, 1000 ms apart, to read connection,
        /// firmware, MAC and RSSI. Once a device type is known the stored input is applied;
        /// AUTO_MODE or INTELLIGENT_MODE fans switch the device to OPEN_INTELLIGENT_MODE, start the
        /// fan loop and end the tries. A device in another fan mode never breaks, so all three
        /// rounds run.
        /// </summary>
        private async Task InitBLEDeviceAsync()
        {
            oc = new OutputCollection();
            sc = new ServiceFactory(oc);
            sc.Open();
            for (int i = 0; i < 3; i++)
            {
                sc["CheckBLEConnect"].Run(ref oc);
                sc["GetFirmwareVersionService"].Run(ref oc);
                sc["GetMacAddressService"].Run(ref oc);
                sc["GetRssiService"].Run(ref oc);
                await Task.Delay(1000).ConfigureAwait(false);
                if (oc.ConnectBLEDeviceType == TestBLEDeviceType.None)
                {
                    continue;
                }

                InputCollection input = InputCollection.GetInstance(oc.ConnectBLEDeviceType);
                sc.Config(ref input);
                if (input.FanSpeedConfig.FanSpeedMode == FanSpeedMode.AUTO_MODE ||
                    input.FanSpeedConfig.FanSpeedMode == FanSpeedMode.INTELLIGENT_MODE)
                {
                    input.SettingMode = FanSpeedDeviceMode.OPEN_INTELLIGENT_MODE;
                    oc.DeviceMode = FanSpeedDeviceMode.OPEN_INTELLIGENT_MODE;
                    StartFanSpeedLoop();
                    // Smart RGB in Intelligent mode is sent three times: with
                    // OPEN_INTELLIGENT_MODE, then Off under INTELLIGENT_MODE after 100 ms, then
                    // Intelligent again under OPEN_INTELLIGENT_MODE after 50 ms; sc.Config is
                    // rerun before each change so the service sees the new mode.
                    if (input.BS2SmartRGBMode == BS2RGBMode.Intelligent)
                    {
                        oc.DeviceMode = FanSpeedDeviceMode.OPEN_INTELLIGENT_MODE;
                        sc["UpdateRGBIntelligentModeService"].Run(ref oc);
                        await Task.Delay(100);
                        input.BS2SmartRGBMode = BS2RGBMode.Off;
                        sc.Config(ref input);
                        oc.DeviceMode = FanSpeedDeviceMode.INTELLIGENT_MODE;
                        sc["UpdateRGBIntelligentModeService"].Run(ref oc);
                        await Task.Delay(50);
                        input.BS2SmartRGBMode = BS2RGBMode.Intelligent;
                        sc.Config(ref input);
                        oc.DeviceMode = FanSpeedDeviceMode.OPEN_INTELLIGENT_MODE;
                        sc["UpdateRGBIntelligentModeService"].Run(ref oc);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Every 1000 ms reads the temperature and updates the fan speed while a device is
        /// connected and in OPEN_INTELLIGENT_MODE. It ends on cancellation or once the BS1 config
        /// page has the device open, and creates oc and sc itself when oc is missing.
        /// </summary>
        private async Task FanSpeedLoopAsync()
        {
            // Keeps its own token source so the finally block can tell whether a newer loop has
            // replaced it.
            CancellationTokenSource cts = _fanSpeedLoopCts;
            try
            {
                CancellationToken token = cts.Token;
                while (!token.IsCancellationRequested)
                {
                    if (BS1ConfigViewModel.IsDeviceOpen)
                    {
                        break;
                    }

                    if (oc == null)
                    {
                        oc = new OutputCollection();
                        sc = new ServiceFactory(oc);
                        sc.Open();
                    }

                    if (oc.ConnectBLEDeviceType != TestBLEDeviceType.None &&
                        oc.DeviceMode == FanSpeedDeviceMode.OPEN_INTELLIGENT_MODE)
                    {
                        // Temperature is read before the fan speed update on each tick.
                        sc["TemperatureService"].Run(ref oc);
                        sc["UpdateFanSpeedService"].Run(ref oc);
                    }

                    // The delay observes the token, so a cancel ends the wait at once and lands in
                    // the OperationCanceledException handler.
                    await Task.Delay(1000, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                FLog.LogException(exception);
            }
            finally
            {
                // Only the loop that still owns the current token source clears the running flag,
                // so a loop cancelled by RestartFanSpeedLoop does not mark the new loop as
                // stopped.
                if (_fanSpeedLoopCts == cts)
                {
                    _isFanSpeedLoopRunning = false;
                    _fanSpeedLoopCts?.Cancel();
                }
            }
        }

        #endregion

        #region 菜单栏

        public DelegateCommand OpenMainWindowCmd { get; private set; }
        public DelegateCommand CloseMainWindowCmd { get; private set; }
        public DelegateCommand InstallServerCmd { get; set; }
        public DelegateCommand UnInstallServerCmd { get; set; }
        public DelegateCommand NoticeCmd { get; set; }
        public DelegateCommand<MenuBar> NavigateCommand { get; private set; }
        public DelegateCommand<String> NavigateStrCommand { get; private set; }
        public DelegateCommand<String> FirmwareUpgradeCmd { get; private set; }
        public DelegateCommand<String> FirmwareSwUpgradeCmd { get; private set; }
        public DelegateCommand<String> ShowAppearanceTypeCmd { get; private set; }
        public DelegateCommand<String> ResetFactorySettingCmd { get; private set; }
        public DelegateCommand ScreenCmd { get; private set; }
        public DelegateCommand GoBackCommand { get; private set; }
        /// <summary>
        /// Navigation journal from the last navigation callback; GoBack reads it and skips the step
        /// back while it is null.
        /// </summary>
        private IRegionNavigationJournal journal;
        private ObservableCollection<MenuBar> menuBars;
        private readonly IEventAggregator eventAggregator;
        private readonly IContainerProvider containerProvider;
        private readonly IRegionManager regionManager;
        /// <summary>
        /// Page URI the shell treats as shown; NavigateTo, NavigateToBS1 and GoBack set it, and
        /// many handlers compare against it.
        /// </summary>
        public String CurrentUri;

        public ObservableCollection<MenuBar> MenuBars
        {
            get => menuBars;
            set { if (Equals(menuBars, value)) return; menuBars = value; RaisePropertyChanged(); }
        }

        /// <summary>
        ///     菜单列表需要导航的页面通过此处注册
        /// </summary>
        private void CreateMenuBar()
        {
            // Five menu entries: the gamepad and unconnected pages use PrismManager names, and the
            // other three use literal view names.
            MenuBars.Add(new MenuBar { Icon = "Home", Title = "外设", NameSpace = PrismManager.GamePadIndexView });
            MenuBars.Add(new MenuBar { Icon = "UnConnect", Title = "未连接", NameSpace = PrismManager.UnConnectView });
            MenuBars.Add(new MenuBar { Icon = "ForceFeedback", Title = "力反馈", NameSpace = "ForceFeedBackView" });
            MenuBars.Add(new MenuBar { Icon = "NotebookPlus", Title = "商城", NameSpace = "ShopView" });
            MenuBars.Add(new MenuBar { Icon = "Cog", Title = "设置", NameSpace = "SettingsView" });
        }

        #endregion
    }
}
