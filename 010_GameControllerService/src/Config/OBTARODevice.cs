/*
 * Holds fixed USB identifiers as numeric vendor and product IDs and as lowercase
 * "vid_"/"pid_"/"mi_" strings in the form of device path segments.
 */
using System;

namespace GameControllerService.Config
{
    public static class OBTARODevice
    {
        public const int XBOX_VID = 0x045e;
        public const int XBOX_PID = 0x028e;
        // Xinput device
        public const String SXBOX_VID = "vid_045e";
        public const String SXBOX_PID = "pid_028e";
        // hid device tset_win10_01#vid_045e&pid_0b13&mi_02#
        public const String HID_SERIAL = "mi_02";
        /// <summary>
        /// The interface number in HID_SERIAL, as an integer; the leading zero changes nothing,
        /// since 02 is just 2.
        /// </summary>
        public const int HID_SERIAL_INDEX = 02;
        public static readonly int[] OBTARO_VIDS = { 0x04B4, 0x04B5 };
        public static readonly int[] OBTARO_PIDS = {0x2410, 0x2411, 0x2412, 0x2413, 0x2414 };
        /// <summary>
        /// Pairs with SFDG_PIDS by index, five entries each, whereas OBTARO_VIDS and OBTARO_PIDS
        /// differ in length and do not pair.
        /// </summary>
        public static readonly String[] SFDG_VIDS = { "vid_04b4", "vid_04b4", "vid_04b4", "vid_04b5", "vid_04b4" };
        public static readonly String[] SFDG_PIDS = { "pid_2410", "pid_2411", "pid_2412", "pid_2413", "pid_2414"};
    }
}
