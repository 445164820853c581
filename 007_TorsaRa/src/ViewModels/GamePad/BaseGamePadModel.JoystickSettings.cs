// ReSharper disable once CheckNamespace
using TorsaRa.Common.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using TorsaRa.Common;
using TorsaRa.Common.Model;
using LibCommon.Model.GamepadConfigBean;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.IndexModel;
using TorsaRa.Common.Model.UI;
using TorsaRa.ViewModels.GamePad.Config;
using TorsaRa.Common.Database;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Prism.Commands;

namespace TorsaRa.ViewModels.GamePad;

public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
{
    #region 圈圈型

    /// <summary>
    /// Holds the bindable state of a gamepad settings page: popup toggles, vibration choice,
    /// joystick direction, dead zone, round type, stick sensitivity and motion values. Most setters
    /// return early when the value is unchanged. They then raise a keyed OnPropertyChanged
    /// notification, a name-based RaisePropertyChanged, or both, and many also copy the value into
    /// SelGameConfig.Config. Only the vibration selection and the direction and round-type commands
    /// pass the config to _configManager.UpdateConfig. The dead zone, sensitivity, round and motion
    /// setters change only the in-memory config until one of those calls runs. ShowSaveStatus shows
    /// a message that clears itself after a delay, and a newer message cancels the older timer
    /// through a shared cancellation source.
    /// </summary>
    public bool IsOpenTipBox4
    {
        get => _IsOpenTipBox4;
        set
        {
            if (_IsOpenTipBox4 == value) return;
            _IsOpenTipBox4 = value;
            OnPropertyChanged(PropertyChangedArgs.ShowPopBox4);
            RaisePropertyChanged(nameof(IsOpenTipBox4));
        }
    }

    public DelegateCommand<string> ShowAutoTriggerPopBox
    {
        // The command is built on first read and cached in the backing field, so every binding
        // gets the same instance.
        get => _ShowAutoTriggerPopBox ?? (_ShowAutoTriggerPopBox = new DelegateCommand<string>(ExecuteShowAutoTriggerPopBox));
    }

    void ExecuteShowAutoTriggerPopBox(string param)
    {
        // The string parameter is ignored. Each run flips the popup flag, so a second click closes
        // what the first one opened.
        IsOpenAutoTriggerPopBox = !IsOpenAutoTriggerPopBox;
    }

    public bool IsOpenAutoTriggerPopBox
    {
        get => _IsOpenAutoTriggerPopBox;
        set
        {
            if (_IsOpenAutoTriggerPopBox == value) return;
            _IsOpenAutoTriggerPopBox = value;
            // Both notification paths fire: the keyed PropertyChangedArgs entry and the plain
            // property name.
            OnPropertyChanged(PropertyChangedArgs.ShowAutoTriggerPopBox);
            RaisePropertyChanged(nameof(IsOpenAutoTriggerPopBox));
        }
    }

    /// <summary>
    /// 是否展示母鸡与子鸡中的的 母鸡列表
    /// </summary>
    public bool IsShowExtMotionMapTypeList
    {
        get => _IsShowExtMotionMapTypeList;
        set
        {
            if (_IsShowExtMotionMapTypeList == value) return;
            _IsShowExtMotionMapTypeList = value;
            // The second list flag is kept as the opposite of this one, so showing this list hides
            // the other. Setting IsShowExtMotionMapTypeList2 directly does not update this flag in
            // return.
            IsShowExtMotionMapTypeList2 = !_IsShowExtMotionMapTypeList;
            RaisePropertyChanged(nameof(IsShowExtMotionMapTypeList));
        }
    }

    /// <summary>
    /// 是否展示母鸡与子鸡中的 子鸡列表
    /// </summary>
    public bool IsShowExtMotionMapTypeList2
    {
        get => _IsShowExtMotionMapTypeList2;
        set
        {
            if (_IsShowExtMotionMapTypeList2 == value) return;
            _IsShowExtMotionMapTypeList2 = value;
            RaisePropertyChanged(nameof(IsShowExtMotionMapTypeList2));
        }
    }

    public List<BasicMotorDto> BasicMotorList
    {
        get => _basicMotorList;
        set
        {
            // List<T> does not override Equals, so this is a reference check. Assigning a new list
            // with the same items still notifies. Adding to or removing from the current list
            // raises nothing here. Only the keyed notification is raised, not a name-based one.
            if (Equals(_basicMotorList, value)) return;
            _basicMotorList = value;
            OnPropertyChanged(PropertyChangedArgs.BasicMotorList);
        }
    }

    /// <summary>
    /// 选择震动类型
    /// </summary>
    public BasicMotorDto SelMotor
    {
        get => _selMotor;
        set
        {
            if (Equals(_selMotor, value)) return;
            _selMotor = value;
            // The change is announced before the config is touched. A null selection updates only
            // the property and leaves the config as it was.
            RaisePropertyChanged(nameof(SelMotor));
            if (SelMotor != null)
            {
                if (SelGameConfig != null)
                {
                    // Both motors get the same Scale, the selected Id. For example, selecting an
                    // item with Id 2 sets the left and right Scale to 2 and then saves through
                    // _configManager, if it is set. Nothing is saved when SelGameConfig is null.
                    SelGameConfig.Config.Basic.Motor.RightMotor.Scale = SelMotor.Id;
                    SelGameConfig.Config.Basic.Motor.LeftMotor.Scale = SelMotor.Id;
                    _configManager?.UpdateConfig(SelGameConfig);
                }
            }
        }
    }

    public bool IsShowMotorInfoBox
    {
        get => _IsShowMotorInfoBox;
        set
        {
            if (_IsShowMotorInfoBox == value) return;
            _IsShowMotorInfoBox = value;
            RaisePropertyChanged(nameof(IsShowMotorInfoBox));
        }
    }

    #endregion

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

    public string SaveStatus
    {
        get => _SaveStatus;
        set
        {
            // The comparison is ordinal, so a change in letter case counts as a new value and
            // raises a notification.
            if (string.Equals(_SaveStatus, value, StringComparison.Ordinal)) return;
            _SaveStatus = value;
            RaisePropertyChanged(nameof(SaveStatus));
        }
    }

    public void ShowSaveStatus(string str, int showTime = 2000, bool isSuccess = true)
    {
        SaveStatus = str;
        FLog.d("SaveStatu:" + SaveStatus + " isSuccess:" + isSuccess);
        // The save button box is shown only for a failed save (isSuccess false) and hidden for a
        // successful one.
        IsShowSaveButtonBox = !isSuccess;
        FLog.d("IsShowSaveButtonBox:" + IsShowSaveButtonBox);
        // The previous timer is cancelled before its source is replaced, so an older message
        // cannot clear a newer one. Example: message A is shown at 0 ms with 2000 ms and message B
        // at 1000 ms. A's continuation sees the cancelled delay and returns, and B is cleared at
        // 3000 ms.
        DelayRunTask.DelayHideTipTaskCTS?.Cancel();
        DelayRunTask.DelayHideTipTaskCTS = new CancellationTokenSource();
        Task.Delay(showTime, DelayRunTask.DelayHideTipTaskCTS.Token).ContinueWith(t =>
        {
            // ContinueWith without options runs for cancelled delays too, so this check is what
            // stops a superseded timer from clearing the text.
            if (t.IsCanceled)
            {
                return;
            }

            // Only the text is cleared. IsShowSaveButtonBox keeps the value set when the message
            // was shown.
            SaveStatus = "";
        });
    }

    /// <summary>
    /// 是否显示 摇杆经典模式
    /// </summary>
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

    /// <summary>
    /// 记录当前选中为航连或者遥感类型
    /// </summary>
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
            if (string.Equals(_JoystickTypeDefaultTip, value, StringComparison.Ordinal)) return;
            _JoystickTypeDefaultTip = value;
            RaisePropertyChanged(nameof(JoystickTypeDefaultTip));
        }
    }

    /// <summary>
    /// 生成左摇杆视觉按键
    /// </summary>
    public ObservableCollection<JoyMapKeyboardUIData> LeftJoyKeys
    {
        get => leftJoyKeys;
        set
        {
            if (Equals(leftJoyKeys, value)) return;
            leftJoyKeys = value;
            // Only replacing the whole collection notifies here. Items added to the same
            // collection are reported by ObservableCollection itself.
            OnPropertyChanged(PropertyChangedArgs.JoyKeySettingCommand);
            RaisePropertyChanged(nameof(LeftJoyKeys));
        }
    }

    /// <summary>
    /// 生成右摇杆视觉按键
    /// </summary>
    public ObservableCollection<JoyMapKeyboardUIData> RightJoyKeys
    {
        get => rightJoyKeys;
        set
        {
            if (Equals(rightJoyKeys, value)) return;
            rightJoyKeys = value;
            OnPropertyChanged(PropertyChangedArgs.JoyKeySettingCommand);
            RaisePropertyChanged(nameof(RightJoyKeys));
        }
    }

    public int DirectNumL
    {
        get => _DirectNumL;
        set
        {
            if (_DirectNumL == value) return;
            _DirectNumL = value;
            OnPropertyChanged(PropertyChangedArgs.JoyDirectLeftCmd);
            RaisePropertyChanged(nameof(DirectNumL));
        }
    }

    public int DirectNumR
    {
        get => _DirectNumR;
        set
        {
            if (_DirectNumR == value) return;
            _DirectNumR = value;
            OnPropertyChanged(PropertyChangedArgs.JoyDirectRightCmd);
            RaisePropertyChanged(nameof(DirectNumR));
        }
    }

    public DelegateCommand<String> JoyDirectLeftCmd
    {
        get => _joyDirectLeftCmd ?? (_joyDirectLeftCmd = new DelegateCommand<String>(ExecuteJoyDirectLeftCmd));
    }

    void ExecuteJoyDirectLeftCmd(String value)
    {
        // int.Parse requires the command parameter to be an integer string. A null or non-numeric
        // parameter throws before the config is changed.
        DirectNumL = int.Parse(value);
        // SelGameConfig and _configManager are used here without null checks, unlike in SelMotor,
        // so both must be set before this command runs.
        SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DirectNum = DirectNumL;
        _configManager.UpdateConfig(SelGameConfig);
    }

    public DelegateCommand<String> JoyDirectRightCmd
    {
        get => _joyDirectRightCmd ?? (_joyDirectRightCmd = new DelegateCommand<String>(ExecuteJoyDirectRightCmd));
    }

    void ExecuteJoyDirectRightCmd(String value)
    {
        DirectNumR = int.Parse(value);
        // This mirrors the left command for the right stick: parse, store, write DirectNum, then
        // save. The same parameter and null preconditions apply.
        SelGameConfig.Config.JoyMapping.RightJoystic.Config.DirectNum = DirectNumR;
        _configManager.UpdateConfig(SelGameConfig);
    }

    public int JoyDeadZoneL
    {
        get => _joyDeadZoneL;
        set
        {
            if (_joyDeadZoneL == value) return;
            _joyDeadZoneL = value;
            // The keyed Sub and Add notifications go out with every dead zone change.
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(JoyDeadZoneL));
            if (SelGameConfig != null)
            {
                // The value reaches the config only when one is selected, and it is not saved
                // here. It is persisted by a later UpdateConfig call, for example through
                // JoystickRoundTypeCmd.
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone = _joyDeadZoneL;
            }
        }
    }

    public int JoyDeadZoneR
    {
        get => _joyDeadZoneR;
        set
        {
            if (_joyDeadZoneR == value) return;
            _joyDeadZoneR = value;
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(JoyDeadZoneR));
            if (SelGameConfig != null)
            {
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone = _joyDeadZoneR;
            }
        }
    }

    public int JoyLeftIsRound
    {
        get => _joyLeftIsRound;
        set
        {
            if (_joyLeftIsRound == value) return;
            _joyLeftIsRound = value;
            RaisePropertyChanged(nameof(JoyLeftIsRound));
            // SelGameConfig must be non-null, since it is dereferenced without a check. The cast
            // keeps only the low 8 bits: 1 stays 1, while 256 would become 0. The value is not
            // saved here.
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.RoundType = (byte)_joyLeftIsRound;
        }
    }

    public int JoyRightIsRound
    {
        get => _joyRightIsRound;
        set
        {
            if (_joyRightIsRound == value) return;
            _joyRightIsRound = value;
            RaisePropertyChanged(nameof(JoyRightIsRound));
            // This mirrors the left stick: a byte cast, no null check, and no save until
            // JoystickRoundTypeCmd or another UpdateConfig call runs.
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.RoundType = (byte)_joyRightIsRound;
        }
    }

    public DelegateCommand JoystickRoundTypeCmd
    {
        get => _joystickRoundTypeCmd ?? (_joystickRoundTypeCmd = new DelegateCommand(ExecuteJoystickRoundTypeCmd));
    }

    void ExecuteJoystickRoundTypeCmd()
    {
        // The whole SelGameConfig is saved, including round types, dead zones and sensitivities
        // that earlier setters wrote but never persisted.
        _configManager.UpdateConfig(SelGameConfig);
    }

    public int JoySensXL
    {
        get => _joySensXL;
        set
        {
            if (_joySensXL == value) return;
            _joySensXL = value;
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            // This setter writes SensX before the name notification, while the other three
            // sensitivity setters notify first. None of them checks SelGameConfig for null or
            // saves it.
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
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(JoySensYL));
            // The Y value goes to the left stick's SensY. Its right-stick counterparts follow
            // below in the same shape.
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
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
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
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(JoySensYR));
            SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY = _joySensYR;
        }
    }

    /// <summary>
    /// 是否显示V30版本的摇杆
    /// </summary>
    public bool IsShowV30VersionJoystickConfig
    {
        get => _isShowV30VersionJoystickConfig;
        set
        {
            if (_isShowV30VersionJoystickConfig == value) return;
            _isShowV30VersionJoystickConfig = value;
            RaisePropertyChanged(nameof(IsShowV30VersionJoystickConfig));
        }
    }

    /// <summary>
    /// 是否显示V31版本的摇杆
    /// </summary>
    public bool IsShowV31VersionJoystickConfig
    {
        get => _isShowV31VersionJoystickConfig;
        set
        {
            if (_isShowV31VersionJoystickConfig == value) return;
            _isShowV31VersionJoystickConfig = value;
            // Changing which version panel is shown also notifies the drag, curve and zone-edge
            // keys, so their bindings re-evaluate along with the panel.
            OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
            OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
            OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
            OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
            OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
            OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
            OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
            RaisePropertyChanged(nameof(IsShowV31VersionJoystickConfig));
        }
    }

    public int MotionSensity
    {
        get => _motionSensity;
        set
        {
            if (_motionSensity == value) return;
            _motionSensity = value;
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(MotionSensity));
            // Motion values go straight into MotionMapping without a null check or a save. The
            // same holds for SensX, SensY and Zero below.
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
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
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
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(MotionSensityY));
            SelGameConfig.Config.MotionMapping.SensY = value;
        }
    }

    public int MotionZeroValue
    {
        get => _motionZeroValue;
        set
        {
            if (_motionZeroValue == value) return;
            _motionZeroValue = value;
            OnPropertyChanged(PropertyChangedArgs.SubCommand);
            OnPropertyChanged(PropertyChangedArgs.AddCommand);
            RaisePropertyChanged(nameof(MotionZeroValue));
            // The zero value follows the same rule as the motion sensitivities: it stays in memory
            // until UpdateConfig is called elsewhere.
            SelGameConfig.Config.MotionMapping.Zero = value;
        }
    }

    private void InitExtKeyLists()
    {
        // Every call assigns new empty collections to both lists, discarding any items that were
        // in the earlier instances.
        MsExtKeyList = new ObservableCollection<KeyMappingBean>();
        CZExtKeyList =
            new ObservableCollection<KeyMappingBean>();
        MsExtKeyList.Clear();
        CZExtKeyList.Clear();
    }
}
