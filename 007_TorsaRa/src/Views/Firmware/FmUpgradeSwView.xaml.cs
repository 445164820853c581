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
                // Only the close button clears fmSwUpgradeView; other close paths leave it set.
                MainWindowViewModel.fmSwUpgradeView = null;
                this.Close();
            };
        }
        private void OnWindowClosing(object sender, EventArgs e)
        {
            // Runs on every close path, so ISP listening stops even without the button.
            WchIspHelper.RemoveListen();
        }


    }
}
