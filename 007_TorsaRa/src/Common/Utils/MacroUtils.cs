/*
 * Converts gamepad macros between the device's form, a list of timestamped press, release and
 * joystick events, and a local editable form of steps with Interval and Duration. It also keeps
 * the local form as JSON .macro files in one directory under the application base directory.
 * Device macros enter through ResolveMacroAndSaveLoacl, which skips any id already listed in
 * ReadedMac.txt, converts the rest with ResolveGamepadMacroToLocalMacro and writes them with
 * saveOneMacroLocalFile. The create, import, copy, rename and delete methods manage those files,
 * and each new file takes a fresh number from the counter in LocalConfigId.ini. ConvertMacro turns
 * a local macro back into time-sorted device events. The static ConfigId must be set before
 * GetGPID is called, because GetGPID reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using TorsaRa.Assets.Localization.Language;
using LibCommon.Model;
using LibCommon.Utils;
using Newtonsoft.Json;
using System.IO;
using LibCommon.Model.GamepadConfigBean;
using GamepadConfigBean = LibCommon.Model.GamepadConfigBean;


namespace TorsaRa.Common.Utils
{
    public class MacroUtils
    {
        /// <summary>
        /// Base directory for every macro, counter and read-list path; each path is built by
        /// joining it to ConfigDirPath as plain strings.
        /// </summary>
        public static string CurrentPath = AppDomain.CurrentDomain.BaseDirectory;

        public const string ConfigDirPath = "/config/localConfig/macro/";
        public const string MacroFileExtension = ".macro";
        public const string LocalConfig = "LocalConfigId.ini";
        public const string ReadedMacFile = "ReadedMac.txt";
        /// <summary>
        /// Button id given to the extra event that ConvertMacro(string) appends after a recording
        /// that contains joystick events.
        /// </summary>
        private const int LeftCenterBtn = 160;
        /// <summary>
        /// Replaced with the split contents of ReadedMac.txt each time IsReadedMac finds that file
        /// non-empty; nothing else in this class reads it.
        /// </summary>
        public static List<string> ReadedMacList = new List<string>();
        /// <summary>
        /// Saves each macro of a device configuration as a local .macro file, at most once per
        /// device, config and button. It returns at once on a null macro or an empty ListMacro;
        /// ConfigId and DeviceMac are stored before the check on the list.
        /// </summary>
        public static void ResolveMacroAndSaveLoacl(GamepadConfigBean.MacroGPBean macro, string deviceMac = "", int configId = 0)
        {
            if (macro == null)
            {
                return;
            }
            ConfigId = configId;
            DeviceMac = deviceMac;

            List<GamepadConfigBean.OneMacroBeanGP> listMacro = macro.ListMacro;
            if (listMacro.Count == 0)
            {
                return;
            }
            // Colons become underscores, so MAC "AA:BB", configId 2 and Btn 5 give the MacroGID
            // "AA_BB_2_5".
            deviceMac = deviceMac.Replace(":", "_");


            foreach (GamepadConfigBean.OneMacroBeanGP oneMacroBean in listMacro)
            {
                MacroGID = deviceMac + "_" + configId.ToString() + "_" + oneMacroBean.Btn.ToString();
                // IsReadedMac records the id while it checks it. So the first run for a button
                // converts and saves that macro, and every later run with the same id skips it.
                bool isReadMarco = IsReadedMac(MacroGID);
                if (isReadMarco)
                {
                    continue;
                }
                if (oneMacroBean == null)
                {
                    return;
                }
                // A macro with no steps returns from the method, so macros after it in the list
                // are not converted or saved in this call, while its id is already in
                // ReadedMac.txt.
                if (oneMacroBean.ListStep == null || oneMacroBean.ListStep.Count == 0)
                {
                    return;
                }
                OneMacroNewBean newBean = ResolveGamepadMacroToLocalMacro(oneMacroBean, ConfigId);
                saveOneMacroLocalFile(newBean);

            }
        }

        /// <summary>
        /// Shared static state across all calls: GetGPID reads ConfigId, and the resolve methods
        /// overwrite it, so GetGPID uses whichever config id was set last.
        /// </summary>
        static string DeviceMac;
        static int ConfigId;
        /// <summary>
        /// Last id built in ResolveMacroAndSaveLoacl, in the form mac_configId_btn.
        /// </summary>
        static string MacroGID;
        /// <summary>
        /// Converts device events (State 1 press, 0 release, 2/3 joystick) into editable steps.
        /// Interval is the time since the previous press or joystick event, and Duration is release
        /// minus press.
        /// </summary>
        public static OneMacroNewBean ResolveGamepadMacroToLocalMacro(GamepadConfigBean.OneMacroBeanGP oneMacroBean, int configId = 0, bool isAutoLocalId = true)
        {

            // Set first because GetGPID below reads the static ConfigId.
            ConfigId = configId;
            OneMacroNewBean newBean = new OneMacroNewBean();
            newBean.Btn = oneMacroBean.Btn;
            newBean.MacroId = 0;

            if (isAutoLocalId)
            {
                // Takes a new number from the counter and stores it; with isAutoLocalId false,
                // LocalMacroId keeps whatever value the new bean starts with.
                newBean.LocalMacroId = GetLocalCfgId();
            }
            // On a little-endian machine, ConfigId 2 and Btn 5 give 5 * 256 + 2 = 1282, because
            // GetGPID puts the config id in the low byte.
            newBean.GPID = GetGPID((byte)oneMacroBean.Btn);
            byte[] datas = new byte[] { oneMacroBean.Count_l, oneMacroBean.Count_h };
            // Count_l is the low byte: Count_l 44 and Count_h 1 give 300 on a little-endian
            // machine. ConvertMacro(KeyMappingBean) splits a count into bytes the same way.
            short count = BitConverter.ToInt16(datas);
            newBean.BtnNum = count;

            newBean.TriggerType = oneMacroBean.TriggerType;
            newBean.ListStep = new ObservableCollection<MacroNewActionBean>();
            // The name joins the localized board name, the local id and the GPID, so local id 7
            // and GPID 1282 make it end in "7_1282", and the file name adds .macro.
            newBean.Name = StrResources.Key_Macro_Board_Name + newBean.LocalMacroId.ToString() + "_" + newBean.GPID.ToString();
            newBean.FileName = newBean.Name + MacroFileExtension;
            //convert gamepad key
            Dictionary<string, MacroNewActionBean> dic2 = new Dictionary<string, MacroNewActionBean>();
            Dictionary<int, int> dic = new Dictionary<int, int>();//btn ,begin times

            // dic2 holds, per button, the step still waiting for its release, and dic holds the
            // time of that button's last press or joystick event. A State 0 event with no pending
            // step for its button is counted and otherwise ignored.
            int lastGameTime = 0;
            int lastJoystickTime = 0;
            int count_end = 0;
            int tt = 0;
            int index = 0;
            // Example: press 3 at 100, release 3 at 250, press 4 at 300 and release 4 at 320 give
            // two steps. The first has Interval 100 and Duration 150, the second Interval 200 and
            // Duration 20, with TotalTime 320 and TotalActionNum 4.
            foreach (GamepadConfigBean.MacroActionBeanGP oneMacroActionBean in oneMacroBean.ListStep)
            {

                if (oneMacroActionBean.State == 1)
                {
                    string btn = oneMacroActionBean.Btn.ToString();
                    dic[oneMacroActionBean.Btn] = oneMacroActionBean.TriggerTime;

                    MacroNewActionBean macroNewActionBean = new MacroNewActionBean();
                    macroNewActionBean.Btn = oneMacroActionBean.Btn;
                    macroNewActionBean.KeyName = GamepadKey.GetGamePadKeyName(oneMacroActionBean.Btn);
                    // Presses and joystick events share one clock (lastGameTime), as ConvertMacro
                    // sums the intervals back on one clock.
                    macroNewActionBean.Interval = oneMacroActionBean.TriggerTime - lastGameTime;
                    macroNewActionBean.State = oneMacroActionBean.State;
                    macroNewActionBean.EventType = oneMacroActionBean.State;
                    // IsFirst marks only the step made from the first raw event, so when the list
                    // starts with a release no step is marked.
                    if(index == 0)
                    {
                        macroNewActionBean.IsFirst = true;
                    }

                    // A second press of the same button before its release replaces the pending
                    // entry, so the earlier step gets no Duration from this loop.
                    dic2[btn] = macroNewActionBean;

                    newBean.ListStep.Add(macroNewActionBean);
                    tt++;
                    lastGameTime = oneMacroActionBean.TriggerTime;
                }
                if (oneMacroActionBean.State == 0)
                {
                    string btn = oneMacroActionBean.Btn.ToString();
                    if (dic2.ContainsKey(btn))
                    {
                        dic2[btn].Duration = oneMacroActionBean.TriggerTime - dic[oneMacroActionBean.Btn];
                        dic2.Remove(btn);
                    }
                    count_end++;
                }
                // Joystick events also wait in dic2, so a later State 0 event with the same Btn
                // overwrites the Duration set below.
                if (oneMacroActionBean.State == 2 || oneMacroActionBean.State == 3)
                {

                    string btn = oneMacroActionBean.Btn.ToString();
                    dic[oneMacroActionBean.Btn] = oneMacroActionBean.TriggerTime;

                    MacroNewActionBean macroNewActionBean = new MacroNewActionBean();
                    macroNewActionBean.Btn = oneMacroActionBean.Btn;
                    macroNewActionBean.KeyName = GamepadKey.GetGamePadKeyNameJoystick(oneMacroActionBean.Btn, oneMacroActionBean.State);
                    macroNewActionBean.Interval = oneMacroActionBean.TriggerTime - lastGameTime;
                    macroNewActionBean.Duration = oneMacroActionBean.TriggerTime - lastJoystickTime;//for playing in mini window
                    macroNewActionBean.State = oneMacroActionBean.State;
                    macroNewActionBean.EventType = oneMacroActionBean.State;
                    if(index == 0)
                    {
                        macroNewActionBean.IsFirst = true;
                    }
                    dic2[btn] = macroNewActionBean;

                    newBean.ListStep.Add(macroNewActionBean);
                    tt++;
                    // A joystick step's Duration counts only from the previous joystick event, and
                    // the first counts from 0: joystick events at 40 and 100 get Durations 40 and
                    // 60.
                    lastJoystickTime = oneMacroActionBean.TriggerTime;
                    lastGameTime = oneMacroActionBean.TriggerTime;
                }

                // Overwritten on every event, so TotalTime is the TriggerTime of the last raw
                // event, whatever its state.
                newBean.TotalTime = oneMacroActionBean.TriggerTime;
                index++;
            }
            // Counts two actions per step. ConvertMacro emits two events for a button step and one
            // for a joystick step.
            newBean.TotalActionNum = newBean.ListStep.Count * 2;
            // The device CycleInterval is stored ten times larger here. ConvertMacro divides by 10
            // with integer division, so a local value of 25 goes back as 2.
            newBean.CycleInterval = oneMacroBean.CycleInterval * 10;
            return newBean;
        }

        /// <summary>
        /// Callers pass a MacroGID here. Checking also records: an id not yet in ReadedMac.txt is
        /// appended with &amp; as separator and false is returned, so only a repeated id returns
        /// true. Example: a file holding "A_1_5" and the id "A_1_6" make the file "A_1_5&amp;A_1_6"
        /// and return false.
        /// </summary>
        public static bool IsReadedMac(string deviceMac)
        {
            string dir = CurrentPath + ConfigDirPath;
            string readedMacFile = dir + ReadedMacFile;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (File.Exists(readedMacFile))
            {
                string content = File.ReadAllText(readedMacFile);
                if (string.IsNullOrEmpty(content))
                {
                    File.WriteAllText(readedMacFile,deviceMac);
                    return false;
                }
                else
                {
                    string[] strs = content.Split("&");
                    ReadedMacList = strs.ToList();

                    if (ReadedMacList.Contains(deviceMac))
                    {
                        return true;
                    }

                    content = content + "&" + deviceMac;
                    File.WriteAllText(readedMacFile, content);
                    return false;
                }
            }
            else
            {
                File.WriteAllText(readedMacFile, deviceMac);

                return false;
            }
        }
        /// <summary>
        /// Packs the low byte of the static ConfigId and btnId into a 16-bit value in machine byte
        /// order. On little-endian machines ConfigId is the low byte, and a btnId of 128 or more
        /// gives a negative result.
        /// </summary>
        public static int GetGPID(byte btnId)
        {
            int gpid = 0;
            byte[] datas = new byte[] { (byte)ConfigId, btnId };
            gpid = BitConverter.ToInt16(datas);
            return gpid;
        }
        /// <summary>
        /// Persistent counter: a missing file yields 1, otherwise the stored value plus one, and
        /// the result is written back, so each call uses up a number. An empty file counts as 1 and
        /// returns 2; text that is not an integer makes Convert.ToInt32 throw.
        /// </summary>
        public static int GetLocalCfgId()
        {
            int retInt = 1;
            string filePath = CurrentPath + ConfigDirPath + LocalConfig;
            if (File.Exists(filePath))
            {
                string str1 = File.ReadAllText(filePath);
                if (string.IsNullOrEmpty(str1))
                {
                    str1 = retInt.ToString();
                }

                retInt = Convert.ToInt32(str1);
                retInt++;
            }

            File.WriteAllText(filePath, retInt.ToString());
            return retInt;
        }

        /// <summary>
        /// Loads every *.macro file in the macro directory, creating the directory first so a fresh
        /// install returns an empty list. FileName is reset to the real file name on disk,
        /// replacing what the JSON holds; a file that is not valid JSON makes JsonConvert throw out
        /// of this method.
        /// </summary>
        public static ObservableCollection<OneMacroNewBean> ReadLocalMacroList()
        {
            if (!Directory.Exists(CurrentPath + ConfigDirPath))
            {
                Directory.CreateDirectory(CurrentPath + ConfigDirPath);
            }

            string[] macroFiles = Directory.GetFiles(CurrentPath + ConfigDirPath, "*.macro");
            ObservableCollection<OneMacroNewBean> listAllMacro = new ObservableCollection<OneMacroNewBean>();
            foreach (string file in macroFiles)
            {
                
                string str1 = File.ReadAllText(file);
                if (str1 != null)
                {
                    OneMacroNewBean newBean = JsonConvert.DeserializeObject<OneMacroNewBean>(str1);
                    newBean.FileName = Path.GetFileName(file);
                    listAllMacro.Add(newBean);
                }
            }

            return listAllMacro;
        }

        /// <summary>
        /// Overload for one device macro given as JSON. It builds steps with press Interval and
        /// press-to-release Duration like ResolveGamepadMacroToLocalMacro, but ignores joystick
        /// states and sets no name, key name, ids or file name before saving.
        /// </summary>
        public static void ResolveMacroAndSaveLoacl(string str, string deviceMac = "", int configId = 0)
        {
            OneMacroBeanGP oneMacroBean = JsonConvert.DeserializeObject<OneMacroBeanGP>(str);
            if (oneMacroBean == null)
            {
                return;
            }
            if (oneMacroBean.ListStep == null || oneMacroBean.ListStep.Count == 0)
            {
                return;
            }

            OneMacroNewBean newBean = new OneMacroNewBean();
            newBean.Btn = oneMacroBean.Btn;
            newBean.ListStep = new ObservableCollection<MacroNewActionBean>();
            //convert gamepad key
            Dictionary<int, int> dic = new Dictionary<int, int>();
            Dictionary<string, MacroNewActionBean> dic2 = new Dictionary<string, MacroNewActionBean>();
            int lastTime = 0;
            int count_begin = 0;
            int count_end = 0;
            int index = 0;
            foreach (GamepadConfigBean.MacroActionBeanGP oneMacroActionBean in oneMacroBean.ListStep)
            {

                if (oneMacroActionBean.State == 1)
                {
                    string btn = oneMacroActionBean.Btn.ToString();
                    dic[oneMacroActionBean.Btn] = oneMacroActionBean.TriggerTime;

                    MacroNewActionBean macroNewActionBean = new MacroNewActionBean();
                    macroNewActionBean.Btn = oneMacroActionBean.Btn;
                    macroNewActionBean.Interval = oneMacroActionBean.TriggerTime - lastTime;
                    if(index == 0)
                    {
                        macroNewActionBean.IsFirst = true;
                    }                    
                    dic2[btn] = macroNewActionBean;

                    newBean.ListStep.Add(macroNewActionBean);
                    count_begin++;
                    lastTime = oneMacroActionBean.TriggerTime;
                }
                if (oneMacroActionBean.State == 0)
                {
                    string btn = oneMacroActionBean.Btn.ToString();
                    if (dic2.ContainsKey(btn))
                    {
                        dic2[btn].Duration = oneMacroActionBean.TriggerTime - dic[oneMacroActionBean.Btn];
                        dic2.Remove(btn);
                    }
                    count_end++;
                }

                index++;
            }

            //save file

            saveOneMacroLocalFile(newBean);
        }



        /// <summary>
        /// Loads a macro from an exported JSON file. Read or parse failures are logged, sent to the
        /// server log, and give null, as does a macro without steps. On success the macro gets a
        /// fresh LocalMacroId, GPID 0 and a file name in the macro directory, and is saved there.
        /// </summary>
        public static OneMacroNewBean ImportMacro(string filePath)
        {
            OneMacroNewBean macroNewBean;
            try
            {
                string fileTxt = File.ReadAllText(filePath);
                macroNewBean = JsonConvert.DeserializeObject<OneMacroNewBean>(fileTxt);
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("ImportMacro exception:" + ex.Message);
                return null;
            }



            if (macroNewBean == null)
            {
                return null;
            }

            if (macroNewBean.ListStep == null || macroNewBean.ListStep.Count == 0)
            {
                return null;
            }

            if (string.IsNullOrEmpty(macroNewBean.Name))
            {
                // An empty name becomes the fixed text 1970_01_01_00_00_00, formatted from the
                // Unix epoch.
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                string s = dt.ToString("yyyy_MM_dd_HH_mm_ss");
                macroNewBean.Name = s;
            }
            macroNewBean.LocalMacroId = GetLocalCfgId();
            macroNewBean.GPID = 0;
            // Example: Name "Jump" with LocalMacroId 12 and no FileName becomes "Jump12" in
            // "Jump12.macro"; if that file already exists the id is appended again, giving
            // "Jump1212".
            if (macroNewBean.FileName == null)
            {

                macroNewBean.Name = macroNewBean.Name + macroNewBean.LocalMacroId;
                macroNewBean.FileName = macroNewBean.Name + MacroFileExtension;
            }
            if (IsHaveSameFileName(macroNewBean.Name) || File.Exists(CurrentPath + ConfigDirPath + Path.GetFileName(macroNewBean.FileName)))
            {
                macroNewBean.Name = macroNewBean.Name + macroNewBean.LocalMacroId;
                macroNewBean.FileName = macroNewBean.Name + MacroFileExtension;
            }
            // Strips any directory part from an imported FileName so the save lands in the macro
            // directory; a kept imported FileName may differ from Name.
            macroNewBean.FileName = Path.GetFileName(macroNewBean.FileName);

            saveOneMacroLocalFile(macroNewBean);

            return macroNewBean;

        }
        /// <summary>
        /// Creates an empty macro file with Btn -1 and no steps, named from the localized default
        /// name. When that name is taken the new local id is appended once, and the result is not
        /// checked again.
        /// </summary>
        public static OneMacroNewBean CreateMacro()
        {
            OneMacroNewBean macroNewBean = new OneMacroNewBean();
            macroNewBean.LocalMacroId = GetLocalCfgId();
            macroNewBean.GPID = 0;
            macroNewBean.Name = StrResources.Key_Macro_New_Name;
            if (IsHaveSameFileName(macroNewBean.Name))
            {
                macroNewBean.Name = macroNewBean.Name + macroNewBean.LocalMacroId;
            }
            macroNewBean.FileName = macroNewBean.Name + MacroFileExtension;
            macroNewBean.Btn = -1;
            macroNewBean.ListStep = new ObservableCollection<MacroNewActionBean>();

            saveOneMacroLocalFile(macroNewBean);
            return macroNewBean;
        }
        /// <summary>
        /// Resolves the path through GetMacroFilePath, so a FileName pointing outside the macro
        /// directory throws ArgumentException before anything is deleted; false means no such file.
        /// </summary>
        public static bool DelMacro(OneMacroNewBean macro)
        {
            string fileName = GetMacroFilePath(macro.FileName);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
                return true;
            }
            else
                return false;

        }       
        /// <summary>
        /// Clones through a JSON round trip and saves the clone under a new name only if the source
        /// file exists. In that case GetLocalCfgId runs twice, so with the counter at 5 the clone
        /// gets LocalMacroId 6 but name suffix 7. Without a source file the clone keeps the old
        /// Name and FileName and is not saved.
        /// </summary>
        public static OneMacroNewBean CopyMacro(OneMacroNewBean macro)
        {
            string fileOld = CurrentPath + ConfigDirPath + macro.FileName;
            OneMacroNewBean newBean = new OneMacroNewBean();
            newBean = DeepClone(macro);
            int localCfgId = GetLocalCfgId();
            if (File.Exists(fileOld))
            {
                //不需要拷贝，直接将对象拷签备份
                newBean.Name = newBean.Name + GetLocalCfgId();
                newBean.LocalMacroId = localCfgId;//加完后的Id
                newBean.FileName = newBean.Name + MacroFileExtension;
                saveOneMacroLocalFile(newBean);
            }
            newBean.LocalMacroId = localCfgId;

            return newBean;
        }
        /// <summary>
        /// Saves under the new name before deleting the old file, so a failed write leaves the old
        /// file in place. Renaming to the current name finds the target file already there and
        /// returns false.
        /// </summary>
        public static bool RenameMacro(OneMacroNewBean macro, string macroName)
        {
            string newFileName = macroName + MacroFileExtension;
            string oldFileName = CurrentPath + ConfigDirPath + macro.FileName;
            string newFilePath = CurrentPath + ConfigDirPath + newFileName;
            // The rename only happens if no file with the new name exists yet. Otherwise it
            // returns false without changing anything.
            if (!File.Exists(newFilePath))
            {

                if (IsHaveSameFileName(macroName))
                {
                    macro.Name = macroName + GetLocalCfgId();
                }
                else
                {
                    macro.Name = macroName;
                }

                macro.FileName = macro.Name + MacroFileExtension;
                saveOneMacroLocalFile(macro);
                File.Delete(oldFileName);
                return true;
            }

            else
            {
                return false;
            }
        }
        /// <summary>
        /// Takes a macro name without extension and checks for that name plus .macro in the macro
        /// directory.
        /// </summary>
        public static bool IsHaveSameFileName(string fileName)
        {
            string filePath = CurrentPath + ConfigDirPath + fileName + MacroFileExtension;
            if (File.Exists(filePath))
            {
                return true;
            }
            return false;
        }
        //sdk中的转换，提供单次宏录制
        public static GamepadConfigBean.OneMacroBeanGP ConvertMacro(string str)
        {
            // Turns local macro JSON back into device events. Each step starts at the running sum
            // of Intervals up to and including its own, and a button step adds a release Duration
            // later. A joystick step becomes one event that keeps state 2 or 3.
            OneMacroNewBean oneMacro = JsonConvert.DeserializeObject<OneMacroNewBean>(str);



            if (oneMacro == null)
            {
                return null;
            }
            if (oneMacro.ListStep == null || oneMacro.ListStep.Count == 0)
            {
                return null;
            }

            GamepadConfigBean.OneMacroBeanGP oneMacroBean = new GamepadConfigBean.OneMacroBeanGP();
            oneMacroBean.Btn = oneMacro.Btn;
            oneMacroBean.ListStep = new List<GamepadConfigBean.MacroActionBeanGP>();
            int lastTime = 0;
            foreach (MacroNewActionBean newActionBean in oneMacro.ListStep)
            {
                GamepadConfigBean.MacroActionBeanGP oneMacroActionBeanBegin = new GamepadConfigBean.MacroActionBeanGP();
                oneMacroActionBeanBegin.TriggerTime = lastTime + newActionBean.Interval;
                oneMacroActionBeanBegin.Btn = newActionBean.Btn;
                oneMacroActionBeanBegin.State = 1;

                GamepadConfigBean.MacroActionBeanGP oneMacroActionBeanEnd = new GamepadConfigBean.MacroActionBeanGP();
                oneMacroActionBeanEnd.TriggerTime = oneMacroActionBeanBegin.TriggerTime + newActionBean.Duration;
                oneMacroActionBeanEnd.Btn = newActionBean.Btn;
                oneMacroActionBeanEnd.State = 0;

                if (newActionBean.EventType == 2 || newActionBean.EventType == 3)
                {
                    oneMacroActionBeanBegin.State = newActionBean.EventType;
                    oneMacroBean.ListStep.Add(oneMacroActionBeanBegin);
                }
                else
                {
                    oneMacroBean.ListStep.Add(oneMacroActionBeanBegin);
                    oneMacroBean.ListStep.Add(oneMacroActionBeanEnd);
                }
                lastTime = lastTime + newActionBean.Interval;
            }

            // Sorting interleaves releases with later presses: A (Interval 100, Duration 500) and
            // B (Interval 200, Duration 50) give events at 100, 300, 350 and 600. List.Sort is not
            // stable, so events with equal TriggerTime can change order.
            oneMacroBean.ListStep.Sort((p1, p2) => p1.TriggerTime.CompareTo(p2.TriggerTime));
            bool isJoystickEvent = false;
            foreach (GamepadConfigBean.MacroActionBeanGP oneAction in oneMacroBean.ListStep)
            {
                // Joystick steps keep their state 2 or 3 from above.
                if (oneAction.State == 2 || oneAction.State == 3)
                {
                    isJoystickEvent = true;
                }
            }
            //防止以摇杆结束的录制宏，松开后手柄仍然为推到尽头，
            if (isJoystickEvent)
            {
                // The added event uses LeftCenterBtn, comes 24 after the last event's TriggerTime
                // and copies that event's state. It is skipped when the last event already uses
                // LeftCenterBtn.
                GamepadConfigBean.MacroActionBeanGP oneMacroActionBeanEnd = oneMacroBean.ListStep.LastOrDefault();
                if (oneMacroActionBeanEnd != null && oneMacroActionBeanEnd.Btn != LeftCenterBtn)
                {
                    GamepadConfigBean.MacroActionBeanGP oneMacroActionBeanLeftEnd = new GamepadConfigBean.MacroActionBeanGP();
                    oneMacroActionBeanLeftEnd.TriggerTime = oneMacroActionBeanEnd.TriggerTime + 24;
                    oneMacroActionBeanLeftEnd.Btn = LeftCenterBtn;
                    oneMacroActionBeanLeftEnd.State = oneMacroActionBeanEnd.State;
                    oneMacroBean.ListStep.Add(oneMacroActionBeanLeftEnd);
                }
            }
           
           
            // Integer division undoes the factor of 10 applied on reading. This overload sets only
            // Btn, ListStep and CycleInterval on the result.
            oneMacroBean.CycleInterval = oneMacro.CycleInterval / 10;

            saveFile(oneMacroBean);

            return oneMacroBean;
        }

        public static GamepadConfigBean.OneMacroBeanGP ConvertMacro(KeyMappingBean oneKeyMappingBean)
        {
            // Converts a key mapping's macro for its KeyId, building events as
            // ConvertMacro(string) does but without the added LeftCenterBtn event, and also fills
            // in the event count and TriggerType.
            OneMacroNewBean oneMacro = oneKeyMappingBean.OneMacroNewAction;



            if (oneMacro == null)
            {
                return null;
            }
            if (oneMacro.ListStep == null || oneMacro.ListStep.Count == 0)
            {
                return null;
            }

            GamepadConfigBean.OneMacroBeanGP oneMacroBean = new GamepadConfigBean.OneMacroBeanGP();
            oneMacroBean.Btn = oneKeyMappingBean.KeyId;


            MacroNewActionBean lastActionBean = oneMacro.ListStep.LastOrDefault();

            oneMacroBean.ListStep = new List<GamepadConfigBean.MacroActionBeanGP>();
            int lastTime = 0;
            foreach (MacroNewActionBean newActionBean in oneMacro.ListStep)
            {
                GamepadConfigBean.MacroActionBeanGP oneMacroActionBeanBegin = new GamepadConfigBean.MacroActionBeanGP();
                oneMacroActionBeanBegin.TriggerTime = lastTime + newActionBean.Interval;
                oneMacroActionBeanBegin.Btn = newActionBean.Btn;
                oneMacroActionBeanBegin.State = 1;

                GamepadConfigBean.MacroActionBeanGP oneMacroActionBeanEnd = new GamepadConfigBean.MacroActionBeanGP();
                oneMacroActionBeanEnd.TriggerTime = oneMacroActionBeanBegin.TriggerTime + newActionBean.Duration;
                oneMacroActionBeanEnd.Btn = newActionBean.Btn;
                oneMacroActionBeanEnd.State = 0;

                if(newActionBean.EventType==2 || newActionBean.EventType == 3)
                {
                    oneMacroActionBeanEnd.State = newActionBean.EventType;
                    oneMacroActionBeanBegin.State = newActionBean.EventType;

                    oneMacroBean.ListStep.Add(oneMacroActionBeanBegin);                    
                }
                else
                {
                    oneMacroBean.ListStep.Add(oneMacroActionBeanBegin);
                    oneMacroBean.ListStep.Add(oneMacroActionBeanEnd);
                }
               
                lastTime = lastTime + newActionBean.Interval;
            }

            oneMacroBean.ListStep.Sort((p1, p2) => p1.TriggerTime.CompareTo(p2.TriggerTime));

            // Splits the count into low and high bytes in machine order, the inverse of the decode
            // in ResolveGamepadMacroToLocalMacro. On a little-endian machine, 300 events give
            // Count_l 44 and Count_h 1, and counts above 65535 lose their upper bytes.
            int cnt = oneMacroBean.ListStep.Count;
            byte[] countBytes = BitConverter.GetBytes(cnt);            
            oneMacroBean.Count_l = countBytes[0];
            oneMacroBean.Count_h = countBytes[1];

            oneMacroBean.TriggerType = oneMacro.TriggerType;

            oneMacroBean.CycleInterval = oneMacro.CycleInterval / 10;

            saveFile(oneMacroBean);

            return oneMacroBean;
        }

        /// <summary>
        /// Serializes the whole bean to JSON and overwrites any file with the same name; the path
        /// check in GetMacroFilePath runs first and may throw.
        /// </summary>
        public static void saveOneMacroLocalFile(OneMacroNewBean oneMacroBean)
        {
            string fileName = GetMacroFilePath(oneMacroBean.FileName);

            File.WriteAllText(fileName, JsonConvert.SerializeObject(oneMacroBean));
        }

        /// <summary>
        /// Keeps macro files inside the macro directory. A name like ..\a.macro resolves outside it
        /// and an empty name resolves to the directory itself, and both throw ArgumentException.
        /// The directory string keeps its trailing separator, so a sibling folder whose name starts
        /// with macro fails the prefix test.
        /// </summary>
        private static string GetMacroFilePath(string fileName)
        {
            string dir = Path.GetFullPath(CurrentPath + ConfigDirPath);
            string fullPath = Path.GetFullPath(Path.Combine(dir, fileName));
            if (!fullPath.StartsWith(dir, StringComparison.OrdinalIgnoreCase) || fullPath.Length == dir.Length)
            {
                throw new ArgumentException("Invalid macro file name: " + fileName);
            }
            return fullPath;
        }

        public static void saveFile(GamepadConfigBean.OneMacroBeanGP oneMacroBean)
        {
        }

        /// <summary>
        /// Copies through a JSON round trip, so only the members that Json.NET serializes carry
        /// over to the result.
        /// </summary>
        public static T DeepClone<T>(T obj)
        {
            var str = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject<T>(str);
        }
    }
}
