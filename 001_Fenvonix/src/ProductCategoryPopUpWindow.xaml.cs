/*
 * Shows a dialog that lists product categories from a three-level tree (lv 0, 1 and 2) in a grid,
 * filters them by name, and returns the row the user picks. The constructor sets the mode and the
 * config objects. After the window renders, the total row count is read and a query click is
 * raised, so Search_Grid builds the SQL from GetSqlSelect plus a name filter, rebinds the grid and
 * refreshes the counts. Moving the grid focus shows the row's path in a label. Enter or a
 * double-click runs SearchValue, which in INSERT mode accepts only lv 2 rows, copies the codes
 * into the result properties and closes with DialogResult true.
 */
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// ProductCategoryPopUpWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProductCategoryPopUpWindow : Window
    {
        #region [1] Member Variable Area

        #region 1-2) ADO.NET

        /// <summary>
        /// Table helper, used here only for its TableName when counting all rows.
        /// </summary>
        private ProductCategoryTable m_dbObject = null;
        /// <summary>
        /// Current query result bound to the grid; it is replaced on each search, and the old one
        /// is disposed.
        /// </summary>
        private DataTable m_dtTable = null;

        #endregion	// End of 1-2).

        #region 1-3) Configuration

        /// <summary>
        /// Form config passed to the shared load and close routines; the load routine can refuse to
        /// open the window.
        /// </summary>
        private IConfigManager m_cfgForm = null;
        private IConfigManager m_cfgGrid = null;

        #endregion	// End of Configuration area.

        #region 1-4) 기타 변수

        /// <summary>
        /// Total row count of the table, -1 until Window_ContentRendered fills it; every
        /// RefreshDataCount shows it unchanged.
        /// </summary>
        private int m_countAll = -1;

        #endregion	// End of 1-4).

        #endregion	// End of [1].

        /// <summary>
        /// 팝업 창 컨스트럭터
        /// </summary>
        /// <param name="_ProductType"></param>
        public ProductCategoryPopUpWindow(ProductType _ProductType)
        {
            InitializeComponent();

            // ProductType
            this.m_ProductType = _ProductType;

            // ADO.NET 초기화
            this.m_dbObject = new ProductCategoryTable(GVar.Db);

            // Configuration Manager 초기화.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            // Grid config is keyed by the form config's ID, so this line needs m_cfgForm created
            // on the line before.
            this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());
        }
        /// <summary>
        /// Mode chosen by the caller: INSERT limits both the list and the pick to lv 2 rows, while
        /// SEARCH accepts any level.
        /// </summary>
        public enum ProductType
        {
            SEARCH = 0,
            INSERT = 1
        }
        #region [3] Form 이벤트 처리 함수 모음.

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load routine reports failure, the window closes before the grid is set
            // up.
            if (GMod.WindowLoadedCommon(this, this.m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            InitSpread();

            this.txtName.Focus();
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.NONE_INSERT_UPDATE_DELETE);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Counted with an empty filter string, so it does not change with later searches,
            // while the active count follows the filter.
            this.m_countAll = GVar.Db.GetRowCount(this.m_dbObject.TableName, "", false);

            // Raising the Click event runs btnQuery_Click, so the grid is filled as soon as the
            // window is first shown.
            this.btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the form settings and the grid layout on every close, including the close
            // after a pick.
            GMod.WindowClosingCommon(this, this.m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Only a bare Escape or F5 is handled; with Ctrl, Shift or Alt held, the key
                    // passes on.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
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

        #endregion	// End of [3].

        #region [5] 조회 쿼리 SQL 모음.

        private string GetSqlSelect()
        {
            string branch = string.Empty;
            var officeCode = GVar.LoginUser.OfficeCode;

            // Flattens each row into three name columns by level: lv 0 fills name1 from its own
            // name, lv 1 uses cate1_name and then its own name, and lv 2 uses cate1_name,
            // cate2_name and then its own name. code2_sub cuts code2 by level; for a code2 of
            // 101203305 it is 101 at lv 0, 101203 at lv 1 and the whole value at lv 2. name_test
            // indents the name by two spaces per level.
            string sql = " select "
                + "  case lv "
                + "  when 0 then name "
                + "  when 1 then cate1_name "
                + "  when 2 then cate1_name "
                + "  end as  name1, "
                + "  case lv "
                + "  when 0 then '' "
                + "  when 1 then name "
                + "  when 2 then cate2_name "
                + "  end as  name2, "
                + "  case lv "
                + "  when 0 then '' "
                + "  when 1 then '' "
                + "  when 2 then name "
                + "  end as  name3, code, code2,case lv  "
                + " when 0 then left(code2,3) "
                + " when 1 then left(code2,6) "
                + " when 2 then code2 "
                + " else "
                + " code2 "
                + " end as code2_sub , lv, "
                + " case lv "
                + " when 0 then name  "
                + " when 1 then concat('  ',name) "
                + " when 2 then concat('    ',name) "
                + " else "
                + " name "
                + " end as name_test "
                + " from product_category ";


            return sql;
        }

        #endregion	// End of [5].

        #region [7] ToolBar 이벤트 처리 함수 모음.

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RefreshDataCount()
        {
            // Formats with thousands separators, so 12345 becomes 12,345.
            this.txtDataCntAll.Text = this.m_countAll.ToString("#,##0");
            this.txtDataCntActive.Text = this.m_dtTable.Rows.Count.ToString("#,##0");
        }


        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            Search_Grid();
        }

        private void Search_Grid()
        {
            string sql = GetSqlSelect();
            string where = string.Empty;


            // Backslashes are doubled and single quotes are doubled before the text goes into the
            // LIKE literals, so a'b becomes a''b. An empty box gives %% and matches every non-null
            // name.
            var name = this.txtName.Text.Replace("\\", "\\\\").Replace("'", "''");          // 이름 WHERE 조건.
            where += string.Format(" (name like '%{0}%' or ", name);
            where += string.Format(" cate2_name like '%{0}%' or ", name);
            where += string.Format(" cate1_name like '%{0}%') ", name);
            
            // In INSERT mode only lv 2 rows are listed, which matches the check in SearchValue.
            if (m_ProductType == ProductType.INSERT)
            {
                where += " AND lv = 2";
            }

            if (where != string.Empty)
            {
                sql += " WHERE" + where;
            }

            // Sorts by the first six characters of code2, then by level, then by sort as a number
            // (an empty sort counts as 999), then by the rest of code2.
            sql += "  ORDER by "
                + "  substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) "
                ;

            // ADO.NET
            if (this.m_dtTable != null)
            {
                // The previous table is disposed before the new one is bound.
                this.m_dtTable.Dispose();
            }
            this.m_dtTable = GVar.Db.GetDataTable(sql, true);

            // WPF GRID
            this.dataGrid1.ItemsSource = this.m_dtTable;

            // Data Count
            RefreshDataCount();

            // An empty result still rebinds the grid and updates the counts before the notice is
            // shown.
            if (this.m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
        }

        private void txtName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void dataGrid1_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            // Reads the focused row rather than the event's item; the result is null when no row
            // has focus.
            var row = this.dataGrid1.GetRow(this.dataGrid1.View.FocusedRowHandle) as DataRowView;
            if (row == null)
            {
                return;
            }

            string name1 = row.Row["name1"].ToString();
            string name2 = row.Row["name2"].ToString();
            string name3 = row.Row["name3"].ToString();
            int lv = int.Parse(row.Row["lv"].ToString());
            // An lv outside 0 to 2 leaves the label unchanged.
            if (lv == 0)
            {
                this.labPath.Content = name1;
            }
            else if(lv ==1)
            {
                this.labPath.Content = name1 + " > " + name2;
            }
            else if(lv == 2)
            {
                this.labPath.Content = name1 + " > " + name2 + " > " + name3;
            }
        }
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter picks the focused row; the key is not marked handled.
            if (e.Key == Key.Return)
            {
                SearchValue();
            }
        }

        private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SearchValue();
        }

        private void SearchValue()
        {
            var row = this.dataGrid1.GetRow(this.dataGrid1.View.FocusedRowHandle) as DataRowView;
            if (row == null)
            {
                return;
            }
            var lv = int.Parse(row.Row["lv"].ToString());
            switch (m_ProductType)
            {
                case ProductType.SEARCH:
                    break;
                case ProductType.INSERT:
                    // INSERT mode refuses lv 0 and lv 1 rows and keeps the dialog open.
                    if (lv != 2)
                    {
                        MessageBox.Show("소분류만 선택가능합니다!");
                        return;
                    }
                    break;
            }
            // The result properties are set only here, right before DialogResult becomes true, so
            // they hold a pick only when the dialog returns true.
            this.Code_Result = int.Parse(row.Row["code"].ToString());
            this.Code2_Result = row.Row["code2"].ToString();
            this.Code2_Sub_Result = row.Row["code2_sub"].ToString();
            this.DialogResult = true;
            Close();
        }
        #endregion	// End of [7].
        /// <summary>
        /// Set by the constructor and read by Search_Grid and SearchValue.
        /// </summary>
        public ProductType m_ProductType { get; set; }
        public int Code_Result { get; set; }
        public string Code2_Result { get; set; }
        public string Code2_Sub_Result { get; set; }
    }
}
