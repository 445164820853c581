// Stand-in for Prism.Core's Prism.Mvvm.ViewModelLocationProvider: finds and makes the view model
// of a view, from an explicit view-to-view-model map or by naming convention
// (X.Views.NameView -> X.ViewModels.NameViewModel, X.Views.Name -> X.ViewModels.NameViewModel).
using System;
using System.Collections.Concurrent;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly ConcurrentDictionary<Type, Type> _map = new ConcurrentDictionary<Type, Type>();
        private static Func<Type, object> _factory = Activator.CreateInstance;

        public static void Register<TView, TViewModel>() => _map[typeof(TView)] = typeof(TViewModel);

        public static void SetDefaultViewModelFactory(Func<Type, object> factory) => _factory = factory;

        public static Type GetViewModelType(Type viewType)
        {
            if (_map.TryGetValue(viewType, out var vm)) return vm;
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name + suffix);
        }

        /// <summary>Makes the view model of the view and hands it to setDataContext; a view with no
        /// view model is left alone.</summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
        {
            var vmType = GetViewModelType(view.GetType());
            if (vmType == null) return;
            setDataContext(view, _factory(vmType));
        }
    }
}
