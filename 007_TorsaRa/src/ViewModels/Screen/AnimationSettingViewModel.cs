/*
 * Backs the recommended-animations page. It fills ScreenPicList from ScreenPicService.GetRecomment
 * and falls back to six built-in local gifs when the service returns null. It opens
 * AnimationDetailView for a clicked item the same way the list page does. Each construction also
 * stores the new object in a static field, so other code can reach the current page through
 * getInstance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views;
using TorsaRa.Views.Screen;
using LibCommon.Model;
using LibCommon.Utils;
using Middleware;
using Prism.Commands;

using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using LibCommon.Common.Lib;
using Newtonsoft.Json;
using Prism.Common;
using Point = System.Windows.Point;
using ComboBox = System.Windows.Controls.ComboBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using TextBox = System.Windows.Controls.TextBox;
using Newtonsoft.Json.Converters;
using TorsaRa.Common.Event;

namespace TorsaRa.ViewModels.Screen
{
    /// <summary>
    /// 动图页面
    /// </summary>
    class AnimationSettingViewModel : ScreenIndexViewModel
    {
        /// <summary>
        /// Overwritten by every construction, so it holds the most recently built page. It is null
        /// until the first one is built.
        /// </summary>
        public static AnimationSettingViewModel instance;

        /// <summary>
        /// 动图修改页面
        /// </summary>
        public AnimationSettingViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            // Set first, so getInstance already returns this object while the rest of the
            // constructor runs.
            instance = this;
            CreateTestData();
            GoAnimationDetailCmd = new DelegateCommand<ScreenPicModel>(NavigateToAnimationDetail);
            // Runs last, after the list is loaded and the command is set.
            InitData();
        }

        public static AnimationSettingViewModel getInstance()
        {
            return instance;
        }
        private DelegateCommand<ScreenPicModel> goAnimationDetailCmd;
        /// <summary>
        /// 页面跳转图片详情导航命令
        /// </summary>
        public DelegateCommand<ScreenPicModel> GoAnimationDetailCmd
        {
            get => goAnimationDetailCmd;
            private set
            {
                if (Equals(goAnimationDetailCmd, value))
                    return;
                goAnimationDetailCmd = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(GoAnimationDetailCmd)));
            }
        }

        /// <summary>
        /// 跳转动图详情页前执行
        /// </summary>
        /// <param name="sPM"></param>
        public void NavigateToAnimationDetail(ScreenPicModel sPM)
        {
            // The shared selection is set before navigation, so the detail page's constructor sees
            // this item. A null item clears the selection, and no navigation follows.
            CurrentScreenPicInfo = sPM;
            OnNavigateToDetail("AnimationDetailView", CurrentScreenPicInfo);
        }

        /// <summary>
        /// 创建测试数据
        /// </summary>
        public void CreateTestData()
        {
            ScreenPicList = new ObservableCollection<ScreenPicModel>();
            ScreenPicService sPS = new ScreenPicService();
            // A null result selects the built-in data. Any non-null result, including an empty
            // one, is used as it is.
            var rest = sPS.GetRecomment();
            if (rest != null)
            {
                ScreenPicList = new ObservableCollection<ScreenPicModel>(rest);
            }
            else
            {
                // Uses the same lenient Json.NET format as the full list: six gifs, all in cate 0,
                // each with Freq 10.
                string jsonContent = @"[
                                {'id':1,'title':'精选n jpg1','type':'gif','imagePath':'images\\screen\\0829\\1.gif','Freq':10,cate:0},
                                {'id':2,'title':'精选n jpg2','type':'gif','imagePath':'images\\screen\\0829\\2.gif','Freq':10,cate:0},
                                {'id':3,'title':'精选n jpg3','type':'gif','imagePath':'images\\screen\\0829\\3.gif','Freq':10,cate:0},
                                {'id':4,'title':'精选n jpg4','type':'gif','imagePath':'images\\screen\\0829\\4.gif','Freq':10,cate:0},
                                {'id':7,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\0829\\5.gif','Freq':10,cate:0},
                                {'id':8,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\0829\\6.gif','Freq':10,cate:0},
                                ]";
                if (jsonContent != "")
                {
                    ScreenPicModel[] sPMS = JsonConvert.DeserializeObject<ScreenPicModel[]>(jsonContent);
                    for (int i = 0; i < sPMS.Length; i++)
                    {
                        // Each relative path becomes absolute under the application's base
                        // directory, so the detail page can convert the file directly.
                        sPMS[i].ImageFullPath = AppDomain.CurrentDomain.BaseDirectory + sPMS[i].ImagePath;
                        ScreenPicList.Add(sPMS[i]);
                    }
                }
            }
        }
    }
}
