/*
 * Runs the motion-sensing settings page of a gamepad config. It reads the motion mapping from the
 * shared config, offers option lists for mode, map target and activation method, and steps
 * sensitivity values within fixed bounds. The constructor loads data only when a shared config
 * exists; InitData builds the option lists, then InitUIData, which needs them, derives selections,
 * key icon paths and visibility flags from the stored mapping. To bind an activation key,
 * SettingCommand picks one of two key slots and starts listening; OnReceiveData finds a
 * pressed-then-released button, writes it into that slot on the UI thread and stops listening.
 */
using Prism.Commands;
using LibCommon.Utils;
using System.Collections.ObjectModel;
using LibCommon.Model.GamepadConfigBean;
using System.Linq;
using TorsaRa.Common.Utils;
using System;
using System.Windows;
using TorsaRa.Common.DataManager;
using TorsaRa.Assets.Localization.Language;

namespace TorsaRa.ViewModels.GamePad.Config
{
    internal class MotionViewModel : KeyDetailViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Without a shared config the view model stays empty: CurrentGPConfig is null and no
        /// option lists are built, so the commands would fail if invoked.
        /// </summary>
        public MotionViewModel()
        {
            if (UniqueData.GPConfig != null)
            {
                CurrentGPConfig = UniqueData.GPConfig.ConfigBean;
                InitData();
            }
        }

        public static MotionViewModel instance;

        public static MotionViewModel GetInstance()
        {
            return instance;
        }

        public string resName;

        DelegateCommand<string> _SettingCommand;

        public DelegateCommand<string> SettingCommand
        {
            get => _SettingCommand ?? (_SettingCommand = new DelegateCommand<string>(ExecuteSettingCommand));
        }

        /// <summary>
        /// Holds "one" for the OpenKey slot or "two" for the OpenKeyExt slot; OnReceiveData writes
        /// to OpenKey only for "one" and to the ext slot otherwise.
        /// </summary>
        public string CurrentListenType;

