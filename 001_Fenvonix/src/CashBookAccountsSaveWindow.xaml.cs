/*
 * A WPF dialog that adds or edits one cashbook account record, held as the first row of a
 * DataTable. On load it reads the record whose key is Code. In ADDNEW mode it also appends a fresh
 * row with optional default name and section. RefreshData copies Rows[0] into the controls, and
 * AssignData copies the controls back. Saving validates, then inserts or updates, notifies
 * CallerHandler, and either closes with DialogResult true or resets for another entry. Closing
 * without saving asks for confirmation when the row is Modified.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// CashBookAccountsSaveWindow.xaml의 상호 작용 논리
    /// </summary>
    public partial class CashBookAccountsSaveWindow : Window
    {
        /// <summary>
        /// Table helper that supplies new rows, validates input, and performs the insert or update
        /// for the record.
        /// </summary>
        private DbObject.CashBookAccountsTable m_dbObject;
        /// <summary>
        /// Loaded by LoadDataTable. Every other method reads and writes only Rows[0], so a row must
        /// exist once Window_Loaded has run.
        /// </summary>
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Fixed at construction. It picks the title suffix, whether defaults and audit fields
        /// apply, and whether saving inserts or updates.
        /// </summary>
        private SaveMode m_saveMode;

        /// <summary>
        /// Record key as text. LoadDataTable parses it as a long, DbInsert replaces it with the
        /// inserted code, and CallerHandler receives it after each successful save.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 조회이외의 모드에서 호출함수 실행시 사용
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// 신규등록시 기본 구분
        /// </summary>
        public int AddNewDefaultSection { private get; set; } = -1;

        /// <summary>
        /// 신규등록시 기본 text
        /// </summary>
        public string AddNewDefaultText { private get; set; }

        /// <summary>
        /// 연속등록 보여주기
        /// </summary>
        public bool IsShowContinue { private get; set; }

        public CashBookAccountsSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();
            m_saveMode = _saveMode;

            m_dbObject = new DbObject.CashBookAccountsTable(GVar.Db);

            // Per-window settings keyed by the class name, handed to the common load and close
            // helpers.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

            // Stays "-1" unless the caller sets Code before the window loads.
            Code = "-1";
        }

        /// <summary>
        /// Steps run in this order: common setup, load, mode-specific row setup, checkbox
        /// visibility, then filling the controls. Any failing step closes the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            this.txtName.MaxLength = 50;
            this.txtRemarks.MaxLength = 100;

            if (!LoadDataTable(Code))
            {
                Close();
                return;
            }

            // 신규등록할 경우 행추가 및 기본값 지정
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // The row appended here is the one the following lines fill in as Rows[0].
                    m_dbObject.GetNewRow(m_dtTable);

                    if (!string.IsNullOrEmpty(AddNewDefaultText))
                    {
                        m_dtTable.Rows[0]["name"] = AddNewDefaultText;
                    }

                    if (AddNewDefaultSection != -1)
                    {
                        m_dtTable.Rows[0]["section"] = AddNewDefaultSection;
                    }

                    // Accepting the defaults marks the row Unchanged, so Window_Closing prompts
                    // only after the user has edited something.
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    break;
            }

            // 연속등록 체크박스
            if ((m_saveMode == SaveMode.ADDNEW) && this.IsShowContinue)
            {
                this.chkContinueSave.Visibility = Visibility.Visible;
                this.chkContinueSave.IsChecked = true;
            }
            else
            {
                this.chkContinueSave.Visibility = Visibility.Collapsed;
            }

            if (!RefreshData())
            {
                Close();
                return;
            }

            this.txtName.Focus();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Input rights are checked against the manage window's name. A user without them sees
            // the dialog close once it has rendered.
            if (!GVar.Auth.CheckAuth(nameof(CashBookAccountsManageWindow), AuthorityType.INPUT, false, true, true))
            {
                Close();
                return;
            }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // No prompt is needed after a successful save (DialogResult true) or when nothing was
            // loaded.
            if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                // AssignData copies the controls into the row first, so RowState reflects what is
                // on screen.
                if (AssignData())
                {
                    if (m_dtTable.Rows[0].RowState == DataRowState.Modified)
                    {
                        if (MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE, "닫기 확인") == MessageBoxResult.No)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }

            // Runs only when the close was not cancelled above.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // Going through the button's click runs the same path as a mouse click on Save.
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns false only when the code does not parse or the query returns null; an empty
        /// result still returns true. Parsing first means only a number is concatenated into the
        /// SQL, for example "-1" gives "where a.code=-1".
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            if (!long.TryParse(_code, out long nCode))
            {
                return false;
            }

            // Left joins keep a record whose creator or updater has no employees row; its name
            // columns then load as empty.
            string sql = "select a.*, b.name AS data_updater_name, c.name AS data_creator_name from cashbook_accounts a";
            sql += " left join employees b on a.data_updater=b.code";
            sql += " left join employees c on a.data_creator=c.code";
            sql += " where a.code=" + nCode;

            m_dtTable = GVar.Db.GetDataTable(sql);
            if (m_dtTable == null)
            {
                return false;
            }

            return true;
        }

        private bool RefreshData()
        {
            // Section is used directly as the combo index, so a section value of 2 selects the
            // third item. Hidden is cast to bool, so it must not be null.
            DataRow row = m_dtTable.Rows[0];

            this.txtCode.Text = row["code"].ToString();
            this.cmbSection.SelectedIndex = Convert.ToSByte(row["section"]);
            this.txtName.Text = row["name"].ToString();
            this.txtRemarks.Text = row["remarks"].ToString();
            this.chkHideData.IsChecked = (bool)row["hidden"];
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // A creation time of 9:05:03 on the first day of a month displays with zero-padded
                // fields in year-month-day hour:minute:second order.
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                this.txtDataCreatorName.Text = row["data_creator_name"].ToString();
                // The creator's code is shown in parentheses after the name, for example " (15)".
                this.txtDataCreator.Text = string.Format(" ({0})", row["data_creator"]);
                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                this.txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", row["data_updater"]);
            }

            return true;
        }

        /// <summary>
        /// Writes the combo index back as section, mirroring RefreshData. Always returns true.
        /// </summary>
        private bool AssignData()
        {
            DataRow row = m_dtTable.Rows[0];
            TableBase.ChangedAssign(row, "section", this.cmbSection.SelectedIndex);
            TableBase.ChangedAssign(row, "name", this.txtName.Text);
            TableBase.ChangedAssign(row, "remarks", this.txtRemarks.Text);
            TableBase.ChangedAssign(row, "hidden", this.chkHideData.IsChecked);

            return true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!this.btnSave.IsFocused)
            {
                // 현재값 즉시 반영
                this.btnSave.Focus();
            }

            if (!AssignData()) return;

            // Validation sees the values AssignData just copied into the row.
            if (!IsValid()) return;

            bool bResult = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bResult = DbInsert();
                    break;

                case SaveMode.EDIT:
                    bResult = DbUpdate();
                    break;
            }

            if (!bResult)
            {
                // On failure the dialog stays open with the entered data intact.
                System.Windows.MessageBox.Show(Fenvonix.Properties.Resources.MSG_SAVE_FAIL);
                return;
            }

            FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, Owner, false);
            // After an insert, Code already holds the new record's key.
            CallerHandler?.Invoke(Code, m_saveMode);

            if (this.chkContinueSave.IsChecked == true)
            {
                ContinueAddNew();
            }
            else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Starts a fresh entry without closing the window. It keeps only the selected section and
        /// resets Code to "-1" so later saves are new inserts. Accepting the row again means only
        /// new edits count as unsaved.
        /// </summary>
        private void ContinueAddNew()
        {
            this.Code = "-1";
            int nTemp = this.cmbSection.SelectedIndex;
            m_dtTable.Rows.Clear();
            m_dbObject.GetNewRow(m_dtTable);

            m_dtTable.Rows[0]["section"] = nTemp;

            m_dtTable.Rows[0].AcceptChanges();

            if (!RefreshData())
            {
                Close();
                return;
            }

            this.txtName.Focus();
        }

        /// <summary>
        /// Shows the helper's message only when it is non-empty. It then focuses the control found
        /// for LastInvalidErrField, if that control can take focus.
        /// </summary>
        private bool IsValid()
        {
            DataRow row = m_dtTable.Rows[0];

            if (!m_dbObject.IsValidInput(m_saveMode, row))
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }

                Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this as DependencyObject);
                if (ctrl != null && ctrl.Focusable)
                {
                    ctrl.Focus();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Stamps both creator and updater with the logged-in user, including the joined name
        /// columns. On success, Code is read back from the row's code column.
        /// </summary>
        private bool DbInsert()
        {
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;
            if (!m_dbObject.InsertRow(m_dtTable.Rows[0]))
            {
                return false;
            }

            this.Code = m_dtTable.Rows[0]["code"].ToString();

            return true;
        }

        /// <summary>
        /// Only the updater fields are stamped. The creator fields loaded from the database stay as
        /// they were.
        /// </summary>
        private bool DbUpdate()
        {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;
            return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
        }
    }
}
