/*
 * Window code-behind that loads its XAML and wires two buttons: btnClose closes the window and
 * btnMin minimizes it.
 */
using TorsaRa.ViewModels.Dialog;
using System.Windows;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// AppUpgradeView.xaml 的交互逻辑
    /// </summary>
    public partial class AppUpgradeView : Window
    {
        public AppUpgradeView()
        {
            InitializeComponent();

            btnClose.Click += (s, e) =>
            {
                this.Close();
            };

            btnMin.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };
        }

    }
}
