// Stand-in for WpfAnimatedGif's ImageBehavior: the AnimatedSource attached property of an Image.
// A GIF source is decoded into its frames, each drawn over the ones before it at its own offset,
// and played in a loop with the frame delays the file gives; any other source is shown as is,
// and null clears the image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AnimatedSourceProperty =
            DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior),
                new PropertyMetadata(null, OnAnimatedSourceChanged));

        public static void SetAnimatedSource(Image image, ImageSource value) => image.SetValue(AnimatedSourceProperty, value);

        private static void OnAnimatedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (Image)d;
            image.BeginAnimation(Image.SourceProperty, null);
            var source = e.NewValue as ImageSource;
            var decoder = source is BitmapSource bitmap ? OpenDecoder(bitmap) : null;
            if (!(decoder is GifBitmapDecoder) || decoder.Frames.Count < 2)
            {
                image.Source = source;
                return;
            }
            // Playback loops forever whatever the file says; WpfAnimatedGif by default repeats as
            // many times as the GIF's own loop count gives.
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            var time = TimeSpan.Zero;
            foreach (var (frame, delay) in ComposeFrames(decoder))
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += delay;
            }
            animation.Duration = time;
            image.Source = animation.KeyFrames[0].Value as ImageSource;
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        private static BitmapDecoder OpenDecoder(BitmapSource source)
        {
            try
            {
                if (source is BitmapImage image)
                {
                    if (image.StreamSource != null)
                    {
                        image.StreamSource.Position = 0;
                        var copy = new MemoryStream();
                        image.StreamSource.CopyTo(copy);
                        copy.Position = 0;
                        return BitmapDecoder.Create(copy, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                    var uri = image.UriSource;
                    if (uri != null && !uri.IsAbsoluteUri && image.BaseUri != null) uri = new Uri(image.BaseUri, uri);
                    if (uri != null) return BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                if (source is BitmapFrame frame) return frame.Decoder;
            }
            catch (Exception) when (!(source is BitmapFrame))
            {
                // Not a readable file or stream: the source is shown as a still image.
            }
            return null;
        }

        private static IEnumerable<(ImageSource, TimeSpan)> ComposeFrames(BitmapDecoder decoder)
        {
            var first = decoder.Frames[0];
            int width = first.PixelWidth, height = first.PixelHeight;
            ImageSource previous = null;
            foreach (var frame in decoder.Frames)
            {
                var meta = frame.Metadata as BitmapMetadata;
                var left = Read(meta, "/imgdesc/Left", 0);
                var top = Read(meta, "/imgdesc/Top", 0);
                var delay = Read(meta, "/grctlext/Delay", 10);
                // Only disposal 2 is acted on below; disposal 3 (restore previous) is drawn as if
                // the frame were kept, whereas WpfAnimatedGif goes back to the earlier image.
                var disposal = Read(meta, "/grctlext/Disposal", 0);

                var visual = new DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    if (previous != null) dc.DrawImage(previous, new Rect(0, 0, width, height));
                    dc.DrawImage(frame, new Rect(left, top, frame.PixelWidth, frame.PixelHeight));
                }
                var composed = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                composed.Render(visual);
                composed.Freeze();
                // Disposal 2 clears the frame's area before the next frame: start over from empty.
                previous = disposal == 2 ? null : composed;
                yield return (composed, TimeSpan.FromMilliseconds(Math.Max(delay, 2) * 10));
            }
        }

        private static int Read(BitmapMetadata meta, string query, int fallback)
        {
            try
            {
                var value = meta?.GetQuery(query);
                return value == null ? fallback : Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }
}
