/*
 * Shows a customer's point adjustment rows from point_edit within a date range and lets the user
 * add, edit and delete them. The window works in one of two modes: with m_Grid left null it shows
 * the single customer in Code, and with m_Grid set it shows the customers selected in that calling
 * grid. The caller must set m_Grid, Code and CallerHandler before the window loads, because
 * InitSpread and the first query read them. Grid edits are saved row by row as soon as they are
 * made. Each add, save or delete then calls CallerHandler so the caller can refresh its own
 * totals.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;

namespace Fenvonix
{
    /// <summary>
    /// The key holds either one customer code or a comma-separated list of codes; this window
    /// always passes SaveMode.ADDNEW.
    /// </summary>
    public delegate void SaveWindowDelegate(string _key, SaveMode _saveMode);
    
    /// <summary>
    /// CustomersBeginPointMutilSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomersBeginPointMutilSaveWindow : Window
    {
        #region ==================== Member Variable

        /// <summary>
        /// Writes single rows back to the database through UpdateRow and deletes them through
        /// DeleteRowNew.
        /// </summary>
        private Fenvonix.DbObject.PointEditTable m_dbObject;
        /// <summary>
        /// Bound to dataGrid1; RefreshSheet replaces it, and RefreshSheetRow appends imported rows
        /// to it.
        /// </summary>
        private DataTable m_dtTable;
        private ZalneVia.IConfigManager m_cfgForm;
        private ZalneVia.IConfigManager m_cfgGrid;

        #endregion ===============

        #region ==================== Property 
        /// <summary>
        /// 호출한 폼의 Grid 객체를 참조한다.
        /// </summary>
        public GridControl m_Grid { get; set; }

        /// <summary>
        /// Only set from outside; it is null-checked before every call because the window may be
        /// opened without it.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }
        public string Code { get; set; }
        #endregion ===============

        #region ==================== Constructor

        public CustomersBeginPointMutilSaveWindow()
        {
            InitializeComponent();

            m_dbObject = new Fenvonix.DbObject.PointEditTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // The grid layout configuration is keyed by the form configuration's ID, so the form
            // configuration has to be loaded first.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // Null selects single-customer mode; a caller switches to multi-customer mode by
            // assigning m_Grid after construction.
            m_Grid = null;
        }

        #endregion ===============

        #region ==================== Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step refuses the window, it closes before any date or grid setup
            // runs.
            if( !GMod.WindowLoadedCommon(this, m_cfgForm) )
            {
                this.Close();
                return;
            }

            // Moves the start date back to day 1 of its month: on the 17th, AddDays(1 - 17) steps
            // back 16 days to the 1st.
            this.dtpDate.SelectedDate1 = this.dtpDate.SelectedDate1.AddDays(1 - this.dtpDate.SelectedDate1.Day);
            // Moves the end date to the last day of its month: Jan 17 becomes Feb 17, then minus
            // 17 days is Jan 31; Jan 31 becomes Feb 28, then minus 28 days is also Jan 31.
            this.dtpDate.SelectedDate2 = this.dtpDate.SelectedDate2.AddMonths(1).AddDays(-this.dtpDate.SelectedDate2.AddMonths(1).Day);

            this.InitSpread();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            // Stores the user's column layout so it is restored the next time the window opens.
            this.dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown runs before the focused grid sees the key, and setting Handled stops
            // the grid from also acting on it; modified keys are passed through.
            switch (e.Key)
            {
                case Key.F2:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnDelete);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        #endregion ===============

        #region ==================== Method

        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Normal);

            // Formats the point column as a number, with the decimal places taken from the
            // quantity setting.
            this.dataGrid1.SetColumnTypeNumber("point", GVar.ConfigDB.OptQtyDecNum, true, false, true);

            // The customer name column is useful only when several customers can appear, so it is
            // shown first in multi-customer mode.
            if (m_Grid == null)
                this.dataGrid1.SetColumnHidden("comp_name", true);
            else
            {
                this.dataGrid1.Columns["comp_name"].Visible = true;
                this.dataGrid1.Columns["comp_name"].VisibleIndex = 0;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Without INPUT rights on the customer point screen, the window closes before any data
            // is queried.
            if (!GVar.Auth.CheckAuth("CustomersBeginPointManageUC", Fenvonix.DbObject.AuthorityType.INPUT, false))
            {
                this.Close();
                return;
            }

            this.dtpDate.Focus();
            // The first query runs here, after rendering, not in Window_Loaded.
            RefreshSheet();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Selection is cleared because the reload replaces every row object.
            this.dataGrid1.SelectedItems.Clear();
            RefreshSheet();
        }

        private string GetSqlSelect()
        {
            // point is also read as oldpoint to keep the loaded value beside the editable one; the
            // employee joins are left joins, so rows with no creator or updater still appear.
            // There is no WHERE clause, so callers append their own.
            string strSelect = 
                " select " +
                "       a.code, a.code1, a.code2, a.comp_name, a.cur_pt, b.nidx, b.dealdate, b.ocode, b.ccode," +
                "       b.point, b.point as oldpoint, b.remarks, b.data_creator, e2.name as data_creator_name, b.data_updater, e1.name as data_updater_name, b.data_updated, b.data_created" +
                "   from point_edit as b " +
                "   inner join  customers as a on a.code = b.ccode" +
                "   left join employees e1 on b.data_updater = e1.code" +
                "   left join employees e2 on b.data_creator = e2.code";

            return strSelect;
        }

        // 쉼표로 구분된 코드 목록 중 숫자 코드만 남긴다.
        private static string SafeNumberList(string _codes)
        {
            if (string.IsNullOrEmpty(_codes))
                return _codes;

            // Keeps only entries made of an optional minus sign and digits, and trims spaces: "12,
            // ab,-3" becomes "12,-3".
            return string.Join(",", _codes.Split(',').Select(s => s.Trim()).Where(s => Regex.IsMatch(s, @"^-?\d+$")));
        }

        private void RefreshSheet()
        {
            string selectedCode = string.Empty;
            // Grid가 있으면 선택한 Row의 거래처코드만 가져와 쿼리에서 IN(?) 으로 조건을 쓴다.
            if (m_Grid != null)
            {
                // The codes come from the caller's current selection on every refresh, so changing
                // the selection there changes what a new query returns.
                selectedCode = string.Join(",", m_Grid.SelectedItems.Cast<DataRowView>().Select(row => string.Format("{0}", row["code"])));
            }

            string selSql = GetSqlSelect();

            string wherecond = string.Empty;
            wherecond += string.Format(" and b.dealdate between '{0}' and '{1}'", this.dtpDate.Text1, this.dtpDate.Text2);

            if (m_Grid == null)
                wherecond += string.Format(" and a.code = {0}", SafeNumberList(Code));
            else
                wherecond += string.Format(" and a.code in ({0})", SafeNumberList(selectedCode));

            // The date condition is always added, so wherecond is never empty; Substring(4) strips
            // the leading " and", which gives "WHERE b.dealdate between ...".
            if (wherecond != string.Empty)
                selSql += " WHERE" + wherecond.Substring(4);

            selSql += " ORDER BY b.dealdate, b.nidx";

            // 그리드 스크롤 초기화 후, 쿼리해온 데이터테이블을 DataGrid에 바인딩한다.
            if (m_dtTable != null) { m_dtTable.Dispose(); }
            m_dtTable = GVar.Db.GetDataTable(selSql, true, false);
            // Keys the table on nidx; DataDelete later removes grid rows by passing nidx values.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "nidx");
            this.dataGrid1.ItemsSource = m_dtTable;
            if (m_dtTable.Rows.Count == 0)
                MjWpfForms.FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            bool bIsMultiCodeAdd = false;

            CustomersBeginPointSaveWindow frm = new CustomersBeginPointSaveWindow(SaveMode.ADDNEW);
            frm.Owner = this.Owner;

            // One customer: there is no calling grid, or exactly one row is selected here. With a
            // calling grid, a single selected row passes that row's code.
            if (m_Grid == null || (this.dataGrid1.SelectedItems.Count == 1))
            {
                frm.Code = m_Grid == null ? Code : ((DataRowView)this.dataGrid1.SelectedItems[0])["code"].ToString();
            }
            else if (this.dataGrid1.SelectedItems.Count == 0)
            {
                // With nothing selected here, the dialog receives the calling grid, so the add
                // applies to the customers selected there.
                bIsMultiCodeAdd = true;
                frm.m_Grid = m_Grid;
            }
            else
            {
                bIsMultiCodeAdd = this.dataGrid1.SelectedItems.Cast<DataRowView>().Select(row => row["code"].ToString()).Distinct().ToArray().Length > 1;
                if (bIsMultiCodeAdd)
                    frm.m_Grid = this.dataGrid1;
                else
                    frm.Code = ((DataRowView)this.dataGrid1.SelectedItems[0])["code"].ToString();
            }

            bool? dlgRes = frm.ShowDialog();
            if (dlgRes == null || dlgRes == false)
                return;

            if (bIsMultiCodeAdd)
            {
                string selectedCode;
                // Uses this window's selection if there is one, otherwise the caller's, matching
                // the grid that was handed to the dialog.
                if (this.dataGrid1.SelectedItems.Count > 0)
                    selectedCode = string.Join(",", this.dataGrid1.SelectedItems.Cast<DataRowView>().Select(item => item["code"].ToString()));
                else
                    selectedCode = string.Join(",", m_Grid.SelectedItems.Cast<DataRowView>().Select(row => row["code"].ToString()));

                // In multi mode frm.Nidx is read as a comma list of new nidx values, one row
                // fetched for each.
                RefreshSheetMutilRow(frm.Nidx);

                if (CallerHandler != null)
                        CallerHandler(selectedCode, SaveMode.ADDNEW);
                // Clears the selection left over from choosing the target customers.
                this.dataGrid1.UnselectAll();
            }
            else
            {
                RefreshSheetRow(frm.Nidx);

                if (CallerHandler != null)
                    CallerHandler(frm.Code, SaveMode.ADDNEW);
            }
        }

        // Grid를 한개 Row만큼 조각조각 쿼리해 데이터테이블에 추가한다. 마지막에 추가한 Row를 선택상태로 바꾼다.
        private void RefreshSheetRow(string _code)
        {
            // _code is an nidx value here, not a customer code; it is filtered to digits before
            // being put into the SQL text.
            string selSql = string.Format("{0} WHERE b.nidx = {1}", GetSqlSelect(), SafeNumberList(_code));

            DataRow dtRow = GVar.Db.GetDataRow(selSql);
            if (dtRow == null)
                return;

            // ImportRow appends a copy at the end of the table, so the new row is at index Count -
            // 1 and is selected there.
            m_dtTable.ImportRow(dtRow);
            this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
        }

        // 그리드 셀 수정시 이벤트
        private void dataview_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            object newValue = e.Value;
            DataRow dtRow = ((DataRowView)e.Row).Row;

            // A cleared cell in any column except remarks is replaced with the column type's
            // non-null default, and that default is written back into the row.
            if (newValue == DBNull.Value && ! new string[] { "remarks" }.Contains(e.Column.FieldName))
            {
                newValue = GVar.Db.GetDbNotNullValue(m_dtTable.Columns[e.Column.FieldName].DataType);
                dtRow[e.Column.FieldName] = newValue;
            }
            // The reference check covers DBNull and the same boxed object; Equals covers equal
            // boxed values such as two identical decimals.
            if (e.OldValue == newValue || e.OldValue.Equals(newValue))
                return;

            if (e.Column.Name.ToString() == "col_dealdate")         // col_dealdate일 때(거래일자는 포인트조정일자가 되므로...)
            {
                // e.Value still holds the original DBNull even after newValue was replaced, so a
                // cleared date is restored to its old value; date edits are committed in memory
                // only, with no DbUpdate call.
                if (e.Value == DBNull.Value)
                    TableBase.ChangedAssign(dtRow, "dealdate", e.OldValue);
                dtRow.AcceptChanges();
            }

            else
            {
                dtRow.AcceptChanges();
                // The row is accepted before DbUpdate, and a failure only shows a message; the
                // grid keeps the edited value.
                if (!DbUpdate(dtRow))
                    MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");

                // The caller is notified with the window's customer code or, in multi mode, the
                // edited row's customer code.
                if (m_Grid == null)
                {
                    if (CallerHandler != null)
                        CallerHandler(Code, SaveMode.ADDNEW);
                }
                else
                {
                    if (CallerHandler != null)
                        CallerHandler(dtRow["code"].ToString(), SaveMode.ADDNEW);
                }

                this.dataGrid1.UnselectAll();
            }
        }

        // 한 행(데이타테이블 한 건)을 DB에 업데이트하는 처리 함수
        private bool DbUpdate(DataRow _dtRow)
        {
            // The updater is stamped before the write; if the write fails, the stamps stay on the
            // row.
            _dtRow["data_updater"] = GVar.LoginUser.UserCode;
            _dtRow["data_updater_name"] = GVar.LoginUser.UserName;

            if (!m_dbObject.UpdateRow(_dtRow, true))
            {
                return false;
            }
            // After a successful save oldpoint is moved up to the saved point, so the next
            // comparison uses the stored value.
            _dtRow["oldpoint"] = _dtRow["point"];

            _dtRow.AcceptChanges();
            return true;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth("CustomersBeginPointManageUC", AuthorityType.DEL, false))
                return;

            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                MessageBox.Show("삭제할 조정내역을 선택하여 주십시오!");
                return;
            }

            // The codes are collected before DataDelete, because DataDelete removes the selected
            // rows from the table.
            string selectedCode;
            if (this.dataGrid1.SelectedItems.Count > 0)
                selectedCode = string.Join(",", this.dataGrid1.SelectedItems.Cast<DataRowView>().Select(item => item["code"].ToString()));
            else
                selectedCode = string.Join(",", m_Grid.SelectedItems.Cast<DataRowView>().Select(row => row["code"].ToString()));

            if (!DataDelete())
                return;

            if (m_Grid == null)
            {
                if (CallerHandler != null)
                    CallerHandler(Code, SaveMode.ADDNEW);
            }
            else
            {
                if (CallerHandler != null)
                    CallerHandler(selectedCode, SaveMode.ADDNEW);
            }
        }
            
        // 자료삭제처리 로직
        private bool DataDelete()
        {
            bool res = true;
            string nidxList = string.Empty;
            string nidxItem = string.Empty, ccodeItem = string.Empty;

            // Answering No returns false, so btnDelete_Click notifies no caller.
            if (ZalneVia.MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "조정내역삭제") == MessageBoxResult.No)
                return false;

            Cursor = Cursors.Wait;

            // 선택된 Row의 PK로 자료를 삭제한다.
            foreach (DataRowView drv in this.dataGrid1.SelectedItems)
            {
                nidxItem = drv.Row["nidx"].ToString();
                ccodeItem = drv.Row["ccode"].ToString();
                // Deletion stops at the first failed row. Rows deleted before it are still removed
                // from the grid: with nidx 10, 11 and 12 selected and 12 failing, nidxList is
                // ",10,11".
                if (!m_dbObject.DeleteRowNew(nidxItem, ccodeItem, false))
                {
                    Cursor = Cursors.Arrow;
                    res = false;
                    break;
                }

                nidxList += string.Format(",{0}", nidxItem);
            }

            // 그리드에서 삭제
            if (nidxList != string.Empty)
            {
                // Substring(1) drops the leading comma that every appended item carries.
                string[] arrList = nidxList.Substring(1).Split(',');
                for (int i = 0; i < arrList.Length; i++)
                {
                    GVar.Db.DataRowDelete(m_dtTable, arrList[i]);
                }
            }

            Cursor = Cursors.Arrow;

            if (res ==true )
                this.dataGrid1.View.Focus();
            else
                return false;
            return res;
        }

        private void RefreshSheetMutilRow(string _selectCode)
        {
            // RemoveEmptyEntries skips empty entries from a leading, trailing or doubled comma;
            // the count sets the progress dialog's maximum.
            string[] listIndex = _selectCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            double dLength = listIndex.Length;

            MjWpfForms.ProgressDialog progDlg = new MjWpfForms.ProgressDialog();
            progDlg.Show(this.Owner, "거래처그리드적용중...", dLength);

            foreach (string gridCode in listIndex)
            {
                // Each row is queried and imported separately, and the progress bar advances once
                // per row.
                RefreshSheetRow(gridCode.ToString());
                progDlg.Increase();
            }

            progDlg.Close();
        }
        #endregion ===============
    }
}
