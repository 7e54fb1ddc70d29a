/*
 * Collects tax invoice records for sales or purchases from the national tax service's site and
 * stores them through the database helpers. CollectHomeTax_Aldis, the path the collect button
 * runs, builds one request row from the radio buttons, the month or date-range controls and the
 * credentials kept in m_cfgForm. It sends two XML forms of that row through GetCrnRequest_Aldis,
 * parses the reply, and writes header rows and then one detail call per header while the progress
 * bar and an elapsed-time timer run. On load the window restores saved credentials and runs the
 * external updater; after first render it shuts out demo users and compares the local module
 * version with the server's, downloading and extracting a zip when they differ. CollectHomeTax and
 * CollectHomeTax_MutilPage follow a similar flow through GetCrnRequest, driven by the one-row
 * m_ParamTable that SetParamSetting fills. m_bCollectNow and m_CollectTime are shared between each
 * collect method and the timer tick.
 */
using System;
using System.Xml;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Media;
using System.Threading;
using System.Net;
using System.Net.Http;
using Fenvonix.Modules;
using MjWpfControls;
using Fenvonix.Properties;
using ZalneVia;
using MjWpfForms;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class HomeTaxCollectWindow : Window
    {
        /// <summary>
        /// Per-window config store, looked up by the class name, so every instance of this window
        /// reads and writes the same values: certificate name, encrypted passwords, web ID,
        /// business number, login type, customer type and the auto-certificate flag.
        /// </summary>
        private IConfigManager m_cfgForm;

        #region ------------------ member variable ------------------
        /// <summary>
        /// The constructor replaces this initial value with a URL built from GVar.RALNETIA_URL, so
        /// AutoModulUpdate always posts to the constructed address.
        /// </summary>
        private string m_sURL = "http://download.example/download/versions/csa_mj.ver";

        /// <summary>
        /// One-row parameter table that SetParamSetting rebuilds before each use; the GetCrnRequest
        /// calls read its first row, and the paging code overwrites its cnt and pagenum columns
        /// between requests.
        /// </summary>
        private DataTable m_ParamTable;
        /// <summary>
        /// Server time at which the current collection started; CollecttimeNow subtracts it from a
        /// fresh server time, so both sides of the elapsed-time subtraction come from the same
        /// clock.
        /// </summary>
        private DateTime m_CollectTime;
        /// <summary>
        /// True while a collection is writing rows; tmr_Tick stops its timer on the first tick
        /// after this turns false.
        /// </summary>
        private bool m_bCollectNow;
        /// <summary>
        /// Version text fetched from m_sURL, compared with m_sModulVer after both are trimmed and
        /// converted to integers.
        /// </summary>
        private string m_sServerModulVer;
        /// <summary>
        /// Version read from csa_mj.ver in the CSA folder, or "0" when that file is missing.
        /// </summary>
        private string m_sModulVer;

        /// <summary>
        /// Starts as the constructor argument and only chooses which sale/buy radio InitControls
        /// checks; CollectHomeTax_Aldis overwrites it from rdoSale before parsing.
        /// </summary>
        private BizMode m_BizMode;              // 사입구분
        #endregion
        /// <summary>
        /// Takes the sale or buy mode that preselects the radio button when the window loads.
        /// </summary>
        public HomeTaxCollectWindow(BizMode _bizMode)
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_BizMode = _bizMode;

            // URL 지정
            m_sURL = "http://" + GVar.RALNETIA_URL + "/download/versions/csa_mj.ver";
        }

        #region ------------------ window event ------------------
        /// <summary>
        /// Order matters: InitControls sets the month and the sale/buy radio first, LoadHomeTaxData
        /// then restores the login fields, and AldisUpdater last blocks the UI thread until the
        /// external updater process exits.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A false result closes the window before any stored settings are read.
            if(!InitControls()) { Close(); return; }

            chkIsUseChrome.IsChecked = Settings.Default.IsHomeTax_Chrome;

            //비밀번호, 사용자 아이디 불러오기
            LoadHomeTaxData();

            // The updater runs on every open; AutoModulUpdate may run it a second time after
            // downloading a new module archive.
            AldisUpdater();
        }

        /// <summary>
        /// Runs after the first render, so the window is already visible when the demo check or the
        /// version message box appears.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Demo licenses are refused once the buy_h_tax_m table holds more than 100 rows; the
            // message tells the user no further collection is offered past that count.
            if(GVar.License.IsDemoUser && GVar.Db.GetRowCount("buy_h_tax_m", "", false) > 100)
            {
                MessageBox.Show("데모버젼에서는 수집건수가 100건 이상 수집이 되었을 경우\n\n더 이상 제공되지 않습니다.", "확인");
                Close();
                return;
            }

            // Makes a network request on the UI thread and shows a message box when the versions
            // already match.
            AutoModulUpdate();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // In WPF a child's IsEnabled is coerced to false while its parent is disabled, so
            // while a collect method has set this.IsEnabled to false, btnClose also reads as
            // disabled and closing, including by the title bar, is cancelled.
            if(!btnClose.IsEnabled)
            {
                e.Cancel = true;
                return;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion        
 
        #region ------------------ private function ------------------
        /// <summary>
        /// Resets m_ParamTable and sets the defaults for the month, the sale/buy radio and the date
        /// panel; a BizMode other than SALE or BUY leaves both radios as the markup declares them.
        /// </summary>
        private bool InitControls()
        {
            //------- 컨트롤 초기화
            //------- 매입매출 구분
            SetParamEmptyTable();

            // The month is kept as "yyyy-MM" text in the button; GetDate1, SetParamSetting and
            // CollectHomeTax_Aldis parse it back by appending "-01", so any other format there
            // makes DateTime.Parse throw.
            btnDate.Content = DateTime.Today.ToString("yyyy-MM");        // 기준년월 박스
            if(m_BizMode == BizMode.SALE)
            {
                rdoSale.IsChecked = true;
            }
            else if(m_BizMode == BizMode.BUY)
            {
                rdoBuy.IsChecked = true;
            }

            // The date range is initialised before SetDateType, which then shows only the panel
            // that matches the checked month/range radio.
            dtpDateBetween.ToDay();                               // 일자 테마 초기화
            SetDateType();

            return true;
        }

        /// <summary>
        /// 국세청 로그인
        /// </summary>
        private void btnHomeTaxLogin_Click(object sender, RoutedEventArgs e)
        {
            // Logs in through GetCrnRequest.HomeTaxLogin; any non-empty text it returns is shown
            // to the user.
            string sRlt = string.Empty;

            // An empty box leaves the stored value in Settings.Default.HomeTaxPwd as it was; this
            // is a different store from the m_cfgForm entry that SaveHomeTaxData writes for the
            // same password.
            if(txtHomeTaxPassword.Password != "")
            {
                Settings.Default.HomeTaxPwd = ZalneVia.Crypto.EncryptAES128(txtHomeTaxPassword.Password, GVar.CRYPT_KEY);
                Settings.Default.Save();
            }

            GetCrnRequest.HomeTaxLogin(out sRlt);            
            if(sRlt != string.Empty)
            {
                MessageBox.Show(sRlt, "확인");
            }
        }

        /// <summary>
        /// 국세청 로그인 세션 초기화
        /// </summary>
        private void btnLoginCheck_Click(object sender, RoutedEventArgs e)
        {
            string sResult = string.Empty;
            // The wait dialog stays open through the settings reset and the session check and is
            // closed before any result message, so the message box is not hidden behind it.
            WaitDialog waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 로그인 세션확인중....");

            //쿠키 및 세션 초기화  
            Settings.Default.HomeTaxCompSn = "";
            // These settings are emptied and saved before HomeTaxSessionCheck runs, so the saved
            // settings hold no values from the previous session when the check starts.
            Settings.Default.HomeTaxCookies = "";
            Settings.Default.HomeTaxLocation = "";
            Settings.Default.Save();
            GetCrnRequest.HomeTaxSessionCheck(out sResult);

            waitDlg.Close();
            if(sResult != "")
            {
                MessageBox.Show(sResult, "확인");
            }
        }

        /// <summary>
        /// 국세청 수집
        /// </summary>
        private void btnTaxCollect_Click(object sender, RoutedEventArgs e)
        {
            // The collect button runs only the GetCrnRequest_Aldis path; the other two collect
            // methods are not reached from the handlers in this class.
            CollectHomeTax_Aldis();
        }

        /// <summary>
        /// 파라메터 테이블 설정
        /// </summary>
        private void SetParamEmptyTable()
        {
            // Replaces the table with a fresh schema of eleven string columns and no rows;
            // SetParamSetting then adds the single row that callers read as Rows[0].
            m_ParamTable = null;
            m_ParamTable = new DataTable();
            m_ParamTable.Columns.Add(new DataColumn("biztype", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("taxtype", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("datebet", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("datetype", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("firstday", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("firstyear", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("firstmonth", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("sdate", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("edate", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("cnt", typeof(string)));
            m_ParamTable.Columns.Add(new DataColumn("pagenum", typeof(string)));
        }

        /// <summary>
        /// 파라메터 테이블 입력
        /// </summary>
        private bool SetParamSetting()
        {
            // Translates the controls into codes in one row: biztype "01" sale or "02" buy,
            // taxtype "1" taxed or "0" not, datebet "0" month or "1" range, datetype "01", "02" or
            // "03" for issue, make or transfer date; returns true on every path.
            string strBizType = string.Empty;
            string strTaxType = string.Empty;
            string strDate = string.Empty;
            string strDateType = string.Empty;

            string strFirstDay = string.Empty;
            string strFirstyear = string.Empty;
            string strFirstmonth = string.Empty;

            string strSDate = string.Empty;
            string strEDate = string.Empty;

            SetParamEmptyTable();

            if(rdoSale.IsChecked == true)
            {
                strBizType = "01";      // 매출
            }
            else
            {
                strBizType = "02";      // 매입
            }

            if(rdoTax.IsChecked == true)
            {
                strTaxType = "1";       // 과세
            }
            else
            {
                strTaxType = "0";       // 비과세
            }

            // datebet is "0" when a single month is selected and "1" for a free date range; the
            // month branch below fills the first* fields, the range branch leaves them empty.
            if(rdoDateMonth.IsChecked == true)
            {
                strDate = "0";
            }
            else
            {
                strDate = "1";
            }
            if(rdoDateMonth.IsChecked == true)
            {
                strDate = "0";
            }
            else
            {
                strDate = "1";
            }

            // If none of the three date-type radios is checked, datetype stays empty;
            // CollectHomeTax_Aldis instead falls back to "03" in that case.
            if(rdoIssue.IsChecked == true)
            {
                strDateType = "01";
            }
            else if(rdoMake.IsChecked == true)
            {
                strDateType = "02";
            }
            else if(rdoTrans.IsChecked == true)
            {
                strDateType = "03";
            }

            if(strDate == "0")
            {
                // Month mode: a button value of yyyy-MM becomes yyyy-MM-01, giving sdate yyyyMM01
                // and edate the month's last day with its dashes stripped, so the range always
                // covers the whole month.
                DateTime dtDate = DateTime.Parse(btnDate.Content.ToString() + "-01");
                strFirstDay = dtDate.ToString("yyyyMMdd");
                strFirstyear = dtDate.ToString("yyyy");
                strFirstmonth = dtDate.ToString("MM");
                strSDate = dtDate.ToString("yyyyMMdd");
                strEDate = (DateTimeUtil.LastDayOfMonthToString(DateTime.Parse(btnDate.Content.ToString() + "-01"))).Replace("-", "");
            }
            else
            {
                strFirstDay = "";
                strFirstmonth = "";
                strFirstyear = "";

                // Range mode takes both ends from the date-range control's text and strips dashes,
                // so a yyyy-MM-dd entry becomes yyyyMMdd.
                strSDate = dtpDateBetween.Text1.ToString().Replace("-", "");
                strEDate = dtpDateBetween.Text2.ToString().Replace("-", "");
            }

            DataRow drNew = m_ParamTable.NewRow();
            drNew["biztype"] = strBizType;
            drNew["taxtype"] = strTaxType;
            drNew["datebet"] = strDate;
            drNew["datetype"] = strDateType;
            drNew["firstday"] = strFirstDay;
            drNew["firstyear"] = strFirstyear;
            drNew["firstmonth"] = strFirstmonth;
            drNew["sdate"] = strSDate;
            drNew["edate"] = strEDate;
            // Both start at "1"; the collect methods overwrite cnt with a page size or a total
            // count and pagenum with the page being fetched.
            drNew["cnt"] = "1";
            drNew["pagenum"] = "1";

            m_ParamTable.Rows.Add(drNew);

            return true;
        }

        /// <summary>
        /// 국세청조회 Fox BASE 버전
        /// </summary>
        private void CollectHomeTax_MutilPage()
        {
            // Pages the main list in blocks of iPageRec (50) rows: the count from
            // EtaxCollectPageCnt is split into full pages and a remainder, and every fetched page
            // is parsed, inserted as headers and expanded into detail rows before the next page is
            // requested.
            string strResult = string.Empty;
            string strXMLData = string.Empty;
            string strPageCnt = string.Empty;

            BizMode bizMode = BizMode.SALE;
            int itax = 0;

            int iPageCnt;
            int iJan;
            int iCollectCnt = 0;
            int iPageNum = 0;
            int iPageRec = 50;

            // 수집가능 여부 체크
            WaitDialog waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 로그인 세션확인중....");
            // A failed session check ends collection before any parameters are built; the dialog
            // is closed before the message so it is not hidden.
            if(!GetCrnRequest.HomeTaxSessionCheck(out strResult))
            {
                waitDlg.Close();
                MessageBox.Show(strResult, "확인");
                return;
            }
            waitDlg.Close();

            // 파라메터 정보 설정
            if(!SetParamSetting())
            {
                MessageBox.Show("파라메터 정의에 실패하였습니다.", "확인");
                return;
            }

            // 페이지 조회
            strResult = string.Empty;
            this.Cursor = Cursors.Wait;
            // An empty count result means the count request failed: the stored cookies are cleared
            // and saved, and the user is asked to try again.
            strPageCnt = GetCrnRequest.EtaxCollectPageCnt(m_ParamTable.Rows[0], out strResult);
            this.Cursor = Cursors.Arrow;
            if(strPageCnt == "")
            {
                Settings.Default.HomeTaxCookies = "";
                Settings.Default.Save();
                MessageBox.Show(strResult + "\n\n다시 시도하여 주십시오.", "확인");
                return;
            }
            // A zero count stops with a "no data for these conditions" message; the int.Parse
            // calls below need whole-number text.
            if(double.Parse(strPageCnt) == 0)
            {
                MessageBox.Show("해당 조건으로 수집할 데이터가 없습니다.", "확인");
                return;
            }

            // cnt now holds the page size rather than the total, so each main request asks for one
            // page of 50 rows.
            m_ParamTable.Rows[0]["cnt"] = iPageRec;
            m_ParamTable.Rows[0].AcceptChanges();

            // Example: a count of 120 gives iPageCnt 2 and iJan 20, so pages 1 and 2 are fetched
            // with 50 rows each and page 3 with the remaining 20; a count of 100 gives 2 full
            // pages and no remainder request.
            iPageCnt = int.Parse(strPageCnt) / iPageRec;
            iJan = int.Parse(strPageCnt) % iPageRec;         // 나머지
            strResult = string.Empty;
            if(iPageCnt > 0)
            {
                for(int icnt = 0; icnt < iPageCnt; icnt++)
                {
                    // Page numbers are 1-based and keep counting into the remainder request below.
                    iPageNum++;
                    m_ParamTable.Rows[0]["pagenum"] = iPageNum.ToString();
                    m_ParamTable.AcceptChanges();
                    this.Cursor = Cursors.Wait;
                    lab_name.Content = "메인자료 수집중...[" + iPageNum.ToString() + "]폐이지";
                    waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 자료 가져오기중....[" + iPageNum.ToString() + "]폐이지");
                    strXMLData = GetCrnRequest.EtaxCollectMain(m_ParamTable.Rows[0], out strResult);
                    waitDlg.Close();
                    this.Cursor = Cursors.Arrow;
                    if(strXMLData != "")
                    {
                        if(m_ParamTable.Rows[0]["biztype"].ToString() == "01")
                        {
                            bizMode = BizMode.SALE;
                        }
                        else
                        {
                            bizMode = BizMode.BUY;
                        }
                        if(m_ParamTable.Rows[0]["taxtype"].ToString() == "0")
                        {
                            itax = 0;
                        }
                        else
                        {
                            itax = 1;
                        }

                        // The window is disabled and the timer started only once a page has
                        // returned data; the progress maximum set here is replaced by the parsed
                        // row count inside CollectHomeTax_Det.
                        this.IsEnabled = false;
                        m_bCollectNow = true;
                        m_CollectTime = GetServerTime();
                        SetTimer();
                        UpdateProgressUtil.SetMaximum(m_curProgressBar, iPageRec);
                        UpdateProgressUtil.SetValue(m_curProgressBar, 0);

                        DataTable dt = null;
                        dt = GetCrnRequest.EtaxCollectParsing(strXMLData, bizMode);
                        GetCrnRequest.InsertHomeTax_M(this, dt, bizMode, itax);
                        // The page number is passed only for the progress label text.
                        CollectHomeTax_Det(dt, bizMode, itax, iPageNum.ToString());

                        m_bCollectNow = false;
                        this.IsEnabled = true;

                        lab_name.Content = "";
                    }
                    else
                    {
                        // A failed page ends the whole method: rows from earlier pages stay
                        // inserted and the remainder page is not requested.
                        MessageBox.Show(strResult, "확인");
                        return;
                    }
                    // Once a page has been parsed, its returned value is passed to DelLocalXml.
                    if(strXMLData != "")
                    {
                        GetCrnRequest.DelLocalXml(strXMLData);
                    }
                }
            }

            /* 나머지 페이지 가져오기*/
            if(iJan > 0)
            {
                // 페이지 조회
                iPageNum++;
                // Remainder page: the same steps as one loop pass, with the progress maximum set
                // to the leftover row count iJan.
                m_ParamTable.Rows[0]["pagenum"] = iPageNum.ToString();
                m_ParamTable.AcceptChanges();
                this.Cursor = Cursors.Wait;
                lab_name.Content = "메인자료 수집중...[" + iPageNum.ToString() + "]폐이지";
                waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 자료 가져오기중....[" + iPageNum.ToString() + "]폐이지");
                strXMLData = GetCrnRequest.EtaxCollectMain(m_ParamTable.Rows[0], out strResult);
                waitDlg.Close();
                this.Cursor = Cursors.Arrow;
                if(strXMLData != "")
                {
                    if(m_ParamTable.Rows[0]["biztype"].ToString() == "01")
                    {
                        bizMode = BizMode.SALE;
                    }
                    else
                    {
                        bizMode = BizMode.BUY;
                    }
                    if(m_ParamTable.Rows[0]["taxtype"].ToString() == "0")
                    {
                        itax = 0;
                    }
                    else
                    {
                        itax = 1;
                    }

                    this.IsEnabled = false;
                    m_bCollectNow = true;
                    m_CollectTime = GetServerTime();
                    SetTimer();
                    UpdateProgressUtil.SetMaximum(m_curProgressBar, iJan);
                    UpdateProgressUtil.SetValue(m_curProgressBar, 0);

                    DataTable dt = null;
                    dt = GetCrnRequest.EtaxCollectParsing(strXMLData, bizMode);
                    GetCrnRequest.InsertHomeTax_M(this, dt, bizMode, itax);
                    CollectHomeTax_Det(dt, bizMode, itax, iPageNum.ToString());

                    m_bCollectNow = false;
                    this.IsEnabled = true;

                    lab_name.Content = "";
                }
                else
                {
                    // Unlike the loop, a failed remainder page only shows the message; the method
                    // ends right after this block either way.
                    MessageBox.Show(strResult, "확인");
                }
                if(strXMLData != "")
                {
                    GetCrnRequest.DelLocalXml(strXMLData);
                }
            }
        }

        /// <summary>
        /// 국세청조회 Fox FW100 버전
        /// </summary>
        private void CollectHomeTax()
        {
            // Collects everything in one request: cnt is set to the full count, so a single main
            // call returns all rows, which are then parsed, inserted and expanded into details.
            string strResult = string.Empty;
            string strXMLData = string.Empty;
            string strPageCnt = string.Empty;

            BizMode bizMode = BizMode.SALE;
            int itax = 0;

            //-----쿠키가저오기
            WaitDialog waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 로그인 세션확인중....");
            if(!GetCrnRequest.HomeTaxSessionCheck(out strResult))
            {
                waitDlg.Close();
                MessageBox.Show(strResult, "확인");
                return;
            }
            waitDlg.Close();

            // 파라메터 정보 설정
            if(!SetParamSetting())
            {
                MessageBox.Show("파라메터 정의에 실패하였습니다.", "확인");
                return;
            }

            // 페이지 조회
            strResult = string.Empty;
            this.Cursor = Cursors.Wait;
            strPageCnt = GetCrnRequest.EtaxCollectPageCnt(m_ParamTable.Rows[0], out strResult);
            this.Cursor = Cursors.Arrow;
            if(strPageCnt == "")
            {
                Settings.Default.HomeTaxCookies = "";
                Settings.Default.Save();
                MessageBox.Show(strResult + "\n\n다시 시도하여 주십시오.", "확인");
                return;
            }
            if(double.Parse(strPageCnt) == 0)
            {
                MessageBox.Show("해당 조건으로 수집할 데이터가 없습니다.", "확인");
                return;
            }

            // Unlike the paged version, cnt receives the total count text itself, and the progress
            // maximum below is that same count.
            m_ParamTable.Rows[0]["cnt"] = strPageCnt;
            m_ParamTable.Rows[0].AcceptChanges();

            lab_name.Content = "메인자료 수집중...";

            strResult = string.Empty;
            this.Cursor = Cursors.Wait;
            waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 자료 가져오기중....");
            strXMLData = GetCrnRequest.EtaxCollectMain(m_ParamTable.Rows[0], out strResult);
            waitDlg.Close();
            this.Cursor = Cursors.Arrow;
            if(strXMLData != "")
            {
                if(m_ParamTable.Rows[0]["biztype"].ToString() == "01")
                {
                    bizMode = BizMode.SALE;
                }
                else
                {
                    bizMode = BizMode.BUY;
                }
                if(m_ParamTable.Rows[0]["taxtype"].ToString() == "0")
                {
                    itax = 0;
                }
                else
                {
                    itax = 1;
                }

                this.IsEnabled = false;
                m_bCollectNow = true;
                m_CollectTime = GetServerTime();
                SetTimer();
                UpdateProgressUtil.SetMaximum(m_curProgressBar, int.Parse(strPageCnt));
                UpdateProgressUtil.SetValue(m_curProgressBar, 0);

                DataTable dt = null;
                dt = GetCrnRequest.EtaxCollectParsing(strXMLData, bizMode);
                GetCrnRequest.InsertHomeTax_M(this, dt, bizMode, itax);
                // No page number is passed, so the progress label shows an empty page number.
                CollectHomeTax_Det(dt, bizMode, itax);

                m_bCollectNow = false;
                this.IsEnabled = true;

                lab_name.Content = "";
            }
            else
            {
                MessageBox.Show(strResult, "확인");
            }
            if(strXMLData != "")
            {
                GetCrnRequest.DelLocalXml(strXMLData);
            }
        }

        /// <summary>
        /// 국세청 상세 자료 저장
        /// </summary>
        private void CollectHomeTax_Det(DataTable _dtTable, BizMode _bizmode, int _iTax, string _sPageNum = "")
        {
            // For each header row, builds a three-column parameter row from its etan value, the
            // tax flag and the biz code, fetches that row's detail data and stores it; a null
            // table returns at once and an empty table does nothing.
            string strRlt = string.Empty;
            string strXMLData = string.Empty;

            if(_dtTable == null) return;

            DataTable dtParam = null;
            if(_dtTable.Rows.Count > 0)
            {
                UpdateProgressUtil.SetMaximum(m_curProgressBar, _dtTable.Rows.Count);
                UpdateProgressUtil.SetValue(m_curProgressBar, 0);
                lab_name.Content = "상세자료 수집중...[" + _sPageNum + "페이지]";

                for(int icnt = 0; icnt < _dtTable.Rows.Count; icnt++)
                {
                    strRlt = string.Empty;
                    strXMLData = string.Empty;
                    DataRow drData = _dtTable.Rows[icnt];

                    if(dtParam != null)
                    {
                        dtParam = null;
                    }
                    // A new parameter table is built for each header row, so each detail request
                    // sees exactly one row.
                    dtParam = new DataTable();
                    dtParam.Columns.Add(new DataColumn("appvno", typeof(string)));
                    dtParam.Columns.Add(new DataColumn("taxtype", typeof(string)));
                    dtParam.Columns.Add(new DataColumn("biztype", typeof(string)));

                    DataRow drParam = dtParam.NewRow();
                    // etan is the key both for the detail request and for the detail insert below,
                    // which ties every detail row to its header.
                    drParam["appvno"] = drData["etan"].ToString();
                    drParam["taxtype"] = _iTax;
                    if(_bizmode == BizMode.SALE)
                    {
                        drParam["biztype"] = "01";
                    }
                    else
                    {
                        drParam["biztype"] = "02";
                    }
                    dtParam.Rows.Add(drParam);

                    strXMLData = GetCrnRequest.EtaxCollectDet(dtParam.Rows[0], out strRlt);
                    if(strXMLData != "")
                    {
                        GetCrnRequest.InsertHomeTax_D(GetCrnRequest.EtaxCollectDetParsing(strXMLData), _bizmode, drData["etan"].ToString());
                    }
                    else
                    {
                        // When the detail fetch returns nothing, InsertHomeTax_D_Exception is
                        // called with the same etan instead, so each header row still gets exactly
                        // one insert call.
                        GetCrnRequest.InsertHomeTax_D_Exception(_bizmode, drData["etan"].ToString());
                    }
                    if(strXMLData != "")
                    {
                        GetCrnRequest.DelLocalXml(strXMLData);
                    }

                    // Progress advances by one per header row whether the detail fetch succeeded
                    // or not, and it is set back to zero after the last row.
                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                }
                UpdateProgressUtil.SetValue(m_curProgressBar, 0);
            }
        }

        /// <summary>
        /// Get Server Time
        /// </summary>
        private DateTime GetServerTime()
        {
            // Reads the database server's current time; an empty result table would throw at
            // Rows[0], and the timer tick calls this method on every update.
            string sQry = string.Empty;
            sQry = "select sysdate() as sysd";
            return (DateTime)GVar.Db.GetDataTable(sQry).Rows[0]["sysd"];
        }

        /// <summary>
        /// Set Timer
        /// </summary>
        private void SetTimer()
        {
            // Each call creates and starts a new 100 ms DispatcherTimer; its ticks are raised on
            // the UI dispatcher, so they run only when that dispatcher gets to process messages.
            var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += new EventHandler(tmr_Tick);
            timer.Start();
        }

        /// <summary>
        /// Updates the elapsed time first and then stops this timer if collection has ended, so the
        /// label gets one last update after m_bCollectNow turns false.
        /// </summary>
        private void tmr_Tick(object sender, EventArgs e)
        {
            CollecttimeNow();
            if(!m_bCollectNow)
            {
                ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            }
        }

        /// <summary>
        /// Public step method that moves the window's progress bar forward by one; the message
        /// argument is not read here.
        /// </summary>
        public void ProgressUp(string strMsg)
        {
            UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
        }

        /// <summary>
        /// 타이머 현재 시간 체크
        /// </summary>
        private void CollecttimeNow()
        {
            // 경과시간 보여주기
            string ss = string.Empty;
            ss = "경과시간 :";
            // Elapsed seconds are rounded up before splitting: 3725.2 s becomes 3726, which shows
            // as 1 hour (3726 / 3600), 2 minutes (126 / 60) and 6 seconds (126 % 60).
            int iTime = int.Parse(Math.Ceiling((GetServerTime() - m_CollectTime).TotalSeconds).ToString());
            int hour = iTime / 3600;
            int min = (iTime % 3600) / 60;
            int sec = (iTime % 3600) % 60;
            lab_name_time.Content = ss + hour.ToString() + "시 " + min.ToString() + "분 " + sec.ToString() + "초";
        }


        #endregion

        #region ------------------ form control event ------------------
        #region ------------------ 기준년월/기간 부분 ------------------
        /* 기준년월 */
        private void btnMonthPrev_Click(object sender, RoutedEventArgs e)
        {
            // AddMonths carries across year boundaries, so going back from January gives December
            // of the previous year.
            btnDate.Content = GetDate1().AddMonths(- 1).ToString("yyyy-MM");
        }

        private void btnDate_Click(object sender, RoutedEventArgs e)
        {
            // The dialog returns null on cancel, and choosing a day inside the current month
            // changes nothing because only year and month are compared and kept.
            DateTime dtCurr = GetDate1();
            DateTime? dtResult = InputBox.ShowDate(this.Owner, "기준년월을 입력하세요(일자는 무시됩니다.)", dtCurr, "기준년월");

            if(!dtResult.HasValue) return;
            if(dtCurr.Year == dtResult.Value.Year && dtCurr.Month == dtResult.Value.Month) return;

            btnDate.Content = dtResult.Value.ToString("yyyy-MM");
        }

        private void btnMonthNext_Click(object sender, RoutedEventArgs e)
        {
            btnDate.Content = GetDate1().AddMonths(1).ToString("yyyy-MM");
        }

        private DateTime GetDate1()
        {
            // Throws FormatException if the button text is not "yyyy-MM"; every month-navigation
            // handler depends on it.
            return DateTime.Parse(btnDate.Content.ToString() + "-01");
        }

        /* 월/기간 라디오 */
        private void rdoDateMonth_Click(object sender, RoutedEventArgs e)
        {
            SetDateType();
        }

        private void rdoDateBetween_Click(object sender, RoutedEventArgs e)
        {
            SetDateType();
        }

        private void SetDateType()
        {
            // Month mode shows only the month picker and any other state shows only the range
            // picker, so exactly one of the two panels is visible.
            if(rdoDateMonth.IsChecked == true)
            {
                dcp_Month.Visibility = Visibility.Visible;
                dcp_Between.Visibility = Visibility.Collapsed;
            }
            else
            {
                dcp_Month.Visibility = Visibility.Collapsed;
                dcp_Between.Visibility = Visibility.Visible;
            }
        }
        #endregion
        #endregion
        private void chkIsUseChrome_Click(object sender, RoutedEventArgs e)
        {
            // When the option is turned on, a notice says the certificate password is not filled
            // in automatically and must be typed into the certificate login screen.
            if(chkIsUseChrome.IsChecked == true)
            {
                MessageBox.Show("Chrome(크롬) 브라우저 사용시 인증서 비밀번호 기본 셋팅되지 않습니다.\n" +
                                "인증서 로그인화면에서 직접 기입하여 로그인 하여 주십시오.", "확인");
            }

            // The flag is saved at once and restored in Window_Loaded the next time the window
            // opens.
            Settings.Default.IsHomeTax_Chrome = chkIsUseChrome.IsChecked == true ? true : false;
            Settings.Default.Save();
        }

        /// <summary>
        /// Builds a single request row from the screen, checks the required fields, saves the
        /// inputs, sends the row as two XML forms, parses the reply into a view table and a store
        /// table, and inserts headers and details with progress shown.
        /// </summary>
        private void CollectHomeTax_Aldis()
        {
            // 보내는 값
            var row = GetCrnRequest_Aldis.CreateEmptySendDataTable().NewRow();

            // 보내는 값 --------------------------------------------
            string aNumber = string.Empty;      //매출매입
            string aType = string.Empty;        //세액구분
            string loginType = string.Empty;    //로그인 방식
            string sbType = string.Empty;       //매출매입구분

            string abCert = string.Empty;       //공동인증서 이름
            string abCertPass = string.Empty;   //공동인증서 암호
            string abID = string.Empty;         //홈텍스 아이디
            string abPwd = string.Empty;        //홈텍스 비밀번호
            string uIDNum = string.Empty;       //사업자번호

            string sStart = string.Empty;
            string sEnd = string.Empty;

            string userID = string.Empty;

            // aNumber combines tax type and direction: "1" sales e-tax invoice, "2" purchase e-tax
            // invoice, "3" sales invoice, "4" purchase invoice.
            if(rdoTax.IsChecked == true)
            {
                if(rdoSale.IsChecked == true)
                {
                    aNumber = "1"; //매출전자
                }
                else
                {
                    aNumber = "2"; // 매입전자
                }
            }
            else
            {
                if(rdoSale.IsChecked == true)
                {
                    aNumber = "3"; // 매출계산서
                }
                else
                {
                    aNumber = "4"; // 매입계산서
                }
            }

            // Falls back to "03" (transfer date) when neither the issue-date nor the make-date
            // radio is checked.
            if(rdoIssue.IsChecked == true)
            {
                sbType = "01"; // 발급일자
            }
            else if(rdoMake.IsChecked == true)
            {
                sbType = "02"; //작성일자
            }
            else
            {
                sbType = "03"; // 전송일자
            }

            // Computes the same yyyyMMdd start and end as SetParamSetting, so month mode covers
            // the first to the last day of the selected month.
            if(rdoDateMonth.IsChecked == true)
            {
                sStart = DateTime.Parse(btnDate.Content.ToString() + "-01").ToString("yyyyMMdd");
                sEnd = (DateTimeUtil.LastDayOfMonthToString(DateTime.Parse(btnDate.Content.ToString() + "-01"))).Replace("-", "");
            }
            else
            {
                sStart = dtpDateBetween.Text1.ToString().Replace("-", "");
                sEnd = dtpDateBetween.Text2.ToString().Replace("-", "");
            }

            // The stored certificate name is sent only when auto login is checked; otherwise it is
            // blanked below so the certificate is chosen in a window instead.
            abCert = m_cfgForm.GetValue("국세청_홈택스_인증서명", "");
            abCertPass = txtHomeTaxPassword.Password;
            uIDNum = txtHomeTaxUIDNum.Text;

            // aType is "100" when rdoAType1 is checked and "200" otherwise; SaveHomeTaxData and
            // LoadHomeTaxData use the same pair of codes.
            if(rdoAType1.IsChecked == true)
            {
                aType = "100";
            }
            else
            {
                aType = "200";
            }

            // loginType "0" means web ID and password, "1" means certificate; this decides which
            // password the checks below require.
            loginType = rdoLoginType1.IsChecked == true ? "0" : "1"; // 웹 : 공인인증서

            abID = txtHomeTaxWebID.Text; // 홈텍스 아이디
            abPwd = txtHomeTaxWebPassword.Password; // 홈텍스 비밀번호

            userID = GVar.License.RegisterID; // 고객번호

            // 인증서 선택하기 체크됨 -> 프로그램이 인증서를 자동으로 선택하지 않고 창이 떠서 선택할 수 있게 한다
            if(chkHomeTaxCertLoginAuto.IsChecked == false)
            {
                abCert = "";
            }

            row["aNumber"] = aNumber;                   // 매출전자 / 매입전자 / 매출계약서 / 매입계약서
            row["aType"] = aType;                       // 홈텍(100) / 고객(200)
            row["loginType"] = loginType;               // ID(0) / 인증서(1)
            row["sbType"] = sbType;                     // 전송일자=03, 발급일자=01, 작성일자=02
            row["abCert"] = abCert;                     // 인증서 선택 프로그램에서 할지
            row["abCertPass"] = abCertPass;             // 인증서 패스워드
            row["abID"] = abID;                         // 홈텍스 웹 로그인 아이디
            row["abPwd"] = abPwd;                       // 홈텍스 웹 로그인 비밀번호
            row["uIDNum"] = uIDNum;                     // 사업자번호
            row["sStartDate"] = sStart;                 // 기간 시작
            row["sEndDate"] = sEnd;                     // 기간 끝
            row["userID"] = userID;


            // 보내는 값 --------------------------------------------
            string sGetXML = string.Empty; // 그리드에 보일 정보
            string sStoreXML = string.Empty; // DB에 저장할 정보
            string result = string.Empty;

            // Checks run before anything is saved or sent: the business number is always required,
            // plus only the password for the chosen login type.
            if(uIDNum.Length == 0)
            {
                MessageBox.Show("사업자번호를 넣어주세요.", "확인");
                return;
            }
            if(loginType == "0")
            {
                if(abPwd.Length == 0)
                {
                    MessageBox.Show("웹 비밀번호를 넣어주세요.", "확인");
                    return;
                }

                // Puts the web password on the system clipboard just before the request is sent.
                Clipboard.SetText(abPwd);
            }
            else
            {
                if(abCertPass.Length == 0)
                {
                    MessageBox.Show("인증서 비밀번호를 넣어주세요.", "확인");
                    return;
                }

                // In certificate mode the certificate password goes on the clipboard instead.
                Clipboard.SetText(abCertPass);
            }

            // 국세청 사용시 화면내에 입력된 값을 로컬 환경변수에 저장하여 바로 다시 셋팅해준다.
            SaveHomeTaxData();

            // The inputs have already been saved to m_cfgForm at this point, so they are restored
            // next time even if the request below fails.
            this.Cursor = Cursors.Wait;
            lab_name.Content = "자료 수집중...";

            WaitDialog waitDlg = new WaitDialog(Application.Current.MainWindow, "국세청 홈텍스 자료 가져오기중....");

            // The same row is serialised twice, with false for the form shown in the grid and true
            // for the form kept in the database; both must succeed before anything is sent.
            if(!GetCrnRequest_Aldis.CreateSendXML(row, out sGetXML, out result, false))
            {
                waitDlg.Close();
                this.Cursor = Cursors.Arrow;
                MessageBox.Show(result, "확인");
                return;
            }

            if(!GetCrnRequest_Aldis.CreateSendXML(row, out sStoreXML, out result, true))
            {
                waitDlg.Close();
                this.Cursor = Cursors.Arrow;
                MessageBox.Show("[백업] " + result, "확인");
                return;
            }

            // 요녀석을 웹서비스에 던지셈
            string sRsp = string.Empty;
            // Both XML forms go out in one call; sRsp receives the reply XML, and any failure
            // closes the dialog and shows the returned message.
            if(!GetCrnRequest_Aldis.SendXML(sGetXML, sStoreXML, out sRsp, out result))
            {
                waitDlg.Close();
                this.Cursor = Cursors.Arrow;
                MessageBox.Show(result, "확인");
                return;
            }

            // 웹서버에서 받는 값
            waitDlg.Close();
            this.Cursor = Cursors.Arrow;

            XmlDocument xmlDoc = new XmlDocument();
            // Reply text that is not well-formed XML makes LoadXml throw an XmlException.
            xmlDoc.LoadXml(sRsp);

            // 오류인 경우
            XmlNodeList xErrLst = xmlDoc.GetElementsByTagName("ERRORMSG");
            // For an error reply, only the text after the last ':' of the first ERRORMSG element
            // is shown, so "CODE:message" displays "message"; text without ':' is shown whole.
            if(xErrLst.Count > 0)
            {
                string[] sErrMsg = xErrLst[0].ChildNodes[0].InnerText.Split(':');
                MessageBox.Show(sErrMsg[sErrMsg.Length - 1], "확인");
                return;
            }

            // When the reply names a certificate different from the one sent, including the blank
            // sent when auto login is off, that name is stored and sent on the next auto-login
            // request.
            XmlNodeList xCertName = xmlDoc.GetElementsByTagName("CERTNAME");

            // 인증서 이름이 바뀐경우
            if(xCertName.Count > 0 && abCert != xCertName[0].InnerText)
            {
                abCert = xCertName[0].InnerText;
                m_cfgForm.SetValue("국세청_홈택스_인증서명", abCert);
            }

            DataTable dtView;
            DataTable dtStore;

            // 화면에서 선택된 매출/매입 구분으로 저장
            m_BizMode = rdoSale.IsChecked == true ? BizMode.SALE : BizMode.BUY;

            // 데이터파싱하기
            if(!GetCrnRequest_Aldis.EtaxCollectParsing(xmlDoc, aNumber, m_BizMode, out dtView, out dtStore, out result))
            {
                if(dtView != null)
                {
                    dtView.Dispose();
                }
                if(dtStore != null)
                {
                    dtStore.Dispose();
                }
                MessageBox.Show(result, "확인");
                return;
            }

            // itax is 1 for taxed invoices and 0 otherwise, the same encoding the taxtype column
            // uses.
            int itax = 0;
            if(rdoTax.IsChecked == true)
            {
                itax = 1;
            }

            // 추가 Progress 처리
            this.IsEnabled = false;
            m_bCollectNow = true;
            m_CollectTime = GetServerTime();
            SetTimer();
            UpdateProgressUtil.SetMaximum(m_curProgressBar, dtView.Rows.Count);
            UpdateProgressUtil.SetValue(m_curProgressBar, 0);

            lab_name.Content = "메인자료 업로드중...";
            // The window itself is passed along with the header rows; the progress bar is set back
            // to zero before the detail pass.
            GetCrnRequest_Aldis.InsertHomeTax_M(this, dtView, m_BizMode, itax);
            UpdateProgressUtil.SetValue(m_curProgressBar, 0);

            // 상세자료 업로드
            lab_name.Content = "상세자료 업로드중...";
            for(int icnt = 0; icnt < dtView.Rows.Count; icnt++)
            {
                string strAppvno = dtView.Rows[icnt]["etan"].ToString();
                // Doubling single quotes keeps the key a literal in the Select filter: a key ab'c
                // becomes the filter etan = 'ab''c'.
                DataRow[] drData = dtStore.Select("etan = '" + strAppvno.Replace("'", "''") + "'");
                // CopyToDataTable throws on an empty source, so rows are copied only when at least
                // one detail row matched; a header with no match gets the exception insert
                // instead.
                if(drData.Length > 0)
                {
                    DataTable dtvwData = drData.CopyToDataTable();
                    GetCrnRequest_Aldis.InsertHomeTax_D(dtvwData, m_BizMode, strAppvno);
                    dtvwData.Dispose();
                }
                else
                {
                    GetCrnRequest_Aldis.InsertHomeTax_D_Exception(m_BizMode, strAppvno);
                }
                UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
            }

            // Both parsed tables are disposed only after every header has been processed.
            dtView.Dispose();
            dtStore.Dispose();
            UpdateProgressUtil.SetValue(m_curProgressBar, 0);

            // Turning the flag off lets the running timer stop itself on its next tick.
            m_bCollectNow = false;
            this.IsEnabled = true;
            lab_name.Content = "";

            MessageBox.Show("국세청 홈텍스 자료 가져오기가 완료되었습니다.", "확인");
        }

        /// <summary>
        /// 로그인 방법 변경
        /// </summary>
        private void rdoLoginType_Click(object sender, RoutedEventArgs e)
        {
            // Checking rdoLoginType1, the web-login choice, shows the ID and password panels and
            // hides the certificate panel; the other choice does the opposite. Click is not raised
            // when LoadHomeTaxData sets IsChecked in code, so this runs only when the user clicks.
            bool visible = rdoLoginType1.IsChecked == true;
            dpLoginId.Visibility = (visible ? Visibility.Visible : Visibility.Collapsed);
            dpLoginPwd.Visibility = (visible ? Visibility.Visible : Visibility.Collapsed);
            dpLoginCert.Visibility = (visible ? Visibility.Collapsed : Visibility.Visible);
        }

        /// <summary>
        /// 자동 업데이트 실행
        /// </summary>
        private void AldisUpdater()
        {
            // Runs CSA\AldisUpdater.exe under the application folder and blocks until it exits; if
            // the file is missing, the user is told the updater is not installed and nothing runs.
            string finalPath = string.Empty;
            finalPath = AppDomain.CurrentDomain.BaseDirectory + @"\CSA";

            // 최종 파일명
            finalPath += @"\AldisUpdater.exe";

            if(!File.Exists(finalPath))
            {
                MsgBox.ShowInformation("국세청 모듈 업데이트 프로그램이 설치 되어 있지 않습니다.", "");
                return;
            }

            // WaitDlg
            WaitDialog waitDialog = new WaitDialog(this.Owner, "모듈 업데이트중...");

            ProcessStartInfo processInfo = new ProcessStartInfo();
            
            processInfo.FileName = finalPath;
            // The argument string is passed to the updater unchanged.
            processInfo.Arguments = "-p ralnetia -b 931";

            Process reader = null;

            try
            {
                // WaitForExit blocks the UI thread, and the completion message is shown whatever
                // exit code the updater returns.
                reader = Process.Start(processInfo);      // 업데이트 프로그램 실행
                reader.WaitForExit();                                       // 업데이트 프로그램 종료까지 기다림

                FloatMsg.Show("국세청 모듈 업데이트가 완료되었습니다.", this, false, 1000);

                // WaitDlg
                waitDialog.Close();
            }
            catch(Exception)
            {
                // Any exception from starting or waiting for the updater is reduced to a failure
                // message; the dialog is closed on this path as well.
                MsgBox.ShowInformation("국세청 모듈 최신 업데이트에 실패하였습니다.", "");

                // WaitDlg
                waitDialog.Close();

                if(reader != null)
                {
                    // Close releases the process handle held by this object; it does not end the
                    // updater process.
                    reader.Close();

                }
            }
        }

        /// <summary>
        /// 모듈버젼 체크
        /// </summary>
        private void AutoModulUpdate()
        {
            //모듈다운로드 위치
            string sFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\CSA";
            // The server version is fetched with an empty POST body and UTF-8 encoding on both
            // sides, while the local file is read with the system default encoding.
            m_sServerModulVer = NetUtil.GetWebPostResult(m_sURL, string.Empty, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, true, "");

            if(!File.Exists(sFilePath + @"\csa_mj.ver"))
            {
                m_sModulVer = "0";
            }
            else
            {
                m_sModulVer = File.ReadAllText(sFilePath + @"\csa_mj.ver", System.Text.Encoding.Default);
            }

            if(m_sModulVer == null)
            {
                m_sModulVer = "0";
            }

            // Any difference, newer or older, triggers a download: a server version of 12 against
            // a missing local file ("0") downloads, and 12 against 12 only shows the "latest
            // version" message.
            if(GMod.ConvertToInt(m_sServerModulVer.Trim()) != GMod.ConvertToInt(m_sModulVer.Trim()))
            {
                ModulUpdate();
            }
            else
            {
                MessageBox.Show("최신 버전입니다.");
                return;
            }
        }


        /// <summary>
        /// 모듈 업데이트
        /// </summary>
        private void ModulUpdate()
        {
            // Downloads the module archive into the CSA folder, extracts it over the existing
            // files and then runs AldisUpdater whether or not the download succeeded.
            string sResult = string.Empty;
            MsgBox.ShowInformation("국세청 모듈 업데이트 파일을 다운로드 합니다. \r\n\r\n" + "조회가 정상적으로 안될 경우 모듈 업데이트를 해주시기 바랍니다.");

            string p = string.Empty;
            p = AppDomain.CurrentDomain.BaseDirectory + @"\CSA";

            // WaitDlg
            WaitDialog waitDlg = new WaitDialog(this.Owner, "모듈 업데이트중...");

            try
            {
                // 폴더생성
                FileDir.CreateDirectoryIfNotExist(p);

                WebClient wc = new WebClient();
                // DownloadFile overwrites any existing archive; it is saved as CSA.zip and opened
                // below as csa.zip, names that the case-insensitive Windows file system treats as
                // the same file.
                wc.DownloadFile(new Uri("http://download.example/download/module_update/csa/csa.zip"), p + "\\CSA.zip");

                // 압축 풀기
                ExtractZipFile(p+"\\csa.zip", "", p);
                // Only the in-memory version changes here; csa_mj.ver on disk changes only if the
                // extracted archive writes it, so the next AutoModulUpdate compares against
                // whatever file is there.
                m_sModulVer = m_sServerModulVer;

                FloatMsg.Show("은행모듈 업데이트가 완료되었습니다.", this, false, 1000);

                // WaitDlg
                waitDlg.Close();
            }
            catch(Exception e)
            {
                // WaitDlg
                waitDlg.Close();

                MsgBox.ShowInformation("은행모듈 최신 업데이트에 실패하였습니다.");
                // Besides the message box, the exception text goes only to the console.
                Console.WriteLine(e.Message);
            }

            AldisUpdater();
        }

        /// <summary>
        /// Extracts every file entry under outFolder, or under the current directory when outFolder
        /// is empty, creating subfolders as needed and overwriting existing files with File.Create;
        /// directory entries are skipped because their folders appear when a file inside them is
        /// written.
        /// </summary>
        public void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
        {
            ICSharpCode.SharpZipLib.Zip.ZipFile zf = null;

            try
            {
                zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(File.OpenRead(archiveFilenameIn));

                // The trailing separator makes the StartsWith check below match whole folder
                // names, so a sibling folder whose name only begins with the base name does not
                // pass.
                string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
                if(!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseFolder += Path.DirectorySeparatorChar;
                }

                if(!string.IsNullOrEmpty(password))
                {
                    zf.Password = password;     // AES encrypted entries are handled automatically
                }

                foreach(ICSharpCode.SharpZipLib.Zip.ZipEntry zipEntry in zf)
                {
                    if(zipEntry.IsFile)
                    {
                        String entryFileName = zipEntry.Name;

                        string fileName = Path.GetFullPath(Path.Combine(baseFolder, entryFileName));
                        // Entries whose resolved path lands outside the base folder are skipped,
                        // such as a name starting with "../" that resolves to the parent folder.
                        if(!fileName.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        byte[] buffer = new byte[4096];     // 4K is optimum
                        var zipStream = zf.GetInputStream(zipEntry);

                        string directoryName = Path.GetDirectoryName(fileName);

                        // Creates the entry's folder chain before the file is written;
                        // CreateDirectory does nothing for folders that already exist.
                        if(directoryName.Length > 0)
                            Directory.CreateDirectory(directoryName);

                        // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                        // of the file, but does not waste memory.
                        // The "using" will close the stream even if an exception occurs.
                        using(FileStream streamWriter = File.Create(fileName))
                        {
                            ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                    }
                }
            }
            finally
            {
                if(zf != null)
                {
                    // Setting this before Close makes the archive close the FileStream opened by
                    // File.OpenRead, on success and on exception alike.
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        private void btnModulUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The button runs only the external updater, without the version check or the archive
            // download.
            AldisUpdater();
        }

        private void SaveHomeTaxData()
        {
            // Passwords are stored AES-encrypted with GVar.CRYPT_KEY and only when non-empty, so a
            // blank box keeps the previously stored value; the ID and business number are saved
            // even when empty.
            if(txtHomeTaxPassword.Password.Length > 0)
                m_cfgForm.SetValue("국세청_홈택스_인증서암호", Crypto.EncryptAES128(txtHomeTaxPassword.Password, GVar.CRYPT_KEY));
            if(txtHomeTaxWebPassword.Password.Length > 0)
                m_cfgForm.SetValue("국세청_홈택스_웹_비밀번호", Crypto.EncryptAES128(txtHomeTaxWebPassword.Password, GVar.CRYPT_KEY));
            m_cfgForm.SetValue("국세청_홈택스_자료수집_웹_아이디", txtHomeTaxWebID.Text);
            m_cfgForm.SetValue("국세청_홈택스_자료수집_사업자번호", txtHomeTaxUIDNum.Text);

            string aNumber, aType;
            // The variable holds the login type, "0" for web and "1" for certificate, matching
            // loginType in CollectHomeTax_Aldis.
            aNumber = rdoLoginType1.IsChecked == true ? "0" : "1"; // 웹 : 공인인증서
            m_cfgForm.SetValue("국세청_홈택스_자료수집_로그인방법", aNumber);
            aType = rdoAType1.IsChecked == true ? "100" : "200";
            m_cfgForm.SetValue("국세청_홈택스_자료수집_고객구분", aType);

            // The flag is stored as the text of the nullable bool, which LoadHomeTaxData reads
            // back with bool.Parse.
            m_cfgForm.SetValue("국세청_홈택스_자료수집_인증서_자동로그인", chkHomeTaxCertLoginAuto.IsChecked.ToString());
        }

        private void LoadHomeTaxData()
        {
            // Restores what SaveHomeTaxData wrote; stored passwords are decrypted only when an
            // entry exists, so the boxes stay empty on first use.
            string certPass = string.Empty;
            string webPass = string.Empty;

            certPass = m_cfgForm.GetValue("국세청_홈택스_인증서암호", "");
            webPass = m_cfgForm.GetValue("국세청_홈택스_웹_비밀번호", "");

            if(certPass.Length > 0)
                txtHomeTaxPassword.Password = Crypto.DecryptAES128(certPass, GVar.CRYPT_KEY);
            if(webPass.Length > 0)
                txtHomeTaxWebPassword.Password = Crypto.DecryptAES128(webPass, GVar.CRYPT_KEY);

            txtHomeTaxWebID.Text = m_cfgForm.GetValue("국세청_홈택스_자료수집_웹_아이디", "");
            txtHomeTaxUIDNum.Text = m_cfgForm.GetValue("국세청_홈택스_자료수집_사업자번호", "");

            // Defaults to "1" (certificate login); a stored value other than "0" or "1" leaves
            // both login radios unchecked.
            string login = m_cfgForm.GetValue("국세청_홈택스_자료수집_로그인방법", "1");
            rdoLoginType1.IsChecked = login == "0";
            rdoLoginType2.IsChecked = login == "1";

            // Defaults to "100", so rdoAType1 is checked on first use; other stored values leave
            // both radios unchecked.
            string atype = m_cfgForm.GetValue("국세청_홈택스_자료수집_고객구분", "100");
            rdoAType1.IsChecked = atype == "100";
            rdoAType2.IsChecked = atype == "200";

            // Auto certificate login defaults to true, and bool.Parse accepts the "True"/"False"
            // text that SaveHomeTaxData writes.
            chkHomeTaxCertLoginAuto.IsChecked = bool.Parse(m_cfgForm.GetValue("국세청_홈택스_자료수집_인증서_자동로그인", true.ToString()));
        }
    }
}
