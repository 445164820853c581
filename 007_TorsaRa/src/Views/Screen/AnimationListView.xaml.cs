/*
 * User control showing the XAML-defined animation list, with no code-behind logic.
 */
using System.Windows.Controls;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// AnimationListView.xaml 的交互逻辑
    /// </summary>
    public partial class AnimationListView : UserControl
    {
        public AnimationListView()
        {
            InitializeComponent();
        }
    }
}
