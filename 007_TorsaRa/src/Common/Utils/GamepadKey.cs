using System.Collections.Generic;
using System.Linq;
using static LibCommon.Constant.GamePadKeyString;

namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Key index and key id names of the pad. A key index is byte * 8 + bit of the key bytes a
    /// macro records: bytes 0-2 are the buttons (ids 0-23, as LibCommon's key table), bytes 4 and
    /// 6 the left and right stick sectors, bit 0 of bytes 5 and 7 the stick's return to centre.
    /// Both sticks share the direction ids 161-168 (the macro step state, 2 left or 3 right, tells
    /// them apart) and the centre id 160, which is named "M6".
    /// </summary>
    public class GamepadKey
    {
        private const int CenterId = 160;

        /// <summary>
        /// Stick sectors in bit order: bit 0 is up-right, going clockwise to bit 7, up.
        /// </summary>
        public static string[] LeftJoyKeyNames = { "LUpRight", "LRight", "LDownRight", "LDown", "LDownLeft", "LLeft", "LUpLeft", "LUp" };

        public static string[] RightJoyKeyNames = { "RUpRight", "RRight", "RDownRight", "RDown", "RDownLeft", "RLeft", "RUpLeft", "RUp" };

        /// <summary>
        /// MapData values a pad key burst may hold: the ids of the buttons.
        /// </summary>
        public static List<string> BrustGamePadKeyNames = Enumerable.Range(0, 24).Select(i => i.ToString()).ToList();

        /// <summary>
        /// Key index to the id a macro step stores.
        /// </summary>
        public static int[] KeyIdDic = Enumerable.Range(0, 64).Select(i =>
            i >= 32 && i < 40 || i >= 48 && i < 56 ? CenterId + 1 + i % 8 :
            i == 40 || i == 56 ? CenterId : i).ToArray();

        /// <summary>
        /// Name of a key index, or of a stored id (stick ids read as the left stick).
        /// </summary>
        public static string GetGamePadKeyName(int keyIndex)
        {
            if (keyIndex >= 32 && keyIndex < 40) return LeftJoyKeyNames[keyIndex - 32];
            if (keyIndex >= 48 && keyIndex < 56) return RightJoyKeyNames[keyIndex - 48];
            if (keyIndex == 40 || keyIndex == 56) keyIndex = CenterId;
            return GetGamePadKeyNameJoystick(keyIndex, 2);
        }

        /// <summary>
        /// Name of a stored id; state 3 reads a stick id as the right stick.
        /// </summary>
        public static string GetGamePadKeyNameJoystick(int btn, int state)
        {
            if (btn == CenterId) return "M6";
            if (btn > CenterId && btn <= CenterId + 8)
            {
                return (state == 3 ? RightJoyKeyNames : LeftJoyKeyNames)[btn - CenterId - 1];
            }
            return KeyStrDic.TryGetValue(btn, out var name) ? name : "unknow";
        }
    }
}
