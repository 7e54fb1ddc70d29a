/*
 * Edits one office (workplace) record in a dialog, either as a new entry or as a change to an
 * existing one, as chosen by the SaveMode given to the constructor. Before showing the window, the
 * caller sets Code and the optional properties. Window_Loaded loads the row into m_dtTable, and
 * RefreshData copies Rows[0] into the controls. On save, AssignData copies the controls back into
 * that row, IsValid checks it, and DbInsert or DbUpdate writes it. Every method works on
 * m_dtTable.Rows[0] as the single shared record, and Window_Closing uses that row's state to warn
 * about unsaved changes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using MjWpfForms.ZipCode;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using System.Drawing;

namespace Fenvonix
{
    public partial class OfficesSaveWindow : Window
    {
        /// <summary>
        /// 1. 외부에서 편집할 코드를 지정(신규 등록 시 -1을 지정)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 2. 신규등록시 기본 표시되는 사업장명
        /// </summary>
        public string AddNewDefaultText { private get; set; }

        /// <summary>
        /// - 팝업 창으로 뜰 경우 기본 숨김으로 [계속 등록하기]를 표시
        /// </summary>
        public bool IsShowContinue { private get; set; }

        /// <summary>
        /// 저장 완료시 부모창에서 갱신처리할 로직을 실행, 부모가 없으면 null, 닫을 때 Code = "0" 이면 동작 중단 의미
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// 처음으로 포커스 이동될 컨트롤의 필드명 지정
        /// </summary>
        public string FirstFocusFieldName { private get; set; }

        /// <summary>
        /// The code box accepts at most 4 characters, so a manually typed office code can be at
        /// most 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;

        /// <summary>
        /// Table helper that inserts, updates and validates office rows. The constructor tells it
        /// to skip validation of the comp_sn field.
        /// </summary>
        private OfficesTable m_dbObject;
        /// <summary>
        /// Holds the record being edited. Once loading finishes, the code reads and writes only
        /// Rows[0].
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Per-window user settings. The shared load and close routines use them, and they also
        /// remember the [계속 등록하기] checkbox state.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgForm;
        private SaveMode m_saveMode;
        /// <summary>
        /// Office type read from the record by RefreshData. It stays -1 until a record has been
        /// shown, and cmbOfficesType_SelectionChanged uses that -1 to tell initial filling apart
        /// from a user change.
        /// </summary>
        public int m_iOfficesType_Before;
        public int animal_sale_category_cattle;
        public int animal_sale_category_pig;

        public OfficesSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            // The mode is fixed for the life of the window. Load, render, save and validation all
            // branch on it.
            m_saveMode = _saveMode;

            m_dbObject = new OfficesTable(GVar.Db);
            m_dbObject.SkipValidations = new string[] { "comp_sn" };
            m_cfgForm = GMod.GetUserConfig(GetType().Name);

            // The default -1 marks a new record. The caller must set Code before the window loads,
            // because Window_Loaded passes it to LoadDataTable.
            Code = "-1";
            m_iOfficesType_Before = -1;
        }

        #region event...

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared window setup fails, the window closes before any data is loaded.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            // The category combo is filled before RefreshData runs, so the SelectedValue taken
            // from the record can match an item.
            FillComboBoxUtil.Fill(cmbOfficeCategory, OfficeCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE);

            txtCode.MaxLength = CODE_MAX_LENGTH;
            txtCompName.MaxLength = 70;
            txtCeoName.MaxLength = 30;
            txtAddrM.MaxLength = 150;
            txtAddrD.MaxLength = 100;
            txtBizItem.MaxLength = 40;
            txtBizStatus.MaxLength = 40;
            txtTelno1.MaxLength = 20;
            txtTelno2.MaxLength = 20;
            txtFaxno.MaxLength = 20;
            txtHpno.MaxLength = 20;
            txtRemarks.MaxLength = 100;

            txtTaxChargeName.MaxLength = 30;
            txtTaxChargeHpno.MaxLength = 20;

            // The business number limit depends on a database option: 14 characters when the
            // option is off and 20 when it is on.
            if (GVar.ConfigDB.OptOverCompSn == false)
            {
                txtCompSn.MaxLength = 14;
                txtCompSn.IsOverCompSn = false;   // 숫자만 입력되도록 함.
            }
            else
            {
                txtCompSn.MaxLength = 20;
                txtCompSn.IsOverCompSn = true;  // 영문+숫자가 입력되도록 함.
            }
            txtSubCompSn.MaxLength = 4;

            // A Code that is not an integer, or a failed query, closes the window at once.
            if (!LoadDataTable(Code))
            {
                Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";

                    // For a new record a fresh row is created in m_dtTable. Everything after this
                    // reads it as Rows[0].
                    m_dbObject.GetNewRow(m_dtTable);

                    if (!string.IsNullOrEmpty(AddNewDefaultText))
                    {
                        m_dtTable.Rows[0]["comp_name"] = AddNewDefaultText;
                    }

                    if (GVar.ConfigDB.AddonOfficesDirector)
                    {
                        // With the director add-on enabled, new offices start with type index 2,
                        // set both in the combo and in the row.
                        cmbOfficesType.SelectedIndex = 2;
                        m_dtTable.Rows[0]["officestype"] = 2;
                    }
                    m_dtTable.Rows[0]["fix_code"] = 1; m_dtTable.Rows[0]["fix_name"] = "기본 지정";
					// Accepting changes here makes the defaults above part of the row's baseline.
					// Window_Closing then asks about unsaved changes only when the user has edited
					// something beyond them.
					m_dtTable.Rows[0].AcceptChanges();
					break;
				case SaveMode.EDIT:
					Title += "- 『수정』";

					// Automatic code assignment only applies to new records, so the checkbox is
					// hidden when editing.
					chkCodeAuto.Visibility = Visibility.Hidden;
                    
                    if (!GVar.LoginUser.IsAdmin)    // 총관리자 권한이 아니면 편집 못함
                    {
                        cmbOfficeCategory.IsEnabled = false;
                        btnCategory.IsEnabled = false;
                    }
                    break;
            }

            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue == true)
            {   // 팝업창일 때만 [계속 등록하기] 표시
                chkContinueSave.Visibility = Visibility.Visible;

                // The checkbox state stored by chkContinueSave_Click is read here. It defaults to
                // "True" when nothing has been saved yet.
                if (m_cfgForm.GetValue("chkContinueSave_IsChecked", "True") == "True")
                {
                    chkContinueSave.IsChecked = true;   // 최초는 체크표시 후 변경할 때마다 상태 저장
                }
                else
                {
                    chkContinueSave.IsChecked = false;
                }
            }
            else
            {
                chkContinueSave.Visibility = Visibility.Hidden;
            }

            // Fills every control from Rows[0]. This must run after the ADDNEW defaults are
            // written so they appear on screen.
            if (!RefreshData())
            {
                Close();
                return;
            }

            // Local tab navigation keeps Tab moving within each email control's own parts before
            // leaving it.
            emlEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
            emlTaxChargeEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);

            bool bFocus = false;
            if (!string.IsNullOrWhiteSpace(FirstFocusFieldName))
            {
                Control ctrl;

                // Both category field names are routed straight to the category combo box rather
                // than looked up by field name.
                if (FirstFocusFieldName == "office_cate_code" || FirstFocusFieldName == "office_cate_name")
                {
                    ctrl = cmbOfficeCategory;
                }
                else
                {
                    ctrl = ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                }

                if (ctrl != null && ctrl.Focusable)
                {
                    ctrl.Focus();
                    bFocus = true;
                }
            }

            // If no requested field could take focus, the company name box gets focus instead.
            if (bFocus == false)
            {
                txtCompName.Focus();
            }
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                dcpOfficesType.Visibility = Visibility.Visible;

                // 사업장 구분이 총판인것 수정할 떄는 [총판] 으로 변경 못하도록 막기, 그리고 [지점]으로의 변경도 못할 것 같은데...[수정할 때 변경하면 저장되는지 모르겠음, 수정안되게]
                if (m_saveMode == SaveMode.EDIT && int.Parse(m_dtTable.Rows[0]["code"].ToString()) == 1)
                {
                    // When editing the record whose code is 1, the office type picker is both
                    // disabled and hidden, so its type cannot be changed here.
                    dcpOfficesType.IsEnabled = false;
                    dcpOfficesType.Visibility = Visibility.Hidden;
                }
            }
        }
        
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Permission checks run after the window is fully shown. Any failure shows the message
            // and closes the window.
            bool bResult = true;
            string errMsg = string.Empty;

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                case SaveMode.COPY:
                    // 윈도우 완전히 표시된 후 체크
                    if (GVar.LoginUser.IsAdmin == false)
                    {
                        bResult = false;
                        // Only a full administrator may create a new office, whether as a new
                        // entry or a copy.
                        errMsg = "[총 관리자(ADMIN)]만 신규 사업장 등록이 가능합니다.";
                    }
                    break;
                case SaveMode.EDIT:
                    if (GVar.LoginUser.IsOfficeAdmin == true)
                    {
                        // An office administrator may edit only the office whose code equals their
                        // own. txtCode was filled from the loaded row by RefreshData.
                        if (GVar.LoginUser.OfficeCode != int.Parse(txtCode.Text))
                        {
                            bResult = false;
                            errMsg = "[지점 관리자]는 자신의 사업장 정보만 수정이 가능합니다.";
                        }
                    }
                    else if (GVar.LoginUser.IsAdminOrOfficeAdmin == false)
                    {
                        // Users who are neither kind of administrator cannot edit offices at all.
                        bResult = false;
                        errMsg = "[총 관리자(ADMIN), 지점 관리자]만 사업장 정보 수정이 가능합니다.";
                    }
                    break;
            }

            if (bResult == false)
            {
                MsgBox.ShowExclamation(errMsg);

                Close();
                return;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A successful save sets DialogResult to true, and that skips this prompt. The prompt
            // also needs a loaded row to compare against.
            if (DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                // The controls are first copied into the row, and the user is asked only if the
                // row is now Modified. For a new record, AssignData can return false on a
                // non-numeric code, and then the window closes without asking.
                if (AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // Saves window settings on every close that is not cancelled.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 with no modifier keys acts like clicking Save.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnSave);

                e.Handled = true;
            }
        }

        #region 우편번호, 도장이미지 등록...

        private void btnZipCode_Click(object sender, RoutedEventArgs e)
        {
            ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
        }

        private void txtZipCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter키 처리 - 우편번호 찾기 창 띄워줌.
            if ((e.Key == Key.Enter) && (txtZipcode.Text != string.Empty) && (txtZipcode.IsModified))
            {
                e.Handled = true;

                ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
            }
            else
            {
                if (ControlsUtil.MyMoveFocus(sender, e, true))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        #endregion
        #endregion
        #region btn...

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!btnSave.IsFocused)
            {   // 커서 마지막 버그때문에 강제로 이동시켜준다.
                btnSave.Focus();
            }

            // Order matters: the controls are copied into the row, then validated, then written. A
            // failure at any step leaves the window open.
            if (AssignData() == false)
            {
                return;
            }

            if (!IsValid())
            {
                return;
            }

            bool bRetValue = false;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:       // 신규등록이므로 DB Insert...
                    // Only ADDNEW and EDIT write to the database. Any other mode leaves bRetValue
                    // false and shows the failure message.
                    bRetValue = DbInsert();
                    break;
                case SaveMode.EDIT:         // 수정이므로 DB Update...
                    bRetValue = DbUpdate();
                    break;
            }

            if (bRetValue == false)
            {
                System.Windows.MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:       // 신규등록이므로 DB Insert...
                    break;
                case SaveMode.EDIT:         // 수정이므로 DB Update...
                    // Code holds the edited office's code, so this matches only when users edit
                    // their own office.
                    if (Code == GVar.LoginUser.OfficeCodeStr)
                    {   // 자신의 사업장을 수정한 경우에만 상단의 사업장이름을 변경해 줌.
                        GVar.LoginUser.OfficeName = m_dtTable.Rows[0]["comp_name"].ToString();

                        // 화면 갱신.
                        ((MainWindow)System.Windows.Application.Current.MainWindow).RefreshRegistedDesign();
                    }

                    if (GVar.ConfigDB.AddonOfficesDirector)
                    {
                        // After editing with the director add-on on, the saved officestype picks
                        // the second argument: 2 passes 0, 1 passes 1. Any other value triggers no
                        // call.
                        if (int.Parse(m_dtTable.Rows[0]["officestype"].ToString()) == 2)
                        {   // 사업장 구분 총판 => 지점으로 화면에서 수정 했을 경우, 하위 지점에 총판이 설정되어 있으면 해당 설정 NULL 로 초기화
                            // 매출이력, 매출상세, 매출상세_상세유형, 회계전표의 공급업체, 사업장 하위에 저장되어있는 총판 정보 NULL 로 초기화 
                            OfficesTable.DeleteOfficeXOffice(int.Parse(m_dtTable.Rows[0]["code"].ToString()), 0);
                        }
                        else if (int.Parse(m_dtTable.Rows[0]["officestype"].ToString()) == 1)
                        {
                            OfficesTable.DeleteOfficeXOffice(int.Parse(m_dtTable.Rows[0]["code"].ToString()), 1);
                        }
                    }

                    break;
            }
            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", Owner, false, 1000);

            // 외부와 피드백이 필요한 경우 콜백...
            if (CallerHandler != null)
            {
                // The handler gets Code, which after an insert holds the new record's code. This
                // runs before ContinueAddNew resets Code to -1.
                CallerHandler(Code, m_saveMode);
            }

            if (chkContinueSave.IsChecked == true)
            {   // [계속 등록하기] 일때 초기화 후 계속 등록
                ContinueAddNew();
            }
            else
            {
                // Setting DialogResult closes the dialog. Because it is now true, Window_Closing
                // does not ask about unsaved changes.
                DialogResult = true;
            }
        }

        private void ContinueAddNew()
        {
            // Resets to new-record mode so a second save inserts another record instead of
            // updating the one just saved.
            Code = "-1";

            // Clearing the rows before GetNewRow keeps the new record at Rows[0], which every
            // other method reads. The fix_code and fix_name defaults set in Window_Loaded are
            // re-applied here.
            m_dtTable.Rows.Clear();

            // 초기화 후 자료 복원...
            m_dbObject.GetNewRow(m_dtTable);
            // Repeats the director add-on default from Window_Loaded so each consecutive new
            // record starts with type index 2.
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                cmbOfficesType.SelectedIndex = 2;
                m_dtTable.Rows[0]["officestype"] = 2;
            }
            m_dtTable.Rows[0]["fix_code"] = 1; m_dtTable.Rows[0]["fix_name"] = "기본 지정";
            // Accepting the defaults again gives the new blank record a clean baseline for the
            // unsaved-changes check.
            m_dtTable.Rows[0].AcceptChanges();

            if (!RefreshData())
            {
                Close();
                return;
            }

            txtCompName.Focus();
        }

        private bool IsValid()
        {
            if (m_saveMode == SaveMode.ADDNEW)
            {
                // A manual code is required only when automatic numbering is off, that is, when
                // the code box is editable.
                if (txtCode.IsReadOnly == false)
                {
                    if (ControlsUtil.IsEmptyControl(txtCode, "코드", true))
                    {
                        return false;
                    }
                }
            }
            else if (m_saveMode == SaveMode.EDIT)
            {
                string strWhereDb = string.Empty;
                int iOfficeCode;
                // If the code text is not numeric, iOfficeCode stays 0 and the count query
                // searches office 0.
                int.TryParse(txtCode.Text, out iOfficeCode);
                strWhereDb = "ocode = " + iOfficeCode + " AND auth_group_code = 1";
                // Counts employees of this office in auth group 1. If there is at least one, the
                // office cannot be marked hidden.
                if (GVar.Db.GetRowCount("employees", strWhereDb) > 0)
                { // 총관리자 권한 가진 직원이 없을 시 숨김 선택 가능
                    if (chkHidden.IsChecked == true)
                    {
                        ZalneVia.MsgBox.ShowInformation("총관리자 권한이 포함된 사업장은 숨김 처리 할 수 없습니다.\n\n먼저 해당 사업장 사용자의 권한그룹을 확인하세요.", GMod.GetApplicationProductName());
                        return false;
                    }
                }

            }

            // Row-level checks run last. The helper reports both a message and the failing field's
            // name, and that field's control gets focus so the user can correct it.
            if (m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]) == false)
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    System.Windows.MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }
                Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctrl != null && ctrl.Focusable)
                {
                    ctrl.Focus();
                }

                return false;
            }
            return true;
        }

        private bool DbInsert()
        {
            // A new record is stamped with the current user as both creator and updater before the
            // insert.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (m_dbObject.InsertRow(m_dtTable.Rows[0], true) == false)
            {
                return false;
            }

            // Code is read back from the row after the insert, so the caller handler receives the
            // inserted record's code.
            Code = m_dtTable.Rows[0]["code"].ToString();
            
            return true;
        }

        private bool DbUpdate()
        {
            // An update restamps only the updater. The creator fields keep their loaded values.
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        private bool LoadDataTable(string _code)
        {
            int iCode;
            // A non-numeric code fails before any query. Because the parse succeeded, the WHERE
            // clause contains only an integer.
            if (!int.TryParse(_code, out iCode))
            {
                return false;
            }

            string strQuery = "select a.*, b.name AS data_updater_name, c.name AS data_creator_name, f.name AS fix_name from offices a";
            // These are inner joins, so a record whose updater, creator or fix setting has no
            // matching row returns no row at all.
            strQuery += " inner join employees b on a.data_updater=b.code";
            strQuery += " inner join employees c on a.data_creator=c.code";
            strQuery += " inner join fix_setting f on a.fix_code = f.code";
            strQuery += " where a.code=" + iCode;
            m_dtTable = GVar.Db.GetDataTable(strQuery);
            if (m_dtTable == null)
            {
                return false;
            }
            return true;
        }

        private bool RefreshData()
        {
            // Assumes Rows[0] exists, which Window_Loaded and ContinueAddNew arrange before
            // calling this. It returns true on every path that completes.
            DataRow curRow = m_dtTable.Rows[0];

            txtCode.Text = curRow["code"].ToString();
            cmbOfficeCategory.SelectedValue = curRow["office_cate_code"];
            txtCompName.Text = curRow["comp_name"].ToString();
            // A null seal image is passed as null so the image control is cleared.
            TableBase.BlobToImage(((curRow["seal_img1"] == DBNull.Value) ? null : (byte[])curRow["seal_img1"]), imgSeal);
            txtCeoName.Text = curRow["ceo_name"].ToString();
            txtCompSn.Text = curRow["comp_sn"].ToString();
            txtSubCompSn.Text = curRow["sub_comp_sn"].ToString();
            txtImprmnEntnum.Text = curRow["imprmn_entnum"].ToString();
            txtBizStatus.Text = curRow["biz_status"].ToString();
            txtBizItem.Text = curRow["biz_item"].ToString();
            txtZipcode.Text = curRow["zipcode"].ToString();
            txtAddrM.Text = curRow["addr_m"].ToString();
            txtAddrD.Text = curRow["addr_d"].ToString();
            dtpOpendate.DateTime = (DateTime)curRow["opendate"];
            txtTelno1.Text = curRow["telno1"].ToString();
            txtTelno2.Text = curRow["telno2"].ToString();
            txtHpno.Text = curRow["hpno"].ToString();
            txtFaxno.Text = curRow["faxno"].ToString();
            emlEmail.address = curRow["email"].ToString();
            txtTaxChargeName.Text = curRow["tax_charge_name"].ToString();
            txtTaxChargeHpno.Text = curRow["tax_charge_hpno"].ToString();
            emlTaxChargeEmail.address = curRow["tax_charge_email"].ToString();
            txtRemarks.Text = curRow["remarks"].ToString();
            chkHidden.IsChecked = (bool)curRow["hidden"];

            // Creator and updater details are shown only for existing records, since a new row has
            // none yet.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", curRow["data_created"]);
                txtDataCreatorName.Text = curRow["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", curRow["data_creator"]);
                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", curRow["data_updated"]);
                txtDataUpdaterName.Text = curRow["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", curRow["data_updater"]);
            }

            // The stored int is split into its four bytes, used as A, R, G, B in that order.
            // AssignData packs them back in the same order, so values round-trip. On little-endian
            // hardware, a stored value of 255 gives bytes [255,0,0,0], which is opaque black.
            byte[] colorCode = BitConverter.GetBytes((int)curRow["color_code"]);

            System.Windows.Media.Color oMediaPop = new System.Windows.Media.Color();

            oMediaPop.A = colorCode[0];
            oMediaPop.R = colorCode[1];
            oMediaPop.G = colorCode[2];
            oMediaPop.B = colorCode[3];
            
            pceColer_code.Color = oMediaPop;

            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // The type index is used directly as the combo index and kept in
                // m_iOfficesType_Before for the change warning.
                cmbOfficesType.SelectedIndex = int.Parse(curRow["officestype"].ToString());
                m_iOfficesType_Before = int.Parse(curRow["officestype"].ToString());
            }
            // 고정지정
            fbFixSetting.SetTextCode(curRow["fix_code"].ToString(), curRow["fix_name"].ToString());

            return true;
        }

        private bool AssignData()
        {
            // Copies every editable control into Rows[0]. Both Window_Closing and btnSave_Click
            // depend on this to detect and save edits.
            DataRow curRow = m_dtTable.Rows[0];

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // An empty code is stored as DBNull so the insert lets the database number the
                // record. Any other text must be numeric, or a message is shown and false returned.
                if (txtCode.Text == string.Empty)
                {
                    // An empty code, including the one left by chkCodeAuto_Click, is stored as
                    // DBNull so the database can number the record.
                    TableBase.ChangedAssign(curRow, "code", DBNull.Value);
                }
                else if (int.TryParse(txtCode.Text, out int code))
                {
                    TableBase.ChangedAssign(curRow, "code", code);
                }
                else
                {
                    // A non-numeric code stops the copy here, so none of the other fields are
                    // assigned.
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    txtCode.Focus();
                    return false;
                }
            }

            TableBase.ChangedAssign(curRow, "office_cate_code", cmbOfficeCategory.SelectedValue);
            TableBase.ChangedAssign(curRow, "comp_name", txtCompName.Text);
            TableBase.ChangedAssign(curRow, "ceo_name", txtCeoName.Text);
            TableBase.ChangedAssign(curRow, "comp_sn", txtCompSn.Text);
            TableBase.ChangedAssign(curRow, "imprmn_entnum", txtImprmnEntnum.Text);
            TableBase.ChangedAssign(curRow, "sub_comp_sn", txtSubCompSn.Text);
            TableBase.ChangedAssign(curRow, "biz_status", txtBizStatus.Text);
            TableBase.ChangedAssign(curRow, "biz_item", txtBizItem.Text);
            TableBase.ChangedAssign(curRow, "zipcode", txtZipcode.Text);
            TableBase.ChangedAssign(curRow, "addr_m", txtAddrM.Text);
            TableBase.ChangedAssign(curRow, "addr_d", txtAddrD.Text);
            TableBase.ChangedAssign(curRow, "opendate", dtpOpendate.DateTime);
            TableBase.ChangedAssign(curRow, "telno1", txtTelno1.Text);
            TableBase.ChangedAssign(curRow, "telno2", txtTelno2.Text);
            TableBase.ChangedAssign(curRow, "hpno", txtHpno.Text);
            TableBase.ChangedAssign(curRow, "faxno", txtFaxno.Text);
            TableBase.ChangedAssign(curRow, "email", emlEmail.address);
            TableBase.ChangedAssign(curRow, "tax_charge_name", txtTaxChargeName.Text);
            TableBase.ChangedAssign(curRow, "tax_charge_hpno", txtTaxChargeHpno.Text);
            TableBase.ChangedAssign(curRow, "tax_charge_email", emlTaxChargeEmail.address);
            TableBase.ChangedAssign(curRow, "remarks", txtRemarks.Text);
            // IsChecked is a nullable bool and is passed to the row as it is.
            TableBase.ChangedAssign(curRow, "hidden", chkHidden.IsChecked);

            System.Windows.Media.Color mediaPop = pceColer_code.Color;
            byte[] btColorPop = new byte[4];

            btColorPop[0] = mediaPop.A;
            btColorPop[1] = mediaPop.R;
            btColorPop[2] = mediaPop.G;
            btColorPop[3] = mediaPop.B;

            // Packs the picker colour in the same A, R, G, B byte order that RefreshData unpacks.
            // For example, opaque black (255,0,0,0) becomes 255 on little-endian hardware.
            int iColorCodePop = BitConverter.ToInt32(btColorPop, 0);
            TableBase.ChangedAssign(curRow, "color_code", iColorCodePop);

            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // The selected combo index is stored as the office type, matching how RefreshData
                // sets SelectedIndex from the row.
                TableBase.ChangedAssign(curRow, "officestype", cmbOfficesType.SelectedIndex);
            }

            // 고정지정
            TableBase.ChangedAssign(curRow, "fix_code", fbFixSetting.Code);

            return true;
        }

        #endregion
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            // Checked makes the code box read-only and clears it, so AssignData stores DBNull and
            // IsValid skips the required-code check.
            txtCode.IsReadOnly = (bool)chkCodeAuto.IsChecked;
            if (txtCode.IsReadOnly == true)
            {
                txtCode.Text = string.Empty;
            }
        }

        private void btnHelpSubCompSn_Click(object sender, RoutedEventArgs e)     // 거래처 사업자 종사업장 번호 도움말
        {
            // ※ "종사업장 번호란?"
            // 사업장이 여러개인 사업체에 해당되며, 일반인에게는 해당사항이 없습니다. 
            // 이 항목은	본사와 별도사업장 번호를 분명히 구분하기 위해 부여하였는데, 사업자단위과세제도에 따라 본점이 고유번호 0000을 신청하고 
            // 각 지점 또는 영업소에서 0001부터 차례대로 신청할 시 기계적으로 부여하게 됩니다. 여기에 잘못된 정보를 입력하면 전자(세금)계산서 발행 후  
            // 오류가 발생하므로, 다른 용도의 정보를 입력하면 안됩니다.

            ZalneVia.MsgBox.ShowInformation(
                "종사업장 번호란?\n\n사업자 단위 과세제도에 따라 국세청에서 부여한 4자리의 코드로서 사업장이 여러개인 사업체에 해당되며, 대부분의 사업자는 비워두면 됩니다.\n\n여기에 잘못된 정보를 입력하면 전자(세금)계산서 발행시 오류가 발생하므로, 다른 용도의 정보를 입력하면 안됩니다.");
        }

        private void btnHelpColorCode_Click(object sender, RoutedEventArgs e)
        {
            ZalneVia.MsgBox.ShowInformation(
                "※ 로고 배경은 저장 시 프로그램을 종료한 후 실행할 때 적용됩니다. \n※ 색상을 흰색으로 지정 시 로고 배경은 기본 색상으로 적용됩니다.");
        }

        /// <summary>
        /// 사업장 분류 관리.
        /// </summary>
        private void btnCategory_Click(object sender, RoutedEventArgs e)
        {
            OfficeCategoryManageWindow msaveWindow = new OfficeCategoryManageWindow();
            msaveWindow.Owner = this;
            if (msaveWindow.ShowDialog() == true)
            {
                // Refills the categories after the manager dialog returns true, passing the
                // current selection so it can stay selected.
                FillComboBoxUtil.Fill(cmbOfficeCategory, OfficeCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.NONE,
                    cmbOfficeCategory.SelectedValue);
            }
        }

        /// 상단 사업장 구분 - 총판이었을 때 하단에 [지점] 설정여부 표기, 변경 시 업데이트 수행 할 것이 있는지 물어보기
        private void cmbOfficesType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignores changes with no previous item, such as the first programmatic selection.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            if (m_saveMode == SaveMode.EDIT)
            {   // 수정일 경우만 실행(ADDNEW)는 변경되지 않은 상태에서 저장되면서 타므로 x
                int iSelectedIndex = cmbOfficesType.SelectedIndex;

                // Warns only when editing, after a record's type has been loaded, and when the
                // previous type was 1 and the new index differs from it.
                if (m_iOfficesType_Before != -1)
                {
                    if (iSelectedIndex != m_iOfficesType_Before)    // 이전, 이후가 다를경우
                    {
                        if (m_iOfficesType_Before == 1)
                        {
                            System.Windows.MessageBox.Show("사업장구분이 [총판]에서 [지점]으로 변경시\n기존 하위로 지정된 [지점]이 있다면\n저장시 초기화 됩니다.", "확인");
                        }
                    }
                }
            }
        }

        #region : 도장 이미지 관련
        private void btnSealHelp_Click(object sender, RoutedEventArgs e)
        {
            ZalneVia.MsgBox.ShowInformation(
                "도장 이미지는 거래명세표, 세금계산서 등의 인쇄시 사용되며 아래 조건에 맞는 이미지가 권장됩니다.\n\n" +
                "- 이미지 크기: 114*114픽셀\n" +
                "- 이미지 형식: gif, png\n" +
                "- 이미지 용량: 16KB이하", "도장이란?");
        }

        private void btnSealAdd_Click(object sender, RoutedEventArgs e)
        {
            // After the popup closes, a false DialogResult cancels. m_DelYn chooses between
            // clearing the seal and picking a new file.
            SealSavePopUpWindow win = new SealSavePopUpWindow(2);
            win.ShowDialog();

            if (win.DialogResult == false)
            {
                return;
            }

            if (win.m_DelYn == true)
            {
                // Seal fields are written straight into the row. This marks it Modified, so
                // closing without saving still prompts.
                m_dtTable.Rows[0]["seal_img1"] = DBNull.Value;
                m_dtTable.Rows[0]["seal_img1_type"] = string.Empty;
                TableBase.BlobToImage(null, imgSeal);
            }
            else
            {
                // 새 그림 등록...
                string strImageType;
                string strFilter = "Pictures (*.jpg;*.gif;*.png;*.bmp)|*.jpg;*.gif;*png;*bmp";

                // Files larger than 16384 bytes are limited here, matching the 16KB stated in the
                // seal help text. A null result means nothing was chosen and the row is left
                // unchanged.
                byte[] imgBytes = TableBase.OpenImageFileDialog(out strImageType, "도장 파일 선택", strFilter, 16384);
                if (imgBytes == null)
                {
                    return;
                }

                m_dtTable.Rows[0]["seal_img1"] = imgBytes;
                m_dtTable.Rows[0]["seal_img1_type"] = strImageType;

                TableBase.BlobToImage(imgBytes, imgSeal);
            }
        }

        private void btnSealDel_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.ShowYesNo("정말 도장을 삭제하시겠습니까?", "도장 삭제") == MessageBoxResult.No)
            {
                return;
            }

            // As with adding, clearing the seal changes the row directly, so it becomes a pending
            // change until saved.
            m_dtTable.Rows[0]["seal_img1"] = DBNull.Value;
            m_dtTable.Rows[0]["seal_img1_type"] = string.Empty;

            TableBase.BlobToImage(null, imgSeal);
        }

        private void btnSealView_Click(object sender, RoutedEventArgs e)
        {
            // With no seal shown, viewing acts like adding one.
            if (imgSeal.Source == null)
            {
                ControlsUtil.PerformClick(btnSealAdd);
                return;
            }

            // A null path means there is nothing to open.
            string strFile = OfficesTable.GetSealFilePath(GVar.Db, m_dtTable.Rows[0]);
            if (strFile == null)
            {
                return;
            }

            // Opens the seal file with the shell's default program for its type.
            Process.Start(new ProcessStartInfo(strFile) { UseShellExecute = true });
        }

        #endregion

        #region [계속 등록하기]
        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves the checkbox state as "True" or "False". Window_Loaded reads it back with
            // "True" as the default.
            m_cfgForm.SetValue("chkContinueSave_IsChecked", chkContinueSave.IsChecked.ToString());
        }
        #endregion

        private void btnHelpImprmnEntnum_Click(object sender, RoutedEventArgs e)
        {
            // ※ "정비업체번호란?"
            // 자동차관리법에 따르면, 자동차정비업체는 종합, 소형, 전문, 원동기 등 4가지로 분류되며, 관할 지방자치단체(시/군/구청)에서 발급받은 정비사업자 등록증 내 고유 번호

            ZalneVia.MsgBox.ShowInformation(
                "정비업체번호란?\n\n자동차관리법에 따라 종합, 소형, 전문, 원동기 등 4가지로 분류되며, 관할 지방자치단체(시/군/구청)에서 발급받은 정비사업자 등록증 내 고유 번호입니다.");
        }

        private void btnHelpInnerImprmnNo_Click(object sender, RoutedEventArgs e)
        {
            // Shows fixed help text only. The handler reads and changes no data.
            ZalneVia.MsgBox.ShowInformation(
                "정비업체의 정비번호입니다. 영문, 숫자 조합입니다.");
        }
    }
}
