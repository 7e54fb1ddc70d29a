/*
 * Edits one offset slip that lowers a customer's receivable and payable balances by the same
 * amount. Window_Loaded loads the slip by key into m_dtTable, or puts a new row with default
 * values in its place, and in edit mode finds the paired payment row. RefreshData then shows the
 * row and records the loaded amounts, and GetRecvPayPrice fills the balance boxes from the
 * customers table. On save, AssignData copies the controls into the row, IsValid checks it, and
 * DbInsert or DbUpdate write through RecvPayTable inside one transaction. If the customer changed,
 * the old customer's balances are restored first in the same transaction. ChangeMode and
 * ContinueAddNew reload this shared state so the window can switch between new and edit without
 * closing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;

using MjWpfForms ;
using ZalneVia ;

using Fenvonix.Modules;
using Fenvonix.BaseClasses ;
using Fenvonix.DbObject ;

namespace Fenvonix
{
    /// <summary>
    /// RecvPaySlipSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RecvPaySlipSaveWindow : Window
    {
        private const int CODE_MAX_LENGTH = 4;

        /// <summary>
        /// Creates the default row, runs the table-level validation and writes both offset rows for
        /// a save.
        /// </summary>
        private RecvPayTable m_dbObject;
        /// <summary>
        /// Holds the slip being edited; every method reads Rows[0], so a row must exist once
        /// loading finishes.
        /// </summary>
        private System.Data.DataTable m_dtTable;

        private IConfigManager m_cfgForm;
        private SaveMode m_saveMode;

        /// <summary>
        /// Set by RefreshData from the date picker. IsValid checks it against the closing date, and
        /// GetRecvPayPrice and IsValid compare the current date to it to detect a date change.
        /// </summary>
        private DateTime m_dOldDealdate; // 최초값 수정체크용, sqlserver dealdate datetime
        /// <summary>
        /// Set only by GetRecvPayPrice from the customer's biztype; it keeps its earlier value when
        /// that lookup finds no row. IsValid reads it to accept only one customer type.
        /// </summary>
        private int m_iCustPart; // 거래처구분(1:판매, 2:매입정비, 3:매입)
        /// <summary>
        /// m_fOldTot, m_fOldSale and m_fOldBuy are the amount and the two customer balances as
        /// loaded. The constructor and ChangeMode reset them to zero, and RefreshData sets them
        /// again.
        /// </summary>
        private double m_fOldTot;
        private double m_fOldSale;
        private double m_fOldBuy;
        /// <summary>
        /// Empty in new mode. Save, Get_cur and GetRecvPayPrice compare the selected customer to
        /// this code to detect a customer change.
        /// </summary>
        private string m_ccode ; // 기존거래처

        public string Nidx { get; set; }
        /// <summary>
        /// The continue-save checkbox is shown only when this is true and the window is in new
        /// mode.
        /// </summary>
        public bool IsShowContinue { private get; set; }
        /// <summary>
        /// Called after every successful save with the saved key and the mode.
        /// </summary>
        public SaveWindowDelegate CallerHandler { private get; set; }

        /// <summary>
        /// Table that LoadDataTable reads the slip from; the constructor sets it.
        /// </summary>
        private string MainTable = string.Empty ;
        /// <summary>
        /// Index 0 is the receive key and index 1 is the paired payment key found by FindKey_Buy.
        /// Both stay "-1" until edit mode sets them, and DbUpdate writes to these two keys.
        /// </summary>
        private string[] m_CurNidx = new string[] { "-1", "-1" };
        /// <summary>
        /// When not empty, Window_Loaded and btnNew_Click preselect this customer and load its
        /// balances.
        /// </summary>
        public string m_sCcode { get; set; }
        public string m_sCName { get; set; }

        /// <summary>
        /// Base title captured on load, so ChangeMode can append the mode text without stacking
        /// suffixes.
        /// </summary>
        string m_sTitle;

        // 기존 값 백업
        private DataRow m_oldOfficeXCustomerCurrentBalanceRow;

        /// <summary>
        /// The mode is fixed here. Nidx starts at "-1", so a caller that opens an existing slip
        /// must set Nidx before the window loads.
        /// </summary>
        public RecvPaySlipSaveWindow(SaveMode _saveMode)
        {
            InitializeComponent();

            m_fOldTot = 0;
            m_fOldSale = 0;
            m_fOldBuy = 0;

            m_saveMode = _saveMode;
            m_dbObject = new RecvPayTable(GVar.Db);
            // Per-window settings keyed by the type name; this window stores the continue-save
            // checkbox state there.
            m_cfgForm = GMod.GetUserConfig(GetType().Name);

            MainTable = "receive";
            this.Nidx = "-1";
            m_sCcode = "";
            m_sCName = "";
        }

        #region Events...

        /// <summary>
        /// The order matters: the row is loaded first, defaults or pair keys are set next, and
        /// RefreshData runs before GetRecvPayPrice. That way the old date, customer and amounts are
        /// recorded before the balances are compared with them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtRemarks.MaxHeight = 100;

            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            // Customer lookup is limited to the login user's office and to customers with both
            // business modes.
            CustomersFindWindow.Params paramC = new CustomersFindWindow.Params("");
            paramC.Ocode = GVar.LoginUser.OfficeCode;
            paramC.BizMode = BizMode.BOTH;
            paramC.IsOnlyBizeModeBoth = true;
            fbCustomers.Parms = paramC;

            // Returns false only when the query result is null; an empty result still passes.
            if (LoadDataTable(this.Nidx) == false)
            {
                this.Close();
                return;
            }

            m_sTitle = this.Title;
            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title = this.Title + "- 『신규등록』";
                    // GetNewRow supplies the row that the following lines and all later code read
                    // as Rows[0].
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dtTable.Rows[0]["dealdate"] = DateTime.Today;
                    m_dtTable.Rows[0]["dealtype"] = (int)Fenvonix.DbObject.TaxTypeAddRow.상계;

                    
                    m_dtTable.Rows[0]["submemo"] = "매입정비상계";
                    m_dtTable.Rows[0]["input_type"] = DataInputPath.BASIC;
                    m_dtTable.Rows[0]["ccode"] = DBNull.Value;
                    m_dtTable.Rows[0]["charge_code"] = 0;
                    m_dtTable.Rows[0]["charge_name"] = "미지정";
                    // Accepting the defaults makes them the baseline, so Window_Closing's Modified
                    // test reacts only to user input.
                    m_dtTable.Rows[0].AcceptChanges();
                    break;

                case SaveMode.EDIT:
                    this.Title = this.Title + "- 『수정』";
                    m_CurNidx[0] = this.Nidx;
                    // Gives "-1" when no payment row matches this slip's office, date, customer
                    // and deal type.
                    m_CurNidx[1] = FindKey_Buy(this.Nidx);
                    break;
            }

            if (this.m_saveMode == SaveMode.ADDNEW
                && this.IsShowContinue == true)
            {
                this.chkContinueSave.Visibility = System.Windows.Visibility.Visible;
                // Reads back the "True"/"False" text saved by chkContinueSave_Click; any stored
                // value other than "False" checks the box.
                if (this.m_cfgForm.GetValue(this.chkContinueSave.Name, false.ToString()) == false.ToString())
                {
                    this.chkContinueSave.IsChecked = false;
                }
                else
                {
                    this.chkContinueSave.IsChecked = true;
                }
            }
            else
            {
                this.chkContinueSave.Visibility = System.Windows.Visibility.Hidden;
            }

            // 화면표시
            if (RefreshData() == false)
            {
                this.Close();
                return;
            }

            if (this.m_saveMode == SaveMode.EDIT)
            {
                // With an unchanged customer and date, this shows the loaded amounts rather than
                // recomputed balances.
                GetRecvPayPrice(fbCustomers.Code);
            }

            fbCustomers.Focus();

            // A preset customer disables New and replaces the customer shown, even in edit mode.
            if (m_sCcode != "")
            {
                btnNew.IsEnabled = false;
                fbCustomers.SetTextCode(m_sCcode, m_sCName);
                GetRecvPayPrice(m_sCcode);
            }

            // Snapshot of the office-customer balance row, used by Before_Office_Customers_Update
            // if the customer changes on save.
            if(GVar.ConfigDB.AddonOfficeCustomerBalanceManage && m_saveMode == SaveMode.EDIT)
            {
                // 기존 값 백업
                int iCcode = GMod.ConvertToInt(m_dtTable.Rows[0]["ccode"]);
                int iOcode = GMod.ConvertToInt(m_dtTable.Rows[0]["ocode"]);

                string strQuery = "SELECT *";
                strQuery += " FROM office_x_customer_current_balance";
                strQuery += string.Format(" WHERE ccode = {0} AND ocode = {1}", iCcode, iOcode);

                m_oldOfficeXCustomerCurrentBalanceRow = GVar.Db.GetDataRow(strQuery);
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 without modifier keys saves through the button's click path.
            if(e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Checks input authority after the window renders and closes the window if it is denied.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 권한
            if (GVar.Auth.CheckAuth("RecvPaySlipManageUC", AuthorityType.INPUT, false, true, true) == false)
            {
                this.Close();
                return;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // After a successful save DialogResult is true and the prompt is skipped. Otherwise
            // AssignData first writes the current control values into the row, so the RowState
            // test sees what the user typed.
            if (this.DialogResult != true)
            {
                // 변경된 내용이 있으면 경고
                if (m_dtTable != null && m_dtTable.Rows.Count > 0 && AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인", false) == MessageBoxResult.No)
                    {
                        // Answering No cancels the close.
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // Runs for every close that is not cancelled.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region General Functions...

        /// <summary>
        /// The inner join on customers means a slip whose customer row is missing returns no row.
        /// Derived columns include cur_baln = cur_recvbl - cur_arrear, so 500 and 300 give 200. The
        /// key goes through ConvertToInt before it is placed in the query.
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            // 기록을 로딩한다.
            string strQuery;
            
            strQuery = " select  m.nidx, m.dealdate,  m.ocode, m.ccode, c.comp_alias, c.comp_name,  m.amount, m.total, m.dc, m.dealtype,  m.fee, m.subcode, m.submemo,  m.expiredate, m.charge_code,  e3.name as charge_name, m.remarks,  m.dealidx, m.input_type,  m.card_code, cc.name as card_name,  m.bankbook_code, bb.name as bank_name,  m.`savepoint`,  m.usepoint,  m.amount + m.dc + m.usepoint as oldtot,  m.usepoint - m.`savepoint` as oldpoint,   m.accountbook_code,  m.changemoney, m.gcode, m.car_code,  m.data_creator, e2.name as data_creator_name,  m.data_updater, e1.name as data_updater_name,  m.data_updated, m.data_created, c.cur_arrear AS cur_arrear, c.cur_recvbl AS cur_recvbl, c.cur_recvbl - c.cur_arrear as cur_baln, m.userstype from " + MainTable + " m "
                        + " inner join customers c on m.ccode = c.code "
                        + " left join employees e1 on m.data_updater = e1.code "
                        + " left join employees e2 on m.data_creator = e2.code "
                        + " left join employees e3 on m.charge_code = e3.code "
                        + " LEFT JOIN credit_card cc on m.card_code = cc.nidx "
                        + " LEFT JOIN bankbook bb on m.bankbook_code = bb.nidx "
			            + " where m.nidx = " + GMod.ConvertToInt(_code).ToString();
                        
            m_dtTable = GVar.Db.GetDataTable(strQuery);
            if (m_dtTable == null) return false;

            return true;
        }

        /// <summary>
        /// Copies Rows[0] into the controls and records the old values; it always returns true. The
        /// amount and both balance columns must hold numbers, because double.Parse throws on an
        /// empty string.
        /// </summary>
        private bool RefreshData()
        {
            // 화면에 표시한다.
            DataRow rowData = m_dtTable.Rows[0];
            dtpDealdate.EditValue = GMod.ConvertToDateTime(rowData["dealdate"]);
            // Read back from the picker, so the stored value matches what later comparisons with
            // dtpDealdate.DateTime see.
            m_dOldDealdate = dtpDealdate.DateTime;

            if (m_saveMode != SaveMode.ADDNEW)
            {
                fbCustomers.SetTextCode(rowData["ccode"].ToString(), rowData["comp_name"].ToString());
                m_ccode = rowData["ccode"].ToString();
            }
            else // 입력시초기화
            {
                // Clearing m_ccode makes any customer chosen later count as changed in
                // GetRecvPayPrice and Get_cur.
                fbCustomers.SetTextCode(DBNull.Value, DBNull.Value);
                m_ccode = string.Empty;
            }

            fbEmployees.SetTextCode(rowData["charge_code"].ToString(), rowData["charge_name"].ToString());

            txtSaleBaln.Text = rowData["cur_recvbl"].ToString();
            txtBuyBaln.Text = rowData["cur_arrear"].ToString();
            txtAmount.Text = rowData["amount"].ToString();
            txtBaln.Text = rowData["cur_baln"].ToString();
            m_fOldTot = double.Parse(rowData["amount"].ToString());
            m_fOldSale = double.Parse(rowData["cur_recvbl"].ToString());
            m_fOldBuy = double.Parse(rowData["cur_arrear"].ToString());

            txtRemarks.Text = rowData["remarks"].ToString();

            // Audit fields are shown only for an existing slip.
            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", rowData["data_created"]);
                txtDataCreatorName.Text = rowData["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", rowData["data_creator"]);
                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", rowData["data_updated"]);
                txtDataUpdaterName.Text = rowData["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", rowData["data_updater"]);
            }

            return true;
        }

        /// <summary>
        /// Writes every editable field into Rows[0] through TableBase.ChangedAssign and always
        /// returns true.
        /// </summary>
        private bool AssignData()
        {
            // 입력받은 정보를 인스턴스에 설정한다.
            DataRow rowData = m_dtTable.Rows[0];

            if (m_saveMode != SaveMode.ADDNEW)
                TableBase.ChangedAssign(rowData, "nidx", this.Nidx);

            TableBase.ChangedAssign(rowData, "ocode", GVar.LoginUser.OfficeCode);
            TableBase.ChangedAssign(rowData, "dealdate", dtpDealdate.EditValue);

            if (fbCustomers.Code != "")
            {                
                TableBase.ChangedAssign(rowData, "ccode", fbCustomers.Code);
            }
            else
            {                
                TableBase.ChangedAssign(rowData, "ccode", DBNull.Value);
            }

            TableBase.ChangedAssign(rowData, "amount", txtAmount.Value);
            // Discount and points are forced to zero, so total always equals amount.
            TableBase.ChangedAssign(rowData, "dc", 0);
            TableBase.ChangedAssign(rowData, "savepoint", 0);
            TableBase.ChangedAssign(rowData, "usepoint", 0);
            TableBase.ChangedAssign(rowData, "total", txtAmount.Value);

            if (fbCustomers.Code != "")
            {
                // 거래처가 없을경우 매출미수금과 매입미불금을 재설정 해주지 않는다.
                TableBase.ChangedAssign(rowData, "cur_arrear", Get_cur(fbCustomers.Code, BizMode.BUY));
                TableBase.ChangedAssign(rowData, "cur_recvbl", Get_cur(fbCustomers.Code, BizMode.SALE));
            }

            if (fbEmployees.Code != "")
            {
                TableBase.ChangedAssign(rowData, "charge_code", fbEmployees.Code);
            }
            else
            {
                // With no employee the charge code is 0, the same as the default row.
                TableBase.ChangedAssign(rowData, "charge_code", 0);
            }

            TableBase.ChangedAssign(rowData, "remarks", txtRemarks.Text);
            return true;
        }

        /// <summary>
        /// Fills and validates the row, writes it in one transaction, then restores the key and
        /// either clears the form for another entry or closes the dialog.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnSave.IsFocused == false)
            {
                this.btnSave.Focus();
            }

            if (AssignData() == false) return;

            if (IsValid() == false) return;

            bool bSucc = false;
            // The balance restores and both offset rows are written in one transaction, so a
            // failed step rolls back the ones before it.
            using (DbTransaction t = GVar.Db.BeginTransaction())
            {
                switch (m_saveMode)
                {
                    case SaveMode.ADDNEW:
                        bSucc = DbInsert();
                        break;
                    case SaveMode.EDIT:
                        // When an edit moves the slip to another customer, the old customer's
                        // balances are restored before the new values are written.
                        if (fbCustomers.Code != m_ccode)
                        {
                            if (Before_Customers_Update() == false)
                            {
                                // Leaving the switch with bSucc false sends the transaction to
                                // rollback.
                                bSucc = false;
                                break;
                            }
                            if(GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                                Before_Office_Customers_Update();
                        }
                        bSucc = DbUpdate();
                        break;
                }
                if (bSucc)
                    t.Commit();
                else
                    t.Rollback();
            }

            if (bSucc == false)
            {
                // The same message covers no change and a failed write.
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }
            // After saving a new entry, the key is reset to the receive row that pairs with the saved key
            // through FindKey, which joins receive to payment.
            if (m_saveMode == SaveMode.ADDNEW)
                this.Nidx = FindKey(this.Nidx);
            // Accepting the row after the key is written makes Window_Closing see no unsaved
            // changes.
            m_dtTable.Rows[0]["nidx"] = this.Nidx;
            m_dtTable.Rows[0].AcceptChanges();

            FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false);

            if (this.CallerHandler != null)
                this.CallerHandler(this.Nidx, m_saveMode);

            // Continue mode keeps the window open in new mode. Otherwise setting DialogResult
            // closes the dialog.
            if (this.chkContinueSave.IsChecked == true
                && this.m_saveMode == SaveMode.ADDNEW)
            {
                ContinueAddNew();
            }
            else
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Sets the same defaults as Window_Loaded's new branch, plus gcode 0, and keeps the window
        /// in new mode. RefreshData then reloads the old-value fields from the fresh row.
        /// </summary>
        private void ContinueAddNew()
        {
            this.Nidx = "-1";
            // Clearing the saved row makes the row added by GetNewRow become Rows[0].
            m_dtTable.Rows.Clear();
            m_dbObject.GetNewRow(m_dtTable);
            m_dtTable.Rows[0]["dealdate"] = DateTime.Today;
            
            m_dtTable.Rows[0]["dealtype"] = (int)Fenvonix.DbObject.TaxTypeAddRow.상계;

            m_dtTable.Rows[0]["submemo"] = "매입정비상계";
            m_dtTable.Rows[0]["input_type"] = DataInputPath.BASIC;
            m_dtTable.Rows[0]["ccode"] = DBNull.Value;
            m_dtTable.Rows[0]["charge_code"] = 0;
            m_dtTable.Rows[0]["charge_name"] = "미지정";
            m_dtTable.Rows[0]["gcode"] = 0;
            m_dtTable.Rows[0].AcceptChanges();

            //화면표시
            if (RefreshData() == false)
            {
                this.Close();
                return;
            }
        }

        /// <summary>
        /// Runs the checks in order. The first failure shows a message, usually focuses the related
        /// control, and returns false.
        /// </summary>
        private bool IsValid()
        {
            // UI단 Valid체크
            string strQuery = string.Empty;

            if (fbCustomers.Code == "")
            {
                MsgBox.ShowInformation("[거래처]은(는) 필수 입력사항입니다.", "필수입력");
                fbCustomers.Focus();
                return false;
            }

            // Both the originally loaded date and the new date must be later than the closing
            // date; a slip dated on the closing day itself is rejected.
            if (DateTime.Compare(m_dOldDealdate, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MessageBox.Show(string.Format("마감일({0:yyyy-MM-dd}) 이전의 날짜는 전표를 변경, 등록 및 삭제할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate), "확인");
                dtpDealdate.Focus();
                return false;
            }

            if (DateTime.Compare(dtpDealdate.DateTime, GVar.ConfigDB.LastClosingDate) <= 0)
            {
                MessageBox.Show(string.Format("마감일({0:yyyy-MM-dd}) 이전의 날짜는 전표를 변경, 등록 및 삭제할 수 없습니다.\n[마감해제] 후 처리가 가능합니다.", GVar.ConfigDB.LastClosingDate), "확인");
                dtpDealdate.Focus();
                return false;
            }

            // A future date is allowed only after the user confirms it.
            if (dtpDealdate.DateTime > DateTime.Today)
            {
                if (MessageBox.Show("오늘이후 일자(미래)입니다. 그래도 저장하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    dtpDealdate.Focus();
                    return false;
                }
            }

            // Relies on m_iCustPart from the most recent GetRecvPayPrice call.
            if (m_iCustPart != (int)CustomersType.PURCHASE_AS)
            {
                MessageBox.Show("상계처리는 매입정비처만 가능합니다.", "확인");
                fbCustomers.Focus();
                return false;
            }

            // Compares the text, so only the exact text "0" is caught here.
            if (txtAmount.Text == "0")
            {
                MessageBox.Show("상계금액을 0으로 처리할 수 없습니다.", "필수입력");
                txtAmount.Focus();
                return false;
            }

            // Allows one offset per customer per day, counted in the payment table. An edit checks
            // only when the date changed, because on the same date the slip would count itself.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                strQuery = @" select count(*) as cnt from payment where" ;
                strQuery = strQuery + " ccode = " + int.Parse(fbCustomers.Code).ToString();
                strQuery = strQuery + " and dealdate = '" + dtpDealdate.DateTime.ToString("yyyy-MM-dd") + "'";
                strQuery = strQuery + " and dealtype = " + ((int)Fenvonix.DbObject.TaxTypeAddRow.상계).ToString();
                if (int.Parse(GVar.Db.ExecuteScalar(strQuery, false)) > 0)
                {
                    MessageBox.Show("이미 동일일자에 입력된 상계처리가 있습니다.\n\n거래처별로 하루에 한번만 상계처리가 가능합니다.\n\n해당자료 검색후 금액을 수정하시기 바랍니다.", "확인");
                    return false;
                }

                // Both displayed balances must be non-zero text for a new offset.
                if (txtSaleBaln.Text == "0" || txtBuyBaln.Text == "0")
                {
                    MessageBox.Show("미수금 또는 미불금이 0입니다.\n\n미수금과 미불금이 모두 발생한 경우만 상계처리가 가능합니다.", "상계처리");
                    txtAmount.Focus();
                    return false;
                }
            }
            else if(m_saveMode == SaveMode.EDIT && DateTime.Compare(m_dOldDealdate, dtpDealdate.DateTime) != 0)
            {
                strQuery = @" select count(*) as cnt from payment where" ;
                strQuery = strQuery + " ccode = " + int.Parse(fbCustomers.Code).ToString();
                strQuery = strQuery + " and dealdate = '" + dtpDealdate.DateTime.ToString("yyyy-MM-dd") + "'";
                strQuery = strQuery + " and dealtype = " + ((int)Fenvonix.DbObject.TaxTypeAddRow.상계).ToString();
                if (int.Parse(GVar.Db.ExecuteScalar(strQuery, false)) > 0)
                {
                    MessageBox.Show("이미 동일일자에 입력된 상계처리가 있습니다.\n\n거래처별로 하루에 한번만 상계처리가 가능합니다.", "확인");
                    return false;
                }
            }

            // RecvPayTable's own rules run last; the control mapped to the failing field name gets
            // focus when it can.
            if (m_dbObject.IsValidInput(m_saveMode, m_dtTable.Rows[0]) == false)
            {
                if (m_dbObject.LastInvalidErrMessage != string.Empty)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }
                Control focusControl = ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);
                if (focusControl != null && focusControl.Focusable == true) focusControl.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stamps the creator and updater, inserts through InsertRow_OffSet, and then takes the key
        /// that the insert left in the row.
        /// </summary>
        private bool DbInsert()
        {
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;
            
            if (m_dbObject.InsertRow_OffSet(m_dtTable.Rows[0], true) == false) return false; // Insert!!!

            this.Nidx = m_dtTable.Rows[0]["nidx"].ToString(); // new를 위해(설정노드활성화)

            return true;
        }

        /// <summary>
        /// Writes to the two keys stored in m_CurNidx, not to Nidx.
        /// </summary>
        private bool DbUpdate()
        {
            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            // An edit updates the sale-side row (receive) and the buy-side row (payment) in turn.
            // If the second update fails, btnSave_Click rolls the first one back.
            if (m_dbObject.UpdateRow_OffSet(m_dtTable.Rows[0], m_CurNidx[0], true, BizMode.SALE) == false) return false; // Update!!!
            if (m_dbObject.UpdateRow_OffSet(m_dtTable.Rows[0], m_CurNidx[1], true, BizMode.BUY) == false) return false; // Update!!!

            return true;
        }

        #endregion

        /// <summary>
        /// Saves the checkbox state for the next time the window opens.
        /// </summary>
        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue(chkContinueSave.Name, chkContinueSave.IsChecked.ToString());
        }

        /// <summary>
        /// A failed lookup resets the balance and amount boxes to zero and clears the remarks and
        /// employee.
        /// </summary>
        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            if (succ)
                GetRecvPayPrice(fbCustomers.Code);
            else
            {
                txtOffset.Text = "";
                txtSaleBaln.Text = "0";
                txtBuyBaln.Text = "0";
                txtAmount.Text = "0";
                txtBaln.Text = "0";
                txtRemarks.Text = "";
                fbEmployees.SetTextCode("", "");
            }
        }

        /// <summary>
        /// Reads the customer's stored balances and type, and recomputes the balances as of the
        /// slip date when the date or customer changed. It then fills the boxes and proposes an
        /// amount according to the mode.
        /// </summary>
        private void GetRecvPayPrice(string _code)
        {
            string strQuery;

            double dBuyBaln = 0;
            double dSaleBaln = 0;
            double dBaln = 0;

            // Empty input becomes "-1" so int.Parse succeeds and the query finds no customer.
            if (_code == "") _code = "-1";

            strQuery = @" SELECT a.cur_arrear, a.cur_recvbl, a.biztype, a.biztype, 
            a.remarks, a.memo, a.charge_code, e1.name as charge_name FROM customers as a 
            inner join employees e1 on a.charge_code = e1.code ";
            strQuery = strQuery + " WHERE a.code = " + int.Parse(_code).ToString();
            // The inner join on employees means a customer without a matching charge employee
            // gives no row, so the balances stay 0.
            DataTable dt = GVar.Db.GetDataTable(strQuery);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                dBuyBaln = double.Parse(dr["cur_arrear"].ToString());
                dSaleBaln = double.Parse(dr["cur_recvbl"].ToString());
                dBaln = dSaleBaln - dBuyBaln;
                m_iCustPart = int.Parse(dr["biztype"].ToString());
                txtOffset.Text = dr["remarks"].ToString();

                // The customer's default employee is used only when none is already chosen.
                if (fbEmployees.Code == "")
                    fbEmployees.SetTextCode(dr["charge_code"].ToString(), dr["charge_name"].ToString());
            }
            else
            {
                dBuyBaln = 0;
                dSaleBaln = 0;
                dBaln = 0;
            }

            // In new mode m_ccode is empty, so any selected customer takes this branch.
            if (dtpDealdate.DateTime != m_dOldDealdate || fbCustomers.Code != m_ccode)
            {
                dBuyBaln = Fenvonix.DbObject.CustomersTable.GetCurnBalance(GVar.Db, int.Parse(_code), BizMode.BUY, dtpDealdate.DateTime);
                dSaleBaln = Fenvonix.DbObject.CustomersTable.GetCurnBalance(GVar.Db, int.Parse(_code), BizMode.SALE, dtpDealdate.DateTime);
                dBaln = dSaleBaln - dBuyBaln;
            }

            switch (m_saveMode)
            {
                // New mode proposes the smaller balance by absolute value: sale 500 and buy 800
                // give 500.
                case SaveMode.ADDNEW:
                    txtSaleBaln.Text = dSaleBaln.ToString();
                    txtBuyBaln.Text = dBuyBaln.ToString();
                    txtBaln.Text = dBaln.ToString();
                    // 작은 미수/미지금 계산
                    if (Math.Abs(dSaleBaln) < Math.Abs(dBuyBaln))
                        txtAmount.Text = this.txtSaleBaln.Text;
                    else
                        txtAmount.Text = this.txtBuyBaln.Text;
                    break;
                case SaveMode.EDIT:
                    // An edit with a changed customer or date compares signed values: sale 800 and
                    // buy 500 propose 500.
                    if(fbCustomers.Code != m_ccode || dtpDealdate.DateTime !=  m_dOldDealdate)
                    {
                        // 조회이거나 수정화면에서의 거래처 변경시 상영
                        txtSaleBaln.Text = dSaleBaln.ToString();
                        txtBuyBaln.Text = dBuyBaln.ToString();
                        txtBaln.Text = dBaln.ToString();
                        // 작은 미수/미지금 계산
                        if(dSaleBaln >= dBuyBaln)
                            txtAmount.Text = this.txtBuyBaln.Text;
                        else
                            txtAmount.Text = this.txtSaleBaln.Text;                        
                    }
                    else
                    {
                        // 수정화면에서의 단순 조회
                        txtSaleBaln.Text = m_fOldSale.ToString();
                        // With the same customer and date the loaded figures are shown: balance =
                        // old sale - old buy, amount = old total.
                        txtBuyBaln.Text = m_fOldBuy.ToString();
                        txtBaln.Text = (m_fOldSale - m_fOldBuy).ToString();
                        txtAmount.Text = m_fOldTot.ToString();
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the system calculator from a fixed path.
        /// </summary>
        private void btnCalculator_Click(object sender, RoutedEventArgs e)
        {
            string checkMsg ;
            checkMsg = @"C:\Windows\System32\";
            checkMsg += "calc.exe";
            System.Diagnostics.Process.Start(checkMsg);
        }

        /// <summary>
        /// Returns the customer's balance after this slip, as text. New mode subtracts the amount.
        /// An edit on the same customer first adds back the old amount, since the stored balance
        /// already includes it: 700 + 300 - 200 = 800. With no customer row the result is "0".
        /// </summary>
        private string Get_cur(string _ccode, BizMode _m_BizMode)
        {
            string strQuery;
            double dbaln = 0;

            strQuery = @" SELECT cur_arrear, cur_recvbl FROM customers ";
            strQuery = strQuery + " WHERE code = " + int.Parse(_ccode).ToString();
            DataTable dt = GVar.Db.GetDataTable(strQuery);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                switch (m_saveMode)
                {
                    case SaveMode.ADDNEW:
                        switch (_m_BizMode)
                        {
                            case BizMode.BUY:
                                dbaln = double.Parse(dr["cur_arrear"].ToString()) - double.Parse(txtAmount.Value.ToString());
                                break;
                            case BizMode.SALE:
                                dbaln = double.Parse(dr["cur_recvbl"].ToString()) - double.Parse(txtAmount.Value.ToString());
                                break;
                        }
                        break;
                    case SaveMode.EDIT:
                        switch (_m_BizMode)
                        {
                            case BizMode.BUY:
                                if (fbCustomers.Code != m_ccode)
                                    dbaln = double.Parse(dr["cur_arrear"].ToString()) - double.Parse(txtAmount.Value.ToString());
                                else
                                    dbaln = double.Parse(dr["cur_arrear"].ToString()) + m_fOldTot - double.Parse(txtAmount.Value.ToString());
                                break;
                            case BizMode.SALE:
                                if (fbCustomers.Code != m_ccode)
                                    dbaln = double.Parse(dr["cur_recvbl"].ToString()) - double.Parse(txtAmount.Value.ToString());
                                else
                                    dbaln = double.Parse(dr["cur_recvbl"].ToString()) + m_fOldTot - double.Parse(txtAmount.Value.ToString());
                                break;
                        }
                        break;
                }
            }

            return dbaln.ToString();
        }

        /// <summary>
        /// Gives the loaded customer back the old offset amount, so loaded payable 700 and old
        /// amount 300 set cur_arrear to 1000. Setting data_updated to itself leaves that column as
        /// it was. Returns false when no row was updated.
        /// </summary>
        private bool Before_Customers_Update()
        {
            string strQuery = string.Empty;

            strQuery = "UPDATE customers SET  " +
            " cur_arrear = " + (m_fOldBuy + m_fOldTot).ToString() +
            " ,cur_recvbl = " + (m_fOldSale + m_fOldTot).ToString() +
            " , data_updated = data_updated where code = " + GMod.ConvertToInt(m_ccode).ToString();

            if (GVar.Db.ExecuteNonQuery(strQuery) <= 0) return false;

            return true;
        }

        /// <summary>
        /// Returns the first receive key matching the payment row's office, date, customer and deal
        /// type, or "-1" when none matches.
        /// </summary>
        private string FindKey(string _sKey)
        {
            string nKey = "-1";
            string strQuery = " select a.nidx from receive as a ";
            strQuery += " inner join payment as b on (a.ocode = b.ocode ";
            strQuery += " and a.dealdate = b.dealdate ";
            strQuery += " and a.ccode = b.ccode ";
            strQuery += " and a.dealtype = b.dealtype ";
            strQuery = strQuery + " and b.nidx = " + int.Parse(_sKey).ToString() + ")";
            DataTable dt = GVar.Db.GetDataTable(strQuery);
            if (dt.Rows.Count > 0)
            {
                nKey = dt.Rows[0]["nidx"].ToString();
            }

            return nKey;
        }

        /// <summary>
        /// Mirror of FindKey: returns the first payment key paired with the given receive key, or
        /// "-1" when none matches.
        /// </summary>
        private string FindKey_Buy(string _sKey)
        {
            string nKey = "-1";
            string strQuery = " select a.nidx from payment as a ";
            strQuery += " inner join receive as b on (a.ocode = b.ocode ";
            strQuery += " and a.dealdate = b.dealdate ";
            strQuery += " and a.ccode = b.ccode ";
            strQuery += " and a.dealtype = b.dealtype ";
            strQuery = strQuery + " and b.nidx = " + int.Parse(_sKey).ToString() + ")";
            DataTable dt = GVar.Db.GetDataTable(strQuery);
            if (dt.Rows.Count > 0)
            {
                nKey = dt.Rows[0]["nidx"].ToString();
            }

            return nKey;
        }

        /// <summary>
        /// Picking a slip reloads the window in edit mode and re-enables New.
        /// </summary>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            FindWindowParamsBase prms = new RecvPaySlipFindWindow.Params("");
            prms.IsAllowAddNew = false;
            prms.IsAllowMultiSelect = false;

            DataRow rowData = TableBase.ShowFindWindow(new RecvPayTable.DataFind(), prms, Window.GetWindow(this));
            if (rowData != null)
            {
                Nidx = rowData["nidx"].ToString();
                ChangeMode(SaveMode.EDIT);
                btnNew.IsEnabled = true;
            }
        }

        /// <summary>
        /// Switches to a blank new slip and applies the preset customer if one is set.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            Nidx = "-1";

            ChangeMode(SaveMode.ADDNEW);

            if (m_sCcode != "")
            {
                fbCustomers.SetTextCode(m_sCcode, m_sCName);
                GetRecvPayPrice(m_sCcode);
            }

            btnNew.IsEnabled = false;
        }

        /// <summary>
        /// Repeats Window_Loaded's load sequence for the new mode. The old amounts are zeroed first
        /// so values from the previous slip do not carry over.
        /// </summary>
        private void ChangeMode(SaveMode _saveMode)
        {
            // 모드변경
            m_fOldTot = 0;
            m_fOldSale = 0;
            m_fOldBuy = 0;
            m_saveMode = _saveMode;

            if (LoadDataTable(this.Nidx) == false)
            {
                this.Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title = m_sTitle + "- 『신규등록』";
                    m_dbObject.GetNewRow(m_dtTable);
                    m_dtTable.Rows[0]["dealdate"] = DateTime.Today;

                    m_dtTable.Rows[0]["dealtype"] = (int)Fenvonix.DbObject.TaxTypeAddRow.상계;


                    m_dtTable.Rows[0]["submemo"] = "매입정비상계";
                    m_dtTable.Rows[0]["input_type"] = DataInputPath.BASIC;
                    m_dtTable.Rows[0]["ccode"] = DBNull.Value;
                    m_dtTable.Rows[0]["charge_code"] = 0;
                    m_dtTable.Rows[0]["charge_name"] = "미지정";
                    m_dtTable.Rows[0]["gcode"] = 0;
                    m_dtTable.Rows[0].AcceptChanges();
                    break;

                case SaveMode.EDIT:
                    this.Title = m_sTitle + "- 『수정』";
                    m_CurNidx[0] = this.Nidx;
                    m_CurNidx[1] = FindKey_Buy(this.Nidx);
                    // The balance snapshot is refreshed only for an edit, matching the point where
                    // the restore can run.
                    if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage)
                    {
                        // 기존 값 백업
                        m_oldOfficeXCustomerCurrentBalanceRow = GVar.Db.GetDataRow(string.Format("SELECT * FROM office_x_customer_current_balance WHERE ccode = {0} AND ocode = {1}",
                            GMod.ConvertToInt(m_dtTable.Rows[0]["ccode"]), GMod.ConvertToInt(m_dtTable.Rows[0]["ocode"])));
                    }
                    break;
            }

            if (RefreshData() == false)
            {
                this.Close();
                return;
            }

            if (m_saveMode == SaveMode.EDIT)
            {
                GetRecvPayPrice(fbCustomers.Code);
            }
        }

        /// <summary>
        /// Recomputes the balances, since GetRecvPayPrice treats a date that differs from
        /// m_dOldDealdate as a change.
        /// </summary>
        private void dtpDate_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (fbCustomers.Code != "")
            {
                GetRecvPayPrice(fbCustomers.Code);
            }
        }

        /// <summary>
        /// Does the same restore on the office-customer balance row from the snapshot. With no
        /// snapshot it returns true and changes nothing.
        /// </summary>
        private bool Before_Office_Customers_Update()
        {
            if(m_oldOfficeXCustomerCurrentBalanceRow == null)
                return true ;

            double dOldCurArrear = GMod.ConvertToDouble(m_oldOfficeXCustomerCurrentBalanceRow["cur_arrear"]);
            double dOldCurRecvbl = GMod.ConvertToDouble(m_oldOfficeXCustomerCurrentBalanceRow["cur_recvbl"]);
            int iCcode = GMod.ConvertToInt(m_oldOfficeXCustomerCurrentBalanceRow["ccode"]);
            int iOcode = GMod.ConvertToInt(m_oldOfficeXCustomerCurrentBalanceRow["ocode"]);

            string strQuery = string.Empty;

            // The snapshot's cur_arrear 400 and an old amount of 300 write 700.
            strQuery = "UPDATE office_x_customer_current_balance SET  " +
            " cur_arrear = " + (dOldCurArrear + m_fOldTot).ToString() +
            " ,cur_recvbl = " + (dOldCurRecvbl + m_fOldTot).ToString() +
            " , data_updated = data_updated where ccode = " + iCcode.ToString() +
            " AND ocode = " + iOcode.ToString();

            if (GVar.Db.ExecuteNonQuery(strQuery) <= 0) return false;

            return true;
        }
    }
}
