/*
 * Lets the user link each other office to a customer record for the office picked in cmbOffice,
 * storing the links in the ocustlink table. On load the office combo is filled; once rendered, the
 * window checks INPUT authority and RefreshSheet lists every other office with its current link.
 * Typing in the cname cell opens the customer finder in the validate handler, which writes the
 * chosen codes into the row, and the value-changed handler then inserts or updates the link
 * through RecSave. Deletion removes the links for the selected rows. The combo's selected value is
 * the "from" office in every query.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
	public partial class OfficesCustLinkWindow : Window
	{
		/// <summary>
		/// Form settings; its ID is needed to load the grid settings, so it must be loaded first in
		/// the constructor.
		/// </summary>
		IConfigManager m_cfgForm = null;
		IConfigManager m_cfgGrid = null;
		/// <summary>
		/// Code of the selected office, set on load and on combo change and passed to the customer
		/// finder.
		/// </summary>
		private Int32 m_Ocode = 0;
		/// <summary>
		/// Current grid source; RefreshSheet disposes it before replacing it.
		/// </summary>
		private System.Data.DataTable m_dtTable = null;

		public OfficesCustLinkWindow()
		{
			this.InitializeComponent();
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
			m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if(!this.InitControls())
			{
				this.Close();
			}		

			InitSpread();
		}

		private bool InitControls()
		{
			if(!GMod.WindowLoadedCommon(this, m_cfgForm))
			{
				return false;
			}

			//본사 대표만 조회
			if (GVar.ConfigDB.AddonOfficesDirector)
			{
				// With AddonOfficesDirector set only head-office division offices are listed,
				// otherwise all; the login user's office is preselected.
				FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, (int)OfficesTable.Division.HQ), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);
			}
			else
			{
				FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, (int)OfficesTable.Division.ALL), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);
			}

			// Requires the fill to have left a selection; int.Parse throws on an empty or
			// non-numeric value.
			m_Ocode = int.Parse(this.cmbOffice.SelectedValue.ToString());

			// Non-admins stay fixed on their own office.
			if (!GVar.LoginUser.IsAdmin)
			{
				this.cmbOffice.IsEnabled = false;
			}

			return true;
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Authority is checked before the first query, so a user without it never sees data.
			if(!GVar.Auth.CheckAuth("OfficesManageUC", AuthorityType.INPUT, false, true, true))
			{
				this.Close();
				return;
			}

			RefreshSheet();
		}

		private void InitSpread()
		{
			this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.DETAIL_VIEW,
				MjWpfControls.MjDataGrid.CustomSummaryType.OLD_MONEY_REVENUE);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Saves form settings, then the grid layout.
			GMod.WindowClosingCommon(this, m_cfgForm);
			this.dataGrid1.MjSaveLayout();
		}

		/// <summary>
		/// Turns a value into an integer SQL literal, or "NULL" when it is null or not a whole
		/// number: 12 gives "12", "3.5" and "abc" give "NULL".
		/// </summary>
		private static string ToSqlNumber(object _value)
		{
			long lValue;
			if (_value == null || !long.TryParse(_value.ToString(), out lValue))
			{
				return "NULL";
			}
			return lValue.ToString();
		}

		/// <summary>
		/// Builds a query over every office except the selected one. It is left-joined to its links
		/// from the selected office, so an unlinked office still appears with null customer
		/// columns. Example: selected 1, offices 1, 2, 3, link 1→3 to customer 50: rows for 2
		/// (nulls) and 3 (ccode 50).
		/// </summary>
		private string GetSqlSelect()
		{
			string strQuery = string.Empty;

			strQuery += "SELECT a.code AS ocode, a.comp_name, d.ocode_to, d.ccode, d.code1 AS ccode1, d.comp_name AS cname";
			strQuery += " FROM offices AS a";
			strQuery += " LEFT JOIN (SELECT b.ocode_to, b.ccode, c.comp_name, b.ocode_from, c.code1";
			// The ocode_from filter sits in the inner join condition rather than the WHERE, which
			// keeps unlinked offices in the result.
			strQuery += " FROM ocustlink as b INNER JOIN customers AS c ON (b.ccode = c.code and b.ocode_from = " + ToSqlNumber(cmbOffice.SelectedValue) + ")) AS d";
			strQuery += " ON a.code = d.ocode_to";
		    //타 사업장은 모두 표시
			strQuery += " WHERE a.code <> " + ToSqlNumber(cmbOffice.SelectedValue);

			return strQuery;
		}

		private void RefreshSheet()
		{
			string strQuery = GetSqlSelect();
			string strWhere = string.Empty;

			if(strWhere != string.Empty)
			{
				strQuery += " WHERE" + strWhere.Substring(4);
			}
			strQuery += " ORDER BY a.code";

			if(m_dtTable != null)
			{
				m_dtTable.Dispose();
			}

			m_dtTable = GVar.Db.GetDataTable(strQuery, true, false);

			dataGrid1.ItemsSource = m_dtTable;

			// An empty result shows a short message and leaves focus where it was.
			if(m_dtTable.Rows.Count == 0)
			{
				FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false, 1000);
				return;
			}

			dataGrid1.View.Focus();
			// Puts the cursor on the first column IsTabStopColumn accepts, which is cname.
			dataGrid1.CurrentColumn = dataGrid1.GetFirstTabColumn(IsTabStopColumn);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// After confirmation, deletes the link for each selected row, keyed by the selected office
		/// and the row's ocode, advancing the progress dialog. The first statement that affects no
		/// rows stops the loop and returns false; earlier deletions stay done. An office row with
		/// no link also affects no rows.
		/// </summary>
		private bool DataDelete()
		{
			bool blnIsCompleted = true;

			string strQuary = string.Empty;
			string sxError = string.Empty;

			if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "연결 해제", false) == System.Windows.MessageBoxResult.No)
			{
				return false;
			}

			double iTotalCount = double.Parse(dataGrid1.SelectedItems.Count.ToString());

			MjWpfForms.ProgressDialog dlgProgress = new ProgressDialog();
			dlgProgress.Show(this.Owner, "사업장-거래처 지정 해제중...", iTotalCount);

			foreach (DataRowView iRow in dataGrid1.SelectedItems)
			{
				strQuary = @"DELETE FROM ocustlink WHERE ocode_from = " + ToSqlNumber(cmbOffice.SelectedValue);
				strQuary += " AND ocode_to = " + ToSqlNumber(iRow["ocode"]);

				dlgProgress.Increase();

				if (GVar.Db.ExecuteNonQuery(strQuary) <= 0)
				{
					this.Cursor = Cursors.Arrow;
					dlgProgress.Close();

					blnIsCompleted = false;
					break;
				}
			}

			dlgProgress.Close();

			return blnIsCompleted;
		}

		private void btnDel_Click(object sender, RoutedEventArgs e)
		{
			// Needs DEL authority and a selection; after DataDelete the grid is reloaded whether
			// or not it succeeded.
			if(!GVar.Auth.CheckAuth("OfficesManageUC", AuthorityType.DEL, false, true, true))
			{
				return;
			}

			if(dataGrid1.SelectedItems.Count == 0)
			{
				System.Windows.MessageBox.Show("선택된 내역이 없습니다.");
				return;
			}

			this.Cursor = Cursors.Wait;

			if(DataDelete())
			{
				FloatMsg.Show("자료가 삭제되었습니다.", this, false, 1000);
			}

			this.Cursor = Cursors.Arrow;
			RefreshSheet();
		}

		private void cmbOffice_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// The first selection made while the combo is filled has no removed items, so it does
			// not trigger a refresh; the initial load happens in ContentRendered.
			if(e.RemovedItems.Count == 0)
			{
				return;
			}

			m_Ocode = int.Parse(this.cmbOffice.SelectedValue.ToString());
			RefreshSheet();
		}

		private void dataGrid1_CurrentColumnChanged(object sender, DevExpress.Xpf.Grid.CurrentColumnChangedEventArgs e)
		{
			if(!this.IsInitialized)
			{
				return;
			}

			// When Enter lands on a column other than cname, the view moves on, so Enter walks
			// straight to the editable column.
			if (Keyboard.IsKeyDown(Key.Return) || ( dataGrid1.IsEnterKeyPressed))
			{
				if (!IsTabStopColumn(e.NewColumn.FieldName))
				{
					dataview.MoveNextCell();
				}
			}
		}

		private bool IsTabStopColumn(string _fieldName)
		{
			switch (_fieldName)
			{
				case "cname":
					return true;
				default:
					return false;
			}
		}



		/// <summary>
		/// Opens the customer finder seeded with the typed text, scoped to m_Ocode and allowing a
		/// new entry. On a pick, writes code1 and code into the row and shows comp_name in the
		/// editor; on cancel, hides the editor.
		/// </summary>
		private void GridColumn_CName_Validate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			DataRowView drv = (DataRowView)e.Row;

			CustomersFindWindow.Params prms = new CustomersFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
			prms.Ocode = m_Ocode;
			prms.IsAllowAddNew = true;

			System.Data.DataRow dr = CustomersTable.ShowFindWindow(new CustomersTable.DataFind(), prms, Window.GetWindow(this));

			if (dr != null)
			{
				drv["ccode1"] = dr["code1"];
				drv["ccode"] = dr["code"];

				this.dataGrid1.View.ActiveEditor.EditValue = dr["comp_name"];
			}
			else
			{
				this.dataGrid1.View.HideEditor();
			}
		}

		private void tableView1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
			{
				return;
			}

			if (this.dataGrid1.View.ActiveEditor == null)
			{
				return;
			}

			if (!(new string[] { "cname" }).Contains(this.dataGrid1.CurrentColumn.FieldName))
			{
				return;
			}

			string strValue = string.Empty;     //수정전
			string strEditValue = string.Empty;
			if (this.dataGrid1.GetFocusedValue() != null)
			{
				strValue = this.dataGrid1.GetFocusedValue().ToString();
			}
			if (this.dataGrid1.View.ActiveEditor != null && this.dataGrid1.View.ActiveEditor.EditValue != null)
			{
				strEditValue = this.dataGrid1.View.ActiveEditor.EditValue.ToString();
			}
			
			//모두 지웠나?
			if(strValue == string.Empty && strEditValue == string.Empty)
			{
				this.dataGrid1.View.ActiveEditor.EditValue = 1;
				this.dataGrid1.View.ActiveEditor.EditValue = string.Empty;
			}


		}

		private void Grid_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
		{
			//변경된내용저장
			if (e.OldValue == e.Value)
			{
				return;
			}

			DataRow dr;
			dr = ((System.Data.DataRowView)e.Row).Row;
			int iRow = this.dataGrid1.GetListIndexByRowHandle(e.RowHandle);

			// Only cname edits are saved; the validate handler has already put ccode into the same
			// row.
			if (e.Column.FieldName != "cname")
			{
				return;
			}

			if (!RecSave(dr))
			{
				FloatMsg.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.", false, 1000);
				return;
			}

			FloatMsg.Show("자료가 저장되었습니다.", false, 1000);
		}

		/// <summary>
		/// Returns false without a query when ccode is empty or "0". Otherwise it counts links for
		/// the pair (selected office, row ocode): none gives an INSERT stamping the user as creator
		/// and updater, and one or more gives an UPDATE of ccode. It is false if the statement
		/// affects no rows.
		/// </summary>
		private bool RecSave(DataRow dt)
		{
			string strQuery = string.Empty;

			if (dt["ccode"].ToString().Equals("") || dt["ccode"].ToString().Equals("0"))
			{
				return false;
			}

			//신규
			if (GVar.Db.GetRowCount("ocustlink", " ocode_from=" + ToSqlNumber(cmbOffice.SelectedValue) + " AND ocode_to = " + ToSqlNumber(dt["ocode"]), false) <= 0)
			{
				strQuery = string.Empty;
				strQuery = "INSERT INTO ocustlink";
				strQuery += "(ocode_from, ocode_to, ccode, data_created, data_creator, data_updated, data_updater) VALUES (";
				strQuery += ToSqlNumber(cmbOffice.SelectedValue);
				strQuery += "," + ToSqlNumber(dt["ocode"]);
				strQuery += "," + ToSqlNumber(dt["ccode"]);
				strQuery += ", NOW()";
				strQuery += "," + GVar.LoginUser.UserCode.ToString();
				strQuery += ", NOW()";
				strQuery += "," + GVar.LoginUser.UserCode.ToString();
				strQuery += ")";
			}
			else
			{
				strQuery = string.Empty;
				strQuery = "UPDATE ocustlink SET";
				strQuery += " ccode = " + ToSqlNumber(dt["ccode"]);
				strQuery += ", data_updated = NOW()";
				strQuery += ", data_updater = " + GVar.LoginUser.UserCode.ToString();
				strQuery += " WHERE ocode_from = " + ToSqlNumber(cmbOffice.SelectedValue);
				strQuery += " AND ocode_to = " + ToSqlNumber(dt["ocode"]);
			}

			if (GVar.Db.ExecuteNonQuery(strQuery) <= 0)
			{
				return false;
			}


			return true;
		}

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			MsgBox.ShowInformation(
				"▣사업장-거래처 연결이란?\n\n"
				+ "본사에서 대리점간의 거래시 거래내역을\n\n"
				+ "정비등록(본사)과 매입등록(대리점)에 각각 중복으로 입력해야 하는데,\n\n"
				+ "이를 간편하게 하기 위한 설정입니다.\n\n"
				+ "즉, 본사에서 정비등록후 대리점의 매입으로 쉽게 복사하기 위한\n\n"
				+ "정보를 설정하는 과정입니다.\n\n"
				+ "이기능을 사용하기 위해선 다음과 같은 절차대로 등록하세요.\n\n"
				+ " 1. 관리자로그인후 관리할 모든 대리점을 거래처관리와 사업장관리에 각각 등록하세요.\n\n"
				+ " 2. 사업장-거래처연결설정(본화면)에서 각사업장에 해당거래처를 지정하세요.\n\n"
				+ " 3. 연습삼아 대리점으로 정비처리를 해보세요.\n\n"
				+ " 4. 정비전표상단에 [사업장입고] 버튼을 눌러 복사를 합니다.\n\n"
				+ " 5. 대리점으로 로그인후 매입자료가 등록된 것을 확인할수 있습니다.", 
				GMod.GetApplicationProductName());
		}
		
		
		
		
		
	}
}
