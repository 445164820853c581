/*
 * Wraps several INI files under the application's config folder. CommonLocalSetting,
 * FDGLocalGameConfig, LocalGameConfig and LocalSetting follow one pattern: getInstance creates a
 * single cached instance whose constructor makes the folder and an empty file if missing and
 * stores the path in that class's own static configFile, which ReadIni and WriteIni pass to
 * ConfigHelper. Read failures are logged locally and sent to the server, and the read returns an
 * empty string. LocalGameConfig also strips -1 entries on first creation, and IniFileHandler
 * rewrites one section as integer key=value pairs for LocalGameConfig.Update.
 */
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TorsaRa.Common.Config.Local
{
    internal class CommonLocalSetting
    {
        public static CommonLocalSetting mLocalSettingConfig;
        protected static string configBasePath = AppDomain.CurrentDomain.BaseDirectory + "config\\";

        protected static string settingConfigFileName = "Setting.ini";

        /// <summary>
        /// Set only by the constructor, so it stays null until the first instance exists; each
        /// class here declares its own static configFile, so their paths do not overwrite one
        /// another.
        /// </summary>
        protected static string configFile;

        /// <summary>
        /// The constructor is public, so creating a second instance bypasses the cached one but
        /// points configFile at the same path again.
        /// </summary>
        public CommonLocalSetting()
        {
            if (!Directory.Exists(configBasePath))
            {
                Directory.CreateDirectory(configBasePath);
            }
            configFile = configBasePath + settingConfigFileName;
            if (!File.Exists(configFile))
            {
                // File.Create returns an open stream; disposing it at once releases the handle so
                // later reads and writes can open the file.
                File.Create(configFile).Dispose();
            }
        }

        public static CommonLocalSetting getInstance()
        {
            if (mLocalSettingConfig == null)
            {
                mLocalSettingConfig = new CommonLocalSetting();
            }
            return mLocalSettingConfig;
        }

        public string ReadIni(string section, string key)
        {
            string result = "";
            try
            {
                result = ConfigHelper.ReadIni(section, key, "", 8, configFile);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                // The assignment in the try never completed, so this returns the initial empty
                // string.
                return result;
            }
            return result;
        }

        public long WriteIni(string section, string key, string value)
        {
            return ConfigHelper.WriteIni(section, key, value, configFile);
        }
    }




    internal class FDGLocalGameConfig
    {
        public static string BaseConfigBasePath = AppDomain.CurrentDomain.BaseDirectory + "config\\localConfig\\";
        public static string configBasePath = "";

        public static FDGLocalGameConfig mLocalSettingConfig;
        public static string settingConfigFileName = "FDGLocalGameConfig.ini";
        public const string SelGameConfigRegion = "SelGameConfigId";
        public const string SelGameModPlatformRegion = "SelGameModPlatformRegion";
        public const string LocalCFGIDToGamePadCFGID = "LocalCFGIDToGamePadCFGID";
        public const string GamePadCFGIDToLocalCFGID = "GamePadCFGIDToLocalCFGID";

        protected static string configFile;

        public FDGLocalGameConfig()
        {
            // The folder is named after the selected device's firmware name; when SelFDGDeviceInfo
            // is null the name is empty and the folder becomes "device_\". Because getInstance
            // caches the first instance, the path fixed here stays in use even if another device
            // is selected later.
            configBasePath = BaseConfigBasePath + "device_" + DataManager.UniqueData.SelFDGDeviceInfo?.FirmwareName + "\\";
            if (!Directory.Exists(configBasePath))
            {
                Directory.CreateDirectory(configBasePath);
            }
            configFile = configBasePath + settingConfigFileName;
            if (!File.Exists(configFile))
            {
                File.Create(configFile).Dispose();
            }
        }

        public static FDGLocalGameConfig getInstance()
        {
            if (mLocalSettingConfig == null)
            {
                mLocalSettingConfig = new FDGLocalGameConfig();
            }
            return mLocalSettingConfig;
        }

        public string ReadIni(string section, string key)
        {
            string result = "";
            try
            {
                result = ConfigHelper.ReadIni(section, key, "", 8, configFile);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                return result;
            }
            return result;
        }

        public long WriteIni(string section, string key, string value)
        {
            return ConfigHelper.WriteIni(section, key, value, configFile);
        }

        /// <summary>
        /// Win32 WritePrivateProfileString imported from kernel32 and called directly by
        /// RemoveIniKey instead of going through ConfigHelper.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);
        public void RemoveIniKey(string section, string key)
        {
            WritePrivateProfileString(section, key, null, configFile); // 将值设置为null可删除项
        }

        /// <summary>
        /// Renames a section: only the first line exactly equal to "[regionName]" is changed, with
        /// no trimming and a case-sensitive comparison, so for regionName "A" neither " [A]" nor
        /// "[a]" matches. The whole file is written back even when nothing matched. Errors are
        /// logged and sent to the server, never thrown.
        /// </summary>
        public void ReplaceINIRegionValue(string regionName, string newValue)
        {
            if (!File.Exists(configFile))
            {
                return;
            }

            try
            {
                // 读取INI文件的所有行
                string[] lines = File.ReadAllLines(configFile);

                // 寻找[A0:00:10:54]行并将其值修改为A0:x:x:x
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i] == "[" + regionName + "]")
                    {
                        lines[i] = "[" + newValue + "]";

                        break;
                    }
                }

                // The write has its own try so a write failure is logged the same way as a read
                // failure without reaching the outer handler.
                try
                {
                    File.WriteAllLines(configFile, lines);
                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                }
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
            }

        }



    }



    public class LocalGameConfig
    {
        public static string configBasePath = AppDomain.CurrentDomain.BaseDirectory + "config\\localConfig\\";

        public static LocalGameConfig mLocalSettingConfig;
        public static string settingConfigFileName = "LocalGameConfig.ini";
        public const string SelGameConfigRegion = "SelGameConfigId";
        public const string SelGameModPlatformRegion = "SelGameModPlatformRegion";
        public const string LocalCFGIDToGamePadCFGID = "LocalCFGIDToGamePadCFGID";
        public const string GamePadCFGIDToLocalCFGID = "GamePadCFGIDToLocalCFGID";

        protected static string configFile;

        /// <summary>
        /// Only ReplaceINIRegionValue takes this lock; ReadIni, WriteIni, Update and RemoveIniKey
        /// do not.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// Private, so getInstance is the only way to obtain an instance.
        /// </summary>
        private LocalGameConfig()
        {
            if (!Directory.Exists(configBasePath))
            {
                Directory.CreateDirectory(configBasePath);
            }
            configFile = configBasePath + settingConfigFileName;
            if (!File.Exists(configFile))
            {
                File.Create(configFile).Dispose();
            }
        }

        public static LocalGameConfig getInstance()
        {
            if (mLocalSettingConfig == null)
            {
                mLocalSettingConfig = new LocalGameConfig();
                // Runs FixIniFile once, right after the first instance has made sure the file
                // exists, so -1 entries are gone before any caller reads through this instance.
                if (!string.IsNullOrEmpty(configFile))
                {
                    FixIniFile(configFile);
                }
            }
            return mLocalSettingConfig;
        }

        public string ReadIni(string section, string key)
        {
            string result = "";
            try
            {
                result = ConfigHelper.ReadIni(section, key, "", 8, configFile);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                return result;
            }
            return result;
        }

        public void WriteIni(string section, string key, string value)
        {
            // Keys that parse as negative integers are dropped silently: "-1" is not written,
            // while "3" and "abc" are.
            if (int.TryParse(key, out int keyInt) && keyInt < 0)
            {
                return;
            }
            ConfigHelper.WriteIni(section, key, value, configFile);
        }

        /// <summary>
        /// Sets the mapping of integer key to integer value in section through IniFileHandler,
        /// which also drops any other key already mapped to that value. Negative integer keys or
        /// values return without writing. A key or value that is not an integer leaves its parsed
        /// number at 0, and that 0 is what gets written. Exceptions are only printed to the
        /// console.
        /// </summary>
        public void Update(string section, string key, string value)
        {
            try
            {
                // The section is parsed before the negative checks, so a non-integer line inside
                // it throws here even when the input would be rejected.
                IniFileHandler handler = new IniFileHandler(configFile, section);
                if (int.TryParse(key, out int keyInt) && keyInt < 0)
                {
                    return;
                }
                if (int.TryParse(value, out int valueInt) && valueInt < 0)
                {
                    return;
                }
                handler.UpdateLocalConfigId(keyInt,  valueInt);
                Console.WriteLine("Local Config ID for Onboard Config 3 in section [A0:00:10:54] updated to 18, and any existing association with 18 has been removed.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);
        public void RemoveIniKey(string section, string key)
        {
            WritePrivateProfileString(section, key, null, configFile); // 将值设置为null可删除项
        }

        /// <summary>
        /// Same renaming as FDGLocalGameConfig.ReplaceINIRegionValue, but the read, edit and write
        /// run under lockObj so two calls on this instance do not interleave.
        /// </summary>
        public void ReplaceINIRegionValue(string regionName, string newValue)
        {
            if (!File.Exists(configFile))
            {
                return;
            }

            lock (lockObj)
            {
                try
                {
                    // 读取INI文件的所有行
                    string[] lines = File.ReadAllLines(configFile);

                    // 寻找[A0:00:10:54]行并将其值修改为A0:x:x:x
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (lines[i] == "[" + regionName + "]")
                        {
                            lines[i] = "[" + newValue + "]";

                            break;
                        }
                    }


                    // 将修改后的行写回INI文件

                    try
                    {
                        File.WriteAllLines(configFile, lines);
                    }
                    catch (Exception e)
                    {
                        FLog.LogException(e);
                        ALiErrLogUtils.SendLogToServer(e);
                    }
                }
                catch (Exception ex)
                {
                    FLog.LogException(ex);
                    ALiErrLogUtils.SendLogToServer(ex);
                }
            }
        }

        /// <summary>
        /// Deletes every line whose trimmed text starts with "-1=" or ends with "=-1" and writes
        /// the file back even when nothing changed. For example "-1=4", "3=-1" and "1=-1" are
        /// removed, while "-10=3" and "2=-10" are kept. Errors are only printed to the console.
        /// </summary>
        public static void FixIniFile(string filePath)
        {
            try
            {
                // 读取文件内容到字符串列表
                List<string> lines = new List<string>(File.ReadAllLines(filePath));

                // 遍历每一行，找到并删除以"-1"开头或结尾的行
                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i].Trim(); // 移除两端空白字符
                    if (line.StartsWith("-1=") || line.EndsWith("=-1"))
                    {
                        lines.RemoveAt(i);
                        i--; // 由于删除了一行，需要回退索引指针
                    }
                }

                // 将修改后的内容写回文件
                File.WriteAllLines(filePath, lines);
                Console.WriteLine("INI file fixed successfully.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fixing INI file: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Reads one section's integer key=value pairs into configMapping when constructed, lets
    /// UpdateLocalConfigId change them, and writes that section back; each read and write works
    /// against the file on disk at that moment.
    /// </summary>
    internal class IniFileHandler
    {
        private Dictionary<int, int> configMapping;
        private string filePath;
        private string section;

        public IniFileHandler(string filePath, string section)
        {
            this.filePath = filePath;
            this.section = section;
            this.configMapping = new Dictionary<int, int>();
            ParseIniFile();
        }

        /// <summary>
        /// The header is matched on the trimmed line, but the section ends at any later untrimmed
        /// line that begins with "[" and ends with "]". Lines that do not split into exactly two
        /// parts on "=" are skipped, so blank lines and "a=b=c" are ignored, while a two-part line
        /// that is not two integers makes int.Parse throw out of the constructor. A repeated key
        /// keeps its last value, and a missing section leaves the mapping empty.
        /// </summary>
        private void ParseIniFile()
        {
            string[] lines = File.ReadAllLines(filePath);
            bool inTargetSection = false;

            foreach (var line in lines)
            {
                if (line.Trim().Equals($"[{section}]"))
                {
                    inTargetSection = true;
                    continue;
                }

                if (inTargetSection && line.StartsWith("[") && line.EndsWith("]"))
                {
                    // End of target section
                    break;
                }

                if (inTargetSection)
                {
                    var parts = line.Split('=');
                    if (parts.Length == 2)
                    {
                        int key = int.Parse(parts[0]);
                        int value = int.Parse(parts[1]);
                        configMapping[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps each local ID mapped from a single onboard ID: the first entry already holding
        /// newLocalConfigId is removed before the new pair is set. For example {1=5, 2=7} with (3,
        /// 5) becomes {2=7, 3=5}, and the section is then rewritten.
        /// </summary>
        public void UpdateLocalConfigId(int onboardConfigId, int newLocalConfigId)
        {
            // Remove the association with the new local config ID if it exists
            var conflictPair = configMapping.FirstOrDefault(kvp => kvp.Value == newLocalConfigId);
            // FirstOrDefault yields the default pair, key 0 and value 0, when nothing matches;
            // that case becomes -1 so no entry is removed.
            int conflictKey = conflictPair.Equals(default(KeyValuePair<int, int>)) ? -1 : conflictPair.Key;
            if (conflictKey >=0)
            {
                configMapping.Remove(conflictKey);
            }

            // Update the mapping
            configMapping[onboardConfigId] = newLocalConfigId;

            // Write back to the file
            WriteIniFile();
        }

        /// <summary>
        /// Re-reads the file so other sections keep any changes made since parsing. If the header
        /// is absent it is appended at the end. The section ends at the next line starting with "["
        /// or at the end of the file, and everything in between, including blank lines and
        /// comments, is replaced by the dictionary's pairs in its enumeration order.
        /// </summary>
        private void WriteIniFile()
        {
            var lines = File.ReadAllLines(filePath).ToList();
            var sectionStartIndex = lines.FindIndex(line => line.Trim().Equals($"[{section}]"));
            if (sectionStartIndex == -1)
            {
                lines.Add($"[{section}]");
                sectionStartIndex = lines.Count - 1;
            }
            var sectionEndIndex = lines.FindIndex(sectionStartIndex + 1, line => line.StartsWith("["));

            if (sectionEndIndex == -1)
            {
                sectionEndIndex = lines.Count;
            }

            // Remove existing section content
            lines.RemoveRange(sectionStartIndex + 1, sectionEndIndex - sectionStartIndex - 1);

            // Insert updated section content
            var updatedSectionContent = configMapping.Select(kvp => $"{kvp.Key}={kvp.Value}").ToList();
            lines.InsertRange(sectionStartIndex + 1, updatedSectionContent);

            File.WriteAllLines(filePath, lines);
        }
    }



    /// <summary>
    /// Same lazily created INI wrapper as CommonLocalSetting, for LocalSetting.ini in
    /// config\trigger\, the folder LocalTriggerGameConfig also writes its JSON list to.
    /// </summary>
    public class LocalSetting
    {
        protected static string configBasePath = AppDomain.CurrentDomain.BaseDirectory + "config\\trigger\\";

        public static LocalSetting mLocalSettingConfig;
        protected static string settingConfigFileName = "LocalSetting.ini";

        protected static string configFile;

        public LocalSetting()
        {
            if (!Directory.Exists(configBasePath))
            {
                Directory.CreateDirectory(configBasePath);
            }
            configFile = configBasePath + settingConfigFileName;
            if (!File.Exists(configFile))
            {
                File.Create(configFile).Dispose();
            }
        }

        public static LocalSetting getInstance()
        {
            if (mLocalSettingConfig == null)
            {
                mLocalSettingConfig = new LocalSetting();
            }
            return mLocalSettingConfig;
        }

        public string ReadIni(string section, string key)
        {
            string result = "";
            try
            {
                result = ConfigHelper.ReadIni(section, key, "", 8, configFile);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                return result;
            }
            return result;
        }

        public long WriteIni(string section, string key, string value)
        {
            return ConfigHelper.WriteIni(section, key, value, configFile);
        }
    }
}
