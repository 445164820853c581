/*
 * Backs the connection help page for one product series. OnNavigatedTo stores the series string
 * passed by navigation and calls InitUIData, which fills bindable image paths, localized
 * instruction texts and two visibility flags for the wired and wireless steps. ConnectTypeCommand
 * drives the IsType*Checkd flags so that at most one of the three connection types is selected at
 * a time. While no device is connected, ConfirmNavigationRequest keeps the user here unless the
 * target is the unconnected page. UnableConnectCmd branches on the same stored series to start a
 * firmware upgrade or open a driver help page in the browser.
 */
using TorsaRa.Common;

using LibCommon;

using Prism.Commands;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

using System;

using DataManager = TorsaRa.Common.DataManager;
using Extensions = TorsaRa.Common.Extensions;

namespace TorsaRa.ViewModels.GamePad
{
    /// <summary>
    /// Implements Prism's confirmation and navigation hooks. Every bound property below raises
    /// PropertyChanged only when its value actually changes.
    /// </summary>
    public class UnConDetailViewModel : BindableBase, IConfirmNavigationRequest, INavigationAware
    {
        private readonly IContainerProvider containerProvider;
        private readonly IRegionManager regionManager;


        /// <summary>
        /// The page starts with the first of the three connection types selected.
        /// </summary>
        public UnConDetailViewModel(IContainerProvider containerProvider, IRegionManager regionManager)
        {
            IsType0Checkd = true;
            IsType1Checkd = false;
            IsType2Checkd = false;

            this.containerProvider = containerProvider;
            this.regionManager = regionManager;
        }


