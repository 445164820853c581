/*
 * Base view model for the screen-picture pages. It holds the region manager and navigation
 * journal, the picture list, the selection shared by all pages, the two menu-button states and the
 * default image for the connected gamepad. OnNavigateTo switches menu pages and marks which button
 * is pressed; OnNavigateToDetail opens a page with a picture parameter. Both store the resulting
 * journal so GoBackCmd can step back. InitData picks the default image path and the visible device
 * box from UniqueData.SelFDGDeviceInfo, and OnNavigateTo runs it again when MyAnimationView opens.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Extensions;
using TorsaRa.Views.Screen;
using LibCommon.Model;
using LibCommon.Utils;
 
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;

namespace TorsaRa.ViewModels.Screen
{
    /// <summary>
    /// 动图设置页面基类
    /// </summary>
    public class BaseModel : NavigationViewModel
    {
       

        /// <summary>
        /// Set only by the two-argument constructor. The parameterless constructor leaves it null.
        /// </summary>
        protected readonly IRegionManager _regionManager;
        /// <summary>
        /// Filled by each navigation callback. While it is still null, GoBackCmd opens the setting
        /// page instead of going back.
        /// </summary>
        protected IRegionNavigationJournal journal;
        private DelegateCommand _goBackCmd;

        private ObservableCollection<ScreenPicModel> _screenPicList;//动图列表
        private static ScreenPicModel currentScreenPicInfo;//当前选中的动图信息

        private bool _isButtonPressed;//页面主按钮是否选中
        private bool _isButtonPressed2;//页面主按钮是否选中

        private string _defaultGif;
        /// <summary>
        /// A fixed path. InitData sets DefaultGif, not this field.
        /// </summary>
        public string DefaultGifPath = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\default_ani.gif";
        private bool _IsShowK2Box;
        private bool _IsShowK1Box;
        public BaseModel()
        {
            
        }

        public void InitData()
        {
            // Reset to the K1 layout first, so only a K2 device switches the boxes below.
            IsShowK1Box = true;
            IsShowK2Box = false;
            // The variants are checked in order, so a device that matches more than one gets the
            // first. ACC and WELTAREX use a jpg, the rest a gif.
            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2EVA\\default.gif";
                }
                else if (GamePadVersionUtils.IsK2STN(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2STN\\default.gif";
                }
                else if (GamePadVersionUtils.IsK2ACC(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2ACC\\default.jpg";
                }
                else if (GamePadVersionUtils.IsWELTAREX(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2WELTAREX\\default.jpg";
                }
                else
                {
                    // Any other K2 device uses its ResName as the folder, so a ResName of X gives
                    // images\default\X\default.gif.
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\" + UniqueData.SelFDGDeviceInfo.ResName + "\\default.gif";
                } 
                IsShowK2Box = true;
                IsShowK1Box = false;

            }
            else if (UniqueData.SelFDGDeviceInfo?.DeviceId == 29)
            {
                // A non-K2 device with DeviceId 29 gets its own default gif but keeps the K1 box.
                DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K1Pirate\\default_ani.gif";
            }
            else
            {
                DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\default_ani.gif";
            }
        }

        /// <summary>
        /// 菜单切换
        /// </summary>
        /// <param name="str"></param>
        public void OnNavigateTo(string str)
        {
            // An empty or whitespace name changes neither the buttons nor the page.
            if (string.IsNullOrWhiteSpace(str)) return;
            // Only the setting page sets the first button. Any other page name sets the second.
            if (str == PrismManager.AnimationSettingView)
            {
                IsButtonPressed = true;
                IsButtonPressed2 = false;
            }
            else
            {
                IsButtonPressed2 = true;
                IsButtonPressed = false;
            }

            // Reloads the default image and boxes, so they follow the device selected at this
            // moment.
            if (str == "MyAnimationView")
            {
                InitData();
            }


            // The journal is taken from the navigation result in the callback, ready for
            // GoBackCmd.
            _regionManager.Regions[PrismManager.ScreenMainRegionName]
                .RequestNavigate(str, (NavigationResult back) =>
                  {
                      journal = back.Context.NavigationService.Journal;
                  });
        }

        /// <summary>
        /// 页面跳转图片动图详情
        /// </summary>
        /// <param name="str"></param>
        /// <param name="screenPic"></param>
        public void OnNavigateToDetail(string str, ScreenPicModel screenPic)
        {
            if (string.IsNullOrWhiteSpace(str)) return;
            // A null picture stops here, so the detail page is never opened by this method without
            // its "screenPic" parameter.
            if (screenPic == null) return;
            NavigationParameters para = new NavigationParameters();
            para.Add("screenPic", screenPic);
            _regionManager.Regions[PrismManager.ScreenMainRegionName]
                .RequestNavigate(str, (NavigationResult back) =>
                {
                    journal = back.Context.NavigationService.Journal;
                }, para);
        }

        /// <summary>
        /// 返回菜单
        /// </summary>
        public DelegateCommand GoBackCmd
            => _goBackCmd ?? (_goBackCmd = new DelegateCommand(ExecuteGoBackCmd));

        /// <summary>
        /// With a journal, it goes back only when there is an entry to return to, and otherwise
        /// does nothing. Without a journal, it opens the setting page, and that navigation then
        /// records one.
        /// </summary>
        private void ExecuteGoBackCmd()
        {
            if (journal != null)
            {
                if (journal.CanGoBack)
                {
                    journal.GoBack();
                }
            }
            else
            {
                OnNavigateTo(PrismManager.AnimationSettingView);
            }
        }

        public BaseModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider)
        {
            // The container goes to NavigationViewModel, which resolves the event aggregator from
            // it.
            _regionManager = regionManager;

        }

        /// <summary>
        /// 动图列表
        /// </summary>
        public ObservableCollection<ScreenPicModel> ScreenPicList
        {
            get
            {
                return _screenPicList;
            }
            set
            {
                // ObservableCollection compares by reference here, so assigning a new collection
                // always notifies, even when it holds the same items.
                if (Equals(_screenPicList, value))
                    return;
                _screenPicList = value;
                this.RaisePropertyChanged(nameof(ScreenPicList));
            }
        }

        /// <summary>
        /// 当前选中的动图信息
        /// </summary>
        public ScreenPicModel CurrentScreenPicInfo
        {
            // The field is static, so every screen page shares the selected picture.
            get
            {
                return currentScreenPicInfo;
            }
            set
            {
                // There is no equality check, so every assignment notifies, but only bindings on
                // this instance. Other pages see the new value only when they read it again.
                currentScreenPicInfo = value;
                RaisePropertyChanged(nameof(CurrentScreenPicInfo));
            }
        }

        /// <summary>
        /// 页面主按钮是否选中
        /// </summary>
        public bool IsButtonPressed
        {
            get { return _isButtonPressed; }
            set
            {
                if (_isButtonPressed == value) return;
                _isButtonPressed = value;
                RaisePropertyChanged(nameof(IsButtonPressed));
            }
        }

        public bool IsButtonPressed2
        {
            get { return _isButtonPressed2; }
            set
            {
                if (_isButtonPressed2 == value) return;
                _isButtonPressed2 = value;
                RaisePropertyChanged(nameof(IsButtonPressed2));
            }
        }

        public string DefaultGif
        {
            get => _defaultGif;
            set
            {
                if (string.Equals(_defaultGif, value, StringComparison.Ordinal))
                    return;
                _defaultGif = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(DefaultGif)));
            }
        }

        /// <summary>
        /// After InitData this is true only for K2 devices, and IsShowK1Box holds the opposite
        /// value.
        /// </summary>
        public bool IsShowK2Box
        {
            get { return _IsShowK2Box; }
            set
            {
                if (_IsShowK2Box == value) return;
                _IsShowK2Box = value;
                RaisePropertyChanged(nameof(IsShowK2Box));
            }
        }

        public bool IsShowK1Box
        {
            get { return _IsShowK1Box; }
            set
            {
                if (_IsShowK1Box == value) return;
                _IsShowK1Box = value;
                RaisePropertyChanged(nameof(IsShowK1Box));
            }
        }

    }
}
