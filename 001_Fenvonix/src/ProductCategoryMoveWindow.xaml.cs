/*
 * Moves product categories from one parent to another and lists the moved category's siblings next
 * to the possible new parents. The caller sets Lv_before and Code_before before the window loads.
 * Loaded styles both grids and reads a one-row parameter table, and ContentRendered checks
 * permission and runs the query. The move button sends each selected row through
 * Move_ProdCategory, which fills that shared parameter row and writes it through the table object
 * once for the category and once for each of its direct children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;

using MjWpfControls;
using MjWpfForms;

using ZalneVia;

using DevExpress.Xpf.Grid;

using Fenvonix.Modules;
using Fenvonix.DbObject;

namespace Fenvonix
{
    public partial class ProductCategoryMoveWindow : Window
    {

        #region 칼럼 정의
        /// <summary>
        /// Table object whose UpdateRow writes the shared parameter row to the database.
        /// </summary>
        private Fenvonix.DbObject.ProductCategoryMoveTable m_dbObject = null;

        /// <summary>
        /// Holds whichever table was loaded last; both searches dispose and reuse it, so after a
        /// query it is the After grid's table.
        /// </summary>
        private DataTable m_dtTable = null;

        /// <summary>
        /// Single-row parameter table with code_before, lv_before, code_after and lv_after, all
        /// zero when loaded. Every move overwrites row 0 of it.
        /// </summary>
        private DataTable m_dtTable_Save = null;

        #endregion

        #region Configuration
        /// <summary>
        /// The grid configuration is looked up by the form configuration's ID, so the form
        /// configuration must be read first.
        /// </summary>
        private IConfigManager m_cfgForm = null;
        private IConfigManager m_cfgGrid = null;
        #endregion Configuration

        #region 속성 선언
        /// <summary>
        /// Level of the categories being moved. InitSpread reads it on Loaded and the query reads
        /// it later, so it must be set before the window is shown.
        /// </summary>
        private int _lv_before;
        // lv_before 값 변경은 변경사건전달 없음
        public int Lv_before { get { return this._lv_before; } set { this._lv_before = value; } }

        /// <summary>
        /// Code of a category whose parent_code selects the rows in the Before grid; the query
        /// lists that category together with its siblings.
        /// </summary>
        private int _code_before;
        // code_before 값 변경은 변경사건전달 없음
        public int Code_before { get { return this._code_before; } set { this._code_before = value; } }


        #endregion 속성 선언

        #region 1. Initialize

        // 1-1. 생성자
        public ProductCategoryMoveWindow()
        {
            InitializeComponent();

            // 객체 생성
            this.m_dbObject = new Fenvonix.DbObject.ProductCategoryMoveTable(GVar.Db);

            #region Configuration 초기화
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            #endregion Configuration 초기화

        }

        // 1-2. 윈도우 로딩 초기화
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //  WindowController가 설정되지 않은 경우, 종료
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                // The common loaded check failed, so the window closes before the grids or the
                // parameter table are set up.
                this.Close();
                return;
            }

            // 스프레드 초기화
            this.InitSpread();

            // The select reads no table, so the result is exactly one row. Move_ProdCategory
            // relies on Rows[0] existing.
            string sqlSelect = this.GetSqlSelect_Save();
            if (this.m_dtTable_Save != null)
                this.m_dtTable_Save.Dispose();

            this.m_dtTable_Save = GVar.Db.GetDataTable(sqlSelect, true, false);
        }

        // 1-3. 스프레드 초기화
        private void InitSpread()
        {
            //MjStyle 설정하기
            this.dataGrid_Before.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.BasicSearch);
            this.dataGrid_After.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.BasicSearch);

            

            // Level 2 moves 소분류 under a 중분류 and level 1 moves 중분류 under a 대분류. Any other value
            // leaves the grid headers as they are.
            if (this.Lv_before == 2)
            {
                this.dataGrid_Before.Columns["name"].Header = "소분류명";
                this.dataGrid_After.Columns["name"].Header = "중분류명";
                this.dataGrid_After.Columns["parent_name"].Header = "대분류명";
            }
            else if (this.Lv_before == 1)
            {
                this.dataGrid_Before.Columns["name"].Header = "중분류명";
                this.dataGrid_After.Columns["name"].Header = "대분류명";
                // Level 0 targets have no parent, so parent_name stays null and its header is
                // blanked.
                this.dataGrid_After.Columns["parent_name"].Header = "";
            }
            
        }

        #endregion 1. Initialize

        #region 2. Form Event

        // 2-4. 조회조건 초기화용 Shown이벤트
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Form Control 권한 획득
            if (!GVar.Auth.CheckAuth("ProductCategoryManageWindow", AuthorityType.INPUT, false, true, true))
            {
                // Without INPUT rights on the category manage form, the window closes before any
                // data is loaded.
                this.Close();
                return;
            }

            // 조회 버튼 클릭
            this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        // 2-5. 윈도우 Close 이벤트
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 윈도우 공통 종료 함수 호출
            GMod.WindowClosingCommon(this, m_cfgForm);

            // Both grid layouts are saved on every close, including the early closes in the load
            // and permission checks.
            this.dataGrid_Before.MjSaveLayout();
            this.dataGrid_After.MjSaveLayout();   
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts only act without modifier keys: F2 moves, F5 queries and Escape closes,
            // each by clicking the matching button.
            if (e.Key == Key.F2 && (Keyboard.Modifiers == ModifierKeys.None))
            {
                ControlsUtil.PerformClick(this.btnv);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.F5 && (Keyboard.Modifiers == ModifierKeys.None))
            {
                ControlsUtil.PerformClick(this.btnQuery);
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Escape)
            {
                if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    ControlsUtil.PerformClick(this.btnClose);
                    e.Handled = true;
                    return;
                }
            }

        }

        #endregion 2.2 Form Event
        #region 버튼 Event
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // 창 닫기
            this.Close();
        }

        // 3-1-1. Sql문 작성 - 표출
        private string GetSqlSelect_Save()
        {
            string sqlSelect = string.Empty;

            // Selecting from dual with no table returns one row whose four columns are the
            // parameter row's schema.
            sqlSelect = " select 0 as code_before, 0 as lv_before, 0 as code_after, 0 as lv_after from dual";

            return sqlSelect;
        }

        private string GetSqlSelect_Before()
        {
            string sqlSelect = string.Empty;

            // The subquery's parenthesis is left open here. Search_Before_Grid appends the code
            // condition and the closing parenthesis, so this string is only valid after that step.
            // The constant type column feeds the row check boxes.
            sqlSelect = " select a.*, false as type from product_category as a " +
                        " where " +
                        "  a.parent_code =  " +
                        "  (select parent_code from product_category ";

            return sqlSelect;
        }

        private string GetSqlSelect_After()
        {
            string sqlSelect = string.Empty;

            // Reads the candidate parents with their parent's name. It indents each name by level,
            // two spaces for lv 1 and five for lv 2, so the tree shape shows in one column.
            sqlSelect = " select " +
                        " a.code," +
                        " a.parent_code," +
                        " (select b.name from product_category b"+
                        " where" +
                        " b.code = a.parent_code) as  parent_name,"+
                        " a.code2," +
                        " case lv " +
                        " when 0 then a.name " +
                        " when 1 then concat('  ',a.name) " +
                        " when 2 then concat('     ',a.name) " +
                        " else " +
                        " a.name " +
                        " end as name, " +
                        " a.lv" +
                        " from product_category as a";

            return sqlSelect;
        }
        #endregion

        #region Query
        // 4-1-1. 조회버튼 클릭시, WHERE문 구성
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {

            // Runs Before first and After second; each disposes the shared table before loading
            // its own.
            this.Search_Before_Grid();
            this.Search_After_Grid();

            this.dataGrid_Before.View.Focus();
        }

        private void Search_Before_Grid()
        {
            // The where text supplies `code = X)`, which closes the subquery. With Code_before 15
            // the filter becomes parent_code = (select parent_code from product_category WHERE
            // code = 15).
            string sqlSelect = this.GetSqlSelect_Before();

            string sqlWhere = string.Empty;

            // 부품분류
            sqlWhere += string.Format(" code = {0})", this.Code_before);

            //////////
            if (sqlWhere != string.Empty)
                sqlSelect += " WHERE" + sqlWhere;

            // Sorts by the first six characters of code2, then by level, then by sort with empty
            // values read as 999 so they come last, then by the rest of code2. For example, sort
            // '3' orders before an empty sort.
            sqlSelect += " ORDER BY" +
                        " substring(a.code2, 1, 6)," +
                        " lv," +
                        " CAST(case when a.sort='' then 999 ELSE a.sort end AS unsigned)," +
                        " substring(a.code2, 7, 9) ";


            // DB의 Record를 Filtering하여 보여준다
            if (this.m_dtTable != null)
                this.m_dtTable.Dispose();

            // The Before grid binds directly to this table, so the check box handlers write into
            // it.
            this.m_dtTable = GVar.Db.GetDataTable(sqlSelect, true, false);

            this.dataGrid_Before.ItemsSource = this.m_dtTable;
        }

        private void Search_After_Grid()
        {
            string sqlSelect = this.GetSqlSelect_After();

            // The candidates are the level one above the moved rows. With Lv_before 2 only lv 1
            // rows are listed.
            string sqlWhere = string.Empty;

            // 상위 레벨
            sqlWhere += string.Format(" a.lv = {0}", this.Lv_before-1);

            //////////
            if (sqlWhere != string.Empty)
                sqlSelect += " WHERE" + sqlWhere;

            sqlSelect += " ORDER BY" +
                        " a.code2 asc";

            // DB의 Record를 Filtering하여 보여준다
            if (this.m_dtTable != null)
                this.m_dtTable.Dispose();

            this.m_dtTable = GVar.Db.GetDataTable(sqlSelect, true, false);

            // A primary key on code lets rows of this table be found by code.
            GVar.Db.CreateTablePrimaryKey(this.m_dtTable, new string[] { "code" });

            this.dataGrid_After.ItemsSource = this.m_dtTable;
        }

        #endregion Query

        #region 이동사항 Save_Row
        private void btnv_Click(object sender, RoutedEventArgs e)
        {
            //dataGrid에 이동할 부품분류 존재유무
            int count = this.dataGrid_Before.VisibleRowCount;
            // Becomes true if the Before grid has at least one selected row.
            bool selected = false;

            // 표출되어 있는 Row가 없을 경우 Return
            if (count == 0)
            {
                return;
            }

            //부품분류 선택여부
            foreach (DataRowView dr_before in this.dataGrid_Before.SelectedItems)
            {
                //이동할 부품분류 선택되어 있을경우 체크
                selected = true;
            }

            //이동할 부품분류 선택이 안된 경우
            if (!selected)
            {
                MessageBox.Show("이동할 부품분류가 선택되지 않았습니다!", "확인");
                return;
            }

            //이동될 부품분류 선택유무
            if (this.dataGrid_After.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("이동될 분류부품을 선택하십시오!");
                return;
            }

            //이동될 부품분류
            DataRowView dr_after = this.dataGrid_After.GetRow(this.dataGrid_After.View.FocusedRowHandle) as DataRowView;

            // 선택한 레벨로는 이동할 수 없습니다.
            if(Lv_before-1 != int.Parse(dr_after.Row["lv"].ToString()))
            {
                // Reached when the focused target's lv is not Lv_before - 1. Lv_before is 2 and
                // the target is lv 0, for example.
                MessageBox.Show("선택한 레벨로는 이동할 수 없습니다.");
                return;
            }

            if (MessageBox.Show("현재 선택된 분류를 이동하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // 부품분류 이동함수 호출
                // 이동되지 않은 경우
                bool sucess = false;
                // Each selected row is moved under the same focused target. The loop stops at the
                // first failure, so rows before it stay moved.
                foreach (DataRowView dr_before in this.dataGrid_Before.SelectedItems)
                {
                    sucess = Move_ProdCategory(
                                    int.Parse(dr_before.Row["code"].ToString()), // code before
                                    int.Parse(dr_before.Row["lv"].ToString()),   // lv before
                                    int.Parse(dr_after.Row["code"].ToString()),  // code after
                                    int.Parse(dr_after.Row["lv"].ToString()));  // lv after
                    if (!sucess)
                    {
                        break;
                    }
                }

                // Selection was checked above, so the loop ran at least once and sucess reflects
                // the last move tried.
                if (!sucess)
                {
                    MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                    return;
                }

                FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

                // 재조회
                this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                // Setting DialogResult also closes a window opened with ShowDialog and returns
                // true to its caller.
                this.DialogResult = true;
            }
        }


        // Move_ProdCategory
        private bool Move_ProdCategory(int _code_before, int _lv_before, int _code_after, int _lv_after)
        {
            // Both move methods share this one row. Each call overwrites all four values before
            // the update, so there is no leftover state between rows.
            DataRow dr = this.m_dtTable_Save.Rows[0];

            TableBase.ChangedAssign(dr, "code_before", _code_before);
            TableBase.ChangedAssign(dr, "lv_before", _lv_before);
            TableBase.ChangedAssign(dr, "code_after", _code_after);
            TableBase.ChangedAssign(dr, "lv_after", _lv_after);

            // DB Update
            if (!this.DbUpdate())
            {
                //업데이트 실패
                return false;
            }

            string sqlSelect = string.Empty;
            int i = 0;
            DataTable tmpDt = new DataTable();

            sqlSelect = string.Empty;
            // Reads only the direct children of the moved category; grandchildren are not queried
            // here.
            sqlSelect = " select code, lv from product_category "+
                                " where parent_code = "+ _code_before.ToString();              

            tmpDt = GVar.Db.GetDataTable(sqlSelect, true, false);

            if (tmpDt.Rows.Count > 0)
            {
                for (i = 0; i < tmpDt.Rows.Count; i++)
                {
                    DataRow row1 = tmpDt.Rows[i];

                    // Each child is sent with the moved category as its target code and the moved
                    // category's level as its target level. The first failed child ends the move
                    // with false.
                    if (!Move_ProdCategory_detail(
                        int.Parse(row1["code"].ToString()),
                        int.Parse(row1["lv"].ToString()),
                        _code_before,
                        _lv_before))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool Move_ProdCategory_detail(int _code_before, int _lv_before, int _code_after, int _lv_after)
        {
            // Same write as Move_ProdCategory but without the child lookup, so it acts on one row
            // only.
            DataRow dr = this.m_dtTable_Save.Rows[0];

            TableBase.ChangedAssign(dr, "code_before", _code_before);
            TableBase.ChangedAssign(dr, "lv_before", _lv_before);
            TableBase.ChangedAssign(dr, "code_after", _code_after);
            TableBase.ChangedAssign(dr, "lv_after", _lv_after);

            // DB Update
            if (!this.DbUpdate())
            {
                //업데이트 실패
                return false;
            }

            return true;
        }

        #endregion 

        #region DB 연결 함수
        /// <summary>
        /// Writes the current values of parameter row 0. Callers must fill that row first.
        /// </summary>
        private bool DbUpdate()
        {
            // 저장(임시저장후 move 저장)
            return this.m_dbObject.UpdateRow(this.m_dtTable_Save.Rows[0], true);
        }

        #endregion DB 연결 함수

        #region DataGrid Event

        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            // Without a focused row there is no row to mark.
            if (this.dataGrid_Before.View.FocusedRowHandle < 0)
            {
                return;
            }
            // 선택 row 체크
            DataRowView dr = this.dataGrid_Before.GetRow(this.dataGrid_Before.View.FocusedRowHandle) as DataRowView;
            if (dr != null)
            {
                // Writes to the type column created by the Before query's constant, for the
                // focused row rather than the row whose box was clicked.
                dr.Row["type"] = true;
            }

        }

        // CheckBox Uncheck Event
        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid_Before.View.FocusedRowHandle < 0)
            {
                return;
            }
            DataRowView dr = this.dataGrid_Before.GetRow(this.dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (dr != null)
            {
                dr.Row["type"] = false;
            }

        }

        // 이동할 분류 DataGrid PreviewKeyDown Event
        private void dataview_Before_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard tab Key가 눌려졌다면
            if (e.Key == Key.Tab)
            {
                // Tab puts focus on the target grid. The key is not marked handled, so other
                // handlers still see it.
                this.dataGrid_After.View.Focus();
            }
        }


        #endregion DataGrid Event
    }
}
