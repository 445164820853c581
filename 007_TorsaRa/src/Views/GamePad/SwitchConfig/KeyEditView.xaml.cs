/*
 * Shows its XAML with a freshly created KeyEditViewModel as data context, so view models are not
 * shared between KeyEditView instances.
 */
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyEditView.xaml 交互逻辑
    /// </summary>
    public partial class KeyEditView : UserControl
    {

        public KeyEditView()
        {
            InitializeComponent();
            this.DataContext = new KeyEditViewModel();
        }

    }
}
