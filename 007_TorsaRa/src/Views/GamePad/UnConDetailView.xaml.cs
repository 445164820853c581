/*
 * Code-behind that only loads its XAML through InitializeComponent; no logic lives here.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// UnConDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class UnConDetailView : UserControl
    {
        public UnConDetailView()
        {
            InitializeComponent();
        }
    }
}
