using System.Text;

namespace ZalneVia
{
    /// <summary>
    /// 문자열 함수모음. 길이는 한글 등 영문/숫자가 아닌 글자를 2바이트로 센다 (문자메시지, 국세청 전송 길이 기준).
    /// </summary>
    public static class StringUtil
    {
        static int CharByte(char c)
        {
            return c < 0x80 ? 1 : 2;
        }

        /// <summary>
        /// 바이트 길이 (한글 2바이트)
        /// </summary>
        public static int GetKoreanLength(string _text)
        {
            if (string.IsNullOrEmpty(_text))
                return 0;

            int len = 0;
            foreach (char c in _text)
                len += CharByte(c);
            return len;
        }

        /// <summary>
        /// 앞에서부터 지정한 바이트 길이(한글 2바이트)까지만 잘라 돌려준다. 글자 중간에서 자르지 않는다.
        /// </summary>
        public static string GetWordByByte(string _text, int _maxByte)
        {
            if (string.IsNullOrEmpty(_text))
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            int len = 0;
            foreach (char c in _text)
            {
                len += CharByte(c);
                if (len > _maxByte)
                    break;
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
