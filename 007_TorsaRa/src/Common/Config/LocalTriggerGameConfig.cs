/*
 * Keeps the trigger game list as a JSON file in config\trigger\ and combines a remote list with
 * the saved one. ReadLocalList returns the saved entries; MergeList walks the remote list in
 * order, fills empty version fields and carries per-game settings over from the saved entry with
 * the same Id; WriteLoaclFile serializes a list back to the same file. When the remote list is
 * null or empty, MergeList parses a built-in list of four games instead. The remote entry objects
 * are modified in place and are the same objects placed in the returned collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using LibCommon.Model;
using LibCommon.Utils;
using Newtonsoft.Json;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Config
{
    public class LocalTriggerGameConfig
    {
        /// <summary>
        /// saveCFilePath is computed once from BaseDirectory when the type initializes, so
        /// assigning BaseDirectory later does not move the file.
        /// </summary>
        public static string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        public static string saveCFilePath = BaseDirectory + "config\\trigger\\" + "localGameConfigNew.json";
        /// <summary>
        /// cFile and saveCFileDir together give the same relative path that saveCFilePath uses.
        /// </summary>
        public const string cFile = "localGameConfigNew.json";
        public const string localModInstallLogFile = "localModInstallLogFile.json";
        public const string saveCFileDir = "config\\trigger\\";

        /// <summary>
        /// 读取本地json的游戏配置表
        /// </summary>
        public static List<GameListTriggerModel> ReadLocalList()
        {
            // Stays null when the file is missing or cannot be read or parsed, so callers get null
            // rather than an empty list; MergeList accepts null for its saved list.
            List<GameListTriggerModel> localGameListModel = null;
            if (File.Exists(saveCFilePath))
            {
                try
                {
                    var str = File.ReadAllText(saveCFilePath);
                    localGameListModel = JsonConvert.DeserializeObject<List<GameListTriggerModel>>(str);
                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                }
            }
            return localGameListModel;
        }

        /// <summary>
        /// 合并游戏列表
        /// </summary>
        public static ObservableCollection<GameListTriggerModel> MergeList(List<GameListTriggerModel> FullGameList, List<GameListTriggerModel> localFullGameList)
        {
            ObservableCollection<GameListTriggerModel> result = new ObservableCollection<GameListTriggerModel>();

            GameListTriggerModel gameListModel;

            if (FullGameList != null && FullGameList.Count > 0)
            {
                for (int i = 0; i < FullGameList.Count; i++)
                {
                    // Empty VersionName and Version become "mod.version" and "0", written into the
                    // caller's objects.
                    if (string.IsNullOrEmpty(FullGameList[i].VersionName))
                    {
                        FullGameList[i].VersionName = "mod.version";
                    }
                    if (string.IsNullOrEmpty(FullGameList[i].Version))
                    {
                        FullGameList[i].Version = "0";
                    }
                    // The first saved entry with the same Id wins; with a null saved list nothing
                    // is carried over and the remote values stay.
                    gameListModel = localFullGameList?.FirstOrDefault(t => t.Id == FullGameList[i].Id);
                    if (gameListModel != null)
                    {
                        // IsOpen is copied outside the try below, so it is restored even if a
                        // later assignment there throws.
                        FullGameList[i].IsOpen = gameListModel.IsOpen;
                    }


                    // Path and map mode are copied from the local entry with the same Id, so they
                    // carry over even if the remote list is reordered.
                    // TriggerType is set to AdaptivePress only when a local entry with that Id
                    // exists.
                    try
                    {
                        //游戏路径
                        if (gameListModel != null)
                        {
                            FullGameList[i].GamePath = gameListModel.GamePath;
                            FullGameList[i].TriggerType = TriggerTypeEnum.AdaptivePress;
                            FullGameList[i].MapMode = gameListModel.MapMode;
                        }
                    }
                    catch (Exception e)
                    {
                        FLog.LogException(e);
                        ALiErrLogUtils.SendLogToServer(e);
                    }

                    // Every remote entry is added whether or not it matched, so the result keeps
                    // the remote order and count.
                    result.Add(FullGameList[i]);
                }
            }

            //远程列表拉取失败，或者列表为空，直接使用内置游戏列表渲染
            if (FullGameList == null || FullGameList.Count == 0)
            {
                //重置一个内置的游戏列表过来读取
                const string RemoteGameList = @"
                [
                {
                    'id':1,
                    'gameName':'赛博朋克 2077',
                    'imagePath':'https://mods.example/PC/MOD/images/SBPK.jpeg',
                    'gamePath':'',
                    'steamGameName':'Cyberpunk 2077',
                    'gameId':'1',
                    'modStartType':0,
                    'processGameName':'Cyberpunk2077',
                    'modName':'CyberpunkUDP',
                    'modDownLoadUrl':'https://mods.example/PC/MOD/Cyberpunk_Mod_2022090802.zip'
                },
                {
                    'id':2,
                    'gameName':'地平线4',
                    'imagePath':'https://mods.example/PC/MOD/images/Forza4.jpeg',
                    'gamePath':'',
                    'steamGameName':'ForzaHorizon4',
                    'gameId':'2',
                    'modStartType':1,
                    'processGameName':'ForzaHorizon',
                    'modName':'ForzaDualSense',
                    'modDownLoadUrl':'https://mods.example/PC/MOD/ForzaHorizon_MOD_2022090801.zip'
                 },
                {
                    'id':3,
                    'gameName':'地平线5',
                    'imagePath':'https://mods.example/PC/MOD/images/Forza5.jpeg',
                    'gamePath':'',
                    'steamGameName':'ForzaHorizon5',
                    'gameId':'2',
                    'modStartType':1,
                    'processGameName':'ForzaHorizon',
                    'modName':'ForzaDualSense',
                    'modDownLoadUrl':'https://mods.example/PC/MOD/ForzaHorizon_MOD_2022090801.zip'
                 },
                {
                    'id':4,
                    'gameName':'荒野大镖客 2',
                    'imagePath':'https://mods.example/PC/MOD/images/RDD2.jpg',
                    'gamePath':'',
                    'steamGameName':'Red Dead Redemption 2',
                    'gameId':'3',
                    'modStartType':0,
                    'processGameName':'RDR2',
                    'modName':'RDR2Udp',
                    'modDownLoadUrl':'https://mods.example/PC/MOD/RDR2_MOD_2022090801.zip'
                 }
                ]";

                if (!string.IsNullOrEmpty(RemoteGameList))
                {
                    // In the built-in fallback, GamePath and MapMode are restored by Id, but
                    // IsOpen is not, and TriggerType stays as parsed. Entries 2 and 3 share
                    // gameId, process name and mod.
                    FullGameList = JsonConvert.DeserializeObject<List<GameListTriggerModel>>(RemoteGameList);
                    for (int i = 0; i < FullGameList.Count; i++)
                    {
                        // ImageFullPath is the application base directory followed directly by
                        // ImagePath, with no separator added.
                        FullGameList[i].ImageFullPath = AppDomain.CurrentDomain.BaseDirectory + FullGameList[i].ImagePath;
                        if (string.IsNullOrEmpty(FullGameList[i].VersionName))
                        {
                            FullGameList[i].VersionName = "mod.version";
                        }
                        if (string.IsNullOrEmpty(FullGameList[i].Version))
                        {
                            FullGameList[i].Version = "0";
                        }

                        try
                        {
                            //游戏路径
                            gameListModel = localFullGameList?.FirstOrDefault(t => t.Id == FullGameList[i].Id);
                            if (gameListModel != null)
                            {
                                FullGameList[i].GamePath = gameListModel.GamePath;
                                FullGameList[i].MapMode = gameListModel.MapMode;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        result.Add(FullGameList[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 写入本地
        /// </summary>
        public static bool WriteLoaclFile(List<GameListTriggerModel> FullGameList)
        {
            // Overwrites the whole file with the serialized list. The config\trigger\ folder is
            // not created here, so a missing folder shows up only as a logged message. The method
            // returns true whether or not the write succeeded.
            try
            {
                //写入本地游戏列表
                File.WriteAllText(saveCFilePath, JsonConvert.SerializeObject(FullGameList));
            }
            catch (Exception e)
            {
                // Only the message text goes to FLog.d; there is no exception log or server report
                // as in the other handlers.
                FLog.d("write local trigger game config error" + e.Message);
            }
            return true;
        }


    }
}
