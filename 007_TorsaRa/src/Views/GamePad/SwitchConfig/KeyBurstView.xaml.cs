/*
 * Shows its XAML with a new KeyBurstViewModel as data context, so each constructed view gets its
 * own view model.
 */
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyBurstView.xaml 交互逻辑
    /// </summary>
    public partial class KeyBurstView : UserControl
    {
        public KeyBurstView()
        {
            InitializeComponent();
            this.DataContext = new KeyBurstViewModel();
        }
    }
}
