/*
 * Describes one saved key-mouse configuration: its ids, texts and local version, the configuration
 * bean itself, two callbacks a caller can attach, and three view flags. Only the three flags raise
 * PropertyChanged. Assigning CfgId, Name, Desc, Config or any other auto-property updates no bound
 * view.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace LibCommon.Model.Game
{
    public class GameConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// CfgId and LocalCfgId are separate stored ids, and nothing here derives one from the
        /// other.
        /// </summary>
        public int CfgId { get; set; }

        public int LocalCfgId { get; set; }

        public string Name { get; set; }

        public string Desc { get; set; }

        /// <summary>
        /// 对应的本地版本
        /// </summary>
        public string LocalVersion { get; set; }
        /// <summary>
        /// 键鼠配置
        /// </summary>
        public GamepadConfigBean.AllConfigBean Config
        {
            set;
            get;
        }

        /// <summary>
        /// This class only stores these two delegates and never invokes them, so whoever holds the
        /// object decides when they run. Both stay null until assigned.
        /// </summary>
        public Action FocusAction { get; set; }
        public Action SelectAllAction { get; set; }


        // 定义 PropertyChanged 事件
        public event PropertyChangedEventHandler PropertyChanged;

        private bool isShowSaveButton;

        public bool IsShowSaveButton
        {
            get { return isShowSaveButton; }

            set 
            {
                isShowSaveButton = value;
                // The null check is needed because the event field is null while nothing is
                // subscribed. The value is stored and the event raised on every set, even when the
                // new value equals the old one.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsShowSaveButton)));
                }
            }
        }


        private bool configNameIsReadOnly;

        public bool IsReadOnlyConfigName
        {
            get { return configNameIsReadOnly; }

            set
            {
                configNameIsReadOnly = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsReadOnlyConfigName)));
                }
            }
        }

        private bool toggleButtonIsChecked;

        public bool IsCheckedToggleButton
        {
            get { return toggleButtonIsChecked; }

            set
            {
                toggleButtonIsChecked = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsCheckedToggleButton)));
                }
            }
        }
    }

}
