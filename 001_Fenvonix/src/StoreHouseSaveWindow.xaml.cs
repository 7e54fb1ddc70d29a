/*
 * Runs a modal dialog that creates or edits one storehouse record, working on a single-row
 * DataTable. The caller sets Code and, if needed, IsShowContinue, FirstFocusFieldName,
 * CallerHandler and m_ocode before showing it. Window_Loaded loads the row for Code, or adds a
 * blank row in ADDNEW mode, and copies it into the controls with RefreshData. Saving runs
 * AssignData to copy the controls back into the row, then IsValid, then DbInsert or DbUpdate, and
 * reports the result through CallerHandler. In ADDNEW mode with continuous save checked, the
 * dialog resets to a fresh row instead of closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Data;

using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using MjWpfForms.ZipCode;

using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// StoreHouseSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class StoreHouseSaveWindow : Window
    {
        /// <summary>
        /// Caps the code text box at four characters, so a hand-typed code can be at most 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;

        /// <summary>
        /// Key of the record: the caller sets it before loading for EDIT, it stays "-1" for a new
        /// record, and after a successful insert it holds the code read from the row, which is
        /// passed to CallerHandler.
        /// </summary>
        public String Code { get; set; }
        /// <summary>
        /// Lets the continuous-save check box appear, but only when the window is in ADDNEW mode.
        /// </summary>
        public Boolean IsShowContinue { private get; set; }
        /// <summary>
        /// Column name of the control to focus first; "addr" maps to the main address box, and an
        /// unknown or unfocusable name falls back to the name box.
        /// </summary>
        public String FirstFocusFieldName { private get; set; }
        /// <summary>
        /// Invoked after each successful save with Code and the save mode; left null, no one is
        /// notified.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        StoreHousesTable m_dbObject;
        /// <summary>
        /// Working table whose Rows[0] is the single record every method reads and writes.
        /// </summary>
        DataTable m_dtTable;
        /// <summary>
        /// Per-window settings keyed by this type's name; they also hold the continuous-save
        /// choice.
        /// </summary>
        IConfigManager m_cfgForm;
        SaveMode m_saveMode;
        /// <summary>
        /// Office code applied to the table object before an insert; -1 leaves it as it is.
        /// </summary>
        public int m_ocode;

        public StoreHouseSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_saveMode = _saveMode;
            m_dbObject = new StoreHousesTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);

            // "-1" parses as a number, so LoadDataTable still succeeds when the caller sets no
            // code for a new record.
            Code = "-1";
            m_ocode = -1;
        }


        /////////////////////////////////////////////////////////
        //
        // Event Handler 함수들 
        //

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The common setup returns false when the window must not open, and the window then
            // closes at once.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            txtCode.MaxLength = CODE_MAX_LENGTH;
            txtName.MaxLength = 70;
            txtZipcode.MaxLength = 7;
            txtAddrM.MaxLength = 150;
            txtAddrD.MaxLength = 100;
            txtTelno.MaxLength = 20;
            txtFaxno.MaxLength = 20;
            txtHpno.MaxLength = 20;
            txtRemarks.MaxLength = 100;

            // The combo box is filled before RefreshData so that the row's store_cate_code can be
            // selected among existing items.
            if (GVar.ConfigDB.AddonStoreGroup)
            {
                dpStoreGroup.Visibility = System.Windows.Visibility.Visible;
                FillComboBoxUtil.Fill(cmbStoreCateGroup, StorehousesCategoryGroupTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE);
            }

            // table 자료 준비
            if (!LoadDataTable(Code))
            {
                Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    m_dbObject.GetNewRow(m_dtTable);

                    // accept changes, 즉 변경사항을 확정한다. 변경은 물론 DataRowState.Added 
                    // 입력된 값이 있는경우  값이 변경된것으로 판단하여 DataRowState가 Modified로 세팅될수 있다. (명심하자..)                    
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    // An existing record keeps its code, so the auto-code option is hidden.
                    chkCodeAuto.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }

            if (!RefreshData())
            {
                Close();
                return;
            }

            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue)
            {
                // 신규입력인경우에만, 지속저장 체크박스 컨트롤을 보여준다.
                chkContinueSave.Visibility = System.Windows.Visibility.Visible;
                // The setting is stored as the text of a bool; only "False", which is also the
                // default when it is missing, leaves the box unchecked, and any other text checks
                // it.
                if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
                    chkContinueSave.IsChecked = false;
                else
                    chkContinueSave.IsChecked = true;
            }
            else
            {
                chkContinueSave.Visibility = System.Windows.Visibility.Hidden;
            }

            // Control 포커스 first (name 컨트롤은 읽기전용이 아니다)
            Boolean bFocus = false;

            if (!String.IsNullOrWhiteSpace(FirstFocusFieldName))
            {
                Control ctl;

                /*
                 * 주소 필드 관련 처리
                 * 
                 * StoreHousesTable의 집계필드는 일단 주소1(addr_m)으로만 한다.
                 */
                if (FirstFocusFieldName == "addr")
                    ctl = txtAddrM;         
                else
                    ctl = ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);

                // If the field has no control or it cannot take focus, bFocus stays false and the
                // name box gets focus.
                if (ctl != null && ctl.Focusable == true)
                {
                    ctl.Focus();
                    bFocus = true;
                }
            }

            if (!bFocus)
                txtName.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // AssignData copies the controls into the row first so that the RowState check sees
            // the current edits; for a new record, the AcceptChanges after GetNewRow means only
            // later edits show as Modified. A save that set DialogResult to true skips the prompt.
            if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() == true && m_dtTable.Rows[0].RowState == DataRowState.Modified)
            {
                // Answering No cancels the close, which also skips saving the window layout below.
                if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // 화면상태 저장
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled on the preview pass, so F2 reaches the window before the focused control; F2
            // with any modifier, such as Shift+F2, is ignored.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // unit module 인증을 체크한다. // 화면 닫기
            if (!GVar.Auth.CheckAuth("StoreHouseManageUC", AuthorityType.INPUT, false, true))
            {
                Close();
                return;
            }
        }

        
        private Boolean LoadDataTable(String _code)
        {
            Int64 code;
            // A code that is not a whole number, e.g. "", makes the load fail and the window
            // close; after parsing, only the number is concatenated into the query.
            if (!Int64.TryParse(_code, out code))
            {
                return false;
            }

            // Joins employees twice to fetch the names of the last updater and the creator, which
            // edit mode shows read-only.
            String sql = "select a.*, b.name AS data_updater_name, c.name AS data_creator_name from storehouses a";
            sql += " left join employees as b on a.data_updater=b.code";
            sql += " left join employees as c on a.data_creator=c.code";
            sql += " where a.code=" + code;

            m_dtTable = GVar.Db.GetDataTable(sql, true, false);
            // Only a null result counts as failure; an empty table is reported as success.
            if (m_dtTable == null)
            {
                return false;
            }
 
            return true;
        }
        private Boolean RefreshData()
        {
            DataRow row = m_dtTable.Rows[0];

            txtCode.Text = row["code"].ToString();
            txtName.Text = row["name"].ToString();
            txtTelno.Text = row["telno"].ToString();
            txtFaxno.Text = row["faxno"].ToString();
            txtHpno.Text = row["hpno"].ToString();
            txtZipcode.Text = row["zipcode"].ToString();
            txtAddrM.Text = row["addr_m"].ToString();
            txtAddrD.Text = row["addr_d"].ToString();
            txtRemarks.Text = row["remarks"].ToString();
            chkHideData.IsChecked = (Boolean)row["hidden"];

            if (GVar.ConfigDB.AddonStoreGroup)
            {
                cmbStoreCateGroup.SelectedValue = Int32.Parse(row["store_cate_code"].ToString());
            }

            // 자료생성, 변경 정보
            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtDataCreated.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                txtDataCreatorName.Text = row["data_creator_name"].ToString();
                txtDataCreator.Text = String.Format(" ({0})", row["data_creator"]);
                txtDataUpdated.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                txtDataUpdater.Text = String.Format(" ({0})", row["data_updater"]);
            }

            return true;
        }
        private Boolean AssignData()
        {
            DataRow row = m_dtTable.Rows[0];
            
            // The code is written only for new records; in EDIT mode it never changes.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                // An empty code is stored as DBNull so the insert can assign one; a text that is
                // not numeric or exceeds Int32, e.g. "12a", is left unassigned for IsValid to report.
                Int32 nCode;
                if (txtCode.Text == String.Empty)
                    TableBase.ChangedAssign(row, "code", DBNull.Value);
                else if (Int32.TryParse(txtCode.Text, out nCode))
                    TableBase.ChangedAssign(row, "code", nCode);
            }

            TableBase.ChangedAssign(row, "name", txtName.Text);

            TableBase.ChangedAssign(row, "telno", txtTelno.Text);
            TableBase.ChangedAssign(row, "faxno", txtFaxno.Text);
            TableBase.ChangedAssign(row, "hpno", txtHpno.Text);
            
            TableBase.ChangedAssign(row, "zipcode", txtZipcode.Text);
            TableBase.ChangedAssign(row, "addr_m", txtAddrM.Text);
            TableBase.ChangedAssign(row, "addr_d", txtAddrD.Text);
            
            TableBase.ChangedAssign(row, "remarks", txtRemarks.Text);
            // IsChecked is a nullable bool and is stored as given.
            TableBase.ChangedAssign(row, "hidden", chkHideData.IsChecked);

            if (GVar.ConfigDB.AddonStoreGroup)
            {
                // Stores the selected value as it is; with nothing selected that value is null.
                TableBase.ChangedAssign(row, "store_cate_code", cmbStoreCateGroup.SelectedValue);
            }

            // Always returns true, so btnSave_Click and Window_Closing always go on to their next
            // step.
            return true;
        }


        /////////////////////////////////////////////////////////
        //
        // Control Event Handler 함수들 
        //

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Takes focus off the edit controls before their values are read, also when the click
            // comes from F2.
            if (!btnSave.IsFocused)
                btnSave.Focus();

            if (!AssignData())
                return;

            // Validation runs after AssignData because the table-level check reads Rows[0], not
            // the controls.
            if (!IsValid())
                return;

            Boolean bRes = false;

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bRes = DbInsert();
                    break;
                case SaveMode.EDIT:
                    bRes = DbUpdate();
                    break;
            }

            // A false result covers both a failed write and an update with nothing to change,
            // hence the combined message.
            if (!bRes)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // The message is shown over the owner window, so it can stay visible while this dialog
            // closes right after.
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

            if (CallerHandler != null)
                CallerHandler(Code, m_saveMode);
 
            // 지속 저장 체크 된경우 save_mode가 신규입력이고 지속저장 체크가 된경우
            if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW)
            {
                // ContinueAddNew keeps the dialog open and leaves DialogResult unset.
                ContinueAddNew();
                return;
            }

            // Setting DialogResult closes the modal window, and Window_Closing then skips the
            // unsaved-changes prompt.
            DialogResult = true;
        }
        private void ContinueAddNew()
        {
            Code = "-1";

            // Clearing first leaves GetNewRow's blank row as Rows[0], the row every other method
            // uses.
            m_dtTable.Rows.Clear();
            m_dbObject.GetNewRow(m_dtTable);

            // Accepting makes the blank row Unchanged, so Window_Closing flags only the edits the
            // user types afterwards.
            m_dtTable.Rows[0].AcceptChanges();                

            if (!RefreshData())
            {
                Close();
                return;
            }

            // 최초 입력 control 로 focus
            txtName.Focus();
        }
        private Boolean IsValid()
        {
            if (m_saveMode == SaveMode.ADDNEW)
            {
                // A read-only code box means auto-numbering, for which AssignData stored DBNull,
                // so the code checks are skipped.
                if (txtCode.IsReadOnly == false)
                {
                    if (ControlsUtil.IsEmptyControl(txtCode, "코드", true)) return false;

                    Int32 nCode;
                    if (!Int32.TryParse(txtCode.Text, out nCode))
                    {
                        MessageBox.Show("코드는 숫자로 입력하십시오.");
                        txtCode.Focus();
                        return false;
                    }
                }
            }

            // The table object checks the row and, on failure, names the offending column, which
            // is mapped back to its control for focus.
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                if (m_dbObject.LastInvalidErrMessage != String.Empty) 
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);

                // last에러된 field로 포커스 이동
                Control focus_control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (focus_control != null && focus_control.Focusable) 
                    focus_control.Focus();

                return false; 
            }
            
            return true;
        }

        private Boolean DbInsert()
        {
            // A new record gets the login user as both creator and updater.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            // -1, the initial value, leaves the table object's office code untouched.
            if (m_ocode != -1)
                m_dbObject.Office_code = m_ocode;

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0]))
            {
                return false;
            }

            // 자료 저장시 code 리턴.
            Code = m_dtTable.Rows[0]["code"].ToString();
            return true;
        }
        private Boolean DbUpdate()
        {
            // Only the updater is stamped; the creator fields keep their loaded values.
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0]);
        }

        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // The box is hidden in EDIT mode; this check ignores a click there anyway.
            if (m_saveMode != SaveMode.ADDNEW)
                return;

            // Null counts as unchecked, which makes the box editable again.
            txtCode.IsReadOnly = chkCodeAuto.IsChecked.GetValueOrDefault();
            if (txtCode.IsReadOnly == true)     // 자동생성이면 txt 코드 내용은 클리어
                txtCode.Text = String.Empty;
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Stored as "True" or "False", the text that Window_Loaded compares when it restores
            // the box.
            m_cfgForm.SetValue("chkContinueSave", chkContinueSave.IsChecked.ToString());
        }

        // 우편번호찾기
        private void btnZipCode_Click(object sender, RoutedEventArgs e)
        {
            // The finder is given the zip code box and both address boxes.
            ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
        }

        // 우편번호찾기 - enter키 누른것인가?
        private void txtZipcode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the finder only when the zip text is non-empty and was edited; otherwise
            // the key goes to MyMoveFocus, and if that returns false the event is left for the
            // text box.
            if (e.Key == Key.Return && txtZipcode.Text != String.Empty && txtZipcode.IsModified == true)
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

        // 창고그룹 관리
        private void btnStoreCateGroup_Click(object sender, RoutedEventArgs e)
        {
            StorehousesCategoryGroupManageWindow f = new StorehousesCategoryGroupManageWindow();
            f.Owner = this;

            Boolean? b = f.ShowDialog();
            if (b == true)
            {
                // Refills after the group manager was confirmed, passing the current selection to
                // the refill.
                FillComboBoxUtil.Fill(cmbStoreCateGroup, StorehousesCategoryGroupTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE, cmbStoreCateGroup.SelectedValue);
            }
        }
    }
}
