using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace TorsaRa.Common.Controls
{
    /// <summary>
    /// Picks the part of a picture that goes to the pad's 160 x 80 screen: the picture lies under
    /// a fixed 2:1 frame, is dragged with the mouse and zoomed by InitialImage. crop is the part of
    /// the picture under the frame, in the picture's own pixels.
    /// </summary>
    public class CropAvatar : UserControl
    {
        public const int OutWidth = 160;
        public const int OutHeight = 80;
        private const double FrameWidth = 320;
        private const double FrameHeight = 160;

        private readonly Canvas canvas = new Canvas { ClipToBounds = true, Background = Brushes.Black };
        private readonly Image image = new Image { Stretch = Stretch.Fill };
        private BitmapSource source;
        /// <summary>Display pixels per picture pixel.</summary>
        private double scale = 1;
        private Point offset;
        private Point? dragStart;

        public CroppedBitmap crop { get; private set; }

        /// <summary>
        /// Output pixels per picture pixel: the crop scaled by this is 160 x 80.
        /// </summary>
        public double EnlargementFactor => crop == null ? 1 : (double)OutWidth / crop.SourceRect.Width;

        public BitmapSource OutImageSource => crop;

        public CropAvatar()
        {
            canvas.Children.Add(image);
            canvas.Children.Add(new Rectangle { Width = FrameWidth, Height = FrameHeight, Stroke = Brushes.White, StrokeThickness = 1, IsHitTestVisible = false });
            Content = canvas;
            canvas.SizeChanged += (s, e) => Layout();
            canvas.MouseLeftButtonDown += (s, e) => { dragStart = e.GetPosition(canvas); canvas.CaptureMouse(); };
            canvas.MouseLeftButtonUp += (s, e) => { dragStart = null; canvas.ReleaseMouseCapture(); };
            canvas.MouseMove += (s, e) =>
            {
                if (dragStart == null || e.LeftButton != MouseButtonState.Pressed) return;
                Point p = e.GetPosition(canvas);
                offset = new Point(offset.X + p.X - dragStart.Value.X, offset.Y + p.Y - dragStart.Value.Y);
                dragStart = p;
                Layout();
            };
        }

        /// <summary>
        /// Loads the picture (a GIF shows its first frame). Zoom 1 fits the picture so that it just
        /// covers the frame; the picture starts centred under it.
        /// </summary>
        public void InitialImage(Uri uri, double zoom = 1)
        {
            if (source == null || uri != (source as BitmapImage)?.UriSource)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = uri;
                bitmap.EndInit();
                source = bitmap;
                image.Source = source;
                offset = new Point();
            }
            scale = Math.Max(FrameWidth / source.PixelWidth, FrameHeight / source.PixelHeight) * zoom;
            Layout();
        }

        /// <summary>
        /// Places the picture, keeps the frame covered where the picture is large enough, and takes
        /// the crop under the frame.
        /// </summary>
        private void Layout()
        {
            if (source == null) return;
            double width = source.PixelWidth * scale, height = source.PixelHeight * scale;
            double frameLeft = (canvas.ActualWidth - FrameWidth) / 2, frameTop = (canvas.ActualHeight - FrameHeight) / 2;
            Canvas.SetLeft(canvas.Children[1], frameLeft);
            Canvas.SetTop(canvas.Children[1], frameTop);
            // offset moves the picture's centre away from the frame's centre, within the picture.
            offset.X = Math.Max(-Math.Abs(width - FrameWidth) / 2, Math.Min(Math.Abs(width - FrameWidth) / 2, offset.X));
            offset.Y = Math.Max(-Math.Abs(height - FrameHeight) / 2, Math.Min(Math.Abs(height - FrameHeight) / 2, offset.Y));
            double left = frameLeft + (FrameWidth - width) / 2 + offset.X, top = frameTop + (FrameHeight - height) / 2 + offset.Y;
            image.Width = width;
            image.Height = height;
            Canvas.SetLeft(image, left);
            Canvas.SetTop(image, top);
            int x = (int)Math.Max(0, (frameLeft - left) / scale), y = (int)Math.Max(0, (frameTop - top) / scale);
            int w = (int)Math.Min(source.PixelWidth - x, FrameWidth / scale), h = (int)Math.Min(source.PixelHeight - y, FrameHeight / scale);
            crop = new CroppedBitmap(source, new Int32Rect(x, y, Math.Max(1, w), Math.Max(1, h)));
        }

        /// <summary>
        /// The picture drawn into a width x height frame less margin on each side.
        /// </summary>
        public static BitmapFrame CreateResizedImage(ImageSource source, int width, int height, int margin)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawImage(source, new Rect(margin, margin, width - margin * 2, height - margin * 2));
            }
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            target.Render(visual);
            return BitmapFrame.Create(target);
        }
    }
}
