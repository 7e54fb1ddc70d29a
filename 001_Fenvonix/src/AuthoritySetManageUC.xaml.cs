/*
 * Lets an administrator edit which user groups may view, input, edit and delete each authority
 * item, using the authority_user_group, authority_category, authority_item and authority_set
 * tables. Three grids drive it: the focused user group and the checked or focused category feed
 * GetAuthoritySetSelectSql and AuthoritySetQuery, which rebuild m_dtSetTable and bind it to
 * dataGridSet. Ticking a cell, or the bulk grant and revoke buttons, writes straight to
 * authority_set through UpdateAuthSetTable, inserting a row the first time a group and item pair
 * is set and updating it afterwards. The category mode radio buttons narrow both the category list
 * and the item query to fixed sets of category codes. GetRowKeyTable is the shared helper that
 * turns a grid row handle into the key column of whichever grid it is given.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

using Fenvonix.DbObject;
using Fenvonix.Modules;

using DevExpress.Xpf.Grid;

using ZalneVia;

using MjWpfControls;

using MjWpfForms;

namespace Fenvonix
{
    /// <summary>
    /// AuthoritySetManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AuthoritySetManageUC : MdiChildCommon
    {
        /// <summary>
        /// Category codes used when btnMenu is checked; spliced verbatim into SQL IN lists, so it
        /// must stay a comma-separated list of numbers.
        /// </summary>
        private readonly string authority_category_Menu = "10, 20, 30, 40, 50, 60, 70";
        /// <summary>
        /// Category codes used when neither btnAll nor btnMenu is checked; the same format rule
        /// applies.
        /// </summary>
        private readonly string authority_category_Function = "0, 90";
        /// <summary>
        /// True until the first AuthoritySetQuery run; while true, that query skips the fallback
        /// filter on the focused category row, so the first load lists items of every category
        /// allowed by the radio buttons.
        /// </summary>
        private bool bFirstView = true;

        /// <summary>
        /// Result of AuthorityUserGroupQuery bound to dataGridUserGroup; disposed and replaced on
        /// each reload.
        /// </summary>
        private DataTable m_dtUserGroupTable;
        /// <summary>
        /// Item rows for the focused group, bound to dataGridSet. CheckAllAuth reads its row count
        /// for the progress bar, and UpdateAuthSetTable calls AcceptChanges on it after each
        /// successful write.
        /// </summary>
        private DataTable m_dtSetTable;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        /// <summary>
        /// Search field picker whose chosen fields and the txtFind text become an extra condition
        /// in AuthoritySetQuery; it lives as long as the screen and is closed in the Closing
        /// handler.
        /// </summary>
        private FindSetupWindow m_FindSetupWindow;

        public AuthoritySetManageUC()
        {
            InitializeComponent();

            // The grid config and the search setup config are both keyed off this form config's
            // ID, so it must be loaded first.
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
        }

        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common loading fails, the screen closes before any grid is styled or queried.
            if (InitControls() == false)
            {
                Close();
            }
        }

        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            // Only admins or office admins may use this screen; anyone else has it closed as soon
            // as it is rendered, before any data is loaded.
            if (GVar.LoginUser.IsAdminOrOfficeAdmin == false)
            {
                Close();
                return;
            }

            // [권한설정] 카테고리 순번 선택에 이벤트 처리로 자료가 2번 표시되므로 event 해제
            dataGridAuthorityCategory.CurrentItemChanged -= dataGridAuthorityCategory_CurrentItemChanged;
            AuthorityCategoryQuery();
            dataGridAuthorityCategory.CurrentItemChanged += dataGridAuthorityCategory_CurrentItemChanged;
            // The user group list is loaded after the category list; no item query is issued
            // directly here.
            AuthorityUserGroupQuery();
        }

        private  void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // The form config and the layouts of all three grids are saved before the search setup
            // window is closed.
            ClosingCommon(m_cfgForm);
            dataGridUserGroup.MjSaveLayout();
            dataGridAuthorityCategory.MjSaveLayout();
            dataGridSet.MjSaveLayout();

            m_FindSetupWindow.Close();
        }

        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5, F7 and F8 without modifiers act as the query, print and Excel buttons; with any
            // modifier held the key is left unhandled.
            switch (e.Key)
            {
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;

                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;

                case Key.F8:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Printing requires the (GV)PrintYn view-or-use permission; without it a message is
            // shown and nothing is printed.
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjDataGridPrintContent content = new MjDataGridPrintContent();
            content.Header.Title = Title;
            content.Header.LeftText = "사업장: " + GVar.LoginUser.OfficeName;
            // The header names the focused user group by reading its group_name cell, so a group
            // row must be focused.
            content.Header.CenterText = "권한그룹: " + dataGridUserGroup.GetCellValue(dataGridUserGroup.View.FocusedRowHandle, "group_name").ToString();
            content.IsLandscape = true;
            dataGridSet.PrintDialog(content);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Only the item grid is exported.
            GMod.ExportToExcel(dataGridSet);
        }

        private void btnUserGroupManage_Click(object sender, RoutedEventArgs e)
        {
            var window = new AuthorityUserGroupManageWindow();
            window.Owner = this.Owner;
            // Only a confirmed dialog triggers a reload, and items are re-queried only when the
            // group list still returns rows.
            if (window.ShowDialog() == true)
            {
                if (AuthorityUserGroupQuery() == true)
                {
                    AuthoritySetQuery();
                }
            }
        }

        private void btnAuthorityCopy_Click(object sender, RoutedEventArgs e)
        {
            var window = new AuthorityUserGroupCopyWindow();
            window.Owner = this.Owner;
            // After a confirmed copy the item grid is re-queried so the copied settings for the
            // focused group appear.
            if (window.ShowDialog() == true)
            {
                AuthoritySetQuery();
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            AuthoritySetQuery();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the item query directly and stops further handling of
            // the key.
            if (e.Key == Key.Return)
            {
                AuthoritySetQuery();
                e.Handled = true;
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // The picker opens centred on the button that launched it.
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        private void btnAllCheck_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation every visible eligible permission is switched on and saved at
            // once; the wait cursor covers the whole loop.
            if (MsgBox.ShowYesNo("검색된 권한에 대해서 전체 선택을 하시겠습니까?\n\n설정하신 권한은 바로 적용됩니다.", GMod.GetApplicationProductName(), false) == MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Wait;
                CheckAllAuth(true);
                this.Cursor = Cursors.Arrow;
            }
        }

        private void btnAllSel_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves two buttons: the one named btnAuthoritySet grants everything, any
            // other sender revokes everything, each after its own confirmation.
            if ((sender as System.Windows.Controls.Button).Name == "btnAuthoritySet")
            {
                if (MsgBox.ShowYesNo("검색된 권한에 대해서 전체 선택을 하시겠습니까?\n\n설정하신 권한은 바로 적용됩니다.", GMod.GetApplicationProductName(), false) == MessageBoxResult.Yes)
                {
                    this.Cursor = Cursors.Wait;
                    CheckAllAuth(true);
                    this.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                if (MsgBox.ShowYesNo("검색된 권한에 대해서 전체 해제를 하시겠습니까?\n\n설정하신 권한의 해제는 바로 적용됩니다.", GMod.GetApplicationProductName(), false) == MessageBoxResult.Yes)
                {
                    this.Cursor = Cursors.Wait;
                    CheckAllAuth(false);
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void dataGridUserGroup_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // Notifications carrying no routed event are ignored; otherwise the item query runs
            // through btnQuery.
            if (e.RoutedEvent == null)
                return;

            ControlsUtil.PerformClick(btnQuery);
        }

        private void dataGridAuthorityCategory_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // While categories are checked, the checked set drives the query, so moving focus
            // between category rows does not re-query.
            if(dataGridAuthorityCategory.SelectedItems.Count > 0)
            {
                return;
            }

            if (e.RoutedEvent == null)
                return;

            AuthoritySetQuery();
        }

        private void dataviewSet_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            if (e.RoutedEvent == null)
                return;

            // The focused row is remembered and put back if it moved during the save, keeping the
            // user on the row they edited. The new value is cast to bool, so this handler suits
            // only the check-box columns, and the write happens while the value is still changing.
            int rowHandle = dataGridSet.View.FocusedRowHandle;
            UpdateAuthSetTable(dataGridSet.View.FocusedRowHandle, e.Column.FieldName, (bool)e.Value);
            if (dataGridSet.View.FocusedRowHandle != rowHandle)
                dataGridSet.View.FocusedRowHandle = rowHandle;
        }

        #region 기본 함수
        private bool InitControls()
        {
            if (LoadedCommon(m_cfgForm) == false)
            {
                return false;
            }

            // Registers the item name as the only searchable field, matched with LIKE, then
            // restores the last used search selection.
            m_FindSetupWindow.AddA("a.name", "항목명", FindSetupWindow.OperatorType.LIKE, true);
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this.Owner;

            InitSpread();
            return true;
        }

        private void InitSpread()
        {
            // All three grids share m_cfgGrid for their layout settings.
            dataGridUserGroup.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READ_ONLY, MjDataGrid.CustomSummaryType.None, true, null);
            dataGridAuthorityCategory.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READ_ONLY, MjDataGrid.CustomSummaryType.None, true, null);
            dataGridSet.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.READ_ONLY, MjDataGrid.CustomSummaryType.None, true, null);
        }
        #endregion

        #region user group
        private bool AuthorityUserGroupQuery()
        {
            string strSql = GetAuthorityUserGroupSelectSql();
            // Group codes of 1 and below are left out of the list.
            strSql += " WHERE a.code > 1 ";
            strSql += " ORDER BY a.code ";

            if (m_dtUserGroupTable != null)
            {
                m_dtUserGroupTable.Dispose();
            }

            m_dtUserGroupTable = GVar.Db.GetDataTable(strSql);

            // With no rows a message is shown, the grid is not rebound and false is returned, so
            // callers skip the item query.
            if (m_dtUserGroupTable.Rows.Count < 1)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
                return false;
            }

            dataGridUserGroup.ItemsSource = m_dtUserGroupTable;
            return true;
        }

        private string GetAuthorityUserGroupSelectSql()
        {
            string strSql = string.Empty;
            strSql += " SELECT ";
            // The group_code alias is the key GetRowKeyTable reads for this grid.
            strSql += " a.code AS group_code, a.name AS group_name, a.remarks AS group_remarks ";
            strSql += " FROM authority_user_group AS a";

            return strSql;
        }
        #endregion

        #region AUTHORITY SET
        /// <summary>
        /// Builds the item query in stages: the base SELECT with joins, then conditions each
        /// starting with " AND ", then the first " AND" is cut off to form the WHERE. Example:
        /// checked categories 10 and 30 give "10,30," trimmed to "10,30", so strWhr begins " AND
        /// b.code IN (10,30 ) ", and Substring(4) turns it into " WHERE b.code IN (10,30 ) AND
        /// ...". Always returns true.
        /// </summary>
        private bool AuthoritySetQuery()
        {
            string strSql = GetAuthoritySetSelectSql();

            string strWhr = string.Empty;
            GetRowKeyTable(dataGridUserGroup.View.FocusedRowHandle, dataGridUserGroup);

            string strCategory = string.Empty;
            foreach (DataRowView drv in dataGridAuthorityCategory.SelectedItems)
            {
                strCategory += drv["category_code"].ToString() + ",";
            }
            if (strCategory != null && strCategory.Length > 0)
            {
                strWhr += " AND b.code IN (" + strCategory.Substring(0, strCategory.Length - 1) + " ) ";
            }

            // With no categories checked, the focused category row narrows the list to that one
            // category, except on the first run, when bFirstView suppresses it.
            if (dataGridAuthorityCategory.SelectedItems.Count == 0 && !bFirstView)
            {
                string strId = GetRowKeyTable(dataGridAuthorityCategory.View.FocusedRowHandle, dataGridAuthorityCategory);

                if (strId != null && strId.Length > 0)
                {
                    strWhr += " AND b.code = " + strId;
                }
            }

            if (bFirstView)
            {
                bFirstView = false;
            }

            // Free-text search applies only when text is entered and at least one field is chosen
            // in the picker, which builds the condition from the text.
            if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                strWhr += " AND " + m_FindSetupWindow.GetSQL(txtFind.Text, false, false);
            }

            // OptionsWindow_PC is excluded on every query, and HomeTaxReportUC as well unless the
            // AddonHomeTax option is on.
            strWhr += " AND a.code <> 'OptionsWindow_PC'";
            if (GVar.ConfigDB.AddonHomeTax == false)
            {
                strWhr += " AND a.code <> 'HomeTaxReportUC'";
            }

            // The exclusion above means strWhr is never empty here, so a WHERE clause is always
            // appended.
            if (strWhr != string.Empty)
            {
                strSql += " WHERE" + strWhr.Substring(4);
            }

            strSql += " ORDER BY b.code, a.name ";

            if (m_dtSetTable != null)
            {
                m_dtSetTable.Dispose();
            }

            m_dtSetTable = GVar.Db.GetDataTable(strSql);

            // The no-result message appears only for an empty search result; any other outcome,
            // including an empty list with no search text, shows the loaded message.
            if (m_dtSetTable.Rows.Count == 0 && txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
            }
            else
            {
                FloatMsg.Show("자료가 조회되었습니다.");
            }

            dataGridSet.ItemsSource = m_dtSetTable;

            // Focus returns to the user group grid after every reload.
            dataGridUserGroup.View.Focus();
            return true;
        }

        /// <summary>
        /// Reloads m_dtSetTable filtered only by the focused category, treating key 0 as no filter,
        /// without the search or item exclusions of AuthoritySetQuery; the new table is not bound
        /// to dataGridSet here.
        /// </summary>
        private void DataGridSetBasic()
        {
            string strSql = GetAuthoritySetSelectSql();

            string strWhr = string.Empty;

            string strCategory = GetRowKeyTable(dataGridAuthorityCategory.View.FocusedRowHandle, dataGridAuthorityCategory);
            if (strCategory != null && strCategory.Length > 0 && strCategory != "0")
            {
                strWhr += " AND b.code = " + strCategory;
            }

            if (strWhr != string.Empty)
            {
                strSql += " WHERE" + strWhr.Substring(4);
            }

            strSql += " ORDER BY b.code, a.name ";

            if (m_dtSetTable != null)
            {
                m_dtSetTable.Dispose();
            }

            m_dtSetTable = GVar.Db.GetDataTable(strSql);
        }

        /// <summary>
        /// Items are inner-joined with categories, so items without a matching category never
        /// appear, then left-joined with authority_set for the focused group. Where no
        /// authority_set row exists, IFNULL yields 0 in each allow column, so an item with no saved
        /// setting shows as unticked. The radio button filter sits in the inner join's ON clause,
        /// which narrows the result the same way a WHERE condition would.
        /// </summary>
        private string GetAuthoritySetSelectSql()
        {
            string strSql = string.Empty;
            strSql += " SELECT ";
            strSql += " b.name AS category_name, ";
            strSql += " a.code, a.auth_cate_code, ";
            strSql += "a.name, ";
            strSql += " a.view_auth_able, a.input_auth_able, a.edit_auth_able, a.del_auth_able,";
            strSql += " IFNULL(c.view_auth_allow, 0) AS view_auth_allow,";
            strSql += " IFNULL(c.input_auth_allow, 0) AS input_auth_allow,";
            strSql += " IFNULL(c.edit_auth_allow, 0) AS edit_auth_allow, ";
            strSql += " IFNULL(c.del_auth_allow, 0)  AS del_auth_allow ";
            strSql += " FROM";
            strSql += " (authority_item AS a";
            // The category table name and an extra join condition for alias b come from GMod
            // helpers.
            strSql += " INNER JOIN " + GMod.GetTransTable("authority_category") + " AS b ON (b.code = a.auth_cate_code" + GMod.GetTransWhr("b");

            if (btnAll.IsChecked == true)
            {
                strSql += "";
            }
            else if (btnMenu.IsChecked == true)
            {
                strSql += " AND b.code IN ( " + authority_category_Menu + " ) ";
            }
            else
            {
                strSql += " AND b.code IN ( " + authority_category_Function + " ) ";
            }

            // Closes the category join's ON parenthesis and the one opened before authority_item.
            strSql += " ))";

            strSql += " LEFT OUTER JOIN authority_set AS c ON ( c.auth_item_code = a.code";
            // Without a focused group row the group condition is skipped, and the left join then
            // matches authority_set rows of any group.
            var strGroup = GetRowKeyTable(dataGridUserGroup.View.FocusedRowHandle, dataGridUserGroup);
            if (strGroup != null && strGroup.Length > 0)
            {
                strSql += " AND c.auth_group_code = " + strGroup;
            }

            strSql += ") ";

            return strSql;
        }

        #endregion
        #region AuthorityCategory
        /// <summary>
        /// Reloads the category list for the current radio button; it returns true even when the
        /// result is empty.
        /// </summary>
        private bool AuthorityCategoryQuery()
        {
            string strSql = GetAuthorityCategorySelectSql();

            DataTable dtSet = GVar.Db.GetDataTable(strSql);

            dataGridAuthorityCategory.ItemsSource = dtSet;

            return true;
        }

        private string GetAuthorityCategorySelectSql()
        {
            string strSql = string.Empty;
            strSql += " SELECT ";
            strSql += " code AS category_code, name AS category_name ";
            strSql += " FROM ";
            strSql += " " + GMod.GetTransTable("authority_category");

            // Each branch puts a WHERE clause in place before the GetTransWhr suffix is appended
            // below.
            if (btnAll.IsChecked == true)
            {
                strSql += " WHERE 1=1 ";
            }
            else if (btnMenu.IsChecked == true)
            {
                strSql += " WHERE code IN ( " + authority_category_Menu + " ) ";
            }
            else
            {
                strSql += " WHERE code IN ( " + authority_category_Function + " ) ";
            }

            strSql += GMod.GetTransWhr(string.Empty);
            strSql += " ORDER BY code ";

            return strSql;
        }
        #endregion
        #region check all authorities
        /// <summary>
        /// Grants (true) or revokes (false) each permission an item allows, for every row currently
        /// visible in dataGridSet. Columns whose matching able flag is false are never touched.
        /// Items whose name contains any of four fixed phrases are handled apart: on grant they are
        /// switched off instead, on revoke they keep their current values. Example: a visible item
        /// with view and edit able and no matching phrase gets two cell updates and two database
        /// writes.
        /// </summary>
        private void CheckAllAuth(bool bAuth)
        {
            // The progress maximum is the table's row count, while the loop below steps once per
            // visible grid row.
            double maxCount = double.Parse(m_dtSetTable.Rows.Count.ToString());
            string strDisplayTitle = "권한설정중...";

            if (bAuth == false)
            {
                strDisplayTitle = "권한해제중...";
            }

            ProgressDialog progressDialog = new ProgressDialog();
            progressDialog.Show(this.Owner, strDisplayTitle, maxCount);

            // Rows are walked in the grid's visible order, and flags, keys and cells are all read
            // through the same grid row handle.
            for (int visibleIndex = 0; visibleIndex < dataGridSet.VisibleRowCount; visibleIndex++)
            {
                int row = dataGridSet.GetRowHandleByVisibleIndex(visibleIndex);
                DataRow dataRow = ((DataRowView)dataGridSet.GetRow(row)).Row;
                progressDialog.Increase();
                bool validSysAuth = dataRow["name"].ToString().Contains("제한")
                                    || dataRow["name"].ToString().Contains("타사업장 매입가 숨김")
                                    || dataRow["name"].ToString().Contains("재고이동 출고창고 고정")
                                    || dataRow["name"].ToString().Contains("[천년3S] 본인 자료만 사용")
                                    ;
                if (validSysAuth == false)
                {
                    // Each allowed column is set both in the grid cell and in authority_set so the
                    // display and the database stay in step.
                    if (Convert.ToBoolean(dataRow["view_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "view_auth_allow", bAuth);
                        UpdateAuthSetTable(row, "view_auth_allow", bAuth);
                    }

                    if (Convert.ToBoolean(dataRow["input_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "input_auth_allow", bAuth);
                        UpdateAuthSetTable(row, "input_auth_allow", bAuth);
                    }

                    if (Convert.ToBoolean(dataRow["edit_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "edit_auth_allow", bAuth);
                        UpdateAuthSetTable(row, "edit_auth_allow", bAuth);
                    }

                    if (Convert.ToBoolean(dataRow["del_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "del_auth_allow", bAuth);
                        UpdateAuthSetTable(row, "del_auth_allow", bAuth);
                    }
                }
                else if (bAuth == true)
                {
                    // Reached only when granting: items matching a phrase have each able column
                    // set to false.
                    if (Convert.ToBoolean(dataRow["view_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "view_auth_allow", !bAuth);
                        UpdateAuthSetTable(row, "view_auth_allow", !bAuth);
                    }

                    if (Convert.ToBoolean(dataRow["input_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "input_auth_allow", !bAuth);
                        UpdateAuthSetTable(row, "input_auth_allow", !bAuth);
                    }

                    if (Convert.ToBoolean(dataRow["edit_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "edit_auth_allow", !bAuth);
                        UpdateAuthSetTable(row, "edit_auth_allow", !bAuth);
                    }

                    if (Convert.ToBoolean(dataRow["del_auth_able"]).Equals(true))
                    {
                        dataGridSet.SetCellValue(row, "del_auth_allow", !bAuth);
                        UpdateAuthSetTable(row, "del_auth_allow", !bAuth);
                    }
                }     
            }
            // The saved message is shown regardless of what the individual UpdateAuthSetTable
            // calls returned.
            progressDialog.Close();

            FloatMsg.Show("자료가 저장되었습니다.", this);
        }
        #endregion

        /// <summary>
        /// Writes one permission flag for the focused user group and the item at _rowIndex straight
        /// to authority_set: an UPDATE when a row for that pair exists, otherwise an INSERT that
        /// sets only the given column plus the audit columns. Returns false when no row was
        /// affected; on success AcceptChanges clears pending change state in the loaded table.
        /// </summary>
        private bool UpdateAuthSetTable(int _rowIndex, string _column, bool _value)
        {
            System.Text.StringBuilder strWhr = new System.Text.StringBuilder();
            string strSql = string.Empty;

            string strUserGroupKey = GetRowKeyTable(dataGridUserGroup.View.FocusedRowHandle, dataGridUserGroup);
            string strItemKey = GetRowKeyTable(_rowIndex, dataGridSet);
            // Quotes in the item code are doubled because it goes inside a quoted SQL literal, so
            // O'X becomes 'O''X'; the group key is inserted unquoted.
            strItemKey = strItemKey?.Replace("'", "''");

            string strWhere = string.Format(" auth_group_code = {0} ", strUserGroupKey);
            strWhere += string.Format(" AND auth_item_code = '{0}' ", strItemKey);

            if (GVar.Db.IsExistRow("authority_set", strWhere) == true)
            {
                strSql = "UPDATE authority_set SET ";

                // strWhr first collects the SET assignments through UpdateAppendN, then receives
                // the WHERE clause, giving UPDATE authority_set SET ... WHERE ....
                GVar.Db.UpdateAppendN(strWhr, _column, _value);
                GVar.Db.UpdateAppendN(strWhr, "data_updated", "NOW()");
                GVar.Db.UpdateAppendN(strWhr, "data_updater", GVar.LoginUser.UserCode);

                strWhr.AppendFormat(" WHERE {0} = {1}", "auth_group_code", strUserGroupKey);
                strWhr.AppendFormat(" AND auth_item_code = '{0}'", strItemKey);
                strSql += strWhr.ToString();
            }
            else
            {
                strSql += " INSERT INTO authority_set ";
                strSql += string.Format(" ( auth_group_code, auth_item_code, {0}, data_created, data_creator, data_updater ) ", _column);
                strSql += " VALUES ( ";
                // The bool is formatted as True or False in the statement, and both creator and
                // updater get the current user's code.
                strSql += string.Format("{0}, '{1}', {2}, NOW(), {3}, {4}) ", strUserGroupKey, strItemKey, _value, GVar.LoginUser.UserCode, GVar.LoginUser.UserCode);
            }

            if (GVar.Db.ExecuteNonQuery(strSql) <= 0)
            {
                return false;
            }

            m_dtSetTable.AcceptChanges();
            return true;
        }

        /// <summary>
        /// Returns the key column of a row in one of the three grids: code for dataGridSet,
        /// category_code for dataGridAuthorityCategory, group_code for any other grid. A negative
        /// handle returns null, and a handle with no DataRowView falls back to row 0.
        /// </summary>
        private string GetRowKeyTable(int _rowHandle, MjDataGrid dataGrid)
        {
            if (_rowHandle < 0)
            {
                return null;
            }

            DataRowView drv = dataGrid.GetRow(_rowHandle) as DataRowView;
            if (drv == null)
            {
                drv = dataGrid.GetRow(0) as DataRowView;
            }

            // The first assignment picks code or group_code, and the second overrides it for the
            // category grid, so passing dataGridAuthorityCategory ends with category_code.
            string _columnName = dataGrid == dataGridSet ? "code" : "group_code";
            _columnName = dataGrid == dataGridAuthorityCategory ? "category_code" : _columnName;

            return drv.Row[_columnName].ToString();
        }

        /// <summary>
        /// Checking or unchecking categories re-runs the item query with the new checked set.
        /// </summary>
        private void dataGridAuthorityCategory_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (e.RoutedEvent == null)
                return;
    
            AuthoritySetQuery();
        }

        /// <summary>
        /// The category list is reloaded before the items so the item query sees categories for the
        /// new mode.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == null)
                return;

            AuthorityCategoryQuery();
            AuthoritySetQuery();
        }

        /// <summary>
        /// Routed selection changes re-run the query through btnQuery.
        /// </summary>
        private void cmbSection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RoutedEvent == null)
                return;

            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// When focus moves to the check-box selector column, the focused category's selection is
        /// toggled by hand: its IsSelect cell is cleared if set, otherwise the row is selected.
        /// Moving to any other column re-queries only when no categories are checked, as in
        /// dataGridAuthorityCategory_CurrentItemChanged.
        /// </summary>
        private void dataview_Before_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            if (e.NewColumn.FieldName.ToString() == "DX$CheckboxSelectorColumn")
            {
                if (Convert.ToBoolean(dataGridAuthorityCategory.GetCellValue(dataGridAuthorityCategory.View.FocusedRowHandle, "IsSelect")))
                {
                    dataGridAuthorityCategory.SetCellValue(dataGridAuthorityCategory.View.FocusedRowHandle, "IsSelect", false);
                }
                else
                {
                    dataGridAuthorityCategory.SelectItem(dataGridAuthorityCategory.View.FocusedRowHandle);
                }
            }
            else
            {
                if (dataGridAuthorityCategory.SelectedItems.Count > 0)
                {
                    return;
                }

                if (e.RoutedEvent == null)
                    return;

                AuthoritySetQuery();
            }
        }

        private void dataviewSet_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            // Users for whom IsAdmin is false cannot open an editor on the (GV)AllOfficeStockView
            // item; the edit is cancelled with a message.
            if(GVar.LoginUser.IsAdmin == false)
            {
                if (((DataRowView)e.Row)["code"].ToString() == "(GV)AllOfficeStockView")
                {
                    FloatMsg.Show("관리자만 타사업장재고조회 권한 설정 가능");
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // The message is queued on the dispatcher so it opens after the button click has
            // finished processing.
            Dispatcher.BeginInvoke((Action)CellButtonClick);
        }

        private void CellButtonClick()
        {
            MsgBox.ShowInformation("유형별 매입/정비 현황, 견적서 검색", "관련화면");
        }

        /// <summary>
        /// The name column is editable only while (GV)OfficeComboBoxEnabledView is focused;
        /// focusing any other row locks it again.
        /// </summary>
        private void dataviewSet_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            DataRowView drv = (DataRowView)e.NewRow;
            if (drv == null)
                return;

            if (drv["code"].ToString() == "(GV)OfficeComboBoxEnabledView") col_name.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
            else col_name.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
        }
    }
}
