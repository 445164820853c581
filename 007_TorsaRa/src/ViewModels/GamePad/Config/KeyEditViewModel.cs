/*
 * Captures the target key for a remap inside the key-detail dialog. While registered as the active
 * device handler, it scans gamepad reports and, in local page mode, a low-level keyboard hook. The
 * first completed press, either a gamepad key pressed then released or a keyboard key-up, is
 * written into the dialog's static mapping. A capture sets IsSuccess, which stops all further
 * input handling. ProcessKeyPush then detaches everything and closes the dialog with DialogResult
 * true.
 */
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Model;
using LibCommon.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Threading;
using static TorsaRa.Common.Lib.KMHook;

namespace TorsaRa.ViewModels.GamePad.Config
{
    class KeyEditViewModel : KeyDetailViewModel, IDeviceOperateData
    {
        private static KeyEditViewModel Instance;
        /// <summary>
        /// Set once a gamepad release has been captured; later reports then return early.
        /// </summary>
        private bool IsPressed = false;


        /// <summary>
        /// Drops reports that arrive while another is still being scanned.
        /// </summary>
        private bool IsCheckingKey = false;

        /// <summary>
        /// Set on a capture from either source; both input handlers ignore everything after it.
        /// </summary>
        private bool IsSuccess;
        public KeyEditViewModel()
        {
            Instance = this;
            InitData();
        }

        public void InitData()
        {
            CurrentKeyMapping = KeyDetailView.keyMappingBean;
            IsPressed = false;

            if(UniqueData.PageMode == "switch")
            {
                KeyGuild = StrResources.Key_Guide1_Switch;
            }
            else
            {
                KeyGuild = StrResources.Key_Guide1;
            }


        }
        public void SetKeyBoardMouseListen()
        {
            if(UniqueData.PageMode == "local")
            {
                // The hook is installed only in local page mode. Other modes capture from gamepad
                // reports alone.
                KMHook.InsertHook(keyboardHookCallback, mouseHookCallback);
            }
            
        }
        public void SetIDeviceOperateData()
        {
            setIDeviceOperateData(this);
            // Clearing IsPressed and the pressed-key table keeps keys held before this tab opened
            // from counting as releases.
            IsPressed = false;
            KeyDetailViewModel.PushKeyStatus = new bool[3, 8] { { false, false, false, false, false, false, false, false },
         { false, false, false, false, false, false, false, false },
         { false, false, false, false, false, false, false, false } };
            SetSubscribe();
            SetKeyBoardMouseListen();
        }

        /// <summary>
        /// UnSubscribe runs while the handler is still set, because it needs that reference to
        /// leave the event. Nulling it first would leave it subscribed.
        /// </summary>
        public void RemoveIDeviceOperateData()
        {
            FLog.d("UnSubscribe:2");
            UnSubscribe();
            this.setIDeviceOperateData(null);
            KMHook.RemoveHook();
        }

