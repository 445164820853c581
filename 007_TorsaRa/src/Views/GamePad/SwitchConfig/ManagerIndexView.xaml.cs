/*
 * A user control whose code-behind only loads its XAML and keeps no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// ManagerIndexView.xaml 交互逻辑
    /// </summary>
    public partial class ManagerIndexView : UserControl
    {
        public ManagerIndexView()
        {
            InitializeComponent();
        }
    }
}
