/*
 * Runs a WPF dialog that adds or edits one contact of a customer. In NOMAL_MODE the row is loaded
 * and saved through CustomerContactTable, keyed by Ccode and Seq. In any other SaveType the dialog
 * does not write to the database but passes the edited row to CallHandlerNocode. In NEW_UPDATEMODE
 * the caller supplies m_dtTable, nothing is queried, and Seq is the 1-based position of the row to
 * edit. RefreshData, AssignData and IsValid pick the same row under that rule, and Closing uses
 * its RowState to ask about unsaved edits.
 */
using ZalneVia;
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using MjWpfForms;

namespace Fenvonix
{
	/// <summary>
	/// Receives the edited row and its Seq as text.
	/// </summary>
	public delegate void SaveNoCodeDelegate(System.Data.DataRow _dtRow, string _seq);

	/// <summary>
	/// CustomerContactSaveWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CustomerContactSaveWindow : System.Windows.Window
	{
		private CustomerContactTable m_dbObject;
        /// <summary>
        /// Public so the caller can supply the table in NEW_UPDATEMODE; otherwise InitControls
        /// fills it through LoadDataTable.
        /// </summary>
        public DataTable m_dtTable;
		private IConfigManager		m_cfgForm	= null;

		private SaveMode			m_saveMode;

		public string   Ccode { get; set; }				// 거래처코드
		/// <summary>
		/// In NEW_UPDATEMODE this is a 1-based row position; after a database insert DbInsert
		/// replaces it with the saved seq.
		/// </summary>
		public string   Seq { get; set; }				// 순번
		public SaveWindowDelegate CallerHandler { private get; set; }		//Caller 에게 통지할 SaveWindow 의 Delegate
		public SaveNoCodeDelegate CallHandlerNocode { private get; set; }		//Caller 에게 통지할 SaveWindow 의 Delegate  노코드모드
		/// <summary>
		/// Only NOMAL_MODE inserts or updates in the database; the other values send the row to
		/// CallHandlerNocode.
		/// </summary>
		public enum SaveType { NOMAL_MODE, NEW_SAVEFIRSTMODE, NEW_SAVEMODE, NEW_UPDATEMODE}
		/// <summary>
		/// Starts as NOMAL_MODE, the first enum value, and must be set before the window loads.
		/// </summary>
		public SaveType contactSaveMode;
		

		public CustomerContactSaveWindow(SaveMode _saveMode = SaveMode.ADDNEW)
		{
			this.InitializeComponent();
			m_saveMode = _saveMode;
			m_dbObject = new CustomerContactTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            Ccode = "-1";
            Seq = "-1";
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!this.InitControls()) { this.Close(); return; }
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			if (!GVar.Auth.CheckAuth("CustomersManageUC", AuthorityType.INPUT)) { this.Close(); return; }
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.DialogResult != true && this.AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
			{
				if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
				{
					e.Cancel = true; return;
				}
			}

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if ((e.Key == Key.F2) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
			{
				ControlsUtil.PerformClick(this.btnSave); e.Handled = true;
			}
		}
		
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			this.DataSave();
		}

