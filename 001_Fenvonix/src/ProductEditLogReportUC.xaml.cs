/*
 * A report screen that lists product change log rows (edits and deletions) filtered by office,
 * date range and product, and shows them in a grid that can be printed or exported. Loading fills
 * the filter controls and, at most once per calendar day per PC, purges log rows older than a
 * year. A query builds SQL from the filters, runs it, and copies the rows into an empty table that
 * has the log's column layout. During that copy, column comments from the product table's rename
 * list replace the labels the database gave. Other screens can call SetResult to preset a product
 * and run the query at once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfForms;
using System.Data;
using System.Windows.Input;
using Fenvonix.Modules;
using Fenvonix.DbObject;

namespace Fenvonix
{
    public partial class ProductEditLogReportUC : MdiChildCommon
    {
        /// <summary>
        /// Raw result of the last query, kept so the next query can dispose it before replacing it.
        /// </summary>
        DataTable m_dtTable;
        /// <summary>
        /// Screen settings for this form, keyed by the class name; also holds the hide-price option
        /// read in GetSelectSql.
        /// </summary>
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        int m_DelCnt = 0;
        /// <summary>
        /// Product finder settings, created with multi-select on so the finder can return a code
        /// list instead of one code.
        /// </summary>
        ProductFindWindow.Params m_parm_prod;

        public ProductEditLogReportUC()
        {
            InitializeComponent();
            // The grid config is looked up by the form config's ID, so the form config must be
            // read first.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);// 화면환경정보 읽어오기
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID()); 
        }

        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            if (!InitControls())
            {
                Close();
            }

            // The stored value is a yyyy-MM-dd string in per-PC config, so the purge runs only on
            // the first load of each day on this PC.
            if (GVar.ConfigPC.GetValue("부품로그창_확인일자", "") != DateTime.Now.ToString("yyyy-MM-dd"))
            {
                DeleteOldLog();
                GVar.ConfigPC.SetValue("부품로그창_확인일자", DateTime.Now.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Removes product_log rows whose creation date is on or before the same day one year back;
        /// the comparison uses date parts only, so a row made exactly one year ago to the day is
        /// deleted too.
        /// </summary>
        private void DeleteOldLog()
        {
            string sSql = string.Empty;
            string sWhere = string.Empty;

            // old log는 1년치 보관
            sWhere = " DATE_FORMAT(data_created, '%Y-%m-%d') <= DATE_FORMAT(DATE_ADD(NOW(), INTERVAL -1 YEAR), '%Y-%m-%d')";

            sSql = " DELETE FROM product_log WHERE " + sWhere;

            GVar.Db.ExecuteNonQuery(sSql);
        }

        private void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // Saves form settings and then the grid layout so the next opening restores both.
            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns false only when the shared load step fails; the office list is filled here only
        /// if it is still empty, because SetResult may have filled it first.
        /// </summary>
        bool InitControls()
        {
            if (!LoadedCommon(m_cfgForm))
                return false;
            if (cmbOffice == null || cmbOffice.Items.Count == 0)
            {
                // The two branches differ only in the second argument passed to the office lookup;
                // both add an ALL top item and preselect the user's own office.
                if (GVar.ConfigDB.AddonOfficesDirector)
                    FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
                else
                    FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }

            // Non-admins are locked to their office unless the office-combo permission turns the
            // box back on, so that permission overrides the admin check.
            if (!GVar.LoginUser.IsAdmin)
            {
                cmbOffice.IsEnabled = false;
            }
            if (GVar.Auth.IsEnabledOfficeComboBox)
            {
                cmbOffice.IsEnabled = true;
            }

            m_parm_prod = new ProductFindWindow.Params("");
            m_parm_prod.IsAllowMultiSelect = true;
            fbProduct.Parms = m_parm_prod;
            
            InitSpread();

            return true;
        }

        void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.ReportsNotScrollConfig);
            cmbColapp_code.ItemsSource = GMod.GetCodeDictionary(14);
        }

        private void fbProduct_AfterFind(object sender, bool succ)
        {
            dataGrid1.ItemsSource = null;
        }

        private void cmbProductCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection with no removed item is the initial selection, not a user change, so it
            // is ignored; a real change clears the grid so stale results don't match the new
            // filter.
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;
        }

        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) 
                return;
            // Changing the office reruns the query at once instead of only clearing the grid.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void cmbDateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;
        }

        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            DataQuery();
        }

        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F5:
                    // Function keys act only when no modifier is held, so for example Ctrl+F5 does
                    // nothing here.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                    }
                    break;
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint);
                    }
                    break;
                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel);
                    }
                    break;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing needs the print permission; without it a message is shown and nothing
            // prints.
            if (!GVar.Auth.GetValue("(GV)PrintYn", Fenvonix.DbObject.AuthorityType.VIEW_OR_USE))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent content = new MjWpfControls.MjDataGridPrintContent();
            content.Header.Title = Title;
            content.Header.LeftText = GVar.LoginUser.OfficeName;
            content.IsLandscape = true;

            dataGrid1.PrintDialog(content, false);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1, false);
        }

        /// <summary>
        /// Builds the WHERE clause from the filters, runs the query, left-joins the rows to the
        /// rename list, and binds the copied rows to the grid.
        /// </summary>
        private void DataQuery()
        {
            string sSql = GetSelectSql();
            string sWhere = string.Empty;

            // Index 0 is the ALL item, so no office filter is added for it.
            if (cmbOffice.SelectedIndex > 0)
                sWhere += string.Format(" AND l.ocode = {0}", cmbOffice.SelectedValue);
 
            // Times are added to the two date texts so the range covers both end days fully.
            sWhere += string.Format(" AND l.data_created BETWEEN '{0}' AND '{1}' ", dtpDate.Text1 + " 00:00:00", dtpDate.Text2 + " 23:59:59");

            // 부품코드
            if (fbProduct.ResultMutiCode == "" || fbProduct.ResultMutiCode == null)
            {
                // Code must be numeric text here, because int.Parse throws otherwise; with no
                // usable code the typed text is matched as a name, with backslashes and single
                // quotes doubled, and no wildcards are added.
                if (fbProduct.Code != string.Empty && (int.Parse(fbProduct.Code) > 0))
                    sWhere += " AND l.pcode = " + int.Parse(fbProduct.Code);
                else if (fbProduct.Text != string.Empty)
                    sWhere += " AND m.name LIKE '" + fbProduct.Text.Replace("\\", "\\\\").Replace("'", "''") + "'";
            }
            else
            {
                // The multi-code result is placed straight after "l.pcode", so it must carry its
                // own operator and list.
                sWhere += string.Format(" AND l.pcode {0}", fbProduct.ResultMutiCode);
            }

            // The date clause is always added, so this is always true; Substring(4) strips the
            // leading " AND", turning " AND l.ocode = 3 AND ..." into " WHERE l.ocode = 3 AND
            // ...".
            if (sWhere != string.Empty)
            {
                sWhere = " WHERE" + sWhere.Substring(4);
            }

            sSql += sWhere;
            sSql += " ORDER BY l.logno";

            if (m_dtTable != null)
                m_dtTable.Dispose();

            m_dtTable = GVar.Db.GetDataTable(sSql);

            // Left join on the logged column name: a column found in the rename list takes its
            // comment, and any other row keeps the columns_text the SQL built.
            var d = from table_a in m_dtTable.AsEnumerable()
                    join table_b in ProductTable.ReturnRenameComment().AsEnumerable()
                    on (string)table_a["columns"] equals (string)table_b["name"] into dAB
                    from table_c in dAB.DefaultIfEmpty()
                    orderby (int)table_a["logno"]
                    select new
                    {
                        // Field types must match the database types, e.g. part is read as sbyte; a
                        // mismatch throws during the loop below.
                        logno = table_a.Field<int>("logno")
                        , part = table_a.Field<sbyte>("part")
                        , part_text = table_a.Field<string>("part_text")
                        , data_created = table_a.Field<DateTime>("data_created").ToString("yyyy-MM-dd HH:mm:ss")
                        , pcode = table_a.Field<int>("pcode")
                        , pcode1 = table_a.Field<string>("pcode1")
                        , pcode2 = table_a.Field<string>("pcode2")
                        , pname = table_a.Field<string>("pname")
                        , ocode = table_a.Field<int>("ocode")
                        , ocode_text = table_a.Field<string>("ocode_text")

                        , columns = table_a.Field<string>("columns")
                        , columns_text = (table_c == null ? table_a.Field<string>("columns_text") : table_c.Field<string>("comment"))
                        , before_data_text = table_a.Field<string>("before_data_text")
                        , after_data_text = table_a.Field<string>("after_data_text")
                        , window_name = table_a.Field<string>("windowname")
                        , window_name_text = table_a.Field<string>("window_name_text")
                        , remarks_text = table_a.Field<string>("remarks_text")

                        , data_creator = table_a.Field<int>("data_creator")
                        , data_creator_name = table_a.Field<string>("data_creator_name")};


            // "WHERE 1 != 1" returns no rows but gives a table with the log's columns plus the
            // alias columns, which the loop then fills.
            sSql = " SELECT l.logno, l.part, '' as part_text, l.pcode, l.pcode1, l.pname, l.data_created, l.ocode, '' as ocode_text, ";
            sSql += " l.columns, '' as columns_text, '' as before_data_text, '' as after_data_text,";

            sSql += " l.pcode2, ";

            sSql += " l.windowname as window_name, '' as window_name_text, '' as remarks_text, l.data_creator, '' as data_creator_name, ";
            sSql += " l.pc_mac, l.pc_ip, l.pc_name, l.app_ver, l.app_code ";
            sSql += " FROM product_log as l ";
            sSql += " WHERE 1 != 1; ";

            var dt = GVar.Db.GetDataTable(sSql);

            // renaming
            foreach (var item in d)
            {
                DataRow newRow = dt.NewRow();

                newRow["logno"] = item.logno;
                newRow["part"] = item.part;
                newRow["part_text"] = item.part_text;
                newRow["data_created"] = item.data_created;
                newRow["pcode"] = item.pcode;
                newRow["pcode1"] = item.pcode1;
                newRow["pcode2"] = item.pcode2;
                newRow["pname"] = item.pname;
                newRow["ocode"] = item.ocode;
                newRow["ocode_text"] = item.ocode_text;

                newRow["columns"] = item.columns;
                newRow["columns_text"] = item.columns_text;
                newRow["before_data_text"] = item.before_data_text;
                newRow["after_data_text"] = item.after_data_text;
                // windowname from the raw query goes into window_name here; pc_mac, pc_ip,
                // pc_name, app_ver and app_code are left unset.
                newRow["window_name"] = item.window_name;
                newRow["window_name_text"] = item.window_name_text;
                newRow["remarks_text"] = item.remarks_text;

                newRow["data_creator"] = item.data_creator;
                newRow["data_creator_name"] = item.data_creator_name;
                
                dt.Rows.Add(newRow);
            }

            dataGrid1.ItemsSource = dt;

            // The empty check uses the raw result, whose row count equals the copied table's
            // because every raw row is copied.
            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
            (dataGrid1 as DevExpress.Xpf.Grid.GridControl).View.Focus();
        }

        /// <summary>
        /// Builds the SELECT and FROM part of the query; DataQuery adds WHERE and ORDER BY.
        /// </summary>
        private string GetSelectSql()
        {
            string sSql = string.Empty;
            string sIf1 = string.Empty;
            string sIf2 = string.Empty;

            sSql += "SELECT ";
            sSql += " distinct l.*, ";
            // part 0 gets the first label and any other value gets the second.
            sSql += " IF(l.part = 0, '수정', '삭제') AS part_text,";
            // 원가 안보이게
            if (!GVar.Auth.IsShowBuyPrice)
            {
                // sIf1 and sIf2 are always set together: an open CASE that masks buyprice values,
                // closed in the block below.
                sIf1 += " CASE WHEN l.columns = 'buyprice' then '*****' ";
                sIf2 += " CASE WHEN l.columns = 'buyprice' then '*****' ";
            }
            else
            {
                // Even a user allowed to see buy prices gets them masked when the saved hide-price
                // option is "True".
                if (m_cfgForm.GetValue("chkHidePrice", false.ToString()) == true.ToString())
                {
                    sIf1 += " CASE WHEN l.columns = 'buyprice' then '*****' ";
                    sIf2 += " CASE WHEN l.columns = 'buyprice' then '*****' ";
                }
            }

            // 부품로그 매입처 검색 로직 **********START**********
            if (!GVar.Auth.IsVisibleCustBuyInfo)
            {
                // Starts a CASE if none is open yet, so product_buy values are masked whether or
                // not buyprice masking is on; with both on, the result is "CASE WHEN ...
                // 'buyprice' then '*****' WHEN ... 'product_buy' then '*****' ELSE l.before_data
                // end".
                if (string.IsNullOrEmpty(sIf1)) sIf1 = " CASE";
                if (string.IsNullOrEmpty(sIf2)) sIf2 = " CASE";

                sIf1 += " WHEN l.table_name = 'product_buy' then '*****' ELSE l.before_data end AS before_data_text,";
                sIf2 += " WHEN l.table_name = 'product_buy' then '*****' ELSE l.after_data end AS after_data_text,";
            }
            else if (!string.IsNullOrEmpty(sIf2) && !string.IsNullOrEmpty(sIf1))
            {
                // Only buyprice masking is open here, so the CASE is closed with the raw value as
                // its ELSE.
                sIf1 += " ELSE l.before_data end AS before_data_text,";
                sIf2 += " ELSE l.after_data end AS after_data_text,";
            }
            else
            {
                // No masking at all: the raw values are selected under the same aliases.
                sIf1 += " l.before_data AS before_data_text,";
                sIf2 += " l.after_data AS after_data_text, ";
            }
            // 부품로그 매입처 검색 로직 **********END**********

            sSql += sIf1 + sIf2;
            // For part 0 the code and name come from the current product row; otherwise they come
            // from the values saved in the log, and the LEFT JOIN leaves m null when no product
            // row matches.
            sSql += "CASE WHEN l.part = 0 then m.code1 ELSE l.pcode1 END AS code1,";
            sSql += "CASE WHEN l.part = 0 then m.name ELSE l.pname END AS pname,";
            sSql += " o.comp_name AS ocode_text,";
            sSql += " CASE WHEN l.part = 0 THEN ";
            // The column comment is cut at the first '(', '[' or '{' after its first character, so
            // "Price(VAT)" gives "Price"; a bracket at position 1 fails the >1 test and the next
            // rule is tried.
            sSql += " CASE WHEN INSTR(col.COLUMN_COMMENT, '(') > 1 THEN left(col.COLUMN_COMMENT, instr(col.COLUMN_COMMENT, '(') -1) ";
            sSql += " WHEN instr(col.COLUMN_COMMENT, '[') > 1 THEN left(col.COLUMN_COMMENT, instr(col.COLUMN_COMMENT, '[') -1) ";
            sSql += " WHEN instr(col.COLUMN_COMMENT, '{') > 1 THEN left(col.COLUMN_COMMENT, instr(col.COLUMN_COMMENT, '{') -1) ";
            // Without a comment, the raw column name is shown.
            sSql += " ELSE IFNULL(col.COLUMN_COMMENT, l.columns) END ";
            sSql += " ELSE l.columns END AS columns_text, ";
            sSql += " e.name AS data_creator_name,";
            sSql += " cd.remarks AS window_name_text";
            if (!GVar.Auth.IsVisibleCustBuyInfo)
                sSql += ", CASE WHEN l.table_name = 'product_buy' then '*****' ELSE l.remarks end AS remarks_text ";
            else
                sSql += ", l.remarks AS remarks_text ";
            // The joins are nested in parentheses, one pair per join; the INNER JOINs drop log
            // rows with no matching office or employee.
            sSql += " FROM (((((";            
            sSql += "product_log AS l ";
            sSql += " INNER JOIN offices AS o ON l.ocode = o.code ) ";
            sSql += " INNER JOIN employees AS e ON l.data_creator = e.code ) ";
            sSql += " LEFT JOIN product_m AS m ON l.pcode = m.code ) ";
            // Matches only the current schema's column metadata, so same-named tables in other
            // schemas don't add rows.
            sSql += " LEFT JOIN `information_schema`.`COLUMNS` AS col ON l.table_name = col.TABLE_NAME AND l.`columns` = col.COLUMN_NAME AND col.TABLE_SCHEMA = SCHEMA()) ";
            sSql += " LEFT JOIN code_dictionary AS cd ON cd.cate_code = 27 AND  l.windowname = cd.name ) ";
            
            return sSql;
        }

        private void cmbStoreHouses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            dataGrid1.ItemsSource = null;

        }
        /// <summary>
        /// Lets another screen preset a product and run the query; it returns without doing
        /// anything when the code is not positive or the name is empty.
        /// </summary>
        public void SetResult(int iPcode = 0, string sPname = "")
        {
            if (iPcode <= 0 || string.IsNullOrEmpty(sPname))
                return;
            fbProduct.SetTextCode(iPcode, sPname);
            // May run before Loaded, so the office list is filled here the same way InitControls
            // does.
            if (cmbOffice == null || cmbOffice.Items.Count == 0)
            {
                if (GVar.ConfigDB.AddonOfficesDirector)
                    FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
                else
                    FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
