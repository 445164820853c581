/*
 * Backs the window that creates a gamepad config for the currently selected game. The constructor
 * loads the theme, reads the selected device's local configs into GameConfigList and calls
 * InitDefault, which picks the mode-3 default template, its description, the M1M2 hint flags and
 * device-specific pictures. Mode tabs replace SelGameConfig with a fresh default for the tab's
 * Tag, the list command replaces it with the clicked config, and SelectedModeTabIndex switches
 * between the two sources. SaveCmd stores the choice as a new config named after the game, makes
 * it the game's selected config in App, LocalIndexViewModel and GameListDb, then raises
 * CloseRequest.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Controls;

using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.bs1;
using TorsaRa.ViewModels.GamePad;
using TorsaRa.Views.Dialog.Windwos;

using LibCommon.Utils;

using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace TorsaRa.ViewModels.Dialog.Windwos
{
    public partial class CreateConfigHomeViewModel : BindableBase, IDialogAware
    { 
        public string Title => StrResources.Create_Config_For_Current_Game;

		public CreateConfigHomeViewModel()
        {
            UpdateThemeColor();
            // GameConfigList is fetched only after ReadLocalConfig has run on this database
            // object, so the collection is taken after the local read.
            gameConfigDb = new GameConfigDb(UniqueData.SelFDGDeviceInfo, 0);
            gameConfigDb.ReadLocalConfig();
            GameConfigList = gameConfigDb.GetGameConfigsObs();
            InitDefault();
        }

        /// <summary>
        /// Resets the window to the mode-3 default: ChangeModeDesc(3) picks the Type0 description,
        /// and IsShowM1M2Box and IsUnShowM1M2Box are always set to opposite values, so exactly one
        /// of them is true.
        /// </summary>
        public void InitDefault()
        {
            int modeTagValue = 3;
            FLog.d("恢复默认SelGameConfig_aaaa");
            SelGameConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo.FirmwareName, "xinput", modeTagValue);
            ChangeModeDesc(modeTagValue);
            // GetConfigName takes the saved config's name from this game, falling back to
            // "Default" when it is null.
            SelGameInfo = LocalIndexViewModel.GetInstance().SelectGameModel;

            // 判别是否显示M1M2设置提醒
            if (GamePadVersionUtils.IsFPSerial(UniqueData.SelFDGDeviceInfo)) 
            {
                IsShowM1M2Box = true;
                IsUnShowM1M2Box=false;
            } else 
            {
                IsShowM1M2Box = false;
                IsUnShowM1M2Box = true;
                
            }

            // F3-series devices get their own pictures under images\config with backslash paths;
            // every other device uses the create_config icons under icon/config.
            if (GamePadVersionUtils.IsF3Serial(UniqueData.SelFDGDeviceInfo)) 
            {
                this.TypeCommonPic = "\\Assets\\Resources\\images\\config\\f3_config_common.png";
                this.TypeActionPic = "\\Assets\\Resources\\images\\config\\f3_config_action.png";
                this.TypeShootPic = "\\Assets\\Resources\\images\\config\\f3_config_shoot.png";
            } else 
            {
                this.TypeCommonPic = "/Assets/Resources/icon/config/create_config_common_pic.png";
                this.TypeActionPic = "/Assets/Resources/icon/config/create_config_action_pic.png";
                this.TypeShootPic = "/Assets/Resources/icon/config/create_config_shoot_pic.png";
            }
        }
        public event Action<IDialogResult> RequestClose;

		private DelegateCommand _SelConfigListCmd;
		public DelegateCommand SelConfigListCmd => _SelConfigListCmd ?? (_SelConfigListCmd = new DelegateCommand(ExecuteSelConfigListCmd));

        /// <summary>
        /// This window raises CloseRequest first, and only then is the select-config dialog opened
        /// through the main view model.
        /// </summary>
        void ExecuteSelConfigListCmd()
        {
            CloseRequest?.Invoke();
			MainWindowViewModel.GetInstance().ShowSelConfigDialog();
		}

		private DelegateCommand _NewConfigListCmd;
		public DelegateCommand NewConfigListCmd => _NewConfigListCmd ?? (_NewConfigListCmd = new DelegateCommand(ExecuteNewConfigListCmd));

		/// <summary>
		/// Same order as the command above, but it opens the create-config dialog instead.
		/// </summary>
		void ExecuteNewConfigListCmd()
        {
            CloseRequest?.Invoke();
			MainWindowViewModel.GetInstance().ShowCreateConfigDialog();
		}

		private DelegateCommand<GameConfig> _SelGameCmd;
		public DelegateCommand<GameConfig> SelGameCmd => _SelGameCmd ?? (_SelGameCmd = new DelegateCommand<GameConfig>(ExecuteSelGameCmd));

		/// <summary>
		/// A null item shows the error tip for 3 seconds and keeps the current SelGameConfig;
		/// otherwise the clicked config becomes the one Save will store.
		/// </summary>
		void ExecuteSelGameCmd(GameConfig selectedItem)
        {
            if (selectedItem == null) 
            {
                //显示错误
                ShowError("", 3000);
                return;
            }
            FLog.d("ExecuteSelGameCmd____SelGameConfig_aaaa");
            SelGameConfig = selectedItem;
       
        }

		private DelegateCommand<SelectionChangedEventArgs> _CreateTypeTabSelectionChangedCommand;
		public DelegateCommand<SelectionChangedEventArgs> CreateTypeTabSelectionChangedCommand => _CreateTypeTabSelectionChangedCommand ?? (_CreateTypeTabSelectionChangedCommand = new DelegateCommand<SelectionChangedEventArgs>(ExecuteCreateTypeTabSelectionChangedCommand));

		/// <summary>
		/// Acts only when the first newly selected item is a TabItem. Its Tag must hold an integer
		/// string, since Int32.Parse throws on null or non-numeric text. Example: a tab tagged "2"
		/// loads the mode-2 default for the device firmware and shows the Type2 description.
		/// </summary>
		void ExecuteCreateTypeTabSelectionChangedCommand(SelectionChangedEventArgs e)
        {          
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is TabItem tab)
            {
                int modeTagValue = Int32.Parse(tab.Tag.ToString());
                FLog.d("ExecuteCreateTypeTabSelectionChangedCommand____SelGameConfig_aaaa");
                SelGameConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo.FirmwareName, "xinput" ,modeTagValue);
                ChangeModeDesc(modeTagValue);
            }
        }
        /// <summary>
        /// Maps 1 to the Type1 text and 2 to the Type2 text; 3 and every other value fall to the
        /// Type0 text.
        /// </summary>
        void ChangeModeDesc(int tagValue)
        {
            int modeTagValue = tagValue;
            switch (modeTagValue) 
            {
                case 1:
                    DefaultModeDesc = StrResources.Default_Config_Type1_Desc;
                    break;
                    case 2:
                    DefaultModeDesc = StrResources.Default_Config_Type2_Desc;
                    break;

                    case 3:
                    DefaultModeDesc = StrResources.Default_Config_Type0_Desc;
                    break;
                default:
                    DefaultModeDesc = StrResources.Default_Config_Type0_Desc;
                    break;
                 }
 
        }

		private DelegateCommand _SaveCmd;
		public DelegateCommand SaveCmd => _SaveCmd ?? (_SaveCmd = new DelegateCommand(ExecuteSaveCmd));

		/// <summary>
		/// Refuses a null config, or one with a negative GPCfgId, and shows the error tip instead.
		/// Otherwise the config returned by NewAddGameConfig replaces SelGameConfig, so App,
		/// LocalIndexViewModel and the game's SelGameConfigId all refer to the stored copy and its
		/// LocalCfgId.
		/// </summary>
		void ExecuteSaveCmd()
        {
            if (SelGameConfig == null || SelGameConfig.GPCfgId < 0) 
            {
                //显示错误
                ShowError("", 3000);
                return;
            }
            // A selected game is required here: its game_id is read for the new config, and the
            // game is then updated and selected again below.
            GameModel gameInfo = LocalIndexViewModel.GetInstance().SelectGameModel;
            FLog.d("NewAddGameConfig1");

            SelGameConfig = gameConfigDb.NewAddGameConfig(SelGameConfig, GetConfigName(), gameInfo.game_id);
            App.SelGameConfig = SelGameConfig;
            FLog.d("ExecuteSaveCmd____SelGameConfig_aaaa");
            LocalIndexViewModel.GetInstance().SelGameConfig = SelGameConfig;
            // The id is set on the game model before UpdateGameModel writes it, and SelGame runs
            // last with the updated model.
            gameInfo.SelGameConfigId = SelGameConfig.LocalCfgId;
            GameListDb.UpdateGameModel(LocalIndexViewModel.GetInstance().SelectGameModel);
            LocalIndexViewModel.GetInstance().SelGame(gameInfo);

            CloseRequest?.Invoke();
        }
        /// <summary>
        /// Sets ErrorTip at once and clears it after time milliseconds in a continuation of
        /// Task.Delay; the call itself does not wait for that.
        /// </summary>
        public void ShowError(string message, int time = 3000) 
        {
            ErrorTip = message;
            Task.Delay(time).ContinueWith(t => {
                ErrorTip = "";
            });

        }

        public string GetConfigName()
        {
            if (SelGameInfo != null)
            {
                return  SelGameInfo.Name;
            }
            return "Default";
        }
        
        public event Action CloseRequest;

        private ThemeModel themeModel;

		/// <summary>
		/// Reads the current theme through ThemeUtils; the setter raises a change only when the new
		/// ThemeModel differs by object.Equals.
		/// </summary>
		public void UpdateThemeColor()
		{
			ThemeModel = ThemeUtils.GetThemeInfo();
		}

		public ThemeModel ThemeModel
        {
            get
            {  
                return this.themeModel; 
            }
            set
            {
                if (object.Equals(this.themeModel, value)) return;
                this.themeModel = value;
                RaisePropertyChanged("ThemeModel");
            }
        }

		public ObservableCollection<GameConfig> GameConfigList
		{
            get { return gameConfigList; }
            set
            {
                if (object.Equals(this.gameConfigList, value)) return;
                this.gameConfigList = value;
                RaisePropertyChanged("GameConfigList");
            }
        }

        public string ErrorTip
        {
            get
            {
                return _ErrorTip;
            }
            set
            {
                if (string.Equals(_ErrorTip, value, StringComparison.Ordinal)) return;

                SetProperty(ref _ErrorTip, value);
            }
        }

        /// <summary>
        /// Raising PropertyChanged for SaveCmd makes bindings read the command again; the getter
        /// still returns the same cached DelegateCommand.
        /// </summary>
        public GameConfig SelGameConfig
        {
            get
            {
                return selGameConfig;
            }
            set
            {
                if (object.Equals(selGameConfig, value)) return;
     
                selGameConfig = value;
                //保存配置回调SaveCmd
                RaisePropertyChanged(nameof(SaveCmd));
                RaisePropertyChanged(nameof(SelGameConfig));

            }
        }
        public GameModel SelGameInfo
        {
            get
            {
                return selGameInfo;
            }
            set
            {
                if (object.Equals(selGameInfo, value)) return;

                selGameInfo = value;
                //保存配置回调SaveCmd
                RaisePropertyChanged(nameof(SaveCmd));
                RaisePropertyChanged(nameof(SelGameInfo));
            }
        }
        /// <summary>
        /// Index 1 selects the first saved config, or null when GameConfigList is empty, which Save
        /// then refuses. Index 0 resets to the mode-3 default template. Other indices are stored
        /// without touching SelGameConfig.
        /// </summary>
        public int SelectedModeTabIndex
        {
            get
            {
                return _SelectedModeTabIndex;
            }
            set
            {
                if (_SelectedModeTabIndex == value) return;
                _SelectedModeTabIndex = value;
                //当用户增加了一种配置，选中列表第一个
                if (SelectedModeTabIndex == 1)
                {
                    FLog.d("SelectedModeTabIndex1____SelGameConfig_aaaa");
                    SelGameConfig = GameConfigList.FirstOrDefault();
                }
                //当用户切换到默认版，并且切换到模板版，强制进行默认版的标记
                if (SelectedModeTabIndex == 0)
                {
                    FLog.d("SelectedModeTabIndex0____SelGameConfig_aaaa");
                    SelGameConfig = GamePadDefaultConfig.GetDefaultConfigV1(UniqueData.SelFDGDeviceInfo.FirmwareName, "xinput", 3);
                }
                RaisePropertyChanged("SelectedModeTabIndex");
                
                
            }
        }

        public string DefaultModeDesc
        {
            get
            {
                return defaultModeDesc;
            }
            set
            {
                if (string.Equals(defaultModeDesc, value, StringComparison.Ordinal)) return;
                defaultModeDesc = value;
                RaisePropertyChanged(nameof(DefaultModeDesc));
            }
        }

        /// <summary>
        /// Set together with IsUnShowM1M2Box in InitDefault, always to the opposite value.
        /// </summary>
        public bool IsShowM1M2Box
        {
            get 
            {
                return _IsShowM1M2Box;
            }
            set
            {
                if (_IsShowM1M2Box == value) return;
                _IsShowM1M2Box = value;
                RaisePropertyChanged("IsShowM1M2Box");
            }
        }
        public bool IsUnShowM1M2Box
        {
            get 
            {
                return _isUnShowM1M2Box;
            }
            set
            {
                if (_isUnShowM1M2Box == value) return;
                _isUnShowM1M2Box = value;
                RaisePropertyChanged("IsUnShowM1M2Box");
            }
        }

        /// <summary>
        /// Picture paths for the three mode tabs, chosen per device series in InitDefault.
        /// </summary>
        public string TypeCommonPic
        {
            get 
            {
                return _TypeCommonPic;
            }
            set
            {
                if (string.Equals(_TypeCommonPic, value, StringComparison.Ordinal)) return;
                _TypeCommonPic = value;
                RaisePropertyChanged(nameof(TypeCommonPic));
            }
        }

		public string TypeActionPic
		{
			get
			{
				return _TypeActionPic;
			}
			set
			{
				if (string.Equals(_TypeActionPic, value, StringComparison.Ordinal)) return;
				_TypeActionPic = value;
				RaisePropertyChanged(nameof(TypeActionPic));
			}
		}

		public string TypeShootPic
		{
			get
			{	
				return _TypeShootPic;
			}
			set
			{
				if (string.Equals(_TypeShootPic, value, StringComparison.Ordinal)) return;
				_TypeShootPic = value;
				RaisePropertyChanged(nameof(TypeShootPic));
			}
		}

        private string _ErrorTip;
        private GameConfig selGameConfig;
        private GameModel selGameInfo;
        private int _SelectedModeTabIndex;
        private string defaultModeDesc;  //默认模式描述
        private bool _IsShowM1M2Box;  //是否显示M1M2的提示
        private bool _isUnShowM1M2Box;
        private string _TypeCommonPic;  //普通模式的图片
        private string _TypeActionPic;  //动作模式的图片
        private string _TypeShootPic;  //射击模式的图片
        /**** 存储数据实体 ****/
        private ObservableCollection<GameConfig> gameConfigList; // 游戏配置列表组
        /// <summary>
        /// Created once in the constructor and used by Save to add the new config.
        /// </summary>
        private GameConfigDb gameConfigDb;
    }
}
