using System;
using System.Collections.Generic;
using System.Linq;

namespace TorsaRa.Common.Services.Api
{
    /// <summary>
    /// Base of the web API services: the host (a placeholder) and the query string builder.
    /// </summary>
    public class ApiBase
    {
        public static string API_HOST = "http://api.gamepad.example";

        /// <summary>
        /// uri with the parameters as an escaped query string, e.g. "/a?lang=zh&amp;version=1.0".
        /// </summary>
        public static string GetUrl(string uri, Dictionary<string, string> requestParams)
        {
            if (requestParams == null || requestParams.Count == 0)
            {
                return uri;
            }
            return uri + "?" + string.Join("&", requestParams.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }
    }
}
