/*
 * Records and edits gamepad key macros for the key mapping being configured in KeyDetailView,
 * turning raw device reports into a timed list of press steps. While listening, OnReceiveData
 * samples every tenth report and unpacks button bytes into eight bit groups. On supported devices
 * it also adds eight-direction stick codes from getJoystaticDirectionDataFromAndroid. Steps are
 * appended or filled as keys go down, and each gets its Duration when the key comes up. Listening
 * is started by SetIDeviceOperateData or the SetDeviceOperateDataListen variants and stopped by
 * RemoveIDeviceOperateData, which resets the per-key tracking through ClearStatus. Commands
 * insert, re-key, delete and confirm steps, manage the locally stored macro list, and save the
 * current macro as JSON onto the key mapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad.SwitchConfig;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Application = System.Windows.Application;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    /// <summary>
    /// View model behind the macro editor. It receives device reports through IDeviceOperateData,
    /// keeps the current macro in OneMacroKeys and the selected step in SelMacroItem, and holds any
    /// pending inserted step in AddMacroItem.
    /// </summary>
    internal class KeyMacroViewModel : KeyDetailViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Smallest Duration a step may keep. MacroRecordEndProcess raises any shorter or computed
        /// duration to this value, and new placeholder steps start with it.
        /// </summary>
        private const Int32 MinDurationTimes = 24;
         
        /// <summary>
        /// Assigned by every constructor call, so getInstance returns the most recently built
        /// instance.
        /// </summary>
        private static KeyMacroViewModel Instance;

        /// <summary>
        /// Device resource folder name, taken from the selected device in InitData and used to
        /// build the per-device mapped-key image paths when saving.
        /// </summary>
        private String resName;

        private Boolean _isShowV31ConfigBox;

        /// <summary>
        /// Bound flag set from GamePadVersionUtils.IsSupportV31Config for the selected device in
        /// the constructor. Change notification is raised only when the value actually differs.
        /// </summary>
        public Boolean IsShowV31ConfigBox
        {
            get => _isShowV31ConfigBox;
            set
            {
                if (_isShowV31ConfigBox == value)
                {
                    return;
                }

                _isShowV31ConfigBox = value;
                RaisePropertyChanged("IsShowV31ConfigBox");
            }
        }
        /// <summary>
        /// Held state per [bit group, bit]. It is true from the report where a bit is first seen
        /// set until the report where it is seen clear, so a held key creates exactly one step.
        /// </summary>
        private Boolean[,] MacroPushKeyStatus = new Boolean[8, 8];
        /// <summary>
        /// Time each [group, bit] went down, used to compute the step's Duration when the key is
        /// released.
        /// </summary>
        private Int64[,] MacroPushKeyStartTimes = new Int64[8, 8];
        /// <summary>
        /// Press time indexed by mapped key id rather than by bit. MacroRecordEndProcess reads it
        /// to give still-held steps a duration, so key ids must stay below 255.
        /// </summary>
        private Int64[] MacroPushKeyIdStartTimes = new Int64[255];
        
        /// <summary>
        /// Press time of the most recently recorded step, which the next press measures its
        /// Interval from. It is static, so all instances share it.
        /// </summary>
        private static Int64 LastPushKeyStartTimes = 0;
        
        /// <summary>
        /// Upper bound for both a step's Interval and its Duration. For example, a key held from
        /// time 1000 to 10000 gets 8000, not 9000.
        /// </summary>
        private static Int32 MaxIntervalTime = 8000;
        /// <summary>
        /// Step index assigned to each [group, bit] at press time. The release writes Duration into
        /// that same step even if more steps were added in between.
        /// </summary>
        private Int32[,] MacroPushKeyStep = new Int32[8, 8];

        /// <summary>
        /// Index the next recorded step takes. It advances after each recorded press and is set to
        /// InsertPos when inserting; a value of 0 marks the step as first with zero Interval.
        /// </summary>
        private Int32 CurrentStep = 0;

        private Int32 _SingMaxMacroActionNum;

        /// <summary>
        /// Maximum number of actions per macro, where a press and a release each count as one,
        /// taken from GlbConstant. Recording stops at half this many steps.
        /// </summary>
        public Int32 SingMaxMacroActionNum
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
        /// Gate for OnReceiveData: reports are ignored while it is false. Filling an inserted
        /// placeholder sets it false so that later reports add nothing more.
        /// </summary>
        private Boolean IsListen = false;

        /// <summary>
        /// 0 records new steps in OnReceiveData; 1 routes reports to OnReceiveDataKeyEdit to re-key
        /// the selected step. ClearStatus resets it to 0.
        /// </summary>
        public Int32 ListenType = 0;
        /// <summary>
        /// Time of the first press since SetIDeviceOperateData was last called; 0 means nothing has
        /// been pressed yet.
        /// </summary>
        public Int64 StartTime = 0;
        /// <summary>
        /// Time of the most recent key release seen while recording.
        /// </summary>
        public Int64 lastPopTime = 0;
        /// <summary>
        /// Set while a report is being processed, so an overlapping call returns at once instead of
        /// updating the tracking arrays twice.
        /// </summary>
        public Boolean isChecking = false;
        /// <summary>
        /// Counts incoming reports so that only every tenth one is processed. For example, calls 1
        /// to 9 return early and call 10 resets the counter to 0 and continues.
        /// </summary>
        public Int32 receiveTime = 0;
        /// <summary>
        /// Time recording was ended. MacroRecordEndProcess uses it to derive the durations of keys
        /// still held at that moment.
        /// </summary>
        public Int64 MacroFullEndTime = 0;
        public Object lockObj = new Object();
        /// <summary>
        /// Re-entry guard for MacroRecordEndProcess, true only while it runs.
        /// </summary>
        public Boolean IsMacroRecordEndProcess = false;
        
        /// <summary>
        /// Set during a report when any key goes down or comes up. Together with IsInsert and
        /// IsInsertSuccess it decides when an insertion ends listening.
        /// </summary>
        public Boolean IsOneKeyFinshed = false;

        /// <summary>
        /// Last sector (0 to 7) of the left stick, or -1 while the stick is inside the threshold
        /// radius. It lets a direction be emitted only on change and a return flag be emitted on
        /// release.
        /// </summary>
        public Int32 lastModelL = -1;

        /// <summary>
        /// Same as lastModelL for the right stick.
        /// </summary>
        public Int32 lastModelR = -1;
        
        public Boolean IsAllowAutoScroll = true;
        /// <summary>
        /// True from ExecuteAddMacroItemCommand until the insertion is confirmed, cancelled or
        /// ended by ClearStatus.
        /// </summary>
        public Boolean IsInsert = false;
        /// <summary>
        /// Marks that the inserted placeholder has received a key or a release duration.
        /// </summary>
        public Boolean IsInsertSuccess = false;
        /// <summary>
        /// Makes OnReceiveData drop reports while ExecuteClearMacroCommand empties the list.
        /// </summary>
        private Boolean IsClearing = false;
        /// <summary>
        /// Position of the placeholder being filled. -1 means new presses append to the end; 0 or
        /// more redirects both the press and the release duration to that step.
        /// </summary>
        public Int32 InsertPos = -1;
        
        
        private Boolean isAutoScrollEnabled = true;

        /// <summary>
        /// Sets Instance first, so getInstance already sees this object during initialisation. It
        /// then runs InitData to load the macros and pick the current one, and sets the action
        /// limit, the delete-button opacity and the V31 flag.
        /// </summary>
        public KeyMacroViewModel()
        {
            Instance = this;
            InitData();
            SingMaxMacroActionNum = GlbConstant.SingleMacMaxActionNum;
            CheckDelConfigEnable();
            IsShowV31ConfigBox = GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);
        }

     


        public void InitData()
        {
            // Trigger choices with ids 1 to 3. SelectedMacroTriggerType is picked by id below, so
            // these ids must match the stored TriggerType values.
            MacroTriggerTypeList = new ObservableCollection<MacroTriggerDto>
            {
                new MacroTriggerDto
                {
                    Id = 1, TypeName = StrResources.Macro_trigger1
                },
                new MacroTriggerDto
                {
                    Id = 2, TypeName = StrResources.Macro_trigger2
                },
                new MacroTriggerDto
                {
                    Id = 3, TypeName = StrResources.Macro_trigger3
                }
            };
            // A stored TriggerType of 0, or no stored macro at all, falls back to trigger 1.
            Int32 MacroTypeId = 1;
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
            }
            
            
            resName = UniqueData.SelFDGDeviceInfo.ResName;
            // Assigning this goes through OnPropertyChanged, which also copies the id into
            // OneMacroKeys.TriggerType whenever a current macro is set.
            SelectedMacroTriggerType = MacroTriggerTypeList.FirstOrDefault(item => item.Id == MacroTypeId);
            IsAutoScrollEnabled = true;
            // Loads the stored macros; the branches below choose which one becomes OneMacroKeys.
            MacroList = MacroUtils.ReadLocalMacroList();
            if (MacroList.Count > 0)
            {
                // With no macro stored on the mapping, localId stays 0, so the lookup below
                // searches for LocalMacroId 0.
                var localId = 0;
                if (KeyDetailView.keyMappingBean.OneMacroNewAction != null)
                {
                    localId = KeyDetailView.keyMappingBean.OneMacroNewAction.LocalMacroId;
                }

                // A non-negative LocalMacroId identifies a locally stored macro; a negative one
                // falls back to matching by GPID.
                if (localId >= 0)
                {
                    OneMacroKeys = MacroList.FirstOrDefault(t => t.LocalMacroId == localId);

                }
                else
                {
                    OneMacroKeys = MacroList.FirstOrDefault(t => t.GPID == KeyDetailView.keyMappingBean.OneMacroNewAction.GPID);
                    UpdateUIKey();
                }
                
            }
            else
                
            {
                // With no stored macros, a default macro bound to the mapping's key is created and
                // added, so OneMacroKeys is set after this branch.
                if (MacroList.Count == 0)
                {
                    OneMacroKeys = new OneMacroNewBean()
                    {
                        Btn = KeyDetailView.keyMappingBean.KeyId,
                        BtnNum = 0,
                        Name = StrResources.Key_Macro_Default_Name,
                        ListStep = new ObservableCollection<MacroNewActionBean>()
                    };
                    MacroList.Add(OneMacroKeys);
                }
                
                            }
            // If neither the id nor the GPID matched, the first macro in the list is used.
            if (OneMacroKeys == null)
            {
                OneMacroKeys = MacroList.FirstOrDefault();
            }
            // Normalises the chosen macro's steps (first flags, key names, images) before the view
            // shows them.
            UpdateUIKey();
        }

        /// <summary>
        /// Builds an instance lazily if none has been constructed yet; otherwise returns the last
        /// one constructed.
        /// </summary>
        public static KeyMacroViewModel getInstance()
        {
            if (Instance == null)
            {
                Instance = new KeyMacroViewModel();
            }

            return Instance;
        }

        // 不在Ui线程中
        public void SetIDeviceOperateData()
        {
            // Work is queued on the UI dispatcher, so this may be called from any thread, and it
            // runs only if not already listening. Registration happens only when there is no
            // current macro, no macros at all, or the current macro has no steps. In that case the
            // step list is cleared and SetSubscribe follows after a 100 ms delay. IsListen is set
            // true even when a macro with steps skips registration.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                FLog.d("SetIDeviceOperateData IsListen" + IsListen);
                if (!IsListen)
                {
                    IsListen = true;
                    if (OneMacroKeys == null)
                    {
                        setIDeviceOperateData(this);
                        OneMacroKeys.ListStep.Clear();
                        Task.Delay(100).ContinueWith((t) =>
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
                            Task.Delay(100).ContinueWith((t) =>
                            {
                                SetSubscribe();
                                FLog.d("SetIDeviceOperateData 2:IsListen" + IsListen);
                            });
                        }
                    }

                    FLog.d("IsListen1:" + IsListen);
                }
            }));
            // Runs on the calling thread before the queued work, so the first-press time is reset
            // regardless of what the dispatcher does later.
            StartTime = 0;
        }

        /// <summary>
        /// Starts listening in recording mode (ListenType 0) at once, without the empty-macro check
        /// or delay used by SetIDeviceOperateData. ExecuteAddMacroItemCommand uses it to capture
        /// one key for an inserted step.
        /// </summary>
        public void SetDeviceOperateDataListen()
        {
            ListenType = 0;
            setIDeviceOperateData(this);
            SetSubscribe();
            IsListen = true;
        }

        /// <summary>
        /// Starts listening in key-edit mode (ListenType 1), so the next pressed key replaces the
        /// key of SelMacroItem through OnReceiveDataKeyEdit.
        /// </summary>
        public void SetDeviceOperateDataListenKeyEdit()
        {
            ListenType = 1;
            setIDeviceOperateData(this);
            SetSubscribe();
            IsListen = true;
        }

        /// <summary>
        /// Stops listening. ClearStatus resets the flags and tracking arrays, then UnSubscribe and
        /// setIDeviceOperateData(null) undo the registration made by the listen methods. It is
        /// called after every finished insert, edit, save, clear and macro switch.
        /// </summary>
        public void RemoveIDeviceOperateData()
        {
            ClearStatus();
            IsListen = false;
            lastModelL = -1;
            lastModelR = -1;
            FLog.d("RemoveIDeviceOperateData:IsListen:" + IsListen);
            // ClearStatus has just replaced this array with a new one, so this clears the new
            // array.
            Array.Clear(MacroPushKeyStatus, 0, MacroPushKeyStatus.Length);
            FLog.d("UnSubscribe:4");
            UnSubscribe();
            setIDeviceOperateData(null);
            FLog.d("IsListen2:" + IsListen);
        }

        /// <summary>
        /// Processes one device report while recording. Reports are dropped while clearing or not
        /// listening, nine of every ten are skipped, and a report equal to the last processed one
        /// is ignored, so only changes in key state reach the scan. Key-edit mode is handed to
        /// OnReceiveDataKeyEdit.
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

            receiveTime++;
            if (receiveTime < 10)
            {
                return;    
            }

            receiveTime = 0;
            // LastBuffer is updated only at the end of a fully processed report, so this compares
            // against the last report that reached the key scan.
            if (LastBuffer.SequenceEqual(readBuffer))
            {
                return;
            }

            if (OneMacroKeys == null)
            {
                return;
            }

            if (isChecking)
            {
                return;
            }

            if (ListenType == 1)
            {
                OnReceiveDataKeyEdit(readBuffer);
                return;
            }
            // Reset for each report. Any press or release below sets it, and the insert-completion
            // check after the loop reads it.
            IsOneKeyFinshed = false;
            isChecking = true;
            Byte KeyByte = 0;
            Byte KeyByteCur;

            // Eight bit groups: groups 0 and 1 come from report bytes 4 and 5, group 2 from byte
            // 9, and group 3 stays zero. Groups 4 to 7 hold stick direction codes when the device
            // supports joystick macros and stay zero otherwise.
            Byte[] AllKeyByte = new Byte[8];
            AllKeyByte[0] = readBuffer[4];
            AllKeyByte[1] = readBuffer[5];
            AllKeyByte[2] = readBuffer[9];
            if (GamePadVersionUtils.IsSupportJoystickMacro(UniqueData.SelFDGDeviceInfo))
            {
                Byte[] direction = getJoystaticDirectionDataFromAndroid(readBuffer);
                AllKeyByte[4] = direction[0];
                AllKeyByte[5] = direction[1];
                AllKeyByte[6] = direction[2];
                AllKeyByte[7] = direction[3];
                FLog.d("Joystick KeyByte:" + DataUtils.ByteToHexString(AllKeyByte));
                
            }
            
            // KeyByte is never reset inside the loops, so it counts every bit scanned and acts as
            // a running key code. With eight bits per group, group 4 bit 0 is code 32 and group 6
            // bit 0 is code 48, which is how the EventType ranges below line up with the stick
            // groups.
            for (Int32 i = 0, gpkIndex = 0; i < AllKeyByte.Length; i++, gpkIndex++)
            {
                // Recording stops once the list holds half the action limit and step 31 already
                // has a duration. MacroFullEndTime is stamped first so MacroRecordEndProcess can
                // time keys still held; listening is then removed and the scan ends.
                if (OneMacroKeys.ListStep.Count >= SingMaxMacroActionNum / 2 &&
                    OneMacroKeys.ListStep[31].Duration > 0)
                {
                    FLog.d("RemoveIDeviceOperateData:2:" + OneMacroKeys.ListStep.Count);
                    MacroFullEndTime = DataUtils.GetCurrentTime();
                    MacroRecordEndProcess();
                    RemoveIDeviceOperateData();
                    ClearStatus();
                    break;
                }

                KeyByteCur = AllKeyByte[i];

                for (Int32 KeyIndex = 0; KeyIndex < gamePadKey.GetLength(1); KeyIndex++, KeyByte++)
                {
                    // Release: the bit was held at the last report and is clear now, so the step
                    // this press created receives its Duration.
                    if (MacroPushKeyStatus[gpkIndex, KeyIndex])
                    {
                        if (DataUtils.GetBit(KeyByteCur, KeyIndex) == false)
                        {
                            IsOneKeyFinshed = true;
                            FLog.d("IsOneKeyFinshed1:" + IsOneKeyFinshed);
                            //记录此按钮为弹起状态
                            MacroPushKeyStatus[gpkIndex, KeyIndex] = false;
                            // 记录此按钮项的最后弹起时间
                            lastPopTime = DataUtils.GetCurrentTime();
                            // index is the step recorded at press time; when an insertion is in
                            // progress, InsertPos takes precedence over it.
                            var index = MacroPushKeyStep[gpkIndex, KeyIndex];
                            var PushKeyStartTimesCurPos = MacroPushKeyStartTimes[gpkIndex, KeyIndex];
                            if (InsertPos >= 0 && InsertPos < SingMaxMacroActionNum / 2)
                            {
                                try
                                {
                                    // Duration is the held time capped at MaxIntervalTime. For
                                    // example, pressed at 2000 and released at 2350 gives 350.
                                    if (DataUtils.GetCurrentTime() - PushKeyStartTimesCurPos > MaxIntervalTime)
                                    {
                                        OneMacroKeys.ListStep[InsertPos].Duration = MaxIntervalTime;
                                    }
                                    else
                                    {
                                        OneMacroKeys.ListStep[InsertPos].Duration =
                                            (Int32)(DataUtils.GetCurrentTime() - PushKeyStartTimesCurPos);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    FLog.LogException(ex);
                                    ALiErrLogUtils.SendLogToServer(ex);
                                }
                            }
                            else
                            {
                                try
                                {
                                    if (DataUtils.GetCurrentTime() - PushKeyStartTimesCurPos > MaxIntervalTime)
                                    {
                                        OneMacroKeys.ListStep[index].Duration = MaxIntervalTime;
                                    }
                                    else
                                    {
                                        OneMacroKeys.ListStep[index].Duration =
                                            (Int32)(DataUtils.GetCurrentTime() - PushKeyStartTimesCurPos);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // If the step index is out of range, the assignment throws.
                                    // The exception is logged and reported, and the fallback below
                                    // writes the cap only when the index is valid.
                                    FLog.LogException(ex);
                                    ALiErrLogUtils.SendLogToServer(ex);
                                    if (index < OneMacroKeys.ListStep.Count && index >= 0)
                                    {
                                        OneMacroKeys.ListStep[index].Duration = MaxIntervalTime;
                                    }
                                }
                            }

                            // Recomputes the macro's total time after every release, so the
                            // displayed length follows the recording.
                            UpdateTotalTime();

                            if (IsInsert)
                            {
                                IsInsertSuccess = true;
                            }
                        }
                    }

                    // Press: a set bit. Codes listed in ExtkeyIds are refused with an error
                    // message and the scan moves on to the next bit.
                    if (DataUtils.GetBit(KeyByteCur, KeyIndex))
                    {
                        if (ExtkeyIds.Contains(KeyByte))
                        {
                            ShowError("扩展键不支持宏录制");
                            continue;
                        }

                        if (StartTime == 0)
                        {
                            StartTime = DataUtils.GetCurrentTime();
                        }

                        // Only the first report showing a bit set creates a step; later reports
                        // with the same bit still held leave it alone until the release.
                        if (MacroPushKeyStatus[gpkIndex, KeyIndex] == false)
                        {
                            IsOneKeyFinshed = true;
                            FLog.d("IsOneKeyFinshed2:" + IsOneKeyFinshed);
                            MacroPushKeyStatus[gpkIndex, KeyIndex] = true;
                            MacroPushKeyStartTimes[gpkIndex, KeyIndex] = DataUtils.GetCurrentTime();
                            MacroPushKeyStep[gpkIndex, KeyIndex] = CurrentStep;

                            // Interval is the time since the previous recorded press, capped at
                            // MaxIntervalTime and forced to 0 for the first step. For example, a
                            // previous press at 1000 and this one at 1400 gives 400; at 12000 it
                            // gives 8000.
                            var intervalTime = 0;
                            if (OneMacroKeys.ListStep.Count > 0)
                            {
                                if (MacroPushKeyStartTimes[gpkIndex, KeyIndex] - LastPushKeyStartTimes >
                                    MaxIntervalTime)
                                {
                                    intervalTime = MaxIntervalTime;
                                }
                                else
                                {
                                    intervalTime = Convert.ToInt32(MacroPushKeyStartTimes[gpkIndex, KeyIndex] -
                                                                   LastPushKeyStartTimes);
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

                            // Raw codes that fall inside KeyIdDic are translated to key ids; codes
                            // beyond it are kept as they are. The resulting id indexes
                            // MacroPushKeyIdStartTimes, which has 255 slots.
                            Int32 CurrentKeyId = KeyByte;
                            var EventType = 1;

                            if (KeyByte < GamepadKey.KeyIdDic.Length)
                            {
                                CurrentKeyId = GamepadKey.KeyIdDic[KeyByte];
                            }

                            MacroPushKeyIdStartTimes[CurrentKeyId] = DataUtils.GetCurrentTime();


                            // Codes 32 to 47 (groups 4 and 5) become EventType 2, codes 48 to 63
                            // (groups 6 and 7) become EventType 3, and all others are 1.
                            // UpdateUIKey and OnReceiveDataKeyEdit tie type 2 to left-stick key
                            // names and type 3 to right-stick names.
                            if (KeyByte >= 32 && KeyByte <= 47)
                            {
                                EventType = 2;
                            }
                            else if (KeyByte >= 48 && KeyByte <= 63)
                            {
                                EventType = 3;
                            }

                            var keyName = GamepadKey.GetGamePadKeyName(KeyByte);
                            var showRes = "/Assets/Resources/images/key/key/" + keyName + "_off.png";
                            var showOnRes = "/Assets/Resources/images/key/key/" + keyName + "_on.png";
                            // Stick direction groups use images from the shared product folder
                            // instead of the per-key image folder.
                            if (i >= 4)
                            {
                                showRes = "/Assets/Resources/product/common/key/" + keyName + "_off.png";
                                showOnRes = "/Assets/Resources/product/common/key/" + keyName + "_on.png";
                            }



                            // Steps are changed on the UI thread because ListStep is an
                            // ObservableCollection bound to the view. The call is a synchronous
                            // Invoke, so the scan waits for it before moving to the next bit.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // New steps are accepted only while the list is below half the
                                // action limit and any insert position is within that range.
                                if (OneMacroKeys.ListStep.Count < SingMaxMacroActionNum / 2 &&
                                    InsertPos < SingMaxMacroActionNum / 2)
                                {
                                    // Inserting at the front: the placeholder added by
                                    // ExecuteAddMacroItemCommand takes this key with zero Interval
                                    // and becomes the first step. Listening is switched off so
                                    // later reports add nothing. Its ShowRes gets the on image and
                                    // SelShowRes the off image, which ExecuteConfirmMacItemCmd
                                    // later swaps back.
                                    if (InsertPos == 0)
                                    {
                                        if(OneMacroKeys.ListStep.Count > 0){

                                            OneMacroKeys.ListStep[0].IsFirst = false;
                                            OneMacroKeys.ListStep[0].IsNotFirst = true;
                                        }
                                        if (AddMacroItem != null)
                                        {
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
                                    else if(InsertPos > 0 && OneMacroKeys.ListStep.Count > 0 && InsertPos < OneMacroKeys.ListStep.Count+1)
                                    {
                                        if (AddMacroItem != null)
                                        {
                                            IsListen = false;
                                            
                                            AddMacroItem.Btn = CurrentKeyId;
                                            AddMacroItem.Duration = 0;
                                            AddMacroItem.Interval = 100;
                                            AddMacroItem.State = 1;
                                            AddMacroItem.EventType = EventType;
                                            AddMacroItem.IsFirst = CurrentStep==0 ? true : false;
                                            AddMacroItem.IsNotFirst = CurrentStep==0 ? false : true;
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
                                        // Plain recording appends a new step with the measured
                                        // Interval; the first step of an empty list always gets 0.
                                        if (OneMacroKeys.ListStep.Count == 0)
                                        {
                                            intervalTime = 0;
                                        }

                                        OneMacroKeys.ListStep.Add(new MacroNewActionBean()
                                        {
                                            Btn = CurrentKeyId,
                                            Duration = 0,
                                            Interval = intervalTime,
                                            State = 1,
                                            EventType = EventType,
                                            IsFirst= CurrentStep==0 ? true : false,
                                            IsNotFirst = CurrentStep==0 ? false : true,
                                            KeyName = keyName,
                                            ShowRes = showRes,
                                            SelShowRes = showOnRes
                                        });
                                    }

                                    // Each accepted press becomes the reference for the next
                                    // Interval, TotalActionNum counts two actions per step, and
                                    // CurrentStep advances. For example, three steps give a
                                    // TotalActionNum of 6.
                                    LastPushKeyStartTimes =
                                        MacroPushKeyStartTimes[gpkIndex, KeyIndex];
                                    OneMacroKeys.TotalActionNum = OneMacroKeys.ListStep.Count * 2;
                                    ++CurrentStep;
                                    // Only a positive insert position is reset here. A front
                                    // insertion keeps InsertPos at 0, so its release duration
                                    // still goes to step 0.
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

            // An insertion ends after a report in which the placeholder was filled or timed and a
            // key changed state. Listening is removed and both flags are cleared for the next
            // insertion.
            if (IsInsertSuccess && IsOneKeyFinshed && IsInsert)
            {
                IsListen = false;
                FLog.d($"IsInsertSuccess:{IsInsertSuccess} IsOneKeyFinshed: {IsOneKeyFinshed}");
                RemoveIDeviceOperateData();
                IsInsertSuccess = false;
                IsOneKeyFinshed = false;
            }

            // Stored only after a full scan, so the next identical report is skipped; isChecking
            // is released last.
            LastBuffer = readBuffer;
            isChecking = false;
        }
        
        /// <summary>
        /// Re-keys the selected step: every set bit in the report replaces SelMacroItem's key,
        /// name, images and EventType. When several keys are down, the highest code scanned wins.
        /// Listening is removed on the first set bit, so key-edit mode ends with this report. It is
        /// reached only through OnReceiveData, which has already filtered and throttled the report.
        /// </summary>
        public void OnReceiveDataKeyEdit(byte[] readBuffer)
        {
            IsOneKeyFinshed = false;
            isChecking = true;
            Byte KeyByte = 0;
            Byte KeyByteCur;

            Byte[] AllKeyByte = new Byte[8];
            AllKeyByte[0] = readBuffer[4];
            AllKeyByte[1] = readBuffer[5];
            AllKeyByte[2] = readBuffer[9];
            if (GamePadVersionUtils.IsSupportJoystickMacro(UniqueData.SelFDGDeviceInfo))
            {
                Byte[] direction = getJoystaticDirectionDataFromAndroid(readBuffer);
                AllKeyByte[4] = direction[0];
                AllKeyByte[5] = direction[1];
                AllKeyByte[6] = direction[2];
                AllKeyByte[7] = direction[3];
                FLog.d("Joystick KeyByte:" + DataUtils.ByteToHexString(AllKeyByte));
                
            }

            for (Int32 i = 0, gpkIndex = 0; i < AllKeyByte.Length; i++, gpkIndex++)
            {
                KeyByteCur = AllKeyByte[i];
                for (Int32 KeyIndex = 0; KeyIndex < gamePadKey.GetLength(1); KeyIndex++, KeyByte++)
                {
                    if (DataUtils.GetBit(KeyByteCur, KeyIndex) == true)
                    {
                        if (SelMacroItem != null)
                        {
                            RemoveIDeviceOperateData();
                            SelMacroItem.Btn = GamepadKey.KeyIdDic[KeyByte];
                            var keyName = GamepadKey.GetGamePadKeyName(KeyByte);
                            SelMacroItem.KeyName = keyName;
                            var showRes = "/Assets/Resources/images/key/key/" + keyName + "_off.png";
                            var showOnRes = "/Assets/Resources/images/key/key/" + keyName + "_on.png";
                            if (i >= 4)
                            {
                                showRes = "/Assets/Resources/product/common/key/" + keyName + "_off.png";
                                showOnRes = "/Assets/Resources/product/common/key/" + keyName + "_on.png";
                            }

                            // Both images get the on version so the step looks selected. The off
                            // version is kept in tmpSelResStr and restored when a later insertion
                            // starts.
                            SelMacroItem.ShowRes = showOnRes;
                            SelMacroItem.SelShowRes = showOnRes;
                            tmpSelResStr = showRes;
                            // EventType follows the key name: left-stick names give 2, right-stick
                            // names give 3, and every other key gives 1.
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
            }

            if (IsInsert && IsOneKeyFinshed && ListenType == 1)
            {
                FLog.d("OnReceiveDataKeyEdit RemoveIDeviceOperateData");
                RemoveIDeviceOperateData();
            }

            LastBuffer = readBuffer;
            isChecking = false;
        }

        /// <summary>
        /// Finishes a recording. Steps still held when recording ended (Duration 0) get
        /// MacroFullEndTime minus their key's press time, and every step is raised to at least
        /// MinDurationTimes. For example, an end time of 5000 and a press time of 4000 give 1000,
        /// while a computed 10 becomes 24.
        /// </summary>
        public void MacroRecordEndProcess()
        {
            if (IsMacroRecordEndProcess)
            {
                return;
            }

            IsMacroRecordEndProcess = true;
            // The default is the list count, a position the loop never reaches, so when there is
            // no stick step no Btn is changed.
            var lastJoyStickIndex = OneMacroKeys.ListStep.Count;
            for (var i = OneMacroKeys.ListStep.Count - 1; i >= 0; i--)
            {
                if (OneMacroKeys.ListStep[i].EventType == 2 || OneMacroKeys.ListStep[i].EventType == 3)
                {
                    lastJoyStickIndex = i;
                    break;
                }
            }

            FLog.d("lastJoyStickIndex:" + lastJoyStickIndex);
            var index = 0;
            foreach (var oneMacroAction in OneMacroKeys.ListStep)
            {
                if (oneMacroAction != null)
                {
                    if (oneMacroAction.Duration == 0)
                    {
                        oneMacroAction.Duration =
                            (Int32)(MacroFullEndTime - MacroPushKeyIdStartTimes[oneMacroAction.Btn]);
                        if (oneMacroAction.Duration < MinDurationTimes)
                        {
                            oneMacroAction.Duration = MinDurationTimes;
                        }
                        FLog.d($"Index{index}___ID:{oneMacroAction.Btn}___MacroFullEndTime - StartTime:" +
                               (MacroFullEndTime - MacroPushKeyIdStartTimes[oneMacroAction.Btn]));
                    }
                    else
                    {
                        if (oneMacroAction.Duration < MinDurationTimes)
                        {
                            oneMacroAction.Duration = MinDurationTimes;
                        }
                    }
                }
                // On the last stick step, a step with EventType above 1 has its Btn set to 160.
                if (index == lastJoyStickIndex)
                {
                    if (oneMacroAction.EventType > 1 && oneMacroAction.Btn != 160)
                    {
                        oneMacroAction.Btn = 160;
                    }
                }

                index++;
            }

            IsMacroRecordEndProcess = false;
        }

        /// <summary>
        /// 手机摇杆方向编码
        /// </summary>
        /// <param name="readBuffer"></param>
        /// <returns></returns>
        public Byte[] getJoystaticDirectionDataFromAndroid(byte[] readBuffer)
        {
            // Result layout: byte 0 carries the left-stick sector bit, and bit 0 of byte 1 marks
            // the left stick returning inside the threshold. Bytes 2 and 3 do the same for the
            // right stick. When not listening, all four bytes are zero.
            Byte[] bytes = new Byte[4];
            if (!IsListen)
            {
                return bytes;
            }

            List<MacroActionBean> listValue = new List<MacroActionBean>();
            var directionRange = 2;
            var res = 3;
            Double LangleValue = 0;
            Double RangleValue = 0;
            Double LRadio = 0;
            Double RRadio = 0;
            Double radioL = 110;
            Double radioR = 110;
            int ModelL, ModelR;
            // Report bytes 0 to 3 are left X, left Y, right X and right Y, each centred on 128.
            int left_x_value = readBuffer[0];
            int left_y_value = readBuffer[1];
            int right_x_value = readBuffer[2];

            int right_y_value = readBuffer[3];
            FLog.d("readBuffer:" + DataUtils.ByteToHexString(readBuffer));

            // X is shifted to -128..127, and Y is negated so that a smaller raw Y becomes a
            // positive (up) value for Atan2. For example, raw Y 0 becomes 128.
            left_x_value -= 128;

            left_y_value = -left_y_value + 128;

            right_x_value -= 128;
            
            right_y_value = -right_y_value + 128;
            
            // Distance from centre. A stick counts as pushed only at 110 or more, so small
            // deflections produce no direction.
            var LeftDistance = Math.Sqrt(Math.Pow(left_x_value, 2) + Math.Pow(left_y_value, 2));
            var RightDistance = Math.Sqrt(Math.Pow(right_x_value, 2) + Math.Pow(right_y_value, 2));
                FLog.d("LRadio:" + LeftDistance);
            if (LeftDistance >= radioL)
            {
                // Angle in degrees, moved from the -180..180 range to 0..360.
                var LangleRad = Math.Atan2(left_y_value, left_x_value);
                LangleValue = LangleRad * 180 / Math.PI;
               
                
                
                if (LangleValue < 0)
                {
                    LangleValue = 360 + LangleValue;
                }

                // Sector = (floor((angle + 180) / 45) + 3) mod 8, and each sector covers 45
                // degrees starting at a multiple of 45. Full right (angle 0) gives (4 + 3) % 8 =
                // 7, bit 0x02. Up (90) gives (6 + 3) % 8 = 1, bit 0x80. Left (180) gives 11 % 8 =
                // 3, bit 0x20. Down (270) gives 13 % 8 = 5, bit 0x08.
                ModelL = ((Int32)Math.Floor((LangleValue + 180) / 45) + res) % 8;
                FLog.d("ModeL:" + ModelL);
                // The direction bit is set only in the report where the sector changes. While the
                // stick stays in one sector the byte stays 0, so the bit appears in one processed
                // report per sector change.
                if (lastModelL != ModelL)
                {
                    bytes[0] = 0;
                        if (ModelL == 0)
                        {
                            bytes[0] |= 0x01;

                        }
                        else if (ModelL == 1)
                        {
                            bytes[0] |= 0x80;
                            
                        }
                        else if (ModelL == 2)
                        {
                            bytes[0] |= 0x40;
                            
                        }
                        else if (ModelL == 3)
                        {
                            bytes[0] |= 0x20;
                            
                        }
                        else if (ModelL == 4)
                        {
                            bytes[0] |= 0x10;
                            
                        }
                        else if (ModelL == 5)
                        {
                            bytes[0] |= 0x08;
                            
                        }
                        else if (ModelL == 6)
                        {
                            bytes[0] |= 0x04;
                            
                        }
                        else if (ModelL == 7)
                        {
                            bytes[0] |= 0x02;
                            
                        }
                    FLog.d("ModelL:" + ModelL);
                }
                
                lastModelL = ModelL;
            }
            else
            {
                FLog.d("lastModelL 1:" + lastModelL);
                // Returning inside the radius after being outside sets bit 0 of byte 1 once.
                // lastModelL then goes to -1 so the flag is not repeated.
                if (lastModelL >= 0)
                {
                    bytes[0] = 0;
                    bytes[1] |= 0x01;
                }

                lastModelL = -1;
            }

            FLog.d("lastModelL 2:" + lastModelL);
            // The right stick follows the same steps into bytes 2 and 3, tracked by lastModelR.
            if (RightDistance >= radioR)
            {
                var RangeRad = Math.Atan2(right_y_value, right_x_value);
                RangleValue = RangeRad * 180 / Math.PI;
                if (RangleValue < 0)
                {
                    RangleValue = 360 + RangleValue;
                }

                ModelR = ((Int32)Math.Floor((RangleValue + 180) / 45) + res) % 8;
                if (lastModelR != ModelR)
                {
                    bytes[2] = 0;
                    
                    if (ModelR == 0)
                    {
                        bytes[2] |= 0x01;

                    }
                    else if (ModelR == 1)
                    {
                        bytes[2] |= 0x80;
                        
                    }
                    else if (ModelR == 2)
                    {
                        bytes[2] |= 0x40;
                        
                    }
                    else if (ModelR == 3)
                    {
                        bytes[2] |= 0x20;
                        
                    }
                    else if (ModelR == 4)
                    {
                        bytes[2] |= 0x10;
                        
                    }
                    else if (ModelR == 5)
                    {
                        bytes[2] |= 0x08;
                        
                    }
                    else if (ModelR == 6)
                    {
                        bytes[2] |= 0x04;
                        
                    }
                    else if (ModelR == 7)
                    {
                        bytes[2] |= 0x02;
                        
                    }
                    FLog.d("ModeR:" + ModelR);
                }
                lastModelR = ModelR;
            }
            else
            {
                if (lastModelR >= 0)
                {
                    bytes[2] = 0;
                    bytes[3] |= 0x01;
                }
                lastModelR = -1;
            }
            

            return bytes;
        }


        /// <summary>
        /// Commands are created on first access and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        public DelegateCommand<String> AddMacroItemCommand =>
            _AddMacroItemCommand ?? (_AddMacroItemCommand = new DelegateCommand<String>(ExecuteAddMacroItemCommand));

        private DelegateCommand<String> _AddMacroItemCommand;

        /// <summary>
        /// 添加宏子项
        /// </summary>
        private void ExecuteAddMacroItemCommand(String direction)
        {
            // Inserts an empty placeholder next to the selected step and starts recording one key
            // into it. "up" inserts at the selected index and "down" after it; with index 2
            // selected, "up" uses 2 and "down" uses 3. Any other string leaves InsertPos
            // unchanged.
            IsInsertSuccess = false;
            IsOneKeyFinshed = false;
            FLog.d("IsInsertSuccess:" + IsInsertSuccess);
            MacroItemEditType = MacroItemEditType.Add;
            var index = OneMacroKeys.ListStep.IndexOf(SelMacroItem);
            if (direction == "up")
            {
                InsertPos = index;
            }
            else if (direction == "down")
            {
                InsertPos = ++index;
            }

            // Restores the unhighlighted image of the selected step, saved when it was selected.
            if (SelMacroItem != null)
            {
                SelMacroItem.ShowRes = tmpSelResStr;
            }

            var unKeyRes = "/Assets/Resources/product/common/key/null_key.png";
            // The placeholder has no key (Btn -1), the minimum duration, an Interval of 100 and
            // the empty-key image. ExecuteConfirmMacItemCmd removes it if it is still keyless.
            AddMacroItem = new MacroNewActionBean()
            {
                Btn = -1, Duration = MinDurationTimes, Interval = 100, State = 1, EventType = 1,IsFirst=false,IsNotFirst=true,KeyName = "",ShowRes = unKeyRes,SelShowRes = unKeyRes
            };

            OneMacroKeys.ListStep.Insert(InsertPos, AddMacroItem);
            // CurrentStep follows the insert position, so the press is recorded as that step and
            // its release duration lands there.
            CurrentStep = InsertPos;
            IsAllowAutoScroll = false;
            IsAutoScrollEnabled = false;
            IsInsert = true;

            // Uses recording mode; because InsertPos is 0 or more, OnReceiveData fills the
            // placeholder instead of appending.
            SetDeviceOperateDataListen();
            IsShowDeleted = false;
        }


        public DelegateCommand<MacroNewActionBean> MacroItemSettingCommand =>
            _MacroItemSettingCommand ?? (_MacroItemSettingCommand = new DelegateCommand<MacroNewActionBean>(
                ExecuteMacroItemSettingCommand));

        private DelegateCommand<MacroNewActionBean> _MacroItemSettingCommand;

        /// <summary>
        /// 设置宏子项
        /// </summary>
        public void ExecuteMacroItemSettingCommand(MacroNewActionBean obj)
        {
            // Switches to key-edit listening. The selected step's images stay blank until a new
            // key fills them.
            SetDeviceOperateDataListenKeyEdit();
            if (SelMacroItem != null)
            {
                SelMacroItem.SelShowRes = "";
                SelMacroItem.ShowRes = "";
            }
        }

        public DelegateCommand CancleAddMacroItemCmd =>
            _CancleAddMacroItemCmd ??
            (_CancleAddMacroItemCmd = new DelegateCommand(ExecuteCancleAddMacroItemCmd));

        private DelegateCommand _CancleAddMacroItemCmd;
        public String tmpSelResStr;

        /// <summary>
        /// 取消宏
        /// </summary>
        public void ExecuteCancleAddMacroItemCmd()
        {
            // Cancel: the placeholder is removed, step flags and images are rebuilt, insertion
            // mode ends and listening stops. The total time is then recomputed without the
            // placeholder.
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


        public DelegateCommand<MacroNewActionBean> KeyClickCmd =>
            _keyClickCmd ?? (_keyClickCmd = new DelegateCommand<MacroNewActionBean>(ExecuteKeyClickCmd));

        private DelegateCommand<MacroNewActionBean> _keyClickCmd;

        /// <summary>
        /// 键盘点击
        /// </summary>
        public void ExecuteKeyClickCmd(MacroNewActionBean obj)
        {
            // Selects a step. The previous selection has its last "on" turned back into "off", so
            // ".../A_on.png" becomes ".../A_off.png". The new step's image is then saved in
            // tmpSelResStr and every "off" in it is replaced with "on".
            if (obj == null)
            {
                return;
            }

            if (SelMacroItem != null)
            {
                var pos = SelMacroItem.ShowRes.LastIndexOf("on");
                if (pos != -1)
                {
                    var newString = SelMacroItem.ShowRes.Substring(0, pos) + "off" +
                                    SelMacroItem.ShowRes.Substring(pos + 2);
                    SelMacroItem.ShowRes = newString;
                }
            }

            SelMacroItem = obj;
            MacroItemEditType = MacroItemEditType.Modify;
            tmpSelResStr = SelMacroItem.ShowRes;
            SelMacroItem.ShowRes = SelMacroItem?.ShowRes.Replace("off", "on");
        }


        public DelegateCommand<OneMacroNewBean> ModifyConfigNameCmd =>
            _ModifyConfigNameCmd ?? (_ModifyConfigNameCmd = new DelegateCommand<OneMacroNewBean>(
                ExecuteModifyConfigNameCmd));

        private DelegateCommand<OneMacroNewBean> _ModifyConfigNameCmd;

        /// <summary>
        /// 修改宏名称
        /// </summary>
        private void ExecuteModifyConfigNameCmd(OneMacroNewBean oneMacro)
        {
            // Puts the macro's name into edit mode: the text becomes writable and focused with all
            // of it selected, and the save button replaces the operation buttons.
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

        public DelegateCommand<OneMacroNewBean> TogglePopupModifyConfigCmd =>
            _TogglePopupModifyConfigCmd ?? (_TogglePopupModifyConfigCmd = new DelegateCommand<OneMacroNewBean>(
                ExecuteTogglePopupModifyConfigCmd));

        private DelegateCommand<OneMacroNewBean> _TogglePopupModifyConfigCmd;

        /// <summary>
        /// 修改宏名称
        /// </summary>
        private void ExecuteTogglePopupModifyConfigCmd(OneMacroNewBean oneMacro)
        {
            // Closes the name editor without saving by making the name read-only again.
            if (oneMacro == null) return;
            oneMacro.IsReadOnlyConfigName = true;
            oneMacro.IsShowSaveButton = false;
        }

        public DelegateCommand<OneMacroNewBean> SaveConfigNameCmd =>
            _SaveConfigNameCmd ?? (_SaveConfigNameCmd = new DelegateCommand<OneMacroNewBean>(ExecuteSaveConfigNameCmd));

        private DelegateCommand<OneMacroNewBean> _SaveConfigNameCmd;

        /// <summary>
        /// 修改宏名称
        /// </summary>
        private void ExecuteSaveConfigNameCmd(OneMacroNewBean oneMacro)
        {
            // Leaves edit mode and persists the name typed into oneMacro.Name through
            // MacroUtils.RenameMacro.
            oneMacro.IsShowSaveButton = false;
            oneMacro.IsReadOnlyConfigName = true;
            oneMacro.IsShowOperatButton = true;
            MacroUtils.RenameMacro(oneMacro, oneMacro.Name);
        }


        public DelegateCommand<OneMacroNewBean> CopyConfigNameCmd =>
            _CopyConfigNameCmd ?? (_CopyConfigNameCmd = new DelegateCommand<OneMacroNewBean>(
                ExecuteCopyConfigNameCmd));

        private DelegateCommand<OneMacroNewBean> _CopyConfigNameCmd;

        /// <summary>
        /// 复制宏名称
        /// </summary>
        private void ExecuteCopyConfigNameCmd(OneMacroNewBean oneMacro)
        {
            // Adds a copy made by MacroUtils.CopyMacro without changing the current macro. Delete
            // is re-enabled once more than one macro exists.
            oneMacro.IsCheckedToggleButton = false;
            var newOneMacro = MacroUtils.CopyMacro(oneMacro);
            MacroList.Add(newOneMacro);
            CheckDelConfigEnable();
        }

        public DelegateCommand<OneMacroNewBean> DelConfigNameCmd =>
            _DelConfigNameCmd ?? (_DelConfigNameCmd = new DelegateCommand<OneMacroNewBean>(
                ExecuteDelConfigNameCmd));

        private DelegateCommand<OneMacroNewBean> _DelConfigNameCmd;

        /// <summary>
        /// 删除宏
        /// </summary>
        private void ExecuteDelConfigNameCmd(OneMacroNewBean oneMacro)
        {
            // The last remaining macro cannot be deleted, matching the half-transparent delete
            // button set by CheckDelConfigEnable.
            if (MacroList.Count <= 1)
            {
                return;
            }

            // Without a current macro, a message dialog is shown and nothing is deleted.
            if (OneMacroKeys == null)
            {
                WindowDialogCallback.isShow = false;
                MainWindowViewModel.GetInstance()
                    .ShowCommonDialog(StrResources.Key_Macro_Delete5, StrResources.Home_Error_tip2, StrResources.Confirm);
                return;
            }

            // Whether the deleted macro is the current one is decided by LocalMacroId before
            // deleting. If it is, the first remaining macro becomes current.
            var isUsed = OneMacroKeys.LocalMacroId == oneMacro.LocalMacroId;
            MacroUtils.DelMacro(oneMacro);
            // The list entry is looked up again by LocalMacroId, so it is removed even if oneMacro
            // is a different object with the same id.
            var oneMacroBean = MacroList.FirstOrDefault((gc) => gc.LocalMacroId == oneMacro.LocalMacroId);
            MacroList.Remove(oneMacroBean);
            if (isUsed)
                OneMacroKeys = MacroList.FirstOrDefault();
            CheckDelConfigEnable();
        }

        public Double DelConfigOpacity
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

        public void CheckDelConfigEnable()
        {
            // Opacity is 0.5 with one macro or none and 1 otherwise, mirroring the guard in
            // ExecuteDelConfigNameCmd.
            DelConfigOpacity = MacroList.Count <= 1 ? 0.5 : 1;
        }

        private Double _DelConfigOpacity;

        public DelegateCommand<MacroNewActionBean> DeleteMacItemCmd =>
            _deleteMacItemCmd ?? (_deleteMacItemCmd = new DelegateCommand<MacroNewActionBean>(
                ExecuteDeleteMacItemCmd));

        private DelegateCommand<MacroNewActionBean> _deleteMacItemCmd;

        /// <summary>
        /// 删除宏子项
        /// </summary>
        private void ExecuteDeleteMacItemCmd(MacroNewActionBean oneMacroItem)
        {
            // Deletes the selected step, not the command argument; nothing happens without a
            // selection. Afterwards flags and images are rebuilt, insertion ends, listening stops
            // and the total time is recomputed.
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


        public DelegateCommand<MacroNewActionBean> ConfirmMacItemCmd =>
            _ConfirmMacItemCmd ?? (_ConfirmMacItemCmd = new DelegateCommand<MacroNewActionBean>(
                ExecuteConfirmMacItemCmd));

        private DelegateCommand<MacroNewActionBean> _ConfirmMacItemCmd;

        /// <summary>
        /// 确认宏子项
        /// </summary>
        private void ExecuteConfirmMacItemCmd(MacroNewActionBean oneMacroItem)
        {
            if (SelMacroItem != null)
            {
                // Confirming drops the highlight by turning the last "on" in the selected step's
                // image back into "off".
                if (SelMacroItem.ShowRes != null && SelMacroItem.ShowRes.Contains("on"))
                {
                    var pos = SelMacroItem.ShowRes.LastIndexOf("on");
                    if (pos != -1)
                    {
                        var newString = SelMacroItem.ShowRes.Substring(0, pos) + "off" +
                                        SelMacroItem.ShowRes.Substring(pos + 2);
                        SelMacroItem.ShowRes = newString;
                    }
                }
            }
            SelMacroItem = null;
            // A placeholder that never received a key (Btn below 0) is removed. One that did has
            // its two images swapped, turning the on image set while filling it back into the
            // normal off image.
            if (AddMacroItem != null)
            {
                if (AddMacroItem.Btn < 0)
                {
                    OneMacroKeys.ListStep.Remove(AddMacroItem);
                }
                var tmpRes = AddMacroItem.ShowRes;
                AddMacroItem.ShowRes = AddMacroItem.SelShowRes;
                AddMacroItem.SelShowRes = tmpRes;
            }

            // Clears the edit state and stops listening; ClearStatus also ends insertion mode.
            AddMacroItem = null;
            tmpSelResStr = String.Empty;
            RemoveIDeviceOperateData();
            ClearStatus();
        }
        
        private Boolean _IsShowDeleted;
        public Boolean IsShowDeleted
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
                // The cancel button is shown exactly when the delete button is hidden.
                IsShowCancle = !_IsShowDeleted;
            }
        }

        private Boolean _IsShowCancle;
        public Boolean IsShowCancle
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
        public DelegateCommand DurationLostFocusCmd =>
            _durationLostFocusCmd ?? (_durationLostFocusCmd = new DelegateCommand(ExecuteDurationLostFocusCmd));

        private DelegateCommand _durationLostFocusCmd;

        /// <summary>
        /// 范围设置失去焦点
        /// </summary>
        public void ExecuteDurationLostFocusCmd()
        {}


        public DelegateCommand MacroButtonCommand =>
            _macroButtonCommand ?? (_macroButtonCommand = new DelegateCommand(ExecuteMacroButtonCommand));

        private DelegateCommand _macroButtonCommand;

        public void ExecuteMacroButtonCommand()
        {
        }

        /// <summary>
        /// This does not raise the view's property notifications. It fires MacroTriggerTypeChanged
        /// and copies the selected trigger id into the current macro. Setters below call it with
        /// command names too, so each such change also re-syncs TriggerType.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            MacroTriggerTypeChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (SelectedMacroTriggerType != null && OneMacroKeys != null)
            {
                OneMacroKeys.TriggerType = SelectedMacroTriggerType.Id;
            }
        }

        public event PropertyChangedEventHandler MacroTriggerTypeChanged;

        private ObservableCollection<MacroTriggerDto> _MacroTriggerTypeList;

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


        private MacroTriggerDto _selectedMacroTriggerType;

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
                // Only OnPropertyChanged is called here, so the id reaches
                // OneMacroKeys.TriggerType whenever the selection changes.
                OnPropertyChanged("SelectedMacroTriggerType");
            }
        }


        public DelegateCommand SaveMacroCommand =>
            _saveMacroCmd ?? (_saveMacroCmd = new DelegateCommand(ExecuteSaveMacroCommand));

        private DelegateCommand _saveMacroCmd;

        /// <summary>
        /// 保存宏
        /// </summary>
        private void ExecuteSaveMacroCommand()
        {
            // Saves the current macro as JSON under the application folder's
            // config/localConfig/macro directory. It uses the macro's FileName, or "config.macro"
            // when that is empty, and gives the macro a default name if it has none.
            if (OneMacroKeys == null)
            {
                return;
            }
            var path=AppDomain.CurrentDomain.BaseDirectory;
            var filePath = "/config/localConfig/macro/";
            var fileName = OneMacroKeys.FileName;
            if (String.IsNullOrEmpty(fileName))
            {
                fileName = "config.macro";
            }
            var filePathName = path + filePath + fileName;
            if (String.IsNullOrEmpty(OneMacroKeys.Name))
            {
                OneMacroKeys.Name = StrResources.Key_Macro_New_Name;
            }

            System.IO.File.WriteAllText(filePathName, JsonConvert.SerializeObject(OneMacroKeys));
            // The key mapping now points at this macro object.
            KeyDetailView.keyMappingBean.OneMacroNewAction = OneMacroKeys;


            // Only a non-empty macro changes the mapping type and image list. Each step adds a
            // mapped-key image: from the device folder named by resName for buttons, or from the
            // common folder for stick events (EventType 2 or 3).
            if (OneMacroKeys.ListStep.Count > 0)
            {
                KeyDetailView.keyMappingBean.MapMacroKeyList=new ObservableCollection<string>();
                foreach (var actionBean in OneMacroKeys.ListStep)
                {
                    var strkey = "/Assets/Resources/product/"+resName + "/mapkey/map_" + actionBean.KeyName + "_off.svg";
                    if (actionBean.EventType == 2 || actionBean.EventType == 3)
                    {
                        strkey = "/Assets/Resources/product/common/mapkey/map_" + actionBean.KeyName + "_off.svg";
                    }
                    KeyDetailView.keyMappingBean.MapMacroKeyList.Add(strkey);
                }
                
                KeyDetailView.keyMappingBean.MapType = KeyMapType.KeyMacro;
            }

            // Closes the key detail dialog with a positive result, then stops listening.
            if (KeyDetailView.instance!=null)
            {
                KeyDetailView.instance.DialogResult = true;
                KeyDetailView.instance.Close();
            }
            FLog.d("RemoveIDeviceOperateData:3");
            RemoveIDeviceOperateData();
        }

        public DelegateCommand ClearMacroCommand =>
            _ClearMacroCommand ?? (_ClearMacroCommand = new DelegateCommand(ExecuteClearMacroCommand));

        private DelegateCommand _ClearMacroCommand;

        /// <summary>
        /// 清除录制
        /// </summary>
        private async void ExecuteClearMacroCommand()
        {
            // Empties the current macro and restarts recording. IsClearing makes OnReceiveData
            // ignore reports while the list, totals, tracking arrays and CurrentStep are reset.
            // After 100 ms, SetIDeviceOperateData resumes listening, and with an empty list it
            // registers and subscribes again.
            if (OneMacroKeys == null) return;
            InsertPos = -1;
            IsClearing = true;
            OneMacroKeys.ListStep.Clear();
            OneMacroKeys.TotalTime = 0;
            ClearStatus();
            FLog.d("OneMacroKeys.TotalTime" + OneMacroKeys.TotalTime);
            OneMacroKeys.TotalActionNum = 0;
            CurrentStep = 0;
            // ConfigureAwait(false) lets the rest run off the UI thread; SetIDeviceOperateData
            // queues its own work on the dispatcher.
            await Task.Delay(100).ConfigureAwait(false);
            SetIDeviceOperateData();
            IsClearing = false;
            SelMacroItem = null;
        }


        /// <summary>
        /// Resets listening and insertion state and replaces every tracking array with a new one,
        /// so no key is considered held afterwards. InsertPos, CurrentStep and the step list are
        /// left untouched.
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
            MacroPushKeyStatus = new Boolean[8, 8];
            MacroPushKeyStartTimes = new Int64[8, 8];
            MacroPushKeyIdStartTimes = new Int64[255];
            LastPushKeyStartTimes = 0;
            MacroPushKeyStep = new Int32[8, 8];
        }

        /// <summary>
        /// 添加宏
        /// </summary>
        public DelegateCommand AddMacroCommand =>
            _AddMacro ?? (_AddMacro = new DelegateCommand(ExecuteAddMacroCommand));

        private DelegateCommand _AddMacro;

        private void ExecuteAddMacroCommand()
        {
            // Only sets the insert position to 1; no step is created here.
            InsertPos = 1;
        }


        /// <summary>
        /// 导入宏
        /// </summary>
        public DelegateCommand ImportMacroCommand =>
            _ImportMacroCommand ?? (_ImportMacroCommand = new DelegateCommand(ExecuteImportMacroCommand));

        private DelegateCommand _ImportMacroCommand;

        private void ExecuteImportMacroCommand()
        {
            // The dialog result is not checked. A cancelled dialog leaves FileName empty, and then
            // nothing is imported.
            var openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Text files (*.macro)|*.macro|All files (*.*)|*.*";
            var result = openFileDialog1.ShowDialog();
            var fileName = openFileDialog1.FileName.ToString().Trim();
            if (!string.IsNullOrEmpty(fileName))
            {
                // A null result from MacroUtils.ImportMacro is shown as a parse-error dialog.
                // Otherwise the macro is added to the list without becoming current.
                var oneMacroBean = MacroUtils.ImportMacro(fileName);
                if (oneMacroBean == null)
                {
                    WindowDialogCallback.isShow = false;
                    MainWindowViewModel.GetInstance()
                        .ShowCommonDialog("异常提示", "宏解析异常！", StrResources.Confirm);
                    FLog.d("导入错误");
                }
                else
                {
                    MacroList.Add(oneMacroBean);
                    FLog.d("导入成功");
                }
            }
        }

        /// <summary>
        /// 新创建一个宏
        /// </summary>
        public DelegateCommand CreateMacroCommand =>
            _CreateMacroCommand ?? (_CreateMacroCommand = new DelegateCommand(ExecuteCreateMacroCommand));

        private DelegateCommand _CreateMacroCommand;

        private void ExecuteCreateMacroCommand()
        {
            // The new macro becomes current, which drops any pending placeholder from the old one.
            // It is then added to the list, and listening is restarted so recording goes into it.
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

        public DelegateCommand<OneMacroNewBean> SelMacroCmd =>
            _SelMacroCmd ?? (_SelMacroCmd = new DelegateCommand<OneMacroNewBean>(ExecuteSelMacroCmd));

        private DelegateCommand<OneMacroNewBean> _SelMacroCmd;

        private void ExecuteSelMacroCmd(OneMacroNewBean selOneMacroBean)
        {
            // Runs on a worker thread, with UpdateUIKey marshalled to the UI thread. A macro that
            // already has steps stops listening, while an empty one starts recording.
            // MacroRecordEndProcess then runs over the loaded steps, applying the duration floor.
            Task.Run(() =>
            {
                if (selOneMacroBean == null)
                {
                    return;
                }

                CurrentStep = 0;
                OneMacroKeys = selOneMacroBean;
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
        /// Rebuilds the display state of every step. Only the first step gets IsFirst, and missing
        /// names are filled in from Btn. Stick steps and stick-named keys use the shared image
        /// folder, and those names also set EventType 2 or 3; all other keys use the per-key
        /// folder.
        /// </summary>
        public void UpdateUIKey()
        {
            if (OneMacroKeys == null)
            {
                return;
            }

            // Two actions per step; for example, 4 steps give 8.
            OneMacroKeys.TotalActionNum = OneMacroKeys.ListStep.Count * 2;
            var index = 0;
            MacroNewActionBean mJoystick = null;
            foreach (var oneMacroAction in OneMacroKeys.ListStep)
            {
                if (index == 0)
                {
                    oneMacroAction.IsFirst = true;
                }
                else
                {
                    oneMacroAction.IsFirst = false;
                }

                if (String.IsNullOrEmpty(oneMacroAction.KeyName))
                {
                    oneMacroAction.KeyName = GamepadKey.GetGamePadKeyName(oneMacroAction.Btn);
                }
                if (oneMacroAction.EventType == 2 || oneMacroAction.EventType == 3)
                {
                    oneMacroAction.ShowRes = "/Assets/Resources/product/common/key/" + oneMacroAction.KeyName + "_off.png";
                    oneMacroAction.SelShowRes =
                        "/Assets/Resources/product/common/key/" + oneMacroAction.KeyName + "_on.png";
                }
                else if (GamepadKey.LeftJoyKeyNames.Contains(oneMacroAction.KeyName))
                {
                    oneMacroAction.ShowRes = "/Assets/Resources/product/common/key/" + oneMacroAction.KeyName + "_off.png";
                    oneMacroAction.SelShowRes =
                        "/Assets/Resources/product/common/key/" + oneMacroAction.KeyName + "_on.png";
                    oneMacroAction.EventType = 2;
                }
                else if (GamepadKey.RightJoyKeyNames.Contains(oneMacroAction.KeyName))
                {
                    oneMacroAction.ShowRes = "/Assets/Resources/product/common/key/" + oneMacroAction.KeyName + "_off.png";
                    oneMacroAction.SelShowRes =
                        "/Assets/Resources/product/common/key/" + oneMacroAction.KeyName + "_on.png";
                    oneMacroAction.EventType = 3;
                }
                else if (oneMacroAction.KeyName == "M6")
                {
                    mJoystick  = oneMacroAction;
                }
                else
                {
                    oneMacroAction.ShowRes = "/Assets/Resources/images/key/key/" + oneMacroAction.KeyName + "_off.png";
                    oneMacroAction.SelShowRes =
                        "/Assets/Resources/images/key/key/" + oneMacroAction.KeyName + "_on.png";
                }


                index++;
            }

            // A step named "M6" is removed only after the loop, because removing during foreach
            // would throw. If several exist, only the last one found is removed.
            if (mJoystick != null)
            {
                OneMacroKeys.ListStep.Remove(mJoystick);
            }
        }

        private MacroNewActionBean _selMacroItem;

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
                // Each change reports the dependent commands through OnPropertyChanged, notifies
                // the view, and then shows the delete button only while a step is selected.
                OnPropertyChanged("AddMacroItemCommand");
                OnPropertyChanged("MacroItemSettingCommand");
                OnPropertyChanged("KeyClickCmd");
                OnPropertyChanged("DeleteMacItemCmd");
                OnPropertyChanged("ConfirmMacItemCmd");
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


        private MacroNewActionBean _addMacroItem;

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
                OnPropertyChanged("AddMacroItemCommand");
                OnPropertyChanged("CancleAddMacroItemCmd");
                OnPropertyChanged("ConfirmMacItemCmd");
                RaisePropertyChanged("AddMacroItem");
            }
        }


        public DelegateCommand<String> ChangeTimesCmd =>
            _changeTimesCmd ?? (_changeTimesCmd = new DelegateCommand<String>(
                ExecuteChangeTimesCmd));

        private DelegateCommand<String> _changeTimesCmd;

        /// <summary>
        /// Ends recording at once: it stamps the end time, fills in the durations of held keys,
        /// stops listening, resets state and recomputes the total.
        /// </summary>
        private void ExecuteChangeTimesCmd(String direction)
        {
            MacroFullEndTime = DataUtils.GetCurrentTime();
            MacroRecordEndProcess();
            RemoveIDeviceOperateData();
            ClearStatus();
            UpdateTotalTime();
        }

        /// <summary>
        /// Computes TotalTime as a timeline, with the first step's Interval forced to 0. Each step
        /// starts at the later of the previous start and the previous end plus its Interval, then
        /// ends after its Duration. For example, (Interval 0, Duration 100) then (Interval 50,
        /// Duration 200): the first ends at 100, the second starts at 150 and ends at 350, so
        /// TotalTime is 350.
        /// </summary>
        private void UpdateTotalTime()
        {
            if (oneMacroKeys == null || oneMacroKeys.ListStep == null ||
                !oneMacroKeys.ListStep.Any())
            {
                oneMacroKeys.TotalTime = 0;
            }
            else
            {
                var total = 0;
                var interval = 0;
                var idx = 0;
                foreach (var oneMacroAction in oneMacroKeys.ListStep)
                {
                    if (idx == 0)
                    {
                        if (oneMacroAction.Interval > 0)
                        {
                            oneMacroAction.Interval = 0;
                        }
                    }
                    
                    if (total < interval+oneMacroAction.Interval)
                    {
                        total = interval+oneMacroAction.Interval;
                    }

                    interval = total + oneMacroAction.Duration;
                    idx++;
                }

                oneMacroKeys.TotalTime = interval;
                // The summed TriggerTime of the MacroUtils.ConvertMacro result is only written to
                // the log.
                var times2 = 0;
                var testkeyMappingBean = new KeyMappingBean();
                testkeyMappingBean.Key = KeyDetailView.keyMappingBean.Key;
                testkeyMappingBean.KeyId = KeyDetailView.keyMappingBean.KeyId;
                testkeyMappingBean.OneMacroNewAction = this.oneMacroKeys;
                var test = MacroUtils.ConvertMacro(testkeyMappingBean);
                for (int i = 0; i < test.ListStep.Count; i++)
                {
                    times2 += test.ListStep[i].TriggerTime;
                }

                FLog.d("times22:" + times2);
                FLog.d("IsOneKeyFinshed:" + IsOneKeyFinshed);
            }
        }
        


        private ObservableCollection<OneMacroNewBean> macroList;

        public ObservableCollection<OneMacroNewBean> MacroList
        {
            get => macroList;
            set
            {
                if (Equals(macroList, value))
                {
                    return;
                }

                macroList = value;
                OnPropertyChanged("CopyConfigNameCmd");
                OnPropertyChanged("DelConfigNameCmd");
                OnPropertyChanged("ImportMacroCommand");
                OnPropertyChanged("CreateMacroCommand");
                RaisePropertyChanged("MacroList");
            }
        }

        private Dictionary<Int32, MacroNewActionBean> keyDics;

        //提交的结构
        private OneMacroNewBean oneMacroKeys;

        public OneMacroNewBean OneMacroKeys
        {
            get => oneMacroKeys;
            set
            {
                if (Equals(oneMacroKeys, value))
                {
                    return;
                }

                // Any pending placeholder is removed from the old macro before switching. Invoke
                // is synchronous, so OneMacroKeys still refers to the old macro inside it.
                if (AddMacroItem != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        OneMacroKeys.ListStep.Remove(AddMacroItem);
                        AddMacroItem = null;
                    }));
                }

                oneMacroKeys = value;
                OnPropertyChanged("AddMacroItemCommand");
                OnPropertyChanged("CancleAddMacroItemCmd");
                OnPropertyChanged("DelConfigNameCmd");
                OnPropertyChanged("DeleteMacItemCmd");
                OnPropertyChanged("ConfirmMacItemCmd");
                OnPropertyChanged("SaveMacroCommand");
                OnPropertyChanged("CreateMacroCommand");
                OnPropertyChanged("ChangeTimesCmd");
                RaisePropertyChanged("OneMacroKeys");
            }
        }

        private ObservableCollection<MacroNewBean> macroKeys; // 编辑状态下的键列表

        public ObservableCollection<MacroNewBean> MacroKeys
        {
            get => macroKeys;
            set
            {
                if (Equals(macroKeys, value))
                {
                    return;
                }

                macroKeys = value;
                RaisePropertyChanged("MacroKeys");
            }
        }

        public Boolean IsAutoScrollEnabled
        {
            get => isAutoScrollEnabled;
            set
            {
                if (isAutoScrollEnabled == value)
                    return;
                isAutoScrollEnabled = value;
                RaisePropertyChanged(nameof(IsAutoScrollEnabled));
            }
        }

        /// <summary>
        /// A new command is created on every read, unlike the cached commands above.
        /// </summary>
        public DelegateCommand ToggleElementVisibilityCommand => new DelegateCommand(ToggleElementVisibility);
        private void ToggleElementVisibility()
        {
            IsElementVisible = !IsElementVisible;
        }
        
        private Boolean _isElementVisible;
        public Boolean IsElementVisible
        {
            get => _isElementVisible;
            set
            {
                if (_isElementVisible != value)
                {
                    _isElementVisible = value;
                    OnPropertyChanged("ToggleElementVisibilityCommand");
                    this.RaisePropertyChanged(nameof(IsElementVisible));
                }
            }
        }
        
        private MacroItemEditType _macroItemEditType;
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
                // MacroItemEditId mirrors the enum's numeric value for bindings that need an
                // integer.
                MacroItemEditId = (Int32)_macroItemEditType;
                RaisePropertyChanged("MacroItemEditType");
            }
        }
        
        private Int32 _MacroItemEditId;
        public Int32 MacroItemEditId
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
    }
}
