using System.Runtime.InteropServices;

namespace LibCommon.Common.Lib
{
	/// <summary>
	/// Pack = 1 with sequential layout must match the native option block field for field; adding,
	/// removing or reordering fields shifts every offset after them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CH55xIspOptionS
	{
		public uint IspInterface;             //接口类型:USB/Net/Serial 要交互类型,由 CH55xUSBIsp/CH55xNetIsp/CH55xSerialIsp 设置

		public byte IspMcuType;               //MCU类型
		public byte IspMcuSeries;             //MCU大类(目前不需要设置)
		public bool IsEnableLongRest;         //延时等待冷启动/复位
		public bool IsXtOscStrong;            //启动的晶振增益类型
		public bool IsEnableResetPin;         //设备连接和开始下载校验时，使用MCU的复位脚
		public bool IsEnableP0PullUp;         //P0类的引脚是否启用弱上拉振荡器(下载过程都会启用)
		public bool IsMcuResetAfterIsp;       //下载完成之后启动新代码
		public bool IsEnableCfgBuf64K;        //启用64KBYTE的配置缓冲区
		public bool EnableIce;                // CH558/CH559启用IRAM双区访问
		public bool EnableBootLoader;         // CH558/CH559启用Boot入口由下而上的校验过程

		public bool IsSetNetDevMac;           //设置网卡的MAC地址
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] NetDevMacAddr;           //网卡的MAC地址

		//IAP更新设置
		public bool IsCodeProtect;            //启动的自动保护
		public bool IsFirstRunIAP;            //IAP程序第一次下载后参与执行
		public bool IsEnableIAP;              //设置IAP引导程序的地址
		public uint IAPStartAddr;             //IAP引导程序的地址

		//CH552的ROM文件全路径
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public byte[] UserFileName;            //待着下载文件的名称,一般指bin代码文件
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public byte[] IapFileName;             //IAP的BIN代码的名称
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
		public byte[] DataFileName;            //待着下载文件的名称,一般指data数据文件

		//多机同时烧写模式
		public bool IsNoKeyDnAtSer;           //上电不自动启用下载,适用于多机模式
		public byte BootPinNum;                //Boot脚的序号,范围是1~4,0-未知
		public bool IsClearDataFlash;         //清除Data-Flash存储的信息,比如USB VID/PID,备份设置等

		//CH55X-USB协议用于主机监测Utility对象使用
		public bool IsEnableUsbPnpNotify;     //启用SerialUsb进行PnP协议的通知
		public bool IsEraseAllCFlash;         //对code-flash进行全擦除
		public bool IsEraseAllDFlash;         //对data-flash进行全擦除
		/// <summary>
		/// This delegate field and the two print callbacks are private, so callers cannot set them
		/// and they go to native code as null pointers.
		/// </summary>
		WCH55xISPDLL.mPCH55X_USB_NOTIFY_ROUTINE UsbPnpNotifyRoutine;
										 //usb-pnp通知和监测的wcdIsp.dll函数地址
		public uint LocalIP;                  //客户端IP地址
		public uint GatewayIP;                //网关IP地址
		public uint MaskIP;                   //子网掩码
		public bool IsSetDevIP;               //是否设置设备IP的网络参数
		public uint dwDevIP;                  //设备IP地址用于连接的ip地址

		//下载器的打印函数指针
		WCH55xISPDLL.mOutputPrint AppOutput;          //交互打印函数指针
		WCH55xISPDLL.mAppendPrint AppAppendOutput;    //交互打印函数指针
		public bool UILangIsCH;               //UI界面语言属性:简体中文OR English美式英语

		//MCU低电压复位选项
		public byte LV_RST_VOL;               //具体参考LV_RST_VOL_E的设置

		public bool IsSimulat;                //设备是模拟实际模式,进行校验等操作
		public bool IsBootLoader;             //是否进入BootLoader,比如CH582/CH592/CH549
		public bool IsPorCtr;                 //Power控制位,按下电源复位的处理
		public bool IsUsbdPu;                 //UsbdPu(D+)上拉控制位
		public bool IsUsbdMode;               //端口的工作模式
		public bool IsStandbyRst;             //待机复位
		public bool IsStopRst;                //停机复位
		public bool IsIwdgSw;                 //独立看门狗开启
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] WPR_DATA;                // WPR 数据块
		public bool IsEnLockup;               //是否启用 WPR 的数据有效标志
		public bool IsEnOutReset;             //是否启用 Lockup 的外部复位
		public bool IsEnDebug;                //是否仿真调试模式
		public byte UserMem;                   //配置RAM的分配情况 0-24KB/1-16KB/2-8KB/
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Baud;                           //TX3和Serial体系使用

	};
}
