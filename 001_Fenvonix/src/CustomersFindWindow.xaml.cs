/*
 * Shows a customer search dialog in which the user can search, pick one or several customers, and
 * add or edit a customer without leaving it. The constructor accepts any object as options and
 * falls back to a default Params. It then builds the table object, the per-window user configs,
 * the find-setup popup, and a FindWindowHelper that runs the grid queries and holds the results.
 * On Loaded, InitControls fills the combos, search fields and sort list; on ContentRendered, the
 * first query runs and the helper may close, select or open add-new at once. RefreshSheet joins a
 * WHERE fragment built from the options and combos with GetSelectSql's SELECT. In multi-select
 * mode, m_sCCodeList keeps the codes picked in earlier queries, and DataSelect merges them into
 * the result table.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Data;


namespace Fenvonix
{
    public partial class CustomersFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Options a caller passes in. A null or differently typed argument to the constructor is
        /// replaced by a default instance, so every property below starts from the value shown
        /// here.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            /// <summary>
            /// When false, RefreshSheet appends " AND a.hidden = 0" to the filter.
            /// </summary>
            public bool IsShowHiddenData { get; set; } = false;

            /// <summary>
            /// Chooses the table object, the balance column built in GetSelectSql, the biztype
            /// filter in RefreshSheet, and which save events SaveWindowHandler reacts to.
            /// </summary>
            public BizMode BizMode { get; set; } = BizMode.SALE;

            /// <summary>
            /// When true, InitControls fills the three category combos and RefreshSheet filters on
            /// them; when false, the category panel is collapsed and no category filter is added.
            /// </summary>
            public bool IsUseCustomerCategory {get; set;} = true;

            /// <summary>
            /// Office filter used unless IsPlayAutoYn is set. 0 means the logged-in user's office
            /// and a positive value means that office; both also match shared customers. A negative
            /// value adds no office filter. A positive value is also handed to the add window.
            /// </summary>
            public int Ocode {get; set;} = 0;

            /// <summary>
            /// Takes precedence over BizMode in RefreshSheet: only rows whose biztype is
            /// BizMode.BOTH are kept.
            /// </summary>
            public bool IsOnlyBizeModeBoth {get; set;} = false;

            public bool IsCheckOrdLoginID { get; set; } = false;
                
            /// <summary>
            /// Its only effect here is to put focus on txtFind once the window has rendered.
            /// </summary>
            public bool IsShortCutYn { get; set; } = false;
                
            public bool IsMakeTypeOnlyYn { get; set; } = false;

            /// <summary>
            /// When not empty, it is appended to the window title in square brackets.
            /// </summary>
            public string AddTitleName { get; set; } = string.Empty;

            public string MdeqCcode { get; set; } = string.Empty;

            public int iCustType { get; set; } = 0;

            /// <summary>
            /// When true, RefreshSheet also requires biztype to equal BizMode exactly, on top of
            /// the BuY/SALE exclusion.
            /// </summary>
            public bool IsCopyCustomer { get; set; }

            /// <summary>
            /// When true, RefreshSheet adds no office filter at all, whatever Ocode holds.
            /// </summary>
            public bool IsPlayAutoYn { get; set; } = false;
            
            //공유거래처만 체크
            public bool IsOnlyCustShare { get; set; } = false;

            //빠른접수 사용자만 체크
            public bool IsCheckQuickorderID { get; set; } = false;

            /// <summary>
            /// The find text is copied into txtFind by InitControls; the base receives an empty
            /// string as its second argument.
            /// </summary>
            public Params(string _findText = "") : base(_findText, "") {}
        }

        /// <summary>
        /// Does the querying and selection work for the grid: it holds the loaded table
        /// (m_dtTable), SelectedDataTable and the call type returned to callers.
        /// </summary>
        FindWindowHelper m_helper = null;


        CustomersFindWindow.Params m_parms { get; set; }
        /// <summary>
        /// Popup in which the user chooses the columns to search; the fields are registered in
        /// InitControls and it is closed in Window_Closing.
        /// </summary>
        MjWpfForms.FindSetupWindow m_FindSetupWindow = null;
        CustomersTable m_dbObject = null;
        IConfigManager m_cfgForm = null;
        IConfigManager m_cfgGrid = null;
        /// <summary>
        /// Created near the end of InitControls and closed in Window_ContentRendered once the first
        /// query has run.
        /// </summary>
        private WaitDialog m_Wait = null;
        /// <summary>
        /// Created only in multi-select mode by InitSpread, so the handlers that return on null
        /// treat null as single-select. It keeps the codes selected in earlier queries, because a
        /// requery reloads the grid and drops its selection.
        /// </summary>
        private List<string> m_sCCodeList = null;

        public CustomersFindWindow(object _parms)
        {
            InitializeComponent();

            if (_parms == null || !(_parms is CustomersFindWindow.Params))
            {
                m_parms = new CustomersFindWindow.Params();
            }
            else
            {
                m_parms = (CustomersFindWindow.Params)_parms;
            }

            // The class name is the config key, so settings are stored per window type. The grid
            // config and the find-setup config are keyed from the form config's ID, the latter
            // with a "_FindSetup" suffix.
            string cfgKey = this.GetType().Name;
            m_dbObject = new CustomersTable(GVar.Db, m_parms.BizMode);

            m_cfgForm = GMod.GetUserConfig(cfgKey);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            this.m_FindSetupWindow = new MjWpfForms.FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(this.m_cfgForm.GetID() + "_FindSetup"));

            // The "a" alias passed here matches the alias that GetSelectSql and the find-setup
            // fields use for the customers table.
            m_helper = new FindWindowHelper(this,
                this.dataGrid1,
                this.m_dbObject.GetTitle(),
                this.m_dbObject,
                this.m_FindSetupWindow,
                this.m_cfgForm,
                "a");

            if(m_parms.AddTitleName != String.Empty)
            {
                this.Title = this.Title + " [" + m_parms.AddTitleName + "]";
            }

            GMod.WindowLoadedCommon(this, m_cfgForm);

            // The default style key of btnNameOrAlias is read before the theme is applied and set
            // again afterwards on both btnNameOrAlias and btnFindSetup, so btnFindSetup ends up
            // with btnNameOrAlias's key.
            if(m_parms.ThemeName != string.Empty)
            {
                var _btnNameOrAliasStyle = DevExpress.Xpf.Core.DefaultStyleKeyHelper.GetDefaultStyleKey(this.btnNameOrAlias);
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(this, m_parms.ThemeName);

                DevExpress.Xpf.Core.DefaultStyleKeyHelper.SetDefaultStyleKey(this.btnNameOrAlias, _btnNameOrAliasStyle);
                DevExpress.Xpf.Core.DefaultStyleKeyHelper.SetDefaultStyleKey(btnFindSetup, _btnNameOrAliasStyle);
            }
        }

        #region Form Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A false result from InitControls closes the window before it is shown in use.
            if (!InitControls())
                Close();
        }

        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(this.m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.TableViewBasic, MjDataGrid.CustomSummaryType.Decimal, true, null, false);

            // Multi-select creates the list of remembered codes. Single-select lets the helper set
            // up one-row selection and hides the dpSelect panel, which holds the multi-select
            // controls.
            if (this.m_parms.IsAllowMultiSelect)
            {
                this.m_sCCodeList = new List<string>();
            }
            else
            {
                m_helper.InitOneSelectGrid();

                this.dpSelect.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Formats cur_bal, the balance alias built in GetSelectSql, with the number of
            // decimals taken from the database config.
            this.dataGrid1.SetColumnTypeNumber("cur_bal", GVar.ConfigDB.OptAmtDecNum);
        }


        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs with _isFirstQuery set, while the wait dialog created in
            // InitControls is still open.
            RefreshSheet(true);
            
            if (m_Wait != null)
            {
                m_Wait.Close();
                m_Wait = null;
            }

            // The helper can end the dialog right away. CLOSE closes it and SELECTED returns the
            // selection. SHOW_ADDNEW opens the add window, selects the new row only if it was
            // saved, and closes either way. Any other result falls through to the focus handling
            // below.
            switch (m_helper.FormShownCommon(m_parms))
            {
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    return;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    return;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    if(DataAdd()) DataSelect();
                    this.Close();
                    return;
            }

            if (m_parms.IsShortCutYn)
            {
                this.txtFind.Focus();
            }

            // Focuses the find box when "기본커서사용여부" is true and "기본커서위치" is 0. Boolean.Parse throws
            // if the stored value is not a boolean literal.
            if (Boolean.Parse(this.m_cfgForm.GetValue("기본커서사용여부", false.ToString())) == true && GMod.ConvertToInt(this.m_cfgForm.GetValue("기본커서위치", "0")) == 0)
            {
                this.txtFind.Focus();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The popup is closed, then the window config is saved, then the grid layout is saved.
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon(this, m_cfgForm);

            this.dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 adds, F3 edits and F5 queries, each only with no modifier key held. F4 is matched
            // but not marked handled, so it goes on to other handlers.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }

                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }

                    break;
                case Key.F4:
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }

                    break;
            }
        }

        #endregion

        #region Controls Events

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Records the current grid selection before the requery; RefreshSheet calls
            // SetCCodeList again, which adds no duplicates.
            SetCCodeList();
            RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }


        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The focused handle may be negative when nothing is focused; DataEdit then gets a
            // null key from the helper and shows a message.
            DataEdit(this.dataGrid1.View.FocusedRowHandle);
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(this.btnFindSetup, HorizontalAlignment.Center);
        }

        private void btnNameOrAlias_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("화면에 표시될 때, 거래처가 상호명으로 표기됩니다.(미체크시 거래처 약칭 표기)", GMod.GetApplicationProductName());          
        }

        private void cmbCustCateCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty for the first selection a combo receives, so filling the
            // combos does not start a query; only a change from an earlier value does.
            if (e.RemovedItems.Count == 0) return;

            ControlsUtil.PerformClick(btnQuery);
        }

        private void cmbCustCateCode2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            ControlsUtil.PerformClick(btnQuery);
        }

        private void cmbCustCateCode3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            ControlsUtil.PerformClick(btnQuery);
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only left-button double clicks select; other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left) return;

            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter selects the focused row instead of the grid's own Enter handling.
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnSelect);
                e.Handled = true;
            }
           
            // Up and Down wrap around and are marked handled so the grid does not move a second
            // time. With 5 rows, Down on handle 4 goes to handle 0 and Up on handle 0 goes to
            // handle 4.
            if (e.Key == Key.Up)
            {
                if (this.dataGrid1.View.FocusedRowHandle == 0)
                {
                    this.dataGrid1.View.MoveLastRow();
                }
                else
                {
                    this.dataGrid1.View.MovePrevRow();
                }

                e.Handled = true;
            }

            if (e.Key == Key.Down)
            {
                if (this.dataGrid1.View.FocusedRowHandle == this.dataGrid1.VisibleRowCount - 1)
                {
                    this.dataGrid1.View.MoveFirstRow();
                }
                else
                {
                    this.dataGrid1.View.MoveNextRow();
                }

                e.Handled = true;
            }            
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the find box runs the same query path as F5 and the query button.
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        #endregion

        #region Set Controls Util
        private bool InitControls()
        {
            if (m_parms.IsUseCustomerCategory)
            {
                FillComboBoxUtil.Fill(cmbCustCateCode, CustomerCategoryTable.GetFillComboBoxData("customer_category"), "분류1");
                FillComboBoxUtil.Fill(cmbCustCate2Code, CustomerCategoryTable.GetFillComboBoxData("customer_category2"), "분류2");
                FillComboBoxUtil.Fill(cmbCustCate3Code, CustomerCategoryTable.GetFillComboBoxData("customer_category3"), "분류3");
            }
            else
            {
                pnlCustCateCode.Visibility = Visibility.Collapsed;
            }

            // The search limit box reads its settings from the form config; btnOption_Click calls
            // this again after the options change.
            this.searchLimitBox.Setting(this.m_cfgForm);

            // Defaults to "True" when nothing is stored; chkViewCName_Click writes the value back
            // at once.
            this.chkViewCName.IsChecked = Boolean.Parse(this.m_cfgForm.GetValue("거래처검색_상호명보기", true.ToString()));

            // Sets up the grid and the selection mode, which creates m_sCCodeList in multi-select
            // mode, before the search fields are registered.
            InitSpread();

            // ----- 찾기설정 및 필드값 Setting
            m_FindSetupWindow.AddA("a.code1", "코드", MjWpfForms.FindSetupWindow.OperatorType.RightLike, true);
            // Each AddA registers a column with a label, a match operator and a flag. Codes use
            // RightLike and the text fields use AllLike, and only the first four fields, starting
            // with a.code1, pass true.
            m_FindSetupWindow.AddA("a.code2", "관리코드", MjWpfForms.FindSetupWindow.OperatorType.RightLike, true);
            m_FindSetupWindow.AddA("a.comp_name", "상호", MjWpfForms.FindSetupWindow.OperatorType.AllLike, true);
            m_FindSetupWindow.AddA("a.comp_alias", "약칭", MjWpfForms.FindSetupWindow.OperatorType.AllLike, true);
            m_FindSetupWindow.AddA("a.ceo_name", "대표자명", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.telno", "전화번호", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.hpno", "휴대전화", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.faxno", "팩스번호", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.comp_sn", "사업자번호", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.addr_m", "주소", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.addr_d", "번지", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.remarks", "비고", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.memo", "메모", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);
            m_FindSetupWindow.AddA("a.cust_accountholder", "예금주", MjWpfForms.FindSetupWindow.OperatorType.AllLike, false);            
            m_FindSetupWindow.LoadRecentSetting(); // 사용자 옵션의 최종 사용 찾기 설정 값 로딩             
            m_FindSetupWindow.Owner = this;

            // 초기값
            this.txtFind.Text = m_parms.FindText;
                        
            // Shown while the first query runs; Window_ContentRendered closes it.
            m_Wait = new WaitDialog(this, "거래처 검색중...");

            // 데이터 정렬 기준

            List<KeyValuePair<int, string>> _OrderBYList = new List<KeyValuePair<int, string>>();

            // Indices 0 to 3 match the branches in RefreshSheet; any other index falls to category
            // order.
            _OrderBYList.Add(new KeyValuePair<int, string>(0, "코드순"));
            _OrderBYList.Add(new KeyValuePair<int, string>(1, "이름순"));
            _OrderBYList.Add(new KeyValuePair<int, string>(2, "관리코드순"));
            _OrderBYList.Add(new KeyValuePair<int, string>(3, "분류1"));

            this.cmbOrderBY.ItemsSource = _OrderBYList;
            // int.Parse on the stored "거래처검색_정렬구분", defaulting to "0". With no earlier selection,
            // the SelectionChanged this raises has no removed items, so
            // cmbOrderBY_SelectionChanged returns without saving or querying.
            this.cmbOrderBY.SelectedIndex = int.Parse(this.m_cfgForm.GetValue("거래처검색_정렬구분", "0"));
                
            return true;
        }

        #endregion

        #region  Refresh Controls
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // Saves the grid's current selection into m_sCCodeList before the grid is reloaded.
            SetCCodeList();

            // Every condition starts with " AND", so the fragment only makes sense appended after
            // an existing WHERE. GetSelectSql also puts it inside each of its union branches.
            String _strWHERE = string.Empty;

            if (m_parms.IsShowHiddenData == false)
            {
                _strWHERE += " AND a.hidden = 0";
            }

            // With BizMode.SALE, for example, the filter becomes " AND a.biztype <> " plus the BUY
            // value, which leaves SALE and BOTH partners. BOTH without IsOnlyBizeModeBoth adds no
            // biztype filter.
            if (m_parms.IsOnlyBizeModeBoth)
            {
                _strWHERE += $" AND a.biztype = {((int)BizMode.BOTH)}";
            }
            else if(m_parms.BizMode == BizMode.BUY)
            {
                _strWHERE += $" AND a.biztype <> {((int)BizMode.SALE)}";
            }
            else if(m_parms.BizMode == BizMode.SALE)
            {
                _strWHERE += $" AND a.biztype <> {((int)BizMode.BUY)}";
            }
            
            // Keeps customers of one office plus any with custshare set. Ocode 0 uses the
            // logged-in user's office code.
            if(m_parms.IsPlayAutoYn == false)
            {
                if(m_parms.Ocode == 0)
                {
                    _strWHERE += $" AND (a.ocode = {GVar.LoginUser.OfficeCode} OR a.custshare = true)";
                }
                else if(m_parms.Ocode > 0)
                {
                    _strWHERE += $" AND (a.ocode = {m_parms.Ocode} OR a.custshare = true)";
                }
            }

            // Index 0 adds no filter; a later entry filters on its SelectedValue, inserted into
            // the SQL as it is.
            if (m_parms.IsUseCustomerCategory  && this.cmbCustCateCode.SelectedIndex > 0)
            {
                _strWHERE += $" AND a.cust_cate_code = {this.cmbCustCateCode.SelectedValue}";
            }

            if (m_parms.IsUseCustomerCategory && this.cmbCustCate2Code.SelectedIndex > 0)
            {
                _strWHERE += $" AND a.cust_cate2_code = {this.cmbCustCate2Code.SelectedValue}";
            }

            if (m_parms.IsUseCustomerCategory && this.cmbCustCate3Code.SelectedIndex > 0)
            {
                _strWHERE += $" AND a.cust_cate3_code = {this.cmbCustCate3Code.SelectedValue}";
            }

            if (m_parms.IsCopyCustomer)
            {
                _strWHERE += $" AND a.biztype = {(int)m_parms.BizMode}";        
            }

            // Applies only when the database config enables AddonCustShare and the caller asked
            // for shared customers only.
            if(GVar.ConfigDB.AddonCustShare && m_parms.IsOnlyCustShare)
            {
                _strWHERE += $" AND a.custshare = 1";        
            }
            
            string _orderByString = string.Empty;

            // Each sort choice falls back to further columns to break ties; index 3 or any other
            // index sorts by category 1 code and then code1.
            if (this.cmbOrderBY.SelectedIndex == 0)
            {
                _orderByString = " a.code1, a.comp_alias, a.comp_name";
            }
            else if (this.cmbOrderBY.SelectedIndex == 1)
            {
                _orderByString = " a.comp_alias, a.comp_name, a.code";
            }
            else if (this.cmbOrderBY.SelectedIndex == 2)
            {
                _orderByString = " a.code2, a.code1, a.comp_alias, a.comp_name";
            }
            else
            {
                _orderByString = " a.cust_cate_code, a.code1";
            }

            string _orderByDesc = string.Empty;

            // Reads the "검색시공백무시" option, defaulting to false, and passes it to the helper with
            // the search-space option from the database config.
            bool _IsNonSpaceOption = bool.Parse(this.m_cfgForm.GetValue("검색시공백무시", "False"));

            // The helper receives the full SQL and the bare fragment, the find text, the limit
            // box, the sort, "a.code" as key, the remembered codes, the selected-only flag and the
            // space options.
            m_helper.RefreshSheetCommon(this.GetSelectSql(_strWHERE), _strWHERE, this.txtFind.Text, searchLimitBox, _isFirstQuery, _orderByString, false, _orderByDesc, "a.code", m_sCCodeList, this.chkSelectedOnly.IsChecked.Value, _IsNonSpaceOption, false, GVar.ConfigDB.OptSearchSpaceCut, true);
        }

        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reloads a single row by code, using the SELECT without any filter fragment.
            m_helper.RefreshSheetRowCommon(GetSelectSql(), _code, _savemode, string.Empty, false, false, 1);
        }

        #endregion

        #region Customer Grid Properties (Contents, Query, Edit Info)
        // 그리드 컨텐츠 표시 쿼리
        // 참조 Table Map : A -> customers, B -> customer_category, C -> customer_caregoty2, D -> customer_category3
        private string GetSelectSql(string @where = "")
        {
            string _sql = string.Empty;

            // The grid columns are all customer fields, the three category names, and cur_bal.
            // cur_bal is cur_arrear for BUY, cur_recvbl for SALE, and their difference for BOTH:
            // 500 receivable and 200 arrear give 300.
            _sql = "SELECT ";
            _sql += " a.*";
            _sql += ", b.name AS cust_cate_name";
            _sql += ", c.name AS cust_cate2_name";
            _sql += ", d.name AS cust_cate3_name";

            switch (m_parms.BizMode)
            {
                case BizMode.BUY:
                    _sql += ", a.cur_arrear";
                    break;
                case BizMode.SALE:
                    _sql += ", a.cur_recvbl";
                    break;
                case BizMode.BOTH:
                    _sql += ", a.cur_recvbl - cur_arrear";
                    break;
            }

            _sql += " AS cur_bal ";

            // 무거래 업체 검색 제외 여부
            if (!bool.Parse(this.m_cfgForm.GetValue("무거래업체검색제외", "False")))
            {
                // With "무거래업체검색제외" off, every customer is a candidate.
                _sql += " FROM customers AS a ";
            }
            else
            {
                string parm_미거래업체기준 = string.Empty;

                // Cutoff by option: 0 is one month back, 1 is three months, 2 is six months, 3 is
                // one year and 4 is two years; any other value is one year. Run on the 15th of a
                // month, option 1 gives the 15th three months earlier, formatted yyyy-MM-dd.
                switch (GMod.ConvertToInt(this.m_cfgForm.GetValue("무거래업체검색제외_기간", "0")))
                {
                    case 0:
                        parm_미거래업체기준 = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd"); 
                        break;
                    case 1:
                        parm_미거래업체기준 = DateTime.Now.AddMonths(-3).ToString("yyyy-MM-dd");
                        break;
                    case 2:
                        parm_미거래업체기준 = DateTime.Now.AddMonths(-6).ToString("yyyy-MM-dd");
                        break;
                    case 3:
                        parm_미거래업체기준 = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd") ;
                        break;
                    case 4:
                        parm_미거래업체기준 = DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd");
                        break;
                    default:
                        parm_미거래업체기준 = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
                        break;

                }

                // The derived table, again aliased a, holds customers with a sale, sales order,
                // purchase or purchase order on or after the cutoff in the user's office. UNION
                // DISTINCT drops customers found by more than one branch, and the filter fragment
                // is applied inside each branch.
                _sql += $" FROM (";
                _sql += $" SELECT a.*";
                _sql += $" FROM customers AS a";
                _sql += $" LEFT JOIN(SELECT midx, ccode FROM sale_m WHERE dealdate >= '{parm_미거래업체기준}' AND ocode = {GVar.LoginUser.OfficeCode} GROUP BY ccode) AS s ON a.code = s.ccode";
                _sql += $" WHERE s.midx IS not NULL {where}";
                _sql += $" GROUP BY a.code";
                _sql += $" UNION DISTINCT";
                _sql += $" SELECT a.*";
                _sql += $" FROM customers AS a";
                _sql += $" LEFT JOIN(SELECT midx, ccode FROM sale_ord_m WHERE orddate >= '{parm_미거래업체기준}' AND ocode = {GVar.LoginUser.OfficeCode} GROUP BY ccode) AS so ON so.ccode = a.code";
                _sql += $" WHERE so.midx IS NOT NULL {where}";
                _sql += $" GROUP BY a.code";
                _sql += $" UNION DISTINCT";
                _sql += $" SELECT a.*";
                _sql += $" FROM customers AS a";
                _sql += $" LEFT JOIN(SELECT midx, ccode FROM buy_m WHERE dealdate >= '{parm_미거래업체기준}' AND ocode = {GVar.LoginUser.OfficeCode} GROUP BY ccode) AS b ON a.code = b.ccode";
                _sql += $" WHERE b.midx IS not NULL {where}";
                _sql += $" GROUP BY a.code";
                _sql += $" UNION DISTINCT";
                _sql += $" SELECT a.*";
                _sql += $" FROM customers AS a";
                _sql += $" LEFT JOIN(SELECT midx, ccode FROM buy_ord_m WHERE orddate >= '{parm_미거래업체기준}' AND ocode = {GVar.LoginUser.OfficeCode} GROUP BY ccode) AS bo ON bo.ccode = a.code";
                _sql += $" WHERE bo.midx IS NOT NULL {where}";
                _sql += $" GROUP BY a.code";
                _sql += $" ORDER BY code) AS a ";

            }

            // These are inner joins, so a customer whose category codes have no row in all three
            // category tables is not returned.
            _sql += " INNER JOIN customer_category AS b ON a.cust_cate_code = b.code ";
            _sql += " INNER JOIN customer_category2 AS c ON a.cust_cate2_code = c.code ";
            _sql += " INNER JOIN customer_category3 AS d ON a.cust_cate3_code = d.code ";

            return _sql;
        }
        #endregion

        #region Select One Data Controls Func
        /// <summary>
        /// The result row in single-select mode comes from the helper.
        /// </summary>
        public DataRow GetResultRow() { return m_helper.GetResultRowCommon(); }

        /// <summary>
        /// In multi-select mode this is the table that DataSelect fills.
        /// </summary>
        public DataTable GetResultTable() { return m_helper.SelectedDataTable; }
        #endregion

        #region CallType Func
        public string GetResultCallType()
        {
            return m_helper.CallType;
        }

        #endregion
        
        #region DirectiveFunctions
        private bool DataSelect()
        {
            // Single-select leaves the whole selection to the helper.
            if (!m_parms.IsAllowMultiSelect) { return m_helper.DataSelectCommon(); }

            // When nothing is selected and nothing is remembered, the focused row is selected
            // instead; with no focused row, a message is shown and the dialog stays open.
            if (this.dataGrid1.SelectedItems.Count == 0 &&
                this.m_sCCodeList.Count == 0)
            {
                if(this.dataGrid1.View.FocusedRowHandle < 0)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }
                else
                {
                    this.dataGrid1.SelectItem(this.dataGrid1.View.FocusedRowHandle);
                }
            }

            // Clone copies only the schema, giving an empty table with the same columns for
            // ImportRow.
            this.m_helper.SelectedDataTable = this.m_helper.m_dtTable.Clone();

            foreach (DataRowView _gridRow in this.dataGrid1.SelectedItems)
            {
                // Rows.Find searches by primary key, so this depends on m_dtTable having a key
                // matching KeyField.
                string _rowKey = _gridRow.Row[m_dbObject.KeyField].ToString();

                // Remembered codes are matched on the "code" column, not on KeyField.
                if (this.m_sCCodeList.Contains(_gridRow.Row["code"].ToString())) continue;

                this.m_helper.SelectedDataTable.ImportRow(this.m_helper.m_dtTable.Rows.Find(_rowKey));
            }

            // Partners remembered from earlier queries are loaded again with their own query
            // because they may no longer be in the grid's current table. A partner that is both
            // remembered and still selected in the grid is imported only once, here.
            if (this.m_sCCodeList != null && this.m_sCCodeList.Count > 0)
            {
                string _Sql = GetSelectSql();

                string _ccodeList = string.Empty;

                // Joins the codes with commas and no quotes: ["10","25"] gives " WHERE a.code in
                // (10,25)" after the full SELECT.
                foreach (string _code in this.m_sCCodeList)
                {
                    if (_ccodeList != "")
                    {
                        _ccodeList += ",";
                    }

                    _ccodeList += _code;
                }

                _Sql += string.Format("{0}WHERE a.code in ({1})", " ", _ccodeList);

                DataTable _allCheckItems = GVar.Db.GetDataTable(_Sql);

                foreach (DataRow _row in _allCheckItems.Rows)
                {
                    this.m_helper.SelectedDataTable.ImportRow(_row);
                }
            }

            
            // Setting DialogResult to true ends a modal ShowDialog with a true result.
            this.DialogResult = true;

            this.Close();

            return true;
        }

        private bool DataAdd()
        {
            // The save window starts in add mode with the search text as default text.
            // CallerHandler lets it report saves to SaveWindowHandler while it is open.
            var _saveWindow = new CustomersSaveWindow(m_parms.BizMode, SaveMode.ADDNEW);
            _saveWindow.Owner = this;
            _saveWindow.AddNewDefaultText = this.txtFind.Text;
            _saveWindow.CallerHandler = new SaveCustomerWindowDelegate(SaveWindowHandler);

            if (m_parms.Ocode > 0)
                _saveWindow.Ocode = m_parms.Ocode;

            // Anything but an explicit true, such as cancel or closing the window, leaves the grid
            // unchanged and returns false.
            if (_saveWindow.ShowDialog() != true)
            {
                return false;
            }

            string _code = _saveWindow.Code;

            // Only the new customer's row is reloaded, not the whole grid.
            RefreshSheetRow(_code, SaveMode.ADDNEW);

            return true;
        }

        private bool DataEdit(int selectedRowHandle)
        {
            // The helper returns null when the handle has no row; this covers a negative
            // FocusedRowHandle.
            string _code = m_helper.GetRowKey(selectedRowHandle);

            if (_code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            var _saveWindow = new CustomersSaveWindow(m_parms.BizMode, SaveMode.EDIT);
            // The edit window is owned by this dialog's owner, not by this dialog.
            _saveWindow.Owner = Owner;
            _saveWindow.Code = _code;

            if (_saveWindow.ShowDialog() != true)
            {
                return false;
            }

            RefreshSheetRow(_code, SaveMode.EDIT);

            return true;
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode, BizMode _bizMode)
        {
            // Saves for another biz mode are ignored. Matching saves are always reloaded as
            // ADDNEW, whatever _saveMode says.
            if(_bizMode == m_parms.BizMode)
            {
                RefreshSheetRow(_code, SaveMode.ADDNEW);
            }
        }
        #endregion

        private void chkViewCName_Click(object sender, RoutedEventArgs e)
        {
            // The choice is stored as soon as it is clicked and is read again the next time the
            // window opens.
            m_cfgForm.SetValue("거래처검색_상호명보기", this.chkViewCName.IsChecked.ToString());
        }

        private void cmbOrderBY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0) return;

            // Stores the sort choice before the requery, so InitControls restores it next time.
            m_cfgForm.SetValue("거래처검색_정렬구분", this.cmbOrderBY.SelectedIndex.ToString());

            ControlsUtil.PerformClick(btnQuery);
        }

        private void SetCCodeList()
        {
            // Does nothing in single-select mode.
            if (m_sCCodeList == null) return;

            foreach (DataRowView _row in this.dataGrid1.SelectedItems)            
            {
                // The IndexOf check keeps each code in the list only once.
                if(m_sCCodeList.IndexOf(((DataRowView)_row).Row["code"].ToString()) < 0)
                {
                    m_sCCodeList.Add(((DataRowView)_row).Row["code"].ToString());
                }
            }
        }

        private void chkSelectedOnly_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();

            // The label shows the remembered codes plus the rows now selected in the grid.
            this.lblSelectCount.Content = (this.m_sCCodeList.Count + this.dataGrid1.SelectedItems.Count).ToString();
        }

        private void btnTrun_Click(object sender, RoutedEventArgs e)
        {
            // Inverts the selection: it collects the selected codes, selects everything, then
            // unselects the collected rows. With 5 visible rows and rows 1 and 3 selected, rows 0,
            // 2 and 4 end up selected. With nothing selected, every row ends up selected.
            var arrCode = new List<string>();

            foreach (DataRowView _gridRow in this.dataGrid1.SelectedItems)
            {
                arrCode.Add(_gridRow.Row["code"].ToString());
            }

            this.dataGrid1.SelectAll();

            if (arrCode.Count > 0)
            {                
                for(var i = 0; i <  this.dataGrid1.VisibleRowCount; i++)
                {
                    if(arrCode.IndexOf((this.dataGrid1.GetCellValue(i, "code")).ToString()) >= 0)
                    {
                        this.dataGrid1.UnselectItem(i);
                    }
                }
              
            }

            this.lblSelectCount.Content = (this.m_sCCodeList.Count + this.dataGrid1.SelectedItems.Count).ToString();
        }

        private void btnDeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears both the remembered codes and the grid's own selection, so the count drops to
            // zero.
            this.m_sCCodeList.Clear();

            this.dataGrid1.UnselectAll();

            this.lblSelectCount.Content = "0";
        }

        private void dataGrid1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // In single-select mode there is no count to update.
            if (this.m_sCCodeList == null) return;

            this.lblSelectCount.Content = (this.m_sCCodeList.Count + this.dataGrid1.SelectedItems.Count).ToString();
        }

       

        private void dataview_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            if (this.m_sCCodeList == null) return;

            // The count label is refreshed only when the event's ControllerRow is negative; mouse
            // selections update it in dataGrid1_MouseLeftButtonUp.
            if(e.ControllerRow < 0)
            {
                this.lblSelectCount.Content = (this.m_sCCodeList.Count + this.dataGrid1.SelectedItems.Count).ToString();
            }
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            // The option window edits m_cfgForm directly. On OK only the limit box is reloaded
            // here; other options, such as "무거래업체검색제외", are read again when the next query builds
            // its SQL.
            bool? result = new CustomersFindOptionWindow(m_cfgForm) { Owner = this }.ShowDialog();
            if(result != true) return;

            searchLimitBox.Setting(m_cfgForm);
        }

    }
}
