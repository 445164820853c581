/*
 * Counts gamepad button releases and joystick pushes from raw input reports and tracks per-device
 * usage time, keeping all records in one JSON file, calData.txt under logs\data in the application
 * base directory. All state is static and shared: CurrentMac chooses the record, _keyCountData
 * holds the counts being incremented, and _keyCountListModel holds every record written to disk.
 * InitData, directly or through UpdateStartUserTime, must run first to set CurrentMac and
 * _keyCountData, since ProcessOriginData ignores reports until _keyCountData exists. UpdateCalData
 * merges the current record into the list and rewrites the whole file, and UpdateEndUserTime adds
 * elapsed session time before saving.
 */
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace LibCommon.Services.Data
{
    /// <summary>
    /// A single set of counters, pressed-key states and joystick latches serves whichever device
    /// CurrentMac names, so all pads share PushKeyStatus and the joystick flags.
    /// </summary>
    public class KeyCountService
    {
        //按键标识定义数组
        public static string[,] GamePadKey = new string[,]
        {
                {
                    "Up", "Right", "Down", "Left", "A", "B", "Select", "X"
                },
                {
                    "Y", "Start", "LB", "RB", "LT", "RT", "THL", "THR"
                },
                {
                    "C", "Z", "M1", "M2", "M3", "M4", "M5", "M6"
                }
        };

        public static  System.Collections.Generic.Queue<string> RecordQueue = new System.Collections.Generic.Queue<string>();
        // 定义全局文件锁
        private static Mutex fileMutex = new Mutex(false, "FileMutex");
        /// <summary>
        /// BaseDir ends in a backslash so the file name can be appended directly; the folder is
        /// only created on save, in UpdateCalData.
        /// </summary>
        private static string BaseDir = AppDomain.CurrentDomain.BaseDirectory + @"logs\data\";
        private static string RecordData = BaseDir + "calData.txt";

        /// <summary>
        /// Starts with an empty list so InitData's no-file branch can add to Datas; InitData
        /// replaces it wholesale when the file exists.
        /// </summary>
        private static KeyCountListModel _keyCountListModel = new KeyCountListModel { Datas = new List<KeyCountData>() };
        public static string CurrentMac;
        /// <summary>
        /// The record ProcessOriginData increments; after InitData it is either the list entry for
        /// CurrentMac or a fresh record not yet in the list.
        /// </summary>
        private static KeyCountData _keyCountData;
        private static Dictionary<string, int> keyCounts = new Dictionary<string, int>
        {
            { "Up", 0 }, { "Right", 0 }, { "Down", 0 }, { "Left", 0 },
            { "A", 0 }, { "B", 0 }, { "Select", 0 }, { "X", 0 },
            { "Y", 0 }, { "Start", 0 }, { "LB", 0 }, { "RB", 0 },
            { "LT", 0 }, { "RT", 0 }, { "THL", 0 }, { "THR", 0 },
            { "C", 0 }, { "Z", 0 }, { "M1", 0 }, { "M2", 0 },
            { "M3", 0 }, { "M4", 0 }, { "M5", 0 }, { "M6", 0 },
            { "Menu", 0 }, { "NULL25", 0 }, { "NULL26", 0 }, { "HOME", 0 },
            { "BACK", 0 }, { "NULL29", 0 }, { "NULL30", 0 }, { "NULL31", 0 },
            { "JL", 0 }, { "JR", 0 },
        };

        /// <summary>
        /// 初始化按键统计数据对象
        /// 功能说明：
        /// 初始化静态变量_keyCountData，用于存储按键计数数据对象。
        /// 创建一个新的KeyCountData实例，设置其Mac地址和默认的KeyCount字典。
        /// 返回初始化后的_keyCountData实例。
        /// </summary>
        /// <returns></returns>
        public static KeyCountData InitCountData()
        {
            // Builds a zeroed record for CurrentMac stamped with the current time and stores it in
            // _keyCountData without adding it to _keyCountListModel; InitData or UpdateLocalList
            // adds it. JL and JR must stay in this key set because ProcessOriginData increments
            // them without a key check, while button names missing from it are skipped.
            _keyCountData = new KeyCountData
            {
                Mac = CurrentMac,
                StartTime = CommonUtils.GetUnixTimestamp(),
                KeyCount = new Dictionary<string, int>
                {
                    { "Up", 0 }, { "Right", 0 }, { "Down", 0 }, { "Left", 0 },
                    { "A", 0 }, { "B", 0 }, { "Select", 0 }, { "X", 0 },
                    { "Y", 0 }, { "Start", 0 }, { "LB", 0 }, { "RB", 0 },
                    { "LT", 0 }, { "RT", 0 }, { "THL", 0 }, { "THR", 0 },
                    { "C", 0 }, { "Z", 0 }, { "M1", 0 }, { "M2", 0 },
                    { "M3", 0 }, { "M4", 0 }, { "M5", 0 }, { "M6", 0 },
                    { "Menu", 0 }, { "NULL25", 0 }, { "NULL26", 0 }, { "HOME", 0 },
                    { "BACK", 0 }, { "NULL29", 0 }, { "NULL30", 0 }, { "NULL31", 0 },
                    { "JL", 0 }, { "JR", 0 }
                }
            };
            return _keyCountData;
        }
        /// <summary>
        /// 更新启动用户时间
        /// 功能说明：
        /// 初始化数据：调用InitData方法初始化必要的数据。
        /// 检查数据列表：检查_keyCountListModel及其Datas属性是否有效且不为空。
        /// 查找和更新数据：使用LINQ查询找到与当前MAC地址匹配的数据项，并更新其StartTime为当前时间戳。
        /// 日志记录：记录找到的数据项和更新后的数据项。
        /// 保存数据：调用UpdateCalData方法保存更新后的数据。
        /// </summary>
        /// <param name="Mac"></param>
        public static void UpdateStartUserTime(string Mac)
        {
            // InitData sets CurrentMac and reloads or creates the records before the lookup below.
            InitData(Mac);
            if (_keyCountListModel.Datas != null && _keyCountListModel.Datas.Count > 0)
            {
                KeyCountData existingData = _keyCountListModel.Datas.FirstOrDefault(data => data.Mac == CurrentMac);
                FLog.d("existingData1:" + JsonConvert.SerializeObject(existingData));

                // When the MAC has no saved record nothing is written here; the new record from
                // InitData is added on the next UpdateCalData.
                if (existingData != null)  
                {
                    existingData.StartTime = CommonUtils.GetUnixTimestamp();
                    UpdateCalData();
                    FLog.d("existingData2:" + JsonConvert.SerializeObject(existingData));
                }
            }
        }

        /// <summary>
        /// 更新结束用户时间
        /// 功能说明：
        /// 检查Mac是否有效：如果CurrentMac为空或空字符串，则方法直接返回。
        /// 查找和更新数据：使用LINQ查询找到与当前MAC地址匹配的数据项，并更新其EndTime为当前时间戳。
        /// 计算使用时间：如果数据项的EndTime大于StartTime且两者都大于一定值，则计算并累加使用时间。
        /// 保存数据：调用UpdateCalData方法保存更新后的数据。
        /// </summary>
        public static void UpdateEndUserTime()
        {
            // Without a MAC set by InitData there is no record to time, so the call does nothing.
            if (!string.IsNullOrEmpty(CurrentMac))
            {
                KeyCountData existingData = _keyCountListModel.Datas.FirstOrDefault(data => data.Mac == CurrentMac);

                if (existingData != null)
                {
                    existingData.EndTime    = CommonUtils.GetUnixTimestamp();
                    // Both stamps must exceed 1000000000 and the end must come after the start;
                    // example: start 1700000000 and end 1700003600 add 3600 to UseTime. Nothing is
                    // saved when the check fails.
                    if (existingData.EndTime > existingData.StartTime && existingData.StartTime > 1000000000 && existingData.EndTime > 1000000000)
                    {
                        // A UseTime already above 1000000000 is restarted from 0 before adding.
                        if(existingData.UseTime > 1000000000)
                        {
                            existingData.UseTime = 0;
                        }
                        // StartTime is not advanced, so each call adds the whole span since the
                        // last UpdateStartUserTime or InitCountData; call UpdateStartUserTime
                        // before the next measurement to count each span once.
                        existingData.UseTime    += existingData.EndTime - existingData.StartTime;

                        UpdateCalData();
                    }


                }
            }
        }


        /// <summary>
        /// 初始化数据
        /// 功能说明：
        /// 设置当前MAC地址：将传入的Mac地址赋值给CurrentMac。
        /// 检查记录文件是否存在：如果记录文件RecordData存在，则尝试反序列化文件内容并查找与当前MAC地址匹配的数据。如果未找到匹配数据或発生异常，则调用InitCountData初始化数据。
        /// 记录文件不存在：如果记录文件不存在，则调用InitCountData初始化数据，并将其添加到_keyCountListModel中（如果尚未添加）。然后更新匹配的数据项或添加新数据项，并记录初始化的_keyCountListModel。
        /// </summary>
        /// <param name="Mac"></param>
        public static void InitData(string Mac)
        {
            CurrentMac = Mac;
            if(File.Exists(RecordData))
            {
                try
                {
                    // A reload replaces every in-memory record, so counts not yet saved with
                    // UpdateCalData are dropped here.
                    _keyCountListModel = JsonConvert.DeserializeObject<KeyCountListModel>(File.ReadAllText(RecordData));
                    // When found, _keyCountData is the list entry itself, so later increments
                    // change the record UpdateCalData writes.
                    _keyCountData = _keyCountListModel.Datas.FirstOrDefault(data => data.Mac == CurrentMac);
                    if(_keyCountData == null)
                    {
                        _keyCountData = InitCountData();
                    }

                }
                catch (Exception ex)
                {
                    // Any failure reading or parsing the file keeps the current list, or a new
                    // empty one if parsing gave null, and starts a fresh record that the next save
                    // writes over the file.
                    if (_keyCountListModel == null)
                    {
                        _keyCountListModel = new KeyCountListModel { Datas = new List<KeyCountData>() };
                    }
                    _keyCountData = InitCountData();
                }
            }
            else
            {
                // No file yet: the record goes into the in-memory list at once so the first
                // UpdateCalData creates the file with it.
                _keyCountData = InitCountData();

                // On an empty list this adds the record, and the lookup below then finds that same
                // object, so it is not added twice.
                if (_keyCountListModel.Datas == null || _keyCountListModel.Datas.Count == 0)
                {
                    _keyCountListModel.Datas.Add(_keyCountData);
                }

                KeyCountData existingData = _keyCountListModel.Datas.FirstOrDefault(data => data.Mac == _keyCountData.Mac);
                if (existingData != null)
                {
                    // An existing entry for this MAC gets the new zeroed dictionary by reference,
                    // so its counts restart and later increments through _keyCountData show up in
                    // the entry.
                    existingData.KeyCount = _keyCountData.KeyCount;
                }
                else
                {
                    _keyCountListModel.Datas.Add(_keyCountData);
                }

                FLog.d("Init _keyCountListModel:" + JsonConvert.SerializeObject(_keyCountListModel));
            }
        }

        /// <summary>
        /// 更新本地列表
        /// 功能说明：
        /// 检查数据列表是否存在：如果_keyCountListModel为空，则方法直接返回。
        /// 初始化数据列表：如果_keyCountListModel.Datas由于某些原因为空，则初始化它为一个新的空列表。
        /// 更新或添加数据项：使用LINQ查询找到与当前MAC地址匹配的数据项。如果找到，则更新其KeyCount为_keyCountData中的KeyCount；否则，将_keyCountData添加到_keyCountListModel的Datas集合中。
        /// </summary>
        public static void UpdateLocalList()
        {
            if (_keyCountListModel == null)
            {
                return;
            }
            // 确保datas不为null
            if (_keyCountListModel.Datas == null)
            {
                _keyCountListModel.Datas = new List<KeyCountData>();
            }
            // Assigning KeyCount below shares one dictionary between the entry and _keyCountData
            // from then on.
            KeyCountData existingData = _keyCountListModel.Datas.FirstOrDefault(data => data.Mac == CurrentMac);
            if (existingData != null)
            {
                existingData.KeyCount = _keyCountData.KeyCount;
            }
            // The current pad may have no record yet (InitData is run for XInput pads only).
            else if (_keyCountData != null)
            {
                _keyCountListModel.Datas.Add(_keyCountData);
            }

        }

        /// <summary>
        /// 更新校准数据
        /// 功能说明：
        /// 调用UpdateLocalList方法更新本地列表。
        /// 检查目录是否存在：如果BaseDir不存在，则创建它。
        /// 写入文件：将_keyCountListModel序列化为JSON字符串并写入文件。
        /// </summary>
        public static void UpdateCalData()
        {
            // Merges the current record first so the file includes counts held only in
            // _keyCountData.
            UpdateLocalList();
            if (!Directory.Exists(BaseDir))
            {
                Directory.CreateDirectory(BaseDir);
            }
            // Overwrites the file with the whole list each time, not only the current MAC's
            // record.
            File.WriteAllText(RecordData, JsonConvert.SerializeObject(_keyCountListModel));
        }

        /// <summary>
        /// 处理原始数据
        /// 功能说明：
        /// 检查数据：如果_keyCountData为空，则方法直接返回。
        /// 初始化变量：初始化用于处理原始数据的变量。
        /// 构建数据数组：根据readBuffer构建一个包含按键状态的数据数组eData。
        /// 计算摇杆位置：根据readBuffer中的值计算左右摇杆的位置，并判断它们是否超过了设定的阈值（48）。
        /// 记录摇杆位置：如果摇杆位置超过了阈值且尚未记录，则更新相应的计数器。
        /// 记录按键状态：遍历GamePadKey数组，检查每个按键的状态，并更新相应的计数器。
        /// 异常处理：捕获并记录在处理过程中可能发生的任何异常。
        /// </summary>
        /// <param name="readBuffer"></param>
        public static void ProcessOriginData(byte[] readBuffer)
        {
            // Reports are ignored until InitData or InitCountData has created a record.
            if(_keyCountData == null)
            {
                return;
            }
            var buttonBits = (byte)0;
            byte eData;
            // readBuffer must hold at least 10 bytes; a shorter array throws
            // IndexOutOfRangeException here, outside the try below. Row i of GamePadKey names the
            // bits of data[i].
            byte[] data =
                    {
                            readBuffer[4] /*控制盘按键*/,
                            readBuffer[5] /*方向键->摇杆->扳机按键*/,
                            readBuffer[9] /*热区按键*/,
                    };
            int x1 = readBuffer[0];
            int y1 = readBuffer[1];
            int x2 = readBuffer[2];
            int y2 = readBuffer[3];
            // Axes are centred at 128 and Y is negated so up is positive; example: x=200, y=128
            // gives (72, 0) and a distance of 72, above the threshold of 48.
            x1 = x1 - 128;
            y1 = -y1 + 128;
            x2 = x2 - 128;
            y2 = -y2 + 128;

            // 计算左摇杆的欧几里得距离
            double distanceLeftJoystick = Math.Sqrt(x1 * x1 + y1 * y1);
            // 计算右摇杆的欧几里得距离
            double distanceRightJoystick = Math.Sqrt(x2 * x2 + y2 * y2);
            // The latch is set on the first push past 48 and cleared when the stick is back within
            // 48. So each stick counts once per push.
            if (!IsCalLeftJoystick && (distanceLeftJoystick > 48))
            {
                IsCalLeftJoystick = true;
                _keyCountData.KeyCount["JL"]++;

            }
            else if (distanceLeftJoystick <= 48)
            {
                IsCalLeftJoystick = false;
            }
            if (!IsCalRightJoystick && distanceRightJoystick > 48)
            {
                IsCalRightJoystick = true;
                _keyCountData.KeyCount["JR"]++;

            }
            else if (distanceRightJoystick <= 48)
            {
                IsCalRightJoystick = false;
            }
            try
            {
                // Buttons count on release: a bit that was set in an earlier report and is clear
                // now adds one. Example: bit 4 of readBuffer[4] set in one report and clear in the
                // next counts "A" once, on the second report.
                for (int i = 0; i < GamePadKey.GetLength(0); i++)
                {

                    eData = data[i];
                    for (int j = 0; j < GamePadKey.GetLength(1); j++)
                    {
                        var btnType = GamePadKey[i, j];
                        // The break after a release ends the scan of that byte for this report, so
                        // bits after j are compared on a later call; a name missing from KeyCount
                        // still clears its pressed state but is not counted.
                        if (PushKeyStatus[i, j] && !DataUtils.GetBit(eData, j))
                        {
                            PushKeyStatus[i, j] = false;
                            if (!_keyCountData.KeyCount.ContainsKey(btnType))
                            {
                                break;
                            }
                            _keyCountData.KeyCount[btnType]++;
                            break;
                        }
                        else if (DataUtils.GetBit(eData, j) && !PushKeyStatus[i, j])
                        {
                            PushKeyStatus[i, j] = true;
                        }
                        buttonBits++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the button loop are only logged; counts already incremented in this
                // call stay.
                FLog.d("ex:" + ex.Message);
            }

        }


        /// <summary>
        /// 可用于测试使用的将字符流转换为数组进行计算
        /// 功能说明：
        /// 检查输入行：如果输入的line为空或null，则方法直接返回。
        /// 分割字符串：将输入的字符串line按冒号:分割，得到一个字符串数组。
        /// 初始化字节数组：根据分割后的字符串数组长度初始化一个字节数组data。
        /// 转换字符串为字节：遍历字符串数组，将每个非空字符串从十六进制转换为字节，并存储到data数组中。
        /// 处理字节数组：调用ProcessOriginData方法处理转换后的字节数组。
        /// </summary>
        /// <param name="line"></param>
        public static void GetBytesByString(string line)
        {
            // 检查输入行是否有效
            if (string.IsNullOrEmpty(line))
            {
                return;
            }
            // Each colon ends one hex byte and the final segment is dropped, so "80:7F:" yields
            // two bytes; an empty middle segment stays 0, and a non-hex one throws
            // FormatException, which is not caught.
            String[] strArray = line.Split(':');
            byte[] data = new byte[strArray.Length - 1];
            for (int i = 0; i < strArray.Length - 1; i++)
            {
                if (!string.IsNullOrEmpty(strArray[i]))
                {
                    data[i] = Convert.ToByte(strArray[i], 16);
                }
            }
            // At least ten segments before the last are needed, matching the bytes
            // ProcessOriginData reads.
            ProcessOriginData(data);
        }

        /// <summary>
        /// Pressed state per GamePadKey cell, in the same 3 by 8 shape; it persists across calls
        /// and InitData does not reset it, so a key held while switching devices is counted on
        /// release for the new one.
        /// </summary>
        public static bool[,] PushKeyStatus = new bool[3, 8];
        /// <summary>
        /// Latches that make each stick count once per push past the threshold.
        /// </summary>
        public static bool IsCalRightJoystick = false;
        public static bool IsCalLeftJoystick = false;

    }


    /// <summary>
    /// One device's record, matched by exact Mac string; the times are values from
    /// CommonUtils.GetUnixTimestamp, and UseTime accumulates end minus start.
    /// </summary>
    public class KeyCountData
    {
        public string Mac { get; set; }
        public Dictionary<string, int> KeyCount { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public long UseTime { get; set; }

    }

    /// <summary>
    /// Root object serialized to calData.txt, holding one entry per MAC.
    /// </summary>
    public class KeyCountListModel
    {
        public List<KeyCountData> Datas { get; set; }

    }
}
