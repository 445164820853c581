/*
 * A three-position WPF selector whose SelectedValue (0 left, 1 middle, 2 right, default 1) binds
 * two-way by default. Clicking a tagged point or dragging across the control changes the value,
 * then notifies DragCommand (drag only), PointClickCommand and the PointClicked event, in that
 * order. While the left button is held, the ActiveIndicator grid is shown, grows to 18 and follows
 * the pointer; on release or leave it shrinks to 16, collapses and snaps back to the selected
 * point. Every SelectedValue change, from code, binding or input, recolors and repositions the
 * indicator through UpdateActiveIndicator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace TorsaRa.Views.bs1
{
    public partial class TriStateSelector : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private Point _dragStartPoint;
        /// <summary>
        /// Points at the ActiveIndicator grid once the constructor has run; every indicator method
        /// returns early while it is null.
        /// </summary>
        private FrameworkElement _activeIndicatorElement;

        /// <summary>
        /// The change callback runs for every source of change, including bindings, which set the
        /// value through SetValue and skip the CLR setter below.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(
                "SelectedValue",
                typeof(int),
                typeof(TriStateSelector),
                new FrameworkPropertyMetadata(1,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedValueChanged));

        public int SelectedValue
        {
            get { return (int)GetValue(SelectedValueProperty); }
            // Only assignments made through this setter also raise PropertyChanged; a binding
            // update triggers just OnSelectedValueChanged.
            set
            {
                if (SelectedValue != value)
                {
                    SetValue(SelectedValueProperty, value);
                    OnPropertyChanged(nameof(SelectedValue));
                }
            }
        }

        // 点击事件
        public delegate void PointClickEventHandler(object sender, int pointIndex);
        public event PointClickEventHandler PointClicked;

        // 颜色属性
        public static readonly DependencyProperty LeftColorProperty =
            DependencyProperty.Register(
                "LeftColor",
                typeof(Color),
                typeof(TriStateSelector),
                new PropertyMetadata(Colors.Green));

        public Color LeftColor
        {
            get { return (Color)GetValue(LeftColorProperty); }
            set
            {
                if (Color.Equals(LeftColor, value) == false)
                {
                    SetValue(LeftColorProperty, value);
                    OnPropertyChanged(nameof(LeftColor));
                }
            }
        }

        public static readonly DependencyProperty MiddleColorProperty =
            DependencyProperty.Register(
                "MiddleColor",
                typeof(Color),
                typeof(TriStateSelector),
                new PropertyMetadata(Colors.Blue));

        public Color MiddleColor
        {
            get { return (Color)GetValue(MiddleColorProperty); }
            set
            {
                if (Color.Equals(MiddleColor, value) == false)
                {
                    SetValue(MiddleColorProperty, value);
                    OnPropertyChanged(nameof(MiddleColor));
                }
            }
        }

        public static readonly DependencyProperty RightColorProperty =
            DependencyProperty.Register(
                "RightColor",
                typeof(Color),
                typeof(TriStateSelector),
                new PropertyMetadata(Colors.Purple));

        public Color RightColor
        {
            get { return (Color)GetValue(RightColorProperty); }
            set
            {
                if (Color.Equals(RightColor, value) == false)
                {
                    SetValue(RightColorProperty, value);
                    OnPropertyChanged(nameof(RightColor));
                }
            }
        }

        // 属性变更通知
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Dispatches the dependency-property change to the instance so the indicator tracks the
        /// new value.
        /// </summary>
        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TriStateSelector;
            control?.UpdateActiveIndicator();
        }

        public TriStateSelector()
        {
            InitializeComponent();

            // 初始化颜色
            SolidColorBrush leftBrush = (SolidColorBrush)Resources["DefaultLeftColor"];
            SolidColorBrush middleBrush = (SolidColorBrush)Resources["DefaultMiddleColor"];
            SolidColorBrush rightBrush = (SolidColorBrush)Resources["DefaultRightColor"];

            // The casts require the DefaultLeft/Middle/Right resources to be SolidColorBrush; a
            // resource of another type makes the cast throw during construction.
            LeftColor = leftBrush.Color;
            MiddleColor = middleBrush.Color;
            RightColor = rightBrush.Color;

            // 添加拖动事件处理
            this.MouseLeftButtonDown += TriStateSelector_MouseLeftButtonDown;
            this.MouseMove += TriStateSelector_MouseMove;
            this.MouseLeftButtonUp += TriStateSelector_MouseLeftButtonUp;
            this.MouseLeave += TriStateSelector_MouseLeave;

            // 获取激活指示器的容器元素
            _activeIndicatorElement = ActiveIndicator;

            // 确保在布局完成后更新位置
            this.Loaded += (sender, e) => {
                // ActualWidth is 0 until layout has run, so the position computed earlier is -8;
                // this recomputes it with the real width.
                UpdateActiveIndicator();
            };
        }

        /// <summary>
        /// Maps SelectedValue to a color and a point centre at about one sixth, one half or five
        /// sixths of the width. Example: width 300 and value 0 give 300*0.167 = 50.1, so the left
        /// margin becomes 42.1.
        /// </summary>
        private void UpdateActiveIndicator()
        {
            if (_activeIndicatorElement == null) return;

            SolidColorBrush targetBrush = null;
            double targetMargin = 0;

            // A value outside 0 to 2 leaves targetBrush null, so the indicator keeps its current
            // color and position.
            switch (SelectedValue)
            {
                case 0:
                    targetBrush = new SolidColorBrush(LeftColor);
                    targetMargin = this.ActualWidth * 0.167;
                    break;
                case 1:
                    targetBrush = new SolidColorBrush(MiddleColor);
                    targetMargin = this.ActualWidth * 0.5;
                    break;
                case 2:
                    targetBrush = new SolidColorBrush(RightColor);
                    targetMargin = this.ActualWidth * 0.833;
                    break;
            }

            if (targetBrush != null && _activeIndicatorElement is Grid grid)
            {
                // Only the second Ellipse inside the grid is recolored; with fewer than two
                // ellipses only the margin changes.
                var ellipse = grid.Children.OfType<Ellipse>().ElementAtOrDefault(1);
                if (ellipse != null)
                {
                    ellipse.Fill = targetBrush;
                }

                // Subtracting 8, half of the 16 resting size PlaySizeAnimation settles on, centres
                // the indicator on the point.
                grid.Margin = new Thickness(targetMargin-8, 0, 0, 0);
            }
        }

        // 点击某个点时选中该点
        private void Point_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The point index comes from the element's Tag, which must parse as an integer; an
            // untagged or non-numeric sender leaves the event unhandled.
            if (sender is FrameworkElement element
                && element.Tag is string tagStr
                && int.TryParse(tagStr, out int pointIndex))
            {
                // The value is not range-checked here, so a Tag outside 0 to 2 is stored but
                // leaves the indicator where it was.
                SelectedValue = pointIndex;

                // Notifications run in the same order as in a drag: the value first, then the
                // command, then the event.
                if (PointClickCommand != null && PointClickCommand.CanExecute(pointIndex))
                {
                    PointClickCommand.Execute(pointIndex);
                }

                PointClicked?.Invoke(this, pointIndex);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Animates the indicator's width and height together to a square size. No From value is
        /// given, so each animation starts from the current, possibly still animating, size, and by
        /// WPF defaults the final size is held after it ends.
        /// </summary>
        private void PlaySizeAnimation(double targetSize, double duration = 0.1)
        {
            if (_activeIndicatorElement == null) return;
            DoubleAnimation widthAnimation = new DoubleAnimation
            {
                To = targetSize,
                Duration = TimeSpan.FromSeconds(duration),
            };
            DoubleAnimation heightAnimation = new DoubleAnimation
            {
                To = targetSize,
                Duration = TimeSpan.FromSeconds(duration),
            };
            _activeIndicatorElement.BeginAnimation(FrameworkElement.WidthProperty, widthAnimation);
            _activeIndicatorElement.BeginAnimation(FrameworkElement.HeightProperty, heightAnimation);
        }


        /// <summary>
        /// Starts a drag anywhere on the control: captures the mouse so moves keep arriving, shows
        /// the indicator at the selected point and grows it to 18.
        /// </summary>
        private void TriStateSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = true;
            _dragStartPoint = e.GetPosition(this);
            this.CaptureMouse();

            if (_activeIndicatorElement != null)
            {
                _activeIndicatorElement.Visibility = Visibility.Visible;
            }

            UpdateActiveIndicator();
            PlaySizeAnimation(18,0.1);
            e.Handled = true;
        }

        private void TriStateSelector_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && _activeIndicatorElement != null)
            {
                Point currentPosition = e.GetPosition(this);

                // Converts the pointer's X into a fraction of the width to pick the nearest third.
                // Example: width 300 and X = 120 give 0.4, which selects 1 (middle).
                double xPos = currentPosition.X / this.ActualWidth;

                int newValue;
                if (xPos < 0.33)
                {
                    newValue = 0;
                }
                else if (xPos < 0.67)
                {
                    newValue = 1;
                }
                else
                {
                    newValue = 2;
                }

                // Centres the indicator under the pointer, clamped so it stays inside the control.
                // Example: width 300, indicator width 18, X = 5 gives 5 - 9 = -4, clamped to 0.
                double newMargin = Math.Max(0,
                    Math.Min(this.ActualWidth - _activeIndicatorElement.Width,
                        currentPosition.X - (_activeIndicatorElement.Width / 2)));

                _activeIndicatorElement.Margin = new Thickness(newMargin, 0, 0, 0);

                // Notifications fire only when the pointer crosses into a different third, not on
                // every move.
                if (SelectedValue != newValue)
                {
                    SelectedValue = newValue;

                    // A drag also triggers PointClickCommand and PointClicked, so listeners see a
                    // drag change the same way as a click.
                    if (DragCommand != null && DragCommand.CanExecute(newValue))
                    {
                        DragCommand.Execute(newValue);
                    }

                    if (PointClickCommand != null && PointClickCommand.CanExecute(newValue))
                    {
                        PointClickCommand.Execute(newValue);
                    }

                    PointClicked?.Invoke(this, newValue);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Releasing the button ends the drag; EndDrag ignores the call when no drag is active.
        /// </summary>
        private void TriStateSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EndDrag();
            e.Handled = true;
        }

        private void TriStateSelector_MouseLeave(object sender, MouseEventArgs e)
        {
            EndDrag();
            e.Handled = true;
        }

        /// <summary>
        /// Reverses the drag setup: clears the flag, releases capture, shrinks the indicator to 16,
        /// hides it and snaps its margin back to the selected point.
        /// </summary>
        private void EndDrag()
        {
            if (_isDragging)
            {
                // The flag is cleared before capture is released, so a reentrant mouse event
                // reaching EndDrag finds no active drag and does nothing.
                _isDragging = false;
                this.ReleaseMouseCapture();

                PlaySizeAnimation(16,0.1);
                if (_activeIndicatorElement != null)
                {
                    _activeIndicatorElement.Visibility = Visibility.Collapsed;
                }

                // Replaces the free pointer-following margin with the snapped position for the
                // final SelectedValue.
                UpdateActiveIndicator();
            }
        }

        public static readonly DependencyProperty TrackCornerRadiusProperty =
            DependencyProperty.Register(
                "TrackCornerRadius",
                typeof(CornerRadius),
                typeof(TriStateSelector),
                new PropertyMetadata(new CornerRadius(3)));

        public CornerRadius TrackCornerRadius
        {
            get { return (CornerRadius)GetValue(TrackCornerRadiusProperty); }
            set
            {
                if (TrackCornerRadius != value)
                {
                    SetValue(TrackCornerRadiusProperty, value);
                    OnPropertyChanged(nameof(TrackCornerRadius));
                }
            }
        }

        /// <summary>
        /// Run with the selected index for a click and for each change during a drag; CanExecute is
        /// checked first and can block execution.
        /// </summary>
        public static readonly DependencyProperty PointClickCommandProperty =
            DependencyProperty.Register(
                "PointClickCommand",
                typeof(System.Windows.Input.ICommand),
                typeof(TriStateSelector),
                new PropertyMetadata(null));

        public System.Windows.Input.ICommand PointClickCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(PointClickCommandProperty); }
            set
            {
                if (!Equals(PointClickCommand, value))
                {
                    SetValue(PointClickCommandProperty, value);
                    OnPropertyChanged(nameof(PointClickCommand));
                }
            }
        }

        /// <summary>
        /// Run only from dragging, with the new index, before PointClickCommand.
        /// </summary>
        public static readonly DependencyProperty DragCommandProperty =
            DependencyProperty.Register(
                "DragCommand",
                typeof(System.Windows.Input.ICommand),
                typeof(TriStateSelector),
                new PropertyMetadata(null));

        public System.Windows.Input.ICommand DragCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DragCommandProperty); }
            set
            {
                if (!Equals(DragCommand, value))
                {
                    SetValue(DragCommandProperty, value);
                    OnPropertyChanged(nameof(DragCommand));
                }
            }
        }

        // 拖动状态标志
        private bool _isDragging = false;
    }
}
