/*
 * Turns the selected game configuration (SelGameConfig) for the connected device into what the
 * page displays: an icon path for each key, the key lists bound to the page, and the text fields
 * of GamepadConfigInfo. ConvertConfig walks the key mappings once. For each key it fills in
 * defaults, resolves macros and picks icons, then hands each shown key to dispatchKeyList.
 * dispatchKeyList files the key into FrontKeys, SideKeys or ExtKeys and into the two observable
 * lists. Changes to observable collections go through the WPF dispatcher, while the rest runs on
 * the caller's thread. After the key pass, the lists are sorted, and the joystick, trigger, LED
 * and motor summaries are filled according to the device series.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Config;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.IndexModel;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TorsaRa.ViewModels.GamePad;

public partial class BaseSwitchModel : NavigationViewModel,
    SwitchConfig.IDeviceOperateData
{
    /// <summary>
    /// Returns false without doing any work when a conversion is already running, or when no
    /// configuration or device is selected; otherwise it rebuilds all display state and returns
    /// true. The body has no await, so it runs to completion on the calling thread.
    /// </summary>
    public async Task<bool> ConvertConfig()
    {
        // This re-entry guard makes a second call during a running conversion return at once,
        // instead of rebuilding the same lists at the same time.
        if (IsConverting)
        {
            return false;
        }
        IsConverting = true;
        FLog.d("ConvertConfig2 Base:" + IsConverting);
        // Each of these early exits clears IsConverting, so later calls are not blocked.
        if (SelGameConfig == null)
        {
            IsConverting = false;
            return false;
        }
        if (UniqueData.SelFDGDeviceInfo == null)
        {
            IsConverting = false;
            return false;
        }
        IsSupportMotionMouseFunc = GamePadVersionUtils.IsSupportKbMou(UniqueData.SelFDGDeviceInfo);
        FLog.d("ConvertConfig3 Base SelGameConfig:" + SelGameConfig);
        // A fresh summary object is created on every run, so fields not set below (for example
        // LedMode when no mode is selected) stay at their defaults instead of keeping old values.
        GamepadConfigInfo = new GamepadConfigInfoShow();
        // The collections bound to the page are replaced on the UI thread before dispatchKeyList
        // adds keys to them.
        Application.Current.Dispatcher.Invoke(delegate
        {
            MsExtKeyList = new System.Collections.ObjectModel.ObservableCollection<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
            CZExtKeyList = new System.Collections.ObjectModel.ObservableCollection<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
            MsExtKeyList.Clear();
            CZExtKeyList.Clear();
        });
        byte mapType = 0;
        // A MapType outside 0..3 falls back to 0: 5 gives 0 and 2 gives 2, so the table lookup
        // below only ever sees one of four values.
        if (SelGameConfig.Config.MotionMapping.MapType >= 0 && SelGameConfig.Config.MotionMapping.MapType < 4)
        {
            mapType = (byte)SelGameConfig.Config.MotionMapping.MapType;
        }
        GamepadConfigInfo.MotionMap = MotionMapTypeAction.Action[(LibCommon.Model.GamepadConfigBean.MapTypeEnum)mapType];
        int mappedExtKeyCount = 0;
        // Each entry pairs a key name with its Priority, which later orders the joined summary
        // strings.
        List<Tuple<string, int>> mappedExtKeys = new List<Tuple<string, int>>();
        List<Tuple<string, int>> burstKeys = new List<Tuple<string, int>>();
        List<Tuple<string, int>> macroKeys = new List<Tuple<string, int>>();
        List<Tuple<string, int>> unusedKeys1 = new List<Tuple<string, int>>();
        List<Tuple<string, int>> unusedKeys2 = new List<Tuple<string, int>>();
        FrontKeys = new List<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
        SideKeys = new List<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
        ExtKeys = new List<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
        bool forceReset = false;
        if (SelGameConfig == null)
        {
            return false;
        }
        string localVersion = SelGameConfig?.LocalVersion;
        // string.CompareTo places any string after null, so a null LocalVersion never sets
        // forceReset here; that case is handled per key further down. When the stored key UI
        // version sorts before the config's version, the config's version is saved and the icon
        // lists of shown keys are reset.
        if (KeyUIVersionConfig.GetKeyUIversion().CompareTo(localVersion) < 0)
        {
            KeyUIVersionConfig.SetKeyUIversion(localVersion);
            forceReset = true;
        }
        foreach (LibCommon.Model.GamepadConfigBean.KeyMappingBean keyMap2 in SelGameConfig?.Config.KeyMapping)
        {
            // Keys not owned by the device are ignored completely, including in the summary
            // strings.
            if (!keyMap2.IsOwn)
            {
                continue;
            }
            // A key with neither Turbo nor TurboType set gets TurboType 1 as its default.
            if (keyMap2.Turbo == 0 && keyMap2.TurboType == 0)
            {
                keyMap2.TurboType = 1;
            }
            // These three lists are filled before the IsShow check, so hidden keys still appear in
            // the summaries. A key that FindMacro turns into a macro further down is not in
            // macroKeys unless it was already a macro.
            if (keyMap2.IsMap && keyMap2.KeyPosType == LibCommon.Model.GamepadConfigBean.KeyPosTypeEnum.extend)
            {
                mappedExtKeys.Add(Tuple.Create(keyMap2.Key, keyMap2.Priority));
                mappedExtKeyCount++;
            }
            if (keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.brust)
            {
                burstKeys.Add(Tuple.Create(keyMap2.Key, keyMap2.Priority));
            }
            if (keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.macro)
            {
                macroKeys.Add(Tuple.Create(keyMap2.Key, keyMap2.Priority));
            }
            if (!keyMap2.IsShow)
            {
                continue;
            }
            // After these two steps the list is always empty, because a non-empty list is replaced
            // by a new instance rather than cleared.
            if (keyMap2.MapMacroKeyList == null)
            {
                keyMap2.MapMacroKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            if (keyMap2.MapMacroKeyList.Count > 0)
            {
                keyMap2.MapMacroKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
            }
            string keyResource = $"/Assets/Resources/product/{resName}/key/{keyMap2.Key}_off.svg";
            keyMap2.ShowRes = keyResource;
            // A macro found for this KeyId is converted to local form and keeps the LocalMacroId
            // of the action already attached. MapType is then set to macro.
            if (FindMacro(keyMap2.KeyId) is { } macroItem)
            {
                LibCommon.Model.GamepadConfigBean.OneMacroNewBean tmpMacro = TorsaRa.Common.Utils.MacroUtils.ResolveGamepadMacroToLocalMacro(macroItem, SelGameConfig.ReadGPCfgId, false);
                if (keyMap2.OneMacroNewAction != null)
                {
                    tmpMacro.LocalMacroId = keyMap2.OneMacroNewAction.LocalMacroId;
                }
                keyMap2.OneMacroNewAction = tmpMacro;
                keyMap2.MapType = LibCommon.Model.GamepadConfigBean.KeyMapType.macro;
            }
            // When there are macro steps, the icon list gets one entry per step: EventType 2 or 3
            // uses the shared common folder, and any other type uses the product folder named by
            // resName.
            if (keyMap2.OneMacroNewAction?.ListStep.Count > 0)
            {
                keyMap2.MapMacroKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (LibCommon.Model.GamepadConfigBean.MacroNewActionBean kbmActionBean in keyMap2.OneMacroNewAction.ListStep)
                {
                    if (kbmActionBean.EventType == 2 || kbmActionBean.EventType == 3)
                    {
                        string commonMapKeyStr = "/Assets/Resources/product/common/mapkey/map_" + kbmActionBean.KeyName + "_off.svg";
                        keyMap2.MapMacroKeyList.Add(commonMapKeyStr);
                    }
                    else
                    {
                        string hotMapKeyResource = $"/Assets/Resources/product/{resName}/mapkey/map_{kbmActionBean.KeyName}_off.svg";
                        keyMap2.MapMacroKeyList.Add(hotMapKeyResource);
                    }
                }
                keyMap2.ShowRes = $"/Assets/Resources/product/{resName}/key/{keyMap2.Key}_off.svg";
            }
            // This branch runs only when no macro steps filled the list. It picks a single icon
            // for the mapping target, starting from the product-specific off icon.
            if (keyMap2.MapMacroKeyList.Count == 0)
            {
                string mapKeyResources = $"/Assets/Resources/product/{resName}/mapkey/map_{keyMap2.MapKey}_off.svg";
                keyMap2.ShowRes = $"/Assets/Resources/product/{resName}/key/{keyMap2.Key}_off.svg";
                if (keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.gamepad || keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.key || keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.brust)
                {
                    // A burst mapping whose MapData is not in BrustGamePadKeyNames is reset to the
                    // key's own id, so it reads as unmapped in the check below.
                    if (keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.brust && !TorsaRa.Common.Utils.GamepadKey.BrustGamePadKeyNames.Contains(keyMap2.MapData))
                    {
                        keyMap2.MapData = keyMap2.KeyId + "";
                    }
                    // A MapData that differs from KeyId marks the key as remapped, and it gets the
                    // common on icon. For example, KeyId 5 with MapData "7" shows the on icon,
                    // while MapData "5" keeps the off icon.
                    if (Convert.ToInt16(keyMap2.MapData) != keyMap2.KeyId)
                    {
                        mapKeyResources = "/Assets/Resources/product/common/mapkey/map_" + keyMap2.MapKey + "_on.svg";
                    }
                }
                // Keyboard and mouse mappings use the keymou icon for MapKey regardless of the
                // choice above.
                if (keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.keyboard || keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.mouse)
                {
                    mapKeyResources = "/Assets/Resources/product/common/keymou/key/" + keyMap2.MapKey + "_on.svg";
                }
                // For key and burst mappings whose target id is one of ExtkeyIds, the icon is
                // replaced by the null icon, in its zh form when App.lang is "zh". This overrides
                // the choice above.
                if (keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.brust || keyMap2.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.key)
                {
                    byte mapKMByte = byte.Parse(keyMap2.MapData);
                    if(SwitchConfig.KeyDetailViewModel.ExtkeyIds.Contains(mapKMByte)==true)
                    {
                        if (App.lang == "zh")
                        {
                            mapKeyResources = "/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                        }
                        else
                        {
                            mapKeyResources = "/Assets/Resources/product/common/mapkey/map_null.svg";
                        }
                    }
                }
                Application.Current.Dispatcher.Invoke(delegate
                {
                    keyMap2.MapMacroKeyList.Add(mapKeyResources);
                });
            }
            // When forceReset is set or the config has no LocalVersion, the chosen icons are
            // discarded and replaced by the plain off icon of MapKey. LocalVersion becomes "1" at
            // the first such key, so a missing version resets only that key unless forceReset is
            // also true.
            if (forceReset || SelGameConfig.LocalVersion == null)
            {
                string hotMapKeyResource = $"/Assets/Resources/product/{resName}/mapkey/map_{keyMap2.MapKey}_off.svg";
                SelGameConfig.LocalVersion = "1";
                keyMap2.MapMacroKeyList?.Clear();
                Application.Current.Dispatcher.Invoke(delegate
                {
                    keyMap2.MapMacroKeyList.Add(hotMapKeyResource);
                });
            }
            // dispatchKeyList adds to the observable collections, so it is called on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(delegate
            {
                dispatchKeyList(keyMap2);
            });
        }
        // This builds a new collection ordered by KeyId, highest first, while CZExtKeyList keeps
        // insertion order.
        MsExtKeyList = new System.Collections.ObjectModel.ObservableCollection<LibCommon.Model.GamepadConfigBean.KeyMappingBean>(MsExtKeyList.OrderByDescending(x => x.KeyId));
        // Summary strings join key names with "/" by ascending Priority. For example, M1 (2) and
        // M2 (1) give "M2/M1", and an empty list gives an empty string.
        List<Tuple<string, int>> tmpExtDispatchList = (from element in mappedExtKeys
                                                       orderby element.Item2
                                                       select element).ToList();
        GamepadConfigInfo.KeyMapList = string.Join("/", tmpExtDispatchList.Select(element => element.Item1));
        tmpExtDispatchList = (from element in burstKeys
                              orderby element.Item2
                              select element).ToList();
        // The burst box is shown only when at least one owned key is a burst mapping; the macro
        // box below follows the same rule.
        IsShowBrustButtonBox = tmpExtDispatchList.Count > 0;
        GamepadConfigInfo.KeyBurstList = string.Join("/", tmpExtDispatchList.Select(element => element.Item1));
        tmpExtDispatchList = (from element in macroKeys
                              orderby element.Item2
                              select element).ToList();
        IsShowMacroButtonBox = tmpExtDispatchList.Count > 0;
        GamepadConfigInfo.KeyMacroList = string.Join("/", tmpExtDispatchList.Select(element => element.Item1));

        // The position lists filled by dispatchKeyList are put in descending ListPriority order.
        FrontKeys = FrontKeys.OrderByDescending(bean => bean.ListPriority).ToList();
        SideKeys = SideKeys.OrderByDescending(bean => bean.ListPriority).ToList();
        ExtKeys = ExtKeys.OrderByDescending(bean => bean.ListPriority).ToList();

        JoystickCurveTypeEnum leftCurveType = (JoystickCurveTypeEnum)SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type;
        JoystickCurveTypeEnum rightCurveType = (JoystickCurveTypeEnum)SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type;
        GamepadConfigInfo.JoystickCurve = GamepadResConverter.ConvertCurveToString(leftCurveType) + "/" + GamepadResConverter.ConvertCurveToString(rightCurveType);
        // The dead zone shows one value when both sticks match: 5 and 5 give "5", while 5 and 8
        // give "5/8".
        GamepadConfigInfo.JoystickDead = ((SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero != SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero) ? (SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero.ToString() + "/" + SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero) : SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero.ToString());
        GamepadConfigInfo.TriggerStatus = (SelGameConfig.Config.TriggerMapping.MainSwitch ? StrResources.Open : StrResources.Close);
        // The series checks run in order, so a device matching F3 or F4 never reaches the K1 or K2
        // branch. An exception here leaves the remaining fields unset, but the method still
        // finishes and returns true.
        try
        {
            // The F3 and F4 series read brightness from NewLedConfig, show the raw left-motor
            // scale as the motor level and show the trigger box.
            if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo) || GamePadVersionUtils.IsF4Serial(UniqueData.SelFDGDeviceInfo))
            {
                GamepadConfigInfo.LedBright = SelGameConfig.Config.Basic.NewLedConfig.Light_scale.ToString();
                if (SwitchConfig.NewBasicViewModel.getInstance() != null && SwitchConfig.NewBasicViewModel.getInstance().SelLedMode != null)
                {
                    GamepadConfigInfo.LedMode = SwitchConfig.NewBasicViewModel.getInstance().SelLedMode.Name;
                }
                IsShowBasicTriggerBox = true;
                GamepadConfigInfo.MotorLevel = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale.ToString();
            }
            else if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
            {
                // Mode and brightness are filled only when a mode is selected. The motor scale is
                // looked up as an Id in TypeList, and MotorLevel is null when no entry matches.
                if (SwitchConfig.CommonBasicViewModel.getInstance().SelLedMode != null)
                {
                    GamepadConfigInfo.LedMode = SwitchConfig.CommonBasicViewModel.getInstance().SelLedMode.Name;
                    GamepadConfigInfo.LedBright = SelGameConfig.Config.Basic.Led.Light.ToString();
                }
                IsShowBasicTriggerBox = false;
                int motorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                BasicMotorDto dto = Common.Constant.GamePadConfig.BasicMotor.TypeList.FirstOrDefault(d => d.Id == motorType);
                GamepadConfigInfo.MotorLevel = dto?.Name;
            }
            else if(GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                // The K2 series is handled like F3 and F4, except that IsShowBasicTriggerBox keeps
                // its previous value.
                GamepadConfigInfo.LedBright = SelGameConfig.Config.Basic.NewLedConfig.Light_scale.ToString();
                if (SwitchConfig.NewBasicViewModel.getInstance() != null && SwitchConfig.NewBasicViewModel.getInstance().SelLedMode != null)
                {
                    GamepadConfigInfo.LedMode = SwitchConfig.NewBasicViewModel.getInstance().SelLedMode.Name;
                }
                GamepadConfigInfo.MotorLevel = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale.ToString();
            }
            else
            {
                // Any other device is handled the same way as the K1 series.
                if (SwitchConfig.CommonBasicViewModel.getInstance().SelLedMode != null)
                {
                    GamepadConfigInfo.LedMode = SwitchConfig.CommonBasicViewModel.getInstance().SelLedMode.Name;
                    GamepadConfigInfo.LedBright = SelGameConfig.Config.Basic.Led.Light.ToString();
                }
                IsShowBasicTriggerBox = false;
                int motorType = SelGameConfig.Config.Basic.Motor.LeftMotor.Scale;
                BasicMotorDto dto = Common.Constant.GamePadConfig.BasicMotor.TypeList.FirstOrDefault(d => d.Id == motorType);
                GamepadConfigInfo.MotorLevel = dto?.Name;
            }
        }
        catch (Exception ex)
        {
            // The exception is logged locally and then passed to SendLogToServer.
            Exception exception = ex;
            FLog.LogException(exception);
            TorsaRa.Common.Utils.ALiErrLogUtils.SendLogToServer(exception);
        }
        // Once the summary is built, the joystick and motion UI data are initialised, the loading
        // state is cleared and the guard is released.
        InitJSUIConfigData();
        InitMotionUIConfigData();
        FLog.d("ConvertConfig4 Base:【Finished】 Switch");
        UpdateLoading(false);
        IsConverting = false;
        return true;
    }

    /// <summary>
    /// Adds a shown key to the list of its position (front, side or extension) and to
    /// MsExtKeyList and CZExtKeyList, which the page shows.
    /// </summary>
    private void dispatchKeyList(LibCommon.Model.GamepadConfigBean.KeyMappingBean keyMap)
    {
        // A key with any other KeyPosType, such as extend, joins no position list but is still
        // added to both page lists.
        if (keyMap.KeyPosType == LibCommon.Model.GamepadConfigBean.KeyPosTypeEnum.Left_Right) FrontKeys.Add(keyMap);
        if (keyMap.KeyPosType == LibCommon.Model.GamepadConfigBean.KeyPosTypeEnum.Side) SideKeys.Add(keyMap);
        if (keyMap.KeyPosType == LibCommon.Model.GamepadConfigBean.KeyPosTypeEnum.Extension) ExtKeys.Add(keyMap);
        MsExtKeyList.Add(keyMap);
        CZExtKeyList.Add(keyMap);
    }
}
