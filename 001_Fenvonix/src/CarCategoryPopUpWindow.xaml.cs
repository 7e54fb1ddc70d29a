/*
 * Lets the user pick a car category from the three-level car_category hierarchy, either at any
 * level (SEARCH) or only at level 2 (INSERT). Once the window has rendered, it counts every row in
 * the table and runs the first query. Search_Grid adds a name filter and an ordering to the SELECT
 * from GetSqlSelect, binds the resulting DataTable to the grid and refreshes the counters. Moving
 * the focus shows the focused row's path, and Enter or a double-click in the grid hands the row's
 * codes back through the result properties with DialogResult true. Form and grid layout settings
 * are loaded in the constructor and saved when the window closes.
 */
namespace Fenvonix
{
	using System;
	using System.Data;
	using System.Windows;
	using System.Windows.Input;
	using ZalneVia;
	using Fenvonix.Modules;
	using MjWpfControls;
	using DbObject;
	using MjWpfForms;

	public partial class CarCategoryPopUpWindow : System.Windows.Window
	{
        /// <summary>
        /// Set at construction; INSERT limits the listed rows to lv 2 and refuses to return any
        /// other level, while SEARCH accepts every level.
        /// </summary>
        public enum ProductType
        {
            SEARCH,
            INSERT
        }

        public ProductType m_ProductType { get; set; }
		CarCategoryTable  m_dbObject;
		/// <summary>
		/// Result of the latest query and the grid's ItemsSource; it is disposed and replaced on
		/// each search.
		/// </summary>
		DataTable  m_dtTable;
		/// <summary>
		/// Stays -1 until Window_ContentRendered stores the table's total row count.
		/// </summary>
		int  m_countAll = -1;


		IConfigManager  m_cfgForm;
		/// <summary>
		/// Looked up by the form config's ID, so m_cfgForm must be loaded first, as the constructor
		/// does.
		/// </summary>
		IConfigManager  m_cfgGrid;


        /// <summary>
        /// These three results are meaningful only after SearchValue has set DialogResult to true.
        /// </summary>
        public int Code_Result { get; set; }
        public string Code2_Result { get; set; }
        public string Code2_Sub_Result { get; set; }


        public CarCategoryPopUpWindow(CarCategoryPopUpWindow.ProductType _ProductType)
        {
            InitializeComponent();

            m_ProductType = _ProductType;
            m_dbObject = new CarCategoryTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the shared load check fails, the window closes before the grid is styled.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            InitSpread();

            txtName.Focus();
        }

