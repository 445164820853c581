/*
 * Loads the trigger game list from the API, stores it in the shared UniqueData.FullTriggerGameList
 * and applies local settings to it. GetTriggerGameList requests the list, then InitDefaultData
 * applies English names when Lang is not zh, plus the open flag from the GameConfig INI section.
 * GetTriggerGameInfo later searches that shared list by game id, and GetUrl builds the request
 * query strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using LibCommon.Model;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Ioc;

namespace TorsaRa.Common.Services.Api
{
    public class TriggerGameService : ApiBase
    {

        // 本地保存触发游戏的文件名称
        public const string cFile = "localGameConfigNew.json";
        public const string localModInstallLogFile = "localModInstallLogFile.json";
        public static string BaseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
        public const string saveCFileDir = @"config\trigger\";

        public const string URI = "/android/v1/TriggerGame/lists";
        public static string Lang;      

        /// <summary>
        /// 获取触发游戏列表
        /// </summary>
        /// <param name="lang"></param>
        /// <returns>List GameListTriggerModel</returns>
        public static List<GameListTriggerModel> GetTriggerGameList(string lang = "zh")
        {


            //获取系统语言（文化）
            Lang = System.Globalization.CultureInfo.CurrentCulture.Name;          
            // Lang comes from the current culture, with zh-CN shortened to zh; it picks the
            // language of the displayed names, while the request itself sends the lang argument.
            if (Lang == "zh-CN")
            {
                Lang = "zh";
            }                
            string ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var requestParams = new Dictionary<string, string>();
            requestParams.Add("lang", lang);
            requestParams.Add("version", ver);
            string uriWithParams = GetUrl(URI, requestParams);
            TriggerGameApiResponse? apiResponse = new TriggerGameApiResponse();
            if (apiResponse == null)
            {
                return null;
            }
            try
            {
                var response = HttpRequest.SendGet(API_HOST + uriWithParams);
                FLog.d($"Trigger GameList URL:http://api.gamepad.example/{uriWithParams}" +
                    $"TriggerGameService apiResponse:{response}");
                apiResponse = JsonConvert.DeserializeObject<TriggerGameApiResponse>(response);
                if (apiResponse != null)
                {
                    // The shared list and apiResponse.data are the same list object, so later
                    // edits to either affect both.
                    UniqueData.FullTriggerGameList = apiResponse.data;
                }
            }
            catch (Exception ex)
            {
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                FLog.d("Firmware download error:" + ex.Message);
            }
            //读取本地数据
            InitDefaultData();
            // After a failed request the shared list keeps its previous contents, which
            // InitDefaultData still updates, but this method returns null.
            if (apiResponse?.data != null)
            {
                // InitDefaultData has already run on this same list, so copying the English fields
                // again leaves the values unchanged.
                if(Lang != "zh")
                {
                    foreach (var item in apiResponse.data)
                    {
                        item.GameName = item.EnGameName;
                        item.NoticePicUrl = item.EnNoticePicUrl;                        
                    }
                }
                
                return apiResponse.data;
            }
            return null;
        }

        /// <summary>
        /// 初始化默认数据
        /// </summary>
        public static void InitDefaultData()
        {
            //读取本地数据
            var gameNameId = LocalSetting.getInstance().ReadIni("GameConfig", "GameNameId");
            string gameIsOpen = LocalSetting.getInstance().ReadIni("GameConfig", "IsOpen").ToString();

            // Lang is set only by GetTriggerGameList and is null before that, which counts as any
            // value other than zh below.
            if (UniqueData.FullTriggerGameList == null)
            {
                return;
            }
            foreach (var item in UniqueData.FullTriggerGameList)
            {
                if(Lang != "zh")
                {
                    item.GameName = item.EnGameName;
                    item.NoticePicUrl = item.EnNoticePicUrl;
                }
                
                // Without a stored GameNameId only the name swap applies; otherwise the id is
                // parsed with Convert.ToInt16, which throws for non-numeric text or values outside
                // the short range.
                if (string.IsNullOrEmpty(gameNameId)) continue;
                if (item.Gid == Convert.ToInt16(gameNameId))
                {
                    // Only the exact string 1 opens the matching game; any other value, including
                    // empty, closes it.
                    if (gameIsOpen == "1")
                    {
                        item.IsOpen = true;
                    }
                    else
                    {
                        item.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// 根据id返回获取触发游戏信息
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public static GameListTriggerModel GetTriggerGameInfo(int gid)
        {
            // Requires FullTriggerGameList to be set, since FirstOrDefault throws on a null
            // source; returns null when no Gid matches.
            return UniqueData.FullTriggerGameList.FirstOrDefault(tg => tg.Gid == gid);
        }
        //匹配游戏修改本地IsOpen
        public static void OperateLocalTriggerFile(string status)
        {
            // The status argument is not read; IsOpen is always written as 0, so the next
            // InitDefaultData marks the configured game closed.
            LocalSetting.getInstance().WriteIni("GameConfig", "IsOpen", "0");
        }


        public static string GetUrl(string url, Dictionary<string, string> dic)
        {
            var sb = new StringBuilder();
            sb.Append(url);
            // Pairs follow dictionary enumeration order and are appended without URL encoding: /a
            // with lang=zh and version=1.0 gives /a?lang=zh&version=1.0. An empty dictionary
            // returns the path unchanged.
            if (dic.Count > 0)
            {
                sb.Append("?");
                int i = 0;
                foreach (var d in dic)
                {
                    if (i > 0)
                        sb.Append("&");
                    sb.AppendFormat("{0}={1}", d.Key, d.Value);
                    i++;
                }
            }

            return sb.ToString();
        }


    }

    /// <summary>
    /// Only data is used; status and message are deserialized but not checked.
    /// </summary>
    public class TriggerGameApiResponse
    {
        public string status { get; set; }
        public string message { get; set; }
        public List<GameListTriggerModel> data { get; set; }
    }
}
