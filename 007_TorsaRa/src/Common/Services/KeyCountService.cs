/*
 * Counts gamepad button presses and stick pushes for each device, identified by MAC, and saves the
 * counts as JSON in calData.txt. Raw reports arrive as colon-separated hex lines, either one at a
 * time through GetBytesByString or in bulk from origin.txt through ReadAndClearFile. Each report
 * is decoded into bytes for ProcessOriginData, which updates static press-state flags and the
 * current device's counters and then saves the whole list. InitData must run first: it chooses the
 * device and sets the counter object that ProcessOriginData writes into. SendData uploads the
 * saved file as it is.
 */
using TorsaRa.Views.Dialog;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;



namespace TorsaRa.Common.Services
{
    public class KeyCountModel
    {
        public Dictionary<string, int> KeyCount { get; set; }
        public string Mac { get; set; }
        public KeyCountModel()
        {

        }
    }
    /// <summary>
    /// One integer per key, with property names matching the keys of the count dictionaries.
    /// </summary>
    public class KeyCount
    {
        public int Up { get; set; }
        public int Right { get; set; }
        public int Down { get; set; }
        public int Left { get; set; }
        public int A { get; set; }
        public int B { get; set; }
        public int Select { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Start { get; set; }
        public int LB { get; set; }
        public int RB { get; set; }
        public int LT { get; set; }
        public int RT { get; set; }
        public int THL { get; set; }
        public int THR { get; set; }
        public int C { get; set; }
        public int Z { get; set; }
        public int M1 { get; set; }
        public int M2 { get; set; }
        public int M3 { get; set; }
        public int M4 { get; set; }
        public int M5 { get; set; }
        public int M6 { get; set; }
        public int Menu { get; set; }
        public int NULL25 { get; set; }
        public int NULL26 { get; set; }
        public int HOME { get; set; }
        public int BACK { get; set; }
        public int NULL29 { get; set; }
        public int NULL30 { get; set; }
        public int NULL31 { get; set; }
        public int JL { get; set; }
        public int JR { get; set; }
    }

    public class KeyCountData
    {
        public string Mac { get; set; }
        public Dictionary<string, int> KeyCount { get; set; }
    }

    /// <summary>
    /// Root of calData.txt, serialized as {"Data":[{"Mac":"...","KeyCount":{"Up":3,...}}]}, one
    /// entry per device.
    /// </summary>
    public class KeyCountListModel
    {
        public List<KeyCountData> Data { get; set; }
    }


    public static class KeyCountService
    {
        private static string CurrentMac;

        public static Queue<string> RecordQueue = new Queue<string>();

        /// <summary>
        /// Saved counters for all devices. The raw reports are read from a different folder,
        /// logs\data\origin.txt.
        /// </summary>
        private static string RecordData = AppDomain.CurrentDomain.BaseDirectory + @"Service\logs\data\calData.txt";
        private static string filePath = AppDomain.CurrentDomain.BaseDirectory + @"logs\data\origin.txt";

        /// <summary>
        /// Row r holds the keys read from report byte r, and column c is the bit position tested
        /// within that byte.
        /// </summary>
        public static string[,] GamePadKey = new string[,] { { "Up", "Right", "Down", "Left", "A", "B", "Select", "X" },
                                       { "Y","Start","LB","RB","LT","RT","THL","THR" },
                                       { "C","Z","M1","M2","M3","M4","M5","M6"  } };

        /// <summary>
        /// A named system mutex, so any process that opens "FileMutex" also waits on it while
        /// origin.txt is read and emptied.
        /// </summary>
        private static System.Threading.Mutex fileMutex = new System.Threading.Mutex(false, "FileMutex");


        /// <summary>
        /// The in-memory list of all devices. InitData replaces it when the file loads, and
        /// UpdateCalData writes all of it back.
        /// </summary>
        private static KeyCountListModel _keyCountListModel = new KeyCountListModel()
        {
            Data = new List<KeyCountData>()
        };




        /// <summary>
        /// After InitData this is the same object that sits in the list, so increments show up in
        /// the list without copying.
        /// </summary>
        private static KeyCountData _keyCountData;


