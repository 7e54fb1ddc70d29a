/*
 * Shows car categories in a tree window and lets the user add, edit, move, reorder and delete
 * them. Each refresh rebuilds the tree from one SQL query. It keeps two structures side by side:
 * the bound tree under _dataRoot, and the flat _dataList, where a node's Id equals its position in
 * the list. Parent lookups, sorting and refocusing after a change all use those positions.
 * Expansion, search, delete-marking and refocus walk the generated TreeViewItem containers
 * recursively. Because of that, they only reach nodes whose containers WPF has already created.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// CarCategoryManageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CarCategoryManageWindow : Window
    {
        /// <summary>
        /// Table object used for single-row deletes by code.
        /// </summary>
        DbObject.CarCategoryTable m_dbObject;
        /// <summary>
        /// Table object that swaps two category rows when sorting up or down.
        /// </summary>
        CarCategoryMoveTable m_dbObjectMove;
        /// <summary>
        /// Per-user settings for this window, keyed by the class name; it stores the selected
        /// cmbFactor index.
        /// </summary>
        IConfigManager m_cfgForm;
        private TreeDataObject _dataRoot;
        /// <summary>
        /// Flat list of every node in build order, so _dataList[n].Id == n and index 0 is the top
        /// node.
        /// </summary>
        private ObservableCollection<TreeDataObject> _dataList;
        /// <summary>
        /// Next Id to hand out; reset to 0 on each rebuild, so Ids are positions in the newest tree
        /// rather than database keys.
        /// </summary>
        int _currentId;
        /// <summary>
        /// Tree Id of the node being edited, added under or sorted, kept so the same position can
        /// be refocused after RefreshTree.
        /// </summary>
        int _self_code;
        string[] m_ProductCategory;
        /// <summary>
        /// True only during the first query from Window_ContentRendered, so RefreshTree applies the
        /// cmbFactor depth then and expands everything on later refreshes.
        /// </summary>
        bool m_bFirstSerchYn = true;
        /// <summary>
        /// Holds the checked-item count before deleting, then the Id of the last node deleted
        /// successfully.
        /// </summary>
        int m_iDelCnt;
        ProgressDialog m_progWin;
        public CarCategoryManageWindow()
        {
            InitializeComponent();
            m_dbObject = new DbObject.CarCategoryTable(GVar.Db);
            m_dbObjectMove = new CarCategoryMoveTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the shared load routine fails, the window closes before any setting is read.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            // Restores the saved tree depth, defaulting to index 0; a stored value that is not
            // numeric makes int.Parse throw.
            cmbFactor.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbFactor", "0"));
            InitSpread();
        }

        private void InitSpread()
        {

        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // View permission is checked after the first render, and the window closes without
            // querying when it is missing.
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE) == false)
            {
                this.Close();
                return;
            }
            m_bFirstSerchYn = true;
            // RaiseEvent runs btnQuery_Click at once on this thread, so the tree is built before
            // the depth flag is cleared below.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            // Runs a name search against the search box for depth indexes 0 and 3. FindItem
            // returns immediately when the box is empty.
            if (cmbFactor.SelectedIndex == 0 || cmbFactor.SelectedIndex == 3)
            {
                FindItem();
            }
            m_bFirstSerchYn = false;

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown runs before the focused control sees the key, so F2 to F6 with no
            // modifier trigger the toolbar buttons from anywhere in the window and mark the key
            // handled.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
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
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnCharge);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds the whole tree. _dataRoot is an invisible holder whose Children become the
        /// ItemsSource, and its single child is the visible top node with lv -1 and Id 0. Setting
        /// ItemsSource before CreateAndAddNode fills the nodes, so the observable collections
        /// notify the TreeView as nodes are added.
        /// </summary>
        private void RefreshTree()
        {
            _currentId = 0;
            _dataRoot = new TreeDataObject(0, "차량분류", -1, 0, "", System.Windows.Visibility.Collapsed, false, "");
            _dataList = new ObservableCollection<TreeDataObject>();
            TreeDataObject tdo = new TreeDataObject(_currentId, "차량분류", -1, 0, "", System.Windows.Visibility.Collapsed, false, "");
            _dataRoot.Children.Add(tdo);
            _dataList.Add(tdo);
            _currentId++;
            trvProt.ItemsSource = _dataRoot.Children;
            CreateAndAddNode();
            // On the first query, depth index n (n >= 1) expands only nodes whose lv is below n-1,
            // and index 0 expands everything; later refreshes always expand everything.
            if (m_bFirstSerchYn == true)
            {
                int iType = -1;
                iType = cmbFactor.SelectedIndex;
                iType--;
                if (iType >= 0)
                {
                    ExpandSubContainers_Sub(trvProt, iType);
                }
                else
                {
                    ExpandSubContainers(trvProt);
                }
            }
            else
            {
                ExpandSubContainers(trvProt);
            }
            
        }

        /// <summary>
        /// Adds one node per query row. The row's parent is found through GetParentNum, which maps
        /// parent_code to that parent's position in _dataList. For example, if row 0 is code 5 with
        /// parent 0 and row 1 is code 9 with parent 5, then code 5 becomes _dataList[1] under the
        /// top node, and code 9 gets iNum 1 and is added under it.
        /// </summary>
        void CreateAndAddNode()
        
        {
            string strSql = GetSqlSelect();
            DataTable dtList = GVar.Db.GetDataTable(strSql);
            if (dtList != null)
            {
                Dictionary<int, TreeDataObject> maintenance = new Dictionary<int, TreeDataObject>();
                maintenance.Add(0, _dataList[0]);
                int iNum = 0;
                for (int i = 0; i < dtList.Rows.Count; i++)
                {
                    iNum = 0;
                    DataRow row = dtList.Rows[i];
                    int pk = int.Parse(row["code"].ToString());
                    iNum = GetParentNum(int.Parse(row["parent_code"].ToString()), dtList);
                    // Arguments are the new Id, the displayed name (lv-2 names carry a count
                    // suffix), the level, the parent's list index, and the database code as text.
                    TreeDataObject tdo = new TreeDataObject(_currentId, row["name"].ToString(), int.Parse(row["lv"].ToString()), iNum, row["code"].ToString(), System.Windows.Visibility.Visible, false, "");
                    // _dataList[iNum] must already exist, so a parent row has to come earlier in
                    // the result than its children; otherwise the indexer throws.
                    _dataList[iNum].Children.Add(tdo);
                    _dataList.Add(tdo);
                    _currentId++;
                }
            }
        }

        /// <summary>
        /// Returns the parent's position in _dataList: its row index plus one, because _dataList[0]
        /// is the top node and row i became _dataList[i+1]. Key 0, which is how the query returns a
        /// null parent, and a code not found both return 0, which attaches the row to the top node.
        /// </summary>
        int GetParentNum(int _iKey, DataTable _dtTable)
        {
            int iReturn = 0;
            if (_iKey != 0)
            {
                for (int i = 0; i < _dtTable.Rows.Count; i++)
                {
                    if (int.Parse(_dtTable.Rows[i]["code"].ToString()) == _iKey)
                    {
                        iReturn = i + 1;
                        break;
                    }
                }
            }
            return iReturn;
        }
        
        /// <summary>
        /// Expands every node that has children, all the way down. A TreeViewItem that was just
        /// expanded has usually not created its child containers yet, so ContainerFromItem would
        /// return null for them. In that case a one-time StatusChanged handler waits until
        /// generation finishes, recurses into the node, and then detaches itself.
        /// </summary>
        private static void ExpandSubContainers(ItemsControl parentContainer)
        {
            foreach (var childItem in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                if (currentContainer != null)
                {
                    if (currentContainer.Items.Count > 0)
                    {
                        currentContainer.IsExpanded = true;
                        if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            EventHandler eh = null;
                            eh =
                            delegate
                            {
                                if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                                {
                                    ExpandSubContainers(currentContainer);
                                    currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                                }
                            };
                            currentContainer.ItemContainerGenerator.StatusChanged += eh;
                        }
                        else
                        {
                            ExpandSubContainers(currentContainer);
                        }
                    }
                }
            }
        }

        #region 메인 리스트---------------------------------------------------------------------------------
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshTree();
            // Blocks the UI thread for 400 ms before the confirmation message appears.
            Thread.Sleep(400);
            FloatMsg.Show("자료가 조회되었습니다.", this, false);
        }

        /// <summary>
        /// Builds the tree query. parent_code null becomes 0, and lv-2 names get "[n]", where n
        /// counts customer_car rows whose customer belongs to the login user's office; a category
        /// with no such rows shows [0]. The order puts each parent before its children and sorts
        /// numerically by the sort column; an empty or null sort becomes 999, placing it after
        /// numbered siblings.
        /// </summary>
        private string GetSqlSelect()
        {
            string strSql = "";
            strSql += "SELECT b.code, b.code2, b.lv";
            strSql += ", IFNULL(b.parent_code, 0) AS parent_code";
            strSql += ", CASE WHEN b.lv = 2 THEN CONCAT(b.name, '[', IFNULL(c.cnt, 0), ']') " +
                " ELSE b.name END AS name";
            strSql += " FROM car_category b";
            strSql += " LEFT JOIN (";
            strSql += "SELECT p.car_cate_code, COUNT(*) as cnt";
            strSql += " FROM customer_car p";
            // Counts only customers of the logged-in user's office.
            strSql += " INNER JOIN customers d ON (p.ccode = d.code AND d.ocode = " + GVar.LoginUser.OfficeCode.ToString() + ")";
            strSql += " GROUP BY p.car_cate_code";
            strSql += ") c ON (b.code = c.car_cate_code AND b.lv = 2)";
            strSql += " ORDER BY SUBSTRING(b.code2, 1, 6), b.lv, CAST(IFNULL(NULLIF(b.sort, ''), '999') AS UNSIGNED), SUBSTRING(b.code2, 7, 9)";
            return strSql;
        }
        #endregion----------------------------------------------------------------------------------------

        #region 차량분류 수정
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;
            // The top node (lv -1) is a fixed label with no database row, so it cannot be edited.
            if (trvProt.SelectedItem == null || tdo.lv == -1)
            {
                MessageBox.Show("수정할 차량분류를 선택하여 주십시오!");
                return;
            }
            _self_code = tdo.Id;
            string _sCode = tdo.self_code.ToString();
            if (_sCode == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }
            CarCategorySaveWindow dlg = new CarCategorySaveWindow(SaveMode.EDIT);
            // The dialog's owner is this window's owner, not this window.
            dlg.Owner = this.Owner;
            dlg.Code = _sCode;
            bool? b_result = dlg.ShowDialog();
            if (b_result != true) return;
            RefreshTree();
            // Refocuses by tree position. After the rebuild the same Id again points to the edited
            // category when the row order has not changed.
            if (_self_code != 0)
            {
                FloatMsg.Show("자료가 저장되었습니다.", this, false);
                FindFocus_M(_self_code);
            }
        }
        #endregion

        #region 차량분류 추가
        /// <summary>
        /// The selected node sets the new row's level and parent: the top node gives lv 0 with an
        /// empty parent, and lv 0 or 1 gives lv+1 with the node's code as parent. lv-2 nodes cannot
        /// take children. For example, selecting an lv-1 node with code 12 opens the dialog with lv
        /// "2" and parent "12".
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("추가할 상위레벨을 선택하여 주십시오!");
                return;
            }
            string strlv;
            string strParent_Code;
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;
            if (tdo.lv == -1)
            {
                strlv = "0";
                strParent_Code = "";
                // When the top node is selected this is 0, so the save message and refocus below
                // are skipped.
                _self_code = tdo.Id;
            }
            else if (tdo.lv == 0 || tdo.lv == 1)
            {
                strlv = (tdo.lv + 1).ToString();
                strParent_Code = tdo.self_code.ToString();
                _self_code = tdo.Id;
            }
            else
            {
                MessageBox.Show("상위레벨을 선택하여 추가하여 주십시오!");
                return;
            }
            CarCategorySaveWindow dlg = new CarCategorySaveWindow(SaveMode.ADDNEW);
            dlg.txtLv.Text = strlv;
            dlg.txtParent_code.Text = strParent_Code;
            if (tdo.lv == -1)
            {
                dlg.txtNamePath_Save.Text = "";
            }
            else
            {
                // Only lv 0 and 1 reach here, and their names carry no count suffix, so the plain
                // name is appended to the path.
                dlg.txtNamePath_Save.Text = GetCate_Path(int.Parse(tdo.self_code), tdo.name.ToString());
            }
            

            
            dlg.Owner = this.Owner;
            bool? b_result = dlg.ShowDialog();
            if (b_result != true) return;
            RefreshTree();
            if (_self_code != 0)
            {
                FloatMsg.Show("자료가 저장되었습니다.", this, false);
                FindFocus_M(_self_code);
            }
        }
        #endregion

        #region 차량 분류 삭제
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL) == false)
            {
                return;
            }
            // Counts the checked nodes first, so the confirmation can show the number and the
            // delete can be skipped when none are checked.
            DelCount();
            
            if(m_iDelCnt > 0)
            {
                if (MsgBox.ShowYesNo("정말 [" + m_iDelCnt.ToString() + "] 건의 차량분류를 삭제하시겠습니까?" + "\n" + "※삭제대상 분류가 하위분류를 가지고 있거나" + "\n" + "부품이 속해 있는 경우에는 제외됩니다.", "차량분류삭제") == MessageBoxResult.No)
                {
                    return;
                }   
            }
            else
            {
                MessageBox.Show("삭제할 차량분류를 체크하여 주십시오!");
                return;
            }
            
            this.Cursor = System.Windows.Input.Cursors.Wait;
            MutilDataDelete();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Counts nodes whose checkyn is true, starting from the generated top-level containers.
        /// Nodes inside branches whose containers were never generated are not visited.
        /// </summary>
        private void DelCount()
        {
            m_iDelCnt = 0;
            foreach (var childItem in trvProt.Items)
            {
                TreeViewItem currentContainer = trvProt.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                if (currentContainer != null)
                {
                    TreeDelCheck(currentContainer);
                }
            }
        }

        /// <summary>
        /// Recurses into each child container before checking the item itself, visiting the whole
        /// generated subtree.
        /// </summary>
        void TreeDelCheck(ItemsControl items)
        {
            foreach (var childItem in items.Items)
            {
                ItemsControl itemsControl = items.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                if (itemsControl != null)
                {
                    TreeDelCheck(itemsControl);
                }
                TreeViewItem item = itemsControl as TreeViewItem;
                if (item != null)
                {
                    TreeDataObject tdo = item.Header as TreeDataObject;
                    if (tdo.checkyn == true)
                    {
                        m_iDelCnt++;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the checked nodes with a progress dialog sized by the earlier count. m_iDelCnt
        /// is reset so DelTree can record the Id of the last successful delete; a value above 0
        /// afterwards means at least one row was removed.
        /// </summary>
        void MutilDataDelete()
        {
            m_progWin = new ProgressDialog();
            m_progWin.Show(Owner, "차량분류삭제중...", m_iDelCnt);
            m_iDelCnt = 0;
            foreach (var childItem in trvProt.Items)
            {
                TreeViewItem currentContainer = trvProt.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                if (currentContainer != null)
                {
                    DelTree(currentContainer);
                }
            }
            m_progWin.Close();
            if (m_iDelCnt > 0)
            {
                RefreshTree();
                FloatMsg.Show("자료가 삭제되었습니다.", this, false);
                // Ids are reassigned by the rebuild, so this selects whichever node now sits one
                // position before the last deleted node's old Id.
                FindFocus_M(m_iDelCnt - 1);
            }
            else
            {
                MessageBox.Show("선택된 분류에 부품이 존재하거나 하위분류가 존재하여 삭제할 수 없습니다.", "확인");
            }
        }

        /// <summary>
        /// Walks the tree in the same child-first order as TreeDelCheck. A checked child is
        /// therefore tried before its checked parent in the same pass. The progress bar advances
        /// for each attempt, whether or not it succeeds.
        /// </summary>
        void DelTree(ItemsControl items)
        {
            foreach (var childItem in items.Items)
            {
                ItemsControl itemsControl = items.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                if (itemsControl != null)
                {
                    DelTree(itemsControl);
                }
                TreeViewItem item = itemsControl as TreeViewItem;
                if (item != null)
                {
                    TreeDataObject tdo = item.Header as TreeDataObject;
                    if (tdo.checkyn == true)
                    {
                        m_progWin.Increase();
                        if (Delete(tdo.self_code) == true)
                        {
                            m_iDelCnt = tdo.Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the table object's DeleteRow result for the given code as a bool.
        /// </summary>
        bool Delete(string _sCode)
        {
            if(m_dbObject.DeleteRow(_sCode, false) == false)
            {
                return false;
            }
            return true;
        }

        bool DataDelete()
        {
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;
            _self_code = tdo.Id;
            string _sCode = tdo.self_code.ToString();
            if (_sCode == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }
            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "차량분류삭제") == System.Windows.MessageBoxResult.No)
            {
                return false;
            }
            if (m_dbObject.DeleteRow(_sCode, false) == false)
            {
                return false;
            }
            RefreshTree();
            if(_self_code != 0)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this, false);
                FindFocus_M(_self_code - 1);
            }
            
            return true;
        }


        /// <summary>
        /// Selects, expands and focuses the node whose tree Id matches, searching only generated
        /// containers. Callers pass positions from the rebuilt tree.
        /// </summary>
        private void FindFocus_M(int CodeToFind)
        {
            foreach (var childItem in trvProt.Items)
            {
                TreeViewItem currentContainer = trvProt.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                if (currentContainer != null)
                {
                    FindFocus_D(currentContainer, CodeToFind);
                }
            }
        }

        /// <summary>
        /// Recurses before testing the item, so a match is found at any depth whose containers
        /// exist; more than one match would leave the last one selected.
        /// </summary>
        void FindFocus_D(ItemsControl items, int CodeToFind)
        {
            foreach (var childItem in items.Items)
            {
                ItemsControl itemsControl = items.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                if (itemsControl != null)
                {
                    FindFocus_D(itemsControl, CodeToFind);
                }
                TreeViewItem item = itemsControl as TreeViewItem;
                if (item != null)
                {
                    if ((item.Header as TreeDataObject).Id == CodeToFind)
                    {
                        item.IsExpanded = true;
                        item.IsSelected = true;
                        item.Focus();
                    }
                }
            }
        }
        #endregion

        #region 분류 조회
        /// <summary>
        /// Hands the search box's query event to btnQuery_Click.
        /// </summary>
        private void searchManageBox_Query(object sender, EventArgs e)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void txtNameSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FindItem();
            }
        }

        /// <summary>
        /// Looks up categories whose name contains the search text, then finds the matching node in
        /// the tree by its displayed text. The query builds the same "[n]" suffix for lv-2 names as
        /// GetSqlSelect, so the compared strings match the tree headers.
        /// </summary>
        void FindItem()
        {
            if (txtNameSearch.Text == "")
            {
                return;
            }

           string sSql = " select case when a.lv = 2 then concat(a.name ,'[',(";
            sSql += " select count(*) as cnt from customer_car as p ";
            sSql += " INNER JOIN customers AS d ON p.ccode = d.code AND ";   
            sSql += " d.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sSql += " where p.car_cate_code = a.code ";
            sSql += " ),']') else a.name end AS name, a.name as name_real ";
            sSql += " from car_category a";
            // Backslashes are doubled and single quotes doubled so the text stays inside the
            // quoted LIKE pattern; % and _ typed by the user still act as wildcards.
            sSql += " WHERE a.name like " + "'%" + txtNameSearch.Text.Replace("\\", "\\\\").Replace("'", "''") + "%'";
            sSql += " order by a.code2 asc";
            DataTable dtList = GVar.Db.GetDataTable(sSql);
            m_ProductCategory = new string[dtList.Rows.Count];
            for (int i = 0; i < dtList.Rows.Count; i++)
            {
                DataRow row = dtList.Rows[i];
                string sCode = row["name_real"].ToString();
                foreach (var childItem in trvProt.Items)
                {
                    TreeViewItem currentContainer = trvProt.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                    if (currentContainer != null)
                    {
                        FindAll(currentContainer, row["name"].ToString());
                    }
                }
                m_ProductCategory[i] = row["name"].ToString();
                // The loop stops after the first row in code2 order, so only that row is searched
                // for in the tree.
                break;
            }
        }

        /// <summary>
        /// Recursively compares each generated item's displayed name with textToFind. On a match,
        /// it expands the whole tree and then selects and focuses the item. The match is skipped
        /// when that name is already listed in m_ProductCategory.
        /// </summary>
        void FindAll(ItemsControl items, string textToFind)
        {
            bool cnt = true;
            foreach (var childItem in items.Items)
            {
                ItemsControl itemsControl = items.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                if (itemsControl != null)
                {
                    FindAll(itemsControl, textToFind);
                }
                TreeViewItem item = itemsControl as TreeViewItem;
                if (item != null)
                {
                    // dynamic is used to read the header's name, so the member is resolved at run
                    // time.
                    dynamic dynamic = item.Header;
                    if (dynamic.name == textToFind)
                    {
                        for (int i = 0; i < m_ProductCategory.Length; i++)
                        {
                            if (dynamic.name == m_ProductCategory[i])
                            {
                                cnt = false;
                            }
                        }

                        if (cnt == true)
                        {
                            ExpandSubContainers(trvProt);
                            item.IsSelected = true;
                            item.Focus();
                        }
                    }
                }
            }
        }
        #endregion

        private void trvProt_KeyDown(object sender, KeyEventArgs e)
        {

            // The top node's self_code is empty, so Enter there opens nothing; Enter is still
            // marked handled whatever is selected.
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    if (tdo != null && tdo.self_code != string.Empty)
                    {
                        e.Handled = true;
                        ControlsUtil.PerformClick(btnEdit);
                    }

                }
            }
        }

        private void btnCharge_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("이동할 차량분류를 선택하십시오");
                return;
            }
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;
            // Only lv 1 and lv 2 can be moved; the top node and lv-0 categories are refused.
            if (tdo.lv == -1)
            {
                MessageBox.Show("최상위 레벨은 이동할 수 없습니다!");
                return;
            }
            if (tdo.lv == 0)
            {
                MessageBox.Show("대분류는 이동할 수 없습니다!");
                return;
            }
            CarCategoryMoveWindow dlg = new CarCategoryMoveWindow();
            dlg.Owner = this.Owner;
            dlg.Lv_before = tdo.lv;
            // self_code must parse as an integer; nodes built from query rows hold the numeric
            // code as text.
            dlg.Code_before = int.Parse(tdo.self_code);
            bool? b_result = dlg.ShowDialog();
            if (b_result != true) return;
            RefreshTree();
        }

        /// <summary>
        /// Builds the display path for the add dialog from the parent's stored cate1_name and
        /// cate2_name, then appends the selected node's name. For example, an lv-1 node "Sedan"
        /// whose cate1_name is "Domestic" gives "Domestic&gt;Sedan", and an lv-0 node gives just
        /// its own name. No row for the code gives "".
        /// </summary>
        private string GetCate_Path(int _code, string _name)
        {
            string sReturn;
            string sSql;
            DataTable dtList = new DataTable();
            sReturn = "";
            dtList = null;
            sSql = " select case lv when 0 then '' when 1 then cate1_name else concat(cate1_name ,' > ',cate2_name) end as cate_path from car_category where ";
            sSql += " code=" + _code.ToString();
            
            dtList = GVar.Db.GetDataTable(sSql);
            if (dtList.Rows.Count > 0)
            {
                DataRow row = dtList.Rows[0];
                sReturn = row["cate_path"].ToString();
                if (sReturn == "" || sReturn == string.Empty)
                {
                    sReturn = _name;
                }
                else
                {
                    sReturn = row["cate_path"].ToString() + ">" + _name;
                }

            }
            else
            {
                sReturn = "";
            }
            return sReturn;
        }

        private void btnCharge_Product_Click(object sender, RoutedEventArgs e)
        {
            CarMoveWindow dlg = new CarMoveWindow();
            dlg.Owner = this.Owner;
            dlg.ShowDialog();
            // The tree is rebuilt whatever the dialog returns.
            RefreshTree();
        }

        /// <summary>
        /// Ignores a change with no removed items, such as the first selection, and a combo with no
        /// items. Otherwise it saves the new index. For index n &gt;= 1 it re-applies depth n-1 to
        /// the current tree, while index 0 leaves the expansion as it is.
        /// </summary>
        private void cmbFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0 || cmbFactor.Items.Count == 0)
            {
                return;
            }

            int iType = -1;
            iType = cmbFactor.SelectedIndex;
            iType--;
            if (cmbFactor.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbFactor", cmbFactor.SelectedIndex.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbFactor", m_cfgForm.GetValue("cmbFactor", "0"));
            }
            if (iType >= 0)
            {
                ExpandSubContainers_Sub(trvProt, iType);
            }
        }

        /// <summary>
        /// Expands nodes whose lv is below iType and collapses the rest, waiting for container
        /// generation the same way ExpandSubContainers does. For example, iType 1 expands the top
        /// node and lv-0 nodes, showing lv-1 rows, and collapses lv-1 nodes.
        /// </summary>
        private static void ExpandSubContainers_Sub(ItemsControl parentContainer, int iType)
        {
            foreach (var childItem in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                if (currentContainer != null)
                {
                    if (currentContainer.Items.Count > 0)
                    {
                        if ((currentContainer.Header as TreeDataObject).lv < iType)
                        {
                            currentContainer.IsExpanded = true;
                            if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                EventHandler eh = null;
                                eh =
                                delegate
                                {
                                    if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                                    {
                                        ExpandSubContainers_Sub(currentContainer, iType);
                                        currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                                    }
                                };
                                currentContainer.ItemContainerGenerator.StatusChanged += eh;
                            }
                            else
                            {


                                ExpandSubContainers_Sub(currentContainer, iType);
                            }
                        }

                        else
                        {
                            // Collapsed nodes are still recursed into, so deeper nodes whose
                            // containers already exist are collapsed as well; children without
                            // containers return null and are skipped.
                            currentContainer.IsExpanded = false;
                            ExpandSubContainers_Sub(currentContainer, iType);
                        }
                    }
                }
            }
        }

        private void btnSorUp_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("수정할 차량분류를 선택하여 주십시오!");
                return;
            }
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;

            
            if (tdo.lv == -1)
            {
                MessageBox.Show("수정할 차량분류를 선택하여 주십시오!");
                return;
            }

            // parent_code is read as an index into _dataList, so it must be the parent's list
            // position; that parent's Children gives the selected node's siblings in displayed
            // order.
            TreeDataObject curIteminTree = _dataList[tdo.parent_code];
            int curitemid = curIteminTree.Children.IndexOf(tdo);

            // Only swaps with the previous sibling; the first sibling stays where it is.
            if (curitemid > 0)
            {
                var item2Id = curitemid - 1;
                TreeDataObject item2 = curIteminTree.Children[item2Id];
                SwapItems(tdo, item2);
            }
        }
        private void btnSortDown_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("수정할 차량분류를 선택하여 주십시오!");
                return;
            }
            TreeDataObject tdo = trvProt.SelectedItem as TreeDataObject;
            if (tdo.lv == -1)
            {
                MessageBox.Show("수정할 차량분류를 선택하여 주십시오!");
                return;
            }

            TreeDataObject curIteminTree = _dataList[tdo.parent_code];
            int curitemid = curIteminTree.Children.IndexOf(tdo);

            // Only swaps with the next sibling; the last sibling stays where it is.
            if (curitemid < curIteminTree.Children.Count - 1)
            {
                var item2Id = curitemid + 1;
                TreeDataObject item2 = curIteminTree.Children[item2Id];
                SwapItems(tdo, item2);
            }
        }
        /// <summary>
        /// Loads both category rows in full by code and hands them to the move table's swap. The
        /// tree is rebuilt and refocused only when both rows were found and the swap returned true;
        /// otherwise nothing visible changes.
        /// </summary>
        private void SwapItems(TreeDataObject item1, TreeDataObject item2)
        {

            string sSql1 = "SELECT * FROM car_category WHERE code = " + (item1.self_code);
            string sSql2 = "SELECT * FROM car_category WHERE code = " + (item2.self_code);

            DataTable dt1 = GVar.Db.GetDataTable(sSql1);
            DataTable dt2 = GVar.Db.GetDataTable(sSql2);

            
            if (dt1 != null && dt1.Rows.Count > 0 && dt2 != null && dt2.Rows.Count > 0)
            {
                if (m_dbObjectMove.SwapCategoryHierarchyDirect(dt1.Rows[0], dt2.Rows[0]) == true)
                {
                    RefreshTree();
                    FloatMsg.Show("자료가 저장되었습니다.", this, false);
                    // Focuses the position the neighbor held before the rebuild, which is where
                    // the moved category is expected to appear after the swap.
                    FindFocus_M(item2.Id);
                }
                
            }
        }
    }
}
