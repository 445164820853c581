// Stand-in for Prism.Wpf's registration helpers: a view registered for navigation under a name
// (by default its type name), optionally with the view model that it is wired to, and a view
// registered by name to be shown in a dialog host.
using System;
using Prism.Mvvm;
using Prism.Regions;

namespace Prism.Ioc
{
    public static class NavigationRegistrationExtensions
    {
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => RegisterView(registry, typeof(TView), name ?? typeof(TView).Name);

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return RegisterView(registry, typeof(TView), name ?? typeof(TView).Name);
        }

        public static IContainerRegistry RegisterDialog<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        private static IContainerRegistry RegisterView(IContainerRegistry registry, Type view, string name)
        {
            RegionNavigationService.RegisteredViews[name] = view;
            return registry.Register(typeof(object), view, name);
        }
    }
}
