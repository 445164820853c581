/*
 * A user control whose code-behind only loads its XAML.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyView.xaml 交互逻辑
    /// </summary>
    public partial class KeyView : UserControl
    {
        public KeyView()
        {
            InitializeComponent();

        }
    }
}
