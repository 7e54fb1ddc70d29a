/*
 * Enters or edits one receive slip (SALE, table receive) or payment slip (BUY, table payment), and
 * manages a complex payment group: several slips that share one complexnum and are listed in
 * dataGrid1. The slip lives in the single-row m_dtTable. LoadDataTable reads that row from the
 * database and RefreshData pushes it into the controls; AssignData copies the controls back into
 * the row, and IsValid checks it. DbInsert or DbUpdate then writes the row, and Save_After adjusts
 * customer balances, points and card receipts. m_dtTable_Copy is the rollback snapshot for a
 * failed save. m_saveMode can switch between ADDNEW and EDIT while the window is open, so every
 * step reads it again rather than relying on the constructor value.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Input;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;

#endregion

namespace Fenvonix
{
    /// <summary>
    /// Interaction logic for RecvPaySaveWindow.xaml
    /// </summary>
    public partial class RecvPaySaveWindow : Window
    {
        #region 개인 변수 선언 ==========================================

        /// <summary>
        /// Per-user settings for this window, keyed by class name. Window_Loaded reads checkbox
        /// states and the start location from it, and the checkbox click handlers write them back;
        /// its ID also keys the grid layout config.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgForm;

        private const int CODE_MAX_LENGTH = 4;

        /// <summary>
        /// Data object for the receive or payment table. It supplies the new-row template, input
        /// validation, insert, update, delete, change logs and complex group numbers.
        /// </summary>
        private RecvPayTable m_dbObject;
        // 연결된 DataTable
        private DataTable m_dtTable;
        /// <summary>
        /// Rollback snapshot of m_dtTable. ADDNEW takes it after the defaults are accepted and EDIT
        /// takes it in LoadDataTable; btnSave_Click copies it back whenever a step of the save
        /// fails.
        /// </summary>
        private DataTable m_dtTable_Copy;
        /// <summary>
        /// Rows of the current complex group bound to dataGrid1. Null means the slip is not in a
        /// group; SetTotalDisPlay enables Save only for null or zero rows and the complex buttons
        /// for one or more.
        /// </summary>
        private DataTable m_dtTable_Complex;

        /// <summary>
        /// Grid layout config whose key is m_cfgForm's ID; InitSpread passes it to SetMjStyle.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgGrid;
        /// <summary>
        /// Not fixed after construction: ChangeUpdateMode switches it to EDIT when an existing slip
        /// is opened from the grid, and ChangeNewMode switches it back to ADDNEW for another slip
        /// of the group.
        /// </summary>
        private SaveMode m_saveMode;
        /// <summary>
        /// Chooses BUY (payment table, arrear balance) or SALE (receive table, recvbl balance) in
        /// almost every query and balance update below.
        /// </summary>
        private BizMode m_BizMode;

        /// <summary>결제방식 입력컨트롤 제어용 변수</summary>
        private PaymentType m_PaymentType;
        /// <summary>
        /// Stored amount + dc + usepoint of the slip being edited (oldtot). Get_cur adds it back
        /// before subtracting the new total, so the balance is not reduced twice: cur 500, old 100,
        /// new 150 gives 500 + 100 - 150 = 450.
        /// </summary>
        double m_fOldTot = 0;
        /// <summary>
        /// Stored usepoint minus savepoint of the slip. When the customer changes on edit,
        /// Save_After adds it back to the previous customer's cur_pt.
        /// </summary>
        double m_fOldPoint = 0;
        /// <summary>
        /// dealidx as loaded; IsValid looks up the linked master again only when this or the
        /// customer code differs from the loaded value.
        /// </summary>
        string m_sOldDealNo;
        /// <summary>
        /// Deal date as loaded. IsValid rejects the save when this original date is on or before
        /// the closing date, even if the user has moved the date past it.
        /// </summary>
        DateTime m_dOldDealdate;
        /// <summary>
        /// Customer code as loaded, empty for a new slip. Comparing it with fbCustomers.Code is how
        /// the edit path detects a change of customer.
        /// </summary>
        string m_ccode;
        /// <summary>
        /// Stored total of the loaded slip. On edit, GetRecvPayPrice adds it into the
        /// before-balance; if the customer changes, Before_Customers_Update adds it back to the old
        /// customer.
        /// </summary>
        double m_Total = 0;
        /// <summary>
        /// "payment" or "receive", set by the constructor and concatenated into every slip query.
        /// </summary>
        private string MainTable = string.Empty;
        /// <summary>
        /// Authority key for CheckAuth. With the underscore removed it also names the user config
        /// that holds the skip-close-confirmation option.
        /// </summary>
        private string m_Title_Name = string.Empty;
        /// <summary>
        /// Set by SetPointIndex, and set to 0 when a customer lookup fails with points on.
        /// SetSavePoint applies the configured rates only when it is 1.
        /// </summary>
        private int m_iPointIndex;      // 포인트 기준타입(0:포인트사용안함, 1:매출별 설정, 2:거래처 할인율 적용)
        /// <summary>
        /// Read from config at load; when true, IsValid saves a future-dated slip without asking.
        /// </summary>
        private bool m_bNotPopupOnFuture = false;
        /// <summary>
        /// Tells SetResult how to read m_SaleBuyCode: true means a sale or buy master index, false
        /// means a customer code. SetTotalDisPlay also uses it to decide whether to open a split
        /// for an unpaid remainder.
        /// </summary>
        public bool m_bSaleYn = false;
        private bool m_bPointUseYn = false;     // 포인트 적립유무
        /// <summary>
        /// -1 while the slip is not linked to a master; otherwise the linked sale_m or buy_m midx.
        /// It decides whether the deal price is loaded and how GetRecvPayPrice fills the amount.
        /// </summary>
        private int m_iMasterIndex = -1;
        /// <summary>
        /// One-shot flag set by RefreshData when the loaded row already has a dealidx. It makes the
        /// next edit-mode GetRecvPayPrice keep the stored amount instead of replacing it with the
        /// deal price, and is cleared there.
        /// </summary>
        private bool m_NoSetDealPriceYn = false;
        /// <summary>
        /// Stays false until the end of Window_Loaded, so grid current-item changes raised while
        /// the grid is being filled do not load another slip.
        /// </summary>
        private bool m_bComplexSelectYn = false;
        /// <summary>
        /// Set only by btnMoveMain_Click, so Window_Closing closes without the unsaved-changes
        /// question.
        /// </summary>
        private bool m_bCloseCompulsoin;

        /// <summary>
        /// Group key shared by the slips of one complex payment; empty means no group.
        /// CheckComplex, CheckResult and ComplexNumCreate set it, and DataDelete clears it when the
        /// last row is deleted.
        /// </summary>
        private string m_sComplexNum = "";
        /// <summary>
        /// Raised only around the ReFreshSaleData call in ComplexNew, so the new split's amount
        /// becomes the deal price minus what the group already holds.
        /// </summary>
        private bool m_bComplexAmountYn = false;
        /// <summary>
        /// Past-date permission loaded by SetToDay; CheckChangeDayYn uses it.
        /// </summary>
        private bool m_bPastDayInputYn = false;
        /// <summary>
        /// Today's date taken from the database server by SetToDay, falling back to the local
        /// clock.
        /// </summary>
        private DateTime m_DtToday;
        /// <summary>
        /// Car code that SetResult passes to FindCust in SALE mode; -1 means none.
        /// </summary>
        public int m_CarCode { get; set; } = -1;
        /// <summary>
        /// True while RefreshData writes the stored date, so dtpDealdate_EditValueChanged skips the
        /// closing check and the balance reload.
        /// </summary>
        private bool m_bNoDateEvent;
        private bool m_bViewLedgerYn;
        /// <summary>
        /// Set after a complex save or delete writes to the database; btnClose_Click then returns
        /// DialogResult true.
        /// </summary>
        private bool m_bComplexChangeYn;
        /// <summary>
        /// Optional start date from the caller. The default DateTime (formats as 0001-01-01) means
        /// none; it is applied once and then reset.
        /// </summary>
        public DateTime m_bDealdateParam;
        /// <summary>
        /// Amount as loaded. For card receipts in SALE edit, Save_After passes it to
        /// AutoCRCardRecvDel to remove the old receipt before adding the new one.
        /// </summary>
        private double m_fOldAmount = 0;
        /// <summary>
        /// Card fee as loaded, used with m_fOldAmount to remove the old card receipt.
        /// </summary>
        private double m_fOldFee = 0;

        /// <summary>
        /// Office code of the slip. It is the login office unless AddonCustShare lets the caller
        /// pass another; without that option, AssignData replaces it with the new customer's office
        /// when the customer changes on edit.
        /// </summary>
        private int m_iOcode;
        /// <summary>
        /// Set true in the constructor only when the slip's office differs from the login office.
        /// </summary>
        private bool m_bNoPromissoryYn;
        private bool m_bNoteAutoSave = true;
        /// <summary>
        /// Set when an edit save changes the deal type. DataDelete and DataDeleteTotal then skip
        /// the delete log, because the save has already written its edit log.
        /// </summary>
        private bool m_bDealTypeChangeYn;
        /// <summary>
        /// When true, Window_Closing closes without asking about unsaved changes.
        /// </summary>
        private bool m_bNoCancelMsgYn;
        /// <summary>
        /// When true, IsValid asks before saving a slip dated before today.
        /// </summary>
        private bool m_bShowPopupOnPast = false;
        /// <summary>
        /// Settings of the manage screen for this mode, named "RecvPayManageUC" plus the mode name;
        /// its ID names the config that holds the past-date popup option.
        /// </summary>
        private IConfigManager m_cfgSetting;
        /// <summary>
        /// Copy of m_SaleBuyCode taken at load. Window_Closing treats a row whose customer code
        /// still equals it, with zero amount and discount, as nothing to lose.
        /// </summary>
        private int tempcode = -1;
        /// <summary>
        /// Used points of the loaded slip (0 for new). btnPoint_Click adds them back to the
        /// customer's current points so the popup shows the balance before this slip.
        /// </summary>
        private double dBfUsePoint;
        /// <summary>
        /// Saved points of the loaded slip (0 for new). btnPoint_Click subtracts them, so a current
        /// 1000 with 200 used and 50 saved shows 1000 + 200 - 50 = 1150.
        /// </summary>
        private double dBFSavePoint;
        /// <summary>
        /// Result of the last DeleteRow call, which returns void.
        /// </summary>
        private bool m_bDeleteRowSucceed;
        #endregion

        #region 속성 ==========================================

        /// <summary>
        /// Key of the slip in MainTable, kept as text and concatenated into queries. "-1" means a
        /// new slip; DbInsert replaces it with the new key, and grid selection replaces it with the
        /// chosen row's key.
        /// </summary>
        public string Nidx { get; set; }

        /// <summary>
        /// Only with ADDNEW does this show the continue-saving and keep-customer checkboxes;
        /// btnSave_Click also requires it before calling ContinueAddNew.
        /// </summary>
        public bool IsShowContinue { private get; set; }

        /// <summary>
        /// Called with the slip key after a successful save. btnSave_Click calls it only for new
        /// slips; btnComplexSave_Click calls it for every save.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// Called with the deleted key after a complex row is deleted.
        /// </summary>
        public SaveWindowDelegate DeleteHandler { private get; set; }

        /// <summary>
        /// Preset key from the caller. Values other than -1 and 0 make Window_Loaded call
        /// SetResult, after which it is set to -1.
        /// </summary>
        public int m_SaleBuyCode { get; set; }

        public int m_ProjectCode { get; set; }

        #endregion

        #region 생성자, 소멸자 ==========================================

        /// <summary>
        /// ActionType의 입력방식에 따라서 권한체크가 틀리므로, ActionType에 따른 Tabname의 조정이 필요합니다.
        /// </summary>
        public RecvPaySaveWindow(SaveMode _saveMode, BizMode _bizMode, int _iOcode = -1)
        {
            // The XAML controls must exist before the mode-specific label texts below are
            // assigned.
            this.InitializeComponent();

            // Default office is the login office; with AddonCustShare, a caller value other than
            // -1 selects another office.
            m_iOcode = GVar.LoginUser.OfficeCode;

            this.m_bNoPromissoryYn = false;
            if (GVar.ConfigDB.AddonCustShare)
            {
                if (_iOcode == -1)
                {
                    this.m_iOcode = GVar.LoginUser.OfficeCode;
                }
                else
                {
                    this.m_iOcode = _iOcode;
                }
                // A foreign office is remembered in m_bNoPromissoryYn.
                if (this.m_iOcode != GVar.LoginUser.OfficeCode)
                {
                    this.m_bNoPromissoryYn = true;
                }
            }

            this.m_BizMode = _bizMode;
            this.m_saveMode = _saveMode;
            // Cash is the starting payment type until Display_Setting reads the deal type
            // combobox.
            this.m_PaymentType = PaymentType.CASH;
            this.m_fOldTot = 0;
            this.m_fOldPoint = 0;
            this.m_iMasterIndex = -1;
            this.m_NoSetDealPriceYn = false;
            this.m_sComplexNum = "";
            this.m_bComplexSelectYn = false;
            m_bCloseCompulsoin = false;
            this.m_bComplexAmountYn = false;
            this.m_bPastDayInputYn = false;

            this.m_bNoteAutoSave = true;

            // Each mode sets its own labels, authority key and target table. BUY uses the payment
            // table and withdrawal wording; SALE uses the receive table and deposit wording.
            switch (this.m_BizMode)
            {
                case BizMode.BUY:
                    ControlsUtil.SetDocumentPanelBackground(
                        basePnl,
                        BizMode.BUY, true);
                    this.m_Title_Name = "RecvPayManageUC_BUY";
                    this.MainTable = "payment";
                    this.labBefore.Content = "전미불:";
                    this.labTotal.Content = "출금합계:";
                    this.labAmount.Content = "출금액:";
                    this.labPresent.Content = "현미불:";
                    this.grbDeal.Header = "출금정보";
                    this.chkBaseDay.Content = "기준일자미불계산";
                    this.chkPrevBaln.Content = "전미불자동출금등록";
                    this.chkIncludeSale.Content = "매입 연동건 포함";
                    this.labDealdate.Content = "출금일자:";
                    this.labFindSale.Content = "매입검색";
                    this.labDc.Content = "출금할인:";
                    this.labBankbook.Content = "출금계좌:";
                    this.chkKeepDate.Content = "출금일자 유지";
                    break;
                case BizMode.SALE:
                    ControlsUtil.SetDocumentPanelBackground(
                        basePnl, BizMode.SALE, true);
                    this.m_Title_Name = "RecvPayManageUC_SALE";
                    this.MainTable = "receive";
                    this.labBefore.Content = "전미수:";
                    this.labTotal.Content = "입금합계:";
                    this.labAmount.Content = "입금액:";
                    this.labPresent.Content = "현미수:";
                    this.grbDeal.Header = "입금정보";
                    this.chkBaseDay.Content = "기준일자미수계산";
                    this.chkPrevBaln.Content = "전미수자동입금등록";
                    this.chkIncludeSale.Content = "정비 연동건 포함";
                    this.labDealdate.Content = "입금일자:";
                    this.labFindSale.Content = "정비검색";
                    this.labDc.Content = "입금할인:";
                    this.labBankbook.Content = "입금계좌:";
                    this.chkKeepDate.Content = "입금일자 유지";
                    break;
            }
            // All slip reads and writes go through the shared GVar.Db connection.
            this.m_dbObject = new RecvPayTable(GVar.Db);
            // The form config is keyed by this class's name, the grid config by that config's ID,
            // and m_cfgSetting by the manage screen name plus the mode, such as
            // "RecvPayManageUCSALE".
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            this.m_cfgGrid = GMod.GetUserGridConfig(this.m_cfgForm.GetID());
            m_cfgSetting = GMod.GetUserConfig("RecvPayManageUC" + m_BizMode.ToString(), 1);

            // "-1" stays the key for a new slip. LoadDataTable then gets the column layout with no
            // rows, and GetNewRow adds the row.
            this.Nidx = "-1";

        }//< CTOR

        #endregion

        #region 실행 시 이벤트 처리기 =============================
        /// <summary>화면 로딩시 이벤트함수.</summary>
        private void Window_Loaded(
            object sender,
            System.Windows.RoutedEventArgs e)
        {
            // Point carry-overs start at 0 and are overwritten by RefreshData for a stored slip.
            dBfUsePoint = 0;
            dBFSavePoint = 0;
            txtRemarks.MaxLength = 100;
            // Must be read before SetPointIndex, which depends on it.
            this.m_bPointUseYn = GVar.ConfigDB.UsePoint;

            // Loads the server date and past-date permission that IsValid uses later.
            this.SetToDay();

            this.SetPointIndex();
            // The common load step can refuse the window, for example for settings or permission
            // reasons handled inside GMod; the window then closes at once.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            // 선불/즉시처리/외상/미지정
            FillComboBoxUtil.Fill(cmbDealType,
                RecvPayTable.GetFillComboBoxData(),
                FillComboBoxUtil.TopItemType.NONE, null);
            // Customer, card and bankbook find boxes search within m_iOcode when offices share
            // customers, otherwise within the login office.
            var parms = new CustomersFindWindow.Params("");
            if (GVar.ConfigDB.AddonCustShare)
            {
                parms.Ocode = m_iOcode;
            }
            else
            {
                parms.Ocode = GVar.LoginUser.OfficeCode;
            }
            parms.BizMode = m_BizMode;
            fbCustomers.Parms = parms;

            var parmsCRCard = new CreditCardFindWindow.Params("");
            if (GVar.ConfigDB.AddonCustShare)
            {
                parmsCRCard.Ocode = m_iOcode;
            }
            else
            {
                parmsCRCard.Ocode = GVar.LoginUser.OfficeCode;
            }

            parmsCRCard.BizMode = m_BizMode;
            parmsCRCard.IsAllowAddNew = true;
            fbCRCard.Parms = parmsCRCard;

            var Parms_bankbook = new BankbookFindWindow.Params("");
            if (GVar.ConfigDB.AddonCustShare)
            {
                Parms_bankbook.Ocode = m_iOcode;
            }
            else
            {
                Parms_bankbook.Ocode = GVar.LoginUser.OfficeCode;
            }

            Parms_bankbook.IsAllowAddNew = true;
            fbBankbook.Parms = Parms_bankbook;

            // Every money editor uses the configured number of decimals for amounts.
            this.txtAmount.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            this.txtDc.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            this.txtBefore.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            this.txtTotal.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            this.txtPresent.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            this.txtDealPrice.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;

            FillComboBoxUtil.Fill(cmbUsersType,
                RecvPayTable.GetFillComboBoxDataUsersType(m_BizMode),
                FillComboBoxUtil.TopItemType.NONE, null);

            // Config values are stored as the text of a bool; anything other than "False" checks
            // the box.
            if (m_cfgForm.GetValue("chkKeepData", false.ToString()) == false.ToString())
            {
                this.chkKeepData.IsChecked = false;
            }
            else
            {
                this.chkKeepData.IsChecked = true;
            }
            // 폼 로딩 번호와 관련된 테이블
            if (!this.LoadDataTable(this.Nidx))
            {
                // LoadDataTable reports failure only when the query returns no table at all.
                this.Close();
                return;
            }

            // Saved start location: 0 focuses the customer, 1 the deal type, anything else the
            // amount.
            this.cmbStartLocation.SelectedIndex = int.Parse(this.m_cfgForm.GetValue("시작위치", "0"));
            if (this.cmbStartLocation.SelectedIndex == 0)
            {
                this.fbCustomers.Focus();
            }
            else if (this.cmbStartLocation.SelectedIndex == 1)
            {
                this.cmbDealType.Focus();
            }
            else
            {
                this.txtAmount.Focus();
            }
            switch (this.m_saveMode)
            {
                // New slip: GetNewRow adds a default row, and the deal date is set to the date
                // part of today's text.
                case SaveMode.ADDNEW:
                    switch (this.m_BizMode)
                    {
                        case BizMode.BUY:
                            this.Title = this.Title.Replace("입출금전표", "출금전표");
                            break;
                        case BizMode.SALE:
                            this.Title = this.Title.Replace("입출금전표", "입금전표");
                            break;
                    }
                    this.Title += "- 『신규등록』";
                    this.m_dbObject.GetNewRow(this.m_dtTable);
                    this.m_dtTable.Rows[0]["dealdate"] = System.DateTime.Today.ToString().Substring(0, 10);

                    // Deal type choice for a new slip. A fixed type, or the default-on
                    // chkDealTypeUse, uses the saved cmbDealType. Otherwise the last used method
                    // is used, if it is set and found in code dictionary category 6; failing that,
                    // the saved cmbDealType.
                    if (m_cfgForm.GetValue("chkDealTypeFix", false.ToString()) == true.ToString())
                    {
                        cmbDealType.SelectedValue = m_cfgForm.GetValue("cmbDealType", "0");
                    }
                    else
                    {
                        // "새 입력을 시작할 때 마지막 결제방법 고정"체크 안되어 있을 때 
                        if (m_cfgForm.GetValue("chkDealTypeUse", true.ToString()) == true.ToString())
                        {
                            // 1.새 입력을 시작할 때 마지막 결제방법 고정 -> "신규등록시 마지막 결제방법으로 고정"사용 
                            cmbDealType.SelectedValue = m_cfgForm.GetValue("cmbDealType", "0");
                        }
                        else if (m_cfgForm.GetValue("마지막결제방법", "") == "")
                        {
                            cmbDealType.SelectedValue = m_cfgForm.GetValue("cmbDealType", "0");
                        }
                        else if (CodeDictionaryTable.GetNameOrCode(GVar.Db, 6, m_cfgForm.GetValue("마지막결제방법", ""), false, true) == "")
                        {
                            cmbDealType.SelectedValue = m_cfgForm.GetValue("cmbDealType", "0");
                        }
                        else
                        {
                            // 2.마지막 결제방법으로 고정
                            cmbDealType.SelectedValue = int.Parse(m_cfgForm.GetValue("마지막결제방법", ""));
                        }
                    }
                    // The row takes the combobox selection so that RefreshData selects it again.
                    this.m_dtTable.Rows[0]["dealtype"] = this.cmbDealType.SelectedValue;
                    this.m_dtTable.Rows[0]["input_type"] = DataInputPath.BASIC;
                    this.m_dtTable.Rows[0]["ccode"] = DBNull.Value;


                    // Charge code 0 with the name 미지정 is the "no employee" value; AssignData
                    // writes 0 again when no employee is picked.
                    this.m_dtTable.Rows[0]["charge_code"] = 0;
                    this.m_dtTable.Rows[0]["charge_name"] = "미지정";
                    if (m_BizMode == BizMode.SALE)
                    {
                        this.m_dtTable.Rows[0]["car_code"] = DBNull.Value;
                    }

                    // Accepting the defaults makes them the Original version, so Window_Closing
                    // sees Modified only after user edits and AssignData can compare the deal type
                    // with the default.
                    this.m_dtTable.Rows[0].AcceptChanges();
                    this.m_dtTable_Copy = this.m_dtTable.Copy();
                    break;
                // Edit: the row and its rollback copy were already made by LoadDataTable.
                case SaveMode.EDIT:
                    switch (this.m_BizMode)
                    {
                        case BizMode.BUY:
                            this.Title = this.Title.Replace("입출금전표", "출금전표");
                            break;
                        case BizMode.SALE:
                            this.Title = this.Title.Replace("입출금전표", "입금전표");
                            break;
                    }
                    this.Title += "- 『수정』";
                    break;
            }

            // The continue-saving options appear only for new slips opened by a caller that allows
            // continuing.
            if (this.m_saveMode == SaveMode.ADDNEW && this.IsShowContinue)
            {
                this.chkContinueSave.Visibility = Visibility.Visible;
                if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
                {
                    this.chkContinueSave.IsChecked = false;
                }
                else
                {
                    this.chkContinueSave.IsChecked = true;
                }

                this.chkKeepData.Visibility = Visibility.Visible;
            }
            else
            {
                this.chkContinueSave.Visibility = Visibility.Collapsed;
                this.chkKeepData.Visibility = Visibility.Collapsed;
            }

            // Both popup options are stored as bool text and parsed with bool.Parse.
            this.m_bNotPopupOnFuture = bool.Parse(m_cfgForm.GetValue("입출금전표_미래일자팝업제외", false.ToString()));

            this.m_bShowPopupOnPast = bool.Parse(GMod.GetUserConfig(m_cfgSetting.GetID().ToString(), 1).GetValue("입출금전표_과거일자팝업표시", false.ToString()));

            // Fills every control from m_dtTable.Rows[0].
            if (!this.RefreshData())
            {
                this.Close();
                return;
            }

            // Each chk*Skip setting restores the checkbox and sets IsTabStop on its fields, so
            // tabbing passes over the skipped inputs.
            if (m_cfgForm.GetValue("chkBaseDay", false.ToString()) == false.ToString())
            {
                this.chkBaseDay.IsChecked = false;
            }
            else
            {
                this.chkBaseDay.IsChecked = true;
            }
            if (m_cfgForm.GetValue("chkPrevBaln", false.ToString()) == false.ToString())
            {
                this.chkPrevBaln.IsChecked = false;
            }
            else
            {
                this.chkPrevBaln.IsChecked = true;
            }

            if (m_cfgForm.GetValue("chkDealTypeFix", false.ToString()) == false.ToString())
            {
                this.chkDealTypeFix.IsChecked = false;
            }
            else
            {
                this.chkDealTypeFix.IsChecked = true;
            }
            ControlsUtil.SetTabStop(dtpDealdate, true);

            if (m_cfgForm.GetValue("chkAmountSkip", false.ToString()) == false.ToString())
            {
                this.chkAmountSkip.IsChecked = false;
                this.txtAmount.IsTabStop = true;
            }
            else
            {
                this.chkAmountSkip.IsChecked = true;
                this.txtAmount.IsTabStop = false;

            }

            if (m_cfgForm.GetValue("chkDcSkip", false.ToString()) == false.ToString())
            {
                this.chkDcSkip.IsChecked = false;
                this.txtDc.IsTabStop = true;
                this.txtDc_rate.IsTabStop = true;
            }
            else
            {
                this.chkDcSkip.IsChecked = true;
                this.txtDc.IsTabStop = false;
                this.txtDc_rate.IsTabStop = false;
            }

            if (m_cfgForm.GetValue("chkRemarksSkip", false.ToString()) == false.ToString())
            {
                this.chkRemarksSkip.IsChecked = false;
                this.txtRemarks.IsTabStop = true;
            }
            else
            {
                this.chkRemarksSkip.IsChecked = true;
                this.txtRemarks.IsTabStop = false;
            }

            if (m_cfgForm.GetValue("chkUsersTypeSkip", false.ToString()) == false.ToString())
            {
                this.chkUsersTypeSkip.IsChecked = false;
                ControlsUtil.SetTabStop(this.cmbUsersType, true);
            }
            else
            {
                this.chkUsersTypeSkip.IsChecked = true;
                ControlsUtil.SetTabStop(this.cmbUsersType, false);
            }

            if (m_cfgForm.GetValue("chkNoneSkip", false.ToString()) == false.ToString())
            {
                this.chkNoneSkip.IsChecked = false;
                this.txtDealNum.IsTabStop = true;
                this.txtSaleNum.IsTabStop = true;
            }
            else
            {
                this.chkNoneSkip.IsChecked = true;
                this.txtDealNum.IsTabStop = false;
                this.txtSaleNum.IsTabStop = false;
            }

            if (m_cfgForm.GetValue("chkOffsetSkip", false.ToString()) == false.ToString())
            {
                this.chkOffsetSkip.IsChecked = false;
                this.btnOffset.IsTabStop = true;
                this.txtOffset.IsTabStop = true;
            }
            else
            {
                this.chkOffsetSkip.IsChecked = true;
                this.btnOffset.IsTabStop = false;
                this.txtOffset.IsTabStop = false;
            }

            if (m_cfgForm.GetValue("chkEmployeesSkip", false.ToString()) == false.ToString())
            {
                this.chkEmployeesSkip.IsChecked = false;
                this.fbEmployees.IsTabStop = true;
            }
            else
            {
                this.chkEmployeesSkip.IsChecked = true;
                this.fbEmployees.IsTabStop = false;
            }

            if (m_cfgForm.GetValue("chkIncludeSale", false.ToString()) == false.ToString())
            {
                this.chkIncludeSale.IsChecked = false;
            }
            else
            {
                this.chkIncludeSale.IsChecked = true;
            }

            // Previous-balance autofill, include-linked and the help button apply only to new
            // slips.
            if (this.m_saveMode == SaveMode.EDIT)
            {
                this.chkPrevBaln.Visibility = Visibility.Collapsed;
                this.chkIncludeSale.Visibility = Visibility.Collapsed;
                this.btnCate.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.chkPrevBaln.Visibility = Visibility.Visible;
                this.chkIncludeSale.Visibility = Visibility.Visible;
                this.btnCate.Visibility = Visibility.Visible;
            }
            // edit 모드처리
            if (this.m_saveMode == SaveMode.EDIT)
            {
                // Edit: loads the customer's balance to fill before and present, and fixes the
                // deal type so the stored payment method cannot be changed.
                this.GetRecvPayPrice(this.fbCustomers.Code);
                this.chkDealTypeFix.IsChecked = true;
            }

            // Points apply only to SALE with the point option on. There the point button and the
            // save-point field replace the amount-skip checkbox.
            if (this.m_bPointUseYn)
            {
                if (this.m_BizMode == BizMode.SALE)
                {
                    this.chkAmountSkip.Visibility = Visibility.Collapsed;
                    this.btnPoint.Visibility = Visibility.Visible;
                    this.txtSavepoint.Visibility = Visibility.Visible;
                }
                else
                {
                    this.chkAmountSkip.Visibility = Visibility.Visible;
                    this.btnPoint.Visibility = Visibility.Collapsed;
                    this.txtSavepoint.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.chkAmountSkip.Visibility = Visibility.Visible;
                this.btnPoint.Visibility = Visibility.Collapsed;
                this.txtSavepoint.Visibility = Visibility.Collapsed;
            }

            this.dpTaxRefund.Visibility = Visibility.Collapsed;

            // A preset key links a master or customer at load (see SetResult). It is then cleared,
            // and the jump-to-manage-screen button is shown.
            if (m_SaleBuyCode != -1 && m_SaleBuyCode != 0)
            {
                tempcode = m_SaleBuyCode;
                SetResult(m_SaleBuyCode, m_bSaleYn, m_CarCode);
                m_SaleBuyCode = -1;
                this.btnMoveMain.Visibility = Visibility.Visible;
            }
            else
            {
                if (this.m_saveMode == SaveMode.ADDNEW)
                {
                    // The default DateTime formats as 0001-01-01, which means the caller passed no
                    // date.
                    if (m_bDealdateParam.ToString("yyyy-MM-dd") != "0001-01-01")
                    {
                        this.dtpDealdate.EditValue = m_bDealdateParam;
                        m_bDealdateParam = new DateTime();
                    }
                    this.ComplexView(false);
                }
                else
                {
                    // For an existing slip, the wide complex layout is used only when CheckComplex
                    // finds a group number.
                    if (this.CheckComplex(this.Nidx))
                    {
                        this.ComplexView(true);
                    }
                    else
                    {
                        this.ComplexView(false);
                    }
                }
                this.btnMoveMain.Visibility = Visibility.Collapsed;
            }

            // Grid columns must be styled before the complex rows are bound.
            this.InitSpread();
            // 복합결제 로딩
            if (this.m_saveMode == SaveMode.EDIT)
            {
                // Loads the group rows and focuses the grid row of the current slip when the group
                // has more than one.
                this.LoadDataComplexTable();
                if (m_dtTable_Complex != null)
                {
                    if (m_dtTable_Complex.Rows.Count > 1)
                    {
                        this.MoveComplexSelectRow();
                    }
                }
            }
            // From here on, selecting a grid row loads that slip.
            this.m_bComplexSelectYn = true;

            // A slip dated on or before the closing date is read-only: Save and the date picker
            // are disabled and the closing caption is shown.
            if (System.DateTime.Compare(this.dtpDealdate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                this.btnSave.IsEnabled = false;
                this.lblClosingCaption.Visibility = Visibility.Visible;
                this.dtpDealdate.IsEnabled = false;
            }

            // Button states depend on mode and group size and must be set after the complex rows
            // are loaded.
            this.SetTotalDisPlay();

            this.Setting_DealTypeFix();

            this.AutoBankcode();

            this.AutoCardcode();

            // Remembers the loaded amount and card fee so Save_After can remove the old card
            // receipt.
            if (!string.IsNullOrEmpty(txtAmount.Text))
            {
                this.m_fOldAmount = double.Parse(txtAmount.Text);
            }
            else
            {
                this.m_fOldAmount = 0;
            }

            if (!string.IsNullOrEmpty(txtChargeCard.Text))
            {
                this.m_fOldFee = double.Parse(txtChargeCard.Text);
            }
            else
            {
                this.m_fOldFee = 0;
            }

            // Skip-close-confirmation option from the config named after m_Title_Name without
            // underscores, such as "RecvPayManageUCSALE".
            this.m_bNoCancelMsgYn = bool.Parse(GMod.GetUserConfig(m_Title_Name.Replace("_", ""), 1).GetValue("입출금전표_닫기확인메시지생략", false.ToString()));


            // Printing is offered only for saved SALE slips.
            if (m_BizMode == BizMode.SALE && m_saveMode == SaveMode.EDIT)
            {
                this.btnPrint.Visibility = Visibility.Visible;
                // Compares btnMoveMain's visibility with the window's own; when they match, the
                // print button gets a left margin.
                if (btnMoveMain.Visibility == this.Visibility)
                {
                    btnPrint.Margin = new Thickness(5, 0, 0, 0);
                }
            }
            else
            {
                this.btnPrint.Visibility = Visibility.Collapsed;
            }

            // BUY labels the party as a trading partner; SALE labels it as a customer.
            switch (m_BizMode)
            {
                case BizMode.BUY:
                    gbCustomer.Header = "거래처 정보";
                    lbCustomer.Content = "거래처:";
                    break;
                case BizMode.SALE:
                    gbCustomer.Header = "고객 정보";
                    lbCustomer.Content = "고객:";
                    break;
            }
        }

        /// <summary>
        /// Sets enabled states from the mode and the complex group size. With no group (null or
        /// zero rows), Save and the split-view button work and the complex buttons do not. With one
        /// or more rows, Save is off, the customer is locked and new and delete splits are on.
        /// </summary>
        private void SetTotalDisPlay()
        {
            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.cmbDealType.IsEnabled = true;
                    this.chkDealTypeFix.IsEnabled = true;
                    this.dcp_StartLocation.Visibility = Visibility.Visible;
                    break;
                case SaveMode.EDIT:
                    if (m_BizMode == BizMode.SALE) // 정비에서 왔으면 지운다
                    {
                        this.dcp_StartLocation.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
            // A fixed deal type disables the combobox in either mode.
            if (this.m_cfgForm.GetValue("chkDealTypeFix", false.ToString()) == true.ToString())
            {
                this.cmbDealType.IsEnabled = false;
            }
            this.btnFindSaleNum.IsEnabled = true;
            this.btnFindSaleCancel.IsEnabled = true;

            // The customer stays editable only while no master is linked; the group branches below
            // can override this.
            if (this.m_iMasterIndex == -1)
            {
                this.fbCustomers.IsEnabled = true;
            }
            else
            {
                this.fbCustomers.IsEnabled = false;
            }

            if (this.m_dtTable_Complex == null)
            {
                this.btnComplexNew.IsEnabled = false;
                this.btnComplexDelete.IsEnabled = false;
                this.btnSaveView.IsEnabled = true;

                this.fbCustomers.IsEnabled = true;
                this.btnSave.IsEnabled = true;

                // On a linked SALE slip being edited, an amount different from the deal price
                // opens the split view and starts a new split for the rest. Deal 100000 with
                // amount 60000 clicks btnSaveView and then btnComplexNew.
                if (this.m_bSaleYn && m_saveMode == SaveMode.EDIT)
                {
                    double dDealPrace = double.Parse(this.txtDealPrice.Text.ToString());
                    double dAmount = double.Parse(this.txtAmount.Text.ToString());
                    if (dDealPrace != dAmount)
                    {
                        this.btnSaveView.Visibility = Visibility.Visible;
                        this.btnComplexNew.IsEnabled = true;
                        ControlsUtil.PerformClick(btnSaveView);
                        ControlsUtil.PerformClick(btnComplexNew);
                        // The remaining-amount split is already started, so the other states are
                        // left as the clicks set them.
                        return;
                    }
                }
            }
            else
            {
                if (this.m_dtTable_Complex.Rows.Count == 0)
                {
                    this.btnComplexNew.IsEnabled = false;
                    this.btnComplexDelete.IsEnabled = false;
                    this.btnSaveView.IsEnabled = true;

                    this.fbCustomers.IsEnabled = true;
                    this.btnSave.IsEnabled = true;
                }
                else if (this.m_dtTable_Complex.Rows.Count == 1)
                {
                    this.btnComplexNew.IsEnabled = true;
                    this.btnComplexDelete.IsEnabled = true;
                    this.btnSaveView.IsEnabled = false;

                    this.fbCustomers.IsEnabled = false;
                    this.btnSave.IsEnabled = false;

                }
                else if (this.m_dtTable_Complex.Rows.Count > 1)
                {
                    this.btnComplexNew.IsEnabled = true;
                    this.btnComplexDelete.IsEnabled = true;
                    this.btnSaveView.IsEnabled = false;

                    this.fbCustomers.IsEnabled = false;
                    this.btnSave.IsEnabled = false;

                    if (this.m_bSaleYn && m_saveMode == SaveMode.EDIT)
                    {
                        double dDealPrace = double.Parse(this.txtDealPrice.Text.ToString());
                        // For a group, the amounts of all splits are compared with the deal price
                        // instead of the single amount field.
                        double dAmount = double.Parse(this.m_dtTable_Complex.Compute("Sum(total)", "").ToString());
                        if (dDealPrace != dAmount)
                        {
                            this.btnSaveView.Visibility = Visibility.Visible;
                            this.btnComplexNew.IsEnabled = true;
                            ControlsUtil.PerformClick(btnSaveView);
                            ControlsUtil.PerformClick(btnComplexNew);
                        }
                    }
                }
            }
        }

        /// <summary>SpreadSheet Init</summary>
        private void InitSpread()
        {
            // Amount, discount and total columns use the configured decimals and get sum footers.
            this.dataGrid1.SetMjStyle(
                this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.STYLE_EXTEND);

            this.dataGrid1.SetColumnTypeNumber("amount", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
            this.dataGrid1.SetColumnTypeNumber("total", GVar.ConfigDB.OptAmtDecNum);

            this.dataGrid1.AddTotalSummary("amount", GVar.ConfigDB.OptAmtDecNum, DevExpress.Data.SummaryItemType.Sum);
            this.dataGrid1.AddTotalSummary("dc", GVar.ConfigDB.OptAmtDecNum, DevExpress.Data.SummaryItemType.Sum);
            this.dataGrid1.AddTotalSummary("total", GVar.ConfigDB.OptAmtDecNum, DevExpress.Data.SummaryItemType.Sum);
        }

        #endregion

        #region 닫기 및 종료이벤트 처리기 =========================

        /// <summary>
        /// Without input or edit permission, the window closes without asking and only saves its
        /// settings. Otherwise, unless the close was forced or a save set DialogResult, AssignData
        /// refreshes the row. The user is asked when it is Modified and has a changed customer or a
        /// nonzero amount or discount.
        /// </summary>
        private void Window_Closing(
            object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                if (!GVar.Auth.CheckAuth(this.m_Title_Name, AuthorityType.INPUT, false, true, false))
                {
                    GMod.WindowClosingCommon(this, m_cfgForm);
                    return;
                }
            }
            else if (this.m_saveMode == SaveMode.EDIT)
            {
                if (!GVar.Auth.CheckAuth(this.m_Title_Name, AuthorityType.EDIT, false, true, false))
                {
                    GMod.WindowClosingCommon(this, m_cfgForm);
                    return;
                }
            }

            if (this.m_sComplexNum == "")
            {
                if (!m_bCloseCompulsoin)
                {
                    if (this.DialogResult != true)
                    {
                        // AssignData copies the controls into the row, so RowState shows whether
                        // anything differs from the accepted values.
                        if (this.AssignData())
                        {
                            if (this.m_dtTable.Rows[0].RowState == DataRowState.Modified)
                            {
                                // A row whose customer equals the preset code, with zero amount
                                // and discount, closes without asking.
                                if (this.fbCustomers.Code != tempcode.ToString() || txtAmount.Value != 0 || txtDc.Value != 0)
                                {
                                    if (!m_bNoCancelMsgYn)
                                    {
                                        if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                                        {
                                            e.Cancel = true;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Saves window settings on every close that is not cancelled.
                GMod.WindowClosingCommon(this, this.m_cfgForm);
            }
            else
            {
                if (!m_bCloseCompulsoin)
                {
                    if (this.DialogResult != true)
                    {
                        if (this.AssignData())
                        {
                            if (this.m_dtTable.Rows[0].RowState == DataRowState.Modified)
                            {
                                if (this.fbCustomers.Code != tempcode.ToString() || txtAmount.Value != 0 || txtDc.Value != 0)
                                {
                                    if (!m_bNoCancelMsgYn)
                                    {
                                        if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                                        {
                                            e.Cancel = true;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                GMod.WindowClosingCommon(this, this.m_cfgForm);

                // When the group is left with one slip, DeleteComplexNum removes the group number
                // from it.
                if(m_dtTable_Complex.Rows.Count == 1)
                {
                    DeleteComplexNum();
                }
            }
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Tells the caller that group slips were written even though this dialog itself did
            // not save.
            if(m_bComplexChangeYn)
            {
                this.DialogResult = true;
            }
        }
        #endregion

        #region 테이블 및 기타 함수 ================================
        /// <summary> 도메인 객체와 데이타베이스 간의 연동 테이블'을 초기화'시키는 함수 </summary>
        /// <param name="_code"> 조회할 해당 코드 </param>
        private bool LoadDataTable(string _code)
        {
            // Builds the slip query with customer, employee, card and bankbook names. oldtot and
            // oldpoint give the stored totals for reversal. cur_arrear and cur_recvbl are net in
            // opposite directions: arrear 300 and recvbl 100 yield cur_arrear 200 and cur_recvbl
            // -100.
            string sqlSelect = "select ";
            sqlSelect += " m.nidx, m.dealdate, ";
            sqlSelect += " m.ocode, m.ccode, c.comp_alias, c.comp_name, ";
            sqlSelect += " m.amount, m.total, m.dc, m.dealtype, ";
            sqlSelect += " m.fee, m.subcode, m.submemo, ";
            sqlSelect += " m.expiredate, m.charge_code, ";
            sqlSelect += " e3.name as charge_name, m.remarks, ";
            sqlSelect += " m.dealidx, m.input_type, ";
            sqlSelect += " m.card_code, cc.name as card_name, ";
            sqlSelect += " m.bankbook_code, bb.name as bank_name, ";
            sqlSelect += " m.`savepoint`, ";
            sqlSelect += " m.usepoint, ";
            sqlSelect += " m.amount + m.dc + m.usepoint as oldtot, ";
            sqlSelect += " m.usepoint - m.`savepoint` as oldpoint, ";
            // changemoney, cancel_flag, depositor_name and car_code exist only in the receive
            // table query.
            if (m_BizMode == BizMode.SALE)
            {
                sqlSelect += " m.changemoney,";
            }
            sqlSelect += " m.data_creator, e2.name as data_creator_name, ";
            sqlSelect += " m.data_updater, e1.name as data_updater_name, ";
            sqlSelect += " m.data_updated, m.data_created,";
            sqlSelect += " c.cur_arrear - c.cur_recvbl as cur_arrear"; //미수(매출), 미불(매입) 계산
            sqlSelect += ", c.cur_recvbl - c.cur_arrear  as cur_recvbl"; //미수(매출), 미불(매입) 계산
            sqlSelect += ", m.userstype";
            sqlSelect += " ,m.b_logcode";
            if (m_BizMode == BizMode.SALE)
            {
                sqlSelect += ", m.cancel_flag, m.bf_recvbl_back, m.pos_close_key";
            }
            sqlSelect += " , m.dealnum_recv";
            if (m_BizMode == BizMode.SALE)
            {
                sqlSelect += " , m.depositor_name";
                sqlSelect += ", m.car_code";
            }
            // The inner join with customers means a slip without a matching customer returns no
            // row.
            sqlSelect += " from " + MainTable + " m ";
            sqlSelect += " inner join customers c on m.ccode = c.code ";
            sqlSelect += " left join employees e1 on m.data_updater = e1.code ";
            sqlSelect += " left join employees e2 on m.data_creator = e2.code ";
            sqlSelect += " left join employees e3 on m.charge_code = e3.code ";
            sqlSelect += " LEFT JOIN credit_card cc on m.card_code = cc.nidx ";
            sqlSelect += " LEFT JOIN bankbook bb on m.bankbook_code = bb.nidx ";
            sqlSelect += " where m.nidx = " + _code;
            // With Nidx "-1" the result has the columns but no rows, which GetNewRow then fills.
            this.m_dtTable = GVar.Db.GetDataTable(sqlSelect);
            if (this.m_dtTable == null)
            {
                return false;
            }

            if (this.m_saveMode == SaveMode.EDIT)
            {
                // Only edit takes the rollback copy here; ADDNEW takes it after accepting its
                // defaults.
                this.m_dtTable_Copy = this.m_dtTable.Copy();
            }
            return true;
        }

        /// <summary>
        /// Pushes Rows[0] into the controls; the table must already hold exactly the slip row.
        /// </summary>
        private bool RefreshData()
        {
            DataRow dr = m_dtTable.Rows[0];

            // Stops the date change handler from running closing checks and balance reloads for
            // the stored date.
            this.m_bNoDateEvent = true;
            this.dtpDealdate.EditValue = GMod.ConvertToDateTime(dr["dealdate"]);
            this.m_bNoDateEvent = false;

            this.m_dOldDealdate = this.dtpDealdate.DateTime;
            // A deal type marked hidden in code dictionary category 6 is missing from the combobox
            // list. AddItemToComboBox adds it so an old slip can still show it.
            DataRow dr_dealtype = GVar.Db.GetDataRow(string.Format("SELECT * FROM code_dictionary WHERE cate_code = 6 and code = {0}",
                int.Parse(dr["dealtype"].ToString())));
            if (dr_dealtype != null)
            {
                //콤보박스 숨김처리된 부분 체크해주기
                if (dr_dealtype["hidden"].ToString() == "True")
                {
                    AddItemToComboBox(dr_dealtype["code"].ToString(), dr_dealtype["name"].ToString());
                }
            }
            cmbDealType.SelectedValue = int.Parse(dr["dealtype"].ToString());

            // Must run before the fee fields below, since it sets m_PaymentType from the selected
            // deal type.
            this.Display_Setting();

            // 거래처
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // An existing slip shows its customer and remembers its code and points so later
                // changes can be reversed.
                fbCustomers.SetTextCode(dr["ccode"].ToString(), dr["comp_name"].ToString());
                m_ccode = dr["ccode"].ToString();
                dBfUsePoint = double.Parse(m_dtTable.Rows[0]["usepoint"].ToString());
                dBFSavePoint = double.Parse(m_dtTable.Rows[0]["savepoint"].ToString());
                if (m_BizMode == BizMode.SALE)
                {
                    fbCustomerCar.FindNameByCode(dr["car_code"].ToString(), GVar.Db);
                }
            }
            else
            {
                // A new slip starts with empty customer and car boxes.
                fbCustomers.SetTextCode(DBNull.Value, DBNull.Value);
                m_ccode = string.Empty;
                if (m_BizMode == BizMode.SALE)
                {
                    fbCustomerCar.SetTextCode(DBNull.Value, DBNull.Value);
                }
            }

            // 담당직원
            if (m_saveMode == SaveMode.ADDNEW)
            {
                fbEmployees.ClearTextAndCode();
            }
            else
            {
                fbEmployees.SetTextCode(dr["charge_code"].ToString(), dr["charge_name"].ToString());
            }

            // 출금액
            this.txtAmount.Text = dr["amount"].ToString();
            this.txtDc.Text = dr["dc"].ToString();
            this.txtSavepoint.Text = dr["savepoint"].ToString();
            this.txtUsepoint.Text = dr["usepoint"].ToString();

            //전미수
            this.txtTotal.Text = dr["total"].ToString();
            // Saves the stored total and the reversal values: a slip with amount 100, dc 10 and
            // usepoint 5 gives oldtot 115.
            this.m_Total = double.Parse(dr["total"].ToString());
            this.m_fOldTot = double.Parse(dr["oldtot"].ToString());
            this.m_fOldPoint = double.Parse(dr["oldpoint"].ToString());

            //사용유형
            cmbUsersType.SelectedValue = dr["userstype"].ToString();

            // 현미수
            switch (this.m_BizMode)
            {
                // The present balance shows the net column that matches the mode.
                case BizMode.BUY:
                    this.txtPresent.Text = dr["cur_arrear"].ToString();
                    break;
                case BizMode.SALE:
                    this.txtPresent.Text = dr["cur_recvbl"].ToString();
                    break;
            }

            // 비고
            txtRemarks.Text = dr["remarks"].ToString();

            // Sheet
            this.txtSaleNum.Text = dr["dealidx"].ToString();
            // Saves the linked number for IsValid's check for a changed link.
            this.m_sOldDealNo = this.txtSaleNum.Text;

            if (m_BizMode == BizMode.SALE)
            {
                // Depositor name exists only for receipts; BUY hides the field.
                txtDepositorName.Text = dr["depositor_name"].ToString();
            }
            else
            {
                this.dpDepositorName.Visibility = Visibility.Collapsed;
            }

            //카드 추가
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // CRCard_Validate recomputes the fee and pay date from the card's current rate.
                // For card slips, the stored fee and expiry date are written over them just below.
                fbCRCard.SetTextCode(dr["card_code"].ToString(), dr["card_name"].ToString());
                this.CRCard_Validate(dr["card_code"].ToString());
            }
            else
            {
                fbCRCard.SetTextCode(DBNull.Value, DBNull.Value);
            }

            //계좌추가
            if (m_saveMode != SaveMode.ADDNEW)
            {
                this.fbBankbook.SetTextCode(dr["bankbook_code"].ToString(), dr["bank_name"].ToString());
            }
            else
            {
                this.fbBankbook.SetTextCode(DBNull.Value, DBNull.Value);
            }

            // The fee goes to the card or bank field, depending on the payment type, and the
            // expiry date applies to card and other non-cash types.
            if (this.m_PaymentType == PaymentType.CREDIT_CARD)
            {
                this.txtChargeCard.Text = dr["fee"].ToString();
                this.dtpPaydate.EditValue = GMod.ConvertToDateTime(dr["expiredate"]);
            }
            else if (this.m_PaymentType == PaymentType.BANK_BOOK)
            {
                this.txtChargeBank.Text = dr["fee"].ToString();
            }
            else if (this.m_PaymentType != PaymentType.CASH)
            {
                this.dtpPaydate.EditValue = GMod.ConvertToDateTime(dr["expiredate"]);
            }

            // 작성자, 수정자
            if (m_saveMode != SaveMode.ADDNEW)
            {
                // Creator and updater details are shown only for stored slips.
                this.txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_created"]);
                this.txtDataCreatorName.Text = dr["data_creator_name"].ToString();
                this.txtDataCreator.Text = string.Format(" ({0})", dr["data_creator"]);

                this.txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", dr["data_updated"]);
                this.txtDataUpdaterName.Text = dr["data_updater_name"].ToString();
                this.txtDataUpdater.Text = string.Format(" ({0})", dr["data_updater"]);
            }
            // An empty dealidx leaves the slip unlinked with the master search enabled. A linked
            // slip disables the search and sets the one-shot m_NoSetDealPriceYn.
            if (dr["dealidx"].ToString() == "")
            {
                this.m_iMasterIndex = -1;
                this.btnFindSaleNum.IsEnabled = true;
                this.btnFindSaleCancel.IsEnabled = true;
            }
            else
            {
                this.btnFindSaleNum.IsEnabled = false;
                this.btnFindSaleCancel.IsEnabled = false;
                this.m_iMasterIndex = int.Parse(dr["dealidx"].ToString());
                this.m_NoSetDealPriceYn = true;
            }
            // Loads the linked deal price, or resets it to 0 when there is no link.
            FindDealTotalByDealNum();

            return true;
        }
        /// <summary>Data Assign 함수</summary>
        private bool AssignData()
        {
            // Copies controls into Rows[0] through TableBase.ChangedAssign; it always returns
            // true. The row's Modified state is read first, because the recomputed balance column
            // alone must not make an unchanged row look edited.
            bool bisModify = false;

            DataRow drSelect = m_dtTable.Rows[0];

            if (drSelect.RowState == DataRowState.Modified)
            {
                bisModify = true;
            }

            // 미수 or 미불
            if (this.fbCustomers.Code != "")
            {
                // Writes the customer's balance after this slip, computed by Get_cur, into the
                // matching net column.
                switch (this.m_BizMode)
                {
                    case BizMode.BUY:
                        TableBase.ChangedAssign(drSelect, "cur_arrear",
                            this.Get_cur(this.fbCustomers.Code));
                        break;
                    case BizMode.SALE:
                        TableBase.ChangedAssign(drSelect, "cur_recvbl",
                            this.Get_cur(this.fbCustomers.Code));
                        break;
                }

                // If the row was unchanged before, the balance write is accepted so RowState stays
                // Unchanged.
                if (!bisModify)
                {
                    this.m_dtTable.Rows[0].AcceptChanges();
                }
            }

            //추가일때 구분값	
            if (this.m_saveMode != SaveMode.ADDNEW)
            {
                // Stored slips keep their key in the row for the update.
                TableBase.ChangedAssign(drSelect, "nidx", this.Nidx);
            }

            // With shared customers the slip stays in m_iOcode. Otherwise an edit that changes the
            // customer moves the slip to the new customer's office.
            if (GVar.ConfigDB.AddonCustShare)
            {
                TableBase.ChangedAssign(drSelect, "ocode", m_iOcode);
            }
            else
            {
                if (m_saveMode != SaveMode.ADDNEW)
                {
                    if (!drSelect["ccode"].ToString().Equals(fbCustomers.Code))
                    {
                        this.m_iOcode = GetCustomerOcode(fbCustomers.Code);

                        TableBase.ChangedAssign(drSelect, "ocode", m_iOcode);
                    }
                }
            }

            // 출금일자
            TableBase.ChangedAssign(drSelect, "dealdate", this.dtpDealdate.EditValue);

            // 거래처 코드. 매출화면에서는 코드의 존재를 보장한다고 판단, 코드는 UI상 셋팅이 불가능하므로
            // 이곳에서 셋팅합니다.
            if (this.fbCustomers.Code != "")
            {
                // An empty customer box becomes DBNull; IsValidInput decides whether that is
                // allowed.
                TableBase.ChangedAssign(drSelect, "ccode", this.fbCustomers.Code);
            }
            else
            {
                TableBase.ChangedAssign(drSelect, "ccode", DBNull.Value);
            }

            if (m_BizMode == BizMode.SALE)
            {
                if (this.fbCustomerCar.Code != "")
                {
                    TableBase.ChangedAssign(drSelect, "car_code", this.fbCustomerCar.Code);
                }
                else
                {
                    TableBase.ChangedAssign(drSelect, "car_code", DBNull.Value);
                }
            }

            // 결제방식
            TableBase.ChangedAssign(drSelect, "dealtype", this.cmbDealType.SelectedValue);

            // Original exists because the row was accepted after loading. A changed deal type
            // clears all card, bankbook and memo fields, so a switch from card to cash does not
            // keep the card code.
            if (drSelect["dealtype", DataRowVersion.Original].ToString() != drSelect["dealtype", DataRowVersion.Current].ToString())
            {
                TableBase.ChangedAssign(drSelect, "submemo", "");
                TableBase.ChangedAssign(drSelect, "subcode", "");
                TableBase.ChangedAssign(drSelect, "card_code", DBNull.Value);
                TableBase.ChangedAssign(drSelect, "bankbook_code", DBNull.Value);
                TableBase.ChangedAssign(drSelect, "expiredate", DBNull.Value);
            }

            // 출금액 입금액
            TableBase.ChangedAssign(drSelect, "amount", this.txtAmount.Value);
            TableBase.ChangedAssign(drSelect, "dc", this.txtDc.Value);
            TableBase.ChangedAssign(drSelect, "savepoint", this.txtSavepoint.Value);
            TableBase.ChangedAssign(drSelect, "usepoint", this.txtUsepoint.Value);
            TableBase.ChangedAssign(drSelect, "total", this.txtTotal.Value);

            // 부가입력
            if (this.m_PaymentType == PaymentType.CREDIT_CARD)
            {
                // For card payments, the card code is written to card_code and subcode, and the
                // card name to submemo.
                TableBase.ChangedAssign(drSelect, "fee", this.txtChargeCard.Value);
                if (this.fbCRCard.Code != "")
                {
                    TableBase.ChangedAssign(drSelect, "card_code", this.fbCRCard.Code);
                    TableBase.ChangedAssign(drSelect, "subcode", this.fbCRCard.Code);
                    TableBase.ChangedAssign(drSelect, "submemo", this.fbCRCard.Text);
                }
                else
                {
                    TableBase.ChangedAssign(drSelect, "card_code", DBNull.Value);
                }
                TableBase.ChangedAssign(drSelect, "expiredate", this.dtpPaydate.EditValue);
            }
            else if (this.m_PaymentType == PaymentType.BANK_BOOK)
            {
                // For bankbook payments, the bankbook code and name go to bankbook_code, subcode
                // and submemo.
                TableBase.ChangedAssign(drSelect, "fee", this.txtChargeBank.Value);

                if (this.fbBankbook.Code != "")
                {
                    TableBase.ChangedAssign(drSelect, "bankbook_code", this.fbBankbook.Code);
                    TableBase.ChangedAssign(drSelect, "subcode", this.fbBankbook.Code);
                    TableBase.ChangedAssign(drSelect, "submemo", this.fbBankbook.Text);
                }
                else
                {
                    TableBase.ChangedAssign(drSelect, "bankbook_code", DBNull.Value);
                }
            }

            // 담당자
            if (this.fbEmployees.Code != "")
            {
                // An empty employee box is stored as charge code 0.
                TableBase.ChangedAssign(drSelect, "charge_code", this.fbEmployees.Code);
            }
            else
            {
                TableBase.ChangedAssign(drSelect, "charge_code", 0);
            }

            // 비고
            TableBase.ChangedAssign(drSelect, "remarks", this.txtRemarks.Text);

            // Sheet
            if (this.txtSaleNum.Text != "")
            {
                // An empty link number is stored as DBNull, which unlinks the slip.
                TableBase.ChangedAssign(drSelect, "dealidx", this.txtSaleNum.Text);
            }
            else
            {
                TableBase.ChangedAssign(drSelect, "dealidx", DBNull.Value);
            }

            //사용유형
            TableBase.ChangedAssign(drSelect, "userstype", this.cmbUsersType.Text);

            if (this.m_BizMode == BizMode.SALE)
            {
                TableBase.ChangedAssign(drSelect, "depositor_name", this.txtDepositorName.Text);
            }

            return true;
        }

        /// <summary>전표 상단 저장버튼 클릭시</summary>
        private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Moving focus to the button first lets the focused editor lose focus before
            // AssignData reads the controls.
            if (!this.btnSave.IsFocused)
            {
                this.btnSave.Focus();
            }
            // Every failed step restores the row from m_dtTable_Copy so a later attempt starts
            // from the loaded state.
            if (!this.AssignData())
            {
                this.m_dtTable = this.m_dtTable_Copy.Copy();
                return;
            }

            if (!this.IsValid())
            {
                this.m_dtTable = this.m_dtTable_Copy.Copy();
                return;
            }

            if (m_saveMode == SaveMode.EDIT)
            {
                // Edit writes a change log first. A changed deal type is saved as delete plus
                // insert: DeleteRow removes the stored slip and reverses its balance and points,
                // and a failure stops the save.
                m_dbObject.WriteLog(m_dtTable, m_BizMode, 0, -1, 0, DataInputPath.BASIC);
                if (m_dtTable.Rows[0]["dealtype", DataRowVersion.Original].ToString() !=
                    m_dtTable.Rows[0]["dealtype", DataRowVersion.Current].ToString())
                {
                    m_bDealTypeChangeYn = true;
                    DeleteRow();
                    if (!m_bDeleteRowSucceed)
                    {
                        this.m_dtTable = this.m_dtTable_Copy.Copy();
                        return;
                    }
                }
            }

            bool succ = false;
            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW:
                    succ = this.DbInsert();
                    break;
                case SaveMode.EDIT:
                    if (m_dtTable.Rows[0]["dealtype", DataRowVersion.Original].ToString() !=
                        m_dtTable.Rows[0]["dealtype", DataRowVersion.Current].ToString())
                    {
                        // After the delete, the edited row is inserted as a new slip;
                        // UpdateDeatype then runs on the same row.
                        succ = this.DbInsert();
                        m_dbObject.UpdateDeatype(m_dtTable.Rows[0], m_BizMode);
                    }
                    else
                    {
                        succ = this.DbUpdate();
                    }
                    break;
            }

            if (!succ)
            {
                this.m_dtTable = this.m_dtTable_Copy.Copy();
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            // Adjusts the old customer's balances and card receipts, and reloads the users type
            // list.
            this.Save_After();
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
            // Only a new slip reports its new key to the caller here.
            if (this.m_saveMode == SaveMode.ADDNEW && this.CallerHandler != null)
            {
                this.CallerHandler(this.Nidx, this.m_saveMode);
            }
            // Stores the saved deal type as the last used method for the next new slip.
            if (cmbDealType.SelectedValue.ToString() != m_cfgForm.GetValue("마지막결제방법", ""))
            {
                m_cfgForm.SetValue("마지막결제방법", cmbDealType.SelectedValue.ToString());
            }
            // With continue-saving checked, the window stays open for another slip; otherwise
            // DialogResult true closes it.
            if (this.chkContinueSave.IsChecked == true && m_saveMode == SaveMode.ADDNEW && this.IsShowContinue)
            {
                this.ContinueAddNew();
            }
            else
            {
                this.DialogResult = true;
            }
        }

        /// <summary>저장 후 클릭시 새로운 전표를 만들어낸다</summary>
        private void ContinueAddNew()
        {
            // Starts the next new slip after a save. It keeps the customer (when chkKeepData is
            // checked), the deal date, the deal type, and the card or bankbook of the saved slip.
            // The key, link and points are reset.
            int iDealtype = 0;
            string sCardCode = string.Empty;
            string sCardName = string.Empty;
            DateTime dDealdate = DateTime.Today;
            DateTime dPaydate = DateTime.Today;
            string sCcode = string.Empty;
            string sCcodeName = string.Empty;
            string sBankbookCode = string.Empty;
            string sBankbookName = string.Empty;
            // 거래처,출금일자,출금수단, 계좌 보존해 주는 로직

            sCcode = this.fbCustomers.Code;
            sCcodeName = this.fbCustomers.Text;
            // After a save, the row holds the deal type and a DateTime deal date written by
            // AssignData.
            iDealtype = int.Parse(m_dtTable.Rows[0]["dealtype"].ToString());
            dDealdate = (DateTime)m_dtTable.Rows[0]["dealdate"];

            // subcode and submemo hold the card or bankbook code and name, depending on the deal
            // type.
            sCardCode = m_dtTable.Rows[0]["subcode"].ToString();
            sCardName = m_dtTable.Rows[0]["submemo"].ToString();

            // Only card slips (deal type 1) carry a pay date over.
            if (iDealtype == 1)
            {
                if (m_dtTable.Rows[0]["expiredate"].ToString() != "")
                {
                    dPaydate = (DateTime)m_dtTable.Rows[0]["expiredate"];
                }
            }

            txtBefore.Text = "0";

            // "-1" and no link mark the coming row as new.
            this.Nidx = "-1";
            this.m_iMasterIndex = -1;


            // The old row is removed so GetNewRow leaves exactly one row.
            this.m_dtTable.Rows.Clear();

            this.m_dbObject.GetNewRow(this.m_dtTable);

            //포인트 설정
            dBfUsePoint = 0;
            dBFSavePoint = 0;

            // chkDealTypeUse (on by default) uses the saved default type; otherwise the type just
            // saved is kept.
            if (m_cfgForm.GetValue("chkDealTypeUse", true.ToString()) == true.ToString())
            {
                this.cmbDealType.SelectedValue = this.m_cfgForm.GetValue("cmbDealType", "0");
            }
            else
            {
                this.cmbDealType.SelectedValue = iDealtype;
            }
            this.m_dtTable.Rows[0]["dealdate"] = dDealdate;
            this.m_dtTable.Rows[0]["dealtype"] = this.cmbDealType.SelectedValue;
            this.m_dtTable.Rows[0]["input_type"] = DataInputPath.BASIC;
            this.m_dtTable.Rows[0]["ccode"] = DBNull.Value;

            this.txtOffset.Text = "";
            this.btnOffset.IsEnabled = false;

            this.m_dtTable.Rows[0]["charge_code"] = 0;
            this.m_dtTable.Rows[0]["charge_name"] = "미지정";
            // Type 1 reuses the card, type 2 the bankbook, of the saved slip.
            if (iDealtype == 1)
            {
                this.m_dtTable.Rows[0]["subcode"] = sCardCode;
                this.m_dtTable.Rows[0]["submemo"] = sCardName;
                this.m_dtTable.Rows[0]["card_code"] = sCardCode;
                this.m_dtTable.Rows[0]["expiredate"] = dPaydate;
                fbCRCard.SetTextCode(sCardCode, sCardName);
            }
            else if (iDealtype == 2)
            {
                this.m_dtTable.Rows[0]["subcode"] = sCardCode;
                this.m_dtTable.Rows[0]["submemo"] = sCardName;
                this.m_dtTable.Rows[0]["bankbook_code"] = sCardCode;
                fbBankbook.SetTextCode(sCardCode, sCardName);
            }

            // The carried values become the Original version, so closing at once does not ask
            // about changes.
            this.m_dtTable.Rows[0].AcceptChanges();

            if (!this.RefreshData())
            {
                this.Close();
                return;
            }

            // RefreshData clears the card and bankbook boxes for new slips, so the kept values are
            // set again afterwards.
            if (iDealtype == 1)
            {
                this.fbCRCard.SetTextCode(sCardCode, sCardName);
            }
            else if (iDealtype == 2)
            {
                this.fbBankbook.SetTextCode(sCardCode, sCardName);
            }

            this.Setting_DealTypeFix();

            this.AutoBankcode();

            this.AutoCardcode();

            // 거래처 유지 체크 유무
            if (this.chkKeepData.IsChecked == true)
            {
                // With keep-customer, the customer is restored and its balance loaded, and focus
                // goes to the amount; otherwise focus goes to the customer box.
                if (sCcode != "")
                {
                    fbCustomers.SetTextCode(sCcode, sCcodeName);
                    CustomersAfterSucc();
                    GMod.RenderedFocus(this, txtAmount);
                }
                else
                {
                    GMod.RenderedFocus(this, fbCustomers);
                }
            }
            else
            {
                GMod.RenderedFocus(this, fbCustomers);
            }
        }

        /// <summary>저장 후처리</summary>
        private void Save_After()
        {
            // Runs after a successful insert or update. An edit that moved the slip to another
            // customer gives the old customer back this slip's total and points. In SALE, the card
            // receipt is re-posted for card payments.
            string stmp = string.Empty;

            int iDealtype = int.Parse(m_dtTable.Rows[0]["dealtype"].ToString());
            int iCcode = int.Parse(m_dtTable.Rows[0]["ccode"].ToString());

            #region 연결계정과목 갱신, 미지급,미수금
            // 수정모드이고 거래처가 바뀐경우
            if (this.m_saveMode == SaveMode.EDIT && this.m_ccode != this.fbCustomers.Code)
            {
                // The stored total is added back to the old customer's balance; with per-office
                // balances, the office balance row gets it too.
                if (this.m_Total != 0)
                {
                    if (!this.Before_Customers_Update())
                    {
                        MessageBox.Show("이전거래처 잔액 계산중 오류가 발행하였습니다");
                    }

                    if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                    {
                        switch (m_BizMode)
                        {
                            case BizMode.BUY:
                                OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, GMod.ConvertToInt(m_ccode), m_iOcode, "arrear", m_Total);
                                break;
                            case BizMode.SALE:
                                OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, GMod.ConvertToInt(m_ccode), m_iOcode, "recvbl", m_Total);
                                break;
                        }
                    }
                }
                // A nonzero stored point difference is returned to the old customer's cur_pt.
                if (this.m_fOldPoint != 0)
                {

                    if (!this.Before_Customers_Update_Point())
                    {
                        MessageBox.Show("이전거래처 포인트 계산중 오류가 발행하였습니다");
                    }

                    if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                    {
                        OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, GMod.ConvertToInt(m_ccode), m_iOcode, "pt", m_fOldPoint);
                    }
                }
            }

            #endregion
            // 입금일경우 카드 입금정보를 갱신한다
            if (this.m_BizMode == BizMode.SALE)
            {
                // Card deposits (deal type 1) post an expected card receipt: a new slip creates
                // one. An edit first removes the one for the loaded amount and fee, then creates
                // the new one.
                RecvPayTable MyRecvPayDb = new RecvPayTable(GVar.Db);

                if (iDealtype == 1)
                {
                    if (this.m_saveMode == SaveMode.ADDNEW)
                    {
                        MyRecvPayDb.AutoCRCardRecvAddNew(int.Parse(this.Nidx), this.dtpPaydate.DateTime
                            , double.Parse(this.txtAmount.Text)
                            , double.Parse(this.txtChargeCard.Text)
                            , this.fbCRCard.Code, this.fbCRCard.Text);
                    }
                    else if (this.m_saveMode == SaveMode.EDIT)
                    {
                        MyRecvPayDb.AutoCRCardRecvDel(int.Parse(this.Nidx)
                            , this.m_fOldAmount, this.m_fOldFee);
                        MyRecvPayDb.AutoCRCardRecvAddNew(int.Parse(this.Nidx), this.dtpPaydate.DateTime
                            , double.Parse(this.txtAmount.Text)
                            , double.Parse(this.txtChargeCard.Text)
                            , this.fbCRCard.Code, this.fbCRCard.Text);
                    }
                }
            }

            //사용유형 갱신
            FillComboBoxUtil.Fill(cmbUsersType,
                RecvPayTable.GetFillComboBoxDataUsersType(m_BizMode),
                FillComboBoxUtil.TopItemType.NONE, null);
        }

        /// <summary>저장 전 데이터 검증</summary>
        private bool IsValid()
        {
            // Checks run in order and stop at the first failure: table rules, closing date for the
            // old and the new date, past-date permission, future and past confirmations, empty
            // amount, payment details, and the linked master.
            string sMsg = string.Empty;
            // IsValidInput reads the mode from the data object, so it is set first.
            this.m_dbObject.m_bizMode = this.m_BizMode;
            if (!this.m_dbObject.IsValidInput(this.m_saveMode, this.m_dtTable.Rows[0]))
            {
                if (this.m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(this.m_dbObject.LastInvalidErrMessage);
                }
                // Focus moves to the control bound to the failing field name, when one exists and
                // can take focus.
                System.Windows.Controls.Control ctrl = ControlsUtil.GetControlByFieldName(
                    this.m_dbObject.LastInvalidErrField, this);
                if (ctrl != null && ctrl.Focusable)
                {
                    GMod.RenderedFocus(this, ctrl);
                }

                return false;
            }

            // The date as loaded is checked too, so a closed slip cannot be moved out of the
            // closed period.
            if (System.DateTime.Compare(m_dOldDealdate, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                sMsg = string.Format("마감일({0:yyyy-MM-dd}) 이전의 날짜는 전표를 변경, 등록 및 삭제할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate);
                MessageBox.Show(sMsg, "확인");
                GMod.RenderedFocus(this, dtpDealdate);
                return false;
            }

            if (System.DateTime.Compare(this.dtpDealdate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                sMsg = string.Format("마감일({0:yyyy-MM-dd}) 이전의 날짜는 전표를 변경, 등록 및 삭제할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate);
                MessageBox.Show(sMsg, "확인");
                GMod.RenderedFocus(this, dtpDealdate);
                return false;
            }

            // Without past-date permission, a date before the server's today is refused, with a
            // message for the mode and save type.
            if (!this.CheckChangeDayYn())
            {
                switch (this.m_saveMode)
                {
                    case SaveMode.ADDNEW:
                        if (m_BizMode == BizMode.SALE)
                        {
                            sMsg = "과거일자 입금전표 등록 사용권한이 없습니다.";
                        }
                        else
                        {
                            sMsg = "과거일자 출금전표 등록 사용권한이 없습니다.";
                        }
                        break;
                    case SaveMode.EDIT:
                        if (m_BizMode == BizMode.SALE)
                        {
                            sMsg = "과거일자 입금전표 수정 사용권한이 없습니다.";
                        }
                        else
                        {
                            sMsg = "과거일자 출금전표 수정 사용권한이 없습니다.";
                        }
                        break;
                }
                MessageBox.Show(sMsg, "권한 제한");
                return false;
            }

            if (this.dtpDealdate.DateTime > DateTime.Today && !m_bNotPopupOnFuture)
            {
                if (MessageBox.Show("오늘이후 일자(미래)입니다. 그래도 저장하시겠습니까?",
                    "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    GMod.RenderedFocus(this, dtpDealdate);

                    return false;
                }
            }

            if (this.dtpDealdate.DateTime < DateTime.Today && m_bShowPopupOnPast)
            {
                if (MessageBox.Show("오늘이전 일자(과거)입니다. 그래도 저장하시겠습니까?",
                  "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    GMod.RenderedFocus(this, dtpDealdate);

                    return false;
                }
            }

            // Zero amount and zero discount together need confirmation; a slip of points only
            // still asks.
            if (this.txtAmount.Value == 0 && this.txtDc.Value == 0)
            {
                sMsg = "금액이나 할인금이 입력되지 않았습니다. 그래도 저장하시겠습니까?";
                if (this.m_BizMode == BizMode.SALE)
                {
                    sMsg = "입금액이나 입금할인이 입력되지 않았습니다. 그래도 저장하시겠습니까?";
                }
                else
                {
                    sMsg = "출금액이나 출금할인이 입력되지 않았습니다. 그래도 저장하시겠습니까?";
                }

                if (MessageBox.Show(sMsg,
                    "필수입력", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    GMod.RenderedFocus(this, txtAmount);

                    return false;
                }
            }

            // 결제수단을 체크해서 결제수단상 들어가야할 입력항목을 체크
            switch (int.Parse(this.cmbDealType.SelectedValue.ToString()))
            {
                // Deal type 1 requires a card and 2 a bankbook; 3 has no extra field.
                case 1:
                    if (this.fbCRCard.Code == "")
                    {
                        MessageBox.Show("카드종류를 입력하세요", "필수입력");

                        GMod.RenderedFocus(this, fbCRCard);

                        return false;
                    }
                    break;
                case 2:
                    if (this.fbBankbook.Code == "")
                    {
                        MessageBox.Show("통장계좌를 입력하세요", "필수입력");

                        GMod.RenderedFocus(this, fbBankbook);

                        return false;
                    }
                    break;
                case 3:
                    break;
            }

            // A linked number is checked again only when it or the customer changed. The master
            // table (sale_m or buy_m) must have a row with that midx and this customer; midx 12
            // for customer 5 must exist as such a pair.
            if (this.m_BizMode == BizMode.SALE)
            {
                // 정비에 거래처,거래번호가 일치하지 않을 경우
                if (this.txtSaleNum.Text != "")
                {
                    if (this.m_sOldDealNo != this.txtSaleNum.Text
                        || this.m_ccode != this.fbCustomers.Code)
                    {
                        string sqlSelect = string.Empty;
                        sqlSelect = " select * from sale_m ";
                        sqlSelect += " where midx = " + int.Parse(this.txtSaleNum.Text).ToString();
                        sqlSelect += " and ccode = " + GMod.ConvertToInt(this.fbCustomers.Code).ToString();
                        if (GVar.Db.GetDataTable(sqlSelect).Rows.Count == 0)
                        {
                            MessageBox.Show("정비자료에서 해당 거래번호를 찾을 수 없습니다.\n\n정비와 입금자료의 거래처, 거래번호가 모두 일치해야 합니다.\n\n외상입금(후일결제)일 경우엔 [거래번호]를 지워야 입금일자 수정이 가능합니다.",
                                "거래번호 검색실패");
                            GMod.RenderedFocus(this, txtSaleNum);

                            return false;
                        }
                    }
                }
            }
            else
            {
                // 매입에 거래처,거래번호가 일치하지 않을 경우
                if (this.txtSaleNum.Text != "")
                {
                    if (this.m_sOldDealNo != this.txtSaleNum.Text
                        || this.m_ccode != this.fbCustomers.Code)
                    {
                        string sqlSelect = string.Empty;
                        sqlSelect = " select * from buy_m ";
                        sqlSelect += " where midx = " + int.Parse(this.txtSaleNum.Text).ToString();
                        sqlSelect += " and ccode = " + GMod.ConvertToInt(this.fbCustomers.Code).ToString();
                        if (GVar.Db.GetDataTable(sqlSelect).Rows.Count == 0)
                        {
                            MessageBox.Show("매입자료에서 해당 거래번호를 찾을 수 없습니다.\n\n매입과 출금자료의 거래처, 거래번호가 모두 일치해야 합니다.\n\n외상입금(후일결제)일 경우엔 [거래번호]를 지워야 출금일자 수정이 가능합니다.",
                                "거래번호 검색실패");

                            GMod.RenderedFocus(this, txtSaleNum);

                            return false;
                        }
                    }
                }
            }


            return true;
        }

        /// <summary>자료 추가시 DB를 입력한다. SQL을 실행한다.</summary>
        private bool DbInsert()
        {
            // The login user is stamped as creator and updater before the insert.
            this.m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            this.m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            this.m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            this.m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (!this.m_dbObject.InsertRow_Biz(this.m_dtTable.Rows[0],
                true, this.m_BizMode, false))
            {
                return false;
            }
            // The key is read back from the row after InsertRow_Biz; the caller callback,
            // Save_After and ComplexNumCreate all use it.
            this.Nidx = this.m_dtTable.Rows[0]["nidx"].ToString();
            return true;
        }

        /// <summary>자료 수정시 DB 를 수정한다. SQL을 실행한다. 결제수단은 넘어가지 않는다.</summary>
        private bool DbUpdate()
        {
            // Only the updater is stamped; the creator stays as loaded.
            this.m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            this.m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            return this.m_dbObject.UpdateRow_Biz(this.m_dtTable.Rows[0], true, m_BizMode);
        }

        /// <summary>저장 후 계속 입력 여부 저장</summary>
        private void chkContinueSave_Click(
            object sender,
            System.Windows.RoutedEventArgs e)
        {
            // Each option checkbox saves its state at once under its own key.
            this.m_cfgForm.SetValue("chkContinueSave", this.chkContinueSave.IsChecked.ToString());
        }

        /// <summary>유지여부 저장</summary>
        private void chkKeepData_Click(
            object sender,
            System.Windows.RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue("chkKeepData", this.chkKeepData.IsChecked.ToString());
        }


        // 결제 타입을 불러오는 이벤트
        private void cmbDealType_SelectionChanged(
            object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The save point depends on the deal type, since card and cash use different rates, so
            // it is recomputed before the panels change.
            this.SetSavePoint();
            this.Display_Setting();
        }

        // 카드, 통장 처리
        private void Display_Setting()
        {
            // Maps the selected code to m_PaymentType and shows the card or bankbook panel.
            // RefreshData and AssignData read m_PaymentType to choose the fee fields. For card and
            // bankbook, the default card or bankbook is filled in.
            switch (int.Parse(this.cmbDealType.SelectedValue.ToString()))
            {
                case 0: //현금
                    {
                        this.m_PaymentType = PaymentType.CASH;
                        this.grbCRCard.Visibility = Visibility.Collapsed;
                        this.grbBankbook.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 1: //신용카드
                    {
                        this.m_PaymentType = PaymentType.CREDIT_CARD;
                        this.grbCRCard.Visibility = Visibility.Visible;
                        this.grbBankbook.Visibility = Visibility.Collapsed;
                        this.AutoCardcode();
                        break;
                    }
                case 2: //통장입금
                    {
                        this.m_PaymentType = PaymentType.BANK_BOOK;
                        this.grbCRCard.Visibility = Visibility.Collapsed;
                        this.grbBankbook.Visibility = Visibility.Visible;
                        this.AutoBankcode();
                        break;
                    }
                case 3: //어음
                    {
                        this.m_PaymentType = PaymentType.BILL_NOTE;
                        this.grbCRCard.Visibility = Visibility.Collapsed;
                        this.grbBankbook.Visibility = Visibility.Collapsed;
                        break;
                    }
                default: //선불/즉시처리/외상/미지정
                    {
                        this.m_PaymentType = PaymentType.OTHER;
                        this.grbCRCard.Visibility = Visibility.Collapsed;
                        this.grbBankbook.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }

        // 미수 찾는 이벤트
        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            // A failed customer lookup resets offset, balances, employee and CEO name; points are
            // turned off for this slip when points are in use.
            if (succ)
            {
                this.CustomersAfterSucc();
            }
            else
            {
                if (m_bPointUseYn)
                {
                    this.m_iPointIndex = 0;
                }
                this.btnOffset.IsEnabled = false;
                this.txtOffset.Text = "";
                this.txtBefore.Text = "0";
                this.txtPresent.Text = "0";
                fbEmployees.SetTextCode("", "");
                labCustCeoName.Content = "";
            }
        }

        // 거래처 조회후 이벤트
        private void CustomersAfterSucc()
        {
            // Order matters: balance and default amount first, then totals from that amount, then
            // points and the customer's default bankbook.
            this.GetRecvPayPrice(this.fbCustomers.Code);

            this.DispTotal();

            this.SetSavePoint();
            this.SetBaseBankCode();
        }

        /// <summary>
        /// 거래처의 기본 계좌 코드를 찾아서 셋팅
        /// </summary>
        private void SetBaseBankCode()
        {
            // Fills the bankbook box with the customer's default for this mode. IFNULL turns a
            // missing default into empty text, which stops the method. The bankbook is used only
            // when exactly one visible (hidden = 0) row matches.
            string sqlSelect = string.Empty;
            string sBankCode;
            DataTable tSubDT = null;

            if (this.fbCustomers.Code != "")
            {
                sqlSelect = "";
                sqlSelect = "SELECT";
                sqlSelect += " ifnull(a.bankbook_code_sale,'') as bankbook_code_sale";
                sqlSelect += " ,ifnull(a.bankbook_code_buy,'') as bankbook_code_buy";
                sqlSelect += " FROM customers AS a";
                sqlSelect += " WHERE code = " + GMod.ConvertToInt(this.fbCustomers.Code).ToString();
                tSubDT = GVar.Db.GetDataTable(sqlSelect);
                if (tSubDT == null)
                {
                    return;
                }
                if (tSubDT.Rows.Count > 0)
                {
                    if (this.m_BizMode == BizMode.SALE)
                    {
                        sBankCode = tSubDT.Rows[0]["bankbook_code_sale"].ToString();
                    }
                    else
                    {
                        sBankCode = tSubDT.Rows[0]["bankbook_code_buy"].ToString();
                    }

                    if (sBankCode == "")
                    {
                        return;
                    }

                    tSubDT = null;

                    sqlSelect = "SELECT nidx, name FROM bankbook WHERE nidx = " + sBankCode;
                    sqlSelect += " AND hidden = 0";

                    tSubDT = GVar.Db.GetDataTable(sqlSelect);

                    if (tSubDT != null)
                    {
                        if (tSubDT.Rows.Count == 1)
                        {
                            this.fbBankbook.SetTextCode(tSubDT.Rows[0]["nidx"].ToString(), tSubDT.Rows[0]["name"].ToString());
                        }
                    }
                }
            }
        }

        private void SetPointIndex()
        {
            // Point type comes from the database config only when points are used. The save-point
            // field is editable only for type 1, while SetSavePoint still writes computed values
            // into it.
            if (this.m_bPointUseYn)
            {
                this.m_iPointIndex = GVar.ConfigDB.PointType;
                //매출별 설정일 때만 포인트 입력 가능
                if (this.m_iPointIndex == 1) //포인트 기준타입(0:포인트사용안함, 1:매출별 설정, 2:거래처 할인율 적용)
                {
                    this.txtSavepoint.IsEnabled = true;
                }
                else
                {
                    this.txtSavepoint.IsEnabled = false;
                }
            }
            else
            {
                this.m_iPointIndex = 0;
                this.txtSavepoint.IsEnabled = false;
            }
        }

        // 거래처 미수정보 불러오기
        private void GetRecvPayPrice(string _code)
        {
            // Loads the customer's balance and details and fills the before-balance and default
            // amount. An empty code becomes -1 so the query stays numeric. When no row comes back,
            // the balance is 0.
            string sqlSelect;
            string sBankbook = string.Empty;
            double dCurbln = 0;

            if (_code == "")
            {
                _code = "-1";
            }

            // The inner join with employees means a customer whose charge_code has no employee row
            // gives no result.
            sqlSelect = "SELECT a.cur_arrear, a.cur_recvbl, a.biztype, a.remarks, a.memo";
            sqlSelect += " , a.charge_code, e1.name as charge_name, a.ceo_name";
            sqlSelect += " , IFNULL(b.name,'') AS bankname";
            sqlSelect += " , a.cust_bankbook, a.cust_accountholder";
            sqlSelect += " , a.dealtype ";
            sqlSelect += " FROM";
            sqlSelect += " (customers as a";
            sqlSelect += " INNER JOIN employees e1 ON a.charge_code = e1.code)";
            sqlSelect += " LEFT JOIN bank AS b ON a.cust_bankcode = b.code";
            sqlSelect += " WHERE a.code = " + int.Parse(_code).ToString();

            DataTable dtMast = GVar.Db.GetDataTable(sqlSelect);

            if (dtMast.Rows.Count > 0)
            {
                DataRow drMast = dtMast.Rows[0];

                if (drMast["ceo_name"].ToString() != "")
                {
                    this.labCustCeoName.Content = "대표자명: " + drMast["ceo_name"].ToString();
                }
                else
                {
                    this.labCustCeoName.Content = "";
                }

                // Only customers with biztype "2" enable the offset button.
                if (drMast["biztype"].ToString() == "2")
                {
                    this.btnOffset.IsEnabled = true;
                }
                else
                {
                    this.btnOffset.IsEnabled = false;
                }

                // The offset text joins bank name, account number and holder with spaces, skipping
                // empty parts: bank B and account 1-2 with no holder give "B 1-2".
                if (drMast["bankname"].ToString() != "")
                {
                    sBankbook = drMast["bankname"].ToString();
                }
                if (sBankbook == "")
                {
                    if (drMast["cust_bankbook"].ToString() != "")
                    {
                        sBankbook = drMast["cust_bankbook"].ToString();
                    }
                }
                else if (drMast["cust_bankbook"].ToString() != "")
                {
                    sBankbook = sBankbook + " " + drMast["cust_bankbook"].ToString();
                }

                if (sBankbook == "")
                {
                    if (drMast["cust_accountholder"].ToString() != "")
                    {
                        sBankbook = drMast["cust_accountholder"].ToString();
                    }
                }
                else if (drMast["cust_accountholder"].ToString() != "")
                {
                    sBankbook = sBankbook + " " + drMast["cust_accountholder"].ToString();
                }

                this.txtOffset.Text = sBankbook;

                // The customer's employee fills the box only when none is chosen yet.
                if (this.fbEmployees.Code == "")
                {
                    fbEmployees.SetTextCode(drMast["charge_code"].ToString(), drMast["charge_name"].ToString());
                }

                double curArrear = double.Parse(drMast["cur_arrear"].ToString());
                double curRecvbl = double.Parse(drMast["cur_recvbl"].ToString());
                // With base-day checked, the balance is taken as of the deal date; otherwise the
                // current balance.
                if (this.chkBaseDay.IsChecked == true)
                {
                    dCurbln = CustomersTable.GetCurnBalance(GVar.Db, int.Parse(_code), this.m_BizMode, this.dtpDealdate.DateTime, false);
                }
                else
                {
                    dCurbln = CustomersTable.GetCurnBalance(int.Parse(_code), this.m_BizMode);
                }

                // For new slips, a customer default deal type above 0 replaces the selection
                // unless the type is fixed. A value known in category 6 selects that value minus
                // one; stored 2 selects code 1.
                if (m_saveMode == SaveMode.ADDNEW && GMod.ConvertToInt(drMast["dealtype"]) > 0)
                {
                    if (m_cfgForm.GetValue("chkDealTypeFix", false.ToString()) == false.ToString())
                    {
                        if (CodeDictionaryTable.GetNameOrCode(GVar.Db, 6, drMast["dealtype"].ToString(), false, true) == "")
                        {
                            cmbDealType.SelectedValue = m_cfgForm.GetValue("cmbDealType", "0");
                        }
                        else
                        {
                            cmbDealType.SelectedValue = GMod.ConvertToInt(drMast["dealtype"]) - 1;
                        }

                        // The selection handler is queued on the dispatcher so it runs after this
                        // method returns.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.cmbDealType_SelectionChanged(this.cmbDealType, null);
                        }));
                    }
                }
            }
            else
            {
                dCurbln = 0;
                this.labCustCeoName.Content = "";
            }

            // New slip: before = balance. Unlinked, the amount is the before-balance with prevBaln
            // or 0. Linked, it is the before-balance with both prevBaln and includeSale; otherwise
            // the deal price minus the group total, so deal 100000 with 30000 in splits gives
            // 70000.
            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.txtBefore.Text = dCurbln.ToString();
                    if (this.m_iMasterIndex == -1)
                    {
                        if (this.chkPrevBaln.IsChecked == true)
                        {
                            this.txtAmount.Text = this.txtBefore.Text;
                        }
                        else
                        {
                            this.txtAmount.Text = "0";
                        }
                    }
                    else
                    {
                        if (this.chkPrevBaln.IsChecked == true && this.chkIncludeSale.IsChecked == true)
                        {
                            this.txtAmount.Text = this.txtBefore.Text;
                        }
                        else
                        {
                            if (m_dtTable_Complex == null)
                            {
                                this.txtAmount.Text = this.txtDealPrice.Text;
                            }
                            else
                            {
                                this.txtAmount.Text = (System.Convert.ToDouble(this.txtDealPrice.Text) - System.Convert.ToDouble(m_dtTable_Complex.Compute("SUM(total)", ""))).ToString();
                            }
                        }
                    }
                    break;
                // Edit with the same customer adds this slip's stored total back: a balance of 400
                // after a slip of 100 shows before 500. A changed customer zeroes the total and
                // shows the new customer's balance.
                case SaveMode.EDIT:
                    if (this.fbCustomers.Code != this.m_ccode)
                    {
                        this.txtTotal.Text = "0";
                        this.txtBefore.Text = (dCurbln + double.Parse(this.txtTotal.Text.ToString())).ToString();
                    }
                    else
                    {
                        this.txtBefore.Text = (dCurbln + this.m_Total).ToString();
                    }

                    // For a linked slip the amount follows the deal price, except on the first
                    // call after loading, when m_NoSetDealPriceYn keeps the stored amount.
                    if (this.m_iMasterIndex != -1)// 거래번호 있을때
                    {
                        if (this.m_NoSetDealPriceYn)
                        {
                            this.m_NoSetDealPriceYn = false;
                        }
                        else
                        {
                            this.txtAmount.Text = this.txtDealPrice.Text;
                        }
                    }
                    break;
            }
        }

        private void txtAmount_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Typing an amount updates the save point, total and present balance.
            this.SetSavePoint();
            this.DispTotal_Sub();
        }

        private void SetSavePoint()
        {
            // Save point = amount × rate / 100, rounded with Math.Round's default to-even rule.
            // Cash rate 1 on 12345 gives 123.45, rounded to 123. Card (type 1) uses the card rate;
            // all other types use the cash rate.
            double cRate = 0;
            double dRate = 0;

            if (this.m_iPointIndex == 1)//포인트 기준타입(0:포인트사용안함, 1:매출별 설정, 2:거래처 할인율 적용)
            {
                cRate = GVar.ConfigDB.PointCashRate;
                dRate = GVar.ConfigDB.PointCardRate;
            }
            else//0이나 포인트 입력 못하게 처리해서 무조건 0으로 들어 와도 되게 
            {
                cRate = 0;
                dRate = 0;
            }

            // 입금시 포인트 사용할 때만 포인트 계산
            if (this.m_BizMode == BizMode.SALE && this.m_bPointUseYn)
            {
                double dAmount;
                if (this.txtAmount.Text == "")
                {
                    dAmount = 0;
                }
                else
                {
                    // A lone minus sign while typing a negative number counts as 0.
                    if (this.txtAmount.Text.ToString() != "-")
                    {
                        dAmount = double.Parse(this.txtAmount.Text.ToString());
                    }
                    else
                    {
                        dAmount = 0;
                    }
                }
                if (this.cmbDealType.SelectedValue.ToString() == "1")//카드
                {
                    this.txtSavepoint.Text = Math.Round((dAmount * (dRate / 100))).ToString();
                }
                else//나머지는 현금으로 계산
                {
                    this.txtSavepoint.Text = Math.Round((dAmount * (cRate / 100))).ToString();
                }
            }
        }

        private void txtDc_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.DispTotal_Sub();
        }

        ///<summary> 정비, 입금액, 할인금합계의 계산처리를 담당 </summary>
        private void DispTotal_Sub()
        {
            // The null checks cover TextChanged events raised while InitializeComponent is still
            // creating controls. Total = amount + discount + used points, so 1000 + 100 + 50 =
            // 1150.
            double iTot;
            if (this.txtAmount != null && this.txtDc != null && this.txtPresent != null && this.txtUsepoint != null)
            {
                iTot = double.Parse(this.txtAmount.Value.ToString())
                    + double.Parse(this.txtDc.Value.ToString())
                    + double.Parse(this.txtUsepoint.Value.ToString());
                this.txtTotal.Text = iTot.ToString();
                this.DispPresent(iTot);
            }
        }

        ///<summary> 정비, 입금액, 할인금합계의 계산처리를 담당 </summary>
        private void DispTotal()
        {
            // Same total as DispTotal_Sub; in edit with a changed customer it also reloads the
            // reversal values via Set_OldValue.
            double iTot;
            if (this.txtAmount != null && this.txtDc != null && this.txtPresent != null && this.txtUsepoint != null)
            {
                iTot = double.Parse(this.txtAmount.Value.ToString())
                    + double.Parse(this.txtDc.Value.ToString())
                    + double.Parse(this.txtUsepoint.Value.ToString());
                this.txtTotal.Text = iTot.ToString();
                this.DispPresent(iTot);
                if (this.m_saveMode == SaveMode.EDIT)
                {
                    if (this.m_ccode != this.fbCustomers.Code)
                    {
                        this.Set_OldValue();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads oldtot and oldpoint from the stored slip. They are kept only when the edited
        /// customer is still the loaded one; otherwise both become 0, so Get_cur does not add the
        /// old total to a different customer.
        /// </summary>
        private void Set_OldValue()
        {
            string sqlSelect;
            string sCcode = this.fbCustomers.Code;

            sqlSelect = " select amount + dc + usepoint as oldtot, usepoint - `savepoint` as oldpoint from  " + this.MainTable;
            sqlSelect += " WHERE nidx = " + int.Parse(this.Nidx).ToString();

            DataTable dtMast = GVar.Db.GetDataTable(sqlSelect);

            if (dtMast.Rows.Count > 0)
            {
                DataRow drMast = dtMast.Rows[0];
                if (this.m_saveMode == SaveMode.EDIT && this.m_ccode == sCcode)
                {
                    this.m_fOldTot = double.Parse(drMast["oldtot"].ToString());
                    this.m_fOldPoint = double.Parse(drMast["oldpoint"].ToString());
                }
                else
                {
                    this.m_fOldTot = 0;
                    this.m_fOldPoint = 0;
                }
            }
            else
            {
                this.m_fOldTot = 0;
                this.m_fOldPoint = 0;
            }
        }

        /// <summary>
        /// Present = before - total, so before 500 and total 150 give 350.
        /// </summary>
        private void DispPresent(double _tot)
        {
            this.txtPresent.Text =
                (double.Parse(this.txtBefore.Value.ToString()) - _tot).ToString();
        }

        #region 신용카드 컨트롤 이벤트
        /// <summary>신용카드항목을 체크했을 경우에 수수료, 입금예정일</summary>
        private void fbCRCard_AfterFind(object sender, bool succ)
        {
            // Fees and pay dates are calculated only for card deposits.
            if (this.m_BizMode == BizMode.SALE)
            {
                this.CRCard_Validate(this.fbCRCard.Code);
            }
        }

        /// <summary>수수료, 입금예정일 계산</summary>
        private void CRCard_Validate(string _code)
        {
            // Fee = amount × card fee % / 100, so 50000 at 2.5 gives 1250. The pay date is the
            // server's current time plus the card's setday. An empty code becomes -1; no row
            // resets the labels to 0 and clears the date.
            string sqlSelect;
            double dFeeper = 0;             // 수수료
            double iAmount = 0;              // 입금액
            double dFeeamount = 0;          // 수수료 금액

            iAmount = double.Parse(this.txtAmount.Value.ToString());

            if (_code == "")
            {
                _code = "-1";
            }

            sqlSelect = " SELECT a.fee, a.setday, CONCAT('(',a.fee,'%)') as fee_name, concat('(',a.setday,'일후)') as setday_name, ";
            sqlSelect += " date_add(sysdate(),interval a.setday day) as paydate FROM credit_card as a";
            sqlSelect += " WHERE a.nidx = " + int.Parse(_code).ToString();

            DataTable dtMast = GVar.Db.GetDataTable(sqlSelect);

            if (dtMast.Rows.Count > 0)
            {
                DataRow drMast = dtMast.Rows[0];
                dFeeper = double.Parse(drMast["fee"].ToString());
                int iSetday = int.Parse(drMast["setday"].ToString());
                this.labCharge.Content = drMast["fee_name"].ToString();
                this.labPaydate.Content = drMast["setday_name"].ToString();

                dFeeamount = (iAmount * (dFeeper / 100));
                this.txtChargeCard.Text = dFeeamount.ToString();
                this.dtpPaydate.EditValue = GMod.ConvertToDateTime(drMast["paydate"]);
            }
            else
            {
                this.labCharge.Content = "(0%)"; ;
                this.labPaydate.Content = "(0일후)";
                this.txtChargeCard.Text = "0";
                this.dtpPaydate.EditValue = null;
            }
        }
        #endregion


        /// <summary>계산기 창 오픈</summary>
        private void btnCalculator_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Starts the calculator from a fixed System32 path.
            System.Diagnostics.Process.Start(@"C:\Windows\System32\" + "calc.exe");
        }

        /// <summary>자동저장처리 </summary>
        private void AutoSaveTrans()
        {
            // Saves a new slip through Save when it is enabled; with a complex group it uses the
            // complex save.
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                if (this.btnSave.IsEnabled)
                {
                    ControlsUtil.PerformClick(this.btnSave);
                }
                else
                {
                    ControlsUtil.PerformClick(this.btnComplexSave);
                }
            }
        }

        /// <summary>거래처의 미수금/미불금 계산</summary>
        private string Get_cur(string _ccode)
        {
            // Returns the customer's balance after this slip, as text for ChangedAssign. New:
            // stored balance minus total. Edit: stored balance plus old total minus new total. No
            // customer row returns "0".
            string sqlSelect;
            double dCur = 0;

            sqlSelect = " SELECT cur_arrear, cur_recvbl FROM customers ";
            sqlSelect += " WHERE code = " + int.Parse(_ccode).ToString();

            DataTable dtMast = GVar.Db.GetDataTable(sqlSelect);

            if (dtMast.Rows.Count > 0)
            {
                DataRow drMast = dtMast.Rows[0];

                switch (this.m_saveMode)
                {
                    case SaveMode.ADDNEW:
                        switch (this.m_BizMode)
                        {
                            case BizMode.BUY:
                                dCur = double.Parse(drMast["cur_arrear"].ToString())
                                    - double.Parse(this.txtTotal.Value.ToString());
                                break;
                            case BizMode.SALE:
                                dCur = double.Parse(drMast["cur_recvbl"].ToString())
                                    - double.Parse(this.txtTotal.Value.ToString());
                                break;
                        }
                        break;
                    case SaveMode.EDIT:
                        switch (this.m_BizMode)
                        {
                            case BizMode.BUY:
                                dCur = double.Parse(drMast["cur_arrear"].ToString())
                                    + this.m_fOldTot
                                    - double.Parse(this.txtTotal.Value.ToString());
                                break;
                            case BizMode.SALE:
                                dCur = double.Parse(drMast["cur_recvbl"].ToString())
                                    + this.m_fOldTot
                                    - double.Parse(this.txtTotal.Value.ToString());
                                break;
                        }
                        break;
                }
            }
            return dCur.ToString();
        }

        /// <summary>이전거래처를 거슬러 계산</summary>
        private bool Before_Customers_Update()
        {
            // Adds the loaded total back to the loaded customer's balance for the mode. Assigning
            // data_updated to itself keeps that column's value. Returns false when the update hits
            // no row.
            string sqlUpdate = string.Empty;

            switch (this.m_BizMode)
            {
                case BizMode.BUY:
                    sqlUpdate = "UPDATE customers SET "
                        + " cur_arrear = cur_arrear + " + this.m_Total.ToString()
                        + " , data_updated = data_updated where code = " + this.m_ccode;
                    break;
                case BizMode.SALE:
                    sqlUpdate = "UPDATE customers SET "
                        + " cur_recvbl = cur_recvbl + " + this.m_Total.ToString()
                        + " , data_updated = data_updated where code = " + this.m_ccode;
                    break;
            }

            if (sqlUpdate != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sqlUpdate) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>이전거래처포인트을 거슬러 계산</summary>
        private bool Before_Customers_Update_Point()
        {
            // Adds the stored point difference back to the loaded customer's cur_pt; no affected
            // row returns false.
            string sqlUpdate = string.Empty;
            sqlUpdate = "UPDATE customers SET "
                + " cur_pt = cur_pt + " + this.m_fOldPoint.ToString()
                + " , data_updated = data_updated where code = " + this.m_ccode;

            if (sqlUpdate != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sqlUpdate) <= 0)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        private void Window_PreviewKeyDown(
            object sender,
            System.Windows.Input.KeyEventArgs e)
        {
            // F2 with no modifier keys acts as the Save button, and only while Save is enabled.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                if (this.btnSave.IsEnabled)
                {
                    ControlsUtil.PerformClick(this.btnSave);
                    e.Handled = true;
                }
            }
        }

        private void chkBaseDay_Click(object sender, RoutedEventArgs e)
        {
            // The balance basis changed, so an entered customer's balance is reloaded.
            this.m_cfgForm.SetValue("chkBaseDay", this.chkBaseDay.IsChecked.ToString());

            if (this.fbCustomers.Code != "")
            {
                this.GetRecvPayPrice(this.fbCustomers.Code);
            }
        }

        private void chkDealTypeFix_Click(object sender, RoutedEventArgs e)
        {
            // The current deal type is saved with the fix flag, so the next new slip starts with
            // it.
            this.m_cfgForm.SetValue("chkDealTypeFix", this.chkDealTypeFix.IsChecked.ToString());
            this.m_cfgForm.SetValue("cmbDealType", this.cmbDealType.SelectedValue.ToString());
            this.Setting_DealTypeFix();
        }

        /// <summary>선불/즉시처리/외상에 대한 환경설정</summary>
        private void Setting_DealTypeFix()
        {
            if (this.chkDealTypeFix.IsChecked == true)
            {
                this.cmbDealType.IsEnabled = false;
            }
            else
            {
                this.cmbDealType.IsEnabled = true;
            }
        }

        // 현재 열린 화면의 권한 처리
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Permission is checked again once the window is drawn, and it closes without
            // permission. The width follows whether a complex group is loaded: 1035 with one, 580
            // without.
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                if (!GVar.Auth.CheckAuth(this.m_Title_Name, AuthorityType.INPUT, false, true, true))
                {
                    this.Close();
                    return;
                }
            }
            else if (this.m_saveMode == SaveMode.EDIT)
            {
                if (!GVar.Auth.CheckAuth(this.m_Title_Name, AuthorityType.EDIT, false, true, true))
                {
                    this.Close();
                    return;
                }
            }

            if (this.m_sComplexNum == "")
            {
                this.Width = 580;
            }
            else
            {
                this.Width = 1035;
            }
        }

        private void txtDc_rate_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Recalculates discount from the rate. Type 0: dc = amount × rate / 100, so 10000 at 5
            // gives 500. Other types split the total: dc = total × rate / 100 and amount = total -
            // dc, so total 10000 at 5 gives dc 500 and amount 9500; a zero total leaves the amount
            // as is.
            double dAmount = 0;
            double dRate = 0;
            double dTotal = 0;
            double dApplyDc = 0;

            dAmount = double.Parse(this.txtAmount.Value.ToString());
            dRate = double.Parse(this.txtDc_rate.Value.ToString());
            dTotal = double.Parse(this.txtTotal.Value.ToString());

            if (GVar.ConfigDB.OptDcRateType == 0)
            {
                if (dAmount != 0 && dRate != 0)
                {
                    dApplyDc = dAmount * (dRate / 100);
                }

                this.txtDc.Text = dApplyDc.ToString();
            }
            else
            {
                if (dTotal != 0)
                {
                    if (dRate == 0)
                    {
                        dApplyDc = 0;
                    }
                    else
                    {
                        dApplyDc = dTotal * (dRate / 100);
                    }

                    dAmount = dTotal - dApplyDc;
                }

                this.txtAmount.Text = dAmount.ToString();
                this.txtDc.Text = dApplyDc.ToString();
            }
        }


        private void btnPoint_Click(object sender, RoutedEventArgs e)
        {
            // Opens the point dialog for the chosen customer with the amount, point type and
            // current points. The previous balance excludes this slip: current + used - saved.
            // Accepted values come back, and the total is recomputed, since used points count in
            // it.
            if (this.fbCustomers.Code == "")
            {
                MessageBox.Show("거래처를 먼저 입력하세요", "확인");
                return;
            }

            var win = new RecvPayPointWindow();
            win.Ccode = int.Parse(this.fbCustomers.Code);     // 거래처코드
            win.m_dAmount = double.Parse(this.txtAmount.Text.ToString());
            win.m_iPointIndex = this.m_iPointIndex;
            win.txtSave_Point.Text = this.txtSavepoint.Text;
            win.txtUse_Point.Text = this.txtUsepoint.Text;

            //수정시 기존 적립포인트 전달
            if (this.m_saveMode != SaveMode.ADDNEW)
            {
                // For stored slips the dialog also gets the save point already recorded.
                win.m_dPreSavePoint = GMod.ConvertToDouble(this.txtSavepoint.Text.Replace(",", ""));
            }

            // Card (type 1) uses the card point rate in the dialog, all others the cash rate.
            if (this.cmbDealType.SelectedValue.ToString() == "1")//카드
            {
                win.m_bCashSaveYn = false;
            }
            else//나머지는 현금으로 계산
            {
                win.m_bCashSaveYn = true;
            }

            string sChkPrevPoint = CustomersTable.GetCurnPoint(int.Parse(this.fbCustomers.Code)).ToString();
            double dPrevPt = 0;
            dPrevPt = double.Parse(sChkPrevPoint) + this.dBfUsePoint - this.dBFSavePoint;
            win.txtPrev_Point.Text = dPrevPt.ToString();
            win.Owner = this.Owner;
            if (win.ShowDialog() == true)
            {
                this.txtSavepoint.Text = win.txtSave_Point.Text;
                this.txtUsepoint.Text = win.txtUse_Point.Text;
            }
            this.DispTotal_Sub();
        }

        private void btnFindSaleNum_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick a sale or buy master, limited to the current customer when one is
            // set. A master that any receive or payment slip already references is refused;
            // otherwise ReFreshSaleData links it.
            DataTable tChkDataTable;
            var win = new SaleFindWindow(this.m_BizMode, -1);
            win.txtDealListNum.Text = this.txtDealNum.Text;
            if (this.fbCustomers.Code != "")
            {
                win.fbCustomer.SetTextCode(this.fbCustomers.Code, this.fbCustomers.Text);
                win.fbCustomer.IsEnabled = false;
            }

            win.Owner = this.Owner;
            if (win.ShowDialog() == true)
            {
                if (win.ResultMasterIdx > 0)
                {
                    tChkDataTable = this.CheckDataTable(win.ResultMasterIdx).Copy();
                    if (tChkDataTable != null && tChkDataTable.Rows.Count > 0)
                    {
                        if (this.m_BizMode == BizMode.SALE)
                        {
                            MessageBox.Show("해당 정비건은 이미 입금이 등록되어 있습니다.", "확인");
                        }
                        else if (this.m_BizMode == BizMode.BUY)
                        {
                            MessageBox.Show("해당 매입건은 이미 출금이 등록되어 있습니다.", "확인");
                        }
                    }
                    else
                    {
                        this.ReFreshSaleData(win.ResultMasterIdx);
                    }
                }
            }
        }

        /// <summary>
        /// Links the slip to master _masterIndex. When it is not found (as with -1), the link,
        /// numbers, car and deal price are cleared, and the old date is restored if the PC option
        /// is on. A master of another customer is refused.
        /// </summary>
        private bool ReFreshSaleData(int _masterIndex)
        {
            DataTable dtMast = null;
            DataRow drMast = null;

            System.Text.StringBuilder sqlSelect = new System.Text.StringBuilder();
            sqlSelect.Append("select s.*, c.comp_name, c.comp_alias ");
            if (this.m_BizMode == BizMode.SALE)
            {
                sqlSelect.Append(" from sale_m as s");
            }
            else
            {
                sqlSelect.Append(" from buy_m as s");
            }
            sqlSelect.Append(" inner join customers as c on s.ccode = c.code");
            sqlSelect.AppendFormat(" where s.midx = {0}", _masterIndex);
            string sqlSelect_str = sqlSelect.ToString();

            dtMast = GVar.Db.GetDataTable(sqlSelect_str);
            if (dtMast == null)
            {
                return false;
            }

            if (dtMast.Rows.Count == 0)
            {
                this.m_iMasterIndex = -1;
                this.txtDealNum.Text = "";
                this.txtSaleNum.Text = "";
                fbCustomerCar.SetTextCode(null, null);
                this.FindDealTotalByDealNum();
                // With the PC option 입출금전표일자 set to "True", the slip date follows the master or
                // returns to the loaded date.
                if (GVar.ConfigPC.GetValue("입출금전표일자", "False") == "True")
                {
                    DateTime dt = this.m_dOldDealdate;
                    this.dtpDealdate.EditValue = GMod.ConvertToDateTime(m_dOldDealdate);
                }
                if (this.txtSaleNum.Text != "")
                {
                    MessageBox.Show(string.Format("해당 전표를 찾을 수 없습니다.(전표번호:{0})", _masterIndex));
                }
                return false;
            }

            drMast = dtMast.Rows[0];
            try
            {
                // The link is refused when a customer is entered and differs from the master's
                // customer.
                if (!string.IsNullOrEmpty(fbCustomers.Code) && !fbCustomers.Code.Equals(drMast["ccode"].ToString()))
                {
                    MsgBox.ShowError("입력된 거래처와 전표에 등록 된 거래처 코드가 서로 다릅니다", "");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message.ToString());
            }
            // After linking, the deal price is loaded first, because GetRecvPayPrice and
            // SetComPlexAmount fill the amount from it.
            this.m_iMasterIndex = _masterIndex;
            this.txtDealNum.Text = drMast["dealnum"].ToString();
            this.txtSaleNum.Text = drMast["midx"].ToString();
            this.fbCustomers.SetTextCode(drMast["ccode"], drMast["comp_name"]);
            if (m_BizMode == BizMode.SALE)
            {
                fbCustomerCar.FindNameByCode(drMast["car_code"].ToString(), GVar.Db);
            }
            if (GVar.ConfigPC.GetValue("입출금전표일자", "False") == "True")
            {
                this.dtpDealdate.EditValue = GMod.ConvertToDateTime(drMast["dealdate"]);
            }
            this.FindDealTotalByDealNum();
            this.GetRecvPayPrice(this.fbCustomers.Code);

            if (this.m_bComplexAmountYn == true)
            {
                SetComPlexAmount();
            }

            this.DispTotal();
            this.SetSavePoint();
            return true;
        }

        private void FindDealTotalByDealNum()
        {
            // Unlinked: deal price 0, the customer locked only when the group has more than one
            // split, and the linked-only panel hidden. Linked: the deal price is the detail
            // tot_amt sum; SALE adds sale_d_prod, so 80000 plus 20000 shows 100000. The customer
            // is locked.
            if (this.m_iMasterIndex == -1)
            {
                this.txtDealPrice.Text = "0";
                if (this.m_dtTable_Complex == null)
                {
                    this.fbCustomers.IsEnabled = true;
                }
                else
                {
                    if (this.m_dtTable_Complex.Rows.Count > 1)
                    {
                        this.fbCustomers.IsEnabled = false;
                    }
                    else
                    {
                        this.fbCustomers.IsEnabled = true;
                    }
                }
                this.dcpDealMisu.Visibility = Visibility.Collapsed;

                this.chkPrevBaln.Visibility = Visibility.Visible;
                this.btnCate.Visibility = Visibility.Visible;
                return;
            }

            System.Text.StringBuilder sqlSelect = new System.Text.StringBuilder();
            sqlSelect.Append("select sum(s.tot_amt) as Total_amt ");
            if (this.m_BizMode == BizMode.SALE)
            {
                sqlSelect.Append(" from sale_d as s");
            }
            else
            {
                sqlSelect.Append(" from buy_d as s");
            }
            sqlSelect.AppendFormat(" where s.midx = {0}", this.m_iMasterIndex);
            string sqlSelect_str = sqlSelect.ToString();
            DataTable dtMast = GVar.Db.GetDataTable(sqlSelect_str);

            if (dtMast == null)
            {
                return;
            }

            if (dtMast.Rows.Count == 0)
            {
                return;
            }

            if (m_BizMode == BizMode.SALE)
            {
                sqlSelect_str = "SELECT IFNULL(SUM(dp.tot_amt), 0) as sum_tot_amt";
                sqlSelect_str += " FROM sale_d_prod dp";
                sqlSelect_str += string.Format(" WHERE dp.midx = {0}", m_iMasterIndex);

                DataRow tmpRow = GVar.Db.GetDataRow(sqlSelect_str);
                if (tmpRow != null)
                {
                    dtMast.Rows[0]["Total_amt"] = GMod.ConvertToDouble(dtMast.Rows[0]["Total_amt"].ToString()) + GMod.ConvertToDouble(tmpRow["sum_tot_amt"].ToString());
                }
            }

            this.txtDealPrice.Text = dtMast.Rows[0]["Total_amt"].ToString();

            this.fbCustomers.IsEnabled = false;
            this.dcpDealMisu.Visibility = Visibility.Visible;
        }

        private void FindDealNumByMidx()
        {
        }

        private void dtpDealdate_EditValueChanged(
            object sender,
            EditValueChangedEventArgs e)
        {
            // Ignores null and RefreshData's own writes. A date on or before closing is refused
            // and set back to the old value. The handler is detached while doing so, so the reset
            // does not run this check again.
            if (this.dtpDealdate.EditValue == null)
            {
                return;
            }

            if (this.m_bNoDateEvent)
            {
                return;
            }

            if (System.DateTime.Compare(this.dtpDealdate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                ZalneVia.MsgBox.ShowInformation(
                    string.Format("마감일({0:yyyy-MM-dd}) 이전으로 일자를 변경할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate), "");

                this.dtpDealdate.EditValueChanged -= new EditValueChangedEventHandler(dtpDealdate_EditValueChanged);
                this.dtpDealdate.EditValue = (DateTime)e.OldValue;
                this.dtpDealdate.EditValueChanged += new EditValueChangedEventHandler(dtpDealdate_EditValueChanged);
            }
            else
            {
                // A valid date enables Save unless a complex group with rows is loaded.
                if (this.m_dtTable_Complex == null)
                {
                    this.btnSave.IsEnabled = true;
                }
                else
                {
                    if (this.m_dtTable_Complex.Rows.Count > 0)
                    {
                        this.btnSave.IsEnabled = false;
                    }
                    else
                    {
                        this.btnSave.IsEnabled = true;
                    }
                }

                this.lblClosingCaption.Visibility = Visibility.Collapsed;
                // In non-edit modes with base-day checked, the balance is reloaded for the new
                // date.
                if (this.chkBaseDay.IsChecked == true && this.m_saveMode != SaveMode.EDIT)
                {
                    this.GetRecvPayPrice(this.fbCustomers.Code);
                }
            }
        }

        private void btnOffset_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new offset slip prefilled with the customer. After it is saved, a new slip
            // reloads the customer's balance and an existing slip reloads itself through
            // ComplexEdit.
            RecvPaySlipSaveWindow windowResult = new RecvPaySlipSaveWindow(SaveMode.ADDNEW);
            windowResult.Owner = this.Owner;
            windowResult.IsShowContinue = false;
            windowResult.chkContinueSave.IsChecked = false;
            windowResult.btnFind.Visibility = Visibility.Visible;
            windowResult.btnNew.Visibility = Visibility.Visible;

            if (this.fbCustomers.Code != "")
            {
                windowResult.m_sCcode = this.fbCustomers.Code;
                windowResult.m_sCName = this.fbCustomers.Text;
            }

            if (windowResult.ShowDialog() != true)
            {
                return;
            }

            if (m_saveMode == SaveMode.ADDNEW)
            {
                if (this.fbCustomers.Code != "")
                {
                    FindCust(int.Parse(fbCustomers.Code.ToString()), -1);
                }
            }
            else
            {
                this.ComplexEdit();
            }
        }

        private void chkPrevBaln_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue("chkPrevBaln", this.chkPrevBaln.IsChecked.ToString());

            if (this.fbCustomers.Code.ToString() != "")
            {
                this.GetRecvPayPrice(this.fbCustomers.Code);
            }
        }

        private void btnFindSaleCancel_Click(object sender, RoutedEventArgs e)
        {
            // Passing -1 finds no master row, so ReFreshSaleData clears the link.
            ReFreshSaleData(-1);
        }

        private void btnMoveMain_Click(object sender, RoutedEventArgs e)
        {
            // Closes without the unsaved question and opens the manage screen for this mode,
            // filtered to the current customer. An open panel is refreshed and shown; otherwise a
            // new one is created.
            this.m_bCloseCompulsoin = true;
            this.DialogResult = false;

            MdiChildCommon win = null;
            if (this.m_BizMode == BizMode.SALE)
            {
                win = ((MainWindow)App.Current.MainWindow).GetPanelByTagName("RecvPayManageUC_SALE", false);
            }
            else
            {
                win = ((MainWindow)App.Current.MainWindow).GetPanelByTagName("RecvPayManageUC_BUY", false);
            }

            if (win != null)
            {
                ((RecvPayManageUC)win).RefreshDataTable(int.Parse(this.fbCustomers.Code.ToString()));

                ((MainWindow)App.Current.MainWindow).MdiChildShow(win);

            }
            else
            {
                RecvPayManageUC mv = new RecvPayManageUC(this.m_BizMode, int.Parse(this.fbCustomers.Code.ToString()), false);
                ((MainWindow)App.Current.MainWindow).MdiChildShow(mv);
            }
        }

        private void SetToDay()
        {
            // Today comes from the database server's CURDATE; if the query returns no table, the
            // local clock is used. Past-date permission uses a separate authority key per mode.
            DateTime dDay = DateTime.Now;
            string sSql = string.Empty;
            DataTable dtSub = null;

            sSql = "SELECT CURDATE() as today";
            dtSub = GVar.Db.GetDataTable(sSql);

            if (dtSub != null)
            {
                dDay = (DateTime)dtSub.Rows[0]["today"];
            }

            this.m_DtToday = dDay;

            if (m_BizMode == BizMode.BUY)
            {
                this.m_bPastDayInputYn = GVar.Auth.CheckAuth("RecvPayPastDay_BUY", AuthorityType.VIEW_OR_USE, false, true, false);
            }
            else
            {
                this.m_bPastDayInputYn = GVar.Auth.CheckAuth("RecvPayPastDay_SALE", AuthorityType.VIEW_OR_USE, false, true, false);
            }
        }

        private bool CheckChangeDayYn()
        {
            // False only without past-date permission and with a date before m_DtToday.
            bool bRet = true;

            if (this.m_bPastDayInputYn == false)
            {
                if (this.dtpDealdate.DateTime < this.m_DtToday)
                {
                    bRet = false;
                }
            }
            return bRet;
        }

        /// <summary>복합결제 리스트 삭제</summary>
        private void btnComplexDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the focused split. If that was the last one, the group is null and
            // ComplexNew starts a fresh slip; otherwise the button states are refreshed.
            if (this.m_dtTable_Complex == null)
            {
                MessageBox.Show("삭제할 내역이 없습니다.", "확인");
                return;
            }

            if (this.m_dtTable_Complex.Rows.Count == 0)
            {
                MessageBox.Show("복합결제 내역이 한건도 없는경우는 삭제가 되지 않습니다.", "확인");

                return;
            }

            this.DataDelete(this.dataGrid1.View.FocusedRowHandle);

            if (this.m_dtTable_Complex == null)
            {
                this.ComplexNew();
            }
            else
            {
                this.SetTotalDisPlay();
            }
        }

        /// <summary> 선택된 행에 관련된 키를 리턴한다. </summary>
        private string GetRowKey(int _rowHandle)
        {
            // Negative row handles and rows that are not DataRowView yield null, meaning nothing
            // is selected.
            if (_rowHandle < 0)
            {
                return null;
            }

            var rowView = this.dataGrid1.GetRow(_rowHandle) as System.Data.DataRowView;
            if (rowView == null)
            {
                return null;
            }

            return rowView.Row[this.m_dbObject.KeyField].ToString();
        }

        ///<summary> 해당 리스트의 자료삭제 </summary>
        private bool DataDelete(int _rowHandle)
        {
            // Deletes a split and reverses its effects in order: log, customer balance plus total,
            // office balance, database row, points. The row then leaves the grid and the caller is
            // told. An empty group clears its number.
            string strKey = GetRowKey(_rowHandle);
            string sDealtype;
            double dDelPoint = 0;
            if (strKey == null)
            {
                MessageBox.Show("삭제할 자료를 먼저 선택해주세요.");
                return false;
            }

            // The row handle is mapped to the list index to find the DataRow behind the focused
            // grid row.
            DataRow drTop = this.m_dtTable_Complex.Rows[this.dataGrid1.GetListIndexByRowHandle(_rowHandle)];

            int iCcode = int.Parse(drTop["ccode"].ToString());
            double dTotal = double.Parse(drTop["total"].ToString());
            int iDealtype = int.Parse(drTop["dealtype"].ToString());
            double dSavepoint = double.Parse(drTop["savepoint"].ToString());
            double dUsepoint = double.Parse(drTop["usepoint"].ToString());

            int iocode = -1;
            // The slip's office is read only when per-office balances are kept; otherwise -1 is
            // passed.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                iocode = GMod.ConvertToInt(drTop["ocode"]);
            }

            sDealtype = "입출금전표 삭제";
            switch (this.m_BizMode)
            {
                case BizMode.BUY:
                    sDealtype = "출금전표 삭제";
                    break;
                case BizMode.SALE:
                    sDealtype = "입금전표 삭제";
                    break;
            }

            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?", sDealtype, false) == MessageBoxResult.No)
            {
                return false;
            }

            // When a deal type change triggers the delete, its edit log already exists.
            if (m_bDealTypeChangeYn == false)
            {
                m_dbObject.WriteLog(null, m_BizMode, 2, int.Parse(strKey), 0, DataInputPath.BASIC);
            }

            if (!this.Before_Customers_Update_Complex(iCcode, dTotal))
            {
                return false;
            }

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                switch (m_BizMode)
                {
                    case BizMode.BUY:
                        OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, iCcode, iocode, "arrear", dTotal);
                        break;
                    case BizMode.SALE:
                        OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, iCcode, iocode, "recvbl", dTotal);
                        break;
                }
            }

            if (!this.m_dbObject.DeleteRow_Biz(strKey, false, this.m_BizMode, true))
            {
                return false;
            }

            //포인트정산처리 
            dDelPoint = dUsepoint - dSavepoint;
            if (dDelPoint != 0)
            {
                if (!this.Before_Customers_CurnPoint(iCcode, dDelPoint))
                {
                    return false;
                }
                if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                {
                    OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, iCcode, iocode, "pt", dDelPoint);
                }
            }

            FloatMsg.Show("자료가 삭제되었습니다.",
                this, false, 1000);

            // Removes the deleted key from the grid table, which has nidx as primary key.
            GVar.Db.DataRowDelete(this.m_dtTable_Complex, strKey);
            this.dataGrid1.View.Focus();

            if (this.DeleteHandler != null)
            {
                this.DeleteHandler(strKey, this.m_saveMode);
            }

            if (this.m_dtTable_Complex.Rows.Count == 0)
            {
                this.DeleteComplexNum();

                this.m_sComplexNum = "";
                this.m_dtTable_Complex = null;
            }
            this.m_bComplexChangeYn = true;

            return true;
        }

        /// <summary>복합결제 저장시 이전거래처 잔액계산시</summary>
        private bool Before_Customers_Update_Complex(int _ccode, double _total)
        {
            // Adds _total back to customer _ccode's balance for the mode; false when no row was
            // updated.
            string sqlUpdate = string.Empty;

            switch (this.m_BizMode)
            {
                case BizMode.BUY:
                    sqlUpdate = "UPDATE customers SET "
                        + " cur_arrear = cur_arrear + " + _total.ToString()
                        + " , data_updated = data_updated where code = " + _ccode.ToString();
                    break;
                case BizMode.SALE:
                    sqlUpdate = "UPDATE customers SET "
                        + " cur_recvbl = cur_recvbl + " + _total.ToString()
                        + " , data_updated = data_updated where code = " + _ccode.ToString();
                    break;
            }

            if (sqlUpdate != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sqlUpdate) <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>거래처 포인트 복원</summary>
        private bool Before_Customers_CurnPoint(int _ccode, double _dAddpt)
        {
            // Adds _dAddpt, which may be negative, to the customer's cur_pt; false when no row was
            // updated.
            string sqlUpdate = string.Empty;
            sqlUpdate = "UPDATE customers SET "
                + "  cur_pt  = cur_pt  + " + _dAddpt.ToString()
                + " , data_updated = data_updated where code = " + _ccode.ToString();

            if (sqlUpdate != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sqlUpdate) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>복합결제 전송화면으로 가기 전에 거래번호 삭제</summary>
        private void DeleteComplexNum()
        {
            // Removes the group by setting complexnum to empty on every slip with the current
            // number in this office.
            string sqlDelete = string.Empty;
            sqlDelete = "";

            if (this.m_BizMode == BizMode.SALE)
            {
                sqlDelete = " update receive set";
            }
            else
            {
                sqlDelete = " update payment set";
            }
            sqlDelete += " complexnum = '' ";
            sqlDelete += " where ";
            sqlDelete += " complexnum = '" + this.m_sComplexNum + "'";
            if (GVar.ConfigDB.AddonCustShare)
            {
                sqlDelete += " and ocode = " + m_iOcode.ToString();
            }
            else
            {
                sqlDelete += " and ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }

            GVar.Db.ExecuteNonQuery(sqlDelete);
        }

        /// <summary>저장 후 전체 복합결제 내역이 보이도록 해당 창크기 조절</summary>
        private void btnSaveView_Click(object sender, RoutedEventArgs e)
        {
            // Edit: gives the current slip a group number and adds it to the grid before the wide
            // layout is shown.
            if (this.m_saveMode == SaveMode.EDIT)
            {
                this.ComplexNumCreate();

                this.RefreshSheetRow();
            }
            this.ComplexView(true);
            this.SetTotalDisPlay();
        }

        private void ComplexView(bool _ComplexYN)
        {
            // Complex layout: width 1035 with columns 2* and 1.5*, and keep-date restored. Single
            // layout: width 580 with the grid column at 0.
            GridLengthConverter gContent = new GridLengthConverter();
            if (_ComplexYN)
            {
                this.Width = 1035;

                Cdf_Main.Width = (GridLength)gContent.ConvertFromString("2*");
                Cdf_Sub.Width = (GridLength)gContent.ConvertFromString("1.5*");
                this.dcp_MoveMain.Visibility = Visibility.Visible;
                this.btnSaveView.Visibility = Visibility.Collapsed;

                if (this.m_cfgForm.GetValue("chkKeepDate", false.ToString()) == false.ToString())
                {
                    this.chkKeepDate.IsChecked = false;
                }
                else
                {
                    this.chkKeepDate.IsChecked = true;
                }
            }
            else
            {
                this.Width = 580;
                Cdf_Main.Width = (GridLength)gContent.ConvertFromString("1*");
                Cdf_Sub.Width = (GridLength)gContent.ConvertFromString("0");
                this.dcp_MoveMain.Visibility = Visibility.Collapsed;
                this.btnSaveView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>복합결제 테이블이 있는지 체크</summary>
        private bool CheckComplex(string _Nidx)
        {
            // Reads the stored complexnum into m_sComplexNum and returns whether it is non-empty.
            // A null result or a missing row returns true and leaves m_sComplexNum unchanged.
            string sqlSelect = string.Empty;
            DataTable dtCheck = null;

            sqlSelect = "select a.complexnum from " + this.MainTable + " as a where a.nidx = " + _Nidx;

            dtCheck = GVar.Db.GetDataTable(sqlSelect);
            if (dtCheck == null)
            {
                return true;
            }

            if (dtCheck.Rows.Count == 0)
            {
                return true;
            }
            this.m_sComplexNum = dtCheck.Rows[0]["complexnum"].ToString();
            if (m_sComplexNum == "")
            {
                return false;
            }
            return true;
        }

        /// <summary>복합결제 테이블 Load</summary>
        private void LoadDataComplexTable()
        {
            // Loads all slips of the group within the office, ordered by key, date and type. nidx
            // becomes the primary key for later row overwrite and delete, and the table is bound
            // to the grid.
            string sqlSelect = string.Empty;

            if (this.m_sComplexNum == "")
            {
                return;
            }
            sqlSelect = "";
            sqlSelect = " select a.nidx, a.total, b.name as dealname, a.ccode, a.amount, a.dc, a.dealtype, a.savepoint, a.usepoint, a.ocode from  " + this.MainTable + "  as a ";
            sqlSelect += " inner JOIN " + GMod.GetTransTable("code_dictionary") + " b ON (a.dealtype = b.code AND b.cate_code = 6" + GMod.GetTransWhr("b") + ") ";
            sqlSelect += " where ";
            sqlSelect += " a.complexnum = '" + this.m_sComplexNum + "'";
            if (GVar.ConfigDB.AddonCustShare)
            {
                sqlSelect += " and a.ocode = " + m_iOcode.ToString();
            }
            else
            {
                sqlSelect += " and a.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }
            sqlSelect += " order by a.nidx, a.dealdate, a.dealtype ";

            if (this.m_dtTable_Complex != null)
            {
                this.m_dtTable_Complex.Dispose();
            }
            this.m_dtTable_Complex = GVar.Db.GetDataTable(sqlSelect);
            GVar.Db.CreateTablePrimaryKey(this.m_dtTable_Complex, new string[] { "nidx" });

            this.dataGrid1.ItemsSource = this.m_dtTable_Complex;
        }

        /// <summary>
        /// Saves the current split and keeps the window open. The sequence matches btnSave_Click,
        /// with no rollback copy. The group number is assigned, the caller told, the grid row
        /// refreshed and the row accepted, so closing does not ask about changes.
        /// </summary>
        private void btnComplexSave_Click(object sender, RoutedEventArgs e)
        {
            if (!this.AssignData())
            {
                return;
            }

            if (!this.IsValid())
            {
                return;
            }

            if (m_saveMode == SaveMode.EDIT)
            {
                m_dbObject.WriteLog(m_dtTable, m_BizMode, 0, -1, 0, DataInputPath.BASIC);
                if (m_dtTable.Rows[0]["dealtype", DataRowVersion.Original].ToString() !=
                    m_dtTable.Rows[0]["dealtype", DataRowVersion.Current].ToString())
                {
                    m_bDealTypeChangeYn = true;
                    DeleteRow();
                    if (!m_bDeleteRowSucceed)
                    {
                        return;
                    }
                }
            }

            bool succ = false;
            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW:
                    succ = this.DbInsert();
                    break;
                case SaveMode.EDIT:
                    if (m_dtTable.Rows[0]["dealtype", DataRowVersion.Original].ToString() !=
                        m_dtTable.Rows[0]["dealtype", DataRowVersion.Current].ToString())
                    {
                        succ = this.DbInsert();
                        m_dbObject.UpdateDeatype(m_dtTable.Rows[0], m_BizMode);
                        if (this.m_dtTable_Complex != null)
                        {
                            // After delete plus insert, the selected grid row takes the new key.
                            this.m_dtTable_Complex.Rows[this.dataGrid1.GetSelectedRowHandles()[0]]["nidx"] = m_dtTable.Rows[0]["nidx"];
                        }
                    }
                    else
                    {
                        succ = this.DbUpdate();
                    }
                    break;
            }

            if (!succ)
            {
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            this.m_bComplexChangeYn = true;
            this.Save_After();

            //새로입력일때 거래번호를 주면서 갱신을 넘겨준다.
            this.ComplexNumCreate();
            if (this.CallerHandler != null)
            {
                this.CallerHandler(this.Nidx, this.m_saveMode);
            }

            this.RefreshSheetRow();
            this.m_dtTable.Rows[0].AcceptChanges();

            this.SetTotalDisPlay();

            FloatMsg.Show("자료가 저장되었습니다.",
                this, false, 1000);
        }

        /// <summary>
        /// A group number is generated only once, then stamped on the current slip on every call.
        /// </summary>
        private void ComplexNumCreate()
        {
            if (this.m_sComplexNum == "")
            {
                this.m_sComplexNum = this.m_dbObject.GetDealNum(GVar.Db, this.m_dtTable.Rows[0], this.m_BizMode);
            }
            this.m_dbObject.UpdateDealNum(GVar.Db, this.m_dtTable.Rows[0], this.m_BizMode, this.m_sComplexNum);
        }

        private void btnComplexNew_Click(object sender, RoutedEventArgs e)
        {
            this.ComplexNew();
        }

        /// <summary>
        /// Starts another split of the current group; it does nothing for new slips. The customer
        /// and link of the current slip carry over. A linked slip gets the deal price minus the
        /// group total as its amount; an unlinked one loads the customer's balance.
        /// </summary>
        private void ComplexNew()
        {
            if (m_saveMode == SaveMode.ADDNEW)
            {
                return;
            }

            int iCcode = int.Parse(m_dtTable.Rows[0]["ccode"].ToString());
            int iDealIndex = -1;
            if (m_dtTable.Rows[0]["dealidx"].ToString() != "")
            {
                iDealIndex = int.Parse(m_dtTable.Rows[0]["dealidx"].ToString());
            }

            this.ChangeNewMode();

            this.Nidx = "-1";
            this.m_iMasterIndex = -1;

            this.m_dtTable.Rows.Clear();

            this.m_dbObject.GetNewRow(this.m_dtTable);

            //포인트 설정
            dBfUsePoint = 0;
            dBFSavePoint = 0;

            // The deal type changes only when fixed: the saved type with chkDealTypeUse, otherwise
            // code 0.
            if (m_cfgForm.GetValue("chkDealTypeFix", false.ToString()) == false.ToString())
            {
                this.chkDealTypeFix.IsChecked = false;
            }
            else
            {
                this.chkDealTypeFix.IsChecked = true;
                if (m_cfgForm.GetValue("chkDealTypeUse", true.ToString()) == true.ToString())
                {
                    this.cmbDealType.SelectedValue = this.m_cfgForm.GetValue("cmbDealType", "0");
                }
                else
                {
                    this.cmbDealType.SelectedValue = 0;
                }
            }
            // Keep-date carries the current date into the new split; otherwise today.
            if (this.chkKeepDate.IsChecked == true)
            {
                this.m_dtTable.Rows[0]["dealdate"] = this.dtpDealdate.DateTime;
            }
            else
            {
                this.m_dtTable.Rows[0]["dealdate"] = System.DateTime.Today;
            }
            this.m_dtTable.Rows[0]["dealtype"] = this.cmbDealType.SelectedValue;
            this.m_dtTable.Rows[0]["input_type"] = DataInputPath.BASIC;
            this.m_dtTable.Rows[0]["ccode"] = DBNull.Value;

            this.txtOffset.Text = "";
            this.btnOffset.IsEnabled = false;

            this.m_dtTable.Rows[0]["charge_code"] = 0;
            this.m_dtTable.Rows[0]["charge_name"] = "미지정";

            if (!this.RefreshData())
            {
                this.Close();
                return;
            }

            this.Setting_DealTypeFix();

            this.AutoBankcode();

            this.AutoCardcode();

            if (iDealIndex == -1)
            {
                this.FindCust(iCcode);
            }
            else
            {
                // The flag makes ReFreshSaleData set the amount to the remaining deal price.
                this.m_bComplexAmountYn = true;
                this.ReFreshSaleData(iDealIndex);
                this.m_bComplexAmountYn = false;
            }
            this.SetTotalDisPlay();
            this.m_dtTable.Rows[0].AcceptChanges();
        }

        private void SetComPlexAmount()
        {
            // Remaining = deal price - sum of split totals, never below 0: 100000 - 70000 gives
            // 30000, and 100000 - 120000 gives 0.
            double dComplexTotal = 0;
            double dAmount = 0;
            double dTotal = double.Parse(this.txtDealPrice.Text.ToString());
            if (this.m_dtTable_Complex != null && this.m_dtTable_Complex.Rows.Count > 0)
            {
                dComplexTotal = double.Parse(this.m_dtTable_Complex.Compute("Sum(total)", "").ToString());
            }
            dAmount = dTotal - dComplexTotal;
            if (dAmount > 0)
            {
                this.txtAmount.Text = dAmount.ToString();
            }
            else
            {
                this.txtAmount.Text = "0";
            }
        }

        private void MoveComplexSelectRow()
        {
            // Focuses the grid row whose key equals Nidx, using its list position as the row
            // handle.
            for (int i = 0; i < this.m_dtTable_Complex.Rows.Count; i++)
            {
                if (this.m_dtTable_Complex.Rows[i]["nidx"].ToString() == this.Nidx)
                {
                    this.dataGrid1.View.FocusedRowHandle = i;
                    return;
                }
            }
        }

        private void dataGrid1_CurrentItemChanged(
            object sender,
            CurrentItemChangedEventArgs e)
        {
            // Selecting a grid row loads that slip: a new slip switches to edit mode, an edited
            // one reloads. Events without a routed event, or raised before loading ends, are
            // ignored.
            if (e.RoutedEvent == null)
            {
                return;
            }

            if (!this.m_bComplexSelectYn)
            {
                return;
            }

            string sNow;
            DataRowView drh = e.NewItem as DataRowView;

            if (drh != null
                && drh.Row["nidx"].ToString() != "")
            {
                sNow = drh.Row["nidx"].ToString();
            }
            else
            {
                sNow = "";
            }

            if (sNow == "")
            {
                return;
            }

            this.Nidx = sNow;

            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                this.ChangeUpdateMode();
                return;
            }
            else
            {
                this.ComplexEdit();
                return;
            }
        }

        private void ComplexEdit()
        {
            // Reloads the slip Nidx from the database, refreshes controls and balance, and fixes
            // the deal type. It also saves the amount and fee for card receipt re-posting.
            this.m_dtTable = null;
            if (!this.LoadDataTable(this.Nidx))
            {
                this.Close();
                return;
            }
            if (!this.RefreshData())
            {
                this.Close();
                return;
            }
            this.GetRecvPayPrice(this.fbCustomers.Code);
            this.chkDealTypeFix.IsChecked = true;
            this.Setting_DealTypeFix();
            this.m_fOldAmount = GMod.ConvertToDouble(this.m_dtTable.Rows[0]["amount"].ToString());
            this.m_fOldFee = GMod.ConvertToDouble(this.m_dtTable.Rows[0]["fee"].ToString());
        }

        private void RefreshSheetRow()
        {
            // Fetches the grid columns for the current slip. New: builds the empty group table if
            // needed, appends the row and selects it. Edit: creates and appends when there is no
            // group, otherwise overwrites the row with the same key.
            string sqlSelect = string.Empty;
            sqlSelect = "";
            sqlSelect = " select a.nidx, a.total, b.name as dealname, a.ccode, a.amount, a.dc, a.dealtype, a.savepoint, a.usepoint, a.ocode ";
            sqlSelect += " , dealnum_recv";
            if (this.m_BizMode == BizMode.SALE)
            {
                sqlSelect += ", cancel_flag, changemoney";
            }
            sqlSelect += " from " + this.MainTable + " as a ";
            sqlSelect += " inner JOIN " + GMod.GetTransTable("code_dictionary") + " b ON (a.dealtype = b.code AND b.cate_code = 6" + GMod.GetTransWhr("b") + ") ";
            sqlSelect += " where ";
            sqlSelect += " a.nidx = " + this.Nidx;
            sqlSelect += " order by a.nidx, a.dealdate, a.dealtype ";

            DataRow drRow = GVar.Db.GetDataRow(sqlSelect);

            if (drRow == null)
            {
                return;
            }

            switch (this.m_saveMode)
            {
                case SaveMode.ADDNEW:
                    if (this.m_dtTable_Complex == null)
                    {
                        this.ComplexVirtual();
                    }
                    this.m_dtTable_Complex.ImportRow(drRow);
                    this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(this.m_dtTable_Complex.Rows.Count - 1);
                    break;
                case SaveMode.EDIT:
                    if (this.m_dtTable_Complex == null)
                    {
                        this.ComplexVirtual();
                        this.m_dtTable_Complex.ImportRow(drRow);
                        this.dataGrid1.SelectedItem = this.dataGrid1.GetRowByListIndex(this.m_dtTable_Complex.Rows.Count - 1);
                    }
                    else
                    {
                        GVar.Db.DataRowOverwrite(drRow, this.m_dtTable_Complex);
                    }
                    break;
            }
        }

        private void ComplexVirtual()
        {
            // Querying nidx = -1 yields the grid's column layout with no rows, used to start a
            // group.
            string sqlSelect = string.Empty;
            sqlSelect = "";
            sqlSelect = " select a.nidx, a.total, b.name as dealname, a.ccode, a.amount, a.dc, a.dealtype, a.savepoint, a.usepoint, a.ocode from  " + this.MainTable + "  as a ";
            sqlSelect += " inner JOIN " + GMod.GetTransTable("code_dictionary") + " b ON (a.dealtype = b.code AND b.cate_code = 6" + GMod.GetTransWhr("b") + ") ";
            sqlSelect += " where ";
            sqlSelect += " a.nidx = -1";
            sqlSelect += " order by a.nidx, a.dealdate, a.dealtype ";

            if (this.m_dtTable_Complex != null)
            {
                this.m_dtTable_Complex.Dispose();
            }
            this.m_dtTable_Complex = GVar.Db.GetDataTable(sqlSelect);
            GVar.Db.CreateTablePrimaryKey(this.m_dtTable_Complex, new string[] { "nidx" });

            this.dataGrid1.ItemsSource = this.m_dtTable_Complex;
        }

        private void SetResult(int m_key, bool m_SaleYN, int m_carcode = -1)
        {
            // Applies the caller's preset. A master index (m_SaleYN true) opens the existing slip
            // of that master through CheckResult, or links a new one. A customer code fills the
            // customer (and the car in SALE) and the default bankbook.
            if (this.m_BizMode == BizMode.SALE)
            {
                if (m_SaleYN)
                {
                    if (!this.CheckResult(m_key))
                    {
                        this.txtSaleNum.Text = m_key.ToString();
                        this.ReFreshSaleData(m_key);
                        this.SetBaseBankCode();
                    }
                }
                else
                {
                    this.ComplexView(false);
                    if (m_bDealdateParam.ToString("yyyy-MM-dd") != "0001-01-01")
                    {
                        this.dtpDealdate.EditValue = m_bDealdateParam;
                        m_bDealdateParam = new DateTime();
                    }
                    this.FindCust(m_key, m_carcode);
                    this.SetBaseBankCode();
                }
            }
            else if (this.m_BizMode == BizMode.BUY)
            {
                if (m_SaleYN)
                {
                    if (!this.CheckResult(m_key))
                    {
                        this.txtSaleNum.Text = m_key.ToString();
                        this.ReFreshSaleData(m_key);
                        this.SetBaseBankCode();
                    }
                }
                else
                {
                    this.ComplexView(false);
                    if (m_bDealdateParam.ToString("yyyy-MM-dd") != "0001-01-01")
                    {
                        this.dtpDealdate.EditValue = m_bDealdateParam;
                        m_bDealdateParam = new DateTime();
                    }
                    this.FindCust(m_key, -1);
                    this.SetBaseBankCode();
                }
            }
        }

        /// <summary>복합결제가 있는 입출금전표를 조회해옴</summary>
        private bool CheckResult(int _iKey)
        {
            // Finds slips that reference master _iKey. None: stays new and returns false. One:
            // opens it in edit. Several: opens the first with the group layout. For one or more,
            // the mode switches to edit and true is returned.
            var tChkDataTable = this.CheckDataTable(_iKey).Copy();

            if (tChkDataTable == null)
            {
                this.m_sComplexNum = "";
                this.ComplexView(false);
                return false;
            }

            if (tChkDataTable.Rows.Count == 0)
            {
                this.m_sComplexNum = "";
                this.ComplexView(false);
                return false;
            }
            else if (tChkDataTable.Rows.Count > 1)
            {
                this.Nidx = tChkDataTable.Rows[0]["nidx"].ToString();
                this.m_sComplexNum = tChkDataTable.Rows[0]["complexnum"].ToString();
                this.ComplexView(true);
            }
            else
            {
                this.Nidx = tChkDataTable.Rows[0]["nidx"].ToString();
                this.m_sComplexNum = "";
                this.ComplexView(false);
            }
            this.ChangeUpdateMode();
            return true;
        }

        /// <summary>
        /// Lists key and group number of every slip in the mode's table linked to master _iKey.
        /// </summary>
        private DataTable CheckDataTable(int _iKey)
        {
            string sqlSelect = string.Empty;
            sqlSelect = "";
            sqlSelect = "select a.nidx, a.complexnum from ";
            if (this.m_BizMode == BizMode.SALE)
            {
                sqlSelect += " receive as a";
            }
            else if (this.m_BizMode == BizMode.BUY)
            {
                sqlSelect += " payment as a";
            }
            sqlSelect += " where";
            sqlSelect += " a.dealidx  = " + _iKey.ToString();

            return GVar.Db.GetDataTable(sqlSelect);
        }

        private void ChangeUpdateMode()
        {
            // Switches the window to editing slip Nidx: reloads the row, relabels the title, hides
            // new-only options, refreshes controls and balance, and fixes the deal type.
            this.m_dtTable = null;
            this.m_saveMode = SaveMode.EDIT;
            if (!this.LoadDataTable(this.Nidx))
            {
                this.Close();
                return;
            }

            this.Title = this.Title.Replace("『신규등록』", "『수정』");

            this.chkContinueSave.Visibility = Visibility.Collapsed;
            this.chkKeepData.Visibility = Visibility.Collapsed;
            this.dcp_StartLocation.Visibility = Visibility.Collapsed;
            if (!this.RefreshData())
            {
                this.Close();
                return;
            }
            this.GetRecvPayPrice(this.fbCustomers.Code);
            this.chkDealTypeFix.IsChecked = true;
            this.Setting_DealTypeFix();
            this.m_fOldAmount = GMod.ConvertToDouble(this.m_dtTable.Rows[0]["amount"].ToString());
            this.m_fOldFee = GMod.ConvertToDouble(this.m_dtTable.Rows[0]["fee"].ToString());
        }

        private void ChangeNewMode()
        {
            // Switches to new-slip mode, relabels the title and unlocks the deal type; no effect
            // if already new.
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                return;
            }

            this.m_saveMode = SaveMode.ADDNEW;
            this.Title = this.Title.Replace("『수정』", "『신규등록』");
            this.cmbDealType.IsEnabled = true;
            this.chkDealTypeFix.IsEnabled = true;
        }

        /// <summary>거래처 코드가 있는지 확인하고 있을시 자료를 셋팅</summary>
        private void FindCust(int _ikey, int _icarKey = -1)
        {
            // Sets the customer by code and, when _icarKey > -1, the car that belongs to that
            // customer. It then loads balance, totals and save point. An unknown code shows a
            // message and changes nothing.
            string sqlSelect = "  SELECT code, comp_name, comp_alias, biztype FROM customers ";
            sqlSelect += " WHERE code = " + _ikey.ToString();

            DataTable dtMast = GVar.Db.GetDataTable(sqlSelect);

            if (dtMast.Rows.Count > 0)
            {
                DataRow drMast = dtMast.Rows[0];

                string sccode = drMast["code"].ToString();
                string sCname = drMast["comp_name"].ToString();
                int iBiztype = int.Parse(drMast["biztype"].ToString());
                this.fbCustomers.SetTextCode(sccode, sCname);

                //Find박스 거래처차량 입력
                if (_icarKey > -1)
                {
                    sqlSelect = "  SELECT code, name, number FROM customer_car ";
                    sqlSelect += " WHERE ccode = " + _ikey.ToString();
                    sqlSelect += " AND code = " + _icarKey.ToString();

                    DataTable dtCarInf = GVar.Db.GetDataTable(sqlSelect);
                    if (dtCarInf.Rows.Count > 0)
                    {
                        fbCustomerCar.SetTextCode(dtCarInf.Rows[0]["code"], dtCarInf.Rows[0]["number"].ToString());
                    }
                }

                this.GetRecvPayPrice(sccode);
                this.DispTotal();

                this.SetSavePoint();
                return;
            }
            MessageBox.Show("해당 거래처을 찾을수 없습니다!", "확인");
            return;
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // A left double-click loads the focused row's slip, as selecting it does.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            string sNow;
            sNow = this.GetRowKey(this.dataGrid1.View.FocusedRowHandle);

            if (sNow == null)
            {
                return;
            }

            if (sNow == "")
            {
                return;
            }

            this.Nidx = sNow;

            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                this.ChangeUpdateMode();
                return;
            }
            else
            {
                this.ComplexEdit();
                return;
            }
        }

        /// <summary> 카드, 통장, 미지정등의 결제방식을 선택하면 최초 각각의 매칭되는은행, 카드 등에서 초기값을 불러온다.</summary>
        private void AutoBankcode()
        {
            // Picks a default bankbook for new slips with deal type 2. The customer's default
            // wins; otherwise an office with one visible bankbook uses it. With several, the
            // single one flagged fixyn = 1 is used, and failing that a single visible bankbook
            // from a fresh query.
            string sqlSelect = string.Empty;
            int iCount = 0;
            DataTable dtSub = null;

            if (int.Parse(this.cmbDealType.SelectedValue.ToString()) != 2)
            {
                return;
            }

            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                if (this.fbCustomers.Code != "")
                {
                    this.SetBaseBankCode();
                    if (this.fbBankbook.Code != "")
                    {
                        return;
                    }
                }

                if (GVar.ConfigDB.AddonCustShare)
                {
                    sqlSelect = "SELECT COUNT(*) AS cnt FROM bankbook WHERE ocode = "
                    + m_iOcode.ToString();
                }
                else
                {
                    sqlSelect = "SELECT COUNT(*) AS cnt FROM bankbook WHERE ocode = "
                    + GVar.LoginUser.OfficeCode.ToString();
                }
                sqlSelect += " AND hidden = 0";

                iCount = GMod.ConvertToInt(GVar.Db.ExecuteScalar(sqlSelect, false).ToString());

                if (iCount == 1)
                {
                    if (GVar.ConfigDB.AddonCustShare)
                    {
                        sqlSelect = "SELECT nidx, name FROM bankbook WHERE ocode = "
                        + m_iOcode.ToString();
                    }
                    else
                    {
                        sqlSelect = "SELECT nidx, name FROM bankbook WHERE ocode = "
                        + GVar.LoginUser.OfficeCode.ToString();
                    }

                    sqlSelect += " AND hidden = 0";

                    dtSub = GVar.Db.GetDataTable(sqlSelect);

                    if (dtSub != null)
                    {
                        if (dtSub.Rows.Count == 1)
                        {
                            this.fbBankbook.SetTextCode(dtSub.Rows[0]["nidx"].ToString(), dtSub.Rows[0]["name"].ToString());
                        }
                    }
                }
                else if (iCount > 1)
                {
                    if (GVar.ConfigDB.AddonCustShare)
                    {
                        sqlSelect = "SELECT nidx, name FROM bankbook WHERE ocode = "
                        + m_iOcode.ToString();
                    }
                    else
                    {
                        sqlSelect = "SELECT nidx, name FROM bankbook WHERE ocode = "
                        + GVar.LoginUser.OfficeCode.ToString();
                    }

                    sqlSelect += " AND fixyn = 1";
                    sqlSelect += " AND hidden = 0";

                    dtSub = GVar.Db.GetDataTable(sqlSelect);

                    if (dtSub != null)
                    {
                        if (dtSub.Rows.Count == 1)
                        {
                            this.fbBankbook.SetTextCode(dtSub.Rows[0]["nidx"].ToString(), dtSub.Rows[0]["name"].ToString());
                        }
                        else
                        {
                            if (GVar.ConfigDB.AddonCustShare)
                            {
                                sqlSelect = "SELECT nidx, name FROM bankbook WHERE ocode = "
                              + m_iOcode.ToString();
                            }
                            else
                            {
                                sqlSelect = "SELECT nidx, name FROM bankbook WHERE ocode = "
                              + GVar.LoginUser.OfficeCode.ToString();
                            }

                            sqlSelect += " AND hidden = 0";

                            dtSub = GVar.Db.GetDataTable(sqlSelect);

                            if (dtSub != null)
                            {
                                if (dtSub.Rows.Count == 1)
                                {
                                    this.fbBankbook.SetTextCode(dtSub.Rows[0]["nidx"].ToString(), dtSub.Rows[0]["name"].ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>출금액 /저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkAmountSkip_Click(object sender, RoutedEventArgs e)
        {
            // Saves the option under the checkbox's own name and sets whether tab stops at the
            // amount.
            this.m_cfgForm.SetValue(this.chkAmountSkip.Name, this.chkAmountSkip.IsChecked.ToString());
            if (this.chkAmountSkip.IsChecked == true)
            {
                this.txtAmount.IsTabStop = false;
            }
            else
            {
                this.txtAmount.IsTabStop = true;
            }
        }

        /// <summary>출금할인/저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkDcSkip_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue(this.chkDcSkip.Name, this.chkDcSkip.IsChecked.ToString());
            if (this.chkDcSkip.IsChecked == true)
            {
                this.txtDc.IsTabStop = false;
                this.txtDc_rate.IsTabStop = false;
            }
            else
            {
                this.txtDc.IsTabStop = true;
                this.txtDc_rate.IsTabStop = true;
            }
        }

        /// <summary>비고/저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkRemarksSkip_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue(this.chkRemarksSkip.Name, this.chkRemarksSkip.IsChecked.ToString());
            if (this.chkRemarksSkip.IsChecked == true)
            {
                this.txtRemarks.IsTabStop = false;
            }
            else
            {
                this.txtRemarks.IsTabStop = true;
            }
        }

        /// <summary>사용유형/저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkUsersTypeSkip_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue(this.chkUsersTypeSkip.Name, this.chkUsersTypeSkip.IsChecked.ToString());
            if (this.chkUsersTypeSkip.IsChecked == true)
            {
                ControlsUtil.SetTabStop(this.cmbUsersType, false);
            }
            else
            {
                ControlsUtil.SetTabStop(this.cmbUsersType, true);
            }
        }

        /// <summary>연동번호/저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkNoneSkip_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue(this.chkNoneSkip.Name, this.chkNoneSkip.IsChecked.ToString());
            if (this.chkNoneSkip.IsChecked == true)
            {
                this.txtDealNum.IsTabStop = false;
                this.txtSaleNum.IsTabStop = false;
            }
            else
            {
                this.txtDealNum.IsTabStop = true;
                this.txtSaleNum.IsTabStop = true;
            }
        }

        /// <summary>상계/저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkOffsetSkip_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue(this.chkOffsetSkip.Name, this.chkOffsetSkip.IsChecked.ToString());
            if (this.chkOffsetSkip.IsChecked == true)
            {
                this.btnOffset.IsTabStop = false;
                this.txtOffset.IsTabStop = false;
            }
            else
            {
                this.btnOffset.IsTabStop = true;
                this.txtOffset.IsTabStop = true;
            }
        }

        /// <summary>담당자/저장유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkEmployeesSkip_Click(object sender, RoutedEventArgs e)
        {
            this.m_cfgForm.SetValue(this.chkEmployeesSkip.Name, this.chkEmployeesSkip.IsChecked.ToString());
            if (this.chkEmployeesSkip.IsChecked == true)
            {
                this.fbEmployees.IsTabStop = false;
            }
            else
            {
                this.fbEmployees.IsTabStop = true;
            }
        }

        /// <summary>입금/출금일자유지 쉽게 체크박스 변경 이벤트</summary>
        private void chkKeepDate_Click(object sender, RoutedEventArgs e)
        {
            // Writes the kept date, or today, into the row at once.
            this.m_cfgForm.SetValue(this.chkKeepDate.Name, this.chkKeepDate.IsChecked.ToString());
            if (this.chkKeepDate.IsChecked == true)
            {
                this.m_dtTable.Rows[0]["dealdate"] = this.dtpDealdate.DateTime;
            }
            else
            {
                this.m_dtTable.Rows[0]["dealdate"] = System.DateTime.Today;
            }
        }

        private void cmbStartLocation_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The first selection at load has no removed items, so only user changes save the
            // start location.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            this.m_cfgForm.SetValue("시작위치", this.cmbStartLocation.SelectedIndex.ToString());
        }

        private void chkIncludeSale_Click(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("chkIncludeSale", this.chkIncludeSale.IsChecked.ToString());

            if (this.fbCustomers.Code.ToString() != "")
            {
                this.GetRecvPayPrice(this.fbCustomers.Code);
            }
        }

        private void btnCate_Click(object sender, RoutedEventArgs e)
        {
            // Shows when previous balance autofill applies, with and without a linked master.
            string Msg = string.Empty;
            MsgBox.ShowInformation("매입/정비전표가 연결되어 있는 경우\n * [전미수자동입금등록]와 [정비 연동건 포함] 체크 시 입금액에 전미수가 입력됩니다.\n\n매입/정비전표가 연결되어있지 않는 경우\n * [전미수자동입금등록] 체크 시 입금액에 전미수가 입력됩니다.", "");
        }

        /// <summary>거래처의 오피스번호를 구한다</summary>
        private int GetCustomerOcode(string _ccode)
        {
            // Returns the office of customer _ccode; empty, "0" or unknown codes return 0.
            if (string.IsNullOrEmpty(_ccode) || int.Parse(_ccode) == 0)
            {
                return 0;
            }

            string sqlSelect = string.Empty;
            int iOcode = 0;

            sqlSelect = string.Format("SELECT ocode FROM customers WHERE code = {0}", _ccode);

            DataRow drMast = GVar.Db.GetDataRow(sqlSelect);

            if (drMast != null)
            {
                iOcode = int.Parse(drMast["ocode"].ToString());
            }
            return iOcode;
        }

        /// <summary>
        /// Deletes the stored slip before a changed deal type is inserted again. It uses the
        /// Original row values, so the reversal matches what was saved. It needs edit permission
        /// and a stored date after closing, and frees the card log links on success.
        /// </summary>
        private void DeleteRow()
        {
            bool sSucceed = false;
            m_bDeleteRowSucceed = false;
            string stmp = string.Empty;

            string sNidx = string.Empty;
            string sCcode = string.Empty;
            string sTotal = string.Empty;
            string sDealType = string.Empty;
            string sSavepoint = string.Empty;
            string sUsepoint = string.Empty;
            string sb_logcode = string.Empty;
            string sOcode = "-1";

            switch (this.m_BizMode)
            {
                case BizMode.BUY:
                    stmp = "출금전표";
                    break;
                case BizMode.SALE:
                    stmp = "입금전표";
                    break;
            }

            if (!GVar.Auth.CheckAuth(this.m_Title_Name, AuthorityType.EDIT, false, true, true))
            {
                return;
            }

            if (System.DateTime.Compare(
                 System.DateTime.Parse(m_dtTable.Rows[0]["dealdate"].ToString())
                , GVar.ConfigDB.LastClosingDate) <= 0)
            {
                System.Windows.MessageBox.Show(
                    string.Format("마감일({0:yyyy-MM-dd}) 이전의 데이터가 있습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate),
                    "확인");
                return;
            }

            // Each value is appended to an empty string, so each holds just the original column
            // text.
            sNidx += string.Format("{0}", m_dtTable.Rows[0]["nidx"].ToString());
            sCcode += string.Format("{0}", m_dtTable.Rows[0]["ccode", DataRowVersion.Original].ToString());
            sTotal += string.Format("{0}", m_dtTable.Rows[0]["total", DataRowVersion.Original].ToString());
            sDealType += string.Format("{0}", m_dtTable.Rows[0]["dealtype", DataRowVersion.Original].ToString());
            sSavepoint += string.Format("{0}", m_dtTable.Rows[0]["savepoint", DataRowVersion.Original].ToString());
            sUsepoint += string.Format("{0}", m_dtTable.Rows[0]["usepoint", DataRowVersion.Original].ToString());
            sb_logcode += string.Format("{0}", m_dtTable.Rows[0]["b_logcode"].ToString());
            // The office is passed only when per-office balances are kept; otherwise -1.
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                sOcode = string.Format("{0}", m_dtTable.Rows[0]["ocode", DataRowVersion.Original].ToString());
            }

            if (!DataDeleteTotal(sNidx, int.Parse(sCcode), double.Parse(sTotal), int.Parse(sDealType), double.Parse(sSavepoint), double.Parse(sUsepoint), int.Parse(sb_logcode), int.Parse(sOcode)))
            {
                sSucceed = false;
            }
            else
            {
                sSucceed = true;
            }

            m_bDeleteRowSucceed = sSucceed;
            if (sSucceed)
            {
                // Card log rows linked to this slip key are unlinked: card_buy_log with linktype 0
                // for BUY, and card_sale_log and card_log with linktype 1 for SALE.
                if (GVar.ConfigDB.AddonCardBuyReport)
                {
                    string _sql = string.Empty;

                    if (this.m_BizMode == BizMode.BUY)
                    {
                        _sql = "UPDATE card_buy_log SET linkcode = 0, linktype = NULL WHERE linkcode = " + sNidx + " AND linktype = 0";
                        GVar.Db.ExecuteScalar(_sql, false);
                    }
                }

                if (GVar.ConfigDB.AddonCardSaleReport)
                {
                    string _sql = string.Empty;

                    if (this.m_BizMode == BizMode.SALE)
                    {
                        _sql = "UPDATE card_sale_log SET linkcode = 0, linktype = NULL WHERE linkcode = " + sNidx + " AND linktype = 1";
                        GVar.Db.ExecuteScalar(_sql, false);

                        _sql = "UPDATE card_log SET linkcode = 0, linktype = NULL WHERE linkcode = " + sNidx + " AND linktype = 1";
                        GVar.Db.ExecuteScalar(_sql, false);
                    }
                }
            }
            else
            {
                FloatMsg.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.", this, false, 1000);
            }
        }

        ///<summary>해당 리스트의 자료삭제 </summary>
        private bool DataDeleteTotal(string _nidx, int _ccode, double _total, int _idealtype, double _dsavepoint, double _dusepoint, int _b_logcode = 0, int _ocode = -1)
        {
            // Deletes slip _nidx and reverses its customer and office balances and its point
            // difference, in the same order as DataDelete. Total 100 and used 30 with saved 10
            // restores 100 of balance and 20 points.
            double dDelPoint = 0;

            if (m_bDealTypeChangeYn == false)
            {
                m_dbObject.WriteLog(null, m_BizMode, 2, int.Parse(_nidx), 0, DataInputPath.BASIC);
            }

            if (!this.Before_Customers_Update(_ccode, _total))
            {
                return false;
            }

            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
            {
                switch (m_BizMode)
                {
                    case BizMode.BUY:
                        OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, _ccode, _ocode, "arrear", _total);
                        break;
                    case BizMode.SALE:
                        OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, _ccode, _ocode, "recvbl", _total);
                        break;
                }
            }

            if (!this.m_dbObject.DeleteRow_Biz(_nidx, false, this.m_BizMode, true, _b_logcode))
            {
                return false;
            }

            //포인트정산처리 
            dDelPoint = _dusepoint - _dsavepoint;
            if (dDelPoint != 0)
            {
                if (!this.Before_Customers_CurnPoint(_ccode, dDelPoint))
                {
                    return false;
                }
                if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                {
                    OfficeXCustomerBalanceTable.UpdateOfficeXCustomerCurrentBalance(GVar.Db, _ccode, _ocode, "pt", dDelPoint);
                }
            }

            return true;
        }

        /// <summary>수정시 이전거래처 잔액계산</summary>
        private bool Before_Customers_Update(int _ccode, double _total)
        {
            // Adds _total back to customer _ccode's balance for the mode; returns false when no
            // row was updated.
            string sqlUpdate = string.Empty;

            switch (this.m_BizMode)
            {
                case BizMode.BUY:
                    sqlUpdate = "UPDATE customers SET "
                        + " cur_arrear = cur_arrear + " + _total.ToString()
                        + ", data_updated = data_updated where code = " + _ccode.ToString();
                    break;
                case BizMode.SALE:
                    sqlUpdate = "UPDATE customers SET "
                        + " cur_recvbl = cur_recvbl + " + _total.ToString()
                        + ", data_updated = data_updated where code = " + _ccode.ToString();
                    break;
            }

            if (sqlUpdate != string.Empty)
            {
                if (GVar.Db.ExecuteNonQuery(sqlUpdate) <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary> 외상승인, 카드, 통장, 미지정등의 결제방식을 선택하면 최초 각각의 매칭되는 카드등에서 초기값을 불러온다.</summary>
        private void AutoCardcode()
        {
            // For new slips with deal type 1, selects the card automatically only when the login
            // office has exactly one visible card.
            string sqlSelect = string.Empty;
            int iCount = 0;
            DataTable dtSub = null;
            if (int.Parse(this.cmbDealType.SelectedValue.ToString()) != 1)
            {
                return;
            }

            // 신규등록이라면
            if (this.m_saveMode == SaveMode.ADDNEW)
            {
                sqlSelect = "SELECT COUNT(*) AS cnt FROM credit_card WHERE ocode = "
                    + GVar.LoginUser.OfficeCode.ToString();
                sqlSelect += " AND hidden = 0";

                if (GMod.ConvertToInt(GVar.Db.ExecuteScalar(sqlSelect, false).ToString()) == 1)
                {
                    sqlSelect = "SELECT nidx, name FROM credit_card WHERE ocode = "
                        + GVar.LoginUser.OfficeCode.ToString();
                    sqlSelect += " AND hidden = 0";

                    dtSub = GVar.Db.GetDataTable(sqlSelect);

                    if (dtSub != null)
                    {
                        if (dtSub.Rows.Count == 1)
                        {
                            this.fbCRCard.SetTextCode(dtSub.Rows[0]["nidx"].ToString(), dtSub.Rows[0]["name"].ToString());
                        }
                    }
                }
            }
        }


        /// <summary> 콤보박스에 입력되어지지 않은 코드의 값을 수정일시에 보여지게 하기 위해 추가합니다. </summary>
        /// <param name="_code">code값.</param>
        /// <param name="_value">name값.</param>
        private void AddItemToComboBox(string _code, string _value)
        {
            // Adds a code and name pair to the table behind the deal type combobox, so a hidden
            // type can be shown, and sorts that table's default view by code.
            System.Data.DataView dv = this.cmbDealType.ItemsSource as System.Data.DataView;
            if (dv == null)
            {
                return;
            }
            DataTable dt = dv.Table;
            DataRow dr = dt.NewRow();
            dr["code"] = _code;
            dr["name"] = _value;
            dt.Rows.Add(dr);

            dt.DefaultView.Sort = "code ASC";
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Prints a receipt after the option dialog, with office details from m_iOcode. The
            // 세액종류 option: 0 prints the amount as tax-free, 1 adds tax on top of it, 2 treats it
            // as including tax and splits it into supply and VAT; the printed total is supply plus
            // VAT.
            var win = new RecvPayPintOptionDialog(m_BizMode);
            win.Owner = this.Owner;
            Nullable<bool> result = win.ShowDialog();
            if (result == true)
            {
                string query = "SELECT *";
                query += " FROM offices AS o";
                query += string.Format(" WHERE o.code = {0}", m_iOcode);
                DataRow drOfficeRow = GVar.Db.GetDataRow(query);

                Dictionary<string, string> options = win.GetOptions();

                PrintPreviewWindow prWin = new PrintPreviewWindow(true);
                prWin.Owner = this.Owner;
                prWin.m_bPrintBack = true;

                RecvPayPrintData data = new RecvPayPrintData();
                data.ToCompName = this.fbCustomers.Text;

                data.FromCompName = drOfficeRow["comp_name"].ToString();
                data.FromCompSN = drOfficeRow["comp_sn"].ToString();
                data.FromCeoName = drOfficeRow["ceo_name"].ToString();
                data.FromCompAddress = drOfficeRow["addr_m"] + " " + drOfficeRow["addr_d"];
                data.FromBizStatus = drOfficeRow["biz_status"].ToString();
                data.FromBizItem = drOfficeRow["biz_item"].ToString();

                data.DealDate = dtpDealdate.DateTime;
                data.Detail = txtRemarks.Text;

                double dAmount = GMod.ConvertToDouble(this.txtAmount.Text);
                int iVatAssistType = GMod.ConvertToInt(options["세액종류"]);
                double dTax = 0, dVat = 0, dAmt = 0, dVat1 = 0, dTot = 0;

                switch (iVatAssistType)
                {
                    case 0:
                        FnPrice.GetPriceVatTotalByAmount(dAmount, dAmount, 0, 1, 0, 0, TaxType.FREE_TAX, TaxCalculateType.NO_TAX,
                            out dTax, out dVat, out dVat1, out dTot);
                        break;
                    case 1:
                        FnPrice.GetPriceVatTotalByAmount(dAmount, dAmount, 0, 1, 0, 0, TaxType.NORMAL_TAX, TaxCalculateType.ADD_TAX,
                            out dTax, out dVat, out dVat1, out dTot);
                        break;
                    case 2:
                        FnPrice.GetPriceAmtVatByTotal(dAmount, 1, TaxType.NORMAL_TAX, TaxCalculateType.INCLUDE,
                            out dTax, out dAmt, out dVat1);
                        dTax = dAmt;
                        dTot = dAmt + dVat1;
                        break;
                }

                data.Amount = dTax;
                data.Vat = dVat1;
                data.TotalAmount = dTot;

                RecvPayPrint printer = new RecvPayPrint();
                printer.Print(prWin, data, options);
                prWin.ShowDialog();
            }
        }

        private enum ReceiveTaxType
        {
            NONE = 0,
            ISSUED = 1,
        }
    }
}
