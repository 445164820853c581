/*
 * Code-behind for a user control whose constructor only loads its XAML, leaving the view's
 * behavior to the markup and its bindings.
 */
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.ViewModels.GamePad;
using Newtonsoft.Json;

using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// GamePadIndexView.xaml 的交互逻辑
    /// </summary>
    public partial class GamePadIndexView : UserControl
    {
        public GamePadIndexView()
        {
            InitializeComponent();
        }

        private void Button_Click_Modify(object sender, RoutedEventArgs e)
        {
        }
    }
}
