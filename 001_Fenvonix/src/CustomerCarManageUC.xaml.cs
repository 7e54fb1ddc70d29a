/*
 * A customer car management screen. On load it restores the per-user form and grid settings,
 * registers the search columns, and fills the office, car category and gear combo boxes. Querying
 * builds one SELECT over customer_car joined with car_category and customers, adds each active
 * filter as an " AND ..." fragment, orders by code and binds the resulting DataTable to the grid.
 * Adding and editing open a save window, then reload only the affected row through
 * RefreshSheetRow. Deleting removes the row from the database first and then from the cached
 * table. Function keys and Escape are routed to the toolbar buttons.
 */
using DevExpress.Xpf.Printing;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

namespace Fenvonix {
	/// <summary>
	/// CustomerCarManageUC.xaml에 대한 상호 작용 논리
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public partial class CustomerCarManageUC : MdiChildCommon {
		/// <summary>
		/// Database object for the customer car table; it supplies TableName for the total count,
		/// KeyField for GetRowKey, and DeleteRow.
		/// </summary>
		CustomerCarTable m_dbObject;
		/// <summary>
		/// Total row count of the table, -1 until ContentRendered reads it; after that it is
		/// adjusted by one on each add or delete rather than re-read.
		/// </summary>
		int m_countAll = -1;
		/// <summary>
		/// Current query result bound to the grid; each query disposes and replaces it, while add,
		/// edit and delete change it in place.
		/// </summary>
		DataTable m_dtTable;

		/// <summary>
		/// Per-user configuration keyed on the class name; its ID is also used to name the grid
		/// configuration and the find-setup configuration.
		/// </summary>
		IConfigManager m_cfgForm;
		IConfigManager m_cfgGrid;
		/// <summary>
		/// Popup holding the selectable search columns; GetSQL turns the txtFind text into a
		/// condition over the columns chosen there.
		/// </summary>
		FindSetupWindow m_FindSetupWindow;
		/// <summary>
		/// Customer finder parameters shared with fbCustomers; Ocode starts as the login user's
		/// office and is replaced when cmbOffice changes.
		/// </summary>
		CustomersFindWindow.Params m_parm;
		string m_CCode = string.Empty;

		//--------------------------------------------------------------------------
		/// <summary>
		/// constructor
		/// </summary>
		//--------------------------------------------------------------------------
		public CustomerCarManageUC() {
			InitializeComponent();

			m_dbObject = new CustomerCarTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
			// The grid configuration is looked up by the form configuration's ID, so the form
			// configuration must be created first.
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
			// The find-setup window gets the database kind and its own configuration, named after
			// the form ID with a "_FindSetup" suffix.
			m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Window_Loaded
		/// </summary>
		//--------------------------------------------------------------------------
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			// If the common load step fails, the form closes before any search column or combo box
			// is set up.
			if (!LoadedCommon(m_cfgForm)) {
				Close();
				return;
			}
			searchLimitBox.Setting(m_cfgForm);

			InitSpread();

			// 조회항목콤보박스 항목
			this.m_FindSetupWindow.AddN("a.code", "코드", MjWpfForms.FindSetupWindow.OperatorType.STARTWITH, false);
			// Each column name carries an alias ("a." is customer_car), because the GetSQL output
			// is inserted into the query built by GetSqlSelect.
			this.m_FindSetupWindow.AddA("a.name", "차종", MjWpfForms.FindSetupWindow.OperatorType.LIKE, true);
			this.m_FindSetupWindow.AddA("a.number", "차량번호", MjWpfForms.FindSetupWindow.OperatorType.STARTWITH, false);			
			// Recent settings are loaded only after all three search columns are registered.
			m_FindSetupWindow.LoadRecentSetting();
			m_FindSetupWindow.Owner = this.Owner;

			// 오피스 구분
			FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);

			// 차종구분
			FillComboBoxUtil.Fill(cmbCarCate, CarCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL);

			// 미션
			FillComboBoxUtil.Fill(this.cmbColGear, GMod.GetCodeDictionary_Dt(21), FillComboBoxUtil.TopItemType.NONE, "");

			// 조회버튼클릭시 조회할 업체정보를 위해
			m_parm = new CustomersFindWindow.Params("");
			// The customer finder is limited to sale mode and to the login user's office;
			// cmbOffice_SelectionChanged later replaces Ocode.
			m_parm.BizMode = BizMode.SALE;
			m_parm.Ocode = GVar.LoginUser.OfficeCode;
			fbCustomers.Parms = m_parm;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// InitSpread
		/// </summary>
		//--------------------------------------------------------------------------
		private void InitSpread() {
			// 데이터 그리드
			dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.FlatSpread);

			// The creator and updater columns each get their own item list from the same employee
			// lookup.
			cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
			cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Window_ContentRendered
		/// </summary>
		//--------------------------------------------------------------------------
		private void Window_ContentRendered(object sender, EventArgs e) {
			// View permission is checked here instead of in Loaded, so a user without it sees the
			// form close before the first query runs.
			if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE)) {
				Close();
				return;
			}

