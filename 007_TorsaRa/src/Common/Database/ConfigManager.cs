/*
 * Tracks edits to one device's game config and pushes them to the gamepad in two stages.
 * UpdateConfig debounces changes and hands them to SendFlashConfig. SendFlashConfig encodes the
 * new config into framed byte lists, writes the packets that differ from the last config sent, and
 * bumps RandomId. SaveFlashConfig later sees that RandomId no longer matches the last saved
 * snapshot. It then sends a save command with an incremented random value and polls a shared
 * status flag to report failure. IsOperating and the static UniqueData flags and page mode gate
 * both stages.
 */
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.GamePad;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using System.Diagnostics;

namespace TorsaRa.Common.Database
{
    public class ConfigManager
    {
        /// <summary>
        /// This is a deep copy of the config most recently passed in. Its encodings are diffed
        /// against those of _lastConfig.
        /// </summary>
        private GameConfig _currentConfig = null;
        /// <summary>
        /// This is the diff baseline: the config as of the end of the last SendFlashConfig or
        /// SaveFlashConfig.
        /// </summary>
        private GameConfig _lastConfig = null;
        /// <summary>
        /// This is the snapshot from the last flash save. IsConfigChange compares only its RandomId
        /// with _currentConfig's.
        /// </summary>
        private GameConfig _lastSavedConfig = null;
        /// <summary>
        /// These are framed write packets for the main config. They are null when no device info is
        /// set, and empty when ConfigVersion is not 1, 2 or 3.
        /// </summary>
        private List<List<byte>>? _currentConfigByteList = null;
        private List<List<byte>>? _lastConfigByteList = null;
        /// <summary>
        /// These are LED packets. They are null when the device lacks new LED config support.
        /// </summary>
        private List<List<byte>>? _currentLEDConfigByteList = null;
        private List<List<byte>>? _lastLEDConfigByteList = null;
        private FDGDeviceInfo _fdGDeviceInfo = null;
        /// <summary>
        /// Lets SaveFlashConfig cancel the previous save-detection poll before starting a new one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public ConsistencyService ConsistencyService { get; set; }
        /// <summary>
        /// True while writes or a save are in progress. UpdateConfig drops edits and
        /// SaveFlashConfig returns while it is set.
        /// </summary>
        public bool IsOperating = false;

        /// <summary>
        /// All three snapshots start as copies of the same config, so the first diff finds nothing.
        /// SetCurrentSavedConfig must run before SetLastConfig, because in DInput mode encoding
        /// reads _currentConfig.GPCfgId and would throw on a null _currentConfig.
        /// </summary>
        public ConfigManager(FDGDeviceInfo fDGDevice, GameConfig gameConfig)
        {
            _fdGDeviceInfo = fDGDevice;
            SetCurrentSavedConfig(gameConfig);
            SetLastConfig(gameConfig);
            SetLastSavedConfig(gameConfig);
            ConsistencyService = new ConsistencyService(gameConfig, _fdGDeviceInfo);
        }

        public void SetCurrentSavedConfig(GameConfig config)
        {
            if (config == null)
                return;
            // The JSON round trip builds a separate object from the serialized properties, so
            // later edits to the caller's config leave this snapshot unchanged.
            string tempStr = JsonConvert.SerializeObject(config);
            _currentConfig = JsonConvert.DeserializeObject<GameConfig>(tempStr);
            // Skipped if ConfigRandomBean is null. The random byte is shown as two hex digits, for
            // example 26 becomes "1A".
            if (_currentConfig.Config.ConfigRandomBean != null)
                MainWindowViewModel.GetInstance().LocalRandomId = _currentConfig.Config.ConfigRandomBean.Random.ToString("X2");
            // Re-encodes at once, so the byte lists always match the snapshot.
            SetCurrentConfigByteList();
        }

        /// <summary>
        /// Replaces the save baseline without encoding it. No byte list is kept for this snapshot.
        /// </summary>
        public void SetLastSavedConfig(GameConfig config)
        {
            if (config == null)
                return;
            string tempStr = JsonConvert.SerializeObject(config);
            _lastSavedConfig = JsonConvert.DeserializeObject<GameConfig>(tempStr);
        }

