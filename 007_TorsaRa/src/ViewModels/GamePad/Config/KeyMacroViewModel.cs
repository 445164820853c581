/*
 * Runs the key-macro editor. It loads the stored macros, records a new macro from live gamepad
 * reports, lets single steps be inserted, re-keyed, deleted or confirmed, and saves the chosen
 * macro to disk and onto the key being mapped. Reports arrive through OnReceiveData: in recording
 * mode (ListenType 0) bit changes become press steps with intervals and durations, and in key-edit
 * mode (ListenType 1) they replace the selected step's key. SetIDeviceOperateData and the
 * SetDeviceOperateDataListen methods start listening, and RemoveIDeviceOperateData stops it and
 * resets the timing arrays through ClearStatus. Every command edits the shared OneMacroKeys, and
 * MacroRecordEndProcess and UpdateTotalTime close the open durations after recording.
 */
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// The constructor stores itself in the static Instance, and getInstance builds a new object
    /// only when Instance is still null. As an IDeviceOperateData it receives report buffers
    /// whenever it has passed itself to setIDeviceOperateData.
    /// </summary>
    internal class KeyMacroViewModel : KeyDetailViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Floor for a step's Duration, in the units of DataUtils.GetCurrentTime differences.
        /// MacroRecordEndProcess raises any shorter duration to this value, and a freshly inserted
        /// placeholder step starts with it.
        /// </summary>
        private const int MinDurationTimes = 24;
        private static KeyMacroViewModel Instance;

        #region 宏联动逻辑代码

        /// <summary>
        /// Static, so it is shared by every instance. It holds the start time of the most recently
        /// recorded press, and the next press takes its Interval as the distance from this value.
        /// ClearStatus resets it to zero.
        /// </summary>
        private static long LastPushKeyStartTimes;
        /// <summary>
        /// Pressed flag per [keyByte row, bit]. A 0→1 bit change with the flag clear records a new
        /// press, and a 1→0 change with the flag set records that press's release.
        /// </summary>
        private bool[,] MacroPushKeyStatus = new bool[8, 8];
        /// <summary>
        /// Press start time per [row, bit]. On release, the elapsed time since this value becomes
        /// the step's Duration.
        /// </summary>
        private long[,] MacroPushKeyStartTimes = new long[8, 8];
        /// <summary>
        /// Press start time per mapped key id rather than per bit, with 255 slots.
        /// MacroRecordEndProcess reads it to close steps whose release was never seen.
        /// </summary>
        private long[] MacroPushKeyIdStartTimes = new long[255];
        /// <summary>
        /// The ListStep index each held key created, so its release writes Duration to the right
        /// step even after later presses have added more steps.
        /// </summary>
        private int[,] MacroPushKeyStep = new int[8, 8];
        private string resName;
        /// <summary>
        /// Index the next recorded press will get. ExecuteAddMacroItemCommand sets it to the insert
        /// position, and clearing, creating or selecting a macro resets it to 0.
        /// </summary>
        private int CurrentStep; //当前是宏的第几步
        private bool _isShowV31ConfigBox;


        /// <summary>
        /// Gates OnReceiveData and the joystick decoding. SetIDeviceOperateData only subscribes
        /// while this is false, so it must be cleared first (RemoveIDeviceOperateData or
        /// ClearStatus) before listening can be restarted that way.
        /// </summary>
        private bool IsListen = false;

        /// <summary>
        /// 0 means record presses into the macro and 1 means rewrite the selected step's key.
        /// ClearStatus puts it back to 0.
        /// </summary>
        public int ListenType = 0;
        /// <summary>
        /// Time of the first press after a reset. Zero means no press has been seen yet.
        /// </summary>
        public long StartTime = 0L;

        public long lastPopTime = 0L;
        public bool isChecking = false;

        /// <summary>
        /// Counts incoming reports so that only every tenth one is processed. ClearStatus resets
        /// it.
        /// </summary>
        public int receiveTime = 0;

        //抬起记时时间
        public long MacroFullEndTime;

        public bool IsShowV31ConfigBox
        {
            get { return _isShowV31ConfigBox; }
            set
            {
                if (_isShowV31ConfigBox == value)
                    return;

                _isShowV31ConfigBox = value;
                this.RaisePropertyChanged("IsShowV31ConfigBox");
            }
        }

        public object lockObj = new object();
        public bool IsOneKeyFinshed = false;
        /// <summary>
        /// Last direction sector (0–7) of each stick. -1 means the stick was inside the inner
        /// radius on the previous report. Both values are reset whenever listening stops.
        /// </summary>
        public int lastModelL = -1;
        public int lastModelR = -1;
        private int _SingMaxMacroActionNum;
        public bool IsAllowAutoScroll = true;

        public bool IsInsert = false;
        /// <summary>
        /// Upper bound for both a recorded Interval and a recorded Duration. A longer gap or hold
        /// is stored as 8000.
        /// </summary>
        private static int MaxIntervalTime = 8000;

        public bool IsInsertSuccess = false;

        /// <summary>
        /// While true, OnReceiveData ignores every report so that ExecuteClearMacroCommand can
        /// empty the list without new steps arriving.
        /// </summary>
        private bool IsClearing = false;

        /// <summary>
        /// Index where the next recorded key goes instead of being appended. -1 means append.
        /// Presses at a position above 0 reset it to -1.
        /// </summary>
        public int InsertPos = -1;
        /// <summary>
        /// Re-entrancy guard: a call made while a previous MacroRecordEndProcess is still running
        /// returns at once.
        /// </summary>
        public bool IsMacroRecordEndProcess = false;

        //自动滑动到最下端

        private bool isAutoScrollEnabled = true;

        #endregion

        private DelegateCommand<string> _AddMacroItemCommand;
        private DelegateCommand<MacroNewActionBean> _MacroItemSettingCommand;
        private DelegateCommand _CancleAddMacroItemCmd;
        private DelegateCommand<MacroNewActionBean> _keyClickCmd;
        public string tmpSelResStr;
        private DelegateCommand<OneMacroNewBean> _ModifyConfigNameCmd;
        private DelegateCommand<OneMacroNewBean> _TogglePopupModifyConfigCmd;
        private DelegateCommand<OneMacroNewBean> _SaveConfigNameCmd;
        private DelegateCommand<OneMacroNewBean> _CopyConfigNameCmd;
        private DelegateCommand<OneMacroNewBean> _DelConfigNameCmd;
        private double _DelConfigOpacity;
        private DelegateCommand<MacroNewActionBean> _deleteMacItemCmd;
        private DelegateCommand<MacroNewActionBean> _ConfirmMacItemCmd;
        private bool _IsShowDeleted;
        private bool _IsShowCancle;
        private DelegateCommand _durationLostFocusCmd;
        private DelegateCommand _macroButtonCommand;
        private DelegateCommand _saveMacroCmd;
        private DelegateCommand _ClearMacroCommand;
        private DelegateCommand _AddMacro;
        private DelegateCommand _ImportMacroCommand;
        private DelegateCommand _CreateMacroCommand;
        private DelegateCommand<OneMacroNewBean> _SelMacroCmd;
        private MacroNewActionBean _selMacroItem;
        private MacroNewActionBean _addMacroItem;
        private DelegateCommand<string> _changeTimesCmd;
        private ObservableCollection<MacroTriggerDto> _MacroTriggerTypeList;
        private MacroTriggerDto _selectedMacroTriggerType;
        private int _cycleInterval;
        private ObservableCollection<OneMacroNewBean> macroList;
        private Dictionary<int, MacroNewActionBean> keyDics;
        private OneMacroNewBean oneMacroKeys;
        private ObservableCollection<MacroNewBean> macroKeys;
        private bool _isElementVisible;
        private MacroItemEditType _macroItemEditType;
        private int _MacroItemEditId;

        /// <summary>
        /// InitData must run first, because CheckDelConfigEnable reads the MacroList that it always
        /// fills.
        /// </summary>
        public KeyMacroViewModel()
        {
            Instance = this;
            InitData();
            SingMaxMacroActionNum = GlbConstant.SingleMacMaxActionNum;

            CheckDelConfigEnable();
            IsShowV31ConfigBox = GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);
        }

        /// <summary>
        /// Builds the three trigger choices and takes the trigger type and cycle interval from the
        /// key's current macro. It then loads the stored macros and picks the one bound to the key,
        /// falling back to the first macro. When none are stored, it adds an empty default macro.
        /// </summary>
        public void InitData()
        {
            MacroTriggerTypeList = new ObservableCollection<MacroTriggerDto>
            {
                new MacroTriggerDto
                    {Id = 1, TypeName = Assets.Localization.Language.StrResources.Macro_trigger1},
                new MacroTriggerDto
                    {Id = 2, TypeName = Assets.Localization.Language.StrResources.Macro_trigger2},
                new MacroTriggerDto
                    {Id = 3, TypeName = Assets.Localization.Language.StrResources.Macro_trigger3},
            };

            // A stored TriggerType of 0 counts as "not set" and selects trigger 1, as does a key
            // with no macro at all.
            int MacroTypeId = 1;
            if (KeyDetailView.keyMappingBean.OneMacroNewAction != null)
            {
                if (KeyDetailView.keyMappingBean.OneMacroNewAction.TriggerType == 0)
                {
                    MacroTypeId = 1;
                }
                else
                {
                    MacroTypeId = KeyDetailView.keyMappingBean.OneMacroNewAction.TriggerType;
                }

                // Assigning through the property clamps the value to 0–2500 and copies it back
                // into OneMacroKeys.
                CycleInterval = KeyDetailView.keyMappingBean.OneMacroNewAction.CycleInterval;
            }
            resName = UniqueData.SelFDGDeviceInfo.ResName;

            SelectedMacroTriggerType =
                MacroTriggerTypeList.FirstOrDefault(item => item.Id == MacroTypeId);


            IsAutoScrollEnabled = true;

            MacroList = MacroUtils.ReadLocalMacroList();
            if (MacroList.Count > 0)
            {
                int localId = 0;
                if (KeyDetailView.keyMappingBean.OneMacroNewAction != null)
                {
                    localId = KeyDetailView.keyMappingBean.OneMacroNewAction.LocalMacroId;
                }

                // A non-negative LocalMacroId selects by local id. A negative one looks the macro
                // up by GPID instead. A key without a macro keeps localId at 0 and so matches a
                // macro whose LocalMacroId is 0.
                if (localId >= 0)
                {
                    OneMacroKeys = MacroList.FirstOrDefault(t => t.LocalMacroId == localId);
                }
                else
                {
                    OneMacroKeys = MacroList.FirstOrDefault(t =>
                        t.GPID == KeyDetailView.keyMappingBean.OneMacroNewAction.GPID);
                    UpdateUIKey();
                }
            }
            else
            {
                // 给一个默认的空数据
                if (MacroList.Count == 0)
                {
                    // Placeholder macro bound to the current key id with an empty step list, so
                    // the editor always has something to record into.
                    OneMacroKeys = new OneMacroNewBean
                    {
                        Btn = KeyDetailView.keyMappingBean.KeyId,
                        BtnNum = 0,
                        Name = Assets.Localization.Language.StrResources.Key_Macro_Default_Name,
                        ListStep = new ObservableCollection<MacroNewActionBean>()
                    };
                    MacroList.Add(OneMacroKeys);
                }
            }

            // If the lookup matched nothing, the first stored macro is shown instead.
            if (OneMacroKeys == null)
            {
                OneMacroKeys = MacroList.FirstOrDefault();
            }

            // Normalises first-step flags, key names and images of the chosen macro, and drops an
            // "M6" step.
            UpdateUIKey();
        }

        public static KeyMacroViewModel getInstance()
        {
            if (Instance == null)
            {
                Instance = new KeyMacroViewModel();
            }

            return Instance;
        }

        /// <summary>
        /// Queues start-of-listening on the UI thread. It only subscribes when not yet listening
        /// and when there is no macro, no stored macro, or the selected macro has no steps. A macro
        /// that already has steps is left without a subscription.
        /// </summary>
        public void SetIDeviceOperateData()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                FLog.d("SetIDeviceOperateData IsListen" + IsListen);
                if (!IsListen)
                {
                    IsListen = true;
                    // 当前还未设置
                    if (OneMacroKeys == null)
                    {
                        setIDeviceOperateData(this);
                        OneMacroKeys?.ListStep.Clear();
                        // SetSubscribe runs 100 ms later on a pool thread, after the step list has
                        // been cleared.
                        Task.Delay(100).ContinueWith(t =>
                        {
                            SetSubscribe();
                            FLog.d("SetIDeviceOperateData 1:IsListen" + IsListen);
                        });
                    }
                    else
                    {
                        if (MacroList.Count == 0 || OneMacroKeys.ListStep.Count == 0)
                        {
                            setIDeviceOperateData(this);
                            OneMacroKeys.ListStep.Clear();
                            Task.Delay(100).ContinueWith(t =>
                            {
                                SetSubscribe();
                                FLog.d("SetIDeviceOperateData 2:IsListen" + IsListen);
                            });
                        }
                    }

                    FLog.d("IsListen1:" + IsListen);
                }
            }));


            // Runs right away on the calling thread, before the queued dispatcher work, so the
            // next press starts a new StartTime.
            StartTime = 0L;
        }

        /// <summary>
        /// 录制宏，开始监听
        /// </summary>
        public void SetDeviceOperateDataListen()
        {
            ListenType = 0;
            setIDeviceOperateData(this);
            SetSubscribe();
            IsListen = true;
        }

        /// <summary>
        /// 宏编辑，按键监听
        /// </summary>
        public void SetDeviceOperateDataListenKeyEdit()
        {
            ListenType = 1;
            setIDeviceOperateData(this);
            SetSubscribe();
            IsListen = true;
        }

        /// <summary>
        /// Stops listening. ClearStatus resets flags and timing arrays, the sticks fall back to
        /// "centered", and the device handler is detached.
        /// </summary>
        public void RemoveIDeviceOperateData()
        {
            ClearStatus();
            IsListen = false;
            lastModelL = -1;
            lastModelR = -1;
            FLog.d("RemoveIDeviceOperateData:IsListen:" + IsListen);
            // ClearStatus has already replaced these arrays with new ones, so this clears the
            // fresh array.
            Array.Clear(MacroPushKeyStatus, 0, MacroPushKeyStatus.Length);
            FLog.d("UnSubscribe:4");
            UnSubscribe();
            setIDeviceOperateData(null);
            FLog.d("IsListen2:" + IsListen);
        }

        public int SingMaxMacroActionNum
        {
            get => _SingMaxMacroActionNum;
            set
            {
                if (_SingMaxMacroActionNum == value)
                {
                    return;
                }

                _SingMaxMacroActionNum = value;
                RaisePropertyChanged("SingMaxMacroActionNum");
            }
        }

        /// <summary>
        /// Processes one device report in recording mode. A set bit whose key is not yet held adds
        /// a step; a cleared bit whose key is held writes the elapsed time into that step's
        /// Duration. Reports are dropped while clearing, when not listening, on nine of every ten
        /// calls, when equal to the previous buffer, without a macro, or while an earlier report is
        /// still running.
        /// </summary>
        public void OnReceiveData(byte[] readBuffer)
        {
            if (IsClearing)
            {
                return;
            }

            if (!IsListen)
            {
                return;
            }

            // Example: calls 1 to 9 return here, call 10 resets the counter to 0 and goes on, and
            // the next nine return again.
            receiveTime++;

            if (receiveTime < 10)
            {
                return;
            }

            receiveTime = 0;

            // Only a change against the last processed buffer can add or close a step. LastBuffer
            // is updated only at the end of a full pass.
            if (LastBuffer.SequenceEqual(readBuffer))
            {
                return;
            }


            if (OneMacroKeys == null)
            {
                return;
            }

            // isChecking stays true for the whole pass. It keeps overlapping calls out and is
            // cleared in the last line.
            if (isChecking)
            {
                return;
            }

            // Key-edit mode runs the same decoding but only re-keys SelMacroItem.
            if (ListenType == 1)
            {
                OnReceiveDataKeyEdit(readBuffer);
                return;
            }

            IsOneKeyFinshed = false;

            isChecking = true;
            byte keyIndex = 0;
            byte data;



            // 数组前2位
            var keyByte = new byte[8]
            {
                readBuffer[4],
                readBuffer[5],
                readBuffer[9],
                0, //后面的默认为0
                0,
                0,
                0,
                0,
            };
            // Rows 4–7 of keyByte hold the stick directions decoded from readBuffer[0..3]. Without
            // joystick macro support they stay 0, so stick moves never record.
            if (GamePadVersionUtils.IsSupportJoystickMacro(UniqueData.SelFDGDeviceInfo))
            {
                var dirData = getJoystaticDirectionDataFromAndroid(readBuffer);

                keyByte[4] = dirData[0];
                keyByte[5] = dirData[1];
                keyByte[6] = dirData[2];
                keyByte[7] = dirData[3];
                FLog.d("Joystick KeyByte:" + DataUtils.ByteToHexString(keyByte));
            }


            // gpkIndex equals i and is the row index into the 8×8 press arrays.
            int gpkIndex = 0;
            for (int i = 0; i < keyByte.Length; i++, gpkIndex++)
            {
                // Once the step count reaches half of SingMaxMacroActionNum (each step counts as a
                // press and a release) and step 31 already has a Duration, recording is finished.
                // Open durations are closed at the current time, and listening stops before any
                // further bit is read.
                if (OneMacroKeys.ListStep.Count >= SingMaxMacroActionNum / 2 && OneMacroKeys.ListStep[31].Duration > 0)
                {
                    FLog.d("RemoveIDeviceOperateData:2:" + OneMacroKeys.ListStep.Count);
                    MacroFullEndTime = DataUtils.GetCurrentTime();
                    MacroRecordEndProcess();
                    RemoveIDeviceOperateData();
                    ClearStatus();
                    break;
                }

                data = keyByte[i];

                // keyIndex keeps counting across both loops, so each bit of keyByte gets its own
                // running number in row order. That number selects the key name, the mapped key id
                // and the EventType.
                for (int key = 0; key < gamePadKey.GetLength(1); key++, keyIndex++)
                {
                    // 记录结束
                    if (MacroPushKeyStatus[gpkIndex, key])
                    {
                        // Release of a held key: the bit is now clear while MacroPushKeyStatus
                        // still marks it pressed.
                        if (!DataUtils.GetBit(data, key))
                        {
                            IsOneKeyFinshed = true;
                            FLog.d("IsOneKeyFinshed1:" + IsOneKeyFinshed);
                            MacroPushKeyStatus[gpkIndex, key] = false;
                            lastPopTime = DataUtils.GetCurrentTime();
                            int tmpStep = MacroPushKeyStep[gpkIndex, key];
                            long startTimes = MacroPushKeyStartTimes[gpkIndex, key];


                            //如果是插入，则插入到位置等于插入的位置
                            //插入不为空，且小于总个数
                            //有可能插入的步数较多，把插入的位置才找出来，这个过程中，已经减去前置的自动时间间隔
                            //因此直接赋值给插入的位置列尾，不管这个过程是否较长时间
                            if (InsertPos >= 0 && InsertPos < SingMaxMacroActionNum / 2)
                            {
                                // While inserting, the Duration goes to the step at InsertPos
                                // rather than to the step index noted at press time. Example: a
                                // press at 1000 released at 1350 stores 350, and a 10 000-unit
                                // hold stores 8000.
                                try
                                {
                                    if ((DataUtils.GetCurrentTime() - startTimes) > MaxIntervalTime)
                                    {
                                        OneMacroKeys.ListStep[InsertPos].Duration = MaxIntervalTime;
                                    }
                                    else
                                    {
                                        OneMacroKeys.ListStep[InsertPos]
                                            .Duration = (int)(DataUtils.GetCurrentTime() - startTimes);
                                    }
                                }
                                catch (Exception e)
                                {
                                    FLog.LogException(e);
                                    ALiErrLogUtils.SendLogToServer(e);
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Same clamp to MaxIntervalTime as above. It writes the step
                                    // index saved when this key was pressed.
                                    if ((DataUtils.GetCurrentTime() - startTimes) > MaxIntervalTime)
                                    {
                                        OneMacroKeys.ListStep[tmpStep].Duration = MaxIntervalTime;
                                    }
                                    else
                                    {
                                        OneMacroKeys.ListStep[tmpStep]
                                            .Duration = (int)(DataUtils.GetCurrentTime() - startTimes);
                                    }
                                }
                                catch (Exception e)
                                {
                                    FLog.LogException(e);
                                    ALiErrLogUtils.SendLogToServer(e);

                                    // If the write failed but the index is in range, the step gets
                                    // the maximum duration so it is not left at 0.
                                    if (tmpStep < OneMacroKeys.ListStep.Count && tmpStep >= 0)
                                    {
                                        OneMacroKeys.ListStep[tmpStep].Duration = MaxIntervalTime;
                                    }
                                }
                            }


                            // Recomputes TotalTime now that a step has a Duration.
                            UpdateTotalTime();


                            if (IsInsert)
                            {
                                IsInsertSuccess = true;
                            }
                        }
                    }

                    // 开始记录
                    if (DataUtils.GetBit(data, key))
                    {
                        // Keys in ExtkeyIds cannot be recorded. They only show an error and get no
                        // press state.
                        if (ExtkeyIds.Contains(keyIndex))
                        {
                            //扩展键
                            ShowError("扩展键不支持宏录制");
                        }
                        else
                        {
                            if (StartTime == 0L)
                            {
                                StartTime = DataUtils.GetCurrentTime();
                            }

                            // Only the first report with the bit set starts a step. Later reports
                            // with the key still held change nothing.
                            if (!MacroPushKeyStatus[gpkIndex, key])
                            {
                                IsOneKeyFinshed = true;
                                FLog.d("IsOneKeyFinshed2:" + IsOneKeyFinshed);
                                MacroPushKeyStatus[gpkIndex, key] = true;
                                MacroPushKeyStartTimes[gpkIndex, key] = DataUtils.GetCurrentTime();
                                MacroPushKeyStep[gpkIndex, key] = CurrentStep;
                                int intervalTime = 0;

                                // Interval is the gap since the previous recorded press, capped at
                                // MaxIntervalTime. Example: previous press at 2000 and this one at
                                // 2300 give 300. The first step of an empty list, or the step at
                                // index 0, gets 0.
                                if (OneMacroKeys.ListStep.Count > 0)
                                {
                                    if (MacroPushKeyStartTimes[gpkIndex, key] -
                                        LastPushKeyStartTimes >
                                        MaxIntervalTime)
                                    {
                                        intervalTime = MaxIntervalTime;
                                    }
                                    else
                                    {
                                        intervalTime = Convert.ToInt32(MacroPushKeyStartTimes[gpkIndex, key]
                                                                       - LastPushKeyStartTimes);
                                    }

                                    if (CurrentStep == 0)
                                    {
                                        intervalTime = 0;
                                    }
                                }
                                else
                                {
                                    intervalTime = 0;
                                }

                                int CurrentKeyId = keyIndex;
                                var EventType = 1;


                                // Bit numbers inside KeyIdDic's range are translated to the stored
                                // key id. Beyond it, the bit number itself is used.
                                if (keyIndex < GamepadKey.KeyIdDic.Length)
                                {
                                    CurrentKeyId = GamepadKey.KeyIdDic[keyIndex];
                                }


                                // This slot is indexed by the mapped id, so two bits mapping to
                                // the same id share one start time.
                                MacroPushKeyIdStartTimes[CurrentKeyId] = DataUtils.GetCurrentTime();

                                // Running bit numbers 32–47 are tagged EventType 2 and 48–63
                                // EventType 3. The same numbers are used in MacroRecordEndProcess
                                // and ExecuteSaveMacroCommand to pick joystick steps.
                                if (keyIndex >= 32 && keyIndex <= 47)
                                {
                                    EventType = 2;
                                }
                                else if (keyIndex >= 48 && keyIndex <= 63)
                                {
                                    EventType = 3;
                                }


                                string keyName = GamepadKey.GetGamePadKeyName(keyIndex);
                                string showRes =
                                    $"/Assets/Resources/images/key/key/{keyName}_off.png";
                                string showOnRes =
                                    $"/Assets/Resources/images/key/key/{keyName}_on.png";

                                // Rows 4 and up are stick directions, whose images live under the
                                // common product folder.
                                if (i >= 4)
                                {
                                    showRes =
                                        $"/Assets/Resources/product/common/key/{keyName}_off.png";
                                    showOnRes =
                                        $"/Assets/Resources/product/common/key/{keyName}_on.png";
                                }

                                // Synchronous UI-thread call, because ListStep is bound to the
                                // view and is changed here.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // No step is added once the list is at its limit or InsertPos
                                    // points past it.
                                    if (OneMacroKeys.ListStep.Count < (SingMaxMacroActionNum / 2) &&
                                        InsertPos < (SingMaxMacroActionNum / 2))
                                    {
                                        // Insert at the top: the former first step loses its
                                        // first-step flags, and the placeholder from
                                        // ExecuteAddMacroItemCommand takes the key with a zero
                                        // interval.
                                        if (InsertPos == 0)
                                        {
                                            //当前添加只能是InsertPos==0
                                            if (OneMacroKeys.ListStep.Count > 0)
                                            {
                                                OneMacroKeys.ListStep[0].IsFirst = false;
                                                OneMacroKeys.ListStep[0].IsNotFirst = true;
                                            }

                                            if (AddMacroItem != null)
                                            {
                                                // Listening stops after this one key, so a single
                                                // insert captures exactly one key.
                                                IsListen = false;
                                                AddMacroItem.Btn = CurrentKeyId;
                                                AddMacroItem.Duration = 0;
                                                AddMacroItem.Interval = 0;
                                                AddMacroItem.State = 1;
                                                AddMacroItem.EventType = EventType;
                                                AddMacroItem.IsFirst = true;
                                                AddMacroItem.IsNotFirst = false;
                                                AddMacroItem.KeyName = keyName;
                                                AddMacroItem.ShowRes = showOnRes;
                                                AddMacroItem.SelShowRes = showRes;
                                            }

                                            MacroItemEditType = MacroItemEditType.Modify;
                                            IsInsertSuccess = true;
                                            SelMacroItem = AddMacroItem;


                                            OneMacroKeys.ListStep = OneMacroKeys.ListStep;
                                        }
                                        else if (InsertPos > 0 && OneMacroKeys.ListStep.Count > 0 &&
                                                 InsertPos <= OneMacroKeys.ListStep.Count)
                                        {
                                            // Insert inside the list fills the placeholder with a
                                            // 100 interval. Its first-step flags follow
                                            // CurrentStep, which was set to InsertPos.
                                            if (AddMacroItem != null)
                                            {
                                                IsListen = false;
                                                AddMacroItem.Btn = CurrentKeyId;
                                                AddMacroItem.Duration = 0;
                                                AddMacroItem.Interval = 100;
                                                AddMacroItem.State = 1;
                                                AddMacroItem.EventType = EventType;
                                                AddMacroItem.IsFirst = CurrentStep == 0;
                                                AddMacroItem.IsNotFirst = CurrentStep != 0;
                                                AddMacroItem.KeyName = keyName;
                                                AddMacroItem.ShowRes = showOnRes;
                                                AddMacroItem.SelShowRes = showRes;
                                            }

                                            MacroItemEditType = MacroItemEditType.Modify;

                                            SelMacroItem = AddMacroItem;
                                            IsInsertSuccess = true;
                                        }
                                        else
                                        {
                                            // Plain append. The first step of an empty list always
                                            // gets a zero interval.
                                            if (OneMacroKeys.ListStep.Count == 0)
                                            {
                                                intervalTime = 0;
                                            }

                                            // Appended steps use ShowRes for the off image and
                                            // SelShowRes for the on image. A filled placeholder
                                            // holds them the other way round until
                                            // ExecuteConfirmMacItemCmd swaps them.
                                            OneMacroKeys.ListStep.Add(new MacroNewActionBean
                                            {
                                                Btn = CurrentKeyId,
                                                Duration = 0,
                                                Interval = intervalTime,
                                                State = 1,
                                                EventType = EventType,
                                                IsFirst = CurrentStep == 0,
                                                IsNotFirst = CurrentStep != 0,
                                                KeyName = keyName,
                                                ShowRes = showRes,
                                                SelShowRes = showOnRes
                                            });
                                        }

                                        // Base for the next press's Interval.
                                        LastPushKeyStartTimes = MacroPushKeyStartTimes[gpkIndex, key];

                                        // Each step counts as two actions, a press and a release.
                                        // Example: 5 steps give TotalActionNum 10.
                                        OneMacroKeys.TotalActionNum = OneMacroKeys.ListStep.Count * 2;
                                        CurrentStep++;

                                        // Only positions above 0 are cleared after use. InsertPos
                                        // 0 stays set.
                                        if (InsertPos > 0)
                                        {
                                            InsertPos = -1;
                                        }
                                    }
                                }));
                            }
                        }
                    }
                }
            }


            // A finished insert that saw a key event in this pass stops listening, so no further
            // steps are recorded after the inserted one.
            if (IsInsertSuccess)
            {
                if (IsOneKeyFinshed && IsInsert)
                {
                    IsListen = false;
                    FLog.d($"IsInsertSuccess:{IsInsertSuccess} IsOneKeyFinshed: {IsOneKeyFinshed}");
                    RemoveIDeviceOperateData();
                    IsInsertSuccess = false;
                    IsOneKeyFinshed = false;
                }
            }

            // Stored only after a full pass. Early returns leave the previous buffer in place.
            LastBuffer = readBuffer;

            isChecking = false;
        }

        /// <summary>
        /// Key-edit pass: every set bit re-keys SelMacroItem with that key's id, name, images and
        /// EventType. When several bits are set, the last one in row order wins. Listening stops as
        /// soon as a set bit is found, but the scan of this report runs to the end.
        /// </summary>
        public void OnReceiveDataKeyEdit(byte[] readBuffer)
        {
            IsOneKeyFinshed = false;

            isChecking = true;
            byte keyIndex = 0;
            byte data;


            // 数组前2位
            var keyByte = new byte[8]
            {
                readBuffer[4],
                readBuffer[5],
                readBuffer[9],
                0, //后面的默认为0
                0,
                0,
                0,
                0,
            };
            if (GamePadVersionUtils.IsSupportJoystickMacro(UniqueData.SelFDGDeviceInfo))
            {
                var dirData = getJoystaticDirectionDataFromAndroid(readBuffer);

                keyByte[4] = dirData[0];
                keyByte[5] = dirData[1];
                keyByte[6] = dirData[2];
                keyByte[7] = dirData[3];
                FLog.d("Joystick KeyByte:" + DataUtils.ByteToHexString(keyByte));
            }


            int gpkIndex = 0;
            for (int i = 0; i < keyByte.Length; i++, gpkIndex++)
            {
                data = keyByte[i];

                for (int key = 0; key < gamePadKey.GetLength(1); key++, keyIndex++)
                {
                    if (DataUtils.GetBit(data, key) && SelMacroItem != null)
                    {
                        RemoveIDeviceOperateData();
                        // Unlike recording, this indexes KeyIdDic directly with no range check.
                        SelMacroItem.Btn = GamepadKey.KeyIdDic[keyIndex];
                        string keyName = GamepadKey.GetGamePadKeyName(keyIndex);
                        SelMacroItem.KeyName = keyName;
                        string showRes = $"/Assets/Resources/images/key/key/{keyName}_off.png";
                        string showOnRes = $"/Assets/Resources/images/key/key/{keyName}_on.png";

                        if (i >= 4)
                        {
                            showRes =
                                $"/Assets/Resources/product/common/key/{keyName}_off.png";
                            showOnRes =
                                $"/Assets/Resources/product/common/key/{keyName}_on.png";
                        }

                        // Both image slots get the on image to show the step as selected.
                        // tmpSelResStr keeps the off image so a later add or confirm can restore
                        // it.
                        SelMacroItem.ShowRes = showOnRes;
                        SelMacroItem.SelShowRes = showOnRes;
                        tmpSelResStr = showRes;

                        // EventType follows the stick name lists: left-stick names give 2,
                        // right-stick names give 3, and any other key gives 1.
                        if (GamepadKey.LeftJoyKeyNames.Contains(SelMacroItem.KeyName))
                        {
                            SelMacroItem.EventType = 2;
                        }
                        else if (GamepadKey.RightJoyKeyNames.Contains(SelMacroItem.KeyName))
                        {
                            SelMacroItem.EventType = 3;
                        }
                        else
                        {
                            SelMacroItem.EventType = 1;
                        }
                    }
                }
            }

            if (IsInsert)
            {
                if (IsOneKeyFinshed && ListenType == 1)
                {
                    FLog.d("OnReceiveDataKeyEdit RemoveIDeviceOperateData");
                    RemoveIDeviceOperateData();
                }
            }

            LastBuffer = readBuffer;

            isChecking = false;
        }

        /// <summary>
        /// Finishes a recording. Steps still at Duration 0 get MacroFullEndTime minus their key's
        /// press start, and every duration is raised to at least MinDurationTimes. Example: end at
        /// 5000 with a press at 4990 gives 10, stored as 24.
        /// </summary>
        public void MacroRecordEndProcess()
        {
            if (IsMacroRecordEndProcess)
            {
                return;
            }

            IsMacroRecordEndProcess = true;

            // Index of the last joystick step. It starts at Count, so with no joystick step no
            // index matches below.
            var lastJoyStickIndex = OneMacroKeys.ListStep.Count;
            for (int i = OneMacroKeys.ListStep.Count - 1; i >= 0; i--)
            {
                if (OneMacroKeys.ListStep[i].EventType == 2 || OneMacroKeys.ListStep[i].EventType == 3)
                {
                    lastJoyStickIndex = i;
                    break;
                }
            }

            FLog.d("lastJoyStickIndex:" + lastJoyStickIndex);
            var index = 0;
            foreach (var item in OneMacroKeys.ListStep)
            {
                if (item != null)
                {
                    if (item.Duration == 0)
                    {
                        // The press start is looked up by key id, so a key pressed twice keeps
                        // only the later start.
                        item.Duration = (int)(MacroFullEndTime - MacroPushKeyIdStartTimes[item.Btn]);
                        if (item.Duration < MinDurationTimes)
                        {
                            item.Duration = MinDurationTimes;
                        }

                        long times = MacroFullEndTime - MacroPushKeyIdStartTimes[item.Btn];
                        FLog.d(
                            $"Index{index}___ID:{item.Btn}___MacroFullEndTime - StartTime:{times}");
                    }
                    else
                    {
                        if (item.Duration < MinDurationTimes)
                        {
                            item.Duration = MinDurationTimes;
                        }
                    }
                }

                //最后一个摇杆，如果被Map进这个列表，则给它赋值为M6的按键值
                if (index == lastJoyStickIndex)
                {
                    // Only the last joystick step gets key id 160; earlier joystick steps keep
                    // their own ids.
                    if (item.EventType > 1 && item.Btn != 160)
                    {
                        item.Btn = 160;
                    }
                }

                index++;
            }

            // The guard is cleared again at the end, so a later call runs in full.
            IsMacroRecordEndProcess = false;
        }


        /// <summary>
        /// Turns the two stick axes in readBuffer[0..3] into four key-style bytes. Bytes 0 and 2
        /// carry one bit for the left and right stick's direction sector, and bytes 1 and 3 set bit
        /// 0 when a stick returns inside the inner radius. A direction bit appears only on the
        /// report where the sector changes. While the stick stays in one sector the byte is 0,
        /// which OnReceiveData reads as a release.
        /// </summary>
        public byte[] getJoystaticDirectionDataFromAndroid(byte[] readBuffer)
        {
            byte[] keyData = new byte[4];

            // When not listening, all four bytes stay zero and the stick memory is left unchanged.
            if (!IsListen)
            {
                return keyData;
            }

            double directionDegree = 0;

            double directionDegreeR = 0;

            double angelR = 0;
            double angelL = 0;

            // Radius below which a stick counts as centered. Axis bytes are centered on 128, so
            // the radius can reach about 181 in a corner.
            double innnerL = 110;
            double innnerR = 110;
            int ButtonPadLeft = readBuffer[0];
            int ButtonPadUp = readBuffer[1];

            int ButtonPadRight = readBuffer[2];

            int ButtonPadDown = readBuffer[3];


            FLog.d("readBuffer:" + DataUtils.ByteToHexString(readBuffer));


            // X becomes raw-128, and Y becomes 128-raw, so a low raw Y value points up (positive).
            ButtonPadLeft = (ButtonPadLeft - 128);
            ButtonPadUp = -ButtonPadUp + 128;

            ButtonPadRight = (ButtonPadRight - 128);
            ButtonPadDown = -ButtonPadDown + 128;

            // Example: raw left stick (238,128) gives x=110, y=0 and a radius of 110, which is on
            // the ring.
            double LXY = Math.Sqrt(ButtonPadLeft * ButtonPadLeft + ButtonPadUp * ButtonPadUp);

            double RXRY = Math.Sqrt(ButtonPadRight * ButtonPadRight + ButtonPadDown * ButtonPadDown);

            FLog.d("LRadio:" + LXY);


            if (LXY >= innnerL)
            {
                //L的外圈

                angelL = Math.Atan2(ButtonPadUp, ButtonPadLeft);
                // Atan2 gives −180..180 degrees, and negative results are shifted to 0..360.
                // Example: −90 becomes 270.
                directionDegree = angelL * 180 / Math.PI;
                if (directionDegree < 0)
                {
                    directionDegree = 360 + directionDegree;
                }


                // 上1 右上2 右3 右下4 下5 左下6 左7 左上8
                int ModelL =
                    (((int)(Math.Floor((directionDegree + 180) / 45)) + 3) % 8);


                FLog.d("ModeL:" + ModelL);


                // Sector is floor((deg+180)/45)+3 modulo 8, in 45-degree slices starting at 0.
                // Examples: 90° gives 1, 10° gives 7, 50° gives 0. Bits are written only on a
                // sector change, so each new direction reads as a fresh press.
                if (lastModelL != ModelL)
                {
                    keyData[0] = 0;

                    if (ModelL == 0)
                    {
                        keyData[0] |= 0b0000_0001;
                    }
                    else if (ModelL == 1)
                    {
                        keyData[0] |= 0b1000_0000;
                    }
                    else if (ModelL == 2)
                    {
                        keyData[0] |= 0b0100_0000;
                    }
                    else if (ModelL == 3)
                    {
                        keyData[0] |= 0b0010_0000;
                    }
                    else if (ModelL == 4)
                    {
                        keyData[0] |= 0b0001_0000;
                    }
                    else if (ModelL == 5)
                    {
                        keyData[0] |= 0b0000_1000;
                    }
                    else if (ModelL == 6)
                    {
                        keyData[0] |= 0b0000_0100;
                    }
                    else if (ModelL == 7)
                    {
                        keyData[0] |= 0b0000_0010;
                    }

                    FLog.d("ModelL:" + ModelL);
                }


                lastModelL = ModelL;
            }
            else
            {
                FLog.d("lastModelL 1:" + lastModelL);
                // Coming back inside the radius from the ring sets the byte-1 flag once. If the
                // stick was already centered, nothing is set.
                if (lastModelL >= 0)
                {
                    keyData[0] = 0;
                    keyData[1] |= 0b0000_0001; //Lock
                }

                lastModelL = -1;
                // 端点，全为0
            }

            FLog.d("lastModelL 2:" + lastModelL);


            // The right stick repeats the same ring test and sector formula with readBuffer[2] and
            // [3], writing bytes 2 and 3.
            if (RXRY >= innnerR)
            {
                //R的外圈
                angelR = Math.Atan2(ButtonPadDown, ButtonPadRight);
                directionDegreeR = angelR * 180 / Math.PI;
                if (directionDegreeR < 0)
                {
                    directionDegreeR = 360 + directionDegreeR;
                }


                // 上1 右上2 右3 右下4 下5 左下6 左7 左上8
                int ModeR =
                    (((int)(Math.Floor((directionDegreeR + 180) / 45)) + 3) % 8);

                if (lastModelR != ModeR)
                {
                    keyData[2] = 0;

                    if (ModeR == 0)
                    {
                        keyData[2] |= 0b0000_0001;
                    }
                    else if (ModeR == 1)
                    {
                        keyData[2] |= 0b1000_0000;
                    }
                    else if (ModeR == 2)
                    {
                        keyData[2] |= 0b0100_0000;
                    }
                    else if (ModeR == 3)
                    {
                        keyData[2] |= 0b0010_0000;
                    }
                    else if (ModeR == 4)
                    {
                        keyData[2] |= 0b0001_0000;
                    }
                    else if (ModeR == 5)
                    {
                        keyData[2] |= 0b0000_1000;
                    }
                    else if (ModeR == 6)
                    {
                        keyData[2] |= 0b0000_0100;
                    }
                    else if (ModeR == 7)
                    {
                        keyData[2] |= 0b0000_0010;
                    }

                    FLog.d("ModeR:" + ModeR);
                }


                lastModelR = ModeR;
            }

            else
            {
                // Same one-shot flag for the right stick, in byte 3.
                if (lastModelR >= 0)
                {
                    keyData[2] = 0;

                    keyData[3] |= 0b0000_0001; //Lock
                }

                lastModelR = -1;
                // 端点，全为0
            }


            return keyData;
        }



        public DelegateCommand<string> AddMacroItemCommand => _AddMacroItemCommand ??
                                                              (_AddMacroItemCommand =
                                                                  new DelegateCommand<string>(
                                                                      ExecuteAddMacroItemCommand));


        /// <summary>
        /// Inserts an empty placeholder step above ("up") or below ("down") the selected step and
        /// starts recording in insert mode. The next pressed key fills the placeholder in
        /// OnReceiveData. Any other direction leaves InsertPos unchanged.
        /// </summary>
        private void ExecuteAddMacroItemCommand(string direction)
        {
            IsInsertSuccess = false;
            IsOneKeyFinshed = false;
            FLog.d("IsInsertSuccess:" + IsInsertSuccess);
            MacroItemEditType = MacroItemEditType.Add;
            // Example: with the selected step at index 2, "up" inserts at 2 and "down" at 3.
            var index = OneMacroKeys.ListStep.IndexOf(SelMacroItem);
            if (direction == "up")
            {
                InsertPos = index;
            }
            else if (direction == "down")
            {
                InsertPos = ++index;
            }

            //归原
            if (SelMacroItem != null)
            {
                // Puts back the off image that ExecuteKeyClickCmd or key edit saved for the
                // previously selected step.
                SelMacroItem.ShowRes = tmpSelResStr;
            }

            //添加一个None
            string showRes = $"/Assets/Resources/product/common/key/null_key.png";

            // Btn -1 marks the step as not yet assigned. ExecuteConfirmMacItemCmd removes it if it
            // is still -1.
            AddMacroItem = new MacroNewActionBean
            {
                Btn = -1,
                Duration = MinDurationTimes,
                Interval = 100,
                State = 1,
                EventType = 1,
                IsFirst = false,
                IsNotFirst = true,
                KeyName = "",
                ShowRes = showRes,
                SelShowRes = showRes,
            };

            OneMacroKeys.ListStep.Insert(InsertPos, AddMacroItem);
            // The recorded press then takes its first-step flags from the insert position.
            CurrentStep = InsertPos;


            // Auto-scroll is turned off so the list does not jump to the end while a middle
            // position is being filled.
            IsAllowAutoScroll = false;
            IsAutoScrollEnabled = false;
            IsInsert = true;
            SetDeviceOperateDataListen();
            IsShowDeleted = false;
        }

        #region 单个按键设置命令

        /// <summary>
        /// 单个按键设置命令
        /// </summary>
        public DelegateCommand<MacroNewActionBean> MacroItemSettingCommand => _MacroItemSettingCommand ??
                                                                              (_MacroItemSettingCommand =
                                                                                  new DelegateCommand<
                                                                                      MacroNewActionBean>(
                                                                                      ExecuteMacroItemSettingCommand));

        /// <summary>
        /// Switches listening to key-edit mode for the selected step and blanks its images until a
        /// key is pressed. The obj argument is not read.
        /// </summary>
        public void ExecuteMacroItemSettingCommand(MacroNewActionBean obj)
        {
            SetDeviceOperateDataListenKeyEdit();

            if (SelMacroItem != null)
            {
                SelMacroItem.SelShowRes = "";
                SelMacroItem.ShowRes = "";
            }
        }

        #endregion

        #region 添加按键取消命令

        /// <summary>
        /// 添加按键取消命令
        /// </summary>
        public DelegateCommand CancleAddMacroItemCmd => _CancleAddMacroItemCmd ??
                                                        (_CancleAddMacroItemCmd =
                                                            new DelegateCommand(ExecuteCancleAddMacroItemCmd));

        /// <summary>
        /// Drops the pending placeholder, re-normalises the list, leaves insert mode, stops
        /// listening and recomputes the total time.
        /// </summary>
        public void ExecuteCancleAddMacroItemCmd()
        {
            SelMacroItem = null;
            if (AddMacroItem != null)
            {
                OneMacroKeys.ListStep.Remove(AddMacroItem);
            }

            UpdateUIKey();

            InsertPos = -1;
            RemoveIDeviceOperateData();
            UpdateTotalTime();
        }

        #endregion

        #region 单个按键点击命令

        /// <summary>
        /// 单个按键点击命令
        /// </summary>
        public DelegateCommand<MacroNewActionBean> KeyClickCmd => _keyClickCmd ??
                                                                  (_keyClickCmd =
                                                                      new DelegateCommand<MacroNewActionBean>(
                                                                          ExecuteKeyClickCmd));

        /// <summary>
        /// Moves the selection to obj. The old selection's image goes back to off by replacing the
        /// last "on" in its path, so ".../A_on.png" becomes ".../A_off.png". The new step's off
        /// path is saved in tmpSelResStr, and then every "off" in it becomes "on".
        /// </summary>
        public void ExecuteKeyClickCmd(MacroNewActionBean obj)
        {
            if (obj == null)
            {
                return;
            }

            if (SelMacroItem != null)
            {
                int index = SelMacroItem.ShowRes.LastIndexOf("on");
                if (index != -1)
                {
                    string str = SelMacroItem.ShowRes.Substring(0, index) + "off" +
                                 SelMacroItem.ShowRes.Substring(index + 2);
                    SelMacroItem.ShowRes = str;
                }
            }

            SelMacroItem = obj;
            MacroItemEditType = MacroItemEditType.Modify;
            tmpSelResStr = SelMacroItem.ShowRes;
            SelMacroItem.ShowRes = SelMacroItem?.ShowRes.Replace("off", "on");
        }

        #endregion

        #region 修改配置名称命令

        /// <summary>
        /// 修改配置名称命令
        /// </summary>
        public DelegateCommand<OneMacroNewBean> ModifyConfigNameCmd => _ModifyConfigNameCmd ??
                                                                       (_ModifyConfigNameCmd =
                                                                           new DelegateCommand<OneMacroNewBean>(
                                                                               ExecuteModifyConfigNameCmd));

        /// <summary>
        /// Opens the name box for editing: it is made writable, the save button is shown, the other
        /// buttons are hidden, and the view's select-all and focus callbacks run when they are set.
        /// </summary>
        private void ExecuteModifyConfigNameCmd(OneMacroNewBean oneMacro)
        {
            if (oneMacro != null)
            {
                oneMacro.IsReadOnlyConfigName = false;
                oneMacro.IsCheckedToggleButton = false;
                oneMacro.IsShowConfigNameBox = false;
                oneMacro.IsShowSaveButton = true;
                oneMacro.IsShowOperatButton = false;
                oneMacro.SelectAllAction?.Invoke();
                oneMacro.FocusAction?.Invoke();
                oneMacro.IsFocusConfigNameTextBox = true;
            }
        }

        #endregion

        #region TogglePopupModifyConfigCmd

        /// <summary>
        /// 修改名称popup关闭，获取名称TextBox焦点丢失命令
        /// </summary>
        public DelegateCommand<OneMacroNewBean> TogglePopupModifyConfigCmd => _TogglePopupModifyConfigCmd ??
                                                                              (_TogglePopupModifyConfigCmd =
                                                                                  new DelegateCommand<OneMacroNewBean>(
                                                                                      ExecuteTogglePopupModifyConfigCmd));

        /// <summary>
        /// Leaves edit mode without saving; a null argument is ignored.
        /// </summary>
        private void ExecuteTogglePopupModifyConfigCmd(OneMacroNewBean oneMacro)
        {
            if (oneMacro == null)
            {
                return;
            }

            oneMacro.IsReadOnlyConfigName = true;
            oneMacro.IsShowSaveButton = false;
        }

        #endregion

        #region 保存配置名称命令

        /// <summary>
        /// 保存配置名称命令
        /// </summary>
        public DelegateCommand<OneMacroNewBean> SaveConfigNameCmd => _SaveConfigNameCmd ??
                                                                     (_SaveConfigNameCmd =
                                                                         new DelegateCommand<OneMacroNewBean>(
                                                                             ExecuteSaveConfigNameCmd));

        /// <summary>
        /// Restores the read-only layout and renames the stored macro to its current Name.
        /// </summary>
        private void ExecuteSaveConfigNameCmd(OneMacroNewBean oneMacro)
        {
            oneMacro.IsShowSaveButton = false;
            oneMacro.IsReadOnlyConfigName = true;
            oneMacro.IsShowOperatButton = true;
            MacroUtils.RenameMacro(oneMacro, oneMacro.Name);
        }

        #endregion

        #region 复制配置名称命令

        /// <summary>
        /// 复制配置名称命令
        /// </summary>
        public DelegateCommand<OneMacroNewBean> CopyConfigNameCmd => _CopyConfigNameCmd ??
                                                                     (_CopyConfigNameCmd =
                                                                         new DelegateCommand<OneMacroNewBean>(
                                                                             ExecuteCopyConfigNameCmd));

        /// <summary>
        /// Adds a stored copy of the macro to the list and updates the delete button's look.
        /// </summary>
        private void ExecuteCopyConfigNameCmd(OneMacroNewBean oneMacro)
        {
            oneMacro.IsCheckedToggleButton = false;
            var macroFileBean = MacroUtils.CopyMacro(oneMacro);
            MacroList.Add(macroFileBean);
            CheckDelConfigEnable();
        }

        #endregion

        #region 删除配置名称命令

        /// <summary>
        /// 删除配置名称命令
        /// </summary>
        public DelegateCommand<OneMacroNewBean> DelConfigNameCmd => _DelConfigNameCmd ??
                                                                    (_DelConfigNameCmd =
                                                                        new DelegateCommand<OneMacroNewBean>(
                                                                            ExecuteDelConfigNameCmd));

        /// <summary>
        /// Deletes a stored macro. It refuses when only one is left, so the list never becomes
        /// empty, and shows a dialog when no macro is selected.
        /// </summary>
        private void ExecuteDelConfigNameCmd(OneMacroNewBean oneMacro)
        {
            if (MacroList.Count <= 1)
            {
                return;
            }

            if (OneMacroKeys == null)
            {
                WindowDialogCallback.isShow = false;
                MainWindowViewModel.GetInstance().ShowCommonDialog(Assets.Localization.Language.StrResources
                                                                       .Key_Macro_Delete5,
                    Assets.Localization.Language.StrResources.Home_Error_tip2,
                    Assets.Localization.Language.StrResources.Confirm);
                return;
            }

            // Decided before deletion, because removal is matched by LocalMacroId.
            bool isDelSel = OneMacroKeys.LocalMacroId == oneMacro.LocalMacroId;

            MacroUtils.DelMacro(oneMacro);
            var firstMacro = MacroList.FirstOrDefault(gc => gc.LocalMacroId == oneMacro.LocalMacroId);
            MacroList.Remove(firstMacro);

            // If the selected macro was deleted, the first remaining one becomes selected.
            if (isDelSel)
                OneMacroKeys = MacroList.FirstOrDefault();
            CheckDelConfigEnable();
        }

        /// <summary>
        /// 删除配置名称按钮透明度
        /// </summary>
        public double DelConfigOpacity
        {
            get => _DelConfigOpacity;
            private set
            {
                if (_DelConfigOpacity == value)
                {
                    return;
                }

                _DelConfigOpacity = value;
                RaisePropertyChanged("DelConfigOpacity");
            }
        }

        /// <summary>
        /// 检查删除配置名称按钮是否可用
        /// </summary>
        public void CheckDelConfigEnable()
        {
            // The delete button fades to 0.5 when one macro is left, matching the guard in
            // ExecuteDelConfigNameCmd.
            DelConfigOpacity = MacroList.Count <= 1 ? 0.5d : 1d;
        }

        #endregion

        #region 删除按键命令

        /// <summary>
        /// 删除按键命令
        /// </summary>
        public DelegateCommand<MacroNewActionBean> DeleteMacItemCmd => _deleteMacItemCmd ??
                                                                       (_deleteMacItemCmd =
                                                                           new DelegateCommand<MacroNewActionBean>(
                                                                               ExecuteDeleteMacItemCmd));

        /// <summary>
        /// Removes the selected step (not the argument), then re-normalises first-step flags,
        /// leaves insert mode, stops listening and recomputes the total.
        /// </summary>
        private void ExecuteDeleteMacItemCmd(MacroNewActionBean oneMacroItem)
        {
            if (SelMacroItem == null)
            {
                return;
            }

            OneMacroKeys.ListStep.Remove(SelMacroItem);
            SelMacroItem = null;

            UpdateUIKey();
            InsertPos = -1;

            RemoveIDeviceOperateData();
            UpdateTotalTime();
        }

        #endregion

        #region 确认按键命令

        /// <summary>
        /// 确认按键命令
        /// </summary>
        public DelegateCommand<MacroNewActionBean> ConfirmMacItemCmd => _ConfirmMacItemCmd ??
                                                                        (_ConfirmMacItemCmd =
                                                                            new DelegateCommand<MacroNewActionBean>(
                                                                                ExecuteConfirmMacItemCmd));

        /// <summary>
        /// Ends editing of a step. The selection's image goes back to off, and a placeholder still
        /// without a key is removed. For a filled placeholder the two images are swapped, giving it
        /// the same off/on order as recorded steps. Listening stops.
        /// </summary>
        private void ExecuteConfirmMacItemCmd(MacroNewActionBean oneMacroItem)
        {
            //去掉选择框
            if (SelMacroItem != null)
            {
                // Only the last "on" in the path is replaced, so other "on" text earlier in the
                // path is kept.
                if (SelMacroItem.ShowRes != null && SelMacroItem.ShowRes.Contains("on"))
                {
                    int index = SelMacroItem.ShowRes.LastIndexOf("on");
                    if (index != -1)
                    {
                        string str = SelMacroItem.ShowRes.Substring(0, index) + "off" +
                                     SelMacroItem.ShowRes.Substring(index + 2);
                        SelMacroItem.ShowRes = str;
                    }
                }
            }

            SelMacroItem = null;

            if (AddMacroItem != null)
            {
                if (AddMacroItem.Btn < 0)
                {
                    OneMacroKeys.ListStep.Remove(AddMacroItem);
                }

                //交换2个字符串
                string tmpStr = AddMacroItem.ShowRes;
                // The swap runs even for a placeholder that was just removed; it only changes that
                // detached object.
                AddMacroItem.ShowRes = AddMacroItem.SelShowRes;
                AddMacroItem.SelShowRes = tmpStr;
            }

            AddMacroItem = null;
            tmpSelResStr = string.Empty;
            RemoveIDeviceOperateData();
            ClearStatus();
        }

        #endregion

        /// <summary>
        /// Showing delete always hides cancel and the other way round, because this setter drives
        /// IsShowCancle.
        /// </summary>
        public bool IsShowDeleted
        {
            get => _IsShowDeleted;
            set
            {
                if (_IsShowDeleted == value)
                {
                    return;
                }

                _IsShowDeleted = value;
                RaisePropertyChanged("IsShowDeleted");
                IsShowCancle = !_IsShowDeleted;
            }
        }

        public bool IsShowCancle
        {
            get => _IsShowCancle;
            set
            {
                if (_IsShowCancle == value)
                {
                    return;
                }

                _IsShowCancle = value;
                RaisePropertyChanged("IsShowCancle");
            }
        }


        #region 总时长编辑框失去焦点后的命令，防止IntUpDown的Text与Value不匹配

        /// <summary>
        /// 总时长编辑框失去焦点后的命令，防止IntUpDown的Text与Value不匹配
        /// </summary>
        public DelegateCommand DurationLostFocusCmd => _durationLostFocusCmd ??
                                                       (_durationLostFocusCmd =
                                                           new DelegateCommand(ExecuteDurationLostFocusCmd));

        public void ExecuteDurationLostFocusCmd() { }

        #endregion

        public DelegateCommand MacroButtonCommand => _macroButtonCommand ??
                                                     (_macroButtonCommand =
                                                         new DelegateCommand(ExecuteMacroButtonCommand));

        public void ExecuteMacroButtonCommand() { }

        /// <summary>
        /// Raises MacroTriggerTypeChanged and copies the selected trigger id into the current
        /// macro. Many setters call it with command names, so each of those calls also syncs
        /// TriggerType.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            MacroTriggerTypeChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            if (SelectedMacroTriggerType != null && OneMacroKeys != null)
            {
                OneMacroKeys.TriggerType = SelectedMacroTriggerType.Id;
            }
        }

        public DelegateCommand SaveMacroCommand => _saveMacroCmd ?? (_saveMacroCmd =
            new DelegateCommand(ExecuteSaveMacroCommand));

        /// <summary>
        /// Writes the current macro as JSON under the app folder's config/localConfig/macro, binds
        /// it to the key being edited, builds that key's map images, and closes the detail window
        /// with DialogResult true.
        /// </summary>
        private void ExecuteSaveMacroCommand()
        {
            if (OneMacroKeys == null)
            {
                return;
            }

            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            string path = "/config/localConfig/macro/";
            string fileName = OneMacroKeys.FileName;
            // A macro without a file name is written to config.macro.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "config.macro";
            }

            path += fileName;

            string fileFullPath = basePath + path;

            if (string.IsNullOrEmpty(OneMacroKeys.Name))
            {
                OneMacroKeys.Name = Assets.Localization.Language.StrResources.Key_Macro_New_Name;
            }


            // WriteAllText replaces an existing file with the same name.
            System.IO.File.WriteAllText(fileFullPath, JsonConvert.SerializeObject(OneMacroKeys));

            KeyDetailView.keyMappingBean.OneMacroNewAction = OneMacroKeys;
            // Map images and the KeyMacro map type are set only for a macro with steps. An empty
            // macro is still stored on the key.
            if (OneMacroKeys.ListStep.Count > 0)
            {
                KeyDetailView.keyMappingBean.MapMacroKeyList = new ObservableCollection<string>();
                foreach (var item in OneMacroKeys.ListStep)
                {
                    string mapFile = $"/Assets/Resources/product/{resName}/mapkey/map_{item.KeyName}_off.svg";
                    // Joystick steps take their map image from the common folder. Other keys use
                    // the device's own folder, named by resName.
                    if (item.EventType == 2 || item.EventType == 3)
                    {
                        mapFile = "/Assets/Resources/product/common/mapkey/map_" + item.KeyName + "_off.svg";
                    }

                    KeyDetailView.keyMappingBean.MapMacroKeyList.Add(mapFile);
                }

                KeyDetailView.keyMappingBean.MapType = KeyMapType.KeyMacro;
            }


            var window = KeyDetailView.instance;
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }

            FLog.d("RemoveIDeviceOperateData:3");

            RemoveIDeviceOperateData();
        }

        public DelegateCommand ClearMacroCommand => _ClearMacroCommand ??
                                                    (_ClearMacroCommand =
                                                        new DelegateCommand(ExecuteClearMacroCommand));

        /// <summary>
        /// Empties the current macro and restarts recording. IsClearing blocks incoming reports
        /// until the restart has been queued.
        /// </summary>
        private async void ExecuteClearMacroCommand()
        {
            if (OneMacroKeys == null)
            {
                return;
            }

            InsertPos = -1;
            IsClearing = true;
            OneMacroKeys.ListStep.Clear();
            OneMacroKeys.TotalTime = 0;
            ClearStatus();
            FLog.d("OneMacroKeys.TotalTime" + OneMacroKeys.TotalTime);
            OneMacroKeys.TotalActionNum = 0;
            CurrentStep = 0;


            // ConfigureAwait(false) continues on a pool thread. SetIDeviceOperateData puts its
            // work back on the UI thread itself.
            await Task.Delay(100).ConfigureAwait(false);
            SetIDeviceOperateData();
            IsClearing = false;
            SelMacroItem = null;
        }

        /// <summary>
        /// Resets recording state: listening, insert and key-edit mode end, the throttle counter
        /// and stick memory are reset, and the timing arrays and the static last-press time start
        /// fresh.
        /// </summary>
        public void ClearStatus()
        {
            IsListen = false;
            IsInsert = false;
            ListenType = 0;
            FLog.d("ClearStatus IsListen:" + IsListen);
            lastModelL = -1;
            lastModelR = -1;
            receiveTime = 0;
            // New arrays replace the old ones, so no press from before the reset can close a step
            // afterwards.
            MacroPushKeyStatus = new bool[8, 8];
            MacroPushKeyStartTimes = new long[8, 8];
            MacroPushKeyIdStartTimes = new long[255];
            LastPushKeyStartTimes = 0L;
            MacroPushKeyStep = new int[8, 8];
        }

        public DelegateCommand AddMacroCommand => _AddMacro ?? (_AddMacro = new DelegateCommand(ExecuteAddMacroCommand));

        /// <summary>
        /// Only sets the insert position to 1 and does not start listening.
        /// </summary>
        private void ExecuteAddMacroCommand()
        {
            InsertPos = 1;
        }

        public DelegateCommand ImportMacroCommand => _ImportMacroCommand ?? (_ImportMacroCommand =
            new DelegateCommand(ExecuteImportMacroCommand));

        /// <summary>
        /// Lets the user pick a .macro file and adds the parsed macro to the list. A cancelled
        /// dialog leaves the name empty and does nothing, and a file that cannot be parsed shows an
        /// error dialog.
        /// </summary>
        private void ExecuteImportMacroCommand()
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = @"Text files (*.macro)|*.macro|All files (*.*)|*.*";
            var result = ofd.ShowDialog();
            string filename = ofd.FileName.ToString().Trim();
            if (!string.IsNullOrEmpty(filename))
            {
                var obj = MacroUtils.ImportMacro(filename);
                if (obj == null)
                {
                    WindowDialogCallback.isShow = false;
                    MainWindowViewModel.GetInstance().ShowCommonDialog("异常提示", "宏解析异常！",
                        Assets.Localization.Language.StrResources.Confirm);
                    FLog.d("导入错误");
                }
                else
                {
                    MacroList.Add(obj);
                    FLog.d("导入成功");
                }
            }
        }

        public DelegateCommand CreateMacroCommand => _CreateMacroCommand ??
                                                     (_CreateMacroCommand =
                                                         new DelegateCommand(ExecuteCreateMacroCommand));

        /// <summary>
        /// Creates and selects a new empty macro, then restarts listening. RemoveIDeviceOperateData
        /// runs first because SetIDeviceOperateData only subscribes while IsListen is false.
        /// </summary>
        private void ExecuteCreateMacroCommand()
        {
            OneMacroKeys = MacroUtils.CreateMacro();
            OneMacroKeys.TotalTime = 0;
            CurrentStep = 0;
            FLog.d("OneMacroKeys.TotalTime 3:" + OneMacroKeys.TotalTime);
            MacroList.Add(OneMacroKeys);

            FLog.d("RemoveIDeviceOperateData:4");


            RemoveIDeviceOperateData();
            SetIDeviceOperateData();
            CheckDelConfigEnable();
        }


        public DelegateCommand<OneMacroNewBean> SelMacroCmd => _SelMacroCmd ?? (_SelMacroCmd =
            new DelegateCommand<OneMacroNewBean>(ExecuteSelMacroCmd));

        /// <summary>
        /// Switches to another stored macro on a pool thread. Listening stops if it has steps and
        /// restarts if it is empty. MacroRecordEndProcess then reuses the last MacroFullEndTime to
        /// close any steps still at zero duration.
        /// </summary>
        private void ExecuteSelMacroCmd(OneMacroNewBean selOneMacroBean)
        {
            Task.Run(() =>
            {
                if (selOneMacroBean == null) return;
                CurrentStep = 0;
                OneMacroKeys = selOneMacroBean;
                // UpdateUIKey can remove a step from the bound collection, so it runs on the UI
                // thread.
                Application.Current.Dispatcher.Invoke(new Action(UpdateUIKey));
                if (OneMacroKeys.ListStep.Count > 0)
                {
                    FLog.d("RemoveIDeviceOperateData:5");
                    RemoveIDeviceOperateData();
                }
                else
                {
                    SetIDeviceOperateData();
                }

                MacroRecordEndProcess();
                SelMacroItem = null;
            });
        }

        /// <summary>
        /// Normalises the current macro after load or edit. Only index 0 is marked first, missing
        /// key names come from the key id, joystick names force EventType 2 or 3, images are picked
        /// by key kind, and one step named "M6" is removed. TotalActionNum is set from the count
        /// before that removal.
        /// </summary>
        public void UpdateUIKey()
        {
            if (OneMacroKeys == null)
            {
                return;
            }

            OneMacroKeys.TotalActionNum = OneMacroKeys.ListStep.Count * 2;
            var index = 0;
            MacroNewActionBean removeActionBean = null;
            // The removal waits until after the loop, because an ObservableCollection cannot
            // change during foreach. Only the last "M6" step found is removed.
            foreach (var item in OneMacroKeys.ListStep)
            {
                if (index == 0)
                {
                    item.IsFirst = true;
                }
                else
                {
                    item.IsFirst = false;
                }

                //如果是,检查当前值是否存在
                if (string.IsNullOrEmpty(item.KeyName))
                {
                    item.KeyName = GamepadKey.GetGamePadKeyName(item.Btn);
                }

                // Steps already tagged as joystick keep their type and use the common image
                // folder.
                if (item.EventType == 2 || item.EventType == 3)
                {
                    item.ShowRes =
                        $"/Assets/Resources/product/common/key/{item.KeyName}_off.png";
                    item.SelShowRes =
                        $"/Assets/Resources/product/common/key/{item.KeyName}_on.png";
                }
                else if (GamepadKey.LeftJoyKeyNames.Contains(item.KeyName))
                {
                    item.ShowRes =
                        $"/Assets/Resources/product/common/key/{item.KeyName}_off.png";
                    item.SelShowRes =
                        $"/Assets/Resources/product/common/key/{item.KeyName}_on.png";
                    item.EventType = 2;
                }
                else if (GamepadKey.RightJoyKeyNames.Contains(item.KeyName))
                {
                    item.ShowRes =
                        $"/Assets/Resources/product/common/key/{item.KeyName}_off.png";
                    item.SelShowRes =
                        $"/Assets/Resources/product/common/key/{item.KeyName}_on.png";
                    item.EventType = 3;
                }
                else if (item.KeyName == "M6")
                {
                    removeActionBean = item;
                }
                else
                {
                    item.ShowRes =
                        $"/Assets/Resources/images/key/key/{item.KeyName}_off.png";
                    item.SelShowRes =
                        $"/Assets/Resources/images/key/key/{item.KeyName}_on.png";
                }

                index++;
            }

            if (removeActionBean != null)
            {
                OneMacroKeys.ListStep.Remove(removeActionBean);
            }
        }

        /// <summary>
        /// Changing the selection shows the delete button when a step is selected and the cancel
        /// button when none is. It also syncs TriggerType through OnPropertyChanged.
        /// </summary>
        public MacroNewActionBean SelMacroItem
        {
            get => _selMacroItem;
            set
            {
                if (Equals(_selMacroItem, value))
                {
                    return;
                }

                _selMacroItem = value;

                this.OnPropertyChanged("AddMacroItemCommand");
                this.OnPropertyChanged("MacroItemSettingCommand");
                this.OnPropertyChanged("KeyClickCmd");
                this.OnPropertyChanged("DeleteMacItemCmd");
                this.OnPropertyChanged("ConfirmMacItemCmd");

                RaisePropertyChanged("SelMacroItem");
                if (_selMacroItem != null)
                {
                    IsShowDeleted = true;
                }
                else
                {
                    IsShowDeleted = false;
                }
            }
        }

        /// <summary>
        /// Holds the placeholder step while an insert is in progress; null otherwise.
        /// </summary>
        public MacroNewActionBean AddMacroItem
        {
            get => _addMacroItem;
            set
            {
                if (Equals(_addMacroItem, value))
                {
                    return;
                }

                _addMacroItem = value;

                this.OnPropertyChanged("AddMacroItemCommand");
                this.OnPropertyChanged("CancleAddMacroItemCmd");
                this.OnPropertyChanged("ConfirmMacItemCmd");
                RaisePropertyChanged("AddMacroItem");
            }
        }

        public DelegateCommand<string> ChangeTimesCmd => _changeTimesCmd ?? (_changeTimesCmd =
            new DelegateCommand<string>(ExecuteChangeTimesCmd));

        /// <summary>
        /// Ends recording at the current time: open durations are closed, listening stops and
        /// TotalTime is recomputed. The direction argument is not read.
        /// </summary>
        private void ExecuteChangeTimesCmd(string direction)
        {
            MacroFullEndTime = DataUtils.GetCurrentTime();
            MacroRecordEndProcess();

            RemoveIDeviceOperateData();
            ClearStatus();
            UpdateTotalTime();
        }


        /// <summary>
        /// Computes TotalTime from a timeline: each step starts at the later of the previous step's
        /// start and the previous end plus its Interval. Example: (interval 0, duration 100) then
        /// (interval 50, duration 200) give starts 0 and 150 and a total of 350. An empty or
        /// missing list gives 0.
        /// </summary>
        private void UpdateTotalTime()
        {
            if (oneMacroKeys == null || oneMacroKeys.ListStep == null || !oneMacroKeys.ListStep.Any())
            {
                if (oneMacroKeys != null)
                {
                    oneMacroKeys.TotalTime = 0;
                }
            }
            else
            {
                int updateTotalTime = 0;
                int updateAfermathTime = 0;
                int index = 0;

                foreach (var item in oneMacroKeys.ListStep)
                {
                    if (index == 0)
                    {
                        // A first step's positive interval is forced to 0, so the timeline always
                        // starts at 0.
                        if (item.Interval > 0)
                        {
                            item.Interval = 0;
                        }
                    }

                    if (updateTotalTime < (updateAfermathTime + item.Interval))
                    {
                        updateTotalTime = updateAfermathTime + item.Interval;
                    }

                    updateAfermathTime = updateTotalTime + item.Duration;
                    index++;
                }

                oneMacroKeys.TotalTime = updateAfermathTime;
                var times = 0;
                // Builds a temporary mapping for the current key only to convert the macro and log
                // the summed TriggerTime. Nothing is stored from it.
                KeyMappingBean bean = new KeyMappingBean();
                bean.Key = KeyDetailView.keyMappingBean.Key;
                bean.KeyId = KeyDetailView.keyMappingBean.KeyId;
                bean.OneMacroNewAction = oneMacroKeys;

                var macroBean = MacroUtils.ConvertMacro(bean);


                for (int i = 0; i < macroBean.ListStep.Count; i++)
                {
                    times += macroBean.ListStep[i].TriggerTime;
                }

                FLog.d("times22:" + times);
                FLog.d("IsOneKeyFinshed:" + IsOneKeyFinshed);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler MacroTriggerTypeChanged;

        public ObservableCollection<MacroTriggerDto> MacroTriggerTypeList
        {
            get => _MacroTriggerTypeList;
            set
            {
                if (Equals(_MacroTriggerTypeList, value))
                {
                    return;
                }

                _MacroTriggerTypeList = value;
                RaisePropertyChanged("MacroTriggerTypeList");
            }
        }

        /// <summary>
        /// Setting it goes through OnPropertyChanged, which writes the new trigger id into the
        /// current macro.
        /// </summary>
        public MacroTriggerDto SelectedMacroTriggerType
        {
            get => _selectedMacroTriggerType;
            set
            {
                if (Equals(_selectedMacroTriggerType, value))
                {
                    return;
                }

                _selectedMacroTriggerType = value;
                OnPropertyChanged("SelectedMacroTriggerType");
            }
        }

        /// <summary>
        /// Clamped to 0–2500 by setting the property again. Example: −5 is first stored, then
        /// replaced by 0, and the current macro ends up with 0.
        /// </summary>
        public int CycleInterval
        {
            get => _cycleInterval;
            set
            {
                if (_cycleInterval == value)
                {
                    return;
                }

                _cycleInterval = value;
                OnPropertyChanged("CycleInterval");

                if (value < 0)
                {
                    CycleInterval = value = 0;
                }

                if (value > 2500)
                {
                    CycleInterval = value = 2500;
                }

                if (OneMacroKeys != null)
                {
                    OneMacroKeys.CycleInterval = value;
                }
            }
        }

        /// <summary>
        /// Swapping the list re-raises the names of the list commands through OnPropertyChanged
        /// before notifying MacroList.
        /// </summary>
        public ObservableCollection<OneMacroNewBean> MacroList
        {
            get => macroList;
            set
            {
                if (Equals(macroList, value))
                {
                    return;
                }

                this.macroList = value;
                this.OnPropertyChanged("CopyConfigNameCmd");
                this.OnPropertyChanged("DelConfigNameCmd");
                this.OnPropertyChanged("ImportMacroCommand");
                this.OnPropertyChanged("CreateMacroCommand");
                RaisePropertyChanged("MacroList");
            }
        }

        /// <summary>
        /// Before switching macros, a pending placeholder is removed from the old macro on the UI
        /// thread, because this setter is also called from the pool thread in ExecuteSelMacroCmd.
        /// </summary>
        public OneMacroNewBean OneMacroKeys
        {
            get => oneMacroKeys;
            set
            {
                if (Equals(oneMacroKeys, value))
                {
                    return;
                }

                if (AddMacroItem != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        OneMacroKeys.ListStep.Remove(AddMacroItem);
                        AddMacroItem = null;
                    });
                }

                this.oneMacroKeys = value;
                this.OnPropertyChanged("AddMacroItemCommand");
                this.OnPropertyChanged("CancleAddMacroItemCmd");
                this.OnPropertyChanged("DelConfigNameCmd");
                this.OnPropertyChanged("DeleteMacItemCmd");
                this.OnPropertyChanged("ConfirmMacItemCmd");
                this.OnPropertyChanged("SaveMacroCommand");
                this.OnPropertyChanged("CreateMacroCommand");
                this.OnPropertyChanged("ChangeTimesCmd");
                RaisePropertyChanged("OneMacroKeys");
            }
        }

        public ObservableCollection<MacroNewBean> MacroKeys
        {
            get => macroKeys;
            set
            {
                if (Equals(macroKeys, value))
                {
                    return;
                }

                this.macroKeys = value;
                RaisePropertyChanged("MacroKeys");
            }
        }

        /// <summary>
        /// Each read builds a new command object.
        /// </summary>
        public DelegateCommand ToggleElementVisibilityCommand => new DelegateCommand(ToggleElementVisibility);

        private void ToggleElementVisibility()
        {
            IsElementVisible = !IsElementVisible;
        }

        //宏属性
        public bool IsElementVisible
        {
            get => _isElementVisible;
            set
            {
                if (_isElementVisible != value)
                {
                    this._isElementVisible = value;
                    this.OnPropertyChanged("ToggleElementVisibilityCommand");
                    RaisePropertyChanged("IsElementVisible");
                }
            }
        }


        public bool IsAutoScrollEnabled
        {
            get => isAutoScrollEnabled;
            set
            {
                if (isAutoScrollEnabled == value)
                {
                    return;
                }

                isAutoScrollEnabled = value;
                RaisePropertyChanged("IsAutoScrollEnabled");
            }
        }

        #region 按键编辑状态

        /// <summary>
        /// MacroItemEditId mirrors the enum's integer value, so views can bind to either.
        /// </summary>
        public MacroItemEditType MacroItemEditType
        {
            get => _macroItemEditType;
            set
            {
                if (_macroItemEditType == value)
                {
                    return;
                }

                _macroItemEditType = value;
                MacroItemEditId = (int)_macroItemEditType;
                RaisePropertyChanged("MacroItemEditType");
            }
        }

        public int MacroItemEditId
        {
            get => _MacroItemEditId;
            set
            {
                if (_MacroItemEditId == value)
                {
                    return;
                }

                _MacroItemEditId = value;
                RaisePropertyChanged("MacroItemEditId");
            }
        }

        #endregion
    }
}
