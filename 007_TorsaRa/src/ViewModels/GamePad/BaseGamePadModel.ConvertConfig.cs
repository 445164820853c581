/*
 * Turns the selected game configuration and the connected device's info into what the gamepad page
 * shows. That covers per-key icon lists, "/"-joined summaries of mapped, burst and macro keys,
 * joystick, trigger, LED and motor text, and visibility flags. ConvertConfig reads SelGameConfig
 * and UniqueData.SelFDGDeviceInfo and changes the config's KeyMappingBean objects in place. It
 * writes its results into a fresh GamepadConfigInfo and into the MsExtKeyList and CZExtKeyList
 * collections, which are always changed through the application Dispatcher. IsConverting stops a
 * second call from working while one is running, and every exit path clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseGamePadModel : NavigationViewModel, Config.IDeviceOperateData
    {
        /// <summary>
        /// Returns false without building anything when a conversion is already running or when the
        /// selected config or device info is missing, and true once every display value is built.
        /// The body has no await, so all the work runs on the calling thread before the task
        /// completes. Exceptions raised outside the LED and motor section reach the caller after
        /// IsConverting is cleared.
        /// </summary>
        public async Task<bool> ConvertConfig()
        {
            // A second caller gets false at once instead of waiting. Only this method resets the
            // flag, so it has to be cleared on every return path below.
            if (IsConverting)
            {
                return false;
            }
            try
            {
                IsConverting = true;
                LibCommon.Utils.FLog.d("ConvertConfig2 Base:" + IsConverting.ToString());
                if (this.SelGameConfig == null)
                {
                    IsConverting = false;
                    return false;
                }

                if (TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo == null)
                {
                    IsConverting = false;
                    return false;
                }

                this.IsSupportMotionMouseFunc = LibCommon.Utils.GamePadVersionUtils.IsSupportKbMou(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo);
                LibCommon.Utils.FLog.d("ConvertConfig3 Base SelGameConfig:" + this.SelGameConfig?.ToString());
                // A new info object is made on each run, so any field this run does not assign
                // stays at its default instead of keeping the previous configuration's value.
                // LedMode is one example, when no LED mode is selected.
                this.GamepadConfigInfo = new TorsaRa.Common.Model.IndexModel.GamepadConfigInfoShow();

                // Invoke is synchronous, so both fresh lists exist before the key loop starts
                // adding to them. Because they are new instances, no items from an earlier run are
                // carried over.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.MsExtKeyList = new System.Collections.ObjectModel.ObservableCollection<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
                    this.CZExtKeyList = new System.Collections.ObjectModel.ObservableCollection<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
                    this.MsExtKeyList.Clear();
                    this.CZExtKeyList.Clear();
                }));
                byte mapModel = 0;
                // Map types outside 0 to 3 fall back to 0. MapType 2 gives mapModel 2, while -1 or
                // 7 give 0, so the Action lookup is always keyed by one of the first four enum
                // values.
                if (this.SelGameConfig.Config.MotionMapping.MapType >= 0 && this.SelGameConfig.Config.MotionMapping.MapType < 4)
                {
                    mapModel = (byte)this.SelGameConfig.Config.MotionMapping.MapType;
                }
                this.GamepadConfigInfo.MotionMap = MotionMapTypeAction.Action[(LibCommon.Model.GamepadConfigBean.MapTypeEnum)mapModel];
                int mappedExtKeyCount = 0;
                List<Tuple<string, int>> mappedExtKeys = new List<Tuple<string, int>>();
                List<Tuple<string, int>> burstKeys = new List<Tuple<string, int>>();
                List<Tuple<string, int>> macroKeys = new List<Tuple<string, int>>();
                List<Tuple<string, int>> unusedKeys1 = new List<Tuple<string, int>>();
                List<Tuple<string, int>> unusedKeys2 = new List<Tuple<string, int>>();
                this.FrontKeys = new List<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
                this.SideKeys = new List<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
                this.ExtKeys = new List<LibCommon.Model.GamepadConfigBean.KeyMappingBean>();
                bool keyUIVersionRaised = false;
                // Config must be present because the rest of the method reads its KeyMapping,
                // JoyMapping, TriggerMapping and Basic sections without further checks.
                if (this.SelGameConfig == null || this.SelGameConfig?.Config == null)
                {
                    IsConverting = false;
                    return false;
                }
                TorsaRa.Common.Model.Game.GameConfig selGameConfig = this.SelGameConfig;
                LibCommon.Model.GamepadConfigBean.AllConfigBean config = this.SelGameConfig.Config;
                string version = selGameConfig.LocalVersion;
                // The stored UI version and LocalVersion are compared as strings with
                // String.CompareTo, not as numbers. The stored value is replaced only when the
                // config's version sorts after it, so it never moves backwards.
                if (TorsaRa.Common.Config.KeyUIVersionConfig.GetKeyUIversion().CompareTo(version) < 0)
                {
                    TorsaRa.Common.Config.KeyUIVersionConfig.SetKeyUIversion(version);
                    keyUIVersionRaised = true;
                }
                if (LibCommon.Utils.GamePadVersionUtils.IsFP3Serial(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo)
                    || LibCommon.Utils.GamePadVersionUtils.IsFP4Serial(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo))
                {
                    // On FP3 and FP4 devices, keys 18 and 19 get fixed ListPriority values.
                    // Orderings by descending ListPriority then put key 18 (6) before key 19 (5).
                    // If the config lacks either key, FirstOrDefault returns null and the
                    // assignment throws; the outer catch then clears IsConverting and rethrows.
                    LibCommon.Model.GamepadConfigBean.KeyMappingBean key18 = config.KeyMapping.FirstOrDefault(k => k.KeyId == 18);
                    LibCommon.Model.GamepadConfigBean.KeyMappingBean key19 = config.KeyMapping.FirstOrDefault(k => k.KeyId == 19);
                    key18.ListPriority = 6;
                    key19.ListPriority = 5;
                }
                foreach (LibCommon.Model.GamepadConfigBean.KeyMappingBean keyMap in config.KeyMapping)
                {
                    // Keys the device does not own are skipped entirely. They get no icons, no
                    // summary entries, and are added to neither display list.
                    if (!keyMap.IsOwn)
                    {
                        continue;
                    }
                    // A key with both Turbo and TurboType at zero gets TurboType 1. A key with a
                    // non-zero Turbo keeps its TurboType unchanged.
                    if (keyMap.Turbo == 0 && keyMap.TurboType == 0)
                    {
                        keyMap.TurboType = 1;
                    }
                    // Collects the mapped extension keys for the "/"-joined KeyMapList summary.
                    // mappedExtKeyCount counts them, but the count is not used afterwards.
                    if (keyMap.IsMap && keyMap.KeyPosType == LibCommon.Model.GamepadConfigBean.KeyPosTypeEnum.EXT_KEY_POS)
                    {
                        mappedExtKeys.Add(Tuple.Create(keyMap.Key, keyMap.Priority));
                        mappedExtKeyCount++;
                    }
                    // Burst and macro membership is read before the IsShow block below, and that
                    // block can switch MapType to KB_MOUSE_MACRO when a device macro is found. A
                    // key switched that way is missing from this run's macro summary.
                    if (keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_BRUST)
                    {
                        burstKeys.Add(Tuple.Create(keyMap.Key, keyMap.Priority));
                    }
                    if (keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_MACRO)
                    {
                        macroKeys.Add(Tuple.Create(keyMap.Key, keyMap.Priority));
                    }
                    if (keyMap.IsShow)
                    {
                        // Either branch leaves MapMacroKeyList as an empty collection, so icons
                        // from an earlier run are never added to again.
                        if (keyMap.MapMacroKeyList == null)
                        {
                            keyMap.MapMacroKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
                        if (keyMap.MapMacroKeyList.Count > 0)
                        {
                            keyMap.MapMacroKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
                        // For example, Key "LB" gives ShowRes
                        // "/Assets/Resources/product/{resName}/key/LB_off.svg". The same path is
                        // assigned again in both icon branches below.
                        string resource = $"/Assets/Resources/product/{this.resName}/key/{keyMap.Key}_off.svg";
                        keyMap.ShowRes = resource;
                        // A macro found for this key's KeyId takes over the key. It is resolved
                        // into the local macro form for the config's ReadGPCfgId, keeps the
                        // LocalMacroId of any macro already attached, and forces the key's MapType
                        // to macro.
                        LibCommon.Model.GamepadConfigBean.OneMacroBeanGP oneMacroBeanGP = this.FindMacro(keyMap.KeyId);
                        if (oneMacroBeanGP != null)
                        {
                            LibCommon.Model.GamepadConfigBean.OneMacroNewBean OneMacroNewAction = TorsaRa.Common.Utils.MacroUtils.ResolveGamepadMacroToLocalMacro(oneMacroBeanGP, selGameConfig.ReadGPCfgId, false);
                            if (keyMap.OneMacroNewAction != null)
                            {
                                OneMacroNewAction.LocalMacroId = keyMap.OneMacroNewAction.LocalMacroId;
                            }
                            keyMap.OneMacroNewAction = OneMacroNewAction;
                            keyMap.MapType = LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_MACRO;
                        }
                        // A macro with steps yields one icon per step, in step order and including
                        // repeats. Event types 2 and 3 use shared icons under common/mapkey, and
                        // every other step uses the product's own mapkey icons. A key with no
                        // macro skips this branch because of the ?. operator.
                        if (keyMap.OneMacroNewAction?.ListStep.Count > 0)
                        {
                            keyMap.MapMacroKeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
                            using (IEnumerator<LibCommon.Model.GamepadConfigBean.MacroNewActionBean> enumerator2 = keyMap.OneMacroNewAction.ListStep.GetEnumerator())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    LibCommon.Model.GamepadConfigBean.MacroNewActionBean item = enumerator2.Current;
                                    if (item.EventType == 2 || item.EventType == 3)
                                    {
                                        string commonRes = $"/Assets/Resources/product/common/mapkey/map_{item.KeyName}_off.svg";
                                        keyMap.MapMacroKeyList.Add(commonRes);
                                    }
                                    else
                                    {
                                        string productRes = $"/Assets/Resources/product/{this.resName}/mapkey/map_{item.KeyName}_off.svg";
                                        keyMap.MapMacroKeyList.Add(productRes);
                                    }
                                }
                            }
                            keyMap.ShowRes = $"/Assets/Resources/product/{this.resName}/key/{keyMap.Key}_off.svg";
                        }
                        // Keys without macro steps get exactly one icon for their mapping. Later
                        // checks overwrite mapKeyResources, so the last matching rule below wins.
                        if (keyMap.MapMacroKeyList.Count == 0)
                        {
                            string mapKeyResources = $"/Assets/Resources/product/{this.resName}/mapkey/map_{keyMap.MapKey}_off.svg";
                            keyMap.ShowRes = $"/Assets/Resources/product/{this.resName}/key/{keyMap.Key}_off.svg";
                            if (keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.GAMEPAD_COMBO || keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.GAMEPAD_KEY || keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_BRUST)
                            {
                                if (keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_BRUST)
                                {
                                    // A burst key whose MapData is not a known burst gamepad key
                                    // name is reset to its own KeyId. The comparison below then
                                    // treats that key as mapped to itself.
                                    if (!TorsaRa.Common.Utils.GamepadKey.BrustGamePadKeyNames.Contains(keyMap.MapData))
                                    {
                                        keyMap.MapData = keyMap.KeyId.ToString();
                                    }
                                }
                                // MapData is parsed as a number. A key mapped to itself (MapData
                                // "5", KeyId 5) keeps the product off icon, while MapData "7" on
                                // KeyId 5 switches to the shared on icon. Non-numeric MapData
                                // makes Convert.ToInt16 throw, which ends the whole conversion
                                // through the outer catch.
                                if (Convert.ToInt16(keyMap.MapData) != keyMap.KeyId)
                                {
                                    mapKeyResources = $"/Assets/Resources/product/common/mapkey/map_{keyMap.MapKey}_on.svg";
                                }
                            }
                            if (keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE || keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_COMBO)
                            {
                                mapKeyResources = $"/Assets/Resources/product/common/keymou/key/{keyMap.MapKey}_on.svg";
                            }
                            if (keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.KB_MOUSE_BRUST || keyMap.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.GAMEPAD_KEY)
                            {
                                byte offkeyId2 = byte.Parse(keyMap.MapData);
                                // When the burst or gamepad target is one of the extension key
                                // ids, its icon is replaced by the map_null image, with a separate
                                // image when App.lang is "zh". byte.Parse throws for non-numeric
                                // text or values outside 0 to 255.
                                if (ViewModels.GamePad.Config.KeyDetailViewModel.ExtkeyIds.Contains(offkeyId2))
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

                            // The icon list is bound, so the image is added on the UI thread.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                keyMap.MapMacroKeyList.Add(mapKeyResources);
                            }));
                        }
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Every owned, shown key goes into both lists in config order. Only
                            // MsExtKeyList is reordered afterwards.
                            this.MsExtKeyList.Add(keyMap);
                            this.CZExtKeyList.Add(keyMap);
                        }));
                    }
                }
                // MsExtKeyList is replaced by a new collection sorted by KeyId from highest to
                // lowest, so ids 12, 19, 18 become 19, 18, 12. CZExtKeyList keeps config order.
                var sortedMsExtKeyList = new System.Collections.ObjectModel.ObservableCollection<LibCommon.Model.GamepadConfigBean.KeyMappingBean>(
                    this.MsExtKeyList.OrderByDescending(x => x.KeyId));
                this.MsExtKeyList = sortedMsExtKeyList;
                // Summaries are ordered by Priority, lowest first, and OrderBy is stable, so equal
                // priorities keep config order. For ("LB",2) and ("RB",1) the result is "RB/LB";
                // with no entries it is an empty string.
                List<Tuple<string, int>> sortedKeys = mappedExtKeys.OrderBy(element => element.Item2).ToList();
                this.GamepadConfigInfo.KeyMapList = string.Join("/", from element in sortedKeys
                                                                     select element.Item1);
                sortedKeys = burstKeys.OrderBy(element => element.Item2).ToList();
                // Each button box is shown only when at least one owned key has that map type.
                this.IsShowBrustButtonBox = sortedKeys.Count > 0;
                this.GamepadConfigInfo.KeyBurstList = string.Join("/", from element in sortedKeys
                                                                       select element.Item1);
                sortedKeys = macroKeys.OrderBy(element => element.Item2).ToList();
                this.IsShowMacroButtonBox = sortedKeys.Count > 0;
                this.GamepadConfigInfo.KeyMacroList = string.Join("/", from element in sortedKeys
                                                                       select element.Item1);
                this.FrontKeys = this.FrontKeys.OrderByDescending(bean => bean.ListPriority).ToList();
                this.SideKeys = this.SideKeys.OrderByDescending(bean => bean.ListPriority).ToList();
                this.ExtKeys = this.ExtKeys.OrderByDescending(bean => bean.ListPriority).ToList();
                // The curve type integers are cast straight to JoystickCurveTypeEnum and rendered
                // as left/right text.
                TorsaRa.Common.Model.IndexModel.JoystickCurveTypeEnum joystickleftCurveType = (TorsaRa.Common.Model.IndexModel.JoystickCurveTypeEnum)config.JoyMapping.LeftJoystic.Curve.Type;
                TorsaRa.Common.Model.IndexModel.JoystickCurveTypeEnum joystickrightCurveType = (TorsaRa.Common.Model.IndexModel.JoystickCurveTypeEnum)config.JoyMapping.RightJoystic.Curve.Type;
                this.GamepadConfigInfo.JoystickCurve = TorsaRa.Common.Model.IndexModel.GamepadResConverter.ConvertCurveToString(joystickleftCurveType) + "/" + TorsaRa.Common.Model.IndexModel.GamepadResConverter.ConvertCurveToString(joystickrightCurveType);
                // Equal left and right dead zones are shown once, so 10 and 10 give "10", while 10
                // and 15 give "10/15".
                this.GamepadConfigInfo.JoystickDead = ((config.JoyMapping.LeftJoystic.Curve.Zero != config.JoyMapping.RightJoystic.Curve.Zero) ? (config.JoyMapping.LeftJoystic.Curve.Zero.ToString() + "/" + config.JoyMapping.RightJoystic.Curve.Zero.ToString()) : config.JoyMapping.LeftJoystic.Curve.Zero.ToString());
                this.GamepadConfigInfo.TriggerStatus = (config.TriggerMapping.MainSwitch ? TorsaRa.Assets.Localization.Language.StrResources.Open
                    : TorsaRa.Assets.Localization.Language.StrResources.Close);
                // LED and motor text depend on the device family. Failures here are logged and
                // sent through SendLogToServer, and conversion then continues, so the method can
                // still return true with these fields unset.
                try
                {
                    if (LibCommon.Utils.GamePadVersionUtils.IsF3Serial(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo)
                        || LibCommon.Utils.GamePadVersionUtils.IsF4Serial(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo))
                    {
                        // F3 and F4 take brightness from the new LED config's scale, and take the
                        // LED mode name from NewBasicViewModel when an instance exists and has a
                        // selection. The motor level is the raw left motor scale number.
                        this.GamepadConfigInfo.LedBright = config.Basic.NewLedConfig.Light_scale.ToString();
                        if (TorsaRa.ViewModels.GamePad.Config.NewBasicViewModel.getInstance() != null && TorsaRa.ViewModels.GamePad.Config.NewBasicViewModel.getInstance().SelLedMode != null)
                        {
                            this.GamepadConfigInfo.LedMode = TorsaRa.ViewModels.GamePad.Config.NewBasicViewModel.getInstance().SelLedMode.Name;
                        }
                        this.IsShowBasicTriggerBox = true;
                        this.GamepadConfigInfo.MotorLevel = config.Basic.Motor.LeftMotor.Scale.ToString();
                    }
                    else if (LibCommon.Utils.GamePadVersionUtils.IsK1Serial(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo))
                    {
                        // In the K1 branch and the fallback branch, brightness is filled only when
                        // CommonBasicViewModel has a selected LED mode. The motor level is the
                        // name of the BasicMotor entry whose Id equals the left motor scale, or
                        // null when none matches.
                        if (ViewModels.GamePad.Config.CommonBasicViewModel.getInstance().SelLedMode != null)
                        {
                            this.GamepadConfigInfo.LedMode = ViewModels.GamePad.Config.CommonBasicViewModel.getInstance().SelLedMode.Name;
                            this.GamepadConfigInfo.LedBright = config.Basic.Led.Light.ToString();
                        }
                        this.IsShowBasicTriggerBox = false;
                        int motortype2 = config.Basic.Motor.LeftMotor.Scale;
                        TorsaRa.Common.Model.UI.BasicMotorDto data2 = TorsaRa.Common.Constant.GamePadConfig.BasicMotor.TypeList.FirstOrDefault(x => x.Id == motortype2);
                        this.GamepadConfigInfo.MotorLevel = data2?.Name;
                    }
                    else if (LibCommon.Utils.GamePadVersionUtils.IsK2Serial(TorsaRa.Common.DataManager.UniqueData.SelFDGDeviceInfo))
                    {
                        // K2 reads the same values as F3 and F4 but leaves IsShowBasicTriggerBox
                        // at whatever value it already had.
                        this.GamepadConfigInfo.LedBright = config.Basic.NewLedConfig.Light_scale.ToString();
                        if (TorsaRa.ViewModels.GamePad.Config.NewBasicViewModel.getInstance() != null && TorsaRa.ViewModels.GamePad.Config.NewBasicViewModel.getInstance().SelLedMode != null)
                        {
                            this.GamepadConfigInfo.LedMode = TorsaRa.ViewModels.GamePad.Config.NewBasicViewModel.getInstance().SelLedMode.Name;
                        }
                        this.GamepadConfigInfo.MotorLevel = config.Basic.Motor.LeftMotor.Scale.ToString();
                    }
                    else
                    {
                        if (ViewModels.GamePad.Config.CommonBasicViewModel.getInstance().SelLedMode != null)
                        {
                            this.GamepadConfigInfo.LedMode = ViewModels.GamePad.Config.CommonBasicViewModel.getInstance().SelLedMode.Name;
                            this.GamepadConfigInfo.LedBright = config.Basic.Led.Light.ToString();
                        }
                        this.IsShowBasicTriggerBox = false;
                        int motortype = config.Basic.Motor.LeftMotor.Scale;
                        TorsaRa.Common.Model.UI.BasicMotorDto data = TorsaRa.Common.Constant.GamePadConfig.BasicMotor.TypeList.FirstOrDefault(x => x.Id == motortype);
                        this.GamepadConfigInfo.MotorLevel = data?.Name;
                    }
                }
                catch (Exception ex)
                {
                    Exception e = ex;
                    LibCommon.Utils.FLog.LogException(e);
                    TorsaRa.Common.Utils.ALiErrLogUtils.SendLogToServer(e);
                }
                // Joystick and motion UI data are set up only after the summaries are built. The
                // loading indicator is hidden and IsConverting cleared last, just before success
                // is reported.
                this.InitJSUIConfigData();
                this.InitMotionUIConfigData();
                LibCommon.Utils.FLog.d("ConvertConfig4 Base:【Finished】 Local");
                this.UpdateLoading(false);
                IsConverting = false;
                return true;
            }
            catch (Exception)
            {
                // Any other failure clears the flag so later calls are not locked out, then
                // rethrows with the original stack trace.
                IsConverting = false;
                throw;
            }
        }
    }
}
