/*
 * Date helpers that give month boundaries as DateTime values or "yyyy-MM-dd" strings, format
 * loosely typed values as dates, and read the current time, preferring the database server's
 * clock. The string methods are extension methods built on the DateTime ones.
 */
using System;

namespace Fenvonix.Modules
{
    /// <summary>
    /// 날짜 도구
    /// </summary>
    public static class DateTimeUtil
    {
        public static DateTime FirstDayOfMonth(DateTime _date)
        {
            return new DateTime(_date.Year, _date.Month, 1);
        }

        public static DateTime LastDayOfMonth(DateTime _date)
        {
            // DaysInMonth accounts for leap years, so 2024-02-10 gives 2024-02-29.
            return new DateTime(_date.Year, _date.Month, DateTime.DaysInMonth(_date.Year, _date.Month));
        }

        public static string FirstDayOfMonthToString(this DateTime _date)
        {
            return FirstDayOfMonth(_date).ToString("yyyy-MM-dd");
        }

        public static string LastDayOfMonthToString(this DateTime _date)
        {
            return LastDayOfMonth(_date).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 날짜를 "yyyy-MM-dd" 문자열로. 날짜가 아니면 값 그대로의 문자열 (null 이면 빈 문자열)
        /// </summary>
        public static string GetDate(this object _value)
        {
            // Null and DBNull both give an empty string.
            if (_value == null || _value == DBNull.Value) return string.Empty;
            if (_value is DateTime) return ((DateTime)_value).ToString("yyyy-MM-dd");

            DateTime d;
            // A string that parses as a date is reformatted. Any other value comes back as its
            // ToString, so "abc" stays "abc".
            if (DateTime.TryParse(_value.ToString(), out d)) return d.ToString("yyyy-MM-dd");
            return _value.ToString();
        }

        /// <summary>
        /// 현재 시각. _isServerTime 이면 DB 서버 시각(NOW())을 쓰고, 읽지 못하면 이 PC 의 시각.
        /// </summary>
        public static DateTime GetNetworkTimeSafe(bool _isServerTime)
        {
            if (_isServerTime && GVar.Db != null)
            {
                // An exception from the query is swallowed. A result that fails to parse also
                // falls through to the local clock below.
                try
                {
                    DateTime d;
                    if (DateTime.TryParse(GVar.Db.ExecuteScalar("SELECT NOW()", true), out d)) return d;
                }
                catch (Exception)
                {
                }
            }
            return DateTime.Now;
        }
    }
}
