/*
 * Dialog for choosing where gamepad configuration comes from, gamepad or local. It also holds a
 * flag for whether that choice applies. The constructor restores the stored choice from
 * ConsistancyLocalFile. Each handler writes the control's new state straight back, so the file
 * reflects every change before Save merely closes the window.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// GamepadConfigSel.xaml 的交互逻辑
    /// </summary>
    public partial class GamepadConfigSel : Window
    {
        /// <summary>
        /// Holds the numeric Tag of the last checked option; stays 0 until an option with a Tag is
        /// checked.
        /// </summary>
        public int SelectedConfigType = 0;
        public GamepadConfigSel()
        {
            InitializeComponent();
            // Both options are cleared first, so a stored type matching neither leaves nothing
            // selected.
            mGamePadConfig.IsChecked = false;
            mLocalConfig.IsChecked = false;
            int userConsistencyType = ConsistancyLocalFile.ReadUserSelConsistencyType();
            if (userConsistencyType == (int)ConsistancyType.GamePad)
            {
                mGamePadConfig.IsChecked = true;
            }
            else if (userConsistencyType == (int)ConsistancyType.Local)
            {
                mLocalConfig.IsChecked = true;
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk != null)
            {
                bool Checked = (bool)chk.IsChecked;
                ConsistancyLocalFile.WriteUserIsSelConsistency(Checked);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton chk = sender as RadioButton;
            if (chk != null)
            {
                if (chk.Tag != null)
                {
                    // The Tag must be an integer string, such as the ConsistancyType values
                    // compared in the constructor; the same number is stored as text.
                    SelectedConfigType = int.Parse(chk.Tag.ToString());
                    ConsistancyLocalFile.WriteUserSelConsistency(SelectedConfigType.ToString());
                }
            }
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The checked and unchecked handlers do the same thing: each writes the checkbox's current
        /// state, true or false, to the consistency flag.
        /// </summary>
        private void Button_Click_Params3Checked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk != null)
            {
                bool Checked = (bool)chk.IsChecked;
                ConsistancyLocalFile.WriteUserIsSelConsistency(Checked);
            }
        }

        private void Button_Click_Params3UnChecked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk != null)
            {
                bool Checked = (bool)chk.IsChecked;
                ConsistancyLocalFile.WriteUserIsSelConsistency(Checked);
            }
        }
    }
}
