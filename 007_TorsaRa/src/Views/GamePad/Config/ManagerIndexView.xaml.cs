/*
 * Code-behind for the manager index view; it only builds the element tree from its XAML.
 */
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// ManagerIndexView.xaml 的交互逻辑
    /// </summary>
    public partial class ManagerIndexView : UserControl
    {
        public ManagerIndexView()
        {
            InitializeComponent();
        }
    }
}
