/*
 * Code-behind for one of the page types that ConfigIndexView registers in its content region; the
 * constructor loads the XAML layout, and it also has plus and minus click handlers and a UCLoaded
 * handler for the control's load event.
 */
using TorsaRa.Common;
using TorsaRa.Common.Services.Protocol;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.GamePad.SwitchConfig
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