        #region 键盘鼠标键识别
        int keyboardHookCallback(int code, nint wParam, nint lParam)
        {
            var keyDetailView = KeyDetailView.instance;
            if (keyDetailView != null)
            {
                // Keys typed while the dialog window is inactive are ignored.
                if (!keyDetailView.IsActive)
                {
                    return 0;
                }
            }

            if (IsSuccess)
            {
                return 0;
            }

            // Negative codes are handed on without being read, as the Windows hook contract
            // requires.
            if (code < 0)
            {
                return KMHook.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }
            Keyboard_LL_Hook_Data kh = (Keyboard_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(Keyboard_LL_Hook_Data));
            int value = wParam.ToInt32();
            // Key-down does nothing; the key is taken on its release.
            if (value == WM_SYSKEYDOWN || value == WM_KEYDOWN)
            {
            }
            else if (value == WM_KEYUP || value == WM_SYSKEYUP)
            {
                string keyName = VKMResources.GetKeyName(kh.vkCode);
                FLog.d("khd.vkCode:" + kh.vkCode.ToString("X2") + "  KeyName:" + keyName);
                // Keys the resource table names "unknow" are skipped, and capture continues.
                if (keyName.ToLower() == "unknow")
                {
                    return 0;
                }
                IsSuccess = true;
                KeyDetailView.keyMappingBean.MapData = keyName;
                KeyDetailView.keyMappingBean.MapType = GamepadConfigBean.KeyMapType.Custom;
                KeyDetailView.keyMappingBean.MapKey = keyName;
                KeyDetailView.keyMappingBean.IsMap = true;
                var mapKeyResources = "/Assets/Resources/product/common/keymou/key/" + keyName + "_OFF.svg";
                // The key's icon path is appended to the macro key list, not substituted into it.
                KeyDetailView.keyMappingBean.MapMacroKeyList.Add(mapKeyResources);
                FLog.d(kh.vkCode.ToString("X2") + "mapKeyResources:" + mapKeyResources);
                ProcessKeyPush();
            }
            return 0;
        }
        int mouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            // 关闭所有
            return 0;
        }
        #endregion
        /// <summary>
        /// Lazily creates the shared instance. Constructing one directly also replaces it.
        /// </summary>
        public static KeyEditViewModel getInstance()
        {
            if (Instance == null)
            {
                Instance = new KeyEditViewModel();
            }
            return Instance;
        }
        public async void OnReceiveData(byte[] readBuffer)
        {
            if (IsSuccess) return;
            if (IsCheckingKey)
            {
                return;
            }
            IsCheckingKey = true;
            IsShowFailedInfo = false;

            if (IsPressed)
            {
                IsCheckingKey = false;
                return;
            }
            // A report equal to LastBuffer is ignored.
            if (LastBuffer.SequenceEqual(readBuffer))
            {
                IsCheckingKey = false;
                return;
            }
            byte KeyIdIndex = 0;
            //控制器按键索引号从0开始  
            byte[] KeyByte = new byte[3];
            KeyByte[0] = readBuffer[4];//类似位图  8 位为8个按键组成一个字节，下面两个类似
            KeyByte[1] = readBuffer[5];
            KeyByte[2] = readBuffer[9];
            // Each of the three bytes covers eight keys, and KeyIdIndex keeps counting across
            // bytes. Bit b of byte r is therefore key id 8*r+b; bit 3 of readBuffer[5] is id 11.
            for (int byteIndex = 0, gpkIndex = 0; byteIndex < KeyByte.Length; byteIndex++, gpkIndex++)
            {
                byte currentByteData = KeyByte[byteIndex];
                for (int KeyIndex = 0; KeyIndex < KeyDetailViewModel.gamePadKey.GetLength(1); KeyIndex++, KeyIdIndex++)
                {
                    // A key seen down earlier whose bit is now clear is a completed press. It
                    // becomes a Normal mapping to that key id, with IsMap false when the key maps
                    // to itself.
                    if (KeyDetailViewModel.PushKeyStatus[gpkIndex, KeyIndex])
                    {//已经按下
                        if (!DataUtils.GetBit(currentByteData, KeyIndex))
                        {//抬起
                            IsSuccess = true;
                            KeyDetailViewModel.PushKeyStatus[gpkIndex, KeyIndex] = false;
                            KeyDetailView.keyMappingBean.MapType = GamepadConfigBean.KeyMapType.Normal;
                            KeyDetailView.keyMappingBean.MapData = KeyIdIndex.ToString();
                            KeyDetailView.keyMappingBean.MapKey = GamepadKey.GetGamePadKeyName(KeyIdIndex);
                            KeyDetailView.keyMappingBean.IsMap = KeyIdIndex == KeyDetailView.keyMappingBean.KeyId ? false : true;
                            IsPressed = true;
                            // Leaves only this byte's loop; the remaining bytes are still scanned.
                            break;

                        }
                    }
                    // A set bit only records the key as down; the mapping waits for its release in
                    // a later report.
                    if (DataUtils.GetBit(currentByteData, KeyIndex))
                    {//按下
                        if (KeyDetailViewModel.ExtkeyIds.Contains(KeyIdIndex))
                        {//当前按下的按键中 有扩展按键
                            Application.Current.Dispatcher.BeginInvoke(() =>
                            {
                            });
                        }
                        if (!KeyDetailViewModel.PushKeyStatus[gpkIndex, KeyIndex])
                        {
                            KeyDetailViewModel.PushKeyStatus[gpkIndex, KeyIndex] = true;
                        }

                    }

                }
            }
            if (IsPressed)
            {

                // Runs once, after the whole report has been scanned.
                ProcessKeyPush();
            }
            IsCheckingKey = false;

        }

        /// <summary>
        /// Detaches first so no more reports or key events arrive, waits briefly, then closes the
        /// dialog on the UI thread. A failure while closing is logged and reported, not thrown.
        /// </summary>
        public async void ProcessKeyPush()
        {
            FLog.d("UnSubscribe:3");
            RemoveIDeviceOperateData();
            await Task.Delay(10);
            Application.Current.Dispatcher.Invoke(() =>
            {
                var keyDetailView = KeyDetailView.instance;
                if (keyDetailView != null)
                {
                    try
                    {
                        keyDetailView.DialogResult = true;
                        keyDetailView.Close();

                    }
                    catch (Exception ex)
                    {
                        ALiErrLogUtils.SendLogToServer(ex);
                        FLog.LogException(ex);
                    }
                }
            });
        }

        #region Property

        private string _KeyGuild;
        private GamepadConfigBean.KeyMappingBean currentKeyMapping;

        public string KeyGuild
        {
            get { return _KeyGuild; }
            set
            {
                if (string.Equals(_KeyGuild, value, StringComparison.Ordinal)) return;
                _KeyGuild = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public void Dispose()
        {
        }

        public GamepadConfigBean.KeyMappingBean CurrentKeyMapping
        {
            get { return currentKeyMapping; }
            set
            {
                if (Equals(currentKeyMapping, value)) return;
                currentKeyMapping = value;
                RaisePropertyChanged();
            }
        }
    }
}
