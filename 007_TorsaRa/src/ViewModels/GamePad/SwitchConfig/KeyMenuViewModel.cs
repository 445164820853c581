/*
 * Backs a dialog that lets one gamepad key be mapped to a mouse action picked from a fixed list.
 * The constructor takes the mapping being edited from the static KeyDetailView.keyMappingBean and
 * then builds the choices. If that mapping is already of Mouse type, the choice whose Code equals
 * its MapData is preselected. Picking a choice writes its type and code straight into that same
 * mapping object. SaveCommand stores the mapping back into the static field and closes
 * KeyDetailView.instance with a true dialog result, while two flags derived from the page mode
 * decide which of two boxes the view shows.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Prism.Regions;
using LibCommon;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using LibCommon.Utils;
using Prism.Commands;
using LibCommon.Services.UsbHook;
using Newtonsoft.Json;
using TorsaRa.Common.Event;
using Prism.Events;
using Prism.Ioc;
using TorsaRa.Common.Services;
using TorsaRa.Common;
using TorsaRa.Views;
using LibCommon.Model;
using Gma.System.MouseKeyHook;
using System.Windows.Forms;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model.GamepadConfigBean;
using System.Windows;
using TorsaRa.Common.Extensions;
using TorsaRa.Views.GamePad.SwitchConfig;
using LibCommon.Model.ProtocolModel;
using static TorsaRa.ViewModels.GamePad.SwitchConfig.KeyMenuViewModel;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class KeyMenuViewModel : KeyDetailViewModel
    {
        private ObservableCollection<MenuFuncReport> _menuFuncList;
        private MenuFuncReport _selectedMenuFunc;
        private KeyMappingBean currentKeyMapping;
        private DelegateCommand _SaveCommand;

        private bool _IsShowUnSupportMenuFuncBox;

        private bool _IsShowSupportMenuFuncBox;

        public KeyMenuViewModel() : base()
        {
            // Must run before InitData, which reads MapType and MapData from this mapping.
            CurrentKeyMapping = KeyDetailView.keyMappingBean;
            InitData();
        }

        public void InitData()
        {
            MenuFuncList = new ObservableCollection<MenuFuncReport>
            {
                new MenuFuncReport(){Name=Assets.Localization.Language.StrResources.Key_Menu_Leftmousebutton,funcType=MenuFuncEnum.LeftCilck, Code="MCL",IsMouse=true},
                new MenuFuncReport(){Name=Assets.Localization.Language.StrResources.Key_Menu_Rightmousebutton,funcType=MenuFuncEnum.RightCilck, Code="MCR",IsMouse=true},
                new MenuFuncReport(){Name=Assets.Localization.Language.StrResources.Key_Menu_Middlemousebutton,funcType=MenuFuncEnum.MiddleCilck, Code="MCM", IsMouse=true},
                new MenuFuncReport(){Name=Assets.Localization.Language.StrResources.Key_Menu_MouseWhellUp,funcType=MenuFuncEnum.VolumeUp, Code="MRU",IsMouse=true},
                new MenuFuncReport(){Name=Assets.Localization.Language.StrResources.Key_Menu_MouseWhellDown,funcType=MenuFuncEnum.VolumeDown,Code="MRD",IsMouse=true},
            };
            // Sets the field rather than the property so the initial selection does not run the
            // setter's write-back into the mapping. If no Code matches MapData, nothing is
            // preselected.
            if (CurrentKeyMapping.MapType == KeyMapType.Mouse)
                _selectedMenuFunc = MenuFuncList.FirstOrDefault(t => t.Code == CurrentKeyMapping.MapData);
            // The comparison goes through ToLower, so "Local" or "LOCAL" also select the supported
            // box and any other mode selects the unsupported one. Exactly one of the two flags
            // ends up true.
            if (Common.DataManager.UniqueData.PageMode.ToLower() == "local")
            {
                IsShowSupportMenuFuncBox = true;
                IsShowUnSupportMenuFuncBox = false;
            }
            else
            {
                IsShowSupportMenuFuncBox = false;
                IsShowUnSupportMenuFuncBox = true;
            }
        }

        public ObservableCollection<MenuFuncReport> MenuFuncList
        {
            get
            {
                return _menuFuncList;
            }
            set
            {
                if (Equals(_menuFuncList, value)) return;

                _menuFuncList = value;
                RaisePropertyChanged("MenuFuncList");
            }
        }

        
        public MenuFuncReport SelectedMenuFunc
        {
            get
            {
                return _selectedMenuFunc;
            }
            set
            {
                if (Equals(_selectedMenuFunc, value)) return;

                _selectedMenuFunc = value;
                // Every entry InitData builds has IsMouse set, so those choices take this branch.
                // For example, picking the middle button stores MapType Mouse, sets both MapData
                // and MapKey to "MCM" and marks the key as mapped.
                if (_selectedMenuFunc.IsMouse == true)
                {
                    CurrentKeyMapping.MapType = KeyMapType.Mouse;
                    CurrentKeyMapping.MapData = _selectedMenuFunc.Code;
                    CurrentKeyMapping.MapKey = _selectedMenuFunc.Code;
                    CurrentKeyMapping.IsMap = true;
                    RaisePropertyChanged("SelectedMenuFunc");
                }
                else
                {
                    // Entries without IsMouse change only MapType and MenuFuncData; MapData,
                    // MapKey and IsMap keep whatever values they had before.
                    CurrentKeyMapping.MapType = KeyMapType.Menu;
                    CurrentKeyMapping.MenuFuncData = SelectedMenuFunc.funcType;
                    RaisePropertyChanged("SelectedMenuFunc");
                }
            }
        }

        public KeyMappingBean CurrentKeyMapping
        {
            get
            {
                return currentKeyMapping;
            }
            set
            {
                if (Equals(currentKeyMapping, value)) return;

                currentKeyMapping = value;
                // Also announces SaveCommand so bindings re-read it whenever the mapping object is
                // replaced.
                OnPropertyChanged(nameof(SaveCommand));
                RaisePropertyChanged("CurrentKeyMapping");
            }
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                // Created on first access and reused after that.
                return _SaveCommand ?? (_SaveCommand = new DelegateCommand(ExecuteSaveCommand));
            }
        }

        void ExecuteSaveCommand()
        {
            // Writes the edited mapping back to the shared static field, so code that reads it
            // after the dialog closes sees this object.
            KeyDetailView.keyMappingBean = this.CurrentKeyMapping;
            Window window = KeyDetailView.instance;
            // With no open instance, nothing is closed, but the mapping has still been written
            // back.
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        public bool IsShowUnSupportMenuFuncBox
        {
            get
            {
                return _IsShowUnSupportMenuFuncBox;
            }
            set
            {
                if (_IsShowUnSupportMenuFuncBox == value) return;
                _IsShowUnSupportMenuFuncBox = value;
                RaisePropertyChanged("IsShowUnSupportMenuFuncBox");
            }
        }

        public bool IsShowSupportMenuFuncBox
        {
            get
            {
                return _IsShowSupportMenuFuncBox;
            }
            set
            {
                if (_IsShowSupportMenuFuncBox == value) return;
                _IsShowSupportMenuFuncBox = value;
                RaisePropertyChanged("IsShowSupportMenuFuncBox");
            }
        }
    }
}
