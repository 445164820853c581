/*
 * Hover help mark like HelpMark, but its text comes from the bindable HelpText dependency
 * property. The popup opens when the pointer enters and closes when it leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Common.Controls
{
    public partial class HelpMarkEx : UserControl
    {
        // 依赖属性 HelpText
        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText", typeof(string), typeof(HelpMarkEx), new PropertyMetadata(string.Empty));

        public HelpMarkEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so a bound text element shows nothing
        /// until a value is set.
        /// </summary>
        public string HelpText
        {
            get => (string)GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        /// <summary>
        /// Opens the description on hover. It is paired with MouseLeave, so the popup only stays up
        /// while the pointer is over the mark.
        /// </summary>
        private void MouseEnter(object sender, MouseEventArgs e)
        {
            HelpMarkDescription.IsOpen = true;
        }

        private void MouseLeave(object sender, MouseEventArgs e)
        {
            HelpMarkDescription.IsOpen = false;
        }
    }
}
