/*
 * User control for status bar settings, with no code-behind logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// StatusBarSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StatusBarSettingView : UserControl
    {
        public StatusBarSettingView()
        {
            InitializeComponent();
        }
    }
}
