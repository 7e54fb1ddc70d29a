/*
 * Edits one customer car record in a dialog, either a fresh row (ADDNEW) or an existing one
 * (EDIT), backed by CustomerCarTable or, in external mode, by a DataTable the caller supplies.
 * Window_Loaded loads the table, seeds a new row with defaults when adding, and calls RefreshData,
 * which copies the row into the controls and accepts changes so later edits show up as a Modified
 * RowState. Window_ContentRendered then checks the user's rights and closes the window if they
 * fall short. Saving runs AssignData, IsValid and then DbInsert or DbUpdate, notifies
 * CallerHandler, and either resets for another entry or closes. RefreshData, AssignData, IsValid
 * and Window_Closing all work on the same row: the row at ExternalSelectedListIndex when external
 * mode has set it, otherwise row 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using MjWpfControls;
using DevExpress.Xpf.Editors;
using System.Windows.Media;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using Fenvonix.BaseClasses;
using Newtonsoft.Json.Linq;
using MjWpfForms;

namespace Fenvonix {
    public partial class CustomerCarSaveWindow : Window {
        /// <summary>
        /// Limits typed codes to four characters, so a manually entered code is at most 9999.
        /// </summary>
        private const int CODE_MAX_LENGTH = 4;
        private CustomerCarTable m_dbObject;
        private DataTable m_dtTable;
        private IConfigManager m_cfgForm = null;
        private SaveMode m_saveMode = SaveMode.ADDNEW;
        public int m_iOfficesType_Before;

        #region property
        public string Code { get; set; }
        public string AddNewDefaultText { private get; set; }
        public bool IsShowContinue { private get; set; }
        public SaveWindowDelegate CallerHandler { private get; set; }
        public string FirstFocusFieldName { private get; set; }
        public DataTable ExternalCarInfoTable { get; set; }
        public int ExternalSelectedListIndex { get; set; } = -1;
        public bool IsExternal { get; set; }
        public int ExternalCCode { get; set; } = -1;
        public bool IsExternalReturn { get; set; }
        #endregion

        /// <summary>
        /// Code starts at "-1", which Window_Loaded passes to LoadDataTable. A caller editing an
        /// existing car sets Code after construction and before the window loads, so the right row
        /// is fetched.
        /// </summary>
        public CustomerCarSaveWindow(SaveMode _saveMode) {
            InitializeComponent();
            m_saveMode = _saveMode;
            m_dbObject = new CustomerCarTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            Code = "-1";
            m_iOfficesType_Before = -1;
        }


        #region event
        /// <summary>
        /// Order matters here: controls and combo boxes are set up before the row is loaded, and
        /// the new row's defaults are written before RefreshData copies them to the screen. A
        /// failed common setup, table load or refresh closes the window at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            //base control initialize
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false) {
                Close();
                return;
            }

            #region set usercontrol find parms
            // Restricts the customer finder to sale-mode customers of the logged-in user's office.
            CustomersFindWindow.Params parms_Customer = new CustomersFindWindow.Params(string.Empty);
            parms_Customer.BizMode = BizMode.SALE;
            parms_Customer.Ocode = GVar.LoginUser.OfficeCode;
            fbCustomers.Parms = parms_Customer;

            #endregion



            InitComboBox();

            txtCode.MaxLength = CODE_MAX_LENGTH;
            txtName.MaxLength = 50;
            txtNumber.MaxLength = 50;
            txtNumber2.MaxLength = 50;

            txtColorName.MaxLength = 50;
            txtCC.MaxLength = 50;
            txtCarYear.MaxLength = 50;

            txtInsuPaymentMethod.MaxLength = 50;
            txtInsuPaymentAmount.MaxLength = 50;
            txtInsuAmount.MaxLength = 50;

            txtRemarks.MaxLength = 100;

            //DB DataTable load
            if (LoadDataTable(Code) == false) {
                Close();
                return;
            }

            switch (m_saveMode)  {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    // In external mode the row goes into the caller's ExternalCarInfoTable,
                    // because LoadDataTable made m_dtTable that same table.
                    DataRow newRow = m_dbObject.GetNewRow(m_dtTable);
                    if (!string.IsNullOrEmpty(AddNewDefaultText)) {
                        newRow["number"] = AddNewDefaultText;
                    }
                    // A preset customer code applies only when external or external-return mode is
                    // on and ExternalCCode is not -1. Otherwise the new car starts with no
                    // customer.
                    if (IsExternal && ExternalCCode != -1 || IsExternalReturn && ExternalCCode != -1) {
                        newRow["ccode"] = ExternalCCode;
                    } else {
                        newRow["ccode"] = DBNull.Value;
                    }
                    // The category default is whatever InitComboBox selected, which is the value
                    // returned by GetCategoryMinValue.
                    newRow["car_cate_code"] = cmbCarCategory.SelectedValue;
                    newRow["car_origin"] = 0;
                    newRow["gear"] = 0;

                    newRow["inc_code"] = DBNull.Value;
                    newRow["dealdate"] = DBNull.Value;
                    newRow["check_lastday"] = DBNull.Value;
                    newRow["liabinsuday"] = DBNull.Value;
                    newRow["insulastday"] = DBNull.Value;
                    // AcceptChanges makes these defaults the Unchanged baseline, so closing the
                    // window without edits does not trigger the unsaved-changes prompt.
                    newRow.AcceptChanges();

                    if (IsExternal == true) {
                        // Records where the new row sits, so that RefreshData, AssignData and
                        // IsValid address it instead of row 0 of the caller's table.
                        ExternalSelectedListIndex = m_dtTable.Rows.IndexOf(newRow);
                    }
                    break;
                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    chkCodeAuto.Visibility = System.Windows.Visibility.Collapsed;
                    // Users who are not admins may edit a car but cannot change its category or
                    // insurer.
                    if(GVar.LoginUser.IsAdmin == false) {
                        cmbCarCategory.IsEnabled = false;
                        btnCategory.IsEnabled = false;

                        fbInsurance.IsEnabled = false;
                    }
                    break;
            }

            // In either external mode the customer is fixed by the caller. When no customer code
            // was given, the whole customer panel is hidden.
            if (IsExternal || IsExternalReturn) {
                fbCustomers.IsEnabled = false;
                if (ExternalCCode == -1) {
                    dpCustomers.Visibility = System.Windows.Visibility.Collapsed;
                }
            }



            // SaveMode.ADDNEW, 신규등록모드일때는 '계속저장' 사용
            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue) {
                chkContinueSave.Visibility = System.Windows.Visibility.Visible;
                // The saved setting is the string "True" or "False" written by
                // chkContinueSave_Click. A missing setting defaults to checked.
                if(m_cfgForm.GetValue("chkContinueSave_IsChecked","True") == "True") {
                    chkContinueSave.IsChecked = true;
                } else {
                    chkContinueSave.IsChecked = false;
                }
            } else {
                chkContinueSave.Visibility = System.Windows.Visibility.Collapsed;
            }


            if (RefreshData() == false) {
                Close();
                return;
            }


            // 화면 초기 포커스 위치 지정
            bool focused = false;
            // A caller can name a data field to focus first. Both category field names go straight
            // to the category combo box, and any other name is resolved through ControlsUtil. If
            // nothing focusable is found, focus falls back to the car number box.
            if (string.IsNullOrWhiteSpace(FirstFocusFieldName) == false) {
                Control control;
                if (FirstFocusFieldName == "car_cate_code" || FirstFocusFieldName == "car_cate_name") {
                    control = cmbCarCategory;           //차량분류
                } else {
                    control = ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                }
                if (control != null && control.Focusable) {
                    control.Focus();
                    focused = true;
                }
            }
            if (focused == false) {
                txtNumber.Focus();
            }
        }

        /// <summary>
        /// Fills every combo box before the row is loaded, so RefreshData can select values in
        /// them. Code groups 20 to 24 supply the origin, gear, age, driver and extra-option lists.
        /// </summary>
        private void InitComboBox() {
            int iDefaultCategoryVal = GMod.ConvertToInt(CarCategoryTable.GetCategoryMinValue());
            FillComboBoxUtil.Fill(cmbCarCategory,
                                    CarCategoryTable.GetFillComboBoxData_AllCategory(),
                                    FillComboBoxUtil.TopItemType.NONE,
                                    iDefaultCategoryVal);

            FillComboBoxUtil.Fill(cmbCarOptions,
                                    CarOptionsTable.GetFillComboBoxData(),
                                    FillComboBoxUtil.TopItemType.NONE);

            FillComboBoxUtil.Fill(cmbCarOrigin, GMod.GetCodeDictionary_Dt(20), FillComboBoxUtil.TopItemType.NONE, 0);

            FillComboBoxUtil.Fill(cmbGear, GMod.GetCodeDictionary_Dt(21), FillComboBoxUtil.TopItemType.NONE, 0);

            FillComboBoxUtil.Fill(cmbAgeAgree, GMod.GetCodeDictionary_Dt(22), FillComboBoxUtil.TopItemType.NONE, 0);

            FillComboBoxUtil.Fill(cmbDriverAgree, GMod.GetCodeDictionary_Dt(23), FillComboBoxUtil.TopItemType.NONE, 0);

            FillComboBoxUtil.Fill(cmbEtcOptions, GMod.GetCodeDictionary_Dt(24), FillComboBoxUtil.TopItemType.NONE);

            // Both multi-select lists start with nothing checked. RefreshData only sets car
            // options when the row has a value, so a new row keeps this empty state.
            cmbCarOptions.UnselectAllItems();
            cmbEtcOptions.UnselectAllItems();
        }

        /// <summary>
        /// Runs after Window_Loaded, so fbCustomers already shows the row's customer when an office
        /// admin's office is compared with the customer's office. Adding or copying needs a full
        /// admin. Editing allows a full admin, or an office admin whose office matches the
        /// customer's office.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e) {
            #region check permission
            bool isAdminCanWork = true;
            string messageAdminCanWork = string.Empty;

            switch (m_saveMode) {
                case SaveMode.ADDNEW:
                case SaveMode.COPY:
                    if (GVar.LoginUser.IsAdmin == false) {
                        isAdminCanWork = false;
                        messageAdminCanWork = "[총 관리자(ADMIN)]만 신규 사업장 등록이 가능합니다.";
                    }
                    break;
                case SaveMode.EDIT:
                    // 총 관리자는 사업장을 마음대로 수정 가능함
                    // 지점 관리자는 본인 지점의 사업장 정보만 수정 가능함
                    if (GVar.LoginUser.IsOfficeAdmin) {
                        // A car belongs to the office of its customer, shown in fbCustomers.
                        if (GVar.LoginUser.OfficeCode != CustomersTable.GetOcode(GVar.Db, fbCustomers.GetCodeToInt(0))) {
                            isAdminCanWork = false;
                            messageAdminCanWork = "[지점 관리자]는 자신의 사업장 정보만 수정이 가능합니다.";
                        }
                    } else if (GVar.LoginUser.IsAdminOrOfficeAdmin == false) {
                        isAdminCanWork = false;
                        messageAdminCanWork = "[총 관리자(ADMIN), 지점 관리자]만 사업장 정보 수정이 가능합니다.";
                    }
                    break;
            }

            if (isAdminCanWork == false) {
                MsgBox.ShowExclamation(messageAdminCanWork, "");
                Close();
                return;
            }
            #endregion
        }

        /// <summary>
        /// 저장한 윈도우 정보를 Config파일에 저장
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The prompt appears only when the dialog did not end with a successful save.
            // AssignData first writes the control values into the row, so edits made since
            // RefreshData can be seen in RowState. If AssignData rejects the code text, the window
            // closes without a prompt.
            if(this.DialogResult != true && m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData()) {
                DataRow r;
                if (IsExternal && ExternalSelectedListIndex != -1) {
                    r = m_dtTable.Rows[ExternalSelectedListIndex];
                } else {
                    r = m_dtTable.Rows[0];
                }
                // Answering No cancels the close and skips WindowClosingCommon, so the window
                // settings are saved only on a real close.
                if (DataRowState.Modified == r.RowState) {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No) {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // F2 with no modifier keys acts as the Save button.
            if (e.Key == System.Windows.Input.Key.F2 && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None) {
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }
        #endregion

        #region function
        /// <summary>
        /// External mode reuses the caller's table as is and never queries the database. Otherwise
        /// the row matching the numeric code is loaded, with "-1" giving the table used for a new
        /// record.
        /// </summary>
        private bool LoadDataTable(string _code) {
            if (IsExternal == true) {
                m_dtTable = ExternalCarInfoTable;
                return true;
            }
            return m_dbObject.LoadDataTable(out m_dtTable, 0, GMod.ConvertToInt(_code));
        }

        /// <summary>
        /// Copies the chosen row into the controls. The dr.AcceptChanges call at the end resets the
        /// row to Unchanged, so Window_Closing only sees edits made after this point.
        /// </summary>
        private bool RefreshData() {
            DataRow dr = null;
            if(IsExternal == true && ExternalSelectedListIndex != -1) {
                dr = m_dtTable.Rows[ExternalSelectedListIndex];
            } else {
                dr = m_dtTable.Rows[0];
            }

            txtCode.Text = dr["code"].ToString();
            cmbCarCategory.SelectedValue = dr["car_cate_code"];
            cmbCarOrigin.SelectedValue = dr["car_origin"];
            txtNumber.Text = dr["number"].ToString();
            txtNumber2.Text = dr["number2"].ToString();
            txtName.Text = dr["name"].ToString();
            txtColorName.Text = dr["color_name"].ToString();

            // The colour is stored as one int whose four bytes, in BitConverter's machine byte
            // order, become A, R, G and B in that order. AssignData packs them back in the same
            // order, so a value survives a load and save unchanged.
            byte[] bytes = BitConverter.GetBytes((int)dr["color_code"]);
            Color colorCode = new Color();
            colorCode.A = bytes[0];
            colorCode.R = bytes[1];
            colorCode.G = bytes[2];
            colorCode.B = bytes[3];
            pceColorCode.Color = colorCode;
            txtCC.Text = dr["cc"].ToString();
            txtCarYear.Text = dr["year"].ToString();
            cmbGear.SelectedValue = dr["gear"];
            if (dr["dealdate"] != DBNull.Value) {
                dtpDealdate.DateTime = GMod.ConvertToDateTimeAfterFilter(dr["dealdate"]);
            } else {
                dtpDealdate.EditValue = null;
            }
            // Options are stored as comma-separated integer codes. For example, "3,7" becomes the
            // list [3, 7], which selects those items in cmbCarOptions.
            if(string.IsNullOrEmpty(dr["options"].ToString()) == false) {

                string[] ar = dr["options"].ToString().Split(',');
                List<object> list = new List<object>();
                for (int i = 0; i < ar.Length; i++) {
                    list.Add(Convert.ToInt32(ar[i]));
                }
                cmbCarOptions.EditValue = list;
            }
            


            fbInsurance.FindNameByCode(dr["inc_code"].ToString(), GVar.Db);
            txtInsuAmount.Text = dr["insu_amount"].ToString();
            txtInsuPaymentMethod.Text = dr["insu_payment_method"].ToString();
            txtInsuPaymentAmount.Text = dr["insu_payment_amount"].ToString();
            if (dr["check_lastday"] != DBNull.Value) {
                dtpCheckLastday.DateTime = GMod.ConvertToDateTimeAfterFilter(dr["check_lastday"].ToString());
            } else {
                dtpCheckLastday.EditValue = null;
            }
            cmbAgeAgree.SelectedValue = GMod.ConvertToInt(dr["age_agree"]);
            cmbDriverAgree.SelectedValue = GMod.ConvertToInt(dr["driver_agree"]);
            if (dr["liabinsuday"] != DBNull.Value) {
                dtpLiabinsuday.DateTime = GMod.ConvertToDateTimeAfterFilter(dr["liabinsuday"]);
            } else {
                dtpLiabinsuday.EditValue = null;
            }
            if (dr["insulastday"] != DBNull.Value) {
                dtpInsulastday.DateTime = GMod.ConvertToDateTimeAfterFilter(dr["insulastday"]);
            } else {
                dtpInsulastday.EditValue = null;
            }

            // Six boolean columns map to the positions 0 to 5 of the extra-options list, in the
            // order must, jacha, notinsu, dain, jason, daemul. For example, must and dain set to
            // true give [0, 3]. AssignData reverses this mapping.
            List<object> etcOptionList = new List<object>();
            if (bool.Parse(dr["must"].ToString()) == true) {
                etcOptionList.Add((sbyte)0);
            }
            if (bool.Parse(dr["jacha"].ToString()) == true) {
                etcOptionList.Add((sbyte)1);
            }
            if (bool.Parse(dr["notinsu"].ToString()) == true) {
                etcOptionList.Add((sbyte)2);
            }
            if (bool.Parse(dr["dain"].ToString()) == true) {
                etcOptionList.Add((sbyte)3);
            }
            if (bool.Parse(dr["jason"].ToString()) == true) {
                etcOptionList.Add((sbyte)4);
            }
            if (bool.Parse(dr["daemul"].ToString()) == true) {
                etcOptionList.Add((sbyte)5);
            }
            cmbEtcOptions.EditValue = etcOptionList;

            txtRemarks.Text = dr["remarks"].ToString();

            // 고객정보
            if (dr["ccode"] != DBNull.Value) {
                fbCustomers.FindNameByCode(dr["ccode"].ToString(), GVar.Db);
            }

            // 등록 정보 Assignment
            if (m_saveMode != SaveMode.ADDNEW) {
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }

            // 숨김 설정
            chkHidden.IsChecked = (bool)dr["hidden"];

            //RowState === Unchanged로 다시 변경
            dr.AcceptChanges();
            return true;
        }

        /// <summary>
        /// Writes control values into the chosen row through TableBase.ChangedAssign. It returns
        /// false only when a code typed for a new record is not an integer. Validation of the
        /// values themselves is left to IsValid.
        /// </summary>
        private bool AssignData() {
            DataRow dr;
            if(IsExternal && ExternalSelectedListIndex != -1) {
                dr = m_dtTable.Rows[ExternalSelectedListIndex];
            } else {
                dr = m_dtTable.Rows[0];
            }
            if (m_saveMode == SaveMode.ADDNEW) {
                // Only new records take a code from the screen. An empty box, as left by the
                // auto-code checkbox, stores DBNull.
                if (txtCode.Text == string.Empty) {
                    TableBase.ChangedAssign(dr, "code", DBNull.Value);
                } else if (int.TryParse(txtCode.Text, out int code)) {
                    TableBase.ChangedAssign(dr, "code", code);
                } else {
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    txtCode.Focus();
                    return false;
                }
            }

            if (string.IsNullOrEmpty(fbCustomers.Code)) {
                TableBase.ChangedAssign(dr, "ccode", DBNull.Value);
            } else {
                TableBase.ChangedAssign(dr, "ccode", fbCustomers.GetCodeToInt(0));
            }

            TableBase.ChangedAssign(dr, "car_cate_code", cmbCarCategory.SelectedValue);
            TableBase.ChangedAssign(dr, "number", txtNumber.Text);
            TableBase.ChangedAssign(dr, "number2", txtNumber2.Text);
            TableBase.ChangedAssign(dr, "car_origin", cmbCarOrigin.SelectedValue);
            TableBase.ChangedAssign(dr, "name", txtName.Text);
            TableBase.ChangedAssign(dr, "color_name", txtColorName.Text);
            // Reverses the byte packing done in RefreshData.
            int colorCode = BitConverter.ToInt32(new byte[] { pceColorCode.Color.A, pceColorCode.Color.R, pceColorCode.Color.G, pceColorCode.Color.B }, 0);
            TableBase.ChangedAssign(dr, "color_code", colorCode);
            TableBase.ChangedAssign(dr, "cc", txtCC.Text);
            TableBase.ChangedAssign(dr, "year", txtCarYear.Text);
            TableBase.ChangedAssign(dr, "gear", cmbGear.SelectedIndex);
            // An empty date picker has a null EditValue and stores DBNull. A picker with a value
            // stores its DateTime.
            if (dtpDealdate.EditValue != null) {
                TableBase.ChangedAssign(dr, "dealdate", dtpDealdate.DateTime);
            } else {
                TableBase.ChangedAssign(dr, "dealdate", DBNull.Value);
            }

            // A list of selected options is stored as a comma-separated string, so [3, 7] becomes
            // "3,7". Any other EditValue stores DBNull.
            if (cmbCarOptions.EditValue is List<object> list) {
                TableBase.ChangedAssign(dr, "options", String.Join(",", list));

            } else {
                TableBase.ChangedAssign(dr, "options", DBNull.Value);
            }

            if (string.IsNullOrEmpty(fbInsurance.Code)) {
                TableBase.ChangedAssign(dr, "inc_code", DBNull.Value);
            } else {
                TableBase.ChangedAssign(dr, "inc_code", fbInsurance.GetCodeToInt(0));
            }

            if (dtpCheckLastday.EditValue != null) {
                TableBase.ChangedAssign(dr, "check_lastday", dtpCheckLastday.DateTime);
            } else {
                TableBase.ChangedAssign(dr, "check_lastday", DBNull.Value);
            }

            TableBase.ChangedAssign(dr, "insu_payment_amount", txtInsuPaymentAmount.Text);
            TableBase.ChangedAssign(dr, "insu_payment_method", txtInsuPaymentMethod.Text);
            TableBase.ChangedAssign(dr, "insu_amount", txtInsuAmount.Text);
            if (dtpLiabinsuday.EditValue != null) {
                TableBase.ChangedAssign(dr, "liabinsuday", dtpLiabinsuday.DateTime);
            } else {
                TableBase.ChangedAssign(dr, "liabinsuday", DBNull.Value);
            }
            if (dtpInsulastday.EditValue != null) {
                TableBase.ChangedAssign(dr, "insulastday", dtpInsulastday.DateTime);
            } else {
                TableBase.ChangedAssign(dr, "insulastday", DBNull.Value);
            }
            TableBase.ChangedAssign(dr, "age_agree", cmbAgeAgree.SelectedValue);
            TableBase.ChangedAssign(dr, "driver_agree", cmbDriverAgree.SelectedValue);

            // Each of the six flags is set true or false depending on whether its position is in
            // the selection. If EditValue is not a List<object>, the flags keep their current
            // values.
            if (cmbEtcOptions.EditValue is List<object> etcLsit) {
                List<sbyte> etcValues = etcLsit.Cast<sbyte>().ToList();
                bool isExist = false;
                for (sbyte i = 0; i < 6; i++) {
                    isExist = etcValues.Contains(i);
                    switch (i) {
                        case 0:
                            TableBase.ChangedAssign(dr, "must", isExist);
                            break;
                        case 1:
                            TableBase.ChangedAssign(dr, "jacha", isExist);
                            break;
                        case 2:
                            TableBase.ChangedAssign(dr, "notinsu", isExist);
                            break;
                        case 3:
                            TableBase.ChangedAssign(dr, "dain", isExist);
                            break;
                        case 4:
                            TableBase.ChangedAssign(dr, "jason", isExist);
                            break;
                        case 5:
                            TableBase.ChangedAssign(dr, "daemul", isExist);
                            break;
                    }
                }
            }
           
            TableBase.ChangedAssign(dr, "remarks", txtRemarks.Text);
            TableBase.ChangedAssign(dr, "hidden", chkHidden.IsChecked);
            return true;
        }

        /// <summary>
        /// Moving focus to the button lets an editor that still has focus finish its edit before
        /// AssignData reads the controls.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            if (btnSave.IsFocused == false) {
                btnSave.Focus();
            }

            if (AssignData() == false) return;
            if (IsValid() == false) return;

            // In external mode nothing is written to the database: the values stay in the caller's
            // table row and count as saved. Any mode other than ADDNEW or EDIT leaves bResult
            // false and shows the failure message.
            bool bResult = false;
            switch (m_saveMode) {
                case SaveMode.ADDNEW:
                    if (IsExternal == true) {
                        bResult = true;
                    } else {
                        bResult = DbInsert();
                    }
                    break;
                case SaveMode.EDIT:
                    if(IsExternal == true) {
                        bResult = true;
                    } else {
                        bResult = DbUpdate();
                    }
                    break;
            }
            if (bResult == false) {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            // For an inserted record, Code holds the code read back from the row after InsertRow.
            // Otherwise it still holds the value the window was opened with.
            if (CallerHandler != null) {
                CallerHandler(Code, m_saveMode);
            }

            if (chkContinueSave.IsChecked == true) {
                ContinueAddNew();
            } else {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Starts another new record after a save. Every row of m_dtTable is removed, including the
        /// caller's rows in external mode, and a fresh default row is built. The selected category
        /// is kept, while options and colour are cleared.
        /// </summary>
        private void ContinueAddNew() {

            Code = "-1";
            cmbCarOptions.UnselectAllItems();
            pceColorCode.Clear();

            m_dtTable.Rows.Clear();
            DataRow newRow = m_dbObject.GetNewRow(m_dtTable);
            newRow["dealdate"] = DBNull.Value;
            newRow["car_cate_code"] = cmbCarCategory.SelectedValue;
            newRow["car_origin"] = 0;
            newRow["gear"] = 0;

            newRow["inc_code"] = DBNull.Value;
            newRow["check_lastday"] = DBNull.Value;
            newRow["liabinsuday"] = DBNull.Value;
            newRow["insulastday"] = DBNull.Value;
            newRow.AcceptChanges();

            if(IsExternal == true) {
                ExternalSelectedListIndex = m_dtTable.Rows.IndexOf(newRow);
            }

            if (RefreshData() == false) {
                Close();
                return;
            }
            txtNumber.Focus();

        }

        /// <summary>
        /// The code box is checked only for new records and only when it is editable, so
        /// auto-numbered codes pass. Row-level checks then run in CustomerCarTable.IsValidInput,
        /// and on failure its message is shown and focus moves to the control bound to the failing
        /// field.
        /// </summary>
        private bool IsValid() {
            if (m_saveMode == SaveMode.ADDNEW) {
                if (txtCode.IsReadOnly == false && ControlsUtil.IsEmptyControl(txtCode, "코드", true) == true) {
                    return false;
                }
            }

            DataRow dr;
            bool externalCCodeIsNull = false;
            if (IsExternal) {
                if(ExternalSelectedListIndex != -1) {
                    dr = m_dtTable.Rows[ExternalSelectedListIndex];
                } else {
                    dr = m_dtTable.Rows[0];
                }
                // Tells IsValidInput that no preset customer was given by the external caller.
                externalCCodeIsNull = ExternalCCode == -1;
            } else {
                dr = m_dtTable.Rows[0];
            }

            if (!m_dbObject.IsValidInput(m_saveMode, dr, externalCCodeIsNull)) {
                if (m_dbObject.LastInvalidErrMessage != string.Empty) {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }

                Control control = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (control != null && control.Focusable == true) {
                    control.Focus();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stamps the current user as both creator and updater before inserting, then reads the
        /// code back from the row into Code for CallerHandler.
        /// </summary>
        private bool DbInsert() {
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (m_dbObject.InsertRow(m_dtTable.Rows[0], true) == false) return false;
            Code = m_dtTable.Rows[0]["code"].ToString();
            return true;
        }

        /// <summary>
        /// Only the updater fields are stamped. The creator fields keep their stored values.
        /// </summary>
        private bool DbUpdate() {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }
        #endregion

        #region button area
        /// <summary>
        /// Checking the box makes the code read-only and clears it, so AssignData stores DBNull and
        /// IsValid skips the empty-code check.
        /// </summary>
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e) {
            txtCode.IsReadOnly = (bool)chkCodeAuto.IsChecked;
            if (txtCode.IsReadOnly) {
                txtCode.Text = string.Empty;
            }
        }

        private void btnCategory_Click(object sender, RoutedEventArgs e) {
            CarCategoryManageWindow subWindow = new CarCategoryManageWindow();
            subWindow.Owner = this;

            // Reloads the category list only when the management window reports success, keeping
            // the current selection if it still exists.
            if (subWindow.ShowDialog() == true) {
                FillComboBoxUtil.Fill(cmbCarCategory,
                                    CarCategoryTable.GetFillComboBoxData(),
                                    FillComboBoxUtil.TopItemType.NONE,
                                    cmbCarCategory.SelectedValue);
            }
        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e) {
            // Stores the checkbox state as text, which Window_Loaded compares with "True" the next
            // time the window opens.
            m_cfgForm.SetValue("chkContinueSave_IsChecked", chkContinueSave.IsChecked.ToString());
        }

        private void btnCarOptions_Click(object sender, RoutedEventArgs e) {
            CarOptionsManageWindow subWindow = new CarOptionsManageWindow();
            subWindow.Owner = this;

            // Refilling the list clears its selection, so the previous selection is saved first
            // and put back afterwards.
            if (subWindow.ShowDialog() == true) {
                object oldSelectedValue = cmbCarOptions.EditValue;
                FillComboBoxUtil.Fill(cmbCarOptions,
                                        CarOptionsTable.GetFillComboBoxData(),
                                        FillComboBoxUtil.TopItemType.NONE);
                cmbCarOptions.EditValue = oldSelectedValue;
            }
        }

        private void chkShowInsurance_Click(object sender, RoutedEventArgs e) {
            gbInsurance.Visibility = chkShowInsurance.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// No removed items means the first value set during loading, which is accepted without a
        /// check. A category whose lookup fails or that is not at level 2 puts back the previously
        /// selected item.
        /// </summary>
        private void cmbCarCategory_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.RemovedItems.Count == 0) return;

            if (cmbCarCategory.SelectedIndex < 0 || cmbCarCategory.SelectedValue.ToString() == "-1") {
                return;
            }

            if (!SearchCarCateCode(Int32.Parse(cmbCarCategory.SelectedValue.ToString()))) {
                ((ComboBox)sender).SelectedItem = e.RemovedItems[0];
                return;
            }
        }

        /// <summary>
        /// Returns false with no message when the code is not in car_category. A found category
        /// must have lv equal to 2, otherwise a message is shown and false is returned.
        /// </summary>
        private bool SearchCarCateCode(Int32 _code) {
            string query = string.Empty;
            query = "SELECT lv";
            query += " FROM car_category ";
            query += " WHERE code = " + _code.ToString();
            DataTable dt = GVar.Db.GetDataTable(query, true, false);
            if (dt == null || dt.Rows.Count == 0) return false;

            if (Int32.Parse(dt.Rows[0]["lv"].ToString()) != 2) {
                MessageBox.Show("소분류만 선택가능합니다.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up vehicle details by car number through ModMolitApi, passing the login office's
        /// imprmn_entnum and comp_name values.
        /// </summary>
        private void btnFindCarNumber2_Click(object sender, RoutedEventArgs e) {
            if (string.IsNullOrEmpty(txtNumber.Text)) {
                MsgBox.ShowInformation("차량번호가 있어야 차대번호를 찾을 수 있습니다.", "");
                return;
            }

            DataRow officeInfo = OfficesTable.GetOfficeInfo(GVar.LoginUser.OfficeCode, GVar.Db);
            if (officeInfo == null) {
                return;
            }

            string number = txtNumber.Text;
            string imprmnEntnum = officeInfo["imprmn_entnum"].ToString();
            string compName = officeInfo["comp_name"].ToString();
            string result;
            // On failure, result holds a message to show. On success it holds a JSON text.
            if (ModMolitApi.SearchVhrno(number, imprmnEntnum, compName, out result) == false) {
                MsgBox.ShowInformation(result, "");
                return;
            }

            JObject json = JObject.Parse(result);
            string resultcode = json["resultcode"].ToString();
            string resultdetail = json["resultdetail"].ToString();

            // Any resultcode other than "MSG50000" is shown as an error. Code "02" gets a fixed
            // message asking the user to check the office's repair-shop number, and every other
            // code shows resultdetail.
            if(resultcode != "MSG50000") {
                string message = string.Empty;
                switch(resultcode) {
                    case "02":
                        message = "사업장에 정비업체번호를 확인해주세요.";
                        break;
                    default:
                        message = resultdetail;
                        break;
                }
                MsgBox.ShowInformation(message, "");
                return;
            }
            // On success the vin field fills the second number box and cnm fills the car name.
            txtNumber2.Text = json["vin"].ToString();
            txtName.Text = json["cnm"].ToString();
        }
    }
}
