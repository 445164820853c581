/*
 * Attached property that lets a binding move keyboard focus: when IsFocused changes to true on a
 * FrameworkElement, Focus() is called. Setting false does nothing, and since the callback runs
 * only on a change, focus is requested again only after the value goes false and then true.
 */
using System.Windows;

namespace TorsaRa.Common.Extensions
{
    public static class FocusExtension
    {
        public static readonly DependencyProperty IsFocusedProperty =
           DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension),
               new UIPropertyMetadata(false, OnIsFocusedChanged));
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement fe) return;
            if ((bool)e.NewValue) fe.Focus();
        }
    }
}
