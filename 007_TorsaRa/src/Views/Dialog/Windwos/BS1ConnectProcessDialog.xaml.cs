/*
 * Window that loads a grey loading GIF and plays it in ProcessGif through WpfAnimatedGif's
 * ImageBehavior, which animates the frames.
 */
using TorsaRa.Assets.Localization.Language;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// BS1ConnectProcessDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BS1ConnectProcessDialog : Window
    {
        public BS1ConnectProcessDialog()
        {
            InitializeComponent();
            var gifImage = new BitmapImage(new Uri(@"../../../Assets/Resources/gif/common/loading_gray.gif",
            UriKind.Relative));

            ImageBehavior.SetAnimatedSource(ProcessGif, gifImage);

        }
    }
}
