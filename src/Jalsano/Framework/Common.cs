using System;
using System.Globalization;

namespace Jalsano.Framework
{
    /// <summary>
    /// Conversions used by the screens: blank or bad input gives 0, an empty string or
    /// DefaultDate, never an exception.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The date that stands for "no date".
        /// </summary>
        public static readonly DateTime DefaultDate = new DateTime(1900, 1, 1);

        public static int ConvertToInt(object value)
        {
            int result;
            return int.TryParse(ConvertToString(value).Trim(), out result) ? result : 0;
        }

        public static int ConvertToInt(this string value)
        {
            return ConvertToInt((object)value);
        }

        public static double ConvertToDouble(object value)
        {
            double result;
            return double.TryParse(ConvertToString(value).Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        /// <summary>
        /// Reads a dd/MM/yyyy date; empty, null or unreadable text gives DefaultDate.
        /// </summary>
        public static DateTime ConvertToDateTime(object value)
        {
            DateTime result;
            return DateTime.TryParseExact(ConvertToString(value).Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DefaultDate;
        }

        public static string ConvertToString(object value)
        {
            return (value == null || value == DBNull.Value) ? string.Empty : value.ToString();
        }
    }
}
