/*
 * Code-behind of the splash window, which only loads its XAML; MainWindow closes it through
 * App.WindowsDic.
 */
using System.Windows;


namespace TorsaRa.Views
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
