/*
 * Converts between List and ObservableCollection by copying the elements into a new collection. It
 * also converts between colour forms: hex strings, RGB byte or int arrays, lists of components and
 * hue-saturation-brightness values. The results are opaque System.Drawing colours or "#RRGGBB"
 * text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace TorsaRa.Common.Utils
{
    public static class ConvertUtils
    {
        /// <summary>
        /// ObservableCollection与List的转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">要转换成的</param>
        /// <returns></returns>
        public static ObservableCollection<T> Convert<T>(this List<T> source)
        {
            var result = new ObservableCollection<T>(source);
            return result;
        }

        /// <summary>
        /// ObservableCollection与List的转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">要转换成的</param>
        /// <returns></returns>
        public static List<T> Convert<T>(this ObservableCollection<T> source)
        {
            var result = new List<T>(source);
            return result;
        }

        public static System.Drawing.Color StringToColor(string HexRGBColor)
        {
            // Only the leading '#' is stripped, and a short value is right-padded with zeros, so
            // "#F0" becomes "F00000" and gives (240, 0, 0); beyond six characters only the first
            // six are read, and non-hex digits throw a FormatException.
            string _color = HexRGBColor.TrimStart('#');
            if (_color.Length < 6)
            {
                _color = _color.PadRight(6, '0');
            }

            return System.Drawing.Color.FromArgb(
                int.Parse(_color.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                int.Parse(_color.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                int.Parse(_color.Substring(4, 2), System.Globalization.NumberStyles.HexNumber));
        }

        public static System.Drawing.Color RGBBytesToColor(byte[] rgb)
        {

            // Each byte is written as two hex digits and parsed back, which gives the same value;
            // the array needs at least three elements.
            return System.Drawing.Color.FromArgb(
                int.Parse(rgb[0].ToString("X2"), System.Globalization.NumberStyles.HexNumber),
                int.Parse(rgb[1].ToString("X2"), System.Globalization.NumberStyles.HexNumber),
                int.Parse(rgb[2].ToString("X2"), System.Globalization.NumberStyles.HexNumber));
        }

        public static List<int> ColorStringToList(string colorStr)
        {
            var ret = new List<int>();
            string _color = colorStr.TrimStart('#');
            // Uses the same padding as StringToColor, so "#0A0B" becomes "0A0B00" and yields [10,
            // 11, 0].
            _color = (_color.Length < 6) ? _color.PadRight(6, '0') : _color;

            for (int i = 0; i < 6; i += 2)
            {
                ret.Add(int.Parse(_color.Substring(i, 2), System.Globalization.NumberStyles.HexNumber));
            }

            return ret;
        }

        public static System.Drawing.Color RGBBytesToColor(int[] intRgb)
        {

            // A component outside 0-255 parses to a number that FromArgb rejects with an
            // ArgumentException.
            return System.Drawing.Color.FromArgb(
                int.Parse(intRgb[0].ToString("X2"), System.Globalization.NumberStyles.HexNumber),
                int.Parse(intRgb[1].ToString("X2"), System.Globalization.NumberStyles.HexNumber),
                int.Parse(intRgb[2].ToString("X2"), System.Globalization.NumberStyles.HexNumber));
        }

        public static string RGBToHex(int[] rgb)
        {
            // Any array that does not have exactly three elements falls back to black.
            if (rgb.Length != 3)
            {
                return "#000000";
            }

            // For example, [255, 128, 0] gives "#FF8000".
            return $"#{rgb[0]:X2}{rgb[1]:X2}{rgb[2]:X2}"; // Converts to hex and pads to 2 characters with zeros
        }

        /// <summary>Hue (degrees, 0-360), saturation and brightness (0-1) to RGB.</summary>
        public static System.Drawing.Color HsbToRgb(double h, double s, double b)
        {
            // Wraps the hue into 0-360, including negative hues (-90 becomes 270), then divides by
            // 60 to get a sector from 0 up to but not including 6; the sector's integer part picks
            // the branch below.
            h = ((h % 360) + 360) % 360 / 60;
            // c is the chroma, x is the second-largest component within the sector, and m is the
            // amount added to all three components to reach the brightness.
            double c = b * s, x = c * (1 - Math.Abs(h % 2 - 1)), m = b - c;
            (double r, double g, double bl) = (int)h switch
            {
                0 => (c, x, 0d), 1 => (x, c, 0d), 2 => (0d, c, x),
                3 => (0d, x, c), 4 => (x, 0d, c), _ => (c, 0d, x),
            };
            // For h 30, s 1, b 1: sector 0.5, c 1, x 0.5 and m 0 give (1, 0.5, 0), and since
            // Math.Round rounds 127.5 to the even 128, the colour is (255, 128, 0).
            return System.Drawing.Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((bl + m) * 255));
        }
    }
}
