/*
 * A loading view that, once its XAML is built, plays the gray loading GIF in ProcessGif through
 * WpfAnimatedGif, found by a relative path.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace TorsaRa.Views.bs1
{
    public partial class BS1ConnectView : UserControl
    {
        public BS1ConnectView()
        {
            this.InitializeComponent();
            var bitmap =
                new BitmapImage(new Uri(@"../../Assets/Resources/gif/common/loading_gray.gif", UriKind.Relative));
            ImageBehavior.SetAnimatedSource(this.ProcessGif, bitmap);
        }
    }
}
