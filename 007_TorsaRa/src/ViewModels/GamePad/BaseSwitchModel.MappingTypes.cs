/*
 * Holds the key-capture, button-capture and bound-property parts of the gamepad settings view
 * model, and mirrors UI choices into SelGameConfig. A low-level keyboard hook takes the next
 * released key for the stick slot in CurrentJoyKey, and gamepad reports go through OnReceiveData
 * until one button is pressed and released, which becomes the motion-mapping open key.
 * SetIDeviceOperateData and RemoveIDeviceOperateData start and stop that report stream and must be
 * paired. Most setters write the new choice into SelGameConfig.Config and then save it through
 * _configManager. OnReadRandomIdCB reloads the configuration from the database when the device
 * reports a random id that fails the consistency check.
 */
using System;
using LibCommon.Enums;
using LibCommon.Model.GamepadConfigBean;
using System.Collections.ObjectModel;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using MessageBox = System.Windows.MessageBox;
using Newtonsoft.Json;
using Prism.Commands;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Interface;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using WinFormsReport = System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using TorsaRa.Common.Model;
using TorsaRa.Common.Services.Protocol;
using LibCommon;
using Microsoft.Toolkit.Uwp.Notifications;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using File = System.IO.File;
using FLog = LibCommon.Utils.FLog;
using Path = System.IO.Path;
using FormsControl = System.Windows.Forms.Control;

namespace TorsaRa.ViewModels.GamePad
{
    /// <summary>
    /// 左右摇杆通用
    /// </summary>
    public partial class BaseSwitchModel : NavigationViewModel, IDeviceOperateData
    {
        #region 键鼠映射
        /// <summary>
        /// Low-level keyboard hook callback. It runs only while a stick key slot is waiting in
        /// CurrentJoyKey; with no slot it returns 0 at once.
        /// </summary>
        private int keyboardHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (CurrentJoyKey == null) return 0;

            // A negative code means the hook must not handle the message, so it is passed straight
            // on to the next hook.
            if (code < 0)
            {
                return KMHook.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }

            //按键放行，按键信息
            var hookData = (KMHook.Keyboard_LL_Hook_Data) Marshal.PtrToStructure(lParam, typeof(KMHook.Keyboard_LL_Hook_Data));

            // wParam carries the keyboard message id, which chooses between the key-down and
            // key-up branches below.
            int wParamInt = wParam.ToInt32();

            // Key-down is ignored. The key is taken on release, so holding a key records it once.
            if (wParamInt == KMHook.WM_KEYDOWN || wParamInt == KMHook.WM_SYSKEYDOWN) //WM_KEYDOWN = 0x0100 WM_SYSKEYDOWN = 0x0104
            {
                //按下按键
            }
            else if (wParamInt == KMHook.WM_KEYUP || wParamInt == KMHook.WM_SYSKEYUP) //WM_KEYUP = 0x0101
            {
                // The virtual-key code is turned into a resource key name. A name equal to
                // "unknow", in any case, is dropped without removing the hook, so the user can
                // press another key.
                var keyName = VKMResources.GetKeyName(hookData.vkCode);
                FLog.d("khd.vkCode:" + hookData.vkCode.ToString("X2") + "  KeyName:" + keyName);
                if (keyName.ToLower() == "unknow")
                {
                    return 0;
                }
                // Icon path for the key, built from the key name with the _OFF suffix.
                var path = "/Assets/Resources/product/common/keymou/key/" + keyName + "_OFF.svg";
                CurrentJoyKey.Keyboard = keyName;
                CurrentJoyKey.MapShowRes = path;
                // Clearing IsSelected ends the slot's waiting state. The hook is then removed, so
                // only one key is taken per capture.
                CurrentJoyKey.IsSelected = false;
                FLog.d(hookData.vkCode.ToString("X2") + "mapKeyResources:" + path);
                KMHook.RemoveHook();

                // Both stick key lists are rebuilt from LeftJoyKeys and RightJoyKeys in their
                // collection order, so the saved lists match the whole UI and not just the edited
                // slot. Both are saved together in one UpdateConfig.
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList = LeftJoyKeys.Select(item => item.Keyboard).ToList();

                SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList = RightJoyKeys.Select(item => item.Keyboard).ToList();
                _configManager?.UpdateConfig(SelGameConfig);

            }

