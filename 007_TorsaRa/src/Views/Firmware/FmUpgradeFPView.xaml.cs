/*
 * Firmware-upgrade window whose only code-behind wiring is its close button, which just closes the
 * window with no further cleanup.
 */
using TorsaRa.Common.FmUpgrade;
using LibCommon.Utils;
using System.Windows;

namespace TorsaRa.Views.Firmware
{
    /// <summary>
    /// FmUpgradeFPView.xaml 的交互逻辑
    /// </summary>
    public partial class FmUpgradeFPView : Window
    {
        public FmUpgradeFPView()
        {
            InitializeComponent();
            this.btnClose.Click += (s, e) =>
            {
                this.Close();
            };
        }
    }
}
