/*
 * Compares the configuration random number stored on the gamepad with the one in the local game
 * configuration, and keeps the user's consistency choices in a local INI section. A read
 * subscribes to the gamepad random-number event, sends the request, then polls a flag that the
 * event callback sets, giving up after about three seconds with the id left at -1. The id read is
 * kept in CurrentReadRandomId, which the IsConsistent overloads and the main window view model use
 * afterwards. ConsistancyLocalFile supplies the stored branch type behind IsLocalBranch and
 * IsGamepadBranch, and DelayRunTask holds shared cancellation sources.
 */
using TorsaRa.Common.Database;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model;
using LibCommon.Utils;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using TorsaRa.Common.Constant;
using LibCommon.Model.ProtocolModel;
using TorsaRa.Common.Event;
using TorsaRa.ViewModels;
using TorsaRa.Common.Utils;

namespace TorsaRa.Common.Services
{
    public class ConsistencyService
    {
         public  GameConfig _gameConfig { get; set; }
         public  FDGDeviceInfo _fdgInfo { get; set; }
         /// <summary>
         /// -1 means no reply has been read; ReadRandomId(int) resets it to -1 before each request,
         /// and only the event callback stores a real id.
         /// </summary>
         public int CurrentReadRandomId = -1;
         public bool IsShowConsistency = true;
        /// <summary>
        /// Set only by OnReadRandomIdCB and polled by ReadRandomId(int) to end its wait early;
        /// reset to false at the start of each read.
        /// </summary>
        public bool IsReadRandomStatusCB = false;

        public ConsistencyService(GameConfig gameConfig,FDGDeviceInfo fdgInfo)
        {
            this._gameConfig = gameConfig;
            this._fdgInfo = fdgInfo;
        }

        public void SetCurretnRandomId(int _currentReadRandomId)
        {
            CurrentReadRandomId = _currentReadRandomId;
        }


       
        /// <summary>
        /// Reads only when ConfigManager.IsNeedTip() allows it, subscribing before the request goes
        /// out so the reply can reach OnReadRandomIdCB. In every case it clears
        /// FlashConfigStatus.IsReadingConfig and returns true, so the result does not say whether a
        /// reply came.
        /// </summary>
        public async Task<bool> ReadRandomId()
        {
            if (ConfigManager.IsNeedTip())
            {
                SetSubscribe();
                int CFGId = _gameConfig.GPCfgId;
                CurrentReadRandomId = await ReadRandomId(CFGId).ConfigureAwait(false);
            }
            FlashConfigStatus.IsReadingConfig = false;
            return true;
        }
        /// <summary>
        /// Sends the read request for the given configuration id and waits for the callback flag,
        /// checking every 50 ms for at most 60 rounds, about 3 seconds. It does not subscribe
        /// itself, so without an earlier SetSubscribe the flag stays false and the full wait runs.
        /// Returns the id stored by the callback, or -1 when none arrived.
        /// </summary>
        public async Task<int> ReadRandomId(int CFGId)
        {
            CurrentReadRandomId = -1;
            // Gamepad change notifications stay off while the read is in progress. The callback
            // turns them back on, or this method does when no reply arrives.
            FlashConfigStatus.IsRandomChangeNotifyByGP = false;
            IsReadRandomStatusCB = false;
            try {
                FLog.d($"配置随机数读取开始：" + CFGId.ToString());
                // The main window shows -1 until a reply replaces it.
                MainWindowViewModel.GetInstance().GamepadRandomId = "-1";
                int timeCounts =60;
               
                // The request is sent before polling starts, so a reply cannot be checked for
                // before it is asked for.
                GamePadConfigService.ReadRandomId(CFGId);

                await Task.Run(async () =>
                {
                    while (!IsReadRandomStatusCB && timeCounts > 0)
                    {   
                        await Task.Delay(50);
                        timeCounts--;
                    } 
                }).ConfigureAwait(true);
            }
            catch (Exception e) 
            {
                // The error is logged locally and sent to the server; the method still goes on and
                // returns the current id.
                FLog.LogException(e);
                Utils.ALiErrLogUtils.SendLogToServer(e);
            }
            if (!IsReadRandomStatusCB)
            {
                FlashConfigStatus.IsRandomChangeNotifyByGP = true;
            }
            return CurrentReadRandomId;
        }

