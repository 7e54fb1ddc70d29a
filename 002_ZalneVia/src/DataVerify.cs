using System.Globalization;
using System.Windows;

namespace ZalneVia
{
    /// <summary>
    /// 입력된 데이터 검증 관련 함수모음 클래스
    /// </summary>
    public static class DataVerify
    {
        #region IsNumeric

        /// <summary>
        /// 문자열이 숫자형식의 문자로만 구성되어 있는지를 확인. int.Parse 보다 빠른 연산 가능
        /// </summary>
        /// <param name="Expression">문자열</param>
        /// <returns>숫자가 맞다면 True, 그 외 False</returns>
        public static bool IsNumeric(object Expression)
        {
            double retNum;
            // NumberStyles.Any accepts signs, decimal points, thousands separators, currency
            // symbols, exponents, parentheses and surrounding spaces, so "1,234", "(5)" and "1e3"
            // all count as numeric. A null argument converts to an empty string and returns false.
            return System.Double.TryParse(System.Convert.ToString(Expression), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out retNum);
        }

        #endregion

        #region IsValidZipCode
        /// <summary>
        /// 인자로 넘어온 문자열값이 jusoweb.go.kr에서 사용하는 우편번호 형식(######, ###-###)에 맞는지 확인
        /// </summary>
        /// <param name="_zipcode">우편번호 문자열</param>
        /// <returns>유효한 경우 True, 유효하지 않은 경우 False</returns>
        public static bool IsValidZipCode(string _zipcode)
        {
            if (string.IsNullOrEmpty(_zipcode)) return false;

            // Only the numeric test, after every dash is removed, decides the result.
            if (!IsNumeric(_zipcode.Replace("-", "")))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region IsValidJuMinNumb

        /// <summary>
        /// 입력된 문자열이 유효한 형식의 주민등록번호인지 확인
        /// </summary>
        /// <param name="_jumin">주민등록번호 지방식 '-' 미포함 형태</param>
        /// <param name="_bMsg">유효하지 않은 경우 팝업창을 표시할 것인지</param>
        /// <returns>True 가 반환되더라도 주민번호의 실제 유효여부는 알 수 없음. 단, False 반환시 반드시 잘못된 번호</returns>
        public static bool IsValidJuMinNumb(string _jumin, bool _bMsg = true)
        {
            float nSum = 0;
            string temp1 = string.Empty;

            // A null input throws here. Dashes are removed wherever they appear, so
            // "900101-1234567" and "9001011234567" are checked the same way.
            temp1 = _jumin.Trim().Replace("-", "");

            if (temp1.Length != 13)
            {
                if (_bMsg)
                {
                    string sMsg = string.Format("'{0}'은 유효한 주민등록번호 길이가 아닙니다.", _jumin);
                    MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str005);
                }
                return false;
            }

            // The digit-only regex is needed in addition to IsNumeric, because IsNumeric also
            // accepts signs, separators and exponents.
            if (!IsNumeric(temp1) || !System.Text.RegularExpressions.Regex.IsMatch(temp1, @"^[0-9]+\z"))
            {
                if (_bMsg)
                {
                    string sMsg = string.Format(ZalneVia.Properties.Resources.Str006, _jumin);
                    MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str005);
                }
                return false;
            }
       
            // If the first four digits read as 2010 or more and the seventh digit is 3, 4, 7 or 8,
            // the number is accepted without the checksum. Every other case falls through to the
            // checksum.
            if (System.Convert.ToDouble(temp1.Substring(0,4)) >= 2010)
            {
                if (temp1.Substring(6, 1).Equals("3") || temp1.Substring(6, 1).Equals("4") || temp1.Substring(6, 1).Equals("7") || temp1.Substring(6, 1).Equals("8"))
                {
                    return true;
                }
            }

            for (int i = 0; i < 12; i++)
            {
                // Digit i (0 to 11) is multiplied by the i-th character of the weight string. The
                // thirteenth digit is the check digit.
                nSum = nSum + (System.Convert.ToInt32(temp1.Substring(i, 1)) * System.Convert.ToInt32("234567892345".Substring(i, 1)));
            }

