/*
 * Holds one game's configuration record together with the UI state of the panel that edits it. The
 * ids, name, description, version, the AllConfigBean payload and the set of GPCfgIds are plain
 * properties with no notification. The boolean flags for button visibility, read-only name, focus
 * and toggle state raise PropertyChanged, but only when the value actually changes. GPCfgId keeps
 * ShowGPCfgId one above itself, and IsShowSaveButton flips IsShowConfigNameBox. A separate
 * GameConfigChanged event fires only when UpdateConfig is called.
 */
using LibCommon.Model.GamepadConfigBean;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorsaRa.Common.Model.Game
{
    public class GameConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at -1 so that ShowGPCfgId's default of 0 already equals GPCfgId + 1 before any
        /// assignment.
        /// </summary>
        private int _GPCfgId = -1;
        private int _showGPCfgId = 0;
        /// <summary>
        /// The operate buttons and the name box start visible; every other flag starts false.
        /// </summary>
        private bool isShowOperatButton = true;
        private bool isShowConfigNameBox = true;
        private bool toggleButtonIsChecked;
        private bool configNameIsReadOnly;
        private bool isShowSaveButton;
        private bool isFocusConfigNameTextBox;


        public int CfgId { get; set; }

        public int LocalCfgId { get; set; }

        /// <summary>
        /// Neither this setter nor ShowGPCfgId raises PropertyChanged, unlike the boolean flags
        /// below.
        /// </summary>
        public int GPCfgId
        {
            get { return _GPCfgId; }
            set
            {
                if (_GPCfgId != value)
                {
                    _GPCfgId = value;
                    // Keeps the display index one above the stored index: for example, GPCfgId 2
                    // gives ShowGPCfgId 3. The copy is made only when GPCfgId actually changes, so
                    // a ShowGPCfgId set directly stays in place until GPCfgId moves.
                    ShowGPCfgId = _GPCfgId+1;
                }
            }
        }


        /// <summary>
        /// 用于展示的方案索引
        /// </summary>
        public int ShowGPCfgId
        {
            get { return _showGPCfgId ; }
            set
            {
                if (_showGPCfgId != value)
                {
                    _showGPCfgId = value;
                }
            }
        }

        public int GID { get; set; }


        /// <summary>
        /// 方案id列表，用于记录每个游戏配置的方案id。会随着游戏配置加载下载。
        /// </summary>
        public HashSet<int>? GPCfgIds { get; set; }

        /// <summary>
        /// 用于记录开机后，最开始哪个游戏配置id被读取
        /// </summary>
        public int ReadGPCfgId { get; set; }

        public string Name { set; get; }

        public string Desc { set; get; }

        public string LocalVersion { set; get; }

        public int RandomId { set; get; }

        public AllConfigBean? Config { set; get; }

        /// <summary>
        /// 是否显示操作按键（确定取消）
        /// </summary>
        public bool IsShowOperatButton
        {
            get
            {
                return isShowOperatButton;
            }

            set
            {
                if (isShowOperatButton != value)
                {
                    isShowOperatButton = value;
                    // The event has no handlers until something subscribes, so it is checked
                    // before being invoked.
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsShowOperatButton"));
                    }
                }
            }
        }

        /// <summary>
        /// 是否显示编辑保存按键
        /// </summary>
        public bool IsShowSaveButton
        {
            get
            {
                return isShowSaveButton;
            }
            set
            {
                if (isShowSaveButton != value)
                {
                    isShowSaveButton = value;
                    if (PropertyChanged != null)
                    {
                        // The name box is set to the opposite of the save button before the save
                        // button is announced, so listeners see IsShowConfigNameBox change first.
                        // Because this line sits inside the subscriber check, with no handler
                        // attached the name box keeps its old value.
                        IsShowConfigNameBox = !IsShowSaveButton;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsShowSaveButton"));
                    }
                }
            }
        }

        /// <summary>
        /// 是否只能读取配置名字
        /// </summary>
        public bool IsReadOnlyConfigName
        {
            get
            {
                return configNameIsReadOnly;
            }
            set
            {
                if (configNameIsReadOnly != value)
                {
                    configNameIsReadOnly = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsReadOnlyConfigName"));
                    }
                }
            }
        }

        /// <summary>
        /// 是否显示配置名字输入框
        /// </summary>
        public bool IsShowConfigNameBox
        {
            get
            {
                return isShowConfigNameBox;
            }
            set
            {
                if (isShowConfigNameBox != value)
                {
                    isShowConfigNameBox = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsShowConfigNameBox"));
                    }
                }
            }
        }

        /// <summary>
        /// 是否让名字输入狂获取焦点
        /// </summary>
        public bool IsFocusConfigNameTextBox
        {
            get
            {
                return isFocusConfigNameTextBox;
            }
            set
            {
                if (isFocusConfigNameTextBox != value)
                {
                    isFocusConfigNameTextBox = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsFocusConfigNameTextBox"));
                    }
                }
            }
        }

        public bool IsCheckedToggleButton
        {
            get
            {
                return toggleButtonIsChecked;
            }
            set
            {
                if (toggleButtonIsChecked != value)
                {
                    toggleButtonIsChecked = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsCheckedToggleButton"));
                    }
                }
            }
        }

        public void AddGPCfgIds(int cfgid)
        {
            // The set is created on first use; adding an id that is already present leaves the set
            // unchanged.
            if (GPCfgIds == null)
            {
                GPCfgIds = new HashSet<int>();
            }
            GPCfgIds.Add(cfgid);
        }


        public Action? FocusAction { get; set; }

        public Action? SelectAllAction { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only through UpdateConfig; no property setter raises it, so listeners hear of
        /// changes only when UpdateConfig is called.
        /// </summary>
        public event EventHandler? GameConfigChanged;

        /// <summary>
        /// Virtual so a subclass can add work around raising the event; the null-conditional call
        /// does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnGameConfigChanged()
        {
            GameConfigChanged?.Invoke(this, EventArgs.Empty);
        }


        public void UpdateConfig() {
            OnGameConfigChanged();
        }
    }
}
