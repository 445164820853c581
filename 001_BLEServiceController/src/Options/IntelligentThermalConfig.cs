/*
 * Keeps a fan-speed configuration tree in memory, read from a JSON file under the application's
 * base directory, and hands it out through one lazily created shared instance. Construction loads
 * the file. If the file is missing, unreadable or not a JSON object, a built-in default tree is
 * used instead and written back to disk. The tree runs coolerTypes → cooler key →
 * fanSpeedModes[index] → powerMode → voltage key → "cpu"/"gpu", and each curve is an array of
 * [temperature, rpm] pairs. Getters index straight into that tree, and every update method changes
 * the tree in place and then rewrites the whole file through SaveConfig.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace BLEServiceController.Options
{
    /// <summary>
    /// Holds one parsed JSON tree and no typed model, so callers must know the key layout that the
    /// factory methods below build.
    /// </summary>
    public class IntelligentThermalConfig
    {
        /// <summary>
        /// Resolved once from AppContext.BaseDirectory, so the file sits beside the executable
        /// whatever the current working directory is; SaveConfig creates the config/bs folders when
        /// they are missing.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "config", "bs", "intelligent_thermalv4.json");
        /// <summary>
        /// Every path through LoadConfig assigns this, so it is non-null once the constructor
        /// returns; getters read it and updates mutate it before saving.
        /// </summary>
        private JObject _configData;
        /// <summary>
        /// Set on the first read of Instance and never replaced afterwards.
        /// </summary>
        private static IntelligentThermalConfig _instance;

        /// <summary>
        /// The only way to get an object, since the constructor is private.
        /// </summary>
        public static IntelligentThermalConfig Instance
        {
            get
            {
                // Only the first access constructs the object and reads the file; nothing in this
                // class reloads it, so later edits to the file on disk are not picked up while the
                // instance lives.
                if (_instance == null)
                {
                    _instance = new IntelligentThermalConfig();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so LoadConfig runs only once, when Instance first creates the object.
        /// </summary>
        private IntelligentThermalConfig()
        {
            // Loading happens inside the constructor, so the tree is ready before any getter can
            // be called.
            LoadConfig();
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                // A missing file goes to the else branch, which builds the defaults and writes
                // them out.
                if (File.Exists(ConfigPath))
                {
                    string jsonContent = File.ReadAllText(ConfigPath);
                    // JObject.Parse throws on malformed JSON and on a root that is not an object,
                    // such as an array; control then jumps to the catch, which replaces the tree
                    // with defaults and overwrites the file.
                    _configData = JObject.Parse(jsonContent);
                    
                    // 检查并添加缺失的散热器类型
                    if (_configData["coolerTypes"] != null && 
                        _configData["coolerTypes"]["BS2ProIP"] == null)
                    {
                            // The entry is added only when coolerTypes exists and has no BS2ProIP
                            // key, so a file saved before that key existed gains it in memory.
                            // Nothing is saved here; the addition reaches disk with the next
                            // update call.
                            _configData["coolerTypes"]["BS2ProIP"] = new JObject
                            {
                                ["name"] = "BS2 Pro散热器",
                                ["minRPM"] = 1300,
                                ["maxRPM"] = 4000,
                                ["selectedMode"] = 0,
                                ["fanSpeedModes"] = new JArray
                                {
                                    new JObject
                                    {
                                        // The three modes always come in the same order, and
                                        // modeIndex in the accessors below is the position in this
                                        // array: index 0 has maxRPM 3300 with the silent curves,
                                        // and indexes 1 and 2 both have 4000 with the performance
                                        // curves.
                                        ["name"] = "静音模式",
                                        ["maxRPM"] = 3300,
                                        ["powerMode"] = CreateDefaultSilentPowerModes("BS2Pro")
                                    },
                                    new JObject
                                    {
                                        ["name"] = "性能模式",
                                        ["maxRPM"] = 4000,
                                        ["powerMode"] = CreateDefaultPerformancePowerModes("BS2Pro")
                                    },
                                    new JObject
                                    {
                                        ["name"] = "自定义模式",
                                        ["maxRPM"] = 4000,
                                        ["powerMode"] = CreateDefaultPerformancePowerModes("BS2Pro")
                                    }
                                }
                            };
                    }
                }
                else
                {
                    // The defaults are written out so the next start reads them from the file.
                    _configData = CreateDefaultConfig();
                    // If this save throws, the catch below rebuilds the defaults and tries to save
                    // once more.
                    SaveConfig(); // 保存默认配置到文件
                    // Logging goes to standard output only; no exception leaves the constructor on
                    // this path.
                    Console.WriteLine("智能温控配置文件不存在，已创建默认配置: " + ConfigPath);
                }
            }
            catch (Exception ex)
            {
                // Reached on a failed read, a failed parse, or a failed save from the missing-file
                // branch; in each case the tree is reset to defaults, which drops any partly
                // parsed data.
                _configData = CreateDefaultConfig();
                try
                {
                    // A second save failure is swallowed, so construction still finishes with the
                    // in-memory defaults and the file on disk unchanged.
                    SaveConfig();
                    Console.WriteLine("加载配置文件失败，已创建默认配置: " + ex.Message);
                }
                catch
                {
                    // The message printed is the first exception's, not the one thrown by the
                    // failed save.
                    Console.WriteLine("无法保存默认配置: " + ex.Message);
                }
            }
        }

        #region ///////////////配置创建工厂////////////
        /// <summary>
        /// 创建默认配置
        /// </summary>
        private JObject CreateDefaultConfig()
        {
            // Builds five cooler entries: None, BS1, BS2, BS2Pro and BS2ProIP. Each has name,
            // minRPM, maxRPM, selectedMode 0 and three fanSpeedModes built from the silent and
            // performance builders; the third mode reuses the performance curves.
            return new JObject
            {
                ["coolerTypes"] = new JObject
                {
                    ["None"] = new JObject
                    {
                        ["name"] = "BS1散热器",
                        ["minRPM"] = 1300,
                        ["maxRPM"] = 3000,
                        ["selectedMode"] = 0,
                        ["fanSpeedModes"] = new JArray
                        {
                            new JObject
                            {
                                // The None entry borrows the BS1 curves and mode limits of 2700,
                                // while its own cooler limits are 1300 to 3000.
                                ["name"] = "静音模式",
                                ["maxRPM"] = 2700,
                                ["powerMode"] = CreateDefaultSilentPowerModes("BS1")
                            },
                            new JObject
                            {
                                ["name"] = "性能模式",
                                ["maxRPM"] = 2700,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS1")
                            },
                            new JObject
                            {
                                ["name"] = "自定义模式",
                                ["maxRPM"] = 2700,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS1")
                            }
                        }
                    },
                    ["BS1"] = new JObject
                    {
                        ["name"] = "BS1散热器",
                        ["minRPM"] = 1000,
                        ["maxRPM"] = 2700,
                        ["selectedMode"] = 0,
                        ["fanSpeedModes"] = new JArray
                        {
                            new JObject
                            {
                                // The BS1 cooler limits are 1000 to 2700, and all three modes cap
                                // at 2700.
                                ["name"] = "静音模式",
                                ["maxRPM"] = 2700,
                                ["powerMode"] = CreateDefaultSilentPowerModes("BS1")
                            },
                            new JObject
                            {
                                ["name"] = "性能模式",
                                ["maxRPM"] = 2700,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS1")
                            },
                            new JObject
                            {
                                ["name"] = "自定义模式",
                                ["maxRPM"] = 2700,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS1")
                            }
                        }
                    },
                    ["BS2"] = new JObject
                    {
                        ["name"] = "BS2散热器",
                        ["minRPM"] = 1300,
                        ["maxRPM"] = 3000,
                        ["selectedMode"] = 0,
                        ["fanSpeedModes"] = new JArray
                        {
                            new JObject
                            {
                                // Every BS2 mode has maxRPM 3000, while its 5v curves top out at
                                // 2700 and its 9v and 20v performance curves reach 3000.
                                ["name"] = "静音模式",
                                ["maxRPM"] = 3000,
                                ["powerMode"] = CreateDefaultSilentPowerModes("BS2")
                            },
                            new JObject
                            {
                                ["name"] = "性能模式",
                                ["maxRPM"] = 3000,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS2")
                            },
                            new JObject
                            {
                                ["name"] = "自定义模式",
                                ["maxRPM"] = 3000,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS2")
                            }
                        }
                    },
                    ["BS2Pro"] = new JObject
                    {
                        ["name"] = "BS2 Pro散热器",
                        ["minRPM"] = 1300,
                        ["maxRPM"] = 4000,
                        ["selectedMode"] = 0,
                        ["fanSpeedModes"] = new JArray
                        {
                            new JObject
                            {
                                // BS2Pro is the only type whose modes differ in maxRPM: 3300 for
                                // the first mode and 4000 for the other two.
                                ["name"] = "静音模式",
                                ["maxRPM"] = 3300,
                                ["powerMode"] = CreateDefaultSilentPowerModes("BS2Pro")
                            },
                            new JObject
                            {
                                ["name"] = "性能模式",
                                ["maxRPM"] = 4000,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS2Pro")
                            },
                            new JObject
                            {
                                ["name"] = "自定义模式",
                                ["maxRPM"] = 4000,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS2Pro")
                            }
                        }
                    },
                    ["BS2ProIP"] = new JObject
                    {
                        ["name"] = "BS2 Pro散热器",
                        ["minRPM"] = 1300,
                        ["maxRPM"] = 4000,
                        ["selectedMode"] = 0,
                        ["fanSpeedModes"] = new JArray
                        {
                            new JObject
                            {
                                // Identical to BS2Pro and to the entry LoadConfig adds when
                                // BS2ProIP is missing, so both paths give the same structure.
                                ["name"] = "静音模式",
                                ["maxRPM"] = 3300,
                                ["powerMode"] = CreateDefaultSilentPowerModes("BS2Pro")
                            },
                            new JObject
                            {
                                ["name"] = "性能模式",
                                ["maxRPM"] = 4000,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS2Pro")
                            },
                            new JObject
                            {
                                ["name"] = "自定义模式",
                                ["maxRPM"] = 4000,
                                ["powerMode"] = CreateDefaultPerformancePowerModes("BS2Pro")
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// 创建默认功耗模式配置
        /// </summary>
        private JObject CreateDefaultPowerModes(int minRPM, int maxRPM, bool isPerformance = false)
        {
            // Despite their names, these variables hold fan speeds stepped up from minRPM. With
            // minRPM 1300 and maxRPM 4000 they come to 1300, 1400, 1700, 2000, 2300, 2600 and
            // finally 4000 at 100 degrees.
            int cpuLowTemp = minRPM;
            int cpuMidTemp = cpuLowTemp + 100;
            int cpuHighTemp = cpuMidTemp + 300;
            int cpuVeryHighTemp = cpuHighTemp + 300;
            int cpuExtremeTemp = cpuVeryHighTemp + 300;
            int cpuMaxTemp = cpuExtremeTemp + 300;
            int cpuCriticalTemp = maxRPM;

            // Performance adds 300 to every middle step and leaves the lowest and the maxRPM
            // points alone; the same inputs then give 1300, 1700, 2000, 2300, 2600, 2900 and 4000.
            if (isPerformance)
            {
                // 性能模式使用更高的转速
                cpuMidTemp += 300;
                cpuHighTemp += 300;
                cpuVeryHighTemp += 300;
                cpuExtremeTemp += 300;
                cpuMaxTemp += 300;
            }

            // Eight [temperature, rpm] points from 30 to 100 degrees in steps of 10, with the
            // lowest speed held flat across 30 and 40.
            var cpuCurve = new JArray
            {
                new JArray { 30, cpuLowTemp },
                new JArray { 40, cpuLowTemp },
                new JArray { 50, cpuMidTemp },
                new JArray { 60, cpuHighTemp },
                new JArray { 70, cpuVeryHighTemp },
                new JArray { 80, cpuExtremeTemp },
                new JArray { 90, cpuMaxTemp },
                new JArray { 100, cpuCriticalTemp }
            };

            // Holds the same values as the CPU curve but as a separate array, so the two can be
            // stored side by side.
            var gpuCurve = new JArray
            {
                new JArray { 30, cpuLowTemp },
                new JArray { 40, cpuLowTemp },
                new JArray { 50, cpuMidTemp },
                new JArray { 60, cpuHighTemp },
                new JArray { 70, cpuVeryHighTemp },
                new JArray { 80, cpuExtremeTemp },
                new JArray { 90, cpuMaxTemp },
                new JArray { 100, cpuCriticalTemp }
            };

            // 为5v模式创建默认配置
            var power5vModes = new JObject
            {
                ["cpu"] = cpuCurve.DeepClone(),
                ["gpu"] = gpuCurve.DeepClone()
            };

            // 为9v模式创建默认配置
            var power9vModes = new JObject
            {
                ["cpu"] = cpuCurve.DeepClone(),
                ["gpu"] = gpuCurve.DeepClone()
            };

            // 为20v模式创建默认配置
            var power20vModes = new JObject
            {
                ["cpu"] = cpuCurve.DeepClone(),
                ["gpu"] = gpuCurve.DeepClone()
            };

            // Each voltage key gets its own DeepClone copies of the curves. Unlike the silent and
            // performance builders, the result carries no per-voltage maxRPM, so
            // GetPowerModeMaxRPM finds no value in a tree built this way.
            return new JObject
            {
                ["5v"] = power5vModes,
                ["9v"] = power9vModes,
                ["20v"] = power20vModes
            };
        }

        /// <summary>
        /// 创建默认自定义模式功耗配置（统一转速）
        /// </summary>
        private JObject CreateDefaultCustomPowerModes(int minRPM, int maxRPM)
        {
            // Integer division truncates the step. With 1300 and 4000 the step is 2700 / 7 = 385,
            // giving the points 1300, 1300, 1300, 1685, 2070, 2840, 4000 and 4000.
            int step = (maxRPM - minRPM) / 7;
            var speedCurve = new JArray
            {
                new JArray { 30, minRPM },
                new JArray { 40, minRPM },
                new JArray { 50, minRPM },
                new JArray { 60, minRPM + step },
                new JArray { 70, minRPM + 2 * step },
                new JArray { 80, minRPM + 4 * step },
                new JArray { 90, maxRPM },
                new JArray { 100, maxRPM }
            };

            // The CPU and GPU curves start out the same and are cloned, so each slot holds its own
            // array.
            var power5vModes = new JObject
            {
                ["cpu"] = speedCurve.DeepClone(),
                ["gpu"] = speedCurve.DeepClone()
            };

            // The 9v entry gets the same curve as 5v.
            var power9vModes = new JObject
            {
                ["cpu"] = speedCurve.DeepClone(),
                ["gpu"] = speedCurve.DeepClone()
            };

            // Only the 5v and 9v keys are produced here; there is no 20v key and no per-voltage
            // maxRPM.
            return new JObject
            {
                ["5v"] = power5vModes,
                ["9v"] = power9vModes
            };
        }

        /// <summary>
        /// 创建静音模式功耗配置（根据散热器类型）
        /// </summary>
        private JObject CreateDefaultSilentPowerModes(string type)
        {
            // The arrays start empty, so any type other than the three matched below returns empty
            // curves; GetTempSpeedPoints falls back to its fixed curve for those.
            JArray speedCurve = new JArray();
            JArray speedCurve9V = new JArray();
            JArray speedCurve20V = new JArray();

            // The == comparison is ordinal and case-sensitive, so "bs1" falls through to the empty
            // curves.
            if (type == "BS1")
            {
                // BS1: 最低1300，最高2700
                speedCurve = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                // For BS1 the 5v, 9v and 20v curves are identical: 1300 at 30 to 40 degrees,
                // rising to 2700 from 80 degrees on.
                speedCurve9V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                speedCurve20V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
            }
            else if (type == "BS2")
            {
                // BS2: 最低1300，最高2700
                speedCurve = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                // The BS2 silent curves match BS1 point for point at all three voltages.
                speedCurve9V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                speedCurve20V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
            }
            else if (type == "BS2Pro")
            {
                // BS2Pro: 最低1300，最高3300
                speedCurve = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                // For BS2Pro the 9v curve departs from 5v at 70 degrees (2700 against 2400) and
                // levels off at 3300 from 90 degrees.
                speedCurve9V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2700 },
                    new JArray { 80, 3000 },
                    new JArray { 90, 3300 },
                    new JArray { 100, 3300 }
                };
                // The 20v curve follows 9v except at 100 degrees, where it reaches 3500.
                speedCurve20V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2700 },
                    new JArray { 80, 3000 },
                    new JArray { 90, 3300 },
                    new JArray { 100, 3500 }
                };
            }

            // These maxRPM values are set apart from the curves: 5v is 2700 for every type, 9v is
            // 3300 for BS2Pro and 3000 otherwise, and 20v is 4000 for BS2Pro and 3000 otherwise.
            // For example, the BS2Pro 20v curve tops out at 3500 under a maxRPM of 4000.
            return new JObject
            {
                ["5v"] = new JObject
                {
                    ["maxRPM"] = 2700,
                    ["cpu"] = speedCurve.DeepClone(),
                    ["gpu"] = speedCurve.DeepClone()
                },
                ["9v"] = new JObject
                {
                    ["maxRPM"] = type == "BS2Pro" ? 3300 : 3000,
                    ["cpu"] = speedCurve9V.DeepClone(),
                    ["gpu"] = speedCurve9V.DeepClone()
                },
                ["20v"] = new JObject
                {
                    ["maxRPM"] = type == "BS2Pro" ? 4000 : 3000,
                    ["cpu"] = speedCurve20V.DeepClone(),
                    ["gpu"] = speedCurve20V.DeepClone()
                }
            };
        }

        /// <summary>
        /// 创建性能模式功耗配置（根据散热器类型）
        /// </summary>
        private JObject CreateDefaultPerformancePowerModes(string type)
        {
            // As in the silent builder, unmatched types keep these empty arrays.
            JArray speedCurve = new JArray();
            JArray speedCurve9V = new JArray();
            JArray speedCurve20V = new JArray();

            if (type == "BS1")
            {
                // BS1: 最低1300，最高2700
                speedCurve = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                // The BS1 performance curves are the same as its silent ones at every voltage.
                speedCurve9V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                speedCurve20V = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1300 },
                    new JArray { 50, 1700 },
                    new JArray { 60, 2100 },
                    new JArray { 70, 2400 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
            }
            else if (type == "BS2")
            {
                // BS2: 最低1300，最高2700
                speedCurve = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1700 },
                    new JArray { 50, 2100 },
                    new JArray { 60, 2400 },
                    new JArray { 70, 2700 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                // The BS2 9v and 20v curves start higher, at 1700 from 30 degrees, and level off
                // at 3000 from 80 degrees; its 5v curve reaches 2700 already at 70.
                speedCurve9V = new JArray
                {
                    new JArray { 30, 1700 },
                    new JArray { 40, 1700 },
                    new JArray { 50, 2100 },
                    new JArray { 60, 2400 },
                    new JArray { 70, 2700 },
                    new JArray { 80, 3000 },
                    new JArray { 90, 3000 },
                    new JArray { 100, 3000 }
                };
                speedCurve20V = new JArray
                {
                    new JArray { 30, 1700 },
                    new JArray { 40, 1700 },
                    new JArray { 50, 2100 },
                    new JArray { 60, 2400 },
                    new JArray { 70, 2700 },
                    new JArray { 80, 3000 },
                    new JArray { 90, 3000 },
                    new JArray { 100, 3000 }
                };
            }
            else if (type == "BS2Pro")
            {
                // BS2Pro: 最低1300，最高3300
                speedCurve = new JArray
                {
                    new JArray { 30, 1300 },
                    new JArray { 40, 1700 },
                    new JArray { 50, 2100 },
                    new JArray { 60, 2400 },
                    new JArray { 70, 2700 },
                    new JArray { 80, 2700 },
                    new JArray { 90, 2700 },
                    new JArray { 100, 2700 }
                };
                // BS2Pro at 9v climbs to 3300 by 70 degrees and stays there.
                speedCurve9V = new JArray
                {
                    new JArray { 30, 1700 },
                    new JArray { 40, 1700 },
                    new JArray { 50, 2100 },
                    new JArray { 60, 2700 },
                    new JArray { 70, 3300 },
                    new JArray { 80, 3300 },
                    new JArray { 90, 3300 },
                    new JArray { 100, 3300 }
                };
                // BS2Pro at 20v is the only default curve that reaches 4000, at 90 and 100
                // degrees.
                speedCurve20V = new JArray
                {
                    new JArray { 30, 1700 },
                    new JArray { 40, 1700 },
                    new JArray { 50, 2100 },
                    new JArray { 60, 2700 },
                    new JArray { 70, 3300 },
                    new JArray { 80, 3500 },
                    new JArray { 90, 4000 },
                    new JArray { 100, 4000 }
                };
            }

            // Same maxRPM layout as the silent builder, so GetPowerModeMaxRPM returns the same
            // number for the first mode and for the later two.
            return new JObject
            {
                ["5v"] = new JObject
                {
                    ["maxRPM"] = 2700,
                    ["cpu"] = speedCurve.DeepClone(),
                    ["gpu"] = speedCurve.DeepClone()
                },
                ["9v"] = new JObject
                {
                    ["maxRPM"] = type == "BS2Pro" ? 3300 : 3000,
                    ["cpu"] = speedCurve9V.DeepClone(),
                    ["gpu"] = speedCurve9V.DeepClone()
                },
                ["20v"] = new JObject
                {
                    ["maxRPM"] = type == "BS2Pro" ? 4000 : 3000,
                    ["cpu"] = speedCurve20V.DeepClone(),
                    ["gpu"] = speedCurve20V.DeepClone()
                }
            };
        }
        #endregion
        #region ///////////////配置数据访问方法////////////

        /// <summary>
        /// 获取散热器类型配置
        /// </summary>
        public JObject GetCoolerConfig(string coolerType)
        {
            // The ?. covers only a missing cooler key, which returns null; if coolerTypes itself
            // is absent, indexing the null token throws a NullReferenceException.
            return _configData["coolerTypes"][coolerType]?.ToObject<JObject>();
        }

        /// <summary>
        /// 获取散热器名称
        /// </summary>
        public string GetCoolerName(string coolerType)
        {
            // An unknown coolerType throws here, because "name" is looked up on a null token; the
            // ?. guards only a missing name.
            return _configData["coolerTypes"][coolerType]["name"]?.ToString();
        }

        /// <summary>
        /// 获取模式配置
        /// </summary>
        public JObject GetModeConfig(string coolerType, int modeIndex)
        {
            // modeIndex addresses the fanSpeedModes array by position; an index outside the array
            // throws instead of returning null.
            return _configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]?.ToObject<JObject>();
        }

        /// <summary>
        /// 获取温度-转速曲线
        /// </summary>
        public JArray GetTempSpeedCurve(string coolerType, int modeIndex, string powerMode, string deviceType)
        {
            // In the default tree powerMode is one of "5v", "9v" or "20v" and deviceType is "cpu"
            // or "gpu"; only a missing deviceType yields null, and every earlier missing key
            // throws.
            return _configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]["powerMode"][powerMode][deviceType]?.ToObject<JArray>();
        }

        /// <summary>
        /// 更新温度-转速曲线
        /// </summary>
        public void UpdateTempSpeedCurve(string coolerType, int modeIndex, string powerMode, string deviceType, List<(double temperature, ushort rpm)> points)
        {
            // A null or empty list leaves the curve as it was and skips the save.
            if (points == null || points.Count == 0)
            {
                return;
            }
            
            // 将温度-转速点转换为JArray格式
            var speedCurve = new JArray();
            // Builds a new array of [temperature, rpm] pairs in list order, without sorting or
            // removing duplicates. The array is then stored under deviceType and stored again
            // under "gpu", so editing "cpu" overwrites the GPU curve with the same points. Both
            // writes happen before SaveConfig, so if the save throws, the in-memory change stays.
            foreach (var point in points)
            {
                double temp = point.temperature;
                ushort rpm = point.rpm;
                // Temperatures are stored as JSON floats, so 30 is written as 30.0, and speeds as
                // integers.
                speedCurve.Add(new JArray { temp, rpm });
            }
            
            // 更新配置数据
            _configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]["powerMode"][powerMode][deviceType] = speedCurve;
            //CPU与GPU修改后保持同步
            _configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]["powerMode"][powerMode]["gpu"] = speedCurve;

            // 保存配置
            SaveConfig();
        }

        /// <summary>
        /// 获取温度-转速点位置（用于绘图）
        /// </summary>
        public (double temperature, ushort rpm)[] GetTempSpeedPoints(string coolerType, int modeIndex, string powerMode, string deviceType)
        {
            // Reads through the same path as GetTempSpeedCurve, with the same exceptions for
            // missing keys.
            var speedCurve = GetTempSpeedCurve(coolerType, modeIndex, powerMode, deviceType);
            // An empty curve, as the builders produce for unmatched cooler types, returns this
            // fixed 1300-to-4000 shape whatever the cooler's own limits are.
            if (speedCurve.Count == 0)
            {
                // 返回默认曲线
                return new[]
                {
                    (30.0, (ushort)1300),
                    (40, (ushort)1300),
                    (50, (ushort)1300),
                    (60, (ushort)1600),
                    (70, (ushort)2000),
                    (80, (ushort)2700),
                    (90, (ushort)3600),
                    (100, (ushort)4000)
                };
            }

            // Each pair is cast field by field, index 0 to double and index 1 to ushort; a pair
            // with fewer than two elements throws.
            return speedCurve.Select(point => 
                ((double)point[0], (ushort)point[1])
            ).ToArray();
        }

        /// <summary>
        /// 更新模式的最大转速
        /// </summary>
        public void UpdateModeMaxRPM(string coolerType, int modeIndex, int maxRPM)
        {
            // This sets the mode-level maxRPM, not the per-voltage maxRPM that GetPowerModeMaxRPM
            // reads, so the two can disagree after this call.
            _configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]["maxRPM"] = maxRPM;
            SaveConfig();
        }

        /// <summary>
        /// 获取散热器最大转速
        /// </summary>
        public int GetCoolerMaxRPM(string coolerType)
        {
            // This reads the cooler-level limit. For BS2Pro that is 4000, while its first mode
            // caps at 3300 and that mode's 9v entry at 3300.
            return (int)_configData["coolerTypes"][coolerType]["maxRPM"];
        }

        /// <summary>
        /// 获取散热器最小转速
        /// </summary>
        public int GetCoolerMinRPM(string coolerType)
        {
            // The lower cooler-level limit; the default tree sets it to 1000 for BS1 and 1300 for
            // the other types.
            return (int)_configData["coolerTypes"][coolerType]["minRPM"];
        }

        /// <summary>
        /// 获取指定模式和功耗模式的最大转速
        /// </summary>
        public int GetPowerModeMaxRPM(string coolerType, int modeIndex, string powerMode)
        {
            // The value exists only in trees built by the silent and performance builders, which
            // place maxRPM next to each voltage's cpu and gpu curves.
            return (int)_configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]["powerMode"][powerMode]["maxRPM"];
        }

        /// <summary>
        /// 获取当前选中的模式
        /// </summary>
        public int GetSelectedMode(string coolerType)
        {
            // Unlike the other getters, this one never throws: an unknown cooler or a value that
            // cannot be read as an int gives 0, the first mode.
            try
            {
                var modeToken = _configData["coolerTypes"][coolerType]["selectedMode"];
                // A cooler without a selectedMode key also gives 0 through the null-coalescing
                // fallback.
                return modeToken?.Value<int>() ?? 0;
            }
            catch (Exception)
            {
                return 0; // 默认模式
            }
        }

        /// <summary>
        /// 更新当前选中的模式
        /// </summary>
        public void UpdateSelectedMode(string coolerType, int modeIndex)
        {
            // The index is stored and saved without being checked against the length of
            // fanSpeedModes.
            _configData["coolerTypes"][coolerType]["selectedMode"] = modeIndex;
            SaveConfig();
        }

        /// <summary>
        /// 更新温度-转速曲线
        /// </summary>
        public void UpdateTempSpeedCurve(string coolerType, int modeIndex, string powerMode, string deviceType, JArray speedCurve)
        {
            // Unlike the list overload, this one writes only the given deviceType, does not mirror
            // it to "gpu", and stores a null or empty array as given.
            _configData["coolerTypes"][coolerType]["fanSpeedModes"][modeIndex]["powerMode"][powerMode][deviceType] = speedCurve;
            SaveConfig();
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                // Creates any missing folders on the path first; this does nothing when they
                // already exist.
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                // Serializes the whole tree on every save, so each update rewrites the full file.
                string jsonContent = JsonConvert.SerializeObject(_configData, Formatting.Indented);
                File.WriteAllText(ConfigPath, jsonContent);
            }
            catch (Exception ex)
            {
                // The new exception keeps only the original message and loses its type, and the
                // caller's in-memory change is not rolled back.
                throw new Exception("保存智能温控配置文件失败: " + ex.Message);
            }
        }
#endregion
    }
}