        public void SetLastConfig(GameConfig config)
        {
            if (config == null)
                return;
            string tempStr = JsonConvert.SerializeObject(config);
            _lastConfig = JsonConvert.DeserializeObject<GameConfig>(tempStr);
            // As in SetCurrentSavedConfig, the displayed random id follows whichever of the two
            // snapshots was set most recently.
            if (_lastConfig.Config.ConfigRandomBean != null)
                MainWindowViewModel.GetInstance().LocalRandomId = _lastConfig.Config.ConfigRandomBean.Random.ToString("X2");
            SetLastConfigByteList();
        }

        public void SetCurrentConfigByteList()
        {
            if (_currentConfig == null)
            {
                return;
            }
            _currentConfigByteList = GetConfigByteList(_currentConfig.Config);
            _currentLEDConfigByteList = GetLEDConfigByteList(_currentConfig.Config);
        }

        public void SetLastConfigByteList()
        {
            if (_lastConfig == null)
            {
                return;
            }
            _lastConfigByteList = GetConfigByteList(_lastConfig.Config);
            _lastLEDConfigByteList = GetLEDConfigByteList(_lastConfig.Config);

        }

        /// <summary>
        /// Encodes the config with the converter for the device's ConfigVersion, then splits the
        /// bytes into write packets with the XInput or DInput formatter. An unknown version leaves
        /// the temporary list empty, so an empty list is returned. Missing device info returns
        /// null.
        /// </summary>
        private List<List<byte>> GetConfigByteList(AllConfigBean configModel)
        {
            List<byte> tempConfigByteList = new List<byte>();
            List<List<byte>> configByteList = new List<List<byte>>();
           
            if (_fdGDeviceInfo == null)
            {
                return null;
            }
            if (_fdGDeviceInfo.ConfigVersion == 1)
            {
                tempConfigByteList = GamepadConfigUtilsV1.ConvertByteByGPConfig(configModel);
                //适配切换模式，再追加一个扩展配置的数据
                if ((GamePadVersionUtils.IsSupportAutoTrigger(_fdGDeviceInfo.DeviceId)) && (GamePadVersionUtils.IsSupportTriggerVibration(_fdGDeviceInfo)))
                {
                    List<byte> tempConfigExtByteList = GamepadConfigUtilsV1.GetExtFullConfigListByConfig(configModel);
                    if (tempConfigExtByteList.Count > 0)
                    {
                        tempConfigByteList.AddRange(tempConfigExtByteList);
                    }
                }
            }
            else if (_fdGDeviceInfo.ConfigVersion == 2)
            {
                tempConfigByteList = GamepadConfigUtilsV2.ConvertByteByGPConfig(configModel);
            }
            else if (_fdGDeviceInfo.ConfigVersion == 3)
            {
                tempConfigByteList = GamepadConfigUtilsV3.ConvertByteByGPConfig(configModel);
            }
            if (tempConfigByteList.Count > 0)
            {
                if (!UniqueData.IsDInput())
                {
                    configByteList = XInputDataUtils.FormatterTempWriteFullData(tempConfigByteList);
                }
                else
                {
                    // The DInput framing takes its config id from _currentConfig, also when
                    // _lastConfig is being encoded.
                    configByteList = DInputDataUtils.FormatterWriteFullData(tempConfigByteList.ToArray(), (byte)_currentConfig.GPCfgId, false);
                }
            }
            return configByteList;
        }
        /// <summary>
        /// Always uses the V2 LED converter, whatever ConfigVersion says. It returns null before
        /// encoding when the device lacks new LED support.
        /// </summary>
        private List<List<byte>> GetLEDConfigByteList(AllConfigBean configModel)
        {
            if (!GamePadVersionUtils.IsSupportNewLedConfig(_fdGDeviceInfo))
            {
                return null;
            }
            List<byte> tempConfigByteList = new List<byte>();
            List<List<byte>> ledConfigByteList = new List<List<byte>>();
            tempConfigByteList = GamepadConfigUtilsV2.ConvertByteByLedConfig(configModel);
            if (tempConfigByteList.Count > 0)
            {
                if (!UniqueData.IsDInput())
                {
                    ledConfigByteList = XInputDataUtils.FormatterFlashLEDTempWriteFullData(tempConfigByteList);
                }
                else
                {
                    ledConfigByteList = DInputDataUtils.FormatterWriteFullLEDData(tempConfigByteList.ToArray(), (byte)_currentConfig.GPCfgId, false);
                }
            }
            return ledConfigByteList;
        }

