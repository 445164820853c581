/*
 * User control whose code-behind only loads its XAML layout; the constructor takes an UpdateModel.
 */
using TorsaRa.Common.Event;
using TorsaRa.ViewModels.Dialog;
using System.Windows.Controls;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// ModalView.xaml 的交互逻辑
    /// </summary>
    public partial class ModalView : UserControl
    {
        public ModalView(UpdateModel udModel)
        {
            InitializeComponent();
        }
    }
}
