/*
 * Shows its XAML with a freshly created KeyMenuViewModel as data context, one per constructed
 * view.
 */
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyMenuView.xaml 交互逻辑
    /// </summary>
    public partial class KeyMenuView : UserControl
    {
        public KeyMenuView()
        {
            InitializeComponent();
            this.DataContext = new KeyMenuViewModel();
        }

    }
}
