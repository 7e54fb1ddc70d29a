/*
 * Edits one employee record in a dialog, either adding a new one or changing the one named by
 * Code. On load it sets input limits, fills the office and authority-group combos, and loads a
 * one-row DataTable through EmployeesTable, creating a blank row for new records; RefreshData then
 * copies that row into the controls. Saving runs AssignData to copy the controls back into the
 * row, then IsValid, then DbInsert or DbUpdate. With continuous save on, the caller is notified
 * and the form resets for another new record instead of closing. Closing without a saved result
 * re-runs AssignData and asks before discarding a modified row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ZalneVia;
using MjWpfForms;
using MjWpfForms.ZipCode;

using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// 사원 등록/수정 윈도우 (EmployeesManageUC, EmployeesFindWindow 에서 호출)
    /// </summary>
    public partial class EmployeesSaveWindow : Window
    {
        /// <summary>
        /// Limit on the typed code, so a manually entered code has at most four characters, e.g.
        /// 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;

        /// <summary>
        /// 편집할 사원 코드 (신규 등록은 "-1"), 저장 후에는 저장된 코드
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Only read when adding: if true, the continue-save checkbox is shown and its last state
        /// is restored from the user config.
        /// </summary>
        public bool IsShowContinue { private get; set; }
        /// <summary>
        /// A database field name, resolved to a control by ControlsUtil.GetControlByFieldName on
        /// load; if nothing focusable is found, txtName gets focus instead.
        /// </summary>
        public string FirstFocusFieldName { private get; set; }
        /// <summary>
        /// Called with the saved code and mode only on continuous save, because the window then
        /// stays open and no DialogResult reaches the caller.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// Table access object for employees; it loads, inserts, updates and validates the row.
        /// </summary>
        EmployeesTable m_dbObject;
        /// <summary>
        /// The loaded table; only its first row is ever read or written.
        /// </summary>
        DataTable m_dtTable;
        /// <summary>
        /// Per-user settings for this window, keyed by the class name, shared with the common load
        /// and close routines.
        /// </summary>
        IConfigManager m_cfgForm;
        /// <summary>
        /// Fixed at construction; decides insert versus update and which fields are editable.
        /// </summary>
        SaveMode m_saveMode;

        /// <param name="_isCalledFindWindow">사원 찾기창에서 호출했는지 여부</param>
        public EmployeesSaveWindow(SaveMode _saveMode, bool _isCalledFindWindow = false)
        {
            InitializeComponent();

            m_saveMode = _saveMode;
            m_dbObject = new EmployeesTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);

            // "-1" is the new-record value, so a caller editing must set Code before the window
            // loads, because Window_Loaded reads it to load the row.
            Code = "-1";
        }

        #region Window Event
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load routine fails, the window closes before anything else is loaded.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            txtCode.MaxLength = CODE_MAX_LENGTH;
            txtName.MaxLength = 30;
            txtEmplNo.MaxLength = 20;
            txtSsn.MaxLength = 14;
            txtZipcode.MaxLength = 7;
            txtAddrM.MaxLength = 150;
            txtAddrD.MaxLength = 100;
            txtTelno.MaxLength = 20;
            txtHpno.MaxLength = 20;
            txtEmail.MaxLength = 50;
            txtLoginId.MaxLength = 20;
            txtLoginPasswd.MaxLength = 40;
            txtRemarks.MaxLength = 100;

            // The office and authority combos are filled before RefreshData so that assigning
            // SelectedValue from the row finds matching items.
            FillComboBoxUtil.Fill(cmbOcode, OfficesTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE);
            FillComboBoxUtil.Fill(cmbAuthGroupCode, AuthorityUserGroupTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE);

            // 코드 "-1" 이면 빈 테이블(컬럼만)이 오고, 신규등록은 GetNewRow 로 한 행을 만든다.
            if (!m_dbObject.LoadDataTable(out m_dtTable, Code))
            {
                Close();
                return;
            }

            // In EDIT the code is never reassigned (AssignData writes it only for new records), so
            // the auto-code checkbox is hidden.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    m_dbObject.GetNewRow(m_dtTable);
                    // 초기값이 변경으로 잡히지 않도록 확정한다.
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    chkCodeAuto.Visibility = Visibility.Hidden;
                    break;
            }

            // Fills the controls from the row; a false result closes the window.
            if (!RefreshData())
            {
                Close();
                return;
            }

            // The setting is stored as "True" or "False"; a missing key defaults to "False", so
            // the box starts unchecked.
            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue)
            {
                chkContinueSave.Visibility = Visibility.Visible;
                chkContinueSave.IsChecked = m_cfgForm.GetValue("chkContinueSave", false.ToString()) != false.ToString();
            }
            else
            {
                chkContinueSave.Visibility = Visibility.Hidden;
            }

            // Tracks whether the caller's requested field got focus; otherwise focus falls back to
            // the name box.
            bool bFocus = false;
            if (!string.IsNullOrWhiteSpace(FirstFocusFieldName))
            {
                Control ctl = ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                if (ctl != null && ctl.Focusable)
                {
                    ctl.Focus();
                    bFocus = true;
                }
            }

            if (!bFocus)
                txtName.Focus();
        }

        /// <summary>
        /// The input-authority check runs after the window is drawn; if it fails the window closes
        /// at once.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!GVar.Auth.CheckAuth("EmployeesManageUC", AuthorityType.INPUT, false, true))
            {
                Close();
                return;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 저장(DialogResult true)이 아니면 변경된 내용이 있는지 확인한다.
            if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
            {
                // Choosing No cancels the close. If AssignData fails on a non-numeric code, the
                // condition stops early and the window closes without this question.
                if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Runs for every close that is not cancelled, including after a successful save.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 with no modifier acts as Save; PerformClick does nothing if the button is
            // disabled.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Copies every column of the single row into the controls. Called on load and again after
        /// each continuous save.
        /// </summary>
        private bool RefreshData()
        {
            DataRow row = m_dtTable.Rows[0];

            txtCode.Text = row["code"].ToString();
            txtName.Text = row["name"].ToString();
            txtEmplNo.Text = row["empl_no"].ToString();

            // The office is selected first so FillOfficeCombos loads that office's storehouses and
            // departments before scode and deptcode are selected.
            cmbOcode.SelectedValue = row["ocode"];
            FillOfficeCombos();
            cmbScode.SelectedValue = row["scode"];
            cmbDeptcode.SelectedValue = row["deptcode"];
            cmbAuthGroupCode.SelectedValue = row["auth_group_code"];

            txtLoginId.Text = row["login_id"].ToString();
            txtLoginPasswd.Password = string.Empty;     // 비밀번호는 읽어오지 않는다 (새로 입력할 때만 변경)
            txtSsn.Text = row["ssn"].ToString();
            dtpJoindate.EditValue = row["joindate"];
            dtpRejoindate.EditValue = row["rejoindate"];
            dtpLeavedate.EditValue = row["leavedate"];
            txtTelno.Text = row["telno"].ToString();
            txtHpno.Text = row["hpno"].ToString();
            txtEmail.Text = row["email"].ToString();
            txtZipcode.Text = row["zipcode"].ToString();
            txtAddrM.Text = row["addr_m"].ToString();
            txtAddrD.Text = row["addr_d"].ToString();
            txtRemarks.Text = row["remarks"].ToString();
            // The hidden column must hold a value Convert.ToBoolean accepts.
            chkHidden.IsChecked = Convert.ToBoolean(row["hidden"]);

            // Audit fields are shown only for existing records; a new row has no creator or
            // updater yet.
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

        /// <summary>
        /// 선택한 사업장의 창고, 부서로 콤보박스를 다시 채운다.
        /// </summary>
        private void FillOfficeCombos()
        {
            // No selected office is treated as office 0. The current storehouse and department
            // selections are passed to Fill along with the new lists.
            int ocode = cmbOcode.SelectedValue == null ? 0 : Convert.ToInt32(cmbOcode.SelectedValue);
            FillComboBoxUtil.Fill(cmbScode, StoreHousesTable.GetFillComboBoxData(ocode), FillComboBoxUtil.TopItemType.NONE, cmbScode.SelectedValue);
            FillComboBoxUtil.Fill(cmbDeptcode, DepartTable.GetFillComboBoxData(ocode), FillComboBoxUtil.TopItemType.NONE, cmbDeptcode.SelectedValue);
        }

        /// <summary>
        /// Writes every control value back into the row. Window_Closing then compares RowState with
        /// Modified, and the AcceptChanges after creating a new row keeps untouched defaults from
        /// counting as edits. Returns false only for a non-numeric code.
        /// </summary>
        private bool AssignData()
        {
            DataRow row = m_dtTable.Rows[0];

            // The code is written only for new records. Empty text stores DBNull (as when auto
            // code clears it), "12" stores 12, and "A1" shows a message, focuses the box and stops
            // before any other field is assigned.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                if (txtCode.Text == string.Empty)
                    TableBase.ChangedAssign(row, "code", DBNull.Value);
                else if (int.TryParse(txtCode.Text, out int code))
                    TableBase.ChangedAssign(row, "code", code);
                else
                {
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    txtCode.Focus();
                    return false;
                }
            }

            TableBase.ChangedAssign(row, "name", txtName.Text);
            TableBase.ChangedAssign(row, "empl_no", txtEmplNo.Text);
            TableBase.ChangedAssign(row, "ocode", cmbOcode.SelectedValue);
            TableBase.ChangedAssign(row, "scode", cmbScode.SelectedValue);
            TableBase.ChangedAssign(row, "deptcode", cmbDeptcode.SelectedValue);
            TableBase.ChangedAssign(row, "auth_group_code", cmbAuthGroupCode.SelectedValue);
            TableBase.ChangedAssign(row, "login_id", txtLoginId.Text);
            // The password box is written every time, and RefreshData always leaves it empty.
            TableBase.ChangedAssign(row, "login_passwd", txtLoginPasswd.Password);
            TableBase.ChangedAssign(row, "ssn", txtSsn.Text);
            TableBase.ChangedAssign(row, "joindate", dtpJoindate.EditValue);
            TableBase.ChangedAssign(row, "rejoindate", dtpRejoindate.EditValue);
            TableBase.ChangedAssign(row, "leavedate", dtpLeavedate.EditValue);
            TableBase.ChangedAssign(row, "telno", txtTelno.Text);
            TableBase.ChangedAssign(row, "hpno", txtHpno.Text);
            TableBase.ChangedAssign(row, "email", txtEmail.Text);
            TableBase.ChangedAssign(row, "zipcode", txtZipcode.Text);
            TableBase.ChangedAssign(row, "addr_m", txtAddrM.Text);
            TableBase.ChangedAssign(row, "addr_d", txtAddrD.Text);
            TableBase.ChangedAssign(row, "remarks", txtRemarks.Text);
            // An indeterminate (null) checkbox counts as false.
            TableBase.ChangedAssign(row, "hidden", chkHidden.IsChecked == true);

            return true;
        }

        /// <summary>
        /// Must run after AssignData, since the table-level check reads the row rather than the
        /// controls.
        /// </summary>
        private bool IsValid()
        {
            // The code is required only when it is typed by hand; a read-only box means auto code
            // is on.
            if (m_saveMode == SaveMode.ADDNEW && txtCode.IsReadOnly == false)
            {
                if (ControlsUtil.IsEmptyControl(txtCode, "코드", true)) return false;
            }

            // 로그인ID 가 있는데 저장된 비밀번호(chkpasswd)도, 새 비밀번호도 없으면 저장하지 않는다.
            DataRow row = m_dtTable.Rows[0];
            // Example: login "kim" with an empty password box is rejected when chkpasswd is empty.
            // When editing a record whose chkpasswd has a value, an empty box passes.
            if (txtLoginId.Text != string.Empty && txtLoginPasswd.Password == string.Empty && string.IsNullOrEmpty(row["chkpasswd"].ToString()))
            {
                MessageBox.Show("로그인 비밀번호를 입력해주세요.");
                txtLoginPasswd.Focus();
                return false;
            }

            // The table object reports the failing field name and message; the field is mapped
            // back to a control so focus lands on it.
            if (!m_dbObject.IsValidInput(m_saveMode, row))
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);

                Control focusControl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (focusControl != null && focusControl.Focusable)
                    focusControl.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// A new record gets the current user as both creator and updater before InsertRow.
        /// </summary>
        private bool DbInsert()
        {
            DataRow row = m_dtTable.Rows[0];
            row["data_creator"] = GVar.LoginUser.UserCode;
            row["data_creator_name"] = GVar.LoginUser.UserName;
            row["data_updater"] = GVar.LoginUser.UserCode;
            row["data_updater_name"] = GVar.LoginUser.UserName;

            if (!m_dbObject.InsertRow(row, true))
                return false;

            // Code is read back from the row after the insert, so callers receive the code the row
            // holds after InsertRow.
            Code = row["code"].ToString();
            return true;
        }

        /// <summary>
        /// Only the updater is stamped. A false result covers both an unchanged row and a failed
        /// save.
        /// </summary>
        private bool DbUpdate()
        {
            DataRow row = m_dtTable.Rows[0];
            row["data_updater"] = GVar.LoginUser.UserCode;
            row["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(row, true);
        }

        /// <summary>
        /// Repeats the new-record load path: clear the table, create a fresh row and accept it so
        /// closing sees no edits, then refresh the controls. The auto-code and continue checkboxes
        /// keep their state.
        /// </summary>
        private void ContinueAddNew()
        {
            Code = "-1";

            m_dtTable.Rows.Clear();
            m_dbObject.GetNewRow(m_dtTable);
            m_dtTable.Rows[0].AcceptChanges();

            if (!RefreshData())
            {
                Close();
                return;
            }

            txtName.Focus();
        }

        #region Control Event
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // 포커스를 옮겨 편집중인 컨트롤의 값을 확정한다.
            if (!btnSave.IsFocused)
                btnSave.Focus();

            // Order matters: IsValid reads the row that AssignData has just filled.
            if (!AssignData()) return;
            if (!IsValid()) return;

            bool bRes = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bRes = DbInsert();
                    break;
                case SaveMode.EDIT:
                    bRes = DbUpdate();
                    break;
            }

            // One message covers both "nothing changed" and a failed save, since both return
            // false.
            if (!bRes)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // The confirmation floats over the owner window.
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

            // Continuous save notifies the caller directly, because no DialogResult is set and the
            // window does not close.
            if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW)
            {
                if (CallerHandler != null)
                    CallerHandler(Code, m_saveMode);
                ContinueAddNew();
                return;
            }

            // Setting DialogResult to true closes the dialog and skips the unsaved-changes prompt
            // in Window_Closing.
            DialogResult = true;
        }

        /// <summary>
        /// Checked makes the code box read-only and empty, so AssignData stores DBNull and IsValid
        /// skips the required-code check.
        /// </summary>
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            if (m_saveMode != SaveMode.ADDNEW)
                return;

            txtCode.IsReadOnly = chkCodeAuto.IsChecked.GetValueOrDefault();
            if (txtCode.IsReadOnly)
                txtCode.Text = string.Empty;
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Saved on every click, so the choice is restored the next time the window opens in
            // add mode.
            m_cfgForm.SetValue("chkContinueSave", chkContinueSave.IsChecked.ToString());
        }

        /// <summary>
        /// RemovedItems is empty when a first selection is set, as when RefreshData assigns the
        /// office; RefreshData then refills the combos itself.
        /// </summary>
        private void cmbOcode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            FillOfficeCombos();
        }

        private void btnZipCode_Click(object sender, RoutedEventArgs e)
        {
            ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
        }

        /// <summary>
        /// Enter on a changed, non-empty zip code opens the address finder. Otherwise Enter and the
        /// up and down arrows move focus.
        /// </summary>
        private void txtZipcode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && txtZipcode.Text != string.Empty && txtZipcode.IsModified == true)
            {
                e.Handled = true;
                ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
                return;
            }
            else if (ControlsUtil.MyMoveFocus(sender, e, true))
            {
                e.Handled = true;
                return;
            }
        }
        #endregion
    }
}
