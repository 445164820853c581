/*
 * Records a burst (turbo) binding for one gamepad button inside the key-detail dialog. While
 * listening, each incoming device report is scanned for a newly pressed button, and that button's
 * index, name and preview SVG path are written into the shared KeyMappingBean. SettingCommand
 * clears the previous capture and registers this view model as the data receiver; the first report
 * with a new press ends the recording, sets the map type to BurstKey and unregisters. Two
 * low-level hook callbacks can record a keyboard key or a right or middle mouse button in the same
 * way. Add and Sub step Turbo, the trigger-type choice is copied into TurboType through
 * OnPropertyChanged, and SaveCommand hands the bean back to KeyDetailView and closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;
using static TorsaRa.Common.Lib.KMHook;
using static LibCommon.Utils.DataUtils;
using TorsaRa.Assets.Localization.Language;
using Prism.Events;
using TorsaRa.Views.GamePad.SwitchConfig;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class KeyBurstViewModel : KeyDetailViewModel,IDeviceOperateData
    {
        /// <summary>
        /// The constructor overwrites this every time, so it holds the most recently constructed
        /// view model; GetInstance only constructs one when none exists yet.
        /// </summary>
        private static KeyBurstViewModel Instance;

        /// <summary>
        /// Pressed state per report byte (row) and bit. It is static, so it is shared by all
        /// instances and kept between reports and between recordings. A button held since an
        /// earlier report is therefore not recorded again until it is released and pressed anew.
        /// </summary>
        private static bool[,] PushKeyStatus = new bool[3,8];

        /// <summary>
        /// Only the second dimension's length (8) is read here, as the number of bits scanned per
        /// byte. The three rows line up with report bytes 4, 5 and 9.
        /// </summary>
        private static string[,] gamePadKey = new string[,]
        {
           {"Up", "Right", "Down", "Left", "A", "B", "Select", "X"},
           {"Y", "Start", "LB", "RB", "LT", "RT", "THL", "THR"},
           {"C", "Z", "M1", "M2", "M3", "M4", "M5", "M6"}
        };

        /// <summary>
        /// Indexed by KeyIdIndex, which OnReceiveData advances from 0 to 23 over the three scanned
        /// bytes, so entries from index 24 on are not reached by that scan.
        /// </summary>
        private static string[] gamePadKeyName = new string[]
        {
           "Up", "Right", "Down", "Left", //0-3
             "A", "B", "Select", "X",     //4-7
             "Y", "Start", "LB", "RB",
             "LT", "RT", "l3", "r3",
             "C", "Z", "M1", "M2",
             "M3", "M4", "M5", "M6",
             "menu","unknow","unknow","home",
             "back","unknow","unknow","unknow"
        };

        /// <summary>
        /// Product folder name of the selected device, used to build the per-device preview SVG
        /// paths.
        /// </summary>
        public string resName;
        public bool IsChecking = false;
        /// <summary>
        /// Once true, OnReceiveData ignores every report until ExecuteSettingCommand clears it, so
        /// only the first report with a new press is recorded.
        /// </summary>
        public bool IsRecordSuccess = false;
        /// <summary>
        /// Guards ExecuteSettingCommand against starting a second recording while one is running.
        /// </summary>
        public bool IsListening = false;
        
        public KeyBurstViewModel()
        {
            // Must come before InitData, which dereferences CurrentKeyMapping.
            CurrentKeyMapping = KeyDetailView.keyMappingBean;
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
        
        private void InitData()
        {
            TurboTriggerTypeList = new ObservableCollection<TurboTriggerTypeDto>
            {
                new TurboTriggerTypeDto
                {
                   Id = 1,TypeName = StrResources.Key_Hold
                },
                new TurboTriggerTypeDto
                {
                     Id = 2,TypeName = StrResources.Key_Click
                  },
                new TurboTriggerTypeDto
                {
                     Id = 0,TypeName = StrResources.Close
                  }
            };
            // Ids in the list above map 1 to hold, 2 to click and 0 to close; an unknown stored
            // TurboType leaves the selection null.
            int TurboTriggerTypeId = 1;//默认为长按
            if (CurrentKeyMapping != null)
            {
                TurboTriggerTypeId = CurrentKeyMapping.TurboType;
            }
            // Assigning the selection runs OnPropertyChanged, which writes the chosen Id back into
            // CurrentKeyMapping.TurboType.
            SelectedTurboTriggerType = TurboTriggerTypeList.FirstOrDefault(item => item.Id == TurboTriggerTypeId);
            resName = UniqueData.SelFDGDeviceInfo.ResName;
            BrustMapRes = CurrentKeyMapping.MapShowRes;
            // Without a stored preview path, one is rebuilt from MapKey and the device folder, for
            // example MapKey "LB" gives map_LB_off.svg. BrustMapRes has already been assigned
            // above and keeps the value it read.
            if (string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes))
            {
                if (!string.IsNullOrEmpty(CurrentKeyMapping.MapKey))
                {
                    try
                    {
                        CurrentKeyMapping.MapShowRes = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The tip is shown only while there is no preview image.
            IsShowBrustTip = string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes);
        }

        #region 实现接口
        public void SetIDeviceOperateData()
        {
            IsListening = true;
            // setIDeviceOperateData comes from the statically imported helpers and receives this
            // object; RemoveIDeviceOperateData later passes null to it.
            setIDeviceOperateData(this);
            SetSubscribe();
        }

        public void RemoveIDeviceOperateData(int selectedTabIndex)
        {
            IsListening = false;
            // Written on the shared instance, which is not necessarily this object when several
            // have been constructed.
            GetInstance().SelectedTabIndex = selectedTabIndex;
            LibCommon.Utils.FLog.d("UnSubscribe:Burst___SelectedTabIndex:"+ GetInstance().SelectedTabIndex);
            UnSubscribe();
            // Clears any keyboard or mouse hook as well, so the device and hook capture paths both
            // stop.
            TorsaRa.Common.Lib.KMHook.RemoveHook();
            setIDeviceOperateData(null);
        }

        public void OnReceiveData(byte[] readBuffer)
        {
            // A report identical to LastBuffer carries no change, so it is skipped before any
            // press state is updated.
            if(LastBuffer.SequenceEqual(readBuffer))
            {
                return;
            }
            if(IsRecordSuccess)
                return;
			bool isSuccess = false;
			byte KeyIdIndex = 0;
            int row = 0;
            // Rows 0, 1 and 2 are bytes 4, 5 and 9. KeyIdIndex runs on across rows: row * 8 + bit,
            // so bit position 2 of byte 5 gives 10 ("LB") and bit position 0 of byte 9 gives 16
            // ("C").
            foreach (var itemBuffer in new byte[]{readBuffer[4], readBuffer[5], readBuffer[9] })
            {
                for (int i = 0; i < gamePadKey.GetLength(1); i++, KeyIdIndex++)
                {
                    if (PushKeyStatus[row, i])
                    {
                        if (!GetBit(itemBuffer, i))
                        {
                            PushKeyStatus[row, i] = false;
                             if (ExtkeyIds.Contains(KeyIdIndex))
                             {
                                 Application.Current.Dispatcher.BeginInvoke(() =>
                                 {

                                 });
                             }
                            // On a release, scanning moves on to the next bit of the same byte,
                            // and KeyIdIndex keeps advancing with it.
                            continue;
                        }
                    }
                    
                    // Only a transition from released to pressed counts, which keeps a held button
                    // from re-recording on every report.
                    if (GetBit(itemBuffer, i))
                    {
                        if (!PushKeyStatus[row, i])
                        {
                            PushKeyStatus[row, i] = true;
                            // Invoke is synchronous, so the lambda reads KeyIdIndex before the
                            // loop increments it. If several buttons go down in the same report,
                            // each path is appended to MapMacroKeyList and the last one scanned
                            // sets MapData, MapKey and MapShowRes.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                CurrentKeyMapping.MapData = KeyIdIndex.ToString();
                                CurrentKeyMapping.MapKey = gamePadKeyName[KeyIdIndex];
                                string resPath = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                                if (ExtkeyIds.Contains(KeyIdIndex))//额外录制的键位使用通用的svg
                                {
                                    if (App.lang == "zh")
                                    {
                                        resPath = "/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                                    }
                                    else
                                    {
                                        resPath = "/Assets/Resources/product/common/mapkey/map_null.svg";
                                    }
                                }
                                CurrentKeyMapping.MapMacroKeyList.Add(resPath);
                                CurrentKeyMapping.MapShowRes = resPath;
                            });
                            isSuccess = true;
                        }
                    }
                }
                row++;
            }
            // Success here means at least one new press was found in this report; a report with
            // only releases leaves the recording running.
            if (isSuccess)
            {
                IsRecordSuccess = true;
                CurrentKeyMapping.MapType = KeyMapType.BurstKey;
                FLog.d("11104");
                // Unregisters right away, so later reports, including the release of the recorded
                // button, are not processed.
                RemoveIDeviceOperateData(SelectedTabIndex);
                IsShowBrustTip = string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes);
                IsListening = false;
            }
        }
        #endregion
        #region 键鼠钩子逻辑
        /// <summary>
        /// 获取键盘键值
        /// </summary>
        private int keyboardHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            // A negative code must be passed on unprocessed, as the Windows low-level hook
            // contract requires.
            if (code < 0)//小于0交给下一个钩子程序接着处理
            {
                return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }
            Keyboard_LL_Hook_Data keyinfo
                = (Keyboard_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(Keyboard_LL_Hook_Data));

            int wParamInt = wParam.ToInt32();

            // 0x0100/0x0104 are WM_KEYDOWN/WM_SYSKEYDOWN and are ignored; the key is recorded on
            // WM_KEYUP/WM_SYSKEYUP (0x0101/0x0105).
            if (wParamInt == 0x0100 || wParamInt == 0x104)
            { //keydown
            }
            else if (wParamInt == 0x0101 || wParamInt == 0x0105)
            {//keyup
                var name = VKMResources.GetKeyName(keyinfo.vkCode);
                // Keys that VKMResources cannot name are ignored, and listening continues.
                if (name.ToLower() == "unknow")
                {
                    return 0;
                }

                CurrentKeyMapping.MapData = name;
                // Marks the mapping as a keyboard mapping rather than BurstKey; ExecuteSaveCommand
                // sets BurstKey again when saving.
                CurrentKeyMapping.MapType = KeyMapType.KeyBoard;
                CurrentKeyMapping.MapKey = name;
                CurrentKeyMapping.IsMap = true;
                string resPath = "/Assets/Resources/product/common/keymou/key/" + name + "_OFF.svg";
                CurrentKeyMapping.MapMacroKeyList.Add(resPath);
                CurrentKeyMapping.MapShowRes = resPath;
                FLog.d("11103");
                RemoveIDeviceOperateData(SelectedTabIndex);
            }

            return 0;
        }

        /// <summary>
        /// 获取鼠标键值
        /// </summary>
        private int mouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code < 0)//小于0交给下一个钩子程序接着处理
            {
                return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }

            Mouse_LL_Hook_Data keyInfo
                = (Mouse_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(Mouse_LL_Hook_Data));

            int wParamInt = wParam.ToInt32();

            // 0x0204/0x0207 are right and middle button down and are ignored. Recording happens on
            // the matching up messages 0x0205/0x0208, so left-button clicks are never captured.
            if (wParamInt == 0x0204 || wParamInt == 0x0207)
            { //mouse keydown
            }
            else if (wParamInt == 0x0205 || wParamInt ==  0x0208)
            {//mouse keyup
                // The name is looked up from the message id, not from the hook data, so it tells
                // only which button was released.
                var name = VKMResources.GetMouseName((uint)wParamInt);
                 if (name.ToLower() == "unknow")
                {
                    return 0;
                }

                CurrentKeyMapping.MapData = name;
                CurrentKeyMapping.MapType = KeyMapType.Mouse;
                CurrentKeyMapping.MapKey = name;
                CurrentKeyMapping.IsMap = true;
                string resPath = "/Assets/Resources/product/common/keymou/key/" + name + "_OFF.svg";
                CurrentKeyMapping.MapMacroKeyList.Add(resPath);
                CurrentKeyMapping.MapShowRes = resPath;
                FLog.d("11101");
                RemoveIDeviceOperateData(SelectedTabIndex);
            }

            return 0;
        }
        #endregion
        private bool _IsShowBrustTip;
        public bool IsShowBrustTip
        {
            get { return _IsShowBrustTip; }
            set
            {
                if (_IsShowBrustTip == value)
                    return;
                _IsShowBrustTip = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 设置录制
        /// </summary>
        private DelegateCommand _SettingCommand;

        public DelegateCommand SettingCommand =>
            _SettingCommand ?? (_SettingCommand = new DelegateCommand(ExecuteSettingCommand));
        
        private void ExecuteSettingCommand()
        {
            if (IsListening)
            {
                return;
            }

            IsListening = true;

            // The previous capture is discarded before listening starts, so MapMacroKeyList holds
            // only the presses from this recording.
            if (CurrentKeyMapping.MapMacroKeyList.Count > 0)
            {
                CurrentKeyMapping.MapMacroKeyList.Clear();
            }
            CurrentKeyMapping.MapShowRes = "";
            SetIDeviceOperateData();
            // MapShowRes was just emptied, so this always shows the tip while waiting for input.
            IsShowBrustTip = string.IsNullOrEmpty(CurrentKeyMapping.MapShowRes);
            IsRecordSuccess = false;
        }
        
        private string _BrustMapRes;
        public string BrustMapRes
        {
            get { return _BrustMapRes; }
            set
            {
                if (string.Equals(_BrustMapRes,value,StringComparison.Ordinal))
                    return;
                _BrustMapRes = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        private DelegateCommand _SaveCommand;

        public DelegateCommand SaveCommand =>
            _SaveCommand ?? (_SaveCommand = new DelegateCommand(ExecuteSaveCommand));

        private void ExecuteSaveCommand()
        {
            // The type is forced to BurstKey even if a keyboard or mouse hook last set it to
            // something else.
            CurrentKeyMapping.MapType = KeyMapType.BurstKey;
            // Writes the edited bean back to the static slot the dialog reads, then closes the
            // dialog with a positive result when one is open.
            KeyDetailView.keyMappingBean = CurrentKeyMapping;
            var keyDetail = KeyDetailView.instance;
            if (keyDetail != null)
            {
                keyDetail.DialogResult = true;
                keyDetail.Close();
            }
        }

        /// <summary>
        /// 减少
        /// </summary>
        private DelegateCommand<string> _SubCommand;

        public DelegateCommand<string> SubCommand =>
            _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        private void ExecuteSubCommand(string param)
        {
            // Only parameter "0" acts; any other value leaves Turbo unchanged.
            if (param == "0")
            {
                // Keeps Turbo at 1 or more: at 1 the command does nothing.
                if (CurrentKeyMapping.Turbo > 1)
                {
                    CurrentKeyMapping.Turbo--;
                }
            }
        }
        
        /// <summary>
        /// 增加
        /// </summary>
        private DelegateCommand<string> _AddCommand;

        public DelegateCommand<string> AddCommand =>
            _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        private void ExecuteAddCommand(string param)
        {
            if (param == "0")
            {
                // Caps Turbo at 30: at 30 the command does nothing, while a value of 29 becomes
                // 30.
                if (CurrentKeyMapping.Turbo < 30)
                {
                    CurrentKeyMapping.Turbo++;
                }
            }
        }
        
        private KeyMappingBean currentKeyMapping;
        public KeyMappingBean CurrentKeyMapping
        {
            get { return this.currentKeyMapping; }
            set
            {
                if (object.Equals(this.currentKeyMapping, value))
                    return;
                this.currentKeyMapping = value;
                // These go through this class's OnPropertyChanged, so replacing the mapping also
                // overwrites the new bean's TurboType with the current selection when there is
                // one.
                OnPropertyChanged("SettingCommand");
                OnPropertyChanged("SaveCommand");
                OnPropertyChanged("SubCommand");
                OnPropertyChanged("AddCommand");
                this.RaisePropertyChanged();

            }
        }
        public event PropertyChangedEventHandler TruboTriggerTypeChanged;
        private ObservableCollection<TurboTriggerTypeDto> _TurboTriggerTypeList;
        public ObservableCollection<TurboTriggerTypeDto> TurboTriggerTypeList
        {
            get { return this._TurboTriggerTypeList; }
            set
            {
                if (object.Equals(this._TurboTriggerTypeList, value))
                    return;
                this._TurboTriggerTypeList = value;
                this.RaisePropertyChanged();

            }
        }

        private TurboTriggerTypeDto _selectedTurboTriggerType;

        public TurboTriggerTypeDto SelectedTurboTriggerType
        {
            get
            {
                return this._selectedTurboTriggerType;
            }
            set
            {
                if (object.Equals(this._selectedTurboTriggerType, value))
                    return;
                this._selectedTurboTriggerType = value;
                // Notifies only through TruboTriggerTypeChanged, not RaisePropertyChanged. The
                // call is also what stores the chosen Id in CurrentKeyMapping.TurboType.
                OnPropertyChanged("SelectedTurboTriggerType");
            }
        }

        /// <summary>
        /// Every call, whatever the property name, re-copies the selected trigger type's Id (1
        /// hold, 2 click, 0 close) into TurboType; with no selection, TurboType is left as is.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.TruboTriggerTypeChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            if (SelectedTurboTriggerType is not null)
            {
                this.CurrentKeyMapping.TurboType = SelectedTurboTriggerType.Id;
            }
        }
    }
}
