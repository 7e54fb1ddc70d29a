/*
 * Edits many customer records at once. The user ticks a "chk_" box beside each field to change and
 * fills in its new value; saving writes only the ticked fields to every row selected in the
 * caller's customer grid. The constructor takes that grid, builds the customer table object, and
 * loads this window's configuration plus the customer-management screen's configuration, which
 * supplies the VAT default. On load, InitControls shows the purchase and/or sales group by BizType
 * and fills the combo boxes. DataSave runs UpdateUnit once per selected row: load the row by code,
 * copy the ticked values with AssignData, then stamp and write it with DbUpdate.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfControls;

namespace Fenvonix
{
    /// <summary>
    /// 거래처일괄수정 윈도우
    ///
    /// 그리드에서 선택된 거래처들에 대해 체크된 항목만 일괄로 수정합니다.
    /// </summary>
    public partial class CustomersMultiSaveWindow : Window
    {
        private const int CODE_MAX_LENGTH = 6;

        /// <summary>
        /// Created once in the constructor and reused for every selected customer, since each save
        /// loads and writes one row at a time by code.
        /// </summary>
        private DbObject.CustomersTable m_dbObject = null;  // 화면에 바인딩할 테이블정보
        /// <summary>
        /// Replaced on each UpdateUnit call with a table holding the current customer's row;
        /// AssignData and DbUpdate both read Rows[0], so they depend on a successful load just
        /// before them.
        /// </summary>
        private DataTable m_dtTable = null;                 // 화면에 바인딩할 로컬 DataTable

        /// <summary>
        /// This window's own per-user configuration, passed to the common loading and closing
        /// routines.
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Obtained using the form configuration's ID, so it has to be created after m_cfgForm.
        /// </summary>
        private IConfigManager m_cfgGrid;
        /// <summary>
        /// The customer-management screen's configuration, read in InitComboBox for the default VAT
        /// type selection.
        /// </summary>
        private IConfigManager m_cfgForm2;

        //그리드
        private DevExpress.Xpf.Grid.GridControl m_Grid;

        public string Code { get; set; }
        public string AddNewDefaultText { private get; set; }
        /// <summary>
        /// InitControls switches on this at load and AssignData checks it for the delivery flag, so
        /// the caller must assign it before showing the window; the constructor's _bizMode goes
        /// only to the table object and does not set it.
        /// </summary>
        public BizMode BizType { get; set; }
        public string comp_name { get; set; }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_grid">거래처관리 그리드</param>
        /// <param name="_bizMode">사업자 모드</param>
        public CustomersMultiSaveWindow(DevExpress.Xpf.Grid.GridControl _grid, BizMode _bizMode)
        {
            this.InitializeComponent();

            m_Grid = _grid;

            // The business mode given to the constructor is handed to the table object here.
            this.m_dbObject = new DbObject.CustomersTable(GVar.Db, _bizMode);
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            // Keyed by the form configuration's ID, which is why this line follows the one above.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            Code = "-1";

            //거래처관리 설정값
            Type CmType = Type.GetType("Fenvonix.CustomersManageUC");
            // Type.GetType returns null when it cannot resolve the name, and then reading Name
            // throws. Only the short class name is used as the configuration key, the same name
            // the permission check uses.
            m_cfgForm2 = GMod.GetUserConfig(CmType.Name, 1);
        }

        #region 이벤트 핸들러

        // 윈도우가 시작될 때.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 콤보박스, 윈도우 상태 바인딩
            if (!InitControls()) {
                // A false result from the common loading step or control setup closes the window
                // before any editing.
                this.Close();
            }
        }

        // 윈도우 내용이 렌더링 된 후 (초기화면 포커스 주기 전에 처리)
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 입력 권한 체크
            if (!GVar.Auth.CheckAuth("CustomersManageUC", AuthorityType.INPUT, false, true, true)) {
                // This runs after the content has been rendered, so the window is already visible
                // when it closes for lack of input permission.
                this.Close();
            }
        }

        // 윈도우가 닫힐 때
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // OK버튼으로 닫을때에는 저장버튼으로 닫혔는지 확인 할 필요 없음.
            if (this.DialogResult != true && IsCheckYn())
            {
                // Appears only when the window is closing without a successful save while some
                // field is still ticked. Answering No cancels the close and returns early, so
                // WindowClosingCommon is skipped for that attempt.
                var answer = ZalneVia.MsgBox.ShowYesNo(this, "일괄수정할 항목이 선택되어 있습니다. 정말 닫으시겠습니까?", "닫기 확인");
                if (answer == MessageBoxResult.No) {
                    e.Cancel = true;
                    return;
                }
            }
            // Reached on every close that is not cancelled, including the one triggered by setting
            // DialogResult after a save.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        // F2: 저장
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only F2 with no Shift, Ctrl or Alt triggers the save. Handling it in the window's
            // preview event catches the key before the focused control can consume it.
            if (e.Key == System.Windows.Input.Key.F2
            && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None) {
                // Going through the button's click path means DataSave runs exactly as it does for
                // a mouse click.
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        // [주담당자 소속 변경시] 담당자 찾기 조건의 소속을 변경
        private void cmbOcode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Window_Loaded 에서 초기생성이 될때, fbCharge을 구분하기위해
            if (e.RemovedItems.Count == 0) { return; }

            // 변경된 소속코드
            var temp = new EmployeesFindWindow.Params("");
            // The cast requires SelectedValue to hold a boxed int. Both finders receive the same
            // Params object, so the main and sub manager searches are both limited to the chosen
            // office.
            temp.Ocode = (int)this.cmbOcode.SelectedValue;

            // FindBox에 전달하는 Parms 프로퍼티에 할당
            this.fbCharge.Parms = temp;
            this.fbCharge2.Parms = temp;
        }

        // 결제 예정일 포커스 손실시
        private void txtSettlementDay_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The accepted range is 0 to 31 inclusive, so 31 passes while 32 or -1 fails. On
            // failure the value resets to "0", the box is refocused with its text selected, and
            // marking the event handled cancels the focus change.
            if(this.txtSettlementDay.Value < 0 || this.txtSettlementDay.Value > 31)
            {
                MsgBox.ShowInformation("결제 예정일은 0~31일 사이로 입력해주십시오.", "");
                this.txtSettlementDay.Text = "0";
                this.txtSettlementDay.Focus();
                this.txtSettlementDay.SelectAll();
                e.Handled = true;
            }
        }

        private void txtLoginPasswdConfirm_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
            // When MyMoveFocus reports true, the key is marked handled so the text box does not
            // process it a second time.
            if (ControlsUtil.MyMoveFocus(sender, e, true))
            {
                e.Handled = true;
            }
        }

        #endregion

        #region [컨트롤 이벤트 핸들러] ---------------------------------------

        // [저장] 클릭시
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // All validation, confirmation and per-row writing happen inside DataSave.
            DataSave(); // 일괄수정
        }

        // [거래처분류 추가] 클릭시
        private void btnCustCateAdd_Click(object sender, RoutedEventArgs e)
        {
            // Opens the category manager modally for the first category type. On OK the combo is
            // refilled and the current SelectedValue is passed back in, so the existing choice is
            // kept when it still exists.
            var win = new CustomerCategoryManageWindow(CustomerCategoryType.CUSTOMER_CATEGORY) { Owner = this, m_cmbCateEnable = false };
            var ret = win.ShowDialog();
            if (ret == true) {
                FillComboBoxUtil.Fill(cmbCustCateCode, CustomerCategoryTable.GetFillComboBoxData("customer_category"), FillComboBoxUtil.TopItemType.NONE, cmbCustCateCode.SelectedValue);
            }
        }

        // [거래처분류2 추가] 클릭시
        private void btnCustCate2Add_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as above, but for the second category type and its own combo.
            var win = new CustomerCategoryManageWindow(CustomerCategoryType.CUSTOMER_CATEGORY2) { Owner = this, m_cmbCateEnable = false };
            var ret = win.ShowDialog();
            if (ret == true) {
                FillComboBoxUtil.Fill(cmbCustCate2Code, CustomerCategoryTable.GetFillComboBoxData("customer_category2"), FillComboBoxUtil.TopItemType.NONE, cmbCustCate2Code.SelectedValue);
            }
        }

        // [거래처분류3 추가] 클릭시
        private void btnCustCate3Add_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the third category type.
            var win = new CustomerCategoryManageWindow(CustomerCategoryType.CUSTOMER_CATEGORY3) { Owner = this, m_cmbCateEnable = false };
            var ret = win.ShowDialog();
            if (ret == true) {
                FillComboBoxUtil.Fill(cmbCustCate3Code, CustomerCategoryTable.GetFillComboBoxData("customer_category3"), FillComboBoxUtil.TopItemType.NONE, cmbCustCate3Code.SelectedValue);
            }
        }

        // [거래처분류 도움말] 클릭시
        private void btnCustCateCode_Click(object sender, RoutedEventArgs e)
        {
            // The help buttons below each show fixed text, with the product name as the caption.
            MsgBox.ShowInformation(@"거래처를 사용자가 원하는 분류로 구분하여 관리 가능합니다.

분류별로 구분하면 분류별로 매입/정비 조회가 가능합니다.", GMod.GetApplicationProductName());
        }

        // [정비잔액(미수잔액)] 도움말
        private void btnBeginRecvbl_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"전산관리 시작 시점에서 현재 거래처에 정비잔액(미수금)이 있으면 입력합니다.

입력된 잔액을 가지고 미수금 전산관리를 시작합니다.", GMod.GetApplicationProductName());
        }

        // [정비할인율] 도움말
        private void btnSaleDcrate_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"정비할인율을 지정하면 정비등록 시 판매가에서 할인율만큼 할인이 적용됩니다.

할인된 금액은 전표화면에 표시되어 나타납니다.", GMod.GetApplicationProductName());
        }

        // [한도금액] 도움말
        private void btnLimitAmt_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"『한도금액』이란?

미수금 또는 미불금의 최대 허용 금액을 지정하여,
초과시 알림과 동시에 전표작성을 할 수 없도록 하는 기능입니다.

단, 『거래중지』로 설정된 거래처는 금액과 상관없이 무조건 중지됩니다.", GMod.GetApplicationProductName());
        }

        // [미수금 인쇄] 도움말
        private void btnPrintRecvbl_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"『미수금 인쇄』란?

거래명세표 발행시 미수금란에 금액인쇄 여부를 설정합니다.

1. 기본설정: 인쇄시 옵션창에서 설정한 대로 적용합니다.
2. 항상인쇄: 인쇄시 옵션창의 설정과 상관없이 무조건 인쇄합니다.
3. 항상공란: 인쇄시 옵션창의 설정과 상관없이 무조건 인쇄하지 않고 비워둡니다.", GMod.GetApplicationProductName());
        }

        // [결제일] 도움말
        private void btnSettlementDay_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"미수조회시 결제일자를 확인 할 수 있습니다.", GMod.GetApplicationProductName());
        }

        // [매입미불금 시작시점 잔액] 도움말
        private void btnBeginArrear_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"전산관리 시작 시점에서 현재 거래처에 매입잔액(미불금)이 있으면 입력합니다.

입력된 잔액을 가지고 미불금 전산관리를 시작합니다.", GMod.GetApplicationProductName());
        }

        // [매입할인율] 도움말
        private void btnBuyDcrate_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"매입할인율을 지정하면 매입등록 시 매입가에서 할인율만큼 할인이 적용됩니다.

할인된 금액은 전표화면에 표시되어 나타납니다.", GMod.GetApplicationProductName());
        }

        #endregion

        #region [내부 메서드] -------------------------------------------------

        // 콤보박스, 각 컨트롤 등을 초기화합니다.
        private bool InitControls()
        {
            // 윈도우 초기화
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
                // Returning false makes Window_Loaded close the window.
                return false;
            }

            //한도금액 소수점자리
            txtLimitAmt.DecimalPlaces = GVar.ConfigDB.OptAmtDecNum;
            // 담당자 FindBox 컨트롤
            fbCharge.SetTextCode(0, "미지정");
            // 부담당자 FindBox 컨트롤
            fbCharge2.SetTextCode(0, "미지정");

            // Combos are filled before the mode-specific layout below and before any save reads
            // their selections.
            InitComboBox();

            // 사업자 모드별 화면 구성
            switch(this.BizType)
            {
                // BUY shows only the purchase group, SALE only the sales group, and BOTH shows
                // both. Any other value leaves the XAML visibility and panel background as they
                // are.
                case BizMode.BUY:
                    ControlsUtil.SetDocumentPanelBackground(basePnl, BizMode.BUY, true);
                    GrpBuy.Visibility = Visibility.Visible;
                    GrpSale.Visibility = Visibility.Collapsed;
                    break;
                case BizMode.SALE:
                    ControlsUtil.SetDocumentPanelBackground(basePnl, BizMode.SALE, true);
                    GrpBuy.Visibility = Visibility.Collapsed;
                    GrpSale.Visibility = Visibility.Visible;
                    break;
                case BizMode.BOTH:
                    ControlsUtil.SetDocumentPanelBackground(basePnl, BizMode.BOTH, true);
                    GrpBuy.Visibility = Visibility.Visible;
                    GrpSale.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }

            // Appends a suffix to the XAML title to mark this as the bulk-edit version of the
            // customer screen.
            this.Title += "- 『일괄수정』";

            //자매거래처 공유여부
            if (GVar.ConfigDB.AddonCustShare)
            {
                // With the sharing add-on on, both the value checkbox and its tick box are shown.
                this.chkCustShare.Visibility = Visibility.Visible;//일괄수정
                this.chk_CustShare.Visibility = Visibility.Visible;//일괄수정
            }
            else
            {
                // With the add-on off, the share value is forced to false and both boxes are
                // hidden.
                this.chkCustShare.IsChecked = false;//일괄수정
                this.chkCustShare.Visibility = Visibility.Collapsed;
                this.chk_CustShare.Visibility = Visibility.Collapsed;//일괄수정
            }

            //택배
            if (GVar.ConfigDB.AddonSaleInvoiceYn)
            {
                // The delivery panel appears only with the invoice add-on. AssignData writes its
                // flag only under the same option and only in a non-BUY mode.
                dpDeliveryCheck.Visibility = Visibility.Visible;
            }

            // Reaching this point tells Window_Loaded to keep the window open.
            return true;
        }

        // 콤보박스 항목을 초기화 합니다.
        private void InitComboBox()
        {
            // "거래처분류" 필드 초기화
            FillComboBoxUtil.Fill(this.cmbCustCateCode, CustomerCategoryTable.GetFillComboBoxData("customer_category"), FillComboBoxUtil.TopItemType.NONE, null);
            // "거래처분류2" 필드 초기화
            FillComboBoxUtil.Fill(this.cmbCustCate2Code, CustomerCategoryTable.GetFillComboBoxData("customer_category2"), FillComboBoxUtil.TopItemType.NONE, null);
            // "거래처분류3" 필드 초기화
            FillComboBoxUtil.Fill(this.cmbCustCate3Code, CustomerCategoryTable.GetFillComboBoxData("customer_category3"), FillComboBoxUtil.TopItemType.NONE, null);
            // "주담당자 소속" 필드 초기화
            if (GVar.ConfigDB.AddonOfficesDirector) {
                // The second argument to GetFillComboBoxData depends on the office-director
                // add-on; the other argument is the same in both branches.
                FillComboBoxUtil.Fill(this.cmbOcode, OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.NONE, null);
            } else {
                FillComboBoxUtil.Fill(this.cmbOcode, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.NONE, null);
            }

            //일반사용자면 소속변경 불가
            if (!GVar.LoginUser.IsAdmin)
            {
                // Only administrators can pick a different office for the bulk change.
                this.cmbOcode.IsEnabled = false;
            }
            // The index is the stored value, so item order matters. The config default "1" selects
            // the second item, 부가세별도 (VAT separate). The value must parse as an int, or int.Parse
            // throws.
            this.cmbVattype.SelectedIndex = int.Parse(m_cfgForm2.GetValue("거래처관리설정_VAT구분", "1").ToString());// 부가부과구분 초기값 : 부가세별도
            // cmbPrintRecvbl.SelectedValue :
            //    0: "기본설정",
            //    1: "항상인쇄",
            //    2: "항상공란",
            this.cmbPrintRecvbl.SelectedIndex = 0;
            // "매입포인트적립" 필드 초기화
            this.cmbPtIndex.SelectedIndex = 0;
            // "과세구분" 필드 초기화
            this.cmbTaxptype.SelectedIndex = 0;
            // "매입단가", "정비단가" 필드 초기화
            MultpriceTable.GetFillComboBoxMultiPrice(this.cmbBuyPriceNo, BizMode.BUY);
            // AssignData stores each price combo's SelectedIndex, so an item's position in the
            // list becomes the stored price number.
            MultpriceTable.GetFillComboBoxMultiPrice(this.cmbSalePriceNo, BizMode.SALE);
            // "매출거래구분" 필드 초기화
            FillComboBoxUtil.Fill(this.cmbDealType, RecvPayTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.UNKNOWN, null);
        }

        // 자료를 서버에 저장합니다.
        private void DataSave()
        {
            // Holds the code of the grid row currently being processed in the loop below.
            string code = String.Empty;
            
            // Set to true as soon as any single row update succeeds. It stays false only when
            // every row fails.
            bool bExistChangedData = false; //변경된 데이터 유무 체크

            // 포커스 문제...................
            if (!btnSave.IsFocused) // comboBox에서 검색중 Enter/F2
            {
                // Moving focus to the save button first makes an editor that still has focus, such
                // as a combo mid-search when F2 was pressed, run its lost-focus handling before
                // any values are read.
                btnSave.Focus();
            }

            // With no field ticked, the user sees a message and nothing is written.
            if (!IsCheckYn())
            {
                MessageBox.Show("일괄 수정할 항목이 선택되지 않았습니다.", GMod.GetApplicationProductName());
                return;
            }

            // 유효성 체크
            if (!IsValid())
            {
                // IsValid never returns false today, but the early return keeps the save order
                // intact if a check is added.
                return;
            }

            // Nothing has been written before this question, so choosing No leaves every record
            // unchanged.
            if (MsgBox.ShowYesNo("정말 선택한 항목에 대해 일괄 수정 하시겠습니까?", "거래처 일괄수정") == MessageBoxResult.No)
            {
                return;
            }

            double count = 0;
            // Converts the selected-row count to a double for the progress maximum; for example,
            // 25 selected rows gives 25.0.
            count = double.Parse(m_Grid.SelectedItems.Count.ToString());

            var progress = new MjWpfForms.ProgressDialog();
            // The progress dialog is shown over this window's Owner, the screen that opened this
            // window.
            progress.Show(Owner, "거래처일괄수정중...", count);
            // Every selected grid item must be a DataRowView, or the cast throws. Each customer is
            // loaded and written separately, in selection order.
            foreach (DataRowView item in m_Grid.SelectedItems)
            {
                // The key for each load comes from the grid row's "code" column.
                code = item.Row["code"].ToString();
                // The bar advances before each update, so it reaches its maximum as the last row
                // starts.
                progress.Increase();
                this.Cursor = Cursors.Wait;
                #region 테이블 업데이트
                // A failed row is skipped without its own message, and the loop continues with the
                // next customer.
                if (UpdateUnit(code))
                {
                    bExistChangedData = true;
                }
                #endregion 테이블 업데이트
                this.Cursor = Cursors.Arrow;
            }
            // Closed only after every selected row has been attempted.
            progress.Close();

            // 변경된 데이터가 없길다면DB 작업 취소
            if (!bExistChangedData)
            {
                // Shown when no row succeeded, whether nothing changed or saving failed.
                // DialogResult stays unset, so the window remains open with its ticks.
                System.Windows.MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

                // The confirmation floats over the Owner, because the next line closes this
                // window.
                MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner);

                // Setting DialogResult on a modal window closes it. It also makes Window_Closing
                // skip the prompt about ticked fields.
                this.DialogResult = true; // 등록/수정 성공메시지 띄우기 응답.
        }

        // 테이블에 레코드를 등록 또는 수정합니다.
        private bool UpdateUnit(string _code)
        {
            // DataRow 쿼리
            m_dtTable = null;
            // m_dtTable is cleared first, so a failed load cannot leave the previous customer's
            // row in place. Returning false skips this customer.
            if (!m_dbObject.LoadDataTable(out m_dtTable, _code)) {
                return false;
            }

            // 변경할 필드 데이터 할당.
            if (!AssignData()) {
                // A failed assignment also skips the write. Otherwise the result is whatever
                // DbUpdate returns.
                return false;
            }

            // 서버 Update 실행 및 로컬 DataTable 커밋
            return DbUpdate();
        }

        // 일괄수정할 항목이 선택되었는지 체크
        private bool IsCheckYn()
        {
            // Reset to true for every checkbox, then cleared for names that hold field values
            // rather than tick boxes.
            bool bCheck = true; //체크박스 필요한것 체크
            bool bIsCheck = false;
            // Walks every CheckBox under the field panel. Names in the switch, which are value
            // boxes and the select-all box, are ignored, and any other checked box counts. For
            // example, only chkHidden checked gives false, while chk_Memo checked gives true.
            foreach (CheckBox item in ControlsUtil.FindVisualChildren_Ver2<CheckBox>(this.field))
            {
                // Each box starts as eligible, so one ignored name does not carry over to the next
                // box.
                bCheck = true;
               
                switch (item.Name)
                {
                    case "chkCustShare": //자매거래처 공유여부
                        bCheck = false;
                        break;
                    case "chkHidden":
                        bCheck = false;
                        break;
                    case "ChkTradestopYn":
                        bCheck = false; //거래중지
                        break;
                    case "chkLimitAmtOffYn":
                        bCheck = false; //한도금액 off
                        break;  
                    case "chkAllCheck":
                        bCheck = false;
                        break;
                    case "chkSms":
                        bCheck = false;
                        break;
                    case "chkSmsOkYn":
                        bCheck = false;
                        break;
                    case "chkMailOkYn":
                        bCheck = false;
                        break;
                    case "chkDeliFreeYn":
                        bCheck = false;
                        break;
                    default:
                        break;
                }
                if (bCheck == true)
                {
                    if (item.IsChecked == true)
                    {
                       bIsCheck = true; // 체크된게 하나라도 있으면 Update 하기위해
                       // This break leaves the foreach, not the switch, so the scan stops at the
                       // first ticked field.
                       break;
                    }
                }
            }

            // False when the panel contains no eligible checked box, including an empty panel.
            return bIsCheck;
        }

        // 체크된 항목의 데이타를 DataRow에 할당합니다.
        // 이 메서드는 DataRow에 대입만 합니다. 실제 적용하려면 DbUpdate해야 합니다.
        private bool AssignData()
        {
            DataRow dataRow;

            // Any exception in the block, such as an empty table when Rows[0] is read or a failed
            // conversion, is reported through ExceptionCommon. False is then returned and that
            // customer is skipped.
            try {
                // 로우가 없으면 에러
                dataRow = this.m_dtTable.Rows[0];

                // Each block below writes its column only when its tick box is checked. Columns
                // that are not ticked keep the values loaded from the database.
                if (chk_Ocode.IsChecked == true)
                {
                    // 편집사항 반영
                    TableBase.ChangedAssign(dataRow, "ocode", this.cmbOcode.SelectedValue);
                }
                if (chk_Charge.IsChecked == true)
                {
                    // An empty finder code is stored as "0", the unassigned manager.
                    string code = fbCharge.Code.Equals(string.Empty) ? "0" : fbCharge.Code;
                    TableBase.ChangedAssign(dataRow, "charge_code", code);
                }
                if (chk_Charge2.IsChecked == true)
                {
                    // The sub manager is written only when the row's charge_code is nonzero.
                    // Because this reads the row after the main-manager block, a main manager just
                    // set to "0" in the same save also blocks the sub-manager change.
                    if (GMod.ConvertToInt(dataRow["charge_code"]) != 0) // 주담당자가 지정된 경우만
                    {
                        string code = fbCharge2.Code.Equals(string.Empty) ? "0" : fbCharge2.Code;
                        TableBase.ChangedAssign(dataRow, "charge_code2", code);
                    }
                }
                if (chk_CustCateCode.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "cust_cate_code", this.cmbCustCateCode.SelectedValue);
                }
                if (chk_CustCate2Code.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "cust_cate2_code", this.cmbCustCate2Code.SelectedValue);
                }
                if (chk_CustCate3Code.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "cust_cate3_code", this.cmbCustCate3Code.SelectedValue);
                }
                if (chk_Remarks.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "remarks", this.txtRemarks.Text);
                }
                if (chk_Memo.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "memo", this.txtMemo.Text);
                }
                if (chk_Hide.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "hidden", this.chkHidden.IsChecked);
                }
                if (chk_Sms.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "smsnonuse", this.chkSms.IsChecked);
                }
                if (chk_Taxptype.IsChecked == true)
                {
                    // Tax type, VAT type, deal type, price numbers and unpaid-print mode all store
                    // SelectedIndex. Reordering those combo items therefore changes the numbers
                    // written.
                    TableBase.ChangedAssign(dataRow, "taxptype", this.cmbTaxptype.SelectedIndex);
                }
                if (chk_Vattype.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "vattype", this.cmbVattype.SelectedIndex);
                }
                if (chk_TradestopYn.IsChecked == true)
                {
                    // The value comes from the separate trade-stop value box, not from the tick
                    // box itself.
                    TableBase.ChangedAssign(dataRow, "tradestop_yn", this.ChkTradestopYn.IsChecked);
                }
                if (chk_DealType.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "dealtype", this.cmbDealType.SelectedIndex);
                }
                if (chk_SalePriceNo.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "sale_price_no", this.cmbSalePriceNo.SelectedIndex);
                }
                if (chk_SaleDcrate.IsChecked == true)
                {
                    // Numeric fields store the editor's Value instead of its text.
                    TableBase.ChangedAssign(dataRow, "sale_dcrate", this.txtSaleDcrate.Value); 
                }
                if (chk_LimitAmt.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "limit_amt", this.txtLimitAmt.Value); 
                }
                if (chk_MinOrderAmt.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "min_order_amt", this.txtMinOrderAmt.Value);
                }
                if (chk_PrintRecvbl.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "print_recvbl", this.cmbPrintRecvbl.SelectedIndex);
                }
                if (chk_SettlementDay.IsChecked == true)
                {
                    // The value was already limited to 0 to 31 when the box lost focus.
                    TableBase.ChangedAssign(dataRow, "settlement_day", this.txtSettlementDay.Value);
                }
                if (chk_LimitAmtOffYn.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "limit_amt_off_yn", this.chkLimitAmtOffYn.IsChecked);
                }
                if (chk_Bankbook.IsChecked == true)
                {
                    // Bank book codes are stored as-is; unlike the manager codes, an empty code is
                    // not mapped to "0".
                    TableBase.ChangedAssign(dataRow, "bankbook_code_sale", fbBankbook.Code);
                }
                if (chk_BuyPriceNo.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "buy_price_no", this.cmbBuyPriceNo.SelectedIndex);
                }
                if (chk_BuyDcRate.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "buy_dcrate", this.txtBuyDcrate.Value);
                }
                if (chk_Bankbook2.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "bankbook_code_buy", this.fbBankbook2.Code);
                }
                if (chk_CustShare.IsChecked == true)
                {
                    // This can only be ticked while the sharing add-on shows the box; otherwise
                    // the value was forced to false at load.
                    TableBase.ChangedAssign(dataRow, "custshare", this.chkCustShare.IsChecked);
                }
                // The user-defined fields store the raw text, so an empty box writes an empty
                // string.
                if (chk_UserDefine1.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define1", this.txtUserDefine1.Text);
                }
                if (chk_UserDefine2.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define2", this.txtUserDefine2.Text);
                }
                if (chk_UserDefine3.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define3", this.txtUserDefine3.Text);
                }
                if (chk_UserDefine4.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define4", this.txtUserDefine4.Text);
                }
                if (chk_UserDefine5.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define5", this.txtUserDefine5.Text);
                }
                if (chk_UserDefine6.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define6", this.txtUserDefine6.Text);
                }
                if (chk_UserDefine7.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define7", this.txtUserDefine7.Text);
                }
                if (chk_UserDefine8.IsChecked == true)
                {
                    TableBase.ChangedAssign(dataRow, "user_define8", this.txtUserDefine8.Text);
                }
                // Even when it is ticked, the delivery flag is written only with the invoice
                // add-on on and a mode other than BUY.
                if (GVar.ConfigDB.AddonSaleInvoiceYn && BizType != BizMode.BUY)
                {
                    if (chk_DeliveryCheck.IsChecked == true)
                    {
                        TableBase.ChangedAssign(dataRow, "deliverysaleyn", this.chkDeliveryCheck.IsChecked);
                    }
                }
            } catch(Exception x) {
                // The exception is reported and swallowed, so DataSave continues with the next
                // customer.
                GMod.ExceptionCommon(x);
                return false;
            }
            // 정상적으로 성공해야만 true 가
            return true;
        }

        // 거래처 테이블에 서버 업데이트
        private bool DbUpdate()
        {
            // The current login user's code is stamped as updater on every row written, alongside
            // the ticked fields.
            TableBase.ChangedAssign(this.m_dtTable.Rows[0], "data_updater", GVar.LoginUser.UserCode);
            // The result reaches DataSave through UpdateUnit and decides whether any change counts
            // as saved.
            return this.m_dbObject.UpdateRow(this.m_dtTable.Rows[0], true);
        }

        // 유효성 체크
        private bool IsValid()
        {
            // IsValid delegates to IsValidCharge alone.
            if (!IsValidCharge())
            {
                return false;
            }
            return true;
        }

        // 거래처담당자의 유효성 체크. (주담당자 미지정 + 부담당자 지정시 안내 메시지를 보여줌)
        private bool IsValidCharge()
        {
            // When the main finder is "0" and the sub finder is not, the user is told that only
            // rows with a main manager will get the sub manager, which matches the rule in
            // AssignData. The method still returns true, so the save goes on.
            if (fbCharge.Code.Equals("0") && !fbCharge2.Code.Equals("0")) {
                MsgBox.ShowInformation("주담당자가 지정된 자료만 선택된 부담당자로 수정됩니다.", GMod.GetApplicationProductName());
            }
            return true;
        }

        #endregion --------------------------------------------------------

        #region [체크박스 컨트롤 이벤트 핸들러] ---------------------------------------
        /// <summary>
        /// Maps a tick box name to its input panel by prefix, for example "chk_Memo" to "dcp_Memo",
        /// and sets each matching DockPanel under field to the box's state. A name without "chk_"
        /// stays unchanged, so it matches only a panel with that exact name.
        /// </summary>
        private void SetIsEnabled(CheckBox _chk)
        {
            String chkName = _chk.Name;
            chkName = chkName.Replace("chk_", "dcp_");
            // 해당 입력 패널 활성/비활성
            foreach (DockPanel item in ControlsUtil.FindVisualChildren_Ver2<DockPanel>(this.field))
            {
                if (item.Name == chkName)
                {
                    // The cast requires IsChecked to be non-null, so a box in the indeterminate
                    // state would throw here.
                    item.IsEnabled = (bool)_chk.IsChecked;
                }
            }
        }
        // [담당자] 체크박스 클릭
        private void chk_Charge_Click(object sender, RoutedEventArgs e)
        {
            // Each tick-box handler below passes its own checkbox, so the matching dcp_ panel is
            // enabled or disabled along with it.
            SetIsEnabled(chk_Charge);
        }
        // [부담당자] 체크박스 클릭
        private void chk_Charge2_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Charge2);
        }

        // [주담당자 소속] 체크박스 클릭
        private void chk_Ocode_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Ocode);
        }

        // [거래처분류명] 체크박스 클릭
        private void chk_CustCateCode_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_CustCateCode);
        }
        // [거래처분류2명] 체크박스 클릭
        private void chk_CustCate2Code_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_CustCate2Code);
        }
        // [거래처분류3명] 체크박스 클릭
        private void chk_CustCate3Code_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_CustCate3Code);
        }
        // [비 고] 체크박스 클릭
        private void chk_Remarks_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Remarks);
        }
        // [메모] 체크박스 클릭
        private void chk_Memo_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Memo);
        }
        // [자매거래처 공유]체크박스 클릭
        private void chk_CustShare_Click(object sender, RoutedEventArgs e)
        {
            // The sharing tick box has its own panel, which this toggles like the others.
            SetIsEnabled(chk_CustShare);
        }
        // [숨김]체크박스 클릭
        private void chk_Hide_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Hide);
        }
        // [부가부과구분] 체크박스 클릭
        private void chk_Vattype_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Vattype);
        }
        // [거래중지]체크박스 클릭
        private void chk_TradestopYn_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_TradestopYn);
        }
        // [매입단가] 체크박스 클릭
        private void chk_BuyPriceNo_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_BuyPriceNo);
        }
        // [매입가 할인율] 체크박스 클릭
        private void chk_BuyDcRate_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_BuyDcRate);
        }
        // [지급계좌] 체크박스 클릭
        private void chk_Bankbook2_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Bankbook2);
        }
        // [정비단가] 체크박스 클릭
        private void chk_SalePriceNo_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_SalePriceNo);
        }
        // [정비가 할인율] 체크박스 클릭
        private void chk_SaleDcrate_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_SaleDcrate);
        }
        // [한도금액] 체크박스 클릭
        private void chk_LimitAmt_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_LimitAmt);
        }
        // [미수금 인쇄] 체크박스 클릭
        private void chk_PrintRecvbl_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_PrintRecvbl);
        }
        // [결제일] 체크박스 클릭
        private void chk_SettlementDay_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_SettlementDay);
        }
        // [입금계좌] 체크박스 클릭
        private void chk_Bankbook_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Bankbook);
        }
        // [한도금액 Off] 체크박스 클릭
        private void chk_LimitAmtOffYn_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_LimitAmtOffYn);
        }
        // [문자발송] 체크박스 클릭
        private void chk_Sms_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Sms);
        }
        // [전체선택] 체크박스 클릭
        private void chkAllCheck_Click(object sender, RoutedEventArgs e)
        {
            // Sets every CheckBox under field whose name is not listed in the switch to the
            // select-all state, then runs SetIsEnabled on it so the panels follow.
            bool bCheck = true; //체크박스 필요한것 체크

            foreach (CheckBox item in ControlsUtil.FindVisualChildren_Ver2<CheckBox>(this.field))
            {
                bCheck = true;
                
                switch (item.Name)
                {
                    case "chk_CustShare": //자매거래처 공유여부
                        bCheck = false;
                        break;
                    case "chkHidden":
                        bCheck = false;
                        break;
                    case "ChkTradestopYn":
                        bCheck = false; //거래중지
                        break;
                    case "chkLimitAmtOffYn":
                        bCheck = false; //한도금액 off
                        break;
                    case "chkAllCheck":
                        bCheck = false;
                        break;
                    case "chkSms":
                        bCheck = false;
                        break;
                    default:
                        break;
                }

                if (bCheck)
                {
                  // An indeterminate select-all box is treated as unchecked and clears the boxes.
                  if(chkAllCheck.IsChecked == true)
                  {
                      item.IsChecked = true;
                  }
                  else
                  {
                      item.IsChecked = false;
                  }
                  // Called for every box that changed, so the panels of boxes with a "chk_" prefix
                  // match their new state.
                  SetIsEnabled(item);
                }
                
            }
        }
        // [매입포인트적립] 체크박스 클릭
        private void chk_PtIndex_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle for the point-accrual field's panel.
            SetIsEnabled(chk_PtIndex);
        }
        // [현금매입포인트적립 ]체크박스 클릭
        private void chk_PtCash_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_PtCash);
        }
        // [비회원카드매입포인트적립 ]체크박스 클릭
        private void chk_PtCard_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_PtCard);
        }
        // [과세구분 ] 체크박스 클릭
        private void chk_Taxptype_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_Taxptype);
        }
        // [사용자필드1 ] 체크박스 클릭
        private void chk_UserDefine1_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine1);
        }
        // [사용자필드2 ] 체크박스 클릭
        private void chk_UserDefine2_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine2);
        }
        // [사용자필드3] 체크박스 클릭
        private void chk_UserDefine3_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine3);
        }
        // [사용자필드4] 체크박스 클릭
        private void chk_UserDefine4_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine4);
        }
        // [사용자필드5 ] 체크박스 클릭
        private void chk_UserDefine5_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine5);
        }
        // [사용자필드6] 체크박스 클릭
        private void chk_UserDefine6_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine6);
        }
        // [사용자필드7] 체크박스 클릭
        private void chk_UserDefine7_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine7);
        }
        // [사용자필드8] 체크박스 클릭
        private void chk_UserDefine8_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_UserDefine8);
        }
        // [최소주문금액] 체크박스 클릭
        private void chk_MinOrderAmt_Click(object sender, RoutedEventArgs e)
        {
            SetIsEnabled(chk_MinOrderAmt);
        }
        //  [최소주문금액 도움말] 클릭
        private void btnMinOrderAmt_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation(@"온라인수발주 및 스마트발주에서 주문 시 설정한 최소 주문금액 이상 주문이 가능한 설정입니다.", GMod.GetApplicationProductName());
        }
        // [주문가능시간 활성] 
        private void chkOrderTime_Click(object sender, RoutedEventArgs e)
        {
            // Both time boxes are enabled unconditionally, whatever state the checkbox is in.
            txtOrderStart.IsEnabled = true;
            txtOrderEnd.IsEnabled = true;
        }
        private void chkOrderTimeYn_Click(object sender, RoutedEventArgs e)
        {
            // Also enables both order-time panels regardless of the checkbox state.
            dcp_OrderTimeYn.IsEnabled = true;
            dpOrderTime.IsEnabled = true;
        }
        //  주문시작시간
        private void txtOrderStart_LostFocus(object sender, RoutedEventArgs e)
        {
            // Exactly four characters are reformatted as a time, so "0930" becomes "09:30". Other
            // lengths, such as "930", are left as typed.
            if (txtOrderStart.Text.Length == 4)
            {
                txtOrderStart.Text = txtOrderStart.Text.Substring(0, 2) + ":" + txtOrderStart.Text.Substring(2, 2);
            }
        }
        //  주문끝시간
        private void txtOrderEnd_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtOrderEnd.Text.Length == 4)
            {
                // Same four-character rule for the end time; for example, "1800" becomes "18:00".
                txtOrderEnd.Text = txtOrderEnd.Text.Substring(0, 2) + ":" + txtOrderEnd.Text.Substring(2, 2);
            }
        }
        // [문자수신동의]체크박스 클릭
        private void chk_SmsOkYn_Click(object sender, RoutedEventArgs e)
        {
            // IsCheckYn skips the value box for this field, chkSmsOkYn, but counts this tick box.
            SetIsEnabled(chk_SmsOkYn);
        }

        // [메일수신동의]체크박스 클릭
        private void chk_MailOkYn_Click(object sender, RoutedEventArgs e)
        {
            // Same rule for mail consent: the value box chkMailOkYn is skipped, this tick box
            // counts.
            SetIsEnabled(chk_MailOkYn);
        }

        // [무료배송 사용]체크박스 클릭
        private void chk_DeliFreeYn_Click(object sender, RoutedEventArgs e)
        {
            // Same rule for free delivery: the value box chkDeliFreeYn is skipped, this tick box
            // counts.
            SetIsEnabled(chk_DeliFreeYn);
        }

        // [고객유형]체크박스 클릭
        private void chk_Per_biz_type_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the panel for the customer type field.
            SetIsEnabled(chk_Per_biz_type);
        }

        // [회원등급]체크박스 클릭
        private void chk_Mb_lv_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the panel for the member level field.
            SetIsEnabled(chk_Mb_lv);
        }

        // [Cafe24거래처 연동 대상]체크박스 클릭
        private void chk_RecCafe24_Yn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the panel for the sync-target field.
            SetIsEnabled(chk_RecCafe24_Yn);
        }

        // [매출거래형태 클릭]체크박스 클릭
        private void chk_DealType_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the deal-type panel; AssignData stores that combo's index.
            SetIsEnabled(chk_DealType);
        }

        // [택배송장발급 자동체크]체크박스 클릭
        private void chk_DeliveryCheck_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the delivery panel; its value is saved only under the conditions checked in
            // AssignData.
            SetIsEnabled(chk_DeliveryCheck);
        }
        #endregion --------------------------------------------------------
    }
}
