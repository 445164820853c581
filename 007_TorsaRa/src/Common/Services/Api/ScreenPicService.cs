/*
 * Fetches screen picture lists from the API: GetList uses the lists path and GetRecomment the
 * recommend path. Both add the executing assembly's version as a query parameter, send a GET to
 * API_HOST plus that path and deserialize the body into ScreenPicApiResponse. Each returns that
 * response's data list. On any exception, each logs locally, reports to the server and returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LibCommon.Model;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services.Api
{
    class ScreenPicService:ApiBase
    {

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public List<ScreenPicModel> GetList()
        {
            // The version string comes from the running assembly and is four-part, such as
            // 1.2.0.0.
            string ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var requestParams = new Dictionary<string, string>();
            requestParams.Add("version", ver);
            string uriWithParams = ApiBase.GetUrl(pic_list_uri, requestParams);

            ScreenPicApiResponse? apiResponse = new ScreenPicApiResponse();
            if (apiResponse == null)
            {
                return null;
            }
            try
            {
                var response = HttpRequest.SendGet(API_HOST + uriWithParams);
                FLog.d($"Trigger GameList URL:http://api.gamepad.example/{uriWithParams}" +
                    $"TriggerGameService apiResponse:{response}");
                // A null deserialization result falls through to return null; a response without
                // data yields a null list as well.
                apiResponse = JsonConvert.DeserializeObject<ScreenPicApiResponse>(response);
                if (apiResponse != null)
                {
                    return apiResponse.data;
                }
            }
            catch (Exception ex)
            {
                // Errors go to the local log and to the remote error reporter before null is
                // returned.
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("ScreenPic Service response Error:" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Relative paths appended to API_HOST; as public instance fields, a caller can change them
        /// before a request.
        /// </summary>
        public string pic_recomment_uri = "/web/screen_pic/recomment";
        public string pic_list_uri = "/web/screen_pic/lists";

        /// <summary>
        /// 首页推荐列表
        /// </summary>
        /// <returns></returns>
        public List<ScreenPicModel> GetRecomment()
        {

            string ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var requestParams = new Dictionary<string, string>();
            requestParams.Add("version", ver);
            string uriWithParams = ApiBase.GetUrl(pic_recomment_uri, requestParams);

            ScreenPicApiResponse? apiResponse = new ScreenPicApiResponse();
            if (apiResponse == null)
            {
                return null;
            }
            try
            {
                var response = HttpRequest.SendGet(API_HOST + uriWithParams);
                FLog.d($"Trigger GameList URL:{uriWithParams}" +
                    $"TriggerGameService apiResponse:{response}");
                apiResponse = JsonConvert.DeserializeObject<ScreenPicApiResponse>(response);
                if (apiResponse != null)
                {
                    return apiResponse.data;
                }
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("ScreenPic Service response Error:" + ex.Message);
            }
            return null;
        }
    }

    /// <summary>
    /// Envelope for both endpoints; only data is read, while status and message are not checked.
    /// </summary>
    public class ScreenPicApiResponse
    {
        public string status { get; set; }
        public string message { get; set; }
        public List<ScreenPicModel> data { get; set; }
    }
}
