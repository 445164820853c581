/*
 * Clamps integers and linearly rescales them between the 0–255 and 0–100 ranges.
 */
using System;

namespace TorsaRa.Common.Utils
{
    public static class RangeConverter
    {
        // 将 0-255 转换为 0-100
        public static int Convert255To100(int value)
        {
            // 确保值在范围内
            if (value < 0) value = 0;
            if (value > 255) value = 255;
            
            // 线性映射
            return (int)Math.Round((value / 255.0) * 100);
        }

        // 将 0-100 转换为 0-255
        public static int Convert100To255(int value)
        {
            // 确保值在范围内
            if (value < 0) value = 0;
            if (value > 100) value = 100;
            
            // 线性映射
            return (int)Math.Round((value / 100.0) * 255);
        }
    }
}
