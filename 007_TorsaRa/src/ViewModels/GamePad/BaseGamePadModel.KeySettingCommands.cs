/*
 * Holds the gamepad view model's key-setting commands, each built by Prism on first access and
 * bound to its Execute method. The main path is ExecuteSettingCommand. It turns key/mouse input
 * off, deep-copies the chosen KeyMappingBean into lastCurrentKeyMapping and opens KeyDetailView
 * modally. On confirm it takes the edited bean back, sends burst settings, enforces the macro
 * count and step limits, keeps SelGameConfig's macro list and offsets in step, and rebuilds the
 * key's icon list. On cancel it restores the snapshot instead, and it saves SelGameConfig through
 * _configManager only on confirm. Smaller commands open the function settings dialog, navigate to
 * the screen view, switch tabs, open links and step numeric settings down by one.
 */
using TorsaRa.Common.Constant;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad.Config;
using TorsaRa.Views.GamePad;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Enums;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;


namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Looks up the stored macro whose Btn equals keyId. It returns null when there is no
        /// selected game config, no Macro block, an empty macro list or no matching button, and the
        /// first match when several share the button.
        /// </summary>
        public OneMacroBeanGP FindMacro(int keyId)
        {
            if (SelGameConfig == null)
                return null;
            OneMacroBeanGP temp = null;
            if (SelGameConfig.Config.Macro != null)
            {
                if (SelGameConfig.Config.Macro.ListMacro.Count > 0)
                {
                    var oneMacros = SelGameConfig.Config.Macro.ListMacro;
                    temp = oneMacros.FirstOrDefault(t => t.Btn == keyId);
                }
            }
            return temp;
        }
        /// <summary>
        /// Created once on first access and reused after that, as are the other commands in this
        /// class.
        /// </summary>
        public DelegateCommand FuncSettingCommand => _FuncSettingCommand ?? (_FuncSettingCommand = new DelegateCommand(ExecuteFuncSettingCommand));
        void ExecuteFuncSettingCommand()
        {
            // The mask stays shown and both main-window toggle buttons stay cleared for as long as
            // the function settings dialog is open.
            MainWindowViewModel.GetInstance().IsShowMask = true;
            MainWindowViewModel.GetInstance().IsGamepadInfoButtonChecked = false;
            MainWindowViewModel.GetInstance().IsSofeWareButtonChecked = false;
            funcSettingView = new FuncSettingView();
            funcSettingView.Owner = Application.Current.MainWindow;
            funcSettingView.WindowStartupLocation = WindowStartupLocation.Manual;
            // Places the dialog at a fixed offset from the main window's top-left corner. For
            // example, a main window at Top 100 and Left 50 puts the dialog at 178 and 276.
            funcSettingView.Top = Application.Current.MainWindow.Top + 78;
            funcSettingView.Left = Application.Current.MainWindow.Left + 226;
            bool? ret = funcSettingView.ShowDialog();
            // ShowDialog blocks until the dialog closes, so the mask is removed only after the
            // user is done.
            MainWindowViewModel.GetInstance().IsShowMask = false;
        }

        public DelegateCommand ScreenSettingCmd => _ScreenSettingCmd ?? (_ScreenSettingCmd = new DelegateCommand(ExecuteScreenSettingCmd));
        void ExecuteScreenSettingCmd()
        {
            // With DInput the screen settings view is not opened. Instead a localized error is
            // shown, passing 2000 and false.
            if(UniqueData.IsDInput())
            {
                MainWindowViewModel.GetInstance().ShowError(Assets.Localization.Language.StrResources.UnSupportDInputScreenTip, 2000, false);
            }
            else
                MainWindowViewModel.GetInstance().NavigateTo(PrismManager.ScreenIndexView);
        }

        /// <summary>
        /// Receives the KeyMappingBean of the key the user clicked and runs the edit flow in
        /// ExecuteSettingCommand.
        /// </summary>
        public DelegateCommand<KeyMappingBean> SettingCommand => _SettingCommand ?? (_SettingCommand = new DelegateCommand<KeyMappingBean>(ExecuteSettingCommand));
        public KeyMappingBean CurrentKeyMapping
        {
            get { return currentKeyMapping; }
            set
            {
                // Assigning the same bean again raises no notifications.
                if(Equals(currentKeyMapping,value)) return;
                currentKeyMapping = value;
                // Also raises a change for SettingCommand, so bindings to that command re-evaluate
                // whenever the current key changes.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SettingCommand)));
                RaisePropertyChanged();
            }
        }
        void ExecuteSettingCommand(KeyMappingBean keyMaping)
        {
            // Input is turned off and IsOpenKeyEditWindows is set for the whole time the dialog is
            // open. Every exit below undoes both.
            Common.Services.Protocol.KeyMouService.SwitchStatus(false);
            MainWindowViewModel.GetInstance().IsShowMask = true;
            GlbConstant.IsOpenKeyEditWindows = true;
            // The deep copy is the pre-edit snapshot. Both the cancel path and the macro limit
            // rejections read or restore from it, so it must be taken before the dialog can change
            // the bean.
            lastCurrentKeyMapping = keyMaping.DeepCopy(keyMaping);
            CurrentKeyMapping = keyMaping;
            keyDetailView = new KeyDetailView(CurrentKeyMapping);
            keyDetailView.Owner = Application.Current.MainWindow;
            keyDetailView.WindowStartupLocation = WindowStartupLocation.Manual;
            keyDetailView.Top = Application.Current.MainWindow.Top;
            keyDetailView.Left = Application.Current.MainWindow.Left;
            // While the dialog is dragged, the main window is moved to the dialog's position, so
            // the two stay aligned. The dialog opens at the main window's own Top and Left.
            keyDetailView.LocationChanged += (sender, e) =>
            {
                Window mainWindow = Application.Current.MainWindow;
                mainWindow.Top = keyDetailView.Top;
                mainWindow.Left = keyDetailView.Left;
            };
            // The code below reads ret.Value, treating any result other than true as a cancel.
            bool? ret = keyDetailView.ShowDialog();
            
            MainWindowViewModel.GetInstance().IsShowMask = false;
            if (ret.Value)
            {
                // The edited result is read from KeyDetailView's static keyMappingBean, not from
                // the bean passed in. The Joy and KeyMou icon branches below also add to that same
                // object.
                CurrentKeyMapping = KeyDetailView.keyMappingBean;
                //连发
                KeyBurstModel burstModel = new KeyBurstModel();
                // On devices with global burst support, the key's Turbo value goes to the device
                // as its frequency. The trigger type is the chosen TurboType only when the key is
                // mapped as Turbo, and 0 otherwise.
                if (GamePadVersionUtils.IsGlbBurstSupport(UniqueData.SelFDGDeviceInfo))
                {
                    burstModel.KeyId = (byte)CurrentKeyMapping.KeyId;
                    burstModel.Frequence = (byte)CurrentKeyMapping.Turbo;
                    if (CurrentKeyMapping.MapType == KeyMapType.Turbo)
                    {
                        burstModel.TriggerType = (byte)CurrentKeyMapping.TurboType;
                    }
                    else
                    {
                        burstModel.TriggerType = 0;
                    }
                    KeyBurstService.SetKeyBurst(burstModel);
                }

                // Outside Turbo mode, FP-serial devices have TurboType reset to 0, and other
                // devices have the Turbo frequency reset to 0 instead.
                if (GamePadVersionUtils.IsFPSerial(UniqueData.SelFDGDeviceInfo))
                {
                    if(CurrentKeyMapping.MapType != KeyMapType.Turbo)
                    {
                        CurrentKeyMapping.TurboType = 0; 
                    }
                }
                else
                {
                    if (CurrentKeyMapping.MapType != KeyMapType.Turbo)
                    {
                        CurrentKeyMapping.Turbo = 0;
                    }
                }
                //宏步骤数上限
                if (CurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    // pos counts the stored macros bound to other keys, and sumOfStep adds up
                    // their steps. This key's own stored macro is left out, because the edit
                    // replaces it.
                    int sumOfStep = 0;
                    int pos = 0;
                    foreach (var item in SelGameConfig.Config.Macro.ListMacro)
                    {
                        if (item.Btn != CurrentKeyMapping.KeyId)
                        {
                            sumOfStep += item.ListStep.Count;
                            pos++;
                        }
                    }
                    // The new macro's steps count double. For example, other macros with 10 and 20
                    // steps plus a new 30-step macro give 10 + 20 + 60 = 90, which is then checked
                    // against MacMaxActionNum.
                    sumOfStep += CurrentKeyMapping.OneMacroNewAction.ListStep.Count * 2;
                    // Five or more macros on other keys means no slot is left for this one, so the
                    // edit is rejected.
                    if (pos >= 5)
                    {
                        if (lastCurrentKeyMapping.MapType == KeyMapType.Macro || CurrentKeyMapping.MapType == KeyMapType.Macro)
                        {
                            // Rejection turns the key into a plain binding to itself: its own key
                            // name and id, no macro action, and a single unmapped icon.
                            CurrentKeyMapping.MapType = KeyMapType.KeyBinding;
                            CurrentKeyMapping.MapKey = lastCurrentKeyMapping.Key;
                            CurrentKeyMapping.MapData = lastCurrentKeyMapping.KeyId.ToString();
                            CurrentKeyMapping.OneMacroNewAction = null;
                            CurrentKeyMapping.MapMacroKeyList.Clear();
                            string resData = "/Assets/Resources/product/K1Pirate/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_off.svg";
                            CurrentKeyMapping.MapMacroKeyList.Add(resData);
                        }
                        else
                        {
                            CurrentKeyMapping = lastCurrentKeyMapping;
                        }
                        OnApplyResult("False", Assets.Localization.Language.StrResources.ApplyConfig_Macro_error_content1);
                        // Returning here skips the config save at the end of the method.
                        Common.Services.Protocol.KeyMouService.SwitchStatus(true);
                        GlbConstant.IsOpenKeyEditWindows = false;
                        return;
                    }
                    // The same rejection applies when the weighted step total is over
                    // MacMaxActionNum, with the limit appended to the error message.
                    if (sumOfStep > GlbConstant.MacMaxActionNum)
                    {
                        if (lastCurrentKeyMapping.MapType == KeyMapType.Macro || CurrentKeyMapping.MapType == KeyMapType.Macro)
                        {
                            CurrentKeyMapping.MapType = KeyMapType.KeyBinding;
                            CurrentKeyMapping.MapKey = lastCurrentKeyMapping.Key;
                            CurrentKeyMapping.MapData = lastCurrentKeyMapping.KeyId.ToString();
                            CurrentKeyMapping.OneMacroNewAction = null;
                            CurrentKeyMapping.MapMacroKeyList.Clear();
                            string resData = "/Assets/Resources/product/K1Pirate/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_off.svg";
                            CurrentKeyMapping.MapMacroKeyList.Add(resData);
                        }
                        else
                        {
                            CurrentKeyMapping = lastCurrentKeyMapping;
                        }
                        OnApplyResult("False", Assets.Localization.Language.StrResources.ApplyConfig_Macro_error_content2 + GlbConstant.MacMaxActionNum.ToString());
                        // As with the count limit, nothing is saved on this early return.
                        Common.Services.Protocol.KeyMouService.SwitchStatus(true);
                        GlbConstant.IsOpenKeyEditWindows = false;
                        return;
                    }
                }

                // If the key held a macro before the edit, its stored macro is removed. When it is
                // still a macro, the Macro branch below adds a rebuilt copy, so the list keeps one
                // entry per key.
                if (lastCurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    if(CurrentKeyMapping.MapType != KeyMapType.Macro)
                    {
                        CurrentKeyMapping.OneMacroNewAction = null;
                    }
                    var curMapMacro = SelGameConfig.Config.Macro.ListMacro.FirstOrDefault(item => item.Btn == CurrentKeyMapping.KeyId);
                    if (curMapMacro != null)
                    {
                        SelGameConfig.Config.Macro.ListMacro.Remove(curMapMacro);
                    }
                }
                // True when the new type is Joy, KeyMou, KeyBinding or Turbo. Any of these
                // replaces a macro, so the icons are cleared and any stored macro on this key is
                // dropped.
                if (!(CurrentKeyMapping.MapType != KeyMapType.Joy
                    && CurrentKeyMapping.MapType != KeyMapType.KeyMou
                     && CurrentKeyMapping.MapType != KeyMapType.KeyBinding) || CurrentKeyMapping.MapType == KeyMapType.Turbo)
                {
                    if (CurrentKeyMapping.MapMacroKeyList != null)
                        CurrentKeyMapping.MapMacroKeyList?.Clear();
                    // Removing from the list inside the foreach is followed by break. Continuing
                    // to enumerate a List<T> after changing it would throw.
                    foreach (var g2 in SelGameConfig.Config.Macro?.ListMacro)
                    {
                        if (g2.Btn == CurrentKeyMapping.KeyId)
                        {
                            SelGameConfig.Config.Macro.ListMacro.Remove(g2);
                            break;
                        }
                    }
                    // Offsets are rebuilt only when their count no longer matches the macro count.
                    // For two or more macros this adds a leading 0 and then the step count of every
                    // macro but the last, so the result has one entry per macro.
                    if (SelGameConfig.Config.Macro.ListOffset?.Count != SelGameConfig.Config.Macro.ListMacro?.Count)
                    {
                        // For example, remaining macros with 4, 7 and 3 steps give offsets 0, 4
                        // and 7.
                        SelGameConfig.Config.Macro.ListOffset = new List<int>();
                        int sizeMac = SelGameConfig.Config.Macro?.ListMacro==null?0: SelGameConfig.Config.Macro.ListMacro.Count;
                        if(sizeMac>=1)
                        {
                            SelGameConfig.Config.Macro.ListOffset.Add(0);
                        }
                        if (sizeMac >= 2)
                        {
                            foreach (var g2 in SelGameConfig.Config.Macro?.ListMacro.Take(sizeMac - 1))
                            {
                                SelGameConfig.Config.Macro.ListOffset.Add(g2.ListStep.Count);
                            }
                        }
                        
                    }
                }
                if (CurrentKeyMapping.MapType == KeyMapType.Turbo || CurrentKeyMapping.MapType == KeyMapType.KeyBinding)
                {
                    // Starts from the product-specific off icon for the mapped key. A mapping to
                    // another key or to an extended key id then replaces it with a common icon.
                    string resDataOff = $"/Assets/Resources/product/{resName}/mapkey/map_" +
                                     $"{CurrentKeyMapping.MapKey}_off.svg";
                    byte curMapData = 0;
                    // If MapData is not a byte, the error is logged locally and sent to the
                    // server, and curMapData stays 0 for the checks below.
                    try
                    {
                        curMapData=byte.Parse(CurrentKeyMapping.MapData);
                    }
                    catch(Exception e)
                    {
                        FLog.LogException(e);
                        ALiErrLogUtils.SendLogToServer(e);
                    }
                    // A key whose parsed target differs from its own id is marked mapped. This
                    // only ever sets IsMap to true and never clears it.
                    if (CurrentKeyMapping.KeyId != curMapData)
                    {
                        CurrentKeyMapping.IsMap = true;
                    }
                    if (CurrentKeyMapping.IsMap)
                    {
                        resDataOff = "/Assets/Resources/product/common/mapkey/map_" + CurrentKeyMapping.MapKey + "_on.svg";
                    }
                    // Targets in KeyDetailViewModel.ExtkeyIds show the null icon, in its Chinese
                    // variant when the app language is "zh". This takes priority over the on and
                    // off icons.
                    if (KeyDetailViewModel.ExtkeyIds.Contains(curMapData))
                    {
                        if (App.lang == "zh")
                        {
                            resDataOff = "/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                        }
                        else
                        {
                            resDataOff = "/Assets/Resources/product/common/mapkey/map_null.svg";
                        }
                    }
                    CurrentKeyMapping.MapMacroKeyList.Add(resDataOff);
                }
                else if (CurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    // Makes sure a list exists before the new macro is appended.
                    if (SelGameConfig.Config.Macro?.ListMacro == null)
                    {
                        SelGameConfig.Config.Macro.ListMacro = new List<OneMacroBeanGP>();
                    }
                    // A macro is stored only if it has steps and at most four others remain, so
                    // the list tops out at five.
                    if (CurrentKeyMapping.OneMacroNewAction != null && CurrentKeyMapping.OneMacroNewAction.ListStep.Count > 0
                        && SelGameConfig.Config.Macro.ListMacro.Count <= 4)
                    {
                        OneMacroBeanGP oneMacro = MacroUtils.ConvertMacro(CurrentKeyMapping);
                        SelGameConfig.Config.Macro.ListMacro.Add(oneMacro);
                        SelGameConfig.Config.Macro.Nums = SelGameConfig.Config.Macro.ListMacro.Count;
                        // After the append, index points at the macro just before the new one. Its
                        // step count is used for the new offset entry.
                        int index = SelGameConfig.Config.Macro.Nums - 2;
                        // An offset list longer than the macro list is discarded. The step below
                        // then appends at most one entry.
                        if (SelGameConfig.Config.Macro.ListOffset.Count > SelGameConfig.Config.Macro.ListMacro.Count)
                        {
                            SelGameConfig.Config.Macro.ListOffset = new List<int>();
                        }
                        if (SelGameConfig.Config.Macro.ListOffset.Count < SelGameConfig.Config.Macro.ListMacro.Count)
                        {
                            if (SelGameConfig.Config.Macro.Nums == 1)
                            {
                                SelGameConfig.Config.Macro.ListOffset.Add(0);
                            }
                            else
                            {
                                // For example, if a single stored macro has 6 steps and a second
                                // is added, Nums is 2, index is 0, and 7 is appended, giving
                                // offsets 0 and 7.
                                SelGameConfig.Config.Macro.ListOffset.Add(SelGameConfig.Config.Macro.ListMacro[index].ListStep.Count + 1);
                            }
                        }
                    }

                    //如果没有编辑宏，则恢复设置中的按键宏选项
                    if (CurrentKeyMapping.OneMacroNewAction.ListStep.Count == 0)
                    {
                        CurrentKeyMapping.MapType = KeyMapType.KeyBinding;
                        CurrentKeyMapping.MapData = CurrentKeyMapping.KeyId.ToString();
                        CurrentKeyMapping.MapMacroKeyList.Clear();
                        string resDataOff = $"/Assets/Resources/product/{resName}/mapkey/map_" +
                                         $"{CurrentKeyMapping.MapKey}_off.svg";
                        CurrentKeyMapping.MapMacroKeyList.Add(resDataOff);

                    }
                }
                else if (CurrentKeyMapping.IsMap && CurrentKeyMapping.MapType == KeyMapType.Joy)
                {
                    var res = "/Assets/Resources/product/common/keymou/key/" + CurrentKeyMapping.MapKey + "_ON.svg";
                    // Joy and KeyMou mappings get the keymou "_ON" icon for the mapped key, but
                    // only when IsMap is set.
                    KeyDetailView.keyMappingBean.MapMacroKeyList.Add(res);
                }
                else if (CurrentKeyMapping.IsMap && CurrentKeyMapping.MapType == KeyMapType.KeyMou)
                {
                    var res = "/Assets/Resources/product/common/keymou/key/" + CurrentKeyMapping.MapKey + "_ON.svg";
                    KeyDetailView.keyMappingBean.MapMacroKeyList.Add(res);
                }
                if (CurrentKeyMapping.IsMap && CurrentKeyMapping.MapType == KeyMapType.Turbo)
                {
                    // A Turbo mapping whose MapKey or MapData is one of these seven names is reset
                    // to the key itself. Its MapData, MapKey, icon list and MapShowRes are all
                    // rebuilt from the gamepad key name for KeyId.
                    string[] mouseKeys = { "MCL", "MCR", "MCM", "MBC5", "MBC4", "MRU", "MRD" };
                    if (mouseKeys.Contains(CurrentKeyMapping.MapKey) || mouseKeys.Contains(CurrentKeyMapping.MapData))
                    {
                        CurrentKeyMapping.MapData = CurrentKeyMapping.KeyId.ToString();
                        CurrentKeyMapping.MapKey = GamepadKey.GetGamePadKeyName(CurrentKeyMapping.KeyId);
                        CurrentKeyMapping.MapMacroKeyList.Clear();

                        string resDataOff = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                        CurrentKeyMapping.MapMacroKeyList.Add(resDataOff);
                        CurrentKeyMapping.MapShowRes = resDataOff;
                    }
                }
            }
            else
            {
                // Cancel when the key was a macro: the type, icon list and shown icon are restored
                // from the snapshot, while MapData and MapKey stay as the dialog left them.
                if(lastCurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    CurrentKeyMapping.MapType = lastCurrentKeyMapping.MapType;
                    CurrentKeyMapping.MapMacroKeyList?.Clear();
                    // The bean now uses the snapshot's list object itself, not a copy of its
                    // entries.
                    CurrentKeyMapping.MapMacroKeyList = lastCurrentKeyMapping.MapMacroKeyList;
                    CurrentKeyMapping.MapShowRes = lastCurrentKeyMapping.MapShowRes;
                    if (GamePadVersionUtils.IsGlbBurstSupport(UniqueData.SelFDGDeviceInfo))
                    {
                        // On burst-capable devices, a former macro key that also had a nonzero
                        // TurboType is restored as Turbo. Its off icon is shown, and its stored
                        // macro and macro action are dropped.
                        if (lastCurrentKeyMapping.TurboType != 0 && lastCurrentKeyMapping.MapType == KeyMapType.Macro)
                        {
                            CurrentKeyMapping.MapType = KeyMapType.Turbo;
                            string resData = $"/Assets/Resources/product/{resName}/mapkey/map_{lastCurrentKeyMapping.MapKey}_off.svg";
                            CurrentKeyMapping.MapMacroKeyList?.Clear();
                            CurrentKeyMapping.MapMacroKeyList.Add(resData);
                            var curMapMacro = SelGameConfig.Config.Macro.ListMacro.FirstOrDefault(item => item.Btn == CurrentKeyMapping.KeyId);
                            if (curMapMacro != null)
                            {
                                SelGameConfig.Config.Macro.ListMacro.Remove(curMapMacro);
                            }
                            CurrentKeyMapping.OneMacroNewAction = null;
                        }
                    }
                }
                else
                {
                    // Cancel for any other former type: every mapping field the dialog may have
                    // changed is copied back from the snapshot, and the icon is derived again from
                    // those restored values.
                    CurrentKeyMapping.MapType = lastCurrentKeyMapping.MapType;
                    CurrentKeyMapping.MapData = lastCurrentKeyMapping.MapData;
                    CurrentKeyMapping.MapKey = lastCurrentKeyMapping.MapKey;
                    CurrentKeyMapping.IsMap = lastCurrentKeyMapping.IsMap;
                    CurrentKeyMapping.Turbo= lastCurrentKeyMapping.Turbo;
                    CurrentKeyMapping.TurboType = lastCurrentKeyMapping.TurboType;
                    string resDataOff = "/Assets/Resources/product/common/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_off.svg";
                    // KeyMou and Joy use the keymou "_on" icon, Binding and Turbo use the mapkey
                    // "_on" icon only when mapped, and any other type keeps the common off icon.
                    if (lastCurrentKeyMapping.MapType == KeyMapType.KeyMou || lastCurrentKeyMapping.MapType == KeyMapType.Joy)
                    {
                        resDataOff = "/Assets/Resources/product/common/keymou/key/" + lastCurrentKeyMapping.MapKey + "_on.svg";
                    }
                    else if (lastCurrentKeyMapping.MapType == KeyMapType.KeyBinding || lastCurrentKeyMapping.MapType == KeyMapType.Turbo)
                    {
                        if (lastCurrentKeyMapping.IsMap)
                        {
                            resDataOff = "/Assets/Resources/product/common/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_on.svg";
                        }

                        // An extended key id, or a MapData that does not parse as a byte, shows
                        // the localized null icon.
                        try
                        {
                            byte mapped = byte.Parse(lastCurrentKeyMapping.MapData);
                            if (KeyDetailViewModel.ExtkeyIds.Contains(mapped))
                            {
                                if (App.lang == "zh")
                                {
                                    resDataOff = "/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                                }
                                else
                                {
                                    resDataOff = "/Assets/Resources/product/common/mapkey/map_null.svg";
                                }
                            }
                        }
                        catch (Exception) 
                        {
                            if (App.lang == "zh")
                            {
                                resDataOff = "/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                            }
                            else
                            {
                                resDataOff = "/Assets/Resources/product/common/mapkey/map_null.svg";
                            }
                        }
                    }
                    // Afterwards the icon list holds exactly the one derived icon, and MapShowRes
                    // matches it.
                    CurrentKeyMapping.MapMacroKeyList?.Clear();
                    CurrentKeyMapping.MapMacroKeyList.Add(resDataOff);
                    CurrentKeyMapping.MapShowRes = resDataOff;
                }
             
            }
            // Key/mouse input was switched off when the dialog opened. It is switched back on here
            // on both the confirm and the cancel path, and before the macro limit returns above.
            Common.Services.Protocol.KeyMouService.SwitchStatus(true);
            GlbConstant.IsOpenKeyEditWindows = false;
            // Only a confirmed edit is saved. On cancel the restored values stay in memory
            // unsaved, and the macro limit rejections returned earlier without saving.
            if (ret.Value)
               _configManager?.UpdateConfig(SelGameConfig);
        }

        /// <summary>
        /// Only the exact string "True" shows the success notification, and any other value shows
        /// the error. The callers in this class always pass "False" with a localized message.
        /// </summary>
        public void OnApplyResult(string result,string msg="失败！")
        {
            if (result == "True")
            {
                NotificationHelper.ShowWinSuccess(Assets.Localization.Language.StrResources.ApplyConfig_Macro_success_title, msg);
            }
            else
            {
                NotificationHelper.ShowWinError(Assets.Localization.Language.StrResources.ApplyConfig_Macro_error_title1, msg);
            }
        }

        public DelegateCommand<string> GoNavTabCommand => _GoNavTabCommand ?? (_GoNavTabCommand = new DelegateCommand<string>(ExecuteGoNavTabCommand));

        /// <summary>
        /// param must be an integer string, because int.Parse throws on anything else.
        /// </summary>
        void ExecuteGoNavTabCommand(string param)
        {
            SelectedMainTabIndex = int.Parse(param);
        }

        public DelegateCommand<string> ImageClickCommand => _ImageClickCommand ?? (_ImageClickCommand = new DelegateCommand<string>(ExecuteImageClickCommand));

        /// <summary>
        /// The command parameter is passed unchanged as the link to open in the browser.
        /// </summary>
        void ExecuteImageClickCommand(string link)
        {
            LibCommon.Utils.Link.OpenInBrowser(link);
        }

        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));
        /// <summary>
        /// Steps the setting chosen by param down by one, each with its own lower bound. Values
        /// "2", "3", "4" and unknown values change nothing. SelGameConfig is saved after every
        /// call, whichever branch ran.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            if (param == "0")
            {
                // Scale stops at 1, while Filter, the zero values and the motion settings below
                // stop at 0.
                if (Scale > 1)
                {
                    Scale -= 1;
                }
            }
            else if (param == "1")
            {
                if (Filter > 0)
                {
                    Filter -= 1;
                }
            }
            else if(param == "2" || param=="3" || param=="4")
            {

            }
            else if (param == "5")
            {
                if (ZeroValueL > 0)
                {
                    ZeroValueL -= 1;
                }
            }
            else if (param == "6")
            {
                if (ZeroValueR > 0)
                {
                    ZeroValueR -= 1;
                }
            }
            else if (param == "7")
            {
                if(MotionSensity>0)
                {
                    MotionSensity -= 1;
                }
            }
            else if (param == "8")
            {
                if(MotionZeroValue > 0)
                {
                    MotionZeroValue -= 1;
                }
            }
            else if (param == "9")
            {
                if(MotionSensityX > 1)
                {
                    // The float in the config is lowered and rounded to two decimals, and the int
                    // property takes its truncated value. For example, 3.45 becomes 2.45 and
                    // MotionSensityX becomes 2. This runs only while the int property is above 1.
                    SelGameConfig.Config.MotionMapping.SensX = (float)(Math.Round(SelGameConfig.Config.MotionMapping.SensX - 1f,2));
                    MotionSensityX = (int)(SelGameConfig.Config.MotionMapping.SensX);
                }
            }
            else if (param == "10")
            {
                if(MotionSensityY > 1)
                {
                    SelGameConfig.Config.MotionMapping.SensY = (float)(Math.Round(SelGameConfig.Config.MotionMapping.SensY - 1f,2));
                    MotionSensityY = (int)(SelGameConfig.Config.MotionMapping.SensY);
                }
            }
            else if (param == "20")
            {
                // Joystick values drop by one and are clamped at 0, so the stored dead zone or
                // sensitivity never goes negative. The result is then written into that stick's
                // config.
                JoyDeadZoneL -= 1;
                JoyDeadZoneL = Math.Max(0, JoyDeadZoneL);

                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone = JoyDeadZoneL;
            }
            else if (param == "21")
            {
                JoySensXL -= 1;
                JoySensXL = Math.Max(0, JoySensXL);

                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX = JoySensXL;
            }
            else if (param == "22")
            {
                JoySensYL -= 1;
                JoySensYL = Math.Max(0, JoySensYL);

                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY = JoySensYL;
            }
            else if (param == "30")
            {
                JoyDeadZoneR -= 1;
                JoyDeadZoneR = Math.Max(0, JoyDeadZoneR);

                SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone = JoyDeadZoneR;
            }
            else if (param == "31")
            {
                JoySensXR -= 1;
                JoySensXR = Math.Max(0, JoySensXR);

                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX = JoySensXR;
            }
            else if (param == "32")
            {
                JoySensYR -= 1;
                JoySensYR = Math.Max(0, JoySensYR);

                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY = JoySensYR;
            }

            // Runs for every parameter, including those that changed nothing.
            _configManager?.UpdateConfig(SelGameConfig);
        }

        /// <summary>
        /// Created once on first access and bound to ExecuteAddCommand, with the parameter passed
        /// as a string.
        /// </summary>
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

    }
}
