// Stand-in for Prism.Wpf's Prism.Services.Dialogs: the dialog interfaces that the app's dialog
// view models implement and the DialogService base of the app's DialogHostService. The app shows
// its dialogs itself (as windows, or in a DialogHost), so only these members are used.
using System;
using Prism.Common;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
    }

    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }

    public interface IDialogResult
    {
    }

    /// <summary>A view model that can ask for its dialog to close. The app opens and closes its
    /// dialog windows itself, so nothing else of a dialog is asked of it.</summary>
    public interface IDialogAware
    {
        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogService
    {
    }

    public class DialogService : IDialogService
    {
        protected IContainerExtension ContainerExtension { get; }

        public DialogService(IContainerExtension containerExtension)
        {
            ContainerExtension = containerExtension;
        }
    }
}
