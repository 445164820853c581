/*
 * Code-behind whose constructor only loads the markup; the control holds no logic.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// UnConnectView.xaml 的交互逻辑
    /// </summary>
    public partial class UnConnectView : UserControl
    {
        public UnConnectView()
        {
            InitializeComponent();
        }
    }
}
