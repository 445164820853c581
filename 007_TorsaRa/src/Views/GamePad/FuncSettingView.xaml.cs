/*
 * Window code-behind that unsubscribes the shared FuncSettingViewModel before closing, and saves a
 * toggle's checked state to a local file on every check or uncheck.
 */
using TorsaRa.Common.Services;
using TorsaRa.ViewModels.GamePad;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// FuncSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncSettingView : Window
    {
        public FuncSettingView()
        {
            InitializeComponent();

            // Unsubscribing runs on the singleton instance, not on DataContext, and happens before
            // Close.
            btnClose.Click += async (s, e) =>
            {
                FuncSettingViewModel.GetInstance().UnSubScirbe();
                this.Close();


            };
        }

        /// <summary>
        /// Both handlers write the toggle's current state, so true is stored after Checked and
        /// false after Unchecked; a sender that is not a ToggleButton is ignored.
        /// </summary>
        private void Button_Click_Params3Checked(object sender, RoutedEventArgs e)
        {
            var btn = sender as ToggleButton;
            if (btn != null)
            {
                bool b = btn.IsChecked.Value;
                ConsistancyLocalFile.WriteUserIsSelConsistency(b);
            }

        }

        private void Button_Click_Params3UnChecked(object sender, RoutedEventArgs e)
        {
            var btn = sender as ToggleButton;
            if (btn != null)
            {
                bool b = btn.IsChecked.Value;
                ConsistancyLocalFile.WriteUserIsSelConsistency(b);
            }
        }
    }


}