        /// <summary>
        /// "0" targets the primary activation key and "1" the extra one, and the slot's icon path
        /// is cleared until a new key arrives. Any other value leaves CurrentListenType as it was
        /// but still restarts listening. Unregistering before registering again restarts listening
        /// from a cleared flag and subscription, even if a capture was already pending.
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
            RemoveIDeviceOperateData();
            SetIDeviceOperateData();
        }

        #region 开关调节

        DelegateCommand<string> _SubCommand;

        public DelegateCommand<string> SubCommand
        {
            get => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));
        }

        /// <summary>
        /// Parameters map to fields: "0" Sensity, "1" Zero, "2" SensX, "3" SensY. Integer fields
        /// stop at 0. The float fields step by 0.01 and are rounded to two decimals so float error
        /// does not build up; for example 0.3f minus 0.01 computes as about 0.28999 and is stored
        /// as 0.29.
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
        #endregion

        #region 开关调节

        DelegateCommand<string> _AddCommand;

        public DelegateCommand<string> AddCommand
        {
            get => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));
        }

        /// <summary>
        /// Mirror of ExecuteSubCommand: Sensity and Zero stop at 100, and SensX and SensY stop at
        /// 10. The check comes before the step, so 9.99 still rises to 10.00 and then stops.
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
                    CurrentGPConfig.MotionMapping.SensX = (float)Math.Round(CurrentGPConfig.MotionMapping.SensX + 0.01, 2);
                }
            }
            else if (param == "3")
            {
                if (CurrentGPConfig.MotionMapping.SensY < 10)
                {
                    CurrentGPConfig.MotionMapping.SensY = (float)Math.Round(CurrentGPConfig.MotionMapping.SensY + 0.01, 2);
                }
            }
        }
        #endregion

        private ObservableCollection<MotionTypeDto> _MotionTypeList;

        public ObservableCollection<MotionTypeDto> MotionTypeList
        {
            get { return _MotionTypeList; }
            set
            {
                if (Equals(_MotionTypeList, value)) return;

                _MotionTypeList = value;
                RaisePropertyChanged();
            }
        }

        private int _selectedMotionTypeIndex;

        /// <summary>
        /// The index is written straight into MotionMapping.Mode, so positions in MotionTypeList
        /// must match mode ids (0 and 1 in InitData).
        /// </summary>
        public int SelectedMotionTypeIndex
        {
            get
            {
                return _selectedMotionTypeIndex;
            }
            set
            {
                if (_selectedMotionTypeIndex == value) return;
                _selectedMotionTypeIndex = value;
                RaisePropertyChanged();
                CurrentGPConfig.MotionMapping.Mode = _selectedMotionTypeIndex;
            }
        }

        private MotionTypeDto _selectedMotionType;

        /// <summary>
        /// Writes the same Mode field as SelectedMotionTypeIndex, taking the id from the chosen
        /// item.
        /// </summary>
        public MotionTypeDto SelectedMotionType
        {
            get { return _selectedMotionType; }
            set
            {
                if (Equals(_selectedMotionType, value)) return;
                _selectedMotionType = value;
                OnPropertyChanged(nameof(SelectedMotionType));
                CurrentGPConfig.MotionMapping.Mode = _selectedMotionType.Id;
            }
        }

        private ObservableCollection<MotionMapTypeDto> _MotionMapTypeList;

        public ObservableCollection<MotionMapTypeDto> MotionMapTypeList
        {
            get { return _MotionMapTypeList; }
            set
            {
                if (Equals(_MotionMapTypeList, value)) return;

                _MotionMapTypeList = value;
                RaisePropertyChanged();
            }
        }

        private bool isShowExtButton;

        public bool IsShowExtButton
        {
            get { return isShowExtButton; }
            set
            {
                if (isShowExtButton == value) return;
                isShowExtButton = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<MotionOpenTypeDto> _MotionOpenTypeList;

        public ObservableCollection<MotionOpenTypeDto> MotionOpenTypeList
        {
            get { return _MotionOpenTypeList; }
            set
            {
                if (Equals(_MotionOpenTypeList, value)) return;

                _MotionOpenTypeList = value;
                RaisePropertyChanged();
            }
        }

        private MotionOpenTypeDto _selectedMotionOpenType;

        /// <summary>
        /// Copies the id into OpenMapMethod. Id 0 hides the extra key button and id 1 shows it; any
        /// other id leaves visibility unchanged.
        /// </summary>
        public MotionOpenTypeDto SelectedMotionOpenType
        {
            get { return _selectedMotionOpenType; }
            set
            {
                if (Equals(_selectedMotionOpenType, value)) return;
                _selectedMotionOpenType = value;
                OnPropertyChanged(nameof(SelectedMotionOpenType));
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

        private AllConfigBean currentGamepadConfig;

        /// <summary>
        /// Besides notifying itself, the setter notifies the three command properties so bindings
        /// read them again against the new config.
        /// </summary>
        public AllConfigBean CurrentGPConfig
        {
            get { return currentGamepadConfig; }
            set
            {
                if (Equals(currentGamepadConfig, value)) return;

                currentGamepadConfig = value;

                OnPropertyChanged(nameof(SettingCommand));
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The ids in each list are the values stored in the config fields; MapType 3, the mouse
        /// entry, is the one InitUIData checks. The lists must exist before InitUIData runs,
        /// because it looks up the open-type selection in MotionOpenTypeList.
        /// </summary>
        public void InitData()
        {
            MotionTypeList = new ObservableCollection<MotionTypeDto>()
            {
                new MotionTypeDto()
                {
                    Id = 0,
                    TypeName = StrResources.Sensing_Shoot,
                },
                new MotionTypeDto()
                {
                    Id = 1,
                    TypeName = StrResources.Sensing_Racing,
                },
            };

            MotionMapTypeList = new ObservableCollection<MotionMapTypeDto>()
            {
                new MotionMapTypeDto()
                {
                    Id = 0,
                    TypeName = StrResources.Close,
                },
                new MotionMapTypeDto()
                {
                    Id = 1,
                    TypeName = StrResources.Joystick_Leftjoystick,
                },
                new MotionMapTypeDto()
                {
                    Id = 2,
                    TypeName = StrResources.Joystick_Rightjoystick,
                },
                new MotionMapTypeDto()
                {
                    Id = 3,
                    TypeName = StrResources.Joystick_Mouse,
                },
            };

            MotionOpenTypeList = new ObservableCollection<MotionOpenTypeDto>()
            {
                new MotionOpenTypeDto()
                {
                    Id = 0,
                    TypeName = StrResources.Sensing_Press,
                },
                new MotionOpenTypeDto()
                {
                    Id = 1,
                    TypeName = StrResources.Sensing_Hold,
                },
            };

            InitUIData();
        }

        /// <summary>
        /// If OpenMapMethod matches no list id, FirstOrDefault returns null; while the selection is
        /// still null, the setter's Equals check returns early, so nothing is written back.
        /// </summary>
        public void InitUIData()
        {
            int openType = CurrentGPConfig.MotionMapping.OpenMapMethod;
            SelectedMotionOpenType = MotionOpenTypeList.FirstOrDefault(item => item.Id == openType);

            // Icon paths are built from the selected device's resource name and the key name, e.g.
            // resName r and key name k give /Assets/Resources/product/r/mapkey/map_k_off.svg.
            resName = UniqueData.SelFDGDeviceInfo.ResName;

            CurrentGPConfig.MotionMapping.OpenKey = GamepadKey.GetGamePadKeyName(CurrentGPConfig.MotionMapping.OpenKeyId);
            var open = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKey}_off.svg";
            CurrentGPConfig.MotionMapping.OpenKeyRes = open;

            CurrentGPConfig.MotionMapping.OpenKeyExt = GamepadKey.GetGamePadKeyName(CurrentGPConfig.MotionMapping.OpenKeyExtId);
            var openExt = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKeyExt}_off.svg";
            CurrentGPConfig.MotionMapping.OpenKeyExtRes = openExt;

            SelectedMotionTypeIndex = CurrentGPConfig.MotionMapping.Mode;

            // Visibility is set here as well, because the SelectedMotionOpenType setter skips its
            // own update when the selection equals the current one.
            if (CurrentGPConfig.MotionMapping.OpenMapMethod == 0)
            {
                IsShowExtButton = false;
            }
            else if (CurrentGPConfig.MotionMapping.OpenMapMethod == 1)
            {
                IsShowExtButton = true;
            }

            if (CurrentGPConfig.MotionMapping.MapType == 3)
            {
                IsShowLocalContent = true;
            }
            else
            {
                IsShowLocalContent = false;
            }
            MotionBgPic = "/Assets/Resources/product/" + resName + "/motion_bg.jpg";
        }

        /// <summary>
        /// Gate read by OnReceiveData; reports arriving while it is false are ignored.
        /// </summary>
        public bool IsStartListing = false;

        public void SetIDeviceOperateData()
        {
            // The flag is raised before registering, so a report delivered as soon as the
            // subscription is active is not dropped.
            IsStartListing = true;
            setIDeviceOperateData(this);
            SetSubscribe();
        }

        public void RemoveIDeviceOperateData()
        {
            // The flag drops first, so reports that arrive while unsubscribing are already
            // ignored.
            IsStartListing = false;
            FLog.d("UnSubscribe:5");
            UnSubscribe();
            setIDeviceOperateData(null);
        }

        public object lockObject = new object();
        /// <summary>
        /// Expects a report of at least ten bytes, since bytes 4, 5 and 9 are read. The lock keeps
        /// concurrent reports from interleaving their updates to PushKeyStatus.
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
                var isOver = false;
                byte KeyIdIndex = 0;
                var rowIndex = 0;
                // The three bytes form rows of the key grid and each bit is one key. KeyIdIndex
                // counts across rows, so with 8 columns, bit 2 of byte 5 (row 1) gives key id
                // 1*8+2 = 10.
                foreach (var value in new byte[] { readBuffer[4], readBuffer[5], readBuffer[9] })
                {
                    for (var j = 0; j < gamePadKey.GetLength(1); j++, KeyIdIndex++)
                    {
                        // A key counts only on release: its bit was seen set in an earlier report
                        // (PushKeyStatus true) and is clear now. A button already held when
                        // listening starts must be released and pressed again to be recognised.
                        if (PushKeyStatus[rowIndex, j])
                        {
                            if (!DataUtils.GetBit(value, j))
                            {
                                PushKeyStatus[rowIndex, j] = false;
                                // Config fields are bound to the view, so they are updated on the
                                // UI thread. Invoke is synchronous, so the lambda reads KeyIdIndex
                                // before the loop changes it.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (CurrentListenType == "one")
                                    {
                                        CurrentGPConfig.MotionMapping.OpenKeyId = KeyIdIndex;
                                        CurrentGPConfig.MotionMapping.OpenKey = GamepadKey.GetGamePadKeyName(KeyIdIndex);
                                        var open = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKey}_off.svg";
                                        CurrentGPConfig.MotionMapping.OpenKeyRes = open;
                                    }
                                    else
                                    {
                                        CurrentGPConfig.MotionMapping.OpenKeyExtId = KeyIdIndex;
                                        CurrentGPConfig.MotionMapping.OpenKeyExt = GamepadKey.GetGamePadKeyName(KeyIdIndex);
                                        var openExt = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentGPConfig.MotionMapping.OpenKeyExt}_off.svg";
                                        CurrentGPConfig.MotionMapping.OpenKeyExtRes = openExt;
                                    }
                                });

                                isOver = true;
                                // Leaves only the current row's loop; the remaining rows are still
                                // scanned before listening stops.
                                break;
                            }
                        }
                        // Records presses so a later report with the bit cleared can be seen as a
                        // release.
                        if (DataUtils.GetBit(value, j))
                        {
                            if (!PushKeyStatus[rowIndex, j])
                            {
                                PushKeyStatus[rowIndex, j] = true;
                            }
                        }
                    }
                    rowIndex++;
                }
                if (isOver)
                {
                    // Stops listening once a key has been captured, so later button presses do not
                    // overwrite the chosen slot.
                    RemoveIDeviceOperateData();
                }
            }
        }

        private bool isShowLocalContent;

        /// <summary>
        /// Set by InitUIData when MapType is 3.
        /// </summary>
        public bool IsShowLocalContent
        {
            get { return isShowLocalContent; }
            set
            {
                if (isShowLocalContent == value) return;
                isShowLocalContent = value;
                RaisePropertyChanged();
            }
        }

        private string motionBgPic;

        /// <summary>
        /// Set by InitUIData to the selected device's motion background image path.
        /// </summary>
        public string MotionBgPic
        {
            get { return motionBgPic; }
            set
            {
                if (string.Equals(motionBgPic, value, StringComparison.Ordinal)) return;
                motionBgPic = value;
                RaisePropertyChanged();
            }
        }
    }
}
