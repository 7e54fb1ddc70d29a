/*
 * Lets a user create or edit one row of the customer_offices table in a WPF form. Window_Loaded
 * loads a single-row DataTable for Code, or adds a blank row in add mode, and copies it into the
 * controls with RefreshData. Window_ContentRendered then checks the login user's admin rights and
 * closes the window if they fail. Saving copies the controls back into the same row with
 * AssignData, validates it through the table object, and inserts or updates it. Window_Closing
 * uses the row's RowState to ask before unsaved edits are thrown away.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Data;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;

using ZalneVia;
using ZalneVia.Email;
using MjWpfControls;
using MjWpfForms;
using MjWpfForms.ZipCode;
using Fenvonix.Modules;
using Fenvonix.DbObject;

namespace Fenvonix
{
    /// <summary>
    /// 필드명 상수 (테이블별)
    /// </summary>
    internal static class Field
    {
        /// <summary>
        /// customer_offices 테이블과 화면에서 쓰는 필드명
        /// </summary>
        internal static class CustomerOffices
        {
            /// <summary>
            /// Each constant's value equals its own name. AssignData and DbInsert use these
            /// constants as column keys, and the keys match the columns returned by the select a.*
            /// query in LoadDataTable plus its two joined name columns.
            /// </summary>
            public const string addr_d = "addr_d";
            public const string addr_m = "addr_m";
            public const string biz_item = "biz_item";
            public const string biz_status = "biz_status";
            public const string ceo_name = "ceo_name";
            public const string code = "code";
            public const string comp_name = "comp_name";
            public const string comp_sn = "comp_sn";
            public const string data_creator = "data_creator";
            public const string data_creator_name = "data_creator_name";
            public const string data_updater = "data_updater";
            public const string data_updater_name = "data_updater_name";
            public const string email = "email";
            public const string faxno = "faxno";
            public const string hidden = "hidden";
            public const string hpno = "hpno";
            public const string opendate = "opendate";
            public const string remarks = "remarks";
            public const string sub_comp_sn = "sub_comp_sn";
            public const string tax_charge_email = "tax_charge_email";
            public const string tax_charge_hpno = "tax_charge_hpno";
            public const string tax_charge_name = "tax_charge_name";
            public const string taxptype = "taxptype";
            public const string telno1 = "telno1";
            public const string telno2 = "telno2";
            public const string vattype = "vattype";
            public const string zipcode = "zipcode";
        }
    }

    /// <summary>
    /// CustomerOfficesSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerOfficesSaveWindow : Window
    {
        #region CONST .....
        /// <summary>
        /// Also the MaxLength of txtCode. Because the text must still pass int.TryParse, a manual
        /// code can be at most 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;
        #endregion

        #region ATTRIBUTE .....
        /// <summary>
        /// Table helper for customer_offices. It creates the blank row in add mode, validates the
        /// row, and runs the insert and update.
        /// </summary>
        private CustomerOfficesTable m_dbObject;
        /// <summary>
        /// Holds the single row being edited. RefreshData, AssignData, Window_Closing and the Db
        /// methods all read Rows[0], so in add mode the row must exist before any of them run.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Per-form user settings. The common load and close helpers receive it, and it also stores
        /// the last state of the continue-entry checkbox.
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Fixed by the constructor. It picks the title, whether the code is written, the audit
        /// fields and the rights check, and whether a save inserts or updates.
        /// </summary>
        private SaveMode m_saveMode;
        public int m_iOfficesType_Before;
        public int animal_sale_category_cattle;	//적용개체구분 : 소 - 0:도축, 1:출하
        public int animal_sale_category_pig;	    //적용개체구분 : 돼지	- 0:도축, 1:출하
        #endregion

        /// <summary>
        /// 저장할 자료의 Code 값 가져오기 또는 설정하기
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 추가모드에서 거래처 이름에 입력될 기본 문자열 설정
        /// </summary>
        public string AddNewDefaultText { private get; set; }

        /// <summary>
        /// 계속입력 체크박스 보일지 유무 (읽기전용)
        /// </summary>
        public bool IsShowContinue { private get; set; }

        /// <summary>
        /// 사업장 관리창 핸들러 저장
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// 창이 뜰 때, 우선 포커스를 받을 필드의 이름 설정. LoadXXX 생성자에서 주로 사용
        /// </summary>
        public string FirstFocusFieldName { private get; set; }

        #region CONSTRUCTOR .....
        /// <summary>
        /// Public properties such as Code, AddNewDefaultText, IsShowContinue and
        /// FirstFocusFieldName are only read in Window_Loaded and later, so callers must set them
        /// after construction but before the window is shown.
        /// </summary>
        public CustomerOfficesSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_saveMode = _saveMode;

            m_dbObject = new CustomerOfficesTable(GVar.Db);
            // comp_sn is listed in SkipValidations on the table object that IsValid later asks to
            // validate the row.
            m_dbObject.SkipValidations = new string[]
            {
                Field.CustomerOffices.comp_sn
            };
            // The form's type name is the settings key, so every instance of this window shares
            // the same stored settings.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            // With the default "-1", LoadDataTable parses it and queries code -1. In add mode an
            // empty result is accepted and replaced with a new row, while in edit mode the caller
            // must set a real code first.
            Code = "-1";
            m_iOfficesType_Before = -1;
        }
        #endregion

        #region DATA EVENT .....
        /// <summary>
        /// The order matters: load the table, create the row in add mode, set up the checkboxes,
        /// fill the controls, then set the focus. Any failed step closes the window before it is
        /// used.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            // These MaxLength limits only restrict typing in the controls. Values filled from the
            // database by RefreshData are set directly and are not cut to these lengths.
            txtCode.MaxLength = CODE_MAX_LENGTH;
            txtCompName.MaxLength = 70;
            txtCeoName.MaxLength = 30;

            // The business number box accepts 14 characters normally and 20 when the database
            // option OptOverCompSn is on. The control's IsOverCompSn flag is switched together
            // with the length.
            if (!GVar.ConfigDB.OptOverCompSn)
            {
                txtCompSn.MaxLength = 14;
                txtCompSn.IsOverCompSn = false;
            }
            else
            {
                txtCompSn.MaxLength = 20;
                txtCompSn.IsOverCompSn = true;
            }
            txtSubCompSn.MaxLength = 4;
            txtAddrM.MaxLength = 150;
            txtAddrD.MaxLength = 100;

            txtBizStatus.MaxLength = 40;
            txtBizItem.MaxLength = 40;

            txtTelno1.MaxLength =
            txtTelno2.MaxLength =
            txtFaxno.MaxLength =
            txtHpno.MaxLength = 20;

            txtRemarks.MaxLength = 100;

            txtTaxChargeName.MaxLength = 30;
            txtTaxChargeHpno.MaxLength = 20;

            //---------------------------------
            if (!LoadDataTable(Code))
            {
                this.Close();
                return;
            }
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title += "- 『신규등록』";
                    // The blank row comes from the table object. The optional default name is
                    // written into it before AcceptChanges, so the row starts Unchanged even with
                    // that default. Window_Closing therefore sees Modified only after the user
                    // actually edits something.
                    m_dbObject.GetNewRow(m_dtTable);
                    //	추가모드에서 이름에 기본값 설정
                    if (!string.IsNullOrEmpty(AddNewDefaultText))
                    {
                        m_dtTable.Rows[0][Field.CustomerOffices.comp_name] = AddNewDefaultText;
                    }
                    //★ 주의 ▶ 절대 잊지 말고 반드시 있어야 함!
                    m_dtTable.Rows[0].AcceptChanges();
                    break;

                // Edit mode keeps the loaded row as it is. AssignData never rewrites the code in
                // this mode.
                case SaveMode.EDIT:
                    this.Title += "- 『수정』";
                    //	수정모드면 자동부여에 대한 두번째 체크박스가 나올 필요가 없으므로 숨김
                    chkCodeAuto.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
            //	계속 입력 체크박스는 추가모드이고, ShowContinue 설정이 true일 때만 표시
            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue)
            {
                // The stored value is the text of a bool, and a missing key defaults to "True".
                // Any stored text other than "True" leaves the box unchecked.
                this.chkContinueSave.Visibility = System.Windows.Visibility.Visible;

                //	'계속입력' 체크박스는 맨 마지막 상태 기억해서 그대로 유지
                if (m_cfgForm.GetValue("chkContinueSave_IsChecked", "True") == "True")
                {
                    this.chkContinueSave.IsChecked = true;
                }
                else
                {
                    this.chkContinueSave.IsChecked = false;
                }
            }
            else
            {
                this.chkContinueSave.Visibility = System.Windows.Visibility.Collapsed;
            }

            // RefreshData reads Rows[0], which exists here either from the query in edit mode or
            // from GetNewRow in add mode.
            if (!RefreshData())
            {
                this.Close();
                return;
            }

            //	캐럿이 들어가는 문제 : Local로 지정
            emlEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            // Both email controls get Local tab navigation, so Tab cycles within the control
            // first.
            emlTaxChargeEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            
            bool bSetFirstFocus = false;
            // FirstFocusFieldName is looked up through the same field-name-to-control mapping that
            // IsValid uses. If no focusable control matches, focus falls back to the company name
            // box.
            if (!string.IsNullOrWhiteSpace(FirstFocusFieldName))
            {
                Control control = ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                if (control != null && control.Focusable)
                {
                    control.Focus();
                    bSetFirstFocus = true;
                }
            }
            if (!bSetFirstFocus)
            {
                this.txtCompName.Focus();
            }
        }

        /// <summary>
        /// The rights check runs after the window is first rendered, not in the constructor. If it
        /// fails, the user sees the message and the window closes without any load or save having
        /// changed data.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            bool bAuthValid = true;
            string authMessage = string.Empty;

            // COPY shares the admin-only rule with ADDNEW. Any other mode passes this check.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                case SaveMode.COPY:
                    //	[신규/복사] 추가는 총 관리자만 가능
                    if (!GVar.LoginUser.IsAdmin)
                    {
                        bAuthValid = false;
                        authMessage = "[총 관리자(ADMIN)]만 신규 사업장 등록이 가능합니다.";
                    }
                    break;
                // In edit mode, txtCode already holds the loaded code as digits, so int.Parse can
                // compare it with the office admin's own code. For example, an office admin with
                // OfficeCode 3 who opens code 5 is refused.
                case SaveMode.EDIT:
                    //	[수정]
                    if (GVar.LoginUser.IsOfficeAdmin)
                    {
                        //	지점 관리자는 자신의 지점 정보만 수정할 수 있음.
                        if (GVar.LoginUser.OfficeCode != int.Parse(this.txtCode.Text))
                        {
                            bAuthValid = false;
                            authMessage = "[지점 관리자]는 자신의 사업장 정보만 수정이 가능합니다.";
                        }
                    }
                    else if (!GVar.LoginUser.IsAdminOrOfficeAdmin)
                    {
                        bAuthValid = false;
                        authMessage = "[총 관리자(ADMIN), 지점 관리자]만 사업장 정보 수정이 가능합니다.";
                    }
                    break;
            }

            // The check covers only the window's opening. A user who passes it can still save
            // through btnSave.
            if (!bAuthValid)
            {
                MsgBox.ShowExclamation(authMessage, "");
                this.Close();
                return;
            }
        }

        /// <summary>
        /// A successful save sets DialogResult to true, so that close skips the prompt. Otherwise
        /// AssignData first copies the controls into the row, and the prompt appears only when the
        /// row is then Modified.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //	닫기 방지 ▶ 추가,수정 후 닫기 시에
            if (this.DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
            {
                // If AssignData returns false, for example on a non-numeric manual code, its own
                // message is shown, the prompt is skipped and closing continues. Answering No
                // cancels the close and skips the settings save below.
                if (MsgBox.ShowYesNo(this
                        , "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?"
                        , "닫기 확인"
                        , false)
                    == System.Windows.MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Runs on every close that is not cancelled, including the early Close calls from
            // Window_Loaded and Window_ContentRendered.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        /// <summary>
        /// F2 with no modifier keys saves by clicking btnSave, so it goes through exactly the same
        /// path as a mouse click. Shift+F2 or Ctrl+F2 are ignored here.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //	전체 폼 단축키 처리
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                //	저장 단축키
                ControlsUtil.PerformClick(btnSave);
                // Marking the key as handled stops the focused control from also processing F2.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Returns false, which closes the window, when the code is not an integer, for example
        /// "abc".
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            int iCode;
            if (!int.TryParse(_code, out iCode))
            {
                return false;
            }

            // The two joined employee names fill data_updater_name and data_creator_name, which
            // RefreshData shows in the audit area.
            string strQuery = "select a.*, b.name AS data_updater_name, c.name AS data_creator_name from customer_offices a";
            // Left joins keep the row even when the creator or updater no longer exists in
            // employees.
            strQuery += " left join employees b on a.data_updater=b.code";
            strQuery += " left join employees c on a.data_creator=c.code";
            // The parsed integer, not the raw text, is what gets appended to the query.
            strQuery += " where a.code=" + iCode;

            //	_readonly는 상황에 따라 false로 할 수도 있으므로 true로 고정하지 않음
            m_dtTable = GVar.Db.GetDataTable(strQuery, true, false);
            // A null table always fails. An empty table fails only in edit mode, because add mode
            // creates its own row afterwards.
            if (m_dtTable == null || (m_saveMode == SaveMode.EDIT && m_dtTable.Rows.Count == 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies every column of Rows[0] into its control. opendate and hidden are read with
        /// direct casts, so a DBNull in either column throws InvalidCastException instead of
        /// leaving the control blank.
        /// </summary>
        private bool RefreshData()
        {
            DataRow dtr = m_dtTable.Rows[0];
            //	거래처코드
            txtCode.Text = dtr["code"].ToString();
            //	사업장명
            txtCompName.Text = dtr["comp_name"].ToString();
            //	대표자 성명
            txtCeoName.Text = dtr["ceo_name"].ToString();
            //	사업자등록번호
            txtCompSn.Text = dtr["comp_sn"].ToString();
            //	종사업장 번호
            txtSubCompSn.Text = dtr["sub_comp_sn"].ToString();
            //	업태
            txtBizStatus.Text = dtr["biz_status"].ToString();
            //	종목
            txtBizItem.Text = dtr["biz_item"].ToString();
            //	우편번호
            txtZipcode.Text = dtr["zipcode"].ToString();
            //	주소
            txtAddrM.Text = dtr["addr_m"].ToString();
            //	나머지 주소
            txtAddrD.Text = dtr["addr_d"].ToString();
            //	거래개시일
            dtpOpendate.DateTime = (DateTime)dtr["opendate"];
            //	전화번호1
            txtTelno1.Text = dtr["telno1"].ToString();
            //	전화번호2
            txtTelno2.Text = dtr["telno2"].ToString();
            //	휴대폰번호
            txtHpno.Text = dtr["hpno"].ToString();
            //	팩스번호
            txtFaxno.Text = dtr["faxno"].ToString();
            //	이메일
            emlEmail.address = dtr["email"].ToString();
            //	세금계산서 담당자 성명
            txtTaxChargeName.Text = dtr["tax_charge_name"].ToString();
            //	세금계산서담당자 휴대폰
            txtTaxChargeHpno.Text = dtr["tax_charge_hpno"].ToString();
            //	세금계산서담당자 이메일
            emlTaxChargeEmail.address = dtr["tax_charge_email"].ToString();
            //	세금유형
            cmbVattype.SelectedIndex = GMod.ConvertToInt(dtr["vattype"]);
            //	비고
            txtRemarks.Text = dtr["remarks"].ToString();
            //	표시안함
            chkHidden.IsChecked = (bool)dtr["hidden"];
            //	과세/영세
            cmbTaxptype.SelectedIndex = GMod.ConvertToInt(dtr["taxptype"]);

            //	자료생성/변경정보
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // The audit boxes are filled only outside add mode, because a new row has no
                // creation or update information yet. Dates are shown as, for example, 2020-01-31
                // 13:05:00.
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dtr["data_created"]);
                txtDataCreatorName.Text = dtr["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", dtr["data_creator"]);
                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dtr["data_updated"]);
                txtDataUpdaterName.Text = dtr["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", dtr["data_updater"]);
            }

            return true;
        }

        /// <summary>
        /// 폼 화면 내용을 DataRow에 assign
        /// </summary>
        /// <returns></returns>
        private bool AssignData()
        {
            // Writes the controls back into the same row that RefreshData filled. Window_Closing
            // also calls this method, so its messages can appear while the window is closing.
            DataRow dtr = m_dtTable.Rows[0];
            //	거래처코드
            if (m_saveMode == SaveMode.ADDNEW)
            {
                // An empty code is stored as DBNull. This happens when auto-numbering is on,
                // because chkCodeAuto_Click clears the box.
                if (txtCode.Text == string.Empty)
                {
                    //	코드의 경우 텍스트 길이가 0일 때는 DBNull.Value로 할당
                    TableBase.ChangedAssign(dtr, Field.CustomerOffices.code, DBNull.Value);
                }
                else
                {
                    // Manual codes are limited to CODE_MAX_LENGTH (4) characters. Non-digit text
                    // such as "12a" shows a message and makes this method return false.
                    int iCode;
                    // TryParse drops leading zeros, so "0012" is stored as 12. A minus sign is
                    // also accepted, so "-1" parses.
                    if (!int.TryParse(txtCode.Text, out iCode))
                    {
                        MessageBox.Show("코드는 숫자로 입력하십시오.");
                        txtCode.Focus();
                        return false;
                    }
                    // The code column is written only in add mode.
                    TableBase.ChangedAssign(dtr, Field.CustomerOffices.code, iCode);
                }
            }
            //	사업장명
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.comp_name, txtCompName.Text);
            //	대표자 성명
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.ceo_name, txtCeoName.Text);
            //	사업자등록번호
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.comp_sn, txtCompSn.Text);
            //	종사업장 번호
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.sub_comp_sn, txtSubCompSn.Text);
            //	업태
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.biz_status, txtBizStatus.Text);
            //	종목
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.biz_item, txtBizItem.Text);
            //	우편번호
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.zipcode, txtZipcode.Text);
            //	주소
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.addr_m, txtAddrM.Text);
            //	나머지 주소
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.addr_d, txtAddrD.Text);
            //	거래개시일
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.opendate, dtpOpendate.DateTime);
            //	전화번호1
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.telno1, txtTelno1.Text);
            //	전화번호2
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.telno2, txtTelno2.Text);
            //	휴대폰번호
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.hpno, txtHpno.Text);
            //	팩스번호
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.faxno, txtFaxno.Text);
            //	이메일
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.email, emlEmail.address);
            //	세금계산서 담당자 성명
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.tax_charge_name, txtTaxChargeName.Text);
            //	세금계산서담당자 휴대폰
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.tax_charge_hpno, txtTaxChargeHpno.Text);
            //	세금계산서담당자 이메일
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.tax_charge_email, emlTaxChargeEmail.address);
            //	과세/영세
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.taxptype, cmbTaxptype.SelectedIndex);
            //	부가세
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.vattype, cmbVattype.SelectedIndex);
            //	비고
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.remarks, txtRemarks.Text);
            //	표시안함
            TableBase.ChangedAssign(dtr, Field.CustomerOffices.hidden, chkHidden.IsChecked);

            // The combo boxes are stored as their SelectedIndex, and RefreshData sets
            // SelectedIndex back from the same columns, so item order in the combos must match the
            // stored numbers.
            return true;
        }
        #endregion

        #region BUTTON CLICK EVENT .....

        //	저장 버튼 : 유효성 체크 후 DB에 저장함
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Moving focus to the button first makes the editor being used lose focus before its
            // value is read below.
            if (!btnSave.IsFocused)
            {
                btnSave.Focus();
            }

            // AssignData has to run before IsValid, because validation reads the row, and in add
            // mode the code column is only settled here.
            if (!AssignData())
            {
                return;
            }

            //	검증 체크할 때 코드값이 확정된 후
            if (!IsValid())
            {
                return;
            }

            //	자료저장
            bool bResult = false;
            // Only ADDNEW and EDIT write to the database. Any other mode leaves bResult false and
            // shows the failure message.
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bResult = DbInsert();
                    break;
                case SaveMode.EDIT:
                    bResult = DbUpdate();
                    break;
            }

            // The message covers both "no changes" and "save failed", because DbInsert and
            // DbUpdate report both as false.
            if (bResult == false)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            //	창이 하나만 떠 있는 경우 목록 창에 자료저장 결과 알림
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

            //	목록창 수동 갱신
            if (this.CallerHandler != null)
            {
                // After an insert, Code holds the code read back from the saved row. After an edit
                // it is still the code the caller set.
                this.CallerHandler(this.Code, m_saveMode);
            }

            //	계속입력
            if (this.chkContinueSave.IsChecked == true)
            {
                // The window stays open and is reset for another new entry, so DialogResult is not
                // set and the caller is told about each save only through CallerHandler.
                ContinueAddNew();
                return;
            }
            else
            {
                // Setting DialogResult to true closes the window, and Window_Closing then skips
                // its unsaved-changes prompt.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 계속 신규 입력(창 닫지 않고 그대로 유지)
        /// </summary>
        private void ContinueAddNew()
        {
            // Resets to the same state as a fresh add-mode load. The auto-code checkbox and the
            // read-only state of txtCode are kept from the previous entry.
            this.Code = "-1";
            m_dtTable.Rows.Clear();
            // Rows are cleared first so that the new blank row becomes Rows[0]. AcceptChanges then
            // marks it Unchanged, for the same close-prompt reason as in Window_Loaded.
            m_dbObject.GetNewRow(m_dtTable);
            m_dtTable.Rows[0].AcceptChanges();

            // Unlike Window_Loaded, no default company name is applied here.
            if (!RefreshData())
            {
                this.Close();
                return;
            }
            this.txtCompName.Focus();
        }

        //	유효성 체크
        private bool IsValid()
        {
            //	코드가 수동일 때 비어있는지 체크
            if (m_saveMode == SaveMode.ADDNEW
                && !txtCode.IsReadOnly
                && ControlsUtil.IsEmptyControl(txtCode, "코드", true))
            {
                // This check applies only in add mode with a manual code, meaning an editable code
                // box. An auto code left empty stays DBNull and is not rejected here.
                return false;
            }

            //	ZalneViaTableObject.SaveValidations에 지정된 Rule에 따라 유효성 체크함
            if (!m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]))
            {
                //	오류메세지 표시
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }

                // The failed field name is mapped back to a control on this window. If no control
                // matches, nothing gets focus, but the save is still stopped.
                Control control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (control != null && control.Focusable)
                {
                    control.Focus();
                }
                return false;
            }

            return true;
        }

        //	DB에 INSERT
        private bool DbInsert()
        {
            //	자료생성자/변경자 할당
            m_dtTable.Rows[0][Field.CustomerOffices.data_creator] = GVar.LoginUser.UserCode;
            // The display names are set together with the codes, so the row matches the shape of
            // the joined query.
            m_dtTable.Rows[0][Field.CustomerOffices.data_creator_name] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0][Field.CustomerOffices.data_updater] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0][Field.CustomerOffices.data_updater_name] = GVar.LoginUser.UserName;

            // The second argument is passed as true to InsertRow. After a success, the code is
            // read back from the row, which gives the user's value for a manual code.
            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true))
            {
                return false;
            }
            else
            {
                //	신규등록 시 DB에서 생성된 코드값 가져오기
                this.Code = m_dtTable.Rows[0]["code"].ToString();
            }
            return true;
        }

        //	DB에 UPDATE
        private bool DbUpdate()
        {
            //	자료변경자 할당
            m_dtTable.Rows[0][Field.CustomerOffices.data_updater] = GVar.LoginUser.UserCode;
            // Only the updater fields change on edit. The creator fields keep their loaded values.
            m_dtTable.Rows[0][Field.CustomerOffices.data_updater_name] = GVar.LoginUser.UserName;
            // False here covers both a failed update and a row with nothing to update, as the
            // message in btnSave_Click says.
            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        /// <summary>
        /// 수동 코드 체크박스 클릭
        /// </summary>
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            //	거래처코드 수동이라서
            txtCode.IsReadOnly = chkCodeAuto.IsChecked.Value;
            // Checked means automatic code: the box becomes read-only and is emptied, so
            // AssignData stores DBNull and IsValid skips the empty-code check. Unchecked makes the
            // box editable again, and an empty value is then rejected.
            if (txtCode.IsReadOnly)
            {
                txtCode.Text = string.Empty;    //	수동 체크 시 입력했던 코드 비움
            }
        }

        //	우편번호 검색 버튼
        private void btnZipCode_Click(object sender, RoutedEventArgs e)
        {
            // The finder is given the zip code box and both address boxes.
            ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
        }

        //	우편번호 텍스트박스 PreviewKeyDown
        private void txtZipCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //	KeyInputModes.EnterKeyMoveFocus 사용할 때는 우편번호 검색 윈도우 창이 2번 열리는 문제가 있어서,
            //	Enter 키 처리는 이 곳에서 직접 이벤트 처리함
            //	참고로 KeyUp은 Enter키 입력 후 바로 떼질 수 있어서 대신 PreviewKeyDown (버튼을 누를 때) 사용함

            //	우편번호를 입력하고 엔터누르면 우편번호 검색을 하고 수정된 경우에만 수행(운행일지)
            if (e.Key == Key.Return && txtZipcode.Text != string.Empty && txtZipcode.IsModified)
            {
                // An Enter on an empty zip code, or on a zip code left unchanged, falls through to
                // the shared focus-move handling instead of opening the search.
                e.Handled = true;
                ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
            }
            else if (ControlsUtil.MyMoveFocus(sender, e, true))
            {
                e.Handled = true;
            }
        }

        private void btnHelpSubCompSn_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("종사업장 번호란?\n\n사업자 단위 과세제도에 따라 국세청에서 부여한 4자리의 코드로서 사업장이 여러개인 사업체에 해당되며, 대부분의 사업자는 비워두면 됩니다.\n\n여기에 잘못된 정보를 입력하면 전자(세금)계산서 발행시 오류가 발생하므로, 다른 용도의 정보를 입력하면 안됩니다.", "");
        }

        private void btnHelpColorCode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("※ 로고 배경은 저장 시 프로그램을 종료한 후 실행할 때 적용됩니다. \n※ 색상을 흰색으로 지정 시 로고 배경은 기본 색상으로 적용됩니다.", "");
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves the new state as "True" or "False". Window_Loaded reads it back the next time
            // the window opens in add mode.
            m_cfgForm.SetValue("chkContinueSave_IsChecked", chkContinueSave.IsChecked.ToString());
        }

        private void radOptMarket_Click(object sender, RoutedEventArgs e)
        {
            // Market sets the cattle category to 1 and Process sets it to 0, matching the values
            // listed on the field.
            animal_sale_category_cattle = 1;
        }

        private void radOptProcess_Click(object sender, RoutedEventArgs e)
        {
            animal_sale_category_cattle = 0;
        }

        private void radOptProcess_Pig_Click(object sender, RoutedEventArgs e)
        {
            // The pig radio buttons follow the same rule: Process sets 0 and Market sets 1.
            animal_sale_category_pig = 0;
        }

        private void radOptMarket_Pig_Click(object sender, RoutedEventArgs e)
        {
            animal_sale_category_pig = 1;
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
        }

        private void chkSetSpecialPrice_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
