/*
 * Loads UCView's XAML; App registers it for navigation with UCViewModel.
 */
using System.Windows.Controls;

namespace TorsaRa.Views
{
    public partial class UCView : UserControl
    {
        public UCView()
        {
            InitializeComponent();
        }
    }
}
