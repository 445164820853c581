/*
 * Crop window built from a file path and a GIF frame limit. On page load it loads that image into
 * the cutCustoms cropper, and each zoom-slider change reloads it at the slider's scale. Save
 * writes to a timestamp-named file in the app temp directory: a GIF goes through GifCutter with
 * the crop rectangle, enlargement factor and frame limit, and anything else becomes a 160 by 80
 * image. It then stores the path in CutFileFullPath and raises RequestClose. Holding the left
 * button on the title box drags the window.
 */
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// CutImageView.xaml 的交互逻辑
    /// </summary>
    public partial class CutImageView : Window
    {
        /// <summary>
        /// Raised only after a save has written CutFileFullPath; closing through btnClose does not
        /// raise it.
        /// </summary>
        public event EventHandler RequestClose;

        public string OpenFileName;
        /// <summary>
        /// Stays null until a save, which sets it to the output path before writing.
        /// </summary>
        public string CutFileFullPath = null;

        /// <summary>
        /// Set on mouse-down and cleared on mouse-up over the title box, so a drag starts only from
        /// a press that began on the title.
        /// </summary>
        private bool isMouseDownInTitle = false;

        public int MaxGifFrameNum;
        public CutImageView(string openFilePath, int maxGifFrameNum)
        {
            this.InitializeComponent();

            this.MaxGifFrameNum = maxGifFrameNum;
            this.btnClose.Click += async (s, e) =>
            {
                this.Close();
            };

            this.TitleBox.MouseLeftButtonDown += (s, e) =>
            {
                this.isMouseDownInTitle = true;
            };
            this.TitleBox.MouseLeftButtonUp += (s, e) =>
            {
                this.isMouseDownInTitle = false;
            };
            this.TitleBox.MouseMove += (s, e) =>
            {
                // Both checks together stop a button held down elsewhere and then moved over the
                // title from starting a drag; DragMove itself needs the left button down.
                if (e.LeftButton == MouseButtonState.Pressed && this.isMouseDownInTitle)
                    this.DragMove();
            };

            btnSave.Click += BtnSave_Click;
            OpenFileName = openFilePath;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            string myApplacationFolderPath = FileUtils.GetAppTmpDirectory();
            if (PicUtils.IsGif(OpenFileName))
            {
                // Names have one-second resolution, so two saves within the same second produce
                // the same path.
                string outFileName = (DateTime.Now).ToString("yyyyMMddHHmmss") + ".gif";
                CutFileFullPath = Path.Combine(myApplacationFolderPath, outFileName);

                GifCutter.CutAndEnlargeGif(OpenFileName, CutFileFullPath, this.cutCustoms.crop.SourceRect, cutCustoms.EnlargementFactor, MaxGifFrameNum);
            }
            else
            {
                string outFileName = (DateTime.Now).ToString("yyyyMMddHHmmss") + ".jpg";
                CutFileFullPath = Path.Combine(myApplacationFolderPath, outFileName);

                var encoder = new PngBitmapEncoder();
                // Resizes the cropper's current output image to 160 by 80 before encoding.
                encoder.Frames.Add(TorsaRa.Common.Controls.CropAvatar.CreateResizedImage(cutCustoms.OutImageSource, 160, 80, 0));

                using (FileStream fileStream = File.OpenWrite(CutFileFullPath))
                {
                    encoder.Save(fileStream);
                    fileStream.Close();
                }
            }


            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // new Uri needs an absolute path or URI; a relative file name makes it throw
            // UriFormatException.
            this.cutCustoms.InitialImage(new Uri(OpenFileName));
        }




        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // OpenFileName is assigned only after InitializeComponent, so a ValueChanged raised
            // while the XAML loads would find it null.
            if (!string.IsNullOrEmpty(OpenFileName))
            {
                cutCustoms.InitialImage(new Uri(OpenFileName), e.NewValue);
            }
        }

        private void IncreaseZoom_Click(object sender, RoutedEventArgs e)
        {
            // The check uses the value before the step, so with Maximum 2.0 and Value 1.95 the
            // step still runs, and the slider coerces 2.05 down to 2.0.
            if (zoomSlider.Value < zoomSlider.Maximum)
            {
                zoomSlider.Value += 0.1;
            }
        }

        private void DecreaseZoom_Click(object sender, RoutedEventArgs e)
        {
            if (zoomSlider.Value > zoomSlider.Minimum)
            {
                zoomSlider.Value -= 0.1;
            }
        }
    }
}
