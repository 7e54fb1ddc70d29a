/*
 * Searches postal addresses stored in seventeen regional MDB files and returns the postcode and
 * address the user picks. Each file is opened through OLE DB into a fixed slot of m_Conn whose
 * index matches ArrDB. The load handler restores the saved region and tab from the XmlConfig,
 * opens every region file that exists, and searches at once if a search box already holds text.
 * Refresh_Sheet builds a parameterized query from the active tab and calls DataBind once per
 * region; DataBind turns each matched record into a road-name row and a lot-number row and merges
 * them into dt_total. The update panel downloads zipped region files, extracts them into the DBS
 * folder and reopens the connections, and ResultPostCode and ResultAddr are filled only when a row
 * is selected.
 */
#region using

using ICSharpCode.SharpZipLib.Zip;
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

#endregion

namespace MjWpfForms.ZipCode
{
    /// <summary>
    /// 우편번호 검색
    /// </summary>
    internal partial class ZipCodeWindow : Window
    {
        /// <summary>
        /// Caption and message texts that both branches of btnDownload_Click use for their success
        /// and failure dialogs.
        /// </summary>
        private const string MSG_UPDAT_CAPTION = "우편번호 업데이트";
        private const string MSG_UPDAT_SUCC = "우편번호 최신 업데이트가 정상적으로 완료 되었습니다.";
        private const string MSG_UPDAT_FAIL = "우편번호 최신 업데이트에 실패하였습니다.\n재시도 후, 고객센터에 문의 바랍니다.";

        /// <summary>
        /// Settings file under DBS\FormIni; it holds the last region index and tab index, which are
        /// read in FrmZipCode_Loaded and written by the two SelectionChanged handlers.
        /// </summary>
        private XmlConfig m_cfg;
        /// <summary>
        /// 선택한 우편번호
        /// </summary>
        public string ResultPostCode => m_sPost;
        /// <summary>
        /// 선택 주소 문자열
        /// </summary>
        public string ResultAddr => m_sAddr;
        /// <summary>
        /// Set only in btnSelect_Click; both stay null until a row is selected.
        /// </summary>
        private string m_sPost, m_sAddr;
        /// <summary>
        /// 번호판 사용 최종 선택 번호
        /// </summary>
        public int LastTabIndex => m_cfg == null ? 0 : int.Parse(m_cfg.GetValue("우편번호_탭선택", "0"));

        /// <summary>
        /// Collects the rows of every region queried in one search; Refresh_Sheet clears it and
        /// DataBind merges into it and binds it to dataGrid1.
        /// </summary>
        DataTable dt_total = new DataTable();
        /// <summary>
        /// One slot per ArrDB entry. A null slot means that region's file is absent or failed to
        /// open, and cmbSido_SelectionChanged and SidoRefresh test for exactly that.
        /// </summary>
        protected DbConnection[] m_Conn = new DbConnection[17];
        protected enum enmDbTypes { None = 0, SQLite, MDB, SDF, MySQL, MSSql, Oracle };
        protected enmDbTypes m_eDbKind = enmDbTypes.MDB;
        /// <summary>
        /// Suffixes that form each region's file names, so "_Seoul" gives DBS\dbPost_Seoul.mdb
        /// locally and dbPost_Seoul.zip for download; index i also matches m_Conn[i] and check box
        /// chkDB{i}.
        /// </summary>
        string[] ArrDB = new string[] { "_Seoul", "_Gyeonggi", "_Incheon", "_Busan", "_Daejeon", "_Gwangju", "_Daegu", "_Ulsan",
                                         "_Gangwon", "_Chungcheong", "_Jeolla", "_Gyeongsang", "_Jeju", "_Chungcheong2", "_Jeolla2", "_Gyeongsang2", "_Sejong" };
        /// <summary>
        /// Combo box items. Index 0 means all regions, so display index k maps to ArrDB[k - 1];
        /// Refresh_Sheet, SidoRefresh and AddToDownList all rely on this offset of one.
        /// </summary>
        string[] arrDisplay = new string[] { "전체", "서울특별시", "경기도", "인천광역시", "부산광역시", "대전광역시", "광주광역시", "대구광역시", "울산광역시",
                                         "강원도", "충청북도", "전라북도", "경상북도", "제주도", "충청남도", "전라남도", "경상남도", "세종특별자치시" };

        /// <summary>
        /// 생성자
        /// </summary>
        public ZipCodeWindow()
        {
            InitializeComponent();

            // The directory is created before XmlConfig is built on a file inside it.
            string sPath = AppDomain.CurrentDomain.BaseDirectory + "\\DBS\\FormIni";
            FileDir.CreateDirectoryIfNotExist(sPath);
            var sFile = "ZipCodeWindow.xml";
            m_cfg = new XmlConfig(sPath + "\\" + sFile);
        }

        /// <summary>
        /// Reuses any non-null slot as it stands, without checking whether it is still open. When
        /// Open fails, the slot is set back to null, so later null checks treat that region as
        /// unavailable and a later call retries.
        /// </summary>
        bool DBConOpen(string connectionString, int DBIndex)
        {
            m_eDbKind = enmDbTypes.MDB;
            if (m_Conn[DBIndex] != null)
                return true;
            // Create the Connection object.
            m_Conn[DBIndex] = new OleDbConnection(connectionString);
            try
            {
                // Open the connection.
                m_Conn[DBIndex].Open();
                return true;
            }
            catch (Exception ex)
            {
                m_Conn[DBIndex] = null;
                // 연결시 오류 발생. 메세지 출력
                MessageBox.Show(ex.Message, "DBConnect Error");
                return false;
            }
        }

