/*
 * Makes ConfigListSelViewModel a Prism dialog-aware class by declaring RequestClose, the event
 * through which Prism's dialog service lets a dialog close with an IDialogResult.
 */
using System;
using System.Windows.Controls;

using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.bs1;
using TorsaRa.ViewModels.GamePad;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
    public partial class ConfigListSelViewModel : IDialogAware
    {
        public event Action<IDialogResult> RequestClose;
    }
}
