/*
 * Lets the user bind a key to one of five mouse actions from a menu list and hands the edited
 * mapping back to the key detail dialog. The constructor takes the mapping from the static
 * KeyDetailView.keyMappingBean and builds the list; InitData then restores the current choice and
 * sets which support box is shown. Choosing an entry writes its data straight into
 * CurrentKeyMapping. SaveCommand stores that mapping back in the static field and closes the
 * dialog.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Views.GamePad.Config;
using LibCommon.Model.ProtocolModel;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using LibCommon.Model.GamepadConfigBean;
using TorsaRa.Assets.Localization.Language;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// Key：菜单
    /// </summary>
    class KeyMenuViewModel : KeyDetailViewModel
    {
        /// <summary>
        /// Built once in InitData with five mouse entries. Each entry has a localized name, a
        /// MenuFuncEnum value and a short code.
        /// </summary>
        private ObservableCollection<MenuFuncReport> _menuFuncList;

        /// <summary>
        /// 菜单功能集合
        /// </summary>
        public ObservableCollection<MenuFuncReport> MenuFuncList
        {
            get
            {
                return _menuFuncList;
            }
            set
            {
                if (Equals(_menuFuncList, value))
                {
                    return;
                }

                _menuFuncList = value;
                this.RaisePropertyChanged("MenuFuncList");
            }
        }

        private MenuFuncReport _selectedMenuFunc;

        /// <summary>
        /// 已选菜单功能
        /// </summary>
        public MenuFuncReport SelectedMenuFunc
        {
            get { return _selectedMenuFunc; }
            // Each entry InitData builds has IsMouse set, so a selection from that list always
            // takes the first branch. A null value passes the Equals check and reaches the IsMouse
            // read.
            set
            {
                if (Equals(_selectedMenuFunc, value))
                {
                    return;
                }
                _selectedMenuFunc = value;
                if (_selectedMenuFunc.IsMouse)
                {
                    CurrentKeyMapping.MapType = LibCommon.Model.GamepadConfigBean.KeyMapType.MOUSE;
                    // The code goes into both MapData and MapKey; for example, the left mouse
                    // button gives "MCL" in each. InitData matches MapData against these codes
                    // when the view is opened again.
                    CurrentKeyMapping.MapData = _selectedMenuFunc.Code;
                    CurrentKeyMapping.MapKey = _selectedMenuFunc.Code;
                    CurrentKeyMapping.IsMap = true;
                    this.RaisePropertyChanged("SelectedMenuFunc");
                }
                else
                {
                    CurrentKeyMapping.MapType = LibCommon.Model.GamepadConfigBean.KeyMapType.HOME;
                    // The getter returns the field that was just assigned, so this is the new
                    // selection's function type.
                    CurrentKeyMapping.MenuFuncData = SelectedMenuFunc.funcType;
                    this.RaisePropertyChanged("SelectedMenuFunc");
                }
            }
        }

        private KeyMappingBean currentKeyMapping;
        /// <summary>
        /// 映射关系
        /// </summary>
        public KeyMappingBean CurrentKeyMapping
        {
            get
            {
                return this.currentKeyMapping;
            }
            set
            {
                if (Equals(this.currentKeyMapping, value))
                {
                    return;
                }

                this.currentKeyMapping = value;
                // Raises a change for SaveCommand as well as CurrentKeyMapping. SaveCommand is
                // created once and cached, so its bindings re-read the same instance.
                this.OnPropertyChanged(nameof(SaveCommand));
                this.RaisePropertyChanged("CurrentKeyMapping");
            }
        }

        /// <summary>
        /// 菜单构造函数
        /// </summary>
        public KeyMenuViewModel()
        {
            // Must run before InitData, which reads CurrentKeyMapping.MapType.
            // KeyDetailView.keyMappingBean has to be set before this view model is constructed.
            CurrentKeyMapping = KeyDetailView.keyMappingBean;
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            MenuFuncList = new ObservableCollection<MenuFuncReport>
            {
                new MenuFuncReport{
                    Name = StrResources.Key_Menu_Leftmousebutton,
                    funcType = MenuFuncEnum.MOUSE_LEFT_CLICK,
                    Code = "MCL",
                    IsMouse = true
                },
                new MenuFuncReport{
                    Name = StrResources.Key_Menu_Rightmousebutton,
                    funcType = MenuFuncEnum.MOUSE_RIGHT_CLICK,
                    Code = "MCR",
                    IsMouse = true
                },
                new MenuFuncReport{
                    Name =  StrResources.Key_Menu_Middlemousebutton,
                    funcType = MenuFuncEnum.MOUSE_MID_CLICK,
                    Code = "MCM",
                    IsMouse = true
                },
                new MenuFuncReport{
                    Name = StrResources.Key_Menu_MouseWhellUp,
                    funcType = MenuFuncEnum.MOUSE_WHEEL_UP,
                    Code = "MRU",
                    IsMouse = true,
                },
                new MenuFuncReport{
                    Name = StrResources.Key_Menu_MouseWhellDown,
                    funcType = MenuFuncEnum.MOUSE_WHEEL_DOWN,
                    Code = "MRD",
                    IsMouse = true,
                }
            };

            // Writes the field directly rather than the property, so restoring the selection does
            // not rewrite CurrentKeyMapping. If no code matches MapData, the selection stays null.
            if (CurrentKeyMapping.MapType == LibCommon.Model.GamepadConfigBean.KeyMapType.MOUSE)
                this._selectedMenuFunc = MenuFuncList.FirstOrDefault(t => t.Code == CurrentKeyMapping.MapData);

            // Exactly one of the two boxes is visible. The "local" check ignores case.
            if (UniqueData.PageMode.ToLower() == "local")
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

        DelegateCommand _SaveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                // Created lazily on first access and then reused.
                return _SaveCommand ?? (_SaveCommand = new DelegateCommand(ExecuteSaveCommand));
            }
        }

        void ExecuteSaveCommand()
        {
            // Publishes the edited mapping through the same static field the constructor read, so
            // the dialog's opener can pick it up. The dialog closes only if a KeyDetailView
            // instance is registered.
            KeyDetailView.keyMappingBean = CurrentKeyMapping;
            var w = KeyDetailView.instance;
            if (w != null)
            {
                w.DialogResult = true;
                w.Close();
            }
        }

        /// <summary>
        /// 是否隐藏不支持的功能
        /// </summary>
        private bool _IsShowUnSupportMenuFuncBox;
        public bool IsShowUnSupportMenuFuncBox {
            get => _IsShowUnSupportMenuFuncBox;
            set
            {
                if (_IsShowUnSupportMenuFuncBox == value)
                {
                    return;
                }
                _IsShowUnSupportMenuFuncBox = value;
                this.RaisePropertyChanged("IsShowUnSupportMenuFuncBox");
            }
        }

        private bool _IsShowSupportMenuFuncBox;
        public bool IsShowSupportMenuFuncBox
        {
            get => _IsShowSupportMenuFuncBox;
            set
            {

                if (_IsShowSupportMenuFuncBox == value)
                {
                    return;
                }
                _IsShowSupportMenuFuncBox = value;
                this.RaisePropertyChanged("IsShowSupportMenuFuncBox");
            }
        }
    }
}