        /// <summary>
        /// Product series key taken from the "series" navigation parameter. InitUIData and
        /// ExecuteUnableConnectCmd both branch on it, so it must be assigned before either one
        /// runs.
        /// </summary>
        private string series;
        /// <summary>
        /// Resets both layout flags to true, then the matching series case sets the paths, texts
        /// and flags. Any series not listed falls to the default branch, so call this only after
        /// series is assigned.
        /// </summary>
        public void InitUIData()
        {
            // The page defaults to the two-item layout; only the k2 and k1 cases switch it off.
            IsShowTwoJpgBox = true;
            IsShowTwoTextBox = true;

            // 根据产品类型判断, 默认为f3p

            switch (series)
            {
                // k2 and k1 use a single wired image and text, so WiredJpg2 and WiredText2 are not
                // assigned here. They keep any earlier value but stay hidden because both flags
                // become false.
                case "k2":
                    WiredJpg1 = "/Assets/Resources/connect/product/k2/y1.png"; 
                    WiressJpg2 = "/Assets/Resources/connect/product/k2/w2.png"; 
                    WiressJpg3 = "/Assets/Resources/connect/product/k2/w3.png";

                    WiredText1 = Assets.Localization.Language.StrResources.Connect_Mode1_1_K1; 
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_F3_Wreless1; 
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_K2_Wireless2; 
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_K2_Wireless3; 
                    IsShowTwoJpgBox = false;
                    IsShowTwoTextBox = false;
                    break;
                // Uses the same texts as k2 except the third wireless step, and takes its images
                // from the common product folder.
                case "k1":
                    WiredJpg1 = "/Assets/Resources/product/common/connect/k1/y1.png";
                    WiressJpg1 = "/Assets/Resources/connect/method/w1.png";
                    WiressJpg2 = "/Assets/Resources/product/common/connect/k1/w2.png";
                    WiressJpg3 = "/Assets/Resources/product/common/connect/k1/w3.png";
                    WiredText1 = Assets.Localization.Language.StrResources.Connect_Mode1_1_K1;
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_F3_Wreless1;
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_K2_Wireless2;
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_Mode2_3_K1;
                    IsShowTwoJpgBox = false;
                    IsShowTwoTextBox = false;
                    break;
                // fp2 and fp3 assign identical texts and differ only in the image folder.
                case "fp2":
                    WiredJpg1 = "/Assets/Resources/product/common/connect/fp2/wired1.png";
                    WiredJpg2 = "/Assets/Resources/product/common/connect/fp2/wired2.png";
                    WiressJpg1 = "/Assets/Resources/product/common/connect/fp2/wireless1.png";
                    WiressJpg2 = "/Assets/Resources/product/common/connect/fp2/wireless2.png";
                    WiressJpg3 = "/Assets/Resources/product/common/connect/fp2/wireless3.png";
                    WiredText1 = Assets.Localization.Language.StrResources.Connect_FP2_Wired1;
                    WiredText2 = Assets.Localization.Language.StrResources.Connect_FP2_Wired_Wireless3;
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_FP2_Wireless1;
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_FP2_Wireless2;
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_FP2_Wired_Wireless3;
                    IsShowTwoJpgBox = true;
                    IsShowTwoTextBox = true;
                    break;
                case "fp3":
                    WiredJpg1 = "/Assets/Resources/product/common/connect/fp3/wired1.png";
                    WiredJpg2 = "/Assets/Resources/product/common/connect/fp3/wired2.png";
                    WiressJpg1 = "/Assets/Resources/product/common/connect/fp3/wireless1.png";
                    WiressJpg2 = "/Assets/Resources/product/common/connect/fp3/wireless2.png";
                    WiressJpg3 = "/Assets/Resources/product/common/connect/fp3/wireless3.png";
                    WiredText1 = Assets.Localization.Language.StrResources.Connect_FP2_Wired1;
                    WiredText2 = Assets.Localization.Language.StrResources.Connect_FP2_Wired_Wireless3;
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_FP2_Wireless1;
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_FP2_Wireless2;
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_FP2_Wired_Wireless3;
                    IsShowTwoJpgBox = true;
                    IsShowTwoTextBox = true;
                    break;
                // The paths are built from series, which is always "m1" in this case, for example
                // /Assets/Resources/product/common/connect/m1/wired1.png.
                case "m1":
                    WiredJpg1 = "/Assets/Resources/product/common/connect/" + series + "/wired1.png";
                    WiredJpg2 = "/Assets/Resources/product/common/connect/" + series + "/wired2.png";
                    WiressJpg1 = "/Assets/Resources/product/common/connect/" + series + "/wireless1.png";
                    WiressJpg2 = "/Assets/Resources/product/common/connect/" + series + "/wireless2.png";
                    WiressJpg3 = "/Assets/Resources/product/common/connect/" + series + "/wireless3.png";
                    WiredText1 = Assets.Localization.Language.StrResources.Connect_M1_Wireless1;
                    WiredText2 = Assets.Localization.Language.StrResources.Connect_M1_Wireless2;
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_M1_Wired1;
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_M1_Wired2;
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_M1_Wired3;
                    IsShowTwoJpgBox = true;
                    IsShowTwoTextBox = true;
                    break;
                // Texts match the default f3p branch; only the image folder changes.
                case "f4p": //F4P与F3P图片差异化
                    WiredJpg1 = "/Assets/Resources/connect/product/f4/y1.png";
                    WiredJpg2 = "/Assets/Resources/connect/product/f4/y2.png";
                    WiressJpg1 = "/Assets/Resources/connect/product/f4/w1.png";
                    WiressJpg2 = "/Assets/Resources/connect/product/f4/w2.png";
                    WiressJpg3 = "/Assets/Resources/connect/product/f4/w3.png";
                    WiredText1 = Assets.Localization.Language.StrResources.Connect_F3_Wired1;
                    WiredText2 = Assets.Localization.Language.StrResources.Connect_F3_Wired2;
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_F3_Wreless1;
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_F3_Wireless2;
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_F3_Wireless3;
                    IsShowTwoJpgBox = true;
                    IsShowTwoTextBox = true;
                    break;
                // Any series not matched above lands here, including "f3p" and any unexpected
                // value.
                default: // f3p
                    WiredJpg1 = "/Assets/Resources/connect/method/y1.png";
                    WiredJpg2 = "/Assets/Resources/connect/method/y2.png";
                    WiressJpg1 = "/Assets/Resources/connect/method/w1.png";
                    WiressJpg2 = "/Assets/Resources/connect/method/w2.png";
                    WiressJpg3 = "/Assets/Resources/connect/method/w3.png";
                    WiredText1 = Assets.Localization.Language.StrResources.Connect_F3_Wired1;
                    WiredText2 = Assets.Localization.Language.StrResources.Connect_F3_Wired2;
                    WiressText1 = Assets.Localization.Language.StrResources.Connect_F3_Wreless1;
                    WiressText2 = Assets.Localization.Language.StrResources.Connect_F3_Wireless2;
                    WiressText3 = Assets.Localization.Language.StrResources.Connect_F3_Wireless3;
                    IsShowTwoJpgBox = true;
                    IsShowTwoTextBox = true;
                    break;
            }
            
            // Runs after every branch, so the dongle image replaces whatever WiressJpg1 the case
            // chose. k2 depends on this because it sets no WiressJpg1 itself.
            WiressJpg1 = "/Assets/Resources/connect/common/dongle.png";
        }
        private DelegateCommand<string> _ConnectTypeCommand;
        public DelegateCommand<string> ConnectTypeCommand
        {
            // The command is created on first read and then cached, so bindings always get the
            // same instance.
            get => _ConnectTypeCommand ?? (_ConnectTypeCommand = new DelegateCommand<string>(ExecuteConnectTypeCommand));
        }

