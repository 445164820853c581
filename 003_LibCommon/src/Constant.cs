using System.Collections.Generic;
using System.Linq;
using LibCommon.Enums;
using LibCommon.Model.GamepadConfigBean;

namespace LibCommon
{
    /// <summary>
    /// Shared tables for the 32 gamepad key positions and the config packet counts. Key ids and
    /// names follow KeyCountService.keyCounts; ids 25, 26, 29-31 are unused slots.
    /// </summary>
    public static class Constant
    {
        // Config reads arrive as 10-byte packets numbered 0..N; these are N (XInputDataManager).
        public const byte PackLength = 52;        // FDGDeviceInfo's default PackageLength
        public const byte PackLengthV1New = 52;   // K1 on the new protocol keeps the v1 config
        public const byte PackLengthNew = 73;     // v2; GamepadConfigUtilsV3.GetPackageLength's fallback
        public const byte PackLengthNewV3 = 78;   // v3.0: 790 bytes, up to the name and its reserve
        public const byte PackLengthNewV31 = 83;  // v3.1: through the motion extras at 830-835
        public const byte LedPackLengthNew = 49;  // NewLedConfigBean: 20 header bytes + 16x10 RGB = 500

        public const string minSwitchFmVersion = "6.3.5.0";

        public static DeviceType CURRENT_DEVICE_TYPE;

        public static class KeyCateDefine
        {
            public static readonly int[] CommonKey = Enumerable.Range(0, 16).ToArray();
            public static readonly int[] FrontExtKey = { 16, 17 };
            public static readonly int[] BackExtKey = { 18, 19, 20, 21, 22, 23 };
            public static readonly int[] FuncKey = { 24, 27, 28 };
        }

        public static class GamePadKeyString
        {
            public static readonly Dictionary<int, string> KeyStrDic = new Dictionary<int, string>
            {
                { 0, "Up" }, { 1, "Right" }, { 2, "Down" }, { 3, "Left" },
                { 4, "A" }, { 5, "B" }, { 6, "Select" }, { 7, "X" },
                { 8, "Y" }, { 9, "Start" }, { 10, "LB" }, { 11, "RB" },
                { 12, "LT" }, { 13, "RT" }, { 14, "THL" }, { 15, "THR" },
                { 16, "C" }, { 17, "Z" }, { 18, "M1" }, { 19, "M2" },
                { 20, "M3" }, { 21, "M4" }, { 22, "M5" }, { 23, "M6" },
                { 24, "Menu" }, { 27, "HOME" }, { 28, "BACK" },
            };
        }

        // Display order is the key id order.
        public static readonly int[] GamepadKeyPriority = Enumerable.Range(0, 32).ToArray();
        public static readonly int[] GamepadKeyListPriority = Enumerable.Range(0, 32).ToArray();

        public static readonly KeyPosTypeEnum[] GamepadKeyPosType =
            Enumerable.Range(0, 32).Select(PosTypeOf).ToArray();

        public static readonly bool[] DefaultKeyOwnSetsDic =
            Enumerable.Range(0, 32).Select(i => GamePadKeyString.KeyStrDic.ContainsKey(i)).ToArray();

        /// <summary>Per-device key ownership by device id; devices not listed use the default.</summary>
        public static readonly Dictionary<int, bool[]> KeyOwnSetsDic = new Dictionary<int, bool[]>();

        /// <summary>Pictures are left empty: the app sets them per product resource folder.</summary>
        public static readonly Dictionary<int, GamePadKeyConfig> GamePadKeyConfigDic =
            Enumerable.Range(0, 32).ToDictionary(i => i, i => new GamePadKeyConfig
            {
                KeyId = i,
                KeyName = GamePadKeyString.KeyStrDic.TryGetValue(i, out var name) ? name : "",
                KeyPosType = PosTypeOf(i),
                ShowRes = "",
                MapShowRes = "",
                IsShow = DefaultKeyOwnSetsDic[i]
            });

        private static KeyPosTypeEnum PosTypeOf(int keyId)
        {
            if (KeyCateDefine.FrontExtKey.Contains(keyId)) return KeyPosTypeEnum.Ext;
            if (KeyCateDefine.BackExtKey.Contains(keyId)) return KeyPosTypeEnum.Side;
            return keyId < 16 ? KeyPosTypeEnum.Front : KeyPosTypeEnum.Fn;
        }
    }
}
