/*
 * Models a lighting effect as ten RGB slots that pack into a 30-byte array, three bytes per slot
 * in R, G, B order. The Set overloads fill slots from one colour or a list according to the
 * lighting mode and write black into unused slots. The ToColorList overloads read the non-black
 * slots back, so black acts as the empty marker in both directions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Middleware.Base.Struct.RGB
{
    public class RGBColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Length()
        {
            return 3;
        }
        /// <summary>
        /// Packs the colour as R, G, B without alpha; Get rebuilds it fully opaque.
        /// </summary>
        public static explicit operator byte[] (RGBColor src)
        {
            return new byte[] { src.R, src.G, src.B };
        }
        public void Set(Color c)
        {
            R = c.R;
            G = c.G;
            B = c.B;
        }

        public Color Get(){
            return Color.FromArgb(255,(int)R,(int)G,(int)B);
        }
        public bool EqualBalck()
        {
            return R == 0 && G == 0 && B == 0;
        }
    }
    public class RGBColorGroup
    {
        /// <summary>
        /// 灯塔效果组最大数量
        /// </summary>
        internal const int MaxCnt = 10;
        public RGBColor[] Unit { get; set; }
        /// <summary>
        /// Every slot starts black except slot 1, which starts blue.
        /// </summary>
        public RGBColorGroup()
        {
            Unit = new RGBColor[MaxCnt];
            for (int i = 0; i < MaxCnt; i++)
            {
                Unit[i] = new RGBColor();
                if (i == 1)
                {
                    Unit[i].Set(Color.Blue);
                }
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Length()
        {
            return MaxCnt * RGBColor.Length();
        }
        /// <summary>
        /// Slot i lands at offset i*3, so slot 2 fills bytes 6 to 8 of the 30-byte result.
        /// </summary>
        public static explicit operator byte[] (RGBColorGroup src)
        {
            byte[] temp = new byte[Length()];
            for (int i = 0; i < MaxCnt; i++)
            {
                Buffer.BlockCopy((byte[])src.Unit[i], 0, temp, i * RGBColor.Length(), RGBColor.Length());
            }
            return temp;
        }
        /// <summary>
        /// Without twinkling, slot 0 gets c and every other slot is black. With twinkling, the even
        /// slots 0, 2, 4, 6 and 8 get c and the odd slots are black.
        /// </summary>
        public void Set(Color c, bool twinkling)
        {
            Color temp = twinkling ? Color.Black : c;

            //星星模式下只有奇数有效，所以只能使用奇数显示关闭与呼吸，
            if (!twinkling)
            {
                for (int i = 0; i < MaxCnt; i++)
                {
                    Unit[i].Set(i==0?c: Color.Black);
                }
                return;
            }
            for (int i = 0; i < MaxCnt; i++)
            {
                Unit[i].Set(i % 2 == 0 ? c : temp);
            }
        }

        /// <summary>
        /// An empty list leaves the slots unchanged. Slots above twice the list size are black, odd
        /// slot i takes color_set[i/2 % Count], and even slots repeat that colour only in FADE.
        /// With colours A and B: slot 1 is A, slot 3 is B, slot 4 is A in FADE and black otherwise,
        /// and slots 5 to 9 are black.
        /// </summary>
        public void Set(List<Color> color_set, RGBMode mode)
        {
            if(color_set.Count<=0){
                return;
            }
            for (int i = 0; i < MaxCnt; i++)
            {

                if(i>color_set.Count*2){
                    Unit[i].Set(Color.Black);
                    continue;
                }
                if(i%2==0)
                Unit[i].Set(mode== RGBMode.FADE?color_set[i / 2 % color_set.Count]:Color.Black);
                else
                Unit[i].Set(color_set[i / 2 % color_set.Count]);
            }
        }
        /// <summary>
        /// PURE puts the first colour in slot 0 alone. Any other mode fills the odd slots as the
        /// RGBMode overload does and leaves the even slots black.
        /// </summary>
        public void Set(List<Color> color_set, BS2RGBMode mode)
        {
            if(color_set.Count<=0){
                return;
            }
            if(mode == BS2RGBMode.PURE)
            {
                for (int i = 0; i < MaxCnt; i++)
                {
                    Unit[i].Set(i == 0 ? color_set[0] : Color.Black);
                }
                return;
            }
            for (int i = 0; i < MaxCnt; i++)
            {
                if(i > color_set.Count * 2)
                {
                    Unit[i].Set(Color.Black);
                    continue;
                }
                if(i%2==0)
                Unit[i].Set(mode == BS2RGBMode.PURE ? color_set[i / 2 % color_set.Count] : Color.Black);
                else
                Unit[i].Set(color_set[i / 2 % color_set.Count]);
            }
        }


        /// <summary>
        /// Writes the colours into consecutive slots starting at 0; colours past the tenth are
        /// dropped and any leftover slots turn black.
        /// </summary>
        public void SetRotate(List<Color> color_set)
        {
            if (color_set.Count <= 0)
            {
                return;
            }

            int setNumber = Math.Min(color_set.Count, MaxCnt);

            for (int i = 0; i < setNumber; i++)
            {
                Unit[i].Set(color_set[i % color_set.Count]);
            }

            for (int i = setNumber; i < MaxCnt; i++)
            {
                Unit[i].Set(Color.Black);
            }
        }

        /// <summary>
        /// FADE skips the even slots, which hold copies of the odd ones in that mode. Black slots
        /// are always left out, so a black colour set by the caller does not come back.
        /// </summary>
        public List<Color> ToColorList(RGBMode mode)
        {
            List<Color> list = new();
            for (int i = 0; i < MaxCnt; i++)
            {
                if (mode == RGBMode.FADE && i % 2 == 0)
                {
                    continue;
                }
                if (!Unit[i].EqualBalck())
                {
                    list.Add(Unit[i].Get());
                }
            }
            return list;
        }

        /// <summary>
        /// Streamer skips every slot, so it always returns an empty list; other modes return all
        /// non-black slots in order.
        /// </summary>
        public List<Color> ToColorList(BS2RGBMode mode)
        {
            List<Color> list = new();
            for(int i = 0; i < MaxCnt; i++) 
            { 
                if (mode == BS2RGBMode.Streamer)
                {
                    continue;
                }
                if (!Unit[i].EqualBalck())
                {
                    list.Add(Unit[i].Get());
                }
            }
            return list;
        }
    }
}
