using System.Collections.Generic;

namespace LibCommon.Command
{
	/// <summary>
	/// Byte codes for controller and receiver commands; SubCmdId lets callers look a code up by its
	/// constant name.
	/// </summary>
	public static class CommandDic
	{

		/// <summary>
		/// Keys are the constant names as strings, so renaming a constant does not update its key
		/// here.
		/// </summary>
		public static Dictionary<string, byte> SubCmdId = new Dictionary<string, byte>();


		/// <summary>
		/// 指令前缀id
		/// </summary>
		public const byte CmdPrefix 				= 0xA5;


		/// <summary>
		/// 获取手柄信息
		/// </summary>
		public const byte GamePadInfo 				= 0x10;

		/// <summary>
		/// 获取电脑端信息
		/// </summary>
		public const byte DongleInfo 				= 0x11;

		/// <summary>
		/// 手柄振动
		/// </summary>
		public const byte MotorShock 				= 0x12;

		/// <summary>
		/// 灯测试
		/// </summary>
		public const byte LedTest 					= 0x13;

		/// <summary>
		/// 红点复位指令
		/// </summary>
		public const byte JoystickReset 			= 0x14;

		/// <summary>
		/// 射灯测试
		/// </summary>
		public const byte LightTest 				= 0x15;

		/// <summary>
		/// 休眠信号
		/// </summary>
		public const byte Dormancy 					= 0x16;

		/// <summary>
		/// 手柄开关模式
		/// </summary>
		public const byte SwitchDinput 				= 0x17;

		/// <summary>
		/// 是否启用键鼠映射
		/// </summary>
		public const byte IsUseKeyMap 				= 0x18;

		/// <summary>
		/// 关闭宏系统
		/// </summary>
		public const byte CloseMacro 				= 0x19;

		/// <summary>
		/// 获取手柄当前使用ID
		/// </summary>
		public const byte GetCurConfigId 			= 0x20;

		/// <summary>
		/// 读取手柄记录的配置ID列表
		/// </summary>
		public const byte ReadConfigId 				= 0x21;

		/// <summary>
		/// 键位配置上报
		/// </summary>
		public const byte KeyMapCfgReport 			= 0x22;

		/// <summary>
		/// 开始发送键位配置指令
		/// </summary>
		public const byte StartFLashDataKMPC	 	= 0x23;

		/// <summary>
		/// 发送键位配置信息指令
		/// </summary>
		public const byte WriteDataKMPC 			= 0x24;

		/// <summary>
		/// 开始发送键位配置信息指令
		/// </summary>
		public const byte StartKMPC 				= 0x25;

		/// <summary>
		/// 开始发送LED配置指令
		/// </summary>
		public const byte StartFLashLEDDataKMPC		= 0x28;

		/// <summary>
		/// 扳机震动开关
		/// </summary>
		public const byte TriggerMotorVib 			= 0x50;


		/// <summary>
		/// Saturn新版OTA指令ID
		/// </summary>
		public const byte K1CmdID 					= 0x30;

		/// <summary>
		/// Saturn新版OTA指令下拓展信息
		/// </summary>
		public const byte K1SubCmdExtInfo 			= 0x01;

		/// <summary>
		/// 指令下状态栏bit显示状态信息
		/// </summary>
		public const byte K1SubCmdScreenStatusBarInfo = 0x02;

		/// <summary>
		/// 指令下状态栏bit设置指令
		/// </summary>
		public const byte K1SubCmdScreenStatusBarSet = 0x03;

		/// <summary>
		/// 指令下休眠时间获取指令
		/// </summary>
		public const byte K1SubCmdScreenSleepTimeInfo = 0x04;

		/// <summary>
		/// 指令下休眠时间设置指令
		/// </summary>
		public const byte K1SubCmdScreenSleepTimeSet = 0x05;

		/// <summary>
		/// 指令下设置屏幕开始上传图片
		/// </summary>
		public const byte K1SubCmdScreenStartPic = 0x10;

		/// <summary>
		/// 指令下设置屏幕开始上传图片中
		/// </summary>
		public const byte K1SubCmdScreenPicData = 0x11;

		/// <summary>
		/// 指令下设置屏幕开始上传图片结束
		/// </summary>
		public const byte K1SubCmdScreenEndPic = 0x12;

		/// <summary>
		/// 根据标识标定步骤
		/// </summary>
		public const byte CablirationFlag = 0x14;

