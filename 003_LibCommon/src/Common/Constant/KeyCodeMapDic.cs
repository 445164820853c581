/*
 * Maps key names to numeric keyboard codes in one static dictionary that the static constructor
 * fills once; the class has no lookup methods of its own. Callers read KeyCode directly, and the
 * default string comparer makes lookups case-sensitive, so "PgUp" matches but "PGUP" does not.
 * Several names share a code, so a reverse lookup from code to name has no single answer.
 */
using System.Collections.Generic;


namespace LibCommon.Common.Constant
{
	public class KeyCodeMapDic
	{
		/// <summary>
		/// Dictionary.Add throws on a key already present, so a repeated name in the constructor
		/// would make type initialisation fail and leave the whole class unusable.
		/// </summary>
		public static Dictionary<string, long> KeyCode = new Dictionary<string, long>();

		static KeyCodeMapDic()
		{
			// 字母键
			KeyCode.Add("A", 30);
			KeyCode.Add("B", 48);
			KeyCode.Add("C", 46);
			KeyCode.Add("D", 32);
			KeyCode.Add("E", 18);
			KeyCode.Add("F", 33);
			KeyCode.Add("G", 34);
			KeyCode.Add("H", 35);
			KeyCode.Add("I", 23);
			KeyCode.Add("J", 36);
			KeyCode.Add("K", 37);
			KeyCode.Add("L", 38);
			KeyCode.Add("M", 50);
			KeyCode.Add("N", 49);
			KeyCode.Add("O", 24);
			KeyCode.Add("P", 25);
			KeyCode.Add("Q", 16);
			KeyCode.Add("R", 19);
			KeyCode.Add("S", 31);
			KeyCode.Add("T", 20);
			KeyCode.Add("U", 22);
			KeyCode.Add("V", 47);
			KeyCode.Add("W", 17);
			KeyCode.Add("X", 45);
			KeyCode.Add("Y", 21);
			KeyCode.Add("Z", 44);

			// 数字键
			KeyCode.Add("0", 11);
			// Digits follow the top-row order 1 to 9 and then 0, so "1" is 2, "9" is 10 and "0" is
			// 11.
			KeyCode.Add("1", 2);
			KeyCode.Add("2", 3);
			KeyCode.Add("3", 4);
			KeyCode.Add("4", 5);
			KeyCode.Add("5", 6);
			KeyCode.Add("6", 7);
			KeyCode.Add("7", 8);
			KeyCode.Add("8", 9);
			KeyCode.Add("9", 10);

			// 小键盘
			KeyCode.Add("NUM0", 82);
			KeyCode.Add("NUM1", 79);
			KeyCode.Add("NUM2", 80);
			KeyCode.Add("NUM3", 81);
			KeyCode.Add("NUM4", 75);
			KeyCode.Add("NUM5", 76);
			KeyCode.Add("NUM6", 77);
			KeyCode.Add("NUM7", 71);
			KeyCode.Add("NUM8", 72);
			KeyCode.Add("NUM9", 73);

			// 方向键
			KeyCode.Add("UP", 57416);
			// Codes above 255 carry 0xE0 in the high byte: UP is 57416 = 0xE048, whose low byte
			// 0x48 equals NUM8's 72.
			KeyCode.Add("DOWN", 57424);
			KeyCode.Add("LEFT", 57419);
			KeyCode.Add("RIGHT", 57421);

			// 功能键
			KeyCode.Add("RETURN", 28);
			KeyCode.Add("ENTER", 28);
			KeyCode.Add("SPACE", 57);
			KeyCode.Add("SHIFT", 42);
			KeyCode.Add("LSHIFT", 42);
			KeyCode.Add("RSHIFT", 54);
			KeyCode.Add("ALT", 56);
			KeyCode.Add("TAB", 15);
			KeyCode.Add("CAPSLOCK", 58);
			KeyCode.Add("CTRL", 29);
			KeyCode.Add("LCTRL", 29);
			// RCTRL is 57373 = 0xE01D, which is the LCTRL code 29 (0x1D) with 0xE0 above it.
			KeyCode.Add("RCTRL", 57373);
			KeyCode.Add("HOME", 57415);
			KeyCode.Add("DEL", 57427);
			KeyCode.Add("BACKSPACE", 14);

			// 方向箭头
			KeyCode.Add("↑", 57416);
			KeyCode.Add("↓", 57424);
			KeyCode.Add("←", 57419);
			KeyCode.Add("→", 57421);

			// Up2, Left2, Right2, Down2
			KeyCode.Add("UP2", 57416);
			KeyCode.Add("DOWN2", 57424);
			KeyCode.Add("LEFT2", 57419);
			KeyCode.Add("RIGHT2", 57421);

			// 括号和其他特殊字符
			KeyCode.Add("bracketsl", 26);
			KeyCode.Add("bracketsr", 27);
			KeyCode.Add("pipe", 43);
			KeyCode.Add("quote", 40);
			KeyCode.Add("lessthan", 51);
			KeyCode.Add("morethan", 52);
			KeyCode.Add("question", 53);
			KeyCode.Add("colon", 39);

			// 功能键和其他
			KeyCode.Add("WIN", 57435);
			KeyCode.Add("ESC", 1);
			KeyCode.Add("F1", 59);
			KeyCode.Add("F2", 60);
			KeyCode.Add("F3", 61);
			KeyCode.Add("F4", 62);
			KeyCode.Add("F5", 63);
			KeyCode.Add("F6", 64);
			KeyCode.Add("F7", 65);
			KeyCode.Add("F8", 66);
			KeyCode.Add("F9", 67);
			KeyCode.Add("F10", 68);
			KeyCode.Add("F11", 87);
			KeyCode.Add("F12", 88);
			KeyCode.Add("PgUp", 57417);
			KeyCode.Add("PgDn", 57425);

			// 特殊符号
			KeyCode.Add("-", 12);
			KeyCode.Add("MINUS", 12);
			KeyCode.Add("+", 13);
			KeyCode.Add("{", 26);
			KeyCode.Add("}", 27);
			KeyCode.Add(";", 39);
			KeyCode.Add("'", 40);
			KeyCode.Add("<", 51);
			KeyCode.Add(">", 52);
			KeyCode.Add("?", 53);
			KeyCode.Add("|", 43);
			// DIVIDE shares 53 with "?" and RSLASH, and SUB and MINUS share 12 with "-".
			KeyCode.Add("DIVIDE", 53);
			KeyCode.Add("SUB", 12);
			KeyCode.Add("ADD", 13);
			// NUMADD and NUMSUB hold the keypad plus and minus scan codes, 78 and 74.
			KeyCode.Add("NUMADD", 78);
			KeyCode.Add("NUMSUB", 74);
			KeyCode.Add("LSQB", 26);
			KeyCode.Add("RSQB", 27);
			KeyCode.Add("SEMI", 39);
			KeyCode.Add("QUOTA", 40);
			KeyCode.Add("COMMA", 51);
			KeyCode.Add("DOT", 52);
			KeyCode.Add("RSLASH", 53);
			KeyCode.Add("LSLASH", 43);
		}
	}
}
