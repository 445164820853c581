/*
 * A slider-style control with three fixed positions, which holds its value, colours, sizes and
 * commands in dependency properties for XAML to bind. The constructor places three point ellipses
 * evenly across a canvas and recomputes their places on each size change. Whenever SliderValue
 * changes, whether through a binding or the setter, the change callback copies one of the three
 * point stroke brushes into ThumbColor. Clicking a point reads an integer from the ellipse's Tag,
 * sets SliderValue to it and then runs PointClickCommand with that index.
 */
namespace TorsaRa.Views.bs1
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public partial class SliderThreePoints : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Binds two-way by default, so a binding with no Mode still writes back to its source when
        /// a point click changes the value. OnSliderValueChanged runs for every change, including
        /// bindings that call SetValue directly and skip the CLR setter.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty =
            DependencyProperty.Register("SliderValue", typeof(double), typeof(SliderThreePoints),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSliderValueChanged));

        public static readonly DependencyProperty TrackStartColorProperty =
            DependencyProperty.Register("TrackStartColor", typeof(Color), typeof(SliderThreePoints),
                new PropertyMetadata(Colors.Green));

        public static readonly DependencyProperty TrackEndColorProperty =
            DependencyProperty.Register("TrackEndColor", typeof(Color), typeof(SliderThreePoints),
                new PropertyMetadata(Colors.Purple));

        public static readonly DependencyProperty TrackCornerRadiusProperty =
            DependencyProperty.Register("TrackCornerRadius", typeof(CornerRadius), typeof(SliderThreePoints),
                new PropertyMetadata(new CornerRadius(3d)));

        /// <summary>
        /// Metadata defaults are created once at registration, so every instance that keeps the
        /// default shares this same brush object.
        /// </summary>
        public static readonly DependencyProperty LeftPointStrokeProperty =
            DependencyProperty.Register("LeftPointStroke", typeof(Brush), typeof(SliderThreePoints),
                new PropertyMetadata(new SolidColorBrush(Colors.Green)));

        public static readonly DependencyProperty MiddlePointStrokeProperty =
            DependencyProperty.Register("MiddlePointStroke", typeof(Brush), typeof(SliderThreePoints),
                new PropertyMetadata(new SolidColorBrush(Colors.Blue)));

        public static readonly DependencyProperty RightPointStrokeProperty =
            DependencyProperty.Register("RightPointStroke", typeof(Brush), typeof(SliderThreePoints),
                new PropertyMetadata(new SolidColorBrush(Colors.Purple)));

        /// <summary>
        /// UpdateThumbColor overwrites this on every SliderValue change and once in the
        /// constructor, so a value set from outside lasts only until the next value change.
        /// </summary>
        public static readonly DependencyProperty ThumbColorProperty =
            DependencyProperty.Register("ThumbColor", typeof(Brush), typeof(SliderThreePoints),
                new PropertyMetadata(new SolidColorBrush(Colors.Blue)));

        public static readonly DependencyProperty ThumbWidthProperty =
            DependencyProperty.Register("ThumbWidth", typeof(double), typeof(SliderThreePoints),
                new PropertyMetadata(16d));

        public static readonly DependencyProperty ThumbHeightProperty =
            DependencyProperty.Register("ThumbHeight", typeof(double), typeof(SliderThreePoints),
                new PropertyMetadata(16d));

        public static readonly DependencyProperty InnerThumbWidthProperty =
            DependencyProperty.Register("InnerThumbWidth", typeof(double), typeof(SliderThreePoints),
                new PropertyMetadata(14d));

        public static readonly DependencyProperty InnerThumbHeightProperty =
            DependencyProperty.Register("InnerThumbHeight", typeof(double), typeof(SliderThreePoints),
                new PropertyMetadata(14d));

        /// <summary>
        /// The command properties default to null, so callers must check for null before invoking
        /// them, as Point_MouseLeftButtonDown does.
        /// </summary>
        public static readonly DependencyProperty DragStartedCommandProperty =
            DependencyProperty.Register("DragStartedCommand", typeof(ICommand), typeof(SliderThreePoints),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DragCommandProperty =
            DependencyProperty.Register("DragCommand", typeof(ICommand), typeof(SliderThreePoints),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DragCompletedCommandProperty =
            DependencyProperty.Register("DragCompletedCommand", typeof(ICommand), typeof(SliderThreePoints),
                new PropertyMetadata(null));

        public static readonly DependencyProperty PointClickCommandProperty =
            DependencyProperty.Register("PointClickCommand", typeof(ICommand), typeof(SliderThreePoints),
                new PropertyMetadata(null));

        /// <summary>
        /// Raised only by the CLR setters below, so changes made through SetValue or a binding
        /// update the dependency property without raising this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set
            {
                // The guard skips both SetValue and the event when nothing changed; because NaN
                // never equals NaN, setting NaN again always passes through.
                if (SliderValue == value) return;
                SetValue(SliderValueProperty, value);
                OnPropertyChanged("SliderValue");
            }
        }

        /// <summary>
        /// The property is registered with this class as owner, so d is normally the control; the
        /// null-conditional call still covers any other type.
        /// </summary>
        private static void OnSliderValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SliderThreePoints;
            control?.UpdateThumbColor();
        }

        public Color TrackStartColor
        {
            get { return (Color)GetValue(TrackStartColorProperty); }
            set
            {
                // The static Color.Equals compares the two colour values, so assigning an equal
                // colour raises nothing.
                if (Color.Equals(TrackStartColor, value)) return;
                SetValue(TrackStartColorProperty, value);
                OnPropertyChanged("TrackStartColor");
            }
        }

        public Color TrackEndColor
        {
            get { return (Color)GetValue(TrackEndColorProperty); }
            set
            {
                if (Color.Equals(TrackEndColor, value)) return;
                SetValue(TrackEndColorProperty, value);
                OnPropertyChanged("TrackEndColor");
            }
        }

        public CornerRadius TrackCornerRadius
        {
            get { return (CornerRadius)GetValue(TrackCornerRadiusProperty); }
            set
            {
                if (TrackCornerRadius == value) return;
                SetValue(TrackCornerRadiusProperty, value);
                OnPropertyChanged("TrackCornerRadius");
            }
        }

        public Brush LeftPointStroke
        {
            get { return (Brush)GetValue(LeftPointStrokeProperty); }
            set
            {
                // The static object.Equals returns true when both sides are null and false when
                // only one is, so null brushes need no separate check.
                if (Equals(LeftPointStroke, value)) return;
                SetValue(LeftPointStrokeProperty, value);
                OnPropertyChanged("LeftPointStroke");
            }
        }

        public Brush MiddlePointStroke
        {
            get { return (Brush)GetValue(MiddlePointStrokeProperty); }
            set
            {
                if (Equals(MiddlePointStroke, value)) return;
                SetValue(MiddlePointStrokeProperty, value);
                OnPropertyChanged("MiddlePointStroke");
            }
        }

        public Brush RightPointStroke
        {
            get { return (Brush)GetValue(RightPointStrokeProperty); }
            set
            {
                if (Equals(RightPointStroke, value)) return;
                SetValue(RightPointStrokeProperty, value);
                OnPropertyChanged("RightPointStroke");
            }
        }

        public Brush ThumbColor
        {
            get { return (Brush)GetValue(ThumbColorProperty); }
            set
            {
                // UpdateThumbColor often assigns the brush that is already set, and this guard
                // keeps those calls from raising PropertyChanged.
                if (Equals(ThumbColor, value)) return;
                SetValue(ThumbColorProperty, value);
                OnPropertyChanged("ThumbColor");
            }
        }

        public double ThumbWidth
        {
            get { return (double)GetValue(ThumbWidthProperty); }
            set
            {
                if (ThumbWidth == value) return;
                SetValue(ThumbWidthProperty, value);
                OnPropertyChanged("ThumbWidth");
            }
        }

        public double ThumbHeight
        {
            get { return (double)GetValue(ThumbHeightProperty); }
            set
            {
                if (ThumbHeight == value) return;
                SetValue(ThumbHeightProperty, value);
                OnPropertyChanged("ThumbHeight");
            }
        }

        public double InnerThumbWidth
        {
            get { return (double)GetValue(InnerThumbWidthProperty); }
            set
            {
                if (InnerThumbWidth == value) return;
                SetValue(InnerThumbWidthProperty, value);
                OnPropertyChanged("InnerThumbWidth");
            }
        }

        public double InnerThumbHeight
        {
            get { return (double)GetValue(InnerThumbHeightProperty); }
            set
            {
                if (InnerThumbHeight == value) return;
                SetValue(InnerThumbHeightProperty, value);
                OnPropertyChanged("InnerThumbHeight");
            }
        }

        public ICommand DragStartedCommand
        {
            get { return (ICommand)GetValue(DragStartedCommandProperty); }
            set
            {
                if (Equals(DragStartedCommand, value)) return;
                SetValue(DragStartedCommandProperty, value);
                OnPropertyChanged("DragStartedCommand");
            }
        }

        public ICommand DragCommand
        {
            get { return (ICommand)GetValue(DragCommandProperty); }
            set
            {
                if (Equals(DragCommand, value)) return;
                SetValue(DragCommandProperty, value);
                OnPropertyChanged("DragCommand");
            }
        }

        public ICommand DragCompletedCommand
        {
            get { return (ICommand)GetValue(DragCompletedCommandProperty); }
            set
            {
                if (Equals(DragCompletedCommand, value)) return;
                SetValue(DragCompletedCommandProperty, value);
                OnPropertyChanged("DragCompletedCommand");
            }
        }

        public ICommand PointClickCommand
        {
            get { return (ICommand)GetValue(PointClickCommandProperty); }
            set
            {
                if (Equals(PointClickCommand, value)) return;
                SetValue(PointClickCommandProperty, value);
                OnPropertyChanged("PointClickCommand");
            }
        }

        /// <summary>
        /// InitializeComponent must run first so PointsCanvas and Point1 to Point3 exist before
        /// they are positioned. At this point the canvas has not been measured, so the fallback
        /// width is used. With the default SliderValue of 0, the thumb takes LeftPointStroke. The
        /// SizeChanged handler then corrects the layout once a real width is known.
        /// </summary>
        public SliderThreePoints()
        {
            InitializeComponent();
            UpdatePointPositions();
            UpdateThumbColor();
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Fires after each layout pass that changes the control's size, so the points stay centred
        /// in their thirds when the control is resized.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePointPositions();
        }

        private void UpdatePointPositions()
        {
            // Guards against running before InitializeComponent has assigned the named elements.
            if (PointsCanvas == null)
            {
                return;
            }

            // ActualWidth is 0 before the first layout, so 320 stands in until then. With the
            // fallback, segment is 106.67 and the point centres fall at 53.3, 160 and 266.7.
            double totalWidth = PointsCanvas.ActualWidth != 0d ? PointsCanvas.ActualWidth : 320d;
            double segment = totalWidth / 3d;

            // Canvas.SetLeft places the left edge, so half the ellipse width is subtracted to
            // centre each point in its third. For example, with a width of 300 the segment is 100
            // and the centres are 50, 150 and 250. A 10-wide ellipse then gets left edges of 45,
            // 145 and 245.
            Canvas.SetLeft(Point1, segment / 2d - Point1.Width / 2d);
            Canvas.SetLeft(Point2, segment + segment / 2d - Point2.Width / 2d);
            Canvas.SetLeft(Point3, 2d * segment + segment / 2d - Point3.Width / 2d);
        }

        private void UpdateThumbColor()
        {
            // The thresholds snap the value to the nearest of 0, 1 and 2. For example, 0.49 gives
            // the left brush, 0.5 and 1.49 give the middle one, and 1.5 gives the right one.
            // Anything below 0 counts as left and anything above 2 counts as right.
            if (SliderValue < 0.5)
            {
                // Assigning through the CLR setter raises PropertyChanged for ThumbColor unless
                // the brush is already the same one.
                ThumbColor = LeftPointStroke;
            }
            else if (SliderValue < 1.5)
            {
                ThumbColor = MiddlePointStroke;
            }
            else
            {
                ThumbColor = RightPointStroke;
            }
        }

        private void Point_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only ellipses whose Tag is a string holding an integer are handled; any other sender
            // or Tag leaves the event unhandled so it keeps bubbling. Any parsed integer is
            // accepted, not only 0 to 2.
            if (sender is Ellipse ellipse && ellipse.Tag is string tag && int.TryParse(tag, out int index))
            {
                // SliderValue is set before the command runs, so the command sees the new value,
                // the thumb colour has already changed and a two-way binding has already been
                // updated. The int index converts to double here.
                SliderValue = index;
                // The command receives the boxed int index for both CanExecute and Execute, and it
                // is skipped when CanExecute returns false. The value change above still takes
                // effect either way.
                if (PointClickCommand != null && PointClickCommand.CanExecute(index))
                {
                    PointClickCommand.Execute(index);
                }
                // Marking the event handled stops it from bubbling to ancestor elements once a
                // point has taken the click.
                e.Handled = true;
            }
        }

        private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
