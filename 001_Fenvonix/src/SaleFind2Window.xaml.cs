/*
 * Searches earlier sale or purchase detail lines of one customer and office so the caller can pick
 * lines, with the quantity still open for return. The constructor fixes the table names from
 * BizMode and keeps the caller's Params. Window_Loaded sets up the filters and grid, and
 * ContentRendered runs the first query. RefreshSheet builds the SQL and binds the result to the
 * grid. A select button click, double click or Enter goes to DataSelect, which uses
 * GetSelectedDataTable to keep only rows dated no later than Params.Dealdate that still have
 * quantity left, and records the first of them in ResultDataRow.
 */
using ZalneVia;
using MjWpfControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;


using Fenvonix.Modules;
using Fenvonix.DbObject;
using DevExpress.Xpf.Grid;

namespace Fenvonix
{
	//
	// 판매/구매 공유 항목
	//

	public partial class SaleFind2Window : Window
	{
		/// <summary>
		/// Search input from the caller: office and customer fix the scope, Dealdate ends the
		/// default period, FindText pre-fills the product finder, and MastIndex excludes one master
		/// (-1 means none).
		/// </summary>
		public class Params
		{
			public int OfficeCode { get; set; }
			public int CustCode { get; set; }
			public string CustName { get; set; }
			public int MastIndex { get; set; }
			public DateTime Dealdate { get; set; }
			public string FindText { get; set; }
			public bool IsMultiSelect { get; set; }
		}

		/// <summary>
		/// Assigned only in the constructor; they hold either the buy_m/buy_d or the sale_m/sale_d
		/// table names used in RefreshSheet.
		/// </summary>
		readonly string MST_TABLE_NAME;
		readonly string DET_TABLE_NAME;

		private DataTable m_dtTableMain;

		BizMode m_bizMode;
		readonly Params m_Parm;

		private IConfigManager m_cfgForm;
		private IConfigManager m_cfgGrid;

		public int ResultMasterIdx { get; private set; }
		public int ResultDetailSeq { get; private set; }
		public DataRow ResultDataRow { get; private set; }

		#region 생성자
		public SaleFind2Window(BizMode _bizMode, Params _parm)
		{
			InitializeComponent();

			// -1 marks that nothing has been chosen yet; ResultDataRow is filled later by
			// GetSelectedDataTable.
			this.ResultMasterIdx = -1;
			this.ResultDataRow = null;
			m_Parm = _parm;
			m_bizMode = _bizMode;

			if (m_bizMode == BizMode.BUY)
			{
				// Name is set to the mode text, so BUY and SALE instances carry different names.
				this.Name = BizMode.BUY.ToString(); 
				MST_TABLE_NAME = "buy_m";
				DET_TABLE_NAME = "buy_d";
			}
			else
			{
				this.Name = BizMode.SALE.ToString();
				MST_TABLE_NAME = "sale_m";
				DET_TABLE_NAME = "sale_d";
			}

			m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + _bizMode.ToString(), 1);
			// The grid layout config is keyed on the form config's ID, so it follows the same
			// per-mode split.
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
		}
		#endregion

