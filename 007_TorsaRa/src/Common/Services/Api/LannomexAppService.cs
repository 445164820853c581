using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using LibCommon.Utils;
using Newtonsoft.Json;
using TorsaRa.Common.Interface;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Services.Api
{
    /// <summary>The latest app release as the app service answers it.</summary>
    public class LannomexAppModel
    {
        public string version { get; set; }
        public string apk_url { get; set; }
        public UpgradeTypeEnum upgrade_type { get; set; }
    }

    /// <summary>
    /// Asks the app service for the latest release of this app, downloads its installer and
    /// starts it. A failed request counts as "no release".
    /// </summary>
    public class LannomexAppService : ApiBase
    {
        public const string URI = "/web/app/latest";

        private class LannomexAppApiResponse
        {
            public LannomexAppModel data { get; set; }
        }

        public static Task<LannomexAppModel> GetLannomexAppModel()
        {
            return Task.Run(() =>
            {
                try
                {
                    var response = HttpRequest.SendGet(API_HOST + GetUrl(URI, new Dictionary<string, string> { { "version", AppVersion() } }));
                    return JsonConvert.DeserializeObject<LannomexAppApiResponse>(response)?.data;
                }
                catch (Exception ex)
                {
                    FLog.d("LannomexAppService response Error:" + ex.Message);
                    return null;
                }
            });
        }

        private static string AppVersion() => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public static async Task<bool> IsUpdated()
        {
            var model = await GetLannomexAppModel().ConfigureAwait(false);
            return model != null && !string.IsNullOrEmpty(model.apk_url)
                   && Version.TryParse(model.version, out var latest) && latest > Version.Parse(AppVersion());
        }

        /// <summary>The service's upgrade prompt for this version; None when there is no newer release.</summary>
        public static async Task<UpgradeTypeEnum> UpdateType()
        {
            var model = await GetLannomexAppModel().ConfigureAwait(false);
            if (model == null || !Version.TryParse(model.version, out var latest) || latest <= Version.Parse(AppVersion()))
                return UpgradeTypeEnum.None;
            return model.upgrade_type;
        }

        public static string GetFileNameByUrl(string url)
        {
            return Path.GetFileName(new Uri(url).LocalPath);
        }

        public static Task DownloadInstaller(IDownProgressReport report, string url, string path)
        {
            return Task.Run(() =>
            {
                // The installer is only left under its name once it is whole, because the caller
                // skips the download when the file exists.
                bool saved = false;
                HttpRequest.DownloadFile(url, Path.GetDirectoryName(path), Path.GetFileName(path) + ".tmp", result =>
                {
                    if (result == 200) saved = true;
                    else if (result >= 0 && result < 100) report.ReportProgress(result);
                });
                if (!saved) throw new HttpRequestException("Installer download failed: " + url);
                File.Move(path + ".tmp", path, true);
                report.ReportProgress(100);
            });
        }

        public static void RunInstaller(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
