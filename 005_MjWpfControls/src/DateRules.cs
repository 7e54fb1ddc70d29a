using System;
using System.Globalization;

namespace MjWpfControls
{
    /// <summary>날짜 입력 상자들의 값 규칙(WPF 형식을 쓰지 않음).</summary>
    public static class DateRules
    {
        /// <summary>SQL과 화면에 쓰는 날짜 글자 형식.</summary>
        public const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// 편집 값(DateTime, "yyyy-MM-dd" 같은 글자, null/DBNull/빈 글자)을 날짜로. 시각은 버린다.
        /// 비었으면 null, 날짜로 읽을 수 없는 글자면 FormatException.
        /// </summary>
        public static DateTime? ToDate(object _value)
        {
            if (_value == null || _value is DBNull)
                return null;
            if (_value is DateTime)
                return ((DateTime)_value).Date;

            string s = _value.ToString().Trim();
            if (s.Length == 0)
                return null;

            DateTime d;
            if (DateTime.TryParseExact(s, new[] { DateFormat, "yyyyMMdd", "yyyy.MM.dd", "yyyy/MM/dd" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d.Date;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                return d.Date;
            throw new FormatException("날짜 형식이 아닙니다: " + s);
        }

        /// <summary>날짜를 "yyyy-MM-dd"로. 없으면 빈 글자.</summary>
        public static string ToText(DateTime? _date)
        {
            return _date.HasValue ? _date.Value.ToString(DateFormat, CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>이번 달의 첫날과 마지막 날.</summary>
        public static void ThisMonth(DateTime _today, out DateTime _first, out DateTime _last)
        {
            _first = new DateTime(_today.Year, _today.Month, 1);
            _last = _first.AddMonths(1).AddDays(-1);
        }
    }
}
