/*
 * Shows the fix_category rows as a three-level tree (lv 0, 1 and 2) in a grid and returns the row
 * the user picks through Code_Result, Code2_Result and Code2_Sub_Result. After the first render,
 * the window counts all rows in the table and clicks the query button, so a search runs before the
 * user types anything. Search_Grid builds the SQL from GetSqlSelect plus a name filter, reloads
 * m_dtTable and updates the counters. Picking a row by double-click or Enter runs SearchValue,
 * which checks the level against m_ProductType, fills the result properties and closes with
 * DialogResult true.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DevExpress.Xpf.Grid;

using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;

using ZalneVia;

using MjWpfControls;
using MjWpfForms;


namespace Fenvonix
{
    /// <summary>
    /// FixCategoryPopUpWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FixCategoryPopUpWindow : Window
    {

        /// <summary>
        /// SEARCH accepts a row of any level; INSERT limits both the query and the final pick to lv
        /// 2 rows.
        /// </summary>
        public enum FixType { SEARCH, INSERT }
        public FixType m_ProductType { get; set;}
        /// <summary>
        /// The three result properties are set only by SearchValue, so they are meaningful only
        /// after ShowDialog returned true.
        /// </summary>
        public int Code_Result { get; set; }
        public string Code2_Result { get; set; }
        public string Code2_Sub_Result { get; set; }


        DataTable m_dtTable;
        FixCategoryTable m_dbObject;
        

        IConfigManager m_cfgForm;// 폼설정
        IConfigManager m_cfgGrid;// 그리드설정


        public FixCategoryPopUpWindow(FixType _ProductType)
        {
            InitializeComponent();

            this.m_ProductType = _ProductType;

            m_dbObject = new FixCategoryTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        #region * 폼 메서드 ***********************************************************************************
        // 폼 로드시
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }

            InitSpread();

            txtName.Focus();
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Simple);
        }

        /// <summary>
        /// Stays -1 until Window_ContentRendered loads the real total, so a count shown before that
        /// reads "-1".
        /// </summary>
        int m_countAll = -1;

        // 폼이 보여질 때
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Counts the whole table without any filter, so txtDataCntAll shows all rows while
            // txtDataCntActive shows only the current result.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName);

            // Raising Click runs btnQuery_Click, which starts the first search with an empty name,
            // so every row matches LIKE '%%'.
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        // 폼 닫히기전
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Esc and F5 act only when no modifier key is held, so combinations such as
                    // Shift+F5 reach the focused control.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnClose.PerformClick();
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        btnQuery.PerformClick();
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 버튼, 메뉴 이벤트
        /// <summary>
        /// Flattens each row into name1/name2/name3 by its level: lv 0 puts its own name in name1,
        /// lv 1 puts it in name2 under cate1_name, and lv 2 puts it in name3 under cate1_name and
        /// cate2_name.
        /// </summary>
        private string GetSqlSelect()
        {
            string columns = string.Empty;
            string orderby = string.Empty;
            string find = string.Empty;

            string part_no_for_inq = GVar.LoginUser.OfficeCodeStr;

            // code2_sub is the code2 prefix for the row's level: 3 chars for lv 0, 6 for lv 1 and
            // the whole code2 for lv 2, so code2 "ABCDEFGHI" gives "ABC", "ABCDEF" or "ABCDEFGHI".
            // name_test indents the name by 2 spaces at lv 1 and 4 at lv 2.
            var sql = string.Empty
                + " select "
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
                + " from fix_category ";
            return sql;
        }

        // X 버튼 : 닫기
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RefreshDataCount()
        {
            // "#,##0" adds thousands separators, so 1234 is shown as "1,234".
            txtDataCntAll.Text = m_countAll.ToString("#,##0");
            txtDataCntActive.Text = m_dtTable.Rows.Count.ToString("#,##0");
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            Search_Grid();
        }
        private void Search_Grid()
        {
            string sComQuery = GetSqlSelect();
            string sFindQuery = string.Empty;

            // Backslashes are doubled and single quotes doubled so the typed text stays inside the
            // quoted LIKE pattern; for example, O'Neil becomes O''Neil.
            string sFind1 = txtName.Text.Replace("\\", "\\\\").Replace("'", "''");

           // The same text is matched against the row's own name and both parent names, so
           // searching for a top-level name also returns its child rows.
           sFindQuery += string.Format(" (name like '%{0}%' or ", sFind1);
                sFindQuery += string.Format(" cate2_name like '%{0}%' or ", sFind1);
                sFindQuery += string.Format(" cate1_name like '%{0}%') ", sFind1);

            if (this.m_ProductType == FixType.INSERT)
                sFindQuery += " AND lv = 2";

            // sFindQuery always holds the LIKE clause at this point, so WHERE is always appended.
            if (sFindQuery != string.Empty)
            {
                sComQuery += " WHERE" + sFindQuery;
            }

            // Rows are grouped by the first 6 chars of code2, then by level, then by sort read as
            // an unsigned number, where an empty sort counts as 999 and so falls after set values,
            // and finally by the rest of code2.
            sComQuery += "  ORDER by  substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";
            
            // The previous table is disposed before the new one replaces it as the grid source.
            if(m_dtTable != null)
            {
                m_dtTable.Dispose();
                m_dtTable = null;
            }
            m_dtTable = GVar.Db.GetDataTable(sComQuery);
            dataGrid1.ItemsSource = m_dtTable;

            RefreshDataCount();
            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
        }
        #endregion

        #region * 컨트롤 이벤트 ***********************************************************************************
        private void txtName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    btnQuery.PerformClick();
                    e.Handled = true;
                    break;
                default:
                    break;
            }
            
        }
        #endregion

        private void dataGrid1_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Uses the focused row handle instead of e, and returns when no data row is focused,
            // such as when the grid is empty.
            var row = dataGrid1.GetRow(this.dataGrid1.View.FocusedRowHandle) as DataRowView;

            if (row == null)
            {
                return;
            }

            var name0 = row.Row["name1"].ToString();
            var name1 = row.Row["name2"].ToString();
            var name2 = row.Row["name3"].ToString();
            Int32 lv =  Convert.ToInt32(row.Row["lv"].ToString());

            // Builds a path like "A > B > C" from the flattened names; a level other than 0 to 2
            // leaves the label unchanged.
            if(lv == 0)
                    labPath.Content = name0;
            else if(lv == 1)
                labPath.Content = name0 + " > " + name1;
            else if (lv == 2)
                labPath.Content = name0 + " > " + name1 + " > " + name2; 

        }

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

        private void SearchValue()
        {
        
            var row = dataGrid1.GetRow(this.dataGrid1.View.FocusedRowHandle) as DataRowView;

            if (row == null)
            {
                return;
            }

            Int32 lv = Convert.ToInt32(row.Row["lv"].ToString());

            // In INSERT mode a non-lv-2 row shows a message and returns without setting results,
            // so the window stays open.
            switch (this.m_ProductType)
            {
                case FixType.SEARCH:

                    break;
                case FixType.INSERT:

                    if(lv != 2)
                    {
                        MessageBox.Show("소분류만 선택가능합니다!");
                        return;
                    }

                    break;
            }


            this.Code_Result = Convert.ToInt32(row.Row["code"].ToString());
            this.Code2_Result = row.Row["code2"].ToString();
            this.Code2_Sub_Result = row.Row["code2_sub"].ToString();

            
            // Setting DialogResult to true ends ShowDialog with true, which tells the caller to
            // read the result properties.
            DialogResult = true;

            Close();
            
        }
    }
}
