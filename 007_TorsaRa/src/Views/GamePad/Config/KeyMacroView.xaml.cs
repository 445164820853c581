/*
 * Code-behind for the macro key view; it builds the XAML and gives each instance its own new
 * KeyMacroViewModel as data context. It declares two NumberValidationTextBox overloads: one takes
 * text-composition input and the other takes text-changed events, so XAML can attach the same name
 * to either kind of text box event.
 */
using TorsaRa.Common.Lib;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.GamePad.Config;
using LibCommon.Enums;
using LibCommon.Model;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// KeyMacroView.xaml 的交互逻辑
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
     
        private void NumberValidationTextBox(object sender,System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
        }
    }
}
