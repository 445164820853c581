/*
 * Keeps one shared set of advertisements, a splash and a list of banners, plus a few cached
 * settings. RequestAdvertise fetches a JSON feed for the current ResName, and InitByJson fills
 * Splash and Banner from it. WriteCache saves the whole singleton as JSON under the application
 * directory with a fresh timestamp. ReadCache loads it back but drops the saved Splash and Banner,
 * so the ads in use come from the latest request. HasSplash weighs the cached timestamp against
 * the splash's own time window.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Model;

class AdvertiseCollection
{
    /// <summary>
    /// Created lazily by GetInstance and replaced wholesale by ReadCache when a cache file exists.
    /// </summary>
    private static AdvertiseCollection? instance;

    private AdvertiseCollection()
    {
        Banner = new List<Advertise>();
        ResName = "";
        Splash = null;
        DisableSplashAdvertise = false;
        LastWritedTimeStamp = 0;
    }

    public string ResName { get; set; }

    public List<Advertise> Banner { get; set; }

    public Advertise? Splash { get; set; }

    public bool DisableSplashAdvertise { get; set; }

    /// <summary>
    /// Set by WriteCache to TimeUtil.GetIntDateNow(); HasSplash suppresses the splash until that
    /// value is exceeded.
    /// </summary>
    public int LastWritedTimeStamp { get; set; }

    private const string cacheFolder = "LannoMex";
    private const string cacheFile = "Ad.fdg";

    public static AdvertiseCollection GetInstance()
    {
        if (instance == null)
            instance = new AdvertiseCollection();
        return instance;
    }

    public static void WriteCache(string resName = "")
    {
        var folder = $"{AppDomain.CurrentDomain.BaseDirectory}\\{cacheFolder}";
        var filePath = $"{folder}\\{cacheFile}";

        // An empty argument takes the resource name from the selected device info, or empty when
        // none is selected. instance is dereferenced directly, so GetInstance or ReadCache must
        // have run first.
        if (string.IsNullOrEmpty(resName))
        {
            instance!.ResName = UniqueData.SelFDGDeviceInfo == null
                ? ""
                : UniqueData.SelFDGDeviceInfo.ResName;
        }
        else
        {
            instance!.ResName = resName;
        }

        Directory.CreateDirectory(folder);

        if (!File.Exists(filePath))
            File.Create(filePath).Dispose();

        var collection = GetInstance();
        // Stamps before serializing so the saved JSON carries the write time.
        collection.LastWritedTimeStamp = TimeUtil.GetIntDateNow();
        File.WriteAllText(filePath, JsonConvert.SerializeObject(GetInstance()));
    }

    public static AdvertiseCollection ReadCache()
    {
        var filePath = $"{AppDomain.CurrentDomain.BaseDirectory}\\{cacheFolder}\\{cacheFile}";
        Console.WriteLine($"=> advertise cache: {filePath}");

        Directory.CreateDirectory($@"{AppDomain.CurrentDomain.BaseDirectory}\{cacheFolder}");

        if (File.Exists(filePath))
        {
            var jsonText = File.ReadAllText(filePath);
            // A null deserialization result falls back to a fresh collection.
            instance = JsonConvert.DeserializeObject<AdvertiseCollection>(jsonText) ?? new AdvertiseCollection();
            // Cached ads are discarded; only ResName, DisableSplashAdvertise and
            // LastWritedTimeStamp carry over from the file.
            instance.Banner.Clear();
            instance.Splash = null;
        }

        return GetInstance();
    }

    public bool HasSplash()
    {
        var now = TimeUtil.GetIntDateNow();
        // While the current date value is not past the last write stamp, no splash is offered even
        // when one is in its time window.
        if (now <= GetInstance().LastWritedTimeStamp)
            return false;
        return Splash != null && Splash.TimeValid();
    }

    public static async Task<bool> RequestAdvertise()
    {
        // Other UI cultures skip the request, leave the ads unchanged and still report true.
        if (!CultureInfo.CurrentUICulture.Name.Equals("zh-CN", StringComparison.Ordinal))
            return true;

        var client = new HttpClient();
        try
        {
            var gamepad_ip_type = GetInstance().ResName;
            Console.WriteLine(gamepad_ip_type);
            var uri = new Uri($"https://api.gamepad.example/web/ad?gamepad_ip_type={gamepad_ip_type}");

            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // The send is synchronous; only reading the body is awaited. A non-success status
            // leaves the collection unchanged.
            var response = client.Send(request);
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                GetInstance().InitByJson(json);
            }

            request.Dispose();
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            client.Dispose();
        }

        // Returns true on every path, including after a swallowed exception, so the result carries
        // no success information.
        return true;
    }

    private static bool CheckNotNull(JObject o, string key)
    {
        if (!o.ContainsKey(key))
            return false;
        return o[key] != null;
    }

    private void InitByJson(string json)
    {
        var jsonObj = (JObject)JsonConvert.DeserializeObject(json);

        // A non-zero status aborts without touching existing ads; a missing status is treated as
        // success.
        if (jsonObj.ContainsKey("status") && (int)jsonObj["status"] != 0)
            return;

        if (!CheckNotNull(jsonObj, "data")) return;

        // Init splash
        if (CheckNotNull((JObject)jsonObj["data"], "start") && ((JArray)jsonObj["data"]["start"]).Count > 0)
        {
            // Only the first entry of data.start becomes the splash; its time window is checked
            // later by HasSplash, not here.
            var splashObj = (JObject)jsonObj["data"]["start"][0];
            Splash = new Advertise
            {
                ImageUrl = (string)splashObj["pic"],
                ClickUrl = (string)splashObj["link"],
                StartTime = (long)splashObj["start_time"],
                EndTime = (long)splashObj["end_time"]
            };
        }

        // Init banners
        if (CheckNotNull((JObject)jsonObj["data"], "banner"))
        {
            // The banner list is replaced, and entries outside their time window are dropped at
            // parse time.
            Banner = new List<Advertise>();
            foreach (var item in (JArray)jsonObj["data"]["banner"])
            {
                var advertise = new Advertise
                {
                    ImageUrl = (string)item["pic"],
                    ClickUrl = (string)item["link"],
                    StartTime = (long)item["start_time"],
                    EndTime = (long)item["end_time"]
                };

                if (advertise.TimeValid())
                    Banner.Add(advertise);
            }
        }
    }
}
