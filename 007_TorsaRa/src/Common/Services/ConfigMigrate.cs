/*
 * Moves per-device game configuration lists from the old localConfig layout into a shared folder
 * that holds one .fdg file per named config, and then manages that shared folder. MigrateConfigs
 * walks each device_* folder and passes its common/config.fdg to ConvertConfig, which splits the
 * JSON list of GameConfig into one JSON file per entry. The export, name-check and listing methods
 * all work on the folder returned by GetTargetFullName, which is the share folder combined with
 * the selected device's FirmwareName from UniqueData.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.Game;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorsaRa.Common.Services
{
    class ConfigMigrate
    {
        /// <summary>
        /// Old layout: each device_* subfolder here may hold common/config.fdg.
        /// </summary>
        private string SourcePath = AppDomain.CurrentDomain.BaseDirectory + @"\config\localConfig";
        /// <summary>
        /// Migration destination; whether it already has any content decides if migration runs at
        /// all.
        /// </summary>
        private string TargetPath = AppDomain.CurrentDomain.BaseDirectory + @"\config\share";
        private string FileExtension = "*.fdg";

        public void MigrateConfigs()
        {
            FLog.d("MigrateConfigs1");
            // Migration runs at most once: any file or subfolder already in the share folder
            // counts as done, so nothing is overwritten or resumed. The share folder is created
            // before the source check, so when the source is missing it stays empty and the next
            // call checks again.
            if (Directory.Exists(TargetPath) && (Directory.GetFiles(TargetPath).Length > 0 || Directory.GetDirectories(TargetPath).Length > 0))
            {
                FLog.d("配置文件已存在，无需迁移!");
                return;
            }
            else
            {
                Directory.CreateDirectory(TargetPath);
            }
            if (!Directory.Exists(SourcePath))
            {
                FLog.d($"未找到配置文件: {SourcePath}");
                return;
            }
           

            var deviceFolders = Directory.GetDirectories(SourcePath, "device_*");

            foreach (var deviceFolder in deviceFolders)
            {
                var commonFolder = Path.Combine(deviceFolder, "common");
                var configFile = Path.Combine(commonFolder, "config.fdg");
                FLog.d("MigrateConfigs1"+configFile);
                FLog.d("MigrateConfigs2:" + deviceFolder);
                if (File.Exists(configFile))
                {
                    try
                    {
                        // The pattern "device_*" guarantees at least one underscore, so parts[1]
                        // exists; "device_abc" gives the folder "abc". A failure for one device is
                        // logged and the loop moves on to the next device.
                        var parts = Path.GetFileName(deviceFolder).Split('_');
                        FLog.d("parts:"+JsonConvert.SerializeObject(parts));
                        var headsetFolder = Path.Combine(TargetPath, parts[1]);
                        Directory.CreateDirectory(headsetFolder);

                        var targetFilePath = Path.Combine(headsetFolder, Path.GetFileName(commonFolder) + ".fdg");
                        ConvertConfig(configFile, headsetFolder);
                        FLog.d($"迁移了 {configFile} 到 {targetFilePath}");
                    }
                    catch (Exception ex)
                    {
                        FLog.d("MigrateConfigs1 exception:"+ex.StackTrace);
                    }
                }
                else
                {
                    FLog.d($"未找到配置文件: {configFile}");
                }
            }
        }

        public void ConvertConfig(string configFile, string targetFullPath)
        {

            var TargetFullPath = targetFullPath;
            string jsonString = File.ReadAllText(configFile);
            FLog.d("MigrateConfigs2"+TargetFullPath);
            if (!string.IsNullOrEmpty(jsonString))
            {
                // A null or empty list writes nothing. Entries with an empty Name are skipped. The
                // Name is used as the file name without passing through ConvertToSafeName, so
                // entries sharing a Name overwrite one another and the last one wins.
                var gameConfigList = JsonConvert.DeserializeObject<List<GameConfig>>(jsonString);
                if (gameConfigList != null && gameConfigList.Count > 0)
                {
                    foreach (var gameConfig in gameConfigList)
                    {
                        string strName = gameConfig.Name?.ToString();
                        int id = gameConfig.LocalCfgId;
                        if (!string.IsNullOrEmpty(strName))
                        {
                            // 生成新的配置文件名
                            string newFileName = $"{strName}.fdg";
                            string fullPath = Path.Combine(TargetFullPath, newFileName);
                            FLog.d("MigrateConfigs2" + fullPath);
                            // 写入新的配置文件
                            try
                            {
                                File.WriteAllText(fullPath, JsonConvert.SerializeObject(gameConfig));
                            }
                            catch (Exception ex)
                            {

                            }
                            FLog.d("生成了新配置文件：" + fullPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and writes nothing when a file with the same safe name already exists.
        /// CheckNameExists also creates the device folder, so the write below has a directory to go
        /// into.
        /// </summary>
        public bool ExportConfig(GameConfig gameConfig)
        {
            var fullFileName = GetTargetFullName();
            if (CheckNameExists(gameConfig))
            {
                return false;
            }
            string profilename = ConvertToSafeName(gameConfig.Name);
            string fileName = profilename + ".fdg";
            string fullPath = Path.Combine(fullFileName, fileName);
            File.WriteAllText(fullPath, JsonConvert.SerializeObject(gameConfig));
            return true;
        }

        public bool CheckNameExists(GameConfig gameConfig)
        {
            var fullFileName = GetTargetFullName();
            if (!Directory.Exists(fullFileName))
            {
                Directory.CreateDirectory(fullFileName);
            }
            bool isCheck = false;
            string profilename = ConvertToSafeName(gameConfig.Name) + ".fdg";
            // 获取所有.fdg文件
            string[] files = Directory.GetFiles(fullFileName, FileExtension, SearchOption.AllDirectories);

            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                if (fileName.Equals(profilename, StringComparison.OrdinalIgnoreCase))
                {
                    isCheck = true;
                    break;
                }
            }
            return isCheck;
        }

        /// <summary>
        /// Returns true when the name is too long. UTF-16 uses 2 bytes per ordinary character, so
        /// nine characters such as "ABCDEFGHI" give 18 bytes, which is more than 16.
        /// </summary>
        public bool CheckNameLength(GameConfig gameConfig)
        {

            string profilename = ConvertToSafeName(gameConfig.Name);
            // 使用 UTF-16 编码计算字节长度
            int byteLength = Encoding.Unicode.GetBytes(profilename).Length;
            return byteLength > 16;
        }

        public string ConvertToSafeName(string original)
        {
            // The character class removes backslash, slash, colon, asterisk, question mark, double
            // quote, angle brackets, pipe and NUL, so "A/B:C" becomes "ABC". Regex.Replace throws
            // when the original string is null.
            string illegalChars = "[\\\\/:*?\"<>|\\0]";
            string safeName = Regex.Replace(original, illegalChars, "");
            return safeName;
        }

        public string GetTargetFullName()
        {
            // With no selected device the second part is empty, Path.Combine returns TargetPath
            // itself, and the callers then work on the share root.
            return Path.Combine(TargetPath, UniqueData.SelFDGDeviceInfo?.FirmwareName ?? string.Empty);
        }

        /// <summary>
        /// Returns null when the device folder is missing, but an empty list when the folder exists
        /// with no files. Callers must handle both cases. Results are sorted newest first by last
        /// write time, which is read again from disk for each file.
        /// </summary>
        public List<ConfigFileDetails> GetFilesList()
        {
            var fullFileName = GetTargetFullName();
            List<ConfigFileDetails> files = new List<ConfigFileDetails>();
            if (Directory.Exists(fullFileName))
            {
                // 获取当前目录和所有子目录中的所有文档及其修改时间
                string[] allFiles = Directory.GetFiles(fullFileName, "*.fdg", SearchOption.AllDirectories);
                foreach (string filePath in allFiles)
                {
                    var fileInfo = new FileInfo(filePath);

                    files.Add(new ConfigFileDetails()
                    {
                        FileName = Path.GetFileNameWithoutExtension(fileInfo.Name),
                        FilePath = fileInfo.FullName
                    });
                }
            }
            else
            {
                return null;
            }
            // 按照修改时间降序排列文件
            return files.OrderByDescending(f => new FileInfo(f.FilePath).LastWriteTime).ToList();
        }
    }

    /// <summary>
    /// One entry from GetFilesList: the name without its .fdg extension, plus the full path.
    /// </summary>
    public class ConfigFileDetails
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
