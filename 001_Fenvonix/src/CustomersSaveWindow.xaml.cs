/*
 * Edits one customer record, buy-side or sale-side, in a modal WPF window. It also handles the
 * customer's contacts, cars, images, extra tax-invoice e-mails and, when the add-on is on,
 * per-office opening balances. InitControls loads the single customer row (Code "-1" for a new
 * one), the contacts and the cars, and RefreshData copies the row into the controls. On save,
 * AssignData copies the controls back into that row, IsValid checks it, and DbInsert or DbUpdate
 * writes it. Contacts, cars and office balances are then written against the resulting Code. A
 * saved login ID is also synced to a server.
 */
#region using

using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using MjWpfForms.ZipCode;
using System;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using DevExpress.Xpf.Editors;
using System.Collections.Generic;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using static Fenvonix.DbObject.TableBase;

#endregion using

namespace Fenvonix
{
    /// <summary>
    /// Callback type behind CallerHandler. DataSave calls it with the just-saved Code, the save
    /// mode and the biz side each time a record is saved in continuous-add mode, just before
    /// ContinueAddNew resets the form.
    /// </summary>
    public delegate void SaveCustomerWindowDelegate(string _code, SaveMode _saveMode, BizMode _bizMode);

    public partial class CustomersSaveWindow : Window
    {
        #region Constants, Events

        /// <summary>
        /// Applied to txtCode1 in InitControls, so a user-typed customer code can never exceed six
        /// characters.
        /// </summary>
        private const int CODE_MAX_LENGTH = 6;

        #endregion Constants, Events

        #region Variables, Properties

        /// <summary>
        /// Data access for the customer table. LoadDataTable fills m_dtTable, GetNewRow adds a
        /// blank row for new records, and InsertRow or UpdateRow writes row 0 back.
        /// </summary>
        private DbObject.CustomersTable m_dbObject;
        /// <summary>
        /// Holds the single record being edited. RefreshData, AssignData, IsValid, the save path
        /// and the image and password handlers all read or write Rows[0] directly, so the table
        /// must contain a row before any of them runs.
        /// </summary>
        private DataTable m_dtTable;

        /// <summary>
        /// Data access for contact people. For an existing customer, DataDelete deletes through it
        /// at once; for a new customer, DataSave inserts the in-memory rows after the customer row
        /// exists.
        /// </summary>
        private DbObject.CustomerContactTable m_dbObject2;
        /// <summary>
        /// Contact rows bound to dataGrid1 and replaced by RefreshSheet. While Code is "-1" these
        /// rows exist nowhere else, and DataSave inserts them with the new customer code.
        /// </summary>
        private DataTable m_dtTable2;

        /// <summary>
        /// Data access for cars. When the window is saved, rows that already carry a code are
        /// updated, rows without one are inserted, and queued codes are deleted.
        /// </summary>
        private DbObject.CustomerCarTable m_dbObjectCustomerCar;
        /// <summary>
        /// Car rows bound to dataGrid_car. The same table object is handed to
        /// CustomerCarSaveWindow, so that window's edits land directly in this table.
        /// </summary>
        private DataTable m_dtTableCar;
        /// <summary>
        /// Codes of already-saved cars removed from the grid. The list is created on the first such
        /// delete and sent to DeleteRow only when the window is saved.
        /// </summary>
        private List<int> m_deleteCarList;
        /// <summary>
        /// Set by any car add, edit or delete and cleared by RefreshCustomerCar. DataSave writes
        /// car rows only while this is true.
        /// </summary>
        private bool m_carChanged;

        /// <summary>
        /// 유저폼 수정 시 비교 데이터
        /// </summary>
        private DataTable m_dtCmb;
        /// <summary>
        /// Before/after display texts of the three finder boxes. MakefbItems builds the table and
        /// UpdatefbItems fills the After_data column.
        /// </summary>
        private DataTable m_dtFb;

        /// <summary>
        /// Per-user settings of this window: layout, the last right-hand tab, and the tax-invoice
        /// default checkbox.
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Grid layout settings keyed by m_cfgForm's ID, applied by InitSpread and saved in
        /// Window_Closing.
        /// </summary>
        private IConfigManager m_cfgGrid;
        /// <summary>
        /// Settings read under the CustomersManageUC name. They supply the default VAT type for
        /// every new record.
        /// </summary>
        private IConfigManager m_cfgForm2;

        /// <summary>
        /// ADDNEW or EDIT, fixed at construction. It decides whether code1 is written, which
        /// permission is checked, which validations run, and whether the row is inserted or
        /// updated.
        /// </summary>
        private SaveMode m_saveMode;
        /// <summary>
        /// When true, InitComboBox hides the item combo that does not match BizType.
        /// </summary>
        public bool m_isCalledFindWindow;
        /// <summary>
        /// Result of the last insert or update. Window_Closing skips the unsaved-contacts prompt
        /// once this is true.
        /// </summary>
        private bool isSuccess;

        /// <summary>
        /// Customer key as text, where "-1" means the record is not yet in the database. DbInsert
        /// replaces it with the generated code and ContinueAddNew sets it back to "-1".
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Office to preselect. Window_ContentRendered applies it only when it is greater than
        /// zero.
        /// </summary>
        public int Ocode { get; set; }
        /// <summary>
        /// 리스트 호출 시 입력값으로 자동채움
        /// </summary>
        public string AddNewDefaultText { private get; set; }

        /// <summary>
        /// Buy or sale side. It is first set by the caller and drives layout; AssignData later
        /// overwrites it by casting cmbBiztype.SelectedIndex to this enum.
        /// </summary>
        public BizMode BizType { get; set; }

        /// <summary>
        /// Name to prefill. When non-empty, InitControls writes it to both name and alias after
        /// RefreshData, so it wins over the stored value. DbInsert sets it to the saved name and
        /// ContinueAddNew clears it.
        /// </summary>
        public string comp_name { get; set; }

        /// <summary>
        /// Secondary code to prefill; it is written into txtCode2 after RefreshData when non-empty.
        /// </summary>
        public string code2 { get; set; }

        /// <summary>
        /// Shows the continue-save checkbox, but only in ADDNEW mode.
        /// </summary>
        public bool IsShowContinue { private get; set; }

        public SaveCustomerWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// Set by any contact add, edit or delete. It lets a save that fails validation still close
        /// with a true result, and it suppresses the not-modified message in IsValid.
        /// </summary>
        private bool m_isEditContact;
        /// <summary>
        /// Phone numbers 2 to 4. RefreshData fills them from telno2 to telno4 and AssignData writes
        /// them back.
        /// </summary>
        public class AddTelNo
        {
            public string telNo2 { get; set; }
            public string telNo3 { get; set; }
            public string telNo4 { get; set; }
        }
        /// <summary>
        /// Public instance that CustomersTelAddSaveWindow receives through its owner window; the
        /// values are persisted by AssignData.
        /// </summary>
        public AddTelNo addTelNo;

        /// <summary>
        /// Opening payable as loaded by RefreshData. IsValid compares it with the current box to
        /// block opening-balance edits while a carry-over month is set.
        /// </summary>
        private double m_fOldBaln_buy;
        /// <summary>
        /// Opening receivable as loaded, used by the same carry-over lock in IsValid.
        /// </summary>
        private double m_fOldBaln_sale;
        /// <summary>
        /// Opening points as loaded, used by the same carry-over lock in IsValid.
        /// </summary>
        private double m_fOldBaln_pt;

        /// <summary>
        /// Opening receivable read from txtBeginRecvbl in AssignData and stored in begin_recvbl.
        /// </summary>
        private decimal dBeginRecvbl;
        /// <summary>
        /// The row's begin_recvbl_old at load time. AssignData adds (new opening minus this) to the
        /// current receivable.
        /// </summary>
        private decimal dbegin_recvbl_old;

        /// <summary>
        /// Opening payable read from txtBeginArrear in AssignData and stored in begin_arrear.
        /// </summary>
        private decimal dBeginArrear;
        /// <summary>
        /// The row's begin_arrear_old at load. AssignData adds (new opening minus this) to the
        /// current payable, e.g. current 500 and opening changed from 0 to 200 gives 700.
        /// </summary>
        private decimal dbegin_arrear_old;

        // 이미지
        /// <summary>
        /// true : 인터넷에서 저장
        /// false : 내PC에 저장
        /// </summary>
        private bool m_bImageFtp = false;
        /// <summary>
        /// Root of the local image cache under the application base directory. Image files are
        /// looked up in a sub-folder named by the customer code.
        /// </summary>
        private string m_sLocalFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\" + "이미지파일(거래처)";  // 내컴퓨터
        /// <summary>
        /// Three slots for pic1, pic2 and pic3. ImageDownYn puts the stored name in a slot when
        /// that image must be downloaded and "" otherwise; ImageDownload passes all three.
        /// </summary>
        private string[] m_DownFileName = new string[3];
        /// <summary>
        /// Progress dialog created by ImageDownload, whose text names the first file and how many
        /// others follow.
        /// </summary>
        private WaitDialog m_Wait;

        /// <summary>
        /// FindBox를 통한 신규 등록 - 저장 후 입력커서 이동
        /// </summary>
        public bool IsSetMemoFocus = false;

        /// <summary>
        /// Set after Window_Loaded finishes, whether or not InitControls succeeded.
        /// </summary>
        private bool isCreated = false;

        //필드명을 통한 포커스 세팅
        public string FirstFocusFieldName { private get; set; }
        #endregion Variables

        private int mGetOcode = 1;
        /// <summary>
        /// True when the login ID in the box either was loaded with the record or passed
        /// btnCheckId. IsValid refuses a new or changed ID while this is false.
        /// </summary>
        private bool m_isAccountCheck = false;
        /// <summary>
        /// The ID that last passed the duplicate check or was loaded. Typing any other text into
        /// the ID box clears m_isAccountCheck.
        /// </summary>
        private string m_lastID = "";
        private string m_lastPwd = "";

        /// <summary>
        /// Up to four extra e-mail addresses with notes for the main tax-invoice contact, mapped to
        /// the tax_charge_main_add_* columns; emailBase maps to tax_charge_main_base.
        /// </summary>
        public class AddEmail1
        {
            public string email1 { get; set; }
            public string email2 { get; set; }
            public string email3 { get; set; }
            public string email4 { get; set; }
            public int emailBase { get; set; }

            public string bigo1 { get; set; }
            public string bigo2 { get; set; }
            public string bigo3 { get; set; }
            public string bigo4 { get; set; }
        }
        /// <summary>
        /// RefreshData fills this from the row and AssignData writes it back.
        /// btnAddChargeEmail_Click passes this window to the e-mail editor with basetype 0 for this
        /// set.
        /// </summary>
        public AddEmail1 addEmail1;


        /// <summary>
        /// Same shape as AddEmail1, mapped to the tax_charge_sub_* columns of the second
        /// tax-invoice contact.
        /// </summary>
        public class AddEmail2
        {
            public string email1 { get; set; }
            public string email2 { get; set; }
            public string email3 { get; set; }
            public string email4 { get; set; }
            public int emailBase { get; set; }

            public string bigo1 { get; set; }
            public string bigo2 { get; set; }
            public string bigo3 { get; set; }
            public string bigo4 { get; set; }
        }
        /// <summary>
        /// Filled by RefreshData and saved by AssignData; the e-mail editor opened with basetype 1
        /// targets this set.
        /// </summary>
        public AddEmail2 addEmail2;

        // 고객 미수금/미불금 -> 사업장 미수금/미불금 관리용
        private DataTable m_officeXCustomerBeginBalanceTable;
        /// <summary>
        /// Per-office current balances rebuilt by AssignData. After the customer row is saved,
        /// DataSave stamps each row with the customer code and writes it.
        /// </summary>
        private DataTable m_officeXCustomerCurrentBalanceTable;

        /// <summary>
        /// One row per visible office with the balances as loaded plus *_old copies. AssignData
        /// uses these rows to build the begin and current tables.
        /// </summary>
        private DataTable m_officeXCustomerOldBalanceTable;

        #region Constructors

        /// <summary>
        /// Only creates data objects and reads settings; nothing is loaded until Window_Loaded. A
        /// caller can therefore still set Code, Ocode, comp_name and the other properties after
        /// construction.
        /// </summary>
        public CustomersSaveWindow(BizMode _bizMode, SaveMode _saveMode = SaveMode.ADDNEW, bool _isCalledFindWindow = false)
        {
            InitializeComponent();

            m_saveMode = _saveMode;
            m_isCalledFindWindow = _isCalledFindWindow;

            m_dbObject = new DbObject.CustomersTable(GVar.Db, _bizMode);
            BizType = _bizMode;

            // 사업자등록번호에 대한 VaildCheck를 마지막에 가지않도록 설정
            m_dbObject.SkipValidations = new string[] { "comp_sn" };

            m_dbObject2 = new DbObject.CustomerContactTable(GVar.Db);

            m_dbObjectCustomerCar = new DbObject.CustomerCarTable(GVar.Db);

            // Loads this window's user config before the grid config, which is keyed by its ID.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // "-1" is the new-record marker that DataAdd, DataEdit and DataDelete test. To edit an
            // existing customer, the caller sets Code after construction.
            Code = "-1";
            m_isEditContact = false;

            addTelNo = new AddTelNo();

            // Looks up the CustomersManageUC type so its name can serve as the config key; the
            // default VAT setting is read under it.
            System.Type t = System.Type.GetType("Fenvonix.CustomersManageUC");   //전체공개형에서는 한가지 키 공유
            m_cfgForm2 = GMod.GetUserConfig(t.Name, 1);

            // 화면이면서 웹공유이면 웹이미지, 그렇지 않으면 로컬이미지
            m_bImageFtp = false;
            // bool.Parse throws FormatException unless the stored text is True or False (any
            // case). The default "False" keeps images local.
            m_bImageFtp = bool.Parse(GVar.ConfigDB.GetValue("거래처이미지웹공유", "False"));

            addEmail1 = new AddEmail1();
            addEmail2 = new AddEmail2();

        }

        #endregion Constructors

        #region MyEvents


        /// <summary>
        /// Prefills the phone box. RefreshData rewrites txtTelno from the row, so a value set
        /// before the window loads is replaced.
        /// </summary>
        public void SetTelNo(string sTelNo)
        {
            txtTelno.Text = sTelNo;
        }

        /// <summary>
        /// 윈도우 Load시 발생
        /// InitControls()
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // InitControls is awaited because it can wait on a server sync. Any loading step
            // returning false closes the window.
            if (await InitControls() == false)
            {
                Close();
            }

            isCreated = true;
        }

        /// <summary>
        /// 윈도우 Content가 모두 렌더링 됨을 확인 - ADDNEW 권한 체크
        /// 수정은 Left Tree에서 권한 체크완료
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Repeats the permission check once content is shown: the input right for a new
            // record, the edit right otherwise. A failed check closes the window.
            switch (m_saveMode)
            {
                // 윈도우를 호출하는 화면의 권한 체크
                case SaveMode.ADDNEW:
                    if (GVar.Auth.CheckAuth("CustomersManageUC", DbObject.AuthorityType.INPUT, false, true, true) == false) Close();
                    break;
                default:
                    if (GVar.Auth.CheckAuth("CustomersManageUC", DbObject.AuthorityType.EDIT, false, true, true) == false) Close();
                    break;
            }

