/*
 * Client for a point and messaging web service. Each public method passes alternating name/value
 * strings to Post, which sends them as a URL-encoded POST to "/api/point/<action>.php" on
 * ServerHost. ParseResult then turns the JSON reply into a JObject only when its "cd" is "0". The
 * callers read fields such as "point", "expire_date" or "price" from that object into out
 * parameters. Those parameters are given defaults before the request, so they hold defined values
 * when it fails. Login, the SMS/LMS sends and the SMS balance go through PostSigned, which adds
 * uid, a timestamp and a hash sign in place of the password; every call blocks its thread until
 * the reply arrives or the 15-second timeout ends it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Windows;
using Newtonsoft.Json.Linq;
using ZalneVia;

namespace MjWpfForms.PhpBridge
{
    /// <summary>
    /// 통합포인트(요금, 잔여포인트, 정액 만기일, 포인트 차감/복구)와 SMS/LMS 전송을 맡는 웹 API(PHP) 호출.
    /// 요청은 form 값으로 POST하고, 응답은 JSON { "cd": "0"(정상), "msg": 오류문구, 그 밖의 값 } 이다.
    /// 실패하면 false를 돌려주고, isShowMsg가 true이면 오류 문구를 띄운다.
    /// </summary>
    public static class PhpBridgeDialog
    {
        /// <summary>
        /// 포인트 서버 주소 (호스트[:포트]). 환경변수 MJ_POINT_SERVER가 있으면 그 값을 쓴다.
        /// </summary>
        public static string ServerHost { get; set; } =
            Environment.GetEnvironmentVariable("MJ_POINT_SERVER") ?? "was.ralnetia.example";

        /// <summary>
        /// Title of every message box that Post shows when a request fails.
        /// </summary>
        private const string CAPTION = "통합포인트";

        /// <summary>통합포인트 잔액</summary>
        public static bool GetCurTotalPoint(Window owner, string userId, out long point, bool isShowMsg = true)
        {
            // Zeroed first so that a failed call reports 0. TryParse also writes 0 and returns
            // false when "point" is missing or not an integer, even though the server answered cd
            // "0". NumberStyles.Any with the invariant culture accepts group separators, so
            // "1,234" gives 1234.
            point = 0;
            JObject r = Post(owner, "get_total_point", isShowMsg, "uid", userId);
            return r != null && long.TryParse((string)r["point"], NumberStyles.Any, CultureInfo.InvariantCulture, out point);
        }

        /// <summary>1년 정액 만기일 (yyyy-MM-dd, 정액 사용자가 아니면 1900-01-01)</summary>
        public static bool GetExpireDate(Window owner, string userId, out string expireDate, bool isShowMsg = true)
        {
            // The default stays when "expire_date" is missing or does not match yyyy-MM-dd exactly
            // (a one-digit month fails), and the method still returns true. Only a failed request
            // or refused reply gives false.
            expireDate = "1900-01-01";
            JObject r = Post(owner, "get_expire_date", isShowMsg, "uid", userId);
            if (r == null)
                return false;
            DateTime dt;
            if (DateTime.TryParseExact((string)r["expire_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                expireDate = dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>서비스 요금. "건당 포인트,..." 쉼표로 나뉜 문자열</summary>
        /// <param name="serviceKind">1 = 전자세금계산서, 6 = 팩스 ...</param>
        public static bool GetPrice(Window owner, string userId, int serviceKind, out string price, bool isShowMsg = true)
        {
            price = "0";
            // The kind is sent as invariant-culture digits, so the current culture's number format
            // cannot change the form value.
            JObject r = Post(owner, "get_price", isShowMsg, "uid", userId, "kind", serviceKind.ToString(CultureInfo.InvariantCulture));
            // Unlike the expire date, a missing or empty "price" counts as a failure, and price
            // keeps "0".
            if (r == null || string.IsNullOrEmpty((string)r["price"]))
                return false;
            price = (string)r["price"];
            return true;
        }

        /// <summary>SMS 포인트 잔액</summary>
        public static bool GetSmsPoint(Window owner, string id, string pw, out long point, bool isShowMsg = true)
        {
            point = 0;
            // The password goes only into the hashed usign field built by PostSigned.
            JObject r = PostSigned(owner, "get_sms_point", isShowMsg, id, pw);
            return r != null && long.TryParse((string)r["point"], NumberStyles.Any, CultureInfo.InvariantCulture, out point);
        }

        /// <summary>단문(SMS) 전송. userPoint = 전송 후 남은 포인트</summary>
        public static bool SmsSend(Window owner, string id, string pw, string msg, string fromPhone, string toPhone,
                                   string appKind, out long userPoint, bool isShowMsg = true)
        {
            // SMS has no subject, so an empty "subject" field is sent through the shared Send
            // path.
            return Send(owner, "sms_send", id, pw, string.Empty, msg, fromPhone, toPhone, appKind, out userPoint, isShowMsg);
        }

        /// <summary>장문(LMS) 전송. userPoint = 전송 후 남은 포인트</summary>
        public static bool LmsSend(Window owner, string id, string pw, string subject, string msg, string fromPhone, string toPhone,
                                   string appKind, out long userPoint, bool isShowMsg = true)
        {
            return Send(owner, "lms_send", id, pw, subject, msg, fromPhone, toPhone, appKind, out userPoint, isShowMsg);
        }

        /// <summary>
        /// 통합포인트 차감. totalPoint = 차감 후 잔액
        /// </summary>
        /// <param name="useKey">사용 건의 키 (중복 차감 방지)</param>
        /// <param name="memo">사용 내역</param>
        public static bool UseTotalPointSave(Window owner, string userId, double point, int serviceKind, string useKey, string memo,
                                             out string totalPoint, bool isShowMsg = true)
        {
            // The balance is handed back as the server's text, not parsed. A reply without "point"
            // still succeeds and leaves "0".
            totalPoint = "0";
            // The amount is formatted with the invariant culture, so 12.5 is sent as "12.5" even
            // where the current culture writes a decimal comma.
            JObject r = Post(owner, "use_total_point", isShowMsg, "uid", userId,
                             "point", point.ToString(CultureInfo.InvariantCulture),
                             "kind", serviceKind.ToString(CultureInfo.InvariantCulture), "key", useKey, "memo", memo);
            if (r == null)
                return false;
            totalPoint = (string)r["point"] ?? "0";
            return true;
        }

        /// <summary>
        /// 통합포인트를 oldPoint(차감 전 잔액)로 되돌린다 (전송취소 시 포인트 복구).
        /// </summary>
        public static bool FillPoint(string userId, double oldPoint, int serviceKind)
        {
            // Passes no owner and isShowMsg false, so a failure shows no message. Success means
            // only that the server replied with cd "0".
            return Post(null, "fill_point", false, "uid", userId, "point", oldPoint.ToString(CultureInfo.InvariantCulture),
                        "kind", serviceKind.ToString(CultureInfo.InvariantCulture)) != null;
        }

        /// <summary>
        /// 포인트 서비스 로그인. 성공하면 이름, 잔여포인트, 정액 여부, 정액 만기일을 돌려준다.
        /// </summary>
        internal static bool Login(Window owner, string id, string pw, out string userName, out long point,
                                   out bool isFixed, out string expireDate)
        {
            // Every out value is set before the request so that a failed login leaves these
            // defaults.
            userName = string.Empty; point = 0; isFixed = false; expireDate = "1900-01-01";
            // Login always asks Post to show the error text on failure, whatever the caller wants.
            JObject r = PostSigned(owner, "login", true, id, pw);
            if (r == null)
                return false;
            userName = (string)r["name"] ?? string.Empty;
            // A missing or non-numeric point leaves 0 without failing the login.
            long.TryParse((string)r["point"], NumberStyles.Any, CultureInfo.InvariantCulture, out point);
            // Only the exact text "Y" marks a fixed-rate user; "y", another value or a missing
            // field gives false.
            isFixed = (string)r["fixed_yn"] == "Y";
            DateTime dt;
            if (DateTime.TryParseExact((string)r["expire_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                expireDate = dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Shared by SmsSend and LmsSend. The action name picks the endpoint and the remaining
        /// points come back in "point".
        /// </summary>
        private static bool Send(Window owner, string action, string id, string pw, string subject, string msg, string fromPhone,
                                 string toPhone, string appKind, out long userPoint, bool isShowMsg)
        {
            userPoint = 0;
            JObject r = PostSigned(owner, action, isShowMsg, id, pw, "subject", subject, "msg", msg,
                                   "from", fromPhone, "to", toPhone, "app", appKind);
            if (r == null)
                return false;
            // A point value that does not parse leaves userPoint at 0, but the send still reports
            // success because the server accepted it.
            long.TryParse((string)r["point"], NumberStyles.Any, CultureInfo.InvariantCulture, out userPoint);
            return true;
        }

        /// <summary>
        /// 비밀번호는 보내지 않고, 요청시각과 함께 만든 서명(usign)을 보낸다.
        /// </summary>
        private static JObject PostSigned(Window owner, string action, bool isShowMsg, string id, string pw, params string[] fields)
        {
            // Fourteen digits of local time down to the second. The same string is both sent as
            // ctime and hashed into usign, so the two always agree for one request.
            string ctime = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            // uid, ctime and usign come first, and the caller's name/value pairs are appended
            // after them in order.
            List<string> all = new List<string> { "uid", id, "ctime", ctime, "usign", GetUserSign(pw, ctime) };
            all.AddRange(fields);
            return Post(owner, action, isShowMsg, all.ToArray());
        }

        /// <summary>서명 = SHA1(요청시각 + SHA1(비밀번호)) (환경설정 SMS, lorlano와 같은 계정 서명)</summary>
        internal static string GetUserSign(string pw, string ctime)
        {
            // A null password is hashed as an empty string. The outer hash mixes in ctime, so the
            // sign differs for each second a request is made.
            return Crypto.GetSHA1Hash(ctime + Crypto.GetSHA1Hash(pw ?? string.Empty));
        }

        /// <summary>
        /// fields must alternate name, value, name, value.
        /// </summary>
        private static JObject Post(Window owner, string action, bool isShowMsg, params string[] fields)
        {
            // Set on both paths below, either by ParseResult or by the catch, so the message box
            // always has text when r is null.
            string error;
            JObject r = null;
            try
            {
                List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
                // The i + 1 bound drops a trailing name that has no value. A null value is sent as
                // an empty string.
                for (int i = 0; i + 1 < fields.Length; i += 2)
                    form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1] ?? string.Empty));

                // A new client per request with a 15-second limit. A timeout surfaces as an
                // exception and is reported by the catch below as a connection failure.
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
                using (HttpResponseMessage res = client.PostAsync("http://" + ServerHost + "/api/point/" + action + ".php",
                                                                  new FormUrlEncodedContent(form)).GetAwaiter().GetResult())
                {
                    // The body is read whatever the HTTP status. An error page that is not JSON
                    // therefore ends as the "cannot interpret" message from ParseResult.
                    string body = res.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    r = ParseResult(body, out error);
                }
            }
            catch (Exception ex)
            {
                // Any failure to connect, time out or read lands here. It leaves r null and keeps
                // the exception text after the fixed first line.
                error = "포인트 서버에 연결할 수 없습니다.\n" + ex.Message;
            }
            // A message appears only when the request failed and the caller asked for one.
            if (r == null && isShowMsg)
            {
                // With an owner the box is tied to that window; otherwise it is shown without one.
                if (owner != null)
                    MsgBox.ShowInformation(owner, error, CAPTION);
                else
                    MsgBox.ShowInformation(error, CAPTION);
            }
            return r;
        }

        /// <summary>
        /// 응답 JSON 해석: cd가 "0"이면 정상(JSON 객체), 아니면 null과 msg.
        /// </summary>
        internal static JObject ParseResult(string body, out string error)
        {
            // Stays empty when the reply is accepted.
            error = string.Empty;
            JObject r;
            try
            {
                // Throws for an empty body, non-JSON text or JSON that is not an object, such as
                // an array. All of these are reported with the same message.
                r = JObject.Parse(body);
            }
            catch (Exception)
            {
                error = "포인트 서버의 응답을 해석할 수 없습니다.";
                return null;
            }
            // The string conversion turns a numeric 0 into "0" as well. A missing cd gives null
            // and counts as a refusal.
            if ((string)r["cd"] != "0")
            {
                // The server's own msg is preferred, and the fixed text is used only when msg is
                // absent.
                error = (string)r["msg"] ?? "포인트 서버가 요청을 거절하였습니다.";
                return null;
            }
            return r;
        }
    }
}
