/*
 * Shows a notice built either from multi-line text with img tags or from a single image URI,
 * chosen by isWeb. A five-second countdown runs first, and each tick updates the mTimers label
 * through the UI dispatcher. Until the count hits zero, ButtonClose_Click ignores clicks. At zero
 * the label is cleared and the confirm button is recolored. On a later click, a checked
 * mParams3CheckBox writes a per-game INI flag before the window closes.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorsaRa.Common;
using TorsaRa.Common.Config.Local;
using LibCommon;
using Newtonsoft.Json;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// WindowWebNotice.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class WindowWebNotice : Window
    {
        private static System.Timers.Timer tmr;
 
        /// <summary>
        /// Countdown in seconds; it is shown as "(5s)" at first, then "(4s)" down to "(1s)", and is
        /// cleared on the fifth tick.
        /// </summary>
        private int TotalTimer =5;
        public string  NoticePicUrl;

        public int GameId;
        public WindowWebNotice(string noticePicUrl,int gameId,bool isWeb =true)
        {
            InitializeComponent();
            GameId = gameId;
            // With isWeb true the argument is parsed line by line; otherwise it is used directly
            // as one image URI.
            if (isWeb)
            {
                CreateCustomElement(noticePicUrl);
            }
            else
            {
                CreateImage(noticePicUrl);
            }
            // Sets the first label before the timer starts, since the first tick only arrives one
            // second later and shows "(4s)".
            mTimers.Text = "(" + TotalTimer.ToString() + "s)";
            SetTimer();
        }

        public void CreateCustomElement(string contents)
        {
            // Same line handling as elsewhere: it splits on "\n" only, lines starting exactly with
            // "<img" become images, and every other line, including an empty one, becomes a
            // read-only TextBox.
            var strs = contents.Split(new string[]{ "\n" }, StringSplitOptions.None);
            foreach (var str in strs)
            {
                if (str.StartsWith("<img"))
                {
                   string [] imgurl= GetHtmlImageUrlList(str);

                    if (imgurl.Length > 0)
                    {
                        foreach (var item in imgurl)
                        {
                            Image img = new Image();
                            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(item, UriKind.RelativeOrAbsolute));
                            ContentBox.Children.Add(img);
                        }
                    }
                }
                else
                {
                    TextBox txt = new TextBox();
                    txt.Text = str;
                    txt.IsReadOnly = true;
                    txt.TextWrapping = TextWrapping.Wrap;
                    ContentBox.Children.Add(txt);

             
                }
            
            }

            
            
        }

        public void CreateImage(string imgUri)
        {
   

                    Image img = new Image();
                    // A URI string that Uri cannot parse throws here, inside the constructor.
                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgUri, UriKind.RelativeOrAbsolute));
                    ContentBox.Children.Add(img);

        }

        public static string[] GetHtmlImageUrlList(string sHtmlText)
        {
            // 定义正则表达式用来匹配 img 标签
            Regex regImg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);

            // 搜索匹配的字符串
            MatchCollection matches = regImg.Matches(sHtmlText);
            int i = 0;
            string[] sUrlList = new string[matches.Count];

            // 取得匹配项列表
            foreach (Match match in matches)
                sUrlList[i++] = match.Groups["imgUrl"].Value;
            return sUrlList;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Blocks closing while the countdown is running; this handler closes the window only
            // once TotalTimer is 0 or lower.
            if (TotalTimer > 0)
            {
                return;
            }
            if(mParams3CheckBox.IsChecked.GetValueOrDefault())
            {
                // Writes "true" under section "base", with GameId appended to the key name; for
                // example, GameId 12 gives key "IsShowAutoTriggerGameApplyNote12".
                LocalSetting.getInstance().WriteIni("base", "IsShowAutoTriggerGameApplyNote" + GameId.ToString(), "true");
            }
            this.Close();
        }

        public void SetTimer()
        {
            // 建立计时器，時間間隔為一秒
            tmr = new System.Timers.Timer();
            tmr.Elapsed += new System.Timers.ElapsedEventHandler(OnTmrTrg);
            tmr.Interval = 1000;
            tmr.AutoReset = true; //周期
            tmr.Enabled = true; // 启动计时器
            tmr.Start();
        }

        // 计时器所触发的事件函式
        private void OnTmrTrg(object sender, EventArgs e)
        {
            TotalTimer--;
            if (TotalTimer <= 0)
            {
                // Stops the timer that raised this tick; tmr is cleared only if it still refers to
                // that timer.
                var timer = (System.Timers.Timer)sender;
                timer.Stop();
                if (ReferenceEquals(tmr, timer)) tmr = null;
                // Label and button updates are posted to the dispatcher because Elapsed fires on a
                // thread-pool thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    mTimers.Text = "";
                    mButtonConfirm.Background = (Brush)new BrushConverter().ConvertFrom("#0074FF");
                }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    mTimers.Text = "(" + TotalTimer.ToString() + "s)";
                }));


            }

        }
    }
}
