using System;
using System.Data;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalneVia;

namespace lorlano
{
    /// <summary>
    /// 문자 서버(http://{SMS_URL}/api/)에 요청하고 결과를 받는다.
    /// </summary>
    public class WebRequestProc
    {
        /// <summary>
        /// 접속할 문자 서버. 비어 있으면 LoginWindow.SMS_URL(서버주소 목록으로 갱신되는 값)을 쓴다.
        /// </summary>
        public static string ServerUrl { get; set; } = "";

        /// <summary>
        /// 사용자 sign = SHA1(ctime + SHA1(비밀번호)). 비밀번호 대신 ctime과 함께 보낸다.
        /// </summary>
        /// <param name="pw">비밀번호</param>
        /// <param name="ctime">현재시간(yyyyMMddHHmmss)</param>
        public string getUserSign(string pw, string ctime)
        {
            return Crypto.GetSHA1Hash(ctime + Crypto.GetSHA1Hash(pw));
        }

        /// <summary>
        /// api에 POST 하고 결과 문자열을 받는다. 접속 실패시 빈 문자열.
        /// </summary>
        /// <param name="_url">api 파일명 (login.php ...)</param>
        /// <param name="_postData">&amp;uid=..&amp;usign=.. 형식</param>
        public string GetWebPostResultSt(string _url, string _postData, Encoding _writeEncode, Encoding _readEncode)
        {
            string result = string.Empty;

            try
            {
                byte[] byteArray = _writeEncode.GetBytes(_postData);

                WebRequest request = WebRequest.Create("http://" + GetServerUrl() + "/api/" + _url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                Stream writer = request.GetRequestStream();
                writer.Write(byteArray, 0, byteArray.Length);
                writer.Close();

                WebResponse response = request.GetResponse();
                Stream responserStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(responserStream, _readEncode);

                result = myStreamReader.ReadToEnd();

                myStreamReader.Close();
                responserStream.Close();
                response.Close();
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// api 결과 JSON의 "table" 배열을 DataTable로 받는다. 접속 실패, JSON이 아님, "table"이 없음은 null.
        /// </summary>
        public DataTable GetWebPostResultDt(string _url, string _postData, Encoding _writeEncode, Encoding _readEncode)
        {
            try
            {
                JObject jobj = JObject.Parse(GetWebPostResultSt(_url, _postData, _writeEncode, _readEncode));
                JToken table = jobj.GetValue("table");
                if (table == null || table.Type != JTokenType.Array)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<DataTable>(table.ToString());
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// 서버 정기 점검시간 체크 (매일 04:00 ~ 05:00)
        /// </summary>
        /// <returns>false: 정기 점검 시간, true: 이용 가능</returns>
        public bool isServerCheckTime(bool bLocalTimeCheck = false, bool bSkipTimeSync = false)
        {
            int timeVal = Convert.ToInt32(DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString().PadLeft(2, '0'));

            if (timeVal >= 400 && timeVal <= 500)
                return false;
            else
                return true;
        }

        private static string GetServerUrl()
        {
            return string.IsNullOrEmpty(ServerUrl) ? GetLoginSmsUrl() : ServerUrl;
        }

        // LoginWindow(WPF)는 ServerUrl이 비어 있을 때만 읽는다.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetLoginSmsUrl()
        {
            return LoginWindow.SMS_URL;
        }
    }
}
