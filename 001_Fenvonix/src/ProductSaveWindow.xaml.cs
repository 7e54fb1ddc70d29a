/*
 * Edits one product row for the login office in new, edit or copy mode, together with the list of
 * buy suppliers linked to it. On load the window reads the product, joined with its office detail
 * row, into a one-row table and fills the lookup combo boxes. It then either seeds new-mode
 * defaults or shows the stored values through RefreshData. Saving runs GetNextCode1, AssignData
 * and IsValid, then DbInsert or DbUpdate; both of those call DbSaveBuy only when m_bBuyTouch
 * records a supplier change. The supplier grid keeps a blank placeholder row with ccode -1 as its
 * last, Added row, and the grid handlers mark it Added again after every AcceptChanges so new
 * suppliers can be typed there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ZalneVia;

namespace Fenvonix
{
    /// <summary>
    /// ProductSaveWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProductSaveWindow : Window
    {
        #region 전역변수/속성
        /// <summary>
        /// Both code boxes are capped at six characters here; the other text limits are literal
        /// values set in Window_Loaded.
        /// </summary>
        private const int CODE_MAX_LENGTH = 6;
        private const int CODE1_MAX_LENGTH = 6;

        //현재 선택된 항목의 키
        public string Code { get; set; }

        // 수정 혹은 신규 저장
        private SaveMode m_saveMode;
        /// <summary>
        /// Row handler for the product table, used for the new-row template, the next code1,
        /// validation, insert, update and the stock-begin update.
        /// </summary>
        private Fenvonix.DbObject.ProductTable m_dbObject;
        /// <summary>
        /// Holds the product being edited; every method reads and writes only Rows[0], so after
        /// loading or ContinueAddNew that row has to exist.
        /// </summary>
        private DataTable m_dtTable;

        // Config 클래스
        private IConfigManager m_cfgForm;//폼의 properties.config
        /// <summary>
        /// Per-user grid layout, keyed by the form config's ID and handed to the supplier grid in
        /// InitSpread.
        /// </summary>
        private IConfigManager m_cfgGrid;//폼/그리드의 grid.config

        /// <summary>
        /// Row handler for product_buy, used by DbSaveBuy to build supplier rows and to insert,
        /// update or delete them.
        /// </summary>
        private Fenvonix.DbObject.ProductBuyTable m_dbObject_Product_Buy;
        /// <summary>
        /// Grid source: the product's supplier rows, main supplier first, plus one trailing
        /// placeholder row whose ccode is -1.
        /// </summary>
        private DataTable m_dtTable_Product_Buy;
        /// <summary>
        /// Set by the grid handlers when a supplier is picked, deleted or made main, and in copy
        /// mode when the source product had suppliers. Only while it is true do DbInsert and
        /// DbUpdate call DbSaveBuy, AssignData touch cust_buy_code_d, and IsValid let an otherwise
        /// unchanged product pass.
        /// </summary>
        private bool m_bBuyTouch = false;
        public string window_name { set; get; }

        //분류항목 (보험계약/부품관리/부품행사관리/기타) / 주분류코드
        public int Cate_code;

        //관리안함(숨김) 설정
        public bool isHideProduct;

        private DataTable dtConfigBefore;
        private DataTable dtConfigAfter;

        /// <summary>
        /// Category hint read only in new mode when Cate_code is -1; SearchLimit1Category turns it
        /// into a lower category code.
        /// </summary>
        public int Cate_code_temp;

        //연속등록 설정
        public bool IsShowContinue { private get; set; }

        //자료저장 핸들러
        public SaveWindowDelegate CallerHandler { private get; set; }

        //윈도우 오픈시 포커스(개인설정에 우선)
        public string FirstFocusFieldName { private get; set; }

        //복사 원본 코드
        public string CopyCode { get; set; }

        #endregion

        #region 생성자 및 현황
        /// <summary>
        /// Only stores the mode and builds the handlers and configs; all loading waits for
        /// Window_Loaded, so a caller can set Code, Cate_code, IsShowContinue and the other public
        /// members between construction and showing the window.
        /// </summary>
        public ProductSaveWindow(SaveMode _saveMode)
        {
            this.InitializeComponent();

            m_saveMode = _saveMode;
            // 테이블 Handler
            m_dbObject = new Fenvonix.DbObject.ProductTable(GVar.Db);
            m_dbObject_Product_Buy = new Fenvonix.DbObject.ProductBuyTable(GVar.Db);

            // Form Config Load
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);

            // Grid COnfig로드
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The "-1" and -1 values mean not set: LoadDataTable then finds no product and new
            // mode supplies the row, while Cate_code -1 switches new mode to the category lookup.
            Code = "-1";
            Cate_code = -1;
            Cate_code_temp = -1;
            CopyCode = "-1";
        }
        #endregion

        #region Window Events
        /// <summary>
        /// Loads everything in a fixed order: common checks, control limits, combo lists, the
        /// product row, mode-specific defaults, the supplier grid, the control values and finally
        /// the first focus. The combos are filled before RefreshData so that its SelectedValue
        /// assignments find their items.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded시 필요한 공통루틴 수행 10
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                // Closing at this point reaches Window_Closing while m_dtTable is still null, so
                // no unsaved-changes prompt appears.
                Close();
                return;
            }

            //모니터 세로 크기 작은경우 대비
            int i_height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
            // The screen holding this window overrides the primary screen's height when it can be
            // found.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);
            if (screen != null)
            {
                i_height = screen.Bounds.Height;
            }

            // With 960 pixels or less the main scroll area is limited to 70 percent of the height;
            // for example 900 gives 630.
            if (i_height <= 960)
            {
                // 940 이하는 최소지원 하며 공간이 좁아 문제 발생
                svMain.Height = i_height * 0.7;
            }

            //편집창 텍스트 컨트롤 최대길이 설정
            txtCode.MaxLength = CODE_MAX_LENGTH;
            txtCode1.MaxLength = CODE1_MAX_LENGTH;
            txtCode2.MaxLength = 30;
            txtName.MaxLength = 100;
            txtNorm.MaxLength = 100;
            txtRemarks1.MaxLength = 100;
            
            // 상품카테고리
            int selectValue = SearchLimit1Category(0);
            // selectValue comes from SearchLimit1Category(0) and becomes the initial category
            // selection.
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProd_cate_code, Fenvonix.DbObject.ProductCategoryTable.GetFillComboBoxData_AllPCategory(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, selectValue);

            //상품 분류그룹1 콤보박스
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProdCateGroup1, Fenvonix.DbObject.ProductCategoryGroupTable.GetFillComboBoxData("product_category2"), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE);
            //상품 분류그룹2 콤보박스
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProdCateGroup2, Fenvonix.DbObject.ProductCategoryGroupTable.GetFillComboBoxData("product_category3"), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE);
            //상품 제조사 콤보박스
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbMaker, Fenvonix.DbObject.ProductMakerTable.GetFillComboBoxData(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE);
            // 상품 단위 콤보박스
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbUnit, Fenvonix.DbObject.ProductTable.GetFillComboBoxDataUnit(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE);

            //상품 국토부 신고코드
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbMolitWorkId, Fenvonix.DbObject.ProductTable.GetFillComboBoxDataMolitWorkId(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.UNKNOWN);
            // Index 0 is the top item added by TopItemType.UNKNOWN, and AssignData stores DBNull
            // whenever the index is still 0.
            cmbMolitWorkId.SelectedIndex = 0;

            // bool.Parse accepts only true or false text, in any letter case, and throws on
            // anything else, so the stored option must be one of those.
            if (bool.Parse(GVar.ConfigDB.GetValue("부품코드수정허용", "False")))
            {
                chkCode1Auto.Visibility = System.Windows.Visibility.Visible;
                // Anything other than the exact text "False" counts as checked, so a missing entry
                // (default "True") or even lower-case "false" checks the box; txtCode1 is editable
                // only while the box is unchecked.
                if (m_cfgForm.GetValue("chkCode1Auto", true.ToString()) == false.ToString())
                {
                    chkCode1Auto.IsChecked = false;
                }
                else
                {
                    chkCode1Auto.IsChecked = true;
                }
                txtCode1.IsEnabled = !(chkCode1Auto.IsChecked.GetValueOrDefault());
            }
            else
            {
                // With the option off, code1 cannot be typed and txtCode1 stays disabled.
                txtCode1.IsEnabled = false;
            }
            //자료 저장시 유지
            if (m_cfgForm.GetValue("chkKeepData", false.ToString()) == false.ToString())
            {
                chkKeepData.IsChecked = false;
            }
            else
            {
                chkKeepData.IsChecked = true;
            }

            // Without permission to see supplier info the grid is disabled here, and
            // LoadCustBuyTable later binds it to the table returned by ApplyAsteriskEncryption.
            if (!GVar.Auth.IsVisibleCustBuyInfo)
            {
                dataGrid_Cust.IsEnabled = false;
            }

            // Control Type for Numberic
            InitTypeNumber();

            // Code is "-1" in new mode, which parses and gives an empty result, so this fails only
            // on a non-numeric Code or a null query result. Edit and copy mode read Rows[0] below
            // and in RefreshData, so they need the product's row for the login office.
            if (!LoadDataTable(Code))
            {
                Close();
                return;
            }

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    this.Title = this.Title + "- 『신규등록』";

                    // GetNewRow supplies the blank row that Rows[0] refers to from here on.
                    m_dbObject.GetNewRow(m_dtTable);

                    m_dtTable.Rows[0]["ocode"] = GVar.LoginUser.OfficeCode;
                    if (Cate_code != -1)
                    {
                        m_dtTable.Rows[0]["prod_cate_code"] = Cate_code;
                    }
                    else
                    {
                        // Without a fixed category, the temp hint is resolved by
                        // SearchLimit1Category; when nothing matches, the first level-2 category
                        // by code2 is used.
                        m_dtTable.Rows[0]["prod_cate_code"] = SearchLimit1Category(Cate_code_temp);
                    }
                    // The group and maker defaults are whatever the freshly filled combos
                    // currently select.
                    m_dtTable.Rows[0]["prod_cate_code2"] = cmbProdCateGroup1.SelectedValue;
                    m_dtTable.Rows[0]["prod_cate_code3"] = cmbProdCateGroup2.SelectedValue;
                    m_dtTable.Rows[0]["maker_code"] = cmbMaker.SelectedValue;
                    m_dtTable.Rows[0]["stock_mng_yn"] = true;

                    m_dtTable.Rows[0]["molit_work_id_code"] = System.DBNull.Value;
                    // The tax type default comes from the parts-management screen's option window
                    // (1 VAT 별도, 2 VAT 포함, 3 VAT 없음; "1" when unset): VAT 없음 is 면세 (0), else 과세 (1).
                    m_dtTable.Rows[0]["tax_yn"] = GMod.GetUserConfig("ProductManageUC", 1).GetValue("부품관리설정_VAT구분", "1") == "3" ? 0 : 1;

                    // Marks the seeded defaults as the accepted baseline, so Window_Closing only
                    // asks about unsaved changes once something has been assigned after this.
                    m_dtTable.Rows[0].AcceptChanges();

                    // A product that has not been stored yet has no edit log to open.
                    btnProductEditLog.Visibility = Visibility.Collapsed;
                    break;
                case SaveMode.EDIT:
                    this.Title = this.Title + "- 『수정』";

                    chkCodeAuto.Visibility = Visibility.Collapsed;

                    // Product code "1" cannot be edited here: the window closes at once, and
                    // Window_Closing skips its prompt for the same code.
                    if (m_saveMode == SaveMode.EDIT && Code == 1.ToString())
                    {
                        this.Close();
                        return;
                    }
                    break;
                case SaveMode.COPY:
                    this.Title = this.Title + "- 『복사』";

                    // 기존코드 담기
                    CopyCode = m_dtTable.Rows[0]["code"].ToString();

                    // Copy삽입일때
                    txtCode1.Text = "";
                    m_dtTable.Rows[0]["code1"] = "";
                    m_dtTable.Rows[0].AcceptChanges();
                    break;
            }

            // The grid is styled before LoadCustBuyTable binds its rows.
            InitSpread();
            LoadCustBuyTable();

            // Continuous entry applies only in new and copy mode, and only when the caller set
            // IsShowContinue; otherwise both related checkboxes stay hidden.
            if ((m_saveMode == SaveMode.ADDNEW && IsShowContinue) || (m_saveMode == SaveMode.COPY && IsShowContinue))
            {
                chkContinueSave.Visibility = Visibility.Visible;
                if (m_cfgForm.GetValue("chkContinueSave", false.ToString()) == false.ToString())
                {
                    chkContinueSave.IsChecked = false;
                }
                else
                {
                    chkContinueSave.IsChecked = true;
                }
                chkKeepData.Visibility = Visibility.Visible;
            }
            else
            {
                chkContinueSave.Visibility = Visibility.Collapsed;
                chkKeepData.Visibility = Visibility.Collapsed;
            }

            // Pushes Rows[0] into the controls after every combo has been filled.
            if (!RefreshData())
            {
                Close();
                return;
            }

            // 자료 신규삽입시 입력후 바로 Focus
            Control control = null;
            bool isSetFocus = false;
            // A field name from the caller picks the first focused control: the grid field names
            // listed here map to their editors, and every other name is looked up with
            // GetControlByFieldName. If nothing focusable is found, the name box gets the focus.
            if (!string.IsNullOrWhiteSpace(FirstFocusFieldName))
            {
                if (FirstFocusFieldName == "pclassnm3")
                {
                    control = cmbProd_cate_code;
                }
                else if (FirstFocusFieldName == "prod_cate_name2")
                {
                    control = cmbProdCateGroup1;
                }
                else if (FirstFocusFieldName == "prod_cate_name3")
                {
                    control = cmbProdCateGroup2;
                }
                else if (FirstFocusFieldName == "maker_code_name")
                {
                    control = cmbMaker;
                }
                else if (FirstFocusFieldName == "remarks")
                {
                    control = txtRemarks1;
                }
                else if (FirstFocusFieldName == "tax_name")
                {
                    control = cmbTaxYn;
                }
                else if (FirstFocusFieldName == "saleprice")
                {
                    control = Modules.ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                }
                else if (FirstFocusFieldName == "buyprice")
                {
                    control = Modules.ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                }
                else
                {
                    control = Modules.ControlsUtil.GetControlByFieldName(FirstFocusFieldName, this);
                }

                if (control != null)
                {
                    if (control.Focusable == true)
                    {
                        control.Focus();
                        isSetFocus = true;
                    }
                }
            }

            if (isSetFocus == false)
            {
                txtName.Focus();
            }
        }

        /// <summary>
        /// Asks before discarding edits. AssignData writes the control values into Rows[0] first,
        /// so RowState shows whether anything was assigned since the last AcceptChanges; when
        /// AssignData fails (a non-numeric code in new mode) the window closes without asking.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //수정불가 대상은 빠져나가기
            if (m_saveMode == SaveMode.EDIT && Code == 1.ToString())
            {
                return;
            }

            // A successful save sets DialogResult to true, which closes the window without a
            // prompt.
            if (DialogResult == true)
                return;

            // 자료가 로드되지 않았으면 확인할 내용이 없음
            if (m_dtTable == null)
                return;

            if (AssignData())
            {
                if (m_dtTable.Rows[0].RowState == DataRowState.Modified)
                {
                    if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "닫기 확인") == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// F2 with no modifier saves, left Ctrl+H toggles the hidden flag, and holding the left
        /// Ctrl key shows an (H) hint on the hidden checkbox; the right Ctrl key is not checked.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        Modules.ControlsUtil.PerformClick(this.btnSave);
                        e.Handled = true;
                    }
                    break;
                case Key.H:
                    if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        chkHideData.IsChecked = !chkHideData.IsChecked;
                        e.Handled = true;
                    }
                    break;
                case Key.LeftCtrl:
                    // The check keeps the hint from being appended again while the held Ctrl key
                    // repeats.
                    if (!chkHideData.Content.ToString().Contains("(H)"))
                    {
                        chkHideData.Content = chkHideData.Content?.ToString() + "(H)";
                    }
                    break;
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl)
            {
                if (chkHideData.Content.ToString().Contains("(H)"))
                {
                    // A fixed caption is written back instead of removing the hint, so any other
                    // caption on the checkbox is replaced by this text.
                    chkHideData.Content = "관리안함(숨김)";
                }
            }
        }
        #endregion

        #region Control Events

        /// <summary>
        /// Permission is checked after the window is first drawn; without input rights on the
        /// product management screen it closes again.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!GVar.Auth.CheckAuth("ProductManageUC", DbObject.AuthorityType.INPUT, false, true, true))
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// Only new mode lets the user choose an automatic code. Checking it empties and locks
        /// txtCode; AssignData then stores DBNull for the empty code, and IsValid skips the
        /// required-code check for a read-only box.
        /// </summary>
        private void chkCodeAuto_Click(object sender, RoutedEventArgs e)
        {
            if (m_saveMode != SaveMode.ADDNEW)
                return;
            txtCode.IsReadOnly = ((CheckBox)sender).IsChecked.GetValueOrDefault();
            if (txtCode.IsReadOnly == true)
            {
                txtCode.Text = string.Empty;
            }
        }

        private void chkCode1Auto_Click(object sender, RoutedEventArgs e)
        {
            // The choice is saved at once, so the next window opens with it.
            m_cfgForm.SetValue("chkCode1Auto", this.chkCode1Auto.IsChecked.ToString());
            if (chkCode1Auto.IsChecked.GetValueOrDefault() == true)
            {
                txtCode1.IsEnabled = !this.chkCode1Auto.IsChecked.GetValueOrDefault();
                if (txtCode1.IsEnabled == false)
                {
                    // Clearing only in new mode keeps a loaded code1 in edit mode; an empty box is
                    // filled by GetNextCode1 when saving.
                    if (m_saveMode == SaveMode.ADDNEW)
                    {
                        txtCode1.Text = string.Empty;
                    }
                }
            }
            else
            {
                txtCode1.IsEnabled = !this.chkCode1Auto.IsChecked.GetValueOrDefault();
            }
        }

        private void dtpInDate_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The date picker's text is copied into code2 whenever the picker loses focus.
            txtCode2.Text = dtpInDate.Text;
        }

        /// <summary>
        /// Rejects a pick that is not a level-2 category by putting the previous item back.
        /// </summary>
        private void cmbProd_cate_code_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No removed item means the first selection after filling, which is not checked.
            if (e.RemovedItems.Count == 0)
                return;
            if (cmbProd_cate_code.SelectedIndex < 0 || cmbProd_cate_code.SelectedValue.ToString() == "-1")
                return;
            // Reassigning the old item raises this handler again, now with the rejected item in
            // RemovedItems, and the old item goes through the same check.
            if (SearchProdCateCode(int.Parse(cmbProd_cate_code.SelectedValue.ToString())) == false)
            {
                ((ComboBox)sender).SelectedItem = e.RemovedItems[0];
                return;
            }
        }

        private void btnProd_Click(object sender, RoutedEventArgs e)
        {
            Fenvonix.ProductCategoryPopUpWindow popupWin = new Fenvonix.ProductCategoryPopUpWindow(Fenvonix.ProductCategoryPopUpWindow.ProductType.INSERT);
            // The popup is owned by this window's owner, not by this window.
            popupWin.Owner = this.Owner;

            bool? dlgResult = popupWin.ShowDialog();
            if (dlgResult == true)
            {
                // Setting the value runs cmbProd_cate_code_SelectionChanged, so a result that is
                // not level 2 is refused there.
                cmbProd_cate_code.SelectedValue = popupWin.Code_Result;
            }
        }

        private void btnProdCateGroup1_Click(object sender, RoutedEventArgs e)
        {
            // The argument is 0 here and 1 in the next handler; either way, after a confirmed
            // change both group combos are refilled and keep their current selections.
            Fenvonix.ProductCategoryGroupManageWindow find = new Fenvonix.ProductCategoryGroupManageWindow(0);
            find.Owner = this;
            bool? dlgResult = find.ShowDialog();
            if (dlgResult == true)
            {
                Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProdCateGroup1, Fenvonix.DbObject.ProductCategoryGroupTable.GetFillComboBoxData("product_category2"), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbProdCateGroup1.SelectedValue);
                Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProdCateGroup2, Fenvonix.DbObject.ProductCategoryGroupTable.GetFillComboBoxData("product_category3"), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbProdCateGroup2.SelectedValue);
            }
        }
        private void btnProdCateGroup2_Click(object sender, RoutedEventArgs e)
        {
            Fenvonix.ProductCategoryGroupManageWindow find = new Fenvonix.ProductCategoryGroupManageWindow(1);
            find.Owner = this;
            bool? dlgResult = find.ShowDialog();
            if (dlgResult == true)
            {
                Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProdCateGroup1, Fenvonix.DbObject.ProductCategoryGroupTable.GetFillComboBoxData("product_category2"), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbProdCateGroup1.SelectedValue);
                Fenvonix.Modules.FillComboBoxUtil.Fill(cmbProdCateGroup2, Fenvonix.DbObject.ProductCategoryGroupTable.GetFillComboBoxData("product_category3"), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbProdCateGroup2.SelectedValue);
            }
        }

        private void btnMaker_Click(object sender, RoutedEventArgs e)
        {
            Fenvonix.ProductMakerManageWindow find = new Fenvonix.ProductMakerManageWindow(Fenvonix.ProductMakerOrUnit.MAKER_MANGE, false);
            find.Owner = this;
            bool? dlgResult = find.ShowDialog();
            if (dlgResult == true)
            {
                // The list is refilled keeping the current maker, and a nonzero Code_Result from
                // the window then replaces that selection.
                Fenvonix.Modules.FillComboBoxUtil.Fill(cmbMaker, Fenvonix.DbObject.ProductMakerTable.GetFillComboBoxData(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbMaker.SelectedValue);

                if (find.Code_Result != 0)
                {
                    cmbMaker.SelectedValue = find.Code_Result;
                }
            }
        }

        private void btnUnit_Click(object sender, RoutedEventArgs e)
        {
            Fenvonix.ProductMakerManageWindow find = new Fenvonix.ProductMakerManageWindow(Fenvonix.ProductMakerOrUnit.UNIT_MANAGE, false);
            find.Owner = this;
            bool? dlgResult = find.ShowDialog();
            if (dlgResult == true)
            {
                // The typed unit text is kept because refilling can drop it; when the window
                // returns no code and the text is not a list item, it is written back.
                string thisText = cmbUnit.Text;

                Fenvonix.Modules.FillComboBoxUtil.Fill(cmbUnit, Fenvonix.DbObject.ProductTable.GetFillComboBoxDataUnit(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbUnit.SelectedValue);

                if (find.Code_Result != 0)
                {
                    cmbUnit.SelectedValue = find.Code_Result;
                }
                else
                {
                    if(!cmbUnit.Items.Contains(thisText))
                    {
                        cmbUnit.Text = thisText;
                    }
                }
            }
        }
        /// <summary>
        /// Users without buy-price edit rights are moved to the sale price box as soon as the buy
        /// price box gets focus.
        /// </summary>
        private void txtBuyprice_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!GVar.Auth.IsEditBuyPrice)
            {
                MessageBox.Show("매입가 수정권한이 없습니다.");
                txtSaleprice.Focus();
            }
        }

        private void btnHelpMolitWorkId_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("국토부 신고 시 사용되는 신고코드입니다.", "");
        }

        #endregion

        #region Private Funcs
        //제품분류목록에 따라 하위 소분류 조회
        private int SearchLimit1Category(int _code)
        {
            // Returns the code, first by code2, of a category two levels below _code, or one level
            // below it when _code itself has a parent. If there is none, it falls back to the
            // first category with lv 2 by code2, and to 0 when that is missing too. Example: _code
            // 5 with child 7 and grandchildren 11 (code2 B) and 12 (code2 A) returns 12.
            string sQuery = string.Empty;
            int Selected_index = 0;

            int office_code = GVar.LoginUser.OfficeCode;

            sQuery = " SELECT ";
            sQuery += " pc3.code";
            sQuery += " FROM (( product_category AS pc ";
            sQuery += " INNER JOIN product_category pc2 ON ( pc.code = pc2.parent_code ))";
            sQuery += " INNER JOIN product_category pc3 ON ( pc2.code = pc3.parent_code ))";
            sQuery += " WHERE ";
            sQuery += string.Format("( pc.code = {0} OR pc2.code = {0} )",_code);
            sQuery += " ORDER BY pc3.code2 ";
            sQuery += " LIMIT 1";

            DataTable dt = GVar.Db.GetDataTable(sQuery);
            if (dt == null || dt.Rows.Count == 0)
            {
                sQuery = string.Empty;
                sQuery = " SELECT ";
                sQuery += " pc.code ";
                sQuery += " FROM product_category AS pc ";
                sQuery += " WHERE pc.lv = 2 ";
                sQuery += " ORDER BY pc.code2 ";
                sQuery += " LIMIT 1";

                DataTable dt1 = GVar.Db.GetDataTable(sQuery);
                if (dt1 == null || dt1.Rows.Count == 0)
                {
                    Selected_index = 0;
                }
                else
                {
                    Selected_index = int.Parse(dt1.Rows[0]["code"].ToString());

                }
            }
            else
            {
                Selected_index = int.Parse(dt.Rows[0]["code"].ToString());
            }

            return Selected_index;

        }

        private void InitTypeNumber()
        {
            // All three price boxes use the configured number of price decimal places.
            txtSaleprice.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;
            txtBuyprice.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;
            txtBasePirce.DecimalPlaces = GVar.ConfigDB.OptPriceDecNum;
        }

        /// <summary>
        /// Loads the product header joined to its detail row for the login office, so a product
        /// with no detail row for that office gives no rows. It returns false only for a
        /// non-numeric code or a null result; an empty table still counts as success.
        /// </summary>
        private bool LoadDataTable(string _code)
        {
            int nCode;
            if (!int.TryParse(_code, out nCode))
            {
                return false;
            }

            string sQuery = "select";
            sQuery += " a.*";
            sQuery += ", b.pcode, b.ocode, b.buyprice, b.saleprice, b.baseprice";
            sQuery += ", b.cust_buy_code_d, b.data_updated, b.data_updater";
            sQuery += ", c.name AS data_updater_name, d.name AS data_creator_name";
            sQuery += ", a.data_creator, a.data_created";
            sQuery += " from product_m as a";
            sQuery += " inner join product_d as b on a.code = b.pcode";
            sQuery += " left join employees as c on b.data_updater=c.code";
            sQuery += " left join employees as d on a.data_creator=d.code";
            sQuery += " where a.code=" + nCode.ToString();
            sQuery += " and b.ocode=" + GVar.LoginUser.OfficeCode.ToString();

            m_dtTable = GVar.Db.GetDataTable(sQuery);
            if (m_dtTable == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 매입처 그리드 컨트롤 초기화
        /// </summary>
        private void InitSpread()
        {
            this.dataGrid_Cust.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.EDIT_NO_SUMMARY, MjWpfControls.MjDataGrid.CustomSummaryType.NONE, true);
        }
        /// <summary>
        /// A non-numeric Code is treated as -1, the same pcode that DbSaveBuy queries to get the
        /// product_buy column layout.
        /// </summary>
        private void LoadCustBuyTable()
        {
            int nPCode;
            if (!int.TryParse(Code, out nPCode))
            {
                nPCode = -1;
            }

            string sQuery = " select ";
            sQuery += " b.comp_alias as cname, a.ocode, a.pcode, a.ccode, b.code1,";
            sQuery += " a.main_yn ";
            sQuery += " from product_buy as a ";
            sQuery += " inner join customers as b on a.ccode = b.code ";
            sQuery += " where ";
            sQuery += " a.pcode = " + nPCode.ToString();
            sQuery += " and a.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sQuery += " order by a.main_yn desc";

            // The old table is disposed before it is replaced; ContinueAddNew sets the field to
            // null first, which skips this.
            if (m_dtTable_Product_Buy != null) m_dtTable_Product_Buy.Dispose();
            m_dtTable_Product_Buy = GVar.Db.GetDataTable(sQuery);
            // ccode becomes the key that GridColumn_CoName_Validate searches with Rows.Find to
            // reject a supplier already listed; with the key in place, only one row with ccode -1
            // can exist at a time.
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Product_Buy, "ccode");

            dataGrid_Cust.ItemsSource = m_dtTable_Product_Buy;

            // In copy mode the flag is set as soon as the source product has suppliers, so
            // DbInsert hands them to DbSaveBuy under the new product code.
            if (m_saveMode == SaveMode.COPY && m_dtTable_Product_Buy.Rows.Count > 0)
            {
                m_bBuyTouch = true;
            }
            // The placeholder is added after the copy check, so it is not counted there.
            AddEmptyCustBuyRow();

            if (!GVar.Auth.IsVisibleCustBuyInfo)
            {
                // The grid then shows the table returned by ApplyAsteriskEncryption, while
                // AssignData and DbSaveBuy still read m_dtTable_Product_Buy.
                dataGrid_Cust.ItemsSource = this.m_dbObject_Product_Buy.ApplyAsteriskEncryption(m_dtTable_Product_Buy);
            }
        }

        /// <summary>
        /// Appends the blank row used to type a new supplier: ccode -1 marks it as empty for
        /// ShowingEditor, AssignData, CellButtonClick and DbSaveBuy, and Rows.Add leaves it in the
        /// Added state that tableView_Cust_CellValueChanged uses to recognise it.
        /// </summary>
        private void AddEmptyCustBuyRow()
        {
            DataRow row = m_dtTable_Product_Buy.NewRow();

            row["cname"] = "";
            row["ocode"] = GVar.LoginUser.OfficeCode;
            if (m_saveMode == SaveMode.ADDNEW)
                row["pcode"] = -1;
            else
                row["pcode"] = Code;
            row["ccode"] = -1;
            row["main_yn"] = 0;

            m_dtTable_Product_Buy.Rows.Add(row);
        }

        /// <summary>
        /// Copies Rows[0] into the controls. The int.Parse calls need the category, group and maker
        /// columns to hold numbers, since DBNull turns into an empty string that cannot be parsed.
        /// In new mode the name box is left as it is, as ContinueAddNew sets it itself; the audit
        /// fields appear only for a stored product.
        /// </summary>
        private bool RefreshData()
        {
            DataRow row = m_dtTable.Rows[0];

            txtCode.Text = row["code"].ToString();
            txtCode1.Text = row["code1"].ToString();
            txtCode2.Text = row["code2"].ToString();

            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtName.Text = row["name"].ToString();
            }
            txtNorm.Text = row["norm"].ToString();
      
            cmbProd_cate_code.SelectedValue = int.Parse(row["prod_cate_code"].ToString());
            cmbProdCateGroup1.SelectedValue = int.Parse(row["prod_cate_code2"].ToString());
            cmbProdCateGroup2.SelectedValue = int.Parse(row["prod_cate_code3"].ToString());                
            txtRemarks1.Text = row["remarks"].ToString();
            cmbMaker.SelectedValue = int.Parse(row["maker_code"].ToString());
            if ((bool)row["stock_mng_yn"])
            {
                radStock_mng_y.IsChecked = true;
            }
            else
            {
                radStock_mng_n.IsChecked = true;
            }
            if (row["molit_work_id_code"] != System.DBNull.Value)
            {
                cmbMolitWorkId.SelectedValue = GMod.ConvertToInt(row["molit_work_id_code"]);
            }
            // tax_yn is used directly as the combo index, and AssignData writes SelectedIndex back
            // the same way; for example the new-mode default 1 selects the second item.
            cmbTaxYn.SelectedIndex = int.Parse(row["tax_yn"].ToString());
            cmbUnit.Text = row["unit"].ToString();

            txtBuyprice.Text = row["buyPrice"].ToString();
            txtBasePirce.Text = row["basePrice"].ToString();
            txtSaleprice.Text = row["salePrice"].ToString();

            chkHideData.IsChecked = (bool)row["hidden"];

            if (m_saveMode != SaveMode.ADDNEW)
            {
                txtDataCreated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_created"]);
                txtDataCreatorName.Text = row["data_creator_name"].ToString();
                txtDataCreator.Text = string.Format(" ({0})", row["data_creator"]);

                txtDataUpdated.Text = string.Format("{0:yyyy-MM-dd HH:mm:ss}", row["data_updated"]);
                txtDataUpdaterName.Text = row["data_updater_name"].ToString();
                txtDataUpdater.Text = string.Format(" ({0})", row["data_updater"]);
            }
            return true;
        }

        /// <summary>
        /// Writes every control value into Rows[0] through ChangedAssign and returns false only
        /// when new mode has a non-numeric code. It is called both by Window_Closing, to detect
        /// edits, and by btnSave_Click before IsValid.
        /// </summary>
        private bool AssignData()
        {
            DataRow row = m_dtTable.Rows[0];

            if (m_saveMode == SaveMode.ADDNEW)
            {
                // Example: empty text stores DBNull, "120" stores 120, and "12a" shows a message,
                // focuses the box and stops.
                if (txtCode.Text == string.Empty)
                {
                    DbObject.TableBase.ChangedAssign(row, "code", DBNull.Value);
                }
                else if (int.TryParse(txtCode.Text, out int code))
                {
                    DbObject.TableBase.ChangedAssign(row, "code", code);
                }
                else
                {
                    MessageBox.Show("코드는 숫자로 입력하십시오.");
                    txtCode.Focus();
                    return false;
                }
            }

            DbObject.TableBase.ChangedAssign(row, "code1", txtCode1.Text);
            DbObject.TableBase.ChangedAssign(row, "code2", txtCode2.Text);
            DbObject.TableBase.ChangedAssign(row, "name", txtName.Text);
            DbObject.TableBase.ChangedAssign(row, "norm", txtNorm.Text);
            DbObject.TableBase.ChangedAssign(row, "prod_cate_code", cmbProd_cate_code.SelectedValue);
            DbObject.TableBase.ChangedAssign(row, "prod_cate_code2", cmbProdCateGroup1.SelectedValue);            
            DbObject.TableBase.ChangedAssign(row, "prod_cate_code3", cmbProdCateGroup2.SelectedValue);
            DbObject.TableBase.ChangedAssign(row, "remarks", txtRemarks1.Text);
            DbObject.TableBase.ChangedAssign(row, "maker_code", cmbMaker.SelectedValue);
            DbObject.TableBase.ChangedAssign(row, "stock_mng_yn", radStock_mng_y.IsChecked);
            DbObject.TableBase.ChangedAssign(row, "tax_yn", cmbTaxYn.SelectedIndex);


            string sUnitValue = cmbUnit.Text;
            // The unit combo's unset text is stored as an empty unit.
            if (sUnitValue == "(미지정)")
                sUnitValue = string.Empty;
            // When ChangedAssign returns true for the unit and UnitAdd also returns true, the
            // combo is refilled so the new unit becomes a list item.
            if (DbObject.TableBase.ChangedAssign(row, "unit", sUnitValue))
            {
                //콤보박스에 없는 항목이면 추가
                if (Fenvonix.DbObject.ProductUnitTable.UnitAdd(sUnitValue))
                {
                    Fenvonix.Modules.FillComboBoxUtil.Fill(cmbUnit, Fenvonix.DbObject.ProductTable.GetFillComboBoxDataUnit(), Fenvonix.Modules.FillComboBoxUtil.TopItemType.NONE, cmbUnit.SelectedValue);
                }
            }
            // Index 0 is the UNKNOWN top item, which is stored as DBNull.
            if (cmbMolitWorkId.SelectedIndex > 0)
            {
                DbObject.TableBase.ChangedAssign(row, "molit_work_id_code", cmbMolitWorkId.SelectedValue);
            }
            else
            {
                DbObject.TableBase.ChangedAssign(row, "molit_work_id_code", System.DBNull.Value);
            }

            DbObject.TableBase.ChangedAssign(row, "ocode", GVar.LoginUser.OfficeCode);
            DbObject.TableBase.ChangedAssign(row, "buyPrice", txtBuyprice.Value);
            DbObject.TableBase.ChangedAssign(row, "basePrice", txtBasePirce.Value);
            DbObject.TableBase.ChangedAssign(row, "salePrice", txtSaleprice.Value);

            // The main supplier code is copied into the product row only after a supplier change.
            // With more rows than the placeholder, each real row marked main writes its ccode;
            // otherwise "0" is stored. Example: rows (15, main), (22) and the placeholder store
            // "15", while the placeholder alone stores "0".
            if (m_bBuyTouch)
            {
                if (m_dtTable_Product_Buy != null)
                {
                    if (m_dtTable_Product_Buy.Rows.Count > 1)
                    {
                        for (int i = 0; i < m_dtTable_Product_Buy.Rows.Count; i++)
                        {
                            DataRow rsItems = m_dtTable_Product_Buy.Rows[i];
                            if ((int)rsItems["ccode"] != -1)
                            {
                                if ((bool)rsItems["main_yn"] == true)
                                {
                                    DbObject.TableBase.ChangedAssign(row, "cust_buy_code_d", rsItems["ccode"].ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        DbObject.TableBase.ChangedAssign(row, "cust_buy_code_d", "0");
                    }
                }
                else
                {
                    DbObject.TableBase.ChangedAssign(row, "cust_buy_code_d", "0");
                }
            }
            DbObject.TableBase.ChangedAssign(row, "hidden", chkHideData.IsChecked);

            return true;
        }

        //소분류만 선택가능 체크
        private bool SearchProdCateCode(int _code)
        {
            // Returns true only for a category whose lv is 2; an unknown code returns false
            // without a message, and any other level shows a message first.
            string sQuery = string.Empty;

            sQuery = "SELECT lv";
            sQuery += " FROM product_category ";
            sQuery += " WHERE code = " + _code;

            DataTable dtTable = GVar.Db.GetDataTable(sQuery);

            if (dtTable == null || dtTable.Rows.Count == 0)
            {
                return false;
            }

            if (int.Parse(dtTable.Rows[0]["lv"].ToString()) != 2)
            {
                MessageBox.Show("소분류만 선택가능합니다!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Grid TabIndex에서 이동할지 확인한다.
        /// </summary>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        private bool IsTabStopColumn(string _fieldName)
        {
            // Enter-key movement stops only on columns that exist and allow editing, and main_yn
            // is always passed over.
            bool isResult = true;

            if (this.dataGrid_Cust.Columns[_fieldName] == null)
                return false;

            if (this.dataGrid_Cust.Columns[_fieldName].AllowEditing == DevExpress.Utils.DefaultBoolean.False)
                isResult = false;

            if (_fieldName == "main_yn")
                isResult = false;

            return isResult;
        }

        /// <summary>
        /// Grid 버튼클릭
        /// </summary>
        private void CellButtonClick()
        {
            // Deletes the focused supplier after a confirmation; the placeholder row cannot be
            // deleted. The focused row handle is used directly as the table row index, so this
            // relies on the grid showing rows in table order.
            int rowHandle;
            bool isDefaultMainYN = false;

            if (dataGrid_Cust.View.FocusedRowHandle < 0)
                return;
            rowHandle = dataGrid_Cust.View.FocusedRowHandle;
            DataRow row = m_dtTable_Product_Buy.Rows[rowHandle];

            if (row["ccode"].ToString() == "-1")
                return;

            MessageBoxResult rs = MessageBox.Show("정말 삭제하시겠습니까?", "매입처삭제", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (rs == MessageBoxResult.No)
                return;

            if ((bool)row["main_yn"] == true)
                isDefaultMainYN = true;

            // If the main supplier was removed and a real row remains, the first row becomes main;
            // the placeholder is always last, so row 0 is then a real supplier.
            GVar.Db.DataRowDelete(m_dtTable_Product_Buy, row["ccode"].ToString());

            //만약에 대표거래처를 삭제했을 때는 맨 처음으로 이동되도록 합니다.
            if (isDefaultMainYN && m_dtTable_Product_Buy.Rows.Count > 1)
                m_dtTable_Product_Buy.Rows[0]["main_yn"] = true;

            // AcceptChanges commits the removal but also makes the placeholder Unchanged, so
            // SetAdded restores the Added state that CellValueChanged looks for.
            m_dtTable_Product_Buy.AcceptChanges();

            m_dtTable_Product_Buy.Rows[m_dtTable_Product_Buy.Rows.Count - 1].SetAdded();
            dataGrid_Cust.View.Focus();

            // The deletion reaches the database only through DbSaveBuy, which runs when this flag
            // is set.
            m_bBuyTouch = true;
        }

        /// <summary>
        /// Handles Enter in the supplier name editor. When both the cell and the editor are empty,
        /// the editor value is set to 1 and then back to empty, so the value passes through a
        /// change before the cell is committed.
        /// </summary>
        private void tableView_Cust_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            if (dataGrid_Cust.View.ActiveEditor == null)
                return;

            string[] sColumns = new string[] { "cname" };

            if (sColumns.Contains(dataGrid_Cust.CurrentColumn.FieldName) == false)
                return;

            string sGridResult = string.Empty, sCoName = string.Empty;

            if (dataGrid_Cust.GetFocusedValue() != null)
                sGridResult = dataGrid_Cust.GetFocusedValue().ToString();

            if (dataGrid_Cust.View.ActiveEditor != null && dataGrid_Cust.View.ActiveEditor.EditValue != null)
                sCoName = dataGrid_Cust.View.ActiveEditor.EditValue.ToString();

            //검색팝업에서 선택될때를 대비
            if (sGridResult == string.Empty && sCoName == string.Empty)
            {
                dataGrid_Cust.View.ActiveEditor.EditValue = 1;
                dataGrid_Cust.View.ActiveEditor.EditValue = string.Empty;
            }
        }

        /// <summary>
        /// Cust_Buy 필드가 바뀜
        /// </summary>
        private void tableView_Cust_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // main_yn is handled in tableView_Cust_CellValueChanging instead.
            if (e.Column.FieldName == "main_yn")
                return;

            object oValue = e.Value;

            DataRow row = ((DataRowView)e.Row).Row as DataRow;

            // A cleared cell is replaced by the column type's non-null default, which is also
            // written into the row.
            if (oValue == DBNull.Value)
            {
                oValue = GVar.Db.GetDbNotNullValue(m_dtTable_Product_Buy.Columns[e.Column.FieldName].DataType);
                row[e.Column.FieldName] = oValue;
            }

            // Nothing more happens when the value did not change, compared by reference and then
            // by Equals.
            if (e.OldValue == oValue || e.OldValue.Equals(oValue))
                return;

            int rowIndex = dataGrid_Cust.GetListIndexByRowHandle(e.RowHandle);

            // Filling the name of the placeholder, the only Added row, turns it into a real
            // supplier, so a new placeholder is appended; changes to other columns leave the
            // placeholder as it is.
            if (row.RowState == DataRowState.Added)
            {
                if (e.Column.FieldName != "cname")
                    return;

                AddEmptyCustBuyRow();
            }
            else if (row.RowState == DataRowState.Unchanged && row.HasVersion(DataRowVersion.Proposed))
                row.EndEdit();

            // Accepting makes the edited row Unchanged, so the newly appended placeholder stays
            // the only Added row.
            row.AcceptChanges();
        }

        /// <summary>
        /// CustBuy Row 클릭
        /// </summary>
        private void tableView_Cust_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
            //공란이면 편집을 받아들이지 않는다.
            if (((DataRowView)e.Row)["ccode"].ToString() == "-1" && e.Column.FieldName != "cname")
            {
                // The placeholder accepts edits only in the name column, where
                // GridColumn_CoName_Validate resolves the typed text to a customer.
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// 주매입처에 따른 재설정을 합니다.
        /// </summary>
        private void tableView_Cust_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Checking main on a row clears it on every other row, including the placeholder, and
            // unchecking is refused so a main supplier remains. Example: checking row 2 of rows 0
            // to 3 sets rows 0, 1 and 3 to 0.
            if (e.Column.FieldName != "main_yn")
                return;

            DataRow row = ((DataRowView)e.Row).Row as DataRow;

            object oValue = e.Value;

            if (oValue == DBNull.Value)
            {
                oValue = GVar.Db.GetDbNotNullValue(m_dtTable_Product_Buy.Columns[e.Column.FieldName].DataType);
                row[e.Column.FieldName] = oValue;
            }

            if (e.OldValue == oValue || e.OldValue.Equals(oValue))
                return;

            if ((bool)oValue == true)
            {
                //기본업체 기본값으로 변경
                for (int i = 0; i < m_dtTable_Product_Buy.Rows.Count; i++)
                {
                    // e.RowHandle is used as the table row index here, as in CellButtonClick.
                    if (i != e.RowHandle)
                        m_dtTable_Product_Buy.Rows[i]["main_yn"] = 0;
                }

                //매입처 설정이 변경되었다고 알림
                m_bBuyTouch = true;
            }
            else
            {
                MessageBox.Show("최소한 한 거래처에 대해서는 주매입처로 설정을 하셔야 합니다.", "확인");
                // The old value is written back and the editor closed, so the box does not stay
                // unchecked.
                row[e.Column.FieldName] = e.OldValue;
                dataGrid_Cust.View.HideEditor();
            }
            // As after a delete, accepting makes every row Unchanged, so the placeholder is marked
            // Added again.
            m_dtTable_Product_Buy.AcceptChanges();
            m_dtTable_Product_Buy.Rows[m_dtTable_Product_Buy.Rows.Count - 1].SetAdded();
        }

        private void tableView_Cust_ShownEditor(object sender, EditorEventArgs e)
        {
            // Selecting is deferred through the dispatcher so it runs after the editor has
            // finished showing its value.
            Dispatcher.BeginInvoke(new Action(() => { e.Editor.SelectAll(); }), null);
        }

        /// <summary>
        /// Validate는 셀값이 확정될 때 또는 실패시 유효성을 체크한다.
        /// </summary>
        private void GridColumn_CoName_Validate(object sender, GridCellValidationEventArgs e)
        {
            // Each validation opens the customer search with the typed text, limited to buy
            // customers of the login office and allowing a new customer to be added. A found
            // customer fills ccode and code1 of the edited row and replaces the typed text with
            // its company name; a customer already listed is rejected and the cell stays invalid.
            CustomersFindWindow.Params param = new CustomersFindWindow.Params(e.Value == null ? string.Empty : e.Value.ToString());
            param.IsAllowAddNew = true;
            param.Ocode = GVar.LoginUser.OfficeCode;
            param.BizMode = BizMode.BUY;
            param.IsAllowAddNew = true;

            DataRow row = Fenvonix.DbObject.TableBase.ShowFindWindow(new Fenvonix.DbObject.CustomersTable.DataFind(), param, System.Windows.Window.GetWindow(this));

            if (row != null)
            {
                DataRow rowThis = ((DataRowView)e.Row).Row as DataRow;

                // The lookup uses the ccode key set in LoadCustBuyTable.
                if (m_dtTable_Product_Buy.Rows.Find(row["code"]) != null)
                {
                    e.IsValid = false;
                    e.ErrorContent = "이미 입력된 거래처입니다.";
                    MsgBox.ShowInformation(e.ErrorContent.ToString(), "");
                    return;
                }

                rowThis["ccode"] = row["code"];
                rowThis["code1"] = row["code1"];

                // A count of one means the row being filled is the table's only row, so the first
                // supplier becomes main.
                if (m_dtTable_Product_Buy.Rows.Count == 1)
                    rowThis["main_yn"] = 1;

                dataGrid_Cust.View.ActiveEditor.EditValue = row["comp_name"];
                m_bBuyTouch = true;
            }
            else
            {
                // With no customer chosen the edit is dropped, and after Enter the focus stays on
                // this cell.
                dataGrid_Cust.View.HideEditor();
                if (this.dataGrid_Cust.IsEnterKeyPressed)
                    dataGrid_Cust.StayCurrentCell(e);
            }

        }

        private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // The delete runs through the dispatcher, after the button click has been fully
            // processed.
            this.Dispatcher.BeginInvoke(new Action(CellButtonClick), null);            
        }

        /// <summary>
        /// 키배치 처리
        /// </summary>
        private void dataGrid_Cust_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            // Only Enter-driven moves after loading are adjusted: landing on a column that
            // IsTabStopColumn rejects moves on to the next cell.
            if (this.IsLoaded == false)
                return;

            if (Keyboard.IsKeyDown(Key.Return) == false && this.dataGrid_Cust.IsEnterKeyPressed == false)
                return;

            if (IsTabStopColumn(e.NewColumn.FieldName) == false)
            {
                dataGrid_Cust.View.MoveNextCell();
            }
        }

        private void chkKeepData_Click(object sender, RoutedEventArgs e)
        {
            // Like chkContinueSave below, the choice is stored in the form config as soon as it is
            // clicked.
            m_cfgForm.SetValue("chkKeepData", this.chkKeepData.IsChecked.ToString());

        }

        private void chkContinueSave_Click(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("chkContinueSave", this.chkContinueSave.IsChecked.ToString());
        }

        private void btnProductEditLog_Click(object sender, RoutedEventArgs e)
        {
            // 메인 화면(창) 가져옴
            MainWindow mainWin = (MainWindow)((App)Application.Current).MainWindow;

            // The log report opens as a child of the main window and receives this product's code
            // and name from Rows[0]; this window then closes.
            ProductEditLogReportUC mdiChildUC = (ProductEditLogReportUC)mainWin.MdiChildShow(new ProductEditLogReportUC());

            mdiChildUC.SetResult(int.Parse(m_dtTable.Rows[0]["code"].ToString()), m_dtTable.Rows[0]["name"].ToString());

            //창 닫기
            this.Close();

        }
        #endregion

        /// <summary>
        /// Runs the save in order: focus commit, automatic code1, AssignData, IsValid, then insert
        /// in new and copy mode or update in edit mode. On success the caller's handler receives
        /// Code, already updated by DbInsert, and the mode; the window then either resets for
        /// another entry or closes with DialogResult true.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!btnSave.IsFocused)
            {
                btnSave.Focus();    //포커스를 이동하여 현재 편집값을 커밋시킴
            }

            //코드1 자동입력
            GetNextCode1();

            // GetNextCode1 runs first, so a generated code1 is already in txtCode1 when AssignData
            // copies it into the row.
            if (!AssignData())
            {
                return;
            }
            if (!IsValid())
            {
                return;
            }

            bool bResult = false;
            this.Cursor = System.Windows.Input.Cursors.Wait;

            switch (m_saveMode)
            {
                case SaveMode.ADDNEW:
                    bResult = DbInsert();
                    break;
                case SaveMode.EDIT:
                    bResult = DbUpdate();
                    break;
                case SaveMode.COPY:
                    bResult = DbInsert();
                    break;
            }
            // A false result from either insert or update ends here with the window still open and
            // the same message for both cases.
            if (!bResult)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                MessageBox.Show("수정된 내용이 없거나, 자료저장을 실패하였습니다.");
                return;
            }

            //자료가 저장되었음을 콜러함수에 알린다
            if (null != this.CallerHandler)
                CallerHandler(this.Code, this.m_saveMode);

            this.Cursor = System.Windows.Input.Cursors.Arrow;

            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);

            //연속등록용이라면..
            if ((chkContinueSave.IsChecked == true) && ((m_saveMode == SaveMode.ADDNEW) || (m_saveMode == SaveMode.COPY)))
            {
                // Continuous entry needs the box checked, new or copy mode, and IsShowContinue;
                // otherwise DialogResult true closes the window.
                if (IsShowContinue)
                {
                    ContinueAddNew();
                    return;
                }
            }
            DialogResult = true;
        }

        /// <summary>
        /// 자료 신규삽입시 연속저장을 담당한다.
        /// </summary>
        private void ContinueAddNew()
        {
            // Prepares the window for another new product without closing it. Code goes back to
            // "-1", so LoadCustBuyTable and later saves start without a stored product. With keep
            // data checked, the row keeps its values except code, code1, code2 and the report
            // code, and the supplier list stays as it was; otherwise a fresh row with the new-mode
            // defaults replaces it.
            Code = "-1".ToString();

            if (chkKeepData.IsChecked == false)
            {
                // Nulling the field first skips the Dispose in LoadCustBuyTable, and with Code
                // "-1" only the placeholder row is loaded.
                m_dtTable_Product_Buy = null;
                LoadCustBuyTable();
            }
            if (chkKeepData.IsChecked == true)
            {
                // code goes to DBNull, the same value AssignData stores for an empty code.
                m_dtTable.Rows[0]["code"] = System.DBNull.Value;
                m_dtTable.Rows[0]["code1"] = "";
                m_dtTable.Rows[0]["code2"] = "";
                m_dtTable.Rows[0]["molit_work_id_code"] = System.DBNull.Value;
                txtCode1.Text = "";
                txtCode2.Text = "";
                m_dtTable.Rows[0]["name"] = string.Empty;
                // The name is accepted as empty and the current text assigned after that, so the
                // kept name counts as a change against the accepted row.
                m_dtTable.Rows[0].AcceptChanges();
                m_dtTable.Rows[0]["name"] = txtName.Text;
            }
            else
            {
                m_dtTable.Rows.Clear();
                m_dbObject.GetNewRow(m_dtTable);

                m_dtTable.Rows[0]["ocode"] = GVar.LoginUser.OfficeCode;
                if (Cate_code != -1)
                {
                    m_dtTable.Rows[0]["prod_cate_code"] = Cate_code;
                }
                else
                {
                    // Unlike the first load, the category falls back to the one currently selected
                    // instead of SearchLimit1Category.
                    m_dtTable.Rows[0]["prod_cate_code"] = cmbProd_cate_code.SelectedValue;
                }
                m_dtTable.Rows[0]["prod_cate_code2"] = cmbProdCateGroup1.SelectedValue;
                m_dtTable.Rows[0]["prod_cate_code3"] = cmbProdCateGroup2.SelectedValue;
                m_dtTable.Rows[0]["maker_code"] = cmbMaker.SelectedValue;
                m_dtTable.Rows[0]["stock_mng_yn"] = true;
                m_dtTable.Rows[0]["tax_yn"] = GMod.GetUserConfig("ProductManageUC", 1).GetValue("부품관리설정_VAT구분", "1") == "3" ? 0 : 1;
                m_dtTable.Rows[0]["molit_work_id_code"] = System.DBNull.Value;

                m_dtTable.Rows[0].AcceptChanges();

                txtName.Text = m_dtTable.Rows[0]["name"].ToString();

                // The new product starts with no supplier change recorded.
                m_bBuyTouch = false;
                if (!RefreshData())
                {
                    Close();
                    return;
                }
            }
            txtName.Focus();

        }

        #region Private Funcs

        /// <summary>
        /// Fills txtCode1 from the table's next code only when automatic code1 is checked and the
        /// box is empty; a typed or loaded code1 is kept.
        /// </summary>
        private void GetNextCode1()
        {
            if (chkCode1Auto.IsChecked.GetValueOrDefault() == true)
            {
                if (txtCode1.Text == string.Empty || txtCode1.Text == "")
                {
                    txtCode1.Text = m_dbObject.GetNewCode();
                }
            }
        }

        /// <summary>
        /// 입력값이 유효한지 확인한다.
        /// </summary>
        /// <returns></returns>
        private bool IsValid(bool bSkipMsg = false)
        {
            // Checks in order: a required code in new mode when it is typed by hand, a selected
            // category, then the table's own IsValidInput on Rows[0]. The first failure returns
            // false; bSkipMsg hides only the table's message.
            if (m_saveMode == SaveMode.ADDNEW)
            {
                if ((txtCode.IsReadOnly == false) && (Modules.ControlsUtil.IsEmptyControl(txtCode, "부품코드", true))) return false;
            }

            if (cmbProd_cate_code.SelectedValue == null)
            {
                MessageBox.Show("부품분류를 선택하여 주십시오!", "확인");
                cmbProd_cate_code.Focus();
                return false;
            }

            if (m_dbObject.IsValidInput(this.m_saveMode, this.m_dtTable.Rows[0]) == false)
            {
                //매입처만 변경된 경우에도 저장 허용
                if (m_dbObject.LastInvalidErrCode == DbObject.TableBase.InvalidErrorType.NOT_MODIFIED)
                {
                    // An unchanged product still passes when the supplier list changed, so the
                    // save can write the suppliers alone.
                    if (m_bBuyTouch)
                        return true;
                }

                if (m_dbObject.LastInvalidErrMessage != string.Empty && bSkipMsg == false)
                {
                    MessageBox.Show(m_dbObject.LastInvalidErrMessage);
                }
                // The field named by the table's last error gets focus when a focusable control
                // maps to it.
                Control control = Modules.ControlsUtil.GetControlByFieldName(m_dbObject.LastInvalidErrField, this);

                if (control != null)
                {
                    if (control.Focusable == true)
                        control.Focus();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// DB INSERT
        /// </summary>
        private bool DbInsert()
        {
            // Stamps the login user as creator and updater, inserts Rows[0], then reads the code
            // back from the row into Code. DbSaveBuy uses that Code as pcode, so the supplier save
            // has to come after the insert; its failure shows its own message and does not change
            // the true result.
            m_dtTable.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_creator_name"] = GVar.LoginUser.UserName;

            m_dtTable.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
            m_dtTable.Rows[0]["data_updater_name"] = GVar.LoginUser.UserName;

            if (!m_dbObject.InsertRow(m_dtTable.Rows[0], true))//등록
            {
                return false;
            }
            Code = this.m_dtTable.Rows[0]["code"].ToString();

            if (m_bBuyTouch)
            {
                DbSaveBuy();
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the product's supplier rows in an empty product_buy table and writes them in
        /// one call: insert in new and copy mode, update in edit mode. Placeholder rows are left
        /// out, pcode is Code unless _boxCode is given, and errors show a message without being
        /// returned. In edit mode an empty list instead deletes the stored supplier rows for this
        /// product and office and logs them.
        /// </summary>
        private void DbSaveBuy(string _boxCode = null)
        {
            string sQuery = string.Empty;
            DataTable dtNewTable = null;

            if (m_dtTable_Product_Buy == null) return;

            // pcode -1 is the value the placeholder uses in new mode; the query serves to get the
            // product_buy column layout for the rows built below.
            sQuery = "select * from product_buy where pcode = -1";
            dtNewTable = GVar.Db.GetDataTable(sQuery);
            if (dtNewTable == null)
            {
                return;
            }

            for (int i = 0; i < m_dtTable_Product_Buy.Rows.Count; i++)	//신규생성
            {
                DataRow row = m_dtTable_Product_Buy.Rows[i];

                if ((int)row["ccode"] != -1)
                {
                    DataRow newRow = m_dbObject_Product_Buy.GetNewRow(dtNewTable);
                    newRow["ocode"] = GVar.LoginUser.OfficeCode;
                    if (_boxCode == null)
                    {
                        newRow["pcode"] = Code;
                    }
                    else
                    {
                        newRow["pcode"] = _boxCode;
                    }
                    newRow["ccode"] = row["ccode"];
                    newRow["main_yn"] = row["main_yn"];
                    newRow["data_creator"] = GVar.LoginUser.UserCode;
                    newRow.AcceptChanges();
                }
            }


            if (dtNewTable.Rows.Count > 0)
            {
                if (m_saveMode == SaveMode.ADDNEW ||
                    m_saveMode == SaveMode.COPY)
                {
                    if (!m_dbObject_Product_Buy.Mutil_Insert(dtNewTable))
                    {
                        MessageBox.Show("주매입처 정보를 등록하는 중 오류가 발생하였습니다!", "확인");
                        return;
                    }
                }
                else
                {
                    if (!m_dbObject_Product_Buy.Mutil_Update(dtNewTable))
                    {
                        MessageBox.Show("주매입처 정보를 등록하는 중 오류가 발생하였습니다!", "확인");
                        return;
                    }
                }
            }
            else
            {
                if (m_saveMode == SaveMode.EDIT)
                {
                    // The rows about to be removed are read first, so the deletion log can record
                    // them after Mutil_Delete; int.Parse needs Code to be numeric, which edit mode
                    // provides.
                    m_dbObject.GetBeforeTable = Fenvonix.DbObject.ProductTable.GetDeleteQueryResult("product_buy", int.Parse(Code), 0, 0);
                    m_dbObject_Product_Buy.Mutil_Delete(int.Parse(Code), GVar.LoginUser.OfficeCode);

                    if (m_dbObject.GetBeforeTable != null && m_dbObject.GetBeforeTable.Rows.Count > 0)
                        m_dbObject.WriteDeletedLog(m_dbObject.GetBeforeTable, "product_buy");
                }
            }
        }

        /// <summary>
        /// DB UPDATE
        /// </summary>
        private bool DbUpdate()
        {
            // Stamps the login user as updater and updates Rows[0], then saves the suppliers
            // through DbSaveBuy when m_bBuyTouch is set.
            bool bResult = false;

            DataRow dr = m_dtTable.Rows[0];

            dr["data_updater"] = GVar.LoginUser.UserCode;
            dr["data_updater_name"] = GVar.LoginUser.UserName;

            bResult = m_dbObject.UpdateRow(m_dtTable.Rows[0], true);

            // 기초재고가 입력되지 않았다면 UpdateRowStockBegin필요
            if (GVar.ConfigDB.LastClosingDate.ToString("yyyyMMdd") == "19000101" && this.txtBuyprice.Text.ToString() != "0")
            {
                // This runs when the formatted last closing date equals the fixed value checked
                // above and the buy price text is not "0". Its result replaces the one from
                // UpdateRow; for example, UpdateRow false and UpdateRowStockBegin true returns
                // true.
                bResult = m_dbObject.UpdateRowStockBegin(m_dtTable.Rows[0], true);
            }
            if (m_bBuyTouch)
            {
                DbSaveBuy();
            }
            return bResult;
        }
        #endregion


    }
}