			// Runs an initial query with the default filters so the grid is filled when the screen
			// opens.
			ControlsUtil.PerformClick(btnQuery); // 일단 처음에는 조회버튼Click 을 해주자
			// Counts every row of the table with an empty condition, whatever filters are active;
			// the count is taken after the initial query.
			m_countAll = GVar.Db.GetRowCount(m_dbObject.TableName, "", false);
		}

		private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e) {
			m_FindSetupWindow.Close();
			ClosingCommon(m_cfgForm);
			dataGrid1.MjSaveLayout(); // 그리드 컬럼 위치 변경을 실제로 유지함. UserConfig 파일에 저장하는게 아니라 AppData 밑의 메모리 파일에 저장함
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			// KeyDown 보다 PreviewKeyDown 이 먼저 일어남. 버튼컨트롤에서 전부 handled 로 처리하기때문에 KeyDown 이벤트가 일어나지 않음
			switch (e.Key) {
				// Each function key acts only when no modifier is held; for example, Ctrl+F5
				// breaks out with Handled still false, so other handlers still receive it.
				case Key.F2: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
					ControlsUtil.PerformClick(btnAdd); e.Handled = true; break;
				case Key.F3: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
					ControlsUtil.PerformClick(btnEdit); e.Handled = true; break;
				case Key.F4: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
					ControlsUtil.PerformClick(btnDel); e.Handled = true; break;
				case Key.F5: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
					ControlsUtil.PerformClick(btnQuery); e.Handled = true; break;
				case Key.F7: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
					ControlsUtil.PerformClick(btnPrint); e.Handled = true; break;
				case Key.F8: if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
					ControlsUtil.PerformClick(btnExcel); e.Handled = true; break;
				case Key.Escape:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None) {
						ControlsUtil.PerformClick(btnClose); e.Handled = true;
					} break;
			}
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnQuery_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnQuery_Click(object sender, RoutedEventArgs e) {
			this.Cursor = Cursors.Wait;

			string sql = GetSqlSelect();
			string sqlWhere = string.Empty;

			// The customer code is parsed as a long; a non-numeric code produces "a.ccode = NULL",
			// which matches no rows in SQL, so the result is empty rather than unfiltered.
			if (!string.IsNullOrEmpty(this.fbCustomers.Code)) {
				long ccode;
				sqlWhere += " AND a.ccode = " + (long.TryParse(this.fbCustomers.Code, out ccode) ? ccode.ToString() : "NULL");
			}

			// 차종구분 (첫 항목은 전체)
			if (this.cmbCarCate.SelectedIndex > 0 && this.cmbCarCate.SelectedValue != null) {
				// The category filter is a prefix match on b.code2 with the value escaped by
				// AddSlashes; for example, the value "I3" also matches "I3-1".
				sqlWhere += " AND b.code2 LIKE '" + GVar.Db.AddSlashes(this.cmbCarCate.SelectedValue.ToString()) + "%'";
			}

			// 상단우측 조회항목 (m_FindSetupWindow 참조)
			if (this.txtFind.Text != string.Empty && this.m_FindSetupWindow.SelCount() > 0) {
				sqlWhere += " AND (" + this.m_FindSetupWindow.GetSQL(this.txtFind.Text, false) + ")";
			}

			// "숨김 데이터 보기"
			if (this.cmbHideData.SelectedIndex > 0) {
				// The combo index maps to the hidden flag: index 1 gives hidden = 0 and index 2
				// gives hidden = 1, while index 0 adds no filter.
				sqlWhere += string.Format(" AND a.hidden = {0}", this.cmbHideData.SelectedIndex - 1);
			}

			if (sqlWhere != string.Empty) {
				// Every fragment starts with " AND", so Substring(4) drops only the first one; for
				// example, " AND x AND y" becomes " WHERE x AND y".
				sql += " WHERE" + sqlWhere.Substring(4);
			}

			sql += " ORDER BY a.code";

			if (this.searchLimitBox.IsChecked) {
				// The limit is applied after ORDER BY has been added, so it works on the query
				// already sorted by code.
				sql = GVar.Db.MakeSqlLimit(sql, this.searchLimitBox.GetIntValue());
			}

			// 데이터 채우기
			if (m_dtTable != null) {
				m_dtTable.Dispose();
			}
			m_dtTable = GVar.Db.GetDataTable(sql, true, false);
			// A primary key on code is set on every new table; edits and deletes later address
			// cached rows by that code.
			GVar.Db.CreateTablePrimaryKey(m_dtTable, new[] { "code" });
			dataGrid1.ItemsSource = m_dtTable;

			RefreshDataCount();

			// "조회 데이터가 한건도 없습니다" 메시지박스 주의 => 이부분이 없으면 우측으로 입력된 단어를 찾다가 한건도 없으면 m_txtSearch 에서 Focus 가 날아가버린다.
			if (m_dtTable.Rows.Count == 0 && txtFind.Text != string.Empty) {
				FloatMsg.Show("조회 결과가 한건도 없습니다.", this);
			}

			if (m_dtTable.Rows.Count > 0) {
				// The grid takes focus only when rows exist, so an empty result leaves focus in
				// the search box.
				dataGrid1.View.Focus();
			}
			this.Cursor = Cursors.Arrow;
		}

		// for select SQL, without where and order by
		private string GetSqlSelect() {			
			// Both joins are INNER, so a car without a matching category or customer row is not
			// listed; the filters depend on the aliases a, b and c.
			string sql = "SELECT a.*, " +
				"b.name AS car_cate_name, c.code1 AS ccode1, c.comp_name as cname" +
				" FROM customer_car AS a" +
				" INNER JOIN car_category b ON b.code = a.car_cate_code" +
				" INNER JOIN customers c ON a.ccode = c.code";
			return sql;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnEdit_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnEdit_Click(object sender, RoutedEventArgs e) {
			// A negative focused row handle means no row, and GetRowKey returns null for it.
			string code = GetRowKey(dataGrid1.View.FocusedRowHandle);
			if (code == null) {
				MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
				return;
			}
			DataRow dr = (dataGrid1.GetRow(dataGrid1.View.FocusedRowHandle) as DataRowView).Row;

			//수정모드로 창 호출
			bool? dialogResult = new CustomerCarSaveWindow(SaveMode.EDIT) { Owner = this.Owner, Code = code, FirstFocusFieldName = dataGrid1.CurrentColumn.FieldName }.ShowDialog();
			if (dialogResult == null || dialogResult == false)
				return;

			// The row is reloaded only when the dialog returns true; null or false leaves the grid
			// as it was.
			RefreshSheetRow(code, SaveMode.EDIT);
		}

		// on 차량 추가, 수정
		private void RefreshSheetRow(string _code, SaveMode _savemode) {
			// Reloads a single row with the same joins as the grid, so joined columns such as
			// car_cate_name stay consistent with a full query.
			string sql = GetSqlSelect() + " WHERE a.code = " + _code;
			DataRow dr = GVar.Db.GetDataRow(sql);
			// If the row is not found through the joins, the grid is left unchanged.
			if (dr == null) return;

			switch (_savemode) {
				case SaveMode.ADDNEW:
					if (m_dtTable == null) {
						// With no table loaded yet, a full query runs instead of an import.
						ControlsUtil.PerformClick(btnQuery);
						return;
					}
					m_dtTable.ImportRow(dr);
					// ImportRow appends the row at the end, so the last list index is the new row.
					dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable.Rows.Count - 1);
					m_countAll++;
					RefreshDataCount();
					break;
				case SaveMode.EDIT:
					// In edit mode the cached row's values are overwritten; the total count does
					// not change.
					GVar.Db.DataRowOverwrite(dr, m_dtTable);
					break;
			}
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnAdd_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnAdd_Click(object sender, RoutedEventArgs e) {
			if (!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.INPUT)) return;

			// The grid is refreshed through CallerHandler, which the save window invokes with a
			// code and a mode, not through the dialog result; so every result simply returns.
			bool? dialogResult = new CustomerCarSaveWindow(SaveMode.ADDNEW) {
				Owner = this.Owner,
				IsShowContinue = true,
				CallerHandler = new SaveWindowDelegate(SaveWindowHandler)
			}.ShowDialog();
			if (dialogResult == null)
				return;
			if (dialogResult == false)
				return;
		}

		// CallerHandler
		private void SaveWindowHandler(string _code, SaveMode _saveMode) {
			RefreshSheetRow(_code, _saveMode);
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnDel_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnDel_Click(object sender, RoutedEventArgs e) {
			this.Cursor = Cursors.Wait;
			DataDelete(dataGrid1.View.FocusedRowHandle);
			this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Checks run in order: DEL permission, admin flag, a selected row, user confirmation, then
		/// the database delete; any failure returns false and leaves the grid untouched.
		/// </summary>
		private bool DataDelete(int _rowHandle) {
			if(!GVar.Auth.CheckAuth(GetType().Name, AuthorityType.DEL)) {
				return false;
			}

			if (!GVar.LoginUser.IsAdmin) {
				MsgBox.ShowExclamation("[총 관리자(ADMIN)]만 사업장 삭제가 가능합니다.");
				return false;
			}

			string code = GetRowKey(_rowHandle);
			if (code == null) {
				MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
				return false;
			}

			MessageBoxResult result = MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "사업장 삭제");
			if (result == MessageBoxResult.No) {
				return false;
			}

			if (!m_dbObject.DeleteRow(code)) {
				return false;
			}

			FloatMsg.Show("자료가 삭제되었습니다.", this);
			// The cached row is removed only after the database delete has succeeded.
			GVar.Db.DataRowDelete(m_dtTable, code);
			dataGrid1.View.Focus();
			m_countAll--;
			RefreshDataCount();
			return true;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnPrint_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnPrint_Click(object sender, RoutedEventArgs e) {
			// Print permission is read from a global value key, not from this form's name.
			if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE)) {
				MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
				return;
			}

			MjDataGridPrintContent mjContent = new MjDataGridPrintContent();
			mjContent.Header.Title = this.Title;
			// The print header combines the office text and the customer finder text.
			mjContent.Header.LeftText = cmbOffice.Text + " " + this.fbCustomers.Text;
			mjContent.IsLandscape = true;
			dataGrid1.PrintDialog(mjContent);
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnExcel_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnExcel_Click(object sender, RoutedEventArgs e) {
			GMod.ExportToExcel(this.dataGrid1);
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// btnCategory_Click
		/// </summary>
		//--------------------------------------------------------------------------
		private void btnCategory_Click(object sender, RoutedEventArgs e) {				
			// The category combo is reloaded only when the category window returns true; otherwise
			// the current selection is kept.
			bool? dialogResult = new CarCategoryManageWindow() { Owner = this.Owner }.ShowDialog();
			if (dialogResult == true) {
				// 차종 구분
				FillComboBoxUtil.Fill(this.cmbCarCate, CarCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL);
			}
		}

		// 닫기
		private void btnClose_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}

		private void txtFind_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
			}
		}

		// 찾기 설정 팝업창
		private void btnFindSetup_Click(object sender, RoutedEventArgs e) {
			this.m_FindSetupWindow.ShowDialog(btnFindSetup);
		}

		private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// A selection with no removed items is the first selection made while loading, so no
			// query runs then; the other combo handlers use the same test.
			if (e.RemovedItems.Count == 0) return;
			btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		private void cmbOfficeCategory_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (e.RemovedItems.Count == 0) return;
			btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		/// <summary>
		/// 데이터 그리드에서 버튼 및 선택된 데이터 Code키 값 
		/// </summary>
		/// <param name="_rowHandle"></param>
		/// <returns></returns>
		private string GetRowKey(int _rowHandle) {
			// A negative handle stands for no row, so callers get null.
			if (_rowHandle < 0) return null;

			DataRowView drV = dataGrid1.GetRow(_rowHandle) as DataRowView;
			return drV.Row[m_dbObject.KeyField].ToString();
		}

		private void RefreshDataCount() {
		}

		// Grid - 행 더블클릭시 수정창 띄우기
		private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e) {
			// Only a left-button double-click opens the editor.
			if (e.ChangedButton != MouseButton.Left) return;
			ControlsUtil.PerformClick(btnEdit);
		}

		// 행위치에서 엔터키 입력시
		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				// Enter is marked handled so the grid does not also process it, and then the
				// editor opens.
				e.Handled = true;
				ControlsUtil.PerformClick(btnEdit);
			}
		}

		// 엑셀 내보내기 (참고 https://documentation.devexpress.com/WPF/DevExpress.Xpf.Grid.GridControlBase.ExportToXlsx.dip)
		bool ExportToExcel(MjDataGrid _dataGrid, bool _isXlsxType = false) {
			bool succ = false;
			if (_dataGrid.VisibleRowCount == 0) {
				MessageBox.Show("엑셀로 보낼 데이터가 없습니다.\n자료 조회 후 엑셀로 보내세요.", "엑셀 내보내기");
				return false;
			}

			if (MessageBox.Show("엑셀로 자료를 내보내기 하시겠습니까?", "엑셀 내보내기",
				 MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No) {
				return false;
			}

			// 임시 폴더에 저장하는 파일명을 생성
			string tempDir = AppDomain.CurrentDomain.BaseDirectory + @"ExpExcel";
			if (!System.IO.Directory.Exists(tempDir)) {
				System.IO.Directory.CreateDirectory(tempDir);
			}
			string filePath = tempDir + "\\Exp" + DateTime.Now.ToString("yyMMdd_HHmmss");
			if (_isXlsxType) {
				filePath += ".xlsx";
			} else {
				filePath += ".xls";
			}

			// 엑셀로 저장
			TableView view = _dataGrid.View as TableView;
			if (view == null) {
				MessageBox.Show("Error: TableView 타입이 아닙니다.");
				return false;
			}
			// 엑셀 내보내기 진행 (formatting 할 때 엑셀에 문제가 되는 부분 감춤)
			view.ShowHorizontalLines = false;
			view.ShowVerticalLines = false;

			// xlsx
			if (_isXlsxType) {
				// The gridline option is turned off in the export options as well as on the view.
				var xlsxOp = new DevExpress.XtraPrinting.XlsxExportOptions();
				xlsxOp.ShowGridLines = false;
				try {
					view.ExportToXlsx(filePath, xlsxOp);
					succ = true;
				} catch (Exception _ex) { GMod.ExceptionCommon(_ex); }
			}
			// xls (* xls 는 70000 행을 넘으면 저장 불가)
			else {
				var xlsOp = new DevExpress.XtraPrinting.XlsExportOptions();
				xlsOp.ShowGridLines = false;

				try {
					view.ExportToXls(filePath, xlsOp);
					succ = true;
				} catch (Exception _ex) { GMod.ExceptionCommon(_ex); }
			}
			// Either export path that threw ends up here with one failure message.
			if (!succ) {
				MessageBox.Show("엑셀 내보내기를 실패했습니다.", "엑셀 내보내기");
				return false;
			}

			try {
				// If Excel cannot be started, only a message is shown, and true is still returned
				// because the file was written.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("excel.exe", filePath) { UseShellExecute = true });
			} catch (Exception _ex) {
				MessageBox.Show("엑셀이 내컴퓨터에 설치되어 있는지 확인바랍니다.\n" + _ex.Message, "ExportToExcel Error!");
			}
			return succ;
		}

		// 차량 분류 콤보박스 선택 변경 시
		private void cmbCarCate_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (e.RemovedItems.Count == 0) return;
			btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
		}

		// 차량 분류 돋보기 버튼 클릭
		private void btnCarCate_Click(object sender, RoutedEventArgs e) {
			// Opens the category popup in search mode.
			CarCategoryPopUpWindow window = new CarCategoryPopUpWindow(CarCategoryPopUpWindow.ProductType.SEARCH);
			window.Owner = this.Owner;
			bool? dialogResult = window.ShowDialog();
			// Setting the returned sub code as the selection fires cmbCarCate_SelectionChanged
			// when the value differs, which re-runs the query.
			if (dialogResult != null && dialogResult == true) {
				// ex) "I3-1"
				cmbCarCate.SelectedValue = window.Code2_Sub_Result;
			}
		}	

		////////////////////////////////////////////////////////////
		private void fbCustomers_AfterFind(object sender, bool succ) {
			// An empty customer code clears the cached rows instead of querying every customer.
			if(this.fbCustomers.Code == string.Empty) {
				m_dtTable.Clear();
				return;
			}
			m_CCode = this.fbCustomers.Code;
			ControlsUtil.PerformClick(btnQuery);
		}

		// 오피스 변경 시
		private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (e.RemovedItems.Count == 0) return;
			// Changing office clears the chosen customer text and the cached rows if a customer
			// was set.
			if(this.fbCustomers.Code != string.Empty) {
                this.fbCustomers.Text = string.Empty;
                m_dtTable.Clear();
            }			
			// The new office code is parsed as an int and handed back to the finder for its next
			// search.
			m_parm.Ocode = int.Parse(this.cmbOffice.SelectedValue.ToString());
			this.fbCustomers.Parms = m_parm;
		}
		////////////////////////////////////////////////////////////

		private void dataGrid1_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
			// 컬러표시 칼럼
			if (e.Column.FieldName == "color_display"
				   && e.IsGetData) {
				// color_code is parsed as an int and split into four bytes by BitConverter in
				// machine byte order; on little-endian, 0x11223344 gives bytes 44, 33, 22, 11, so
				// A=0x44, R=0x33, G=0x22 and B=0x11.
				byte[] bis = BitConverter.GetBytes(int.Parse(e.GetListSourceFieldValue("color_code").ToString()));

				System.Windows.Media.Color color = new System.Windows.Media.Color();
				color.A = bis[0];
				color.R = bis[1];
				color.G = bis[2];
				color.B = bis[3];

				e.Value = color;
			}
		}
	}
}
