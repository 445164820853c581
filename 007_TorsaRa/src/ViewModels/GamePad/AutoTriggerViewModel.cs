/*
 * Runs the game pad auto-trigger page. It loads the local game list, fetches the remote
 * trigger-game list and merges it with the cached local list. It then picks the trigger entry
 * (SelGameMod, mirrored in ModInfo) that matches the selected game and its configured mod
 * platform. Selecting a game runs GetSelGameMod, which rebuilds the GameModService used by the
 * install, uninstall, update and start commands and recomputes the IsShow* flags the view binds
 * to. Changing IsOpenAutoTrigger or SelectMapModeIndex sends the selected entry as JSON to
 * GamePadTriggerService.ApplyModConfig and rewrites the cached list. Long steps show the main
 * window's loading overlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Config;
using TorsaRa.Common.Database;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad.Config;
using TorsaRa.Views.Dialog.Windwos;
using TorsaRa.Views.GamePad;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace TorsaRa.ViewModels.GamePad {
    /// <summary>
    /// Also implements Prism's navigation interfaces, so region navigation calls the handlers at
    /// the end of the class.
    /// </summary>
    public class AutoTriggerViewModel : BindableBase, IConfirmNavigationRequest, INavigationAware {
        private GameListDb gameListDb;

        /// <summary>
        /// Platform string that GameConfigDb chooses for the selected game; in GetSelGameMod, the
        /// matching entry whose mapped platform equals it becomes SelGameMod.
        /// </summary>
        private string SelGameModPlatform;

        // 远程游戏列表
        private List<GameListTriggerModel> FullGameList;

        // 本地自动适配游戏列表
        public List<GameListTriggerModel> LocalFullGameList;
        /// <summary>
        /// Entries of TriggerGameList whose Gid equals the selected game's id, one per platform the
        /// game is adapted for.
        /// </summary>
        private List<GameListTriggerModel> matchModList;

        /// <summary>
        /// List setters compare with object Equals, which is reference equality for List, so
        /// assigning any new list instance raises the change even if its contents are the same.
        /// </summary>
        public List<GameListTriggerModel> MatchModList {
            get { return matchModList; }
            set {
                if (Equals(matchModList, value))
                    return;
                matchModList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MatchModList)));
            }
        }
        private List<string> _platformList;

        /// <summary>
        /// Filled from SelGameMod.Platforms when GetSelGameMod finds a matching entry; otherwise
        /// the previous value stays.
        /// </summary>
        public List<string> PlatformList {
            get {
                return _platformList;
            }
            set {
                if (Equals(_platformList, value))
                    return;
                _platformList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PlatformList)));
            }
        }

        private List<string> MatchModNames = new List<string>();

        /// <summary>
        /// Replaced with a new collection on every GetSelGameMod call.
        /// </summary>
        public ObservableCollection<ModPlatformInfo> ModPlatformList;

        /// <summary>
        /// Service for the current SelGameMod, rebuilt in GetSelGameMod; it stays null until that
        /// method first gets past its early return.
        /// </summary>
        private GameModService gameModSer;
        
        /// <summary>
        /// Set by the constructor, so GetInstance returns the most recently constructed view model,
        /// or null before any exists.
        /// </summary>
        private static AutoTriggerViewModel instance;
        private DelegateCommand _SelectedDirectoryCommand;
        private DelegateCommand _StartGameCmd;
        private DelegateCommand _UnInstallModCmd;
        private DelegateCommand _UpdateModCmd;
        private DelegateCommand _InstallModCmd;
        private ThemeModel themeModel;
        private List<GameModel> _gameList;
        private GameListTriggerModel _modInfo;
        private ObservableCollection<GameListTriggerModel> _triggerGameList;
        private bool _IsShowModUpdateBox;
        private GameModel selectGameModel;
        private GameListTriggerModel _selGameMod;
        private bool _IsShowUpgrade;
        private bool _IsShowOpenBox;
        private bool _IsShowRepairBox;
        private string _autoTriggerHelpTip;
        private bool _IsShowInstallMod;
        private bool _IsShowUnInstallMod;
        private bool _IsShowModInstallDir;
        private string _localGameInstallPath;
        private bool _isShowUpdate;
        private bool isShowPs5Box;
        private bool isShowModBox;

        private bool isShowPs5ModBox;
        private bool _isShowScenes;
        private bool _IsRepair;
        private bool _IsOpenAutoTrigger;
        private string _AutoTriggerStatus;
        private string _serviceDriverRunStatus;
        private string _serviceDataRunStatus;
        private string _serviceDataRunBgColor;
        private string _serviceDriverRunBgColor;
        /// <summary>
        /// Integer form of the AutoTriggerMapMode of the selected entry, as bound to the view's
        /// mode selector.
        /// </summary>
        private int _SelectMapModeIndex;

        /// <summary>
        /// Registers itself as the shared instance before InitUIData, because the background work
        /// started there may reach code that calls GetInstance.
        /// </summary>
        public AutoTriggerViewModel() {
            instance = this;
            gameListDb = new GameListDb();
            InitUIData();
        }

        public static AutoTriggerViewModel GetInstance() {
            return instance;
        }

        /// <summary>
        /// Work runs on a thread-pool task, so the constructor returns before any data is loaded.
        /// GenerateTriggerGameList is async void and is not awaited. When SelectGameModel is set
        /// here, TriggerGameList may still be empty, and GetSelGameMod then returns null. The
        /// remote fetch later calls UpdateGameMod, which repeats the selection once the list is
        /// filled.
        /// </summary>
        public void InitUIData() {
            Task.Run(() => {
                MainWindowViewModel.GetInstance().UpdateLoading(true, "");
                GameList = gameListDb.GetGames();
                GenerateTriggerGameList();
                // Assigning through the setter runs GetSelGameMod and stores the selected game id.
                SelectGameModel = gameListDb.GetDefaultGameModel(0);
                UpdateThemeColor();
                InitDriverService();
                MainWindowViewModel.GetInstance().UpdateLoading(false, "");
            });
        }

        /// <summary>
        /// A null game is ignored and the previous selection stays. Re-selecting the same instance
        /// is a no-op because of the setter's equality check.
        /// </summary>
        public void SelGame(GameModel gameModel) {
            FLog.d("选择游戏");
            if (gameModel == null)
                return;
            SelectGameModel = gameModel;
        }

        // 通过远程拉取游戏列表
        public async void GenerateTriggerGameList() {
            // Starts from an empty collection. The cached local list is read before the remote
            // fetch begins.
            TriggerGameList = new ObservableCollection<GameListTriggerModel>();
            LocalFullGameList = LocalTriggerGameConfig.ReadLocalList();

            // The remote fetch runs on the thread pool. ConfigureAwait(false) lets the rest of
            // this method resume off the caller's context, so the property changes below are
            // raised from that thread.
            await Task.Run(async () => { FullGameList = TriggerGameService.GetTriggerGameList("zh"); }).ConfigureAwait(false);
            // With a cached list, LocalTriggerGameConfig.MergeList combines the remote and cached
            // entries. Without one, the remote list is used as is.
            if (LocalFullGameList != null) {
                TriggerGameList = LocalTriggerGameConfig.MergeList(FullGameList, LocalFullGameList);
            }
            else {
                TriggerGameList = new ObservableCollection<GameListTriggerModel>(FullGameList);
            }
            // Writes the resulting list back as the new cache, then reselects the entry for the
            // current game now that the list is filled.
            UpdateLocalTriggerGameFull();
            UpdateGameMod();
        }

        /// <summary>
        /// Recomputes SelGameMod and sets IsShowModUpdateBox from a local GameModService built for
        /// it. GetSelGameMod also rebuilds the gameModSer field. With no matching entry,
        /// IsShowModUpdateBox keeps its old value.
        /// </summary>
        public void UpdateGameMod() {
            SelGameMod = GetSelGameMod();
            if (SelGameMod != null) {
                var gameModSer = new GameModService(SelGameMod);
                IsShowModUpdateBox = gameModSer.IsModUpdate();
            }
        }

        /// <summary>
        /// Each command is created once, on first read, through the ??= operator.
        /// </summary>
        public DelegateCommand SelectedDirectoryCommand =>
            _SelectedDirectoryCommand ??= new DelegateCommand(ExecuteSelectedDirectoryCommand);

        /// <summary>
        /// Lets the user pick the game's install folder. The browser starts at the current GamePath
        /// when one is stored.
        /// </summary>
        private void ExecuteSelectedDirectoryCommand() {
            try {
                var folderBrowse = new FolderBrowserDialog();
                folderBrowse.Description = "Lannomex Trigger";
                folderBrowse.ShowNewFolderButton = false;
                folderBrowse.RootFolder = Environment.SpecialFolder.MyComputer;
                if (!string.IsNullOrEmpty(ModInfo.GamePath)) {
                    folderBrowse.SelectedPath = ModInfo.GamePath;
                }

                if (folderBrowse.ShowDialog() == DialogResult.OK) {
                    try {
                        // While GamePath still holds the old folder, an installed mod is removed
                        // before the path changes.
                        if (gameModSer.IsInstallMod()) {
                            ExecuteUnInstallModCmd();
                        }

                        var selectPath = folderBrowse.SelectedPath;
                        // This setter persists the list while ModInfo.GamePath still holds the old
                        // path, so the list is persisted again once GamePath is assigned.
                        LocalGameInstallPath = selectPath;
                        ModInfo.GamePath = selectPath;
                        // Rewrites the cache with the new path, then recomputes the install and
                        // uninstall flags for that folder.
                        UpdateLocalTriggerInfo();
                        UpdateGameTriggerInfo();
                    }
                    catch (Exception) {
                    }
                }
            }
            catch (Exception e) {
                // Failures from creating or showing the dialog are logged with message and stack
                // trace.
                FLog.d("Adapt Trigger Selected Directory Exception:" + e.Message + " Error StackTrace:" +
                       e.StackTrace);
                FLog.LogException(e);
            }
        }

        public DelegateCommand StartGameCmd => _StartGameCmd ??= new DelegateCommand(ExecuteStartGameCmd);

        /// <summary>
        /// Launch rules: no entry starts SelectGameModel on the "steam" platform. Repair or a
        /// pending mod update blocks the launch with an error. A "steam" entry that is open with
        /// GameStartType 1 starts the entry's launcher; open with type 0, or not open, starts the
        /// game. An "epic" entry starts the game with that platform. Other platforms, and other
        /// start types on an open "steam" entry, do nothing.
        /// </summary>
        private void ExecuteStartGameCmd() {
            FLog.d("ExecuteStartGameCmd:" + JsonConvert.SerializeObject(SelGameMod));
            if (SelGameMod != null) {
                if (SelGameMod.IsRepair) {
                    gameModSer.ShowError(StrResources.ModService_ConfigRepaired);
                    return;
                }

                if (gameModSer.IsModUpdate()) {
                    gameModSer.ShowError(StrResources.ModService_ConfigUpgrade);
                    return;
                }

                if (SelGameMod.Platform == "steam") {
                    if (SelGameMod.IsOpen) {
                        if (SelGameMod.GameStartType == 0) {
                            GameHelper.StartGame(SelectGameModel, "steam");
                        }
                        else if (SelGameMod.GameStartType == 1) {
                            GameHelper.StartLauncher(SelGameMod);
                        }
                    }
                    else {
                        GameHelper.StartGame(SelectGameModel, "steam");
                    }
                }
                else if (SelGameMod.Platform == "epic") {
                    GameHelper.StartGame(SelectGameModel, SelGameMod.Platform);
                }
            }
            else {
                GameHelper.StartGame(SelectGameModel, "steam");
            }
        }

        public DelegateCommand UnInstallModCmd => _UnInstallModCmd ??= new DelegateCommand(ExecuteUnInstallModCmd);

        /// <summary>
        /// Needs a selected entry. On a successful uninstall it swaps the install and uninstall
        /// buttons and switches auto-trigger off through its setter, which runs OperaterAutoTrigger
        /// and ApplyModConfig. It then marks the entry closed and rewrites the cache.
        /// </summary>
        private void ExecuteUnInstallModCmd() {
            if (ModInfo == null) {
                gameModSer.ShowError("该游戏不支持Mod");
                return;
            }

            var checkMod = gameModSer.IsInstallMod();
            if (!checkMod) {
                gameModSer.ShowError(StrResources.Settings_NotInstalled);
            }

            var uninstallRes = gameModSer.UnInstallMod();
            if (uninstallRes) {
                IsShowInstallMod = true;
                IsShowUnInstallMod = false;
                IsOpenAutoTrigger = false;
                ModInfo.IsOpen = false;
                FLog.d("UpdateLocalTriggerInfo:1111");
                UpdateLocalTriggerInfo();
            }
        }

        public DelegateCommand UpdateModCmd => _UpdateModCmd ??= new DelegateCommand(ExecuteUpdateModCmd);

        /// <summary>
        /// Acts only while an update is pending. It shows the loading overlay around the awaited
        /// InstallMod and clears it whether the install succeeds or fails. On success the upgrade
        /// box is replaced by the open box.
        /// </summary>
        private async void ExecuteUpdateModCmd() {
            if (gameModSer.IsModUpdate()) {
                MainWindowViewModel.GetInstance().UpdateLoading(true, "");
                var installRes = await gameModSer.InstallMod();
                if (installRes) {
                    gameModSer.ShowSuccess("Mod更新成功");
                    IsShowUpgrade = false;
                    IsShowOpenBox = true;
                }
                else {
                    gameModSer.ShowError("Mod更新失败");
                }

                MainWindowViewModel.GetInstance().UpdateLoading(false, "");
            }
        }

        public DelegateCommand InstallModCmd => _InstallModCmd ??= new DelegateCommand(ExecuteInstallModCmd);

        /// <summary>
        /// Blocked while the entry is in repair. On a successful install the install button is
        /// hidden and the uninstall button shown.
        /// </summary>
        private async void ExecuteInstallModCmd() {
            if (ModInfo.IsRepair) {
                gameModSer.ShowError("维护中...");
                return;
            }

            var installRes = await gameModSer.InstallMod();
            if (installRes) {
                gameModSer.ShowSuccess("Mod安装成功");
                IsShowInstallMod = false;
                IsShowUnInstallMod = true;
            }
            else {
                gameModSer.ShowError("Mod安装失败");
            }

            MainWindowViewModel.GetInstance().UpdateLoading(false, "");
        }

        // 缓存当前完整游戏列表
        public void UpdateLocalTriggerGameFull() {
            // The list holds the same entry objects that ModInfo and SelGameMod point to, so edits
            // to GamePath, IsOpen or MapMode on them are part of what is written.
            LocalTriggerGameConfig.WriteLoaclFile(TriggerGameList.ToList());
        }

        /// <summary>
        /// Returns null when there is no selected game or the trigger list is empty; otherwise it
        /// finds the entry for the game and refreshes every dependent flag.
        /// </summary>
        public GameListTriggerModel GetSelGameMod() {
            if (SelectGameModel == null || TriggerGameList == null || TriggerGameList == null ||
                TriggerGameList.Count == 0) {
                return null;
            }

            var currentSelGameId = SelectGameModel.game_id;
            MatchModList?.Clear();
            MatchModList = TriggerGameList.Where(t => t.Gid == currentSelGameId).ToList();
            // A game id of 0 matches no entry, so such a game never gets a trigger entry.
            if (currentSelGameId == 0)
                MatchModList.Clear();

            // 从游戏配置中获取修改模式
            SelGameModPlatform = GameConfigDb.GetModPlatform(SelectGameModel, MatchModList);
            this.ModPlatformList = new ObservableCollection<ModPlatformInfo>();
            var isSet = false;
            try {
                // Each match is mapped to its platform info. The one whose platform equals
                // SelGameModPlatform is marked selected and becomes SelGameMod. For example, with
                // matches on two platforms and the configured platform equal to the second, the
                // second entry is chosen. If several share the chosen platform, the last one wins.
                foreach (var mod in MatchModList) {
                    ModPlatformInfo platformModel = ModPlatformDic.GetPlatforms(mod.Platform);
                    if (platformModel.Platform == SelGameModPlatform) {
                        platformModel.IsSelected = true;
                        SelGameMod = mod;
                        if (SelGameMod != null) {
                            // When the index changes, its setter applies and caches the mode. The
                            // explicit UpdateMapModeInfo call that follows covers the case where
                            // the index is unchanged and the setter returns early.
                            SelectMapModeIndex = (int)SelGameMod.MapMode;
                            UpdateMapModeInfo();
                            PlatformList = SelGameMod.Platforms;
                        }

                        isSet = true;
                    }
                    else {
                        platformModel.IsSelected = false;
                    }
                }
            }
            catch (Exception) {
            }

            // Without a platform match, the selection is cleared so an entry from the previous
            // game does not stay selected.
            if (!isSet) {
                SelGameMod = null;
            }

            ModInfo = SelGameMod;
            gameModSer = new GameModService(SelGameMod);
            // Returns at once when ModInfo is null.
            UpdateGameTriggerInfo();
            // Writes the backing field directly to skip the IsOpenAutoTrigger setter's side
            // effects (OperaterAutoTrigger and ApplyModConfig). The default box and tip values
            // below apply until the entry overrides them.
            _IsOpenAutoTrigger = false;
            IsShowRepairBox = false;
            IsShowUpgrade = false;
            IsShowOpenBox = true;
            AutoTriggerHelpTip = StrResources.Trigger_AutoMode_Tip1;
            if (SelGameMod != null) {
                _IsOpenAutoTrigger = SelGameMod.IsOpen;
                // The three box flags split on IsPS5 and IsMod. For example, both true shows only
                // the PS5 mod box, IsPS5 alone shows the PS5 box, IsMod alone shows the mod box,
                // and both false shows none.
                IsShowPs5ModBox = SelGameMod.IsPS5 && SelGameMod.IsMod;
                IsShowPs5Box = SelGameMod.IsPS5 && !SelGameMod.IsMod;
                IsShowModBox = !SelGameMod.IsPS5 && SelGameMod.IsMod;
                // The start button shows only when the entry's value is exactly 1.
                IsShowStartGameButton = SelGameMod.IsShowStartGameButton==1;
                UpdateModShowInfo();
            }

            if (_IsOpenAutoTrigger) {
                AutoTriggerStatus = StrResources.Open;
            }
            else {
                AutoTriggerStatus = StrResources.Close;
            }

            return SelGameMod;
        }

        /// <summary>
        /// Expects SelGameMod to be non-null, since it reads it directly. The repair box appears
        /// only in Stand map mode; otherwise a pending update shows the upgrade box. When ModInfo
        /// is set, the help tip is then replaced by the map-mode tip, so the tips chosen in the
        /// first part stay only while ModInfo is null.
        /// </summary>
        public void UpdateModShowInfo() {
            // 维护中
            if (SelGameMod.IsRepair && SelGameMod.MapMode == AutoTriggerMapMode.Stand) {
                IsShowRepairBox = true;
                IsShowOpenBox = false;
                IsShowUpgrade = false;
                AutoTriggerHelpTip = StrResources.ModService_ConfigNeedRestarted;
            }
            else {
                // 可更新
                if (gameModSer != null && gameModSer.IsModUpdate()) {
                    IsShowRepairBox = false;
                    IsShowOpenBox = false;
                    IsShowUpgrade = true;
                    AutoTriggerHelpTip = StrResources.ModService_ConfigNeedRestarted;
                }
                else {
                    IsShowRepairBox = false;
                    IsShowOpenBox = true;
                }
            }

            if (ModInfo == null)
                return;
            if (ModInfo.MapMode == AutoTriggerMapMode.PS) {
                AutoTriggerHelpTip = StrResources.AutoTrigger_Mode_ds_tip;
            }
            else {
                AutoTriggerHelpTip = StrResources.AutoTrigger_Mode_stand_tip;
            }
        }

        public void UpdateThemeColor() {
            ThemeModel = ThemeUtils.GetThemeInfo();
        }

        public ThemeModel ThemeModel {
            get { return themeModel; }
            set {
                if (Equals(themeModel, value))
                    return;
                themeModel = value;
                RaisePropertyChanged("ThemeModel");
            }
        }

        public List<GameModel> GameList {
            get { return _gameList; }
            set {
                if (Equals(_gameList, value))
                    return;
                _gameList = value;
                RaisePropertyChanged("GameList");
            }
        }

        /// <summary>
        /// Also raises change notifications for SelectedDirectoryCommand, UnInstallModCmd and
        /// HelpCmd, so bindings re-read those commands when the entry changes.
        /// </summary>
        public GameListTriggerModel ModInfo {
            get { return _modInfo; }
            set {
                if (Equals(_modInfo, value))
                    return;
                _modInfo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDirectoryCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UnInstallModCmd)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HelpCmd)));

                RaisePropertyChanged("ModInfo");
            }
        }

        public ObservableCollection<GameListTriggerModel> TriggerGameList {
            get { return _triggerGameList; }
            set {
                if (Equals(_triggerGameList, value))
                    return;
                _triggerGameList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDirectoryCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UnInstallModCmd)));
                RaisePropertyChanged("TriggerGameList");
            }
        }

        public bool IsShowModUpdateBox {
            get { return _IsShowModUpdateBox; }

            set {
                if (_IsShowModUpdateBox == value)
                    return;
                _IsShowModUpdateBox = value;
                RaisePropertyChanged("IsShowModUpdateBox");
            }
        }

        /// <summary>
        /// After storing the value, the setter runs GetSelGameMod, which reads the new game, and
        /// then stores its id. The value must be non-null because game_id is read from it.
        /// </summary>
        public GameModel SelectGameModel {
            get { return selectGameModel; }
            set {
                if (Equals(selectGameModel, value))
                    return;
                selectGameModel = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartGameCmd)));
                GetSelGameMod();
                GameListDb.SetSelGameId(selectGameModel.game_id);
                RaisePropertyChanged("SelectGameModel");
            }
        }

        public GameListTriggerModel SelGameMod {
            get { return _selGameMod; }
            set {
                if (Equals(_selGameMod, value))
                    return;
                _selGameMod = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartGameCmd)));
                RaisePropertyChanged("SelGameMod");
            }
        }

        public bool IsShowUpgrade {
            get { return _IsShowUpgrade; }

            set {
                if (_IsShowUpgrade == value)
                    return;
                _IsShowUpgrade = value;
                RaisePropertyChanged("IsShowUpgrade");
            }
        }

        public bool IsShowOpenBox {
            get { return _IsShowOpenBox; }

            set {
                if (_IsShowOpenBox == value)
                    return;
                _IsShowOpenBox = value;
                RaisePropertyChanged("IsShowOpenBox");
            }
        }

        public bool IsShowRepairBox {
            get { return _IsShowRepairBox; }

            set {
                if (_IsShowRepairBox == value)
                    return;
                _IsShowRepairBox = value;
                RaisePropertyChanged("IsShowRepairBox");
            }
        }

        public string AutoTriggerHelpTip {
            get {
                return _autoTriggerHelpTip;
            }
            set {
                if (string.Equals(_autoTriggerHelpTip, value, StringComparison.Ordinal))
                    return;
                _autoTriggerHelpTip = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AutoTriggerHelpTip)));
            }
        }

        public bool IsShowInstallMod {
            get { return _IsShowInstallMod; }

            set {
                if (_IsShowInstallMod == value)
                    return;
                _IsShowInstallMod = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDirectoryCommand)));
                RaisePropertyChanged("IsShowInstallMod");
            }
        }

        public bool IsShowUnInstallMod {
            get { return _IsShowUnInstallMod; }
            set {
                if (_IsShowUnInstallMod == value)
                    return;
                _IsShowUnInstallMod = value;
                RaisePropertyChanged("IsShowUnInstallMod");
            }
        }

        public bool IsShowModInstallDir {
            get { return _IsShowModInstallDir; }

            set {
                if (_IsShowModInstallDir == value)
                    return;
                _IsShowModInstallDir = value;
                RaisePropertyChanged("IsShowModInstallDir");
            }
        }

        /// <summary>
        /// The cache is rewritten only when the new path differs from ModInfo.GamePath.
        /// UpdateGameTriggerInfo assigns the path it just read from ModInfo, so no write happens
        /// there.
        /// </summary>
        public string LocalGameInstallPath {
            get {
                return _localGameInstallPath;
            }
            set {
                if (string.Equals(_localGameInstallPath, value, StringComparison.Ordinal))
                    return;
                _localGameInstallPath = value;
                RaisePropertyChanged("LocalGameInstallPath");
                if (ModInfo != null && ModInfo.GamePath != _localGameInstallPath) {
                    FLog.d("UpdateLocalTriggerInfo:2222");
                    UpdateLocalTriggerInfo();
                }
            }
        }

        public bool IsShowUpdate {
            get { return _isShowUpdate; }

            set {
                if (_isShowUpdate == value)
                    return;
                _isShowUpdate = value;
                RaisePropertyChanged("IsShowUpdate");
            }
        }

        public bool IsShowPs5Box {
            get { return isShowPs5Box; }

            set {
                if (isShowPs5Box == value)
                    return;
                isShowPs5Box = value;
                RaisePropertyChanged("IsShowPs5Box");
            }
        }

        public bool IsShowModBox {
            get { return isShowModBox; }

            set {
                if (isShowModBox == value)
                    return;
                isShowModBox = value;
                RaisePropertyChanged("IsShowModBox");
            }
        }

        public bool IsShowPs5ModBox {
            get { return isShowPs5ModBox; }

            set {
                if (isShowPs5ModBox == value)
                    return;
                isShowPs5ModBox = value;
                RaisePropertyChanged("IsShowPs5ModBox");
            }
        }

        public bool IsShowScenes {
            get { return _isShowScenes; }

            set {
                if (_isShowScenes == value)
                    return;
                _isShowScenes = value;
                RaisePropertyChanged("IsShowScenes");
            }
        }

        public bool IsRepair {
            get { return _IsRepair; }

            set {
                if (_IsRepair == value)
                    return;
                _IsRepair = value;
                RaisePropertyChanged("IsRepair");
            }
        }

        /// <summary>
        /// On a change, the setter updates the status text and, when switching off, the driver
        /// status. It then runs OperaterAutoTrigger under the loading overlay, sends the serialized
        /// SelGameMod to ApplyModConfig and resets the driver indicators. OperaterAutoTrigger can
        /// set this property back to false (repair, or no download needed). That nested call runs
        /// the whole sequence before the outer call continues.
        /// </summary>
        public bool IsOpenAutoTrigger {
            get { return _IsOpenAutoTrigger; }

            set {
                if (_IsOpenAutoTrigger == value)
                    return;
                _IsOpenAutoTrigger = value;
                RaisePropertyChanged("IsOpenAutoTrigger");
                if (_IsOpenAutoTrigger) {
                    AutoTriggerStatus = StrResources.Open;
                }
                else {
                    AutoTriggerStatus = StrResources.Close;
                    ServiceDriverRunStatus = "关闭";
                }

                MainWindowViewModel.GetInstance().UpdateLoading(true, "");
                OperaterAutoTrigger();
                var gameModelJson = JsonConvert.SerializeObject(SelGameMod);
                GamePadTriggerService.ApplyModConfig(gameModelJson);
                MainWindowViewModel.GetInstance().UpdateLoading(false, "");
                InitDriverService();
            }
        }

        /// <summary>
        /// Resets both service indicators to gray with their not-checked text. Real states arrive
        /// later through UpdateDriverStatus.
        /// </summary>
        public void InitDriverService() {
            ServiceDriverRunStatus = "未检测";
            ServiceDataRunStatus = "未检测";
            ServiceDataRunBgColor = "Gray";
            ServiceDriverRunBgColor = "Gray";
        }

        public string AutoTriggerStatus {
            get { return _AutoTriggerStatus; }

            set {
                if (string.Equals(_AutoTriggerStatus, value, StringComparison.Ordinal))
                    return;
                _AutoTriggerStatus = value;
                RaisePropertyChanged("AutoTriggerStatus");
            }
        }

        public string ServiceDriverRunStatus {
            get { return _serviceDriverRunStatus; }

            set {
                if (string.Equals(_serviceDriverRunStatus, value, StringComparison.Ordinal))
                    return;
                _serviceDriverRunStatus = value;
                RaisePropertyChanged("ServiceDriverRunStatus");
            }
        }

        public string ServiceDataRunStatus {
            get { return _serviceDataRunStatus; }

            set {
                if (string.Equals(_serviceDataRunStatus, value, StringComparison.Ordinal))
                    return;
                _serviceDataRunStatus = value;
                RaisePropertyChanged("ServiceDataRunStatus");
            }
        }

        public string ServiceDataRunBgColor {
            get { return _serviceDataRunBgColor; }

            set {
                if (string.Equals(_serviceDataRunBgColor, value, StringComparison.Ordinal))
                    return;
                _serviceDataRunBgColor = value;
                RaisePropertyChanged("ServiceDataRunBgColor");
            }
        }

        public string ServiceDriverRunBgColor {
            get { return _serviceDriverRunBgColor; }

            set {
                if (string.Equals(_serviceDriverRunBgColor, value, StringComparison.Ordinal))
                    return;
                _serviceDriverRunBgColor = value;
                RaisePropertyChanged("ServiceDriverRunBgColor");
            }
        }

        /// <summary>
        /// UpdateMapModeInfo writes the new mode onto SelGameMod first, so the cache write and
        /// ApplyModConfig that follow carry it. A non-null SelGameMod is needed here.
        /// </summary>
        public int SelectMapModeIndex {
            get { return _SelectMapModeIndex; }
            set {
                if (_SelectMapModeIndex == value)
                    return;
                _SelectMapModeIndex = value;
                UpdateMapModeInfo();
                FLog.d("UpdateLocalTriggerInfo:3333");
                UpdateLocalTriggerInfo();
                var gameModelJson = JsonConvert.SerializeObject(SelGameMod);
                GamePadTriggerService.ApplyModConfig(gameModelJson);
                UpdateModShowInfo();
                RaisePropertyChanged("SelectMapModeIndex");
            }
        }

        // 自动适配模式 开启或者关闭操作
        public void OperaterAutoTrigger() {
            // Re-syncs ModInfo with SelGameMod, since the setter may run after the selection
            // changed.
            ModInfo = SelGameMod;
            if (ModInfo == null)
                return;
            // Vibration settings are sent only for entries whose IsVibration is 1. The bind type
            // comes from the entry while auto-trigger is on and is Off while it is off. The other
            // parameters are copied from the entry either way.
            if (ModInfo.IsVibration == 1) {
                var vibModel = new TriggerVibModel();
                if (IsOpenAutoTrigger) {
                    vibModel.BindType = (TriggerVibBindType)ModInfo.VibType;
                }
                else {
                    vibModel.BindType = TriggerVibBindType.Off;
                }

                vibModel.BindParams = ModInfo.VibParams;
                vibModel.VibFilter = (byte)ModInfo.VibFilter;
                vibModel.PwmScal = ModInfo.PwmScal;
                gameModSer.SendTmpVibTrigger(vibModel);
            }

            // Switching off: the entry is marked closed and the cache rewritten.
            if (!IsOpenAutoTrigger) {
                ModInfo.IsOpen = IsOpenAutoTrigger;
                FLog.d("UpdateLocalTriggerInfo:4444");
                UpdateLocalTriggerInfo();
            }
            else {
                // Entries that need a downloaded mod cannot be switched on during repair. The
                // switch is turned back off through the setter before the error is shown.
                if (ModInfo.IsNeedDownMod == 1) {
                    if (ModInfo.IsRepair) {
                        IsOpenAutoTrigger = false;
                        gameModSer.ShowError("维护中...");
                        return;
                    }

                    CheckDownloadMod();
                }

                // The notice window opens only when switching on an entry that was not already
                // open, has a notice URL, and the service allows the notice.
                if (IsOpenAutoTrigger && !ModInfo.IsOpen &&
                    !string.IsNullOrEmpty(ModInfo.NoticePicUrl) && gameModSer.IsShowNotice()) {
                    OpenHelpWindow();
                }

                // Records the on state on the entry, rewrites the cache and re-derives the map
                // mode and help tip.
                if (ModInfo != null) ModInfo.IsOpen = IsOpenAutoTrigger;
                if (ModInfo != null && IsOpenAutoTrigger != ModInfo.IsOpen) {
                    FLog.d("UpdateLocalTriggerInfo:5555");
                    UpdateLocalTriggerInfo();
                }

                FLog.d("UpdateLocalTriggerInfo:66666");
                UpdateLocalTriggerInfo();
                UpdateMapModeInfo();
            }
        }

        /// <summary>
        /// Entries that are PS5-only are forced to PS mode, and mod-only entries to Stand.
        /// Otherwise the selector index becomes the enum through its string form. For example,
        /// index 1 gives "1", which Enum.Parse reads as the enum value 1. Needs a non-null
        /// SelGameMod.
        /// </summary>
        public void UpdateMapModeInfo() {
            if (SelGameMod.IsPS5 && !SelGameMod.IsMod) {
                SelGameMod.MapMode = AutoTriggerMapMode.PS;
            }
            else if (!SelGameMod.IsPS5 && SelGameMod.IsMod) {
                SelGameMod.MapMode = AutoTriggerMapMode.Stand;
            }
            else {
                SelGameMod.MapMode = (AutoTriggerMapMode)Enum.Parse(typeof(AutoTriggerMapMode),
                    SelectMapModeIndex.ToString());
            }

            if (SelGameMod.MapMode == AutoTriggerMapMode.PS) {
                AutoTriggerHelpTip = StrResources.AutoTrigger_Mode_ds_tip;
            }
            else {
                AutoTriggerHelpTip = StrResources.AutoTrigger_Mode_stand_tip;
            }
        }

        /// <summary>
        /// Returns without action when no download is needed, during repair, or when the mod is
        /// already installed. Otherwise ModUtils decides between starting an install and switching
        /// auto-trigger off. ExecuteInstallModCmd is async void, so this method returns before the
        /// install finishes.
        /// </summary>
        public void CheckDownloadMod() {
            if (ModInfo.IsNeedDownMod == 0)
                return;
            if (ModInfo.IsRepair) {
                gameModSer.ShowError("维护中...");
                return;
            }

            var checkMod = gameModSer.IsInstallMod();
            if (checkMod) {
                return;
            }

            var isNeedDownloadMod = ModUtils.IsNeedDownloadMod(ModInfo);
            if (isNeedDownloadMod) {
                ExecuteInstallModCmd();
            }
            else {
                IsOpenAutoTrigger = false;
            }
        }

        /// <summary>
        /// Every local change is stored by rewriting the whole list.
        /// </summary>
        public void UpdateLocalTriggerInfo() {
            UpdateLocalTriggerGameFull();
        }

        /// <summary>
        /// Holds the most recently opened notice window.
        /// </summary>
        public WindowWebNotice WebNoticeWindow;

        /// <summary>
        /// In PS map mode, devices that GamePadVersionUtils.IsK1Serial or IsK2Serial recognise get
        /// a bundled image path; any other device or mode gets the entry's NoticePicUrl. The window
        /// is owned by the main window, placed 78 units below and 226 right of the main window's
        /// top-left corner, and shown without blocking.
        /// </summary>
        public void OpenHelpWindow() {
            if (ModInfo.MapMode == AutoTriggerMapMode.PS) {
                if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo)) {
                    WebNoticeWindow = new WindowWebNotice("/Assets/Resources/images/ps5/k1_ps5_tip.jpg", ModInfo.Id, false);
                } else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo)) {
                    WebNoticeWindow = new WindowWebNotice("/Assets/Resources/images/ps5/k2_ps5_tip.jpg", ModInfo.Id, false);
                } else {
                    WebNoticeWindow = new WindowWebNotice(ModInfo.NoticePicUrl, ModInfo.Id, true);
                }
            }
            else {
                WebNoticeWindow = new WindowWebNotice(ModInfo.NoticePicUrl, ModInfo.Id, true);
            }

            WebNoticeWindow.Owner = System.Windows.Application.Current.MainWindow;
            WebNoticeWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            WebNoticeWindow.Top = System.Windows.Application.Current.MainWindow.Top + 78;
            WebNoticeWindow.Left = System.Windows.Application.Current.MainWindow.Left + 226;
            WebNoticeWindow.Show();
        }

        /// <summary>
        /// Fills a missing GamePath from the service, then derives the install, upgrade, update,
        /// scenes and repair flags from ModInfo. Exceptions are logged locally and also sent to the
        /// server.
        /// </summary>
        public void UpdateGameTriggerInfo() {
            try {
                if (ModInfo == null) {
                    return;
                }

                if (ModInfo != null) {
                    if (string.IsNullOrEmpty(ModInfo.GamePath)) {
                        ModInfo.GamePath = gameModSer?.GetGamePath();
                    }

                    LocalGameInstallPath = ModInfo?.GamePath;
                    // Goes through the setter, so a change here also runs OperaterAutoTrigger and
                    // ApplyModConfig.
                    IsOpenAutoTrigger = ModInfo != null && ModInfo.IsOpen;
                    IsShowModInstallDir = ModInfo != null && ModInfo.IsAllowSelectDir == 1;
                    IsShowUpgrade = gameModSer.IsModUpdate();
                    var isNeedMod = ModInfo != null && ModInfo.IsNeedDownMod == 1;
                    // When a mod is needed, exactly one of the install and uninstall buttons
                    // shows, depending on whether the mod is installed. When no mod is needed,
                    // both are hidden.
                    if (isNeedMod) {
                        IsShowInstallMod = !gameModSer.IsInstallMod();
                        IsShowUnInstallMod = !IsShowInstallMod;
                    }
                    else {
                        IsShowInstallMod = false;
                        IsShowUnInstallMod = false;
                    }

                    IsShowUpdate = !string.IsNullOrEmpty(ModInfo?.Update);
                    IsShowScenes = !string.IsNullOrEmpty(ModInfo?.Scenes);
                    IsRepair = ModInfo != null && ModInfo.IsRepair;
                }
            }
            catch (Exception e) {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
            }
        }

        private DelegateCommand _commentCmd;

        public DelegateCommand CommentCmd => _commentCmd ??= new DelegateCommand(ExecuteCommentCmd);

        /// <summary>
        /// Opens a fixed feedback page in the browser.
        /// </summary>
        private void ExecuteCommentCmd() {
            Link.OpenInBrowser("http://feedback.example/api/web/link?u=1000000001");
        }

        private DelegateCommand _adaptListCmd;

        public DelegateCommand AdaptListCmd => _adaptListCmd ??= new DelegateCommand(ExecuteAdaptListCmd);

        /// <summary>
        /// Opens a fixed page listing adapted games in the browser.
        /// </summary>
        private void ExecuteAdaptListCmd() {
            Link.OpenInBrowser("https://docs.example/docx/adapt-list");
        }

        private DelegateCommand _helpCmd;

        public DelegateCommand HelpCmd => _helpCmd ??= new DelegateCommand(ExecuteHelpCmd);

        /// <summary>
        /// Needs a non-null ModInfo. A NoticePicUrl that does not start with "http" is shown
        /// through OpenHelpWindow, an "http" one opens in the browser, and an empty one falls back
        /// to a fixed troubleshooting page.
        /// </summary>
        private void ExecuteHelpCmd() {
            if (!string.IsNullOrEmpty(ModInfo.NoticePicUrl) && !ModInfo.NoticePicUrl.StartsWith("http")) {
                OpenHelpWindow();
            }
            else if (!string.IsNullOrEmpty(ModInfo.NoticePicUrl) && ModInfo.NoticePicUrl.StartsWith("http")) {
                Link.OpenInBrowser(ModInfo.NoticePicUrl);
            }
            else {
                Link.OpenInBrowser("https://docs.example/docx/troubleshooting");
            }
        }

        /// <summary>
        /// A report is applied only when an entry is selected and open, the report carries a game
        /// entry, and both entries have the same Gid. Each success flag maps to its success text in
        /// green, otherwise the closed text in gray.
        /// </summary>
        public void UpdateDriverStatus(GameModTriggerReport gameModModelReport) {
            if (SelGameMod == null || gameModModelReport.GameMod == null)
                return;
            if (!SelGameMod.IsOpen) {
                return;
            }

            if (SelGameMod?.Gid == gameModModelReport.GameMod?.Gid) {
                if (gameModModelReport.IsModSuccess) {
                    ServiceDriverRunStatus = "正常";
                    ServiceDriverRunBgColor = "Green";
                }
                else {
                    ServiceDriverRunStatus = "关闭";
                    ServiceDriverRunBgColor = "Gray";
                }

                if (gameModModelReport.IsDataSuccess) {
                    ServiceDataRunStatus = "正常";
                    ServiceDataRunBgColor = "Green";
                }
                else {
                    ServiceDataRunStatus = "关闭";
                    ServiceDataRunBgColor = "Gray";
                }
            }
        }

        public bool IsShowStartGameButton {
            get { return _isShowStartGameButton; }

            set {
                if (_isShowStartGameButton == value)
                    return;
                _isShowStartGameButton = value;
                RaisePropertyChanged("IsShowStartGameButton");
            }
        }

        private bool _isShowStartGameButton;

        /// <summary>
        /// Always lets navigation away from the page proceed.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext,
            Action<bool> continuationCallback) {
            var result = true;
            continuationCallback(result);
        }

        /// <summary>
        /// Returning true makes the region reuse this instance instead of creating a new view
        /// model.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext) {
        }

        /// <summary>
        /// On arrival, sets the main window's tab flag and refreshes its local game pad page data.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext) {
            MainWindowViewModel.GetInstance().IsMainTabIndex2 = true;
            MainWindowViewModel.GetInstance().UpdateLocalGamePadPageData();
        }
    }
}
