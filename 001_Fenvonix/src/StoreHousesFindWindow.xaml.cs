/*
 * Shows the storehouses linked to an office in a grid, lets the user search, add or edit them, and
 * hands the chosen row back through the IFindWindow getters. Most grid, query and selection work
 * is delegated to a FindWindowHelper built in the constructor. On first render the window runs an
 * initial query, and the helper then decides whether to close, select at once, open the add dialog
 * or wait for the user. Add and edit open StoreHouseSaveWindow as a dialog, and on success they
 * reload just the saved row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// FindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class StoreHousesFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// These are caller options. The defaults hide hidden rows, take the office from the login
        /// user and allow adding.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public Params(string _findText = "")
                : base(_findText)
            {
                this.Ocode = 0;
                this.IsAllowAddNew = true;
                this.IsMakeTypeOnlyYn = false;
            }

            public bool IsShowHiddenData { get; set; }          //숨겨진자료 보기여부
            public int Ocode { get; set; }                      //사업장코드
            public bool IsMakeTypeOnlyYn { get; set; }          // 생산이동 상차지인 경우
        }
        Params m_parms;
        FindWindowHelper m_helper;
        FindSetupWindow m_FindSetupWindow;
        StoreHousesTable m_dbObject;

        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;

        //========================================================================
        #region 생성자
        public StoreHousesFindWindow(Object _parms)
        {
            InitializeComponent();
            // A null parameter, or one of another type, falls back to a default Params instead of
            // failing.
            if (_parms == null || !(_parms is Params))
                this.m_parms = new Params();
            else
                this.m_parms = (Params)_parms;

            // The class name keys the form config. The grid config and the find-setup config are
            // keyed off that config's ID, the latter with a _FindSetup suffix.
            string strWindowname = this.GetType().Name;
            this.m_dbObject = new StoreHousesTable(GVar.Db);
            this.m_cfgForm = GMod.GetUserConfig(strWindowname, 1);
            this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());

            this.m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            // The helper is given "a", the same alias that GetSqlSelect gives the storehouses
            // table.
            this.m_helper = new FindWindowHelper(this, dataGrid1, "사업장", m_dbObject, m_FindSetupWindow, m_cfgForm, "a", null);
        }
        #endregion

        #region 윈도우 이벤트
        //========================================================================
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //윈도우뜨기전 공통공가
            if (!GMod.WindowLoadedCommon(this, this.m_cfgForm))
            {
                this.Close();
                return;
            }

            //마지막검색갯수
            searchLimitBox.Setting(m_cfgForm);
            InitSpread();
            
            // Code is searched as an integer field and name with a selectable operator. Both are
            // registered before LoadRecentSetting runs.
            this.m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.INT, true);
            this.m_FindSetupWindow.AddA("a.name", "창고명", FindSetupWindow.OperatorType.OPERATOR, true);
            this.m_FindSetupWindow.LoadRecentSetting();

            this.m_FindSetupWindow.Owner = this;
            // The caller's text pre-fills the search box, and the first query runs later, in
            // Window_ContentRendered.
            txtFind.Text = m_parms.FindText;
        }
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.SQL_ADJUST);

            //작성자
            cmbColDataCreator.ItemsSource = DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = DbObject.EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }
        //--------------------------------------------------------
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //검색
            RefreshSheet(true);

            //공통처리: 자료가 fix된 상태면, 자료를 선택하고 fix되지 않은 상태면 포커스 이동
            switch (this.m_helper.FormShownCommon(m_parms, ""))
            {
                // The helper's verdict comes after the first query has filled the grid. CLOSE ends
                // the window without calling DataSelect.
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    return;

                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    return;

                // The add dialog opens at once. The new row is selected only if it was saved, and
                // the find window closes either way.
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    if (DataAdd())
                        DataSelect();
                    this.Close();
                    return;

                // With the defaults "False" and "0" the search box gets no focus. It gets focus
                // only when the options dialog saved the cursor option as checked with position 0,
                // its single entry.
                default:
                    //기본커서 사용 시 검색창에 포커스 이동
                    if (Boolean.Parse(m_cfgForm.GetValue("기본커서사용여부", "False")) && GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0")) == 0)
                        this.txtFind.Focus();
                    return;
            }
        }
        //--------------------------------------------------------
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //설정창 종료
            this.m_FindSetupWindow.Close();

            //나갈때 하는 공통으로 실행
            GMod.WindowClosingCommon(this, m_cfgForm);

            //컬럼순서 저장
            dataGrid1.MjSaveLayout();
        }
        //--------------------------------------------------------
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // These keys are handled at the window's preview stage, so they work whichever child
            // has focus, but only without modifier keys.
            switch (e.Key)
            {
                case Key.F2:    //입력
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;

                case Key.F3:    //수정
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;

                case Key.F5:    //찾기
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion
        #region 컨트롤 이벤트
        //========================================================================
        //조회
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }
        //신규 자료 추가
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }
        //선택된 자료를 수정한다.
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            DataEdit(dataGrid1.View.FocusedRowHandle);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }
        //--------------------------------------------------------
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // 왼쪽 더블클릭만 허용
            // 가운데 클릭: 확장
            // 오른쪽 클릭: 컨텍스트 메뉴
            if (e.ChangedButton != MouseButton.Left)
                return;

            // A left double-click selects through the Select button, the same path as Enter in the
            // grid.
            ControlsUtil.PerformClick(btnSelect);
        }
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter is marked handled in the preview phase, so the grid does not also act on
                // it before the row is selected.
                e.Handled = true;

                ControlsUtil.PerformClick(btnSelect);
            }
        }
        /// <summary>
        /// 찾기창: Enter:조회
        /// </summary>
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
        #endregion

        #region 선택된 자료
        //========================================================================
        private bool DataSelect()
        {
            // Selection, and the results that the getters below return, all come from m_helper.
            return this.m_helper.DataSelectCommon();
        }
        //- FindWindow를 호출한 window에서 선택한 행을 참조할 수 있도록 리턴
        public DataRow GetResultRow()
        {
            return this.m_helper.GetResultRowCommon();
        }
        public DataTable GetResultTable()
        {
            return this.m_helper.SelectedDataTable;
        }
        public string GetResultCallType()
        {
            return this.m_helper.CallType;
        }
        #endregion

        #region 자료 조회
        //========================================================================
        private string GetSqlSelect()
        {
            //- Select 절
            string strSqlSelect;
            string strSqlWhere = string.Empty;

            // The INNER JOIN lists a storehouse once per office link, so one with no
            // office_x_storehouse row never appears. addr joins the main and detail address with
            // one space, e.g. 'A' and 'B' give 'A B'.
            strSqlSelect = 
                "select a.code, a.name, a.zipcode, CONCAT(a.addr_m,' ', a.addr_d) as addr, a.addr_m, a.addr_d," +
                    " a.telno, a.faxno, a.hpno, a.hidden, a.remarks, a.data_created, a.data_creator, a.data_updated, a.data_updater " +
                    " from storehouses a " +
                    " INNER JOIN office_x_storehouse AS d ON d.scode = a.code ";

            // Only the select and join are returned here. The filter fragments from RefreshSheet
            // each start with AND and refer to the aliases a and d set above.
            return strSqlSelect;
        }
        private void RefreshSheet(bool _isFirstQuery=false)
        {
            //숨겨진 자료 보기
            string WhereYn = string.Empty;
            // Hidden storehouses are excluded unless the caller asked to see them.
            if (this.m_parms.IsShowHiddenData == false)
                WhereYn = WhereYn + " AND a.hidden = 0";

            // 관련된 사업장만 보여주는게 기본
            if(m_parms.Ocode > 0)
            {
                // A positive Ocode from the caller picks the office, and 0 or less falls back to
                // the login user's office. With the defaults the filter reads " AND a.hidden = 0
                // AND d.ocode = " plus the login office code.
                WhereYn = WhereYn + " AND d.ocode = " + m_parms.Ocode;
            }
            else
            {
                WhereYn = WhereYn + " AND d.ocode = " + GVar.LoginUser.OfficeCode;
            }

            // This is read on every query, so a change saved in the options dialog takes effect on
            // the next search.
            bool isCheckSpace = bool.Parse(this.m_cfgForm.GetValue("검색시공백무시", "False"));

            // The helper receives the select, the filter, the search text, the limit box, the
            // first-query flag and the space option.
            m_helper.RefreshSheetCommon(GetSqlSelect(), WhereYn, txtFind.Text, searchLimitBox, _isFirstQuery, "", false, "", "", null, false, isCheckSpace);
        }
        //- Save, Delete 후 해당 자료만 다시 갱신
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            //sql 문 직성
			m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode, "");
        }
        #endregion

        #region 자료 조작
        //========================================================================

        // 자료추가
        private bool DataAdd()
        {
            // The dialog is opened modally with this window as owner. Cancelling returns false and
            // leaves the grid as it is.
            var wnd = new StoreHouseSaveWindow(SaveMode.ADDNEW);
            wnd.Owner = this;
            if (wnd.ShowDialog() != true)
                return false;

            // The code read back from the save window picks the single row to reload.
            string newCode = wnd.Code;
            this.RefreshSheetRow(newCode, SaveMode.ADDNEW);
            return true;
        }

        // 자료편집
        private bool DataEdit(int _rowHandle)
        {
            // The key comes from the focused row. Null means there is nothing to edit, so the user
            // is asked to pick a row.
            var code = m_helper.GetRowKey(_rowHandle);
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            // Edit opens with the existing code, and on success it reloads just that row.
            bool? result = new StoreHouseSaveWindow(SaveMode.EDIT) { Owner = this, Code = code }.ShowDialog();
            if (result != true)
                return false;

            this.RefreshSheetRow(code, SaveMode.EDIT);
            return true;
        }

        #endregion

        #region 오프라인 모드 관련
        //========================================================================
        // 자료 잠금
        private void visibleSetOfOfflineMode()
        {
            btnAdd.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;
        }
        #endregion

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // The options dialog writes into this same m_cfgForm. Only the limit box needs
            // reapplying, since the other options are read from the config where they are used.
            bool? result = new StoreHousesFindOptionWindow(this.m_cfgForm) { Owner = this }.ShowDialog();
            if (result != true)
                return;
            //마지막검색갯수
            this.searchLimitBox.Setting(this.m_cfgForm);
        }
    }
}
