/*
 * Settings control for screen animations whose code-behind frees image memory: Gif_Unloaded
 * detaches the animated GIF from one unloaded Image, and ReleaseAllImages walks the visual tree
 * under a given element, clearing every Image it finds.
 */
using TorsaRa.Common.FmUpgrade;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.Screen;
using LibCommon;
using LibCommon.Enums;
using Prism.Events;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WpfAnimatedGif;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// AnimationSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class AnimationSettingView : UserControl
    {
        public AnimationSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 销毁Gif请使用
        /// 注意：一定要把AnimatedSource释放掉， 才能释放source， 否则泄漏
        /// </summary>
        private void Gif_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only Image senders are handled; any other sender is ignored.
            if (sender is Image image)
                ImageBehavior.SetAnimatedSource(image, null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 销毁图片请使用
        /// </summary>
        /// <param name="parent"></param>
        private void ReleaseAllImages(DependencyObject parent)
        {
            // Depth-first walk: each child is cleared if it is an Image, then its own children are
            // visited, so Images nested at any depth are reached.
            int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is Image image)
                {
                    // 手动释放图片资源
                    // 设置 Image 控件的 Source 为 null  
                    image.Source = null;

                    ImageBehavior.SetAnimatedSource(image, null);
                }

                ReleaseAllImages(child);
            }
        }
    }
}
