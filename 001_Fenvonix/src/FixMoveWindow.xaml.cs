/*
 * Lets a user move repair presets into a different small category. The left grid lists presets for
 * the login office, filtered by hidden state and top category. The right grid lists level 2
 * categories, and the bottom grid shows presets already under the focused category. Loading builds
 * a one-row save buffer, and rendering checks input rights before running the first query through
 * the query button. A move sends each selected preset through Move_FixPreset and DbUpdate, which
 * reuse that buffer row, and then the bottom and left grids are queried again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// 소분류이동창.
    /// </summary>
    public partial class FixMoveWindow : Window
    {
        /// <summary>
        /// Table wrapper used only for the move update in DbUpdate.
        /// </summary>
        private FixPresetTable m_dbObject = null;

        /// <summary>
        /// Shared by all three grid searches; each one disposes the current table and stores its
        /// own result here.
        /// </summary>
        private DataTable m_dtTable = null;
        /// <summary>
        /// One-row buffer built in Window_Loaded; every move rewrites its row 0 before sending it
        /// to the database.
        /// </summary>
        private DataTable m_dtTable_Save = null;
        private IConfigManager m_cfgForm = null;
        private IConfigManager m_cfgGrid = null;
        /// <summary>
        /// Code of the focused small category in the right grid; -1 means no category is focused,
        /// and it is reset on load.
        /// </summary>
        private int m_code = -1;
        /// <summary>
        /// Shown in the move confirmation prompt; set together with m_code when a category row gets
        /// focus.
        /// </summary>
        private string m_code_name = "";

        public FixMoveWindow()
        {
            this.InitializeComponent();

            this.m_dbObject = new FixPresetTable(GVar.Db);
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // The grid settings are keyed by the form config's ID, so m_cfgForm must be created
            // first.
            this.m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        #region 이벤트 처리부.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before any grid or save table is
            // set up.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            m_code = -1;
            m_code_name = "";

            this.InitSpread();
            //콤보박스 채우기.
            FillComboBoxUtil.Fill(this.cmbFixCategory, FixCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL);

            // 저장하기위한 테이블.
            string sql = GetSqlSelect_Save();
            if (m_dtTable_Save != null)
                m_dtTable_Save.Dispose();
            // The select from dual yields one row with code, fix_cate_code and data_updater all
            // -1, which Move_FixPreset overwrites for each preset.
            m_dtTable_Save = GVar.Db.GetDataTable(sql);
            // 키설정.
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Save, "code");

            // 조건 컨트롤 셋팅.
            this.cmbHideData.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbHideData", "0"));
        }

        /// <summary>
        /// 그리드 셋팅
        /// </summary>
        private void InitSpread()
        {
            this.dataGrid_Before.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.SEARCH);
            this.dataGrid_After.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.SEARCH);
            this.dataGrid_Move.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.SEARCH);
        }

        /// <summary>
        /// 윈도우가 로드된 후 화면이 보여질 때 발생.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Input rights are checked under the category manage window's name; without them the
            // window closes before any data is queried.
            if (GVar.Auth.CheckAuth("FixCategoryManageWindow", AuthorityType.INPUT, false, true, true) == false)
            {
                this.Close();
                return;
            }

            // Raising Click runs btnQuery_Click, which fills the left and right grids; the bottom
            // grid fills once a category row gets focus.
            this.btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// 창이 닫혀지기 이전에 발생.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Form settings are saved first, then each grid stores its own layout.
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid_Before.MjSaveLayout();
            dataGrid_After.MjSaveLayout();
            dataGrid_Move.MjSaveLayout();
        }

        /// <summary>
        /// 키보드 키 눌림 처리.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each shortcut acts only without modifier keys, then marks the key handled so the
            // grids do not also process it.
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnQuery);
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnClose);
                        e.Handled = true;
                    }
                    break;
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(this.btnSave);
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 닫기 버튼 클릭.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // 저장테이블.
        private string GetSqlSelect_Save()
        {
            // A one-row template with -1 in each column gives the save buffer its columns and a
            // row to overwrite.
            return " select -1 as code, -1 as fix_cate_code, -1 as data_updater from dual";
        }

        //이동될 테이블
        private string GetSqlSelect_Before()
        {
            string sql = string.Empty;
            sql += " SELECT a.code, a.name , a.hidden , a.comment, a.car_origin, a.fix_cate_code, ";
            sql += " CASE WHEN a.car_origin = 0 THEN '국산차' ELSE '수입차' END car_origin_nm ";
            sql += " FROM fix_preset_m AS a ";
            // The inner join on fix_preset_d keeps only presets linked to the login user's office;
            // the category join supplies b.code and b.code2 for the filters.
            sql += " INNER JOIN fix_preset_d AS d ON (a.code = d.fcode AND d.ocode = " + GVar.LoginUser.OfficeCode + ")";
            sql += " INNER JOIN fix_category AS b ON a.fix_cate_code = b.code ";
            return sql;
        }

        //이동될 카테고리
        private string GetSqlSelect_After()
        {
            string sql = string.Empty; 
            sql += " select  ";
            // name1 to name3 spread a category path over three columns by level: at lv 2, name1 is
            // cate1_name, name2 is cate2_name and name3 is the row's own name, while at lv 0 only
            // name1 is filled.
            sql += " case a.lv ";
            sql += " when 0 then a.name ";
            sql += " when 1 then a.cate1_name ";
            sql += " when 2 then a.cate1_name ";
            sql += " end as  name1, ";
            sql += " case lv ";
            sql += " when 0 then '' ";
            sql += " when 1 then a.name ";
            sql += " when 2 then a.cate2_name ";
            sql += " end as  name2, ";
            sql += " case lv ";
            sql += " when 0 then '' ";
            sql += " when 1 then '' ";
            sql += " when 2 then a.name ";
            // code2_sub takes the leading part of code2 by level: 3 characters at lv 0, 6 at lv 1,
            // and the whole code otherwise.
            sql += " end as  name3, a.code, a.code2,case a.lv  ";
            sql += " when 0 then left(a.code2,3) ";
            sql += " when 1 then left(a.code2,6) ";
            sql += " when 2 then a.code2 ";
            sql += " else ";
            sql += " a.code2 ";
            sql += " end as code2_sub , lv, ";
            // name_test indents the name by two spaces per level, so a lv 2 row reads as four
            // spaces plus its name.
            sql += " case a.lv  ";
            sql += " when 0 then a.name  ";
            sql += " when 1 then concat('  ',a.name)  ";
            sql += " when 2 then concat('    ',a.name)  ";
            sql += " else  ";
            sql += " a.name  ";
            sql += " end as name_test  ";
            sql += " from fix_category as a ";
            return sql;
        }
        #endregion

        #region 쿼리처리부.
        // 전체 조회.
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // The left grid is queried before the right one; focus then returns to the left grid
            // so selection can start there.
            Search_Before_Grid();
            Search_After_Grid();
            //이동 테이블로 포커스 이동.
            this.dataGrid_Before.View.Focus();
        }

        ///<summary>
        ///기준 정비 항목(미매핑)검색
        ///</summary>
        private void Search_Before_Grid()
        {
            // Each filter is built as " AND ..." and the first four characters are then dropped.
            // With hidden index 1 and no category, where is " AND a.hidden = 0" and the query gets
            // " WHERE a.hidden = 0". Index 0 adds no filter, and index 2 asks for hidden 1.
            string sql = GetSqlSelect_Before();
            string where = string.Empty;

            // 숨김 여부.
            if (this.cmbHideData.SelectedIndex > 0)
                where += string.Format(" AND a.hidden = {0}", this.cmbHideData.SelectedIndex - 1);
            //대분류 항목.
            if (int.Parse(this.cmbFixCategory.SelectedValue.ToString()) != -1)
            {
                where += " AND b.code2 like  '" + this.cmbFixCategory.SelectedValue?.ToString() + "%' ";
            }
            //WHERE.
            if (where != string.Empty)
                sql += " WHERE" + where.Substring(4);
           
            // A category value of -1 leaves the category filter out; any other value matches code2
            // by prefix, so 10 matches 10, 105 and 10999.
            sql += " ORDER BY a.code";

            if (this.searchLimitBox.IsChecked == true)
                sql = GVar.Db.MakeSqlLimit(sql, this.searchLimitBox.GetIntValue());

            // 전 DataTable는 Dispose.
            if (m_dtTable != null)
                m_dtTable.Dispose();
            //조회실행.
            m_dtTable = GVar.Db.GetDataTable(sql);

            //Grid Items Table 변경처리
            this.dataGrid_Before.ItemsSource = m_dtTable;
        }

        //소분류 목록 조회.
        private void Search_After_Grid()
        {
            // The fixed lv 2 filter means only small categories can be move targets.
            string sql = GetSqlSelect_After();
            string where = string.Empty;

            where += string.Format(" AND a.lv = {0}", 2);

            //WHERE.
            if (where != string.Empty)
                sql += " WHERE" + where.Substring(4);

            // Sorts by the first six characters of code2, then lv, then up to nine characters from
            // the seventh on, so categories sharing a six-character prefix stay together.
            sql += "  ORDER by  substring(a.code2, 1, 6), a.lv, substring(a.code2, 7, 9) ";

            // 전 DataTable는 Dispose.
            if (m_dtTable != null)
                m_dtTable.Dispose();
            //조회실행.
            m_dtTable = GVar.Db.GetDataTable(sql);
            // 키설정.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            //Grid Items Table 변경처리
            this.dataGrid_After.ItemsSource = m_dtTable;
        }
        //선택된 데이터로 조회.
        private void Search_Move_Grid()
        {
            // Reuses the left grid's query, so it also keeps only the login office's presets, but
            // it filters on category code instead of the combos; with m_code -1 it matches
            // category code -1.
            string sql = GetSqlSelect_Before();
            string where = string.Empty;

            where += string.Format(" AND b.code = {0}", m_code);

            //WHERE.
            if (where != string.Empty)
                sql += " WHERE" + where.Substring(4);

            sql += " ORDER BY a.code asc";
            // 전 DataTable는 Dispose.
            if (m_dtTable != null)
                m_dtTable.Dispose();
            //조회실행.
            m_dtTable = GVar.Db.GetDataTable(sql);
            // 키설정.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            //Grid Items Table 변경처리
            this.dataGrid_Move.ItemsSource = m_dtTable;
        }
        #endregion

        #region 저장처리부.//이동처리
        // 저장.
        private void btnv_Click(object sender, RoutedEventArgs e)
        {
            //이동하려는 부품의 행이 없으면 리턴
            if (this.dataGrid_Before.VisibleRowCount == 0)
                return;

            // The target is the right grid's focused row; a negative handle means no category row
            // is focused.
            int index = this.dataGrid_After.View.FocusedRowHandle;
            if (index < 0)
            {
                MessageBox.Show("이동할 소분류를 선택하십시오!");
                return;
            }

            // The prompt names m_code_name from the last focus change, while the target code is
            // read from the focused row below; No is the default answer.
            var question = MessageBox.Show($"현재 선택된 부품을 소분류[{m_code_name}]로 이동하시겠습니까?", "확인"
                , MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (question != MessageBoxResult.Yes)
                return;


            //이동하려는 대상
            var drv = this.dataGrid_After.GetRow(index) as DataRowView;

            //그리드에서 선택된 목록만 이동 처리
            bool result = false;
            // Only the selected rows in the left grid are moved; if none are selected, result
            // stays false and the failure message shows.
            foreach(DataRowView rowView in this.dataGrid_Before.SelectedItems)
            {
                // Presets are saved one at a time through the shared buffer row; the loop stops at
                // the first failed update, and presets saved before it stay moved.
                result = this.Move_FixPreset(int.Parse(rowView.Row["code"].ToString()), int.Parse(drv.Row["code"].ToString()));
                if (result == false)
                    break;
            }
            
            if (result == false)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // After success, the bottom grid is refreshed for the focused category, and the left
            // grid is cleared of selection and queried again.
            FloatMsg.Show("자료가 저장되었습니다.", this);
            //이동된 리스트 조회
            this.Search_Move_Grid();
            //미매핑 부품 들고오기
            this.dataGrid_Before.UnselectAll();
            this.Search_Before_Grid();
        }
        #endregion

        #region 기타처리부.
        /// <summary>
        /// 콤보상자 선택 변경.
        /// </summary>
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips a selection made when nothing was selected before, such as the index restored
            // during load, so that alone does not run a query.
            if (e.RemovedItems.Count == 0 || this.cmbHideData.Items.Count == 0)
                return;

            // With no selection, the stored value is written back as it was.
            if (this.cmbHideData.SelectedValue != null)
                this.m_cfgForm.SetValue("cmbHideData", this.cmbHideData.SelectedIndex.ToString());
            else
                this.m_cfgForm.SetValue("cmbHideData", this.m_cfgForm.GetValue("cmbHideData", "0"));

            this.Search_Before_Grid();
        }

        /// <summary>
        /// CheckEdit 체크 발생.
        /// </summary>
        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            // Grid행이 없으면 리턴.
            if (this.dataGrid_Before.View.FocusedRowHandle < 0)
                return;

            // type is written only when the left grid's table has that column; otherwise the check
            // change leaves the row untouched.
            DataRowView drv = this.dataGrid_Before.GetRow(this.dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (drv != null && drv.Row.Table.Columns.Contains("type"))
                drv.Row["type"] = true;
        }

        /// <summary>
        /// CheckEdit 체크해제 발생.
        /// </summary>
        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid_Before.View.FocusedRowHandle < 0)
                return;

            DataRowView drv = this.dataGrid_Before.GetRow(this.dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (drv != null && drv.Row.Table.Columns.Contains("type"))
                drv.Row["type"] = false;
        }

        /// <summary>
        /// Grid의 선택행이 변경될 때 발생.
        /// </summary>
        private void dataGrid_After_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (e.RoutedEvent == null)
                return;

            DataRowView drv = e.NewItem  as DataRowView;
            // A row with an empty code counts as no category and resets m_code to -1.
            if (drv != null && drv.Row["code"].ToString() != "")
            {
                m_code = int.Parse(drv.Row["code"].ToString());
                m_code_name = drv.Row["name3"].ToString();
                this.grb_MoveGrid.Header = $"소분류명 : ({drv.Row["name3"].ToString()})";
            }
            else
            {
                m_code = -1;
                this.grb_MoveGrid.Header = "선택된 소분류의 부품들";
            }

            // Runs on every handled focus change, including when no category is focused.
            Search_Move_Grid();
        }

        /// <summary>
        /// 부품번호 미리보기 키보드.
        /// </summary>
        private void dataview_Before_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                //이동 테이블로 포커스 이동.
                this.dataGrid_After.View.Focus();
            }
        }

        //대분류 콤보박스 선택 변경시.
        private void cmbFixCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses the same first-selection guard as the hidden combo; the chosen value is stored
            // in form settings before the left grid is queried again.
            if (e.RemovedItems.Count == 0 || this.cmbFixCategory.Items.Count == 0)
                return;

            if (this.cmbFixCategory.SelectedValue != null)
                this.m_cfgForm.SetValue("cmbFixCategory", this.cmbFixCategory.SelectedValue.ToString());
            else
                this.m_cfgForm.SetValue("cmbFixCategory", this.m_cfgForm.GetValue("cmbFixCategory", "-1"));

            this.Search_Before_Grid();
        }

        //부품의 소분류를 변경처리.
        private bool Move_FixPreset(int _code, int _fix_cate_code)
        {
            // Row 0 exists only after Window_Loaded has filled the save buffer; the same row is
            // reused for every preset.
            DataRow dr = m_dtTable_Save.Rows[0];

            TableBase.ChangedAssign(dr, "code", _code);
            TableBase.ChangedAssign(dr, "fix_cate_code", _fix_cate_code);

            if (DbUpdate() == false)
                return false;

            return true;
        }

        private bool DbUpdate()
        {

            // The login user's code is stamped on the row just before each update, after code and
            // fix_cate_code are set.
            m_dtTable_Save.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;


            // Returns UpdateRow_Move's result, which Move_FixPreset passes back so btnv_Click can
            // stop its loop.
            return m_dbObject.UpdateRow_Move(m_dtTable_Save.Rows[0]);
        }

        #endregion
    }
}
