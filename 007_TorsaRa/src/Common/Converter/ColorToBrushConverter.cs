/*
 * Converts between a WPF Color and a SolidColorBrush for data binding: Convert wraps any Color in
 * a new brush, ConvertBack returns a SolidColorBrush's Color, and any other input, including null,
 * maps to transparent.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TorsaRa.Common.Converter
{
    public class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color)
            {
                Color color = (Color)value;
                return new SolidColorBrush(color);
            }
            return new SolidColorBrush(Colors.Transparent); // 返回默认颜色或透明颜色
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush)
            {
                SolidColorBrush brush = (SolidColorBrush)value;
                return brush.Color;
            }
            return Colors.Transparent; // 返回默认颜色或透明颜色
        }
    }
}
