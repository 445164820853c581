using LibCommon.Services.Driver;
using TorsaRa.ViewModels;
using LibCommon.Utils;
using System;
using System.Windows;

namespace TorsaRa.Views.Firmware
{
    /// <summary>
    /// FmUpgradeSwView.xaml 的交互逻辑
    /// </summary>
    public partial class FmUpgradeSwView : Window
    {
        public FmUpgradeSwView()
        {
            InitializeComponent();
            this.btnClose.Click += (s, e) =>
            {
                MainWindowViewModel.fmSwUpgradeView = null;
                this.Close();
            };
        }
        private void OnWindowClosing(object sender, EventArgs e)
        {
            // Runs on every close path, so ISP listening stops and the closed window is not shown
            // again even without the button.
            MainWindowViewModel.fmSwUpgradeView = null;
            WchIspHelper.RemoveListen();
        }


    }
}
