/*
 * Exposes a native fax library through P/Invoke and sends one form-encoded HTTPS POST whose
 * outcome is reported as a bool. The native entry points come in two sets with identical
 * signatures, one in a 32-bit DLL and one in a _64 DLL, so the process bitness decides which set
 * can load. BizmoaKakao builds the request, writes the body and reads the response. HTTP error
 * statuses arrive as a WebException, whose body decides the message box text before the method
 * returns false.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows;


namespace Fenvonix.BaseClasses
{
    class BizMoashot
    {
        #region API
        /// <summary>
        /// Strings are marshalled as ANSI bytes with the stdcall convention. The DLL is located
        /// only on the first call, so a missing file surfaces then as a DllNotFoundException, not
        /// at startup.
        /// </summary>
        [DllImport("BizMoashot.dll", EntryPoint = "MoashotSendFAX", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MoashotSendFAX(String sUserID, String sPwd,
                                                   String sFrom, String sTo,
                                                   String sContents, String sTitle,
                                                   String sIndexCode, String sTime);

        [DllImport("BizMoashot.dll", EntryPoint = "GetResult", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 GetResult(String sUserID, String sPwd,
                                             Int32 nType, String sFrom, String sTo);

        /// <summary>
        /// These bind the same entry point names in the _64 DLL. The managed names need a suffix
        /// because C# cannot declare two methods with one signature.
        /// </summary>
        [DllImport("BizMoashot_64.dll", EntryPoint = "MoashotSendFAX", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 MoashotSendFAX_64(String sUserID, String sPwd,
                                                   String sFrom, String sTo,
                                                   String sContents, String sTitle,
                                                   String sIndexCode, String sTime);

        [DllImport("BizMoashot_64.dll", EntryPoint = "GetResult", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 GetResult_64(String sUserID, String sPwd,
                                             Int32 nType, String sFrom, String sTo);
        #endregion

        /// <summary>
        /// Returns true only when the server answers 200 OK, after reading the body into
        /// ResContent; every other outcome returns false or throws.
        /// </summary>
        public bool BizmoaKakao(string _sSubId, string _sTitle)
        {
            // HTTP Method
            string url = "https://biz.moashot.com/ext/api/sendTalk.asp";
            List<KeyValuePair<string, string>> postParms = new List<KeyValuePair<string, string>>();
            postParms.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));

            // Web Request
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(url);

            webReq.Method = "POST";
            webReq.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
            webReq.Accept = "application/json;charset=UTF-8";

            webReq.Headers.Add("Authorization", string.Format("Basic {0}", ""));

            // Make Body
            StringBuilder PostData = new StringBuilder();
            PostData.Append("grant_type=client_credentials");

            // ContentLength is the UTF-8 byte count and must be set before the request stream is
            // opened. For this ASCII body, bytes and characters match.
            byte[] ByteArray = Encoding.UTF8.GetBytes(PostData.ToString());

            webReq.ContentLength = ByteArray.Length;

            // Writing the body sits outside the try, so a connection or name resolution failure
            // here reaches the caller as an exception instead of returning false.
            using (Stream reqStream = webReq.GetRequestStream())
            {
                reqStream.Write(ByteArray, 0, ByteArray.Length);
            }

            string ResContent = string.Empty;

            try
            {
                using (HttpWebResponse webRes = (HttpWebResponse)webReq.GetResponse())
                {
                    using (StreamReader readStream = new StreamReader(webRes.GetResponseStream()))
                    {
                        {
                            // GetResponse already throws for 4xx and 5xx statuses, so this else
                            // only sees other non-200 replies such as 204, which return false with
                            // the body unread.
                            if (webRes.StatusCode == HttpStatusCode.OK)
                            {
                                ResContent = readStream.ReadToEnd();
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (WebException we)
            {   // 통합정보시스템 아이디와 비밀번호가 틀렸을 때 비즈모아쪽에서 500에러 400에러를 발생시킨다.
                // A WebException without a response, such as a timeout, returns false with no
                // message box.
                if (we.Response == null)
                {
                    return false;
                }
                using (WebResponse response = we.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    Console.WriteLine("Error code: {0}", httpResponse.StatusCode);

                    using (Stream reqStream = response.GetResponseStream())
                    {
                        using (StreamReader readStream = new StreamReader(reqStream))
                        {
                            // This is a substring match on the response body, not on the status
                            // code. Any body containing the text 500 gets the retry message;
                            // everything else gets the credentials message.
                            if (readStream.ReadToEnd().Contains("500"))
                            {
                                MessageBox.Show("일시적인 오류일 수 있습니다. 다시 시도해주세요.");
                            }
                            else
                            {
                                MessageBox.Show("통합정보시스템 아이디와 비밀번호를 확인해주세요");
                            }

                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
