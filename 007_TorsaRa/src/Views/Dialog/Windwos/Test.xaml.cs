/*
 * Test window that pairs a toggle button with a popup list. Toggling opens or closes the popup.
 * Picking from listBox copies the item's text onto the button and closes the popup. Picking from
 * listBox2 runs the ItemSelectedCommand of the TextViewModel data context.
 */
using TorsaRa.ViewModels.Dialog;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// Test.xaml 的交互逻辑
    /// </summary>
    public partial class Test : Window
    {
        public Test()
        {
            InitializeComponent();
            toggleButton.Click += ToggleButton_Click;
            listBox.SelectionChanged += ListBox_SelectionChanged;
            listBox2.SelectionChanged += ListBox2_SelectionChanged;
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = !popup.IsOpen;
            // Keeps the button's checked state in step with whether the popup is open.
            if ((bool)popup.IsOpen)
                toggleButton.IsChecked = true;
            else toggleButton.IsChecked = false;
        }
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox.SelectedItem != null)
            {
                // The cast assumes listBox holds ListBoxItem elements directly.
                ListBoxItem item = (ListBoxItem)listBox.SelectedItem;

                toggleButton.Content = item.Content.ToString();
                popup.IsOpen = false;
                toggleButton.IsChecked = false;
            }
        }

        private void ListBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox2.SelectedItem != null)
            {
                TextViewModel model = this.DataContext as TextViewModel;
                // SelectedValue is the selected item itself unless a SelectedValuePath is set in
                // XAML.
                model.ItemSelectedCommand.Execute(listBox2.SelectedValue);
            }
        }

    }
}
