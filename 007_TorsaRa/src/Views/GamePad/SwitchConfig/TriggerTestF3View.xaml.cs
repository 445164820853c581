/*
 * Code-behind for the page that ConfigIndexView registers in its region and reaches by type name
 * from ButtonClick; the constructor loads the XAML layout, and the plus and minus handlers are its
 * button hooks.
 */
using System.Windows;
using System.Windows.Controls;
using TorsaRa.Common;
using TorsaRa.Common.Services.Protocol;

namespace TorsaRa.Views.GamePad.SwitchConfig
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
