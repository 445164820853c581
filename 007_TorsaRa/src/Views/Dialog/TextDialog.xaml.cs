/*
 * User control that loads its XAML and shows the given text, or Please Wait... by default, in
 * textBlock.
 */
using TorsaRa.ViewModels.Dialog;
using System.Windows.Controls;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// TextDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TextDialog : UserControl
    {
        public TextDialog(string info = "Please Wait...")
        {
            InitializeComponent();
            textBlock.Text = info;
        }
    }
}
