/*
 * Firmware upgrade window that closes from btnClose and opens a video tutorial link in the
 * browser. On closing, it notifies the view model if the DataContext is an FmUpgradeViewModel,
 * then removes the WCH ISP listener.
 */
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.Firmware;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace TorsaRa.Views.Firmware
{
    /// <summary>
    /// FmUpgradeView.xaml 的交互逻辑
    /// </summary>
    public partial class FmUpgradeView : Window
    {
        public FmUpgradeView()
        {
            InitializeComponent();

            // Every close path (this button, the title bar, Finish) runs OnWindowClosing, which
            // calls WchIspHelper.RemoveListen as the window goes.
            btnClose.Click += (s, e) =>
            {
                Close();
            };
        }
        private void Hyperlink_VideoTutorial_Click(object sender, RoutedEventArgs e)
        {
            Link.OpenInBrowser("http://data.vendor.example/api/web/link?u=1653966778");
        }
        private void OnWindowClosing(object sender, EventArgs e)
        {
            // A DataContext of another type or null skips only the view-model notice; RemoveListen
            // still runs.
            FmUpgradeViewModel upgradeViewModel = DataContext as FmUpgradeViewModel;
            if (upgradeViewModel != null)
            {
                upgradeViewModel.OnDialogClosed();
            }
            WchIspHelper.RemoveListen();
        }
    }
}
