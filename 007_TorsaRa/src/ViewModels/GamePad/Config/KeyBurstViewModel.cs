/*
 * Records the single control that a key-detail dialog will fire repeatedly, and stores the repeat
 * count and trigger mode on the shared key mapping. The setting command clears any earlier capture
 * and subscribes this object to device data. OnReceiveData then decodes the gamepad report until
 * one new press is found, writes that key and its image path into CurrentKeyMapping, and
 * unsubscribes. The keyboard and mouse hook callbacks record a key or mouse button the same way.
 * The save command writes the mapping back to the dialog's static field and closes the dialog with
 * a true result.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Lib;
using System.ComponentModel;
using LibCommon.Utils;
using LibCommon.Model.GamepadConfigBean;
using System.Collections.ObjectModel;
using Prism.Commands;
using TorsaRa.Views;
using TorsaRa.Views.GamePad.Config;
using System.Windows;
using System.Linq;
using System;
using TorsaRa.Common;
using System.Runtime.InteropServices;
using System.Reflection.Emit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// 连发键ViewModel
    /// </summary>
    internal class KeyBurstViewModel : KeyDetailViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Replaced by every constructor call, so GetInstance returns the most recently built view
        /// model, not necessarily the first.
        /// </summary>
        private static KeyBurstViewModel Instance = null;

        #region
        /// <summary>
        /// 合键按键解析array
        /// 合键按键解析顺序：8bit -> 根据bit位对需要的gamepadKey进行数组标记-> 
        /// 后续：解析获取按键，判断是否是进入按下状态，获取按键标识
        /// </summary>
        private static bool[,] PushKeyStatus = new bool[3, 8];
        /// <summary>
        /// Only the column count of 8 drives the decode loop; the recorded key name comes from
        /// gamePadKeyName by running index.
        /// </summary>
        private static string[,] gamePadKey = { { "Up", "Right", "Down", "Left", "A", "B", "Select", "X" }, { "Y", "Start", "LB", "RB", "LT", "RT", "THL", "THR" }, { "C", "Z", "M1", "M2", "M3", "M4", "M5", "M6" } };//手柄按键取值
        /// <summary>
        /// Indexed by the running key id from OnReceiveData, which spans 0 to 23 because three
        /// bytes of eight bits each are decoded.
        /// </summary>
        private static string[] gamePadKeyName = { "Up", "Right", "Down", "Left", "A", "B", "Select", "X", "Y", "Start", "LB", "RB", "LT", "RT", "l3", "r3", "C", "Z", "M1", "M2", "M3", "M4", "M5", "M6", "menu", "unknow", "unknow", "home", "back", "unknow", "unknow", "unknow" };
        #endregion

        #region 属性

        /// <summary>
        /// 键位图片资源key
        /// </summary>
        public string resName;
        /// <summary>
        /// 是否显示按键提示
        /// </summary>
        private bool _IsShowBrustTip;
        public bool IsShowBrustTip
        {
            get => _IsShowBrustTip;
            set
            {
                if (_IsShowBrustTip == value) return;
                _IsShowBrustTip = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 开启关闭连发键设置界面
        /// </summary>
        public bool IsChecking = false;
        /// <summary>
        /// 设置连发键界面
        /// </summary>
        private DelegateCommand _SettingCommand;
        /// <summary>
        /// Each command is created lazily on first access and then reused.
        /// </summary>
        public DelegateCommand SettingCommand => _SettingCommand ?? (_SettingCommand = new DelegateCommand(ExecuteSettingCommand));

        private void ExecuteSettingCommand()
        {
            // Stops a second click from subscribing again while a capture is already running.
            if (IsListening)
            {
                return;
            }
            IsListening = true;
            if (CurrentKeyMapping.MapMacroKeyList.Count > 0)
            {
                CurrentKeyMapping.MapMacroKeyList.Clear();
            }
            // An empty resource makes IsShowBrustTip true on the next line, so the prompt is shown
            // while the control waits for input.
            CurrentKeyMapping.MapShowRes = "";
            SetIDeviceOperateData();
            IsShowBrustTip = string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes);
            // OnReceiveData ignores all reports while this flag is true, so it must be cleared for
            // a new capture to be accepted.
            IsRecordSuccess = false;
        }

        /// <summary>
        /// 是否已录制完成连发键
        /// </summary>
        public bool IsRecordSuccess = false;

        //监听连发键
        public bool IsListening = false;

        private string _BrustMapRes;
        /// <summary>
        /// Set once in InitData from the stored MapShowRes, before the fallback path is filled in,
        /// so a later capture does not change it.
        /// </summary>
        public string BrustMapRes
        {
            get => _BrustMapRes;
            set
            {
                if (string.Equals(_BrustMapRes, value, StringComparison.Ordinal)) return;
                _BrustMapRes = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        private DelegateCommand _SaveCommand;
        public DelegateCommand SaveCommand => _SaveCommand ?? (_SaveCommand = new DelegateCommand(ExecuteSaveCommand));

        private void ExecuteSaveCommand()
        {
            // The type is forced to BurstMap even when a hook callback recorded the key as KeyMap
            // or MouseMap.
            CurrentKeyMapping.MapType = KeyMapType.BurstMap;
            KeyDetailView.keyMappingBean = CurrentKeyMapping;
            Window win = KeyDetailView.instance;
            if (win != null)
            {
                // A true DialogResult tells the caller of the key-detail dialog to read the
                // updated keyMappingBean.
                win.DialogResult = true;
                win.Close();
            }
        }
        /// <summary>
        ///  连发的次数减少
        /// </summary>
        private DelegateCommand<string> _SubCommand;
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        private void ExecuteSubCommand(string param)
        {
            // Only parameter "0" changes the count, and the count never drops below 1: at Turbo 1
            // the click does nothing.
            if (param == "0")
            {
                if (CurrentKeyMapping.Turbo > 1)
                {
                    this.CurrentKeyMapping.Turbo -= 1;
                }
            }
        }

        /// <summary>
        /// 连发的次数增加
        /// </summary>
        private DelegateCommand<string> _AddCommand;
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        private void ExecuteAddCommand(string param)
        {
            if (param == "0")
            {
                // The upper bound is 30: at Turbo 30 the add click leaves the value unchanged.
                if (CurrentKeyMapping.Turbo < 30)
                {
                    this.CurrentKeyMapping.Turbo += 1;
                }
            }
        }

        private KeyMappingBean currentKeyMapping;
        public KeyMappingBean CurrentKeyMapping
        {
            get
            {
                return currentKeyMapping;
            }
            set
            {
                if (Object.Equals(currentKeyMapping, value)) return;
                currentKeyMapping = value;
                // These calls use the local OnPropertyChanged, which raises
                // TruboTriggerTypeChanged rather than the normal change notification, and also
                // copies the selected trigger type into the new mapping.
                OnPropertyChanged(nameof(SettingCommand));
                OnPropertyChanged(nameof(SaveCommand));
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Raised by the local OnPropertyChanged for the command names and for
        /// SelectedTurboTriggerType.
        /// </summary>
        public event PropertyChangedEventHandler TruboTriggerTypeChanged;

        private ObservableCollection<TurboTriggerTypeDto> _TurboTriggerTypeList;
        public ObservableCollection<TurboTriggerTypeDto> TurboTriggerTypeList
        {
            get
            {
                return _TurboTriggerTypeList;
            }
            set
            {
                if (Object.Equals(_TurboTriggerTypeList, value)) return;
                _TurboTriggerTypeList = value;
                RaisePropertyChanged();
            }
        }
        private TurboTriggerTypeDto _selectedTurboTriggerType;
        public TurboTriggerTypeDto SelectedTurboTriggerType
        {
            get
            {
                return _selectedTurboTriggerType;
            }
            set
            {
                if (Object.Equals(_selectedTurboTriggerType, value)) return;
                _selectedTurboTriggerType = value;
                OnPropertyChanged("SelectedTurboTriggerType");
            }
        }

        /// <summary>
        /// Besides raising the event, copies the selected trigger type's Id into
        /// CurrentKeyMapping.TurboType, so picking an item in the list updates the stored mapping
        /// immediately.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            TruboTriggerTypeChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (SelectedTurboTriggerType != null)
            {
                CurrentKeyMapping.TurboType = SelectedTurboTriggerType.Id;
            }
        }

        #endregion 属性

        public KeyBurstViewModel()
        {
            // Takes the mapping the dialog is editing, so changes made here appear in
            // KeyDetailView.keyMappingBean as well.
            CurrentKeyMapping = Views.GamePad.Config.KeyDetailView.keyMappingBean;

            InitData();
            Instance = this;
        }
        public static KeyBurstViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new KeyBurstViewModel();
            }
            return Instance;
        }

        /// <summary>
        /// Builds the three trigger modes with Id 1, 2 and 0, then selects the one matching the
        /// stored TurboType.
        /// </summary>
        private void InitData()
        {
            TurboTriggerTypeList = new ObservableCollection<TurboTriggerTypeDto>()
            {
                new TurboTriggerTypeDto(){ Id = 1, TypeName = StrResources.Key_Hold },
                new TurboTriggerTypeDto(){ Id = 2, TypeName = StrResources.Key_Click },
                new TurboTriggerTypeDto(){ Id = 0, TypeName = StrResources.Close }
            };
            // Defaults to 1 when there is no mapping.
            int TurboTriggerTypeId = 1;
            if (CurrentKeyMapping != null)
            {
                TurboTriggerTypeId = CurrentKeyMapping.TurboType;
            }

            // A stored TurboType of 2 selects the second entry, and the setter writes 2 back; a
            // value outside 0 to 2 gives null and leaves TurboType untouched.
            SelectedTurboTriggerType = TurboTriggerTypeList.FirstOrDefault(item => item.Id == TurboTriggerTypeId);

            resName = UniqueData.SelFDGDeviceInfo.ResName;
            BrustMapRes = CurrentKeyMapping.MapShowRes;

            // With no stored image but a known key, the image path is rebuilt from the device
            // resource name; for MapKey "LB" it ends in mapkey/map_LB_off.svg.
            if (string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes))
            {
                if (!string.IsNullOrEmpty(CurrentKeyMapping.MapKey))
                {
                    try
                    {
                        CurrentKeyMapping.MapShowRes =
                            $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
            }
            IsShowBrustTip = string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes);
        }

        /// <summary>
        /// Must run before gamepad data can reach OnReceiveData; RemoveIDeviceOperateData undoes
        /// each step.
        /// </summary>
        public void SetIDeviceOperateData()
        {
            IsListening = true;
            //订阅数据
            setIDeviceOperateData(this);
            SetSubscribe();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="selectedTabIndex"></param>
        public void RemoveIDeviceOperateData(int selectedTabIndex)
        {
            IsListening = false;
            // The tab index is written onto the instance from GetInstance, which is this object
            // whenever it was the last one constructed.
            GetInstance().SelectedTabIndex = selectedTabIndex;
            FLog.d("UnSubscribe:Burst___SelectedTabIndex:" + GetInstance().SelectedTabIndex.ToString());
            UnSubscribe();
            // Removes the keyboard and mouse hooks too, so a capture from any source ends every
            // capture path.
            KMHook.RemoveHook();
            setIDeviceOperateData(null);
        }
        /// <summary>
        /// 手柄数据响应
        /// </summary>
        /// <param name="readBuffer"></param>
        public void OnReceiveData(byte[] readBuffer)
        {
            // A report identical to LastBuffer is skipped, and so is every report after a key has
            // been recorded.
            if (LastBuffer.SequenceEqual(readBuffer) || IsRecordSuccess)
            {
                return;
            }
            //原始数据数组改变
            bool macroIsHandle = false;
            // Runs from 0 to 23 over the three bytes; bit 2 of readBuffer[5] gives i 1, j 2 and id
            // 8 + 2 = 10, which is "LB".
            byte KeyIdIndex = 0;
            // Bytes 4, 5 and 9 of the report become rows 0, 1 and 2 of PushKeyStatus, and each bit
            // is one button.
            foreach (var (item, i) in new int[] { readBuffer[4], readBuffer[5], readBuffer[9] }.Select((v, i) => (v, i)))
            {
                //解析合键设置
                for (var j = 0; j < gamePadKey.GetLength(1); j++, KeyIdIndex++)
                {
                    // 按键抬起(偏移值用于判断是否跳过之前操作)
                    if (PushKeyStatus[i, j])
                    {
                        //节点未触发
                        if (!DataUtils.GetBit((byte)item, j))
                        {
                            // Clearing the flag on release lets the same button be recorded again
                            // on a later press; the loop then moves on to the next bit of this
                            // byte.
                            PushKeyStatus[i, j] = false;
                            //Extkey 条件判断
                            if (ExtkeyIds.Contains(KeyIdIndex))
                            {
                                Application.Current.Dispatcher.BeginInvoke(() =>
                                {
                                });
                            }
                            continue;
                        }
                    }

                    //按键按下(合键设置界面中 -> 设置按钮点击后 -> 按下逻辑判断)
                    if (DataUtils.GetBit((byte)item, j))
                    {
                        //上一次item位的状态 =按键未按下状态
                        if (!PushKeyStatus[i, j])
                        {
                            //当前状态 = 按下
                            PushKeyStatus[i, j] = true;

                            // A synchronous Invoke reads KeyIdIndex before the loop advances it,
                            // so the recorded id matches the bit that was pressed.
                            App.Current.Dispatcher.Invoke(() =>
                            {
                                CurrentKeyMapping.MapData = KeyIdIndex.ToString();
                                CurrentKeyMapping.MapKey = gamePadKeyName[KeyIdIndex];

                                string res = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                                // Ids in ExtkeyIds show a shared placeholder image, chosen by app
                                // language, instead of a per-device key image.
                                if (ExtkeyIds.Contains(KeyIdIndex))
                                {
                                    if (App.lang == "zh")
                                    {
                                        res = $"/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                                    }
                                    else
                                    {
                                        res = $"/Assets/Resources/product/common/mapkey/map_null.svg";
                                    }
                                }

                                // If several buttons go down in the same report, each one is
                                // appended, and MapShowRes and MapKey end up holding the last one,
                                // the highest id.
                                CurrentKeyMapping.MapMacroKeyList.Add(res);
                                CurrentKeyMapping.MapShowRes = res;
                            });
                            // Set only on a change from released to pressed; a button that stays
                            // held across reports never sets it again.
                            macroIsHandle = true;
                        }
                    }
                }
            }

            // 当原始数组中存在按下状态时
            if (macroIsHandle)
            {
                IsRecordSuccess = true;
                CurrentKeyMapping.MapType = KeyMapType.BurstMap;
                FLog.d("11104");
                // Passes the current tab index, so the stored index is kept while unsubscribing
                // and clearing the receiver.
                RemoveIDeviceOperateData(SelectedTabIndex);
                IsShowBrustTip = string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes);

                IsListening = false;
            }
        }

        /// <summary>
        /// 键盘钩子回调事件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private int keyboardHookCallback(int code, nint wParam, nint lParam)
        {
            // A negative code is passed straight to the next hook in the chain without being read.
            if (code < 0)
                return KMHook.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            KMHook.Keyboard_LL_Hook_Data keyboard_LL_Hook_Data = (KMHook.Keyboard_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(KMHook.Keyboard_LL_Hook_Data));
            int num = wParam.ToInt32();
            // Messages 256 and 260 are swallowed without recording; only 257 and 261 record a key.
            if (num == 256 || num == 260)
            {
                return 0;
            }
            else if (num == 257 || num == 261)
            {
                string k = VKMResources.GetKeyName(keyboard_LL_Hook_Data.vkCode);
                // Keys that resolve to the name "unknow" are ignored and the hook keeps waiting.
                if (k.ToLower() == "unknow") return 0;
                CurrentKeyMapping.MapData = k;
                CurrentKeyMapping.MapType = KeyMapType.KeyMap;
                CurrentKeyMapping.MapKey = k;
                CurrentKeyMapping.IsMap = true;

                // Keyboard keys use the shared keymou image folder, not the per-device mapkey
                // folder used for gamepad buttons.
                string res = $"/Assets/Resources/product/common/keymou/key/" + k + "_OFF.svg";
                CurrentKeyMapping.MapMacroKeyList.Add(res);
                CurrentKeyMapping.MapShowRes = res;
                FLog.d("11103");
                // Removes the hooks and the data subscription, so only the first key released is
                // recorded.
                RemoveIDeviceOperateData(SelectedTabIndex);
            }
            return 0;
        }

        /// <summary>
        /// 鼠标钩子回调事件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private int mouseHookCallback(int code, nint wParam, nint lParam)
        {
            if (code < 0)
                return KMHook.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            KMHook.Mouse_LL_Hook_Data mouseData = (KMHook.Mouse_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(KMHook.Mouse_LL_Hook_Data));
            int num = wParam.ToInt32();
            // Messages 516 and 519 are swallowed; only 517 and 520 record a button.
            if (num == 516 || num == 519)
            {
                return 0;
            }
            else if (num == 517 || num == 520)
            {
                // The button name is looked up from the message number itself, so only these two
                // up messages can give a name.
                string k = VKMResources.GetMouseName((uint)num);
                if (k.ToLower() == "unknow") return 0;
                CurrentKeyMapping.MapData = k;
                CurrentKeyMapping.MapType = KeyMapType.MouseMap;
                CurrentKeyMapping.MapKey = k;
                CurrentKeyMapping.IsMap = true;
                string res = "/Assets/Resources/product/common/keymou/key/" + k + "_OFF.svg";
                CurrentKeyMapping.MapMacroKeyList.Add(res);
                CurrentKeyMapping.MapShowRes = res;
                FLog.d("11101");
                RemoveIDeviceOperateData(SelectedTabIndex);
            }
            return 0;
        }
    }
}
