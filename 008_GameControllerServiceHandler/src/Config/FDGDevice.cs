/*
 * Recognises supported game controllers by vendor and product ids or by product name. The string
 * checks match device id text or VID/PID pairs against fixed constants. HasLannomexBLEDevice
 * instead enumerates the local HID devices through HidSharp and tests each one against the static,
 * settable lists in HIDOptions, which it reads fresh on every call. All state here is process-wide
 * static.
 */
using HidSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameController.ServiceHandler.Config
{
    /// <summary>
    /// 设备标识常量与判断工具
    /// </summary>
    public static class FDGDevice
    {
        public const int XBOX_VID = 0x45E;
        public const int XBOX_PID = 0x28E;

        /// <summary>
        /// These are lowercase, zero-padded four-digit hex text forms of the two integer ids above,
        /// for example 0x45E becomes "vid_045e".
        /// </summary>
        public const string SXBOX_VID = "vid_045e";
        public const string SXBOX_PID = "pid_028e";

        public const string HID_SERIAL = "mi_02";
        public const int HID_SERIAL_INDEX = 2;

        /// <summary>
        /// 判断设备标识是否包含 VID_045E、PID_028E、04B4 或 04B5
        /// </summary>
        public static bool IsLannomexDevice(string deviceIdStr)
        {
            // Uppercasing makes the test case-insensitive, and each token may appear anywhere in
            // the string. For example, "usb\vid_04b4&pid_2410" contains "04B4" and returns true. A
            // null argument throws on ToUpper.
            string upper = deviceIdStr.ToUpper();
            if (upper.Contains("VID_045E") || upper.Contains("PID_028E") || upper.Contains("04B4") || upper.Contains("04B5"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// VID/PID 白名单
        /// </summary>
        public static readonly int[] FDG_VIDS = { 0x4B4, 0x4B5 };
        public static readonly int[] FDG_PIDS = { 0x2410, 0x2411, 0x2412, 0x2413, 0x2414 };
        public static readonly string[] SFDG_VIDS = { "vid_04b4", "vid_04b4", "vid_04b4", "vid_04b5", "vid_04b4", "vid_04b5" };
        public static readonly string[] SFDG_PIDS = { "pid_2410", "pid_2411", "pid_2412", "pid_2413", "pid_2414", "pid_2415" };
        public static readonly List<string> BLEFDG_VIDS = new List<string> { "0137d7" };
        public static readonly List<string> BLEFDG_PIDS = new List<string> { "1001", "1002" };

        public static bool IsNeedSwitchXInput = false;

        /// <summary>
        /// 判断是否为 BLE 设备（字符串形式 VID/PID）
        /// </summary>
        public static bool IsLannomexBLEDevice(string vid, string pid)
        {
            // Both values are lowercased before the exact list lookup, so "0137D7" with "1002"
            // matches, but "137d7" does not.
            vid = vid.ToLower();
            pid = pid.ToLower();
            if (BLEFDG_VIDS.Contains(vid) && BLEFDG_PIDS.Contains(pid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否为 BLE 设备（设备标识字符串）
        /// </summary>
        public static bool IsLannomexBLEDevice(string deviceStr)
        {
            // Unlike the overload above, this is case-sensitive and does no normalising. A string
            // containing "37D7" and "PID&1002" returns true, while one with "37d7" returns false.
            if (deviceStr.Contains("37D7") && deviceStr.Contains("PID&10"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 扫描系统中是否存在支持的 HID 设备
        /// </summary>
        public static bool HasLannomexBLEDevice()
        {
            // ToList takes a snapshot of the device list at call time; devices attached later are
            // not seen until the next call.
            var devices = DeviceList.Local.GetHidDevices().ToList();
            foreach (var item in devices)
            {
                string productName;
                try
                {
                    // Reading the name can throw for a device that cannot be queried, and that
                    // device is then skipped rather than ending the scan.
                    productName = item.GetProductName();
                }
                catch (Exception)
                {
                    continue;
                }
                // The exact name match is tried first; the numeric VID/PID check is the fallback.
                // The scan returns on the first device that passes either test.
                if (HIDOptions.MatchProductNames.Contains(productName))
                {
                    Console.WriteLine($"HasTargetDevice deviceName: {productName}");
                    return true;
                }
                if (HIDOptions.SUPPORT_VIDS.Contains(item.VendorID) && HIDOptions.SUPPORT_PIDS.Contains(item.ProductID))
                {
                    Console.WriteLine($"HasTargetDevice vid: {item.VendorID}");
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// HID 设备选项
    /// </summary>
    internal class HIDOptions
    {
        public static int GetInfoIgnoreHeadCnt { get; set; } = 2;
        public static string MatchProductName { get; set; } = "Lannomex BS2";
        /// <summary>
        /// These names are matched exactly and case-sensitively. "Lannomex BS2Pro" in the PID map
        /// has no space and so is not in this list.
        /// </summary>
        public static string[] MatchProductNames { get; set; } = { "Lannomex BS2 Pro", "Lannomex BS2", "Lannomex BS1" };
        public static int[] SUPPORT_VIDS { get; set; } = { 0x37D7 };
        public static int[] SUPPORT_PIDS { get; set; } = { 0x1001, 0x1002 };

        public static Dictionary<int, string> PID_PRODUCTNAME_MAP { get; set; } = new Dictionary<int, string>
        {
            { 0x1001, "Lannomex BS2" },
            { 0x1002, "Lannomex BS2Pro" }
        };
    }
}
