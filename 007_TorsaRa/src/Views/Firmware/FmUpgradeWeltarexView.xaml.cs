using TorsaRa.Common.FmUpgrade;
using LibCommon.Utils;
using System.Windows;

namespace TorsaRa.Views.Firmware
{
    /// <summary>
    /// FmUpgradeWeltarexView.xaml 的交互逻辑
    /// </summary>
    public partial class FmUpgradeWeltarexView : Window
    {
        public FmUpgradeWeltarexView()
        {
            InitializeComponent();
            this.btnClose.Click += (s, e) =>
            {
                this.Close();
                // Stops weltarexProcess after the window closes; when none was started, null skips the
                // call.
                CommonUtils.weltarexProcess?.Kill();

            };
        }



    }
}
