/*
 * Shows a per-office list of fix presets in a DevExpress grid, filtered by a category tree built
 * from fix_category and by search boxes and combos. Window_Loaded restores saved settings, fills
 * the combos and builds the tree. Window_ContentRendered then checks view rights, loads the total
 * count, reselects the saved node, sets m_bRefreshSheetYn and runs the first RefreshSheet. After
 * that, tree selection and filter changes rebuild the SQL in Select_Base and rebind m_dtTable.
 * Add, copy and edit dialogs report saves through SaveWindowHandler, which patches single rows
 * into m_dtTable. Search_type is cleared while the tree is rebuilt, so selection changes made by
 * the code do not reload the grid.
 */
namespace Fenvonix
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Fenvonix.BaseClasses;
    using Fenvonix.DbObject;
    using Fenvonix.Modules;
    using Fenvonix.UserControls;
    using ZalneVia;
    using MjWpfControls;
    using MjWpfForms;

    public partial class FixPresetManageUC : MdiChildCommon
    {
        /// <summary>
        /// Table wrapper used to delete presets; its KeyField names the grid column that GetRowKey
        /// reads as the row key.
        /// </summary>
        private FixPresetTable m_dbObject;
        /// <summary>
        /// Rows bound to dataGrid1. Select_Base replaces it on each query, RefreshSheetRow imports
        /// or overwrites single rows, and DataDelete removes deleted rows. Its row count is the
        /// "active" figure in RefreshDataCount.
        /// </summary>
        private DataTable m_dtTable;

        /// <summary>
        /// Per-user settings store keyed by this type's name. It persists combo indexes, the tree
        /// column width, the expander state, the fixed-column flag and the last selected tree node
        /// Id, all as strings.
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Grid layout settings, keyed by the form settings' id; handed to the grid in InitSpread
        /// and saved through MjSaveLayout on close.
        /// </summary>
        private IConfigManager m_cfgGrid;
        /// <summary>
        /// Chooses which columns the free-text box txtFind searches; the columns are registered in
        /// Window_Loaded and its GetSQL builds the WHERE fragment in Select_Base.
        /// </summary>
        private FindSetupWindow m_FindSetupWindow;

        private Stopwatch sw1 = new Stopwatch();
        private Stopwatch sw2 = new Stopwatch();

        //-------------------------------------------

        private TreeDataObject _dataRoot;
        /// <summary>
        /// Flat list of every tree node in the order it was added, with the "전체분류" root at index 0.
        /// CreateAndAddNode finds a node's parent by using the query's parent number as an index
        /// into this list.
        /// </summary>
        private ObservableCollection<TreeDataObject> _dataList;
        /// <summary>
        /// Id of the last tree node the selection handler acted on; starts at -1 so the first real
        /// selection never counts as a repeat.
        /// </summary>
        private int _lastSelectedId = -1;
        /// <summary>
        /// Reset to 0 by RefreshTree and used as the root node's Id, so the root is always Id 0.
        /// </summary>
        private int _currentId;
        /// <summary>
        /// Id of the tree node selected before a rebuild, reselected afterwards. It is only
        /// overwritten when a node is selected, so it keeps the earlier value when none is.
        /// </summary>
        private int _self_code;
        /// <summary>
        /// When true, tree selection changes persist the node and reload the grid. refresh_tree and
        /// btnCategory_Click clear it while they rebuild and reselect nodes; RefreshSheet sets it
        /// after each load.
        /// </summary>
        private bool Search_type;
        /// <summary>
        /// Count of all presets except code 1, loaded in Window_ContentRendered and then adjusted
        /// by +1 per add or copy and -1 per delete. It stays -1, and shows as "-1", until loaded.
        /// </summary>
        private int m_countAll = -1;
        /// <summary>
        /// Category names found by FindItem; FindAll will not focus a node whose label is already
        /// in this array.
        /// </summary>
        private string[] m_FixCategory;

        /// <summary>
        /// Stays false until Window_ContentRendered. Until then RefreshSheet and the tree selection
        /// handler return at once, so the tree can be built and selected without querying the grid.
        /// </summary>
        private bool m_bRefreshSheetYn; //자료조회 여부

        private GridLength m_oldGridLen = new GridLength(1, GridUnitType.Star);

        /// <summary>
        /// Visibility of the three category-name columns, captured in InitSpread and again after
        /// the column chooser hides a column.
        /// </summary>
        private bool m_bfclassnm1;
        private bool m_bfclassnm2;
        private bool m_bfclassnm3;
        private bool m_isIgnoreSpace; // 공백무시
        /// <summary>
        /// Reentrancy flag for trvProt_SelectedItemChanged; cleared in its finally block, so an
        /// early return still releases it.
        /// </summary>
        private bool m_isRefreshing;

        public FixPresetManageUC()
        {
            InitializeComponent();

            // The table wrapper shares the global database connection used by every other query
            // here.
            m_dbObject = new FixPresetTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The search-column chooser keeps its own settings under the form id plus
            // "_FindSetup", separate from the form's settings.
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));

            // Keeps grid queries off until the window has rendered and passed the view-rights
            // check.
            m_bRefreshSheetYn = false;
        }

        /// <summary>
        /// The order matters. cmbHideData and cmbSortTree must hold their saved values before
        /// RefreshTree, because CreateAndAddNode reads them, and cmbViewTree must be set before
        /// ExpandSubContainers uses it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadedCommon decides from the form settings whether the window may open; on false
            // the window closes before any combo or query is touched.
            if (!LoadedCommon(m_cfgForm))
            {
                this.Close();
                return;
            }

            // Office filter with an "all" entry on top, preselecting the logged-in user's office;
            // Select_Base treats index 0 as no office filter.
            FillComboBoxUtil.Fill(cmbOfficeCategory, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);

            // 정렬기준을 설정합니다.
            List<KeyValuePair<int, string>> losc = new List<KeyValuePair<int, string>>();
            losc.Add(new KeyValuePair<int, string>(0, "코드순"));
            losc.Add(new KeyValuePair<int, string>(1, "정비명순"));
            losc.Add(new KeyValuePair<int, string>(2, "자료수정일시순"));
            this.cmbOrderBY.ItemsSource = losc;
            // The saved index comes back as a string; "0" (code order) is the default when nothing
            // is stored.
            this.cmbOrderBY.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbOrderBY", "0"));

            //검색결과 자료수 제한
            searchLimitBox.Setting(m_cfgForm);

            // The flag is stored as bool text, so only the exact text "False" unpins the columns;
            // any other stored value pins them.
            if (m_cfgForm.GetValue("chkFixColumn", false.ToString()) == false.ToString())
            {
                chkFixColumn.IsChecked = false;
                SetFixColumn(false);
            }
            else
            {
                chkFixColumn.IsChecked = true;
                SetFixColumn(true);
            }

            // bool.Parse needs the stored text to be "True" or "False"; the default is "False", so
            // the expander starts collapsed.
            expander1.IsExpanded = bool.Parse(m_cfgForm.GetValue("expander1", false.ToString()));

            // Runs before the find setup and the tree, so the grid style, column formats and saved
            // tree width are in place before any data arrives.
            InitSpread();

            // 찾기설정.
            m_FindSetupWindow.AddA("a.name", "정비명");
            m_FindSetupWindow.AddA("a.comment", "정비설명");
            m_FindSetupWindow.AddA("a.remarks", "비고");
            // Loads the last saved column choice only after the three columns exist for it to
            // match.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this.Owner;

            Search_type = false;

            // Default index "1" maps to hidden = 0 in the queries (SelectedIndex - 1); index 0
            // applies no hidden filter and index 2 means hidden = 1.
            this.cmbHideData.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbHideData", "1"));
            cmbViewTree.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbViewTree", "0"));
            cmbSortTree.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbSortTree", "0"));

            RefreshTree();

            ExpandSubContainers(trvProt);
            // RefreshTree always puts exactly one top-level item, the root, into the tree, so
            // Items[0] is that root; selecting it starts the view on all categories.
            var treeViewItem = trvProt.ItemContainerGenerator.ContainerFromItem(trvProt.Items[0]) as TreeViewItem;
            treeViewItem.IsSelected = true;
            treeViewItem.Focus();
        }

        /// <summary>
        /// Styles the grid and restores layout pieces that live outside the grid settings, then
        /// records which category-name columns are visible.
        /// </summary>
        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.REPORT_AND_EXCEL_2);
            // Formats the price column as a number with the configured count of decimal places.
            this.dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);

            GridLengthConverter gridLengthConvert = new GridLengthConverter();
            // "-1" is the sentinel for a width never saved; Window_Closing writes
            // GridLength.ToString() text, which ConvertFromString reads back here.
            if (m_cfgForm.GetValue("cdf_tree", "-1") == "-1")
            {
                cdf_tree.Width = GridLength.Auto;
            }
            else
            {
                cdf_tree.Width = (GridLength)gridLengthConvert.ConvertFromString(m_cfgForm.GetValue("cdf_tree", "0").ToString());
            }

            // Creator and updater columns show employee names by mapping stored codes through
            // these combo item lists.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            this.m_bfclassnm1 = this.dataGrid1.Columns["fclassnm1"].Visible;
            this.m_bfclassnm2 = this.dataGrid1.Columns["fclassnm2"].Visible;
            this.m_bfclassnm3 = this.dataGrid1.Columns["fclassnm3"].Visible;
        }

        /// <summary>
        /// The rights check runs here rather than in Loaded, so a denied user sees the window close
        /// after it has rendered.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true))
            {
                this.Close();
                return;
            }

            // Code 1 is left out here, in the grid query and in the tree counts, so the total and
            // the other figures count the same rows.
            m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "code <> 1", false);

            // Reselects the saved node while m_bRefreshSheetYn is still false, so the selection
            // handler returns early. The single RefreshSheet below then loads the grid for that
            // node.
            this.FindFocus_M(int.Parse(m_cfgForm.GetValue("trvProt", "0")));

            m_bRefreshSheetYn = true;
            RefreshSheet();
        }

        /// <summary>
        /// Closes the find setup window, saves the common form state, the grid layout and the
        /// current tree column width as GridLength text.
        /// </summary>
        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            m_FindSetupWindow.Close();
            ClosingCommon(m_cfgForm);

            dataGrid1.MjSaveLayout();
            m_cfgForm.SetValue("cdf_tree", cdf_tree.Width.ToString());
        }

        /// <summary>
        /// Function-key shortcuts: F2 add, Ctrl+F2 copy, F3 edit, F4 delete, F5 query, F7 print, F8
        /// Excel, F9 categories, Escape close. Each goes through PerformClick, so the button's own
        /// handler and checks run. F6 does nothing, and any key with other modifiers is left
        /// unhandled.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        ControlsUtil.PerformClick(btnCopy);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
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
                case Key.F6:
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
                case Key.F9:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnCategory);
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Discards and rebuilds the whole tree. _dataRoot is an unseen holder whose Children
        /// become the ItemsSource, and it holds one visible root "전체분류" with Id 0, level 0 and an
        /// empty code. Setting ItemsSource drops the old containers and the selection, so callers
        /// that need the previous node must reselect it afterwards.
        /// </summary>
        private void RefreshTree()
        {
            _currentId = 0;

            _dataRoot = new TreeDataObject(0, "전체분류", 0, 0, "", System.Windows.Visibility.Collapsed, false, "");
            _dataList = new ObservableCollection<TreeDataObject>();

            var root = new TreeDataObject(_currentId, "전체분류", 0, 0, "", System.Windows.Visibility.Collapsed, false, "");
            _dataRoot.Children.Add(root);
            // The root takes index 0 of _dataList, so categories whose parent number is 0 (no
            // parent row) hang directly under it.
            _dataList.Add(root);

            _currentId++;

            trvProt.ItemsSource = _dataRoot.Children;

            this.CreateAndAddNode();
        }

        private void CreateAndAddNode()
        {
            string SQL_CATE = string.Empty;
            SQL_CATE = "select ";
            SQL_CATE += " b.code as code, ifnull(a.num,0) parent_code, b.code2 as code2,";
            SQL_CATE += " b.name, ";
            SQL_CATE += " b.lv as lv ";
            // An empty sort text is read as 999 before the cast to an unsigned number.
            SQL_CATE += " , CAST(CASE WHEN b.sort='' THEN 999 ELSE b.sort END AS UNSIGNED) AS sort ";
            SQL_CATE += " from ";
            SQL_CATE += " (SELECT @RN:=@RN+1 AS NUM, PC.* from ( ";
            SQL_CATE += " SELECT a.code, a.code2 FROM  ";
            SQL_CATE += " (SELECT x1.code, x1.code2 ";
            SQL_CATE += " FROM fix_category as x1 ";
            SQL_CATE += " WHERE x1.lv <> 2 ";
            // The same name filter goes into both the numbering and the listed rows, so the
            // numbers count only matching categories.
            if (txtNameSearch.Text != string.Empty)
            {
                SQL_CATE = SQL_CATE + " AND x1.NAME LIKE '%" + GVar.Db.AddSlashes(this.txtNameSearch.Text) + "%'";
            }
            SQL_CATE += " union all  ";
            SQL_CATE += " SELECT z3.code, z3.code2 ";
            SQL_CATE += " FROM fix_category as z3 ";
            SQL_CATE += " where ";
            SQL_CATE += " z3.lv = 2";
            if (txtNameSearch.Text != string.Empty)
            {
                SQL_CATE = SQL_CATE + " AND z3.NAME LIKE '%" + GVar.Db.AddSlashes(this.txtNameSearch.Text) + "%'";
            }
            SQL_CATE += ") AS a ";
            SQL_CATE += " GROUP BY a.code, a.code2 ";
            SQL_CATE += " order by a.code2 ASC ";
            SQL_CATE += " ) AS PC, (SELECT @RN:=0) AS R ) a  ";
            SQL_CATE += " right join (";
            SQL_CATE += " SELECT x4.code, IFNULL(x4.parent_code, 0) AS parent_code, x4.code2, x4.name, x4.lv ";
            SQL_CATE += " , x4.sort ";
            SQL_CATE += " FROM fix_category AS x4 ";
            SQL_CATE += "WHERE x4.lv <> 2 ";
            if (txtNameSearch.Text != string.Empty)
            {
                SQL_CATE = SQL_CATE + " AND x4.NAME LIKE '%" + GVar.Db.AddSlashes(this.txtNameSearch.Text) + "%'";
            }
            SQL_CATE += " UNION ALL ";
            SQL_CATE += " SELECT z6.code, IFNULL(z6.parent_code, 0) AS parent_code, z6.code2, z6.name, z6.lv ";
            SQL_CATE += " , z6.sort ";
            SQL_CATE += " FROM fix_category as z6 ";
            SQL_CATE += " where z6.lv = 2";
            if (txtNameSearch.Text != string.Empty)
            {
                SQL_CATE = SQL_CATE + " AND z6.NAME LIKE '%" + GVar.Db.AddSlashes(this.txtNameSearch.Text) + "%'";
            }
            SQL_CATE += " ) as b on a.code = b.parent_code ";

            DataTable dev_cateTable;
            int iTemp = cmbSortTree.SelectedIndex;

            // Index 0 orders by the first 6 characters of code2, then level, then the 9 characters
            // from position 7; index 1 uses the name as the last key. Any other index adds no
            // ORDER BY.
            switch (iTemp)
            {
                case 0:
                    SQL_CATE += " ORDER BY substring(b.code2, 1, 6), b.lv, substring(b.code2, 7, 9) ";
                    break;
                case 1:
                    SQL_CATE += " ORDER BY substring(b.code2, 1, 6), b.lv, b.name ";
                    break;
            }

            dev_cateTable = GVar.Db.GetDataTable(SQL_CATE, false, false);

            // One row per preset with a detail row for the login user's office, excluding code 1.
            // Counting these rows by category gives the leaf labels.
            SQL_CATE = " SELECT p.code, p.fIx_cate_code FROM fix_preset_m AS p INNER JOIN fix_preset_d AS d";
            SQL_CATE += " ON p.code = d.fcode ";
            SQL_CATE += " WHERE p.code <> 1 ";
            SQL_CATE += " AND d.ocode = " +  GVar.LoginUser.OfficeCode;

            if (cmbHideData.SelectedIndex > 0)
            {
                // Same mapping as the grid: index 1 gives hidden = 0, index 2 gives hidden = 1,
                // index 0 adds nothing.
                SQL_CATE += string.Format(" AND p.hidden = {0}", cmbHideData.SelectedIndex - 1);
            }
            DataTable dtCnt;
            dtCnt = GVar.Db.GetDataTable(SQL_CATE, true);

            if (dev_cateTable != null)
            {
                int iParentCode = 0;
                for (int i = 0; i < dev_cateTable.Rows.Count; i++)
                {
                    iParentCode = 0;
                    DataRow dr = dev_cateTable.Rows[i];
                    // Only level-2 nodes get counts. For example, a category "엔진" holding 3 of the
                    // counted presets becomes "엔진[3]". When the count table is empty no label gets
                    // a suffix at all, not even "[0]".
                    if (GMod.ConvertToInt(dr["lv"].ToString()) == 2)
                    {
                        if (dtCnt != null && dtCnt.Rows.Count > 0)
                        {
                            string strCnt = dtCnt.Compute("COUNT(code)", " fix_cate_code = " + dr["code"].ToString()).ToString();
                            dr["name"] = dr["name"].ToString() + "[" + strCnt + "]";
                        }
                    }
                    // A missing parent comes back as 0 through ifnull, which attaches the node to
                    // the root.
                    iParentCode = int.Parse(dr["parent_code"].ToString());
                    var node = new TreeDataObject(int.Parse(dr["code"].ToString()), dr["name"].ToString(), int.Parse(dr["lv"].ToString()), iParentCode, dr["code2"].ToString(), System.Windows.Visibility.Collapsed, false, "");

                    // Assumes the row numbered n by the query is the node at index n of _dataList,
                    // and that each parent was added before its children. The sort combo decides
                    // the order in which rows, and so nodes, are added.
                    _dataList[iParentCode].Children.Add(node);
                    _dataList.Add(node);
                }
            }
        }

        private int GetParentNum(int _iKey, DataTable _dtTable)
        {
            int iRetNum = 0;

            if (_iKey != 0)
            {
                for (int i = 0; i < _dtTable.Rows.Count; i++)
                {
                    if (int.Parse(_dtTable.Rows[i]["code"].ToString()) == _iKey)
                    {
                        iRetNum = i + 1; // 실제보다 +1 한 값
                        break;
                    }
                }
            }

            return iRetNum;
        }

        /// <summary>
        /// Expands the tree to the depth chosen in cmbViewTree. Index 0 expands every node; index n
        /// expands nodes whose level is below n, so index 2 opens levels 0 and 1. Nodes without
        /// children are skipped.
        /// </summary>
        private void ExpandSubContainers(ItemsControl parentContainer)
        {
            int viewlv;
            int cmbindex = cmbViewTree.SelectedIndex;

            foreach (var child in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                // Level is read from the data item, so the depth rule follows category levels, not
                // the visual nesting.
                viewlv = ((TreeDataObject)child).lv;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    if (cmbindex == 0)
                    {
                        currentContainer.IsExpanded = true;
                    }
                    if (cmbindex == 0 || viewlv < cmbindex)
                    {
                        currentContainer.IsExpanded = true;

                        // Child containers are created lazily. If they are not ready yet, a
                        // one-shot StatusChanged handler waits for ContainersGenerated, recurses,
                        // then unsubscribes itself; eh is declared first so the lambda can remove
                        // itself.
                        if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            EventHandler eh = null;
                            eh = new EventHandler((object sender, EventArgs e) =>
                            {
                                if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                                {
                                    this.ExpandSubContainers(currentContainer);
                                    currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                                }
                            });
                            currentContainer.ItemContainerGenerator.StatusChanged += eh;
                        }
                        else
                        {
                            this.ExpandSubContainers(currentContainer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses every node that has children, recursing into children whose containers already
        /// exist or once they are generated. The view combo handlers call it before
        /// ExpandSubContainers, so nodes deeper than the new level close.
        /// </summary>
        private void NotExpandSubContainers(ItemsControl parentContainer)
        {
            foreach (var child in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = false;
                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = new EventHandler((object sender, EventArgs e) =>
                        {
                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                this.NotExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        this.NotExpandSubContainers(currentContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Expands every node regardless of cmbViewTree, so FindAll can reach the containers of
        /// nested categories.
        /// </summary>
        private void SearchExpandSubContainers(ItemsControl parentContainer)
        {
            foreach (var child in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = true;
                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = new EventHandler((object sender, EventArgs e) =>
                        {
                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                this.SearchExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        this.SearchExpandSubContainers(currentContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree first, which keeps the selected node, so the grid query filters by a
        /// freshly reselected node and the tree counts match the reload.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            refresh_tree();
            RefreshSheet();

        }

        /// <summary>
        /// Reloads the whole grid from the database with the current filters. It does nothing until
        /// m_bRefreshSheetYn is set, and shows a wait dialog and cursor for the duration.
        /// </summary>
        private void RefreshSheet()
        {
            if (!m_bRefreshSheetYn) { return; }

            this.Cursor = Cursors.Wait;

            WaitDialog waitWindow = new WaitDialog(this.Owner, "자료조회 중입니다. 잠시만 기다려주세요...");

            // Unbinds the grid and clears the selection before Select_Base disposes and replaces
            // the old table.
            this.dataGrid1.ItemsSource = null;
            this.dataGrid1.SelectedItems.Clear();

            // 공백 무시 
            m_isIgnoreSpace = bool.Parse(m_cfgForm.GetValue("정비항목관리_검색시공백무시", "False"));

            Select_Base();
            // From the first load on, tree selection changes are allowed to reload the grid.
            Search_type = true;

            waitWindow.Close();
            this.Cursor = Cursors.Arrow;

            // The "no results" message only appears for a free-text search; an empty result from
            // other filters stays silent.
            if (m_dtTable.Rows.Count == 0 && this.txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false, 1000);
            }

        }

        /// <summary>
        /// Builds and runs the grid query. Every filter is appended as " AND ...", and the code-1
        /// exclusion is always added, so the WHERE text is never empty. Passing _code limits the
        /// result to that one preset; 0 means no limit.
        /// </summary>
        private void Select_Base(int _code = 0)
        {
            string sqlSelect = GetSqlSelect();

            string sqlWhere = string.Empty;

            if (this.cmbOfficeCategory.SelectedIndex > 0)
            {
                // Index 0 is the "all" entry, so only an actual office adds a filter on the detail
                // row's office.
                sqlWhere += string.Format(" AND b.ocode = {0}", this.cmbOfficeCategory.SelectedValue);
            }

            if (this.cmbHideData.SelectedIndex > 0)
            {
                sqlWhere += string.Format(" AND a.hidden = {0}", this.cmbHideData.SelectedIndex - 1);
            }

            // Free-text search needs both text and at least one column chosen in the find setup;
            // otherwise txtFind is ignored.
            if (this.txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                sqlWhere += " AND (" + m_FindSetupWindow.GetSQL(this.txtFind.Text, m_isIgnoreSpace, GVar.ConfigDB.OptSearchSpaceCut) + ")";
            }

            // The selected node narrows by code2: level 0 matches the first 3 characters, level 1
            // the first 6, level 2 the whole code. For example, a level-1 node with code "001002"
            // adds LIKE '001002%'. The root has an empty code and adds nothing. Substring requires
            // codes of at least 3 or 6 characters at those levels.
            TreeDataObject nodeParent = trvProt.SelectedItem as TreeDataObject;
            if (nodeParent != null)
            {
                int iLevel = nodeParent.lv;
                string sCode = nodeParent.self_code;

                if (iLevel == 0)
                {
                    if (sCode != string.Empty)
                    {
                        sqlWhere += " AND c.code2 like  '" + GVar.Db.AddSlashes(sCode.Substring(0, 3)) + "%' ";
                    }
                }
                else if (iLevel == 1)
                {
                    sqlWhere += " AND c.code2 like  '" + GVar.Db.AddSlashes(sCode.Substring(0, 6)) + "%' ";

                }
                else if (iLevel == 2)
                {
                    sqlWhere += " AND c.code2 = '" + GVar.Db.AddSlashes(sCode) + "' ";
                }
            }

            if (this.txtPname.Text != string.Empty)
            {
                if (GVar.ConfigDB.OptSearchSpaceCut)
                {
                    // With space cutting on, every word must appear in the name. For example,
                    // "brake pad" becomes (a.name LIKE '%brake%' AND a.name LIKE '%pad%'). Two
                    // spaces in a row give an empty word whose LIKE '%%' matches any name.
                    List<string> lstsTextFind = this.txtPname.Text.Split(' ').ToList();
                    if (lstsTextFind.Count > 0)
                    {
                        sqlWhere += " AND (";

                        for (int i = 0; i < lstsTextFind.Count; i++)
                        {
                            sqlWhere += string.Format(" a.name LIKE '%{0}%'", GVar.Db.AddSlashes(lstsTextFind[i]));
                            if (i < lstsTextFind.Count - 1)
                            {
                                sqlWhere += " AND";
                            }
                        }

                        sqlWhere += ")";
                    }
                    else
                    {
                        sqlWhere = sqlWhere + " AND a.name LIKE '%" + GVar.Db.AddSlashes(this.txtPname.Text) + "%'";
                    }
                }
                else
                {
                    sqlWhere = sqlWhere + " AND a.name LIKE '%" + GVar.Db.AddSlashes(this.txtPname.Text) + "%'";
                }
            }

            if (this.txtRemarks.Text != string.Empty)
            {
                sqlWhere = sqlWhere + " AND a.remarks LIKE '%" + GVar.Db.AddSlashes(this.txtRemarks.Text) + "%'";
            }

            sqlWhere += " AND a.code <> 1";

            // Only a non-zero code restricts the result to a single preset.
            if (_code != 0)
            {
                sqlWhere += string.Format(" AND a.code = {0}", _code);
            }

            if (sqlWhere != string.Empty)
            {
                // Substring(4) removes the leading " AND" of the first condition: " AND a.code <>
                // 1" becomes " a.code <> 1", after which the text reads "WHERE a.code <> 1".
                sqlSelect = sqlSelect + " WHERE" + sqlWhere.Substring(4);
            }

            sqlSelect += " ORDER BY";

            // Grid order: 0 by code then name, 1 by name then code, 2 by latest detail update
            // first.
            if (cmbOrderBY.SelectedIndex == 0)
            {
                sqlSelect += " a.code, a.name";
            }
            else if (cmbOrderBY.SelectedIndex == 1)
            {
                sqlSelect += " a.name, a.code";
            }
            else if (cmbOrderBY.SelectedIndex == 2)
            {
                sqlSelect += " b.data_updated DESC, a.code, a.name ";
            }

            if (this.searchLimitBox.IsChecked)
            {
                // MakeSqlLimit caps the row count only while the limit box is checked.
                sqlSelect = GVar.Db.MakeSqlLimit(sqlSelect, this.searchLimitBox.GetIntValue());
            }
            // The previous table is disposed before being replaced; RefreshSheet has already
            // unbound it from the grid.
            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sqlSelect);
            // A primary key on code lets btnCopy_Click find rows with Rows.Find by their code
            // text.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");
            // The query returns the three category-name columns blank; Add_FixCategory fills them
            // for every loaded row.
            Add_FixCategory();

            // Begin and EndDataUpdate bracket the rebind; the finally block ends the update even
            // if binding throws.
            this.dataGrid1.BeginDataUpdate();
            try
            {
                this.dataGrid1.ItemsSource = m_dtTable;
            }
            finally
            {
                this.dataGrid1.EndDataUpdate();
            }

            // Updates the total and loaded counts shown under the grid.
            RefreshDataCount();

        }

        /// <summary>
        /// Base SELECT shared by the full query and single-row reloads. It inner-joins the master
        /// preset, its detail row, its category and the translated tax-type name from the code
        /// dictionary (cate_code 5), so a preset missing any of these is not listed.
        /// </summary>
        private string GetSqlSelect()
        {
            string sql = string.Empty;

            sql = "SELECT ";
            sql += " a.code, a.fix_cate_code, a.name, a.comment,";
            sql += " a.hidden, a.remarks,";
            sql += " b.tax_type, b.ocode, b.price, b.fix_time, ";
            sql += " b.data_updated, b.data_updater, a.data_created, a.data_creator, ";
            sql += " c.lv, h.name AS tax_name, ";
            // car_origin 0 shows as "국산차"; any other value shows as "수입차".
            sql += " CASE WHEN a.car_origin = 0 THEN '국산차' ELSE '수입차' END car_origin_nm, ";
            // Empty placeholders that Add_FixCategory fills afterwards, so the columns exist in
            // the DataTable before any values are written.
            sql += " '' AS fclassnm1, '' AS fclassnm2, '' AS fclassnm3 ";
            sql += " FROM fix_preset_m as a ";
            sql += " INNER JOIN fix_preset_d as b ON a.code = b.fcode ";
            sql += " INNER JOIN fix_category as c on a.fix_cate_code = c.code ";
            sql = sql + " INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as h on b.tax_type = h.code and h.cate_code = 5" + GMod.GetTransWhr("h");

            return sql;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            UnitEdit();
        }

        /// <summary>
        /// Opens the edit dialog for the focused row. GetRowKey returns null when no data row is
        /// focused, and then only a message is shown.
        /// </summary>
        private void UnitEdit()
        {
            string strCode = GetRowKey(this.dataGrid1.View.FocusedRowHandle);
            if (strCode == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            DataRow nCurSelRow = this.m_dtTable.Rows[this.dataGrid1.GetListIndexByRowHandle(this.dataGrid1.View.FocusedRowHandle)];

            FixPresetSaveWindow win = new FixPresetSaveWindow(SaveMode.EDIT);
            win.Owner = this.Owner;
            win.Code = strCode;
            // Passes the field name of the current grid column to the dialog as the field to focus
            // first.
            win.FirstFocusFieldName = this.dataGrid1.CurrentColumn.FieldName;

            if (win.ShowDialog() != true)
            {
                return;
            }

            // Only a confirmed dialog refreshes the edited row; cancelling leaves the grid
            // unchanged.
            RefreshSheetRow(strCode, SaveMode.EDIT);
        }

        /// <summary>
        /// Reloads one preset and merges it into m_dtTable. The lookup uses the login user's
        /// office, not the office chosen in cmbOfficeCategory. If no row comes back, the grid and
        /// the tree stay as they were.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            string sql = string.Format("{0} WHERE a.code = {1} and b.ocode = {2}", GetSqlSelect(), _code , GVar.LoginUser.OfficeCode);
            DataRow dr = null;

            dr = GVar.Db.GetDataRow(sql);

            if (dr == null)
            {
                return;
            }

            switch (_savemode)
            {
                // A new or copied row is given its category names, appended to the end of
                // m_dtTable, selected, and counted into the total.
                case SaveMode.ADDNEW:
                    Add_FixCategory(_code , dr);
                    this.m_dtTable.ImportRow(dr);
                    this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(this.m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.COPY:
                    Add_FixCategory(_code, dr);
                    this.m_dtTable.ImportRow(dr);
                    this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(this.m_dtTable.Rows.Count - 1);
                    m_countAll++;
                    RefreshDataCount();
                    break;
                case SaveMode.EDIT:
                    object oInfo = this.dataGrid1.CurrentItem;
                    this.dataGrid1.CurrentItem = oInfo;
                    // An edited row gets fresh category names before it overwrites its existing
                    // row in the table.
                    Add_FixCategory(_code, dr);
                    GVar.Db.DataRowOverwrite(dr, this.m_dtTable);
                    break;
            }
            // The tree is rebuilt after every merge so the "[n]" counts include the change.
            refresh_tree();
        }

        /// <summary>
        /// Opens the add dialog preset with the selected category: a level-2 node goes in as
        /// Cate_code, any other level as Cate_code_temp. This method adds nothing to the grid
        /// itself; saved rows arrive through SaveWindowHandler.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            TreeDataObject nodeCategory = trvProt.SelectedItem as TreeDataObject;
            FixPresetSaveWindow win = new FixPresetSaveWindow(SaveMode.ADDNEW);
            win.Owner = this.Owner;
            win.IsShowContinue = true;
            win.CallerHandler = this.SaveWindowHandler;

            if (nodeCategory != null)
            {
                if (nodeCategory.lv == 2)
                {
                    win.Cate_code = nodeCategory.Id;
                }
                else
                {
                    win.Cate_code_temp = nodeCategory.Id;
                }
            }

            if (win.ShowDialog() != true)
            {
                return;
            }

            // If the user asked to continue, clicking the button again opens a fresh add dialog
            // with the same category defaults.
            bool isContinue = win.chkContinueSave.IsChecked == true;

            if (isContinue)
            {
                btnAdd.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void btnNameSearch_Click(object sender, RoutedEventArgs e)
        {
            refresh_tree();
        }

        /// <summary>
        /// Copies the focused row, or the single selected row when no row is focused. With nothing
        /// usable, only a message is shown.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            bool bSingleSel = true;
            string strKey = GetRowKey(this.dataGrid1.View.FocusedRowHandle);
            if (strKey == null && this.dataGrid1.SelectedItems.Count == 1)
            {
                bSingleSel = false;
                foreach (var item in this.dataGrid1.SelectedItems)
                {
                    strKey = (item as DataRowView).Row["code"].ToString();
                }
            }

            if (strKey == null)
            {
                MessageBox.Show("복사할 자료를 먼저 선택해주세요.");
                return;
            }

            if (bSingleSel)
            {
                DataRow nCurSelRow = this.m_dtTable.Rows[this.dataGrid1.GetListIndexByRowHandle(this.dataGrid1.View.FocusedRowHandle)];
            }
            else
            {
                DataRow nCurSelRow = this.m_dtTable.Rows.Find(strKey);
            }
            FixPresetSaveWindow win = new FixPresetSaveWindow(SaveMode.COPY);
            win.Owner = this.Owner;
            win.Code = strKey;
            win.CallerHandler = this.SaveWindowHandler;
            win.IsShowContinue = true;

            if (win.ShowDialog() != true)
            {
                return;
            }

            // RefreshSheetRow appended the copy as the last list row, so that row is selected and
            // focused after the dialog closes.
            int i = this.dataGrid1.GetRowHandleByListIndex(this.m_dtTable.Rows.Count - 1);
            this.dataGrid1.SelectItem(i);
            this.dataGrid1.View.FocusedRowHandle = i;
        }

        /// <summary>
        /// Callback the save dialogs use to report a saved code and mode; it merges that row into
        /// the grid.
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            RefreshSheetRow(_code, _saveMode);
        }

        /// <summary>
        /// Deletes the selected rows after a delete-rights check. After a fully successful delete
        /// the tree is rebuilt so its counts drop.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true))
            {
                return;
            }

            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                MessageBox.Show("삭제할 정비을 선택하여 주십시오!");
                return;
            }

            this.Cursor = Cursors.Wait;
            bool bDel = DataDelete();
            this.Cursor = Cursors.Arrow;

            this.dataGrid1.View.Focus();

            if (bDel)
            {
                refresh_tree();
            }
        }

        /// <summary>
        /// Confirms, then deletes each selected preset through m_dbObject, stopping at the first
        /// failure. Rows are removed from m_dtTable only in a second pass after the loop, so
        /// SelectedItems does not change while it is enumerated. Presets deleted before a failure
        /// are still removed from the grid and the total.
        /// </summary>
        private bool DataDelete()
        {
            bool rst = true;
            string sFixCode = string.Empty;
            string sDelCateCode = string.Empty;

            if (ZalneVia.MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "정비 삭제", false) == MessageBoxResult.No)
            {
                return false;
            }

            double _max = double.Parse(this.dataGrid1.SelectedItems.Count.ToString());

            ProgressDialog progress = new ProgressDialog();
            progress.Show(this.Owner, "정비삭제중...", _max);

            foreach (var item in this.dataGrid1.SelectedItems)
            {
                sFixCode = (item as DataRowView).Row["code"].ToString();

                progress.Increase();
                if (!m_dbObject.DeleteRow(sFixCode, false))
                {
                    this.Cursor = Cursors.Arrow;
                    progress.Close();
                    rst = false;
                    break;
                }
                // The codes are collected as ",12,15"; Substring(1) gives "12,15", which splits
                // into "12" and "15".
                sDelCateCode += ("," + sFixCode);
                m_countAll--;
            }

            progress.Close();

            if (sDelCateCode != string.Empty)
            {
                string[] sAry = sDelCateCode.Substring(1).Split(new char[] { ',' });
                progress = new ProgressDialog();
                progress.Show(this.Owner, "정비삭제 그리드에 적용중..", double.Parse(sAry.Length.ToString()));

                for (int i = 0; i < sAry.Length; i++)
                {
                    progress.Increase();
                    GVar.Db.DataRowDelete(this.m_dtTable, sAry[i]);
                }

                progress.Close();
            }

            // Returns false on any failed delete, after updating the counts for whatever was
            // removed.
            if (rst)
            {
                MjWpfForms.FloatMsg.Show("자료가 삭제되었습니다.", this, false, 1000);
                this.dataGrid1.View.Focus();
                RefreshDataCount();
            }
            else
            {
                RefreshDataCount();
                return false;
            }

            return rst;
        }

        /// <summary>
        /// Rebuilds the tree while keeping the user's place. Search_type is false during the
        /// rebuild, so reselecting the node does not reload the grid; re-enabling it afterwards
        /// restores normal tree-driven reloads.
        /// </summary>
        private void refresh_tree()
        {
            TreeDataObject nodeParent = trvProt.SelectedItem as TreeDataObject;
            if (nodeParent != null)
            {
                _self_code = nodeParent.Id;
            }

            Search_type = false;
            RefreshTree();
            ExpandSubContainers(trvProt);
            if (_self_code != 0)
            {
                //트리 뷰 갱신처리
                MjWpfForms.FloatMsg.Show("분류를 재정렬 합니다.", this, false, 1000);
                FindFocus_M(_self_code);
            }
            Search_type = true;

        }

        /// <summary>
        /// Printing needs the print permission. The printout is landscape, with the window title
        /// and the login office name in the header.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true))
            {
                ZalneVia.MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            MjDataGridPrintContent dgPrintContent = new MjDataGridPrintContent();
            dgPrintContent.Header.Title = Title;
            dgPrintContent.Header.LeftText = GVar.LoginUser.OfficeName;
            dgPrintContent.IsLandscape = true;

            this.dataGrid1.PrintDialog(dgPrintContent);
        }

        /// <summary>
        /// Setting 0 exports xlsx, anything else xls; both paths hook Opt_CustomizeCell to colour
        /// hidden rows.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            object eOptions = null;
            if (Fenvonix.Properties.Settings.Default.ExcelExtension == 0)
            {
                var xlsxOptions = new DevExpress.XtraPrinting.XlsxExportOptionsEx();
                xlsxOptions.CustomizeCell += Opt_CustomizeCell;

                eOptions = xlsxOptions;
            }
            else
            {
                var xlsOptions = new DevExpress.XtraPrinting.XlsExportOptionsEx();
                xlsOptions.CustomizeCell += Opt_CustomizeCell;

                eOptions = xlsOptions;
            }

            GMod.ExportToExcel(dataGrid1, false, "", false, false, false, true, false, false, "", "", false, eOptions);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The event fired by the first assignment in Window_Loaded has no removed items and is
        /// ignored. Later changes save the index, rebuild the tree so counts follow the hidden
        /// filter, and reload the grid once Search_type is set.
        /// </summary>
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0 || this.cmbHideData.Items.Count == 0) { return; }

            if (this.cmbHideData.SelectedValue != null)
            {
                this.m_cfgForm.SetValue("cmbHideData", this.cmbHideData.SelectedIndex.ToString());
            }
            else
            {
                // With no selected value, the stored index is written back unchanged.
                this.m_cfgForm.SetValue("cmbHideData", this.m_cfgForm.GetValue("cmbHideData", "0"));
            }

            refresh_tree();

            if (this.Search_type)
            {
                RefreshSheet();
            }
        }

        private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// A negative handle means no data row is focused and yields null. Otherwise it returns the
        /// key column's value as text.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0)
            {
                return null;
            }
            return (this.dataGrid1.GetRow(_rowHandle) as DataRowView).Row[this.m_dbObject.KeyField].ToString();
        }

        /// <summary>
        /// Numbers are shown with thousands separators, for example 1234 as "1,234".
        /// </summary>
        private void RefreshDataCount()
        {
            this.txtDataCntAll.Text = this.m_countAll.ToString("#,##0");
            this.txtDataCntActive.Text = this.m_dtTable.Rows.Count.ToString("#,##0");
        }

        /// <summary>
        /// Only a left-button double-click opens the edit dialog.
        /// </summary>
        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            ControlsUtil.PerformClick(btnEdit);
        }

        /// <summary>
        /// Runs the query only when the find box reports success.
        /// </summary>
        private void fbCustomersBuy_AfterFind(object sender, bool succ)
        {
            if (!succ)
            {
                return;
            }

            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Enter in the grid is handled so it opens the edit dialog instead of moving to the next
        /// row.
        /// </summary>
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                ControlsUtil.PerformClick(btnEdit);
            }
        }

        /// <summary>
        /// Reloads the grid for a newly selected node. A repeat of the same Id is ignored, and
        /// _lastSelectedId is updated even while Search_type is false, so reselecting the same node
        /// after a rebuild does not reload.
        /// </summary>
        private void trvProt_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!m_bRefreshSheetYn) { return; } // 그리드준비 전에는 로직 처리 패스

            if (m_isRefreshing) { return; }
            m_isRefreshing = true;

            try
            {
                TreeDataObject ntSelTree = trvProt.SelectedItem as TreeDataObject;
                if (ntSelTree == null)
                {
                    return;
                }

                if (_lastSelectedId == ntSelTree.Id)
                {
                    return;
                }

                _lastSelectedId = ntSelTree.Id;

                if (Search_type == true)
                {
                    m_cfgForm.SetValue("trvProt", ntSelTree.Id.ToString());

                    // The reload is queued at Background priority so the tree finishes its
                    // selection change before the query runs; the reentrancy flag only covers this
                    // synchronous part.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RefreshSheet();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            finally
            {
                m_isRefreshing = false;
            }
        }

        /// <summary>
        /// Selects the node with the given Id. Only containers that already exist are searched, so
        /// a node inside a collapsed, never-generated branch is not found.
        /// </summary>
        private void FindFocus_M(int CodeToFind)
        {
            foreach (var item in this.trvProt.Items)
            {
                TreeViewItem containerCate = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (containerCate != null)
                {
                    FindFocus_D(containerCate, CodeToFind);
                }
            }
        }

        /// <summary>
        /// Depth-first: children are searched before the node itself is checked, and every
        /// container whose Id matches is expanded, selected and focused.
        /// </summary>
        private void FindFocus_D(ItemsControl items, int CodeToFind)
        {
            foreach (var child in items.Items)
            {
                ItemsControl childControl = items.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl;
                if (childControl != null)
                {
                    FindFocus_D(childControl, CodeToFind);
                }

                TreeViewItem containerCate = childControl as TreeViewItem;
                if (containerCate != null && (containerCate.Header as TreeDataObject).Id == CodeToFind)
                {
                    containerCate.IsExpanded = true;
                    containerCate.IsSelected = true;
                    containerCate.Focus();

                }
            }
        }

        /// <summary>
        /// Opens the category manager filtered by the selected node's name, then rebuilds and
        /// reselects the tree and reloads the grid, so category changes appear in both.
        /// </summary>
        private void btnCategory_Click(object sender, RoutedEventArgs e)
        {
            TreeDataObject nodeParent = trvProt.SelectedItem as TreeDataObject;
            if (nodeParent != null)
            {
                _self_code = nodeParent.Id;
            }

            FixCategoryManageWindow win = new FixCategoryManageWindow();
            win.Owner = this.Owner;

            if (nodeParent != null)
            {
                string sNode = nodeParent.name;
                // Strips the count suffix from leaf labels: "엔진[3]" becomes "엔진". A "[" at
                // position 0 is left in place because the test is i > 0.
                int i = sNode.IndexOf("[");
                if (i > 0)
                {
                    sNode = sNode.Substring(0, i);
                }

                win.txtNameSearch.Text = sNode;
            }

            win.ShowDialog();

            Search_type = false;
            RefreshTree();
            ExpandSubContainers(trvProt);
            if (_self_code != 0)
            {
                //트리 뷰 갱신처리
                MjWpfForms.FloatMsg.Show("정비분류를 재정렬합니다.", this, false, 1000);
                FindFocus_M(_self_code);
            }
            Search_type = true;

            this.RefreshSheet();
        }

        private void trvProt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the tree moves focus to the grid.
            if (e.Key == Key.Enter)
            {
                this.dataGrid1.View.Focus();
            }
        }

        private void txtNameSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FindItem();
            }
        }

        /// <summary>
        /// Jumps to the first category whose name contains the search text. Leaf names are rebuilt
        /// with the same "[count]" suffix the tree shows, because FindAll matches displayed labels.
        /// </summary>
        private void FindItem()
        {
            if (txtNameSearch.Text == "")
            {
                return;
            }

            // A fresh tree is needed first, so the labels and counts compared below are current.
            refresh_tree();

            string SQL_CATE = " select case when a.lv = 2 then concat(a.name ,'[',(";
            SQL_CATE += " select count(*) as cnt from fix_preset_m as p ";
            SQL_CATE += " INNER JOIN fix_preset_d AS d ON p.code = d.fcode AND ";
            SQL_CATE +=  " d.ocode = " + GVar.LoginUser.OfficeCode;
            SQL_CATE += " AND p.code <> 1  ";

            if (this.cmbHideData.SelectedIndex > 0)
            {
                SQL_CATE += string.Format(" AND p.hidden = {0}", this.cmbHideData.SelectedIndex - 1);
            }
            // The hidden filter and the office condition sit in the join, so the count uses the
            // same rules as the tree's labels.
            SQL_CATE += " where p.fix_cate_code = a.code ";
            SQL_CATE += " ),']') else a.name end AS name, a.name as name_real ";
            SQL_CATE += " from fix_category a";
            SQL_CATE = SQL_CATE + " WHERE a.name like '%" + GVar.Db.AddSlashes(this.txtNameSearch.Text) + "%'";
            SQL_CATE += " order by a.code2 asc";

            DataTable cate_DT = GVar.Db.GetDataTable(SQL_CATE);

            m_FixCategory = new string[cate_DT.Rows.Count];
            // Opens every branch so FindAll can reach nested nodes.
            this.SearchExpandSubContainers(trvProt);

            // Only the first result row, lowest code2, is used: the loop body ends with break.
            for (int i = 0; i < cate_DT.Rows.Count; i++)
            {
                DataRow dr = cate_DT.Rows[i];
                string strCate = dr["name_real"].ToString();

                foreach (var item in trvProt.Items)
                {
                    TreeViewItem containerCate = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (containerCate != null)
                    {
                        FindAll(containerCate, dr["name"].ToString());
                    }
                }

                // Recorded after FindAll, so the name does not block its own focusing in the call
                // above.
                m_FixCategory[i] = dr["name"].ToString();
                break;
            }
        }

        /// <summary>
        /// Depth-first search that selects and focuses a node whose label equals textToFind, unless
        /// that label is already in m_FixCategory. bFindFocus is shared across the loop, so once a
        /// match is blocked, later matches at the same level are not focused either.
        /// </summary>
        private void FindAll(ItemsControl items, string textToFind)
        {
            bool bFindFocus = true;

            foreach (var child in items.Items)
            {
                ItemsControl containerParent = items.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl;

                if (containerParent != null)
                {
                    FindAll(containerParent, textToFind);
                }

                TreeViewItem containerCate = containerParent as TreeViewItem;
                if (containerCate != null)
                {
                    dynamic data = containerCate.Header;
                    if (data.name == textToFind.ToString())
                    {
                        foreach (string strCate in m_FixCategory)
                        {
                            if (data.name == strCate)
                            {
                                bFindFocus = false;
                            }
                        }

                        if (bFindFocus)
                        {
                            containerCate.IsSelected = true;
                            containerCate.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 문자열의 지정한 위치부터 지정한 길이만큼 잘라주는 함수
        /// </summary>
        /// <param name="sString">원본 문자열</param>
        /// <param name="nStart">시작할 위치</param>
        /// <param name="nLength">가져올 문자 수</param>
        public string Mid(string sString, int nStart, int nLength)
        {
            string Mid = string.Empty;
            // The start position is 1-based. Mid("ABCDEF", 2, 3) turns nStart into 1 and returns
            // "BCD".
            nStart = nStart - 1;
            // A length running past the end returns the rest, so Mid("ABCDEF", 5, 10) gives "EF".
            // A start beyond the length returns empty. nStart must be at least 1, or Substring
            // gets a negative index.
            if (nStart <= sString.Length)
            {
                if ((nStart + nLength) <= sString.Length)
                {
                    Mid = sString.Substring(nStart, nLength);
                }
                else
                {
                    Mid = sString.Substring(nStart);
                }
            }
            else
            {
                Mid = string.Empty;
            }
            return Mid;
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {

            // Enter runs the query; if nothing is found, focus returns to the find box so the text
            // can be changed.
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
                if (m_dtTable.Rows.Count == 0)
                {
                    txtFind.Focus();
                }
            }
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // Shows the search-column chooser aligned to the centre of its button.
            m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        /// <summary>
        /// Saves the new view depth and, once the grid has loaded, collapses everything and
        /// re-expands to the new depth.
        /// </summary>
        private void cmbViewTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0 || this.cmbViewTree.Items.Count == 0) { return; }

            if (this.cmbViewTree.SelectedValue != null)
            {
                this.m_cfgForm.SetValue("cmbViewTree", this.cmbViewTree.SelectedIndex.ToString());
            }
            else
            {
                this.m_cfgForm.SetValue("cmbViewTree", this.m_cfgForm.GetValue("cmbViewTree", "0"));
            }

            if (this.Search_type == true)
            {
                NotExpandSubContainers(trvProt);
                ExpandSubContainers(trvProt);
            }
        }

        /// <summary>
        /// Any change after the initial assignment saves the order and re-runs the query.
        /// </summary>
        private void cmbOrderBY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) { return; }

            this.m_cfgForm.SetValue("cmbOrderBY", this.cmbOrderBY.SelectedIndex.ToString());

            ControlsUtil.PerformClick(btnQuery);
        }

        /// <summary>
        /// Saves the tree order and rebuilds the tree. Unlike refresh_tree, this does not remember
        /// and reselect the previously selected node.
        /// </summary>
        private void cmbSortTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0 || this.cmbSortTree.Items.Count == 0) { return; }

            if (this.cmbSortTree.SelectedValue != null)
            {
                this.m_cfgForm.SetValue("cmbSortTree", this.cmbSortTree.SelectedIndex.ToString());
            }
            else
            {
                this.m_cfgForm.SetValue("cmbSortTree", this.m_cfgForm.GetValue("cmbSortTree", "0"));
            }

            RefreshTree();

            if (this.Search_type == true)
            {
                NotExpandSubContainers(trvProt);
                ExpandSubContainers(trvProt);
            }
        }

        private void chkFixColumn_Click(object sender, RoutedEventArgs e)
        {
            // Stored as "True" or "False", the text that Window_Loaded compares against.
            this.m_cfgForm.SetValue("chkFixColumn", chkFixColumn.IsChecked.ToString());

            if (chkFixColumn.IsChecked == true)
            {
                SetFixColumn(true);
            }
            else
            {
                SetFixColumn(false);
            }
        }

        /// <summary>
        /// Pins the three category-name columns, the category code and the name to the left edge,
        /// or unpins the same five.
        /// </summary>
        private void SetFixColumn(bool _bFixYn)
        {
            if (_bFixYn)
            {
                dataGrid1.Columns.GetColumnByFieldName("fclassnm1").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("fclassnm2").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("fclassnm3").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("fix_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                dataGrid1.Columns.GetColumnByFieldName("name").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
            }
            else
            {
                dataGrid1.Columns.GetColumnByFieldName("name").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("fix_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("fclassnm3").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("fclassnm2").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                dataGrid1.Columns.GetColumnByFieldName("fclassnm1").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
            }
        }

        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            // The expanded state is saved on both collapse and expand, so the saved value always
            // matches the last toggle.
            this.m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
        }

        /// <summary>
        /// Counts at most two selected items, enough to tell one from many, and shows the full
        /// selected count. With more than one selected, the edit button reads "일괄수정(F3)".
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            long iChkRow = 0;
            foreach (var item in this.dataGrid1.SelectedItems)
            {
                DataRowView drv = item as DataRowView;
                iChkRow++;
                if (iChkRow > 1) { break; }
            }

            this.txtSelectedProduct.Text = this.dataGrid1.SelectedItems.Count.ToString("#,##0");

            if (iChkRow > 1)
            {
                txtEdit.Text = "일괄수정(F3)";
            }
            else
            {
                txtEdit.Text = "수정(F3)";
            }
        }

        private void txtPname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void txtRemarks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Resets the tree column to Auto width; Window_Closing saves it.
        /// </summary>
        private void btnInitGrid_Click(object sender, RoutedEventArgs e)
        {
            cdf_tree.Width = GridLength.Auto;

        }

        /// <summary>
        /// 엑셀 옵션
        /// </summary>
        private void Opt_CustomizeCell(DevExpress.Export.CustomizeCellEventArgs e)
        {
            // Maps the exported row back to its grid row. Rows whose hidden value prints as
            // exactly "True" are written in red.
            DataRowView rv = this.dataGrid1.GetRowByListIndex(e.DataSourceRowIndex) as DataRowView;
            if (rv == null) return;

            DataRow row = rv.Row;
            if (row == null) return;

            if (row["hidden"].ToString() == Boolean.TrueString)
            {
                e.Formatting.Font.Color = Color.Red;     
            }

        }

        private void txtFind_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text on focus lets a new search replace the old one.
            this.txtFind.SelectAll();
        }

        private void txtFind_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click on an unfocused box is swallowed and only gives focus, so the click
            // does not place the caret and undo the select-all.
            var src = sender as TextBox;
            if (src != null && !src.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                this.txtFind.Focus();
            }
        }

        /// <summary>
        /// Re-reads the visibility of the three category-name columns after the column chooser
        /// hides one.
        /// </summary>
        private void dataview_HiddenColumnChooser(object sender, RoutedEventArgs e)
        {
            this.m_bfclassnm1 = dataGrid1.Columns["fclassnm1"].Visible;
            this.m_bfclassnm2 = dataGrid1.Columns["fclassnm2"].Visible;
            this.m_bfclassnm3 = dataGrid1.Columns["fclassnm3"].Visible;


        }

        /// <summary>
        /// Loads every category and derives three display names by level. Level 0 gives (name, '',
        /// ''), level 1 (cate1_name, name, ''), and level 2 (cate1_name, cate2_name, name). With no
        /// code it fills every row of m_dtTable; with a code it fills only tmpRow, which must then
        /// be non-null.
        /// </summary>
        private void Add_FixCategory(string _code = "", DataRow tmpRow = null)
        {
            string strSQL = string.Empty;
            DataTable _dt = new DataTable();

            strSQL = " SELECT CASE lv WHEN 0 THEN name WHEN 1 THEN cate1_name WHEN 2 THEN cate1_name END AS fclassnm1, ";
            strSQL += " CASE lv WHEN 0 THEN '' WHEN 1 THEN name WHEN 2 THEN cate2_name END AS fclassnm2, ";
            strSQL += " CASE lv WHEN 0 THEN '' WHEN 1 THEN '' WHEN 2 THEN name END AS fclassnm3, code";
            strSQL += " FROM fix_category";
            _dt = GVar.Db.GetDataTable(strSQL);

            if (_code == string.Empty)
            {
                foreach (DataRow dr in m_dtTable.Rows)
                {
                    // Rows whose category code is not found keep the blank names from the query.
                    var leng = _dt.Select(" code = " + dr["fix_cate_code"].ToString());
                    if (leng.Length != 0)
                    {
                        dr["fclassnm1"] = leng[0]["fclassnm1"];
                        dr["fclassnm2"] = leng[0]["fclassnm2"];
                        dr["fclassnm3"] = leng[0]["fclassnm3"];
                    }
                }
            }
            else
            {
                var leng = _dt.Select(" code = " + tmpRow["fix_cate_code"].ToString());
                if (leng.Length != 0)
                {
                    tmpRow["fclassnm1"] = leng[0]["fclassnm1"];
                    tmpRow["fclassnm2"] = leng[0]["fclassnm2"];
                    tmpRow["fclassnm3"] = leng[0]["fclassnm3"];
                }
            }

        }
    }
}