        // 底部单选按钮状态
        private bool isType0Checkd;
        private bool isType1Checkd;
        private bool isType2Checkd;
        /// <summary>
        /// Clears all three flags first so that at most one ends up checked. "0", "1" or "2" checks
        /// the matching flag; any other value leaves none checked.
        /// </summary>
        void ExecuteConnectTypeCommand(string param)
        {
            IsType0Checkd = false;
            IsType1Checkd = false;
            IsType2Checkd = false;
            if (param == "0")
            {
                IsType0Checkd = true;
            } else if (param == "1")
            {
                IsType1Checkd = true;
            } else if (param == "2")
            {
                IsType2Checkd = true;
            }
        }
        /// <summary>
        /// Returns early on an equal value so no redundant PropertyChanged is raised; the other two
        /// flags follow the same pattern.
        /// </summary>
        public bool IsType0Checkd
        {
            get { return isType0Checkd; }
            set
            {
                if (isType0Checkd == value)
                    return;
                isType0Checkd = value;
                RaisePropertyChanged();
            }
        }
        public bool IsType1Checkd
        {
            get { return isType1Checkd; }
            set
            {
                if (isType1Checkd == value)
                    return;
                isType1Checkd = value;
                RaisePropertyChanged();
            }
        }
        public bool IsType2Checkd
        {
            get { return isType2Checkd; }
            set
            {
                if (isType2Checkd == value)
                    return;
                isType2Checkd = value;
                RaisePropertyChanged();
            }
        }
        
        #region IConfirmNavigationRequest
        /// <summary>
        /// Navigation is allowed by default and blocked when the shared connection state reports
        /// disconnected. The unconnected-page target is then let through regardless, because that
        /// check runs after the connection check and overrides it.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            bool isContinue = true;
            // 未连接状态 拦截页面导航
            if (!DataManager.UniqueData.IsConnected)
            {
                isContinue = false;
            }

            // 是连接页面
            if (navigationContext.Uri.ToString() == Extensions.PrismManager.UnConnectView)
            {
                isContinue = true;
            }

            // Passing false cancels the navigation and the user stays on this page.
            continuationCallback.Invoke(isContinue);
        }
        // 页面渲染后
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // 获取跳转至本页面的参数
            series = navigationContext.Parameters["series"].ToString();
            // 根据series, 渲染界面

