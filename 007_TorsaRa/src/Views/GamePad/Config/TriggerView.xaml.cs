/*
 * Code-behind for the trigger view; it builds the element tree from its XAML and provides plus,
 * minus and loaded handlers. The alias ties Thickness to the WPF type.
 */
using System.Windows;
using System.Windows.Controls;
using Thickness = System.Windows.Thickness;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// TriggerView.xaml 的交互逻辑
    /// </summary>
    public partial class TriggerView : UserControl
    {
        public TriggerView()
        {
            InitializeComponent();
        }

        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UCLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
