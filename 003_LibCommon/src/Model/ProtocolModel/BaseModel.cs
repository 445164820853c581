/*
 * Defines the message objects that carry gamepad protocol requests and results. Each one derives
 * from BaseModel, which adds only a ReportId, and adds the fields for one kind of report. Most are
 * plain holders. GamepadAllConfigRandomReport is the one with logic: it reads four big-endian
 * 16-bit counters out of a raw buffer into ConfigCounter values.
 */
using HidSharp;
using System;
using System.Collections.Generic;
using LibCommon.Model.Game;

namespace LibCommon.Model.ProtocolModel
{
    public class BaseModel
    {
        /// <summary>
        /// Shared by every derived message. Nothing here sets it, so it stays 0 until the creator
        /// assigns a value.
        /// </summary>
        public int ReportId { set; get; }
    }

    /// <summary>
    /// 读取DriverInfo指令传值对象
    /// </summary>
    public class DriverInfoReport : BaseModel
    {
        public bool canWrite
        {
            get;
            set;
        }
    }

    public class GameModTriggerReport : BaseModel
    {
        private GameListTriggerModel _GameMod;

        public GameListTriggerModel GameMod
        {
            get { return _GameMod; }
            set { _GameMod = value; }
        }

        /// <summary>
        /// mod下发成功状态
        /// </summary>
        private bool _isModSuccess;

        public bool IsModSuccess
        {
            get { return _isModSuccess; }
            set { _isModSuccess = value; }
        }

        /// <summary>
        /// mod数据下发成功状态
        /// </summary>
        private bool _isDataSuccess;

        public bool IsDataSuccess
        {
            get { return _isDataSuccess; }
            set { _isDataSuccess = value; }
        }
    }

    public class GamepadAllConfigRandomReport : BaseModel
    {
        /// <summary>
        /// Created as four zeroed ConfigCounter structs. Because ConfigCounter is a struct, writing
        /// RandomLists[i].HighByte changes the array element itself, not a copy.
        /// </summary>
        public ConfigCounter[] RandomLists = new ConfigCounter[4];
        /// <summary>
        /// Reads two bytes per array element starting at StartIndex, which by default covers bytes
        /// 17 to 24. The buffer needs at least StartIndex + 8 bytes for the default array, or an
        /// IndexOutOfRangeException is thrown partway through. Earlier values are overwritten in
        /// place. If RandomLists is replaced with an array of another length, the loop follows that
        /// length.
        /// </summary>
        public void ReadData(byte[] readBuffer, int StartIndex = 17)
        {
            for (int i = 0; i < RandomLists.Length; i++)
            {
                // Pair i sits at StartIndex + 2i for the high byte and StartIndex + 2i + 1 for the
                // low byte. With the default start, i = 2 reads bytes 21 and 22.
                RandomLists[i].HighByte = readBuffer[StartIndex + i * 2];
                RandomLists[i].LowByte = readBuffer[StartIndex + 1 + i * 2];
            }
        }
    }

    public struct ConfigCounter
    {
        public int HighByte;
        public int LowByte;
        /// <summary>
        /// Combines the pair big-endian: HighByte 1 and LowByte 44 give 256 + 44 = 300.
        /// </summary>
        public int Value => (HighByte << 8) + LowByte;
    }

    public class GamepadConfigReport : BaseModel
    {
        public int GamepadConfigId
        {
            get;
            set;
        }

        /// <summary>
        /// 键鼠配置
        /// </summary>
        public GamepadConfigBean.AllConfigBean ConfigBean
        {
            set;
            get;
        }
    }

    public class GamePadCountReport : BaseModel
    {
        public bool isOpen;
        /// <summary>
        /// Null until assigned. The isOpen flag beside it is independent of the sample's own
        /// fields.
        /// </summary>
        public GamepadCount gamepadCount;
    }

    public class OperateDataStatusReport : BaseModel
    {
        public bool isListen;
    }

    public class GamepadModeReport : BaseModel
    {
        public string mode;
    }

    public class GamepadMotorReport : BaseModel
    {
        public byte RightMotorLevel;
        public byte LeftMotorLevel;
    }

    public class GamepadConfigSaveReport : BaseModel
    {
        public bool status;

        public int randomId;
    }

    public class GamepadRandomConfigReport : BaseModel
    {
        public int GamepadConfigId
        {
            get;
            set;
        }

