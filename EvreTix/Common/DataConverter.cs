/*
 * CLng goes through CDouble, so both parse with the invariant culture and accept any number style.
 */
using System;
using System.Globalization;

namespace EvreTix.Common
{
    /// <summary>
    /// 类型转换，转换失败时返回 0 或 DateTime.MinValue
    /// </summary>
    public static class DataConverter
    {
        public static int CLng(object value)
        {
            // The cast truncates toward zero, so "3.9" gives 3 and "-3.9" gives -3.
            return (int)CDouble(value);
        }
        public static double CDouble(object value)
        {
            double result;
            // A null value becomes an empty string, which fails to parse and leaves result at 0.
            double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            return result;
        }
        public static DateTime CDate(object value)
        {
            DateTime result;
            if (value is DateTime) return (DateTime)value;
            // Unlike CDouble, this parses with the current culture.
            DateTime.TryParse(Convert.ToString(value), out result);
            return result;
        }
    }
}
