/*
 * Edits one department row, either a new one or an existing one. The row is loaded by code from
 * the configured table, with creator and updater names joined from employees, copied into the
 * controls, and written back through DepartTable as an insert or an update. Window_Loaded runs
 * InitControls, which loads the table, adds a new row in add mode and fills the controls. Saving
 * runs AssignData, IsValid, then DbInsert or DbUpdate. With continue-entry checked, the caller is
 * notified and a fresh row replaces the saved one, so the window stays open.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
	/// <summary>
	/// 부서 등록/수정 윈도우 (DepartManageWindow, DepartFindWindow 에서 호출)
	/// </summary>
	public partial class DepartSaveWindow : System.Windows.Window
	{
		private const int CODE_MAX_LENGTH = 4;

		private DepartTable		m_dbObject;
		private DataTable		m_dtTable;
		private IConfigManager	m_cfgForm;
		private SaveMode		m_saveMode;

		/// <summary>
		/// 신규 부서가 속할 사업장 코드
		/// </summary>
		private int				m_ocode;

		public string Code { get; set; }	// 코드
		public SaveWindowDelegate CallerHandler { private get; set; }	// 계속입력으로 저장할 때 Caller 에게 통지

		public DepartSaveWindow(SaveMode _saveMode, string _tableName, int _ocode)
		{
			this.InitializeComponent();

			m_saveMode = _saveMode;
			m_dbObject = new DepartTable(GVar.Db);
			m_dbObject.TableName = _tableName;
			m_ocode = _ocode;
			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

			// "-1" 은 없는 코드이므로 빈 테이블(컬럼만)을 읽고, 신규등록은 GetNewRow 로 한 행을 만든다.
			this.Code = "-1";
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!this.InitControls()) { this.Close(); return; }
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Runs after Loaded, so a user without input authority for department management sees
			// the window close just after it opens.
			if (!GVar.Auth.CheckAuth("DepartManageWindow", AuthorityType.INPUT)) { this.Close(); return; }
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only unsaved rows are checked. AssignData first copies the control values into the
			// row so RowState shows pending edits. A new row was accepted in NewRow, so an
			// untouched one stays Unchanged and closes without a prompt. If AssignData rejects the
			// code, the prompt is skipped.
			if (this.DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && this.AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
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
			// Plain F2 acts as the save button; F2 with Ctrl, Alt or Shift is ignored.
			if ((e.Key == Key.F2) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
			{
				ControlsUtil.PerformClick(this.btnSave); e.Handled = true;
			}
		}

		private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
		{
			// With auto-code checked the box is read-only and empty, so AssignData stores DBNull
			// for the code and IsValid skips the required-code check.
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
			this.txtName.MaxLength = 50;
			this.txtRemarks.MaxLength = 100;
			// Code is read here, so in edit mode it has to be set after construction and before
			// the window loads. The default "-1" matches no row.
			if (!this.LoadDataTable(this.Code)) return false;

			switch (m_saveMode)
			{
				case SaveMode.ADDNEW:
					this.Title += "- 『신규등록』";
					this.NewRow();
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

			// RefreshData reads Rows[0], so this needs either the loaded row (edit) or the row
			// added by NewRow (add).
			if (!this.RefreshData()) return false;

			this.txtName.Focus();
			return true;
		}

		/// <summary>
		/// 신규 행을 만들고 사업장을 지정한 뒤 초기값을 확정한다 (닫을 때 변경으로 잡히지 않도록).
		/// </summary>
		private void NewRow()
		{
			m_dbObject.GetNewRow(m_dtTable);
			m_dtTable.Rows[0]["ocode"] = m_ocode;
			m_dtTable.Rows[0].AcceptChanges();
		}

		private bool LoadDataTable(string _code)
		{
			string query = string.Empty;

			int code;
			// Text that does not parse, such as "A1", becomes -1. Only an int is ever appended to
			// the WHERE clause.
			if (!int.TryParse(_code, out code)) code = -1;

			query += "SELECT a.*, b.name AS data_updater_name, c.name AS data_creator_name ";
			query += string.Format(" FROM {0} a ", m_dbObject.TableName);
			query += " LEFT JOIN employees b ON a.data_updater = b.code ";
			query += " LEFT JOIN employees c ON a.data_creator = c.code ";
			query += " WHERE a.code = " + code;

			m_dtTable = GVar.Db.GetDataTable(query, true, false);
			if (m_dtTable == null) return false;

			return true;
		}

		private bool RefreshData()
		{
			DataRow dr = m_dtTable.Rows[0];

			this.txtCode.Text		= dr["code"].ToString();
			this.txtName.Text		= dr["name"].ToString();
			this.txtRemarks.Text	= dr["remarks"].ToString();
			this.chkHidden.IsChecked = Convert.ToBoolean(dr["hidden"]);

			// Creation and update details are only shown for an existing row; a new row has none
			// yet.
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
			// 포커스를 옮겨 편집중인 컨트롤의 값을 확정한다.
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
			// A false result covers both a failed save and one with nothing changed, so one
			// message serves both.
			if (!result)
			{
				MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
				return;
			}

			FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
			// CallerHandler is only used in continue mode; otherwise the caller learns of the save
			// through DialogResult.
			if (chkContinueSave.IsChecked == true)
			{
				// 창이 계속 열려 있으므로 저장된 자료를 지금 Caller 에게 알린다.
				if (CallerHandler != null) CallerHandler(this.Code, m_saveMode);
				ContinueAddNew();
			}
			else
				this.DialogResult = true;
		}

		private bool AssignData()
		{
			DataRow dr = m_dtTable.Rows[0];

			// The code is only taken from the text box in add mode; an edited row keeps the code
			// it was loaded with.
			if (m_saveMode == SaveMode.ADDNEW)
			{
				if (txtCode.Text == string.Empty)
					TableBase.ChangedAssign(dr, "code", DBNull.Value);
				else if (int.TryParse(txtCode.Text, out int code))
					TableBase.ChangedAssign(dr, "code", code);
				else
				{
					MessageBox.Show("코드는 숫자로 입력하십시오.");
					txtCode.Focus();
					return false;
				}
			}

			TableBase.ChangedAssign(dr, "name",     this.txtName.Text);
			TableBase.ChangedAssign(dr, "remarks",  this.txtRemarks.Text);
			TableBase.ChangedAssign(dr, "hidden",   this.chkHidden.IsChecked == true);

			return true;
		}

		private bool IsValid()
		{
			// The code is required only when adding and typing it by hand; auto-code mode leaves
			// it empty on purpose.
			if (m_saveMode == SaveMode.ADDNEW && !this.txtCode.IsReadOnly && this.txtCode.IsEmptyControl("코드"))
				return false;

			if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
			{
				if (m_dbObject.LastInvalidErrMessage != string.Empty)
					MessageBox.Show(m_dbObject.LastInvalidErrMessage);

				// LastInvalidErrField names the column that failed, which is mapped back to its
				// control so focus lands on the field to correct.
				System.Windows.Controls.Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
				if (ctrl != null && ctrl.Focusable) ctrl.Focus();
				return false;
			}

			return true;
		}

		private void ContinueAddNew()
		{
			this.Code = "-1";
			// Clearing first keeps the fresh row at Rows[0], which every other method reads.
			m_dtTable.Rows.Clear();
			this.NewRow();

			if (!this.RefreshData())
			{
				this.Close(); return;
			}

			this.txtName.Focus();
		}

		private bool DbInsert()
		{
			// On insert the logged-in user is recorded as both creator and last updater.
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

			if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true)) return false;

			// Code is read from the row after InsertRow, and this value is what CallerHandler
			// receives in continue mode.
			this.Code = m_dtTable.Rows[0]["code"].ToString();

			return true;
		}

		private bool DbUpdate()
		{
			// Only the updater changes on edit; the creator columns keep their loaded values.
			TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

			return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
		}
	}
}