        /// <summary>
        /// Decides whether the search text is a postcode. Callers strip hyphens first, so "12345"
        /// and "123-45" both count as numeric, while a place name does not; NumberStyles.Any also
        /// accepts signs, decimal points and group separators.
        /// </summary>
        static bool IsNumeric(Object Expression)
        {
            double number;

            return Double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo, out number);
        }

        /// <summary>
        /// Closes every slot whose connection is not already closed and clears it, so the next
        /// DBConOpen creates a new connection. btnDownload_Click calls it before replacing the
        /// region files and reopens them afterwards with DBOpen_total.
        /// </summary>
        void DBClose(bool bClearPool = true)
        {
            if (m_Conn == null)
                return;
            for (int i = 0; i < ArrDB.Length; i++)
            {
                if (m_Conn[i] != null && m_Conn[i].State != ConnectionState.Closed)
                {
                    m_Conn[i].Close();
                    m_Conn[i] = null;
                }
            }
        }

        /// <summary>
        /// Binds the display names and resets the district list to its single "all" entry.
        /// </summary>
        void cmbSidoInit()
        {
            cmbSido.ItemsSource = arrDisplay;
            cmbSigunguInit();
        }
        /// <summary>
        /// Leaves only "전체" at index 0; Refresh_Sheet adds a district filter only when
        /// SelectedIndex is above 0.
        /// </summary>
        void cmbSigunguInit()
        {
            cmbSigungu.Items.Clear();
            cmbSigungu.Items.Add("전체");
            cmbSigungu.SelectedIndex = 0;
        }
        void Refresh_Sheet()
        {
            string sSQL = string.Empty, Check_Area = string.Empty;
            List<object> sqlArgs = new List<object>();

            // Cleared before validation, so a rejected search also leaves dt_total empty.
            dt_total.Clear();

            // Tab 0 searches by lot number and needs txtDong; any other tab searches by road name
            // and needs txtRoad.
            if (tabControl1.SelectedIndex == 0)
            {
                if (string.IsNullOrEmpty(txtDong.Text))
                {
                    MessageBox.Show("읍/면/동 검색어를 입력해주세요.", "우편번호 검색");
                    txtDong.SelectAll();
                    return;
                }
            }
            else if (string.IsNullOrEmpty(txtRoad.Text))
            {
                MessageBox.Show("도로명 검색어를 입력해주세요.", "우편번호 검색");
                txtRoad.SelectAll();
                return;
            }

            Cursor = Cursors.Wait;

            // WHERE 1=1 lets every filter below be appended with AND. The "?" placeholders are
            // bound by position, so each sqlArgs entry must be added in the same order as its
            // placeholder.
            sSQL = @"SELECT 우편번호, 시도, 시군구, 행정동명, 법정동명, 읍면, 리명, 산여부, 지번본번, 지번부번, 도로명";
            sSQL += ", 지하여부, 건물번호본번, 건물번호부번, 다량배달처명, 시군구용건물명 FROM Post WHERE 1=1";
            if (cmbSigungu.SelectedIndex > 0)
            {
                sSQL += " AND 시군구 = ?";
                sqlArgs.Add(cmbSigungu.Text);
            }

            if (tabControl1.SelectedIndex == 0)
            {
                if (!string.IsNullOrEmpty(txtDong.Text))
                {
                    // Numeric text after removing hyphens matches the postcode exactly, with the
                    // text bound as typed, hyphens included. Other text becomes a prefix match on
                    // three name columns, which needs three copies of the argument; for example,
                    // "역삼" binds "역삼%" three times.
                    if (!IsNumeric(txtDong.Text.Replace("-", "")))
                    {
                        sSQL += " AND (행정동명 LIKE ? or 법정동명 LIKE ? or 읍면 LIKE ?)";
                        sqlArgs.Add(txtDong.Text + "%");
                        sqlArgs.Add(txtDong.Text + "%");
                        sqlArgs.Add(txtDong.Text + "%");
                    }
                    else
                    {
                        sSQL += " AND 우편번호 = ? ";
                        sqlArgs.Add(txtDong.Text);
                    }
                }
                if (!string.IsNullOrEmpty(txtJibunNo.Text))
                {
                    // "12-3" gives main number 12 and sub-number 3, while "12" filters only the
                    // main number. Each part is parsed as an int before it is written into the SQL
                    // text, so a part that is not numeric adds no filter.
                    var ary = txtJibunNo.Text.Split('-');
                    int tmp;
                    if (int.TryParse(ary[0], out tmp))
                        sSQL += " AND 지번본번 = " + tmp.ToString();
                    if (ary.Length > 1 && int.TryParse(ary[1], out tmp))
                        sSQL += " AND 지번부번 = " + tmp.ToString();
                }
                sSQL += " ORDER BY 우편번호, 시도, 시군구, 법정동명, 읍면, 리명, 지번본번, 지번부번, 도로명, 건물번호본번, 건물번호부번";
            }
            else
            {
                if (!string.IsNullOrEmpty(txtRoad.Text))
                {
                    if (!IsNumeric(txtRoad.Text.Replace("-", "")))
                    {
                        // Two prefix patterns on the same column: the first replaces "." with "·"
                        // and the second keeps the text as typed, so "A.B" binds "A·B%" and
                        // "A.B%".
                        sSQL += " AND (도로명 LIKE ? or 도로명 LIKE ?) ";
                        sqlArgs.Add(txtRoad.Text.Replace(".", "·") + "%");
                        sqlArgs.Add(txtRoad.Text + "%");
                    }
                    else
                    {
                        sSQL += " AND 우편번호 = ? ";
                        sqlArgs.Add(txtRoad.Text);
                    }
                }
                if (!string.IsNullOrEmpty(txtBuilding.Text))
                {
                    // Same split as the lot number: "10-2" filters main building number 10 and
                    // sub-number 2.
                    var ary = txtBuilding.Text.Split('-');
                    int tmp;
                    if (int.TryParse(ary[0], out tmp))
                        sSQL += " AND 건물번호본번 = " + tmp.ToString();
                    if (ary.Length > 1 && int.TryParse(ary[1], out tmp))
                        sSQL += " AND 건물번호부번 = " + tmp.ToString();
                }
                sSQL += " ORDER BY 우편번호, 시도, 시군구, 도로명, 건물번호본번, 건물번호부번, 읍면, 리명, 법정동명, 지번본번, 지번부번";
            }

            // Empty for "전체" and for any text GetDBName does not know, and both lead to the
            // all-regions branch.
            Check_Area = GetDBName(cmbSido.Text);

            // When any region file is missing, the user chooses between opening the update panel
            // (Yes, which runs no search) and searching anyway (No). In that case DataBind
            // silently skips each missing region because DBOpen_total returns false.
            if (string.IsNullOrEmpty(Check_Area)) // "전체" 를 선택했을 경우
            {
                bool bExistDB = true;
                for (int i = 0; i < ArrDB.Length; i++)
                {
                    if (!FileExistCheck(ArrDB[i]))
                    {
                        bExistDB = false;
                        break;
                    }
                }
                if (!bExistDB)
                {
                    if (MessageBox.Show("아직 다운로드 되지 않은 도로명 주소 DB가 존재합니다,\n다운로드를 진행 하시겠습니까?\n[아니요]를 누르시면 조회가 됩니다.", "우편번호 검색",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        btnDBUpdate.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else
                    {
                        for (int i = 0; i < ArrDB.Length; i++)
                        {
                            DataBind(sSQL, ArrDB[i], i, sqlArgs);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < ArrDB.Length; i++)
                    {
                        DataBind(sSQL, ArrDB[i], i, sqlArgs);
                    }
                }
            }

            else if (!FileExistCheck(Check_Area))
            {
                MessageBox.Show("선택하신 시/도에 대한 DB가 없습니다. 최신버전 다운로드를 해주세요.", "우편번호 검색");
            }
            else
            {
                // Display index minus one selects the region; for example, 서울특별시 at index 1 uses
                // ArrDB[0] and m_Conn[0].
                DataBind(sSQL, ArrDB[cmbSido.SelectedIndex - 1], (cmbSido.SelectedIndex - 1), sqlArgs);
            }

            if (dt_total.Rows.Count > 0)
            {
                FloatMsg.Show("자료가 조회되었습니다.", this, false, 1000);
                // The count is formatted with group separators, so 1234 rows show as "1,234".
                lblRowCount.Content = "조회 건수: " + dt_total.Rows.Count.ToString("#,##0");
                dataGrid1.Focus();

                dt_total.Dispose();
            }
            else
            {
                dataGrid1.RefreshData();
                FloatMsg.Show("조회 결과가 한건도 없습니다", this, false, 1000);
                lblRowCount.Content = "조회 건수: 0";
            }

            // Not reached if a call above throws, so the wait cursor set earlier would stay in
            // that case.
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Opens the region through DBOpen_total and returns quietly if it is unavailable. It adds
        /// one unnamed parameter per sqlArgs entry, in list order, and reads the results into a
        /// four-column table (zipcode, type, address, remarks). Each record produces two rows, a
        /// road-name address and a lot-number address. Every call merges its rows into dt_total and
        /// rebinds the grid, so a search of all regions ends with the rows of every region it
        /// reached. Any exception is shown together with the SQL text.
        /// </summary>
        void DataBind(string sSQL, string sSidoDB, int row, List<object> sqlArgs)
        {
            DbDataReader rds = null;

            try
            {
                if (!DBOpen_total(sSidoDB, row))
                    return;
                DbCommand cmd = m_Conn[row].CreateCommand();
                cmd.CommandText = sSQL;
                foreach (object arg in sqlArgs)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.Value = arg;
                    cmd.Parameters.Add(param);
                }
                rds = cmd.ExecuteReader();

                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("zipcode");
                dataTable.Columns.Add("type");
                dataTable.Columns.Add("address");
                dataTable.Columns.Add("remarks");

                // Column position within the row being built: 0 zipcode, 1 type, 2 address, 3
                // remarks. It is reset to 0 before each new row.
                int i = 0;
                while (rds.Read())
                {
                    DataRow ds = dataTable.NewRow();
                    Object[] obj = new Object[dataTable.Columns.Count];
                    string mod_address = string.Empty;

                    foreach (DataColumn cols in dataTable.Columns)
                    {
                        if (i == 0)
                        {
                            obj[0] = rds["우편번호"];
                        }
                        else if (i == 1)
                        {
                            obj[i] = "도로명";
                        }
                        else if (i == 2)
                        {
                            // The road address takes the form region, district, optional town,
                            // road, optional "지하", building number with "-sub" when the sub-number
                            // is not "0", then the legal-dong name and building name in
                            // parentheses. For example, A, B, an empty town, road C, 지하여부 "0",
                            // building 10-0, dong D and no building name give "A B C 10 (D)".
                            mod_address = rds["시도"].ToString() + " " + rds["시군구"].ToString();

                            if (rds["읍면"].ToString() != string.Empty)
                                mod_address = mod_address + " " + rds["읍면"].ToString();

                            mod_address = mod_address + " " + rds["도로명"].ToString();
                            if (rds["지하여부"].ToString() == "1")
                                mod_address += " 지하";
                            mod_address = mod_address + " " + rds["건물번호본번"].ToString();
                            if (rds["건물번호부번"].ToString() != "0")
                                mod_address = mod_address + "-" + rds["건물번호부번"].ToString();
                            if (rds["법정동명"].ToString() != string.Empty)
                                mod_address = mod_address + " (" + rds["법정동명"].ToString();

                            if (rds["시군구용건물명"].ToString() != string.Empty)
                                mod_address = mod_address + ", " + rds["시군구용건물명"].ToString() + ")";
                            else
                                mod_address += ")";

                            obj[i] = mod_address;
                        }

                        i++;
                    }
                    ds.ItemArray = obj;
                    dataTable.Rows.Add(ds);
                    i = 0;
                    ds = dataTable.NewRow();
                    obj = new Object[dataTable.Columns.Count];
                    foreach (DataColumn cols in dataTable.Columns)
                    {
                        if (i == 0)
                        {
                            obj[0] = rds["우편번호"];
                        }
                        else if (i == 1)
                        {
                            obj[i] = "지  번";
                        }
                        else if (i == 2)
                        {
                            // The lot address takes the form region, district, then town, legal
                            // dong and village when each is non-empty, then "산" when 산여부 is "1",
                            // then the lot number, with the building name in parentheses. For
                            // example, A, B, dong D, no village, 산여부 "1" and lot 5-2 give "A B D 산
                            // 5-2".
                            mod_address = rds["시도"].ToString() + " " + rds["시군구"].ToString();

                            if (rds["읍면"].ToString() != string.Empty)
                                mod_address = mod_address + " " + rds["읍면"].ToString();

                            if (rds["법정동명"].ToString() != string.Empty)
                                mod_address = mod_address + " " + rds["법정동명"].ToString();

                            if (rds["리명"].ToString() != string.Empty)
                                mod_address = mod_address + " " + rds["리명"].ToString();

                            if (rds["산여부"].ToString() == "1")
                                mod_address += " 산";

                            mod_address = mod_address + " " + rds["지번본번"].ToString();

                            if (rds["지번부번"].ToString() != "0")
                                mod_address = mod_address + "-" + rds["지번부번"].ToString();

                            if (rds["시군구용건물명"].ToString() != string.Empty)
                                mod_address = mod_address + " (" + rds["시군구용건물명"].ToString() + ")";

                            obj[i] = mod_address;
                        }
                        else
                        {
                            // Only the lot-number row gets a remark, and only when the
                            // administrative-dong name is non-empty; otherwise the cell stays
                            // null.
                            if (rds["행정동명"].ToString() != string.Empty)
                                obj[i] = "행정동: " + rds["행정동명"].ToString();
                        }

                        i++;
                    }
                    ds.ItemArray = obj;
                    dataTable.Rows.Add(ds);
                    i = 0;
                }

                rds.Close();
                // Merge appends this region's rows after the rows of earlier regions in the same
                // search.
                dt_total.Merge(dataTable);

                dataGrid1.ItemsSource = dt_total.AsDataView();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + sSQL, "GetSqlReader Error");
            }
        }

        /// <summary>
        /// Returns false for an empty suffix or a missing file. Otherwise it opens, or reuses, slot
        /// DBIndex through DBConOpen, using a connection string built from the Jet OLE DB provider
        /// and the file path.
        /// </summary>
        private bool DBOpen_total(string sSidoDB, int DBIndex)
        {
            if (sSidoDB.Equals(""))
                return false;

            if (!FileExistCheck(sSidoDB))
            {
                return false;
            }

            string sMDB = AppDomain.CurrentDomain.BaseDirectory + "\\DBS\\dbPost" + sSidoDB + ".mdb";
            if (!System.IO.File.Exists(sMDB))
            {
                return false;
            }

            OleDbConnectionStringBuilder sConStr = new OleDbConnectionStringBuilder();
            sConStr.Provider = "Microsoft.Jet.OLEDB.4.0";
            sConStr.DataSource = sMDB;

            return DBConOpen(sConStr.ConnectionString, DBIndex);
        }

        /// <summary>
        /// Maps a display name to its ArrDB suffix. "전체" and any unknown name return an empty
        /// string, which Refresh_Sheet treats as "search all regions".
        /// </summary>
        string GetDBName(string Args)
        {
            string ReturnArgs = string.Empty;
            switch (Args)
            {
                case "전체":
                    ReturnArgs = string.Empty;
                    break;
                case "서울특별시":
                    ReturnArgs = ArrDB[0];
                    break;
                case "경기도":
                    ReturnArgs = ArrDB[1];
                    break;
                case "인천광역시":
                    ReturnArgs = ArrDB[2];
                    break;
                case "부산광역시":
                    ReturnArgs = ArrDB[3];
                    break;
                case "대전광역시":
                    ReturnArgs = ArrDB[4];
                    break;
                case "광주광역시":
                    ReturnArgs = ArrDB[5];
                    break;
                case "대구광역시":
                    ReturnArgs = ArrDB[6];
                    break;
                case "울산광역시":
                    ReturnArgs = ArrDB[7];
                    break;
                case "강원도":
                    ReturnArgs = ArrDB[8];
                    break;
                case "충청북도":
                    ReturnArgs = ArrDB[9];
                    break;
                case "전라북도":
                    ReturnArgs = ArrDB[10];
                    break;
                case "경상북도":
                    ReturnArgs = ArrDB[11];
                    break;
                case "제주도":
                    ReturnArgs = ArrDB[12];
                    break;
                case "충청남도":
                    ReturnArgs = ArrDB[13];
                    break;
                case "전라남도":
                    ReturnArgs = ArrDB[14];
                    break;
                case "경상남도":
                    ReturnArgs = ArrDB[15];
                    break;
                case "세종특별자치시":
                    ReturnArgs = ArrDB[16];
                    break;
                default:
                    break;
            }

            return ReturnArgs;
        }

        /// <summary>
        /// Looks for DBS\dbPost{suffix}.mdb under the application's base directory, the same path
        /// that DBOpen_total opens.
        /// </summary>
        bool FileExistCheck(string sSidoDB)
        {
            string sMDB = AppDomain.CurrentDomain.BaseDirectory + "\\DBS\\dbPost" + sSidoDB + ".mdb";
            if (!System.IO.File.Exists(sMDB))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns ", name" for a checked box and an empty string otherwise. idx + 1 skips
        /// arrDisplay's "all" entry, so box 0 gives ", 서울특별시".
        /// </summary>
        string AddToDownList(CheckBox chkBox, int idx)
        {
            String ReturnArg = string.Empty;
            if (chkBox.IsChecked == true)
                ReturnArg = ", " + arrDisplay[idx + 1];
            return ReturnArg;
        }

        /// <summary>
        /// An unchecked box leaves the count unchanged. A checked box adds one failure when the
        /// download returns null or when no .mdb file exists for that region afterwards.
        /// </summary>
        int GetDownFailCnt(CheckBox chkBox, int iFailCnt, int idx, string sHTTPPath, string sDBPath)
        {
            if (chkBox.IsChecked == true)
            {
                if (FileDownload(sHTTPPath, sDBPath, ArrDB[idx]) == null || !File.Exists(sDBPath + "/dbPost" + ArrDB[idx] + ".mdb"))
                    iFailCnt++;
            }
            return iFailCnt;
        }

        /// <summary>
        /// Downloads the zip next to the region files and extracts it into the same folder. Any
        /// exception from the download or the extraction makes it return null. The returned path is
        /// not checked, so callers test separately that the .mdb file exists.
        /// </summary>
        string FileDownload(string sHTTPPath, string sDBPath, string sSidoDB)
        {
            try
            {
                WebClient client = new WebClient();
                client.DownloadFile(sHTTPPath, sDBPath + "/dbPost" + sSidoDB + ".zip");

                unZipFiles(sDBPath + "/dbPost" + sSidoDB + ".zip", sDBPath + "/");
            }
            catch (Exception)
            {
                return null;
            }

            return AppDomain.CurrentDomain.BaseDirectory + "\\DBS\\dbPost" + sSidoDB + ".mdb";
        }

        /// <summary>
        /// Reads entries in order and writes each file in 2048-byte chunks; entries without a file
        /// name only create their folders. An exception is rethrown after finally closes the
        /// stream, so the zip is deleted only when extraction finishes; errors from that delete are
        /// ignored.
        /// </summary>
        void unZipFiles(string zipFilePath, string unZipTargetFolderPath)
        {
            if (File.Exists(zipFilePath))
            {
                ZipInputStream s =
                    new ZipInputStream(File.OpenRead(zipFilePath));

                ZipEntry theEntry;

                try
                {
                    string targetRoot = Path.GetFullPath(unZipTargetFolderPath);
                    // The trailing separator ensures that a sibling folder whose name only starts
                    // with the target's name does not pass the StartsWith test.
                    if (!targetRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        targetRoot += Path.DirectorySeparatorChar;

                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        string entryPath = Path.GetFullPath(unZipTargetFolderPath + theEntry.Name);
                        // Entries that resolve outside the target folder, such as "../x.mdb", are
                        // skipped.
                        if (!entryPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase))
                            continue;

                        string directoryName = Path.GetDirectoryName(entryPath);
                        string fileName = Path.GetFileName(theEntry.Name);
                        if (!string.IsNullOrEmpty(directoryName))
                            Directory.CreateDirectory(directoryName);

                        if (fileName != String.Empty)
                        {
                            FileStream streamWriter = File.Create(entryPath);

                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            streamWriter.Close();
                        }
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    s.Close();
                }
            }

            try
            {
                File.Delete(zipFilePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// When the all-regions box is checked, it returns 17 without counting; otherwise it counts
        /// the region boxes that are checked.
        /// </summary>
        int GetCheckedCnt()
        {
            if (chkDBAll.IsChecked == true)
                return ArrDB.Length;

            int iCheckedCnt = 0;
            CheckBox[] chks = { this.chkDB0, this.chkDB1, this.chkDB2, this.chkDB3, this.chkDB4, this.chkDB5, this.chkDB6,
                              this.chkDB7, this.chkDB8, this.chkDB9, this.chkDB10, this.chkDB11, this.chkDB12, this.chkDB13, this.chkDB14,
                              this.chkDB15, this.chkDB16 };
            foreach (CheckBox c in chks)
            {
                if (c.IsChecked == true)
                    iCheckedCnt++;
            }
            return iCheckedCnt;
        }

        #region - Form Event -

        /// <summary>
        /// Restores the saved region and tab before opening all region files. The SelectionChanged
        /// handlers ignore these first selections because nothing was removed and the window is not
        /// active yet, so SidoRefresh is called explicitly at the end, once the connections exist.
        /// int.Parse throws if a saved value is not an integer.
        /// </summary>
        void FrmZipCode_Loaded(object sender, RoutedEventArgs e)
        {
            pnlDBUpdate.Visibility = Visibility.Hidden;
            dataGrid1.SetMjStyle(this, MjDataGrid.MjDataGridStyle.Single, MjDataGrid.CustomSummaryType.None);

            cmbSidoInit();
            cmbSido.SelectedIndex = int.Parse(m_cfg.GetValue("우편번호_시도선택", "0"));
            tabControl1.SelectedIndex = int.Parse(m_cfg.GetValue("우편번호_탭선택", "0"));

            for (int i = 0; i < ArrDB.Length; i++)
            {
                DBOpen_total(ArrDB[i], i);
            }

            // Searches right away only when a search box already holds text at load time.
            if (!string.IsNullOrEmpty(txtRoad.Text) || !string.IsNullOrEmpty(txtDong.Text)) //DB Open 후 자동 조회한 후, DataGridView 에 포커스주기
            {
                Refresh_Sheet();
            }

            // Focus goes to the active tab's search box when the grid is empty, and to the grid
            // otherwise.
            if (dataGrid1.VisibleRowCount == 0)
            {
                if (tabControl1.SelectedIndex == 0)
                    txtDong.Focus();
                else
                    txtRoad.Focus();
            }
            else
                dataGrid1.Focus();

            if (cmbSido.SelectedIndex > 0)
            {
                SidoRefresh();
            }

            tableView1.ShowGroupPanel = false;
        }

        /// <summary>
        /// Closes all region connections when the window closes.
        /// </summary>
        void FrmZipCode_Closed(object sender, EventArgs e)
        {
            DBClose();
        }


        #endregion - From Event -
        #region - Control Event -

        /// <summary>
        /// Saves the grid layout before the window closes.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// Runs in two branches. With the all-regions box checked, it downloads all 17 files.
        /// Otherwise it downloads the checked regions, but the progress bar still advances once for
        /// each of the 17 regions. Both branches close every connection first, count failures, show
        /// one result dialog, then reopen the region files.
        /// </summary>
        void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            int iFailCnt = 0;
            string sHTTPPath = string.Empty;
            string sDBPath = AppDomain.CurrentDomain.BaseDirectory + "\\DBS";
            string sHttpURL = "http://updates.example/download/zipcode2/db/dbPost";
            CheckBox[] chks = { this.chkDB0, this.chkDB1, this.chkDB2, this.chkDB3, this.chkDB4, this.chkDB5, this.chkDB6,
                                this.chkDB7, this.chkDB8, this.chkDB9, this.chkDB10, this.chkDB11, this.chkDB12, this.chkDB13, this.chkDB14,
                                this.chkDB15, this.chkDB16 };
            // Stops with a message when nothing is checked. This guarantees the list built below
            // has at least one entry.
            if (GetCheckedCnt() == 0)
            {
                MessageBox.Show("다운로드 할 항목에 체크를 해주세요!", "우편번호 검색");
                return;
            }

            if (chkDBAll.IsChecked == true)
            {
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Maximum = ArrDB.Length;
                double i = 0;
                UpdateProgressBarDelegate updatePbDelegate =
                    new UpdateProgressBarDelegate(progressBar1.SetValue);
                if (MessageBox.Show("정말 [전체]도로명 우편번호로 업데이트 하시겠습니까?\n\n컴퓨터 환경에따라 다르지만 대략 5~10분의 시간이 소요될 수 있으며,\n업데이트 도중 다른 작업은 할 수 없습니다.",
                   "우편번호 검색", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    iFailCnt = 0;
                    Cursor = Cursors.Wait;
                    WaitDialog frm = new WaitDialog(this, "우편번호를 다운로드 하는 중입니다. 잠시만 기다려주세요...");
                    DBClose();
                    for (int j = 0; j < ArrDB.Length; j++)
                    {
                        sHTTPPath = sHttpURL + ArrDB[j] + ".zip";
                        if (FileDownload(sHTTPPath, sDBPath, ArrDB[j]) == null || !File.Exists(sDBPath + "/dbPost" + ArrDB[j] + ".mdb"))
                        {
                            iFailCnt++;
                        }
                        i++;
                        // The downloads run on the UI thread. Invoking SetValue at Background
                        // priority lets the dispatcher first handle pending work of higher
                        // priority, such as rendering, so the bar visibly moves between files.
                        Dispatcher.Invoke(updatePbDelegate,
                               System.Windows.Threading.DispatcherPriority.Background,
                               new object[] { RangeBase.ValueProperty, i }); ;
                    }
                    if (iFailCnt > 0)
                    {
                        progressBar1.Value = 0;
                        frm.Close();
                        Cursor = Cursors.Arrow;
                        MessageBox.Show(MSG_UPDAT_FAIL, MSG_UPDAT_CAPTION,
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        progressBar1.Value = 0;
                        frm.Close();
                        Cursor = Cursors.Arrow;
                        MessageBox.Show(MSG_UPDAT_SUCC, MSG_UPDAT_CAPTION, MessageBoxButton.OK, MessageBoxImage.Information);
                        // Raising the update button's click recolors the region boxes whose files
                        // now exist.
                        btnDBUpdate.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                        chkDBAll.IsChecked = false;
                    }
                    for (int i2 = 0; i2 < ArrDB.Length; i2++)
                    {
                        DBOpen_total(ArrDB[i2], i2);
                    }
                }
            }
            else
            {
                string changeMsg = string.Empty;

                for (int idx = 0; idx < chks.Length; idx++)
                {
                    changeMsg += AddToDownList(chks[idx], idx);
                }

                // Drops the leading ", " left by AddToDownList; for example, ", 서울특별시, 인천광역시"
                // becomes "서울특별시, 인천광역시".
                changeMsg = changeMsg.Substring(2, changeMsg.Length - 2);
                progressBar1.Minimum = 0;
                progressBar1.Value = 0;
                progressBar1.Maximum = ArrDB.Length;
                double i = 0;
                UpdateProgressBarDelegate updatePbDelegate =
                    new UpdateProgressBarDelegate(progressBar1.SetValue);
                if (MessageBox.Show("정말 [" + changeMsg + "] 도로명 우편번호로 업데이트 하시겠습니까?\n\n컴퓨터환경에 따라 수분의 시간이 소요될 수 있으며,\n업데이트 도중 다른 작업은 할 수 없습니다.",
                                    "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    WaitDialog frm = new WaitDialog(this, "우편번호를 다운로드 하는 중입니다. 잠시만 기다려주세요...");
                    iFailCnt = 0;
                    Cursor = Cursors.Wait;
                    DBClose();
                    for (int i2 = 0; i2 < ArrDB.Length; i2++)
                    {
                        i++;
                        Dispatcher.Invoke(updatePbDelegate,
                               System.Windows.Threading.DispatcherPriority.Background,
                               new object[] { RangeBase.ValueProperty, i }); ;

                        sHTTPPath = sHttpURL + ArrDB[i2] + ".zip";
                        // Passes the running failure count in and takes the updated count back, so
                        // an unchecked region leaves it unchanged.
                        iFailCnt = GetDownFailCnt(chks[i2], iFailCnt, i2, sHTTPPath, sDBPath);
                    }
                    if (iFailCnt > 0)
                    {
                        progressBar1.Value = 0;
                        frm.Close();
                        Cursor = Cursors.Arrow;
                        MessageBox.Show(MSG_UPDAT_FAIL, MSG_UPDAT_CAPTION,
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        progressBar1.Value = 0;
                        frm.Close();
                        Cursor = Cursors.Arrow;
                        MessageBox.Show(MSG_UPDAT_SUCC, MSG_UPDAT_CAPTION, MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    for (int i2 = 0; i2 < ArrDB.Length; i2++)
                    {
                        DBOpen_total(ArrDB[i2], i2);
                    }
                    // Unlike the all-regions branch, this recolors the region boxes after a
                    // failure as well as after a success.
                    btnDBUpdate.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }
            }
        }
        /// <summary>
        /// Its signature matches ProgressBar.SetValue(DependencyProperty, object), so the
        /// Dispatcher.Invoke calls above can call SetValue through it.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);

        void btnCloseUpdate_Click(object sender, RoutedEventArgs e)
        {
            pnlDBUpdate.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Checking "all" checks and locks every region box; unchecking it unlocks and clears them
        /// all.
        /// </summary>
        void chkDBAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox[] chks = { this.chkDB0, this.chkDB1, this.chkDB2, this.chkDB3, this.chkDB4, this.chkDB5, this.chkDB6,
                                this.chkDB7, this.chkDB8, this.chkDB9, this.chkDB10, this.chkDB11, this.chkDB12, this.chkDB13, this.chkDB14,
                               this.chkDB15, this.chkDB16 };
            if (chkDBAll.IsChecked == true)
            {
                for (int i = 0; i < chks.Length; i++)
                {
                    chks[i].IsChecked = true;
                    chks[i].IsEnabled = false;
                }
            }
            else
            {
                for (int i = 0; i < chks.Length; i++)
                {
                    chks[i].IsEnabled = true;
                    chks[i].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Requires at least two characters on the active tab. Pressing Enter in txtDong or txtRoad
        /// calls Refresh_Sheet directly, where only the empty-text check applies.
        /// </summary>
        void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (tabControl1.SelectedIndex == 0)
            {
                if (txtDong.Text == string.Empty || txtDong.Text.Length < 2)
                {
                    MessageBox.Show("[읍/면/동]을 2자 이상 입력하세요.", "우편번호 검색");
                    txtDong.Focus();
                    return;
                }
            }
            else
            {
                if (txtRoad.Text == string.Empty || txtRoad.Text.Length < 2)
                {
                    MessageBox.Show("도로명을 2자 이상 입력하세요.", "우편번호 검색");
                    txtRoad.Focus();
                    return;
                }
            }

            Refresh_Sheet();
        }

        void cmbSigungu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only shows a message when "all regions" is selected; the event is not marked
            // handled.
            if (cmbSido.SelectedIndex == 0)
            {
                MessageBox.Show("시/도를 먼저 선택해주세요.");
                return;
            }
        }

        void cmbSido_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the first selection, which has no removed item, and any change made while
            // the window is inactive, such as during loading.
            if (e.RemovedItems.Count == 0 || !IsActive)
                return;
            if (cmbSido.SelectedIndex == 0)
            {
                cmbSigunguInit();
                return;
            }
            // A region whose file is not open keeps only "전체" in the district list, and that
            // choice is not saved.
            if (m_Conn[cmbSido.SelectedIndex - 1] == null)
            {
                cmbSigunguInit();
                return;
            }
            m_cfg.SetValue("우편번호_시도선택", cmbSido.SelectedIndex.ToString());
            SidoRefresh();
        }

        /// <summary>
        /// Needs cmbSido.SelectedIndex of at least 1, because index - 1 selects the slot. It fills
        /// the district list with the distinct non-empty district names of that region after the
        /// "all" entry. On success it unbinds the grid; on an error it shows the SQL and returns
        /// first.
        /// </summary>
        private void SidoRefresh()
        {
            if (m_Conn[cmbSido.SelectedIndex - 1] == null)
            {
                return;
            }
            string sSQL = string.Empty, ChkDB = string.Empty;
            DbDataReader rds = null;

            sSQL = @"SELECT DISTINCT 시군구
                       FROM Post
                      ORDER BY 시군구";

            ChkDB = GetDBName(cmbSido.SelectedItem.ToString());

            cmbSigunguInit();

            DbCommand cmd = m_Conn[cmbSido.SelectedIndex - 1].CreateCommand();
            cmd.CommandText = sSQL;

            try
            {
                rds = cmd.ExecuteReader();

                while (rds.Read())
                {
                    if (rds[0].ToString() != string.Empty)
                        cmbSigungu.Items.Add(rds[0]);
                }

                rds.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + sSQL, "GetSqlReader Error");
                return;
            }
            dataGrid1.ItemsSource = null;

        }

        void dataGrid1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking Enter as handled stops it from going on to other handlers, and the
                // selection then runs through btnSelect's click.
                e.Handled = true;
                btnSelect.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is returned until a row has the focus.
            if (dataGrid1.CurrentItem == null)
            {
                MessageBox.Show("자료 검색 후 선택해주세요.", "우편번호 검색");
                txtDong.Focus();
                return;
            }
            m_sPost = dataGrid1.GetFocusedRowCellDisplayText("zipcode");
            m_sAddr = dataGrid1.GetFocusedRowCellDisplayText("address");
            // Setting DialogResult closes a window opened with ShowDialog and returns true to its
            // caller.
            DialogResult = true;
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes a window opened with ShowDialog and returns false to its caller; the result
            // properties keep their earlier values.
            DialogResult = false;
        }

        void txtDong_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Searches directly, without the two-character check in btnSearch_Click.
                Refresh_Sheet();
            }
        }

        void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selected row does nothing.
            if (dataGrid1.SelectedItem == null)
                return;
            btnSelect.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                btnSelect.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute opens the address in the default browser; any failure is shown
                // in a message box.
                Process.Start(new ProcessStartInfo("http://www.juso.go.kr") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "우편번호 검색");
            }
        }

        /// <summary>
        /// Shows the update panel and marks in bold blue each region box whose file exists. Boxes
        /// marked earlier are not reset if their file has since gone.
        /// </summary>
        void btnDBUpdate_Click(object sender, RoutedEventArgs e)
        {
            pnlDBUpdate.Visibility = Visibility.Visible;
            CheckBox[] chks = { this.chkDB0, this.chkDB1, this.chkDB2, this.chkDB3, this.chkDB4, this.chkDB5, this.chkDB6,
                              this.chkDB7, this.chkDB8, this.chkDB9, this.chkDB10, this.chkDB11, this.chkDB12, this.chkDB13, this.chkDB14,
                              this.chkDB15, this.chkDB16 };

            for (int i = 0; i < ArrDB.Length; i++)
            {
                if (FileExistCheck(ArrDB[i]))
                {
                    chks[i].Foreground = Brushes.Blue;
                    chks[i].FontWeight = FontWeights.Bold;
                }
            }
        }

        void txtRoad_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Searches directly, without the two-character check in btnSearch_Click.
                Refresh_Sheet();
            }
        }

        void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the first selection, which has no removed item, so loading does not rewrite
            // the saved tab.
            if (e.RemovedItems.Count == 0)
                return;
            m_cfg.SetValue("우편번호_탭선택", tabControl1.SelectedIndex.ToString());
        }

        void txtJibunNo1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Goes through btnSearch so the two-character check applies.
                btnSearch.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        void txtJibunNo2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Goes through btnSearch so the two-character check applies.
                btnSearch.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        void txtBuilding1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Goes through btnSearch so the two-character check applies.
                btnSearch.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        void txtBuilding2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Goes through btnSearch so the two-character check applies.
                btnSearch.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        #endregion - Control Event -
    }
}
