/*
 * Holds the gamepad screen's bindable state as strings: the connection mode, the image paths for
 * the main view and each control area, and the corner advertisement image and link. Every setter
 * compares the old and new values ordinally. Only when they differ does it store the value and
 * raise a change notification through Prism's BindableBase, so bindings refresh once per real
 * change. ConnectMode is the one property with a side effect: it derives the read-only
 * CurrentModeDescription, which has no public setter and changes only through ConnectMode.
 */
using System;
using Prism.Mvvm;

namespace TorsaRa.Common.Model.UI
{
    /// <summary>
    /// 手柄实时更新的数据
    /// </summary>
    public class GamePadUIModel:BindableBase
    {
        /// <summary>
        /// Backing fields are null until first assigned; the ordinal guard in each setter treats
        /// null and null as equal, so assigning null to a fresh model raises nothing.
        /// </summary>
        private string _connectMode;
        private string _mainPic;
        private string _basicBgPic;
        private string _triggerBgPic;
        private string _motionBgPic;
        private string _joystickBgPic;
        private string _keyBgPic;
        private string _adPic;
        private string _adLink;

        /// <summary>
        /// 当前连接模式描述
        /// </summary>
        public string ConnectMode
        {
            get { return _connectMode; }
            set
            {
                // The comparison is ordinal and case-sensitive, so "xinput" differs from "XInput"
                // and is stored, yet it gets no description below.
                if (string.Equals(_connectMode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _connectMode = value;
                // Clearing first means any value other than exactly "XInput" or "DInput" leaves
                // the description empty. Moving from XInput to DInput raises two description
                // notifications, one for the empty string and one for the new text, because each
                // assignment goes through the guarded private setter.
                CurrentModeDescription = "";
                if (_connectMode == "XInput") 
                    CurrentModeDescription = "微软提供的用于处理游戏控制器输入的API之一，主要设计用于Xbox控制器，但也支持其他第三方控制器，不支持DInput中的一些高级功能。";
                if (_connectMode == "DInput")
                    CurrentModeDescription = "微软提供的用于处理游戏控制器输入的API之一，支持广泛的输入设备，包括模拟摇杆、飞行控制器等，它提供了更复杂的输入处理。";
                // The description is updated before this notification, so a listener reacting to
                // ConnectMode already reads the matching description.
                RaisePropertyChanged("ConnectMode");
            }
        }

        /// <summary>
        /// 当前主页面图片
        /// </summary>
        public string MainPic
        {
            get { return _mainPic; }
            set
            {
                // This uses the same guard as the other setters: an unchanged path raises no
                // notification, so a bound image is not reloaded for a repeated assignment.
                if (string.Equals(_mainPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _mainPic = value;
                RaisePropertyChanged("MainPic");
            }
        }
        /// <summary>
        /// 基础按键背景图
        /// </summary>
        public string BasicBgPic
        {
            get { return _basicBgPic; }
            set
            {
                if (string.Equals(_basicBgPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _basicBgPic = value;
                RaisePropertyChanged("BasicBgPic");
            }
        }  
        /// <summary>
        /// Trigger区域背景图
        /// </summary>
        public string TriggerBgPic
        {
            get { return _triggerBgPic; }
            set
            {
                if (string.Equals(_triggerBgPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _triggerBgPic = value;
                RaisePropertyChanged("TriggerBgPic");
            }
        }     
        /// <summary>
        /// 体感组区域背景图
        /// </summary>
        public string MotionBgPic
        {
            get { return _motionBgPic; }
            set
            {
                if (string.Equals(_motionBgPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _motionBgPic = value;
                RaisePropertyChanged("MotionBgPic");
            }
        }    
        /// <summary>
        /// 摇杆区域背景图
        /// </summary>
        public string JoystickBgPic
        {
            get { return _joystickBgPic; }
            set
            {
                if (string.Equals(_joystickBgPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _joystickBgPic = value;
                RaisePropertyChanged("JoystickBgPic");
            }
        }  
        /// <summary>
        /// 自定义组合键区域背景图
        /// </summary>
        public string KeyBgPic
        {
            get { return _keyBgPic; }
            set
            {
                if (string.Equals(_keyBgPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _keyBgPic = value;
                RaisePropertyChanged("KeyBgPic");
            }
        }
        /// <summary>
        /// 右下角广告图片路径
        /// </summary>
        public string AdPic
        {
            get { return _adPic; }
            set
            {
                if (string.Equals(_adPic, value, StringComparison.Ordinal))
                {
                    return;
                }

                _adPic = value;
                RaisePropertyChanged("AdPic");
            }
        }
        /// <summary>
        /// 右下角广告跳转链接
        /// </summary>
        public string AdLink
        {
            get { return _adLink; }
            set
            {
                if (string.Equals(_adLink, value, StringComparison.Ordinal))
                {
                    return;
                }

                _adLink = value;
                RaisePropertyChanged("AdLink");
            }
        }

        private string _CurrentModeDescription;

        /// <summary>
        /// 当前连接模式描述
        /// </summary>
        public string CurrentModeDescription { get => _CurrentModeDescription;
            // It is private so that only the ConnectMode setter can change it. Its own ordinal
            // guard suppresses a notification when ConnectMode moves between two values that yield
            // the same description, for example two unrecognised modes that both leave it empty.
            private set
            {
                if (string.Equals(_CurrentModeDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _CurrentModeDescription = value;
                RaisePropertyChanged(nameof(CurrentModeDescription));
              
            }
        }
    }
}