        /// <summary>
        /// Any failed gate drops the edit outright. While another write runs, the method only shows
        /// the saving tip, so the edit is not queued.
        /// </summary>
        public void UpdateConfig(GameConfig newConfig)
        {
            if (!GamePadVersionUtils.IsSupportFlashAndConfigVersion(_fdGDeviceInfo))
            {
                return;
            }
            if (UniqueData.IsSyncConfig)
                return;
            if (IsOperating)
            {
                BaseGamePadModel.GetInstance().ShowSaveStatus(Assets.Localization.Language.StrResources.Tip_Saving, 2000, true);
                return;
            }
            if (!ConfigManagerUtils.IsSupportFlashAndConfigSave())
            {
                return;
            }

            // This debounces edits. Each call cancels the pending send and starts a new 350 ms
            // wait, so edits made 100 ms apart send only the final config, 350 ms after the last
            // edit.
            DelayRunTask.DelaySaveFlashTaskCTS?.Cancel();
            DelayRunTask.DelaySaveFlashTaskCTS = new CancellationTokenSource();
            Task.Delay(350, DelayRunTask.DelaySaveFlashTaskCTS.Token).ContinueWith(t =>
            {
                // ContinueWith also runs after a cancelled delay, so this check is what stops
                // superseded sends. The send runs on a thread-pool thread.
                if (!t.IsCanceled)
                {
                    SendFlashConfig(newConfig);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Diffs the freshly encoded main and LED packets against the previous ones, writes the
        /// differences, then makes newConfig the new baseline. Raising RandomId after a write is
        /// what later lets IsConfigChange and SaveFlashConfig act.
        /// </summary>
        public void SendFlashConfig(GameConfig newConfig)
        {
            bool isUpdateGPCfgId = false;
            SetCurrentSavedConfig(newConfig);
            var diffs = DataUtils.FindConfigByteListDifferences(_currentConfigByteList, _lastConfigByteList);
            var diffLEDs = DataUtils.FindConfigByteListDifferences(_currentLEDConfigByteList, _lastLEDConfigByteList);
            // With no packet differences, the config is still applied when the random values
            // differ. Keyboard-mouse settings are applied when any serialized field differs, such
            // as a change that leaves the encoded bytes the same.
            if (diffs.Count == 0)
            {
                GamepadTmpConfigReport cfg = new GamepadTmpConfigReport();
                cfg.ConfigByteList = diffs;
                // A negative GPCfgId falls back to the selected device's SelCfgId. It also flags
                // the slot-to-config association to be stored in the database after the writes.
                if (newConfig.GPCfgId >= 0)
                {
                    cfg.CFGId = newConfig.GPCfgId;
                }
                else
                {
                    cfg.CFGId = UniqueData.SelFDGDeviceInfo.SelCfgId;
                    isUpdateGPCfgId = true;
                }
                //这句代码为了绑定值
                cfg.ConfigBean = _currentConfig.Config;
                if (_currentConfig.Config.ConfigRandomBean?.Random != _lastConfig.Config.ConfigRandomBean?.Random)
                {
                    FlashGamepadConfigService.ApplyConfig(cfg);
                }
                if (JsonConvert.SerializeObject(_currentConfig) != JsonConvert.SerializeObject(_lastConfig))
                {
                    FlashGamepadConfigService.ApplyKeyboardMouse(cfg);
                }
            }

            if (diffs.Count > 0)
            {
                LocalIndexViewModel.GetInstance().IsConfigItemSelectable = false;
                FlashConfigStatus.IsFlashSaveEnd = false;
                IsOperating = true;
                BaseGamePadModel.GetInstance().ShowSaveStatus(Assets.Localization.Language.StrResources.Tip_Saving, 2000, true);
                FLog.d("配置部分：局部写：" + diffs.Count);
                GamepadTmpConfigReport cfg = new GamepadTmpConfigReport();
                cfg.ConfigByteList = diffs;
                if (newConfig.GPCfgId >= 0)
                {
                    cfg.CFGId = newConfig.GPCfgId;
                }
                else
                {
                    cfg.CFGId = UniqueData.SelFDGDeviceInfo.SelCfgId;
                    isUpdateGPCfgId = true;
                }
                //这句代码为了绑定值
                cfg.ConfigBean = _currentConfig.Config;
                FlashGamepadConfigService.ApplyConfig(cfg);
                // RandomId is raised and the snapshot copied again so it diverges from
                // _lastSavedConfig. When both main and LED packets differ it rises twice, for
                // example from 5 to 7.
                newConfig.RandomId++;
                SetCurrentSavedConfig(newConfig);
                // Cleared so the save-detection poll waits for a fresh success signal.
                FlashConfigStatus.IsFlashSaveSuccess = false;
                GlbConstant.ApplyDelayTime = 1500;

            }
            if (diffLEDs.Count > 0)
            {
                LocalIndexViewModel.GetInstance().IsConfigItemSelectable = false;
                FlashConfigStatus.IsFlashSaveEnd = false;
                IsOperating = true;
                BaseGamePadModel.GetInstance().ShowSaveStatus(Assets.Localization.Language.StrResources.Tip_Saving, 2000, true);
                FLog.d("灯光配置部分：局部写：" + diffLEDs.Count);
                foreach (var item in diffLEDs)
                {
                    FLog.d("diffLED Key" + item.Key);
                    FLog.d("diffLED Value" + DataUtils.ListsToHexString(item.Value));
                }
                GamepadTmpConfigReport cfg = new GamepadTmpConfigReport();
                cfg.ConfigByteList = diffLEDs;
                if (newConfig.GPCfgId >= 0)
                {
                    cfg.CFGId = newConfig.GPCfgId;
                }
                else
                {
                    cfg.CFGId = UniqueData.SelFDGDeviceInfo.SelCfgId;
                    isUpdateGPCfgId = true;
                }
                //这句代码为了绑定值
                cfg.ConfigBean = _currentConfig.Config;
                FlashGamepadConfigService.ApplyLEDConfig(cfg);
                newConfig.RandomId++;
                SetCurrentSavedConfig(newConfig);
                FlashConfigStatus.IsFlashSaveSuccess = false;
                // When LED data is also written, this later block leaves ApplyDelayTime at 2000
                // rather than 1500.
                GlbConstant.ApplyDelayTime = 2000;
            }

            if (isUpdateGPCfgId && LocalIndexViewModel.GetInstance() != null)
            {
                var gameConfig = LocalIndexViewModel.GetInstance().gameConfigDb.UpdateAssociatedConfig(UniqueData.SelFDGDeviceInfo.SelCfgId, _currentConfig.LocalCfgId);
            }
            // The sent config becomes the diff baseline, so sending the same config again finds no
            // differences.
            SetLastConfig(newConfig);
            IsOperating = false;
        }

        /// <summary>
        /// Both snapshots must be non-null. SaveFlashConfig checks this before calling.
        /// </summary>
        public bool IsConfigChange()
        {
            //判断是否与固件一致
            if (_currentConfig.RandomId != _lastSavedConfig.RandomId)
            {
                FLog.d($"配置改动:{_currentConfig.RandomId}____{_lastSavedConfig.RandomId}");
                return true;
            }
            return false;
        }
        /// <summary>
        /// SaveFlashConfig V1代码
        /// </summary>
        public async void SaveFlashConfig()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();  // 创建并启动一个新的计时器

            if (!(_currentConfig != null && _lastSavedConfig != null && !IsOperating) || UniqueData.IsDInput())
            {
                return;
            }
            if (!ConfigManagerUtils.IsSupportFlashAndConfigSave())
            {
                return;
            }
            if (!IsConfigChange())
            {
                return;
            }
            // 取消之前的任务
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            // 启动检测任务
            StartFlashSaveDetectionTask(_cancellationTokenSource.Token);
            FLog.d($"配置改动版本:{_currentConfig.RandomId}____{_lastSavedConfig.RandomId}");
            IsOperating = true;
            if (_currentConfig.Config.ConfigRandomBean == null)
            {
                // A missing random bean is created so the increment below has a target.
                _currentConfig.Config.ConfigRandomBean = new ConfigRandomBean();
            }
            int randomId = _currentConfig.Config.ConfigRandomBean.Random + 1;
            _currentConfig.Config.ConfigRandomBean.Random = randomId;
            GamePadConfigService.SendSaveFlashConfig(randomId);
            SetLastConfig(_currentConfig);
            SetLastSavedConfig(_currentConfig);
            // The local page's config takes the new id only from its own manager, not the gamepad page's.
            if (this == BaseGamePadModel._configManager)
            {
                LocalIndexViewModel.GetInstance().UpdateRandomId(randomId);
                FLog.d("ConfigManager UpdateGameConfigs");
                LocalIndexViewModel.GetInstance().gameConfigDb?.UpdateGameConfigs(_currentConfig);
            }
            // 延迟 500 毫秒后解除状态
            _ = Task.Delay(500).ContinueWith(t =>
            {
                IsOperating = false;
            });
            stopwatch.Stop();  // 停止计时器
            FLog.d($"perf33 {stopwatch.ElapsedMilliseconds}ms");  // 打印执行时间，单位为毫秒
        }

        /// <summary>
        /// Checks the shared success flag every 50 ms, at most 120 times, which is about 6 s. If
        /// the flag is still false afterwards, it is reset and a save-failed message is shown.
        /// Success or cancellation ends the poll silently. A flag already true at start ends it at
        /// once, so the poll relies on SendFlashConfig having cleared it.
        /// </summary>
        private void StartFlashSaveDetectionTask(CancellationToken token)
        {
            Task.Run(async () =>
            {
                int countTimes = 120;
                while (!FlashConfigStatus.IsFlashSaveSuccess && countTimes > 0)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    countTimes--;
                    // Cancellation during the wait ends the task through the delay's cancellation
                    // exception, not through the check above.
                    await Task.Delay(50, token);
                }
                if (countTimes <= 0)
                {
                    FlashConfigStatus.IsFlashSaveSuccess = false;
                    BaseGamePadModel.GetInstance()?.ShowSaveStatus(Assets.Localization.Language.StrResources.Connect_SaveFailed, 2000, false);
                }
            }, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false for DInput on the switch page. Otherwise it is true exactly when the
        /// selected device supports the flash and config version, so DInput on the local page can
        /// still return true.
        /// </summary>
        public static bool IsNeedTip()
        {
            if (UniqueData.IsDInput() && UniqueData.PageMode == "switch")
            {
                return false;
            }
            if (GamePadVersionUtils.IsSupportFlashAndConfigVersion(UniqueData.SelFDGDeviceInfo))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// These support checks read only the static UniqueData state, so they give the same answer for
    /// every ConfigManager.
    /// </summary>
    public static class ConfigManagerUtils
    {
        // 检查是否支持 Flash 和配置保存
        public static bool IsSupportFlashAndConfigSave()
        {
            bool isFlashAndConfigVersion = GamePadVersionUtils.IsSupportFlashAndConfigVersion(UniqueData.SelFDGDeviceInfo);
            if (isFlashAndConfigVersion)
            {
                isFlashAndConfigVersion = !UniqueData.IsDInput();
            }
            if (isFlashAndConfigVersion)
            {
                isFlashAndConfigVersion = UniqueData.PageMode != "switch";
            }

            return isFlashAndConfigVersion;
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        public static bool IsShowProcessConflictWindows()
        {
            return true;
        }
    }
}
