using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using LibCommon.Common.Delegate;
using LibCommon.Utils;
using Newtonsoft.Json;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Services.Api
{
    /// <summary>
    /// Asks the firmware service for the latest release of a firmware (name, cpu, current
    /// version) and downloads it. A failed request counts as "no release".
    /// </summary>
    public class FirmwareService : ApiBase
    {
        public const string URI = "/web/firmware/info";

        /// <summary>Folder of the downloaded firmware files, ending with a separator.</summary>
        public static string SavePath = Path.Combine(Path.GetTempPath(), "LannomexFirmware") + Path.DirectorySeparatorChar;

        private class FirmwareApiResponse
        {
            public int code { get; set; }
            public FirmwareApiModel data { get; set; }
        }

        /// <summary>The latest release for the firmware, or null.</summary>
        public static FirmwareApiModel GetFirmware(string name, string cpu, string ver, string lang)
        {
            try
            {
                var query = new Dictionary<string, string> { { "name", name }, { "cpu", cpu }, { "version", ver }, { "lang", lang } };
                var url = API_HOST + GetUrl(URI, query);
                var response = HttpRequest.SendGet(url);
                FLog.d($"FirmwareService {url}:{response}");
                return JsonConvert.DeserializeObject<FirmwareApiResponse>(response)?.data;
            }
            catch (Exception ex)
            {
                FLog.d("FirmwareService response Error:" + ex.Message);
                return null;
            }
        }

        public static Task<FirmwareApiModel> GetFirmwareInfo(string name, string cpu, string ver)
        {
            var lang = CultureInfo.CurrentUICulture.Name == "zh-CN" ? "zh" : "en";
            return Task.Run(() => GetFirmware(name, cpu, ver, lang));
        }

        /// <summary>True when the service has a release newer than ver.</summary>
        public static async Task<bool> IsUpdated(string name, string cpu, string ver)
        {
            var model = await GetFirmwareInfo(name, cpu, ver).ConfigureAwait(false);
            return model != null && !string.IsNullOrEmpty(model.url) && IsNewer(model.version, ver);
        }

        /// <summary>
        /// The latest release with the service's upgrade prompt; a release that is not newer
        /// than ver comes back with NoPopTip.
        /// </summary>
        public static async Task<FirmwareApiModel> CheckForceUpdated(string name, string cpu, string ver)
        {
            var model = await GetFirmwareInfo(name, cpu, ver).ConfigureAwait(false);
            if (model != null && !IsNewer(model.version, ver))
            {
                model.ForceUpgradeType = ForceUpgradeTypeEnum.NoPopTip;
            }
            return model;
        }

        private static bool IsNewer(string latest, string current)
        {
            if (!Version.TryParse(latest?.TrimStart('v', 'V'), out var l)) return false;
            return !Version.TryParse(current?.TrimStart('v', 'V'), out var c) || l > c;
        }

        /// <summary>Saves url to SavePath + fileName; progress as HttpRequest.DownloadFile.</summary>
        public static void DownloadFile(string url, string fileName, IDelegateCallback callback)
        {
            HttpRequest.DownloadFile(url, SavePath, fileName, callback);
        }

        public static async Task DownloadFileAsync(string url, string path)
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(url).ConfigureAwait(false);
            await File.WriteAllBytesAsync(path, bytes).ConfigureAwait(false);
        }

        public static void ExtractZipFile(string zipPath, string targetDirectory)
        {
            Directory.CreateDirectory(targetDirectory);
            ZipFile.ExtractToDirectory(zipPath, targetDirectory, true);
        }
    }
}