        void InitSpread()
        {
            this.dataGrid1.SetMjStyle(m_cfgGrid, this);
        }

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// The total is taken only once, so the "all" counter shows the unfiltered table size
			// while the "active" counter follows each query.
			m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);
            // Raising Click runs btnQuery_Click, so the list fills without any user action.
            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
		}

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);

            this.dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape and F5 act only with no modifier key held, and they are marked handled so
            // that no other handler reacts to them.
            if (e.Key == Key.Escape)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    this.btnClose.PerformClick();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F5)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    this.btnQuery.PerformClick();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Flattens the hierarchy into columns: a row's own name goes in the column for its lv, and
        /// its parents come from cate1_name and cate2_name. A lv 1 row, for example, gets name1 =
        /// cate1_name, name2 = name and name3 = ''.
        /// </summary>
        private string GetSqlSelect()
        {
            string sql = string.Empty;

            int holding_ocode;
            string holding_cate_codes;

            holding_ocode = GVar.LoginUser.OfficeCode;
            holding_cate_codes = string.Empty;

            sql += " select ";

            sql += " ";
            sql += " case lv ";
            sql += " ";
            sql += " when 0 then name ";
            sql += " when 1 then cate1_name ";
            sql += " when 2 then cate1_name ";

            sql += " end as  name1, ";

            sql += " ";
            sql += " case lv ";
            sql += " when 0 then '' ";
            sql += " when 1 then name ";
            sql += " when 2 then cate2_name ";

            sql += " end as  name2, ";

            sql += " ";
            sql += " case lv ";

            sql += " when 0 then '' ";
            sql += " when 1 then '' ";
            sql += " when 2 then name ";

            sql += " end as  name3, code, code2,case lv  ";

            // code2_sub keeps the code2 prefix for the row's level: for an illustrative code2 of
            // "ABCDEFGHI", lv 0 gives "ABC", lv 1 gives "ABCDEF" and lv 2 gives the whole value.
            sql += " when 0 then left(code2,3) ";
            sql += " when 1 then left(code2,6) ";
            sql += " when 2 then code2 ";
            sql += " else ";
            sql += " code2 ";
            sql += " end as code2_sub , lv, ";

            sql += " case lv ";
            sql += " when 0 then name  ";
            // Indents two spaces per level so that the name alone reads as a tree.
            sql += " when 1 then concat('  ',name) ";
            sql += " when 2 then concat('    ',name) ";
            sql += " else ";
            sql += " name ";
            sql += " end as name_test ";

            // No WHERE or ORDER BY is added here; Search_Grid appends both.
            sql += " from car_category ";

            return sql;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void RefreshDataCount()
        {
            // "#,##0" adds thousands separators, so 12345 shows as "12,345".
            this.txtDataCntAll.Text = m_countAll.ToString("#,##0");
            this.txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }


        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            Search_Grid();
        }



        private void Search_Grid()
        {
            string sql = this.GetSqlSelect();

            string where = string.Empty;

            // Backslashes and single quotes are doubled before the text goes into the LIKE
            // literals, so O'Neil becomes O''Neil. Empty text gives '%%', which matches every
            // non-null name.
            string search_name = this.txtName.Text.Replace("\\", "\\\\").Replace("'", "''");
            where += string.Format("  (name like '%{0}%' or ", search_name);
            where += string.Format(" cate2_name like '%{0}%' or ", search_name);
            where += string.Format(" cate1_name like '%{0}%') ", search_name);

            // The OR group is parenthesised, so this AND applies to the whole name filter.
            if(m_ProductType == ProductType.INSERT)
            {
                where += " AND lv = 2";
            }

            // The name filter is always added above, so this branch always runs.
            if (where != string.Empty)
            {
                sql += " WHERE" + where;
            }


            // Rows sharing the first six characters of code2 stay together, with lower lv first.
            // Ties are ordered by numeric sort, where an empty sort counts as 999, and then by
            // code2 from its seventh character.
            sql += "  ORDER by  substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sql);
            
            this.dataGrid1.ItemsSource = m_dtTable;
            
            RefreshDataCount();

            if (m_dtTable.Rows.Count == 0)
            {
                // A floating message with the argument 1000 is shown when no row matches.
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false, 1000);
            }
        }
        
        private void txtName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnQuery.PerformClick();
                e.Handled = true;
            }
        }        
        /// <summary>
        /// Builds a " &gt; " path up to the focused row's level; a lv 2 row with names A, B and C
        /// shows "A &gt; B &gt; C". Any other lv leaves the label as it was.
        /// </summary>
        private void dataGrid1_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            DevExpress.Xpf.Grid.GridControl dataGrid = (DevExpress.Xpf.Grid.GridControl)sender;

            DataRowView view = dataGrid.GetRow(dataGrid.View.FocusedRowHandle) as DataRowView;
            if (view == null)
            {
                return;
            }

            string name1 = view.Row["name1"].ToString();
            string name2 = view.Row["name2"].ToString();
            string name3 = view.Row["name3"].ToString();
            int lv = int.Parse(view.Row["lv"].ToString());

            if (lv == 0)
            {
                
                this.labPath.Content = (name1);
            }
            else if (lv == 1)
            {

                this.labPath.Content = (name1 + " > " + name2);
            }
            else if (lv == 2)
            {
                this.labPath.Content = (name1 + " > " + name2 + " > " + name3);
            }
           
        }

         /// <summary>
         /// Enter confirms the focused row, but the key is not marked handled.
         /// </summary>
         private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchValue();
            }

        }
        private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            SearchValue();
        }

        /// <summary>
        /// In INSERT mode a row whose lv is not 2 gets a message box and the dialog stays open.
        /// Otherwise the row's code, code2 and code2_sub are copied out before DialogResult is set
        /// to true.
        /// </summary>
        void SearchValue()
        {
            DevExpress.Xpf.Grid.GridControl dataGrid = (DevExpress.Xpf.Grid.GridControl)this.dataGrid1;

            DataRowView view = dataGrid.GetRow(dataGrid.View.FocusedRowHandle) as DataRowView;
            if (view == null)
            {
                return;
            }
            int lv = int.Parse(view.Row["lv"].ToString());
            switch (m_ProductType)
            {
                case ProductType.SEARCH:
                    {
                        break;
                    }
                case ProductType.INSERT:
                    {
                        if (lv != 2)
                        {
                            MessageBox.Show("소분류만 선택가능합니다!");
                            return;
                        }
                        break;
                    }
            }
            this.Code_Result = int.Parse(view.Row["code"].ToString());
            this.Code2_Result = view.Row["code2"].ToString();
            this.Code2_Sub_Result = view.Row["code2_sub"].ToString();
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Builds an AND clause that keeps the codes linked to the login user's office in
        /// office_x_car_category. It also keeps lv 0 rows whose first three code2 characters, and
        /// lv 1 rows whose first six, match a linked category. Because the clause begins with "
        /// AND", it must follow an existing condition.
        /// </summary>
        private string getWhereSQL()
        {
            string where = string.Empty;
            int holding_ocode = GVar.LoginUser.OfficeCode;

            where += " AND code IN ( ";
            where += " select car_cate_code as code from office_x_car_category where ocode = " + holding_ocode.ToString();
            where += " UNION ALL ";
            where += " SELECT code ";
            where += " FROM car_category ";
            where += " WHERE ";
            where += " LEFT(code2,3) IN ( ";
            where += " SELECT ";
            where += " LEFT(code2,3) ";
            where += " FROM car_category ";
            where += " WHERE code IN ( ";
            where += " select car_cate_code as code from office_x_car_category where ocode = " + holding_ocode.ToString();
            where += " )) AND lv = 0  ";
            where += " UNION ALL ";
            where += " SELECT code ";
            where += " FROM car_category ";
            where += " WHERE ";
            where += " LEFT(code2,6) IN ( ";
            where += " SELECT ";
            where += " LEFT(code2,6) ";
            where += " FROM car_category ";
            where += " WHERE code IN ( ";
            where += " select car_cate_code as code from office_x_car_category where ocode = " + holding_ocode.ToString();
            where += " )) AND lv = 1) ";

            return where;
        }
    }
}
