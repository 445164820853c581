/*
 * Code-behind that only builds the control from its markup; no logic here.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// UnConnectView2.xaml 的交互逻辑
    /// </summary>
    public partial class UnConnectView2 : UserControl
    {
        public UnConnectView2()
        {
            InitializeComponent();
        }
    }
}
