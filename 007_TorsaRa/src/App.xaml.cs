/*
 * Startup and shutdown logic for a Prism WPF application. OnStartup starts background config
 * migration and log setup, shows a splash image unless the no_service argument is passed, kills
 * other copies of the app's processes, applies the saved language, hooks the global exception
 * handlers and then calls base.OnStartup. Prism's base startup then runs RegisterTypes, resolves
 * MainWindow through CreateShell and calls OnInitialized. OnInitialized may show the splash
 * advert, configures the shell's view model and hides the window for command-line launches. Static
 * fields such as IsAutoRun and WindowsDic are shared with MainWindow, and each global exception
 * handler logs the error and stops the gamepad listeners.
 */
using TorsaRa.Common;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views;
using LibCommon.Model;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using Microsoft.Toolkit.Uwp.Notifications;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Util.LevelLogger;

namespace TorsaRa
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Short language code read from the ini in OnStartup; an empty value becomes "zh" before
        /// ChangeCulture sees it.
        /// </summary>
        public static string lang;
        /// <summary>
        /// Set by OnStartup when any command-line argument is given; OnInitialized and
        /// MainWindow.Window_Initialized read it to keep the window hidden.
        /// </summary>
        public static bool IsAutoRun = false;
        //记录是否需要关闭进入界面
        public static Dictionary<string, object> WindowsDic = new Dictionary<string, object>();

        /// <summary>
        /// Set only when the splash branch of OnStartup runs; OnInitialized shows the advert dialog
        /// only when this is true and IsAutoRun is false.
        /// </summary>
        private bool showSplashAdvertise = false;
        private ThemeModel themeModel;

        /// <summary>
        /// Resolving through the container lets Prism inject MainWindow's constructor arguments,
        /// the event aggregator and the singleton dialog host service registered below.
        /// </summary>
        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        /// <summary>
        /// Registers what the app resolves by interface or by name: the dialog host service, the
        /// pages navigated to in the main, screen and config regions, and the dialog-host views.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as a singleton, so every resolve, including MainWindow's constructor,
            // gets the same DialogHostService instance.
            containerRegistry.RegisterSingleton<Common.Services.IDialogHostService, Common.Services.DialogHostService>();

            // MainViewRegion
            containerRegistry.RegisterForNavigation<Views.GamePad.UnConnectView, ViewModels.GamePad.UnConnectViewModel>();
            // When no name is given, Prism uses the view's class name as its navigation key, so
            // renaming one of these classes changes the string that regions must navigate to.
            containerRegistry.RegisterForNavigation<Views.GamePad.UnConnectView2, ViewModels.GamePad.UnConnectViewModel2>();
            containerRegistry.RegisterForNavigation<Views.GamePad.UnConDetailView, ViewModels.GamePad.UnConDetailViewModel>();
            containerRegistry.RegisterForNavigation<Views.GamePad.LocalIndexView, ViewModels.GamePad.LocalIndexViewModel>();
            containerRegistry.RegisterForNavigation<Views.GamePad.GamePadIndexView, ViewModels.GamePad.GamePadIndexViewModel>();
            containerRegistry.RegisterForNavigation<Views.GamePad.AutoTriggerView, ViewModels.GamePad.AutoTriggerViewModel>();
            containerRegistry.RegisterForNavigation<Views.GamePad.BS1Config, ViewModels.bs1.BS1ConfigViewModel>();
            containerRegistry.RegisterForNavigation<Views.Screen.ScreenIndexView, ViewModels.Screen.ScreenIndexViewModel>();
            containerRegistry.RegisterForNavigation<Views.bs1.BS1ConnectView>();
            containerRegistry.RegisterForNavigation<Views.UCView, ViewModels.UCViewModel>();
            // Both find their view model by name; the menu bar names the shop "ShopView", PrismManager "ShopMall".
            containerRegistry.RegisterForNavigation<Views.GamePad.GamepadTestView>();
            containerRegistry.RegisterForNavigation<Views.ShopMall>("ShopView");
            containerRegistry.RegisterForNavigation<Views.ShopMall>();

            // ScreenMainViewRegion
            containerRegistry.RegisterForNavigation<Views.Screen.AnimationSettingView, ViewModels.Screen.AnimationSettingViewModel>();
            containerRegistry.RegisterForNavigation<Views.Screen.AnimationListView, ViewModels.Screen.AnimationListViewModel>();
            containerRegistry.RegisterForNavigation<Views.Screen.AnimationDetailView, ViewModels.Screen.AnimationDetailViewModel>();
            containerRegistry.RegisterForNavigation<Views.Screen.MyAnimationView, ViewModels.Screen.MyAnimationViewModel>();
            containerRegistry.RegisterForNavigation<Views.Screen.StandbySettingView, ViewModels.Screen.StandbySettingViewModel>();
            containerRegistry.RegisterForNavigation<Views.Screen.StatusBarSettingView, ViewModels.Screen.StatusBarSettingViewModel>();

            // ConfigManagerRegionName (the config window's pages; the key detail window registers its own)
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.KeyView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.JoystickView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.MotionView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.TriggerView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.BasicView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.TriggerTestF3View>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.ManagerIndexView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.ConfigHomeView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.CommonBasicView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.NewBasicView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.JoystickDisplay>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.TriggerK1View>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.TriggerLinearView>();
            containerRegistry.RegisterForNavigation<Views.GamePad.Config.KeyHomeView>();

            // Shown in the DialogHost by DialogHostService.ShowDialog
            containerRegistry.RegisterDialog<Views.Dialog.MsgView>("MsgView");
            containerRegistry.RegisterDialog<Views.Dialog.ModalView>("ModalView");
        }

        /// <summary>
        /// The order matters here. Culture and exception handlers are set before base.OnStartup, so
        /// the shell is built under the chosen culture with the handlers in place. The splash
        /// closes only after base.OnStartup returns, by which time OnInitialized has run.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs on the thread pool and is never awaited, so migration, temp-file cleanup and
            // the log switches proceed alongside the rest of startup and may finish after the main
            // window appears.
            Task.Run(() =>
            {
                TorsaRa.Common.Config.Local.LocalGameConfig localGameConfig = LocalGameConfig.getInstance();
                ConfigMigrate configMigrate = new ConfigMigrate();
                configMigrate.MigrateConfigs();

                AppService.ClearTmpFile();

                DataReport.LannomexPostEvent("启动");

                // An empty Log/IsOpen entry counts as "false"; any other value must be text that
                // bool.Parse accepts, such as "true" or "False".
                var isLannomexPCSync = CommonLocalSetting.getInstance().ReadIni("Log", "IsOpen");
                if (string.IsNullOrEmpty(isLannomexPCSync))
                {
                    isLannomexPCSync = "false";
                }
                bool isLannomexPCIsOpen = bool.Parse(isLannomexPCSync);

                #region 日志功能

                // The same flag switches both FLog and LevelController on or off.
                FLog.setLog(isLannomexPCIsOpen);
                LevelController.Enable = isLannomexPCIsOpen;
                #endregion
            });

            // Any command-line argument sets IsAutoRun, so an argument-started launch hides its
            // window and skips the advert.
            if (e.Args.Length != 0) IsAutoRun = true;

            // Read before the branch, but only its ResName is used, as the splash image.
            var advertiseCollection = AdvertiseCollection.ReadCache();
            SplashScreen splash = null;
            // Passing no_service skips the splash image, the service installation and the advert
            // wait, so showSplashAdvertise stays false and splash stays null.
            if (!e.Args.Contains("no_service"))
            {
                splash = SplashScreenUtil.Create(advertiseCollection.ResName, true);
                // Show(false) turns off auto-close, so the image stays up until the explicit Close
                // at the end of OnStartup.
                splash.Show(false);

                //通过sc安装系统服务
                WindowsServiceHelper.InstallServiceSC("FDGMonitorService");

                // Its result decides in OnInitialized whether the advert dialog is shown.
                showSplashAdvertise = ViewModels.Dialog.Windwos.SplashAdvertiseViewModel.WaitAndLoadAdvertise();
                FLog.d("showSplashAdvertise:" + showSplashAdvertise);
            }

            // The current process id is passed so StopProcess skips this instance, even though its
            // own name contains "TorsaRa".
            int currentprocessId = System.Diagnostics.Process.GetCurrentProcess().Id;

            // Each call kills at most one other process whose name contains the given text.
            StopProcess("TorsaRa", currentprocessId);
            StopProcess("LannomexPcSpace", currentprocessId);//效率模式开机启动的 旧进程

            ThemeModel = ThemeUtils.GetThemeInfo();

            lang = CommonLocalSetting.getInstance().ReadIni("Language", "lang");
            if (string.IsNullOrEmpty(lang))
            {
                lang = "zh";
            }

            // OnStartup runs on the UI thread, so ChangeCulture sets the culture of the thread
            // that later builds the views.
            ChangeCulture(lang);

            // Hooked before base.OnStartup, so the handlers are in place before any view is
            // created.
            RegisterEvents();
            base.OnStartup(e);

            // splash is null when no_service was passed; a zero fade time closes the image at
            // once.
            splash?.Close(TimeSpan.FromMilliseconds(0));//在程序完全启动后关闭启动图
        }

        /// <summary>
        /// Holds the theme info that OnStartup reads from ThemeUtils.GetThemeInfo.
        /// </summary>
        public ThemeModel ThemeModel
        {
            get => themeModel;
            set => themeModel = value;
        }

        /// <summary>
        /// 初始化完成后执行
        /// </summary>
        protected override void OnInitialized()
        {
            // Runs after Prism has created the shell and set it as Current.MainWindow. A failure
            // while opening the advert is logged, and startup continues.
            try
            {
                if (showSplashAdvertise && !IsAutoRun)
                    ViewModels.MainWindowViewModel.GetInstance().ShowSplashAdvertiseDialog();
            }
            catch (Exception)
            {
                FLog.d("启动图异常！");
            }


            // If the shell's view model implements IConfigureService, it is configured here,
            // before base.OnInitialized, which in Prism shows the main window.
            if (Current.MainWindow.DataContext is IConfigureService service)
                service.Configure();
            base.OnInitialized();

            // Command-line launches hide the window right after base.OnInitialized shows it, and
            // the process keeps running with no visible window.
            if (IsAutoRun)
            {
                HideMainWindow();
            }
        }

        /// <summary>
        /// Maps the short code to a culture name: for example, "tw" becomes zh-TW and "jp" becomes
        /// ja-JP. Any unknown code falls back to the current culture's name. Both the culture and
        /// the UI culture of the calling thread are set, and DataReport receives the short code,
        /// not the culture name.
        /// </summary>
        public void ChangeCulture(string lang)
        {
            string social = "";
            switch (lang)
            {
                case "zh":
                    social = "zh-CN";
                    break;
                case "en":
                    social = "en-US";
                    break;
                case "ko":
                    social = "ko-KR";
                    break;
                case "tw":
                    social = "zh-TW";
                    break;
                case "jp":
                    social = "ja-JP";
                    break;
                case "ru":
                    social = "ru";
                    break;
                case "pt":
                    social = "pt-PT";
                    break;
                case "es":
                    //西班牙语
                    social = "es-ES";
                    break;
                default:
                    social = CultureInfo.CurrentCulture.Name;
                    break;
            }
            Thread.CurrentThread.CurrentCulture = new CultureInfo(social);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(social);
            DataReport.mCurrentLanguage = lang;
        }

        public static Common.Model.Game.GameConfig SelGameConfig { get; set; }
        /// <summary>
        /// Hide keeps the window and the process alive, unlike Close; OnInitialized uses it for
        /// command-line launches.
        /// </summary>
        public static void HideMainWindow()
        {
            Application.Current.MainWindow.Hide();
        }


        #region 事件监听

        /// <summary>
        /// 事件监听
        /// </summary>
        private void RegisterEvents()
        {
            // Three hooks cover task exceptions that nobody observed, exceptions on the UI
            // dispatcher and exceptions on any other thread; each one ends in HandleException.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        #endregion

        /// <summary>
        /// 退出程序
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            // Stops the ISP listener and both gamepad listeners before Prism's own exit handling
            // runs.
            FLog.d("exit");
            WchIspHelper.RemoveListen();
            GamepadNativeDataService.StopListen();
            GamepadNativeDataService.StopMappingListen();
            base.OnExit(e);
        }

        /// <summary>
        /// 关闭指定进程,处理FDGUSB进程挤占
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="currentProcessId"></param>
        public static void StopProcess(String processName, int currentProcessId)
        {
            // Matching uses a substring of the process name with ".exe" removed, so "TorsaRa.exe"
            // and "TorsaRa" match the same processes. Any exception, for example from Kill, is
            // logged and ends the search.
            try
            {
                Process[] processes = Process.GetProcesses();
                // The gamepad listener is stopped before any kill, even when no process matches.
                GamepadNativeDataService.StopListen();

                //遍历进程集合
                foreach (Process process in processes)
                {
                    //找到软件的进程
                    if (process.ProcessName.Contains(processName.Replace(".exe", "")))
                    {
                        //判断ID是否为当前进程，不是就关闭，是就跳过
                        if (currentProcessId == process.Id)
                        {
                            continue;
                        }
                        //关闭进程
                        process.Kill();
                        // Leaving the loop here means only the first matching process other than
                        // the current one is killed per call.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
        }

        /// <summary>
        /// Adds one inbound allow rule per UDP port, 7777 and then 7778, under the same rule name.
        /// A failure on one port is logged, and the next port is still tried.
        /// </summary>
        private void ConfigFirewallRule()
        {
            string ruleName = "LannomexServiceAppRule";
            string protocol = "udp";
            string[] ports = { "7777" ,"7778"}; 

            foreach (string port in ports)
            {
                try
                {
                    RunNetshCommand(ruleName, protocol, port);
                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                }
            }
        }

        private void RunNetshCommand(string ruleName, string protocol, string port)
        {
            // Only the rule name is quoted, so the protocol and port values must not contain
            // spaces.
            string command = $"advfirewall firewall add rule name=\"{ruleName}\" dir=in action=allow protocol={protocol} localport={port}";

            // Asks for the runas verb and a hidden window when starting netsh.
            var process = new ProcessStartInfo("netsh", command)
            {
                Verb = "runas",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            using (var p = Process.Start(process))
            {
                // Blocks the calling thread until netsh exits, so the rules are added one after
                // another.
                p.WaitForExit();
            }
        }

        #region 程序异常捕获和处理


        /// <summary>
        /// Task线程内未捕获异常处理事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The finally block stops both gamepad listeners whether or not logging succeeded.
            try
            {
                Exception ex = e.Exception;
                if (ex != null)
                {
                    HandleException(ex);
                }
            }
            catch (Exception ex)
            {
                // A failure while logging is passed to HandleException again, and its message and
                // stack trace are also written to FLog.
                HandleException(ex);
                FLog.d("UnhandledException exit message:" + ex.Message);
                FLog.d("UnhandledException exit StackTrace:" + ex.StackTrace);
            }
            finally
            {
                GamepadNativeDataService.StopListen();
                GamepadNativeDataService.StopMappingListen();
            }
        }

        /// <summary>
        /// 非UI线程未捕获异常处理事件(例如自己创建的一个子线程)
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject can be any object; anything that is not an Exception is skipped,
                // but the finally steps still run.
                Exception ex = e.ExceptionObject as Exception;
                if (ex != null)
                {

                    HandleException(ex);
                }
            }

            catch (Exception ex)
            {
                HandleException(ex);
                FLog.d("UnhandledException exit message:" + ex.Message);
                FLog.d("UnhandledException exit StackTrace:" + ex.StackTrace);
            }
            finally
            {
                FLog.d("UnhandledException exit2");

                GamepadNativeDataService.StopListen();
                GamepadNativeDataService.StopMappingListen();
            }
        }

        /// <summary>
        /// 未在非主界面捕获的异常处理事件（例如在新线程中创建了一个新的界面，以此新跳出来的界面中触发的异常会在此捕获）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // e.Handled is left false, so WPF goes on treating the exception as unhandled
                // after it has been logged.
                HandleException(e.Exception);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                GamepadNativeDataService.StopListen();
                GamepadNativeDataService.StopMappingListen();
            }
        }
        /// <summary>
        /// 处理抓取到的异常
        /// </summary>
        /// <param name="e"></param>
        private static void HandleException(Exception  e)
        {
            // Writes the exception to the local log and then sends it to the server; StopProcess
            // and ConfigFirewallRule make the same two calls directly.
            FLog.LogException(e);
            ALiErrLogUtils.SendLogToServer(e);
        }
        #endregion
    }
}
