/*
 * A WPF user control that positions a thumb horizontally on a canvas, driven by mouse drags and by
 * two one-pixel step buttons. Both input paths clamp a new left offset to between 0 and
 * CustomSliderWidth minus the thumb width, then pass it to CheckThumbAndMove. DragCompleted fires
 * when the mouse releases the thumb or after each button step, so listeners can commit the value
 * only at those moments. On load the thumb is centred at CenterPoint plus ActiveZoneWidth, and
 * later width changes are forwarded to UpdateColorZones or UpdateUI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TorsaRa.Common.Controls
{
    /// <summary>
    /// Interaction logic for CustomSlider.xaml
    /// </summary>
    public partial class CustomSlider : UserControl
    {
        /// <summary>
        /// This is half of CustomSliderWidth's 300 default, and the load-time thumb position is
        /// measured from it.
        /// </summary>
        private double CenterPoint = 150;//中心点

        private double ZoneLimit = 10;//按下自定义按钮移动滑块时的限制，小于这个值拉到最左边或最右边

        public CustomSlider()
        {
            InitializeComponent();
            // Positioning waits for Loaded because ActualWidth stays 0 until layout has measured
            // the thumb.
            this.Loaded += CustomSlider_Loaded;
        }

        /// <summary>
        /// 拖拽完成事件，真正完成数据的修改
        /// </summary>
        public event EventHandler DragCompleted;

        /// <summary>
        /// With no subscribers, the null-conditional call does nothing.
        /// </summary>
        private void OnDragCompleted() => DragCompleted?.Invoke(this, EventArgs.Empty);

        private void CustomSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Subtracting half the thumb width puts the thumb's centre on the target. For example,
            // ActiveZoneWidth 40 and a 20-pixel thumb give a left of 150 + 40 - 10 = 180, which
            // places the centre at 190.
            double thumbLeftPosition = (CenterPoint + ActiveZoneWidth) - (thumbSlider.ActualWidth / 2);//按钮移动到activeZone的位置上。
            CheckThumbAndMove(thumbLeftPosition);
        }

        #region 依赖属性

        public static readonly DependencyProperty SliderButtonImageProperty =
            DependencyProperty.Register(nameof(SliderButtonImage), typeof(ImageSource), typeof(CustomSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty SliderThumbHeightProperty =
            DependencyProperty.Register(nameof(SliderThumbHeight), typeof(Double), typeof(CustomSlider), new PropertyMetadata(18.0));

        /// <summary>
        /// WPF does not run the change callback for the default value, so a width left at 300 never
        /// reaches canvasSlider through this callback.
        /// </summary>
        public static readonly DependencyProperty CustomSliderWidthProperty =
          DependencyProperty.Register(nameof(CustomSliderWidth), typeof(Double), typeof(CustomSlider), new PropertyMetadata(300.0, OnCustomSliderWidthChanged));

        /// <summary>
        /// With the 0 default, the thumb starts centred on CenterPoint.
        /// </summary>
        public static readonly DependencyProperty ActiveZoneWidthProperty =
            DependencyProperty.Register(nameof(ActiveZoneWidth), typeof(double), typeof(CustomSlider), new PropertyMetadata(0.0, OnActiveZoneWidthChanged));

        /// <summary>
        /// This property has no change callback, so setting it does not refresh the control by
        /// itself.
        /// </summary>
        public static readonly DependencyProperty MaxZoneWidthProperty =
            DependencyProperty.Register(nameof(MaxZoneWidth), typeof(double), typeof(CustomSlider), new PropertyMetadata(100.0)); // 默认 100

        #endregion 依赖属性

        #region 依赖属性值改变时，转移到相关参数的改变

        private static void OnCustomSliderWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CustomSlider slider) return;

            double newValue = (double)e.NewValue;
            slider.canvasSlider.Width = newValue;
            // Zones are rebuilt from the thumb's current left offset, so the thumb itself does not
            // move when the width changes.
            slider.UpdateColorZones(Canvas.GetLeft(slider.thumbSlider));
        }

        private static void OnActiveZoneWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSlider customSlider)
            {
                customSlider.UpdateUI();
            }
        }

        public double ActiveZoneWidth
        {
            get { return (Double)GetValue(ActiveZoneWidthProperty); }
            set { SetValue(ActiveZoneWidthProperty, value); }
        }

        public double MaxZoneWidth
        {
            get { return (Double)GetValue(MaxZoneWidthProperty); }
            set { SetValue(MaxZoneWidthProperty, value); }
        }

        public ImageSource SliderButtonImage
        {
            get { return (ImageSource)GetValue(SliderButtonImageProperty); }
            set { SetValue(SliderButtonImageProperty, value); }
        }

        public double SliderThumbHeight
        {
            get { return (double)GetValue(SliderThumbHeightProperty); }
            set { SetValue(SliderThumbHeightProperty, value); }
        }

        public double CustomSliderWidth
        {
            get { return (double)GetValue(CustomSliderWidthProperty); }
            set { SetValue(CustomSliderWidthProperty, value); }
        }

        #endregion 属性改变

        #region 滑块拖拽、调整宽度

        /// <summary>
        /// Slider 拖动
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = sender as Thumb;

            // 计算滑块的新位置
            double newLeft = Math.Min(Math.Max(0, Canvas.GetLeft(thumb) + e.HorizontalChange), CustomSliderWidth - thumb.ActualWidth);
            // For example, a left of 10 with a change of -30 clamps to 0. On a 300-pixel slider
            // with a 20-pixel thumb, the upper bound is 280.
            CheckThumbAndMove(newLeft);
        }

        /// <summary>
        /// 自定义小左键
        /// </summary>
        private void Button_Click_Sub(object sender, RoutedEventArgs e)
        {
            // isAdd stays false here, so CheckThumbAndMove receives the same flag as a drag.
            MoveThumb(-1);
            // Each click counts as a finished drag, so subscribers commit after every single step.
            OnDragCompleted();//按下自定义按钮后，拖拽结束
        }

        /// <summary>
        /// 自定义小又键
        /// </summary>
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            // This is the only caller that passes isAdd as true, which marks a rightward step for
            // CheckThumbAndMove.
            MoveThumb(1, true);
            OnDragCompleted();
        }

        /// <summary>
        /// 滑动一个像素
        /// </summary>
        /// <param name="offset">-1 左移动1个像素 +1 右移动一个像素</param>
        private void MoveThumb(double offset, bool isAdd = false)
        {
            // 计算滑块的新位置
            double newLeft = Math.Max(0, Math.Min(CustomSliderWidth - thumbSlider.ActualWidth, Canvas.GetLeft(thumbSlider) + offset));
            // 更新滑块的位置和颜色区
            CheckThumbAndMove(newLeft, isAdd);
        }

        /// <summary>
        /// 拖拽完成事件
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            //当鼠标放开时，完成拖拽
            OnDragCompleted();
        }

        #endregion 滑块拖拽、调整宽度
    }
}
