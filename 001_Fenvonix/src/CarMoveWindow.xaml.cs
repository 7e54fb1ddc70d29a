/*
 * Lets a user move products into a level-2 product category (lv = 2) using three grids:
 * dataGrid_Before shows the office's products filtered by category and hidden state,
 * dataGrid_After lists the level-2 categories, and dataGrid_Move shows the products already in the
 * focused category. Loading runs the common window setup, fills the category combo, fetches a
 * one-row template table used for updates and restores the hidden filter. The first query runs
 * after rendering, once the authority check passes. Focusing a category row sets m_code and
 * m_code_name and reloads dataGrid_Move. The move button writes each selected product's new
 * category through the template row, then reloads dataGrid_Move and dataGrid_Before.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Grid;
using ZalneVia;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// CarMovewindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CarMoveWindow : Window
    {
        #region 변수 및 속성

        /// <summary>
        /// Table object whose UpdateRow_Move stores each move, built on the shared GVar.Db
        /// connection.
        /// </summary>
        private ProductTable m_dbObject = null;
        /// <summary>
        /// Shared by all three search methods. Each one disposes the table loaded before it and
        /// keeps the new one, so after a query it holds dataGrid_After's table, and after a move it
        /// holds dataGrid_Before's.
        /// </summary>
        private DataTable m_dtTable = null;
        /// <summary>
        /// One-row template from GetSqlSelect_Save with code, prod_cate_code and data_updater.
        /// Move_Product overwrites this same row for every product moved.
        /// </summary>
        private DataTable m_dtTable_Save = null;
        private IConfigManager m_cfgForm = null;
        private IConfigManager m_cfgGrid = null;
        /// <summary>
        /// Code of the category row focused in dataGrid_After, or -1 when none is focused.
        /// Search_Move_Grid filters on it.
        /// </summary>
        private int m_code;
        /// <summary>
        /// name3 of the focused category row, shown in the move confirmation.
        /// </summary>
        private string m_code_name;
        #endregion


        #region 생성자
        public CarMoveWindow()
        {
            InitializeComponent();

            m_dbObject = new ProductTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            // The grid config is looked up by the form config's ID, so this line must follow the
            // one above.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        #endregion


        #region 이벤트

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A false result closes the window before anything is loaded.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }

            m_code = -1;

            m_code_name = "";
            InitSpread();
            FillComboBoxUtil.Fill(cmbProductCategory, ProductCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL);
            // 자료갱신용 초기 데이터테이블 가져오기
            string sql = GetSqlSelect_Save();
            if (m_dtTable_Save != null) { m_dtTable_Save.Dispose(); }
            // Any earlier template table is disposed before the new one is fetched.
            m_dtTable_Save = GVar.Db.GetDataTable(sql);
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Save, "code");

            // Restores the saved hidden-filter index, where "0" means no filter. If the combo had
            // no earlier selection, RemovedItems is empty and its handler returns, so no query
            // runs here.
            cmbHideData.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbHideData", "0"));
        }

        private void InitSpread()
        {
            dataGrid_Before.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Basic);
            dataGrid_After.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Basic);
            dataGrid_Move.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Basic);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // INPUT authority is checked under the "ProductCategoryManageWindow" key. Without it
            // the window closes; with it, a simulated query click loads dataGrid_Before and
            // dataGrid_After.
            if (GVar.Auth.CheckAuth("ProductCategoryManageWindow", AuthorityType.INPUT, false, true) == false)
            {
                Close();
            }
            else
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);

            // Each grid saves its own layout when the window closes.
            dataGrid_Before.MjSaveLayout();
            dataGrid_After.MjSaveLayout();
            dataGrid_Move.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // 저장
                case Key.F2:
                    // Only an unmodified key triggers the action. Setting Handled keeps the key
                    // from reaching the focused control.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnSave);
                        e.Handled = true;
                    }
                    break;
                // 조회
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                // 취소
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
            }
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion


        #region 조회용 함수

        private string GetSqlSelect_Save()
        {
            // A constant one-row select gives the template table its update columns without
            // reading any product. Its -1 values are overwritten before each update.
            string query = " select -1 as code, " +
                                          "-1 as prod_cate_code" +
                                         ", -1 as data_updater" +
                                         " from dual";
            return query;
        }

        private string GetSqlSelect_Before()
        {
            string query = string.Empty;

            // "type" starts false on every row and is then toggled by the CheckEdit handlers. The
            // product_d join keeps only products linked to the login user's office, and the
            // product_category join supplies alias b for the category filters.
            query = " SELECT a.code," +
                           " a.name , false as type, a.hidden , a.code1, a.code2, a.pce_bcode1, a.norm";
            query += " from product_m as a ";
            query += " inner join product_d as d on (a.code = d.pcode and d.ocode = " + GVar.LoginUser.OfficeCode + ")";
            query += " inner join product_category as b on a.prod_cate_code = b.code ";

            return query;
        }

        private string GetSqlSelect_After()
        {
            string query = string.Empty;

            // The output depends on level. For an lv 2 row: name1 = cate1_name, name2 =
            // cate2_name, name3 = name, code2_sub = the whole code2, and name_test has four
            // leading spaces. For lv 0, code2_sub is the first 3 characters of code2; for lv 1,
            // the first 6.
            query =  " select  " +
                     " case a.lv " +
                     " when 0 then a.name " +
                     " when 1 then a.cate1_name " +
                     " when 2 then a.cate1_name " +
                     " end as  name1, " +

                     " case lv " +
                     " when 0 then '' " +
                     " when 1 then a.name " +
                     " when 2 then a.cate2_name " +
                     " end as  name2, " +

                     " case lv " +
                     " when 0 then '' " +
                     " when 1 then '' " +
                     " when 2 then a.name " +
                     " end as  name3, a.code, a.code2," +

                     "case a.lv  " +
                     " when 0 then left(a.code2,3) " +
                     " when 1 then left(a.code2,6) " +
                     " when 2 then a.code2 " +
                     " else " +
                     " a.code2 " +
                     " end as code2_sub , lv, " +
                     " case a.lv  " +
                     " when 0 then a.name  " +
                     " when 1 then concat('  ',a.name)  " +
                     " when 2 then concat('    ',a.name)  " +
                     " else  " +
                    " a.name  " +
                    " end as name_test  ";

            query += " from product_category as a ";
            return query;
        }

        /// <summary>
        /// 조회 버튼 클릭
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {

            // Both grids reload, then focus goes to the product grid.
            Search_Before_Grid();
            Search_After_Grid();
            dataGrid_Before.View.Focus();
        }

        private void Search_Before_Grid()
        {
            string query = GetSqlSelect_Before();
            string where = string.Empty;

         
            // 분류명
            if (int.Parse(cmbProductCategory.SelectedValue.ToString()) != -1)
            {
                where += " AND b.code2 like  '" + cmbProductCategory.SelectedValue.ToString() + "%' ";
            }

            // Index 0 applies no filter, index 1 gives hidden = 0 and index 2 gives hidden = 1.
            if (cmbHideData.SelectedIndex > 0)
            {
                where += string.Format(" AND a.hidden = {0}", cmbHideData.SelectedIndex - 1);
            }

            if (where != string.Empty)
            {
                // Substring(4) drops the leading " AND". For example, " AND a.hidden = 0" becomes
                // " WHERE a.hidden = 0".
                query += " WHERE" + where.Substring(4);
            }

            query += " ORDER BY a.code";

            // When checked, the query is wrapped to return at most the box's row count.
            if (searchLimitBox.IsChecked == true)
            {
                query = GVar.Db.MakeSqlLimit(query, searchLimitBox.GetIntValue());
            }

            if (m_dtTable != null) { m_dtTable.Dispose(); }
            m_dtTable = GVar.Db.GetDataTable(query);
            dataGrid_Before.ItemsSource = m_dtTable;
        }
        private void Search_After_Grid()
        {
            string query = GetSqlSelect_After();
            string where = string.Empty;

            where += string.Format(" AND a.lv = {0}", 2);

            if (where != string.Empty)
            {
                query += " WHERE" + where.Substring(4);
            }

            // Rows are grouped by the first 6 characters of code2, then by lv, then by the numeric
            // sort value, with an empty sort counted as 999 so it comes last. Remaining ties are
            // ordered by code2 from character 7 on.
            query = query + "  ORDER by  substring(a.code2, 1, 6), a.lv, CAST(case when a.sort='' then 999 ELSE a.sort end AS unsigned), substring(a.code2, 7, 9) ";

            if (m_dtTable != null) { m_dtTable.Dispose(); }
            m_dtTable = GVar.Db.GetDataTable(query);
            // Rows are keyed on "code".
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            dataGrid_After.ItemsSource = m_dtTable;
        }

        private void Search_Move_Grid()
        {
            string query = GetSqlSelect_Before();
            string where = string.Empty;

            where += string.Format(" AND b.code = {0}", m_code);

            if (where != string.Empty)
            {
                query += " WHERE" + where.Substring(4);
            }

            query += " ORDER BY a.code asc";

            if (m_dtTable != null) { m_dtTable.Dispose(); }
            m_dtTable = GVar.Db.GetDataTable(query);
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            dataGrid_Move.ItemsSource = m_dtTable;
        }
        #endregion


        #region 이동 버튼

        /// <summary>
        /// 이동 버튼 클릭
        /// </summary>
        private void btnv_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid_Before.VisibleRowCount == 0) { return; }

            bool flag_chkd = false;
            // This loop only detects whether any product row is selected.
            foreach (DataRowView dr in dataGrid_Before.SelectedItems)
            {
                flag_chkd = true;
            }
            if (!flag_chkd)
            {
                MessageBox.Show("이동할 부품이 선택되지 않았습니다!", "확인");
                return;
            }

            // The target is the focused row of dataGrid_After. The name in the prompt is
            // m_code_name, which CurrentItemChanged set.
            if (dataGrid_After.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("이동할 소분류를 선택하십시오!");
                return;
            }

            if (MessageBox.Show(string.Format("현재 선택된 부품을 소분류[{0}]로 이동하시겠습니까?", m_code_name), "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)
                                                              != MessageBoxResult.Yes)
            {
                return;
            }
            DataRowView drw = dataGrid_After.GetRow(dataGrid_After.View.FocusedRowHandle) as DataRowView;


            bool flag_suc = false;
            foreach (DataRowView dr in dataGrid_Before.SelectedItems)
            {

                // Each selected product gets its own update, using the product code and the target
                // category code.
                flag_suc = Move_Product(int.Parse(dr["code"].ToString()), int.Parse(drw["code"].ToString()));

                // The loop stops at the first failure. Products earlier in the loop have already
                // been sent to UpdateRow_Move.
                if (flag_suc == false)
                {
                    break;
                }
            }

            if (flag_suc == false)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }


            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this, showMs: 1000);


            // Reloads the target category's list, clears the selection and re-queries
            // dataGrid_Before.
            Search_Move_Grid();
            dataGrid_Before.UnselectAll();
            Search_Before_Grid();

        }

        private bool Move_Product(int _code, int _prod_cate_code)
        {
            // The single template row is reused for every product, and its previous values are
            // replaced.
            DataRow drTable_Save = m_dtTable_Save.Rows[0];



            TableBase.ChangedAssign(drTable_Save, "code", _code);
            TableBase.ChangedAssign(drTable_Save, "prod_cate_code", _prod_cate_code);

            if (DbUpdate() == false) { return false; }
            return true;
        }

        private bool DbUpdate()
        {
            // Stamps the login user as updater before the row is passed to UpdateRow_Move.
            m_dtTable_Save.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;

            return m_dbObject.UpdateRow_Move(m_dtTable_Save.Rows[0], true);
        }


        #endregion

        /// <summary>
        /// 숨김구분 변경시 조회
        /// </summary>
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns on an initial selection (nothing removed) or an empty combo, so only user
            // changes save and query.
            if (e.RemovedItems.Count == 0 || cmbHideData.Items.Count == 0) { return; }

            if (cmbHideData.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbHideData", cmbHideData.SelectedIndex.ToString());
            }
            else
            {
                // If nothing is selected, the previously saved value is written back unchanged.
                m_cfgForm.SetValue("cmbHideData", m_cfgForm.GetValue("cmbHideData", "0"));
            }

            Search_Before_Grid();
        }
        private void cmbProductCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.RemovedItems.Count == 0 || cmbProductCategory.Items.Count == 0)
            {
                return;
            }

            if (cmbProductCategory.SelectedValue != null)
            {
                // Stores the category value. The query reads it again from the combo.
                m_cfgForm.SetValue("cmbProductCategory", cmbProductCategory.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbProductCategory", m_cfgForm.GetValue("cmbProductCategory", "-1"));
            }
            Search_Before_Grid();
        }


        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            // Writes "type" into the DataRow behind the focused row of dataGrid_Before.
            if (dataGrid_Before.View.FocusedRowHandle < 0) { return; }
            DataRowView drw = dataGrid_Before.GetRow(dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (drw != null)
            {
                drw.Row["type"] = true;
            }
        }

        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            if (dataGrid_Before.View.FocusedRowHandle < 0) { return; }
            DataRowView drw = dataGrid_Before.GetRow(dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (drw != null)
            {
                drw.Row["type"] = false;
            }
        }

        private void dataGrid_After_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // Item changes that carry no routed event are ignored.
            if (e.RoutedEvent == null)
            {
                return;
            }

            DataRowView drw = e.NewItem as DataRowView;
            // A missing row or an empty code resets m_code to -1. dataGrid_Move is reloaded in
            // both cases.
            if (drw != null && drw.Row["code"].ToString() != "")
            {
                m_code = int.Parse(drw.Row["code"].ToString());
                m_code_name = drw.Row["name3"].ToString();
                grb_MoveGrid.Header = string.Format("소분류명 : ({0})", drw.Row["name3"].ToString());
            }
            else
            {
                m_code = -1;
                grb_MoveGrid.Header = "선택된 소분류의 부품들";
            }
            Search_Move_Grid();
        }

        private void btnProduct_Click(object sender, RoutedEventArgs e)
        {
            ProductCategoryPopUpWindow fn = new ProductCategoryPopUpWindow(ProductCategoryPopUpWindow.ProductType.SEARCH);
            // The popup's owner is this window's own Owner, not this window.
            fn.Owner = this.Owner;
            bool? _bool = fn.ShowDialog();

            if (_bool == true)
            {
                // The popup's code2_sub result becomes the category filter, and dataGrid_Before is
                // re-queried.
                cmbProductCategory.SelectedValue = fn.Code2_Sub_Result;
                Search_Before_Grid();
            }
        }

        private void dataview_Before_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab moves focus to the category grid. The event is not marked handled, so Tab still
            // reaches the grid's own handling.
            if (e.Key == Key.Tab)
            {
                dataGrid_After.View.Focus();
            }
        }
    }
}
