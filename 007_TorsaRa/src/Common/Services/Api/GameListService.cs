using System;
using System.Collections.Generic;
using LibCommon.Utils;
using Newtonsoft.Json;
using TorsaRa.Common.Model;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Services.Api
{
    /// <summary>
    /// Asks the web service for the game list, sending the games found on this computer. The path
    /// is a placeholder like the host.
    /// </summary>
    public class GameListService : ApiBase
    {
        public const string URI = "/web/game/lists";

        /// <summary>
        /// Null when the request or its answer fails.
        /// </summary>
        public static List<GameModel> GetGameList(string localGameListJson)
        {
            var requestParams = new Dictionary<string, string>();
            requestParams.Add("lang", App.lang);
            requestParams.Add("local_games", localGameListJson);
            try
            {
                var response = HttpRequest.SendGet(API_HOST + GetUrl(URI, requestParams));
                return JsonConvert.DeserializeObject<GameListApiResponse>(response)?.data;
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                FLog.d("GameList Service response Error:" + ex.Message);
            }
            return null;
        }
    }

    public class GameListApiResponse
    {
        public string status { get; set; }
        public string message { get; set; }
        public List<GameModel> data { get; set; }
    }
}
