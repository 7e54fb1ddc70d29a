/*
 * Edits a single bankbook record in a dialog. The record is either new or an existing one whose
 * key is placed in Code before the window loads. On load, a joined query fills m_dtTable and
 * RefreshData copies its only row into the controls. On save, AssignData copies the controls back
 * into that same row, and the table object validates it and then inserts or updates it. License
 * flags decide whether the online-bank link fields and the auto-CMS fields are shown, read and
 * written. BankLinkChange decides which credential fields are visible from the link checkbox, the
 * option radios and the selected bank code.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfControls;

namespace Fenvonix
{
	public partial class BankbookSaveWindow : Window
	{
		private const int CODE_MAX_LENGTH = 4;

		/// <summary>
		/// Table object that supplies new rows, validation, insert and update for the record held
		/// in m_dtTable.
		/// </summary>
		private Fenvonix.DbObject.BankbookTable m_dbObject;
		/// <summary>
		/// Holds the record being edited; every method here reads and writes Rows[0] only.
		/// </summary>
		private DataTable m_dtTable;
		/// <summary>
		/// Per-window user settings, obtained under this class's name; they feed the common load
		/// and close helpers and remember the continue-save checkbox.
		/// </summary>
		private IConfigManager m_cfgForm;
		private SaveMode m_saveMode;
		private int m_iOcode;

		/// <summary>
		/// Record key as a string, where "-1" marks a new record. After a successful insert it
		/// holds the new nidx. When editing, it must be set before the window loads, because
		/// Window_Loaded reads it.
		/// </summary>
		public string Code { get; set; }
		/// <summary>
		/// Has effect only in ADDNEW mode, where true shows the continue-save checkbox.
		/// </summary>
		public bool IsShowContinue { private get; set; }
		/// <summary>
		/// Invoked after each successful save with Code and the save mode.
		/// </summary>
		public SaveWindowDelegate CallerHandler { private get; set; }
		

		/// <summary>
		/// Sets up state only; no record is read until Window_Loaded.
		/// </summary>
		public BankbookSaveWindow(SaveMode _saveMode, int _iOcode = -1)
		{
            InitializeComponent();

			m_iOcode = GVar.LoginUser.OfficeCode;
			m_saveMode = _saveMode;
			m_dbObject = new Fenvonix.DbObject.BankbookTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(GetType().Name);

            this.Code = "-1";
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the common setup fails, the window closes before any data is loaded.
			if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
			{
				Close();
				return;
			}

            // With any online-bank license, every credential input starts hidden and
            // BankLinkChange reveals the ones that apply; without one, the whole bank-link group
            // is hidden.
            if (GVar.License.OnlineBankLicenseNum > 0 )
            {
                dpBankPasswd.Visibility = Visibility.Hidden;
                txtBankPasswd.Visibility = Visibility.Hidden;
                dpIdnum.Visibility = Visibility.Hidden;
                txtIdnum.Visibility = Visibility.Hidden;
                dpInternetBankID.Visibility = Visibility.Hidden;
                txtInternetBankID.Visibility = Visibility.Hidden;
                dpInternetBankPasswd.Visibility = Visibility.Hidden;
                txtInternetBankPasswd.Visibility = Visibility.Hidden;
                dpCertPasswd.Visibility = Visibility.Hidden;
                txtCertPasswd.Visibility = Visibility.Hidden;
                rdoOpt.Visibility = Visibility.Hidden;
                rdoOpt2.Visibility = Visibility.Hidden;
                BankLinkChange();
            }
            else
            {
                gbBankLink.Visibility = Visibility.Hidden;
            }

            // The same license flag also gates reading and writing autoyn and automsg in
            // RefreshData and AssignData.
            if(GVar.License.IsCmsAutoYn == true)
            {
                dpCms1.Visibility = Visibility.Visible;
                dpCms2.Visibility = Visibility.Visible;
            }

			// The combo is filled before the record loads, so that a new row can take the combo's
			// selected value as its default bank code.
			FillComboBoxUtil.Fill(cmbBankalias, Fenvonix.DbObject.BankTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE);
			Set_MaxLength();

			// For a new record Code is "-1", so the query matches no bankbook row. The row later
			// read at Rows[0] is the one GetNewRow adds.
			if (LoadDataTable(Code) == false)
			{
				Close();
				return;
			}

			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					this.Title += "- 『신규등록』";
					m_dbObject.GetNewRow(m_dtTable);
					m_dtTable.Rows[0]["bankcode"] = cmbBankalias.SelectedValue;
					// AcceptChanges marks the defaulted row Unchanged, so the closing prompt
					// reacts only to the user's own edits.
					m_dtTable.Rows[0].AcceptChanges();
					break;
				case SaveMode.EDIT:
					this.Title += "- 『수정』";
					break;
			}

			if (RefreshData() == false)
			{
				Close();
				return;
			}

			if (m_saveMode == SaveMode.ADDNEW && IsShowContinue == true)
			{
				chkContinueSave.Visibility = Visibility.Visible;

				// A missing setting defaults to "False" and leaves the box unchecked; any other
				// stored string checks it.
				if (m_cfgForm.GetValue(nameof(chkContinueSave), false.ToString()) == false.ToString())
				{
					chkContinueSave.IsChecked = false;	
				}
				else
				{
					chkContinueSave.IsChecked = true;
				}
			}
			else
			{
				chkContinueSave.Visibility = Visibility.Hidden;
			}

			txtAcntnumber.Focus();
		}//f end

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// No prompt appears after a successful save (DialogResult true) or when no row was
			// loaded. AssignData copies the current control values into the row, so RowState shows
			// whether anything differs.
			if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() == true)
			{
				if (m_dtTable.Rows[0].RowState == DataRowState.Modified)
				{
					if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
					{
						e.Cancel = true;
						return;
					}
				}
			}

			// Reached only when the close goes ahead.
			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// F2 with no modifier keys acts as the Save button. Handled stops the key from
			// reaching the focused control.
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
			{
				ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Runs after the window has rendered, and closes it when the INPUT authority check for
			// "BankbookManageUC" fails.
			if (GVar.Auth.CheckAuth("BankbookManageUC", AuthorityType.INPUT, false, true) == false)
			{
				Close();
				return;
			}
		}

		private void Set_MaxLength()
		{
			txtName.MaxLength = 50;
			txtAcntnumber.MaxLength = 20;
			txtAccountholder.MaxLength = 100;
			txtRemarks.MaxLength = 100;
		}

		private bool LoadDataTable(string _code)
		{
			long lCode;
			// A non-numeric Code fails the load, and Window_Loaded then closes the window.
			if (long.TryParse(_code, out lCode) == false)
			{
				return false;
			}

			// The inner joins require both a bank row and a bankbook_begin row. The left joins
			// only add display names for the account, the updater and the creator.
			string strSql = " SELECT a.*, b.code, b.bankalias, c.yyyymm, c.begin_amount, d.name AS data_updater_name, e.name AS data_creator_name, f.name as acnt_name";
			strSql += " FROM bankbook as a ";
			strSql += " INNER JOIN bank as b ON a.bankcode=b.code ";
			strSql += " INNER JOIN bankbook_begin as c ON a.nidx = c.bankbook_code ";
            strSql += " LEFT JOIN accounts as f ON a.acnt_code = f.code ";
			strSql += " LEFT JOIN employees as d ON a.data_updater = d.code ";
			strSql += " LEFT JOIN employees as e ON a.data_creator = e.code ";
			strSql += " WHERE a.nidx=" + lCode;

			this.m_dtTable = GVar.Db.GetDataTable(strSql, true, false);
			// Only a null result counts as failure; an empty table still returns true.
			if (m_dtTable == null)
			{
				return false;
			}

			return true;
		}

		private bool RefreshData()
		{
			// The bool casts below need non-null values in hidden, shopyn, fixyn and, when
			// licensed, autoyn, because DBNull cannot be cast to bool.
			DataRow row = m_dtTable.Rows[0];

			txtNidx.Text = row["nidx"].ToString();

			txtAcntnumber.Text = row["acntnumber"].ToString();

			txtName.Text = row["name"].ToString();

			txtYyyymm.Text = row["yyyymm"].ToString();

			txtBegin_amount.Text = row["begin_amount"].ToString();

			txtAccountholder.Text = row["accountholder"].ToString();

			txtRemarks.Text = row["remarks"].ToString();

			chkHideData.IsChecked = (bool) row["hidden"];

			cmbBankalias.SelectedValue = row["bankcode"];

			fbAcntCode.SetTextCode(row["acnt_code"].ToString(), row["acnt_name"].ToString());

			chkShopYn.IsChecked = (bool) row["shopyn"];

            nbLine.Text = row["line"].ToString();

			chkFixYn.IsChecked = (bool) row["fixyn"];

            
            if (GVar.License.IsCmsAutoYn == true)
            {
                chkautoyn.IsChecked = (bool) row["autoyn"];
            
                txtautomsg.Text = row["automsg"].ToString();

            }

            if (GVar.License.OnlineBankLicenseNum > 0)
            {
                // Stored credentials are decrypted with GVar.CRYPT_KEY before display.
                // txtCertPasswd is assigned twice, and the later ipwd value is the one it keeps.
                txtCertPasswd.Password = Crypto.DecryptAES128(row["pwd"].ToString(), GVar.CRYPT_KEY);
                txtBankPasswd.Password = Crypto.DecryptAES128(row["pwd"].ToString(), GVar.CRYPT_KEY);
                txtIdnum.Password = Crypto.DecryptAES128(row["idnum"].ToString(), GVar.CRYPT_KEY);

                txtInternetBankID.Text = row["bid"].ToString();
                txtInternetBankPasswd.Password = Crypto.DecryptAES128(row["bpwd"].ToString(), GVar.CRYPT_KEY);
                txtCertPasswd.Password = Crypto.DecryptAES128(row["ipwd"].ToString(), GVar.CRYPT_KEY);

                // Any non-zero buse value checks the link box.
                if (GMod.ConvertToInt(row["buse"].ToString()) != 0)
                {
                    chkBankLinkUse.IsChecked = true;
                }
                else
                {
                    chkBankLinkUse.IsChecked = false;
                }

                // A part value of 0 selects the first option, and any other value selects the
                // second. AssignData writes back 0 or 1 on the same rule.
                if (GMod.ConvertToInt(row["part"].ToString()) == 0)
                {
                    rdoOpt.IsChecked = true;
                }
                else
                {
                    rdoOpt2.IsChecked = true;
                }
                // Runs after the checkbox and radios are set, so the visible fields match the
                // loaded values.
                BankLinkChange();
            }



			// Audit fields are shown only for existing records, with times formatted as, for
			// example, 2020-01-31 14:05:09.
			if (m_saveMode != SaveMode.ADDNEW)
			{
				txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
				txtDataCreatorName.Text = row["data_creator_name"].ToString();
				txtDataCreator.Text = string.Format(" ({0})", row["data_creator"]);

				txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
				txtDataUpdaterName.Text = row["data_updater_name"].ToString();
				txtDataUpdater.Text = string.Format(" ({0})", row["data_updater"]);
			}

			return true;
		}

		private bool AssignData()
		{
			DataRow row = m_dtTable.Rows[0];

			// The office code always comes from the logged-in user, not from the loaded row.
			TableBase.ChangedAssign(row, "ocode", GVar.LoginUser.OfficeCode);

			TableBase.ChangedAssign(row, "bankcode", cmbBankalias.SelectedValue);

			TableBase.ChangedAssign(row, "acntnumber", txtAcntnumber.Text);

			TableBase.ChangedAssign(row, "name", txtName.Text);

			TableBase.ChangedAssign(row, "accountholder", txtAccountholder.Text);

			TableBase.ChangedAssign(row, "yyyymm", txtYyyymm.Text);

			TableBase.ChangedAssign(row, "begin_amount", txtBegin_amount.Value);

			TableBase.ChangedAssign(row, "remarks", txtRemarks.Text);

			TableBase.ChangedAssign(row, "hidden", chkHideData.IsChecked);

            // nbLine_TextChanged keeps the value between 1 and 999, so the Int16 cast cannot
            // overflow.
            TableBase.ChangedAssign(row, "line", (Int16)nbLine.Value);

            // Credential columns are written only under an online-bank license, matching the
            // fields RefreshData fills.
            if(GVar.License.OnlineBankLicenseNum > 0)
            {
                TableBase.ChangedAssign(row, "pwd", txtBankPasswd.Password);
                TableBase.ChangedAssign(row, "bid", txtInternetBankID.Text);
                TableBase.ChangedAssign(row, "bpwd", txtInternetBankPasswd.Password);
                TableBase.ChangedAssign(row, "idnum", txtIdnum.Password);

            if (chkBankLinkUse.IsChecked == true)
            {
                TableBase.ChangedAssign(row, "buse", true);
            }
            else
            {
                TableBase.ChangedAssign(row, "buse", false);
            }

            TableBase.ChangedAssign(row, "ipwd", txtCertPasswd.Password);

            if (rdoOpt.IsChecked == true)
            {
                TableBase.ChangedAssign(row, "part", 0);
            }
            else
            {
                TableBase.ChangedAssign(row, "part", 1);
            }
            }
           
			TableBase.ChangedAssign(row, "acnt_code", fbAcntCode.Code);

			TableBase.ChangedAssign(row, "shopyn", chkShopYn.IsChecked);

			TableBase.ChangedAssign(row, "fixyn", chkFixYn.IsChecked);

            if(GVar.License.IsCmsAutoYn == true)
            {
                TableBase.ChangedAssign(row, "autoyn", chkautoyn.IsChecked);
                TableBase.ChangedAssign(row, "automsg", txtautomsg.Text);
            }

			// Returns true on every path.
			return true;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// Moves focus onto the button before the values are read, so the control that was
			// being edited has lost focus by the time AssignData runs.
			if(btnSave.IsFocused == false)
			{
				btnSave.Focus();
			}

			// The form values are copied into the row first, because IsValid checks the row and
			// not the controls.
			if(AssignData() == false)
			{
				return;
			}

			if(IsValid() == false)
			{
				return;
			}

			bool blnRes = false;

			// Modes other than ADDNEW and EDIT leave blnRes false, and the failure message is
			// shown.
			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					blnRes = DbInsert();
					break;
				case SaveMode.EDIT:
					blnRes = DbUpdate();
					break;
			}

			if(blnRes == false)
			{
				MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
				return;
			}

			MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false);

			// The handler runs before the window is reset or closed, so it receives the new Code
			// produced by an insert.
			if (CallerHandler != null)
			{
				CallerHandler.Invoke(Code, m_saveMode);
			}

			// Continuing keeps the window open for another entry. Otherwise, setting DialogResult
			// to true closes the window and skips the unsaved-changes prompt.
			if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW)
			{
				ContinueAddNew();
			}
			else
			{
				DialogResult = true;
				return;
			}
		}//f end

		private void ContinueAddNew()
		{
			// Resets Code to the new-record marker, replaces the saved row with a fresh one that
			// keeps the currently selected bank, and accepts it so the closing prompt starts
			// clean.
			this.Code = "-1";

			m_dtTable.Rows.Clear();
			m_dbObject.GetNewRow(m_dtTable);
			m_dtTable.Rows[0]["bankcode"] = cmbBankalias.SelectedValue;
			m_dtTable.Rows[0].AcceptChanges();

			if (RefreshData() == false)
			{
				Close();
				return;
			}

			txtAcntnumber.Focus();
		}

		private bool IsValid()
		{
			// The error message is shown only when it is non-empty. The control bound to the
			// failing field, if one is found and can take focus, receives focus.
			if (m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]) == false)
			{
				if (m_dbObject.LastInvalidErrMessage != string.Empty)
				{
					MessageBox.Show(m_dbObject.LastInvalidErrMessage);
				}

				System.Windows.Controls.Control control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
				if (control != null && control.Focusable == true)
				{
					control.Focus();
				}

				return false;
			}

			return true;
		}

		/// <summary>자료를 DB에 저장한다. (INSERT)</summary>
		private bool DbInsert()
		{
			// A new record gets the current user as both creator and updater. The joined name
			// columns are filled as well, to match what the query returns.
			m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
			m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
			m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
			m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

			if (m_dbObject.InsertRow(m_dtTable.Rows[0]) == false)
			{
				return false;
			}

			// Code is read from the row's nidx after the insert; this is the value that
			// CallerHandler then receives.
			this.Code = m_dtTable.Rows[0]["nidx"].ToString();

			return true;
		}

		/// <summary>자료를 DB에 저장한다. (UPDATE)</summary>
		private bool DbUpdate()
		{
			// Only the updater is stamped; the creator columns keep their loaded values.
			m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
			m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

			return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
		}// f end

		private void chkContinueSave_Click(object sender, RoutedEventArgs e)
		{
			// Stores "True" or "False", which is the form Window_Loaded compares against.
			m_cfgForm.SetValue(nameof(chkContinueSave), chkContinueSave.IsChecked.ToString());
		}

        private void chkBankLinkUse_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking hides every credential field and both radios, whatever bank is selected.
            if(chkBankLinkUse.IsChecked == false)
            {
                dpBankPasswd.Visibility = Visibility.Hidden;
                txtBankPasswd.Visibility = Visibility.Hidden;
                dpIdnum.Visibility = Visibility.Hidden;
                txtIdnum.Visibility = Visibility.Hidden;
                dpInternetBankID.Visibility = Visibility.Hidden;
                txtInternetBankID.Visibility = Visibility.Hidden;
                dpInternetBankPasswd.Visibility = Visibility.Hidden;
                txtInternetBankPasswd.Visibility = Visibility.Hidden;
                dpCertPasswd.Visibility = Visibility.Hidden;
                txtCertPasswd.Visibility = Visibility.Hidden;
                rdoOpt.Visibility = Visibility.Hidden;
                rdoOpt2.Visibility = Visibility.Hidden;
                return;
            }

            string strWhere = string.Empty;
            long count = 0;

            // Counts rows with buse = 1 across the bankbook table. For example, with a license of
            // 3 and a count of 3, the test 3 <= 3 holds, so the box is unchecked again.
            strWhere = string.Format("buse = 1");
            count = GVar.Db.GetRowCount("bankbook", strWhere);

            if (GVar.License.OnlineBankLicenseNum <= count)
            {
                MsgBox.ShowExclamation(this, "사용계좌 제한 수를 초과합니다.", "");
                chkBankLinkUse.IsChecked = false;
                return;
            }

            // Within the limit, the radios appear and BankLinkChange picks the fields to show.
            rdoOpt.Visibility = Visibility.Visible;
            rdoOpt2.Visibility = Visibility.Visible;
            BankLinkChange();
        }

        private void rdo_Click(object sender, RoutedEventArgs e)
        {
            BankLinkChange();
        }

        private void cmbBankalias_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Without an online-bank license the link fields stay hidden, so there is nothing to
            // recompute.
            if(GVar.License.OnlineBankLicenseNum > 0)
            {
                BankLinkChange();
            }
        }

        private void BankLinkChange()
        {
            // With the link unchecked, the current visibility is left as it is.
            if(chkBankLinkUse.IsChecked == false)
            {
                return;
            }
            // The base layout shows only the ID-number field and the two radios; the branches
            // below add fields to it.
            dpBankPasswd.Visibility = Visibility.Hidden;
            txtBankPasswd.Visibility = Visibility.Hidden;
            dpIdnum.Visibility = Visibility.Visible;
            txtIdnum.Visibility = Visibility.Visible;
            dpInternetBankID.Visibility = Visibility.Hidden;
            txtInternetBankID.Visibility = Visibility.Hidden;
            dpInternetBankPasswd.Visibility = Visibility.Hidden;
            txtInternetBankPasswd.Visibility = Visibility.Hidden;
            dpCertPasswd.Visibility = Visibility.Hidden;
            txtCertPasswd.Visibility = Visibility.Hidden;
            rdoOpt.Visibility = Visibility.Visible;
            rdoOpt2.Visibility = Visibility.Visible;

            // With the first option, "004" adds the bank password and internet ID. "005", "026",
            // "048" and "088" add the bank password, internet ID and internet password. "031" adds
            // the internet ID and password, and any other code adds only the bank password.
            if (rdoOpt.IsChecked == true)
            {
                if (cmbBankalias.SelectedValue.ToString() == "004")
                {
                    dpBankPasswd.Visibility = Visibility.Visible;
                    txtBankPasswd.Visibility = Visibility.Visible;
                    dpInternetBankID.Visibility = Visibility.Visible;
                    txtInternetBankID.Visibility = Visibility.Visible;
                }
                else if (cmbBankalias.SelectedValue.ToString() == "005" || cmbBankalias.SelectedValue.ToString() == "026" || cmbBankalias.SelectedValue.ToString() == "048" || cmbBankalias.SelectedValue.ToString() == "088")
                {
                    dpBankPasswd.Visibility = Visibility.Visible;
                    txtBankPasswd.Visibility = Visibility.Visible;
                    dpInternetBankID.Visibility = Visibility.Visible;
                    txtInternetBankID.Visibility = Visibility.Visible;
                    dpInternetBankPasswd.Visibility = Visibility.Visible;
                    txtInternetBankPasswd.Visibility = Visibility.Visible;
                }
                else if (cmbBankalias.SelectedValue.ToString() == "031")
                {
                    dpInternetBankID.Visibility = Visibility.Visible;
                    txtInternetBankID.Visibility = Visibility.Visible;
                    dpInternetBankPasswd.Visibility = Visibility.Visible;
                    txtInternetBankPasswd.Visibility = Visibility.Visible;
                }
                else
                {
                    dpBankPasswd.Visibility = Visibility.Visible;
                    txtBankPasswd.Visibility = Visibility.Visible;
                }
                // "031" relabels the internet ID and password fields. Other codes restore the
                // default labels, so switching banks undoes the relabel.
                if (cmbBankalias.SelectedValue.ToString() == "031")
                {
                    lblInternetBankID.Content = "안전계좌번호";
                    lblInternetBankPasswd.Content = "안전계좌비밀번호";
                }
                else
                {
                    lblInternetBankID.Content = "인터넷뱅킹ID";
                    lblInternetBankPasswd.Content = "뱅킹비밀번호";
                }
            }
            else
            {
                // With the second option, only the certificate password is added to the base
                // layout.
                dpCertPasswd.Visibility = Visibility.Visible;
                txtCertPasswd.Visibility = Visibility.Visible;
            }
        }

        private void chkautoyn_Click(object sender, RoutedEventArgs e)
        {
            // Under the CMS license, each click clears the auto message, whether it checks or
            // unchecks the box.
            if(GVar.License.IsCmsAutoYn == true)
            {
                txtautomsg.Text = "";
            }
            
        }

        private void btnLineHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("은행계좌검색에서 계좌 조회 시 정렬우선순위입니다.\n정렬우선순위의 범위는 1 ~ 999 로 설정해주세요.");
        }

        private void nbLine_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Out-of-range input is clamped: 1500 becomes "999" and 0 becomes "1". Setting Text
            // raises this handler again, but with an in-range value, so no further change is made.
            int iNum = (int)nbLine.Value;
            if(iNum > 999)
            {
                nbLine.Text = "999";
            }
            if(iNum < 1)
            {
                nbLine.Text = "1";
            }
        }


    }// c end
}// ns end
