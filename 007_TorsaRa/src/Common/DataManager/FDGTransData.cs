/*
 * Takes JSON messages as strings, parses each into an FDGComProtocolData and dispatches on its
 * ActionNew to handlers that update the shared UniqueData state and publish events through the
 * event aggregator. ProcessReceiveData is async void and runs each message on a thread-pool task,
 * so several messages can be handled at once; the static flags and lockObj below coordinate
 * handlers across those tasks. Connect and UpdateGamepadInfo mark the device connected and count
 * up ConncetTimes, while UnConnect resets the count and clears device state through
 * PublishXInputUnConnect. Some handlers open a short Task.Delay window and drop repeats that
 * arrive before it closes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Converters;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.Constant;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.Firmware;
using TorsaRa.ViewModels.GamePad;
using TorsaRa.Views.bs1;
using TorsaRa.Views.Dialog;
using LibCommon.Enums;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using NRFLog = LibCommon.Utils.FLog;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;

namespace TorsaRa.Common.DataManager;

/// <summary>
/// Has only static members, so every field here is process-wide state shared by all callers and all
/// background tasks.
/// </summary>
public class FDGTransData
{
    /// <summary>
    /// Counts Connect and UpdateGamepadInfo messages since the last UnConnect.
    /// OnlyUpdateGamePadInfo runs the full update only when this is 1. For example, after one
    /// Connect it is 1; after Connect followed by UpdateGamepadInfo it is 2.
    /// </summary>
    public static int      ConncetTimes        = 0;
    /// <summary>
    /// Stays true until the first Connect, UnConnect or UpdateGamepadInfo has been handled. An
    /// UnConnect that arrives while it is still true skips PublishXInputUnConnect, so no disconnect
    /// event is published for it.
    /// </summary>
    public static bool     IsFirst             = true;
    /// <summary>
    /// Gate for UpdateGamepadConfigRandomInfo, kept true for 500 ms after a report is accepted.
    /// </summary>
    public static bool     IsDelayReceive      = false;
    public static bool     IsShowing           = false;
    /// <summary>
    /// True while a gamepad info update or an active config-id change is running.
    /// PublishGamePadConfigIDChangeActive reads it to decide whether to wait first.
    /// </summary>
    public static bool     IsProcessGamepadInfo = false;
    /// <summary>
    /// Guard for PublishGamePadConfigIDChange: a call that arrives while it is set returns at once
    /// and does nothing.
    /// </summary>
    public static bool     IsProcessGamepadIdChange = false;
    /// <summary>
    /// Blocks further ModServiceNotify messages for 1 s after one has been shown.
    /// </summary>
    public static bool     IsAutoTriggerDelayShow = false;
    /// <summary>
    /// Serializes UpdateGamePadInfo and OnlyUpdateGamePadInfo. Monitor locks are reentrant, so the
    /// nested call from OnlyUpdateGamePadInfo on the same thread does not deadlock.
    /// </summary>
    public static object   lockObj             = new object();

    /// <summary>
    /// 处理pipe读取到的手柄状态数据
    /// </summary>
    /// <param name="receiveData"></param>
    public static async void ProcessReceiveData(string receiveData)
    {
        // The method is async void, so an exception escaping the awaited task would be rethrown
        // with no caller to catch it. This catch logs it and reports it instead.
        try
         {
             // Parsing and handling run on a thread-pool thread. Handlers that touch WPF objects
             // marshal to the UI thread themselves through Dispatcher.Invoke.
             await Task.Run(() =>
             {
                 // Null or empty input is ignored without logging.
                 if (string.IsNullOrEmpty(receiveData))
                     return;


                 FDGComProtocolData protocolData;
                 // Malformed JSON is logged locally together with the raw text, reported to the
                 // server, and the message is dropped.
                 try
                 {
                     protocolData = JsonConvert.DeserializeObject<FDGComProtocolData>(receiveData);
                 }
                 catch (Exception e)
                 {
                     FLog.LogException(e);
                     ALiErrLogUtils.SendLogToServer(e);
                     FLog.d("【Client-ProcessReceiveData】 ProcessReceiveData Exception:" + e.Message +
                            " receiveData:" + receiveData);
                     return;
                 }

                 // The JSON literal null deserializes to null and is ignored here.
                 if (null == protocolData) return;
                 // Action values with no case fall through and have no effect. Most handlers
                 // receive ActionData as its string form; the two key callbacks base64-decode it
                 // instead.
                 switch (protocolData.ActionNew)
                 {
                     // Counts as a connect, then rebuilds device state. IsFirst is cleared only
                     // after the update, so an UnConnect handled concurrently before this point
                     // still sees it as true.
                     case FDGComPtoAction.UpdateGamepadInfo:
                         ConncetTimes++;
                         FLog.d("【FDGComPtoAction.UpdateGamepadInfo】");
                         UpdateGamePadInfo(protocolData.ActionData.ToString());
                         IsFirst = false;
                         AdvertiseCollection.WriteCache("");
                         NpsNavigator.UpdateDisplay("");
                         break;

                     // The lighter notification path. It upgrades to a full update when
                     // ConncetTimes is 1.
                     case FDGComPtoAction.UpdateGamepadInfoNotify:
                         FLog.d("【FDGComPtoAction.UpdateGamepadInfoNotify】");
                         OnlyUpdateGamePadInfo(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.UpdateGamepadId:
                         FLog.d("【FDGComPtoAction.UpdateGamepadId】");
                         PublishGamePadConfigIDChange(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.UpdateGamepadIdActive:
                         PublishGamePadConfigIDChangeActive(protocolData.ActionData.ToString());
                         break;

                     // Marks the device connected, hides the main window mask, closes the firmware
                     // guide window and reinitializes the test view if one exists.
                     case FDGComPtoAction.Connect:
                         ConncetTimes++;
                         UniqueData.IsConnected = true;
                         MainWindowViewModel.GetInstance().IsShowMask = false;
                         FmUpgradeFPViewModel.GetInstance()?.CloseGuideWindow();
                         NRFLog.d("【Connected】");
                         GamepadTestViewModel.GetInstance()?.InitData();
                         IsFirst = false;
                         break;

                     // Resetting the counter to 0 means the next Connect or UpdateGamepadInfo
                     // counts from 1 again.
                     case FDGComPtoAction.UnConnect:
                         ConncetTimes     = 0;
                         UniqueData.IsConnected = false;
                         if (!IsFirst)
                         {
                             PublishXInputUnConnect();
                         }

                         IsFirst = false;
                         NRFLog.d("【UnConnected】");
                         FLog.d("【UnConnected】");
                         break;

                     case FDGComPtoAction.UpdateGamepadConfig:
                         UpdateGamepadConfigInfo(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.UpdateGamepadConfigId:
                         UpdateGamepadConfigId(protocolData.ActionData.ToString());
                         break;

                     // While UniqueData.IsHaveMoreWriteConfig is true the result is dropped. The
                     // apply timeout, IsWritingConfig and the loading indicator are then left as
                     // they are.
                     case FDGComPtoAction.ApplyResult:
                         if (!UniqueData.IsHaveMoreWriteConfig)
                         {
                             PublishApplyResult(protocolData.ActionData.ToString());
                         }

                         break;

                     // Both flash write callbacks share one handler, which expects a bool string.
                     case FDGComPtoAction.WriteFlashConfigCB:
                         WriteFlashCB(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.WriteFlashNewConfigCB:
                         WriteFlashCB(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.ApplyScreenResult:
                         PublishApplyPicResult(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.ApplyScreenSuccess:
                         PublishApplyPicSuccess(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.UpdateScreenInfo:
                         UpdateScreenInfo(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.GetNativeGamepadKeyCB:
                         // Key data arrives base64-encoded. Invalid base64 throws FormatException,
                         // which propagates through the await to the outer catch.
                         byte[] receiveNative = Convert.FromBase64String(protocolData.ActionData);
                         PublishGamePadNativeData(receiveNative);
                         break;

                     case FDGComPtoAction.GetMappingGamepadKeyCB:

                         // Decoded the same way as the native key data and published on the same
                         // event.
                         byte[] receiveMapping = Convert.FromBase64String(protocolData.ActionData);
                         PublishGamePadMappingData(receiveMapping);
                         break;

                     case FDGComPtoAction.GetGamepadUUID:
                         PublishUUIDInfo(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.GetSleepTime:
                         PublishSleepTimeInfo(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.ServiceMenuFunc:
                         MenuFunc(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.GetGamepadCount:
                         NRFLossCount(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.GetDriverInfoCB:
                         FLog.d("FDGComPtoAction.GetDriverInfoCB" + protocolData.ActionData.ToString());
                         DriverInfo(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.ServiceAutoTriggerNotify:
                         ModServiceNotify(protocolData.ActionData.ToString());
                         break;
                     case FDGComPtoAction.ServiceAutoTriggerUDPNotify:
                         ModServiceUDPNotify(protocolData.ActionData.ToString());
                         break;

                     case FDGComPtoAction.KeyBurstCBSingle:
                         KeyBurstService.ReadKeyBurstCB(protocolData.ActionData.ToString());
                         break;

                     // Only logged; no state changes.
                     case FDGComPtoAction.SaveAllConfig:
                         FLog.d("永久保存成功！！");
                         break;
                     case FDGComPtoAction.GetGamepadRandomConfig:
                         UpdateGamepadConfigRandomInfo(protocolData.ActionData.ToString());
                         break;
                     case FDGComPtoAction.SwitchConfigCB:
                         ConfigService.SwitchConfigCB(protocolData.ActionData.ToString());
                         break;
                     case FDGComPtoAction.ReadAllRandomIDCB:
                         ConfigService.ReadAllRandomIDCB(protocolData.ActionData.ToString());
                         break;
                     case FDGComPtoAction.GamepadConfigMapStatus:
                         GamepadConfigMapStatusCB(protocolData.ActionData.ToString());
                         break;
                     // BLE connect and disconnect carry no payload; only the boolean status is
                     // published.
                     case FDGComPtoAction.BLEDeviceConnected:
                         OnBLEDeviceStatusChange(true);
                         break;
                     case FDGComPtoAction.BLEDeviceDisconnected:
                         OnBLEDeviceStatusChange(false);
                         break;
                 }
             }).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            FLog.LogException(e);
            ALiErrLogUtils.SendLogToServer(e);
        }
    }

    /// <summary>
    /// 手柄默认配置返回
    /// </summary>
    /// <param name="configInfoStr"></param>
    public static void UpdateGamepadConfigInfo(string configInfoStr)
    {
        // Needs a non-null parsed report with a ConfigBean; otherwise the dereferences below throw
        // and the exception is caught in ProcessReceiveData.
        UniqueData.GPConfig = JsonConvert.DeserializeObject<GamepadConfigReport>(configInfoStr);
        GamepadConfigModel configModel = new GamepadConfigModel();
        configModel.Config = UniqueData.GPConfig.ConfigBean;
        configModel.Index  = UniqueData.GPConfig.GamepadConfigId;
        // Index keeps the device's 0-based config id and Id is 1-based. For example,
        // GamepadConfigId 2 gives Index 2, Id 3, and a name such as "Config3", with the localized
        // Home_Config text used when the report name is empty.
        configModel.Id     = UniqueData.GPConfig.GamepadConfigId + 1;
        var cName = UniqueData.GPConfig.ConfigBean.Name;
        if (string.IsNullOrEmpty(cName))
        {
            cName = StrResources.Home_Config;
        }

        configModel.Name = cName + configModel.Id ;

        // The null-forgiving operator hides nothing at runtime: if no device has been selected
        // yet, this throws NullReferenceException.
        UniqueData.UpdateGamepadConfigId(UniqueData.SelFDGDeviceInfo!.SelCfgId);

        //发布配置信息更新事件
        MacroUtils.ResolveMacroAndSaveLoacl(configModel.Config.Macro, UniqueData.SelFDGDeviceInfo!.DeviceMac,
            configModel.Id);
        // The macros have already been resolved and saved locally under the device MAC and the
        // 1-based Id before this event goes out.
        PublishGamePadConfigInfo(configModel);
    }

    /// <summary>
    /// Throttle: the first report in a 500 ms window is parsed and published. Later ones in that
    /// window are dropped without parsing. A continuation on a pool thread reopens the gate.
    /// </summary>
    public static void UpdateGamepadConfigRandomInfo(string configInfoStr)
    {
        if (!IsDelayReceive)
        {
            IsDelayReceive = true;
            var randomInfo = JsonConvert.DeserializeObject<GamepadRandomConfigReport>(configInfoStr);
            FLog.d("随机数回调：" + configInfoStr);
            PublishGamePadConfigRandomInfo(randomInfo);
            Task.Delay(500).ContinueWith(t => { IsDelayReceive = false; });
        }
    }

    /// <summary>
    /// 更新配置id
    /// </summary>
    /// <param name="configInfoStr"></param>
    public static void UpdateGamepadConfigId(string configInfoStr)
    {
        // Ignores its argument and only records that the config read succeeded.
        UniqueData.IsReadingGamepadConfigSuccess = true;
    }

    /// <summary>
    /// 初始化手柄信息
    /// </summary>
    /// <param name="gamepadInfoStr"></param> 
    /// 
    public static void InitGamePadInfo(string gamepadInfoStr)
    {
        // Null or empty input returns before IsConnected is set.
        if (string.IsNullOrEmpty(gamepadInfoStr))
            return;
        UniqueData.IsConnected = true;

        FLog.d("InitGamePadInfo:" + gamepadInfoStr);
        // Replaces the whole device dictionary, keyed by report id, so entries from earlier
        // messages do not survive.
        UniqueData.FDGDeviceDic = JsonConvert.DeserializeObject<Dictionary<int, FDGDeviceInfo>>(gamepadInfoStr);


        // An empty or null result leaves the selected device and ReportId unchanged.
        if (null == UniqueData.FDGDeviceDic || UniqueData.FDGDeviceDic.Count == 0)
        {
            return;
        }


        // Each entry with DeviceId >= 0 becomes the selected device in turn, so with several valid
        // devices the last one in enumeration order ends up in ReportId and SelFDGDeviceInfo.
        // Entries with a negative DeviceId are skipped.
        foreach (var tempFDGDeviceInfo in UniqueData.FDGDeviceDic)
        {
            if (tempFDGDeviceInfo.Value.DeviceId >= 0)
            {
                UniqueData.ReportId        = tempFDGDeviceInfo.Key;
                UniqueData.SelFDGDeviceInfo = tempFDGDeviceInfo.Value;

                FLog.d("InitGamePadInfo UniqueData.SelFDGDeviceInfo.SwitchCFGID:" +
                       UniqueData.SelFDGDeviceInfo.SelSwitchCfgId);
                // Reporting runs fire-and-forget so parsing does not wait on it. It reads
                // UniqueData.SelFDGDeviceInfo at the moment the task runs.
                Task.Run(() =>
                {
                    DataReport.mFDGDeviceInfo = UniqueData.SelFDGDeviceInfo;
                    DataReport.LannomexPostEvent("连接");
                });
                // The display name comes from a static StrResources property found by reflection.
                // For example, ResName "X1" looks up GamePad_X1.
                var prefix = "GamePad_" + UniqueData.SelFDGDeviceInfo.ResName;
                var prop   = typeof(StrResources).GetProperty(prefix);
                if (prop != null)
                {
                    UniqueData.SelFDGDeviceInfo.ShowGameHadleName = prop.GetValue(null, null) as string;
                }
                else
                {
                    // If the property is missing, ShowGameHadleName keeps whatever value it
                    // already had.
                    Console.WriteLine("Property not found");
                }
            }
        }
    }
    
    /// <summary>
    /// Replaces only the selected device with one parsed object. FDGDeviceDic and ReportId are not
    /// touched.
    /// </summary>
    public static void InitSingleGamePadInfo(string gamepadInfoStr)
    {
        if (string.IsNullOrEmpty(gamepadInfoStr))
            return;
        UniqueData.SelFDGDeviceInfo = JsonConvert.DeserializeObject<FDGDeviceInfo>(gamepadInfoStr);
        FLog.d("InitSingleGamePadInfo UniqueData.SelFDGDeviceInfo.SwitchCFGID:" +
               UniqueData.SelFDGDeviceInfo.SelSwitchCfgId);
    }

    /// <summary>
    /// 更新手柄信息
    /// </summary>
    /// <param name="gamepadInfoStr"></param> 
    public static async void UpdateGamePadInfo(string gamepadInfoStr)
    {
        // Holding lockObj keeps a concurrent OnlyUpdateGamePadInfo from interleaving with this
        // update.
        lock (lockObj)
        {
            try
            {
            // Invoke is synchronous: this thread, still holding lockObj, waits until the UI thread
            // has closed both LCD guide windows.
            Application.Current.Dispatcher.Invoke(() =>
            {
                FmUpgradLCDViewModel._guideView?.Close();
                FmUpgradLCDViewModel._weltarex_guideView?.Close();
            });

            IsProcessGamepadInfo = true;


            InitGamePadInfo(gamepadInfoStr);


            // Order matters: the update event carries the new dictionary first, then the connect
            // event follows and also sets IsConnected.
            PublishXInputUpdateGamepad();
            PublishXInputConnect();
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
            // Reset after the catch, so the flag clears even when parsing or publishing failed.
            IsProcessGamepadInfo = false;
        }
    }

    public static async void OnlyUpdateGamePadInfo(string gamepadInfoStr)
    {
        lock (lockObj)
        {
            // A count of exactly 1 means only one Connect or UpdateGamepadInfo has arrived since
            // the last UnConnect. In that case the full update runs first, closing the guide
            // windows and publishing the connect event. Execution then continues below, so
            // InitGamePadInfo runs twice for this message.
            if (ConncetTimes == 1)
            {
                UpdateGamePadInfo(gamepadInfoStr);
            }


            // Set again here because a nested full update above has already reset it to false.
            IsProcessGamepadInfo = true;
            try
            {
                InitGamePadInfo(gamepadInfoStr);
                PublishXInputUpdateGamepad();
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }

            IsProcessGamepadInfo = false;
        }
    }


    public static async void PublishGamePadConfigIDChange(string gamepadInfoStr)
    {
        // Check and set are not atomic. The flag is reset even if parsing throws.
        if (IsProcessGamepadIdChange) return;
        IsProcessGamepadIdChange = true;
        try
        {
        // Unlike InitGamePadInfo there is no DeviceId filter. Every entry becomes the selected
        // device in turn and updates the config id, so the last one wins. A null parse result
        // makes the foreach throw, which is caught below.
        UniqueData.FDGDeviceDic = JsonConvert.DeserializeObject<Dictionary<int, FDGDeviceInfo>>(gamepadInfoStr);
        foreach (var tempFDGDeviceInfo in UniqueData.FDGDeviceDic)
        {
            UniqueData.ReportId         = tempFDGDeviceInfo.Key;
            UniqueData.SelFDGDeviceInfo = tempFDGDeviceInfo.Value;
            FLog.d("PublishGamePadConfigIDChange UniqueData.SelFDGDeviceInfo.SwitchCFGID:" +
                   UniqueData.SelFDGDeviceInfo.SelSwitchCfgId);
            FLog.d("PublishGamePadConfigIDChange UniqueData.SelFDGDeviceInfo.SelCfgID:" +
                   UniqueData.SelFDGDeviceInfo.SelCfgId);
            UniqueData.UpdateGamepadConfigId(UniqueData.SelFDGDeviceInfo.SelCfgId);
        }


        // A single event is published, carrying the finally selected device.
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadIdUpdateEvent>().Publish(UniqueData.SelFDGDeviceInfo);
        }
        catch (Exception e)
        {
            FLog.LogException(e);
            ALiErrLogUtils.SendLogToServer(e);
        }
        finally
        {
            IsProcessGamepadIdChange = false;
        }
    }

    public static async void PublishGamePadConfigIDChangeActive(string gamepadInfoStr)
    {
        // Waits once for 500 ms if an info update is running, then proceeds whether or not that
        // update has finished.
        if (IsProcessGamepadInfo)
        {
            await Task.Delay(500);
        }

        IsProcessGamepadInfo = true;
        try
        {
        // The same parse-and-select loop as PublishGamePadConfigIDChange, but no event is
        // published afterwards.
        UniqueData.FDGDeviceDic = JsonConvert.DeserializeObject<Dictionary<int, FDGDeviceInfo>>(gamepadInfoStr);
        foreach (var tempFDGDeviceInfo in UniqueData.FDGDeviceDic)
        {
            UniqueData.ReportId         = tempFDGDeviceInfo.Key;
            UniqueData.SelFDGDeviceInfo = tempFDGDeviceInfo.Value;
            FLog.d("PublishGamePadConfigIDChange UniqueData.SelFDGDeviceInfo.SwitchCFGID:" +
                   UniqueData.SelFDGDeviceInfo.SelSwitchCfgId);
            FLog.d("PublishGamePadConfigIDChange UniqueData.SelFDGDeviceInfo.SelCfgId:" +
                   UniqueData.SelFDGDeviceInfo.SelCfgId);
            UniqueData.UpdateGamepadConfigId(UniqueData.SelFDGDeviceInfo.SelCfgId);
        }
        }
        catch (Exception e)
        {
            FLog.LogException(e);
            ALiErrLogUtils.SendLogToServer(e);
        }

        // Cleared after the catch, so a failed parse does not leave the flag set.
        IsProcessGamepadInfo = false;
        
    }

    /// <summary>
    /// 更新屏幕信息
    /// </summary>
    /// <param name="screenInfoStr"></param>
    public static void UpdateScreenInfo(string screenInfoStr)
    {
        FLog.d("screenInfoStr:" + screenInfoStr);
        var screenInfoReport = JsonConvert.DeserializeObject<ScreenInfoReport>(screenInfoStr);
        // Screen info is stored only for a report id already present in the dictionary. A null
        // dictionary throws NullReferenceException here.
        if (UniqueData.FDGDeviceDic.ContainsKey(screenInfoReport.ReportId))
        {
            UniqueData.FDGDeviceDic[screenInfoReport.ReportId].ScreenInfo = screenInfoReport.ScreenInfo;
        }
    }

    /// <summary>
    /// 获取手柄UUID
    /// </summary>
    /// <param name="uuidObj"></param>
    public static void PublishUUIDInfo(string uuidObj)
    {
        FLog.d("PublishUUIDInfo");
        // Published as parsed; a null result is passed on to subscribers unchanged.
        var uuidInfo = JsonConvert.DeserializeObject<GamepadUUIDReport>(uuidObj);
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamepadUUIDEvent>().Publish(uuidInfo);
    }

    /// <summary>
    /// 获取手柄睡眠时长
    /// </summary>
    /// <param name="uuidObj"></param>
    public static void PublishSleepTimeInfo(string uuidObj)
    {
        FLog.d("PublishSleepTimeInfo");
        // The payload is parsed as a full FDGDeviceInfo that replaces the selected device, and
        // that object is what gets published.
        InitSingleGamePadInfo(uuidObj);

        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadSleepTimeEvent>().Publish(UniqueData.SelFDGDeviceInfo);
    }

    public static void GamepadConfigMapStatusCB(string str)
    {
        var gamepadSetReport = JsonConvert.DeserializeObject<GamepadSetReport>(str);
        // The selected device is updated before the event goes out, so subscribers that read
        // SelFDGDeviceInfo see the new value.
        UniqueData.SelFDGDeviceInfo!.SetConfig = gamepadSetReport.funcSetConfig;
       EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigMapEvent>().Publish(gamepadSetReport);
    }


    /// <summary>
    /// 菜单功能
    /// </summary>
    /// <param name="objStr"></param>
    public static void MenuFunc(string objStr)
    {
        var menuTypeStr = JsonConvert.DeserializeObject<MenuFuncReport>(objStr);

        // Only OpenAppBtn triggers an action; other menu types and a null parse result are
        // ignored.
        if (null != menuTypeStr)
        {
            if (menuTypeStr.funcType == MenuFuncEnum.OpenAppBtn)
            {
                EventAggregatorRepository.GetInstance().eventAggregator
                    .GetEvent<OpenAppEvent>().Publish();
            }
        }
    }

    /// <summary>
    /// 掉线数量
    /// </summary>
    /// <param name="objStr"></param>
    public static void NRFLossCount(string objStr)
    {
        var gamePadCountModel = JsonConvert.DeserializeObject<GamePadCountReport>(objStr);

        // A null parse result is not published.
        if (null != gamePadCountModel)
        {
            EventAggregatorRepository.GetInstance().eventAggregator
                .GetEvent<GamepadCountEvent>().Publish(gamePadCountModel);
        }
    }

    /// <summary>
    /// 虚拟手柄驱动
    /// </summary>
    /// <param name="objStr"></param>
    public static void DriverInfo(string objStr)
    {
    }

    public static void ModServiceNotify(string objStr)
    {
        // Throttle: at most one message per second is shown; repeats inside the window are dropped
        // without parsing.
        if (IsAutoTriggerDelayShow)
            return;
        IsAutoTriggerDelayShow = true;

        var gameModDTO = JsonConvert.DeserializeObject<GameModTriggerReport>(objStr);
        // DirectConnect mode always shows the start-success message. Other modes pick the success
        // or the closed message from IsModSuccess. Driver status is updated in both branches.
        if (gameModDTO.GameMod.MapMode == AutoTriggerMapMode.DirectConnect)
        {
            MainWindowViewModel.GetInstance().ShowGlobalMsg(StrResources.AutoTrigger_Start_Success, gameModDTO.GameMod.GameName);
            AutoTriggerViewModel.GetInstance()?.UpdateDriverStatus(gameModDTO);
        }
        else
        {
            if (gameModDTO.IsModSuccess)
            {
                MainWindowViewModel.GetInstance().ShowGlobalMsg(StrResources.AutoTrigger_DS_Start_Success, gameModDTO.GameMod.GameName);
            }
            else
            {
                MainWindowViewModel.GetInstance().ShowGlobalMsg(StrResources.AutoTrigger_DS_Close, gameModDTO.GameMod.GameName);
            }

            AutoTriggerViewModel.GetInstance()?.UpdateDriverStatus(gameModDTO);
        }

        // Reopens the gate after 1 s on a pool-thread continuation.
        Task.Delay(1000).ContinueWith(t => { IsAutoTriggerDelayShow = false; });
    }

    public static void ModServiceUDPNotify(string objStr)
    {
        // The UDP variant updates driver status without a message and without throttling.
        var gameModDTO = JsonConvert.DeserializeObject<GameModTriggerReport>(objStr);
        AutoTriggerViewModel.GetInstance()?.UpdateDriverStatus(gameModDTO);
    }


    /// <summary>
    /// 发布手柄更新业务
    /// </summary>
    public static void PublishXInputUpdateGamepad()
    {

        FLog.d("PublishXInputUpdateGamepad OnGamePadInfoUpdate");
        // Publishes the whole device dictionary, not only the selected device.
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadInfoUpdateEvent>().Publish(UniqueData.FDGDeviceDic);
    }

    /// <summary>
    /// 发布手柄内存信息业务
    /// </summary>
    public static void PublishGamePadConfigInfo(GamepadConfigModel gConfigModel)
    {
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadConfigEvent>().Publish(gConfigModel);
    }

    /// <summary>
    /// 发布手柄随机数信息
    /// </summary>
    public static void PublishGamePadConfigRandomInfo(GamepadRandomConfigReport randomInfo)
    {
        EventAggregatorRepository.GetInstance().eventAggregator
           .GetEvent<GamePadConfigRandomEvent>().Publish(randomInfo);
    }


    /// <summary>
    /// 发布设置数据（InpreportBtn Inpress）
    /// </summary>
    public static void PublishGamePadNativeData(byte[] receiveData)
    {
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadDataEvent>().Publish(receiveData);
    }

    /// <summary>
    /// 发布Mapping数据（InpreportBtn Inpress）
    /// </summary>
    public static void PublishGamePadMappingData(byte[] receiveData)
    {
        // Uses the same GamePadDataEvent as PublishGamePadNativeData.
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadDataEvent>().Publish(receiveData);
    }


    /// <summary>
    /// 渲染连接信息到界面
    /// </summary>
    public static void PublishXInputConnect()
    {
        // Set before publishing, so handlers of the connect event see IsConnected as true.
        UniqueData.IsConnected = true;
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadConnectEvent>().Publish();
    }

    public static void OnBLEDeviceStatusChange(bool status)
    {
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<BLEDeviceStatusChangeEvent>().Publish(status);
    }

    /// <summary>
    /// 发布传输断开事件
    /// </summary>
    public static void PublishXInputUnConnect()
    {
        // Clears the existing dictionary in place, so any other holder of the same instance also
        // sees it empty; a null dictionary is skipped.
        if (UniqueData.FDGDeviceDic is { Count: > 0 })
        {
            UniqueData.FDGDeviceDic.Clear();
        }

        UniqueData.IsConnected = false;

        // The selected device and the local setting config are dropped before the event, so
        // subscribers see the disconnected state.
        UniqueData.SelFDGDeviceInfo = null;
        FDGLocalGameConfig.mLocalSettingConfig = null;
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<GamePadUnConnectEvent>().Publish();
    }

    public static void PublishSocketServiceError()
    {
        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<FDGSocketServerError>().Publish();
    }

    /// <summary>
    /// 配置应用结果
    /// </summary>
    public static void PublishApplyResult(string str)
    {
        // Cancels the pending apply timeout first. IsWritingConfig is cleared even when no device
        // is selected and the method returns early.
        ConfigService._applyConfigTimeoutTokenSource?.Cancel();
        UniqueData.IsWritingConfig = false;
        if (UniqueData.SelFDGDeviceInfo == null)
            return;
        // A device in DInput mode is switched back to XInput once the apply result arrives.
        if (UniqueData.IsDInput())
        {
            GamePadModeService.SwitchMode("XInput");
        }

        FLog.d("配置应用结果：" + str + "  UniqueData.IsWritingConfig:" + UniqueData.IsWritingConfig);

        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<FDGApplyResult>().Publish(str);
        // The loading indicator is hidden only after the result event has been published.
        MainWindowViewModel.GetInstance().UpdateLoading(false, "");
    }

    /// <summary>
    /// 图片配置应用结果
    /// </summary>
    /// <param name="strObj"></param>
    public static void PublishApplyPicResult(string strObj)
    {
        // Marks that a picture callback arrived and notifies the task service before parsing. A
        // null parse result makes the Progress access throw.
        ServiceStatus.IsApplyPicCB = true;
        TaskServices.OnMessageReceived();
        FLog.d("PublishApplyPicResult:" + strObj);
        var screenPicCBReport = JsonConvert.DeserializeObject<ScreenPicCBReport>(strObj);

        // Example: Progress 40 with a single group gives InApplication + "(40%)". With
        // TotalGroupNum 3 and CurrentGroupNum 2 it gives "(2/3)  (40%)".
        string showMsg = StrResources.InApplication + $"({screenPicCBReport.Progress}%)";
        if (UniqueData.TotalGroupNum > 1)
        {
            showMsg = StrResources.InApplication + $"({screenPicCBReport.CurrentGroupNum}/{UniqueData.TotalGroupNum})"
                      + $"  ({screenPicCBReport.Progress}%)";
        }
        // Called from a pool thread, so the progress view is updated through the UI dispatcher.
        Application.Current.Dispatcher.Invoke(() =>
        {
            ProgressView.GetCurrentInstance().UpdateMsg(showMsg);
        });
        // Completion needs progress of at least 99. For multi-group K2-series devices,
        // CurrentPicNum must also equal TotalPicNum; for other devices, CurrentGroupNum is
        // compared with TotalPicNum. After a multi-group finish, TotalPicNum is reset to 1.
        if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo!))
        {
            if (UniqueData.TotalGroupNum > 1)
            {
                if (screenPicCBReport.CurrentPicNum == UniqueData.TotalPicNum && screenPicCBReport.Progress >= 99)
                {
                    FLog.d("Apply Default Pic Success");
                    UniqueData.TotalPicNum = 1;
                    ShowPicSuccess();
                }
            }
            else
            {
                if (screenPicCBReport.Progress >= 99)
                {
                    FLog.d("Apply Pic Success");
                    ShowPicSuccess();
                }
            }
        }
        else
        {
            if (UniqueData.TotalGroupNum > 1)
            {
                if (screenPicCBReport.CurrentGroupNum == UniqueData.TotalPicNum && screenPicCBReport.Progress >= 99)
                {
                    FLog.d("Apply Default Pic Success");
                    UniqueData.TotalPicNum = 1;
                    ShowPicSuccess();
                }
            }
            else
            {
                if (screenPicCBReport.Progress >= 99)
                {
                    FLog.d("Apply Pic Success");
                    ShowPicSuccess();
                }
            }
        }
    }

    public static void ShowPicSuccess()
    {
        // Stops the timeout check, clears loading and allows the next picture, then closes the
        // progress view through the "close" result and shows the success message.
        TaskServices.StopPicTimeOutCheckTask();
        ServiceStatus.IsOpenLoading   = false;
        ServiceStatus.IsStartNextPic = true;

        EventAggregatorRepository.GetInstance().eventAggregator
            .GetEvent<FDGApplyPicResult>().Publish("close");
        MainWindowViewModel.GetInstance().ShowSuccess(StrResources.SuccessfulApplication);
    }

    /// <summary>
    /// 图片默认配置应用结果
    /// </summary>
    /// <param name="str"></param>
    public static void PublishApplyPicSuccess(string str)
    {
        // Sets the same status flags as ShowPicSuccess but does not stop the timeout check or
        // publish any event.
        FLog.d("Apply Default SingleGroup Pic Success");
        ServiceStatus.IsOpenLoading   = false;
        ServiceStatus.IsStartNextPic = true;
    }

    public static void WriteFlashCB(string str)
    {
        FLog.d("WriteFlashCB:" + str + "\r\n");
        // The payload must parse as a bool: "true" or "false", case-insensitive, with surrounding
        // whitespace allowed. Any other text is ignored entirely, and IsFlashSaveEnd is not set.
        if (bool.TryParse(str, out bool WriteFlashSuc))
        {
            FlashConfigStatus.IsFlashSaveSuccess = WriteFlashSuc;
            if (WriteFlashSuc)
            {
                BaseGamePadModel.GetInstance().ShowSaveStatus(StrResources.ApplyConfig_Macro_success_title, 2000, true);
                MainWindowViewModel.GetInstance().IsShowFailedInfo = false;

            }
            else
            {
                BaseGamePadModel.GetInstance().ShowSaveStatus(StrResources.Connect_SaveFailed, 2000, false);
                MainWindowViewModel.GetInstance().ShowError(TorsaRa.Assets.Localization.Language.StrResources.Flash_Save_Failed, 2000, true);
            }

            // The save is marked ended only after the status and messages have been shown.
            FlashConfigStatus.IsFlashSaveEnd = true;
            // Config items become selectable only after a successful save.
            LocalIndexViewModel.GetInstance().IsConfigItemSelectable = WriteFlashSuc;
        }
    }
}
