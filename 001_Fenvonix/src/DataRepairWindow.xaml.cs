/*
 * Lets a user pick repair tasks from a check list and rebuilds stored running totals (customer
 * balances, stock on hand and points) from the transaction tables, overwriting any stored value
 * that disagrees. btnStartRepair_Click drives a run. It counts the checked items, sizes the total
 * progress bar and derives a start date from the last begin month. It then runs the decimal
 * cleanup, balance, stock and point repairs in that fixed order, and each step's bool result
 * decides whether the next one runs. The repair methods share the two progress bars, the on-screen
 * log and the daily log file written by AddLog. DecimalRepair also reads the parallel table,
 * field, description and date arrays, which AddDecimalRepairTable may lengthen when the window
 * loads.
 */
using DevExpress.Xpf.Bars;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using ZalneVia.DB;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
    [DesignTimeVisible(false)]
    public partial class DataRepairWindow : Window
    {
        // 폼 Config 객체
        IConfigManager m_cfgForm;
        /// <summary>
        /// Per-user grid settings; the constructor looks them up by m_cfgForm's ID, so m_cfgForm
        /// has to be loaded first.
        /// </summary>
        IConfigManager m_cfgGrid;

        /// <summary>
        /// Check-box labels: final balance, current stock, decimal error and points. InitControls
        /// adds them in this order, and btnStartRepair_Click reads the boxes back by the same
        /// positions 0 to 3.
        /// </summary>
        string[] repair_menu_name = new string[] { "최종잔액 복구", "현재고 복구", "소수점 연산오류 복구", "포인트 복구" };
        /// <summary>
        /// Parallel arrays read by DecimalRepair: entry i gives a table, the numeric column scanned
        /// for near-zero residues in it, the log label and the date column used to limit rows.
        /// AddDecimalRepairTable may replace all four arrays with longer copies.
        /// </summary>
        string[] repair_table_name = new string[] { "stock_begin", "stock_check", "stock_edit", "stock_current", "customer_begin_balance", "customer_begin_balance", "customers", "customers", "customers", "customers" };
        /// <summary>
        /// Column in the same-index table of repair_table_name whose tiny non-zero values
        /// DecimalRepair zeroes.
        /// </summary>
        string[] repair_field_name = new string[] { "qty", "qty", "qty", "qty", "begin_arrear", "begin_recvbl", "cur_arrear", "cur_recvbl", "cur_arrear", "cur_recvbl" };
        /// <summary>
        /// Log label printed next to the per-table count in DecimalRepair.
        /// </summary>
        string[] repair_desc = new string[] { "기초재고 수량", "재고실사 수량", "재고조정 수량", "최종재고 수량", "매입 기초잔액1", "매출 기초잔액1", "매입 기초잔액2", "매출 기초잔액2", "매입 최종잔액", "매출 최종잔액" };
        /// <summary>
        /// Date column per entry: "yyyymm" is compared as a bare number, any other name as a quoted
        /// date, and an empty string means no date filter. DecimalRepair reads only as many entries
        /// as repair_table_name holds.
        /// </summary>
        string[] repair_date_field = new string[] { "yyyymm", "dealdate", "dealdate", "", "yyyymm", "yyyymm", "", "", "", "", "dealdate", "" };

        /// <summary>
        /// Positions of the check boxes in repairList. DecimalRepair also compares its table loop
        /// index against these values to choose each table's date bound.
        /// </summary>
        const int idx_최종잔액 = 0;
        const int idx_현재고 = 1;
        const int idx_소수점_연산오류 = 2;
        const int idx_포인트 = 3;
        /// <summary>
        /// InitControls creates exactly this many check boxes, so it has to match the length of
        /// repair_menu_name.
        /// </summary>
        const int REPAIR_CNT = 4; // 복구항목 갯수

        public DataRepairWindow()
        {
            // The XAML-generated controls must exist before anything below touches them.
            InitializeComponent();

            // Settings are keyed by the runtime class name, so every instance of this window
            // shares the same stored configuration.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        /// <summary>
        /// Runs the shared load step first and closes at once if it refuses. Check boxes are built
        /// next, and the optional office tables are appended last, before any repair can be
        /// started.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            if (!InitControls())
            {
                Close();
                return;
            }

            // 사업장별 거래처 잔액 관리 사용 시 소수점 연산오류 복구 대상 추가
            AddDecimalRepairTable();
        }

        /// <summary>
        /// The shared closing step runs on every close attempt. Closing is then cancelled while
        /// btnClose is disabled, which SetEnableControls(false) does for the whole length of a
        /// repair run.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);

            if (!this.btnClose.IsEnabled)
            {
                e.Cancel = true;
                return;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Creates one checked box per repair item, named chk1 to chk4 and added to repairList in
        /// the index order the click handler relies on. IsChecked is set before the handlers are
        /// attached, so building the list fires no StateChanged events. Always returns true.
        /// </summary>
        private bool InitControls()
        {
            for (int i = 0; i < REPAIR_CNT; i++)
            {
                CheckBox chkBox = new CheckBox();
                chkBox.Name = "chk" + (i + 1).ToString();
                chkBox.Content = repair_menu_name[i];
                chkBox.IsChecked = true;
                chkBox.Checked += chkbox_StateChanged;
                chkBox.Unchecked += chkbox_StateChanged;

                repairList.Items.Add(chkBox);
            }
            return true;
        }
        
        /// <summary>
        /// Keeps chkAll in step with the items. Unchecking any item clears chkAll. Checking an item
        /// sets chkAll only when every item is now checked; for example, checking the last
        /// unchecked box of four sets it.
        /// </summary>
        private void chkbox_StateChanged(object sender, RoutedEventArgs e)
        {
            bool? isChk = (sender as CheckBox).IsChecked;
            if (isChk == false)
            {
                this.chkAll.IsChecked = false;
            }
            else
            {
                // The scan stops at the first unchecked item and leaves chk false. This branch
                // only ever sets chkAll to true, never to false.
                bool chk = false;
                foreach (var item in repairList.Items)
                {
                    isChk = ((CheckBox)item).IsChecked;
                    if (isChk == true)
                    {
                        chk = true;
                    }
                    else
                    {
                        chk = false;
                        break;
                    }
                }

                if (chk == true)
                {
                    this.chkAll.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Copies the on-screen log to the clipboard, one line per entry, in display order. An
        /// empty log returns without a message, and any exception goes to GMod.ExceptionCommon
        /// instead of propagating.
        /// </summary>
        private void btnCopyLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (logList.Items.Count < 1)
                {
                    return;
                }


                StringBuilder build = new StringBuilder();
                Label label;
                foreach (var item in logList.Items)
                {
                    // Every log entry is a Label created by AddLog, so Content holds the
                    // timestamped text.
                    label = item as Label;
                    build.AppendLine(label.Content.ToString());
                }

                Clipboard.SetText(build.ToString());

                MsgBox.ShowInformation("처리결과 내용이 클립보드에 복사되었습니다.", "");
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
            }
        }

        #region ///////////////////////////////////////////////////// 오류 수정 ////////////////////////////////////////////////////////////
        /// <summary>
        /// Runs the selected repairs. Controls are disabled first, which also blocks closing
        /// through Window_Closing. The decimal cleanup (box 2) runs before the balance (box 0),
        /// stock (box 1) and point (box 3) repairs, so run order differs from list order. Once any
        /// step returns false, bContinue stops the remaining steps and the success message.
        /// </summary>
        private void btnStartRepair_Click(object sender, RoutedEventArgs e)
        {
            SetEnableControls(false);
            int iRepairCnt = 0; // 복구항목 개수
            int iCcode = 0;
            int iPcode = 0;
            string sTempDate = string.Empty;
            string sDateFrom = string.Empty;
            string sLastmon = string.Empty;
            bool bContinue = true;

            // Counts checked boxes to size the total progress bar.
            foreach (var item in repairList.Items)
            {
                if (((CheckBox)item).IsChecked.Value == true)
                {
                    iRepairCnt++;
                }
            }

            // With nothing checked the run ends here, and the controls are re-enabled because they
            // were disabled above.
            if (iRepairCnt == 0)
            {
                MsgBox.ShowExclamation("복구할 자료가 선택되지 않았습니다.", "");
                SetEnableControls(true);
                return;
            }
            // One extra unit on the total bar for the step added after all tasks finish.
            iRepairCnt++;

            // 이제부터는 닫기버튼 클릭 금지
            Cursor = System.Windows.Input.Cursors.Wait;

            UpdateProgressUtil.SetMaximum(m_totalProgressBar, iRepairCnt);
            UpdateProgressUtil.SetValue(m_totalProgressBar, 0);

            // '최종 기초잔액 년월'보다 이전 날짜부터는 조회할 필요가 없기 때문에 'dealdate' 날짜를 구해 두기
            sLastmon = DbObject.Options.GetLastBeginMonth(GVar.Db, DateTime.MinValue);
            // A found begin month in yyyy-MM form gives a start date of yyyy-MM-01. "0000-00"
            // means none, and the repair methods test _lastmon against it to skip their date
            // filters.
            if (sLastmon != "0000-00")
            {
                sDateFrom = sLastmon + "-01";
            }
            else
            {
                sDateFrom = "0000-00-00";
            }

            // Only the on-screen log is cleared; AddLog also appends each line to a daily file, so
            // earlier runs stay there.
            logList.Items.Clear();
            AddLog("-------------- 작 업 시 작 --------------");
            AddLog("프로그램 Ver." + GVar.AppVer);
            AddLog("최종 기초년월: " + sLastmon);
            AddLog("----------------------------------------");

            // Zeroing near-zero residues comes first, so the later sums are computed from values
            // that are already cleaned.
            if ((repairList.Items.GetItemAt(2) as CheckBox).IsChecked == true)
            {
                // 소수점 연산오류 복구: 계산오류가 존재하고 있으면 이후로 복구 작업 진행하지 않음
                bContinue = DecimalRepair(sLastmon, sDateFrom);
            }

            // A customer chosen in fbCustomers limits the balance repair to that one code; 0
            // checks every customer. The per-office balances are repaired only after the
            // customer-level pass succeeds, and only when the office balance add-on is on.
            if (bContinue && (repairList.Items.GetItemAt(0) as CheckBox).IsChecked == true)
            {
                // 최종잔액 복구
                iCcode = this.fbCustomers.GetCodeToInt(); // 선택한 거래처 코드(없을경우 제로)

                bContinue = CurrentBalanceRepair(sLastmon, sDateFrom, iCcode);

                // 사업장별 거래처 잔액 관리 사용 시
                if (bContinue && GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                {
                    bContinue = OfficeCurrentBalanceRepair(sLastmon, sDateFrom, iCcode);
                }
            }

            // CurrentStockRepair reads the product picker itself; the caller passes only the begin
            // month and start date.
            if (bContinue && (repairList.Items.GetItemAt(1) as CheckBox).IsChecked == true)
            {
                // 현재고 복구
                bContinue = CurrentStockRepair(sLastmon, sDateFrom);
            }

            // Points follow the same pattern as balances: the customer-level pass first, then the
            // per-office pass when the add-on is on.
            if (bContinue && (repairList.Items.GetItemAt(3) as CheckBox).IsChecked == true)
            {
                // 포인트 복구
                iCcode = this.fbCustomers.GetCodeToInt(); // 선택한 거래처 코드(없을경우 제로)

                bContinue = CurrentPointRepair(iCcode);

                // 사업장별 거래처 잔액 관리 사용 시
                if (bContinue && GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                {
                    bContinue = OfficeCurrentPointRepair(iCcode);
                }
            }

            // Reached only when every selected step returned true. When chkAll is checked, the run
            // date is saved to the config DB under LastRepairAllDate.
            if (bContinue)
            {
                AddLog("----------------------------------------");
                AddLog("작업종료");
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);
                MsgBox.ShowInformation(this, "검사 및 복구가 완료되었습니다.", GMod.GetApplicationProductName());
                if (this.chkAll.IsChecked == true)
                {
                    GVar.ConfigDB.SetValue("LastRepairAllDate", System.DateTime.Now.ToString("yyyy-MM-dd"));
                }
                logList.Focus();
            }

            // 취소시엔 메시지 없이 그냥 종료
            Cursor = System.Windows.Input.Cursors.Arrow;

            // Both bars reset and the controls come back whether or not the steps succeeded, so
            // the window can be closed again.
            UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
            UpdateProgressUtil.SetValue(m_totalProgressBar, (int)0);
            SetEnableControls(true);
        }

        /// <summary>
        /// 잘못된 소수점 계산 오류 검출-복구
        /// </summary>
        /// <returns></returns>
        private bool DecimalRepair(string _lastmon, string _sDateFrom)
        {
            // For each entry of the parallel arrays, selects rows whose column lies strictly
            // between -0.00001 and 0.00001 but is not 0. It checks in memory that rounding to 5
            // places and truncating gives 0, and if so updates those rows to 0 in the database.
            // The arrays are read at call time, so office tables appended by AddDecimalRepairTable
            // are included.
            int iTableCnt = repair_table_name.Length;
            string sSql = string.Empty;
            double dVal = 0;
            decimal dTemp;
            dTemp = 0;
            bool bCheck = false;
            int iRepairCnt = 0;

            // The whole decimal cleanup counts as one step on the total bar.
            UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);

            string[] tablename_ = new string[iTableCnt];
            string[] fieldname_ = new string[iTableCnt];
            string[] desc_ = new string[iTableCnt];
            string[] datefld_ = new string[iTableCnt];
            string[] datefld_val = new string[iTableCnt];
            for (int i = 0; i < iTableCnt; i++)
            {
                tablename_[i] = repair_table_name[i];
                fieldname_[i] = repair_field_name[i];
                desc_[i] = repair_desc[i];
                datefld_[i] = repair_date_field[i];
                // The date bound is chosen by table index. Entry 0 (stock_begin, yyyymm) gets
                // _lastmon, entries 1 and 2 (stock_check and stock_edit, dealdate) get the start
                // date, and every other entry gets "0".
                if (i == idx_최종잔액)
                {
                    datefld_val[i] = _lastmon;
                }
                else if (i == idx_현재고 || i == idx_소수점_연산오류)
                {
                    datefld_val[i] = _sDateFrom;
                }
                else
                {
                    datefld_val[i] = "0";
                }
            }

            // The current bar advances once per table, whether or not that table had rows.
            UpdateProgressUtil.SetMaximum(m_curProgressBar, iTableCnt);
            UpdateProgressUtil.SetValue(m_curProgressBar, 0);
            try
            {
                // 0 기초재고 자료
                // 1 재고실사 자료
                // 2 재고조정 자료
                // 3 현재고 자료
                // 4 매입처 기초잔액 자료
                // 5 매출처 기초잔액 자료
                // 6 매입처 현재잔액 자료
                // 7 매출처 현재잔액 자료
                // 8 매입처 미불금 자료
                // 9 매출처 미수금 자료
                for (int loop = 0; loop < iTableCnt; loop++)
                {
                    // Both bounds are strict and exact 0 is excluded. For example, qty 0.000003 or
                    // -0.000002 is selected, while 0, 0.00001 and -0.00001 are not.
                    sSql = " SELECT * FROM " + tablename_[loop];
                    sSql = sSql + " WHERE ((" + fieldname_[loop] + " > -0.00001 AND " + fieldname_[loop] + " < 0)";
                    sSql = sSql + " OR (" + fieldname_[loop] + " > 0 AND " + fieldname_[loop] + " < 0.00001))";
                    // A yyyymm column is compared unquoted as a number; a named date column is
                    // compared as a quoted string.
                    if (datefld_[loop] != string.Empty)
                    {
                        if (datefld_[loop] == "yyyymm")
                        {
                            sSql = sSql + " AND " + datefld_[loop] + " >= " + datefld_val[loop];
                        }
                        else
                        {
                            sSql = sSql + " AND " + datefld_[loop] + " >= '" + datefld_val[loop] + "'";
                        }
                    }

                    // bCheck starts true only when this table has candidate rows, and the row
                    // check below can clear it again.
                    DataTable table = GVar.Db.GetDataTable(sSql);
                    if (table.Rows.Count > 0)
                    {
                        bCheck = true;
                    }
                    else
                    {
                        bCheck = false;
                    }

                    foreach (DataRow row in table.Rows)
                    {
                        bool _exist = false;
                        try
                        {
                            // The row is changed only in memory to test the rounding, and the
                            // database is not written here. Rounding to 5 places and then
                            // truncating turns any value in the selected range into 0.
                            row[fieldname_[loop]] = Math.Truncate(Math.Round(GMod.ConvertToDouble(row[fieldname_[loop]].ToString()), 5));
                            // After the in-memory rounding, both the double and the decimal
                            // readings of the column should be 0.
                            dVal = GMod.ConvertToDouble(row[fieldname_[loop]].ToString());
                            dTemp = Convert.ToDecimal(row[fieldname_[loop]].ToString());
                        }
                        catch (Exception _ex)
                        {
                            GMod.ExceptionCommon(_ex);
                            _exist = true;
                        }
                        // A row fails when its rounded decimal is not 0 or its conversion threw.
                        // The first failing row shows an error, clears bCheck and ends the scan,
                        // so this table gets no UPDATE.
                        if (dVal.Equals(dTemp) || dTemp != 0 || _exist) 
                        {
                            MsgBox.ShowError("[소수점 연산오류 검출] 중 예외상황이 발생했습니다.\n소프트웨어 개발사에 연락바랍니다.", "");
                            bCheck = false;
                            break;
                        }
                    }

                    // The UPDATE uses the same range as the SELECT. Its date filter is added only
                    // when the table has a date column and a begin month exists, and the bound is
                    // always quoted here.
                    if (bCheck)
                    {
                        sSql = " UPDATE " + tablename_[loop];
                        sSql = sSql + " SET " + fieldname_[loop] + " = 0";
                        sSql = sSql + " WHERE ((" + fieldname_[loop] + " > -0.00001 AND " + fieldname_[loop] + " < 0)";
                        sSql = sSql + " OR (" + fieldname_[loop] + " > 0 AND " + fieldname_[loop] + " < 0.00001))";
                        if (datefld_[loop] != string.Empty && _lastmon != "0000-00")
                        {
                            sSql = sSql + " AND " + datefld_[loop] + " >= '" + datefld_val[loop] + "'";
                        }
                        int rowcount = GVar.Db.ExecuteNonQuery(sSql);
                        AddLog(string.Format("[＃] 소수점 연산오류 복구({0}건):", rowcount.ToString()) + " " + desc_[loop]);
                        iRepairCnt += rowcount;
                    }
                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                }

                // iRepairCnt sums rows updated across all tables. When it is non-zero, every
                // stock_edit row whose qty is exactly 0 is deleted, which includes rows this pass
                // just set to 0.
                if (iRepairCnt == 0)
                {
                    AddLog("[OK] 모든 소수점 연산이 정상입니다.");
                }
                else
                {
                    int rowcount = GVar.Db.ExecuteNonQuery("DELETE FROM stock_edit WHERE qty = 0");
                    if (rowcount > 0)
                    {
                        AddLog(string.Format("[＃] 수량이 [0]으로 처리된 재고조정 삭제({0}건)", rowcount.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
            }

            // Returns true on every path, including after a caught exception, so the caller's
            // later repairs still run.
            return true;
        }

        // 상계자료 오류 복구
        // - 주의: 상계자료는 사업장별로 구분하지 않기 때문에, 사업장 구분없이 복구 처리해 줌
        private bool SetOffRepair(string _lastmon, string _sDateFrom)
        {
            // Looks at offset entries in receive for the logged-in office, from the start date on
            // when a begin month exists. A row is deleted when RecvPayTable.GetSetOffCode returns
            // 0 for its deal date and customer.
            string sSql = string.Empty;
            int cnt = 0;
            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);
                sSql = " SELECT nidx, ccode, ocode, dealdate";

                sSql += " FROM receive";

                // The offset type is compared as the integer value of ReceiveType.상계.
                sSql = sSql + " WHERE dealtype = " + ((int)Modules.ReceiveType.상계).ToString();
                sSql = sSql + " AND ocode = " + GVar.LoginUser.OfficeCode.ToString();
                if (_lastmon != "0000-00") 
                {
                    sSql += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                }

                DataTable dt2 = GVar.Db.GetDataTable(sSql);
                if (dt2.Rows.Count > 0)
                {
                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                    UpdateProgressUtil.SetMaximum(m_curProgressBar, dt2.Rows.Count);
                }

                foreach (DataRow row in dt2.Rows)
                {
                    // The deal date is parsed from the column's string form, so a value
                    // DateTime.Parse cannot read throws and ends the method with false.
                    DateTime _dt = DateTime.Parse(row["dealdate"].ToString());
                    int _ccode = GMod.ConvertToInt(row["ccode"].ToString());

                    // The lookup always uses BizMode.BUY, whatever side the receive row belongs
                    // to.
                    if (DbObject.RecvPayTable.GetSetOffCode(_dt, _ccode, BizMode.BUY) == 0) // 정상으로 나와야 하는 값
                    {
                        if (GVar.Db.ExecuteNonQuery("DELETE FROM receive WHERE nidx = " + row["nidx"].ToString()) > 0)
                        {
                            cnt++;
                        }
                    }

                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);

                }

                // The summary reports only rows whose DELETE affected at least one row.
                if (cnt > 0)
                {
                    AddLog("[#] " + string.Format("{0}건의 상계자료 오류 복구가 완료되었습니다.", cnt.ToString()));
                }
                else
                {
                    AddLog("[OK] 모든 상계자료가 정상입니다.");
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        private bool CurrentBalanceRepair(string _lastmon, string _sDateFrom, int _ccode = 0)
        {
            // Rebuilds each customer's current payable (loop 0) and receivable (loop 1). The
            // expected value is the begin balance at the last begin month, plus detail totals of
            // transactions since the start date, minus cash settled since then. Customers whose
            // stored value differs are updated. Returns false on any exception, which stops the
            // caller's later steps.
            string sTable = string.Empty;
            string sDetail = string.Empty;
            string sCash = string.Empty;
            string sFieldBegin = string.Empty;
            string sFieldCur = string.Empty;
            string sDesc = string.Empty;
            string sSql = string.Empty;
            string sSql2 = string.Empty;
            string sDate = string.Empty;
            int iFail = 0;

            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);
                for (int loop = 0; loop < 2; loop++)
                {
                    // Loop 0 uses purchase headers and details with payments and the arrear
                    // columns; loop 1 uses sales with receipts and the receivable columns.
                    if (loop == 0)
                    {
                        sTable = "buy_m";
                        sDetail = "buy_d";
                        sCash = "payment";
                        sFieldBegin = "begin_arrear";
                        sFieldCur = "cur_arrear";
                        sDesc = "미불";
                    }
                    else
                    {
                        sTable = "sale_m";
                        sDetail = "sale_d";
                        sCash = "receive";
                        sFieldBegin = "begin_recvbl";
                        sFieldCur = "cur_recvbl";
                        sDesc = "미수";
                    }

                    // 거래처의 '기초잔액'
                    sSql = "SELECT  c.code, c.code1, c.comp_name, b." + sFieldBegin + ", c." + sFieldCur;
                    sSql = sSql + " FROM customers AS c";
                    // The begin month is matched without its dash, so yyyy-MM becomes the number
                    // yyyyMM and "0000-00" becomes 000000. The inner join skips any customer with
                    // no begin row for that month.
                    sSql = sSql + " INNER JOIN customer_begin_balance AS b ON (c.code = b.ccode AND b.yyyymm = " + _lastmon.Replace("-", "") + ")";
                    // Customers whose biztype equals BizMode.BOTH or equals the loop index are
                    // included.
                    sSql = sSql + " WHERE (c.biztype = " + ((int)BizMode.BOTH).ToString();
                    sSql = sSql + " OR c.biztype = " + loop + ")";
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND c.code = " + _ccode.ToString();
                    }
                    sSql = sSql + " ORDER BY c.code";
                    DataTable dt_base = GVar.Db.GetDataTable(sSql);
                    // With no candidate customers on this side the loop moves on without logging
                    // an OK line.
                    if (dt_base.Rows.Count == 0)
                    {
                        continue;
                    }

                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                    UpdateProgressUtil.SetMaximum(m_curProgressBar, dt_base.Rows.Count);

                    // 거래처별 '잔액' 합계
                    sSql = "SELECT m.ccode";
                    if (loop == 0)  //매입 (일반)
                    {
                        sSql += ", SUM(d.tot_amt) AS sumval";
                    }
                    else            //매출 (주문포인트 차감수량추가)
                    {
                        // On the sale side, the customer's sale_d_prod total from the derived
                        // table dp is added once to that customer's detail sum. IFNULL makes a
                        // customer with no such rows add 0.
                        sSql += ", SUM(d.tot_amt)";
                        sSql += " + IFNULL(dp.sumval, 0)";
                        sSql += " AS sumval";
                    }
                    sSql = sSql + " FROM " + sTable + " AS m";
                    sSql = sSql + " INNER JOIN " + sDetail + " AS d ON (m.midx = d.midx)";

                    if(loop == 1)   // 매출
                    {
                        // The derived table sums non-zero sale_d_prod totals per customer under
                        // the same date and customer filters as the outer query, and it is joined
                        // back on ccode.
                        sSql += " LEFT JOIN (";
                        sSql += " SELECT m.ccode, SUM(dp.tot_amt) AS sumval";
                        sSql = sSql + " FROM " + sTable + " AS m";
                        sSql = sSql + " INNER JOIN " + sDetail + " AS d ON (m.midx = d.midx)";
                        sSql += " INNER JOIN sale_d_prod AS dp ON (d.midx = dp.midx AND d.seq = dp.seq)";
                        sSql += " WHERE dp.tot_amt <> 0";    // 금액이 0원이 아닌 경우만 합계
                        if (_lastmon != "0000-00") 
                        {
                            sSql += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                        }

                        if (_ccode > 0)
                        {
                            sSql = sSql + " AND m.ccode = " + _ccode.ToString();
                        }
                        sSql += " GROUP BY m.ccode";
                        sSql += ") as dp ON (m.ccode = dp.ccode)";
                    }

                    if (loop == 0)  // 매입(일반), 매출(묶음차감수량포함)
                    {
                        sSql += " WHERE d.tot_amt <> 0";
                    }
                    else if(loop == 1)
                    {
                        // On the sale side, a detail line with a 0 total is still counted when it
                        // has at least one non-zero sale_d_prod row.
                        sSql += " WHERE (d.tot_amt <> 0 OR EXISTS (SELECT 1 FROM sale_d_prod dp2 WHERE d.midx = dp2.midx AND d.seq = dp2.seq AND dp2.tot_amt <> 0))";
                    }

                    if (_lastmon != "0000-00") 
                    {
                        sSql += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND m.ccode = " + _ccode.ToString();
                    }
                    sSql = sSql + " GROUP BY m.ccode";

                    // The cash part is negated and unioned in, so dt_cash can hold two rows per
                    // customer: the positive transaction total and the negative settled total.
                    sSql = sSql + " UNION ALL";

                    sSql = sSql + " SELECT ccode, SUM(amount + dc + usepoint) * -1 AS sumval FROM " + sCash;
                    sSql = sSql + " WHERE amount + dc + usepoint <> 0";
                    if (_lastmon != "0000-00") 
                    {
                        sSql += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND ccode = " + _ccode.ToString();
                    }
                    sSql = sSql + " GROUP BY ccode";

                    DataTable dt_cash = GVar.Db.GetDataTable(sSql);

                    foreach (DataRow row in dt_base.Rows)
                    {
                        // Each term is rounded to 5 places before it enters decimal arithmetic.
                        // For example, begin 100, sales 250 and receipts 300 give 100 + 250 - 300
                        // = 50.
                        decimal dSum = Convert.ToDecimal(Math.Round(Convert.ToDouble(row[sFieldBegin].ToString()), 5));
                        if (dt_cash.Rows.Count > 0)
                        {
                            // Every union row for this customer is added, whichever part of the
                            // union it came from.
                            DataRow[] rows = dt_cash.Select(" ccode = " + row["code"].ToString());
                            foreach (DataRow row2 in rows)
                            {
                                decimal dVal = Convert.ToDecimal(Math.Round(Convert.ToDouble(row2["sumval"].ToString()), 5));
                                dSum = dSum + dVal;
                            }
                        }

                        // Stored and expected values are compared as doubles, and any difference
                        // triggers the UPDATE, which also stamps data_updated.
                        if (GMod.ConvertToDouble(row[sFieldCur].ToString()) != Convert.ToDouble(dSum))
                        {
                            sSql = " UPDATE customers";
                            sSql = sSql + " SET " + sFieldCur + " = " + dSum.ToString();
                            sSql = sSql + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                            sSql = sSql + " WHERE code = " + row["code"].ToString();
                            if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                            {
                                AddLog("[!] 거래처 잔액복구중 오류발생");
                            }
                            else
                            {
                                // A change is logged and counted only when the values still differ
                                // after rounding both to 6 places. The log shows old -> new and
                                // old minus new.
                                if (Math.Round(GMod.ConvertToDouble(row[sFieldCur].ToString()), 6) != Math.Round(Convert.ToDouble(dSum), 6))
                                {
                                    AddLog("[#] 거래처 잔액: [" + row["code1"].ToString() + "] " + row["comp_name"].ToString() + " " + GetDecimalFormat(GMod.ConvertToDouble(row[sFieldCur].ToString()), GVar.ConfigDB.OptAmtDecNum) + " -> " + GetDecimalFormat(GMod.ConvertToDouble(dSum.ToString()), GVar.ConfigDB.OptAmtDecNum) + " (" + GetDecimalFormat((GMod.ConvertToDouble(row[sFieldCur].ToString()) - Convert.ToDouble(dSum)), GVar.ConfigDB.OptAmtDecNum) + ")");
                                    iFail++;
                                }
                            }
                        }

                        UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                    }

                    // iFail is declared outside the side loop, so the sale side's OK line appears
                    // only when neither side logged a change.
                    if (iFail == 0)
                    {
                        AddLog("[OK] 모든" + sDesc + "자료가 정상입니다.");
                    }
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        private bool CurrentStockRepair(string _lastmon, string _sDateFrom, bool bAllDayRepair = true)
        {
            // Rebuilds stock_current.qty for each product, office and warehouse key. The expected
            // quantity is the begin stock at the last begin month, plus purchases and positive
            // adjustments, minus sales from sale_d_prod, plus negative adjustments. Missing stock
            // rows that should be non-zero are created, and stored quantities that differ are
            // overwritten. The caller uses the default bAllDayRepair of true.
            int iIdx = 0;
            string sPcode = string.Empty;
            string sOcode = string.Empty;
            string sScode = string.Empty;
            string sSql2 = string.Empty;
            string sSql3 = string.Empty;
            string sDate = string.Empty;
            string sWhere = string.Empty;
            int iFail = 0;
            int iPcode = 0;
            // A product chosen in fbProduct limits every query. sWhere is written with alias a.,
            // and the parts using other aliases rewrite it to d. or dp.
            iPcode = this.fbProduct.GetCodeToInt();
            if (iPcode > 0)
            {
                sWhere = " AND a.pcode = " + iPcode.ToString();
            }

            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);

                // Loads the stored stock rows, with product code1 for the log. Product codes 0 and
                // 1 are excluded here and in every movement query.
                sSql2 += " SELECT  a.pcode, a.ocode, a.scode";
                sSql2 += ",a.qty ,p.code1";
                sSql2 += " FROM stock_current AS a";
                sSql2 += " INNER JOIN product_m AS p ON ( a.pcode = p.code )";
                sSql2 += " WHERE 1 = 1";
                sSql2 += " AND a.pcode > 1";
                sSql2 += sWhere;
                sSql2 += " ORDER BY pcode, ocode, scode";

                DataTable dtStock = GVar.Db.GetDataTable(sSql2);
                // A null result means nothing can be compared, and it counts as success.
                if (dtStock == null)
                {
                    return true;
                }

                UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                UpdateProgressUtil.SetMaximum(m_curProgressBar, dtStock.Rows.Count);

                sSql2 = string.Empty;
                // iType only tags each union part (1 begin, 2 purchase, 5 positive edit, 6 sale, 7
                // negative edit); GetGroupBySum ignores it when summing.
                sSql2 = " SELECT 1 AS iType, pcode, ocode, scode";
                sSql2 += " , SUM(qty) AS sumqty";
                sSql2 += " FROM stock_begin AS a";
                sSql2 += " INNER JOIN product_m AS p ON ( a.pcode = p.code)";
                sSql2 += " WHERE qty <> 0";
                sSql2 += " AND pcode > 1";
                sSql2 += sWhere;
                // With bAllDayRepair, begin stock comes from the row for the last begin month
                // (yyyyMM as a number); otherwise from the 000000 row.
                if (bAllDayRepair)
                {
                    sSql2 = sSql2 + " AND yyyymm = " + _lastmon.Replace("-", "");
                }
                else
                {
                    sSql2 += " AND yyyymm = 000000 ";
                }
                sSql2 += " GROUP BY pcode, ocode, scode";
                sSql2 += " UNION ALL";
                sSql2 += " SELECT 2 AS iType, d.pcode, m.ocode, d.scode";
                sSql2 += " , SUM(d.qty) AS sumqty";
                sSql2 += " FROM (buy_m AS m";
                sSql2 += " INNER JOIN buy_d AS d ON (m.midx = d.midx))";
                sSql2 += " INNER JOIN product_m AS p ON ( d.pcode = p.code )";
                sSql2 += " WHERE d.qty <> 0";
                // Movement dates are bounded only when bAllDayRepair is set and a begin month
                // exists.
                if (bAllDayRepair && _lastmon != "0000-00") 
                {
                    sSql2 += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                }
                sSql2 += " AND d.pcode > 1";
                sSql2 += sWhere.Replace("a.", "d.");
                sSql2 += " GROUP BY d.pcode, m.ocode, d.scode";
                sSql2 += " UNION ALL";
                sSql2 += " SELECT 5 AS iType, pcode, ocode, scode";
                sSql2 += " , SUM(qty) AS sumqty";
                sSql2 += " FROM stock_edit AS a";
                sSql2 += " INNER JOIN product_m AS p ON ( a.pcode = p.code )";
                sSql2 += " WHERE qty > 0";
                if (bAllDayRepair && _lastmon != "0000-00")
                {
                    sSql2 += string.Format(" AND a.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                }
                sSql2 += " AND a.pcode > 1";
                sSql2 += sWhere;
                sSql2 += " GROUP BY pcode, ocode, scode";
                sSql2 += " UNION ALL";
                sSql2 += " SELECT 6 AS iType, dp.pcode, m.ocode, dp.scode";
                // Sale quantities come from sale_d_prod and are negated, so they reduce stock.
                sSql2 += " , SUM(dp.qty) * -1 AS sumqty";
                sSql2 += " FROM ((sale_m as m";
                sSql2 += " INNER JOIN sale_d AS d ON (m.midx = d.midx))";
                sSql2 += " INNER JOIN sale_d_prod AS dp ON (d.midx = dp.midx AND d.seq = dp.seq))";
                sSql2 += " INNER JOIN product_m AS p ON ( dp.pcode = p.code )";
                sSql2 += " WHERE dp.qty <> 0";
                if (bAllDayRepair && _lastmon != "0000-00") 
                {
                    sSql2 += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                }
                sSql2 += " AND dp.pcode > 1";

                sSql2 += sWhere.Replace("a.", "dp.");

                sSql2 += " GROUP BY dp.pcode, m.ocode, dp.scode";
                sSql2 += " UNION ALL";
                sSql2 += " SELECT 7 AS iType, pcode, ocode, scode";
                sSql2 += " , SUM(qty) AS sumqty";
                sSql2 += " FROM stock_edit AS a";
                sSql2 += " INNER JOIN product_m AS p ON ( a.pcode = p.code )";
                sSql2 += " WHERE qty < 0";
                if (bAllDayRepair && _lastmon != "0000-00") 
                {
                    sSql2 += string.Format(" AND a.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                }
                sSql2 += " AND a.pcode > 1";
                sSql2 += sWhere;
                sSql2 += " GROUP BY pcode, ocode, scode";
                sSql2 += " ORDER BY pcode, ocode, scode";

               
                DataTable dt = GVar.Db.GetDataTable(sSql2, false);
                decimal qty = 0;

                // Collapses the union to one row per pcode, ocode and scode, with the sumqty
                // values summed after rounding to 5 places.
                DataTable dtChange = GetGroupBySum(dt);

                // Left join of the expected totals to the stored stock on all three codes. A key
                // with no stored row keeps empty = "empty" and marks a stock row that has to be
                // created.
                var query = from table_b in dtChange.AsEnumerable()
                            join table_a in dtStock.AsEnumerable()
                            on new { a = table_b.Field<int>("pcode"), ka = table_b.Field<int>("scode"), t = table_b.Field<int>("ocode") } equals
                            new { a = table_a.Field<int>("pcode"), ka = table_a.Field<int>("scode"), t = table_a.Field<int>("ocode") } into dAB
                            from row in dAB.DefaultIfEmpty()
                            select new
                            {
                                pcode = table_b.Field<int>("pcode"),
                                scode = table_b.Field<int>("scode"),
                                ocode = table_b.Field<int>("ocode"),
                                sumqty = table_b == null ? 0 : table_b.Field<double>("sumqty"),
                                empty = row == null ? "empty" : "noneempty"
                            };


                // 현재고 자료가 없는 상품-사업장-창고는 현재고를 생성함
                DataTable dtItem = new DataTable();
                dtItem.Columns.Add("pcode", typeof(int));
                dtItem.Columns.Add("scode", typeof(int));
                dtItem.Columns.Add("ocode", typeof(int));
                dtItem.Columns.Add("sumqty", typeof(double));
                dtItem.Columns.Add("bEmpty", typeof(string));

                foreach (var item in query)
                {
                    DataRow dr = dtItem.NewRow();
                    dr["pcode"] = item.pcode;
                    dr["scode"] = item.scode;
                    dr["ocode"] = item.ocode;
                    dr["sumqty"] = item.sumqty;
                    dr["bEmpty"] = item.empty;
                    dtItem.Rows.Add(dr);
                }

                // Only missing keys with a non-zero expected total are created. For example, 10
                // units bought into a warehouse with no stock row inserts qty 10.
                DataRow[] dtItemRows = dtItem.Select(" bEmpty = 'empty' AND sumqty <> 0");
                if (dtItemRows.Length > 0)
                {
                    foreach (DataRow row in dtItemRows)
                    {
                        // 현재고 insert
                        sPcode = row["pcode"].ToString();
                        sOcode = row["ocode"].ToString();
                        sScode = row["scode"].ToString();
                        qty = GMod.ConvertToDecimal(row["sumqty"].ToString());
                        sSql3 = " INSERT INTO stock_current (pcode, ocode, scode, qty, data_updated) VALUES (";
                        sSql3 = sSql3 + sPcode;
                        sSql3 = sSql3 + ", " + sOcode;
                        sSql3 = sSql3 + ", " + sScode;
                        sSql3 = sSql3 + "," + qty.ToString();
                        sSql3 = sSql3 + ", '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "')";

                        string sSql = "";

                        // The database is checked again before inserting. If a row exists by now
                        // it is updated instead, and both branches log the old quantity as 0.
                        if (GVar.Db.GetRowCount("stock_current", string.Format("pcode = {0} AND ocode = {1} AND scode = {2}", sPcode, sOcode, sScode)) > 0)
                        {
                            sSql = string.Format("UPDATE stock_current AS s SET s.qty = {0} WHERE s.pcode = {1} AND s.ocode = {2} AND s.scode = {3}" ,qty , sPcode, sOcode, sScode);
                            if (GVar.Db.ExecuteNonQuery(sSql) > 0)
                            {
                                string productCode = GVar.Db.ExecuteScalar("SELECT code1 FROM product_m WHERE code = " + sPcode);

                                AddLog(string.Format("[#] 재고량 복구: 상품코드={0}, 사업장코드={1}, 창고코드={2} 수량={3} -> {4} ({5})(신규생성)", productCode, sOcode, sScode, "0", qty.ToString(), GetDecimalFormat(GMod.ConvertToDouble(qty.ToString()), GVar.ConfigDB.OptQtyDecNum)));
                                iFail++;
                            }
                        }
                        else
                        {
                            if (GVar.Db.ExecuteNonQuery(sSql3) > 0)
                            {
                                string productCode = GVar.Db.ExecuteScalar("SELECT code1 FROM product_m WHERE code = " + sPcode);

                                AddLog(string.Format("[#] 재고량 복구: 상품코드={0}, 사업장코드={1}, 창고코드={2} 수량={3} -> {4} ({5})(신규생성)", productCode, sOcode, sScode, "0", qty.ToString(), GetDecimalFormat(GMod.ConvertToDouble(qty.ToString()), GVar.ConfigDB.OptQtyDecNum)));
                                iFail++;
                            }
                        }
                    }
                }

                // 각 상품별로 검증해서 오차가 있으면 수정한다.
                foreach (DataRow row in dtStock.Rows)
                {
                    // qty restarts at 0, so a stored row with no movements at all is expected to
                    // be 0; for example, a stored 5 is set to 0.
                    qty = 0;
                    sPcode = row["pcode"].ToString();
                    sOcode = row["ocode"].ToString();
                    sScode = row["scode"].ToString();

                    // The guard tests the raw union result, while the lookup reads its grouped
                    // form dtChange.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        DataRow[] row_ = dtChange.Select(string.Format(" pcode = {0} AND ocode = {1} AND scode = {2}", sPcode, sOcode, sScode));
                        if (row_.Length > 0)
                        {
                            qty = GMod.ConvertToDecimal(row_[0]["sumqty"].ToString());
                        }
                    }

                    // On a mismatch, the row is updated if it still exists and inserted otherwise.
                    // The statement also stamps data_updated.
                    if (GMod.ConvertToDouble(row["qty"].ToString()) != GMod.ConvertToDouble(qty.ToString()))
                    {
                        if (GVar.Db.GetRowCount("stock_current", string.Format("pcode = {0} AND ocode = {1} AND scode = {2}", row["pcode"].ToString(), row["ocode"].ToString(), row["scode"].ToString())) > 0)
                        {
                            sSql2 = " UPDATE stock_current";
                            sSql2 = sSql2 + " SET qty = " + qty.ToString();
                            sSql2 = sSql2 + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                            sSql2 = sSql2 + " WHERE pcode = " + row["pcode"].ToString();
                            sSql2 = sSql2 + " AND ocode = " + row["ocode"].ToString();
                            sSql2 = sSql2 + " AND scode = " + row["scode"].ToString();
                        }
                        else
                        {
                            sSql2 = " INSERT INTO stock_current (pcode, ocode, scode, qty, data_updated) VALUES (";
                            sSql2 = sSql2 + row["pcode"].ToString();
                            sSql2 = sSql2 + ", " + row["ocode"].ToString();
                            sSql2 = sSql2 + ", " + row["scode"].ToString();
                            sSql2 = sSql2 + "," + qty.ToString();
                            sSql2 = sSql2 + ", '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "')";
                        }
                        if (GVar.Db.ExecuteNonQuery(sSql2) <= 0)
                        {
                            AddLog("[!] 재고량 복구중 오류발생");
                        }
                        else
                        {
                            // 수량차이가 0인 경우 Log 남지 않도록 함
                            if (Math.Round(GMod.ConvertToDouble(row["qty"].ToString()), 6) != Math.Round(Convert.ToDouble(qty), 6))
                            {
                                // The final figure is the new quantity minus the stored quantity
                                // after formatting to the configured quantity decimals.
                                AddLog(string.Format("[#] 재고량 복구: 상품코드={0}, 사업장코드={1}, 창고코드={2} 수량={3} -> {4} ({5})", row["code1"].ToString(), row["ocode"].ToString(), row["scode"].ToString(), row["qty"].ToString(), qty.ToString(), qty - GMod.ConvertToDecimal(GetDecimalFormat(GMod.ConvertToDouble(row["qty"].ToString()), GVar.ConfigDB.OptQtyDecNum))));
                                iFail++;
                            }
                        }
                    }

                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);

                    // iIdx counts processed stock rows and is reported in the exception message to
                    // locate the failing row.
                    iIdx++;
                }

                if (iFail == 0)
                {
                    AddLog("[OK] 모든 상품의 현재고가 정상입니다.");
                }
            }
            catch (Exception ex)
            {
                // The message names the index and the last codes read, then false stops the
                // caller's later steps.
                GMod.ExceptionCommon(ex, "CurrentStockRepair ERROR INDEX: " + iIdx.ToString()
                    + " pcode:"
                    + sPcode
                    + " ocode:"
                    + sOcode
                    + " scode:"
                    + sScode
                    );
                return false;
            }

            return true;
        }

        private bool CurrentPointRepair(int _ccode = 0)
        {
            // Rebuilds customers.cur_pt as begin points in the yyyymm = 0 row, plus receive
            // savepoint minus usepoint, plus point_edit adjustments. The query returns only
            // customers whose stored value differs, and a customer with no rows in any of these
            // sources is not checked.
            string sSql = string.Empty;
            string sWhere = string.Empty;
            string sCash = string.Empty;
            DataTable dt = null;
            int iFail = 0;

            sCash = "포인트";

            // Each union part names its table with alias a, so the same filter fits all of them.
            if (_ccode > 0)
            {
                sWhere = " AND a.ccode = " + _ccode.ToString();
            }

            try
            {
                sSql = "SELECT a.code, a.code1, a.comp_name, a.cur_pt, a.pt FROM (";
                sSql += " SELECT b.code, b.code1, b.comp_name, b.cur_pt, SUM(a.pt) AS pt FROM (";

                // 기초 포인트
                sSql += " SELECT a.ccode, SUM(a.begin_pt) AS pt";
                sSql += " FROM customer_begin_balance AS a";
                sSql += " WHERE";
                sSql += " a.yyyymm = 0";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode";

                sSql += " UNION ALL";

                // 판매
                sSql += " SELECT ";
                sSql += " a.ccode, (SUM(a.`savepoint`) - SUM(a.usepoint)) AS pt";
                sSql += " FROM receive AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode";

                sSql += " UNION ALL";

                // 포인트
                sSql += " SELECT a.ccode, sum(a.`point`) AS pt FROM point_edit AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode) AS a";
                sSql += " INNER JOIN customers AS b ON a.ccode = b.code";
                sSql += " GROUP BY b.code, b.code1, b.comp_name, b.cur_pt) AS a";
                sSql += " WHERE";
                sSql += " a.cur_pt <> a.pt";

                dt = GVar.Db.GetDataTable(sSql);
                // When no customer differs, the OK line is logged and the method returns at once;
                // this method does not advance the total bar.
                if (dt.Rows.Count == 0)
                {
                    AddLog("[OK] 모든" + sCash + "자료가 정상입니다.");
                    return true;
                }

                UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                UpdateProgressUtil.SetMaximum(m_curProgressBar, dt.Rows.Count);

                foreach (DataRow row in dt.Rows)
                {
                    // The SQL already filtered on a difference, and it is checked again here as
                    // doubles before the UPDATE.
                    if (GMod.ConvertToDouble(row["cur_pt"].ToString()) != GMod.ConvertToDouble(row["pt"].ToString()))
                    {
                        sSql = " UPDATE customers";
                        sSql = sSql + " SET cur_pt = " + GMod.ConvertToDouble(row["pt"].ToString()).ToString();
                        sSql = sSql + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                        sSql = sSql + " WHERE code = " + row["code"].ToString();
                        if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                        {
                            AddLog("[!] 거래처 포인트복구중 오류발생");
                        }
                        else
                        {
                            // Logged and counted only when the values differ at 6 decimal places;
                            // the figure in parentheses is old minus new.
                            if (Math.Round(GMod.ConvertToDouble(row["cur_pt"].ToString()), 6) != Math.Round(GMod.ConvertToDouble(row["pt"].ToString()), 6))
                            {
                                AddLog("[#] 거래처 포인트: [" + row["code1"].ToString() + "] " + row["comp_name"].ToString() + " " + GetDecimalFormat(GMod.ConvertToDouble(row["cur_pt"].ToString()), GVar.ConfigDB.OptAmtDecNum) + " -> " + GetDecimalFormat(GMod.ConvertToDouble(row["pt"].ToString()), GVar.ConfigDB.OptAmtDecNum) + " (" + GetDecimalFormat((GMod.ConvertToDouble(row["cur_pt"].ToString()) - GMod.ConvertToDouble(row["pt"].ToString())), GVar.ConfigDB.OptAmtDecNum) + ")");
                                iFail++;
                            }
                        }
                    }
                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                }

                if (iFail == 0)
                {
                    AddLog("[OK] 모든" + sCash + "자료가 정상입니다.");
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        private DataTable GetGroupBySum(DataTable dt)
        {
            // Clone copies the input schema without rows, so the result keeps the union's columns.
            // Rows are grouped on pcode, scode and ocode, and each group's sumqty values are
            // summed through Change. For example, rows (5, 1, 2, 10.0) and (5, 1, 2, -3.0) become
            // one row with sumqty 7. Columns outside the key and sumqty, such as iType, stay
            // empty.
            DataTable table = new DataTable();
            table = dt.Clone();
            DataRow row;
            var query = from tab in dt.AsEnumerable()
                        group tab by new
                        {
                            // Field<int> throws if a key column is not an int or is null.
                            pcode = tab.Field<int>("pcode"),
                            scode = tab.Field<int>("scode"),
                            ocode = tab.Field<int>("ocode")
                        } into grp
                        select new
                        {
                            pcode = grp.Key.pcode,
                            scode = grp.Key.scode,
                            ocode = grp.Key.ocode,
                            Sum = grp.Sum(r => Change(r["sumqty"]))
                        };

            if (query != null)
            {
                table.Rows.Clear();
                foreach (var item in query)
                {
                    row = table.NewRow();
                    row["pcode"] = item.pcode;
                    row["scode"] = item.scode;
                    row["ocode"] = item.ocode;
                    row["sumqty"] = item.Sum;
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        private DataTable GetGroupBySum_Wms(DataTable dt)
        {
            // Same grouping as GetGroupBySum, with rcode and rccode added to the key, so the input
            // must carry those two int columns.
            DataTable table = new DataTable();
            table = dt.Clone();
            DataRow row;
            var query = from tab in dt.AsEnumerable()
                        group tab by new
                        {
                            pcode = tab.Field<int>("pcode"), scode = tab.Field<int>("scode"), ocode = tab.Field<int>("ocode"),
                            rcode = tab.Field<int>("rcode"), rccode = tab.Field<int>("rccode")
                        } into grp
                        select new
                        {
                            pcode = grp.Key.pcode,
                            scode = grp.Key.scode,
                            ocode = grp.Key.ocode,
                            rcode = grp.Key.rcode, rccode = grp.Key.rccode,
                            Sum = grp.Sum(r => Change(r["sumqty"]))
                        };

            if (query != null)
            {
                table.Rows.Clear();
                foreach (var item in query)
                {
                    row = table.NewRow();
                    row["pcode"] = item.pcode;
                    row["scode"] = item.scode;
                    row["ocode"] = item.ocode;
                    row["rcode"] = item.rcode; row["rccode"] = item.rccode;
                    row["sumqty"] = item.Sum;
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        private DataTable GetGroupBySum_Ord(DataTable dt)
        {
            // Groups on pcode and ocode only, so quantities from different warehouses of one
            // office are added together.
            DataTable table = new DataTable();
            table = dt.Clone();
            DataRow row;
            var query = from tab in dt.AsEnumerable()
                        group tab by new
                        {
                            pcode = tab.Field<int>("pcode"),
                            ocode = tab.Field<int>("ocode")
                        } into grp
                        select new
                        {
                            pcode = grp.Key.pcode,
                            ocode = grp.Key.ocode,
                            Sum = grp.Sum(r => Change(r["sumqty"]))
                        };

            if (query != null)
            {
                table.Rows.Clear();
                foreach (var item in query)
                {
                    row = table.NewRow();
                    row["pcode"] = item.pcode;
                    row["ocode"] = item.ocode;
                    row["sumqty"] = item.Sum;
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        private decimal Change(object values)
        {
            // The boxed value must be a double, or the cast throws. It is rounded to 5 places and
            // converted to decimal, so group sums are added in decimal; for example, 0.1234567
            // becomes 0.12346.
            return Convert.ToDecimal((Math.Round((double)values, 5)));
        }
        /// <summary>
        /// 계산서 검증
        /// 계산서ID에 해당하는 품목정보가 없으면 계산서 품목정보 삭제
        /// </summary>
        /// <returns></returns>
        private bool TaxRepair()
        {
            // Runs two passes, sale tax documents first and purchase tax documents second. Each
            // pass looks for header rows that have no detail rows.
            string sTable = string.Empty;
            string sTable2 = string.Empty;    
            string sDesc = string.Empty;
            string sSql = string.Empty;
            int iFail = 0;
            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);

                for (int loop = 0; loop < 2; loop++)
                {
                    if (loop == 0)
                    {
                        sTable = "sale_tax_m";
                        sTable2 = "sale_tax_d";
                        sDesc = "매출계산서";
                    }
                    else
                    {
                        sTable = "buy_tax_m";
                        sTable2 = "buy_tax_d";
                        sDesc = "매입계산서";
                    }

                    // 계산서 품목정보가 없는 경우
                    sSql += " SELECT m.midx";
                    sSql = sSql + " FROM (" + sTable + " AS m";
                    sSql = sSql + " LEFT JOIN " + sTable2 + " AS d ON m.midx = d.midx)";
                    sSql += " GROUP BY m.midx";
                    // COUNT on a column skips nulls, so a header whose LEFT JOIN found no detail
                    // row counts 0 and is selected.
                    sSql += " HAVING COUNT(d.midx) = 0";
                    DataTable table = GVar.Db.GetDataTable(sSql);

                    if (table.Rows.Count > 0)
                    {
                        UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                        UpdateProgressUtil.SetMaximum(m_curProgressBar, table.Rows.Count);

                        foreach (DataRow row in table.Rows)
                        {
                            sSql = " DELETE FROM " + sTable;
                            sSql = sSql + " WHERE midx = " + GMod.ConvertToInt(row["ccode"].ToString()).ToString();
                            if (GVar.Db.ExecuteNonQuery("DELETE FROM stock_edit WHERE qty = 0") == 0)
                            {
                                AddLog("[△] 계산서복구 중 오류가 발생했습니다.(CODE:" + row["ccode"].ToString() + ")");
                            }
                            iFail++;

                            UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                        }

                        if (iFail == 0)
                        {
                            AddLog("[OK] 모든" + sDesc + "자료가 정상입니다.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        private string GetDecimalFormat(double _conval, int _decimalplaces, bool _showcomma = true, bool _showzero = true)
        {
            // Builds a composite format string from the options. With the defaults, 1234.5 and 2
            // places give "{0:#,###.##}" and the text "1,234.5". When _showzero is false, a value
            // of exactly 0 returns an empty string.
            string sConolVal = string.Empty;
            
            int iDecimalplaces = 0;

            if (_conval == 0 && !_showzero)
            {
                return sConolVal;
            }

            // Decimal places are dropped only when zeros are hidden and the value is whole.
            if (_showzero || _conval != Math.Round(_conval))
            {
                iDecimalplaces = _decimalplaces;
            }

            string sFmt = string.Empty;
            sFmt = "{0:";
            if (_showcomma)
            {
                sFmt += "#,##";
            }

            if (_showzero || _decimalplaces > 0)
            {
                sFmt += "#";
            }
            else
            {
                sFmt += "0";
            }

            if (iDecimalplaces > 0)
            {
                sFmt += ".";
                // Adds one optional # digit per decimal place after the point.
                sFmt = sFmt.PadRight(sFmt.Length + iDecimalplaces, '#');
            }
            sFmt += "}";

            sConolVal = String.Format(sFmt, _conval);
            return sConolVal;
        }

        private bool SaleBuyTotal(string _lastmon, string _sDateFrom, bool bAllDayRepair = true)
        {
            // For purchase and sale detail lines whose sup_amt + vat is not tot_amt (input_type 20
            // excluded, start date applied when a begin month exists), the line total is
            // recomputed. Both sides are rounded to the configured price decimals, away from zero.
            // When the difference is non-zero and not equal to the line's dc, tot_amt is rewritten
            // and the customer's office balance is moved by the difference.
            string sTable = string.Empty;
            string sDetail = string.Empty;
            string sDesc = string.Empty;
            string sSql = string.Empty;
            int iFail = 0;
            BizMode bizStatus;

            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);

                for (int loop = 0; loop < 2; loop++)
                {
                    if (loop == 0)
                    {
                        sTable = "buy_m";
                        sDetail = "buy_d";
                        sDesc = "매입 합계금액";
                        bizStatus = BizMode.BUY;
                    }
                    else
                    {
                        sTable = "sale_m";
                        sDetail = "sale_d";
                        sDesc = "매출 합계금액";
                        bizStatus = BizMode.SALE;
                    }

                    sSql = "SELECT d.midx, d.seq, d.pname, m.ccode, d.sup_amt, d.vat, d.dc, d.tot_amt, c.comp_alias AS cname, m.ccode";
                    sSql += ", m.ocode";
                    sSql = sSql + " FROM " + sTable + " AS m";
                    sSql = sSql + " INNER JOIN " + sDetail + " AS d  ON m.midx = d.midx ";
                    sSql += " INNER JOIN customers AS c ON m.ccode = c.code";
                    sSql += " WHERE d.sup_amt + d.vat <> d.tot_amt";
                    sSql += " AND m.input_type <> 20";
                    // 최종 기초년월 이후의 자료만 조회
                    if (_lastmon != "0000-00")
                    {
                        sSql += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    DataTable table = GVar.Db.GetDataTable(sSql);

                    foreach (DataRow row in table.Rows)
                    {
                        double dTemp = 0;
                        double dDiff = 0;
                        double dDc = 0;

                        // Example with 0 decimals: sup 1000 and vat 100 give 1100. Against a
                        // stored tot_amt of 1090 the difference is 10, so the line is fixed unless
                        // dc is also 10.
                        dTemp = GMod.ConvertToDouble(row["sup_amt"].ToString()) + GMod.ConvertToDouble(row["vat"].ToString());
                        dTemp = Math.Round(dTemp, GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);

                        dDiff = dTemp - Math.Round(GMod.ConvertToDouble(row["tot_amt"].ToString()), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);
                        dDc = GMod.ConvertToDouble(row["dc"].ToString());
                        if (dDiff != 0 && dDiff != dDc)
                        {
                            sSql = " UPDATE  " + sDetail;
                            sSql = sSql + " SET tot_amt = " + dTemp.ToString();
                            sSql = sSql + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                            sSql = sSql + " WHERE midx = " + row["midx"].ToString();
                            sSql = sSql + " AND seq = " + row["seq"].ToString();

                            if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                            {
                                AddLog("[!] 매입매출 합계금액 관련 복구중 오류발생");
                            }
                            else
                            {
                                // The balance is adjusted by the difference only after the detail
                                // UPDATE affects a row, so the balance and the line total move
                                // together.
                                CustomersTable.UpdateCurrentBalance(GVar.Db,
                                    GMod.ConvertToInt(row["ccode"].ToString()),
                                    dDiff, bizStatus, 0,
                                    GMod.ConvertToInt(row["ocode"]));

                                AddLog(string.Format("[#] 매입매출 합계금액 관련 복구: 거래처[{0}]({1})] [mix:{2}][{3}] [seq:{4} [금액:{5}->{6}]", row["cname"], row["ccode"], row["midx"].ToString(), row["seq"].ToString(), row["tot_amt"].ToString(), dTemp.ToString()));
                                iFail++;
                            }
                            iFail++;
                        }
                    }

                    if (iFail == 0)
                    {
                        AddLog("[OK] 모든" + sDesc + " 자료가 정상입니다.");
                    }
                    else
                    {
                        AddLog(string.Format("[★] {0}건의 매출합계 계산오류 복구가 완료되었습니다.", iFail.ToString()));
                    }
                }

            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        #endregion

        #region ////////////////////////////////////////////////// 기타 ////////////////////////////////////////////////////////
        /// <summary>
        /// Copies chkAll's state to every item. Each change raises chkbox_StateChanged, which sets
        /// chkAll to the same state it already has.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in repairList.Items)
            {
                ((CheckBox)item).IsChecked = chkAll.IsChecked;
            }
        }

        private void AddLog(string _msg)
        {
            // Appends a timestamped line to a dated file under the Log folder beside the
            // executable, opened in append mode and written as UTF-8.
            string directory = AppDomain.CurrentDomain.BaseDirectory + "Log\\데이터_점검복구_Log_"
                                    + System.DateTime.Now.ToString("yyyy-MM-dd") + ".dat";
            try
            {
                System.IO.StreamWriter file = new System.IO.StreamWriter(directory, true, Encoding.UTF8);

                file.WriteLine("[" + System.DateTime.Now.ToString("HH:mm:ss") + "] " + _msg);
                file.Close();
            }
            catch (Exception ex)
            {
                // A failed file write only shows a message, and the line is still added to the
                // on-screen log below.
                MsgBox.ShowInformation(ex.Message);
            }

            // 텍스트 복사를 위해서 Label 사용
            Label label = new Label();
            // A Label is used so that btnCopyLog_Click can read each line back from Content.
            label.Content = "[" + System.DateTime.Now.ToString("HH:mm:ss") + "] " + _msg;

            logList.Items.Add(label);
            // Selecting and scrolling to the new entry keeps the latest line visible while a run
            // is going.
            logList.SelectedIndex = logList.Items.Count - 1;
            logList.ScrollIntoView(label);
        }

        private void SetEnableControls(bool _isEnable)
        {
            // 몇몇 컨트롤 지정
            btnStartRepair.IsEnabled = _isEnable;
            // Window_Closing reads this button's state to decide whether the window may close.
            btnClose.IsEnabled = _isEnable;
            btnCopyLog.IsEnabled = _isEnable;
            RepairGrid.IsEnabled = _isEnable;
        }

        private void fbCustomers_AfterFind(object sender, bool succ)
        {
        }

        private void fbProduct_AfterFind(object sender, bool succ)
        {
           
        }

        private void fbProduct_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        //=====================================================================================
        // 의료기기 재고수불을 점검하기 위한 메서드
        //-------------------------------------------------------------------------------------

        private bool CurrentMdeqStockRepair(string _lastmon, string _sDateFrom, bool bAllDayRepair = true)
        {
            // Recomputes udi_stock.c_qty for each stock row as f_qty minus the summed qty of the
            // sale_d_udi rows whose udi_midx equals the row's midx, and writes it back where it
            // differs.
            int iIdx = 0;
            string sPcode = string.Empty;
            string sOcode = string.Empty;
            string sScode = string.Empty;
            string sUdi = string.Empty;
            string sSql = string.Empty;
            string sSql2 = string.Empty;
            string sSql3 = string.Empty;
            string sDate = string.Empty;
            string sWhere = string.Empty;
            int iPcode = 0;
            // A chosen product code is added to the stock query as a pcode filter.
            iPcode = this.fbProduct.GetCodeToInt();
            if (iPcode > 0)
            {
                sWhere = " AND a.pcode = " + iPcode.ToString();
            }

            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);

                sSql2 = " SELECT *";
                sSql2 += " FROM udi_stock";
                sSql2 += sWhere;

                DataTable dtStock = GVar.Db.GetDataTable(sSql2);
                if (dtStock == null)
                {
                    return true;
                }

                UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                UpdateProgressUtil.SetMaximum(m_curProgressBar, dtStock.Rows.Count);

                sSql2 = string.Empty;
                sSql2 = " SELECT 1 AS iType, udi_midx, qty";
                sSql2 += " FROM sale_d_udi";
                sSql2 += " UNION ALL";
                sSql2 += " SELECT 2 AS iType, udi_midx, qty";
                sSql2 += " FROM sale_d_udi";

                DataTable dt = GVar.Db.GetDataTable(sSql2, false);

                int iFail = 0;
                double dQty = 0;

                foreach (DataRow row in dtStock.Rows)
                {
                    dQty = 0;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Matches movement rows to this stock row through its midx.
                        DataRow[] row_ = dt.Select(String.Format(String.Format("udi_midx = {0}", row["midx"])));
                        if (row_.Length > 0)
                        {
                            foreach (DataRow row2 in row_)
                            {
                                dQty += GMod.ConvertToDouble(row2["qty"].ToString());
                            }
                        }

                        dQty = GMod.ConvertToDouble(row["f_qty"]) - dQty;
                    }

                    // Any difference triggers the UPDATE; the log line is written only when the
                    // values differ at 6 decimal places.
                    if (GMod.ConvertToDouble(row["c_qty"].ToString()) != dQty)
                    {
                        sSql2 = " UPDATE udi_stock";
                        sSql2 = sSql2 + " SET c_qty = " + dQty.ToString();
                        sSql2 = sSql2 + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                        sSql2 = sSql2 + " WHERE midx = " + row["midx"].ToString();

                        if (GVar.Db.ExecuteNonQuery(sSql2) <= 0)
                        {
                            AddLog("[!] 재고량 복구중 오류발생");
                        }
                        else
                        {
                            if (Math.Round(GMod.ConvertToDouble(row["c_qty"].ToString()), 6) != Math.Round(Convert.ToDouble(dQty), 6))
                            {
                                // The format has seven placeholders, so the trailing
                                // quantity-decimals argument is not printed.
                                AddLog(string.Format("[의료기기] [#] 재고량 복구: 상품코드={0}, 사업장코드={1}, 창고코드={2} UDI={3} 수량={4} -> {5} ({6})"
                                   , row["pcode"].ToString()
                                   , row["ocode"].ToString()
                                   , row["scode"].ToString()
                                   , row["udi"].ToString()
                                   , row["c_qty"].ToString()
                                   , dQty.ToString()
                                   , (dQty - GMod.ConvertToDouble(row["c_qty"].ToString()))
                                   , GVar.ConfigDB.OptQtyDecNum.ToString()));

                                iFail++;
                            }
                        }
                    }

                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);

                    iIdx++;
                }
                if (iFail == 0)
                {
                    AddLog("[의료기기] [OK] 모든 상품의 현재고가 정상입니다.");
                }
            }
            catch (Exception ex)
            {
                // The index locates the failing row; false stops the caller's later steps.
                GMod.ExceptionCommon(ex, "CurrentMdeqStockRepair ERROR INDEX: " + iIdx.ToString());
                return false;
            }
            return true;
        }

        private DataTable GetGroupBySumMdeq(DataTable dt)
        {
            // Same grouping as GetGroupBySum with udi added to the key, so each udi string gets
            // its own total.
            DataTable table = new DataTable();
            table = dt.Clone();
            DataRow row;

            var query = from tab in dt.AsEnumerable()
                        group tab by new
                        {
                            pcode = tab.Field<int>("pcode"),
                            scode = tab.Field<int>("scode"),
                            ocode = tab.Field<int>("ocode"),
                            udi = tab.Field<string>("udi")
                        } into grp
                        select new
                        {
                            pcode = grp.Key.pcode,
                            scode = grp.Key.scode,
                            ocode = grp.Key.ocode,
                            udi = grp.Key.udi,
                            Sum = grp.Sum(r => Change(r["sumqty"]))
                        };

            if (query != null)
            {
                table.Rows.Clear();
                foreach (var item in query)
                {
                    row = table.NewRow();
                    row["pcode"] = item.pcode;
                    row["scode"] = item.scode;
                    row["ocode"] = item.ocode;
                    row["udi"] = item.udi;
                    row["sumqty"] = item.Sum;
                    table.Rows.Add(row);
                }
            }

            return table;
        }
        #endregion

        /// <summary>
        /// 사업장별 거래처 잔액 관리 사용 시 소수점 연산오류 복구 대상 테이블을 추가한다.
        /// </summary>
        private void AddDecimalRepairTable()
        {
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                // Grows the four parallel arrays by four entries for the office-level begin and
                // current balance columns, then swaps them in. For example, 10 table entries
                // become 14; entries 10 to 13 are read by DecimalRepair and get the bound "0"
                // there. Each call appends again, and Window_Loaded calls it once.
                int _appendRowsCount = 4;

                string[] tablename_ = new string[repair_table_name.Length + _appendRowsCount];
                string[] fieldname_ = new string[repair_field_name.Length + _appendRowsCount];
                string[] desc_ = new string[repair_desc.Length + _appendRowsCount];
                string[] datefld_ = new string[repair_date_field.Length + _appendRowsCount];

                Array.Copy(repair_table_name, tablename_, repair_table_name.Length);
                Array.Copy(repair_field_name, fieldname_, repair_field_name.Length);
                Array.Copy(repair_desc, desc_, repair_desc.Length);
                Array.Copy(repair_date_field, datefld_, repair_date_field.Length);

                // 사업장별 거래처 잔액 테이블
                tablename_[repair_table_name.Length] = "office_x_customer_begin_balance";
                tablename_[repair_table_name.Length + 1] = "office_x_customer_begin_balance";
                tablename_[repair_table_name.Length + 2] = "office_x_customer_current_balance";
                tablename_[repair_table_name.Length + 3] = "office_x_customer_current_balance";

                fieldname_[repair_field_name.Length] = "begin_arrear";
                fieldname_[repair_field_name.Length + 1] = "begin_recvbl";
                fieldname_[repair_field_name.Length + 2] = "cur_arrear";
                fieldname_[repair_field_name.Length + 3] = "cur_recvbl";

                desc_[repair_desc.Length] = "매입 기초잔액1";
                desc_[repair_desc.Length + 1] = "매출 기초잔액1";
                desc_[repair_desc.Length + 2] = "매입 최종잔액";
                desc_[repair_desc.Length + 3] = "매출 최종잔액";

                // Indexed from repair_desc.Length, which equals the table array's old length, so
                // these date fields line up with the four new table entries.
                datefld_[repair_desc.Length] = "yyyymm";
                datefld_[repair_desc.Length + 1] = "yyyymm";
                datefld_[repair_desc.Length + 2] = "";
                datefld_[repair_desc.Length + 3] = "";

                repair_table_name = tablename_;
                repair_field_name = fieldname_;
                repair_desc = desc_;
                repair_date_field = datefld_;
            }
        }

        private bool OfficeCurrentBalanceRepair(string _lastmon, string _sDateFrom, int _ccode = 0)
        {
            // Per-office version of CurrentBalanceRepair. For each customer and office pair, the
            // expected payable or receivable is the office begin balance, plus detail totals and
            // minus cash since the start date, minus balance moved out and plus balance moved in.
            // office_x_customer_current_balance is updated where it differs.
            string sTable = string.Empty;
            string sDetail = string.Empty;
            string sCash = string.Empty;
            string sFieldBegin = string.Empty;
            string sFieldCur = string.Empty;
            string sFieldMove = string.Empty;
            string sDesc = string.Empty;
            string sSql = string.Empty;
            string sSql2 = string.Empty;
            string sDate = string.Empty;
            int iFail = 0;

            try
            {
                UpdateProgressUtil.SetValue(m_totalProgressBar, (int)m_totalProgressBar.Value + 1);
                for (int loop = 0; loop < 2; loop++)
                {
                    if (loop == 0) // 매입처
                    {
                        sTable = "buy_m";
                        sDetail = "buy_d";
                        sCash = "payment";
                        sFieldBegin = "begin_arrear";
                        sFieldCur = "cur_arrear";
                        sFieldMove = "arrear";
                        sDesc = "미불";
                    }
                    else // 매출처
                    {
                        sTable = "sale_m";
                        sDetail = "sale_d";
                        sCash = "receive";
                        sFieldBegin = "begin_recvbl";
                        sFieldCur = "cur_recvbl";
                        sFieldMove = "recvbl";
                        sDesc = "미수";
                    }

                    // 사업장-거래처의 '기초잔액'
                    sSql = "SELECT c.code, c.code1, c.comp_name, ob.ocode, c.biztype, ob." + sFieldBegin + ", ocb." + sFieldCur;
                    sSql += " FROM ((customers AS c";
                    sSql = sSql + " INNER JOIN office_x_customer_begin_balance AS ob ON (c.code = ob.ccode AND ob.yyyymm = " + _lastmon.Replace("-", "") + "))";
                    // The inner join means a customer and office pair with no current-balance row
                    // is neither checked nor created.
                    sSql += " INNER JOIN office_x_customer_current_balance AS ocb ON (ob.ccode = ocb.ccode AND ob.ocode = ocb.ocode))";
                    sSql = sSql + " WHERE (c.biztype = " + ((int)BizMode.BOTH).ToString();
                    // The same biztype filter as the customer-level pass: BizMode.BOTH, or the
                    // value equal to the loop index.
                    sSql = sSql + " OR c.biztype = " + loop + ")";
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND c.code = " + _ccode.ToString();
                    }
                    sSql += " ORDER BY c.code, ob.ocode";
                    DataTable dt_base = GVar.Db.GetDataTable(sSql);
                    if (dt_base.Rows.Count == 0)
                    {
                        continue;
                    }

                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                    UpdateProgressUtil.SetMaximum(m_curProgressBar, dt_base.Rows.Count);

                    //=============================================================================================
                    // 사업장-거래처별 '잔액' 합계
                    //---------------------------------------------------------------------------------------------
                    sSql = "SELECT m.ccode, m.ocode, SUM(d.tot_amt) AS sumval FROM " + sTable + " AS m";

                    sSql = sSql + " INNER JOIN " + sDetail + " AS d ON (m.midx = d.midx)";
                    sSql += " WHERE d.tot_amt <> 0";
                    if (_lastmon != "0000-00") 
                    {
                        sSql += string.Format(" AND m.dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND m.ccode = " + _ccode.ToString();
                    }
                    sSql = sSql + " GROUP BY m.ccode, m.ocode";
                    sSql = sSql + " UNION ALL";
                    sSql = sSql + " SELECT ccode, ocode, SUM(amount + dc + usepoint) * -1 AS sumval FROM " + sCash;
                    sSql = sSql + " WHERE amount + dc + usepoint <> 0";
                    if (_lastmon != "0000-00") 
                    {
                        sSql += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND ccode = " + _ccode.ToString();
                    }
                    sSql = sSql + " GROUP BY ccode, ocode";

                    // 사업장간 잔액 이동: 출고 사업장 -, 입고 사업장 +
                    sSql += " UNION ALL";
                    // For example, moving 100 of receivable from office 1 to office 2 adds -100 to
                    // office 1's sum and +100 to office 2's.
                    sSql = sSql + " SELECT ccode, ocode_o as ocode, SUM(" + sFieldMove + ") * -1 AS sumval";
                    sSql += " FROM office_x_customer_move_balance";
                    sSql = sSql + " WHERE " + sFieldMove + " <> 0";
                    if (_lastmon != "0000-00") 
                    {
                        sSql += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND ccode = " + _ccode.ToString();
                    }
                    sSql += " GROUP BY ccode, ocode_o";
                    sSql += " UNION ALL";
                    sSql = sSql + " SELECT ccode, ocode_i as ocode, SUM(" + sFieldMove + ") AS sumval";
                    sSql += " FROM office_x_customer_move_balance";
                    sSql = sSql + " WHERE " + sFieldMove + " <> 0";
                    if (_lastmon != "0000-00") 
                    {
                        sSql += string.Format(" AND dealdate >= '{0:yyyy-MM-dd}'", _sDateFrom);
                    }
                    if (_ccode > 0)
                    {
                        sSql = sSql + " AND ccode = " + _ccode.ToString();
                    }
                    sSql += " GROUP BY ccode, ocode_i";

                    DataTable dtOfficeCash = GVar.Db.GetDataTable(sSql);

                    foreach (DataRow row in dt_base.Rows)
                    {
                        // The begin value and each union row are rounded to 5 places and added in
                        // decimal, as in CurrentBalanceRepair.
                        decimal dSum = Convert.ToDecimal(Math.Round(Convert.ToDouble(row[sFieldBegin].ToString()), 5));
                        if (dtOfficeCash.Rows.Count > 0)
                        {
                            // Rows are matched on both customer and office, so each office balance
                            // is checked separately.
                            DataRow[] rows = dtOfficeCash.Select(string.Format(" ccode = {0} AND ocode = {1} ", row["code"], row["ocode"]));
                            foreach (DataRow row2 in rows)
                            {
                                decimal dVal = Convert.ToDecimal(Math.Round(Convert.ToDouble(row2["sumval"].ToString()), 5));
                                dSum = dSum + dVal;
                            }
                        }

                        if (GMod.ConvertToDouble(row[sFieldCur].ToString()) != Convert.ToDouble(dSum))
                        {
                            sSql = " UPDATE office_x_customer_current_balance";
                            sSql = sSql + " SET " + sFieldCur + " = " + dSum.ToString();
                            sSql = sSql + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                            sSql += string.Format(" WHERE ccode = {0} AND ocode = {1}", row["code"], row["ocode"]);
                            if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                            {
                                AddLog("[!] 거래처 잔액복구중 오류발생");
                            }
                            else
                            {
                                if (Math.Round(GMod.ConvertToDouble(row[sFieldCur].ToString()), 6) != Math.Round(Convert.ToDouble(dSum), 6))
                                {
                                    AddLog("[#] 거래처 잔액: [" + row["code1"].ToString() + string.Format("({0} {1})", "사업장:", row["ocode"]) + "] " + row["comp_name"].ToString() + " " + GetDecimalFormat(GMod.ConvertToDouble(row[sFieldCur].ToString()), GVar.ConfigDB.OptAmtDecNum) + " -> " + GetDecimalFormat(GMod.ConvertToDouble(dSum.ToString()), GVar.ConfigDB.OptAmtDecNum) + " (" + GetDecimalFormat((GMod.ConvertToDouble(row[sFieldCur].ToString()) - Convert.ToDouble(dSum)), GVar.ConfigDB.OptAmtDecNum) + ")");
                                    iFail++;
                                }
                            }
                        }

                        UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                    }

                    // iFail is shared by both sides, as in CurrentBalanceRepair.
                    if (iFail == 0)
                    {
                        AddLog("[OK] 모든" + sDesc + "자료가 정상입니다.");
                    }
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        private bool OfficeCurrentPointRepair(int _ccode = 0)
        {
            // Rebuilds cur_pt for each customer and office from: the yyyymm = 0 begin points, sale
            // detail savepoint grouped by sale header office, receive savepoint minus usepoint,
            // point_edit adjustments, and points moved out (negative) and in (positive). Only
            // pairs whose stored value differs are returned and rewritten.
            string sSql = string.Empty;
            string sWhere = string.Empty;
            string sCash = string.Empty;
            DataTable dt = null;
            int iFail = 0;

            sCash = "포인트";

            if (_ccode > 0)
            {
                // Every union part names its table with alias a, so this one filter applies to all
                // six of them.
                sWhere = " AND a.ccode = " + _ccode.ToString();
            }

            try
            {
                sSql = "SELECT a.ccode, a.ocode, a.code1, a.comp_name, a.cur_pt, a.pt FROM (";
                sSql += " SELECT b.ccode, b.ocode, c.code1, c.comp_name, b.cur_pt, SUM(a.pt) AS pt FROM (";

                // 사업장별 기초 포인트
                sSql += " SELECT a.ccode, a.ocode, SUM(a.begin_pt) AS pt";
                sSql += " FROM office_x_customer_begin_balance AS a";
                sSql += " WHERE";
                sSql += " a.yyyymm = 0";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode, a.ocode";

                sSql += " UNION ALL";

                sSql += " SELECT";
                sSql += " a.ccode, a.ocode, SUM(b.`savepoint`) AS pt FROM ";
                sSql += " sale_m AS a";
                sSql += " INNER JOIN sale_d AS b ON a.midx = b.midx";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode, a.ocode";

                sSql += " UNION ALL";
                
                // 판매
                sSql += " SELECT ";
                sSql += " a.ccode, a.ocode, (SUM(a.`savepoint`) - SUM(a.usepoint)) AS pt";
                sSql += " FROM receive AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode, a.ocode";

                sSql += " UNION ALL";

                // 포인트
                sSql += " SELECT a.ccode, a.ocode, SUM(a.`point`) AS pt";
                sSql += " FROM point_edit AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode, a.ocode";

                // 사업장간 포인트 이동
                sSql += " UNION ALL";
                sSql += " SELECT a.ccode, a.ocode_o AS ocode, sum(a.`pt`) * -1 AS pt FROM office_x_customer_move_balance AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode, a.ocode_o";

                sSql += " UNION ALL";

                sSql += " SELECT a.ccode, a.ocode_i AS ocode, sum(a.`pt`) AS pt FROM office_x_customer_move_balance AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode, a.ocode_i";
                sSql += ") AS a";
                // The inner join skips customer and office pairs that have no current-balance row.
                sSql += " INNER JOIN office_x_customer_current_balance AS b ON (a.ccode = b.ccode AND a.ocode = b.ocode)";
                sSql += " INNER JOIN customers AS c ON (a.ccode = c.code)";
                sSql += " GROUP BY b.ccode, b.ocode, c.code1, c.comp_name, b.cur_pt) AS a";
                sSql += " WHERE";
                sSql += " a.cur_pt <> a.pt";

                dt = GVar.Db.GetDataTable(sSql);
                if (dt.Rows.Count == 0)
                {
                    AddLog("[OK] 모든" + sCash + "자료가 정상입니다.");
                    return true;
                }

                UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                UpdateProgressUtil.SetMaximum(m_curProgressBar, dt.Rows.Count);

                foreach (DataRow row in dt.Rows)
                {
                    if (GMod.ConvertToDouble(row["cur_pt"].ToString()) != GMod.ConvertToDouble(row["pt"].ToString()))
                    {
                        sSql = " UPDATE office_x_customer_current_balance";
                        sSql = sSql + " SET cur_pt = " + GMod.ConvertToDouble(row["pt"].ToString()).ToString();
                        sSql = sSql + ", data_updated = '" + DateTime.Now.ToString(GVar.DefDateTimeFmt) + "'";
                        // The update targets the single customer and office row that the query
                        // returned.
                        sSql += string.Format(" WHERE ccode = {0} AND ocode = {1}", row["ccode"], row["ocode"]);
                        if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                        {
                            AddLog("[!] 거래처 포인트복구중 오류발생");
                        }
                        else
                        {
                            if (Math.Round(GMod.ConvertToDouble(row["cur_pt"].ToString()), 6) != Math.Round(GMod.ConvertToDouble(row["pt"].ToString()), 6))
                            {
                                AddLog("[#] 거래처 포인트: [" + row["code1"].ToString() + string.Format("({0} {1})", "사업장:", row["ocode"]) + "] " + row["comp_name"].ToString() + " " + GetDecimalFormat(GMod.ConvertToDouble(row["cur_pt"].ToString()), GVar.ConfigDB.OptAmtDecNum) + " -> " + GetDecimalFormat(GMod.ConvertToDouble(row["pt"].ToString()), GVar.ConfigDB.OptAmtDecNum) + " (" + GetDecimalFormat((GMod.ConvertToDouble(row["cur_pt"].ToString()) - GMod.ConvertToDouble(row["pt"].ToString())), GVar.ConfigDB.OptAmtDecNum) + ")");
                                iFail++;
                            }
                        }
                    }
                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                }

                if (iFail == 0)
                {
                    AddLog("[OK] 모든" + sCash + "자료가 정상입니다.");
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

        private bool CurrentShopPointRepair(int _ccode = 0)
        {
            // Builds the shopping-mall point total from the same sources as CurrentPointRepair
            // plus sale detail savepoint, and deducts use_point of order lines. The result is
            // written to customers_s.cur_point for customers whose computed total differs from
            // customers.cur_pt.
            string sSql = string.Empty;
            string sWhere = string.Empty;
            string sCash = string.Empty;
            DataTable dt = null;
            int iFail = 0;

            sCash = "쇼핑몰포인트";

            if (_ccode > 0)
            {
                sWhere = " AND a.ccode = " + _ccode.ToString();
            }

            try
            {
                sSql = "SELECT a.code, a.code1, a.comp_name, a.cur_pt, a.pt FROM (";
                sSql += " SELECT b.code, b.code1, b.comp_name, b.cur_pt, SUM(a.pt) AS pt FROM (";

                // 기초 포인트
                sSql += " SELECT a.ccode, SUM(a.begin_pt) AS pt";
                sSql += " FROM customer_begin_balance AS a";
                sSql += " WHERE";
                sSql += " a.yyyymm = 0";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode";

                sSql += " UNION ALL";

                sSql += " SELECT";
                sSql += " a.ccode, SUM(b.`savepoint`) AS pt FROM ";
                sSql += " sale_m AS a";
                sSql += " INNER JOIN sale_d AS b ON a.midx = b.midx";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode";

                sSql += " UNION ALL";

                // 판매
                sSql += " SELECT ";
                sSql += " a.ccode, (SUM(a.`savepoint`) - SUM(a.usepoint)) AS pt";
                sSql += " FROM receive AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode";
                
                sSql += " UNION ALL";

                // 포인트
                sSql += " SELECT a.ccode, sum(a.`point`) AS pt FROM point_edit AS a";
                sSql += " WHERE";
                sSql += " 1 = 1";
                sSql += sWhere;
                sSql += " GROUP BY a.ccode";
                // 주문대차로 인해 쇼핑몰 포인트 차감이 중복되지 않도록 대차 건은 빼고 차감
                sSql += " UNION ALL";
                sSql += " SELECT a.ccode, SUM(s.use_point) * -1 AS pt ";
                sSql += " FROM sale_ord_m AS a ";
                sSql += " INNER JOIN sale_ord_s AS s ON a.midx = s.midx ";
                // Counts sale_ord_sd rows per order. b.cnt IS NULL keeps only orders with none,
                // and ord_cancel <> 1 drops cancelled lines.
                sSql += " LEFT JOIN (";
                sSql += " SELECT a.midx, COUNT(*) AS cnt FROM sale_ord_m AS a ";
                sSql += " INNER JOIN sale_ord_sd AS b ON a.midx = b.midx ";
                sSql += " GROUP by a.midx) AS b ON a.midx = b.midx ";
                sSql += " WHERE  s.ord_cancel <> 1";
                sSql += " AND b.cnt IS NULL ";
                sSql += " GROUP BY a.ccode) AS a";
                sSql += " INNER JOIN customers AS b ON a.ccode = b.code";
                sSql += " GROUP BY b.code, b.code1, b.comp_name, b.cur_pt) AS a";
                sSql += " WHERE";
                sSql += " a.cur_pt <> a.pt";

                dt = GVar.Db.GetDataTable(sSql);
                if (dt.Rows.Count == 0)
                {
                    AddLog("[OK] 모든" + sCash + "자료가 정상입니다.");
                    return true;
                }

                UpdateProgressUtil.SetValue(m_curProgressBar, (int)0);
                UpdateProgressUtil.SetMaximum(m_curProgressBar, dt.Rows.Count);

                foreach (DataRow row in dt.Rows)
                {
                    if (GMod.ConvertToDouble(row["cur_pt"].ToString()) != GMod.ConvertToDouble(row["pt"].ToString()))
                    {
                        // This pass writes to customers_s, keyed by ccode, not to customers.
                        sSql = " UPDATE customers_s";
                        sSql = sSql + " SET cur_point = " + GMod.ConvertToDouble(row["pt"].ToString()).ToString();
                        sSql = sSql + " WHERE ccode = " + row["code"].ToString();
                        if (GVar.Db.ExecuteNonQuery(sSql) <= 0)
                        {
                            // Replace inserts the shopping-mall prefix into the shared message
                            // text, giving "[!] 쇼핑몰 거래처...".
                            AddLog("[!] 거래처 포인트복구중 오류발생".Replace("[!] ", "[!] 쇼핑몰 "));
                        }
                        else
                        {
                            if (Math.Round(GMod.ConvertToDouble(row["cur_pt"].ToString()), 6) != Math.Round(GMod.ConvertToDouble(row["pt"].ToString()), 6))
                            {
                                AddLog("[#] 거래처 포인트: [".Replace("[#] ", "[#] 쇼핑몰 ") + row["code1"].ToString() + "] " + row["comp_name"].ToString() + " " + GetDecimalFormat(GMod.ConvertToDouble(row["cur_pt"].ToString()), GVar.ConfigDB.OptAmtDecNum) + " -> " + GetDecimalFormat(GMod.ConvertToDouble(row["pt"].ToString()), GVar.ConfigDB.OptAmtDecNum) + " (" + GetDecimalFormat((GMod.ConvertToDouble(row["cur_pt"].ToString()) - GMod.ConvertToDouble(row["pt"].ToString())), GVar.ConfigDB.OptAmtDecNum) + ")");
                                iFail++;
                            }
                        }
                    }
                    UpdateProgressUtil.SetValue(m_curProgressBar, (int)m_curProgressBar.Value + 1);
                }

                if (iFail == 0)
                {
                    AddLog("[OK] 모든" + sCash + "자료가 정상입니다.");
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex);
                return false;
            }

            return true;
        }

    }
}
