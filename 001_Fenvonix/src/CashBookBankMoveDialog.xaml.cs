/*
 * Records a transfer as a pair of cash-book rows. Index 0 is the outgoing (outlay) side and index
 * 1 the incoming (income) side, and each side has its own office, cash type, subcode, account and
 * detail controls, grouped into parallel arrays. InitControls builds those arrays and restores the
 * last-used choices from per-user config, keyed by the login office code. It then applies any
 * bank-log entry handed in earlier through SetBankCode. Saving validates both sides, builds two
 * rows that share one date and amount, and inserts them in order. When continue-save is checked,
 * the form resets from config instead of closing, and SaveSettings writes the choices back when
 * the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fenvonix.DbObject;
using Fenvonix.Properties;
using Fenvonix.Modules;
using Fenvonix.UserControls;

using ZalneVia;
using MjWpfControls;
using MjWpfForms;

namespace Fenvonix
{
	/// <summary>
	/// CashBookBankMoveDialog.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CashBookBankMoveDialog : Window
	{
		/// <summary>
		/// When true, the continue-save checkbox is shown with its last stored state; otherwise it
		/// is hidden and forced off, so every successful save closes the dialog.
		/// </summary>
		public bool EnableContinueSave { get; set; }

		/// <summary>
		/// Per-user settings store for this window type, read on load and written on close, on
		/// reset reads and on checkbox clicks.
		/// </summary>
		IConfigManager m_cfgForm;
		/// <summary>
		/// Parallel arrays indexed 0 for the outgoing side and 1 for the incoming side; they are
		/// filled in InitControls and stay null if the window never got that far.
		/// </summary>
		string[] titles;
		MjComboBox[] cmbOffices;
		MjComboBox[] cmbCashTypes;
		MjComboBox[] cmbSubcodes;
		FindBox[] fbCashbookAcnts;
		MjTextBox[] txtDetails;
		/// <summary>
		/// Values from SetBankCode; m_iType chooses which side (0 or 1) receives the bank-log code,
		/// subcode and detail.
		/// </summary>
		int m_iType;
		string m_sAmount;
		string m_sSubCode;
		string m_sDate;
		string m_sDetail;
		/// <summary>
		/// Credit-card and bankbook subcodes for all offices, loaded once and filtered in memory by
		/// FillComboSubcode.
		/// </summary>
		DataTable m_dtSubCodes;
		/// <summary>
		/// Empty means no bank-log entry was supplied; InitControls and AssignData both test this
		/// before using the other SetBankCode values.
		/// </summary>
		string m_sBankLogCode = string.Empty;
		public CashBookBankMoveDialog()
		{
			InitializeComponent();

			m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the common load routine refuses, the window closes before InitControls runs,
			// leaving the control arrays null, which SaveSettings checks for.
			if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
			{
				Close();
				return;
			}

			InitControls();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Settings are written before the common closing routine on every close path,
			// including cancel.
			SaveSettings();
			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
			{
				Fenvonix.Modules.ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// After a failed save the dialog stays open with the user's input intact.
			if (!DoSave()) return;

			if (chkContinueSave.IsChecked == true)
			{
				// Continue mode reloads stored defaults and clears per-entry fields instead of
				// closing, so several transfers can be entered in one session.
				ResetData();
			}
			else
			{
				this.DialogResult = true;
			}
		}

		bool InitControls()
		{
			titles = new string[] { "지출", "수입" };
			cmbOffices = new MjComboBox[] { cmbOfficeOut, cmbOfficeIn };
			cmbCashTypes = new MjComboBox[] { cmbCashTypeOut, cmbCashTypeIn };
			cmbSubcodes = new MjComboBox[] { cmbSubcodeOut, cmbSubcodeIn };
			fbCashbookAcnts = new FindBox[] { fbCashbookAcntOut, fbCashbookAcntIn };
			txtDetails = new MjTextBox[] { txtDetailOut, txtDetailIn };

			// Subcodes must be loaded before the cash-type restore below, because changing a cash
			// type fires the selection handler, which filters m_dtSubCodes.
			LoadAllSubCodes();

			// Keys are prefixed with the login office code, so each office keeps its own choices;
			// for office "12", side 0's office is stored under "12_cmbOffice_0". The office
			// fallback is the login office code itself.
			string sLastValKey = GVar.LoginUser.OfficeCodeStr;
			for (int i = 0; i < 2; i++)
			{
				int ocode = int.Parse(m_cfgForm.GetValue(string.Format("{0}_cmbOffice_{1}", sLastValKey, i), sLastValKey));
				FillComboBoxUtil.Fill(cmbOffices[i], OfficesTable.GetFillComboBoxData(false, (int)OfficesTable.SpecialValue.NONE), FillComboBoxUtil.TopItemType.NONE, ocode);

				var parms = new CashBookAccountsFindWindow.Params("");
				// Side 0 searches account section 1 and side 1 searches section 0.
				parms.Section = i == 0 ? 1 : 0;
				fbCashbookAcnts[i].Parms = parms;
				string cd = m_cfgForm.GetValue(string.Format("{0}_fbCashbookAcnt_cd_{1}", sLastValKey, i), string.Empty);
				if (cd != string.Empty)
				{
					string tx = m_cfgForm.GetValue(string.Format("{0}_fbCashbookAcnt_tx_{1}", sLastValKey, i), string.Empty);
					fbCashbookAcnts[i].SetTextCode(cd, tx);
				}

				int cashcode = int.Parse(m_cfgForm.GetValue(string.Format("{0}_cmbCashType_{1}", sLastValKey, i), cmbCashTypes[i].SelectedIndex.ToString()));
				// A stored index is applied only if it differs from the current one and lies
				// within the item count; applying it fires cmbCashType_SelectionChanged, which
				// refills the subcode list.
				if (cashcode != cmbCashTypes[i].SelectedIndex && cashcode >= 0 && cashcode < cmbCashTypes[i].Items.Count)
				{
					cmbCashTypes[i].SelectedIndex = cashcode;
				}

				string stcode = m_cfgForm.GetValue(string.Format("{0}_cmbSubcode_{1}", sLastValKey, i), string.Empty);
				if (stcode != string.Empty)
				{
					// The stored subcode is applied only when the list already has a selection,
					// that is, after a refill has put items in it.
					if (cmbSubcodes[i].SelectedValue != null && cmbSubcodes[i].SelectedValue.ToString() != stcode)
					{
						cmbSubcodes[i].SelectedValue = int.Parse(stcode);
					}
				}

			}

			dtpDate.ToDay();

			// When a stored outgoing account was restored, focus goes straight to the amount.
			if (fbCashbookAcntOut.Code != string.Empty)
			{
				txtAmount.Focus();
			}

			// SetBankCode values override the restored defaults on the side named by m_iType: 0
			// means outgoing and anything else incoming.
			if (m_sBankLogCode != string.Empty)
			{
				if (m_iType == 0)
				{
					cmbSubcodeOut.SelectedValue = m_sSubCode;
					txtDetailOut.Text = m_sDetail;
				}
				else
				{
					cmbSubcodeIn.SelectedValue = m_sSubCode;
					txtDetailIn.Text = m_sDetail;
				}
				txtAmount.Text = m_sAmount;
				dtpDate.SelectedText = m_sDate;
			}

			// Payment kinds from code_dictionary category 6 with code above 4 are appended after
			// the combo's existing items; each combo gets its own ComboBoxItem because a WPF
			// element can have only one parent.
			DataTable dtCode = GVar.Db.GetDataTable(this.GetPaymentSqlSelect(), true, false);

			if (dtCode != null && dtCode.Rows.Count > 0)
			{
				foreach (DataRow dr in dtCode.Rows)
				{
                    ComboBoxItem comboItem1 = new ComboBoxItem();
                    ComboBoxItem comboItem2 = new ComboBoxItem();

                    comboItem1.Tag = dr["code"].ToString();
					comboItem1.Content = dr["name"].ToString();

					comboItem2.Tag = dr["code"].ToString();
					comboItem2.Content = dr["name"].ToString();

					this.cmbCashTypeIn.Items.Add(comboItem1);
					this.cmbCashTypeOut.Items.Add(comboItem2);
				}
			}

			if (EnableContinueSave)
			{
				chkContinueSave.Visibility = Visibility.Visible;
				// The continue flag uses one key shared by all offices, not the office-prefixed
				// keys.
				chkContinueSave.IsChecked = bool.Parse(m_cfgForm.GetValue("통장이동_계속_등록하기", "false"));
			}
			else
			{
				chkContinueSave.Visibility = Visibility.Collapsed;
				chkContinueSave.IsChecked = false;
			}

			return true;
		}

		void SaveSettings()
		{
			// Null when InitControls never ran, so there is nothing to store.
			if (cmbOffices == null) return;

			string sLastValKey = GVar.LoginUser.OfficeCodeStr;
			for (int i = 0; i < 2; i++)
			{
				m_cfgForm.SetValue(string.Format("{0}_cmbOffice_{1}", sLastValKey, i), cmbOffices[i].SelectedValue.ToString());
				m_cfgForm.SetValue(string.Format("{0}_cmbCashType_{1}", sLastValKey, i), cmbCashTypes[i].SelectedIndex.ToString());
				// An empty subcode is written when nothing is selected, and the readers treat
				// empty as "keep the current selection".
				m_cfgForm.SetValue(string.Format("{0}_cmbSubcode_{1}", sLastValKey, i), cmbSubcodes[i].SelectedValue == null ? string.Empty : cmbSubcodes[i].SelectedValue.ToString());
				m_cfgForm.SetValue(string.Format("{0}_fbCashbookAcnt_cd_{1}", sLastValKey, i), fbCashbookAcnts[i].Code);
				m_cfgForm.SetValue(string.Format("{0}_fbCashbookAcnt_tx_{1}", sLastValKey, i), fbCashbookAcnts[i].Text);
			}
		}

		void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Skips selection events where nothing was removed, such as the initial fill.
			if (e.RemovedItems.Count == 0) return;

			int idx = (sender == cmbOfficeOut ? 0 : 1);

			// The cash-type index doubles as the subcode type: FillComboSubcode accepts 1 to 4,
			// and LoadAllSubCodes supplies type 1 for credit cards and type 2 for bankbooks.
			sbyte cashtype = (sbyte)cmbCashTypes[idx].SelectedIndex;
			if (cashtype > 0 || cashtype <= 4)
			{
				int ocode = (int)cmbOffices[idx].SelectedValue;
				// An office code of zero or below is replaced by the login user's office before
				// filtering.
				if (ocode <= 0) ocode = GVar.LoginUser.OfficeCode; //전국사무소이면
				FillComboSubcode(cmbSubcodes[idx], cashtype, ocode);
			}
		}

		void cmbCashType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.RemovedItems.Count == 0) return;

			int idx = (sender == cmbCashTypeOut ? 0 : 1);

			int ocode = (int)cmbOffices[idx].SelectedValue;
			if (ocode <= 0) ocode = GVar.LoginUser.OfficeCode; //전국사무소이면
			sbyte cashtype = (sbyte)cmbCashTypes[idx].SelectedIndex;
			FillComboSubcode(cmbSubcodes[idx], cashtype, ocode);
		}

		bool LoadAllSubCodes()
		{
			StringBuilder sb = new StringBuilder();
			// Both sources are merged into one table with type_code 1 for credit cards and 2 for
			// bankbooks, and bankbook names are prefixed with the bank alias; rows are ordered by
			// type, then subcode.
			sb.Append("SELECT 1 AS type_code, nidx AS subcode, name AS subname, ocode, hidden FROM credit_card");
			sb.Append(" UNION ALL ");
			sb.Append("SELECT 2 AS type_code, a.nidx AS subcode, CONCAT(b.bankalias, ' ', a.name) AS subname, ocode, a.hidden FROM bankbook AS a");
			sb.Append(" INNER JOIN bank AS b ON a.bankcode = b.code");
			sb.Append(" ORDER BY 1, 2");
			m_dtSubCodes = GVar.Db.GetDataTable(sb.ToString(), true, false);
			if (m_dtSubCodes == null) return false;
			return true;
		}

		void FillComboSubcode(MjComboBox _cmb, sbyte _cashType, int _ocode)
		{
			// ItemsSource is cleared first because WPF rejects direct Items changes while an
			// ItemsSource is bound.
			_cmb.ItemsSource = null;
			_cmb.Items.Clear();

			// Out-of-range types leave the combo empty, so SelectedValue is null and AssignData
			// writes no subcode.
			if (_cashType <= 0 || _cashType > 4) return;

			// For type 2 and office 7 the filter becomes "type_code = 2 AND ocode = 7 AND hidden =
			// 0"; an office of 0 or less drops the office clause.
			string filter = "type_code = " + _cashType.ToString();
			if (_ocode > 0) filter += " AND ocode = " + _ocode.ToString();

			filter += " AND hidden = " + 0.ToString();

			DataRow[] rows = m_dtSubCodes.Select(filter);
			if (rows == null || rows.Length == 0) return;

			List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

			foreach (DataRow row in rows)
			{
				items.Add(new KeyValuePair<int, string>((int)row["subcode"], row["subname"].ToString()));
			}

			_cmb.ItemsSource = items;
			// The first matching subcode is selected automatically.
			_cmb.SelectedIndex = 0;
		}

		bool IsValid()
		{
			// A date on or before the last closing date is rejected, with that date shown to the
			// user.
			if (dtpDate.DateTime.CompareTo(GVar.ConfigDB.LastClosingDate) <= 0)
			{
				MsgBox.ShowInformation(string.Format("처리일자가 마감된 일자입니다.\n마감일자:{0}", DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate)));
				return false;
			}
			for (int i = 0; i < 2; i++)
			{
				// A subcode is required only for cash-type indexes 1 and 2, while an account is
				// required on both sides.
				if (cmbCashTypes[i].SelectedIndex > 0 && cmbCashTypes[i].SelectedIndex < 3)
				{
					if (cmbSubcodes[i].SelectedIndex < 0)
					{
						MsgBox.ShowInformation(titles[i] + "구분이 입력되지 않았습니다.");
						cmbSubcodes[i].Focus();
						return false;
					}
				}
				if (fbCashbookAcnts[i].Code == string.Empty)
				{
					MsgBox.ShowInformation(titles[i] + "계정이 입력되지 않았습니다.");
					fbCashbookAcnts[i].Focus();
					return false;
				}
			}
			
			// Only a zero amount is rejected here.
			if (txtAmount.Value == 0)
			{
				MsgBox.ShowInformation("금액이 입력되지 않았습니다.");
				txtAmount.Focus();
				return false;
			}
			return true;
		}

		bool DoSave()
		{
			if (!IsValid()) return false;

			// Both rows are built and checked by AssignData before any insert, so a validation
			// failure writes nothing.
			CashBookTable dbCashBook = new CashBookTable(GVar.Db);
			using (DataTable dtSrc = dbCashBook.GetEmptyDataTable())
			{
			    DataRow NewRow;
				for (int i = 0; i < 2; i++)
				{
					NewRow = dbCashBook.GetNewRow(dtSrc);

					if (!AssignData(i, dbCashBook, NewRow)) return false;
				}

				for (int i = 0; i < 2; i++)
				{
					// Reads dtSrc.Rows[i], relying on the row built for side i in the first loop
					// sitting at position i.
					if (!dbCashBook.InsertRow(dtSrc.Rows[i], true)) return false;
				}
			}
			
			FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, this, false, 1000);

			return true;
		}

		bool AssignData(int idx, CashBookTable dbCashBook, DataRow dtRow)
		{
			dtRow["ocode"] = cmbOffices[idx].SelectedValue;
			dtRow["sdate"] = dtpDate.DateTime;
			// ctype is looked up from the cash type's display text in code dictionary category 6.
			dtRow["ctype"] = CodeDictionaryTable.GetNameOrCode(GVar.Db, 6, cmbCashTypes[idx].Text, true, true);

			if (cmbSubcodes[idx].SelectedValue != null)
			{
				dtRow["subcode"] = cmbSubcodes[idx].SelectedValue;
			}
			dtRow["acntcode"] = fbCashbookAcnts[idx].Code;
			dtRow["detail"] = txtDetails[idx].Text;
			// The same amount goes to outlay on side 0 and to income on side 1, so the pair
			// balances.
			if (idx == 0)
			{
				dtRow["outlay"] = txtAmount.Value;
			}
			else
			{
				dtRow["income"] = txtAmount.Value;
			}
			
			dtRow["transfer"] = chkTransfer.IsChecked ?? false;

			dtRow["data_creator"] = GVar.LoginUser.UserCode;
			dtRow["data_updater"] = GVar.LoginUser.UserCode;

			if (m_sBankLogCode != string.Empty)
			{
				// Only the side matching m_iType carries the bank-log code; the other side gets 0.
				if (m_iType == idx)
				{
					dtRow["b_logcode"] = m_sBankLogCode;
				}
				else
				{
					dtRow["b_logcode"] = 0;
				}
			}

			// Each row is validated by the table class, and its message is shown when it provides
			// one.
			if (!dbCashBook.IsValidInput(SaveMode.ADDNEW, dtRow))
			{
				if (dbCashBook.LastInvalidErrMessage != string.Empty)
				{
					MessageBox.Show(dbCashBook.LastInvalidErrMessage);
				}
				else
				{
					MessageBox.Show("알 수 없는 오류 발생!");
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Must be called before the window loads so that InitControls can apply the values.
		/// </summary>
		public void SetBankCode(int _sType, string _sCode, string _sAmount, string _sBankLogCode, string _sDate, string _sDetail)
		{
			this.m_iType = _sType;
			this.m_sSubCode = _sCode;
			this.m_sAmount = _sAmount;
			this.m_sBankLogCode = _sBankLogCode;
			this.m_sDate = _sDate;
			this.m_sDetail = _sDetail;
		}

		private string GetPaymentSqlSelect()
		{
			string strSelect = "";
			strSelect = "SELECT cate_code, code, name FROM code_dictionary " +
						" WHERE cate_code = 6 AND code > 4 " +
						" AND hidden = 0 ";
			return strSelect;
		}

		private void chkContinueSave_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked.ToString yields "True" or "False", which bool.Parse reads back in
			// InitControls.
			m_cfgForm.SetValue("통장이동_계속_등록하기", chkContinueSave.IsChecked.ToString());
		}

		/// <summary>
		/// 계속 등록하기
		/// </summary>
		private void ResetData()
		{
			// Repeats the InitControls restore, except that the office is set through
			// SelectedValue rather than a refill. The values come from config as last written by
			// SaveSettings, which runs on close, not on each save. It also clears the details,
			// date, transfer flag and amount.
			string sLastValKey = GVar.LoginUser.OfficeCodeStr;
			for (int i = 0; i < 2; i++)
			{
				int ocode = int.Parse(m_cfgForm.GetValue(string.Format("{0}_cmbOffice_{1}", sLastValKey, i), sLastValKey));
				cmbOffices[i].SelectedValue = ocode;
				string cd = m_cfgForm.GetValue(string.Format("{0}_fbCashbookAcnt_cd_{1}", sLastValKey, i), string.Empty);
				if (cd != string.Empty)
				{
					string tx = m_cfgForm.GetValue(string.Format("{0}_fbCashbookAcnt_tx_{1}", sLastValKey, i), string.Empty);
					fbCashbookAcnts[i].SetTextCode(cd, tx);
				}

				int cashcode = int.Parse(m_cfgForm.GetValue(string.Format("{0}_cmbCashType_{1}", sLastValKey, i), cmbCashTypes[i].SelectedIndex.ToString()));
				if (cashcode != cmbCashTypes[i].SelectedIndex && cashcode >= 0 && cashcode < cmbCashTypes[i].Items.Count)
				{
					cmbCashTypes[i].SelectedIndex = cashcode;
				}

				string stcode = m_cfgForm.GetValue(string.Format("{0}_cmbSubcode_{1}", sLastValKey, i), string.Empty);
				if (stcode != string.Empty)
				{
					if (cmbSubcodes[i].SelectedValue != null && cmbSubcodes[i].SelectedValue.ToString() != stcode)
					{
						cmbSubcodes[i].SelectedValue = int.Parse(stcode);
					}
				}

				txtDetails[i].Text = string.Empty;
			}

			dtpDate.ToDay();
			chkTransfer.IsChecked = false;
			txtAmount.Text = "0";
		}
	}
}
