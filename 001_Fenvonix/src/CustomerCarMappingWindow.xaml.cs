/*
 * Shows a caller-supplied table in an editable grid so that each row can be matched to a customer
 * car. The caller assigns m_dtTable, and Loaded binds it and opens an editor on the first column
 * that can be edited. Validating the company name cell opens a car find window fixed to the row's
 * reserve_ccode customer and copies the first chosen car into ccode, car_code and comp_name. The
 * close button warns when any row still has an empty ccode, and otherwise returns DialogResult
 * true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Data;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;
using ZalneVia;

namespace Fenvonix {
	public partial class CustomerCarMappingWindow : Window {
		/// <summary>
		/// Read only on Loaded, so a table assigned after that is never bound to the grid.
		/// </summary>
		public DataTable m_dtTable;

		IConfigManager m_cfgForm;                                           // 이 폼에 대한 설정화일 관리자 클래스의 참조값
		IConfigManager m_cfgGrid;                                           // 그리드에 대한 설정화일 관리자 클래스의 참조값
		DataTable m_CustFindedTable;
		
		public CustomerCarMappingWindow() {
			InitializeComponent();
			string sCallType = GetType().Name;
			m_cfgForm = GMod.GetUserConfig(sCallType);
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
		}

		private void btnClose_Click(object sender, RoutedEventArgs e) {
			// IsCancel is set first and is reset only when the user chooses to stay.
			btnClose.IsCancel = true;
			for (int i = 0; i < dataGrid1.VisibleRowCount; i++) {
				string sCCode = dataGrid1.GetCellValue(i, "ccode")?.ToString() ?? "";
				// A null cell counts as unmapped. The loop stops at the first unmapped row, so the
				// question is asked at most once.
				if (sCCode == "") {
					if (MessageBox.Show("매핑하지 않은 자료가 존재합니다. 창을 닫으시겠습니까?\n\n※차량번호를 매핑하지 않은 예약내역은 정비처리되지 않습니다.", "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) {
						btnClose.IsCancel = false;
						return;
					} else {
						break;
					}
				}
			}
			DialogResult = true;
		}

		private void dataview_GotFocus(object sender, RoutedEventArgs e) {
			if (m_dtTable != null && m_dtTable.Rows.Count >= 1) {
				if (dataview.ActiveEditor == null) dataview.ShowEditor();
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				Close();
				return;
			}

			InitSpread();

			if (m_dtTable != null) {
				dataGrid1.ItemsSource = m_dtTable;

				if (dataGrid1.VisibleRowCount > 0) {
					var column = dataGrid1.Columns["comp_name"];
					column.Focus();
					dataview.VisibleColumns[column.VisibleIndex].Focus();
					dataview.FocusedRowHandle = 0;
					dataview.Focus();
					
					// Tries the visible columns in order and stops at the first one whose editor
					// actually opens.
					foreach (var col in dataview.VisibleColumns) {
						dataview.FocusedColumn = col;
						dataview.ShowEditor();
						if (dataview.ActiveEditor != null) break;
					}
				}
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			GMod.WindowClosingCommon(this, m_cfgForm);
			dataGrid1.MjSaveLayout();
		}

		private void dataGrid1_CurrentColumnChanged(object sender, DevExpress.Xpf.Grid.CurrentColumnChangedEventArgs e) {
			if (!IsInitialized) return;
		}

		void InitSpread() {
			dataGrid1.SetMjStyle(m_cfgGrid, this, PARAM.GRID_STYLE.UPDATE);
		}

		private void col_comp_name_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e) {
			var view = (e.Row as DataRowView);
			string sValue = e.Value?.ToString() ?? "";
			if (sValue == "") {
				// Clearing the text of a mapped row clears its ccode and car_code and ends here.
				// Empty text on an unmapped row still opens the find window, with no search text.
				if ((view["ccode"]?.ToString() ?? "") != "") {
					dataGrid1.SetCellValue(e.RowHandle, col_ccode, "");
					dataGrid1.SetCellValue(e.RowHandle, col_car_code, "");
					dataGrid1.View.ActiveEditor.EditValue = "";
					return;
				}
			}

			CustomerCarFindWindow.Params fParam = new CustomerCarFindWindow.Params("");
			fParam.FindText = sValue;
			fParam.CCode = view["reserve_ccode"].ToString();
			fParam.CustomerName = CustomersTable.GetName(view["reserve_ccode"].ToString(), GVar.Db);
			// IsCustFix keeps the search on the reservation's own customer.
			fParam.IsCustFix = true;

			IFindBox fbControl = new CustomerCarTable.DataFind();
			m_CustFindedTable = TableBase.ShowMuitiFindWindow(fbControl, fParam, GetWindow(this));

			// Cancelling or finding nothing closes the editor and leaves the row's values
			// unchanged.
			if( m_CustFindedTable == null || m_CustFindedTable.Rows.Count <= 0) {
				dataGrid1.View.HideEditor();
				return;
			}

			// Only the first selected car is used, even when several are returned.
			DataRow row = m_CustFindedTable.Rows[0];

			dataGrid1.SetCellValue(e.RowHandle, col_ccode, row["ccode"].ToString());
			dataGrid1.SetCellValue(e.RowHandle, col_car_code, row["code"].ToString());
			dataGrid1.SetCellValue(e.RowHandle, col_comp_name, row["cname"].ToString());

			dataGrid1.View.ActiveEditor.EditValue = row["number"]; 
		}

		private void dataview_PreviewKeyDown(object sender, KeyEventArgs e) {
			if (e.Key != Key.Return) return;
			
			if (dataGrid1.View.ActiveEditor == null) return;

			if (!(new[] { "car_number" }.Contains(dataGrid1.CurrentColumn.FieldName))) return;

			string sFocusedValue = string.Empty;
			string sEditValue = string.Empty;

			if (dataGrid1.GetFocusedValue() != null) sFocusedValue = dataGrid1.GetFocusedValue().ToString();

			if (dataGrid1.View.ActiveEditor != null) {
				if (dataGrid1.View.ActiveEditor.EditValue != null) sEditValue = dataGrid1.View.ActiveEditor.EditValue.ToString();
			}

			// Acts only on Enter in an open car_number editor when both the stored value and the
			// edited value are empty; the editor value is set to 1 and then back to empty.
			if (sFocusedValue == string.Empty && sEditValue == string.Empty) {
				dataGrid1.View.ActiveEditor.EditValue = 1;
				dataGrid1.View.ActiveEditor.EditValue = string.Empty;
			}
		}
	}
}