            // For example, a weighted sum of 130 leaves 130 % 11 = 9, so the check digit must be
            // 11 - 9 = 2. Results of 10 and 11 map to 0 and 1 so the value stays a single digit.
            nSum = 11 - (nSum % 11);
            if (nSum == 10) nSum = 0; else if (nSum == 11) nSum = 1;
            if (System.Convert.ToInt32(temp1.Substring(12, 1)) == nSum)
            {
                return true;
            }
            else
            {
                // With messages on, the user may accept a number that fails the checksum. A true
                // result therefore does not guarantee a passing checksum.
                if (_bMsg)
                {
                    string sMsg = string.Format("'{0}'은 유효한 주민등록번호가 아닙니다.\n오타가 있는지 확인바랍니다.\n\n그래도 이 번호를 허용하시겠습니까?", _jumin);
                    if (MessageBoxResult.Yes == MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str005, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 입력된 문자열이 유효한 형식의 주민등록번호인지 확인
        /// </summary>
        /// <param name="_jumin">주민등록번호 지방식 '-' 미포함 형태</param>
        /// <returns>True 가 반환되더라도 주민번호의 실제 유효여부는 알 수 없음. 단, False 반환시 반드시 잘못된 번호</returns>
        public static bool IsValidJuMinNumb(string _jumin)
        {
            return IsValidJuMinNumb(_jumin, true);
        }
        #endregion
        #region FormatSaUpNumb
        /// <summary>
        /// Formats as 3-2-5 with dashes: "1234567890" becomes "123-45-67890". A 12-character input
        /// is taken as already formatted and returned unchanged. Validation uses the overload that
        /// shows message boxes. With validation skipped, fewer than 5 digits throws.
        /// </summary>
        public static bool FormatSaUpNumb(string strNum, ref string outResult, bool vaildCheck = true)
        {
            if (vaildCheck)
            {
                if (!IsValidSaUpNumb(strNum)) return false;
            }

            if (strNum.Length == 12)
                outResult = strNum;
            else
            {
                string temp = strNum.Replace("-", "");
                outResult = temp.Substring(0, 3) +
                    "-" +
                    temp.Substring(3, 2) +
                    "-" +
                    temp.Substring(3 + 2);
            }
            return true;
        }
        #endregion

        #region FormatJuMinNumb
        /// <summary>
        /// Formats as 6-7: "9001011234567" becomes "900101-1234567". A 14-character input is
        /// returned unchanged. Validation shows messages and may ask the user to accept a failing
        /// number.
        /// </summary>
        public static bool FormatJuMinNumb(string strNum, ref string outResult, bool vaildCheck = true)
        {
            if (vaildCheck)
            {
                if (!IsValidJuMinNumb(strNum)) return false;
            }

            if (strNum.Length == 14)
                outResult = strNum;
            else
            {
                string temp = strNum.Replace("-", "");
                outResult = temp.Substring(0, 6) +
                    "-" +
                    temp.Substring(6);
            }
            return true;
        }
        #endregion

        #region FormatTelNumb
        public static string FormatTelNumb(string strNum)
        {
            int type = 0;
            string result = string.Empty;
            // Inputs shorter than 6 or longer than 13 characters come back unchanged, as do inputs
            // with 4 or fewer digits.
            if ((strNum.Length < 6) || (strNum.Length >= 14))
                return strNum;

            if (!IsNumeric(strNum)) //숫자아님
            {
                result = "";
                // Each character is tested on its own, so dashes, spaces and parentheses are
                // dropped.
                for (int i = 0; i < strNum.Length; i++)
                {
                    if (IsNumeric(strNum.Substring(i, 1)))
                        result += strNum.Substring(i, 1);
                }

                if (result.Length <= 4) return strNum;
            }
            else
            {
                result = strNum;
            }

            // "02" gets a two-digit area code, and other numbers starting with 0 with at least 9
            // digits get three. The last four digits always form the final group. Examples:
            // "0212345678" becomes "02-1234-5678", "0311234567" becomes "031-123-4567", and
            // "15881234" becomes "1588-1234".
            if (result.StartsWith("02"))
                type = 2;
            else if (result.StartsWith("0") && (result.Length >= 9))
                type = 3;
            else
                type = 0;

            if (type == 0)
                result = result.Substring(0, result.Length - 4) + "-" + result.Substring(result.Length - 4);
            else
                result = result.Substring(0, type) + "-" + result.Substring(type, result.Length - 4 - type) + "-" + result.Substring(result.Length - 4);

            return result;
        }
        #endregion

        #region IsValidBarCode
        /// <summary>
        /// 바코드번호 검증
        /// </summary>
        /// <param name="_barcode">N 자리의 바코드숫자</param>
        /// <returns>검증 성공시 true</returns>
        public static bool IsValidBarCode(string _barcode)
        {
            int i = 0;
            int SumOdd = 0;
            int SumEven = 0;
            int temp = 0;
            int leng = 0;

            leng = _barcode.Length;
            // Only odd lengths are accepted, so an even length, including an empty string, returns
            // false. A null value throws, as does any non-digit character.
            if (leng % 2 == 0) //짝수이면
                return false;

            // Digits at odd positions (1, 3, …) are weighted 3, and those at even positions,
            // including the last, are weighted 1. The total must be a multiple of 10. For "123":
            // 2×3 + 1 + 3 = 10, which is valid.
            for (i = 1; i < (leng - 1); i = i + 2)
            {
                SumOdd = SumOdd + System.Convert.ToInt32(_barcode.Substring(i, 1));
            }

            SumOdd = SumOdd * 3;
            i = 0;
            for (i = 0; i < (leng - 2); i = i + 2)
            {
                SumEven = SumEven + System.Convert.ToInt32(_barcode.Substring(i, 1));
            }

            temp = SumOdd + SumEven + System.Convert.ToInt32(_barcode.Substring(leng - 1, 1));
            if (temp % 10 == 0)
                return true;
            else
                return false;
        }
        #endregion

        #region IsValidEmail
        /// <summary>
        /// 문자열에 대하여 이메일 포맷 여부 판단
        /// </summary>
        /// <param name="_email">이메일 문자열</param>
        /// <returns>true,false</returns>
        public static bool IsValidEmail(string _email)
        {
            if (string.IsNullOrEmpty(_email)) return false;
            // \w also matches non-ASCII letters. The final label is limited to 1 to 12 characters.
            var regex = new System.Text.RegularExpressions.Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{1,12}$");
            return regex.IsMatch(_email);
        }
        #endregion IsValidEmail

        #region IsValidSaUpNumb
        /// <summary>
        /// 입력된 문자열이 유효한 형식의 사업자등록번호인지 확인
        /// </summary>
        /// <param name="_saupNumb">사업자등록번호 지방식 '-' 미포함 형태의 문자열</param>
        /// <returns>True 가 반환되더라도 사업자등록번호의 실제 유효여부는 알 수 없음. 단, False 반환시 반드시 잘못된 번호</returns>
        public static bool IsValidSaUpNumb(string _saupNumb)
        {
            return IsValidSaUpNumb(_saupNumb, false);
        }
        /// <summary>
        /// 입력된 문자열이 유효한 형식의 사업자등록번호인지 확인
        /// </summary>
        /// <param name="_saupNumb">사업자등록번호 지방식 '-' 미포함 형태의 문자열</param>
        /// <param name="_isSilent">경고창 표시 여부. true : 경고창 미표시</param>
        /// <returns>True 가 반환되더라도 사업자등록번호의 실제 유효여부는 알 수 없음. 단, False 반환시 반드시 잘못된 번호</returns>
        public static bool IsValidSaUpNumb(string _saupNumb, bool _isSilent)
        {
            long lValue = 0;
            long temp01 = 0;
            string temp1 = string.Empty;

            // A null input throws. Dashes are removed wherever they appear before the 10-digit
            // length check.
            temp1 = _saupNumb.Trim().Replace("-", "");

            if (temp1.Length != 10)
            {
                if (!_isSilent)
                {
                    string sMsg = string.Format("'{0}'은 유효한 사업자등록번호 길이가 아닙니다.", _saupNumb);
                    MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str007);
                }
                return false;
            }

            if (!IsNumeric(temp1) || !System.Text.RegularExpressions.Regex.IsMatch(temp1, @"^[0-9]+\z"))
            {
                if (!_isSilent)
                {
                    string sMsg = string.Format(ZalneVia.Properties.Resources.Str008, _saupNumb);
                    MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str007);
                }
                return false;
            }

            //2010-11-30 알고리즘과 무관하게 01을 반환하는 경우들이 발생. 관련처리 추가
            if (temp1.Substring(0, 2) == "01")
            {
                if (!_isSilent)
                {
                    string sMsg = string.Format("'{0}'은 유효한 사업자등록번호가 아닙니다.", _saupNumb);
                    MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str007);
                }
                return false;
            }

            // The first eight digits take the weights 1, 3, 7, 1, 3, 7, 1, 3.
            lValue = System.Convert.ToInt32(temp1.Substring(0, 1));								// A(1)	식별번호			
            lValue = lValue + (System.Convert.ToInt32(temp1.Substring(1, 1)) * 3);				// B(3)	법인구분번호		
            lValue = lValue + (System.Convert.ToInt32(temp1.Substring(2, 1)) * 7);				// C(7)			
            lValue = lValue + System.Convert.ToInt32(temp1.Substring(3, 1));					// D(1)	지점구분번호		
            lValue = lValue + (System.Convert.ToInt32(temp1.Substring(4, 1)) * 3);				// E(3)	개인사업자번호	
            lValue = lValue + (System.Convert.ToInt32(temp1.Substring(5, 1)) * 7);				// F(7)			
            lValue = lValue + System.Convert.ToInt32(temp1.Substring(6, 1));					// G(1) 검증번호			
            lValue = lValue + (System.Convert.ToInt32(temp1.Substring(7, 1)) * 3);				// H(3)			
            // The ninth digit is weighted 5, and the tens and units of the product are added
            // separately: a 9 gives 45, which adds 4 + 5 = 9. The total including the last digit
            // must be a multiple of 10.
            temp01 = System.Convert.ToInt32(temp1.Substring(8, 1)) * 5;							// I(5)
            lValue = lValue + (temp01 / 10) + (temp01 % 10);
            lValue = lValue + System.Convert.ToInt32(temp1.Substring(9, 1));					// J(1) 체크문자			

            if (lValue % 10 == 0)
            {
                return true;
            }
            else
            {
                // In non-silent mode the user may accept a number that fails the checksum.
                if (_isSilent) return false;

                string sMsg = string.Format("'{0}'은 유효한 사업자등록번호가 아닙니다.\n오타가 있는지 확인바랍니다.\n\n그래도 이 번호를 허용하시겠습니까?", _saupNumb);
                if (MessageBoxResult.Yes == MessageBox.Show(sMsg, ZalneVia.Properties.Resources.Str007, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region IsValidSaUpJuMinNumb

        /// <summary>
        /// 입력된 문자열이 유효한 형식의 주민등록번호 또는 사업자등록번호인지 확인
        /// </summary>
        /// <param name="_saupJumin">사업자등록번호 또는 주민등록번호 문자열</param>
        /// <returns>True 가 반환되더라도 실제 유효여부는 알 수 없음. 단, False 반환시 반드시 잘못된 번호</returns>
        public static bool IsValidSaUpJuMinNumb(string _saupJumin)
        {
            // Exactly 13 characters after removing dashes goes to the resident number check. Any
            // other length goes to the business number check, which rejects lengths other than 10.
            // Both calls show message boxes.
            if (_saupJumin.Replace("-", "").Length == 13)
            {
                return IsValidJuMinNumb(_saupJumin);
            }
            else
            {
                return IsValidSaUpNumb(_saupJumin);
            }
        }
        #endregion

        #region 02. IsValidPassword(string _password, bool _allowSimplePasswd)
        /// <summary>
        /// 비밀번호 문자열이 유효한 문자열로만 구성되어 있는지 확인
        /// </summary>
        /// <param name="_password">확인 대상 문자열</param>
        /// <param name="_allowSimplePassword">단순한 비밀번호 허용 여부</param>
        /// <returns></returns>
        public static bool IsValidPassword(string _password, bool _allowSimplePassword = false)
        {
            // An empty password passes only when simple passwords are allowed. A null password
            // throws in the regex match.
            if (_password == string.Empty & _allowSimplePassword) return true;

            string _passwdPattern;
            if (_allowSimplePassword)
            {
                // Simple mode allows 1 to 16 characters from ASCII letters, digits and the listed
                // symbols. Spaces and non-ASCII characters are rejected.
                _passwdPattern = @"^[0-9a-zA-Z~!@#\$%\^&\*\(\)_\+\|`\-=\\,.\/<>\?;':""\[\]\{\}]{1,16}$";
                if (!System.Text.RegularExpressions.Regex.IsMatch(_password, _passwdPattern))
                {
                    MessageBox.Show(ZalneVia.Properties.Resources.Str009);
                    return false;
                }
            }
            else
            {
                // Strict mode requires 8 to 16 characters from the same set.
                _passwdPattern = @"^[0-9a-zA-Z~!@#\$%\^&\*\(\)_\+\|`\-=\\,.\/<>\?;':""\[\]\{\}]{8,16}$";
                if (!System.Text.RegularExpressions.Regex.IsMatch(_password, _passwdPattern))
                {
                    MessageBox.Show(ZalneVia.Properties.Resources.Str010);
                    return false;
                }
            }


            if (!_allowSimplePassword)
            {
                // In strict mode, a password made only of digits is rejected.
                if (System.Text.RegularExpressions.Regex.Replace(_password, @"[0-9]", "").Equals(""))
                {
                    MessageBox.Show(ZalneVia.Properties.Resources.Str011);
                    return false;
                }
            }

            return true;
        }
        #endregion IsValidPassword(string _password, bool _allowSimplePasswd)
    }
}