            return 0;
        }

        private int mouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            return 0;
        }
        #endregion
        /// <summary>
        /// Stores the receiver that SetDataListenSubscribe and UnDataListenSubscribe attach and
        /// detach; passing null makes both skip the event step.
        /// </summary>
        public void setIDeviceOperateData(IDeviceOperateData iDeviceOperateData)
        {
            this.mIDeviceOperateData = iDeviceOperateData;
        }

        /// <summary>
        /// Native listening always starts. The report handler is subscribed only if a receiver was
        /// stored first, which is why SetIDeviceOperateData stores it before calling here.
        /// </summary>
        public void SetDataListenSubscribe()
        {
            FLog.d($"BaseGamepadModel SetSubscribe");
            GamepadNativeDataService.StartListen();
            if (this.mIDeviceOperateData != null)
            {
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(this.mIDeviceOperateData.OnReceiveData);

            }

        }

        /// <summary>
        /// Routes device random-id reports to OnReadRandomIdCB.
        /// </summary>
        public void SetSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigRandomEvent>().Subscribe(OnReadRandomIdCB);
        }

        /// <summary>
        /// FlashConfigStatus.IsRandomChangeNotifyByGP works as a gate. It is cleared on entry, so
        /// reports arriving while one is handled are ignored, and it is set again by a continuation
        /// 200 ms later.
        /// </summary>
        public async void OnReadRandomIdCB(GamepadRandomConfigReport randomInfo)
        {
            if (FlashConfigStatus.IsRandomChangeNotifyByGP)
            {
                FlashConfigStatus.IsRandomChangeNotifyByGP = false;
                FLog.d($"OnReadRandomIdCB");
                // A report for a configuration other than the selected one is skipped, but the
                // gate still reopens after 200 ms.
                if (SelGameConfig.GPCfgId != randomInfo.GamepadConfigId)
                {
                    Task.Delay(200)
                        .ContinueWith(t =>
                        {
                            FlashConfigStatus.IsRandomChangeNotifyByGP = true;
                        });
                    return;
                }

                // When the reported random id fails the consistency check, the configuration is
                // read back from the database by its id. Its Config replaces the selected one, a
                // new ConfigManager is built for the selected device, and the UI is rebuilt. If
                // the read returns null, nothing changes.
                bool bRes = _configManager.ConsistencyService.IsConsistent(randomInfo.RandomId);
                if (!bRes)
                {
                    ReadTmpGameConfig = await gameConfigDb.ReadGamepadConfigCBAsync(randomInfo.GamepadConfigId).ConfigureAwait(false);
                    if (ReadTmpGameConfig != null)
                    {
                        SelGameConfig.Config = ReadTmpGameConfig.Config;
                        _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);
                        InitUIData();

                    }
                }

                // The gate reopens 200 ms after handling, whether or not a reload happened.
                Task.Delay(200)
                    .ContinueWith(t =>
                    {
                        FlashConfigStatus.IsRandomChangeNotifyByGP = true;
                    });

            }

        }

        /// <summary>
        /// Stops native listening and detaches the same OnReceiveData delegate that
        /// SetDataListenSubscribe attached.
        /// </summary>
        public void UnDataListenSubscribe()
        {
            FLog.d($"BaseGamepadModell UnSetSubscribe  00");
            GamepadNativeDataService.StopListen();
            if (this.mIDeviceOperateData != null)
            {
                FLog.d($"BaseGamepadModel UnSetSubscribe  11");
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(this.mIDeviceOperateData.OnReceiveData);
            }
        }
        /// <summary>
        /// IsStartListing is set before subscribing, so the first report that arrives is processed.
        /// The view model registers itself as the receiver.
        /// </summary>
        public void SetIDeviceOperateData()
        {
            this.IsStartListing = true;
            this.setIDeviceOperateData(this);

            this.SetDataListenSubscribe();

        }
        /// <summary>
        /// This runs in the reverse order of SetIDeviceOperateData. The receiver must still be
        /// stored while unsubscribing, because UnDataListenSubscribe uses it, so it is cleared only
        /// afterwards.
        /// </summary>
        public void RemoveIDeviceOperateData()
        {
            this.UnDataListenSubscribe();

            this.setIDeviceOperateData(null);
            this.IsStartListing = false;

        }

        // 创建一个锁对象

        public void OnReceiveData(byte[] readBuffer)
        {
            // Called for each gamepad report. The lock keeps reports from overlapping, and reports
            // that arrive after listening stops are ignored.
            lock (lockObject)
            {
                if (!IsStartListing)
                {
                    return;
                }

                // KeyIdIndex counts through every bit of the three bytes in order. With 8 bits per
                // byte, bit 2 of the third byte gives id 18.
                var isFinished = false;
                byte KeyIdIndex = 0;
                // Only the two button bytes and the trigger byte are examined, taken from the
                // report at their protocol field offsets; i and index always move together.
                var interestedBuffers = new byte[3] { readBuffer[(int)DataUtils.DataProtocolField.KeyData0], readBuffer[(int)DataUtils.DataProtocolField.KeyData1], readBuffer[(int)DataUtils.DataProtocolField.KeyLtRt] };
                for (int i = 0, index = 0; i < interestedBuffers.Length; i++, index++)
                {
                    var buffer = interestedBuffers[i];
                    for (int j = 0; j < KeyDetailViewModel.gamePadKey.GetLength(1); j++, KeyIdIndex++)
                    {
                        // A bit that was seen set in an earlier report and is now clear is a
                        // release, and that button becomes the chosen key.
                        if (KeyDetailViewModel.PushKeyStatus[index, j])
                        {
                            if (!DataUtils.GetBit(buffer, j))
                            {
                                KeyDetailViewModel.PushKeyStatus[index, j] = false;
                                // Invoke runs synchronously on the UI thread, so the bound config
                                // properties change there, and KeyIdIndex still holds this
                                // button's id while the lambda reads it.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    //一级菜单
                                    if (CurrentListenType == "one")
                                    {
                                        // The "one" listen type fills the primary open key; any
                                        // other type fills the extension open key. The primary key
                                        // name is lower-cased in its icon path, while the
                                        // extension name is used as returned.
                                        SelGameConfig.Config.MotionMapping.OpenKeyId = KeyIdIndex;
                                        SelGameConfig.Config.MotionMapping.OpenKey = GamepadKey.GetGamePadKeyName(KeyIdIndex);

                                        string resname = $"/Assets/Resources/product/{this.resName}/mapkey/map_{SelGameConfig.Config.MotionMapping.OpenKey.ToLower()}_off.svg";

                                        SelGameConfig.Config.MotionMapping.OpenKeyRes = resname;
                                    }
                                    else
                                    {
                                        SelGameConfig.Config.MotionMapping.OpenKeyExtId = KeyIdIndex;
                                        SelGameConfig.Config.MotionMapping.OpenKeyExt = GamepadKey.GetGamePadKeyName(KeyIdIndex);

                                        string vv = $"/Assets/Resources/product/{this.resName}/mapkey/map_{SelGameConfig.Config.MotionMapping.OpenKeyExt}_off.svg";
                                        SelGameConfig.Config.MotionMapping.OpenKeyExtRes = vv;
                                    }
                                });

                                // break leaves only the inner bit loop. isFinished carries the
                                // result out.
                                isFinished = true;
                                break;
                            }
                        }
                        else if (DataUtils.GetBit(buffer, j))
                        {
                            // A press is only recorded here. A button held in the first report
                            // still needs a later report with its bit clear before it is taken.
                            if (!KeyDetailViewModel.PushKeyStatus[index, j])
                            {
                                KeyDetailViewModel.PushKeyStatus[index, j] = true;
                            }

                        }

                    }
                }

                // After a release, listening stops and the handler is unsubscribed. The config is
                // saved once, and the press table is reset to 3×8 all false so the next capture
                // starts clean.
                if (isFinished)
                {
                    this.IsStartListing = false;
                    this.RemoveIDeviceOperateData();
                    _configManager?.UpdateConfig(SelGameConfig);
                    KeyDetailViewModel.PushKeyStatus = new bool[3, 8];
                }

            }
        }

        #region 手柄映射

        /// <summary>
        /// Bound list of motion control types, replaced as a whole; item changes raise no event
        /// here.
        /// </summary>
        public ObservableCollection<MotionTypeDto> MotionTypeList
        {
            get { return _MotionTypeList; }
            set
            {
                if (Equals(_MotionTypeList, value)) return;
                _MotionTypeList = value;
                base.RaisePropertyChanged(@"MotionTypeList");
            }
        }

        public ObservableCollection<JoystickMapTypeDto> JoystickMapList
        {
            get { return _joystickMapList; }
            set
            {
                if (Equals(_joystickMapList, value)) return;
                _joystickMapList = value;
                base.RaisePropertyChanged(@"JoystickMapList");
            }
        }

        public ObservableCollection<JoystickMapTypeDto> RightJoystickMapList
        {
            get { return _rightJoystickMapList; }
            set
            {
                if (Equals(_rightJoystickMapList, value)) return;
                _rightJoystickMapList = value;
                base.RaisePropertyChanged(@"RightJoystickMapList");
            }
        }

        /// <summary>
        /// Writes the mode, rebuilds the motion UI and saves. The full panel follows the map-type
        /// selection for this mode: index 0 uses the standard selection, any other index uses the
        /// racing one. A null selection gives null != 0, which is true, so the panel is shown.
        /// </summary>
        public int SelectedMotionTypeIndex
        {
            get { return _selectedMotionTypeIndex; }
            set
            {
                if (_selectedMotionTypeIndex == value) return;
                _selectedMotionTypeIndex = value;
                base.RaisePropertyChanged(@"SelectedMotionTypeIndex");
                SelGameConfig.Config.MotionMapping.Mode = _selectedMotionTypeIndex;

                InitMotionUIData();
                IsShowAllConfigStackPanel = (value == 0 ? _selectedMotionMapType?.Id : _saicheSelectedMotionMapType?.Id) != 0;

                _configManager?.UpdateConfig(SelGameConfig);
            }
        }

        /// <summary>
        /// 手柄控制类型
        /// </summary>

        public MotionTypeDto SelectedMotionType
        {
            get { return _selectedMotionType; }
            set
            {
                // Unlike the index setter, this writes Mode into the in-memory config without
                // calling UpdateConfig, and a null value leaves Mode unchanged.
                if (Equals(_selectedMotionType, value)) return;
                _selectedMotionType = value;
                OnPropertyChanged(nameof(SelectedMotionType));

                // A null selection changes nothing.
                if (_selectedMotionType != null)
                    SelGameConfig.Config.MotionMapping.Mode = _selectedMotionType.Id;


            }
        }


        public ObservableCollection<MotionMapTypeDto> MotionMapTypeList
        {
            get { return _MotionMapTypeList; }
            set
            {
                if (Equals(_MotionMapTypeList, value)) return;
                _MotionMapTypeList = value;
                base.RaisePropertyChanged(@"MotionMapTypeList");
            }
        }


        public ObservableCollection<MotionMapTypeDto> SaicheMotionMapTypeList
        {
            get { return _SaicheMotionMapTypeList; }
            set
            {
                if (Equals(_SaicheMotionMapTypeList, value)) return;
                _SaicheMotionMapTypeList = value;
                base.RaisePropertyChanged(@"SaicheMotionMapTypeList");
            }
        }

        /// <summary>
        /// 摇杆映射方式
        /// </summary>

        public JoystickMapTypeDto SelectedLeftJoystickMapType
        {
            get { return _selectedLeftJoystickMapType; }
            set
            {
                if (Equals(_selectedLeftJoystickMapType, value)) return;
                _selectedLeftJoystickMapType = value;
                base.RaisePropertyChanged(@"SelectedLeftJoystickMapType");
                // Returns early on null or when the id already matches the stored MapType, so
                // reselecting the current type neither resets the zero point nor saves.
                if (_selectedLeftJoystickMapType == null || _selectedLeftJoystickMapType.Id == SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType)
                {
                    return;
                }
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType = _selectedLeftJoystickMapType.Id;
                // The type is matched by its localized display name. Button and mouse mapping set
                // the left zero point to 127; any other type sets it to 0.
                if (_selectedLeftJoystickMapType.TypeName == StrResources.Joystick_Button || _selectedLeftJoystickMapType.TypeName == StrResources.Joystick_Mouse)
                {
                    ZeroValueL = 127;
                    SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = (int)ZeroValueL;
                }
                else
                {
                    ZeroValueL = 0;
                    // Setting JoyCenter to 0 runs its setter, which writes a converted Curve.Zero
                    // and redraws the curve. The next line then overwrites Curve.Zero with the raw
                    // 0.
                    JoyCenter = 0;
                    SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = (int)ZeroValueL;

                }

                _configManager?.UpdateConfig(SelGameConfig);
            }
        }


        public JoystickMapTypeDto SelectedRightJoystickMapType
        {
            get { return _selectedRightJoystickMapType; }
            set
            {
                if (Equals(_selectedRightJoystickMapType, value)) return;
                _selectedRightJoystickMapType = value;
                base.RaisePropertyChanged(@"SelectedRightJoystickMapType");
                // The right stick only stores the new MapType and saves; its zero point is not
                // reset here.
                if (_selectedRightJoystickMapType == null || _selectedRightJoystickMapType.Id == SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType)
                {
                    return;
                }

                SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType = _selectedRightJoystickMapType.Id;


                _configManager?.UpdateConfig(SelGameConfig);
            }
        }


        /// <summary>
        /// 手柄运动映射方式
        /// </summary>
        public MotionMapTypeDto SelectedMotionMapType
        {
            get { return _selectedMotionMapType; }
            set
            {
                if (Equals(_selectedMotionMapType, value)) return;
                _selectedMotionMapType = value;
                base.RaisePropertyChanged(@"SelectedMotionMapType");
                // Map type 3 shows the custom media panel; any other id shows the gamepad type
                // library. A null selection skips the config write and the save.
                if (_selectedMotionMapType != null)
                {
                    SelGameConfig.Config.MotionMapping.MapType = _selectedMotionMapType.Id;
                    if (SelGameConfig.Config.MotionMapping.MapType == 3)
                    {
                        IsShowLocalContent = true;
                        IsShowGamePadContent = false;
                    }

                    else
                    {
                        IsShowLocalContent = false;
                        IsShowGamePadContent = true;
                    }

                    _configManager?.UpdateConfig(SelGameConfig);
                }

                // Here a null selection hides the full panel, which is the opposite of the null
                // case in SelectedMotionTypeIndex.
                IsShowAllConfigStackPanel = _selectedMotionMapType != null && _selectedMotionMapType.Id != 0;
            }
        }

        /// <summary>
        /// 手柄运动映射方式--赛车
        /// </summary>
        public MotionMapTypeDto SaicheSelectedMotionMapType
        {
            get { return _saicheSelectedMotionMapType; }
            set
            {
                if (Equals(_saicheSelectedMotionMapType, value)) return;
                _saicheSelectedMotionMapType = value;
                base.RaisePropertyChanged(@"SaicheSelectedMotionMapType");
                // This writes the same MotionMapping.MapType field as SelectedMotionMapType, so
                // whichever of the two is set last is what gets saved.
                if (_saicheSelectedMotionMapType != null)
                {
                    SelGameConfig.Config.MotionMapping.MapType = _saicheSelectedMotionMapType.Id;
                    if (SelGameConfig.Config.MotionMapping.MapType == 3)
                    {
                        IsShowLocalContent = true;
                        IsShowGamePadContent = false;
                    }

                    else
                    {
                        IsShowLocalContent = false;
                        IsShowGamePadContent = true;
                    }

                    _configManager?.UpdateConfig(SelGameConfig);
                }

                IsShowAllConfigStackPanel = _saicheSelectedMotionMapType != null && _saicheSelectedMotionMapType.Id != 0;
            }
        }

        /// <summary>
        /// 手柄陀螺仪映射鼠标开关
        /// </summary>
        public bool IsSupportMotionMouseFunc
        {
            get => isSupportMotionMouseFunc;
            set
            {
                if (isSupportMotionMouseFunc == value) return;
                isSupportMotionMouseFunc = value;
                base.RaisePropertyChanged(@"IsSupportMotionMouseFunc");
            }
        }

        /// <summary>
        /// 所有手柄具体映射内容（陀螺仪）
        /// </summary>
        public bool IsShowAllConfigStackPanel
        {
            get => isShowAllConfigStackPanel;
            set
            {
                if (isShowAllConfigStackPanel == value) return;
                isShowAllConfigStackPanel = value;
                base.RaisePropertyChanged(@"IsShowAllConfigStackPanel");
            }
        }

        /// <summary>
        /// 显示扩展键1
        /// </summary>
        public bool IsShowExtButton
        {
            get => isShowExtButton;
            set
            {
                if (isShowExtButton == value) return;
                isShowExtButton = value;
                base.RaisePropertyChanged(@"IsShowExtButton");
            }
        }

        /// <summary>
        /// 手柄运动映射打开方式
        /// </summary>
        public ObservableCollection<MotionOpenTypeDto> MotionOpenTypeList
        {
            get { return _MotionOpenTypeList; }
            set
            {
                if (Equals(_MotionOpenTypeList, value)) return;
                _MotionOpenTypeList = value;
                base.RaisePropertyChanged(@"MotionOpenTypeList");
            }
        }

        public MotionOpenTypeDto SelectedMotionOpenType
        {
            get { return _selectedMotionOpenType; }
            set
            {
                if (Equals(_selectedMotionOpenType, value)) return;
                _selectedMotionOpenType = value;
                OnPropertyChanged(nameof(SelectedMotionOpenType));
                // Open method 0 hides the extension key button and 1 shows it. Any other id leaves
                // the button as it is but is still saved.
                if (_selectedMotionOpenType != null)
                {
                    SelGameConfig.Config.MotionMapping.OpenMapMethod = _selectedMotionOpenType.Id;
                    if (SelGameConfig.Config.MotionMapping.OpenMapMethod == 0)
                    {
                        IsShowExtButton = false;
                    }
                    else if (SelGameConfig.Config.MotionMapping.OpenMapMethod == 1)
                    {
                        IsShowExtButton = true;
                    }

                    _configManager?.UpdateConfig(SelGameConfig);

                }
            }
        }

        /// <summary>
        /// 是否显示自定义媒体库
        /// </summary>
        public bool IsShowLocalContent
        {
            get => isShowLocalContent;
            set
            {
                if (isShowLocalContent == value) return;
                isShowLocalContent = value;
                base.RaisePropertyChanged(@"IsShowLocalContent");
            }
        }


        /// <summary>
        /// 是否显示手柄类型库
        /// </summary>
        public bool IsShowGamePadContent
        {
            get => _isShowGamePadContent;
            set
            {
                if (_isShowGamePadContent == value) return;
                _isShowGamePadContent = value;
                base.RaisePropertyChanged(@"IsShowGamePadContent");
            }
        }


        /// <summary>
        /// 手柄运动映射和键盘鼠标类型选中背景图
        /// </summary>
        public string MotionBgPic
        {
            get => motionBgPic;
            set
            {
                // Ordinal comparison, so a change in case alone still counts as a new value.
                if (String.Equals(motionBgPic, value, StringComparison.Ordinal)) return;
                motionBgPic = value;
                base.RaisePropertyChanged(@"MotionBgPic");
            }
        }
        #endregion

        /// <summary>
        /// Holds whichever basic stick view is active. object.Equals means assigning the same
        /// instance again raises no change.
        /// </summary>
        public object CurrentBasicViewModel//切换摇杆基础视图
        {
            get
            {
                return _currentBasicViewModel;
            }
            set
            {
                if (object.Equals(_currentBasicViewModel, value)) return;
                _currentBasicViewModel = value;
                base.RaisePropertyChanged(@"CurrentBasicViewModel");
            }
        }

        /// <summary>
        /// Holds the active trigger view, compared the same way as the basic view.
        /// </summary>
        public object CurrentTriggerViewModel//切换扳机视图
        {
            get
            {
                return _currentTriggerViewModel;
            }
            set
            {
                if (object.Equals(_currentTriggerViewModel, value)) return;
                _currentTriggerViewModel = value;
                base.RaisePropertyChanged(@"CurrentTriggerViewModel");
            }
        }


        public string CurrentMode
        {
            get => currentMode;
            set
            {
                if (String.Equals(currentMode, value, StringComparison.Ordinal)) return;
                currentMode = value;
                base.RaisePropertyChanged(@"CurrentMode");
            }
        }



        /// <summary>
        /// These panel visibility flags, down to IsShowSaveButtonBox, are plain bound booleans;
        /// none of them writes to the config or saves.
        /// </summary>
        public bool IsShowScreenBox
        {
            get => _isShowScreenBox;
            set
            {
                if (_isShowScreenBox == value) return;
                _isShowScreenBox = value;
                base.RaisePropertyChanged(@"IsShowScreenBox");
            }
        }


        public bool IsShowFuncBox
        {
            get => _IsShowFuncBox;
            set
            {
                if (_IsShowFuncBox == value) return;
                _IsShowFuncBox = value;
                base.RaisePropertyChanged(@"IsShowFuncBox");
            }
        }


        /// <summary>
        /// 左扳机
        /// </summary>
        public string LeftTriggerMode
        {
            // The trigger mode strings are only stored and announced; nothing in these setters
            // touches the config.
            get => _leftTriggerMode;
            set
            {
                if (String.Equals(_leftTriggerMode, value, StringComparison.Ordinal)) return;
                _leftTriggerMode = value;
                base.RaisePropertyChanged(@"LeftTriggerMode");
            }
        }


        /// <summary>
        /// 右扳机
        /// </summary>
        public string RightTriggerMode
        {
            get => _rightTriggerMode;
            set
            {
                if (String.Equals(_rightTriggerMode, value, StringComparison.Ordinal)) return;
                _rightTriggerMode = value;
                base.RaisePropertyChanged(@"RightTriggerMode");
            }
        }


        public bool IsShowAutoTriggerBox2
        {
            get => _isShowAutoTriggerBox2;
            set
            {
                if (_isShowAutoTriggerBox2 == value) return;
                _isShowAutoTriggerBox2 = value;
                base.RaisePropertyChanged(@"IsShowAutoTriggerBox2");
            }
        }
        public bool IsShowBasicTriggerBox
        {
            get => _IsShowBasicTriggerBox;
            set
            {
                if (_IsShowBasicTriggerBox == value) return;
                _IsShowBasicTriggerBox = value;
                base.RaisePropertyChanged(@"IsShowBasicTriggerBox");
            }
        }


        public bool IsShowMotionTabBox
        {
            get => _IsShowMotionTabBox;
            set
            {
                if (_IsShowMotionTabBox == value) return;
                _IsShowMotionTabBox = value;
                base.RaisePropertyChanged(@"IsShowMotionTabBox");
            }
        }


        public bool IsShowMotionInfoBox
        {
            get => _IsShowMotionInfoBox;
            set
            {
                if (_IsShowMotionInfoBox == value) return;
                _IsShowMotionInfoBox = value;
                base.RaisePropertyChanged(@"IsShowMotionInfoBox");
            }
        }



        public bool IsShowTriggerTabBox
        {
            get => _IsShowTriggerTabBox;
            set
            {
                if (_IsShowTriggerTabBox == value) return;
                _IsShowTriggerTabBox = value;
                base.RaisePropertyChanged(@"IsShowTriggerTabBox");
            }
        }


        public bool IsShowLedBox
        {
            get => _IsShowLedBox;
            set
            {
                if (_IsShowLedBox == value) return;
                _IsShowLedBox = value;
                base.RaisePropertyChanged(@"IsShowLedBox");
            }
        }


        public bool IsShowBrustBox
        {
            get => _IsShowBrustBox;
            set
            {
                if (_IsShowBrustBox == value) return;
                _IsShowBrustBox = value;
                OnPropertyChanged(nameof(IsShowBrustBox));
            }
        }

        public bool IsShowSaveButtonBox
        {
            get => _isShowSaveButtonBox;
            set
            {
                if (_isShowSaveButtonBox == value) return;
                _isShowSaveButtonBox = value;
                base.RaisePropertyChanged(@"IsShowSaveButtonBox");
            }
        }


        /// <summary>
        /// Curve tip text, compared by ordinal value before raising a change.
        /// </summary>
        public string JoyCurverTip
        {
            get { return joyCurverTip; }
            set
            {
                if (String.Equals(joyCurverTip, value, StringComparison.Ordinal)) return;
                joyCurverTip = value;
                base.RaisePropertyChanged(@"JoyCurverTip");
            }
        }

        /// <summary>
        /// Created on first access and then reused, so bindings always see one command instance.
        /// </summary>
        public DelegateCommand<string> JoyZoneEdgeCompletedCmd =>
            _joyZoneEdgeCompletedCmd ?? (_joyZoneEdgeCompletedCmd = new DelegateCommand<string>(ExecuteJoyZoneEdgeCompletedCmd));

        /// <summary>
        /// Runs when a drag of a zero or edge point finishes. "centerR" and "edgeR" choose the
        /// right stick; any other value, null included, chooses the left. Both values are written,
        /// the curve type switches to custom (3), and one save is made.
        /// </summary>
        void ExecuteJoyZoneEdgeCompletedCmd(string param)
        {
            if (param == "centerR" || param == "edgeR")
            {
                SelectedRightCurveTypeIndex = 3;//自定义
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(JoyCenterR);
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(JoyEdgeR);
                UpdatePointByZeroEdge(false, JoyCenterR, JoyEdgeR);
            }
            else
            {
                SelectedCurveTypeIndex = 3;//自定义
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(JoyCenter);
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(JoyEdge);
                UpdatePointByZeroEdge(true, JoyCenter, JoyEdge);
            }
            _configManager?.UpdateConfig(SelGameConfig);
        }

        /// <summary>
        /// Writes the left zero point into the config and redraws the curve but does not save;
        /// saving comes from the drag-completed command. A negative value still goes to the config
        /// but leaves ZeroValueL unchanged.
        /// </summary>
        public int JoyCenter
        {
            get => _joyCenter;
            set
            {
                if (_joyCenter == value) return;
                _joyCenter = value;
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyCenter));


                if (value >= 0)
                {
                    ZeroValueL = (double)value;
                }
                // Rule 1 is checked before the config write, while the right-stick setter writes
                // first and checks after.
                this.CheckJoyLimitRule(1);
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(true, _joyCenter, _joyEdge);
            }
        }

        /// <summary>
        /// Same flow as JoyCenter, but it checks rule 2 and writes Curve.Edge; no ZeroValue field
        /// is updated.
        /// </summary>
        public int JoyEdge
        {
            get => _joyEdge;
            set
            {
                if (_joyEdge == value) return;
                _joyEdge = value;
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyEdge));
                this.CheckJoyLimitRule(2);
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(true, _joyCenter, _joyEdge);
            }
        }

        /// <summary>
        /// Upper bound for the left zero point, stored and announced only.
        /// </summary>
        public int MaxJoyCenter
        {
            get => _maxJoyCenter;
            set
            {
                if (_maxJoyCenter == value) return;
                _maxJoyCenter = value;
                OnPropertyChanged(nameof(MaxJoyCenter));
            }
        }

        /// <summary>
        /// Upper bound for the left edge, stored and announced only.
        /// </summary>
        public int MaxJoyEdge
        {
            get => _maxJoyEdge;
            set
            {
                if (_maxJoyEdge == value) return;
                _maxJoyEdge = value;
                OnPropertyChanged(nameof(MaxJoyEdge));
            }
        }

        /// <summary>
        /// Right-stick counterpart of JoyCenter. Here the config is written before
        /// CheckJoyLimitRuleR(1) runs, and a negative value leaves ZeroValueR unchanged.
        /// </summary>
        public int JoyCenterR
        {
            get => _joyCenterR;
            set
            {
                if (_joyCenterR == value) return;
                _joyCenterR = value;
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyCenterR));

                if (value >= 0)
                {
                    ZeroValueR = (double)value;
                }
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                CheckJoyLimitRuleR(1);
                UpdatePointByZeroEdge(false, _joyCenterR, _joyEdgeR);
            }
        }

        /// <summary>
        /// Right-stick edge: rule 2 is checked, then Curve.Edge is written and the right curve is
        /// redrawn, without saving.
        /// </summary>
        public int JoyEdgeR
        {
            get => _joyEdgeR;
            set
            {
                if (_joyEdgeR == value) return;
                _joyEdgeR = value;
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyEdgeR));
                CheckJoyLimitRuleR(2);
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(false, _joyCenterR, _joyEdgeR);
            }
        }

        /// <summary>
        /// Upper bound for the right zero point, stored and announced only.
        /// </summary>
        public int MaxJoyCenterR
        {
            get => _maxJoyCenterR;
            set
            {
                if (_maxJoyCenterR == value) return;
                _maxJoyCenterR = value;
                OnPropertyChanged(nameof(MaxJoyCenterR));
            }
        }
    }
}
