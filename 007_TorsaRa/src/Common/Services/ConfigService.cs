/*
 * Sends configuration commands to the gamepad and waits for their replies through static flags
 * that the callback methods set. SwitchConfig is debounced: each call cancels the previous 800 ms
 * timer, so only the last request of a burst is sent, and only while a device is connected; it
 * returns true at once. ReadAllRandomID starts a read and polls every 10 ms, up to 200 times
 * (about 2 s), until ReadAllRandomIDCB stores the parsed result; if the time runs out it returns
 * an empty array. StartConfigUpdate arms an 8 s timer that clears UniqueData.IsWritingConfig
 * unless a later call cancels it.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels;
using LibCommon.Common.Delegate;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaRa.Common.Services
{
    public class ConfigService
    {
        public static bool IsSwitchConfig;
        public static CancellationTokenSource _applyConfigTimeoutTokenSource;

        public static void StartConfigUpdate()
        {
            // Cancelling the previous token means only the latest call's 8 s window can clear the
            // flag.
            _applyConfigTimeoutTokenSource?.Cancel();
            _applyConfigTimeoutTokenSource = new CancellationTokenSource();
            FLog.d("【ApplyConfig】StartConfigUpdate：" + UniqueData.IsWritingConfig.ToString());
            Task.Delay(8000, _applyConfigTimeoutTokenSource.Token).ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    FLog.d("【ApplyConfig】任务已取消:" + UniqueData.IsWritingConfig.ToString());
                }
                else
                {
                    UniqueData.IsWritingConfig = false;
                    FLog.d("【ApplyConfig】任务超时:" + UniqueData.IsWritingConfig.ToString());
                }
            });
        }

        public static async Task<bool> SwitchConfig(int CFGId)
        {
            
            IsSwitchConfig = false;

            DelayRunTask.DelayChanageConifgTaskCTS?.Cancel();
            DelayRunTask.DelayChanageConifgTaskCTS = new CancellationTokenSource();
            // Example: calls at 0 ms and 500 ms cancel the first timer, so only the second ID is
            // sent, at about 1300 ms.
            Task.Delay(800, DelayRunTask.DelayChanageConifgTaskCTS.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                {
                    {
                        if (UniqueData.IsConnected)
                        {
                            GamePadConfigService.SwitchConfig(CFGId);
                            // The selected ID is recorded only after the command goes out; a
                            // switch attempted while disconnected leaves it unchanged.
                            UniqueData.SelFDGDeviceInfo.SelCfgId = CFGId;
                        }
                    }
                }
            });
            
            return true;
        }

        public static void SwitchConfigCB(string str)
        {
            // Reset to false at the start of SwitchConfig; SwitchConfig itself never waits on this
            // flag.
            IsSwitchConfig = true;
        }

        public static bool IsReadAllRandomIdCB = false;
        public static ConfigCounter[] ConfigRandoms = new ConfigCounter[0];
        public static async Task<ConfigCounter[]> ReadAllRandomID()
        {
            IsReadAllRandomIdCB = false;
            // Cleared before the request, so a timeout returns an empty array instead of an
            // earlier result.
            ConfigRandoms = new ConfigCounter[0];
            int timeCounts = 200;
            GamePadConfigService.ReadAllRandomId();
            await Task.Run(async () =>
            {
                while (!IsReadAllRandomIdCB && timeCounts > 0)
                {
                    await Task.Delay(10);
                    timeCounts--;
                }
            });

            return ConfigRandoms;
        }

        public static void ReadAllRandomIDCB(string str)
        {
            var data = JsonConvert.DeserializeObject<GamepadAllConfigRandomReport>(str);
            // The array is stored before the flag is raised, so the polling loop never sees the
            // flag without the data.
            ConfigRandoms = data.RandomLists;
            IsReadAllRandomIdCB = true;
        }



        /// <summary>
        /// Maps a language key to a static string property: "1-2" becomes "-1-2" and then "_1_2",
        /// because identifiers cannot start with a digit. An empty key returns an empty string, and
        /// an unknown key returns defaultConfigName.
        /// </summary>
        public static string ConvertConfigName(string langKey,string defaultConfigName)
        {
           string returnFlag = defaultConfigName;
            if (string.IsNullOrEmpty(langKey))
            {
                return string.Empty;
            }
            if (char.IsDigit(langKey[0]))
            {
                langKey = "-" + langKey;
            }
            langKey = langKey.Replace("-", "_");
            Type type = typeof(Assets.Localization.Language.StrResources);
            PropertyInfo prop = type.GetProperty(langKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            if (prop != null)
            {
                returnFlag = (string)prop.GetValue(null, null);
            }
            return returnFlag;
        }
    }
}
