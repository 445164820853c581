using System;
using System.IO;
using System.Net.Http;
using LibCommon.Common.Delegate;
using LibCommon.Utils;

namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Blocking HTTP helpers of the web-service classes (ScreenPicService, TriggerGameService,
    /// FirmwareService, LannomexAppService) and of the mod and tool downloads. The hosts are the
    /// callers' placeholders.
    /// </summary>
    public static class HttpRequest
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>GET; the response body as text. Throws on a failed request or status.</summary>
        public static string SendGet(string url)
        {
            using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url));
            response.EnsureSuccessStatusCode();
            using var reader = new StreamReader(response.Content.ReadAsStream());
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Saves url to saveDir\fileName. The callback gets the percentage 0-100 while it loads,
        /// 200 once the file is saved and -1 when the download fails.
        /// </summary>
        public static void DownloadFile(string url, string saveDir, string fileName, IDelegateCallback callback)
        {
            try
            {
                Directory.CreateDirectory(saveDir);
                using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? -1, done = 0;
                using (var input = response.Content.ReadAsStream())
                using (var output = File.Create(Path.Combine(saveDir, fileName)))
                {
                    var buffer = new byte[8192];
                    int read, last = -1;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        int percent = total > 0 ? (int)(done * 100 / total) : 0;
                        if (percent != last) callback?.Invoke(last = percent);
                    }
                    if (last != 100) callback?.Invoke(100);
                }
                callback?.Invoke(200);
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                callback?.Invoke(-1);
            }
        }
    }
}
