/*
 * A lookup dialog for department records that builds a SELECT over the depart table, adds
 * hidden-row and office filters, and passes querying, selection and single-row refresh to a
 * FindWindowHelper, which shares the grid and a FindSetupWindow of search fields. The constructor
 * wires up the configs, table object and helper. Window_Loaded registers the search fields, styles
 * the grid and hides the add and edit buttons from non-admins. Window_ContentRendered runs the
 * first query and then acts on the helper's FormShownCommon result. Adding or editing opens
 * DepartSaveWindow modally and refreshes only the saved row, and callers read the outcome through
 * the IFindWindow methods.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using System.Linq;

namespace Fenvonix
{
    /// <summary>
    /// Interaction logic for DepartFindWindow.xaml
    /// </summary>
    public partial class DepartFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Caller options: hidden rows are excluded by default, and an Ocode of 0 means the login
        /// user's office is used.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public Params(string _findText = "") :
                base(_findText)
            {
                this.IsShowHiddenData = false;
                this.Ocode = 0;
            }

            public bool IsShowHiddenData { get; set; }

            /// <summary>
            /// When greater than 0, this office code replaces the login user's office in the query
            /// filter and in the add and edit windows; 0 or a negative value falls back to the
            /// login office.
            /// </summary>
            public int Ocode { get; set; }
        }

        private Params m_parms;
        private FindWindowHelper m_helper;
        private FindSetupWindow m_FindSetupWindow;

        private DepartTable m_dbObject;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        public DepartFindWindow(object _parms)
        {
            InitializeComponent();

            // A null argument or any object that is not a Params gets the defaults, so a wrong
            // argument type does not throw here.
            if (_parms == null || _parms is Params == false)
                m_parms = new Params();
            else
                m_parms = (Params)_parms;


            string windowName = this.GetType().Name;
            m_dbObject = new DepartTable(GVar.Db);
            // The form config is keyed by this class's name, the grid config by the form config's
            // ID, and the search-setup config by that ID plus "_FindSetup".
            m_cfgForm = GMod.GetUserConfig(windowName, (int)MjConfig.MjConfigType.CONFIG);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, 
                GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", (int)MjConfig.MjConfigType.CONFIG));

            // The alias "a" passed here must match the table alias in GetSqlSelect and the "a.*"
            // field names registered in InitControls.
            m_helper = new FindWindowHelper(this, this.dataGrid1,
                "부서", m_dbObject, m_FindSetupWindow,
                m_cfgForm, "a", null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before any query runs.
            if (InitControls() == false)
            {
                this.Close();
            }
        }

        private void InitSpread()
        {
            MjWpfControls.MjDataGrid.CustomSummaryType summaryType = MjWpfControls.MjDataGrid.CustomSummaryType.None;

            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Single, summaryType,
                true, null, false, true);
        }

        // 해당 윈도우의 모든 컨트롤이 실제로 로드된 후에 발생한다.
        //  Interactivity 코드에 의해 Window_ContentRendered 이벤트보다 DevEx.의 RowConstructor_Loaded 이벤트가 먼저 호출된다.
        //  그래서 RefreshSheet 메서드를 호출하기 전에...UserConfig 관련 Spread 작업을 먼저 처리해야 한다.
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs with _isFirstQuery set to true, before FormShownCommon decides
            // how the window goes on.
            RefreshSheet(true);

            switch (m_helper.FormShownCommon(m_parms))
            {
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    break;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    break;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    // Only admin or office-admin users may add; a successful add selects the new
                    // row. The window closes whatever happens in this case, even when no add was
                    // attempted.
                    if (GVar.LoginUser.IsAdminOrOfficeAdmin && DataAdd())
                        DataSelect();

                    this.Close();
                    break;

                case FindWindowHelper.FindResult.SHOW_DIALOG:
                    // SHOW_DIALOG keeps the window open for the user to search and pick.
                    break;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The search-setup window, owned by this one, is closed explicitly, and the grid
            // layout is saved after the common closing step.
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon(this, m_cfgForm);

            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // F2 adds, F3 edits and F5 queries, each only with no modifier keys held, by
                    // clicking the matching button so the same handler runs.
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
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
            }
        }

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

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects the row.
            if (e.ChangedButton != MouseButton.Left)
                return;

            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter in the grid selects the focused row and is marked handled so it is not
                    // processed further.
                    ControlsUtil.PerformClick(btnSelect);
                    e.Handled = true;
                    break;
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private bool InitControls()
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
                return false;

            //---------------------------------
            // 검색 필드 정보 설정
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.EQUAL, true);
            // The code field is matched exactly and the name field uses the ALL operator; remarks
            // uses the AddA defaults. Recent settings are loaded only after every field is
            // registered.
            m_FindSetupWindow.AddA("a.name", "부서명", FindSetupWindow.OperatorType.ALL, true);
            m_FindSetupWindow.AddA("a.remarks", "비고");

            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;


            txtFind.Text = m_parms.FindText;
            searchLimitBox.Setting(m_cfgForm);

            this.InitSpread();

            // 추가 및 수정버튼 권한 체크
            if (GVar.LoginUser.IsAdminOrOfficeAdmin == false)
            {
                // Non-admin users lose the add and edit buttons; F2 and F3 still send a click to
                // these collapsed buttons.
                this.btnAdd.Visibility = Visibility.Collapsed;
                this.btnEdit.Visibility = Visibility.Collapsed;
            }

            return true;
        }
 

        private string GetSqlSelect()
        {
            // The alias "a" is required by every filter fragment built in RefreshSheet.
            return "SELECT a.* " +
                    " FROM " + " depart a";
        }

        /// <summary>
        /// 목록 가져오기.
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // Each fragment begins with " AND ", so the string is a chain of extra conditions for
            // RefreshSheetCommon; with default params and login office 3 it becomes " AND a.hidden
            // = 0 AND a.ocode = 3".
            string sqlWhere = string.Empty;

            if (m_parms.IsShowHiddenData == false)
                sqlWhere += " AND a.hidden = 0";

            if (m_parms.Ocode > 0)
                sqlWhere += " AND a.ocode = " + m_parms.Ocode.ToString();
            else
                sqlWhere += " AND a.ocode = " + GVar.LoginUser.OfficeCode.ToString();

            m_helper.RefreshSheetCommon(GetSqlSelect(), sqlWhere, txtFind.Text,
                this.searchLimitBox, _isFirstQuery);
        }

        /// <summary>
        /// 리스트 중에 하나의 열 Refresh.
        /// </summary>
        /// <param name="_code">수정할 코드</param>
        /// <param name="_savemode">데이타 수정 타입(추가 or 수정)</param>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Re-fetches the single row for this code with the same SELECT, so the grid shows the
            // saved values without a full reload.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode);
        }


        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        private bool DataAdd()
        {
            // Same office choice as RefreshSheet: Ocode when it is positive, otherwise the login
            // office.
            int sOCode = 0;

            if (m_parms.Ocode > 0)
                sOCode = m_parms.Ocode;
            else
                sOCode = GVar.LoginUser.OfficeCode;

            DepartSaveWindow winDepartSave = new DepartSaveWindow(SaveMode.ADDNEW, m_dbObject.TableName, sOCode);
            // The add window's owner is this window's owner, not this window. CallerHandler lets
            // the save window report saved codes through SaveWindowHandler.
            winDepartSave.Owner = this.Owner;
            winDepartSave.CallerHandler = new SaveWindowDelegate(this.SaveWindowHandler);

            if (winDepartSave.ShowDialog() != true)
                return false;

            // The code assigned by the save window identifies the new row to pull into the grid.
            string saveKey = winDepartSave.Code;
            RefreshSheetRow(saveKey, SaveMode.ADDNEW);

            return true;
        }

        private bool DataEdit(int _rowHandle)
        {
            // A null key means no row is focused.
            string sCode = m_helper.GetRowKey(_rowHandle);

            if (sCode == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            // Code "0" is the unassigned entry, which cannot be edited.
            if (sCode.Equals("0"))
            {
                MsgBox.ShowInformation("[미지정]은 수정할 수 없습니다.");
                return false;
            }

            int sOCode = 0;

            if (m_parms.Ocode > 0)
                sOCode = m_parms.Ocode;
            else
                sOCode = GVar.LoginUser.OfficeCode;

            // Presetting Code opens the save window on the existing record; no CallerHandler is
            // set for edits.
            DepartSaveWindow winSaveWindow = new DepartSaveWindow(SaveMode.EDIT, m_dbObject.TableName, sOCode){Owner = this, Code = sCode};
             
            if (winSaveWindow.ShowDialog() != true)
                return false;

            // The row is refreshed only when the dialog returns true, i.e. the edit was confirmed.
            RefreshSheetRow(sCode, SaveMode.EDIT);
            return true;
        }


        //--화면외부에서 호출했을때 리턴값 얻어가는 함수들....for Interface IFindWindow-----
        public DataRow GetResultRow()
        {
            // These three methods expose the helper's results to the code that opened this window.
            return m_helper.GetResultRowCommon();
        }

        public DataTable GetResultTable()
        {
            return m_helper.SelectedDataTable;
        }

        public string GetResultCallType()
        {
            return m_helper.CallType;
        }
        //--화면외부에서 호출했을때 리턴값 얻어가는 함수들....for Interface IFindWindow-----

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Refreshes the reported code's row through the ADDNEW path, whatever save mode is
            // passed in.
            this.RefreshSheetRow(_code, SaveMode.ADDNEW);
        }
    }
}
