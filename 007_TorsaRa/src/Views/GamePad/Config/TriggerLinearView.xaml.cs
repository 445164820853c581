/*
 * Code-behind for the linear trigger view; it builds the element tree from its XAML and provides
 * plus, minus and loaded handlers. No data context is set here, so bindings use one from the
 * markup or the parent element.
 */
using TorsaRa.ViewModels.GamePad;
using TorsaRa.ViewModels.GamePad.Config;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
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
