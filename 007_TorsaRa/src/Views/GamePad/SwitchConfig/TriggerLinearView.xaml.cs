/*
 * A user control that loads its XAML and provides BtnPlus_Click, BtnMinus_Click and UCLoaded as
 * routed-event handlers. None of these handlers keeps state in the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// TriggerLinearView.xaml 的交互逻辑
    /// </summary>
    public partial class TriggerLinearView : UserControl
    {
        public TriggerLinearView()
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
