/*
 * Runs two background loops that connect game mods to a listener. StartListen receives UDP
 * datagrams, turns JSON ones into Packet objects for onTriggerValue and forwards their raw bytes
 * to a second port. CheckGameRunning polls, once a second, the game list loaded by InitGameData.
 * For each game the poll spots its process, then either starts the configured mod executable
 * (compatible mode) or raises PS5-mode events, and it stops the mod when IsOpen is cleared.
 * Game-process Exited events feed back into the same state under lockObject, and SetKill ends both
 * loops through the shared kill flag, while EnableDualSense starts loading and polling only and
 * StartListen is a separate call.
 */
using LibCommon.Model;
using LibCommon.Resources;
using LibCommon.Utils;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace BELTAZO
{
    public class DualSenseUdp
    {
        /// <summary>
        /// Stop flag read by the receive loop in StartListen and by CheckGameRunning; within this
        /// class only SetKill writes it and nothing sets it back to false, so a later
        /// EnableDualSense starts a poll loop that exits on its first check.
        /// </summary>
        public static bool kill = false;
        //1) If game - mod not running , but game running -> game mod run
        //2) if game - mod running , but game is not running -> closed mod
        private static bool hasGameRunning = false;
        /// <summary>
        /// Maps a game Id to the mod process checkGame started for it; an entry is added on each
        /// successful start, and this class removes entries only when KillAllModProcesses clears
        /// the whole map.
        /// </summary>
        public static Dictionary<int, Process> gameModProcDic = new Dictionary<int, Process>();
        private static Dictionary<int, bool> hasGameRunningStatusDic = new Dictionary<int, bool>();
        /// <summary>
        /// Per-game flags seeded for every configured Id by InitGameData; checkGame indexes it
        /// without a key check, relying on that seeding.
        /// </summary>
        private static Dictionary<int, GameState> GameStates = new Dictionary<int, GameState>();
        /// <summary>
        /// Per-game flag saying OnStartPS5Mode has already been raised, so the start event fires
        /// once rather than every tick; InitGameData and the PS5 close path replace the whole map,
        /// clearing every game's flag at once.
        /// </summary>
        private static Dictionary<int, bool> PS5RuningStatusDic = new Dictionary<int, bool>();
        /// <summary>
        /// Game processes (not mod processes) that have an Exited handler attached, keyed by game
        /// process name, so checkGame can tell whether a running game is already tracked and
        /// GameProcess_Exited can drop the entry.
        /// </summary>
        private static Dictionary<string, Process> activeModGames = new Dictionary<string, Process>();
        /// <summary>
        /// Id of the game most recently started in either mode; the close checks and
        /// GameProcess_Exited act on this game's settings, whatever process triggered them.
        /// </summary>
        private static int CurrentModGameId = 0;
        /// <summary>
        /// Held by each poll tick and by GameProcess_Exited, so the Exited handler, which runs on
        /// another thread, never interleaves with checkGame or checkPS5Game.
        /// </summary>
        private static readonly object lockObject = new object();


        private static int currntGame = GameConstance.GAME_NONE;  //全局整体
        private static int currntGameId = GameConstance.GAME_NONE;   //游戏type
        private static Process gameModProc = null;
        /// <summary>
        /// The single mod process shared by all games: checkGame starts a new mod only when this is
        /// null or has exited, so while one game's mod runs no other game's mod is launched.
        /// </summary>
        private static Process modProcess = null;
        private static readonly string pluginExeName;
        /// <summary>
        /// Callbacks to the host; the mode callbacks raised from the polling loop and from process
        /// Exited events arrive on thread-pool threads with lockObject held.
        /// </summary>
        public interface TriggerValueListener
        {
            void onTriggerValue(Packet packet);
            void OnGameModStart(GameListTriggerModel modInfo);
            void OnGameModClose(GameListTriggerModel modInfo);
            void OnStartPS5Mode(GameListTriggerModel modInfo);
            void OnClosePS5Mode(GameListTriggerModel modInfo);
        }
        private static Process[] gameModProcArr = null;
        private static bool[] hasGameRunningStatusArr = null;
        /// <summary>
        /// The one registered listener; EnableDualSense treats its being non-null as the sign that
        /// polling has already been started.
        /// </summary>
        public static TriggerValueListener triggerValueListener;
        /// <summary>
        /// Receive socket; StartListen binds it on the requested port, or on 8787 when that fails,
        /// and closes and nulls it when kill is seen.
        /// </summary>
        public static UdpClient udpClient;
        /// <summary>
        /// Game settings read from the JSON config; entries are handed to the listener callbacks,
        /// and checkGame may overwrite their ProcessGameName.
        /// </summary>
        public static GameListTriggerModel[] localFullGameList = null;
        /// <summary>
        /// Stored by EnableDualSense; StartListen's parameter of the same name hides this field
        /// inside that method.
        /// </summary>
        public static int _portNumber = 7878;
        /// <summary>
        /// Forwarder on port 8787 that gets a copy of every datagram that parsed into a Packet;
        /// null when the receive socket had to fall back to 8787 or when creating it failed.
        /// </summary>
        public static UDPServer _udpForwardClient;


        private static bool IsGlbModRuning = false;
        private static int GlobalRunModGameId = 0;

        /// <summary>
        /// Takes effect only while no listener is set; later calls just log and return, keeping the
        /// original listener. Config loading and the polling loop run on a thread-pool task, so
        /// this returns at once, and a failed load is not reported: polling simply skips all games
        /// while the list is null.
        /// </summary>
        public static void EnableDualSense(int portNumber, TriggerValueListener listener)
        {
            _portNumber = portNumber;
            if (triggerValueListener != null)
            {
                GameUtils.d("triggerValueListener：" + triggerValueListener);
                return;
            }
            if (triggerValueListener == null)
            {
                triggerValueListener = listener;

                Task.Run(() =>
                {
                    InitGameData();
                    CheckGameRunning();
                });
               
            }

        }

        /// <summary>
        /// Replaces the listener without the already-started check of EnableDualSense and without
        /// starting polling.
        /// </summary>
        public static void setListenner(TriggerValueListener listener)
        {
            triggerValueListener = null;
            triggerValueListener = listener;

        }

        /// <summary>
        /// Loads the game list from config\trigger under the parent of the application folder and
        /// seeds the per-game maps. Returns false when the file is absent or the JSON cannot be
        /// read; a JSON null makes Length throw, which the catch also turns into false. Duplicate
        /// Ids share one map entry, the later assignment winning.
        /// </summary>
        public static bool InitGameData()
        {
            string cfgName = "localGameConfigNew.json";
            string gameInstallJsonStr = AppDomain.CurrentDomain.BaseDirectory + "..\\" + "config\\trigger\\";
            string cfgPath = gameInstallJsonStr + cfgName;

            // Reset before the file check, so even a failed load clears every PS5 flag.
            PS5RuningStatusDic = new Dictionary<int, bool>();

            if (File.Exists(cfgPath))
            {
                string jsonStr = System.IO.File.ReadAllText(cfgPath);
                try
                {
                    localFullGameList = Newtonsoft.Json.JsonConvert.DeserializeObject<GameListTriggerModel[]>(jsonStr);
                    // An empty array still returns true but seeds no per-game entries.
                    if (localFullGameList.Length > 0)
                    {
                        gameModProcArr = new Process[localFullGameList.Length];
                        hasGameRunningStatusArr = new bool[localFullGameList.Length];

                        for (int i = 0; i < localFullGameList.Length; i++)
                        {
                            hasGameRunningStatusDic[localFullGameList[i].Id] = false;
                            GameStates[localFullGameList[i].Id] = new GameState() { IsGameRunning = false, IsModRunning = false };
                        }
                    }
                }
                catch (System.Exception e)
                {
                    return false;
                }

            }
            else
            {
                return false;
            }

            IsGlbModRuning = false;


            return true;
        }

        /// <summary>
        /// Receive loop meant to run until stopped; it returns only after kill is seen or on an
        /// exception outside the per-datagram handler. When the requested port is taken it listens
        /// on 8787 instead and creates no forwarder, since 8787 is then its own port.
        /// </summary>
        public static async Task StartListen(int _portNumber = 7878)
        {
            int forwardPort = 8787;
            bool canForward = true;
            try
            {
                try
                {
                    if (DualSenseUdp.udpClient == null)
                    {
                        DualSenseUdp.udpClient = new UdpClient(_portNumber);
                    }
                }
                catch (Exception e)
                {
                    GameUtils.d(string.Format("UDP Error：{0} listen Error:", _portNumber) + e.Message);
                    if (DualSenseUdp.udpClient == null)
                    {
                        canForward = false;
                        GameUtils.d("Error： 7878 端口无法监听 ");
                        try
                        {
                            DualSenseUdp.udpClient = new UdpClient(forwardPort);
                        }
                        catch (Exception)
                        {
                            GameUtils.d("UDP Error：端口 7878 和 8787 都无法监听。请检查端口占用情况。");
                        }
                    }
                }



                try
                {
                    if (canForward)
                    {
                        DualSenseUdp._udpForwardClient = new UDPServer(forwardPort);
                    }

                }
                catch (Exception e)
                {
                    GameUtils.d(string.Format("UDP fError forward port：{0} listen Error:", forwardPort) + e.Message);
                }

                while (true)
                {
                    // kill is checked only between receives, so a stop request waits for the next
                    // datagram or receive error before the sockets close.
                    if (kill)
                    {
                        try
                        {
                            GameUtils.d("UDP---监听关闭");
                            DualSenseUdp.udpClient?.Close();
                            DualSenseUdp.udpClient?.Dispose();
                            DualSenseUdp._udpForwardClient?.Close();
                            break;
                        }
                        catch (Exception e)
                        {
                            GameUtils.d("udp close error:" + e.StackTrace);
                        }
                        finally
                        {
                            // The finally also runs on break, so both fields are null after
                            // shutdown; if Close throws, the loop comes round with null fields and
                            // the null-conditional calls let it break on the next pass.
                            DualSenseUdp.udpClient = null;
                            DualSenseUdp._udpForwardClient = null;

                        }
                    }

                    try
                    {
                        // If udpClient is null, the loop waits a second and checks again.
                        if (DualSenseUdp.udpClient == null)
                        {
                            await Task.Delay(1000);
                            continue;
                        }
                        var result = await DualSenseUdp.udpClient?.ReceiveAsync();
                        // Datagrams are decoded as ASCII; only text starting with an opening brace
                        // is parsed, and anything else is printed and dropped.
                        string resultBuffer = Encoding.ASCII.GetString(result.Buffer);


                        Console.WriteLine("resultBuffer :" + resultBuffer);
                        if (string.IsNullOrEmpty(resultBuffer))
                        {
                            continue;
                        }
                        Packet packet = null;
                        if (resultBuffer.StartsWith("{"))
                        {
                            packet = Triggers.JsonToPacket(resultBuffer);
                            // Only datagrams that parsed into a Packet are forwarded, and the
                            // original bytes are sent rather than a re-serialized packet.
                            if (packet != null && DualSenseUdp._udpForwardClient != null)
                            {
                                DualSenseUdp._udpForwardClient?.Send(result.Buffer);
                            }
                        }

                        //If listener is set, call its callback function with the packet
                        if (triggerValueListener != null && packet != null)
                            triggerValueListener.onTriggerValue(packet);
                    }
                    catch (Exception e)
                    {
                        // A failed receive or a throwing listener is logged and the loop keeps
                        // going.
                        GameUtils.d("UDP receive ex" + e.Message + e.StackTrace);
                    }

                }
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                GameUtils.d("udp ex:" + e.Message + " stackTrance:" + e.StackTrace);
            }

        }



        /// <summary>
        /// Polling loop started by EnableDualSense. The lock is released before the delay because
        /// await is not allowed inside a lock block. A game with both IsNeedStartMod 1 and IsPS5
        /// goes through both checks in the same tick.
        /// </summary>
        private static async void CheckGameRunning()
        {
            while (true)
            {
                if (kill) break;

                lock (lockObject)
                {


                    if (localFullGameList != null)
                    {
                        foreach (var gameInfo in localFullGameList)
                        {
                            if (gameInfo.IsNeedStartMod == 1)
                            {
                                checkGame(gameInfo);

                            }

                            if (gameInfo.IsPS5)
                            {
                                checkPS5Game(gameInfo);
                            }

                        }
                    }

                }


                await Task.Delay(1000);
            }
        }


        /// <summary>
        /// Order matters: mods are killed while the listener is still set so their close callbacks
        /// reach it, and only then are the loops stopped and the listener cleared.
        /// </summary>
        public static void SetKill()
        {
            KillAllModProcesses();
            kill = true;
            triggerValueListener = null;
        }


        /// <summary>
        /// Kills each tracked mod that is still alive, waits for it and reports OnGameModClose for
        /// the matching game; mods that already exited are dropped without a callback. Failures are
        /// swallowed per entry so the rest are still handled, and the map is cleared at the end
        /// either way. It takes no lock and leaves modProcess as it is.
        /// </summary>
        public static void KillAllModProcesses()
        {

            if (gameModProcDic == null || gameModProcDic.Count == 0) return;
            foreach (var entry in gameModProcDic)
            {
                try
                {
                    if (entry.Value == null) continue;

                    if (!entry.Value.HasExited)
                    {
                        entry.Value.Kill();
                        entry.Value.WaitForExit();
                        if (triggerValueListener != null)
                        {
                            var gameInfo = localFullGameList.FirstOrDefault(t => t.Id == entry.Key);
                            if (gameInfo != null)
                            {
                                triggerValueListener.OnGameModClose(gameInfo);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }

            gameModProcDic.Clear(); // 清空字典中的所有条目
        }



        /// <summary>
        /// Handles one game per tick in compatible or PS5 mode: detect the game, start its mod or
        /// announce PS5 mode once, then close the mod when IsOpen is cleared. Every exception is
        /// logged and swallowed, so one bad entry does not stop the loop over the others.
        /// </summary>
        private static void checkGame(GameListTriggerModel gameInfo)
        {
            try
            {


                var gamePath = "";
                var isGameRunnning = IsProcessRuning(gameInfo.ProcessGameName);

                // When the main name is not running, the first running alternate wins and is
                // written back into the shared entry, so later ticks and the activeModGames key
                // use that name.
                if (!isGameRunnning && gameInfo.ProcessGameNames.Count > 0)
                {
                    // 尝试从备用游戏名称集合中查找是否有游戏正在运行
                    foreach (var altProcessGameName in gameInfo.ProcessGameNames)
                    {
                        isGameRunnning = IsProcessRuning(altProcessGameName);
                        if (isGameRunnning)
                        {
                            // 如果找到正在运行的游戏进程
                            gameInfo.ProcessGameName = altProcessGameName; // 更新游戏进程名以反映正在运行的进程
                            break; // 找到后终止循环
                        }
                    }
                }

                // Mod presence is checked by process name, so a mod instance not started here
                // still counts as running and blocks a new start.
                var isModGameRunning = IsProcessRuning(gameInfo.ProcessGameModName);


                // Paths are joined with no separator added: GamePath C:\G\, ModPath mods\ and
                // ModName m.exe give C:\G\mods\m.exe. Type 1 roots the path at the parent of the
                // application folder; any other type leaves gamePath empty.
                if (gameInfo.ModStartType == 0)
                {
                    gamePath = gameInfo.GamePath + gameInfo.ModPath + gameInfo.ModName;
                }
                else if (gameInfo.ModStartType == 1)
                {
                    gamePath = AppDomain.CurrentDomain.BaseDirectory + ".." + "\\" + gameInfo.ModPath + gameInfo.ModName;
                }


                // All four conditions must hold, so once the mod is up this branch is skipped on
                // later ticks until the mod process disappears.
                if (gameInfo.IsOpen && isGameRunnning && !isModGameRunning && gameInfo.MapMode == AutoTriggerMapMode.Compatible)
                {
                    GameStates[gameInfo.Id].IsGameRunning = isGameRunnning;
                    IsGlbModRuning = true;
                    GlobalRunModGameId = gameInfo.Id;
                    GameStates[gameInfo.Id].IsModRunning = true;


                    var gameProcess = GetGameProcess(gameInfo.ProcessGameName);

                    // If the game exited between the name check and this lookup, no mod is started
                    // this tick, though the flags above are already set.
                    if (gameProcess != null)
                    {
                        // An Exited subscription is added only when this game process is not
                        // already tracked.
                        Process trackedProcess;
                        // Matching by process id keeps a second Exited handler off the same game
                        // process; the duplicate Process object just fetched is disposed instead.
                        if (activeModGames.TryGetValue(gameInfo.ProcessGameName, out trackedProcess) && trackedProcess != null && trackedProcess.Id == gameProcess.Id)
                        {
                            gameProcess.Dispose();
                        }
                        else
                        {
                            gameProcess.EnableRaisingEvents = true;
                            gameProcess.Exited += GameProcess_Exited;
                            activeModGames[gameInfo.ProcessGameName] = gameProcess;
                        }


                        // Example: game A's mod is live in modProcess when game B starts; B's
                        // flags are set but its mod is not launched until A's mod exits.
                        if (DualSenseUdp.modProcess == null || DualSenseUdp.modProcess.HasExited)
                        {
                            DualSenseUdp.modProcess = GameUtils.StartGameMod(gamePath, true, gameInfo.ProcessGameName, gameInfo.ProcessGameModName);
                            // A mod that failed to start is not reported; the next tick tries again.
                            if (DualSenseUdp.modProcess == null) return;
                            gameModProcDic[gameInfo.Id] = DualSenseUdp.modProcess;
                            DualSenseUdp.CurrentModGameId = gameInfo.Id;

                            if (triggerValueListener != null)
                            {
                                triggerValueListener.OnGameModStart(gameInfo);
                            }
                        }
                    }
                }
                else
                if (gameInfo.IsOpen && isGameRunnning && gameInfo.MapMode == AutoTriggerMapMode.PS5)
                {

                    // Entered once per PS5 session: the flag set below keeps later ticks out until
                    // the Exited handler or a close clears it.
                    if (!PS5RuningStatusDic.ContainsKey(gameInfo.Id) || PS5RuningStatusDic[gameInfo.Id] == false)
                    {
                        var gameProcess = GetGameProcess(gameInfo.ProcessGameName);

                        if (gameProcess != null)
                        {
                            gameProcess.EnableRaisingEvents = true;
                            gameProcess.Exited += GameProcess_Exited;
                            activeModGames[gameInfo.ProcessGameName] = gameProcess;
                        }


                        PS5RuningStatusDic[gameInfo.Id] = true;
                        DualSenseUdp.CurrentModGameId = gameInfo.Id;
                        if (triggerValueListener != null)
                        {
                            triggerValueListener.OnStartPS5Mode(gameInfo);
                        }
                    }
                }

                // Closing needs three things: this game is the current one, modProcess carries
                // this game's mod name and IsOpen is now false; the game itself is left running.
                if (DualSenseUdp.CurrentModGameId == gameInfo.Id)
                {
                    if (gameInfo.ProcessGameModName == DualSenseUdp.modProcess?.ProcessName && !gameInfo.IsOpen)
                    {
                        DualSenseUdp.modProcess?.Kill();
                        DualSenseUdp.modProcess = null;

                        if (triggerValueListener != null)
                        {
                            triggerValueListener.OnGameModClose(gameInfo);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
            }
        }
        /// <summary>
        /// PS5-only counterpart of checkGame: its start branch matches the PS5 branch there, and
        /// the shared flag means whichever runs first in a tick raises OnStartPS5Mode. Closing
        /// happens when IsOpen is cleared for the current game while its flag is set.
        /// </summary>
        private static void checkPS5Game(GameListTriggerModel gameInfo)
        {
            try
            {


                var gamePath = "";
                var isGameRunnning = IsProcessRuning(gameInfo.ProcessGameName);

                if (!isGameRunnning && gameInfo.ProcessGameNames.Count > 0)
                {
                    // 尝试从备用游戏名称集合中查找是否有游戏正在运行
                    foreach (var altProcessGameName in gameInfo.ProcessGameNames)
                    {
                        isGameRunnning = IsProcessRuning(altProcessGameName);
                        if (isGameRunnning)
                        {
                            // 如果找到正在运行的游戏进程
                            gameInfo.ProcessGameName = altProcessGameName; // 更新游戏进程名以反映正在运行的进程
                            break; // 找到后终止循环
                        }
                    }
                }

                var isModGameRunning = IsProcessRuning(gameInfo.ProcessGameModName);


                if (gameInfo.ModStartType == 0)
                {
                    gamePath = gameInfo.GamePath + gameInfo.ModPath + gameInfo.ModName;
                }
                else if (gameInfo.ModStartType == 1)
                {
                    gamePath = AppDomain.CurrentDomain.BaseDirectory + ".." + "\\" + gameInfo.ModPath + gameInfo.ModName;
                }


                if (gameInfo.IsOpen && isGameRunnning && gameInfo.MapMode == AutoTriggerMapMode.PS5)
                {

                    if (!PS5RuningStatusDic.ContainsKey(gameInfo.Id) || PS5RuningStatusDic[gameInfo.Id] == false)
                    {
                        var gameProcess = GetGameProcess(gameInfo.ProcessGameName);

                        if (gameProcess != null)
                        {
                            gameProcess.EnableRaisingEvents = true;
                            gameProcess.Exited += GameProcess_Exited;
                            activeModGames[gameInfo.ProcessGameName] = gameProcess;
                        }


                        PS5RuningStatusDic[gameInfo.Id] = true;
                        DualSenseUdp.CurrentModGameId = gameInfo.Id;
                        if (triggerValueListener != null)
                        {
                            triggerValueListener.OnStartPS5Mode(gameInfo);
                        }
                    }
                }



                if (!gameInfo.IsOpen && DualSenseUdp.CurrentModGameId == gameInfo.Id)
                {
                    if (PS5RuningStatusDic.ContainsKey(gameInfo.Id) && PS5RuningStatusDic[gameInfo.Id])
                    {
                        DualSenseUdp.modProcess?.Kill();
                        DualSenseUdp.modProcess = null;
                        if (triggerValueListener != null)
                        {
                            triggerValueListener.OnClosePS5Mode(gameInfo);
                        }
                        // Replacing the map clears the PS5 flag of every game, not only this one,
                        // so any other enabled PS5 game that is running gets OnStartPS5Mode again
                        // on its next check.
                        PS5RuningStatusDic = new Dictionary<int, bool>();
                    }
                }


            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
            }

        }

        /// <summary>
        /// Raised on a thread-pool thread when a tracked game process ends, taking lockObject to
        /// stay out of the poll tick. The entry is removed so a restarted game gets a fresh
        /// handler. The game acted on is looked up by CurrentModGameId, not from the process that
        /// exited. In PS5 mode its flag is cleared and OnClosePS5Mode raised, then any live mod is
        /// killed and reported closed; a failed kill is swallowed and leaves modProcess set.
        /// </summary>
        private static void GameProcess_Exited(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                // No match gives a default pair whose Key is null, which the check below skips.
                string processName = activeModGames.FirstOrDefault(kvp => kvp.Value.Id == ((Process)sender).Id).Key;

                if (!string.IsNullOrEmpty(processName))
                {
                    activeModGames.Remove(processName);
                }
                var gameInfo = localFullGameList.FirstOrDefault(t => t.Id == CurrentModGameId);
                if (gameInfo == null)
                {
                    return;
                }
                if (gameInfo.MapMode == AutoTriggerMapMode.PS5 && triggerValueListener != null)
                {
                    if (PS5RuningStatusDic.ContainsKey(gameInfo.Id) && PS5RuningStatusDic[gameInfo.Id])
                    {
                        PS5RuningStatusDic[gameInfo.Id] = false;
                    }
                    triggerValueListener.OnClosePS5Mode(gameInfo);
                }


                if (DualSenseUdp.modProcess != null && !DualSenseUdp.modProcess.HasExited)
                {
                    try
                    {
                        DualSenseUdp.modProcess.Kill();
                        if (triggerValueListener != null)
                        {
                            triggerValueListener.OnGameModClose(gameInfo);
                        }
                        DualSenseUdp.modProcess = null;

                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Names are given without the .exe extension, as GetProcessesByName expects.
        /// </summary>
        private static bool IsProcessRuning(string processName)
        {
            Process[] pName = Process.GetProcessesByName(processName);
            if (pName.Length > 0)
            {
                return true;
            }
            return false;

        }


        /// <summary>
        /// Returns the first process with that name, or null; with several matches the order is
        /// whatever the OS listing gives.
        /// </summary>
        private static Process GetGameProcess(string exeName)
        {

            return Process.GetProcessesByName(exeName).FirstOrDefault(); ;
        }




        /// <summary>
        /// Compares every process's main window title against two fixed titles; the processName
        /// argument is not read.
        /// </summary>
        private static bool IsGameProcessRunning(string processName)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (p.MainWindowTitle == "ELDEN RING™" || p.MainWindowTitle == "ELDEN RIN")
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Kills every running process whose name matches any configured mod name, whether or not
        /// this class started it, loading the config first if nothing is loaded. Each kill reports
        /// OnGameModClose for the game at CurrentModGameId rather than for the matched game. Errors
        /// from one kill or its callback are swallowed and the scan goes on.
        /// </summary>
        public static void KillAllModProcessesBySys()
        {


            // Short-circuit: InitGameData runs only when no list is loaded, and a failed load ends
            // the call.
            if (localFullGameList == null && !InitGameData()) return;




            if (localFullGameList != null)
            {
                string[] pNameArr = localFullGameList.Select(p => p.ProcessGameModName).ToArray();

                // 枚举本机正在运行的进程，并逐一断开
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if (pNameArr.Contains(p.ProcessName))
                    {
                        if (p != null && !p.HasExited)
                        {
                            try
                            {

                                p.Kill();

                                if (p.ProcessName == DualSenseUdp.modProcess?.ProcessName)
                                {
                                    DualSenseUdp.modProcess = null;
                                }

                                var gameInfo = localFullGameList.FirstOrDefault(t => t.Id == DualSenseUdp.CurrentModGameId);
                                triggerValueListener.OnGameModClose(gameInfo);


                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }

        }
    }
}
