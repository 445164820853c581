/*
 * Builds the list of screen pictures and animations for the list page and routes a clicked item to
 * the detail page. The list comes from ScreenPicService.GetList. Only when that call returns null
 * is a built-in JSON catalogue of local images parsed instead. A click runs GoAnimationDetailCmd,
 * which stores the item as the shared current selection. It then asks BaseModel to navigate to
 * AnimationDetailView with the item as a parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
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
using Prism.Mvvm;
using Window = System.Windows.Window;
using System.Windows.Threading;

 
namespace TorsaRa.ViewModels.Screen
{
    /// <summary>
    /// 动图与图片列表
    /// </summary>
    class AnimationListViewModel : BaseModel
    {
        /// <summary>
        /// 点击进入动图与图片详细
        /// </summary>
        public AnimationListViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            // The list is filled before the command exists, so the view gets a populated
            // ScreenPicList from construction onward.
            CreateTestData();
            GoAnimationDetailCmd = new DelegateCommand<ScreenPicModel>(NavigateToAnimationDetail);
        }

        /// <summary>
        /// 创建测试数据
        /// </summary>
        public void CreateTestData()
        {
            // Starting from an empty collection means the property is never null, even if nothing
            // is added later.
            ScreenPicList = new ObservableCollection<ScreenPicModel>();
            ScreenPicService sPS = new ScreenPicService();
            var rest = sPS.GetList();
            // A non-null result wins even when it is empty. An empty service list therefore gives
            // an empty page, and the built-in data is not used.
            if (rest != null)
            {
                ScreenPicList = new ObservableCollection<ScreenPicModel>(rest);
            }
            else
            {
                // The text relies on Json.NET's lenient parsing: single-quoted strings, and names
                // such as Freq and cate written without quotes, while Freq is quoted on some
                // lines. Ids are not unique: 8 appears twice, and 1 to 12 repeat across
                // categories; nothing in this class relies on them. For the gifs in the gif
                // folder, Freq equals the millisecond figure in the file name divided by ten, so
                // 03-150ms.gif has 15. Jpg entries give no Freq. The cate values 0 to 2 pick the
                // introduction text on the detail page. The line starting with // sits inside the
                // string, so it is JSON text rather than a C# comment.
                string jsonContent = @"
                [
                {'id':1,'title':'lannomex1','type':'gif','imagePath':'images\\screen\\0829\\1.gif',Freq:10,cate:0},
                {'id':2,'title':'lannomex2','type':'gif','imagePath':'images\\screen\\0829\\2.gif',Freq:10,cate:0},
                {'id':3,'title':'lannomex3','type':'gif','imagePath':'images\\screen\\0829\\3.gif',Freq:10,cate:0},
                {'id':4,'title':'lannomex4','type':'gif','imagePath':'images\\screen\\0829\\4.gif',Freq:10,cate:0},
                {'id':7,'title':'lannomex5','type':'gif','imagePath':'images\\screen\\0829\\5.gif','Freq':10,cate:0},
                {'id':8,'title':'lannomex6','type':'gif','imagePath':'images\\screen\\0829\\6.gif','Freq':10,cate:0},
                {'id':8,'title':'lannomex7','type':'gif','imagePath':'images\\screen\\0829\\7.gif','Freq':10,cate:0},

                {'id':9,'title':'精选n jpg1','type':'jpg','imagePath':'images\\screen\\n1.jpg',cate:0},
                {'id':10,'title':'精选n jpg2','type':'jpg','imagePath':'images\\screen\\n2.jpg',cate:0},
                {'id':11,'title':'精选n jpg3','type':'jpg','imagePath':'images\\screen\\n3.jpg',cate:0},
                {'id':12,'title':'精选n jpg4','type':'jpg','imagePath':'images\\screen\\n4.jpg',cate:0},

                {'id':1,'title':'精选jpg1','type':'jpg','imagePath':'images\\screen\\0.jpg',cate:1},
                {'id':2,'title':'精选动画2','type':'jpg','imagePath':'images\\screen\\1.jpg',cate:1},
                {'id':3,'title':'精选动画3','type':'jpg','imagePath':'images\\screen\\2.jpg',cate:1},
                {'id':4,'title':'精选动画4','type':'jpg','imagePath':'images\\screen\\3.jpg',cate:1},
                { 'id':5,'title':'精选动画5','type':'jpg','imagePath':'images\\screen\\4.jpg',cate:1},
                { 'id':6,'title':'精选动画6','type':'jpg','imagePath':'images\\screen\\5.jpg',cate:1},
                { 'id':7,'title':'精选动画7','type':'jpg','imagePath':'images\\screen\\6.jpg',cate:1},
                { 'id':8,'title':'精选动画8','type':'jpg','imagePath':'images\\screen\\7.jpg',cate:1},
                { 'id':9,'title':'精选动画9','type':'jpg','imagePath':'images\\screen\\8.jpg',cate:1},
                { 'id':10,'title':'精选动画10','type':'jpg','imagePath':'images\\screen\\9.jpg',cate:1},
                { 'id':11,'title':'精选动画11','type':'jpg','imagePath':'images\\screen\\10.jpg',cate:1},

                {'id':12,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\01-200ms.gif','Freq':20,cate:2},
                {'id':13,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\02-200ms.gif','Freq':20,cate:2},
                {'id':14,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\03-150ms.gif','Freq':15,cate:2},
                {'id':15,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\04-100ms.gif','Freq':10,cate:2},
                {'id':16,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\05-150ms.gif','Freq':15,cate:2},
                {'id':17,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\06-100ms.gif','Freq':10,cate:2},
                {'id':18,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\07-150ms.gif','Freq':15,cate:2},
                {'id':19,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\08-150ms.gif','Freq':15,cate:2},
                {'id':20,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\09-200ms.gif','Freq':20,cate:2},
                {'id':21,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\10-100ms.gif','Freq':10,cate:2},

                {'id':22,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\11-200ms.gif','Freq':20,cate:2},
                {'id':23,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\12-100ms.gif','Freq':10,cate:2},
                {'id':24,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\13-100ms.gif','Freq':10,cate:2},
                {'id':25,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\14-200ms.gif','Freq':20,cate:2},
                {'id':26,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\15-100ms.gif','Freq':10,cate:2},
                {'id':27,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\16-100ms.gif','Freq':10,cate:2},
                {'id':28,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\17-200ms.gif','Freq':20,cate:2},
                {'id':29,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\18-100ms.gif','Freq':10,cate:2},
                {'id':30,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\19-200ms.gif','Freq':20,cate:2},
                {'id':31,'title':'精选动画1','type':'gif','imagePath':'images\\screen\\gif\\20-100ms.gif','Freq':10,cate:2},

                //{'id':31,'title':'主播1','type':'gif','imagePath':'images\\screen\\gif\\t3.gif','Freq':20,cate:3},
                ]";
                if (jsonContent != "")
                {
                    // Deserialization builds all the models at once. The loop then adds each one
                    // to the collection, which raises a change notification per item.
                    ScreenPicModel[] sPMS = JsonConvert.DeserializeObject<ScreenPicModel[]>(jsonContent);
                    for (int i = 0; i < sPMS.Length; i++)
                    {
                        // The verbatim string keeps the doubled backslashes, and JSON turns each
                        // pair into one. So 'images\\screen\\n1.jpg' becomes images\screen\n1.jpg.
                        // That path is appended to the application's base directory, giving the
                        // absolute path the detail page converts.
                        sPMS[i].ImageFullPath = AppDomain.CurrentDomain.BaseDirectory + sPMS[i].ImagePath;
                        ScreenPicList.Add(sPMS[i]);
                    }
                }
            }
        }

        private DelegateCommand<ScreenPicModel> goAnimationDetailCmd;

        /// <summary>
        /// 页面跳转到动图详情导航命令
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
            // The shared selection is set first, so a detail page built during this navigation
            // already reads this item; the item is also passed as the "screenPic" parameter. A
            // null item clears the shared selection, and OnNavigateToDetail then returns without
            // navigating.
            CurrentScreenPicInfo = sPM;
            OnNavigateToDetail("AnimationDetailView", CurrentScreenPicInfo);
        }
    }
}
