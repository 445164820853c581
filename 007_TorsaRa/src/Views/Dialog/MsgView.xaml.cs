/*
 * User control whose code-behind only loads its XAML layout through InitializeComponent in the
 * constructor.
 */
using TorsaRa.ViewModels.Dialog;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// MsgView.xaml 的交互逻辑
    /// </summary>
    public partial class MsgView : UserControl
    {
        public MsgView()
        {
            InitializeComponent();
        }
    }
}
