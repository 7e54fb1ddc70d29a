using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Data;
using System.Net;
using ZalneVia;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// A static class, so every member is static. The only state it holds between calls is the
    /// request bodies kept in static fields; everything else is read from and saved to
    /// Properties.Settings.Default or the database through GVar.
    /// </summary>
    public static class GetCrnRequest
    {        
        /// <summary>
        /// Looks up one registration number through the public-data status service as JSON. It
        /// returns true for a registered number whose status code is not 03, and false for an empty
        /// status, status code 03 or any exception. sMsg carries the tax type text or the exception
        /// message.
        /// </summary>
        public static bool CheckCrnYn_API(string crn, out string sMsg)
        {
            // Starts true, so a lookup that finds a registered number with a status code other
            // than 03 returns true with only the tax type text in sMsg.
            bool result = true;
            sMsg = "";

            // When the public flag m_bCheckCrnYn is false, no request is made and every number
            // passes with an empty sMsg.
            if (!m_bCheckCrnYn)
            {
                return true;
            }

            try
            {
                // Sets the process-wide protocol set by OR-ing several SecurityProtocolType flag
                // values. It affects every later ServicePointManager connection in the process,
                // not only this request; CheckHoliday_API sets the same value.
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)(48 | 0xC0 | 0x300 | 0xC00 | 0x3000);
                string serviceKey = "YOUR_ODCLOUD_SERVICE_KEY";
                // The service key travels as a query parameter, while the number travels in the
                // JSON body.
                var request = (HttpWebRequest)WebRequest.Create("https://api.odcloud.kr/api/nts-businessman/v1/status?serviceKey=" + serviceKey);
                request.Method = "POST";
                request.ContentType = "application/json";

                JObject jsonObject = new JObject();
                // Dashes are stripped and the number is sent as a one-element array, so
                // 123-45-67890 becomes {"b_no": ["1234567890"]}. Other characters pass through
                // unchanged.
                jsonObject.Add("b_no", new JArray(crn.Replace("-", "")));

                string jsonString = jsonObject.ToString();

                // Disposing the writer flushes the body and closes the request stream before
                // GetResponse is called; asking for the response with the request stream still
                // open is not allowed by HttpWebRequest.
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(jsonString);
                }

                String responseText = String.Empty;
                // The using blocks dispose the response and the reader on every path, including
                // the exceptions thrown while parsing.
                using (var httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        if (httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            // Only the first element of the data array is read, which matches the
                            // single number that was sent.
                            JObject jsonResponse = JObject.Parse(streamReader.ReadToEnd());                            

                            // A non-empty b_stt is treated as a registered number. sMsg then holds
                            // tax_type, and result stays true unless the status code below is 03.
                            if (((JValue)jsonResponse["data"].First["b_stt"]).ToString() != "")
                            {
                                sMsg = ((JValue)jsonResponse["data"].First["tax_type"]).ToString();
                                // Status code 03 fails the check. The end_dt value, an eight-digit
                                // yyyyMMdd string, is reformatted to yyyy-MM-dd and appended in
                                // parentheses after the tax type. ParseExact throws on a malformed
                                // end_dt, and the catch then replaces sMsg with the exception
                                // text.
                                if (((JValue)jsonResponse["data"].First["b_stt_cd"]).ToString() == "03")
                                {
                                    sMsg += string.Format("(폐업일: {0})", DateTime.ParseExact(((JValue)jsonResponse["data"].First["end_dt"]).ToString(), "yyyyMMdd", null).ToString("yyyy-MM-dd"));
                                    result = false;
                                }
                            }
                            else
                            {
                                // An empty b_stt fails the check; sMsg still takes tax_type so the
                                // caller has the service's text to show.
                                sMsg = ((JValue)jsonResponse["data"].First["tax_type"]).ToString();
                                result = false;
                            }
                        }
                        else
                        {
                            sMsg = "";
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Network errors, error statuses that GetResponse throws as WebException, JSON
                // parse errors and missing fields such as an absent data array all end here. The
                // check fails and sMsg holds the exception text.
                result = false;
                sMsg = ex.Message.ToString();
            }
            return result;
        }

        /// <summary>
        /// Looks up a registration number through the home tax XML endpoint without cookies and
        /// treats the returned status text as the verdict. The result is true unless that text
        /// equals the one exact not-in-business phrase or contains the closure word, or an
        /// exception occurs. An empty status text also returns true, with an empty sMsg.
        /// </summary>
        public static bool CheckCrnYn(string crn, out string sMsg)
        {
            // crnResult keeps the raw status text from the response; it becomes sMsg and is the
            // only input to the verdict.
            bool result = true;
            string crnResult = string.Empty;
            sMsg = "";

            try
            {
                // Dashes are removed before the number replaces the {CRN} slot in xmlCrnRaw; any
                // other character in the input reaches the request unchanged.
                crn = crn.Replace("-", "");
                //1. request을 위한 변수 설정  
                string soapString = GetCrnRequest.xmlCrnRaw.Replace("{CRN}", crn);
                // Encoding.ASCII turns any non-ASCII character into '?'. This does no harm to the
                // ASCII template or a digit-only number, and it makes the byte count equal the
                // character count.
                byte[] byteArray = Encoding.ASCII.GetBytes(soapString);

                //2. request 헤더 설정  
                HttpWebRequest request = createHttpWebRequest(GetCrnRequest.GetCrnUrl);

                //3. request Stream에 data 넣기  
                setContentStream(request, byteArray);

                //4. request의 response loading  
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                //5. response Stream의 String 가져오기  
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream resStream = response.GetResponseStream();
                    // StreamReader defaults to UTF-8 with byte-order-mark detection when reading
                    // the response body.
                    string backstr = new StreamReader(resStream).ReadToEnd();

                    resStream.Close();
                    response.Close();

                    // getCRNresultFromXml throws when the response has no trtCntn element or is
                    // not XML; the catch below turns either case into a failed check.
                    crnResult = GetCrnRequest.getCRNresultFromXml(backstr);
                }

                //6. connection 닫기  
                response.Close();

                // An empty crnResult skips the verdict tests, so the method returns true with an
                // empty sMsg.
                if (crnResult != "")
                {
                    sMsg = crnResult;
                    // The exact phrase here and the closure substring below are the only texts
                    // that fail the check; any other non-empty text passes and is handed back as
                    // sMsg.
                    if (crnResult == "사업을 하지 않고 있습니다.")
                    {
                        result = false;
                    }
                    else if (crnResult.IndexOf("폐업") > -1)
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing trtCntn node or a network failure, fails the
                // check with the exception message in sMsg.
                crnResult = ex.Message.ToString();
                sMsg = crnResult;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// XML로 부터 결과값 가져오기
        /// </summary>
        /// <param name="xmlData">XML데이터</param>
        /// <returns>XML에서 파싱된 CRN 결과값</returns>
        private static string getCRNresultFromXml(string xmlData)
        {
            // Parses the whole response as XML; LoadXml throws on malformed text, and CheckCrnYn's
            // catch handles it.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xmlData);

            // Takes the text of the first trtCntn element anywhere in the document. Item(0) is
            // null when there is none, so reading InnerText then throws NullReferenceException.
            return xdoc.SelectNodes("//trtCntn").Item(0).InnerText;
        }

        #region 홈텍스 Class모듈

        /// <summary>
        /// 국세청홈텍스 로그인
        /// </summary>
        /// <param name="sMsg">sMsg</param>
        public static void HomeTaxLogin(out string sMsg)
        {
            // Starts the external login program in password mode and returns at once. It does not
            // wait for the login to finish; the session is confirmed later by HomeTaxSessionCheck,
            // which reads the return file this program is expected to write. Only a missing
            // program is reported through sMsg.
            sMsg = string.Empty;
            // The login programs and their return file live in a HomeTax folder under the
            // application base directory.
            string sLocalPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\HomeTax"; ;
            string sLoginFileName = string.Empty;

            string sFileName_64bit = string.Empty;
            string sFileName_32bit = string.Empty;

            // The Chrome setting picks which family of login program runs. The same setting later
            // decides whether FristSessionCheck parses the return file as JSON and whether
            // requests carry a User-Agent.
            if (Properties.Settings.Default.IsHomeTax_Chrome)
            {
                sFileName_64bit = "HomeTaxLogin_Chrome.exe";
                sFileName_32bit = "HomeTaxLogin_Chrome_32.exe";
            }
            else
            {
                sFileName_64bit = "hometaxlogin.exe";
                sFileName_32bit = "hometaxlogin_32.exe";
            }

            // GVar.MyPC.Is64bitOS picks between the two builds of the chosen program.
            if (GVar.MyPC.Is64bitOS)
            {
                sLoginFileName = sLocalPath + "\\" + sFileName_64bit;
            }
            else
            {
                sLoginFileName = sLocalPath + "\\" + sFileName_32bit;
            }
            
            // This is the return file the login program is expected to write. Its path is saved to
            // HomeTaxLocation only after the program has started.
            string sLocalFullName = sLocalPath + "\\hometaxreturn.txt";

            string sPwd = string.Empty;

            string sHomeTaxPwd = Properties.Settings.Default.HomeTaxPwd;
            // The stored password is decrypted with ZalneVia.Crypto.DecryptAES128 and
            // GVar.CRYPT_KEY; an empty setting sends an empty password argument.
            if (sHomeTaxPwd != "")
            {
                sPwd = ZalneVia.Crypto.DecryptAES128(sHomeTaxPwd, GVar.CRYPT_KEY);
            }
            else { 
                sPwd = "";
            }

            // Any running login program is stopped and the old return file removed first, so a
            // file left by an earlier run cannot be read as this login's result.
            KillHometaxlogin();

            DelLocalXml(sLocalFullName);

            // When the program is missing, HomeTaxLocation is cleared so that FristSessionCheck
            // skips reading a file, and sMsg reports the missing program.
            if (!System.IO.File.Exists(sLoginFileName))
            {
                sMsg = "국세청 홈텍스 로그인 파일이 없습니다.";
                Fenvonix.Properties.Settings.Default.HomeTaxLocation = "";
                Fenvonix.Properties.Settings.Default.Save();
                return;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.UseShellExecute = true;
            startInfo.FileName = sLoginFileName;
            startInfo.WorkingDirectory = sLocalPath;
            // The arguments are 0 followed by the decrypted password. SecondSessionCheck starts
            // the same program with 1 and no password.
            startInfo.Arguments = "0 " + sPwd;

            // With UseShellExecute true and an exe path, the program runs directly with the
            // HomeTax folder as its working directory. Process.Start throws if the launch fails,
            // and this method does not catch it.
            Process.Start(startInfo);
            // Recording the return file path is what links this launch to the later read in
            // FristSessionCheck.
            Fenvonix.Properties.Settings.Default.HomeTaxLocation = sLocalFullName;
            Fenvonix.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// 쿠기가져오기
        /// </summary>
        /// <returns>쿠기가져오기</returns>
        public static bool HomeTaxSessionCheck(out string sMsg)
        {
            // Confirms a usable session in up to three stages. First it tries the existing return
            // file and cookies, then a fresh run of the login program, and then, if the stored
            // cookies lack TEETsessionID, one more fresh run after the cookies are cleared. sMsg
            // comes from whichever check ran last.
            sMsg = string.Empty;
            bool fresult = false;

            // FristSessionCheck reuses a login that has already happened. Only when it fails does
            // SecondSessionCheck relaunch the program, which costs at least its fixed five-second
            // wait.
            if (FristSessionCheck(out sMsg))
            {
                fresult = true;
            }
            else if (SecondSessionCheck(out sMsg))
            {
                fresult = true;
            }

            if (fresult)
            {
                // A session that passes but whose stored cookies lack TEETsessionID is not
                // accepted. The cookies are cleared and saved, and one more SecondSessionCheck
                // decides the result on its own.
                if (Properties.Settings.Default.HomeTaxCookies.Contains("TEETsessionID") == false)
                {
                    Fenvonix.Properties.Settings.Default.HomeTaxCookies = "";
                    Fenvonix.Properties.Settings.Default.Save();
                    if (SecondSessionCheck(out sMsg))
                    {
                        fresult = true;
                    }
                    else
                    {
                        fresult = false;
                    }
                }
            }
            return fresult;
        }

        /// <summary>
        /// Copies cookies from the file named by HomeTaxLocation into the HomeTaxCookies setting,
        /// then validates whatever cookies are stored by calling CheckSessionYn. On failure the
        /// stored cookies are cleared, so the next attempt does not resend them. When there is no
        /// location or no file, the check still runs with the cookies saved earlier. This method
        /// has no catch, so read or JSON errors go to the caller.
        /// </summary>
        private static bool FristSessionCheck(out string sMsg)
        {
            string sCookies = string.Empty;
            sMsg = string.Empty;
            string sLocalFullName = Fenvonix.Properties.Settings.Default.HomeTaxLocation; ;
            // An empty HomeTaxLocation skips the file read entirely. It is set empty when a login
            // program was missing.
            if (sLocalFullName != "")
            {
                if (System.IO.File.Exists(sLocalFullName))
                {
                    sCookies = System.IO.File.ReadAllText(sLocalFullName);

                    // In Chrome mode the file is expected to hold JSON with a cookies array, which
                    // is turned into a Cookie header. In the other mode the raw file text is used
                    // as the header unchanged.
                    if (Properties.Settings.Default.IsHomeTax_Chrome)
                    {                        
                        string sValueTMPR_MAIN = string.Empty;
                        string sValueNTS_LOGIN_SYSTEM_CODE_P = string.Empty;
                        string sValueTXPPsessionID = string.Empty;
                        string sValueNTS_REQUEST_SYSTEM_CODE_P = string.Empty;
                        string sValueTEETsessionID = string.Empty;
                        string sValueWMONID = string.Empty;
                        string sChromeCookies = string.Empty;

                        // Only text containing the word cookies is parsed as JSON. Any other text
                        // falls through unchanged and is handled by the save test below.
                        if (sCookies.Contains("cookies"))
                        {
                            JObject jsonObject = JObject.Parse(sCookies);
                            if (jsonObject.Count > 0)
                            {
                                if (jsonObject.SelectToken("cookies") != null)
                                {
                                    // Each cookie entry is matched on its exact name, and a name
                                    // that appears twice keeps its last value. The name and value
                                    // are read through JValue casts, so an entry lacking either
                                    // one throws out of this method.
                                    foreach (JToken items in jsonObject.SelectToken("cookies").Children())
                                    {
                                        if (((JValue)items.SelectToken("name")).ToString() == "TMPR_MAIN")
                                        {
                                            sValueTMPR_MAIN = ((JValue)items.SelectToken("name")).ToString() + "=" + ((JValue)items.SelectToken("value")).ToString() + "; ";
                                        }
                                        if (((JValue)items.SelectToken("name")).ToString() == "NTS_LOGIN_SYSTEM_CODE_P")
                                        {
                                            sValueNTS_LOGIN_SYSTEM_CODE_P = ((JValue)items.SelectToken("name")).ToString() + "=" + ((JValue)items.SelectToken("value")).ToString() + "; ";
                                        }
                                        if (((JValue)items.SelectToken("name")).ToString() == "TXPPsessionID")
                                        {
                                            sValueTXPPsessionID = ((JValue)items.SelectToken("name")).ToString() + "=" + ((JValue)items.SelectToken("value")).ToString() + "; ";
                                        }
                                        if (((JValue)items.SelectToken("name")).ToString() == "NTS_REQUEST_SYSTEM_CODE_P")
                                        {
                                            sValueNTS_REQUEST_SYSTEM_CODE_P = ((JValue)items.SelectToken("name")).ToString() + "=" + ((JValue)items.SelectToken("value")).ToString() + "; ";
                                        }
                                        if (((JValue)items.SelectToken("name")).ToString() == "TEETsessionID")
                                        {
                                            sValueTEETsessionID = ((JValue)items.SelectToken("name")).ToString() + "=" + ((JValue)items.SelectToken("value")).ToString() + "; ";
                                        }
                                        if (((JValue)items.SelectToken("name")).ToString() == "WMONID")
                                        {
                                            // WMONID is written without the trailing separator
                                            // because it is placed last when the header is
                                            // assembled.
                                            sValueWMONID = ((JValue)items.SelectToken("name")).ToString() + "=" + ((JValue)items.SelectToken("value")).ToString();
                                        }
                                    }
                                    // Builds the header in a fixed order whatever the order in the
                                    // file, and skips names that are absent. Entries
                                    // TXPPsessionID=a and WMONID=b give "TXPPsessionID=a;
                                    // WMONID=b"; when WMONID is absent the string ends with "; ".
                                    sChromeCookies = sValueTMPR_MAIN + sValueNTS_LOGIN_SYSTEM_CODE_P + sValueTXPPsessionID + sValueNTS_REQUEST_SYSTEM_CODE_P + sValueTEETsessionID + sValueWMONID;
                                }                                
                                // When the object has no cookies token, the header stays empty
                                // here, and the empty text is then not saved.
                                sCookies = sChromeCookies;
                            }
                        }
                    }

                    // Empty text and the single value N are not saved. In those cases the earlier
                    // HomeTaxCookies value stays in place for the check below.
                    if (sCookies != "" && sCookies != "N")
                    {
                        Fenvonix.Properties.Settings.Default.HomeTaxCookies = sCookies;
                        Fenvonix.Properties.Settings.Default.Save();
                    }
                }
            }


            // The check runs even when no file was read, using the cookies already in settings.
            bool bResult = CheckSessionYn(out sMsg);
            if (!bResult)
            {
                // Clearing the cookies after a failed check means a later request never reuses
                // cookies the service has just rejected.
                Fenvonix.Properties.Settings.Default.HomeTaxCookies = "";
                Fenvonix.Properties.Settings.Default.Save();
            }
            return bResult;
        }

        /// <summary>
        /// Relaunches the login program with argument 1 and no password, then waits a fixed five
        /// seconds. It records the return file path and then runs FristSessionCheck, so its result
        /// depends on the program having written the file within that wait. When the program is
        /// missing, it returns false with a message and clears HomeTaxLocation.
        /// </summary>
        private static bool SecondSessionCheck(out string sMsg)
        {
            sMsg = string.Empty;
            // Program selection repeats HomeTaxLogin's: the Chrome setting picks the family and
            // the OS bitness picks the build.
            string sLocalPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\HomeTax";
            string sLoginFileName = string.Empty;

            string sFileName_64bit = string.Empty;
            string sFileName_32bit = string.Empty;

            if (Properties.Settings.Default.IsHomeTax_Chrome)
            {
                sFileName_64bit = "HomeTaxLogin_Chrome.exe";
                sFileName_32bit = "HomeTaxLogin_Chrome_32.exe";
            }
            else
            {
                sFileName_64bit = "hometaxlogin.exe";
                sFileName_32bit = "hometaxlogin_32.exe";
            }

            if (GVar.MyPC.Is64bitOS)
            {
                sLoginFileName = sLocalPath + "\\" + sFileName_64bit;
            }
            else
            {
                sLoginFileName = sLocalPath + "\\" + sFileName_32bit;
            }
            
            string sLocalFullName = sLocalPath + "\\hometaxreturn.txt";

            // Old processes and the old return file are cleared before the launch, so the file
            // read afterwards can only come from this run.
            KillHometaxlogin();
            DelLocalXml(sLocalFullName);

            if (!System.IO.File.Exists(sLoginFileName))
            {
                sMsg = "국세청 홈텍스 로그인 파일이 없습니다.";
                Fenvonix.Properties.Settings.Default.HomeTaxLocation = "";
                Fenvonix.Properties.Settings.Default.Save();
                return false;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = sLoginFileName;
            startInfo.WorkingDirectory = sLocalPath;
            startInfo.Arguments = "1";


            Process.Start(startInfo);           
            // Blocks the calling thread for five seconds. If the program has not written its file
            // by then, FristSessionCheck finds no file and checks only the cookies stored earlier.
            System.Threading.Thread.Sleep(5000);
            Fenvonix.Properties.Settings.Default.HomeTaxLocation = sLocalFullName;
            Fenvonix.Properties.Settings.Default.Save();

            // Reading and validating are left to FristSessionCheck, so the stored cookies are also
            // cleared there when this attempt fails.
            return FristSessionCheck(out sMsg);
        }

        /// <summary>
        /// 로그인 상태확인
        /// </summary>
        /// <param name="sMsg">sMsg</param>
        /// <returns>로그인 성공/실패</returns>
        public static bool CheckSessionYn(out string sMsg)
        {
            // Posts a fixed body with the stored cookies and treats a txprDscmNo element in the
            // response as proof of a logged-in session. On success it saves that number and the
            // tin value to settings; EtaxParamSetting and EtaxDetParamSetting later put the tin
            // into collection requests. The saved response file is deleted before returning
            // whenever one was written.
            bool function_Return = false;
            string sXmlPath = string.Empty;
            string sSabupNo = string.Empty;
            string sTinNo = string.Empty;

            sMsg = string.Empty;

            try
            {
                //1. request을 위한 변수 설정  
                string soapString = GetCrnRequest.xmlSessionRaw;
                // The fixed session body is ASCII-only, so its byte count equals its character
                // count for ContentLength.
                byte[] byteArray = Encoding.ASCII.GetBytes(soapString);

                //2. request 헤더 설정  
                HttpWebRequest request = createHttpWebRequestWithCookie(GetCrnRequest.ChkSessionUrl);

                //3. request Stream에 data 넣기  
                setContentStream(request, byteArray);

                //4. request의 response loading  
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                //5. response Stream의 String 가져오기  
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream resStream = response.GetResponseStream();
                    string sResMsg = new StreamReader(resStream).ReadToEnd();

                    resStream.Close();
                    response.Close();

                    // The response is saved as a type 0 file and reloaded from disk rather than
                    // parsed from the string.
                    if (GetCrnRequest.CreateResponseXml(0, sResMsg, out sXmlPath))
                    {
                        if (System.IO.File.Exists(sXmlPath))
                        {
                            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                            xdoc.Load(sXmlPath);

                            // A txprDscmNo element is the logged-in marker throughout this class;
                            // every collection sender and both parsers test for it in the same
                            // way.
                            if (xdoc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + xdoc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                sSabupNo = xdoc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // tin is read without a count check. If it is absent, the indexer
                                // yields null, InnerText throws and the catch below runs, but
                                // sSabupNo is already set, so the business number is still saved,
                                // along with an empty tin.
                                sTinNo = xdoc.GetElementsByTagName("tin")[0].InnerText.ToString();
                                function_Return = true;
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                            }
                        }
                    }
                    else
                    {
                        // A false result from CreateResponseXml means the response could not be
                        // written to or found on disk.
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                    }
                }

                //6. connection 닫기  
                response.Close();
            }
            catch (Exception e)
            {
                // Any failure, including a response that is not XML or a network error, leaves the
                // result false and appends the exception text.
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + e.Message.ToString();
            }

            // Settings are saved only when a business number was found, so a failed check keeps
            // the previous HomeTaxCompSn and HomeTaxTinNo.
            if (sSabupNo != "")
            {
                Fenvonix.Properties.Settings.Default.HomeTaxCompSn = sSabupNo;
                Fenvonix.Properties.Settings.Default.HomeTaxTinNo = sTinNo;
                Fenvonix.Properties.Settings.Default.Save();
            }

            // The saved response is removed whenever a path was set, both on success and after a
            // later exception.
            if (sXmlPath != "")
            {
                GetCrnRequest.DelLocalXml(sXmlPath);
            }
            return function_Return;
        }


        /// <summary>
        /// Hometaz login모듈을 킬한다
        /// </summary>
        public static void KillHometaxlogin()
        {
            // Stops processes found under the single name hometaxlogin; a process under any other
            // name is not matched by this lookup. All errors are ignored, including one from a
            // process that exits before Kill.
            try
            {
                var ProcArray = Process.GetProcessesByName("hometaxlogin");
                if (ProcArray.Length == 0)
                {
                    return;
                }
                foreach (var proc in ProcArray)
                {
                    proc.Kill();
                }
            }
            catch { }
        }

        /// <summary>
        /// 국세청홈텍스 데이터 건수
        /// </summary>
        /// <param name="_nRow">데이터로우</param>
        /// <param name="sMsg">sMsg</param>
        /// <returns>국세청홈텍스 총건수</returns>
        public static string EtaxCollectPageCnt(DataRow _nRow, out string sMsg)
        {
            // Posts the list request built from the row and returns the totalCount text of the
            // response. It returns an empty string when the session marker is missing, the save
            // fails or anything throws, with the reason in sMsg. The response file is deleted only
            // when the method runs to its end.
            string sXmlPath = string.Empty;
            string sResult = string.Empty;
            sMsg = string.Empty;
            string sSoap = string.Empty;
            string sUrl = string.Empty;

            // Rebuilds the static request body from the row before it is read below. A row that
            // lacks any column the builder reads makes the DataRow indexer throw here, outside the
            // try, straight to the caller.
            EtaxParamSetting(_nRow);

            // datebet 0 selects the month template and URL, and any other value selects the day
            // template and URL. EtaxParamSetting makes the same choice, so the body read here is
            // always the one just built.
            if (_nRow["datebet"].ToString() == "0")
            {
                sSoap = xmlCollectMonthRaw;
                sUrl = CollectMonthUrl;
            }
            else
            {
                sSoap = xmlCollectDayRaw; 
                sUrl = CollectDayUrl;
            }

            try
            {
                //1. request을 위한 변수 설정  
                string soapString = sSoap;
                // Row values are sent in ASCII, so any non-ASCII character in them goes out as
                // '?'.
                byte[] byteArray = Encoding.ASCII.GetBytes(soapString);

                //2. request 헤더 설정  
                HttpWebRequest request = createHttpWebRequestWithCookie(sUrl);

                //3. request Stream에 data 넣기  
                setContentStream(request, byteArray);

                //4. request의 response loading  
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                //5. response Stream의 String 가져오기  
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream resStream = response.GetResponseStream();
                    string sResMsg = new StreamReader(resStream).ReadToEnd();

                    resStream.Close();
                    response.Close();

                    // Type 1 gives the file the _CollectMain_R suffix, which EtaxCollectMain
                    // shares.
                    if (GetCrnRequest.CreateResponseXml(1, sResMsg, out sXmlPath))
                    {
                        if (System.IO.File.Exists(sXmlPath))
                        {
                            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                            xdoc.Load(sXmlPath);

                            if (xdoc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + xdoc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // totalCount is read without a count check, so a logged-in
                                // response that lacks it throws and ends in the catch with an
                                // empty result.
                                sResult = xdoc.GetElementsByTagName("totalCount")[0].InnerText.ToString();
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                                // These early returns skip the deletion at the end, so the
                                // response file stays on disk on these paths.
                                return sResult;
                            }
                        }
                    }
                    else
                    {
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                        return sResult;
                    }
                }

                //6. connection 닫기  
                response.Close();
            }
            catch (Exception e)
            {
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + e.Message.ToString();
                return sResult;
            }

            if (sXmlPath != "")
            {
                GetCrnRequest.DelLocalXml(sXmlPath);
            }
            return sResult;
        }

        /// <summary>
        /// 국세청 홈텍스 데이터파일
        /// </summary>
        /// <param name="_nRow">데이터로우</param>
        /// <param name="sMsg">sMsg</param>
        /// <returns>파일</returns>
        public static string EtaxCollectMain(DataRow _nRow, out string sMsg)
        {
            // Sends the same request as EtaxCollectPageCnt, but on success returns the path of the
            // saved response file instead of a count. The file is left on disk for
            // EtaxCollectParsing. Every failure returns an empty string with the reason in sMsg.
            string sXmlPath = string.Empty;
            string sResult = string.Empty;
            sMsg = string.Empty;
            string sSoap = string.Empty;
            string sUrl = string.Empty;

            // A row lacking a column the builder reads throws from here to the caller, because
            // this call is outside the try.
            EtaxParamSetting(_nRow);

            if (_nRow["datebet"].ToString() == "0")
            {
                sSoap = xmlCollectMonthRaw;
                sUrl = CollectMonthUrl;
            }
            else
            {
                sSoap = xmlCollectDayRaw;
                sUrl = CollectDayUrl;
            }

            try
            {
                //1. request을 위한 변수 설정  
                string soapString = sSoap;
                byte[] byteArray = Encoding.ASCII.GetBytes(soapString);

                //2. request 헤더 설정  
                HttpWebRequest request = createHttpWebRequestWithCookie(sUrl);

                //3. request Stream에 data 넣기  
                setContentStream(request, byteArray);

                //4. request의 response loading  
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                //5. response Stream의 String 가져오기  
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream resStream = response.GetResponseStream();
                    string sResMsg = new StreamReader(resStream).ReadToEnd();

                    resStream.Close();
                    response.Close();

                    if (GetCrnRequest.CreateResponseXml(1, sResMsg, out sXmlPath))
                    {
                        if (System.IO.File.Exists(sXmlPath))
                        {
                            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                            xdoc.Load(sXmlPath);

                            if (xdoc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + xdoc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // The path is returned only when the response carries txprDscmNo,
                                // so a non-empty result always names a logged-in response file.
                                sResult = sXmlPath;
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                                return sResult;
                            }
                        }
                    }
                    else
                    {
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                        return sResult;
                    }
                }

                //6. connection 닫기  
                response.Close();
            }
            catch (Exception e)
            {
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + e.Message.ToString();
                return sResult;
            }

            // No deletion here; the caller holds the returned file and can remove it with
            // DelLocalXml.
            return sResult;
        }

        /// <summary>
        /// 리퀘스트 Raw값 만들기
        /// </summary>
        /// <param name="_nRow">데이터로우</param>
        private static void EtaxParamSetting(DataRow _nRow)
        {
            // Builds the list request body as an XML string into the shared static
            // xmlCollectMonthRaw or xmlCollectDayRaw, chosen by datebet just as the senders
            // choose. Row values are inserted verbatim, without XML escaping, and the stored tin
            // from CheckSessionYn fills the supplier or buyer tin slot. Example: datebet 0,
            // biztype 02 and taxtype 1 give the month body with dmnrTin set to the stored tin, an
            // empty splrTin and etxivClCd 01.
            if (_nRow["datebet"].ToString() == "0")
            {
                // The field is reset and then reassigned, so each call fully replaces the previous
                // body instead of adding to it.
                xmlCollectMonthRaw = string.Empty;
                xmlCollectMonthRaw = "<map id=\"ATEETBDA001R01\">";

                if (_nRow["cnt"].ToString() != "1")
                {
                    xmlCollectMonthRaw += "<schBaseDt>" + _nRow["firstday"].ToString() + "</schBaseDt>";
                }
                else
                {
                    xmlCollectMonthRaw += "<schBaseDt>" + _nRow["firstday"].ToString() + "</schBaseDt>";
                }

                xmlCollectMonthRaw += "<icldLsatInfr>N</icldLsatInfr>";
                xmlCollectMonthRaw += "<resnoSecYn>Y</resnoSecYn>";
                xmlCollectMonthRaw += "<srtClCd>1</srtClCd>";
                xmlCollectMonthRaw += "<srtOpt>01</srtOpt>";

                xmlCollectMonthRaw += "<map id=\"pageInfoVO\">";
                // cnt sets the page size and pagenum the page requested. totalCount is sent empty,
                // and EtaxCollectPageCnt reads it from the response.
                xmlCollectMonthRaw += "<pageSize>" + _nRow["cnt"].ToString() + "</pageSize>";
                xmlCollectMonthRaw += "<pageNum>" + _nRow["pagenum"].ToString() + "</pageNum>";
                xmlCollectMonthRaw += "<totalCount></totalCount>";
                xmlCollectMonthRaw += "</map>";

                xmlCollectMonthRaw += "<map id=\"excelPageInfoVO\"/>";
                xmlCollectMonthRaw += "<map id=\"etxivIsnBrkdTermDVOPrmt\">";
                xmlCollectMonthRaw += "<tnmNm></tnmNm>";
                // biztype is sent as prhSlsClCd, and it also decides below which tin slot is
                // filled.
                xmlCollectMonthRaw += "<prhSlsClCd>" + _nRow["biztype"].ToString() + "</prhSlsClCd>";
                xmlCollectMonthRaw += "<mqCd>1</mqCd>";
                xmlCollectMonthRaw += "<dtCl>" + _nRow["datetype"].ToString() + "</dtCl>";
                xmlCollectMonthRaw += "<yCd>" + _nRow["firstyear"].ToString() + "</yCd>";
                xmlCollectMonthRaw += "<mCd>" + _nRow["firstmonth"].ToString() + "</mCd>";
                xmlCollectMonthRaw += "<qCd>01</qCd>";
                xmlCollectMonthRaw += "<bmanCd>00</bmanCd>";
                xmlCollectMonthRaw += "<etxivClsfCd>all</etxivClsfCd>";
                xmlCollectMonthRaw += "<etxivKndCd>all</etxivKndCd>";
                xmlCollectMonthRaw += "<isnTypeCd>all</isnTypeCd>";
                // pageSize appears a second time inside the filter map, with the same cnt value.
                xmlCollectMonthRaw += "<pageSize>" + _nRow["cnt"].ToString() + "</pageSize>";

                // taxtype 1 maps to etxivClCd 01, and every other value maps to 03.
                if (_nRow["taxtype"].ToString() == "1")
                {
                    xmlCollectMonthRaw += "<etxivClCd>01</etxivClCd>";
                }
                else
                {
                    xmlCollectMonthRaw += "<etxivClCd>03</etxivClCd>";
                }

                // sdate and edate are copied as given, so the row must already hold them in the
                // form the service accepts.
                xmlCollectMonthRaw += "<inqrDtStrt>" + _nRow["sdate"].ToString() + "</inqrDtStrt>";
                xmlCollectMonthRaw += "<inqrDtEnd>" + _nRow["edate"].ToString() + "</inqrDtEnd>";

                // Only biztype 01 puts the stored tin in splrTin, and only 02 puts it in dmnrTin;
                // any other biztype leaves both empty.
                if (_nRow["biztype"].ToString() == "01")
                {
                    xmlCollectMonthRaw += "<splrTin>" + Properties.Settings.Default.HomeTaxTinNo + "</splrTin>";
                }
                else
                {
                    xmlCollectMonthRaw += "<splrTin></splrTin>";
                }

                xmlCollectMonthRaw += "<splrTxprDscmNo></splrTxprDscmNo>";
                xmlCollectMonthRaw += "<splrMpbNo></splrMpbNo>";

                if (_nRow["biztype"].ToString() == "02")
                {
                    xmlCollectMonthRaw += "<dmnrTin>" + Properties.Settings.Default.HomeTaxTinNo + "</dmnrTin>";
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
            else
            {
                // The day body leaves out the month-only fields schBaseDt, mqCd, yCd, mCd and qCd.
                // It adds empty cstnBman fields and sends etxivKndCd twice.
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

                if (_nRow["biztype"].ToString() == "01")
                {
                    xmlCollectDayRaw += "<splrTin>" + Properties.Settings.Default.HomeTaxTinNo + "</splrTin>";
                }
                else
                {
                    xmlCollectDayRaw += "<splrTin></splrTin>";
                }

                if (_nRow["biztype"].ToString() == "02")
                {
                    xmlCollectDayRaw += "<dmnrTin>" + Properties.Settings.Default.HomeTaxTinNo + "</dmnrTin>";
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

                // The same taxtype rule as the month body applies: 1 gives 01 and anything else
                // gives 03.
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

        /// <summary>
        /// 국세청 홈텍스 리스트파일 파싱
        /// </summary>
        /// <param name="_sXmlFile">파일명</param>
        /// <param name="_bizMode">매출매입구분</param>
        /// <returns>데이터테이블</returns>
        public static DataTable EtaxCollectParsing(string _sXmlFile, BizMode _bizMode)
        {
            // Reads a saved list response into a table shaped by GetXmlEmptyTable, one row per
            // child element of a list element. It returns null when the file is missing, the
            // response lacks txprDscmNo or no list element has children. A new table is created
            // for each non-empty list element, so the returned table holds the rows of the last
            // such element. In BUY mode the supplier and buyer registration-number, branch-number
            // and email fields go into each other's columns, while names, addresses and amounts
            // are copied straight.
            DataTable dtReturn = null;

            if (System.IO.File.Exists(_sXmlFile))
            {
                XmlDocument xdoc = new XmlDocument();

                xdoc.Load(_sXmlFile);
                if (xdoc.GetElementsByTagName("txprDscmNo").Count > 0)
                {
                    if (xdoc.GetElementsByTagName("list").Count > 0)
                    {
                        foreach (XmlElement xNode in xdoc.GetElementsByTagName("list"))
                        {
                            if (xNode.ChildNodes.Count > 0)
                            { 
                                // A copy of a fresh empty table; it replaces any table built from
                                // an earlier list element.
                                dtReturn = GetXmlEmptyTable().Copy();

                                // The foreach casts every child to XmlElement, so a text or
                                // comment child inside a list element would throw
                                // InvalidCastException out of this method.
                                foreach (XmlElement xItem in xNode)
                                {
                                    DataRow dr = dtReturn.NewRow();

                                    // Each field is copied only when its element exists. Absent
                                    // fields stay DBNull, which InsertHomeTax_M reads as an empty
                                    // string through ToString.
                                    if (xItem["tfstEtan"] != null)
                                        dr["tfstEtan"                       ] = xItem["tfstEtan"].InnerText.ToString().Replace("-", "");

                                    if (_bizMode == BizMode.SALE)
                                    {
                                        if (xItem["tnmNmB"] != null)
                                            dr["tnmNmB"                     ] = xItem["tnmNmB"].InnerText.ToString();

                                        if (xItem["adrB"] != null)
                                            dr["adrB"                       ] = xItem["adrB"].InnerText.ToString();

                                        if (xItem["mchrgEmlAdrSls"] != null)
                                            dr["mchrgEmlAdrSls"             ] = xItem["mchrgEmlAdrSls"].InnerText.ToString();

                                        if (xItem["rprsFnmB"] != null)
                                            dr["rprsFnmB"                   ] = xItem["rprsFnmB"].InnerText.ToString();

                                        if (xItem["splrTxprDscmNo"] != null)
                                            dr["splrTxprDscmNo"             ] = xItem["splrTxprDscmNo"].InnerText.ToString();

                                        if (xItem["splrMpbNoStr"] != null)
                                            dr["splrMpbNoStr"               ] = xItem["splrMpbNoStr"].InnerText.ToString();

                                        if (xItem["tnmNm"] != null)
                                            dr["tnmNm"                      ] = xItem["tnmNm"].InnerText.ToString();

                                        if (xItem["adr"] != null)
                                            dr["adr"                        ] = xItem["adr"].InnerText.ToString();

                                        if (xItem["rprsFnm"] != null)
                                            dr["rprsFnm"                    ] = xItem["rprsFnm"].InnerText.ToString();

                                        if (xItem["mchrgEmlAdrPrh"] != null)
                                            dr["mchrgEmlAdrPrh"             ] = xItem["mchrgEmlAdrPrh"].InnerText.ToString();

                                        if (xItem["dmnrTxprDscmNo"] != null)
                                            dr["dmnrTxprDscmNo"             ] = xItem["dmnrTxprDscmNo"].InnerText.ToString();

                                        if (xItem["dmnrMpbNoStr"] != null)
                                            dr["dmnrMpbNoStr"               ] = xItem["dmnrMpbNoStr"].InnerText.ToString();

                                        if (xItem["tmsnDt"] != null)
                                            dr["tmsnDt"                     ] = xItem["tmsnDt"].InnerText.ToString();

                                        if (xItem["isnDtm"] != null)
                                            dr["isnDtm"                     ] = xItem["isnDtm"].InnerText.ToString();

                                        if (xItem["wrtDt"] != null)
                                            dr["wrtDt"                      ] = xItem["wrtDt"].InnerText.ToString();

                                        // Amount fields pass through GMod.ConvertToDouble before
                                        // they land in double columns.
                                        if (xItem["totaAmtStr"] != null)
                                            dr["totaAmtStr"                 ] = GMod.ConvertToDouble(xItem["totaAmtStr"].InnerText.ToString());

                                        if (xItem["sumSplCft"] != null)
                                            dr["sumSplCft"                  ] = GMod.ConvertToDouble(xItem["sumSplCft"].InnerText.ToString());

                                        if (xItem["sumTxamtStr"] != null)
                                            dr["sumTxamtStr"                ] = GMod.ConvertToDouble(xItem["sumTxamtStr"].InnerText.ToString());

                                        if (xItem["totaAmt"] != null)
                                            dr["totaAmt"                    ] = GMod.ConvertToDouble(xItem["totaAmt"].InnerText.ToString());

                                        if (xItem["sumSplCftStr"] != null)
                                            dr["sumSplCftStr"               ] = GMod.ConvertToDouble(xItem["sumSplCftStr"].InnerText.ToString());

                                        if (xItem["sumTxamt"] != null)
                                            dr["sumTxamt"                   ] = GMod.ConvertToDouble(xItem["sumTxamt"].InnerText.ToString());

                                        if (xItem["etxivClsfCd"] != null)
                                            dr["etxivClsfCd"                ] = xItem["etxivClsfCd"].InnerText.ToString();

                                        if (xItem["etxivSq1RmrkCntn"] != null)
                                            dr["etxivSq1RmrkCntn"           ] = xItem["etxivSq1RmrkCntn"].InnerText.ToString();

                                        if (xItem["lsatQty"] != null)
                                            dr["lsatQty"                    ] = GMod.ConvertToDouble(xItem["lsatQty"].InnerText.ToString());

                                        if (xItem["etxivKndCd"] != null)
                                            dr["etxivKndCd"                 ] = xItem["etxivKndCd"].InnerText.ToString();

                                        if (xItem["isnTypeCd"] != null)
                                            dr["isnTypeCd"                  ] = xItem["isnTypeCd"].InnerText.ToString();

                                        // etan and tfstEtan are stored without dashes;
                                        // InsertHomeTax_M uses etan as h_appv_no and in its
                                        // duplicate check.
                                        if (xItem["etan"] != null)
                                            dr["etan"                       ] = xItem["etan"].InnerText.ToString().Replace("-", "");

                                        if (xItem["mdfYn"] != null)
                                            dr["mdfYn"                      ] = xItem["mdfYn"].InnerText.ToString();

                                        if (xItem["recApeClCd"] != null)
                                            dr["recApeClCd"                 ] = xItem["recApeClCd"].InnerText.ToString();

                                        if (xItem["lsatNm"] != null)
                                            dr["lsatNm"                     ] = xItem["lsatNm"].InnerText.ToString();
                                    }
                                    else
                                    {
                                        if (xItem["tnmNmB"] != null)
                                            dr["tnmNmB"                     ] = xItem["tnmNmB"].InnerText.ToString();

                                        if (xItem["adrB"] != null)
                                            dr["adrB"                       ] = xItem["adrB"].InnerText.ToString();

                                        // From here on, BUY mode crosses columns: mchrgEmlAdrPrh
                                        // fills mchrgEmlAdrSls, and further down mchrgEmlAdrSls
                                        // fills mchrgEmlAdrPrh. The same crossing applies to the
                                        // TxprDscmNo pair and the MpbNoStr pair.
                                        if (xItem["mchrgEmlAdrPrh"] != null)
                                            dr["mchrgEmlAdrSls"             ] = xItem["mchrgEmlAdrPrh"].InnerText.ToString();

                                        if (xItem["rprsFnmB"] != null)
                                            dr["rprsFnmB"                   ] = xItem["rprsFnmB"].InnerText.ToString();                                        

                                        // InsertHomeTax_M always writes dmnrTxprDscmNo to
                                        // h_comp_sn and splrTxprDscmNo to h_comp_sn_add. Because
                                        // of this crossing, h_comp_sn gets the buyer's number in
                                        // SALE mode and the supplier's number in BUY mode.
                                        if (xItem["dmnrTxprDscmNo"] != null)
                                            dr["splrTxprDscmNo"             ] = xItem["dmnrTxprDscmNo"].InnerText.ToString();

                                        if (xItem["dmnrMpbNoStr"] != null)
                                            dr["splrMpbNoStr"               ] = xItem["dmnrMpbNoStr"].InnerText.ToString();

                                        if (xItem["tnmNm"] != null)
                                            dr["tnmNm"                      ] = xItem["tnmNm"].InnerText.ToString();

                                        if (xItem["adr"] != null)
                                            dr["adr"                        ] = xItem["adr"].InnerText.ToString();

                                        if (xItem["rprsFnm"] != null)
                                            dr["rprsFnm"                    ] = xItem["rprsFnm"].InnerText.ToString();

                                        if (xItem["mchrgEmlAdrSls"] != null)
                                            dr["mchrgEmlAdrPrh"             ] = xItem["mchrgEmlAdrSls"].InnerText.ToString();

                                        if (xItem["splrTxprDscmNo"] != null)
                                            dr["dmnrTxprDscmNo"             ] = xItem["splrTxprDscmNo"].InnerText.ToString();

                                        if (xItem["splrMpbNoStr"] != null)
                                            dr["dmnrMpbNoStr"               ] = xItem["splrMpbNoStr"].InnerText.ToString();

                                        if (xItem["tmsnDt"] != null)
                                            dr["tmsnDt"                     ] = xItem["tmsnDt"].InnerText.ToString();

                                        if (xItem["isnDtm"] != null)
                                            dr["isnDtm"                     ] = xItem["isnDtm"].InnerText.ToString();

                                        if (xItem["wrtDt"] != null)
                                            dr["wrtDt"                      ] = xItem["wrtDt"].InnerText.ToString();

                                        if (xItem["totaAmtStr"] != null)
                                            dr["totaAmtStr"                 ] = GMod.ConvertToDouble(xItem["totaAmtStr"].InnerText.ToString());

                                        if (xItem["sumSplCft"] != null)
                                            dr["sumSplCft"                  ] = GMod.ConvertToDouble(xItem["sumSplCft"].InnerText.ToString());

                                        if (xItem["sumTxamtStr"] != null)
                                            dr["sumTxamtStr"                ] = GMod.ConvertToDouble(xItem["sumTxamtStr"].InnerText.ToString());

                                        if (xItem["totaAmt"] != null)
                                            dr["totaAmt"                    ] = GMod.ConvertToDouble(xItem["totaAmt"].InnerText.ToString());

                                        if (xItem["sumSplCftStr"] != null)
                                            dr["sumSplCftStr"               ] = GMod.ConvertToDouble(xItem["sumSplCftStr"].InnerText.ToString());

                                        if (xItem["sumTxamt"] != null)
                                            dr["sumTxamt"                   ] = GMod.ConvertToDouble(xItem["sumTxamt"].InnerText.ToString());

                                        if (xItem["etxivClsfCd"] != null)
                                            dr["etxivClsfCd"                ] = xItem["etxivClsfCd"].InnerText.ToString();

                                        if (xItem["etxivSq1RmrkCntn"] != null)
                                            dr["etxivSq1RmrkCntn"           ] = xItem["etxivSq1RmrkCntn"].InnerText.ToString();

                                        if (xItem["lsatQty"] != null)
                                            dr["lsatQty"                    ] = GMod.ConvertToDouble(xItem["lsatQty"].InnerText.ToString());

                                        if (xItem["etxivKndCd"] != null)
                                            dr["etxivKndCd"                 ] = xItem["etxivKndCd"].InnerText.ToString();

                                        if (xItem["isnTypeCd"] != null)
                                            dr["isnTypeCd"                  ] = xItem["isnTypeCd"].InnerText.ToString();

                                        if (xItem["etan"] != null)
                                            dr["etan"                       ] = xItem["etan"].InnerText.ToString().Replace("-", "");

                                        if (xItem["mdfYn"] != null)
                                            dr["mdfYn"                      ] = xItem["mdfYn"].InnerText.ToString();

                                        if (xItem["recApeClCd"] != null)
                                            dr["recApeClCd"                 ] = xItem["recApeClCd"].InnerText.ToString();

                                        if (xItem["lsatNm"] != null)
                                            dr["lsatNm"                     ] = xItem["lsatNm"].InnerText.ToString();
                                    }

                                    // Each row is added after all its fields are set, so a
                                    // conversion error from GMod.ConvertToDouble would leave the
                                    // table without that row and throw to the caller.
                                    dtReturn.Rows.Add(dr);

                                }
                            }                            
                        }
                    }
                }
            }

            return dtReturn;
        }

        /// <summary>
        /// 다견으로 DB Insert
        /// </summary>
        /// <param name="_dtTable">데이터로우</param>
        /// <param name="_bizMode">매입매출</param>
        /// <param name="_iTaxType">세금계산서종류(일반/수정, 직수취)</param>
        public static void InsertHomeTax_M(HomeTaxCollectWindow MainForm, DataTable _dtTable, BizMode _bizMode, int _iTaxType)
        {
            // Writes the parsed list rows into sale_h_tax_m or buy_h_tax_m as multi-row INSERT
            // statements, skipping rows whose etan and tax type already exist. It reports one
            // progress step per input row to the window through its dispatcher. A null or empty
            // table writes nothing and reports no progress.
            if (_dtTable == null)
            {
                return;
            }

            if (_dtTable.Rows.Count == 0)
            {
                return;
            }

            string sSql = string.Empty;
            string sWhere = string.Empty;
            string sTableName = string.Empty;
            long lCnt = 0;
            long lOneCnt = 0;

            // The batch threshold comes from configuration with 100 passed as the default.
            // long.Parse throws if the stored value is not a whole number.
            lOneCnt = long.Parse(GVar.ConfigDB.GetValue("국세청다중수집수량", "100", true));

            // Any mode other than SALE writes to the buy table.
            if (_bizMode == BizMode.SALE)
            {
                sTableName = "sale_h_tax_m";
            }
            else
            {
                sTableName = "buy_h_tax_m";
            }

            for (int i = 0; i < _dtTable.Rows.Count; i++)
            {
                DataRow dr = _dtTable.Rows[i];

                sWhere = "";
                // A row counts as already present only when both h_appv_no and h_tax_type match,
                // so the same etan can exist once for each tax type.
                sWhere = string.Format(" h_appv_no = '{0}' AND h_tax_type = {1}", GMod.CnvSQLData(dr["etan"].ToString(), false),_iTaxType);

                // The existence check sees only rows already in the database, not rows still
                // waiting in the unsent statement, so two rows with the same etan in one batch are
                // both added.
                if (GVar.Db.GetRowCount(sTableName, sWhere, false) == 0)
                {
                    // An empty sSql starts a new statement with the column list, and later rows
                    // append ",(...)" value groups. lCnt counts the groups after the first, so a
                    // batch is sent when it holds lOneCnt+1 rows. With the default 100 the first
                    // send carries 101 rows; with 0, every row is sent alone.
                    if (sSql == string.Empty)
                    {
                        lCnt = 0;

                        sSql = string.Format($"INSERT INTO  {sTableName} (h_appv_no, h_tax_type, h_writedate, h_issuedate, h_transdate," +
                                            "h_comp_name, h_ceo_name, h_comp_sn, h_sub_comp_sn, h_addr, h_email," +
                                            "h_clsnm, h_kndnm, h_appv_no_t, h_kind, h_isntype, h_recved_yn, h_pname," +                                    // h_kind : 0:일반, 1:수정
                                            "h_sup_amt, h_vat, h_tot_amt, h_remarks," +
                                            "h_comp_name_add, h_ceo_name_add, h_comp_sn_add, h_sub_comp_sn_add, h_addr_add, h_email_add," +
                                            "data_created, data_creator, data_updater) VALUES (");

                        sSql = sSql + " '" + GMod.CnvSQLData(dr["etan"].ToString(), false) + "'";
                        sSql = sSql + ", " + _iTaxType.ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["wrtDt"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["isnDtm"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tmsnDt"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tnmNm"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["rprsFnm"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["dmnrTxprDscmNo"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["dmnrMpbNoStr"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["adr"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["mchrgEmlAdrPrh"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["etxivClsfCd"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["etxivKndCd"].ToString(), false) + "'";
                        // tfstEtan goes into h_appv_no_t beside the row's own etan.
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tfstEtan"].ToString(), false) + "'";

                        // h_kind is 0 only for the one exact etxivKndCd text, and 1 for anything
                        // else, including an empty value.
                        if (dr["etxivKndCd"].ToString() == "일반")
                            sSql = sSql + ", 0";
                        else
                            sSql = sSql + ", 1";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["isnTypeCd"].ToString(), false) + "'";
                        // h_recved_yn is 1 only for one exact recApeClCd text and 0 otherwise,
                        // including when the field was absent.
                        if (dr["recApeClCd"].ToString() == "영수")
                            sSql = sSql + ", 1";
                        else
                            sSql = sSql + ", 0";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["lsatNm"].ToString(), false) + "'";
                        // The amounts are parsed again from the table. A row whose element was
                        // absent holds DBNull, and its empty string makes double.Parse throw out
                        // of this method, which has no catch. h_sup_amt, h_vat and h_tot_amt take
                        // the Str variants of the columns.
                        sSql = sSql + ", " + double.Parse(dr["sumSplCftStr"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["sumTxamtStr"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["totaAmtStr"].ToString()).ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["etxivSq1RmrkCntn"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tnmNmB"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["rprsFnmB"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["splrTxprDscmNo"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["splrMpbNoStr"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["adrB"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["mchrgEmlAdrSls"].ToString(), false) + "'";

                        // NOW() and the logged-in user code fill the audit columns, and
                        // data_creator and data_updater get the same code.
                        sSql = sSql + ", NOW()";
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + " )";

                    }
                    else
                    {
                        // This branch must produce exactly the same column values as the first-row
                        // branch above, since both add to one VALUES list; a change to one needs
                        // the same change in the other.
                        lCnt = lCnt + 1;
                        sSql = sSql + " ,(";

                        sSql = sSql + " '" + GMod.CnvSQLData(dr["etan"].ToString(), false) + "'";
                        sSql = sSql + ", " + _iTaxType.ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["wrtDt"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["isnDtm"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tmsnDt"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tnmNm"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["rprsFnm"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["dmnrTxprDscmNo"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["dmnrMpbNoStr"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["adr"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["mchrgEmlAdrPrh"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["etxivClsfCd"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["etxivKndCd"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tfstEtan"].ToString(), false) + "'";

                        if (dr["etxivKndCd"].ToString() == "일반")
                            sSql = sSql + ", 0";
                        else
                            sSql = sSql + ", 1";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["isnTypeCd"].ToString(), false) + "'";
                        if (dr["recApeClCd"].ToString() == "영수")
                            sSql = sSql + ", 1";
                        else
                            sSql = sSql + ", 0";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["lsatNm"].ToString(), false) + "'";
                        sSql = sSql + ", " + double.Parse(dr["sumSplCftStr"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["sumTxamtStr"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["totaAmtStr"].ToString()).ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["etxivSq1RmrkCntn"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["tnmNmB"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["rprsFnmB"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["splrTxprDscmNo"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["splrMpbNoStr"].ToString(), false) + "'";

                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["adrB"].ToString(), false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["mchrgEmlAdrSls"].ToString(), false) + "'";

                        sSql = sSql + ", NOW()";
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + " )";
                    }

                    // The size check sits inside the not-yet-present branch, so it runs only after
                    // a row has been added; a skipped row never triggers a send.
                    if (lCnt == lOneCnt)
                    {
                        // A negative result stops the whole import at once. The rest of the table
                        // is neither inserted nor reported as progress.
                        if (GVar.Db.ExecuteNonQuery(sSql) < 0)    // Insert 성공 혹은 자료 없음
                        {
                            return;
                        }
                        // Clearing sSql makes the next added row start a fresh INSERT and reset
                        // lCnt.
                        sSql = string.Empty;
                    }
                }

                // Dispatcher.Invoke runs ProgressUp on the window's thread and waits for it to
                // finish. It runs once per input row, skipped rows included, so a progress bar
                // sized to the table reaches its end.
                MainForm.Dispatcher.Invoke(new DgMsgEvtSend(MainForm.ProgressUp), string.Empty);
            }

            // Sends the last partial batch; its result is not checked.
            if (sSql != string.Empty)
            {
                GVar.Db.ExecuteNonQuery(sSql);
            }
        }
       
        /// <summary>
        /// 리스트 테이블 형태만들기
        /// </summary>
        /// <returns>데이터테이블</returns>
        public static DataTable GetXmlEmptyTable()
        {
            // The column set shared by EtaxCollectParsing and InsertHomeTax_M. Names match the
            // response element names; the amounts and lsatQty are double and all other columns are
            // string. A renamed column must change here, in the parser and in the insert.
            return new DataTable
            {
                Columns =
                {
                    new DataColumn("tfstEtan"            , typeof(string)),
                    new DataColumn("tnmNmB"              , typeof(string)),
                    new DataColumn("adrB"                , typeof(string)),
                    new DataColumn("mchrgEmlAdrSls"      , typeof(string)),
                    new DataColumn("rprsFnmB"            , typeof(string)),
                    new DataColumn("splrTxprDscmNo"      , typeof(string)),
                    new DataColumn("splrMpbNoStr"        , typeof(string)),
                    new DataColumn("tnmNm"               , typeof(string)),
                    new DataColumn("adr"                 , typeof(string)),
                    new DataColumn("rprsFnm"             , typeof(string)),
                    new DataColumn("mchrgEmlAdrPrh"      , typeof(string)),
                    new DataColumn("dmnrTxprDscmNo"      , typeof(string)),
                    new DataColumn("dmnrMpbNoStr"        , typeof(string)),
                    new DataColumn("tmsnDt"              , typeof(string)),
                    new DataColumn("isnDtm"              , typeof(string)),
                    new DataColumn("wrtDt"               , typeof(string)),
                    new DataColumn("totaAmtStr"          , typeof(double)),
                    new DataColumn("sumSplCft"           , typeof(double)),
                    new DataColumn("sumTxamtStr"         , typeof(double)),
                    new DataColumn("totaAmt"             , typeof(double)),
                    new DataColumn("sumSplCftStr"        , typeof(double)),
                    new DataColumn("sumTxamt"            , typeof(double)),
                    new DataColumn("etxivClsfCd"         , typeof(string)),
                    new DataColumn("etxivSq1RmrkCntn"    , typeof(string)),
                    new DataColumn("lsatQty"             , typeof(double)),
                    new DataColumn("etxivKndCd"          , typeof(string)),
                    new DataColumn("isnTypeCd"           , typeof(string)),
                    new DataColumn("etan"                , typeof(string)),
                    new DataColumn("mdfYn"               , typeof(string)),
                    new DataColumn("recApeClCd"          , typeof(string)),
                    new DataColumn("lsatNm"              , typeof(string))
                }
            };
        }


        /// <summary>
        /// 디테일 국세청 홈텍스 요청
        /// </summary>
        /// <param name="_nRow">데이터로우</param>
        /// <param name="sMsg">sMsg</param>
        /// <returns>결과파일</returns>
        public static string EtaxCollectDet(DataRow _nRow, out string sMsg)
        {
            // Posts the detail request for one approval number. It returns the path of the saved
            // response, left on disk for EtaxCollectDetParsing, or an empty string with the reason
            // in sMsg. Its flow mirrors EtaxCollectMain, with type 2 files and the fixed detail
            // URL.
            string sXmlPath = string.Empty;
            string sResult = string.Empty;
            sMsg = string.Empty;

            // Fills xmlCollectDetRaw from appvno, taxtype and biztype. This call is outside the
            // try, so a row missing one of those columns throws to the caller.
            EtaxDetParamSetting(_nRow);

            try
            {
                //1. request을 위한 변수 설정  
                string soapString = xmlCollectDetRaw;
                byte[] byteArray = Encoding.ASCII.GetBytes(soapString);

                //2. request 헤더 설정  
                HttpWebRequest request = createHttpWebRequestWithCookie(CollectDetUrl);

                //3. request Stream에 data 넣기  
                setContentStream(request, byteArray);

                //4. request의 response loading  
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                //5. response Stream의 String 가져오기  
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream resStream = response.GetResponseStream();
                    string sResMsg = new StreamReader(resStream).ReadToEnd();

                    resStream.Close();
                    response.Close();

                    // Type 2 gives the file the _CollectDet_R suffix.
                    if (GetCrnRequest.CreateResponseXml(2, sResMsg, out sXmlPath))
                    {
                        if (System.IO.File.Exists(sXmlPath))
                        {
                            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                            xdoc.Load(sXmlPath);

                            if (xdoc.GetElementsByTagName("txprDscmNo").Count > 0)
                            {
                                sMsg = "로그인한 사업자번호 : " + xdoc.GetElementsByTagName("txprDscmNo")[0].InnerText.ToString();
                                // The file is kept only when the response carries the login
                                // marker; on every other path the result stays empty.
                                sResult = sXmlPath;
                            }
                            else
                            {
                                sMsg = "로그인한 세션정보가 없습니다.\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                                return sResult;
                            }
                        }
                    }
                    else
                    {
                        sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.";
                        return sResult;
                    }
                }

                //6. connection 닫기  
                response.Close();
            }
            catch (Exception e)
            {
                sMsg = "국세청홈텍스 세션정보를 가져오는데 오류가 발생하였습니다\n\n다시 로그인 후 확인해 주시길 바랍니다.\n\n" + e.Message.ToString();
                return sResult;
            }            

            return sResult;
        }

        /// <summary>
        /// 상세 리퀘스트 Raw값 만들기
        /// </summary>
        /// <param name="_nRow">데이터로우</param>
        private static void EtaxDetParamSetting(DataRow _nRow)
        {
            // Replaces the shared detail body. taxtype 1 picks one screenId and any other value
            // picks the other. biztype 01 gives slsPrhClCd 01 and any other value gives 02, so
            // unlike the list builder, this builder always sends one of the two codes. The stored
            // tin always fills etxivTin, and the branch number is fixed at 0.
            xmlCollectDetRaw = string.Empty;
            xmlCollectDetRaw = "<map id=\"ATEETBDA001R02\">";
            xmlCollectDetRaw += "<map id=\"etxivIsnBrkdTermDVOPrmt\">";
            // appvno is inserted unescaped as the etan being requested.
            xmlCollectDetRaw += "<etan>" + _nRow["appvno"].ToString() + "</etan>";

            if (_nRow["taxtype"].ToString() == "1")
            {
                xmlCollectDetRaw += "<screenId>UTEETBDA03</screenId>";
            }
            else
            {                
                xmlCollectDetRaw += "<screenId>UTEETBDA10</screenId>";
            }
            xmlCollectDetRaw += "<pageNum>1</pageNum>";

            if (_nRow["biztype"].ToString() == "01")
            {
                xmlCollectDetRaw += "<slsPrhClCd>01</slsPrhClCd>";
            }
            else
            {
                xmlCollectDetRaw += "<slsPrhClCd>02</slsPrhClCd>";
            }

            xmlCollectDetRaw += "<etxivClCd/>";
            xmlCollectDetRaw += "<etxivTin>" + Properties.Settings.Default.HomeTaxTinNo + "</etxivTin>";
            xmlCollectDetRaw += "<etxivMpbNo>0</etxivMpbNo>";

            xmlCollectDetRaw += "</map>";
            xmlCollectDetRaw += "</map>";
                      
        }

        /// <summary>
        /// 국세청 홈텍스 개별 파일 파싱
        /// </summary>
        /// <param name="_sXmlFile">파일명</param>
        /// <returns>데이터테이블</returns>
        public static DataTable EtaxCollectDetParsing(string _sXmlFile)
        {
            // Turns a saved detail response into one row per item under list elements, with
            // per-item defaults, and writes the header fields of both parties only on the first
            // row. It returns null for a missing file, a response without txprDscmNo or no
            // non-empty list element. As in EtaxCollectParsing, each non-empty list element starts
            // a new table, and only the last one is returned.
            DataTable dtReturn = null;

            if (System.IO.File.Exists(_sXmlFile))
            {
                XmlDocument xdoc = new XmlDocument();

                xdoc.Load(_sXmlFile);
                if (xdoc.GetElementsByTagName("txprDscmNo").Count > 0)
                {                   
                    if (xdoc.GetElementsByTagName("list").Count > 0)
                    {
                        foreach (XmlElement xNode in xdoc.GetElementsByTagName("list"))
                        {
                            if (xNode.ChildNodes.Count > 0)
                            {
                                dtReturn = GetXmlEmptyTableDet().Copy();

                                foreach (XmlElement xItem in xNode)
                                {
                                    DataRow dr = dtReturn.NewRow();

                                    // Unlike the list parser, this one gives every column a value.
                                    // Missing text fields become empty and missing amounts 0,
                                    // except quantity, which defaults to 1.
                                    if (xItem["lsatSplDt"] != null)
                                        dr["lsatSplDt"          ] = xItem["lsatSplDt"].InnerText.ToString();
                                    else
                                        dr["lsatSplDt"          ] = "";

                                    if (xItem["lsatNm"] != null)
                                        dr["lsatNm"             ] = xItem["lsatNm"].InnerText.ToString();
                                    else
                                        dr["lsatNm"             ] = "";

                                    if (xItem["lsatRmrkCntn"] != null)
                                        dr["lsatRmrkCntn"       ] = xItem["lsatRmrkCntn"].InnerText.ToString();
                                    else
                                        dr["lsatRmrkCntn"       ] = "";

                                    if (xItem["lsatUtprc"] != null)
                                        dr["lsatUtprc"          ] = GMod.ConvertToDouble(xItem["lsatUtprc"].InnerText.ToString());
                                    else
                                        dr["lsatUtprc"          ] = 0;

                                    if (xItem["lsatQty"] != null)
                                        dr["lsatQty"            ] = GMod.ConvertToDouble(xItem["lsatQty"].InnerText.ToString());
                                    else
                                        dr["lsatQty"            ] = 1;

                                    if (xItem["lsatSplCft"] != null)
                                        dr["lsatSplCft"         ] = GMod.ConvertToDouble(xItem["lsatSplCft"].InnerText.ToString());
                                    else
                                        dr["lsatSplCft"         ] = 0;

                                    if (xItem["lsatTxamt"] != null)
                                        dr["lsatTxamt"          ] = GMod.ConvertToDouble(xItem["lsatTxamt"].InnerText.ToString());
                                    else
                                        dr["lsatTxamt"          ] = 0;

                                    // Header columns are blanked on every row so that
                                    // InsertHomeTax_D never meets DBNull there; only row 0 is
                                    // filled in below.
                                    dr["splrTxprDscmNo"     ] = "";
                                    dr["splrMpbNo"          ] = "";
                                    dr["splrTnmNm"          ] = "";
                                    dr["splrRprsFnm"        ] = "";
                                    dr["splrPfbAdr"         ] = "";
                                    dr["splrBcNm"           ] = "";
                                    dr["itmNm"              ] = "";                                    
                                    dr["splrMchrgEmlAdr"    ] = "";
                                    dr["dmnrTxprDscmNo"     ] = "";
                                    dr["dmnrMpbNo"          ] = "";
                                    dr["dmnrTnmNm"          ] = "";
                                    dr["dmnrRprsFnm"        ] = "";
                                    dr["dmnrPfbAdr"         ] = "";
                                    dr["dmnrBcNm"           ] = "";
                                    dr["dmnrItmNm"          ] = "";                                    
                                    dr["dmnrMchrgEmlAdr"    ] = "";
                                    dr["etxivMdfRsnNm"      ] = "";

                                    dtReturn.Rows.Add(dr);
                                }

                                // The header fill runs after each list element's rows, always
                                // targeting row 0 of the current table.
                                if (dtReturn != null)
                                {
                                    if (dtReturn.Rows.Count > 0)
                                    {
                                        // GetElementsByTagName searches the whole document, so
                                        // each header value is the first occurrence of that tag
                                        // anywhere in the response.
                                        if (xdoc.GetElementsByTagName("splrTxprDscmNo").Count > 0)
                                            dtReturn.Rows[0]["splrTxprDscmNo"] = xdoc.GetElementsByTagName("splrTxprDscmNo")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("splrMpbNo").Count > 0)
                                            dtReturn.Rows[0]["splrMpbNo"] = xdoc.GetElementsByTagName("splrMpbNo")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("splrTnmNm").Count > 0)
                                            dtReturn.Rows[0]["splrTnmNm"] = xdoc.GetElementsByTagName("splrTnmNm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("splrRprsFnm").Count > 0)
                                            dtReturn.Rows[0]["splrRprsFnm"] = xdoc.GetElementsByTagName("splrRprsFnm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("splrPfbAdr").Count > 0)
                                            dtReturn.Rows[0]["splrPfbAdr"] = xdoc.GetElementsByTagName("splrPfbAdr")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("splrBcNm").Count > 0)
                                            dtReturn.Rows[0]["splrBcNm"] = xdoc.GetElementsByTagName("splrBcNm")[0].InnerText.ToString();

                                        // The supplier item name is stored in the itmNm column,
                                        // not in a splr-prefixed one; InsertHomeTax_D reads it
                                        // from there.
                                        if (xdoc.GetElementsByTagName("splrItmNm").Count > 0)
                                            dtReturn.Rows[0]["itmNm"] = xdoc.GetElementsByTagName("splrItmNm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("splrMchrgEmlAdr").Count > 0)
                                            dtReturn.Rows[0]["splrMchrgEmlAdr"] = xdoc.GetElementsByTagName("splrMchrgEmlAdr")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrTxprDscmNo").Count > 0)
                                            dtReturn.Rows[0]["dmnrTxprDscmNo"] = xdoc.GetElementsByTagName("dmnrTxprDscmNo")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrMpbNo").Count > 0)
                                            dtReturn.Rows[0]["dmnrMpbNo"] = xdoc.GetElementsByTagName("dmnrMpbNo")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrTnmNm").Count > 0)
                                            dtReturn.Rows[0]["dmnrTnmNm"] = xdoc.GetElementsByTagName("dmnrTnmNm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrRprsFnm").Count > 0)
                                            dtReturn.Rows[0]["dmnrRprsFnm"] = xdoc.GetElementsByTagName("dmnrRprsFnm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrPfbAdr").Count > 0)
                                            dtReturn.Rows[0]["dmnrPfbAdr"] = xdoc.GetElementsByTagName("dmnrPfbAdr")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrBcNm").Count > 0)
                                            dtReturn.Rows[0]["dmnrBcNm"] = xdoc.GetElementsByTagName("dmnrBcNm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrItmNm").Count > 0)
                                            dtReturn.Rows[0]["dmnrItmNm"] = xdoc.GetElementsByTagName("dmnrItmNm")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("dmnrMchrgEmlAdr").Count > 0)
                                            dtReturn.Rows[0]["dmnrMchrgEmlAdr"] = xdoc.GetElementsByTagName("dmnrMchrgEmlAdr")[0].InnerText.ToString();

                                        if (xdoc.GetElementsByTagName("etxivMdfRsnNm").Count > 0)
                                            dtReturn.Rows[0]["etxivMdfRsnNm"] = xdoc.GetElementsByTagName("etxivMdfRsnNm")[0].InnerText.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return dtReturn;
        }

        /// <summary>
        /// 다견으로 DB Insert
        /// </summary>
        /// <param name="_dtTable">데이터로우</param>
        /// <param name="_bizMode">매입매출</param>
        /// <param name="_sAppv_no">승인번호</param>
        public static void InsertHomeTax_D(DataTable _dtTable, BizMode _bizMode, string _sAppv_no)
        {
            // Inserts all item rows for one approval number into the sale or buy detail table,
            // then copies header details from the first row onto the master row. The whole
            // approval is skipped when any detail row already exists for it, so an earlier partial
            // import is neither completed nor repeated. A null or empty table writes nothing.
            if (_dtTable == null)
            {
                return;
            }

            if (_dtTable.Rows.Count == 0)
            {
                return;
            }

            string sSql = string.Empty;
            string sTableName = string.Empty;
            string sMainTableName = string.Empty;
            string sWhere = string.Empty;
            string sDealDate = string.Empty;
            long lCnt = 0;
            long lOneCnt = 0;
            int seq = 0;

            // The same batch threshold and flush rule as InsertHomeTax_M apply: a statement is
            // sent once it holds lOneCnt+1 value groups.
            lOneCnt = long.Parse(GVar.ConfigDB.GetValue("국세청다중수집수량", "100", true));

            // Any mode other than SALE uses the buy tables.
            if (_bizMode == BizMode.SALE)
            {
                sMainTableName = "sale_h_tax_m";
                sTableName = "sale_h_tax_d";
            }
            else
            {
                sMainTableName = "buy_h_tax_m";
                sTableName = "buy_h_tax_d";
            }


            sWhere = "";
            sWhere = string.Format(" h_appv_no = '{0}' ", GMod.CnvSQLData(_sAppv_no, false));

            // The check for existing rows is per approval number, not per line, and seq restarts
            // at 1 on every call.
            if (GVar.Db.GetRowCount(sTableName, sWhere, false) == 0)
            {
                for (int i = 0; i < _dtTable.Rows.Count; i++)
                {
                    seq = seq + 1;
                    DataRow dr = _dtTable.Rows[i];

                    sDealDate = "";
                    // An eight-character yyyyMMdd lsatSplDt becomes yyyy-MM-dd. A non-empty value
                    // shorter than eight characters makes Substring throw, and this method does
                    // not catch it.
                    if (dr["lsatSplDt"].ToString() != "")
                    {
                        sDealDate = dr["lsatSplDt"].ToString().Substring(0, 4) + "-" + dr["lsatSplDt"].ToString().Substring(4, 2) + "-" + dr["lsatSplDt"].ToString().Substring(6, 2);
                    }
                    else
                    {
                        // Without a line date, the master row's h_writedate is queried, once for
                        // each such line. If the master row is missing, the value passed on is
                        // whatever ExecuteScalar returns.
                        sDealDate = GVar.Db.ExecuteScalar(string.Format("select h_writedate from {0} where h_appv_no = '{1}' ", sMainTableName, GMod.CnvSQLData(_sAppv_no, false)), false);
                    }

                    if (sSql == string.Empty)
                    {
                        lCnt = 0;

                        sSql = string.Format($"INSERT INTO  {sTableName} (h_appv_no, seq, dealdate, pname, qty,price, sup_amt, vat, remarks," +
                                                "data_created, data_creator, data_updater) VALUES (");

                        sSql = sSql + " '" + GMod.CnvSQLData(_sAppv_no, false) + "'";
                        sSql = sSql + ", " + seq.ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(sDealDate, false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["lsatNm"].ToString(), false) + "'";
                        // Quantity, unit price, supply amount and tax come from double columns
                        // that EtaxCollectDetParsing always fills, so this ToString and
                        // double.Parse round trip always has a value to parse.
                        sSql = sSql + ", " + double.Parse(dr["lsatQty"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["lsatUtprc"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["lsatSplCft"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["lsatTxamt"].ToString()).ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["lsatRmrkCntn"].ToString(), false) + "'";
                        sSql = sSql + ", NOW()";                        
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + " )";
                    }
                    else
                    {
                        lCnt = lCnt + 1;
                        sSql = sSql + " ,(";

                        sSql = sSql + " '" + GMod.CnvSQLData(_sAppv_no, false) + "'";
                        sSql = sSql + ", " + seq.ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(sDealDate, false) + "'";
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["lsatNm"].ToString(), false) + "'";
                        sSql = sSql + ", " + double.Parse(dr["lsatQty"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["lsatUtprc"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["lsatSplCft"].ToString()).ToString();
                        sSql = sSql + ", " + double.Parse(dr["lsatTxamt"].ToString()).ToString();
                        sSql = sSql + ", '" + GMod.CnvSQLData(dr["lsatRmrkCntn"].ToString(), false) + "'";
                        sSql = sSql + ", NOW()";
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
                        sSql = sSql + " )";
                    }                    

                    // A negative result returns before the remaining lines and the master update
                    // run.
                    if (lCnt == lOneCnt)
                    {
                        if (GVar.Db.ExecuteNonQuery(sSql) < 0)    // Insert 성공 혹은 자료 없음
                        {
                            return;
                        }
                        sSql = string.Empty;
                    }
                }

                // The remaining lines are sent without a check of the result, and the master
                // update follows either way.
                if (sSql != string.Empty)
                {
                    GVar.Db.ExecuteNonQuery(sSql);
                }

                // The master update uses only row 0, where EtaxCollectDetParsing placed the
                // document's header values.
                sSql = " UPDATE " + sMainTableName + " SET ";

                // SALE writes the buyer's business status and item into h_biz_status and
                // h_biz_item and the supplier's details into the _add columns. BUY takes
                // h_biz_status and h_biz_item from the supplier and fills the _add columns from
                // the buyer.
                if (_bizMode == BizMode.SALE)
                {
                    sSql = sSql + " h_biz_status = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrBcNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_biz_item = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrItmNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_comp_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrTnmNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_ceo_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrRprsFnm"].ToString(), false) + "'";
                    sSql = sSql + " , h_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrTxprDscmNo"].ToString(), false) + "'";

                    // A branch number of exactly 0 leaves h_sub_comp_sn_add unchanged; an empty
                    // value is still written, as an empty string.
                    if (_dtTable.Rows[0]["splrMpbNo"].ToString() != "0")
                    {
                        sSql = sSql + " , h_sub_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrMpbNo"].ToString(), false) + "'";
                    }

                    sSql = sSql + " , h_addr_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrPfbAdr"].ToString(), false) + "'";
                    sSql = sSql + " , h_biz_status_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrBcNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_biz_item_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["itmNm"].ToString(), false) + "'";

                    // The change reason is written unless it equals the one excluded text, so an
                    // empty reason overwrites h_changereason with an empty string.
                    if (_dtTable.Rows[0]["etxivMdfRsnNm"].ToString() != "해당없음")
                        sSql = sSql + " , h_changereason = '" + GMod.CnvSQLData(_dtTable.Rows[0]["etxivMdfRsnNm"].ToString(), false) + "'";
                }
                
                else if(_bizMode == BizMode.BUY)
                {
                    sSql = sSql + " h_biz_status = '" + GMod.CnvSQLData(_dtTable.Rows[0]["splrBcNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_biz_item = '" + GMod.CnvSQLData(_dtTable.Rows[0]["itmNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_comp_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrTnmNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_ceo_name_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrRprsFnm"].ToString(), false) + "'";
                    sSql = sSql + " , h_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrTxprDscmNo"].ToString(), false) + "'";

                    if (_dtTable.Rows[0]["dmnrMpbNo"].ToString() != "0")
                    {
                        sSql = sSql + " , h_sub_comp_sn_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrMpbNo"].ToString(), false) + "'";
                    }

                    sSql = sSql + " , h_addr_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrPfbAdr"].ToString(), false) + "'";
                    sSql = sSql + " , h_biz_status_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrBcNm"].ToString(), false) + "'";
                    sSql = sSql + " , h_biz_item_add = '" + GMod.CnvSQLData(_dtTable.Rows[0]["dmnrItmNm"].ToString(), false) + "'";


                    if (_dtTable.Rows[0]["etxivMdfRsnNm"].ToString() != "해당없음")
                        sSql = sSql + " , h_changereason = '" + GMod.CnvSQLData(_dtTable.Rows[0]["etxivMdfRsnNm"].ToString(), false) + "'";
                }

                // The update targets every master row with this approval number, whatever its
                // h_tax_type.
                sSql = sSql + " WHERE h_appv_no = '" + GMod.CnvSQLData(_sAppv_no, false) + "'";
                GVar.Db.ExecuteNonQuery(sSql);
            }
        }


        /// <summary>
        /// 디테일 리스트가 정상으로 넘어오지 않을경우 마스타정보로 1건 디테일 등록
        /// </summary>
        /// <param name="_bizMode">매출매입구분</param>
        /// <param name="_sAppv_no">승인번호</param>
        public static void InsertHomeTax_D_Exception(BizMode _bizMode, string _sAppv_no)
        {
            // Creates a single fallback detail line from the master row when an approval number
            // has no detail rows yet. If any detail row exists, or the master row cannot be read,
            // nothing is written.
            string sSql = string.Empty;
            string sTableName = string.Empty;
            string sMainTableName = string.Empty;
            string sWhere = string.Empty;

            // Any mode other than SALE uses the buy tables.
            if (_bizMode == BizMode.SALE)
            {
                sMainTableName = "sale_h_tax_m";
                sTableName = "sale_h_tax_d";
            }
            else
            {
                sMainTableName = "buy_h_tax_m";
                sTableName = "buy_h_tax_d";
            }


            sWhere = "";
            sWhere = string.Format(" h_appv_no = '{0}' ", GMod.CnvSQLData(_sAppv_no, false));

            if (GVar.Db.GetRowCount(sTableName, sWhere, false) > 0)
            {
                return;
            }

            sSql = "SELECT h_writedate, h_pname, h_sup_amt, h_vat, h_tot_amt, h_remarks";
            sSql = sSql + " FROM " + sMainTableName;
            sSql = sSql + " WHERE ";
            sSql = sSql + sWhere;
            
            // Only the first row returned is used if several master rows share the approval
            // number.
            DataTable dt = GVar.Db.GetDataTable(sSql, true, false);

            if (dt == null)
            {
                return;
            }

            if (dt.Rows.Count == 0)
            {
                return;
            }

            // The fallback line gets seq 1 and quantity 1. price takes h_tot_amt while sup_amt and
            // vat take h_sup_amt and h_vat, so a master with supply 10000, tax 1000 and total
            // 11000 gives price 11000, sup_amt 10000 and vat 1000.
            sSql = string.Format($"INSERT INTO  {sTableName} (h_appv_no, seq, dealdate, pname, qty,price, sup_amt, vat, remarks," +
                                    "data_created, data_creator, data_updater) VALUES (");

            sSql = sSql + " '" + GMod.CnvSQLData(_sAppv_no, false) + "'";
            sSql = sSql + ", " + 1.ToString();
            sSql = sSql + ", '" + GMod.CnvSQLData(dt.Rows[0]["h_writedate"].ToString(), false) + "'";
            sSql = sSql + ", '" + GMod.CnvSQLData(dt.Rows[0]["h_pname"].ToString(), false) + "'";
            sSql = sSql + ", " + 1.ToString();
            // double.Parse throws if any of the three amounts is NULL in the master row, because
            // its ToString is empty.
            sSql = sSql + ", " + double.Parse(dt.Rows[0]["h_tot_amt"].ToString()).ToString();
            sSql = sSql + ", " + double.Parse(dt.Rows[0]["h_sup_amt"].ToString()).ToString();
            sSql = sSql + ", " + double.Parse(dt.Rows[0]["h_vat"].ToString()).ToString();
            sSql = sSql + ", ''";
            sSql = sSql + ", NOW()";
            sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
            sSql = sSql + ", " + GVar.LoginUser.UserCode.ToString();
            sSql = sSql + " )";

            GVar.Db.ExecuteNonQuery(sSql);

        }

        /// <summary>
        /// 리스트 테이블 형태만들기(상세)
        /// </summary>
        /// <returns>데이터테이블</returns>
        public static DataTable GetXmlEmptyTableDet()
        {
            // The column set for detail parsing. The first seven columns are per-item values; the
            // rest are header fields that EtaxCollectDetParsing fills only on row 0, with the
            // supplier item name held in itmNm.
            return new DataTable
            {
                Columns =
                {
                    new DataColumn("lsatSplDt"              , typeof(string)),
                    new DataColumn("lsatNm"                 , typeof(string)),
                    new DataColumn("lsatRmrkCntn"           , typeof(string)),
                    new DataColumn("lsatUtprc"              , typeof(double)),
                    new DataColumn("lsatQty"                , typeof(double)),
                    new DataColumn("lsatSplCft"             , typeof(double)),
                    new DataColumn("lsatTxamt"              , typeof(double)),
                    new DataColumn("splrTxprDscmNo"         , typeof(string)),
                    new DataColumn("splrMpbNo"              , typeof(string)),
                    new DataColumn("splrTnmNm"              , typeof(string)),
                    new DataColumn("splrRprsFnm"            , typeof(string)),
                    new DataColumn("splrPfbAdr"             , typeof(string)),
                    new DataColumn("splrBcNm"               , typeof(string)),
                    new DataColumn("itmNm"                  , typeof(string)),
                    new DataColumn("splrMchrgEmlAdr"        , typeof(string)),
                    new DataColumn("dmnrTxprDscmNo"         , typeof(string)),
                    new DataColumn("dmnrMpbNo"              , typeof(string)),
                    new DataColumn("dmnrTnmNm"              , typeof(string)),
                    new DataColumn("dmnrRprsFnm"            , typeof(string)),
                    new DataColumn("dmnrPfbAdr"             , typeof(string)),
                    new DataColumn("dmnrBcNm"               , typeof(string)),
                    new DataColumn("dmnrItmNm"              , typeof(string)),
                    new DataColumn("dmnrMchrgEmlAdr"        , typeof(string)),
                    new DataColumn("etxivMdfRsnNm"          , typeof(string)),
                }
            };
        }

        #region [국세청 홈텍스Module]
        /// <summary>
        /// 국세청 홈텍스 파일 생성하기
        /// </summary>
        /// <param name="_iType">업무구분[로그인,리스트,디테일]</param>
        /// <param name="_sResMsg">XML파일</param>
        /// <param name="_sXmlPath">파일명</param>
        /// <returns>파일명</returns>
        private static bool CreateResponseXml(int _iType, string _sResMsg, out string _sXmlPath)
        {
            // Saves a response body to a path of the form
            // base\HomeTax\ResponseXml\yyyy-MM-dd\yyyyMMdd_HHmmss plus a suffix chosen by type: 0
            // for session, 1 for list, 2 for detail. It returns true with the path only if the
            // write succeeds and the file exists afterwards. Write errors return false with an
            // empty path.
            string sPath = string.Empty;
            string sFilename = string.Empty;
            _sXmlPath = string.Empty;

            // Directory creation runs outside the try, so anything it throws reaches the caller's
            // catch instead of turning into a false result.
            ZalneVia.FileDir.CreateDirectoryIfNotExist(m_XmlFilePath);
            // The folder name uses DateTime.Today and the file name uses DateTime.Now, read at
            // separate moments.
            sPath = m_XmlFilePath + "\\" + DateTime.Today.ToString("yyyy-MM-dd");
            ZalneVia.FileDir.CreateDirectoryIfNotExist(sPath);

            // A type other than 0, 1 or 2 leaves the suffix empty, so the file gets no .xml
            // extension.
            switch (_iType)
            {
                case 0:
                    sFilename = "_CheckSession_R.xml";
                    break;
                case 1:
                    sFilename = "_CollectMain_R.xml";
                    break;
                case 2:
                    sFilename = "_CollectDet_R.xml";
                    break;                
                default:
                    break;
            }

            try
            {
                // The name has one-second resolution and WriteAllText overwrites, so two saves of
                // the same type within one second share one file, and the later content replaces
                // the earlier.
                sPath = sPath + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + sFilename;
                // The body is written as UTF-8 text. Callers then reload it from this file with
                // XmlDocument.Load.
                System.IO.File.WriteAllText(sPath, _sResMsg, Encoding.GetEncoding("utf-8"));

                if (!System.IO.File.Exists(sPath))
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }
            _sXmlPath = sPath;
            return true;
        }

        /// <summary>
        /// 로컬파일 삭제
        /// </summary>
        /// <param name="_sFullName">파일경로</param>
        public static void DelLocalXml(string _sFullName)
        {
            // Deletes the file when it exists and does nothing otherwise. IO errors such as a
            // locked file are not caught and reach the caller.
            if (System.IO.File.Exists(_sFullName))
            {
                System.IO.FileInfo theDirectoryInfo = new System.IO.FileInfo(_sFullName);
                theDirectoryInfo.Delete();
            }
        }

        /// <summary>
        /// 리퀘스트생성
        /// </summary>
        /// <param name="_sUrl">URL</param>
        /// <returns>웹리퀘스트</returns>
        private static HttpWebRequest createHttpWebRequestWithCookie(string _sUrl)
        {
            // Builds a POST carrying the saved HomeTaxCookies as a raw Cookie header. Session
            // state therefore comes only from settings: no CookieContainer is set, so cookies the
            // response returns are not kept.
            HttpWebRequest webRequest = null;
            string sCockies = Fenvonix.Properties.Settings.Default.HomeTaxCookies;

            webRequest = (HttpWebRequest)WebRequest.Create(_sUrl);
            // Only Chrome mode sets a User-Agent; in the other mode the property is left unset.
            if (Fenvonix.Properties.Settings.Default.IsHomeTax_Chrome) webRequest.UserAgent = "Chrome/15.0.874.106";
            // Every body sent through here is XML, including the list and detail bodies built by
            // the setting methods.
            webRequest.ContentType = "text/xml; encoding='utf-8'";
            webRequest.Headers.Add("Cookie", sCockies);
            webRequest.Method = "POST";

            return webRequest;
        }

        /// <summary>
        /// 리퀘스트 생성
        /// </summary>
        /// <param name="_sUrl">URL</param>
        /// <returns>웹리퀘스트</returns>
        private static HttpWebRequest createHttpWebRequest(string _sUrl)
        {
            // The cookie-free variant, used only for the registration lookup in CheckCrnYn.
            HttpWebRequest webRequest = null;
            webRequest = (HttpWebRequest)WebRequest.Create(_sUrl);
            webRequest.ContentType = "text/xml; encoding='utf-8'";
            webRequest.Method = "POST";

            return webRequest;
        }

        /// <summary>
        /// 리퀘스트 스트림에 데이터 쓰기
        /// </summary>
        /// <param name="request">웹리퀘스트</param>
        /// <param name="contents">데이터</param>
        private static void setContentStream(HttpWebRequest request, byte[] contents)
        {
            // ContentLength must be set before GetRequestStream, and HttpWebRequest then expects
            // exactly that many bytes. Closing the stream here completes the body, so GetResponse
            // can be called next.
            request.ContentLength = contents.Length;
            System.IO.Stream stream = request.GetRequestStream();
            stream.Write(contents, 0, contents.Length);
            stream.Close();
        }
        #endregion

        #endregion

        #region [ERP DB Module]

        /// <summary>
        /// 거래처 매핑
        /// </summary>
        /// <param name="_iCcode">거래치코드</param>
        /// <param name="_sCustName">거래처명</param>
        /// <param name="_sCompSn">사업자번호</param>
        /// <returns>성공여부</returns>
        public static bool InsertHotaxCustMapping(int _iCcode, string _sCustName, string _sCompSn)
        {
            // Adds one mapping row of code, name and number to customers_h_sync2. It returns false
            // when the execute call reports a negative result, and true otherwise.
            string sSql = string.Empty;
            sSql = "INSERT INTO customers_h_sync2";
            sSql = sSql + " (ccode, custname, comp_sn)";
            sSql = sSql + string.Format(" VALUE ({0}, '{1}', '{2}')", _iCcode, GMod.CnvSQLData(_sCustName, false), GMod.CnvSQLData(_sCompSn, false));

            if (GVar.Db.ExecuteNonQuerySilent(sSql) < 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 품목 매핑
        /// </summary>
        /// <param name="_iPcode">제품코드</param>
        /// <param name="_sProdName">제품명</param>
        /// <returns>성공여부</returns>
        public static bool InsertHotaxProdMapping(int _iPcode, string _sProdName)
        {
            // Adds one pair of product code and name to product_h_sync; a negative execute result
            // returns false.
            string sSql = string.Empty;
            sSql = "INSERT INTO `product_h_sync` (`pcode`, `pname`) VALUES (";
            sSql = sSql + _iPcode.ToString();
            sSql = sSql + " ,'" + GMod.CnvSQLData(_sProdName, false) + "'";
            sSql = sSql + ")";

            if (GVar.Db.ExecuteNonQuerySilent(sSql) < 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        // 공공데이터 API를 사용한 법정공휴일 조회 함수
        // 파라미터: 연도(sYear), 월(sMonth), 공휴일 리스트를 담을 DataTable(dtOut)
        // 반환: 성공 여부(bool)
        public static bool CheckHoliday_API(string sYear, string sMonth, DataTable dtOut, out string sMsg)
        {
            // Queries the public holiday service for one year and month. For each item flagged
            // isHoliday Y with an eight-character locdate, it appends a row to dtOut with the date
            // as yyyy-MM-dd in except_date and the dateName text in remarks. dtOut must already
            // have those two columns and is not cleared, so rows accumulate across calls, and rows
            // added before a failure stay in it.
            bool result = true;
            sMsg = "";

            try
            {
                // 보안 프로토콜 적용
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)(48 | 0xC0 | 0x300 | 0xC00 | 0x3000);

                // 공공데이터포털에서 발급받은 인증키를 입력하세요
                string serviceKey = "YOUR_DATA_GO_KR_SERVICE_KEY";

                // Year and month go into the query string as given, with no padding or validation.
                var request = (HttpWebRequest)WebRequest.Create(
                    $"http://apis.data.go.kr/B090041/openapi/service/SpcdeInfoService/getRestDeInfo?ServiceKey={serviceKey}" +
                    $"&solYear={sYear}&solMonth={sMonth}");

                request.Method = "GET";
                // A GET sends no body, so this ContentType does not affect the request; the
                // response is parsed as XML.
                request.ContentType = "application/json";

                string responseText = string.Empty;
                using (var httpResponse = (HttpWebResponse)request.GetResponse())
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        responseText = streamReader.ReadToEnd();

                        // XML 파싱
                        var xdoc = new XmlDocument();
                        xdoc.LoadXml(responseText);

                        // //item matches item elements at any depth. Items without isHoliday are
                        // skipped, because the null-conditional read yields null, which is not
                        // equal to Y.
                        foreach (XmlNode item in xdoc.SelectNodes("//item"))
                        {
                            var isHoliday = item.SelectSingleNode("isHoliday")?.InnerText;
                            if (isHoliday == "Y")
                            {
                                var locdate = item.SelectSingleNode("locdate")?.InnerText; // "20250101"
                                // The length test guards the two Insert calls. After a dash goes
                                // in at index 4, the second lands at index 7, which turns yyyyMMdd
                                // into yyyy-MM-dd.
                                if (!string.IsNullOrEmpty(locdate) && locdate.Length == 8)
                                {
                                    var dtOne = locdate.Insert(4, "-").Insert(7, "-");        // "2025-01-01"
                                    var dr = dtOut.NewRow();
                                    dr["except_date"] = dtOne;
                                    // A missing dateName stores null in remarks.
                                    dr["remarks"] = item.SelectSingleNode("dateName")?.InnerText;
                                    dtOut.Rows.Add(dr);
                                }
                            }
                        }
                    }
                    else
                    {
                        sMsg = "";
                        // An OK status with no holiday items is still a success; only a non-OK
                        // status or an exception returns false.
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                sMsg = ex.Message.ToString();
            }
            return result;
        }

        #region [Member 변수]

        /// <summary>
        /// The root for saved responses; CreateResponseXml adds a folder for each day beneath it.
        /// </summary>
        private static string m_XmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\HomeTax\\ResponseXml";


        // 국세청 홈텍스 URL

        // CRN Request
        private static readonly string GetCrnUrl = "https://teht.hometax.go.kr/wqAction.do?actionId=ATTABZAA001R08&screenId=UTEABAAA13&popupYn=false&realScreenId=" ;
        /// <summary>
        /// The lookup body, with a {CRN} slot that CheckCrnYn fills through Replace. The field
        /// itself is never reassigned.
        /// </summary>
        private static string xmlCrnRaw = "<map id=\"ATTABZAA001R08\"><pubcUserNo/><mobYn>N</mobYn><inqrTrgtClCd>1</inqrTrgtClCd><txprDscmNo>{CRN}</txprDscmNo><dongCode>15</dongCode><psbSearch>Y</psbSearch><map id=\"userReqInfoVO\"/></map>";

        // 로그인 체크
        private static readonly string ChkSessionUrl = "https://www.hometax.go.kr/permission.do?screenId=index";
        /// <summary>
        /// The fixed body sent by CheckSessionYn.
        /// </summary>
        private static string xmlSessionRaw = "<map id=\"postParam\"><popupYn>false</popupYn></map>";

        // 일별
        private static readonly string CollectDayUrl = "https://teet.hometax.go.kr/wqAction.do?actionId=ATEETBDA001R01&screenId=UTEETBDA01&popupYn=false&realScreenId=";
        /// <summary>
        /// The day list body, rebuilt by EtaxParamSetting before each day request and read right
        /// after by the sender.
        /// </summary>
        private static string xmlCollectDayRaw = string.Empty;
        
        // 월별
        private static readonly string CollectMonthUrl = "https://teet.hometax.go.kr/wqAction.do?actionId=ATEETBDA001R01&screenId=UTEETBDA03&popupYn=false&realScreenId=";
        /// <summary>
        /// The month list body; EtaxParamSetting rebuilds it before each month request.
        /// </summary>
        private static string xmlCollectMonthRaw = string.Empty;
        

        // 상세
        private static readonly string CollectDetUrl = "https://teet.hometax.go.kr/wqAction.do?actionId=ATEETBDA001R02&screenId=UTEETBDA38&popupYn=false&realScreenId=";
        /// <summary>
        /// The detail body, rebuilt by EtaxDetParamSetting for each approval number.
        /// </summary>
        private static string xmlCollectDetRaw = string.Empty;

        /// <summary>
        /// A public switch, read in this class only by CheckCrnYn_API; setting it false makes that
        /// method accept every number without a request.
        /// </summary>
        public static bool m_bCheckCrnYn = true;
        #endregion

        /// <summary>
        /// The progress callback signature used with the window's Dispatcher.Invoke in
        /// InsertHomeTax_M, which always passes an empty string.
        /// </summary>
        public delegate void DgMsgEvtSend(string strMsg);
    }
}
