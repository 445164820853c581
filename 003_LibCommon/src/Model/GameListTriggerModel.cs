/*
 * Holds one game entry: names, image and install paths, process names, mod and vibration settings,
 * per-trigger parameters and status flags. Most members are field-backed properties with no logic.
 * Only IsOpen, IsMod and IsPS5 raise PropertyChanged, so only those three refresh bound views when
 * set. Json.NET includes the private fields platform_game_id and gameStartType under their
 * attribute names, as well as the matching public properties, so each of those values is written
 * under two names. TriggerInfo, declared below, holds a mode and five integer parameters for one
 * trigger.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LibCommon.Model
{
    /// <summary>
    /// 游戏数据对象带手柄触发器信息
    /// </summary>
    public class GameListTriggerModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Id, Gid and GameId are three separate stored ints, and nothing in this class links them
        /// or keeps them equal.
        /// </summary>
        private int id;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private int gid;

        public int Gid
        {
            get { return gid; }
            set { gid = value; }
        }

        private string gameName;

        public string GameName
        {
            get { return gameName; }
            set { gameName = value; }
        }

        private string enGameName;

        public string EnGameName
        {
            get { return enGameName; }
            set { enGameName = value; }
        }

        private string imagePath;

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        /// <summary>
        /// Unlike ScreenPicModel, setting ImagePath here computes nothing, so ImageFullPath must be
        /// assigned on its own.
        /// </summary>
        private string imageFullPath;

        public string ImageFullPath
        {
            get { return imageFullPath; }
            set { imageFullPath = value; }
        }

        private string gamePath;

        public string GamePath
        {
            get { return gamePath; }
            set { gamePath = value; }
        }

        private string modDownLoadUrl;

        public string ModDownLoadUrl
        {
            get { return modDownLoadUrl; }
            set { modDownLoadUrl = value; }
        }

        private int gameId;

        public int GameId
        {
            get { return gameId; }
            set { gameId = value; }
        }

        private int modStartType;

        public int ModStartType
        {
            get { return modStartType; }
            set { modStartType = value; }
        }

        private string versionName;

        public string VersionName
        {
            get { return versionName; }
            set { versionName = value; }
        }
        private string version;

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private string steamGameName;
        /// <summary>
        /// 游戏的steam名称
        /// </summary>
        public string SteamGameName
        {
            get { return steamGameName; }
            set { steamGameName = value; }
        }


        private string processGameName;

        public string ProcessGameName
        {
            get { return processGameName; }
            set { processGameName = value; }
        }


        /// <summary>
        /// The getter hands out the same list object it holds, so a caller that adds names changes
        /// this model directly. The list is null until assigned.
        /// </summary>
        private List<string> processGameNames;

        public List<string> ProcessGameNames
        {
            get { return processGameNames; }
            set { processGameNames = value; }
        }

        /// <summary>
        /// Platforms, a list, and Platform, a single string, are independent members; neither is
        /// derived from or checked against the other.
        /// </summary>
        private List<string> platforms;

        public List<string> Platforms
        {
            get { return platforms; }
            set { platforms = value; }
        }


        /// <summary>
        /// 游戏的Mod名称
        /// </summary>
        private string modName;

        /// <summary>
        /// 游戏的Mod名称
        /// </summary>
        public string ModName
        {
            get { return modName; }
            set { modName = value; }
        }

        private string exeName;

        public string ExeName
        {
            get { return exeName; }
            set { exeName = value; }
        }

        private string modPath;

        public string ModPath
        {
            get { return modPath; }
            set { modPath = value; }
        }

        private string exePath;


        public string ExePath
        {
            get { return exePath; }
            set { exePath = value; }
        }

        /// <summary>
        /// 是否需要开启mod，全局游戏： 1 特殊游戏：0
        /// </summary>
        private int isNeedStartMod;
        /// <summary>
        /// 是否需要开启mod，全局游戏： 1 特殊游戏：0
        /// </summary>
        public int IsNeedStartMod
        {
            get { return isNeedStartMod; }
            set { isNeedStartMod = value; }
        }


        /// <summary>
        /// 游戏的Mod exe名称
        /// </summary>
        private string processGameModName;
        /// <summary>
        /// 游戏的Mod exe名称
        /// </summary>
        public string ProcessGameModName
        {
            get { return processGameModName; }
            set { processGameModName = value; }
        }

        /// <summary>
        /// 是否达到mod状态
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// 是否达到mod状态
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            // Passes the name explicitly and raises the event on every set, even when the value is
            // unchanged.
            set { isOpen = value; OnPropertyChanged(nameof(IsOpen)); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            // IsSelected and IsSelectedStr are not kept in step: setting one leaves the other as
            // it was, and neither raises PropertyChanged.
            set { isSelected = value; }
        }

        private bool isRepair;

        public bool IsRepair
        {
            get { return isRepair; }
            set { isRepair = value; }
        }

        private string isSelectedStr;

        public string IsSelectedStr
        {
            get { return isSelectedStr; }
            set { isSelectedStr = value; }
        }

        /// <summary>
        /// 是否允许选择游戏路径
        /// </summary>
        private int isAllowSelectDir;
        /// <summary>
        /// 是否允许选择游戏路径
        /// </summary>
        public int IsAllowSelectDir
        {
            get { return isAllowSelectDir; }
            set { isAllowSelectDir = value; }
        }

        private int isVibration;

        public int IsVibration
        {
            get { return isVibration; }
            set { isVibration = value; }
        }
        /// <summary>
        /// VibFilter is an int here but a byte in TriggerVibModel, so copying it across needs a
        /// cast, and values above 255 do not fit.
        /// </summary>
        private int vibFilter;

        public int VibFilter
        {
            get { return vibFilter; }
            set { vibFilter = value; }
        }

        /// <summary>
        /// 是否显示startgame按钮，全局游戏： 1 特殊游戏：0
        /// </summary>
        private int isShowStartGameButton;
        /// <summary>
        /// 是否显示startgame按钮，全局游戏： 1 特殊游戏：0 
        /// </summary>
        public int IsShowStartGameButton
        {
            get { return isShowStartGameButton; }
            set { isShowStartGameButton = value; }
        }

        /// <summary>
        /// 是否需要下载mod文件，
        /// 0:不需要下载mod，只需要下载完整mod包
        /// 1:游戏不需要下载mod包，只需要下载完整mod数据
        /// 2:游戏需要下载mod包，同时需要下载完整mod数据
        /// </summary>
        private int isNeedDownMod;
        /// <summary>
        /// 是否需要下载mod文件
        /// 0:不需要下载mod，只需要下载完整mod包
        /// 1:游戏不需要下载mod包，只需要下载完整mod数据
        /// 2:游戏需要下载mod包，同时需要下载完整mod数据
        /// </summary>
        public int IsNeedDownMod
        {
            get { return isNeedDownMod; }
            set { isNeedDownMod = value; }
        }

        private string vibParams;

        public string VibParams
        {
            get { return vibParams; }
            set { vibParams = value; }
        }
        private byte vibType;

        public byte VibType
        {
            get { return vibType; }
            set { vibType = value; }
        }

        /// <summary>
        /// PwmScal has the same byte type as TriggerVibModel.PwmScal, so the value copies across
        /// unchanged.
        /// </summary>
        private byte pwmScal;

        public byte PwmScal
        {
            get { return pwmScal; }
            set { pwmScal = value; }
        }

        [JsonProperty("platform_game_id")]
        private object platform_game_id;

        public object PlatformGameId
        {
            get { return platform_game_id; }
            set { platform_game_id = value; }
        }

        private string param5;

        public string Param5
        {
            get { return param5; }
            set { param5 = value; }
        }

        private string noticePicUrl;
        /// <summary>
        /// 第三方游戏识别的中文公告照片
        /// </summary>
        public string NoticePicUrl
        {
            get { return noticePicUrl; }
            set { noticePicUrl = value; }
        }

        private string enNoticePicUrl;
        /// <summary>
        /// 第三方游戏识别的英文公告照片
        /// </summary>
        public string EnNoticePicUrl
        {
            get { return enNoticePicUrl; }
            set { enNoticePicUrl = value; }
        }

        /// <summary>
        /// 是否是mod游戏
        /// </summary>
        private bool isMod;
        /// <summary>
        /// 是否是mod游戏  
        /// </summary>
        public bool IsMod
        {
            get { return isMod; }
            set { isMod = value; OnPropertyChanged(nameof(IsMod)); }
        }

        /// <summary>
        /// 默认是PS4
        /// 新增游戏或者软件是PS5的游戏 IsPS5才会是true
        /// </summary>
        private bool isPS5;

        public bool IsPS5
        {
            get { return isPS5; }
            set { isPS5 = value; OnPropertyChanged(nameof(IsPS5)); }
        }


        /// <summary>
        /// 智能映射下包中游戏映射模式
        /// </summary>
        private AutoTriggerMapMode mapMode;

        public AutoTriggerMapMode MapMode
        {
            get { return mapMode; }
            set { mapMode = value; }
        }

        /// <summary>
        /// 游戏bytechent参数via发送数据类型 1：更改成第二种方式数据类型 其余：还是原本方式
        /// </summary>
        [JsonProperty("gameStartType")]
        private int gameStartType;

        public int GameStartType
        {
            get { return gameStartType; }
            set { gameStartType = value; }
        }

        /// <summary>
        /// Neither trigger is created by this class, so both stay null until assigned; code that
        /// reads their fields must assign them first.
        /// </summary>
        private TriggerInfo leftTrigger;
        private TriggerInfo rightTrigger;

        public TriggerInfo LeftTrigger { get => leftTrigger; set => leftTrigger = value; }
        public TriggerInfo RightTrigger { get => rightTrigger; set => rightTrigger = value; }

        private string update;

        public string Update
        {
            get { return update; }
            set { update = value; }
        }

        private string scenes;

        public string Scenes
        {
            get
            {
                return scenes;
            }

            set
            {
                scenes = value;
            }
        }
        private string platform;

        public string Platform
        {
            get
            {
                return platform;
            }
            set
            {
                platform = value;
            }
        }

        /// <summary>
        /// A plain flag with no event, so setting it does not refresh a bound view.
        /// </summary>
        private bool isUDPSuccess;

        public bool IsUDPSuccess
        {
            get { return isUDPSuccess; }
            set { isUDPSuccess = value; }
        }

        private TriggerTypeEnum _triggerType;

        public TriggerTypeEnum TriggerType
        {
            get
            {
                return _triggerType;

            }
            set
            {
                _triggerType = value;
            }
        }

        /// <summary>
        /// The update time is kept only as text and is never parsed here, so its format is whatever
        /// the source supplied.
        /// </summary>
        private string updateTimeStr;

        public string UpdateTimeStr
        {
            get
            {
                return updateTimeStr;
            }

            set
            {
                updateTimeStr = value;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when the argument is left out, so a
        /// setter could call this without naming itself. The setters here pass nameof anyway.
        /// Because the method is public, outside code can also raise the event for any name, and
        /// the null-conditional call does nothing while no handler is attached.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



    }

    /// <summary>
    /// Public fields, all zero by default. The class gives no meaning or range to mode or to any of
    /// the five params values.
    /// </summary>
    public class TriggerInfo
    {
        public int mode;
        public int params1;
        public int params2;
        public int params3;
        public int params4;
        public int params5;
    }

}
