/*
 * Searches car work orders by date range and shows each order's detail lines. The master grid
 * lists orders whose ocode equals m_ocode, joined to their customer and car; moving focus to a
 * master row loads that order's detail rows into the second grid. The first query runs once the
 * window is rendered, so callers must set m_ocode before showing it. Choosing a row by Select,
 * left double click or Enter stores its midx in ResultMasterIdx and closes with DialogResult true;
 * otherwise ResultMasterIdx stays -1. Each requery disposes the previous result table before
 * binding the new one.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using DevExpress.Xpf.Grid;
using Fenvonix.Modules;


namespace Fenvonix {
	/// <summary>
	/// CarWorkOrdFindWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CarWorkOrdFindWindow : Window {
		#region 멤버필드
		readonly string MST_TABLE_NAME;
		readonly string DET_TABLE_NAME;
		System.Data.DataTable m_dtMast = null;
		System.Data.DataTable m_dtDet = null;

		/// <summary>
		/// Stays -1 unless DataSelect succeeds; callers should read it only after the dialog
		/// returns true.
		/// </summary>
		public int ResultMasterIdx {
			get; private set;
		}

		// 외부변수
		public int m_ocode = 0;

		// 설정
		private IConfigManager m_cfgForm = null;
		private IConfigManager m_cfgGrid = null;
		#endregion


		#region 생성자
		public CarWorkOrdFindWindow() {
			InitializeComponent();
			this.ResultMasterIdx = -1;

			this.MST_TABLE_NAME = "car_workord_m";
			this.DET_TABLE_NAME = "car_workord_d";

			// The grid configuration is looked up by the form configuration's ID, and both grids
			// are styled from that same m_cfgGrid.
			this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
			this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());
		}
	
		#endregion


		#region 메소드
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			// A failed common setup closes the window before any grid is set up or queried.
			if(!GMod.WindowLoadedCommon(this, this.m_cfgForm)) {
				this.Close();
				return;
			}
			if(!InitControls()) {
				this.Close();
				return;
			}
		}


		/// <summary>
		/// Runs the first query on ContentRendered rather than Loaded, so the database call happens
		/// once the window has been drawn.
		/// </summary>
		void Window_ContentRendered(object sender, EventArgs e) {
			RefreshSheet();
		}
		

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			GMod.WindowClosingCommon(this, this.m_cfgForm);
			this.dataGrid1.MjSaveLayout();
		}


		// 키이벤트
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			switch(e.Key) {
				case Key.Escape:
					if(e.KeyboardDevice.Modifiers == ModifierKeys.None) {
						ControlsUtil.PerformClick(this.btnClose);
						e.Handled = true;
					}
					break;
				case Key.F5:	// 조회
					if(e.KeyboardDevice.Modifiers == ModifierKeys.None) {
						ControlsUtil.PerformClick(this.btnQuery);
						e.Handled = true;
					}
					break;
			}
		}
		

		private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e) {
			// Only a left-button double click selects; other buttons do nothing.
			if(e.ChangedButton != MouseButton.Left) return;
			ControlsUtil.PerformClick(this.btnSelect);
		}


		// 키다운
		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e) {
			switch(e.Key) {
				case Key.Return:	// 엔터 => 선택(확인)
					// Enter is consumed regardless of modifiers, so the grid never handles it
					// itself.
					e.Handled = true;
					ControlsUtil.PerformClick(this.btnSelect);
					break;
			}
		}
		
		
		private void btnQuery_Click(object sender, RoutedEventArgs e) {
			RefreshSheet();
		}
	

		private void btnSelect_Click(object sender, RoutedEventArgs e) {
			DataSelect();
		}


		private void btnClose_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}

		
		/// <summary>
		/// Switching between the limited and unlimited options reruns the query at once.
		/// </summary>
		private void RadioButton_Click(object sender, RoutedEventArgs e) {
			ControlsUtil.PerformClick(this.btnQuery);
		}


		private void fbCustomer_AfterFind(object sender, bool succ) {
			// A failed customer lookup leaves the current results as they are.
			if(!succ) return;

			ControlsUtil.PerformClick(this.btnQuery);
		}
		
		



		private bool InitControls() {
			// The date range starts as today, so the first query shows only today's orders.
			this.termDealdate.ToDay();

			InitSpread_Mst();
			InitSpread_Det();

			return true;
		}


		// Master 그리드 정의
		// 기본열정의
		private void InitSpread_Mst() {
			this.dataGrid1.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.PERIOD);

			this.dataGrid1.SetColumnTypeNumber("difamount", GVar.ConfigDB.OptAmtDecNum);
			this.dataGrid1.SetColumnTypeNumber("excess", GVar.ConfigDB.OptAmtDecNum);
		}


		// Detail 그리드 정의
		// 기본열정의
		private void InitSpread_Det() {
			this.dataGrid2.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.PERIOD);

			// Unit price uses the price decimal setting; discount and the amount columns use the
			// amount setting.
			this.dataGrid2.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
			this.dataGrid2.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
			this.dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);
			this.dataGrid2.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);
			this.dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);
		}


		private void RefreshSheet() {
			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("SELECT");
			sbSql.Append(" a.midx, a.dealdate, a.arrivaldate, a.outdate, c.comp_name, cc.number AS car_number");
			sbSql.Append(" , a.workmode, a.worktype, a.insurancetype");
			sbSql.Append(" , a.difamount, a.excess, a.remarks");

			// The nested parentheses chain both INNER JOINs, so orders without a matching customer
			// or car row are left out.
			sbSql.AppendFormat(" FROM (({0} AS a ", this.MST_TABLE_NAME);
			sbSql.Append(" INNER JOIN customers AS c ON a.ccode = c.code)");
			sbSql.Append(" INNER JOIN customer_car AS cc ON a.car_code = cc.code)");

			sbSql.Append(" WHERE");
			sbSql.Append(" 1 = 1");
			sbSql.AppendFormat(" and a.ocode = {0}", this.m_ocode);
			// BETWEEN includes both ends of the range, and both dates are written into the SQL as
			// quoted text.
			sbSql.AppendFormat(" and a.dealdate BETWEEN '{0}' AND '{1}'", this.termDealdate.Text1, this.termDealdate.Text2);

			// Newest midx first, so with the 10-row limit the ten highest midx values are
			// returned.
			sbSql.Append(" ORDER BY a.midx DESC");

			string strSql = sbSql.ToString();

			// 10행 제한
			if(rdoLimit0.IsChecked == true) {
				// Applied after ORDER BY is appended, so the limit keeps the first rows of the
				// sorted result.
				strSql = GVar.Db.MakeSqlLimit(strSql, 10);
			}

			if(m_dtMast != null) m_dtMast.Dispose();

			m_dtMast = GVar.Db.GetDataTable(strSql);
			this.dataGrid1.ItemsSource = m_dtMast;

			// An empty result still binds an empty table, shows a message for 1000 ms and leaves
			// focus where it was.
			if(m_dtMast.Rows.Count == 0) {
				FloatMsg.Show(Fenvonix.Properties.Resources.MSG_FIND_FAIL, false, 1000);
				return;
			}

			// Focus moves into the grid so Enter and the arrow keys act on the results straight
			// away.
			this.dataGrid1.View.Focus();
		}



		private void RefreshSheet2(DataRowView _rowv) {
			ClearDetailGrids();

			// A null row (for example a focused item that is not a DataRowView) leaves the detail
			// grid empty.
			if(_rowv == null) return;

			// A direct cast, so midx must come back as an int; a null or other numeric type would
			// throw.
			int iMIdx = (int)_rowv["midx"];

			RefreshSheet2_1(iMIdx);
		}


		private void ClearDetailGrids() {
			// Clear keeps the table bound but empties it, so the detail grid shows no rows until
			// the next load.
			if(m_dtDet != null) m_dtDet.Clear();
		}


		private void RefreshSheet2_1(int _midx) {
			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("SELECT d.*");
			sbSql.AppendFormat(" FROM {0} AS d", this.DET_TABLE_NAME);
			sbSql.AppendFormat(" WHERE d.midx = {0}", _midx);
			// Details are listed in their seq order within the chosen order.
			sbSql.Append(" ORDER BY d.seq");

			string strSql = sbSql.ToString();

			if(m_dtDet != null) m_dtDet.Dispose();

			m_dtDet = GVar.Db.GetDataTable(strSql);
			this.dataGrid2.ItemsSource = m_dtDet;
		}


		// Grid1 포커스 변경시
		private void dataGrid1_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e) {
			// A null item means no master row is focused, such as after an empty result, so the
			// old details are cleared.
			if(e.NewItem == null) {
				ClearDetailGrids();
				return;
			}
			RefreshSheet2(e.NewItem as DataRowView);
		}


		private void dataGrid1_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
			// Fills the three unbound name columns from integer codes; DBNull or an unlisted code
			// yields an empty string.
			if(e.IsGetData == true) {
				string strReturn = string.Empty;

				if(e.Column == this.col_workmode_name) {
					if(e.GetListSourceFieldValue("workmode") != System.DBNull.Value) {
						int iWorkmode = System.Convert.ToInt32(e.GetListSourceFieldValue("workmode"));
						// For example, workmode 1 is shown with the second of the three labels.
						if(iWorkmode == 0) {
							strReturn = "전장";
						} else if(iWorkmode == 1) {
							strReturn = "판금";
						} else if(iWorkmode == 2) {
							strReturn = "도장";
						}
					}
					e.Value = strReturn;
					return;
				} else if(e.Column == this.col_worktype_name) {
					if(e.GetListSourceFieldValue("worktype") != System.DBNull.Value) {
						int iWorktype = System.Convert.ToInt32(e.GetListSourceFieldValue("worktype"));
						if(iWorktype == 0) {
							strReturn = "일반";
						} else if(iWorktype == 1) {
							strReturn = "보험";
						} else if(iWorktype == 2) {
							strReturn = "정기검사";
						} else if(iWorktype == 3) {
							strReturn = "정기점검";
						} else if(iWorktype == 4) {
							strReturn = "기타";
						}
					}
					e.Value = strReturn;
					return;
				} else if(e.Column == this.col_insurancetype_name) {
					if(e.GetListSourceFieldValue("insurancetype") != System.DBNull.Value) {
						int iInstype = System.Convert.ToInt32(e.GetListSourceFieldValue("insurancetype"));
						if(iInstype == 0) {
							strReturn = "자차";
						} else if(iInstype == 1) {
							strReturn = "대물";
						}
					}
					e.Value = strReturn;
					return;
				}
			}
		}



		private void DataSelect() {
			// Negative handles mean no data row is focused, such as an empty grid or a non-data
			// row.
			int iFocredRowindHandleIdx = this.dataview.FocusedRowHandle;

			if(iFocredRowindHandleIdx < 0) {
				MessageBox.Show(Fenvonix.Properties.Resources.MSG_NOT_SELECT);
				return;
			}
			
			DataRowView rowView = this.dataGrid1.GetRow(iFocredRowindHandleIdx) as DataRowView;

			if(rowView == null) {
				MessageBox.Show(Fenvonix.Properties.Resources.MSG_NOT_SELECT);
				return;
			}

			// Setting DialogResult closes the window; the caller then reads ResultMasterIdx.
			this.ResultMasterIdx = (int)rowView.Row["midx"];

			this.DialogResult = true;
		}
		#endregion

	}
}
