/*
 * Lets the user search for and pick a payment kind for a cash book entry, built as one UNION ALL
 * query over a single cash row, the credit cards and bankbooks of the given Ocode, and
 * code_dictionary entries. The constructor sets up the configs and the helper, Loaded fills the
 * controls and the search text, and ContentRendered runs the first query. FindWindowHelper runs
 * each query and decides after the first one whether to close or select at once. It also holds the
 * selected rows that the result getters return.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using ZalneVia;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;

namespace Fenvonix {
	public partial class CashBookSubCodeFindWindow : Window, IFindWindow {
		/// <summary>
		/// Input for the window: FindText from the base class seeds the search box, and Ocode
		/// limits the card and bankbook rows; Ocode defaults to 0.
		/// </summary>
		public class Params : FindWindowParamsBase {
			public Int32 Ocode { get; set; }

			public Params(string _findText = "") : base( _findText) {
				Ocode = 0;
			}
		}

		Params m_parms;
		FindWindowHelper m_helper;
		MjWpfForms.FindSetupWindow m_FindSetupWindow;
		CashBookSubCodeTable m_dbObject;

		IConfigManager m_cfgForm;											// 이 폼에 대한 설정화일 관리자 클래스의 참조값
		IConfigManager m_cfgGrid;											// 그리드에 대한 설정화일 관리자 클래스의 참조값

		public CashBookSubCodeFindWindow( object _parms) {
			InitializeComponent();
			// Anything that is not a Params, including null, falls back to an empty search with
			// Ocode 0.
			if (_parms == null || !(_parms is Params)) {
				m_parms = new Params("");
			} else {
				m_parms = (Params)_parms;
			}
			string sCallType = GetType().Name;
			m_dbObject = new CashBookSubCodeTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig( sCallType);
			// The grid settings are keyed by the form settings' ID, and the find setup settings by
			// that same ID plus "_FindSetup".
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
			m_FindSetupWindow = new MjWpfForms.FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));
			// AddLocalColumns is handed to the helper as a callback that adds the computed
			// type_name column to the result table.
			m_helper = new FindWindowHelper(this, dataGrid1, "경비 결제구분", m_dbObject, m_FindSetupWindow, m_cfgForm, "a", AddLocalColumns);
		}

		private void Window_Loaded( object sender, RoutedEventArgs e) {
			if (!InitControls()) {
				Close();
				return;
			}
		}

		//================================================================================================
		// 그리드 초기화
		//================================================================================================
		void InitSpread() {
			dataGrid1.SetMjStyle( m_cfgGrid, this, PARAM.GRID_STYLE.UPDATE);
		}

		private void Window_ContentRendered(object sender, EventArgs e) {
			// The grid is filled before FormShownCommon is called, so its result (for example
			// SELECTED, which selects at once) can act on rows that are already loaded.
			RefreshSheet(true);
			switch (m_helper.FormShownCommon(m_parms)) {
				case FindWindowHelper.FindResult.NONE:
					break;
				case FindWindowHelper.FindResult.CLOSE:
					Close();
					break;
				case FindWindowHelper.FindResult.SELECTED:
					DataSelect();
					break;
				case FindWindowHelper.FindResult.SHOW_ADDNEW:
					Close();
					break;
				case FindWindowHelper.FindResult.SHOW_DIALOG:
					break;
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// The find setup window is created by this window and closed with it; the grid layout
			// is saved last.
			m_FindSetupWindow.Close();
			GMod.WindowClosingCommon( this, m_cfgForm);
			dataGrid1.MjSaveLayout();
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			switch (e.Key) {
				case Key.Escape:
					// Esc and F5 act only when no modifier key is held, and they go through the
					// same buttons a click would use.
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None) {
						ControlsUtil.PerformClick(btnClose);
						e.Handled = true;
					}
					break;
				case Key.F5:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None) {
						ControlsUtil.PerformClick(btnQuery);
						e.Handled = true;
					}
					break;
			}
		}

		void btnQuery_Click(object sender, RoutedEventArgs e) {
			RefreshSheet();
		}

		void btnSelect_Click(object sender, RoutedEventArgs e) {
			DataSelect();
		}

		void btnClose_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e) {
			if (e.ChangedButton != MouseButton.Left) {
				return;
			}
			ControlsUtil.PerformClick(btnSelect);
		}

		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				// Marked handled before the click so the grid does not also act on Enter itself.
				e.Handled = true;
				ControlsUtil.PerformClick( btnSelect);
			}
		}

		private void txtFind_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			if (e.Key == Key.Return) {
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
			}
		}
		//================================================================================================
		// 이 윈도우와 연관된 컨트롤들을 초기화시킵니다.
		//================================================================================================
		private bool InitControls() {
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				return false;
			}
			InitSpread();
			// Runs on Loaded, which comes before ContentRendered, so the first query already uses
			// the caller's FindText.
			txtFind.Text = m_parms.FindText;
			return true;
		}

		//================================================================================================
		// 그리드 데이터 갱신합니다.
		//================================================================================================
		void RefreshSheet(bool _isFirstQuery = false) {
			var sValue = txtFind.Text.Trim();
			StringBuilder sb = new StringBuilder();

			// The cash row comes from DUAL and is included only when the search text is empty or
			// exactly '현금'. When it is left out, the builder is still empty at this point, so no
			// UNION ALL is put before the card query.
			if( sValue == string.Empty || sValue == "현금") {
				sb.Append("SELECT '0-0' AS code, 0 AS type_code, 0 AS subcode, '현금' AS subname FROM DUAL");
			}
			if( sb.Length > 0) {
				sb.Append(" UNION ALL ");
			}
			// Each branch builds code as "type-sub": card nidx 5 gives '1-5', bankbook nidx 7
			// gives '2-7', and cash is fixed at '0-0'.
			sb.Append("SELECT CONCAT('1-', nidx) AS code, 1 AS type_code, nidx AS subcode, name AS subname FROM credit_card");
			sb.AppendFormat(" WHERE ocode = {0}", m_parms.Ocode);
			sb.Append(" AND hidden = 0");
			if( sValue != string.Empty) {
				sb.AppendFormat(" AND name LIKE '%{0}%'", GVar.Db.AddSlashes( sValue));
			}

			if (sb.Length > 0) {
				sb.Append(" UNION ALL ");
			}
			sb.Append("SELECT CONCAT('2-', a.nidx) AS code, 2 AS type_code, a.nidx AS subcode, CONCAT(b.bankalias, ' ', a.name) AS subname FROM bankbook AS a");
			sb.Append(" INNER JOIN bank AS b ON a.bankcode = b.code");
			sb.AppendFormat(" WHERE a.ocode = {0}", m_parms.Ocode);
			sb.Append(" AND a.hidden = 0");
			if (sValue != string.Empty) {
				// A bankbook matches on either its bank alias or its own name, and its label is
				// the alias and the name joined by a space.
				sb.AppendFormat(" AND (b.bankalias LIKE '%{0}%' OR a.name LIKE '%{0}%')", GVar.Db.AddSlashes(sValue));
			}

			// Dictionary rows are added unless the search text is exactly '현금'. Their type_code is
			// the dictionary code itself, always above 4, so they sort after cash, cards and
			// bankbooks.
			if (sValue == string.Empty || sValue != "현금") {
				if (sb.Length > 0) {
					sb.Append(" UNION ALL ");
				}
				sb.Append("SELECT CONCAT(code, '-', code) AS code, code AS type_code, 0 AS subcode, name AS subname ");
				sb.Append("FROM code_dictionary ");
				sb.Append("WHERE cate_code = 6 and code > 4 AND hidden = 0 ");
				if (sValue != string.Empty) {
					sb.AppendFormat(" AND name LIKE '%{0}%'", GVar.Db.AddSlashes(sValue));
				}
			}
			// Sorts by column position: type_code first, then subname, then subcode.
			sb.Append(" ORDER BY 2, 4, 3");

			m_helper.RefreshSheetCommon( sb.ToString(), false);
		}

		void AddLocalColumns( DataTable _dtTable) {			// 테이블 생성이 완료된 후 컬럼을 추가
			// Expression column: type codes 0, 1 and 2 get the cash, card and bankbook labels, and
			// any other type_code, meaning a dictionary row, shows its own subname.
			_dtTable.Columns.Add("type_name", typeof(string), "IIF(type_code = 0, '현금', IIF(type_code = 1, '카드', IIF(type_code = 2, '통장', subname )))");
		}

		//====================================================================================
		// [확인] 버튼을 누른 것과 동일한 처리를 합니다.
		//====================================================================================
		bool DataSelect() {
			// Reached from the select button, from Enter and double-click through that button, and
			// directly when FormShownCommon returns SELECTED.
			return m_helper.DataSelectCommon();
		}

		/// <summary>
		/// The result getters only pass on state kept in the helper.
		/// </summary>
		public DataRow GetResultRow() {
			return m_helper.GetResultRowCommon();
		}

		public DataTable GetResultTable() {
			return m_helper.SelectedDataTable;
		}

		public string GetResultCallType() {
			return m_helper.CallType;
		}

	}
}
