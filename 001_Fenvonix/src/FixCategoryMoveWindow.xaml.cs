/*
 * Lets the user reattach one or more categories at level Lv_before, all sharing the parent of
 * Code_before, under a chosen category one level higher. After the load and permission checks, a
 * query fills the left grid with the siblings and the right grid with the candidate targets. The
 * move button writes each selected row's code and level, plus the target's, into the single row of
 * m_dtTable_Save. It then passes that row to m_dbObject.UpdateRow. The moved category's direct
 * children are re-saved through the same row, with the moved category as their parent.
 */
using System;
using System.Linq;
using System.Data;
using System.ComponentModel;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using Fenvonix;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// FixCategoryMoveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixCategoryMoveWindow : Window
    {
        /// <summary>
        /// Update object that receives the before/after row on every save.
        /// </summary>
        private FixCategoryMoveTable m_dbObject;
        /// <summary>
        /// Both grid searches assign this field and dispose the table it held before.
        /// </summary>
        private DataTable m_dtTable;        //조회테이블
        /// <summary>
        /// Single row filled in Window_Loaded; Move_ProdCategory and DbUpdate read Rows[0], so they
        /// need Window_Loaded to have run.
        /// </summary>
        private DataTable m_dtTable_Save;        //조회테이블

        /// <summary>
        /// Form settings are keyed by the class name, and the grid settings by the form settings'
        /// ID.
        /// </summary>
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        /// <summary>
        /// Set by the caller before the window loads, because InitSpread and both searches read
        /// these two values.
        /// </summary>
        public int Lv_before { get; set; }
        public int Code_before { get; set; }

        public FixCategoryMoveWindow()
        {
            InitializeComponent();

            m_dbObject = new FixCategoryMoveTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before the grids or the save table
            // are set up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { this.Close(); return; }

            InitSpread();

            string strSql = "";

            // The save row comes from a select on dual, so it holds one row with code_before,
            // lv_before, code_after and lv_after all at 0.
            strSql = GetSqlSelect_Save();

            if (m_dtTable_Save != null) m_dtTable_Save.Dispose();
            m_dtTable_Save = GVar.Db.GetDataTable(strSql, true, false);
        }

        private void InitSpread()
        {
            dataGrid_Before.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Simple,
               MjWpfControls.MjDataGrid.CustomSummaryType.None, true, null, false, true);
            dataGrid_After.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Simple,
               MjWpfControls.MjDataGrid.CustomSummaryType.None, true, null, false, true);

            // The headers follow the moved level: level 2 rows (small categories) go under level 1
            // targets (middle categories), whose parent column is the level 0 name.
            if (Lv_before == 2)
            {
                dataGrid_Before.Columns["name"].Header = "소분류명";
                dataGrid_After.Columns["name"].Header = "중분류명";
                dataGrid_After.Columns["parent_name"].Header = "대분류명";
            }
            else if (Lv_before == 1)
            {
                dataGrid_Before.Columns["name"].Header = "중분류명";
                dataGrid_After.Columns["name"].Header = "대분류명";
                // Level 0 targets have no parent category, so the parent column header is left
                // blank.
                dataGrid_After.Columns["parent_name"].Header = "";
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Uses the INPUT permission of FixCategoryManageWindow; without it the window closes
            // before any query runs.
            if (!GVar.Auth.CheckAuth("FixCategoryManageWindow", AuthorityType.INPUT, false, true, true))
            {
                this.Close(); return;
            }

            // Runs btnQuery_Click, so the first fill happens only after rendering and the
            // permission check.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The common closing step runs first, then each grid saves its own layout.
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid_Before.MjSaveLayout();
            dataGrid_After.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    // Each shortcut fires only with no modifier keys (F2 moves, F5 queries, Esc
                    // closes), and Handled stops the key going further.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnv);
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
            this.Close();
        }

        private string GetSqlSelect_Save()
        {
            string strRet = " select 0 as code_before, 0 as lv_before, 0 as code_after, 0 as lv_after" +
                            " from dual";
            return strRet;
        }

        /// <summary>
        /// The text ends inside an open subquery; Search_Before_Grid appends "code = X)" to close
        /// it, so every row shares the parent_code of Code_before. The constant false "type" column
        /// backs the check boxes.
        /// </summary>
        private string GetSqlSelect_Before()
        {
            string strRet = " select a.*, false as type from fix_category as a " +
                            " where " +
                            "  a.parent_code =  " +
                            "  (select parent_code from fix_category ";


            return strRet;
        }

        /// <summary>
        /// parent_name is looked up per row from the parent's code, and the name is indented by
        /// level (2 spaces for lv 1, 5 for lv 2) so the list reads as a tree.
        /// </summary>
        private string GetSqlSelect_After()
        {
            string strRet = " select " +
                            " a.code," +
                            " a.parent_code," +
                            " (select b.name from fix_category b" +
                            " where" +
                            " b.code = a.parent_code) as  parent_name," +
                            " a.code2," +
                            " case lv " +
                            " when 0 then a.name " +
                            " when 1 then concat('  ',a.name) " +
                            " when 2 then concat('     ',a.name) " +
                            " else " +
                            " a.name " +
                            " end as name, " +
                            " a.lv" +
                            " from fix_category as a";
            return strRet;
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            Search_Before_Grid();
            Search_After_Grid();

            // Focus goes to the left grid, where the rows to move are picked.
            dataGrid_Before.View.Focus();
        }

        private void Search_Before_Grid()
        {
            string sql = GetSqlSelect_Before();

            string where = string.Empty;
            where += string.Format(" code = {0})", Code_before);

            // The appended text, for example " WHERE code = 57)", finishes the subquery started in
            // GetSqlSelect_Before.
            if (where != string.Empty)
                sql += " WHERE" + where;

            // Groups by the first 6 characters of code2, then by level. An empty sort value is
            // treated as 999, so a row with sort '' comes after one with sort 5; the rest of code2
            // breaks ties.
            sql += " ORDER BY substring(a.code2, 1, 6), lv, CAST(case when a.sort='' then 999 ELSE a.sort end AS unsigned), substring(a.code2, 7, 9) ";

            if (m_dtTable != null) m_dtTable.Dispose();
            m_dtTable = GVar.Db.GetDataTable(sql, true, false);
            dataGrid_Before.ItemsSource = m_dtTable;
        }

        private void Search_After_Grid()
        {
            string sql = GetSqlSelect_After();

            string where = string.Empty;
            where += string.Format(" a.lv = {0}", Lv_before - 1);

            // Only rows exactly one level above the moved level are shown, for example lv 1
            // targets when Lv_before is 2.
            if (where != string.Empty)
                sql += " WHERE" + where;

            sql += " ORDER BY a.code2 asc";

            if (m_dtTable != null) m_dtTable.Dispose();
            m_dtTable = GVar.Db.GetDataTable(sql, true, false);
            // Gives the target table a primary key on code.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });
            dataGrid_After.ItemsSource = m_dtTable;
        }

        private void btnv_Click(object sender, RoutedEventArgs e)
        {
            int rowCount = dataGrid_Before.VisibleRowCount;

            bool isSelect = false;

            // With no rows in the left grid there is nothing to move, so the method returns
            // without a message.
            if (rowCount == 0) return;

            // The loop only tests whether at least one row is selected; it stops at the first one.
            foreach (object o in dataGrid_Before.SelectedItems)
            {
                DataRowView drv = (DataRowView)o;

                isSelect = true;
                break;
            }

            if (!isSelect)
            {
                MessageBox.Show("이동할 부품분류가 선택되지 않았습니다!", "확인");
                return;
            }
            if (dataGrid_After.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("이동될 분류부품을 선택하십시오!");
                return;
            }
            DataRowView drv2 = this.dataGrid_After.GetRow(this.dataGrid_After.View.FocusedRowHandle) as DataRowView;

            // The focused target must be exactly one level above; a lv 0 target for Lv_before 2 is
            // refused here.
            if (Lv_before-1 != int.Parse(drv2.Row["lv"].ToString()))
            {
                MessageBox.Show("선택한 레벨로는 이동할 수 없습니다.");
                return;
            }

            if (MessageBox.Show("현재 선택된 분류를 이동하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            bool bRet = false;

            // Every selected row moves under the same target. The loop stops at the first failed
            // save, and rows already saved stay saved.
            foreach (DataRowView drv1 in dataGrid_Before.SelectedItems)
            {
                bRet = Move_ProdCategory(int.Parse(drv1.Row["code"].ToString()), int.Parse(drv1.Row["lv"].ToString())
                    , int.Parse(drv2.Row["code"].ToString()), int.Parse(drv2.Row["lv"].ToString()));

                if (!bRet) break;
            }

            // bRet holds the result of the last save attempted, so any failure gives this message
            // and skips the requery.
            if (!bRet)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            else
            {
                FloatMsg.Show("자료가 저장되었습니다.", Owner, false, 1000);
                btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            // On success the dialog result is true, which closes the window when it was opened
            // with ShowDialog.
            this.DialogResult = true;
        }

        /// <summary>
        /// For example, moving code 57 (lv 1) under code 12 (lv 0) first saves 57, 1, 12, 0. Each
        /// child of 57, such as code 80 at lv 2, is then saved as 80, 2, 57, 1. Only direct
        /// children are visited; grandchildren are not queried.
        /// </summary>
        private bool Move_ProdCategory(int _code_before, int _lv_before, int _code_after, int _lv_after)
        {
            #region 이동할 대상의 code
            // The same row is overwritten for every save, so each UpdateRow call sees only the
            // latest four values.
            DataRow drSave = m_dtTable_Save.Rows[0];

            TableBase.ChangedAssign(drSave, "code_before", _code_before);
            TableBase.ChangedAssign(drSave, "lv_before", _lv_before);
            TableBase.ChangedAssign(drSave, "code_after", _code_after);
            TableBase.ChangedAssign(drSave, "lv_after", _lv_after);

            if (!DbUpdate()) return false;
            #endregion


            #region 하위 분류 업데이트
            string str_Sql = string.Empty;
            str_Sql = " select code, lv from fix_category ";
            // Children are found by parent_code equal to the moved code, after the moved row
            // itself has been saved.
            str_Sql += " where parent_code = " + _code_before.ToString();  //이동할 대상들의 parent_code

            DataTable dt1 = new DataTable();
            dt1 = GVar.Db.GetDataTable(str_Sql, true, false);

            if (dt1.Rows.Count > 0)
            {
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    DataRow dr = dt1.Rows[i];
                    if (!Move_ProdCategory_detail(int.Parse(dr["code"].ToString()), int.Parse(dr["lv"].ToString()), _code_before, _lv_before))
                        return false;
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Saves one child with the moved category as its parent; it does not look up further
        /// descendants.
        /// </summary>
        private bool Move_ProdCategory_detail(int _code_before, int _lv_before, int _code_after, int _lv_after)
        {
            DataRow drSave = m_dtTable_Save.Rows[0];

            TableBase.ChangedAssign(drSave, "code_before", _code_before);
            TableBase.ChangedAssign(drSave, "lv_before", _lv_before);
            TableBase.ChangedAssign(drSave, "code_after", _code_after);
            TableBase.ChangedAssign(drSave, "lv_after", _lv_after);

            if (!DbUpdate()) return false;

            return true;
        }


        /// <summary>
        /// Sends the shared save row, with the values most recently assigned by Move_ProdCategory
        /// or Move_ProdCategory_detail.
        /// </summary>
        private bool DbUpdate()
        {
            return m_dbObject.UpdateRow(m_dtTable_Save.Rows[0], true);
        }

        /// <summary>
        /// Sets the type column of the focused row, not necessarily the row whose check box raised
        /// the event.
        /// </summary>
        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            if (dataGrid_Before.View.FocusedRowHandle < 0) return;

            DataRowView drv = this.dataGrid_Before.GetRow(this.dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (drv != null)
                drv.Row["type"] = true;
        }

        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            if (dataGrid_Before.View.FocusedRowHandle < 0) return;

            DataRowView drv = this.dataGrid_Before.GetRow(this.dataGrid_Before.View.FocusedRowHandle) as DataRowView;

            if (drv != null)
                drv.Row["type"] = false;
        }

        /// <summary>
        /// Tab also moves focus to the target grid; the key is not marked handled.
        /// </summary>
        private void dataview_Before_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                this.dataGrid_After.View.Focus();
            }
        }






    }
}
