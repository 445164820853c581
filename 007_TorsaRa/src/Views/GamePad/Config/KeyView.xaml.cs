/*
 * Code-behind for the key view; it only builds the element tree from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// KeyView.xaml 的交互逻辑
    /// </summary>
    public partial class KeyView : UserControl
    {
        public KeyView()
        {
            InitializeComponent();
        }
    }
}
