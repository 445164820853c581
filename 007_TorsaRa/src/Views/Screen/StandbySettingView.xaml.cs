/*
 * User control for standby settings, with no code-behind logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// StandbySettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StandbySettingView : UserControl
    {
        public StandbySettingView()
        {
            InitializeComponent();
        }
    }
}
