/*
 * Landing view of the configuration area: after loading its layout it calls
 * AdvertiseBanner.UpdateCache, and hovering over the gamepad picture opens a description popup
 * that closes again when the pointer leaves.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// ConfigHomeView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigHomeView : UserControl
    {
        public ConfigHomeView()
        {
            InitializeComponent();
            AdvertiseBanner.UpdateCache();
        }

        private void GamePadPic_MouseEnter(object sender, MouseEventArgs e)
        {
            GamePadPicDescription.IsOpen = true;
        }

        private void GamePadPic_MouseLeave(object sender, MouseEventArgs e)
        {
            GamePadPicDescription.IsOpen = false;
        }
    }
}
