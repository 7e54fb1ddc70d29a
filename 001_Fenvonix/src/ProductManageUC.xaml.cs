/*
 * Runs a product management screen: a category tree beside a DevExpress grid of products, plus
 * search filters whose choices persist in per-user config. The constructor only creates the table
 * object and config stores. Window_Loaded fills the combos, restores saved settings and builds the
 * tree. Window_ContentRendered checks permission, counts all products, reselects the saved
 * category and runs the first query. Select_Base turns the filters and the selected tree node into
 * SQL, loads m_dtTable, fills stock and class-name columns and computes profit rates. Add, copy
 * and edit dialogs call back into RefreshSheetRow, which patches single rows instead of
 * requerying. m_bRefreshSheetYn holds queries off until first render, and Search_type stops tree
 * selection from querying while the tree is rebuilt.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Properties;
using Fenvonix.UserControls;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;

namespace Fenvonix
{
	/// <summary>
	/// ProductManageUC.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class ProductManageUC : MdiChildCommon
	{

		/// <summary>
		/// Table object for product rows: its TableName feeds the total count, its KeyField is read
		/// by GetRowKey, and DeleteRow removes products in DataDelete.
		/// </summary>
		ProductTable m_dbObject = null;

		/// <summary>
		/// Rows bound to the grid. Select_Base replaces the table on each query, while add, copy,
		/// edit and delete patch single rows in place. A primary key on "code" is set after every
		/// load.
		/// </summary>
		DataTable m_dtTable = null;

		DataTable m_dtTable_Err = null;

		/// <summary>
		/// m_cfgForm holds form settings per user; m_cfgGrid holds grid layout and is keyed by the
		/// form config's id.
		/// </summary>
		IConfigManager m_cfgForm = null;
		IConfigManager m_cfgGrid = null;
		/// <summary>
		/// Builds the WHERE fragment for the free-text box txtFind from the search columns
		/// registered in Window_Loaded.
		/// </summary>
		FindSetupWindow m_FindSetupWindow = null;

		/// <summary>
		/// Total product count excluding code 1. It stays -1 until ContentRendered queries it, then
		/// is adjusted by +1 or -1 on add, copy and delete instead of being requeried.
		/// </summary>
		int m_countAll = -1;


		private System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
		private System.Diagnostics.Stopwatch sw2 = new System.Diagnostics.Stopwatch();
		private int m_imaxDataTableColumnIndex = 77;
		private int m_imaxGridColumnIndex = 61;
		/// <summary>
		/// Invisible root whose Children collection is the tree's ItemsSource; only its first
		/// child, "전체분류", is shown at top level.
		/// </summary>
		private TreeDataObject _dataRoot;
		/// <summary>
		/// Flat list of every node in the order it was created. CreateAndAddNode uses a row's
		/// parent_code as an index into this list, so index 0 is always the "전체분류" node.
		/// </summary>
		ObservableCollection<TreeDataObject> _dataList;
		int _currentId;
		/// <summary>
		/// Id of the tree selection, remembered across tree rebuilds so FindFocus_M can reselect
		/// it; 0 means nothing is remembered.
		/// </summary>
		private int _self_code;
		/// <summary>
		/// When false, tree selection changes don't query the grid. It is set false during tree
		/// rebuilds and true afterwards and after each RefreshSheet.
		/// </summary>
		bool Search_type;
		/// <summary>
		/// Comma-joined codes of the rows loaded by the last Select_Base, with the trailing comma
		/// removed.
		/// </summary>
		string prod = string.Empty;
		/// <summary>
		/// Category names found by FindItem, checked by FindAll before it selects a node.
		/// </summary>
		string[] m_ProductCategory;
		/// <summary>
		/// Read from the DB option "사업장별지정부품만검색"; when true, both tree counts and grid queries add
		/// a per-office hidden = 0 condition.
		/// </summary>
		bool m_bOfficeProdView = false;
		int dLimitCnt = 16000;
		/// <summary>
		/// False from the constructor until ContentRendered. While false, RefreshSheet returns at
		/// once and tree selection is ignored, so the setup done in Window_Loaded runs no query.
		/// </summary>
		bool m_bRefreshSheetYn = false;            // 조회여부
		string[] prodArray;
		int iProdArray;
		bool bArrayUse;
		bool m_bFirstSRefhresh = false;
		/// <summary>
		/// Cleared by btnMaker_S_Click while it refills cmbMaker, so that cmbMaker_SelectionChanged
		/// doesn't query halfway through the refill.
		/// </summary>
		bool m_SearchMakerYn = true;
		/// <summary>
		/// Visibility snapshots of the three class-name columns, taken in InitSpread and again when
		/// the column chooser closes.
		/// </summary>
		bool m_bpclassnm1;
		bool m_bpclassnm2;
		bool m_bpclassnm3;
		bool isHideProduct;
		/// <summary>
		/// Reread from the form config at each RefreshSheet and passed to the find window's GetSQL.
		/// </summary>
		bool m_isIgnoreSpace = false;
		/// <summary>
		/// Loaded only when the "부품관리_창고별_재고_확인" option is on. The storehouse rows define the
		/// addstore_ grid columns, and m_stockCurrent supplies their quantity per product and
		/// storehouse.
		/// </summary>
		private DataTable m_storeHouses = null;
		/// <summary>
		/// The value "0" maps to the login office code. Any other value loads with ocode 0, which
		/// LoadStoreHouses and LoadStockCurrent treat as no office filter. It is set to empty when
		/// the option is switched off.
		/// </summary>
		private string m_lastOfficeType = null;//창고재고관리 경우에 선택하는 사업장을 의미
		private DataTable m_stockCurrent = null;
		private int m_detailPanelTabIndex = -1;
		private GridLength m_oldGridLen = new GridLength(1, GridUnitType.Star);
		int _lastSelectedId = -1;  // 현재 선택된 상품 분류 ID를 추적하기 위한 변수
		/// <summary>
		/// Cleared in a finally block as the handler returns, which is before the RefreshSheet it
		/// posts to the dispatcher actually runs.
		/// </summary>
		bool m_isRefreshing = false;  // 중복 실행 방지

		/// <summary>
		/// Only creates the table object and config stores; controls are filled later in
		/// Window_Loaded. Each dependent store is keyed from m_cfgForm's id.
		/// </summary>
		public ProductManageUC()
		{
			InitializeComponent();

			m_dbObject = new ProductTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

			// The find-setup window gets its own config store, named after the form id plus
			// "_FindSetup", so its column choices persist separately.
			m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

			m_bRefreshSheetYn = false;
		}

		/// <summary>
		/// Fills and restores every filter control, prepares the grid and find columns, builds the
		/// tree and selects its root. No query runs here because m_bRefreshSheetYn is still false.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the common load step fails, the form closes before any combo, grid or tree setup
			// is done.
			if (!base.LoadedCommon(m_cfgForm))
			{
				this.Close();
				return;
			}

			// Office combo gets an ALL entry at index 0 and preselects the login office;
			// Select_Base filters on b.ocode only when an index above 0 is chosen.
			FillComboBoxUtil.Fill(cmbOfficeCategory, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
			
			// Saved selections are restored by value, with "-1" as the default, which matches how
			// the SelectionChanged handlers store SelectedValue.
			FillComboBoxUtil.Fill(cmbProdCateGroup1, ProductCategoryGroupTable.GetFillComboBoxData("product_category2"), "부품그룹1", m_cfgForm.GetValue("cmbProdCateGroup1", "-1"));
			FillComboBoxUtil.Fill(cmbProdCateGroup2, ProductCategoryGroupTable.GetFillComboBoxData("product_category3"), "부품그룹2", m_cfgForm.GetValue("cmbProdCateGroup2", "-1"));
			FillComboBoxUtil.Fill(cmbMaker, ProductMakerTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL, m_cfgForm.GetValue("cmbMaker", "-1"));

			// Select_Base branches on SelectedIndex 0 to 4, so the position of these five entries,
			// not their int keys, decides the ORDER BY.
			List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();
			items.Add(new KeyValuePair<int, string>(0, "코드순"));
			items.Add(new KeyValuePair<int, string>(1, "부품명순"));
			items.Add(new KeyValuePair<int, string>(2, "관리코드순"));
			items.Add(new KeyValuePair<int, string>(2, "자료수정일시순"));
			items.Add(new KeyValuePair<int, string>(2, "규격순"));

			cmbOrderBY.ItemsSource = items;
			cmbOrderBY.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbOrderBY", "0"));
			

			// bool.Parse accepts only "True" or "False" (case-insensitive), so the stored option
			// must be in that form.
			m_bOfficeProdView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정부품만검색", "False"));

			searchLimitBox.Setting(m_cfgForm);

			// Check boxes are stored as bool.ToString and compared with "False"; any other stored
			// text counts as checked.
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

			// Users who may not see buy prices get the check box hidden and forced on; InitSpread,
			// called after this, reads it to hide buyprice and keep buyprice and buyrate out of
			// the column chooser.
			if (!GVar.Auth.IsShowBuyPrice)
			{
				chkBuypriceHide.Visibility = System.Windows.Visibility.Collapsed;
				chkBuypriceHide.IsChecked = true;
			}
			else if (m_cfgForm.GetValue("chkBuypriceHide", false.ToString()) == false.ToString())
			{
				chkBuypriceHide.IsChecked = false;
			}
			else
			{
				chkBuypriceHide.IsChecked = true;
			}

			expander1.IsExpanded = bool.Parse(m_cfgForm.GetValue(expander1.Name, false.ToString()));

			
			// Must run after chkBuypriceHide is set, because it reads IsChecked to decide buy
			// price column visibility.
			InitSpread();

			
			// Columns that the free-text search can match; codes use a trailing-wildcard LIKE,
			// while name, spec and remarks use the SOUND operator.
			m_FindSetupWindow.AddA("a.code1", "부품코드", FindSetupWindow.OperatorType.LIKE_AFTER);
			m_FindSetupWindow.AddA("a.code2", "관리코드", FindSetupWindow.OperatorType.LIKE_AFTER);
			m_FindSetupWindow.AddA("a.name", "부품명", FindSetupWindow.OperatorType.SOUND);
			m_FindSetupWindow.AddA("a.norm", "규격", FindSetupWindow.OperatorType.SOUND);
			m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.SOUND);

			m_FindSetupWindow.LoadRecentSetting();
			m_FindSetupWindow.Owner = this.Owner;


			// Buy-side customer finder allowing multiple selection. Select_Base uses its
			// ResultMutiCode or Code to filter on b.cust_buy_code_d.
			CustomersFindWindow.Params ps = new CustomersFindWindow.Params("");
			ps.IsAllowMultiSelect = true;
			// int.Parse of SelectedValue needs the office combo to have a selection, which the
			// Fill call above provides by preselecting the login office.
			ps.Ocode = int.Parse(cmbOfficeCategory.SelectedValue.ToString());
			ps.BizMode = BizMode.BUY;
			fbCustomersBuy.Parms = ps;

			// Keeps the root selection below, and any node selection during tree building, from
			// querying the grid.
			Search_type = false;

			// Hidden-filter index n above 0 becomes "hidden = n-1", so the default index 1 means
			// hidden = 0.
			cmbHideData.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbHideData", "1"));
			cmbViewTree.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbViewTree", "0"));
			cmbSortTree.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbSortTree", "0"));

			// Builds the tree, expands it to the saved view level and selects the first top-level
			// item, the "전체분류" node added by RefreshTree.
			RefreshTree();

			ExpandSubContainers(trvProt);
			System.Windows.Controls.TreeViewItem item = (System.Windows.Controls.TreeViewItem)
				   (trvProt.ItemContainerGenerator.ContainerFromItem(trvProt.Items[0]));

			item.IsSelected = true;
			item.Focus();

			if (m_cfgForm.GetValue("chkViewStock", false.ToString()) == false.ToString())
			{
				chkViewStock.IsChecked = false;
			}
			else
			{
				chkViewStock.IsChecked = true;
			}
			//창고별 재고보기는 readonly 컬럼으로 따로 추가
			if (bool.Parse(m_cfgForm.GetValue("부품관리_창고별_재고_확인", false.ToString())))
			{
				// "0" loads storehouses and stock for the login office; any other saved value
				// loads them with ocode 0, which applies no office filter.
				m_lastOfficeType = m_cfgForm.GetValue("부품관리_창고별_재고_확인_사업장", "0");
				int ocode = 0;
				if (m_lastOfficeType == "0")
				{
					ocode = GVar.LoginUser.OfficeCode;
				}
				// Loads both tables first, because AddStoreHousesGridColumns creates one column
				// per storehouse row and the unbound-data handler reads m_stockCurrent.
				m_storeHouses = LoadStoreHouses(ocode);
				m_stockCurrent = LoadStockCurrent(ocode);
				AddStoreHousesGridColumns(this.m_storeHouses);
			}
		}

		/// <summary>
		/// Applies the grid style and number formats, restores the tree panel width, sets buy price
		/// and customer column visibility and fills the employee combo columns.
		/// </summary>
		private void InitSpread()
		{
			dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.SEARCH,
				MjDataGrid.CustomSummaryType.NONE, true);

			// Price columns use the configured price decimal count.
			dataGrid1.SetColumnTypeNumber("saleprice", GVar.ConfigDB.OptPriceDecNum);
			dataGrid1.SetColumnTypeNumber("buyprice", GVar.ConfigDB.OptPriceDecNum);
			dataGrid1.SetColumnTypeNumber("baseprice", GVar.ConfigDB.OptPriceDecNum);
			dataGrid1.SetColumnTypeNumber("jqty", GVar.ConfigDB.OptQtyDecNum, false, false);  // 수량이니 소수점아래 첫번째자리까지만 보여주고 0표시 안함

			var converter = new GridLengthConverter();

			// A stored "-1" means Auto width. Otherwise the string saved by Window_Closing
			// (cdf_tree.Width.ToString()) is parsed back with GridLengthConverter, e.g. "250"
			// becomes 250 pixels and "Auto" becomes Auto.
			if (m_cfgForm.GetValue("cdf_tree", "-1") == "-1")
			{
				cdf_tree.Width = GridLength.Auto;
			}
			else
			{
				cdf_tree.Width = (GridLength)converter.ConvertFromString(m_cfgForm.GetValue("cdf_tree", "0").ToString());
			}

			// A checked chkBuypriceHide hides buyprice and takes buyprice and buyrate out of the
			// column chooser.
			dataGrid1.Columns.GetColumnByFieldName("buyprice").Visible = !chkBuypriceHide.IsChecked.GetValueOrDefault();
			dataGrid1.Columns.GetColumnByFieldName("buyprice").ShowInColumnChooser = !chkBuypriceHide.IsChecked.GetValueOrDefault();
			dataGrid1.Columns.GetColumnByFieldName("buyrate").ShowInColumnChooser = !chkBuypriceHide.IsChecked.GetValueOrDefault();

			cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
			cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

			// Initial snapshot of the class-name columns' visibility, refreshed by
			// dataview_HiddenColumnChooser.
			m_bpclassnm1 = dataGrid1.Columns["pclassnm1"].Visible;
			m_bpclassnm2 = dataGrid1.Columns["pclassnm2"].Visible;
			m_bpclassnm3 = dataGrid1.Columns["pclassnm3"].Visible;

			// The internal code column is always hidden; users see code1 and code2 instead.
			dataGrid1.Columns.GetColumnByFieldName("code").Visible = false;

			// Without permission to see buy-customer info, the finder panel and both customer
			// columns are hidden.
			if (!GVar.Auth.IsVisibleCustBuyInfo)
			{
				dplCustBuy.Visibility = Visibility.Collapsed;
				dataGrid1.SetColumnHidden("cust_buy_name", true);
				dataGrid1.SetColumnHidden("cust_buy_code_d", true);
			}

		}

		/// <summary>
		/// After the first render: closes the form without VIEW_OR_USE permission, otherwise counts
		/// products, reselects the saved category, opens the query gate and loads the grid.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE))
			{
				this.Close();
			}
			else
			{
				// The count skips code 1, just as Select_Base always adds "a.code <> 1".
				m_countAll = GVar.Db.GetRowCount(this.m_dbObject.TableName, "code <> 1");

				// Reselects the saved category Id. The selection event still sees
				// m_bRefreshSheetYn false, so it runs no query.
				FindFocus_M(int.Parse(m_cfgForm.GetValue("trvProt", "0")));

				m_bRefreshSheetYn = true;

				// With manual query mode on, Select_Base(-1) adds "a.code = -1", so only rows with
				// that code are loaded. RefreshSheet is not called, so Search_type stays false and
				// tree clicks don't query until a query or tree refresh sets it.
				if (!bool.Parse(m_cfgForm.GetValue("부품관리_수동조회", false.ToString()))) RefreshSheet();
				else Select_Base(-1);
			}
		}

		/// <summary>
		/// Closes the find window, saves the common form state, then saves the visibility and
		/// position of each storehouse column, the grid layout and the tree panel width.
		/// </summary>
		private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
		{
			m_FindSetupWindow.Close();

			this.ClosingCommon(m_cfgForm);

			//창고재고 처리
			if (bool.Parse(this.m_cfgForm.GetValue("부품관리_창고별_재고_확인", false.ToString())))
			{
				// Storehouse columns are added in code, so their visibility and index are saved
				// under the "_visible" and "_visibleindex" keys that AddStoreHousesGridColumns
				// reads back.
				for (int i = 0; i < m_storeHouses.Rows.Count; i++)
				{
					string fieldName = "addstore_" + m_storeHouses.Rows[i]["code"].ToString();

					DevExpress.Xpf.Grid.GridColumn column = dataGrid1.Columns.GetColumnByFieldName(fieldName);

					if (column != null)
					{
						m_cfgGrid.SetValue(column.FieldName + "_visible", column.Visible.ToString());
						m_cfgGrid.SetValue(column.FieldName + "_visibleindex", column.VisibleIndex.ToString());
					}
				}
			}

			dataGrid1.MjSaveLayout();

			// Saved as GridLength text, e.g. "Auto" or "250", for InitSpread to parse.
			m_cfgForm.SetValue("cdf_tree", cdf_tree.Width.ToString());
		}

		/// <summary>
		/// Maps function keys to toolbar buttons through PerformClick, so each button's own
		/// handler, including its permission checks, runs. Only unmodified keys count, except
		/// Ctrl+F2, which copies.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Escape:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						ControlsUtil.PerformClick(btnClose);
						e.Handled = true;
					}
					break;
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
			}
		}


		/// <summary>
		/// Rebuilds the tree from scratch: a new invisible root, one visible "전체분류" node with Id 0
		/// at _dataList[0], and then the category rows from CreateAndAddNode. Replacing ItemsSource
		/// drops the old selection and expansion, which is why callers expand and reselect
		/// afterwards.
		/// </summary>
		private void RefreshTree()
		{
			_currentId = 0;

			_dataRoot = new TreeDataObject(0, "전체분류", 0, 0, "", System.Windows.Visibility.Collapsed, false, "");
			_dataList = new ObservableCollection<TreeDataObject>();

			TreeDataObject task1 = new TreeDataObject(_currentId, "전체분류", 0, 0, "", System.Windows.Visibility.Collapsed, false, "");

			_dataRoot.Children.Add(task1);
			_dataList.Add(task1);
			_currentId++;

			// ItemsSource is bound before the children are added; the nodes reach the tree through
			// the root's Children collection.
			trvProt.ItemsSource = _dataRoot.Children;

			CreateAndAddNode();
		}

		/// <summary>
		/// Loads the categories and attaches each one under its parent in _dataList. A second query
		/// counts products per leaf category so that leaf names carry a "[count]" suffix.
		/// </summary>
		private void CreateAndAddNode()
		{

			string sql = string.Empty;

			// Subquery a numbers the distinct categories, ordered by code2, with the MySQL user
			// variable @RN starting from 1. The right join to all categories b on a.code =
			// b.parent_code turns each row's parent_code into its parent's row number in that
			// numbering, or 0 through ifnull when no parent matches. An empty sort value becomes
			// 999.
			sql = "select ";
			sql += " b.code as code, ifnull(a.num,0) parent_code, b.code2 as code2,";
			sql += " b.name, ";
			sql += " b.lv as lv ";
			sql += " , CAST(CASE WHEN b.sort='' THEN 999 ELSE b.sort END AS UNSIGNED) AS sort ";
			sql += " from ";
			sql += " (SELECT @RN:=@RN+1 AS NUM, PC.* from ( ";
			sql += " SELECT a.code, a.code2 FROM  ";
			sql += " (SELECT x1.code, x1.code2 ";
			sql += " FROM product_category as x1 ";
			sql += " WHERE x1.lv <> 2 ";
			// The name filter is applied to both the numbered parents and the listed categories. A
			// category whose parent is filtered out gets parent_code 0 and lands directly under
			// "전체분류".
			if (txtNameSearch.Text != String.Empty)
			{
				sql += " AND x1.NAME LIKE '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";
			}
			sql += " union all  ";
			sql += " SELECT z3.code, z3.code2 ";
			sql += " FROM product_category as z3 ";
			sql += " where ";
			sql += " z3.lv = 2";
			if (txtNameSearch.Text != String.Empty)
			{
				sql += " AND z3.NAME LIKE '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";
			}
			sql += ") AS a ";
			sql += " GROUP BY a.code, a.code2 ";
			sql += " order by a.code2 ASC ";
			sql += " ) AS PC, (SELECT @RN:=0) AS R ) a  ";

			sql += " right join (";
			sql += " SELECT x4.code, IFNULL(x4.parent_code, 0) AS parent_code, x4.code2, x4.name, x4.lv ";
			sql += " , x4.sort ";
			sql += " FROM product_category AS x4 ";
			sql += "WHERE x4.lv <> 2 ";

			if (txtNameSearch.Text != String.Empty)
			{
				sql += " AND x4.NAME LIKE '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";
			}
			sql += " UNION ALL ";
			sql += " SELECT z6.code, IFNULL(z6.parent_code, 0) AS parent_code, z6.code2, z6.name, z6.lv ";
			sql += " , z6.sort ";
			sql += " FROM product_category as z6 ";
			sql += " where z6.lv = 2";
			if (txtNameSearch.Text != String.Empty)
			{
				sql += " AND z6.NAME LIKE '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";
			}
			sql += " ) as b on a.code = b.parent_code ";

			// Index 0 orders by the first 6 characters of code2, then by level, sort value and
			// characters 7 to 15. Index 1 orders by name within the same prefix and level.
			switch (cmbSortTree.SelectedIndex)
			{
				case 0: sql += " ORDER BY substring(b.code2, 1, 6), b.lv, CAST(case when b.sort='' then 999 ELSE b.sort END AS unsigned), substring(b.code2, 7, 9) "; break;
				case 1: sql += " ORDER BY substring(b.code2, 1, 6), b.lv, b.name "; break;
			}


			DataTable Result = GVar.Db.GetDataTable(sql, false);

			// Product codes with their category for the login office, under the same hidden
			// filters as the grid, used only to count products per leaf node.
			sql = " SELECT p.code, p.prod_cate_code FROM product_m AS p INNER JOIN product_d AS d";
			sql += " ON p.code = d.pcode ";
			sql += " WHERE p.code <> 1 ";
			sql += " AND d.ocode = " + GVar.LoginUser.OfficeCode;

			if (cmbHideData.SelectedIndex > 0)
			{
				// Index n above 0 filters on hidden = n-1, as in Select_Base.
				sql += string.Format(" AND p.hidden = {0}", cmbHideData.SelectedIndex - 1);
			}

			if (m_bOfficeProdView)
			{
				sql += " AND d.hidden = 0";
			}

			DataTable dtTable_tree = GVar.Db.GetDataTable(sql, true);

			if (Result != null)
			{
				int iaddCnt = 0;

				for (int i = 0; i < Result.Rows.Count; i++)
				{
					iaddCnt = 0;

					DataRow dr = Result.Rows[i];

					// Only level-2 nodes get a count, and only when the count table has rows; a
					// leaf with three matching products becomes "name[3]". btnCategory_Click
					// strips this suffix again.
					if (((GMod.ConvertToInt(dr["lv"].ToString())) == 2) && (dtTable_tree != null) && (dtTable_tree.Rows.Count > 0))
					{
						string productCount = dtTable_tree.Compute("COUNT(code)", " prod_cate_code = " + dr["code"].ToString()).ToString();

						dr["name"] = dr["name"].ToString() + "[" + productCount + "]";
					}


					// parent_code is the parent's row number from the numbered subquery, used
					// directly as an index into _dataList. A row with 0 attaches to "전체분류".
					// _dataList[n] must already exist when a row refers to n, or the indexer
					// throws.
					iaddCnt = int.Parse(dr["parent_code"].ToString());

					// The node Id is the category's real code, which FindFocus_M, btnAdd_Click and
					// the saved "trvProt" setting rely on.
					TreeDataObject item = new TreeDataObject(int.Parse(dr["code"].ToString()),
													  dr["name"].ToString(), int.Parse(dr["lv"].ToString()),
													  iaddCnt, dr["code2"].ToString(), Visibility.Collapsed, false, "");

					_dataList[iaddCnt].Children.Add(item);
					_dataList.Add(item);

				}
			}
		}

		/// <summary>
		/// Returns the 1-based position of the row whose code equals _iKey, or 0 when _iKey is 0 or
		/// no row matches. A match at row index 4 returns 5.
		/// </summary>
		private int GetParentNum(int _iKey, DataTable _dtTable)
		{
			int findRowIndx = 0;
			if (_iKey != 0)
			{
				for (int i = 0; i < _dtTable.Rows.Count; i++)
				{
					int _itmp = int.Parse(_dtTable.Rows[i]["code"].ToString());

					if (_itmp == _iKey)
					{
						findRowIndx = i + 1;
						break;
					}
				}
			}

			return findRowIndx;
		}

		/// <summary>
		/// Expands tree containers by the level chosen in cmbViewTree. If the child containers of a
		/// just-expanded node aren't generated yet, it subscribes once to StatusChanged, recurses
		/// when generation finishes and then unsubscribes.
		/// </summary>
		private void ExpandSubContainers(ItemsControl parentContainer)
		{
			int childLv;
			int viewLv = cmbViewTree.SelectedIndex;

			foreach (var item in parentContainer.Items)
			{
				TreeViewItem currentContainer = (parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem);
				childLv = ((TreeDataObject)item).lv;

				if (currentContainer != null && currentContainer.Items.Count > 0)
				{
					// With index 0, only containers at this level are expanded and there is no
					// recursion.
					if (viewLv == 0)
					{
						currentContainer.IsExpanded = true;
					}
					else
					{
						//	부분 분류보기가 선택되었을 때
						if (childLv < viewLv)
						{
							currentContainer.IsExpanded = true;
							// Index k expands only nodes whose lv is below k, recursing into them.
							// With k = 1, level-0 nodes open and level-1 nodes stay closed.
							if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
							{
								EventHandler eh = null;
								eh = delegate
								{
									if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
									{
										ExpandSubContainers(currentContainer);
										currentContainer.ItemContainerGenerator.StatusChanged -= eh;
									}
								};
								currentContainer.ItemContainerGenerator.StatusChanged += eh;
							}
							else
								ExpandSubContainers(currentContainer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Collapses every node at every depth, using the same deferred-generation pattern.
		/// Level-change handlers call it before ExpandSubContainers so that levels above the new
		/// limit close.
		/// </summary>
		private void NotExpandSubContainers(ItemsControl parentContainer)
		{
			foreach (var item in parentContainer.Items)
			{
				TreeViewItem currentContainer = (parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem);

				if (currentContainer != null && currentContainer.Items.Count > 0)
				{
					currentContainer.IsExpanded = false;
					if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
					{
						EventHandler eh = null;
						eh = delegate
						{
							if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
							{
								NotExpandSubContainers(currentContainer);
								currentContainer.ItemContainerGenerator.StatusChanged -= eh;
							}
						};
						currentContainer.ItemContainerGenerator.StatusChanged += eh;
					}
					else
						NotExpandSubContainers(currentContainer);
				}
			}
		}

		/// <summary>
		/// Expands every node regardless of the view level, so that FindAll can reach containers
		/// for deep nodes.
		/// </summary>
		private void SearchExpandSubContainers(ItemsControl parentContainer)
		{
			foreach (var item in parentContainer.Items)
			{
				TreeViewItem currentContainer = (parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem);

				if (currentContainer != null && currentContainer.Items.Count > 0)
				{
					currentContainer.IsExpanded = true;
					if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
					{
						EventHandler eh = null;
						eh = delegate
						{
							if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
							{
								SearchExpandSubContainers(currentContainer);
								currentContainer.ItemContainerGenerator.StatusChanged -= eh;
							}
						};
						currentContainer.ItemContainerGenerator.StatusChanged += eh;
					}
					else
						SearchExpandSubContainers(currentContainer);
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree, keeping its selection so counts stay current, and then reloads the
		/// grid.
		/// </summary>
		private void btnQuery_Click(object sender, RoutedEventArgs e)
		{
			refresh_tree();
			RefreshSheet();
		}

		/// <summary>
		/// Reloads the grid under a wait cursor and dialog. It does nothing until ContentRendered
		/// has opened the gate.
		/// </summary>
		private void RefreshSheet()
		{
			if (!m_bRefreshSheetYn) return;

			this.Cursor = Cursors.Wait;
			WaitDialog dlg = new WaitDialog(Owner, "자료조회 중입니다. 잠시만 기다려주세요...");

			// The grid is unbound before Select_Base disposes and replaces m_dtTable.
			dataGrid1.ItemsSource = null;
			dataGrid1.SelectedItems.Clear();

			// Reread at each query so that a changed option applies without reopening the form.
			m_isIgnoreSpace = bool.Parse(m_cfgForm.GetValue("부품관리_검색시공백무시", "False"));

			Select_Base();

			// After the first query, tree selection changes start reloading the grid.
			Search_type = true;

			dlg.Close();
			this.Cursor = Cursors.Arrow;

			// The message appears only when the free-text box was used and nothing matched.
			if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty) FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false);
		}

		/// <summary>
		/// Builds the product query from every filter and the selected tree node, loads m_dtTable,
		/// fills stock and class names, binds the grid and computes profit rates. _code 0 means no
		/// single-code restriction.
		/// </summary>
		private void Select_Base(int _code = 0)
		{
			string strSQL = GetSqlSelect();
			// Each fragment starts with " AND". The first one is cut by Substring(4) below, so "
			// AND a.code <> 1" becomes " a.code <> 1" after WHERE.
			string strWhere = string.Empty;

			// Office index 0 is ALL, so no office filter is applied.
			if (cmbOfficeCategory.SelectedIndex > 0) strWhere += string.Format(" AND b.ocode = {0}", cmbOfficeCategory.SelectedValue);

			if (cmbHideData.SelectedIndex > 0) strWhere += string.Format(" AND a.hidden = {0}", cmbHideData.SelectedIndex - 1);

			if (m_bOfficeProdView) strWhere += " AND b.hidden = 0";

			// With no multi-selection, a single chosen customer code filters by equality.
			if (fbCustomersBuy.ResultMutiCode == "" || fbCustomersBuy.ResultMutiCode == null)
			{
				if (fbCustomersBuy.Code != "" && fbCustomersBuy.Code != null)
				{
					strWhere += string.Format(" AND b.cust_buy_code_d = {0}", fbCustomersBuy.Code);
				}
			}
			else
			{
				// ResultMutiCode is appended right after the column name, so it must carry its own
				// comparison.
				strWhere += string.Format(" AND b.cust_buy_code_d {0}", fbCustomersBuy.ResultMutiCode);
			}

			// The free-text fragment applies only when at least one search column is selected in
			// the find window.
			if (txtFind.Text != string.Empty && m_FindSetupWindow.SelCount() > 0)
			{
				strWhere = strWhere + " AND (" + m_FindSetupWindow.GetSQL(txtFind.Text, m_isIgnoreSpace, GVar.ConfigDB.OptSearchSpaceCut) + ")";
			}

			// Filters on the category's code2 through the node's self_code. Level 0 matches its
			// first 3 characters, level 1 its first 6 and level 2 the whole code; for a level-1
			// code "A01B02C03", the clause is c.code2 like 'A01B02%'. Substring throws if the code
			// is shorter than the length taken.
			var ProductTree = trvProt.SelectedItem as TreeDataObject;

			if (ProductTree != null)
			{
				int lv = ProductTree.lv;
				string code = ProductTree.self_code;

				// A level-0 node with an empty self_code, such as the root, adds no category
				// filter.
				if (lv == 0)
				{
					if (code != string.Empty)
					{
						strWhere = strWhere + " AND c.code2 like  '" + GVar.Db.AddSlashes(code.Substring(0, 3)) + "%' ";
					}
				}
				else if (lv == 1)
				{
					strWhere = strWhere + " AND c.code2 like  '" + GVar.Db.AddSlashes(code.Substring(0, 6)) + "%' ";
				}
				else if (lv == 2)
				{
					strWhere = strWhere + " AND c.code2 = '" + GVar.Db.AddSlashes(code) + "' ";
				}
			}

			// Group combos use index 0 as the label row, so only a real choice filters.
			if (cmbProdCateGroup1.SelectedIndex > 0) strWhere += string.Format(" AND a.prod_cate_code2 = {0}", cmbProdCateGroup1.SelectedValue);
			if (cmbProdCateGroup2.SelectedIndex > 0) strWhere += string.Format(" AND a.prod_cate_code3 = {0}", cmbProdCateGroup2.SelectedValue);

			// With OptSearchSpaceCut, every space-separated word must appear in the name, so "hex
			// bolt" becomes (a.name LIKE '%hex%' AND a.name LIKE '%bolt%'). Two spaces in a row
			// give an empty word, and LIKE '%%' matches any name.
			if (txtPname.Text != String.Empty)
			{
				// " " 기준으로 검색
				if (GVar.ConfigDB.OptSearchSpaceCut)
				{
					// " " 기준으로 스플릿 후 리스트화
					var TempList = txtPname.Text.Split(' ').ToList();

					if (TempList.Count > 0)
					{
						strWhere += " AND (";

						for (int i = 0; i < TempList.Count; i++)
						{
							strWhere += string.Format(" a.name LIKE '%{0}%'", GVar.Db.AddSlashes(TempList[i]));

							if (i < TempList.Count - 1)
							{
								strWhere += " AND";
							}
						}

						strWhere += ")";
					}
					else
					{
						strWhere = strWhere + " AND a.name LIKE '%" + GVar.Db.AddSlashes(txtPname.Text) + "%'";
					}
				}
				else
				{
					strWhere = strWhere + " AND a.name LIKE '%" + GVar.Db.AddSlashes(txtPname.Text) + "%'";
				}
			}


			if (txtPnorm.Text != String.Empty)
			{
				strWhere = strWhere + " AND a.norm LIKE '%" + GVar.Db.AddSlashes(txtPnorm.Text) + "%'";
			}

			if (txtRemarks.Text != String.Empty)
			{
				strWhere = strWhere + " AND a.remarks LIKE '%" + GVar.Db.AddSlashes(txtRemarks.Text) + "%'";
			}

			if (cmbMaker.SelectedIndex > 0) strWhere += string.Format(" AND a.maker_code = {0}", cmbMaker.SelectedValue);

			// Code 1 is always excluded, which also means strWhere is never empty.
			strWhere += " AND a.code <> 1";

			// ContentRendered passes -1 here in manual query mode.
			if (_code != 0)
			{
				strWhere += string.Format(" AND a.code = {0}", _code);
			}

			if (strWhere != string.Empty) strSQL = strSQL + " WHERE" + strWhere.Substring(4);

			// The sort follows the position in cmbOrderBY: code, name, management code, most
			// recent update first, or spec.
			strSQL += " ORDER BY";

			if (cmbOrderBY.SelectedIndex == 0)
			{
				strSQL += " a.code1, a.name, a.norm";
			}
			else if (cmbOrderBY.SelectedIndex == 1)
			{
				strSQL += " a.name, a.norm, a.code1";
			}
			else if (cmbOrderBY.SelectedIndex == 2)
			{
				strSQL += " a.code2, a.name, a.norm";
			}
			else if (cmbOrderBY.SelectedIndex == 3)
			{
				strSQL += " b.data_updated DESC, a.code1, a.name, a.norm ";
			}
			else if (cmbOrderBY.SelectedIndex == 4)
			{
				strSQL += " a.norm, a.code, a.name ";
			}

			// The limit box wraps the finished SQL through MakeSqlLimit, which receives the box's
			// integer value.
			if (searchLimitBox.IsChecked)
			{
				strSQL = GVar.Db.MakeSqlLimit(strSQL, searchLimitBox.GetIntValue());
			}

			// The previous table is disposed before a new one replaces it.
			if (m_dtTable != null) m_dtTable.Dispose();

			m_dtTable = GVar.Db.GetDataTable(strSQL, true);

			// The key on "code" lets btnCopy_Click use Rows.Find.
			GVar.Db.CreateTablePrimaryKey(m_dtTable, "code");

			// Stock quantity and class names are filled in before binding, so the grid shows them
			// on first display.
			Add_StockCurrentCategory();

			// Binding happens inside Begin/EndDataUpdate, and the finally block ensures the grid
			// leaves update mode even if binding throws.
			dataGrid1.BeginDataUpdate();

			try
			{
				dataGrid1.ItemsSource = m_dtTable;
			}
			finally
			{
				dataGrid1.EndDataUpdate();
			}

			RefreshDataCount();

			// When a free-text search finds nothing, the profit-rate pass below is skipped.
			if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty) return;

			int irownum = m_dtTable.Rows.Count;

			bArrayUse = false;
			prod = string.Empty;

			// Copies code, buy price and sale price into plain objects, so that rates can be
			// computed in parallel without touching DataRows. Field<double> throws on DBNull, so
			// both price columns must be non-null doubles.
			var tempProds = m_dtTable.AsEnumerable()
			   .Select(row => new ProdData_Temp
			   {
				   Code = row.Field<int>("code"),
				   BuyPrice = row.Field<double>("buyprice"),
				   SalePrice = row.Field<double>("saleprice")
			   })
			   .ToList();

			List<string> prodParts = new List<string>();

			// 단일 병렬 연산으로 처리
			tempProds.AsParallel().ForAll(data =>
			{
				PricePct_Basic_Parallel(data);
				lock (prodParts)
				{
					prodParts.Add(data.Code.ToString() + ",");
				}
			});

			prod = string.Join("", prodParts);

			// ToList fixed tempProds in row order before the parallel pass, so index i still
			// matches m_dtTable.Rows[i] when rates are written back one at a time here.
			for (int i = 0; i < irownum; i++)
			{
				var data = tempProds[i];
				m_dtTable.Rows[i]["buyrate"] = data.BuyRate;
			}

			// Drops the trailing comma, so "12,15," becomes "12,15".
			if (prod != string.Empty) prod = prod.Substring(0, prod.Length - 1);

			m_bFirstSRefhresh = true;
		}


		/// <summary>
		/// With _code empty, fills stock quantity (when chkViewStock is on) and the three class
		/// names for every row of m_dtTable. With a code, it copies only the class names onto
		/// tmpRow.
		/// </summary>
		private void Add_StockCurrentCategory(string _code = "", DataRow tmpRow = null)	//- 목표재고수준 설정하면 재고수치 위에 표시해줘
		{
			// In whole-table mode an empty table needs no work.
			if (tmpRow == null && m_dtTable.Rows.Count == 0) return;

			string _dStr = string.Empty;
			string _StockCondition = string.Empty;

			DataTable _dtStockCurrent_Add = new DataTable(),
					  _dtCategory = new DataTable();

			// "기본창고기준" "0" uses the lowest storehouse code linked to the login office, "1" the
			// storehouse assigned to the login user, and "2" looks up no storehouse and sums all
			// stock.
			if (chkViewStock.IsChecked == true)
			{
				if(m_cfgForm.GetValue("기본창고기준", "0") == "0")
				{
					_dStr = "select ifnull(min(scode),'') as scode from office_x_storehouse where ocode = " + GVar.LoginUser.OfficeCode.ToString();
				}
				else if(m_cfgForm.GetValue("기본창고기준", "0") == "1")
				{//담당자기준
					_dStr = "select scode from employees where code = " + GVar.LoginUser.UserCode.ToString();
				}

				if(m_cfgForm.GetValue("기본창고기준", "0") != "2")
				{//전체조회가 아니면 기본창고 코드를 가져옴
					_StockCondition = GVar.Db.ExecuteScalar(_dStr);
				}
				

				// With stock sharing, quantities are summed per product from one storehouse
				// regardless of office, or from all storehouses when "2" (WHERE 1=1). Without it,
				// rows are limited to the login office.
				if (GVar.ConfigDB.OptUseStockShare)
				{//창고재고공유사용	
					_dStr = "SELECT a.pcode, SUM(qty) AS qty";
					_dStr += " FROM stock_current AS a";
					_dStr += " WHERE";
					if(m_cfgForm.GetValue("기본창고기준", "0") == "2")
					{//전체조회
						_dStr += " 1=1 ";
					}
					else
					{
						_dStr += " a.scode = '" + GVar.Db.AddSlashes(_StockCondition) + "'";
					}
					
					if (_code != string.Empty)
					{
						_dStr += " AND pcode = " + _code;
					}
					_dStr += " GROUP BY a.pcode";
				}
				else
				{//재고공유사용 아닐 경우						
					// Without sharing and without "2", one storehouse's rows are read as they are,
					// with no summing.
					if(m_cfgForm.GetValue("기본창고기준", "0") != "2")
					{//전체조회가 아님
						_dStr = "SELECT pcode, qty FROM stock_current WHERE ocode = " + GVar.LoginUser.OfficeCode.ToString() + " AND scode = '" + GVar.Db.AddSlashes(_StockCondition) + "'";

						if (_code != string.Empty)
						{
							_dStr += " AND pcode = " + _code;
						}
					}
					else
					{
						//전체조회인 경우(사업장별합산)
						_dStr = "SELECT pcode, SUM(qty) AS qty FROM stock_current WHERE ocode = " + GVar.LoginUser.OfficeCode.ToString();
						if (_code != string.Empty)
						{
							_dStr += " AND pcode = " + _code;
						}
						_dStr += " GROUP BY pcode ";
					}

					
				}

				// Runs only when chkViewStock is on; otherwise the stock table stays empty.
				_dtStockCurrent_Add = GVar.Db.GetDataTable(_dStr);
			}

			// Maps each category's level to three display columns. Level 0 gives (name, '', ''),
			// level 1 gives (cate1_name, name, '') and level 2 gives (cate1_name, cate2_name,
			// name), so a leaf shows its ancestors' names.
			_dStr = " SELECT CASE lv WHEN 0 THEN name WHEN 1 THEN cate1_name WHEN 2 THEN cate1_name END AS pclassnm1, CASE lv WHEN 0 THEN '' WHEN 1 THEN name WHEN 2 THEN cate2_name END AS pclassnm2, CASE lv WHEN 0 THEN '' WHEN 1 THEN '' WHEN 2 THEN name END AS pclassnm3, code";
			_dStr += " FROM product_category";

			_dtCategory = GVar.Db.GetDataTable(_dStr);

			if (_code == string.Empty)
			{
				foreach (DataRow dr in m_dtTable.Rows)
				{
					if (chkViewStock.IsChecked == true)
					{
						// Takes the first stock row for the product; a product without a stock row
						// keeps its previous jqty value.
						var results = _dtStockCurrent_Add.Select("pcode = " + dr["code"].ToString());
						if (results.Length > 0)
						{
							dr["jqty"] = results[0]["qty"];
						}
					}

					// Class names come from the product's own category code; a product whose
					// category isn't found keeps the empty placeholders.
					var cateResults = _dtCategory.Select(" code = " + dr["prod_cate_code"].ToString());
					if (cateResults.Length > 0)
					{
						dr["pclassnm1"] = cateResults[0]["pclassnm1"];
						dr["pclassnm2"] = cateResults[0]["pclassnm2"];
						dr["pclassnm3"] = cateResults[0]["pclassnm3"];
					}
				}

			}
			else
			{
				var cateResults = _dtCategory.Select(" code = " + tmpRow["prod_cate_code"].ToString());
				if (cateResults.Length > 0)
				{
					tmpRow["pclassnm1"] = cateResults[0]["pclassnm1"];
					tmpRow["pclassnm2"] = cateResults[0]["pclassnm2"];
					tmpRow["pclassnm3"] = cateResults[0]["pclassnm3"];
				}
			}
		}

		/// <summary>
		/// Writes buyrate for one row by the configured formula, rounded to 2 places. With sale
		/// 1000 and buy 800, types 0 to 3 give 20, 25, 125 and 80. A zero denominator writes 0, and
		/// an unknown type leaves the row unchanged.
		/// </summary>
		private void PricePct_Basic(DataRow _dtrow)
		{
			int tmpProfitType = 0;
			double buy = 0.0;
			double sale = 0.0;
			double rtnVal = 0.0;

			tmpProfitType = GVar.ConfigDB.OptProfitFormulaType;

			// Prices are parsed from their text form, so they must be parseable in the current
			// culture.
			buy = double.Parse(_dtrow["buyprice"].ToString());
			sale = double.Parse(_dtrow["saleprice"].ToString());


			switch (tmpProfitType)
			{
				// (판매가 - 매입가) / 판매가
				case 0:
					if (sale == 0)
					{
						_dtrow["buyrate"] = 0;
						return;
					}

					rtnVal = ((sale - buy) / sale) * 100;
					break;
				// (판매가 - 매입가) / 매입가
				case 1:
					if (buy == 0)
					{
						_dtrow["buyrate"] = 0;
						return;
					}

					rtnVal = ((sale - buy) / buy) * 100;
					break;
				// 판매가 / 매입가
				case 2:
					if (buy == 0)
					{
						_dtrow["buyrate"] = 0;
						return;
					}

					rtnVal = (sale / buy) * 100;
					break;
				// 매입가 / 판매가
				case 3:
					if (sale == 0)
					{
						_dtrow["buyrate"] = 0;
						return;
					}

					rtnVal = (buy / sale) * 100;
					break;
				default:
					return;
			}
			// Reached only by the four known types; the zero cases returned earlier.
			_dtrow["buyrate"] = Math.Round(rtnVal, 2);

		}

		/// <summary>
		/// Same four formulas as PricePct_Basic, but on the snapshot object. It writes only to its
		/// own item, so parallel calls share no written state. An unknown type yields 0 rather than
		/// leaving the value untouched.
		/// </summary>
		private void PricePct_Basic_Parallel(ProdData_Temp data)
		{
			int tmpProfitType = GVar.ConfigDB.OptProfitFormulaType;
			double buy = data.BuyPrice;
			double sale = data.SalePrice;
			double rtnVal = 0.0;

			switch (tmpProfitType)
			{
				case 0:
					rtnVal = sale == 0 ? 0 : ((sale - buy) / sale) * 100;
					break;
				case 1:
					rtnVal = buy == 0 ? 0 : ((sale - buy) / buy) * 100;
					break;
				case 2:
					rtnVal = buy == 0 ? 0 : (sale / buy) * 100;
					break;
				case 3:
					rtnVal = sale == 0 ? 0 : (buy / sale) * 100;
					break;
			}

			data.BuyRate = Math.Round(rtnVal, 2);
		}

		/// <summary>
		/// Returns the SELECT and FROM part shared by the grid query and the single-row reloads;
		/// callers append WHERE. As a side effect, it shows or hides the jqty column to match
		/// chkViewStock.
		/// </summary>
		private string GetSqlSelect()
		{
			string strSQL = string.Empty;

			if (chkViewStock.IsChecked == true)
			{
				if (dataGrid1.Columns.GetColumnByFieldName("jqty") != null) dataGrid1.Columns.GetColumnByFieldName("jqty").Visible = true;
			}
			else if (dataGrid1.Columns.GetColumnByFieldName("jqty") != null)
			{
				dataGrid1.Columns.GetColumnByFieldName("jqty").Visible = false;
			}

			// buyrate and the pclassnm columns are selected as placeholders, filled later by the
			// rate code and Add_StockCurrentCategory.
			strSQL = "SELECT ";
			strSQL += " a.code, a.code1, a.code2, a.prod_cate_code, a.prod_cate_code2,";
			strSQL += " a.prod_cate_code3, a.name, a.norm,";
			strSQL += " a.tax_yn,";
			strSQL += " a.unit, a.stock_mng_yn, a.hidden, a.remarks,";
			strSQL += " a.maker_code, ";
			strSQL += " b.pcode, b.ocode, b.buyprice, b.saleprice, b.baseprice,";
			strSQL += " d.code1 AS cust_buy_code_d, b.data_updated, b.data_updater, a.data_created, a.data_creator, ";
			strSQL += " c.lv, d.comp_name AS cust_buy_name, 0.0 AS buyrate, ";
			strSQL += " e.name AS prod_cate_name2, f.name AS prod_cate_name3, g.name AS maker_code_name, ";
			strSQL += " h.name AS tax_name, '' AS pclassnm1, '' AS pclassnm2, '' AS pclassnm3";
			// Products join their per-office detail rows, so a product appears once for each
			// office row that passes the filters.
			strSQL += " FROM product_m as a ";
			strSQL += " INNER JOIN product_d as b ON a.code = b.pcode ";
			strSQL += " INNER JOIN product_category as c on a.prod_cate_code = c.code ";
			// Only the buy customer is a LEFT JOIN, so products without one still appear.
			strSQL += " LEFT JOIN customers as d on b.cust_buy_code_d = d.code ";
			// The inner joins require a matching group, maker and tax entry; products missing any
			// of them are not listed.
			strSQL += " INNER JOIN product_category2 as e on a.prod_cate_code2 = e.code ";
			strSQL += " INNER JOIN product_category3 as f on a.prod_cate_code3 = f.code ";
			strSQL += " INNER JOIN product_maker as g on a.maker_code = g.code ";
			// The tax name comes from the translated code dictionary, category 4, with the
			// translation condition added by GetTransWhr.
			strSQL += " INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as h on a.tax_yn = h.code and h.cate_code = 4" + GMod.GetTransWhr("h");

			return strSQL;
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			UnitEdit();
		}

		/// <summary>
		/// Edits the focused row's product in a modal dialog that starts on the grid's current
		/// column. On OK, only that row is reloaded.
		/// </summary>
		private void UnitEdit()
		{
			// A null key means no data row has focus.
			string Code = GetRowKey(dataGrid1.View.FocusedRowHandle);

			if (Code == null)
			{
				MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
				return;
			}

			DataRow drSelect = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(dataGrid1.View.FocusedRowHandle)];

			ProductSaveWindow w = new ProductSaveWindow(SaveMode.EDIT);
			w.Owner = this.Owner;
			w.Code = Code;
			// 자료 EDIT 시 TableView 컬럼 이동 기능 개선. 기존 경우 회계 tab 에 위치 시 이동하지 않음
			w.FirstFocusFieldName = dataGrid1.CurrentColumn.FieldName;

			// null and false both mean the dialog was cancelled.
			bool? bResult = w.ShowDialog();

			if (bResult == null || bResult == false) return;
			isHideProduct = w.isHideProduct;

			RefreshSheetRow(Code, SaveMode.EDIT);
		}

		/// <summary>
		/// Reloads one product for the login office and merges it into m_dtTable. Add and copy
		/// append the row, select it and raise the total by one; edit overwrites the matching row.
		/// The tree is rebuilt afterwards so leaf counts stay current.
		/// </summary>
		private void RefreshSheetRow(string _code, SaveMode _savemode)
		{
			// The reload is limited to the login office's detail row.
			string strQuery = string.Format("{0} WHERE a.code = {1} and b.ocode = {2}", GetSqlSelect(), _code, GVar.LoginUser.OfficeCode);

			DataRow drRow = GVar.Db.GetDataRow(strQuery);

			// No row comes back when the product has no detail row for this office or fails one of
			// the inner joins; the grid is then left as it is.
			if (drRow == null) return;

			// Before the merge, each path computes the rate and the class names with the same
			// helpers as the full query.
			switch (_savemode)
			{
				case SaveMode.ADDNEW:
					//부품등록 : 등록한거 바로 보여야 하니까 이렇게 함
					PricePct_Basic(drRow);
					Add_StockCurrentCategory(_code, drRow);
					m_dtTable.ImportRow(drRow);
					dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
					m_countAll += 1;
					RefreshDataCount();
					break;
				case SaveMode.COPY:
					//부품복사
					PricePct_Basic(drRow);
					Add_StockCurrentCategory(_code, drRow);
					m_dtTable.ImportRow(drRow);
					dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
					m_countAll += 1;
					RefreshDataCount();
					break;
				case SaveMode.EDIT:
					//부품수정
					var tmpItem = dataGrid1.CurrentItem;
					dataGrid1.CurrentItem = tmpItem;
					PricePct_Basic(drRow);
					Add_StockCurrentCategory(_code, drRow);
					// Overwrites the row with the same key in m_dtTable.
					GVar.Db.DataRowOverwrite(drRow, m_dtTable);
					break;
			}

			// Also keeps the selected node, through refresh_tree.
			refresh_tree();
		}
		/// <summary>
		/// 그리드에서 선택된 부품들을 DB에서 다시 읽어 일괄 갱신
		/// </summary>
		private void RefreshSheetMutilRow()
		{
			// The selected codes are first copied into an array, then each product is reread and
			// merged row by row.
			double doublecrn;
			long data = 0;

			doublecrn = double.Parse(dataGrid1.SelectedItems.Count.ToString());

			string[] Array = new string[(int.Parse(doublecrn.ToString()))];
			ProgressDialog pr = new ProgressDialog();
			pr.Show(Owner, "부품그리드적용중...", doublecrn);
			foreach (DataRowView item in dataGrid1.SelectedItems)
			{
				Array[data] = item.Row["code"].ToString();
				data = data + 1;
			}
			for (int i = 0;i< Array.Length; i++)
			{
				string strQuery = string.Format("{0} WHERE a.code = {1} and b.ocode = {2}", GetSqlSelect(), Array[i].ToString(), GVar.LoginUser.OfficeCode);
				DataRow drRow = GVar.Db.GetDataRow(strQuery);
				// A missing row is skipped, and the remaining parts are still refreshed.
				if (drRow == null) continue;

				PricePct_Basic(drRow);
				Add_StockCurrentCategory(Array[i].ToString(), drRow);
				GVar.Db.DataRowOverwrite(drRow, m_dtTable);
				pr.Increase();
			}
			pr.Close();
			refresh_tree();
		}

		/// <summary>
		/// Opens the add dialog with the selected category prefilled: a leaf sets Cate_code, any
		/// other level sets Cate_code_temp. Saves reach the grid through SaveWindowHandler while
		/// the dialog is open.
		/// </summary>
		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			var tmpData = trvProt.SelectedItem as TreeDataObject;

			ProductSaveWindow w = new ProductSaveWindow(SaveMode.ADDNEW);
			w.Owner = this.Owner;
			w.IsShowContinue = true;
			w.CallerHandler = SaveWindowHandler;

			if (tmpData != null)
			{
				if (tmpData.lv == 2)
				{
					w.Cate_code = tmpData.Id;
				}
				else
				{
					w.Cate_code_temp = tmpData.Id;
				}


			}

			bool? bResult = w.ShowDialog();

			if (bResult == null || bResult == false) return;

			// With "continue" checked, the click is raised again, which opens a fresh add dialog
			// for the next product.
			if (w.chkContinueSave.IsChecked == true) btnAdd.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		private void btnNameSearch_Click(object sender, RoutedEventArgs e)
		{
			refresh_tree();
		}

		/// <summary>
		/// Copies the focused product, or the single selected row when no row has focus. After OK,
		/// it focuses the last list index, where RefreshSheetRow appended the copy.
		/// </summary>
		private void btnCopy_Click(object sender, RoutedEventArgs e)
		{
			bool IsRowSelect = true;
			string Code = GetRowKey(dataGrid1.View.FocusedRowHandle);

			// With exactly one selected row, that row's code is used even without focus.
			if (Code == null && dataGrid1.SelectedItems.Count == 1)
			{
				IsRowSelect = false;
				// 현재 디비로우를 가져오지 못하니 선택된 해당코드만 빼서 전달
				foreach (DataRowView item in dataGrid1.SelectedItems)
				{
					Code = item.Row["code"].ToString();
				}
			}
			if (Code == null)
			{
				MessageBox.Show("복사할 자료를 먼저 선택해주세요.");
				return;
			}
			DataRow drSelect;
			if(IsRowSelect) drSelect = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(dataGrid1.View.FocusedRowHandle)];
			else drSelect = m_dtTable.Rows.Find(Code);

			// The dialog reports its save through SaveWindowHandler, so the copy is already in
			// m_dtTable when it returns.
			bool? bResult = new ProductSaveWindow(SaveMode.COPY) { Owner = this.Owner, Code = Code, CallerHandler = SaveWindowHandler, IsShowContinue = true }.ShowDialog();

			if (bResult == null || bResult == false) return;

			var c1 = dataGrid1.GetRowHandleByListIndex(m_dtTable.Rows.Count - 1);
			dataGrid1.SelectItem(c1);
			dataGrid1.View.FocusedRowHandle = c1;
		}

		private void SaveWindowHandler(string _code, SaveMode _saveMode)
		{
			RefreshSheetRow(_code, _saveMode);
		}

		/// <summary>
		/// Deletion needs DEL permission and at least one selected row. The tree is rebuilt only
		/// when every deletion succeeded.
		/// </summary>
		private void btnDel_Click(object sender, RoutedEventArgs e)
		{
			if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL)) return;
			if (dataGrid1.SelectedItems.Count == 0)
			{
				MessageBox.Show("삭제할 부품을 선택하여 주십시오!");
				return;
			}

			this.Cursor = Cursors.Wait;
			bool ret = DataDelete();
			this.Cursor = Cursors.Arrow;

			dataGrid1.View.Focus();

			if (ret == true) refresh_tree();
		}

		/// <summary>
		/// Asks for confirmation, deletes the selected products in the database one by one and
		/// stops at the first failure. It then removes the deleted codes from m_dtTable and updates
		/// the counts. Returns false on No or on any failure.
		/// </summary>
		private bool DataDelete()
		{
			bool ret = true;

			string tmpCellValue = string.Empty;
			string tmpSendCode = string.Empty;

			if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "부품 삭제") == MessageBoxResult.No) return false;

			double doublecrn;

			doublecrn = double.Parse(dataGrid1.SelectedItems.Count.ToString());
			
			ProgressDialog pr = new ProgressDialog();
			pr.Show(Owner, "부품삭제중...", doublecrn);

			// Rows leave m_dtTable only after this enumeration of SelectedItems has finished.
			foreach (DataRowView item in dataGrid1.SelectedItems)
			{
				tmpCellValue = item.Row["code"].ToString();

				pr.Increase();

				if (!m_dbObject.DeleteRow(tmpCellValue))
				{
					this.Cursor = Cursors.Arrow;
					pr.Close();

					ret = false;

					break;
				}

				// Collects codes as ",12,15"; the loop below uses Substring(1) and Split to get
				// "12" and "15".
				tmpSendCode += string.Format(",{0}", tmpCellValue);
				m_countAll -= 1;
			}

			pr.Close();

			// Products deleted before a failure are still removed from the grid and the count.
			if (tmpSendCode != string.Empty)
			{
				string[] ary_tmpSendCode = tmpSendCode.Substring(1).Split(',');

				pr = new ProgressDialog();
				pr.Show(Owner, "부품삭제 그리드에 적용중..", double.Parse(ary_tmpSendCode.Length.ToString()));

				for (int i = 0; i < ary_tmpSendCode.Length; i++)
				{
					pr.Increase();

					GVar.Db.DataRowDelete(m_dtTable, ary_tmpSendCode[i]);
				}
				pr.Close();
			}

			if (ret)
			{
				FloatMsg.Show("자료가 삭제되었습니다.", this, false);

				dataGrid1.View.Focus();

				RefreshDataCount();
			}
			else
			{
				RefreshDataCount();

				return false;
			}

			return ret;

		}

		/// <summary>
		/// Rebuilds the tree and reselects the previous node. Search_type is false meanwhile, so
		/// the reselection runs no grid query.
		/// </summary>
		private void refresh_tree()
		{
			var ProductTree = trvProt.SelectedItem as TreeDataObject;

			// Without a selection, _self_code keeps its earlier value, so that node is reselected.
			if (ProductTree != null)
			{
				_self_code = ProductTree.Id;
			}

			Search_type = false;

			RefreshTree();

			ExpandSubContainers(trvProt);

			if (_self_code != 0)
			{
				FloatMsg.Show("분류를 재정렬 합니다.", this, false);
				FindFocus_M(_self_code);
			}

			Search_type = true;
		}

		/// <summary>
		/// Needs the "(GV)PrintYn" permission, then prints the grid in landscape with the form
		/// title and office name.
		/// </summary>
		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE))
			{
				MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
				return;
			}

			MjWpfControls.MjDataGridPrintContent dc = new MjWpfControls.MjDataGridPrintContent();
			dc.Header.Title = this.Title;
			dc.Header.LeftText = GVar.LoginUser.OfficeName;
			dc.IsLandscape = true;

			dataGrid1.PrintDialog(dc, false);
		}

		/// <summary>
		/// Settings.Default.ExcelExtension 0 exports xlsx, anything else exports xls. Both hook
		/// Opt_CustomizeCell to colour hidden products red.
		/// </summary>
		private void btnExcel_Click(object sender, RoutedEventArgs e)
		{
			object _options = null;

			if (Settings.Default.ExcelExtension == 0)
			{
				var opt2 = new XlsxExportOptionsEx();
				opt2.CustomizeCell += Opt_CustomizeCell;

				_options = opt2;
			}
			else
			{
				var opt2 = new XlsExportOptionsEx();
				opt2.CustomizeCell += Opt_CustomizeCell;

				_options = opt2;
			}

			GMod.ExportToExcel(dataGrid1, false, "", false, false, false, true, false, false, "", "", false, _options);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Ignores the initial selection, where RemovedItems is empty. It saves the index and
		/// rebuilds the tree, because leaf counts depend on the hidden filter; the grid is reloaded
		/// only once queries are enabled.
		/// </summary>
		private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || cmbHideData.Items.Count == 0) return;

			if (cmbHideData.SelectedValue != null)
			{
				m_cfgForm.SetValue("cmbHideData", cmbHideData.SelectedIndex.ToString());
			}
			else
			{
				m_cfgForm.SetValue("cmbHideData", m_cfgForm.GetValue("cmbHideData", "0"));
			}

			refresh_tree();

			if (Search_type) RefreshSheet();
		}


		/// <summary>
		/// An office change takes effect at the next query, when Select_Base reads the combo.
		/// </summary>
		private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0)
				return;
		}

		/// <summary>
		/// Negative grid handles, such as no focused row, give null; otherwise returns the key
		/// field of the row's DataRowView.
		/// </summary>
		private string GetRowKey(int _rowHandle)
		{
			if (_rowHandle < 0) return null;
			return (dataGrid1.GetRow(_rowHandle) as DataRowView).Row[this.m_dbObject.KeyField].ToString();
		}

		/// <summary>
		/// Lists non-hidden storehouses ordered by code, which also sets the order of the added
		/// columns. With ocode above 0, only storehouses linked to that office are listed, and
		/// DISTINCT removes duplicates from the join.
		/// </summary>
		private DataTable LoadStoreHouses(int _ocode)
		{
			string _strSql = string.Empty;
			string _strWhere = string.Empty;

			_strWhere += " WHERE a.hidden = 0";

			#region StoreHouses 창고

			_strSql = "SELECT DISTINCT a.code, a.name";
			_strSql += " FROM storehouses AS a";

			if (_ocode > 0)
			{
				_strSql += " INNER JOIN office_x_storehouse AS b ON a.code = b.scode";
				_strWhere = _strWhere + " AND b.ocode = " + _ocode;
			}

			_strSql += _strWhere;
			_strSql += " ORDER BY a.code";

			#endregion

			#region Get DataTable from DB And Return

			return GVar.Db.GetDataTable(_strSql);

			#endregion
		}
		/// <summary>
		/// Sums stock per product and storehouse, optionally for one office and one product. WHERE
		/// is added only when a filter exists; ocode 3 with pcode 0 gives "WHERE ocode = 3".
		/// </summary>
		private DataTable LoadStockCurrent(int _ocode, int _pcode = 0)
		{
			string _strSql = string.Empty;
			string _strWhere = string.Empty;

			_strSql += "SELECT pcode, scode, SUM(qty) AS qty";
			_strSql += " FROM stock_current";

			if (_ocode > 0)
			{
				_strWhere = _strWhere + "ocode = " + _ocode;
			}
			if (_pcode > 0)
			{
				if (_ocode > 0)
				{
					_strWhere = _strWhere + " AND ";
				}
				_strWhere = _strWhere + "pcode = " + _pcode;
			}

			if (!string.IsNullOrEmpty(_strWhere))
			{
				_strSql = _strSql + " WHERE " + _strWhere;
			}

			_strSql += " GROUP BY pcode, scode";

			#region Get DataTable from DB And Return

			return GVar.Db.GetDataTable(_strSql);

			#endregion
		}
		/// <summary>
		/// Adds one unbound decimal column per storehouse, named "addstore_" plus its code. Its
		/// value comes from dataGrid1_CustomUnboundColumnData.
		/// </summary>
		private void AddStoreHousesGridColumns(DataTable _dtStoreHouses)
		{
			#region StoreHouses Column

			for (int i = 0; i < _dtStoreHouses.Rows.Count; i++)
			{
				var drStoreHouses = _dtStoreHouses.Rows[i];

				DevExpress.Xpf.Grid.GridColumn column = new DevExpress.Xpf.Grid.GridColumn();
				column.Header = string.Format("{0} {1}", drStoreHouses["name"], "재고");
				column.FieldName = string.Format("addstore_{0}", drStoreHouses["code"]);
				column.Name = string.Format("addstore_{0}", drStoreHouses["code"]);
				column.HorizontalHeaderContentAlignment = System.Windows.HorizontalAlignment.Center;
				//저장된 표시 설정이 있으면 적용
				if (m_cfgGrid.GetValue(column.FieldName + "_visible", "True") == "True")
				{
					column.Visible = true;
					column.VisibleIndex = GMod.ConvertToInt(m_cfgGrid.GetValue(column.FieldName + "_visibleindex", "-1"));
				}
				else
				{
					column.Visible = false;
				}
				
				column.ShowInColumnChooser = true; // 열 선택 가능하게 함
				column.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
				dataGrid1.Columns.Add(column);
				dataGrid1.SetColumnTypeNumber(column.Name, GVar.ConfigDB.OptQtyDecNum);
			}
			#endregion
		}
		//창고재고 제거
		private void ClearStoreHousesGridColumns()
		{
			// Names are collected first and removed afterwards, since removing during the index
			// loop would shift the columns and skip some.
			List<string> lstStore = new List<string>();

			for (int i = 0; i < dataGrid1.Columns.Count; i++)
			{
				if (dataGrid1.Columns[i].FieldName.Contains("addstore_"))
				{
					lstStore.Add(dataGrid1.Columns[i].FieldName);
				}
			}

			for (int i = 0; i < lstStore.Count; i++)
			{
				dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName(lstStore[i]));
			}

			lstStore.Clear();
			lstStore = null;
		}

		/// <summary>
		/// Colours every exported cell of a hidden product red; hidden is compared as the text
		/// "True".
		/// </summary>
		private void Opt_CustomizeCell(CustomizeCellEventArgs e)
		{
			// 사용 비활성화 부품은 빨간색으로 표시
			var _rowData = dataGrid1.GetRowByListIndex(e.DataSourceRowIndex) as DataRowView;

			if (_rowData == null) return;

			var _tmp = _rowData.Row;

			if (_tmp == null) return;

			if (_tmp["hidden"].ToString() == "True")
			{
				e.Formatting.Font.Color = System.Drawing.Color.Red;
			}
		}

		/// <summary>
		/// Shows the total and loaded counts in "#,##0" form, e.g. 12345 as "12,345".
		/// </summary>
		private void RefreshDataCount()
		{
			this.txtDataCntAll.Text = this.m_countAll.ToString("#,##0");
			this.txtDataCntActive.Text = this.m_dtTable.Rows.Count.ToString("#,##0");
		}

		#region 이벤트 코드
		/// <summary>
		/// A left double-click acts like the edit button.
		/// </summary>
		private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				ControlsUtil.PerformClick(btnEdit);
			}
		}
		/// <summary>
		/// A successful customer pick reloads at once.
		/// </summary>
		private void fbCustomersBuy_AfterFind(object sender, bool succ)
		{
			if (!succ) return;

			ControlsUtil.PerformClick(btnQuery);
		}

		/// <summary>
		/// Enter edits the focused row; marking it handled keeps the grid from also handling the
		/// key.
		/// </summary>
		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				e.Handled = true;
				ControlsUtil.PerformClick(btnEdit);
			}
		}


		/// <summary>
		/// Reloads the grid for a newly selected category. It is ignored before the first render,
		/// while already running, or for the same Id. The Id is saved as "trvProt" for the next
		/// ContentRendered.
		/// </summary>
		private void trvProt_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (!m_bRefreshSheetYn) return;

			if (m_isRefreshing) return;  // 중복 실행 방지
			m_isRefreshing = true;

			try
			{
				// 1. 선택된 항목 가져오기
				var selectedItem = trvProt.SelectedItem as TreeDataObject;

				// 2. 선택된 항목이 없으면 처리 중단
				if (selectedItem == null) return;

				// 3. 동일한 항목 선택 시 불필요한 초기화를 방지
				if (_lastSelectedId == selectedItem.Id) return;

				// The Id is recorded before Search_type is checked, so reselecting it after a tree
				// rebuild runs no query.
				_lastSelectedId = selectedItem.Id;  // 현재 선택된 항목 ID를 추적

				// 4. Search_type이 true일 때만 데이터를 갱신
				if (Search_type)
				{
					m_cfgForm.SetValue("trvProt", selectedItem.Id.ToString());

					// 데이터를 UI 스레드에서 작업 → 비동기 호출로 변경해서 UI 멈춤 방지
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						// Posted at Background priority, so the selection change finishes before
						// the query runs.
						RefreshSheet();
					}), DispatcherPriority.Background);
				}
			}
			finally
			{
				m_isRefreshing = false;
			}
		}


		/// <summary>
		/// Starts a depth-first search from each top-level container; only containers that exist
		/// can be searched.
		/// </summary>
		private void FindFocus_M(int CodeToFind)
		{
			foreach (object obj in trvProt.Items)
			{
				TreeViewItem item = (trvProt.ItemContainerGenerator.ContainerFromItem(obj) as TreeViewItem);

				if (item != null)
				{
					FindFocus_D(item, CodeToFind);
				}
			}
		}

		/// <summary>
		/// Recurses into each child container first, then selects, expands and focuses the node
		/// whose Id matches.
		/// </summary>
		private void FindFocus_D(ItemsControl items, int CodeToFind)
		{
			foreach (object obj in items.Items)
			{
				ItemsControl parent = (items.ItemContainerGenerator.ContainerFromItem(obj) as ItemsControl);

				if (parent != null)
				{
					FindFocus_D(parent, CodeToFind);
				}

				TreeViewItem item = parent as TreeViewItem;

				// A TreeViewItem generated for a data item has that item as its Header, so the
				// cast yields the node object.
				if (item != null && (item.Header as TreeDataObject).Id == CodeToFind)
				{
					item.IsExpanded = true;
					item.IsSelected = true;
					item.Focus();
				}
			}
		}



		/// <summary>
		/// Opens the category manager with a search prefilled. When it closes, the tree is rebuilt,
		/// the node reselected and the grid reloaded.
		/// </summary>
		private void btnCategory_Click(object sender, RoutedEventArgs e)
		{
			var ProductTree = trvProt.SelectedItem as TreeDataObject;

			if (ProductTree != null)
			{
				_self_code = ProductTree.Id;
			}

			ProductCategoryManageWindow w = new ProductCategoryManageWindow();
			w.Owner = this.Owner;

			if (ProductTree != null)
			{
				string ProductName = ProductTree.name;

				// Strips the count suffix, so "name[3]" becomes "name". _idx > 0 leaves a name
				// starting with "[" whole.
				int _idx = ProductName.IndexOf("[");
				if (_idx > 0)
				{
					ProductName = ProductName.Substring(0, _idx);
				}

				w.txtNameSearch.Text = ProductName;
			}

			w.ShowDialog();

			Search_type = false;

			RefreshTree();

			ExpandSubContainers(trvProt);

			if (_self_code != 0)
			{
				FloatMsg.Show("부품분류를 재정렬합니다.", this, false);
				FindFocus_M(_self_code);
			}

			Search_type = true;

			RefreshSheet();
		}



		private void btnStockBegin_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Supplies values for three kinds of unbound columns: a colour swatch, picture paths and
		/// per-storehouse stock.
		/// </summary>
		private void dataGrid1_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "color_display")
			{
				if (e.IsGetData)
				{
					// BitConverter yields the int's bytes in machine order, mapped to A, R, G, B.
					// On a little-endian machine, 0x11223344 gives A=0x44, R=0x33, G=0x22, B=0x11.
					byte[] argb = BitConverter.GetBytes(int.Parse(e.GetListSourceFieldValue("color_code").ToString()));
					e.Value = new Color() { A = argb[0], R = argb[1], G = argb[2], B = argb[3] };
				}
				else
				{
					// Edits to the swatch are written back to color_code.
					dataGrid1.SetCellValue(dataGrid1.GetRowHandleByListIndex(e.ListSourceRowIndex), "color_code", e.Value);
				}
			}
			else if (e.Column.Name.Contains("pic"))
			{
				if (e.IsGetData)
				{
					string strTemp = e.GetListSourceFieldValue(e.Column.Name).ToString();

					if (strTemp != string.Empty)
					{
						e.Value = strTemp.Replace("file:///", "");
					}
				}
			}
			else if (e.Column.Name.Contains("addstore_"))
			{
				if (bool.Parse(this.m_cfgForm.GetValue("부품관리_창고별_재고_확인", false.ToString())) && this.m_stockCurrent != null)
				{
					var _rw = dataGrid1.GetRowByListIndex(e.ListSourceRowIndex) as DataRowView;
					// Remove(0, 9) drops the 9 characters of "addstore_", so "addstore_5" gives
					// storehouse code "5".
					string scode = e.Column.Name.Remove(0, 9);
					string pcode = _rw.Row["code"].ToString();
					string filter = "scode = " + scode + " AND pcode = " + pcode;
					DataRow[] arrRow = this.m_stockCurrent.Select(filter);

					// LoadStockCurrent groups by product and storehouse, so at most one row
					// matches; no match shows 0.
					if (arrRow.Length == 1)
					{
						e.Value = GMod.ConvertToDouble(arrRow[0]["qty"]);
					}
					else
					{
						e.Value = 0;
					}
				}
			}
		}

		/// <summary>
		/// Enter in the tree moves focus to the grid.
		/// </summary>
		private void trvProt_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				dataGrid1.View.Focus();
			}
		}

		private void txtNameSearch_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				FindItem();
			}
		}

		/// <summary>
		/// Rebuilds the tree, expands it fully and selects the first category, ordered by code2,
		/// whose name contains the search text. The loop ends after the first result row.
		/// </summary>
		private void FindItem()
		{
			if (txtNameSearch.Text == "") return;
			refresh_tree();

			string strsql = " select case when a.lv = 2 then concat(a.name ,'[',(";
			strsql += " select count(*) as cnt from product_m as p ";
			strsql += " INNER JOIN product_d AS d ON p.code = d.pcode AND ";
			// The count uses the same office and hidden filters as CreateAndAddNode, so the
			// composed "name[count]" can equal the tree node's name.
			strsql += " d.ocode = " + GVar.LoginUser.OfficeCode;
			strsql += " AND p.code <> 1  ";

			if (cmbHideData.SelectedIndex > 0)
			{
				strsql += string.Format(" AND p.hidden = {0}", cmbHideData.SelectedIndex - 1);
			}

			if (m_bOfficeProdView)
			{
				strsql += " AND d.hidden = 0";
			}

			strsql += " where p.prod_cate_code = a.code ";
			strsql += " ),']') else a.name end AS name, a.name as name_real ";
			strsql += " from product_category a";
			strsql += " WHERE a.name like '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";
			strsql += " order by a.code2 asc";

			DataTable dtRst = GVar.Db.GetDataTable(strsql);

			m_ProductCategory = new string[dtRst.Rows.Count];

			// Expands every level so that FindAll can reach deep nodes.
			SearchExpandSubContainers(trvProt);
			for (int i = 0; i < dtRst.Rows.Count; i++)
			{
				var tmpR = dtRst.Rows[i];

				string tmpName = tmpR["name_real"].ToString();

				foreach (object obj in trvProt.Items)
				{
					TreeViewItem item = (trvProt.ItemContainerGenerator.ContainerFromItem(obj) as TreeViewItem);

					if (item != null)
					{

						// m_ProductCategory is filled only after this call, so during it the fresh
						// array holds only nulls and never blocks a selection.
						FindAll(item, tmpR["name"].ToString());

					}
				}

				m_ProductCategory[i] = tmpR["name"].ToString();

				break;

			}

		}

		/// <summary>
		/// Depth-first walk that selects a node whose name equals textToFind, unless that name is
		/// already listed in m_ProductCategory.
		/// </summary>
		private void FindAll(ItemsControl items, string textToFind)
		{
			bool Findbolt = true;

			foreach (object obj in items.Items)
			{
				ItemsControl parent = (items.ItemContainerGenerator.ContainerFromItem(obj) as ItemsControl);

				if (parent != null)
				{
					FindAll(parent, textToFind);
				}

				TreeViewItem item = parent as TreeViewItem;

				if (item != null)
				{
					if ((item.Header as TreeDataObject).name == textToFind.ToString())
					{
						// Once a listed name matches, Findbolt stays false for the rest of this
						// level's loop.
						foreach (string product in m_ProductCategory)
						{
							if ((item.Header as TreeDataObject).name == product) Findbolt = false;
						}
						if (Findbolt)
						{
							item.IsSelected = true;
							item.Focus();
						}

					}

				}

			}

		}
		#endregion

		/// <summary>
		/// Enter runs the query; when nothing came back, focus returns to the find box.
		/// </summary>
		private void txtFind_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;

				if( m_dtTable.Rows.Count == 0)
				{
					txtFind.Focus();
				}
			}
		}

		/// <summary>
		/// Shows the find-column settings anchored to the button.
		/// </summary>
		private void btnFindSetup_Click(object sender, RoutedEventArgs e)
		{
			this.m_FindSetupWindow.ShowDialog(btnFindSetup);
		}

		/// <summary>
		/// Opens the maker manager; cmbMaker is not refilled here.
		/// </summary>
		private void btnMaker_Click(object sender, RoutedEventArgs e)
		{
			new ProductMakerManageWindow(ProductMakerOrUnit.MAKER_MANGE, false) { Owner = this.Owner }.ShowDialog();
		}

		private void btnCategory_Group_Click(object sender, RoutedEventArgs e)
		{
			new ProductCategoryGroupManageWindow(EditState.NONE) { Owner = this.Owner }.ShowDialog();
		}

		/// <summary>
		/// Saves the value, not the index, because Window_Loaded restores the selection by value.
		/// </summary>
		private void cmbProdCateGroup1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || cmbProdCateGroup1.Items.Count == 0) return;

			if (cmbProdCateGroup1.SelectedValue != null)
			{
				m_cfgForm.SetValue("cmbProdCateGroup1", cmbProdCateGroup1.SelectedValue.ToString());
			}
			else
			{
				m_cfgForm.SetValue("cmbProdCateGroup1", m_cfgForm.GetValue("cmbProdCateGroup1", "-1"));
			}

			RefreshSheet();
		}

		private void cmbProdCateGroup2_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || cmbProdCateGroup2.Items.Count == 0) return;

			if (cmbProdCateGroup2.SelectedValue != null)
			{
				m_cfgForm.SetValue("cmbProdCateGroup2", cmbProdCateGroup2.SelectedValue.ToString());
			}
			else
			{
				m_cfgForm.SetValue("cmbProdCateGroup2", m_cfgForm.GetValue("cmbProdCateGroup2", "-1"));
			}


			RefreshSheet();
		}

		private void cmbMaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Skipped while btnMaker_S_Click refills the combo.
			if (!m_SearchMakerYn) return;

			if (e.RemovedItems.Count == 0 || cmbMaker.Items.Count == 0) return;

			if (cmbMaker.SelectedValue != null)
			{
				m_cfgForm.SetValue("cmbMaker", cmbMaker.SelectedValue.ToString());
			}
			else
			{
				m_cfgForm.SetValue("cmbMaker", m_cfgForm.GetValue("cmbMaker", "-1"));
			}

			RefreshSheet();
		}

		private void btnImport_Click(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Saves the view level and, once queries are enabled, collapses everything before
		/// expanding to the new level.
		/// </summary>
		private void cmbViewTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || cmbViewTree.Items.Count == 0) return;

			if (cmbViewTree.SelectedValue != null)
			{
				m_cfgForm.SetValue("cmbViewTree", cmbViewTree.SelectedIndex.ToString());
			}
			else
			{
				m_cfgForm.SetValue("cmbViewTree", m_cfgForm.GetValue("cmbViewTree", "0"));
			}

			if (Search_type)
			{
				NotExpandSubContainers(trvProt);
				ExpandSubContainers(trvProt);
			}
		}

		/// <summary>
		/// Saves the sort index and reloads through the query button, which also rebuilds the tree.
		/// </summary>
		private void cmbOrderBY_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0)
				return;

			m_cfgForm.SetValue("cmbOrderBY", cmbOrderBY.SelectedIndex.ToString());

			ControlsUtil.PerformClick(btnQuery);
		}

		/// <summary>
		/// Rebuilds the tree with the new ORDER BY through RefreshTree directly, so the previous
		/// selection is not restored.
		/// </summary>
		private void cmbSortTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0 || cmbSortTree.Items.Count == 0) return;

			if (cmbSortTree.SelectedValue != null)
			{
				m_cfgForm.SetValue("cmbSortTree", cmbSortTree.SelectedIndex.ToString());
			}
			else
			{
				m_cfgForm.SetValue("cmbSortTree", m_cfgForm.GetValue("cmbSortTree", "0"));
			}

			RefreshTree();

			if (Search_type)
			{
				NotExpandSubContainers(trvProt);
				ExpandSubContainers(trvProt);
			}
		}

		/// <summary>
		/// Saves the state and pins or unpins the key columns.
		/// </summary>
		private void chkFixColumn_Click(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue("chkFixColumn", chkFixColumn.IsChecked.ToString());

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
		/// Saves the state. When unchecked, the layout is saved before the reload; GetSqlSelect
		/// then shows or hides jqty to match the box.
		/// </summary>
		private void chkViewStock_Click(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue("chkViewStock", chkViewStock.IsChecked.ToString());

			if (chkViewStock.IsChecked != true)
			{
				dataGrid1.MjSaveLayout();
			}

			RefreshSheet();
		}

		/// <summary>
		/// Pins the three class names, both codes, the category code, name and spec to the left;
		/// unpinning goes in reverse order.
		/// </summary>
		private void SetFixColumn(bool _bFixYn)
		{
			if (_bFixYn)
			{
				dataGrid1.Columns.GetColumnByFieldName("pclassnm1").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("pclassnm2").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("pclassnm3").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("code1").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("code2").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("prod_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("name").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
				dataGrid1.Columns.GetColumnByFieldName("norm").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
			}
			else
			{
				dataGrid1.Columns.GetColumnByFieldName("norm").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("name").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("prod_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("code2").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("code1").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("pclassnm3").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("pclassnm2").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
				dataGrid1.Columns.GetColumnByFieldName("pclassnm1").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
			}
		}

		/// <summary>
		/// Both expander events store IsExpanded, which Window_Loaded restores.
		/// </summary>
		private void expander1_Collapsed(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue(expander1.Name, expander1.IsExpanded.ToString());
		}

		private void expander1_Expanded(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue(expander1.Name, expander1.IsExpanded.ToString());
		}

		/// <summary>
		/// Counts up to two selected rows to label the edit button for one or several rows, and
		/// shows the full selection count.
		/// </summary>
		private void dataGrid1_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
		{
			long rcnt = 0;

			foreach (DataRowView item in dataGrid1.SelectedItems)
			{
				rcnt += 1;

				if (rcnt > 1)
				{
					break;
				}
			}
			txtSelectedProduct.Text = (dataGrid1.SelectedItems.Count).ToString("#,##0");

			if (rcnt > 1)
			{
				this.txtEdit.Text = "일괄수정(F3)";
			}
			else
			{
				this.txtEdit.Text = "수정(F3)";
			}
		}

		/// <summary>
		/// After the options dialog is confirmed, storehouse columns are reloaded when their office
		/// choice changed, or removed when the option is off.
		/// </summary>
		private void btnOption_Click(object sender, RoutedEventArgs e)
		{
			ProductSaveOptionWindow w = new ProductSaveOptionWindow(m_cfgForm);
			w.Owner = this.Owner;
			bool? result = w.ShowDialog();
			if (result == true)
			{
				//창고재고 관련
				if (bool.Parse(m_cfgForm.GetValue("부품관리_창고별_재고_확인", false.ToString())))
				{					
					// A null or empty m_lastOfficeType, as left when no columns are loaded,
					// differs from a stored choice such as "0", so turning the option on loads
					// them.
					if (m_lastOfficeType != m_cfgForm.GetValue("부품관리_창고별_재고_확인_사업장", "0"))
					{
						this.m_lastOfficeType = m_cfgForm.GetValue("부품관리_창고별_재고_확인_사업장", "0");
						int ocode = 0;
						if (m_lastOfficeType == "0")
						{
							ocode = GVar.LoginUser.OfficeCode;
						}

						// The old tables are disposed before new ones replace them.
						if (m_storeHouses != null)
						{
							m_storeHouses.Dispose();
						}
						if (m_stockCurrent != null)
						{
							m_stockCurrent.Dispose();
						}

						m_storeHouses = LoadStoreHouses(ocode);
						m_stockCurrent = LoadStockCurrent(ocode);

						ClearStoreHousesGridColumns();
						AddStoreHousesGridColumns(this.m_storeHouses);
					}
				}
				else
				{
					// Emptying the stored office type means that switching the option back on
					// reloads the columns.
					m_lastOfficeType = string.Empty;
					ClearStoreHousesGridColumns();
				}
			}
		}

		/// <summary>
		/// Resnapshots class-name visibility after the column chooser closes.
		/// </summary>
		private void dataview_HiddenColumnChooser(object sender, RoutedEventArgs e)
		{
			m_bpclassnm1 = dataGrid1.Columns["pclassnm1"].Visible;
			m_bpclassnm2 = dataGrid1.Columns["pclassnm2"].Visible;
			m_bpclassnm3 = dataGrid1.Columns["pclassnm3"].Visible;
		}

		/// <summary>
		/// Opens the button's context menu just below it.
		/// </summary>
		private void btnLinkWin_Click(object sender, RoutedEventArgs e)
		{
			var rbtn = sender as Button;

			rbtn.ContextMenu.IsEnabled = true;
			rbtn.ContextMenu.PlacementTarget = rbtn;
			rbtn.ContextMenu.Placement = PlacementMode.Bottom;
			rbtn.ContextMenu.IsOpen = true;
		}

		MenuItem m_LinkWinMenu = null;

		/// <summary>
		/// Records the clicked menu item in m_LinkWinMenu and passes the local newUC to
		/// ShowLinkWindow.
		/// </summary>
		private void mnuLinkWin_Click(object sender, RoutedEventArgs e)
		{
			MdiChildCommon newUC = null;
			m_LinkWinMenu = sender as MenuItem;

			ShowLinkWindow(newUC);
		}

		/// <summary>
		/// Calls the main window's MdiChildClose and MdiChildShow for the given child and hooks its
		/// ContentRendered.
		/// </summary>
		private void ShowLinkWindow(MdiChildCommon newUC)
		{
			MainWindow win = Application.Current.MainWindow as MainWindow;
			win.MdiChildClose(newUC);
			win.MdiChildShow(newUC, true, true).ContentRendered += LinkWin_ContentRendered;
		}

		/// <summary>
		/// Reads the focused product's code and name, then unhooks itself only if the linked window
		/// is visible, so otherwise it runs again on a later render.
		/// </summary>
		private void LinkWin_ContentRendered(object sender, EventArgs e)
		{
			string _code = string.Empty;
			string _name = string.Empty;

			if (m_dtTable != null && m_dtTable.Rows.Count > 0)
			{
				var dr = m_dtTable.Rows[dataGrid1.GetListIndexByRowHandle(dataGrid1.View.FocusedRowHandle)];

				_code = dr["code"].ToString();
				_name = dr["name"].ToString();
			}

			var winLink = sender as MdiChildCommon;
			if (winLink.IsVisible == false) return;

			winLink.ContentRendered -= LinkWin_ContentRendered;
		}

		/// <summary>
		/// Enter in any filter text box runs the query, as do the three handlers below.
		/// </summary>
		private void txtPname_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
			}
		}

		private void txtPnorm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
			}
		}

		private void txtRemarks_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
			}
		}

		private void txtLoadplace_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
			}
		}

		/// <summary>
		/// After a maker is chosen, the combo is refilled and set with the guard flag cleared, then
		/// the choice is saved and one query is run.
		/// </summary>
		private void btnMaker_S_Click(object sender, RoutedEventArgs e)
		{
			ProductMakerManageWindow w = new ProductMakerManageWindow(ProductMakerOrUnit.MAKER_MANGE, true);
			w.Owner = this.Owner;
			if (w.ShowDialog() == true)
			{
				m_SearchMakerYn = false;
				FillComboBoxUtil.Fill(cmbMaker, ProductMakerTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL, cmbMaker.SelectedValue);
				cmbMaker.SelectedValue = w.Code_Result;
				m_cfgForm.SetValue("cmbMaker", w.Code_Result.ToString());
				RefreshSheet();
				m_SearchMakerYn = true;
			}
		}

		/// <summary>
		/// Removes the Multi_PriceN, percentN and seqN columns for N from 1 to the highest
		/// multi_price seq; a maximum of 3 checks nine columns.
		/// </summary>
		private void DeleteMutilPrice()
		{
			string sql = string.Empty;
			int irownum = 0;

			sql = "SELECT IFNULL(MAX(a.seq),0) AS seq FROM multi_price AS a";

			if (!string.IsNullOrEmpty(GVar.Db.ExecuteScalar(sql)))
			{
				irownum = int.Parse(GVar.Db.ExecuteScalar(sql));

				for (int i = 0; i < irownum; i++)
				{
					if (dataGrid1.Columns.GetColumnByFieldName("Multi_Price" + (i + 1)) != null)
					{
						dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName("Multi_Price" + (i + 1)));
					}

					if (dataGrid1.Columns.GetColumnByFieldName("percent" + (i + 1)) != null)
					{
						dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName("percent" + (i + 1)));
					}

					if (dataGrid1.Columns.GetColumnByFieldName("seq" + (i + 1)) != null)
					{
						dataGrid1.Columns.Remove(dataGrid1.Columns.GetColumnByFieldName("seq" + (i + 1)));
					}
				}
			}
		}

		/// <summary>
		/// Saves the state, shows or hides buyprice and buyrate together, then reloads.
		/// </summary>
		private void chkBuypriceHide_Click(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue("chkBuypriceHide", chkBuypriceHide.IsChecked.ToString());

			if (chkBuypriceHide.IsChecked == true)
			{
				dataGrid1.Columns["buyprice"].Visible = false;
				dataGrid1.Columns["buyrate"].Visible = false;
			}
			else
			{
				dataGrid1.Columns["buyprice"].Visible = true;
				dataGrid1.Columns["buyrate"].Visible = true;
			}
			RefreshSheet();
		}

		/// <summary>
		/// Opens the product edit log report and calls its SetResult with 0.
		/// </summary>
		private void btnProductEditLog_Click(object sender, RoutedEventArgs e)
		{
			var ucWin = ((MainWindow)Application.Current.MainWindow).MdiChildShow(new ProductEditLogReportUC()) as ProductEditLogReportUC;

			ucWin.SetResult(0);
		}

		/// <summary>
		/// Resets the tree panel to Auto width, which Window_Closing then saves.
		/// </summary>
		private void btnInitGrid_Click(object sender, RoutedEventArgs e)
		{
			cdf_tree.Width = GridLength.Auto;
		}

		/// <summary>
		/// Selects all text when the find box gains focus.
		/// </summary>
		private void txtFind_GotFocus(object sender, RoutedEventArgs e)
		{
			txtFind.SelectAll();
		}

		private void txtFind_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var tb = sender as TextBox;

			// A click into the unfocused box is marked handled, so it places no caret that would
			// undo the select-all from GotFocus.
			if (tb != null && !tb.IsKeyboardFocusWithin)
			{
				e.Handled = true;
				txtFind.Focus();
			}
		}
	}
}
