/*
 * Shows a result dialog that reveals its success or error panel according to a constructor flag,
 * and that can fill a content panel from text lines mixing plain text and img tags. A one-second
 * timer counts TotalTimer down from 5. When the count reaches zero, the timer is stopped and the
 * confirm button's background is set to a fixed color on the UI dispatcher. Lines that hold img
 * tags become Image elements, taking their sources from GetHtmlImageUrlList. Every other line
 * becomes a read-only TextBox.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TorsaRa.Common.Config.Local;
using LibCommon;
using Newtonsoft.Json;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// WindowScreenUpgradeGuide.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class WindowScreenUpgradeGuide : Window
    {
        private static System.Timers.Timer tmr;
        /// <summary>
        /// Seconds left in the countdown. Each tick subtracts one, so the end branch runs on the
        /// fifth tick, about five seconds after construction.
        /// </summary>
        private int TotalTimer = 5;
        public WindowScreenUpgradeGuide(bool isSuccess =  false)
        {
            InitializeComponent();
            SetTimer();
            btnClose.Click += async (s, e) =>
            {
                this.Close();
            };
            // The flag only makes one panel visible; the other keeps the visibility set in markup.
            if(isSuccess)
            {
                SuccessBox.Visibility = Visibility.Visible;
            }
            else
            {
                ErrorBox.Visibility = Visibility.Visible;
            }
        }

        public void CreateCustomElement(string contents)
        {
            // Splits only on "\n", so text with "\r\n" line ends keeps a trailing "\r" on each
            // line, and an empty line still adds an empty TextBox.
            var strs = contents.Split(new string[] { "\n" }, StringSplitOptions.None);
            foreach (var str in strs)
            {
                // The check is case-sensitive and needs the tag at the very start of the line, so
                // " <img" with a leading space becomes text. A line that starts with "<img" but
                // has no src match adds nothing.
                if (str.StartsWith("<img"))
                {
                    string[] imgurl = GetHtmlImageUrlList(str);

                    if (imgurl.Length > 0)
                    {
                        foreach (var item in imgurl)
                        {
                            Image img = new Image();
                            // RelativeOrAbsolute accepts both absolute URLs and relative paths; a
                            // string that Uri cannot parse throws here and stops the loop.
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

        /// <summary>
        /// Returns the src value of each img tag in order; for example, "&lt;img class=x
        /// src='a.png'/&gt;" yields ["a.png"]. Matching ignores case, the URL stops at whitespace,
        /// quotes or angle brackets, and text without a match gives an empty array.
        /// </summary>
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
            // Trace: the ticks take the count 5→4, 3, 2, 1, and the fifth tick reaches 0 and stops
            // the timer.
            TotalTimer--;
            if (TotalTimer <= 0)
            {
                tmr?.Stop();
                tmr = null;
                // Elapsed runs on a thread-pool thread, so the button change is posted to the
                // application dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
       
                    mButtonConfirm.Background = (Brush)new BrushConverter().ConvertFrom("#0074FF");
                }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                }));


            }

        }
    }
}
