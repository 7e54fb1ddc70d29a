/*
 * Shows one row of the storehouse category group table in a form for adding or changing it.
 * LoadDataTable reads the row whose code is Code into a DataTable. For a new entry, Code stays -1
 * and GetNewRow adds a row. RefreshData copies the fields into the text boxes. On save, AssignData
 * copies them back, IsValid checks them, and DbInsert or DbUpdate writes the row. The caller is
 * then told through CallerHandler, and the form either resets for another new row or sets
 * DialogResult true.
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
    /// 창고군 그룹 자료입력창
    /// </summary>
    public partial class StorehousesCategoryGroupSaveWindow : Window
    {
        /// <summary>
        /// Limits the typed code to four characters, such as 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4; // MAX 길이가 4자리

        private StorehousesCategoryGroupTable m_dbObject;
        /// <summary>
        /// Row 0 of this table is the record being edited, and every method below reads Rows[0].
        /// </summary>
        private DataTable m_dtTable;

        private IConfigManager m_cfgForm;
        private SaveMode m_saveMode;

        /// <summary>
        /// 수정/입력시 사용할 행 코드값.
        /// -1 => 신규입력
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// '계속입력' 버튼을 보여줄 여부
        /// </summary>
        public bool IsShowContinue { private get; set; }
        /// <summary>
        /// 핸들러 - 호출창에 Delegate 로 저장/수정된 code값과 savemode 전송
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// Code is set to "-1" here. An object initializer such as Code = key in the caller runs
        /// after the constructor and overrides it.
        /// </summary>
        public StorehousesCategoryGroupSaveWindow(SaveMode _saveMode, string _tableName)
        {
            InitializeComponent();

            m_saveMode = _saveMode;

            m_dbObject = new StorehousesCategoryGroupTable(GVar.Db);
            // Takes the table name from the caller so both windows work on the same table.
            m_dbObject.TableName = _tableName;
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            Code = "-1";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!InitControls())
            {
                Close();
                return;
            }
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Input rights are checked under the manage window's name, so both windows share one
            // permission entry.
            if (!GVar.Auth.CheckAuth("StorehousesCategoryGroupManageWindow", AuthorityType.INPUT, false, true, true)) { Close(); return; }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 작업 남아 있는 데이터 저장 확인
            if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                // Unless the save set DialogResult true, the form is copied into the row first, so
                // RowState shows whether anything was edited. Only a Modified row brings up the
                // prompt, and answering No cancels the close. New rows were accepted after
                // creation, so typing into a new form also counts as Modified.
                if (AssignData())
                    if (m_dtTable.Rows[0].RowState == DataRowState.Modified)
                        if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                        { e.Cancel = true; return; }
            }

            // Runs only when the close was not cancelled above.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 without modifiers saves, the same as the save button.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // With auto-code checked, the code box becomes read-only and is cleared, so AssignData
            // stores DBNull for code and IsValid skips the code checks.
            txtCode.IsReadOnly = chkCodeAuto.IsChecked == true;
            if (txtCode.IsReadOnly) // 읽기전용인 경우 지운다
            {
                txtCode.Text = string.Empty;
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DataSave();
        }

        /// <summary>
        /// 창 초기화
        /// </summary>
        private bool InitControls()
        {
            // A false return makes Window_Loaded close the window.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { return false; }

            // 객체 초기화
            txtCode.MaxLength = CODE_MAX_LENGTH;
            // Name is capped at 50 characters and remarks at 100.
            txtName.MaxLength = 50;
            txtRemarks.MaxLength = 100;

            // 데이터 테이블 초기화
            if (!LoadDataTable(Code))
            {
                // A null table ends init, and the window closes.
                return false;
            }

            // checkbox visible
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    m_dbObject.GetNewRow(m_dtTable); // 행 추가
                    m_dtTable.Rows[0].AcceptChanges(); // 객체 초기화시 값이 있는 경우 DataRowState가 New가 되므로 변경
                    break;
                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    // EDIT hides the auto-code option; AssignData and IsValid also leave code
                    // untouched in that mode.
                    chkCodeAuto.Visibility = Visibility.Hidden;
                    break;
            }

            // 객체 값 표시
            if (!RefreshData())
            {
                return false;
            }

            txtName.Focus(); // 포커스 처리

            // The continue checkbox appears only for new entries when the caller asked for it. Its
            // last state is restored from the form config, where chkContinueSave_Click stores it.
            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue)
            {
                chkContinueSave.Visibility = Visibility.Visible;
                // Any stored value other than "False" checks the box.
                if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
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

            return true;
        }
        /// <summary>
        /// 데이터 테이블 생성 및 초기화
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            string strSql = string.Empty;
            // Joins employees twice to get the creator and updater names; LEFT JOIN keeps the row
            // even when a user code has no matching employee.
            strSql += "SELECT a.*, b.name AS data_updater_name, c.name AS data_creator_name ";
            strSql += string.Format(" FROM {0} as a ", m_dbObject.TableName);
            strSql += " LEFT JOIN employees as b ON a.data_updater = b.code ";
            strSql += " LEFT JOIN employees as c ON a.data_creator = c.code ";
            // For a new entry _code is "-1".
            strSql += " WHERE a.code = " + _code;

            m_dtTable = GVar.Db.GetDataTable(strSql, true);
            if (m_dtTable == null)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 창에 포함된 컨트롤에 데이터 초기화
        /// </summary>
        private bool RefreshData()
        {
            // Requires the table to contain a row at index 0.
            var dr = m_dtTable.Rows[0];

            // For a new row, these show whatever values GetNewRow put in.
            txtCode.Text = dr["code"].ToString();
            txtName.Text = dr["name"].ToString();
            txtRemarks.Text = dr["remarks"].ToString();

            // Audit fields are filled only when not adding.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // 정보 초기화
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }

            return true;
        }
        /// <summary>
        /// 자료저장 - db에 저장
        /// </summary>
        private void DataSave()
        {
            if (!btnSave.IsFocused) btnSave.Focus();

            // 컨트롤 ==> 모델
            if (!AssignData())
            {
                return;
            }

            // 데이터 유효성 검사
            if (!IsValid())
            {
                return;
            }

            // 저장
            bool result = false;
            // An unknown mode leaves result false and is reported like a failure.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    result = DbInsert();
                    break;
                case SaveMode.EDIT:
                    result = DbUpdate();
                    break;
            }

            // False covers both a failed write and an update that changed nothing.
            if (!result)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            FloatMsg.Show("자료가 저장되었습니다.", Owner);

            if (CallerHandler != null)
            {
                // The handler runs before the window closes or resets; after an insert, Code
                // already holds the code read back from the row.
                CallerHandler(Code, m_saveMode);
            }

            // 신규 추가의 경우, '계속추가' 체크박스 체크되어져 있으면 창을 닫지 않고, 다음 항목을 추가 입력하도록 조치한다.
            if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW)
            {
                ContinueAddNew();
            }
            else
            {
                // Setting DialogResult true closes the dialog and skips the unsaved-changes prompt
                // in Window_Closing.
                DialogResult = true;
            }
        }
        /// <summary>
        /// 자료 계속 추가
        /// </summary>
        private void ContinueAddNew()
        {
            // 재실행을 위해 기존 속성값 초기화
            Code = "-1";
            // Removes the saved row so the new row becomes Rows[0]. It is accepted right away, so
            // the close prompt only appears once the user types into it.
            m_dtTable.Rows.Clear();

            // 객체 초기화
            m_dbObject.GetNewRow(m_dtTable); // 행 추가
            m_dtTable.Rows[0].AcceptChanges(); // 객체 초기화시 값이 있는 경우 DataRowState가 New가 되므로 변경

            // 객체 값 표시
            if (!RefreshData())
            {
                // If the form cannot be refilled, the window closes.
                Close();
                return;
            }

            txtName.Focus(); // 포커스 처리
        }
        /// <summary>
        /// 입력,수정된 데이터를 모델(DataTable)에 대입
        /// </summary>
        private bool AssignData()
        {
            var dr = m_dtTable.Rows[0];

            // Code is copied into the row only for new entries; in EDIT it stays as loaded.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                if (txtCode.Text == string.Empty)
                {
                    // An empty code box, for example with auto-code on, stores DBNull.
                    TableBase.ChangedAssign(dr, "code", DBNull.Value);
                }
                else
                {
                    // Non-numeric text is left unassigned for IsValid to report; the code box has
                    // no digit filter shown here.
                    int code;
                    if (int.TryParse(txtCode.Text, out code))
                        TableBase.ChangedAssign(dr, "code", code);
                }
            }
            TableBase.ChangedAssign(dr, "name", txtName.Text);
            TableBase.ChangedAssign(dr, "remarks", txtRemarks.Text);

            return true;
        }
        /// <summary>
        /// 모델 자료 유효성 검사
        /// </summary>
        private bool IsValid()
        {
            // '신규생성'인 경우에만 code 항목 검사
            if (m_saveMode == SaveMode.ADDNEW)
            {
                // When the box is read-only because auto-code is on, both code checks are skipped.
                if (!txtCode.IsReadOnly)
                    if (ControlsUtil.IsEmptyControl(txtCode, "코드")) { return false; }

                int code;
                // Text such as "12a" fails to parse and is reported here, because AssignData left
                // it out of the row.
                if (!txtCode.IsReadOnly && !int.TryParse(txtCode.Text, out code))
                {
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    txtCode.Focus();
                    return false;
                }
            }

            // The table object validates row 0. On failure it gives a message and a field name,
            // and the control bound to that field takes focus.
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                // if invalid input occurs. set focus
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }
                var ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctrl != null && ctrl.Focusable) { ctrl.Focus(); }
                return false;
            }

            return true;
        }
        /// <summary>
        /// 자료추가 - db에 저장
        /// </summary>
        private bool DbInsert()
        {
            // A new row records the logged-in user as both creator and updater.
            TableBase.ChangedAssign(m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true)) { return false; }

            // Reads the code back from the row after InsertRow, so the caller gets whatever code
            // the row holds at that point.
            Code = m_dtTable.Rows[0]["code"].ToString();

            return true;
        }
        /// <summary>
        ///  자료수정 - db에 저장
        /// </summary>
        private bool DbUpdate()
        {
            // Only the updater changes on edit; the creator fields are left as loaded.
            TableBase.ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }
        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves the state on every click as "True" or "False", and InitControls restores it
            // next time.
            m_cfgForm.SetValue("chkContinueSave", chkContinueSave.IsChecked.ToString());
        }
    }
}