		/// <summary>
		/// Saturn2新版OTA指令ID 老版为Saturn指令ID
		/// </summary>
		public const byte K2SubCmdScreenStartPic = 0xD0;

		/// <summary>
		/// Saturn2新版OTA指令下图片传输模式 老版为Saturn指令set img第一个字节
		/// </summary>
		public const byte K2SubCmdScreenPicData = 0xD1;

		/// <summary>
		/// Saturn2新版OTA指令下图片传输结束 老版为Saturn指令end set img第一个字节
		/// </summary>
		public const byte K2SubCmdScreenEndPic = 0xD2;

		/// <summary>
		/// Saturn2新版OTA指令设置终止 老版为Saturn指令取消set img第一个字节
		/// </summary>
		public const byte K2SubCmdScreenEndPicAll = 0xD3;

		/// <summary>
		/// 指令下扳机设置指令
		/// </summary>
		public const byte K1SubCmdTriggerSet = 0x06;

		/// <summary>
		/// 指令下扳机信息反馈 上报
		/// </summary>
		public const byte K1SubCmdTriggerInfo = 0x07;

		/// <summary>
		/// 指令下扳机设置震动指令
		/// </summary>
		public const byte K1SubCmdSetTriggerVib = 0x08;


		/// <summary>
		/// 571dongle板升级相关
		/// </summary>
		public const byte Dongle571UpgradeCmd 		= 0x40;

		/// <summary>
		/// 571dongle板升级相关CMD子命令
		/// </summary>
		public const byte Dongle571UpgradeCmdSubCmd = 0x01;


		/// <summary>
		/// WCH582H升级相关CMD命令
		/// </summary>
		public const byte WCH582UpgradeCmd 			= 0x30;

		/// <summary>
		/// WCH582H升级相关CMD子命令
		/// </summary>
		public const byte WCH582UpgradeCmdSubCmd 	= 0x0B;


		/// <summary>
		/// KZ3582H升级相关CMD命令
		/// </summary>
		public const byte KZGPUpgradeCmd 			= 0x30;

		/// <summary>
		/// KZ3582H升级相关CMD子命令
		/// </summary>
		public const byte KZGPUpgradeCmdSubCmd 		= 0x0B;


		/// <summary>
		/// WCH547dongle升级相关CMD命令
		/// </summary>
		public const byte WCH547UpgradeCmd 			= 0x30;

		/// <summary>
		/// WCH547dongle升级相关CMD子命令
		/// </summary>
		public const byte WCH547UpgradeCmdSubCmd 	= 0x0C;


		/// <summary>
		/// Xbox360升级通过OTA相关CMD命令
		/// </summary>
		public const byte XinputToOTACmd 			= 0x0F;

		/// <summary>
		/// 设置指定的手柄配置ID
		/// </summary>
		public const byte SpecifyConfigId			= 0xA0;

		/// <summary>
		/// 根据ID读取灯板配置信息
		/// </summary>
		public const byte ReadLedConfigById			= 0x26;

		/// <summary>
		/// ReadLedCBCmd has no entry in SubCmdId and is reachable only by direct reference.
		/// </summary>
		public const byte ReadLedCBCmd				= 0x27;

		public const byte StartWriteLed				= 0x2A;

		public const byte WriteLed					= 0x29;

		/// <summary>
		/// UUID and SpecifyConfigId are both 0xA0, so the byte alone cannot tell them apart.
		/// </summary>
		public const byte UUID						= 0xA0;

		/// <summary>
		/// SwitchConfig (0xA2) is a different code from SubFunc_SwitchConfig (0x05), which belongs
		/// to the 0x50-prefixed set below.
		/// </summary>
		public const byte SwitchConfig				= 0xA2;

		public const byte NRFLossCount				= 0x41;

		public const byte BurstCmdID				= 0x60;

		/// <summary>
		/// SubCmdSETID and SubCmdGETID are 0x01 and 0x02, the same values as K1SubCmdExtInfo and
		/// K1SubCmdScreenStatusBarInfo; the meaning depends on the command byte that comes before
		/// them.
		/// </summary>
		public const byte SubCmdSETID				= 0x01;

		public const byte SubCmdGETID				= 0x02;

