/*
 * Shows one office category in a dialog for adding or editing and writes it back through
 * OfficeCategoryTable. Code carries the key in for editing and the saved code back out after an
 * insert, starting as "-1". Loaded loads the row into m_dtTable, whose first row is the only one
 * the other methods touch, and copies it into the text boxes. Save copies the boxes back into that
 * row with AssignData, validates, inserts or updates, and then sets DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Windows.Input;
using System.Globalization;

using ZalneVia;
using MjWpfForms;
using Fenvonix.DbObject;

namespace Fenvonix
{
	public partial class OfficeCategorySaveWindow : Window
    {
        /// <summary>
        /// The code box takes at most 4 characters, so a typed code runs no higher than 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;
        #region *** Members ***
        OfficeCategoryTable m_dbObject;
        DataTable m_dtTable;
        IConfigManager m_cfgForm;
        SaveMode m_saveMode;

        public string Code { get; set; }
        #endregion

        #region ★★★★★ Constructor ★★★★★
        public OfficeCategorySaveWindow(SaveMode _saveMode)
		{
			this.InitializeComponent();
            m_saveMode = _saveMode;
            m_dbObject = new OfficeCategoryTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // In add mode this value is still "-1" when Loaded calls LoadDataTable, so the load
            // asks for code -1 before GetNewRow is called on the table.
            Code = "-1";
		}
        #endregion

        #region *** Events ***
        #region Window Event
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            this.txtCode.MaxLength = CODE_MAX_LENGTH;
            this.txtName.MaxLength = 50;
            this.txtRemarks.MaxLength = 100;

            // DataTable 조회
            if (!LoadDataTable(this.Code))
            {
                Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // DataRow 생성, 초기값 입력
                    m_dbObject.GetNewRow(m_dtTable);
                    // AcceptChanges makes the starting values the baseline, so the row counts as
                    // Modified only after a later assignment from the boxes.
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    // The auto-code checkbox is hidden when editing; AssignData also leaves the
                    // code alone in this mode.
                    chkCodeAuto.Visibility = Visibility.Collapsed;
                    break;
            }

            if (!RefreshData())
            {
                Close();
                return;
            }

            this.txtName.Focus();
        }
        void Window_ContentRendered(object sender, EventArgs e)
        {
            // The manage window's name is used, so input rights for this dialog are those of
            // OfficeCategoryManageWindow.
            if (!GVar.Auth.CheckAuth("OfficeCategoryManageWindow", AuthorityType.INPUT))
            {
                Close();
                return;
            }
        }
        void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult를 true로 설정하는 경우 변경내용 체크 skip.
            if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
            {
                if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }
        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    Modules.ControlsUtil.PerformClick(btnSave);
                    e.Handled = true;
                }
            }
        }
        #endregion

        bool LoadDataTable(string _code)
        {
            int code;
            if (!int.TryParse(_code, NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
            {
                return false;
            }
            // The left joins to employees keep a row whose creator or updater has no employee
            // record. In that case the name columns are empty.
            string qry = @"select a.*, b.name AS data_updater_name, c.name AS data_creator_name from office_category a";
            qry += " left join employees b on a.data_updater=b.code";
            qry += " left join employees c on a.data_creator=c.code";
            qry += " where a.code=" + code.ToString(CultureInfo.InvariantCulture);
            m_dtTable = GVar.Db.GetDataTable(qry, true, false);

            // A null table means the load failed, and Loaded then closes the window.
            if (m_dtTable == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the boxes from the first row. Audit dates, formatted year-month-day
        /// hour:minute:second, and creator and updater names with their codes in parentheses, such
        /// as " (12)", are shown only outside add mode.
        /// </summary>
        bool RefreshData()
        {
            DataRow dr = m_dtTable.Rows[0];

            this.txtCode.Text = dr["code"].ToString();
            this.txtName.Text = dr["name"].ToString();
            this.txtRemarks.Text = dr["remarks"].ToString();

            if (m_saveMode != SaveMode.ADDNEW)
            {
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                this.txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);
                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                this.txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }
            return true;
        }

        /// <summary>
        /// Copies the text boxes into the first row and returns false only when a code typed in add
        /// mode is not a number; Save and Closing both call it before reading the row.
        /// </summary>
        bool AssignData()
        {
            DataRow row = m_dtTable.Rows[0];

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // An empty code is saved as DBNull, which presumably lets the code be assigned
                // automatically. Any other text must be a number; otherwise a message is shown
                // and false is returned.
                if (this.txtCode.Text == string.Empty)
                    TableBase.ChangedAssign(row, "code", DBNull.Value);
                else
                {
                    int code;
                    if (!int.TryParse(this.txtCode.Text, out code))
                    {
                        System.Windows.MessageBox.Show("코드는 숫자로 입력하십시오.");
                        this.txtCode.Focus();
                        return false;
                    }
                    TableBase.ChangedAssign(row, "code", code);
                }
            }
            TableBase.ChangedAssign(row, "name", this.txtName.Text);
            TableBase.ChangedAssign(row, "remarks", this.txtRemarks.Text);
            return true;
        }

        void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!this.btnSave.IsFocused)
                this.btnSave.Focus();

            // Values are copied before validation because IsValidInput checks the row, not the
            // boxes.
            if (!AssignData())
                return;
            if (!IsValid())
                return;

            bool isSuccess = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    isSuccess = DbInsert();
                    break;
                case SaveMode.EDIT:
                    isSuccess = DbUpdate();
                    break;
            }

            if (!isSuccess)
            {
                // The same message is shown whatever made the insert or update return false.
                System.Windows.MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
            // Setting DialogResult closes the dialog, and ShowDialog in the manage window returns
            // true.
            DialogResult = true;
        }
        
        bool IsValid()
        {
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    // With auto code checked the box is read-only and empty, so the required check
                    // is skipped.
                    if (!this.txtCode.IsReadOnly)
                        if (Fenvonix.Modules.ControlsUtil.IsEmptyControl(this.txtCode, "코드")) 
                            return false;
                    break;
                case SaveMode.EDIT: break;
            }

            // On failure the table object supplies a message and a field name; a non-empty message
            // is shown, and the control for that field gets focus when it is found and focusable.
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                    System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);

                System.Windows.Controls.Control ctrl = Fenvonix.Modules.ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctrl != null && ctrl.Focusable)
                    ctrl.Focus();
                return false;
            }
            return true;
        }

        bool DbInsert()
        {
            // Creator and updater are both stamped with the logged-in user, including the name
            // columns that LoadDataTable's joins added.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true))
                return false;

            // Code is read back from the row after InsertRow, and the manage window fetches the
            // saved row by it.
            Code = m_dtTable.Rows[0]["code"].ToString();

            return true;
        }

        bool DbUpdate()
        {
            // Only the updater is stamped; the creator fields keep their loaded values.
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // A null check state counts as unchecked. Checking clears the code, so AssignData
            // saves DBNull; unchecking makes the box editable again but leaves it empty.
            this.txtCode.IsReadOnly = this.chkCodeAuto.IsChecked.GetValueOrDefault();
            if (this.txtCode.IsReadOnly)
                this.txtCode.Text = string.Empty;
        }
        #endregion Events
    }
}
