/*
 * Holds a game's catalog data together with per-platform entries, the chosen config ids and local
 * install details. Lookups by index or by platform name read the public GamePlatformsInfo list.
 * That list has no initializer, so it must be assigned before any lookup.
 */
using System.Linq;

namespace TorsaRa.Common.Model
{
    public class GameModel
    {

        public bool IsLocalGame
        {
            get { return isLocalGame; }
            set { isLocalGame = value; }
        }
        public bool IsAutoTrigger
        {
            get { return isAutoTrigger; }
            set { isAutoTrigger = value; }
        }
        public int SelGameConfigId
        {
            get { return selGameConfigId; }
            set { selGameConfigId = value; }
        }
        public int GamePadConfigId
        {
            get { return gamePadConfigId; }
            set { gamePadConfigId = value; }
        }
        public int UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; }
        }
        /// <summary>
        /// Builds the executable path by plain concatenation of LocalGamePath and the platform's
        /// ExePath, with no separator added. For example, root\ plus bin\run.exe gives
        /// root\bin\run.exe, so one side must supply the backslash.
        /// </summary>
        public string GetLocalGameFullPath(int platformI)
        {
            // Indices past the last entry yield an empty string: with two entries, index 2 returns
            // empty while index 1 is looked up.
            if (platformI > GamePlatformsInfo.Count - 1)
            {
                return "";
            }
            return localGamePath + GamePlatformsInfo[platformI].ExePath;
        }
        /// <summary>
        /// Uses the same bound check and returns the platform game id as it is.
        /// </summary>
        public string GetLocalGameAppId(int platformI)
        {
            if (platformI > GamePlatformsInfo.Count - 1)
            {
                return "";
            }
            return GamePlatformsInfo[platformI].Platform_game_id;
        }

        public GamePlatformsInfo GetLocalGamePlatformInfo(int platformI)
        {
            // Uses the same bound as above, but the out-of-range result is null, so callers must
            // check for it.
            if (platformI > GamePlatformsInfo.Count - 1)
            {
                return null;
            }
            return GamePlatformsInfo[platformI];
        }
        public GamePlatformsInfo GetLocalGamePlatformInfo(string platform)
        {
            // Matches Platform by ordinal string equality and returns the first hit, or null when
            // no entry matches.
            return GamePlatformsInfo.FirstOrDefault(t => t.Platform == platform);
        }

        private int selGameConfigId = 0;
        /// <summary>
        /// Starts at -1, whereas selGameConfigId starts at 0; the other fields keep their type
        /// defaults until set.
        /// </summary>
        private int gamePadConfigId = -1;
        public string LocalGamePath
        {
            get { return localGamePath; }
            set { localGamePath = value; }
        }
        public string ProcessName
        {
            get { return processName; }
            set { processName = value; }
        }
        public string Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        public int PlayTime
        {
            get { return playTime; }
            set { playTime = value; }
        }
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        public string Logo
        {
            get { return logo; }
            set { logo = value; }
        }
        public string MultiLangKey
        {
            get { return multiLangKey; }
            set { multiLangKey = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string en_name
        {
            get { return enName; }
            set { enName = value; }
        }

        public string PlatformGameId
        {
            get { return platformGameId; }
            set { platformGameId = value; }
        }
        public int game_id
        {
            get { return gameId; }
            set { gameId = value; }
        }

        private int gameId;
        private string platformGameId;
        private string platform;

        private string name;
        private string enName;
        private string multiLangKey;
        private string icon;
        private string logo;
        private int playTime;
        private int updateTime;
        private string processName;
        private string localGamePath;
        private bool isAutoTrigger;
        private bool isLocalGame;

        /// <summary>
        /// Per-platform install entries read by the index and name lookups above.
        /// </summary>
        public System.Collections.Generic.List<GamePlatformsInfo> GamePlatformsInfo;
        /// <summary>
        /// Remote and local configuration references; both are public fields with no initializer
        /// and may be null.
        /// </summary>
        public GameConfigInfo gameConfigInfo;
        public GameLoaclConfigInfo localGameConfigInfo;
    }

    /// <summary>
    /// Pairs a configuration id with its file path.
    /// </summary>
    public class GameConfigInfo
    {
        private int cfgId;

        public string CfgPath
        {
            get { return cfgPath; }
            set { cfgPath = value; }
        }

        public int CfgId
        {
            get { return cfgId; }
            set { cfgId = value; }
        }

        private string cfgPath;
    }

    /// <summary>
    /// Like GameConfigInfo, but also carries a CfgName alongside the id and path.
    /// </summary>
    public class GameLoaclConfigInfo
    {
        private int cfgId;
        private string cfgPath;

        public string CfgName
        {
            get { return cfgName; }
            set { cfgName = value; }
        }

        public string CfgPath
        {
            get { return cfgPath; }
            set { cfgPath = value; }
        }

        public int CfgId
        {
            get { return cfgId; }
            set { cfgId = value; }
        }

        private string cfgName;
    }
}
