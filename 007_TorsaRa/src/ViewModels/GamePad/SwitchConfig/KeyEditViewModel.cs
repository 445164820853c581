/*
 * Captures the input that a gamepad key will be mapped to: either a keyboard key, through a
 * low-level hook in "local" page mode, or another gamepad button, through GamePadDataEvent
 * reports. SetIDeviceOperateData registers this object as the handler, clears the shared
 * PushKeyStatus, subscribes and installs the hook. A key release or a button press-then-release
 * writes the result into KeyDetailView.keyMappingBean and sets IsSuccess. ProcessKeyPush then
 * detaches everything and closes the dialog with DialogResult true.
 */
using LibCommon.Model.GamepadConfigBean;
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.SwitchConfig;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    /// <summary>
    /// Inheriting KeyDetailViewModel gives this class its own mIDeviceOperateData and the
    /// subscription methods, and its construction also runs the base constructor.
    /// </summary>
    class KeyEditViewModel: KeyDetailViewModel, IDeviceOperateData
    {
        /// <summary>
        /// 是否按下了按键
        /// </summary>
        private bool IsPressed = false;
        /// <summary>
        /// Set by each constructor run; getInstance creates an instance only when none exists yet.
        /// </summary>
        private static KeyEditViewModel Instance;
        /// <summary>
        /// Both input paths return early while this is true, and this class never sets it back to
        /// false.
        /// </summary>
        private bool IsSuccess = false;

        /// <summary>
        /// Re-entrancy guard for OnReceiveData; every path that passes the guard clears it again.
        /// </summary>
        private bool IsCheckingKey = false;


        private string _KeyGuild;
        public string KeyGuild
        {
            get { return _KeyGuild; }
            set
            {
                if (string.Equals(_KeyGuild, value, StringComparison.Ordinal))
                {
                    return;
                }

                _KeyGuild = value;
                RaisePropertyChanged(nameof(KeyGuild));
            }
        }
     
        /// <summary>
        /// The base constructor runs first, so it also calls the base InitData and sets
        /// KeyDetailViewModel.instance to this object before the InitData below runs.
        /// </summary>
        public KeyEditViewModel()
        {
            Instance = this;
            InitData();
        }

        /// <summary>
        /// Hides the base InitData; picks the guide text for switch mode or the default guide.
        /// </summary>
        public void InitData()
        {
            CurrentKeyMapping = KeyDetailView.keyMappingBean;
            IsPressed = false;
            if (UniqueData.PageMode == "switch")
            {
                KeyGuild = StrResources.Key_Guide1_Switch;
            }else
            {
                KeyGuild =StrResources.Key_Guide1;
            }
        }

        /// <summary>
        ///  监听键盘点击事情
        /// </summary>
        public void SetKeyBoardMouseListen()
        {
            if (UniqueData.PageMode == "local")
            {
                KMHook.InsertHook(keyboardHookCallback, mouseHookCallback);
            }
        }
        /// <summary>
        /// The handler must be set before SetSubscribe, because SetSubscribe subscribes whatever
        /// handler is current.
        /// </summary>
        public void SetIDeviceOperateData()
        {
            setIDeviceOperateData(this);
            IsPressed = false;
            PushKeyStatus = new bool[3, 8];
            SetSubscribe();
            SetKeyBoardMouseListen();
        }
        public void RemoveIDeviceOperateData()
        {
            FLog.d("UnSubscribe:2");
            // Unsubscribes while this object is still the handler, so the same OnReceiveData
            // delegate is removed before the reference is cleared.
            UnSubscribe();
            setIDeviceOperateData(null);
            KMHook.RemoveHook();

        }
        /// <summary>
        /// 捕获键盘事件
        /// </summary>
        /// <param name="code">如果该值小于零，则挂钩过程必须将消息传递给 CallNextHookEx函数而不进一步处理，并且应返回 CallNextHookEx返回的值。</param>
        /// <param name="wParam">当前的消息</param>
        /// <param name="lParam">指向结构的指针。message参数中发送或发布的内容更多关于该结构的信息取决于当前信息的值。</param>
        /// <returns></returns>
        private int keyboardHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            //当前页面不在上层显示时,忽略脱焦页面的按键

            var thisWindow = KeyDetailView.instance;
            if (thisWindow != null)
            {
                if (!thisWindow.IsActive)
                {
                    return 0;
                } 
            }


            if (IsSuccess)
            {
                return 0;
            }

            if (code < 0)
            {
                //you need to call CallNextHookEx without further processing
                //and return the value returned by CallNextHookEx
                return KMHook.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }
            // lParam is read as hook data only after code has been checked to be non-negative.
            var khd = (KMHook.Keyboard_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(KMHook.Keyboard_LL_Hook_Data));
            var n = wParam.ToInt32();
            if (n == KMConstant.WM_KEYDOWN || n == KMConstant.WM_SYSKEYDOWN)// sysKeyDown
            {
            }
            else if (n == KMConstant.WM_KEYUP || n == KMConstant.WM_SYSKEYUP)//sysKeyUp
            {
                var keyName = VKMResources.GetKeyName(khd.vkCode);
                LibCommon.Utils.FLog.d("khd.vkCode:" + khd.vkCode.ToString("X2") + "  KeyName:" + keyName);


                // Names that VKMResources reports as "unknow" are skipped, and the dialog stays
                // open.
                if (keyName.ToLower() == "unknow")
                {
                    //无意义的数据
                    return 0;
                }
                // IsSuccess is set before the mapping is written, so any later hook or report
                // events return early.
                IsSuccess = true;
                KeyDetailView.keyMappingBean.MapData = keyName;
                KeyDetailView.keyMappingBean.MapType = GamepadConfigBean.KeyMapType.Combination;
                KeyDetailView.keyMappingBean.MapKey = keyName;
                KeyDetailView.keyMappingBean.IsMap = true;

                // Example: keyName "A" gives
                // "/Assets/Resources/product/common/keymou/key/A_OFF.svg".
                string mapKeyResources = "/Assets/Resources/product/common/keymou/key/"+ keyName + "_OFF.svg";
                KeyDetailView.keyMappingBean.MapMacroKeyList.Add(mapKeyResources);
                FLog.d(khd.vkCode.ToString("X2") + "mapKeyResources:" + mapKeyResources);

                ProcessKeyPush();


            }
            return 0;
        }

        /// <summary>
        /// 监听鼠标点击事件事件
        /// </summary>
        /// <param name="code">如果该值小于零，则挂钩过程必须将消息传递给 CallNextHookEx函数而不进一步处理，并且应返回 CallNextHookEx返回的值。</param>
        /// <param name="wParam">当前的消息</param>
        /// <param name="lParam">指向结构的指针。message参数中发送或发布的内容更多关于该结构的信息取决于当前信息的值。</param>
        /// <returns></returns>
        private int mouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            // Mouse messages are not processed here; the callback returns 0.
            return 0;
        }
        public static KeyEditViewModel getInstance()
        {
            if (Instance == null)
            {
                Instance = new KeyEditViewModel();
            }
            return Instance;
        }

        /// <summary>
        /// readBuffer must hold at least 10 bytes; bytes 4, 5 and 9 form rows 0, 1 and 2.
        /// KeyIdIndex counts row × 8 + bit, so it runs from 0 to 23. A bit seen set marks its
        /// button as pressed, and a later report with that bit clear captures the button. Example:
        /// bit 4 of byte 4 is set and then cleared, giving KeyIdIndex 4 and MapData "4"; IsMap
        /// stays false if the key being edited is itself 4.
        /// </summary>
        public async void OnReceiveData(byte[] readBuffer)
        {

            if (IsSuccess)
                return;

            if (IsCheckingKey)
            {
                return;
            }

            IsCheckingKey = true;

            // Any failure message is hidden as soon as a report arrives.
            IsShowFailedInfo = false;
            
            if (IsPressed)
            {
                IsCheckingKey = false;
                return;
            } 

            //1.判断2组数据是否一样的
            var isSame = LastBuffer.SequenceEqual(readBuffer);
            if (isSame)
            {
                IsCheckingKey = false;
                return;
            }

            Byte KeyIdIndex = 0;
            byte[] KeyByte = new byte[3];
            KeyByte[0] = readBuffer[4];
            KeyByte[1] = readBuffer[5];
            KeyByte[2] = readBuffer[9];
            for (int byteIndex = 0, gpkIndex = 0; byteIndex < KeyByte.Length; byteIndex++, gpkIndex++)
            {
                byte currentByteData = KeyByte[byteIndex];
                for (int KeyIndex = 0; KeyIndex < gamePadKey.GetLength(1); KeyIndex++, KeyIdIndex++)
                {
                    //判断是否存在
                    if (PushKeyStatus[gpkIndex, KeyIndex] == true)
                    {
                        bool ckeIndexFlag = DataUtils.GetBit(currentByteData, KeyIndex);
                        if (!ckeIndexFlag)
                        {
                            IsSuccess = true;
                            PushKeyStatus[gpkIndex, KeyIndex] = false;



                            KeyDetailView.keyMappingBean.MapType = GamepadConfigBean.KeyMapType.Normal;
                            KeyDetailView.keyMappingBean.MapData = KeyIdIndex.ToString();
                            KeyDetailView.keyMappingBean.MapKey = GamepadKey.GetGamePadKeyName(KeyIdIndex);
                            KeyDetailView.keyMappingBean.IsMap = KeyIdIndex != KeyDetailView.keyMappingBean.KeyId;
                            // Break leaves only the current row; the outer loop still continues
                            // with the remaining bytes.
                            IsPressed = true;
                            break;
                        }
                    }

                    bool flag = DataUtils.GetBit(currentByteData, KeyIndex);
                    if (flag)
                    {


                        if(ExtkeyIds.Contains(KeyIdIndex))
                        
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                               
                            }));
                        }
                        if (PushKeyStatus[gpkIndex, KeyIndex] == false)
                        {
                            PushKeyStatus[gpkIndex, KeyIndex] = true;
                        } 
                    }
                }
            }

            // The dialog closes only after a release has been captured.
            if (IsPressed)
            {
                ProcessKeyPush();
            }

            IsCheckingKey = false;

        }


        /// <summary>
        /// Hides the base Dispose, so calls through a KeyEditViewModel reference do nothing, while
        /// IDisposable.Dispose still maps to the base method because this class does not re-declare
        /// that interface.
        /// </summary>
        public new void Dispose()
        {
            //不进行Dispose
        }

        /// <summary>
        /// Detaches the handler and hook first so no further input arrives, waits 10 ms, then sets
        /// DialogResult and closes the dialog on the UI thread. Any exception from that is logged
        /// and swallowed.
        /// </summary>
        public async void ProcessKeyPush()
        {
            FLog.d("UnSubscribe:3");
            RemoveIDeviceOperateData();
            await Task.Delay(10);//延时一下防止窗体提前关闭
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var window = KeyDetailView.instance;
                if (window != null)
                {
                    try
                    {
                        window.DialogResult = true;
                        window.Close();

                    }
                    catch (Exception ex)
                    {
                        ALiErrLogUtils.SendLogToServer(ex);
                        FLog.LogException(ex);
                    }
                }
                }));



        }

        /// <summary>
        /// Set in InitData to the same static bean that the capture code writes into.
        /// </summary>
        private KeyMappingBean currentKeyMapping;
        public KeyMappingBean CurrentKeyMapping
        {
            get { return currentKeyMapping; }
            set
            {
                if (Equals(currentKeyMapping, value))
                    return;
                currentKeyMapping = value;
                RaisePropertyChanged(nameof(CurrentKeyMapping));
            }
        }

       
    }
}
