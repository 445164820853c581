/*
 * User control that loads its XAML layout and then sets a new KeyBurstViewModel as its data
 * context, so each instance binds to its own view model.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// KeyBurstView.xaml 的交互逻辑
    /// </summary>
    public partial class KeyBurstView : UserControl
    {
        public KeyBurstView()
        {
            InitializeComponent();
            this.DataContext =new ViewModels.GamePad.Config.KeyBurstViewModel();
        }
    }
}
