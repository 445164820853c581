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
                this.Close();
            };
        }
        private void OnWindowClosing(object sender, EventArgs e)
        {
            // Runs on every close path, the close button's too, so ISP listening stops and the
            // closed window is not shown again.
            MainWindowViewModel.fmSwUpgradeView = null;
            WchIspHelper.RemoveListen();
        }


    }
}
