using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MjWpfControls
{
    /// <summary>입력 상자들이 쓰는 글자 규칙(WPF 형식을 쓰지 않음).</summary>
    public static class TextRules
    {
        public static bool IsBlank(string _text)
        {
            return _text == null || _text.Trim().Length == 0;
        }

        public static string EmptyInputMessage(string _name)
        {
            return _name + "을(를) 입력하세요.";
        }

        /// <summary>
        /// 사업자/주민번호 입력 글자: 숫자와 '-'는 늘 허용, 영문은 _overCompSn일 때만.
        /// </summary>
        public static bool IsCompSnText(string _text, bool _overCompSn)
        {
            foreach (char c in _text)
            {
                if (c >= '0' && c <= '9') continue;
                if (c == '-') continue;
                if (_overCompSn && ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))) continue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 마스크 길이 표기 "[12]" 또는 "[6,4,2]"를 묶음 길이 목록으로 바꾼다. 읽을 수 없으면 빈 목록.
        /// </summary>
        public static int[] ParseMaskLength(string _maskLength)
        {
            var list = new List<int>();
            if (string.IsNullOrEmpty(_maskLength)) return list.ToArray();

            foreach (string part in _maskLength.Trim().TrimStart('[').TrimEnd(']').Split(','))
            {
                int n;
                if (int.TryParse(part.Trim(), out n) && n > 0)
                    list.Add(n);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 마스크를 적용한 글자: 구분자를 뺀 뒤 마스크에 'U'가 있으면 대문자로, 묶음 길이의 합까지만 남기고,
        /// 묶음 사이에 구분자를 넣는다(묶음이 다 차야 다음 구분자가 붙는다).
        /// </summary>
        public static string ApplyMask(string _text, string _mask, string _delimiter, int[] _groups)
        {
            string raw = _text ?? string.Empty;
            if (!string.IsNullOrEmpty(_delimiter))
                raw = raw.Replace(_delimiter, string.Empty);
            if (_mask != null && _mask.IndexOf('U') >= 0)
                raw = raw.ToUpperInvariant();
            if (_groups == null || _groups.Length == 0)
                return raw;

            int total = _groups.Sum();
            if (raw.Length > total)
                raw = raw.Substring(0, total);

            var sb = new StringBuilder();
            int pos = 0;
            for (int i = 0; i < _groups.Length && pos < raw.Length; i++)
            {
                if (i > 0) sb.Append(_delimiter);
                int len = Math.Min(_groups[i], raw.Length - pos);
                sb.Append(raw, pos, len);
                pos += len;
            }
            return sb.ToString();
        }
    }
}
