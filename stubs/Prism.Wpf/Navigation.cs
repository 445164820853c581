// Stand-in for Prism.Wpf's region navigation: the navigation service of a region, its journal,
// and the view-name registrations that navigation resolves through the container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    public class RegionNavigationJournalEntry
    {
        public Uri Uri { get; set; }
        public NavigationParameters Parameters { get; set; }
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }
        RegionNavigationJournalEntry CurrentEntry { get; }
        void GoBack();
        void Clear();
    }

    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly Stack<RegionNavigationJournalEntry> _back = new Stack<RegionNavigationJournalEntry>();
        private readonly RegionNavigationService _service;

        internal RegionNavigationJournal(RegionNavigationService service)
        {
            _service = service;
        }

        public bool CanGoBack => _back.Count > 0;
        public RegionNavigationJournalEntry CurrentEntry { get; private set; }

        public void GoBack()
        {
            if (!CanGoBack) return;
            var entry = _back.Peek();
            _service.Navigate(entry.Uri, entry.Parameters, result =>
            {
                // No forward stack is kept, unlike Prism's journal, which saves the page left so
                // that GoForward can return to it.
                if (result.Result != true) return;
                _back.Pop();
                CurrentEntry = entry;
            }, false);
        }

        public void Clear()
        {
            _back.Clear();
            CurrentEntry = null;
        }

        internal void Record(RegionNavigationJournalEntry entry)
        {
            if (CurrentEntry != null) _back.Push(CurrentEntry);
            CurrentEntry = entry;
        }
    }

    public class RegionNavigationService
    {
        // View names given to RegisterForNavigation, with the view type each names.
        internal static readonly Dictionary<string, Type> RegisteredViews = new Dictionary<string, Type>();

        internal RegionNavigationService(Region region)
        {
            Region = region;
            Journal = new RegionNavigationJournal(this);
        }

        public Region Region { get; }
        public IRegionNavigationJournal Journal { get; }

        public void RequestNavigate(string target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            Navigate(new Uri(target, UriKind.RelativeOrAbsolute), navigationParameters, navigationCallback, true);
        }

        internal void Navigate(Uri uri, NavigationParameters parameters, Action<NavigationResult> callback, bool record)
        {
            var dispatcher = Region.Host.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => Navigate(uri, parameters, callback, record));
                return;
            }
            // A null callback becomes a no-op here, unlike Prism's navigation service, which
            // throws ArgumentNullException.
            callback = callback ?? (_ => { });
            var context = new NavigationContext(this, uri, parameters);
            try
            {
                var active = Region.ActiveView;
                Confirm(ViewAndViewModel(active).OfType<IConfirmNavigationRequest>().ToList(), 0, context, confirmed =>
                {
                    if (!confirmed) { callback(new NavigationResult(context, false)); return; }
                    try
                    {
                        // The page left is told first: what it hands on may shape the page that is made next.
                        foreach (var aware in ViewAndViewModel(active).OfType<INavigationAware>())
                            aware.OnNavigatedFrom(context);
                        var view = LoadView(context);
                        Region.Activate(view);
                        if (record)
                            ((RegionNavigationJournal)Journal).Record(new RegionNavigationJournalEntry { Uri = uri, Parameters = context.Parameters });
                        foreach (var aware in ViewAndViewModel(view).OfType<INavigationAware>())
                            aware.OnNavigatedTo(context);
                        callback(new NavigationResult(context, true));
                    }
                    catch (Exception)
                    {
                        callback(new NavigationResult(context, false));
                    }
                });
            }
            catch (Exception)
            {
                callback(new NavigationResult(context, false));
            }
        }

        private static void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action<bool> done)
        {
            if (index == confirmers.Count) { done(true); return; }
            confirmers[index].ConfirmNavigationRequest(context, ok =>
            {
                if (ok) Confirm(confirmers, index + 1, context, done);
                else done(false);
            });
        }

        /// <summary>A view of the region that bears the target's name and accepts the navigation,
        /// else a new one made by the container.</summary>
        private object LoadView(NavigationContext context)
        {
            var name = context.Uri.OriginalString;
            RegisteredViews.TryGetValue(name, out var registeredType);
            foreach (var candidate in Region.Views.ToList())
            {
                var type = candidate.GetType();
                if (type != registeredType && type.Name != name && type.FullName != name) continue;
                if (ViewAndViewModel(candidate).OfType<INavigationAware>().All(a => a.IsNavigationTarget(context)))
                    return candidate;
            }
            var view = ContainerLocator.Current.Resolve(typeof(object), name);
            ViewModelLocator.AutowireIfUnset(view);
            Region.Add(view);
            return view;
        }

        private static IEnumerable<object> ViewAndViewModel(object view)
        {
            if (view == null) yield break;
            yield return view;
            if (view is FrameworkElement fe && fe.DataContext != null && !ReferenceEquals(fe.DataContext, view))
                yield return fe.DataContext;
        }
    }
}
