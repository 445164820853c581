/*
 * Edits the motion-mapping part of the shared gamepad configuration and lets the user assign its
 * open key, and an optional second key, by pressing a button on the device. The constructor takes
 * the configuration from the shared data store and fills the option lists. InitUIData then maps
 * the stored values onto the selections, key image paths and visibility flags. The property
 * setters and the Add and Sub commands write straight back into CurrentGPConfig.MotionMapping. The
 * setting command registers this object as the receiver of device reports, and OnReceiveData
 * records the first key released, then unregisters it.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class MotionViewModel : KeyDetailViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Product resource folder name, taken from the selected device in InitUIData and put into
        /// every key image path and the background path.
        /// </summary>
        public string resName;
        private DelegateCommand<string> _SettingCommand;
        /// <summary>
        /// Holds "one" while capturing the open key and "two" while capturing the extra key;
        /// OnReceiveData treats any value other than "one" as the extra key.
        /// </summary>
        public string CurrentListenType;
        private DelegateCommand<string> _SubCommand;
        private DelegateCommand<string> _AddCommand;
        private ObservableCollection<MotionTypeDto> _MotionTypeList;
        private int _selectedMotionTypeIndex;
        private MotionTypeDto _selectedMotionType;
        private ObservableCollection<MotionMapTypeDto> _MotionMapTypeList;
        private bool isShowExtButton;
        private ObservableCollection<MotionOpenTypeDto> _MotionOpenTypeList;
        private MotionOpenTypeDto _selectedMotionOpenType;
        private AllConfigBean currentGamepadConfig;
        /// <summary>
        /// Gate checked at the top of OnReceiveData; reports arriving while it is false are dropped
        /// before any key state changes.
        /// </summary>
        public bool IsStartListing = false;
        /// <summary>
        /// Serializes OnReceiveData, so two reports handled at the same time cannot both update
        /// PushKeyStatus or both end the listening session.
        /// </summary>
        public Object lockObject = new object();
        private bool isShowLocalContent;
        private string motionBgPic;

        public MotionViewModel()
        {
            // With no loaded configuration, neither CurrentGPConfig nor the option lists are set
            // and both stay null.
            if (Common.DataManager.UniqueData.GPConfig != null)
            {
                CurrentGPConfig = Common.DataManager.UniqueData.GPConfig.ConfigBean;
                InitData();
            }

        }

        public void InitData()
        {
            // Mode is chosen by index through SelectedMotionTypeIndex, so list order must match
            // Mode values.
            MotionTypeList = new ObservableCollection<MotionTypeDto>(){
                new MotionTypeDto(){ Id = 0, TypeName = StrResources.Sensing_Shoot },
                new MotionTypeDto(){ Id = 1, TypeName = StrResources.Sensing_Racing}
            };
            // The entry with Id 3 is the MapType value that InitUIData checks to show the extra
            // content.
            MotionMapTypeList = new ObservableCollection<MotionMapTypeDto>()
            {
                new MotionMapTypeDto(){ Id = 0, TypeName = StrResources.Close },
                new MotionMapTypeDto(){ Id = 1, TypeName = StrResources.Joystick_Leftjoystick },
                new MotionMapTypeDto(){ Id = 2, TypeName = StrResources.Joystick_Rightjoystick },
                new MotionMapTypeDto(){ Id = 3, TypeName = StrResources.Joystick_Mouse }
            };
            MotionOpenTypeList = new ObservableCollection<MotionOpenTypeDto>(){
                new MotionOpenTypeDto(){ Id = 0, TypeName = StrResources.Sensing_Press },
                new MotionOpenTypeDto(){ Id = 1, TypeName = StrResources.Sensing_Hold}
            };
            InitUIData();
        }

        public void InitUIData()
        {
            // FirstOrDefault leaves the selection null when the stored method has no matching list
            // entry.
            int OpenType = CurrentGPConfig.MotionMapping.OpenMapMethod;
            // Going through the setter also writes the Id back into OpenMapMethod and updates
            // IsShowExtButton.
            SelectedMotionOpenType = MotionOpenTypeList.Where(item => item.Id == OpenType).FirstOrDefault();
            resName = Common.DataManager.UniqueData.SelFDGDeviceInfo.ResName;
            CurrentGPConfig.MotionMapping.OpenKey = Common.Utils.GamepadKey.GetGamePadKeyName(CurrentGPConfig.MotionMapping.OpenKeyId);
            // The key name is placed into a fixed template; for example, resName "R" and key name
            // "K" give "/Assets/Resources/product/R/mapkey/map_K_off.svg".
            string imagePath = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKey}_off.svg";
            CurrentGPConfig.MotionMapping.OpenKeyRes = imagePath;

            CurrentGPConfig.MotionMapping.OpenKeyExt = Common.Utils.GamepadKey.GetGamePadKeyName(CurrentGPConfig.MotionMapping.OpenKeyExtId);
            imagePath = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKeyExt}_off.svg";
            CurrentGPConfig.MotionMapping.OpenKeyExtRes = imagePath;
            // Uses the setter, which raises a change and writes Mode back only when the value
            // differs from the current index.
            SelectedMotionTypeIndex = CurrentGPConfig.MotionMapping.Mode;
            if (CurrentGPConfig.MotionMapping.OpenMapMethod == 0)
            {
                IsShowExtButton = false;
            }
            else if (CurrentGPConfig.MotionMapping.OpenMapMethod == 1)
            {
                IsShowExtButton = true;
            }
            // Only MapType 3 shows the extra content; every other value hides it.
            if (CurrentGPConfig.MotionMapping.MapType == 3)
            {
                IsShowLocalContent = true;
            }
            else { IsShowLocalContent = false; }
            MotionBgPic = "/Assets/Resources/product/" + resName + "/motion_bg.jpg";
        }
        public DelegateCommand<string> SettingCommand
        {
            get => _SettingCommand ?? (_SettingCommand = new DelegateCommand<string>(ExecuteSettingCommand));
        }

        /// <summary>
        /// "0" starts capture of the open key and "1" starts capture of the extra key. Clearing the
        /// image path blanks that slot's picture until a key is captured. Any other argument keeps
        /// the previous listen type but still restarts listening.
        /// </summary>
        public void ExecuteSettingCommand(string type)
        {
            if (type == "0")
            {
                CurrentListenType = "one";
                CurrentGPConfig.MotionMapping.OpenKeyRes = "";
            }
            else if (type == "1")
            {
                CurrentListenType = "two";
                CurrentGPConfig.MotionMapping.OpenKeyExtRes = "";
            }
            // Removing first drops any earlier subscription, so repeated clicks leave only one
            // active registration.
            RemoveIDeviceOperateData();
            SetIDeviceOperateData();
        }

        public DelegateCommand<string> SubCommand
        {
            get => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        }

        /// <summary>
        /// Argument "0" to "3" selects Sensity, Zero, SensX or SensY. Each value goes down only
        /// while it is above zero, so the integer values stop at 0.
        /// </summary>
        private void ExecuteSubCommand(string param)
        {
            if (param == "0")
            {
                if (CurrentGPConfig.MotionMapping.Sensity > 0)
                {
                    CurrentGPConfig.MotionMapping.Sensity -= 1;
                }
            }
            else if (param == "1")
            {
                if (CurrentGPConfig.MotionMapping.Zero > 0)
                {
                    CurrentGPConfig.MotionMapping.Zero -= 1;
                }
            }
            else if (param == "2")
            {
                if (CurrentGPConfig.MotionMapping.SensX > 0)
                {
                    // Subtraction is done in double and rounded to two decimals before the cast
                    // back to float. For example, 0.30 becomes 0.29 rather than a value with a
                    // long fraction.
                    CurrentGPConfig.MotionMapping.SensX = (float)Math.Round(CurrentGPConfig.MotionMapping.SensX - 0.01, 2);
                }
            }
            else if (param == "3")
            {
                if (CurrentGPConfig.MotionMapping.SensY > 0)
                {
                    CurrentGPConfig.MotionMapping.SensY = (float)Math.Round(CurrentGPConfig.MotionMapping.SensY - 0.01, 2);
                }
            }
        }

        public DelegateCommand<string> AddCommand
        {
            get => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));
        }

        /// <summary>
        /// Argument "0" to "3" selects the same four values as SubCommand. The check runs before
        /// the increment, so Sensity and Zero can reach exactly 100. SensX and SensY go up by 0.01
        /// while they are below 10.
        /// </summary>
        private void ExecuteAddCommand(string param)
        {

            if (param == "0")
            {
                if (CurrentGPConfig.MotionMapping.Sensity < 100)
                {
                    CurrentGPConfig.MotionMapping.Sensity += 1;
                }
            }
            else if (param == "1")
            {
                if (CurrentGPConfig.MotionMapping.Zero < 100)
                {
                    CurrentGPConfig.MotionMapping.Zero += 1;
                }
            }
            else if (param == "2")
            {
                if (CurrentGPConfig.MotionMapping.SensX < 10)
                {
                    // Unlike the Sub path, the sum is cast to float without rounding.
                    CurrentGPConfig.MotionMapping.SensX = (float)(CurrentGPConfig.MotionMapping.SensX + 0.01);
                }
            }
            else if (param == "3")
            {
                if (CurrentGPConfig.MotionMapping.SensY < 10)
                {
                    CurrentGPConfig.MotionMapping.SensY = (float)(CurrentGPConfig.MotionMapping.SensY + 0.01);
                }
            }
        }

        /// <summary>
        /// Raises the gate before registering this object and subscribing, so the first report
        /// delivered is already accepted.
        /// </summary>
        public void SetIDeviceOperateData()
        {
            IsStartListing = true;
            setIDeviceOperateData(this);
            SetSubscribe();
        }

        public void RemoveIDeviceOperateData()
        {
            // Lowering the gate first makes any report still arriving during unsubscription return
            // early.
            IsStartListing = false;
            FLog.d("UnSubscribe:5");
            UnSubscribe();
            setIDeviceOperateData(null);
        }

        /// <summary>
        /// Reads bytes 4, 5 and 9 of the report, so the buffer needs at least ten bytes. Each bit
        /// is a key. A key is captured when its bit goes from set to clear, so a key counts only
        /// after it is pressed and released.
        /// </summary>
        public void OnReceiveData(byte[] readBuffer)
        {
            FLog.d("IsStartListing:" + IsStartListing.ToString());
            if (!IsStartListing)
            {
                return;
            }
            lock (lockObject)
            {
                bool sk = false;
                // Runs across all three bytes instead of restarting per byte. While scanning, byte
                // i and bit k give id i times the row width plus k; with a width of 8, byte 1 bit
                // 2 is id 10.
                byte KeyIdIndex = 0;
                byte key_byte_value;
                byte[] keyArray = new byte[] { readBuffer[4], readBuffer[5], readBuffer[9] };
                for (int i = 0, j = 0; i < keyArray.Length; i++, j++)
                {
                    key_byte_value = keyArray[i];
                    // The bit count per byte comes from the width of gamePadKey. PushKeyStatus is
                    // indexed by the same byte and bit position, and j always equals i.
                    for (int k = 0; k < gamePadKey.GetLength(1); k++, KeyIdIndex++)
                    {
                        // PushKeyStatus remembers which bits were set in earlier reports, so the
                        // release can be seen in a later report.
                        if (PushKeyStatus[j, k])
                        {
                            if (!DataUtils.GetBit(key_byte_value, k))
                            {
                                PushKeyStatus[j, k] = false;
                                // The configuration is bound to the UI, so it is updated on the
                                // dispatcher thread. Invoke blocks until the update is done, so
                                // KeyIdIndex still holds the released key's id.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (CurrentListenType == "one")
                                    {
                                        CurrentGPConfig.MotionMapping.OpenKeyId = KeyIdIndex;
                                        CurrentGPConfig.MotionMapping.OpenKey = Common.Utils.GamepadKey.GetGamePadKeyName(KeyIdIndex);
                                        string imagePath = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKey}_off.svg";
                                        CurrentGPConfig.MotionMapping.OpenKeyRes = imagePath;
                                    }
                                    else
                                    {
                                        CurrentGPConfig.MotionMapping.OpenKeyExtId = KeyIdIndex;
                                        CurrentGPConfig.MotionMapping.OpenKeyExt = Common.Utils.GamepadKey.GetGamePadKeyName(KeyIdIndex);
                                        string imagePath = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKeyExt}_off.svg";
                                        CurrentGPConfig.MotionMapping.OpenKeyExtRes = imagePath;
                                    }
                                });
                                sk = true;
                                // Stops scanning the current byte once a release has been
                                // recorded.
                                break;
                            }
                        }
                        else
                        {
                            if (DataUtils.GetBit(key_byte_value, k))
                            {
                                if (!PushKeyStatus[j, k])
                                {
                                    PushKeyStatus[j, k] = true;
                                }
                            }
                        }
                    }
                }
                // After a capture, listening ends and the registration is removed, so later
                // presses do not overwrite the chosen key.
                if (sk)
                {
                    RemoveIDeviceOperateData();
                }
            }
        }


        public ObservableCollection<MotionTypeDto> MotionTypeList
        {
            get
            {
                return _MotionTypeList;
            }
            set
            {
                if (Equals(_MotionTypeList, value))
                    return;
                _MotionTypeList = value;
                RaisePropertyChanged(nameof(MotionTypeList));
            }
        }

        /// <summary>
        /// Index into MotionTypeList, also written to MotionMapping.Mode; the same field is written
        /// by SelectedMotionType.
        /// </summary>
        public int SelectedMotionTypeIndex
        {
            get
            {
                return _selectedMotionTypeIndex;
            }
            set
            {
                if (_selectedMotionTypeIndex == value)
                    return;


                _selectedMotionTypeIndex = value;
                RaisePropertyChanged(nameof(SelectedMotionTypeIndex));
                CurrentGPConfig.MotionMapping.Mode = _selectedMotionTypeIndex;
            }
        }

        public MotionTypeDto SelectedMotionType
        {
            get
            {
                return _selectedMotionType;
            }
            set
            {
                if (Equals(_selectedMotionType, value))
                    return;
                _selectedMotionType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMotionType)));
                // Uses the Id of the chosen entry, so list order does not matter on this path.
                CurrentGPConfig.MotionMapping.Mode = _selectedMotionType.Id;
            }
        }

        public ObservableCollection<MotionMapTypeDto> MotionMapTypeList
        {
            get
            {
                return _MotionMapTypeList;
            }
            set
            {
                if (Equals(_MotionMapTypeList, value))
                    return;
                _MotionMapTypeList = value;
                RaisePropertyChanged(nameof(MotionMapTypeList));
            }
        }
        public bool IsShowExtButton
        {
            get
            {
                return isShowExtButton;
            }
            set
            {
                if (isShowExtButton == value) return;
                isShowExtButton = value;
                RaisePropertyChanged(nameof(IsShowExtButton));
            }
        }
        public ObservableCollection<MotionOpenTypeDto> MotionOpenTypeList
        {
            get
            {
                return _MotionOpenTypeList;
            }
            set
            {
                if (Equals(_MotionOpenTypeList, value))
                    return;
                _MotionOpenTypeList = value;
                RaisePropertyChanged(nameof(MotionOpenTypeList));
            }
        }

        /// <summary>
        /// The selection also decides whether the second key button shows: Id 1 shows it, Id 0
        /// hides it, and other Ids leave it unchanged.
        /// </summary>
        public MotionOpenTypeDto SelectedMotionOpenType
        {
            get
            {
                return _selectedMotionOpenType;
            }
            set
            {
                if (Equals(_selectedMotionOpenType, value))
                    return;
                _selectedMotionOpenType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMotionOpenType)));
                CurrentGPConfig.MotionMapping.OpenMapMethod = _selectedMotionOpenType.Id;
                if (CurrentGPConfig.MotionMapping.OpenMapMethod == 0)
                {
                    IsShowExtButton = false;
                }
                else if (CurrentGPConfig.MotionMapping.OpenMapMethod == 1)
                {
                    IsShowExtButton = true;
                }
            }
        }

        /// <summary>
        /// A new configuration also raises change notices for the three command properties, so
        /// bindings read them again along with the configuration.
        /// </summary>
        public AllConfigBean CurrentGPConfig
        {
            get
            {
                return currentGamepadConfig;
            }
            set
            {
                if (Equals(currentGamepadConfig, value))
                    return;
                currentGamepadConfig = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SettingCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                RaisePropertyChanged(nameof(CurrentGPConfig));
            }
        }


        public bool IsShowLocalContent
        {
            get
            {
                return isShowLocalContent;
            }
            set
            {
                if (isShowLocalContent == value) return;
                isShowLocalContent = value;
                RaisePropertyChanged(nameof(IsShowLocalContent));
            }
        }

        public string MotionBgPic
        {
            get
            {
                return motionBgPic;
            }
            set
            {
                // Ordinal comparison, so only an exact character match skips the change notice.
                if (String.Equals(motionBgPic, value, StringComparison.Ordinal)) return;
                motionBgPic = value;
                RaisePropertyChanged(nameof(MotionBgPic));
            }

        }
    }
}
