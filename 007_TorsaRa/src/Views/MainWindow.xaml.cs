/*
 * Code-behind of the main shell window. It drives the DialogHost overlay from two aggregator
 * registrations and handles the custom title bar's minimize, close and drag actions. After
 * loading, it starts the TCP client and polls shared state to show a loading overlay while a
 * device's data is initialised. Closing and losing focus save the flash config, and closing also
 * shuts down the BS service and the gamepad listeners. It works with App through App.IsAutoRun and
 * App.WindowsDic, and with the MainWindowViewModel singleton for popups, unsubscribing and
 * closing.
 */
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;

using TorsaRa.ViewModels;
using TorsaRa.ViewModels.bs1;
using TorsaRa.ViewModels.Dialog.Windwos;
using TorsaRa.ViewModels.GamePad;
using LibCommon;
using LibCommon.Model;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using MaterialDesignThemes.Wpf;
using Prism.Events;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;


namespace TorsaRa.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Injected by the container; used for the overlay registrations and UpdateLoading.
        /// </summary>
        private readonly IEventAggregator aggregator;
        public MainWindow(IEventAggregator _aggregator, Common.Services.IDialogHostService _dialogHostService)
        {
            this.aggregator = _aggregator;
            InitializeComponent();


            // Callbacks may arrive off the UI thread, so the DialogHost is touched only inside
            // Dispatcher.Invoke. Closing just clears IsOpen; the content is replaced only when
            // opening and only while the splash advert is not showing, so the advert is not
            // covered by a progress view.
            this.aggregator.Resgiter(arg =>
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    DialogHost.IsOpen = arg.IsOpen;
                    if (DialogHost.IsOpen == true && !SplashAdvertiseViewModel.SplashAdvertiseShowing)
                        DialogHost.DialogContent = new Views.Dialog.ProgressView(arg);
                });
            });

            this.aggregator.ResgiterConsistency(arg =>
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    DialogHost.IsOpen = arg.IsOpen;
                    if (DialogHost.IsOpen == true && !SplashAdvertiseViewModel.SplashAdvertiseShowing)
                    {
                        // The consistency payload is copied into an UpdateModel so the same
                        // ProgressView can show its message and content.
                        UpdateModel updateModel = new UpdateModel { IsOpen = arg.IsOpen, Msg = arg.Msg, Content = arg.Content };
                        DialogHost.DialogContent = new Views.Dialog.ProgressView(updateModel);
                    }
                });
            });

            // 最小化按钮的点击事件
            btnMin.Click += (s, e) =>
            {
                WindowState = WindowState.Minimized;
            };

            // 关闭按钮的点击事件
            btnClose.Click += (s, e) =>
            {
                // The listener is stopped before the branch, so hiding to the tray also stops it.
                GamepadNativeDataService.StopListen();

                string cloolType = CommonLocalSetting.getInstance().ReadIni("Common", "CloseType");
                // Only the exact value "0" hides to the tray; any other value, including a missing
                // entry, closes the window, which also runs MainWindow_Closing.
                if (cloolType == "0")
                {
                    Hide();//隐藏到系统托盘
                }
                else
                {
                    MainWindowViewModel.GetInstance().UnSubscribe();
                    MainWindowViewModel.GetInstance().CloseMainWindow();

                    Close();//直接关闭程序
                }
            };

            TitleBox.MouseMove += (s, e) =>
            {
                // DragMove requires the left button to be down and blocks until it is released, so
                // the popups are closed first.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ClosePopup();
                    DragMove();
                }
            };

            SetSubscribe();
            this.Closing += MainWindow_Closing;
            this.PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //屏蔽按键Tab使“灯光效果” 跳入聚焦状态的问题
            if (e.Key == Key.Tab)
            {
                // Marking Tab as handled in the tunnelling preview event keeps it from reaching
                // any child control.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 执行关闭事件
        /// </summary>
        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // This handler is async void, so the window does not wait for it. Only
            // SaveFlashConfig, which runs before the first await, is sure to finish before closing
            // proceeds; the rest runs once CloseBSServiceAsync completes.
            var configManager = BaseGamePadModel._configManager;
            configManager?.SaveFlashConfig();

            await MainWindowViewModel.GetInstance().CloseBSServiceAsync();

            //关闭USB映射监听
            GamepadNativeDataService.StopListen();
            GamepadNativeDataService.StopMappingListen();

            MainWindowViewModel.GetInstance().UnSubscribe();
        }
        // 注册监听事件和方法
        private void SetSubscribe()
        {
            // Disconnect events come through the repository's aggregator, not the injected one.
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadUnConnectEvent>().Subscribe(OnGamePadUnConnect);
        }

        public void OnGamePadUnConnect()
        {
            // A disconnect hides the loading overlay even if Loading is still waiting on
            // LocalIndexViewModel.InitDataStatus.
            UpdateLoading(false);
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Command-line launches start minimized and hidden, in line with App.OnInitialized,
            // which hides the window again.
            if (App.IsAutoRun)
            {
                WindowState = WindowState.Minimized;
                Hide();
            }
            else
            {
                WindowState = WindowState.Normal;
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //关闭启动页面窗口
            if (App.WindowsDic.ContainsKey("SplashWindow"))
            {
                // The entry stored under "SplashWindow" is closed through its own dispatcher.
                SplashWindow sw = App.WindowsDic["SplashWindow"] as SplashWindow;
                sw.Dispatcher.Invoke(() => sw.Close());
            }

            Show();
            // The TCP client is created on each load and stored in UniqueData; Loading then waits
            // on TCPClient.IsTCPServiceSuccess.
            UniqueData.tcpClient = new TCPClient();
            UniqueData.tcpClient.Start();

            Loading();
        }

        public async void Loading()
        {
            // The async lambda becomes an async void Action, so loadingTask completes at its first
            // await while the polling continues. No wait has a timeout: the overlay appears only
            // once the TCP service, the connection and a device with DeviceId above 0 are all
            // present, and it hides when InitDataStatus turns true.
            Task loadingTask = new Task(async () =>
            {
                while (!TCPClient.IsTCPServiceSuccess)
                {
                    await Task.Delay(100);
                }

                while (!UniqueData.IsConnected)
                {
                    await Task.Delay(100);
                }

                // A null device info and a DeviceId of 0 or less both keep the loop waiting.
                while (UniqueData.SelFDGDeviceInfo == null || UniqueData.SelFDGDeviceInfo?.DeviceId <= 0)
                {
                    await Task.Delay(100);
                }
                FLog.d("Show Loading");

                UpdateLoading(true);

                while (!LocalIndexViewModel.InitDataStatus)
                {
                    await Task.Delay(50);
                }

                UpdateLoading(false);
                FLog.d("Hide Loading");
            });
            loadingTask.Start();
        }

        public void UpdateLoading(bool IsOpen)
        {
            // Only IsOpen is set; Msg and Content keep their defaults.
            aggregator.UpdateLoading(new UpdateModel { IsOpen = IsOpen });
        }





        #region 回调返回处理

        //回调处理
        public bool CallbackDataReceive(IntPtr pData, uint Context)
        {
            // A null pointer is logged and still reported as success; every path returns true.
            if (pData == IntPtr.Zero)
            {
                FLog.d("xboxfilter callback error");
                return true;
            }
            // Copies the native PXBOX_DATA_ITEM into a managed struct; only its usbData bytes are
            // used, and they are logged as hex.
            PXBOX_DATA_ITEM xboxFilterData = (PXBOX_DATA_ITEM)Marshal.PtrToStructure(pData, typeof(PXBOX_DATA_ITEM));
            if (xboxFilterData.usbData != null)
            {
                string usbData = DataUtils.ByteToHexString(xboxFilterData.usbData);
                FLog.d("XInput Data:" + usbData);

            }

            return true;
        }
        #endregion


        private void OnClosed(object sender, EventArgs e)
        {
            // The cooler report and BLE shutdown run only when BS1ConfigViewModel.t is set;
            // runMode becomes null when oc is null.
            if (!(BS1ConfigViewModel.t is null))
            {
                DataReport.GetFDGCoolerInfo().runMode = BS1ConfigViewModel.oc?.DeviceMode.ToString();
                DataReport.GetFDGCoolerInfo().rgbMode = BS1ConfigViewModel.Input.RGBMode.ToString();
                DataReport.LannomexPostCoolerInfoEvent("退出");
                BLE_SPP.BLEClient.GetInstance().Close();
                BS1ConfigViewModel.Close = true;
            }
        }


        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            //键鼠的按键快捷键配置，会把焦点转为就绪
            FLog.d("MainWindow_Deactivated");
            // While the key edit window is open nothing is saved; otherwise every loss of focus
            // saves the flash config.
            if (GlbConstant.IsOpenKeyEditWindows)
            {
            }
            else
            {
                var configManager = BaseGamePadModel._configManager;
                configManager?.SaveFlashConfig();
            }
        }

        private void BS1InfoBoxToggleButton_Click(object sender, RoutedEventArgs e)
        {
            BS1InfoBoxPopup.IsOpen = true;
        }

        private void ClosePopup()
        {
            // Called before DragMove, so both settings popups close when the window is dragged.
            MainWindowViewModel.GetInstance().IsProductSettingPopupOpen = false;
            MainWindowViewModel.GetInstance().IsSoftwareSettingPopupOpen = false;
        }
    }
}