        public void OnReadRandomIdCB(GamepadRandomConfigReport randomInfo)
        {
            // Unsubscribes first so each subscription handles a single reply.
            UnSubscribe();
            FLog.d($"ReadTmpGameConfig CFGID 配置随机数读取成功：回调_随机数ID：" + randomInfo.RandomId.ToString());
            // Formatted as at least two hex digits, for example 171 becomes "AB".
            MainWindowViewModel.GetInstance().GamepadRandomId = randomInfo.RandomId.ToString("X2") ; 
            if (randomInfo != null)
            {
                CurrentReadRandomId = randomInfo.RandomId;
            } 
            IsReadRandomStatusCB = true;
            // Gamepad change notifications come back on 100 ms later on a continuation, not at
            // once.
            Task.Delay(100).ContinueWith(t => FlashConfigStatus.IsRandomChangeNotifyByGP = true);
        }
        /// <summary>
        /// Starts the switch only when ConfigManager.IsNeedTip() allows it and does not wait for
        /// it; the true it returns says nothing about the outcome.
        /// </summary>
        public async Task<bool> SwitchConfig()
        {
            if (ConfigManager.IsNeedTip())
            {
                int CFGId = _gameConfig.GPCfgId;
                _ = ConfigService.SwitchConfig(CFGId);
            }


            return true;
        }
        /// <summary>
        /// Must run before the request is sent; OnReadRandomIdCB removes the handler again when the
        /// reply arrives.
        /// </summary>
        public void SetSubscribe()
        {
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigRandomEvent>().Subscribe(OnReadRandomIdCB);
        }
        public void UnSubscribe()
        {

            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigRandomEvent>().Unsubscribe(OnReadRandomIdCB);

        }
        /// <summary>
        /// True only for stored type 1; ReadUserSelConsistencyType yields 0 when nothing valid is
        /// stored, so with no setting the gamepad branch is selected.
        /// </summary>
        public bool IsLocalBranch()
        {
            int ConsistencyType = ConsistancyLocalFile.ReadUserSelConsistencyType();

            if (ConsistencyType ==1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only for stored type 0; any other value except 1 makes both this and IsLocalBranch
        /// false.
        /// </summary>
        public bool IsGamepadBranch()
        {
            int ConsistencyType = ConsistancyLocalFile.ReadUserSelConsistencyType();

            if (ConsistencyType == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows both ids in the main window, then checks the last read id. A negative id, meaning
        /// no reply, counts as consistent. Otherwise the values must match: 42 against a local 42
        /// gives true, 42 against 43 gives false. With no ConfigRandomBean the lifted comparison is
        /// unequal, so any non-negative id gives false.
        /// </summary>
        public bool IsConsistent()
        {
            MainWindowViewModel.GetInstance().LocalRandomId=_gameConfig.Config.ConfigRandomBean?.Random.ToString("X2") ;

            MainWindowViewModel.GetInstance().GamepadRandomId = CurrentReadRandomId.ToString("X2");
            bool b = CurrentReadRandomId != _gameConfig.Config.ConfigRandomBean?.Random;
            FLog.d($"板载配置随机数：{CurrentReadRandomId}__{CurrentReadRandomId.ToString("X2")}__本地配置随机数：{_gameConfig.Config.ConfigRandomBean?.Random}__{_gameConfig.Config.ConfigRandomBean?.Random.ToString("X2")}_是否冲突：{b}");
            if (CurrentReadRandomId < 0)
            {
                return true;

            }
            else if (b)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same comparison for a given id but without the negative shortcut, so -1 is inconsistent
        /// unless the local number is also -1.
        /// </summary>
        public bool IsConsistent(int randomId)
        {
            MainWindowViewModel.GetInstance().LocalRandomId = _gameConfig.Config.ConfigRandomBean?.Random.ToString("X2");

            MainWindowViewModel.GetInstance().GamepadRandomId = randomId.ToString("X2");
            FLog.d($"2板载配置随机数：{randomId}__本地配置随机数：{_gameConfig.Config.ConfigRandomBean?.Random}");
            if (randomId != _gameConfig.Config.ConfigRandomBean?.Random)
            {
                return false;
            }
            return true;
        }
        public bool IsAssociateConfigId()
        {
          

            return true;
        }

    }
    /// <summary>
    /// 一致性选择本地文件
    /// </summary>
    public static class ConsistancyLocalFile
    {
         //是否显示一致性开关
        public static bool IsShowConsistency = true;
        /// <summary>
        /// INI section under which both consistency keys are stored.
        /// </summary>
        public static string ConsistencyRegion = "Consistency";

      
        /// <summary>
        /// 读用户是否选择一致性
        /// </summary>
        /// <returns></returns>
        public static bool ReadIsUserSelConsistency()
        {
            // bool.Parse accepts "True" or "false" in any case; other text counts as true only
            // when it is "1". A missing or empty key leaves the static value as it was, initially
            // true.
            string IsShowConsistencyStr = Config.Local. CommonLocalSetting.getInstance().ReadIni(ConsistencyRegion, "IsShowConsistency");
            if (!string.IsNullOrEmpty(IsShowConsistencyStr))
            {
                try
                {
                    IsShowConsistency = bool.Parse(IsShowConsistencyStr);
                }
                catch
                {
                    IsShowConsistency = IsShowConsistencyStr == "1";
                }
            }
         
            return IsShowConsistency;
        }
        /// <summary>
        /// 写入读用户是否选择一致性
        /// </summary>
        /// <param name="_isShowConsistency"></param>
        public static void WriteUserIsSelConsistency(bool _isShowConsistency)
        {
            // Writes "True" or "False", which ReadIsUserSelConsistency parses back with
            // bool.Parse.
            Config.Local.CommonLocalSetting.getInstance().WriteIni(ConsistencyRegion, "IsShowConsistency", _isShowConsistency.ToString());
        }

        /// <summary>
        /// 读取用户选择的一致性类型
        /// </summary>
        /// <returns></returns>
        public static int ReadUserSelConsistencyType()
        {
            // Stays 0 when the key is missing or is not an integer.
            int selConsistencyType = 0;
            string selConsistencyType_S  =Config.Local.CommonLocalSetting.getInstance().ReadIni(ConsistencyRegion, "SelConsistencyType");
            if (!string.IsNullOrEmpty(selConsistencyType_S))
            {
                if (int.TryParse(selConsistencyType_S,out int j))
                {
                    selConsistencyType = j;
                }
             
            }
            return selConsistencyType;
        }
        /// <summary>
        /// 写入用户选择的一致性类型
        /// </summary>
        /// <param name="selConsistencyType"></param>
        public static void WriteUserSelConsistency(string selConsistencyType)
        {
            // Stores the string as given; ReadUserSelConsistencyType turns anything that is not an
            // integer into 0.
            Config.Local.CommonLocalSetting.getInstance().WriteIni(ConsistencyRegion, "SelConsistencyType", selConsistencyType.ToString());

        }
    }

    /// <summary>
    /// Static cancellation sources shared across the program for delayed work; each starts null and
    /// none is created here.
    /// </summary>
    public   class DelayRunTask
    {
        //延时保存数据到FLASH
        public static CancellationTokenSource DelaySaveFlashTaskCTS = null;
        //延时切换配置
        public static CancellationTokenSource DelayChanageConifgTaskCTS = null;

        public static CancellationTokenSource DelayHideTipTaskCTS = null;

      
    }

}
