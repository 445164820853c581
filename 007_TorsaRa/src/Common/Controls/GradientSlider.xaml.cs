/*
 * Draws a row of evenly spaced dots over a slider track and fills the one that matches the current
 * Value with its own gradient colour. UpdatePointsPositions rebuilds the dots on PART_Canvas,
 * using GetColorAtPosition to colour each outline from GradientStops. UpdateActivePointColor then
 * picks the dot index from Value, Minimum and TickFrequency. Both run, in that order, after the
 * template is applied, when PointsCount changes and when the canvas is resized. A Value change
 * alone only repeats the fill pass.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Input;

namespace TorsaRa.Common.Controls
{
    public partial class GradientSlider : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a binding on Value gets the dragged value back without
        /// Mode=TwoWay. Every change runs OnValueChanged to move the filled dot.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(GradientSlider), 
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(GradientSlider), 
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(GradientSlider), 
                new PropertyMetadata(10.0));

        public static readonly DependencyProperty IsSnapToTickEnabledProperty =
            DependencyProperty.Register(nameof(IsSnapToTickEnabled), typeof(bool), typeof(GradientSlider), 
                new PropertyMetadata(true));

        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register(nameof(TickFrequency), typeof(double), typeof(GradientSlider), 
                new PropertyMetadata(1.0));

        /// <summary>
        /// The default list is built once, when the type is initialised, so every slider that does
        /// not assign its own GradientStops shares that one list instance.
        /// </summary>
        public static readonly DependencyProperty GradientStopsProperty =
            DependencyProperty.Register(nameof(GradientStops), typeof(List<GradientStop>), typeof(GradientSlider), 
                new PropertyMetadata(GetDefaultGradientStops()));

        /// <summary>
        /// A new count rebuilds every dot through OnPointsCountChanged before the active dot is
        /// marked again.
        /// </summary>
        public static readonly DependencyProperty PointsCountProperty =
            DependencyProperty.Register(nameof(PointsCount), typeof(int), typeof(GradientSlider), 
                new PropertyMetadata(12, OnPointsCountChanged));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(GradientSlider), 
                new PropertyMetadata(new CornerRadius(10)));

        public static readonly DependencyProperty ThumbSizeProperty =
            DependencyProperty.Register(nameof(ThumbSize), typeof(double), typeof(GradientSlider), 
                new PropertyMetadata(16.0));

        public static readonly DependencyProperty BarHeightProperty =
            DependencyProperty.Register(nameof(BarHeight), typeof(double), typeof(GradientSlider), 
                new PropertyMetadata(6.0));

        public static readonly DependencyProperty DotSizeProperty =
            DependencyProperty.Register(nameof(DotSize), typeof(double), typeof(GradientSlider), 
                new PropertyMetadata(10.0));

        public static readonly DependencyProperty ThumbCompletedCommandProperty =
            DependencyProperty.Register(
                nameof(ThumbCompletedCommand), 
                typeof(ICommand), 
                typeof(GradientSlider), 
                new PropertyMetadata(null));

        public static readonly DependencyProperty ThumbDragStartedCommandProperty =
            DependencyProperty.Register(
                nameof(ThumbDragStartedCommand), 
                typeof(ICommand), 
                typeof(GradientSlider), 
                new PropertyMetadata(null));

        public static readonly DependencyProperty ThumbDragDeltaCommandProperty =
            DependencyProperty.Register(
                nameof(ThumbDragDeltaCommand), 
                typeof(ICommand), 
                typeof(GradientSlider), 
                new PropertyMetadata(null));

        public GradientSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Points the default style key at this type, so an implicit style keyed on GradientSlider
        /// is the one that supplies its template.
        /// </summary>
        static GradientSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GradientSlider), 
                new FrameworkPropertyMetadata(typeof(GradientSlider)));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public bool IsSnapToTickEnabled
        {
            get { return (bool)GetValue(IsSnapToTickEnabledProperty); }
            set { SetValue(IsSnapToTickEnabledProperty, value); }
        }

        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        public List<GradientStop> GradientStops
        {
            get { return (List<GradientStop>)GetValue(GradientStopsProperty); }
            set { SetValue(GradientStopsProperty, value); }
        }

        public int PointsCount
        {
            get { return (int)GetValue(PointsCountProperty); }
            set { SetValue(PointsCountProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public double ThumbSize
        {
            get { return (double)GetValue(ThumbSizeProperty); }
            set { SetValue(ThumbSizeProperty, value); }
        }

        public double BarHeight
        {
            get { return (double)GetValue(BarHeightProperty); }
            set { SetValue(BarHeightProperty, value); }
        }

        public double DotSize
        {
            get { return (double)GetValue(DotSizeProperty); }
            set { SetValue(DotSizeProperty, value); }
        }

        public ICommand ThumbCompletedCommand
        {
            get { return (ICommand)GetValue(ThumbCompletedCommandProperty); }
            set { SetValue(ThumbCompletedCommandProperty, value); }
        }

        public ICommand ThumbDragStartedCommand
        {
            get { return (ICommand)GetValue(ThumbDragStartedCommandProperty); }
            set { SetValue(ThumbDragStartedCommandProperty, value); }
        }

        public ICommand ThumbDragDeltaCommand
        {
            get { return (ICommand)GetValue(ThumbDragDeltaCommandProperty); }
            set { SetValue(ThumbDragDeltaCommandProperty, value); }
        }

        /// <summary>
        /// Four opaque stops at offsets 0, 0.33, 0.66 and 1. GetColorAtPosition samples them by
        /// offset to colour the dot outlines.
        /// </summary>
        private static List<GradientStop> GetDefaultGradientStops()
        {
            return new List<GradientStop>
            {
                new GradientStop(Color.FromRgb(56, 177, 100), 0.0),
                new GradientStop(Color.FromRgb(66, 155, 221), 0.33),
                new GradientStop(Color.FromRgb(125, 49, 255), 0.66),
                new GradientStop(Color.FromRgb(207, 57, 28), 1.0)
            };
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GradientSlider slider)
            {
                slider.UpdateActivePointColor();
            }
        }

        private static void OnPointsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GradientSlider slider)
            {
                // Rebuilding comes first because the fill pass only recolours the ellipses that
                // already sit on the canvas.
                slider.UpdatePointsPositions();
                slider.UpdateActivePointColor();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Dots have to exist before UpdateActivePointColor can fill one, so the calls keep
            // this order.
            UpdatePointsPositions();
            UpdateActivePointColor();
        }

        /// <summary>
        /// Clears PART_Canvas and adds PointsCount ellipses with a light grey fill, each outlined
        /// in the gradient colour at its share of the track width. It does nothing if the template
        /// has no canvas of that name.
        /// </summary>
        private void UpdatePointsPositions()
        {
            if (GetTemplateChild("PART_Canvas") is Canvas canvas)
            {
                canvas.Children.Clear();
                
                // A count of zero or less leaves the canvas empty. The fill pass then skips its
                // work because the canvas has no children.
                if (PointsCount <= 0) return;

                // Before layout ActualWidth is 0, so 320 is used as the track width. The
                // SizeChanged handler redraws once the real width is known.
                double trackWidth = canvas.ActualWidth > 0 ? canvas.ActualWidth : 320;
                // Worked example: 320 wide with 12 dots gives 320 / 11 ≈ 29.09, so the first dot
                // sits at 0 and the last at 320.
                double pointSpacing = trackWidth / (PointsCount - 1);

                for (int i = 0; i < PointsCount; i++)
                {
                    double xPosition = i * pointSpacing;

                    // The dot's fraction of the track, from 0 for the first to 1 for the last, is
                    // used as the gradient offset. With 12 dots, dot 4 samples 4 / 11 ≈ 0.36.
                    Color pointColor = GetColorAtPosition((double)i / (PointsCount - 1));

                    var point = new Ellipse
                    {
                        Width = DotSize,
                        Height = DotSize,
                        Fill = new SolidColorBrush(Colors.LightGray),
                        Stroke = new SolidColorBrush(pointColor),
                        StrokeThickness = 1
                    };

                    // Subtracts half the dot size so the dot's centre lands on xPosition. With
                    // DotSize 10, dot 0 is placed at -5.
                    Canvas.SetLeft(point, xPosition - DotSize / 2);
                    // Centres the dot on the bar vertically. With BarHeight 6 and DotSize 10 the
                    // top is (6 - 10) / 2 = -2.
                    Canvas.SetTop(point, (BarHeight - DotSize) / 2);

                    canvas.Children.Add(point);
                }
            }
        }

        /// <summary>
        /// Fills the one dot whose index matches the rounded step count of Value and resets every
        /// other dot to light grey. It needs the ellipses that UpdatePointsPositions created.
        /// </summary>
        private void UpdateActivePointColor()
        {
            if (GetTemplateChild("PART_Canvas") is Canvas canvas && canvas.Children.Count > 0)
            {
                // Worked example: Minimum 0, TickFrequency 1, Value 3.4 gives Round(3.4) = 3, so
                // the fourth dot is filled. If the index falls outside the children, no dot is
                // filled.
                int activeIndex = (int)Math.Round((Value - Minimum) / TickFrequency);

                // Update dots colors
                for (int i = 0; i < canvas.Children.Count; i++)
                {
                    // Non-ellipse children are skipped but still counted by i, so the index
                    // matches child order, not dot order.
                    if (canvas.Children[i] is not Ellipse point)
                        continue;

                    if (i == activeIndex)
                    {
                        // Reuses the outline brush as the fill, so the active dot shows its own
                        // gradient colour.
                        point.Fill = point.Stroke;
                    }
                    else
                    {
                        point.Fill = new SolidColorBrush(Colors.LightGray);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the colour of GradientStops at an offset between 0 and 1 by rendering a 1×1
        /// gradient-filled rectangle into a bitmap and reading back its single pixel.
        /// </summary>
        private Color GetColorAtPosition(double position)
        {
            // With absolute mapping the pixel centre x = 0.5 lies at (0.5 - (0.5 - position)) / 1
            // = position along the gradient. For example, position 0.33 puts the start at 0.17, so
            // the sample lands on offset 0.33.
            var gradientBrush = new LinearGradientBrush
            {
                MappingMode = BrushMappingMode.Absolute,
                StartPoint = new Point(0.5 - position, 0),
                EndPoint = new Point(1.5 - position, 0)
            };
            foreach (var stop in GradientStops)
            {
                gradientBrush.GradientStops.Add(stop);
            }

            var sampleRect = new Rectangle
            {
                Width = 1,
                Height = 1,
                Fill = gradientBrush
            };

            // One pixel at 96 DPI, so one device pixel equals the unit rectangle. Pbgra32 stores
            // the bytes as blue, green, red, alpha.
            var renderTarget = new RenderTargetBitmap(1, 1, 96, 96, PixelFormats.Pbgra32);
            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
            {
                var brush = new VisualBrush(sampleRect);
                context.DrawRectangle(brush, null, new System.Windows.Rect(0, 0, 1, 1));
            }

            renderTarget.Render(drawingVisual);

            byte[] pixelBytes = new byte[4];
            renderTarget.CopyPixels(pixelBytes, 4, 0);

            // Reorders the B, G, R, A bytes into ARGB. The values are premultiplied, which matches
            // straight colour only when alpha is 255, as it is for the default opaque stops.
            return Color.FromArgb(pixelBytes[3], pixelBytes[2], pixelBytes[1], pixelBytes[0]);
        }

        /// <summary>
        /// Dot positions depend on the canvas's actual width, so a resize rebuilds them and
        /// re-marks the active dot.
        /// </summary>
        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePointsPositions();
            UpdateActivePointColor();
        }

        /// <summary>
        /// Keeps the filled dot in step with the slider's own value changes.
        /// </summary>
        private void Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateActivePointColor();
        }
    }
}
