/*
 * Backs the joystick, motion-sensor and vibration-motor settings screen as one part of the partial
 * BaseSwitchModel view model. Bindable properties raise change notifications and copy user edits
 * into the nested Config tree of SelGameConfig; some setters and commands then persist through
 * _configManager.UpdateConfig, while others only change the in-memory config. CheckJoyLimitRule
 * and CheckJoyLimitRuleR keep a stick's edge and center percentages from together exceeding 100
 * and publish the resulting slider maxima. ShowSaveStatus shows a status text and uses a
 * CancellationTokenSource stored in DelayRunTask so that only the newest message's hide timer can
 * clear it. Most setters that write config dereference SelGameConfig directly, so a game config
 * must be selected before the view edits these values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using Prism.Regions;
using Prism.Commands;
using System.Collections.Concurrent;
using LibCommon.Model.GamepadConfigBean;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using LibCommon.Model;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.Database;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Model.IndexModel;
using TorsaRa.Common.Model.Game;
using LibCommon.Utils;
using TorsaRa.Common.Services;

namespace TorsaRa.ViewModels.GamePad
{
    //摇杆摇杆映射、宏配置界面
    public partial class BaseSwitchModel : NavigationViewModel, IDeviceOperateData
    {
        /// <summary>
        /// 最大边缘
        /// </summary>
        public int MaxJoyEdgeR
        {
            // Upper limit for the right stick's edge value; CheckJoyLimitRuleR sets it to 100 when
            // no clamping is needed, or to the absolute clamped edge.
            get => _maxJoyEdgeR;
            set
            {
                if (_maxJoyEdgeR == value) return;
                _maxJoyEdgeR = value;
                OnPropertyChanged(nameof(MaxJoyEdgeR));
            }
        }

        /// <summary>
        /// type = 1: 中轴为主导    type = 2: 边缘为主导
        /// </summary>
        /// <param name="type"></param>
        private void CheckJoyLimitRule(int type)
        {
            // Takes the absolute value of the signed sum, so opposite signs offset each other:
            // edge 70 with center -50 gives 20, no clamping happens, and both maxima are reset to
            // 100.
            int joyTotal = Math.Abs(_joyEdge + _joyCenter);      //相加绝对值超过100
            if (joyTotal > 100)
            {
                if (type == 1)
                {
                    // The center is reduced so that |edge| + |center| = 100, and it takes the
                    // edge's sign. Example: edge 70, center 50 gives a total of 120, so the center
                    // becomes 30. Edge -70, center -50 gives center 100-70 = 30, and the edge is
                    // not positive, so the result is -30. This assigns the field directly, and the
                    // assignment itself raises no notification.
                    _joyCenter = 100 - Math.Abs(_joyEdge);
                    _joyCenter *= !(_joyEdge > 0 && _joyCenter >= 0) ? -1 : 1;
                }
                else
                {
                    // Edge-led case: the edge becomes 100 - |center| and takes the center's sign.
                    // Example: center 60, edge 80 gives edge 40; center -60, edge -80 gives edge
                    // -40.
                    _joyEdge = 100 - Math.Abs(_joyCenter);
                    _joyEdge *= !(_joyEdge >= 0 && _joyCenter > 0) ? -1 : 1;
                }
                // After clamping, each slider's maximum becomes the absolute value of its clamped
                // partner pair, which keeps further drags inside the 100 total.
                MaxJoyCenter = Math.Abs(_joyCenter);
                MaxJoyEdge = Math.Abs(_joyEdge);
            }
            else
            {
                MaxJoyCenter = 100;
                MaxJoyEdge = 100;
            }
        }

        /// <summary>
        /// type = 1: 中轴为主导    type = 2: 边缘为主导
        /// </summary>
        /// <param name="type"></param>
        private void CheckJoyLimitRuleR(int type)
        {
            // Right-stick version of CheckJoyLimitRule with the same arithmetic on the R fields.
            // Type 1 keeps the edge and reduces the center; any other type keeps the center and
            // reduces the edge.
            int joyTotal = Math.Abs(_joyEdgeR + _joyCenterR);      //相加绝对值超过100
            if (joyTotal > 100)
            {
                if (type == 1)
                {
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

        /// <summary>
        /// The command is created on first read and then cached. Its string parameter is ignored,
        /// and each execution flips IsOpenTipBox1.
        /// </summary>
        public DelegateCommand<string> ShowPopBox1
        {
            get => _ShowPopBox1 ?? (_ShowPopBox1 = new DelegateCommand<string>(ExecuteShowPopBox1));
        }
        void ExecuteShowPopBox1(string param)
        {
            IsOpenTipBox1 = !IsOpenTipBox1;
        }

        public DelegateCommand<string> ShowPopBox2
        {
            get => _ShowPopBox2 ?? (_ShowPopBox2 = new DelegateCommand<string>(ExecuteShowPopBox2));
        }
        void ExecuteShowPopBox2(string param)
        {
            IsOpenTipBox2 = !IsOpenTipBox2;
        }
        public bool IsOpenTipBox1
        {
            get
            {
                return _IsOpenTipBox1;
            }
            set
            {
                if (_IsOpenTipBox1 == value) return;
                _IsOpenTipBox1 = value;
                // Raises a notification for the command property as well as for the flag itself,
                // so bindings on either name refresh when the popup opens or closes.
                OnPropertyChanged(nameof(ShowPopBox1));
                RaisePropertyChanged("IsOpenTipBox1");
            }
        }
        public bool IsOpenTipBox2
        {
            get
            {
                return _IsOpenTipBox2;
            }
            set
            {
                if (_IsOpenTipBox2 == value) return;
                _IsOpenTipBox2 = value;
                OnPropertyChanged(nameof(ShowPopBox2));
                RaisePropertyChanged("IsOpenTipBox2");
            }
        }
        /// <summary>
        /// Works like ShowPopBox1 and ShowPopBox2. Each of the four tip-box commands toggles only
        /// its own IsOpenTipBox flag.
        /// </summary>
        public DelegateCommand<string> ShowPopBox3
        {
            get => _ShowPopBox3 ?? (_ShowPopBox3 = new DelegateCommand<string>(ExecuteShowPopBox3));
        }
        void ExecuteShowPopBox3(string param)
        {
            IsOpenTipBox3 = !IsOpenTipBox3;
        }

        public DelegateCommand<string> ShowPopBox4
        {
            get => _ShowPopBox4 ?? (_ShowPopBox4 = new DelegateCommand<string>(ExecuteShowPopBox4));
        }
        void ExecuteShowPopBox4(string param)
        {
            IsOpenTipBox4 = !IsOpenTipBox4;
        }
        public bool IsOpenTipBox3
        {
            get
            {
                return _IsOpenTipBox3;
            }
            set
            {
                if (_IsOpenTipBox3 == value) return;
                _IsOpenTipBox3 = value;
                OnPropertyChanged(nameof(ShowPopBox3));
                RaisePropertyChanged("IsOpenTipBox3");
            }
        }
        public bool IsOpenTipBox4
        {
            get
            {
                return _IsOpenTipBox4;
            }
            set
            {
                if (_IsOpenTipBox4 == value) return;
                _IsOpenTipBox4 = value;
                OnPropertyChanged(nameof(ShowPopBox4));
                RaisePropertyChanged("IsOpenTipBox4");
            }
        }


        /// <summary>
        /// Toggles the auto-trigger popup. The parameter is ignored, and the flag's setter also
        /// notifies this command's name.
        /// </summary>
        public DelegateCommand<string> ShowAutoTriggerPopBox
        {
            get => _ShowAutoTriggerPopBox ?? (_ShowAutoTriggerPopBox = new DelegateCommand<string>(ExecuteShowAutoTriggerPopBox));
        }
        void ExecuteShowAutoTriggerPopBox(string param)
        {
            IsOpenAutoTriggerPopBox = !IsOpenAutoTriggerPopBox;
        }
        public bool IsOpenAutoTriggerPopBox
        {
            get
            {
                return _IsOpenAutoTriggerPopBox;
            }
            set
            {
                if (_IsOpenAutoTriggerPopBox == value) return;
                _IsOpenAutoTriggerPopBox = value;
                OnPropertyChanged(nameof(ShowAutoTriggerPopBox));
                RaisePropertyChanged("IsOpenAutoTriggerPopBox");
            }
        }

        public bool IsShowExtMotionMapTypeList
        {
            get
            {
                return _IsShowExtMotionMapTypeList;
            }
            set
            {
                if (_IsShowExtMotionMapTypeList == value) return;
                _IsShowExtMotionMapTypeList = value;
                // Keeps IsShowExtMotionMapTypeList2 as the negation of this flag. Setting the
                // second property directly does not update this one, so the pair stays in sync
                // only when changes come through here.
                IsShowExtMotionMapTypeList2 = !_IsShowExtMotionMapTypeList;
                RaisePropertyChanged("IsShowExtMotionMapTypeList");
            }
        }

        public bool IsShowExtMotionMapTypeList2
        {
            get
            {
                return _IsShowExtMotionMapTypeList2;
            }
            set
            {
                if (_IsShowExtMotionMapTypeList2 == value) return;
                _IsShowExtMotionMapTypeList2 = value;
                RaisePropertyChanged("IsShowExtMotionMapTypeList2");
            }
        }

        public List<BasicMotorDto> BasicMotorList
        {
            get => _basicMotorList;
            set
            {
                if (Equals(_basicMotorList, value)) return;
                _basicMotorList = value;
                OnPropertyChanged(nameof(BasicMotorList));
            }
        }

        /// <summary>
        /// A non-null selection with a loaded config writes the motor's Id into both the left and
        /// right motor Scale and saves right away. A null selection, or a missing SelGameConfig,
        /// only raises the notification.
        /// </summary>
        public BasicMotorDto SelMotor
        {
            get => _selMotor;
            set
            {
                if (Equals(_selMotor, value)) return;
                _selMotor = value;
                RaisePropertyChanged(nameof(SelMotor));

                if (SelMotor != null)
                {
                    if (SelGameConfig != null)
                    {
                        // Both motors always receive the same Id; this screen never sets them
                        // separately.
                        SelGameConfig.Config.Basic.Motor.RightMotor.Scale = SelMotor.Id;
                        SelGameConfig.Config.Basic.Motor.LeftMotor.Scale = SelMotor.Id;
                        _configManager?.UpdateConfig(SelGameConfig);
                    }
                }
            }
        }

        public bool IsShowMotorInfoBox
        {
            get
            {
                return _IsShowMotorInfoBox;
            }
            set
            {
                if (_IsShowMotorInfoBox == value) return;
                _IsShowMotorInfoBox = value;
                RaisePropertyChanged("IsShowMotorInfoBox");
            }
        }

        public bool IsShowGuide
        {
            get => _isShowGuide;
            set
            {
                if (_isShowGuide == value) return;
                _isShowGuide = value;
                RaisePropertyChanged(nameof(IsShowGuide));
            }
        }

        /// <summary>
        /// 保存状态提示
        /// </summary>
        public string SaveStatus
        {
            // Ordinal comparison, so null and "" count as different values, and changing from one
            // to the other still raises a notification.
            get => _SaveStatus;
            set
            {
                if (string.Equals(_SaveStatus, value, StringComparison.Ordinal)) return;
                _SaveStatus = value;
                RaisePropertyChanged(nameof(SaveStatus));
            }
        }

        /// <summary>
        /// Shows str and logs it. After showTime milliseconds (6000 by default), a success message
        /// is cleared, while a failure message stays and the save button box is shown.
        /// </summary>
        public void ShowSaveStatus(string str, int showTime = 6000, bool isSuccess = true)
        {
            SaveStatus = str;
            FLog.d("SaveStatu:" + SaveStatus);

            // Cancels the previous hide timer before starting a new one, so an older, shorter
            // delay cannot blank a newer message.
            DelayRunTask.DelayHideTipTaskCTS?.Cancel();
            DelayRunTask.DelayHideTipTaskCTS = new CancellationTokenSource();
            Task.Delay(showTime, DelayRunTask.DelayHideTipTaskCTS.Token).ContinueWith(t =>
            {
                // ContinueWith without options also runs when the delay is cancelled, so this
                // check stops a superseded timer from clearing the text.
                if (!t.IsCanceled)  //成功则提示消失
                {
                    if (isSuccess)
                        SaveStatus = "";
                }
            });

            // The save button box is shown only for failures, so the user can retry saving.
            IsShowSaveButtonBox = !isSuccess;
        }

        public bool IsShowJoystickClassicType
        {
            get => _isShowJoystickClassicType;
            set
            {
                if (_isShowJoystickClassicType == value) return;
                _isShowJoystickClassicType = value;
                RaisePropertyChanged(nameof(IsShowJoystickClassicType));
            }
        }

        public int JoystickTypeNum
        {
            get => _joystickTypeNum;
            set
            {
                if (_joystickTypeNum == value) return;
                _joystickTypeNum = value;
                RaisePropertyChanged(nameof(JoystickTypeNum));
            }
        }

        public string JoystickTypeDefaultTip
        {
            get => _JoystickTypeDefaultTip;
            set
            {
                // Ordinal comparison: a change in letter case alone counts as a new value and is
                // notified.
                if (string.Equals(_JoystickTypeDefaultTip, value, StringComparison.Ordinal)) return;
                _JoystickTypeDefaultTip = value;
                RaisePropertyChanged(nameof(JoystickTypeDefaultTip));
            }
        }

        /// <summary>
        /// Replacing the collection also notifies JoyKeySettingCommand, so controls bound to that
        /// command re-read it. The equality check on the collection instance skips notification
        /// when the same instance is assigned again.
        /// </summary>
        public ObservableCollection<JoyMapKeyboardUIData> LeftJoyKeys
        {
            get { return leftJoyKeys; }
            set
            {
                if (Equals(leftJoyKeys, value))
                    return;

                leftJoyKeys = value;
                OnPropertyChanged(nameof(JoyKeySettingCommand));
                RaisePropertyChanged(nameof(LeftJoyKeys));
            }
        }

        public ObservableCollection<JoyMapKeyboardUIData> RightJoyKeys
        {
            get { return rightJoyKeys; }
            set
            {
                if (Equals(rightJoyKeys, value))
                    return;

                rightJoyKeys = value;
                OnPropertyChanged(nameof(JoyKeySettingCommand));
                RaisePropertyChanged(nameof(RightJoyKeys));
            }
        }

        /// <summary>
        /// The left stick's direction count. Changing it also notifies JoyDirectLeftCmd; the value
        /// is normally set through that command.
        /// </summary>
        public int DirectNumL
        {
            get
            {
                return _DirectNumL;
            }
            set
            {
                if (_DirectNumL == value) return;
                _DirectNumL = value;
                OnPropertyChanged(nameof(JoyDirectLeftCmd));
                RaisePropertyChanged(nameof(DirectNumL));
            }
        }

        public int DirectNumR
        {
            get
            {
                return _DirectNumR;
            }
            set
            {
                if (_DirectNumR == value) return;
                _DirectNumR = value;
                OnPropertyChanged(nameof(JoyDirectRightCmd));
                RaisePropertyChanged(nameof(DirectNumR));
            }
        }

        public DelegateCommand<string> JoyDirectLeftCmd
        {
            get => _joyDirectLeftCmd ?? (_joyDirectLeftCmd = new DelegateCommand<string>(ExecuteJoyDirectLeftCmd));
        }
        /// <summary>
        /// The command parameter must be an integer string, because int.Parse throws on null or
        /// non-numeric text. The value goes to the left stick's DirectNum and is saved at once;
        /// SelGameConfig and _configManager must both be set.
        /// </summary>
        void ExecuteJoyDirectLeftCmd(string value)
        {
            DirectNumL = int.Parse(value);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DirectNum = DirectNumL;
            _configManager.UpdateConfig(SelGameConfig);
        }

        public DelegateCommand<string> JoyDirectRightCmd
        {
            get => _joyDirectRightCmd ?? (_joyDirectRightCmd = new DelegateCommand<string>(ExecuteJoyDirectRightCmd));
        }
        /// <summary>
        /// Right-stick counterpart: parses the parameter, stores it as the right stick's DirectNum,
        /// and saves immediately with the same preconditions.
        /// </summary>
        void ExecuteJoyDirectRightCmd(string value)
        {
            DirectNumR = int.Parse(value);
            SelGameConfig.Config.JoyMapping.RightJoystic.Config.DirectNum = DirectNumR;
            _configManager.UpdateConfig(SelGameConfig);
        }

        /// <summary>
        /// 左侧摇杆死区
        /// </summary>
        public int JoyDeadZoneL
        {
            // Notifies SubCommand and AddCommand along with the value. The dead zone is copied
            // into the left stick config only when a config is loaded, and this setter does not
            // call UpdateConfig, so the change stays in memory.
            get => _joyDeadZoneL;
            set
            {
                if (_joyDeadZoneL == value) return;
                _joyDeadZoneL = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(JoyDeadZoneL));
                if (SelGameConfig != null)
                {
                    SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone = _joyDeadZoneL;
                }
            }
        }

        /// <summary>
        /// 右侧摇杆死区
        /// </summary>
        public int JoyDeadZoneR
        {
            // Right-stick dead zone. It follows the same rules as JoyDeadZoneL: a guarded copy
            // into config, and no save from here.
            get => _joyDeadZoneR;
            set
            {
                if (_joyDeadZoneR == value) return;
                _joyDeadZoneR = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(JoyDeadZoneR));
                if (SelGameConfig != null)
                {
                    SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone = _joyDeadZoneR;
                }
            }
        }

        /// <summary>
        /// Stored into the config as a byte RoundType, with no null check on SelGameConfig. The
        /// change is saved only when JoystickRoundTypeCmd runs.
        /// </summary>
        public int JoyLeftIsRound
        {
            get => _joyLeftIsRound;
            set
            {
                if (_joyLeftIsRound == value)
                    return;

                _joyLeftIsRound = value;
                RaisePropertyChanged(nameof(JoyLeftIsRound));
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.RoundType = (byte)_joyLeftIsRound;
            }
        }

        public int JoyRightIsRound
        {
            get => _joyRightIsRound;
            set
            {
                if (_joyRightIsRound == value)
                    return;

                _joyRightIsRound = value;
                RaisePropertyChanged(nameof(JoyRightIsRound));
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.RoundType = (byte)_joyRightIsRound;
            }
        }

        public DelegateCommand JoystickRoundTypeCmd
        {
            get => _joystickRoundTypeCmd ?? (_joystickRoundTypeCmd = new DelegateCommand(ExecuteJoystickRoundTypeCmd));
        }

        /// <summary>
        /// Saves the whole selected config, which is how pending round-type edits made through
        /// JoyLeftIsRound and JoyRightIsRound reach storage.
        /// </summary>
        private void ExecuteJoystickRoundTypeCmd()
        {
            _configManager.UpdateConfig(SelGameConfig);
        }

        /// <summary>
        /// Like the other sensitivity setters, it notifies the add and subtract commands, writes
        /// the value into the stick config without saving, and requires SelGameConfig to be
        /// non-null. This one writes the config before its own notification, while the others write
        /// after.
        /// </summary>
        public int JoySensXL
        {
            get => _joySensXL;
            set
            {
                if (_joySensXL == value) return;
                _joySensXL = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX = _joySensXL;
                RaisePropertyChanged(nameof(JoySensXL));
            }
        }

        public int JoySensYL
        {
            get => _joySensYL;
            set
            {
                if (_joySensYL == value) return;
                _joySensYL = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(JoySensYL));
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY = _joySensYL;
            }
        }

        public int JoySensXR
        {
            get => _joySensXR;
            set
            {
                if (_joySensXR == value) return;
                _joySensXR = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(JoySensXR));
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX = _joySensXR;
            }
        }

        public int JoySensYR
        {
            get => _joySensYR;
            set
            {
                if (_joySensYR == value) return;
                _joySensYR = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(JoySensYR));
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY = _joySensYR;
            }
        }

        public bool IsShowV30VersionJoystickConfig
        {
            get => _isShowV30VersionJoystickConfig;
            set
            {
                if (_isShowV30VersionJoystickConfig == value)
                    return;

                _isShowV30VersionJoystickConfig = value;
                RaisePropertyChanged(nameof(IsShowV30VersionJoystickConfig));
            }
        }

        /// <summary>
        /// When this flag changes, bindings to the seven curve-drag and edge-completion commands
        /// are told to re-read those commands, then the flag itself is notified.
        /// </summary>
        public bool IsShowV31VersionJoystickConfig
        {
            get => _isShowV31VersionJoystickConfig;
            set
            {
                if (_isShowV31VersionJoystickConfig == value)
                    return;

                _isShowV31VersionJoystickConfig = value;
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                RaisePropertyChanged(nameof(IsShowV31VersionJoystickConfig));
            }
        }

        /// <summary>
        /// The motion-mapping setters copy value into SelGameConfig.Config.MotionMapping without a
        /// null check and without saving. Each one also notifies SubCommand and AddCommand.
        /// </summary>
        public int MotionSensity
        {
            get => _motionSensity;
            set
            {
                if (_motionSensity == value) return;
                _motionSensity = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(MotionSensity));
                SelGameConfig.Config.MotionMapping.Sensity = value;
            }
        }

        public int MotionSensityX
        {
            get => _motionSensityX;
            set
            {
                if (_motionSensityX == value) return;
                _motionSensityX = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(MotionSensityX));
                SelGameConfig.Config.MotionMapping.SensX = value;
            }
        }

        public int MotionSensityY
        {
            get => _motionSensityY;
            set
            {
                if (_motionSensityY == value) return;
                _motionSensityY = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(MotionSensityY));
                SelGameConfig.Config.MotionMapping.SensY = value;
            }
        }

        /// <summary>
        /// Zero value for motion mapping, written to MotionMapping.Zero under the same rules as the
        /// motion sensitivity setters.
        /// </summary>
        public int MotionZeroValue
        {
            get => _motionZeroValue;
            set
            {
                if (_motionZeroValue == value) return;
                _motionZeroValue = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(MotionZeroValue));
                SelGameConfig.Config.MotionMapping.Zero = value;
            }
        }

        /// <summary>
        /// Replaces both extension-key lists with new empty collections, dropping any items the
        /// earlier instances held.
        /// </summary>
        private void InitExtKeyLists()
        {
            MsExtKeyList = new ObservableCollection<KeyMappingBean>();
            CZExtKeyList = new ObservableCollection<KeyMappingBean>();
            MsExtKeyList.Clear();
            CZExtKeyList.Clear();
        }
    }
}
