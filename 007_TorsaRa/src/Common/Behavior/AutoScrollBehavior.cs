/*
 * When items are added to the ItemsSource of the ItemsControl this behavior is attached to, the
 * first ScrollViewer found in the control's visual tree is scrolled to the bottom. The
 * CollectionChanged subscription is made once, in OnAttached. The ScrollViewer is searched for
 * again on every Add rather than being cached.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace TorsaRa.Common.Behavior
{
    /// <summary>
    /// Scrolls the items control to the bottom whenever items are added.
    /// </summary>
    public class AutoScrollBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            ItemsControl itemsControl = AssociatedObject;
            // If ItemsSource is null or does not raise change notifications at attach time,
            // nothing is subscribed, and a later change of ItemsSource is never picked up.
            if (itemsControl.ItemsSource is not INotifyCollectionChanged notifyCollection) return;
            notifyCollection.CollectionChanged += (s, e) =>
            {
                if (e.Action != NotifyCollectionChangedAction.Add) return;
                if (GetDescendantByType(itemsControl, typeof(ScrollViewer)) is ScrollViewer scrollViewer)
                {
                    scrollViewer.ScrollToBottom();
                }
            };
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first element whose exact runtime type
        /// equals type, so a subclass of ScrollViewer would not match; returns null when nothing
        /// matches.
        /// </summary>
        public static DependencyObject GetDescendantByType(DependencyObject element, System.Type type)
        {
            if (element == null) return null;
            if (element.GetType() == type) return element;
            DependencyObject foundElement = null;
            if (element is FrameworkElement frameworkElement)
            {
                // Applying the template first creates the template's children, so a ScrollViewer
                // defined in a ControlTemplate can be found even before layout has run.
                frameworkElement.ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var visual = VisualTreeHelper.GetChild(element, i);
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }
    }
}
