/*
 * Shows the maintenance-category table as an editable tree and expands, searches, adds, edits,
 * deletes, moves and reorders its nodes. RefreshTree rebuilds the tree from one SQL query. Every
 * node goes into the flat list _dataList at the index equal to its Id, so later code can reach a
 * node's parent by the stored parent_code. Edits go through dialog windows or the table objects,
 * then RefreshTree runs again. The selection is restored by Id or by category code. The tree walks
 * only visit TreeViewItem containers that WPF has already generated, so nodes under collapsed
 * branches are skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
	public partial class FixCategoryManageWindow : Window
	{
		/// <summary>
		/// Table object for category rows; btnDel's path uses its DeleteRow.
		/// </summary>
		private Fenvonix.DbObject.FixCategoryTable m_dbObject;
        /// <summary>
        /// Table object whose SwapCategoryHierarchyDirect is used by SwapItems to exchange two
        /// categories.
        /// </summary>
        private Fenvonix.DbObject.FixCategoryMoveTable m_dbObjectMove;
		/// <summary>
		/// Per-user settings for this window; it stores the cmbFactor index under the key
		/// "cmbFactor".
		/// </summary>
		private IConfigManager m_cfgForm = null;
        /// <summary>
        /// True only while Window_ContentRendered runs its first query, so RefreshTree expands by
        /// the cmbFactor level instead of expanding everything.
        /// </summary>
        private bool m_bFirstSerchYn = true;

        /// <summary>
        /// Hidden holder whose Children collection is the tree's ItemsSource; it is not itself in
        /// _dataList.
        /// </summary>
        private TreeDataObject _dataRoot;
        /// <summary>
        /// Every node in creation order, so _dataList[n].Id == n; CreateAndAddNode and the sort
        /// buttons look up parents by index here.
        /// </summary>
        ObservableCollection<TreeDataObject> _dataList;
        /// <summary>
        /// Next Id to hand out; RefreshTree resets it to 0, so Ids are only valid until the next
        /// refresh.
        /// </summary>
        int _currentId;
        /// <summary>
        /// Id of the node to reselect after an add or edit, taken before the tree is rebuilt.
        /// </summary>
        private int _self_code = 0;

        /// <summary>
        /// Display names returned by FindItem, checked by FindAll.
        /// </summary>
        private string[] m_FixCategory = null;

        #region 일반 메서드
		public FixCategoryManageWindow()
		{
			// Each table object and the config wrapper is created once, here, and reused by all
			// handlers.
			InitializeComponent();

            m_dbObject = new FixCategoryTable(GVar.Db);
            m_dbObjectMove = new FixCategoryMoveTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// WindowLoadedCommon returning false closes the window before any setting is read.
			if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
			{
				Close();
				return;
			}
            // Restores the saved level index; int.Parse throws if the stored value is not a
            // number. Setting the index here raises cmbFactor_SelectionChanged with no removed
            // items, so that handler returns without re-expanding.
            cmbFactor.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbFactor", "0"));
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// The authority check runs here rather than in the constructor, so an unauthorised
			// user sees the window briefly before it closes.
			if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE, false, true, true) == false)
			{
				// 권한이 존재하지 않는 경우 해당 화면을 보여주지 않는다.
				Close();
				return;
			}
            m_bFirstSerchYn = true;
            // Raising Click directly runs btnQuery_Click with m_bFirstSerchYn still true.
            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            // Combo indexes 0 and 3 also run a name search. FindItem returns at once when the
            // search box is empty.
            if (cmbFactor.SelectedIndex == 0 || cmbFactor.SelectedIndex == 3)
                FindItem();
            m_bFirstSerchYn = false;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// F2 to F6 and F9 map to buttons only with no modifier keys; with a modifier the key
			// is left unhandled for other controls.
			switch (e.Key)
			{
				case Key.F2:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
					ControlsUtil.PerformClick(btnAdd);
					e.Handled = true;
					break;

				case Key.F3:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
					ControlsUtil.PerformClick(btnEdit);
					e.Handled = true;
					break;
				case Key.F4:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
					ControlsUtil.PerformClick(btnDel);
					e.Handled = true;
					break;
				case Key.F5:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
					ControlsUtil.PerformClick(btnQuery);
					e.Handled = true;
					break;

                case Key.F6:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(btnCharge);
                    e.Handled = true;
                    break;

                case Key.F9:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnCharge_Fix);
                        e.Handled = true;
                    }
                    break;
			}
		}
		#endregion

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

        private void RefreshTree()
        {
            // Ids restart at 0 on every refresh, so any Id saved before this call points to
            // whatever node lands at that position afterwards.
            _currentId = 0;
            // The outer root only carries the Children collection the TreeView binds to. Its own
            // fields are not read by this file.
            _dataRoot = new TreeDataObject(0, "정비분류", -1, 0, "", Visibility.Collapsed, false, "");
            _dataList = new ObservableCollection<TreeDataObject>();

            // Visible top node with Id 0 and lv -1. Rows whose parent_code is 0 attach here, and
            // the edit, delete and move handlers use lv == -1 to refuse it.
            TreeDataObject dataItem = new TreeDataObject(_currentId, "정비분류", -1, 0, "", Visibility.Collapsed, false, "");
            _dataRoot.Children.Add(dataItem);
            _dataList.Add(dataItem);
            _currentId++;

            trvProt.ItemsSource = _dataRoot.Children;

            CreateAndAddNode();
            if (m_bFirstSerchYn == true)
            {
                // Combo index minus one is the level limit. Index 2 gives 1, so lv -1 and lv 0
                // nodes open and lv 1 and deeper stay closed. Index 0 gives -1, which expands
                // everything.
                int iType = -1;
                iType = cmbFactor.SelectedIndex;
                iType--;
                if (iType >= 0)
                    ExpandSubContainers_Sub(trvProt, iType);
                else
                    ExpandSubContainers(this.trvProt);
            }
            else
                ExpandSubContainers(this.trvProt);
        }

        private void CreateAndAddNode()
        {
            // Rows arrive ordered so that within each six-character code2 prefix lower levels come
            // first. Each row's parent node is expected to exist already when the row is read.
            string sSQL = this.GetSqlSelect();
            DataTable dt = GVar.Db.GetDataTable(sSQL, true, false);
            if (dt != null)
            {
                int iparent_code = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    iparent_code = 0;
                    DataRow dr = dt.Rows[i];
                    // parent_code is a row number produced by the query, not a category code. It
                    // is used directly as an index into _dataList. A value not yet in the list
                    // throws ArgumentOutOfRangeException. Example: the first row with parent_code
                    // 0 gets Id 1 and goes under the Id 0 top node.
                    iparent_code = int.Parse(dr["parent_code"].ToString());

                    // The category's own code is kept as a string (self_code); Id is only its
                    // position in _dataList.
                    var itemToAdd = new TreeDataObject(_currentId, dr["name"].ToString(), int.Parse(dr["lv"].ToString()), iparent_code, dr["code"].ToString(), Visibility.Visible, false, "");
                    _dataList[iparent_code].Children.Add(itemToAdd);
                    _dataList.Add(itemToAdd);

                    _currentId++;
                }
            }
        }

        /// <summary>
        /// Child containers of a just-expanded node may not exist yet. In that case the walk waits
        /// for the generator's StatusChanged event, recurses once containers are generated, then
        /// unsubscribes so the handler runs once.
        /// </summary>
        private static void ExpandSubContainers(ItemsControl parentContainer)
        {
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = true;

                    if (currentContainer.ItemContainerGenerator.Status !=
                       GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = new EventHandler(delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status ==
                                   GeneratorStatus.ContainersGenerated)
                            {
                                ExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });

                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        ExpandSubContainers(currentContainer);
                    }
                }
            }
        }

		private void btnQuery_Click(object sender, RoutedEventArgs e)
		{
            RefreshTree();
            // Blocks the UI thread for 400 ms after the rebuild, before the confirmation message
            // appears.
            System.Threading.Thread.Sleep(400);
            FloatMsg.Show("자료가 조회되었습니다.", this, false, 1000);
		}

        private string GetSqlSelect()
        {
            string sSql = string.Empty;
            // For lv 2 rows the name gets a bracketed count of presets linked to the login office,
            // leaving out preset code 1. FindItem builds the same suffix so display names match
            // between search and tree.
            sSql = " select b.code as code, ifnull(a.num,0) parent_code, b.code2 as code2,";
            sSql += " case when lv = 2 then concat(b.name ,'[',( ";
            sSql += " select count(*) as cnt from fix_preset_m as p ";
            sSql += " INNER JOIN fix_preset_d as d on p.code = d.fcode and d.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sSql += " where p.fix_cate_code = b.code and p.code != 1 ";
            // The preset screen's cmbHideData setting picks the hidden filter. 0 adds no filter; 1
            // filters hidden = 0; 2 filters hidden = 1.
            if (int.Parse(GMod.GetUserConfig("FixPresetManageUC", 1).GetValue("cmbHideData", "1")) > 0)
            {
                sSql += string.Format(" AND p.hidden = {0}", (int.Parse(GMod.GetUserConfig("FixPresetManageUC", 1).GetValue("cmbHideData", "1"))-1));
            }
            sSql += " ),']') else b.name end AS name, ";
            sSql += " b.lv as lv  from ";
            // Subquery a numbers every category by code2 using the session variable @RN, which the
            // cross join with (SELECT @RN:=0) resets to 0. The right join then replaces each row's
            // parent code with the parent's number, or 0 when there is no parent.
            sSql += " (SELECT @RN:=@RN+1 AS NUM, PC.* from ( ";
            sSql += " SELECT a.code, a.code2 FROM  ";
            sSql += " (SELECT code, code2 ";
            sSql += " FROM fix_category ";
            sSql += " where ";
            sSql += " lv <> 2 ";
            sSql += " union all  ";
            sSql += " SELECT a.code, a.code2 ";
            sSql += " FROM fix_category as a ";
            sSql += " where ";
            sSql += " a.lv = 2) AS a ";
            sSql += " order by a.code2 ASC ";
            sSql += " ) AS PC, (SELECT @RN:=0) AS R ) a  ";
            sSql += " right join (";
            sSql += " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv ";
            sSql += " FROM fix_category b where b.lv <> 2 ";
            sSql += " UNION ALL ";
            sSql += " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv ";
            sSql += " FROM fix_category b  ";
            sSql += " where b.lv = 2";
            sSql += " ) as b on a.code = b.parent_code ";
            // Sorts by the first six characters of code2, then by level, then by the nine
            // characters from position 7, which puts parents ahead of their children within a
            // prefix.
            sSql += "  ORDER by  substring(b.code2, 1, 6), b.lv, substring(b.code2, 7, 9) ";

            return sSql;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            TreeDataObject dr = trvProt.SelectedItem as TreeDataObject;

            // lv == -1 is the top node, which has no category row to edit.
            if (trvProt.SelectedItem == null || dr.lv == -1)
            {
                MessageBox.Show("수정할 정비분류를 선택하여 주십시오!");
                return;
            }
            // Remembers the tree Id, not the category code. After RefreshTree the same Id
            // reselects the node only if the row order is unchanged.
            _self_code = dr.Id;
            string sCode = dr.self_code.ToString();
            if (sCode == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            // The dialog gets the category code, and its Owner is this window's owner rather than
            // this window.
            bool? result = new FixCategorySaveWindow(SaveMode.EDIT)
            {
                Owner = this.Owner,
                Code = sCode
            }.ShowDialog();
            // A cancelled or closed dialog gives false or null and leaves the tree untouched.
            if (result == null || result == false)
                return;

            RefreshTree();

            if (_self_code != 0)
            {
                FloatMsg.Show("자료가 저장되었습니다.", this, false, 1000);
                FindFocus_M(_self_code);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("추가할 상위레벨을 선택하여 주십시오!");
                return;
            }

            string sLv, sParent_code;

            TreeDataObject dr = trvProt.SelectedItem as TreeDataObject;

            // The level of the new category follows from the selection. The top node gives lv 0
            // with no parent; lv 0 or 1 gives lv + 1 under that node's code; lv 2 is refused.
            if (dr.lv == -1)
            {
                sLv = "0";
                sParent_code = string.Empty;
                _self_code = dr.Id;
            }
            else if (dr.lv == 0 || dr.lv == 1)
            {
                sLv = (dr.lv + 1).ToString();
                sParent_code = dr.self_code.ToString();
                _self_code = dr.Id;
            }
            else
            {
                MessageBox.Show("상위레벨을 선택하여 추가하여 주십시오!");
                return;
            }
            
            FixCategorySaveWindow frm = new FixCategorySaveWindow(SaveMode.ADDNEW);
            frm.txtLv.Text = sLv;
            frm.txtParent_code.Text = sParent_code;
            // Under the top node the path box stays empty; otherwise it shows the parent's path
            // built by GetCate_Path.
            if (dr.lv == -1)
                frm.txtNamePath_Save.Text = "";
            else
                frm.txtNamePath_Save.Text = GetCate_Path(int.Parse(dr.self_code), dr.name.ToString());
            
            frm.Owner = this.Owner;
            bool? result = frm.ShowDialog();

            if (result == null || result == false)
                return;

            RefreshTree();

            if (_self_code != 0)
            {
                FloatMsg.Show("자료가 저장되었습니다.", this, false, 1000);
                FindFocus_M(_self_code);
            }
        }

        /// <summary>
        /// Count of checked nodes before deletion; during and after MutilDataDelete it is reused to
        /// hold a node Id.
        /// </summary>
        private int m_iDelCnt = 0;
        /// <summary>
        /// Progress window shown only while MutilDataDelete runs.
        /// </summary>
        private ProgressDialog m_progWin = null;
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Delete rights are checked on each click, not once when the window opens.
            bool m_bAuthIsNew = GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true);
            if (m_bAuthIsNew == false) { return; }

            // Only checked nodes whose containers exist are counted, so checked nodes inside
            // never-expanded branches are neither counted nor deleted.
            DelCount();
            if (m_iDelCnt > 0)
            {
                if (MsgBox.ShowYesNo("정말 [" + m_iDelCnt.ToString() + "] 건의 정비분류를 삭제하시겠습니까?\r\n" +
                    "※삭제대상 분류가 하위분류를 가지고 있거나" + "\r\n" + "정비분류가 속해 있는 경우에는 제외됩니다.", "정비분류삭제", false) == MessageBoxResult.No)
                    return;
            }
            else
            {
                MessageBox.Show("삭제할 정비분류를 체크하여 주십시오!");
                return;
            }

            this.Cursor = Cursors.Wait;
            MutilDataDelete();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Walks each top-level container and counts checked nodes below it.
        /// </summary>
        private void DelCount()
        {
            m_iDelCnt = 0;
            foreach (var item in trvProt.Items)
            {
                TreeViewItem treeItem = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (treeItem != null)
                {
                    TreeDelCheck(treeItem);
                }
            }
        }

        /// <summary>
        /// Recurses into a child's subtree before counting the child, so counts come in post-order.
        /// </summary>
        private void TreeDelCheck(ItemsControl items)
        {
            foreach (var item in items.Items)
            {
                var container = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (container != null)
                {
                    TreeDelCheck(container);
                }

                var tvi = container as TreeViewItem;
                if (tvi != null)
                {
                    var dataItem = tvi.Header as TreeDataObject;
                    if (dataItem.checkyn == true)
                        m_iDelCnt++;
                }
            }
        }

        private void MutilDataDelete()
        {
            // The progress maximum is the count from DelCount; Increase is called once per checked
            // node attempted, whether or not it is deleted.
            m_progWin = new MjWpfForms.ProgressDialog();
            m_progWin.Show(this.Owner, "정비분류삭제중...", m_iDelCnt);
            // From here m_iDelCnt is no longer a count. DelTree overwrites it with the Id of the
            // last node deleted, and 0 means nothing was deleted.
            m_iDelCnt = 0;
            foreach (var item in trvProt.Items)
            {
                TreeViewItem treeItem = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (treeItem != null)
                {
                    DelTree(treeItem);
                }
            }

            m_progWin.Close();
            if (m_iDelCnt > 0)
            {
                RefreshTree();
                FloatMsg.Show("자료가 삭제되었습니다.", this, false, 1000);
                FindFocus_M((m_iDelCnt - 1));
            }
            else
                MessageBox.Show("선택된 분류에 정비분류 존재하거나 하위분류가 존재하여 삭제할 수 없습니다.", "확인");
        }

        /// <summary>
        /// Post-order walk, so checked children are attempted before their checked parent.
        /// </summary>
        private void DelTree(ItemsControl items)
        {
            foreach (var item in items.Items)
            {
                var container = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (container != null)
                {
                    DelTree(container);
                }

                var tvi = container as TreeViewItem;
                if (tvi != null)
                {
                    var dataItem = tvi.Header as TreeDataObject;
                    if (dataItem.checkyn == true)
                    {
                        m_progWin.Increase();
                        // The node's category code goes to DeleteRow; a false result leaves
                        // m_iDelCnt unchanged.
                        if (Delete(dataItem.self_code) == true)
                        {
                            m_iDelCnt = dataItem.Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether DeleteRow succeeded for the given category code.
        /// </summary>
        private bool Delete(string _sCode)
        {
            if (this.m_dbObject.DeleteRow(_sCode, false) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Selects and focuses the node with the given Id; only nodes whose containers exist can be
        /// found.
        /// </summary>
        private void FindFocus_M(int CodeToFind)
        {
            foreach (var item in trvProt.Items)
            {
                TreeViewItem treeItem = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (treeItem != null)
                {
                    FindFocus_D(treeItem, CodeToFind);
                }
            }
        }

        private void FindFocus_D(ItemsControl items, int CodeToFind)
        {
            foreach (var item in items.Items)
            {
                var container = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (container != null)
                {
                    FindFocus_D(container, CodeToFind);
                }

                var tvi = container as TreeViewItem;
                if (tvi != null)
                {
                    var dataItem = tvi.Header as TreeDataObject;
                    // Ids are unique within one build of _dataList, so at most one node matches.
                    if (dataItem.Id == CodeToFind)
                    {
                        // Expanding the match also shows its children; the selection is what
                        // scrolls it into view.
                        tvi.IsExpanded = true;
                        tvi.IsSelected = true;
                        tvi.Focus();
                    }
                }
            }
        }

        private void searchManageBox_Query(object sender, EventArgs e)
        {
            btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }

        private void txtNameSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FindItem();
            }
        }

        /// <summary>
        /// Runs from Enter in the search box and after the first load for combo indexes 0 and 3.
        /// </summary>
        private void FindItem()
        {
            if (txtNameSearch.Text == "")
                return;

            // Builds the same bracketed count suffix as GetSqlSelect, so the returned name equals
            // the matching node's displayed name.
            string sSQL = " select case when a.lv = 2 then concat(a.name ,'[',(";
            sSQL += " select count(*) as cnt from fix_preset_m as p ";
            sSQL += " INNER JOIN fix_preset_d AS d ON p.code = d.fcode AND ";
            sSQL += " d.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sSQL += " AND p.code <> 1  ";
            if (int.Parse(GMod.GetUserConfig("FixPresetManageUC", 1).GetValue("cmbHideData", "1")) > 0)
            {
                sSQL += string.Format(" AND p.hidden = {0}", (int.Parse(GMod.GetUserConfig("FixPresetManageUC", 1).GetValue("cmbHideData", "1")) - 1));
            }
            sSQL += " where p.fix_cate_code = a.code ";
            sSQL += " ),']') else a.name end AS name, a.name as name_real ";
            sSQL += " from fix_category a";
            // Backslashes and single quotes are doubled before going into the LIKE pattern.
            // Percent and underscore are not escaped and still act as wildcards.
            sSQL += " WHERE a.name like '%" + txtNameSearch.Text.Replace("\\", "\\\\").Replace("'", "''") + "%'";
            sSQL += " order by a.code2 asc";

            DataTable dt = GVar.Db.GetDataTable(sSQL, true, false);
            // One slot per result row. Because the loop below breaks after its first pass, only
            // slot 0 is ever filled.
            this.m_FixCategory = new string[dt.Rows.Count];

            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                foreach (var item in trvProt.Items)
                {
                    TreeViewItem treeItem = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                    if (treeItem != null)
                    {
                        // Only the first matching row is searched in the tree. At that moment slot
                        // 0 is still null, so FindAll's exclusion check does not match it.
                        FindAll(treeItem, dr["name"].ToString());
                    }
                }
                this.m_FixCategory[i] = dr["name"].ToString();
                break;
            }
        }

        /// <summary>
        /// Matches on the displayed name. Before selecting a match it expands the whole tree, so a
        /// match selected later in the walk replaces an earlier one.
        /// </summary>
        private void FindAll(ItemsControl items, string textToFind)
        {
            bool yn = true;

            foreach (var item in items.Items)
            {
                var container = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (container != null)
                {
                    FindAll(container, textToFind);
                }

                var tvi = container as TreeViewItem;
                if (tvi != null)
                {
                    // Header is read as dynamic, so the name comparison is resolved at run time.
                    dynamic dataItem = tvi.Header;
                    if (dataItem.name == textToFind)
                    {
                        // A match whose name is already in m_FixCategory is skipped; yn, once
                        // false, stays false for the rest of this level.
                        foreach (var strItem in m_FixCategory)
                        {
                            if (dataItem.name == strItem)
                            {
                                yn = false;
                            }
                        }
                        if (yn == true)
                        {
                            ExpandSubContainers(this.trvProt);
                            tvi.IsSelected = true;
                            tvi.Focus();
                        }
                    }
                }
            }
        }

        private void trvProt_KeyDown(object sender, KeyEventArgs e)
        {
            var dataItem = trvProt.SelectedItem as TreeDataObject;
            
            // Enter is always marked handled. It opens the edit dialog only for nodes with a
            // non-empty category code, which leaves out the top node.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (dataItem != null && dataItem.self_code != string.Empty)
                {
                    e.Handled = true;
                    ControlsUtil.PerformClick(btnEdit);
                }
            }
        }

        private void btnCharge_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("이동할 정비분류를 선택하십시오");
                return;
            }
            TreeDataObject dr = trvProt.SelectedItem as TreeDataObject;
            // Only lv 1 and lv 2 categories can be moved; the top node and lv 0 are refused.
            if (dr.lv == -1)
            {
                MessageBox.Show("최상위 레벨은 이동할 수 없습니다!");
                return;
            }
            if (dr.lv == 0)
            {
                MessageBox.Show("대분류는 이동할 수 없습니다!");
                return;
            }

            // int.Parse assumes self_code is numeric, which holds for nodes built from query rows.
            bool? result = new FixCategoryMoveWindow()
            {
                Owner = this.Owner,
                Lv_before = dr.lv,
                Code_before = int.Parse(dr.self_code)
            }.ShowDialog();

            if (result == null || result == false)
                return;

            RefreshTree();
        }

        /// <summary>
        /// Builds a display path from the parent's stored names plus the given name. Example: a lv
        /// 1 parent with cate1_name "A" and name "B" gives "A&gt;B". A lv 0 parent gives just its
        /// own name. No matching row gives "".
        /// </summary>
        private string GetCate_Path(int _code, string _name)
        {
            string sSQL, sCate_List;
            DataTable dt = new DataTable();
            sCate_List = string.Empty;

            dt = null;
            // For lv 2 the stored part uses " > " with spaces, while the name appended below uses
            // ">" without spaces.
            sSQL = " select case lv when 0 then '' when 1 then cate1_name else concat(cate1_name ,' > ',cate2_name) end as cate_path from fix_category where ";
            sSQL += " code=" + _code.ToString();
            dt = GVar.Db.GetDataTable(sSQL, true, false);

            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                sCate_List = dr["cate_path"].ToString();
                // Both checks test for an empty string; lv 0 produces one here.
                if (sCate_List == "" || sCate_List == string.Empty)
                {
                    sCate_List = _name;
                }
                else
                {
                    sCate_List = dr["cate_path"].ToString() + ">" + _name;
                }
            }
            else
            {
                sCate_List = "";
            }
            return sCate_List;
        }

        private void btnCharge_Fix_Click(object sender, RoutedEventArgs e)
        {
            // The tree is rebuilt after the dialog closes, whatever result it returns.
            new FixMoveWindow()
            {
                Owner = this.Owner
            }.ShowDialog();
            RefreshTree();
        }

        private void cmbFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed items means this is the first selection, such as the one Window_Loaded
            // sets, and nothing is saved or re-expanded.
            if (e.RemovedItems.Count == 0 || cmbFactor.Items.Count == 0)
                return;

            int iType = -1;
            iType = cmbFactor.SelectedIndex;
            iType--;

            // With no selected value the stored setting is written back unchanged, so a cleared
            // combo does not overwrite it.
            if (this.cmbFactor.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbFactor", cmbFactor.SelectedIndex.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbFactor", m_cfgForm.GetValue("cmbFactor", "0")); 
            }

            if (iType >= 0)
                ExpandSubContainers_Sub(trvProt, iType);
            else
                ExpandSubContainers(this.trvProt);
        }

        /// <summary>
        /// Opens nodes whose level is below iType and closes the rest. It still recurses into
        /// closed nodes, but their ungenerated children have no containers, so that recursion stops
        /// at once.
        /// </summary>
        private static void ExpandSubContainers_Sub(ItemsControl parentContainer, int iType)
        {
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    TreeDataObject treeOjt = currentContainer.Header as TreeDataObject;
                    
                    if (treeOjt.lv < iType)
                    {
                        currentContainer.IsExpanded = true;

                        if (currentContainer.ItemContainerGenerator.Status !=
                           GeneratorStatus.ContainersGenerated)
                        {
                            EventHandler eh = null;
                            eh = new EventHandler(delegate
                            {
                                if (currentContainer.ItemContainerGenerator.Status ==
                                       GeneratorStatus.ContainersGenerated)
                                {
                                    ExpandSubContainers_Sub(currentContainer,iType);
                                    currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                                }
                            });

                            currentContainer.ItemContainerGenerator.StatusChanged += eh;
                        }
                        else
                        {
                            ExpandSubContainers_Sub(currentContainer,iType);
                        }
                    }
                    else
                    {
                        currentContainer.IsExpanded = false;
                        ExpandSubContainers_Sub(currentContainer, iType);
                    }
                }
            }
        }

        private void btnSorUp_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("수정할 정비분류를 선택하여 주십시오!");
                return;
            }

            TreeDataObject dr = trvProt.SelectedItem as TreeDataObject;

            if (dr.lv == -1)
            {
                MessageBox.Show("수정할 정비분류를 선택하여 주십시오!");
                return;
            }

            // parent_code is the parent's index in _dataList, and top-level nodes use 0, the top
            // node. That gives the sibling list to move within.
            TreeDataObject parent = _dataList[dr.parent_code];
            int index = parent.Children.IndexOf(dr);

            // The first sibling cannot move up; nothing happens.
            if (index > 0)
            {
                TreeDataObject dataItem = parent.Children[index - 1];

                SwapItems(dr, dataItem);
            }
        }

        private void btnSortDown_Click(object sender, RoutedEventArgs e)
        {
            if (trvProt.SelectedItem == null)
            {
                MessageBox.Show("수정할 정비분류를 선택하여 주십시오!");
                return;
            }

            TreeDataObject dr = trvProt.SelectedItem as TreeDataObject;

            if (dr.lv == -1)
            {
                MessageBox.Show("수정할 정비분류를 선택하여 주십시오!");
                return;
            }

            TreeDataObject parent = _dataList[dr.parent_code];
            int index = parent.Children.IndexOf(dr);

            // The last sibling cannot move down; nothing happens.
            if (index < parent.Children.Count - 1)
            {
                TreeDataObject dataItem = parent.Children[index + 1];

                SwapItems(dr, dataItem);
            }
        }

        /// <summary>
        /// Reads both full category rows and passes them to SwapCategoryHierarchyDirect. The tree
        /// is rebuilt only when both rows exist and the swap returns true.
        /// </summary>
        private void SwapItems(TreeDataObject item1, TreeDataObject item2)
        {
            string sSourceCode;

            string sSQLSource = "SELECT * FROM fix_category WHERE code = " + item1.self_code;
            string sSQLTarget = "SELECT * FROM fix_category WHERE code = " + item2.self_code;

            DataTable dtSource = GVar.Db.GetDataTable(sSQLSource, true, false);
            DataTable dtTarget = GVar.Db.GetDataTable(sSQLTarget, true, false);

            if (dtSource != null && dtSource.Rows.Count > 0 && dtTarget != null && dtTarget.Rows.Count > 0)
            {
                if (this.m_dbObjectMove.SwapCategoryHierarchyDirect(dtSource.Rows[0], dtTarget.Rows[0]))
                {
                    // The category code is saved because RefreshTree gives nodes new Ids, and the
                    // code is the only way to find the moved node again.
                    sSourceCode = item1.self_code;

                    RefreshTree();
                    FloatMsg.Show("자료가 저장되었습니다.", this, false, 1000);
                    // 정비분류 코드(self_code)로 해당 항목을 찾아서 포지션 이동
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        // Runs at ApplicationIdle so the rebuilt tree's containers exist before
                        // FindFocus_M walks them.
                        TreeDataObject nodeDone = _dataList.FirstOrDefault(x => x.self_code == sSourceCode);

                        if (nodeDone != null)
                        {
                            this.FindFocus_M(nodeDone.Id);
                        }
                    }));
                }
            }
        }
    }
}
