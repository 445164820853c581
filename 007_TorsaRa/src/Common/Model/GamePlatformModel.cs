/*
 * Two plain property bags for a game's identity on a distribution platform. GamePlatformsInfo is
 * the type GameModel stores in its list. GameModel matches its entries by Platform and appends
 * ExePath to its LocalGamePath, while the remaining ids, logo and folder are only held here.
 */
namespace TorsaRa.Common.Model
{
    /// <summary>
    /// Holds only the platform name and its two game ids, with no install path.
    /// </summary>
    public class GamePlatformModel
    {
        public string ExtPlatformGameId
        {
            get => extPlatformGameId;
            set => extPlatformGameId = value;
        }


        public string Platform
        {
            get => platform;
            set => platform = value;
        }


        public string PlatformGameId
        {
            get => platformGameId;
            set => platformGameId = value;
        }

        private string platformGameId;
        private string platform;
        private string extPlatformGameId;
    }

    /// <summary>
    /// Every property passes straight through to a private field with no validation, so all values
    /// start null.
    /// </summary>
    public class GamePlatformsInfo
    {
        public string Ext_platform_game_id
        {
            get => ext_platform_game_id;
            set => ext_platform_game_id = value;
        }
        public string EpicCatalogItemId
        {
            get => epicCatalogItemId;
            set => epicCatalogItemId = value;
        }
        public string EpicMainGameAppName
        {
            get => epicMainGameAppName;
            set => epicMainGameAppName = value;
        }
        public string ExePath
        {
            get => exePath;
            set => exePath = value;
        }
        public string Platform_game_id
        {
            get => platform_game_id;
            set => platform_game_id = value;
        }
        public string Platform
        {
            get => platform;
            set => platform = value;
        }
        public string Logo
        {
            get => logo;
            set => logo = value;
        }
        public string Folder
        {
            get => folder;
            set => folder = value;
        }
        private string folder;
        private string platform;
        private string logo;
        private string platform_game_id;
        private string ext_platform_game_id;
        private string exePath;
        private string epicCatalogItemId;
        private string epicMainGameAppName;
    }
}
