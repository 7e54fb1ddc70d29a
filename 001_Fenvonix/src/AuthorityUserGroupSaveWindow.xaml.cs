using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using Fenvonix.DbObject;

namespace Fenvonix
{
	/// <summary>
	/// AuthorityUserGroupSaveWindow.xaml 형식 코드와 코드 숨김 파일 <br/>
	/// 설정:: 권한그룹 등록/수정 윈도우
	/// </summary>
	public partial class AuthorityUserGroupSaveWindow : Window
	{
		#region 사용자 변수
		/// <summary>
		/// Typed codes are capped at this many characters, which matches the column width.
		/// </summary>
		private const int CODE_MAX_LENGTH = 4;	// DB테이블의 해당 컬럼 자리수

		private Fenvonix.DbObject.AuthorityUserGroupTable m_dbObject;

		private DataTable m_dtTable;			// 전표 데이터 테이블

		// 이 폼의 설정은 같은 종류의 이 폼끼리 공유한다
		private IConfigManager m_cfgForm;

		// 저장 종류
		private SaveMode m_saveMode;
		#endregion


		#region 프로퍼티
		public string Code { get; set; }
		public SaveWindowDelegate CallerHandler { private get; set; }
		#endregion

		public AuthorityUserGroupSaveWindow(SaveMode _saveMode)
		{
			InitializeComponent();

			m_saveMode = _saveMode;
			m_dbObject = new Fenvonix.DbObject.AuthorityUserGroupTable(GVar.Db);
			m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);

			// Callers set Code before the window loads. It is parsed as an integer and used in the
			// query, so the -1 default still yields a table for GetNewRow to fill.
			Code = "-1";
		}

