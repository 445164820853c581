/*
 * A user control whose code-behind only loads its XAML.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// NewBasicView.xaml 的交互逻辑
    /// </summary>
    public partial class NewBasicView : UserControl
    {
        public NewBasicView()
        {
            InitializeComponent();
        }
    }
}
