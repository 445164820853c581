/*
 * Turns Windows virtual-key codes and three mouse codes into short display names through two
 * dictionaries and two lookup methods. Both lookups return "Unknow" for a code that is not in
 * their table.
 */
using LibCommon.Utils;
using System;
using System.Collections.Generic;

namespace TorsaRa.Common.Constant
{
    public class VKMResources
    {
        /// <summary>
        /// Keyed by Windows virtual-key code. The initializer adds entries one at a time, so a
        /// duplicated code would throw when the type initializes; each code appears once now. Names
        /// are not unique: 91 and 92 both map to "WIN", so the table cannot be inverted by name.
        /// Generic Shift and Ctrl (16, 17) and their left/right codes (160 to 163) are all present,
        /// while Alt has only 164.
        /// </summary>
        public static Dictionary<uint, string> VK_CODE = new Dictionary<uint, string>(){
               {9, "TAB"},
                {13, "ENTER"},
                {16, "SHIFT"},
                {17, "CTRL"},
                {20, "CAPSLOCK"},
                {27, "ESC"},
                {32, "SPACE"},
                {34, "PgDn"},
                {33, "PgUp"},
                {36, "HOME"},
                {37, "LEFT"},
                {38, "UP"},
                {39, "RIGHT"},
                {40, "DOWN"},

                {48, "0"},
                {49, "1"},
                {50, "2"},
                {51, "3"},
                {52, "4"},
                {53, "5"},
                {54, "6"},
                {55, "7"},
                {56, "8"},
                {57, "9"},
                {65, "A"},
                {66, "B"},
                {67, "C"},
                {68, "D"},
                {69, "E"},
                {70, "F"},
                {71, "G"},
                {72, "H"},
                {73, "I"},
                {74, "J"},
                {75, "K"},
                {76, "L"},
                {77, "M"},
                {78, "N"},
                {79, "O"},
                {80, "P"},
                {81, "Q"},
                {82, "R"},
                {83, "S"},
                {84, "T"},
                {85, "U"},
                {86, "V"},
                {87, "W"},
                {88, "X"},
                {89, "Y"},
                {90, "Z"},
                {91, "WIN"},
                {92, "WIN"},

                {96, "NUM0"},
            {97, "NUM1"},
            {98, "NUM2"},
           {99,"NUM3"},
               {100, "NUM4"},
               {101, "NUM5"},
             {102,"NUM6"},
               {103, "NUM7"},
               {104,"NUM8"},
               {105,"NUM9"},

            {112,"F1"},
              {113, "F2"},
              {114, "F3"},
              {115, "F4"},
              {116, "F5"},
              {117, "F6"},
              {118, "F7"},
             {119,"F8"},
            {120,"F9"},
            {121,"F10"},
            {122,"F11"},
             {123,"F12"},

                {160, "LSHIFT"},
                {161, "RSHIFT"},
                {162, "LCTRL"},
                {163, "RCTRL"},
                {164, "ALT"},

                {166, "BROWSER_BACK"},
                {167, "BROWSER_FORWARD"},
                {168, "BROWSER_REFRESH"},
                {169, "BROWSER_STOP"},
                {170, "BROWSER_SEARCH"},
                {171, "BROWSER_FAVORITES"},
                {172, "BROWSER_HOME"},

                {173, "VOLUME_MUTE"},
                {174, "VOLUME_DOWN"},
                {175, "VOLUME_UP"},
                {176, "MEDIA_NEXT_TRACK"},
                {177, "MEDIA_PREV_TRACK"},

{186,"colon"},//:
{187,"ADD"}, //+
{188,"lessthan"},//<
{190,"morethan"},//>
{191,"question"},//?
{189,"MINUS"}, //-
{219,"bracketsl"},//【
{221,"bracketsr"},//】
{220,"pipe"},  //|
{222,"quote"}, // '

        };


        /// <summary>
        /// Three mouse codes; like VK_CODE this dictionary is public and mutable, so entries added
        /// at run time change what the lookups return.
        /// </summary>
        public static Dictionary<uint, string> VM_CODE = new Dictionary<uint, string>()
        {
                {514, "MCL"},
                {517, "MCR"},
                {520, "MCM"},
            };
        /// <summary>
        /// Returns the mapped name, for example 65 gives "A" and 164 gives "ALT"; any code not in
        /// VK_CODE, such as 165, gives "Unknow", spelled that way, which callers comparing strings
        /// must match.
        /// </summary>
        public static string GetKeyName(uint keyCode)
        {
            try
            {
                if (VK_CODE.TryGetValue(keyCode, out string value))
                {
                    return value;
                }
            }
            catch (Exception e)
            {
                // After logging, the same "Unknow" text is returned, so callers cannot tell a
                // failure from a missing code.
                FLog.LogException(e);
                TorsaRa.Common.Utils.ALiErrLogUtils.SendLogToServer(e);
                return "Unknow";
            }
            return "Unknow";
        }
        /// <summary>
        /// Same lookup against VM_CODE without a try/catch; 514 gives "MCL" and any unlisted code
        /// gives "Unknow".
        /// </summary>
        public static string GetMouseName(uint code)
        {
            if (VM_CODE.TryGetValue(code, out string value))
            {
                return value;
            }
            return "Unknow";
        }
    }
}
