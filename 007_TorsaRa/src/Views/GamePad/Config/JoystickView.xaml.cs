/*
 * Gamepad joystick configuration page. SetSubscribe starts the native gamepad data listener and
 * subscribes OnReceiveData to GamePadDataEvent through the shared event aggregator. The first four
 * bytes of each buffer are split into two stick pairs, and each pair goes through the same polar
 * mapping on the UI thread, which caps the radius at 127 and sets it to zero below 10. Separately,
 * ellipses given drag handlers can be dragged inside mCanvas: mouse-down picks and captures the
 * ellipse, mouse moves reposition it clamped to the canvas, and mouse-up releases it, with the
 * three handlers sharing the selected ellipse, drag flag and grab offset.
 */
using TorsaRa.Common;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// JoystickView.xaml 的交互逻辑
    /// </summary>
    public partial class JoystickView : UserControl
    {
        /// <summary>
        /// Together with MaxUIValue this sets the scale in getUIPosition: a raw stick value maps to
        /// value × 260 / 254 UI units.
        /// </summary>
        private int MaxDataValue = 254;//摇杆数据最大值
        private int MaxUIValue = 260;//摇杆UI最大值
        private double PointHalf = 10;//摇杆半径

        private bool _isDragging;
        private Ellipse? _selectedPoint;
        private Point _mouseOffset;

        public JoystickView()
        {
            InitializeComponent();
            this.Loaded += async (object sender, RoutedEventArgs e) =>
            {
                

            };
        }

        /// <summary>
        /// Subscribing more than once adds OnReceiveData again, so each buffer would be handled
        /// once per call.
        /// </summary>
        public void SetSubscribe()
        {
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        private void AttachDragHandlers(Ellipse point)
        {
            point.MouseDown += Point_MouseDown;
            point.MouseMove += Point_MouseMove;
            point.MouseUp += Point_MouseUp;
        }
        public void OnReceiveData(byte[] readBuffer)
        {
            // Bytes 0 and 1 are read as the left stick's X and Y, and bytes 2 and 3 as the right
            // stick's; the buffer must hold at least four bytes or indexing throws.
            int stickLX = (readBuffer[0] & 0xFF);
            int stickLY = (readBuffer[1] & 0xFF);
            int stickRX = (readBuffer[2] & 0xFF);
            int stickRY = (readBuffer[3] & 0xFF);
            // The right-stick bytes are passed to setLeftJoystickData and the left-stick bytes to
            // setRightJoystickData.
            setLeftJoystickData(stickRX, stickRY);
            setRightJoystickData(stickLX, stickLY);
        }
        /// <summary>
        /// 设置左摇杆数据
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void setLeftJoystickData(int x, int y)
        {
            // Invoke blocks the data thread until the UI thread has run the block.
            Application.Current.Dispatcher.Invoke(() =>
            {
                //计算半径
                int radius = (int)Math.Sqrt(Math.Abs(x - 128) * Math.Abs(x - 128) + Math.Abs(y - 128) * Math.Abs(y - 128));

                if (radius > 127)//最大
                    radius = 127;
                else if (radius < 10)//死区
                    radius = 0;

                //计算角度
                double angerRaid = Math.Atan2((128 - y), (x - 128));
                //计算坐标
                int vectorX = (int)(radius * Math.Cos(angerRaid));
                int vectorY = (int)(radius * Math.Sin(angerRaid));

                // Converts the polar vector back into 0–254 space around 127: x=200, y=128 ends at
                // (199, 127); x=255, y=0 has radius 180, which is capped to 127, and ends at (216,
                // 37).
                int finalX = 127 + vectorX;
                int finalY = 127 - vectorY;
            });


        }

        /// <summary>
        /// 设置右摇杆数据
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void setRightJoystickData(int x, int y)
        {
            // Same mapping as setLeftJoystickData: centre 128, radius capped at 127, dead zone
            // below 10, and the result centred on 127.
            Application.Current.Dispatcher.Invoke(() =>
            {            
                //计算半径
                int radius = (int)Math.Sqrt(Math.Abs(x - 128) * Math.Abs(x - 128) + Math.Abs(y - 128) * Math.Abs(y - 128));

                if (radius > 127)//最大
                    radius = 127;
                else if (radius < 10)//死区
                    radius = 0;

                //计算角度
                double angerRaid = Math.Atan2((128 - y), (x - 128));
                //计算坐标
                int vectorX = (int)(radius * Math.Cos(angerRaid));
                int vectorY = (int)(radius * Math.Sin(angerRaid));

                int finalX = 127 + vectorX;
                int finalY = 127 - vectorY;

     
            
            });
        }

        private double getUIPosition(int pos)
        {
            // For pos 127 this gives 260 × 127 / 254 = 130; the int cast truncates before the
            // value is widened back to double.
            return (int)(MaxUIValue * ((float)pos / (float)MaxDataValue));
        }

        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {

        }
        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Point_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only an Ellipse can be dragged; any other sender ends the drag before it starts.
            _selectedPoint = sender as Ellipse;
            if (_selectedPoint == null) return;

            _isDragging = true;
            // The grab point inside the ellipse, so the move handler keeps that point under the
            // cursor instead of snapping the ellipse's corner to it.
            _mouseOffset = e.GetPosition(_selectedPoint);
            // Capture keeps move and up events coming to this ellipse when the pointer leaves it
            // or the canvas.
            _selectedPoint.CaptureMouse();
        }

        private void Point_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging || _selectedPoint == null) return;

            Point mousePosition = e.GetPosition(mCanvas);
            double newX = mousePosition.X - _mouseOffset.X;
            double newY = mousePosition.Y - _mouseOffset.Y;

            // Keeps the whole ellipse inside the canvas: on a 300-wide canvas a 20-wide ellipse
            // can sit at most at 280.
            if (newX < 0) newX = 0;
            else if (newX + _selectedPoint.ActualWidth > mCanvas.ActualWidth)
                newX = mCanvas.ActualWidth - _selectedPoint.ActualWidth;

            if (newY < 0) newY = 0;
            else if (newY + _selectedPoint.ActualHeight > mCanvas.ActualHeight)
                newY = mCanvas.ActualHeight - _selectedPoint.ActualHeight;

            Canvas.SetLeft(_selectedPoint, newX);
            Canvas.SetTop(_selectedPoint, newY);
        }

        private void Point_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_selectedPoint == null) return;

            // Clearing the selection ends the drag, so later moves are ignored until the next
            // mouse-down.
            _isDragging = false;
            _selectedPoint.ReleaseMouseCapture();
            _selectedPoint = null;
        }
    }
}
