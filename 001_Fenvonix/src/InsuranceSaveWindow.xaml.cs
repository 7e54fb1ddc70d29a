/*
 * Edits one insurance row held in a single-row DataTable, as a dialog the manage window opens in
 * ADDNEW or EDIT mode. On load, LoadDataTable queries the row by Code, which is still -1 for a new
 * record. ADDNEW then adds a fresh row through GetNewRow and accepts it so later edits register as
 * Modified, and RefreshData copies the row into the text boxes. Saving runs AssignData to copy the
 * controls back into Rows[0], then IsValid, then DbInsert or DbUpdate. Success sets Code and
 * DialogResult for the caller, while closing without saving repeats AssignData and asks for
 * confirmation when the row has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Threading;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;

using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// InsuranceSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InsuranceSaveWindow : Window
    {
        private const int CODE_MAX_LENGTH = 4;

        private InsuranceTable m_dbObject;
        /// <summary>
        /// Holds the row being edited; every method reads Rows[0].
        /// </summary>
        private DataTable m_dtTable;

        private IConfigManager m_cfgForm;

        /// <summary>
        /// Fixed by the constructor; picks the title, the insert or update path, and which checks
        /// and fields apply.
        /// </summary>
        private SaveMode m_saveMode;                                // 저장모드

        //------------------------------------------------------------------------------------------------------------
        #region << 속성 >>

        public string Code { get; set; }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        #region << 생성자 >>

        public InsuranceSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            // 저장모드
            m_saveMode = _saveMode;

            m_dbObject = new InsuranceTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // -1 is the value before a code is assigned; in ADDNEW it is what LoadDataTable
            // queries.
            Code = "-1";
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        #region << 윈도우 이벤트 핸들러 >>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                Close();
                return;
            }
            //maxlength
            txtCode.MaxLength = 4;
            txtName.MaxLength = 50;
            txtRemarks.MaxLength = 100;

            // 화면자료 로딩
            if (LoadDataTable(Code) == false)
            {
                // A non-numeric Code or a null table closes the window.
                Close();
                return;
            }

            // 폼모드 전환
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // With no stored row for code -1, the query yields only columns and GetNewRow
                    // supplies Rows[0].
                    m_dbObject.GetNewRow(m_dtTable);
                    // The row becomes Unchanged, so typing makes it Modified and triggers the
                    // close prompt; a row left as Added would not match the Modified test.
                    m_dtTable.Rows[0].AcceptChanges();      // RowState를 변화되지 않은 상태로 가정한다.
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    // The code is fixed in EDIT, so the auto-code option is hidden.
                    this.chkCodeAuto.Visibility = Visibility.Collapsed;
                    break;
            }
            // 테이블자료를 화면으로 로딩
            if (RefreshData() == false)
            {
                this.Close();
                return;
            }

            // 포커스준다.
            this.txtName.Focus();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 자료 입력권한의 사전 체크
            if (GVar.Auth.CheckAuth("InsuranceManageWindow", AuthorityType.INPUT, false, true, true) == false)
            {
                this.Close();
                return;
            }
        }
        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 수정인지 신규인지를 판단
            if (this.DialogResult != true)
            {
                // AssignData runs first so the RowState test sees the current text. A dialog
                // closed by a successful save has DialogResult true and skips this check.
                if (m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    // Answering No cancels the close and keeps the dialog open.
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {   // 『F2』 키 저장
                        ControlsUtil.PerformClick(btnSave);
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        #region << LoadDataTable : 화면자료(메모리 DataTable)를 로드한다. >>

        /// <summary>
        /// 화면자료(메모리 DataTable)를 로드한다.
        /// </summary>
        /// <param name="_code">코드</param>
        /// <returns>성공시 true, 실패시 false</returns>
        private bool LoadDataTable(string _code)
        {
            long codeValue;
            // A code that does not parse as a long stops the load before any SQL is built.
            if (long.TryParse(_code, out codeValue) == false)
                return false;

            // Only the parsed long enters the SQL text; the employee joins add display names for
            // the creator and updater.
            string sql = "select ";
            sql += "a.*, ";
            sql += "b.name AS data_updater_name, ";
            sql += "c.name AS data_creator_name ";
            sql += "from insurance a ";
            // Left joins keep the row even when the creator or updater has no employee record.
            sql += "left join employees b on a.data_updater=b.code ";
            sql += "left join employees c on a.data_creator=c.code ";
            sql += " where a.code=" + codeValue;

            m_dtTable = GVar.Db.GetDataTable(sql);
            if (m_dtTable == null)
                return false;

            return true;
        }
        #endregion
        #region << RefreshData : 멤버변수의 DataTable을 화면에 Load >>

        /// <summary>
        /// 멤버변수의 DataTable을 화면에 Load
        /// </summary>
        /// <returns>성공시 true</returns>
        private bool RefreshData()
        {
            // Needs Rows[0] to exist: EDIT relies on the query finding the row, ADDNEW on
            // GetNewRow.
            DataRow dr = m_dtTable.Rows[0];

            this.txtCode.Text = dr["code"].ToString();
            this.txtName.Text = dr["name"].ToString();
            this.txtRemarks.Text = dr["remarks"].ToString();

            // 등록 및 수정기록 표시
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // Audit fields are shown only outside ADDNEW, since a new row has none yet.
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                this.txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                this.txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }

            return true;
        }
        #endregion
        #region << AssignData : 메모리 테이블에 화면컨트롤 변경사항을 바인딩한다. >>

        /// <summary>
        /// 화면상의 컨트롤에 입력된 정보를 메모리 테이블로 옮긴다.
        /// </summary>
        /// <returns>성공시 true, 실패시 false</returns>
        private bool AssignData()
        {
            DataRow dr = m_dtTable.Rows[0];

            // The code is copied only for new rows; in EDIT the key stays as loaded.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                if (this.txtCode.Text == string.Empty)
                {
                    // An empty code is stored as DBNull, as happens when the auto-code option has
                    // cleared the box.
                    TableBase.ChangedAssign(dr, "code", DBNull.Value);
                }
                else
                {
                    // Input that is not numeric is left unassigned for IsValid to report. The
                    // four-character limit keeps the value within int range.
                    int codeValue;
                    if (int.TryParse(this.txtCode.Text, out codeValue) == true)
                    {
                        TableBase.ChangedAssign(dr, "code", codeValue);
                    }
                }
            }

            // Name and remarks are copied in both modes.
            TableBase.ChangedAssign(dr, "name", this.txtName.Text);
            TableBase.ChangedAssign(dr, "remarks", this.txtRemarks.Text);

            return true;
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        #region << btnSave_Click : 자료저장 >>

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (btnSave.IsFocused == false) btnSave.Focus();    // 컨트롤 강제 Lostfocus

            // 컨트롤에서 메모리 데이블로 바인딩
            if (AssignData() == false) return;

            // 유효성 검사
            if (IsValid() == false) return;

            // DB 작업처리
            bool successed = false;
            // SaveMode chooses between insert and update; any other mode leaves successed false
            // and is reported as a failure.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    successed = DbInsert();
                    break;
                case SaveMode.EDIT:
                    successed = DbUpdate();
                    break;
            }

            // View Update하고 종료한다
            if (successed == false)
            {
                // The same message covers both a failed write and an update with no changes.
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // The notice is shown on the owner because setting DialogResult closes this window;
            // the close handler then skips the unsaved-changes prompt.
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
            // 모두 성공하면 창닫기
            this.DialogResult = true;
        }
        #endregion

        #region << IsValid() : DB 입력자료 유효성 검사 >>

        /// <summary>
        /// DB 입력자료 유효성 검사
        /// </summary>
        /// <returns>유효하면 true, 유효하지 않으면 false</returns>
        private bool IsValid()
        {
            DataRow dr = m_dtTable.Rows[0];

            //키필드의 코드번호 입력여부판단
            if (m_saveMode == SaveMode.ADDNEW)
            {
                // Both code checks run only while the code box is editable; with auto-code checked
                // it is read-only and empty.
                if (this.txtCode.IsReadOnly == false && ControlsUtil.IsEmptyControl(txtCode as Control, "코드", true) == true)
                {
                    return false;
                }

                int codeValue;
                // Example: "12a" fails int.TryParse here, just as AssignData skipped it, so the
                // row's code stays unassigned and the save stops.
                if (this.txtCode.IsReadOnly == false && int.TryParse(this.txtCode.Text, out codeValue) == false)
                {
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    this.txtCode.Focus();
                    return false;
                }
            }

            // DB스키마 정의에 의한 유효성 검사
            if (m_dbObject.IsValidInput(this.m_saveMode, dr) == false)
            {
                // The schema check reports its message and field name through the table object;
                // the field name is mapped back to a control, which gets focus.
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }

                Control ctl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctl != null && ctl.Focusable == true)
                {
                    ctl.Focus();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// 자료를 신규 입력한다.
        /// </summary>
        /// <returns>성공시 true, 실패시 false</returns>
        private bool DbInsert()
        {
            // 입력자 수정자를 편집한다.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            // A new row records the logged-in user as both creator and updater.
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            // DB삽입작업
            if (m_dbObject.InsertRow(m_dtTable.Rows[0], true) == false)
                return false;

            // 자료 삽입이 완료되면 삽입된 키필드 값을 구해온다.
            this.Code = m_dtTable.Rows[0]["code"].ToString();

            // By here Code holds whatever the row's code is after InsertRow, and the manage window
            // re-queries with it; if that is still DBNull, the empty string fails the parse in
            // RefreshSheetRow and the grid stays unchanged.
            return true;
        }

        /// <summary>
        /// 자료를 수정한다.
        /// </summary>
        /// <returns>성공시 true, 실패시 false</returns>
        private bool DbUpdate()
        {
            // 수정자를 편집한다.
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            // Only the updater changes on edit; the creator columns keep their loaded values.
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }
        #endregion
        //------------------------------------------------------------------------------------------------------------
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // Checking auto-code makes the code box read-only and clears it, so AssignData stores
            // DBNull and IsValid skips the code checks. A null IsChecked counts as unchecked, and
            // unchecking leaves the box empty but editable.
            this.txtCode.IsReadOnly = chkCodeAuto.IsChecked.GetValueOrDefault();
            if (this.txtCode.IsReadOnly) this.txtCode.Text = string.Empty;
        }
    }
}
