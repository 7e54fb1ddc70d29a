/*
 * Lists office categories in a grid and drives adding, editing, deleting, printing and Excel
 * export of them. Loaded sets up the grid and the search box. ContentRendered then checks view
 * rights, counts the table's rows and clicks Query, which rebuilds m_dtTable from the search
 * conditions. Add and Edit open OfficeCategorySaveWindow as a dialog and, on success, fetch just
 * the saved row back through RefreshSheetRow instead of re-querying. m_countAll and m_dtTable are
 * kept in step by hand on add and delete, and m_isDataModified becomes the dialog result on close.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

using DevExpress.Xpf.Grid;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.DbObject;
using ZalneVia;

namespace Fenvonix
{
    public partial class OfficeCategoryManageWindow : Window
    {
        /// <summary>
        /// Total row count of the table, -1 until ContentRendered counts it; add and delete then
        /// move it by one instead of recounting.
        /// </summary>
        int m_countAll = -1;

        OfficeCategoryTable m_dbObject;
        System.Data.DataTable m_dtTable;

        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;

        /// <summary>
        /// Set by a successful add, edit or delete and handed back as DialogResult when the window
        /// closes.
        /// </summary>
        bool m_isDataModified;

        public OfficeCategoryManageWindow()
        {
            InitializeComponent();

            m_dbObject = new OfficeCategoryTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the common load step fails, the window closes before the grid or search box are
            // set up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            InitSpread();

            // Field names use the alias a to match GetSqlSelect, because the search box's SQL is
            // appended to that query.
            ArrayList conditions = new ArrayList();
            conditions.Add(new UserControls.SearchManageBox.SearchItem("a.code", "코드"));
            conditions.Add(new UserControls.SearchManageBox.SearchItem("a.name", "분류명", false));
            conditions.Add(new UserControls.SearchManageBox.SearchItem("a.remarks", "비고", false));
            this.searchManageBox.Setting(conditions, 1, m_cfgForm);
        }

        void InitSpread()
        {
            this.dataGrid1.SetMjStyle(m_cfgGrid, this);

            this.cmbColDataCreator.ItemsSource =  EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        void Window_ContentRendered(object sender, EventArgs e)
        {
            // Rights are checked here, so the row count and the first query run only for a user
            // allowed to view the window.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
            {
                Close();
                return;
            }

            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);
            // Raising Click runs btnQuery_Click as if the button were pressed, the same handler F5
            // and the search box reach.
            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            this.dataGrid1.MjSaveLayout();
            DialogResult = m_isDataModified;
        }

        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each key acts only with no modifier held and is marked handled: F2 add, F3 edit, F4
            // delete, F5 query, F7 print, F8 Excel, Escape close.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }

        #region *** Control Events ***
        void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            string qry = GetSqlSelect();

            // Conditions are gathered as " AND (...)" pieces, and Substring(4) drops the leading "
            // AND"; for search SQL x, cond is " AND (x)" and the query ends "AS a WHERE (x) ORDER
            // BY a.code".
            string cond = string.Empty;
            if (!this.searchManageBox.IsEmpty())
                cond += string.Format(" AND ({0})", this.searchManageBox.GetSQL());

            if (cond != string.Empty)
                qry += " WHERE" + cond.Substring(4);

            qry += " ORDER BY a.code";

            // The old table is disposed before the grid is re-bound to the new one below.
            if (m_dtTable != null)
                m_dtTable.Dispose();
                        
            m_dtTable = GVar.Db.GetDataTable(qry, true, false);
            // m_dtTable is keyed on code after each load; edit and delete later pass a code to the
            // Db helpers to change this table in place.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            this.dataGrid1.ItemsSource = m_dtTable;

            RefreshDataCount();

            // The no-result message appears only for a filtered search; an empty unfiltered table
            // stays silent.
            if (m_dtTable.Rows.Count == 0 && !this.searchManageBox.IsEmpty())
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);

            if (m_dtTable.Rows.Count > 0)
                this.dataGrid1.View.Focus();
        }

        string GetSqlSelect()
        {
            string qry = "SELECT a.* FROM office_category AS a";

            return qry;
        }
        
        void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            string strRowKey = GetRowKey(this.dataGrid1.View.FocusedRowHandle);
            if (strRowKey == null)
            {
                System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            if (strRowKey.Equals("0"))
            {
                System.Windows.MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            // Code passes the key in, and the dialog loads its row by it.
            OfficeCategorySaveWindow popup = new OfficeCategorySaveWindow(SaveMode.EDIT) { Owner = this, Code = strRowKey };
			if(popup.ShowDialog() != true)
				return;
            m_isDataModified = true;
            RefreshSheetRow(strRowKey, SaveMode.EDIT);
        }

        /// <summary>
        /// Fetches one row by code and merges it into m_dtTable, so the grid updates without a full
        /// query. The code must parse as an invariant-culture integer and the row must be found, or
        /// nothing happens. For "12" the query is "SELECT a.* FROM office_category AS a WHERE
        /// a.code = 12". A new row is appended, selected as the last list index and counted into
        /// m_countAll; an edited row overwrites its match.
        /// </summary>
        void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            int code;
            if (!int.TryParse(_code, NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                return;
            string qry = string.Format("{0} WHERE a.code = {1}", GetSqlSelect(), code.ToString(CultureInfo.InvariantCulture));
            System.Data.DataRow drAdded = GVar.Db.GetDataRow(qry);
            if (drAdded == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    m_dtTable.ImportRow(drAdded);
                    this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    GVar.Db.DataRowOverwrite(drAdded, m_dtTable);
                    break;
            }
        }

        void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            OfficeCategorySaveWindow popup = new OfficeCategorySaveWindow(SaveMode.ADDNEW);
            popup.Owner = this;
			if(popup.ShowDialog() != true)
				return;
            m_isDataModified = true;
            // After a successful insert the dialog's Code holds the saved code, which is used to
            // fetch the new row.
            string strNewCode = popup.Code;
            RefreshSheetRow(strNewCode, SaveMode.ADDNEW);
        }

        void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL))
                return;

            DataDelete(this.dataGrid1.View.FocusedRowHandle);
        }

        /// <summary>
        /// Deletes from the database first, and only when that succeeds removes the row from
        /// m_dtTable and lowers m_countAll, so the grid keeps any row the database still has.
        /// Returns false on no selection, a No answer or a failed delete.
        /// </summary>
        bool DataDelete(int _rowHandle)
        {
            string strCode = GetRowKey(_rowHandle);
            if (strCode == null)
            {
                System.Windows.MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "사업장분류 삭제") == MessageBoxResult.No)
                return false;

            if (!m_dbObject.DeleteRow(strCode))
                return false;
            m_isDataModified = true;
            FloatMsg.Show("자료가 삭제되었습니다.", this);

            GVar.Db.DataRowDelete(m_dtTable, strCode);
            this.dataGrid1.View.Focus();

            m_countAll--;
            RefreshDataCount();

            return true;
        }

        void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs its own right, apart from the window's view right.
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent _print = new MjWpfControls.MjDataGridPrintContent();
            _print.Header.Title = this.Title;
            _print.Header.LeftText = GVar.LoginUser.OfficeName;
            this.dataGrid1.PrintDialog(_print, false);
        }

        void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(this.dataGrid1);
        }

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        void searchManageBox_Query(object sender, EventArgs e)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        #endregion

        #region *** Functions ***
        /// <summary>
        /// 주어진 index에 해당하는 그리드 행의 primary key 값을 리턴한다.
        /// </summary>
        /// <param name="_rowHandle">행의 index</param>
        /// <returns></returns>
        string GetRowKey(int _rowHandle)
        {
            // A negative handle does not point to a data row, so null is returned and callers show
            // their select-first message.
            if (_rowHandle < 0) return null;

            // The key column comes from m_dbObject.KeyField and is returned as text, for example
            // "12".
            return (this.dataGrid1.GetRow(_rowHandle) as System.Data.DataRowView).Row[m_dbObject.KeyField].ToString();
        }
        #endregion
        
        void RefreshDataCount()
        {
            // "#,##0" groups thousands, so 1234 shows as 1,234.
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            btnEdit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the focused row for editing and is marked handled so the grid does not
            // act on the key itself.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                btnEdit.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
        }
    }
}
