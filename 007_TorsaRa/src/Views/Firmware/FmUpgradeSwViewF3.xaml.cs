/*
 * Firmware-upgrade window whose close button clears the shared MainWindowViewModel.fmSwUpgradeView
 * reference and then closes the window.
 */
using TorsaRa.Common.FmUpgrade;
using TorsaRa.ViewModels;
using LibCommon.Utils;
using System.Windows;

namespace TorsaRa.Views.Firmware
{
    /// <summary>
    /// FmUpgradeSwViewF3.xaml 的交互逻辑
    /// </summary>
    public partial class FmUpgradeSwViewF3 : Window
    {
        public FmUpgradeSwViewF3()
        {
            InitializeComponent();
            this.btnClose.Click += (s, e) =>
            {
                // Cleared before Close so the shared static no longer points at this window once
                // it is gone.
                MainWindowViewModel.fmSwUpgradeView = null;
                this.Close();
            };
        }

    }
}
