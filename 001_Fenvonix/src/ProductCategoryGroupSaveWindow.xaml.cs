/*
 * A WPF dialog that adds or edits one row of a product category group table, whose table name is
 * given at construction. On load it runs the shared window setup, fetches the row by Code with
 * creator and updater names joined from employees, and either swaps in a fresh row (add) or shows
 * the fetched one (edit). Saving copies the text boxes into the row, validates it through the
 * table object, then inserts or updates, reports the code and mode to CallerHandler, and either
 * closes or resets for another entry. Closing without saving asks for confirmation when the row
 * holds user edits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Newtonsoft.Json;

namespace Fenvonix
{
    /// <summary>
    /// ProductCategoryGroupSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProductCategoryGroupSaveWindow : Window
    {
        /// <summary>
        /// Row code that LoadDataTable parses as a long, so it must be set before the window loads;
        /// "-1" is what the add path loads, and after an insert it holds the saved row's code.
        /// </summary>
        public new string Code { get; set; }
        /// <summary>
        /// Only matters in add mode, where it decides whether the continue-save checkbox is shown.
        /// </summary>
        public bool IsShowContinue { private get; set; }
        /// <summary>
        /// Called after every successful save, including each one in continue mode, with the
        /// current code and mode.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// Caps typed codes at four characters, so a manual code is at most 9999 and always fits
        /// the int parse in AssignData.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;
        private ProductCategoryGroupTable m_dbObject = null;
        private DataTable m_dtTable = null;
        private IConfigManager m_cfgForm = null;
        private SaveMode m_saveMode = SaveMode.INIT;

        public ProductCategoryGroupSaveWindow(SaveMode _saveMode, string _tableName)
        {
            InitializeComponent();

            this.m_saveMode = _saveMode;
            this.m_dbObject = new ProductCategoryGroupTable(GVar.Db);
            this.m_dbObject.TableName = _tableName;
            // Per-user settings keyed by this class name; used by the shared load and close
            // helpers and to remember the continue-save checkbox.
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            this.Code = "-1";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (InitControls() == false)
            {
                this.Close();
                return;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Permission is checked silently against the manage window's name with the INPUT
            // right; without it the dialog just closes.
            if (GVar.Auth.CheckAuth(typeof(ProductCategoryGroupManageWindow).Name, AuthorityType.INPUT, _isShowMsg: false) == false)
            {
                this.Close();
                return;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Skipped after a successful save (DialogResult true) or when loading failed; the
            // fresh row was AcceptChanges'd, so Modified here means the user changed something
            // since loading.
            if (this.DialogResult != true && this.m_dtTable != null)
            {
                if (AssignData() == true && m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                    {
                        e.Cancel = true; return;
                    }
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 without modifiers goes through the save button's click, so it takes the same path
            // as a mouse click.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(this.btnSave); e.Handled = true; 
            }
        }

        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // With auto code ticked the box is emptied and locked; AssignData then stores DBNull
            // for the code and IsValid skips the empty-code check.
            this.txtCode.IsReadOnly = this.chkCodeAuto.IsChecked.GetValueOrDefault();

            if (this.txtCode.IsReadOnly == true) { this.txtCode.Text = string.Empty; }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DataSave();
        }

        private bool InitControls()
        {
            if (GMod.WindowLoadedCommon(this, this.m_cfgForm) == false) { return false; }

            this.txtCode.MaxLength = CODE_MAX_LENGTH;
            this.txtName.MaxLength = 50;
            this.txtRemarks.MaxLength = 100;

            // Both modes need m_dtTable before the switch below touches its rows.
            if (LoadDataTable(Code) == false) { return false; }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // AcceptChanges marks the new row Unchanged, so defaults alone don't trigger
                    // the unsaved-changes prompt on close.
                    this.m_dbObject.GetNewRow(this.m_dtTable);
                    this.m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    // Edit mode never reassigns the code; AssignData ignores the code box outside
                    // add mode.
                    this.chkCodeAuto.Visibility = Visibility.Collapsed;
                    break;
            }

            if (RefreshData() == false) { return false; }

            this.txtName.Focus();

            if (this.m_saveMode == SaveMode.ADDNEW && this.IsShowContinue)
            {
                this.chkContinueSave.Visibility = Visibility.Visible;

                // The setting is stored as "True" or "False"; anything other than "False" ticks
                // the box.
                if (this.m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString()) { this.chkContinueSave.IsChecked = false; }
                else { this.chkContinueSave.IsChecked = true; }
            }
            else { this.chkContinueSave.Visibility = Visibility.Collapsed; }

            return true;
        }

        private bool LoadDataTable(string _code)
        {
            long codeNumber;
            // Only the parsed number, not the raw text, is put into the WHERE clause; non-numeric
            // codes abort loading.
            if (!long.TryParse(_code, out codeNumber)) { return false; }

            string qry = string.Empty;
            qry += "SELECT a.*, b.name AS data_updater_name, c.name AS data_creator_name ";
            qry += string.Format(" FROM {0} as a ", this.m_dbObject.TableName);
            qry += " LEFT JOIN employees as b ON a.data_updater = b.code ";
            qry += " LEFT JOIN employees as c ON a.data_creator = c.code ";
            qry += " WHERE a.code = " + codeNumber;

            this.m_dtTable = GVar.Db.GetDataTable(qry, true, false);

            // Returns false only when GetDataTable gives null.
            if (this.m_dtTable == null) { return false; }

            return true;
        }

        private bool RefreshData()
        {
            DataRow r = this.m_dtTable.Rows[0];

            this.txtCode.Text = r["code"].ToString();
            this.txtName.Text = r["name"].ToString();
            this.txtRemarks.Text = r["remarks"].ToString();

            // Audit fields are shown only for an existing row; for example data_creator 12 shows
            // as " (12)" next to the creator's name.
            if (this.m_saveMode != SaveMode.ADDNEW)
            {
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", r["data_created"]);
                this.txtDataCreatorName.Text = r["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", r["data_creator"]);

                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", r["data_updated"]);
                this.txtDataUpdaterName.Text = r["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", r["data_updater"]);
            }

            return true;
        }

        private void DataSave()
        {
            // Moves focus onto the save button before the boxes are read.
            if (!this.btnSave.IsFocused) { this.btnSave.Focus(); }

            if (!AssignData()) { return; }
            if (!IsValid()) { return; }

            bool isSuccess = false;

            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW: isSuccess = DbInsert(); break;
                case SaveMode.EDIT: isSuccess = DbUpdate(); break;
            }

            // Either path returning false is treated alike, covering both a failed write and a
            // save with nothing changed.
            if (isSuccess == false) { MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다."); return; }

            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

            // In add mode Code was just updated by DbInsert; in edit mode it is the loaded code.
            if(this.CallerHandler != null) { this.CallerHandler(this.Code, this.m_saveMode); }

            // Continue only applies to adds; otherwise DialogResult true closes the window and
            // also bypasses the unsaved-changes prompt.
            if (this.chkContinueSave.IsChecked == true && this.m_saveMode == SaveMode.ADDNEW) { ContinueAddNew(); }
            else { this.DialogResult = true; }
        }

        private void ContinueAddNew()
        {
            this.Code = "-1";
            // Rows are cleared first so the new row from GetNewRow is Rows[0], which every other
            // method reads.
            this.m_dtTable.Rows.Clear();
            this.m_dbObject.GetNewRow(this.m_dtTable);
            this.m_dtTable.Rows[0].AcceptChanges();

            if (RefreshData() == false) { this.Close(); return; }

            this.txtName.Focus();
        }

        private bool AssignData()
        {
            DataRow row = this.m_dtTable.Rows[0];

            if (this.m_saveMode == SaveMode.ADDNEW) 
            {
                // An empty code box stores DBNull, which is the case when the auto-code checkbox
                // is ticked; otherwise the entered text must parse as a number.
                int codeValue;
                // Example: "" becomes DBNull, "12" becomes 12, and "1a" shows a message, focuses
                // the box and stops the save.
                if(this.txtCode.Text == string.Empty) { TableBase.ChangedAssign(row, "code", DBNull.Value); }
                else if (int.TryParse(this.txtCode.Text, out codeValue)) { TableBase.ChangedAssign(row, "code", codeValue); }
                else { MessageBox.Show("코드는 숫자로 입력하십시오."); this.txtCode.Focus(); return false; }
                
            }
            TableBase.ChangedAssign(row, "name", this.txtName.Text);
            TableBase.ChangedAssign(row, "remarks", this.txtRemarks.Text);

            return true;
        }

        private bool IsValid()
        {
            // The code must be filled in only when it is typed by hand, not auto-assigned.
            if (this.m_saveMode == SaveMode.ADDNEW && this.txtCode.IsReadOnly == false)
            {
                if (ControlsUtil.IsEmptyControl(this.txtCode, "코드", true) == true) { return false; }
            }

            // Table-level rules; on failure the message (if any) is shown and focus moves to the
            // control mapped from the failing field name.
            if (this.m_dbObject.IsValidInput(this.m_saveMode, this.m_dtTable.Rows[0]) == false)
            {
                if (this.m_dbObject.LastInvalidErrMessage != string.Empty) { MessageBox.Show(this.m_dbObject.LastInvalidErrMessage); }

                Control errControl = ControlsUtil.GetControlByFieldName(this.m_dbObject.LastInvalidErrField, this);
                if (errControl != null && errControl.Focusable) { errControl.Focus(); }

                return false;
            }

            return true;
        }

        private bool DbInsert()
        {
            // A new row gets the logged-in user as both creator and updater.
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            if (this.m_dbObject.InsertRow(this.m_dtTable.Rows[0], true) == false) { return false; }

            // The code is read back from the row after InsertRow, so callers get whatever code the
            // row holds after the insert, including when it started as DBNull.
            this.Code = this.m_dtTable.Rows[0]["code"].ToString();

            return true;
        }

        private bool DbUpdate()
        {
            // An update changes only the updater, leaving the creator as loaded.
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);

            return this.m_dbObject.UpdateRow(this.m_dtTable.Rows[0], true);
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves the checkbox as "True" or "False", which InitControls reads back the next time
            // the window is used for adding.
            this.m_cfgForm.SetValue("chkContinueSave", this.chkContinueSave.IsChecked.ToString());
        }
    }
}
