/*
 * Collects the games installed through Steam and the Epic launcher, stores each one in the shared
 * UniqueData.LocalGameList dictionary under its platform game id, and returns a lighter list of
 * platform ids. GetSteamGames and GetEpicGames are lazy iterators, so the registry and disk are
 * only read while GetLocalGameList walks them, Steam first. An exception while reading a file ends
 * the whole scan, and the games found before it stay in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;

namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Finds the games installed through Steam (its registry key and app manifests) and the Epic
    /// launcher (its manifest files), and keeps each in UniqueData.LocalGameList by game id.
    /// </summary>
    public class GamePlatformRegServer
    {
        public static List<GamePlatformModel> GetLocalGameList()
        {
            var list = new List<GamePlatformModel>();
            foreach (GamePlatformsInfo info in GetSteamGames().Concat(GetEpicGames()))
            {
                // The indexer replaces any entry already under this id, while the returned list
                // keeps every game found.
                UniqueData.LocalGameList[info.Platform_game_id] = info;
                list.Add(new GamePlatformModel { Platform = info.Platform, PlatformGameId = info.Platform_game_id, ExtPlatformGameId = info.Ext_platform_game_id });
            }
            return list;
        }

        /// <summary>
        /// Steam's own folder and the libraries listed in its libraryfolders.vdf; each
        /// appmanifest_[appid].acf there is an installed game under steamapps\common\[installdir].
        /// </summary>
        private static IEnumerable<GamePlatformsInfo> GetSteamGames()
        {
            // SteamPath is null when the key or value is absent, and then no Steam game is listed.
            string steamPath = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Valve\Steam", "SteamPath", null) as string;
            if (string.IsNullOrEmpty(steamPath)) yield break;
            var libraries = new List<string> { steamPath };
            string vdf = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");
            if (File.Exists(vdf))
            {
                // The vdf doubles its backslashes, so a line "path" "D:\\Games" yields D:\Games.
                libraries.AddRange(Regex.Matches(File.ReadAllText(vdf), "\"path\"\\s+\"([^\"]+)\"").Select(m => m.Groups[1].Value.Replace("\\\\", "\\")));
            }
            // GetFullPath turns the registry's forward slashes into backslashes, and the
            // case-insensitive Distinct then lets a library listed twice be scanned only once.
            foreach (string library in libraries.Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                string apps = Path.Combine(library, "steamapps");
                if (!Directory.Exists(apps)) continue;
                foreach (string manifest in Directory.GetFiles(apps, "appmanifest_*.acf"))
                {
                    string text = File.ReadAllText(manifest);
                    string appId = AcfValue(text, "appid"), installDir = AcfValue(text, "installdir");
                    if (appId == null) continue;
                    // ExePath is the game's install folder with a trailing backslash, not an
                    // executable, and it is null when the manifest has no installdir.
                    yield return new GamePlatformsInfo { Platform = "steam", Platform_game_id = appId, ExePath = installDir == null ? null : Path.Combine(apps, "common", installDir) + "\\" };
                }
            }
        }

        private static string AcfValue(string text, string key)
        {
            // The first match wins, and the value may be an empty string.
            Match match = Regex.Match(text, "\"" + key + "\"\\s+\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// The Epic launcher keeps one JSON .item file per installed game.
        /// </summary>
        private static IEnumerable<GamePlatformsInfo> GetEpicGames()
        {
            // CommonApplicationData is usually C:\ProgramData.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Epic\EpicGamesLauncher\Data\Manifests");
            if (!Directory.Exists(dir)) yield break;
            foreach (string file in Directory.GetFiles(dir, "*.item"))
            {
                JObject item = JObject.Parse(File.ReadAllText(file));
                string catalogItemId = (string)item["CatalogItemId"];
                if (string.IsNullOrEmpty(catalogItemId)) continue;
                // A missing InstallLocation or LaunchExecutable becomes an empty part, so ExePath
                // may be only a folder or only a file name.
                yield return new GamePlatformsInfo
                {
                    Platform = "epic",
                    Platform_game_id = catalogItemId,
                    Ext_platform_game_id = (string)item["AppName"],
                    EpicCatalogItemId = catalogItemId,
                    EpicMainGameAppName = (string)item["MainGameAppName"],
                    ExePath = Path.Combine((string)item["InstallLocation"] ?? "", (string)item["LaunchExecutable"] ?? "")
                };
            }
        }
    }
}
