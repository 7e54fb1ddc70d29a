using ZalneVia;
using System;
using System.Collections.Generic;
using Fenvonix.Modules;
using System.IO;
using Fenvonix.DbObject;
using ZalneVia.DB;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Net.Cache;
using MjWpfControls;

namespace Fenvonix
{
    /// <summary>
    /// 프로그램 전체에서 가장 먼저 로딩되는 부분이다.
    /// 모든 전역 변수 선언 부분이고 Static으로 선언해서 다른 프로그램에서 별도의 초기화 방식 없이 바로 사용할 수 있도록 한다.
    /// </summary>
    static class GVar
    {
        public const int APP_CODE = 20; //MySQL에서 프로그램 코드로 쓰는 값
        public const AppKinds APP_KIND = AppKinds.CS;
        public static readonly string CRYPT_KEY = "YOUR_CRYPT_KEY"; //보안을 위해 사용하는 암호화 키 - 절대 보여지면 안됨.


        //모드 타이틀(매입, 정비)
        public static string[] BizModeTitle;

        /// <summary>
        /// 문자열 배열 초기화
        /// </summary>
        public static void LoadBizModeTitle()
        {
            // The array is reused when it already exists, so calling this again only rewrites the
            // two titles; index 0 is purchase and index 1 is maintenance.
            if ( BizModeTitle == null )
                BizModeTitle = new string[2];

            BizModeTitle[0] = "매입";
            BizModeTitle[1] = "정비";
        }

        public static string ExcelFileName;

        /// <summary>
        /// 일시를 SQL 에 쓸 때의 형식
        /// </summary>
        public const string DefDateTimeFmt = "yyyy-MM-dd HH:mm:ss";



        public static bool MJ_CONNECT_EXCLUDE = true; // 연결 API 사용 여부
        

        //검색 기간 설정
        public static readonly KeyValuePair<int, string>[] TermSettingItems = new[] {
            new KeyValuePair<int, string>(1, "오늘"),
            new KeyValuePair<int, string>(2, "어제부터"),
            new KeyValuePair<int, string>(3, "한달"),
            new KeyValuePair<int, string>(4, "이번달")
        };

        //기존 환경에서 매입단가가 0이거나 출고단가가 0일때(입고/출고 계산) 값을 집어 넣을지 말지
        public static bool IsDefaultCostSelfValue { get; set; } = true;

        //서버 접속과 관련한 DB 세팅
        public static string DB_WWW_RALNETIA_URL { get; set; } = "www.ralnetia.example";
        public static string WEB_WWW_RALNETIA_URL { get; set; } = "www.ralnetia.example";

        public static string WAS_RALNETIA_URL { get; set; } = "was.ralnetia.example"; //탭조회, 자동버전체크...
        public static string RALNETIA_URL { get; set; } = "ralnetia.example"; //홈페이지 URL

        public static string WAS_TEST_RALNETIA_URL { get; set; } = "was.test.ralnetia.example"; //직원 테스트용 WAS 서버
        public static string IMAGE_VELMETOR_URL { get; set; } = "image.velmetor.example"; //MjSoft로 시작하는 각 폴더에 FTP로 접근해서 다운로드 받는다
        public static string IMAGE2_VELMETOR_URL { get; set; } = "image2.velmetor.example"; //MjSoft로 시작하는 각 폴더에 FTP로 접근해서 다운로드 받는다

        public static string MWAS_RALNETIA_URL { get; set; } = "mwas.ralnetia.example"; //모바일과 연동과 관련된 WAS 서버(실시간택배사업
        public static string OLD_RALNETIA_URL { get; set; } = "ord.ralnetia.example"; //구버전 ORD 서버
        public static string SHOP2_RALNETIA_URL { get; set; } = "shop2.ralnetia.example"; //구버전 SHOP2 서버 - 전체 EBizMall 구매자와 관련된 Data처리(sent_shop2)

        public static string WWW_EBIZMALL_URL { get; set; } = "www.ebizmall.example";

        //이미지 관련 서버
        public static string OPENMARKET_VELMETOR_URL { get; set; } = "image2.velmetor.example"; //AkmallApi/images.aspx에 접속해서 이미지 업로드

        /// <summary>
        /// These office addresses are defaults that UpdateServerURL replaces when the server list
        /// provides them.
        /// </summary>
        public static string DAEGU_OFFICE { get; set; } = "203.0.113.1";
        public static string SEOUL_OFFICE { get; set; } = "203.0.113.2";

        /// <summary>
        /// GVar에 올라가 있는 DB 등 전역변수를 초기화 한다.
        /// </summary>
        static GVar()
        {
            LoadBizModeTitle();
            License = new LicenseInfo();

            AppVer = ApplicationDetails.ProductVersion;

            // The network server type is taken from the saved user settings at startup; later
            // changes to the setting are not picked up unless this property is reassigned.
            NetworkSvType = Properties.Settings.Default.DB_NetworkSvType;

            IsFirstRunThisApp = false;
        }

