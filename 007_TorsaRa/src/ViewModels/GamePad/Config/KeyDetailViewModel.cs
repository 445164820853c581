/*
 * Drives the per-key settings dialog. It takes the key mapping the dialog view holds and picks the
 * tab to open (mapping, burst, macro or single-click burst) from the map type. When the device
 * supports GLB burst, it also uses the burst settings fetched for that key, and it builds the
 * theme from the selected device. On a tab change it detaches the edit, burst and macro handlers,
 * then attaches the edit or macro handler for tabs 0 and 2. SetSubscribe and UnSubscribe start or
 * stop native gamepad listening and hook this instance's handler into the shared GamePadDataEvent.
 * Static fields (the last instance, burst info, the pressed-key table) are shared with the
 * sub-view-models.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Model;
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TorsaRa.Assets.Localization.Language;
using System.ComponentModel;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// The constructor runs for every subclass, such as KeyEditViewModel, so building a subclass
    /// also runs this class's InitData and repoints the static instance.
    /// </summary>
    class KeyDetailViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Holds whichever object was constructed last, including subclasses. It is assigned only
        /// after InitData yields, so it still holds the previous object while InitData's
        /// synchronous part runs.
        /// </summary>
        public static KeyDetailViewModel instance;
        /// <summary>
        /// Filled by InitData only when the device supports GLB burst; being static, it otherwise
        /// keeps whatever an earlier dialog stored.
        /// </summary>
        public static KeyBurstModel KeyBurstInfo;
        #region Field
        private string title;
        private GamepadConfigBean.KeyMappingBean keyMap;
        private int _selectedTabIndex;
        /// <summary>
        /// 按键鼠标按键检测
        /// </summary>
        public static bool[,] PushKeyStatus = new bool[3, 8]
        {
            { false,false, false, false,false, false, false, false },
            { false, false,false, false,false, false, false,  false },
            {false, false,false, false, false,false, false, false },
        };
        /// <summary>
        /// Three rows of eight, one row per status byte that KeyEditViewModel reads. Row r, bit b
        /// is key id 8*r+b, so row 1, bit 2 ("LB") is id 10. PushKeyStatus has the same 3x8 shape.
        /// </summary>
        public static string[,] gamePadKey = new string[3, 8] { { "Up", "Right", "Down", "Left", "A", "B", "Select", "X" }, { "Y", "Start", "LB", "RB", "LT", "RT", "THL", "THR" }, { "C", "Z", "M1", "M2", "M3", "M4", "M5", "M6" } };
        /// <summary>
        /// Under the 8*row+bit numbering, ids 16 to 23 are exactly the third row of gamePadKey.
        /// </summary>
        public static byte[] ExtkeyIds = new byte[8] { 16, 17, 18, 19, 20, 21, 22, 23 };

        public static int SelectType = 0;

        private DelegateCommand<string> _GoNavCommand;
        private DelegateCommand<SelectionChangedEventArgs> _tabSelectionChangedCommand;
        /// <summary>
        /// Re-entry flag for UnSubscribe, cleared again in its finally block.
        /// </summary>
        public bool IsProcessUnSubscribe = false;

        /// <summary>
        /// The handler SetSubscribe attaches to GamePadDataEvent. Each instance keeps its own, set
        /// through setIDeviceOperateData.
        /// </summary>
        private IDeviceOperateData mIDeviceOperateData = null;

        private Common.Model.UI.ThemeModel themeModel;
        private string successInfo;
        private string failedInfo;
        private bool isShowSuccessInfo;
        private bool isShowFailedInfo;
        private bool _IsShowBurstBoxTab;
        private bool _IsShowBoxInSwitchMode;
        /// <summary>
        /// KeyEditViewModel skips any report whose bytes equal this array, which starts as 15 zero
        /// bytes.
        /// </summary>
        public byte[] LastBuffer = new byte[15];


        /// <summary>
        /// The Turbo value a key gets when the burst tab opens while its Turbo is 0.
        /// </summary>
        public int DefaultBrustNum = 15;

        #endregion



        #region Constructor
        public KeyDetailViewModel()
        {
            InitData();
            instance = this;
        }
        public static KeyDetailViewModel GetInstance()
        {
            return instance;
        }
        /// <summary>
        /// Declared async void, so it runs synchronously only up to the burst-info await. The
        /// constructor then returns and sets instance before the burst fields,
        /// IsShowBoxInSwitchMode and possibly SelectedTabIndex are updated. Without GLB burst
        /// support nothing is awaited, and all of it completes inside the constructor.
        /// </summary>
        public async void InitData()
        {
            FLog.d("KeyDetailViewModel InitData");
            KeyMap = KeyDetailView.keyMappingBean;

            // With no mapping, title, tab, theme and burst visibility all stay unset.
            if (KeyMap == null) return;

            Title = KeyMap.Key + "键设置";

            // Tab indexes follow the dialog's tab order: 0 mapping, 1 burst, 2 macro, 3
            // single-click burst. Any other map type leaves the index at its default 0.
            if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Normal || KeyMap.MapType == GamepadConfigBean.KeyMapType.Custom) //按键映射
            {
                SelectedTabIndex = 0;
            }
            else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.GLBBustCustomizeKey || KeyMap.MapType == GamepadConfigBean.KeyMapType.KbBustCustomizeKey || KeyMap.MapType == GamepadConfigBean.KeyMapType.GLBStepDownKey )//连发
            {
                SelectedTabIndex = 1;
            }
            else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Macro) //宏
            {
               
                SelectedTabIndex = 2;
            }
            else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.GLBBustKey || KeyMap.MapType == GamepadConfigBean.KeyMapType.KbSingleClickBust)
            {
                SelectedTabIndex = 3;
            }

           
               

            // Colors and paths come from the selected device. With no device selected, the
            // null-conditional parts become empty, giving "#" colors and IsIP false.
            ThemeModel = new Common.Model.UI.ThemeModel()
            {
                IsIP = UniqueData.SelFDGDeviceInfo?.IsIP == true,
                ThemeBgColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeBgColor,
                ThemeFrColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrColor,
                ThemeFrHoverColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor,
                ThemeHomeResource = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo?.ResName + "/ip_home.png",
                ThemeTestResource = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo?.ResName + "/test_bg.png",
            };
            // Visibility starts from plain burst support; the checks below can only turn it off.
            IsShowBurstBoxTab = GamePadVersionUtils.IsBurstSupport(UniqueData.SelFDGDeviceInfo);
            if (GamePadVersionUtils.IsGlbBurstSupport(UniqueData.SelFDGDeviceInfo))
            {
                if (KeyMap.KeyPosType == GamepadConfigBean.KeyPosTypeEnum.XBCustomized)
                {
                    IsShowBurstBoxTab = false;
                }
                // Fetched per key id. A null result hides the burst tab and leaves the mapping as
                // it is.
                KeyBurstInfo = await KeyBurstService.GetKeyBurstTask(KeyMap.KeyId);
                if (KeyBurstInfo == null || KeyMap.KeyPosType == GamepadConfigBean.KeyPosTypeEnum.XBCustomized)
                {
                    IsShowBurstBoxTab = false;
                }
                else
                {

                    // With the new burst function, the device's trigger type decides. Any trigger
                    // other than SingleClick opens the burst tab, copies frequency and trigger
                    // into the mapping, and turns a macro mapping into KbBustCustomizeKey. With
                    // SingleClick, the branches below reset TurboType to SingleClick, and Turbo
                    // becomes 15 only for KbBustCustomizeKey, otherwise 0.
                    if (GamePadVersionUtils.IsNewBurstFunc(UniqueData.SelFDGDeviceInfo))
                    {
                        if (KeyBurstInfo.TriggerType != GamepadConfigBean.KbBurstType.SingleClick)
                        {
                            SelectedTabIndex = 1;
                            keyMap.Turbo = (int)KeyBurstInfo.Frequence;
                            keyMap.TurboType = (int)KeyBurstInfo.TriggerType;
                            keyMap.MapShowRes = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";
                            if(keyMap.MapType == GamepadConfigBean.KeyMapType.Macro)
                            {
                                keyMap.MapType =GamepadConfigBean.KeyMapType.KbBustCustomizeKey;
                            }
                        }
                        else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Normal || KeyMap.MapType == GamepadConfigBean.KeyMapType.Custom)
                        {
                            keyMap.TurboType = (int)GamepadConfigBean.KbBurstType.SingleClick;
                            keyMap.Turbo = 0;
                        }
                        else if(KeyBurstInfo.TriggerType == GamepadConfigBean.KbBurstType.SingleClick && KeyMap.MapType == GamepadConfigBean.KeyMapType.KbBustCustomizeKey)
                        {
                            keyMap.TurboType = (int)GamepadConfigBean.KbBurstType.SingleClick;
                            keyMap.Turbo = 15;
                        }
                        else if (KeyBurstInfo.TriggerType == GamepadConfigBean.KbBurstType.SingleClick && KeyMap.MapType == GamepadConfigBean.KeyMapType.Macro)
                        {
                            keyMap.TurboType = (int)GamepadConfigBean.KbBurstType.SingleClick;
                            keyMap.Turbo = 0;
                        }
                        else if( KeyMap.MapType == GamepadConfigBean.KeyMapType.KbSingleClickBust)
                        {
                            keyMap.TurboType = (int)GamepadConfigBean.KbBurstType.SingleClick;
                            keyMap.Turbo = 0;
                        }
                    }
                    else
                    {
                        // Here a nonzero frequency alone selects the burst tab and copies the
                        // device values. A zero frequency leaves the mapping untouched.
                        if (KeyBurstInfo.Frequence != 0)
                        {
                            SelectedTabIndex = 1;
                            keyMap.Turbo = (int)KeyBurstInfo.Frequence;
                            keyMap.TurboType = (int)KeyBurstInfo.TriggerType;
                            keyMap.MapShowRes = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";
                        }
                    }
                }
            }
            
            // Any page mode other than "switch", including null, shows the box.
            if(UniqueData.PageMode == "switch")
            {
                IsShowBoxInSwitchMode = false;
            }
            else
            {
                IsShowBoxInSwitchMode = true;
            }
        }

        #endregion


        #region Property
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                RaisePropertyChanged();
            }
        }

        public GamepadConfigBean.KeyMappingBean KeyMap
        {
            get { return keyMap; }
            set
            {
                // A change also signals TabSelectionChangedCommand, so bound controls re-read the
                // command together with the new mapping.
                if (Equals(keyMap, value)) return;
                keyMap = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.TabSelectionChangedCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.KeyMap)));
            }
        }
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                // Assigning the current index raises nothing. A real change also re-signals
                // TabSelectionChangedCommand and is logged.
                if (_selectedTabIndex == value) return;
                _selectedTabIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.TabSelectionChangedCommand)));
                RaisePropertyChanged();
                FLog.d("SelectedTabIndexChange:" + SelectedTabIndex.ToString());
            }
        }

        #endregion




        #region Command

        /// <summary>
        /// Created once on first use. Navigation goes through the dialog view's static region
        /// manager into the key-detail region, so the view must have set that manager first.
        /// </summary>
        public DelegateCommand<string> GoNavCommand => _GoNavCommand ?? (_GoNavCommand = new DelegateCommand<string>(ExecuteGoNav));
        private void ExecuteGoNav(string nav)
        {
            KeyDetailView.regionManagers.Regions[PrismManager.ConfigKeyDetailRegionName].RequestNavigate(nav);
        }
        public DelegateCommand<SelectionChangedEventArgs> TabSelectionChangedCommand => _tabSelectionChangedCommand ?? (_tabSelectionChangedCommand =
            new DelegateCommand<SelectionChangedEventArgs>(OnTabSelectionChanged));
        private void OnTabSelectionChanged(SelectionChangedEventArgs e)
        {
            // Ignores events whose first added item is not a TabItem. The index is then taken from
            // the item's position in its parent TabControl.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is TabItem tabItem)
            {
                var tabControl = tabItem.Parent as TabControl;
                SelectedTabIndex = tabControl.Items.IndexOf(tabItem);

                // All three sub-view-models are detached first, whichever tab was left. A tab's
                // handler is attached only after the previous one has stopped receiving reports.
                KeyEditViewModel.getInstance().RemoveIDeviceOperateData();
                FLog.d("11102");           
                FLog.d("OnTabSelectionChanged SelectedTabIndex:"+ SelectedTabIndex.ToString());
                KeyBurstViewModel.GetInstance().RemoveIDeviceOperateData(SelectedTabIndex);
                FLog.d("RemoveIDeviceOperateData:1");
                KeyMacroViewModel.getInstance().RemoveIDeviceOperateData();

                if (SelectedTabIndex == 0) // 按键映射
                {
                    
                    KeyEditViewModel.getInstance().SetIDeviceOperateData();
                }
                else if (SelectedTabIndex == 1)  //连发
                {
                    // Opening the burst tab gives usable defaults: a Turbo of 0 becomes 15, and
                    // SingleClick becomes HoldDown.
                    if (KeyMap.Turbo == 0) KeyMap.Turbo = (int)DefaultBrustNum;

                    if (KeyMap.TurboType == (int)GamepadConfigBean.KbBurstType.SingleClick )
                    {
                        KeyMap.TurboType = (int)GamepadConfigBean.KbBurstType.HoldDown;
                    }
                    
                    string resource = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";
                    // A non-Normal mapping is pointed back at the key itself (MapData becomes its
                    // own id) before the burst icon is chosen. Normal mappings keep their target.
                    if (KeyMap.MapType != GamepadConfigBean.KeyMapType.Normal)
                    {
                        KeyMap.MapData = (KeyMap.KeyId).ToString();
                        KeyMap.MapKey = GamepadKey.GetGamePadKeyName((byte)KeyMap.KeyId);
                        resource = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";
                    }
                    KeyMap.MapShowRes = resource;
                }
                else if (SelectedTabIndex == 2) //宏
                {
                    KeyMacroViewModel.getInstance().SetIDeviceOperateData();
                }
            }
        }

        /**
        * 设置监听
        */
        public void SetSubscribe()
        {
            FLog.d("Key Detail View Model SetSubscribe");
            // Listening starts even with no handler. The event subscription is added only for a
            // non-null handler, so setIDeviceOperateData must come first.
            GamepadNativeDataService.StartListen();
            if (mIDeviceOperateData != null)
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(mIDeviceOperateData.OnReceiveData);
        }
        /**
       * 取消监听
       */
        public void UnSubscribe()
        {
            // A nested call while one is running returns at once. The flag is cleared in finally
            // even if StopListen or Unsubscribe throws.
            if (IsProcessUnSubscribe)
            {
                return;
            }
            IsProcessUnSubscribe = true;
            try
            {
                FLog.d("Key Detail View Model UnSetSubscribe  00");
                GamepadNativeDataService.StopListen();
                if (mIDeviceOperateData != null)
                {
                    FLog.d("Key Detail View Model UnSetSubscribe  11");
                    EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(mIDeviceOperateData.OnReceiveData);
                }

            }
            catch (Exception ex)
            {
                // Failures are logged and reported, not rethrown, so Dispose and tab switches
                // carry on.
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
            }
            finally
            {
                IsProcessUnSubscribe = false;
            }
        }
        #endregion
        #region Static Property

        #endregion
        public void ShowSuccess(string msg)
        {
            IsShowSuccessInfo2 = true;
            // Invoke returns once the async lambda reaches its first await, so the caller waits
            // only until the text is set. The text is cleared two seconds later, while
            // IsShowSuccessInfo2 stays true.
            Application.Current.Dispatcher.Invoke(async () =>
            {

                IsShowSuccessInfo2 = true;
                SuccessInfo = msg;
                await Task.Delay(2000);
                SuccessInfo = "";
            });
        }

        public void ShowError(string msg)
        {
            // Fire-and-forget. The flag and message are set through the UI dispatcher, and the
            // message is cleared two seconds later. IsShowFailedInfo stays true until something
            // resets it, as KeyEditViewModel does on each report.
            _ = Task.Run(async () =>
              {
                  Application.Current.Dispatcher.BeginInvoke(() =>
                  {
                      IsShowFailedInfo = true;
                      FailedInfo = msg;
                  });
                  await Task.Delay(2000).ConfigureAwait(false);
                  FailedInfo = "";

              });
        }
        #region Release
        ~KeyDetailViewModel()
        {
            // The finalizer passes false, which skips UnSubscribe. StopListen and event removal
            // therefore happen only through an explicit Dispose.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes any later Dispose call a no-op.
            if (!disposed)
            {
                if (disposing)
                {
                    FLog.d("UnSubscribe:1");
                    UnSubscribe();
                }

                disposed = true;
            }
        }

        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Interface
        public void setIDeviceOperateData(IDeviceOperateData iDeviceOperateData)
        {
            // SetSubscribe and UnSubscribe use this reference. Replace it only after UnSubscribe,
            // as KeyEditViewModel.RemoveIDeviceOperateData does, or the old handler stays on the
            // event.
            mIDeviceOperateData = iDeviceOperateData;
        }
        public IDeviceOperateData getIDeviceOperateData()
        {
            return mIDeviceOperateData;
        }

        #endregion

        public Common.Model.UI.ThemeModel ThemeModel
        {
            get { return themeModel; }
            set
            {
                if (Equals(themeModel, value)) return;
                themeModel = value;
                RaisePropertyChanged();
            }
        }

        public string SuccessInfo
        {
            get { return successInfo; }
            set
            {
                if (string.Equals(successInfo, value, StringComparison.Ordinal)) return;
                successInfo = value;
                // A change here also raises FailedInfo's notification before its own.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.FailedInfo)));
                RaisePropertyChanged();
            }
        }

        public string FailedInfo
        {
            get { return failedInfo; }
            set
            {
                if (string.Equals(failedInfo, value, StringComparison.Ordinal)) return;
                failedInfo = value;
                RaisePropertyChanged();
            }
        }

        public bool IsShowSuccessInfo2
        {
            get { return isShowSuccessInfo; }
            set
            {
                if (isShowSuccessInfo == value) return;
                isShowSuccessInfo = value;
                RaisePropertyChanged();
            }
        }
        public bool IsShowFailedInfo
        {
            get { return isShowFailedInfo; }
            set
            {
                if (isShowFailedInfo == value) return;
                isShowFailedInfo = value;
                RaisePropertyChanged();
            }
        }

        public bool IsShowBurstBoxTab
        {
            get { return _IsShowBurstBoxTab; }
            set
            {
                if (_IsShowBurstBoxTab == value) return;
                _IsShowBurstBoxTab = value;
                RaisePropertyChanged();
            }
        }

        public bool IsShowBoxInSwitchMode
        {
            get { return _IsShowBoxInSwitchMode; }
            set
            {
                if (_IsShowBoxInSwitchMode == value) return;
                _IsShowBoxInSwitchMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsShowBoxInSwitchMode)));
            }
        }
    }
}
