/*
 * Code-behind that only builds the control from its XAML; it holds no logic.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// LocalIndexView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalIndexView : UserControl
    {
        public LocalIndexView()
        {
            InitializeComponent();
        }
    }
}
