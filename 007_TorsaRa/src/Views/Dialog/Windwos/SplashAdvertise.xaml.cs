/*
 * Splash advert window: closing it clears the view model's showing flag, and clicking the advert
 * opens the splash click link in the browser.
 */
using TorsaRa.Common.Model;
using TorsaRa.ViewModels.Dialog.Windwos;
using LibCommon.Utils;
using System.Windows;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// SplashAdvertise.xaml 的交互逻辑
    /// </summary>
    public partial class SplashAdvertise : Window
    {
        public SplashAdvertise()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Resets the static flag that SplashAdvertiseViewModel uses to track whether the
            // splash is showing.
            SplashAdvertiseViewModel.SplashAdvertiseShowing = false;
        }

        private void AdvertiseButton_Click(object sender, RoutedEventArgs e)
        {
            var collection = AdvertiseCollection.GetInstance();

            this.Show();
            // Turning off Topmost keeps the browser opened next from staying beneath this window.
            this.Topmost = false;
            // The link opens only when the collection reports a splash.
            if (collection.HasSplash()) Link.OpenInBrowser(AdvertiseCollection.GetInstance().Splash.ClickUrl);
        }
    }
}