        private static Dictionary<string, int> keyCounts = new Dictionary<string, int>
        { { "Up", 0 },
        { "Right", 0 },
        { "Down", 0 },
        { "Left", 0 },
        { "A", 0 },
        { "B", 0 },
        { "Select", 0 },
        { "X", 0 },
        { "Y", 0 },
        { "Start", 0 },
        { "LB", 0 },
        { "RB", 0 },
        { "LT", 0 },
        { "RT", 0 },
        { "THL", 0 },
        { "THR", 0 },
        { "C", 0 },
        { "Z", 0 },
        { "M1", 0 },
        { "M2", 0 },
        { "M3", 0 },
        { "M4", 0 },
        { "M5", 0 },
        { "M6", 0 },
        { "Menu", 0 },
        { "NULL25", 0 },
        { "NULL26", 0 },
        { "HOME", 0 },
        { "BACK", 0 },
        { "NULL29", 0 },
        { "NULL30", 0 },
        { "NULL31", 0 },
        { "JL", 0 },
        { "JR", 0 },
        };


        /// <summary>
        /// True while a key has been seen held. A press is counted when a later report shows it
        /// released, so holding a key through many reports counts once.
        /// </summary>
        public static bool[,] PushKeyStatus = new bool[3, 8];

        /// <summary>
        /// Latch flags for the sticks. Each stays set until its stick returns to within the
        /// threshold, so one push counts once.
        /// </summary>
        public static bool IsCalRightJoystick = false;
        public static bool IsCalLeftJoystick = false;

        /// <summary>
        /// When the record file exists, the whole list is loaded and this device's saved entry,
        /// if any, becomes the current counter.
        /// </summary>
        public static void InitData(string Mac)
        {
            // Clearing the counter first ensures a previous device's counts are never kept when
            // this MAC has no saved entry.
            CurrentMac = Mac;
            _keyCountData = null;
            if (File.Exists(RecordData))
            {
                string jsonString = File.ReadAllText(RecordData);

                _keyCountListModel = JsonConvert.DeserializeObject<KeyCountListModel>(jsonString);
                _keyCountData = _keyCountListModel.Data.FirstOrDefault((KeyCountData data) => data.Mac == CurrentMac);
            }
            if (_keyCountData == null)
            {
                // A fresh all-zero counter is made for this device only when no saved entry exists
                // for it yet.
                _keyCountData = new KeyCountData
                {
                    Mac = CurrentMac,
                    KeyCount = new Dictionary<string, int>
                    {
                        {
                            "Up",
                            0
                        },
                        {
                            "Right",
                            0
                        },
                        {
                            "Down",
                            0
                        },
                        {
                            "Left",
                            0
                        },
                        {
                            "A",
                            0
                        },
                        {
                            "B",
                            0
                        },
                        {
                            "Select",
                            0
                        },
                        {
                            "X",
                            0
                        },
                        {
                            "Y",
                            0
                        },
                        {
                            "Start",
                            0
                        },
                        {
                            "LB",
                            0
                        },
                        {
                            "RB",
                            0
                        },
                        {
                            "LT",
                            0
                        },
                        {
                            "RT",
                            0
                        },
                        {
                            "THL",
                            0
                        },
                        {
                            "THR",
                            0
                        },
                        {
                            "C",
                            0
                        },
                        {
                            "Z",
                            0
                        },
                        {
                            "M1",
                            0
                        },
                        {
                            "M2",
                            0
                        },
                        {
                            "M3",
                            0
                        },
                        {
                            "M4",
                            0
                        },
                        {
                            "M5",
                            0
                        },
                        {
                            "M6",
                            0
                        },
                        {
                            "Menu",
                            0
                        },
                        {
                            "NULL25",
                            0
                        },
                        {
                            "NULL26",
                            0
                        },
                        {
                            "HOME",
                            0
                        },
                        {
                            "BACK",
                            0
                        },
                        {
                            "NULL29",
                            0
                        },
                        {
                            "NULL30",
                            0
                        },
                        {
                            "NULL31",
                            0
                        },
                        {
                            "JL",
                            0
                        },
                        {
                            "JR",
                            0
                        }
                    }
                };

                // The new counter is placed in the list so that the next save includes this
                // device.
                KeyCountData keyCountData = _keyCountListModel.Data.FirstOrDefault((KeyCountData data) => data.Mac == _keyCountData.Mac);
                if (keyCountData != null)
                {
                    keyCountData.KeyCount = _keyCountData.KeyCount;
                }
                else
                {
                    _keyCountListModel.Data.Add(_keyCountData);
                }
            }
        }

