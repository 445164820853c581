/*
 * A toggle button that carries a bindable list of options in AvailableOptions and adds no behavior
 * of its own, leaving how the options appear to its default style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.GamePad;

public class DropDownButton : ToggleButton
{
    public static readonly DependencyProperty AvailableOptionsProperty = DependencyProperty.Register(
        nameof(AvailableOptions), typeof(System.Collections.IEnumerable), typeof(DropDownButton));

    public System.Collections.IEnumerable AvailableOptions
    {
        get { return (System.Collections.IEnumerable)GetValue(AvailableOptionsProperty); }
        set { SetValue(AvailableOptionsProperty, value); }
    }

    /// <summary>
    /// Keys the default style to this type, so WPF looks up a theme style for DropDownButton
    /// instead of the ToggleButton one.
    /// </summary>
    static DropDownButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton),
            new FrameworkPropertyMetadata(typeof(DropDownButton)));
    }
}
