/*
 * Code-behind for the key home view; it only builds the element tree from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// KeyHomeView.xaml 的交互逻辑
    /// </summary>
    public partial class KeyHomeView : UserControl
    {
        public KeyHomeView()
        {
            InitializeComponent();
        }
    }
}
