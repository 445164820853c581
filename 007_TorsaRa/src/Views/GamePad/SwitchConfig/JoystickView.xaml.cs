/*
 * Shows live gamepad stick readings and lets the user drag ellipse markers around mCanvas.
 * SetSubscribe starts the native gamepad listener and sends each GamePadDataEvent buffer to
 * OnReceiveData. OnReceiveData splits the first four bytes into two stick readings and passes each
 * to a per-stick method. That method runs on the UI thread and turns the raw axis pair into a
 * capped offset from the centre. The three mouse handlers share _isDragging, _selectedPoint and
 * _mouseOffset and work as a sequence: down starts a drag, move repositions inside the canvas, up
 * ends it.
 */
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// JoystickView.xaml 交互逻辑
    /// </summary>
    public partial class JoystickView : UserControl
    {
        /// <summary>
        /// Full-scale raw axis value that getUIPosition divides by; MaxUIValue is the matching
        /// canvas coordinate, so raw 254 maps to 260.
        /// </summary>
        private int MaxDataValue = 254;
        private int MaxUIValue = 260;
        private Double PointHalf = 10;

        public JoystickView()
        {
            InitializeComponent();

            this.Loaded += async (s, e) =>
            {


            };
        }
        /// <summary>
        /// Must be called for the control to get stick data, because the constructor does not
        /// subscribe. The native listener is started before OnReceiveData is attached to the event.
        /// </summary>
        public void SetSubscribe()
        {
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        /// <summary>
        /// Drag state shared by the three mouse handlers. _mouseOffset is where inside the ellipse
        /// the press landed, so the ellipse does not jump to put its corner under the cursor.
        /// </summary>
        private bool _isDragging;
        private Ellipse _selectedPoint;
        private System.Windows.Point _mouseOffset;

        /// <summary>
        /// The handlers read the sender rather than a fixed field, so any number of ellipses can be
        /// wired through this method and share them.
        /// </summary>
        private void AttachDragHandlers(Ellipse point)
        {
            point.MouseDown += Point_MouseDown;
            point.MouseMove += Point_MouseMove;
            point.MouseUp += Point_MouseUp;
        }

        /// <summary>
        /// Needs at least four bytes, or the indexing throws IndexOutOfRangeException. Bytes 0 and
        /// 1 feed the right stick and bytes 2 and 3 the left; the mask yields an int from 0 to 255.
        /// </summary>
        public void OnReceiveData(byte[] readBuffer)
        {

            int ss_x = readBuffer[0] & 0xFF;
            int ss_y = readBuffer[1] & 0xFF;
            int js_x = readBuffer[2] & 0xFF;
            int js_y = readBuffer[3] & 0xFF;
            setLeftJoystickData(js_x, js_y);
            setRightJoystickData(ss_x, ss_y);
        }

        public void setLeftJoystickData(int x, int y)
        {
            // Invoke runs the calculation on the UI thread and blocks the calling thread until it
            // finishes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Distance from the centre value 128, truncated to an int. A distance under 10 is
                // a dead zone and becomes 0. A distance over 127 is capped so corners stay on the
                // circle: x=255, y=255 gives 179, which is capped to 127.
                int distance = (int)Math.Sqrt(Math.Abs(x - 128) * Math.Abs(x - 128) + Math.Abs(y - 128) * Math.Abs(y - 128));
                if (distance > 127)
                    distance = 127;
                else if (distance < 10)
                    distance = 0;
                // Y is inverted so that up is positive. Example x=228, y=128: distance 100, angle
                // 0, mMoveX 100, mMoveY 0, so left is 227 and top is 127. For the capped corner
                // the angle is -45 degrees and the moves truncate to 89 and -89, giving left 216
                // and top 216.
                double angle = Math.Atan2(128 - y, x - 128);
                int mMoveX = (int)(distance * Math.Cos(angle));
                int mMoveY = (int)(distance * Math.Sin(angle));
                int left = 127 + mMoveX;
                int top = 127 - mMoveY;

            }));
        }

        public void setRightJoystickData(int x, int y)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Same conversion as setLeftJoystickData, applied to bytes 0 and 1.
                int distance = (int)Math.Sqrt(Math.Abs(x - 128) * Math.Abs(x - 128) + Math.Abs(y - 128) * Math.Abs(y - 128));
                if (distance > 127)
                    distance = 127;
                else if (distance < 10)
                    distance = 0;
                double angle = Math.Atan2(128 - y, x - 128);
                int mMoveX = (int)(distance * Math.Cos(angle));
                int mMoveY = (int)(distance * Math.Sin(angle));
                int left = 127 + mMoveX;
                int top = 127 - mMoveY;
            }));
        }

        /// <summary>
        /// Scales a raw axis value to canvas units and truncates it. Pos 127 gives 260 * 0.5 = 130;
        /// pos 254 gives 260.
        /// </summary>
        private double getUIPosition(int pos)
        {
            return (int)(MaxUIValue * ((float)pos / (float)MaxDataValue));
        }

        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Point_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only an Ellipse sender starts a drag; any other sender leaves _isDragging as it was.
            _selectedPoint = sender as Ellipse;
            if (_selectedPoint == null) return;

            _isDragging = true;
            _mouseOffset = e.GetPosition(_selectedPoint);
            // Capture keeps MouseMove and MouseUp going to this ellipse even when the cursor
            // leaves it during a fast drag.
            _selectedPoint.CaptureMouse();
        }

        private void Point_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_isDragging || _selectedPoint == null) return;

            // Subtracting the press offset keeps the grabbed spot under the cursor.
            var currentPos = e.GetPosition(mCanvas);
            var left = currentPos.X - _mouseOffset.X;
            var top = currentPos.Y - _mouseOffset.Y;

            // 边界限制
            if (left < 0)
                left = 0;
            else if (left + _selectedPoint.ActualWidth > mCanvas.ActualWidth)
                left = mCanvas.ActualWidth - _selectedPoint.ActualWidth;

            // With a canvas 280 wide and an ellipse 20 wide, a left of 270 is pulled back to 260
            // so the right edge stays inside. Top is limited the same way against the canvas
            // height.
            if (top < 0)
                top = 0;
            else if (top + _selectedPoint.ActualHeight > mCanvas.ActualHeight)
                top = mCanvas.ActualHeight - _selectedPoint.ActualHeight;

            Canvas.SetLeft(_selectedPoint, left);
            Canvas.SetTop(_selectedPoint, top);
        }

        private void Point_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A mouse-up with no selected ellipse does nothing. Otherwise the drag ends and
            // capture is released so other elements get mouse input again.
            if (_selectedPoint == null) return;
            _isDragging = false;
            _selectedPoint.ReleaseMouseCapture();
            _selectedPoint = null;
        }
    }
}
