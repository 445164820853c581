using LibCommon.Utils;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System;
using System.Runtime.CompilerServices;
using TorsaRa.Common.Services;
using TorsaRa.Common.Model;
using LibCommon.Model;
using System.ServiceProcess;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Utils
{
    public class GameHelper
    {
        /// <summary>
        /// The values mirror the Win32 SW_* show commands. Aliases such as SW_NORMAL and
        /// SW_MAXIMIZE share a value with their neighbour.
        /// </summary>
        public enum ShowWindowCommands
        {
            /// <summary>
            /// Hides the window and activates another window.
            /// </summary>
            SW_HIDE = 0,
            /// <summary>
            /// Activates and displays a window. If the window is minimized or 
            /// maximized, the system restores it to its original size and position.
            /// An application should specify this flag when displaying the window 
            /// for the first time.
            /// </summary>
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            /// <summary>
            /// Activates the window and displays it as a minimized window.
            /// </summary>
            SW_SHOWMINIMIZED = 2,
            /// <summary>
            /// Maximizes the specified window.
            /// </summary>
            SW_SHOWMAXIMIZED = 3,
            /// <summary>
            /// Activates the window and displays it as a maximized window.
            /// </summary>     
            SW_MAXIMIZE = 3,
            /// <summary>
            /// Displays a window in its most recent size and position. This value 
            /// is similar to the SW_SHOWNORMAL, except the window is not activated.
            /// </summary>
            SW_SHOWNOACTIVATE = 4,
            /// <summary>
            /// Activates the window and displays it in its current size and position. 
            /// </summary>
            SW_SHOW = 5,
            /// <summary>
            /// Minimizes the specified window and activates the next top-level 
            /// window in the Z order.
            /// </summary>
            SW_MINIMIZE = 6,
            /// <summary>
            /// Displays the window as a minimized window. This value is similar to
            /// SW_SHOWMINIMIZED, except the window is not activated.
            /// </summary>
            SW_SHOWMINNOACTIVE = 7,
            /// <summary>
            /// Displays the window in its current size and position. This value is 
            /// similar to SW_SHOW, except the window is not activated.
            /// </summary>
            SW_SHOWNA = 8,
            /// <summary>
            /// Activates and displays the window. If the window is minimized or 
            /// maximized, the system restores it to its original size and position. 
            /// An application should specify this flag when restoring a minimized window.
            /// </summary>
            SW_RESTORE = 9,
            /// <summary>
            /// Sets the show state based on the SW_* value specified in the 
            /// STARTUPINFO structure passed to the CreateProcess function by the 
            /// program that started the application.
            /// </summary>
            SW_SHOWDEFAULT = 10,
            SW_MAX = 10
        }

        /// <summary>
        /// 执行系统命令
        /// </summary>
        /// <param name="command">system函数的参数</param>
        [DllImport("msvcrt.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void system(string command);

        [DllImport("shellapi.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ShellExecuteA(nint p, string type, string path, string param, string dic, int show);

        [DllImport("shell32.dll")]
        public static extern nint ShellExecute(nint hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, ShowWindowCommands FsShowCmd);

        public static Process StartGame(string path, bool startNewProcess)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            
            if(!File.Exists(path))
            {
                return null;
            }
            Console.WriteLine(path);
            Process process = new Process();
            process.EnableRaisingEvents = true;
            process.StartInfo.FileName = path;
            // The path must contain a backslash. Otherwise LastIndexOf gives -1 and Substring
            // throws ArgumentOutOfRangeException, which happens outside the try block.
            process.StartInfo.WorkingDirectory = path.Substring(0, path.LastIndexOf("\\"));
            process.StartInfo.UseShellExecute = true;
            // With UseShellExecute set to true, .NET ignores CreateNoWindow.
            process.StartInfo.CreateNoWindow = true;
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                // This call is not awaited. SendLogToServer catches its own failures, so nothing
                // escapes from the dropped task.
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d($"path:{path}");
                FLog.d($"StartGameMod error msg:{ex.Message} exception:{ex.StackTrace}");
            }
            // The process is returned even when Start failed, so a non-null result does not prove
            // the game is running.
            return process;
        }

        /// <summary>
        /// 启动游戏
        /// </summary>
        /// <param name="SelGameMod"></param>
        public static Process StartLauncher(GameListTriggerModel SelGameMod)
        {
            if (SelGameMod == null)
            {
                return null;
            }
            // For a Steam game with no stored path, the resolved path is written back into the
            // caller's model.
            if (string.IsNullOrEmpty(SelGameMod.GamePath) && SelGameMod.Platform == "steam")
            {
                var gameModService = new GameModService(SelGameMod);
                SelGameMod.GamePath = gameModService.GetSteamGamePath();
            }
            var gameFullPath = string.Empty;
            // Only "steam" builds a path. Any other platform leaves it empty, and the method
            // returns null below.
            if (SelGameMod.Platform == "steam")
            {
                // The parts are joined directly with no separators added, so the separators must
                // already be inside GamePath and ExePath.
                gameFullPath = SelGameMod.GamePath + SelGameMod.ExePath + SelGameMod.ExeName;
                FLog.d($"StartLauncher gameFullPath:{gameFullPath}");
            }
            if (string.IsNullOrEmpty(gameFullPath))
            {
                return null;
            }
            if (!File.Exists(gameFullPath))
            {
                return null;
            }
            Console.WriteLine(gameFullPath);
            Process process = new Process();
            process.EnableRaisingEvents = true;
            process.StartInfo.FileName = gameFullPath;
            process.StartInfo.WorkingDirectory = gameFullPath.Substring(0, gameFullPath.LastIndexOf("\\"));
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.CreateNoWindow = true;
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d($"path:{gameFullPath}");
                FLog.d($"StartGameMod error msg:{ex.Message} exception:{ex.StackTrace}");
            }

            return process;
        }

        /// <summary>
        /// 启动游戏: starts the game's exe for the given platform ("steam", "epic"), found under
        /// its LocalGamePath; null when the game has no entry for that platform or no exe there.
        /// </summary>
        public static Process StartGame(GameModel game, string platform)
        {
            // A null game or a null platform list makes info null, so game is never dereferenced
            // below.
            var info = game?.GamePlatformsInfo == null ? null : game.GetLocalGamePlatformInfo(platform);
            if (info == null)
            {
                return null;
            }
            // LocalGamePath and ExePath are joined directly, so the separator must already be part
            // of one of them.
            return StartGame(game.LocalGamePath + info.ExePath, true);
        }

        public static void StartEpicGameByModInfo()
        {
        }
    }
}
