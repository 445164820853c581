/*
 * User control holding XAML-defined content for one animation, constructed with a ScreenPicModel
 * argument.
 */
using LibCommon.Model;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// AnimationDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class AnimationDetailView : UserControl
    {
        public AnimationDetailView(ScreenPicModel ScreenPicInfo)
        {
            InitializeComponent( );
        }
    }
}
