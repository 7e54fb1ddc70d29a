/*
 * Moves one or more car categories under a new parent one level up. The left grid lists the
 * siblings of a given category, and the right grid lists candidate parents at the level above.
 * Lv_before (1 or 2) and Code_before must be set before the window loads, because InitSpread and
 * both queries read them. Once the window is rendered and the user is authorised, it triggers the
 * query button to fill both grids. The run button (F2) writes each selected row's before and after
 * codes and levels into a single reusable save row, pushes it through CarCategoryMoveTable, and
 * then does the same for each direct child of the moved category.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ZalneVia;

using MjWpfForms;
using MjWpfControls;

using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.View;

using DevExpress.Xpf.Grid;

namespace Fenvonix
{
    /// <summary>
    /// 차종분류관리(이동) 폼
    /// </summary>
    public partial class CarCategoryMoveWindow : System.Windows.Window
    {
        /// <summary>
        /// CarCategoryMoveTable 테이블을 조작하는 DbObject
        /// </summary>
        CarCategoryMoveTable m_dbObject = null;

        /// <summary>
        /// 쿼리는것 데이터 테이블
        /// </summary>
        DataTable m_dtTable = null;

        /// <summary>
        /// 쿼리는것 데이터 테이블
        /// </summary>
        DataTable m_dtTable_Save = null;

        /// <summary>
        /// 이 폼을 위한 Config 객체
        /// </summary>
        private IConfigManager m_cfgForm = null;
        /// <summary>
        /// 그리드를 위한 Config 객체
        /// </summary>
        private IConfigManager m_cfgGrid = null;
        /// <summary>
        ///차후 비타민지 국가일경우 지정된 대,중,소분류만 조회하기 위해 만들어놓은것.
        /// </summary>
        private bool m_bOfficePCategoryView;

        // ===============================================
        // 내부 멤버 변수들
        /// <summary>
        /// 선택된 이전 차종분류 대,중,소분류 판단 변수
        /// 소분류 = 2
        /// 중분류 = 1
        /// </summary>
        public int Lv_before { get; set; }
        /// <summary>
        /// 선택된 이전 차종분류 대,중,소분류 판단 변수
        /// 중분류 코드 갑
        /// </summary>
        public int Code_before { get; set; }
        // ===============================================
        // 생성자 / 소멸자 / 오버라이딩 함수
        public CarCategoryMoveWindow()
        {
            InitializeComponent();
            // The DbObject, the form config and the grid config are created here, before any event
            // fires. Window_Loaded and InitSpread depend on all three, and the grid config is
            // keyed by the form config's ID, so the form config must be obtained first.
            this.m_dbObject = new CarCategoryMoveTable(GVar.Db);
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());
        }

        // ===============================================
        /// <summary>
        /// 이 창이 막 활성화되려 할 때 발생함.
        /// [주의] 절차 : 윈도우로딩->컨텐츠화면구성(보이기전)->Rendered(보여진 후)->창활성화(fronted)
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //---------------
            // 공통코드
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            //---------------

            // =======================================
            // 스프레드 초기화
            InitSpread();

            // bool.Parse accepts only "True" or "False" (case-insensitive), so any other stored
            // value throws here; a missing key falls back to "False".
            m_bOfficePCategoryView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정차량소분류만검색", "False"));

            // 저장용 데이터의 틀을 잡자.
            string sSql = GetSqlSelect_Save();
            // The query selects from dual, so this yields exactly one row of zeros with the four
            // save columns. Move_ProdCategory and Move_ProdCategory_detail overwrite that same
            // Rows[0] on every save.
            if (m_dtTable_Save != null)
            {
                m_dtTable_Save.Dispose();
            }
            m_dtTable_Save = GVar.Db.GetDataTable(sSql, true);
            // =======================================
        }

        /// <summary>
        /// 그리드 스타일과 컬럼 헤더를 초기화한다.
        /// </summary>
        private void InitSpread()
        {
            // Both grids use multi-select style and share one grid config, and Window_Closing
            // saves both layouts.
            dataGrid_Before.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.MultiSelect, MjDataGrid.CustomSummaryType.None, true, null, false, true);
            dataGrid_After.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.MultiSelect, MjDataGrid.CustomSummaryType.None, true, null, false, true);

            // Level 2 means the moved rows are small categories: the right grid then lists middle
            // categories, and its parent column holds the large category name.
            if (Lv_before == 2)
            {
                dataGrid_Before.Columns["name"].Header = "소분류명";
                dataGrid_After.Columns["name"].Header = "중분류명";
                dataGrid_After.Columns["parent_name"].Header = "대분류명";
                return;
            }

            // Level 1 means middle categories are being moved under large categories (level 0).
            // Those have no parent to show, so the parent column header is blanked. Any other
            // level leaves the headers as they are.
            if (Lv_before == 1)
            {
                dataGrid_Before.Columns["name"].Header = "중분류명";
                dataGrid_After.Columns["name"].Header = "대분류명";
                dataGrid_After.Columns["parent_name"].Header = "";
            }
        }


        /// <summary>
        /// 마지막 메시지를 받을 수 있는 마지막 기회다.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //---------------
            // 공통코드
            if (!(GVar.Auth.CheckAuth("CarCategoryManageWindow", Fenvonix.DbObject.AuthorityType.INPUT, false, true, true)))
            {
                // The check is made against the CarCategoryManageWindow permission with input
                // rights; without it the window closes before any data is queried.
                this.Close();
                return;
            }
            //---------------

            // 조회 버튼을 강제로 누름
            this.btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        // ===============================================
        /// <summary>
        /// 창이 닫히려 할 때 발생함.
        /// (창 종료시 호출)
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //---------------
            // 공통코드
            GMod.WindowClosingCommon(this, m_cfgForm);
            //---------------

            dataGrid_Before.MjSaveLayout();
            dataGrid_After.MjSaveLayout();
        }

        // ===============================================
        /// <summary>
        /// 키 입력시 호출
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts fire only without modifiers: F2 runs the move, F5 re-queries and Escape
            // closes. Marking the event handled keeps the key from reaching the focused control.
            switch (e.Key)
            {
                case Key.F2:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            //---------------
                            //버튼 프레스 애니메이션 대응
                            ControlsUtil.PerformClick(this.btnv);
                            //---------------
                            e.Handled = true;
                        }
                    }
                    break;
                case Key.F5:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            //---------------
                            //버튼 프레스 애니메이션 대응
                            ControlsUtil.PerformClick(this.btnQuery);
                            //---------------
                            e.Handled = true;
                        }
                    }
                    break;
                case Key.Escape:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            //---------------
                            //버튼 프레스 애니메이션 대응
                            ControlsUtil.PerformClick(this.btnClose);
                            //---------------
                            e.Handled = true;
                        }
                    }
                    break;
            }
        }

        // ===============================================
        /// <summary>
        /// 닫기 버튼을 누르면
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 저장 select 문을 반환한다.
        /// </summary>
        /// <returns>select 문</returns>
        private string GetSqlSelect_Save()
        {
            // This returns one row of zero-valued columns, used only as the shape of the save
            // table for CarCategoryMoveTable.UpdateRow.
            return " select 0 as code_before, 0 as lv_before, 0 as code_after, 0 as lv_after from dual";
        }

        /// <summary>
        /// 이동하려는 차종분류 기준 select 문을 반환한다.
        /// </summary>
        /// <returns>select 문</returns>
        private string GetSqlSelect_Before()
        {
            string sSql = string.Empty;

            // The constant false column "type" backs the check box column that CheckEdit_Checked
            // and CheckEdit_Unchecked toggle.
            sSql = " select a.*, false as type from car_category as a ";
            sSql = sSql + " where ";
            sSql = sSql + "  a.parent_code =  ";
            // The subquery is left open on purpose. Search_Before_Grid appends " WHERE code = N)",
            // which completes it as (select parent_code from car_category WHERE code = N), so the
            // grid lists every category that shares the parent of category N, including N itself.
            sSql = sSql + "  (select parent_code from car_category ";

            return sSql;
        }


        /// <summary>
        /// 이동할 차종분류 선택 기준 select 문을 반환한다.
        /// </summary>
        /// <returns>select 문</returns>
        private string GetSqlSelect_After()
        {
            string sSql = string.Empty;


            sSql = " select ";
            sSql = sSql + " a.code,";
            sSql = sSql + " a.parent_code,";
            // A correlated subquery fetches the parent's name for each row. Level 0 rows have no
            // matching parent, so this column comes out null for them.
            sSql = sSql + " (select b.name from car_category b";
            sSql = sSql + " where";
            sSql = sSql + " b.code = a.parent_code) as  parent_name,";
            sSql = sSql + " a.code2,";
            // Names are indented by level for display: level 0 is unchanged, level 1 gets two
            // leading spaces and level 2 gets five. Any other level is shown unindented.
            sSql = sSql + " case lv ";
            sSql = sSql + "   when 0 then a.name ";
            sSql = sSql + "   when 1 then concat('  ',a.name) ";
            sSql = sSql + "   when 2 then concat('     ',a.name) ";
            sSql = sSql + "   else ";
            sSql = sSql + "   a.name ";
            sSql = sSql + " end as name, ";
            sSql = sSql + " a.lv";
            sSql = sSql + " from car_category as a";

            return sSql;
        }
        

        /// <summary>
        /// 조회 버튼 클릭시 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnQuery_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // 이동하려는 차종분류리스트
            Search_Before_Grid();

            // 이동할 차종분류리스트
            Search_After_Grid();

            //---------------
            dataGrid_Before.View.Focus();
            //---------------
        }

        /// <summary>
        /// 이 메서드는 데이터베이스에서 데이터를 검색하고
        /// 스프레드로 정렬한다.
        /// </summary>
        private void Search_Before_Grid()
        {
            // ===============================================
            // 검색 SQL 문 만들기
            // 기본이 되는 SQL문을 얻어온다.
            string sSql = GetSqlSelect_Before();

            string sWhere = string.Empty;
            // The closing parenthesis here completes the subquery opened in GetSqlSelect_Before.
            // For example, Code_before = 57 gives "... (select parent_code from car_category WHERE
            // code = 57)".
            sWhere += string.Format(" code = {0})", Code_before);
            if ((sWhere ?? "") != string.Empty)
            {
                sSql = sSql + " WHERE" + sWhere;
            }

            // Rows are ordered by the first six characters of code2, then by level, then by the
            // sort column cast to a number. An empty sort becomes 999, so a row with sort '' lands
            // after one with sort '5'. The remainder of code2 breaks any ties.
            sSql += " ORDER BY substring(a.code2, 1, 6), lv, CAST(case when a.sort='' then 999 ELSE a.sort END AS UNSIGNED), substring(a.code2, 7, 9) ";

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }
            // The result is held in the shared m_dtTable field, which Search_After_Grid reassigns
            // right after this call.
            m_dtTable = GVar.Db.GetDataTable(sSql);
            // =======================================

            //---------------
            dataGrid_Before.ItemsSource = m_dtTable;
            //---------------
        }


        /// <summary>
        /// 이 메서드는 데이터베이스에서 데이터를 검색하고
        /// 스프레드로 정렬한다.
        /// </summary>
        private void Search_After_Grid()
        {
            // ===============================================
            // 검색 SQL 문 만들기
            // 기본이 되는 SQL문을 얻어온다.
            string sSql = GetSqlSelect_After();

            string sWhere = string.Empty;
            // Only candidate parents one level above the moved rows are listed. For example,
            // Lv_before = 2 gives "a.lv = 1".
            sWhere += string.Format(" a.lv = {0}", Lv_before - 1);
            if ((sWhere ?? "") != string.Empty)
            {
                sSql = sSql + " WHERE" + sWhere;
            }

            // Ordering by code2 keeps each child directly after its parent, matching the indented
            // names.
            sSql += " ORDER BY a.code2 asc";

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }
            m_dtTable = GVar.Db.GetDataTable(sSql);
            // A primary key on code is set on the candidate table.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            // =======================================

            //--------------------------------------
            dataGrid_After.ItemsSource = m_dtTable;
            //--------------------------------------
        }


        /// <summary>
        /// F2 키 입력
        /// 
        /// 실행버튼 클릭시 이벤트 핸들러.
        /// </summary>
        private void btnv_Click(object sender, RoutedEventArgs e)
        {
            // With an empty left grid there is nothing to move, so the handler returns without a
            // message.
            int nTotalItem = dataGrid_Before.VisibleRowCount;

            bool attention = false;



            if (nTotalItem == 0)
            {
                return;
            }
            

            //***********************************   이동되어질 차종분류 선택 유무
            foreach (object pRowView in dataGrid_Before.SelectedItems)
            {
                // The loop only detects whether at least one row is selected; the cast row itself
                // is not used.
                DataRowView drv = (DataRowView)pRowView;
                attention = true;
            }

            if (!attention)
            {
                MessageBox.Show("이동할 부품분류가 선택되지 않았습니다!", "확인");
                return;
            }
            //***********************************   이동되어질 차종분류 선택 유무


            if (dataGrid_After.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("이동될 분류부품을 선택하십시오!");
                return;
            }

            // The target is the focused row of the right grid, not its multi-selection, so every
            // selected row is moved under this single parent.
            DataRowView drv_after = dataGrid_After.GetRow(dataGrid_After.View.FocusedRowHandle) as DataRowView;

            // This guards against a target that is not exactly one level above the moved rows. For
            // example, Lv_before = 2 requires a target with lv 1.
            if (Lv_before - 1 != int.Parse(drv_after.Row["lv"].ToString()))
            {
                MessageBox.Show("선택한 레벨로는 이동할 수 없습니다.");
                return;
            }
            
            // The default answer is No, so pressing Enter on the prompt cancels the move.
            if (MessageBox.Show("현재 선택된 분류를 이동하시겠습니까?"
                , "확인", MessageBoxButton.YesNo, MessageBoxImage.Question
                , MessageBoxResult.No) != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }


            bool bFlag = false;
            // Each selected row is saved as its own update. The loop stops at the first failure,
            // and rows saved before that failure stay saved.
            foreach (DataRowView drv_before in dataGrid_Before.SelectedItems)
            {
                bFlag = Move_ProdCategory(int.Parse(drv_before.Row["code"].ToString()), int.Parse(drv_before.Row["lv"].ToString()),
                    int.Parse(drv_after.Row["code"].ToString()), int.Parse(drv_after.Row["lv"].ToString()));

                if (bFlag == false) { break; }
            }             


            // bFlag reflects only the last attempted move, so any failure reports the combined
            // no-change-or-failed message.
            if (bFlag == false) 
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }


            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            // Re-querying refreshes both grids so they reflect the moved rows.
            btnQuery.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            // When the window is shown with ShowDialog, setting DialogResult closes it and returns
            // true to the caller.
            this.DialogResult = true;
        }

        /// <summary>
        /// 해당 차종분류를 업데이트 한다.
        /// </summary>
        /// <param name="_code_before">이동할 분류 코드</param>
        /// <param name="_lv_before">이동할 분류 레벨</param>
        /// <param name="_code_after">이동될 상위분류 코드</param>
        /// <param name="_lv_after">이동될 상위분류 레벨</param>
        /// <returns>저장 성공 여부</returns>
        private bool Move_ProdCategory(int _code_before, int _lv_before, int _code_after, int _lv_after)
        {
            // The same single row of the save table is reused for every update, and its four
            // columns are replaced through TableBase.ChangedAssign before each DbUpdate.
            DataRow dr = m_dtTable_Save.Rows[0];
            TableBase.ChangedAssign(dr, "code_before", _code_before);
            TableBase.ChangedAssign(dr, "lv_before", _lv_before);
            TableBase.ChangedAssign(dr, "code_after", _code_after);
            TableBase.ChangedAssign(dr, "lv_after", _lv_after);

            // The moved category is saved first; if that fails, its children are not touched.
            if (DbUpdate() == false)
                return false;


            string sSql = string.Empty;
            int i;
            DataTable dt = new DataTable();

            // 차량 select query
            sSql = string.Empty;
            sSql = " select code, lv from car_category ";
            // Only direct children of the moved category are read here. Move_ProdCategory_detail
            // performs no further lookup below them.
            sSql = sSql + " where parent_code = " + _code_before.ToString();

            // DB 가져오기                
            dt = GVar.Db.GetDataTable(sSql);


            if (dt.Rows.Count > 0)
            {
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr_before = dt.Rows[i];
                    // Each child is saved with the moved category as its "after" side. For
                    // example, moving code 57 at level 2 saves each child as (child code, child
                    // lv, 57, 2). Processing stops at the first child that fails.
                    if (Move_ProdCategory_detail(int.Parse(dr_before["code"].ToString()), int.Parse(dr_before["lv"].ToString()),
                        _code_before, _lv_before) == false)
                        return false;
                }
            }


            // A category with no children succeeds as soon as its own update succeeds.
            return true;
        }


        /// <summary>
        /// 해당 하위분류에 대한 정보를 업데이트 한다.
        /// </summary>
        /// <param name="_code_before">하위분류 코드</param>
        /// <param name="_lv_before">하위분류 레벨</param>
        /// <param name="_code_after">상위분류 코드</param>
        /// <param name="_lv_after">상위분류 레벨</param>
        /// <returns>저장 성공 여부</returns>
        private bool Move_ProdCategory_detail(int _code_before, int _lv_before, int _code_after, int _lv_after)
        {
            // This writes the same four save columns as Move_ProdCategory but issues no child
            // query, so exactly one update is made per call.
            DataRow dr = m_dtTable_Save.Rows[0];
            TableBase.ChangedAssign(dr, "code_before", _code_before);
            TableBase.ChangedAssign(dr, "lv_before", _lv_before);
            TableBase.ChangedAssign(dr, "code_after", _code_after);
            TableBase.ChangedAssign(dr, "lv_after", _lv_after);

            if (DbUpdate() == false)
                return false;


            return true;
        }
        
        /// <summary>
        /// DataTable에서 DB로 자료를 저장한다.
        /// 오직 한행만 업데이트 된다.
        /// </summary>
        private bool DbUpdate()
        {
            // Only Rows[0] is sent, so the save table must already hold the values written by the
            // caller.
            return m_dbObject.UpdateRow(m_dtTable_Save.Rows[0], true);
        }

        /// <summary>
        /// 그리드에서 이동차종대분류 선택시 호출
        /// </summary>
        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            // Both check handlers act on the focused row of the left grid, not on the row whose
            // check box raised the event. A negative handle means there is no focused data row.
            if (dataGrid_Before.View.FocusedRowHandle < 0)
            {
                return;
            }
            DataRowView drv = dataGrid_Before.GetRow(dataGrid_Before.View.FocusedRowHandle) as DataRowView;
            if (drv != null)
            {
                // Setting "type" marks the focused row in the left grid's table.
                drv.Row["type"] = true;
            }
        }

        /// <summary>
        /// This mirrors CheckEdit_Checked and clears "type" on the focused row of the left grid.
        /// </summary>
        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            if (dataGrid_Before.View.FocusedRowHandle < 0)
            {
                return;
            }
            DataRowView drv = dataGrid_Before.GetRow(dataGrid_Before.View.FocusedRowHandle) as DataRowView;
            if (drv != null)
            {
                drv.Row["type"] = false;
            }
        }

        private void dataview_Before_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Tab in the left grid moves focus to the right grid. The event is not marked handled,
            // so the key still reaches the grid.
            if (e.Key == Key.Tab)
            {
                dataGrid_After.View.Focus();
            }
        }
    }
}
