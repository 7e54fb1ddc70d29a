/*
 * Tests WebRequestProc. getUserSign is checked against a fixed expected sign for one password and
 * time, and a changed password must give a different sign. GetWebPostResultDt runs against a
 * LocalHttpServer on a free port: it must POST the parameter string under /api/ and turn the
 * answer's table array into a DataTable, or give null when the answer has no table. Each test
 * points the static ServerUrl at its own server and resets it to empty in finally. The collection
 * attribute keeps tests that share that static from running in parallel.
 */
using System.Data;
using System.Text;
using lorlano;
using Xunit;

namespace Fenvonix.Tests.Lorlano
{
    /// <summary>
    /// lorlano의 문자 서버 요청: 사용자 sign과 결과 읽기. 서버는 127.0.0.1 (WebRequestProc.ServerUrl).
    /// </summary>
    [Collection("lorlano WebRequestProc.ServerUrl")]
    public class WebRequestProcTests
    {
        [Fact]
        public void getUserSign_IsSha1OfCtimeAndPasswordSha1()
        {
            var proc = new WebRequestProc();

            // sha1("20260101120000" + sha1("pass1234"))
            Assert.Equal("699590dce7c0ce5ba98c6a28ff2a77a0d1646cde", proc.getUserSign("pass1234", "20260101120000"));
            // a wrong password gives another sign
            Assert.NotEqual("699590dce7c0ce5ba98c6a28ff2a77a0d1646cde", proc.getUserSign("pass1235", "20260101120000"));
        }

        [Fact]
        public void GetWebPostResultDt_PostsToApi_ReadsTable()
        {
            var proc = new WebRequestProc();
            // The answer has cd 0 and a two-row table; each object becomes one DataRow with
            // WRT_DTTM and RCV_PHONE columns.
            using (var server = new LocalHttpServer("{\"cd\":\"0\",\"table\":[{\"WRT_DTTM\":\"20260101120000\",\"RCV_PHONE\":\"01012345678\"}," +
                "{\"WRT_DTTM\":\"20260101120500\",\"RCV_PHONE\":\"01087654321\"}]}"))
            {
                // ServerUrl is host and port with no scheme; the request path then comes out as
                // /api/ plus the page name.
                WebRequestProc.ServerUrl = "127.0.0.1:" + server.Port;
                try
                {
                    DataTable dt = proc.GetWebPostResultDt("rpt_sent3.php", "&uid=u1&usign=abc&ctime=20260101120000", Encoding.UTF8, Encoding.UTF8);
                    // Wait before reading Method, PathAndQuery and Body, which the server task
                    // sets.
                    server.WaitServed();

                    Assert.Equal("POST", server.Method);
                    Assert.Equal("/api/rpt_sent3.php", server.PathAndQuery);
                    // The body is the parameter string exactly as passed, including its leading
                    // ampersand.
                    Assert.Equal("&uid=u1&usign=abc&ctime=20260101120000", server.Body);
                    Assert.Equal(2, dt.Rows.Count);
                    // Row order follows the order of the JSON array, so index 1 is the second
                    // object.
                    Assert.Equal("20260101120500", dt.Rows[1]["WRT_DTTM"]);
                    Assert.Equal("01087654321", dt.Rows[1]["RCV_PHONE"]);
                }
                finally
                {
                    // Reset in finally so a failed assert does not leave later tests pointing at a
                    // closed port.
                    WebRequestProc.ServerUrl = "";
                }
            }
        }

        [Fact]
        public void GetWebPostResultDt_AnswerWithoutTable_GivesNull()
        {
            var proc = new WebRequestProc();
            // This answer has a cd and a message but no table member, which must give null rather
            // than an empty table.
            using (var server = new LocalHttpServer("{\"cd\":\"9\",\"msg\":\"인증 실패\"}"))
            {
                WebRequestProc.ServerUrl = "127.0.0.1:" + server.Port;
                try
                {
                    Assert.Null(proc.GetWebPostResultDt("rpt_sent3.php", "&uid=u1", Encoding.UTF8, Encoding.UTF8));
                }
                finally
                {
                    WebRequestProc.ServerUrl = "";
                }
            }
        }
    }
}