            // A positive Ocode from the caller selects that office in the combo.
            if (Ocode > 0)
                cmbOcode.SelectedValue = Ocode;
        }

        /// <summary>
        /// 윈도우가 Close될 때 발생(Close되기 전)
        /// 화면 상태 및 사이즈 등 저장
        /// Config파일 쓰기
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 정상 저장되면 AssignData를 하지 않아 DialogResult가 없음. 
            // MsgBox를 안 뛰우려고 먼저 체크한 다음에 AssignData를 호출
            if (this.DialogResult != true)
            {
                // 수정 화면에서 변경된 내용이 있는지 체크
                if (AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    // AssignData first pushes every control into row 0. Only if the row then
                    // reports Modified is the user asked; answering No cancels the close. After a
                    // successful save, DialogResult is true and this whole check is skipped.
                    if (MsgBox.ShowYesNo(this,
                        "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            // 신규등록화면에서 저장되지 않은 자료가 남아 있는지 체크
            if (isSuccess == false && m_saveMode == SaveMode.ADDNEW && m_dtTable2 != null && m_dtTable2.Rows.Count > 0)
            {
                // A new customer that was never inserted but already has contact rows in memory
                // would lose them. This asks separately; after a successful insert isSuccess is
                // true and no prompt appears.
                if (MsgBox.ShowYesNo(this,
                    "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // Window state and grid layout are saved only when closing actually proceeds.
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        /// <summary>
        /// 전체 컨트롤 단축키 지정
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves only with no modifier held. Ctrl+H toggles the hidden flag. Pressing left
            // Ctrl appends "(H)" to the hidden checkbox label as a hint, and Window_PreviewKeyUp
            // restores the label.
            switch (e.Key)
            {
                case Key.F2:
                    // Control, Shift, Alt가 하나라도 눌려 있으면 무시
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;

                    // PerformClick goes through btnSave_Click, so F2 follows the same DataSave
                    // path as a mouse click.
                    ControlsUtil.PerformClick(btnSave);
                    e.Handled = true;
                    break;
                case Key.H:
                    // Only the left Ctrl key enables the shortcut; right Ctrl with H does nothing.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) != true) break;

                    chkHidden.IsChecked = !chkHidden.IsChecked;
                    e.Handled = true;
                    break;
                case Key.LeftCtrl:
                    // The Contains test keeps repeated key-down events, while Ctrl is held, from
                    // appending "(H)" more than once.
                    if (!(chkHidden.Content).ToString().Contains("(H)"))
                        chkHidden.Content += "(H)";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// CtrlH단축키를 잘못 눌렀을 경우 원복
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl)
            {
                // Resets to a fixed label text instead of removing "(H)", so any other text on
                // chkHidden is replaced too.
                if ((chkHidden.Content).ToString().Contains("(H)"))
                    chkHidden.Content = "관리안함(숨김)";
            }
        }

        /// <summary>
        /// 코드 영역 자동 확인 버튼
        /// </summary>
        private void chkCode1Auto_Click(object sender, RoutedEventArgs e)
        {
            // Checked means the code is generated: the box turns read-only and is emptied.
            // AssignData then stores DBNull in code1 and IsValid skips the empty-code check.
            txtCode1.IsReadOnly = chkCode1Auto.IsChecked.Value;
            if (txtCode1.IsReadOnly == true)
            {
                txtCode1.Text = string.Empty;
            }
        }

        /// <summary>
        /// 거래처명이 수정되면 별칭에 Default로 넣어줌
        /// </summary>
        private void txtCompName_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Runs only when the name text was changed.
            if (txtCompName.IsModified == true)
            {
                if (m_saveMode == SaveMode.ADDNEW)
                {
                    // For a new record the alias always follows the name. For example, renaming
                    // overwrites an alias typed earlier.
                    txtCompAlias.Text = ElvevanFunc.GetCompNameAlias(txtCompName.Text);
                }
                else
                {
                    // In edit mode an empty alias is derived from the name.
                    if (string.IsNullOrEmpty(txtCompAlias.Text) == true)
                    {
                        txtCompAlias.Text = ElvevanFunc.GetCompNameAlias(txtCompName.Text);
                    }
                    else
                    {
                        // Otherwise the alias box is set back to the stored comp_alias, dropping
                        // alias edits that have not been saved.
                        txtCompAlias.Text = m_dtTable.Rows[0]["comp_alias"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 거래구분에 따라 화면이 변경됨. 매출/매입에 대한 
        /// </summary>
        private void cmbBiztype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the buy side and 1 the sale side, the same order AssignData relies on
            // when it casts SelectedIndex to BizMode. The buy side hides the points tab; if that
            // tab was selected, the first tab is selected so no hidden tab stays active.
            switch (cmbBiztype.SelectedIndex)
            {
                case 0:
                    ControlsUtil.SetDocumentPanelBackground(basePnl, BizMode.BUY, true);
                    GrpBuy.Visibility = Visibility.Visible;
                    GrpSale.Visibility = Visibility.Hidden;
                    tbPoint.Visibility = Visibility.Collapsed;
                    if (tbPoint.IsSelected)
                        TbaControl1.SelectedIndex = 0;
                    break;

                case 1:
                    ControlsUtil.SetDocumentPanelBackground(basePnl, BizMode.SALE, true);
                    GrpBuy.Visibility = Visibility.Collapsed;
                    GrpSale.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 담당자 콤보박스에서 선택된 담당자에에 매칭되는 사무소만 부서 콤보박스에 표시되도록 함
        /// </summary>
        private void cmbOcode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection during loading has no removed items, so the finder parameters
            // built in InitControls are kept.
            if (e.RemovedItems.Count == 0)
                return;

            // Rebuilds the employee finder filter for the newly chosen office. The cast expects
            // SelectedValue to be an int.
            var param = new EmployeesFindWindow.Params("");
            param.Ocode = (int)cmbOcode.SelectedValue;
            fbCharge.Parms = param;
        }

        /// <summary>
        /// 엔터 키 입력 시 우편번호 찾아줌
        /// </summary>
        private void txtZipcode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter searches only when the zip code box holds changed, non-empty text. Otherwise
            // Enter moves focus like the other fields.
            if (e.Key == Key.Return && txtZipcode.Text != string.Empty && txtZipcode.IsModified == true)
            {
                // The finder writes the zip code and main address and leaves the detail box for
                // the user.
                ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);   // 우편번호 찾기
                e.Handled = true;
            }
            else if (ControlsUtil.MyMoveFocus(sender, e))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 우편번호 돋보기 버튼 클릭
        /// </summary>
        private void btnZipcode_Click(object sender, RoutedEventArgs e)
        {
            // 우편번호
            ZipCodeFinder.ShowDialog(txtZipcode, txtAddrM, txtAddrD);
        }

        /// <summary>
        /// 결제예정일 LostFocus 일때 
        /// </summary>
        private void txtSettlementDay_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Accepts 0 to 31 inclusive. Outside that range the value becomes 0, focus and
            // selection stay in the box, and marking the event handled keeps focus from moving.
            if ((txtSettlementDay.Value < 0) || (txtSettlementDay.Value > 31))
            {
                MsgBox.ShowInformation("결제 예정일은 0~31일 사이로 입력해주십시오.", "");
                txtSettlementDay.Text = "0";
                txtSettlementDay.Focus();

                txtSettlementDay.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 엔터키 입력 했을 때 방향키처럼 이동한다
        ///  ㄴ 비밀번호 확인창
        /// </summary>
        private void txtLoginPasswdConfirm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ControlsUtil.MyMoveFocus(sender, e))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 기본 및 각 상세정보 저장
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Every save path, including F2, ends up in DataSave.
            DataSave();
        }

        #region 직원정보 제어

        /// <summary>
        /// 추가
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }

        /// <summary>
        /// 수정
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            DataEdit();
        }

        /// <summary>
        /// 삭제
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            DataDelete();
        }

        /// <summary>
        /// 엔터키 입력시 수정화면 열기
        /// </summary>
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the contact grid opens the focused contact through the edit button's path.
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnEdit);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 더블클릭시 수정화면 열기
        /// </summary>
        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only the left button opens the editor; other buttons are ignored.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            ControlsUtil.PerformClick(btnEdit);
        }

        #endregion 직원정보 제어

        /// <summary>
        /// 거래처 분류(전체) + 버튼
        /// </summary>
        private void btnCustCateAdd_Click(object sender, RoutedEventArgs e)
        {
            // The three category buttons differ only in level and combo. When the dialog returns
            // true, the combo is refilled and its previous selection is passed back so it stays
            // selected.
            var wnd = new CustomerCategoryManageWindow(CUSTCATETYPE_ORDER.FIRST);
            wnd.Owner = this;
            wnd.m_cmbCateEnable = false;

            if (wnd.ShowDialog() == true)
            {
                // cmbCateCode 콤보박스 리로딩
                FillComboBoxUtil.Fill(cmbCustCateCode, DbObject.CustomerCategoryTable.GetFillComboBoxData("customer_category"), FillComboBoxUtil.TopItemType.NONE, cmbCustCateCode.SelectedValue);
            }
        }

        /// <summary>
        /// 거래처 분류(전체) + 버튼
        /// </summary>
        private void btnCustCate2Add_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new CustomerCategoryManageWindow(CUSTCATETYPE_ORDER.SECOND);
            wnd.Owner = this;
            wnd.m_cmbCateEnable = false;

            if (wnd.ShowDialog() == true)
            {
                // cmbCateCode 콤보박스 리로딩
                FillComboBoxUtil.Fill(cmbCustCate2Code, DbObject.CustomerCategoryTable.GetFillComboBoxData("customer_category2"), FillComboBoxUtil.TopItemType.NONE, cmbCustCate2Code.SelectedValue);
            }
        }

        /// <summary>
        /// 거래처 분류(전체) + 버튼
        /// </summary>
        private void btnCustCate3Add_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new CustomerCategoryManageWindow(CUSTCATETYPE_ORDER.THIRD);
            wnd.Owner = this;
            wnd.m_cmbCateEnable = false;

            if (wnd.ShowDialog() == true)
            {
                // cmbCateCode 콤보박스 리로딩
                FillComboBoxUtil.Fill(cmbCustCate3Code, DbObject.CustomerCategoryTable.GetFillComboBoxData("customer_category3"), FillComboBoxUtil.TopItemType.NONE, cmbCustCate3Code.SelectedValue);
            }
        }

        /// <summary>
        /// 거래처 분류 버튼 클릭시 설명창
        /// </summary>
        private void btnCustCateCode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("거래처를 사용자가 원하는 분류로 구분하여 관리 가능합니다.\n\n" +
                               "분류별로 구분하면 분류별로 매입/정비 조회가 가능합니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 정비잔액(미수금) 버튼
        /// </summary>
        private void btnBeginRecvbl_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("전산관리 시작 시점에서 현재 거래처에 정비잔액(미수금)이 있으면 입력합니다.\n\n" +
                                   "입력된 잔액을 가지고 미수금 전산관리를 시작합니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 판매할인율 버튼
        /// </summary>
        private void btnSaleDcrate_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("정비할인율을 지정하면 정비등록 시 판매가에서 할인율만큼 할인이 적용됩니다.\n\n" +
                                   "할인된 금액은 전표화면에 표시되어 나타납니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 판매금액버튼 -> 한도금액
        /// </summary>
        private void btnLimitAmt_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(
                "『한도금액』이란?\n\n" +
                "미수금 또는 미불금의 최대 허용 금액을 지정하여,\n" +
                "초과시 알림과 동시에 전표작성을 할 수 없도록 하는 기능입니다.\n\n" +
                "단, 『거래중지』로 설정된 거래처는 금액과 상관없이 무조건 중지됩니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 『미수금 인쇄』란?
        /// </summary>
        private void btnPrintRecvbl_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(
                "『미수금 인쇄』란?\n\n" +
                "거래명세표 발행시 미수금란에 금액인쇄 여부를 설정합니다.\n\n" +
                "1. 기본설정: 인쇄시 옵션창에서 설정한 대로 적용합니다.\n" +
                "2. 항상인쇄: 인쇄시 옵션창의 설정과 상관없이 무조건 인쇄합니다.\n" +
                "3. 항상공란: 인쇄시 옵션창의 설정과 상관없이 무조건 인쇄하지 않고 비워둡니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 결제예정일 버튼클릭
        /// </summary>
        private void btnSettlementDay_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("미수조회시 결제일자를 확인 할 수 있습니다.", GMod.GetApplicationProductName());

        }

        /// <summary>
        /// 미불금 버튼
        /// </summary>
        private void btnBeginArrear_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("전산관리 시작 시점에서 현재 거래처에 매입잔액(미불금)이 있으면 입력합니다.\n\n" +
                                   "입력된 잔액을 가지고 미불금 전산관리를 시작합니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 매입할인율 버튼
        /// </summary>
        private void btnBuyDcrate_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("매입할인율을 지정하면 매입등록 시 매입가에서 할인율만큼 할인이 적용됩니다.\n\n" +
                                   "할인된 금액은 전표화면에 표시되어 나타납니다.", GMod.GetApplicationProductName());
        }

        #endregion MyEvents

        #region MyMethods

        /// <summary>
        /// 컨트롤 초기화 작업
        /// </summary>
        private async System.Threading.Tasks.Task<bool> InitControls()
        {
            // WindowLoadedCommon restores window settings. A false result stops loading, which
            // makes Window_Loaded close the window.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false) return false;

            // Maximum length of the secondary code comes from the database config.
            txtCode2.MaxLength = GVar.ConfigDB.g_iCCode2MAXLength;

            // 지정된 경우 매출처, 매입처인 경우에 따라 조회하여 최신으로 동기화
            if (BizType == BizMode.SALE && m_saveMode == SaveMode.EDIT)
            {
                // For an existing sale customer, a sync is sent with only the code and "1". It is
                // awaited before the row is read below.
                CustomerCheckServer serverCheck = new CustomerCheckServer();
                await serverCheck.SyncData(Code, "", "", "1", "");
            }
            // 결제/정산종류
            FillComboBoxUtil.Fill(cmbDealType, DbObject.RecvPayTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.UNKNOWN, null);

            // DataTable을 가져와 폼에 꽂기
            if (m_dbObject.LoadDataTable(out m_dtTable, Code) == false)
                return false;
            // Contacts are loaded with "-1" here; RefreshSheet later replaces this table with rows
            // selected by Code.
            if (m_dbObject2.LoadDataTable(out m_dtTable2, Code, "-1") == false)
                return false;

            // 잔액 표기 설정
            txtBeginArrear.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            // All four balance boxes show the configured number of decimal places.
            txtCurArrear.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            txtBeginRecvbl.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            txtCurRecvbl.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;

            // 코드는 항상 4자리, 최대6자리
            txtCode1.MaxLength = CODE_MAX_LENGTH;

            // Combos must be filled before RefreshData assigns SelectedValue on them.
            InitComboBox();
            InitSpread();
                        
            // Restores the last right-hand tab. int.Parse throws if the stored value is not a
            // number.
            TbaControl1.SelectedIndex = int.Parse(m_cfgForm.GetValue("거래처등록_우측탭", "0"));
            chkTaxBasicSet.IsChecked = bool.Parse(m_cfgForm.GetValue("거래처_기본정로전자계산서정보등록", false.ToString()));
            switch (BizType)
            {
                case BizMode.BUY:
                    Title = "매입처";
                    break;
                case BizMode.SALE:
                    Title = "고객";
                    break;
                default:
                    break;
            }

            // 모드 정보가 들어올 경우. 정보 불러오기로 신규 등록 화면 꾸미기
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    Title += "- 『신규등록』";
                    // GetNewRow adds the blank row. After the defaults are set, AcceptChanges
                    // makes them the unchanged baseline, so Window_Closing does not treat an
                    // untouched new form as modified.
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dtTable.Rows[0]["biztype"] = (int)BizType;
                    m_dtTable.Rows[0]["charge_name"] = "(미지정)";

                    // Text passed from a list search becomes both name and alias of the new
                    // record.
                    if (string.IsNullOrEmpty(AddNewDefaultText) == false)
                    {
                        m_dtTable.Rows[0]["comp_name"] = AddNewDefaultText;
                        m_dtTable.Rows[0]["comp_alias"] = AddNewDefaultText;
                    }

                    // Default VAT type for new records comes from the shared setting; "1" is used
                    // when it is unset.
                    m_dtTable.Rows[0]["vattype"] = int.Parse(m_cfgForm2.GetValue("거래처관리설정_VAT구분", "1").ToString());
                    m_dtTable.Rows[0].AcceptChanges();

                    break;

                case SaveMode.EDIT:
                    Title += "- 『수정』";
                    // Hidden in edit mode because AssignData writes code1 only for new records.
                    chkCode1Auto.Visibility = Visibility.Collapsed;
                    // When this database setting is "1", the VAT type of existing records cannot
                    // be changed.
                    if(GVar.ConfigDB.GetValue("부가세구분고정","0").ToString() == "1")
                    {
                        cmbVattype.IsEnabled = false;
                    }                    
                    break;
            }

            // 전체공개형 체크버튼 처리
            if (GVar.ConfigDB.AddonCustShare)
                chkCustShare.Visibility = Visibility.Visible;
            else
            {
                // Without the share add-on the flag is forced off and hidden, so AssignData always
                // saves false.
                chkCustShare.IsChecked = false;
                chkCustShare.Visibility = Visibility.Collapsed;
            }


            // The bank list gets a manual top item at index 0; AssignData saves "" for that index.
            FillComboBoxUtil.Fill(cmbCustBankCode, DbObject.BankTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.MANUAL, null);

            // The continue-save option exists only for new records and only when the caller allows
            // it.
            if (m_saveMode == SaveMode.ADDNEW && IsShowContinue) chkContinueSave.Visibility = Visibility.Visible;
            else chkContinueSave.Visibility = Visibility.Collapsed;

            switch (BizType)
            {
                // The buy side shows business registration, tax invoice, bank book and contact
                // fields. The sale side shows the customer office, login, car and points parts.
                // Both select the customer-info tab.
                case BizMode.BUY:
                    lbCompName.Content = "상호명";
                    lbCompAlias.Content = "약칭";
                    dpCustOffice.Visibility = Visibility.Collapsed;
                    tiOfficeInfo.Header = "사업자 등록 정보";
                    dpCeoName.Visibility = Visibility.Visible;
                    dpOpendate.Visibility = Visibility.Visible;
                    dpBizStatus.Visibility = Visibility.Visible;
                    dpCompSn.Visibility = Visibility.Visible;
                    dpBizItem.Visibility = Visibility.Visible;
                    dpSubCompSn.Visibility = Visibility.Visible;
                    dpTaxtype.Visibility = Visibility.Visible;
                    chkTaxBasicSet.Visibility = Visibility.Visible;
                    tiCustomerBankbook.Visibility = Visibility.Visible;
                    tiCustomerContact.Visibility = Visibility.Visible;
                    tiCustomerInfo.Visibility = Visibility.Visible;
                    gbTaxMain.Visibility = Visibility.Visible;
                    gbTaxSub.Visibility = Visibility.Visible;
                    gbCusLogin.Visibility = Visibility.Collapsed;
                    tiCustomerCar.Visibility = Visibility.Collapsed;
                    tiCustomerInfo.IsSelected = true;
                    tbPoint.Visibility = Visibility.Collapsed;
                    break;

                case BizMode.SALE:
                    lbCompName.Content = "고객명";
                    lbCompAlias.Content = "별칭";
                    dpCustOffice.Visibility = Visibility.Visible;
                    tiOfficeInfo.Header = "고객정보";
                    dpCeoName.Visibility = Visibility.Collapsed;
                    dpOpendate.Visibility = Visibility.Collapsed;
                    dpBizStatus.Visibility = Visibility.Collapsed;
                    dpCompSn.Visibility = Visibility.Collapsed;
                    dpBizItem.Visibility = Visibility.Collapsed;
                    dpSubCompSn.Visibility = Visibility.Collapsed;
                    dpTaxtype.Visibility = Visibility.Collapsed;
                    chkTaxBasicSet.Visibility = Visibility.Collapsed;
                    tiCustomerBankbook.Visibility = Visibility.Collapsed;
                    tiCustomerContact.Visibility = Visibility.Collapsed;
                    tiCustomerInfo.Visibility = Visibility.Visible;
                    gbTaxMain.Visibility = Visibility.Collapsed;
                    gbTaxSub.Visibility = Visibility.Collapsed;
                    gbCusLogin.Visibility = Visibility.Visible;
                    tiCustomerCar.Visibility = Visibility.Visible;
                    tiCustomerInfo.IsSelected = true;
                    tbPoint.Visibility = Visibility.Visible;
                    break;
            }

            // RefreshData needs the filled combos and the loaded row; a false result aborts
            // loading and closes the window.
            if (RefreshData() == false)
                return false;

            // Replaces the contact table with rows for Code; the car table is reloaded next and
            // the car-changed flag cleared.
            RefreshSheet();
            // 고객차량 탭을 편집했을수도 있으니 초기화
            RefreshCustomerCar();


            // Builds the employee finder filter from the office RefreshData just selected; with no
            // office selected, no office filter is set.
            var param = new EmployeesFindWindow.Params("");
            if (cmbOcode.SelectedValue != null)
                param.Ocode = (int)cmbOcode.SelectedValue;
            fbCharge.Parms = param;

            // Local tab navigation lets Tab keep moving through the parts inside each e-mail
            // control.
            compEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local); //TAB 이동간에 계속 이동
            taxBillChargeEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local); //TAB 이동간에 계속 이동
            taxBillChargeEmail2.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local); //TAB 이동간에 계속 이동

            // Caller-supplied name and code are applied after RefreshData, so they override stored
            // values.
            if ((comp_name != null) && (comp_name != string.Empty))
            {
                txtCompAlias.Text = comp_name;
                txtCompName.Text = comp_name;
            }
            if ((code2 != null) && (code2 != string.Empty))
            {
                txtCode2.Text = code2;
            }

            // 화면열 때 포커스는 내거래처 이름
            if (IsSetMemoFocus == true)
            {
                // With IsSetMemoFocus, the third basic tab opens with the memo focused; the flag
                // is cleared so this happens only once.
                Tab_Basic.SelectedIndex = 2;
                txtMemo.Focus();
                IsSetMemoFocus = false;
            }
            else
            {
                var boolSetFocus = false;

                if (!string.IsNullOrWhiteSpace(FirstFocusFieldName))
                {
                    // Looks up the control bound to the named field. If it is missing or not
                    // focusable, focus falls back to the company name.
                    var control = ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                    if (control != null && control.Focusable)
                    {
                        control.Focus();
                        boolSetFocus = true;
                    }
                }

                if (boolSetFocus == false)
                {
                    txtCompName.Focus();
                }
            }

            // Users without the balance-edit right cannot change the opening receivable or
            // payable; opening points stay editable.
            if (GVar.Auth.CustomerEditBalance == false)
            {
                txtBeginRecvbl.IsEnabled = false;
                txtBeginArrear.IsEnabled = false;
            }
            else
            {
                txtBeginRecvbl.IsEnabled = true;
                txtBeginArrear.IsEnabled = true;
            }

            //사업자번호 입력길이 (기본 14자)
            if (GVar.ConfigDB.OptOverCompSn == false)
            {
                // By default the business number is limited to 14 characters; with the
                // longer-number option, 20.
                txtCompSn.MaxLength = 14;
                txtCompSn.IsOverCompSn = false;
            }
            else
            {
                txtCompSn.MaxLength = 20;
                txtCompSn.IsOverCompSn = true;
            }

            //세금계산서 거래처 기본 설정-사용안함
            ChkAutocostoffsetYn.Visibility = Visibility.Collapsed;

            #region 사업장 별 미수금/미불금 관리 + UI 제어 (ADDON_OFFICE_CUSTOMER_BALANCE_MANAGE)
            // Office balances load last, for the Code currently set.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true)
            {
                LoadOfficeXCustomerBalance();
            }
            #endregion
            
            return true;
        }

        /// <summary>
        /// 콤보박스 초기화
        /// </summary>
        private void InitComboBox()
        {
            // From a find window, only the item combo matching the biz side stays visible. Any
            // other mode shows both.
            if (m_isCalledFindWindow == true)
            {
                if (BizType.Equals(BizMode.BUY))
                    cmbItemSale.Visibility = Visibility.Collapsed;
                else if (BizType.Equals(BizMode.SALE))
                    cmbItemBuy.Visibility = Visibility.Collapsed;
                else
                {
                    cmbItemSale.Visibility = Visibility.Visible;
                    cmbItemBuy.Visibility = Visibility.Visible;
                }
            }
            // The three category combos are filled without a top item.
            FillComboBoxUtil.Fill(cmbCustCateCode, DbObject.CustomerCategoryTable.GetFillComboBoxData("customer_category"), FillComboBoxUtil.TopItemType.NONE);
            FillComboBoxUtil.Fill(cmbCustCate2Code, DbObject.CustomerCategoryTable.GetFillComboBoxData("customer_category2"), FillComboBoxUtil.TopItemType.NONE);
            FillComboBoxUtil.Fill(cmbCustCate3Code, DbObject.CustomerCategoryTable.GetFillComboBoxData("customer_category3"), FillComboBoxUtil.TopItemType.NONE);
            
            // The second argument, 1 or 0, follows the head-office add-on flag.
            if(GVar.ConfigDB.AddonOfficesDirector)
            {
                // 본사 BOOLEN값 1인 지점까지
                FillComboBoxUtil.Fill(cmbOcode, DbObject.OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.NONE, null);
            }
            else
            {
                // 본사 BOOLEN값 0인 지점까지
                FillComboBoxUtil.Fill(cmbOcode, DbObject.OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.NONE, null);
            }
            

            // 관리자가 아니면 사무소 선택 비활성화
            if (GVar.LoginUser.IsAdmin == false)
                cmbOcode.IsEnabled = false;
        }

        /// <summary>
        /// 스프레드 초기화 작업
        /// </summary>
        private void InitSpread()
        {
            // Applies the saved grid layout and style to the contact grid.
            dataGrid1.SetMjStyle(m_cfgGrid, this);
        }

        /// <summary>
        /// 파라메터로 넘어온 데이타를 화면에 표시
        /// </summary>
        private bool RefreshData()
        {
            // Fills every control from row 0 inside one try. The first failure reports the
            // exception and returns false, leaving later controls unfilled. Examples are int.Parse
            // on a non-numeric biztype or a direct bool cast of a DBNull.
            try
            {
                var row = m_dtTable.Rows[0];

                txtCode1.Text = row["code1"].ToString();
                txtCode2.Text = row["code2"].ToString();
                txtCompName.Text = row["comp_name"].ToString();
                txtCompAlias.Text = row["comp_alias"].ToString();
                // The combo index is the stored biztype integer, matching the BizMode values.
                cmbBiztype.SelectedIndex = int.Parse(row["biztype"].ToString());

                cmbOcode.SelectedValue = row["ocode"];
                if (BizType == BizMode.SALE)
                {
                    // Only the sale side fills the customer-office finder.
                    fbCustOffice.SetTextCode(row["cust_ocode"].ToString(), row["cust_office_comp_name"].ToString());
                }
                fbCharge.SetTextCode(row["charge_code"].ToString(), row["charge_name"].ToString());

                cmbCustCateCode.SelectedValue = row["cust_cate_code"];
                cmbCustCate2Code.SelectedValue = row["cust_cate2_code"];
                cmbCustCate3Code.SelectedValue = row["cust_cate3_code"];

                txtCeoName.Text = row["ceo_name"].ToString();
                dtpOpendate.EditValue = GMod.ConvertToDateTime(row["opendate"]);
                txtBizItem.Text = row["biz_item"].ToString();
                txtCompSn.Text = row["comp_sn"].ToString();
                txtBizStatus.Text = row["biz_status"].ToString();
                txtSubCompSn.Text = row["sub_comp_sn"].ToString();
                txtZipcode.Text = row["zipcode"].ToString();
                txtAddrM.Text = row["addr_m"].ToString();
                txtAddrD.Text = row["addr_d"].ToString();
                txtTelno.Text = row["telno"].ToString();
                txtHpno.Text = row["hpno"].ToString();
                txtFaxno.Text = row["faxno"].ToString();
                compEmail.address = row["email"].ToString();
                txtRemarks.Text = row["remarks"].ToString();
                txtMemo.Text = row["memo"].ToString();
                // Direct casts need real boolean values; DBNull here throws InvalidCastException.
                chkHidden.IsChecked = (bool)row["hidden"];

                cmbVattype.SelectedIndex = int.Parse(row["vattype"].ToString());
                ChkTradestopYn.IsChecked = (bool)row["tradestop_yn"];
                txtCustBankBook.Text = row["cust_bankbook"].ToString();

                txtBeginRecvbl.Text = row["begin_recvbl"].ToString();
                // The opening values read here are remembered for the carry-over lock in IsValid.
                m_fOldBaln_sale = GMod.ConvertToDouble(txtBeginRecvbl.Text);
                txtCurRecvbl.Text = row["cur_recvbl"].ToString();
                txtSaleDcrate.Text = row["sale_dcrate"].ToString();
                fbBankbook.SetTextCode(row["bankbook_code_sale"].ToString(), row["bankbook_name_sale"].ToString());

                // If the code dictionary has no name for the stored dealtype, the first item is
                // chosen. Otherwise the value is dealtype minus 1, mirroring the plus 1 in
                // AssignData; a stored 3 selects value 2.
                if (DbObject.CodeDictionaryTable.GetNameOrCode(GVar.Db
                    , 6, row["dealtype"].ToString()) == "")
                {
                    cmbDealType.SelectedIndex = 0;
                }
                else
                {
                    cmbDealType.SelectedValue = GMod.ConvertToInt(row["dealtype"].ToString()) - 1;
                }
                txtBeginArrear.Text = row["begin_arrear"].ToString();
                m_fOldBaln_buy = GMod.ConvertToDouble(txtBeginArrear.Text);
                txtCurArrear.Text = row["cur_arrear"].ToString();
                txtBuyDcrate.Text = row["buy_dcrate"].ToString();
                fbBankbook2.SetTextCode(row["bankbook_code_buy"].ToString(), row["bankbook_name_buy"].ToString());

                txtBeginPt.Text = row["begin_pt"].ToString();
                m_fOldBaln_pt = GMod.ConvertToDouble(txtBeginPt.Text);
                txtCurPt.Text = row["cur_pt"].ToString();

                txtTaxbillChargeName.Text = row["tax_charge_name"].ToString();
                txtTaxbillChargeHpno.Text = row["tax_charge_hpno"].ToString();
                taxBillChargeEmail.address = row["tax_charge_email"].ToString();
                txtTaxbillChargeName2.Text = row["tax_charge_name2"].ToString();
                txtTaxbillChargeHpno2.Text = row["tax_charge_hpno2"].ToString();
                taxBillChargeEmail2.address = row["tax_charge_email2"].ToString();
                txtCusLoginId.Text = row["cus_id"].ToString();

                // The *_old columns feed the current-balance adjustment in AssignData.
                dbegin_recvbl_old = GMod.ConvertToDecimal(row["begin_recvbl_old"].ToString());
                dbegin_arrear_old = GMod.ConvertToDecimal(row["begin_arrear_old"].ToString());

                // Audit information exists only for saved records.
                if (m_saveMode != SaveMode.ADDNEW)
                {
                    // 생성정보, 갱신정보 세팅
                    txtDataCreated.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                    txtDataCreatorName.Text = row["data_creator_name"].ToString();
                    txtDataCreator.Text = String.Format(" ({0})", row["data_creator"]);

                    txtDataUpdated.Text = String.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                    txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                    txtDataUpdater.Text = String.Format(" ({0})", row["data_updater"]);

                    #region 비밀번호 화면에 값이 나타나지 않게 하는 처리
                    // When the stored password check column is non-empty and differs from a fixed
                    // constant, masked placeholder boxes replace the empty password boxes. The
                    // GotFocus handlers swap them back.
                    if (row["chk_cus_passwd"].ToString() != null && row["chk_cus_passwd"].ToString() != "" && !row["chk_cus_passwd"].ToString().Equals("e3b2604c7e1c53bc5e0279492dab5b69c4db59497b87ad555968de9acb236f75"))
                    {
                        txtCustLoginPasswordView.Visibility = Visibility.Visible;
                        txtCusLoginPassword.Visibility = Visibility.Collapsed;
                        txtCusLoginPasswordConfirmView.Visibility = Visibility.Visible;
                        txtCusLoginPasswordConfirm.Visibility = Visibility.Collapsed;
                    }
                    #endregion
                }

                // An empty bank code leaves the combo unchanged.
                if (row["cust_bankcode"].ToString() != "")
                {
                    cmbCustBankCode.SelectedValue = row["cust_bankcode"].ToString();
                }
                txtCustAccountholder.Text = row["cust_accountholder"].ToString();
                txtCustBankRemarks.Text = row["cust_bank_remarks"].ToString();
                chkCustShare.IsChecked = (bool)row["custshare"];

                addTelNo.telNo2 = row["telno2"].ToString();
                addTelNo.telNo3 = row["telno3"].ToString();
                addTelNo.telNo4 = row["telno4"].ToString();

                // In web mode, images missing both at their resolved path and in the local cache
                // are downloaded first. ImageDownYn must run before ImageDownload because it fills
                // m_DownFileName.
                if (m_bImageFtp == true && ImageDownYn(row) == true)
                {
                    ImageDownload(row);
                }
                // Only pic1 and pic2 are shown. Each Tag keeps the stored value so AssignData
                // writes it back unchanged.
                Image_Fresh(img1, row["pic1"].ToString(), row["code"].ToString());
                Image_Fresh(img2, row["pic2"].ToString(), row["code"].ToString());
                cmbTaxptype.SelectedIndex = int.Parse(row["taxptype"].ToString());
                addEmail1.email1 = row["tax_charge_main_add_email1"].ToString();
                addEmail1.email2 = row["tax_charge_main_add_email2"].ToString();
                addEmail1.email3 = row["tax_charge_main_add_email3"].ToString();
                addEmail1.email4 = row["tax_charge_main_add_email4"].ToString();
                addEmail1.bigo1 = row["tax_charge_main_add_bigo1"].ToString();
                addEmail1.bigo2 = row["tax_charge_main_add_bigo2"].ToString();
                addEmail1.bigo3 = row["tax_charge_main_add_bigo3"].ToString();
                addEmail1.bigo4 = row["tax_charge_main_add_bigo4"].ToString();
                // Convert.ToInt32 throws on an empty string, which ends RefreshData with false.
                addEmail1.emailBase = Convert.ToInt32(row["tax_charge_main_base"].ToString());
                addEmail2.email1 = row["tax_charge_sub_add_email1"].ToString();
                addEmail2.email2 = row["tax_charge_sub_add_email2"].ToString();
                addEmail2.email3 = row["tax_charge_sub_add_email3"].ToString();
                addEmail2.email4 = row["tax_charge_sub_add_email4"].ToString();
                addEmail2.bigo1 = row["tax_charge_sub_add_bigo1"].ToString();
                addEmail2.bigo2 = row["tax_charge_sub_add_bigo2"].ToString();
                addEmail2.bigo3 = row["tax_charge_sub_add_bigo3"].ToString();
                addEmail2.bigo4 = row["tax_charge_sub_add_bigo4"].ToString();
                addEmail2.emailBase = Convert.ToInt32(row["tax_charge_sub_base"].ToString());
                // The loaded ID counts as already checked, so saving an unchanged ID needs no
                // duplicate check.
                m_isAccountCheck = true;
                m_lastID = txtCusLoginId.Text;
                m_lastPwd = txtCusLoginPassword.Password;

            }
            catch (Exception ex)
            {
                // 이미지 꽂는 작업을 과감하게 try catch로 처리함. 
                // 이미지 꽂기 작업에 대해 액션을 더 빼기 전까지 이렇게 하는 것이 좋다이 판단함.
                GMod.ExceptionCommon(ex, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a progress message and downloads the slots ImageDownYn marked.
        /// </summary>
        private void ImageDownload(DataRow _nRow)
        {
            string code = _nRow["code"].ToString();

            string downine = string.Empty;
            int filecount = -1;
            // filecount starts at -1, so it ends as the number of files after the first. Two names
            // give "[a.jpg]" plus a one-more suffix; one name gives "[a.jpg]" plus the plain
            // downloading text.
            for (int i = 0; i < m_DownFileName.Length; i++)
            {
                if (m_DownFileName[i] != "")
                {
                    if (downine == "")
                    {
                        // The text after the last '/' is the file name; "x/y/a.jpg" becomes
                        // "a.jpg".
                        downine = "[" + m_DownFileName[i].Substring(
                        m_DownFileName[i].LastIndexOf('/') + 1,
                        m_DownFileName[i].Length - m_DownFileName[i].LastIndexOf('/') - 1) + "]";
                    }
                    filecount++;
                }
            }
            if (filecount > 0)
            {
                downine += string.Format("외 {0} 건 다운로드 중...", filecount.ToString());
            }
            else
            {
                downine += "다운로드중...";
            }
            m_Wait = new WaitDialog(this, downine);

            // All three slots are passed; empty slots hold "".
            ModCustImage.Download(m_DownFileName, code);

        }

        /// <summary>
        /// An empty stored value leaves the image control and its Tag untouched.
        /// </summary>
        private void Image_Fresh(Image _img, string _data, string _code)
        {
            if (_data == string.Empty)
                return;

            if (m_bImageFtp == true)
            {
                Image_Fresh_Web(_img, _data, _code);
            }
            else
            {
                Image_Fresh_Local(_img, _data, _code);
            }
        }

        /// <summary>
        /// 이미지 불러오기
        /// </summary>
        /// <param name="_img">이미지 컨트롤</param>
        /// <param name="_data">데이터값</param>
        /// <param name="_code">거래처코드</param>
        private void Image_Fresh_Web(Image _img, string _data, string _code)
        {
            // Takes the text after the last '/'; with no '/', LastIndexOf returns -1 and the whole
            // value is used.
            string sFileName = _data.Substring(
                _data.LastIndexOf('/') + 1,
                _data.Length - _data.LastIndexOf('/') - 1);
            string sLocalFile = m_sLocalFilePath + "\\" + _code + "\\" + sFileName;

            // Tries the resolved image path first, then the cached copy under the customer's
            // folder.
            Uri uri = new Uri(DbObject.CustomersTable.GetImageUri(_data));
            if (System.IO.File.Exists(uri.LocalPath.ToString()))
            {
                BitmapImage mBitmap = new BitmapImage(uri);
                _img.Source = mBitmap;
                _img.Tag = _data;
            }

            else
            {
                // Tag always keeps the stored value, so it is saved back even when no file could
                // be shown.
                _img.Tag = _data;
                if (System.IO.File.Exists(sLocalFile))
                {
                    BitmapImage img = ModCustImage.BitmapFromUri(new Uri(sLocalFile));
                    _img.Source = img;
                    _img.Tag = _data;
                }
                else
                {
                    _img.Tag = _data;
                }
            }
        }

        /// <summary>
        /// Local mode checks only the resolved path; a missing file leaves the control blank but
        /// keeps the Tag.
        /// </summary>
        private void Image_Fresh_Local(Image _img, string _data, string _code)
        {
            Uri uri = new Uri(DbObject.CustomersTable.GetImageUri(_data));
            if (System.IO.File.Exists(uri.LocalPath.ToString()))
            {
                BitmapImage mBitmap = new BitmapImage(uri);
                _img.Source = mBitmap;
                _img.Tag = _data;
            }
            else
            {
                _img.Tag = _data;
            }
        }

        /// <summary>
        /// 이미지 다운로드(Ftp를 통해 Local팡 데려옴)을 하기 위한ㄴ 파일명이 있는지 찾아봄
        /// </summary>
        private bool ImageDownYn(DataRow _nRow)
        {
            // Becomes true when at least one slot needs downloading.
            bool rtn = false;
            string strFileName = "";
            string strDownFileName = null;


            string code = _nRow["code"].ToString();
            // pic1, pic2 and pic3 follow the same rule. An empty value, an existing resolved file,
            // or an existing cached copy leaves the slot "". Only when none exists does the slot
            // get the stored name.
            if (_nRow["pic1"].ToString() != "")
            {
                Uri uri = new Uri(DbObject.CustomersTable.GetImageUri(_nRow["pic1"].ToString()));
                if (File.Exists(uri.LocalPath.ToString()))
                {
                    m_DownFileName[0] = "";
                }
                else
                {
                    strDownFileName = _nRow["pic1"].ToString();
                    strFileName = strDownFileName.Substring(
                        strDownFileName.LastIndexOf('/') + 1,
                        strDownFileName.Length - strDownFileName.LastIndexOf('/') - 1);
                    if (File.Exists(m_sLocalFilePath + "\\" + code + "\\" + strFileName) == false)
                    {
                        m_DownFileName[0] = strDownFileName;
                        rtn = true;
                    }
                    else
                    {
                        m_DownFileName[0] = "";
                    }
                }
                
            }
            else
            {
                m_DownFileName[0] = "";
            }
            if (_nRow["pic2"].ToString() != "")
            {
                Uri uri = new Uri(DbObject.CustomersTable.GetImageUri(_nRow["pic2"].ToString()));
                if (File.Exists(uri.LocalPath.ToString()))
                {
                    m_DownFileName[1] = "";
                }
                else
                {
                    strDownFileName = _nRow["pic2"].ToString();
                    strFileName = strDownFileName.Substring(
                        strDownFileName.LastIndexOf('/') + 1,
                        strDownFileName.Length - strDownFileName.LastIndexOf('/') - 1);
                    if (File.Exists(m_sLocalFilePath + "\\" + code + "\\" + strFileName) == false)
                    {
                        m_DownFileName[1] = strDownFileName;
                        rtn = true;
                    }
                    else
                    {
                        m_DownFileName[1] = "";
                    }
                }
                
            }
            else
            {
                m_DownFileName[1] = "";
            }
            if (_nRow["pic3"].ToString() != "")
            {
                Uri uri = new Uri(DbObject.CustomersTable.GetImageUri(_nRow["pic3"].ToString()));
                if (File.Exists(uri.LocalPath.ToString()))
                {
                    m_DownFileName[2] = "";
                }
                else
                {
                    strDownFileName = _nRow["pic3"].ToString();
                    strFileName = strDownFileName.Substring(
                        strDownFileName.LastIndexOf('/') + 1,
                        strDownFileName.Length - strDownFileName.LastIndexOf('/') - 1);
                    if (File.Exists(m_sLocalFilePath + "\\" + code + "\\" + strFileName) == false)
                    {
                        m_DownFileName[2] = strDownFileName;
                        rtn = true;
                    }
                    else
                    {
                        m_DownFileName[2] = "";
                    }
                }
                
            }
            else
            {
                m_DownFileName[2] = "";
            }

            return rtn;
        }

        /// <summary>
        /// 현재폼 저장
        /// </summary>
        private async void DataSave()
        {
            // 텍스트박스 포커스 변경을 위해 cmdSave에 포커스 강제 설정
            if (btnSave.IsFocused == false) btnSave.Focus();

            // btnSave gets focus first so pending text-box edits and their lost-focus handlers run
            // before AssignData reads the controls.
            if (AssignData() == false) return;
            // When validation fails but contacts were edited, the dialog still closes with a true
            // result. When cars were changed, an existing customer's car rows and queued deletes
            // are written and the dialog closes true; the customer row itself is not saved.
            if (IsValid() == false) {
                // 연락처 현재 포커스 유지한체로 예외처리
                if (m_isEditContact)
                    this.DialogResult = true;

                if (m_carChanged)
                {
                    if (m_saveMode == SaveMode.EDIT)
                    {
                        // A row with a code already exists in the database and is updated; a row
                        // without one is inserted with creator and updater set.
                        foreach (DataRow dr in m_dtTableCar.Rows)
                        {
                            if (dr["code"] != DBNull.Value)
                            {
                                ChangedAssign(dr, "data_updater", GVar.LoginUser.UserCode);
                                ChangedAssign(dr, "data_updater_name", GVar.LoginUser.UserName);
                                m_dbObjectCustomerCar.UpdateRow(dr, false);
                            }
                            else
                            {
                                ChangedAssign(dr, "data_creator", GVar.LoginUser.UserCode);
                                ChangedAssign(dr, "data_creator_name", GVar.LoginUser.UserName);
                                ChangedAssign(dr, "data_updater", GVar.LoginUser.UserCode);
                                ChangedAssign(dr, "data_updater_name", GVar.LoginUser.UserName);
                                m_dbObjectCustomerCar.InsertRow(dr, false);
                            }
                        }
                        if (m_deleteCarList != null)
                        {
                            foreach (int i in m_deleteCarList)
                            {
                                m_dbObjectCustomerCar.DeleteRow(i.ToString(), false);
                            }
                        }
                    }
                    this.DialogResult = true;
                }
                return;
            }

            // 저장이 실패했는지 체크용 변수
            isSuccess = false;
            // Car, contact and office-balance writes below all depend on the customer save having
            // succeeded.
            switch (m_saveMode)
            {
                // 신규등록
                case SaveMode.ADDNEW:
                    // DbInsert also sets Code to the generated key, which the dependent rows below
                    // need.
                    isSuccess = DbInsert();

                    // The Count check skips the loop when no contacts were added.
                    if (isSuccess == true && m_dtTable2.Rows.Count > 0) // 연락처가 없지만 추가 버튼을 눌렀을 경우(방어로직)
                    {
                        // Contacts held in memory get the new customer code before insertion.
                        foreach (DataRow dr in m_dtTable2.Rows)
                        {
                            ChangedAssign(dr, "ccode", Code);
                            m_dbObject2.InsertRow(dr, false);
                        }
                    }

                    if (isSuccess == true && m_carChanged)
                    {
                        // New customer: every car row is inserted with the new code and the
                        // current user as creator and updater.
                        foreach (DataRow dr in m_dtTableCar.Rows)
                        {
                            ChangedAssign(dr, "ccode", Code);
                            ChangedAssign(dr, "data_creator", GVar.LoginUser.UserCode);
                            ChangedAssign(dr, "data_creator_name", GVar.LoginUser.UserName);
                            ChangedAssign(dr, "data_updater", GVar.LoginUser.UserCode);
                            ChangedAssign(dr, "data_updater_name", GVar.LoginUser.UserName);
                            m_dbObjectCustomerCar.InsertRow(dr, false);
                        }
                    }

                    #region 사업장 별 미수금/미불금 관리
                    // Office balances are written after the customer row exists, with Code
                    // converted to the customer key.
                    if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true && isSuccess == true)
                    {
                        for (int i = 0; i < m_officeXCustomerBeginBalanceTable.Rows.Count; i++)
                        {
                            m_officeXCustomerBeginBalanceTable.Rows[i]["ccode"] = GMod.ConvertToInt(Code);
                            DbObject.OfficeXCustomerBalanceTable.UpdateOfficeXCustomerBeginBalance(GVar.Db, m_officeXCustomerBeginBalanceTable.Rows[i]);
                        }

                        for (int i = 0; i < m_officeXCustomerCurrentBalanceTable.Rows.Count; i++)
                        {
                            m_officeXCustomerCurrentBalanceTable.Rows[i]["ccode"] = GMod.ConvertToInt(Code);
                            DbObject.OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, m_officeXCustomerCurrentBalanceTable.Rows[i]);
                        }
                    }
                    #endregion

                    break;
                // 수정
                case SaveMode.EDIT:
                    #region 정비요청서 고객 수정
                    var row = m_dtTable.Rows[0];
                    // The server version is bumped only when the record originally had a login ID
                    // and still has one. Then it rises by 1 if the name, phone or typed password
                    // changed; e.g. version 4 with a new phone becomes 5.
                    bool isCheck = !string.IsNullOrEmpty(row["cus_id", DataRowVersion.Original].ToString()); 
                    
                    if (!string.IsNullOrEmpty(txtCusLoginId.Text) && isCheck)
                    {
                        bool isCheckName = !row["comp_name", DataRowVersion.Original].ToString().Equals(txtCompName.Text);
                        bool isCheckHpno = !row["hpno", DataRowVersion.Original].ToString().Equals(txtHpno.Text);
                        bool isCheckPassword = !string.IsNullOrEmpty(txtCusLoginPassword.Password);

                        if (isCheckName || isCheckHpno || isCheckPassword)
                        {
                            int updateVersion = GMod.ConvertToInt(row["update_version"]);
                            row["update_version"] = updateVersion+1;
                        }      
                        
                    }
                    #endregion
                    // Updates row 0 with the current user as updater.
                    isSuccess = DbUpdate();

                    // 차량정보 퍼가기
                    if (isSuccess == true && m_carChanged)
                    {
                        // Same rule as elsewhere: rows with a code are updated, rows without are
                        // inserted.
                        foreach (DataRow dra in m_dtTableCar.Rows)
                        {
                            if (dra["code"] != DBNull.Value)
                            {
                                ChangedAssign(dra, "data_updater", GVar.LoginUser.UserCode);
                                ChangedAssign(dra, "data_updater_name", GVar.LoginUser.UserName);
                                m_dbObjectCustomerCar.UpdateRow(dra, false);
                            }
                            else
                            {
                                ChangedAssign(dra, "data_creator", GVar.LoginUser.UserCode);
                                ChangedAssign(dra, "data_creator_name", GVar.LoginUser.UserName);
                                ChangedAssign(dra, "data_updater", GVar.LoginUser.UserCode);
                                ChangedAssign(dra, "data_updater_name", GVar.LoginUser.UserName);
                                m_dbObjectCustomerCar.InsertRow(dra, false);
                            }
                        }
                        // Saved cars removed in the grid are deleted only now, after the customer
                        // update succeeded.
                        if (m_deleteCarList != null)
                        {
                            foreach (int i in m_deleteCarList)
                            {
                                m_dbObjectCustomerCar.DeleteRow(i.ToString(), false);
                            }
                        }
                    }

                    #region [ADDON_OFFICE_CUSTOMER_BALANCE_MANAGE] 미수금/미불금 사업장 별 전산관리
                    // Per-office begin and current balances are written for every office row
                    // AssignData built.
                    if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true && isSuccess == true)
                    {
                        for (int i = 0; i < m_officeXCustomerBeginBalanceTable.Rows.Count; i++)
                        {
                            m_officeXCustomerBeginBalanceTable.Rows[i]["ccode"] = GMod.ConvertToInt(Code);
                            DbObject.OfficeXCustomerBalanceTable.UpdateOfficeXCustomerBeginBalance(GVar.Db, m_officeXCustomerBeginBalanceTable.Rows[i]);
                        }

                        for (int i = 0; i < m_officeXCustomerCurrentBalanceTable.Rows.Count; i++)
                        {
                            m_officeXCustomerCurrentBalanceTable.Rows[i]["ccode"] = GMod.ConvertToInt(Code);
                            DbObject.OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, m_officeXCustomerCurrentBalanceTable.Rows[i]);
                        }
                    }
                    #endregion
                    break;
            }

            // A failed or empty save keeps the window open.
            if (isSuccess == false)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            // Only records with a login ID are synced to the server, after the local save.
            if (!string.IsNullOrEmpty(txtCusLoginId.Text.Trim()))
            {
                await HandleServerSync(m_dtTable.Rows[0]);
            }

            // 저장성공
            FloatMsg.Show("자료가 저장되었습니다.", Owner, false, 1000);

            // 연속 저장이면 신규 정보 모드, 아니면 종료
            if (chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW && IsShowContinue)
            {
                if (CallerHandler != null)
                    CallerHandler(Code, m_saveMode, BizType);
                ContinueAddNew();
            }
            else
                this.DialogResult = true;
        }

        /// <summary>
        /// 화면에 입력된 값 할당
        /// </summary>
        private bool AssignData()
        {
            // Copies every control into row 0 and returns false, after reporting, on any
            // exception. Window_Closing also calls it to detect unsaved changes, so it must not
            // open dialogs of its own.
            try
            {
                var row = m_dtTable.Rows[0];

                // The combo index is cast straight to BizMode, so the combo order must match the
                // enum.
                BizType = (BizMode)cmbBiztype.SelectedIndex;
                if (m_saveMode == SaveMode.ADDNEW)
                {
                    // code1 is written only for new records; an empty box stores DBNull.
                    if (txtCode1.Text == string.Empty)
                        ChangedAssign(row, "code1", DBNull.Value);
                    else
                        ChangedAssign(row, "code1", txtCode1.Text);
                }
                ChangedAssign(row, "code2", txtCode2.Text);
                ChangedAssign(row, "comp_name", txtCompName.Text);
                // An empty alias is filled with the name, both in the box and in the row.
                if (string.IsNullOrEmpty(txtCompAlias.Text) == true)
                    txtCompAlias.Text = txtCompName.Text;
                ChangedAssign(row, "comp_alias", txtCompAlias.Text);
                ChangedAssign(row, "biztype", cmbBiztype.SelectedIndex);

                ChangedAssign(row, "ocode", cmbOcode.SelectedValue);

                // An empty office finder stores DBNull in cust_ocode.
                if (string.IsNullOrEmpty(fbCustOffice.Code))
                {
                    ChangedAssign(row, "cust_ocode", DBNull.Value);
                }
                else
                {
                    ChangedAssign(row, "cust_ocode", fbCustOffice.Code);
                }

                // An empty charge finder stores "0".
                var chargeCode = fbCharge.Code.Equals(string.Empty) ? "0" : fbCharge.Code;
                ChangedAssign(row, "charge_code", chargeCode);

                ChangedAssign(row, "cust_cate_code", cmbCustCateCode.SelectedValue);
                ChangedAssign(row, "cust_cate2_code", cmbCustCate2Code.SelectedValue);
                ChangedAssign(row, "cust_cate3_code", cmbCustCate3Code.SelectedValue);

                ChangedAssign(row, "ceo_name", txtCeoName.Text);
                // An empty date picker stores DBNull.
                ChangedAssign(row, "opendate", dtpOpendate.GetSelectedDateDbNull());
                ChangedAssign(row, "biz_item", txtBizItem.Text);
                ChangedAssign(row, "comp_sn", txtCompSn.Text);
                ChangedAssign(row, "biz_status", txtBizStatus.Text);
                ChangedAssign(row, "sub_comp_sn", txtSubCompSn.Text);
                ChangedAssign(row, "zipcode", txtZipcode.Text);
                ChangedAssign(row, "addr_m", txtAddrM.Text);
                ChangedAssign(row, "addr_d", txtAddrD.Text);
                ChangedAssign(row, "telno", txtTelno.Text);
                ChangedAssign(row, "hpno", txtHpno.Text);
                ChangedAssign(row, "faxno", txtFaxno.Text);
                ChangedAssign(row, "email", compEmail.address);
                ChangedAssign(row, "remarks", txtRemarks.Text);
                ChangedAssign(row, "memo", txtMemo.Text);
                ChangedAssign(row, "hidden", chkHidden.IsChecked);

                ChangedAssign(row, "vattype", cmbVattype.SelectedIndex);
                ChangedAssign(row, "tradestop_yn", ChkTradestopYn.IsChecked);
                ChangedAssign(row, "cust_bankbook", txtCustBankBook.Text);

                dBeginRecvbl = txtBeginRecvbl.Value;
                ChangedAssign(row, "begin_recvbl", dBeginRecvbl);
                // The current receivable moves by the change in the opening receivable. For
                // example, current 100 with opening changed from 30 to 50 gives 120.
                ChangedAssign(row, "cur_recvbl", txtCurRecvbl.Value + dBeginRecvbl - dbegin_recvbl_old);
                ChangedAssign(row, "sale_dcrate", txtSaleDcrate.Value);
                ChangedAssign(row, "bankbook_code_sale", fbBankbook.Code);

                dBeginArrear = txtBeginArrear.Value;
                ChangedAssign(row, "begin_arrear", dBeginArrear);
                ChangedAssign(row, "cur_arrear", txtCurArrear.Value + dBeginArrear - dbegin_arrear_old);
                ChangedAssign(row, "buy_dcrate", txtBuyDcrate.Value);
                ChangedAssign(row, "bankbook_code_buy", fbBankbook2.Code);

                ChangedAssign(row, "begin_pt", txtBeginPt.Value);
                // Points use the row's begin_pt_old column. decimal.Parse throws on an empty
                // value, making AssignData return false.
                ChangedAssign(row, "cur_pt", txtCurPt.Value + txtBeginPt.Value - decimal.Parse(row["begin_pt_old"].ToString()));

                // With the default checkbox on, each empty tax-invoice contact field takes the
                // matching company value: CEO name, mobile number, e-mail. Otherwise the boxes are
                // saved as typed.
                if (chkTaxBasicSet.IsChecked == true)
                {
                    //전자계산서 담당자정보 - 대표자명이 불릴 경우 : 거래처의 대표자명 > 정산담당자명 순으로
                    if (txtTaxbillChargeName.Text == string.Empty && txtCeoName.Text != string.Empty)
                    {
                        ChangedAssign(row, "tax_charge_name", txtCeoName.Text);
                    }
                    else
                    {
                        ChangedAssign(row, "tax_charge_name", txtTaxbillChargeName.Text);
                    }

                    //전자계산서 담당자정보 - 휴대폰번호 : 대표자휴대폰번호 > 정산담당자휴대폰번호 순으로
                    if (txtTaxbillChargeHpno.Text == string.Empty && txtHpno.Text != string.Empty)
                    {
                        ChangedAssign(row, "tax_charge_hpno", txtHpno.Text);
                    }
                    else
                    {
                        ChangedAssign(row, "tax_charge_hpno", txtTaxbillChargeHpno.Text);
                    }

                    //전자계산서 담당자정보 - 이메일 : 거래처의 이메일 > 정산담당자이메일 순으로
                    if (taxBillChargeEmail.address == string.Empty && compEmail.address != string.Empty)
                    {
                        ChangedAssign(row, "tax_charge_email", compEmail.address);
                    }
                    else
                    {
                        ChangedAssign(row, "tax_charge_email", taxBillChargeEmail.address);
                    }
                }
                else
                {
                    ChangedAssign(row, "tax_charge_name", txtTaxbillChargeName.Text);
                    ChangedAssign(row, "tax_charge_hpno", txtTaxbillChargeHpno.Text);
                    ChangedAssign(row, "tax_charge_email", taxBillChargeEmail.address);
                }
                ChangedAssign(row, "tax_charge_name2", txtTaxbillChargeName2.Text);
                ChangedAssign(row, "tax_charge_hpno2", txtTaxbillChargeHpno2.Text);
                ChangedAssign(row, "tax_charge_email2", taxBillChargeEmail2.address);
                ChangedAssign(row, "cus_id", txtCusLoginId.Text);
                // The typed password text goes into cus_passwd. In edit mode an empty box stores
                // "".
                ChangedAssign(row, "cus_passwd", txtCusLoginPassword.Password);
                ChangedAssign(row, "custshare", chkCustShare.IsChecked);

                ChangedAssign(row, "telno2", addTelNo.telNo2);
                ChangedAssign(row, "telno3", addTelNo.telNo3);
                ChangedAssign(row, "telno4", addTelNo.telNo4);

                // Index 0 is the manual top item, which saves an empty bank code.
                if (cmbCustBankCode.SelectedIndex > 0)
                    ChangedAssign(row, "cust_bankcode", cmbCustBankCode.SelectedValue.ToString());
                else
                    ChangedAssign(row, "cust_bankcode", "");

                ChangedAssign(row, "cust_accountholder", txtCustAccountholder.Text);
                ChangedAssign(row, "cust_bank_remarks", txtCustBankRemarks.Text);
                // Image columns take the control Tags set by loading, picking or deleting.
                ChangedAssign(row, "pic1", Image_Save_Check(img1));
                ChangedAssign(row, "pic2", Image_Save_Check(img2));
                ChangedAssign(row, "taxptype", cmbTaxptype.SelectedIndex);
                ChangedAssign(row, "tax_charge_main_add_email1", addEmail1.email1);
                ChangedAssign(row, "tax_charge_main_add_email2", addEmail1.email2);
                ChangedAssign(row, "tax_charge_main_add_email3", addEmail1.email3);
                ChangedAssign(row, "tax_charge_main_add_email4", addEmail1.email4);
                ChangedAssign(row, "tax_charge_main_add_bigo1", addEmail1.bigo1);
                ChangedAssign(row, "tax_charge_main_add_bigo2", addEmail1.bigo2);
                ChangedAssign(row, "tax_charge_main_add_bigo3", addEmail1.bigo3);
                ChangedAssign(row, "tax_charge_main_add_bigo4", addEmail1.bigo4);
                ChangedAssign(row, "tax_charge_main_base", addEmail1.emailBase);
                ChangedAssign(row, "tax_charge_sub_add_email1", addEmail2.email1);
                ChangedAssign(row, "tax_charge_sub_add_email2", addEmail2.email2);
                ChangedAssign(row, "tax_charge_sub_add_email3", addEmail2.email3);
                ChangedAssign(row, "tax_charge_sub_add_email4", addEmail2.email4);
                ChangedAssign(row, "tax_charge_sub_add_bigo1", addEmail2.bigo1);
                ChangedAssign(row, "tax_charge_sub_add_bigo2", addEmail2.bigo2);
                ChangedAssign(row, "tax_charge_sub_add_bigo3", addEmail2.bigo3);
                ChangedAssign(row, "tax_charge_sub_add_bigo4", addEmail2.bigo4);
                ChangedAssign(row, "tax_charge_sub_base", addEmail2.emailBase);
                // Stored deal type is the combo value plus 1, the inverse of RefreshData.
                ChangedAssign(row, "dealtype", GMod.ConvertToInt(cmbDealType.SelectedValue) + 1);
                #region 사업장 별 미수금/미불금
                // Rebuilds both office tables from the loaded office rows on every call; earlier
                // contents are cleared.
                if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true)
                {
                    if (m_officeXCustomerBeginBalanceTable != null)
                    {
                        m_officeXCustomerBeginBalanceTable.Clear();
                    }
                    if (m_officeXCustomerCurrentBalanceTable != null)
                    {
                        m_officeXCustomerCurrentBalanceTable.Clear();
                    }
                    m_officeXCustomerBeginBalanceTable = GVar.Db.GetEmptyDataTable("office_x_customer_begin_balance");
                    m_officeXCustomerCurrentBalanceTable = GVar.Db.GetEmptyDataTable("office_x_customer_current_balance");

                    int ocode = 0;
                    double beginArrear = 0, beginRecvbl = 0, beginPt = 0, beginArrearOld = 0, beginRecvblOld = 0, beginPtOld = 0, curArrear = 0, curRecvbl = 0, curPt = 0;

                    // The office selected for this customer receives the customer-level opening
                    // balances.
                    int currentOcode = GMod.ConvertToInt(row["ocode"]);
                    
                    for (int i = 0; i < m_officeXCustomerOldBalanceTable.Rows.Count; i++)
                    {
                        ocode = GMod.ConvertToInt(m_officeXCustomerOldBalanceTable.Rows[i]["ocode"]);

                        beginArrear = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["begin_arrear"]);
                        beginRecvbl = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["begin_recvbl"]);
                        beginPt = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["begin_pt"]);
                        beginArrearOld = 0;
                        beginRecvblOld = 0;
                        beginPtOld = 0;
                        curArrear = 0;
                        curRecvbl = 0;
                        curPt = 0;

                        // 현재 사무실 거래처에서 입력한 잔액 넣어주기
                        if (ocode == currentOcode)
                        {
                            // Other offices keep their loaded opening values.
                            beginArrear = GMod.ConvertToDouble(row["begin_arrear"]);
                            beginRecvbl = GMod.ConvertToDouble(row["begin_recvbl"]);
                            beginPt = GMod.ConvertToDouble(row["begin_pt"]);
                        }

                        // The *_old and current values come from the loaded row for every office.
                        beginArrearOld = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["begin_arrear_old"]);
                        curArrear = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["cur_arrear"]);
                        beginRecvblOld = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["begin_recvbl_old"]);
                        curRecvbl = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["cur_recvbl"]);
                        beginPtOld = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["begin_pt_old"]);
                        curPt = GMod.ConvertToDouble(m_officeXCustomerOldBalanceTable.Rows[i]["cur_pt"]);

                        // 자료 넣을 데이터 Row 만들기
                        var officeXCustomerBeginBalanceRow = m_officeXCustomerBeginBalanceTable.NewRow();
                        officeXCustomerBeginBalanceRow["ocode"] = ocode;
                        officeXCustomerBeginBalanceRow["begin_arrear"] = beginArrear;
                        officeXCustomerBeginBalanceRow["begin_recvbl"] = beginRecvbl;
                        officeXCustomerBeginBalanceRow["begin_pt"] = beginPt;
                        m_officeXCustomerBeginBalanceTable.Rows.Add(officeXCustomerBeginBalanceRow);
                        // AcceptChanges right after Add leaves the row Unchanged; the save path
                        // passes rows to the update calls one by one.
                        officeXCustomerBeginBalanceRow.AcceptChanges();

                        var officeXCustomerCurrentBalanceRow = m_officeXCustomerCurrentBalanceTable.NewRow();
                        officeXCustomerCurrentBalanceRow["ocode"] = ocode;
                        // Current = loaded current + new opening − old opening. An office with
                        // current 80, opening 0 changed to 20, gets 100.
                        officeXCustomerCurrentBalanceRow["cur_arrear"] = curArrear + beginArrear - beginArrearOld;
                        officeXCustomerCurrentBalanceRow["cur_recvbl"] = curRecvbl + beginRecvbl - beginRecvblOld;
                        officeXCustomerCurrentBalanceRow["cur_pt"] = curPt + beginPt - beginPtOld;
                        m_officeXCustomerCurrentBalanceTable.Rows.Add(officeXCustomerCurrentBalanceRow);
                        officeXCustomerCurrentBalanceRow.AcceptChanges();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null Tag saves as "".
        /// </summary>
        private string Image_Save_Check(Image _img)
        {
            string data;
            if (_img.Tag == null)
                data = string.Empty;
            else
                data = _img.Tag.ToString();

            return data;
        }

        /// <summary>
        /// 거래처정보 추가
        /// </summary>
        private bool DbInsert()
        {
            // Creator and updater are both the logged-in user.
            ChangedAssign(m_dtTable.Rows[0], "data_creator", GVar.LoginUser.UserCode);
            ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);
            // After a successful insert, Code takes the generated key and comp_name the saved
            // name.
            if (m_dbObject.InsertRow(m_dtTable.Rows[0], true) == false) return false;

            //  InsertRow에서 키필드 셀 현제 가지고 있는 상태정보에 따라 다시 assigntable을 해주도록 설정!
            Code = m_dtTable.Rows[0]["code"].ToString();

            //  [연속입력Mode] 원본값 보존하는 처리
            comp_name = m_dtTable.Rows[0]["comp_name"].ToString();
            
            return true;
        }

        /// <summary>
        /// 거래처정보 수정
        /// </summary>
        private bool DbUpdate()
        {
            // Only the updater is stamped; the creator stays as stored.
            ChangedAssign(m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);
            return m_dbObject.UpdateRow(m_dtTable.Rows[0], true);
        }

        /// <summary>
        /// 필수 입력항목에 값이 채워졌는지 체크
        /// </summary>
        private bool IsValid()
        {
            // 자동생성일경우 검사 안함
            if (m_saveMode == SaveMode.ADDNEW && txtCode1.IsReadOnly == false)
            {
                // The empty-code check applies only to new records whose code is typed by hand.
                if (ControlsUtil.IsEmptyControl(txtCode1, "코드"))
                {
                    return false;
                }
            }

            // 담당자 체크
            if (!IsValidCharge()) return false;

            // 비번체크
            if (!IsValidPasswd()) return false;

            // 부과이월되어있는데 이월되기 전값을 수정하고자 할때 체크
            if (m_saveMode == SaveMode.EDIT && DbObject.Options.LastBeginMonth != "000000")
            {
                // While LastBeginMonth is anything but "000000", an existing record cannot change
                // any of its three opening values from what was loaded.
                if (m_fOldBaln_buy != GMod.ConvertToDouble(txtBeginArrear.Text) || m_fOldBaln_sale != GMod.ConvertToDouble(txtBeginRecvbl.Text) || m_fOldBaln_pt != GMod.ConvertToDouble(txtBeginPt.Text))
                {
                    MessageBox.Show("자료가 [이월]이 되었기 때문에 기초잔액을 수정할 수 없습니다.\n\n" +
                                       "[이월]을 모두 해제 해야만 수정이 가능합니다.");
                    return false;
                }
            }

            // [ADDON_OFFICE_CUSTOMER_BALANCE_MANAGE] 입력한 rows 중에서 기초잔고가 사업장 값보다 높을 때 체크
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true)
            {
                // Runs after AssignData, so it checks the office tables just rebuilt.
                if (!IsValidOfficeXCustomerBeginBalace()) return false;
            }

            #region [[ADDON_ONLINE_ORDER 온라인 수발주, ADDON_FRANCHISE_ORDER 스마트발주, ADDON_CUST_EDIT_LOG 거래처 수정이력, 스마트정비 ]] 기능용 checkPassWord
            String cusId = txtCusLoginId.Text.Trim();
            if (!string.IsNullOrEmpty(cusId))
            {

                // A duplicate check is needed unless the record is being edited with its original
                // ID. It passes only if the current text is the ID that last passed.
                if (!(m_saveMode == SaveMode.EDIT && cusId.Equals(m_dtTable.Rows[0]["cus_id", DataRowVersion.Original].ToString())))
                {
                    if (!m_isAccountCheck || cusId != m_lastID)
                    {
                        MessageBox.Show("아이디 중복 체크를 먼저 진행해 주시기 바랍니다.");  
                        btnCheckId.Focus();
                      
                        return false;
                    }
                }
            }
            #endregion
            // Config에 설정된 필수 입력항목, 포맷으로 입력된 필드 검사
            if (m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]) == false)
            {
                // The not-modified message is suppressed when contacts or cars changed, since
                // those edits count as work done.
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    // 신규 수정 상태에서 메시지 보여짐 방식 제어(무효 -> 비정상)
                    if (!(m_dbObject.LastInvalidErrCode == DbObject.TableBase.InvalidErrorType.NOT_MODIFIED && (m_isEditContact || m_carChanged))) {
                        MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                    }
                }

                // Focus moves to the control bound to the field IsValidInput rejected, when one is
                // found.
                Control ctrl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (ctrl != null && ctrl.Focusable == true)
                {
                    ctrl.Focus();
                }

                return false;
            }

            // With the CMS add-on and a non-empty account number, the number must be unique among
            // customers.
            if (GVar.ConfigDB.AddonCMSLink
                && m_dtTable.Rows[0]["cms_acntnumber"] != null
                && m_dtTable.Rows[0]["cms_acntnumber"].ToString() != "")
            {
                if(m_saveMode == SaveMode.ADDNEW)
                {
                    // Dashes are ignored on both sides, so "12-34" and "1234" collide. Single
                    // quotes are doubled for the SQL literal.
                    if (GVar.Db.GetRowCount("customers"
                        , String.Format("REPLACE(cms_acntnumber, '-', '') = '{0}'",
                        m_dtTable.Rows[0]["cms_acntnumber"].ToString().Replace("-", "").Replace("'", "''"))
                        , false) > 0)
                    {
                        MessageBox.Show(String.Format("『{0}』는 이미 등록된 CMS 코드 입니다.",
                            m_dtTable.Rows[0]["cms_acntnumber"].ToString()));
                        return false;
                    }

                }
                else
                {
                    // Edit mode excludes this customer's own code from the count.
                    if (GVar.Db.GetRowCount("customers"
                        , String.Format("REPLACE(cms_acntnumber, '-', '') = '{0}' AND code <> {1}",
                        m_dtTable.Rows[0]["cms_acntnumber"].ToString().Replace("-", "").Replace("'", "''"), 
                        m_dtTable.Rows[0]["code"] )
                        , false) > 0)
                    {
                        MessageBox.Show(String.Format("『{0}』는 이미 등록된 CMS 코드 입니다.",
                            m_dtTable.Rows[0]["cms_acntnumber"].ToString()));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true for every record, so this step never blocks a save.
        /// </summary>
        private bool IsValidCharge()
        {
            return true;
        }

        /// <summary>
        /// Password rules are tied to the login ID; no ID means no password check.
        /// </summary>
        private bool IsValidPasswd()
        {
            // 신규등록, 수정 모두에 대한 처리. check는 ID기준으로 됨.
            if (string.IsNullOrEmpty(txtCusLoginId.Text))
                return true;

            // Editing with the original ID and an empty password box keeps the stored password.
            if (m_saveMode == SaveMode.EDIT && txtCusLoginId.Text.Equals(m_dtTable.Rows[0]["cus_id", DataRowVersion.Original].ToString()) 
                && string.IsNullOrEmpty(txtCusLoginPassword.Password))
                return true;

            // Otherwise both boxes must be filled and equal, and the confirmation must pass
            // DataVerify.IsValidPassword.
            if (string.IsNullOrEmpty(txtCusLoginPassword.Password))
            {
                MessageBox.Show("비밀번호를 입력해 주시기 바랍니다.");
                txtCusLoginPassword.Focus();
                return false;
            }
            if (string.IsNullOrEmpty(txtCusLoginPasswordConfirm.Password))
            {
                MessageBox.Show("비밀번호 확인을 입력해 주시기 바랍니다.");
                txtCusLoginPasswordConfirm.Focus();
                return false;
            }
            if (!txtCusLoginPassword.Password.Equals(txtCusLoginPasswordConfirm.Password))
            {
                MessageBox.Show("새 비밀번호와 비밀번호 확인이 일치하지 않습니다.");
                txtCusLoginPasswordConfirm.Focus();
                return false;
            }

            // 알파벳, 숫자, 특수문자 2개 조합 8자리 이상 체크
            if (!DataVerify.IsValidPassword(txtCusLoginPasswordConfirm.Password, false))
            {
                // DataVerify.IsValidPassword rejected it; focus goes to the first password box.
                txtCusLoginPassword.Focus();
                return false;
            }
            return true;
        }

        #region OfficeXCustomerBalance

        /// <summary>
        /// [ADDON_OFFICE_CUSTOMER_BALANCE_MANAGE] 아이템에 입력한 기초미수금, 기초미불금, 기초포인트가
        /// 사무실 전체에서 입력한 값보다 높은지 확인
        /// </summary>
        /// <returns></returns>
        private bool IsValidOfficeXCustomerBeginBalace()
        {
            // Field<double> requires double columns. The sums cover every office row, including
            // the current office, which carries the customer-level values.
            double commonBeginArrear = m_officeXCustomerBeginBalanceTable.Select().Sum(x => x.Field<double>("begin_arrear"));
            double commonBeginRecvbl = m_officeXCustomerBeginBalanceTable.Select().Sum(x => x.Field<double>("begin_recvbl"));
            double commonBeginPt = m_officeXCustomerBeginBalanceTable.Select().Sum(x => x.Field<double>("begin_pt"));

            // Each office total must not exceed the customer's value. For example, a customer
            // opening 100 with office rows 100 and 0 passes.
            if (GMod.ConvertToDouble(m_dtTable.Rows[0]["begin_arrear"]) < commonBeginArrear)
            {
                MessageBox.Show("사업장의 기초 미불금이 너무 많습니다.");
                return false;
            }
            if (GMod.ConvertToDouble(m_dtTable.Rows[0]["begin_recvbl"]) < commonBeginRecvbl)
            {
                MessageBox.Show("사업장의 기초 미수금이 너무 많습니다.");
                return false;
            }
            if (GMod.ConvertToDouble(m_dtTable.Rows[0]["begin_pt"]) < commonBeginPt)
            {
                MessageBox.Show("사업장의 기초 포인트가 너무 많습니다.");
                return false;
            }
            return true;
        }
        #endregion

        #region 직원정보 제어
        /// <summary>
        /// 신규연락처 추가
        /// </summary>
        private void DataAdd()
        {
            // The contact window is opened with this window's owner, the customer code and both
            // callbacks.
            var form = new CustomerContactSaveWindow(SaveMode.ADDNEW);

            form.Owner = Owner;
            form.Ccode = Code;
            form.CallerHandler = SaveWindowHandler;
            form.CallHandlerNocode = CallHandlerNocode;
            // 거래처 저장값이 없을때
            if (Code == "-1" && m_dtTable2.Rows.Count == 0)
            {
                // Unsaved customer with no contacts yet.
                form.contactSaveMode = CustomerContactSaveWindow.SaveType.NEW_SAVEFIRSTMODE;     // 신규등록 화면에서 자료가 없을 경우
            }
            // 거래처는 신규고 연락처에 저장값이 있을때
            else if (Code == "-1")
            {
                // Unsaved customer that already has contacts in memory.
                form.contactSaveMode = CustomerContactSaveWindow.SaveType.NEW_SAVEMODE;          // 신규등록 화면에서 자료가 있을 경우
            }
            else
            {
                // Saved customer; the contact window saves directly.
                form.contactSaveMode = CustomerContactSaveWindow.SaveType.NOMAL_MODE;            // 정상적인 저장모드
            }

            var result = form.ShowDialog();

            // Cancel or no result leaves the grid unchanged.
            if (result.HasValue == false || result == false) return;

            string newSeq = form.Seq;
            // Re-reads the new contact by customer code and seq.
            RefreshSheetRow(newSeq, SaveMode.ADDNEW);
            m_isEditContact = true;
        }

        /// <summary>
        /// 파라메터로 전달받은 Seq의 자료 수정
        /// </summary>
        private void DataEdit()
        {
            // 수정할 거래처 코드를 얻는다
            string seq = GetRowKey(dataview.FocusedRowHandle);
            // A negative row handle means no contact is selected.
            if (seq == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            var form = new CustomerContactSaveWindow(SaveMode.EDIT);
            form.Owner = Owner;
            if (Code == "-1")
            {
                // For an unsaved customer, the in-memory contact table itself is passed so the
                // edit happens there.
                form.m_dtTable = m_dtTable2;
                form.CallHandlerNocode = CallHandlerNocode;
                form.contactSaveMode = CustomerContactSaveWindow.SaveType.NEW_UPDATEMODE;
            }
            form.Ccode = Code;
            form.Seq = seq;

            var result = form.ShowDialog();

            if (result == true)
            {
                RefreshSheetRow(seq, SaveMode.EDIT);
                m_isEditContact = true;
            }
        }

        /// <summary>
        /// 파라메터로 전달받은 Seq의 자료 삭제
        /// </summary>
        private void DataDelete()
        {
            // 삭제할 거래처 코드를 얻는다

            string seq = GetRowKey(dataview.FocusedRowHandle);
            // A negative row handle means no contact is selected.
            if (seq == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "직원 연락처 삭제", false) == MessageBoxResult.No)
                return;

            // For an unsaved customer there is no database row, so only the local row is removed.
            if (Code != "-1") // 신규등록시 오류발생원인(고객존재X)
            {
                // A failed database delete stops before the grid is touched.
                if (m_dbObject2.DeleteRow(Code, seq, true) == false) return;
            }
            FloatMsg.Show("자료가 삭제되었습니다.", Owner, false, 1000);

            // Sheet 제거
            GVar.Db.DataRowDelete(m_dtTable2, seq);

            dataview.Focus();
            m_isEditContact = true;
        }

        /// <summary>
        /// Sheet Refresh
        /// </summary>
        private void RefreshSheet()
        {
            // Selects all contacts of Code ordered by seq. Code is inserted into the SQL text as
            // is.
            string query = string.Empty;

            query = GetSelectSql();
            query += string.Format(" WHERE ccode = {0} ", Code);
            query += " ORDER BY a.seq ";

            // The old table is disposed before being replaced.
            if (m_dtTable2 != null)
                m_dtTable2.Dispose();

            m_dtTable2 = GVar.Db.GetDataTable(query, true);
            // Gives the contact table a primary key on seq, the key the delete and overwrite
            // helpers are passed.
            GVar.Db.CreateTablePrimaryKey(m_dtTable2, new string[] { "seq" });

            dataGrid1.ItemsSource = m_dtTable2;

        }

        /// <summary>
        /// SheetRow의 Key값을 반환
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            // Negative handles, such as group rows or no selection, return null.
            if (_rowHandle < 0) return null;
            // Reads the contact key field from the row behind the grid row.
            return (dataGrid1.GetRow(_rowHandle) as System.Data.DataRowView).Row[m_dbObject2.KeyField].ToString();
        }

        /// <summary>
        /// 파라메터로 전달받은 seq로 단일 SheetRow Select & Add
        /// </summary>
        private void RefreshSheetRow(string _seq, SaveMode _savemode)
        {
            // 수정의 경우 기존은 select가 old버전이라 따로 shet값 수정을 해준다
            string query = string.Format("{0} WHERE a.ccode = {1} AND a.seq = {2}", GetSelectSql(), Code, _seq);
            // Reads one contact by customer code and seq; with no result the table is left
            // unchanged.
            DataRow dr = GVar.Db.GetDataRow(query);
            if (dr == null) return;

            switch (_savemode)
            {
                // A new contact is appended and the grid selects the last list row.
                case SaveMode.ADDNEW:
                    m_dtTable2.ImportRow(dr);
                    dataGrid1.SelectedItem = dataGrid1.GetRowByListIndex(m_dtTable2.Rows.Count - 1);
                    break;
                // An edited contact overwrites the matching local row.
                case SaveMode.EDIT:
                    GVar.Db.DataRowOverwrite(dr, m_dtTable2);
                    break;
            }

        }

        /// <summary>
        /// 거래처 정보 Select취득을 위한 Select문
        /// </summary>
        private string GetSelectSql()
        {
            // Base SELECT with alias "a", to which RefreshSheet and RefreshSheetRow append their
            // WHERE clauses.
            string result = string.Empty;

            result += "SELECT a.*";
            result += " FROM customer_contact AS a ";

            return result;
        }

        /// <summary>
        /// 연락처 입력에 대한 콜백리턴이 Seq값이 되도록...
        /// 리턴받은 값으로 init
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // The first argument carries the contact seq despite its name.
            RefreshSheetRow(_code, SaveMode.ADDNEW);
        }

        /// <summary>
        /// 신규등록에서 연락처 추가 작업
        /// </summary>
        /// <param name="_datarowNocde">신규등록 시 거래처 저장값(0건일 경우 null)</param>
        /// <param name="_seq">수정이면 -2</param>
        private void CallHandlerNocode(DataRow _datarowNocde, string _seq)
        {
            // Renumbers seq as 1..n before adding, so three rows become 1, 2, 3 and a new row gets
            // 4.
            for (int i = 0; i < m_dtTable2.Rows.Count; i++)
            {
                m_dtTable2.Rows[i]["seq"] = (i + 1).ToString();
            }
            // "-1" means a new contact to append; any other value only renumbers.
            if (_seq == "-1")
            {
                _datarowNocde["seq"] = m_dtTable2.Rows.Count + 1;
                m_dtTable2.ImportRow(_datarowNocde);
            }
            // Rebinding makes the grid show the renumbered or added rows.
            dataGrid1.ItemsSource = m_dtTable2;

        }
        #endregion 직원정보 제어

        /// <summary>
        /// 연속신규등록을 위한 전용 처리
        /// 데이터를 x하고 신규모드로 변경함과 동시에 Re-Init
        /// </summary>
        private void ContinueAddNew()
        {
            // The next record keeps the office of the record just saved.
            int lastOcode = GVar.LoginUser.OfficeCode;

            this.Code = "-1";
            comp_name = "";

            lastOcode = int.Parse(m_dtTable.Rows[0]["ocode"].ToString());
            // Old opening values are zeroed, matching the blank record.
            m_fOldBaln_buy = 0;
            m_fOldBaln_sale = 0;
            m_fOldBaln_pt = 0;


            // Replaces the saved row with a fresh new row carrying the default biz side, charge
            // name, office and VAT type.
            m_dtTable.Rows.Clear();
            txtCusLoginPassword.Clear();
            txtCustLoginPasswordView.Clear();
            m_dbObject.GetNewRow(m_dtTable);
            m_dtTable.Rows[0]["biztype"] = (int)BizType;
            m_dtTable.Rows[0]["charge_name"] = "(미지정)";
            m_dtTable.Rows[0]["ocode"] = lastOcode;
            m_dtTable.Rows[0]["vattype"] = int.Parse(m_cfgForm2.GetValue("거래처관리설정_VAT구분", "1").ToString());

            cmbVattype.SelectedIndex = int.Parse(m_dtTable.Rows[0]["vattype"].ToString());
            // AcceptChanges makes these defaults the unchanged baseline, as in InitControls.
            m_dtTable.Rows[0].AcceptChanges();

            // A failed refresh closes the window.
            if (RefreshData() == false)
            {
                this.Close();
                return;
            }

            // Contacts and cars are reloaded for Code "-1", and the car-changed flag is cleared.
            RefreshSheet();
            RefreshCustomerCar();

            // 컨트롤 상태 복원
            txtCompName.Focus();

            // Office balances are reloaded for Code "-1".
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage == true)
            {
                LoadOfficeXCustomerBalance();
            }
        }

        /// <summary>
        /// Opens the extra phone editor just below the button, shifted 7 px left and 23 px down.
        /// </summary>
        private void btnAddTelNo_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new CustomersTelAddSaveWindow(this);

            wnd.Owner = Window.GetWindow(this);
            var point = this.btnAddTelNo.PointToScreen(new Point(0, 0));
            wnd.Left = point.X - 7;
            wnd.Top = point.Y + 23;
            wnd.ShowDialog();
        }

        /// <summary>
        /// 우측 탭 선택 옵션 기억
        /// </summary>
        private void TbaControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the initial selection so loading does not overwrite the saved tab.
            if (e.RemovedItems.Count == 0) return;
            m_cfgForm.SetValue("거래처등록_우측탭", TbaControl1.SelectedIndex.ToString());
        }

        /// <summary>
        /// 체크박스 체크/해제 시 설정 값 저장
        /// </summary>
        private void chkTaxBasicSet_Click(object sender, RoutedEventArgs e)
        {
            // Saves the checkbox state as the user's default for next time.
            m_cfgForm.SetValue("거래처_기본정로전자계산서정보등록", chkTaxBasicSet.IsChecked.ToString());
        }

        private void btnCompSnMsg_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("해당 기능은 입력한 사업자번호를\n\n"
                + "국세청홈텍스에 직접 조회하여\n\n"
                + "폐업 및 사업자등록여부를 확인하는 기능입니다.", GMod.GetApplicationProductName());
        }

        /// <summary>
        /// 사업자번호에 대해서 조회하기
        /// </summary>
        private void btnCompSn_Click(object sender, RoutedEventArgs e)
        {
            // Checks the business number through an external service call and shows the result or
            // failure text.
            string sComSn = string.Empty;
            string sResultMsg = string.Empty;

            sComSn = txtCompSn.Text.ToString();

            if (sComSn != "")
            {
                // Only numbers of at most 10 characters after removing dashes are checked;
                // "123-45-67890" qualifies. Longer input gets no message.
                if (sComSn.Replace("-", "").Length <= 10)
                {
                    // GetCrnRequest.m_bCheckCrnYn is set to true before every check.
                    GetCrnRequest.m_bCheckCrnYn = true;

                    // API로 폐업 확인
                    if (GetCrnRequest.CheckCrnYn_API(sComSn, out sResultMsg) == true )
                    {
                        MessageBox.Show(sResultMsg, "확인");
                    }
                    else
                    {
                        MessageBox.Show("폐업유무 확인이 실패하였습니다." + System.Environment.NewLine + sResultMsg, "확인");
                        
                    }
                }
            }
            else
            {
                MessageBox.Show("사업자등록번호를 입력하세요.", "확인");
            }
        }

        #region Image Event
        /// <summary>
        /// 이미지 찾기 
        /// </summary>
        private void btnPic1_Click(object sender, RoutedEventArgs e)
        {
            Image_Serch(img1);
        }
        private void btnPic2_Click(object sender, RoutedEventArgs e)
        {
            Image_Serch(img2);
        }

        /// <summary>
        /// 이미지 조회
        /// </summary>
        /// <param name="_img">연결할 이미지 컨트롤</param>
        private void Image_Serch(Image _img)
        {
            // If a picture is shown, it is opened with the shell. Otherwise a file dialog picks a
            // new one.
            if (_img.Source != null)
            {
                string sPath = string.Empty;
                string sFileName = "";
                BitmapImage src = (BitmapImage)_img.Source;
                // Packaged resource images (pack URIs) are not opened.
                if (src.ToString().Substring(0, 4) != "pack")
                {
                    sPath = src.UriSource.LocalPath;
                    if (System.IO.File.Exists(sPath))
                    {
                        // sFileName is empty, so the shell opens the local path itself.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(sFileName + sPath) { UseShellExecute = true });
                    }
                }
            }
            else
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                // Set filter for file extension and default file extension
                dlg.FileName = "Images"; // Default file name
                dlg.DefaultExt = ".jpg"; // Default file extension
                dlg.Filter = "JPEG |*.jpg|GIF |*.gif|BMP |*.bmp|PNG |*.png|All files|*.*"; // Filter files by extension
                // Show open file dialog box
                Nullable<bool> result = dlg.ShowDialog();

                // Process open file dialog box results
                if (result == true)
                {
                    // Open document
                    string FileName = dlg.FileName;

                    // BeginInit/EndInit set the source in one step; Freeze makes the bitmap
                    // read-only.
                    BitmapImage mBitmap = new BitmapImage();
                    mBitmap.BeginInit();
                    mBitmap.UriSource = new Uri(FileName);
                    mBitmap.EndInit();
                    mBitmap.Freeze();

                    if (m_bImageFtp == true)
                    {
                        // 인터넷 저장일 때는 20MB 체크
                        long fileSize = GMod.GetFileSize(mBitmap.UriSource.LocalPath);
                        // In web mode the file size is compared with 20480, the limit the message
                        // states as 20MB; larger files are refused.
                        if (GMod.GetFileSizeTrans(double.Parse(fileSize.ToString()), 0) > 20480)
                        {
                            MessageBox.Show("파일의 용량이 커서 저장 할 수 없습니다.\n용량제한 : 20MB", "확인");
                            return;
                        }
                    }
                    _img.Source = mBitmap;
                    // The Tag holds the bitmap's text, which AssignData saves into the image
                    // column.
                    _img.Tag = mBitmap.ToString();

                    var row = m_dtTable.Rows[0];
                    // The change flag is chosen by control name; other names set none.
                    switch (_img.Name.ToString())
                    {
                        case "img1":
                            row["pic1_change"] = 1;
                            break;
                        case "img2":
                            row["pic2_change"] = 1;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The change flag is set only when an image was shown. The Tag becomes "", so AssignData
        /// saves an empty pic1.
        /// </summary>
        private void btnDelete1_Click(object sender, RoutedEventArgs e)
        {
            bool bChk = true;
            if (img1.Source == null) { bChk = false; }
            if (bChk)
            {
                m_dtTable.Rows[0]["pic1_change"] = 1;
            }

            img1.Source = null;
            img1.Tag = string.Empty;
        }
        /// <summary>
        /// Same as btnDelete1_Click for the second image and pic2.
        /// </summary>
        private void btnDelete2_Click(object sender, RoutedEventArgs e)
        {
            bool bChk = true;
            if (img2.Source == null) { bChk = false; }
            if (bChk)
            {
                m_dtTable.Rows[0]["pic2_change"] = 1;
            }
            img2.Source = null;
            img2.Tag = string.Empty;
        }

        #endregion

        #region 거래처 수정이력 거래처 정보 바로넘어가기
        /// <summary>
        ///  거래처 수정 이력 보기 바로가기 버튼
        /// </summary>
        private void btnCustEditLog_Click(object sender, RoutedEventArgs e)
        {
            // Opens the edit-log window in the main window for this biz side and code. A saved
            // record preselects itself there, then this window closes without saving.
            MdiChildCommon form = ((MainWindow)Application.Current.MainWindow).MdiChildShow(new CustEditLogWindow(this.BizType, this.Code));
            if (m_dtTable.Rows.Count > 0 && m_dtTable.Rows[0]["code"].ToString() != "")
            {
                ((CustEditLogWindow)form).SetResult(int.Parse(m_dtTable.Rows[0]["code"].ToString()), m_dtTable.Rows[0]["comp_name"].ToString());
            }
            this.Close();
        }
        #endregion

        #region UpdateCheck
        /// <summary>
        /// Builds a table with one row per combo field, holding all its item labels joined as
        /// "label, ". For example, items A and B give "A, B, ".
        /// </summary>
        private void MakecmbItems()
        {
            m_dtCmb = new DataTable();

            DataColumn dataColumn1 = new DataColumn();
            dataColumn1.DataType = System.Type.GetType("System.String");
            dataColumn1.ColumnName = "Field";
            m_dtCmb.Columns.Add(dataColumn1);

            DataColumn dataColumn2 = new DataColumn();
            dataColumn2.DataType = System.Type.GetType("System.String");
            dataColumn2.ColumnName = "cmbitems";
            m_dtCmb.Columns.Add(dataColumn2);

            DataRow newRow = m_dtCmb.NewRow();
            newRow["Field"] = "biztype";

            for (int j = 0; j < cmbBiztype.Items.Count; j++)
            {
                ComboBoxItem dr = (ComboBoxItem)cmbBiztype.Items[j];
                newRow["cmbitems"] += dr.Content.ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "ocode";

            for (int j = 0; j < cmbOcode.Items.Count; j++)
            {
                // Data-bound combos use the row's second column as the label.
                DataRowView dr = (DataRowView)cmbOcode.Items[j];
                newRow["cmbitems"] += dr[1].ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "cust_cate_code";

            for (int j = 0; j < cmbCustCateCode.Items.Count; j++)
            {
                DataRowView dr = (DataRowView)cmbCustCateCode.Items[j];
                newRow["cmbitems"] += dr[1].ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "cust_cate2_code";

            for (int j = 0; j < cmbCustCate2Code.Items.Count; j++)
            {

                DataRowView dr = (DataRowView)cmbCustCate2Code.Items[j];
                newRow["cmbitems"] += dr[1].ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "cust_cate3_code";
            for (int j = 0; j < cmbCustCate3Code.Items.Count; j++)
            {
                DataRowView dr = (DataRowView)cmbCustCate3Code.Items[j];
                newRow["cmbitems"] += dr[1].ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "taxptype";
            for (int j = 0; j < cmbTaxptype.Items.Count; j++)
            {
                ComboBoxItem dr = (ComboBoxItem)cmbTaxptype.Items[j];
                newRow["cmbitems"] += dr.Content.ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "cust_bankcode";
            for (int j = 0; j < cmbCustBankCode.Items.Count; j++)
            {
                DataRowView dr = (DataRowView)cmbCustBankCode.Items[j];
                newRow["cmbitems"] += dr[1].ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);

            newRow = m_dtCmb.NewRow();
            newRow["Field"] = "vattype";
            for (int j = 0; j < cmbVattype.Items.Count; j++)
            {
                ComboBoxItem dr = (ComboBoxItem)cmbVattype.Items[j];
                newRow["cmbitems"] += dr.Content.ToString() + ", ";
            }
            m_dtCmb.Rows.Add(newRow);
        }

        /// <summary>
        /// Records the current finder texts as Before_data in rows ordered charge, buy bank book,
        /// sale bank book.
        /// </summary>
        private void MakefbItems()
        {

            m_dtFb = new DataTable();
            m_dtFb = new DataTable();

            DataColumn dataColumn1 = new DataColumn();
            dataColumn1.DataType = System.Type.GetType("System.String");
            dataColumn1.ColumnName = "Field";
            m_dtFb.Columns.Add(dataColumn1);

            DataColumn dataColumn2 = new DataColumn();
            dataColumn2.DataType = System.Type.GetType("System.String");
            dataColumn2.ColumnName = "Before_data";
            m_dtFb.Columns.Add(dataColumn2);

            DataColumn dataColumn3 = new DataColumn();
            dataColumn3.DataType = System.Type.GetType("System.String");
            dataColumn3.ColumnName = "After_data";
            m_dtFb.Columns.Add(dataColumn3);

            DataRow newRow = m_dtFb.NewRow();
            newRow["Field"] = "charge_code";
            newRow["Before_data"] = fbCharge.Text;

            m_dtFb.Rows.Add(newRow);

            newRow = m_dtFb.NewRow();
            newRow["Field"] = "bankbook_code_buy";
            newRow["Before_data"] = fbBankbook2.Text;

            m_dtFb.Rows.Add(newRow);

            newRow = m_dtFb.NewRow();
            newRow["Field"] = "bankbook_code_sale";
            newRow["Before_data"] = fbBankbook.Text;
            m_dtFb.Rows.Add(newRow);
        }

        /// <summary>
        /// Fills After_data only where the text changed. The array order must match the row order
        /// MakefbItems creates, and MakefbItems must have run first.
        /// </summary>
        private void UpdatefbItems()
        {
            string[] sNewText = new string[] { fbCharge.Text, fbBankbook2.Text, fbBankbook.Text };

            for (int j = 0; j < m_dtFb.Rows.Count; j++)
            {
                // A null text counts as "".
                if (sNewText[j] == null)
                    sNewText[j] = "";

                if (!m_dtFb.Rows[j]["Before_data"].ToString().Equals(sNewText[j].ToString()))
                    m_dtFb.Rows[j]["After_data"] = sNewText[j];
            }
        }
        #endregion

        /// <summary>
        /// 본사 세금계산서 이메일 등록
        /// </summary>
        private void btnAddChargeEmail_Click(object sender, RoutedEventArgs e)
        {
            //전자계산서 basetype 구분 - 0 : maincharge / 1 : subcharge
            int basetype = Convert.ToInt32(((Button)sender).Tag.ToString());

            // The Tag picks the e-mail set, and the editor appears under the button, 420 px to the
            // left.
            var wnd = new CustomersEmailAddSaveWindow(this, basetype);
            wnd.Owner = Window.GetWindow(this);
            var point = ((Button)sender).PointToScreen(new Point(0, 0));
            wnd.Left = point.X - 420;
            wnd.Top = point.Y + 23;
            wnd.ShowDialog();
        }

        /// <summary>
        /// 거래처별 최소 주문금액 설명창
        /// </summary>
        private void btnMinOrderAmt_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("[온라인수발주], [스마트발주]에서 주문 시 설정한 최소 주문금액 이상 주문이 가능한 설정입니다.\n반품건은 해당 기능에서 제외됩니다.", GMod.GetApplicationProductName());
        }

        #region 사업장 별 미수금/미불금 관리
        /// <summary>
        /// [ADDON_OFFICE_CUSTOMER_BALANCE_MANAGE] 사업장 별 미수금/미불금 가져오기
        /// </summary>
        /// <param name="_ccode"></param>
        /// <returns></returns>
        private DataTable LoadOfficeXCustomerBalance(string _ccode)
        {
            // Returns one row per visible office, with zeros where the customer has no balance
            // rows. Each opening value is read twice so the *_old column keeps the loaded value.
            string query = string.Empty;

            query += "SELECT o.code AS ocode" +
                ", o.comp_name" +
                ", IFNULL(ob.begin_arrear, 0) AS begin_arrear" +
                ", IFNULL(ob.begin_arrear, 0) AS begin_arrear_old" +
                ", IFNULL(oc.cur_arrear, 0) AS cur_arrear" +
                ", IFNULL(ob.begin_recvbl, 0) AS begin_recvbl" +
                ", IFNULL(ob.begin_recvbl, 0) AS begin_recvbl_old" +
                ", IFNULL(oc.cur_recvbl, 0) AS cur_recvbl" +
                ", IFNULL(ob.begin_pt, 0) AS begin_pt" +
                ", IFNULL(ob.begin_pt, 0) AS begin_pt_old" +
                ", IFNULL(oc.cur_pt, 0) AS cur_pt";

            query += " FROM ((offices o";
            // Only the opening-balance row with yyyymm 0 is joined. The customer code is inserted
            // into the SQL text as given.
            query += " LEFT JOIN office_x_customer_begin_balance ob ON (ob.ocode = o.code AND ob.ccode = " + _ccode + " AND ob.yyyymm = 0))";
            query += " LEFT JOIN office_x_customer_current_balance oc ON (oc.ocode = o.code AND oc.ccode = " + _ccode + "))";

            // Hidden offices are left out.
            query += " WHERE o.hidden = 0";

            return GVar.Db.GetDataTable(query, true);
        }

        /// <summary>
        /// [ADDON_OFFICE_CUSTOMER_BALANCE_MANAGE] load 및 binding용 초기 로드
        /// </summary>
        private void LoadOfficeXCustomerBalance()
        {
            // Clears the previous table, then reloads for the current Code.
            if (m_officeXCustomerOldBalanceTable != null)
            {
                m_officeXCustomerOldBalanceTable.Clear();
            }
            m_officeXCustomerOldBalanceTable = LoadOfficeXCustomerBalance(Code);
        }

        #endregion
        /// <summary>
        /// 고객차량 데이터 새로고침
        /// </summary>
        private void RefreshCustomerCar()
        {
            // Loads cars for the current customer code. A fresh load discards unsaved car edits,
            // so the flag is reset.
            m_dbObjectCustomerCar.LoadDataTable(out m_dtTableCar, 1, GMod.ConvertToInt(Code));
            dataGrid_car.ItemsSource = m_dtTableCar;

            m_carChanged = false;
        }
        #region Control Events
        /// <summary>
        /// The car window edits the shared car table. On OK the grid refreshes and the change is
        /// flagged.
        /// </summary>
        private void btnAddCar_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new CustomerCarSaveWindow(SaveMode.ADDNEW);
            wnd.Owner = Owner;
            wnd.IsExternal = true;
            wnd.ExternalCarInfoTable = m_dtTableCar;
            wnd.ExternalCCode = GMod.ConvertToInt(Code);
            Nullable<bool> result = wnd.ShowDialog();

            if (result == true)
            {
                dataGrid_car.RefreshData();
                m_carChanged = true;
                return;
            }
            // On any other result the table's last row is removed, if there is one.
            if(m_dtTableCar.Rows.Count > 0)
            {
                m_dtTableCar.Rows.Remove(m_dtTableCar.Rows[m_dtTableCar.Rows.Count - 1]);
            }
        }

        private void btnEditCar_Click(object sender, RoutedEventArgs e)
        {
            // Negative handles mean no car is selected.
            var rowHandle = dataGrid_car.View.FocusedRowHandle;
            if (rowHandle < 0)
            {
                MsgBox.ShowInformation("수정할 자료를 선택해주세요.", "");
                return;
            }

            // Converts the grid row handle to the table index, which the car window and
            // RejectChanges use.
            var listIndex = dataGrid_car.GetListIndexByRowHandle(rowHandle);

            var wnd = new CustomerCarSaveWindow(SaveMode.EDIT);
            wnd.Owner = Owner;
            wnd.IsExternal = true;
            wnd.ExternalCarInfoTable = m_dtTableCar;
            wnd.ExternalSelectedListIndex = listIndex;
            wnd.ExternalCCode = GMod.ConvertToInt(Code);
            Nullable<bool> result = wnd.ShowDialog();

            // On cancel, RejectChanges restores the row's values as of its last accepted state.
            if (result != true)
            {
                // changed 상태를 되돌림
                m_dtTableCar.Rows[listIndex].RejectChanges();
                return;
            }
            dataGrid_car.RefreshData();
            m_carChanged = true;
        }

        private void btnDelCar_Click(object sender, RoutedEventArgs e)
        {
            // Negative handles mean no car is selected.
            var rowHandle = dataGrid_car.View.FocusedRowHandle;
            if (rowHandle < 0)
            {
                MsgBox.ShowInformation("삭제할 자료를 먼저 선택해주세요.", "");
                return;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", "고객차량 삭제", false) == MessageBoxResult.No)
                return;

            var listIndex = dataGrid_car.GetListIndexByRowHandle(rowHandle);
            var dr = m_dtTableCar.Rows[listIndex];
            // db에 저장된 데이터면 code가 들어있음
            if (dr["code"] != DBNull.Value)
            {
                // Cars with a code exist in the database and are queued for deletion on save. Cars
                // without one are only removed from the table.
                if (m_deleteCarList == null)
                    m_deleteCarList = new List<int>();
                m_deleteCarList.Add(GMod.ConvertToInt(dr["code"]));
            }

            // The row is removed from the table at once; the database delete waits for the save.
            m_dtTableCar.Rows.Remove(dr);
            dataGrid_car.RefreshData();

            FloatMsg.Show("자료가 삭제되었습니다.", Owner, false, 1000);
            m_carChanged = true;
        }

        private void dataview_car_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Ignores double clicks that leave no row focused.
            if (dataGrid_car.View.FocusedRowHandle < 0)
                return;
            ControlsUtil.PerformClick(btnEditCar);
        }
        #endregion

        #region Password Control Event

        /// <summary>
        /// In edit mode, focusing the masked placeholder reveals the real password box and moves
        /// focus into it.
        /// </summary>
        private void txtCustLoginPasswordView_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_saveMode == SaveMode.EDIT)
            {
                txtCustLoginPasswordView.Visibility = Visibility.Collapsed;
                txtCusLoginPassword.Visibility = Visibility.Visible;
                txtCusLoginPassword.Focus();
            }
        }

        private void txtCusLoginPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving an empty password box shows the placeholder again under the same
            // stored-value test as RefreshData.
            if (m_saveMode == SaveMode.EDIT && string.IsNullOrEmpty(txtCusLoginPassword.Password) &&
                m_dtTable.Rows[0]["chk_cus_passwd"] != null && 
                m_dtTable.Rows[0]["chk_cus_passwd"].ToString() != "" && 
                !m_dtTable.Rows[0]["chk_cus_passwd"].ToString().Equals("e3b2604c7e1c53bc5e0279492dab5b69c4db59497b87ad555968de9acb236f75"))
            {
                txtCusLoginPassword.Visibility = Visibility.Collapsed;
                txtCustLoginPasswordView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The confirmation box pair follows the same swap as the password pair.
        /// </summary>
        private void txtCusLoginPasswordConfirmView_GotFocus(object sender, RoutedEventArgs e)
        {
            if(m_saveMode == SaveMode.EDIT)
            {
                txtCusLoginPasswordConfirmView.Visibility = Visibility.Collapsed;
                txtCusLoginPasswordConfirm.Visibility = Visibility.Visible;
                txtCusLoginPasswordConfirm.Focus();
            }
        }

        private void txtCusLoginPasswordConfirm_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same restore test as txtCusLoginPassword_LostFocus, for the confirmation box.
            if (m_saveMode == SaveMode.EDIT && string.IsNullOrEmpty(txtCusLoginPasswordConfirm.Password) &&
                m_dtTable.Rows[0]["chk_cus_passwd"] != null && 
                m_dtTable.Rows[0]["chk_cus_passwd"].ToString() != "" &&
                !m_dtTable.Rows[0]["chk_cus_passwd"].ToString().Equals("e3b2604c7e1c53bc5e0279492dab5b69c4db59497b87ad555968de9acb236f75"))
            {
                txtCusLoginPasswordConfirm.Visibility = Visibility.Collapsed;
                txtCusLoginPasswordConfirmView.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region Handle Server Code

        /// <summary>
        /// 서버에 고객 정보 등록
        /// </summary>
        private async System.Threading.Tasks.Task HandleServerSync(DataRow row)
        {
            // Decides whether the saved record must be pushed to the server, then sends code,
            // name, phone, "1" and a password hash.
            CustomerCheckServer serverCheck = new CustomerCheckServer();

            string name = row["comp_name"].ToString();              //업체명
            string hpno = row["hpno"].ToString();       //핸드폰 번호
            string shopCode = "1"; //디비 필드 NOT NULL 이유로 상점코드를 '1'로 임시 세팅 ( 사용하지는 않으나 오류방지를 위함 )
            bool changeCheck = false;
            // In edit mode, a changed name or phone triggers a sync. So does a typed password that
            // differs from the original stored value.
            if (m_saveMode == SaveMode.EDIT)
            {
                bool isCheckName = !row["comp_name", DataRowVersion.Original].Equals(row["comp_name"]);
                bool isCheckHpno = !row["hpno", DataRowVersion.Original].Equals(row["hpno"]);
                bool isCheckPassword = !string.IsNullOrEmpty(txtCusLoginPassword.Password) && !row["chk_cus_passwd", DataRowVersion.Original].ToString().Equals(txtCusLoginPassword.Password);

               if (isCheckName || isCheckHpno || isCheckPassword)
               {
                   changeCheck = true;
               }
            }
            else if(m_saveMode == SaveMode.ADDNEW)
            {
                // A new record syncs only when it has a name or phone and its first car row has a
                // number.
                if (!string.IsNullOrEmpty(row["comp_name"].ToString()) || !string.IsNullOrEmpty(row["hpno"].ToString()))
                {
                    if(m_dtTableCar.Rows.Count > 0 && !string.IsNullOrEmpty(m_dtTableCar.Rows[0]["number"].ToString()))
                    {
                        changeCheck = true;
                    }
                }
            }

            if(changeCheck == true)
            {
                // A typed password is sent as the hash from Crypto.GetSHA256Hash; with no
                // password, "" is sent.
                string hashPwd = !string.IsNullOrEmpty(txtCusLoginPassword.Password)
                    ? Crypto.GetSHA256Hash(txtCusLoginPassword.Password) // 비밀번호가 입력된 경우
                    : "";                                          // 비밀번호가 없는 경우
                await serverCheck.SyncData(Code, name, hpno, shopCode, hashPwd);
            }
        }
        #endregion

        /// <summary>
        /// Asks the server whether the trimmed ID is free and records the outcome for IsValid.
        /// </summary>
        private void btnCheckId_Click(object sender, RoutedEventArgs e)
        {
            string userId = txtCusLoginId.Text.Trim();

            if (string.IsNullOrEmpty(userId))
            {
                MessageBox.Show("아이디를 입력해주세요.");
                return;
            }

            CustomerCheckServer checkServer = new CustomerCheckServer();
            // This local hides the field of the same name, so the field Window_Closing reads is
            // not changed.
            bool isSuccess = checkServer.CheckDuplicateId(userId);
            if (isSuccess)
            {
                MsgBox.ShowInformation("사용 가능한 아이디입니다.", "확인");
                m_isAccountCheck = true;
                m_lastID = userId;
            }
            else
            {
                MsgBox.ShowInformation("이미 존재하는 아이디입니다. 사용할 수 없습니다.", "확인");
                m_isAccountCheck = false;
                m_lastID = "";
            }
        }

        private void txtCusLoginId_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text other than the last checked ID clears the checked flag. Retyping the
            // checked ID later does not set it again, so the check must be repeated.
            if (txtCusLoginId.Text != m_lastID)
            {
                m_isAccountCheck = false;
            }
        }
        /// <summary>
        /// Each key press in the password box runs GMod.CheckCapsLock on it.
        /// </summary>
        private void txtCusLoginPassword_KeyDown(object sender, KeyEventArgs e)
        {
            GMod.CheckCapsLock(txtCusLoginPassword);
        }

        /// <summary>
        /// Same Caps Lock check for the confirmation box.
        /// </summary>
        private void txtCusLoginPasswordConfirm_KeyDown(object sender, KeyEventArgs e)
        {
            GMod.CheckCapsLock(txtCusLoginPasswordConfirm);
        }

        #endregion MyMethods
    }
}
