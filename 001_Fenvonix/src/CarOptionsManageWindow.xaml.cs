/*
 * Lists the rows of car_option_category in a grid and lets the user query, add, edit, delete,
 * print and export them. Window_ContentRendered checks view permission, stores the unfiltered row
 * count in m_countAll and runs the first query by raising a click on btnQuery. Search boxes,
 * function keys, double-click and Enter all route into the same button click handlers. Add and
 * edit open CarOptionsSaveWindow as a modal dialog, then reload only the affected row through
 * RefreshSheetRow. The total and visible counts are kept in step by hand after each change.
 * m_isDataModified becomes the window's DialogResult on close.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using ZalneVia;
using MjWpfForms;
using System;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Fenvonix.UserControls.SearchManageBox;

namespace Fenvonix
{
    /// <summary>
    /// CarOptionsManageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CarOptionsManageWindow : Window 
    {
        /// <summary>
        /// Accessor for the table; supplies DeleteRow and the KeyField that GetRowKey reads.
        /// </summary>
        private CarOptionsTable m_dbObject;
        /// <summary>
        /// Rows shown in dataGrid1; replaced on every query and patched in place by RefreshSheetRow
        /// and DataDelete.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Total row count with no filter; stays -1 until ContentRendered counts it, then is
        /// adjusted by one on each add or delete.
        /// </summary>
        private int m_countAll = -1;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        /// <summary>
        /// Set once any add, edit or delete succeeds, and never cleared; it becomes DialogResult in
        /// Window_Closing.
        /// </summary>
        private bool m_isDataModified = false;

        public CarOptionsManageWindow()
        {
            InitializeComponent();
            m_dbObject = new CarOptionsTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        #region '-- Event Handler --'
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the common load step fails, the window closes before the grid or search box is
            // set up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            this.InitSpread();

            // SearchManageBox 초기화.
            ArrayList aList = new ArrayList();
            // Column names use the alias "a" from GetSqlSelect, so the SQL the search box builds
            // fits into the query.
            aList.Add(new SearchItem("a.code", "코드", true));
            aList.Add(new SearchItem("a.name", "옵션명", false));
            aList.Add(new SearchItem("a.remarks", "비고", false));
            searchManageBox.Setting(aList, 1, m_cfgForm);
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);

            // ComboBox Init
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            // Both the creator and the updater combo columns show the same employee list.
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The permission check runs here, after rendering, so a refused user sees the window
            // close right after it appears.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
            {
                this.Close();
                return;
            }

            // The empty filter counts every row, so this total ignores the search box.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "");

            // Runs the first query through the same handler the Query button uses.
            this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, this.m_cfgForm);

            // 그리드 칼럼 정보 저장
            dataGrid1.MjSaveLayout();

            // The owner that opened this window modally gets true when anything was added, edited
            // or deleted.
            this.DialogResult = m_isDataModified;
        }
        #endregion

        
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // Each function key fires only with no modifier held, so Ctrl or Shift
                    // combinations pass through to other controls.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                        e.Handled = true;
                    }
                    break;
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
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            string sql = GetSqlSelect();

            string sqlWhere = string.Empty;

            // Each condition is added with a leading " AND"; Substring(4) then drops the first
            // one. For example " AND (a.code = 3)" becomes " WHERE (a.code = 3)".
            if (!this.searchManageBox.IsEmpty())
            {
                sqlWhere += string.Format(" AND ({0})", this.searchManageBox.GetSQL());
            }

            if (sqlWhere != string.Empty)
                sql += " WHERE" + sqlWhere.Substring(4);

            sql += " ORDER BY a.code";

            // The previous table is disposed before the grid is given the new one.
            if (m_dtTable != null) m_dtTable.Dispose();
            m_dtTable = GVar.Db.GetDataTable(sql);

            // Keys the loaded table on the code column.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");

            dataGrid1.ItemsSource = m_dtTable;

            this.RefreshDataCount();

            // Only a filtered search that finds nothing shows the message; an empty unfiltered
            // table shows nothing.
            if (m_dtTable.Rows.Count == 0 && !this.searchManageBox.IsEmpty())
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }

            // 포커스 설정
            if (m_dtTable.Rows.Count > 0)
            {
                dataGrid1.View.Focus();
            }

        }

        private string GetSqlSelect()
        {
            // The alias "a" is relied on by the search items, the ORDER BY in btnQuery_Click and
            // the WHERE in RefreshSheetRow.
            return $"SELECT a.* FROM car_option_category AS a";
        }

        #region '-- 폼 버튼들 --'
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            string strCode = GetRowKey(dataGrid1.View.FocusedRowHandle);
            // GetRowKey returns null when no row has focus.
            if (strCode == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // Code "0" is treated as a built-in row and blocked from editing.
            if (strCode.Equals("0"))
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정할 수 없습니다.");
                return;
            }

            // Code must be set before ShowDialog, since the dialog loads its row from it during
            // Window_Loaded.
            CarOptionsSaveWindow frm = new CarOptionsSaveWindow(SaveMode.EDIT);
            frm.Owner = this;
            frm.Code = strCode;
            bool? bRes = frm.ShowDialog();
            // A cancelled or closed dialog gives false or null, and then nothing is refreshed.
            if (bRes == null || bRes == false)
                return;

            m_isDataModified = true;

            this.RefreshSheetRow(strCode, SaveMode.EDIT);
        }

        /// <summary>
        /// Reloads a single row by code instead of running the whole query again, so the current
        /// filter and focus stay. A code that is not an integer, or a row that is no longer found,
        /// leaves the grid as it is.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            int code;
            if (!int.TryParse(_code, out code))
                return;

            string sql = $"{this.GetSqlSelect()} WHERE a.code = {code}";

            DataRow drNew = GVar.Db.GetDataRow(sql);
            if (drNew == null)
                return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // The imported row is appended at the end, so it shows last until the next
                    // query re-sorts by code, and that last index is what gets selected.
                    m_dtTable.ImportRow(drNew);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    // A new row also adds one to the unfiltered total.
                    m_countAll++;
                    this.RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    // In edit mode the fresh row replaces the old one in the current table.
                    GVar.Db.DataRowOverwrite(drNew, m_dtTable);
                    break;
            }
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            CarOptionsSaveWindow frm = new CarOptionsSaveWindow(SaveMode.ADDNEW);
            frm.Owner = this;
            bool? bRes = frm.ShowDialog();
            if (bRes == null || bRes == false)
                return;

            m_isDataModified = true;

            // The dialog sets Code from the inserted row in DbInsert; it is read only after a true
            // result.
            String strCode = frm.Code;
            this.RefreshSheetRow(strCode, SaveMode.ADDNEW);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL))
                return;
            this.DataDelete(dataGrid1.View.FocusedRowHandle);
        }

        /// <summary>
        /// Returns false when nothing is selected, the user answers No, or DeleteRow fails; in each
        /// of these cases the grid and counts stay as they were. On success the row is removed from
        /// the database first, then from m_dtTable, and both counts drop by one.
        /// </summary>
        private bool DataDelete(int _rowHandle)
        {
            string code = GetRowKey(_rowHandle);
            if (code == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "사업장분류 삭제") == MessageBoxResult.No)
                return false;

            if (!m_dbObject.DeleteRow(code))
                return false;

            m_isDataModified = true;

            FloatMsg.Show("자료가 삭제되었습니다.", this);
            GVar.Db.DataRowDelete(m_dtTable, code);

            //'--포커스를 다시 스프레드로 보낸다.
            dataGrid1.View.Focus();

            //'--전체 count감소
            m_countAll--;
            this.RefreshDataCount();

            return true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing is checked against a separate permission value, not this window's own
            // permission.
            if(!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent content = new MjWpfControls.MjDataGridPrintContent();
            content.Header.Title = this.Title;
            content.Header.LeftText = GVar.LoginUser.OfficeName;
            dataGrid1.PrintDialog(content);
        }
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        private void searchManageBox_Query(object sender, EventArgs e)
        {
            // A query request from the search box runs the same path as the Query button.
            btnQuery.RaiseEvent( new RoutedEventArgs(Button.ClickEvent) );
        }

        private string GetRowKey(int _rowHandle)
        {
            // A negative handle means no data row has focus.
            if (_rowHandle < 0)
                return null;
            // Reads the key column that m_dbObject names, as text, from the row behind the grid
            // handle.
            return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        /// <summary>
        /// Expects m_dtTable to be loaded. Both counts use "#,##0", so 1234 shows as "1,234".
        /// </summary>
        private void RefreshDataCount()
        {
            // 전체 카운터
            this.txtDataCntAll.Text = m_countAll.ToString("#,##0");
            // 출력중 카운터
            this.txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click opens the edit dialog.
            if (e.ChangedButton != MouseButton.Left)
                return;

            btnEdit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if( e.Key == Key.Return )
            {
                // The key is marked handled so the grid does not also act on Enter before the edit
                // dialog opens.
                e.Handled = true;
                btnEdit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }
    }
}
