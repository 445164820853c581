/*
 * Declares shared data shapes: enums for platform, LED, motor, upgrade and editing options,
 * Prism-facing service interfaces, and structs that cross into native code. The three Pack = 1
 * structs in the upgrade namespace are laid out byte for byte in declaration order so they can be
 * marshalled to and from a native ISP library, whose delegate types some of their fields use. The
 * small structs in the services namespace pair pointers with fixed-width fields. ServiceStatus
 * holds the only shared state here, process-wide static flags that start false.
 */
#pragma warning disable CS1591

namespace TorsaRa.Common.DataManager
{
	/// <summary>
	/// Members take 0 to 2 in order, so the first member is also the default value of an unset
	/// field.
	/// </summary>
	public enum GamePlatformEnum
	{
		Steam,
		Xbox,
		Epic
	}
	/// <summary>
	/// Every field is static, so each flag is one value shared by all callers in the assembly; all
	/// start false and stay set until some code clears them.
	/// </summary>
	static class ServiceStatus
	{
		public static bool IsApplyPicCB;
		public static bool IsOpenLoading;
		public static bool IsApplyConfigSuccess;
		public static bool IsApplyPicTimeOut;
		public static bool IsSwitchApplyConfig;
		public static bool IsStartNextPic;
	}
}
namespace TorsaRa.Common.FmUpgrade
{
	/// <summary>
	/// With Pack = 1 there is no padding, so each field sits right after the previous one;
	/// reordering, inserting or resizing any field, including the private delegate fields, shifts
	/// every later offset the native side reads. A bool field here marshals by default as a 4-byte
	/// value, not 1 byte.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
	public struct CH55xIspOptionS
	{
		public uint IspInterface;
		public byte IspMcuType;
		public byte IspMcuSeries;
		public bool IsEnableLongRest;
		public bool IsXtOscStrong;
		public bool IsEnableResetPin;
		public bool IsEnableP0PullUp;
		public bool IsMcuResetAfterIsp;
		public bool IsEnableCfgBuf64K;
		public bool EnableIce;
		public bool EnableBootLoader;
		public bool IsSetNetDevMac;
		/// <summary>
		/// ByValArray embeds the array inline as exactly SizeConst bytes, so this field takes 6
		/// bytes in the native layout; allocate it with that length before marshalling.
		/// </summary>
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] NetDevMacAddr;
		public bool IsCodeProtect;
		public bool IsFirstRunIAP;
		public bool IsEnableIAP;
		public uint IAPStartAddr;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 260)]
		public byte[] UserFileName;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 260)]
		public byte[] IapFileName;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 260)]
		public byte[] DataFileName;
		public bool IsNoKeyDnAtSer;
		public byte BootPinNum;
		public bool IsClearDataFlash;
		public bool IsEnableUsbPnpNotify;
		public bool IsEraseAllCFlash;
		public bool IsEraseAllDFlash;
		/// <summary>
		/// A delegate field marshals as a native function pointer, so the delegate instance must
		/// stay referenced for as long as native code may call it, or the garbage collector can
		/// reclaim it.
		/// </summary>
		private global::LibCommon.Common.Lib.WCH55xISPDLL.mPCH55X_USB_NOTIFY_ROUTINE UsbPnpNotifyRoutine;
		public uint LocalIP;
		public uint GatewayIP;
		public uint MaskIP;
		public bool IsSetDevIP;
		public uint dwDevIP;
		private global::LibCommon.Common.Lib.WCH55xISPDLL.mOutputPrint AppOutput;
		private global::LibCommon.Common.Lib.WCH55xISPDLL.mAppendPrint AppAppendOutput;
		public bool UILangIsCH;
		public byte LV_RST_VOL;
		public bool IsSimulat;
		public bool IsBootLoader;
		public bool IsPorCtr;
		public bool IsUsbdPu;
		public bool IsUsbdMode;
		public bool IsStandbyRst;
		public bool IsStopRst;
		public bool IsIwdgSw;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] WPR_DATA;
		public bool IsEnLockup;
		public bool IsEnOutReset;
		public bool IsEnDebug;
		public byte UserMem;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Baud;
	}
	/// <summary>
	/// Native size works out to 568 bytes: 16 (ChipName) + 4 + 4 + three bools at 4 each (12) + 1
	/// (DeviceType) + 16 (listEntry) + 1 (ChipId) + 2 (EepromStartAddr) + 256 + 256, with no
	/// padding because of Pack = 1.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
	public struct CHIP_INFOEX
	{
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] ChipName;
		public uint FlashMaxSize;
		public uint EepromMaxSize;
		public bool IsNetworkDownloadAvailable;
		public bool IsUsbDownloadAvailable;
		public bool IsSerialDownloadAvailable;
		public byte DeviceType;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] listEntry;
		public byte ChipId;
		public ushort EepromStartAddr;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
		public byte[] Introduction;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
		public byte[] IntroductionEn;
	}
	/// <summary>
	/// The same packing rules give 71 bytes: 4 (Index) + 1 (McuType) + 4 (IsSupportUID) + 4
	/// (IspVer) + 8 (IspMcuUID) + 32 (PortName) + 4 + 4 (two bools) + 6 (MacAddr) + 4
	/// (IsPreBTV230).
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
	public struct Isp55xDevInforS
	{
		public uint Index;
		public byte McuType;
		public bool IsSupportUID;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] IspVer;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] IspMcuUID;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] PortName;
		public bool DevIsOnline;
		public bool IsCoolBoot;
		[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] MacAddr;
		public bool IsPreBTV230;
	}
}
namespace TorsaRa.Common
{
	public interface IRegionConfigureService
	{
		void Configure(global::Prism.Regions.IRegionManager regionManager);
	}
	public interface IConfigureService
	{
		void Configure();
	}
	public interface IGamepadConfigUpdateService
	{
		void GPUpdateUI();
	}
}
namespace TorsaRa.Common.Interface
{
	public interface IDownProgressReport
	{
		void ReportProgress(int percentage);
	}
}
namespace TorsaRa.Common.Model.IndexModel
{
	public enum JoystickCurveTypeEnum
	{
		Default,
		Immediate,
		Delayed,
		Custom,
		Classic
	}
	public enum LEDModeEnum
	{
		Flowinglight,
		Breathing,
		Feedback,
		Gradient,
		Steadylight,
		Close
	}
}
namespace TorsaRa.Common.Model.UI
{
	/// <summary>
	/// Explicit uint values pin the number behind each mode, so renumbering changes what any cast
	/// or serialization of these values produces.
	/// </summary>
	public enum LedModeEnum : uint
	{
		CONTINUE = 0,
		BLINK = 1,
		CLOSE = 2,
		INPUT = 3,
		LOOP = 4
	}
	/// <summary>
	/// Mid is 0, so a default or uninitialised MotorModeEnum reads as Mid; the other members use
	/// explicit non-sequential values, and casting any other uint still yields a value of this type
	/// that has no name.
	/// </summary>
	public enum MotorModeEnum : uint
	{
		Low = 242,
		Mid = 0,
		High = 243,
		Close = 241
	}
}
namespace TorsaRa.Common.Services
{
	/// <summary>
	/// With no explicit values the members count up from 0, so One is 0 and Four is 3.
	/// </summary>
	public enum PlayerIndex : int
	{
		One,
		Two,
		Three,
		Four
	}
	public enum ButtonState : int
	{
		Released,
		Pressed
	}
	public enum GamePadDeadZone : int
	{
		Circular,
		IndependentAxes,
		None
	}
	/// <summary>
	/// C# structs default to sequential layout, so even without a StructLayout attribute the field
	/// order defines the shape if this struct is marshalled.
	/// </summary>
	public struct PPS5_CALLBACK_DATA_ITEM
	{
		public global::System.IntPtr pGamePad;
		public global::System.IntPtr pData;
		public int Length;
	}
	public enum ConsistancyType : int
	{
		GamePad,
		Local
	}
	public struct XGIP_PS5_GETDATA_CB
	{
		public global::System.IntPtr GamePad;
		public byte LTrigger;
		public byte RTrigger;
		public byte LMotorSpeed;
		public byte RMotorSpeed;
		public byte PulseDeg;
		public byte PulsePer;
	}
	public struct FirmwareVersion
	{
		public uint Version;
	}
	public struct WriteDataRsp
	{
		public uint BaseAddress;
		public ushort Length;
	}
	public struct PageEraseRsp
	{
		public uint BaseAddress;
	}
	public struct StorageBaseAddr
	{
		public uint BaseAddr;
	}
	public interface IDialogHostAware
	{
		string DialogHostName { get; set; }
		void OnDialogOpend(global::Prism.Services.Dialogs.IDialogParameters parameters);
		global::Prism.Commands.DelegateCommand SaveCommand { get; set; }
		global::Prism.Commands.DelegateCommand CancelCommand { get; set; }
	}
	public interface IDialogHostService : global::Prism.Services.Dialogs.IDialogService
	{
		/// <summary>
		/// The default for dialogHostName is compiled into each caller's call through this
		/// interface, so callers that omit it pass Root, and changing the default only reaches
		/// callers once they are rebuilt.
		/// </summary>
		global::System.Threading.Tasks.Task<global::Prism.Services.Dialogs.IDialogResult> ShowDialog(string name, global::Prism.Services.Dialogs.IDialogParameters parameters, string dialogHostName = @"Root");
	}
}
namespace TorsaRa.Common.Services.Api
{
	public enum ForceUpgradeTypeEnum : int
	{
		NoPopTip,
		PopWinodw,
		ForceUpgrade,
		/// <summary>
		/// None is another name for NoPopTip; both are 0, so comparing against either matches the
		/// same value and the two cannot be told apart at run time.
		/// </summary>
		None = NoPopTip
	}
	public enum UpgradeDeviceTypeEnum : int
	{
		GamePad,
		Dongle
	}
	public enum UpgradeTypeEnum : int
	{
		None,
		Force,
		Manual,
		PopWindow
	}
}
namespace TorsaRa.ViewModels.GamePad.Config
{
	public interface IDeviceOperateData
	{
		void OnReceiveData(byte[] data);
	}
	public enum MacroItemEditType : int
	{
		Modify,
		Add
	}
	public enum ModeOption : int
	{
		Line,
		Button
	}
	public enum MyOptions : int
	{
		Option1,
		Option2,
		Option3
	}
}
namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
	/// <summary>
	/// These types repeat the Config namespace's members one for one but are distinct types, so a
	/// value or implementation of one cannot stand in for the other without conversion.
	/// </summary>
	public interface IDeviceOperateData
	{
		void OnReceiveData(byte[] data);
	}
	public enum MacroItemEditType : int
	{
		Modify,
		Add
	}
	public enum ModeOption : int
	{
		Line,
		Button
	}
	public enum MyOptions : int
	{
		Option1,
		Option2,
		Option3
	}
}
namespace TorsaRa.ViewModels.bs1
{
	/// <summary>
	/// Members take 0 to 2 in order, so FAST is also the default value.
	/// </summary>
	public enum SpeedMode : int
	{
		FAST,
		MIDDIUM,
		SLOW
	}
}
