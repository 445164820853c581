using TorsaRa.Common.Event;
using TorsaRa.ViewModels.Dialog;
using LibCommon.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.Dialog
{
    /// <summary>
    /// SetView.xaml 的交互逻辑
    /// </summary>
    public partial class SetView : Window
    {
        /// <summary>
        /// Settings window; the close button just closes the window.
        /// </summary>
        public SetView()
        {
            InitializeComponent();

            btnClose.Click +=async (s, e) =>
            {
                this.Close();
            };
        }

        private void OpenDialogLog(object sender, RoutedEventArgs e)
        {
        }
    }
}
