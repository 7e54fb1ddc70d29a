/*
 * Shows a read-only grid of cash book entries for a chosen date range. Rows are sorted by account,
 * and the grid can add daily and monthly subtotals, per-account subtotals and a grand total. On
 * load the form runs the common setup, fills the office combo and sets up the grid columns; on
 * first render it checks authority and raises the query button's click, so one query runs when the
 * form opens. Each query builds SQL from the filter controls and loads the rows. It then reloads
 * the card and bank account lookup that names each row's payment source, and finally inserts the
 * subtotal rows. Most filter controls re-run the query when their selection changes after the
 * initial fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;

using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.Modules;
using Fenvonix.DbObject;

namespace Fenvonix
{
    /// <summary>
    /// CashBookReportUC.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class CashBookReportUC : MdiChildCommon
    {
        /// <summary>
        /// Form-level settings store keyed by the class name; RefreshSheet reads the
        /// subtotal-omission flags from it, and the option window receives it.
        /// </summary>
        IConfigManager m_cfgForm;
        /// <summary>
        /// Grid layout settings tied to the form config's ID, applied in InitSpread and saved again
        /// when the form closes.
        /// </summary>
        IConfigManager m_cfgGrid;

        /// <summary>
        /// Card and bank account lookup keyed by a "type-subcode" string such as "1-5".
        /// LoadAllSubCodes replaces it on every query, and GetSubName and FillComboSubcode read it.
        /// </summary>
        DataTable m_dtSubCodes;

        public CashBookReportUC()
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        //--------------------------------------------------------------------------------------
        // MdiChild 폼용 공통
        //--------------------------------------------------------------------------------------

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the form closes before any control is initialized.
            if (!LoadedCommon(m_cfgForm))
            {
                Close();
                return;
            }

            if (InitControls() == false)
            {
                Close();
                return;
            }
        }

        bool InitControls()
        {
            // The default range is the current month; its two texts become the WHERE BETWEEN
            // bounds and the print header period.
            termDate1.ThisMonth();

            // The add-on flag selects which office list variant fills the combo; the top item is
            // ALL and the login user's office code is passed as the initial value.
            if (GVar.ConfigDB.AddonOfficesDirector)
                FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            else
                FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);

            // Non-admin users cannot change the office, so their queries keep the office the combo
            // was filled with.
            if (!GVar.LoginUser.IsAdmin)
                cmbOffice.IsEnabled = false;

            InitSpread();
            InitFormConfig();

            return true;
        }

        void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.ReadOnly, MjDataGrid.CustomSummaryType.None, true, null, false, true);

            // The creator and updater columns both resolve employee codes through the same item
            // list.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // Pay type values 0, 1 and 2 match the type codes used elsewhere: 0 is cash, and 1 and
            // 2 are the card and bankbook sources in the lookup table.
            List<KeyValuePair<sbyte, string>> payTypes = new List<KeyValuePair<sbyte, string>>();
            payTypes.Add(new KeyValuePair<sbyte, string>(0, "현금"));
            payTypes.Add(new KeyValuePair<sbyte, string>(1, "카드"));
            payTypes.Add(new KeyValuePair<sbyte, string>(2, "통장"));
            cmbColPayType.ItemsSource = payTypes;

            // Income and outlay columns show the configured number of amount decimals.
            dataGrid1.SetColumnTypeNumber("income", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("outlay", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
        }

        /// <summary>
        /// Left empty; the options are read from m_cfgForm at query time, so a changed option takes
        /// effect at the next query.
        /// </summary>
        void InitFormConfig()
        {
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Authority is checked at render time; a user without view rights sees the form close
            // before any query runs.
            if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.VIEW_OR_USE))
            {
                Close();
                return;
            }

            // Raising the click event routes through btnQuery_Click exactly as a button press
            // would, which runs the first query.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            ClosingCommon(m_cfgForm);

            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5 queries, F7 prints, F8 exports and Escape closes, each only without modifier
            // keys; marking the key handled stops it reaching child controls.
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;

                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;

                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        //--------------------------------------------------------------------------------------

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;

            RefreshSheet();

            Cursor = Cursors.Arrow;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs its own authority entry besides the form's view right.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjDataGridPrintContent printContent = new MjDataGridPrintContent();
            printContent.Header.Title = Title;
            printContent.Header.LeftText = GVar.LoginUser.OfficeName;
            printContent.Header.CenterText = string.Format("( 기간: {0} ~ {1} )", termDate1.Text1, termDate1.Text2);

            printContent.IsLandscape = false;

            dataGrid1.PrintDialog(printContent, false, null, true);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // The option window edits m_cfgForm; only an accepted dialog reaches InitFormConfig.
            var win = new CashBookReportOptionWindow(m_cfgForm);
            win.Owner = Owner;

            if (win.ShowDialog() != true)
                return;

            InitFormConfig();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RefreshSheet()
        {
            DataTable dt;

            StringBuilder sb = new StringBuilder();
            // Every data row gets rowtype 0.
            sb.Append("SELECT a.*");
            sb.Append(", b.name AS acntname, 0 AS rowtype");
            // The default "True" means the monthly column is left out unless the config stores
            // "False". The monthly subtotal block below uses the same test, so both must stay in
            // step.
            if (m_cfgForm.GetValue("계정별입출현황_월계생략", true.ToString()) == false.ToString())
            {
                sb.Append(", DATE_FORMAT(a.sdate, '%Y-%m') AS sdate_month");
            }
            sb.Append(" FROM cashbook a");
            sb.Append(" INNER JOIN cashbook_accounts b ON a.acntcode = b.code");
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // With the director add-on, the join limits rows to offices linked to the login
                // user's office.
                sb.AppendFormat(" INNER JOIN office_x_office ox ON (a.ocode = ox.sub_ocode AND ox.ocode = {0})", GVar.LoginUser.OfficeCode);
            }
            sb.AppendFormat(" WHERE a.sdate BETWEEN '{0}' AND '{1}'", termDate1.Text1, termDate1.Text2);
            // Index 0 means all; index n filters ctype n-1, so index 1 selects ctype 0 (cash).
            if (cmbCashType.SelectedIndex > 0)
            {
                sb.AppendFormat(" AND a.ctype = {0}", cmbCashType.SelectedIndex - 1);
            }
            if (cmbSubcode.SelectedIndex > 0)
            {
                // Index 0 is the zero entry that FillComboSubcode always puts first, meaning no
                // subcode filter.
                sb.AppendFormat(" AND a.subcode = {0}", cmbSubcode.SelectedValue);
            }
            if (cmbOffice.SelectedIndex > 0)
            {
                sb.AppendFormat(" AND a.ocode = {0}", cmbOffice.SelectedValue);
            }
            // An empty finder code means no account filter.
            if (fbCashbookAcnt.Code != String.Empty)
            {
                sb.AppendFormat(" AND a.acntcode = {0}", fbCashbookAcnt.Code);
            }
            if (txtDetail.Text != String.Empty)
            {
                // Backslashes are doubled and quotes doubled so the text stays inside the LIKE
                // literal.
                sb.AppendFormat(" AND a.detail LIKE '%{0}%'", txtDetail.Text.Replace("\\", "\\\\").Replace("'", "''"));
            }

            // Index 1 keeps only rows with income, index 2 only rows with outlay; any other index
            // keeps both.
            switch (cmbInOutType.SelectedIndex)
            {
                case 1:
                    sb.AppendFormat(" AND a.income IS NOT NULL");
                    break;
                case 2:
                    sb.AppendFormat(" AND a.outlay IS NOT NULL");
                    break;
            }
            // Index 1 keeps transfers, index 2 non-transfers; any other index applies no filter.
            switch (cmbTransfer.SelectedIndex)
            {
                case 1:
                    sb.AppendFormat(" AND a.transfer = true");
                    break;
                case 2:
                    sb.AppendFormat(" AND a.transfer = 0");
                    break;
            }

            // Ordering by account name then date matches the acntname grouping that the subtotal
            // calls rely on.
            sb.Append(" ORDER BY b.name, a.sdate, a.code");

            string sqlText = sb.ToString();

            dt = GVar.Db.GetDataTable(sqlText);
            // A null result leaves the grid showing its previous data.
            if (dt == null)
                return;

            // The lookup is reloaded before names are filled in, so newly added cards or accounts
            // get their names.
            LoadAllSubCodes();
            AddLocalColumns(dt);

            dataGrid1.ItemsSource = dt;

            // An empty result shows a message and skips all total rows.
            if (dt.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this);
                return;
            }

            string[] fields = { "income", "outlay" };

            // 일계
            string[] sortFields = { "acntname", "sdate" };
            string[] refColumns = { "acntname" };
            // Daily subtotals group by account and date; as with months, they are omitted unless
            // the config explicitly stores "False".
            if (m_cfgForm.GetValue("계정별입출현황_일계생략", true.ToString()) == false.ToString())
            {
                dataGrid1.AddSubTotalRowMutliIndicate(dt, sortFields, fields, "[일계]", "subname", "", "", false, "", null, "", null, false, refColumns);
            }

            // 월계
            if (m_cfgForm.GetValue("계정별입출현황_월계생략", true.ToString()) == false.ToString())
            {
                // Grouping by month uses sdate_month, which the SELECT includes only under this
                // same condition.
                sortFields = new string[] { "acntname", "sdate_month" };
                dataGrid1.AddSubTotalRowMutliIndicate(dt, sortFields, fields, "[월계]", "subname", "", "", false, "", null, "", null, false, refColumns);
            }

            // 소계
            dataGrid1.AddSubTotalRowSingleIndicate(dt, "acntname", fields, "[소계]", "", true);

            // 합계
            dataGrid1.AddGrandTotalSummaryRow(dt, "acntname", fields, "[합계]");
        }

        /// <summary>
        /// hidden 컬럼외 추가 컬럼 생성
        /// </summary>
        void AddLocalColumns(DataTable _dtTable)
        {
            // The subname column holds the payment source name, and the daily and monthly subtotal
            // labels are written into it.
            _dtTable.Columns.Add("subname", typeof(string));

            foreach (DataRow row in _dtTable.Rows)
            {
                // ctype is the type code: 0 gives the cash name without a lookup, while 1 and 2
                // are looked up together with subcode.
                row["subname"] = GetSubName(Convert.ToSByte(row["ctype"]), (int)row["subcode"]);
            }

            // Accepting changes marks the rows unchanged, so the filled names are not left as
            // pending edits.
            _dtTable.AcceptChanges();
        }

        /// <summary>
        /// [DB원본] 신용카드, 은행계좌 테이블을 통합한 내용 로딩.
        /// </summary>
        bool LoadAllSubCodes()
        {
            // Merges cards (type 1) and bank accounts (type 2, named by bank alias plus account
            // name) into one table ordered by type then subcode. The "type-subcode" key is made
            // the primary key so Rows.Find can use it.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT CONCAT('1-', nidx) AS code, 1 AS type_code, nidx AS subcode, name AS subname, ocode FROM credit_card");
            sb.Append(" UNION ALL ");        // primary INDEX 라서 자동 정렬되므로 UNION ALL 로 검색
            sb.Append("SELECT CONCAT('2-', a.nidx) AS code, 2 AS type_code, a.nidx AS subcode, CONCAT(b.bankalias, ' ', a.name) AS subname, ocode FROM bankbook AS a");
            sb.Append(" INNER JOIN bank AS b ON a.bankcode = b.code");
            sb.Append(" ORDER BY 1, 3");

            // The previous lookup table is disposed before it is replaced.
            if (m_dtSubCodes != null)
                m_dtSubCodes.Dispose();

            m_dtSubCodes = GVar.Db.GetDataTable(sb.ToString());
            // A failed load leaves the field null and returns false.
            if (m_dtSubCodes == null)
                return false;

            GVar.Db.CreateTablePrimaryKey(m_dtSubCodes, "code");
            return true;
        }

        /// <summary>
        /// Example: type 2 with subcode 15 builds "2-15"; a matching row returns its "bankalias
        /// name" text, and no match returns "2-15" itself.
        /// </summary>
        string GetSubName(sbyte typeCode, int subcode)
        {
            if (typeCode == 0)
                return "현금";

            string code = string.Format("{0}-{1}", typeCode, subcode);
            DataRow row = m_dtSubCodes.Rows.Find(code);
            if (row == null)
                return code;
            else
                return row["subname"].ToString();
        }

        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty when nothing was selected before, as during the initial fill,
            // so that change is ignored.
            if (e.RemovedItems.Count == 0)
                return;

            // Only card (1) or bank (2) types refill the subcode list for the new office; a
            // non-positive office value falls back to the login user's office.
            sbyte cashType = (sbyte)(cmbCashType.SelectedIndex - 1);
            if (cashType > 0)
            {
                int ocode = (int)cmbOffice.SelectedValue;
                if (ocode <= 0)
                    ocode = GVar.LoginUser.OfficeCode;

                FillComboSubcode(cmbSubcode, cashType, true, ocode);
            }
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbCashType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            sbyte cashType = (sbyte)(cmbCashType.SelectedIndex - 1);

            int ocode = (int)cmbOffice.SelectedValue;
            if (ocode <= 0)
                ocode = GVar.LoginUser.OfficeCode;

            // The subcode list is refilled for the new type; no query runs here.
            FillComboSubcode(cmbSubcode, cashType, true, ocode);
        }

        /// <summary>
        /// Clears the combo; for all (-1) or cash (0) it stays empty. Otherwise it lists lookup
        /// rows of that type, filtered by office when the office code is positive, after a leading
        /// 0 entry that RefreshSheet treats as no filter.
        /// </summary>
        void FillComboSubcode(ComboBox _cmb, sbyte _cashType, bool _includeHidden, int _ocode)
        {
            _cmb.ItemsSource = null;
            _cmb.Items.Clear();

            if (_cashType <= 0)
                return;

            string filterly = "type_code = " + _cashType.ToString();
            if (_ocode > 0)
                filterly = filterly + " AND ocode = " + _ocode.ToString();

            DataRow[] rows = m_dtSubCodes.Select(filterly);
            if (rows == null)
                return;

            List<KeyValuePair<int, string>> srcList = new List<KeyValuePair<int, string>>();

            srcList.Add(new KeyValuePair<int, string>(0, "전체"));
            foreach (DataRow row in rows)
            {
                srcList.Add(new KeyValuePair<int, string>((int)row["subcode"], row["subname"].ToString()));
            }

            _cmb.ItemsSource = srcList;
            // Selecting index 0 resets the subcode filter to none.
            _cmb.SelectedIndex = 0;
        }

        private void fbCashbookAcnt_AfterFind(object sender, bool succ)
        {
            // The query re-runs only when the finder found an account.
            if (succ)
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void cmbInOutType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The initial selection is skipped, so only user changes trigger a query.
            if (e.RemovedItems.Count == 0)
                return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbTransfer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The initial selection is skipped, so only user changes trigger a query.
            if (e.RemovedItems.Count == 0)
                return;

            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
