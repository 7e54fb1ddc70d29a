using System;
using System.Text;

namespace ZalneVia
{
    /// <summary>
    /// 자주 사용하는 함수 모음
    /// </summary>
    public static class ElvevanFunc
    {
        /// <summary>
        /// 지정된 웹페이지로 이동함
        /// </summary>
        /// <param name="sURL">이동할 웹페이지 주소</param>
        /// <param name="sQuestionMsg">사용자에게 질의할 메시지를 입력, 기본값 :  ""</param>
        public static void GoWebPage(string sURL, string sQuestionMsg = "")
        {
            // An empty message skips the prompt. A null message throws.
            if (!sQuestionMsg.Equals(""))
            {
                if (System.Windows.MessageBox.Show(sQuestionMsg, ZalneVia.Properties.Resources.Str017, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                    return;
            }
            
            // UseShellExecute must be true so that a URL opens with its registered handler instead
            // of being started as an executable path.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(sURL) { UseShellExecute = true });
        }

        /// <summary>
        /// 원격AS 페이지로 이동함(사용자 질의 있음)
        /// </summary>
        public static void GoRemoteAS()
        {
            GoWebPage("http://vendor.example/support.php", ZalneVia.Properties.Resources.Str018);
        }

        /// <summary>
        /// 홈페이지로 이동함
        /// </summary>
        public static void GoHomePage()
        {
            GoWebPage("http://vendor.example", ZalneVia.Properties.Resources.Str019);
        }



        /// <summary>
        /// 회사명에서 주식회사, 유한회사 부분을 제외한 닉네임만 반환
        /// </summary>
        /// <param name="CompName"></param>
        /// <returns></returns>
        public static string GetCompNameAlias(string CompName)
        {
            // The markers are removed anywhere in the name: "(주)ABC" becomes "ABC". If only
            // markers were present, the original is returned, so a non-empty name never yields an
            // empty result.
            string result = CompName.Replace("(주)", "").Replace("(유)", "").Replace("㈜", "");
            if (result.Equals("")) return CompName;
            return result;
        }


        /// <summary>
        /// 인자로 받은 문자열을 입력된 횟수만큼 연결시켜 리턴
        /// </summary>
        /// <param name="count">출력횟수</param>
        /// <param name="s">단위문자열</param>
        /// <returns></returns>
        public static string StrDup(int count, string s)
        {
            // A null or empty string, or a count of 0 or less, yields an empty string. StrDup(3,
            // "ab") gives "ababab". A one-character string uses the string constructor instead.
            if( !string.IsNullOrEmpty(s) && !(count <= 0) )
            {
                //문자열 반복
                if (s.Length > 1)
                {
                    // For very large counts, s.Length * count leaves the int range and the
                    // constructor throws.
                    StringBuilder result = new StringBuilder(s.Length * count);
                    for (int i = 0; !(i > (count - 1)); i++)
                    {
                        result.Append(s);
                    }

                    return result.ToString();
                }
                else
                    return new string(Convert.ToChar(s), count);
            }

            return string.Empty;
            
        }
    }   
}
