/*
 * Holds the display strings that summarise one gamepad configuration for binding in a Prism view:
 * the key map, burst and macro lists, joystick dead zone and curve, motion map and motion switch,
 * and the trigger, LED and motor values. Every setter compares the new string ordinally and
 * returns early when it is unchanged, so BindableBase's RaisePropertyChanged fires only on real
 * changes. Values are stored exactly as given; no formatting or lookup of text happens in this
 * class.
 */
using TorsaRa.Assets.Localization.Language;
using Prism.Mvvm;
using System;
using System.ComponentModel;

namespace TorsaRa.Common.Model.IndexModel
{
    public class GamepadConfigInfoShow : BindableBase
    {
        /// <summary>
        /// Every backing string starts as null. A view that binds before any assignment receives
        /// null, and assigning null again raises nothing, because string.Equals(null, null) is
        /// true.
        /// </summary>
        private string keyMapList;

        private string keyBurstList;

        private string keyMacroList;

        //摇杆死区
        private string joystickDeadZone;

        //摇杆曲线
        private string joystickCurve;

        private string motionMap;

        private string motionOpenKey;

        private string triggerMode;

        private string ledMode;

        private string ledBright;

        /// <summary>
        /// Backs JoystickDead, which is separate from joystickDeadZone above; the two are set and
        /// notified independently.
        /// </summary>
        private string joystickDead;

        private string triggerStatus;

        private string motorLevel;



        public string MotorLevel
        {
            get => motorLevel;
            set
            {
                // Ordinal comparison is case-sensitive and ignores culture, so changing "Low" to
                // "low" counts as a change and notifies. Assigning an identical string returns
                // before the field is touched.
                if (string.Equals(motorLevel, value, StringComparison.Ordinal)) return;
                motorLevel = value;
                // Because nameof is used, the raised name follows the property if it is renamed.
                RaisePropertyChanged(nameof(MotorLevel));
            }
        }

        public string TriggerStatus
        {
            get => triggerStatus;
            set
            {
                if (string.Equals(triggerStatus, value, StringComparison.Ordinal)) return;
                triggerStatus = value;
                RaisePropertyChanged(nameof(TriggerStatus));
            }
        }

        /// <summary>
        /// 摇杆死区展示
        /// </summary>
        public string JoystickDead
        {
            get => joystickDead;
            set
            {
                if (string.Equals(joystickDead, value, StringComparison.Ordinal)) return;
                joystickDead = value;
                RaisePropertyChanged(nameof(JoystickDead));
            }
        }





        /// <summary>
        /// 灯光亮度
        /// </summary>
        public string LedBright
        {
            get => ledBright;
            set
            {
                if (string.Equals(ledBright, value, StringComparison.Ordinal)) return;
                ledBright = value;
                RaisePropertyChanged(nameof(LedBright));
            }
        }

        /// <summary>
        /// 灯光模式
        /// </summary>
        public string LedMode
        {
            get => ledMode;
            set
            {
                if (string.Equals(ledMode, value, StringComparison.Ordinal)) return;
                ledMode = value;
                RaisePropertyChanged(nameof(LedMode));
            }
        }

        /// <summary>
        /// 扳机模式
        /// </summary>
        public string TriggerMode
        {
            get => triggerMode;
            set
            {
                if (string.Equals(triggerMode, value, StringComparison.Ordinal)) return;
                triggerMode = value;
                RaisePropertyChanged(nameof(TriggerMode));
            }
        }

        /// <summary>
        /// 体感开启情况
        /// </summary>
        public string MotionOpenKey
        {
            get => motionOpenKey;
            set
            {
                if (string.Equals(motionOpenKey, value, StringComparison.Ordinal)) return;
                motionOpenKey = value;
                RaisePropertyChanged(nameof(MotionOpenKey));
            }
        }

        /// <summary>
        /// 体感映射
        /// </summary>
        public string MotionMap
        {
            get => motionMap;
            set
            {
                if (string.Equals(motionMap, value, StringComparison.Ordinal)) return;
                motionMap = value;
                RaisePropertyChanged(nameof(MotionMap));
            }
        }

        /// <summary>
        /// 摇杆曲线
        /// </summary>
        public string JoystickCurve
        {
            get => joystickCurve;
            set
            {
                if (string.Equals(joystickCurve, value, StringComparison.Ordinal)) return;
                joystickCurve = value;
                RaisePropertyChanged(nameof(JoystickCurve));
            }
        }

        /// <summary>
        /// 摇杆死区
        /// </summary>
        public string JoystickDeadZone
        {
            get => joystickDeadZone;
            set
            {
                if (string.Equals(joystickDeadZone, value, StringComparison.Ordinal)) return;
                joystickDeadZone = value;
                RaisePropertyChanged(nameof(JoystickDeadZone));
            }
        }

        /// <summary>
        /// 宏按键配置
        /// </summary>
        public string KeyMacroList
        {
            get => keyMacroList;
            set
            {
                if (string.Equals(keyMacroList, value, StringComparison.Ordinal)) return;
                keyMacroList = value;
                RaisePropertyChanged(nameof(KeyMacroList));
            }

        }

        /// <summary>
        /// 连发配置信息
        /// </summary>
        public string KeyBurstList
        {
            get => keyBurstList;
            set
            {
                if (string.Equals(keyBurstList, value, StringComparison.Ordinal)) return;
                keyBurstList = value;
                RaisePropertyChanged(nameof(KeyBurstList));
            }
        }

        /// <summary>
        /// 按键列表
        /// </summary>
        public string KeyMapList
        {
            get => keyMapList;
            set
            {
                // Assigning null to a property that holds "" (or "" to one that holds null) counts
                // as a change, because the two do not compare equal.
                if (string.Equals(keyMapList, value, StringComparison.Ordinal)) return;
                keyMapList = value;
                RaisePropertyChanged(nameof(KeyMapList));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
