// Stand-in for Prism.Wpf's Prism.Mvvm.ViewModelLocator: the AutoWireViewModel attached property
// that sets a view's DataContext to its view model (see ViewModelLocationProvider).
using System.Windows;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator),
                new PropertyMetadata(null, (d, e) =>
                {
                    if (e.NewValue is bool wire && wire)
                        ViewModelLocationProvider.AutoWireViewModelChanged(d, (view, vm) => ((FrameworkElement)view).DataContext = vm);
                }));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        /// <summary>Wires a view that has no DataContext and no explicit AutoWireViewModel setting, as
        /// is done for the shell and for views made by navigation.</summary>
        internal static void AutowireIfUnset(object view)
        {
            if (view is FrameworkElement fe && fe.DataContext == null && GetAutoWireViewModel(fe) == null)
                SetAutoWireViewModel(fe, true);
        }
    }
}
