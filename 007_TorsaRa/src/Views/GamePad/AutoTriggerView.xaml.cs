/*
 * Code-behind for a WPF user control whose constructor only loads its XAML, so the view's behavior
 * comes from the markup and its bindings.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.GamePad;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// AutoTriggerView.xaml 的交互逻辑
    /// </summary>
    public partial class AutoTriggerView : UserControl
    {
        public AutoTriggerView()
        {
            InitializeComponent();
        }
    }
}
