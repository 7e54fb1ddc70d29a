/*
 * Runs a WPF dialog that adds or edits one customer-category row in the table named by the caller.
 * Loaded calls InitControls, which queries the row for Code (which the caller sets before
 * showing), adds a blank row in ADDNEW mode and fills the text boxes through RefreshData. Save
 * copies the boxes into m_dtTable.Rows[0] with AssignData, checks it in IsValid, then calls
 * DbInsert or DbUpdate. With "continue" checked, ContinueAddNew swaps in a fresh blank row instead
 * of closing. Closing reuses AssignData and the row's RowState to decide whether to ask about
 * unsaved edits.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
	/// <summary>
	/// CustomerCategorySaveWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CustomerCategorySaveWindow : System.Windows.Window
	{
		/// <summary>
		/// Applied to txtCode in InitControls, so at most four characters can be typed as a code.
		/// </summary>
		private const int CODE_MAX_LENGTH = 4;

		private CustomerCategoryTable	m_dbObject;
		/// <summary>
		/// Holds the edited record; every method reads and writes only Rows[0].
		/// </summary>
		private DataTable				m_dtTable;
		private IConfigManager			m_cfgForm	= null;

		private SaveMode				m_saveMode;

		/// <summary>
		/// InitControls reads this when the window loads, so it must be set before the window is
		/// shown; DbInsert overwrites it with the saved code.
		/// </summary>
		public string Code { get; set; }	// 코드
		/// <summary>
		/// Called only on the continue-save path, with Code and the mode, before the form is reset.
		/// </summary>
		public SaveWindowDelegate CallerHandler { private get; set; }	// Caller 에게 통지할 SaveWindow 의 Delegate

		public CustomerCategorySaveWindow(SaveMode _saveMode, string _tableName)
		{
			this.InitializeComponent();

			m_saveMode = _saveMode;
			m_dbObject = new CustomerCategoryTable(GVar.Db);
			m_dbObject.TableName = _tableName;
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

			this.Code = "-1";
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!this.InitControls()) { this.Close(); return; }
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Checks INPUT rights under the manage-window name, so a user lacking them sees the
			// dialog close right after it renders.
			if (!GVar.Auth.CheckAuth("CustomerCategoryManageWindow", AuthorityType.INPUT)) { this.Close(); return; }
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A successful save sets DialogResult to true and skips the prompt; AssignData both
			// pushes current text into the row and returns false when there is no row, which
			// protects the Rows[0] access.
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

		private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
		{
			// When auto-code is checked the box is locked and emptied, so AssignData stores DBNull
			// as the code and IsValid skips both code checks.
			this.txtCode.IsReadOnly = this.chkCodeAuto.IsChecked.GetValueOrDefault();

			if (this.txtCode.IsReadOnly)
				this.txtCode.Text = string.Empty;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			this.DataSave();
		}

		private bool InitControls()
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) return false;

			this.txtCode.MaxLength = CODE_MAX_LENGTH;
			// A load failure returns false, and Window_Loaded then closes the dialog.
			if (!this.LoadDataTable(this.Code)) return false;

			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					this.Title += "- 『신규등록』";
					m_dbObject.GetNewRow(m_dtTable);
					// Marking the blank row Unchanged means only the user's own edits make it
					// Modified and trigger the closing prompt.
					m_dtTable.Rows[0].AcceptChanges();
					break;
				case SaveMode.EDIT:
					this.Title += "- 『수정』";
					this.chkCodeAuto.Visibility = Visibility.Collapsed;
					break;
			}

			//신규등록일때만 계속입력 체크박스 활성화
			if (m_saveMode == SaveMode.ADDNEW)
				chkContinueSave.Visibility = Visibility.Visible;
			else chkContinueSave.Visibility = Visibility.Collapsed;


			if (!this.RefreshData()) return false;

			this.txtName.Focus();
			return true;
		}

		private bool LoadDataTable(string _code)
		{
			string query = string.Empty;

			int code;
			// A non-numeric code becomes -1; "12" gives the clause "WHERE a.code = 12".
			if (!int.TryParse(_code, out code)) code = -1;

			query += "SELECT a.*, b.name AS data_updater_name, c.name AS data_creator_name ";
			query += string.Format(" FROM {0} a ", m_dbObject.TableName);
			// With INNER JOINs, a row whose creator or updater has no employees match is not
			// returned, and RefreshData then reports it as missing.
			query += " INNER JOIN employees b ON a.data_updater = b.code ";
			query += " INNER JOIN employees c ON a.data_creator = c.code ";
			query += " WHERE a.code = " + code;

			m_dtTable = GVar.Db.GetDataTable(query, true, false);
			// Null is treated as a load failure; an empty table still returns true and is handled
			// by RefreshData.
			if (m_dtTable == null) return false;

			return true;
		}

		private bool RefreshData()
		{
			if (m_dtTable.Rows.Count == 0)
			{
				MessageBox.Show("해당 자료가 존재하지 않습니다.");
				return false;
			}

			DataRow dr = m_dtTable.Rows[0];

			this.txtCode.Text		= dr["code"].ToString();
			this.txtName.Text		= dr["name"].ToString();
			this.txtRemarks.Text	= dr["remarks"].ToString();


			// Creation and update details appear only for an existing record.
			if (m_saveMode != SaveMode.ADDNEW)
			{
				this.txtDataCreated.Text		= string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
				this.txtDataCreatorName.Text	= dr["data_creator_name"].ToString();
				this.txtDataCreator.Text		= string.Format(" ({0})", dr["data_creator"]);

				this.txtDataUpdated.Text		= string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
				this.txtDataUpdaterName.Text	= dr["data_updater_name"].ToString();
				this.txtDataUpdater.Text		= string.Format(" ({0})", dr["data_updater"]);
			}

			return true;
		}

		private void DataSave()
		{
			// Moves focus to Save before AssignData reads the controls.
			if (!this.btnSave.IsFocused) this.btnSave.Focus();
            if (!this.AssignData()) return;
            if (!this.IsValid()) return;

			bool result = false;
			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					result = this.DbInsert(); break;
				case SaveMode.EDIT:
					result = this.DbUpdate(); break;
			}
			if (!result)
			{
				MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
				return;
			}

			FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
			// On continue, the caller is told the new Code and the form is reset; otherwise
			// setting DialogResult closes the dialog as saved.
			if (chkContinueSave.IsChecked == true)
			{
				if (CallerHandler != null) CallerHandler(this.Code, m_saveMode);
				ContinueAddNew();
			}
			else
				this.DialogResult = true;
		}

		private bool AssignData()
		{
			if (m_dtTable == null || m_dtTable.Rows.Count == 0) return false;

			DataRow dr = m_dtTable.Rows[0];

			if (m_saveMode == SaveMode.ADDNEW)
			{
				// Empty text, as with auto-code, stores DBNull; e.g. "7" stores 7.
				if (txtCode.Text == string.Empty)
					TableBase.ChangedAssign(dr, "code", DBNull.Value);
				else
				{
					// A code that is not a number is left unassigned for IsValid to report.
					int code;
					if (int.TryParse(txtCode.Text, out code))
						TableBase.ChangedAssign(dr, "code", code);
				}
			}

			TableBase.ChangedAssign(dr, "name",     this.txtName.Text);
			TableBase.ChangedAssign(dr, "remarks",  this.txtRemarks.Text);

			return true;
		}

		private bool IsValid()
		{
			// Code checks apply only to a new record whose code is typed by hand.
			if (m_saveMode == SaveMode.ADDNEW && !this.txtCode.IsReadOnly && this.txtCode.IsEmptyControl("코드"))
				return false;

			int code;
			if (m_saveMode == SaveMode.ADDNEW && !this.txtCode.IsReadOnly && !int.TryParse(this.txtCode.Text, out code))
			{
				MessageBox.Show("코드는 숫자로 입력하십시오.");
				this.txtCode.Focus();
				return false;
			}

			if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
			{
				if (m_dbObject.LastInvalidErrMessage != string.Empty)
					MessageBox.Show(m_dbObject.LastInvalidErrMessage);

				// The table reports which field failed, and the matching control gets focus.
				System.Windows.Controls.Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
				if (ctrl != null && ctrl.Focusable) ctrl.Focus();
				return false;
			}

			return true;
		}

		private void ContinueAddNew()
		{
			// Code goes back to "-1" and the saved row is dropped, so the next save inserts again.
			this.Code = "-1";
			m_dtTable.Rows.Clear();

			m_dbObject.GetNewRow(m_dtTable);
			m_dtTable.Rows[0].AcceptChanges();

			if (!this.RefreshData())
			{
				this.Close(); return;
			}

			this.txtName.Focus();
		}

		private bool DbInsert()
		{
			// Creator and updater are both the logged-in user for a new row; DbUpdate sets only
			// the updater.
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

			if (!m_dbObject.InsertRow(m_dtTable.Rows[0])) return false;

			//신규등록 노코드 테이블 :: 코드 가져옴
			this.Code = m_dtTable.Rows[0]["code"].ToString();

			return true;
		}

		private bool DbUpdate()
		{
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

			return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
		}
	}
}