        public int RandomId
        {
            get;
            set;
        }
    }
    public class GamepadSetReport : BaseModel
    {
        public string sleepTime;
        public bool isSwitchMode;
        /// <summary>
        /// sleepTime and isSwitchMode also exist inside FuncSetConfig. The two copies are separate
        /// fields, and nothing here keeps them equal.
        /// </summary>
        public FuncSetConfig funcSetConfig;
    }

    public class GamepadUUIDReport : BaseModel
    {
        public string uuid;
    }

    public class KeyMouServiceReport : BaseModel
    {
        /// <summary>
        /// 开启或关闭服务
        /// </summary>
        public bool isOpen;
    }

    public class GamepadUpgradeReport : BaseModel
    {
        public byte mcuType;
    }

    public class GamepadTmpConfigReport : BaseModel
    {
        /// <summary>
        /// CFGId and GamepadConfigId are two independent ids on this report; neither is set from
        /// the other.
        /// </summary>
        private int _CFGId;
        public int CFGId
        {
            get { return _CFGId; }
            set { _CFGId = value; }
        }

        public int GamepadConfigId
        {
            get;
            set;
        }

        /// <summary>
        /// 键鼠配置
        /// </summary>
        public GamepadConfigBean.AllConfigBean ConfigBean
        {
            set;
            get;
        }

        /// <summary>
        /// Maps an int key to a list of bytes. It is null until assigned, and the getter returns
        /// the same dictionary, so callers edit it in place.
        /// </summary>
        private Dictionary<int, List<byte>> _configByteList;

        public Dictionary<int, List<byte>> ConfigByteList
        {
            get { return _configByteList; }
            set { _configByteList = value; }
        }
    }

    public class JoystickTriggerReport : BaseModel
    {
        public byte status;
    }

    /// <summary>
    /// 手柄按键连发信息
    /// </summary>
    public class KeyBurstReport : BaseModel
    {
        public KeyBurstModel KeyBrustInfo { get; set; }
    }

    public class MenuFuncReport : BaseModel
    {
        /// <summary>
        /// 按键功能名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 此菜单功能类型 键盘功能 鼠标功能 多媒体功能
        /// </summary>
        public MenuFuncEnum funcType { get; set; }

        /// <summary>
        /// 功能键
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 是否是鼠标功能
        /// </summary>
        public bool IsMouse
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 屏幕参数信息结构体
    /// </summary>
    public class ScreenInfoReport : BaseModel
    {
        public FDGDeviceScreenInfo ScreenInfo { get; set; }
    }

    /// <summary>
    /// 图片实体对象
    /// </summary>
    public class ScreenPicReport : BaseModel
    {
        public ScreenPicModel ScreenPic;
    }

    /// <summary>
    /// 回传图片下发进度
    /// </summary>
    public class ScreenPicCBReport : BaseModel
    {
        /// <summary>
        /// 当前图片数量
        /// </summary>
        public int CurrentPicNum { get; set; }
        /// <summary>
        /// 当前下发组数
        /// </summary>
        public int CurrentGroupNum { get; set; }

        /// <summary>
        /// 图片总字节数
        /// </summary>
        public long TotalLength { get; set; }
        /// <summary>
        /// 总共发数据
        /// </summary>
        public int SendLength { get; set; }
        /// <summary>
        /// 当前图片下发进度
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public PicCBStatusEnum Status { get; set; }

    }

    public class ServiceLogReport : BaseModel
    {
        /// <summary>
        /// 是否打开日志服务
        /// </summary>
        public bool isOpen { get; set; }
    }

    public class ServiceCheckReport : BaseModel
    {
        /// <summary>
        /// 是否是打开服务检测
        /// </summary>
        public bool isOpen { get; set; }
    }

    /// <summary>
    /// 切换方案指令实体类
    /// </summary>
    public class SwitchConfigReport : BaseModel
    {
        /// <summary>
        /// 方案编号
        /// </summary>
        public int ConfigId;

        /// <summary>
        /// 切换状态
        /// </summary>
        public bool SwitchStatus;

        /// <summary>
        /// 键鼠映射方案状态
        /// </summary>
        public byte GamepadMapConfigStatus;
    }

    public class TriggerVibReport : BaseModel
    {
        public TriggerVibModel triggerVibModel { get; set; }
    }
}
