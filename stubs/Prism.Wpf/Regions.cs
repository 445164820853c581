// Stand-in for Prism.Wpf's Prism.Regions: named regions hosted by ContentControls, the region
// manager that finds them through the RegionName/RegionManager attached properties, view
// registration, navigation by view name (with INavigationAware/IConfirmNavigationRequest) and the
// navigation journal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Regions
{
    /// <summary>
    /// Only three members of Prism's IRegionManager are declared here; its RequestNavigate and
    /// AddToRegion members, among others, are absent.
    /// </summary>
    public interface IRegionManager
    {
        RegionCollection Regions { get; }
        IRegionManager CreateRegionManager();
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public class NavigationParameters : ParametersBase
    {
    }

    public class NavigationContext
    {
        public NavigationContext(RegionNavigationService navigationService, Uri uri, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            // Only the parameters passed in are kept: query-string parameters in the Uri are not
            // read into Parameters, whereas Prism's NavigationContext adds them.
            Parameters = parameters ?? new NavigationParameters();
        }

        public RegionNavigationService NavigationService { get; }
        public Uri Uri { get; }
        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationContext Context { get; }
        public bool? Result { get; }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager),
                new PropertyMetadata(null));

        // Hosts whose region is not yet in a region manager: they wait until one is found above them.
        private static readonly List<WeakReference<ContentControl>> _pendingHosts = new List<WeakReference<ContentControl>>();

        private readonly Dictionary<string, List<Type>> _registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public RegionCollection Regions { get; }

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);
        public static IRegionManager GetRegionManager(DependencyObject obj) => (IRegionManager)obj.GetValue(RegionManagerProperty);
        public static void SetRegionManager(DependencyObject obj, IRegionManager value) => obj.SetValue(RegionManagerProperty, value);

        public IRegionManager CreateRegionManager() => new RegionManager();

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!_registeredViews.TryGetValue(regionName, out var types))
                _registeredViews[regionName] = types = new List<Type>();
            types.Add(viewType);
            if (Regions.ContainsRegionWithName(regionName))
                Regions.Get(regionName).Add(CreateView(viewType));
            return this;
        }

        /// <summary>Puts every waiting region host into the region manager found above it.</summary>
        public static void UpdateRegions()
        {
            foreach (var weak in _pendingHosts.ToList())
            {
                if (!weak.TryGetTarget(out var host)) { _pendingHosts.Remove(weak); continue; }
                if (TryCreateRegion(host)) _pendingHosts.Remove(weak);
            }
        }

        internal void OnRegionAdded(Region region)
        {
            if (_registeredViews.TryGetValue(region.Name, out var types))
                foreach (var type in types) region.Add(CreateView(type));
        }

        private static object CreateView(Type viewType)
        {
            var view = ContainerLocator.Current != null ? ContainerLocator.Current.Resolve(viewType) : Activator.CreateInstance(viewType);
            ViewModelLocator.AutowireIfUnset(view);
            return view;
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl can host a region in this stub; Prism also adapts ItemsControl
            // and Selector hosts through its region adapters.
            if (!(d is ContentControl host))
                throw new NotSupportedException("A region host must be a ContentControl.");
            if (TryCreateRegion(host)) return;
            _pendingHosts.Add(new WeakReference<ContentControl>(host));
            host.Loaded += (s, a) => UpdateRegions();
        }

        private static bool TryCreateRegion(ContentControl host)
        {
            var manager = FindRegionManager(host) as RegionManager;
            if (manager == null) return false;
            manager.Regions.Add(new Region(GetRegionName(host), host));
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            while (element != null)
            {
                var manager = GetRegionManager(element);
                if (manager != null) return manager;
                var parent = LogicalTreeHelper.GetParent(element);
                if (parent == null && (element is Visual || element is System.Windows.Media.Media3D.Visual3D))
                    parent = VisualTreeHelper.GetParent(element);
                element = parent;
            }
            return null;
        }
    }

    public class RegionCollection
    {
        private readonly RegionManager _owner;
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();

        internal RegionCollection(RegionManager owner)
        {
            _owner = owner;
        }

        /// <summary>The named region; hosts that have come into the tree since are looked up first.</summary>
        public Region this[string regionName]
        {
            get
            {
                if (!_regions.ContainsKey(regionName)) RegionManager.UpdateRegions();
                if (_regions.TryGetValue(regionName, out var region)) return region;
                throw new KeyNotFoundException($"The region manager does not contain the region {regionName}.");
            }
        }

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public bool Remove(string regionName) => _regions.Remove(regionName);

        internal Region Get(string regionName) => _regions[regionName];

        /// <summary>A host made anew under the same name (a view built again) takes the name over.</summary>
        public void Add(Region region)
        {
            // A second region under a name already held replaces the first here; Prism's
            // RegionCollection throws an ArgumentException when a region name is added twice.
            _regions[region.Name] = region;
            _owner.OnRegionAdded(region);
        }
    }

    public class Region
    {
        private readonly List<object> _views = new List<object>();

        public Region(string name, ContentControl host)
        {
            Name = name;
            Host = host;
            NavigationService = new RegionNavigationService(this);
        }

        public string Name { get; }
        public ContentControl Host { get; }
        public IEnumerable<object> Views => _views;
        public object ActiveView { get; private set; }
        public RegionNavigationService NavigationService { get; }

        /// <summary>Adds a view; the first view of an empty region becomes the active one.</summary>
        public void Add(object view)
        {
            _views.Add(view);
            if (ActiveView == null) Activate(view);
        }

        public void Activate(object view)
        {
            // Any view is accepted, even one not in the region's Views; Prism's Region.Activate
            // throws an ArgumentException for a view the region does not hold.
            ActiveView = view;
            Host.Content = view;
        }

        public void RemoveAll()
        {
            _views.Clear();
            ActiveView = null;
            Host.Content = null;
        }

        public void RequestNavigate(string target, Action<NavigationResult> navigationCallback = null, NavigationParameters navigationParameters = null)
        {
            NavigationService.RequestNavigate(target, navigationCallback, navigationParameters);
        }
    }
}
