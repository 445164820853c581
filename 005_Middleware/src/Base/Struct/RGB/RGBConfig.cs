/*
 * Stores an RGB lighting setup and serializes it to bytes: a six-byte header (two version bytes,
 * LoopStart, LoopEnd, LoopTime, LightScale) followed by one fixed-size block per color group, with
 * units indexed 0 to 9 here. The SetColor, SetRotateColors, SetMultiColors and SetStreamerColors
 * methods rewrite the units of the groups in Id and set the loop bounds for their pattern; the
 * byte[] cast then copies that state out. SetMultiColors and SetStreamerColors can replace the Id
 * array, which changes how many groups later calls touch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Middleware.Base.Struct.RGB
{
    public class RGBConfig
    {
        /// <summary>
        /// MaxIdCnt fixes how many group blocks the serialized form holds and is the bound
        /// ToColorList checks; MaxLoopEnd caps the LoopEnd that the list-based SetColor overloads
        /// compute.
        /// </summary>
        internal const UInt16 MaxIdCnt = 10;
        internal const byte MaxLoopEnd = 9;

        public byte[] Version { get; set; }
        public byte LoopStart { get; set; }
        public byte LoopEnd { get; set; }
        public byte LoopTime { get; set; }
        public byte LightScale { get; set; }
        public RGBColorGroup[] Id { get; set; }
        public Dictionary<BS2RGBMode, ExtRGBConfig> ExtRGBConfig { get; set; }
        /// <summary>
        /// Every one of the seven BS2RGBMode values gets an entry in ExtRGBConfig, so a lookup by
        /// any defined mode finds a key; Streamer, INTELLIGENT and STOP start with empty color
        /// lists.
        /// </summary>
        public RGBConfig()
        {
            this.Version = new byte[]{ 0, 2 };
            this.LoopStart = 0;
            this.LoopEnd = 1;
            this.LoopTime = 15;
            this.LightScale = 100;

            this.Id = new RGBColorGroup[MaxIdCnt];
            for (int i = 0; i < MaxIdCnt; i++)
            {
                this.Id[i] = new RGBColorGroup();
            }

            this.ExtRGBConfig = new Dictionary<BS2RGBMode, ExtRGBConfig>() {
            {  BS2RGBMode.Streamer, new ExtRGBConfig() { MaxColorNum = 6, MinColorNum = 1, IsSpeedSet = true, IsAddColorSet = true, IsAdjustColorSet = false, IsBrightnessSet = true, ColorList = new List<RGBColor>()} },
            {  BS2RGBMode.Rotate, new ExtRGBConfig() { MaxColorNum = 6, MinColorNum = 1, IsSpeedSet = true, IsAddColorSet = true, IsBrightnessSet = true, IsAdjustColorSet = true, ColorList = new List<RGBColor> { new RGBColor() { R = 0, G = 255, B = 0 }, new RGBColor() { R = 255, G = 0, B = 0 }, new RGBColor() { R = 0, G = 0, B = 255 }} } },
            {  BS2RGBMode.BREATHE, new ExtRGBConfig() { MaxColorNum = 5, MinColorNum = 1, IsSpeedSet = true, IsAddColorSet = true, IsAdjustColorSet = true, IsBrightnessSet = true, ColorList = new List<RGBColor> { new RGBColor() { R = 0, G = 0, B = 255 }, new RGBColor() { R = 0, G = 255, B = 0 }, new RGBColor() { R = 255, G = 0, B = 0 }} } },
            {  BS2RGBMode.PURE, new ExtRGBConfig() { MaxColorNum = 1, MinColorNum = 1, IsSpeedSet = false, IsAddColorSet = false, IsAdjustColorSet = true, IsBrightnessSet = true, ColorList = new List<RGBColor> { new RGBColor() { R = 0, G = 0, B = 255 }} } },
            {  BS2RGBMode.Multicolor, new ExtRGBConfig() { MaxColorNum = 3, MinColorNum = 3, IsSpeedSet = false, IsAddColorSet = true, IsAdjustColorSet = true, IsBrightnessSet = true, ColorList = new List<RGBColor>{ new RGBColor() { R = 0, G = 0, B = 255 }, new RGBColor() { R = 0, G = 255, B = 0 }, new RGBColor() { R = 255, G = 0, B = 0 }} } },
            {  BS2RGBMode.INTELLIGENT, new ExtRGBConfig() { MaxColorNum = 3, MinColorNum = 3, IsSpeedSet = true, IsAddColorSet = true, IsAdjustColorSet = true, IsBrightnessSet = true, ColorList = new List<RGBColor>()} },
            {  BS2RGBMode.STOP, new ExtRGBConfig() { MaxColorNum = 3, MinColorNum = 3, IsSpeedSet = true, IsAddColorSet = true, IsAdjustColorSet = true, IsBrightnessSet = true, ColorList = new List<RGBColor>()} }
                };
        }

        /// <summary>
        /// Six header bytes plus ten group blocks; the size does not depend on how many groups Id
        /// currently holds.
        /// </summary>
        public static int Length()
        {
            return 3 + 3 + (MaxIdCnt * RGBColorGroup.Length());
        }

        public static explicit operator byte[](RGBConfig src)
        {
            byte[] dst = new byte[Length()];
            dst[0] = src.Version[0];
            dst[1] = src.Version[1];
            dst[2] = src.LoopStart;
            dst[3] = src.LoopEnd;
            dst[4] = src.LoopTime;
            dst[5] = src.LightScale;
            // Group i lands at offset 6 + i x group length. When Id holds only six groups, as
            // after SetMultiColors, slots 6 to 9 stay as the zero bytes of the new array.
            for (int i = 0; i < src.Id.Length; i++)
            {
                Buffer.BlockCopy((byte[])src.Id[i], 0, dst, 6 + i * RGBColorGroup.Length(), RGBColorGroup.Length());
            }

            return dst;
        }

        /// <summary>
        /// Fills every group with one color; without twinkling LoopEnd becomes 0, with twinkling it
        /// keeps its previous value.
        /// </summary>
        public void SetColor(Color c, bool twinkling = false)
        {
            if (!twinkling)
            {
                LoopEnd = 0;
            }
            for (int i = 0; i < Id.Length; i++)
            {
                Id[i].Set(c, twinkling);
            }
        }

        public void SetColor(List<Color> color_set, RGBMode mode = RGBMode.BREATHE)
        {
            // LoopEnd is 2n - 1 for n colors, capped at 9: 3 colors give 5, 6 colors give 11 and
            // are capped to 9. An empty list yields -1, which in an unchecked context becomes 255
            // in the byte cast and is then capped to 9.
            LoopEnd = Math.Min((byte)(color_set.Count * 2 - 1), MaxLoopEnd);
            for (int id = 0; id <Id.Length ; id++)
            {
                Id[id].Set(color_set, mode);
            }
        }

        public void SetColor(List<Color> color_set, BS2RGBMode mode = BS2RGBMode.BREATHE)
        {
            // PURE uses LoopEnd 0 whatever the list size; other modes use the same capped 2n - 1
            // rule as the RGBMode overload.
            if (mode == BS2RGBMode.PURE)
            {
                LoopEnd = 0;
            }
            else
            {
                LoopEnd = Math.Min((byte)(color_set.Count * 2 - 1), MaxLoopEnd);
            }
            int length = Math.Min(MaxIdCnt, this.Id.Length);
            for (int id = 0; id < length; id++)
            {
                Id[id].Set(color_set, mode);
            }
        }

        public void SetRotateColors(List<Color> color_set)
        {
            // An empty list leaves everything unchanged; otherwise all ten units of up to ten
            // groups are blackened first, so units no color reaches stay black.
            if (color_set.Count <= 0) { return; }

            LoopEnd = 5;
            LoopStart = 0;
            for(int i = 0; i < 10; i++)
            {
                if (i >= this.Id.Length) break;
                for(int j = 0;j < 10; j++)
                {
                    Id[i].Unit[j].Set(Color.Black);
                }
            }
            for (int i = 0; i < 6; i++)
            {
                if (i >= this.Id.Length) break;
                for (int j = 0; j < color_set.Count; j++)
                {
                    // Color j goes to unit (j - i) mod 6, so each group is the previous one
                    // rotated one unit lower. With colors A, B, C, group 0 holds them at units 0
                    // to 2, while group 2 holds C at 0, A at 4 and B at 5. A seventh color wraps
                    // onto the first color's unit and overwrites it.
                    var index = (6 + j - i) % 6;
                    Id[i].Unit[index].Set(color_set[j]);
                }
            }
        }

        public void SetMultiColors(List<Color> color_set)
        {
            if (color_set.Count <= 0) { return; }

            int length = 6;
            // The old groups are discarded for six new ones; afterwards serialization writes zeros
            // for groups 6 to 9 and the BS2RGBMode SetColor touches only six groups.
            this.Id = new RGBColorGroup[length];
            for (int i = 0; i < length; i++)
            {
                Id[i] = new RGBColorGroup();
            }
            LoopStart = 0;
            LoopEnd = 0;
            // At most three colors are used: group i and group i + 3 both get color i in unit 0
            // with units 1 to 9 black. With two colors, groups 2 and 5 keep the contents of a new
            // RGBColorGroup.
            int size = Math.Min(color_set.Count, 3);
            for (int i = 0; i < size; i++)
            {
                Id[i].Unit[0].Set(color_set[i]);
                for (int j = 1; j < 10; j++)
                {
                    Id[i].Unit[j].Set(Color.Black);
                }
            }
            for (int i = 0; i < size; i++)
            {
                Id[i + 3].Unit[0].Set(color_set[i]);
                for (int j = 1; j < 10; j++)
                {
                    Id[i + 3].Unit[j].Set(Color.Black);
                }
            }
        }

        /// <summary>
        /// Writes a fixed six-color cycle: groups 0, 1 and 2 start at color1, color2 and color3 and
        /// run through all six colors in order, wrapping. Groups 3 to 5 repeat groups 0 to 2, units
        /// 6 to 9 are black, and groups 6 onward are left as they were.
        /// </summary>
        public void SetStreamerColors()
        {
            LoopStart = 0;
            LoopEnd = 5;

            // 确保Id有足够的元素
            if (this.Id.Length < 6)
            {
                // This makes indexes 0 to 5 below valid; a six-group Id from SetMultiColors is
                // kept as it is.
                this.Id = new RGBColorGroup[10];
                for (int i = 0; i < 10; i++)
                {
                    Id[i] = new RGBColorGroup();
                }
            }

            // 定义颜色
            Color color1 = Color.FromArgb(255, 0, 0, 255);   // 纯蓝色
            Color color2 = Color.FromArgb(255, 0, 127, 127); // 蓝绿色
            Color color3 = Color.FromArgb(255, 0, 255, 0);   // 绿色
            Color color4 = Color.FromArgb(255, 127, 127, 0); // 橄榄色
            Color color5 = Color.FromArgb(255, 255, 0, 0);   // 纯红色
            Color color6 = Color.FromArgb(255, 127, 0, 127); // 紫色

            // 设置第一组 (id=1)
            SetUnitColor(Id[0], 0, color1);
            SetUnitColor(Id[0], 1, color2);
            SetUnitColor(Id[0], 2, color3);
            SetUnitColor(Id[0], 3, color4);
            SetUnitColor(Id[0], 4, color5);
            SetUnitColor(Id[0], 5, color6);

            // 清除其余单元 (index 6-9)
            ClearRemainingUnits(Id[0], 6);

            // 设置第二组 (id=2)
            SetUnitColor(Id[1], 0, color2);
            SetUnitColor(Id[1], 1, color3);
            SetUnitColor(Id[1], 2, color4);
            SetUnitColor(Id[1], 3, color5);
            SetUnitColor(Id[1], 4, color6);
            SetUnitColor(Id[1], 5, color1);
            ClearRemainingUnits(Id[1], 6);

            // 设置第三组 (id=3)
            SetUnitColor(Id[2], 0, color3);
            SetUnitColor(Id[2], 1, color4);
            SetUnitColor(Id[2], 2, color5);
            SetUnitColor(Id[2], 3, color6);
            SetUnitColor(Id[2], 4, color1);
            SetUnitColor(Id[2], 5, color2);
            ClearRemainingUnits(Id[2], 6);

            // 设置第四组 (id=4)
            SetUnitColor(Id[3], 0, color1);
            SetUnitColor(Id[3], 1, color2);
            SetUnitColor(Id[3], 2, color3);
            SetUnitColor(Id[3], 3, color4);
            SetUnitColor(Id[3], 4, color5);
            SetUnitColor(Id[3], 5, color6);
            ClearRemainingUnits(Id[3], 6);

            // 设置第五组 (id=5)
            SetUnitColor(Id[4], 0, color2);
            SetUnitColor(Id[4], 1, color3);
            SetUnitColor(Id[4], 2, color4);
            SetUnitColor(Id[4], 3, color5);
            SetUnitColor(Id[4], 4, color6);
            SetUnitColor(Id[4], 5, color1);
            ClearRemainingUnits(Id[4], 6);

            // 设置第六组 (id=6)
            SetUnitColor(Id[5], 0, color3);
            SetUnitColor(Id[5], 1, color4);
            SetUnitColor(Id[5], 2, color5);
            SetUnitColor(Id[5], 3, color6);
            SetUnitColor(Id[5], 4, color1);
            SetUnitColor(Id[5], 5, color2);
            ClearRemainingUnits(Id[5], 6);
        }

        // 辅助方法：设置指定单元颜色
        private void SetUnitColor(RGBColorGroup group, int unitIndex, Color color)
        {
            // An index of 10 or more is skipped without error.
            if (unitIndex < 10)
            {
                group.Unit[unitIndex].Set(color);
            }
        }

        // 辅助方法：清除剩余单元（设置为黑色）
        private void ClearRemainingUnits(RGBColorGroup group, int startIndex)
        {
            for (int i = startIndex; i < 10; i++)
            {
                group.Unit[i].Set(Color.Black);
            }
        }

        public List<Color> ToColorList(RGBMode mode, int id = 0)
        {
            // Only the upper bound against MaxIdCnt is checked, so a negative id, or an id from 6
            // to 9 after SetMultiColors shrank Id to six groups, fails at the array index with
            // IndexOutOfRangeException.
            if (id >= RGBConfig.MaxIdCnt)
                throw new ArgumentOutOfRangeException("id");

            return Id[id].ToColorList(mode);
        }

        public List<Color> ToColorList(BS2RGBMode mode, int id = 0)
        {
            if (id >= RGBConfig.MaxIdCnt)
                throw new ArgumentOutOfRangeException("id");

            return Id[id].ToColorList(mode);
        }

        public void SetSpeed(ushort interval)
        {
            // The cast keeps the low eight bits in an unchecked context, so 300 becomes 44, while
            // values up to 255 pass unchanged.
            this.LoopTime = (byte)interval;
        }

    }
    /// <summary>
    /// Per-mode record of the minimum and maximum color counts, four boolean flags and a color
    /// list; the RGBConfig constructor creates one for each BS2RGBMode value.
    /// </summary>
    public class ExtRGBConfig
    {
        public int MaxColorNum { get; set; }

        public int MinColorNum { get; set; }

        public bool IsSpeedSet { get; set; }

        public bool IsAddColorSet { get; set; }

        public bool IsAdjustColorSet { get; set; }

        public bool IsBrightnessSet { get; set; }

        public List<RGBColor> ColorList { get; set; }
    }
}
