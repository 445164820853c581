/*
 * Code-behind for the key menu view; it builds the XAML and gives each instance its own new
 * KeyMenuViewModel as data context.
 */
using TorsaRa.ViewModels.GamePad.Config;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// KeyMenuView.xaml 的交互逻辑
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
