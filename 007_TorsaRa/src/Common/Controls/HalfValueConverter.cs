/*
 * Value converter that halves double inputs, such as a size turned into a radius or offset, and
 * passes any other value through unchanged. It converts one way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TorsaRa.Common.Controls
{
    public class HalfValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double originalValue)
            {
                return originalValue / 2.0;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
