/*
 * Shows its XAML with a new KeyMacroViewModel as data context. Its two NumberValidationTextBox
 * overloads share one name and differ only in event-argument type, one taking text composition
 * input and one taking text changes.
 */
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyMacroView.xaml 交互逻辑
    /// </summary>
    public partial class KeyMacroView : UserControl
    {
        public KeyMacroView()
        {
            InitializeComponent();
            this.DataContext = new KeyMacroViewModel();
        }
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
        }
        private void NumberValidationTextBox(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;

        }

    }
}
