/*
 * Sends form-encoded POST requests and fails over to other hosts for a set of known endpoints.
 * GetWebPostResult compares the URL with six primary endpoints and, for each match, picks a second
 * host from GVar.ServerData by a fixed server name, or a built-in host when that entry is missing.
 * The two login endpoints also get a backup URL. They also keep the last "[ok]" login reply in
 * settings, so that reply can be returned in place of a live call. WebResultParseData reads a
 * "key=value" field out of such ';'-separated replies. ServerInfo and ServerDataInfo hold the
 * server list that the failover step looks up.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Fenvonix.Modules
{
    internal class NetUtil
    {
        /// <summary>
        /// Returns the response body, or an empty string when every allowed attempt fails; _sLogid
        /// must match the cached reply's id field for that reply to be reused.
        /// </summary>
        public static string GetWebPostResult(string _url, string _postdata, Encoding _writeEncode, Encoding _readEncode, bool _isShowMessageBox = true, string _sLogid="")
        {
            // Counts attempts: 1 is the primary URL, 2 the backup (login) or second host (others),
            // and 3 the second host for login only.
            int reTryStep = 1;
            bool isRetry = false;
            string result = string.Empty;
            string url = _url;
            string url_2 = string.Empty;
            string succKey = string.Empty;
            string url_backup = string.Empty;
            bool isCsLogin = false;
            bool isUsingBackupIp = false;
            int useBackupIpCnt = 0;

            succKey = Properties.Settings.Default.CSLogin_SuccKey;
            // Number of times the cached login reply may still be returned in place of a live
            // call.
            useBackupIpCnt = Properties.Settings.Default.CSLogin_SuccCnt;
            isUsingBackupIp = false;

            ServerInfo server = null;
            // Failover targets are chosen only when the URL matches exactly; any other URL gets
            // one attempt with no retry.
            if (url == @"http://" + GVar.WAS_RALNETIA_URL + @"/login/cs_login_v3.php")
            {
                server = GVar.ServerData.GetServerByName("정품확인_2차");
                if (server != null && !String.IsNullOrEmpty(server.host))
                {
                    url_2 = @"http://" + server.host + @"/was_login/login/cs_login_v3.php";
                    // The backup URL uses host_back of the same server entry.
                    url_backup = @"http://" + server.host_back + @"/was_login/login/cs_login_v3_back.php";
                }
                else
                {
                    // Used when GVar.ServerData has no entry with that name or the entry's host is
                    // empty.
                    url_2 = @"http://203.0.113.10/was_login/login/cs_login_v3.php";
                    url_backup = @"http://203.0.113.11/was_login/login/cs_login_v3_back.php";
                }
                isRetry = true;
                isCsLogin = true;
            }
            else if (url == @"http://" + GVar.WAS_RALNETIA_URL + @"/api/get_svc_state.php")
            {
                server = GVar.ServerData.GetServerByName("백업확인_2차");
                if (server != null && !String.IsNullOrEmpty(server.host))
                {
                    url_2 = @"http://" + server.host + @"/was_login/api/get_svc_state.php";
                }
                else
                {
                    url_2 = @"http://203.0.113.10/was_login/api/get_svc_state.php";
                }
                isRetry = true;
            }
            else if (url == @"http://" + GVar.WAS_RALNETIA_URL + @"/api/get_bug_ver_check.php")
            {
                server = GVar.ServerData.GetServerByName("버그버전확인_2차");
                if (server != null && !String.IsNullOrEmpty(server.host))
                {
                    url_2 = @"http://" + server.host + @"/was_login/api/get_bug_ver_check.php";
                }
                else
                {
                    url_2 = @"http://203.0.113.10/was_login/api/get_bug_ver_check.php";
                }
                isRetry = true;
            }
            else if (url == @"http://" + GVar.WAS_RALNETIA_URL + @"/login/web_membinfo.php")
            {
                server = GVar.ServerData.GetServerByName("MDB_정품확인_2차");
                if (server != null && !String.IsNullOrEmpty(server.host))
                {
                    url_2 = @"http://" + server.host + @"/was_login/login/web_membinfo.php";
                }
                else
                {
                    url_2 = @"http://203.0.113.10/was_login/login/web_membinfo.php";
                }
                isRetry = true;
            }
            else if (url == @"http://" + GVar.MWAS_RALNETIA_URL + @"/android_login/activation/check_act.php")
            {
                server = GVar.ServerData.GetServerByName("인증확인_2차");
                if (server != null && !String.IsNullOrEmpty(server.host))
                {
                    url_2 = @"http://" + server.host + @"/android_login/activation/check_act.php";
                }
                else
                {
                    url_2 = @"http://203.0.113.12/android_login/activation/check_act.php";
                }
                isRetry = true;
            }
            else if (url == @"http://" + GVar.WAS_TEST_RALNETIA_URL + @"/login/cs_login_v3.php")
            {
                server = GVar.ServerData.GetServerByName("정품확인_2차_테스트");
                if (server != null && !String.IsNullOrEmpty(server.host))
                {
                    url_2 = @"http://" + server.host + @"/was_login/login/cs_login_v3.php";
                    url_backup = @"http://" + server.host_back + @"/was_login/login/cs_login_v3_back.php";
                }
                else
                {
                    url_2 = @"http://203.0.113.10/was_login/login/cs_login_v3.php";
                    url_backup = @"http://203.0.113.12/was_login/login/cs_login_v3_back.php";
                }
                isRetry = true;
                isCsLogin = true;
            }

            // Each pass makes one request; a failure or an empty body moves url on to the next
            // target and loops, and anything else leaves the loop.
            while (true)
            {
                if (isCsLogin == true)
                {
                    if (isUsingBackupIp == true)
                    {
                        isUsingBackupIp = false;

                        // When moving to the backup step, a cached "[ok]" reply whose id field
                        // equals _sLogid and whose count is above zero is returned without
                        // contacting the backup server.
                        if (succKey != string.Empty && useBackupIpCnt > 0 &&
                            succKey.StartsWith("[ok]") &&
                            _sLogid == NetUtil.WebResultParseData(succKey, "id"))
                        {
                            result = succKey;
                            // Each reuse uses up one count and saves it, so after 20 reuses
                            // without a fresh success the backup server is called instead.
                            useBackupIpCnt--;
                            Properties.Settings.Default.CSLogin_SuccCnt = useBackupIpCnt;
                            Properties.Settings.Default.Save();
                            break;
                        }
                    }
                }

                try
                {
                    byte[] byteArray = _writeEncode.GetBytes(_postdata);

                    WebRequest request = WebRequest.Create(url);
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
                    if (isCsLogin == true)
                    {
                        // Each fresh successful login reply replaces the cache and resets its
                        // count to 20.
                        if (result.StartsWith("[ok]"))
                        {
                            Properties.Settings.Default.CSLogin_SuccKey = result;
                            Properties.Settings.Default.CSLogin_SuccCnt = 20;
                            Properties.Settings.Default.Save();
                        }
                    }

                    myStreamReader.Close();
                    responserStream.Close();
                    response.Close();
                }
                catch (Exception)
                {
                    // For login: primary fails, then cache or backup URL, then second host, then
                    // empty string. For other known URLs: primary, then second host, then empty
                    // string.
                    if (isRetry == true)
                    {
                        reTryStep++;
                        if (isCsLogin == true)
                        {
                            if (reTryStep == 2)
                            {
                                isUsingBackupIp = true;
                                url = url_backup;
                                continue;
                            }
                            else if (reTryStep == 3)
                            {
                                url = url_2;
                                continue;
                            }
                        }
                        else
                        {
                            if (reTryStep == 2)
                            {
                                url = url_2;
                                continue;
                            }
                        }
                    }
                    // Reached when retries are off or all allowed attempts are used up.
                    return string.Empty;
                }

                if (isRetry == true)
                {
                    // A body that arrives but is empty is treated like a failure and follows the
                    // same order of steps.
                    if (result == string.Empty)
                    {
                        reTryStep++;
                        if (isCsLogin == true)
                        {
                            if (reTryStep == 2)
                            {
                                isUsingBackupIp = true;
                                url = url_backup;
                            }
                            else if (reTryStep == 3)
                            {
                                url = url_2;
                            }
                            else
                            {
                                // All targets have been tried, so the loop ends with result still
                                // empty.
                                break;
                            }
                        }
                        else
                        {
                            if (reTryStep == 2)
                            {
                                url = url_2;
                            }
                            else
                            {
                                break;
                            }
                        }
                        continue;
                    }
                }
                break;
            }

            return result;
        }


        /// <summary>
        /// Example: "[ok];id=abc;lv=3" with key "id" finds ";id=" at 4; start becomes 4+2+2=8, the
        /// next ';' is at 11, and the result is "abc".
        /// </summary>
        public static string WebResultParseData(string resultAllText, string skey)
        {
            // The key must follow a ';', so a field at the very start of the text is not found.
            int start = resultAllText.IndexOf(string.Format(";{0}=", skey));
            if (start == -1)
            {
                return string.Empty;
            }

            // Skips the leading ';', the key itself and the '='.
            start = start + skey.Length + 2;

            if (start >= resultAllText.Length)
            {
                return string.Empty;
            }

            int end = resultAllText.IndexOf(";", start);
            // The last field has no ';' after it, so it runs to the end of the text.
            if (end == -1)
            {
                end = resultAllText.Length;
            }

            // An empty value, as in ";id=;", returns an empty string.
            if (start == end)
            {
                return string.Empty;
            }

            return resultAllText.Substring(start, end - start);
        }
    }

    /// <summary>
    /// One named entry in the server list; GetWebPostResult reads host for the second URL and
    /// host_back for the login backup URL.
    /// </summary>
    public class ServerInfo
    {
        public string name { get; set; } = string.Empty;
        public string host { get; set; } = string.Empty;
        public string host_back { get; set; } = string.Empty;
        public string host_back2 { get; set; } = string.Empty;
    }

    public class ServerDataInfo
    {
        public string ver { get; set; }
        public List<ServerInfo> servers { get; set; }

        public ServerDataInfo()
        {
            ver = "0.0";
            servers = new List<ServerInfo>();
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, or null when none does; callers
        /// check for null before reading host.
        /// </summary>
        public ServerInfo GetServerByName(string _name)
        {
            return servers.FirstOrDefault(s => s.name == _name);
        }
    }
}
