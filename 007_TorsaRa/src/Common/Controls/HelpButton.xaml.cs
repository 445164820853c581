/*
 * Help button whose click toggles MyPopup open or shut. It shows ToolTipText, which its markup
 * reads through a DataContext set to the control itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Common.Controls
{
    public partial class HelpButton : UserControl
    {
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(HelpButton), new PropertyMetadata(null));

        public HelpButton()
        {
            InitializeComponent();
            // Makes the control its own binding source, so bindings inside it resolve ToolTipText
            // without naming an element.
            DataContext = this;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        private void ShowPopupButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the popup, so a second click closes it.
            MyPopup.IsOpen = !MyPopup.IsOpen;
        }
    }
}
