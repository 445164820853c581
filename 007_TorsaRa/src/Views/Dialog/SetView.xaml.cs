/*
 * Settings window that loads each stored value into its control before subscribing to that
 * control's change events, so only user changes are written back. Language, close behaviour and
 * log state go to the local ini file. Autostart goes through AppService and is read back from the
 * current user's Run registry key. Choosing the close behaviour also updates the main view model's
 * tray flag at once.
 */
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.Dialog;
using LibCommon.Utils;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// SetView.xaml 的交互逻辑
    /// </summary>
    public partial class SetView : Window
    {
        /// <summary>
        /// Settings window: language, close-to-tray, autostart and logging, written where the app reads them.
        /// </summary>
        public SetView()
        {
            InitializeComponent();

            btnClose.Click +=async (s, e) =>
            {
                this.Close();
            };

            // The settings the app reads at start (App.OnStartup, MainWindowViewModel, the close button).
            LanguageBox.SelectedValue = App.lang;
            // The handler is attached after SelectedValue is set, so the initial selection does
            // not rewrite the ini entry.
            LanguageBox.SelectionChanged += (s, e) =>
                CommonLocalSetting.getInstance().WriteIni("Language", "lang", (string)LanguageBox.SelectedValue);

            // Any CloseType other than "0", including a missing entry, shows the exit option as
            // checked.
            bool toTray = CommonLocalSetting.getInstance().ReadIni("Common", "CloseType") == "0";
            CloseToTray.IsChecked = toTray;
            CloseToExit.IsChecked = !toTray;
            CloseToTray.Checked += (s, e) => SetCloseType(true);
            CloseToExit.Checked += (s, e) => SetCloseType(false);

            AutoStartBox.IsChecked = Registry.CurrentUser.OpenSubKey(RunKey)?.GetValue(AppName) != null;
            // Click fires only on user clicks, not on the programmatic IsChecked assignment above,
            // and arrives after the box has already toggled.
            AutoStartBox.Click += (s, e) =>
            {
                // When the registry change fails, the box is toggled back so it still matches the
                // actual autostart state.
                if (!AppService.SetSelfStartingNew(AppName, AutoStartBox.IsChecked == true))
                    AutoStartBox.IsChecked = !AutoStartBox.IsChecked;
            };

            // A missing or unparsable value leaves isLogOpen false, so logging shows as off.
            bool.TryParse(CommonLocalSetting.getInstance().ReadIni("Log", "IsOpen"), out bool isLogOpen);
            LogBox.IsChecked = isLogOpen;
        }

        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string AppName = "TorsaRa";

        /// <summary>CloseType "0" hides the window to the tray on close, so the tray icon shows with it.</summary>
        private static void SetCloseType(bool toTray)
        {
            CommonLocalSetting.getInstance().WriteIni("Common", "CloseType", toTray ? "0" : "1");
            MainWindowViewModel.GetInstance().IsShowTray = toTray;
        }

        private void OpenDialogLog(object sender, RoutedEventArgs e)
        {
            // One toggle updates three places in order: the ini entry for the next start, FLog,
            // and the level logger.
            bool isOpen = LogBox.IsChecked == true;
            CommonLocalSetting.getInstance().WriteIni("Log", "IsOpen", isOpen.ToString());
            FLog.setLog(isOpen);
            Util.LevelLogger.LevelController.Enable = isOpen;
        }
    }
}
