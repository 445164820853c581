/*
 * Shows a result dialog that makes its success or error panel visible according to a constructor
 * flag. It runs a one-second countdown from 5 that, at zero, stops the timer and sets the confirm
 * button's background to a fixed color through the UI dispatcher. The window closes through
 * btnClose's click handler or ButtonClose_Click.
 */
using System;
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
    /// WindowScreenUpgradeGuideWELTAREX.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class WindowScreenUpgradeGuideWELTAREX : Window
    {
        private static System.Timers.Timer tmr;
        /// <summary>
        /// Decremented once per one-second tick; it reaches zero on the fifth tick.
        /// </summary>
        private int TotalTimer = 5;
        public WindowScreenUpgradeGuideWELTAREX(bool isSuccess =  false)
        {
            InitializeComponent();
            SetTimer();
            btnClose.Click += async (s, e) =>
            {
                this.Close();
            };
            if(isSuccess)
            {
                SuccessBox.Visibility = Visibility.Visible;
            }
            else
            {
                ErrorBox.Visibility = Visibility.Visible;
            }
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
            TotalTimer--;
            if (TotalTimer <= 0)
            {
                tmr?.Stop();
                tmr = null;
                // Timer ticks arrive off the UI thread, so the brush change must go through the
                // dispatcher.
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