            InitUIData();
        }
        // 跳转到本身页面时,是否重建页面
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a fresh view and view model for each navigation
            // here instead of reusing this one, so state does not carry over.
            return false;
        }
        // 退出本页面时
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
        #endregion

        #region 安装修复程序
        private DelegateCommand _UnableConnectCmd;
        public DelegateCommand UnableConnectCmd
        {
            // Created lazily and cached, like ConnectTypeCommand.
            get => _UnableConnectCmd ?? (_UnableConnectCmd = new DelegateCommand(ExecuteUnableConnectCmd));
        }
        /// <summary>
        /// k1 hands off to the main window's firmware upgrade for k1. f3p and every other series
        /// open the same driver help page in the browser.
        /// </summary>
        private void ExecuteUnableConnectCmd()
        {
            switch (series)
            {
                case "k1":
                MainWindowViewModel.GetInstance().FirmwareUpgrade("k1");
                    break;
                case "f3p":
                    LibCommon.Utils.Link.OpenInBrowser("https://docs.example/usb-driver-help");
                    break;
                default:
                    LibCommon.Utils.Link.OpenInBrowser("https://docs.example/usb-driver-help");
                    break;
            }
            
        }
        #endregion

        #region 视图绑定

        #region
        /// <summary>
        /// The string properties below compare with ordinal equality, so a setter raises
        /// PropertyChanged only when the characters differ exactly; null compared with null counts
        /// as equal.
        /// </summary>
        private string _WiredJpg1;
        public string WiredJpg1
        {
            get { return _WiredJpg1; }
            set { if (string.Equals(_WiredJpg1, value, StringComparison.Ordinal)) return; _WiredJpg1 = value; RaisePropertyChanged(); }
        }

        private string _WiredJpg2;
        public string WiredJpg2
        {
            get { return _WiredJpg2; }
            set { if (string.Equals(_WiredJpg2, value, StringComparison.Ordinal)) return; _WiredJpg2 = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The initial false is visible only before the first InitUIData call, since every call
        /// sets this flag.
        /// </summary>
        private bool _IsShowTwoJpgBox = false;
        public bool IsShowTwoJpgBox
        {
            get { return _IsShowTwoJpgBox; }
            set { if (_IsShowTwoJpgBox == value) return; _IsShowTwoJpgBox = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Every series ends up with the dongle image here, because InitUIData overwrites this
        /// value after its switch.
        /// </summary>
        private string _WiressJpg1;
        public string WiressJpg1
        {
            get { return _WiressJpg1; }
            set { if (string.Equals(_WiressJpg1, value, StringComparison.Ordinal)) return; _WiressJpg1 = value; RaisePropertyChanged(); }
        }

        private string _WiressJpg2;
        public string WiressJpg2
        {
            get { return _WiressJpg2; }
            set { if (string.Equals(_WiressJpg2, value, StringComparison.Ordinal)) return; _WiressJpg2 = value; RaisePropertyChanged(); }
        }

        private string _WiressJpg3;
        public string WiressJpg3
        {
            get { return _WiressJpg3; }
            set { if (string.Equals(_WiressJpg3, value, StringComparison.Ordinal)) return; _WiressJpg3 = value; RaisePropertyChanged(); }
        }

        private string _WiredText1;
        public string WiredText1
        {
            get { return _WiredText1; }
            set { if (string.Equals(_WiredText1, value, StringComparison.Ordinal)) return; _WiredText1 = value; RaisePropertyChanged(); }
        }

        private string _WiredText2;
        public string WiredText2
        {
            get { return _WiredText2; }
            set { if (string.Equals(_WiredText2, value, StringComparison.Ordinal)) return; _WiredText2 = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// As with IsShowTwoJpgBox, InitUIData decides this flag for each series.
        /// </summary>
        private bool _IsShowTwoTextBox;
        public bool IsShowTwoTextBox
        {
            get { return _IsShowTwoTextBox; }
            set { if (_IsShowTwoTextBox == value) return; _IsShowTwoTextBox = value; RaisePropertyChanged(); }
        }

        private string _WiressText1;
        public string WiressText1
        {
            get { return _WiressText1; }
            set { if (string.Equals(_WiressText1, value, StringComparison.Ordinal)) return; _WiressText1 = value; RaisePropertyChanged(); }
        }

        private string _WiressText2;
        public string WiressText2
        {
            get { return _WiressText2; }
            set { if (string.Equals(_WiressText2, value, StringComparison.Ordinal)) return; _WiressText2 = value; RaisePropertyChanged(); }
        }

        
        /// <summary>
        /// Every series case assigns this text, so it never keeps a value from an earlier series.
        /// </summary>
        private string _WiressText3;
        public string WiressText3
        {
            get { return _WiressText3; }
            set { if (string.Equals(_WiressText3, value, StringComparison.Ordinal)) return; _WiressText3 = value; RaisePropertyChanged(); }
        }

        #endregion

        #endregion
    }
}
