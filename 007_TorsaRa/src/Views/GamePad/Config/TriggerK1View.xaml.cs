using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// TriggerK1View.xaml 的交互逻辑
    /// </summary>
    public partial class TriggerK1View : UserControl
    {
        public TriggerK1View()
        {
            // No DataContext is set, so bindings use the inherited one.
            InitializeComponent();
        }

        /// <summary>
        /// 单选框鼠标触碰事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_MouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