		private bool InitControls()
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) return false;

            //노코드모드 팝업이아니라면 DB에 쿼리해서 가져오기
            if (contactSaveMode != SaveType.NEW_UPDATEMODE)
			{
				// A failed load returns false and Window_Loaded closes the dialog.
				if (!m_dbObject.LoadDataTable(out m_dtTable, this.Ccode, this.Seq)) return false;
			}
			
			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					this.Title += "- 『신규등록』";
					// In NEW_UPDATEMODE combined with ADDNEW, the new row is added to the caller's
					// table, while RefreshData and AssignData still use the row at Seq - 1.
					// The key goes on the row just added, not on Rows[0], which in a caller's
					// table is an existing contact.
					DataRow drNew = m_dbObject.GetNewRow(m_dtTable);
					drNew["ccode"] = this.Ccode;	// 부모키 필드는 이렇게 했다.... 내용 복사하지 않게 수정할때 유의해야 한다.
					// Accepting the blank row makes it Unchanged, so only the user's edits trigger
					// the closing prompt.
					drNew.AcceptChanges();
					break;
				case SaveMode.EDIT:
					this.Title += "- 『수정』";
					break;
			}

			this.ctrlEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
			this.ctrlTaxEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);

			//신규등록일때만 계속입력 체크박스 활성화
			if (m_saveMode == SaveMode.ADDNEW)
				chkContinueSave.Visibility = Visibility.Visible;
			else chkContinueSave.Visibility = Visibility.Collapsed;

			if (!this.RefreshData()) return false;

			this.txtName.Focus();
			return true;
		}

		private bool RefreshData()
		{
			try
			{
				//노코드 모드 수정일때는 테이블 모양으로 DataTable Row가져오기
                DataRow dr = null;
                if (contactSaveMode != SaveType.NEW_UPDATEMODE)
				{
					dr = m_dtTable.Rows[0];
				}
				else { 
					// Seq "3" selects Rows[2]; a non-numeric or out-of-range Seq throws and is
					// handled in the catch below.
					dr = m_dtTable.Rows[(int.Parse(Seq)- 1)];	// 노코드 신규등록, 수정 모드일때는 저장해둔 엑셀 DataTable의 누락된 연번에 해당되는 ROW를 데이터소스로 함
				}

                this.txtDeptNm.Text     = dr["dept_nm"].ToString();
				this.txtName.Text		= dr["name"].ToString();
				this.txtTitle.Text		= dr["title"].ToString();
				this.txtDuty.Text		= dr["duty"].ToString();
				this.txtTelno.Text		= dr["telno"].ToString();
				this.txtHpno.Text		= dr["hpno"].ToString();
				this.txtFaxno.Text		= dr["faxno"].ToString();
				this.ctrlEmail.address	= dr["email"].ToString();
				this.txtRemarks.Text	= dr["remarks"].ToString();			//비고
				this.txtTaxHpno.Text	= dr["tax_hpno"].ToString();
				this.ctrlTaxEmail.address	= dr["tax_email"].ToString();

				// 거래처 코드 신규등록, 수정 모드일때는 데이터 생성 정보가 없음
				if (m_saveMode != SaveMode.ADDNEW && contactSaveMode == SaveType.NOMAL_MODE)
				{
					this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
					this.txtDataCreatorName.Text = dr["data_creator_name"].ToString();
					this.txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

					this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
					this.txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
					this.txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
				}
			}
			catch (Exception ex)
			{
				// Returning false makes InitControls or ContinueAddNew close the window.
				GMod.ExceptionCommon(ex, true);
				return false;
			}
			
			return true;
		}

		private void DataSave()
		{
			if (!this.btnSave.IsFocused) this.btnSave.Focus();
			if (!this.AssignData()) return;
            if (!this.IsValid()) return;
			bool result = false;
			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					// Without a handler outside NOMAL_MODE, result stays false and the failure
					// message is shown.
					if (contactSaveMode == SaveType.NOMAL_MODE)
						result = this.DbInsert();
					else if (CallHandlerNocode != null)
					{
						this.CallHandlerNocode(m_dtTable.Rows[0], this.Seq);
						result = true;
					}
					break;
				case SaveMode.EDIT:
					if (contactSaveMode == SaveType.NOMAL_MODE)
						result = this.DbUpdate();
					else if (CallHandlerNocode != null)
					{
						// An edit outside NOMAL_MODE passes the row at position Seq - 1, not
						// Rows[0].
						this.CallHandlerNocode(m_dtTable.Rows[Int32.Parse(Seq) - 1], this.Seq);
						result = true;
					}
					break;
			}
			if (!result)
			{
				MsgBox.ShowInformation("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
				return;
			}

			FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            if (chkContinueSave.IsChecked == true)
			{
                // After a database insert this passes the new seq; otherwise it passes the Seq the
                // caller set.
                if (CallerHandler != null) CallerHandler(this.Seq, m_saveMode);
				ContinueAddNew();
			}
			else
				this.DialogResult = true;
		}

		private bool AssignData()
		{
			try
			{
                //노코드 모드 수정일때는 테이블 모양으로 DataTable Row가져오기
                DataRow dr = null;
                if (contactSaveMode != SaveType.NEW_UPDATEMODE)
				{
					dr = m_dtTable.Rows[0];
				}
				else
				{
					// Same row choice as RefreshData; on an exception AssignData returns false, so
					// DataSave stops and Closing skips the prompt.
					dr = m_dtTable.Rows[(int.Parse(this.Seq)- 1)];	// 노코드 신규등록, 수정 모드일때는 저장해둔 엑셀 DataTable의 누락된 연번에 해당되는 ROW를 데이터소스로 함
				}

				TableBase.ChangedAssign(dr, "dept_nm",	this.txtDeptNm.Text);
				TableBase.ChangedAssign(dr, "name",		this.txtName.Text);
				TableBase.ChangedAssign(dr, "title",	this.txtTitle.Text);
				TableBase.ChangedAssign(dr, "duty",		this.txtDuty.Text);
				TableBase.ChangedAssign(dr, "telno",	this.txtTelno.Text);
				TableBase.ChangedAssign(dr, "hpno",		this.txtHpno.Text);
				TableBase.ChangedAssign(dr, "faxno",	this.txtFaxno.Text);
				TableBase.ChangedAssign(dr, "email",	this.ctrlEmail.address);
				TableBase.ChangedAssign(dr, "remarks",  this.txtRemarks.Text);			//비고
				TableBase.ChangedAssign(dr, "tax_hpno",	this.txtTaxHpno.Text);
				TableBase.ChangedAssign(dr, "tax_email",	this.ctrlTaxEmail.address);
			}
			catch (Exception ex)
			{
				GMod.ExceptionCommon(ex, true);
				return false;
			}
			
			return true;
		}

		private bool IsValid()
		{
			// Validation checks the edited row: Rows[0], or Seq - 1 in NEW_UPDATEMODE.
			DataRow dr = (contactSaveMode != SaveType.NEW_UPDATEMODE) ? m_dtTable.Rows[0] : m_dtTable.Rows[int.Parse(this.Seq) - 1];
			if (!m_dbObject.IsValidInput(m_saveMode, dr))
			{
				if (m_dbObject.LastInvalidErrMessage != string.Empty)
					MsgBox.ShowInformation(m_dbObject.LastInvalidErrMessage);

				System.Windows.Controls.Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
				if (ctrl != null && ctrl.Focusable) ctrl.Focus();
				return false;
			}

			return true;
		}

		private bool DbInsert()
		{
			// Reached only in NOMAL_MODE, where the row is always Rows[0].
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0])) return false;

			//신규등록 노코드 테이블 :: Seq를 가져옴
			this.Seq = m_dtTable.Rows[0]["seq"].ToString();

			return true;
		}

		private bool DbUpdate()
		{
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

			return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
		}

		private void ContinueAddNew()
		{
			// Seq is not reset, while ccode is copied onto the fresh row so the next contact stays
			// under the same customer.
			m_dtTable.Rows.Clear();

			m_dbObject.GetNewRow(m_dtTable);
			m_dtTable.Rows[0]["ccode"] = this.Ccode;	// 부모키 필드는 이렇게 했다.... 내용 복사하지 않게 수정할때 유의해야 한다.
			m_dtTable.Rows[0].AcceptChanges();

			if (!this.RefreshData())
			{
				this.Close(); return;
			}

			this.txtName.Focus();
		}
	}
}
