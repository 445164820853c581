/*
 * Shows a rotating advertising banner. UpdateCache loads the banner entries into three parallel
 * lists (images, radio buttons and click URLs) that share one index, and the field cursor holds
 * the index of the shown banner. The previous/next handlers, the radio buttons and a five-second
 * timer each move cursor and the checked radio button together. A click on the image opens the URL
 * at cursor. With no usable entries a fixed local image is shown and the switch arrows are hidden.
 * The timer is created by the first UpdateCache that finds an image and is disposed when the
 * control unloads.
 */
using TorsaRa.Common.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace TorsaRa.Common.Controls
{
    /// <summary>
    /// AdvertiseBanner.xaml 的交互逻辑
    /// </summary>
    public partial class AdvertiseBanner : UserControl
    {
        /// <summary>
        /// Decoded banner images, one per entry that loaded; the index matches urlList,
        /// currentListRdtBtn and each radio button's Tag.
        /// </summary>
        List<BitmapImage> currentListImg;
        List<string> urlList;
        List<RadioButton> currentListRdtBtn;
        /// <summary>
        /// Index of the shown banner in the three lists; the previous/next handlers read the radio
        /// button at this index in stack.Children.
        /// </summary>
        int cursor;
        /// <summary>
        /// Calls NextImg_MouseDown every five seconds after a five-second delay; it stays null
        /// until UpdateCache first shows an image.
        /// </summary>
        System.Threading.Timer timer;
        public AdvertiseBanner()
        {
            InitializeComponent();
        }
        //设置为默认提示
        private void AddDefualtBanner()
        {
            BitmapImage img = new BitmapImage(new Uri(@"../../assets/resources/images/index/ad/pic_ad_en.jpg", UriKind.Relative));
            ImageBehavior.SetAnimatedSource(displayImg, img);
            // Disabled so the image takes no mouse clicks, and displayImg_MouseDown, which indexes
            // urlList, is not reached while the default image shows.
            displayImg.IsEnabled = false;
        }

        //隐藏左右切换按钮
        private void HideBtn()
        {
            RightSwitcher.Visibility = Visibility.Hidden;
            LeftSwitcher.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 保持广告跟数据库数据一致
        /// </summary>
        public async void UpdateCache()
        {

            List<Advertise> ad = AdvertiseCollection.GetInstance().Banner;
            if (ad.Count < 1)
            {
                AddDefualtBanner();
                HideBtn();
                return;
            }
            bool eleVisibility = true;
            // With a single entry there is nothing to switch to, so its radio button and the
            // arrows are hidden while the image still shows.
            if (ad.Count == 1)
            {
                eleVisibility = false;
            }
            currentListImg = new List<BitmapImage>();
            currentListRdtBtn = new List<RadioButton>();
            urlList = new List<string>();
            // Old buttons are removed so that stack.Children lines up with the new lists.
            stack.Children.Clear();
            bool isChecked = true;
            int rdIndex = 0;
            ad.ForEach(item =>
            {
                // If building the image throws, nothing is added for that entry and rdIndex does
                // not advance, so each Tag stays equal to its list position; the first entry that
                // succeeds gets the checked button.
                try
                {
                    currentListImg.Add(new BitmapImage(new Uri(item.ImageUrl)));
                    RadioButton rdBtn = new RadioButton();
                    if (isChecked)
                    {
                        rdBtn.IsChecked = true;
                        isChecked = false;
                    }
                    rdBtn.Tag = rdIndex;
                    rdIndex = rdIndex + 1;
                    rdBtn.Click += RdBtn_Click;
                    stack.Children.Add(rdBtn);
                    urlList.Add(item.ClickUrl);
                    currentListRdtBtn.Add(rdBtn);
                    if (!eleVisibility)
                        rdBtn.Visibility = Visibility.Hidden;
                }
                catch (Exception)
                {
                }
            });
            // Every entry may have failed, leaving the lists empty, in which case the default is
            // shown just as for an empty collection.
            if (currentListImg.Count > 0)
                ImageBehavior.SetAnimatedSource(displayImg, currentListImg[0]);
            else
            {
                AddDefualtBanner();
                HideBtn();
                return;
            }
            displayImg.IsEnabled = true;
            cursor = 0;
            if (!eleVisibility)
                HideBtn();
            // Later calls keep the existing timer instead of starting a second one.
            if (timer == null)
            {
                //滚动广告
                timer = new System.Threading.Timer((p) =>
                {

                    // The timer callback runs off the UI thread, and the handler touches controls,
                    // so it is marshalled through the dispatcher.
                    this.Dispatcher.Invoke(() =>
                    {
                        NextImg_MouseDown(null, null);
                    });
                }
                , null, 5 * 1000, 5 * 1000); ;
            }
        }
        //上一页
        private void PreImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentListImg == null)
                return;
            int count = stack.Children.Count;
            //Get Current rdo
            bool flag = true;
            // Wraps backwards: with 3 banners, Tag 0 becomes 2 and Tag 2 becomes 1; nothing moves
            // if the button at cursor is not checked.
            RadioButton cur = (RadioButton)stack.Children[cursor];
            if (cur.IsChecked.GetValueOrDefault() && flag == true)
            {
                flag = false;
                cur.IsChecked = false;
                int? curTag = (int)cur.Tag;
                if (curTag == 0)
                {
                    curTag = count - 1;
                }
                else
                {
                    curTag = curTag - 1;
                }

                ImageBehavior.SetAnimatedSource(displayImg, currentListImg[(int)curTag]);
                currentListRdtBtn[(int)curTag].IsChecked = true;
                cursor = (int)curTag;
            }
        }
        //下一页
        private void NextImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentListImg == null)
                return;
            int count = stack.Children.Count;
            //Get Current rdo
            bool flag = true;
            // Wraps forwards: with 3 banners, Tag 2 becomes 0 and Tag 0 becomes 1; nothing moves
            // if the button at cursor is not checked.
            RadioButton cur = (RadioButton)stack.Children[cursor];
            if (cur.IsChecked.GetValueOrDefault() && flag == true)
            {
                flag = false;

                cur.IsChecked = false;
                int? curTag = (int)cur.Tag;
                if (curTag == count - 1)
                {
                    curTag = 0;
                }
                else
                {
                    curTag = curTag + 1;
                }
                ImageBehavior.SetAnimatedSource(displayImg, currentListImg[(int)curTag]);
                currentListRdtBtn[(int)curTag].IsChecked = true;
                cursor = (int)curTag;
            }
        }
        //单选变化
        private void RdBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clears every button first so that only the clicked one stays checked.
            foreach (RadioButton item in stack.Children)
            {
                item.IsChecked = false;
            }
            RadioButton selected = (RadioButton)sender;
            selected.IsChecked = true;
            ImageBehavior.SetAnimatedSource(displayImg, currentListImg[((int)selected.Tag)]);
            cursor = (int)selected.Tag;
        }
        //页面点击打开
        private void displayImg_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Opens the click URL that is paired with the shown image.
            LibCommon.Utils.Link.OpenInBrowser(urlList[cursor]);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the rotation when the control leaves the visual tree.
            timer?.Dispose();
        }
    }
}
