/*
 * Turns database cell values into a string or a decimal without throwing.
 */
using System;
using System.Globalization;

namespace JALVINO.WMS.Common
{
    /// <summary>
    /// 值转换: null 与 DBNull 转为 "" 与 0
    /// </summary>
    public static class SIString
    {
        public static string TryStr(this object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        public static decimal TryDec(this object value)
        {
            decimal result;
            // Parses with NumberStyles.Any under the invariant culture; "1,234.5" gives 1234.5,
            // and null, DBNull or unparsable text gives 0.
            return decimal.TryParse(TryStr(value), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0m;
        }
    }
}
