/*
 * Shows the selected game config's visible key mappings in three lists and lets the user rebind a
 * key in two ways. One way opens the detail dialog. The other captures the next input. Clicking a
 * key's text box makes that key SelKeyMapping, then installs a global mouse and keyboard hook and
 * starts gamepad listening. The first key press, mouse button, or gamepad A or B button is written
 * into SelKeyMapping and sent to the config manager, and then all listeners are removed.
 * SelKeyMapping is the state these handlers share, so it must be set before Subscribe. Dispose
 * removes any hook and stops gamepad listening.
 */
using TorsaRa.Common;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services;
using TorsaRa.Views;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Services.UsbHook;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using Gma.System.MouseKeyHook;
using LibCommon.Model.GamepadConfigBean;
using System.Windows.Forms;
using System.Windows;
using ButtonState = TorsaRa.Common.Services.ButtonState;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// Implements IUsbOperatDataEvent through the OnUsbOperatData event. Implements IDisposable so
    /// the global hook and the gamepad subscription can be released.
    /// </summary>
    class KeyViewModel : BaseGamePadModel, IUsbOperatDataEvent, IDisposable
    {
        /// <summary>
        /// 按键设置事件
        /// </summary>
        private DelegateCommand _JogMouseDownCommand;
        public DelegateCommand JogMouseDownCommand
        {
            get => _JogMouseDownCommand; set
            {
                if (Equals(_JogMouseDownCommand, value))
                {
                    return;
                }
                _JogMouseDownCommand = value;
                this.OnPropertyChanged(nameof(JogMouseDownCommand));
            }
        }

        private DelegateCommand _JogMouseUpCommand;
        public DelegateCommand JogMouseUpCommand
        {
            get => _JogMouseUpCommand; set
            {
                if (Equals(_JogMouseUpCommand, value))
                {
                    return;
                }
                _JogMouseUpCommand = value;
                this.OnPropertyChanged(nameof(JogMouseUpCommand));
            }
        }

        private DelegateCommand<KeyMappingBean> _SettingCommand;
        public DelegateCommand<KeyMappingBean> SettingCommand
        {
            get => _SettingCommand; set
            {
                if (Equals(_SettingCommand, value))
                {
                    return;
                }
                _SettingCommand = value;
                this.OnPropertyChanged(nameof(SettingCommand));
            }
        }

        private DelegateCommand _TxValueChangeCmd;
        public DelegateCommand TxValueChangeCmd
        {
            get
            {
                return _TxValueChangeCmd ?? (_TxValueChangeCmd = new DelegateCommand(ExecuteTxValueChange));
            }
        }

        private DelegateCommand<KeyMappingBean> _TxButtonDown;
        public DelegateCommand<KeyMappingBean> TxButtonDownCmd
        {
            get => _TxButtonDown ?? (_TxButtonDown = new DelegateCommand<KeyMappingBean>(ExecuteTxButtonDown));
        }

        /// <summary>
        /// Null while no capture is in progress. Subscribe creates it and Unsubscribe clears it.
        /// </summary>
        IKeyboardMouseEvents m_GlobalHook;

        private KeyMappingBean selKeyMapping;
        public KeyMappingBean SelKeyMapping
        {
            get
            {
                return this.selKeyMapping;
            }
            set
            {
                if (Equals(this.selKeyMapping, value))
                {
                    return;
                }

                this.selKeyMapping = value;
                // TxButtonDownCmd is cached after first use, so this notification makes bindings
                // re-read the same command.
                this.OnPropertyChanged(nameof(TxButtonDownCmd));
                this.RaisePropertyChanged("SelKeyMapping");
            }
        }

        private ObservableCollection<KeyMappingBean> extKeys;
        /// <summary>
        /// 拓展键
        /// </summary>
        public ObservableCollection<KeyMappingBean> ExtKeys
        {
            get
            {
                return this.extKeys;
            }
            set
            {
                if (Equals(this.extKeys, value))
                {
                    return;
                }

                this.extKeys = value;
                this.OnPropertyChanged(nameof(TxButtonDownCmd));
                this.RaisePropertyChanged("ExtKeys");
            }
        }

        private ObservableCollection<KeyMappingBean> frontKeys;
        /// <summary>
        /// 正面按键
        /// </summary>
        public ObservableCollection<KeyMappingBean> FrontKeys
        {
            get
            {
                return this.frontKeys;
            }
            set
            {
                if (Equals(this.frontKeys, value))
                {
                    return;
                }

                this.frontKeys = value;
                this.OnPropertyChanged(nameof(TxButtonDownCmd));
                this.RaisePropertyChanged("FrontKeys");
            }
        }

        public event EventHandler<byte[]> OnUsbOperatData;

        private ObservableCollection<KeyMappingBean> sideKeys;
        /// <summary>
        /// 侧面按键
        /// </summary>
        public ObservableCollection<KeyMappingBean> SideKeys
        {
            get
            {
                return this.sideKeys;
            }
            set
            {
                if (Equals(this.sideKeys, value))
                {
                    return;
                }

                this.sideKeys = value;
                this.OnPropertyChanged(nameof(TxButtonDownCmd));
                this.RaisePropertyChanged("SideKeys");
            }
        }

        public KeyViewModel(IContainerProvider containerProvider) : base(containerProvider)
        {

            FLog.d("KeyViewModel SelGameConfig_aaaa");
            // App.SelGameConfig must already be set, because InitData walks its Config.KeyMapping.
            SelGameConfig = App.SelGameConfig;
            InitData();
            JogMouseDownCommand = new DelegateCommand(Jog_MouseDown);
            JogMouseUpCommand = new DelegateCommand(Jog_MouseUp);
            SettingCommand = new DelegateCommand<KeyMappingBean>(Setting);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            this.FrontKeys = new ObservableCollection<KeyMappingBean>();
            this.SideKeys = new ObservableCollection<KeyMappingBean>();
            this.ExtKeys = new ObservableCollection<KeyMappingBean>();
            // Hidden items go into no list but stay in the config. Items of any other position
            // type are also left out. Each visible item goes into the one list that matches its
            // KeyPosType.
            foreach (var item in SelGameConfig.Config.KeyMapping)
            {
                if (item.IsShow)
                {
                    if (item.KeyPosType == KeyPosTypeEnum.FRONT)
                    {
                        this.FrontKeys.Add(item);
                    }
                    if (item.KeyPosType == KeyPosTypeEnum.BACK)
                    {
                        this.SideKeys.Add(item);
                    }
                    if (item.KeyPosType == KeyPosTypeEnum.EXT)
                    {
                        this.ExtKeys.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        /// <param name="keyMapItem"></param>
        public void UpdateConfig(KeyMappingBean keyMapItem)
        {
            var tempItem = SelGameConfig.Config.KeyMapping.Where(c => c.KeyId == keyMapItem.KeyId).FirstOrDefault();
            tempItem = keyMapItem;
            // The lists hold the config's own key entries, so the edit is already in SelGameConfig;
            // it is sent here.
            _configManager?.UpdateConfig(SelGameConfig);
        }

        /// <summary>
        /// 更新页面数据
        /// </summary>
        /// <param name="keyMapItem"></param>
        public void UpdatePage(KeyMappingBean keyMapItem)
        {
            // Searches only the list that matches the item's position, by KeyId. Then it copies
            // MapData and MapType onto the match. If nothing matches, the page is left unchanged.
            KeyMappingBean tempItem = null;
            if (keyMapItem.KeyPosType == KeyPosTypeEnum.BACK)
            {
                tempItem = this.SideKeys.Where(c => c.KeyId == keyMapItem.KeyId).FirstOrDefault();
            }
            if (keyMapItem.KeyPosType == KeyPosTypeEnum.EXT)
            {
                tempItem = this.ExtKeys.Where(c => c.KeyId == keyMapItem.KeyId).FirstOrDefault();
            }
            if (keyMapItem.KeyPosType == KeyPosTypeEnum.FRONT)
            {
                tempItem = FrontKeys.FirstOrDefault(t => t.KeyId.Equals(keyMapItem.KeyId));

            }
            if (tempItem != null)
            {
                tempItem.MapData = keyMapItem.MapData;
                tempItem.MapType = keyMapItem.MapType;
            }
        }
        private void Jog_MouseDown()
        {

        }

        private void Jog_MouseUp()
        {

        }

        private void Setting(KeyMappingBean keymapBean)
        {
            //启动键位设置弹窗
            var view = new KeyDetailView(keymapBean);
            // Blocks until the dialog closes. The dialog result is not read here.
            view.ShowDialog();
        }

        /// <summary>
        /// 游戏设置的TEXTIBOX的 ValueChange事件
        /// </summary>
        private void ExecuteTxValueChange()
        {

        }

        /// <summary>
        /// 游戏设置的TEXTIBOX的鼠标事件
        /// </summary>
        /// <param name="keyMapping"></param>
        private void ExecuteTxButtonDown(KeyMappingBean keyMapping)
        {
            SelKeyMapping = keyMapping;
            // The selection is set first because every capture handler writes into SelKeyMapping.
            Subscribe();
        }

        public void Subscribe()
        {
            // Removes a previous hook and gamepad subscription first, so only one set of handlers
            // is active when a second text box is clicked.
            if (m_GlobalHook != null)
            {
                Unsubscribe();
            }
            // The MouseKeyHook global hook reports input system-wide, not only inside this window.
            m_GlobalHook = Hook.GlobalEvents();
            m_GlobalHook.MouseDownExt += GlobalHookMouseDownExt;
            m_GlobalHook.KeyPress += GlobalHookKeyPress;
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        /// <summary>
        /// Stops gamepad listening and the event subscription but leaves the global hook alone.
        /// Dispose calls this after removing the hook itself.
        /// </summary>
        public void UnSubscribe()
        {
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }

        public void OnReceiveData(byte[] data)
        {
            FLog.d("OnReceiveData KeyView Model");
            bool IsGet = false;
            // Decodes the raw report into button states.
            GamePadState wState = GamePadController.GetState(data);
            // B is checked after A, so if both are pressed the mapping ends as "B". Gamepad
            // buttons are stored with map type NONE, MapData holding the key id the encoder reads
            // (A is 4, B is 5) and MapKey its name.
            if (wState.Buttons.A == ButtonState.Pressed)
            {
                SelKeyMapping.MapData = "4";
                SelKeyMapping.MapKey = "A";
                IsGet = true;
            }
            if (wState.Buttons.B == ButtonState.Pressed)
            {
                SelKeyMapping.MapData = "5";
                SelKeyMapping.MapKey = "B";
                IsGet = true;
            }
            // A report with neither A nor B pressed changes nothing, and listening goes on.
            if (IsGet)
            {
                SelKeyMapping.MapType = KeyMapType.NONE;
                UpdateConfig(SelKeyMapping);
                Unsubscribe();
            }
        }

        private void GlobalHookKeyPress(object sender, KeyPressEventArgs e)
        {
            FLog.d($"KeyPress: \t{e.KeyChar}");
            // KeyPress carries the typed character, so pressing the a key stores "a". Keys that
            // produce no character, such as arrows, do not raise KeyPress.
            SelKeyMapping.MapData = e.KeyChar.ToString();
            SelKeyMapping.MapType = KeyMapType.KEYBOARD;
            UpdatePage(SelKeyMapping);
            UpdateConfig(SelKeyMapping);

            // Capture ends after the first input, so each click binds one key.
            Unsubscribe();
        }

        private void GlobalHookMouseDownExt(object sender, MouseEventExtArgs e)
        {
            FLog.d($"MouseDown: \t{e.Button}; \t System Timestamp: \t{e.Timestamp}");
            // Stores the MouseButtons name, for example "Left" or "Right". These differ from the
            // menu codes such as "MCL".
            SelKeyMapping.MapData = e.Button.ToString();
            SelKeyMapping.MapType = KeyMapType.MOUSE;
            UpdatePage(SelKeyMapping);
            UpdateConfig(SelKeyMapping);

            Unsubscribe();
        }

        /// <summary>
        /// Expects a hook to be installed, since it dereferences m_GlobalHook without a check.
        /// Beyond that, it does everything UnSubscribe does.
        /// </summary>
        public void Unsubscribe()
        {
            m_GlobalHook.MouseDownExt -= GlobalHookMouseDownExt;
            m_GlobalHook.KeyPress -= GlobalHookKeyPress;
            m_GlobalHook.Dispose();
            m_GlobalHook = null;
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }

        private bool disposed = false;
        /// <summary>
        /// The disposed flag makes repeated calls do nothing. When called with false, only the flag
        /// is set and no managed objects are touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // 释放托管资源
                    if (m_GlobalHook != null)
                    {
                        m_GlobalHook.MouseDownExt -= GlobalHookMouseDownExt;
                        m_GlobalHook.KeyPress -= GlobalHookKeyPress;
                        m_GlobalHook.Dispose();
                        m_GlobalHook = null;
                    }
                    UnSubscribe();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        // 在对象终结时自动调用Dispose(false)
        ~KeyViewModel()
        {
            // Runs only if Dispose was never called, because Dispose suppresses finalization.
            Dispose(false);
        }
    }
}
