/*
 * Guides the user through joystick calibration in two steps. The first Start click enlarges and
 * recentres the window, sends Calibration(1), shows step two and starts a five-second countdown
 * that greys the confirm box until it ends. The next click closes the window, and the Closed
 * handler sends Calibration(2) and stops listening. While subscribed, OnReceiveData decodes each
 * gamepad report, passes the left trigger to Monitor and the left stick to CheckFullCicle, which
 * counts full turns with quadrant bits. System.Timers callbacks run off the UI thread, so UI
 * changes from them and from the monitor go through the dispatcher.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Prism.Ioc;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorsaRa.Views.Dialog.Windwos
{
    public partial class WindowJoystickCalibrate : Window
    {
        private Timer tmr;

        /// <summary>
        /// Seconds left in the countdown; with one tick per second, the confirm box turns blue
        /// after about five seconds.
        /// </summary>
        private int TotalTimer = 5;

        public VariableMonitorExtensions Monitor;
        public ThemeModel ThemeModel;


        /// <summary>
        /// Reference point for CalculateAngle: (0.5, 0.5) lies at 45 degrees, so stick angles are
        /// measured from that direction, not from the X axis.
        /// </summary>
        public float initialX = 0.5f;
        public float initialY = 0.5f;
        public bool IsCalibrationSuccess = false;
        /// <summary>
        /// Quadrants visited in the current turn: 0x01 for angles in (0,90], 0x02 up to 180, 0x04
        /// up to 270, 0x08 up to 359; 0x0F means all four.
        /// </summary>
        public int JoyStickTag = 0;
        public int JoyStickCicle = 0;
        //阈值359
        private const float AngleThreshold = 359;
        public WindowJoystickCalibrate()
        {
            InitializeComponent();

            ThemeModel = ThemeUtils.GetThemeInfo();

            Monitor = new VariableMonitorExtensions();
            // When the monitored trigger value passes the monitor's check, the confirm button
            // turns blue, its text changes and gamepad listening stops.
            Monitor.OnSuccess += () =>
            {
                FLog.d("变量检测成功！！");
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    mButtonConfirm.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0074FF"));
                    mButtonConfirm.Text = "结束校准";
                    UnSubscribe();
                }));
            };

            Monitor.OnError += () =>
            {
                FLog.d("变量检测失败！！");
            };


            mStepOne.Visibility = Visibility.Visible;
            mStepTwo.Visibility = Visibility.Collapsed;

            string resName = UniqueData.SelFDGDeviceInfo.ResName;
            mainPic.Source= new BitmapImage(new Uri("/Assets/Resources/product/" + resName + "/main.png", UriKind.Relative));

            currentWindow.Width = 372;
            currentWindow.Height = 252;

            mStepTwoTip.Visibility = Visibility.Collapsed;

            // 订阅鼠标移动事件
            winTitle.MouseMove += (s, e) =>
            {
                // 拖动事件
                if (e.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            };

        }
        public void SetTimer()
        {
            this.tmr = new System.Timers.Timer();
            this.tmr.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTmrTrg);
            this.tmr.Interval = 1000;
            this.tmr.AutoReset = true;
            this.tmr.Enabled = true;

            this.tmr.Start();
        }

        private void OnTmrTrg(object sender, ElapsedEventArgs e)
        {
            TotalTimer--;

            // At zero the timer is stopped and cleared, the countdown text is removed and the
            // confirm box turns from the grey set in ButtonStart_Click to blue.
            if (TotalTimer <= 0)
            {
                tmr?.Stop();
                tmr = null;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    mTimers.Text = "";
                    mButtonConfirmBox.Background = (Brush)new BrushConverter().ConvertFrom("#0074FF");
                }));

                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mTimers.Text = "("+TotalTimer.ToString() +"s)";
            }));

        }

        /// <summary>
        /// Starts the native listener, sends GamePadDataEvent payloads to OnReceiveData and starts
        /// the monitor; UnSubscribe undoes the first two.
        /// </summary>
        public void SetSubscribe()
        {
            GamepadNativeDataService.StartMappingListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
            Monitor.StartMonitoring();
        }

        public void UnSubscribe()
        {
            GamepadNativeDataService.StopMappingListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);

        }
        public async void OnReceiveData(byte[] readBuffer)
        {
            int LeftX;
            int LeftY;
            int RightX;
            int RightY;

            // Bytes 0 to 3 are read as stick axes and bytes 6 and 7 as triggers, so a buffer
            // shorter than 8 bytes throws.
            LeftX = readBuffer[0];
            LeftY = readBuffer[1];
            RightX = readBuffer[2];
            RightY = readBuffer[3];

            int LTvalue = readBuffer[6];
            int RTvalue = readBuffer[7];

            Monitor.Variable = LTvalue;
            // A byte with the high bit set is made negative by subtracting 255: 200 becomes -55
            // and 128 becomes -127, while 0 to 127 stay as they are.
            if ((LeftX & 0x80) != 0)
            {
                LeftX -= 255;
            }
            if ((LeftY & 0x80) != 0)
            {
                LeftY -= 255;
            }
            // Y is negated after decoding, so a raw 246 becomes -9 and then 9.
            LeftY = -LeftY;
            if ((RightX & 0x80) != 0)
            {
                RightX -= 255;
            }
            if ((RightY & 0x80) != 0)
            {
                RightY -= 255;
            }
            RightY = -RightY;

            CheckFullCicle(LeftX, LeftY);
        }


        /// <summary>  
        /// 取得HTML中所有图片的 URL。  
        /// </summary>  
        /// <param name="sHtmlText">HTML代码</param>  
        /// <returns>图片的URL列表</returns>  
        public static string[] GetHtmlImageUrlList(string sHtmlText)
        {
            // 定义正则表达式用来匹配 img 标签   
            Regex regImg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);
            // 搜索匹配的字符串   
            MatchCollection matches = regImg.Matches(sHtmlText);
            int i = 0;
            // The array is sized from the match count, so text without img tags gives an empty
            // array.
            string[] sUrlList = new string[matches.Count];
            // 取得匹配项列表   
            foreach (Match match in matches)
            {


                // The imgUrl group takes the src value without quotes or spaces: <img width=30
                // src='a/b.png'> gives 'a/b.png'.
                sUrlList[i++] = match.Groups["imgUrl"].Value;



            }

            return sUrlList;
        }


        /// <summary>  
        /// 取得HTML中所有图片的 URL。  
        /// </summary>  
        /// <param name="sHtmlText">HTML代码</param>  
        /// <returns>图片的URL列表</returns>  
        public static string[] GetHtmlGifUrlList(string sHtmlText)
        {
            // 定义正则表达式用来匹配 img 标签   
            Regex regImg = new Regex(@"<gif\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);
            // 搜索匹配的字符串   
            MatchCollection matches = regImg.Matches(sHtmlText);
            int i = 0;
            // Same as GetHtmlImageUrlList but matches <gif ...> tags, so img tags are not
            // returned.
            string[] sUrlList = new string[matches.Count];
            // 取得匹配项列表   
            foreach (Match match in matches)
                sUrlList[i++] = match.Groups["imgUrl"].Value;
            return sUrlList;
        }


        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // After calibration has started, the next click closes the window.
            if(IsCalibrationSuccess)
            {
                this.Close();
                return;
            }
            currentWindow.Width = 661;
            currentWindow.Height = 412;

            CenterWindowOnMainWindow();

            mStepTwoTip.Visibility = Visibility.Visible;

            this.mButtonConfirmBox.Background = (Brush)new BrushConverter().ConvertFrom("#666666");
            SetTimer();

            mStepOne.Visibility = Visibility.Collapsed;
            mStepTwo.Visibility = Visibility.Visible;
            mButtonConfirm.Text = Assets.Localization.Language.StrResources.Test_CalibrationFInished;

            //启动倍率校准
            GamePadTriggerService.Calibration(1);
            // Set as soon as calibration starts, not when the stick check succeeds; this is what
            // makes the next click close the window.
            IsCalibrationSuccess = true;
        }
        private void CenterWindowOnMainWindow()
        {
            Window mainWindow = Application.Current.MainWindow;
            // With a main window at Left 100 and Width 1200 and this window 661 wide, Left becomes
            // 100 + (1200 - 661) / 2 = 369.5; Top is worked out the same way.
            double mainWindowCenterTop = mainWindow.Top + (mainWindow.Height - this.Height) / 2;
            double mainWindowCenterLeft = mainWindow.Left + (mainWindow.Width - this.Width) / 2;

            // 设置窗口位置
            this.Left = mainWindowCenterLeft;
            this.Top = mainWindowCenterTop;

            // 订阅鼠标移动事件
            winTitle.MouseMove += (s, e) =>
            {
                // 拖动事件
                if (e.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            };
        }

        public bool CheckFullCicle(float x, float y)
        {
            // With the 45-degree reference, up (0, 100) gives 45, left (-100, 0) gives 135, down
            // (0, -100) gives 225 and right (100, 0) gives 315, setting 0x01, 0x02, 0x04 and 0x08
            // in turn.
            double angle = CalculateAngle(initialX, initialY, x, y);

            if (angle > 0 && angle <= 90)
            {

                JoyStickTag |= 0x01;

            }
            else if (angle <= 180)
            {
                JoyStickTag |= 0x02;
            }
            else if (angle <= 270)
            {
                JoyStickTag |= 0x04;
            }
            else if (angle <= 359)
            {
                JoyStickTag |= 0x08;
            }

            // A turn counts only when all four bits are set and a later angle lands above 359,
            // just short of the reference direction. The bits are then cleared for the next turn.
            if (JoyStickTag == 0x0F)
            {
                if (angle > 359)
                {
                    JoyStickTag = 0;
                    JoyStickCicle++;
                    FLog.d("JoyStickCicle:" + JoyStickCicle);
                    if (JoyStickCicle >= 2)
                    {
                        JoyStickCicle = 0;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Task.Delay(1000).ContinueWith(t =>
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    var triggerTip =
                                    $"<img height=100 Width=30 src='/Assets/Resources/product/f4/left_trigger_bg.png'>\n" +
                                    $"请将左右扳机按到底，操作两次!!!!";
                                }));
                            });
                            var str =
                            $"<img height=100 Width=30 src='/Assets/Resources/product/f4/main.png'>\n" +
                            $"完成\n" +
                            $"请将左右摇杆推到底，转动两圈\n";
                        }));
                    }

                    return true;
                }

            }

            return false;
        }
        private double CalculateAngle(double x1, double y1, double x2, double y2)
        {
            // Atan2 gives radians in (-pi, pi]. The difference is converted to degrees, and a
            // negative result gets 360 added, so the value is in [0, 360).
            double angle1 = Math.Atan2(y1, x1);
            double angle2 = Math.Atan2(y2, x2);
            double angle = angle2 - angle1;

            angle *= 180 / Math.PI;
            if (angle < 0)
            {
                angle += 360;
            }

            return angle;
        }

        private void Windows_Closed(object sender, EventArgs e)
        {
            // Calibration(2) pairs with the Calibration(1) sent in ButtonStart_Click, but it is
            // sent even if Start was never clicked.
            GamePadTriggerService.Calibration(2);
            UnSubscribe();

            // tmr is null if the countdown never started or has already finished.
            if (tmr is not null)
                tmr.Stop();
        }


    }
}
