/*
 * Captures a controller key as the gyro motion toggle key and exposes the bindable selections for
 * motion, joystick and trigger mapping, writing changes into SelGameConfig. OnReceiveData runs
 * under lockObject only while IsStartListing is set, tracks per-bit press state in
 * KeyDetailViewModel.PushKeyStatus across calls, and on a release of a key seen pressed earlier it
 * records that key into MotionMapping, stops listening and saves. The mapping setters copy the
 * chosen Id into the config, switch visibility flags and call _configManager.UpdateConfig.
 * JoyCenter and JoyEdge, and their right-stick twins, pass through CheckJoyLimitRule or
 * CheckJoyLimitRuleR, which clamp the pair when the absolute value of their sum exceeds 100,
 * before being converted to gamepad units and used to recompute the curve points.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad.Config;
using Gma.System.MouseKeyHook;
using LibCommon;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Prism.Commands;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Runtime;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
    {
        /// <summary>
        /// 接收手柄返回按钮消息
        /// </summary>
        /// <param name="readBuffer"></param>
        public void OnReceiveData(byte[] readBuffer)
        {
            // The lock serializes calls that read and write PushKeyStatus and IsStartListing.
            // Dispatcher.Invoke below is synchronous, so the lock is held until the UI thread has
            // written the captured key into the config.
            lock (lockObject)
            {
                // When no listen session is active the frame is dropped before PushKeyStatus is
                // touched, so presses made outside a session are not remembered.
                if (!this.IsStartListing)
                {
                    return;
                }

                // Set once a release has been handled; it triggers the end-of-session cleanup
                // after all three bytes are scanned.
                var IsDone = false;
                // Running key number across all three bytes. Bit i of byte n gets n times the row
                // width plus i, so with a width of 8, bit 2 of the second byte is key 10, as long
                // as no earlier release cut a row short.
                byte KeyIdIndex = 0;
                // Row of PushKeyStatus for the byte being scanned: 0, 1 and 2 for the three bytes
                // in order.
                var readIndex = 0;

                // The bytes at offsets 4, 5 and 9 are each read as an 8-bit mask of key states.
                // The buffer must hold at least 10 bytes, or this line throws
                // IndexOutOfRangeException.
                foreach (var keyData in new byte[] { readBuffer[4], readBuffer[5], readBuffer[9] })
                {
                    // The row width comes from gamePadKey's second dimension, so PushKeyStatus
                    // must be at least that wide for each of the three rows.
                    for (var i = 0; i < KeyDetailViewModel.gamePadKey.GetLength(1); i++, KeyIdIndex++)
                    {
                        // A release counts only when an earlier frame marked this bit pressed. A
                        // bit that is clear in every frame never matches, so idle keys are
                        // ignored.
                        if (KeyDetailViewModel.PushKeyStatus[readIndex, i])
                        {
                            //按键抬起
                            if (!DataUtils.GetBit(keyData, i))
                            {
                                //设置为默认
                                KeyDetailViewModel.PushKeyStatus[readIndex, i] = false;

                                // Invoke marshals the config writes to the UI thread and waits for
                                // them to finish. Because it is synchronous, the lambda sees the
                                // current KeyIdIndex rather than a later one.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // A CurrentListenType of "one" fills the primary open key
                                    // fields. Any other value, including null, fills the Ext
                                    // fields.
                                    if (this.CurrentListenType == "one")
                                    {
                                        //记录按钮ID以及名字
                                        this.SelGameConfig.Config.MotionMapping.OpenKeyId = KeyIdIndex;
                                        this.SelGameConfig.Config.MotionMapping.OpenKey = GamepadKey.GetGamePadKeyName(KeyIdIndex);

                                        // The icon path is built from resName and the lower-cased
                                        // key name. For example, a key named X gives
                                        // /Assets/Resources/product/{resName}/mapkey/map_x_off.svg.
                                        var keyRes = $"/Assets/Resources/product/{resName}/mapkey/map_{this.SelGameConfig.Config.MotionMapping.OpenKey.ToLower()}_off.svg";
                                        this.SelGameConfig.Config.MotionMapping.OpenKeyRes = keyRes;
                                    }
                                    else
                                    {
                                        // Same capture as above, stored in the secondary open key
                                        // fields.
                                        this.SelGameConfig.Config.MotionMapping.OpenKeyExtId = KeyIdIndex;
                                        this.SelGameConfig.Config.MotionMapping.OpenKeyExt = GamepadKey.GetGamePadKeyName(KeyIdIndex);

                                        var keyRes = $"/Assets/Resources/product/{resName}/mapkey/map_{this.SelGameConfig.Config.MotionMapping.OpenKeyExt}_off.svg";
                                        this.SelGameConfig.Config.MotionMapping.OpenKeyExtRes = keyRes;
                                    }
                                });

                                // IsDone is set here rather than acting at once, so cleanup runs
                                // after the loops, outside the per-bit logic.
                                IsDone = true;

                                // This break leaves only the bit loop. The outer foreach still
                                // moves on to the remaining bytes, and their set bits are still
                                // marked pressed.
                                break;
                            }
                        }
                        // A set bit marks the key pressed for later frames. Together with the
                        // check above, this gives press-then-release detection spread over two or
                        // more calls.
                        if (DataUtils.GetBit(keyData, i))
                        {
                            //判断新的帧需要按下
                            if (!KeyDetailViewModel.PushKeyStatus[readIndex, i])
                            {
                                KeyDetailViewModel.PushKeyStatus[readIndex, i] = true;
                            }
                        }
                    }
                    readIndex++;
                }

                // After a capture the session ends: listening stops, RemoveIDeviceOperateData is
                // called, the config is saved, and PushKeyStatus is replaced with a fresh 3 by 8
                // array so the next session starts with no keys marked pressed.
                if (IsDone)
                {
                    this.IsStartListing = false;
                    this.RemoveIDeviceOperateData();
                    // The null-conditional call skips saving when no config manager is set. The
                    // captured key then stays in memory only.
                    _configManager?.UpdateConfig(this.SelGameConfig);

                    //重置数据
                    KeyDetailViewModel.PushKeyStatus = new bool[3, 8];
                }
            }
        }

        /// <summary>
        /// 动态配置的类型
        /// </summary>
        public ObservableCollection<MotionTypeDto> MotionTypeList
        {
            get { return _MotionTypeList; }
            set
            {
                // Equals skips the store and the notification when the same collection is assigned
                // again, so bindings are not refreshed for nothing.
                if (Equals(_MotionTypeList, value)) return;
                _MotionTypeList = value;
                RaisePropertyChanged("MotionTypeList");
            }
        }
        /// <summary>
        /// 左摇杆映射类型
        /// </summary>
        public ObservableCollection<JoystickMapTypeDto> JoystickMapList
        {
            get { return _joystickMapList; }
            set
            {
                if (Equals(_joystickMapList, value)) return;
                _joystickMapList = value;
                RaisePropertyChanged("JoystickMapList");
            }
        }

        /// <summary>
        /// 右摇杆映射类型
        /// </summary>
        public ObservableCollection<JoystickMapTypeDto> RightJoystickMapList
        {
            get { return _rightJoystickMapList; }
            set
            {
                if (Equals(_rightJoystickMapList, value)) return;
                _rightJoystickMapList = value;
                RaisePropertyChanged("RightJoystickMapList");
            }
        }

        /// <summary>
        /// 陀螺仪映射类型
        /// </summary>
        public int SelectedMotionTypeIndex
        {
            get { return _selectedMotionTypeIndex; }
            set
            {
                // Stops repeated selection of the same index from reinitialising the motion UI and
                // saving again.
                if (_selectedMotionTypeIndex == value) return;

                _selectedMotionTypeIndex = value;
                RaisePropertyChanged("SelectedMotionTypeIndex");

                // The selected index is stored directly as MotionMapping.Mode, so list positions
                // and Mode values must stay aligned.
                this.SelGameConfig.Config.MotionMapping.Mode = _selectedMotionTypeIndex;

                //重新初始化UI
                this.InitMotionUIData();

                // Index 0 reads the SelectedMotionMapType selection, and any other index reads the
                // SaicheSelectedMotionMapType selection. If that selection is null, motionId is
                // null.
                var motionId = value == 0 ? _selectedMotionMapType?.Id : _saicheSelectedMotionMapType?.Id;
                // The panel is hidden only for an Id of exactly 0. A null motionId compares
                // unequal to 0, so it shows the panel.
                this.IsShowAllConfigStackPanel = motionId != 0;

                // Saves after Mode and the UI have been updated, so the stored config matches what
                // is displayed.
                _configManager?.UpdateConfig(this.SelGameConfig);
            }
        }

        /// <summary>
        /// 陀螺仪映射类型
        /// </summary>
        public MotionTypeDto SelectedMotionType
        {
            get { return _selectedMotionType; }
            set
            {
                if (Equals(_selectedMotionType, value)) return;
                _selectedMotionType = value;
                OnPropertyChanged(nameof(SelectedMotionType));
                // Unlike the index setter, this one only updates Mode in memory and does not save
                // the config. A null selection changes nothing.
                if (_selectedMotionType != null)
                    this.SelGameConfig.Config.MotionMapping.Mode = this._selectedMotionType.Id;
            }
        }

        /// <summary>
        /// 陀螺仪配置类型
        /// </summary>
        public ObservableCollection<MotionMapTypeDto> MotionMapTypeList
        {
            get { return _MotionMapTypeList; }
            set
            {
                if (Equals(_MotionMapTypeList, value)) return;
                _MotionMapTypeList = value;
                RaisePropertyChanged("MotionMapTypeList");
            }
        }

        /// <summary>
        /// 赛车游戏陀螺仪配置类型
        /// </summary>
        public ObservableCollection<MotionMapTypeDto> SaicheMotionMapTypeList
        {
            get { return _SaicheMotionMapTypeList; }
            set
            {
                if (Equals(_SaicheMotionMapTypeList, value)) return;
                _SaicheMotionMapTypeList = value;
                RaisePropertyChanged("SaicheMotionMapTypeList");
            }
        }

        /// <summary>
        /// 左摇杆映射类型
        /// </summary>
        public JoystickMapTypeDto SelectedLeftJoystickMapType
        {
            get { return _selectedLeftJoystickMapType; }
            set
            {
                if (Equals(_selectedLeftJoystickMapType, value)) return;
                _selectedLeftJoystickMapType = value;
                RaisePropertyChanged("SelectedLeftJoystickMapType");

                // Returns on a null selection or when the Id already matches the stored MapType.
                // Rebinding the current type therefore neither resets the zero value nor saves,
                // although the change notification above has already fired.
                if (_selectedLeftJoystickMapType == null || _selectedLeftJoystickMapType.Id == this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType)
                    return;

                this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType = _selectedLeftJoystickMapType.Id;

                // The button and mouse mapping types are matched by their localized display names,
                // not by Id.
                if (_selectedLeftJoystickMapType.TypeName == StrResources.Joystick_Button || _selectedLeftJoystickMapType.TypeName == StrResources.Joystick_Mouse)
                {
                    // These types get a zero value of 127, which is written raw to Curve.Zero
                    // without gamepad conversion. JoyCenter is left unchanged in this branch.
                    this.ZeroValueL = 127;
                    this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = (int)ZeroValueL;
                }
                else
                {
                    // Other types reset the zero to 0 and also reset JoyCenter. The JoyCenter
                    // setter stores its own converted Zero and recomputes the curve points.
                    this.ZeroValueL = 0;
                    this.JoyCenter = 0;
                    // Written after JoyCenter, so this raw 0 replaces the value that the JoyCenter
                    // setter stored through ShowDataToGamepadData.
                    this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = (int)ZeroValueL;
                }
                // One save covers both the MapType change and the zero reset.
                _configManager?.UpdateConfig(this.SelGameConfig);
            }
        }

        /// <summary>
        /// 右摇杆映射类型
        /// </summary>
        public JoystickMapTypeDto SelectedRightJoystickMapType
        {
            get { return _selectedRightJoystickMapType; }
            set
            {
                if (Equals(_selectedRightJoystickMapType, value)) return;
                _selectedRightJoystickMapType = value;
                RaisePropertyChanged("SelectedRightJoystickMapType");

                // Mirrors the left-stick setter for the RightJoystic config, returning early on
                // null or an unchanged MapType.
                if (_selectedRightJoystickMapType == null || _selectedRightJoystickMapType.Id == this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType)
                    return;

                this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType = _selectedRightJoystickMapType.Id;

                // Button and mouse types get a raw zero of 127. Other types reset ZeroValueR and
                // JoyCenterR to 0.
                if (_selectedRightJoystickMapType.TypeName == StrResources.Joystick_Button || _selectedRightJoystickMapType.TypeName == StrResources.Joystick_Mouse)
                {
                    this.ZeroValueR = 127;
                    this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = (int)ZeroValueR;
                }
                else
                {
                    this.ZeroValueR = 0;
                    this.JoyCenterR = 0;
                    // Written after JoyCenterR, so this raw 0 replaces the converted value that
                    // the JoyCenterR setter stored.
                    this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = (int)ZeroValueR;
                }
                _configManager?.UpdateConfig(this.SelGameConfig);
            }
        }

        /// <summary>
        /// 陀螺仪映射类型
        /// </summary>
        public MotionMapTypeDto SelectedMotionMapType
        {
            get { return _selectedMotionMapType; }
            set
            {
                if (Equals(_selectedMotionMapType, value)) return;
                _selectedMotionMapType = value;
                RaisePropertyChanged("SelectedMotionMapType");
                // A null selection leaves MapType, the content flags and the saved config as they
                // were. The panel flag below is still updated.
                if (_selectedMotionMapType != null)
                {
                    this.SelGameConfig.Config.MotionMapping.MapType = this._selectedMotionMapType.Id;

                    // MapType 3 shows the local content and hides the gamepad content. Every other
                    // value does the reverse, so exactly one of the two is visible.
                    if (this.SelGameConfig.Config.MotionMapping.MapType == 3)
                    {
                        this.IsShowLocalContent = true;
                        this.IsShowGamePadContent = false;
                    }
                    else
                    {
                        this.IsShowLocalContent = false;
                        this.IsShowGamePadContent = true;
                    }
                    _configManager?.UpdateConfig(this.SelGameConfig);
                }
                // Hidden only for an Id of 0. A null selection gives a null Id, which is unequal
                // to 0, so the panel is shown.
                this.IsShowAllConfigStackPanel = _selectedMotionMapType?.Id != 0;
            }
        }

        /// <summary>
        /// 赛车游戏映射类型
        /// </summary>
        public MotionMapTypeDto SaicheSelectedMotionMapType
        {
            get { return _saicheSelectedMotionMapType; }
            set
            {
                if (Equals(_saicheSelectedMotionMapType, value)) return;
                _saicheSelectedMotionMapType = value;
                RaisePropertyChanged("SaicheSelectedMotionMapType");
                // Uses the same MotionMapping.MapType field as SelectedMotionMapType, so whichever
                // of the two setters ran last decides the stored value.
                if (_saicheSelectedMotionMapType != null)
                {
                    this.SelGameConfig.Config.MotionMapping.MapType = this._saicheSelectedMotionMapType.Id;

                    if (this.SelGameConfig.Config.MotionMapping.MapType == 3)
                    {
                        this.IsShowLocalContent = true;
                        this.IsShowGamePadContent = false;
                    }
                    else
                    {
                        this.IsShowLocalContent = false;
                        this.IsShowGamePadContent = true;
                    }
                    _configManager?.UpdateConfig(this.SelGameConfig);
                }
                // Same rule as the other map type: hidden only when the Id is exactly 0.
                this.IsShowAllConfigStackPanel = _saicheSelectedMotionMapType?.Id != 0;
            }
        }

        /// <summary>
        /// 是否支持陀螺仪控制鼠标功能
        /// </summary>
        public bool IsSupportMotionMouseFunc
        {
            get { return isSupportMotionMouseFunc; }
            set
            {
                if (isSupportMotionMouseFunc == value) return;
                isSupportMotionMouseFunc = value;
                RaisePropertyChanged("IsSupportMotionMouseFunc");
            }
        }

        /// <summary>
        /// 陀螺仪配置类型
        /// </summary>
        public bool IsShowAllConfigStackPanel
        {
            get { return isShowAllConfigStackPanel; }
            set
            {
                if (isShowAllConfigStackPanel == value) return;
                isShowAllConfigStackPanel = value;
                RaisePropertyChanged("IsShowAllConfigStackPanel");
            }
        }

        public bool IsShowExtButton
        {
            get { return isShowExtButton; }
            set
            {
                if (isShowExtButton == value) return;
                isShowExtButton = value;
                RaisePropertyChanged("IsShowExtButton");
            }
        }

        /// <summary>
        /// 陀螺仪开启类型
        /// </summary>
        public ObservableCollection<MotionOpenTypeDto> MotionOpenTypeList
        {
            get { return _MotionOpenTypeList; }
            set
            {
                if (Equals(_MotionOpenTypeList, value)) return;
                _MotionOpenTypeList = value;
                RaisePropertyChanged("MotionOpenTypeList");
            }
        }

        /// <summary>
        /// 陀螺仪开启类型
        /// </summary>
        public MotionOpenTypeDto SelectedMotionOpenType
        {
            get { return _selectedMotionOpenType; }
            set
            {
                if (Equals(_selectedMotionOpenType, value)) return;
                _selectedMotionOpenType = value;
                OnPropertyChanged(nameof(SelectedMotionOpenType));
                // A null selection changes nothing in the config and does not save.
                if (_selectedMotionOpenType != null)
                {
                    this.SelGameConfig.Config.MotionMapping.OpenMapMethod = this._selectedMotionOpenType.Id;

                    // OpenMapMethod 0 hides the extra key button and 1 shows it. Any other value
                    // leaves the button as it was but still saves.
                    if (this.SelGameConfig.Config.MotionMapping.OpenMapMethod == 0)
                    {
                        IsShowExtButton = false;
                    }
                    else if (this.SelGameConfig.Config.MotionMapping.OpenMapMethod == 1)
                    {
                        IsShowExtButton = true;
                    }
                    _configManager?.UpdateConfig(this.SelGameConfig);
                }
            }
        }

        /// <summary>
        /// 本地摄像头配置
        /// </summary>
        public bool IsShowLocalContent
        {
            get { return isShowLocalContent; }
            set
            {
                if (isShowLocalContent == value) return;
                isShowLocalContent = value;
                RaisePropertyChanged("IsShowLocalContent");
            }
        }
        /// <summary>
        /// 自定义映射配置
        /// </summary>
        public bool IsShowGamePadContent
        {
            get { return _isShowGamePadContent; }
            set
            {
                if (_isShowGamePadContent == value) return;
                _isShowGamePadContent = value;
                RaisePropertyChanged("IsShowGamePadContent");
            }
        }

        /// <summary>
        /// 鼠标背景
        /// </summary>
        public string MotionBgPic
        {
            get { return motionBgPic; }
            set
            {
                if (string.Equals(motionBgPic, value)) return;
                motionBgPic = value;
                RaisePropertyChanged("MotionBgPic");
            }
        }

        public object CurrentBasicViewModel
        {
            get { return _currentBasicViewModel; }
            set
            {
                if (Equals(_currentBasicViewModel, value)) return;
                _currentBasicViewModel = value;
                RaisePropertyChanged("CurrentBasicViewModel");
            }
        }

        public object CurrentTriggerViewModel
        {
            get { return _currentTriggerViewModel; }
            set
            {
                if (Equals(_currentTriggerViewModel, value)) return;
                _currentTriggerViewModel = value;
                RaisePropertyChanged("CurrentTriggerViewModel");
            }
        }

        public string CurrentMode
        {
            get { return currentMode; }
            set
            {
                if (string.Equals(currentMode, value)) return;
                currentMode = value;
                RaisePropertyChanged("CurrentMode");
            }
        }

        public bool IsShowScreenBox
        {
            get { return _isShowScreenBox; }
            set
            {
                if (_isShowScreenBox == value) return;
                _isShowScreenBox = value;
                RaisePropertyChanged("IsShowScreenBox");
            }
        }

        public bool IsShowFuncBox
        {
            get { return _IsShowFuncBox; }
            set
            {
                if (_IsShowFuncBox == value) return;
                _IsShowFuncBox = value;
                RaisePropertyChanged("IsShowFuncBox");
            }
        }

        public string LeftTriggerMode
        {
            get { return _leftTriggerMode; }
            set
            {
                if (string.Equals(_leftTriggerMode, value)) return;
                _leftTriggerMode = value;
                RaisePropertyChanged("LeftTriggerMode");
            }
        }
        public string RightTriggerMode
        {
            get { return _rightTriggerMode; }
            set
            {
                if (string.Equals(_rightTriggerMode, value)) return;
                _rightTriggerMode = value;
                RaisePropertyChanged("RightTriggerMode");
            }
        }

        public bool IsShowAutoTriggerBox2
        {
            get { return _isShowAutoTriggerBox2; }
            set
            {
                if (_isShowAutoTriggerBox2 == value) return;
                _isShowAutoTriggerBox2 = value;
                RaisePropertyChanged("IsShowAutoTriggerBox2");
            }
        }

        public bool IsShowBasicTriggerBox
        {
            get { return _IsShowBasicTriggerBox; }
            set
            {
                if (_IsShowBasicTriggerBox == value) return;
                _IsShowBasicTriggerBox = value;
                RaisePropertyChanged("IsShowBasicTriggerBox");
            }
        }

        public bool IsShowMotionTabBox
        {
            get { return _IsShowMotionTabBox; }
            set
            {
                if (_IsShowMotionTabBox == value) return;
                _IsShowMotionTabBox = value;
                RaisePropertyChanged("IsShowMotionTabBox");
            }
        }

        public bool IsShowMotionInfoBox
        {
            get { return _IsShowMotionInfoBox; }
            set
            {
                if (_IsShowMotionInfoBox == value) return;
                _IsShowMotionInfoBox = value;
                RaisePropertyChanged("IsShowMotionInfoBox");
            }
        }

        public bool IsShowTriggerTabBox
        {
            get { return _IsShowTriggerTabBox; }
            set
            {
                if (_IsShowTriggerTabBox == value) return;
                _IsShowTriggerTabBox = value;
                RaisePropertyChanged("IsShowTriggerTabBox");
            }
        }

        public bool IsShowLedBox
        {
            get { return _IsShowLedBox; }
            set
            {
                if (_IsShowLedBox == value) return;
                _IsShowLedBox = value;
                RaisePropertyChanged("IsShowLedBox");
            }
        }

        public bool IsShowBrustBox
        {
            get { return _IsShowBrustBox; }
            set
            {
                if (_IsShowBrustBox == value) return;
                _IsShowBrustBox = value;
                OnPropertyChanged(nameof(IsShowBrustBox));

            }
        }

        public bool IsShowSaveButtonBox
        {
            get { return _isShowSaveButtonBox; }
            set
            {
                if (_isShowSaveButtonBox == value) return;
                _isShowSaveButtonBox = value;
                RaisePropertyChanged("IsShowSaveButtonBox");
            }
        }

        public string JoyCurverTip
        {
            get { return joyCurverTip; }
            set
            {
                if (string.Equals(joyCurverTip, value)) return;
                joyCurverTip = value;
                RaisePropertyChanged("JoyCurverTip");
            }
        }


        /// <summary>
        /// The command is created on first access and the same instance is returned after that.
        /// </summary>
        public DelegateCommand<string> JoyZoneEdgeCompletedCmd =>
            _joyZoneEdgeCompletedCmd ?? (_joyZoneEdgeCompletedCmd = new DelegateCommand<string>(ExecuteJoyZoneEdgeCompletedCmd));

        /// <summary>
        /// Commits a finished center or edge edit. The param selects the stick; it then writes Zero
        /// and Edge, recomputes the curve points and copies them into the config before one save.
        /// </summary>
        private void ExecuteJoyZoneEdgeCompletedCmd(string param)
        {
            // Only "centerR" and "edgeR" select the right stick. Any other param, including null,
            // falls through to the left stick.
            if (param == "centerR" || param == "edgeR")
            {
                // Sets the right stick's curve type index to 3 whenever its zero or edge is edited
                // here.
                this.SelectedRightCurveTypeIndex = 3;

                this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(JoyCenterR);
                this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(JoyEdgeR);

                // The points must be recomputed before they are copied below, or the config would
                // receive the curve from before this edit.
                this.UpdatePointByZeroEdge(false, JoyCenterR, JoyEdgeR);

                var curve = this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve;

                // UI point 1 goes to Point0 and point 2 to Point1. The int casts drop any
                // fractional part of the UI coordinates before conversion.
                curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
                curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
                curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
                curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);
            }
            else
            {
                // Same commit for the left stick, using JoyCenter, JoyEdge, Point1 and Point2.
                this.SelectedCurveTypeIndex = 3;

                this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(JoyCenter);
                this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(JoyEdge);
                this.UpdatePointByZeroEdge(true, JoyCenter, JoyEdge);

                var curve = this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve;

                curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)Point1.X);
                curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)Point1.Y);
                curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)Point2.X);
                curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)Point2.Y);
            }

            // A single save at the end covers the curve type, Zero, Edge and both points.
            _configManager?.UpdateConfig(this.SelGameConfig);
        }

        #region CenterAndEdge

        public int JoyCenter
        {
            get => _joyCenter;
            set
            {
                if (_joyCenter == value) return;
                _joyCenter = value;
                // Raises change notifications for the curve and drag command properties as well as
                // JoyCenter, so bindings on those commands read them again.
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyCenter));
                FLog.d("_joyCenter:" + value);

                // Only non-negative centers are copied to ZeroValueL. A negative center keeps the
                // previous zero value.
                if (!(value < 0))
                {
                    ZeroValueL = value;
                }
                // May rewrite _joyCenter directly, which bypasses this setter and raises no
                // JoyCenter notification, and it updates MaxJoyCenter and MaxJoyEdge.
                CheckJoyLimitRule(1);
                // Zero is converted from the value passed in. UpdatePointByZeroEdge then receives
                // the fields as CheckJoyLimitRule left them.
                this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(true, _joyCenter, _joyEdge);
            }
        }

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
                // Type 2 tells CheckJoyLimitRule that the edge changed, so the edge is the value
                // clamped if the limit is exceeded.
                CheckJoyLimitRule(2);
                // Edge is converted from the value passed in, and the point update reads the
                // possibly clamped fields.
                this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(true, _joyCenter, _joyEdge);
            }
        }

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
        /// center和edge规则限制
        /// </summary>
        /// <param name="type"></param>
        private void CheckJoyLimitRule(int type)
        {
            // The limit uses the absolute value of the signed sum. Values of opposite sign, such
            // as 80 and -70, sum to 10 and pass unchanged.
            var sum = Math.Abs(_joyEdge + _joyCenter);
            // Within the limit, both maxima go back to 100. Beyond it, the value just changed is
            // cut down to fit.
            if (sum > 100)
            {
                // Type 1 clamps the center. Any other type clamps the edge.
                if (type == 1)
                {
                    // For example, edge 60 and center 50 give a sum of 110, so the center becomes
                    // 100 - 60 = 40.
                    _joyCenter = 100 - Math.Abs(_joyEdge);
                    // The result is negated unless the edge is positive. With edge 60 the center
                    // stays 40. With edge -60 and center -50, the center becomes -40.
                    _joyCenter *= !(_joyEdge > 0 && _joyCenter >= 0) ? -1 : 1;
                }
                else
                {
                    // For example, center 30 and edge 90 give a sum of 120, so the edge becomes
                    // 100 - 30 = 70.
                    _joyEdge = 100 - Math.Abs(_joyCenter);
                    // Negated unless the center is positive. With center 30 the edge stays 70.
                    // With a center of 0 or less, it becomes -70.
                    _joyEdge *= !(_joyEdge >= 0 && _joyCenter > 0) ? -1 : 1;
                }
                // The maxima are set to the clamped magnitudes. In the first example above,
                // MaxJoyCenter becomes 40 and MaxJoyEdge 60.
                MaxJoyCenter = Math.Abs(_joyCenter);
                MaxJoyEdge = Math.Abs(_joyEdge);
            }
            else
            {
                // Within the limit, both sliders get their full range of 100 again.
                MaxJoyCenter = 100;
                MaxJoyEdge = 100;
            }
        }
        #endregion

        #region CenterAndEdge
        public int JoyCenterR
        {
            get => _joyCenterR;
            set
            {
                if (_joyCenterR == value) return;
                _joyCenterR = value;
                // Mirrors JoyCenter for the right stick, notifying the right-stick drag commands
                // instead of the left ones.
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                OnPropertyChanged(nameof(JoyCenterR));
                // Only non-negative centers are copied to ZeroValueR.
                if (!(value < 0))
                {
                    ZeroValueR = value;
                }
                // May rewrite _joyCenterR without a notification. The converted Zero below still
                // uses the value passed in.
                CheckJoyLimitRuleR(1);
                this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(false, _joyCenterR, _joyEdgeR);
            }
        }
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
                this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Edge = JoystickDataConvert.ShowDataToGamepadData(value);
                UpdatePointByZeroEdge(false, _joyCenterR, _joyEdgeR);
            }
        }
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
        public int MaxJoyEdgeR
        {
            get => _maxJoyEdgeR;
            set
            {
                if (_maxJoyEdgeR == value) return;
                _maxJoyEdgeR = value;
                OnPropertyChanged(nameof(MaxJoyEdgeR));
            }
        }
        /// <summary>
        /// center和edge规则限制
        /// </summary>
        /// <param name="type"></param>
        private void CheckJoyLimitRuleR(int type)
        {
            // Same rule as CheckJoyLimitRule, applied to the right-stick fields and maxima.
            var sum = Math.Abs(_joyEdgeR + _joyCenterR);
            if (sum > 100)
            {
                if (type == 1)
                {
                    // For example, edge -60 and center -50 give a sum of 110, so the center
                    // becomes 40 and is then negated to -40 because the edge is not positive.
                    _joyCenterR = 100 - Math.Abs(_joyEdgeR);
                    _joyCenterR *= !(_joyEdgeR > 0 && _joyCenterR >= 0) ? -1 : 1;
                }
                else
                {
                    _joyEdgeR = 100 - Math.Abs(_joyCenterR);
                    _joyEdgeR *= !(_joyEdgeR >= 0 && _joyCenterR > 0) ? -1 : 1;
                }
                MaxJoyCenterR = Math.Abs(_joyCenterR);
                MaxJoyEdgeR = Math.Abs(_joyEdgeR);
            }
            else
            {
                MaxJoyCenterR = 100;
                MaxJoyEdgeR = 100;
            }
        }
        #endregion

        #region IsOpenTipBox


        /// <summary>
        /// Created on first access. The string parameter is ignored, and each execution toggles
        /// IsOpenTipBox1.
        /// </summary>
        public DelegateCommand<string> ShowPopBox1 =>
            _ShowPopBox1 ?? (_ShowPopBox1 = new DelegateCommand<string>(ExecuteShowPopBox1));

        void ExecuteShowPopBox1(string param)
        {
            // Toggling lets the same command both open and close the tip box.
            this.IsOpenTipBox1 = !this.IsOpenTipBox1;
        }


        public DelegateCommand<string> ShowPopBox2 =>
            _ShowPopBox2 ?? (_ShowPopBox2 = new DelegateCommand<string>(ExecuteShowPopBox2));

        void ExecuteShowPopBox2(string param)
        {
            this.IsOpenTipBox2 = !this.IsOpenTipBox2;
        }

        public bool IsOpenTipBox1
        {
            get { return _IsOpenTipBox1; }
            set
            {
                if (_IsOpenTipBox1 == value) return;
                _IsOpenTipBox1 = value;
                // Notifies bindings of the ShowPopBox1 command property as well as the flag
                // itself.
                OnPropertyChanged(nameof(ShowPopBox1));
                base.RaisePropertyChanged("IsOpenTipBox1");
            }
        }

        public bool IsOpenTipBox2
        {
            get { return _IsOpenTipBox2; }
            set
            {
                if (_IsOpenTipBox2 == value) return;
                _IsOpenTipBox2 = value;
                OnPropertyChanged(nameof(ShowPopBox2));
                base.RaisePropertyChanged("IsOpenTipBox2");
            }
        }

        public DelegateCommand<string> ShowPopBox3 =>
            _ShowPopBox3 ?? (_ShowPopBox3 = new DelegateCommand<string>(ExecuteShowPopBox3));

        void ExecuteShowPopBox3(string param)
        {
            this.IsOpenTipBox3 = !this.IsOpenTipBox3;
        }

        public DelegateCommand<string> ShowPopBox4 =>
            _ShowPopBox4 ?? (_ShowPopBox4 = new DelegateCommand<string>(ExecuteShowPopBox4));

        void ExecuteShowPopBox4(string param)
        {
            this.IsOpenTipBox4 = !this.IsOpenTipBox4;
        }

        public bool IsOpenTipBox3
        {
            get { return _IsOpenTipBox3; }
            set
            {
                if (_IsOpenTipBox3 == value) return;
                _IsOpenTipBox3 = value;
                OnPropertyChanged(nameof(ShowPopBox3));
                base.RaisePropertyChanged("IsOpenTipBox3");
            }
        }

        #endregion
    }
}