		#region 윈도우 이벤트
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!InitControls()) { 
				Close(); 
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// DialogResult is nullable, so anything other than true counts as not saved.
			// AssignData first copies the controls into the row so that RowState reflects any
			// unsaved edits.
			if (!(DialogResult == true) && m_dtTable != null) {
				// 새로 추가 모드일 때
				if (AssignData()) {
					if (m_dtTable.Rows[0].RowState == DataRowState.Modified) {
						if (ZalneVia.MsgBox.ShowYesNo("변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No) {
							e.Cancel = true;	// 윈도우 닫기 취소
							return;
						}
					}
				}
			}

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {	// 저장
				Fenvonix.Modules.ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}

		private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
		{
			txtCode.IsReadOnly = chkCodeAuto.IsChecked.GetValueOrDefault();
			if (txtCode.IsReadOnly) {
				txtCode.Text = string.Empty;
			}
		}
		#endregion

        #region 버튼 이벤트
        private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			DataSave();
		}
		#endregion


		#region 초기화 - InitControls()
		/// <summary>
		/// 각 종 컨트롤 초기화
		/// </summary>
		private bool InitControls()
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				return false;
			}

			// [TextBox] [코드]
			txtCode.MaxLength = CODE_MAX_LENGTH;

			// 데이터 로드
			if (!LoadDataTable(Code)) {
				return false;
			}

			switch (m_saveMode) {
				case SaveMode.ADDNEW:
					this.Title += "- 『신규등록』";
					m_dbObject.GetNewRow(m_dtTable);
					// Marks the blank row Unchanged, so closing without typing does not prompt.
					// Only edits made after this point leave it Modified.
					m_dtTable.Rows[0].AcceptChanges();
					break;

				case SaveMode.EDIT:
					this.Title += "- 『수정』";

					// [CheckBox] [코드 자동부여]
					chkCodeAuto.Visibility = Visibility.Collapsed;
					txtCode.IsTabStop = false;

					// Groups with code 1 or 2 keep their name, and focus then goes to the remarks
					// box instead.
					string code = m_dtTable.Rows[0]["code"].ToString();
					if (code.Equals("1") || code.Equals("2")) {
						txtName.IsReadOnly = true;
						txtName.IsTabStop = false;
					}
					break;
			}


			// [CheckBox] [계속 등록]
			if (m_saveMode == SaveMode.ADDNEW) {
                chkContinueSave.Visibility = Visibility.Visible;
            } else {
                chkContinueSave.Visibility = Visibility.Collapsed;
            }



			// 데이터 컨트롤에 보이기
			if (!RefreshData()) {
				return false;
			}

			// 컨트롤 포커스
			if (txtName.IsReadOnly) {
				txtRemarks.Focus();
			} else {
				txtName.Focus();
			}
			return true;
		}
		#endregion


		#region 데이터 조회 - LoadDataTable()
		/// <summary>
		/// 권한그룹 자료 조회
		/// </summary>
		private bool LoadDataTable(string _code)
		{
			int code;
			// Only an integer reaches the concatenated WHERE clause. Any other text aborts loading
			// and closes the window.
			if (!int.TryParse(_code, out code)) { return false; }

			string sql = string.Empty;

			sql += "SELECT a.*, ";
			sql += " b.name AS data_updater_name, ";
			sql += " c.name AS data_creator_name ";
			sql += " FROM authority_user_group a ";
			// Inner joins return the row only when both the creator and the updater exist in
			// employees.
			sql += " LEFT JOIN employees b ON a.data_updater = b.code ";
			sql += " LEFT JOIN employees c ON a.data_creator = c.code ";
			sql += " WHERE a.code = " + code;

			m_dtTable = GVar.Db.GetDataTable(sql, true, false);
			if (m_dtTable == null) { return false; }

			return true;
		}
		#endregion

		#region 컨트롤에 보이기 RefreshData()
		// [컨트롤] 에 보이기
		private bool RefreshData()
		{
			// Callers must have left exactly one row in the table, either the loaded record or the
			// one from GetNewRow.
			DataRow dr = m_dtTable.Rows[0];

			// [TextBox] [코드]
			txtCode.Text = dr["code"].ToString();

			// [TextBox] [명칭]
			txtName.Text = dr["name"].ToString();

			// [TextBox] [비고]
			txtRemarks.Text = dr["remarks"].ToString();

			if (m_saveMode != SaveMode.ADDNEW) {
				// [TextBlock] [입력일시]
				txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);

				// [TextBlock] [입력자]
				txtDataCreatorName.Text = dr["data_creator_name"].ToString();
				txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

				// [TextBlock] [수정일시]
				txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);

				// [TextBlock] [수정자]
				txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
				txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
			}

			return true;
		}
		#endregion

		#region 자료저장 버튼 DataSave()
		/// <summary>
		/// 저장버튼 눌러서 저장
		/// </summary>
		private void DataSave()
		{
			// 컨트롤 포커스
			if (!btnSave.IsFocused) { btnSave.Focus(); }

			if (!AssignData()) { return; }				// DataRow에 대입하기
			if (!IsValid()) { return; }					// 입력값 점검

			bool bRet = false;
			switch (m_saveMode) {
				case SaveMode.ADDNEW:
					bRet = DbInsert();		// INSERT
					break;

				case SaveMode.EDIT:
					bRet = DbUpdate();		// UPDATE
					break;
			}

			// 결과 판단
			if (!bRet) {
				// A false result covers both a failed save and a save with nothing changed.
				MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
				return;
			}

            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false);
            // 계속 입력 모드일 때
            if(chkContinueSave.IsChecked == true) {
                // 핸들러 실행
                if (CallerHandler != null) {
                    // The handler gets the just-saved code before ContinueAddNew resets Code to
                    // -1.
                    CallerHandler(Code, m_saveMode);
                }
                ContinueAddNew();
            } else {
                DialogResult = true;
            }
		}
		#endregion


		#region DataRow에 대입하기, 입력값 점검
		/// <summary>
		/// DataTable에 컨트롤 입력값 대입
		/// </summary>
		private bool AssignData()
		{
			DataRow dr = m_dtTable.Rows[0];

			// [CheckBox] [코드 자동부여] 체크시, 새로 추가 모드일 때
			if (m_saveMode == SaveMode.ADDNEW) {
				// An empty box is stored as DBNull. Checking the auto-code box clears the box, so
				// auto-assignment lands here.
				if (txtCode.Text == string.Empty) {
					dr.ChangedAssign("code", DBNull.Value);
				} else {
					// Text that is not a valid integer is rejected with a message and the row is left as is.
					int newCode;
					if (!int.TryParse(txtCode.Text, out newCode)) {
						MessageBox.Show("코드는 숫자로 입력하십시오.");
						if (txtCode.Focusable) txtCode.Focus();
						return false;
					}
					dr.ChangedAssign("code", newCode);
				}
			}

			// [TextBox] [명칭]
			dr.ChangedAssign("name", txtName.Text);

			// [TextBox] [비고]
			dr.ChangedAssign("remarks", txtRemarks.Text);

			return true;
		}

		/// <summary>
		/// 입력값 점검
		/// </summary>
		private bool IsValid()
		{
			// [TextBox] [코드]
			if (m_saveMode == SaveMode.ADDNEW) {	// 새로 추가 모드일 때
				// With auto-code checked the box is read-only, so an empty code is allowed in that
				// case.
				if (!txtCode.IsReadOnly) {		// 입력가능 상태일 때
					if (Fenvonix.Modules.ControlsUtil.IsEmptyControl(txtCode, "코드", true)) {
						return false;
					}
				}
			}

			// DB입력규칙 체크
			if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0])) {
				if (m_dbObject.LastInvalidErrMessage != string.Empty) MessageBox.Show(m_dbObject.LastInvalidErrMessage);

				Control control = Fenvonix.Modules.ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
				if (control != null) { if (control.Focusable) control.Focus(); }

				return false;
			}

			return true;
		}
		#endregion

		#region 계속 추가하기 (기존 입력내역 + 계속 추가하기 체크일 때)
		private void ContinueAddNew()
		{
			// 신규등록 모드 초기화
			Code = "-1";
			// Same reset as on load: a fresh blank row accepted as Unchanged, so the close prompt
			// only reacts to new typing.
			m_dtTable.Rows.Clear();
			m_dbObject.GetNewRow(m_dtTable);
			m_dtTable.Rows[0].AcceptChanges();

			// 데이터 컨트롤에 보이기
			if (!RefreshData()) {
				Close();
				return;
			}

			// 컨트롤 초기화
			txtName.Focus();
		}
		#endregion

		#region INSERT 쿼리문 DbInsert()
		/// <summary>
		/// INSERT 실행
		/// </summary>
		private bool DbInsert()
		{
			DataRow dr = m_dtTable.Rows[0];

			// 입력자, 수정자 지정
			dr.ChangedAssign("data_creator", GVar.LoginUser.UserCode);
			dr.ChangedAssign("data_updater", GVar.LoginUser.UserCode);

			if (!m_dbObject.InsertRow(dr, true)) {
				return false;
			}

			// 신규키 재지정
			Code = dr["code"].ToString();

			// 성공
			return true;
		}
		#endregion

		#region UPDATE 쿼리문 DbUpdate()
		/// <summary>
		/// UPDATE 실행
		/// </summary>
		private bool DbUpdate()
		{
			DataRow dr = m_dtTable.Rows[0];

			// 수정자 지정
			dr.ChangedAssign("data_updater", GVar.LoginUser.UserCode);

			if (!m_dbObject.UpdateRow(dr, true)) {
				return false;
			}

			// 성공
			return true;
		}
		#endregion
	}
}
