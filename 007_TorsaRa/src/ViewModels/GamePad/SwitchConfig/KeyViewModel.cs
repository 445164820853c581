/*
 * Lists a game's key mappings grouped by position and lets the user remap a key by pressing an
 * input. InitData sorts the visible entries of App.SelGameConfig's KeyMapping into front, side and
 * extension collections; these hold the same objects as the config, so edits to a row change the
 * config entry too. TxButtonDownCmd remembers the chosen mapping and starts three listeners at
 * once: global mouse-down, global key-press and the gamepad data event. The first matching input
 * writes its value into the selected mapping and tears every listener down through Unsubscribe.
 * SettingCommand opens a KeyDetailView dialog for a mapping instead, and Dispose removes whatever
 * listeners are still attached.
 */
using TorsaRa.Common.Event;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Views.GamePad.SwitchConfig;
using Gma.System.MouseKeyHook;
using LibCommon;
using LibCommon.Model;
using LibCommon.Services.UsbHook;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using LibCommon.Model.GamepadConfigBean;
using ButtonState = TorsaRa.Common.Services.ButtonState;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class KeyViewModel : BaseGamePadModel, IUsbOperatDataEvent, IDisposable
    {
        DelegateCommand _TxValueChangeCmd;
        DelegateCommand<KeyMappingBean> _TxButtonDown;
        private IKeyboardMouseEvents m_GlobalHook;
        private KeyMappingBean selKeyMapping;
        private ObservableCollection<KeyMappingBean> extKeys;
        private ObservableCollection<KeyMappingBean> frontKeys;

        public KeyViewModel(IContainerProvider containerProvider) : base(containerProvider)
        {
            FLog.d("KeyViewModel SelGameConfig_aaaa");
            // Must be set before InitData, which iterates this config's KeyMapping list.
            SelGameConfig = App.SelGameConfig;
            InitData();

            // The two jog handlers have empty bodies, so these commands run without effect.
            JogMouseDownCommand = new DelegateCommand(Jog_MouseDown);
            JogMouseUpCommand = new DelegateCommand(Jog_MouseUp);
            SettingCommand = new DelegateCommand<KeyMappingBean>(Setting);
        }
        public void InitData()
        {
            // Each call assigns fresh collections through the setters, which raises change
            // notifications. Entries with IsShow false, or with a KeyPosType other than the three
            // checked below, end up in none of them.
            FrontKeys = new ObservableCollection<KeyMappingBean>();
            SideKeys = new ObservableCollection<KeyMappingBean>();
            ExtKeys = new ObservableCollection<KeyMappingBean>();
            foreach (KeyMappingBean keyMappingBean in SelGameConfig.Config.KeyMapping)
            {
                if (keyMappingBean.IsShow)
                {
                    if (keyMappingBean.KeyPosType == KeyPosTypeEnum.Left_Right)
                    {
                        FrontKeys.Add(keyMappingBean);
                    }
                    if (keyMappingBean.KeyPosType == KeyPosTypeEnum.Side)
                    {
                        SideKeys.Add(keyMappingBean);
                    }
                    if (keyMappingBean.KeyPosType == KeyPosTypeEnum.Extension)
                    {
                        ExtKeys.Add(keyMappingBean);
                    }
                }
            }
        }

        private DelegateCommand _jogMouseDownCommand;

        public DelegateCommand JogMouseDownCommand
        {
            get
            {
                return _jogMouseDownCommand;
            }
            set
            {
                if (Equals(_jogMouseDownCommand, value)) return;

                _jogMouseDownCommand = value;
                OnPropertyChanged(nameof(JogMouseDownCommand));
            }
        }

        private DelegateCommand _jogMouseUpCommand;

        public DelegateCommand JogMouseUpCommand
        {
            get
            {
                return _jogMouseUpCommand;
            }
            set
            {
                if (Equals(_jogMouseUpCommand, value)) return;

                _jogMouseUpCommand = value;
                OnPropertyChanged(nameof(JogMouseUpCommand));
            }
        }

        /// <summary>
        /// 按键设置
        /// </summary>
        private DelegateCommand<KeyMappingBean> _settingCommand;

        public DelegateCommand<KeyMappingBean> SettingCommand
        {
            get
            {
                return _settingCommand;
            }
            set
            {
                if (Equals(_settingCommand, value)) return;

                _settingCommand = value;
                OnPropertyChanged(nameof(SettingCommand));
            }
        }

        private void Jog_MouseDown()
        {
        }

        private void Jog_MouseUp()
        {
        }

        void Setting(KeyMappingBean keymapBean)
        {
            // ShowDialog blocks until the dialog closes, and its result is not read here.
            KeyDetailView keyDetailView = new KeyDetailView(keymapBean);
            keyDetailView.ShowDialog();
        }

        public void UpdateConfig(KeyMappingBean keyMapItem)
        {
            KeyMappingBean model = SelGameConfig.Config.KeyMapping.Where(c => c.KeyId == keyMapItem.KeyId).FirstOrDefault();
            model = keyMapItem;
        }

        //更新页面
        public void UpdatePage(KeyMappingBean keyMapItem)
        {
            // Picks the collection by KeyPosType and finds the row by KeyId, then copies only
            // MapData and MapType onto it. If no row matches, or the position type is none of the
            // three, nothing is updated.
            KeyMappingBean model = null;
            if (keyMapItem.KeyPosType == KeyPosTypeEnum.Side)
            {
                model = this.SideKeys.Where(c => c.KeyId == keyMapItem.KeyId).FirstOrDefault();
            }
            if (keyMapItem.KeyPosType == KeyPosTypeEnum.Extension)
            {
                model = this.ExtKeys.Where(c => c.KeyId == keyMapItem.KeyId).FirstOrDefault();
            }
            if (keyMapItem.KeyPosType == KeyPosTypeEnum.Left_Right)
            {
                model = this.FrontKeys.FirstOrDefault(t => t.KeyId.Equals(keyMapItem.KeyId));
            }
            if (model != null)
            {
                model.MapData = keyMapItem.MapData;
                model.MapType = keyMapItem.MapType;
            }
        }

        public DelegateCommand TxValueChangeCmd => _TxValueChangeCmd ?? (_TxValueChangeCmd = new DelegateCommand(ExecuteTxValueChange));

        void ExecuteTxValueChange()
        {
        }

        public DelegateCommand<KeyMappingBean> TxButtonDownCmd => _TxButtonDown ?? (_TxButtonDown = new DelegateCommand<KeyMappingBean>(ExecuteTxButtonDown));

        void ExecuteTxButtonDown(KeyMappingBean keyMapping)
        {
            // Stored before Subscribe so every listener knows which mapping to write into.
            SelKeyMapping = keyMapping;
            Subscribe();
        }

        public void Subscribe()
        {
            // Pressing a second key while still listening first tears down the previous hook and
            // gamepad subscription, so only one set of listeners is attached at a time.
            if (m_GlobalHook != null)
            {
                Unsubscribe();
            }
            // MouseKeyHook's GlobalEvents installs system-wide hooks, so input is captured even
            // when this window does not have focus.
            m_GlobalHook = Hook.GlobalEvents();
            m_GlobalHook.MouseDownExt += GlobalHookMouseDownExt;
            m_GlobalHook.KeyPress += GlobalHookKeyPress;

            //监听宏指令
            GamepadNativeDataService.StartListen();
            // Gamepad reports arrive as raw byte arrays through the shared event aggregator and
            // are handled in OnReceiveData.
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        /// <summary>
        /// This stops only the gamepad listening and leaves the global hook in place; Unsubscribe
        /// below also removes the hook. Dispose calls this one when no hook is held.
        /// </summary>
        public void UnSubscribe()
        {
            //去掉宏指令监听
            GamepadNativeDataService.StopListen();
            // Leaves m_GlobalHook untouched.
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }

        public void OnReceiveData(byte[] data)
        {
            FLog.d($"OnReceiveData KeyView Model");
            bool isMap = false;
            // Only the A and B buttons are checked. If both are pressed in one report, B is
            // checked last, so MapData ends up as "B".
            GamePadState state = GamePadController.GetState(data);
            if (state.Buttons.A == ButtonState.Pressed)
            {
                SelKeyMapping.MapData = "A";
                isMap = true;
            }
            if (state.Buttons.B == ButtonState.Pressed)
            {
                SelKeyMapping.MapData = "B";
                isMap = true;
            }
            if (isMap)
            {
                // A match stores MapType NONE and removes every listener, including the global
                // hook. Reports with neither button pressed leave listening active. UpdatePage is
                // not called on this path.
                SelKeyMapping.MapType = KeyMapType.NONE;
                Unsubscribe();
            }

        }

        private void GlobalHookKeyPress(object sender, KeyPressEventArgs e)
        {
            FLog.d($"KeyPress: \t{e.KeyChar}");
            // KeyChar is the typed character, so the keyboard layout and Shift affect it; for
            // example, Shift+a gives "A".
            SelKeyMapping.MapData = e.KeyChar.ToString();
            SelKeyMapping.MapType = KeyMapType.KEYBOARD;
            // The row is refreshed before the listeners are removed. Because Unsubscribe detaches
            // both hook handlers, only the first input is recorded.
            UpdatePage(SelKeyMapping);
            Unsubscribe();
        }

        private void GlobalHookMouseDownExt(object sender, MouseEventExtArgs e)
        {
            FLog.d($"MouseDown: \t{e.Button}; \t System Timestamp: \t{e.Timestamp}");
            // Stores the MouseButtons name, such as "Left" or "Right".
            SelKeyMapping.MapData = e.Button.ToString();
            SelKeyMapping.MapType = KeyMapType.Mouse;
            UpdatePage(SelKeyMapping);
            Unsubscribe();
        }

        public void Unsubscribe()
        {
            // Handlers are detached before the hook is disposed. The field is then nulled so
            // Subscribe and Dispose treat the hook as gone.
            m_GlobalHook.MouseDownExt -= GlobalHookMouseDownExt;
            m_GlobalHook.KeyPress -= GlobalHookKeyPress;
            m_GlobalHook.Dispose();
            m_GlobalHook = null;
            // Also stops gamepad listening, so one call removes all three listeners.
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }

        #region dispose
        /// <summary>
        /// Once set, later Dispose calls do nothing.
        /// </summary>
        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // A held hook needs the full teardown; otherwise only the gamepad listening is
                    // stopped.
                    if (m_GlobalHook != null)
                    {
                        Unsubscribe();
                    }
                    else
                    {
                        UnSubscribe();
                    }
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose, the finalizer does not run.
            GC.SuppressFinalize(this);
        }
        ~KeyViewModel()
        {
            Dispose(true);
        }
        #endregion

        #region -- 属性 --
        public KeyMappingBean SelKeyMapping
        {
            get
            {
                return selKeyMapping;
            }
            set
            {
                if (Equals(selKeyMapping, value)) return;

                selKeyMapping = value;
                // Each setter also raises a notification for TxButtonDownCmd, although the command
                // object itself does not change.
                OnPropertyChanged(nameof(TxButtonDownCmd));
                RaisePropertyChanged("SelKeyMapping");
            }
        }
        public ObservableCollection<KeyMappingBean> ExtKeys
        {
            get
            {
                return extKeys;
            }
            set
            {
                if (Equals(extKeys, value)) return;

                extKeys = value;
                OnPropertyChanged(nameof(TxButtonDownCmd));
                RaisePropertyChanged("ExtKeys");
            }
        }
        public ObservableCollection<KeyMappingBean> FrontKeys
        {
            get
            {
                return frontKeys;
            }
            set
            {
                if (Equals(frontKeys, value)) return;

                frontKeys = value;
                OnPropertyChanged(nameof(TxButtonDownCmd));
                RaisePropertyChanged("FrontKeys");
            }
        }

        public event EventHandler<byte[]> OnUsbOperatData;

        ObservableCollection<KeyMappingBean> sideKeys;
        public ObservableCollection<KeyMappingBean> SideKeys
        {
            get
            {
                return sideKeys;
            }
            set
            {
                if (Equals(sideKeys, value)) return;

                sideKeys = value;
                OnPropertyChanged(nameof(TxButtonDownCmd));
                RaisePropertyChanged("SideKeys");
            }
        }
        #endregion

    }
}
