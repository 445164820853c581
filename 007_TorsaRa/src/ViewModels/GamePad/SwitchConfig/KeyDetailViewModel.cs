/*
 * Drives the key-detail dialog for one gamepad key, using the KeyMappingBean that KeyDetailView
 * holds statically. InitData copies that mapping into KeyMap and picks the starting tab from its
 * MapType. On devices with global burst support, it also fetches the key's burst settings and may
 * rewrite Turbo, TurboType and MapType. TabSelectionChangedCommand detaches the device-data
 * handlers of the edit, burst and macro sub view models, then attaches the one for the newly
 * chosen tab. SetSubscribe and UnSubscribe start and stop native listening and wire the current
 * IDeviceOperateData handler to GamePadDataEvent, so a handler must be set before SetSubscribe and
 * kept until UnSubscribe. Static fields are shared with derived classes such as KeyEditViewModel.
 */
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.SwitchConfig;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class KeyDetailViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Press state of the 24 buttons in three rows of eight, laid out like gamePadKey;
        /// KeyEditViewModel.SetIDeviceOperateData replaces it with a fresh array before each
        /// capture.
        /// </summary>
        public static bool[,] PushKeyStatus = new bool[3, 8];

        /// <summary>
        /// Names of the 24 buttons: the row is the report byte and the column is the bit position;
        /// OnReceiveData uses only its column count, GetLength(1) = 8.
        /// </summary>
        public static string[,] gamePadKey = new string[3, 8] {
            { "Up","Right","Down","Left","A","B","Select","X" },
            { "Y","Start","LB","RB","LT","RT","THL","THR" },
            { "C","Z","M1","M2","M3","M4","M5","M6" }
        };
        /// <summary>
        /// Match KeyIdIndex values 16..23, which OnReceiveData gives to the third row (C, Z,
        /// M1..M6).
        /// </summary>
        public static byte[] ExtkeyIds = { 16, 17, 18, 19, 20, 21, 22, 23 };
        public static int SelectType = 0;

        /// <summary>
        /// OnReceiveData compares each incoming report with this buffer using SequenceEqual and
        /// ignores an exact match; a report of a different length never matches.
        /// </summary>
        public byte[] LastBuffer = new byte[15];

        /// <summary>
        /// Assigned by every constructor run, including when a derived KeyEditViewModel is built,
        /// and returned by GetInstance; null until the first construction.
        /// </summary>
        public static KeyDetailViewModel instance;

        /// <summary>
        /// Assigned only when the device reports global burst support, so otherwise it keeps
        /// whatever an earlier InitData stored.
        /// </summary>
        public static KeyBurstModel KeyBurstInfo;

        /// <summary>
        /// Turbo value applied when tab 1 is chosen while KeyMap.Turbo is 0.
        /// </summary>
        public int DefaultBrustNum = 15;




        private string title;
        /// <summary>
        /// Raises a change only when the new text differs by ordinal comparison.
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private GamepadConfigBean.KeyMappingBean keyMap;

        /// <summary>
        /// 映射数据
        /// </summary>
        public GamepadConfigBean.KeyMappingBean KeyMap
        {
            get => keyMap;
            set
            {
                if (Equals(keyMap, value))
                    return;
                keyMap = value;
                // Also raises a change for TabSelectionChangedCommand so that bindings re-read the
                // command along with the new mapping.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TabSelectionChangedCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(KeyMap)));
            }
        }

        private int _selectedTabIndex;
        /// <summary>
        /// Tab order used by InitData: 0 for single and combination mapping, 1 for burst, 2 for
        /// macro, and 3 for joystick.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex == value) return;
                _selectedTabIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TabSelectionChangedCommand)));
                RaisePropertyChanged(nameof(SelectedTabIndex));
                LibCommon.Utils.FLog.d("SelectedTabIndexChange:" + SelectedTabIndex);
            }
        }


        /// <summary>
        /// async void: the code before the await runs inside the constructor, but the burst
        /// overrides and IsShowBoxInSwitchMode are set only after GetKeyBurstTask completes, which
        /// can be after construction has returned. A MapType that matches none of the branches
        /// leaves SelectedTabIndex unchanged; on a new instance that is 0.
        /// </summary>
        public async void InitData()
        {
            LibCommon.Utils.FLog.d("KeyDetailViewModel InitData");
            KeyMap = KeyDetailView.keyMappingBean;
            if (KeyMap == null) return;
            // Appends a fixed suffix to the key name; for example, Key "A" gives "A键设置".
            Title = KeyMap.Key + "键设置";
            //初始化页面信息
            if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Normal ||
                KeyMap.MapType == GamepadConfigBean.KeyMapType.Combination)
            {
                //单键映射，组合键映射
                SelectedTabIndex = 0;
            } else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.RapidFire ||
                       KeyMap.MapType == GamepadConfigBean.KeyMapType.BurstBox ||
                       KeyMap.MapType == GamepadConfigBean.KeyMapType.MappingConnectTurbo)
            {
                //单按连发，多键连发
                SelectedTabIndex = 1;
            }
            else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Macro)
            {
                //宏
                SelectedTabIndex = 2;
            }
            else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Joystick ||
                     KeyMap.MapType == GamepadConfigBean.KeyMapType.MouseControlJoystick)
            {
                //摇杆
                SelectedTabIndex = 3;
            }

            //主题模型的数据
            ThemeModel = new ThemeModel();
            // With no selected device, IsIP becomes false and each colour string becomes just "#".
            ThemeModel.IsIP = UniqueData.SelFDGDeviceInfo?.IsIP ?? false;
            ThemeModel.ThemeBgColor = "#"+ UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
            ThemeModel.ThemeFrColor = "#"+UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
            ThemeModel.ThemeFrHoverColor ="#"+ UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;


            // A null ResName produces an empty path segment, giving
            // "/Assets/Resources/product//ip_home.png".
            ThemeModel.ThemeHomeResource = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo?.ResName + "/ip_home.png";
            ThemeModel.ThemeTestResource = "/Assets/Resources/product/"+ UniqueData.SelFDGDeviceInfo?.ResName+"/test_bg.png";
            // The first visibility value comes from IsBurstSupport, and the global-burst checks
            // below can only clear it.
            IsShowBurstBoxTab = GamePadVersionUtils.IsBurstSupport(UniqueData.SelFDGDeviceInfo);
            if (GamePadVersionUtils.IsGlbBurstSupport(UniqueData.SelFDGDeviceInfo))
            {
                // Accessory keys hide the burst tab, but their burst info is still fetched.
                if (KeyMap.KeyPosType == GamepadConfigBean.KeyPosTypeEnum.Accessory)
                {
                    IsShowBurstBoxTab = false;
                }
                // Everything from here on runs after the fetch completes.
                KeyBurstInfo = await KeyBurstService.GetKeyBurstTask(KeyMap.KeyId);
                if (KeyBurstInfo == null || KeyMap.KeyPosType == GamepadConfigBean.KeyPosTypeEnum.Accessory)
                {
                    IsShowBurstBoxTab = false;
                }else
                {
                    // New mechanism: any TriggerType other than SingleClick means burst is active,
                    // so each later branch already implies SingleClick.
                    if (GamePadVersionUtils.IsNewBurstFunc(UniqueData.SelFDGDeviceInfo))
                    {
                        //新连发机制
                        if (KeyBurstInfo.TriggerType != KbBurstType.SingleClick)
                        {
                            // Active burst opens tab 1 and copies the device frequency and trigger
                            // type into the mapping; a Macro mapping is turned into BurstBox.
                            SelectedTabIndex = 1;
                            KeyMap.Turbo = (int)KeyBurstInfo.Frequence;
                            KeyMap.TurboType = (int)KeyBurstInfo.TriggerType;
                            KeyMap.MapShowRes = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";
                            if (keyMap.MapType == GamepadConfigBean.KeyMapType.Macro)
                            {
                                KeyMap.MapType = GamepadConfigBean.KeyMapType.BurstBox;
                            }
                        }
                        else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.Normal
                            || KeyMap.MapType == GamepadConfigBean.KeyMapType.Combination)
                        {
                            // Plain and combination mappings with single-click trigger have their
                            // turbo cleared.
                            KeyMap.TurboType = 0;
                            KeyMap.Turbo = 0;
                           
                        }

                        else if (KeyBurstInfo.TriggerType == KbBurstType.SingleClick
                            && KeyMap.MapType == GamepadConfigBean.KeyMapType.BurstBox)
                        {
                            // Example: a BurstBox mapping with SingleClick trigger ends up with
                            // TurboType 0 and Turbo 15.
                            KeyMap.TurboType = 0;
                            KeyMap.Turbo = 15;
                        }
                        else if (KeyBurstInfo.TriggerType == KbBurstType.SingleClick
                            && KeyMap.MapType == GamepadConfigBean.KeyMapType.Macro)
                        {
                            KeyMap.TurboType = 0;
                            KeyMap.Turbo = 0;
                        }
                        else if (KeyMap.MapType == GamepadConfigBean.KeyMapType.MouseControlJoystick)
                        {
                            KeyMap.TurboType = 0;
                            KeyMap.Turbo = 0;
                            
                        }
                    }
                    else
                    {
                        //老连发机制
                        if (KeyBurstInfo.Frequence != 0)
                        {
                            SelectedTabIndex = 1;
                            KeyMap.Turbo = (int)KeyBurstInfo.Frequence;
                            KeyMap.TurboType = (int)KeyBurstInfo.TriggerType;
                            KeyMap.MapShowRes = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";

                        }
                    }
                    
                }

            }

            // Exact, case-sensitive match on the page-mode string; any other value shows the box.
            if (UniqueData.PageMode == "switch")
            {
                IsShowBoxInSwitchMode = false;
            }
            else
            {
                IsShowBoxInSwitchMode = true;

            }



        }


        private DelegateCommand<string> _GoNavCommand;
        public DelegateCommand<string> GoNavCommand
        {
            // Created once on first access; the parameter is the target view name passed to
            // RequestNavigate.
            get => _GoNavCommand ?? (_GoNavCommand = new DelegateCommand<string>(ExecuteGoNav));
        }

        void ExecuteGoNav(string nav)
        {
            // Relies on the static regionManagers of KeyDetailView being set and containing the
            // config key detail region.
            KeyDetailView.regionManagers.Regions[PrismManager.ConfigKeyDetailRegionName].RequestNavigate(nav);
        }

        private DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs> _tabSelectionChangedCommand;
        public DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs> TabSelectionChangedCommand
        {
            get => _tabSelectionChangedCommand ?? (_tabSelectionChangedCommand = new DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs>(OnTabSelectionChanged));
        }


        /// <summary>
        /// SelectionChanged bubbles up from nested selectors in WPF, so only a first added item
        /// that is a TabItem is handled. Every tab change first detaches the edit, burst and macro
        /// handlers, then attaches only the handler for the new tab. Tab 3 and any other index
        /// leave nothing attached.
        /// </summary>
        private void OnTabSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0 && e.AddedItems[0] is System.Windows.Controls.TabItem item)
            {
                var control = item.Parent as System.Windows.Controls.TabControl;
                // The index is recomputed from the owning TabControl, not taken from the binding.
                SelectedTabIndex = control.Items.IndexOf(item);
                KeyEditViewModel.getInstance().RemoveIDeviceOperateData();
                FLog.d("11102");
                FLog.d("OnTabSelectionChanged SelectedTabIndex:" + SelectedTabIndex);
                KeyBurstViewModel.GetInstance().RemoveIDeviceOperateData(SelectedTabIndex);
                FLog.d("RemoveIDeviceOperateData:1");
                KeyMacroViewModel.getInstance().RemoveIDeviceOperateData();
                switch (SelectedTabIndex)
                {
                    case 0:
                    {
                        KeyEditViewModel.getInstance().SetIDeviceOperateData();
                            break;
                    }
                    case 1:
                        {

                            // Fills defaults for the burst tab: a Turbo of 0 becomes
                            // DefaultBrustNum (15), and a TurboType of 0 becomes 1.
                            if (KeyMap.Turbo == 0) KeyMap.Turbo = DefaultBrustNum;
                            if (KeyMap.TurboType == 0)
                            {
                                KeyMap.TurboType = 1;
                            }

                            string showStr = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";
                            // Any mapping other than Normal is reset to map the key to itself; for
                            // example, a Macro mapping on KeyId 4 gets MapData "4" and MapKey set
                            // to the gamepad name of key 4.
                            if ((GamepadConfigBean.KeyMapType)KeyMap.MapType != GamepadConfigBean.KeyMapType.Normal)
                            {
                                KeyMap.MapData = KeyMap.KeyId.ToString();
                                KeyMap.MapKey = GamepadKey.GetGamePadKeyName(KeyMap.KeyId);
                                showStr = "/Assets/Resources/product/fp2/mapkey/map_" + KeyMap.MapKey + "_off.svg";

                            }

                            KeyMap.MapShowRes = showStr;
                            break;
                    }
                    case 2:
                    {
                        KeyMacroViewModel.getInstance().SetIDeviceOperateData();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Re-entrancy guard for UnSubscribe; it is true only while an unsubscribe is running.
        /// </summary>
        public bool IsProcessUnSubscribe = false;
        private IDeviceOperateData mIDeviceOperateData;

        /// <summary>
        /// 设置连接命令事件监听
        /// </summary>
        public void SetSubscribe()
        {
            FLog.d("Key Detail View Model SetSubscribe");
            GamepadNativeDataService.StartListen();
            // Native listening starts even when no handler is set; only the event subscription
            // depends on mIDeviceOperateData.
            if (mIDeviceOperateData != null) EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(mIDeviceOperateData.OnReceiveData);
        }

        /// <summary>
        /// 取消设置连接命令事件监听
        /// </summary>
        public void UnSubscribe()
        {

            // A nested call made while an unsubscribe is in progress returns at once.
            if (IsProcessUnSubscribe)
            {
                return;
            }

            IsProcessUnSubscribe = true;
            try
            {
                FLog.d("Key Detail View Model UnSetSubscribe  00");
                // Exceptions from stopping or unsubscribing are logged and swallowed, and the
                // finally block clears the guard so later calls run again.
                GamepadNativeDataService.StopListen();
                if (mIDeviceOperateData != null)
                {
                    FLog.d("Key Detail View Model UnSetSubscribe  11");
                    EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(mIDeviceOperateData.OnReceiveData);
                }
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
            }
            finally
            {
                IsProcessUnSubscribe = false;
            }
        }

        private bool disposed = false;

        /// <summary>
        /// The finalizer passes false, so UnSubscribe runs only from an explicit Dispose.
        /// </summary>
        ~KeyDetailViewModel()
        {
            Dispose(false);
        }

        // 实现Dispose方法
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing.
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// InitData runs before instance is set, and its awaited part may finish later.
        /// </summary>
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
        /// The same handler must still be set when UnSubscribe runs, because Unsubscribe is passed
        /// that object's OnReceiveData.
        /// </summary>
        public void setIDeviceOperateData(IDeviceOperateData iDeviceOperateData)
        {
            this.mIDeviceOperateData = iDeviceOperateData;
        }

        public IDeviceOperateData getIDeviceOperateData()
        {
            return mIDeviceOperateData;
        }

        private ThemeModel themeModel;
        public ThemeModel ThemeModel
        {
            get { return themeModel; }
            set
            {
                if (Equals(themeModel, value))
                    return;
                themeModel = value;
                RaisePropertyChanged(nameof(ThemeModel));
            }
        }

        private string successInfo;
        public string SuccessInfo
        {
            get { return successInfo; }
            set
            {
                if (string.Equals(successInfo, value, StringComparison.Ordinal))
                    return;

                successInfo = value;
                // Setting the success text also raises a change for FailedInfo.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FailedInfo)));
                RaisePropertyChanged(nameof(SuccessInfo));
            }
        }

        private string failedInfo;
        public string FailedInfo
        {
            get { return failedInfo; }
            set
            {
                if (string.Equals(failedInfo, value, StringComparison.Ordinal))
                    return;

                failedInfo = value;
                RaisePropertyChanged(nameof(FailedInfo));
            }
        }

        /// <summary>
        /// The message is cleared to an empty string after 2000 ms, while IsShowSuccessInfo2 stays
        /// true.
        /// </summary>
        public void ShowSuccess(string msg)
        {
            IsShowSuccessInfo2 = true;
            // Invoke blocks the caller until the UI thread has shown the message.
            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                IsShowSuccessInfo2 = true;
                SuccessInfo = msg;
                // The lambda is async void, so Invoke returns at this await, and the reset runs
                // later on the UI thread.
                await Task.Delay(2000);
                SuccessInfo = "";
            }));
        }
        /// <summary>
        /// Showing is posted with BeginInvoke, but the clear after 2000 ms runs on a thread-pool
        /// thread because of ConfigureAwait(false); IsShowFailedInfo stays true until something
        /// resets it, such as KeyEditViewModel.OnReceiveData.
        /// </summary>
        public void ShowError(string msg)
        {
            Task.Run(async () =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsShowFailedInfo = true;
                    FailedInfo = msg;
                }));
                await Task.Delay(2000).ConfigureAwait(false);
                FailedInfo = "";

            });

        }


        private bool isShowSuccessInfo;

        public bool IsShowSuccessInfo2
        {
            get { return isShowSuccessInfo; }
            set
            {
                if (isShowSuccessInfo == value)
                    return;
                isShowSuccessInfo = value;
                RaisePropertyChanged(nameof(IsShowSuccessInfo2));
            }
        }

        private bool isShowFailedInfo;

        public bool IsShowFailedInfo
        {
            get { return isShowFailedInfo; }
            set
            {
                if (isShowFailedInfo == value)
                    return;
                isShowFailedInfo = value;
                RaisePropertyChanged(nameof(IsShowFailedInfo));
            }
        }

        private bool _IsShowBurstBoxTab;

        /// <summary>
        /// Set in InitData from the device's burst support, and cleared for accessory keys or when
        /// no burst info is returned.
        /// </summary>
        public bool IsShowBurstBoxTab
        {
            get { return _IsShowBurstBoxTab; }
            set
            {
                if (_IsShowBurstBoxTab == value)
                    return;
                _IsShowBurstBoxTab = value;
                RaisePropertyChanged(nameof(IsShowBurstBoxTab));
            }
        }

        private bool _IsShowBoxInSwitchMode;

        /// <summary>
        /// False only when PageMode is "switch".
        /// </summary>
        public bool IsShowBoxInSwitchMode
        {
            get { return _IsShowBoxInSwitchMode; }
            set
            {
                if (_IsShowBoxInSwitchMode == value)
                    return;
                _IsShowBoxInSwitchMode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowBoxInSwitchMode)));
            }
        }
    }
}
