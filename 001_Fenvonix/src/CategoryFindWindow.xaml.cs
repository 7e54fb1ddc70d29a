/*
 * Runs a lookup dialog that searches product categories and returns one or several chosen rows to
 * its caller. The constructor builds a FindWindowHelper around the grid, the category table
 * object, the search setup window and the form config. That helper runs the queries, handles
 * single selection and holds the result table that GetResultTable and GetResultRow return. In
 * multi-select mode, SetCategoryList stores the selected codes in m_sCategoryList before each new
 * query, so picks from earlier searches survive, and DataSelect merges them with the current grid
 * selection. The IsSelectAllLevel flag switches the SQL to a derived table with per-level name
 * columns and changes which grid columns are shown.
 */
using Fenvonix.Modules;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace Fenvonix
{
    public partial class CategoryFindWindow : System.Windows.Window, BaseClasses.IFindWindow
    {

        #region 고유 클래스

        /// <summary>
        /// Options handed to the constructor. Any other argument type is ignored and defaults are
        /// used instead.
        /// </summary>
        public class Params : BaseClasses.FindWindowParamsBase
        {
            // 비활성된 내용 보여주기 여부
            public bool IsShowHiddenData { get; set; }
            /// <summary>
            /// When true, categories of every level are listed with their level-1, level-2 and
            /// level-3 names. When false, RefreshSheet limits the query to rows with lv = 2.
            /// </summary>
            public bool IsSelectAllLevel { get; set; }
            public Params(string _findText = "") : base(_findText)
            {
                // Adding new entries is switched off for this window, whatever the base class
                // sets.
                this.IsAllowAddNew = false;
                this.IsSelectAllLevel = false;
            }
        }

        #endregion

        #region 멤버 변수
        private Params m_parms = null;
        private BaseClasses.FindWindowHelper m_helper;
        private FindSetupWindow m_FindSetupWindow = null;

        private DbObject.ProductCategoryTable m_dbObject = null;

        // 폼 스타일 다루는 클래스
        private IConfigManager m_cfgForm = null;
        // 데이터 그리드 스타일 다루는 클래스
        private IConfigManager m_cfgGrid = null;

        /// <summary>
        /// 카테고리 리스트
        /// </summary>
        private List<string> m_sCategoryList;
        #endregion
        #region 생성자
        public CategoryFindWindow(object _parms)
        {
            InitializeComponent();

            // A null or wrongly typed argument does not throw. A default Params is used, which
            // allows no add-new and lists level-2 rows only.
            if (_parms == null || !(_parms is CategoryFindWindow.Params))
            {
                m_parms = new CategoryFindWindow.Params(); ;
            }
            else
            {
                m_parms = (CategoryFindWindow.Params)_parms;
            }

            string sMyWindowName = this.GetType().Name;

            m_dbObject = new DbObject.ProductCategoryTable(GVar.Db);

            // The config key is the class name, so every instance shares one saved form setting.
            // The grid config and the search setup config take their keys from this config's ID,
            // the latter with "_FindSetup" appended.
            m_cfgForm = GMod.GetUserConfig(sMyWindowName, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            // The alias "a" matches the "AS a" alias in GetSqlSelect and the a.code and a.name
            // fields registered on the search setup window.
            m_helper = new BaseClasses.FindWindowHelper(this, this.dataGrid_mftm, "소분류", m_dbObject, m_FindSetupWindow, m_cfgForm, "a");

        }
        #endregion
        #region 폼 이벤트
        //--------------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 폼 로드 공통 함수
            if (!GMod.WindowLoadedCommon(this, this.m_cfgForm))
            {
                // If the common load step fails, the window closes before the grid or the search
                // fields are set up.
                this.Close();
                return;
            }

            this.btnAdd.Visibility = Visibility.Collapsed;
            this.btnEdit.Visibility = Visibility.Collapsed;

            this.searchLimitBox.Setting(m_cfgForm);

            InitSpread();

            // Search fields are registered before LoadRecentSetting so the restored settings have
            // fields to apply to. The level-1 and level-2 name fields exist only in the derived
            // query, so they are added only when IsSelectAllLevel is set.
            this.m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.Statement, true);
            this.m_FindSetupWindow.AddA("a.name", "소분류명", FindSetupWindow.OperatorType.Text, true);
            if (this.m_parms.IsSelectAllLevel)
            {
                this.m_FindSetupWindow.AddA("a.name_lv1", "대분류명", FindSetupWindow.OperatorType.Text, true);
                this.m_FindSetupWindow.AddA("a.name_lv2", "중분류명", FindSetupWindow.OperatorType.Text, true);
            }

            m_FindSetupWindow.LoadRecentSetting();

            // 검색셋팅창 오너 설정
            this.m_FindSetupWindow.Owner = this;

            // 찾는 문자 셋팅
            this.txtFind.Text = m_parms.FindText;
        }

        /// <summary>
        /// 스프레드 초기화
        /// </summary>
        private void InitSpread()
        {
            this.dataGrid_mftm.SetMjStyle(m_cfgGrid, this);

            // m_sCategoryList is created only in multi-select mode. SetCategoryList, the count
            // label handlers and DataSelect treat a null list as single-select mode.
            if (this.m_parms.IsAllowMultiSelect)
            {
                this.m_sCategoryList = new List<string>();
            }
            else
            {
                this.m_helper.InitOneSelectGrid();
                this.dpSelect.Visibility = Visibility.Collapsed;
            }
            // In level-2-only mode the plain name column is shown. With all levels, name_lv3 takes
            // its place, and name_lv1 and name_lv2 keep whatever visibility the grid layout gives
            // them.
            if(!this.m_parms.IsSelectAllLevel)
            {
                this.dataGrid_mftm.Columns["name_lv1"].Visible = false;
                this.dataGrid_mftm.Columns["name_lv2"].Visible = false;
                this.dataGrid_mftm.Columns["name_lv3"].Visible = false;
                this.dataGrid_mftm.Columns["name"].Visible = true;
            }
            else
            {
                this.dataGrid_mftm.Columns["name_lv3"].Visible = true;
                this.dataGrid_mftm.Columns["name"].Visible = false;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 폼이 보여진후 조회
            this.RefreshSheet(true);
            
            // The first query has already run at this point, so a SELECTED result from the helper
            // picks from loaded rows. For SHOW_ADDNEW, DataAdd here returns true, so the window
            // selects and then closes.
            switch (m_helper.FormShownCommon(this.m_parms))
            {
                case BaseClasses.FindWindowHelper.FindResult.CLOSE:   // 창 닫기
                    this.Close();
                    break;
                case BaseClasses.FindWindowHelper.FindResult.SELECTED:    // 단일선택
                    this.DataSelect();
                    break;
                case BaseClasses.FindWindowHelper.FindResult.SHOW_ADDNEW:     // 추가
                    if (this.DataAdd()) this.DataSelect();
                    this.Close();
                    break;
                case BaseClasses.FindWindowHelper.FindResult.SHOW_DIALOG:     // 창 계속 보여주고 있음
                    break;
            }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The search setup window belongs to this window and is closed with it. The grid
            // layout is saved after the common closing step.
            this.m_FindSetupWindow.Close();

            // 폼 클로징 공통 함수
            GMod.WindowClosingCommon(this, this.m_cfgForm);

            // 그리드 레이아웃 설정 저장
            this.dataGrid_mftm.MjSaveLayout();
        }
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.F2:
                    // Each function key acts only when no modifier is held. The key is marked
                    // handled so it goes no further.
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        this.btnAdd.PerformClick();
                        e.Handled = true;
                    }
                    break;
                case System.Windows.Input.Key.F3:
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        this.btnEdit.PerformClick();
                        e.Handled = true;
                    }
                    break;
                case System.Windows.Input.Key.F5:
                    if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None)
                    {
                        this.btnQuery.PerformClick();
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion
        #region 각종 버튼 이벤트
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // The current grid selection is stored before the rows are replaced. RefreshSheet
            // calls SetCategoryList again, and its IndexOf check keeps duplicates out.
            SetCategoryList();
            this.RefreshSheet();
        }
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            this.DataSelect();
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            this.DataAdd();
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            this.DataEdit(this.dataGrid_mftm.View.FocusedRowHandle);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            this.m_FindSetupWindow.ShowDialog(this.btnFindSetup);
        }
        #endregion
        #region 각종 컨트롤 이벤트
        private void dataview_mftm_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects a row.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left) return;

            this.btnSelect.PerformClick();
        }
        private void dataGrid_mftm_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Enter in the grid selects the row. The key is marked handled so the grid does
                // not process it as well.
                e.Handled = true;
                this.btnSelect.PerformClick();
            }
        }
        private void txtFind_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.btnQuery.PerformClick();
                e.Handled = true;
            }
        }
        #endregion
        #region 조회 관련 공통 함수
        private bool DataSelect()
        {
            // Single-select mode hands the whole job to the helper.
            if (!this.m_parms.IsAllowMultiSelect) return this.m_helper.DataSelectCommon();

            // If nothing is selected and nothing is remembered, the focused row is selected. If no
            // row has focus (handle below 0), the user is told and false is returned.
            if (this.dataGrid_mftm.SelectedItems.Count == 0 && this.m_sCategoryList.Count == 0)
            {
                if (this.dataGrid_mftm.View.FocusedRowHandle < 0)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }
                this.dataGrid_mftm.SelectItem(this.dataGrid_mftm.View.FocusedRowHandle);
            }

            // Clone copies only the schema, so the result table starts with the grid's columns and
            // no rows.
            this.m_helper.SelectedDataTable = this.m_helper.m_dtTable.Clone();

            string sKey;

            foreach (DataRowView drv in this.dataGrid_mftm.SelectedItems)
            {
                // Each selected grid row is looked up again in the helper's table by KeyField
                // through Rows.Find, which needs that table to have a primary key.
                sKey = drv.Row[m_dbObject.KeyField].ToString();
                this.m_helper.SelectedDataTable.ImportRow(
                    this.m_helper.m_dtTable.Rows.Find(sKey));
            }
            if (this.m_sCategoryList != null)
            {
                if (this.m_sCategoryList.Count > 0)
                {
                    string sql = GetSqlSelect();
                    string sCategoryList = string.Empty;
                    // Remembered codes that do not parse as long are dropped, so only numeric
                    // codes reach the IN list. For example, codes "12", "x" and "34" produce
                    // "a.code in (12,34)".
                    foreach (string item in this.m_sCategoryList)
                    {
                        long lCode;
                        if (!long.TryParse(item, out lCode)) continue;
                        if (sCategoryList != "") sCategoryList += ",";
                        sCategoryList += item;
                    }
                    if (sCategoryList != "")
                    {
                        sql += string.Format(" WHERE a.code in ({0})", sCategoryList);

                        // The remembered rows are fetched by a separate query because rows from
                        // earlier searches may no longer be in the grid.
                        System.Data.DataTable tbl = GVar.Db.GetDataTable(sql);
                        foreach (DataRow row in tbl.Rows)
                        {
                            this.m_helper.SelectedDataTable.ImportRow(row);
                        }
                    }
                }
            }

            // DialogResult is set to true before Close, which tells the caller to read
            // GetResultTable.
            this.DialogResult = true;
            this.Close();

            return true;
        }

        public DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }
        public DataTable GetResultTable()
        {
            return this.m_helper.SelectedDataTable;
        }
        public string GetResultCallType()
        {
            return this.m_helper.CallType;
        }
        private string GetSqlSelect()
        {
            string sSql = string.Empty ;
            // The derived table spreads names over three levels. An lv 0 row gives name_lv1 =
            // name. An lv 1 row gives cate1_name and name. An lv 2 row gives cate1_name,
            // cate2_name and name. code2_sub keeps the first 3 characters of code2 at lv 0, the
            // first 6 at lv 1 and all of it at lv 2. Wrapping the query as "a" lets filters refer
            // to the computed columns, for example a.name_lv1.
            if (this.m_parms.IsSelectAllLevel)
            {
                // 카테고리는 디비에서 코드와 이름이 카테고리 단위로 합쳐져 있다.
                sSql = "SELECT * FROM ("; ;
                sSql += " SELECT ";
                sSql += " CASE lv ";
                sSql += " WHEN 0 then name ";
                sSql += " ELSE cate1_name ";
                sSql += " END AS name_lv1, ";
                sSql += " CASE lv ";
                sSql += " WHEN 0 THEN '' ";
                sSql += " WHEN 1 THEN name ";
                sSql += " WHEN 2 THEN cate2_name ";
                sSql += " END AS name_lv2, ";
                sSql += " CASE lv ";
                sSql += " WHEN 2 THEN name ";
                sSql += " ELSE '' ";
                sSql += " END AS name_lv3, code, code2, name,";
                sSql += " CASE lv ";
                sSql += " WHEN 0 THEN left(code2,3) ";
                sSql += " WHEN 1 THEN left(code2,6) ";
                sSql += " ELSE code2 ";
                sSql += " END AS code2_sub , lv ";
                sSql += " FROM product_category ) AS a ";

            }
            else
            {
                sSql = "SELECT * FROM product_category AS a";
            }
            return sSql;
        }
        /// <summary>
        /// 조회
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            SetCategoryList();

            string sAndCondition = string.Empty;
            // The extra condition applies only in level-2-only mode. With all levels, no level
            // filter is added.
            if (!m_parms.IsSelectAllLevel)
            {
                // IsSelectAllLevel = false이면 소분류인것만 보여준다.
                sAndCondition = " AND lv = 2 ";
            }

            // The base SELECT, the level condition, the filter text, the limit box and the
            // remembered codes all go to the helper, which builds and runs the final query.
            this.m_helper.RefreshSheetCommon(GetSqlSelect(), sAndCondition, this.txtFind.Text, this.searchLimitBox, _isFirstQuery, "code2", false, string.Empty, "a.code", m_sCategoryList, false);
        }
        /// <summary>
        /// 스프레드 한 행 리프레쉬
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_savemode"></param>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // The same base SELECT is used for a single row, so a refreshed row has the same
            // columns as the grid.
            string sSql = GetSqlSelect();

            this.m_helper.RefreshSheetRowCommon(sSql, _code, _savemode);
        }
        #endregion
        #region 기타 이벤트
        /// <summary>
        /// 추가하기
        /// </summary>
        private bool DataAdd()
        {
            return true;
        }

        /// <summary>
        /// 수정하기
        /// </summary>
        /// <param name="_rowHandle">row 선택후 > 행수정버튼 클릭시 지정한 row의 행번호, 행추가후 수정버튼 클릭시 -1이 넘어온다.</param>
        private bool DataEdit(int _rowHandle)
        {
            return true;
        }

        private void visibleSetOfOfflineMode()
        {
            this.btnAdd.Visibility = Visibility.Collapsed;
            this.btnEdit.Visibility = Visibility.Collapsed;
        }

        #endregion

        private void dataGrid_mftm_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.m_sCategoryList == null) return;

            // The label shows the count of remembered codes plus the count of rows currently
            // selected in the grid.
            lblSelectCount.Content = (m_sCategoryList.Count + dataGrid_mftm.SelectedItems.Count).ToString();
        }
        private void SetCategoryList()
        {
            // In single-select mode there is no list, so nothing is remembered.
            if (this.m_sCategoryList == null ) return;
            foreach (DataRowView drv in this.dataGrid_mftm.SelectedItems)
            {
                // Codes are compared as strings, so each code is stored once.
                if (this.m_sCategoryList.IndexOf(drv.Row["code"].ToString()) < 0)
                    this.m_sCategoryList.Add(drv.Row["code"].ToString());
            }
        }    

        private void dataview_mftm_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            if (this.m_sCategoryList == null) return;
            // The label is refreshed here only when ControllerRow is negative, meaning the change
            // is not tied to one row. Clicks on single rows update the label in MouseLeftButtonUp.
            if (e.ControllerRow < 0)
            {
                lblSelectCount.Content = (m_sCategoryList.Count + dataGrid_mftm.SelectedItems.Count).ToString();
            }
        }
    }
}
