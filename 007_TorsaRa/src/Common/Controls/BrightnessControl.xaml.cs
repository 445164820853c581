using LibCommon.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TorsaRa.Common.Controls
{
    /// <summary>
    /// BrightnessControl.xaml 的交互逻辑
    /// </summary>
    public partial class BrightnessControl : UserControl
    {
        /// <summary>
        /// 拖拽完成事件。
        /// </summary>
        public static readonly RoutedEvent DragCompletedEvent =
        EventManager.RegisterRoutedEvent("DragCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BrightnessControl));

        /// <summary>
        /// The increase button click event.
        /// </summary>
        public static readonly RoutedEvent IncreaseClickedEvent =
            EventManager.RegisterRoutedEvent("IncreaseClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BrightnessControl));

        /// <summary>
        /// The decrease button click event.
        /// </summary>
        public static readonly RoutedEvent DecreaseClickedEvent =
            EventManager.RegisterRoutedEvent("DecreaseClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BrightnessControl));

        /// <summary>
        /// 拖拽完成事件回调。
        /// </summary>
        public event RoutedEventHandler DragCompleted
        {
            // Handlers go into the element's routed-event store, so ancestors can also handle the
            // bubbling event.
            add
            {
                AddHandler(DragCompletedEvent, value);
            }
            remove
            {
                RemoveHandler(DragCompletedEvent, value);
            }
        }
        /// <summary>
        /// The increase event handler.
        /// </summary>
        public event RoutedEventHandler IncreaseClicked
        {
            add
            {
                AddHandler(IncreaseClickedEvent, value);
            }
            remove
            {
                RemoveHandler(IncreaseClickedEvent, value);
            }
        }

        /// <summary>
        /// The decrease event handler.
        /// </summary>
        public event RoutedEventHandler DecreaseClicked
        {
            add
            {
                AddHandler(DecreaseClickedEvent, value);
            }
            remove
            {
                RemoveHandler(DecreaseClickedEvent, value);
            }
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Raised once when the thumb is released, so listeners can act per drag instead of per
            // value change.
            RaiseEvent(new RoutedEventArgs(DragCompletedEvent));
        }

        /// <summary>
        /// Gets or sets the brightness color.
        /// </summary>
        public Brush PrimaryColor
        {
            get { return (Brush)GetValue(PrimaryColorProperty); }
            set { SetValue(PrimaryColorProperty, value); }
        }

        /// <summary>
        /// The brightness changed event.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> BrightnessChanged;

        /// <summary>
        /// Default 0.0. The value is not coerced into Minimum..Maximum here; only the step buttons
        /// clamp it.
        /// </summary>
        public static readonly DependencyProperty BrightnessValueProperty =
                DependencyProperty.Register("BrightnessValue", typeof(double), typeof(BrightnessControl), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the BrightnessValue.
        /// </summary>
        public double BrightnessValue
        {
            get { return (double)GetValue(BrightnessValueProperty); }
            set { SetValue(BrightnessValueProperty, value); }
        }

        /// <summary>
        /// Default 100.0; the step buttons clamp to it.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(BrightnessControl), new PropertyMetadata(100.0));

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(BrightnessControl), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// The brightness color property.
        /// </summary>
        public static readonly DependencyProperty PrimaryColorProperty = DependencyProperty.Register(
            "PrimaryColor", typeof(Brush), typeof(BrightnessControl), new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0078D7"))));

        /// <summary>
        /// The brightness value property change handler.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> contains the property.</param>
        /// <param name="e">The change event data.</param>
        private static void OnBrightnessValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards to the virtual overload so subclasses can react with typed old and new
            // values.
            BrightnessControl brightnessControl = (BrightnessControl)d;
            brightnessControl.OnBrightnessValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// A property changed overload.
        /// </summary>
        protected virtual void OnBrightnessValueChanged(double oldValue, double newValue)
        {
        }

        public BrightnessControl()
        {
            InitializeComponent();
        }

        private bool _isInternalUpdate = false;

        /// <summary>
        /// Handles the click event of the decrease button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDecrease_Click(object sender, RoutedEventArgs e)
        {
            // Steps down by 1, never below Minimum. At or below Minimum nothing changes and no
            // event fires. BrightnessChanged is raised before the routed DecreaseClicked.
            if (BrightnessValue > Minimum)
            {
                BrightnessValue = Math.Max(BrightnessValue - 1, Minimum);
                this.RaiseBrightnessChangedEvent(BrightnessValue + 1, BrightnessValue);
                RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
            }
        }

        /// <summary>
        /// Handles the click event of the increase button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnIncrease_Click(object sender, RoutedEventArgs e)
        {
            // Steps up by 1, never above Maximum. At or above Maximum nothing changes and no event
            // fires. BrightnessChanged is raised before the routed IncreaseClicked.
            if (BrightnessValue < Maximum)
            {
                BrightnessValue = Math.Min(BrightnessValue + 1, Maximum);
                this.RaiseBrightnessChangedEvent(BrightnessValue - 1, BrightnessValue);
                RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
            }
        }

        /// <summary>
        /// Handles the value changed event of the slider.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs<double>"/> instance containing the event data.</param>
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's value is mirrored into BrightnessValue and reported with the slider's
            // own old and new values.
            this.BrightnessValue = e.NewValue;
            this.RaiseBrightnessChangedEvent(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Raises the brightness changed event.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void RaiseBrightnessChangedEvent(double oldValue, double newValue)
        {
            // BrightnessChanged is a plain CLR event, so it goes only to direct subscribers and
            // does not bubble. With none, this does nothing.
            BrightnessChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }
    }
}
