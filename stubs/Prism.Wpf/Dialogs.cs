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

    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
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
