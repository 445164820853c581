/*
 * Code-behind for one of the six page types that ConfigIndexView registers in its content region;
 * the constructor loads the XAML-defined layout, and the two click handlers are its button hooks.
 */
using TorsaRa.Common;
using TorsaRa.Common.Services.Protocol;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// BasicView.xaml 的交互逻辑
    /// </summary>
    public partial class BasicView : UserControl
    {
        public BasicView()
        {
            InitializeComponent();
        }

        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {
     
        }
        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
