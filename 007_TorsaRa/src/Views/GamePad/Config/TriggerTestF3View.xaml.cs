/*
 * Code-behind for the F3 trigger test view; it builds the element tree from its XAML and provides
 * plus and minus click handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// TriggerTestF3View.xaml 的交互逻辑
    /// </summary>
    public partial class TriggerTestF3View : UserControl
    {
        public TriggerTestF3View()
        {
            InitializeComponent();
        }



        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
