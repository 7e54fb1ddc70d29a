/*
 * Lets the user reassign parts to a level-2 product category. The left grid lists parts, filtered
 * by the category combo, the hidden-data combo and an office-only setting. The right grid lists
 * level-2 categories, and the bottom grid shows the parts already in the focused category. A move
 * writes each selected part's new category through a reusable one-row table that is handed to the
 * product table object. The constructor loads the saved settings, Loaded prepares the grids,
 * combos and save row, and ContentRendered checks permission and runs the first query.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using ZalneVia;

namespace Fenvonix
{
    /// <summary>
    /// ProductMoveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProductMoveWindow : Window
    {
        #region 멤버변수

        /// <summary>
        /// Gives the database update used by DbUpdate for each moved part.
        /// </summary>
        ProductTable m_dbObject;
        /// <summary>
        /// Shared by all three search methods: each one disposes whatever table this holds and
        /// replaces it, so it ends up holding the most recently loaded result.
        /// </summary>
        DataTable m_dtTable;
        /// <summary>
        /// One-row template whose code, prod_cate_code and data_updater are overwritten for every
        /// part moved; it is built in Window_Loaded and must exist before any move.
        /// </summary>
        DataTable m_dtTable_Save;
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
       
        /// <summary>
        /// Code of the category focused in the right grid, or -1 when none is focused; it becomes
        /// the bottom grid's filter.
        /// </summary>
        int           m_code;
        string        m_code_name;
        /// <summary>
        /// Read from the global config in Window_Loaded; when true, the left and bottom grids only
        /// list parts whose product_d row for the login office has hidden = 0.
        /// </summary>
        bool          m_bOfficeProdView;

        #endregion

        #region Window 이벤트핸들러

        public ProductMoveWindow()
        {
            InitializeComponent();

            // The form settings come first because the grid settings are looked up by the form
            // config's ID.
            m_dbObject = new ProductTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        // 윈도우 로딩시
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 폼 초기화
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { Close(); return; }

            // 전역변수 초기화
            m_code     = -1;
            // Starting at -1 means the bottom grid matches no category until one is focused on the
            // right.
            m_code_name= "";

            // 스프레드 초기화
            InitSpread();

            // 콤보박스 초기화
            FillComboBoxUtil.Fill(cmbProductCategory, ProductCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL);
            // A config value that is neither "True" nor "False" makes bool.Parse throw here.
            m_bOfficeProdView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정부품만검색", "False"));

            // The query returns a single row of -1 values, giving Move_Product a row 0 to fill
            // instead of building a new row.
            string sqlMain = GetSqlSelect_Save();
            if (m_dtTable_Save != null) { m_dtTable_Save.Dispose(); m_dtTable_Save = null; }
            m_dtTable_Save = GVar.Db.GetDataTable(sqlMain);
            // The key is on code, the column Move_Product overwrites for each part.
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Save, "code");

            // 숨김자료 선택
            cmbHideData.SelectedIndex = Int32.Parse(m_cfgForm.GetValue("cmbHideData", "0"));
        }

        // 그리드 초기화
        private void InitSpread()
        {
            // 왼쪽 그리드
            dataGrid_Before.SetMjStyle(m_cfgGrid, this);

            // 오른쪽 그리드
            dataGrid_After.SetMjStyle(m_cfgGrid, this);

            // 하단쪽 그리드
            dataGrid_Move.SetMjStyle(m_cfgGrid, this);
        }

        // 윈도우 로딩완료후
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 권한확인
            if (!GVar.Auth.CheckAuth("ProductCategoryManageWindow", AuthorityType.INPUT))
            {
                // The permission checked is ProductCategoryManageWindow's INPUT right; without it
                // the window closes before any data is loaded.
                Close(); return;
            }

            // 자료 리스트업
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        // 윈도우 닫히기전
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 폼 닫기전
            GMod.WindowClosingCommon(this, m_cfgForm);

            // 그리드 colum 폭 정보 저장 (윈도우 닫히기 바로 전에)
            dataGrid_Before.MjSaveLayout();
            // Layouts are saved after the common closing step, while the grids still exist.
            dataGrid_After .MjSaveLayout();
            dataGrid_Move  .MjSaveLayout();
        }

        // 키다운
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each shortcut fires only with no modifier key held; otherwise the key is left for
            // normal handling.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnSave); e.Handled = true;
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnQuery); e.Handled = true;
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    ControlsUtil.PerformClick(btnClose); e.Handled = true;
                    break;
            }
        }

        #endregion

        #region 화면상단 이벤트핸들러

        // 끝내기
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
        #region 리스트, 조회부분 메서드

        /// <summary>
        /// Returns a constant one-row query whose columns match what Move_Product and DbUpdate
        /// write into row 0.
        /// </summary>
        private string GetSqlSelect_Save()
        {
            string sql = " select -1 as code, -1 as prod_cate_code, -1 as data_updater from dual";

            return sql;
        }

        /// <summary>
        /// Shared by the left and bottom grids, which add different WHERE clauses. The inner join
        /// to product_d keeps only parts registered for the login office. The type column starts as
        /// false and is toggled by the CheckEdit handlers.
        /// </summary>
        private string GetSqlSelect_Before()
        {
            string sql = string.Empty;

            sql = " SELECT a.code, a.name ";
            sql += ", false as type";
            sql += ", a.hidden ";
            sql += ", a.code1, a.code2, a.pce_bcode1, a.norm";
            sql += " from product_m as a ";
            sql += " inner join product_d as d on (a.code = d.pcode and d.ocode = " + GVar.LoginUser.OfficeCode + ")";
            sql += " inner join product_category as b on a.prod_cate_code = b.code ";

            return sql;
        }

        // 쿼리문 생성
        private string GetSqlSelect_After()
        {
            string sql = string.Empty;

            // Each category is spread over name1..name3 by level, e.g. a level-2 row shows its
            // level-1 parent name in name1, its level-2 parent name in name2 and its own name in
            // name3.
            sql = " select  ";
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
            sql += " end as  name3, a.code, a.code2,case a.lv  ";
            // code2_sub is the first 3 characters of code2 for level 0, the first 6 for level 1,
            // and all of code2 otherwise.
            sql += " when 0 then left(a.code2,3) ";
            sql += " when 1 then left(a.code2,6) ";
            sql += " when 2 then a.code2 ";
            sql += " else ";
            sql += " a.code2 ";
            sql += " end as code2_sub , lv, ";
            sql += " case a.lv  ";
            sql += " when 0 then a.name  ";
            // name_test indents names by two spaces per level for display.
            sql += " when 1 then concat('  ',a.name)  ";
            sql += " when 2 then concat('    ',a.name)  ";
            sql += " else  ";
            sql += " a.name  ";
            sql += " end as name_test  ";
            sql += " from product_category as a ";

            return sql;
        }

        // 조회
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            Search_Before_Grid();
            Search_After_Grid();  

            // Focus starts in the left grid, where parts are picked.
            dataGrid_Before.View.Focus();
        }

        // 좌측 리스팅
        private void Search_Before_Grid()
        {
            string sql = GetSqlSelect_Before();
            string where = string.Empty;

            // 부품분류
            if (Int32.Parse(cmbProductCategory.SelectedValue.ToString()) != -1)
            {
                where += " AND b.code2 like  '" + (cmbProductCategory.SelectedValue?.ToString() ) +"%' ";
            }

            // 숨김자료
            if (cmbHideData.SelectedIndex > 0)
            {
                where += string.Format(" AND a.hidden = {0}", cmbHideData.SelectedIndex - 1);
            }

            if (m_bOfficeProdView)
            {
                where += " AND d.hidden = 0";
            }

            // Every condition starts with " AND", so Substring(4) drops it: " AND a.hidden = 0"
            // becomes " WHERE a.hidden = 0".
            if (where != string.Empty)
                sql += " WHERE" + where.Substring(4);

            sql += " ORDER BY a.code";

            // With the limit box checked, the query is wrapped by the database helper using the
            // number in the box.
            if (searchLimitBox.IsChecked == true) sql = GVar.Db.MakeSqlLimit(sql, searchLimitBox.GetIntValue());

            if (m_dtTable != null) { m_dtTable.Dispose(); m_dtTable = null; }
            m_dtTable = GVar.Db.GetDataTable(sql);

            dataGrid_Before.ItemsSource = m_dtTable;
        }

        // 우측 리스팅
        private void Search_After_Grid()
        {
            string sql = GetSqlSelect_After();
            string where = string.Empty;

            where += string.Format(" AND a.lv = {0}", 2);

            if (where != string.Empty)
                sql += " WHERE" + where.Substring(4);

            // Rows are grouped by the first six characters of code2 and then sorted by level.
            // Within a group they are ordered by sort, where an empty sort counts as 999 and goes
            // after numbered rows; the rest of code2 breaks ties.
            sql += "  ORDER by " +
                    " substring(a.code2, 1, 6), a.lv, CAST(case when a.sort='' then 999 ELSE a.sort end AS unsigned), substring(a.code2, 7, 9) ";

            if (m_dtTable != null) { m_dtTable.Dispose(); m_dtTable = null; }
            m_dtTable = GVar.Db.GetDataTable(sql);
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");

            dataGrid_After.ItemsSource = m_dtTable;
        }

        // 하단 리스팅
        private void Search_Move_Grid()
        {
            string sql = GetSqlSelect_Before();
            string where = string.Empty;

            //소분류
            where += string.Format(" AND b.code = {0}", m_code);

            if (m_bOfficeProdView)
            {
                where += " AND d.hidden = 0";
            }

            if (where != string.Empty)
                sql += " WHERE" + where.Substring(4);

            sql += " ORDER BY a.code asc";

            if (m_dtTable != null) { m_dtTable.Dispose(); m_dtTable = null; }
            m_dtTable = GVar.Db.GetDataTable(sql);
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            dataGrid_Move.ItemsSource = m_dtTable;
        }

        #endregion

        #region 그리드(dataGrid_Before) 이벤트 핸들러

        // 자료 옮기기
        private void btnv_Click(object sender, RoutedEventArgs e)
        {
            // 리스트 없으면 거부
            if (dataGrid_Before.VisibleRowCount == 0) return;

            // 저장할 항목이 있는지 확인
            bool bChanged = false;
            // bChanged becomes true as soon as any row is selected; the row itself is not
            // inspected.
            foreach (var item in dataGrid_Before.SelectedItems)
            {
                System.Data.DataRowView drv = item as System.Data.DataRowView;
                bChanged  = true;
            }
            if (!bChanged)
            {
                MessageBox.Show("이동할 부품이 선택되지 않았습니다!", "확인");
                return;
            }

            // 소분류가 선택되어 있어야 함
            if (dataGrid_After.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("이동할 소분류를 선택하십시오!");
                return;
            }

            // 자료저장
            if (MessageBox.Show(string.Format("현재 선택된 부품을 소분류[{0}]로 이동하시겠습니까?", m_code_name), "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;


            System.Data.DataRowView drv_After = dataGrid_After.GetRow(dataGrid_After.View.FocusedRowHandle) as System.Data.DataRowView;
            bool success = false;

            // Parts are moved one at a time, and the loop stops at the first failure, so parts
            // moved before it stay moved.
            foreach (var item in dataGrid_Before.SelectedItems)
            {
                System.Data.DataRowView drv = item as System.Data.DataRowView;

                success = Move_Product(Int32.Parse(drv.Row["code"].ToString()), Int32.Parse(drv_After.Row["code"].ToString()));

                if (!success)
                    break;
            }

            if (!success)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            else
            {
                // 우측 하단 저장된 메세지
                MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this, false, 1000);

                // After a move, the bottom grid is reloaded for the target category and the left
                // grid is cleared and reloaded.
                Search_Move_Grid();

                dataGrid_Before.UnselectAll();
                Search_Before_Grid();
            }
        }

        // 이동처리.
        private bool Move_Product(int _code, int _prod_cate_code)
        {
            DataRow dr = m_dtTable_Save.Rows[0];
            TableBase.ChangedAssign(dr, "code", _code);
            TableBase.ChangedAssign(dr, "prod_cate_code", _prod_cate_code);
            
            if (!DbUpdate()) return false;

            return true;
        }

        /// <summary>
        /// Stamps the login user's code as the updater and sends row 0 to UpdateRow_Move; false
        /// from that call is passed back as false.
        /// </summary>
        private bool DbUpdate()
        {
            m_dtTable_Save.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;

            if(!m_dbObject.UpdateRow_Move(m_dtTable_Save.Rows[0])) return false;

            return true;
        }
        #endregion
        #region 콤보박스(cmbHideData) 이벤트 핸들러

        // 콤보박스 선택 변경시 그리드 리스트업
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change with no removed item, like the first index set in Window_Loaded, is
            // skipped, so the first load comes from ContentRendered instead. The chosen index is
            // saved to the form config, and Window_Loaded reads it back.
            if (e.RemovedItems.Count == 0 || cmbHideData.Items.Count == 0) return;

            if (cmbHideData.SelectedValue != null)
                m_cfgForm.SetValue("cmbHideData", cmbHideData.SelectedIndex.ToString());
            else
                m_cfgForm.SetValue("cmbHideData", m_cfgForm.GetValue("cmbHideData", "0"));
            Search_Before_Grid();
        }

        #endregion

        #region 체크박스(CheckEdit) 이벤트 핸들러

        /// <summary>
        /// Marks the focused left-grid row's type column as true; rows are only changed in memory.
        /// </summary>
        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            // 위치 확인
            if (dataGrid_Before.View.FocusedRowHandle < 0) return;

            System.Data.DataRowView drv = dataGrid_Before.GetRow(dataGrid_Before.View.FocusedRowHandle) as System.Data.DataRowView;
            if (drv != null)
                drv.Row["type"] = true;
        }

        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            // 위치 확인
            if (dataGrid_Before.View.FocusedRowHandle < 0) return;

            System.Data.DataRowView drv = dataGrid_Before.GetRow(dataGrid_Before.View.FocusedRowHandle) as System.Data.DataRowView;
            if (drv != null)
                drv.Row["type"] = false;
        }

        #endregion

        #region 그리드(dataGrid_After) 이벤트 핸들러

        // 소분류 그리드 포커스 이동시 이벤트핸들러
        private void dataGrid_After_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            // Changes that carry no routed event are ignored, and the bottom grid is not refreshed
            // for them.
            if (e.RoutedEvent == null)
                return;

            System.Data.DataRowView DataRow = e.NewItem as System.Data.DataRowView;
            // A focused row with a non-empty code becomes the move target and the bottom grid's
            // filter, and its name3 fills the header; otherwise m_code returns to -1.
            if (DataRow != null && DataRow.Row["code"].ToString() != "")
            {
                m_code = Int32.Parse(DataRow.Row["code"].ToString());
                m_code_name = DataRow.Row["name3"].ToString();
                grb_MoveGrid.Header = string.Format("소분류명 : ({0})", DataRow.Row["name3"].ToString());
            }
            else
            {
                m_code = -1;
                grb_MoveGrid.Header = "선택된 소분류의 부품들";
            }

            Search_Move_Grid();
        }

        #endregion

        // 콤보박스 선택 변경시 그리드 리스트업
        private void cmbProductCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Like the hidden-data combo, a change with no removed item is skipped. Otherwise the
            // selected code2 prefix is saved to the form config and the left grid is reloaded.
            if (e.RemovedItems.Count == 0 || cmbProductCategory.Items.Count == 0)
                return;

            if (cmbProductCategory.SelectedValue != null)
                m_cfgForm.SetValue("cmbProductCategory", cmbProductCategory.SelectedValue.ToString());
            else
                m_cfgForm.SetValue("cmbProductCategory", m_cfgForm.GetValue("cmbProductCategory", "-1"));
            Search_Before_Grid();
        }

        // 분류 검색
        private void btnProduct_Click(object sender, RoutedEventArgs e)
        {
            // The popup runs in search mode and shares this window's owner; only a true dialog
            // result changes the category filter.
            ProductCategoryPopUpWindow wnd = new ProductCategoryPopUpWindow(ProductCategoryPopUpWindow.ProductType.SEARCH);
            wnd.Owner = this.Owner;

            if (wnd.ShowDialog() == true)
            {
                cmbProductCategory.SelectedValue = wnd.Code2_Sub_Result;
                Search_Before_Grid();
            }
        }

        private void dataview_Before_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab from the left grid moves focus to the category grid.
            if (e.Key == Key.Tab)
            {
                dataGrid_After.View.Focus();
            }
        }
    }
}
