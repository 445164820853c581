/*
 * Keeps a counter and a stamp, persisted as JSON next to the executable, to decide when the NPS
 * prompt may show. ReadCache merges the cached values with a version fetched from a config
 * endpoint. A changed version or unreadable cache data resets the count, and a gap of more than 12
 * in the hourly date value increments it. EnableToShowNPS then checks the count, and WriteCache
 * persists the public properties.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorsaRa.Common.Model;

class NPSLogic
{
    private const string cacheFile = "Nps.fdg";
    public string AppVersion { get; set; } = "";
    public int LastSetupTimeStamp { get; set; }
    public int SetupCnt { get; set; }
    private const string url = "https://data.gamepad.example/api/nps/config";


    public bool EnableToShowNPS()
    {
        // True only at exactly 3; once the count passes 3 it no longer qualifies, and Reset starts
        // it again from zero.
        return SetupCnt == 3;
    }

    public void Reset()
    {
        SetupCnt = 0;
    }

    public void WriteCache()
    {
        var folder = AppDomain.CurrentDomain.BaseDirectory;
        if (folder is null) folder = "";
        var filePath = $"{folder}\\{cacheFile}";

        if (!File.Exists(filePath))
            File.Create(filePath).Dispose();

        // Serializes the public properties AppVersion, LastSetupTimeStamp and SetupCnt,
        // overwriting any earlier file.
        File.WriteAllText(filePath, JsonConvert.SerializeObject(this));
    }

    public NPSLogic ReadCache()
    {
        var filePath = AppDomain.CurrentDomain.BaseDirectory+ "\\" + cacheFile;
        Console.WriteLine($"=> NPS logic cache: {filePath}");

        // With no cache file the object is returned as is, its count and stamp untouched.
        if (File.Exists(filePath))
        {
            var jsonText = File.ReadAllText(filePath);
            var settingByCache = JsonConvert.DeserializeObject<NPSLogic>(jsonText);
            int now = TimeUtil.GetIntDateNowHour();
            // Clears AppVersion and fills it from the config response; the version comparison
            // below applies only when AppVersion is non-empty at that point.
            GetRequestVersion();
            if (settingByCache == null || (!string.IsNullOrEmpty(AppVersion) && settingByCache.AppVersion != AppVersion))
            {
                SetupCnt = 0;
                LastSetupTimeStamp = now;
                return this;
            }
            else
            {
                this.SetupCnt = settingByCache.SetupCnt;
                // Increments only when the cached stamp is more than 12 below now: stamp 100 with
                // now 113 counts, but with now 112 it does not.
                if (settingByCache.LastSetupTimeStamp < now - 12)
                {
                    this.SetupCnt = this.SetupCnt + 1;
                    LastSetupTimeStamp = now;
                    return this;
                }
                // Within the window the cached stamp and version are kept as they were.
                LastSetupTimeStamp = settingByCache.LastSetupTimeStamp;
                AppVersion = settingByCache.AppVersion;
            }
        }
        return this;
    }

    private async void GetRequestVersion()
    {
        AppVersion = "";
        try
        {
            var uri = new Uri(url);
            var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            var response = client.Send(request);
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var obj = JsonConvert.DeserializeObject<NpsConfigRequest>(json);
                if (obj is not null)
                {
                    AppVersion = obj.data.version;
                }
            }

            client.Dispose();
            request.Dispose();
        }
        catch (Exception)
        {
        }
    }
}

class NpsConfigRequestData
{
    public bool is_reset { get; set; }
    public string version { get; set; }
}

class NpsConfigRequest
{
    public string err { get; set; }
    public string msg { get; set; }
    public NpsConfigRequestData data { get; set; }
}
