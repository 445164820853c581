/*
 * Part of the gamepad switch view model that holds the key-setting commands. The central flow is
 * ExecuteSettingCommand. It takes a deep-copy snapshot of the chosen KeyMappingBean and opens the
 * modal KeyDetailView. On confirm it normalises the turbo fields, enforces the macro count and
 * step limits, updates the macro list and its offsets in SelGameConfig, and picks the preview
 * image. On cancel it writes the snapshot values back. The key/mouse service is paused during
 * editing and resumed afterwards, and the config is persisted through _configManager only when the
 * dialog was confirmed. The remaining commands open a function-setting dialog, navigate to the
 * screen view, switch tabs, open links, and step tuning values down with lower bounds before
 * persisting.
 */
using TorsaRa.Assets.Localization.Language;

using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;

using TorsaRa.Common.Extensions;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using TorsaRa.Views.GamePad;
using TorsaRa.Views.GamePad.SwitchConfig;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;

using LibCommon.Utils;

using Prism.Commands;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TorsaRa.Common.Database;
using Application = System.Windows.Application;

using System;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseSwitchModel : NavigationViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Returns the first macro whose Btn equals keyId, or null when no game config is selected
        /// or the macro list is empty; when several macros share a button only the first is
        /// returned.
        /// </summary>
        public OneMacroBeanGP FindMacro(int keyId)
        {
            if (SelGameConfig == null)
                return null;
            OneMacroBeanGP oneMacro = null;
            if (SelGameConfig.Config.Macro != null && SelGameConfig.Config.Macro.ListMacro.Count > 0)
            {
                oneMacro = SelGameConfig.Config.Macro.ListMacro.FirstOrDefault(t => t.Btn == keyId);
            }
            return oneMacro;
        }

        /// <summary>
        /// Built lazily on first access and then reused, so bindings always see the same command
        /// instance; the other commands below follow the same pattern.
        /// </summary>
        public DelegateCommand FuncSettingCommand =>
           _FuncSettingCommand ?? (_FuncSettingCommand = new DelegateCommand(ExecuteFuncSettingCommand));
        private void ExecuteFuncSettingCommand()
        {
            // The mask is raised before the modal dialog and lowered after ShowDialog returns, and
            // both navigation toggle buttons are unchecked so neither stays highlighted behind the
            // dialog.
            MainWindowViewModel.GetInstance().IsShowMask = true;
            MainWindowViewModel.GetInstance().IsGamepadInfoButtonChecked = false;
            MainWindowViewModel.GetInstance().IsSofeWareButtonChecked = false;
            // 弹出窗口
            funcSettingView = new FuncSettingView();
            funcSettingView.Owner = Application.Current.MainWindow;
            funcSettingView.WindowStartupLocation = WindowStartupLocation.Manual;
            // Manual startup location lets the dialog sit at a fixed offset from the main window's
            // top-left corner.
            funcSettingView.Top = Application.Current.MainWindow.Top + 78;
            funcSettingView.Left = Application.Current.MainWindow.Left + 226;
            // ShowDialog blocks here until the dialog closes, so the mask reset on the next line
            // runs only after the user is done.
            bool? _result = funcSettingView.ShowDialog();
            MainWindowViewModel.GetInstance().IsShowMask = false;
        }

        public DelegateCommand ScreenSettingCmd =>
           _ScreenSettingCmd ?? (_ScreenSettingCmd = new DelegateCommand(ExecuteScreenSettingCmd));

        private void ExecuteScreenSettingCmd()
        {
            // DirectInput devices get an error notice instead of navigation; every other device
            // goes to the screen index view.
            if (UniqueData.IsDInput())
            {
                MainWindowViewModel.GetInstance().ShowError(StrResources.UnSupportDInputScreenTip, 2000);
            }
            else
                MainWindowViewModel.GetInstance().NavigateTo(PrismManager.ScreenIndexView);
        }

        public DelegateCommand<KeyMappingBean> SettingCommand =>
          _SettingCommand ?? (_SettingCommand = new DelegateCommand<KeyMappingBean>(ExecuteSettingCommand));
        public KeyMappingBean CurrentKeyMapping
        {
            get
            {
                return currentKeyMapping;
            }
            set
            {
                // Skipping equal values avoids raising change notifications when nothing changed;
                // the setter also notifies SettingCommand so bindings that depend on it
                // re-evaluate.
                if (Equals(currentKeyMapping, value)) return;
                currentKeyMapping = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SettingCommand)));
                RaisePropertyChanged(nameof(CurrentKeyMapping));
            }
        }

        /// <summary>
        /// 设置键位
        /// </summary>
        /// <param name="keyMaping"></param>
        private void ExecuteSettingCommand(KeyMappingBean keyMaping)
        {
            // Keyboard/mouse handling is switched off while the editor is open; the two early
            // returns below and the end of the method each switch it back on and clear
            // IsOpenKeyEditWindows.
            KeyMouService.SwitchStatus(false);
            // 进入编辑状态
            MainWindowViewModel.GetInstance().IsShowMask = true;
            GlbConstant.IsOpenKeyEditWindows = true;

            // The deep copy is the only record of the pre-edit state: the cancel branch and the
            // macro-limit rejections read from it to put fields back on CurrentKeyMapping.
            lastCurrentKeyMapping = keyMaping.DeepCopy<KeyMappingBean>(keyMaping);
            CurrentKeyMapping = keyMaping;
            keyDetailView = new KeyDetailView(CurrentKeyMapping);
            keyDetailView.Owner = Application.Current.MainWindow;
            keyDetailView.WindowStartupLocation = WindowStartupLocation.Manual;
            keyDetailView.Top = Application.Current.MainWindow.Top;
            keyDetailView.Left = Application.Current.MainWindow.Left;
            // Moving the editor drags the main window along with it, keeping both windows aligned
            // at the same top-left position.
            keyDetailView.LocationChanged += (sender, e) =>
            {
                Window win = Application.Current.MainWindow;
                win.Top = keyDetailView.Top;
                win.Left = keyDetailView.Left;
            };
            bool? _result = keyDetailView.ShowDialog();
            MainWindowViewModel.GetInstance().IsShowMask = false;
            // A true result means the user confirmed; every other outcome takes the restore branch
            // at the bottom.
            if (_result.Value)
            {

                // The confirmed mapping is read from the editor's static keyMappingBean field
                // rather than from the constructor argument.
                CurrentKeyMapping = KeyDetailView.keyMappingBean;
                KeyBurstModel info = new KeyBurstModel();
                // Turbo is sent to the device only when it supports global burst; the trigger type
                // is non-zero only for Turbo mappings, so other types send turbo with trigger type
                // 0.
                if (GamePadVersionUtils.IsGlbBurstSupport(UniqueData.SelFDGDeviceInfo))
                {
                    // Key id, turbo frequency and trigger type are narrowed to bytes for the
                    // device message.
                    info.KeyId = (byte)CurrentKeyMapping.KeyId;
                    info.Frequence = (byte)CurrentKeyMapping.Turbo;
                    if (CurrentKeyMapping.MapType == KeyMapType.Turbo)
                    {
                        info.TriggerType = (byte)CurrentKeyMapping.TurboType;
                    }
                    else
                    {
                        info.TriggerType = 0;
                    }
                    KeyBurstService.SetKeyBurst(info);
                }
                // FP-series devices keep Turbo and drop only TurboType for non-turbo mappings;
                // other devices drop Turbo itself.
                if (GamePadVersionUtils.IsFPSerial(UniqueData.SelFDGDeviceInfo))
                {
                    if (!(CurrentKeyMapping.MapType == KeyMapType.Turbo))
                    {
                        CurrentKeyMapping.TurboType = 0;
                    }
                }
                else
                {
                    if (!(CurrentKeyMapping.MapType == KeyMapType.Turbo))
                    {
                        CurrentKeyMapping.Turbo = 0;
                    }
                }

                // Macro limits are checked before anything is stored. num adds the step counts of
                // macros on other keys plus twice the new macro's steps, and numKey counts those
                // other macros. Example: other macros of 4, 6 and 10 steps and a new 5-step macro
                // give numKey 3 and num 4+6+10+5*2 = 30, which is then compared with
                // MacMaxActionNum.
                if (CurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    int num = 0;
                    int numKey = 0;
                    foreach (var item in SelGameConfig.Config.Macro.ListMacro)
                    {
                        if (item.Btn != CurrentKeyMapping.KeyId)
                        {
                            num = num + item.ListStep.Count;
                            numKey = numKey + 1;
                        }

                    }
                    num = num + CurrentKeyMapping.OneMacroNewAction.ListStep.Count * 2;

                    // Five or more macros already held by other keys reject the new one.
                    if (numKey >= 5)
                    {
                        // On rejection the key falls back to a plain mapping onto itself. The
                        // macro action is dropped, and the image list is reset to the off image
                        // built from the snapshot's MapKey.
                        if (lastCurrentKeyMapping.MapType == KeyMapType.Macro || CurrentKeyMapping.MapType == KeyMapType.Macro)
                        {
                            CurrentKeyMapping.MapType = KeyMapType.Key;
                            CurrentKeyMapping.MapKey = lastCurrentKeyMapping.Key;
                            CurrentKeyMapping.MapData = lastCurrentKeyMapping.KeyId.ToString();

                            CurrentKeyMapping.OneMacroNewAction = null;
                            CurrentKeyMapping.MapMacroKeyList.Clear();
                            string resImg = "/Assets/Resources/product/K1Pirate/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_off.svg";
                            CurrentKeyMapping.MapMacroKeyList.Add(resImg);
                        }
                        else
                        {
                            CurrentKeyMapping = lastCurrentKeyMapping;
                        }
                        OnApplyResult("False", StrResources.ApplyConfig_Macro_error_content1);
                        KeyMouService.SwitchStatus(true);
                        GlbConstant.IsOpenKeyEditWindows = false;
                        return;
                    }
                    // A step total over the limit is rejected the same way; the error text appends
                    // the limit value.
                    if (num > GlbConstant.MacMaxActionNum)
                    {
                        if (lastCurrentKeyMapping.MapType == KeyMapType.Macro || CurrentKeyMapping.MapType == KeyMapType.Macro)
                        {
                            CurrentKeyMapping.MapType = KeyMapType.Key;
                            CurrentKeyMapping.MapKey = lastCurrentKeyMapping.Key;
                            CurrentKeyMapping.MapData = lastCurrentKeyMapping.KeyId.ToString();

                            CurrentKeyMapping.OneMacroNewAction = null;
                            CurrentKeyMapping.MapMacroKeyList.Clear();
                            string resImg = "/Assets/Resources/product/K1Pirate/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_off.svg";
                            CurrentKeyMapping.MapMacroKeyList.Add(resImg);
                        }
                        else
                        {
                            CurrentKeyMapping = lastCurrentKeyMapping;
                        }
                        OnApplyResult("False", StrResources.ApplyConfig_Macro_error_content2 + GlbConstant.MacMaxActionNum);
                        KeyMouService.SwitchStatus(true);
                        GlbConstant.IsOpenKeyEditWindows = false;
                        return;
                    }


                }


                // A key that held a macro before editing has its stored macro removed, so
                // re-adding the edited macro below does not leave a second entry for the same
                // button.
                if (lastCurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    if (!(CurrentKeyMapping.MapType == KeyMapType.Macro))
                    {
                        CurrentKeyMapping.OneMacroNewAction = null;
                    }
                    // 如果之前是宏，那么移除宏列表中存储的宏信息，再添加
                    OneMacroBeanGP findMacro = SelGameConfig.Config.Macro.ListMacro.FirstOrDefault(item => item.Btn == CurrentKeyMapping.KeyId);
                    if (findMacro != null)
                    {
                        SelGameConfig.Config.Macro.ListMacro.Remove(findMacro);
                    }
                }

                // Non-macro types may not keep a macro, so their image list is emptied and any
                // macro stored for this key is removed.
                if (CurrentKeyMapping.MapType == KeyMapType.Key || CurrentKeyMapping.MapType == KeyMapType.Mouse || CurrentKeyMapping.MapType == KeyMapType.KeyMou || CurrentKeyMapping.MapType == KeyMapType.Turbo)
                {
                    // 如果当前宏列表中存在相同编号的键位信息，那么移除
                    if (CurrentKeyMapping.MapMacroKeyList != null)
                        CurrentKeyMapping.MapMacroKeyList?.Clear();
                    // Only the first matching macro is removed, and the loop breaks immediately
                    // because continuing to enumerate a List after Remove would throw.
                    foreach (var item in SelGameConfig.Config.Macro?.ListMacro)
                    {
                        if (item.Btn == CurrentKeyMapping.KeyId)
                        {
                            SelGameConfig.Config.Macro.ListMacro.Remove(item);
                            break;
                        }
                    }
                    // Offsets are rebuilt only when their count no longer matches the macro count.
                    // Example: two macros of 3 and 5 steps give [0, 3]; one macro gives [0];
                    // none gives an empty list.
                    if (SelGameConfig.Config.Macro.ListOffset?.Count != SelGameConfig.Config.Macro.ListMacro?.Count)
                    {
                        // Each offset after the first 0 is the step count of the preceding macro
                        // alone, not a running total; the last macro's count is never used.
                        SelGameConfig.Config.Macro.ListOffset = new List<int>();
                        var macroNum = SelGameConfig.Config.Macro.ListMacro?.Count ?? 0;
                        if (macroNum >= 1)
                        {
                            SelGameConfig.Config.Macro.ListOffset.Add(0);
                        }
                        if (macroNum >= 2)
                        {
                            foreach (var item in SelGameConfig.Config.Macro?.ListMacro.Take(macroNum - 1))
                            {
                                SelGameConfig.Config.Macro.ListOffset.Add(item.ListStep.Count);
                            }
                        }

                    }

                }

                if (CurrentKeyMapping.MapType == KeyMapType.Turbo || CurrentKeyMapping.MapType == KeyMapType.Key)
                {
                    // The default preview is the device-specific off image; the steps below may
                    // override it.
                    string resImg = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                    byte mapKeyId = 0;
                    try
                    {
                        // A MapData value that is not a number from 0 to 255 is logged locally and
                        // remotely, and mapKeyId stays 0.
                        mapKeyId = byte.Parse(CurrentKeyMapping.MapData);
                    }
                    catch (Exception ex)
                    {
                        FLog.LogException(ex);
                        ALiErrLogUtils.SendLogToServer(ex);
                    }
                    // A key sent to a different key id counts as remapped and switches to the
                    // common on image. Example: KeyId 3 with MapData "7" gives mapKeyId 7, so
                    // IsMap becomes true.
                    if (CurrentKeyMapping.KeyId != mapKeyId)
                    {
                        CurrentKeyMapping.IsMap = true;
                    }
                    if (CurrentKeyMapping.IsMap)
                    {
                        resImg = "/Assets/Resources/product/common/mapkey/map_" + CurrentKeyMapping.MapKey + "_on.svg";
                    }
                    // Targets listed in ExtkeyIds override any earlier choice with the null image,
                    // in its Chinese variant when App.lang is "zh".
                    if (KeyDetailViewModel.ExtkeyIds.Contains(mapKeyId))
                    {
                        if (App.lang == "zh")
                        {
                            resImg = $"/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                        }
                        else
                        {
                            resImg = $"/Assets/Resources/product/common/mapkey/map_null.svg";
                        }
                    }
                    CurrentKeyMapping.MapMacroKeyList.Add(resImg);
                }
                else if (CurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    // A missing macro list is created before the new macro is appended.
                    if (SelGameConfig.Config.Macro?.ListMacro == null)
                    {
                        SelGameConfig.Config.Macro.ListMacro = new List<OneMacroBeanGP>();
                    }
                    // Only a non-empty macro is stored, and only while at most four entries exist,
                    // so this path never grows the list beyond five. Nums is kept equal to the
                    // list count.
                    if (CurrentKeyMapping.OneMacroNewAction != null && CurrentKeyMapping.OneMacroNewAction.ListStep.Count > 0 && SelGameConfig.Config.Macro.ListMacro.Count <= 4)
                    {
                        OneMacroBeanGP tempMacro = MacroUtils.ConvertMacro(CurrentKeyMapping);
                        SelGameConfig.Config.Macro.ListMacro.Add(tempMacro);
                        SelGameConfig.Config.Macro.Nums = SelGameConfig.Config.Macro.ListMacro.Count;
                        int index = SelGameConfig.Config.Macro.Nums - 2;
                        // Offsets are discarded when they outnumber the macros. When they are
                        // fewer, one is appended: 0 for the first macro, otherwise the previous
                        // macro's step count plus one. Example: an existing 6-step macro plus the
                        // new one gives Nums 2, index 0 and an offset of 7.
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
                                SelGameConfig.Config.Macro.ListOffset.Add(SelGameConfig.Config.Macro.ListMacro[index].ListStep.Count + 1);
                            }
                        }

                    }

                    // An emptied macro turns the key back into a plain mapping onto itself, shown
                    // with its off image.
                    if (CurrentKeyMapping.OneMacroNewAction.ListStep.Count == 0)
                    {
                        CurrentKeyMapping.MapType = KeyMapType.Key;
                        CurrentKeyMapping.MapData = CurrentKeyMapping.KeyId.ToString();
                        CurrentKeyMapping.MapMacroKeyList.Clear();
                        string resImg = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                        CurrentKeyMapping.MapMacroKeyList.Add(resImg);
                    }
                }
                else if (CurrentKeyMapping.IsMap && CurrentKeyMapping.MapType == KeyMapType.Mouse)
                {
                    // Remapped mouse and key-mouse targets use the keymou folder's on image,
                    // appended to the editor's static mapping list.
                    string resImg = "/Assets/Resources/product/common/keymou/key/" + CurrentKeyMapping.MapKey + "_ON.svg";
                    KeyDetailView.keyMappingBean.MapMacroKeyList.Add(resImg);


                }
                else if (CurrentKeyMapping.IsMap && CurrentKeyMapping.MapType == KeyMapType.KeyMou)
                {
                    string resImg = "/Assets/Resources/product/common/keymou/key/" + CurrentKeyMapping.MapKey + "_ON.svg";
                    KeyDetailView.keyMappingBean.MapMacroKeyList.Add(resImg);
                }
                if (CurrentKeyMapping.IsMap && CurrentKeyMapping.MapType == KeyMapType.Turbo)
                {
                    // These mapped keys cannot stay on a Turbo mapping; the key is reset to itself
                    // with its default image.
                    List<string> listMap = new List<string>() { "MCL", "MCR", "MCM", "MBC5", "MBC4", "MRU", "MRD" };
                    // The check runs on both MapKey and MapData, so the key is reset if either one
                    // names a listed target; the key name comes from GamepadKey for the key id.
                    if (listMap.Contains(CurrentKeyMapping.MapKey) || listMap.Contains(CurrentKeyMapping.MapData))
                    {
                        CurrentKeyMapping.MapData = CurrentKeyMapping.KeyId.ToString();
                        CurrentKeyMapping.MapKey = GamepadKey.GetGamePadKeyName(CurrentKeyMapping.KeyId);
                        CurrentKeyMapping.MapMacroKeyList.Clear();
                        string resImg = $"/Assets/Resources/product/{resName}/mapkey/map_{CurrentKeyMapping.MapKey}_off.svg";
                        CurrentKeyMapping.MapMacroKeyList.Add(resImg);
                        CurrentKeyMapping.MapShowRes = resImg;
                    }
                }
            }
            else
            {
                // 没有确认修改
                if (lastCurrentKeyMapping.MapType == KeyMapType.Macro)
                {
                    // The previous macro state comes back by taking the snapshot's image list
                    // object itself, after the current list has been cleared.
                    CurrentKeyMapping.MapType = lastCurrentKeyMapping.MapType;
                    CurrentKeyMapping.MapMacroKeyList?.Clear();
                    CurrentKeyMapping.MapMacroKeyList = lastCurrentKeyMapping.MapMacroKeyList;
                    CurrentKeyMapping.MapShowRes = lastCurrentKeyMapping.MapShowRes;
                    if (GamePadVersionUtils.IsGlbBurstSupport(UniqueData.SelFDGDeviceInfo))
                    {
                        // 如果取消后，还原的连发模式为宏连发
                        if (lastCurrentKeyMapping.TurboType != 0 && lastCurrentKeyMapping.MapType == KeyMapType.Macro)
                        {
                            // The macro burst case is restored as a Turbo mapping with its off
                            // image, and any macro stored for this key is dropped along with the
                            // pending macro action.
                            CurrentKeyMapping.MapType = KeyMapType.Turbo;
                            string resImg = $"/Assets/Resources/product/{resName}/mapkey/map_{lastCurrentKeyMapping.MapKey}_off.svg";
                            CurrentKeyMapping.MapMacroKeyList?.Clear();
                            CurrentKeyMapping.MapMacroKeyList.Add(resImg);

                            OneMacroBeanGP findMacro = SelGameConfig.Config.Macro.ListMacro.FirstOrDefault(item => item.Btn == CurrentKeyMapping.KeyId);
                            if (findMacro != null)
                            {
                                SelGameConfig.Config.Macro.ListMacro.Remove(findMacro);
                            }
                            CurrentKeyMapping.OneMacroNewAction = null;
                        }
                    }
                }
                else
                {
                    // For non-macro mappings the six edited fields are copied back from the
                    // snapshot and the preview image is rebuilt from them.
                    CurrentKeyMapping.MapType = lastCurrentKeyMapping.MapType;
                    CurrentKeyMapping.MapData = lastCurrentKeyMapping.MapData;
                    CurrentKeyMapping.MapKey = lastCurrentKeyMapping.MapKey;
                    CurrentKeyMapping.IsMap = lastCurrentKeyMapping.IsMap;
                    CurrentKeyMapping.Turbo = lastCurrentKeyMapping.Turbo;
                    CurrentKeyMapping.TurboType = lastCurrentKeyMapping.TurboType;
                    string resImg = "/Assets/Resources/product/common/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_off.svg";
                    // Mouse and key-mouse mappings use the keymou on image; key and turbo mappings
                    // use the on image only when remapped.
                    if (lastCurrentKeyMapping.MapType == KeyMapType.Mouse || lastCurrentKeyMapping.MapType == KeyMapType.KeyMou)
                    {
                        resImg = "/Assets/Resources/product/common/keymou/key/" + lastCurrentKeyMapping.MapKey + "_on.svg";
                    }
                    else if (lastCurrentKeyMapping.MapType == KeyMapType.Key || lastCurrentKeyMapping.MapType == KeyMapType.Turbo)
                    {
                        if (lastCurrentKeyMapping.IsMap)
                        {
                            resImg = "/Assets/Resources/product/common/mapkey/map_" + lastCurrentKeyMapping.MapKey + "_on.svg";
                        }
                        try
                        {
                            // Extended key targets, and MapData that fails to parse (for example
                            // "abc" or "300"), both fall back to the language-specific null image.
                            byte mapKeyId = byte.Parse(lastCurrentKeyMapping.MapData);
                            if (KeyDetailViewModel.ExtkeyIds.Contains(mapKeyId))
                            {
                                if (App.lang == "zh")
                                {
                                    resImg = $"/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                                }
                                else
                                {
                                    resImg = $"/Assets/Resources/product/common/mapkey/map_null.svg";
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (App.lang == "zh")
                            {
                                resImg = $"/Assets/Resources/product/common/mapkey/map_null_zh.svg";
                            }
                            else
                            {
                                resImg = $"/Assets/Resources/product/common/mapkey/map_null.svg";
                            }
                        }
                    }

                    // The image list is rebuilt with exactly one entry, which also becomes
                    // MapShowRes.
                    CurrentKeyMapping.MapMacroKeyList?.Clear();
                    CurrentKeyMapping.MapMacroKeyList.Add(resImg);
                    CurrentKeyMapping.MapShowRes = resImg;
                }
            }
            // Reached after either branch, so the service resumes and the edit flag clears whether
            // or not the user confirmed.
            KeyMouService.SwitchStatus(true);
            GlbConstant.IsOpenKeyEditWindows = false;
            // 是否需要修改SelGameConfig
            if (_result.Value) _configManager?.UpdateConfig(SelGameConfig);
        }



        /// <summary>
        /// Only the exact string "True" shows the success notice; any other value, including
        /// "true", shows the error notice with msg as its content.
        /// </summary>
        public void OnApplyResult(string result, string msg = "失败！")
        {
            if (result == "True")
            {
                NotificationHelper.ShowWinSuccess(StrResources.ApplyConfig_Macro_success_title, msg);
            }
            else
            {
                NotificationHelper.ShowWinError(StrResources.ApplyConfig_Macro_error_title1, msg);
            }
        }

        public DelegateCommand<string> GoNavTabCommand =>
       _GoNavTabCommand ?? (_GoNavTabCommand = new DelegateCommand<string>(ExecuteGoNavTabCommand));

        private void ExecuteGoNavTabCommand(string param)
        {
            // The parameter must be an integer string; int.Parse throws on anything else.
            SelectedMainTabIndex = int.Parse(param);
        }

        public DelegateCommand<string> ImageClickCommand =>
          _ImageClickCommand ?? (_ImageClickCommand = new DelegateCommand<string>(ExecuteImageClickCommand));
        /// <summary>
        /// The bound string is passed straight to the browser opener as a link.
        /// </summary>
        private void ExecuteImageClickCommand(string link)
        {
            Link.OpenInBrowser(link);
        }


        public DelegateCommand<string> SubCommand =>
          _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// Decrements one tuning value chosen by a string code. Scale stays at 1 or more, and the
        /// other simple values stop at 0. Joystick values are decremented first, clamped to 0 and
        /// then copied into the config. An unknown code changes nothing but still triggers the save
        /// at the end.
        /// </summary>
        private void ExecuteSubCommand(string param)
        {
            if (param == "0")
            {
                if (Scale > 1)
                {
                    Scale--;
                }
            }
            else if (param == "1")
            {
                if (Filter > 0)
                {
                    Filter--;
                }
            }
            else if (param == "5")
            {
                if (ZeroValueL > 0)
                {
                    ZeroValueL--;
                }
            }
            else if (param == "6")
            {
                if (ZeroValueR > 0)
                {
                    ZeroValueR--;
                }
            }
            else if (param == "7")
            {
                if (MotionSensity > 0)
                    MotionSensity -= 1;
            }
            else if (param == "8")
            {
                if (MotionZeroValue > 0)
                    MotionZeroValue -= 1;
            }
            else if (param == "9")
            {
                if (MotionSensityX > 1)
                {
                    // The float config value is the source of truth here: it drops by 1, is
                    // rounded to two decimals, and is then truncated into the integer property.
                    // Example: SensX 3.5 becomes 2.5 and MotionSensityX becomes 2.
                    SelGameConfig.Config.MotionMapping.SensX = (float)Math.Round(SelGameConfig.Config.MotionMapping.SensX - 1f, 2);
                    MotionSensityX = (int)SelGameConfig.Config.MotionMapping.SensX;
                }
            }
            else if (param == "10")
            {
                if (MotionSensityY > 1)
                {
                    SelGameConfig.Config.MotionMapping.SensY = (float)Math.Round(SelGameConfig.Config.MotionMapping.SensY - 1f, 2);
                    MotionSensityY = (int)SelGameConfig.Config.MotionMapping.SensY;
                }
            }
            else if (param == "20")//左摇杆死区
            {
                // Decrement then clamp: a dead zone of 0 goes to -1 and is set back to 0 before it
                // is stored in the left stick config.
                JoyDeadZoneL -= 1;
                if (JoyDeadZoneL <= 0)
                {
                    JoyDeadZoneL = 0;
                }
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone = JoyDeadZoneL;
            }
            else if (param == "21")//左摇杆灵敏度-X方向
            {
                JoySensXL -= 1;
                if (JoySensXL <= 0)
                {
                    JoySensXL = 0;
                }
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX = JoySensXL;
            }
            else if (param == "22")
            {
                JoySensYL -= 1;
                if (JoySensYL <= 0)
                {
                    JoySensYL = 0;
                }
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY = JoySensYL;
            }
            else if (param == "30")
            {
                JoyDeadZoneR -= 1;
                if (JoyDeadZoneR <= 0)
                {
                    JoyDeadZoneR = 0;
                }
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone = JoyDeadZoneR;
            }
            else if (param == "31")
            {
                JoySensXR -= 1;
                if (JoySensXR <= 0)
                {
                    JoySensXR = 0;
                }
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX = JoySensXR;
            }
            else if (param == "32")
            {
                JoySensYR -= 1;
                if (JoySensYR <= 0)
                {
                    JoySensYR = 0;
                }
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY = JoySensYR;
            }
            // Persists after every call, whether or not a value changed.
            _configManager?.UpdateConfig(SelGameConfig);
        }

        public DelegateCommand<string> AddCommand =>
           _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));
    }
}