		#region N1P 配置类型命令
		/// <summary>
		/// SubFunc_PrefixId is 0x50, the same value as TriggerMotorVib. Sub-function values skip
		/// 0x01, 0x0C and 0x0F, and none of these constants are in SubCmdId.
		/// </summary>
		public const byte SubFunc_PrefixId				= 0x50;
		public const byte SubFunc_SaveFlashConfig		= 0x03;
		public const byte SubFunc_ReadRandomId		= 0x02;
		public const byte SubFunc_ReadAllRandomId		= 0x04;
		public const byte SubFunc_SwitchConfig		= 0x05;
		public const byte SubFunc_SwitchMapConfig		= 0x06;
		public const byte SubFunc_MapConfigStatus		= 0x07;
		public const byte SubFunc_TriggerEliminateJitter	= 0x08;    
		public const byte SubFunc_JoyAutoCorrect		= 0x09;
		public const byte SubFunc_JSReturnRate		= 0x0A;
		public const byte SubFunc_JSResolution		= 0x0B;
		public const byte SubFunc_JSLineCenterSens		= 0x0D;
		public const byte SubFunc_JSRebounceAlgorithm	= 0x0E;
		public const byte SubFunc_JSRoundType			= 0x10;

		#endregion

		/// <summary>
		/// Every value is added by name with Add. A duplicate name would throw at type
		/// initialization, while duplicate byte values are allowed. Constants from 0x26 onward are
		/// added only where listed.
		/// </summary>
		static CommandDic()
		{
			SubCmdId.Add("GamePadInfo",					GamePadInfo);
			SubCmdId.Add("DongleInfo",					DongleInfo);
			SubCmdId.Add("MotorShock",					MotorShock);
			SubCmdId.Add("LedTest",						LedTest);
			SubCmdId.Add("JoystickReset", 				JoystickReset);
			SubCmdId.Add("LightTest", 					LightTest);
			SubCmdId.Add("Dormancy", 					Dormancy);
			SubCmdId.Add("SwitchDinput", 				SwitchDinput);
			SubCmdId.Add("IsUseKeyMap", 				IsUseKeyMap);
			SubCmdId.Add("CloseMacro", 					CloseMacro);
			SubCmdId.Add("GetCurConfigId", 				GetCurConfigId);
			SubCmdId.Add("ReadConfigId", 				ReadConfigId);
			SubCmdId.Add("KeyMapCfgReport", 			KeyMapCfgReport);
			SubCmdId.Add("StartFLashDataKMPC", 			StartFLashDataKMPC);
			SubCmdId.Add("WriteDataKMPC", 				WriteDataKMPC);
			SubCmdId.Add("StartKMPC", 					StartKMPC);

			SubCmdId.Add("K1CmdID", 					K1CmdID);
			SubCmdId.Add("Dongle571UpgradeCmd", 		Dongle571UpgradeCmd);
			SubCmdId.Add("Dongle571UpgradeCmdSubCmd", 	Dongle571UpgradeCmdSubCmd);
			SubCmdId.Add("WCH582UpgradeCmd", 			WCH582UpgradeCmd);
			SubCmdId.Add("WCH582UpgradeCmdSubCmd", 		WCH582UpgradeCmdSubCmd);
			SubCmdId.Add("WCH547UpgradeCmd", 			WCH547UpgradeCmd);
			SubCmdId.Add("WCH547UpgradeCmdSubCmd", 		WCH547UpgradeCmdSubCmd);
			SubCmdId.Add("KZGPUpgradeCmd", 				KZGPUpgradeCmd);
			SubCmdId.Add("KZGPUpgradeCmdSubCmd", 		KZGPUpgradeCmdSubCmd);
			SubCmdId.Add("TriggerMotorVib", 			TriggerMotorVib);


			SubCmdId.Add("SpecifyConfigId", 			SpecifyConfigId);
			SubCmdId.Add("ReadLedConfigById", 			ReadLedConfigById);
			SubCmdId.Add("WriteLed", 					WriteLed);
			SubCmdId.Add("StartWriteLed", 				StartWriteLed);


			SubCmdId.Add("UUID", 						UUID);
			SubCmdId.Add("SwitchConfig", 				SwitchConfig);
			SubCmdId.Add("NRFLossCount", 				NRFLossCount);
			SubCmdId.Add("BurstCmdID", 					BurstCmdID);
			SubCmdId.Add("SubCmdSETID", 				SubCmdSETID);
			SubCmdId.Add("SubCmdGETID", 				SubCmdGETID);


			// Registered last, apart from the other KMPC entries; its position does not affect
			// lookup.
			SubCmdId.Add("StartFLashLEDDataKMPC", StartFLashLEDDataKMPC);
		}
	}
}
