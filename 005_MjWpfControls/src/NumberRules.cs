using System;
using System.Globalization;

namespace MjWpfControls
{
    /// <summary>숫자 입력 상자들의 읽기/표시 규칙(WPF 형식을 쓰지 않음).</summary>
    public static class NumberRules
    {
        /// <summary>소수 자리를 정하지 않았을 때(DecimalPlaces &lt; 0) 남기는 최대 소수 자리.</summary>
        public const int MaxFreeDecimals = 10;

        /// <summary>숫자 상자에 칠 수 있는 글자: 숫자, 부호, 소수점, 천 단위 쉼표.</summary>
        public static bool IsNumberInput(string _text)
        {
            foreach (char c in _text)
            {
                if ((c < '0' || c > '9') && c != '-' && c != '.' && c != ',')
                    return false;
            }
            return true;
        }

        /// <summary>쉼표가 든 표시 글자를 값으로 읽는다. 비었거나 숫자가 아니면 0.</summary>
        public static decimal ParseValue(string _text)
        {
            decimal value;
            if (TryParse(_text, out value))
                return value;
            return 0m;
        }

        static bool TryParse(string _text, out decimal _value)
        {
            _value = 0m;
            if (_text == null) return false;
            string s = _text.Replace(",", string.Empty).Trim();
            if (s.Length == 0) return false;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out _value);
        }

        /// <summary>
        /// 천 단위 쉼표를 넣어 보이는 글자. 소수는 _decimalPlaces 자리에서 반올림하고 끝의 0은 쓰지 않는다
        /// (0은 "0"). _decimalPlaces가 음수면 있는 소수를 그대로 둔다. 숫자가 아니면 글자를 그대로 돌려준다.
        /// </summary>
        public static string Format(string _text, int _decimalPlaces)
        {
            decimal value;
            if (TryParse(_text, out value) == false)
                return _text;

            int places = _decimalPlaces < 0 ? MaxFreeDecimals : _decimalPlaces;
            string fmt = places == 0 ? "#,##0" : "#,##0." + new string('#', places);
            return value.ToString(fmt, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 위/아래 키로 정수를 한 칸 옮긴 글자. 0 아래로는 내려가지 않고, "05"처럼 앞에 0을 채운 글자면
        /// 같은 자릿수로 채운다. 숫자가 아니면 0에서 시작한다.
        /// </summary>
        public static string StepInteger(string _text, int _delta)
        {
            string s = (_text ?? string.Empty).Trim();
            int n;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) == false)
                n = 0;
            n = Math.Max(0, n + _delta);

            int width = s.Length > 1 && s[0] == '0' ? s.Length : 0;
            return n.ToString(CultureInfo.InvariantCulture).PadLeft(width, '0');
        }
        /// <summary>
        /// 그리드 숫자 열의 표시 형식: 천 단위 쉼표, 소수 _decimalPlaces 자리(0으로 채움). _isShowZero가 아니면
        /// 값 0은 빈칸으로 보인다.
        /// </summary>
        public static string GridDisplayFormat(int _decimalPlaces, bool _isShowZero)
        {
            string fmt = _decimalPlaces > 0 ? "#,##0." + new string('0', _decimalPlaces) : "#,##0";
            return _isShowZero ? fmt : fmt + ";-" + fmt + ";''";
        }

        /// <summary>그리드 백분율 열의 표시 형식(값 10은 "10.00%"; 100을 곱하지 않는다).</summary>
        public static string GridPercentFormat(int _decimalPlaces)
        {
            return GridDisplayFormat(_decimalPlaces, true) + "'%'";
        }
    }
}