        public static bool is64Bit { get; set; }


        /// <summary>
        /// 엑셀 업로드시 필요한 엔진 설치 파일 함수
        /// </summary>
        public static void SetUpAccessDataBaseX64()
        {
            // This flag is not set anywhere in this class and defaults to false, so the download
            // branch runs unless a caller sets it first.
            if (is64Bit)
            {
                MsgBox.ShowInformation("엑셀 업로드를 위해 필요한 파일을 설치합니다.[64비트전용]", "");

                string filename = "AccessDatabaseEngine_X64.exe";
                string arguments = "/passive";

                if (System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + filename) == true)
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();

                    // The full path in the base folder that was checked above is given to the process.
                    si.FileName = System.AppDomain.CurrentDomain.BaseDirectory + filename;
                    si.Arguments = arguments;
                    si.UseShellExecute = true;

                    process.StartInfo = si;
                    try
                    {
                        process.Start();
                        process.WaitForExit();
                    } // try
                    catch (Exception e)
                    {
                        // A failed start is only written to the console, so the caller cannot tell
                        // that the engine was not installed.
                        Console.WriteLine("[필수파일] 설치실패: " + e.Message);
                    } // catch
                }
            }
            else
            {
                MsgBox.ShowInformation("엑셀 업로드를 위해 필요한 파일을 설치합니다.", "");
               
                // The 32-bit branch opens the download in the default browser and returns at once
                // without waiting for any install.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.ralnetia.example/download/util/AccessDatabaseEngine.exe") { UseShellExecute = true });
            }
        }

        public static ServerDataInfo ServerData { get; set; } //GVar에서 관리하는 기본 서버 정보(회사의 주소 및 FTP 계정 등)
        public static string BIZMOA_PW { get; set; }

        /// <summary>
        /// ServerData에서 가져오는 변수들...
        /// </summary>
        public static void UpdateServerURL()
        {
            ServerInfo mon;

            // Lookup names must match the entries the server sends exactly, which is why they
            // differ from the default host values above.
            mon = ServerData.GetServerByName("DB_www.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                DB_WWW_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("WEB_www.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                WEB_WWW_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("was.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                WAS_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("was.test.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                WAS_TEST_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("image.velmetor.co.kr");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                IMAGE_VELMETOR_URL = mon.host;
            }

            mon = ServerData.GetServerByName("image2.velmetor.co.kr");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                IMAGE2_VELMETOR_URL = mon.host;
            }

            mon = ServerData.GetServerByName("mwas.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                MWAS_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("ord.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                OLD_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("shop2.ralnetia.co");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                SHOP2_RALNETIA_URL = mon.host;
            }

            mon = ServerData.GetServerByName("www.ebizmall.co.kr");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                WWW_EBIZMALL_URL = mon.host;
            }

            mon = ServerData.GetServerByName("openmarket");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                OPENMARKET_VELMETOR_URL = mon.host;
            }

            mon = ServerData.GetServerByName("대구사무실");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                DAEGU_OFFICE = mon.host;
            }

            mon = ServerData.GetServerByName("서울사무실");
            if (mon != null && !string.IsNullOrEmpty(mon.host)) {
                SEOUL_OFFICE = mon.host;
            }

            // The password is carried in the host field of its server entry and stays null when
            // that entry is absent or empty.
            mon = ServerData.GetServerByName("비즈모아샷비밀번호");
            if (mon != null && !string.IsNullOrEmpty(mon.host))
            {
                BIZMOA_PW = mon.host;
            }
        }

        public static class AppColor
        {
            //화면단의 배경 색깔
            public static readonly Color FORM_DEFAULT_COLOR = Color.FromRgb(204, 226, 244); //#FFCCE2F4;
            /// <summary>
            /// The sale screen shares the default colour, so changing the default also changes the
            /// sale background.
            /// </summary>
            public static readonly Color FORM_SALE_COLOR = FORM_DEFAULT_COLOR;
            public static readonly Color FORM_BUY_COLOR = Color.FromRgb(250, 230, 198); //#FFFAE6C6
            public static readonly Color FORM_BUYSALE_COLOR = Color.FromRgb(216, 237, 216); //#FFD8EDD8;
            
        }

        /// <summary>
        /// 모든 조회를 IP와 MAC 기준으로 하기 때문에 이러한 정보를 읽어서 미리 저장해두는 클래스다.
        /// </summary>
        public static class MyPC
        {
            private static string m_externalIPAddress = string.Empty;

            public static ZalneVia.MyPC.OsKind OS { get; private set; }
            public static bool Is64bitOS { get; private set; }
            public static string MacAddress { get; private set; }
            public static string MyComputerName { get; private set; }
            public static string LocalIPAddress { get; private set; }
            public static string MacAddressList { get; private set; }
            public static string ExternalIPAddress
            {
                get
                {
                    // An empty field means "not fetched yet", so the first read blocks on the
                    // network call; if that also returns empty, the loopback address is stored so
                    // later reads never retry.
                    if ( m_externalIPAddress == string.Empty )
                    {
                        m_externalIPAddress = ZalneVia.MyPC.GetExternalIPAddress();

                        //외부 IP 가져오기에 실패할 경우 기존 로컬 IP를 대신 넣어준다.
                        if ( m_externalIPAddress == string.Empty )
                            m_externalIPAddress = "127.0.0.1";
                    }

                    return m_externalIPAddress;
                }
                private set { m_externalIPAddress = value; }
            }


            /// <summary>
            /// Every value except the external address is read once, synchronously, the first time
            /// any MyPC member is touched; they are never refreshed afterwards.
            /// </summary>
            static MyPC()
            {
                OS = ZalneVia.MyPC.GetOS();
                Is64bitOS = ZalneVia.MyPC.Is64BitOperatingSystem();
                MacAddress = ZalneVia.MyPC.GetMacAddress();
                MyComputerName = ZalneVia.MyPC.GetMyComputerName();
                LocalIPAddress = ZalneVia.MyPC.GetLocalIPAddress();
                MacAddressList = ZalneVia.MyPC.GetMacAddressList();


                //외부 아이피를 가져오는 로직은 인터넷 상황에 따라 굉장히 느려질 수 있어서 BackgroundWorker로 백그라운드에서 진행하고
                //값을 넣어 주도록 변경한다.
                BackgroundWorker bw = new BackgroundWorker();
                // The background result overwrites whatever the getter stored, including the
                // loopback fallback, so a read made before the worker finishes can return a
                // different value from a later read.
                bw.DoWork += ( o, args ) =>
                {
                    ExternalIPAddress = ZalneVia.MyPC.GetExternalIPAddress();
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 코드성 문자열을 관리하는 유틸 클래스.
        /// </summary>
        public static class CodeName
        {
            public enum CodeType
            {
                TAX_MODE, //과세여부
            }

            /// <summary>
            /// The index is the tax code: 0 is tax-exempt and 1 is taxable.
            /// </summary>
            static string[] m_taxModeNames = new[] { "면세", "과세" };

            /// <summary>
            /// 주어진 코드형 문자열을 가져온다.
            /// TAX_MODE를 요구했는 데 잘못된 코드 인덱스 요구했다면 "(UNKNOWN:2)" 형태의 문자열을 반환한다.
            /// </summary>
            /// <param name="_type"></param>
            /// <param name="_code"></param>
            /// <returns>코드 유효하면 적당한 코드 문자열, 유효하지 않다면 "(UNKNOWN:2)"</returns>
            public static string GetName(CodeType _type, int _code)
            {
                // Only TAX_MODE maps to a name table, so any other code type returns null rather
                // than the UNKNOWN string.
                string[] _arr = null;
                
                    if ( _type == CodeType.TAX_MODE ) _arr = m_taxModeNames;

                if ( _arr == null )
                    return null;

                return GetNameSafe(_arr, _code);
            }


            private static string GetNameSafe(string[] _arr, int _code)
            {
                // Out-of-range codes give a marker instead of throwing; for example, code 2
                // against the two tax names returns "(UNKNOWN:2)" and code -1 returns
                // "(UNKNOWN:-1)".
                if ( _code >= 0 && _code < _arr.Length )
                    return _arr[_code];

                return string.Format("(UNKNOWN:{0})", _code);
            }
        }

        public static Database Db { get; set; } //우리 SQL 서버 데이터베이스
        public static Database Db2 { get; set; } //고객사 데이터
        public static Database Db_Hpf { get; set; } 
        public static Database Db_Mes { get; set; } //메스 쇼핑몰
        public static LicenseInfo License { get; set; } //서버로서 역할을 할 때 가지고 있는 라이센스 정보
        public static ConnectManager ConnectMng { get; set; }
        public static LoginUserInfo LoginUser { get; set; } //현재 로그인 정보
        public static Options ConfigDB { get; set; } //고객사가 선택한 DB주소나 ID, 비밀번호 등
        public static IConfigManager ConfigPC { get; set; } //PC마다 따로 관리해야 하는 설정
        public static IConfigManager ConfigEmail { get; set; } //이메일 관리
        public static Authority Auth { get; set; } //권한
        public static string AppVer { get; set; } //프로그램 버전, 5.325.0.0 형식
        public static string DbVer { get; set; } //DB 버전, 5.325.0.0 형식
        public static string DbCurVer { get; set; } //DB 업데이트 버전, 5.325.0.0 형식
        public static bool ClientDBYn { get; set; } //클라이언트 입장에서는 DBCheck옵션으로 실행되므로 예외처리를 하기 위함 true
        public static int NetworkSvType { get; set; } //클라이언트 입장에서는 여부 확인
        public static bool IsFirstRunThisApp { get; set; } //첫 접속인지...
    }
}
