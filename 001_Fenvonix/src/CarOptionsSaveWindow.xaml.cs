/*
 * Modal dialog that adds or edits one car_option_category row, selected by the SaveMode given to
 * the constructor and by Code. Window_Loaded loads the row by Code into a one-row table; in add
 * mode Code stays "-1", a new row is created and then marked unchanged. Text boxes are copied into
 * that row by AssignData, checked by IsValid, and written by DbInsert or DbUpdate. On success Code
 * holds the saved key and DialogResult becomes true. Closing without saving asks for confirmation
 * only when the copied values changed the row.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// CarOptionsSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CarOptionsSaveWindow : Window 
    {
        /// <summary>
        /// Also applied as txtCode.MaxLength in Window_Loaded.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;

        // members
        private CarOptionsTable m_dbObject;
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm;
        private SaveMode m_saveMode;
        /// <summary>
        /// Set by the owner before ShowDialog in edit mode; after a successful insert it holds the
        /// new row's code.
        /// </summary>
        public string Code { get; set; }

        public CarOptionsSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();
            m_saveMode = _saveMode;
            m_dbObject = new CarOptionsTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            // "-1" makes add mode load through LoadDataTable as well, which gives the table its
            // column layout.
            this.Code = "-1";
        }

        #region '-- Event Handlers --'
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            this.txtCode.MaxLength = CODE_MAX_LENGTH;
            this.txtName.MaxLength = 50;
            this.txtRemarks.MaxLength = 100;

            if (!LoadDataTable(this.Code))
            {
                this.Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // Every later step reads the row at Rows[0].
                    m_dbObject.GetNewRow(m_dtTable);
                    // Marking the new row unchanged means that only edits made by the user set it
                    // to Modified, and that state is what Window_Closing checks.
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    // The code cannot change in edit mode, so the auto-code checkbox is hidden.
                    this.chkCodeAuto.Visibility = System.Windows.Visibility.Collapsed;
                    break;

            }

            if (!RefreshData())
            {
                this.Close();
                return;
            }

            this.txtName.Focus();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Input permission is checked under the car options manage screen's code.
            if (!GVar.Auth.CheckAuth("CarOptionsManageWindow", AuthorityType.INPUT))
            {
                this.Close();
                return;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs only when the dialog was not saved. The text boxes are first copied into the
            // row, so its RowState shows whether anything differs.
            if (!(DialogResult == true) && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                if (AssignData())
                {
                    if (m_dtTable.Rows[0].RowState == DataRowState.Modified &&
                        MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                    {
                        // Cancelling keeps the dialog open, and the common closing step is
                        // skipped.
                        e.Cancel = true;
                        return;
                    }
                }
            }

            GMod.WindowClosingCommon(this, this.m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    // F2 saves, the same as clicking btnSave.
                    ControlsUtil.PerformClick(this.btnSave);
                    e.Handled = true;
                }
            }
        }
        #endregion

        private bool LoadDataTable(string _code)
        {
            int code;
            // The key is parsed to an integer before it is put into the SQL text.
            if (!int.TryParse(_code, out code))
                return false;

            string sql = "select a.*, b.name AS data_updater_name, c.name AS data_creator_name from car_option_category a";
            // Left joins keep the row even when the creator or updater no longer exists in
            // employees.
            sql += " left join employees b on a.data_updater=b.code";
            sql += " left join employees c on a.data_creator=c.code";
            sql += " where a.code=" + code;

            m_dtTable = GVar.Db.GetDataTable(sql);
            // A query that finds no row is not rejected here; only a null table counts as a
            // failure.
            if (m_dtTable == null)
                return false;
            return true;
        }

        private bool RefreshData()
        {
            // Takes the first row of the loaded table, which holds either the row being edited or
            // the new row.
            DataRow dr = m_dtTable.Rows[0];
            this.txtCode.Text = dr["code"].ToString();
            this.txtName.Text = dr["name"].ToString();
            this.txtRemarks.Text = dr["remarks"].ToString();

            if (m_saveMode != SaveMode.ADDNEW)
            {
                // Creation and update details only exist for saved rows. The dates show as, for
                // example, "2020-01-31 14:05:09".
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                this.txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                this.txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }

            

            return true;
        }

        private bool AssignData()
        {
            DataRow dr = m_dtTable.Rows[0];

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // An empty code is stored as DBNull. This is the case when auto-code has cleared
                // the box.
                if (this.txtCode.Text == string.Empty)
                {
                    TableBase.ChangedAssign(dr, "code", DBNull.Value);
                }
                else
                {
                    // Non-numeric text is rejected here before it reaches the row.
                    int code;
                    if (!Int32.TryParse(this.txtCode.Text, out code))
                    {
                        MessageBox.Show("코드는 숫자로 입력하십시오.");
                        this.txtCode.Focus();
                        return false;
                    }
                    TableBase.ChangedAssign(dr, "code", code);
                }
                
            }
            // Name and remarks are copied in every mode, but the code only when adding.
            TableBase.ChangedAssign(dr, "name", this.txtName.Text);
            TableBase.ChangedAssign(dr, "remarks", this.txtRemarks.Text);

            return true;
        }

        #region '-- Button Event Handlers --'
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!btnSave.IsFocused) btnSave.Focus();

            // Order matters: the row is filled first, then validated, then written.
            if (!AssignData())
                return;

            if (!this.IsValid())
                return;

            bool bRes = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW: bRes = this.DbInsert(); break;
                case SaveMode.EDIT: bRes = this.DbUpdate(); break;
            }

            if (!bRes)
            {
                // The same message covers both an unchanged row and a failed write.
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
            // Setting DialogResult closes the window; Window_Closing then skips the
            // unsaved-changes prompt because DialogResult is true.
            this.DialogResult = true;
        }
        #endregion

        #region '-- [PRIVATE] - 유틸리티 --'
        private bool IsValid()
        {
            if(m_saveMode == SaveMode.ADDNEW)
            {
                // 주 코드를 수동 부여하는 경우
                if (!txtCode.IsReadOnly)
                {
                    // A code typed by hand must not be empty; when auto-code is on, the box is
                    // read-only and this check is skipped.
                    if (ControlsUtil.IsEmptyControl(txtCode, "코드", true))
                        return false;
                }
                
                // 주 코드를 자동 부여하는 경우 - DATAROW에서 KEYFIELD를 NULL로 채워야 한다.
            }
            else
            {
                // KEYFIELD 는 수정이 불가능 하므로 체크하지 않음.
            }

            // ^^: 포괄적 데이터 유효성 체크
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                // 유효성 오류시 나오는 메시지
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }

                // Moves focus to the control bound to the field that failed, when one can be found
                // and can take focus.
                var control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (control != null)
                {
                    if (control.Focusable)
                        control.Focus();
                }
                return false;
            }

            return true;
        }

        private bool DbInsert()
        {
            // The login user is recorded as both creator and updater of the new row.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true))
                return false;

            // Reads the code back from the row after the insert, and the owner then uses it to
            // reload the row. A DBNull code becomes an empty string, which RefreshSheetRow cannot
            // parse, so no row is added to the grid.
            this.Code = m_dtTable.Rows[0]["code"].ToString();
            return true;
        }

        private bool DbUpdate()
        {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            // Only the updater fields change; the creator fields from the loaded row stay as they
            // are.
            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // A null check state counts as unchecked. While the box is checked, the code is
            // cleared so that AssignData stores DBNull.
            this.txtCode.IsReadOnly = chkCodeAuto.IsChecked.GetValueOrDefault();
            if (this.txtCode.IsReadOnly)
                this.txtCode.Text = string.Empty;
        }
        #endregion


    }
}
