/*
 * Shows the product category hierarchy from the database as a tree and lets the user add, edit,
 * delete, move and reorder categories. RefreshTree runs one query (GetSqlSelect) and rebuilds the
 * TreeDataObject nodes. Each row's parent_code is used as an index into the flat _dataList, so
 * rows are attached to their parent by position. After an action that changes data, the tree is
 * rebuilt and FindFocus_M reselects a node by its Id, which is its position in the rebuilt list.
 * Deletion, search and focusing walk the generated TreeViewItem containers recursively, so they
 * only reach nodes whose containers already exist.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;

using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;

using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fenvonix.BaseClasses;

namespace Fenvonix
{
  /// <summary>
  /// ProductCategoryManageWindow.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class ProductCategoryManageWindow : Window
  {
    /// <summary>
    /// Used for deleting category rows by code.
    /// </summary>
    private ProductCategoryTable m_dbObject = null;
    /// <summary>
    /// Used by SwapItems to swap two categories in the database.
    /// </summary>
    private ProductCategoryMoveTable m_dbObjectMove = null;
    /// <summary>
    /// Per-window user settings; the cmbFactor index is read from and written to it.
    /// </summary>
    private IConfigManager m_cfgForm = null;

    /// <summary>
    /// Invisible root; its Children collection is the tree view's ItemsSource, so the label node is
    /// the only top-level item.
    /// </summary>
    private TreeDataObject _dataRoot;
    /// <summary>
    /// Flat list of every node, where each node's index equals its Id. Index 0 is the label node,
    /// so rows with parent_code 0 attach to it.
    /// </summary>
    private ObservableCollection<TreeDataObject> _dataList;

    /// <summary>
    /// Next Id to assign. It is reset to 0 on each refresh, so Ids restart and may point to
    /// different categories after a rebuild.
    /// </summary>
    private int _currentId = 0;
    /// <summary>
    /// Holds the Id of the node being acted on, not its category code, so the same tree position
    /// can be reselected after a refresh.
    /// </summary>
    private int _self_code = 0;
    /// <summary>
    /// True only while Window_ContentRendered runs the first query, so RefreshTree uses cmbFactor's
    /// level-limited expansion instead of expanding everything.
    /// </summary>
    private bool m_bFirstSerchYn = true;

    /// <summary>
    /// First holds the number of checked nodes. During deletion, DelTree overwrites it with the Id
    /// of the last node that was deleted successfully.
    /// </summary>
    private int m_iDelCnt = 0;
    private ProgressDialog m_progWin = null;

    public ProductCategoryManageWindow()
    {
      InitializeComponent();

      m_dbObject = new ProductCategoryTable(GVar.Db);
      m_dbObjectMove = new ProductCategoryMoveTable(GVar.Db);
      m_cfgForm = GMod.GetUserConfig(GetType().Name);
    }
    /// <summary>
    /// Names filled in by FindItem and checked by FindAll before it selects a match.
    /// </summary>
    private string[] m_ProductCategory = null;

    /// <summary>
    /// When true, the product counts shown in names only include office rows with d.hidden = 0.
    /// bool.Parse throws if the stored text is not a boolean.
    /// </summary>
    private bool m_bOfficeProdView = false;

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // If the shared load step fails, the window closes before any settings are read.
      if (!GMod.WindowLoadedCommon(this, m_cfgForm))
      {
        Close();
        return;
      }
      m_bOfficeProdView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정부품만검색", "False"));

      // Restores the saved level choice; it defaults to index 0.
      cmbFactor.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbFactor", @"0"));

      InitSpread();
    }

    private void InitSpread()
    {
    }

    private void Window_ContentRendered(object sender, EventArgs e)
    {
      // Authority is checked after rendering; without view or use rights the window closes before
      // any query runs.
      if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.VIEW_OR_USE))
      {
        Close();
        return;
      }
      m_bFirstSerchYn = true;

      // Raises btnQuery's Click so the first load goes through the same handler as the button,
      // including its pause and message.
      btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));

      // For cmbFactor index 0 or 3, a name search runs on the new tree. FindItem returns at once
      // if the search box is empty.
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
      // Function keys F2 to F6 and F9 press the matching buttons, but only with no modifier held.
      // Handling the key keeps it from reaching the focused control.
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
        case Key.F9:
          if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
          {
            ControlsUtil.PerformClick(btnCharge_Product);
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
    /// Rebuilds the whole tree from the database. The label node gets Id 0, lv -1 and an empty
    /// code, and it is both the root's only child and _dataList[0].
    /// </summary>
    private void RefreshTree()
    {
      _currentId = 0;
      _dataRoot = new TreeDataObject(0, "부품분류", -1, 0, "", Visibility.Collapsed);
      _dataList = new ObservableCollection<TreeDataObject>();
      TreeDataObject labelNode = new TreeDataObject(_currentId, "부품분류", -1, 0, "", Visibility.Collapsed);
      _dataRoot.Children.Add(labelNode);
      _dataList.Add(labelNode);
      _currentId++;

      trvProt.ItemsSource = _dataRoot.Children;
      CreateAndAddNode();
      // On the first load, cmbFactor index k expands only levels below k-1. For example, index 2
      // gives 1, which opens the label and lv 0 nodes. Index 0 gives -1, which expands everything.
      if(m_bFirstSerchYn)
      {
        int item = -1;

        item = cmbFactor.SelectedIndex;
        item = item - 1;

        if (item >= 0)
        {
          ExpandSubContainers_Sub(trvProt, item);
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
    /// Each row becomes a node with the next Id and is added both under _dataList[parent_code] and
    /// to the end of _dataList. A parent's row must therefore come before its children, at the
    /// position its parent_code names. Example: the first top-level row (parent_code 0) gets Id 1
    /// at index 1, and a later row with parent_code 1 goes under it.
    /// </summary>
    private void CreateAndAddNode()
    {
      string sql = GetSqlSelect();
      DataTable dataTable = GVar.Db.GetDataTable(sql);
      if (dataTable != null)
      {
        int iParentNum = 0;
        for (int ix = 0; ix < dataTable.Rows.Count; ix++)
        {
          iParentNum = 0;
          DataRow dataRow = dataTable.Rows[ix];
          iParentNum = Int32.Parse(dataRow["parent_code"].ToString());
          TreeDataObject tree = new TreeDataObject(_currentId, dataRow["name"].ToString(), Int32.Parse(dataRow["lv"].ToString()), iParentNum, dataRow["code"].ToString(), Visibility.Visible);
          _dataList[iParentNum].Children.Add(tree);
          _dataList.Add(tree);
          _currentId++;
        }
      }
    }

    /// <summary>
    /// Returns the 1-based position of the row whose code equals _iKey, offset by one for the label
    /// node at index 0. For example, a match in row 3 returns 4. A key of 0, or a key that is not
    /// found, returns 0.
    /// </summary>
    private int GetParentNum(int _iKey, DataTable _dtTable)
    {
      int iRetNum = 0;

      if (_iKey != 0)
      {
        for (int ix = 0; ix < _dtTable.Rows.Count; ix++)
        {
          if (Int32.Parse(_dtTable.Rows[ix]["code"].ToString()) == _iKey)
          {
            iRetNum = ix + 1;
            break;
          }
        }
      }
      return iRetNum;
    }

    /// <summary>
    /// Expands every container that has children, then recurses into it. Child containers exist
    /// only after generation, so when the generator is not ready, a handler waits for
    /// ContainersGenerated, recurses, and removes itself. Items whose containers are not generated
    /// yet are skipped.
    /// </summary>
    private static void ExpandSubContainers(ItemsControl parentContainer)
    {
      foreach (TreeDataObject scollection in parentContainer.Items)
      {
        TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(scollection) as TreeViewItem;
        if (currentContainer != null && currentContainer.Items.Count > 0)
        {
          //Expand the current container
          currentContainer.IsExpanded = true;
          if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
          {
            EventHandler eh = null;
            eh = delegate
            {
              if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
              {
                ExpandSubContainers(currentContainer);
                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
              }
            };
            currentContainer.ItemContainerGenerator.StatusChanged += eh;
          }
          else //Otherwise, go directly to its child items
          {
            ExpandSubContainers(currentContainer);
          }
        }
      }
    }

    private void btnQuery_Click(object sender, RoutedEventArgs e)
    {
      RefreshTree();
      // Blocks the UI thread for 400 ms before the confirmation message is shown.
      System.Threading.Thread.Sleep(400);
      FloatMsg.Show("자료가 조회되었습니다.", this);
    }

    /// <summary>
    /// The text built here is the query that CreateAndAddNode turns into tree nodes.
    /// </summary>
    private string GetSqlSelect()
    {
      string sql = string.Empty;

      // Subquery a numbers every category in code2 order, using @RN, which the cross join with R
      // sets to 0, so num is a 1-based rank. Right-joining all categories on a.code =
      // b.parent_code turns each parent code into the parent's rank, and rows without a parent get
      // 0. Level 2 names get a product count for the login office, for example "Bolt[5]". A
      // cmbHideData value n > 0 adds p.hidden = n-1 (for example, 2 gives hidden = 1), while 0
      // adds no hidden filter. Rows are ordered by code2's first six characters, then lv, then
      // sort (empty counts as 999), then code2 from character 7 on.
      sql = " select b.code as code, ifnull(a.num,0) parent_code, b.code2 as code2,"
            + " case when lv = 2 then concat(b.name ,'[',( "
            + " select count(*) as cnt from product_m as p "
            + " INNER JOIN product_d as d on p.code = d.pcode and d.ocode = " + GVar.LoginUser.OfficeCode.ToString()
            + " where p.prod_cate_code = b.code and p.code != 1 "
            + (int.Parse((string)GMod.GetUserConfig("ProductManageUC").GetValue("cmbHideData", "1")) > 0 ? string.Format(" AND p.hidden = {0}", int.Parse((string)GMod.GetUserConfig("ProductManageUC").GetValue("cmbHideData", "1")) - 1) : "")
            + (m_bOfficeProdView ? " AND d.hidden = 0" : "")
            + " ),']') else b.name end AS name, "
            + " b.lv as lv  from "
            + " (SELECT @RN:=@RN+1 AS NUM, PC.* from ( "
            + " SELECT a.code, a.code2 FROM  "
            + " (SELECT code, code2 "
            + " FROM product_category "
            + " where "
            + " lv <> 2 "
            + " union all  "
            + " SELECT a.code, a.code2 "
            + " FROM product_category as a "
            + " where "
            + " a.lv = 2) AS a "
            + " order by a.code2 ASC "
            + " ) AS PC, (SELECT @RN:=0) AS R ) a  "
            + " right join ("
            + " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv "
            + " , b.sort "
            + " FROM product_category b where b.lv <> 2 "
            + " UNION ALL "
            + " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv "
            + " , b.sort "
            + " FROM product_category b  "
            + " where b.lv = 2"
            + " ) as b on a.code = b.parent_code "
            + "  ORDER by  substring(b.code2, 1, 6), b.lv, CAST(case when b.sort='' then 999 ELSE b.sort end AS unsigned), substring(b.code2, 7, 9) ";

      return sql;
    }

    /// <summary>
    /// Editing needs a real category, not the label node. Its Id is kept for reselection, and its
    /// category code is passed to the save dialog.
    /// </summary>
    private void btnEdit_Click(object sender, RoutedEventArgs e)
    {
      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;
      if(trvProt.SelectedItem == null || selected.lv == -1)
      {
        System.Windows.MessageBox.Show("수정할 부품분류를 선택하여 주십시오!");
        return;
      }

      _self_code = selected.Id;

      string sCode = selected.self_code.ToString();

      if (sCode == null)
      {
        System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
        return;
      }

      ProductCategorySaveWindow srcWindow = new ProductCategorySaveWindow(SaveMode.EDIT);

      // The dialog is owned by this window's owner, not by this window.
      srcWindow.Owner = this.Owner;
      srcWindow.Code = sCode;
      if (srcWindow.ShowDialog() != true)
        return;

      // The tree is rebuilt only when the dialog returns true, and the node now at the saved Id is
      // then reselected.
      RefreshTree();
      if (_self_code != 0)
      {
        MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this);

        FindFocus_M(_self_code);
      }
    }

    /// <summary>
    /// Selecting the label node adds a level 0 category with no parent. Selecting a level 0 or 1
    /// node adds a child one level deeper, with the selected node's code as its parent. Level 2
    /// nodes cannot take children, so the depth stops at level 2. Example: selecting the lv 1 node
    /// with code 17 sets txtLv to "2" and txtParent_code to "17".
    /// </summary>
    private void btnAdd_Click(object sender, RoutedEventArgs e)
    {
      string sCode;
      string sParent_code;

      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;

      if (trvProt.SelectedItem == null)
      {
        System.Windows.MessageBox.Show("추가할 상위레벨을 선택하여 주십시오!");
        return;
      }
      if (selected.lv == -1)
      {
        sCode = "0";
        sParent_code = string.Empty;
        _self_code = selected.Id;
      }
      else if (selected.lv == 0 || selected.lv == 1)
      {
        sCode = (selected.lv + 1).ToString();
        sParent_code = selected.self_code.ToString();
        _self_code = selected.Id;
      }
      else
      {
        System.Windows.MessageBox.Show("상위레벨을 선택하여 추가하여 주십시오!");
        return;
      }

      ProductCategorySaveWindow srcWindow = new ProductCategorySaveWindow(SaveMode.ADDNEW);

      srcWindow.txtLv.Text = sCode;
      srcWindow.txtParent_code.Text = sParent_code;

      if (selected.lv == -1)
      {
        srcWindow.txtNamePath_Save.Text = "";
      }
      else
      {
        // The new category's path text is built from the parent's stored path plus the parent's
        // own name.
        srcWindow.txtNamePath_Save.Text = GetCate_Path(int.Parse(selected.self_code), selected.name.ToString());
      }

      srcWindow.Owner = this.Owner;
      if (srcWindow.ShowDialog() != true)
        return;

      RefreshTree();
      if (_self_code != 0)
      {
        MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this);

        FindFocus_M(_self_code);
      }
    }

    private void btnDel_Click(object sender, RoutedEventArgs e)
    {
      // Deleting needs DEL authority. The checked nodes are counted first so the count can appear
      // in the confirmation prompt.
      if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.DEL))
        return;

      DelCount();

      if (m_iDelCnt > 0)
      {
        var alertQuestion = ZalneVia.MsgBox.ShowYesNo((string.Format("정말 [{0}]] 건의 부품분류를 삭제하시겠습니까?\n※삭제대상 분류가 하위분류를 가지고 있거나\n부품이 속해 있는 경우에는 제외됩니다.", m_iDelCnt.ToString())), "부품분류삭제", false);
        if (alertQuestion == MessageBoxResult.No)
          return;
      }
      else
      {
        System.Windows.MessageBox.Show("삭제할 부품분류를 체크하여 주십시오!");
        return;
      }


      // A wait cursor is shown while the rows are deleted one by one.
      this.Cursor = System.Windows.Input.Cursors.Wait;

      MutilDataDelete();

      this.Cursor = System.Windows.Input.Cursors.Arrow;
    }

    /// <summary>
    /// Starts from the top-level container, which is the label node, and counts every checked node
    /// below it. The count is reset first so repeated deletes do not add up.
    /// </summary>
    private void DelCount()
    {
      m_iDelCnt = 0;
      foreach (TreeDataObject node in trvProt.Items)
      {
        TreeViewItem itemToSelect = trvProt.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
        if (itemToSelect != null)
        {
          TreeDelCheck(itemToSelect);
        }
      }
    }

    /// <summary>
    /// Visits children before their parent and counts a node when its checkyn is set. Nodes whose
    /// containers were never generated are not visited.
    /// </summary>
    private void TreeDelCheck(ItemsControl items)
    {
      foreach (TreeDataObject node in items.Items)
      {
        ItemsControl contextItem = items.ItemContainerGenerator.ContainerFromItem(node) as ItemsControl;
        if (contextItem != null)
        {
          TreeDelCheck(contextItem);
        }
        TreeViewItem treeItem = contextItem as TreeViewItem;
        if (treeItem != null)
        {
          TreeDataObject category = treeItem.Header as TreeDataObject;

          if (category.checkyn)
            m_iDelCnt++;
        }
      }
    }

    /// <summary>
    /// The progress dialog's maximum is the checked count. The counter is then reset, so afterwards
    /// it is nonzero only if at least one delete succeeded. After the refresh, the node whose Id is
    /// one less than the last deleted Id is focused.
    /// </summary>
    private void MutilDataDelete()
    {
      m_progWin = new ProgressDialog();
      m_progWin.Show(this.Owner, "부품분류삭제중...", (double)m_iDelCnt);

      m_iDelCnt = 0;
      foreach (TreeDataObject node in trvProt.Items)
      {
        TreeViewItem itemToSelect = trvProt.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
        if (itemToSelect != null)
        {
          DelTree(itemToSelect);
        }
      }

      m_progWin.Close();

      if (m_iDelCnt > 0)
      {
        RefreshTree();
        MjWpfForms.FloatMsg.Show("자료가 삭제되었습니다.", this);

        FindFocus_M(m_iDelCnt - 1);
      }
      else
      {
        System.Windows.MessageBox.Show("선택된 분류에 부품이 존재하거나 하위분류가 존재하여 삭제할 수 없습니다.", "확인");
      }
    }

    /// <summary>
    /// Uses the same child-first order as TreeDelCheck, so checked children are deleted before a
    /// checked parent. The progress bar moves once for each checked node, whether its delete
    /// succeeded or not.
    /// </summary>
    private void DelTree(ItemsControl items)
    {
      foreach (TreeDataObject node in items.Items)
      {
        ItemsControl contextItem = items.ItemContainerGenerator.ContainerFromItem(node) as ItemsControl;
        if (contextItem != null)
        {
          DelTree(contextItem);
        }

        TreeViewItem treeItem = contextItem as TreeViewItem;
        if (treeItem != null)
        {
          TreeDataObject category = treeItem.Header as TreeDataObject;

          if (category.checkyn)
          {
            m_progWin.Increase();
            if (Delete(category.self_code) == true)
              m_iDelCnt = category.Id;
          }
        }
      }
    }

    /// <summary>
    /// Returns DeleteRow's result for the given category code.
    /// </summary>
    private bool Delete(string _sCode)
    {
      if (m_dbObject.DeleteRow(_sCode, false) == false)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Deletes the selected node after a yes/no prompt, then rebuilds the tree and focuses the Id
    /// just before it. It expects a node to be selected.
    /// </summary>
    private bool DataDelete()
    {
      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;

      _self_code = selected.Id;
      string sCode = selected.self_code.ToString();

      if (sCode == null)
      {
        System.Windows.MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
        return false;
      }

      var alertQuestion = ZalneVia.MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "부품분류삭제", false);
      if (alertQuestion == MessageBoxResult.No)
        return false;

      if (m_dbObject.DeleteRow(sCode, false) == false)
      {
        return false;
      }

      RefreshTree();
      if (_self_code != 0)
      {
        MjWpfForms.FloatMsg.Show("자료가 삭제되었습니다.", this);

        FindFocus_M(_self_code-1);
      }
      return true;
    }

    /// <summary>
    /// Searches every generated container under the top-level item for the node with the given Id,
    /// then expands, selects and focuses it. Ids are unique within one refresh, so at most one node
    /// matches.
    /// </summary>
    private void FindFocus_M(int CodeToFind)
    {
      foreach (TreeDataObject node in trvProt.Items)
      {
        TreeViewItem itemToSelect = trvProt.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
        if (itemToSelect != null)
        {
          FindFocus_D(itemToSelect, CodeToFind);
        }
      }
    }

    /// <summary>
    /// Recurses into children first and does not stop at a match. Only nodes with existing
    /// containers can be found.
    /// </summary>
    private void FindFocus_D(ItemsControl items, int CodeToFind)
    {
      foreach (TreeDataObject node in items.Items)
      {
        ItemsControl contextItem = items.ItemContainerGenerator.ContainerFromItem(node) as ItemsControl;
        if (contextItem != null)
        {
          FindFocus_D(contextItem, CodeToFind);
        }

        TreeViewItem treeItem = contextItem as TreeViewItem;
        if (treeItem != null)
        {
          TreeDataObject category = treeItem.Header as TreeDataObject;
          if (category.Id == CodeToFind)
          {
            treeItem.IsExpanded = true;
            treeItem.IsSelected = true;
            treeItem.Focus();
          }
        }
      }

    }

    private void searchManageBox_Query(object sender, EventArgs e)
    {
      btnQuery.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
    }


    /// <summary>
    /// Pressing Return in the name box runs the category name search.
    /// </summary>
    private void txtNameSearch_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        FindItem();
      }
    }

    /// <summary>
    /// Looks up categories whose name contains the typed text. Backslashes are doubled and quotes
    /// are doubled so the text stays inside the LIKE literal.
    /// </summary>
    private void FindItem()
    {

      if (txtNameSearch.Text == "")
      {
        return;
      }

      // Level 2 names get the same bracketed product count as GetSqlSelect, so the returned name
      // matches the tree's display text for that node.
      string sql = " select case when a.lv = 2 then concat(a.name ,'[',(";
      sql += " select count(*) as cnt from product_m as p "
                    + " INNER JOIN product_d AS d ON p.code = d.pcode AND "
                    + " d.ocode = " + GVar.LoginUser.OfficeCode.ToString()
                    + " AND p.code <> 1  "
                    + (int.Parse((string)GMod.GetUserConfig("ProductManageUC").GetValue("cmbHideData", "1")) > 0 ? (" AND p.hidden = " + (int.Parse((string)GMod.GetUserConfig("ProductManageUC").GetValue("cmbHideData", "1")) - 1).ToString()) : "")
                    + (m_bOfficeProdView ? " AND d.hidden = 0" : "")
                    + " where p.prod_cate_code = a.code ";

      sql += " ),']') else a.name end AS name, a.name as name_real "
            + " from product_category a";

      sql += " WHERE a.name like '%" + txtNameSearch.Text.Replace("\\", "\\\\").Replace("'", "''") + "%'";

      sql += " order by a.code2 asc";

      DataTable dataTable = GVar.Db.GetDataTable(sql);

      // The array has one slot per matching row. The loop below returns after handling its first
      // row, so only the first match in code2 order is processed.
      m_ProductCategory = new string[dataTable.Rows.Count];


      for (int ii = 0; ii < dataTable.Rows.Count; ii++)
      {
        DataRow dataRow = dataTable.Rows[ii];

        foreach (TreeDataObject node in trvProt.Items)
        {
          TreeViewItem itemToSelect = trvProt.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;
          if (itemToSelect != null)
          {
            FindAll(itemToSelect, dataRow["name"].ToString());
          }

        }
        m_ProductCategory[ii] = dataRow["name"].ToString();
        return;
      }
    }

    /// <summary>
    /// Recurses through the generated containers and compares each header's name, read dynamically,
    /// with the text to find. If a node matches and its name is not listed in m_ProductCategory,
    /// the whole tree is expanded and that node is selected and focused.
    /// </summary>
    private void FindAll(ItemsControl items, string textToFind)
    {
      bool bCheckYN = true;
      foreach (TreeDataObject node in items.Items)
      {
        ItemsControl contextItem = items.ItemContainerGenerator.ContainerFromItem(node) as ItemsControl;
        if (contextItem != null)
        {
          FindAll(contextItem, textToFind);
        }

        TreeViewItem treeItem = contextItem as TreeViewItem;
        if (treeItem != null)
        {
          dynamic header = treeItem.Header;
          if (header.name == textToFind)
          {

            foreach (string categoryName in m_ProductCategory)
            {
              if (header.name == categoryName)
              {
                bCheckYN = false;
              }
            }

            if (bCheckYN)
            {
              ExpandSubContainers(trvProt);
              treeItem.IsSelected = true;
              treeItem.Focus();
            }

          }
        }
      }
    }

    /// <summary>
    /// Return always counts as handled in the tree. It opens the edit dialog only for a selected
    /// node with a non-empty code, which leaves out the label node.
    /// </summary>
    private void trvProt_KeyDown(object sender, KeyEventArgs e)
    {
      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;

      if (e.Key == Key.Return)
      {
        e.Handled = true;
        if (selected != null && selected.self_code != string.Empty)
        {
          e.Handled = true;
          ControlsUtil.PerformClick(btnEdit);
        }
      }
    }

    /// <summary>
    /// Only level 1 and level 2 categories can be moved. The move dialog gets the node's level and
    /// code, and the tree is rebuilt only if the dialog returns true.
    /// </summary>
    private void btnCharge_Click(object sender, RoutedEventArgs e)
    {
      if (trvProt.SelectedItem == null)
      {
        System.Windows.MessageBox.Show("이동할 부품분류를 선택하십시오");
        return;
      }

      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;

      if (selected.lv == -1)
      {
        System.Windows.MessageBox.Show("최상위 레벨은 이동할 수 없습니다!");
        return;
      }

      if (selected.lv == 0)
      {
        System.Windows.MessageBox.Show("대분류는 이동할 수 없습니다!");
        return;
      }

      ProductCategoryMoveWindow srcWindow = new ProductCategoryMoveWindow
      {
        Owner = this.Owner,
        Lv_before = selected.lv,
        Code_before = int.Parse(selected.self_code)
      };
      if (srcWindow.ShowDialog() != true)
        return;

      RefreshTree();
    }

    /// <summary>
    /// Builds a display path from the category's stored names: "" for lv 0, cate1_name for lv 1,
    /// and "cate1_name &gt; cate2_name" above that. The given name is then added with "&gt;".
    /// Example: an lv 1 row whose cate1_name is "Metal", called with "Bolt", gives "Metal&gt;Bolt".
    /// A row whose path is empty gives just the name, and a missing row gives "".
    /// </summary>
    private string GetCate_Path(int _code, string _name)
    {
      string sql;
      string theCode_Path;
      DataTable retDataTable = new DataTable();

      theCode_Path = string.Empty;
      retDataTable = null;

      sql = " select case lv when 0 then '' when 1 then cate1_name else concat(cate1_name ,' > ',cate2_name) end as cate_path from product_category where ";
      sql += " code=" + _code.ToString();
      retDataTable = GVar.Db.GetDataTable(sql);

      if (retDataTable.Rows.Count > 0)
      {
        DataRow dr = retDataTable.Rows[0];

        theCode_Path = dr["cate_path"].ToString();
        if (theCode_Path == "" || theCode_Path == string.Empty)
        {
          theCode_Path = _name;
        }
        else
        {
          theCode_Path = dr["cate_path"].ToString() + ">" + _name;
        }
        
      }
      else
      {
        theCode_Path = "";
      }

      return theCode_Path;
    }

    /// <summary>
    /// Opens the product move dialog and rebuilds the tree afterwards whatever the dialog returns,
    /// since the product counts may have changed.
    /// </summary>
    private void btnCharge_Product_Click(object sender, RoutedEventArgs e)
    {
      ProductMoveWindow srcWindow = new ProductMoveWindow();
      srcWindow.Owner = this.Owner;
      srcWindow.ShowDialog();

      RefreshTree();
    }

    /// <summary>
    /// Skips the change when nothing was selected before, or when the list is empty. Otherwise it
    /// saves the index and, for index 1 or above, expands to that depth. Index 0 leaves the current
    /// expansion as it is.
    /// </summary>
    private void cmbFactor_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (e.RemovedItems.Count == 0 || cmbFactor.Items.Count == 0)
        return;

      int item = -1;

      item = cmbFactor.SelectedIndex;
      item = item - 1;

      if (cmbFactor.SelectedValue != null)
      {
        m_cfgForm.SetValue("cmbFactor", cmbFactor.SelectedIndex.ToString());
      }
      else
      {
        m_cfgForm.SetValue("cmbFactor", m_cfgForm.GetValue("cmbFactor", "0"));
      }
      if (item >= 0)
      {
        ExpandSubContainers_Sub(trvProt, item);
      }
    }

    /// <summary>
    /// Expands nodes whose lv is below iType and collapses the rest, recursing in both cases so the
    /// whole generated subtree follows the same rule. Example: with iType 1, the label (-1) and lv
    /// 0 nodes open and lv 1 nodes close, so levels 0 and 1 are visible. It waits for container
    /// generation the same way ExpandSubContainers does.
    /// </summary>
    private static void ExpandSubContainers_Sub(ItemsControl parentContainer, int iType)
    {
      foreach (TreeDataObject scollection in parentContainer.Items)
      {
        TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(scollection) as TreeViewItem;
        if (currentContainer != null && currentContainer.Items.Count > 0)
        {
          if ((currentContainer.Header as TreeDataObject).lv < iType)
          {
            //Expand the current container
            currentContainer.IsExpanded = true;
            if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
              EventHandler eh = null;
              eh = delegate
              {
                if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                  ExpandSubContainers_Sub(currentContainer, iType);
                  currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                }
              };
              currentContainer.ItemContainerGenerator.StatusChanged += eh;
            }
            else //Otherwise, go directly to its child items
            {
              ExpandSubContainers_Sub(currentContainer, iType);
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

    /// <summary>
    /// Moves the selected category up one place among its siblings. The node's parent_code is its
    /// parent's index in _dataList, which is how the parent is found. The first child has no upper
    /// neighbour, so nothing happens.
    /// </summary>
    private void btnSorUp_Click(object sender, RoutedEventArgs e)
    {
      if(trvProt.SelectedItem == null)
      {
        System.Windows.MessageBox.Show("수정할 부품분류를 선택하여 주십시오!");
        return;
      }

      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;

      if (selected.lv == -1)
      {
        System.Windows.MessageBox.Show("수정할 부품분류를 선택하여 주십시오!");
        return;
      }

      TreeDataObject parent = _dataList[selected.parent_code];
      int index = parent.Children.IndexOf(selected);

      if (index > 0)
      {
        TreeDataObject neighbour = parent.Children[index - 1];
        SwapItems(selected, neighbour);
      }
    }

    /// <summary>
    /// The mirror of btnSorUp_Click: the last child has no lower neighbour, so nothing happens.
    /// </summary>
    private void btnSortDown_Click(object sender, RoutedEventArgs e)
    {
      if (trvProt.SelectedItem == null)
      {
        System.Windows.MessageBox.Show("수정할 부품분류를 선택하여 주십시오!");
        return;
      }

      TreeDataObject selected = trvProt.SelectedItem as TreeDataObject;

      if (selected.lv == -1)
      {
        System.Windows.MessageBox.Show("수정할 부품분류를 선택하여 주십시오!");
        return;
      }

      TreeDataObject parent = _dataList[selected.parent_code];
      int index = parent.Children.IndexOf(selected);

      if (index < parent.Children.Count-1)
      {
        TreeDataObject neighbour = parent.Children[index + 1];
        SwapItems(selected, neighbour);
      }

    }

    /// <summary>
    /// Loads both full category rows by code and hands them to SwapCategoryHierarchyDirect. The
    /// tree is rebuilt and a message shown only if both rows exist and the swap succeeds.
    /// </summary>
    private void SwapItems(TreeDataObject item1, TreeDataObject item2)
    {
      string sCode;
      string sql1 = "SELECT * FROM product_category WHERE code = " + item1.self_code;
      string sql2 = "SELECT * FROM product_category WHERE code = " + item2.self_code;
      DataTable dataTable1 = GVar.Db.GetDataTable(sql1);
      DataTable dataTable2 = GVar.Db.GetDataTable(sql2);

      if (dataTable1 != null && dataTable1.Rows.Count > 0 && dataTable2 != null && dataTable2.Rows.Count > 0 &&
         m_dbObjectMove.SwapCategoryHierarchyDirect(dataTable1.Rows[0], dataTable2.Rows[0]))
      {
        // The code is kept because the refresh replaces every node and reassigns Ids, so the moved
        // category has to be found again by its code.
        sCode = item1.self_code;

        RefreshTree();
        
        MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this);

        // Focus/select the moved item
        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() => {
          // Runs at ApplicationIdle, after the rebuilt tree has been laid out, so that its
          // containers exist when FindFocus_M searches them.
          var movedItem = _dataList.FirstOrDefault(x => x.self_code == sCode);
          if (movedItem != null)
          {
            FindFocus_M(movedItem.Id);
          }
        }));
      }
    }
  }
}
