/*
 * A user control whose code-behind only loads its XAML and holds no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyHomeView.xaml 交互逻辑
    /// </summary>
    public partial class KeyHomeView : UserControl
    {
        public KeyHomeView()
        {
            InitializeComponent();
        }

    }
}
