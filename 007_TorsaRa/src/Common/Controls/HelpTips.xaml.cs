/*
 * Templated help control: a button in the template toggles IsOpen, and a click inside the popup
 * that misses its content closes it. OnApplyTemplate looks up PART_Button and PART_Popup and hooks
 * their events, skipping any part the template lacks. IsOpen is a plain dependency property that
 * the template is expected to bind the popup to. Text supplies the button caption and defaults to
 * "?".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Common.Controls
{
    /// <summary>
    /// Declares the two named parts OnApplyTemplate looks up, so templates know which names the
    /// control expects.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class HelpTips : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(HelpTips), new PropertyMetadata("?"));

        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText", typeof(string), typeof(HelpTips), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(HelpTips), new PropertyMetadata(false));

        /// <summary>
        /// Makes the control pick up the default style keyed on HelpTips, which has to supply the
        /// template with the named parts.
        /// </summary>
        static HelpTips()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HelpTips), new FrameworkPropertyMetadata(typeof(HelpTips)));
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string HelpText
        {
            get => (string)GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// Hooks the parts only when they are present with the right type. A missing part leaves
        /// that behaviour off instead of throwing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var button = GetTemplateChild("PART_Button") as Button;
            if (button != null)
            {
                button.Click += Button_Click;
            }

            var popup = GetTemplateChild("PART_Popup") as Popup;
            if (popup != null)
            {
                popup.PreviewMouseLeftButtonDown += Popup_PreviewMouseLeftButtonDown;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsOpen = !IsOpen;
        }

        private void Popup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the popup only if it is open and its child is not under the pointer. If the
            // sender is not a Popup the check yields null, which is not true, so nothing changes.
            if (IsOpen && !(sender as Popup)?.Child.IsMouseOver == true)
            {
                IsOpen = false;
            }
        }
    }
}
