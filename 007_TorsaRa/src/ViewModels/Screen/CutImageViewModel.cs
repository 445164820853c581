/*
 * Dialog view model that holds one bindable ControlPanel object and declares a RequestClose event
 * carrying an IDialogResult.
 */
using TorsaRa.Assets.Localization.Language;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows;

namespace TorsaRa.ViewModels.Screen
{
    /// <summary>
    /// 图片切割模式页面
    /// </summary>
    public class CutImageViewModel : BindableBase
    {
        public CutImageViewModel()
        {

        }

        private object _controlPanel;
        public object ControlPanel
        {
            get { return _controlPanel; }
            set
            {
                // Assigning the same object is ignored, so bindings refresh only when a different
                // panel is set.
                if (Equals(_controlPanel, value)) return;
                _controlPanel = value;
                this.RaisePropertyChanged(nameof(ControlPanel));
            }
        }

        public event Action<IDialogResult> RequestClose;

    }
}
