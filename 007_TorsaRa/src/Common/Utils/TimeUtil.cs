/*
 * Returns the current local date, or date and hour, as one integer built from its digits, so later
 * times give larger numbers.
 */
using System;

namespace TorsaRa.Common.Utils
{
    class TimeUtil
    {
        public static int GetIntDateNow()
        {
            var strDateNow = DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
            return System.Convert.ToInt32(strDateNow, System.Globalization.CultureInfo.CurrentCulture);
        }
        public static int GetIntDateNowHour()
        {
            // The ten-digit value still fits in an int through the year 2147.
            var strDateNow = DateTime.Now.ToString("yyyyMMddHH", System.Globalization.CultureInfo.CurrentCulture);
            return System.Convert.ToInt32(strDateNow, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
