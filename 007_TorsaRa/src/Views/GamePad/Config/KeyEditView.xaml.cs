/*
 * Code-behind for the key editing view; it builds the XAML and gives each instance its own new
 * KeyEditViewModel as data context.
 */
using TorsaRa.ViewModels.GamePad.Config;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// KeyEditView.xaml 的交互逻辑
    /// </summary>
    public partial class KeyEditView : UserControl
    {
        public KeyEditView()
        {
            InitializeComponent();
            this.DataContext = new KeyEditViewModel(); 
        }
    }
}
