using LibCommon.Services.Driver;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.Firmware;
using LibCommon.Utils;
using System;
using System.Windows;

namespace TorsaRa.Views.Firmware
{
    /// <summary>
    /// FmUpgradeComSwView.xaml 的交互逻辑
    /// </summary>
    public partial class FmUpgradeComSwView : Window
    {
        public FmUpgradeComSwView()
        {
            InitializeComponent();
            this.btnClose.Click += (s, e) =>
            {
                Close();
            };
        }

        private void OnWindowClosing(object sender, EventArgs e)
        {
            ClosedWindow();
        }

        /// <summary>
        /// Run by window closing, whatever closes it (the close button, the title bar, the view
        /// model's CloseRequest); clears the static view reference, upgrade flags and ISP listening.
        /// </summary>
        public void ClosedWindow()
        {
            MainWindowViewModel.fmComSwUpgradeView = null;
            Common.DataManager.UniqueData.IsFirmwareUpdating = false;
            FmUpgradeSwViewModel.IsFoundDevice = false;
            WchIspHelper.RemoveListen();
        }

    }
}
