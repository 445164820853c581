/*
 * Helpers for finding game install folders, starting and killing mod processes by name, checking
 * mod install and version files, and writing a log. GameConstance supplies the integer game ids
 * that GetGameFolder and the config lookup compare against, plus Steam app id strings. Folder
 * lookup prefers GamePath from the local JSON config and otherwise reads library paths from the
 * Steam registry key and libraryfolders.vdf. Logging goes through d, which prints to the console
 * and appends to one shared StreamWriter kept open for the process's lifetime.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using LibCommon.Utils;
using Microsoft.Win32;

namespace BELTAZO
{
    /// <summary>
    /// Ids compared with the GameId field of config entries and routed by GetGameFolder; GAME_NONE
    /// matches no folder.
    /// </summary>
    public class GameConstance
    {
        public static int GAME_NONE = 0;
        public static int GAME_CYBERPUNK = 1;
        public static int GAME_FORZA = 2;
        public static int GAME_RDR2 = 3;
        public static int GAME_GTA5 = 4;


        public static String STEAM_GAME_CYBERPUNK_APP_ID = "1091500";
        public static String STEAM_GAME_FORZA_APP_ID = "1551360";
        public static String STEAM_GAME_RDR2_APP_ID = "1174180";
        public static String STEAM_GAME_GTA5_APP_ID = "1174180";


    }

    public class GameUtils
    {
        public static StreamWriter logHandle = null;
        /// <summary>
        /// Reads SteamPath from the current user's Valve\Steam key; returns "" when the key is
        /// missing and null when the key exists without that value, and either makes the
        /// Directory.Exists checks in its callers false.
        /// </summary>
        public static string GetSteamPath()
        {
            RegistryKey SOFTWARE = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Valve\\Steam\\", false);
            if (SOFTWARE != null)
            {
                return (string)SOFTWARE.GetValue("SteamPath");
            }
            return "";
        }

        //赛博朋克游戏进程是否在运行
        public static bool IsCyberpunkRunning()
        {
            return false;
        }
        //赛博朋克mod是否在运行
        public static bool IsCyberpunkModRunning()
        {
            return (Process.GetProcessesByName("CyberpunkUDP").Length > 0);
        }


        /// <summary>
        /// The GamePath argument is not read; the folder comes from GetGameFolder for a fixed game
        /// id. If that folder is "", the built path starts with a backslash and is checked at the
        /// root of the current drive.
        /// </summary>
        public static bool IsCyberModInstalled(string GamePath)
        {
            // 1、判断..\Cyberpunk 2077\bin\x64\plugins\cyber_engine_tweaks\mods\DualSense Support\config 下存不存在 DualSenseXConfig.txt

            string relativePath = @"\bin\x64\plugins\cyber_engine_tweaks\mods\DualSense Support";
            string gameStr = GameUtils.GetGameFolder(GameConstance.GAME_CYBERPUNK) + relativePath;
            string cfgPath = gameStr + "\\" + "config\\DualSenseXConfig.txt";
            return File.Exists(cfgPath);
        }

        //RDR2Mod是否安装
        public static bool IsRDR2ModInstalled()
        {
            // 1、 判断游戏配置文件如果目录下有  DualSense 目录，确定为安装，否则为未安装
            string gamePath = GameUtils.GetGameFolder(GameConstance.GAME_RDR2);
            // With no folder found, the check becomes \DualSense at the root of the current drive.
            return Directory.Exists(gamePath + "\\" + "DualSense");
        }

        //欢乐竞速游戏进程是否在运行
        public static bool IsForzaRunning()
        {
            return false;
        }
        //欢乐竞速mod进程是否存在
        public static bool IsForzaModRunning()
        {
            return false;
        }

        //荒野大镖客游戏进程是否在运行
        public static bool IsRDR2Running()
        {
            return false;
        }
        //荒野大镖客mod进程是否存在
        public static bool IsRDR2ModRunning()
        {
            return (Process.GetProcessesByName("RDR2Udp").Length > 0);
        }

        /**
         * 判断是否有游戏mod进程在运行
         */
        public static bool IsGameModRunning(string ProcessName)
        {
            // ProcessName is matched without the .exe extension.
            return Process.GetProcessesByName(ProcessName).Length > 0;
        }

        /// <summary>
        /// Kills any running process with the mod's name, then starts path hidden with no shell.
        /// Returns null when Start throws, after logging the error. path must contain a backslash,
        /// or Substring throws on index -1.
        /// </summary>
        public static Process StartGameMod(String path, bool startNewProcess, string processModeName = "", string ModProcessName = "")
        {

            if (!string.IsNullOrEmpty(ModProcessName))
            {
                KillProcess(ModProcessName);
            }

            Console.WriteLine(path);

            Process gameModProcess = new Process();
            gameModProcess.EnableRaisingEvents = true;
            gameModProcess.StartInfo.FileName = path;
            // The working directory is everything before the last backslash: C:\G\mods\m.exe runs
            // in C:\G\mods.
            gameModProcess.StartInfo.WorkingDirectory = path.Substring(0, path.LastIndexOf("\\"));
            gameModProcess.StartInfo.UseShellExecute = false;
            gameModProcess.StartInfo.CreateNoWindow = true;
            gameModProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Port 7878 is fixed here, whatever port StartListen bound; for processModeName game
            // the arguments read 7878 name=game port=7878.
            gameModProcess.StartInfo.Arguments = "7878"+ " name=" +processModeName+" port=7878";

            try
            {
                gameModProcess.Start();
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                return null;
            }
            return gameModProcess;
        }


        /// <summary>
        /// Kills every process with that name; a process that cannot be killed or is already gone
        /// is skipped silently.
        /// </summary>
        public static void KillProcess(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);

            if (processes.Length>0)
            {
                foreach (Process proc in processes)
                {
                    try
                    {
                        proc.Kill();
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }



        /// <summary>
        /// Prints a timestamped line and, since debuggered is fixed at 1, also appends it to the
        /// log file through Writelog.
        /// </summary>
        public static void d(string text)
        {
            int debuggered = 1;
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss fff") + " " + text);
            if (debuggered == 1)
            {
                Writelog(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss fff") + " " + text);
            }
            else
            {
                if (logHandle != null)
                {
                    logHandle.Close();
                    logHandle = null;
                }
            }

        }

        /// <summary>
        /// Each message ends with CRLF and is flushed at once, so it reaches the file instead of
        /// waiting in the writer's buffer.
        /// </summary>
        public static void Writelog(string msg)
        {
            StreamWriter handle = getLogHandleInstance();
            handle.Write(msg);
            handle.Write("\r\n");
            handle.Flush();
        }

        //日志文件一天一个文件
        public static StreamWriter getLogHandleInstance()
        {
            if (logHandle == null)
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "\\logs\\";
                string logFileName = "\\lannomex_log_mod_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                string logExFileName = "\\lannomex_logs_mod_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    logHandle = new StreamWriter(path + logFileName, true, Encoding.Default);
                }
                catch (Exception ex) 
                {
                    FLog.LogException(ex);
                    logHandle = new StreamWriter(path + logExFileName, true, Encoding.Default);
                }
            }
            return logHandle;
        }
        /// <summary>
        /// GAME_CYBERPUNK and GAME_RDR2 resolve through GetSteamGamePath, GAME_FORZA to a mods
        /// folder under the application folder, and any other id to "".
        /// </summary>
        public static string GetGameFolder(int game)
        {

            //赛博云的路径
            if (game == GameConstance.GAME_CYBERPUNK)
            {
                return GetSteamGamePath(game);
            }
            else if (game == GameConstance.GAME_RDR2)
            {
                return GetSteamGamePath(game);
            }
            else if (game == GameConstance.GAME_FORZA)
            {
                return System.AppDomain.CurrentDomain.BaseDirectory + "\\mods\\forza_trigger\\";
            }




            return "";
        }

        /// <summary>
        /// A non-empty GamePath is returned as is; otherwise SteamGameName is appended to the
        /// common folder of the first existing Steam library, e.g. D:\Lib\steamapps\common\Foo, and
        /// with no library found the result is just \Foo.
        /// </summary>
        public static string GetGameFolderNew(string GamePath, string SteamGameName)
        {

            if (string.IsNullOrEmpty(GamePath))
            {
              
                return GetDSXPathBySteam() + "\\" + SteamGameName;
            }
            else
            {
                return GamePath;
            }
        }

        public static string GetGameModInstallFolder(int game)
        {
            if (game == GameConstance.GAME_FORZA)
            {
                return System.AppDomain.CurrentDomain.BaseDirectory;
            }
            return "";
        }

        /// <summary>
        /// Scans libraryfolders.vdf line by line for "path" entries and stops at the first library
        /// whose steamapps\common folder exists; if none exists, the last candidate built is still
        /// returned.
        /// </summary>
        private static string GetDSXPathBySteam()
        {
            string steamPath = GetSteamPath();
            string DSXPath = "";
            if (Directory.Exists(steamPath))
            {
                // D:\Program Files (x86)\Steam\config\libraryfolders.vdf 中的  "path"		"G:\\SteamLibrary"， 为实际的Library库配置目录，...\steamapps\common  为游戏安装目录
                string vdfPath = steamPath + "\\config\\libraryfolders.vdf";

                if (File.Exists(vdfPath))
                {
                    string[] strArr = File.ReadAllLines(vdfPath);
                    foreach (var strTmp in strArr)
                    {
                        if (strTmp.Contains("\"path\""))
                        {

                            // Splitting on quotes puts the value at index 3: for a line of a tab,
                            // "path", a tab and "D:\Lib", the pieces are the tab, path, the tab,
                            // D:\Lib and an empty string.
                            DSXPath = strTmp.Split('"')[3] + "\\steamapps\\common";
                            if (Directory.Exists(DSXPath))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return DSXPath;
        }

        /// <summary>
        /// A GamePath from the local config wins; only an empty one triggers the Steam library
        /// scan.
        /// </summary>
        private static string GetSteamGamePath(int game)
        {


            string GamePath = GetOnlyLocalGamePath(game);

            if (string.IsNullOrEmpty(GamePath))
            {
                GamePath = GetOnlySteamGamePath(game);
            }


            Console.WriteLine("GameUtils DSXPath:" + GamePath);

            return GamePath;
        }


        /// <summary>
        /// Reads the same config file name as InitGameData but from config\trigger directly under
        /// the application folder, creating that folder if absent. The loop has no break, so when
        /// several entries share a GameId the last one's GamePath is returned; no match gives "".
        /// </summary>
        public static string GetOnlyLocalGamePath(int game)
        {
            string DSXPath = "";
            string cfgName = "localGameConfigNew.json";
            string gameInstallJsonStr = AppDomain.CurrentDomain.BaseDirectory + "config\\trigger\\";

            string cfgPath = gameInstallJsonStr + cfgName;
            if (!Directory.Exists(gameInstallJsonStr))
            {
                Directory.CreateDirectory(gameInstallJsonStr);
            }
            LibCommon.Model.GameListTriggerModel[]
            localFullGameList = null;

            if (File.Exists(cfgPath))
            {
                string jsonStr = System.IO.File.ReadAllText(cfgPath);
                localFullGameList = Newtonsoft.Json.JsonConvert.DeserializeObject<LibCommon.Model.GameListTriggerModel[]>(jsonStr);
                try
                {

                    foreach (var gameItem in localFullGameList)
                    {
                        if (gameItem.GameId == game)
                        {
                            DSXPath = gameItem.GamePath;
                        }
                    }

                }
                catch (Exception e)
                {
                    FLog.LogException(e);

                }
            }

            return DSXPath;
        }

        /// <summary>
        /// Only GAME_CYBERPUNK and GAME_RDR2 have a folder name; for any other id the candidate
        /// stays empty and the result is "". The first library whose game folder exists wins.
        /// </summary>
        public static string GetOnlySteamGamePath(int game)
        {
            string DSXPath = "";

            string steamPath = GetSteamPath();
            if (Directory.Exists(steamPath))
            {
                // D:\Program Files (x86)\Steam\config\libraryfolders.vdf 中的  "path"		"G:\\SteamLibrary"， 为实际的Library库配置目录，...\steamapps\common  为游戏安装目录
                string vdfPath = steamPath + "\\config\\libraryfolders.vdf";
                if (File.Exists(vdfPath))
                {
                    string[] strArr = File.ReadAllLines(vdfPath);
                    string vdfPath2 = "";
                    foreach (var strTmp in strArr)
                    {
                        if (strTmp.Contains("\"path\""))
                        {
                            string gameLibraryPath = strTmp.Split('"')[3];

                            if (game == GameConstance.GAME_CYBERPUNK)
                            {
                                vdfPath2 = gameLibraryPath + "\\steamapps\\common";
                                vdfPath2 += "\\Cyberpunk 2077";
                            }
                            else if (game == GameConstance.GAME_RDR2)
                            {
                                vdfPath2 = gameLibraryPath + "\\steamapps\\common";
                                vdfPath2 += "\\Red Dead Redemption 2";
                            }

                            if (!string.IsNullOrEmpty(vdfPath2) && Directory.Exists(vdfPath2))
                            {
                                DSXPath = vdfPath2;
                                break;
                            }
                        }
                    }
                }
            }


            return DSXPath;
        }

        public static bool IsGameModInstalled(string GameModInstallFilePath)
        {

            if (File.Exists(GameModInstallFilePath))
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        public static bool IsGameModInstalledType1(int GameId)
        {
            // This returns a folder, or "" for a game without one.
            string exePath = GameUtils.GetGameModInstallFolder(GameId);

            // Only GAME_FORZA yields a folder, so it is the only id that can give true; "" makes
            // Directory.Exists false.
            if (Directory.Exists(exePath))
            {
                return true;
            }
            else
            {
                return false;
            }

        }



        /// <summary>
        /// Reports true, meaning an update is due, when the local version file is missing.
        /// </summary>
        public static bool IsGameModUpdate(string localVersionFile, string remoteVersion)
        {
            if (!File.Exists(localVersionFile))
            {
                return true;
            }

            StreamReader reader = new StreamReader(localVersionFile);
            string localVersion = reader.ReadLine();
            reader.Close();

            // The first line is compared to remoteVersion as culture-sensitive strings, not
            // numbers: remote 1.2 against local 1.10 gives true, since 2 sorts after 1. An empty
            // file yields null, which any non-null string compares above, so it also gives true.
            if (remoteVersion.CompareTo(localVersion) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Joins with no separator: folder C:\G and VersionName \ver.txt give C:\G\ver.txt, so
        /// VersionName must start with a backslash unless the folder ends with one.
        /// </summary>
        public static string GetModVersionFullName(string GamePath, string SteamGameName, string VersionName)
        {
            return GameUtils.GetGameFolderNew(GamePath, SteamGameName) + VersionName;
        }
    }
}
