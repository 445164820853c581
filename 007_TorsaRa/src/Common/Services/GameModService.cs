/*
 * Installs, detects, checks for updates and removes a game's mod files, and finds the game's Steam
 * folder. InstallMod downloads a zip into the app's tmp folder and unpacks it into the game
 * folder, or into the app folder when ModStartType is 1. It then writes a JSON log of every
 * unpacked file under config\trigger, named by the game's Id. That log is the state the other
 * methods share: IsInstallMod checks that it exists, IsModUpdate compares its Version with the
 * game's, and UnInstallMod deletes the files it lists and then the log itself. The Steam lookup
 * reads SteamPath from the registry and then scans libraryfolders.vdf, and all user messages go
 * through MainWindowViewModel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Model.Trigger;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels;
using TorsaRa.Views.Dialog;
using ICSharpCode.SharpZipLib.Zip;
using LibCommon.Common.Delegate;
using LibCommon.Model;
using LibCommon.Utils;
using Microsoft.Win32;
using MColor = System.Windows.Media.Color;
using Newtonsoft.Json;
using TorsaRa.Common.Services.Protocol;

namespace TorsaRa.Common.Services
{
    /**
     *    游戏Mod服务
     */
    class GameModService
    {
        /// <summary>
        /// The game that every method reads. The log file path is built from its Id, so changing
        /// this field points IsInstallMod, IsModUpdate and UnInstallMod at another game's log.
        /// </summary>
        public GameListTriggerModel currentSelectedGame;
        /// <summary>
        /// Bound to DownloadCallBackFunc in the constructor and handed to HttpRequest.DownloadFile
        /// by InstallMod.
        /// </summary>
        public IDelegateCallback DownloadCallBack { get; private set; }

        /// <summary>
        /// The same relative folder that GetInstallModLogFilePath writes out as a literal.
        /// </summary>
        public const string saveCFileDir = @"config\trigger\";

        public GameModService(GameListTriggerModel obj)
        {
            currentSelectedGame = obj;
            // The method group is assigned to the callback, so the integer the download reports is
            // shown by DownloadCallBackFunc.
            DownloadCallBack = DownloadCallBackFunc;
        }

        /// <summary>
        /// Builds the launch path as GamePath + "\" + ExePath + ExeName, so a non-empty ExePath
        /// must end with a separator. For example, "D:\Games\X", "bin\" and "x.exe" give
        /// "D:\Games\X\bin\x.exe".
        /// </summary>
        private void StartGame()
        {
            if (currentSelectedGame.ExeName != "" && currentSelectedGame.GamePath != "")
            {
                string startFile = currentSelectedGame.GamePath + "\\" + currentSelectedGame.ExePath + currentSelectedGame.ExeName; //启动文件

                if (File.Exists(startFile))
                {
                    var ret = CommonUtils.StartProgress(startFile);
                    ShowSuccess("启动成功");
                }
                else
                {
                    ShowError("启动失败,未检测到游戏启动程序!");
                }
            }
            else
            {
                // An empty GamePath reports that no launcher was found. Any other failure of the
                // check above, such as an empty ExeName, reports a configuration error.
                if (currentSelectedGame.GamePath == "")
                {
                    ShowError("启动失败,未检测到游戏启动程序!");
                }
                else
                {
                    ShowError("启动失败,配置参数错误");
                }

            }
        }
        /**
         *    安装Mod
         */
        public async Task<bool> InstallMod()
        {
            // The loading indicator is switched on before the early returns below, and each of
            // those paths switches it off again.
            MainWindowViewModel.GetInstance().UpdateLoading(true);
            // Mods go into the game folder by default. ModStartType 1 redirects them to the
            // application's own base directory.
            string InstallPath = currentSelectedGame.GamePath;
            if (currentSelectedGame.ModStartType == 1)
            {
                InstallPath = System.AppDomain.CurrentDomain.BaseDirectory;
            }
            // IsNeedDownMod 0 means there is nothing to fetch, so the method counts as a success
            // without touching files or writing a log.
            if (currentSelectedGame.IsNeedDownMod == 0)
            {
                MainWindowViewModel.GetInstance().UpdateLoading(false);
                return true;
            }
            // Only value 1 with an empty URL stops here. Any other non-zero value goes on to the
            // download with whatever URL is set.
            if (currentSelectedGame.IsNeedDownMod == 1 && string.IsNullOrEmpty(currentSelectedGame.ModDownLoadUrl))
            {
                ShowError("Mod下载链接异常");
                MainWindowViewModel.GetInstance().UpdateLoading(false);
                return false;
            }
            string DownLoadUrl = currentSelectedGame.ModDownLoadUrl;

            // 下载zip 解压到当前游戏目录

            string SavePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\tmp\\";

            string SaveFileExt = ".zip";
            // The game id plus Unix seconds keeps repeated downloads apart, for example
            // "lannomexMod12_1700000000.zip".
            string SaveFileName = "lannomexMod" + currentSelectedGame.Id.ToString() + "_" + new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds().ToString() + SaveFileExt;

            // The method continues as soon as this call returns. The check below decides whether a
            // zip is there to unpack.
            HttpRequest.DownloadFile(DownLoadUrl, SavePath, SaveFileName, DownloadCallBack);

            FLog.d("ModInstallPath:" + InstallPath);

            // A missing download returns false without an error message, and no temporary file is
            // left to delete.
            if (!File.Exists(SavePath + SaveFileName))
            {
                MainWindowViewModel.GetInstance().UpdateLoading(false);
                return false;
            }

            // The stream is opened outside the try block, so the outer finally can close it and
            // delete the temporary zip on every later path, including failures.
            ZipInputStream zipInputStream = new ZipInputStream(File.Open(SavePath + SaveFileName, FileMode.Open));

            
            ModInstallLogModel mInstallModLog = new ModInstallLogModel();

            try
            {
                //获取压缩文件ZipInputStream中的下一个实体
                ZipEntry zipEntryFromZippedFile = zipInputStream.GetNextEntry();

                // TargetPath is saved so that UnInstallMod deletes from the folder actually used
                // now, even if GamePath or ModStartType change later. Version is what IsModUpdate
                // compares against.
                mInstallModLog.GameId = currentSelectedGame.Id;
                mInstallModLog.TargetPath = InstallPath;
                mInstallModLog.Version = currentSelectedGame.Version;
                while (zipEntryFromZippedFile != null)//实体不为空
                {
                    // Directory entries are skipped because the folders are created when their
                    // files are written. Entries that would resolve outside the install folder are
                    // neither written nor logged.
                    if (zipEntryFromZippedFile.IsFile && IsPathInsideFolder(InstallPath, zipEntryFromZippedFile.Name))//实体类型是文件
                    {
                        FLog.d("download file Info:" + string.Format(InstallPath + "\\{0}", zipEntryFromZippedFile.Name));

                        IFileInfo tmpFileInfo = new IFileInfo();

                        // The relative path is stored exactly as named in the zip. UnInstallMod
                        // joins it to TargetPath with a backslash to find the file again.
                        tmpFileInfo.RelPath = zipEntryFromZippedFile.Name;

                        mInstallModLog.IFileINfo.Add(tmpFileInfo);

                        //创建实体文件信息
                        FileInfo fInfo = new FileInfo(string.Format(InstallPath + "\\{0}", zipEntryFromZippedFile.Name));
                        // 文件不存在 创建目录
                        if(!fInfo.Directory.Exists) fInfo.Directory.Create();
                        //创建文件流，将文件写入本地
                        FileStream file = fInfo.Create();
                        // ZipInputStream only yields the current entry's bytes, so CopyTo stops at
                        // the end of that entry rather than at the end of the archive.
                        try
                        {
                            //将zip文件中的当前条目完整写入文件流
                            zipInputStream.CopyTo(file);
                            //关闭文件流
                            file.Close();
                        }
                        catch (Exception e)
                        {
                            FLog.d("download mod url error msg:" + e.Message + " exception:" + e.StackTrace);
                            ShowError("Mod解压异常!");
                            // Returning here still runs the outer finally, which closes the zip
                            // and deletes the download. No log is written, so IsInstallMod stays
                            // false even if earlier entries were already unpacked.
                            return false;
                        }
                        finally 
                        { 
                            file.Close(); 
                            MainWindowViewModel.GetInstance().UpdateLoading(false);
                        }
                    }
                    //移动到下一个实体
                    zipEntryFromZippedFile = zipInputStream.GetNextEntry();
                }

                // 创建安装log文件
                File.WriteAllText(GetInstallModLogFilePath(), JsonConvert.SerializeObject(mInstallModLog));

            }
            catch (Exception e)
            {
                // Catches failures while reading entries or writing the log. The message includes
                // the exception text.
                ShowError("Mod下载异常,原因:" + e.Message);
                FLog.d("download mod url error msg:" + e.Message + " exception:" + e.StackTrace);
                return false;
            }
            finally
            {
                zipInputStream.Close();

                // 删除下载缓存文件
                File.Delete(SavePath + SaveFileName);
                MainWindowViewModel.GetInstance().UpdateLoading(false);
            }

            return true;
        }

        /// <summary>
        /// Resolves both paths and requires the target to start with the folder plus a trailing
        /// backslash, ignoring case. For folder "C:\G", "mods/a.dll" resolves to "C:\G\mods\a.dll"
        /// and is accepted, while "../x.dll" resolves to "C:\x.dll" and is rejected. The added
        /// backslash keeps "C:\G2\a" from passing as inside "C:\G".
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string relPath)
        {
            string baseFull = Path.GetFullPath(folder + "\\");
            string targetFull = Path.GetFullPath(folder + "\\" + relPath);
            return targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Shows the raw integer from the download in the current progress view's message line.
        /// </summary>
        public void DownloadCallBackFunc(int res)
        {
            ProgressView.GetCurrentInstance().UpdateMsg($"ModInstall RES:{res}");
        }

        /// <summary>
        /// Only the log file's existence is checked, so an empty or unreadable log still counts as
        /// installed.
        /// </summary>
        public bool IsInstallMod()
        {
            string filePath = GetInstallModLogFilePath();
            if (File.Exists(filePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when a usable log exists and the game's current Version orders after
        /// the logged one by CompareTo. A missing log, an empty log or a log with no files gives
        /// false.
        /// </summary>
        public bool IsModUpdate()
        {
            ModInstallLogModel modLog = GetInstallLogModel();
            if (modLog == null)
            {
                return false;
            }

            if(currentSelectedGame.Version.CompareTo(modLog.Version) > 0){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes each logged file that still exists and skips files already gone. The first
        /// deletion that throws stops the loop and keeps the log, so a later retry still knows
        /// which files remain. Folders created during install are left in place.
        /// </summary>
        public bool UnInstallMod()
        {
            ModInstallLogModel modLog = GetInstallLogModel();
            if (modLog == null)
            {
                return false;
            }
            for (int i = 0; i < modLog.IFileINfo.Count(); i++)
            {
                if (File.Exists(modLog.TargetPath + "\\" + modLog.IFileINfo[i].RelPath))
                {
                    try
                    {
                        File.Delete(modLog.TargetPath + "\\" + modLog.IFileINfo[i].RelPath);
                    }
                    catch (Exception)
                    {
                        ShowError("卸载失败,请关闭游戏Mod运行程序后,重启空间站再次尝试卸载!");
                        return false;
                    }
                }
            }

            // The log is removed only after every listed file was deleted or found missing. From
            // then on IsInstallMod reports false.
            DeleteInstallMoldFile();
            ShowSuccess("Mod卸载成功");
            return true;
        }

        private void DeleteInstallMoldFile()
        {
            string filePath = GetInstallModLogFilePath();
            File.Delete(filePath);
        }

        /// <summary>
        /// Returns null when the log is missing, its text is empty, or it lists no files. Callers
        /// treat all three cases as not installed.
        /// </summary>
        private ModInstallLogModel GetInstallLogModel()
        {
            string filePath = GetInstallModLogFilePath();

            if (!File.Exists(filePath))
            {
                return null;
            }
            string fileData = File.ReadAllText(filePath);
            if (string.IsNullOrEmpty(fileData))
            {
                return null;
            }
            ModInstallLogModel modLog = JsonConvert.DeserializeObject<ModInstallLogModel>(fileData);
            if (modLog.IFileINfo.Count() == 0)
            {
                return null;
            }

            return modLog;
        }

        public string GetInstallModLogFilePath()
        {
            // For game Id 12 this is the base directory +
            // "config\trigger\GameID_12_Mod_install_log.json".
            return System.AppDomain.CurrentDomain.BaseDirectory + "config\\trigger\\" + "GameID_" + currentSelectedGame.Id.ToString() + "_Mod_install_log.json";
        }

        public void ShowError(string msg) {
            MainWindowViewModel.GetInstance().ShowError(msg);
        }
        public void ShowSuccess(string msg)
        {
            MainWindowViewModel.GetInstance().ShowSuccess(msg);
        }

        //获取游戏目录
        public string GetGamePath()
        {
            string gamePath = string.Empty;
            // Only the exact lowercase platform "steam" is searched. Every other platform gets an
            // empty string.
            if(currentSelectedGame.Platform == "steam")
            {
                gamePath = GetSteamGamePath();
            }
            return gamePath;
        }

        // 获取steam 游戏目录
        public string GetSteamGamePath()
        {
            string outSteamGamePath = GetOnlySteamGamePath();
            
            FLog.d("DSXPath:" + outSteamGamePath);

            return outSteamGamePath;
        }

        /// <summary>
        /// Scans config\libraryfolders.vdf and then, only if nothing was found,
        /// steamapps\libraryfolders.vdf. It accepts the first library whose
        /// steamapps\common\&lt;SteamGameName&gt; folder exists, whether or not the game's app id
        /// is listed there.
        /// </summary>
        public string GetOnlySteamGamePathOld()
        {
            string outSteamGamePath = "";

            if (currentSelectedGame == null)
            {
                return outSteamGamePath;
            }
            if (string.IsNullOrEmpty(currentSelectedGame.SteamGameName))
            {
                return outSteamGamePath;
            }

            string steamPath = GetSteamPath();

            if (string.IsNullOrEmpty(steamPath))
            {
                return outSteamGamePath;
            }

            // steam 有相应游戏
            if (Directory.Exists(steamPath))
            {
                // 获取steam library

                string vdfPath = string.Empty;
                
                vdfPath = steamPath + "\\config\\libraryfolders.vdf";
                if (File.Exists(vdfPath))
                {
                    string[] lfVDF = System.IO.File.ReadAllLines(vdfPath);

                    string steamGamePath = "";
                    foreach (string line in lfVDF)
                    {
                        if (line.Contains("\"path\""))
                        {
                            // Splitting on quotes puts the value in slot 3. The line "path"
                            // "D:\Lib" gives ["", "path", "  ", "D:\Lib", ""].
                            string[] strArray = line.Split('"');
                            string target = strArray[3];
                            steamGamePath = target + "\\steamapps\\common";
                            steamGamePath = steamGamePath + "\\" + currentSelectedGame.SteamGameName;

                            FLog.d("steam game tempPath:" + steamGamePath);
                            if (!string.IsNullOrEmpty(steamGamePath) && Directory.Exists(steamGamePath))
                            {
                                outSteamGamePath = steamGamePath;
                                break;
                            }
                        }
                    }
                }
                
                if(string.IsNullOrEmpty(outSteamGamePath) && Directory.Exists(steamPath))
                {
                    vdfPath = steamPath + "\\steamapps\\libraryfolders.vdf";
                    if (File.Exists(vdfPath))
                    {
                        string[] lfVDF = System.IO.File.ReadAllLines(vdfPath);

                        string steamGamePath = "";
                        foreach (string line in lfVDF)
                        {
                            if (line.Contains("\"path\""))
                            {
                                string[] strArray = line.Split('"');
                                string target = strArray[3];
                                steamGamePath = target + "\\steamapps\\common";
                                steamGamePath = steamGamePath + "\\" + currentSelectedGame.SteamGameName;

                                FLog.d("steam game tempPath:" + steamGamePath);
                                if (!string.IsNullOrEmpty(steamGamePath) && Directory.Exists(steamGamePath))
                                {
                                    outSteamGamePath = steamGamePath;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return outSteamGamePath;
        }

        /// <summary>
        /// Finds the game's folder by checking each Steam library for
        /// steamapps\common\&lt;SteamGameName&gt;. That library must also list the game's
        /// PlatformGameId in the apps block that follows its "path" line. The id check rejects a
        /// same-named folder left in a library that Steam no longer records as holding the game.
        /// </summary>
        public string GetOnlySteamGamePath()
        {
            FLog.d("GetOnlySteamGamePath:" + JsonConvert.SerializeObject(currentSelectedGame));

            if (currentSelectedGame == null || string.IsNullOrEmpty(currentSelectedGame.SteamGameName))
            {
                return string.Empty;
            }

            string steamPath = GetSteamPath();

            FLog.d("steamConfigPath:" + steamPath);

            if (string.IsNullOrEmpty(steamPath))
            {
                return string.Empty;
            }

            // 获取steam library 路径
            string vdfPath = Path.Combine(steamPath, "config", "libraryfolders.vdf");

            FLog.d("vdfPath:" + vdfPath);

            if (!File.Exists(vdfPath))
            {
                return string.Empty;
            }

            string[] lines = File.ReadAllLines(vdfPath);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // Trimming first makes only lines whose key is "path" match, whatever their
                // indentation.
                if (line.StartsWith("\"path\""))
                {
                    string target = line.Split('"')[3];
                    string tempPath = Path.Combine(target, "steamapps", "common", currentSelectedGame.SteamGameName);

                    if (Directory.Exists(tempPath))
                    {
                        int appsIndex = -1;

                        // Looks ahead from this library's "path" line to its "apps" line. The
                        // block is assumed to come after the path within the same library entry.
                        for (int j = i + 1; j < lines.Length; j++)
                        {
                            if (lines[j].Trim() == "\"apps\"")
                            {
                                appsIndex = j;
                                break;
                            }
                        }

                        // A library without an "apps" line after it is skipped, and the scan moves
                        // to the next "path" line.
                        if (appsIndex == -1)
                        {
                            continue;
                        }

                        for (int j = appsIndex + 1; j < lines.Length; j++)
                        {
                            // The first line starting with "}" closes the apps block, so ids
                            // belonging to later libraries are not read.
                            if (lines[j].Trim().StartsWith("}"))
                            {
                                break;
                            }

                            // Matches the id in quotes, so for id "1245620" a line such as
                            // "1245620"  "5000" is a hit, while "12456201" is not.
                            if (lines[j].Contains("\"" + currentSelectedGame.PlatformGameId + "\""))
                            {
                                return tempPath;
                            }
                        }
                    }
                }
            }

            // Reached only when the config copy of the file existed but gave no match. A missing
            // config file has already returned empty above.
            vdfPath = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");

            FLog.d("vdfPath:" + vdfPath);

            if (!File.Exists(vdfPath))
            {
                return string.Empty;
            }

            lines = File.ReadAllLines(vdfPath);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("\"path\""))
                {
                    string target = line.Split('"')[3];
                    string tempPath = Path.Combine(target, "steamapps", "common", currentSelectedGame.SteamGameName);

                    if (Directory.Exists(tempPath))
                    {
                        int appsIndex = -1;

                        for (int j = i + 1; j < lines.Length; j++)
                        {
                            if (lines[j].Trim() == "\"apps\"")
                            {
                                appsIndex = j;
                                break;
                            }
                        }

                        if (appsIndex == -1)
                        {
                            continue;
                        }

                        for (int j = appsIndex + 1; j < lines.Length; j++)
                        {
                            if (lines[j].Trim().StartsWith("}"))
                            {
                                break;
                            }

                            if (lines[j].Contains("\"" + currentSelectedGame.PlatformGameId + "\""))
                            {
                                return tempPath;
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        public string GetSteamPath()
        {
            // Reads SteamPath under the current user's Valve\Steam key. A missing key gives "",
            // and a missing value gives null; callers treat both as empty.
            RegistryKey mykey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Valve\\Steam\\");
            if(mykey != null)
            {
                return (string)mykey.GetValue("SteamPath");
            }
            return "";
        }

        public bool IsShowNotice()
        {
            // The notice stays shown unless this game's key in the "base" section reads exactly
            // "true".
            bool isShowHook = LocalSetting.getInstance().ReadIni("base", GetNoticeKeyName()) != "true";
            return isShowHook;
        }

        public string GetNoticeKeyName()
        {
            // For game Id 12 the key is "IsShowAutoTriggerGameApplyNote12", so each game keeps its
            // own flag.
            return "IsShowAutoTriggerGameApplyNote" + currentSelectedGame.Id.ToString();
        }


        /// <summary>
        /// Passes the vibration settings straight to GamePadTriggerService's temporary trigger.
        /// </summary>
        public void SendTmpVibTrigger(TriggerVibModel triggerVibModel)
        {
            GamePadTriggerService.ApplyTmpVibTrigger(triggerVibModel);
        }
    }
}
