/*
 * Find window for fix_setting records that a caller opens with an optional Params and reads back
 * through the IFindWindow result methods. Most of the work is passed on to a FindWindowHelper
 * built with this window, the grid, the table object, a FindSetupWindow and the SQL alias "a". The
 * FindSetupWindow holds the columns the find text is matched against, and RefreshSheet turns its
 * selection into an extra WHERE part. After the first render the helper's FormShownCommon decides
 * whether the window closes, selects at once, opens the add dialog or waits for the user. Add and
 * edit open FixSettingSaveWindow and then refresh only the saved row by its code.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;

using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;

using MjWpfControls;
using MjWpfForms;

using Fenvonix.UserControls;

namespace Fenvonix
{
    /// <summary>
    /// FixSettingFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixSettingFindWindow : Window, IFindWindow
    {

        Params m_parms;
        FindWindowHelper m_helper;
        FindSetupWindow m_FindSetupWindow;
        FixSettingTable m_dbObject;

        IConfigManager m_cfgForm;// 폼설정
        IConfigManager m_cfgGrid;// 그리드설정


        /// <summary>
        /// A null argument or one of another type is replaced by a default Params, so m_parms is
        /// never null after this.
        /// </summary>
        public FixSettingFindWindow(object _parms)
        {
            InitializeComponent();
            //
            if (_parms == null || _parms is Params == false)
            {
                m_parms = new Params();
            }
            else
            {
                m_parms = _parms as Params;
            }

            var formName = this.GetType().Name;

            m_dbObject = new FixSettingTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(formName);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The find setup keeps its own settings under this form's config ID plus "_FindSetup",
            // and gets the database kind for building its SQL.
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

            // The last argument "a" is the same table alias that GetSqlSelect uses and that the
            // find columns registered in Window_Loaded use.
            m_helper = new FindWindowHelper(this, dataGrid1, "예약정비", m_dbObject, m_FindSetupWindow, m_cfgForm, "a");

        }

        #region * 폼 메서드 ***********************************************************************************
        // 폼 로드시
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // If the common load step reports failure, the window closes before any grid or find
            // setup work is done.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }

            searchLimitBox.Setting(m_cfgForm);

            InitSpread();

            // Registers a.name and a.remarks as LIKE columns, and this must happen before
            // LoadRecentSetting so the saved choice can refer to them.
            m_FindSetupWindow.AddA("a.name", "정비구분명", FindSetupWindow.OperatorType.LIKE, true);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE, true);

            m_FindSetupWindow.LoadRecentSetting();

            // Owner is set here, after the columns are registered, and Window_Closing closes this
            // window explicitly.
            m_FindSetupWindow.Owner = this;

            txtFind.Text = m_parms.FindText;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Simple);

            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // The grid is set up for multi or single selection from Params before any query runs.
            if (m_parms.IsAllowMultiSelect)
            {
                m_helper.InitMultiSelectGrid();
            }
            else
            {
                m_helper.InitOneSelectGrid();
            }
        }

        // 폼이 보여질 때
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs with _isFirstQuery true before FormShownCommon gets m_parms, so
            // the grid holds data when the helper decides how the window proceeds.
            RefreshSheet(_isFirstQuery: true);

            var result = m_helper.FormShownCommon(m_parms);

            if (result == FindWindowHelper.FindResult.CLOSE)
            {
                Close();
            }
            else if (result == FindWindowHelper.FindResult.SELECTED)
            {
                DataSelect();
            }
            else if (result == FindWindowHelper.FindResult.SHOW_ADDNEW)
            {
                // In the add-new case the window always closes, and it selects the new row first
                // only when the save dialog returned true.
                bool isAdded = isAdded = DataAdd();
                if (isAdded)
                {
                    DataSelect();
                }
                Close();
            }
            else
            {
                // Otherwise focus goes to txtFind only when the config turns on the default cursor
                // and its position is 0; both keys default to off and 0.
                var move1 = GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0"));
                bool cursorUse1 = bool.Parse(m_cfgForm.GetValue("기본커서사용여부", false.ToString()));

                if (cursorUse1 == true && move1 == 0)
                {
                    txtFind.Focus();
                }
            }
        }

        // 폼 닫히기전
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes the owned FindSetupWindow before saving the form config and the grid layout.
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Each shortcut fires only with no modifier held and is marked handled so it does
                // not reach the focused control.
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnAdd.PerformClick();
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnEdit.PerformClick();
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnQuery.PerformClick();
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnClose.PerformClick();
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion
        // Sheet
        #region * 버튼 이벤트 *************************************************************************************

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            DataEdit(this.dataGrid1.View.FocusedRowHandle);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }
        #endregion
        #region * 그리드, 스프레드 이벤트 **********************************************************************

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects, so double-clicking with other buttons does
            // nothing.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            btnSelect.PerformClick();
        }

        #region * 목록 그리드 *

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Enter is marked handled before the select click, so the grid does not also
                    // act on the key.
                    e.Handled = true;
                    btnSelect.PerformClick();
                    break;
                default:
                    break;
            }
        }
        #endregion
        #endregion

        #region * 컨트롤 이벤트 ***********************************************************************************

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    btnQuery.PerformClick();
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }
        
        #endregion
        #region * 함수 ********************************************************************************************

        #region 기본 함수

        private string GetSqlSelect()
        {
            string columns = string.Empty;

            // A start_time or end_time of '00:00' is shown as an empty cell; other values pass
            // through as stored.
            var sql = " SELECT "
                + " a.code, a.name, "
                + " case when a.start_time = '00:00' then '' ELSE a.start_time END AS start_time, "
                + " case when a.end_time = '00:00' then '' ELSE a.end_time END AS end_time, "
                + " a.interval, a.interval_cnt, a.remarks, a.hidden,"
                + " a.data_created, a.data_creator, a.data_updated, a.data_updater "
                + " FROM fix_setting AS a";

            return sql;
        }

        // 검색시 그리드 갱신하기
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            var find1 = string.Empty;

            // The extra filter is added only when there is find text and at least one find column
            // is chosen; it is wrapped as " AND (...)" for appending to the helper's WHERE.
            if (txtFind.Text != string.Empty)
            {
                if (m_FindSetupWindow.SelCount() > 0)
                {
                    find1 += string.Format(" AND ({0})", m_FindSetupWindow.GetSQL(txtFind.Text, false, false));
                }
            }

            // The config value must be the text "True" or "False"; bool.Parse throws on anything
            // else.
            var ignoreSpaces = bool.Parse(m_cfgForm.GetValue<string>("검색시공백무시", "False"));

            m_helper.RefreshSheetCommon(_sqlSelect: GetSqlSelect(),
                _sqlWhere: find1,
                _findWord: txtFind.Text,
                _searchLimitBox: searchLimitBox,
                isFirstQuery: _isFirstQuery,
                _isIgnoreSpace: ignoreSpaces
                );
        }

        // 특정 행 변경하기
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reloads just one row by its code with the same SELECT, so added or edited rows
            // appear without running the whole search again.
            m_helper.RefreshSheetRowCommon(
                    _sqlSelect: GetSqlSelect(),
                    _code: _code,
                    _savemode: _savemode
                );
        }

        // 자료 선택하기
        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        // 자료 추가하기
        private bool DataAdd()
        {
            var win = new FixSettingSaveWindow(SaveMode.ADDNEW);
            win.Owner = this;

            // A cancelled or closed dialog (null or false) leaves the grid unchanged and returns
            // false.
            var isDlgOk = win.ShowDialog(); if (isDlgOk == null || isDlgOk == false) return false;

            // The new key is read from the save window after it closes and is used to fetch the
            // inserted row.
            var code = win.Code;

            RefreshSheetRow(code, SaveMode.ADDNEW);

            return true;
        }

        private bool DataEdit(int _rowHandle)
        {
            // A null key, for example with no focused row, stops the edit with a message before
            // any dialog opens.
            var code = m_helper.GetRowKey(_rowHandle);
            if (code == null) { MessageBox.Show("수정할 자료를 먼저 선택해주세요."); return false; }

            var win = new FixSettingSaveWindow(SaveMode.EDIT) { Owner = this, Code = code };
            var isDlgOk = win.ShowDialog(); if (isDlgOk == null || isDlgOk == false) return false;

            RefreshSheetRow(code, SaveMode.EDIT);

            return true;
        }

        /// <summary>
        /// GetResultRow, GetResultTable and GetResultCallType are what the caller reads after the
        /// window closes, all taken from m_helper.
        /// </summary>
        public DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }

        public DataTable GetResultTable() { return m_helper.SelectedDataTable; }
        public string GetResultCallType() { return m_helper.CallType; }
        #endregion

        #region 오프라인 모드일때 버튼 표시
        private void visibleSetOfOfflineMode()
        {
            // Collapsed removes the add and edit buttons from layout, not just their visibility.
            btnAdd.Visibility = System.Windows.Visibility.Collapsed;
            btnEdit.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion
        #region 조회결과제한 설정
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            var win = new CustomerCarFindOptionWindow(m_cfgForm);
            win.Owner = this;
            // Only when the option dialog returns true is the search limit box set up again from
            // the possibly changed config.
            var isDlgOk = win.ShowDialog(); if (isDlgOk == null || isDlgOk == false) return;
            searchLimitBox.Setting(m_cfgForm);
        }
        #endregion
        #endregion

        /// <summary>
        /// Carries the initial find text to the base class with an empty second argument, plus
        /// extra options the caller may set.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public bool IsShowHiddenData { get; set; }

            /// <summary>
            /// 기본생성자
            /// </summary>
            public Params(string _findText = "") : base(_findText, "") { }

            public string CCode { get; set; }
            public string CustomerName { get; set; }
        }
    }
}
