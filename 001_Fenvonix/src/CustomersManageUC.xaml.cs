/*
 * Runs the WPF MDI child screen that lists, filters and edits customers or suppliers for one
 * BizMode. DataQuery builds SQL from the filter controls on top of GetSelectSql, loads the result
 * into m_dtTable and binds it to dataGrid1. It then fills the last deal date and last payment date
 * columns with extra grouped queries. Add, edit, delete and copy write through CustomersTable and
 * then refresh single rows, drop rows or re-run the query, and RefreshDataCount re-counts the
 * totals. The event order matters: Loaded runs InitControls to fill the combos and search fields.
 * ContentRendered then checks the view permission and calls BizModChange, which swaps in the grid
 * layout stored for the mode and fires the first query.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Linq;

using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;

namespace Fenvonix
{
    public partial class CustomersManageUC : MdiChildCommon
    {
        /// <summary>
        /// Table object built for the current mode; it supplies TableName and KeyField for SQL and
        /// lookups, and it performs the insert, update, delete and validation calls used by delete,
        /// copy and import.
        /// </summary>
        private Fenvonix.DbObject.CustomersTable m_dbObject;
        /// <summary>
        /// Rows that DataImport walks through; DataImport reads its row count without a null check,
        /// so it must be assigned before DataImport runs, and both passes write derived values back
        /// into these same rows.
        /// </summary>
        private DataTable m_dtImport;   // 가져오기 하려는 데이터 Table
        /// <summary>
        /// Grid data source, replaced on every DataQuery; its primary key on "code" lets Rows.Find
        /// and GVar.Db.DataRowOverwrite locate rows by customer code.
        /// </summary>
        private DataTable m_dtTable;

        /// <summary>
        /// Per-user settings for this screen, keyed by class name plus mode; its ID is also the
        /// prefix for the grid and search-setup settings, and it holds the remembered filter and
        /// sort choices.
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// One grid-layout store per mode, indexed by (int)BizMode; BUY, SALE and BOTH must cast to
        /// 0, 1 and 2 or the indexing in the constructor, BizModChange and Closing throws.
        /// </summary>
        private IConfigManager[] m_cfgGrids = new IConfigManager[3];

        /// <summary>
        /// Values equal the item positions of cmbOrderBY set in InitSpread, and DataQuery compares
        /// SelectedIndex against them to choose the ORDER BY clause.
        /// </summary>
        private enum OrderMode { CODE = 0, NAME = 1, CODE2 = 2 }

        /// <summary>
        /// Holds the searchable columns registered in InitControls and turns the text in txtFind
        /// into a WHERE fragment through GetSQL; it is closed explicitly in Closing.
        /// </summary>
        private FindSetupWindow m_FindSetupWindow;

        /// <summary>
        /// Current mode; it selects the grid layout slot, the biztype filter, the cur_bal
        /// expression and which balance columns are shown, and only BizModChange changes it after
        /// construction.
        /// </summary>
        private BizMode m_bizMode;

        /// <summary>
        /// Error rows collected during an image upload; it is set to null at the start of each
        /// upload and then recreated empty by GetErrEmptyTable.
        /// </summary>
        private DataTable m_dtTable_Err;    // Err 데이터 담는곳

        /// <summary>
        /// Reloaded from settings at every DataQuery and passed to the search window's GetSQL.
        /// </summary>
        private bool m_isIgnoreSpace;

        /// <summary>
        /// Noun used inside messages and progress titles; it is set only for BUY and SALE, so for
        /// other modes it stays null and string concatenation inserts nothing.
        /// </summary>
        private string _titleName;

        /// <summary>
        /// The mode passed in decides the table object, the settings keys and the titles;
        /// InitializeComponent must run first because the switch below uses controls defined in
        /// XAML.
        /// </summary>
        public CustomersManageUC(BizMode _bizMode)
        {
            this.InitializeComponent();
            // The table object keeps the mode given here even after BizModChange switches
            // m_bizMode.
            this.m_dbObject = new CustomersTable(GVar.Db, _bizMode);

            this.m_bizMode = _bizMode;
            // For example, in SALE mode the form settings are keyed as the class name followed by
            // "_SALE".
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name + "_" + this.m_bizMode.ToString(), 1);
            this.Name = this.m_bizMode.ToString();

            // All three layouts are loaded up front so that BizModChange can switch between modes
            // without reading the settings again.
            m_cfgGrids[(int)BizMode.BUY] = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_" + BizMode.BUY.ToString());
            m_cfgGrids[(int)BizMode.SALE] = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_" + BizMode.SALE.ToString());
            m_cfgGrids[(int)BizMode.BOTH] = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_" + BizMode.BOTH.ToString());

            // 찾기설정폼 생성
            this.m_FindSetupWindow = new FindSetupWindow(
                GVar.Db.DataBaseKind, GMod.GetUserConfig(this.m_cfgForm.GetID() + "_" + "FindSetup", 1)
                );

            // BUY also hides the begin-point button; SALE keeps it visible.
            switch (this.m_bizMode)
            {
                case BizMode.BUY:
                    this.Title = "매입처 관리";
                    this._titleName = "매입처";
                    this.btnBasePoint.Visibility = System.Windows.Visibility.Collapsed;
                    this.tbCustEditLog.Text = "매입처 수정/삭제 내역";
                    break;
                case BizMode.SALE:
                    this.Title = "고객 관리";
                    this._titleName = "고객";
                    this.tbCustEditLog.Text = "고객 수정/삭제 내역";
                    break;
            }
        }

        #region "=== Form Event ==="

        /// <summary>
        /// InitControls returns false only when LoadedCommon fails, and the screen then closes
        /// before it is rendered.
        /// </summary>
        private void MdiChildCommon_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.InitControls())
            {
                this.Close();
            }
        }

        /// <summary>
        /// The view permission is checked per mode, so an instance for one mode can be refused
        /// while another mode opens.
        /// </summary>
        private void MdiChildCommon_ContentRendered(object sender, EventArgs e)
        {
            // 이벤트 발생 순서가 "Loaded" → "ContentRendered" 이므로
            // "권한 검사" 및 화면 초기화 코드를 이 이벤트에서 처리
            if (!GVar.Auth.CheckAuth(this.GetType().Name, m_bizMode.ToString(), AuthorityType.VIEW_OR_USE, false, true, true))
            {
                // Returning here skips BizModChange, so no query runs for a screen without
                // permission.
                this.Close();
                return;
            }

            // dataGrid1 에 Layout 적용 때문이라도 이곳에서 호출 되어야 한다.
            this.BizModChange(m_bizMode, m_bizMode);

            // Runs after BizModChange has already applied the layout and started the query.
            this.ResetColumnsChoose();
        }

        /// <summary>
        /// Saves the form settings, closes the separately owned search-setup window so it does not
        /// outlive the screen, and stores the grid layout into the slot of the mode that is active
        /// at closing time.
        /// </summary>
        private void MdiChildCommon_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            // Saves the form-level settings that this screen has written into m_cfgForm.
            this.ClosingCommon(this.m_cfgForm);

            // 찾기설정 윈도우를 닫아준다.
            this.m_FindSetupWindow.Close();

            // 그리드 레이아웃 설정을 저장한다.
            this.dataGrid1.MjSaveLayout(m_cfgGrids[(int)this.m_bizMode]);
        }

        #endregion "=== Form Event ==="

        #region "=== User Functions ==="

        /// <summary>
        /// Maps the function keys and Escape to the toolbar buttons through PerformClick, so the
        /// same handler runs as for a mouse click; any modifier key makes the press pass through
        /// unhandled, and Handled is set only when a button was triggered.
        /// </summary>
        private void MdiChildCommon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:    // 등록
                    // With Shift, Ctrl or Alt held the key is left for other handlers; the same
                    // guard repeats for each key below.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnAdd);
                    e.Handled = true;
                    break;

                case Key.F3:    // 수정
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnEdit);
                    e.Handled = true;
                    break;

                case Key.F4:    // 삭제
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnDel);
                    e.Handled = true;
                    break;

                case Key.F5:    // 조회
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnQuery);
                    e.Handled = true;
                    break;

                case Key.F6:    // 복사
                    // Key.F6 처리 X.
                    return;

                case Key.F7:    // 출력
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnPrint);
                    e.Handled = true;
                    break;

                case Key.F8:    // 엑셀
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnExcel);
                    e.Handled = true;
                    break;

                case Key.Escape:    // 닫기
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) return;
                    ControlsUtil.PerformClick(this.btnClose);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Opens the new-record dialog; the list update happens inside DataAdd.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            this.DataAdd();
        }

        /// <summary>
        /// Edits the focused row; Enter and a left double-click in the grid reach this handler as
        /// well.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            this.DataEdit();
        }

        /// <summary>
        /// Opens the bulk-save dialog over the grid's selection; a null or false dialog result both
        /// count as cancel, and only after OK are the selected rows re-read and the selection
        /// cleared.
        /// </summary>
        private void MutilEdit()
        {
            CustomersMultiSaveWindow _saveWindow = new CustomersMultiSaveWindow(this.dataGrid1, m_bizMode)
            {
                Owner = this.Owner,
            };

            // ShowDialog blocks until the dialog closes, so the refresh below sees the values it
            // saved.
            bool? _dialogResult = _saveWindow.ShowDialog();
            if (_dialogResult == null || _dialogResult == false)
            {
                return;
            }

            // The wait cursor covers the per-row queries in RefreshSheetMutilRow.
            this.Cursor = Cursors.Wait;
            this.RefreshSheetMutilRow();
            this.dataGrid1.UnselectAll();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Re-reads every selected row from the database with one query per code and overwrites the
        /// matching row of m_dtTable; a code that the select no longer returns is skipped and left
        /// unchanged.
        /// </summary>
        private void RefreshSheetMutilRow()
        {
            string _code = string.Empty;
            // The selection count becomes the progress bar's maximum; Increase is called once per
            // row that was refreshed.
            double _total = double.Parse(this.dataGrid1.SelectedItems.Count.ToString());

            ProgressDialog _progressWindow = new ProgressDialog();
            _progressWindow.Show(this.Owner, this._titleName + "그리드적용중...", _total);

            foreach (object _selectedItem in this.dataGrid1.SelectedItems)
            {
                _code = ((DataRowView)_selectedItem).Row["code"].ToString();

                // GetSelectSql ends after its FROM and JOIN list, so a WHERE can be appended
                // directly; the code is inserted without quotes, as a numeric key.
                string _sql = string.Format("{0} WHERE a.code = {1}", this.GetSelectSql(), _code);
                DataRow _dr = GVar.Db.GetDataRow(_sql);
                // A null result means the joins or filters no longer return this code, and the row
                // is left as it was.
                if (_dr == null) continue;
                // Same overwrite call that RefreshSheetRow uses for a single edited row.
                GVar.Db.DataRowOverwrite(_dr, this.m_dtTable);

                _progressWindow.Increase();
            }

            _progressWindow.Close();
        }

        /// <summary>
        /// Requires the delete permission and at least one selected row before DataDelete asks for
        /// confirmation.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The delete check is made against the class name only, without the mode.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.DEL, false, true, true)) return;

            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show("삭제할 " + this._titleName + "를 선택하여 주십시오!");
                return;
            }

            // The wait cursor spans the confirmation, the deletes and the grid update in
            // DataDelete.
            this.Cursor = Cursors.Wait;
            this.DataDelete();
            this.Cursor = Cursors.Arrow;

            //삭제하고 나서 그리드에 포커스 가게 하기
            ((UIElement)this.dataGrid1.View).Focus();
        }

        /// <summary>
        /// Permission checks and page setup happen in DataPrint.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            this.DataPrint();
        }

        /// <summary>
        /// Exports dataGrid1 as it is currently shown.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(
                  _dataGrid: this.dataGrid1
            );
        }

        /// <summary>
        /// 고객, 매입처 분류관리 팝업
        /// </summary>
        private void btnCategory_Click(object sender, RoutedEventArgs e)
        {
            // Opens the category manager; only after it closes with true are the three category
            // combos reloaded, and the null selection argument means the previous choice is not
            // restored.
            CustomerCategoryManageWindow cust_cate = new CustomerCategoryManageWindow(0)
            {
                Owner = this.Owner
            };

            if (cust_cate.ShowDialog() == true)
            {
                // Each combo gets its category table's list with a top item labelled by level, the
                // same sources InitControls uses.
                FillComboBoxUtil.Fill(this.cmbCustCateCode
                    , CustomerCategoryTable.GetFillComboBoxData("customer_category")
                    , "분류1", null);

                FillComboBoxUtil.Fill(this.cmbCustCate2Code
                    , CustomerCategoryTable.GetFillComboBoxData("customer_category2")
                    , "분류2", null);

                FillComboBoxUtil.Fill(this.cmbCustCate3Code
                    , CustomerCategoryTable.GetFillComboBoxData("customer_category3")
                    , "분류3", null);
            }
        }

        /// <summary>
        /// All filter changes, Enter in the search box and BizModChange route through this button,
        /// so DataQuery is the single place where the list is reloaded.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.DataQuery();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A selection with no removed items is the first one a combo receives, as when
        /// FillComboBoxUtil.Fill fills it during initialisation, so that case does not start a
        /// query; a later user change re-queries.
        /// </summary>
        private void cmbOffice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns for the first selection only; each later change queries again.
            if (e.RemovedItems.Count == 0) return;
            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// Remembers the first category choice so InitControls can restore it next time, then
        /// re-queries.
        /// </summary>
        private void cmbCustCateCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            // A null selection re-writes the stored value (default "-1") so the last real choice
            // stays in the settings.
            if (this.cmbCustCateCode.SelectedValue != null)
            {
                // 변경값 기억
                this.m_cfgForm.SetValue("거래처관리_분류변경", this.cmbCustCateCode.SelectedValue.ToString());
            }
            else
            {
                // 재적용
                this.m_cfgForm.SetValue("거래처관리_분류변경", this.m_cfgForm.GetValue("거래처관리_분류변경", "-1"));
            }

            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// The second category filter re-queries without saving its choice here.
        /// </summary>
        private void cmbCustCate2Code_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// Same pattern as the first category: the choice is remembered, or the stored value is
        /// rewritten when nothing is selected.
        /// </summary>
        private void cmbCustCate3Code_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            if (this.cmbCustCate3Code.SelectedValue != null)
            {
                // 변경값 기억
                this.m_cfgForm.SetValue("거래처관리_분류3변경", this.cmbCustCate3Code.SelectedValue.ToString());
            }
            else
            {
                // 재적용
                this.m_cfgForm.SetValue("거래처관리_분류3변경", this.m_cfgForm.GetValue("거래처관리_분류3변경", "-1"));
            }

            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// Enter runs the query; when it returns no rows, focus goes back to the search box so the
        /// user can type again, otherwise DataQuery has already focused the grid.
        /// </summary>
        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            ControlsUtil.PerformClick(this.btnQuery);
            e.Handled = true;

            // m_dtTable was replaced by the query that PerformClick just ran.
            if (this.m_dtTable.Rows.Count == 0) this.txtFind.Focus();
        }

        /// <summary>
        /// Opens the search-column chooser anchored under its button; the columns it offers are
        /// those added in InitControls.
        /// </summary>
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            this.m_FindSetupWindow.ShowDialog(this.btnFindSetup, HorizontalAlignment.Center);
        }

        /// <summary>
        /// Stores the hidden-data filter position; DataQuery and RefreshDataCount read it as 0 all,
        /// 1 visible (hidden = 0), 2 hidden (hidden = 1).
        /// </summary>
        private void cmbHideData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            // The setting is stored as the index text, e.g. "2" for hidden records.
            this.m_cfgForm.SetValue("거래처관리_숨김자료조건변경", this.cmbHideData.SelectedIndex.ToString());

            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// 매입/매출처 구분 변경 시 그리드 정보 변경
        /// </summary>
        /// <param name="_bizMode_Old"></param>
        /// <param name="_bizMode_New"></param>
        private void BizModChange(BizMode _bizMode_Old, BizMode _bizMode_New)
        {            
            // Old(old 그리드 레이아웃 정보)
            this.dataGrid1.MjSaveLayout(m_cfgGrids[(int)_bizMode_Old]);

            // Set before the query below, so GetSelectSql and DataQuery already use the new mode.
            this.m_bizMode = _bizMode_New;

            // New(new 그리드 레이아웃 정보)
            if (m_cfgGrids[(int)_bizMode_New].GetValue("dataGrid1", "") == "")
            {
                // The XAML default layout is used for a mode that has never been saved.
                this.dataGrid1.RestoreDefaultLayout();  // Default Layout
            }
            else
            {
                this.dataGrid1.ChangeLayout(m_cfgGrids[(int)_bizMode_New]);
            }

            // 구분 별 고정 컬럼 hidden 처리
            if (_bizMode_New == BizMode.BUY)
            {
                // 매입처 고정된 컬럼 hidden 처리
                this.dataGrid1.SetColumnHidden("sale_dcrate", true);
                // Receivable columns are hidden in BUY mode.
                this.dataGrid1.SetColumnHidden("begin_recvbl", true);
                this.dataGrid1.SetColumnHidden("cur_recvbl", true);
            }
            else
            {
                // 고객 고정된 컬럼 hidden 처리
                this.dataGrid1.SetColumnHidden("sale_dcrate", true);
                // In SALE and BOTH modes, supplier-oriented business, tax contact, bank and CMS
                // columns are hidden.
                this.dataGrid1.SetColumnHidden("ceo_name", true);
                this.dataGrid1.SetColumnHidden("comp_sn", true);
                this.dataGrid1.SetColumnHidden("cur_bal", true);
                this.dataGrid1.SetColumnHidden("begin_arrear", true);
                this.dataGrid1.SetColumnHidden("cur_arrear", true);
                this.dataGrid1.SetColumnHidden("biz_status", true);
                this.dataGrid1.SetColumnHidden("biz_item", true);
                this.dataGrid1.SetColumnHidden("vattype", true);
                this.dataGrid1.SetColumnHidden("tax_charge_name", true);
                this.dataGrid1.SetColumnHidden("tax_charge_email", true);
                this.dataGrid1.SetColumnHidden("tax_charge_hpno", true);
                this.dataGrid1.SetColumnHidden("tax_charge_name2", true);
                this.dataGrid1.SetColumnHidden("tax_charge_email2", true);
                this.dataGrid1.SetColumnHidden("tax_charge_hpno2", true);
                this.dataGrid1.SetColumnHidden("cust_bankname", true);
                this.dataGrid1.SetColumnHidden("cust_bankbook", true);
                this.dataGrid1.SetColumnHidden("cust_accountholder", true);
                this.dataGrid1.SetColumnHidden("cust_bank_remarks", true);
                this.dataGrid1.SetColumnHidden("cms_bankname", true);
                this.dataGrid1.SetColumnHidden("cms_acntnumber", true);
                this.dataGrid1.SetColumnHidden("cms_accountholder", true);
                this.dataGrid1.SetColumnHidden("cms_bank_remarks", true);
                this.dataGrid1.SetColumnHidden("sub_comp_sn", true);
                this.dataGrid1.SetColumnHidden("taxptype", true);
                this.dataGrid1.SetColumnHidden("tradestop_yn", true);
                this.dataGrid1.SetColumnHidden("cms_accountholder", true);
                this.dataGrid1.SetColumnHidden("cms_accountholder", true);
                this.dataGrid1.SetColumnHidden("opendate", true);
            }

            // The panel background is set from the mode, via
            // ControlsUtil.SetDocumentPanelBackground.
            ControlsUtil.SetDocumentPanelBackground(this.backPanel, _bizMode_New, true);

            // 조회
            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// Switches to BUY, then hides the balance columns, the sale-side opening account columns
        /// and, when the CMS addon is off, the CMS columns; the radio states are stored in the
        /// settings afterwards.
        /// </summary>
        private void rdoBuy_Click(object sender, RoutedEventArgs e)
        {
            // 매입폼으로 전환
            this.BizModChange(this.m_bizMode, BizMode.BUY);

            // 매입처 인경우 매입폼에서만 보이는 컬럼 세팅
            this.ResetColumnsChoose();

            // These hides run after BizModChange has already started its query; DataQuery only
            // checks the visibility of the last-date columns.
            this.dataGrid1.SetColumnHidden("cur_bal", true);
            this.dataGrid1.SetColumnHidden("cur_recvbl", true);
            this.dataGrid1.SetColumnHidden("begin_recvbl", true);

            // 기초잔액탭(#4)에서만 있는 컬럼
            this.dataGrid1.SetColumnHidden("acnt_code_sale", true);
            this.dataGrid1.SetColumnHidden("account_name_sale", true);
            this.dataGrid1.SetColumnHidden("acnt_code_dc_sale", true);
            this.dataGrid1.SetColumnHidden("account_name_dc_sale", true);

            // CMS-Link 미사용 시 CMS관련 컬럼 hide
            if (!GVar.ConfigDB.AddonCMSLink)
            {
                this.dataGrid1.SetColumnHidden("cms_bankname", true);
                this.dataGrid1.SetColumnHidden("cms_acntnumber", true);
                this.dataGrid1.SetColumnHidden("cms_accountholder", true);
                this.dataGrid1.SetColumnHidden("cms_bank_remarks", true);
            }

            // Stored as "True"/"False" text so that the active radio button can be read back from
            // the settings.
            this.m_cfgForm.SetValue("rdoBuy", "True");
            this.m_cfgForm.SetValue("rdoSale", "False");
            this.m_cfgForm.SetValue("rdoBoth", "False");
        }

        /// <summary>
        /// Mirror of rdoBuy_Click for SALE: arrear balances and the buy-side opening account
        /// columns are hidden instead; this handler does not write the radio states to the
        /// settings.
        /// </summary>
        private void rdoSale_Click(object sender, RoutedEventArgs e)
        {
            this.BizModChange(this.m_bizMode, BizMode.SALE);

            // 고객 인경우 매출폼에서만 보이는 컬럼 세팅
            this.ResetColumnsChoose();

            this.dataGrid1.SetColumnHidden("cur_bal", true);
            this.dataGrid1.SetColumnHidden("cur_arrear", true);
            this.dataGrid1.SetColumnHidden("begin_arrear", true);

            // 기초잔액탭(#4)에서만 있는 컬럼
            this.dataGrid1.SetColumnHidden("acnt_code_buy", true);
            this.dataGrid1.SetColumnHidden("account_name_buy", true);
            this.dataGrid1.SetColumnHidden("acnt_code_dc_buy", true);
            this.dataGrid1.SetColumnHidden("account_name_dc_buy", true);

            // CMS-Link 미사용 시 CMS관련 컬럼 hide
            if (!GVar.ConfigDB.AddonCMSLink)
            {
                this.dataGrid1.SetColumnHidden("cms_bankname", true);
                this.dataGrid1.SetColumnHidden("cms_acntnumber", true);
                this.dataGrid1.SetColumnHidden("cms_accountholder", true);
                this.dataGrid1.SetColumnHidden("cms_bank_remarks", true);
            }

        }

        private void ResetColumnsChoose()
        {
        }

        #endregion "=== User Functions ==="

        #region "=== DataGrid Event ==="

        /// <summary>
        /// Only the left button opens the edit dialog, so a right double-click does nothing.
        /// </summary>
        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            ControlsUtil.PerformClick(this.btnEdit);
        }

        /// <summary>
        /// Enter opens the focused row for editing; Handled stops the grid from also moving to the
        /// next row.
        /// </summary>
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 엔터 키 입력 시 상세보기
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(this.btnEdit);
                e.Handled = true;
            }
        }

        #endregion "=== DataGrid Event ==="

        #region "=== Business Functions ==="        

        /// <summary>
        /// Remembers the sort position as its index text; InitSpread reads it back with int.Parse,
        /// so the stored value must stay numeric.
        /// </summary>
        private void cmbOrderBY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;
            this.m_cfgForm.SetValue("거래처관리_정렬구분", this.cmbOrderBY.SelectedIndex.ToString());
            ControlsUtil.PerformClick(this.btnQuery);
        }

        /// <summary>
        /// Prepares the combos, search fields and grid in a fixed order; it returns false only when
        /// LoadedCommon fails, and the Loaded handler then closes the screen.
        /// </summary>
        private bool InitControls()
        {
            if (!this.LoadedCommon(m_cfgForm))
            {
                return false;
            }

            //거래처 이미지 웹 공유 사용 시 이미지 갱신 버튼 표시
            if(bool.Parse(GVar.ConfigDB.GetValue("거래처이미지웹공유", "False")))
            {
                this.btnFtpImgUpload.Visibility = Visibility.Visible;
            }

            // --------------------
            // 기본값 - 사무실 콤보박스
            // --------------------
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                FillComboBoxUtil.Fill(this.cmbOffice, OfficesTable.GetFillComboBoxData(false, 1)
                    , FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }
            else
            {
                FillComboBoxUtil.Fill(this.cmbOffice, OfficesTable.GetFillComboBoxData(false, 0)
                    , FillComboBoxUtil.TopItemType.ALL, GVar.LoginUser.OfficeCode);
            }

            // Non-admin users stay fixed to their own office, so every query and count for them
            // includes the office filter.
            if (!GVar.LoginUser.IsAdmin)
            {
                this.cmbOffice.IsEnabled = false;
            }

            //고객분류 콤보박스
            FillComboBoxUtil.Fill(this.cmbCustCateCode
                , CustomerCategoryTable.GetFillComboBoxData("customer_category")
                , "분류1"
                , this.m_cfgForm.GetValue("거래처관리_분류변경", "-1")
                );

            //고객2분류 콤보박스
            FillComboBoxUtil.Fill(this.cmbCustCate2Code
                , CustomerCategoryTable.GetFillComboBoxData("customer_category2")
                , "분류2"
                , this.m_cfgForm.GetValue("거래처관리_분류2변경", "-1")
                );

            //고객3분류 콤보박스
            FillComboBoxUtil.Fill(this.cmbCustCate3Code
                , CustomerCategoryTable.GetFillComboBoxData("customer_category3")
                , "분류3"
                , this.m_cfgForm.GetValue("거래처관리_분류3변경", "-1")
                );

            // ----------
            // 찾기설정값 Setup
            // ----------
            this.m_FindSetupWindow.AddA("a.code1", "코드", FindSetupWindow.OperatorType.Contain, true);
            // Field names carry the table aliases of the search query; "cc." columns come from the
            // contact subquery that GetSelectSql joins only when txtFind is non-empty, and
            // DataQuery calls GetSQL only in that same case.
            this.m_FindSetupWindow.AddA("a.code2", "관리코드", FindSetupWindow.OperatorType.Contain, true);
            this.m_FindSetupWindow.AddA("a.comp_name", "상호", FindSetupWindow.OperatorType.Auto, true);
            this.m_FindSetupWindow.AddA("a.comp_alias", "약칭", FindSetupWindow.OperatorType.Auto, true);
            this.m_FindSetupWindow.AddA("a.ceo_name", "대표자명", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("e.name", "주담당자", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("f.name", "부담당자", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.telno", "전화번호", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.hpno", "휴대전화", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.faxno", "팩스번호", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.comp_sn", "사업자번호", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.addr_m", "주소", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.addr_d", "번지", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.memo", "메모", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.cust_accountholder", "예금주", FindSetupWindow.OperatorType.Auto);
            // The CMS code field is offered only when the CMS addon is on, matching the CMS
            // columns that GetSelectSql adds.
            if (GVar.ConfigDB.AddonCMSLink)
            {
                this.m_FindSetupWindow.AddA("a.cms_acntnumber", "CMS코드", FindSetupWindow.OperatorType.Auto);
            }
            // Staff phone numbers are matched through the contact subquery, so a customer is found
            // by any of its contacts' numbers.
            this.m_FindSetupWindow.AddA("cc.telno", "직원 전화번호", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("cc.hpno", "직원 휴대전화번호", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.login_id", "e수발주ID", FindSetupWindow.OperatorType.Auto);
            this.m_FindSetupWindow.AddA("a.quickorder_id", "발주퀵ID", FindSetupWindow.OperatorType.Auto);
            // ----------

            //최근 찾기설정 정보 불러옴
            this.m_FindSetupWindow.LoadRecentSetting();
            // The last-used column choice is loaded only after all fields are registered, so it
            // can apply to them; Owner makes the popup belong to the main window.
            this.m_FindSetupWindow.Owner = this.Owner;

            //기간,건수선택 박스 설정
            this.searchLimitBox.Setting(m_cfgForm);

            //그리드 초기화 작업 진행
            this.InitSpread();

            // -------------
            // 계산서 발행구분 Setup
            // -------------
            List<KeyValuePair<sbyte, string>> field_hide = new List<KeyValuePair<sbyte, string>>();
            // Values 0 to 5 are the stored taxptype codes shown in the grid's combo column.
            field_hide.Add(new KeyValuePair<sbyte, string>(0, "미지정"));
            field_hide.Add(new KeyValuePair<sbyte, string>(1, "종이발행"));
            field_hide.Add(new KeyValuePair<sbyte, string>(2, "이메일발행"));
            field_hide.Add(new KeyValuePair<sbyte, string>(3, "국세청전송"));
            field_hide.Add(new KeyValuePair<sbyte, string>(4, "계산서미발행"));
            field_hide.Add(new KeyValuePair<sbyte, string>(5, "역발행"));
            this.cmbTaxptype.ItemsSource = field_hide;
            // -------------

            // -------------
            // Setup cmbCharge
            // -------------
            List<KeyValuePair<int, string>> field = new List<KeyValuePair<int, string>>();
            // Position 0 filters on charge_code and position 1 on charge_code2 in DataQuery.
            field.Add(new KeyValuePair<int, string>(0, "담당자:"));
            field.Add(new KeyValuePair<int, string>(1, "부담당자:"));
            this.cmbCharge.ItemsSource = field;
            this.cmbCharge.SelectedIndex = 0;
            // -------------

            //사무실간 거래처 금액조정 사용 및 관리자 일경우 버튼 표출 상태로 변경
            if (GVar.ConfigDB.AddonOfficeCustomerBalanceManage && GVar.LoginUser.IsAdmin)
            {
                this.btnOfficeXCustomerMoveBalanceManage.Visibility = Visibility.Visible;
            }


            return true;
        }

        /// <summary>
        /// Styles the grid, sets up its combo columns, number and percent formats, and the sort
        /// combo, and renames the name headers per mode; it runs once from InitControls, before any
        /// query.
        /// </summary>
        private void InitSpread()
        {
            //그리드에 스타일을 적용
            this.dataGrid1.SetMjStyle(
                  this.m_cfgGrids[1]
                , this
                , MjDataGrid.MjDataGridStyle.FOR_ADMIN_GRID_RF            //모든 컬럼에 대해 선택 가능, 자료 편집
                , MjDataGrid.CustomSummaryType.SUM_CURRENCY_FIELD
                , true
                , null
                , false
                , true
            );

            //구분 콤보박스
            List<KeyValuePair<sbyte, string>> field = new List<KeyValuePair<sbyte, string>>();
            // Codes 0 and 1 match the biztype values DataQuery filters on for BUY and SALE.
            field.Add(new KeyValuePair<sbyte, string>(0, "매입처"));
            field.Add(new KeyValuePair<sbyte, string>(1, "고객"));
            this.cmb_biztype.ItemsSource = field;

            // -------------
            // 미지급금, 미수금, 잔액, (기초)미지급금, (기초)미수금
            // -------------
            this.dataGrid1.SetColumnTypeNumber("cur_arrear", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);  // 미지급금
            this.dataGrid1.SetColumnTypeNumber("cur_recvbl", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);  // 미수금
            this.dataGrid1.SetColumnTypeNumber("cur_bal", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);  // 잔액
            this.dataGrid1.SetColumnTypeNumber("begin_arrear", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);  // 기초미지급금
            this.dataGrid1.SetColumnTypeNumber("begin_recvbl", GVar.ConfigDB.OptAmtDecNum, false, false, true, false);  // 기초미수금
            // -------------

            // ComboBox ItemsSource 설정
            List<KeyValuePair<int, string>> field_order = new List<KeyValuePair<int, string>>();
            field_order.Add(new KeyValuePair<int, string>(0, "코드순"));
            field_order.Add(new KeyValuePair<int, string>(1, "이름순"));
            field_order.Add(new KeyValuePair<int, string>(2, "관리코드순"));
            this.cmbOrderBY.ItemsSource = field_order;
            // Selected Index Value
            int _index = (int)OrderMode.NAME;    // (0 코드순), (1 이름순), (2 관리순)
            // With nothing stored, the default "1" selects name order; a non-numeric stored value
            // makes int.Parse throw.
            this.cmbOrderBY.SelectedIndex = int.Parse(this.m_cfgForm.GetValue("거래처관리_정렬구분", _index.ToString()));

            // GridControl 담당자 콤보박스
            this.cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            this.cmbColDataUpdator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            //할인율처리
            this.dataGrid1.SetColumnTypePercent("sale_dcrate", 2, true);

            // -------------
            // 미수금 인쇄 설정
            // -------------
            List<KeyValuePair<sbyte, string>> field_saleDeposit = new List<KeyValuePair<sbyte, string>>();
            // Three receivable printing choices, stored as codes 0 to 2.
            field_saleDeposit.Add(new KeyValuePair<sbyte, string>(0, "기본설정"));
            field_saleDeposit.Add(new KeyValuePair<sbyte, string>(1, "항상인쇄"));
            field_saleDeposit.Add(new KeyValuePair<sbyte, string>(2, "항상공란"));
            this.cmbPrint_recvbl.ItemsSource = field_saleDeposit;
            // -------------

            switch (this.m_bizMode)
            {
                case BizMode.BUY:
                    this.dataGrid1.Columns["comp_name"].Header = "상호명";
                    this.dataGrid1.Columns["comp_alias"].Header = "약칭";
                    break;
                case BizMode.SALE:
                    this.dataGrid1.Columns["comp_name"].Header = "고객명";
                    this.dataGrid1.Columns["comp_alias"].Header = "별칭";
                    break;
            }
        }

        /// <summary>
        /// 조회버튼
        /// </summary>
        private void DataQuery()
        {
            // Re-read on every query, so a change made in the options window applies to the next
            // search.
            this.m_isIgnoreSpace = bool.Parse(this.m_cfgForm.GetValue("거래처관리_검색시공백무시", "False"));
            string _sql = this.GetSelectSql();
            string _strWhere = string.Empty;
            switch(this.m_bizMode)
            {
                case BizMode.BUY:
                    // The mode maps to biztype 0, 1 or 2; every later condition starts with AND,
                    // so this WHERE must come first.
                    _strWhere += string.Format(" WHERE a.biztype = {0} ", 0);
                    break;
                case BizMode.SALE:
                    _strWhere += string.Format(" WHERE a.biztype = {0} ", 1);
                    break;
                case BizMode.BOTH:
                    _strWhere += string.Format(" WHERE a.biztype = {0} ", 2);
                    break;

            }

            if(this.cmbOffice.SelectedIndex > 0)
            {
                // Records shared across offices (custshare) are listed in every office.
                _strWhere += string.Format(" AND (a.ocode = {0} OR a.custshare = true)", this.cmbOffice.SelectedValue);
            }

            if(this.cmbCustCateCode.SelectedIndex > 0)
            {
                _strWhere += string.Format(" AND a.cust_cate_code = {0}", this.cmbCustCateCode.SelectedValue);
            }

            if (this.cmbCustCate2Code.SelectedIndex > 0)
            {
                _strWhere += string.Format(" AND a.cust_cate2_code = {0}", this.cmbCustCate2Code.SelectedValue);
            }

            if (this.cmbCustCate3Code.SelectedIndex > 0)
            {
                _strWhere += string.Format(" AND a.cust_cate3_code = {0}", this.cmbCustCate3Code.SelectedValue);
            }

            // A search condition is added only for non-empty text with at least one search column
            // chosen; GetSelectSql adds the contact join under the same non-empty condition.
            if (this.txtFind.Text != string.Empty && this.m_FindSetupWindow.SelCount() > 0)
            {
                _strWhere += string.Format(" AND ({0})", this.m_FindSetupWindow.GetSQL(this.txtFind.Text,
                    this.m_isIgnoreSpace, GVar.ConfigDB.OptSearchSpaceCut));
            }

            if(this.cmbHideData.SelectedIndex > 0)
            {
                // Filter position 1 gives hidden = 0 and position 2 gives hidden = 1.
                _strWhere += string.Format(" AND a.hidden = {0}", this.cmbHideData.SelectedIndex - 1);
            }

            switch (this.cmbCharge.SelectedIndex)
            {
                // An empty employee code means no charge filter; otherwise the code is appended
                // without quotes, as a numeric key.
                case 0:
                    if (fbEmployees.Code != string.Empty)
                    {
                        _strWhere += " AND a.charge_code = " + this.fbEmployees.Code;
                    }
                    break;
                case 1:
                    if (fbEmployees.Code != string.Empty)
                    {
                        _strWhere += " AND a.charge_code2 = " + this.fbEmployees.Code;
                    }
                    break;
            }

            _sql += _strWhere;
            // The sort keys end in a unique or near-unique column, so rows with equal names keep a
            // stable order.
            if (this.cmbOrderBY.SelectedIndex == (int)OrderMode.CODE)
            {
                _sql += " ORDER BY a.code1, a.comp_alias, a.comp_name ";
            }
            else if (this.cmbOrderBY.SelectedIndex == (int)OrderMode.NAME)
            {
                _sql += " ORDER BY a.comp_alias, a.comp_name, a.code ";
            }
            else if (this.cmbOrderBY.SelectedIndex == (int)OrderMode.CODE2)
            {
                _sql += " ORDER BY a.code2 , a.code1, a.comp_alias, a.comp_name ";
            }
            //조회기간제한 설정한 숫자만큼만 조회결과 표출 처리
            if (searchLimitBox.IsChecked)
            {
                // MakeSqlLimit wraps the finished SQL, so it must run after ORDER BY is appended.
                _sql = GVar.Db.MakeSqlLimit(_sql, this.searchLimitBox.GetIntValue());
            }

            // 기존 테이블 해제
            if (this.m_dtTable != null) this.m_dtTable.Dispose();

            // The new table becomes the grid source further down, so the old one is disposed
            // first.
            this.m_dtTable = GVar.Db.GetDataTable(_sql, true, false);
            // The key on "code" is what Rows.Find in the date loops and the row refresh methods
            // rely on.
            GVar.Db.CreateTablePrimaryKey(this.m_dtTable, new string[] { "code" });

            // --------------------------
            // 판매마지막(마지막거래일), 수금마지막(최종수수일)
            // --------------------------
            string _ccode = "";
            // Builds an IN list of all loaded codes; for codes 5 and 9 the loop yields "ccode IN
            // (5, 9, " and the trim below gives " ccode IN (5, 9)". With no rows it stays empty
            // and both date lookups are skipped.
            foreach (DataRow _drow in m_dtTable.Rows)
            {
                if (string.IsNullOrEmpty(_ccode)) _ccode = "ccode IN (";
                _ccode += string.Format("{0}, ", _drow["code"]);
            }
            if (!string.IsNullOrEmpty(_ccode))
            {
                _ccode = " " + _ccode.Substring(0, _ccode.Length - 2) + ")";
                _sql = "";

                // 마지막 거래일
                if (dataGrid1.Columns["last_dealdate"].Visible)
                {
                    // In BOTH mode the sale and purchase maxima are joined with UNION ALL inside a
                    // derived table, and the outer GROUP BY takes the later of the two dates per
                    // customer.
                    if (m_bizMode == BizMode.BOTH)
                    {
                        _sql += "SELECT a.ccode, MAX(a.dealdate) AS dealdate from(";
                    }

                    if (m_bizMode == BizMode.SALE || m_bizMode == BizMode.BOTH)
                    {
                        // 매출 
                        _sql += "SELECT s.ccode AS ccode, MAX(s.dealdate) AS dealdate";
                        _sql += string.Format(" FROM {0} AS s", "sale_m");
                        _sql += " WHERE";
                        _sql += _ccode;
                        // The IN list ends with ")", so "GROUP BY" can follow it without a space.
                        _sql += "GROUP BY s.ccode";
                    }

                    if (m_bizMode == BizMode.BOTH)
                    {
                        _sql += " UNION ALL ";
                    }

                    if (m_bizMode == BizMode.BUY || m_bizMode == BizMode.BOTH)
                    {
                        // 매입 
                        _sql += "SELECT s.ccode AS ccode, MAX(s.dealdate) AS dealdate";
                        _sql += string.Format(" FROM {0} AS s", "buy_m");
                        _sql += " WHERE";
                        _sql += _ccode;
                        _sql += "GROUP BY s.ccode";
                    }

                    if (m_bizMode == BizMode.BOTH)
                    {
                        _sql += ")AS a GROUP BY a.ccode";
                    }

                    DataTable _dt = GVar.Db.GetDataTable(_sql, true, false);
                    if (_dt != null)
                    {
                        GVar.Db.CreateTablePrimaryKey(_dt, new string[] { "ccode" });
                        // The key is set again on m_dtTable before the lookup loop.
                        GVar.Db.CreateTablePrimaryKey(this.m_dtTable, new string[] { "code" });

                        // 찾은 것에 대해서만
                        for (int _i2 = 0; _i2 < _dt.Rows.Count; _i2++)
                        {
                            // Rows.Find is called with the key as a string, and the date is
                            // written back as yyyy-MM-dd text into the placeholder column from
                            // GetSelectSql.
                            DataRow _drow = this.m_dtTable.Rows.Find(_dt.Rows[_i2]["ccode"].ToString());

                            _drow["last_dealdate"] = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(_dt.Rows[_i2]["dealdate"].ToString()));
                        }
                    }
                }

                // 최종입금일
                if (dataGrid1.Columns["last_dealdate2"].Visible)
                {
                    _sql = "";
                    if (m_bizMode == BizMode.BOTH)
                    {
                        // 수금 / 지급
                        _sql += "SELECT a.ccode, MAX(a.dealdate) AS dealdate from(";
                    }

                    if (m_bizMode == BizMode.SALE || m_bizMode == BizMode.BOTH)
                    {
                        // 수금
                        _sql += "SELECT s.ccode AS ccode, MAX(s.dealdate) AS dealdate";
                        _sql += string.Format(" FROM {0} AS s", "receive");
                        _sql += " WHERE";
                        _sql += _ccode;
                        // Zero-total records are excluded, so they never become the latest payment
                        // date.
                        _sql += " AND s.total <> 0 ";
                        _sql += "GROUP BY s.ccode";
                    }

                    if (m_bizMode == BizMode.BOTH)
                    {
                        _sql += " UNION ALL ";
                    }

                    if (m_bizMode == BizMode.BUY || m_bizMode == BizMode.BOTH)
                    {
                        // 지급
                        _sql += " SELECT s.ccode AS ccode, MAX(s.dealdate) AS dealdate";
                        _sql += string.Format(" FROM {0} AS s", "payment");
                        _sql += " WHERE";
                        _sql += _ccode;
                        _sql += " AND s.total <> 0 ";
                        _sql += "GROUP BY s.ccode";
                    }

                    if (m_bizMode == BizMode.BOTH)
                    {
                        _sql += ")AS a GROUP BY a.ccode";
                    }

                    DataTable _dt2 = GVar.Db.GetDataTable(_sql, true, false);
                    if (_dt2 != null)
                    {
                        GVar.Db.CreateTablePrimaryKey(_dt2, new string[] { "ccode" });
                        GVar.Db.CreateTablePrimaryKey(this.m_dtTable, new string[] { "code" });

                        // 찾은 것에 대해서만
                        for (int _i3 = 0; _i3 < _dt2.Rows.Count; _i3++)
                        {
                            DataRow _drow = null;
                            _drow = this.m_dtTable.Rows.Find(_dt2.Rows[_i3]["ccode"].ToString());

                            // Only codes present in the loaded table are updated.
                            if (_drow != null)
                            {
                                _drow["last_dealdate2"] = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(_dt2.Rows[_i3]["dealdate"].ToString()));
                            }
                        }
                    }
                }
            }

            (this.dataGrid1 as DevExpress.Xpf.Grid.DataControlBase).ItemsSource = this.m_dtTable;

            // The counts come from separate COUNT queries; only the active count uses the loaded
            // rows.
            this.RefreshDataCount();

            // The "no results" notice appears only for a text search; an empty list from filters
            // alone stays silent.
            if (this.m_dtTable.Rows.Count == 0 && this.txtFind.Text != string.Empty)
            {
                FloatMsg.Show("조회 결과가 한건도 없습니다.", this, false);
            }

            ((UIElement)this.dataGrid1.View).Focus();
        }

        /// <summary>
        /// 조회용 SQL 생성
        /// </summary>
        /// <returns></returns>
        private string GetSelectSql()
        {
            string _sql = string.Empty;

            _sql += "SELECT ";
            _sql += " a.*, ";
            _sql += " b.name AS cust_cate_name, ";
            _sql += " c.name AS cust_cate2_name, ";
            _sql += " d.name AS cust_cate3_name, ";

            switch(this.m_bizMode)
            {
                case BizMode.BUY:
                    _sql += "a.cur_arrear";
                    break;
                case BizMode.SALE:
                    _sql += "a.cur_recvbl";
                    break;
                case BizMode.BOTH:
                    // For BOTH, a receivable of 30000 and an arrear of 12000 give cur_bal 18000.
                    _sql += "a.cur_recvbl - cur_arrear";
                    break;
            }
            _sql += " AS cur_bal ";
            // Opening balances come from the customer_begin_balance row with yyyymm = 0; the LEFT
            // JOIN leaves them null when no such row exists.
            _sql += ", g.begin_arrear, g.begin_recvbl";

            if (GVar.ConfigDB.AddonCMSLink)
            {
                // The CMS bank name is only shown when an account number is set; otherwise it is
                // an empty string.
                _sql += ", IF(a.cms_acntnumber <> '', bk_cms.bankalias, '') AS cms_bankname";
            }

            _sql += ", IF(a.cust_bankcode <> '', bk_cust.bankalias, '') AS cust_bankname";
            _sql += ", a.taxptype AS taxptype";
            // tradestop_yn is turned into 'O' when the value is 0 and 'X' otherwise.
            _sql += ",IF(a.tradestop_yn = 0, 'O', 'X') as tradestop_yn";
            _sql += ", o.comp_name AS oname";
            // Empty placeholders that DataQuery fills with the last deal and payment dates after
            // loading.
            _sql += ", '' AS last_dealdate, '' AS last_dealdate2";
            _sql += " FROM ";

            // 사무실 필터 프로그램 사용 시
            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                _sql += "(";
            }

            // CMS 링크 시
            if (GVar.ConfigDB.AddonCMSLink)
            {
                _sql += "(";
            }

            if (!string.IsNullOrEmpty(this.txtFind.Text))
            {
                _sql += "(";
            }

            // Six brackets cover the fixed joins: three categories, customer bank, begin balance
            // and office.
            _sql += "((((((" + this.m_dbObject.TableName + " AS a ";
            // Inner joins to all three category tables mean a customer only appears when every
            // category code it holds has a row in its table.
            _sql += " INNER JOIN customer_category AS b ON a.cust_cate_code = b.code) ";
            _sql += " INNER JOIN customer_category2 AS c ON a.cust_cate2_code = c.code) ";
            _sql += " INNER JOIN customer_category3 AS d ON a.cust_cate3_code = d.code) ";

            if (GVar.ConfigDB.AddonOfficesDirector)
            {
                // With the office-director addon, only customers of offices linked to the login
                // user's office through office_x_office are returned.
                _sql += " INNER JOIN office_x_office ox";
                _sql += " ON (a.ocode = ox.sub_ocode AND ox.ocode = " + GVar.LoginUser.OfficeCode.ToString() + "))";
            }

            if (GVar.ConfigDB.AddonCMSLink)
            {
                _sql += " INNER JOIN bank AS bk_cms ON a.cms_bankcode = bk_cms.code)";
            }

            // The customer bank join is LEFT, so a customer without a bank code still appears.
            _sql += " LEFT JOIN bank AS bk_cust ON a.cust_bankcode = bk_cust.code)";
            _sql += " LEFT JOIN customer_begin_balance AS g ON (a.code = g.ccode AND g.yyyymm = 0))";
            // The contact subquery joins only when there is search text; it keeps the customers
            // with a contact whose mobile or phone number contains the text, with spaces removed
            // when OptSearchSpaceCut is on and the text escaped by AddSlashes.
            if (!string.IsNullOrEmpty(this.txtFind.Text))
            {
                //핸드폰 혹은 전화번호 검색을 위해 추가, cut 사용 검색시 공백을 제외시킴 (가독성을 위해 두줄로 배치)
                _sql += string.Format(
                    " LEFT JOIN (SELECT c2.ccode, MAX(c2.hpno) AS hpno, MAX(c2.telno) AS telno " +
                    "FROM customer_contact AS c2 INNER JOIN customers AS c1 ON (c1.code = c2.ccode) " +
                    "WHERE (c2.hpno LIKE '%{0}%' OR c2.telno LIKE '%{1}%') GROUP BY c2.ccode) AS cc ON (a.code = cc.ccode))",
                          GVar.Db.AddSlashes(GVar.ConfigDB.OptSearchSpaceCut ? this.txtFind.Text.Replace(" ", "") : this.txtFind.Text),
                          GVar.Db.AddSlashes(GVar.ConfigDB.OptSearchSpaceCut ? this.txtFind.Text.Replace(" ", "") : this.txtFind.Text));
            }
            // 사무실명을 가져오기 위해서
            _sql += " INNER JOIN offices as o ON a.ocode = o.code)";

            return _sql;
        }

        /// <summary>
        /// Re-reads one customer through the full select and places it in m_dtTable: ADDNEW appends
        /// and selects it, and EDIT overwrites it in place or re-runs the query when its biztype no
        /// longer matches the mode. A null result, such as a record the joins filter out, changes
        /// nothing.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // 이 함수를 호출하는 곳에서 메시지 박스 알림 수행.
            string _sql = string.Format("{0} WHERE a.code = {1}", this.GetSelectSql(), _code);
            DataRow _dr = GVar.Db.GetDataRow(_sql);
            if (_dr == null) return;

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                    // ImportRow appends at the end, so the last list index below is the new row.
                    this.m_dtTable.ImportRow(_dr);
                    // 추가 자료에 선택 상태 바꿔주기
                    (this.dataGrid1).SelectedItem = this.dataGrid1.GetRowByListIndex(this.m_dtTable.Rows.Count - 1);

                    this.RefreshDataCount();

                    break;
                case SaveMode.EDIT:
                    // 수정 시 biztype 비교해서 변경하기
                    if (Convert.ToInt32(_dr["biztype"]) == (int)this.m_bizMode)
                    {
                        GVar.Db.DataRowOverwrite(_dr, this.m_dtTable);
                    }
                    else
                    {
                        ControlsUtil.PerformClick(this.btnQuery);   
                    }
                    break;
            }
        }

        /// <summary>
        /// Counts records per biztype directly in the database, limited by the office combo and by
        /// the hidden-data filter (0 all, 1 hidden = 0, 2 hidden = 1). The active count is the
        /// number of loaded rows.
        /// </summary>
        private void RefreshDataCount()
        {
            // 사무실 콤보박스 선택에 의해, 등록건수 표출 다르게 변경
            string _where = string.Empty;
            if (this.cmbOffice.SelectedIndex > 0)
            {
                // The office code passes through int.Parse, so a non-numeric SelectedValue throws
                // here.
                _where = " AND ocode = " + int.Parse(this.cmbOffice.SelectedValue.ToString()).ToString();
            }

            int _allCount, _buyCount, _saleCount, _bothCount;

            _allCount = 0; _buyCount = 0; _saleCount = 0; _bothCount = 0;

            // 전체
            if (this.cmbHideData.SelectedIndex == 0)
            {
                if (this.cmbOffice.SelectedIndex > 0)
                {
                    // Only the total under "all" includes shared customers from other offices.
                    _allCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " ocode = " + int.Parse(this.cmbOffice.SelectedValue.ToString()).ToString() + " OR custshare = true");
                }
                else
                {
                    _allCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, "");
                }

                _buyCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 0" + _where);
                _saleCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 1" + _where);
                _bothCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 2" + _where);
            }
            // 사용
            else if (this.cmbHideData.SelectedIndex == 1)
            {
                _allCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " hidden = 0" + _where);
                _buyCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 0 AND hidden = 0" + _where);
                _saleCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 1 AND hidden = 0" + _where);
                _bothCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 2 AND hidden = 0" + _where);
            }
            // 숨김
            else if (this.cmbHideData.SelectedIndex == 2)
            {
                _allCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " hidden = 1" + _where);
                _buyCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 0 AND hidden = 1" + _where);
                _saleCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 1 AND hidden = 1" + _where);
                _bothCount = GVar.Db.GetRowCount(this.m_dbObject.TableName, " biztype = 2 AND hidden = 1" + _where);
            }

            // "#,##0" adds thousands separators, e.g. 12345 shows as "12,345".
            this.txtDataCntAll.Text = _allCount.ToString("#,##0");
            this.txtBuyDataCntAll.Text = _buyCount.ToString("#,##0");
            this.txtSaleDataCntAll.Text = _saleCount.ToString("#,##0");

            // 활성
            this.txtDataCntActive.Text = this.m_dtTable.Rows.Count.ToString("#,##0");
        }

        /// <summary>
        /// Opens the new-record dialog with the continue option and passes SaveWindowHandler as its
        /// callback. After a final OK the new record is added to the list only when its BizType
        /// matches this screen; otherwise only the counts change.
        /// </summary>
        private void DataAdd()
        {
            // 신규 등록화면을 보여줌
            CustomersSaveWindow _saveWindow = new CustomersSaveWindow(m_bizMode, SaveMode.ADDNEW)
            {
                Owner = this.Owner,
                IsShowContinue = true,
                CallerHandler = this.SaveWindowHandler
            };

            bool? _dialogResult = _saveWindow.ShowDialog();
            if (_dialogResult == true)
            {
                // A record saved under the other mode does not belong in this list but still
                // changes the counts.
                if (_saveWindow.BizType == this.m_bizMode)
                {
                    this.RefreshSheetRow(_saveWindow.Code, SaveMode.ADDNEW);
                }
                else
                {
                    this.RefreshDataCount();
                }                
            }
        }

        /// <summary>
        /// Edits the focused row: its key comes from GetRowKey, and after OK the row is re-read
        /// from the database with RefreshSheetRow.
        /// </summary>
        private void DataEdit()
        {
            string _code = this.GetRowKey(this.dataGrid1.View.FocusedRowHandle);
            // A null key means no data row has focus (negative row handle).
            if (_code == null)
            {
                System.Windows.MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return;
            }

            CustomersSaveWindow _saveWindow = new CustomersSaveWindow(m_bizMode, SaveMode.EDIT)
            {
                Code = _code,
                Owner = this.Owner,
                FirstFocusFieldName = this.dataGrid1.CurrentColumn.FieldName,
            };

            bool? _dialogResult = _saveWindow.ShowDialog();
            if (_dialogResult == true)
            {
                this.RefreshSheetRow(_code, SaveMode.EDIT);
            }
        }

        /// <summary>
        /// 선택된 자료 삭제
        /// </summary>
        private bool DataDelete()
        {
            bool _succ = true;
            string _sMis_Code = string.Empty;
            string _arry_mis_code = string.Empty;

            // Answering No returns before any progress window opens.
            if (MsgBox.ShowYesNo("선택된 자료를 정말로 삭제하시겠습니까?"
                , this._titleName + " 삭제") == MessageBoxResult.No)
            {
                return false;
            }

            double _total = double.Parse(this.dataGrid1.SelectedItems.Count.ToString());
            ProgressDialog _progressWindow = new ProgressDialog();
            _progressWindow.Show(this.Owner, this._titleName + "삭제중...", _total);

            foreach (object _selectedItem in this.dataGrid1.SelectedItems)
            {
                // Codes are collected during the loop and removed from the table only afterwards,
                // so the selection being enumerated is not changed by row removal.
                _sMis_Code = ((DataRowView)_selectedItem).Row["code"].ToString();
                _progressWindow.Increase();

                // 삭제하기전 참조무결성 체크.
                if (!this.m_dbObject.DeleteRow(_sMis_Code, false))
                {
                    // 에러 메시지는 DeleteRow()에서 출력
                    this.Cursor = Cursors.Arrow;
                    _progressWindow.Close();
                    _succ = false;
                    break;
                }

                // Builds a comma-prefixed list; for codes 5 and 9 it becomes ",5,9", which
                // Substring(1) and Split turn into ["5", "9"].
                _arry_mis_code += string.Format(",{0}", _sMis_Code);
            }

            _progressWindow.Close();

            // Runs even after a failure, so rows already deleted in the database also leave the
            // grid.
            if (_arry_mis_code != string.Empty)
            {
                string[] _arry_code = _arry_mis_code.Substring(1).Split(',');

                _progressWindow = new ProgressDialog();
                _progressWindow.Show(this.Owner, this._titleName + "삭제 그리드에 적용중..", double.Parse(_arry_code.Length.ToString()));

                for (int i = 0; i < _arry_code.Length; i++)
                {
                    _progressWindow.Increase();
                    GVar.Db.DataRowDelete(this.m_dtTable, _arry_code[i]);
                }

                _progressWindow.Close();
            }

            // The success notice and refocus happen only when every selected row was deleted.
            if (_succ)
            {
                FloatMsg.Show("자료가 삭제되었습니다.", this, false);
                //삭제하고 나서 그리드에 포커스 가게 하기
                ((UIElement)this.dataGrid1.View).Focus();
                this.RefreshDataCount();
            }
            else
            {
                this.RefreshDataCount();
                return false;
            }

            return _succ;
        }

        /// <summary>
        /// Needs the print permission; the header shows the screen title, the office, the first
        /// category and a mode label, and the page is printed in landscape.
        /// </summary>
        private void DataPrint()
        {
            if (!GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE, false, true))
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.", "");
                return;
            }

            MjDataGridPrintContent _pcontents = new MjDataGridPrintContent();
            _pcontents.Header.Title = this.Title;
            _pcontents.Header.LeftText = "사업장: " + this.cmbOffice.Text;

            string _sBizMode = string.Empty;
            switch (this.m_bizMode)
            {
                case BizMode.BUY:
                    _sBizMode = "매입처";
                    break;
                case BizMode.SALE:
                    _sBizMode = "고객";
                    break;
                case BizMode.BOTH:
                    _sBizMode = "매입.정비처";
                    break;
            }
            // Only the first category combo appears in the header, joined with the mode label.
            _pcontents.Header.CenterText = "구분: " + this.cmbCustCateCode.Text + " - " + _sBizMode;
            _pcontents.IsLandscape = true;

            this.dataGrid1.PrintDialog(_pcontents);
        }

        /// <summary>
        /// 행 인덱스를 주면 테이블의 Primary Key 값을 반환
        /// </summary>
        /// <param name="_rowHandle"></param>
        /// <returns></returns>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0) return null;
            // The row must be a DataRowView, which holds because the grid is bound to m_dtTable.
            return ((this.dataGrid1.GetRow(_rowHandle)) as System.Data.DataRowView).Row[this.m_dbObject.KeyField].ToString();
        }

        /// <summary>
        /// Opens the begin-point screen as a separate MDI child; the button is hidden in BUY mode.
        /// </summary>
        private void btnBasePoint_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).MdiChildShow(
                new CustomersBeginPointManageUC()
                );
        }

        /// <summary>
        /// Called by the new-record dialog with the saved code, save mode and biz mode; a record
        /// saved under this screen's mode is appended, and any other mode only refreshes the
        /// counts.
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode, BizMode _bizMode)
        {
            // 등록 화면에서 저장 시 넘어오는 이벤트 핸들러
            if (_bizMode == this.m_bizMode)
            {
                this.RefreshSheetRow(_code, SaveMode.ADDNEW);
            }
            else
            {
                this.RefreshDataCount();
            }
        }

        /// <summary>
        /// The options dialog works on the same settings object, so values such as the
        /// space-ignoring search option apply at the next DataQuery.
        /// </summary>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            CustomersSaveOptionWindow _window = new CustomersSaveOptionWindow(this.m_cfgForm)
            {
                Owner = this.Owner
            };

            _window.ShowDialog();
        }

        /// <summary>
        /// Copies each selected customer and its contacts to the office chosen in
        /// CustomersCopyWindow. Keys, balances, points and login data of each copy are cleared, and
        /// the list is re-queried only when the office combo shows the target office. Any load or
        /// insert failure returns at once, leaving the copies already made and skipping the
        /// refresh.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copying needs the input permission, not the delete or view one.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.INPUT, false, true, true)) return;

            if (this.dataGrid1.SelectedItems.Count == 0)
            {
                MsgBox.ShowInformation("복사할 자료를 먼저 선택해주세요.", GMod.GetApplicationProductName());
                return;
            }

            CustomersCopyWindow _window = new CustomersCopyWindow(this.m_cfgForm)
            {
                Owner = this.Owner,
            };

            if (_window.ShowDialog() == true)
            {
                if (MsgBox.ShowYesNo("선택된 자료를 정말로 복사하시겠습니까?"
                    , "복사", false) == MessageBoxResult.No)
                {
                    return;
                }

                // Target office chosen in the copy window.
                int _ocode = _window.m_iOcode;

                foreach (object _selectedItem in this.dataGrid1.SelectedItems)
                {
                    DataRow _rowNow = ((DataRowView)_selectedItem).Row;


                    CustomersTable _tbl1 = new CustomersTable(GVar.Db, this.m_bizMode);
                    DataTable _dt1;
                    CustomerContactTable _tbl2 = new CustomerContactTable(GVar.Db);
                    DataTable _dt2;
                    // The source record is re-loaded from the database rather than taken from the
                    // grid row, so every stored column is copied.
                    if (!_tbl1.LoadDataTable(out _dt1, _rowNow["code"].ToString()))
                    {
                        return;
                    }
                    if (!_tbl2.LoadDataTable(out _dt2, _rowNow["code"].ToString(), "-1"))
                    {
                        return;
                    }

                    _dt1.Rows[0]["ocode"] = _ocode;
                    // code and code1 are cleared with DBNull before InsertRow.
                    _dt1.Rows[0]["code"] = DBNull.Value;
                    _dt1.Rows[0]["code1"] = DBNull.Value;
                    _dt1.Rows[0]["data_created"] = DateTime.Now;
                    _dt1.Rows[0]["data_creator"] = GVar.LoginUser.UserCode;
                    _dt1.Rows[0]["data_updated"] = DateTime.Now;
                    _dt1.Rows[0]["data_updater"] = GVar.LoginUser.UserCode;
                    // Money and point balances start from zero on the copy.
                    _dt1.Rows[0]["cur_arrear"] = 0; //미지급금
                    _dt1.Rows[0]["cur_recvbl"] = 0; //미수금
                    _dt1.Rows[0]["cur_pt"] = 0; //포인트
                    _dt1.Rows[0]["begin_arrear"] = 0; //기초미지급금
                    _dt1.Rows[0]["begin_recvbl"] = 0; //기초미수금
                    _dt1.Rows[0]["begin_pt"] = 0; //기초포인트

                    if (GVar.ConfigDB.AddonCMSLink)
                    {
                        // With the CMS addon on, the copy gets the bank code "003" and empty CMS
                        // account fields.
                        _dt1.Rows[0]["cms_bankcode"] = "003";
                        _dt1.Rows[0]["cms_acntnumber"] = string.Empty;
                        _dt1.Rows[0]["cms_accountholder"] = string.Empty;
                        _dt1.Rows[0]["cms_bank_remarks"] = string.Empty;
                    }

                    _dt1.Rows[0]["usesmartphone"] = 0; //스마트폰사용여부
                    // Login and quick-order credentials are not carried over to the copy.
                    _dt1.Rows[0]["login_id"] = string.Empty; //로그인ID
                    _dt1.Rows[0]["login_passwd"] = DBNull.Value; //로그인비밀번호
                    _dt1.Rows[0]["usequickorder"] = 0; //발주퀵사용여부
                    _dt1.Rows[0]["quickorder_id"] = string.Empty; //발주퀵ID
                    _dt1.Rows[0]["quickorder_passwd"] = DBNull.Value; //발주퀵비밀번호

                    if (!this.m_dbObject.InsertRow(_dt1.Rows[0], true)) return;
                    // The code read back from the same row after InsertRow becomes the ccode of
                    // the copied contacts.
                    string _ccode = _dt1.Rows[0]["code"].ToString();

                    if (_dt2 != null)
                    {
                        if (_dt2.Rows.Count > 0)
                        {
                            foreach (DataRow _row2 in _dt2.Rows)
                            {
                                _row2["ccode"] = _ccode;
                                _row2["data_created"] = DateTime.Now;
                                _row2["data_creator"] = GVar.LoginUser.UserCode;
                                _row2["data_updated"] = DateTime.Now;
                                _row2["data_updater"] = GVar.LoginUser.UserCode;

                                // The false argument is passed to each contact insert, and its
                                // result is not checked.
                                _tbl2.InsertRow(_row2, false);
                            }
                        }
                    }

                }

                //그리드 다시그리기
                if (GMod.ConvertToInt(this.cmbOffice.SelectedValue) == _ocode)
                {
                    ControlsUtil.PerformClick(this.btnQuery);
                }
            }
        }

        private void fbEmployees_AfterFind(object sender, bool succ)
        {
        }

        /// <summary>
        /// 가져오기
        /// </summary>
        /// <param name="bCheckOnly"></param>
        /// <returns></returns>
        private bool DataImport(bool bCheckOnly)
        {
            try
            {
                int _nDataCount = 0;

                double _total = double.Parse(this.m_dtImport.Rows.Count.ToString());
                ProgressDialog _progressWindow = new ProgressDialog();

                // 비교 대상 필드
                string _sCmpKey01 = string.Empty;
                bool _bSucc = true;

                // 업데이트이면 기 입력 자료 지운다.
                if (!bCheckOnly)
                {
                    // Before a real import, if the office already has customers or shared ones,
                    // the user must confirm; declining returns true and nothing is written.
                    if (GVar.Db.GetRowCount(
                        "customers",
                        "ocode = " + GVar.LoginUser.OfficeCode.ToString()
                        + " OR custshare = True") > 0)
                    {
                        if (MsgBox.ShowYesNo("이미 " + this._titleName + "가 입력되어 있습니다."
                            + "\n\n" + "중복 " + this._titleName + "엔 통합정보시스템의 정보가 덮어씌워집니다."
                            + " 가져오기 하시겠습니까?", "", false) != MessageBoxResult.Yes)
                        {
                            this.Cursor = Cursors.Arrow;
                            return true;
                        }
                    }

                    _progressWindow.Show(this.Owner, this._titleName + " 가져오기중...", _total);
                }
                else
                {
                    _progressWindow.Show(this.Owner, "자료 검사중...", _total);
                }


                foreach (DataRow _rowNow in this.m_dtImport.Rows)
                {
                    _sCmpKey01 = "comp_alias";

                    //  비교대상 데이터가 있는지 체크.
                    string _sSQL = string.Format("SELECT a.*, b.begin_arrear, b.begin_recvbl, b.begin_pt FROM customers AS a " +
                        " INNER JOIN customer_begin_balance AS b ON a.code = b.ccode " +
                        "WHERE {0} = '{1}'",
                        _sCmpKey01, GMod.CnvSQLData(_rowNow[_sCmpKey01].ToString(),false));
                    DataRow _dataRow = null;
                    // An empty alias skips the lookup, so the row is treated as new.
                    if (GMod.CnvSQLData(_rowNow[_sCmpKey01].ToString(), false) != "")
                    {
                        // The inner join to customer_begin_balance means a customer without a
                        // balance row is not found and gets inserted as new.
                        _dataRow = GVar.Db.GetDataRow(_sSQL);
                    }

                    bool _succ_Changed = true;

                    _succ_Changed = true;
                    if (_dataRow == null) _succ_Changed = false;

                    //=====================================================================
                    // 기 입력되어있는 경우는 업데이트.
                    //=====================================================================
                    if (_succ_Changed)
                    {
                        // Carrying over the existing code, code1 and account codes makes the
                        // update target the stored record and keep its settings.
                        _rowNow["acnt_code_sale"] = _dataRow["acnt_code_sale"];
                        _rowNow["acnt_code_buy"] = _dataRow["acnt_code_buy"];
                        _rowNow["acnt_code_dc_sale"] = _dataRow["acnt_code_dc_sale"];
                        _rowNow["acnt_code_dc_buy"] = _dataRow["acnt_code_dc_buy"];
                        _rowNow["code"] = _dataRow["code"];
                        _rowNow["code1"] = _dataRow["code1"];
                        if (_rowNow["comp_alias"].ToString().Equals(string.Empty))
                        {
                            // A blank alias is derived from the company name with
                            // ElvevanFunc.GetCompNameAlias.
                            _rowNow["comp_alias"] = ElvevanFunc.GetCompNameAlias(_rowNow["comp_name"].ToString());
                        }

                        //기초값을 가진 후에 그 기초값을 다시 지워버리는 문제를 방지하기 위해서
                        if (bCheckOnly)
                        {
                            // The check pass validates as an edit, leaves the database untouched
                            // and keeps going so every row is checked.
                            if (!this.m_dbObject.IsValidInput(SaveMode.EDIT, _rowNow))
                            {
                                _bSucc = false;
                            }
                        }
                        else
                        {
                            // 기초잔액 가지고 있으면...
                            // 기초재고 가지고 있으면...
                            if (_dataRow["cur_arrear"].ToString() != "0" || _dataRow["begin_arrear"].ToString() != "0")
                            {
                                m_dbObject.bAmtUpdate_Buy = false;
                            }
                            if (_dataRow["cur_recvbl"].ToString() != "0" || _dataRow["begin_recvbl"].ToString() != "0")
                            {
                                m_dbObject.bAmtUpdate_Sale = false;
                            }
                            if (_dataRow["cur_pt"].ToString() != "0" || _dataRow["begin_pt"].ToString() != "0")
                            {
                                m_dbObject.bAmtUpdate_Pt = false;
                            }

                            // Current amounts are taken from the imported begin amounts by
                            // biztype: BOTH sets both, BUY the arrear, any other value the
                            // receivable; e.g. a BUY row with begin_arrear 15000 gets cur_arrear
                            // 15000.
                            if (int.Parse(_rowNow["biztype"].ToString()) == (int)BizMode.BOTH)
                            {
                                TableBase.ChangedAssign(_rowNow, "cur_recvbl", decimal.Parse(_rowNow["begin_recvbl"].ToString()));
                                TableBase.ChangedAssign(_rowNow, "cur_arrear", decimal.Parse(_rowNow["begin_arrear"].ToString()));
                            }
                            else if (int.Parse(_rowNow["biztype"].ToString()) == (int)BizMode.BUY)
                            {
                                TableBase.ChangedAssign(_rowNow, "cur_arrear", decimal.Parse(_rowNow["begin_arrear"].ToString()));
                            }
                            else
                            {
                                TableBase.ChangedAssign(_rowNow, "cur_recvbl", decimal.Parse(_rowNow["begin_recvbl"].ToString()));
                            }
                            
                            // Points are always copied from begin_pt, whatever the biztype.
                            TableBase.ChangedAssign(_rowNow, "cur_pt", decimal.Parse(_rowNow["begin_pt"].ToString()));
                            // The first failed update returns false; rows written before it stay
                            // in the database.
                            if (!this.m_dbObject.UpdateRow(_rowNow, true))
                            {
                                return false;
                            }

                            // 닫기
                            m_dbObject.bAmtUpdate_Buy = true;
                            m_dbObject.bAmtUpdate_Sale = true;
                            m_dbObject.bAmtUpdate_Pt = true;
                        }
                        _nDataCount++;
                    }

                    //=====================================================================
                    // 신규 등록
                    //=====================================================================
                    //현금, 카드, 외상매출금, 외상매입금, 할인
                    if (!_succ_Changed)
                    {
                        //기초자료 생성시 초기에 넣을 수 있도록 (최초 진입시 기본 계정과목 정보 설정)
                        {
                            // New rows get fixed default account codes.
                            _rowNow["acnt_code_sale"] = "10800";
                            _rowNow["acnt_code_buy"] = "25100";
                            _rowNow["acnt_code_dc_sale"] = "40200";
                            _rowNow["acnt_code_dc_buy"] = "14700";
                        }
                        // A new code1 is only drawn in the real import, so the check pass does not
                        // use up codes.
                        if (_rowNow["code1"].ToString().Equals(string.Empty) && !bCheckOnly)
                        {
                            _rowNow["code1"] = this.m_dbObject.GetNewCode();
                        }
                        if (_rowNow["comp_alias"].ToString().Equals(string.Empty))
                        {
                            _rowNow["comp_alias"] = ElvevanFunc.GetCompNameAlias(_rowNow["comp_name"].ToString());
                        }

                        if (int.Parse(_rowNow["biztype"].ToString()) == (int)BizMode.BOTH)
                        {
                            TableBase.ChangedAssign(_rowNow, "cur_recvbl", decimal.Parse(_rowNow["begin_recvbl"].ToString()));
                            TableBase.ChangedAssign(_rowNow, "cur_arrear", decimal.Parse(_rowNow["begin_arrear"].ToString()));
                        }
                        else if (int.Parse(_rowNow["biztype"].ToString()) == (int)BizMode.BUY)
                        {
                            TableBase.ChangedAssign(_rowNow, "cur_arrear", decimal.Parse(_rowNow["begin_arrear"].ToString()));
                        }
                        else
                        {
                            TableBase.ChangedAssign(_rowNow, "cur_recvbl", decimal.Parse(_rowNow["begin_recvbl"].ToString()));
                        }
                        
                        TableBase.ChangedAssign(_rowNow, "cur_pt", decimal.Parse(_rowNow["begin_pt"].ToString()));

                        if (bCheckOnly)
                        {
                            //기초값을 가진 후에 그 기초값을 다시 지워버리는 문제를 방지하기 위해서
                            if (!this.m_dbObject.IsValidInput(SaveMode.ADDNEW, _rowNow))
                            {
                                _bSucc = false;
                            }
                        }
                        else
                        {
                            if (!this.m_dbObject.InsertRow(_rowNow, true))
                            {
                                return false;
                            }
                        }
                        _nDataCount++;
                    }

                    _progressWindow.Increase();
                }

                _progressWindow.Close();

                // The success message reports rows updated plus rows inserted, and only for a real
                // import.
                if (!bCheckOnly)
                {
                    MsgBox.ShowInformation(string.Format("{0}행의 데이터를 성공적으로 가져왔습니다."
                            , _nDataCount)
                        , GMod.GetApplicationProductName());
                }

                return _bSucc;
            }
            catch (Exception err)
            {
                GMod.ExceptionCommon(err);
                return false;
            }
        }

        /// <summary>
        /// Opens the edit and delete history for this mode as an MDI child window.
        /// </summary>
        private void btnCustEditLog_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).MdiChildShow(
                new CustEditLogWindow(this.m_bizMode, ""));

        }

        /// <summary>
        /// Turns the numeric sms_ok_temp, mail_ok_temp and deli_free_temp columns into bool columns
        /// for the grid and swaps m_dtTable for the converted copy; a null or empty table is left
        /// as it is. A value is true only when it is not DBNull and equals 1, so 0 or DBNull both
        /// give false.
        /// </summary>
        private void SetCustomerShopTable()
        {
            //GridControl 바운드 타입으로 인한 추가 처리 (CHAR 6 → BOOL)
            if (this.m_dtTable == null || this.m_dtTable.Rows.Count == 0)
            {
                return;
            }

            DataColumn _sms_ok = new DataColumn("sms_ok", typeof(bool));
            _sms_ok.DefaultValue = false;
            // Adding a column whose name already exists throws, so this must run on a table
            // without these columns.
            this.m_dtTable.Columns.Add(_sms_ok);

            DataColumn _mail_ok = new DataColumn("mail_ok", typeof(bool));
            _mail_ok.DefaultValue = false;
            this.m_dtTable.Columns.Add(_mail_ok);

            DataColumn _deli_free = new DataColumn("deli_free", typeof(bool));
            _deli_free.DefaultValue = false;
            this.m_dtTable.Columns.Add(_deli_free);

            List<DataRow> _searchedRows = this.m_dtTable
                .AsEnumerable()
                .Select(row =>
                {
                    row["sms_ok"]  = !Convert.IsDBNull(row["sms_ok_temp"])  && Convert.ToByte(row["sms_ok_temp"])  == 1;
                    row["mail_ok"] = !Convert.IsDBNull(row["mail_ok_temp"]) && Convert.ToByte(row["mail_ok_temp"]) == 1;
                    row["deli_free"]  = !Convert.IsDBNull(row["deli_free_temp"])  && Convert.ToByte(row["deli_free_temp"])  == 1;
                    return row;
                })
                .ToList();

            if (_searchedRows != null)
            {
                // CopyToDataTable builds a new table, so m_dtTable now refers to a different
                // object than any grid source bound earlier.
                this.m_dtTable = _searchedRows.CopyToDataTable();
            }

            this.m_dtTable.Columns.Remove("sms_ok_temp");
            this.m_dtTable.Columns.Remove("mail_ok_temp");
            this.m_dtTable.Columns.Remove("deli_free_temp");
        }

        /// <summary>
        /// Asks for confirmation, refuses more than 100 selected rows, and sets up the per-row
        /// marker columns. It checks the FTP connection once, uploads each selected row's images
        /// and counts the "OK" results. It then removes the marker columns and reports the outcome
        /// in a float message or in the error dialog.
        /// </summary>
        private void btnFtpImgUpload_Click(object sender, RoutedEventArgs e)
        {

            if (MsgBox.ShowYesNo("선택한 " + this._titleName + "의 이미지를 갱신하시겠습니까?", "", false) == MessageBoxResult.No)
            {
                return;
            }

            // The 100-row cap is checked after the confirmation, so the user confirms before
            // learning about the limit.
            if (this.dataGrid1.SelectedItems.Count > 100)
            {
                System.Windows.MessageBox.Show("이미지 일괄갱신은 최대 100건까지 가능합니다.");
                return;
            }

            int _success = 0;

            // Error rows from an earlier upload are dropped first.
            m_dtTable_Err = null;
            #region 사용변수 세팅
            //중복방지를 위한 문자열을 만들기 위함
            DataColumn _col_pic1_change = new DataColumn();
            _col_pic1_change.DataType = typeof(int);
            _col_pic1_change.ColumnName = "pic1_change";
            _col_pic1_change.DefaultValue = 0;
            // Six temporary columns are added to m_dtTable: a change flag (default 0) and a backup
            // name (default empty) for each of pic1 to pic3.
            this.m_dtTable.Columns.Add(_col_pic1_change);

            DataColumn _col_pic1_back = new DataColumn();
            _col_pic1_back.DataType = typeof(string);
            _col_pic1_back.ColumnName = "pic1_back";
            _col_pic1_back.DefaultValue = string.Empty;
            this.m_dtTable.Columns.Add(_col_pic1_back);

            DataColumn _col_pic2_change = new DataColumn();
            _col_pic2_change.DataType = typeof(int);
            _col_pic2_change.ColumnName = "pic2_change";
            _col_pic2_change.DefaultValue = 0;
            this.m_dtTable.Columns.Add(_col_pic2_change);

            DataColumn _col_pic2_back = new DataColumn();
            _col_pic2_back.DataType = typeof(string);
            _col_pic2_back.ColumnName = "pic2_back";
            _col_pic2_back.DefaultValue = string.Empty;
            this.m_dtTable.Columns.Add(_col_pic2_back);

            DataColumn _col_pic3_change = new DataColumn();
            _col_pic3_change.DataType = typeof(int);
            _col_pic3_change.ColumnName = "pic3_change";
            _col_pic3_change.DefaultValue = 0;
            this.m_dtTable.Columns.Add(_col_pic3_change);

            DataColumn _col_pic3_back = new DataColumn();
            _col_pic3_back.DataType = typeof(string);
            _col_pic3_back.ColumnName = "pic3_back";
            _col_pic3_back.DefaultValue = string.Empty;
            this.m_dtTable.Columns.Add(_col_pic3_back);
            #endregion


            m_dtTable_Err = GetErrEmptyTable();
            
            ProgressDialog _progressWindow = new ProgressDialog();
            _progressWindow.Show(this.Owner, "이미지 업로드 중...", double.Parse(this.dataGrid1.SelectedItems.Count.ToString()));

            //전체적용을 위해 ALL 구분값 이용 및 사전 동기화, 연결 체크 < import 시점에 다시 동기화하지 않기 위해서.
            if (!ModCustImage.isFtpConnection_ALL())
            {
                _progressWindow.Close();
                this.m_dtTable.Columns.Remove(_col_pic1_change);
                this.m_dtTable.Columns.Remove(_col_pic1_back);
                this.m_dtTable.Columns.Remove(_col_pic2_change);
                this.m_dtTable.Columns.Remove(_col_pic2_back);
                this.m_dtTable.Columns.Remove(_col_pic3_change);
                this.m_dtTable.Columns.Remove(_col_pic3_back);
                MessageBox.Show("FTP 서버에 연결 할 수 없습니다.");
                return;
            }

            foreach (object _selectedItem in this.dataGrid1.SelectedItems)
            {
                DataRow _cRow = ((DataRowView)_selectedItem).Row;

                #region 이미지 change의 표지를 변경처리
                // A non-empty image name sets its change flag to 1 and copies the name into its
                // backup column before the row goes to ModCustImage.Upload_ALL.
                if (_cRow["pic1"].ToString() != string.Empty)
                {
                    _cRow["pic1_change"] = 1;
                    _cRow["pic1_back"] = _cRow["pic1"].ToString();
                }
                if (_cRow["pic2"].ToString() != string.Empty)
                {
                    _cRow["pic2_change"] = 1;
                    _cRow["pic2_back"] = _cRow["pic2"].ToString();
                }
                if (_cRow["pic3"].ToString() != string.Empty)
                {
                    _cRow["pic3_change"] = 1;
                    _cRow["pic3_back"] = _cRow["pic3"].ToString();
                }
                #endregion

                // Any result other than "OK" is used as the error text for this row.
                string _sMsg = ModCustImage.Upload_ALL(_cRow);
                if (_sMsg != "OK") //에러 DataTable에 넣기
                {
                    this.SetErrDataTable(_cRow, _sMsg);
                }
                else
                {
                    _success++;
                }
                _progressWindow.Increase();
            }

            #region 이미지 관련 처리가 끝나면 DataRow 임시 Col 제거
            this.m_dtTable.Columns.Remove(_col_pic1_change);
            this.m_dtTable.Columns.Remove(_col_pic1_back);
            this.m_dtTable.Columns.Remove(_col_pic2_change);
            this.m_dtTable.Columns.Remove(_col_pic2_back);
            this.m_dtTable.Columns.Remove(_col_pic3_change);
            this.m_dtTable.Columns.Remove(_col_pic3_back);
            // AcceptChanges marks every row of m_dtTable unchanged, including the marker and
            // backup edits made above.
            this.m_dtTable.AcceptChanges();
            #endregion

            _progressWindow.Close();

            // 에러 테이블이 null이 아니라면 에러를 보여줌.
            if (m_dtTable_Err != null)
            {
                if (m_dtTable_Err.Rows.Count > 0)
                {
                    // For 10 selected rows with 8 successes the summary reads "※ 처리대상 10건 중 8건
                    // 성공".
                    this.ShowErrDataTable("※ 처리대상 " + this.dataGrid1.SelectedItems.Count.ToString() + "건 중 " + _success.ToString() + "건 성공");
                }
                else
                {
                    FloatMsg.Show("※ 처리대상 " + this.dataGrid1.SelectedItems.Count.ToString() + "건 중 " + _success.ToString() + "건 성공", this, false);
                }
            }
            else
            {
                FloatMsg.Show("※ 처리대상 " + this.dataGrid1.SelectedItems.Count.ToString() + "건 중 " + _success.ToString() + "건 성공", this, false);
            }
        }

        /// <summary>
        /// 오류내역 있을 시 표출
        /// </summary>
        private void ShowErrDataTable(string _sMsg)
        {
            // The dialog is built with the argument 1 and gets the collected error rows and the
            // summary text.
            SLinkerErrDialog _ErrWindow = new SLinkerErrDialog(1)
            {
                m_dtTable = this.m_dtTable_Err,
                m_TotalMsg = _sMsg,
                Owner = this.Owner,
            };

            _ErrWindow.ShowDialog();
        }

        /// <summary>
        /// 오류내역 DataTable에 추가
        /// </summary>
        private void SetErrDataTable(DataRow _nRow,string _sMsg)
        {
            // The error table must already exist, as created by GetErrEmptyTable before the upload
            // loop.
            DataRow _ErrRow = m_dtTable_Err.NewRow();

            // The user-facing code1 is recorded, not the internal key, and the message puts the
            // company name and the upload error on separate lines.
            _ErrRow["code"] = _nRow["code1"].ToString();
            _ErrRow["msg"] = "거래처명: " + _nRow["comp_name"].ToString() + System.Environment.NewLine + _sMsg;

            // 테이블에 ROW 추가
            m_dtTable_Err.Rows.Add(_ErrRow);
        }

        /// <summary>
        /// 테이블에 칼럼 추가해서 DataTable 반환
        /// </summary>
        public static DataTable GetErrEmptyTable()
        {
            // DATATABLE 컬럼 데이터 정의
            DataTable _dtTable = new DataTable
            {
                Columns =
                {
                    new DataColumn("code", typeof(string)),
                    new DataColumn("msg", typeof(string))
                }
            };
            // Each call returns a new table with the two string columns "code" and "msg" that
            // SetErrDataTable fills.
            return _dtTable;

        }

        private void btnOfficeXCustomerMoveBalanceManage_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion "=== Business Functions ==="
    }
}
