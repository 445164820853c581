/*
 * A user control that loads its XAML and provides a RadioButton_MouseEnter handler that changes no
 * state.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// TriggerK1View.xaml 交互逻辑
    /// </summary>
    public partial class TriggerK1View : UserControl
    {
        public TriggerK1View()
        {
            InitializeComponent();
        }

        private void RadioButton_MouseEnter(object sender, MouseEventArgs e)
        {

        }
    }
}
