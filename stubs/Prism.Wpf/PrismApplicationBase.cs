// Stand-in for Prism.Wpf's Prism.PrismApplicationBase: the application start that makes the
// container, registers Prism's own services and the app's types, builds the shell, wires it to
// its view model, gives it the region manager, and shows it.
using System;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private IContainerExtension _containerExtension;

        /// <summary>The application's container. Static, as the app's code reaches it through the
        /// class name (App.Container) as well as from within the application.</summary>
        public static IContainerProvider Container => ContainerLocator.Current;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => Container.Resolve(type));
            Initialize();
            OnInitialized();
        }

        protected virtual void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            ContainerLocator.SetContainerExtension(_containerExtension);
            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            var shell = CreateShell();
            if (shell == null) return;
            ViewModelLocator.AutowireIfUnset(shell);
            RegionManager.SetRegionManager(shell, _containerExtension.Resolve<IRegionManager>());
            RegionManager.UpdateRegions();
            MainWindow = shell;
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(typeof(IContainerExtension), _containerExtension);
            containerRegistry.RegisterInstance(typeof(IContainerProvider), _containerExtension);
            containerRegistry.RegisterInstance(typeof(IContainerRegistry), _containerExtension);
            containerRegistry.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            containerRegistry.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));
        }

        protected abstract IContainerExtension CreateContainerExtension();
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected abstract Window CreateShell();
    }
}