		#region Window

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { this.Close(); return; }
			if (!InitControls()) { this.Close(); return; }
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// When FindText pre-filled the product box, the product lookup runs first, and its
			// AfterFind handler starts the query on success; otherwise the query runs directly.
			if (this.fbProduct.Text != string.Empty)
			{
				fbProduct.DoFind(false);
				return;
			}
			RefreshSheet();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			GMod.WindowClosingCommon(this, m_cfgForm);
			// Saves the grid's column layout alongside the window settings on close.
			this.dataGrid1.MjSaveLayout();
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Escape:
					// Esc and F5 act only without modifier keys, so key combinations pass through
					// to other handlers.
					if(e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						ControlsUtil.PerformClick(btnClose);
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
			}
		}
		#endregion

		
		#region dataview grid
		private void dataView1_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
		{
			// Only a left-button double click selects; other buttons are ignored.
			if (e.ChangedButton != System.Windows.Input.MouseButton.Left) return;
			ControlsUtil.PerformClick(btnSelect);
		}

		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Enter is consumed here so the grid does not move to the next row before the
			// selection runs.
			if (e.Key == Key.Return)
			{
				e.Handled = true;
				ControlsUtil.PerformClick(btnSelect);
				return;
			}
		}

		#endregion

	

		#region Buttons Click

		private void btnQuery_Click(object sender, RoutedEventArgs e)
		{
			RefreshSheet();
		}

		private void btnSelect_Click(object sender, RoutedEventArgs e)
		{
			DataSelect();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	
		#endregion

		private void RadioButton_Click(object sender, RoutedEventArgs e)
		{
			ControlsUtil.PerformClick(btnQuery);
		}

		private void fbCustomer_AfterFind(object sender, bool succ)
		{
			// A failed lookup does not re-run the query, so the grid keeps its previous result.
			if (!succ) return;
			ControlsUtil.PerformClick(btnQuery);
		}

		private void fbProduct_AfterFind(object sender, bool succ)
		{
			if (!succ) return;
			ControlsUtil.PerformClick(btnQuery);
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter runs the query and keeps focus in the same box; any other key goes to
			// MyMoveFocus.
			TextBox txt = sender as TextBox;
			if(e.Key == Key.Return)
			{
				ControlsUtil.PerformClick(btnQuery);
				e.Handled = true;
				txt.Focus();
				return;
			}

			ControlsUtil.MyMoveFocus(sender, e);
			return;
		}


		// 거래번호 입력여부에 따라 기간, 적요 컨트롤 비활성처리
		private void txtDealListNum_TextChanged(object sender, TextChangedEventArgs e)
		{
			// RefreshSheet ignores the period and remark filters whenever a deal number is
			// entered, so they are disabled to match; the early return skips updates when the
			// state is unchanged.
			bool bIsUsed = this.txtDealListNum.Text == string.Empty;
			if (this.termDate.IsEnabled == bIsUsed)
				return;

			this.termDate.IsEnabled = bIsUsed;
			this.txtMstRemarks.IsEnabled = bIsUsed;
			this.txtDetRemarks.IsEnabled = bIsUsed;
		}


		#region Initialize

		bool InitControls()
		{
			//날짜
			this.termDate.SelectedDate1 = m_Parm.Dealdate.AddDays(-30);
			// The default search period is the 30 days up to Params.Dealdate, e.g. 2024-03-31
			// gives 2024-03-01 to 2024-03-31.
			this.termDate.SelectedDate2 = m_Parm.Dealdate;

            //거래처
            CustomersFindWindow.Params fwPar = new CustomersFindWindow.Params("");
			fwPar.BizMode = m_bizMode;
			this.fbCustomer.Parms = fwPar;
			this.fbCustomer.SetTextCode(m_Parm.CustCode, m_Parm.CustName);
			// The customer is fixed by the caller and cannot be changed here, because RefreshSheet
			// always filters on it.
			this.fbCustomer.IsEnabled = false;

			this.fbProduct.Text = m_Parm.FindText;

			//SpreadInit
			InitSpread1();
			// Hides the total column on purchases for users without permission to see buy prices.
			if(m_bizMode == BizMode.BUY && !GVar.Auth.IsShowBuyPrice)
			{
				dataGrid1.SetColumnHidden("sumtot", true);
			}
			return true;
		}


		private void InitSpread1()
		{
			// Both combo columns get their own list of employees, used for the creator and updater
			// codes.
			dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.NORMAL, MjDataGrid.CustomSummaryType.NORMAL, true);
			cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
			cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
			
			//컬럼별 포멧 (매장별 적용 - OPTION)
			dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);
			dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);

			if (!this.m_Parm.IsMultiSelect)
			{
				dataGrid1.SelectionMode = MultiSelectMode.MultipleRow;
				this.dataView1.RetainSelectionOnClickOutsideCheckBoxSelector = true;
				// The checkbox selector column is shown only when IsMultiSelect is true.
				this.dataView1.ShowCheckBoxSelectorColumn = false;
			}
			else
			{
				dataGrid1.SelectionMode = MultiSelectMode.Row;
				this.dataView1.RetainSelectionOnClickOutsideCheckBoxSelector = false;
				this.dataView1.ShowCheckBoxSelectorColumn = true;
			}
		}
		#endregion



		#region void RefreshSheet()
		void RefreshSheet()
		{
			// A partial deal number under 12 characters is refused before any query; the length is
			// checked before hyphens are stripped, so "1234-5678" (9 chars) is rejected.
			if (txtDealListNum.Text != string.Empty && txtDealListNum.Text.Length < 12)
			{
				MsgBox.ShowInformation("거래번호 전체를 다 입력해야 조회가능합니다.");
				txtDealListNum.Focus();
				return;
			}

			StringBuilder sbSql = new StringBuilder();
			sbSql.Append("select m.dealdate, m.dealnum");
			sbSql.Append(", d.scode, d.charge_code");
			sbSql.Append(", d.pcode, d.pname, d.pnorm, d.qty, d.qty AS input_qty");
			// The left join matches detail lines whose origin_midx/origin_seq point at this line;
			// their quantities are negative, so the negated sum is the amount already returned,
			// e.g. -3 and -2 give 5. It is NULL when nothing points at the line.
			sbSql.Append(", SUM(d2.qty) * -1 AS ret_qty");
			sbSql.Append(", d.price, d.sup_amt, d.vat, d.dc, d.tot_amt");
			sbSql.Append(", d.tax_type, d.remarks, d.midx, d.seq");
			sbSql.Append(", d.data_created, d.data_creator, d.data_updated, d.data_updater");
			sbSql.Append(", p.code1 AS pcode1, p.code2 AS pcode2, p.unit, k.name AS maker_name, p.stock_mng_yn");
			sbSql.Append(", p.remarks AS prod_remarks, pd.buyprice, pd.baseprice");
			sbSql.Append(", e.name AS charge_name");
			sbSql.Append(", s.name as sname");
			sbSql.AppendFormat(" from {0} m", MST_TABLE_NAME);
			sbSql.AppendFormat(" inner join {0} d on m.midx = d.midx", DET_TABLE_NAME);
			sbSql.Append(" inner join product_m p on d.pcode=p.code");
			sbSql.AppendFormat(" inner join product_d pd on (p.code=pd.pcode and pd.ocode={0})", m_Parm.OfficeCode);
			sbSql.Append(" inner join employees e on d.charge_code=e.code");
			sbSql.Append(" inner join storehouses s on d.scode=s.code");
			sbSql.Append(" inner join product_maker k on p.maker_code=k.code");
			sbSql.AppendFormat(" left join {0} d2 on d.midx = d2.origin_midx and d.seq = d2.origin_seq", DET_TABLE_NAME);

			if (this.txtDealListNum.Text != string.Empty)
			{
				// With a deal number given, only that number is searched and the period and remark
				// filters are skipped entirely.
				sbSql.AppendFormat(" WHERE m.dealnum = '{0}'", GVar.Db.AddSlashes(this.txtDealListNum.Text.Replace("-", ""))); // 하이픈 제거해서 질의
			}
			else
			{
				sbSql.AppendFormat(" WHERE m.dealdate BETWEEN '{0}' AND '{1}'", termDate.Text1, termDate.Text2);
				if (txtMstRemarks.Text != string.Empty)
				{
					sbSql.AppendFormat(" AND m.remarks LIKE '%{0}%'", GVar.Db.AddSlashes(txtMstRemarks.Text));
				}
				if (txtDetRemarks.Text != string.Empty)
				{
					sbSql.AppendFormat(" AND d.remarks LIKE '%{0}%'", GVar.Db.AddSlashes(txtDetRemarks.Text));
				}
			}
			

			// Each remaining condition starts with AND, which works because both branches above
			// always add a WHERE clause.
			sbSql.AppendFormat(" AND m.ccode = {0}", fbCustomer.Code);
			if(this.fbProduct.Code != string.Empty)
			{
				sbSql.AppendFormat(" AND d.pcode = {0}", this.fbProduct.Code);
			}
			sbSql.AppendFormat(" AND m.ocode = {0}", m_Parm.OfficeCode);
			if (this.m_Parm.MastIndex != -1)
			{
				sbSql.AppendFormat(" AND m.midx <> {0}", m_Parm.MastIndex);
			}
			// Only positive-quantity lines of slip type 0 are listed, so return lines themselves
			// never appear as candidates.
			sbSql.Append(" AND d.qty > 0");
			sbSql.Append(" AND d.slip_type = 0");


			// Every non-aggregated column from the select list is grouped, so each original line
			// yields one row with its summed return quantity.
			sbSql.Append(" GROUP BY m.dealdate, m.dealnum");
			sbSql.Append(", d.scode, d.charge_code");
			sbSql.Append(", d.pcode, d.pname, d.pnorm, d.qty");
			sbSql.Append(", d.price, d.sup_amt, d.vat, d.dc, d.tot_amt");
			sbSql.Append(", d.tax_type, d.remarks, d.midx, d.seq");
			sbSql.Append(", d.data_created, d.data_creator, d.data_updated, d.data_updater");
			sbSql.Append(", p.code1, p.code2, p.unit, k.name");
			sbSql.Append(", p.remarks, pd.buyprice, pd.baseprice");
			sbSql.Append(", e.name");
			sbSql.Append(", s.name");
			sbSql.Append(", p.stock_mng_yn");
		    sbSql.Append(" ORDER BY m.dealdate, d.midx, d.seq");
			string sSql = sbSql.ToString();

			// The old table is cleared before a new one is bound; the grid then takes the freshly
			// loaded table.
			if (m_dtTableMain != null) m_dtTableMain.Clear();

			m_dtTableMain = GVar.Db.GetDataTable(sSql, true);
			dataGrid1.ItemsSource = m_dtTableMain;

			if(m_dtTableMain.Rows.Count == 0)
			{
				MjWpfForms.FloatMsg.Show("검색된 결과가 없습니다.");
				return;
			}
			// Focus moves to the grid only when rows were found, so Enter can select immediately.
			this.dataGrid1.View.Focus();
		}

		#endregion


		#region void DataSelect()
		void DataSelect()
		{
			// The check runs through the filtered selection, so rows dated after Dealdate or with
			// nothing left to return count as not selected.
			if (GetSelectedDataTable().Rows.Count == 0)
			{
				System.Windows.MessageBox.Show("선택된 항목이 없습니다.");
				return;
			}

			// A focused row is also required; the dialog closes with true only when both checks
			// pass.
			var rowIdx = dataView1.FocusedRowHandle;
			var row = dataGrid1.GetRow(rowIdx) as DataRowView;
			if (row == null)
			{
				System.Windows.MessageBox.Show("선택된 자료가 없습니다.");
				return;
			}

			this.DialogResult = true;
		}

		/// <summary>
		/// Returns a table with the grid's schema holding the selected rows that still qualify, and
		/// sets input_qty on each to the quantity still returnable.
		/// </summary>
		public DataTable GetSelectedDataTable()
		{
			DataTable dtTable = new DataTable();
			var itemsSource = dataGrid1.ItemsSource as DataTable;
			// Without a bound DataTable the result is an empty table with no columns.
			if (itemsSource != null) dtTable = itemsSource.Clone();

			System.Collections.IList selItemList = dataGrid1.SelectedItems;
			foreach (DataRowView rowView in selItemList)
			{
				if(rowView == null)
				{
					continue;
				}

				// 매입 선택시 잔량에 매출일자가 매입일 이후인 항목 제외
				DateTime dealdateSale = (DateTime)rowView["dealdate"];
				// Lines dated after the caller's Dealdate are skipped, because a return cannot
				// predate the original deal.
				if (dealdateSale.CompareTo(m_Parm.Dealdate) > 0)
				{
					continue;
				}

				// A NULL ret_qty means nothing was returned yet; e.g. qty 10 with ret_qty 5 leaves
				// 5, and lines at 0 or below are skipped.
				double dRetQty = rowView["ret_qty"] == DBNull.Value ? 0d : (double)rowView["ret_qty"];
				double dAbleRetQty = (double)rowView["qty"] - dRetQty;				
				if (dAbleRetQty <= 0d)
				{
					continue;
				}

				// The remaining quantity is written into the grid's own row as well as the copy
				// imported below.
				rowView["input_qty"] = dAbleRetQty;

				// Only the first qualifying row is kept, and later calls do not replace it once it
				// is set.
				if (ResultDataRow == null)
				{
					ResultDataRow = rowView.Row;
				}

				dtTable.ImportRow(rowView.Row);
			}

			return dtTable;
		}

		#endregion
    }
}
