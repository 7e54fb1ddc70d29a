namespace Fenvonix.BaseClasses
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Net;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Data;
    using System.Diagnostics;
    using System.Threading;
    using ZalneVia;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Fenvonix.Properties;
    using System.Windows;

    /// <summary>
    /// Holds no instance state: everything it shares sits in the static fields at the end of the
    /// class and in Settings.Default. So every caller uses one cookie string, one TIN and one
    /// pending request body per query kind, and the request builders must run just before the
    /// matching send.
    /// </summary>
    public static class GetCrnRequest_Aldis
    {

        /// <summary>
        /// 국민청 홈택스 API기반으로 사업자등록번호 조회
        /// </summary>
        /// <param name="crn"></param>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        public static bool CheckCrnYn_API(string crn, out string sMsg)
        { 
            // rslt starts true and becomes false only for closing code 03, a blank b_stt, a
            // non-200 status or an exception. Any other non-empty business status therefore
            // returns true.
            bool rslt = true;
            string strTmp = string.Empty;
            sMsg = "";

            try
            {
                // TLS 보안이슈
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Ssl3 | (SecurityProtocolType)(0xc0 | 0x300 | 0xc00 | 0x3000));

                // 국세청 사업자 확인 API 조회 URL (URL은 신청 후 발급 받음)
                var serviceKey = "YOUR_SERVICE_KEY";
                // The service key travels in the query string, while the business number goes in
                // the JSON body built below.
                var url = "https://api.odcloud.kr/api/nts-businessman/v1/status?serviceKey=" + serviceKey;
                var request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = "POST";
                request.ContentType = "application/json";
                
                // 국세청 API Post 파라메터 생성
                JObject obj = new JObject();
                // The service expects b_no as an array even when there is one number, so a
                // single-element JArray is sent. Hyphens are stripped first, so a value such as
                // 1-2-3 is sent as 123.
                obj.Add("b_no", new JArray(crn.Replace("-", "")));
                var strReq = obj.ToString();

                // Disposing the writer closes the request stream, which completes the body before
                // GetResponse is called. Reordering these steps would send an incomplete request.
                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(strReq);
                }

                string strRslt = string.Empty;
                // HttpWebRequest.GetResponse throws a WebException for error statuses, and the
                // outer catch turns that into a false result with the exception text. So the else
                // branch below only sees non-200 statuses that did not throw.
                using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // Only the first entry of the data array is read, which matches the single
                    // number sent. If the array or one of the fields read below is missing, the
                    // cast or indexer throws and the catch reports it.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // 응답 결과 JSON 파싱
                        JObject RsltObj = JObject.Parse(streamReader.ReadToEnd());

                        // 과세 유형 - b_stt : 사업상태 / tax_type : 사업상황에 따른 국세청 사업자]변환코드
                        if (((JObject)RsltObj["data"].First)["b_stt"].ToString() != "")
                        {
                            // On success sMsg holds the service's own tax_type text, not a message
                            // built here, so callers receive the service wording.
                            sMsg = ((JObject)RsltObj["data"].First)["tax_type"].ToString();

                            // 폐업인 경우 폐업일 확인
                            if (((JObject)RsltObj["data"].First)["b_stt_cd"].ToString() == "03")
                            {
                                // end_dt must be exactly yyyyMMdd. It is rewritten as yyyy-MM-dd
                                // inside the appended parentheses, and rslt turns false only for
                                // this closing code. Any other date shape makes ParseExact throw,
                                // which ends in the catch with the exception text.
                                sMsg += string.Format("(폐업일: {0})", DateTime.ParseExact(((JObject)RsltObj["data"].First)["end_dt"].ToString(), "yyyyMMdd", null).ToString("yyyy-MM-dd"));
                                rslt = false;
                            }
                        }
                        // 국세청 사업자 목록에 사업자번호가 없는 사업자등록번호
                        else
                        {
                            // A blank b_stt means the service did not recognise the number. Its
                            // tax_type text is still returned, so sMsg is normally not empty on
                            // this false result.
                            sMsg = ((JObject)RsltObj["data"].First)["tax_type"].ToString();
                            rslt = false;
                        }
                    }
                    else
                    {
                        // A non-200 status that did not throw gives false with an empty sMsg,
                        // unlike the exception path, which always fills sMsg.
                        sMsg = "";
                        rslt = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, from a network error to a missing JSON field, comes back as false
                // with the exception text in sMsg; nothing is rethrown to the caller.
                var errMsg = ex.Message.ToString();
                sMsg = errMsg;
                rslt = false;
            }
            return rslt;
        }

        // 국세청SOAP서비스로사업자 조회 - XML파싱하기
        public static bool CheckCrnYn(string crn, out string sMsg)
        {
            // rslt starts true, so an empty result text leaves the method returning true with an
            // empty sMsg. Only the two text checks below, or an exception, make it false.
            bool rslt = true;
            string strTmp = string.Empty;
            sMsg = "";
            try
            {
                // Hyphens are removed before the number fills the {CRN} slot in xmlCrnRaw. The
                // body is then ASCII-encoded, so any non-ASCII character would be sent as '?'.
                crn = crn.Replace("-", "");
                // 전송할 XML문서  
                byte[] reqPostdata = Encoding.ASCII.GetBytes(xmlCrnRaw.Replace("{CRN}", crn));

                // web응답 데이타 가져오기 
                var webRequest = createHttpWebRequest(GetCrnUrl);
                //스트림에 전송 
                setContentStream(webRequest, reqPostdata);

                // This request comes from createHttpWebRequest, which adds no cookies, so the
                // lookup does not depend on the stored Hometax session.
                HttpWebResponse resPostData = (HttpWebResponse)webRequest.GetResponse();
                // Error statuses usually throw out of GetResponse into the catch. A non-OK status
                // that did not throw skips parsing and leaves strTmp empty.
                if (resPostData.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //데이타 가져오기 
                    Stream respPostStream = resPostData.GetResponseStream();
                    StreamReader readerPost = new StreamReader(respPostStream);
                    string resultPost = readerPost.ReadToEnd();

                    respPostStream.Close();
                    resPostData.Close();

                    // getCRNresultFromXml returns the text of the first trtCntn element. If the
                    // reply has none, Item(0) is null, the InnerText access throws, and the catch
                    // turns that into false.
                    strTmp = getCRNresultFromXml(resultPost);
                }
                // On a non-OK status this is the only close. On the OK path the response was
                // already closed above, and this second close has no further effect.
                resPostData.Close();

                if (strTmp != "")
                {
                    sMsg = strTmp;
                    // An exact match on the not-in-business message returns false, and the next
                    // test returns false for any text containing the closed-business word. Every
                    // other text returns true with the text passed back in sMsg.
                    if (strTmp == "사업을 하지 않고 있습니다.")
                    {
                        rslt = false;
                    }
                    else if (strTmp.IndexOf("폐업") > -1)
                    {
                        rslt = false;
                    }
                }
            }
            catch (Exception ex)
            {
                strTmp = ex.Message.ToString();
                sMsg = strTmp;
                rslt = false;
            }
            return rslt;
        }

        /// <summary>
        /// Parses the whole reply as XML, so a body that is not XML throws XmlException back into
        /// CheckCrnYn's catch. The //trtCntn path finds the element at any depth.
        /// </summary>
        private static string getCRNresultFromXml(string xmlData)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(xmlData);
            return xDoc.SelectNodes("//trtCntn").Item(0).InnerText;
        }

        /// <summary>
        /// Starts the login executable and returns at once without waiting for it. The outcome
        /// shows up later, when FristSessionCheck reads the return file whose path is stored here.
        /// sMsg is set only when the executable is missing.
        /// </summary>
        public static void HomeTaxLogin(out string sMsg)
        {
            sMsg = string.Empty;
            var _sPath = AppDomain.CurrentDomain.BaseDirectory + @"\HomeTax";
            var _sFilePath = string.Empty;
            var _sFileName_Chrome = string.Empty;
            var _sFileName_Chrome_32 = string.Empty;
            // IsHomeTax_Chrome chooses between two pairs of executable names, and Is64bitOS
            // chooses within the pair. SecondSessionCheck makes the same choice, so the two must
            // change together.
            if (Settings.Default.IsHomeTax_Chrome)
            {
                _sFileName_Chrome = @"HomeTaxLogin_Chrome.exe";
                _sFileName_Chrome_32 = @"HomeTaxLogin_Chrome_32.exe";
            }
            else
            {
                _sFileName_Chrome = @"hometaxlogin.exe";
                _sFileName_Chrome_32 = @"hometaxlogin_32.exe";
            }
            if (GVar.MyPC.Is64bitOS)
            {
                _sFilePath = _sPath + @"\" + _sFileName_Chrome;
            }
            else
            {
                _sFilePath = _sPath + @"\" + _sFileName_Chrome_32;
            }
            
            // The return file lives beside the executables. FristSessionCheck reads it through the
            // HomeTaxLocation setting saved at the end of this method.
            var _sReturnPath = _sPath + @"\" + @"hometaxreturn.txt";
            var _sParam = string.Empty;
            var _sPassword = string.Empty;
            // The password is stored encrypted in Settings and passes through
            // ZalneVia.Crypto.DecryptAES128 with GVar.CRYPT_KEY before it goes on the command
            // line. An empty setting gives an empty password.
            if (Settings.Default.HomeTaxPwd != "")
            {
                _sPassword = ZalneVia.Crypto.DecryptAES128(Settings.Default.HomeTaxPwd, GVar.CRYPT_KEY);
            }
            else
            {
                _sPassword = "";
            }
            // 로그인파일 실행
            KillHometaxlogin();

            // KillHometaxlogin has just stopped processes named hometaxlogin. Deleting the old
            // return file now means any file found later was written after this launch, not left
            // over from an earlier run.
            if (File.Exists(_sReturnPath))
            {
                var _fInfo = new FileInfo(_sReturnPath);
                _fInfo.Delete();
            }
          
            // When the executable is missing, HomeTaxLocation is cleared so FristSessionCheck
            // skips reading a stale return file, and the method returns with only the message set.
            if (!File.Exists(_sFilePath))
            {
                sMsg = "국세청 홈텍스 로그인 파일이 없습니다.";
                Settings.Default.HomeTaxLocation = "";
                Settings.Default.Save();
                return;
            }

            // The first argument is 0 here and 1 in SecondSessionCheck, and the decrypted password
            // follows after one space. An empty password therefore gives the argument text "0 "
            // with a trailing space.
            _sParam = @"0 " + _sPassword;
            var procStart = new ProcessStartInfo()
            {
                UseShellExecute = true, // 필요 시 세션 관리자 권한으로 실행(해상도) - 윈도우10.
                FileName = _sFilePath,
                WorkingDirectory = _sPath,
                Arguments = _sParam
            };

            // Process.Start does not wait for the program, so the return file may not exist yet
            // when this method returns.
            Process.Start(procStart);

            // HomeTaxLocation is saved even though the file may still be missing.
            // FristSessionCheck checks File.Exists before reading it, so an absent file just skips
            // the cookie refresh.
            Settings.Default.HomeTaxLocation = _sReturnPath;
            Settings.Default.Save();
        }

        /// <summary>
        /// FenvoNix로그인 시 TEETsessionID값 확인(2번 확인)
        /// </summary>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        public static bool HomeTaxSessionCheck(out string sMsg)
        {
            // Tries three steps in order: the stored return file, then a fresh run of the login
            // executable, and finally a check that the cookie string contains TEETsessionID. sMsg
            // ends up as the message from the last check that ran.
            sMsg = string.Empty;
            bool rslt = false;
            var tmpN = string.Empty;

            // 1. 이미 국세청 홈텍스를 로그인 되어있는 상태(PC방화벽 매번 확인 하고 있음. 2020.03.03)
            //    - 최초 로그인 후 WEB와 연결되어 있으므로 실제 WEB에 출력되는 내용을 가져오도록 한다.
            if (FristSessionCheck(out sMsg) == true)
            {
                rslt = true;
            }
            // 2. 로컬에 저장된 국세청 세션정보 호가인부터
            else if (SecondSessionCheck(out sMsg) == true)
            {
                // SecondSessionCheck runs only when the first check failed. By then
                // FristSessionCheck has already cleared HomeTaxCookies, so this step depends
                // entirely on the return file written by the new run.
                rslt = true;
            }

            // 3. 중간에 국세청 홈텍스에 접속이 끊어질 경우
            // - 2020.03.20
            // 국세청 "TEETsessionID"가 없을 경우는 로컬에서 찾지 말고 바로 로그인창 띄우도록 한다.
            if (rslt == true && Settings.Default.HomeTaxCookies.Contains("TEETsessionID") == false)
            {
                // The check above passed but the stored cookies lack TEETsessionID. Clearing them
                // stops the recheck from reusing that string, and the result of the
                // SecondSessionCheck below alone decides rslt.
                Settings.Default.HomeTaxCookies = "";
                Settings.Default.Save();

                // 세션 재확인
                if (SecondSessionCheck(out sMsg) == true)
                {
                    rslt = true;
                }
                else
                {
                    rslt = false;
                }
            }
            return rslt;
        }


        /// <summary>
        /// 홈텍스 측에서의 호출
        /// </summary>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        static bool FristSessionCheck(out string sMsg)
        {
            // Refreshes HomeTaxCookies from the return file when one exists, then asks Hometax
            // whether those cookies are logged in. With no file, it just rechecks whatever cookies
            // are already stored.
            var _cookie = string.Empty;
            sMsg = string.Empty;
            var _homeTaxPath = Settings.Default.HomeTaxLocation;

            // 최초에 로그인 후 로컬에 저장되어 있는 국세청/쿠키값 정보를 최초 한번 올려주고 있음.
            if (_homeTaxPath != "" && File.Exists(_homeTaxPath))
            {
                // In non-Chrome mode the whole file text becomes the cookie header as it stands;
                // only the branch below rewrites it.
                _cookie = File.ReadAllText(_homeTaxPath);

                // 국세청 홈텍스(chrome) 버젼 후 쿠키정보 파싱 처리.
                if (Settings.Default.IsHomeTax_Chrome == true)
                {
                    var _TMPR_MAIN = string.Empty;
                    var _NTS_LOGIN_SYSTEM_CODE_P = string.Empty;
                    var _TXPPsessionID = string.Empty;
                    var _NTS_REQUEST_SYSTEM_CODE_P = string.Empty;
                    var _TEETsessionID = string.Empty;
                    var _WMONID = string.Empty;
                    var _sRslt = string.Empty;

                    // Only text containing the word cookies is parsed as JSON. JObject.Parse
                    // throws on malformed JSON, and nothing in this method catches it, so the
                    // exception reaches the caller.
                    if (_cookie.Contains("cookies"))
                    {
                        JObject json = JObject.Parse(_cookie);
                        // An empty JSON object leaves _cookie as the raw file text. Otherwise
                        // _cookie is replaced by the rebuilt header, which is empty when no
                        // cookies token exists.
                        if(json.Count > 0)
                        {
                            if (json.SelectToken("cookies") != null)
                            {
                                // Each entry needs both a name and a value token: if one is
                                // missing, SelectToken returns null and the ToString call throws.
                                // Only the six names tested are kept, all other cookies are
                                // dropped, and a repeated name keeps its last value.
                                foreach (JToken cookie in json.SelectToken("cookies").Children())
                                {
                                    if (cookie.SelectToken("name").ToString() == "TMPR_MAIN")
                                    {
                                        _TMPR_MAIN = cookie.SelectToken("name").ToString() + "=" + cookie.SelectToken("value").ToString() + "; ";
                                    }

                                    if (cookie.SelectToken("name").ToString() == "NTS_LOGIN_SYSTEM_CODE_P")
                                    {
                                        _NTS_LOGIN_SYSTEM_CODE_P = cookie.SelectToken("name").ToString() + "=" + cookie.SelectToken("value").ToString() + "; ";
                                    }

                                    if (cookie.SelectToken("name").ToString() == "TXPPsessionID")
                                    {
                                        _TXPPsessionID = cookie.SelectToken("name").ToString() + "=" + cookie.SelectToken("value").ToString() + "; ";
                                    }

                                    if (cookie.SelectToken("name").ToString() == "NTS_REQUEST_SYSTEM_CODE_P")
                                    {
                                        _NTS_REQUEST_SYSTEM_CODE_P = cookie.SelectToken("name").ToString() + "=" + cookie.SelectToken("value").ToString() + "; ";
                                    }

                                    // 로그인 전의 국세청 세션ID
                                    if (cookie.SelectToken("name").ToString() == "TEETsessionID")
                                    {
                                        _TEETsessionID = cookie.SelectToken("name").ToString() + "=" + cookie.SelectToken("value").ToString() + "; ";
                                    }

                                    if (cookie.SelectToken("name").ToString() == "WMONID")
                                    {
                                        // WMONID is written without the trailing "; " because the
                                        // header puts it last.
                                        _WMONID = cookie.SelectToken("name").ToString() + "=" + cookie.SelectToken("value").ToString();
                                    }
                                }

                                // The order is fixed, and absent names add nothing. For example,
                                // with only TEETsessionID=a and WMONID=b the header is
                                // "TEETsessionID=a; WMONID=b". With only TMPR_MAIN=c it is
                                // "TMPR_MAIN=c; ", with a trailing separator.
                                _sRslt = _TMPR_MAIN + _NTS_LOGIN_SYSTEM_CODE_P + _TXPPsessionID + _NTS_REQUEST_SYSTEM_CODE_P + _TEETsessionID + _WMONID;
                            }
                            _cookie = _sRslt;
                        }

                       
                    }
                }

                // An empty result or the literal N does not overwrite the stored cookies, so the
                // check below then runs with the previous value.
                if (_cookie != ""
                    && _cookie != "N")
                {
                    Settings.Default.HomeTaxCookies = _cookie;
                    Settings.Default.Save();
                }
            }

            // This runs whether or not a file was read, so every call costs one Hometax request.
            bool rslt = CheckSessionYn(out sMsg);
            // 서명에 의해 거부되었습니다. 사용되지 않은 문자열이 있습니다. 에러 메시지에 대한 처리.
            if (rslt == false)
            {
                // A failed check wipes the stored cookies. HomeTaxSessionCheck's later steps rely
                // on this, because they start from an empty string.
                Settings.Default.HomeTaxCookies = "";
                Settings.Default.Save();
            }
            return rslt;
        }


        /// <summary>
        /// FenvoNix직접 호출
        /// </summary>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        static bool SecondSessionCheck(out string sMsg)
        {
            // Chooses the same executable as HomeTaxLogin, but starts it with argument 1 and no
            // password. It then waits a fixed five seconds and reads the return file back through
            // FristSessionCheck.
            sMsg = string.Empty;
            var _sPath = AppDomain.CurrentDomain.BaseDirectory + @"\HomeTax";
            var _sFilePath = string.Empty;
            var _sFileName_Chrome = string.Empty;
            var _sFileName_Chrome_32 = string.Empty;

            if (Settings.Default.IsHomeTax_Chrome)
            {
                _sFileName_Chrome = @"HomeTaxLogin_Chrome.exe";
                _sFileName_Chrome_32 = @"HomeTaxLogin_Chrome_32.exe";
            }
            else
            {
                _sFileName_Chrome = @"hometaxlogin.exe";
                _sFileName_Chrome_32 = @"hometaxlogin_32.exe";
            }
            if (GVar.MyPC.Is64bitOS)
            {
                _sFilePath = _sPath + @"\" + _sFileName_Chrome;
            }
            else
            {
                _sFilePath = _sPath + @"\" + _sFileName_Chrome_32;
            }
            
            var _sReturnPath = _sPath + @"\" + @"hometaxreturn.txt";

            var _sParam = string.Empty;

            // Stops processes named hometaxlogin and deletes the old return file before the new
            // launch, so FristSessionCheck cannot pick up output from an earlier run.
            KillHometaxlogin();

            if (File.Exists(_sReturnPath))
            {
                var _fInfo = new FileInfo(_sReturnPath);
                _fInfo.Delete();
            }
          
            // A missing executable returns false without any Hometax request, and clears
            // HomeTaxLocation so later first checks skip the file read.
            if (!File.Exists(_sFilePath))
            {
                sMsg = "국세청 홈텍스 로그인 파일이 없습니다.";
                Settings.Default.HomeTaxLocation = "";
                Settings.Default.Save();
                return false;
            }

            _sParam = @"1";
            var procStart_2 = new ProcessStartInfo()
            {
                UseShellExecute = true, // 필요 시 세션 관리자 권한으로 실행(해상도) - 윈도우10.
                FileName = _sFilePath,
                WorkingDirectory = _sPath,
                Arguments = _sParam
            };

            // Process.Start does not wait, and the sleep below is the only wait. It blocks the
            // calling thread for five seconds. If the program has not written the file by then,
            // FristSessionCheck finds nothing to read and checks whatever cookies remain.
            Process.Start(procStart_2);
            // 안전하게 파일을 읽어오기 위함(미세하게)
            Thread.Sleep(5000);
            // HomeTaxLocation is saved again here because an earlier run with a missing executable
            // may have cleared it.
            Settings.Default.HomeTaxLocation = _sReturnPath;
            Settings.Default.Save();

            // The result is FristSessionCheck's, which both stores the new cookies and verifies
            // them with Hometax.
            return FristSessionCheck(out sMsg);
        }
       


        #region 홈텍스 API 정보    - ODCAPI00106, 60,61, 45(열기:ATEFZBADA07XR51, 닫기:ATEFHA005M01)
        /// <summary>
        /// 국세청 홈텍스 세션정보 확인(일반사업자 ATEAAAAA009R32, 간이사업자 ATEAAAAA009R38) - 연결 체크
        /// </summary>
        /// <returns></returns> 
        public static bool CheckSessionYn(out string sMsg)
        {
            // Posts xmlSessionRaw with the stored cookies and treats the reply as logged in only
            // when it contains a txprDscmNo element. On success it also saves that number and the
            // tin element to Settings for the request builders.
            bool _bRslt = false;
            var _sXmlPath = string.Empty;
            var compSn = string.Empty;
            var tinNo = string.Empty;
            sMsg = string.Empty;

            try
            {
                //전송할 XML문서  
                byte[] reqPostdata = Encoding.ASCII.GetBytes(xmlSessionRaw);

                //웹 Request 객체생성 
                var webRequest = createHttpWebRequestWithCookie(ChkSessionUrl);
                // The cookie header is fixed when the request is created. setContentStream then
                // writes the ASCII body and closes the request stream, which must happen before
                // GetResponse.
                setContentStream(webRequest, reqPostdata);

                //응답 데이타 가져오기 
                HttpWebResponse resPostData = (HttpWebResponse)webRequest.GetResponse();

                // Error statuses normally throw into the catch. A non-200 status that did not
                // throw skips parsing and leaves _bRslt false with sMsg empty.
                if (resPostData.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //데이타 가져오기 
                    Stream respPostStream = resPostData.GetResponseStream();
                    StreamReader readerPost = new StreamReader(respPostStream);
                    string resultPost = readerPost.ReadToEnd();
                    respPostStream.Close();
                    resPostData.Close();

                    // 파일 저장.
                    if (CreateResponseXml(0, resultPost, out _sXmlPath))
                    {
                        // The reply is saved as type 0 and loaded back from disk instead of being
                        // parsed from the string. The file is deleted at the end of the method.
                        if (File.Exists(_sXmlPath))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(_sXmlPath);

                            if (doc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                // txprDscmNo serves both as the logged-in test and as the business
                                // number shown in sMsg.
                                sMsg = "로그인한 사업자번호 : " + doc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                compSn = doc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // When txprDscmNo is present, a tin element must be present too.
                                // If tin is missing, the indexer returns null, the InnerText
                                // access throws before _bRslt is set, and the result stays false.
                                tinNo = doc.GetElementsByTagName("tin")[0].InnerText.ToString();
                                _bRslt = true;
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                            }
                        }
                    }
                    else
                    {
                        // CreateResponseXml returned false, because of a write error or because
                        // the file was absent afterwards. _sXmlPath stays empty, so nothing is
                        // deleted below.
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                    }
                }
                resPostData.Close();
            }
            catch (Exception ex)
            {
                // Any exception, including a WebException for an HTTP error status, is reported
                // with its text appended. The Settings update and the file deletion below still
                // run.
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + ex.Message.ToString();
            }

            // 로컬에 저장
            if (compSn != "")
            {
                // HomeTaxCompSn and HomeTaxTinNo are overwritten only when a business number was
                // read, so a failed check keeps the previous values. EtaxParamSetting and
                // EtaxDetParamSetting put HomeTaxTinNo into later requests.
                Settings.Default.HomeTaxCompSn = compSn;
                Settings.Default.HomeTaxTinNo = tinNo;
                Settings.Default.Save();
            }

            // 파일 삭제.
            if (_sXmlPath != "")
            {
                // Removes the saved response on every path that created one, including after an
                // exception.
                DelLocalXml(_sXmlPath);
            }
            return _bRslt;
        }

        /// <summary>
        /// 실행중인 홈텍스 로그인 프로그램 종료
        /// </summary>
        public static void KillHometaxlogin()
        {
            // Kills processes whose name is hometaxlogin; GetProcessesByName takes the name
            // without the .exe extension. Any failure, such as a process that has already exited
            // or cannot be opened, is silently ignored.
            try
            {
                Process[] procs = Process.GetProcessesByName("hometaxlogin");
                if (procs.Length != 0)
                {
                    foreach (Process proc in procs)
                    {
                        proc.Kill();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 국세청 홈택스 - 전자(세금) 계산서 수집 - Page Count
        /// </summary>
        /// <param name="_nRow"></param>
        /// <returns></returns>
        public static string EtaxCollectPageCnt(DataRow _nRow, out string sMsg)
        {
            // Requests one page of the invoice list, using the same request as EtaxCollectMain,
            // and returns only the totalCount text. An empty string means the count could not be
            // obtained, and sMsg gives the reason.
            string _sResult = string.Empty;
            var _sXmlPath = string.Empty;
            sMsg = string.Empty;
            var xmlRaw = string.Empty;
            var url = string.Empty;

            // EtaxParamSetting must run first. It rebuilds the static request string that is read
            // just below, and the same datebet test picks which string and which URL are used.
            EtaxParamSetting(_nRow);
            // datebet "0" selects the month query. Any other value, including an empty cell,
            // selects the day query.
            if (_nRow["datebet"].ToString() == "0")
            {
                xmlRaw = xmlCollectMonthRaw;
                url = CollectMonthUrl;
            }
            else
            {
                xmlRaw = xmlCollectDayRaw;
                url = CollectDayUrl;
            }

            try
            {
                // The body is ASCII-encoded, so any non-ASCII character in the row values would be
                // sent as '?'.
                byte[] reqPostdata = Encoding.ASCII.GetBytes(xmlRaw);

                var webRequest = createHttpWebRequestWithCookie(url);
                setContentStream(webRequest, reqPostdata);

                HttpWebResponse resPostData = (HttpWebResponse)webRequest.GetResponse();

                if (resPostData.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //데이타 가져오기 
                    Stream respPostStream = resPostData.GetResponseStream();
                    StreamReader readerPost = new StreamReader(respPostStream);
                    string resultPost = readerPost.ReadToEnd();

                    respPostStream.Close();
                    resPostData.Close();

                    // 파일 저장.
                    if (CreateResponseXml(1, resultPost, out _sXmlPath))
                    {
                        if (File.Exists(_sXmlPath))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(_sXmlPath);

                            if (doc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + doc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // totalCount comes from the first such element. If the reply has
                                // txprDscmNo but no totalCount, the null indexer throws and the
                                // catch returns an empty string.
                                _sResult = doc.GetElementsByTagName("totalCount")[0].InnerText.ToString();
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                                // This early return, like the two below it, leaves the saved
                                // response file on disk; only the normal path at the end deletes
                                // it.
                                return _sResult;
                            }
                        }
                    }
                    else
                    {
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                        return _sResult;
                    }
                }
                resPostData.Close();
            }
            catch (Exception ex)
            {
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + ex.Message.ToString();
                return _sResult;
            }

            // 파일 삭제.
            if (_sXmlPath != "")
            {
                // Removes the saved response after the count has been read, because only the
                // number is returned.
                DelLocalXml(_sXmlPath);
            }

            return _sResult;
        }

        /// <summary>
        /// 국세청 홈택스 - 전자계산서 수집(파일로 떨궈서 파싱)
        /// </summary>
        /// <param name="_nRow"></param>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        public static string EtaxCollectMain(DataRow _nRow, out string sMsg)
        {
            // Sends the same request as EtaxCollectPageCnt, but returns the path of the saved
            // response file. The file is not deleted here, because the path is the result.
            string _sResult = string.Empty;
            var _sXmlPath = string.Empty;
            sMsg = string.Empty;
            var xmlRaw = string.Empty;
            var url = string.Empty;

            // EtaxParamSetting rebuilds the static body just before it is read, as in
            // EtaxCollectPageCnt; pagenum in the row chooses which page this call fetches.
            EtaxParamSetting(_nRow);
            if (_nRow["datebet"].ToString() == "0")
            {
                xmlRaw = xmlCollectMonthRaw;
                url = CollectMonthUrl;
            }
            else
            {
                xmlRaw = xmlCollectDayRaw;
                url = CollectDayUrl;
            }

            try
            {
                byte[] reqPostdata = Encoding.ASCII.GetBytes(xmlRaw);

                var webRequest = createHttpWebRequestWithCookie(url);
                setContentStream(webRequest, reqPostdata);

                HttpWebResponse resPostData = (HttpWebResponse)webRequest.GetResponse();

                if (resPostData.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //데이타 가져오기 
                    Stream respPostStream = resPostData.GetResponseStream();
                    StreamReader readerPost = new StreamReader(respPostStream);
                    string resultPost = readerPost.ReadToEnd();

                    respPostStream.Close();
                    resPostData.Close();

                    // 파일 저장.
                    if (CreateResponseXml(1, resultPost, out _sXmlPath))
                    {
                        if (File.Exists(_sXmlPath))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(_sXmlPath);

                            if (doc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + doc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // A path is returned only when the reply shows a logged-in
                                // business number. Every failure returns an empty string with the
                                // reason in sMsg.
                                _sResult = _sXmlPath;
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                                return _sResult;
                            }
                        }
                    }
                    else
                    {
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                        return _sResult;
                    }
                }
                resPostData.Close();
            }
            catch (Exception ex)
            {
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + ex.Message.ToString();
                return _sResult;
            }

            return _sResult;
        }

        /// <summary>
        /// Rebuilds the static request string for one page of the invoice list from the row. The
        /// row must have every column read below, or the DataRow indexer throws. Row values are
        /// concatenated into the XML as they stand.
        /// </summary>
        private static void EtaxParamSetting(DataRow _nRow)
        {
            // 월단위
            if (_nRow["datebet"].ToString() == "0")
            {
                // Only the string for the chosen mode is rebuilt; the other keeps whatever an
                // earlier call left in it.
                xmlCollectMonthRaw = string.Empty;
                xmlCollectMonthRaw = "<map id=\"ATEETBDA001R01\">";
                xmlCollectMonthRaw += "<schBaseDt>" + _nRow["firstday"].ToString() + "</schBaseDt>";
                xmlCollectMonthRaw += "<icldLsatInfr>N</icldLsatInfr>";
                xmlCollectMonthRaw += "<resnoSecYn>Y</resnoSecYn>";
                xmlCollectMonthRaw += "<srtClCd>1</srtClCd>";
                xmlCollectMonthRaw += "<srtOpt>01</srtOpt>";
                xmlCollectMonthRaw += "<map id=\"pageInfoVO\">";
                // cnt sets the page size here and again in the inner map below, and pagenum
                // chooses the page, so collecting every row takes one call per page.
                xmlCollectMonthRaw += "<pageSize>" + _nRow["cnt"].ToString() + "</pageSize>";
                xmlCollectMonthRaw += "<pageNum>" + _nRow["pagenum"].ToString() + "</pageNum>";
                xmlCollectMonthRaw += "<totalCount></totalCount>";
                xmlCollectMonthRaw += "</map>";
                xmlCollectMonthRaw += "<map id=\"excelPageInfoVO\"/>";
                xmlCollectMonthRaw += "<map id=\"etxivIsnBrkdTermDVOPrmt\">";
                xmlCollectMonthRaw += "<tnmNm></tnmNm>";
                // biztype goes into prhSlsClCd here and also decides, further down, whether
                // splrTin or dmnrTin receives the stored TIN.
                xmlCollectMonthRaw += "<prhSlsClCd>" + _nRow["biztype"].ToString() + "</prhSlsClCd>";
                xmlCollectMonthRaw += "<mqCd>1</mqCd>";
                // datetype, firstyear and firstmonth are copied as given, while the quarter and
                // bmanCd values are fixed for the month query.
                xmlCollectMonthRaw += "<dtCl>" + _nRow["datetype"].ToString() + "</dtCl>";
                xmlCollectMonthRaw += "<yCd>" + _nRow["firstyear"].ToString() + "</yCd>";
                xmlCollectMonthRaw += "<mCd>" + _nRow["firstmonth"].ToString() + "</mCd>";
                xmlCollectMonthRaw += "<qCd>01</qCd>";
                xmlCollectMonthRaw += "<bmanCd>00</bmanCd>";
                xmlCollectMonthRaw += "<etxivClsfCd>all</etxivClsfCd>";
                xmlCollectMonthRaw += "<etxivKndCd>all</etxivKndCd>";
                xmlCollectMonthRaw += "<isnTypeCd>all</isnTypeCd>";
                xmlCollectMonthRaw += "<pageSize>" + _nRow["cnt"].ToString() + "</pageSize>";
                // taxtype "1" gives etxivClCd 01, and every other value, including empty, gives
                // 03. The day query below uses the same rule.
                if (_nRow["taxtype"].ToString() == "1")
                {
                    xmlCollectMonthRaw += "<etxivClCd>01</etxivClCd>";
                }
                else
                {
                    xmlCollectMonthRaw += "<etxivClCd>03</etxivClCd>";
                }
                xmlCollectMonthRaw += "<inqrDtStrt>" + _nRow["sdate"].ToString() + "</inqrDtStrt>";
                xmlCollectMonthRaw += "<inqrDtEnd>" + _nRow["edate"].ToString() + "</inqrDtEnd>";
                // With biztype "01" the stored TIN fills splrTin, and with "02" the test below
                // puts it in dmnrTin. Any other biztype leaves both empty. The TIN comes from the
                // value CheckSessionYn saved.
                if (_nRow["biztype"].ToString() == "01")
                {
                    xmlCollectMonthRaw += "<splrTin>" + Settings.Default.HomeTaxTinNo + "</splrTin>";
                }
                else
                {
                    xmlCollectMonthRaw += "<splrTin></splrTin>";
                }
                xmlCollectMonthRaw += "<splrTxprDscmNo></splrTxprDscmNo>";
                xmlCollectMonthRaw += "<splrMpbNo></splrMpbNo>";
                if (_nRow["biztype"].ToString() == "02")
                {
                    xmlCollectMonthRaw += "<dmnrTin>" + Settings.Default.HomeTaxTinNo + "</dmnrTin>";
                }
                else
                {
                    xmlCollectMonthRaw += "<dmnrTin></dmnrTin>";
                }
                xmlCollectMonthRaw += "<dmnrTxprDscmNo></dmnrTxprDscmNo>";
                xmlCollectMonthRaw += "<dmnrMpbNo></dmnrMpbNo>";
                xmlCollectMonthRaw += "<tmsnDtIn></tmsnDtIn>";
                xmlCollectMonthRaw += "<tmsnDtOut></tmsnDtOut>";
                xmlCollectMonthRaw += "</map>";
                xmlCollectMonthRaw += "</map>";
            }
            // 일단위
            else
            {
                // The day query has no schBaseDt, year, month or quarter fields. Besides the sdate
                // to edate range, it adds the cstnBman tags and repeats etxivKndCd.
                xmlCollectDayRaw = string.Empty;
                xmlCollectDayRaw = "<map id=\"ATEETBDA001R01\">";
                xmlCollectDayRaw += "<icldLsatInfr>N</icldLsatInfr>";
                xmlCollectDayRaw += "<resnoSecYn>Y</resnoSecYn>";
                xmlCollectDayRaw += "<srtClCd>1</srtClCd>";
                xmlCollectDayRaw += "<srtOpt>01</srtOpt>";
                xmlCollectDayRaw += "<map id=\"pageInfoVO\">";
                xmlCollectDayRaw += "<pageSize>" + _nRow["cnt"].ToString() + "</pageSize>";
                xmlCollectDayRaw += "<pageNum>" + _nRow["pagenum"].ToString() + "</pageNum>";
                xmlCollectDayRaw += "<totalCount></totalCount>";
                xmlCollectDayRaw += "</map>";
                xmlCollectDayRaw += "<map id=\"excelPageInfoVO\"/>";
                xmlCollectDayRaw += "<map id=\"etxivIsnBrkdTermDVOPrmt\">";
                xmlCollectDayRaw += "<tnmNm></tnmNm>";
                xmlCollectDayRaw += "<prhSlsClCd>" + _nRow["biztype"].ToString() + "</prhSlsClCd>";
                xmlCollectDayRaw += "<dtCl>" + _nRow["datetype"].ToString() + "</dtCl>";
                xmlCollectDayRaw += "<bmanCd>00</bmanCd>";
                xmlCollectDayRaw += "<etxivClsfCd>all</etxivClsfCd>";
                xmlCollectDayRaw += "<etxivKndCd>all</etxivKndCd>";
                xmlCollectDayRaw += "<isnTypeCd>all</isnTypeCd>";
                xmlCollectDayRaw += "<pageSize>" + _nRow["cnt"].ToString() + "</pageSize>";
                // Same TIN rule as the month query: "01" fills splrTin, "02" fills dmnrTin, and
                // other values leave both empty.
                if (_nRow["biztype"].ToString() == "01")
                {
                    xmlCollectDayRaw += "<splrTin>" + Settings.Default.HomeTaxTinNo + "</splrTin>";
                }
                else
                {
                    xmlCollectDayRaw += "<splrTin></splrTin>";
                }
                if (_nRow["biztype"].ToString() == "02")
                {
                    xmlCollectDayRaw += "<dmnrTin>" + Settings.Default.HomeTaxTinNo + "</dmnrTin>";
                }
                else
                {
                    xmlCollectDayRaw += "<dmnrTin></dmnrTin>";
                }
                xmlCollectDayRaw += "<cstnBmanTin></cstnBmanTin>";
                xmlCollectDayRaw += "<splrTxprDscmNo></splrTxprDscmNo>";
                xmlCollectDayRaw += "<dmnrTxprDscmNo></dmnrTxprDscmNo>";
                xmlCollectDayRaw += "<splrMpbNo></splrMpbNo>";
                xmlCollectDayRaw += "<dmnrMpbNo></dmnrMpbNo>";
                xmlCollectDayRaw += "<cstnBmanMpbNo></cstnBmanMpbNo>";
                if (_nRow["taxtype"].ToString() == "1")
                {
                    xmlCollectDayRaw += "<etxivClCd>01</etxivClCd>";
                }
                else
                {
                    xmlCollectDayRaw += "<etxivClCd>03</etxivClCd>";
                }
                xmlCollectDayRaw += "<etxivKndCd>all</etxivKndCd>";
                xmlCollectDayRaw += "<inqrDtStrt>" + _nRow["sdate"].ToString() + "</inqrDtStrt>";
                xmlCollectDayRaw += "<inqrDtEnd>" + _nRow["edate"].ToString() + "</inqrDtEnd>";
                xmlCollectDayRaw += "</map>";
                xmlCollectDayRaw += "</map>";
            }
        }

        #region Mod_180718 AppvCreater WPF 에서 수집하도록 변경으로 사용안 안 함 .!! (여기서 건드림 안 됨.!!)
        /// <summary>
        /// 국세청 홈텍스 - 전자(세금) 계산서 수집(Xml파일 파싱)
        /// </summary>
        /// <param name="_sXmlFile"></param>
        /// <returns></returns> 
        public static DataTable EtaxCollectParsing(string _sXmlFile, string _sNumber, BizMode _bizMode)
        {
            // Returns null when the file does not exist. Otherwise it loads the file and hands it
            // to the XmlDocument overload, whose result may also be null.
            DataTable _dt = null;

            if (File.Exists(_sXmlFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(_sXmlFile);
                _dt = EtaxCollectParsing(doc, _sNumber, _bizMode);
            }
            return _dt;
        }
        /// <summary>
        /// 국세청 홈텍스 - 전자(세금) 계산서 수집(Xml 파싱)
        /// </summary>
        /// <param name="_xmlDoc"></param>
        /// <returns></returns> 
        public static DataTable EtaxCollectParsing(XmlDocument _xmlDoc, string _sNumber, BizMode _bizMode)
        {
            // The result is null when the tag for the invoice kind is absent or there is no LIST
            // element. Otherwise each LIST with child nodes starts a fresh copy of the empty
            // schema, so the returned table is the one built for the last such LIST.
            DataTable _dt = null;
            var _sName = string.Empty;

            // _sNumber "1" to "4" picks the root tag for the invoice kind. Any other value leaves
            // _sName empty, no element matches, and the method returns null.
            switch (_sNumber)
            {
                // 매출세금계산서
                case "1":
                    _sName = "TaxBillout";
                    break;
                // 매입세금계산서
                case "2":
                    _sName = "TaxBillin";
                    break;
                // 매출계산서
                case "3":
                    _sName = "TaxBillcluout";
                    break;
                // 매입계산서
                case "4":
                    _sName = "TaxBillcluin";
                    break;
            }

            if (_xmlDoc.GetElementsByTagName(_sName).Count > 0)
            {
                if (_xmlDoc.GetElementsByTagName("LIST").Count == 0)
                {
                    return _dt;
                }
                else
                {
                    foreach (XmlElement _TaxReport in _xmlDoc.GetElementsByTagName("LIST"))
                    {
                        if (_TaxReport.ChildNodes.Count > 0)
                        {
                            _dt = GetXmlEmptyTable().Copy();
                            // Adds one row per child element of the LIST. Party fields come from
                            // the LIST's first detailList, while dates, amounts and codes are read
                            // from the child element itself.
                            foreach (XmlElement _taxItem in _TaxReport)
                            {
                                XmlElement _taxList = (XmlElement)_TaxReport.GetElementsByTagName("detailList")[0];
                                DataRow _dr = _dt.NewRow();

                                // In SALE mode the dmnr values go to the plain columns and the
                                // splr values to the B-suffixed and splr-named columns; the other
                                // mode swaps the sides. InsertHomeTax_M stores the plain columns
                                // as h_comp_name, h_addr, h_ceo_name and h_comp_sn, and the B and
                                // splr columns as the _add fields.
                                if (_bizMode == BizMode.SALE)
                                {
                                    if (_taxList["splrTnmNm"] != null)
                                    {
                                        _dr["tnmNmB"] = _taxList["splrTnmNm"].InnerText.ToString();
                                    }
                                    if (_taxList["splrPfbAdr"] != null)
                                    {
                                        _dr["adrB"] = _taxList["splrPfbAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["splrMchrgEmlAdr"] != null)
                                    {
                                        _dr["mchrgEmlAdrSls"] = _taxList["splrMchrgEmlAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["splrRprsFnm"] != null)
                                    {
                                        _dr["rprsFnmB"] = _taxList["splrRprsFnm"].InnerText.ToString();
                                    }
                                    if (_taxList["dtsplrTxprDscmNo"] != null)
                                    {
                                        _dr["splrTxprDscmNo"] = _taxList["dtsplrTxprDscmNo"].InnerText.ToString();
                                    }
                                    if (_taxList["splrMpbNo"] != null)
                                    {
                                        _dr["splrMpbNoStr"] = _taxList["splrMpbNo"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrTnmNm"] != null)
                                    {
                                        _dr["tnmNm"] = _taxList["dmnrTnmNm"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrPfbAdr"] != null)
                                    {
                                        _dr["adr"] = _taxList["dmnrPfbAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrRprsFnm"] != null)
                                    {
                                        _dr["rprsFnm"] = _taxList["dmnrRprsFnm"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrMchrgEmlAdr"] != null)
                                    {
                                        _dr["mchrgEmlAdrPrh"] = _taxList["dmnrMchrgEmlAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["dtdmnrTxprDscmNo"] != null)
                                    {
                                        _dr["dmnrTxprDscmNo"] = _taxList["dtdmnrTxprDscmNo"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrMpbNo"] != null)
                                    {
                                        _dr["dmnrMpbNoStr"] = _taxList["dmnrMpbNo"].InnerText.ToString();
                                    }
                                }
                                else
                                {
                                    if (_taxList["dmnrTnmNm"] != null)
                                    {
                                        _dr["tnmNmB"] = _taxList["dmnrTnmNm"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrPfbAdr"] != null)
                                    {
                                        _dr["adrB"] = _taxList["dmnrPfbAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrMchrgEmlAdr"] != null)
                                    {
                                        _dr["mchrgEmlAdrSls"] = _taxList["dmnrMchrgEmlAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrRprsFnm"] != null)
                                    {
                                        _dr["rprsFnmB"] = _taxList["dmnrRprsFnm"].InnerText.ToString();
                                    }
                                    if (_taxList["dtdmnrTxprDscmNo"] != null)
                                    {
                                        _dr["splrTxprDscmNo"] = _taxList["dtdmnrTxprDscmNo"].InnerText.ToString();
                                    }
                                    if (_taxList["dmnrMpbNo"] != null)
                                    {
                                        _dr["splrMpbNoStr"] = _taxList["dmnrMpbNo"].InnerText.ToString();
                                    }
                                    if (_taxList["splrTnmNm"] != null)
                                    {
                                        _dr["tnmNm"] = _taxList["splrTnmNm"].InnerText.ToString();
                                    }
                                    if (_taxList["splrPfbAdr"] != null)
                                    {
                                        _dr["adr"] = _taxList["splrPfbAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["splrRprsFnm"] != null)
                                    {
                                        _dr["rprsFnm"] = _taxList["splrRprsFnm"].InnerText.ToString();
                                    }
                                    if (_taxList["splrMchrgEmlAdr"] != null)
                                    {
                                        _dr["mchrgEmlAdrPrh"] = _taxList["splrMchrgEmlAdr"].InnerText.ToString();
                                    }
                                    if (_taxList["dtsplrTxprDscmNo"] != null)
                                    {
                                        _dr["dmnrTxprDscmNo"] = _taxList["dtsplrTxprDscmNo"].InnerText.ToString();
                                    }
                                    if (_taxList["splrMpbNo"] != null)
                                    {
                                        _dr["dmnrMpbNoStr"] = _taxList["splrMpbNo"].InnerText.ToString();
                                    }
                                }

                                if (_taxItem["tmsnDt"] != null)
                                {
                                    _dr["tmsnDt"] = _taxItem["tmsnDt"].InnerText.ToString();
                                }
                                if (_taxItem["isnDtm"] != null)
                                {
                                    _dr["isnDtm"] = _taxItem["isnDtm"].InnerText.ToString();
                                }
                                if (_taxItem["wrtDt"] != null)
                                {
                                    _dr["wrtDt"] = _taxItem["wrtDt"].InnerText.ToString();
                                }
                                if (_taxItem["totaAmtStr"] != null)
                                {
                                    // Amounts go through GMod.ConvertToDouble because the schema
                                    // types these columns as double. A tag that is absent leaves
                                    // its cell DBNull.
                                    _dr["totaAmtStr"] = GMod.ConvertToDouble(_taxItem["totaAmtStr"].InnerText.ToString());
                                }
                                if (_taxItem["sumTxamtStr"] != null)
                                {
                                    _dr["sumTxamtStr"] = GMod.ConvertToDouble(_taxItem["sumTxamtStr"].InnerText.ToString());
                                }
                                if (_taxItem["totaAmt"] != null)
                                {
                                    _dr["totaAmt"] = GMod.ConvertToDouble(_taxItem["totaAmtStr"].InnerText.ToString());
                                }
                                if (_taxItem["sumSplCftStr"] != null)
                                {
                                    _dr["sumSplCftStr"] = GMod.ConvertToDouble(_taxItem["sumSplCftStr"].InnerText.ToString());
                                }
                                if (_taxItem["etxivClsfCd"] != null)
                                {
                                    _dr["etxivClsfCd"] = _taxItem["etxivClsfCd"].InnerText.ToString();
                                }
                                if (_taxItem["etxivSq1RmrkCntn"] != null)
                                {
                                    _dr["etxivSq1RmrkCntn"] = _taxItem["etxivSq1RmrkCntn"].InnerText.ToString();
                                }
                                if (_taxItem["etxivKndCd"] != null)
                                {
                                    _dr["etxivKndCd"] = _taxItem["etxivKndCd"].InnerText.ToString();
                                }
                                if (_taxItem["isnTypeCd"] != null)
                                {
                                    _dr["isnTypeCd"] = _taxItem["isnTypeCd"].InnerText.ToString();
                                }
                                if (_taxItem["etan"] != null)
                                {
                                    // Hyphens are removed from etan, so the approval number is
                                    // stored and compared in the same hyphen-free form as the
                                    // duplicate checks use.
                                    _dr["etan"] = _taxItem["etan"].InnerText.ToString().Replace("-", "");
                                }
                                if (_taxItem["recApeClCd"] != null)
                                {
                                    _dr["recApeClCd"] = _taxItem["recApeClCd"].InnerText.ToString();
                                }
                                if (_taxItem["alsatNm"] != null)
                                {
                                    // The source tag is alsatNm but the column is lsatNm;
                                    // InsertHomeTax_M reads lsatNm as the representative item.
                                    _dr["lsatNm"] = _taxItem["alsatNm"].InnerText.ToString();
                                }

                                _dt.Rows.Add(_dr);
                            }
                        }
                    }
                }
            }

            return _dt;
        }
        /// <summary>
        /// 국세청 홈텍스 - 전자(세금) 계산서 수집(Mst) 자료 등록
        /// </summary>
        /// <param name="_dtTable"></param>
        /// <param name="_bizMode"></param>
        /// <param name="_iTaxType">세금계산서;1, 계산서;2, 계산서(면세);3 </param>
        public static void InsertHomeTax_M(HomeTaxCollectWindow MainForm, DataTable _dtTable, BizMode _bizMode, int _iTaxType)
        {
            // A null or empty table does nothing, not even a progress update.
            if (_dtTable == null) return;
            if (_dtTable.Rows.Count == 0) return;

            string strSqlQry = String.Empty;
            string _sWhere = String.Empty;
            string _sTable = String.Empty;
            long iLastSeq = 0L;

            // The batch size comes from a config entry that defaults to 100. long.Parse throws on
            // a non-numeric value before any row is processed.
            long iSqlBatch = long.Parse(GVar.ConfigDB.GetValue("국세청다중수집수량", "100", true));

            // Any mode other than SALE writes to the buy table.
            if (_bizMode == BizMode.SALE)
            {
                _sTable = "sale_h_tax_m";
            }
            else
            {
                _sTable = "buy_h_tax_m";
            }

            for (int ii = 0; ii < _dtTable.Rows.Count; ii++)
            {
                DataRow row = _dtTable.Rows[ii];

                _sWhere = "";
                // A row is skipped when the same approval number and tax type already exist. The
                // check only sees rows already written to the database, so a repeated etan that is
                // still waiting in the pending statement is not detected.
                _sWhere = string.Format(" h_appv_no = '{0}' AND h_tax_type = {1}", GMod.CnvSQLData(row["etan"].ToString(), false), _iTaxType);
                if (GVar.Db.GetRowCount(_sTable, _sWhere, false) == 0)
                {
                    // An empty strSqlQry means no statement is pending, so this row opens a new
                    // INSERT with the column list. Otherwise the row is appended as one more
                    // VALUES tuple. Both branches must emit their values in the column order
                    // listed here.
                    if (strSqlQry == string.Empty)
                    {
                        iLastSeq = 0;
                        strSqlQry = string.Format("INSERT INTO  {0} (h_appv_no, h_tax_type, h_writedate, h_issuedate, h_transdate,", _sTable);
                        strSqlQry += "h_comp_name, h_ceo_name, h_comp_sn, h_sub_comp_sn, h_addr, h_email,";
                        strSqlQry += "h_clsnm, h_kndnm, h_appv_no_t, h_kind, h_isntype, h_recved_yn, h_pname,";
                        strSqlQry += "h_sup_amt, h_vat, h_tot_amt, h_remarks,";
                        strSqlQry += "h_comp_name_add, h_ceo_name_add, h_comp_sn_add, h_sub_comp_sn_add, h_addr_add, h_email_add,";
                        strSqlQry += "data_created, data_creator, data_updater) VALUES (";
                        strSqlQry += " '" + GMod.CnvSQLData(row["etan"].ToString(), false) + "'"; //approve_no
                        strSqlQry += ", " + _iTaxType.ToString(); //

                        strSqlQry += ", '" + GMod.CnvSQLData(row["wrtDt"].ToString(), false) + "'"; //거래일
                        strSqlQry += ", '" + GMod.CnvSQLData(row["isnDtm"].ToString(), false) + "'"; //작성일
                        strSqlQry += ", '" + GMod.CnvSQLData(row["tmsnDt"].ToString(), false) + "'"; //전송일

                        strSqlQry += ", '" + GMod.CnvSQLData(row["tnmNm"].ToString(), false) + "'"; //상호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["rprsFnm"].ToString(), false) + "'"; //대표자이름
                        strSqlQry += ", '" + GMod.CnvSQLData(row["dmnrTxprDscmNo"].ToString(), false) + "'"; //사업자번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["dmnrMpbNoStr"].ToString(), false) + "'"; //종사업장번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["adr"].ToString(), false) + "'"; //사업장주소
                        strSqlQry += ", '" + GMod.CnvSQLData(row["mchrgEmlAdrPrh"].ToString(), false) + "'"; //이메일

                        strSqlQry += ", '" + GMod.CnvSQLData(row["etxivClsfCd"].ToString(), false) + "'"; //(수정)세금계산서분류코드

                        strSqlQry += ", '" + GMod.CnvSQLData(row["etxivKndCd"].ToString(), false) + "'"; //(수정)세금계산서종류코드
                        strSqlQry += ", '" + GMod.CnvSQLData(row["tfstEtan"].ToString(), false) + "'"; //(선수정분한글승인번호 : default "")

                        // An etxivKndCd equal to the general-kind text gives h_kind 0. Anything
                        // else, including empty, gives 1.
                        if (row["etxivKndCd"].ToString() == "일반")
                        {
                            strSqlQry += ", 0"; //일반(0)|수정(1)
                        }
                        else
                        {
                            strSqlQry += ", 1"; //일반(0)|수정(1)
                        }

                        strSqlQry += ", '" + GMod.CnvSQLData(row["isnTypeCd"].ToString(), false) + "'"; //(수정)전송방법코드(일반,수정)

                        // recApeClCd sets h_recved_yn the same way: only the exact receipt text
                        // gives 1.
                        if (row["recApeClCd"].ToString() == "영수")
                        {
                            strSqlQry += ", 1";
                        }
                        else
                        {
                            strSqlQry += ", 0"; //영수(1)|청구(0)(수정)
                        }

                        strSqlQry += ", '" + GMod.CnvSQLData(row["lsatNm"].ToString(), false) + "'"; //대표아이템

                        // The three amounts go through double.Parse on the cell text. A cell that
                        // was never set is DBNull and prints as an empty string, so Parse throws,
                        // and nothing in this method catches it.
                        strSqlQry += ", " + double.Parse(row["sumSplCftStr"].ToString()).ToString(); //공급가액
                        strSqlQry += ", " + double.Parse(row["sumTxamtStr"].ToString()).ToString(); //부가세(진)
                        strSqlQry += ", " + double.Parse(row["totaAmtStr"].ToString()).ToString(); //합계금액

                        strSqlQry += ", '" + GMod.CnvSQLData(row["etxivSq1RmrkCntn"].ToString(), false) + "'"; //비고(DatGrid에서도 비고)

                        strSqlQry += ", '" + GMod.CnvSQLData(row["tnmNmB"].ToString(), false) + "'"; //(공급받는자)상호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["rprsFnmB"].ToString(), false) + "'"; //(공급받는자)성명
                        strSqlQry += ", '" + GMod.CnvSQLData(row["splrTxprDscmNo"].ToString(), false) + "'"; //(공급받는자)사업자등록번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["splrMpbNoStr"].ToString(), false) + "'"; //(공급받는자)종사업장번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["adrB"].ToString(), false) + "'"; //(공급받는자)사업장주소
                        strSqlQry += ", '" + GMod.CnvSQLData(row["mchrgEmlAdrSls"].ToString(), false) + "'"; //(공급받는자)email
                        // data_created is filled by the database's NOW(), and both data_creator
                        // and data_updater get the logged-in user's code.
                        strSqlQry += ", NOW()";
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += " )";
                    }
                    else
                    {
                        // iLastSeq counts appended tuples, not rows. It is 0 for the opening row,
                        // so a statement runs once it holds iSqlBatch plus one rows.
                        iLastSeq++;
                        strSqlQry += " ,(";
                        strSqlQry += " '" + GMod.CnvSQLData(row["etan"].ToString(), false) + "'"; //승인번호
                        strSqlQry += ", " + _iTaxType.ToString(); //
                        strSqlQry += ", '" + GMod.CnvSQLData(row["wrtDt"].ToString(), false) + "'"; //작성일
                        strSqlQry += ", '" + GMod.CnvSQLData(row["isnDtm"].ToString(), false) + "'"; //발행일
                        strSqlQry += ", '" + GMod.CnvSQLData(row["tmsnDt"].ToString(), false) + "'"; //전송일

                        strSqlQry += ", '" + GMod.CnvSQLData(row["tnmNm"].ToString(), false) + "'"; //상호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["rprsFnm"].ToString(), false) + "'"; //대표자이름
                        strSqlQry += ", '" + GMod.CnvSQLData(row["dmnrTxprDscmNo"].ToString(), false) + "'"; //사업자번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["dmnrMpbNoStr"].ToString(), false) + "'"; //종사업장번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["adr"].ToString(), false) + "'"; //사업장주소
                        strSqlQry += ", '" + GMod.CnvSQLData(row["mchrgEmlAdrPrh"].ToString(), false) + "'"; //이메일

                        strSqlQry += ", '" + GMod.CnvSQLData(row["etxivClsfCd"].ToString(), false) + "'"; //(수정)세금계산서분류코드
                        strSqlQry += ", '" + GMod.CnvSQLData(row["etxivKndCd"].ToString(), false) + "'"; //(수정)세금계산서종류코드
                        strSqlQry += ", '" + GMod.CnvSQLData(row["tfstEtan"].ToString(), false) + "'"; //(선수정분한글승인번호 : default "")

                        if (row["etxivKndCd"].ToString() == "일반")
                        {
                            strSqlQry += ", 0"; //일반(0)|수정(1)
                        }
                        else
                        {
                            strSqlQry += ", 1"; //일반(0)|수정(1)
                        }

                        strSqlQry += ", '" + GMod.CnvSQLData(row["isnTypeCd"].ToString(), false) + "'"; //(수정)전송방법코드(일반,수정)

                        if (row["recApeClCd"].ToString() == "영수")
                        {
                            strSqlQry += ", 1";
                        }
                        else
                        {
                            strSqlQry += ", 0"; //영수(1)|청구(0)(수정)
                        }

                        strSqlQry += ", '" + GMod.CnvSQLData(row["lsatNm"].ToString(), false) + "'"; //대표아이템

                        strSqlQry += ", " + double.Parse(row["sumSplCftStr"].ToString()).ToString(); //공급가액
                        strSqlQry += ", " + double.Parse(row["sumTxamtStr"].ToString()).ToString(); //부가세(진)
                        strSqlQry += ", " + double.Parse(row["totaAmtStr"].ToString()).ToString(); //합계금액

                        strSqlQry += ", '" + GMod.CnvSQLData(row["etxivSq1RmrkCntn"].ToString(), false) + "'"; //비고(DatGrid에서도 비고)

                        strSqlQry += ", '" + GMod.CnvSQLData(row["tnmNmB"].ToString(), false) + "'"; //(공급받는자)상호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["rprsFnmB"].ToString(), false) + "'"; //(공급받는자)성명
                        strSqlQry += ", '" + GMod.CnvSQLData(row["splrTxprDscmNo"].ToString(), false) + "'"; //(공급받는자)사업자등록번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["splrMpbNoStr"].ToString(), false) + "'"; //(공급받는자)종사업장번호
                        strSqlQry += ", '" + GMod.CnvSQLData(row["adrB"].ToString(), false) + "'"; //(공급받는자)사업장주소
                        strSqlQry += ", '" + GMod.CnvSQLData(row["mchrgEmlAdrSls"].ToString(), false) + "'"; //(공급받는자)email
                        strSqlQry += ", NOW()";
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += " )";
                    }

                    // Example with batch size 2: row 1 opens the statement with iLastSeq 0, row 2
                    // makes it 1, and row 3 makes it 2, so the three-row INSERT runs. With batch
                    // size 0 every row runs alone, because the opening row already has iLastSeq 0.
                    if (iLastSeq == iSqlBatch)
                    {
                        // A negative result stops the method at once. The current batch is
                        // dropped, and later rows are neither inserted nor counted in the progress
                        // updates.
                        if (GVar.Db.ExecuteNonQuery(strSqlQry) < 0)
                        {
                            return;
                        }
                        strSqlQry = string.Empty;
                    }
                }

                // Progress is raised once per input row, skipped duplicates included. It goes
                // through the window's Dispatcher, so ProgressUp runs on that window's thread, and
                // Invoke waits for it to finish.
                MainForm.Dispatcher.Invoke(new DgMsgEvtSend(MainForm.ProgressUp), "");
            }

            // Flushes the last partial batch without checking its result.
            if (strSqlQry != string.Empty)
            {
                GVar.Db.ExecuteNonQuery(strSqlQry);
            }
        }

        /// <summary>
        /// 국세청 홈텍스 수집 테이블 구조정의
        /// </summary>
        /// <returns></returns>
        public static DataTable GetXmlEmptyTable()
        {
            // This schema is shared by both EtaxCollectParsing overloads and read by
            // InsertHomeTax_M. Callers take Copy() so each parse gets its own table. Amount
            // columns are double, so cells that are never set stay DBNull rather than 0.
            DataTable _dt = new DataTable()
            {
                Columns = { new DataColumn("tfstEtan", typeof(string)),
                            new DataColumn("tnmNmB", typeof(string)),
                            new DataColumn("adrB", typeof(string)),
                            new DataColumn("mchrgEmlAdrSls", typeof(string)),
                            new DataColumn("rprsFnmB", typeof(string)),
                            new DataColumn("splrTxprDscmNo", typeof(string)),
                            new DataColumn("splrMpbNoStr", typeof(string)),
                            new DataColumn("tnmNm", typeof(string)),
                            new DataColumn("adr", typeof(string)),
                            new DataColumn("rprsFnm", typeof(string)),
                            new DataColumn("mchrgEmlAdrPrh", typeof(string)),
                            new DataColumn("dmnrTxprDscmNo", typeof(string)),
                            new DataColumn("dmnrMpbNoStr", typeof(string)),
                            new DataColumn("tmsnDt", typeof(string)),
                            new DataColumn("isnDtm", typeof(string)),
                            new DataColumn("wrtDt", typeof(string)),
                            new DataColumn("totaAmtStr", typeof(double)),
                            new DataColumn("sumSplCft", typeof(double)),
                            new DataColumn("sumTxamtStr", typeof(double)),
                            new DataColumn("totaAmt", typeof(double)),
                            new DataColumn("sumSplCftStr", typeof(double)),
                            new DataColumn("sumTxamt", typeof(double)),
                            new DataColumn("etxivClsfCd", typeof(string)),
                            new DataColumn("etxivSq1RmrkCntn", typeof(string)),
                            new DataColumn("lsatQty", typeof(double)),
                            new DataColumn("etxivKndCd", typeof(string)),
                            new DataColumn("isnTypeCd", typeof(string)),
                            new DataColumn("etan", typeof(string)),
                            new DataColumn("mdfYn", typeof(string)),
                            new DataColumn("recApeClCd", typeof(string)),
                            new DataColumn("lsatNm", typeof(string))
                }
            };
            return _dt;
        }
        #endregion
        #endregion

        #region 홈텍스 세금계산서 상세 수집
        /// <summary>
        /// 국세청 홈택스 - 전자(세금) 계산서 수집 - Page Count
        /// </summary>
        /// <param name="_nRow"></param>
        /// <returns></returns>
        public static string EtaxCollectDet(DataRow _nRow, out string sMsg)
        {
            // Posts the item-detail request for one approval number and returns the path of the
            // saved response, or an empty string on failure. Like EtaxCollectMain, it leaves the
            // file on disk.
            string _sResult = string.Empty;
            var _sXmlPath = string.Empty;
            sMsg = string.Empty;


            // Rebuilds xmlCollectDetRaw from the row; it must run before the body is encoded
            // below.
            EtaxDetParamSetting(_nRow);

            try
            {
                byte[] reqPostdata = Encoding.ASCII.GetBytes(xmlCollectDetRaw);

                var webRequest = createHttpWebRequestWithCookie(CollectDetUrl);
                setContentStream(webRequest, reqPostdata);

                HttpWebResponse resPostData = (HttpWebResponse)webRequest.GetResponse();

                if (resPostData.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    //데이타 가져오기 
                    Stream respPostStream = resPostData.GetResponseStream();
                    StreamReader readerPost = new StreamReader(respPostStream);
                    string resultPost = readerPost.ReadToEnd();

                    respPostStream.Close();
                    resPostData.Close();

                    // 파일 저장.
                    if (CreateResponseXml(2, resultPost, out _sXmlPath))
                    {
                        if (File.Exists(_sXmlPath))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(_sXmlPath);

                            if (doc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + doc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                _sResult = _sXmlPath;
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                                return _sResult;
                            }
                        }
                    }
                    else
                    {
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                        return _sResult;
                    }
                }
                resPostData.Close();
            }
            catch (Exception ex)
            {
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + ex.Message.ToString();
                return _sResult;
            }
            return _sResult;
        }

        /// <summary>
        /// Builds the detail request from the columns appvno, taxtype and biztype of the row, plus
        /// the stored TIN. A missing column makes the DataRow indexer throw.
        /// </summary>
        private static void EtaxDetParamSetting(DataRow _nRow)
        {
            xmlCollectDetRaw = string.Empty;
            xmlCollectDetRaw = "<map id=\"ATEETBDA001R02\">";
            xmlCollectDetRaw += "<map id=\"etxivIsnBrkdTermDVOPrmt\">";
            // appvno goes into etan exactly as given, so any hyphens it contains are kept.
            xmlCollectDetRaw += "<etan>" + _nRow["appvno"].ToString() + "</etan>";
            // taxtype "1" selects the first screenId, and any other value, including empty,
            // selects the second.
            if (_nRow["taxtype"].ToString() == "1")
            {
                xmlCollectDetRaw += "<screenId>UTEETBDA03</screenId>";
            }
            else
            {
                xmlCollectDetRaw += "<screenId>UTEETBDA10</screenId>";
            }
            xmlCollectDetRaw += "<pageNum>1</pageNum>";
            // biztype "01" gives slsPrhClCd 01, and every other value gives 02.
            if (_nRow["biztype"].ToString() == "01")
            {
                xmlCollectDetRaw += "<slsPrhClCd>01</slsPrhClCd>";
            }
            else
            {
                xmlCollectDetRaw += "<slsPrhClCd>02</slsPrhClCd>";
            }
            xmlCollectDetRaw += "<etxivClCd/>";
            // etxivTin is the TIN saved by the last successful CheckSessionYn. It is empty if no
            // check has succeeded yet.
            xmlCollectDetRaw += "<etxivTin>" + Settings.Default.HomeTaxTinNo + "</etxivTin>";
            xmlCollectDetRaw += "<etxivMpbNo>0</etxivMpbNo>";
            xmlCollectDetRaw += "</map>";
            xmlCollectDetRaw += "</map>";
        }

        /// <summary>
        /// 국세청 홈텍스 - 전자(세금) 계산서 수집(Xml파일 파싱)
        /// </summary>
        /// <param name="_sXmlFile"></param>
        /// <returns></returns> 
        public static DataTable EtaxCollectDetParsing(string _sXmlFile)
        {
            // Returns null when the file is missing, when the reply lacks txprDscmNo or any
            // lowercase list element, or when no list has child nodes.
            DataTable _dt = null;

            if (File.Exists(_sXmlFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(_sXmlFile);

                if (doc.GetElementsByTagName("txprDscmNo").Count > 0 && doc.GetElementsByTagName("list").Count > 0)
                {
                    foreach (XmlElement _TaxReport in doc.GetElementsByTagName("list"))
                    {
                        if (_TaxReport.ChildNodes.Count > 0)
                        {
                            // Each list with children starts a fresh table, so the returned table
                            // holds the items of the last such list.
                            _dt = GetXmlEmptyTableDet().Copy();
                            foreach (XmlElement _taxList in _TaxReport)
                            {
                                // Adds one row per child element. A missing numeric field defaults
                                // to 0, except quantity, which defaults to 1.
                                DataRow _dr = _dt.NewRow();
                                // lsatSplDt(거래일자), lsatNm(품목), lsatRmrkCntn(비고), lsatUtprc(단가),
                                // lsatQty(수량), lsatSplCft(공급가액), lsatTxamt(부가세)
                                // splrTxprDscmNo(공급/사업자번호), splrMpbNo(종사업장번호)
                                // splrTnmNm(상호), splrRprsFnm(대표자), splrPfbAdr(주소), 
                                // splrBcNm(공급/업태), splrItmNm(공급/종목), splrMchrgEmlAdr(공급/이메일)
                                // dmnrTxprDscmNo(공급/사업자번호), dmnrMpbNo(종사업장번호)
                                // dmnrTnmNm(상호), dmnrRprsFnm(대표자), dmnrPfbAdr(주소)
                                // dmnrBcNm(받는자/업태), dmnrItmNm(받는자/종목), dmnrMchrgEmlAdr(받는자/이메일)
                                // etxivMdfRsnNm(수정사유)

                                if (_taxList["lsatSplDt"] != null)
                                {
                                    _dr["lsatSplDt"] = _taxList["lsatSplDt"].InnerText.ToString();
                                }
                                else
                                {
                                    _dr["lsatSplDt"] = "";
                                }
                                if (_taxList["lsatNm"] != null)
                                {
                                    _dr["lsatNm"] = _taxList["lsatNm"].InnerText.ToString();
                                }
                                else
                                {
                                    _dr["lsatNm"] = "";
                                }
                                if (_taxList["lsatRmrkCntn"] != null)
                                {
                                    _dr["lsatRmrkCntn"] = _taxList["lsatRmrkCntn"].InnerText.ToString();
                                }
                                else
                                {
                                    _dr["lsatRmrkCntn"] = "";
                                }
                                if (_taxList["lsatUtprc"] != null)
                                {
                                    _dr["lsatUtprc"] = GMod.ConvertToDouble(_taxList["lsatUtprc"].InnerText.ToString());
                                }
                                else
                                {
                                    _dr["lsatUtprc"] = 0;
                                }
                                if (_taxList["lsatQty"] != null)
                                {
                                    _dr["lsatQty"] = GMod.ConvertToDouble(_taxList["lsatQty"].InnerText.ToString());
                                }
                                else
                                {
                                    _dr["lsatQty"] = 1;
                                }
                                if (_taxList["lsatSplCft"] != null)
                                {
                                    _dr["lsatSplCft"] = GMod.ConvertToDouble(_taxList["lsatSplCft"].InnerText.ToString());
                                }
                                else
                                {
                                    _dr["lsatSplCft"] = 0;
                                }
                                if (_taxList["lsatTxamt"] != null)
                                {
                                    _dr["lsatTxamt"] = GMod.ConvertToDouble(_taxList["lsatTxamt"].InnerText.ToString());
                                }
                                else
                                {
                                    _dr["lsatTxamt"] = 0;
                                }

                                // Party fields start empty on every row so no column is DBNull;
                                // only row 0 is filled in below.
                                _dr["splrTxprDscmNo"] = "";
                                _dr["splrMpbNo"] = "";
                                _dr["splrTnmNm"] = "";
                                _dr["splrRprsFnm"] = "";
                                _dr["splrPfbAdr"] = "";
                                _dr["splrBcNm"] = "";
                                _dr["itmNm"] = "";
                                _dr["splrMchrgEmlAdr"] = "";
                                _dr["dmnrTxprDscmNo"] = "";
                                _dr["dmnrMpbNo"] = "";
                                _dr["dmnrTnmNm"] = "";
                                _dr["dmnrRprsFnm"] = "";
                                _dr["dmnrPfbAdr"] = "";
                                _dr["dmnrBcNm"] = "";
                                _dr["dmnrItmNm"] = "";
                                _dr["dmnrMchrgEmlAdr"] = "";
                                _dr["etxivMdfRsnNm"] = "";


                                _dt.Rows.Add(_dr);
                            }

                            // Party details are read once, from the first matching tag anywhere in
                            // the document, and stored on row 0 only. InsertHomeTax_D reads them
                            // from Rows[0]. The splrItmNm tag goes into the itmNm column.
                            if (_dt != null && _dt.Rows.Count > 0)
                            {
                                if (doc.GetElementsByTagName("splrTxprDscmNo").Count > 0)
                                {
                                    _dt.Rows[0]["splrTxprDscmNo"] = doc.GetElementsByTagName("splrTxprDscmNo")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrMpbNo").Count > 0)
                                {
                                    _dt.Rows[0]["splrMpbNo"] = doc.GetElementsByTagName("splrMpbNo")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrTnmNm").Count > 0)
                                {
                                    _dt.Rows[0]["splrTnmNm"] = doc.GetElementsByTagName("splrTnmNm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrRprsFnm").Count > 0)
                                {
                                    _dt.Rows[0]["splrRprsFnm"] = doc.GetElementsByTagName("splrRprsFnm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrPfbAdr").Count > 0)
                                {
                                    _dt.Rows[0]["splrPfbAdr"] = doc.GetElementsByTagName("splrPfbAdr")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrBcNm").Count > 0)
                                {
                                    _dt.Rows[0]["splrBcNm"] = doc.GetElementsByTagName("splrBcNm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrItmNm").Count > 0)
                                {
                                    _dt.Rows[0]["itmNm"] = doc.GetElementsByTagName("splrItmNm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("splrMchrgEmlAdr").Count > 0)
                                {
                                    _dt.Rows[0]["splrMchrgEmlAdr"] = doc.GetElementsByTagName("splrMchrgEmlAdr")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrTxprDscmNo").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrTxprDscmNo"] = doc.GetElementsByTagName("dmnrTxprDscmNo")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrMpbNo").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrMpbNo"] = doc.GetElementsByTagName("dmnrMpbNo")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrTnmNm").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrTnmNm"] = doc.GetElementsByTagName("dmnrTnmNm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrRprsFnm").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrRprsFnm"] = doc.GetElementsByTagName("dmnrRprsFnm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrPfbAdr").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrPfbAdr"] = doc.GetElementsByTagName("dmnrPfbAdr")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrBcNm").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrBcNm"] = doc.GetElementsByTagName("dmnrBcNm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrItmNm").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrItmNm"] = doc.GetElementsByTagName("dmnrItmNm")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("dmnrMchrgEmlAdr").Count > 0)
                                {
                                    _dt.Rows[0]["dmnrMchrgEmlAdr"] = doc.GetElementsByTagName("dmnrMchrgEmlAdr")[0].InnerText.ToString();
                                }
                                if (doc.GetElementsByTagName("etxivMdfRsnNm").Count > 0)
                                {
                                    _dt.Rows[0]["etxivMdfRsnNm"] = doc.GetElementsByTagName("etxivMdfRsnNm")[0].InnerText.ToString();
                                }
                            }
                        }
                    }
                }
            }

            return _dt;
        }

        /// <summary>
        /// 국세청 홈텍스 - 전자(세금) 계산서 수집(detail) 자료 등록
        /// </summary>
        /// <param name="_dtTable"></param>
        /// <param name="_bizMode"></param>
        /// <param name="_sAppv_no"></param>
        public static void InsertHomeTax_D(DataTable _dtTable, BizMode _bizMode, string _sAppv_no)
        {
            // A null or empty table does nothing.
            if (_dtTable == null) return;
            if (_dtTable.Rows.Count == 0) return;

            string strSqlQry = String.Empty;
            string _sWhere = String.Empty;
            string _sTable = String.Empty;
            string _sMTable = String.Empty;
            string _sDealDate = string.Empty;
            long iLastSeq = 0L;
            int ii = 0;
            // Same configurable batch size as InsertHomeTax_M, with the same parse rule.
            long iSqlBatch = long.Parse(GVar.ConfigDB.GetValue("국세청다중수집수량", "100", true));

            if (_bizMode == BizMode.SALE)
            {
                _sMTable = "sale_h_tax_m";
                _sTable = "sale_h_tax_d";
            }
            else
            {
                _sMTable = "buy_h_tax_m";
                _sTable = "buy_h_tax_d";
            }

            _sWhere = "";
            _sWhere = string.Format(" h_appv_no = '{0}' ", GMod.CnvSQLData(_sAppv_no, false));
            // The inserts and the master update run only when no detail row exists yet for this
            // approval number. Otherwise the method returns without changes, so collecting the
            // same invoice again adds nothing.
            if (GVar.Db.GetRowCount(_sTable, _sWhere, false) == 0)
            {
                for (int ix = 0; ix < _dtTable.Rows.Count; ix++)
                {
                    // ii numbers the items 1, 2, 3 and so on in table order and becomes seq; it is
                    // not reset between batches.
                    ii++;
                    // 거래일자, 발행일자, 전송일자
                    DataRow row = _dtTable.Rows[ix];
                    _sDealDate = string.Empty;
                    if (row["lsatSplDt"].ToString() != "")
                    {
                        // lsatSplDt must be at least eight characters in yyyyMMdd form. Cutting it
                        // at positions 4 and 6 turns it into yyyy-MM-dd, and a shorter value makes
                        // Substring throw.
                        _sDealDate = row["lsatSplDt"].ToString().Substring(0, 4) + "-" + row["lsatSplDt"].ToString().Substring(4, 2) + "-" + row["lsatSplDt"].ToString().Substring(6, 2);
                    }
                    else
                    {
                        // An item with no date of its own takes the master row's h_writedate. That
                        // value is queried once for each such item.
                        _sDealDate = GVar.Db.ExecuteScalar(string.Format("select h_writedate from {0} where h_appv_no = '{1}' ", _sMTable, GMod.CnvSQLData(_sAppv_no, false)), false);
                    }

                    // Same batching as InsertHomeTax_M: the opening row has iLastSeq 0, and the
                    // statement runs once iLastSeq reaches the batch size.
                    if (strSqlQry == string.Empty)
                    {
                        iLastSeq = 0;
                        strSqlQry = string.Format("INSERT INTO  {0} (h_appv_no, seq, dealdate, pname, qty,price, sup_amt, vat, remarks,", _sTable);
                        strSqlQry += "data_created, data_creator, data_updater) VALUES (";
                        strSqlQry += " '" + GMod.CnvSQLData(_sAppv_no, false) + "'"; //approve_no
                        strSqlQry += ", " + ii.ToString(); // seq
                        strSqlQry += ", '" + GMod.CnvSQLData(_sDealDate, false) + "'"; // dealdate
                        strSqlQry += ", '" + GMod.CnvSQLData(row["lsatNm"].ToString(), false) + "'"; // 품목명
                        // The four numbers go through double.Parse on the cell text. Both parsers
                        // always fill these columns with a value or a default, so rows from them
                        // never reach here as DBNull.
                        strSqlQry += ", " + double.Parse(row["lsatQty"].ToString()).ToString(); // 수량
                        strSqlQry += ", " + double.Parse(row["lsatUtprc"].ToString()).ToString(); // 단가
                        strSqlQry += ", " + double.Parse(row["lsatSplCft"].ToString()).ToString(); // 공급가액
                        strSqlQry += ", " + double.Parse(row["lsatTxamt"].ToString()).ToString(); // 부가세
                        strSqlQry += ", '" + GMod.CnvSQLData(row["lsatRmrkCntn"].ToString(), false) + "'"; // 비고
                        strSqlQry += ", NOW()";
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += " )";
                    }
                    else
                    {
                        iLastSeq++;
                        strSqlQry += " ,(";
                        strSqlQry += " '" + GMod.CnvSQLData(_sAppv_no, false) + "'"; //approve_no
                        strSqlQry += ", " + ii.ToString(); // seq
                        strSqlQry += ", '" + GMod.CnvSQLData(_sDealDate, false) + "'"; // dealdate
                        strSqlQry += ", '" + GMod.CnvSQLData(row["lsatNm"].ToString(), false) + "'"; // 품목명
                        strSqlQry += ", " + double.Parse(row["lsatQty"].ToString()).ToString(); // 수량
                        strSqlQry += ", " + double.Parse(row["lsatUtprc"].ToString()).ToString(); // 단가
                        strSqlQry += ", " + double.Parse(row["lsatSplCft"].ToString()).ToString(); // 공급가액
                        strSqlQry += ", " + double.Parse(row["lsatTxamt"].ToString()).ToString(); // 부가세
                        strSqlQry += ", '" + GMod.CnvSQLData(row["lsatRmrkCntn"].ToString(), false) + "'"; // 비고
                        strSqlQry += ", NOW()";
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
                        strSqlQry += " )";
                    }

                    if (iLastSeq == iSqlBatch)
                    {
                        if (GVar.Db.ExecuteNonQuery(strSqlQry) < 0)
                        {
                            return;
                        }
                        strSqlQry = string.Empty;
                    }
                } // End of for

                // Mst Table Detail 수집 결과만 UPDATE
                if (strSqlQry != string.Empty)
                {
                    // Flushes the last partial batch without checking its result; the master
                    // update below runs either way.
                    GVar.Db.ExecuteNonQuery(strSqlQry);
                }

                // Then updates the master row from Rows[0], where the parsers put the party
                // details. In SALE mode h_biz_status and h_biz_item take the dmnr side and the
                // _add columns take the splr side. BUY reverses the sides.
                strSqlQry = " UPDATE " + _sMTable + " SET ";
                if (_bizMode == BizMode.SALE)
                {
                    strSqlQry += " h_biz_status = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrBcNm"].ToString(), false) + "'";          // 업태
                    strSqlQry += " , h_biz_item = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrItmNm"].ToString(), false) + "'";         // 업종
                    strSqlQry += " , h_comp_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrTnmNm"].ToString(), false) + "'";        // 상호
                    strSqlQry += " , h_ceo_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrRprsFnm"].ToString(), false) + "'";       // 대표자명
                    strSqlQry += " , h_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrTxprDscmNo"].ToString(), false) + "'";     // 사업자등록번호
                    // A sub-workplace number of "0" is not written, so the column keeps its
                    // existing value. The BUY branch applies the same rule.
                    if (_dtTable.Rows[0]["splrMpbNo"].ToString() != "0")
                    {
                        strSqlQry += " , h_sub_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrMpbNo"].ToString(), false) + "'";      // 종사업장번호
                    }
                    strSqlQry += " , h_addr_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrPfbAdr"].ToString(), false) + "'";        // 주소
                    strSqlQry += " , h_biz_status_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrBcNm"].ToString(), false) + "'";        // 업태
                    strSqlQry += " , h_biz_item_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["itmNm"].ToString(), false) + "'";             // 종목
                    // A change reason equal to the not-applicable text is left out, so the
                    // existing h_changereason stays.
                    if (_dtTable.Rows[0]["etxivMdfRsnNm"].ToString() != "해당없음")
                    {
                        strSqlQry += " , h_changereason = '" + GMod.CnvSQLData(_dtTable.Rows[0]["etxivMdfRsnNm"].ToString(), false) + "'";     // 수정사유
                    }
                }
                else if (_bizMode == BizMode.BUY)
                {
                    strSqlQry += " h_biz_status = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrBcNm"].ToString(), false) + "'";          // 업태
                    strSqlQry += " , h_biz_item = '" + GMod.CnvSQLData(_dtTable.Rows[0]["itmNm"].ToString(), false) + "'";             // 업종
                    strSqlQry += " , h_comp_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrTnmNm"].ToString(), false) + "'";        // 상호
                    strSqlQry += " , h_ceo_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrRprsFnm"].ToString(), false) + "'";       // 대표자명
                    strSqlQry += " , h_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrTxprDscmNo"].ToString(), false) + "'";     // 사업자등록번호
                    if (_dtTable.Rows[0]["dmnrMpbNo"].ToString() != "0")
                    {
                        strSqlQry += " , h_sub_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrMpbNo"].ToString(), false) + "'";      // 종사업장번호
                    }
                    strSqlQry += " , h_addr_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrPfbAdr"].ToString(), false) + "'";        // 주소
                    strSqlQry += " , h_biz_status_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrBcNm"].ToString(), false) + "'";        // 업태
                    strSqlQry += " , h_biz_item_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrItmNm"].ToString(), false) + "'";         // 종목
                    if (_dtTable.Rows[0]["etxivMdfRsnNm"].ToString() != "해당없음")
                    {
                        strSqlQry += " , h_changereason = '" + GMod.CnvSQLData(_dtTable.Rows[0]["etxivMdfRsnNm"].ToString(), false) + "'";     // 수정사유
                    }
                }
                strSqlQry += " WHERE h_appv_no = '" + GMod.CnvSQLData(_sAppv_no, false) + "'"; //approve_no

                // The SET list is filled only for SALE and BUY. The WHERE clause limits the update
                // to this approval number.
                GVar.Db.ExecuteNonQuery(strSqlQry);
            }
        }

        /// <summary>
        /// 홈텍스 2019.06 이후 홈텍스 API 재구성으로 인해서 대처
        /// </summary>
        /// <param name="_bizMode"></param>
        /// <param name="_sAppv_no"></param>
        public static void InsertHomeTax_D_Exception(BizMode _bizMode, string _sAppv_no)
        {
            // Creates one detail row from the master row when no detail exists yet. It uses
            // quantity 1, the master's total as the price, the supply and VAT amounts copied,
            // h_writedate as the deal date, and empty remarks.
            string strSqlQry = String.Empty;
            string _sWhere = String.Empty;
            string _sTable = String.Empty;
            string _sMTable = String.Empty;
            string _sDealDate = string.Empty;
            DataTable _mDt = null;

            if (_bizMode == BizMode.SALE)
            {
                _sMTable = "sale_h_tax_m";
                _sTable = "sale_h_tax_d";
            }
            else
            {
                _sMTable = "buy_h_tax_m";
                _sTable = "buy_h_tax_d";
            }

            _sWhere = "";
            _sWhere = string.Format(" h_appv_no = '{0}' ", GMod.CnvSQLData(_sAppv_no, false));
            // An existing detail row for the approval number ends the method, so it never
            // duplicates or replaces items.
            if (GVar.Db.GetRowCount(_sTable, _sWhere, false) > 0)  // 있으면 추가 저장 안 함 
            {
                return;
            }

            // Master 자료 가져오기
            strSqlQry = "SELECT h_writedate, h_pname, h_sup_amt, h_vat, h_tot_amt, h_remarks";
            strSqlQry += " FROM " + _sMTable;
            strSqlQry += " WHERE ";
            strSqlQry += _sWhere;
            // Looks up the master in the table chosen by mode. A missing master means nothing is
            // inserted, and only the first master row is used.
            _mDt = GVar.Db.GetDataTable(strSqlQry, true, false);
            if (_mDt == null) return;
            if (_mDt.Rows.Count == 0) return;

            strSqlQry = string.Format("INSERT INTO  {0} (h_appv_no, seq, dealdate, pname, qty,price, sup_amt, vat, remarks,", _sTable);
            strSqlQry += "data_created, data_creator, data_updater) VALUES (";
            strSqlQry += " '" + GMod.CnvSQLData(_sAppv_no, false) + "'"; //approve_no
            strSqlQry += ", " + 1.ToString(); // seq
            strSqlQry += ", '" + GMod.CnvSQLData(_mDt.Rows[0]["h_writedate"].ToString(), false) + "'"; // dealdate
            strSqlQry += ", '" + GMod.CnvSQLData(_mDt.Rows[0]["h_pname"].ToString(), false) + "'"; // 품목명
            strSqlQry += ", " + 1.ToString(); // 수량
            // Example: a master with supply 1000, VAT 100 and total 1100 gives qty 1, price 1100,
            // sup_amt 1000 and vat 100. An empty amount makes double.Parse throw.
            strSqlQry += ", " + double.Parse(_mDt.Rows[0]["h_tot_amt"].ToString()).ToString(); // 단가 - 홈텍스는 개별단가이지만 총금액으로 대체
            strSqlQry += ", " + double.Parse(_mDt.Rows[0]["h_sup_amt"].ToString()).ToString(); // 공급가액
            strSqlQry += ", " + double.Parse(_mDt.Rows[0]["h_vat"].ToString()).ToString(); // 부가세
            strSqlQry += ", ''"; // 비고
            strSqlQry += ", NOW()";
            strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
            strSqlQry += ", " + GVar.LoginUser.UserCode.ToString();
            strSqlQry += " )";

            GVar.Db.ExecuteNonQuery(strSqlQry);
        }

        /// <summary>
        /// 국세청 홈텍스 수집 테이블 구성
        /// </summary>
        /// <returns></returns>
        public static DataTable GetXmlEmptyTableDet()
        {
            DataTable _dt = new DataTable()
            {
                Columns = { new DataColumn("lsatSplDt", typeof(string)),
                            new DataColumn("lsatNm", typeof(string)),
                            new DataColumn("lsatRmrkCntn", typeof(string)),
                            new DataColumn("lsatUtprc", typeof(double)),
                            new DataColumn("lsatQty", typeof(double)),
                            new DataColumn("lsatSplCft", typeof(double)),
                            new DataColumn("lsatTxamt", typeof(double)),
                            new DataColumn("splrTxprDscmNo", typeof(string)),
                            new DataColumn("splrMpbNo", typeof(string)),
                            new DataColumn("splrTnmNm", typeof(string)),
                            new DataColumn("splrRprsFnm", typeof(string)),
                            new DataColumn("splrPfbAdr", typeof(string)),
                            new DataColumn("splrBcNm", typeof(string)),
                            new DataColumn("itmNm", typeof(string)),
                            new DataColumn("splrMchrgEmlAdr", typeof(string)),
                            new DataColumn("dmnrTxprDscmNo", typeof(string)),
                            new DataColumn("dmnrMpbNo", typeof(string)),
                            new DataColumn("dmnrTnmNm", typeof(string)),
                            new DataColumn("dmnrRprsFnm", typeof(string)),
                            new DataColumn("dmnrPfbAdr", typeof(string)),
                            new DataColumn("dmnrBcNm", typeof(string)),
                            new DataColumn("dmnrItmNm", typeof(string)),
                            new DataColumn("dmnrMchrgEmlAdr", typeof(string)),
                            new DataColumn("etxivMdfRsnNm", typeof(string)),
                            new DataColumn("etan", typeof(string))
                }
            };
            return _dt;
        }
        #endregion

        #region CSA 수집(hometax back 데이터 수집 프로그램)
        /// <summary>
        /// 계산서 수집 상세 변경
        /// </summary>
        /// <param name="_row"></param>
        /// <param name="_xml"></param>
        /// <param name="_errMessage"></param>
        /// <param name="_isBackup"></param>
        /// <returns></returns>
        public static bool CreateSendXML(DataRow _row,
                                         out string _xml,
                                         out string _errMessage,
                                         bool _isBackup = false)
        {
            // These values are fixed in every request; only the fields read from _row vary between
            // calls.
            string sCode = "102";
            string sName = "홈택스 통합";
            string bCode = "931";
            string bType = "B";
            string bName = "홈택스 통합 조회";
            string Idx = "1";
            string loginType = "1";
            string resultType = "1";
            string aType = "1";
            string fSkipInput = "1";
            string projCode = "ralnetia";
            string projName = "천년경영3CS";
            string aNumber = string.Empty;
            string aName = "1";
            string aOwner = string.Empty;
            string tranID = string.Empty;
            string sbType = string.Empty;
            string abCert = string.Empty;
            string abCertPass = string.Empty;
            string abID = string.Empty;
            string abPwd = string.Empty;
            string uID = string.Empty;
            string uPwd = string.Empty;
            string uIDNum = string.Empty;
            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            string userID = string.Empty;

            _xml = string.Empty;
            _errMessage = string.Empty;

            // _row must contain every column that CreateEmptySendDataTable defines. Each value is
            // trimmed before use.
            aNumber = _row["aNumber"].ToString().Trim();
            aType = _row["aType"].ToString().Trim();
            loginType = _row["loginType"].ToString().Trim();
            abID = _row["abID"].ToString().Trim();
            abPwd = _row["abPwd"].ToString().Trim();

            // With loginType "0", both abID and abPwd must be non-empty, or the method returns
            // false with no XML. Other login types skip this check, and no certificate fields are
            // checked.
            if (loginType == "0")   // ID,PWD판별
            {
                if (abID.Length == 0 || abPwd.Length == 0)
                {
                    _errMessage = "아이디 또는 비밀번호를 확인해주세요.";
                    return false;
                }
            }

            abCert = _row["abCert"].ToString().Trim();
            abCertPass = _row["abCertPass"].ToString().Trim();
            
            sbType = _row["sbType"].ToString().Trim();
            // uIDNum is sent without hyphens.
            uIDNum = _row["uIDNum"].ToString().Trim().Replace("-", "");
            sStartDate = _row["sStartDate"].ToString().Trim();
            sEndDate = _row["sEndDate"].ToString().Trim();
            userID = _row["userID"].ToString().Trim();

            // Builds a run of sibling elements with no single root element, so the text is not a
            // well-formed XML document on its own.
            StringBuilder sbXml = new StringBuilder();
            sbXml.Append("<sCode>" + sCode + "</sCode>");
            sbXml.Append("<sName>" + sName + "</sName>");
            sbXml.Append("<bCode>" + bCode + "</bCode>");
            sbXml.Append("<bType>" + bType + "</bType>");
            sbXml.Append("<bName>" + bName + "</bName>");
            sbXml.Append("<Idx>" + Idx + "</Idx>");
            sbXml.Append("<tranID></tranID>");
            sbXml.Append("<aNumber>" + aNumber + "</aNumber>");
            sbXml.Append("<aType>" + aType + "</aType>");
            sbXml.Append("<aName>" + aName + "</aName>");
            sbXml.Append("<aOwner></aOwner>");
            sbXml.Append("<loginType>" + loginType + "</loginType>");
            sbXml.Append("<resultType>" + resultType + "</resultType>");
            sbXml.Append("<sbType>" + sbType + "</sbType>");
            sbXml.Append("<abCert>" + abCert + "</abCert>");

            // With _isBackup the certificate password and the account password are replaced by
            // asterisks, and every other field stays the same. That keeps the real values out of
            // the log SendXML writes from its backup argument.
            if (!_isBackup)
            {
                sbXml.Append("<abCertPass>" + abCertPass + "</abCertPass>");
            }
            else
            {
                sbXml.Append("<abCertPass>******</abCertPass>");
            }

            sbXml.Append("<finCertData></finCertData>");
            sbXml.Append("<abID>" + abID + "</abID>");

            if (!_isBackup)
            {
                sbXml.Append("<abPwd>" + abPwd + "</abPwd>");
            }
            else
            {
                sbXml.Append("<abPwd>******</abPwd>");
            }

            sbXml.Append("<uID></uID>");
            sbXml.Append("<uPwd></uPwd>");
            sbXml.Append("<uIDNum>" + uIDNum + "</uIDNum>");
            sbXml.Append("<sStartDate>" + sStartDate + "</sStartDate>");
            sbXml.Append("<sEndDate>" + sEndDate + "</sEndDate>");
            sbXml.Append("<sToMemo></sToMemo>");
            // fSkipOutput takes the resultType value, which is fixed at 1 above.
            sbXml.Append("<fSkipOutput>" + resultType + "</fSkipOutput>");
            sbXml.Append("<fSkipInput>" + fSkipInput + "</fSkipInput>");
            sbXml.Append("<projCode>" + projCode + "</projCode>");
            sbXml.Append("<projName>" + projName + "</projName>");
            sbXml.Append("<userID>" + userID + "</userID>");

            _xml = sbXml.ToString();
            return true;
        }

        public static DataTable CreateEmptySendDataTable()
        {
            // Defines the string columns that CreateSendXML reads; callers fill a row of this
            // table and pass it in.
            DataTable _dt = new DataTable()
            {
                Columns = { 
                    new DataColumn("aNumber", typeof(string)),
                    new DataColumn("aType", typeof(string)),
                    new DataColumn("loginType", typeof(string)),
                    new DataColumn("sbType", typeof(string)),
                    new DataColumn("abCert", typeof(string)),
                    new DataColumn("abCertPass", typeof(string)),
                    new DataColumn("abID", typeof(string)),
                    new DataColumn("abPwd", typeof(string)),
                    new DataColumn("uIDNum", typeof(string)),
                    new DataColumn("sStartDate", typeof(string)),
                    new DataColumn("sEndDate", typeof(string)),
                    new DataColumn("userID", typeof(string))
                }
            };
            return _dt;
        }

        public static bool SendXML(string _xml, string _xmlBackup, out string _result, out string _errMessage)
        {
            _errMessage = string.Empty;
            _result = string.Empty;

            // Hands _xml to an external program through files in the CSA folder: it writes
            // Junmun.txt, runs csa.exe to completion, then reads result.txt. Success means only
            // that result.txt exists afterwards, not that its contents report success.
            string rootPath = AppDomain.CurrentDomain.BaseDirectory + @"\CSA";
            string filePath = rootPath + "\\Junmun.txt";
            string resultPath = rootPath + "\\result.txt";

            // The old request file is deleted and the deletion is verified, so the program never
            // reads an earlier request.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);

                if (File.Exists(filePath))
                {
                    _errMessage = "Junmun.txt 파일의 삭제에 실패했습니다.";
                    return false;
                }
            }

            //설정파일을 작성합니다.
            File.WriteAllText(filePath, _xml, Encoding.GetEncoding(949));

            // The request has just been written in code page 949. The old result.txt is removed
            // next, so a result.txt found after the run must come from this run.
            if (File.Exists(resultPath))
            {
                File.Delete(resultPath);

                if (File.Exists(resultPath))
                {
                    _errMessage = "result.txt 파일의 삭제에 실패했습니다.";
                    return false;
                }
            }

            // A missing executable returns false after the request file has already been written.
            string programPath = rootPath + "\\csa.exe";

            if (!File.Exists(programPath))
            {
                _errMessage = "관련 프로그램이 설치 되어 있지 않습니다.";
                return false;
            }

            // Only FileName is set, so the program starts in this process's current directory, not
            // necessarily the CSA folder.
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = programPath;

            Process CSA = null;
            
            try
            {
                CSA = Process.Start(info);
                // WaitForExit blocks the calling thread, with no timeout, until the program ends.
                CSA.WaitForExit();
            }
            catch
            {
                // A failed start or wait only releases the process handle. The result.txt check
                // below then reports the failure.
                if (CSA != null)
                {
                    CSA.Close();
                }
            }

            // The presence of result.txt is the only success signal; its contents are returned
            // unparsed in _result.
            if (!File.Exists(resultPath))
            {
                _errMessage = "내역데이터 생성작업에 실패하였습니다.";
                return false;
            }

            // 실패항 항목도 잇어서 서로 확인해적을 때 보기 확인할 수 있도록 - SFT_180329
            _result = File.ReadAllText(resultPath, Encoding.GetEncoding(949));
            // Every run is appended to result_hometax_back.txt with a timestamp, the masked
            // request and the raw result. The file is created on first use and never trimmed here.
            var _sPath = rootPath + "\\result_hometax_back.txt";
            var _sData = "\r\n\r\n날짜: " + DateTime.Now.ToString("yy-MM-dd_hh:mm:ss") + "\r\n" + _xmlBackup + "\r\n\r\n" + _result;
            if (!File.Exists(_sPath))
            {
                //설정파일을 작성합니다.
                File.WriteAllText(_sPath, _sData, Encoding.GetEncoding(949));
            }
            else
            {
                File.AppendAllText(_sPath, _sData, Encoding.GetEncoding(949));
            }
            return true;
        }

        public static bool EtaxCollectParsing(
            XmlDocument _xmlDoc,
            string _sNumber,
            BizMode _bizMode,
            out DataTable _mstTable,
            out DataTable _detTable,
            out string _errMsg)
        {
            // Both tables are created before any check, so callers always receive empty tables
            // rather than null, even on failure. Detail rows are linked to master rows through
            // etan.
            _mstTable = GetXmlEmptyTable().Copy();
            _detTable = GetXmlEmptyTableDet().Copy();
            string tagName = string.Empty;
            _errMsg = string.Empty;


            // An unknown _sNumber leaves tagName empty, no element matches, and the method returns
            // false with the not-found message.
            switch (_sNumber)
            {
                // 매출세금계산서
                case "1":
                    tagName = "TaxBillout";
                    break;
                // 매입세금계산서
                case "2":
                    tagName = "TaxBillin";
                    break;
                // 매출계산서
                case "3":
                    tagName = "TaxBillcluout";
                    break;
                // 매입계산서
                case "4":
                    tagName = "TaxBillcluin";
                    break;
            }

            if (_xmlDoc.GetElementsByTagName(tagName).Count > 0)
            {
                // COUNT must exist when the kind tag does. A first COUNT of 0 returns false with
                // the no-data message, and a missing COUNT makes the indexer null, so the
                // exception leaves the method.
                if (GMod.ConvertToInt(_xmlDoc.GetElementsByTagName("COUNT")[0].InnerText) == 0)
                {
                    _errMsg = "해당 조건으로 수집할 데이터가 없습니다.";
                    return false;
                }

                // Unlike the three-argument overload, this one adds exactly one master row per
                // LIST and collects every item into the same detail table.
                foreach (XmlElement taxReport in _xmlDoc.GetElementsByTagName("LIST"))
                {
                    //제일 안쪽 Element, 일반적으로 <레코드> 가 된다.
                    XmlElement taxList = (XmlElement)taxReport.GetElementsByTagName("detailList")[0];

                    // taxList is the first detailList inside the LIST. Party data comes from it,
                    // and invoice-level fields come from the LIST element itself.
                    DataRow row = _mstTable.NewRow();

                    // tfstEtan is set to an empty string so the column never holds DBNull when
                    // InsertHomeTax_M reads it.
                    row["tfstEtan"] = ""; //(선수정분한글승인번호 : default "")

                    // In SALE mode the dmnr side fills the plain columns and the splr side fills
                    // the B and splr columns. The other mode swaps them, in the same mapping as
                    // the three-argument overload.
                    if (_bizMode == BizMode.SALE)
                    {
                        if (taxList["splrTnmNm"] != null)
                        {
                            row["tnmNmB"] = taxList["splrTnmNm"].InnerText.ToString();
                        }
                        if (taxList["splrPfbAdr"] != null)
                        {
                            row["adrB"] = taxList["splrPfbAdr"].InnerText.ToString();
                        }
                        if (taxList["splrMchrgEmlAdr"] != null)
                        {
                            row["mchrgEmlAdrSls"] = taxList["splrMchrgEmlAdr"].InnerText.ToString();
                        }
                        if (taxList["splrRprsFnm"] != null)
                        {
                            row["rprsFnmB"] = taxList["splrRprsFnm"].InnerText.ToString();
                        }
                        if (taxList["dtsplrTxprDscmNo"] != null)
                        {
                            // Business numbers pass through ConvertSN here and in every other
                            // place this overload reads them.
                            row["splrTxprDscmNo"] = ConvertSN(taxList["dtsplrTxprDscmNo"].InnerText.ToString());
                        }
                        if (taxList["splrMpbNo"] != null)
                        {
                            row["splrMpbNoStr"] = taxList["splrMpbNo"].InnerText.ToString();
                        }
                        if (taxList["dmnrTnmNm"] != null)
                        {
                            row["tnmNm"] = taxList["dmnrTnmNm"].InnerText.ToString();
                        }
                        if (taxList["dmnrPfbAdr"] != null)
                        {
                            row["adr"] = taxList["dmnrPfbAdr"].InnerText.ToString();
                        }
                        if (taxList["dmnrRprsFnm"] != null)
                        {
                            row["rprsFnm"] = taxList["dmnrRprsFnm"].InnerText.ToString();
                        }
                        if (taxList["dmnrMchrgEmlAdr"] != null)
                        {
                            row["mchrgEmlAdrPrh"] = taxList["dmnrMchrgEmlAdr"].InnerText.ToString();
                        }
                        if (taxList["dtdmnrTxprDscmNo"] != null)
                        {
                            row["dmnrTxprDscmNo"] = ConvertSN(taxList["dtdmnrTxprDscmNo"].InnerText.ToString());
                        }
                        if (taxList["dmnrMpbNo"] != null)
                        {
                            row["dmnrMpbNoStr"] = taxList["dmnrMpbNo"].InnerText.ToString();
                        }
                    }
                    else
                    {
                        if (taxList["dmnrTnmNm"] != null)
                        {
                            row["tnmNmB"] = taxList["dmnrTnmNm"].InnerText.ToString();
                        }
                        if (taxList["dmnrPfbAdr"] != null)
                        {
                            row["adrB"] = taxList["dmnrPfbAdr"].InnerText.ToString();
                        }
                        if (taxList["dmnrMchrgEmlAdr"] != null)
                        {
                            row["mchrgEmlAdrSls"] = taxList["dmnrMchrgEmlAdr"].InnerText.ToString();
                        }
                        if (taxList["dmnrRprsFnm"] != null)
                        {
                            row["rprsFnmB"] = taxList["dmnrRprsFnm"].InnerText.ToString();
                        }
                        if (taxList["dtdmnrTxprDscmNo"] != null)
                        {
                            row["splrTxprDscmNo"] = ConvertSN(taxList["dtdmnrTxprDscmNo"].InnerText.ToString());
                        }
                        if (taxList["dmnrMpbNo"] != null)
                        {
                            row["splrMpbNoStr"] = taxList["dmnrMpbNo"].InnerText.ToString();
                        }
                        if (taxList["splrTnmNm"] != null)
                        {
                            row["tnmNm"] = taxList["splrTnmNm"].InnerText.ToString();
                        }
                        if (taxList["splrPfbAdr"] != null)
                        {
                            row["adr"] = taxList["splrPfbAdr"].InnerText.ToString();
                        }
                        if (taxList["splrRprsFnm"] != null)
                        {
                            row["rprsFnm"] = taxList["splrRprsFnm"].InnerText.ToString();
                        }
                        if (taxList["splrMchrgEmlAdr"] != null)
                        {
                            row["mchrgEmlAdrPrh"] = taxList["splrMchrgEmlAdr"].InnerText.ToString();
                        }
                        if (taxList["dtsplrTxprDscmNo"] != null)
                        {
                            row["dmnrTxprDscmNo"] = ConvertSN(taxList["dtsplrTxprDscmNo"].InnerText.ToString());
                        }
                        if (taxList["splrMpbNo"] != null)
                        {
                            row["dmnrMpbNoStr"] = taxList["splrMpbNo"].InnerText.ToString();
                        }
                    }
                    // These invoice-level fields come from the LIST element, and each is left
                    // unset when its tag is absent.
                    if (taxReport["tmsnDt"] != null)
                    {
                        row["tmsnDt"] = taxReport["tmsnDt"].InnerText.ToString();
                    }
                    if (taxReport["isnDtm"] != null)
                    {
                        row["isnDtm"] = taxReport["isnDtm"].InnerText.ToString();
                    }
                    if (taxReport["wrtDt"] != null)
                    {
                        row["wrtDt"] = taxReport["wrtDt"].InnerText.ToString();
                    }
                    if (taxReport["totaAmtStr"] != null)
                    {
                        row["totaAmtStr"] = GMod.ConvertToDouble(taxReport["totaAmtStr"].InnerText.ToString());
                    }
                    if (taxReport["sumTxamtStr"] != null)
                    {
                        row["sumTxamtStr"] = GMod.ConvertToDouble(taxReport["sumTxamtStr"].InnerText.ToString());
                    }
                    if (taxReport["totaAmt"] != null)
                    {
                        row["totaAmt"] = GMod.ConvertToDouble(taxReport["totaAmt"].InnerText.ToString());
                    }
                    if (taxReport["sumSplCftStr"] != null)
                    {
                        row["sumSplCftStr"] = GMod.ConvertToDouble(taxReport["sumSplCftStr"].InnerText.ToString());
                    }
                    if (taxReport["etxivClsfCd"] != null)
                    {
                        row["etxivClsfCd"] = taxReport["etxivClsfCd"].InnerText.ToString();
                    }
                    if (taxReport["etxivSq1RmrkCntn"] != null)
                    {
                        // Free-text fields pass through ConvertAldisString, which turns each
                        // backslash-quote pair into a plain quote.
                        row["etxivSq1RmrkCntn"] = ConvertAldisString(taxReport["etxivSq1RmrkCntn"].InnerText.ToString());
                    }
                    if (taxReport["etxivKndCd"] != null)
                    {
                        row["etxivKndCd"] = taxReport["etxivKndCd"].InnerText.ToString();
                    }
                    if (taxReport["isnTypeCd"] != null)
                    {
                        row["isnTypeCd"] = taxReport["isnTypeCd"].InnerText.ToString();
                    }
                    if (taxReport["etan"] != null)
                    {
                        // Hyphens are removed from etan. The result is also the key that each item
                        // row copies below.
                        row["etan"] = taxReport["etan"].InnerText.ToString().Replace("-", "");
                    }
                    if (taxReport["recApeClCd"] != null)
                    {
                        row["recApeClCd"] = taxReport["recApeClCd"].InnerText.ToString();
                    }
                    if (taxReport["alsatNm"] != null)
                    {
                        row["lsatNm"] = ConvertAldisString(taxReport["alsatNm"].InnerText.ToString());
                    }

                    _mstTable.Rows.Add(row);

                    // Items come from every itemList under detailList. An invoice without any adds
                    // a master row but no detail rows.
                    if (taxList.GetElementsByTagName("itemList").Count > 0)
                    {
                        foreach (XmlElement item in taxList.GetElementsByTagName("itemList"))
                        {
                            DataRow itemRow = _detTable.NewRow();
                            // Copying etan onto each item links it to its master row, because the
                            // detail schema has no other key.
                            itemRow["etan"] = row["etan"];


                            if (item["dtlsatSplDt"] != null)
                            {
                                //202005 - 상세는 날짜가 전표마다 다르기 때문에 1일로 고정하면 안 됨.
                                //         해당 승인번호 1상세에 데이터가 날짜가 다르면 그 전표에 잡혀있는 해당 날짜로 수집 처리.
                                itemRow["lsatSplDt"] = item["dtlsatSplDt"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["lsatSplDt"] = "";
                            }
                            if (item["dtlsatNm"] != null)
                            {
                                itemRow["lsatNm"] = ConvertAldisString(item["dtlsatNm"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["lsatNm"] = "";
                            }
                            if (item["dtlsatQty"] != null)
                            {
                                // Quantity defaults to 1 when absent. A parsed 0 is also turned
                                // into 1 just below, because that test compares the stored
                                // double's text, which is "0" for zero.
                                itemRow["lsatQty"]= GMod.ConvertToDouble(item["dtlsatQty"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["lsatQty"] = 1;
                            }
                            // 수량이 0일 경우 예외처리
                            if (itemRow["lsatQty"].ToString() == "0")
                            {
                                itemRow["lsatQty"] = 1;
                            }
                            if (item["dtlsatUtprc"] != null)
                            {
                                itemRow["lsatUtprc"] = GMod.ConvertToDouble(item["dtlsatUtprc"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["lsatUtprc"] = 0;
                            }
                            if (item["dtlsatSplCft"] != null)
                            {
                                itemRow["lsatSplCft"] = GMod.ConvertToDouble(item["dtlsatSplCft"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["lsatSplCft"] = 0;
                            }
                            if (item["dtlsatTxamt"] != null)
                            {
                                itemRow["lsatTxamt"] = GMod.ConvertToDouble(item["dtlsatTxamt"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["lsatTxamt"] = 0;
                            }
                            if (item["dtlsatRmrkCntn"] != null)
                            {
                                itemRow["lsatRmrkCntn"] = ConvertAldisString(item["dtlsatRmrkCntn"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["lsatRmrkCntn"] = "";
                            }

                            // Party fields are copied from detailList onto every item row, not
                            // just the first as EtaxCollectDetParsing does. Absent tags give empty
                            // strings.
                            if (taxList["dtsplrTxprDscmNo"] != null)
                            {
                                itemRow["splrTxprDscmNo"] = ConvertSN(taxList["dtsplrTxprDscmNo"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["splrTxprDscmNo"] = "";
                            }
                            if (taxList["splrMpbNo"] != null)
                            {
                                itemRow["splrMpbNo"] = taxList["splrMpbNo"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["splrMpbNo"] = "";
                            }
                            if (taxList["splrTnmNm"] != null)
                            {
                                itemRow["splrTnmNm"] = taxList["splrTnmNm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["splrTnmNm"] = "";
                            }
                            if (taxList["splrRprsFnm"] != null)
                            {
                                itemRow["splrRprsFnm"] = taxList["splrRprsFnm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["splrRprsFnm"] = "";
                            }
                            if (taxList["splrPfbAdr"] != null)
                            {
                                itemRow["splrPfbAdr"] = taxList["splrPfbAdr"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["splrPfbAdr"] = "";
                            }
                            if (taxList["splrBcNm"] != null)
                            {
                                itemRow["splrBcNm"] = taxList["splrBcNm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["splrBcNm"] = "";
                            }
                            if (taxList["splrItmNm"] != null)
                            {
                                itemRow["itmNm"] = taxList["splrItmNm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["itmNm"] = "";
                            }
                            if (taxList["splrMchrgEmlAdr"] != null)
                            {
                                itemRow["splrMchrgEmlAdr"] = taxList["splrMchrgEmlAdr"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["splrMchrgEmlAdr"] = "";
                            }
                            if (taxList["dtdmnrTxprDscmNo"] != null)
                            {
                                itemRow["dmnrTxprDscmNo"] = ConvertSN(taxList["dtdmnrTxprDscmNo"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["dmnrTxprDscmNo"] = "";
                            }
                            if (taxList["dmnrMpbNo"] != null)
                            {
                                itemRow["dmnrMpbNo"] = taxList["dmnrMpbNo"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrMpbNo"] = "";
                            }
                            if (taxList["dmnrTnmNm"] != null)
                            {
                                itemRow["dmnrTnmNm"] = taxList["dmnrTnmNm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrTnmNm"] = "";
                            }
                            if (taxList["dmnrRprsFnm"] != null)
                            {
                                itemRow["dmnrRprsFnm"] = taxList["dmnrRprsFnm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrRprsFnm"] = "";
                            }
                            if (taxList["dmnrPfbAdr"] != null)
                            {
                                itemRow["dmnrPfbAdr"] = taxList["dmnrPfbAdr"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrPfbAdr"] = "";
                            }
                            if (taxList["dmnrBcNm"] != null)
                            {
                                itemRow["dmnrBcNm"] = taxList["dmnrBcNm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrBcNm"] = "";
                            }
                            if (taxList["dmnrItmNm"] != null)
                            {
                                itemRow["dmnrItmNm"] = taxList["dmnrItmNm"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrItmNm"] = "";
                            }
                            if (taxList["dmnrMchrgEmlAdr"] != null)
                            {
                                itemRow["dmnrMchrgEmlAdr"] = taxList["dmnrMchrgEmlAdr"].InnerText.ToString();
                            }
                            else
                            {
                                itemRow["dmnrMchrgEmlAdr"] = "";
                            }
                            if (taxList["etxivMdfRsnNm"] != null)
                            {
                                itemRow["etxivMdfRsnNm"] = ConvertAldisString(taxList["etxivMdfRsnNm"].InnerText.ToString());
                            }
                            else
                            {
                                itemRow["etxivMdfRsnNm"] = "";
                            }

                            _detTable.Rows.Add(itemRow);
                        }
                    }
                }
            }
            else
            {
                // A missing tag for the invoice kind returns false and leaves both tables empty.
                _errMsg = "해당 조건의 계산서 정보를 찾을 수 없습니다.";
                return false;
            }

            return true;
        }

        private static string ConvertSN(string _sText)
        {
            // Starts from an empty string, so the result is whatever
            // ZalneVia.DataVerify.FormatSaUpNumb puts in sRtrn, or empty if the call leaves it
            // unchanged.
            string sRtrn = "";
            ZalneVia.DataVerify.FormatSaUpNumb(_sText, ref sRtrn, true);
            return sRtrn;
        }

        private static string ConvertAldisString(string _sText)
        {
            // Example: the text a\"b, with a backslash before the quote, becomes a"b. Backslashes
            // not followed by a quote are kept.
            return _sText.Replace("\\\"", "\"");
        }
        #endregion

        #region 홈텍스 공용 부분
        /// <summary>
        /// 국세청 홈텍스 연결 확인 XML 생성
        /// 
        /// </summary>
        /// <param name="_iType"></param>
        /// <param name="_sResMsg"></param>
        /// <param name="_sXmlPath"></param>
        /// <returns></returns>
        static bool CreateResponseXml(int _iType, string _sResMsg, out string _sXmlPath)
        {
            // Saves a response body under m_XmlFilePath in a folder named for today's date as
            // yyyy-MM-dd. The file name is the current time as yyyyMMdd_HHmmss plus a suffix
            // chosen by _iType. The path is returned only when the file exists after writing.
            var _sPath = string.Empty;
            var _sFileName = string.Empty;
            _sXmlPath = string.Empty;

            // Both folders are created on demand, and any error here is outside the try below, so
            // it reaches the caller.
            ZalneVia.FileDir.CreateDirectoryIfNotExist(m_XmlFilePath);

            _sPath = m_XmlFilePath + @"\" + DateTime.Today.ToString("yyyy-MM-dd");
            ZalneVia.FileDir.CreateDirectoryIfNotExist(_sPath);

            // Type 0 is used by CheckSessionYn, 1 by the two list requests, and 2 by
            // EtaxCollectDet. Any other type gives an empty suffix, so the file has no extension.
            switch (_iType)
            {
                case 0:     // 세션체크
                    _sFileName = @"_CheckSession_R.xml";
                    break;
                case 1:     // 매매계산서 엑셀리스트 올 경우
                    _sFileName = @"_CollectMain_R.xml";
                    break;
                case 2:     // 매매계산서 품목건 상세조회 올 경우.
                    _sFileName = @"_CollectDet_R.xml";
                    break;

            }

            try
            {
                // File names have one-second resolution, so two saves of the same type within one
                // second write the same file, and the later save overwrites the earlier.
                _sPath = _sPath + @"\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + _sFileName;
                // The file is written as UTF-8, and the callers read it back with XmlDocument.Load
                // from this path.
                File.WriteAllText(_sPath, _sResMsg, Encoding.GetEncoding("utf-8"));

                if (!File.Exists(_sPath))
                {
                    return false;
                }
            }
            catch
            {
                // Any write error returns false with _sXmlPath still empty, so callers skip the
                // delete step.
                return false;
            }

            _sXmlPath = _sPath;
            return true;
        }

        /// <summary>
        /// 로컬 XML 파일 삭제
        /// </summary>
        /// <param name="_sFullName"></param>
        /// <returns></returns>
        public static void DelLocalXml(string _sFullName)
        {
            // A missing file is ignored, but errors from Delete, such as a locked file, are not
            // caught here.
            if (File.Exists(_sFullName))
            {
                var _fInfo = new FileInfo(_sFullName);
                _fInfo.Delete();
            }
        }

        /// <summary>
        /// Every Hometax request except the business-number lookup is built here, so Hometax sees
        /// whatever HomeTaxCookies holds at the moment each request is created.
        /// </summary>
        private static HttpWebRequest createHttpWebRequestWithCookie(string _sUrl)
        {
            // request 헤더에 cookie로 세션아이디 셋팅
            var _sCookie = Settings.Default.HomeTaxCookies;

            var webRequest = (HttpWebRequest)WebRequest.Create(_sUrl);
            if (Settings.Default.IsHomeTax_Chrome == true)
            {
                // The short user-agent string is sent only when IsHomeTax_Chrome is set; otherwise
                // none is set here.
                webRequest.UserAgent = "Chrome/15.0.874.106";
            }
            webRequest.ContentType = "text/xml; encoding='utf-8'";
            // The stored string becomes the whole Cookie header: either the name=value list
            // FristSessionCheck rebuilds, or the raw return-file text in non-Chrome mode.
            webRequest.Headers.Add("Cookie", _sCookie);
            webRequest.Method = "POST";
            return webRequest;
        }

        private static HttpWebRequest createHttpWebRequest(string _sUrl)
        {
            // Uses the same content type and method as the cookie variant, but sets no cookie and
            // no user-agent; only CheckCrnYn uses it.
            var webRequest = (HttpWebRequest)WebRequest.Create(_sUrl);
            webRequest.ContentType = "text/xml; encoding='utf-8'";
            webRequest.Method = "POST";
            return webRequest;
        }
        /// <summary>
        /// ContentLength must be set before GetRequestStream is called. Closing the stream
        /// completes the body, after which GetResponse can send the request.
        /// </summary>
        private static void setContentStream(HttpWebRequest request, Byte[] contents)
        {
            //contents는 Encoding.ASCII.GetBytes("전송할 스트링"); 
            request.ContentLength = contents.Length;
            //POST는 ResponseStream으로 넘겨야한다.
            Stream ConStream = request.GetRequestStream();
            ConStream.Write(contents, 0, contents.Length);
            ConStream.Close();
        }
        #endregion

        #region 캬멜레온(홈텍스 계정정보등록)
        /// <summary>
        /// Adds one row to customers_h_sync2 and returns false only when ExecuteNonQuerySilent
        /// returns a negative value.
        /// </summary>
        public static bool InsertHotaxCustMapping(int _iCcode, string _sCustName, string _sCompSn)
        {
            string strSqlQry = string.Empty;

            strSqlQry = "INSERT INTO customers_h_sync2";
            strSqlQry += " (ccode, custname, comp_sn)";
            // The number is inserted as it stands, while the two text values pass through
            // GMod.CnvSQLData before being quoted.
            strSqlQry += string.Format(" VALUE ({0}, '{1}', '{2}')", _iCcode, GMod.CnvSQLData(_sCustName, false), GMod.CnvSQLData(_sCompSn, false));

            if (GVar.Db.ExecuteNonQuerySilent(strSqlQry) < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds one row to product_h_sync. A negative result from ExecuteNonQuerySilent gives
        /// false, and any other result gives true.
        /// </summary>
        public static bool InsertHotaxProdMapping(int _iPcode, string _sProdName)
        {
            string strSqlQry = string.Empty;

            strSqlQry = "INSERT INTO `product_h_sync` (`pcode`, `pname`) VALUES (";
            strSqlQry += _iPcode.ToString();
            strSqlQry += " ,'" + GMod.CnvSQLData(_sProdName, false) + "'";
            strSqlQry += ")";

            if (GVar.Db.ExecuteNonQuerySilent(strSqlQry) < 0)
            {
                return false;
            }
            return true;
        }
        #endregion


        /// <summary>
        /// This is the root for saved Hometax responses. CreateResponseXml creates it, and a dated
        /// subfolder, on demand.
        /// </summary>
        private static string m_XmlFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\HomeTax\ResponseXml";

        // Raw 슈트링 선언 - 국세청 사업자 정보
        private static readonly string GetCrnUrl = "https://teht.hometax.go.kr/wqAction.do?actionId=ATTABZAA001R08&screenId=UTEABAAA13&popupYn=false&realScreenId=";
        /// <summary>
        /// The body template for CheckCrnYn, whose {CRN} slot receives the hyphen-free number.
        /// Nothing else in the template varies.
        /// </summary>
        private static string xmlCrnRaw = "<map id=\"ATTABZAA001R08\"><pubcUserNo/><mobYn>N</mobYn><inqrTrgtClCd>1</inqrTrgtClCd><txprDscmNo>{CRN}</txprDscmNo><dongCode>15</dongCode><psbSearch>Y</psbSearch><map id=\"userReqInfoVO\"/></map>";

        // Raw 슈트링 선언 - 로그인 정보 확인(국세청 세션)
        private static readonly string ChkSessionUrl = "https://www.hometax.go.kr/permission.do?screenId=index";
        /// <summary>
        /// The fixed body for CheckSessionYn. The login state it tests comes from the cookie
        /// header, not from this body.
        /// </summary>
        private static string xmlSessionRaw = "<map id=\"postParam\"><popupYn>false</popupYn></map>";

        //일단위
        private static readonly string CollectDayUrl = "https://teet.hometax.go.kr/wqAction.do?actionId=ATEETBDA001R01&screenId=UTEETBDA01&popupYn=false&realScreenId=";
        /// <summary>
        /// EtaxParamSetting fills this on every day-mode call, and the sender reads it right after.
        /// Being static, it is shared by all callers.
        /// </summary>
        private static string xmlCollectDayRaw = string.Empty;
        //월단위
        private static readonly string CollectMonthUrl = "https://teet.hometax.go.kr/wqAction.do?actionId=ATEETBDA001R01&screenId=UTEETBDA03&popupYn=false&realScreenId=";
        /// <summary>
        /// EtaxParamSetting fills this on every month-mode call, with the same sharing as the day
        /// string.
        /// </summary>
        private static string xmlCollectMonthRaw = string.Empty;

        //상세
        private static readonly string CollectDetUrl = "https://teet.hometax.go.kr/wqAction.do?actionId=ATEETBDA001R02&screenId=UTEETBDA38&popupYn=false&realScreenId=";
        /// <summary>
        /// EtaxDetParamSetting fills this, and EtaxCollectDet sends it immediately afterwards.
        /// </summary>
        private static string xmlCollectDetRaw = string.Empty;

        // 핸들러 설정
        public delegate void DgMsgEvtSend(string strMsg);
    }
}
