/*
 * Provides a search-and-pick window for bank account records, reading bankbook rows joined to
 * their bank. The constructor sets up the parameters, the table object, the configs and a shared
 * FindWindowHelper. Window_Loaded registers the searchable columns, and Window_ContentRendered
 * runs the first query, then acts on the helper's verdict: close, select at once, or open the add
 * dialog. Queries go through RefreshSheet, which builds the extra WHERE and ORDER BY text for the
 * helper. Add and edit open BankbookSaveWindow and refresh only the saved row, and callers read
 * the outcome through the GetResult methods.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

using ZalneVia;
using MjWpfForms;

using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
	/// <summary>
	/// BankbookFindWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class BankbookFindWindow : Window, IFindWindow
	{
		public class Params : FindWindowParamsBase
		{
			public bool IsShowHiddenData { get; set; }	// 숨김 자료 보이기/감추기
			public int Ocode { get; set; }				// 지사구분
			public Params(string _findText = "") : base(_findText)
			{
				Ocode = 0;
				IsAllowAddNew = true;
			}
		}

		Params m_parms;
		FindWindowHelper m_helper;
		FindSetupWindow m_FindSetupWindow;
		BankbookTable m_dbObject;

		IConfigManager m_cfgForm;
		IConfigManager m_cfgGrid;

		public BankbookFindWindow(object _parms)
		{
			InitializeComponent();

			// Any argument that is not a Params, including null, falls back to a default Params
			// with Ocode 0 and adding allowed.
			if (_parms == null || !(_parms is Params)) {
				m_parms = new Params();
			}
			else {
				m_parms = (Params)_parms;
			}

			var className = GetType().Name;

			m_dbObject = new BankbookTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(className, 1);
			// The grid config is keyed by the form config's ID, so m_cfgForm must be created
			// first.
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

			m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
			// The alias "a" passed here must match the bankbook alias used in GetSqlSelect and in
			// the search fields.
			m_helper = new FindWindowHelper(this, dataGrid1, "부품", m_dbObject, m_FindSetupWindow, m_cfgForm, "a");
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the common load check fails, the window closes before any search setup runs.
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				Close();
				return;
			}

			searchLimitBox.Setting(m_cfgForm);

			InitSpread();

			// The column names use the a/b aliases from GetSqlSelect; LoadRecentSetting runs only
			// after every field is registered, so saved choices can map onto them.
			m_FindSetupWindow.AddN("a.nidx",	"코드", FindSetupWindow.OperatorType.EqualTo, false);
			m_FindSetupWindow.AddA("b.bankalias",	"은행명", FindSetupWindow.OperatorType.Contains);
			m_FindSetupWindow.AddA("a.acntnumber",	"계좌번호", FindSetupWindow.OperatorType.Contains);
			m_FindSetupWindow.AddA("a.name",		"계좌명",	FindSetupWindow.OperatorType.Contains);
			m_FindSetupWindow.AddA("a.remarks",		"비고",	FindSetupWindow.OperatorType.Contains);
			m_FindSetupWindow.LoadRecentSetting();

			m_FindSetupWindow.Owner = this;

			// 시작시 파라미터로 전달 받은 문자열이 있으면 그것을 넣도록 한다.
			txtFind.Text = m_parms.FindText;
		}

		private void InitSpread()
		{
			dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.Find);

			cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
			cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// 이 창이 완전히 떠서 화면에 모두 출력 되었을때 조회 하도록 한다.
			RefreshSheet(true);

			// The first query has already run, so the helper can decide on the loaded rows.
			switch (m_helper.FormShownCommon(m_parms))
			{
				case FindWindowHelper.FindResult.CLOSE:
					Close();
					return;
				case FindWindowHelper.FindResult.SELECTED:
					{
						DataSelect();
						return;
					}
				case FindWindowHelper.FindResult.SHOW_ADDNEW:
					// The add dialog opens only with INPUT authority on BankbookManageUC; without
					// it the window closes with no message.
					if (!GVar.Auth.CheckAuth("BankbookManageUC", AuthorityType.INPUT, _isShowMsg: false, _adminValue: true)) {
						Close();
					}
					else {
						// The new record is selected only when the save succeeds, but the window
						// closes in both cases.
						if (DataAdd())
						{
							DataSelect();
						};
						Close();
					}
					return;
			}

			// Focus goes to txtFind only when the option is on and the stored position is "0";
			// bool.Parse throws if the stored text is not true or false.
			if (bool.Parse(m_cfgForm.GetValue("기본커서사용여부", false.ToString())))
			{
				if (GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0")) == 0) {
					txtFind.Focus();
				}
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// 검색설정윈도우 닫기
			m_FindSetupWindow.Close();

			GMod.WindowClosingCommon(this, m_cfgForm);
			dataGrid1.MjSaveLayout();
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.F2:
					// Any modifier, such as Ctrl+F2, leaves the key unhandled for other handlers.
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None) {
						break;
					}

					ControlsUtil.PerformClick(btnAdd);
					e.Handled = true;
					break;
				case Key.F3:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None) {
						break;
					}

					ControlsUtil.PerformClick(btnEdit);
					e.Handled = true;
					break;
				case Key.F5:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
					{
						break;
					}

					ControlsUtil.PerformClick(btnQuery);
					e.Handled = true;
					break;
				case Key.Escape:
					if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
					{
						break;
					}

					ControlsUtil.PerformClick(btnClose);
					e.Handled = true;
					break;
			}
		}

		private void btnQuery_Click(object sender, RoutedEventArgs e)
		{
			RefreshSheet();
		}

		private void btnSelect_Click(object sender, RoutedEventArgs e)
		{
			DataSelect();
		}

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			DataAdd();
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			DataEdit(dataGrid1.View.FocusedRowHandle);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnFindSetup_Click(object sender, RoutedEventArgs e)
		{
			m_FindSetupWindow.ShowDialog(btnFindSetup);
		}

		private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
		{
			// Only a left-button double-click selects a row.
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			ControlsUtil.PerformClick(btnSelect);
		}

		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Enter:
					e.Handled = true;
					ControlsUtil.PerformClick(btnSelect);
					break;
			}
		}

		private void txtFind_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Enter:
					// 바로 조회
					ControlsUtil.PerformClick(btnQuery);
					e.Handled = true;
					break;
			}
		}

		public DataRow GetResultRow()
		{
			return m_helper.GetResultRowCommon();
		}

		///<summary>
		///선택한 행 목록을 테이블 형태로 리턴한다.
		///행이 없으면 빈 테이블을 리턴
		///</summary>
		public DataTable GetResultTable()
		{
			return m_helper.SelectedDataTable;
		}

		public string GetResultCallType()
		{
			return m_helper.CallType;
		}

		private string GetSqlSelect()
		{
			string sSql = "SELECT a.*, b.code, b.bankalias" +
				" FROM bankbook as a" +
				" INNER JOIN bank as b ON a.bankcode=b.code";
			return sSql;
		}

		private void RefreshSheet(bool _isFirstQuery = false)
		{
			// where1 - 추가 condition 줄때
			string where1 = string.Empty;
			
			// 숨김 필드가 있으면 숨김사용여부로 필터한다.
			if (!m_parms.IsShowHiddenData) {
				// Each condition begins with " AND" so it can be appended to the helper's WHERE
				// clause; for example, hidden data off, Ocode 0 and office 3 give " AND a.hidden =
				// 0 AND a.ocode = 3".
				where1 += " AND a.hidden = 0";
			}

			if (m_parms.Ocode > 0) {
				where1 += " AND a.ocode = " + m_parms.Ocode;
			}
			else {
				// When Ocode is not positive, results are limited to the logged-in user's office.
				where1 += " AND a.ocode = " + GVar.LoginUser.OfficeCode;
			}

			bool isCut = bool.Parse(m_cfgForm.GetValue("검색시공백무시", false.ToString()));

			string orderby = string.Empty;
			// Any stored value other than "0" sorts by line and then nidx ("a.line, a.nidx"); "0"
			// sorts by nidx alone.
			if (m_cfgForm.GetValue("통장검색_정렬방법", "0") != "0")
			{
				orderby += "a.line, ";
			}
			orderby += "a.nidx";

			m_helper.RefreshSheetCommon(
				_sqlSelect: GetSqlSelect(),
				_sqlWhere: where1,
				_findWord: txtFind.Text,
				_searchLimitBox: searchLimitBox,
				isFirstQuery: _isFirstQuery,
				_orderBy: orderby,
				_isIgnoreSpace: isCut
			);
		}

		/// <summary>
		/// 한 행을 신규로 추가하거나 수정한 경우에는 이 함수를 이용하여 출력시킨다.
		/// </summary>
		private void RefreshSheetRow(string _code, SaveMode _savemode)
		{
			// 통장은 nidx로 찾는다
			string orderby = "a.nidx";

			// The saved row is located by the nidx column and merged into the grid without
			// re-running the full query.
			m_helper.RefreshSheetRowCommon(
				_sqlSelect: GetSqlSelect(),
				_code: _code,
				_savemode: _savemode,
				_columnname: orderby
			);
		}

		private bool DataSelect()
		{
			return m_helper.DataSelectCommon();
		}

		private bool DataAdd()
		{
			// New and edited records use the login office, not m_parms.Ocode.
			int OfficeCode = GVar.LoginUser.OfficeCode;

			var winSave = new BankbookSaveWindow(SaveMode.ADDNEW, OfficeCode)
			{
				Owner = this,
				txtName = { Text = m_parms.FindText }
			};

			// 수정창이 잘 저장되었으면
			if (winSave.ShowDialog() != true) return false;

			var code = winSave.Code;

			RefreshSheetRow(code, SaveMode.ADDNEW);	// 신규로 입력된 것은 바로 출력시킨다.
			return true;
		}

		private bool DataEdit(int _rowHandle)
		{
			var code = m_helper.GetRowKey(_rowHandle);
			// With no key for the focused row, the user is told to select a row and nothing opens.
			if (code == null)
			{
				MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
				return false;
			}

			int OfficeCode = GVar.LoginUser.OfficeCode;

			var winSave = new BankbookSaveWindow(SaveMode.EDIT, OfficeCode)
			{
				Owner = this,
				Code = code
			};

			// 수정창이 잘 저장되었으면
			if (winSave.ShowDialog() != true) return false;

			RefreshSheetRow(code, SaveMode.EDIT);	// 수정된 것은 바로 출력시킨다.
			return true;
		}

		// 오프라인 모드에서는 변경 작업을 숨긴다.
		private void visibleSetOfOfflineMode()
		{
			// Only the buttons are collapsed here; the F2/F3 keys reach them through PerformClick.
			btnAdd.Visibility = Visibility.Collapsed;
			btnEdit.Visibility = Visibility.Collapsed;
		}

		private void btnOption_Click(object sender, RoutedEventArgs e)
		{
			bool? rev = new BankbookFindOptionWindow(m_cfgForm) { Owner = this }.ShowDialog();

			// The search limit box reloads from the config only when the option dialog is
			// accepted.
			if (rev == true)
			{
				searchLimitBox.Setting(m_cfgForm);
			}
		}
	}
}