        /// <summary>
        /// Makes sure the list holds the current device's counters, by replacing the dictionary of
        /// a matching entry or appending a new one.
        /// </summary>
        public static void UpdateLocalList()
        {
            KeyCountData obj = _keyCountListModel.Data.FirstOrDefault((KeyCountData data) => data.Mac == CurrentMac);
            if (obj != null)
            {
                obj.KeyCount = _keyCountData.KeyCount;
            }
            else
            {
                _keyCountListModel.Data.Add(_keyCountData);
            }
        }

        public static void UpdateCalData()
        {
            KeyCountService.UpdateLocalList();

            string content = JsonConvert.SerializeObject(_keyCountListModel);
            // The whole file is rewritten on every call, once per processed report.
            File.WriteAllText(RecordData, content);
        }


        public static void ProcessOriginData(object readBuffer22) 
        {
            // Input is copied into a fixed 32-byte buffer, cut if longer and zero-padded if
            // shorter. A non-array argument leaves all zeros, and a zero stick byte centres to
            // -128 or +128, a length of about 181, which counts as a push.
            byte[] readBuffer = new byte[32];
            if (readBuffer22 is byte[] sourceBuffer)
            {
                Array.Copy(sourceBuffer, readBuffer, Math.Min(sourceBuffer.Length, readBuffer.Length));
            }
            bool isChange = false; //判断是否改变

            byte keyNum = 0; //按键序号

            byte curValue; //当前器件对应值

            byte[] ReadData = new byte[8];
            // Buttons are read from report bytes 4, 5 and 9. Only the first three of these eight
            // slots are used, one per row of GamePadKey.
            ReadData[0] = readBuffer[4];
            ReadData[1] = readBuffer[5];
            ReadData[2] = readBuffer[9];

            int xleft = (int)readBuffer[0]; //左摇杆X偏移值
            int yleft = (int)readBuffer[1]; //左摇杆Y偏移值
            int xright = (int)readBuffer[2]; //右摇杆X偏移值
            int yright = (int)readBuffer[3]; //右摇杆Y偏移值

            // Centres each axis on 0x80 and flips Y so that up is positive. Raw X 0xE0 gives 96
            // and raw Y 0x80 gives 0, so the length is 96, above 80, and the stick counts as
            // pushed.
            xleft -= 0x80;
            yleft = 0x80 - yleft;
            xright -= 0x80;
            yright = 0x80 - yright;

            //小于80扰动 大于80为摇杆摇动

            double leftAngle = Math.Sqrt(xleft * xleft + yleft * yleft);
            double rightAngle = Math.Sqrt(xright * xright + yright * yright);

            if (!KeyCountService.IsCalLeftJoystick)
            {
                if (leftAngle > 80)
                {
                    KeyCountService.IsCalLeftJoystick = true;
                    _keyCountData.KeyCount["JL"]++;
                }
            }
            else if (leftAngle <= 80)
            {
                KeyCountService.IsCalLeftJoystick = false;
            }

            if (!KeyCountService.IsCalRightJoystick)
            {
                if (rightAngle > 80)
                {
                    KeyCountService.IsCalRightJoystick = true;
                    _keyCountData.KeyCount["JR"]++;
                }
            }
            else if (rightAngle <= 80)
            {
                KeyCountService.IsCalRightJoystick = false;
            }

            try
            {
                for (int i = 0, ii = 0; i < GamePadKey.GetLength(0); i++, ii++)
                {
                    // Row i reads its own report byte and tests each column c with
                    // DataUtils.GetBit(curValue, c).
                    curValue = ReadData[i];

                    for (int c = 0; c < GamePadKey.GetLength(1); c++, keyNum++)
                    {
                        string currentKey = GamePadKey[ii, c];

                        if (KeyCountService.PushKeyStatus[ii, c])
                        {
                            if (!DataUtils.GetBit(curValue, c))
                            {
                                KeyCountService.PushKeyStatus[ii, c] = false;
                                isChange = true;

                                // Counts loaded from an older file may lack a key, so the
                                // increment is skipped for keys that are not present.
                                if (_keyCountData.KeyCount.ContainsKey(currentKey))
                                {
                                    _keyCountData.KeyCount[currentKey]++;
                                }


                                FLog.d($"currentKey:{currentKey}__count:{_keyCountData.KeyCount[currentKey]}");

                                break;
                            }
                        }

                        if (DataUtils.GetBit(curValue, c))
                        {
                            if (!KeyCountService.PushKeyStatus[ii, c])
                            {
                                KeyCountService.PushKeyStatus[ii, c] = true;// 按键按下 
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FLog.d("ex:" + ex.Message);
            }

            // Saves after every report, including one whose parsing threw an exception.
            UpdateCalData();
        }

        /// <summary>
        /// Splits on ':' and drops the last piece, which lines ending in ':' leave empty. "0A:FF:"
        /// gives the bytes 0x0A and 0xFF, and an empty piece in the middle stays 0.
        /// </summary>
        public static void GetBytesByString(string  line)
        {
            if(string.IsNullOrEmpty(line))
            {
                return;
            }

            // 使用 ':' 作为分隔符将字符串拆分成字符串数组
            string[] byteStrings = line.Split(':');

            // 创建一个和字符串数组长度相同的字节数组
            byte[] bytes = new byte[byteStrings.Length-1];

            // 遍历字符串数组，将每个字符串转换成字节并存储在字节数组中
            for (int i = 0; i < byteStrings.Length - 1; i++)
            {
                if(!string.IsNullOrEmpty(byteStrings[i]))
                {
                    bytes[i] = Convert.ToByte(byteStrings[i], 16); // 使用 16 进制解析字符串
                }
            }
            KeyCountService.ProcessOriginData(bytes);
        }

        /// <summary>
        /// The object parameter matches the TimerCallback shape and is not read. The work runs on
        /// the thread pool, so the call returns at once.
        /// </summary>
        public static void ReadAndClearFile(object state)
        {

           Task.Run(() =>
            {
                FLog.d("ReadAndClearFile");
                try
                {
                    if (fileMutex.WaitOne())
                    {

                        if (File.Exists(filePath))
                        {
                            // 读取文件内容
                            string[] linesRead = System.IO.File.ReadAllLines(filePath);

                            foreach (string line in linesRead)
                            {
                                if (string.IsNullOrEmpty(line))
                                {
                                    continue;
                                }

                                // 使用 ':' 作为分隔符将字符串拆分成字符串数组
                                string[] byteStrings = line.Split(':');

                                // 创建一个和字符串数组长度相同的字节数组
                                byte[] bytes = new byte[byteStrings.Length - 1];

                                // 遍历字符串数组，将每个字符串转换成字节并存储在字节数组中
                                for (int i = 0; i < byteStrings.Length - 1; i++)
                                {
                                    if (!string.IsNullOrEmpty(byteStrings[i]))
                                    {
                                        // A non-hex piece throws and ends the whole batch inside
                                        // the outer catch, so the file is not emptied and its
                                        // lines are read again next time.
                                        bytes[i] = Convert.ToByte(byteStrings[i], 16); // 使用 16 进制解析字符串
                                    }
                                }

                                KeyCountService.ProcessOriginData(bytes);
                            }

                            // Emptied while the mutex is still held, so lines are not counted
                            // twice and nothing written between the read and the clear is lost by
                            // processes that take the same mutex.
                            File.WriteAllText(filePath, string.Empty);
                        }

                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("发生异常: " + ex.Message + "___" + ex.StackTrace);
                }
                finally
                {
                    fileMutex.ReleaseMutex();
                    // Saves the counters even when reading failed, after the mutex has been
                    // released.
                    KeyCountService.UpdateCalData();
                }
            });
        }

        public static void SendData()
        {
            if (File.Exists(RecordData))
            {
                string jsonString = File.ReadAllText(RecordData);

                // Sends the saved JSON text as it is, all devices included. Nothing is sent when
                // no counts have been saved yet.
                LibCommon.Utils.DataReport.PostKeyCount(jsonString);
            }
        }

    }
}
