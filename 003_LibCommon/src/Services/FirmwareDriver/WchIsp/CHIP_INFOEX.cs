using System;
using System.Runtime.InteropServices;

namespace LibCommon.Services.FirmwareDriver.WchIsp
{
    /// <summary>
    /// Byte-packed native chip description; the text buffers hold UTF-16, so 16 bytes is 8
    /// characters with the terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CHIP_INFOEX
    {
        // UTF-16 chars, null terminated
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] ChipName;

        public uint FlashMaxSize;
        public uint EepromMaxSize;
        public bool IsNetworkDownloadAvailable;
        public bool IsUsbDownloadAvailable;
        public bool IsSerialDownloadAvailable;
        public byte DeviceType;
        // UTF-16 chars, null terminated, valid only when ‘IsUsbDownloadAvailable’ is TRUE
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] listEntry;
        //只是为了对齐
        public byte ChipId;

        // device serial EEPROM start address inner CFG-ROM
        public UInt16 EepromStartAddr;

        // UTF-16 chars, null terminated
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] Introduction;

        // UTF-16 chars, null terminated
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] IntroductionEn;
    };
}
