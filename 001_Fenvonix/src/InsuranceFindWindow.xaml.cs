/*
 * Provides a search window over the insurance table. On load it registers the searchable columns
 * with a find-setup popup, styles the grid and hides add and edit for users who are not admins. On
 * first render it runs an automatic query, and FindWindowHelper then decides whether to close,
 * select at once, open the add window or stay open for the user. Querying, single-row refreshes
 * and selection are all delegated to that helper, which shares the grid, the table object, the
 * setup popup and the form config built in the constructor. Callers read the outcome afterwards
 * through GetResultRow, GetResultTable and GetResultCallType.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using ZalneVia;
using MjWpfForms;
using MjWpfControls;

using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;

using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;

namespace Fenvonix
{
    /// <summary>
    /// InsuranceFindWindow
    /// </summary>

    public partial class InsuranceFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Carries the initial search text into the window; the second base argument is always
        /// passed empty here.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public Params(string _findText = "") : base(_findText, "")
            {
            }
        }

        private Params m_parms;
        private FindWindowHelper m_helper;
        private FindSetupWindow m_FindSetupWindow;   // 검색조건 창

        InsuranceTable m_dbObject;    // 추가/수정 윈도우로 넘김

        private IConfigManager m_cfgForm;   // 설정값
        private IConfigManager m_cfgGrid;   // 그리드 설정값

        public InsuranceFindWindow(object _parms)
        {
            InitializeComponent();

            // Anything null or not a Params falls back to an empty search text, so m_parms is
            // never null after construction.
            if ((_parms == null) || (_parms is Params == false))
            {
                m_parms = new Params("");
            }
            else
            {
                m_parms = (Params)_parms;
            }

            // The runtime type name keys the stored settings, so the form config, its grid config
            // (keyed by the form config's ID) and the find-setup config (that ID plus
            // "_FindSetup") all stay tied to this window.
            string windowID = this.GetType().Name;
            m_dbObject = new InsuranceTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(windowID, 1);      // 폼 설정
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID()); // 그리드 설정

            // 검색 설정 팝업창
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));

            // Created only after the table object, setup popup and form config exist, since it
            // takes all three; the "a" argument matches the table alias used in GetSqlSelect and
            // in the column names registered in InitControls.
            m_helper = new FindWindowHelper(this, dataGrid1, "부서", m_dbObject, m_FindSetupWindow, m_cfgForm, "a", null);

        }

        #region Event
        //====================================================================================================
        // 윈도우 로딩처리
        //====================================================================================================
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A failed common load step closes the window and skips the rest of the setup.
            if (InitControls() == false)
            {
                this.Close();
                return;
            }
        }
        private void InitSpread()
        {
            // Called from InitControls, using the grid config that the constructor loaded.
            dataGrid1.SetMjStyle(
                m_cfgGrid,
                this,
                MjDataGrid.MjDataGridStyle.EditDelete,
                MjDataGrid.CustomSummaryType.None,
                true,
                null,
                false,
                true);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Passing true marks the automatic first query, for which the helper is told to
            // suppress error messages.
            RefreshSheet(true);
            // The helper inspects the passed parameters and the query result to choose how the
            // window proceeds.
            FindWindowHelper.FindResult result = m_helper.FormShownCommon(m_parms, "");
            switch (result)
            {
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    return;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    return;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    // Only admins or office admins may add. Whatever the add window returns, this
                    // window then closes, and after a successful add DataSelect runs once the new
                    // row is in the grid.
                    if (GVar.LoginUser.IsAdminOrOfficeAdmin)
                    {
                        if (DataAdd() == true)
                        {
                            DataSelect();
                        }
                    }
                    this.Close();
                    return;
                case FindWindowHelper.FindResult.SHOW_DIALOG:
                    // Leaves the window open so the user can search and pick a row.
                    return;
            }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The setup popup belongs to this window and is closed with it; window position and
            // grid layout are saved on every close.
            m_FindSetupWindow.Close();
            GMod.WindowClosingCommon(this, m_cfgForm);  // 창위치저장

            dataGrid1.MjSaveLayout();
        }

        #endregion

        #region Button
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet(false);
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
            // Edits the focused row; DataEdit reports when that row yields no key.
            DataEdit(dataGrid1.View.FocusedRowHandle);
        }
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }
        #endregion

        #region spread 이벤트
        // 더블클릭
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only left double-clicks select, and going through PerformClick keeps the path
            // identical to pressing the Select button.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left) return;
            ControlsUtil.PerformClick(btnSelect);
        }
        // 그리드 엔터
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnSelect);
                // Marked handled so the grid does not process the Enter key any further.
                e.Handled = true;
            }
        }
        #endregion

        #region TxtBox


        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the search box runs the query through the Query button.
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
        #endregion

        #region ETC

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each function key acts only when no modifier is held, and it triggers its button
            // through PerformClick; F4 is matched but takes no action.
            switch (e.Key)
            {
                case Key.F2:    // 추가
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:    // 수정
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:    // 삭제
                    break;
                case Key.F5:    // 조회
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
            }
        }

        //----------------------------------------------------------------------------------------------------
        // 초기화
        //----------------------------------------------------------------------------------------------------
        private bool InitControls()
        {
            // A false result here makes Window_Loaded close the window.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false) return false;

            // Registers the searchable columns under alias a, with display labels and operators;
            // the remarks column is added with an extra false flag.
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.NUMBER);
            m_FindSetupWindow.AddA("a.name", "부서명", FindSetupWindow.OperatorType.LIKE);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.LIKE, false);

            // Recent settings are loaded after the columns above have been registered.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;

            // 검색어 및 설정
            txtFind.Text = m_parms.FindText;

            searchLimitBox.Setting(m_cfgForm);
            InitSpread();

            // Non-admins lose the Add and Edit buttons; the shortcut keys and the SHOW_ADDNEW path
            // reach add or edit through these same buttons or an explicit admin check.
            if (!GVar.LoginUser.IsAdminOrOfficeAdmin)
            {
                btnAdd.Visibility = Visibility.Collapsed;
                btnEdit.Visibility = Visibility.Collapsed;
            }

            return true;
        }
        //----------------------------------------------------------------------------------------------------
        // SQL Select 생성하기
        //----------------------------------------------------------------------------------------------------
        private string GetSqlSelect()
        {
            // This is the base query with no WHERE clause; the helper receives the search text and
            // the limit box separately when it builds the refresh.
            string sSelect = "";
            sSelect += "SELECT a.* ";
            sSelect += " FROM ";
            sSelect += " insurance a";

            return sSelect;
        }
        //----------------------------------------------------------------------------------------------------
        // 시트에 Data 읽기
        //----------------------------------------------------------------------------------------------------
        // _isFirstQuery : 처음 조회 유무. 처음조회에서는(클릭 등으로 조회하지 않고,
        //                                폼 로딩 후 바로 조회) 에러메시지를 보여주지 않음.

        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // There is no fixed condition for this table, so an empty string is passed.
            string wFixQuery = string.Empty;
            m_helper.RefreshSheetCommon(GetSqlSelect(), wFixQuery, txtFind.Text, searchLimitBox, _isFirstQuery);
        }
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reloads only the row for the given code instead of re-querying the whole grid.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode);
        }

        //----------------------------------------------------------------------------------------------------
        // 데이터 선택하기
        //----------------------------------------------------------------------------------------------------
        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }
        //----------------------------------------------------------------------------------------------------
        // 데이터 추가하기
        //----------------------------------------------------------------------------------------------------
        private bool DataAdd()
        {
            // Returns true only when the save window reports true, and then refreshes the single
            // row for the new code that the window exposes.
            InsuranceSaveWindow saveWindow = new InsuranceSaveWindow(SaveMode.ADDNEW);   // 수정 윈도우
            saveWindow.Owner = Owner;
            bool? result;   // 추가 결과
            string updateCode;

            result = saveWindow.ShowDialog();
            if (result != true)
            {
                return false;
            }

            updateCode = saveWindow.Code;

            RefreshSheetRow(updateCode, SaveMode.ADDNEW);

            return true;
        }
        //----------------------------------------------------------------------------------------------------
        // 데이터 수정하기
        //----------------------------------------------------------------------------------------------------
        private bool DataEdit(int _rowHandle)
        {

            // A null key means no usable row is focused. The code "0" marks a reserved row that
            // this method refuses to edit.
            string wSel_Code = m_helper.GetRowKey(_rowHandle);

            if (wSel_Code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            if (wSel_Code.Equals("0"))
            {
                MsgBox.ShowInformation("[미지정]은 수정할 수 없습니다.");
                return false;
            }
            // Code preloads the record to edit, and the window is owned by this find window.
            InsuranceSaveWindow saveWindow = new InsuranceSaveWindow(SaveMode.EDIT)
            {
                Owner = this,
                Code = wSel_Code
            };
            bool? result = saveWindow.ShowDialog();

            // Both null and false count as a cancel, so no refresh happens.
            if ((result == null) || (result == false))
            {
                return false;
            }

            RefreshSheetRow(wSel_Code, SaveMode.EDIT);
            return true;
        }

        // 선택된 Row 자료 가져오기
        public DataRow GetResultRow()
        {
            // Meant for callers to read once the window has closed with a selection.
            return m_helper.GetResultRowCommon();
        }

        // 선택된 테이블 가져오기
        public DataTable GetResultTable()
        {
            // Returns the helper's selected table, which may hold more than the single result row.
            return m_helper.SelectedDataTable;
        }
        public string GetResultCallType()
        {
            // Reports how the helper ended the selection, for callers to act on.
            return m_helper.CallType;
        }

        //----------------------------------------------------------------------------------------------------
        // SaveWindow 핸들러
        //----------------------------------------------------------------------------------------------------
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Refreshes the single row for the code that a save window reports.
            RefreshSheetRow(_code, SaveMode.ADDNEW);
        }
        #endregion
    }
}
