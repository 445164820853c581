/*
 * Shows a timed splash advertisement. WaitAndLoadAdvertise requests advertisement data on a
 * background thread and waits at most five seconds. ShowSplashAdvertiseDialog then checks the
 * disable flag and the image path, resolves the view, binds a new view model and shows the window
 * topmost and centred with an animated image. The view model counts RestTime down once per second;
 * when it drops below zero, the timer stops, CloseRequest closes the window and the static
 * SplashAdvertiseShowing flag is cleared.
 */
using TorsaRa.Views.Dialog.Windwos;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System;
using System.ComponentModel;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Windows.Threading;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
    class SplashAdvertiseViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title => string.Empty;

        /// <summary>
        /// 状态性
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event Action CloseRequest;

        // 本地图片路径
        public static string AdvertiseImagePath
        {
            get
            {
                return Common.Model.AdvertiseCollection.GetInstance().Splash?.ImageUrl;
            }
            set
            {
                Common.Model.AdvertiseCollection.GetInstance().Splash.ImageUrl = value;
            }
        }

        private int restTime;
        public int RestTime
        {
            get
            {
                return restTime;
            }
            set
            {
                if(restTime == value) return;
                restTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RestTime)));
            }
        }
        private const int MaxAdvertiseTime = 3;

        /// <summary>
        /// The DispatcherTimer ticks on the dispatcher of the thread that creates this view model,
        /// so RestTime changes reach the bound view on that thread.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        public SplashAdvertiseViewModel()
        {
            RestTime = MaxAdvertiseTime;
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += TimeOut;
            timer.Start();
        }

        /// <summary>
        /// Stops the timer and detaches the handler if the object is finalized before the countdown
        /// has ended.
        /// </summary>
        ~SplashAdvertiseViewModel()
        {
            timer.Stop();
            timer.Tick -= TimeOut;
        }

        /// <summary>
        /// Starting from 3, ticks set RestTime to 2, 1, 0 and then -1. The window therefore closes
        /// on the fourth tick, about four seconds after construction.
        /// </summary>
        private void TimeOut(object sender, EventArgs e)
        {
            RestTime = RestTime - 1;
            if (RestTime < 0)
            {
                timer = (DispatcherTimer)sender;
                timer.Stop();
                timer.Tick -= TimeOut; ;
                CloseRequest?.Invoke();
                SplashAdvertiseShowing = false;
            }
        }

        public static bool SplashAdvertiseShowing = false;

        // 等待尝试加载广告，过期时间5秒，有可能会由于订阅时间过长导致一直加载，所以这里不要死等
        public static bool WaitAndLoadAdvertise()
        {
            // Set by the background thread; if the wait times out, whatever value it holds at that
            // moment is returned.
            bool ret = false;
            AutoResetEvent ev = new AutoResetEvent(false);
            try
            {
                Thread thread = new Thread(async () =>
                {
                    ret = await Common.Model.AdvertiseCollection.RequestAdvertise();
                    // The event may already be disposed by the finally block after a timeout, so a
                    // late Set is caught rather than thrown on the background thread.
                    try
                    {
                        ev.Set();
                    }
                    catch (ObjectDisposedException) { }
                });
                thread.IsBackground = true;
                thread.Start();
                // wait 5 seconds
                if (ev.WaitOne(5000))
                {
                    // A splash already held by the collection counts as success even when the
                    // request itself returned false.
                    if (Common.Model.AdvertiseCollection.GetInstance().HasSplash()) ret = true;
                }
            }
            catch (Exception) { }
            finally
            {
                ev.Dispose();
            }
            return ret;
        }

        public static bool ShowSplashAdvertiseDialog(IContainerProvider container)
        {
            if (Common.Model.AdvertiseCollection.GetInstance().DisableSplashAdvertise) return false; // == true这部分代码不会执行
            if (String.IsNullOrEmpty(AdvertiseImagePath))
            {

                return false;
            }
            Views.Dialog.Windwos.SplashAdvertise view = container.Resolve<Views.Dialog.Windwos.SplashAdvertise>(); ;
            // 创建视图模型并订阅关闭请求
            SplashAdvertiseViewModel viewModel = new SplashAdvertiseViewModel();
            view.DataContext = viewModel;
            // The view model closes its own window through this handler, since the window is shown
            // directly rather than through the dialog service.
            viewModel.CloseRequest += () =>
            {
                view?.Close();
            };
            // 广告不能被覆盖
            view.Topmost = true;
            // 加载本地图片
            WpfAnimatedGif.ImageBehavior.SetAnimatedSource(view.AdvertiseImage, new BitmapImage(new Uri(AdvertiseImagePath)));
            // 显示在中心
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Show is non-modal and returns at once, so the flag is set while the countdown runs.
            view?.Show();
            SplashAdvertiseShowing = true;
            return true;
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
