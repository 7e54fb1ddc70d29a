/*
 * Logs a user into an electronic tax-invoice web service, keeps that login in static fields,
 * checks invoice DataTables, and issues invoices as SOAP XML posted over HTTP. The static
 * constructor picks the server hosts. A successful OPNET_Init then fills the user ID, business
 * number, certificate password and expiry, and server-side business ID that later calls read, so
 * it must run before validation, publishing or commands. Publishing runs validation, a server
 * maintenance check and point checks, then writes the XML to disk, posts it synchronously, parses
 * the reply, deducts points and logs PC details. Several MySQL databases are queried directly for
 * members, server time, past invoices and mail settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Xml;

using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using MjWpfForms.PhpBridge;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// Every member is static, so the process holds one login session at a time: OPNET_Init
    /// replaces it, IDinit clears it, and the validators and senders below read it.
    /// </summary>
    public static class ModETax_OpenNet
    {
        /// <summary>
        /// Set by the static constructor from the test-server setting, after which the host may be
        /// replaced from the server list. User and password hold encrypted text; each connection to
        /// this host decrypts them with Crypto.DecryptAES128 and GVar.CRYPT_KEY just before OpenDB.
        /// </summary>
        public static string EBILL_DB_HOST = "";
        public static string EBILL_DB_USER = "";
        public static string EBILL_DB_PWD = "";
        /// <summary>
        /// Encrypted database name used by every connection to EBILL_DB_HOST, including the ones
        /// that use the mail-settings account; it is decrypted the same way as the user and
        /// password.
        /// </summary>
        public static string EBILL_DB_NAME = "E2756AE07AE5F16F2FE95D578D2CEC60";
        public static string EBILL_OLD_DB_NAME = "13A353AB5118F6181E5EB9C42CDA5083";
        /// <summary>
        /// Base address ending in a slash. Requests append a service name to it, "DocumentService"
        /// for issuing and "CommandService" for commands, and the SOAP header's wsa:To repeats the
        /// same full address.
        /// </summary>
        private static string ENDPOINT_URL = "";

        /// <summary>
        /// OPNET_Init reads the server's AppVersion value and refuses login when that value is
        /// greater than this one; equal or smaller values pass.
        /// </summary>
        private const int ETAX_VERSION = 1;	// 현재 프로그램의 버전 (서버의 버전과 관계됨)

        // 로긴한 사용자에 대한 로컬에 저장하는 변수(항시 최산정보만 사용가능)
        private static string m_sToDay = "",        // 서버 일자
                              m_sToDayTime = "",    // 서버 일시(yyyymmddhhmmss)
                              m_sUserID = "",
                              m_sUserPWD = "",
                              m_sCertifiNo = "",
                              m_sCertifiDate = "",
                              m_sAppcode = "",
                              m_sSaUpNo = "",
                              m_nBizID = "",
                              m_sMyComName = "",
                              m_sMyIP = "",
                              m_sMyMAC = "",
                              m_NowDttm_Temp = "";

        /// <summary>
        /// Replaced as a whole by splitting the comma-separated price reply in OPNET_Init, so its
        /// length follows the server reply. Index 0 is the per-invoice point price and also the
        /// minimum total points needed to issue; index 1 is the points needed to send one SMS.
        /// </summary>
        private static string[]
            m_sPrice = new string[4];   // 전자세금계산서 요금안내

        /// <summary>
        /// Plan expiry as yyyy-MM-dd text. The fixed sentinel compared in the checks below means no
        /// flat-rate plan and skips every expiry branch; any other value is read with ParseExact,
        /// so it must match that format exactly.
        /// </summary>
        public static string
            m_sExprieDate = "";         // 1년 정액 만기일자

        /// <summary>
        /// m_lCurTotalPoint is compared with the invoice price before issuing, and after a
        /// successful issue it is overwritten with the balance returned by the point deduction.
        /// </summary>
        public static long
            m_lCurSmsPoint = 0,         // 잔여 SMS포인트
            m_lCurTotalPoint = 0;       // 통합포인트


        /// <summary>
        /// Two-digit sequence appended to each generated invoice code. OPNET_Init resets it to 0,
        /// and OPNET_GetEBillPubCode steps it through 1..99 and wraps back to 1.
        /// </summary>
        private static long m_nBillPubCodeCnt = 0,      // 전자세금계산서 증가번호
                            m_MaxPubCodeSeq = 99;

        /// <summary>
        /// Folder beside the executable where request and response XML are written; each sender
        /// creates it when missing and names its files with a yyyyMMdd_HHmmss stamp.
        /// </summary>
        private static string m_XmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\전자세금계산서_XML";

        // 전자세금용 SMTP (2014-03-11)
        public static string EBILL_SMTP_DB_USER = "72ECA648F5F267F2BDD6B6C8BF0DA56A";
        /// <summary>
        /// Encrypted account used instead of EBILL_DB_USER/EBILL_DB_PWD when reading and updating
        /// the mail settings in the members table.
        /// </summary>
        public static string EBILL_SMTP_DB_PWD = "C66DF10625547365372EFF6C7CED636F";
        /// <summary>
        /// Encrypted passphrase. After Crypto.DecryptAES128 it is sent as the key for MySQL
        /// AES_ENCRYPT when mail_user_pass is saved and for AES_DECRYPT when it is read back.
        /// </summary>
        private static string KEY = "92E9868F4159AC740CDF4C24579CB3D4";

        // 웹서버 호스트 (2014-03-11)
        private static string MJ_WEB_DB_HOST = "203.0.113.10";
        /// <summary>
        /// MJ_WEB_DB_HOST (used by the member check) and SOAP_HOST (used in the SOAP ReplyTo) start
        /// from built-in defaults, which the static constructor replaces when the server list has a
        /// non-empty host.
        /// </summary>
        private static string SOAP_HOST = "203.0.113.20";


        /// <summary>
        /// Runs once, before the first use of any member. It picks test or production host and
        /// credentials, lets the named server-list entry override the host, and only then builds
        /// ENDPOINT_URL, so the web-service address follows the final host.
        /// </summary>
        static ModETax_OpenNet()
        {
            Modules.ServerInfo serverInfo = null;
            // Only the exact PC-config string "1" selects the test server; any other value,
            // including the default "0", selects production.
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                serverInfo = GVar.ServerData.GetServerByName("전자세금계산서_테스트");
                EBILL_DB_HOST = "203.0.113.30";
                EBILL_DB_USER = "A53D37A6C10A5A4C6C5A0A42503C7451";
                EBILL_DB_PWD = "C6F763C62B2E1DB0AAED5138F5D7B2D3";
            }
            else
            {
                serverInfo = GVar.ServerData.GetServerByName("전자세금계산서");
                EBILL_DB_HOST = "203.0.113.40";
                EBILL_DB_USER = "E87012C10FEC169644888F2FB00B1E5F";
                EBILL_DB_PWD = "C3DBA98636C8BDA7689792014C0D497F";
            }

            // A missing entry or an empty host keeps the built-in address chosen just above.
            if (serverInfo != null && !string.IsNullOrEmpty(serverInfo.host))
                EBILL_DB_HOST = serverInfo.host;

            // Built after the override, so web-service calls and direct database calls reach the
            // same host; port 7000 and the axis2 path are fixed.
            ENDPOINT_URL = "http://" + EBILL_DB_HOST + ":7000/axis2/services/";

            // The same variable is reused for each server-list lookup, and each result replaces
            // only its own host, and only when that host is non-empty.
            serverInfo = GVar.ServerData.GetServerByName("엠제이소프트_웹_로그인");
            if (serverInfo != null && !string.IsNullOrEmpty(serverInfo.host))
                MJ_WEB_DB_HOST = serverInfo.host;

            serverInfo = GVar.ServerData.GetServerByName("SOAP");
            if (serverInfo != null && !string.IsNullOrEmpty(serverInfo.host))
                SOAP_HOST = serverInfo.host;
        }










        //-------------------------------------------------------------------------------------------
        // 전자세금계산서 시스템 기본적인 기능(로긴, 초기화, 종료 등)
        //-------------------------------------------------------------------------------------------

        ///<summary>OpenEt에 로그인되었는지 확인후 로그인폼 실행</summary>
        ///<param name="_win">전자세금계산서 인수증/수신확인 호출할때 3번째 파라미터에 사용할 윈도우폼</param>
        ///<param name="bReLogin">[인수증/수신확인 받기]에서 자료가 없습니다. 재로그인 했을때만 사용</param>
        public static bool OPNET_LogIn(Window _win, bool bReLogin = false)
        {
            // Runs at most twice. A cached ID from an earlier day is cleared and the loop
            // continues; on the second pass the now-empty ID falls through to break and on to the
            // login window.
            while (true)
            {
                if ((m_sUserID != "") && (m_sUserID != null) && (!bReLogin))
                {
                    // ConfigDB stores the yyyy-MM-dd of the last successful login, so a session is
                    // reused only on the same calendar day; a session opened yesterday shows the
                    // window again today. Only m_sUserID is cleared here, and the other session
                    // fields stay until the next init overwrites them.
                    if (
                        GVar.ConfigDB.GetValue("OPNET로그인일자", "" , true)
                        != DateTime.Now.ToString("yyyy-MM-dd"))
                    {
                        m_sUserID = "";
                        continue;
                    }
                    // Same-day session with a non-empty ID: no window is shown and the stored
                    // session is used as it is.
                    return true;
                }
                break;
            }


            // Fresh login. The window is shown, and the login date is written only after it
            // returns true, so a cancelled window leaves the previous date in place.
            if(bReLogin == false)
            {
                if (priv_ShowLoginForm(_win, false) == false)
                    return false;

                GVar.ConfigDB.SetValue("OPNET로그인일자",DateTime.Now.ToString("yyyy-MM-dd"));
            }
            else
            {
                //2015-01-14 기존 자료 보관
                string sUserID = m_sUserID;
                string sUserPWD = m_sUserPWD;
                string sSaUpNo = m_sSaUpNo;
                string nBizID = m_nBizID;
                string sCertifiNo, sCertifiDate;
                sCertifiNo = m_sCertifiNo;
                sCertifiDate = m_sCertifiDate;

                // The copies above are needed because priv_ShowLoginForm blanks the ID and
                // password before the window opens. On cancel all six session values are put back,
                // so the earlier session stays usable.
                if (priv_ShowLoginForm(_win, false) == false)
                {
                    //2015-01-14 원래 자료로 환원
                    m_sUserID = sUserID;
                    m_sUserPWD = sUserPWD;
                    m_sSaUpNo = sSaUpNo;
                    m_nBizID = nBizID;
                    m_sCertifiNo = sCertifiNo;
                    m_sCertifiDate = sCertifiDate;

                    return false;
                }
                // A successful re-login refreshes the stored date just as a fresh login does, so
                // the same-day reuse check starts again from today.
                GVar.ConfigDB.SetValue("OPNET로그인일자", DateTime.Now.ToString("yyyy-MM-dd"));
            }

            return true;
        }



        ///<summary>Open .NET 로긴창</summary>
        ///<param name="_win">전자세금계산서 인수증/수신확인 호출할때 3번째 파라미터에 사용할 윈도우폼</param>
        ///<param name="bReLogin">[인수증/수신확인 받기]에서 자료가 없습니다. 재로그인 했을때만 사용</param>
        private static bool priv_ShowLoginForm(Window _win, bool bReLogin = false)
        {
            // 전역변수를 초기화
            m_sUserID = "";
            m_sUserPWD = "";

            // Setting Owner keeps the modal window above the calling window for as long as it is
            // open.
            ETaxV3LoginWindow eTaxV3 = new ETaxV3LoginWindow();
            eTaxV3.Owner = _win;

            bool? dialogResult = eTaxV3.ShowDialog();

            // ShowDialog returns bool?; only an explicit false counts as failure, so a null result
            // is treated as success.
            if (dialogResult == false)
                return false;

            return true;
        }




        ///<summary>전자세금계산서 기능을 호출하는 프로그램에서 OpenNet의 웹서비스의 기능을 초기화</summary>
        public static bool ETAX_V3_Init(string sUserID, string sUserPWD, Window _win)
        {
            //전자세금계산서 서버 로그인
            if(!OPNET_Init(sUserID, sUserPWD, _win))
                return false;

            return true;
        }








        //전자세금계산서 Open.net서비스를 사용하기 위해서 우선적으로 초기화를 시켜줍니다.
        private static bool OPNET_Init(string sUserID, string sUserPWD, Window _win)
        {
            // -1 means the server version could not be read; priv_GetEBillVersion returns it both
            // for a failed connection and for a missing config row.
            int iRet = -1;

            // 전역변수 초기화
            m_sUserID = "";
            m_sUserPWD = "";
            // Everything is cleared before any check. m_sUserID is set again only after the member
            // check passes, and the certificate failures further down clear the ID and password
            // once more.
            m_sSaUpNo = "";
            m_nBizID = "";
            m_sCertifiNo = "";
            m_sCertifiDate = "";


            // 구버전 사용자 여부를 판단
            iRet = priv_GetEBillVersion();
            // Version gate: with ETAX_VERSION 1, a server value of 2 blocks login with the upgrade
            // message, while 1 or 0 continue. A value of -1 blocks with the unknown-version
            // message.
            if (iRet == -1)
            {
                MessageBox.Show("전자계산서 서비스 버전을 알수 없습니다.", "확인");
                return false;
            }
            else if (iRet > ETAX_VERSION)
            {
                MessageBox.Show("전자계산서 서비스가 업데이트 되었습니다.\n\n최신버전으로 업그레이드 하셔야 사용가능합니다.", "확인");
                return false;
            }


            m_sMyComName = GVar.MyPC.MyComputerName;
            m_sMyMAC = GVar.MyPC.MacAddress;
            // The PC name, MAC and address gathered here are written with every issued invoice
            // into tn_eaaa_mjdata. When MyPC returns no external address, GetPublicIP asks the
            // database server how it sees this connection.
            m_sMyIP = MyPC.GetExternalIPAddress();
            if (m_sMyIP == "" || m_sMyIP == String.Empty)
            {
                m_sMyIP = GetPublicIP();
            }


            // 멤버십 유효성 점검
            if (! priv_CheckMemberID(sUserID, sUserPWD))
            {
                MessageBox.Show("ID 또는 비밀번호가 맞지 않습니다.\n확인후 다시 시도하여 주시기 바랍니다.", "확인");
                return false;
            }
            else
            {
                // 멤버십 정보 저장
                m_sUserID = sUserID.Trim();
                // Reached only after the member table matched both values. The ID is trimmed
                // before it is stored, but the password is kept as typed. OPNET_Command sends
                // m_sUserID, so this must happen before the certificate query below.
                m_sUserPWD = sUserPWD;
            }


            // 요금정보 가져오기
            string sResponse;
            // The reply is expected as comma-separated values. A false result stops init with the
            // ID and password already stored.
            if (PhpBridgeDialog.GetPrice(_win, m_sUserID, 1, out sResponse) == false)
            {
                MessageBox.Show("전자계산서 요금정보를 구할 수 없습니다.", "확인");
                return false;
            }
            else
            {
                // Index 1 of the split is read as the SMS cost when issuing, so the reply needs at
                // least two values; a reply of "100,20" gives price 100 and SMS cost 20.
                m_sPrice = sResponse.Split(',');    // 요금정보 저장
            }



            // 사용자 추가정보 및 공인인증서 가져오기 (사업자번호, 아이디)
            if (priv_GetUserInfo(sUserID) == false)
            {
                // priv_GetUserInfo shows its own message for user-info and clock problems. It
                // fills m_sCertifiNo and m_sSaUpNo, which the certificate command below needs.
                return false;
            }

            // 공인인증서 서버 등록정보(만기일:yyyyMMdd) 필기
            string _sAppnexpireDD = string.Empty;	// 전역으로 처리하게 되면 공인인증서 서비스 종료 여부를 판단할 수 없음.

            // Command 09 sends the business number with m_sUserID and m_sCertifiNo as credentials.
            // It returns the reply's message text, expected to be the certificate expiry as
            // yyyyMMdd. OPNET_Command returns empty only when the reply could not be reloaded; a
            // failure code returns its message text instead.
            _sAppnexpireDD = OPNET_Command(m_sSaUpNo, "09");

            // Empty means no expiry came back. Only the ID and password are cleared, so the
            // business number and certificate fields from priv_GetUserInfo remain until the next
            // init or IDinit.
            if (_sAppnexpireDD == "" || _sAppnexpireDD == String.Empty)
            {
                MessageBox.Show("공인인증서가 등록되지 않았습니다. 먼저 공인인증서를 등록바랍니다.\n\n사업자번호: " + m_sSaUpNo + "\n\n사업자번호 변경은 아래번호로 문의바랍니다.\n\n문의전화(예제회사 고객센터): 1500-0000", "확인");

                m_sUserID = "";
                m_sUserPWD = "";

                return false;
            }

            // Converted from yyyyMMdd to yyyy-MM-dd, the form CheckCertifiDateYn reads later. Text
            // that is not an 8-digit date, such as an error message, makes ParseExact throw
            // FormatException.
            _sAppnexpireDD = DateTime.ParseExact(_sAppnexpireDD, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)
                .ToString("yyyy-MM-dd");

            //만기일자 확인 (2015-05-04)
            //=========================================
            DateTime appnexpireDD = Convert.ToDateTime(_sAppnexpireDD);
            DateTime curDate = DateTime.Now;

            // Days left is fractional because the expiry is midnight while now has a time. An
            // expiry 9 days and 9 hours away gives 9.375, which passes the expiry check but
            // triggers the 10-day warning.
            TimeSpan ts = appnexpireDD - curDate;
            double lnDeaiff = ts.TotalDays;

            // Expiry is read as midnight at the start of that day, so on the expiry day itself the
            // certificate already counts as expired and login stops.
            if (Convert.ToDateTime(_sAppnexpireDD) <= DateTime.Now)
            {
                MessageBox.Show("공인인증서의 유효기간이 지났습니다. 갱신된 공인인증서를 등록바랍니다.\n\n구독료 만료일자: " + Convert.ToDateTime(_sAppnexpireDD).ToString("yyyy-MM-dd") + "\n\n문의전화(예제회사 고객센터): 1500-0000", "확인");

                m_sUserID = "";
                m_sUserPWD = "";

                return false;
            }

            // A warning only: init continues and succeeds. At exactly 10.0 days left the warning
            // still shows.
            if (lnDeaiff <= 10)
            {
                MessageBox.Show("공인인증서의 유효기간이 얼마남지 않았습니다.(만료일자: " + Convert.ToDateTime(_sAppnexpireDD).ToString("yyyy-MM-dd") + ")\n\n공인인증서 갱신후 발행바랍니다.\n\n금일 발행한 전자세금계산서가 있다면,\n갱신전에 반드시 수동으로 [국세청 전송]을 하셔야 정상접수가 됩니다.\n\n문의전화(예제회사 고객센터): 1500-0000", "확인");
            }


            // Stored as yyyy-MM-dd; CheckCertifiDateYn compares it with the clock before each
            // validation and before commands that issue.
            m_sCertifiDate = _sAppnexpireDD;
            // Resetting the counter makes the first invoice code after a login end in 01.
            m_nBillPubCodeCnt = 0;

            return true;
        }



        // 전자세금계산서 Open.net서비스 요청 - 프로그램의 최신버전과 일치여부 확인
        private static int priv_GetEBillVersion()
        {
            string sSql = "";
            int iRet = -1;
            DataTable dt;

            // Opens a new connection to the e-tax database for this one query; every path except
            // success returns -1.
            Database db = new DbMySQL();
            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                db.CloseDB(true);
                return iRet;
            }

            //최신버전 취득
            sSql = "SELECT data1 FROM mj_config";
            // mj_config holds one row per cde key. data1 of the AppVersion row must be integer
            // text, or Int32.Parse throws.
            sSql += "  WHERE cde = 'AppVersion'";

            dt = db.GetDataTable(sSql, true, false);
            // No AppVersion row returns -1, which OPNET_Init reports as an unknown version.
            if (dt.Rows.Count == 0)
            {
                return iRet;
            }

            iRet = Int32.Parse(dt.Rows[0]["data1"].ToString());
            db.CloseDB(true);

            return iRet;
        }




        // SQL 문자열 리터럴에 넣을 값의 특수문자 처리
        private static string priv_SqlEscape(string _sValue)
        {
            // A null value becomes an empty literal, so callers can pass DataRow text or session
            // fields without checking them first.
            if (_sValue == null)
                return "";

            // Backslashes are doubled for MySQL and single quotes are doubled, so ab'c\d becomes
            // ab''c\\d. Callers use it for values placed between single quotes in the SQL text.
            return _sValue.Replace("\\", "\\\\").Replace("'", "''");
        }




        // 전자세금계산서 Open.net서비스 요청 - 멤버십 유효성 검사 (2014-03-11)
        private static bool priv_CheckMemberID(string sUserID, string sUserPWD)
        {
            bool bRet = false;
            string sSql;
            DataTable dt;

            Database db = new DbMySQL();
            bRet = false;

            // Connects to the member host from the server list, with database name, user and
            // password given as encrypted literals decrypted by GVar.CRYPT_KEY. OPNET_Init reports
            // a failed connect the same way as a wrong ID or password.
            if (!db.OpenDB(MJ_WEB_DB_HOST, Crypto.DecryptAES128("723EDE230B7534011758A5E4873A908D", GVar.CRYPT_KEY)
                , Crypto.DecryptAES128("F91D33B6F3B2AF8BF5D7D114FE73118B", GVar.CRYPT_KEY)
                , Crypto.DecryptAES128("936B2B849CFC9AB57B4794CD928B1D0A", GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                db.CloseDB(true);
                return false;
            }


            // Counts rows where both the ID and the password match; nothing about the member is
            // read except this count.
            sSql = "SELECT COUNT(*) as Cnt FROM member";
            sSql += " WHERE Mid = '" + priv_SqlEscape(sUserID) + "'";
            sSql += " AND Mpassword = '" + priv_SqlEscape(sUserPWD) + "'";

            dt = db.GetDataTable(sSql, true, false);
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            // Any positive count passes, so duplicate member rows with the same ID and password
            // still log in.
            if (Int32.Parse(dt.Rows[0]["Cnt"].ToString()) > 0)
            {
                bRet = true;
            }
            else
            {
                bRet = false;
            }

            db.CloseDB(true);

            return bRet;
        }




        // 전자세금계산서 Open.net서비스 요청 - 사용자정보와 공인인증서정보를 취득
        private static bool priv_GetUserInfo(string sID)
        {
            string sSql;
            DateTime web_Date;
            DataTable dt;

            Database db = new DbMySQL();


            // Same e-tax database as the version check. A failed connect returns false without a
            // message, and OPNET_Init then stops without one too.
            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                db.CloseDB(true);
                return false;
            }

            // The LEFT JOIN keeps the member row even when no tn_aaaa row matches companyNum;
            // BUSNID_ID is then NULL and m_nBizID ends up empty. now() returns the database
            // server's clock, not the PC's.
            sSql = "SELECT m.pwd, m.companyNum, now() as sNow, a.BUSNID_ID";
            sSql += " FROM members m";
            sSql += " LEFT JOIN tn_aaaa a ON m.companyNum=a.BUSNID";
            sSql += " WHERE m.userid = '" + priv_SqlEscape(sID) + "'";
            dt = db.GetDataTable(sSql, true, false);
            // Only the first row is used when several members share the user ID.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                web_Date = Convert.ToDateTime(dr["sNow"].ToString());
                DateTime pc_today = DateTime.Now;

                // Both clocks must agree within 10 minutes in either direction: server 10:00 with
                // PC 10:12 fails, while PC 10:09 or 09:51 passes.
                if (Math.Abs((web_Date - pc_today).TotalMinutes) > 10)
                {
                    MessageBox.Show("내컴퓨터 시계가 정확하지 않습니다. 날짜와 시간을 정확히 맞춘후 사용바랍니다.(오차 10분 허용)\n\n내컴퓨터 시각: " + pc_today.ToString("yyyy-MM-dd HH:mm:ss") + "\n서버실제 시각: " + web_Date.ToString("yyyy-MM-dd HH:mm:ss"), "시각확인");
                    db.CloseDB(true);
                    return false;
                }


                // An empty certificate password skips filling the session fields but still returns
                // true, leaving m_sSaUpNo and m_sCertifiNo empty for the certificate command.
                if (dr["pwd"].ToString() != "")
                {
                    m_sCertifiNo = dr["pwd"].ToString();                // 공인인증서의 비밀번호
                    m_sSaUpNo = dr["companyNum"].ToString();            // 공급자 사업자번호
                    m_nBizID = dr["BUSNID_ID"].ToString();              // 전자세금계산서 서버의 ID값tn_aaaa.busnid_id

                    // m_sToDay holds the server date as yyyyMMdd; validators compare invoice write
                    // dates with it.
                    m_sToDay = Convert.ToDateTime(dr["sNow"].ToString()).ToString("yyyyMMdd");	// 서버일자를 동기 저장
                }
            }
            else
            {
                MessageBox.Show("사용자의 추가정보를 가져오지 못했습니다.\n\n확인하여 주십시오!", "확인");
                db.CloseDB(true);
                return false;
            }

            db.CloseDB(true);
            return true;
        }





        // 전자세금계산서 Open.net서비스 요청 - 서버 가동여부 확인
        private static bool priv_GetServiceStop()
        {
            string sSql;
            DateTime dtToDay;
            DataTable dt;

            // Checks a planned-stop window and the daily maintenance window. On success it also
            // records the server time, which callers use as the issue time.
            Database db = new DbMySQL();

            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                db.CloseDB(true);
                return false;
            }

            // The SvcStop row's data1 holds a start~end pair, and data2 holds the message shown
            // during that window.
            sSql = "SELECT data1, data2, now() as sNow FROM mj_config";
            sSql += "  WHERE cde = 'SvcStop'";
            dt = db.GetDataTable(sSql, true, false);

            if (dt.Rows.Count == 0)
            {
                MessageBox.Show("서버서비스 정보를 가져오지 못했습니다!\n\n잠시후 다시 시작하여 주십시오.", "확인");
                db.CloseDB(true);
                return false;
            }

            // 서버 가동상태 점검
            DataRow dr = dt.Rows[0];

            // data1 must contain '~' between two date-time texts that Convert.ToDateTime can read,
            // such as a start and an end on the same night.
            string[] stopCD = dr["data1"].ToString().Split('~');
            dtToDay = Convert.ToDateTime(dr["sNow"]);

            // Both ends are inclusive and are compared with the server's now(), not the PC clock.
            if (dtToDay >= Convert.ToDateTime(stopCD[0]) && dtToDay <= Convert.ToDateTime(stopCD[1]))
            {
                MessageBox.Show(dr["data2"].ToString(), "확인");
                db.CloseDB(true);
                return false;
            }
            else
            {
                // 매일 정기점검 시각
                DateTime dtStopS_D = DateTime.ParseExact("2015-01-01 01:58:00", "yyyy-MM-dd HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture);
                DateTime dtStopE_D = DateTime.ParseExact("2015-01-01 05:00:00", "yyyy-MM-dd HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture);

                // Only the TimeOfDay of the two parsed constants is used, so their date part does
                // not matter. With inclusive ends, 01:58:00 through 05:00:00 block issuing, and
                // 05:00:01 is allowed.
                if (dtToDay.TimeOfDay >= dtStopS_D.TimeOfDay && dtToDay.TimeOfDay <= dtStopE_D.TimeOfDay)
                {
                    MessageBox.Show("매일 새벽 2시부터 5시까지는 서버 정기점검 시간이므로 전자세금계산서 발행이 불가합니다.", "확인");
                    db.CloseDB(true);
                    return false;
                }
            }

            //서버로부터 서버의 일시정보를 취득하여 모듈 공용변수에 담아둠.
            m_sToDayTime = dtToDay.ToString("yyyyMMddHHmmss");

            // m_sToDayTime was set just above as yyyyMMddHHmmss; every false return leaves it as
            // the caller left it.
            db.CloseDB(true);
            return true;
        }
















        //-------------------------------------------------------------------------------------------
        // 전자세금계산서 개별유효성검사
        //-------------------------------------------------------------------------------------------


        public static bool ETAX_Base_Validation(out bool _bPointExprie)
        {
            // _bPointExprie reports whether a flat-rate plan date is set. The plan notices below
            // never block, so the result is false only for certificate, service or date problems.
            _bPointExprie = false;

            //발행시 공인인증서 만기 체크
            if (!CheckCertifiDateYn())
            {
                return false;
            }

            // 서버가동/상태 점검
            m_sToDayTime = string.Empty;            //초기화
            // Runs after the field was blanked, so a value left from an earlier call cannot pass
            // for the current server time.
            if (!priv_GetServiceStop())
            {
                return false;
            }


            // 서버일자/실제 일자 일치 여부 점검
            string toDay = m_sToDayTime;
            // Fallback path: uses the PC clock when no server time was recorded and stores it, so
            // later steps see the same time.
            if (toDay == string.Empty || toDay == "")
            {
                MessageBox.Show("서버시각을 구하지 못했습니다. 내컴퓨터 시간으로 발행진행됩니다.");
                toDay = DateTime.Now.ToString("yyyyMMddHHmmss");
                m_sToDayTime = toDay;
            }
            else if (m_sToDayTime.Substring(0, 8) != DateTime.Today.ToString("yyyyMMdd"))
            {
                // Reached when the server's date (its first 8 characters) differs from the PC's
                // date. The server date is shown for comparison and validation stops.
                string realDate = DateTime.ParseExact(toDay, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)
                    .ToString("yyyy-MM-dd");
                MessageBox.Show("내컴퓨터 일자가 맞지 않습니다. 일자 변경후 다시 시도바랍니다.\n\n내컴퓨터 일자:" + DateTime.Today.ToString("yyyy-MM-dd") + "\n실제 일자:" + realDate, "확인");
                return false;
            }
            // m_sToDay is refreshed from server time here. ETAX_Detail_Validation parses it, so
            // this method must run first.
            m_sToDay = toDay.Substring(0, 8);


            // 정액만기 점검
            if (m_sExprieDate != "1900-01-01")
            {
                // Set for any configured plan date, whether or not the plan has expired.
                _bPointExprie = true;
                DateTime dtToday = DateTime.ParseExact(m_sToDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                DateTime dtExprie = DateTime.ParseExact(m_sExprieDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                // Days from plan expiry to today. Both values are midnight, so TotalDays is whole
                // and its text parses as int: today the 10th with expiry the 3rd gives 7, and
                // expiry the 15th gives -5.
                int exprieGap = int.Parse((dtToday - dtExprie).TotalDays.ToString());
                if (dtToday > dtExprie)
                {
                    // Branch A, more than 7 days past expiry. The notice shows only from 8 to 30
                    // days past, and at most once per day, because the PC config key stores the
                    // date it was last shown.
                    if (exprieGap > 7)     //     A
                    {
                        //3월부터 발행가능한 미리 공지
                        if (exprieGap < 31 && m_sToDay != GVar.ConfigPC.GetValue("포인트1년정액_만기메세지", "19000101").ToString())
                        {
                            MessageBox.Show(string.Format("1년 정액기한이 [{0}] 로 만기되었습니다.", m_sExprieDate) + "\n\n" + "통합포인트가 있을 경우 포인트로 사용가능 하십니다." + "\n\n문의전화 : 1500-0000 (고객센터)", "확인");
                            GVar.ConfigPC.SetValue("포인트1년정액_만기메세지", m_sToDay);
                        }

                    }
                    else //        B
                    {
                        //정액만기 다음부터 7일까지 발행가능하다는 공지
                        if (m_sToDay != GVar.ConfigPC.GetValue("포인트1년정액_만기확인메세지", "19000101").ToString())
                        {
                            // Branch B, 1 to 7 days past expiry: the grace-period notice shows
                            // once per day, keyed by the date stored in the PC config.
                            MessageBox.Show(string.Format("1년 정액기한이 [{0}] 로 만기되었습니다.", m_sExprieDate) + "\n\n" + "만기일 이후 7일간만 정액사용자로 사용가능 합니다." + "\n\n문의전화 : 1500-0000 (고객센터)", "확인");
                            GVar.ConfigPC.SetValue("포인트1년정액_만기확인메세지", m_sToDay);
                        }
                    }
                }
                else if (exprieGap < 0 && exprieGap > -8) //        C        만기 갱신 임박
                {
                    // Branch C, 1 to 7 days before expiry. The expiry day itself (gap 0) and days
                    // further ahead show nothing.
                    if (m_sToDay != GVar.ConfigPC.GetValue("포인트1년정액_남은만기일수", "19000101").ToString())
                    {
                        MessageBox.Show(string.Format("1년 정액 만기일자가 [{0}] 입니다.", m_sExprieDate) + "\n\n"
                                        + string.Format("만기일까지{0}일 남았습니다.", Math.Abs(exprieGap).ToString()) + "\n\n만기일 전에 갱신하시길 바랍니다." + "\n\n문의전화 : 1500-0000 (고객센터)", "확인");
                        GVar.ConfigPC.SetValue("포인트1년정액_남은만기일수", m_sToDay);
                    }

                }

            }


            // All plan notices are informational, so reaching this line returns true.
            return true;
        }



        // 거래일자가 작성일 같은달인지 점검
        // 미래일자 발행 금지

        /// <summary>
        /// 화면에 입력된 자료에 대해서 전자세금계산서 발행 전 발행 가능여부를 체크 
        /// </summary>
        /// <param name="_mDtTable">발행할 세금계산서 자료</param>
        /// <param name="_nMsgRow">검사결과(msg, question, pubyn)를 기록할 행</param>
        public static void ETAX_Detail_Validation(DataTable _mDtTable, DataRow _nMsgRow)
        {
            // Silent counterpart of ETAX_V3_Data_Validation for batch use: results go into
            // _nMsgRow instead of dialogs. The first failure writes msg and returns, warnings set
            // question to 1, 2 or 3, and pubyn is set to 1 only when every check passes.
            string sMsg = string.Empty;
            string sTemp = string.Empty;
            string sTempDate, sDealDate;

            // Header values come from row 0, because every row repeats the header columns; item
            // columns are read per row later. An empty table throws here.
            DataRow dr = _mDtTable.Rows[0];


            //#################################################
            // 유효성 점검 (1) 거래일자
            //#################################################
            DateTime writedate = DateTime.Today;
            // PC setting for deal dates: 0 turns off the per-row deal-date checks below, and the
            // default "1" keeps them.
            int DealYn = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_거래일자rdo", "1"));

            // writedate may arrive as DateTime or as yyyyMMdd text. The type names are compared to
            // pick the conversion, and both branches leave sTempDate as yyyyMMdd.
            if (dr["writedate"].GetType().Name == writedate.GetType().Name)
            {
                writedate = Convert.ToDateTime(dr["writedate"].ToString());
                sTempDate = Convert.ToDateTime(dr["writedate"].ToString()).ToString("yyyyMMdd");
            }
            else
            {
                writedate = DateTime.ParseExact(dr["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                sTempDate = dr["writedate"].ToString();
            }

            // m_sToDay must already hold the server date from ETAX_Base_Validation or OPNET_Init;
            // ParseExact throws on an empty value.
            DateTime toDay = DateTime.ParseExact(m_sToDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            DateTime dealDate = DateTime.ParseExact(sTempDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            // The message shows the server date, not the write date, as the latest date allowed.
            if (dealDate > toDay)
            {
                sTemp = "미래일자로 발행은 불가능합니다.작성일자를 확인바랍니다.[작성일자:" + toDay.ToString("yyyy-MM-dd") + "]";
                _nMsgRow["msg"] = sTemp;
                return;
            }

            

            // A different month only raises a question. With server date the 11th and write date
            // last month, question is 1; on the 10th or earlier there is no question; two or more
            // months back gives 2.
            if (sTempDate.Substring(0, 6) != m_sToDay.Substring(0, 6))
            {
                if (dealDate.ToString("yyyyMM") == toDay.AddMonths(-1).ToString("yyyyMM"))
                {
                    if (toDay.Day > 10)
                        _nMsgRow["question"] = 1;
                }
                else
                {
                    _nMsgRow["question"] = 2;
                }
            }

            //#################################################
            // 유효성 점검 (2) 공급자 사업자번호
            //#################################################
            if (dr["o_comp_sn"].ToString() == "")
            {
                sTemp = "공급자의 사업자 등록번호가 입력되지 않았습니다.";
                _nMsgRow["msg"] = sTemp;
                return;
            }

            // Format check by DataVerify. The supplier must have a business number, so there is no
            // resident-number branch here.
            if (!DataVerify.IsValidSaUpNumb(dr["o_comp_sn"].ToString(), false))
            {
                sTemp = string.Format("공급자의 사업자등록번호({0})가 올바른 형식이 아니기 때문에\n\n전자계산서를 발행 할 수 없습니다.",
                                        dr["o_comp_sn"].ToString()) + "\n\n먼저 [기초등록-사업장관리]에서 사업자등록번호를 입력 후 다시 시도바랍니다.";
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (dr["o_sub_comp_sn"].ToString() != "")
            {
                // A sub-workplace number must be exactly 4 digits, such as 0001; empty means none.
                if (!GMod.IsValidateNumber(dr["o_sub_comp_sn"].ToString()) || dr["o_sub_comp_sn"].ToString().Length != 4)
                {
                    sTemp = "공급자 종사업장번호 형식이 잘못되었습니다. 숫자4자리만 허용됩니다." + "\n[종사업장번호: " + dr["o_sub_comp_sn"].ToString() + "]";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }

            //#################################################
            // 유효성 점검 (3) 공급자 텍스트 자료
            //#################################################
            // Open.net 서비스가 시스템에 맞게 수정할 수 없기 때문에 입력제한을 둔다.(특수문자 치환, 글자수 제한)
            if (!IsValidateText_Mutil(dr["o_comp_name"].ToString(), "공급자 상호", 70, out sTemp))
            {
                // IsValidateText_Mutil never prompts. It swaps angle brackets and & in a local
                // copy, checks the length, and writes a message into sTemp only on failure, so the
                // row value itself is not changed.
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["o_ceo_name"].ToString(), "공급자 대표자명", 30,out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["o_addr"].ToString(), "공급자 주소", 150, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["o_biz_status"].ToString(), "공급자 업태", 80, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["o_biz_item"].ToString(), "공급자 업종", 80, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["o_tax_charge_name"].ToString(), "공급자 담당자명", 30, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["o_tax_charge_hpno"].ToString(), "공급자 전화번호", 20, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (dr["o_tax_charge_email"].ToString() != "")
            {
                // Email is optional; when present it needs a valid format and a length of at most
                // 50.
                if (!ZalneVia.DataVerify.IsValidEmail(dr["o_tax_charge_email"].ToString()))
                {
                    sTemp = "공급자 이메일이 형식에 맞지 않습니다." + "\n[입력된 e메일: " + dr["o_tax_charge_email"].ToString() + "]";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (!IsValidateText_Mutil(dr["o_tax_charge_email"].ToString(), "공급자 e메일", 50, out sTemp))
                {
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }


            //#################################################
            // 유효성 점검 (3) 공급받는자 사업자번호
            //#################################################
            if (dr["c_comp_sn"].ToString() == "")
            {
                sTemp = "공급받는자의 사업자 등록번호가 입력되지 않았습니다.";
                _nMsgRow["msg"] = sTemp;
                return;
            }


            bool bRet = true;

            // Length decides the kind: 10 characters go to the business-number check, 13 to the
            // resident-number check, and anything else fails. "123-45-67890" with hyphens is 12
            // characters and fails.
            switch (dr["c_comp_sn"].ToString().Length)
            {
                case 10:
                    if (!DataVerify.IsValidSaUpNumb(dr["c_comp_sn"].ToString()))
                    {
                        sTemp = "공급받는자의 사업자등록번호(" + dr["c_comp_sn"].ToString() + ")가 올바른 형식이 아니기 때문에\n전자계산서를 발행 할 수 없습니다."
                                + "\n먼저 [기초등록-거래처등록관리]에서 사업자등록번호를 입력 후 다시 시도바랍니다.";
                        bRet = false;
                    }
                    break;

                case 13:
                    if (!DataVerify.IsValidJuMinNumb(dr["c_comp_sn"].ToString()))
                    {
                        sTemp = "공급받는자의 주민등록번호(" + dr["c_comp_sn"].ToString() + ")가 올바른 형식이 아니기 때문에\n 전자계산서를 발행 할 수 없습니다."
                               + "\n 먼저 [기초등록-거래처등록관리]에서 주민등록번호를 입력 후 다시 시도바랍니다.";
                        bRet = false;
                    }
                    break;


                default:
                    sTemp = string.Format("공급받는자의 사업자등록번호(개인=주민등록번호)({0})가 올바른 형식이 아닙니다.", dr["c_comp_sn"].ToString());
                    bRet = false;
                    break;
            }

            // bRet carries the switch result, so one exit writes whichever message the matching
            // case built.
            if (!bRet)
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }



            // 폐업자 유무 확인
            if (GVar.ConfigDB.GetValue("전자세금계산서_폐업자유무확인", false.ToString(), true) == true.ToString())
            {
                // The closure lookup runs only when the ConfigDB flag equals the text of true, and
                // each lookup waits half a second first.
                System.Threading.Thread.Sleep(500);
                sTemp = "";

                // Only numbers of at most 10 characters after hyphen removal are looked up, so
                // 13-digit resident numbers skip this check.
                if (dr["c_comp_sn"].ToString().Replace("-", "").Length <= 10 && !GetCrnRequest.CheckCrnYn_API(dr["c_comp_sn"].ToString(), out sTemp))
                {
                    // A reply text containing "400" is treated as a lookup failure the user may
                    // choose to continue past; any other false result blocks with the returned
                    // status text.
                    if(sTemp.Contains("400"))
                    {
                        if (MessageBox.Show("국세청 서버문제로 폐업유무 확인이 실패하였습니다. 계속 진행하시겠습니까?","폐업유무 확인 실패",MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            sTemp = "공급받는자(" + dr["c_comp_sn"].ToString() + ") 사업장상태: " + sTemp;
                            _nMsgRow["msg"] = sTemp;
                            return;
                        }else
                        {
                            // Choosing to continue sets GetCrnRequest.m_bCheckCrnYn to false.
                            GetCrnRequest.m_bCheckCrnYn = false;
                        }
                    }
                    else
                    {
                        sTemp = "공급받는자(" + dr["c_comp_sn"].ToString() + ") 사업장상태: " + sTemp;
                        _nMsgRow["msg"] = sTemp;
                        return;
                    }
                }
            }



            // (3-1) 종사업장번호 점검
            if (dr["c_sub_comp"].ToString() != "")
            {
                // Same 4-digit rule as the supplier's sub-workplace number.
                if (!GMod.IsValidateNumber(dr["c_sub_comp"].ToString()) || dr["c_sub_comp"].ToString().Length != 4)
                {
                    sTemp = "공급받는자 종사업장번호 형식이 잘못되었습니다. 숫자4자리만 허용됩니다." + "\n[종사업장번호: " + dr["c_sub_comp"].ToString() + "]";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }

            //#################################################
            // 유효성 점검 (4) 공급받는자 텍스트 자료
            //#################################################
            // Open.net 서비스가 시스템에 맞게 수정할 수 없기 때문에 입력제한을 둔다.(특수문자 치환, 글자수 제한)
            if (!IsValidateText_Mutil(dr["c_comp_name"].ToString(), "공급받는자 상호", 70, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_ceo_name"].ToString(), "공급받는자 대표자명", 30, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_addr"].ToString(), "공급받는자 주소", 150, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_biz_status"].ToString(), "공급받는자 업태", 80, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_biz_item"].ToString(), "공급받는자 업종", 80, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_tax_charge_name"].ToString(), "공급받는자 주담당자명", 30, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_tax_charge_hpno"].ToString(), "공급받는자 주담당 전화번호", 20, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_tax_charge_name2"].ToString(), "공급받는자 부담당자명", 30, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (!IsValidateText_Mutil(dr["c_tax_charge_hpno2"].ToString(), "공급받는자 부담당 전화번호", 20, out sTemp))
            {
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (dr["c_tax_charge_email"].ToString() != "")
            {
                // Primary and secondary buyer emails follow the supplier rule: optional, valid
                // format, and at most 50 in length.
                if (!ZalneVia.DataVerify.IsValidEmail(dr["c_tax_charge_email"].ToString()))
                {
                    sTemp = "공급받는자의 주담당 이메일이 형식에 맞지 않습니다." + "\n[입력된 e메일: " + dr["c_tax_charge_email"].ToString() + "]";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (!IsValidateText_Mutil(dr["c_tax_charge_email"].ToString(), "공급자받는자 주담당 e메일", 50, out sTemp))
                {
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }
            if (dr["c_tax_charge_email2"].ToString() != "")
            {
                if (!ZalneVia.DataVerify.IsValidEmail(dr["c_tax_charge_email2"].ToString()))
                {
                    sTemp = "공급받는자의 부담당 이메일이 형식에 맞지 않습니다." + "\n[입력된 e메일: " + dr["c_tax_charge_email2"].ToString() + "]";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (!IsValidateText_Mutil(dr["c_tax_charge_email2"].ToString(), "공급자받는자 부담당 e메일", 50, out sTemp))
                {
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }

            //#################################################
            // 유효성 점검 (5) 전체 자료
            //#################################################
            // 공급가액, 세액 합산 점검
            double _sum1 = double.Parse(dr["sup_amt_sum"].ToString());
            double _sum2 = double.Parse(dr["vat_sum"].ToString());

            // A zero grand total is accepted only for amendment reason 01. Supply 1000 with tax
            // -1000 also sums to 0 and is stopped here, before the sign check.
            if (_sum1 + _sum2 == 0)
            {
                if (dr["changereason"].ToString() != "01")
                {
                    sTemp = "공급가액, 세액이 모두 0원입니다." + "\n[수정세금계산서 [기재사항 착오 정정]만 0원 발행 가능]";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }

            // Signs must match when tax is nonzero. Math.Sign(0) is 0, so supply 0 with tax 100
            // fails, while supply 1000 with tax 0 passes.
            if (_sum2 != 0 && Math.Sign(_sum1) != Math.Sign(_sum2))
            {
                sTemp = "공급가액과 부가세의 부호가 다릅니다.";
                _nMsgRow["msg"] = sTemp;
                return;
            }
            
            if (_sum2 != 0)
            {
                // These four codes are the exempt and zero-rated codes that GetTaxTypeCode
                // produces for tax kinds 00 and 02, normal or amended, and such invoices must
                // carry no tax.
                if (dr["tax_type"].ToString() == "0102" || dr["tax_type"].ToString() == "0202" || dr["tax_type"].ToString() == "0301" || dr["tax_type"].ToString() == "0401")
                {
                    sTemp = "면세계산서 또는 영세율 자료에 부가세가 입력되어 있습니다.";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }
            // Equality with Math.Round rejects any fraction, so 1000.5 fails.
            if (_sum1 != Math.Round(_sum1))
            {
                sTemp = "공급가액에 소수점이 포함되어 있습니다.";
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (_sum2 != Math.Round(_sum2))
            {
                sTemp = "부가세에 소수점이 포함되어 있습니다.";
                _nMsgRow["msg"] = sTemp;
                return;
            }
            if (_sum2 != 0 && Math.Abs(_sum1) <= Math.Abs(_sum2))
            {
                // Tax as large as supply or larger is a question, not an error: supply 100 with
                // tax 100 sets question 3.
                _nMsgRow["question"] = 3;
            }




            //#################################################
            // 유효성 점검 (6) 각각 부품행마다 점검
            //#################################################
            double total1 = 0;
            double total2 = 0;

            // Each row's item texts, deal date, sign, fraction and tax-type rules are checked in
            // that order, and the first failure ends the method.
            for (int i = 0; i < _mDtTable.Rows.Count; i++)
            {
                DataRow row = _mDtTable.Rows[i];

                // 특수문자 입력검사
                if (!IsValidateText_Mutil(row["pname"].ToString(), "부품명", 100, out sTemp))
                {
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (!IsValidateText_Mutil(row["unit"].ToString(), "규격", 60, out sTemp))
                {
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (!IsValidateText_Mutil(row["remarks_d"].ToString(), "부품비고", 100, out sTemp))
                {
                    _nMsgRow["msg"] = sTemp;
                    return;
                }

                // 부호 점검
                total1 = double.Parse(row["sup_amt"].ToString());
                // Row amounts must be numeric text; double.Parse throws otherwise.
                total2 = double.Parse(row["vat"].ToString());
                // Same DateTime-or-text handling as the write date; text is used exactly as
                // stored.
                if (row["dealdate"].GetType().Name == writedate.GetType().Name)
                {
                    sDealDate = Convert.ToDateTime(row["dealdate"].ToString()).ToString("yyyyMMdd");
                }
                else
                {
                    sDealDate = row["dealdate"].ToString();
                }

                // 거래일자 점검
                if (DealYn > 0)
                {
                    // With deal dates on, each row needs 8 characters, and unless the reason is 01
                    // its year and month must equal the write date's. A deal date in the month
                    // before the write date fails.
                    if (sDealDate.Length != 8)
                    {
                        sTemp = row["seq"].ToString() + "번째 줄의 거래일자가 잘못된 형식입니다.";
                        _nMsgRow["msg"] = sTemp;
                        return;
                    }
                    if (dr["changereason"].ToString() != "01" && sTempDate.Substring(0, 6) != sDealDate.Substring(0, 6))
                    {
                        sTemp = row["seq"].ToString() + "번째 줄의 거래일자와 작성일자가 동일월이 아닙니다.";
                        _nMsgRow["msg"] = sTemp;
                        return;
                    }
                }


                // Same sign rule as the header, applied per row, with the row's seq in the
                // message.
                if (total2 != 0 && Math.Sign(total1) != Math.Sign(total2))
                {
                    sTemp = row["seq"].ToString() + "번째 부품의 공급가액과 부가세의 부호가 다릅니다.";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }

                // 소수점 입력 점검
                if (total1 != Math.Round(total1))
                {
                    sTemp = row["seq"].ToString() + "번째 부품의 공급가액에 소수점이 포함되어 있습니다.";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (total2 != Math.Round(total2))
                {
                    sTemp = row["seq"].ToString() + "번째 부품의 부가세에 소수점이 포함되어 있습니다.";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (total2 != 0)
                {
                    if (dr["tax_type"].ToString() == "0102" || dr["tax_type"].ToString() == "0202" || dr["tax_type"].ToString() == "0301" || dr["tax_type"].ToString() == "0401")
                    {
                        sTemp = "면세계산서 또는 영세율 자료(" + row["seq"].ToString() + "번째 부품)에\n부가세가 입력되어 있습니다.";
                        _nMsgRow["msg"] = sTemp;
                        return;
                    }
                }


                // 내역합산이 헤더합산과 일치하는지 확인
                double tot1 = 0;
                // Totals over every row are compared with the header sums using exact double
                // equality. The totals do not depend on the outer row, so the first pass already
                // decides the result.
                double tot2 = 0;

                for (int j = 0; j < _mDtTable.Rows.Count; j++)
                {
                    DataRow thisRow = _mDtTable.Rows[j];

                    tot1 = tot1 + double.Parse(thisRow["sup_amt"].ToString());
                    tot2 = tot2 + double.Parse(thisRow["vat"].ToString());
                }

                if (double.Parse(dr["sup_amt_sum"].ToString()) != tot1)
                {
                    sTemp = "내역의 공급가액 합산과 [합계란의 공급가액]이 일치하지 않습니다.";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
                if (double.Parse(dr["vat_sum"].ToString()) != tot2)
                {
                    sTemp = "내역의 세액 합산과 [합계란의 세액]이 일치하지 않습니다.";
                    _nMsgRow["msg"] = sTemp;
                    return;
                }
            }


            // 유효성 통과
            _nMsgRow["pubyn"] = 1;
            // Reaching here means every check passed, and pubyn above marks the row as ready to
            // issue.
            return;
        }




        // 전자세금계산서 Open.net서비스 요청 - 전자세금계산서 발행요청 (2014-03-11)
        public static bool OPNET_PubLargeEbill_Case(DataTable _mDtTable, Window _win, bool _bMutilYn = false)
        {
            //초기화
            string strReturn = string.Empty;

            //OpenNet API 요구 : 개별 취득 변수
            string sSend, sFile, sReceive;
            // _bMutilYn selects batch mode: full validation and most dialogs are skipped, and SMS
            // or point-lookup problems quietly drop the SMS instead of stopping.
            bool bSms;
            long nCurPoint;
            double dPrice;
            bool bPointExprie;

            // A value of 0 sends empty purchase dates in every line item.
            int DealYn = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_거래일자rdo", "1"));

            // Single mode re-runs the dialog-based ETAX_V3_Data_Validation; batch mode sends the
            // rows without it.
            if (_bMutilYn == false && ETAX_V3_Data_Validation(_mDtTable) == false)
                return false;

            // Header values come from row 0, and every row becomes one line item.
            int iCnt = _mDtTable.Rows.Count;
            DataRow dr = _mDtTable.Rows[0];


            // midx is used only in the XML file names, to tell requests apart.
            string sID = dr["midx"].ToString();


            //#################################################
            // 처리준비 (2) 서버가동 점검/현재시간 동기화
            //#################################################
            m_sToDayTime = string.Empty;            //초기화
            // Both modes stop during planned or daily maintenance; success sets m_sToDayTime to
            // the server time.
            if (!priv_GetServiceStop())
            {
                return false;
            }

            // toDay is the yyyyMMddHHmmss issue time written into ExchangedDocument.
            string toDay = m_sToDayTime;
            // Single mode repeats the date checks of ETAX_Base_Validation with prompts. Batch mode
            // only fills a missing time from the PC clock and leaves m_sToDay as it was.
            if (_bMutilYn == false)
            {
                if (toDay == string.Empty || toDay == "")
                {
                    MessageBox.Show("서버시각을 구하지 못했습니다. 내컴퓨터 시간으로 발행진행됩니다.");
                    toDay = DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                else if (m_sToDayTime.Substring(0, 8) != DateTime.Today.ToString("yyyyMMdd"))
                {
                    string realDate = DateTime.ParseExact(toDay, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture)
                        .ToString("yyyy-MM-dd");
                    MessageBox.Show("내컴퓨터 일자가 맞지 않습니다. 일자 변경후 다시 시도바랍니다.\n\n내컴퓨터 일자:" + DateTime.Today.ToString("yyyy-MM-dd") + "\n실제 일자:" + realDate, "확인");
                    return false;
                }

                // m_sToDay is refreshed here, so the flat-rate and OriginalIssueID checks below
                // use the server date.
                m_sToDay = toDay.Substring(0, 8);


                //작성일 점검(작성일자 - 서버일자)
                string bookDate = dr["writedate"].ToString();

                // writedate must be yyyyMMdd text here; unlike in the validators, a DateTime value
                // is not converted first.
                DateTime dtTodayS = DateTime.ParseExact(m_sToDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                DateTime dtBook = DateTime.ParseExact(bookDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                if (dtBook > dtTodayS)
                {
                    MessageBox.Show("미래일자로 발행은 불가능합니다.\n\n작성일자를 확인바랍니다.(작성일자:" + dtTodayS.ToString("yyyy-MM-dd") + ")", "확인");
                    return false;
                }
                // Same month rule as ETAX_Detail_Validation, but as Yes/No prompts. Last month
                // after the 10th warns of a possible late-issue charge, older months warn the
                // invoice may be refused, and No stops issuing.
                if (bookDate.Substring(0, 6) != m_sToDay.Substring(0, 6))
                {
                    if (dtBook.ToString("yyyyMM") == dtTodayS.AddMonths(-1).ToString("yyyyMM"))
                    {
                        if (dtTodayS.Day > 10)
                        {
                            if (MessageBox.Show("발행일자가 익월 10일을 경과했기 때문에 가산세 대상이 될 수도 있습니다.(10일이 휴일일 경우 다음날까지)" + "\n\n"
                                   + "작성일자: " + dtBook.ToString("yyyy-MM-dd") + "\n" + "\n그래도, 발행하시겠습니까?"
                                   , "가산세 대상 확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                return false;
                        }
                    }
                    else
                    {
                        if (MessageBox.Show("작성일자가 2달이상 경과했기 때문에 가산세 대상이거나 접수가 불가능할수 있습니다." + "\n\n"
                               + "작성일자: " + dtBook.ToString("yyyy-MM-dd") + "\n" + "\n※년도를 잘못기입한 경우일수도 있으니 확인바랍니다." + "\n\n"
                               + "그래도, 발행하시겠습니까?"
                                , "작성일자 오류 발견", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false;
                    }
                }
            }
            else
            {
                if (toDay == string.Empty || toDay == "")
                {
                    toDay = DateTime.Now.ToString("yyyyMMddHHmmss");
                }
            }

            //#################################################
            // 처리시작 (3) 정액여부 점검
            //#################################################
            // 지로(T) 승인번호 추출시 SMS점검
            if (dr["apptaxcode"].ToString().Substring(dr["apptaxcode"].ToString().Length - 1, 1) == "T")
            {
                // An SMS is wanted only when apptaxcode ends in T.
                bSms = true;
            }
            else
            {
                bSms = false;
            }


            //SMS 잔여포인트 점검
            if (bSms)
            {
                // SMS points are fetched live. In single mode a failed lookup stops issuing; in
                // batch mode it only cancels the SMS.
                if (!PhpBridgeDialog.GetSmsPoint(_win, m_sUserID, m_sUserPWD, out nCurPoint, false))
                {
                    if (_bMutilYn == false)
                    {
                        MessageBox.Show("SMS포인트 정보를 가져오지 못했습니다" + "\n\n확인후 다시 시도하여 주십시오", "확인");
                        return false;
                    }
                    else
                    {
                        bSms = false;
                    }
                }
                else
                {
                    // Too few points cancels the SMS in both modes, and only single mode tells the
                    // user.
                    if (nCurPoint < long.Parse(m_sPrice[1]))
                    {
                        if (_bMutilYn == false)
                        {
                            MessageBox.Show("SMS포인트가 부족하여 SMS전송은 되지 않습니다" + "\n\n잔여 포인트: " + nCurPoint.ToString() + "\n\n필요 포인트: " + m_sPrice[1], "확인");
                            bSms = false;
                        }
                        else
                        {
                            bSms = false;
                        }
                    }
                }
            }


            // 통합포인트 발행가능 점검 (2014-05-06)
            bPointExprie = false;
            // The default charge is the per-invoice price; the plan branches below may set it to
            // 0.
            dPrice = double.Parse(m_sPrice[0]);


            // Flat-rate charging by days past expiry (gap): 8 or more charges full price. Gap 1..7
            // is free in single mode but charged in batch mode, because the batch path sets
            // nothing there. Gap -1..-7 is free with a notice, and gap 0 or -8 and below is free.
            // No plan charges full price.
            if (m_sExprieDate != "1900-01-01")
            {
                DateTime dtToday = DateTime.ParseExact(m_sToDay, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                DateTime dtExprie = DateTime.ParseExact(m_sExprieDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                TimeSpan ts = dtToday - dtExprie;
                double lnDeaiff = ts.TotalDays;

                // int.Parse works because both dates are midnight, so the day count has no
                // fraction.
                int exprieGap = int.Parse(lnDeaiff.ToString());


                if (dtToday > dtExprie)
                {
                    if (exprieGap > 7)     //     A
                    {
                        bPointExprie = false;
                        dPrice = double.Parse(m_sPrice[0]);

                        //3월부터 발행가능한 미리 공지
                        if (_bMutilYn == false && exprieGap < 31 && m_sToDay != GVar.ConfigPC.GetValue("포인트1년정액_만기메세지", "19000101").ToString())
                        {
                            MessageBox.Show(string.Format("1년 정액기한이 [{0}] 로 만기되었습니다.", m_sExprieDate) + "\n\n" + "통합포인트가 있을 경우 포인트로 사용가능 하십니다." + "\n\n문의전화 : 1500-0000 (고객센터)", "확인");
                            GVar.ConfigPC.SetValue("포인트1년정액_만기메세지", m_sToDay);
                        }

                    }
                    else //        B
                    {
                        //정액만기 다음부터 7일까지 발행가능하다는 공지
                        if (_bMutilYn == false)
                        {
                            if (m_sToDay != GVar.ConfigPC.GetValue("포인트1년정액_만기확인메세지", "19000101").ToString())
                            {
                                MessageBox.Show(string.Format("1년 정액기한이 [{0}] 로 만기되었습니다.", m_sExprieDate) + "\n\n" + "만기일 이후 7일간만 정액사용자로 사용가능 합니다." + "\n\n문의전화 : 1500-0000 (고객센터)", "확인");
                                GVar.ConfigPC.SetValue("포인트1년정액_만기확인메세지", m_sToDay);
                                bPointExprie = true;
                                dPrice = 0;
                            }
                            else
                            {
                                bPointExprie = true;
                                dPrice = 0;
                            }
                        }
                    }
                }
                else if (exprieGap < 0 && exprieGap > -8) //        C        만기 갱신 임박
                {
                    if (_bMutilYn == false && m_sToDay != GVar.ConfigPC.GetValue("포인트1년정액_남은만기일수", "19000101").ToString())
                    {
                        MessageBox.Show(string.Format("1년 정액 만기일자가 [{0}] 입니다.", m_sExprieDate) + "\n\n"
                                           + string.Format("만기일까지{0}일 남았습니다.", Math.Abs(exprieGap).ToString()) + "\n\n만기일 전에 갱신하시길 바랍니다." + "\n\n문의전화 : 1500-0000 (고객센터)", "확인");
                        GVar.ConfigPC.SetValue("포인트1년정액_남은만기일수", m_sToDay);
                    }

                    // Within 7 days before expiry the plan still covers the invoice, so no points
                    // are charged.
                    bPointExprie = true;
                    dPrice = 0;
                }
                else
                {
                    // The expiry day itself and earlier days are inside the plan, so no points are
                    // charged.
                    bPointExprie = true;
                    dPrice = 0;
                }
            }
            else
            {
                bPointExprie = false;
                dPrice = double.Parse(m_sPrice[0]);
            }



            //잔여포인트가 부족하여 전자세금계산서를 발행 할 수 없습니다.
            if (bPointExprie == false && m_lCurTotalPoint < long.Parse(m_sPrice[0]))
            {
                // Reached when charging applies and m_lCurTotalPoint, the balance last stored by a
                // deduction or by a caller, is below the price.
                MessageBox.Show("잔여포인트가 부족하여 전자세금계산서를 발행 할 수 없습니다.\n\n잔여 포인트: " + m_lCurTotalPoint.ToString() + "\n\n필요 포인트: " + m_sPrice[0], "확인");
                return false;
            }




            //################################################# 
            // 처리시작 (4) submitid 생성
            //#################################################
            sSend = priv_CreateSubmitID();



            //################################################# 
            // 처리시작 (6) OpenNet 전송 폴더 생성
            //#################################################
            FileDir.CreateDirectoryIfNotExist(m_XmlFilePath);
            // Request file name built from the timestamp, the row's midx and a fixed suffix.
            sFile = m_XmlFilePath + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + sID + "_OPNET_PubLargeEbill_IN_CASE.xml";




            //#################################################
            // OpenNet API 요구 (1) (상용) 동보전송 개별작성/전송 
            //#################################################
            XmlTextWriter writer;
            // The request is written to disk first and read back for sending, so the file on disk
            // is the exact text that was posted.
            writer = new XmlTextWriter(sFile, Encoding.UTF8);


            // OpenNet에 보내는 XML HEAD
            writer = priv_GetSOAP_Head("DocumentService", writer);


            // OpenNet에 보내는 자료
            writer.WriteStartElement("SOAP-ENV:Body");
            {
                // (2) Parameter
                writer.WriteStartElement("RequestMessage");
                {
                    // SubmitID from priv_CreateSubmitID: the date, the business number and 23
                    // random hex-style characters.
                    writer.WriteElementString("SubmitID", sSend);
                    // One document per request, so the count is fixed at 1.
                    writer.WriteElementString("TotalCount", "1");

                    writer.WriteStartElement("Document");
                    writer.WriteStartElement("TaxInvoice");
                    {
                        // (3) TaxInvoiceExchangedDocument
                        writer.WriteStartElement("ExchangedDocument");
                        {
                            // Invoice code from OPNET_GetEBillPubCode. It returns empty when the
                            // supplier number is not 10 characters or differs from the logged-in
                            // business number, and issuing then stops before anything is posted.
                            sReceive = OPNET_GetEBillPubCode(dr["o_comp_sn"].ToString(), GVar.LoginUser.UserCode);	//승인번호생성
                            if (sReceive == string.Empty || sReceive == "")
                            {
                                return false;
                            }
                            writer.WriteElementString("ID", sReceive);

                            if (dr["tax_type"].ToString().Substring(0, 2) == "02" || dr["tax_type"].ToString().Substring(0, 2) == "04")
                            {
                                // Amended invoices with reason 01 pair up through m_NowDttm_Temp.
                                // The first call writes toDay and remembers it; the next such call
                                // writes the remembered time and clears it, so two consecutive
                                // reason-01 issues carry the same IssueDateTime. Any other invoice
                                // clears the stored time.
                                if (dr["changereason"].ToString() == "01")
                                {
                                    if (m_NowDttm_Temp == string.Empty || m_NowDttm_Temp == "" || m_NowDttm_Temp == null)
                                    {
                                        writer.WriteElementString("IssueDateTime", toDay);
                                        m_NowDttm_Temp = toDay;
                                    }
                                    else
                                    {
                                        writer.WriteElementString("IssueDateTime", m_NowDttm_Temp);
                                        m_NowDttm_Temp = "";
                                    }
                                }
                                else
                                {
                                    writer.WriteElementString("IssueDateTime", toDay);
                                    m_NowDttm_Temp = "";
                                }
                            }
                            else
                            {
                                writer.WriteElementString("IssueDateTime", toDay);
                                m_NowDttm_Temp = "";
                            }

                            // ReferencedDocument carries apptaxcode unchanged; its end tag is
                            // written inside the braces.
                            writer.WriteStartElement("ReferencedDocument");
                            {
                                writer.WriteElementString("ID", dr["apptaxcode"].ToString());
                                writer.WriteEndElement();
                            }

                            // Fixed status values written on every request; SendEmail is N here.
                            writer.WriteElementString("IssueStatus", "S");
                            writer.WriteElementString("SendStatus", "I");
                            writer.WriteElementString("SendEmail", "N");
                            writer.WriteEndElement();
                        }



                        // (4) TaxInvoiceDocument
                        writer.WriteStartElement("TaxInvoiceDocument");
                        {
                            // (4-1)승인번호
                            writer.WriteStartElement("IssueID");
                            // IssueID is written as an empty element.
                            writer.WriteEndElement();

                            // (4-3) 과세/영세율
                            writer.WriteElementString("TypeCode", dr["tax_type"].ToString());

                            //수정세금계산서인 경우 비고 자동작성
                            if (dr["tax_type"].ToString().Substring(0, 2) == "02" || dr["tax_type"].ToString().Substring(0, 2) == "04")
                            {
                                // For amended types, changebilldate must be yyyyMMdd text or
                                // ParseExact throws, even for reasons that do not use it.
                                DateTime dtChageSDate = DateTime.ParseExact(dr["changebilldate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

                                // Remarks are filled in the caller's row. Reasons 01 and 06 add
                                // the original code only when remarks are empty; 02, 03 and 04
                                // overwrite remarks with the original date, a comma and the
                                // original code; other reasons leave remarks alone.
                                // GetChangeEtaxBigo builds the same text.
                                switch (dr["changereason"].ToString())
                                {
                                    case "01":
                                        if (dr["remarks_m"].ToString() == "")
                                        {
                                            dr["remarks_m"] = "당초 승인번호(" + OPNET_FormatNumb(dr["changebillappv"].ToString()) + ")";
                                        }
                                        break;
                                    case "06":
                                        if (dr["remarks_m"].ToString() == "")
                                        {
                                            dr["remarks_m"] = "당초 승인번호(" + OPNET_FormatNumb(dr["changebillappv"].ToString()) + ")";
                                        }
                                        break;
                                    case "02":
                                        //"비고"항목 자동추가
                                        dr["remarks_m"] = "";
                                        dr["remarks_m"] = "당초 작성일자(" + dtChageSDate.ToString("yyyy-MM-dd") + ")";
                                        if (dr["remarks_m"].ToString() != "")
                                        {
                                            dr["remarks_m"] = dr["remarks_m"].ToString() + ",";
                                        }
                                        dr["remarks_m"] = dr["remarks_m"].ToString() + "당초 승인번호(" + OPNET_FormatNumb(dr["changebillappv"].ToString()) + ")";

                                        break;
                                    case "03":
                                        //"비고"항목 자동추가
                                        dr["remarks_m"] = "";
                                        dr["remarks_m"] = "당초 작성일자(" + dtChageSDate.ToString("yyyy-MM-dd") + ")";
                                        if (dr["remarks_m"].ToString() != "")
                                        {
                                            dr["remarks_m"] = dr["remarks_m"].ToString() + ",";
                                        }
                                        dr["remarks_m"] = dr["remarks_m"].ToString() + "당초 승인번호(" + OPNET_FormatNumb(dr["changebillappv"].ToString()) + ")";
                                        break;
                                    case "04":
                                        //"비고"항목 자동추가
                                        dr["remarks_m"] = "";
                                        dr["remarks_m"] = "당초 작성일자(" + dtChageSDate.ToString("yyyy-MM-dd") + ")";
                                        if (dr["remarks_m"].ToString() != "")
                                        {
                                            dr["remarks_m"] = dr["remarks_m"].ToString() + ",";
                                        }
                                        dr["remarks_m"] = dr["remarks_m"].ToString() + "당초 승인번호(" + OPNET_FormatNumb(dr["changebillappv"].ToString()) + ")";
                                        break;
                                }
                            }


                            // 비고
                            if (dr["remarks_m"].ToString() != "")
                            {
                                writer.WriteElementString("DescriptionText", dr["remarks_m"].ToString());
                            }

                            // 발행일시
                            writer.WriteElementString("IssueDateTime", dr["writedate"].ToString());

                            //수정사유   1. 기재사항의 착오/정정,  2. 공급가액 변동,  3. 환입,  4. 계약의 해제,  5. 내국신용장  등 개설(취소),  6. 이중발행
                            if (dr["changereason"].ToString() != "")
                            {
                                // The amendment reason is sent whenever it is set, even on a type
                                // whose prefix is not 02 or 04.
                                writer.WriteElementString("AmendmentStatusCode", dr["changereason"].ToString());

                                // OriginalIssueID is added only when the server date in m_sToDay
                                // is on or after the fixed yyyyMMdd threshold compared here.
                                if (Int32.Parse(m_sToDay) >= Int32.Parse("20140101"))
                                {
                                    writer.WriteElementString("OriginalIssueID", dr["changebillappv"].ToString());
                                }
                            }

                            // 영수청구 구분
                            if (dr["recved_yn"].ToString() == "00")
                            {
                                // Receipt/claim code: "00" is sent as "02", and any other stored
                                // value is sent unchanged.
                                writer.WriteElementString("PurposeCode", "02");
                            }
                            else
                            {
                                writer.WriteElementString("PurposeCode", dr["recved_yn"].ToString());
                            }

                            writer.WriteEndElement();
                        }


                        // (5) TaxInvoiceTradeSettlement
                        writer.WriteStartElement("TaxInvoiceTradeSettlement");
                        {
                            // 공급자 정보
                            writer.WriteStartElement("InvoicerParty");
                            {
                                writer.WriteElementString("ID", dr["o_comp_sn"].ToString());
                                writer.WriteElementString("TypeCode", dr["o_biz_status"].ToString());
                                writer.WriteElementString("NameText", dr["o_comp_name"].ToString());
                                writer.WriteElementString("ClassificationCode", dr["o_biz_item"].ToString());

                                writer.WriteStartElement("SpecifiedOrganization");
                                // TaxRegistrationID is written in every case, empty when there is
                                // no sub-workplace number, so the element is present in every
                                // request.
                                if (dr["o_sub_comp_sn"].ToString() != "")
                                {
                                    writer.WriteElementString("TaxRegistrationID", dr["o_sub_comp_sn"].ToString());
                                }
                                else
                                {
                                    writer.WriteElementString("TaxRegistrationID", "");
                                }

                                writer.WriteEndElement();

                                writer.WriteStartElement("SpecifiedPerson");
                                writer.WriteElementString("NameText", dr["o_ceo_name"].ToString());
                                writer.WriteEndElement();


                                writer.WriteStartElement("DefinedContact");
                                writer.WriteElementString("PersonNameText", dr["o_tax_charge_name"].ToString());
                                writer.WriteElementString("TelephoneCommunication", dr["o_tax_charge_hpno"].ToString());
                                writer.WriteElementString("URICommunication", dr["o_tax_charge_email"].ToString());
                                writer.WriteEndElement();

                                writer.WriteStartElement("SpecifiedAddress");
                                writer.WriteElementString("LineOneText", dr["o_addr"].ToString());
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();


                            // 공급받는자 정보
                            writer.WriteStartElement("InvoiceeParty");
                            {
                                writer.WriteElementString("ID", dr["c_comp_sn"].ToString());
                                writer.WriteElementString("TypeCode", dr["c_biz_status"].ToString());
                                writer.WriteElementString("NameText", dr["c_comp_name"].ToString());
                                writer.WriteElementString("ClassificationCode", dr["c_biz_item"].ToString());

                                writer.WriteStartElement("SpecifiedOrganization");
                                {
                                    if (dr["c_sub_comp"].ToString() != "")
                                    {
                                        writer.WriteElementString("TaxRegistrationID", dr["c_sub_comp"].ToString());
                                    }
                                    else
                                    {
                                        writer.WriteElementString("TaxRegistrationID", "");
                                    }

                                    // 공급받는자 구분 (사업자/개인/외국인)
                                    if (dr["c_comp_sn"].ToString() == "9999999999999")
                                    {
                                        // Buyer kind: a 13-character all-nines number gives 03,
                                        // any other 13-character number gives 02, and everything
                                        // else gives 01. The all-nines test must come first
                                        // because that number is also 13 characters long.
                                        writer.WriteElementString("BusinessTypeCode", "03");
                                    }
                                    else if (dr["c_comp_sn"].ToString().Length == 13)
                                    {
                                        writer.WriteElementString("BusinessTypeCode", "02");
                                    }
                                    else
                                    {
                                        writer.WriteElementString("BusinessTypeCode", "01");
                                    }

                                    writer.WriteEndElement();

                                    writer.WriteStartElement("SpecifiedPerson");
                                    writer.WriteElementString("NameText", dr["c_ceo_name"].ToString());
                                    writer.WriteEndElement();
                                }

                                writer.WriteStartElement("PrimaryDefinedContact");
                                writer.WriteElementString("PersonNameText", dr["c_tax_charge_name"].ToString());
                                writer.WriteElementString("TelephoneCommunication", dr["c_tax_charge_hpno"].ToString());
                                writer.WriteElementString("URICommunication", dr["c_tax_charge_email"].ToString());
                                writer.WriteEndElement();

                                //계산서부담당자(추기)
                                writer.WriteStartElement("SecondaryDefinedContact");
                                //부담당자 이메일이 NULL이면 PersonNameText -> NULL 입력
                                writer.WriteElementString("PersonNameText", (String.IsNullOrEmpty(dr["c_tax_charge_email2"].ToString()) ? "" : dr["c_tax_charge_name2"].ToString()));
                                writer.WriteElementString("TelephoneCommunication", dr["c_tax_charge_hpno2"].ToString());
                                writer.WriteElementString("URICommunication", dr["c_tax_charge_email2"].ToString());
                                writer.WriteEndElement();


                                writer.WriteStartElement("SpecifiedAddress");
                                writer.WriteElementString("LineOneText", dr["c_addr"].ToString());
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();



                            // 합산
                            writer.WriteStartElement("SpecifiedMonetarySummation");
                            {
                                // 공급가액
                                writer.WriteElementString("ChargeTotalAmount", dr["sup_amt_sum"].ToString());

                                // 세액
                                if (dr["tax_type"].ToString().Substring(0, 2) == "01" || dr["tax_type"].ToString().Substring(0, 2) == "02")
                                {
                                    // The tax total is sent only for type prefixes 01 and 02;
                                    // other types send 0. GrandTotalAmount below still adds
                                    // vat_sum, so 1000 and 100 give "1100".
                                    writer.WriteElementString("TaxTotalAmount", dr["vat_sum"].ToString());
                                }
                                else
                                {
                                    writer.WriteElementString("TaxTotalAmount", "0");
                                }

                                // 합계금액
                                writer.WriteElementString("GrandTotalAmount", ((Double.Parse(dr["sup_amt_sum"].ToString())) + (Double.Parse(dr["vat_sum"].ToString()))).ToString());

                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();




                        //#################################################
                        // OpenNet API 요구 (2) 각 부품행(내역)
                        //#################################################
                        int i;
                        DataRow row;


                        // One TradeLineItem per row in table order; SequenceNumeric comes from the
                        // row's seq, not from the loop index.
                        for (i = 0; i < iCnt; i++)
                        {
                            row = _mDtTable.Rows[i];
                            // An empty item name stops issuing before the request is sent.
                            if (row["pname"].ToString() == "")
                                return false;


                            writer.WriteStartElement("TaxInvoiceTradeLineItem");
                            {
                                writer.WriteElementString("SequenceNumeric", row["seq"].ToString());

                                writer.WriteElementString("InvoiceAmount", row["sup_amt"].ToString());
                                writer.WriteElementString("ChargeableUnitQuantity", row["qty"].ToString());
                                writer.WriteElementString("NameText", row["pname"].ToString());

                                // Two specific license RegisterID values send pnorm as the item
                                // information; all others send unit.
                                if (GVar.License.RegisterID == "customer_a01" || GVar.License.RegisterID == "customer_b01")
                                {
                                    writer.WriteElementString("InformationText", row["pnorm"].ToString());
                                }
                                else
                                {
                                    writer.WriteElementString("InformationText", row["unit"].ToString());
                                }

                                // 거래일자 미사용 설정이면 공백으로 보냄
                                if (DealYn == 0)
                                {
                                    writer.WriteElementString("PurchaseExpiryDateTime", "");
                                }
                                else
                                {
                                    writer.WriteElementString("PurchaseExpiryDateTime", row["dealdate"].ToString());
                                }

                                if (row["remarks_d"].ToString() != "")
                                {
                                    writer.WriteElementString("DescriptionText", row["remarks_d"].ToString());
                                }

                                writer.WriteStartElement("TotalTax");
                                // Row tax and unit price are copied as stored text and are not
                                // recalculated.
                                writer.WriteElementString("CalculatedAmount", row["vat"].ToString());
                                writer.WriteEndElement();

                                writer.WriteStartElement("UnitPrice");
                                writer.WriteElementString("UnitAmount", row["price"].ToString());
                                writer.WriteEndElement();


                                writer.WriteEndElement();

                            }
                        }

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

            }

            // Closes Body; WriteEndDocument then closes the Envelope opened in priv_GetSOAP_Head.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            // Close releases the file so it can be loaded and sent below.
            writer.Close();




            //################################################# 
            // OpenNet API 요구 (3) 공개전송
            //#################################################
            XmlDocument sXmlDoc = new XmlDocument();
            sXmlDoc.Load(sFile);

            //전송
            MSXML2.IXMLHTTPRequest httpRequest = (MSXML2.IXMLHTTPRequest)new MSXML2.XMLHTTP();	//웹서비스 호출 인스턴스 생성
            // The third argument false makes the MSXML request synchronous, so the calling thread
            // waits for the server's reply.
            httpRequest.open("POST", ENDPOINT_URL + "DocumentService", false, Type.Missing, Type.Missing);
            httpRequest.setRequestHeader("Content-Type", "text/xml");
            httpRequest.send(sXmlDoc.InnerXml);

            string sResponseXml = httpRequest.responseText.ToString();
            // The raw reply is saved beside the request with an OUT suffix and then reloaded from
            // disk for parsing.
            sFile = m_XmlFilePath + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + sID + "_OPNET_PubLargeEbill_OUT_CASE.xml";
            System.IO.File.WriteAllText(sFile, sResponseXml, Encoding.UTF8);


            if (!System.IO.File.Exists(sFile))
            {
                strReturn = string.Empty;
                strReturn = "응답XML Loda실패 - " + sFile;
                sFile = m_XmlFilePath + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + sID + "_OPNET_PubLargeEbill_ERR_CASE.xml";
                System.IO.File.WriteAllText(sFile, strReturn, Encoding.UTF8);
                return false;
            }
            else
            {
                sXmlDoc.Load(sFile);
            }

            // Result code and message are read by their prefixed tag names; a reply without these
            // elements makes the indexer return null.
            string sResultCode = sXmlDoc.GetElementsByTagName("kec:ReturnCode")[0].InnerText.ToString();
            string sTemp = sXmlDoc.GetElementsByTagName("kec:ResponseMsg")[0].InnerText.ToString();


            //#################################################
            // 결과점검 (4) OpenNetAPI 처리상황 점검
            //#################################################
            if (sResultCode == "01")
            {
                string[] sRet;

                //승인번호 분리
                sRet = sTemp.Substring(0).Split('|');
                // The success text is split on '|', and its first part must start with the code
                // that was sent. For a sent code P followed by suffix S, every row gets pubcode P
                // and sappvno S.
                if (sReceive == sRet[0].Substring(0, sReceive.Length))
                {
                    for (int i = 0; i < iCnt; i++)
                    {
                        DataRow row = _mDtTable.Rows[i];
                        row["pubcode"] = sReceive;
                        row["sappvno"] = sRet[0].Remove(0, sReceive.Length);
                    }

                    // SMS 개별전송
                    if (bSms)
                    {
                        // An SMS failure is reported but does not undo the issue.
                        if (!SendSms(dr, _win))
                        {
                            MessageBox.Show("문자전송에 실패하였습니다!", "확인");
                        }
                    }

                    // 통합포인트 차감 (2012-12-12)
                    string _totalPoint;
                    // Points are deducted with dPrice, which is 0 on plan-covered days. A failed
                    // deduction is reported and issuing still counts as done, and the returned
                    // balance replaces m_lCurTotalPoint.
                    if (!PhpBridgeDialog.UseTotalPointSave(_win, m_sUserID, dPrice, 1, sReceive
                        , dr["c_comp_name"].ToString(), out _totalPoint, false))
                    {
                        MessageBox.Show("통합포인트 차감시 오류가 발생하였습니다.", "확인");
                    }
                    m_lCurTotalPoint = GMod.ConvertToLong(_totalPoint);

                    //해당 승인번호가 어떤 서비스를 이용했는지 기록(2015-09-15)
                    m_sAppcode = ((int)AppKinds.CS).ToString();

                    // Logs the approval code with the PC address, MAC, name, app code and version.
                    // A connection or insert failure still returns true, because the invoice is
                    // already issued.
                    Database db = new DbMySQL();
                    if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                        , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                        , ";allow user variables=true;"))
                    {
                        db.CloseDB(true);
                        return true;
                    }

                    string sTemp1 = string.Empty;
                    sTemp1 = "insert into tn_eaaa_mjdata (ETAXBIL_APPV_NO, PC_IP, PC_MAC, PC_NAME, APP_CODE, APP_VER) values";
                    sTemp1 += "(";
                    sTemp1 = sTemp1 + "'" + priv_SqlEscape(sRet[0].Remove(0, sReceive.Length)) + "'";
                    sTemp1 = sTemp1 + ",'" + priv_SqlEscape(m_sMyIP) + "'";
                    sTemp1 = sTemp1 + ",'" + priv_SqlEscape(m_sMyMAC) + "'";
                    sTemp1 = sTemp1 + ",'" + priv_SqlEscape(m_sMyComName) + "'";
                    // The app code is numeric, so it is inserted without quotes.
                    sTemp1 = sTemp1 + "," + m_sAppcode;
                    sTemp1 = sTemp1 + ",'" + GVar.AppVer + "'";
                    sTemp1 += ")";
                    if (db.ExecuteNonQuery(sTemp1) < 0)
                    {
                        db.CloseDB(true);
                        return true;
                    }

                    db.CloseDB(true);
                }
                else
                {
                    // The reply did not start with the code that was sent: every row is marked
                    // ERR_ plus the code, apptaxcode is cleared, and false is returned.
                    MessageBox.Show("발행 중 오류가 발생했습니다. 발행결과를 확인바랍니다.\n\n오류자료: " + dr["c_comp_name"].ToString());

                    for (int i = 0; i < iCnt; i++)
                    {
                        DataRow row = _mDtTable.Rows[i];
                        row["sappvno"] = "ERR_" + sReceive;
                        row["apptaxcode"] = "";
                    }

                    return false;
                }
            }
            else
            {
                // Any result code other than 01 shows the reply file path and the server's
                // message, and no points are charged.
                MessageBox.Show("발행실패- " + sFile + "\n\n실패사유: " + sTemp, "발행실패");
                return false;
            }

            return true;
        }




        // 전자세금계산서 Open.net서비스 요청 - SOAP 요청헤더 XML 구성
        private static XmlTextWriter priv_GetSOAP_Head(string _sEndPoint, XmlTextWriter _writer)
        {
            // Writes the standalone=no declaration and opens the Envelope. The caller writes the
            // Body, and its WriteEndDocument closes the Envelope.
            _writer.WriteStartDocument(false);
            _writer.Formatting = Formatting.Indented;
            // Prefixed names are written as given, and the xmlns attributes below declare those
            // prefixes.
            _writer.WriteStartElement("SOAP-ENV:Envelope");

            _writer.WriteAttributeString("xmlns:SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");
            _writer.WriteAttributeString("xmlns:ds", "http://www.w3.org/2000/09/xmldsig#");
            _writer.WriteAttributeString("xmlns:kec", "http://www.kec.or.kr/standard/Tax/");
            _writer.WriteAttributeString("xmlns:wsa", "http://www.w3.org/2005/08/addressing");
            _writer.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
            _writer.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            _writer.WriteAttributeString("SOAP-ENV:encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");

            _writer.WriteStartElement("SOAP-ENV:Header");
            // A new MessageID is generated for each request.
            _writer.WriteElementString("wsa:MessageID", priv_CreateMessageID());
            _writer.WriteElementString("wsa:To", ENDPOINT_URL + _sEndPoint);
            _writer.WriteElementString("wsa:Action", "http://soap.openet.com");

            _writer.WriteStartElement("MessageHeader");
            // Fixed header values: version 3.0, the sender and receiver party entries, and
            // operation and message type 01.
            _writer.WriteElementString("Version", "3.0");
            _writer.WriteStartElement("From");
            _writer.WriteElementString("PartyID", "YOUR_PARTY_ID");
            _writer.WriteElementString("PartyName", "예제회사");
            _writer.WriteEndElement();

            _writer.WriteStartElement("To");
            _writer.WriteElementString("PartyID", "1234567890");
            _writer.WriteElementString("PartyName", "TestBed");
            _writer.WriteEndElement();

            // ReplyTo uses SOAP_HOST from the server list, which can differ from the host the
            // request is posted to.
            _writer.WriteElementString("ReplyTo", "http://" + SOAP_HOST + ":7000/axis2/services/TaxService");
            _writer.WriteElementString("OperationType", "01");
            _writer.WriteElementString("MessageType", "01");
            // TimeStamp is built from the local clock with a literal .000Z suffix.
            _writer.WriteElementString("TimeStamp", DateTime.Now.ToString("yyyy-MM-dd") + "T" + DateTime.Now.ToString("HH:mm:ss") + ".000Z");
            _writer.WriteEndElement();
            // Closes MessageHeader with the call above and then the SOAP Header, leaving the
            // Envelope open for the Body.
            _writer.WriteEndElement();

            // Returns the same writer instance it was given, so the caller's assignment does not
            // change the target file.
            return _writer;
        }





        // 전자세금계산서 Open.net서비스 요청 - 부가세코드/과면세코드의 조합 (2014-03-11)
        public static string GetTaxTypeCode(string _sTax, bool _bChangeBill = false)
        {
            string bRet = string.Empty;

            // Tax kind 00 gives 0301 (0401 when amended), 01 gives 0101 (0201), and 02 gives 0102
            // (0202); any other input returns an empty string.
            switch (_sTax)
            {
                case "00": //면세
                    bRet = _bChangeBill ? "0401" : "0301";
                    break;
                case "01": //과세
                    bRet = _bChangeBill ? "0201" : "0101";
                    break;
                case "02": //영세
                    bRet = _bChangeBill ? "0202" : "0102";
                    break;
            }


            return bRet;
        }




        // 전자세금계산서 Open.net서비스 요청 - 파트너사 제출용 ID 생성
        private static string priv_CreateSubmitID()
        {
            string aa = string.Empty;

            // submitid 생성룰 : 일자 + 사업자번호 + 임의의 23자리
            aa = DateTime.Today.ToString("yyyyMMdd");
            // Uses the PC date, not the server date, and the logged-in business number; with a
            // 10-digit number the ID is 8 + 10 + 23 = 41 characters.
            aa = aa + m_sSaUpNo;

            int plusNum;
            Random random = new Random();

            for (int i = 0; i < 23; i++)
            {
                // Next(0, 15) yields 0 to 14, so the digits 0–9 and the letters a–e appear, but
                // never f.
                plusNum = random.Next(0, 15);

                if (plusNum < 10)
                {
                    aa = aa + plusNum.ToString();
                }
                else
                {
                    aa = aa + string.Format("{0:x}", plusNum);
                }
            }

            return aa;
        }




        // 전자세금계산서 Open.net서비스 요청 - SOAP MessageID 생성
        private static string priv_CreateMessageID()
        {
            string aa = string.Empty;

            // Local timestamp, then "000-", then 32 random characters: 14 + 4 + 32 = 50 characters
            // in all.
            aa = DateTime.Now.ToString("yyyyMMddHHmmss");
            aa = aa + "000-";

            int plusNum;

            Random random = new Random();

            for (int i = 0; i < 32; i++)
            {
                // Same 0–14 range as the SubmitID, so the random part uses 0–9 and a–e.
                plusNum = random.Next(0, 15);

                if (plusNum < 10)
                {
                    aa = aa + plusNum.ToString();
                }
                else
                {
                    aa = aa + string.Format("{0:x}", plusNum);
                }
            }

            return aa;
        }




        // 전자세금계산서 Open.net서비스 요청 - 전자세금계산서 승인번호 생성
        private static string OPNET_GetEBillPubCode(string _sCompSn, int _iUserCode)
        {
            //승인번호 = 발행시각(유닉스타임) 10자리 + 공급사 사업자번호 10자리 + 내부관리자코드 2자리 + 일련번호 2자리

            string bRet = string.Empty;
            // Only a 10-character supplier number without hyphens is accepted.
            if (_sCompSn.Length != 10)
            {
                MessageBox.Show("공급자의 사업자등록번호 형식이 맞지 않습니다!", "확인");
                return bRet;
            }

            // The supplier must be the business that is logged in; issuing for another business
            // needs a new login.
            if (m_sSaUpNo != _sCompSn)
            {
                MessageBox.Show("공급자의 사업자등록번호에 맞는 ID로 새로 로그인하셔야 합니다.", "확인");
                return bRet;
            }

            // The sequence steps 0→1, 1→2, …, 98→99, and 99 wraps to 1, so the suffix stays within
            // 01–99.
            if (m_nBillPubCodeCnt >= m_MaxPubCodeSeq)
            {
                m_nBillPubCodeCnt = 1;
            }
            else
            {
                m_nBillPubCodeCnt++;
            }

            //발행시각
            bRet = DateToUnixTimestamp(DateTime.ParseExact(DateTime.Now.ToString("yyMMddHHmm"), "yyMMddHHmm", null)).ToString();

            //공급사 사업자번호
            bRet += _sCompSn;

            //내부관리자코드(36진수)
            bRet += GMod.ToBase36(_iUserCode).ToString().PadLeft(2, '0');

            //1-99
            bRet += m_nBillPubCodeCnt.ToString().PadLeft(2, '0');

            // Code = Unix seconds of the current local minute (currently 10 digits), the supplier
            // number (10), the user code in base 36 padded to 2, and the sequence padded to 2.
            // That is normally 24 characters, the length OPNET_FormatNumb splits as 8-8-8, and two
            // codes in the same minute differ only in the sequence.
            return bRet;
        }




        // 전자세금계산서 Open.net서비스 요청 - 관리자명령
        public static string OPNET_Command(string sPub, string sCmd)
        {
            // (1) Common Valiable
            string sSend;
            string sFile, sReceive;
            string strReturn = string.Empty;



            //XML File Load
            FileDir.CreateDirectoryIfNotExist(m_XmlFilePath);
            // File names carry the command code, such as 09 with the _IN suffix for the
            // certificate query.
            sFile = m_XmlFilePath + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "OPNET_Command_" + sCmd + "_IN.xml";


            //SubmitID 생성
            sSend = priv_CreateSubmitID();



            // (2) 송신XML구성
            // (a) 헤더
            XmlTextWriter writer = new XmlTextWriter(sFile, Encoding.UTF8);
            writer = priv_GetSOAP_Head("CommandService", writer);


            // (b) 파라미터
            writer.WriteStartElement("SOAP-ENV:Body");
            {
                writer.WriteStartElement("RequestMessage");
                {
                    // Credentials come from the session, m_sUserID and the certificate password
                    // m_sCertifiNo, so OPNET_Init must have filled them first.
                    writer.WriteElementString("UserId", m_sUserID);
                    writer.WriteElementString("PassWord", m_sCertifiNo);
                    writer.WriteElementString("SubmitID", sSend);		//공인인증서 만기일확인 '09'는 필요없음.
                    writer.WriteElementString("kec:RequestCode", sCmd);
                    // sPub is the command argument; OPNET_Init passes the business number with
                    // command 09.
                    writer.WriteElementString("kec:RequestMsg", sPub);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();


            // (3) 전송
            XmlDocument sXmlDoc = new XmlDocument();

            sXmlDoc.Load(sFile);

            // 인증서 비밀번호가 담긴 요청파일은 남기지 않음
            System.IO.File.Delete(sFile);

            MSXML2.IXMLHTTPRequest httpRequest = (MSXML2.IXMLHTTPRequest)new MSXML2.XMLHTTP();
            // Synchronous POST to the command service, like the issuing request.
            httpRequest.open("POST", ENDPOINT_URL + "CommandService", false, Type.Missing, Type.Missing);
            httpRequest.setRequestHeader("Content-Type", "text/xml");
            httpRequest.send(sXmlDoc.InnerXml);


            // (4) 수신XML구성
            strReturn = httpRequest.responseText.ToString();
            sFile = m_XmlFilePath + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "OPNET_Command_" + sCmd + "_OUT.xml";
            // The reply is saved with the _OUT suffix and reloaded to read the result.
            System.IO.File.WriteAllText(sFile, strReturn, Encoding.UTF8);


            if (!System.IO.File.Exists(sFile))
            {
                MessageBox.Show("파일결과 XML파일 Load실패");
                return string.Empty;
            }

            sXmlDoc.Load(sFile);
            string sResultCode = sXmlDoc.GetElementsByTagName("kec:ReturnCode")[0].InnerText.ToString();
            string sResultText = sXmlDoc.GetElementsByTagName("kec:ResponseMsg")[0].InnerText.ToString();
            // The message text is returned for success and failure alike; callers get empty only
            // when the reply file is missing.
            sReceive = sResultText;


            // (5) 결과 처리
            if (sResultCode == "01")
            {
                // On code 01 each listed command except 09 shows its confirmation; codes not
                // listed show nothing.
                switch (sCmd)
                {
                    case "09":
                        break;
                    case "01":
                        MessageBox.Show("발행을 하였습니다.", "확인");
                        break;
                    case "02":
                        MessageBox.Show("국세청 서버로 전송을 요청하였습니다.\n\n서버의 상황에 따라서 전송이 지연 될 수 있으며, 통상 10분이내 전송됩니다.\n\n잠시후 국세청 처리결과를 반드시 확인하셔야 합니다. (국세청 처리가 실패될 수도 있습니다.", "확인");
                        break;
                    case "03":
                        MessageBox.Show("이메일을 재전송하였습니다.", "확인");
                        break;
                    case "04":
                        MessageBox.Show("[국세청 전송취소]처리를 완료하였습니다.", "확인");
                        break;
                }
            }
            else
            {
                // A failure shows the saved reply path and the server's message.
                MessageBox.Show("처리실패- " + sFile + "\n\n오류내용: " + sResultText, "처리실패");
            }


            return sReceive;
        }






        //전자세금계산서 Open.net서비스 요청 - 현재 로긴된 사업자번호 취득
        public static string OPNET_GetSaUpNum()
        {
            return m_sSaUpNo;
        }





        //전자세금계산서 Open.net서비스 요청 - 현재 로긴된 공인인증서 만기일 취득
        public static string OPNET_GetCertifiDate()
        {
            return m_sCertifiDate;
        }





        //전자세금계산서 Open.net서비스 요청 - 현재 로긴된 ID취득
        public static string OPNET_GetUserID()
        {
            return m_sUserID;
        }





        // 전자세금계산서 Open.net서비스 요청 - 사업자번호에 하이픈을 붙인 자료 리턴
        public static string OPNET_FormatNumb(string _strNum)
        {
            string strNum = _strNum;	// 원본
            string strTemp = string.Empty;		// 작업용

            // Hyphens are removed first, so formatted and plain input give the same result.
            strTemp = strNum.Replace("-", "");

            // 10 characters become 3-2-5, so 1234567890 becomes 123-45-67890.
            if (strTemp.Length == 10)
            {
                strNum = strTemp.Substring(0, 3) + "-" + strTemp.Substring(3, 2) + "-" + strTemp.Substring(5);
            }
            else if (strTemp.Length == 13)
            {
                // 13 characters become 6-7.
                strNum = strTemp.Substring(0, 6) + "-" + strTemp.Substring(6);
            }
            else if (strTemp.Length == 24)
            {	//중복발행방지코드 처리
                // 24 characters, the length of codes from OPNET_GetEBillPubCode, become 8-8-8.
                strNum = strTemp.Substring(0, 8) + "-" + strTemp.Substring(8, 8) + "-" + strTemp.Substring(16, 8);
            }

            // Any other length returns the input unchanged, hyphens included.
            return strNum;
        }





        // 전자세금계산서 Open.net서비스 요청 - 승인번호로 과거 전자세금계산서 건을 리턴함(구버전 자료 포함)
        public static DataTable OPNET_GetBillData(string sAppvNo)
        {
            // 전역변수를 로직으로 리턴
            DataTable oldRT = null;		// 구버전 테이블(Ebill 란)
            DataTable headRT = null;		// 헤드정보
            DataTable suplerRT = null;	// 공급자 정보
            DataTable recvRT = null;		// 공급받는자 정보
            DataTable itemRT = null;		// 부품행			
            string sSql = string.Empty;


            // 전세청에 접속후 정보를 요청
            Database conn = new DbMySQL();


            // Looks up a past invoice by approval code in four steps (header, supplier, buyer,
            // items). Any step with no rows shows a message, closes the connection and returns
            // null.
            if (!conn.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                conn.CloseDB(true);
                MessageBox.Show("전자세금계산서 서버접속중 오류가 발행하였습니다.\n\n잠시후 다시 시도하여 주십시오.", "확인");
                return null;
            }



            // 원본정보
            sSql = "select convert(decode(sup_amt_sm,'12345678'), signed) as sup_amt_sm, ";
            // Amount columns pass through the database's decode function with the literal second
            // argument and are converted to signed integers.
            sSql += " convert(decode(tx_sm,'12345678'), signed) as tx_sm, ";
            sSql += " convert(decode(tot_amt,'12345678'), signed) as tot_amt";
            sSql += ", write_dt, etaxbil_cl_cd, etaxbil_knd_cd, rcpt_rqest_tp_cd, srvc_busn_mgmt_no, etaxbil_note, etaxbil_rvs_cs_cd";
            sSql += " from tn_eaaa as a";
            sSql = sSql + " where a.etaxbil_appv_no = '" + priv_SqlEscape(sAppvNo) + "'";
            // Restricted to the logged-in business through m_nBizID, so an invoice of another
            // supplier is not found.
            sSql = sSql + " and a.supler_busnid_id = " + m_nBizID;


            headRT = conn.GetDataTable(sSql, true, false);
            if (headRT.Rows.Count == 0)
            {
                MessageBox.Show("당초 세금계산서 자료를 찾을 수 없습니다.", "확인");
                conn.CloseDB(true);
                return null;
            }



            DataRow dr0 = headRT.Rows[0];




            // 원본 공급자
            sSql = "select main_tx_offcr_nm, main_tx_offcr_telno, main_tx_offcr_email_addr";
            sSql += ", sub_bd_no, busnsect_nm, detail_nm, addr";
            sSql += ", convert(decode(busnid,'12345678'), char) as busnid";
            sSql += ", convert(decode(chief_nm,'12345678'), char) as chief_nm";
            sSql += ", convert(decode(trade_nm,'12345678'), char) as trade_nm";
            sSql += " from tn_eaab";
            sSql = sSql + " where etaxbil_appv_no = '" + priv_SqlEscape(sAppvNo) + "'";
            // busn_knd_cd 01 selects the supplier row; the buyer query below uses 02.
            sSql += " and busn_knd_cd = '01'";

            suplerRT = conn.GetDataTable(sSql, true, false);
            if (suplerRT.Rows.Count == 0)
            {
                MessageBox.Show("당초 세금계산서 공급자 정보 자료를 찾을 수 없습니다.", "확인");
                conn.CloseDB(true);
                return null;
            }


            DataRow dr = suplerRT.Rows[0];



            // 원본 공급받는자
            sSql = "select main_tx_offcr_nm, main_tx_offcr_telno, main_tx_offcr_email_addr";
            sSql += ", sub_tx_offcr_nm, sub_tx_offcr_telno, sub_tx_offcr_email_addr ";
            sSql += ", sub_bd_no, busnsect_nm, detail_nm, addr";
            sSql += ", convert(decode(busnid,'12345678'), char) as busnid";
            sSql += ", convert(decode(chief_nm,'12345678'), char) as chief_nm";
            sSql += ", convert(decode(trade_nm,'12345678'), char) as trade_nm";
            sSql += " from tn_eaab";
            sSql = sSql + " where etaxbil_appv_no = '" + priv_SqlEscape(sAppvNo) + "'";
            sSql += " and busn_knd_cd = '02'";

            recvRT = conn.GetDataTable(sSql, true, false);
            if (recvRT.Rows.Count == 0)
            {
                MessageBox.Show("당초 세금계산서 공급받는자 정보 자료를 찾을 수 없습니다.", "확인");
                conn.CloseDB(true);
                return null;
            }

            DataRow dr1 = recvRT.Rows[0];




            // 원본 부품행
            sSql = "select thng_seqno,thng_purchs_dt, thng_nm, thng_stndrd_nm, thng_qty, thng_untpc, thng_note";
            sSql += ", convert(decode(thng_sup_amt,'12345678'), signed)as thng_sup_amt, convert(decode(thng_tx,'12345678'), signed) as thng_tx";
            sSql += " from tn_eaac";
            sSql = sSql + " where etaxbil_appv_no = '" + priv_SqlEscape(sAppvNo) + "'";
            // Items are ordered by sequence, so the output rows keep the original item order.
            sSql += " order by thng_seqno";

            itemRT = conn.GetDataTable(sSql, true, false);
            if (itemRT.Rows.Count == 0)
            {
                MessageBox.Show("당초 세금계산서 부품 정보 자료를 찾을 수 없습니다.", "확인");
                conn.CloseDB(true);
                return null;
            }



            //우선적으로 ctcl_itemsub1 테이블의 빈 데이터를 가져옴
            sSql = string.Empty;
            // Get_EtaxSql selects one row of empty columns from the local database to get the
            // column set; the row is then removed, leaving an empty table with that schema.
            sSql = Get_EtaxSql();


            //빈 메모리 테이블
            oldRT = GVar.Db.GetDataTable(sSql, true, false);
            oldRT.Rows.RemoveAt(0);




            //본 자료 대입
            for (int i = 0; i < itemRT.Rows.Count; i++)
            {
                // One output row per item, each repeating the header, supplier and buyer values,
                // which is the table shape the validators and the sender expect.
                DataRow newRow = oldRT.NewRow();

                DataRow row = itemRT.Rows[i];

                newRow["midx"] = "";

                newRow["pubcode"] = dr0["srvc_busn_mgmt_no"].ToString();
                newRow["writedate"] = dr0["write_dt"].ToString();
                // tax_type joins the class and kind codes, so class 01 and kind 02 give 0102.
                newRow["tax_type"] = dr0["etaxbil_cl_cd"].ToString() + dr0["ETAXBIL_KND_CD"].ToString();
                // tax_type_real: classes 01/02 give 01, classes 03/04 give 00, and kind 02
                // overrides either one to 02. So 0102 maps back to 02, matching
                // GetTaxTypeCode("02").
                if ((dr0["etaxbil_cl_cd"].ToString() == "01" || dr0["etaxbil_cl_cd"].ToString() == "02"))
                    newRow["tax_type_real"] = "01";
                else if ((dr0["etaxbil_cl_cd"].ToString() == "03" || dr0["etaxbil_cl_cd"].ToString() == "04"))
                    newRow["tax_type_real"] = "00";


                if (dr0["ETAXBIL_KND_CD"].ToString() == "02")
                {
                    newRow["tax_type_real"] = "02";
                }
                newRow["recved_yn"] = dr0["rcpt_rqest_tp_cd"].ToString();
                newRow["remarks_m"] = dr0["etaxbil_note"].ToString();
                newRow["sup_amt_sum"] = dr0["sup_amt_sm"].ToString();
                newRow["vat_sum"] = dr0["tx_sm"].ToString();
                // apptaxcode is set to F on every row read back.
                newRow["apptaxcode"] = "F";
                newRow["changereason"] = dr0["etaxbil_rvs_cs_cd"].ToString();

                // 원본 공급자
                newRow["o_comp_sn"] = dr["busnid"].ToString();
                newRow["o_sub_comp_sn"] = dr["sub_bd_no"].ToString();
                newRow["o_ceo_name"] = dr["chief_nm"].ToString();
                newRow["o_comp_name"] = dr["trade_nm"].ToString();
                newRow["o_biz_status"] = dr["busnsect_nm"].ToString();
                newRow["o_biz_item"] = dr["detail_nm"].ToString();
                newRow["o_addr"] = dr["addr"].ToString();
                newRow["o_tax_charge_name"] = dr["main_tx_offcr_nm"].ToString();
                newRow["o_tax_charge_hpno"] = dr["main_tx_offcr_telno"].ToString();
                newRow["o_tax_charge_email"] = dr["main_tx_offcr_email_addr"].ToString();

                // 원본 공급받는자
                newRow["c_comp_sn"] = dr1["busnid"].ToString();
                newRow["c_sub_comp"] = dr1["sub_bd_no"].ToString();
                newRow["c_ceo_name"] = dr1["chief_nm"].ToString();
                newRow["c_comp_name"] = dr1["trade_nm"].ToString();
                newRow["c_biz_status"] = dr1["busnsect_nm"].ToString();
                newRow["c_biz_item"] = dr1["detail_nm"].ToString();
                newRow["c_addr"] = dr1["addr"].ToString();
                newRow["c_tax_charge_name"] = dr1["main_tx_offcr_nm"].ToString();
                newRow["c_tax_charge_hpno"] = dr1["main_tx_offcr_telno"].ToString();
                newRow["c_tax_charge_email"] = dr1["main_tx_offcr_email_addr"].ToString();
                newRow["c_tax_charge_name2"] = dr1["sub_tx_offcr_nm"].ToString();
                newRow["c_tax_charge_hpno2"] = dr1["sub_tx_offcr_telno"].ToString();
                newRow["c_tax_charge_email2"] = dr1["sub_tx_offcr_email_addr"].ToString();


                // 원본 행
                newRow["seq"] = row["thng_seqno"].ToString();
                newRow["dealdate"] = row["thng_purchs_dt"].ToString();
                newRow["pname"] = row["thng_nm"].ToString();
                // pnorm is not read from the server and is left empty.
                newRow["pnorm"] = "";
                newRow["unit"] = row["thng_stndrd_nm"].ToString();
                newRow["qty"] = row["thng_qty"].ToString();
                newRow["price"] = row["thng_untpc"].ToString();
                newRow["sup_amt"] = row["thng_sup_amt"].ToString();
                newRow["vat"] = row["thng_tx"].ToString();
                newRow["remarks_d"] = row["thng_note"].ToString();

                oldRT.Rows.Add(newRow);
            }

            // The connection is closed here only after all rows are built; the early returns above
            // close it themselves.
            conn.CloseDB(true);

            return oldRT;
        }





        //DB ctcl_itemsub1의 필드만 가진 빈 데이터테이블을 만들기 위한 쿼리를 구성
        public static string Get_EtaxSql()
        {
            string sSql = string.Empty;

            // Every column is an empty string, so the resulting DataTable has string columns with
            // the names the validators, the sender and OPNET_GetBillData use.
            sSql = "select '' as midx, '' as pubcode, '' as writedate, "
                + " '' as tax_type, '' as recved_yn, '' as remarks_m, '' as tax_type_real, "
                + " '' as o_comp_sn, '' as o_sub_comp_sn, '' as o_ceo_name, "

                + " '' as o_comp_name, '' as o_biz_status, '' as o_biz_item, "
                + " '' as o_addr, '' as o_tax_charge_name, '' as o_tax_charge_hpno, "
                + " '' as o_tax_charge_email, '' as c_comp_sn, '' as c_sub_comp, "

                + " '' as c_ceo_name, '' as c_comp_name, '' as c_biz_status, "
                + " '' as c_biz_item, '' as c_addr, '' as c_tax_charge_name, "
                + " '' as c_tax_charge_hpno, '' as c_tax_charge_email, '' as c_tax_charge_name2, "
                + " '' as c_tax_charge_hpno2, '' as c_tax_charge_email2, '' as seq, "
                + " '' as dealdate, '' as pname, '' as pnorm, '' as unit, "

                + " '' as qty, '' as price, '' as sup_amt, "
                + " '' as vat, '' as remarks_d, '' as sup_amt_sum, '' as vat_sum, '' as apptaxcode, '' as sappvno, "

                + " '' as changereason, '' as changebilldate, '' as changebillappv  ";

            return sSql;
        }


        //화면표시용 빈 데이터테이블을 만들기 위한 쿼리를 구성
        public static string Get_EtaxDisPlaySql()
        {
            string sSql = string.Empty;

            // Display variant: writedate and dealdate are left out, and the quantity, price and
            // amount columns are numeric zeros, so they come back typed as numbers.
            sSql = "select '' as midx, '' as pubcode,"
                + " '' as tax_type, '' as recved_yn, '' as remarks_m, '' as tax_type_real, "
                + " '' as o_comp_sn, '' as o_sub_comp_sn, '' as o_ceo_name, "

                + " '' as o_comp_name, '' as o_biz_status, '' as o_biz_item, "
                + " '' as o_addr, '' as o_tax_charge_name, '' as o_tax_charge_hpno, "
                + " '' as o_tax_charge_email, '' as c_comp_sn, '' as c_sub_comp, "

                + " '' as c_ceo_name, '' as c_comp_name, '' as c_biz_status, "
                + " '' as c_biz_item, '' as c_addr, '' as c_tax_charge_name, "
                + " '' as c_tax_charge_hpno, '' as c_tax_charge_email, '' as c_tax_charge_name2, "
                + " '' as c_tax_charge_hpno2, '' as c_tax_charge_email2, '' as seq, "
                + " '' as pname, '' as pnorm, '' as unit, "

                + "  0 as qty, 0 as price, 0 as sup_amt, "
                + "  0 as vat, '' as remarks_d, 0 as sup_amt_sum, 0 as vat_sum, '' as apptaxcode, '' as sappvno, "

                + " '' as changereason, '' as changebilldate, '' as changebillappv  ";

            return sSql;
        }






        // 전자세금계산서 Open.net서비스 요청 - 사업자번호로 busnid_id 값을 리턴 
        public static long Get_Bizno_Id(string sBizNum)
        {
            string sSql;
            DataTable dt;

            // 0 means not found or not connected.
            long ret = 0;


            Database db = new DbMySQL();

            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                db.CloseDB(true);
                return ret;
            }


            sSql = "select busnid_id from tn_aaaa where busnid = '" + priv_SqlEscape(sBizNum) + "'";

            dt = db.GetDataTable(sSql, true, false);

            // Closed before the result is read, since the rows are already in the DataTable.
            db.CloseDB(true);

            if (dt.Rows.Count == 0)
                return ret;

            // busnid_id must be numeric text; long.Parse throws otherwise.
            ret = long.Parse(dt.Rows[0]["busnid_id"].ToString());

            return ret;
        }





        // 전자세금계산서 Open.net서비스 요청 - V3 버전 각종 자료 유효성 검사
        public static bool ETAX_V3_Data_Validation(DataTable _dTable)
        {
            //발행시 공인인증서 만기 체크
            if (!CheckCertifiDateYn())
                return false;

            // Dialog-based checks for one invoice table, returning false at the first problem the
            // user does not accept. Unlike ETAX_Detail_Validation, it compares dates with the PC
            // clock.
            DataRow dr = _dTable.Rows[0];
            DateTime writedate = DateTime.Today;
            string temp;

            // Same DateTime-or-yyyyMMdd handling as the other validators; temp holds the yyyyMMdd
            // form for the month comparisons.
            if (dr["writedate"].GetType().Name == writedate.GetType().Name)
            {
                writedate = Convert.ToDateTime(dr["writedate"].ToString());
                temp = Convert.ToDateTime(dr["writedate"].ToString()).ToString("yyyyMMdd");
            }
            else
            {
                writedate = DateTime.ParseExact(dr["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                temp = dr["writedate"].ToString();
            }


            // 미래일자 점검            
            if (writedate > DateTime.Today)
            {
                MessageBox.Show("작성일자는 미래일자로 할 수 없습니다." + "\n\n상호: " + dr["c_comp_name"].ToString()
                    + "\n\n작성일: " + writedate.ToString("yyyy-MM-dd"), "확인");
                return false;
            }


            //작성일자 유효성
            DateTime dtToday = DateTime.Now;

            // Age in days from now to the write date: 200 days ago gives about -200 and asks for
            // confirmation, while more than 1825 days ago blocks.
            TimeSpan ts = (writedate - dtToday);
            double lnDeaiff = ts.TotalDays;

            if (lnDeaiff < (-1825))  //5년초과 경우 작성일자 유효성 
            {
                MessageBox.Show("작성일자가 너무 오래되었습니다." + "\n\n상호: " + dr["c_comp_name"].ToString()
                    + "\n\n작성일: " + writedate.ToString("yyyy-MM-dd"), "확인");
                return false;
            }
            else if (lnDeaiff < (-180))  //6개월초과 경우 작성일자 유효성 
            {
                if (MessageBox.Show("작성일자가 6개월이상 지난건이 발견되었습니다. 정말 발행하시겠습니까?" + "\n\n상호: " + dr["c_comp_name"].ToString()
                    + "\n\n작성일: " + writedate.ToString("yyyy-MM-dd"), "확인"
                    , MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return false;
            }

            // 사업자번호 유효성 점검
            if (dr["o_comp_sn"].ToString() == "")
            {
                MessageBox.Show("공급자의 사업자 등록번호가 입력되지 않았습니다.");
                return false;
            }

            if (!DataVerify.IsValidSaUpNumb(dr["o_comp_sn"].ToString(), false))
            {
                MessageBox.Show(string.Format("공급자의 사업자등록번호({0})가 올바른 형식이 아니기 때문에\n\n전자계산서를 발행 할 수 없습니다.",
                                        dr["o_comp_sn"].ToString()) + "\n\n먼저 [기초등록-사업장관리]에서 사업자등록번호를 입력 후 다시 시도바랍니다.", "확인");
                return false;
            }
            if (dr["o_sub_comp_sn"].ToString() != "")
            {
                if (!GMod.IsValidateNumber(dr["o_sub_comp_sn"].ToString()) || dr["o_sub_comp_sn"].ToString().Length != 4)
                {
                    MessageBox.Show("공급자 종사업장번호 형식이 잘못되었습니다. 숫자4자리만 허용됩니다."
                        + "\n\n상호: " + dr["c_comp_name"].ToString() + "\n\n종사업장번호: " + dr["o_sub_comp_sn"].ToString(), "확인");
                    return false;
                }

            }


            // 특수문자 검사
            if (!IsValidateText(dr["o_comp_name"].ToString(), "공급자 상호", 70))
            {
                return false;
            }
            if (!IsValidateText(dr["o_ceo_name"].ToString(), "공급자 대표자명", 30))
            {
                return false;
            }
            if (!IsValidateText(dr["o_addr"].ToString(), "공급자 주소", 150))
            {
                return false;
            }
            if (!IsValidateText(dr["o_biz_status"].ToString(), "공급자 업태", 80))
            {
                return false;
            }
            if (!IsValidateText(dr["o_biz_item"].ToString(), "공급자 업종", 80))
            {
                return false;
            }
            if (!IsValidateText(dr["o_tax_charge_name"].ToString(), "공급자 담당자명", 30))
            {
                return false;
            }
            if (!IsValidateText(dr["o_tax_charge_hpno"].ToString(), "공급자 전화번호", 20))
            {
                return false;
            }
            if (dr["o_tax_charge_email"].ToString() != "")
            {
                if (!ZalneVia.DataVerify.IsValidEmail(dr["o_tax_charge_email"].ToString()))
                {
                    MessageBox.Show("공급자 이메일이 형식에 맞지 않습니다."
                        + "\n\n입력된 e메일: " + dr["o_tax_charge_email"].ToString(), "확인");
                    return false;
                }
                // The email length limit here is 40, smaller than the 50 used with
                // IsValidateText_Mutil.
                if (!IsValidateText(dr["o_tax_charge_email"].ToString(), "공급자 e메일", 40))
                {
                    return false;
                }
            }



            // 사업자번호 유효성 점검
            if (dr["c_comp_sn"].ToString() == "")
            {
                MessageBox.Show("공급받는자의 사업자 등록번호가 입력되지 않았습니다.");
                return false;
            }

            bool bRet = true;

            //============================
            switch (dr["c_comp_sn"].ToString().Length)
            {
                case 10:
                    if (!DataVerify.IsValidSaUpNumb(dr["c_comp_sn"].ToString()))
                    {
                        MessageBox.Show("공급받는자의 사업자등록번호(" + dr["c_comp_sn"].ToString() + ")가 올바른 형식이 아니기 때문에\n\n"
                                        + "전자계산서를 발행 할 수 없습니다." + "\n\n먼저 [기초등록-거래처등록관리]에서 사업자등록번호를 입력 후 다시 시도바랍니다.", "확인");
                        bRet = false;
                    }
                    break;
                case 13:
                    if (!DataVerify.IsValidJuMinNumb(dr["c_comp_sn"].ToString()))
                    {
                        MessageBox.Show("공급받는자의 주민등록번호(" + dr["c_comp_sn"].ToString() + ")가 올바른 형식이 아니기 때문에\n\n"
                                        + "전자계산서를 발행 할 수 없습니다." + "\n\n먼저 [기초등록-거래처등록관리]에서 주민등록번호를 입력 후 다시 시도바랍니다.", "확인");
                        bRet = false;
                    }
                    break;
                default:
                    MessageBox.Show(string.Format("공급받는자의 사업자등록번호(개인=주민등록번호)({0})가 올바른 형식이 아닙니다.", dr["c_comp_sn"].ToString())
                                                 + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    bRet = false;
                    break;
            }
            if (!bRet)
            {
                return false;
            }




            // (3-1) 종사업장번호 점검
            if (dr["c_sub_comp"].ToString() != "")
            {
                if (!GMod.IsValidateNumber(dr["c_sub_comp"].ToString()) || dr["c_sub_comp"].ToString().Length != 4)
                {
                    MessageBox.Show("공급받는자 종사업장번호 형식이 잘못되었습니다. 숫자4자리만 허용됩니다."
                        + "\n\n상호: " + dr["c_comp_name"].ToString() + "\n\n종사업장번호: " + dr["c_sub_comp"].ToString(), "확인");
                    return false;
                }
            }

            // 특수문자 사용제한
            if (!IsValidateText(dr["c_comp_name"].ToString(), "공급받는자 상호", 70))
            {
                return false;
            }
            if (!IsValidateText(dr["c_ceo_name"].ToString(), "공급받는자 대표자명", 30))
            {
                return false;
            }
            if (!IsValidateText(dr["c_addr"].ToString(), "공급받는자 주소", 150))
            {
                return false;
            }
            if (!IsValidateText(dr["c_biz_status"].ToString(), "공급받는자 업태", 80))
            {
                return false;
            }
            if (!IsValidateText(dr["c_biz_item"].ToString(), "공급받는자 업종", 80))
            {
                return false;
            }
            if (!IsValidateText(dr["c_tax_charge_name"].ToString(), "공급받는자 주담당자명", 30))
            {
                return false;
            }
            if (!IsValidateText(dr["c_tax_charge_hpno"].ToString(), "공급받는자 주담당 전화번호", 20))
            {
                return false;
            }
            if (!IsValidateText(dr["c_tax_charge_name2"].ToString(), "공급받는자 부담당자명", 30))
            {
                return false;
            }
            if (!IsValidateText(dr["c_tax_charge_hpno2"].ToString(), "공급받는자 부담당 전화번호", 20))
            {
                return false;
            }



            // Primary buyer email: the format is checked only when present, while the length check
            // below always runs and passes for empty text.
            if (dr["c_tax_charge_email"].ToString() != "" &&
                !ZalneVia.DataVerify.IsValidEmail(dr["c_tax_charge_email"].ToString()))
            {
                MessageBox.Show("공급받는자의 주담당 이메일이 형식에 맞지 않습니다."
                    + "\n\n입력된 e메일: " + dr["c_tax_charge_email"].ToString(), "확인");
                return false;
            }
            if (!IsValidateText(dr["c_tax_charge_email"].ToString(), "공급자받는자 주담당 e메일", 40))
            {
                return false;
            }

            if (dr["c_tax_charge_email2"].ToString() != "")
            {
                if (!ZalneVia.DataVerify.IsValidEmail(dr["c_tax_charge_email2"].ToString()))
                {
                    MessageBox.Show("공급받는자의 주담당 이메일이 형식에 맞지 않습니다."
                        + "\n\n입력된 e메일: " + dr["c_tax_charge_email2"].ToString(), "확인");
                    return false;
                }
                if (!IsValidateText(dr["c_tax_charge_email2"].ToString(), "공급자받는자 부담당 e메일", 40))
                {
                    return false;
                }
            }



            double _sum1 = double.Parse(dr["sup_amt_sum"].ToString());
            double _sum2 = double.Parse(dr["vat_sum"].ToString());


            // 공급가액, 세액 합산 점검
            if (_sum1 + _sum2 == 0)
            {
                if (dr["changereason"].ToString() != "01")
                {
                    MessageBox.Show("공급가액, 세액이 모두 0원입니다." + "\n\n(수정세금계산서 [기재사항 착오 정정]만 0원 발행 가능)"
                        + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }
                else
                {
                    // With reason 01 a zero invoice needs explicit confirmation; Yes is the
                    // default button.
                    if (MessageBoxResult.No == MessageBox.Show("공급가액, 세액이 모두 0원입니다." + "\n\n"
                                                                    + "상호: " + dr["c_comp_name"].ToString()
                                                                    + "\n\n그래도 발행하시겠습니까?"
                                                                , "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                        return false;
                }
            }


            if (_sum2 != 0 && Math.Sign(_sum1) != Math.Sign(_sum2))
            {
                MessageBox.Show("공급가액과 부가세의 부호가 다릅니다."
                    + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                return false;
            }
            if (_sum2 != 0)
            {
                if (dr["tax_type"].ToString() == "0102" || dr["tax_type"].ToString() == "0202" || dr["tax_type"].ToString() == "0301" || dr["tax_type"].ToString() == "0401")
                {
                    MessageBox.Show("면세계산서 또는 영세율 자료에 부가세가 입력되어 있습니다."
                        + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }
            }
            if (_sum1 != Math.Round(_sum1))
            {
                MessageBox.Show("공급가액에 소수점이 포함되어 있습니다."
                    + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                return false;
            }
            if (_sum2 != Math.Round(_sum2))
            {
                MessageBox.Show("부가세에 소수점이 포함되어 있습니다."
                    + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                return false;
            }
            // Tax as large as supply needs confirmation here, where ETAX_Detail_Validation sets
            // question 3.
            if (_sum2 != 0 && Math.Abs(_sum1) <= Math.Abs(_sum2))
            {
                if (MessageBoxResult.No == MessageBox.Show("세액이 공급가액보다 크거나 같습니다." + "\n\n상호: " + dr["c_comp_name"].ToString()
                                        + "\n\n공급가액: " + _sum1.ToString() + "\n\n부가세: " + _sum2.ToString()
                                        + "\n\n그래도 발행하시겠습니까?"
                                        , "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                    return false;
            }




            // 각각 부품행마다 점검
            double total1 = 0;
            double total2 = 0;

            for (int i = 0; i < _dTable.Rows.Count; i++)
            {
                DataRow row = _dTable.Rows[i];

                // 특수문자 입력검사
                if (!IsValidateText(row["pname"].ToString(), "부품명", 100))
                {
                    return false;
                }
                if (!IsValidateText(row["unit"].ToString(), "규격", 60))
                {
                    return false;
                }
                if (!IsValidateText(row["remarks_d"].ToString(), "부품비고", 100))
                {
                    return false;
                }


                // 부호 점검
                total1 = double.Parse(row["sup_amt"].ToString());
                total2 = double.Parse(row["vat"].ToString());

                // Deal dates are checked whether or not the deal-date setting is on, and an empty
                // deal date passes both tests.
                if (row["dealdate"].GetType().Name == writedate.GetType().Name)
                {
                    string tempDate;

                    // A DateTime-typed column can still hold empty text, so only non-empty values
                    // are converted.
                    if (row["dealdate"].ToString() != "")
                        tempDate = Convert.ToDateTime(row["dealdate"].ToString()).ToString("yyyyMMdd");
                    else
                        tempDate = string.Empty;

                    if (tempDate != "" && tempDate.Length != 8)
                    {
                        MessageBox.Show(row["seq"].ToString() + "번째 줄의 거래일자가 잘못된 형식입니다."
                            + "\n\n상호:" + dr["c_comp_name"].ToString(), "확인");
                        return false;
                    }

                    // The same-month check is skipped for reason 01 and for empty deal dates.
                    if (dr["changereason"].ToString() != "01" && tempDate != "" && temp.Substring(0, 6) != tempDate.Substring(0, 6))
                    {
                        MessageBox.Show(row["seq"].ToString() + "번째 줄의 거래일자와 작성일자가 동일월이 아닙니다."
                            + "\n\n상호:" + dr["c_comp_name"].ToString(), "확인");
                        return false;
                    }


                }
                else
                {
                    string tempDate = row["dealdate"].ToString();

                    if (tempDate != "" && tempDate.Length != 8)
                    {
                        MessageBox.Show(row["seq"].ToString() + "번째 줄의 거래일자가 잘못된 형식입니다."
                            + "\n\n상호:" + dr["c_comp_name"].ToString(), "확인");
                        return false;
                    }

                    if (dr["changereason"].ToString() != "01" && tempDate != "" && temp.Substring(0, 6) != tempDate.Substring(0, 6))
                    {
                        MessageBox.Show(row["seq"].ToString() + "번째 줄의 거래일자와 작성일자가 동일월이 아닙니다."
                            + "\n\n상호:" + dr["c_comp_name"].ToString(), "확인");

                        return false;
                    }

                }


                if (total2 != 0 && Math.Sign(total1) != Math.Sign(total2))
                {
                    MessageBox.Show(row["seq"].ToString() + "번째 부품의 공급가액과 부가세의 부호가 다릅니다."
                            + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }

                // 소수점 입력 점검
                if (total1 != Math.Round(total1))
                {
                    MessageBox.Show(row["seq"].ToString() + "번째 부품의 공급가액에 소수점이 포함되어 있습니다."
                            + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }
                if (total2 != Math.Round(total2))
                {
                    MessageBox.Show(row["seq"].ToString() + "번째 부품의 부가세에 소수점이 포함되어 있습니다."
                        + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }
                if (total2 != 0)
                {
                    if (dr["tax_type"].ToString() == "0102" || dr["tax_type"].ToString() == "0202" || dr["tax_type"].ToString() == "0301" || dr["tax_type"].ToString() == "0401")
                    {
                        MessageBox.Show("면세계산서 또는 영세율 자료(" + row["seq"].ToString() + "번째 부품)에 부가세가 입력되어 있습니다."
                                + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                        return false;
                    }
                }


                // 내역합산이 헤더합산과 일치하는지 확인
                double tot1 = 0;
                double tot2 = 0;

                // Same full-table totals comparison as in ETAX_Detail_Validation, with a dialog
                // naming the buyer.
                for (int j = 0; j < _dTable.Rows.Count; j++)
                {
                    DataRow thisRow = _dTable.Rows[j];

                    tot1 = tot1 + double.Parse(thisRow["sup_amt"].ToString());
                    tot2 = tot2 + double.Parse(thisRow["vat"].ToString());
                }

                if (double.Parse(dr["sup_amt_sum"].ToString()) != tot1)
                {
                    MessageBox.Show("내역의 공급가액 합산과 [합계란의 공급가액]이 일치하지 않습니다."
                            + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }
                if (double.Parse(dr["vat_sum"].ToString()) != tot2)
                {
                    MessageBox.Show("내역의 세액 합산과 [합계란의 세액]이 일치하지 않습니다."
                            + "\n\n상호: " + dr["c_comp_name"].ToString(), "확인");
                    return false;
                }








            }

            return true;
        }




        // 전자세금계산서 Open.net서비스 요청 - V3 버전 각종 자료 유효성 검사(수정세금계산서)
        public static bool ETAX_V3_Data2_Validation(DataTable _dTable_New, DataTable _dTable_Old)
        {
            //발행시 공인인증서 만기 체크
            if (!CheckCertifiDateYn())
                return false;

            // Row 0 of the new amended invoice is compared with row 0 of the original; both tables
            // need at least one row.
            DataRow dr = _dTable_New.Rows[0];
            DataRow dr2 = _dTable_Old.Rows[0];

            // 승인번호/ 발행일자 검사
            if (dr["changebillappv"].ToString() == "")
            {
                MessageBox.Show("수정세금계산서의 당초 승인번호를 알수 없습니다.");
                return false;
            }
            if (dr["changebilldate"].ToString() == "")
            {
                MessageBox.Show("수정세금계산서의 당초 작성일자를 알수 없습니다.");
                return false;
            }




            // 공급자사업자번호
            if (dr["o_comp_sn"].ToString() != dr2["o_comp_sn"].ToString())
            {
                // The supplier number must match exactly, hyphens included.
                MessageBox.Show("수정세금계산서와 당초세금계산서의 공급자가 서로 다릅니다."
                                + "\n\n수정세금계산서:" + dr["o_comp_sn"].ToString() + " " + dr["o_comp_name"].ToString()
                                + "\n\n당초세금계산서:" + dr2["o_comp_sn"].ToString() + " " + dr2["o_comp_name"].ToString(), "확인");
                return false;
            }
            // 공급받는자사업자번호
            if (dr["c_comp_sn"].ToString() != dr2["c_comp_sn"].ToString())
            {

                // A different buyer is allowed only for reason 01 and only after confirmation;
                // other reasons stop.
                if (dr["changereason"].ToString() == "01")
                {
                    if (MessageBoxResult.No == MessageBox.Show("수정세금계산서와 당초세금계산서의 공급받는자가 서로 다릅니다."
                                                            + "\n\n수정세금계산서:" + dr["c_comp_sn"].ToString() + " " + dr["c_comp_name"].ToString()
                                                            + "\n\n당초세금계산서:" + dr2["c_comp_sn"].ToString() + " " + dr2["c_comp_name"].ToString() + "\n\n"
                                                            + "수정세금계산서 발행 가능여부에 대해서 반드시 국세청에 문의후 처리바랍니다." + "\n\n정말 수정계산서를 발행하시겠습니까?", "확인"
                                                            , MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                        return false;
                }
                else
                {
                    MessageBox.Show("수정세금계산서와 당초세금계산서의 공급받는자가 서로 다릅니다."
                                    + "\n\n수정세금계산서:" + dr["c_comp_sn"].ToString() + " " + dr["c_comp_name"].ToString()
                                    + "\n\n당초세금계산서:" + dr2["c_comp_sn"].ToString() + " " + dr2["c_comp_name"].ToString(), "확인");
                    return false;
                }
            }

            // 작성일자(수정사유가 '01'인경우 수정가능)

            string sTodayS, sTodayC;
            DateTime today = DateTime.Today;
            // Both dates are brought to yyyyMMdd for comparison and to yyyy-MM-dd for display.
            if (dr["writedate"].GetType().Name == today.GetType().Name)
            {
                sTodayS = Convert.ToDateTime(dr["writedate"].ToString()).ToString("yyyyMMdd");
                sTodayC = Convert.ToDateTime(dr["writedate"].ToString()).ToString("yyyy-MM-dd");
            }
            else
            {
                sTodayS = dr["writedate"].ToString();
                sTodayC = DateTime.ParseExact(dr["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)
                    .ToString("yyyy-MM-dd");
            }

            string _sTodayS, _sTodayC;
            if (dr2["writedate"].GetType().Name == today.GetType().Name)
            {
                _sTodayS = Convert.ToDateTime(dr2["writedate"].ToString()).ToString("yyyyMMdd");
                _sTodayC = Convert.ToDateTime(dr2["writedate"].ToString()).ToString("yyyy-MM-dd");
            }
            else
            {
                _sTodayS = dr2["writedate"].ToString();
                _sTodayC = DateTime.ParseExact(dr2["writedate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)
                    .ToString("yyyy-MM-dd");
            }

            //수정사유가 [내국신용장]/[이중발행]인 경우 작성일자 변경 불가
            if (sTodayS != _sTodayS)
            {
                // When the dates differ, reasons 05 and 06 are refused, 01 asks for confirmation,
                // and 02–04 pass without a prompt.
                if (dr["changereason"].ToString() == "05" || dr["changereason"].ToString() == "06")
                {
                    MessageBox.Show("수정세금계산서와 당초세금계산서의 작성일자가 서로 다릅니다."
                                    + "\n\n수정세금계산서:" + sTodayC
                                    + "\n\n당초세금계산서:" + _sTodayC + "\n\n"
                                    + "수정사유가 [기재사항 착오][공급가액 변동][재화환입][계약의 해제]인 경우만 수정가능합니다.", "확인");
                    return false;
                }

                if ((dr["changereason"].ToString() == "01"))
                {
                    if (MessageBoxResult.No == MessageBox.Show("기재사항 착오정정 사유 중 [작성연월일을 잘못 기재한 경우]만 작성일자 수정이 가능합니다." + "\n\n"
                                                                                    + "단, 발급시기에 적법하게 세금계산서를 발급하지 아니한 경우 작성년월일 착오기재로 수정세금계산서를 발급할 수 없으므로"
                                                                                    + "\n\n반드시 국세청에 문의후 처리바랍니다." + "\n\n수정세금계산서:" + sTodayC + "\n\n당초세금계산서:" + _sTodayC + "\n\n정말 수정계산서를 발행하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                        return false;
                }
            }



            // 이중발행, 재화환입, 계약의해제는 마이너스 금액만 가능
            if (dr["changereason"].ToString() == "06" || dr["changereason"].ToString() == "03" || dr["changereason"].ToString() == "04")
            {
                // Reasons 06, 03 and 04 need a negative grand total: -1000 with tax -100 passes,
                // while 0 or any positive total fails.
                if (double.Parse(dr["sup_amt_sum"].ToString()) + double.Parse(dr["vat_sum"].ToString()) >= 0)
                {
                    MessageBox.Show("수정사유가 [이중발행 정정], [재화환입], [계약의해제]인 경우 마이너스(-) 금액만 가능합니다.", "확인");
                    return false;
                }
            }



            // 수정사유가 내국신용장 인경우 세액은 0으로 기입해야 함.
            //수정사유  05. 내국신용장개설(취소)
            if (dr["changereason"].ToString() == "05")
            {
                // Reason 05 needs the new invoice's tax sum to be exactly 0.
                if (double.Parse(dr["vat_sum"].ToString()) != 0)
                {
                    MessageBox.Show("수정사유가 [내국신용장개설]인 경우 새로 작성하는 세금계산서는 영세율(세액=0)만 가능합니다.", "확인");
                    return false;
                }
            }




            return true;
        }





        // 전자세금계산서 Open.net서비스 요청 - 특수문자, Byte수 점검
        public static bool IsValidateText(string sText, string sTitle, int iMaxLen = 0)
        {
            // Empty text passes without any check.
            if (sText == "" || sText == String.Empty)
            {
                return true;
            }

            // 특수문자 검사
            if (sText.IndexOf("<") > 0)
            {
                // Yes replaces both angle brackets with square brackets, and No fails the field.
                // The replacement changes only this local copy, so the caller's value stays as it
                // was and only the length check sees the new text.
                if (MessageBoxResult.Yes == MessageBox.Show("[" + sTitle + " - " + sText + "]에 제한된 특수문자(<)가 발견되었습니다."
                    + "\n\n해당문자를 '[' 로 바꾼후 발행하시겠습니까?", "확인"
                    , MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                {
                    sText = sText.Replace("<", "[");
                    sText = sText.Replace(">", "]");
                }
                else
                {
                    return false;
                }
            }

            // A second prompt appears only if a closing bracket is still present after the first
            // step.
            if (sText.IndexOf(">") > 0)
            {
                if (MessageBoxResult.Yes == MessageBox.Show("[" + sTitle + " - " + sText + "]에 제한된 특수문자(>)가 발견되었습니다."
                    + "\n\n해당문자를 ']' 로 바꾼후 발행하시겠습니까?", "확인"
                    , MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes))
                {
                    sText = sText.Replace("<", "[");
                    sText = sText.Replace(">", "]");
                }
                else
                {
                    return false;
                }
            }

            // & is swapped for the full-width ＆ before measuring, so the length counted is that of
            // the replaced text.
            sText = sText.Replace("&", "＆");

            // 글자수 체크
            if (iMaxLen > 0)
            {
                // StringUtil.GetKoreanLength gives the length compared with iMaxLen; an iMaxLen of
                // 0 or less turns the check off.
                int tempCnt = StringUtil.GetKoreanLength(sText);

                if (tempCnt > iMaxLen)
                {
                    MessageBox.Show(sTitle + "의 글자수가 너무 깁니다" + "\n\n길이를 줄인후 발행하셔야 합니다"
                        + "\n\n데이터: " + sText + "\n\n현재길이: " + tempCnt.ToString() + ", 허용길이:" + iMaxLen.ToString(), "확인");
                    return false;
                }

            }

            return true;
        }




        // 전자세금계산서 Open.net서비스 요청 - 특수문자, Byte수 점검
        public static bool IsValidateText_Mutil(string sText, string sTitle, int iMaxLen, out string _sTemp)
        {
            // Same rules as IsValidateText but without prompts; the only failure is length, and
            // its message is returned through _sTemp.
            _sTemp = string.Empty;

            if (sText == "" || sText == String.Empty)
            {
                return true;
            }

            //자동치환
            if (sText.IndexOf("<") > 0)
            {
                // Brackets are replaced without asking, in the local copy only.
                sText = sText.Replace("<", "[");
                sText = sText.Replace(">", "]");
            }

            if (sText.IndexOf(">") > 0)
            {
                sText = sText.Replace("<", "[");
                sText = sText.Replace(">", "]");
            }

            sText = sText.Replace("&", "＆");

            // 글자수 체크
            if (iMaxLen > 0)
            {
                int tempCnt = StringUtil.GetKoreanLength(sText);

                if (tempCnt > iMaxLen)
                {
                    _sTemp = sTitle + "의 글자수가 너무 깁니다.\n" + "길이를 줄인후 발행하셔야 합니다.\n"
                        + "데이터: " + sText + "\n" + "[현재길이: " + tempCnt.ToString() + ", 허용길이:" + iMaxLen.ToString() + "]";
                    return false;
                }
            }

            return true;
        }







        // 전자세금계산서 Open.net서비스 요청 - SMS전송
        private static bool SendSms(DataRow _dRow, Window _wnd)
        {
            string _fromHP = _dRow["o_tax_charge_hpno"].ToString();
            string _toHP = _dRow["c_tax_charge_hpno"].ToString();

            // Hyphens are dropped from both numbers before use.
            _fromHP = _fromHP.Replace("-", "");
            _toHP = _toHP.Replace("-", "");

            if (_toHP == string.Empty)
                return false;

            // The recipient must begin with 01; other numbers get no SMS and false is returned.
            if (_toHP.Substring(0, 2) != "01")
                return false;

            if (_toHP == "")
                _toHP = "010-000-0000";

            string _msg;
            // Message: the supplier name cut by StringUtil.GetWordByByte to 20, then the email
            // when present, and the whole text cut to 80.
            if (_dRow["c_tax_charge_email"].ToString() == "")
                _msg = StringUtil.GetWordByByte(_dRow["o_comp_name"].ToString(), 20) + "로부터 세금계산서 발급";
            else
                _msg = StringUtil.GetWordByByte(_dRow["o_comp_name"].ToString(), 20) + "로부터 세금계산서 발급. 수신메일:" + _dRow["c_tax_charge_email"].ToString();

            _msg = StringUtil.GetWordByByte(_msg, 80);

            long _rewardPoint;


            // The reward point output is not read; success depends only on the call's result.
            if (!PhpBridgeDialog.SmsSend(_wnd, m_sUserID, m_sUserPWD, _msg, _fromHP, _toHP, AppKinds.CS.ToString(), out  _rewardPoint, false))
                return false;

            return true;
        }





        //서버 퍼블릭 IP 획득
        public static string GetPublicIP()
        {
            string aa = "";

            Database db = new DbMySQL();

            // Returns empty on connection failure or when no row comes back.
            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                    , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                    , ";allow user variables=true;"))
            {
                db.CloseDB(true);
            }
            else
            {
                // MySQL reports in PROCESSLIST.HOST the client address as the server sees this
                // connection, normally as host:port.
                string query = "SELECT `HOST` FROM `information_schema`.`PROCESSLIST` WHERE ID = CONNECTION_ID()";

                DataTable dt = db.GetDataTable(query, true, false);
                if (dt.Rows.Count == 0)
                {
                    db.CloseDB(true);
                }
                else
                {
                    aa = dt.Rows[0]["HOST"].ToString();
                }
            }

            db.CloseDB(true);

            return aa;
        }



        // 전자세금계산서 Open.net서비스 요청 - 이중발행건수 체크
        public static bool OPNET_GetIsDupBill(string _sBuyBizNo, string _sWritedate, double _dAmount, double _dVat, out int _iCnt)
        {
            long nBuyBizNoID;
            string sSql;
            DataTable buyBizIDRT = null;
            DataTable cntRT = null;
            DataTable cntminusRT = null;


            // _iCnt starts at 1, so every early false return reports one match.
            _iCnt = 1;

            // 전세청에 접속후 정보를 요청
            Database conn = new DbMySQL();


            // Counts earlier invoices with the same write date, supplier, buyer, supply and tax.
            // Returns true when counting worked, with the result in _iCnt.
            if (!conn.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(EBILL_DB_PWD, GVar.CRYPT_KEY)
                , ";allow user variables=true;"))
            {
                conn.CloseDB(true);
                MessageBox.Show("전자세금계산서 서버접속중 오류가 발행하였습니다.\n\n잠시후 다시 시도하여 주십시오.", "확인");
                return false;
            }


            //공급받는자 ID 취득
            sSql = "select BUSNID_ID";
            sSql += " from tn_aaaa";
            sSql = sSql + " where BUSNID = '" + priv_SqlEscape(_sBuyBizNo) + "'";


            buyBizIDRT = conn.GetDataTable(sSql, true, false);
            if (buyBizIDRT.Rows.Count == 0)
            {
                conn.CloseDB(true);
                MessageBox.Show("중복발행건수 존재여부 확인 중 오류가 발생하였습니다."
                    + "\n\n오류내용 : 공급받는자를 알수 없습니다.", "확인");
                return false;
            }
            // The buyer must exist in tn_aaaa; its busnid_id is used as a number in the count
            // query.
            nBuyBizNoID = long.Parse(buyBizIDRT.Rows[0]["BUSNID_ID"].ToString());

            //중복발행 건수 점검쿼리
            sSql = "select count(*) as cnt";
            sSql += " from tn_eaaa as a";
            sSql = sSql + " where a.WRITE_DT = '" + priv_SqlEscape(_sWritedate) + "'";
            sSql = sSql + " and a.SUPLER_BUSNID_ID = " + m_nBizID;
            sSql = sSql + " and a.DMDER_BUSNID_ID = " + nBuyBizNoID;
            // Amounts are matched after decoding on the server, with the doubles appended through
            // ToString, such as 1000 and 100.
            sSql = sSql + " and DECODE(a.SUP_AMT_SM,'12345678') = " + _dAmount;
            sSql = sSql + " and DECODE(a.TX_SM,'12345678') = " + _dVat;
            // Rows with status D are left out of the count.
            sSql += " and a.SND_STATUS_CD<>'D'";


            cntRT = conn.GetDataTable(sSql, true, false);
            if (cntRT.Rows.Count == 0)
            {
                conn.CloseDB(true);
                MessageBox.Show("이중발행건수 존재여부 확인 중 오류가 발생하였습니다.", "확인");
                return false;
            }


            DataRow dr = cntRT.Rows[0];
            _iCnt = Int32.Parse(dr["cnt"].ToString());

            // 반대로 검색(2016-01-16)
            if (_iCnt > 1)
            {
                // With more than one match, invoices with exactly the negated amounts are
                // subtracted: 3 matches of 1000/100 and 1 of -1000/-100 give 2.
                sSql = "select count(*) as cnt";
                sSql += " from tn_eaaa as a";
                sSql = sSql + " where a.WRITE_DT = '" + priv_SqlEscape(_sWritedate) + "'";
                sSql = sSql + " and a.SUPLER_BUSNID_ID = " + m_nBizID;
                sSql = sSql + " and a.DMDER_BUSNID_ID = " + nBuyBizNoID;
                sSql = sSql + " and DECODE(a.SUP_AMT_SM,'12345678') = " + (_dAmount * -1);
                sSql = sSql + " and DECODE(a.TX_SM,'12345678') = " + (_dVat * -1);
                sSql += " and a.SND_STATUS_CD<>'D'";

                cntminusRT = conn.GetDataTable(sSql, true, false);
                if (cntminusRT.Rows.Count == 0)
                {
                    conn.CloseDB(true);
                    MessageBox.Show("이중발행건수 존재여부 확인 중 오류가 발생하였습니다.", "확인");
                    return false;
                }
                DataRow dr1 = cntminusRT.Rows[0];
                _iCnt = _iCnt - Int32.Parse(dr1["cnt"].ToString());
            }

            conn.CloseDB(true);
            return true;
        }






        // 전자세금계산서 Open.net서비스 요청 - 수정사유와 [-,0]일때만 비고작성
        public static void GetChangeEtaxBigo(DataRow _dROriginal)
        {
            //2016-02-19 "remarks_m" => 매출자료 인쇄를 이용한 자료추가
            //2016-02-20 "remarks_m" => 다중 세금계산서 발행을 이용한 자료추가

            DateTime changeBillDate = DateTime.ParseExact(_dROriginal["changebilldate"].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

            // changebilldate is parsed before the type test, so every row passed in needs a valid
            // yyyyMMdd date there. Only amended types (prefix 02 or 04) are changed, and unlike in
            // the sender, reasons 01 and 06 always overwrite the remarks.
            if (_dROriginal["tax_type"].ToString().Substring(0, 2) == "02" || _dROriginal["tax_type"].ToString().Substring(0, 2) == "04")
            {
                switch (_dROriginal["changereason"].ToString())
                {
                    case "01":
                        _dROriginal["remarks_m"] = "당초 승인번호(" + OPNET_FormatNumb(_dROriginal["changebillappv"].ToString()) + ")";
                        break;
                    case "06":
                        _dROriginal["remarks_m"] = "당초 승인번호(" + OPNET_FormatNumb(_dROriginal["changebillappv"].ToString()) + ")";
                        break;

                    case "02":
                        //"비고"항목 자동추가
                        _dROriginal["remarks_m"] = "";
                        _dROriginal["remarks_m"] = "당초 작성일자(" + changeBillDate.ToString("yyyy-MM-dd") + ")";
                        if (_dROriginal["remarks_m"].ToString() != "")
                        {
                            _dROriginal["remarks_m"] = _dROriginal["remarks_m"].ToString() + ",";
                        }
                        _dROriginal["remarks_m"] = _dROriginal["remarks_m"].ToString() + "당초 승인번호(" + OPNET_FormatNumb(_dROriginal["changebillappv"].ToString()) + ")";

                        break;

                    case "03":
                        //"비고"항목 자동추가
                        _dROriginal["remarks_m"] = "";
                        _dROriginal["remarks_m"] = "당초 작성일자(" + changeBillDate.ToString("yyyy-MM-dd") + ")";
                        if (_dROriginal["remarks_m"].ToString() != "")
                        {
                            _dROriginal["remarks_m"] = _dROriginal["remarks_m"].ToString() + ",";
                        }
                        _dROriginal["remarks_m"] = _dROriginal["remarks_m"].ToString() + "당초 승인번호(" + OPNET_FormatNumb(_dROriginal["changebillappv"].ToString()) + ")";
                        break;

                    case "04":
                        //"비고"항목 자동추가
                        _dROriginal["remarks_m"] = "";
                        _dROriginal["remarks_m"] = "당초 작성일자(" + changeBillDate.ToString("yyyy-MM-dd") + ")";
                        if (_dROriginal["remarks_m"].ToString() != "")
                        {
                            _dROriginal["remarks_m"] = _dROriginal["remarks_m"].ToString() + ",";
                        }
                        _dROriginal["remarks_m"] = _dROriginal["remarks_m"].ToString() + "당초 승인번호(" + OPNET_FormatNumb(_dROriginal["changebillappv"].ToString()) + ")";
                        break;
                }



                // AcceptChanges marks the row unchanged, so the new remarks do not count as a
                // pending edit.
                _dROriginal.AcceptChanges();
            }
        }






        //재로그인을 요청하는 함수 
        public static void IDinit()
        {
            // 전역변수 초기화
            m_sUserID = "";
            // Clearing m_sUserID makes OPNET_LogIn show the login window on its next call; the
            // login date stored in ConfigDB is left as it is.
            m_sUserPWD = "";
            m_sSaUpNo = "";
            m_nBizID = "";
            m_sCertifiNo = "";
            m_sCertifiDate = "";
        }



        /// <summary>
        /// 공인인증서 유효체크
        /// </summary>
        public static bool CheckCertifiDateYn()
        {
            // m_sCertifiDate in yyyy-MM-dd is read as midnight, so the check fails from the start
            // of the expiry day; an expiry of today fails even at 00:01.
            if (Convert.ToDateTime(m_sCertifiDate) <= DateTime.Now)
            {
                MessageBox.Show("공인인증서의 유효기간이 지났거나 금일까지 입니다. 갱신된 공인인증서를 등록바랍니다." + "\n\n"
                    + "만약 인증서 만기일자가 오늘인 경우 [SYN002] 오류가 발생될 가능성이 있기 때문에 인증서를 갱신하여 등록해 주시길 바랍니다."
                    + "\n\n구독료 만료일자: " + Convert.ToDateTime(m_sCertifiDate).ToString("yyyy-MM-dd") + "\n\n문의전화(예제회사 고객센터): 1500-0000", "확인");
                return false;
            }

            return true;
        }






        ///<summary>
        ///전자세금계산서 SMTP 정보 업데이트
        ///</summary>
        ///<param name="_dtRow">SMTP 설정값을 변경할 대상</param>
        public static bool UpdateMemberRow(DataRow _dtRow)
        {
            Database db = new DbMySQL();

            // Uses the mail-settings account. The user's own row is updated first, then other
            // members with the same companyNum; the two updates are separate statements, so a
            // failure in the second leaves the first in place.
            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_SMTP_DB_USER, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_SMTP_DB_PWD, GVar.CRYPT_KEY), ";allow user variables=true;"))
            {
                db.CloseDB(true);
                MessageBox.Show("전자세금계산서 서버접속중 오류가 발행하였습니다.\n\n잠시후 다시 시도하여 주십시오.", "확인");
                return false;
            }

            //전자세금계산서 Members Table 업데이트
            if (!UpdateMembersTable(db, _dtRow))
            {
                db.CloseDB(true);
                return false;
            }

            //전자세금계산서 Same CompanyNum Members Table 업데이트
            if (!UpdateSameCompanyNumTable(db, _dtRow))
            {
                db.CloseDB(true);
                return false;
            }

            db.CloseDB(true);
            return true;
        }






        /// <summary>
        /// 전자세금계산서 정보 취득 (회원계정, SMTP)
        /// </summary>
        /// <returns>SMTP 설정 정보</returns>
        public static DataTable GetSmtpInfoDataTable(string _userId)
        {
            Database db = new DbMySQL();

            if (!db.OpenDB(EBILL_DB_HOST, Crypto.DecryptAES128(EBILL_DB_NAME, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_SMTP_DB_USER, GVar.CRYPT_KEY)
                , Crypto.DecryptAES128(EBILL_SMTP_DB_PWD, GVar.CRYPT_KEY), ";allow user variables=true;"))
            {
                db.CloseDB(true);
                MessageBox.Show("전자세금계산서 서버접속중 오류가 발행하였습니다.\n\n잠시후 다시 시도하여 주십시오.", "확인");
                return null;
            }

            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();

            DataTable rtTable = null;

            sql = "SELECT companyNum, mail_tran_type, mail_host, mail_user_id, mail_from, mail_port, mail_gmail_yn, ";
            // The stored password is decrypted inside the query with the key from KEY and returned
            // as text in mail_user_pass.
            sql += string.Format(" CONVERT(AES_DECRYPT(mail_user_pass, '{0}') USING 'utf8') AS mail_user_pass", Crypto.DecryptAES128(KEY, GVar.CRYPT_KEY));
            sql += " FROM members ";
            // Filters on the session's m_sUserID.
            sql += string.Format(" WHERE userid = '{0}' ", priv_SqlEscape(m_sUserID));

            rtTable = db.GetDataTable(sql, true, false);


            db.CloseDB(true);



            // Null on connection failure; otherwise the table may have zero rows.
            return rtTable;
        }






        /// <summary>
        /// 전자세금계산서 Members Table 업데이트
        /// </summary>
        /// <param name="_db">Database Connector</param>
        /// <param name="_dtRow">전자세금계산서 설정값이 변경된 DataRow</param>
        private static bool UpdateMembersTable(Database _db, DataRow _dtRow)
        {
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();

            sql = "UPDATE members SET ";
            // UpdateAppendN and UpdateAppendA add assignments for the listed columns from the row.
            // The password is rewritten on every call, encrypted by MySQL AES_ENCRYPT.
            _db.UpdateAppendN(sb, _dtRow, "mail_tran_type");
            _db.UpdateAppendA(sb, _dtRow, "mail_host");
            _db.UpdateAppendA(sb, _dtRow, "mail_user_id");
            _db.UpdateAppendA(sb, _dtRow, "mail_from");
            _db.UpdateAppendA(sb, _dtRow, "mail_port");
            _db.UpdateAppendA(sb, _dtRow, "mail_gmail_yn");

            sb.AppendFormat(" ,mail_user_pass = AES_ENCRYPT('{0}', '{1}')", priv_SqlEscape(_dtRow["mail_user_pass"].ToString()), Crypto.DecryptAES128(KEY, GVar.CRYPT_KEY));
            sb.AppendFormat(" WHERE userid = '{0}'", priv_SqlEscape(m_sUserID));

            sql += sb.ToString();

            // Any result of zero or less returns false, including zero affected rows.
            if (_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }






        /// <summary>
        /// 전자세금계산서 Same CompanyNum Members Table 업데이트
        /// - 동일한 사업자번호를 가진 모든 계정 SMTP 정보가 업데이트 된다.
        /// </summary>
        /// <param name="_db">Database Connector</param>
        /// <param name="_dtRow">전자세금계산서 설정값이 변경된 DataRow</param>
        private static bool UpdateSameCompanyNumTable(Database _db, DataRow _dtRow)
        {
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();

            //중복 계정 점검
            if (Convert.ToInt32(_db.ExecuteScalar(string.Format("SELECT COUNT(*) FROM members WHERE companyNum = '{0}' AND userid <> '{1}'",
                priv_SqlEscape(_dtRow["companyNum"].ToString()), priv_SqlEscape(m_sUserID)), false)) <= 0)
                return true;

            // Reached only when other members share the companyNum; with none, true was returned
            // above without an update.
            sql = "UPDATE members SET ";
            _db.UpdateAppendN(sb, _dtRow, "mail_tran_type");
            _db.UpdateAppendA(sb, _dtRow, "mail_host");
            _db.UpdateAppendA(sb, _dtRow, "mail_user_id");
            _db.UpdateAppendA(sb, _dtRow, "mail_from");
            _db.UpdateAppendA(sb, _dtRow, "mail_port");
            _db.UpdateAppendA(sb, _dtRow, "mail_gmail_yn");

            sb.AppendFormat(" , mail_user_pass = AES_ENCRYPT('{0}', '{1}')", priv_SqlEscape(_dtRow["mail_user_pass"].ToString()), Crypto.DecryptAES128(KEY, GVar.CRYPT_KEY));
            sb.AppendFormat(" WHERE companyNum = '{0}'", priv_SqlEscape(_dtRow["companyNum"].ToString()));
            // The logged-in user is excluded because UpdateMembersTable already updated that row.
            sb.AppendFormat(" AND userid <> '{0}'", priv_SqlEscape(m_sUserID));

            sql += sb.ToString();

            if (_db.ExecuteNonQuery(sql) <= 0)
                return false;

            return true;
        }




        // 전자세금계산서 Open.net서비스 요청 - DateTime형 Date를 유닉스타임으로 변환
        public static long DateToUnixTimestamp(DateTime dt)
        {
            var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // ToUniversalTime treats an unspecified-kind DateTime as local, and the cast drops
            // fractional seconds. 10:00 local at UTC+9 is counted from 01:00 UTC.
            return (long)(dt.ToUniversalTime() - start).TotalSeconds;
        }

    }
}
