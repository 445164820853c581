/*
 * Holds a trigger value mapping as plain auto-properties: a type, zero and end values, two control
 * points, and a Pointers array. No shown code sets Pointers, so it stays null.
 */
using System;

namespace LibCommon.Model.GamepadConfigBean
{
    public class Curve
    {
        public int Type { get; set; }
        /// <summary>
        /// 扳机的零值
        /// </summary>
        public int Zero { get; set; }
        /// <summary>
        /// 扳机的末端
        /// </summary>
        public int End { get; set; }
        public int Point0_X { get; set; }
        public int Point0_Y { get; set; }
        public int Point1_X { get; set; }
        public int Point1_Y { get; set; }
        public System.Reflection.Pointer[] Pointers { get; set; }
    }
}
