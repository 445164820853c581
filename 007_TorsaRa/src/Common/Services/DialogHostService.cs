/*
 * Shows views registered with Prism inside a MaterialDesign DialogHost and returns the dialog's
 * result as an IDialogResult. ShowDialog resolves the view by name, makes sure it has a view model
 * that implements IDialogHostAware, tells that view model which host it is in, and hands it the
 * parameters once the dialog opens.
 */
using MaterialDesignThemes.Wpf;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TorsaRa.Common.Services
{

    public class DialogHostService : DialogService, IDialogHostService
    {
        /// <summary>
        /// ContainerExtension
        /// </summary>
        private readonly IContainerExtension containerExtension;

        public DialogHostService(IContainerExtension containerExtension) : base(containerExtension)
        {
            this.containerExtension = containerExtension;
        }
        /// <summary>
        /// 重写Prism Show方法
        /// </summary>
        /// <param name="name">View注册的名字</param>
        /// <param name="parameters">附加参数</param>
        /// <param name="dialogHostName">MaterialDesign DialogHost.Show中callback方法中的arg</param>
        /// <returns></returns>
        public async Task<IDialogResult> ShowDialog(string name, IDialogParameters parameters,string dialogHostName="Root")
        {
            // A null argument is replaced so OnDialogOpend always receives a parameter object.
            if (parameters == null) parameters = new DialogParameters();

            object content = containerExtension.Resolve<object>(name);

            //判断内容是否为Dialog
            if (!(content is FrameworkElement dialogContent)) throw new NullReferenceException($"A dialog's content must be a FrameworkElement");

            //获取Dialog View的DataContext
            if (dialogContent is FrameworkElement view)
            {
                // Only when there is no DataContext and auto-wiring is unset is auto-wiring turned
                // on, so Prism's ViewModelLocator can attach a view model before the check below.
                if (view.DataContext == null)
                    if (ViewModelLocator.GetAutoWireViewModel(view) == null) ViewModelLocator.SetAutoWireViewModel(view, true);
            }
            //判断ViewModel是否继承IDialogAware
            if (!(dialogContent.DataContext is IDialogHostAware viewModel)) throw new NullReferenceException("A dialog's ViewModel must implement the IDialogAware interface");

            // Stored on the view model so it knows which DialogHost identifier it was opened in;
            // defaults to "Root".
            viewModel.DialogHostName = dialogHostName;
            //定义DialogOpenedEventHandler，用于MaterialDesign Show方法
            DialogOpenedEventHandler eventHandler = (sender, eventArgs) =>
            {
               
                //传递参数给ViewModel
                viewModel?.OnDialogOpend(parameters);
                eventArgs.Session.UpdateContent(content);
            };

           
            // DialogHost.Show completes with the value passed when the dialog closes; a value that
            // is not an IDialogResult makes this cast throw, while null passes through.
            return (IDialogResult)await (Task<object>)DialogHost.Show(dialogContent, viewModel.DialogHostName, eventHandler);
        }
    }
}
