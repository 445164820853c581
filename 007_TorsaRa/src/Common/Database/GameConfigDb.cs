/*
 * Keeps a controller's four on-device configurations and the user's local configurations as a JSON
 * list in one file per device. It also maps controller slots to local configuration ids through
 * ini files. A four-slot read sends one request per slot through GamePadConfigService and then
 * waits on the static IsStartReadNextConfig flag. The GamePadConfigEvent handler
 * OnUpdateGamepadConfigModel sets that flag when a slot's data arrives, and a slot that times out
 * gets a firmware default instead. The file path, the slot list and the handshake flags are
 * static, so all instances share them. Edits change the instance list gameConfigLs and are saved
 * by UpdateLocalGameConfig, which rewrites the whole file.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace TorsaRa.Common.Database
{
    public class GameConfigDb
    {

        /// <summary>
        /// Base directory of the running application; every config path here is built by appending
        /// a relative directory to it.
        /// </summary>
        public static string currentPath = AppDomain.CurrentDomain.BaseDirectory;

        public static string configFileName = "my.fdg";

        /// <summary>
        /// Relative directory of the current config file, shared by all instances. The constructor,
        /// InitData and AddDefaultGameConfig rebuild the file path from it, so the last instance
        /// constructed decides where every instance reads and writes.
        /// </summary>
        public static string ConfigDirPath = "";

        public int GameId;

        public int DeviceId;

        public string FirmwareName;

        /// <summary>
        /// Static device info. The constructor overwrites it on each construction, and
        /// AddDefaultGameConfig falls back to the selected device when it is null.
        /// </summary>
        public static FDGDeviceInfo DeviceInfo;

        /// <summary>
        /// Full path of the JSON config file that every read, reload and save in this class uses.
        /// </summary>
        public static string fFilePath;

        public static string fDirPath;

        public Task CheckTimeOut;

        /// <summary>
        /// When true, OnUpdateGamepadConfigModel only records the config it receives. It does not
        /// add it to the lists or save the file; ReadGamepadConfigCBAsync uses this for a one-off
        /// read.
        /// </summary>
        public bool IsOnlyReadGamepadInfo = false;

        /// <summary>
        /// Last config built by the event handler; ReadGamepadConfigCBAsync returns it, or null if
        /// nothing arrived before its timeout.
        /// </summary>
        public GameConfig CurrentReadGameConfig;

        /// <summary>
        /// Controller slot (0 to 3) of the request in flight; the handler uses it as the GPCfgId of
        /// the config it builds and for fallback names ("slot + 1").
        /// </summary>
        public int CurrentReadGameConfigID;

        /// <summary>
        /// Configs collected during a four-slot read, static and shared; once it holds exactly
        /// four, ReadFourGamepadConfig writes it to the file.
        /// </summary>
        public static List<GameConfig> gameConfigList = new List<GameConfig>();

        /// <summary>
        /// Working list loaded from the file; most methods read or change it and then save it whole
        /// through UpdateLocalGameConfig.
        /// </summary>
        public List<GameConfig> gameConfigLs;

        /// <summary>
        /// Handshake flag: the waiting loops clear it before each request and spin until the event
        /// handler or the timeout path sets it.
        /// </summary>
        public static bool IsStartReadNextConfig = false;

        /// <summary>
        /// Token source for the read started by InitDataNew; a new call cancels the previous one
        /// before starting its own.
        /// </summary>
        public CancellationTokenSource readFourConfigTask = new CancellationTokenSource();

        /// <summary>
        /// Slot index passed to the next request; the read loop moves it with its own counter and
        /// resets it when a slot is read again.
        /// </summary>
        public static int ReadCfgId = 0;

        public bool IsReadConfigSucces = false;

        /// <summary>
        /// Shared lock that keeps WriteToFileWithRetry calls from writing at the same time.
        /// </summary>
        public static object lockObj = new object();

        /// <summary>
        /// Builds the per-device file path and creates its directory. With a null deviceInfo
        /// neither path nor list is set, and gameConfigLs stays null until a method loads it from
        /// the file.
        /// </summary>
        public GameConfigDb(FDGDeviceInfo deviceInfo, int gameId = 0)
        {
            GameId = gameId;
            DeviceInfo = deviceInfo;
            if (DeviceInfo != null)
            {
                // MAC colons become underscores for a directory name, e.g. "AA:BB:CC" gives
                // "AA_BB_CC".
                string mac = DeviceInfo.DeviceMac.Replace(":", "_");
                // Resulting path is base + "/config/localConfig/device_<firmware>/<mac>/", and the
                // file "my.fdg" lives inside it.
                ConfigDirPath = $"/config/localConfig/device_{DeviceInfo.FirmwareName}/{mac}/";
                string path = currentPath + ConfigDirPath;
                fFilePath = path + configFileName;
                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
                gameConfigLs = new List<GameConfig>();
            }
        }

        /// <summary>
        /// Points the shared path at a per-game directory ("game_&lt;GameId&gt;") instead of the
        /// per-device one, creates a default file if it is missing, and loads the list from it.
        /// </summary>
        private void InitData()
        {
            ConfigDirPath = $"/config/localConfig/device_{DeviceInfo.FirmwareName}/game_{GameId}/";
            fFilePath = currentPath + ConfigDirPath + configFileName;
            if (!File.Exists(fFilePath))
            {
                AddDefaultGameConfig(GameId); //默认游戏配置
            }
            // An existing but empty file is filled with defaults and read again, so
            // deserialization always gets text.
            string str = File.ReadAllText(fFilePath);
            if (string.IsNullOrEmpty(str))
            {
                AddDefaultGameConfig(GameId); //默认游戏配置
                str = File.ReadAllText(fFilePath);
            }
            gameConfigLs = JsonConvert.DeserializeObject<List<GameConfig>>(str);
            FLog.d("mxl_gameConfigLs:1:");
        }

        /// <summary>
        /// Decides whether the controller must be read: true when the file is missing or empty, or
        /// when it holds fewer than four entries; a file with four or more entries is used as is.
        /// </summary>
        public bool GetIsNeedReadGamepadConfig()
        {
            bool isNeed = false; // 是否需要读取手柄配置
            if (!File.Exists(fFilePath))
            {
                isNeed = true;
            }
            if (File.Exists(fFilePath))
            {
                string str = File.ReadAllText(fFilePath);
                if (string.IsNullOrEmpty(str))
                {
                    isNeed = true;
                }

                if (!isNeed)
                {
                    var tmpConfigList = JsonConvert.DeserializeObject<List<GameConfig>>(str);
                    // Four entries mean one per controller slot, so a shorter list counts as
                    // incomplete.
                    if (tmpConfigList.Count < 4)
                    {
                        isNeed = true;
                    }
                }

            }
            return isNeed;
        }

        /// <summary>
        /// Starts a four-slot read and waits for it, returning false on failure, cancellation or
        /// any exception. Only a read that returns false empties the list and the file; an
        /// exception leaves both as they are.
        /// </summary>
        public async Task<bool> InitDataNew()
        {
            // Cancels a still-running earlier read, whose loops stop at their next token check or
            // delay, so two reads never drive the shared flags at once.
            if (readFourConfigTask != null && !readFourConfigTask.IsCancellationRequested)
            {
                readFourConfigTask.Cancel();
                readFourConfigTask.Dispose();
            }
            readFourConfigTask = new CancellationTokenSource();
            Task<bool> readTask = ReadFourGamepadConfig(readFourConfigTask.Token);
            bool isSuccess = true;
            FLog.d("InitDataNew GameConfig");
            try
            {
                isSuccess = await readTask;
                // An unsuccessful read empties the file, so the next GetIsNeedReadGamepadConfig
                // sees an empty file and asks for a full read again.
                if (!isSuccess)
                {
                    clearGameConfigList();
                }
            }
            catch (OperationCanceledException)
            {
                FLog.d("The operation was cancelled.");
                isSuccess = false;
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Runs the four-slot read on a worker thread. Each slot sends a request, waits for the
        /// event handler or the timeout, and then moves on. The file is written only when four
        /// configs were collected; whether or not a read took place, gameConfigLs is then reloaded
        /// from the file.
        /// </summary>
        public async Task<bool> ReadFourGamepadConfig(CancellationToken cancellationToken)
        {
            return await Task.Run<bool>(async () =>
            {
                bool isSuccess = true;
                Common.Config.KeyUIVersionConfig.SetKeyUIversion("4");
                // The static list is emptied first, so the count check after the loop counts only
                // this run's configs.
                gameConfigList?.Clear();
                ReadCfgId = 0;
                // When the file already holds four entries no request is sent and the method only
                // reloads the file.
                var IsReadGamepadConfig = GetIsNeedReadGamepadConfig();
                if (IsReadGamepadConfig)
                {
                    // The handler must be subscribed before the first request, or the device's
                    // reply would not reach OnUpdateGamepadConfigModel.
                    SetSubscribe();
                    int retriedSlot = -1;
                    for (int i = 0; i < 4; i++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            isSuccess = false;
                            break;
                        }
                        if (!UniqueData.IsConnected)
                        {
                            isSuccess = false;
                            break;
                        }
                        // If earlier slots added no entry, the index goes back to the list count,
                        // so a slot that produced nothing is read again instead of being skipped.
                        // Example: i=2 with only one entry sets i and ReadCfgId to 1. A slot that
                        // produces nothing again ends the read, so such a read can end with fewer
                        // than four entries.
                        if (gameConfigList.Count < i)
                        {
                            if (retriedSlot == gameConfigList.Count)
                            {
                                isSuccess = false;
                                break;
                            }
                            i = gameConfigList.Count;
                            ReadCfgId = i;
                            retriedSlot = i;
                        }

                        // Flag is cleared before each request, so the wait below only ends on this
                        // slot's reply or timeout.
                        IsStartReadNextConfig = false;
                        await ReadGamepadConfigAsync(ReadCfgId);
                        // ReadGamepadConfigAsync sets the flag itself before returning, so this
                        // loop mostly serves as a second check that also watches the token.
                        while (!IsStartReadNextConfig)
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                isSuccess = false;
                                break;
                            }
                            // Delay is tied to the token, so cancelling here throws
                            // OperationCanceledException, which InitDataNew turns into a false
                            // result.
                            await Task.Delay(10, cancellationToken);
                        }
                        if (cancellationToken.IsCancellationRequested || !UniqueData.IsConnected)
                        {
                            isSuccess = false;
                            break;
                        }


                        // Next request goes to the following slot; a slot read again after the
                        // reset above also continues from here.
                        ReadCfgId++;
                    }

                    // Exactly four entries, one per slot, are required before the file is
                    // overwritten with the collected list; any other count leaves the file as
                    // written by the handler and marks the read failed.
                    if (gameConfigList.Count == 4)
                    {
                        File.WriteAllText(fFilePath, JsonConvert.SerializeObject(gameConfigList));
                    }
                    else
                    {
                        isSuccess = false;

                    }

                }
                // Runs after every read, successful or not, for the device whose id and product
                // name match.
                if (UniqueData.SelFDGDeviceInfo?.DeviceId == 88 && UniqueData.SelFDGDeviceInfo.ProductName.Contains("VADER4"))
                {
                    GamePadInfoService.ChangeIPDeviceIP(UniqueData.GetConnectMode());
                }

                // Whatever happened above, the working list is reloaded from disk so it matches
                // the file.
                if (File.Exists(fFilePath))
                {
                    string fConent = File.ReadAllText(fFilePath);
                    if (string.IsNullOrEmpty(fConent))
                    {
                        AddDefaultGameConfig(GameId);
                        fConent = File.ReadAllText(fFilePath);
                    }
                    gameConfigLs = JsonConvert.DeserializeObject<List<GameConfig>>(fConent);
                    // With more than four entries, entries without a controller slot (negative
                    // GPCfgId) are dropped from the in-memory list; the file keeps them.
                    if (gameConfigLs.Count > 4)
                    {
                        gameConfigLs.RemoveAll(config => config.GPCfgId < 0);
                    }

                }

                // Handler is removed so later GamePadConfigEvent messages do not add configs
                // outside a read.
                UnSubscribe();
                return isSuccess;
            }, cancellationToken).ConfigureAwait(true);
        }
        /// <summary>
        /// Empties the shared slot list and writes an empty file, which makes the next check ask
        /// for a full controller read.
        /// </summary>
        public void clearGameConfigList()
        {
            gameConfigList?.Clear();
            File.WriteAllText(fFilePath, "");
        }



        /// <summary>
        /// Reloads gameConfigLs from the file, filling an empty file with defaults first, and
        /// returns it as an observable collection. Without a file the current list is converted
        /// unchanged.
        /// </summary>
        public ObservableCollection<GameConfig> ReadLocalConfig()
        {
            if (File.Exists(fFilePath))
            {
                string str = File.ReadAllText(fFilePath);
                if (string.IsNullOrEmpty(str))
                {
                    AddDefaultGameConfig(GameId);
                    str = File.ReadAllText(fFilePath);
                }
                gameConfigLs = JsonConvert.DeserializeObject<List<GameConfig>>(str);
                FLog.d("mxl_gameConfigLs:4:");
                try
                {
                    // Same trimming as after a read: with more than four entries, those without a
                    // controller slot are dropped in memory only.
                    if (gameConfigLs.Count > 4)
                    {
                        gameConfigLs.RemoveAll(config => config.GPCfgId < 0);
                    }
                }
                catch(Exception e)
                {
                    FLog.LogException(e);
                }
            }
            ObservableCollection<GameConfig> res = ConvertUtils.Convert<GameConfig>(gameConfigLs);
            return res;
        }

        /// <summary>
        /// Requests one slot and waits for its reply. It waits at least 600 × 10 ms, about 6 s,
        /// stopping early on disconnect. On timeout it adds the firmware default for that slot to
        /// the shared list. It always sets IsStartReadNextConfig before returning and always
        /// returns true.
        /// </summary>
        public async Task<bool> ReadGamepadConfigAsync(int configId)
        {
            
            // Loading text shows slot + 1 of four, e.g. slot 2 shows "(3/4)".
            ViewModels.MainWindowViewModel.GetInstance().LoaddingAndMsg(true, $"{StrResources.Read_Config}（{configId + 1}/4）");
            CurrentReadGameConfigID = configId;
            if (UniqueData.IsConnected)
            {
                // For a wired controller the first slot waits 2 s before the request; later slots
                // do not.
                if (UniqueData.SelFDGDeviceInfo?.ConnectType == FDGConncetType.WIRED)
                {
                    if (configId == 0)
                    {
                        await Task.Delay(2000); ;
                    }
                }
            }

            try
            {
                int timeCount = 600;
                ReadGamePadConfig(configId);
                await Task.Run(async () =>
                {
                    while (!IsStartReadNextConfig && timeCount > 0)
                    {
                        await Task.Delay(10);
                        timeCount--;
                        if (!UniqueData.IsConnected) break;
                    }
                    // A disconnect breaks the loop before the count runs out, so only a real
                    // timeout adds a default config.
                    if (timeCount <= 0 && !IsStartReadNextConfig)
                    {
                        FLog.d("读取配置超时");
                        ReadDefaultConfigById(CurrentReadGameConfigID + 1);
                    }
                    // Set in every case, so the caller's wait loop does not hang after a timeout
                    // or disconnect.
                    IsStartReadNextConfig = true;
                }).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
            return true;
        }

        /// <summary>
        /// Reads one slot without keeping it: the handler only records the config and sets
        /// IsReadConfigSucces. It waits at least 120 × 50 ms, about 6 s, then unsubscribes and
        /// returns the received config, or null on timeout.
        /// </summary>
        public async Task<GameConfig> ReadGamepadConfigCBAsync(int configId)
        {
            SetSubscribe();
            FLog.d("开始读取配置");
            FlashConfigStatus.IsReadingConfig = true;
            Application.Current.Dispatcher.Invoke(() =>
            {
                MainWindowViewModel.GetInstance().Loadding(true);
            });

            // Set before the request so the handler neither adds this config to the lists nor
            // writes the file.
            IsOnlyReadGamepadInfo = true;
            CurrentReadGameConfig = null;

            IsReadConfigSucces = false;
            try
            {
                int timeCount = 120;
                ReadGamePadConfig(configId);
                await Task.Run(async () =>
                {
                    while (!IsReadConfigSucces && timeCount > 0)
                    {
                        await Task.Delay(50);
                        timeCount--;
                    }
                }).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
            // Flag is reset even after an exception or timeout, so a later four-slot read stores
            // configs again.
            IsOnlyReadGamepadInfo = false;
            UnSubscribe();


            MainWindowViewModel.GetInstance().Loadding(false);
            FLog.d("结束读取配置");
            FlashConfigStatus.IsReadingConfig = false;
            return CurrentReadGameConfig;
        }

        /// <summary>
        /// 读取设备配置
        /// </summary>
        /// <param name="configId"></param>
        public void ReadGamePadConfig(int configId)
        {
            // Sends the read request for one slot; the reply arrives later as a GamePadConfigEvent
            // handled by OnUpdateGamepadConfigModel.
            FLog.d("Start ReadGamePadConfig:" + configId);

            // Without a device dictionary no request is sent, so callers waiting on the flags run
            // into their timeouts.
            if (UniqueData.FDGDeviceDic == null) return;

            GamePadConfigService.ReadGamePadConfig(Convert.ToInt32(configId));
            if (UniqueData.SelFDGDeviceInfo != null)
            {
                //更新设备当前配置
                UniqueData.SelFDGDeviceInfo.SelCfgId = configId;
            }
        }

        /// <summary>
        /// SetSubscribe and UnSubscribe are used in pairs around each read so the handler only acts
        /// while a read is in progress.
        /// </summary>
        public void SetSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigEvent>().Subscribe(OnUpdateGamepadConfigModel);
        }
        public void UnSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigEvent>().Unsubscribe(OnUpdateGamepadConfigModel);
       }

        /// <summary>
        /// Builds a GameConfig from a controller reply. It takes its name, slot and ids from the
        /// reply and the current state. Outside one-off reads it stores a copy in gameConfigLs
        /// (saving the file) and the config itself in the shared slot list. Finally it sets both
        /// completion flags that the waiting loops poll.
        /// </summary>
        public void OnUpdateGamepadConfigModel(LibCommon.Model.GamepadConfigBean.GamepadConfigModel gConfigModel)
        {
            FLog.d("读取配置回调 gConfigModel:" + JsonConvert.SerializeObject(gConfigModel));

            FLog.d("读取配置回调 配置ID:" + gConfigModel.Index);
            GameConfig gameConfig = new GameConfig();
            gameConfig.Config = gConfigModel.Config;
            // Versions "0.1" and "0.2" always get the numbered name, e.g. slot 1 becomes the
            // configuration label followed by 2.
            if (gameConfig.Config.Version == "0.2" || gameConfig.Config.Version == "0.1")
            {
                gameConfig.Name = StrResources.ControllerSettings_Configuration + (CurrentReadGameConfigID + 1);
            }
            else
            {
                // The name is turned into hyphenated hex of its UTF-16 bytes; that text is
                // compared below and passed to ConfigService together with the raw name.
                string nameStr = BitConverter.ToString(Encoding.Unicode.GetBytes(gameConfig.Config.Name));
                string name = string.Empty;
                // A name matching this all-zero byte pattern, or one that converts to an empty
                // string, falls back to the numbered name.
                if (nameStr == "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00")
                {
                    name = StrResources.ControllerSettings_Configuration + (CurrentReadGameConfigID + 1);
                }
                else
                {
                    name = ConfigService.ConvertConfigName(nameStr, gameConfig.Config.Name);
                    if (string.IsNullOrEmpty(name))
                    {
                        name = StrResources.ControllerSettings_Configuration + (CurrentReadGameConfigID + 1);
                    }
                }

                gameConfig.Name = name;
            }

            //显示GamePad Index
            gameConfig.GPCfgId = CurrentReadGameConfigID;
            // 显示在本地的ID
            gameConfig.LocalCfgId = GetMaxLocalCfgID();
            // 手柄读取的ID
            gameConfig.ReadGPCfgId = gConfigModel.Id;
            FLog.d("IsOnlyReadGamepadInfo:" + IsOnlyReadGamepadInfo);

            // NewAddGameConfig adds its own new object to gameConfigLs and saves the file, while
            // the object built here goes into the shared slot list that the four-slot read counts.
            if (!IsOnlyReadGamepadInfo)
            {
                FLog.d("NewAddGameConfig2");
                NewAddGameConfig(gameConfig, gameConfig.Name);
                gameConfigList.Add(gameConfig);
            }

            FLog.d("OnUpdateGamepadConfigModel:" + JsonConvert.SerializeObject(gameConfig));
            CurrentReadGameConfig = gameConfig;

            // These two flags end the waits in the four-slot read and in the one-off read.
            IsStartReadNextConfig = true;

            IsReadConfigSucces = true;
            FLog.d("读取配置回调 CurrentReadGameConfig:" + JsonConvert.SerializeObject(CurrentReadGameConfig));
        }

        /// <summary>
        /// Adds firmware defaults for indexes 1 to 3 to the shared list with the three type names
        /// and LocalCfgId 0, stopping at the first index without a default.
        /// </summary>
        public void ReadDefaultConfigOld()
        {
            for (int i = 1; i < 4; i++)
            {
                GameConfig defaultConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo?.FirmwareName, "xinput", i);
                if (defaultConfig == null) return;
                if (i == 1)
                {
                    defaultConfig.Name = StrResources.Default_Config_Type0 + StrResources.Home_Config;
                }
                if (i == 2)
                {
                    defaultConfig.Name = StrResources.Default_Config_Type1 + StrResources.Home_Config;
                }
                if (i == 3)
                {
                    defaultConfig.Name = StrResources.Default_Config_Type2 + StrResources.Home_Config;
                }
                defaultConfig.LocalCfgId = 0;
                gameConfigList.Add(defaultConfig);
            }
        }
        /// <summary>
        /// Fills the shared list with firmware defaults for slots 0 to 3. Each is named Home_Config
        /// + (slot + 1) and gets the next free local id. Each is then bound to its slot through
        /// UpdateAssociatedConfig, which also saves the file. A slot without a default is skipped.
        /// </summary>
        public void ReadDefaultConfig()
        {
            // 读取设备固件名称
            string deviceFirmwareName = UniqueData.SelFDGDeviceInfo?.FirmwareName;
            if (deviceFirmwareName == null)
            {
                return;
            }
            Dictionary<int, string> dictConfigIndexLikeV1 = new Dictionary<int, string>{
                { 1,  StrResources.Home_Config},
                { 2,  StrResources.Home_Config},
                { 3,  StrResources.Home_Config},
                { 4,  StrResources.Home_Config},
            };
            for (int i = 1; i < 5; i++)
            {
                // 获取默认游戏配置
                GameConfig defaultConfig = GamePadDefaultConfig.GetDefaultConfigV1(deviceFirmwareName, "xinput", i - 1);
                FLog.d("defaultConfig:" + JsonConvert.SerializeObject(defaultConfig));
                // 如果默认配置为空，则不添加，继续循环
                if (defaultConfig == null)
                {
                    continue;
                }

                // 设置配置名称和本地配置ID
                defaultConfig.Name = dictConfigIndexLikeV1[i] + i;
                // Local id is computed from the shared list, e.g. after defaults with ids 1 and 2
                // the next one gets 3.
                defaultConfig.LocalCfgId = GetMaxLocalCfgID(gameConfigList);
                // 添加到游戏配置列表
                gameConfigList.Add(defaultConfig);
                // Working list becomes the same list object as the shared one, so later changes
                // through either name affect both.
                gameConfigLs = gameConfigList;
                FLog.d("gameConfigLs:6:");
                UpdateAssociatedConfig(i - 1, defaultConfig.LocalCfgId);
            }
        }

        /// <summary>
        /// Adds the firmware default for one slot to the shared list; Id is the slot plus one. E.g.
        /// Id 3 asks for slot 2's default, names it Home_Config + "3" and sets GPCfgId 2. The
        /// dictionary only has keys 1 to 4, so Id must stay in that range.
        /// </summary>
        public void ReadDefaultConfigById(int Id)
        {
            int cfgId = Id - 1;
            string deviceFirmwareName = UniqueData.SelFDGDeviceInfo?.FirmwareName;
            if (deviceFirmwareName == null)
            {
                return;
            }
            Dictionary<int, string> dictConfigIndexLikeV1 = new Dictionary<int, string>{
                { 1,  StrResources.Home_Config},
                { 2,  StrResources.Home_Config},
                { 3,  StrResources.Home_Config},
                { 4,  StrResources.Home_Config},
            };
            // 获取默认游戏配置

            GameConfig defaultConfig = GamePadDefaultConfig.GetDefaultConfigV1(deviceFirmwareName, "xinput", cfgId);
            FLog.d("defaultConfig:" + JsonConvert.SerializeObject(defaultConfig));
            // 如果默认配置为空，则不添加
            if (defaultConfig == null)
            {
                return;
            }

            // 设置配置ID和本地配置ID
            defaultConfig.Name = dictConfigIndexLikeV1[Id] + Id;
            // Local id comes from the shared list, not gameConfigLs, so it only avoids ids already
            // collected in this read.
            defaultConfig.LocalCfgId = GetMaxLocalCfgID(gameConfigList);
            defaultConfig.GPCfgId = cfgId;
            // 添加到游戏配置列表
            gameConfigList.Add(defaultConfig);
        }

        /// <summary>
        /// 添加默认游戏配置
        /// </summary>
        /// <param name="sGameId"></param>
        public static void AddDefaultGameConfig(int sGameId)
        {

            //游戏默认配置
            //手柄类型有BLE\IP\白武士\2.4G
            if (DeviceInfo == null)
            {
                // Static method, so without an instance it takes the selected device's info from
                // UniqueData.
                DeviceInfo = UniqueData.SelFDGDeviceInfo;

            }
            // Path is rebuilt from the shared ConfigDirPath, so it follows whichever directory the
            // last constructor or InitData chose.
            fDirPath = currentPath + ConfigDirPath;
            fFilePath = fDirPath + configFileName;
            if (!Directory.Exists(fDirPath))
            {
                Directory.CreateDirectory(fDirPath);
            }

            // Defaults for the device id are written only to a missing or empty file; a file with
            // content is never overwritten.
            if (!File.Exists(fFilePath))
            {
                File.WriteAllText(fFilePath, JsonConvert.SerializeObject(GamePadDefaultConfig.GetDefalutGameConfig(DeviceInfo.DeviceId)));
            }
            else
            {
                string str = File.ReadAllText(fFilePath);
                if (string.IsNullOrEmpty(str))
                {
                    File.WriteAllText(fFilePath, JsonConvert.SerializeObject(GamePadDefaultConfig.GetDefalutGameConfig(DeviceInfo.DeviceId)));
                }
            }
        }

        /// <summary>
        /// Returns the working list itself, not a copy, so a caller's changes reach later saves.
        /// </summary>
        public List<GameConfig> GetGameConfigs()
        {
            return gameConfigLs;
        }

        /// <summary>
        /// Returns only entries with GID 0, loading from the file first if no list is loaded yet.
        /// Every entry, kept or not, gets a read-only name and loses its SelectAllAction. Returns
        /// null when no list can be loaded.
        /// </summary>
        public ObservableCollection<GameConfig> GetGameConfigsObs()
        {
            if (gameConfigLs == null)
            {
                if (File.Exists(fFilePath))
                {
                    string str = File.ReadAllText(fFilePath);
                    if (string.IsNullOrEmpty(str))
                    {
                        AddDefaultGameConfig(GameId);
                        str = File.ReadAllText(fFilePath);
                    }
                    gameConfigLs = JsonConvert.DeserializeObject<List<GameConfig>>(str);
                    FLog.d("mxl_gameConfigLs:7:");
                }
                if (gameConfigLs == null)
                    return null;

            }
            var gameConfigLstemp = new List<GameConfig>();
            foreach (GameConfig gameConfig in gameConfigLs)
            {
                gameConfig.IsReadOnlyConfigName = true;
                gameConfig.SelectAllAction = null;
                if (gameConfig.GID == 0)
                {
                    gameConfigLstemp.Add(gameConfig);
                }
            }
            return ConvertUtils.Convert<GameConfig>(gameConfigLstemp); ;
        }

        //加载手柄配置主要用于游戏配置更换使用
        public ObservableCollection<GameConfig> GetFullGameConfigsObs()
        {
            // Same lazy load as GetGameConfigsObs, but returns every entry regardless of GID.
            if (gameConfigLs == null)
            {
                if (File.Exists(fFilePath))
                {
                    string str = File.ReadAllText(fFilePath);
                    if (string.IsNullOrEmpty(str))
                    {
                        AddDefaultGameConfig(GameId);
                        str = File.ReadAllText(fFilePath);
                    }
                    gameConfigLs = JsonConvert.DeserializeObject<List<GameConfig>>(str);
                    FLog.d("mxl_gameConfigLs:8:");
                }
                if (gameConfigLs == null)
                    return null;

            }

            foreach (GameConfig gameConfig in gameConfigLs)
            {
                gameConfig.IsReadOnlyConfigName = true;
                gameConfig.SelectAllAction = null;
            }

            return ConvertUtils.Convert<GameConfig>(gameConfigLs); ;
        }

        //加载手柄配置主要用于游戏配置更换使用
        public ObservableCollection<GameConfig> UpdateGameConfigsObs()
        {
            // Unlike GetGameConfigsObs this always reloads from the file, so edits made to the
            // file since the last load show up; without a file it uses the current list.
            if (File.Exists(fFilePath))
            {
                string str = File.ReadAllText(fFilePath);
                if (string.IsNullOrEmpty(str))
                {
                    AddDefaultGameConfig(GameId);
                    str = File.ReadAllText(fFilePath);
                }
                gameConfigLs = JsonConvert.DeserializeObject<List<GameConfig>>(str);
                FLog.d("mxl_gameConfigLs:9:");
            }
            if (gameConfigLs == null)
                return null;

            var gameConfigLstemp = new List<GameConfig>();
            foreach (GameConfig gameConfig in gameConfigLs)
            {
                gameConfig.IsReadOnlyConfigName = true;
                gameConfig.SelectAllAction = null;
                if (gameConfig.GID == 0)
                {
                    gameConfigLstemp.Add(gameConfig);
                }
            }
            return ConvertUtils.Convert<GameConfig>(gameConfigLstemp); ;
        }

        public bool hasReadConfigListFile()
        {
            return false;
        }

        /// <summary>
        /// Binds controller slot gamepadConfigID to the local config with id associateLocalCfgID.
        /// It looks up the local config bound to that slot before, updates the per-MAC ini mapping,
        /// moves the GPCfgIds marker from the old config to the new one, and saves the file.
        /// Returns the newly bound config, or null when the list is empty or null.
        /// </summary>
        public GameConfig UpdateAssociatedConfig(int gamepadConfigID, int associateLocalCfgID)
        {
            if (gameConfigLs == null || !(gameConfigLs.Count > 0)) return null;
            // Old binding is read before anything is written, so oldLocalGameConfig is the config
            // the slot pointed to before this call.
            var localCfgID = GetLocalCFGIDByGamePadCFGID(gamepadConfigID.ToString());
            GameConfig oldLocalGameConfig = gameConfigLs.FirstOrDefault(t => t.LocalCfgId == localCfgID);
            GameConfig newLocalGameConfig = gameConfigLs.FirstOrDefault(t => t.LocalCfgId == associateLocalCfgID);
            // 更新配置会写文件，比较耗时
            LocalGameConfig.getInstance().Update(UniqueData.SelFDGDeviceInfo.DeviceMac, gamepadConfigID.ToString(), associateLocalCfgID.ToString());
            // Rebinding a slot to the config it already has keeps that config's marker; only a
            // different old config loses it.
            if (oldLocalGameConfig != null && oldLocalGameConfig != newLocalGameConfig)
            {
                oldLocalGameConfig.GPCfgIds = null;
                GameConfigDb.RemoveGamePadCFGIDKey(gamepadConfigID);
            }
            // Runs after the key removal above, so the ini always ends with the new slot-to-local
            // mapping.
            GameConfigDb.UpdateLocalCFGIDToGamePadConfigID(gamepadConfigID, associateLocalCfgID);
            // GPCfgIds is replaced by a new set holding only this slot, so any other slots
            // recorded on that config are dropped from it.
            if (newLocalGameConfig != null)
            {
                newLocalGameConfig.GPCfgIds = new HashSet<int>();
                newLocalGameConfig.GPCfgIds.Add(gamepadConfigID);
            }
            FLog.d("UpdateAssociatedConfig UpdateLocalGameConfig");
            UpdateLocalGameConfig();
            return newLocalGameConfig;
        }

        /// <summary>
        /// Saves the whole working list to the file. Every entry's FocusAction and SelectAllAction
        /// is set to null first, so after any save those handlers are gone from all entries.
        /// </summary>
        public void UpdateLocalGameConfig()
        {
            //清空事件
            foreach (GameConfig gameConfig in gameConfigLs)
            {
                gameConfig.FocusAction = null;
                gameConfig.SelectAllAction = null;
            }

            FLog.d("gameConfigLs Count:" + gameConfigLs.Count);
            WriteToFileWithRetry(fFilePath, JsonConvert.SerializeObject(gameConfigLs));
            FLog.d("更新本地配置完成");
        }

        /// <summary>
        /// Writes under the shared lock, so two saves never write the file at the same moment. The
        /// write runs once; an IOException is caught here and does not reach the caller.
        /// </summary>
        public static void WriteToFileWithRetry(string filePath, string content, int maxRetries = 0, int delayMilliseconds = 1000)
        {
            lock (lockObj)
            {
                int attempt = 0;
                try
                {
                    File.WriteAllText(filePath, content);

                }
                catch (IOException)
                {
                }
            }
        }

        public void AddGameConfigs(GameConfig gameConfig)
        {
            gameConfigLs.Add(gameConfig);
        }

        /// <summary>
        /// Next free local id for a given list: the highest LocalCfgId plus one. E.g. ids 1, 2 and
        /// 5 give 6; an empty list gives 1 and a null list gives 0.
        /// </summary>
        public int GetMaxLocalCfgID(List<GameConfig> _gameConfigList)
        {
            if (_gameConfigList == null)
                return 0;
            var maxId = _gameConfigList.Count;
            if (_gameConfigList.Count > 0)
            {
                maxId = _gameConfigList.Max(x => x.LocalCfgId);
            }
            // Prefix increment returns the increased value, so an empty list (count 0) yields 1.
            return ++maxId;
        }
        /// <summary>
        /// Same rule as the overload above, applied to gameConfigLs.
        /// </summary>
        public int GetMaxLocalCfgID()
        {
            if (gameConfigLs == null)
                return 0;
            var maxId = gameConfigLs.Count;
            if (gameConfigLs.Count > 0)
            {
                maxId = gameConfigLs.Max(x => x.LocalCfgId);
            }
            return ++maxId;
        }
        /// <summary>
        /// Adds a copy of a config under a new local id and saves the file. The Config is copied by
        /// a JSON round trip, so editing the copy leaves the source unchanged. GPCfgId is kept and
        /// the name becomes Home_DefaultConfig + new id. A null input returns an empty GameConfig
        /// that is not added.
        /// </summary>
        public GameConfig CopyGameConfig(GameConfig gameConfig)
        {
            GameConfig newGameConfig = new GameConfig();
            if (gameConfig != null)
            {
                newGameConfig.CfgId = 0;
                newGameConfig.Config = JsonConvert.DeserializeObject<AllConfigBean>(JsonConvert.SerializeObject(gameConfig.Config));
                newGameConfig.GPCfgId = gameConfig.GPCfgId;
                newGameConfig.LocalCfgId = GetMaxLocalCfgID();
                newGameConfig.Name = StrResources.Home_DefaultConfig + newGameConfig.LocalCfgId;
                newGameConfig.IsCheckedToggleButton = false;
                gameConfigLs.Add(newGameConfig);
                FLog.d("CopyGameConfig UpdateLocalGameConfig");
                UpdateLocalGameConfig();
            }
            return newGameConfig;
        }

        /// <summary>
        /// Adds a new entry built from the given config under the next local id and saves the file.
        /// Config is assigned directly rather than copied as in CopyGameConfig. An empty name
        /// becomes Home_newConfig + id, e.g. "…5". Returns null for a negative controller slot.
        /// </summary>
        public GameConfig NewAddGameConfig(GameConfig gameConfig, string configName = "", int gameId = 0)
        {
            if (gameConfig.GPCfgId < 0) return null;
            GameConfig newGameConfig = new GameConfig();
            if (gameConfig != null)
            {
                newGameConfig.CfgId = 0;
                newGameConfig.Config = gameConfig.Config;
                newGameConfig.GPCfgId = gameConfig.GPCfgId;
                newGameConfig.LocalCfgId = GetMaxLocalCfgID();
                newGameConfig.GID = gameId;
                if (string.IsNullOrEmpty(configName))
                {
                    configName = StrResources.Home_newConfig + newGameConfig.LocalCfgId;
                }
                newGameConfig.Name = configName;
                newGameConfig.IsCheckedToggleButton = false;
                gameConfigLs.Add(newGameConfig);
                FLog.d("NewAddGameConfig UpdateLocalGameConfig");
                UpdateLocalGameConfig();
            }
            return newGameConfig;
        }

        /// <summary>
        /// Picks the config for a game: the local id stored in the ini under the game's id, or 1
        /// when none is stored. A negative stored id returns null. An id with no matching entry
        /// falls back to the first entry in the list.
        /// </summary>
        public GameConfig GetDefaultGameConfig(GameModel gameModel)
        {
            if (gameModel == null)
            {
                gameModel = new GameModel();
                gameModel.game_id = 0;
            }
            var GameConfigId = 1;
            var key = FDGLocalGameConfig.getInstance().ReadIni("SelGameConfigId", gameModel.game_id.ToString());
            if (!string.IsNullOrEmpty(key))
            {
                GameConfigId = Convert.ToInt16(key);
            }
            // A negative stored id stands for no selection, so nothing is returned instead of the
            // first entry.
            if (GameConfigId < 0)
            {
                return null;
            }
            if (gameConfigLs == null)
                return null;
            GameConfig gameConfig = gameConfigLs.FirstOrDefault(t => t.LocalCfgId == GameConfigId);
            if (gameConfig != null)
            {
                return gameConfig;
            }
            else
            {
                GameConfigId = 0;
                if (gameConfigLs.Count > 0)
                {
                    return gameConfigLs[GameConfigId];
                }
                return null;
            }
        }

        //更新本地配置名称
        public List<GameConfig> UpdateGameConfigsName(GameConfig gameConfig)
        {
            // Every entry with the same local id gets the new name, then the whole list is saved.
            gameConfigLs.Where(o => o.LocalCfgId == gameConfig.LocalCfgId).ToList().ForEach(r => r.Name = gameConfig.Name);
            FLog.d("UpdateGameConfigsName UpdateLocalGameConfig");
            UpdateLocalGameConfig();
            return gameConfigLs;
        }

        //更新本地配置
        public List<GameConfig> UpdateGameConfigs(GameConfig gameConfig)
        {
            // If no entry has that local id, IndexOf returns -1 and nothing is replaced, but the
            // file is still saved.
            if (gameConfig == null)
            {
                return null;
            }
            GameConfig gameConfig1 = gameConfigLs.FirstOrDefault(o => o.LocalCfgId == gameConfig.LocalCfgId);
            // The matching entry in the list is replaced with the given object before the file is
            // saved.
            int index = gameConfigLs.IndexOf(gameConfig1);
            if (index >= 0) gameConfigLs[index] = gameConfig;
            FLog.d("UpdateGameConfigs UpdateLocalGameConfig");
            UpdateLocalGameConfig();
            return gameConfigLs;
        }

        //根据LocalID更新本地配置
        public List<GameConfig> UpdateGameConfigById(GameConfig gameConfig)
        {
            // Only the Config part is replaced, so the entry keeps its name and ids; nothing is
            // saved when no entry matches.
            if (gameConfig == null) return null;
            GameConfig gameConfig1 = gameConfigLs.FirstOrDefault(o => o.LocalCfgId == gameConfig.LocalCfgId);
            if (gameConfig1 != null)
            {
                gameConfig1.Config = gameConfig.Config;
                FLog.d("UpdateGameConfigById UpdateLocalGameConfig");
                UpdateLocalGameConfig();
            }
            return gameConfigLs;
        }

        //删除本地配置
        public void DelGameConfig(int locCfgId)
        {
            // If no entry matches, Remove gets null and removes nothing, and the unchanged list is
            // still saved.
            GameConfig gameConfig = gameConfigLs.FirstOrDefault(gc => gc.LocalCfgId == locCfgId);
            gameConfigLs.Remove(gameConfig);
            FLog.d("DelGameConfig2 UpdateLocalGameConfig");
            UpdateLocalGameConfig();
        }

        /// <summary>
        /// Same removal by local id, taken from the given config; a different object with the same
        /// local id is removed.
        /// </summary>
        public void DelGameConfig(GameConfig gameConfig)
        {
            GameConfig gameConfig1 = gameConfigLs.FirstOrDefault(gc => gc.LocalCfgId == gameConfig.LocalCfgId);
            gameConfigLs.Remove(gameConfig1);
            FLog.d("DelGameConfig UpdateLocalGameConfig");
            UpdateLocalGameConfig();
        }

        //根据本地配置ID 查到对应的配置信息
        public GameConfig FindGameConfigByLocalId(int localCfgId)
        {
            // Returns the first entry with that local id, or null.
            GameConfig gameConfig = gameConfigLs.FirstOrDefault(gc => gc.LocalCfgId == localCfgId);
            return gameConfig;
        }

        /// <summary>
        /// Returns the first entry bound to that controller slot, or null; when several share a
        /// slot only the first is found.
        /// </summary>
        public GameConfig FindGameConfigByGPCID(int gpcId)
        {
            GameConfig gameConfig = gameConfigLs.FirstOrDefault(gc => gc.GPCfgId == gpcId);
            return gameConfig;
        }

        //根据配置名称查找配置信息，需支持多个匹配情况
        public List<GameConfig> GetGameByName(string configName)
        {
            // Substring match on the name, case-sensitive, so "Game" matches "Game 1" and "My
            // Game" but not "game".
            List<GameConfig> gameConfigLs2 = gameConfigLs.Where(query => query.Name.Contains(configName)).ToList();
            return gameConfigLs2;
        }

        /// <summary>
        /// Stores slot-to-local mapping in the ini section named after the device MAC. Only slots 0
        /// to 3 are written, and nothing is written without a selected device MAC.
        /// </summary>
        public static void UpdateLocalCFGIDToGamePadConfigID(GameConfig localGameConfig)
        {
            if (localGameConfig.GPCfgId < 0 || !(localGameConfig.GPCfgId < 4)) return;
            if (UniqueData.SelFDGDeviceInfo?.DeviceMac == null) return;
            LocalGameConfig.getInstance().WriteIni(UniqueData.SelFDGDeviceInfo.DeviceMac, localGameConfig.GPCfgId.ToString(), localGameConfig.LocalCfgId.ToString());
        }
        /// <summary>
        /// Same rule as the overload above, taking the slot and local id as numbers.
        /// </summary>
        public static void UpdateLocalCFGIDToGamePadConfigID(int GamePadCFGID, int LocalCFGID)
        {
            if (GamePadCFGID < 0 || !(GamePadCFGID < 4)) return;
            if (UniqueData.SelFDGDeviceInfo?.DeviceMac == null) return;
            LocalGameConfig.getInstance().WriteIni(UniqueData.SelFDGDeviceInfo.DeviceMac, GamePadCFGID.ToString(), LocalCFGID.ToString());
        }

        //删除手柄与配置的对应关系
        //删除本地手柄与配置的对应关系
        public static void RemoveGamePadCFGIDKey(int CFGIDkey)
        {
            // Removes the slot key from the MAC section only when a mapping for it exists; -1
            // means no mapping.
            int lcoalCNGID = GetLocalCFGIDByGamePadCFGID(CFGIDkey.ToString());//从ini文件获取本地配置ID
            if (lcoalCNGID == -1) return;
            if (UniqueData.SelFDGDeviceInfo?.DeviceMac == null) return;
            LocalGameConfig.getInstance().RemoveIniKey(UniqueData.SelFDGDeviceInfo.DeviceMac, CFGIDkey.ToString());
        }

        /// <summary>
        /// Looks up the local id bound to a slot. It first reads the global
        /// "GamePadCFGIDToLocalCFGID" section, which the per-MAC section replaces whenever a device
        /// MAC is known. A missing value returns -1, and a stored value that is not a number throws
        /// from int.Parse.
        /// </summary>
        public static int GetLocalCFGIDByGamePadCFGID(string configId)
        {
            //本地GameConfig.ini存储的配置关系
            //key为手柄配置ID,value为本地配置ID
            var key = FDGLocalGameConfig.getInstance().ReadIni("GamePadCFGIDToLocalCFGID", configId);
            // With a MAC present the global value is discarded even if the MAC section has no
            // entry, which then yields -1.
            if (UniqueData.SelFDGDeviceInfo?.DeviceMac != null)
            {
                key = LocalGameConfig.getInstance().ReadIni(UniqueData.SelFDGDeviceInfo.DeviceMac, configId);
            }
            if (string.IsNullOrEmpty(key))
            {
                return -1;
            }
            return int.Parse(key);
        }

        /// <summary>
        /// Reverse lookup: every slot key in the MAC's ini section whose value equals the local id.
        /// E.g. keys "0"→"3", "1"→"5" and "2"→"3" give {0, 2} for "3". Keys are parsed with
        /// int.Parse.
        /// </summary>
        public static HashSet<int> GetGamePadCFGIdByLocalCFGID(string localCFGID)
        {
            var mac = UniqueData.SelFDGDeviceInfo?.DeviceMac?.ToString();
            var mIni = IniParser.Parse2(LocalGameConfig.configBasePath + LocalGameConfig.settingConfigFileName, mac);
            //找到value为localCFGID的key
            List<string> keys = mIni.Where(pair => pair.Value == localCFGID).Select(pair => pair.Key).ToList();

            // 将 keys 转换为 int 并加入 HashSet 中
            HashSet<int> gpcIds = new HashSet<int>(keys.Select(int.Parse));
            return gpcIds;
        }

        /// <summary>
        /// Returns the platform stored for the game, else the first mod's platform, else "steam"; a
        /// null game gives an empty string.
        /// </summary>
        public static string GetModPlatform(GameModel gameModel, List<GameListTriggerModel> ModList)
        {
            if (gameModel == null)
            {
                return string.Empty;
            }
            var modname = FDGLocalGameConfig.getInstance().ReadIni("SelGameModPlatformRegion", gameModel.game_id.ToString());
            if (string.IsNullOrEmpty(modname))
            {
                if (ModList.Count > 0)
                {
                    modname = ModList[0].Platform;
                }
                else
                {
                    modname = "steam";
                }
            }
            return modname;
        }

        /// <summary>
        /// Stores the chosen platform under the game's id; a null game or empty platform is
        /// rejected with false.
        /// </summary>
        public static bool SetModPlatform(GameModel gameModel, string platform)
        {
            if (gameModel == null || string.IsNullOrEmpty(platform))
            {
                return false;
            }
            FDGLocalGameConfig.getInstance().WriteIni("SelGameModPlatformRegion", gameModel.game_id.ToString(), platform);
            return true;
        }

        /// <summary>
        /// Returns the local config whose id is stored under "SelectLocalCFGId", using 1 when none
        /// is stored. It falls back to local id 1 when the stored id has no entry, and returns null
        /// if the list is not loaded.
        /// </summary>
        public GameConfig GetLocalConfig()
        {
            var key = FDGLocalGameConfig.getInstance().ReadIni("GameConfig", "SelectLocalCFGId");
            var localCfgId = 1;
            if (!string.IsNullOrEmpty(key))
            {
                localCfgId = Convert.ToInt16(key);
            }
            GameConfig currentGameConfig = null;
            if (gameConfigLs != null)
            {
                currentGameConfig = gameConfigLs.FirstOrDefault(t => t.LocalCfgId == localCfgId);
                FLog.d("currentGameConfig first GetLocalConfig:" + JsonConvert.SerializeObject(currentGameConfig));
                if (currentGameConfig == null)
                {
                    currentGameConfig = gameConfigLs.FirstOrDefault(t => t.LocalCfgId == 1);
                    FLog.d("currentGameConfig 2:" + JsonConvert.SerializeObject(currentGameConfig));
                }
            }
            return currentGameConfig;
        }

        /// <summary>
        /// 根据GamepadCFGId获取对应的本机配置
        /// </summary>
        /// <param name="gpConfigId">gpConfigId</param>
        /// <returns></returns>
        public GameConfig GetLocalConfigByGPCFGID(int gpConfigId, bool isReloadConfig = false)
        {
            // Finds the first entry bound to the slot, optionally reloading from the file first;
            // without a match it falls back to local id 1, and null means the list is not loaded
            // or has neither.
            GameConfig currentGameConfig = null;
            if (isReloadConfig)
            {
                ReadLocalConfig();
            }
            if (gameConfigLs != null)
            {
                currentGameConfig = gameConfigLs.FirstOrDefault(t => t.GPCfgId == gpConfigId);
                FLog.d("currentGameConfig first GetLocalConfigByGPCFGID:" + JsonConvert.SerializeObject(currentGameConfig));
                if (currentGameConfig == null)
                {
                    currentGameConfig = gameConfigLs.FirstOrDefault(t => t.LocalCfgId == 1);
                    FLog.d("currentGameConfig 2:" + JsonConvert.SerializeObject(currentGameConfig));
                }
            }
            return currentGameConfig;
        }

        //写入最新选择的本地ID
        public void WriteLocalConfigId(int selectLocalCFGID)
        {
            // Stores the selected local id for GetLocalConfig to read back.
            FDGLocalGameConfig.getInstance().WriteIni("GameConfig", "SelectLocalCFGId", selectLocalCFGID.ToString());
        }

    }
}
