/*
 * Keeps one static game list that every GameListDb instance shares, built on the first GetGames
 * call. InitData sends the locally detected platform games to GameListService, merges local
 * platform details into the games it returns, localizes names and prepends a common entry with id
 * 0. The file paths are assigned only in InitData, so UpdateLocalGame and ReadFromLocalFile depend
 * on it having run.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TorsaRa.Common.Database
{
    public class GameListDb
    {
        public static string currentPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string fFilePath;
        public static string fDirPath;
        public static string configFileName = "local_gamelist.fdg";
        public static string ConfigDirPath = @"/config/game/";
        public GameListDb()
        {
        }

        /// <summary>
        /// 初始化游戏列表数据
        /// </summary>
        private void InitData()
        {
            fDirPath = currentPath + ConfigDirPath;
            fFilePath = fDirPath + configFileName;
            List<GamePlatformModel> localGameList = new List<GamePlatformModel>();
            // If local detection throws, the error is logged and sent to the server, and the
            // service is still called with "[]".
            try
            {
                localGameList = GamePlatformRegServer.GetLocalGameList();
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("GamePlatformRegServer.GetLocalGameList  Exception:" + ex.Message + ex.StackTrace);
            }
            FLog.d("API Game Local Game reqParams:" + JsonConvert.SerializeObject(localGameList));
            string localGameListJsonString = JsonConvert.SerializeObject(localGameList);
            gameList = GameListService.GetGameList(localGameListJsonString);
            if (gameList != null && gameList.Count > 0)
            {
                foreach (var g in gameList)
                {
                    // tmpLogo ends up as the logo of the last platform entry matched in
                    // UniqueData.LocalGameList, or empty if none matched.
                    string tmpLogo = "";
                    foreach (var gp in g.GamePlatformsInfo)
                    {
                        // Platform entries are matched to local games by Platform_game_id, and the
                        // local record's platform, ids, Epic fields, executable path and logo
                        // overwrite the service values.
                        if (UniqueData.LocalGameList.ContainsKey(gp.Platform_game_id))
                        {
                            gp.Platform = UniqueData.LocalGameList[gp.Platform_game_id].Platform;
                            gp.Platform_game_id = UniqueData.LocalGameList[gp.Platform_game_id].Platform_game_id;
                            gp.Ext_platform_game_id = UniqueData.LocalGameList[gp.Platform_game_id].Ext_platform_game_id;
                            //epic
                            gp.EpicCatalogItemId = UniqueData.LocalGameList[gp.Platform_game_id].EpicCatalogItemId;
                            gp.EpicMainGameAppName = UniqueData.LocalGameList[gp.Platform_game_id].EpicMainGameAppName;
                            gp.ExePath = UniqueData.LocalGameList[gp.Platform_game_id].ExePath;
                            gp.Logo = UniqueData.LocalGameList[gp.Platform_game_id].Logo;
                            tmpLogo = gp.Logo;
                        }
                    }

                    // The game's own logo wins, and the platform logo is only a fallback when it
                    // is null or empty.
                    if (string.IsNullOrEmpty(g.Logo))
                    {
                        g.Logo = tmpLogo;
                    }

                    // For any language other than "zh", the display name becomes en_name, or a
                    // fixed placeholder when en_name is null or empty.
                    if (App.lang != "zh")
                    {
                        if (string.IsNullOrEmpty(g.en_name))
                        {
                            g.Name = "Empty Game Name";
                        }
                        else
                        {
                            g.Name = g.en_name;
                        }
                    }
                } //end
            } //end if

            // This common entry is added to the front of gameList.
            GameModel gm = new GameModel();
            // Id 0 is also the default argument of GetDefaultGameModel, so with no saved selection
            // this entry, inserted first, is chosen.
            gm.Name = StrResources.Home_Common;
            gm.game_id = 0;
            gm.Icon = @"https://cdn.example/PC/MOD/images/gamelist/1.jpg";
            gm.Logo = "/Assets/Resources/icon/icon_common_game.png";
            gm.GamePlatformsInfo = new List<GamePlatformsInfo>();
            gm.IsLocalGame = true;
            gm.IsAutoTrigger = false;
            GamePlatformsInfo gmp = new GamePlatformsInfo();
            gm.GamePlatformsInfo.Add(gmp);
            if (gameList == null) { gameList = new List<GameModel>(); }
            gameList.Insert(0, gm);

            FLog.d("gameList:" + JsonConvert.SerializeObject(gameList));
        }

        /// <summary>
        /// 將游戲列表數據保存到本地
        /// </summary>
        public static void UpdateLocalGame()
        {
            // Creates the config directory if it is missing, then overwrites the file with the
            // whole static list as JSON.
            if (!Directory.Exists(fDirPath))
            {
                Directory.CreateDirectory(fDirPath);
            }
            File.WriteAllText(fFilePath, JsonConvert.SerializeObject(gameList));
        }

        /// <summary>
        /// 讀取本地游戲列表數據
        /// </summary>
        /// <returns></returns>
        public static List<GameModel> ReadFromLocalFile()
        {
            // Only the directory is created here, so a missing file makes File.ReadAllText throw.
            // The result is a separate list and leaves the static gameList unchanged.
            if (!Directory.Exists(fDirPath))
            {
                Directory.CreateDirectory(fDirPath);
            }
            var json = File.ReadAllText(fFilePath);
            var gameList = JsonConvert.DeserializeObject<List<GameModel>>(json);
            return gameList;
        }

        /// <summary>
        /// 獲取默認游戲
        /// </summary>
        /// <param name="gameid"></param>
        /// <returns></returns>
        public GameModel GetDefaultGameModel(int gameid = 0)
        {
            // A saved SelectGameId overrides the argument, and Convert.ToInt16 throws for text
            // that is not numeric or lies outside -32768..32767. If the saved id is "5" and no
            // game has id 5, the first entry is returned. An empty list gives null, and a null
            // list gives a new empty GameModel.
            var selGameId = FDGLocalGameConfig.getInstance().ReadIni("GameConfig", "SelectGameId");
            if (!string.IsNullOrEmpty(selGameId))
            {
                gameid = Convert.ToInt16(selGameId);//選擇上次選擇的游戲
            }
            GameModel gm = new GameModel();
            if (gameList != null)
            {
                //選擇默認游戲
                gm = gameList.FirstOrDefault(t => t.game_id == gameid);
                if (gm == null)
                {
                    gm = gameList.FirstOrDefault();
                }
            }
            return gm;
        }

        /// <summary>
        /// 設置當前選中游戲
        /// </summary>
        /// <param name="gameid"></param>
        public static void SetSelGameId(int gameid = 0)
        {
            // Stores the id under GameConfig/SelectGameId, the key that GetDefaultGameModel reads
            // back.
            FDGLocalGameConfig.getInstance().WriteIni("GameConfig", "SelectGameId", gameid.ToString());
        }

        /// <summary>
        /// 更新游戲列表
        /// </summary>
        /// <param name="game"></param>
        public static void UpdateGameModel(GameModel game)
        {
            // The INI value written below sits in section SelGameConfigId, is keyed by
            // game.game_id and holds game.SelGameConfigId.
            GameModel gameInfo = gameList.Find(p => p.game_id == game.game_id);
            gameInfo = game;
            //写配置文件
            FDGLocalGameConfig.getInstance().WriteIni("SelGameConfigId", gameInfo.game_id.ToString(), game.SelGameConfigId.ToString());
        }

        public List<GameModel> GetGames()
        {
            // The first call builds the list through InitData, and later calls from any instance
            // return that same shared list.
            if (gameList == null)
            {
                InitData();
            }
            return gameList;
        }

        public void AddGame(GameModel game)
        {
            // There is no duplicate game_id check, and both DelGame overloads remove only the
            // first match and do nothing if none is found.
            gameList.Add(game);
        }

        public void DelGame(GameModel game)
        {
            GameModel gameInfo = gameList.FirstOrDefault(t => t.game_id.Equals(game.game_id));
            if (gameInfo != null)
            {
                gameList.Remove(gameInfo);
            }
        }

        public void DelGame(int gameId)
        {
            GameModel gameInfo = gameList.FirstOrDefault(t => t.game_id.Equals(gameId));
            if (gameInfo != null)
            {
                gameList.Remove(gameInfo);
            }
        }

        /// <summary>
        /// 獲取游戲列表模型
        /// </summary>
        /// <param name="gameId"></param>
        /// <returns></returns>
        public List<GameModel> GetGameById(int gameId)
        {
            // Returns every game with that id, or an empty list if none match.
            return gameList.Where(q => q.game_id == gameId).ToList();
        }

        /// <summary>
        /// 獲取游戲列表模型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<GameModel> GetGameByName(string name)
        {
            // Uses an ordinal, case-sensitive substring match on the display name, which InitData
            // may have set to en_name.
            return gameList.Where(q => q.Name.Contains(name)).ToList();
        }

        public static List<GameModel> gameList { get; set; }
    }
}
