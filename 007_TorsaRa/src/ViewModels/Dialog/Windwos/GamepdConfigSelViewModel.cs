/*
 * Prism dialog view model that holds only a localized Title and two close events: RequestClose for
 * Prism's dialog service and a plain CloseRequest. Its constructor sets nothing up.
 */
using System;

using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.bs1;
using TorsaRa.Views.Dialog.Windwos;


using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
    public partial class GamepdConfigSelViewModel : BindableBase, IDialogAware
    {
        public string Title => StrResources.Consistency_Windows_Title;

        public GamepdConfigSelViewModel()
        {
 
        }

        public event Action<IDialogResult> RequestClose;

        public event Action CloseRequest;
    }
}
