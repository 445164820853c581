/*
 * Pairs a 64-bit pipe handle with a 32-byte inline USB data buffer for marshalling.
 */
using System.Runtime.InteropServices;

namespace LibCommon.Services.Driver
{
	public struct PXBOX_DATA_ITEM
	{
		public ulong pipeHandle;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] usbData;
	};
}
