using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;


namespace Fenvonix
{
    public partial class FixPresetFindWindow : Window, IFindWindow
    {
        #region [class Params 파라미터 클래스 : 외부에서 입력되는 파라미터 정리]

        /// <summary>
        /// Carries the caller's options into the window; the window constructor takes it from an
        /// object argument and builds a default instance when that argument is null or of another
        /// type.
        /// </summary>
        public new class Params : FindWindowParamsBase
        /**
         @class Params 파라미터 클래스
        */
        {
            public bool IsShowHiddenData { get; set; }   // 은닉항목 자료도 보이게 할 지
            /// <summary>
            /// A value of 0 or less makes the window use the logged-in user's office code instead,
            /// both for m_iOcode in the constructor and for the office conditions in
            /// DataSelectEmpty and DataSelectSet.
            /// </summary>
            public int Ocode { get; set; }   // 해당 사무소 코드
            public string ParentName { get; set; }  // 부모 화면 명
            /// <summary>
            /// Takes effect only together with a non-empty ParentName; the window then loads an
            /// extra config named "&lt;form config ID&gt;_&lt;ParentName&gt;" into
            /// m_cfgForm_Parent.
            /// </summary>
            public bool UseParentConfig { get; set; } // 부모화면 config 기준 사용 여부
            /// <summary>
            /// 파라미터 생성자
            /// </summary>
            public Params(string _findText = "")
                : base(_findText)
            {

                Ocode = 0;
                IsShowHiddenData = false;
                // IsAllowAddNew copies whatever IsAllowProdAddNew holds once the base constructor
                // has run, so a later change to IsAllowProdAddNew does not update it.
                if (IsAllowProdAddNew)
                {
                    IsAllowAddNew = true;
                }
                else
                {
                    IsAllowAddNew = false;
                }

                ParentName = string.Empty;
                UseParentConfig = false;
            }

            /// <summary>
            /// 정비품목에서 쓰이는 임의항목 추가가능 여부
            /// </summary>
            public bool IsRememberProd { get; set; }
        }
        #endregion
        
        /// <summary>
        /// Turns stored strings such as "230" or the fixed "8" into GridLength values for the tree
        /// column width in ExpanderTree.
        /// </summary>
        GridLengthConverter m_glc = new GridLengthConverter();

        #region [Class global variable 전역변수 선언부]

        /// <summary>
        /// Never null once the constructor has finished, so the handlers read it without null
        /// checks.
        /// </summary>
        FixPresetFindWindow.Params m_parms;   // 파라미터

        /// <summary>
        /// Owns m_dtTable (the rows bound to the grid) and SelectedDataTable (what the caller
        /// receives); most query, row-key and result work is delegated to it.
        /// </summary>
        FindWindowHelper m_helper;

        FindSetupWindow m_FindSetupWindow;   // 검색설정창
        /// <summary>
        /// Its KeyField names the column that GetRowKey and SeletedDataImport read as the row key.
        /// </summary>
        FixPresetTable m_dbObject;

        IConfigManager m_cfgForm;   // 메인 설정    
        IConfigManager m_cfgGrid;   // 그리드 설정

        /// <summary>
        /// Office code put into the detail join of the query: Params.Ocode when it is positive,
        /// otherwise the login user's office.
        /// </summary>
        int m_iOcode;
        /// <summary>
        /// True when any row is selected and false when none is; dataGrid1_SelectedItemChanged
        /// writes it and dataGrid1_SelectionChanged reads it for changes that do not name a single
        /// row.
        /// </summary>
        bool m_bAllSelected;  // 모두 선택여부
        /// <summary>
        /// True only when the selected count equals the row count of m_helper.m_dtTable, e.g. 10 of
        /// 10 rows; 9 of 10 leaves it false.
        /// </summary>
        bool m_bAllSelected_Real;  // 모두 선택여부
        Stopwatch sw1 = new Stopwatch();  // 스탑워치

        // 트리
        TreeDataObject _dataRoot;   // 트리 root
        /// <summary>
        /// Flat list of every tree node in insertion order; CreateAndAddNode uses a row's
        /// parent_code as an index into this list, so a parent must be added before its children.
        /// </summary>
        ObservableCollection<TreeDataObject> _dataList;     // 트리 리스트
        /// <summary>
        /// Reset to 0 by RefreshTree and raised to 1 after the "all categories" node is added.
        /// </summary>
        int _currentId;             // 현재 아이디
        /// <summary>
        /// Set while the combo is changed on the tree's behalf, or by the category popup;
        /// cmbFix_SelectionChanged returns early while it is true, and trvProt_SelectedItemChanged
        /// consumes it once.
        /// </summary>
        bool m_NoSelTreeYn;
        /// <summary>
        /// Set while code moves the tree selection to match the combo, so
        /// trvProt_SelectedItemChanged returns without starting another query.
        /// </summary>
        bool m_NoSelComboYn;

        /// <summary>
        /// Selections remembered across re-queries, keyed by preset code with the grid's
        /// DataRowView as value; InitSpread creates it only in multi-select mode, and closing, the
        /// Close button and DataSelect all clear it.
        /// </summary>
        public Dictionary<int, DataRowView> m_SelectedItems;
        
        // 화면해상도 가져오기
        System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
        /// <summary>
        /// Public property of the window; it is not read or written anywhere in this class.
        /// </summary>
        public DataTable m_dtFind { get; set; }
        /// <summary>
        /// First result table seen while remembering selections; SeletedDataImport with type 2
        /// looks rows up here, and ImportRow queries the database when a code is missing from it.
        /// </summary>
        private DataTable m_AllDataTable;
        /// <summary>
        /// Visible index of the last clicked column header; together with bSortChanged, a value
        /// above 0 makes the next dataGrid1_SelectionChanged call return without doing anything.
        /// </summary>
        int iVisibleIndex = -1;
        /// <summary>
        /// Flipped on by the first Left or Right key in the grid and consumed by
        /// dataview_ShownEditor, which then skips its select-all once.
        /// </summary>
        bool bShowEditorFirst = false;
        /// <summary>
        /// Copied into m_parms.IsFilterCCode just before FormShownCommon reads the parameters.
        /// </summary>
        bool m_bFilterCCode = false;
        /// <summary>
        /// Makes dataview_GotFocus open the active editor only the first time the grid gets focus
        /// while it has rows.
        /// </summary>
        bool bGotFocusFirst = false;
        /// <summary>
        /// Work-area height taken once at construction; Window_StateChanged applies it as MaxHeight
        /// when the window is maximized.
        /// </summary>
        double m_dMaxHeight;
        /// <summary>
        /// Read from the config key 정비항목등록순서; DataSelect uses it to pick the order rows are copied:
        /// 0 keeps selection order, 1 and 2 sort, any other value copies nothing in the
        /// multi-select branches.
        /// </summary>
        int m_iSelectSort;
        /// <summary>
        /// Title captured the first time the selection changes, so the " | (count)" suffix is
        /// rebuilt from it each time instead of being appended again and again.
        /// </summary>
        private string mTitle;
        /// <summary>
        /// Written into the set_cnt column of every row that DataSelectSet imports.
        /// </summary>
        int m_iSet_Cnt = 0;
        /// <summary>
        /// While true, the Remove branch of dataGrid1_SelectionChanged returns before touching
        /// m_SelectedItems.
        /// </summary>
        bool m_bUnSelectRow = false;
        private IConfigManager m_cfgForm_Parent;
        /// <summary>
        /// False until RefreshSheet has finished once; cmbViewTree_SelectionChanged re-expands the
        /// tree only after that, so restoring the combo index in Window_Loaded does not reshape the
        /// tree.
        /// </summary>
        bool Search_type;
        #endregion

        /// <summary>
        /// 클래스 생성자
        /// </summary>
        public FixPresetFindWindow(object _parms)
        {
            // Must run first, because everything below touches named controls such as dataGrid1.
            InitializeComponent();

            // Taken once here; it is not refreshed later if the work area changes.
            m_dMaxHeight = SystemParameters.WorkArea.Height;

            // 파라미터 정비

            if (_parms == null || !(_parms is Params))
            {
                m_parms = new Params("");
            }
            else
            {
                m_parms = (Params)_parms;
            }

            string sRow = string.Empty;
            sRow = this.GetType().Name;
            // The runtime type name becomes the config key, so each window class gets its own
            // stored settings.
            m_dbObject = new FixPresetTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(sRow, (int)UserConfigSaveType.IniFile);
            // The grid layout config is keyed by the form config's ID, which ties the two
            // together.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            if (m_parms.UseParentConfig && !string.IsNullOrEmpty(m_parms.ParentName))
            {
                m_cfgForm_Parent = GMod.GetUserConfig(m_cfgForm.GetID() + "_" + m_parms.ParentName, (int)UserConfigSaveType.IniFile);
            }
            else
            {
                m_cfgForm_Parent = null;
            }

            // The search-setup window gets its own config, stored under the form config ID plus
            // "_FindSetup".
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", (int)UserConfigSaveType.IniFile));
            // Built after m_dbObject, m_FindSetupWindow and m_cfgForm, because all three are
            // handed to the helper.
            m_helper = new FindWindowHelper(this, this.dataGrid1, "정비항목", m_dbObject, m_FindSetupWindow, m_cfgForm);

            // A positive office code from the caller overrides the login office for every query
            // built from m_iOcode.
            if (m_parms.Ocode > 0)
            {
                m_iOcode = m_parms.Ocode;
            }
            else
            {
                m_iOcode = GVar.LoginUser.OfficeCode;
            }
            
            m_bAllSelected = false;
            m_bAllSelected_Real = false;
            m_NoSelTreeYn = false;
            m_NoSelComboYn = false;
            m_bFilterCCode = false;

            // The common load step gets the form config so window-level state stored in it can be
            // applied.
            GMod.WindowLoadedCommon(this, m_cfgForm);
        }

        #region [polymorphic by interface : 인터페이스에 의한 다형성 부분]

        /// <summary>
        /// Set at the start of DataSelect; once true, dataGrid1_SelectionChanged skips its branch
        /// for changes that do not name a single row, so m_SelectedItems is left alone from then
        /// on.
        /// </summary>
        private bool m_bBtnSelectYn = false;

        #endregion

        #region [Window_Loaded 이벤트 핸들러]

        /// <summary>
        /// Restores control state from the form config and prepares the grid and the search fields
        /// before the first query runs in Window_ContentRendered.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // int.Parse throws if a non-numeric value was stored under this key.
            m_iSelectSort = int.Parse(m_cfgForm.GetValue("정비항목등록순서", "0"));
            searchLimitBox.Setting(m_cfgForm);

            // Fills the category combo with a top "all" item and restores the stored value, "-1"
            // by default; RefreshSheet applies a category condition only when SelectedIndex is
            // above 0.
            Fenvonix.Modules.FillComboBoxUtil.Fill(cmbFix, FixCategoryTable.GetFillComboBoxData(), FillComboBoxUtil.TopItemType.ALL, m_cfgForm.GetValue("cmbFix", "-1"));
            // Reset here so the cmbViewTree change below does not re-expand the tree before the
            // first query has run.
            Search_type = false;

            // Setting the index can raise cmbViewTree_SelectionChanged, which stores the index
            // again but skips the tree because Search_type is false.
            cmbViewTree.SelectedIndex = int.Parse(m_cfgForm.GetValue("cmbViewTree", "0"));

            // The expander state is restored before ExpanderTree so that the tree is built only if
            // it was left open.
            expander1.IsExpanded = bool.Parse(m_cfgForm.GetValue("expander1", false.ToString()));

            ExpanderTree();

            // The value is stored as bool.ToString(), i.e. "False" or "True", and compared as a
            // string.
            if (m_cfgForm.GetValue("chkFixColumn", false.ToString()) == false.ToString())
            {
                chkFixColumn.IsChecked = false;
                this.SetFixColumn(false);
            }
            else
            {
                chkFixColumn.IsChecked = true;
                this.SetFixColumn(true);
            }

            // Multi-select shows the block-selection checkbox: unchecked gives checkbox-style
            // MultipleRow selection that survives clicks outside the selector column, checked
            // gives Row mode for dragging and Ctrl/Shift selection.
            if (m_parms.IsAllowMultiSelect)
            {
                dck_ShowRectangle.Visibility = System.Windows.Visibility.Visible;
                if (m_cfgForm.GetValue("chkShowRectangle", false.ToString()) == false.ToString())
                {
                    chkShowRectangle.IsChecked = false;
                    this.dataGrid1.SelectionMode = MultiSelectMode.MultipleRow;
                    this.dataview.RetainSelectionOnClickOutsideCheckBoxSelector = true;


                }
                else
                {
                    chkShowRectangle.IsChecked = true;
                    this.dataGrid1.SelectionMode = MultiSelectMode.Row;
                    this.dataview.RetainSelectionOnClickOutsideCheckBoxSelector = false;

                }
                // The selection buttons panel appears only in multi-select mode.
                dpSelect.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                dck_ShowRectangle.Visibility = System.Windows.Visibility.Collapsed;
                dpSelect.Visibility = System.Windows.Visibility.Collapsed;
            }

            // 화면 그리드 초기화화
            InitSpread();


            // 설정하기
            m_FindSetupWindow.AddA("a.name", "정비명", FindSetupWindow.OperatorType.CONTAIN_STRING, true);
            // Each AddA registers a query column that the setup window offers as a "contains" text
            // condition, switched on.
            m_FindSetupWindow.AddA("a.comment", "정비설명", FindSetupWindow.OperatorType.CONTAIN_STRING, true);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.CONTAIN_STRING, true);


            // Runs after all three fields are registered, so the recent setting is loaded against
            // the complete field list.
            m_FindSetupWindow.LoadRecentSetting();
            // Setting Owner keeps the setup window tied to this window.
            this.m_FindSetupWindow.Owner = this;

            // 파라미터 설정
            this.txtFind.Text = m_parms.FindText;  // 찾을 단어 설정



            // Indexes 0, 1 and 2 match the three ORDER BY branches in RefreshSheet: by code, by
            // name, by last update descending.
            var info_list = new List<KeyValuePair<int, string>>();
            info_list.Add(new KeyValuePair<int, string>(0, "등록순"));
            info_list.Add(new KeyValuePair<int, string>(1, "정비항목명순"));
            info_list.Add(new KeyValuePair<int, string>(2, "자료수정일시순"));

            cmbOrderBy.ItemsSource = info_list;
            // cmbOrderBy_SelectionChanged returns when RemovedItems is empty, so this first
            // selection does not start a query.
            cmbOrderBy.SelectedIndex = int.Parse(m_cfgForm.GetValue("정렬기준", "0"));
        }

        // 스프레드 셋업하기
        void InitSpread()
        {
            // Both branches use the same grid style; only multi-select creates m_SelectedItems and
            // shows the selected-only checkbox and count label.
            if (m_parms.IsAllowMultiSelect)
            {
                this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.MULTI_COL_DATA4);
                if (m_SelectedItems == null)
                {
                    // Created only once, so a second call keeps the remembered selections.
                    m_SelectedItems = new Dictionary<int, DataRowView>();
                }

                // Multi-select always turns on remembering, whatever the caller passed.
                m_parms.IsRememberProd = true;
                chkSelectedOnly.Visibility = System.Windows.Visibility.Visible;
                lblSelectedCount.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.MULTI_COL_DATA4);
                // Single-select mode allows only one selected row.
                this.dataGrid1.SelectionMode = MultiSelectMode.Row;

            }

            // The price column is shown as a number with the decimal count from the database
            // configuration.
            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum, true);

            // Both combo columns get their own employee list from the same call, so creator and
            // updater codes can be shown.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // The update-date column is bound to the data_updated_d alias that the query returns
            // beside data_updated.
            this.dataGrid1.Columns["data_updated"].FieldName = "data_updated_d";
        }


        #endregion

        #region [그리드 첫번째 리프레시하기]

        /// <summary>
        /// 그리드 첫번째 리프레시
        /// </summary>
        void FristRefreshSheet()
        {
            // 받아온 데이터 자료가 있으면 그 자료 보여주기
            if (m_parms.IsProdAddDtTable == null)
            {
                // With no preset table from the caller, the grid is filled by a first-query
                // RefreshSheet.
                this.RefreshSheet(true);
                return;
            }

            // _sFilter stays empty, so no RowFilter is applied and ToTable copies the caller's
            // rows as they are.
            string _sFilter = string.Empty;

            var dv = m_parms.IsProdAddDtTable.DefaultView;
            if (_sFilter != string.Empty)
            {
                dv.RowFilter = _sFilter;
            }
            // ToTable builds a new table from the view, and it replaces the caller's table in the
            // parameters.
            m_parms.IsProdAddDtTable = dv.ToTable();

            // The helper binds the given table directly without building a query.
            m_helper.RefreshSheetCommon(m_parms.IsProdAddDtTable, true);

        }
        #endregion
        /// <summary>
        /// Groups rows by fname when several rows with the same name are to be merged, and
        /// otherwise clears grouping; with bFirst true the grid is left as it is unless grouping
        /// applies.
        /// </summary>
        void GroupingChange(bool bFirst = false)
        {
            

            //소트를 해줬을 시 그룹핑이 되어있으면 소트를 바꾸기 힘듬으로 생각해서 자동으로 해제 되도록 해줌.

            if (m_helper.m_dtTable == null)
            {
                // Shown when no query has produced a table yet, for example if the first load
                // failed.
                System.Windows.MessageBox.Show("먼저 자료조회 후 사용가능합니다.");
                return;
            }

            //동일 정비 항목 명으로 높는다고 한면
            if (m_parms.IsAllowMultiSelect && (bool.Parse(m_cfgForm.GetValue("정비항목명병합", "false")) == true && m_helper.m_dtTable.Rows.Count > 0))
            {
                // Grouping requires multi-select, the 정비항목명병합 config set to true, and at least one
                // row; all groups are expanded so every row stays visible.
                this.dataGrid1.GroupBy("fname");
                this.dataGrid1.ExpandAllGroups();

                // The selector checkbox is hidden on group rows while merged, so a whole name
                // group cannot be checked from its header.
                this.dataview.ShowCheckBoxSelectorInGroupRow = false;

            }
            else
            {
                if (bFirst == false)
                {
                    this.dataGrid1.ClearGrouping();
                    this.dataview.ShowCheckBoxSelectorInGroupRow = true;

                }
            }
        }
        #region [Window_ContentRendered 이벤트 핸들러]

        /// <summary>
        /// Runs once the window is shown: syncs the tree to the stored category, loads data, and
        /// then acts on the helper's verdict for this call.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Blocks trvProt_SelectedItemChanged while FindFocus_M selects the stored node, so
            // that selecting it does not start a second query.
            m_NoSelComboYn = true;

            FindFocus_M(m_cfgForm.GetValue("cmbFix", "-1").ToString());
            m_NoSelComboYn = false;
            // 그리드 처음 리프레시
            FristRefreshSheet();

            // bFirst true applies merging if configured but does not clear grouping on the first
            // load.
            GroupingChange(true);


            // Must be set before FormShownCommon, which receives the whole parameter object.
            m_parms.IsFilterCCode = m_bFilterCCode;
            // 기본 파인드윈도우 셋업
            switch (m_helper.FormShownCommon(m_parms))
            {
                // FormShownCommon chooses what happens next: close at once, return a selection,
                // open the add window, return a placeholder row, or stay open for searching.
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    break;

                // DataSelect builds the result and closes the window itself.
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    break;

                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    // The add path needs input rights on the preset management screen; without
                    // them the window closes and returns nothing.
                    if (GVar.Auth.CheckAuth("FixPresetManageUC", AuthorityType.INPUT, false, true, true) == false)
                    {
                        Close();
                        return;
                    }

                    // IsRememberProd is turned off before DataSelect so it takes the current grid
                    // selection instead of the remembered set, and also skips clearing that set.
                    if (DataAdd())
                    {
                        // 추가되었으니 신자료 반환
                        m_parms.IsRememberProd = false;
                        DataSelect();
                    }

                    // 무조건 창 닫기
                    Close();
                    break;

                case FindWindowHelper.FindResult.SHOW_PRODADDNEW:
                    // Returns the placeholder row (code 1) renamed to the typed search text;
                    // DataSelectEmpty closes the window.
                    DataSelectEmpty();
                    break;


                default:
                    // When 2차검색여부 is on, 2차검색종류 picks the secondary box to focus: 0 name, 2
                    // remarks, 5 category name; any other value leaves focus where it is.
                    if (bool.Parse(m_cfgForm.GetValue("2차검색여부", false.ToString())))
                    {
                        switch (GMod.ConvertToInt(m_cfgForm.GetValue("2차검색종류", "0")))
                        {
                            case 0:  // 정비항목명
                                txtPname.Focus();
                                break;

                            case 2:  // 비고
                                txtRemarks.Focus();
                                break;

                            case 5: // 그외
                                txtNameSearch.Focus();
                                break;
                        }
                    }
                    break;
            }
        }
        #endregion

        #region [Window_Closing 이벤트 핸들러]

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Remembered selections are dropped on every close, so they never carry over into
            // another window instance.
            if (m_parms.IsRememberProd)
            {
                if(m_SelectedItems != null)
                {
                    m_SelectedItems.Clear();
                    m_AllDataTable = null;
                }

            }

            // The tree width is saved only while the tree is open; when closed the width is the
            // fixed 8, which must not overwrite the user's width.
            if (bool.Parse(m_cfgForm.GetValue("expander1", false.ToString())) == true)
            {
                m_cfgForm.SetValue("cdf_Tree", cdf_Tree.Width.ToString());
            }

            // The setup window is owned by this one and is closed with it.
            m_FindSetupWindow.Close();

            // Saves the window and form config and then the grid layout, matching the
            // WindowLoadedCommon and SetMjStyle calls made on load.
            GMod.WindowClosingCommon(this, m_cfgForm);
            this.dataGrid1.MjSaveLayout();
        }

        #endregion

        #region [Window_PreviewKeyDown 이벤트 핸들러]

        /// <summary>
        /// Preview handling at window level sees keys before the focused control; each shortcut
        /// acts only with the exact modifier shown and is then marked handled, and other
        /// combinations pass through.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 엔터는 아래 그리드에서 이벤트 처리함, 특수키는 왼쪽부터 Alt, Ctrl, Shift 임
            switch (e.Key)
            {
                case Key.F2:  // 등록
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        // Shortcuts go through button clicks so they behave exactly like the
                        // buttons.
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                    {
                        // Ctrl+F2 copies the focused preset instead of adding a new one.
                        ControlsUtil.PerformClick(btnCopy);
                        e.Handled = true;
                    }

                    break;

                case Key.F3:  // 수정
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;

                case Key.F5:  // 조회
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:  // 닫기
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            ControlsUtil.PerformClick(btnClose);
                            e.Handled = true;
                        }
                    }
                    break;

                // F4 is matched but not handled, so the key goes on to the focused control.
                case Key.F4:  // 선택
                    break;
            }
        }

        #endregion

        #region [컨트롤러 이벤트 핸들러]

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is shown during the query and the grouping refresh and then reset.
            this.Cursor = Cursors.Wait;
            RefreshSheet();

            // Grouping is checked again after each manual query so a changed merge setting or row
            // count is applied.
            GroupingChange();
            this.Cursor = Cursors.Arrow;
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
            // A negative focused handle makes GetRowKey return null, and DataEdit then shows its
            // message.
            DataEdit(this.dataGrid1.View.FocusedRowHandle);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Same clearing as Window_Closing, done before Close starts.
            if (m_parms.IsRememberProd)
            {
                if (m_SelectedItems != null)
                {
                    m_SelectedItems.Clear();
                    m_AllDataTable = null;
                }

            }
            Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // Shown as a dialog centred under the button.
            this.m_FindSetupWindow.ShowDialog(btnFindSetup, HorizontalAlignment.Center);
        }

        /// <summary>
        /// 더블클릭 해서 열었을 때 바로 선택 메서드 실행
        /// </summary>
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left double-click selects; other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                ControlsUtil.PerformClick(this.btnSelect);
            }
        }


        /// <summary>
        /// Enter selects, Space toggles the focused row outside the selector column, Left and Right
        /// only arm bShowEditorFirst, and Up and Down wrap around the ends of the grid.
        /// </summary>
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string colname = dataGrid1.CurrentColumn.FieldName;
                ControlsUtil.PerformClick(this.btnSelect);
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                // The selector column toggles its own checkbox on Space, so the manual toggle runs
                // only for other columns.
                if (dataGrid1.CurrentColumn.FieldName != "DX$CheckboxSelectorColumn")
                {
                    //Data 튜토리얼 >  SelectionByCheckBox 샘플 참조

                    var rowHandle = ((TableView)dataGrid1.View).FocusedRowHandle;
                    var dataControl = ((TableView)dataGrid1.View).DataControl;
                    // Toggles the selection of the focused row: selected rows are unselected and
                    // unselected rows are selected.
                    if (dataGrid1.View.IsRowSelected(rowHandle))
                    {
                        dataControl.UnselectItem(rowHandle);
                    }
                    else
                    {
                        dataControl.SelectItem(rowHandle);
                    }
                }
            }

            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                // Both branches return without marking the key handled, so the grid still moves
                // between cells.
                if (bShowEditorFirst == false)
                {
                    bShowEditorFirst = true;
                    return;
                }
                else
                {
                    return;
                }
            }

            else if (e.Key == Key.Up)
            {
                // Up on the first row wraps to the last row; in block mode the selection moves
                // with the focus, e.g. with 5 rows it goes from handle 0 to handle 4.
                if (dataGrid1.View.FocusedRowHandle == 0 && dataGrid1.VisibleRowCount > 0)
                {
                    dataGrid1.View.MoveLastRow();
                    if (chkShowRectangle.IsChecked == true)
                    {
                        dataGrid1.UnselectItem(0);
                        dataGrid1.SelectItem(dataGrid1.VisibleRowCount - 1);
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down on the last row wraps to the first row, e.g. with 5 rows from handle 4 back
                // to 0, moving the selection too in block mode.
                if (dataGrid1.VisibleRowCount > 0 && dataGrid1.View.FocusedRowHandle == dataGrid1.VisibleRowCount - 1)
                {
                    dataGrid1.View.MoveFirstRow();
                    if (chkShowRectangle.IsChecked == true)
                    {
                        dataGrid1.UnselectItem(dataGrid1.VisibleRowCount - 1);
                        dataGrid1.SelectItem(0);
                    }
                    e.Handled = true;
                }

            }


        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the main search box runs the query.
                ControlsUtil.PerformClick(this.btnQuery);
                e.Handled = true;
            }
        }

        private void txtFind_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text on focus lets a new search term simply replace the old one.
            this.txtFind.SelectAll();
        }

        /// <summary>
        /// The first click into an unfocused box is swallowed and focus is set by code, so
        /// GotFocus's select-all is not undone by the click placing the caret.
        /// </summary>
        private void txtFind_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null && tb.IsKeyboardFocusWithin == false)
            {
                e.Handled = true;
                txtFind.Focus();
            }
        }
        #endregion

        #region [그리드 다루기] DataTable 입장에서 Sheet 찾아보기!!

        #region [GetSqlSelect]

        /// <summary>
        /// Returns a SELECT with the preset columns (code twice, once as fcode), price and audit
        /// data, category level and name, tax name and an origin label, with no WHERE clause, so
        /// callers can append their own conditions.
        /// </summary>
        public string GetSqlSelect()
        {
            string sql = string.Empty;

            sql = "SELECT ";
            sql = sql + " a.code, a.code AS fcode, a.fix_cate_code, a.name AS fname, a.comment AS fcomment,";
            sql = sql + " a.hidden, a.remarks,";
            sql = sql + " b.tax_type, b.ocode, b.price, b.fix_time, ";
            sql = sql + " b.data_updated, b.data_updater, b.data_updated AS data_updated_d,";
            sql = sql + " c.lv, h.name AS tax_name, a.code AS fcode,";

            // car_origin 0 gives the first label and any other value gives the second.
            sql = sql + " CASE WHEN a.car_origin = 0 THEN '국산차' ELSE '수입차' END car_origin_nm, ";
            sql = sql + " c.name as prod_cate_name ";


            sql = sql + " FROM";
            sql = sql + " fix_preset_m as a";
            // The office condition sits in the join, so presets with no detail row for m_iOcode
            // are left out of the result.
            sql = sql + " INNER JOIN fix_preset_d as b ON a.code = b.fcode AND b.ocode = " + m_iOcode.ToString();
            sql = sql + " INNER JOIN fix_category as c on a.fix_cate_code = c.code";
            
            // The tax name comes from dictionary category 5; GMod supplies the table name and an
            // extra condition for alias h.
            sql = sql + " INNER JOIN " + GMod.GetTransTable("code_dictionary")
                + " as h on b.tax_type = h.code and h.cate_code = 5" + GMod.GetTransWhr("h");

            return sql;
        }


        #endregion

        #region [RefreshSheet] - 그리드 새로고침
        /// <summary>
        /// 그리드 새로고침
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // Builds the filter, order and query for the grid, runs them through the helper, and
            // on the first query restores the caller's earlier multi-selection.
            string sql = string.Empty;
            string sWhere = string.Empty;
            string _Order = string.Empty;

            // Code 1 is the placeholder row that only DataSelectEmpty returns, so normal searches
            // never show it.
            sWhere += " AND a.code <> 1";
            // Hidden presets show only when the caller asks for them.
            if (m_parms.IsShowHiddenData == false)
            {
                sWhere = sWhere + " AND a.hidden = 0";
            }


            #region [분류 대분, 중분류, 소분류 쿼리문]
            //정비범주 변경 시 퀄리 재수행
            if (_isFirstQuery == false)
            {
                // Prefix match on the category path, e.g. selected value "001002" matches code2
                // "001002003"; index 0 ("all") adds no condition.
                if (cmbFix.SelectedIndex > 0)
                {
                    sWhere = sWhere + " AND c.code2 LIKE '" + cmbFix.SelectedValue?.ToString() + "%'";
                }
            }
            else
            {
                // On the first query the category applies only when the search box is empty, so an
                // initial search text looks through every category.
                if (txtFind.Text == "" && cmbFix.SelectedIndex > 0)
                {
                    sWhere = sWhere + " AND c.code2 LIKE '" + cmbFix.SelectedValue?.ToString() + "%'";
                }
            }
            #endregion


            // Selected-only mode throws away every condition built so far, including the hidden
            // and placeholder filters, and keeps only the remembered codes.
            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                if (chkSelectedOnly.IsChecked == true)
                {
                    sWhere = string.Empty;
                    if (m_SelectedItems.Count > 0)
                    {
                        // Builds an IN list from the dictionary keys, e.g. codes 12 and 40 give "
                        // AND a.code IN (12,40,", and the last comma is then replaced by ")".
                        sWhere = " AND a.code IN (";

                        foreach (var _SelectedItemsTmp in m_SelectedItems)
                        {
                            int _Selectedcode = _SelectedItemsTmp.Key;
                            sWhere = sWhere + _Selectedcode.ToString() + ",";
                        }

                        if (sWhere != string.Empty)
                        {
                            sWhere = sWhere.Substring(0, sWhere.Length - 1) + ")";
                        }
                    }
                    else
                    {
                        // With nothing remembered, a condition no code can meet gives an empty
                        // grid instead of all rows.
                        sWhere = " AND a.code = -1 ";
                    }
                }
            }

            #region [정비항목, 비고, 그외 셋중하나 2차 퀄리 돌리기]
            // The secondary name and remarks filters are added after the selected-only reset, so
            // they still narrow that list; AddSlashes escapes the text inside the quotes.
            if (txtPname.Text != string.Empty)
            {
                sWhere = sWhere + " AND a.name LIKE '%" + GVar.Db.AddSlashes(txtPname.Text) + "%'";
            }
            if (txtRemarks.Text != string.Empty)
            {
                sWhere = sWhere + " AND a.remarks LIKE '%" + GVar.Db.AddSlashes(txtRemarks.Text) + "%'";
            }
            #endregion



            #region [정렬기준]
            // Index 0 orders by code, 1 by name, 2 by last update newest first; any other index
            // leaves the order empty.
            if (cmbOrderBy.SelectedIndex == 0)
            {
                _Order = " a.code, a.name";
            }
            else if (cmbOrderBy.SelectedIndex == 1)
            {
                _Order = " a.name, a.code ";
            }
            else if (cmbOrderBy.SelectedIndex == 2)
            {
                _Order = " b.data_updated DESC, a.code, a.name";
            }

            #endregion
            #region [검색시공백무시여부]
            // Whether spaces are ignored in the search text is a per-form setting, read as a bool
            // with default False.
            bool _ignoreblank_yn = bool.Parse(m_cfgForm.GetValue("정비항목검색시공백무시", "False"));
            #endregion

            // The SELECT comes from ModFixPresetFind using the parameters and the resolved office
            // code.
            sql = ModFixPresetFind.GetSqlSelect(m_parms, m_iOcode);


            // The helper joins sql, sWhere, the search text and the order, applies the limit box
            // and search options, and stores the result in m_helper.m_dtTable.
            m_helper.RefreshSheetCommon(sql, sWhere, txtFind.Text, this.searchLimitBox, _isFirstQuery, _Order, false, "", "", null, false, _ignoreblank_yn, false, GVar.ConfigDB.OptSearchSpaceCut, true);

            if (m_helper.m_dtTable != null)
            {
                // Only on the first query: codes the caller passed in ResultMutiCode that the
                // filters left out are fetched one at a time and added, so an earlier selection is
                // still visible.
                if (_isFirstQuery && m_parms.IsRememberProd && m_SelectedItems != null)
                {
                    if (m_parms.ResultMutiCode != null && m_parms.ResultMutiCode != string.Empty)
                    {
                        // The code list arrives as text such as "in (3,7,9)"; stripping "in (" and
                        // ")" and splitting on commas gives "3", "7", "9".
                        var codeTexts = m_parms.ResultMutiCode.Replace("in (", "").Replace(")", "").Split(new char[] { ',' });

                        foreach (var codeText in codeTexts)
                        {
                            int _code = GMod.ConvertToInt(codeText);

                            if (m_helper.m_dtTable.Select("code = " + _code.ToString()).Length == 0)
                            {
                                // WHERE is added straight to the SELECT, which has no WHERE of its
                                // own; a code with no row here is skipped.
                                DataRow _dtRow = GVar.Db.GetDataRow(sql + " WHERE a.code = " + _code.ToString());

                                if (_dtRow != null)
                                {
                                    DataRow _newRow = m_helper.m_dtTable.NewRow();
                                    // Values are copied by the grid table's column names, so the
                                    // fetched row must contain every one of those columns.
                                    foreach (DataColumn _dc in m_helper.m_dtTable.Columns)
                                    {
                                        _newRow[_dc.ColumnName] = _dtRow[_dc.ColumnName];
                                    }
                                    m_helper.m_dtTable.Rows.Add(_newRow);
                                }
                            }

                        }
                    }
                }
            }
            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                // The first result table is kept as the lookup source for remembered rows, even
                // after later queries replace m_dtTable.
                if (m_AllDataTable == null)
                {
                    m_AllDataTable = m_helper.m_dtTable;
                }

                // Registers the caller's codes in m_SelectedItems using the grid's own row views;
                // codes not in the current result are skipped.
                if (m_parms.ResultMutiCode != null && m_parms.ResultMutiCode != string.Empty)
                {
                    var codeTexts = m_parms.ResultMutiCode.Replace("in (", "").Replace(")", "").Split(new char[] { ',' });

                    foreach (var codeText in codeTexts)
                    {
                        int _code = GMod.ConvertToInt(codeText);
                        var rowfindrow = m_helper.m_dtTable.Select("code = " + _code.ToString());
                        if (rowfindrow.Length == 0)
                        {
                            continue;
                        }
                        // The row's position in the DataTable is turned into a grid row handle,
                        // so sorting or grouping does not pick another row.
                        var dtIndex = m_helper.m_dtTable.Rows.IndexOf(rowfindrow[0]);
                        var dtViewRow = (this.dataGrid1.GetRow(this.dataGrid1.GetRowHandleByListIndex(dtIndex)) as DataRowView);

                        // Codes already remembered are not added again, and rows the grid cannot
                        // resolve are left out.
                        if (!m_SelectedItems.ContainsKey(_code))
                        {
                            if (dtViewRow != null)
                            {
                                m_SelectedItems.Add(_code, dtViewRow);
                            }
                        }
                    }
                    // Cleared so the caller's list is applied only once and does not override
                    // later user changes.
                    m_parms.ResultMutiCode = string.Empty;
                }
                // Re-selects remembered rows that are in the new result; remembered codes absent
                // from it stay in the dictionary but nothing in the grid shows them selected.
                if (m_SelectedItems.Count > 0)
                {
                    foreach (var _SelectedItemsTmp in m_SelectedItems)
                    {
                        int _Selectedcode = _SelectedItemsTmp.Key;

                        var _rowCodefind = m_helper.m_dtTable.Select("code = " + _Selectedcode.ToString());
                        if (_rowCodefind.Length != 0)
                        {
                            var idx = m_helper.m_dtTable.Rows.IndexOf(_rowCodefind[0]);
                            dataGrid1.SelectItem(dataGrid1.GetRowHandleByListIndex(idx));
                        }
                    }
                }

                // The label counts all remembered rows, including ones the current query does not
                // show.
                lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
            }
            // From here on, cmbViewTree_SelectionChanged may re-expand the tree.
            Search_type = true;
        }
        #endregion

        #region [RefreshSheetRow] - 레코드 새로고침

        /// <summary>
        /// Reloads one row after add, edit or copy, using the same SELECT as the grid so the
        /// columns match.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            string sql = ModFixPresetFind.GetSqlSelect(m_parms, m_iOcode);

            m_helper.RefreshSheetRowCommon(sql, _code, _savemode);
        }

        #endregion

        #endregion

        #region [결과처리부]


        /// <summary>
        /// 선택한 결과를 전역변수에 담기 (기존 것 보존도 하며)
        /// </summary>
        /// <returns>성공 여부</returns>
        bool DataSelect()
        {
            // Set before anything else so selection events raised while the result is built or the
            // window closes do not change m_SelectedItems.
            m_bBtnSelectYn = true;

            // 해당 자료 테이블이 없을 경우에는 넘어가기
            if (m_helper.m_dtTable == null)
            {
                return false;
            }

            // 선택된 자료를 DataRow로 전환
            DataRowView[] arrDataRowView = null;

            // For order 0 the grid selection is copied now, in the grid's own selection order,
            // before AcceptChanges runs.
            if (m_iSelectSort == 0 && dataGrid1.SelectedItems != null)
            {
                arrDataRowView = dataGrid1.SelectedItems.Cast<DataRowView>().ToArray();
            }

            
            // Pending row changes are accepted unless a sort has just happened, in which case the
            // table is left as it is.
            if(bSortChanged == false)
            {
                m_helper.m_dtTable.AcceptChanges();
            }

            #region [싱글]
            if (m_parms.IsAllowMultiSelect == false)
            {
                // Single-select returns the focused row; a negative handle means no row is
                // focused.
                int nRowHandle = this.dataGrid1.View.FocusedRowHandle;
                if (nRowHandle < 0)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }

                DataRow row = m_helper.m_dtTable.Rows[this.dataGrid1.GetListIndexByRowHandle(this.dataGrid1.View.FocusedRowHandle)];

                // Clone copies only the structure, so the result starts empty with the same
                // columns.
                m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();
                m_helper.SelectedDataTable.PrimaryKey = null;               // 이렇게 해줘야 oracle에러 안남(oracle은 테이블 만들 때 afid 0,1 중복 에러)

                // The helper turns the focused handle into the key value; null means the handle
                // has no row.
                string sCode = m_helper.GetRowKey(nRowHandle);
                if (sCode == null)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }


                // Rows.Find searches by primary key, so m_dtTable must have one for the lookup to
                // work.
                m_helper.SelectedDataTable.ImportRow(m_helper.m_dtTable.Rows.Find(sCode));
            }
            #endregion

            #region [멀티]
            else
            {
                // Multi-select builds the result from either the remembered set or the current
                // grid selection.
                m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();

                m_helper.SelectedDataTable.PrimaryKey = null;

                // The remembered set is used whenever it is non-empty; type 2 imports look rows up
                // in m_AllDataTable.
                if (m_parms.IsRememberProd && m_SelectedItems != null && m_SelectedItems.Count > 0)
                {
                    if (m_AllDataTable == null)
                    {
                        m_AllDataTable = m_helper.m_dtTable;
                    }

                    // 0 keeps the dictionary's enumeration order, 1 sorts by code, 2 sorts by
                    // fname and then code, e.g. "B"/5, "A"/9, "A"/2 becomes "A"/2, "A"/9, "B"/5.
                    switch (m_iSelectSort)
                    {
                        case 0:
                            foreach (var temp in m_SelectedItems)
                            {
                                SeletedDataImport(temp.Value, 2);
                            }
                            break;
                        case 1:
                            foreach (var temp in m_SelectedItems.OrderBy(item => item.Value["code"]).ToArray())
                            {
                                SeletedDataImport(temp.Value, 2);
                            }

                            break;
                        case 2:
                            foreach (var temp in m_SelectedItems.OrderBy(item => item.Value["fname"]).ThenBy(item => item.Value["code"]).ToArray())
                            {
                                SeletedDataImport(temp.Value, 2);
                            }

                            break;
                    }
                }
                else
                {
                    // With nothing selected, the focused row is selected so that Enter or
                    // double-click on one row still returns it.
                    if (this.dataGrid1.SelectedItems.Count == 0)
                    {
                        if (this.dataGrid1.View.FocusedRowHandle < 0)
                        {
                            MessageBox.Show("선택된 자료가 없습니다.");
                            return false;
                        }
                        this.dataGrid1.SelectItem(this.dataGrid1.View.FocusedRowHandle);
                        // The snapshot is taken again because the earlier one was made while
                        // nothing was selected.
                        if (m_iSelectSort == 0 && dataGrid1.SelectedItems != null)
                        {
                            arrDataRowView = dataGrid1.SelectedItems.Cast<DataRowView>().ToArray();
                        }
                            
                    }
                    switch (m_iSelectSort)
                    {
                        // Imports rows in the captured selection order from the current grid
                        // table.
                        case 0:

                            if (arrDataRowView != null)
                            {
                                foreach (var temp in arrDataRowView)
                                {
                                    SeletedDataImport(temp, 1);
                                }
                            }
                            break;


                        case 1:
                            foreach (var item in this.dataGrid1.SelectedItems.Cast<DataRowView>().OrderBy(item => item["code1"]).ToArray())
                            {
                                SeletedDataImport(item, 1);
                            }
                            break;
                        // Sorted by fname, ties broken by code, then imported from the current
                        // grid table.
                        case 2:
                            foreach (var item in this.dataGrid1.SelectedItems.Cast<DataRowView>().OrderBy(item => item["fname"]).ThenBy(item => item["code"]).ToArray())
                            {
                                SeletedDataImport(item, 1);
                            }

                            break;
                    }
                }
            }
            #endregion

            // The remembered set is emptied after use so it cannot leak into a later call.
            if (m_parms.IsRememberProd)
            {
                if (m_SelectedItems != null)
                {
                    m_SelectedItems.Clear();
                    m_AllDataTable = null;
                }

            }
            // 대화상자 창 닫기
            this.DialogResult = true;
            Close();

            return true;
        }

        /// <summary>
        /// Imports one chosen row into SelectedDataTable: type 1 looks in the current grid table,
        /// any other type in the first-query snapshot.
        /// </summary>
        bool SeletedDataImport(DataRowView rowv, int iType)
        {
            if (rowv == null)
            {
                return false;
            }
            string sCode;
            DataTable m_findDatatable;
            if (iType == 1)
            {
                m_findDatatable = m_helper.m_dtTable;
            }
            else
            {
                m_findDatatable = m_AllDataTable;
            }

            // The key comes from the column named by the table object's KeyField.
            sCode = rowv.Row[this.m_dbObject.KeyField].ToString();
            if (sCode == null)
            {
                MessageBox.Show("선택된 자료가 없습니다.");
                return false;
            }

            this.ImportRow(m_findDatatable, sCode);

            return true;
        }


        /// <summary>
        /// Imports the row with this key from the given table, or fetches it from the database when
        /// that table does not have it.
        /// </summary>
        void ImportRow(DataTable findDatable, string code)
        {
            

            // Rows.Find uses the table's primary key, so the code text must match that key's
            // value.
            var dr = findDatable.Rows.Find(code);


            if (dr != null && dr.Table.Rows.Count > 0)
            {
                m_helper.SelectedDataTable.ImportRow(dr);
            }
            else
            {
                // Covers remembered rows from earlier queries that are missing from the snapshot:
                // the row is fetched by code with the grid's SELECT.
                string sql = ModFixPresetFind.GetSqlSelect(m_parms, m_iOcode);
                sql = sql + " WHERE a.code = " + code;

                dr = GVar.Db.GetDataRow(sql);

                m_helper.SelectedDataTable.ImportRow(dr);
            }
        }

        /// <summary>
        /// Returns the placeholder row with code 1 for the office, renamed to the typed search
        /// text, and closes the window.
        /// </summary>
        bool DataSelectEmpty()
        {
            //임의항목추가시 화면에는 표시 안해도 임의항목을 퀄리에 남겨두기 위해

            string sql = string.Empty;

            sql = "SELECT ";
            sql = sql + " a.code, a.code AS fcode, a.fix_cate_code, a.name AS fname, a.comment AS fcomment,";
            sql = sql + " a.hidden, a.remarks,";
            // All detail and category columns are taken here, unlike the grid query's fixed column
            // list.
            sql = sql + " b.*, c.* ";
            sql = sql + ", h.name as tax_name, a.code AS fcode";
            sql = sql + ", CASE WHEN a.car_origin = 0 THEN '국산차' ELSE '수입차' END car_origin_nm ";

            sql = sql + " FROM fix_preset_m as a";
            sql = sql + " INNER JOIN fix_preset_d as b ON a.code = b.fcode ";
            sql = sql + " INNER JOIN fix_category as c on a.fix_cate_code = c.code ";

            sql = sql + " INNER JOIN " + GMod.GetTransTable("code_dictionary")
                + " as h on b.tax_type = h.code and h.cate_code = 5" + GMod.GetTransWhr("h");

            string sWhere = string.Empty;
            sWhere += " AND a.code = 1";  //임의항목 검색 시 1번코드만 찾도록

            // Same office rule as the constructor: a positive parameter code wins over the login
            // office.
            if (m_parms.Ocode > 0)
            {
                sWhere = sWhere + " AND b.ocode = " + m_parms.Ocode.ToString();
            }
            else
            {
                sWhere = sWhere + " AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }

            // The helper runs the query through the same path as a normal refresh, passing
            // IsAllowProdAddNew.
            m_helper.RefreshSheetCommon(sql, sWhere, txtFind.Text, this.searchLimitBox, false, "", m_parms.IsAllowProdAddNew);
            // If the office has no placeholder row, an error message is shown and the window
            // closes; the method still returns true.
            if (m_helper.m_dtTable.Rows.Count == 0)
            {
                MessageBox.Show("임의정비항목 등록시 오류가 발생하였습니다!", "확인");
                this.Close();
                return true;
            }

            // The placeholder gets the user's typed text as its name, e.g. typing "wiper" returns
            // code 1 named "wiper".
            m_helper.m_dtTable.Rows[0]["fname"] = txtFind.Text.ToString();

            // Accepting changes makes the imported row Unchanged instead of Modified, because
            // ImportRow keeps the row state.
            m_helper.m_dtTable.AcceptChanges();

            // 선택된 자료를 DataRow로 전환
            m_helper.SelectedDataTable = m_helper.m_dtTable.Clone();
            m_helper.SelectedDataTable.PrimaryKey = null;               // 이렇게 해줘야 oracle에러 안남(oracle은 테이블 만들 때 afid 0,1 중복 에러)
            // Handle 0 is the first grid row, which is the only row the query can return.
            string sCode = m_helper.GetRowKey(0);

            m_helper.SelectedDataTable.ImportRow(m_helper.m_dtTable.Rows.Find(sCode));


            this.DialogResult = true;
            Close();
            return true;
        }

        /// <summary>
        /// Adds every preset linked to the given set code to SelectedDataTable, with each link's
        /// sequence number and the current set counter, and finally sorts and removes duplicate
        /// rows; returns false when the set has no rows.
        /// </summary>
        bool DataSelectSet(string _sCode)
        {

            DataTable _dt;

            string sql = ModFixPresetFind.GetSqlSelect(m_parms, m_iOcode);
            // Linked preset codes come from the set table through a subquery on its fcode.
            sql = sql + " where a.code in (select ps.pcode from fix_preset_set as ps where ps.fcode = " + _sCode + ")";
            if (m_parms.Ocode > 0)
            {
                sql = sql + " AND b.ocode = " + m_parms.Ocode.ToString();
            }
            else
            {
                sql = sql + " AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            }

            _dt = GVar.Db.GetDataTable(sql);
            if (_dt.Rows.Count == 0)
            {
                return false;
            }
            if (_dt != null)
            {
                // qty is added with a default of 0; seq and set_cnt are added only when missing,
                // on both tables, so the values survive ImportRow.
                DataColumn qty = new DataColumn("qty", typeof(System.Double));
                qty.DefaultValue = 0;
                _dt.Columns.Add(qty);

                DataColumn _seq = new DataColumn("seq", typeof(System.Int32));
                _seq.DefaultValue = 0;

                if (_dt.Columns.Contains(_seq.ColumnName) == false)

                {
                    _dt.Columns.Add(_seq);
                }

                DataColumn _seq2 = new DataColumn("seq", typeof(System.Int32));
                _seq2.DefaultValue = 0;
                if (m_helper.SelectedDataTable.Columns.Contains(_seq2.ColumnName) == false)
                {
                    m_helper.SelectedDataTable.Columns.Add(_seq2);
                }

                DataColumn _Set_Cnt = new DataColumn("set_cnt", typeof(System.Int32));
                _Set_Cnt.DefaultValue = 0;

                if (_dt.Columns.Contains(_Set_Cnt.ColumnName) == false)
                {
                    _dt.Columns.Add(_Set_Cnt);
                }

                DataColumn _Set_Cnt2 = new DataColumn("set_cnt", typeof(System.Int32));
                _Set_Cnt2.DefaultValue = 0;
                if (m_helper.SelectedDataTable.Columns.Contains(_Set_Cnt2.ColumnName) == false)
                {
                    m_helper.SelectedDataTable.Columns.Add(_Set_Cnt2);
                }
            }



            for (int m = 0; m < _dt.Rows.Count; m++)
            {
                string _query = string.Empty;
                DataRow _Row = _dt.Rows[m];

                //set관리의 품명의  qty와 seq 만들어주기

                _query = "select ps.qty, ps.seq, 0 AS set_cnt from fix_preset_set as ps where ps.fcode = " + _sCode + " and pcode = " + int.Parse(_Row["code"].ToString());

                DataRow _DataRow = GVar.Db.GetDataRow(_query);


                if (_DataRow != null)
                {
                    string qty  = _DataRow["qty"].ToString();
                    // seq is copied from the link; set_cnt takes m_iSet_Cnt, the same value for
                    // every row of this call.
                    _Row["seq"] = _DataRow["seq"].ToString();
                    _Row["set_cnt"] = m_iSet_Cnt;
                }
                if (_DataRow != null)
                {
                    // Disposes the one-row table the lookup returned.
                    _DataRow.Table.Dispose();
                }
                // Rows whose code already appears in the result's pcode column are not imported
                // again.
                var _DataRow2 = m_helper.SelectedDataTable.Select(string.Format("pcode = " + _Row["code"].ToString()));

                if (_DataRow2.Length != 0)
                {
                    var temp = _DataRow2[_DataRow2.Length - 1];
                    var _rowHandle = dataGrid1.GetRowHandleByListIndex(m_helper.SelectedDataTable.Rows.IndexOf(temp));
                }
                else
                {
                    m_helper.SelectedDataTable.ImportRow(_Row);
                }

            }
            if (m_helper.SelectedDataTable.Rows.Count > 0)
            {
                // Sorting by set_cnt then seq and rebuilding with distinct=true drops identical
                // rows, e.g. seq 2 then 1 becomes 1 then 2.
                m_helper.SelectedDataTable.DefaultView.Sort = "set_cnt, seq";
                m_helper.SelectedDataTable = m_helper.SelectedDataTable.DefaultView.ToTable(true);
            }

            return true;
        }






        #endregion

        #region [등록/수정/복사]

        #region [DataAdd - 등록 처리]

        /// <summary>
        /// Opens the save window in add mode with the search text as the name and, when a category
        /// is selected, the matching level-2 category code.
        /// </summary>
        bool DataAdd()
        {
            string temp = string.Empty;
            string result = string.Empty;
            FixPresetSaveWindow wndSave = new FixPresetSaveWindow(SaveMode.ADDNEW);
            wndSave.Owner = this;
            wndSave.txtName.Text = m_parms.FindText;

            if (cmbFix.SelectedIndex > 0)
            {
                // Looks up the level-2 category whose full code2 equals the combo value; a shorter
                // upper-level prefix gives an empty result.
                temp = "SELECT a.code FROM fix_category AS a";
                temp = temp + " WHERE a.code2 = '" + cmbFix.SelectedValue?.ToString() + "'";
                temp += " AND a.lv = 2";
                result = GVar.Db.ExecuteScalar(temp, false);
                // An empty scalar result leaves Cate_code at whatever the save window set by
                // itself.
                if (result != "")
                {
                    wndSave.Cate_code = int.Parse(result);
                }
            }

            // Cancel or close returns false, and the grid is not touched.
            bool? ret = wndSave.ShowDialog();
            if (ret == null || ret == false)
            {
                return false;
            }

            string sCode = wndSave.Code;

            // 트리리프레스는 설정사항에 따라 넣지 않음처리함.
            RefreshSheetRow(wndSave.Code, SaveMode.ADDNEW);

            return true;
        }
        #endregion

        #region [DataEdit - 수정 처리]

        /// <summary>
        /// Edits the row at the given handle in the save window and reloads only that row if the
        /// user saves.
        /// </summary>
        bool DataEdit(int _rowHandle)
        {
            string _key = m_helper.GetRowKey(_rowHandle);

            // A negative or empty handle gives a null key, so the user is asked to pick a row
            // first.
            if (_key == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            FixPresetSaveWindow wndSave = new FixPresetSaveWindow(SaveMode.EDIT);
            wndSave.Owner = this;

            wndSave.Code = _key;

            bool? ret = wndSave.ShowDialog();
            if (ret == null || ret == false)
            {
                return false;
            }

            RefreshSheetRow(_key, SaveMode.EDIT);

            return true;
        }
        #endregion

        #endregion

        #region [외부에서 호출시 반환시켜야 하는 메서드들] :  IFindWindow 인터페이스 상속

        /// <summary>
        /// 결과를 Row 로 담기
        /// </summary>
        /// <returns>DataRow</returns>
        public DataRow GetResultRow()
        {
            // The single-row result is built by the helper from SelectedDataTable.
            return m_helper.GetResultRowCommon();
        }

        public DataTable GetResultTable()
        {
            // Null or empty until a select path has filled it.
            return m_helper.SelectedDataTable;
        }

        public string GetResultCallType()
        {
            // The call type is whatever the helper recorded.
            return m_helper.CallType;
        }
        #endregion

        #region [컨트롤러 이벤트 핸들러]


        /// <summary>
        /// Stores the chosen category, runs the query, and moves the tree to match; initial
        /// bindings and changes made on the tree's behalf are ignored.
        /// </summary>
        private void cmbFix_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            if(m_NoSelTreeYn == true)
            {
                return;
            }
            m_NoSelComboYn = true;
            // A null SelectedValue writes the stored value back unchanged, so the last valid
            // category stays.
            if (cmbFix.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbFix", cmbFix.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbFix", m_cfgForm.GetValue("cmbFix", "-1"));
            }
            // Raising Click runs the same path as the button, grouping included.
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            // m_NoSelComboYn is still set, so selecting the tree node here does not start another
            // query.
            FindFocus_M(m_cfgForm.GetValue("cmbFix", "-1").ToString());
            this.dataGrid1.View.Focus();
            m_NoSelComboYn = false;
        }

        private void btnProduct_Click(object sender, RoutedEventArgs e)
        {
            // The popup is owned by this window's owner, not by this window.
            ProductCategoryPopUpWindow _ProductCategoryPopUpWindow = new ProductCategoryPopUpWindow(ProductCategoryPopUpWindow.ProductType.SEARCH);
            _ProductCategoryPopUpWindow.Owner = Owner;
            bool? ret = _ProductCategoryPopUpWindow.ShowDialog();
            if (ret == true)
            {
                // Stops cmbFix_SelectionChanged from reacting, because this handler queries and
                // syncs the tree by itself.
                m_NoSelTreeYn = true;
                // The popup's sub-code becomes the combo value; a code not in the combo leaves
                // SelectedValue null.
                cmbFix.SelectedValue = _ProductCategoryPopUpWindow.Code2_Sub_Result;
                if (cmbFix.SelectedValue != null)
                {
                    m_cfgForm.SetValue("cmbFix", cmbFix.SelectedValue.ToString());
                }
                else
                {
                    m_cfgForm.SetValue("cmbFix", m_cfgForm.GetValue("cmbFix", "-1"));
                }
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                FindFocus_M(m_cfgForm.GetValue("cmbFix", "-1").ToString());
                this.dataGrid1.View.Focus();
                m_NoSelTreeYn = false;
            }
        }

        /// <summary>
        /// Keeps m_SelectedItems and the title count in step with the grid selection, for changes
        /// that name a single row and for ones that do not.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            DataRowView drv = this.dataGrid1.GetRow(e.ControllerRow) as DataRowView;

            // After a column-header sort on a column whose visible index is above 0, one selection
            // event is skipped and both flags are reset.
            if (bSortChanged == true && iVisibleIndex > 0)
            {
                bSortChanged = false;
                iVisibleIndex = -1;
                return;
            }

            // A negative ControllerRow does not name one row; it is handled only before DataSelect
            // has started.
            if (e.ControllerRow < 0 && m_bBtnSelectYn == false)
            {
                DataTable m_Datatable = (DataTable)this.dataGrid1.ItemsSource;
                if (m_Datatable == null)
                {
                    return;
                }
                int m_iFindCount = m_Datatable.Rows.Count;
                // The flags were last written by dataGrid1_SelectedItemChanged.
                if (m_bAllSelected == true)
                {
                    if (m_bAllSelected_Real == true)
                    {
                        // When every row is selected, each i from 0 to the row count minus 1 is
                        // used both as grid row handle and as DataTable index, and each code not
                        // yet remembered is added.
                        for (int i = 0; i < m_iFindCount; i++)
                        {
                            var dtViewRow = this.dataGrid1.GetRow(i) as DataRowView;
                            DataRow tempRow = m_Datatable.Rows[i];

                            if (m_parms.IsRememberProd && m_SelectedItems != null)
                            {
                                int _code = GMod.ConvertToInt(tempRow["code"].ToString());

                                if (m_SelectedItems.ContainsKey(_code) == false)
                                {
                                    if (dtViewRow != null)
                                    {
                                        m_SelectedItems.Add(_code, dtViewRow);
                                        lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Partial selection is tracked only in multi-select mode.
                        if (m_parms.IsAllowMultiSelect == false)
                        {
                            return;
                        }

                        if (chkShowRectangle.IsChecked == true)
                        {
                            if (m_parms.IsRememberProd && m_SelectedItems != null)
                            {
                                // In block mode, a selection of exactly one row replaces the
                                // remembered set before it is added.
                                if (this.dataGrid1.SelectedItems.Count == 1)
                                {
                                    m_SelectedItems.Clear();
                                    lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                                }
                            }
                        }
                        // Every currently selected row not yet remembered is added by its code.
                        foreach (DataRowView DRow in this.dataGrid1.SelectedItems)
                        {
                            var tempRow = DRow.Row;

                            if (m_parms.IsRememberProd && m_SelectedItems != null)
                            {
                                int _code = GMod.ConvertToInt(tempRow["code"].ToString());

                                if (m_SelectedItems.ContainsKey(_code) == false)
                                {
                                    if (DRow != null)
                                    {
                                        m_SelectedItems.Add(_code, DRow);
                                        lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With nothing selected, the codes of the rows in the current table are
                    // forgotten; codes from earlier queries stay, e.g. remembered {3,7} with only
                    // 7 shown becomes {3}.
                    if (m_bAllSelected == false)
                    {
                        for (int i = 0; i < m_iFindCount; i++)
                        {
                            DataRow tempRow = m_Datatable.Rows[i];

                            if (m_parms.IsRememberProd && m_SelectedItems != null
                                && m_SelectedItems.ContainsKey(GMod.ConvertToInt(tempRow["code"].ToString())))
                            {
                                m_SelectedItems.Remove(GMod.ConvertToInt(tempRow["code"].ToString()));
                                lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                            }
                        }
                    }
                }

            }
            else
            {
                if ((DataTable)this.dataGrid1.ItemsSource == null)
                {
                    return;
                }
                // A single row being added is remembered under its code unless that code is
                // already present.
                if (e.Action == CollectionChangeAction.Add)
                {
                    DataRowView drvView = this.dataGrid1.GetRow(e.ControllerRow) as DataRowView;

                    if (m_parms.IsRememberProd && m_SelectedItems != null)
                    {
                        int _code = GMod.ConvertToInt(drvView.Row["code"].ToString());

                        if (m_SelectedItems.ContainsKey(_code) == false)
                        {
                            if (drv != null)
                            {
                                m_SelectedItems.Add(_code, drvView);
                                lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                            }
                        }

                    }
                }
                else if (e.Action == CollectionChangeAction.Remove)
                {
                    // Removal of a single row forgets its code unless m_bUnSelectRow is set.
                    if (m_bUnSelectRow)
                    {
                        return;
                    }
                    DataRowView drv2 = this.dataGrid1.GetRow(e.ControllerRow) as DataRowView;

                    if (m_parms.IsRememberProd && m_SelectedItems != null)
                    {
                        int _code = GMod.ConvertToInt(drv2.Row["code"].ToString());

                        if (m_SelectedItems.ContainsKey(_code) == true)
                        {
                            if (drv2 != null)
                            {
                                m_SelectedItems.Remove(_code);
                                lblSelectedCount.Content = string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
                            }
                        }
                    }
                }
            }
            // The base title is kept once, then the suffix shows the remembered count in remember
            // mode and the grid's own count otherwise.
            if (mTitle == null)
            {
                mTitle = this.Title;
            }
            if (m_parms.IsRememberProd && m_SelectedItems != null)
            {
                this.Title = mTitle + " | " + string.Format("(선택 자료수:{0})", m_SelectedItems.Count.ToString());
            }
            else
            {
                this.Title = mTitle + " | " + string.Format("(선택 자료수:{0})", this.dataGrid1.SelectedItems.Count.ToString());
            }

        }


        /// <summary>
        /// Sets the any-selected and all-selected flags from the new selection count, e.g. 10 of 10
        /// rows sets both, 4 of 10 sets only m_bAllSelected.
        /// </summary>
        private void dataGrid1_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            int iCount = int.Parse(e.Source.SelectedItems.Count.ToString());
            if (iCount == 0)
            {
                m_bAllSelected = false;
                m_bAllSelected_Real = false;
            }
            else
            {
                m_bAllSelected = true;
                // The count is compared with m_helper.m_dtTable, so a selection event with no
                // table loaded would fail here.
                if (iCount == m_helper.m_dtTable.Rows.Count)
                {
                    m_bAllSelected_Real = true;
                }
                else
                {
                    m_bAllSelected_Real = false;
                }
            }
            // In multi-select mode a selection change clears the sort flags, so the next
            // dataGrid1_SelectionChanged call is not skipped.
            if(m_parms.IsAllowMultiSelect==true)
            {
                iVisibleIndex = 0;
                bSortChanged = false;
            }
        }





        /// <summary>
        /// Selects all editor text when an editor opens, except once after a Left or Right key.
        /// </summary>
        private void dataview_ShownEditor(object sender, EditorEventArgs e)
        {
            if (bShowEditorFirst == true)
            {
                bShowEditorFirst = false;
                return;
            }
            // Deferred through the dispatcher so it runs after the editor has finished opening.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                e.Editor.SelectAll();

            }));

        }

        #endregion

        #region [트리 변수]


        /// <summary>
        /// Rebuilds the category tree: a hidden root whose only direct child is the "all" node,
        /// with every category hung under it by CreateAndAddNode.
        /// </summary>
        private void RefreshTree()
        {
            _currentId = 0;
            // The root object itself is never shown; only its Children are bound to the tree.
            _dataRoot = new TreeDataObject(0, "전체분류", 0, 0, "", Visibility.Collapsed, false, "");
            _dataList = new ObservableCollection<TreeDataObject>();

            // The "all" node has id 0 and an empty code2 and sits at _dataList[0], so top-level
            // categories with parent_code 0 attach to it.
            var tempTreeObj = new TreeDataObject(_currentId, "전체분류", 0, 0, "", Visibility.Collapsed, false, "");
            _dataRoot.Children.Add(tempTreeObj);
            _dataList.Add(tempTreeObj);

            _currentId++;

            // 가장 상위 베이스에 Binding
            this.trvProt.ItemsSource = _dataRoot.Children;

            // Node 생성 및 추가
            CreateAndAddNode();
        }


        /// <summary>
        /// Loads categories ordered by code2 and attaches each to its parent by index into
        /// _dataList, adding visible preset counts to level-2 names.
        /// </summary>
        private void CreateAndAddNode()
        {
            #region sql
            string sql = string.Empty;

            // The inner query numbers every category from 1 in code2 order through the @RN session
            // variable; joining it on parent code gives each row its parent's number, or 0 through
            // IFNULL for top-level rows.
            sql = "select b.code as code, ifnull(a.num,0) parent_code, b.code2 as code2,";
            sql = sql + " b.name, ";
            sql = sql + " b.lv as lv  from ";
            sql = sql + " (SELECT @RN:=@RN+1 AS NUM, PC.* from ( ";
            sql = sql + " SELECT a.code, a.code2 FROM  ";
            sql = sql + " (SELECT code, code2 ";
            sql = sql + " FROM fix_category ";
            sql = sql + " where ";
            sql = sql + " lv <> 2 ";

            sql = sql + " union all  ";
            sql = sql + " SELECT a.code, a.code2 ";
            sql = sql + " FROM fix_category as a ";
            sql = sql + " where ";
            sql = sql + " a.lv = 2) AS a ";


            sql = sql + " order by a.code2 ASC ";
            sql = sql + " ) AS PC, (SELECT @RN:=0) AS R ) a  ";

            sql = sql + " right join (";

            sql = sql + " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv ";
            sql = sql + " FROM fix_category b where ";
            sql = sql + " b.lv <> 2 ";

            sql = sql + " UNION ALL ";
            sql = sql + " SELECT b.code, IFNULL(b.parent_code, 0) AS parent_code, b.code2, b.name, b.lv ";
            sql = sql + " FROM fix_category as b  ";
            sql = sql + " where b.lv = 2";
            sql = sql + " ) as b on a.code = b.parent_code ";
           
            // Both the numbered list and this result are ordered by code2, so a parent's number
            // equals its position in _dataList, e.g. the first category is number 1 and lands at
            // _dataList[1].
            sql = sql + " order by b.code2 asc ";

            DataTable _dt = GVar.Db.GetDataTable(sql);
            #endregion
            // Visible preset codes for the login office (placeholder and hidden rows excluded),
            // used only to count presets per category.
            sql = " SELECT p.code, p.fix_cate_code FROM fix_preset_m AS p INNER JOIN fix_preset_d AS d";
            sql = sql + " ON p.code = d.fcode ";
            sql = sql + " WHERE p.code <> 1 ";
            sql = sql + " AND d.ocode = " + GVar.LoginUser.OfficeCode.ToString();

            sql = sql + string.Format(" AND p.hidden = {0}", 0);

            DataTable _dt2 = GVar.Db.GetDataTable(sql);

            if (_dt != null)
            {
                int parentPosition = 0;

                for (int i = 0; i < _dt.Rows.Count; ++i)
                {
                    parentPosition = 0;
                    var tempRow = _dt.Rows[i];

                    if (GMod.ConvertToInt(tempRow["lv"].ToString()) == 2)
                    {
                        if (_dt2 != null && _dt2.Rows.Count > 0)
                        {
                            // Compute counts the preset rows of this category, e.g. 3 rows turn
                            // "Brakes" into "Brakes[3]"; when the office has no presets at all, no
                            // suffix is added.
                            string presetCount = _dt2.Compute("COUNT(code)", " fix_cate_code = " + tempRow["code"].ToString()).ToString();

                            tempRow["name"] = tempRow["name"].ToString() + "[" + presetCount + "]";
                        }
                    }

                    // parent_code is used directly as a list index, so its parent must already be
                    // in _dataList.
                    parentPosition = int.Parse(tempRow["parent_code"].ToString());
                    TreeDataObject dataObj = new TreeDataObject(int.Parse(tempRow["code"].ToString()),
                        tempRow["name"].ToString(), int.Parse(tempRow["lv"].ToString()),
                        parentPosition, tempRow["code2"].ToString(), Visibility.Collapsed, false, "");

                    _dataList[parentPosition].Children.Add(dataObj);
                    _dataList.Add(dataObj);
                }
            }

        }
        /// <summary>
        /// Expands tree levels according to cmbViewTree: index 0 expands each container at this
        /// level without going deeper, and index n expands and recurses into nodes whose lv is
        /// below n, e.g. 2 opens levels 0 and 1.
        /// </summary>
        private void ExpandSubContainers(ItemsControl parentContainer)//등급에 따른 펼침 구현
        {

            int _lv;
            int _View = cmbViewTree.SelectedIndex;

            foreach (var item in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                _lv = ((TreeDataObject)item).lv;
                if ((currentContainer != null) && currentContainer.Items.Count > 0)
                {
                    if (_View == 0)  //전체
                    {
                        currentContainer.IsExpanded = true;
                    }
                    else if (_lv < _View)
                    {
                        currentContainer.IsExpanded = true;
                        // Children of a freshly expanded node may not have containers yet; a
                        // one-shot StatusChanged handler recurses once they exist and then
                        // detaches itself.
                        if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            EventHandler eh = null;
                            eh = delegate
                            {
                                if (currentContainer.ItemContainerGenerator.Status ==
                                  System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                                {
                                    ExpandSubContainers(currentContainer);
                                    currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                                }
                            };
                            currentContainer.ItemContainerGenerator.StatusChanged += eh;
                        }
                        else
                        {
                            ExpandSubContainers(currentContainer);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collapses every node with children, recursing the same way, waiting for container
        /// generation when needed.
        /// </summary>
        private void NotExpandSubContainers(ItemsControl parentContainer)//등급에 따른 펼침 구현
        {
            foreach (var item in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                if ((currentContainer != null) && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = false;

                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                NotExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        NotExpandSubContainers(currentContainer);
                    }
                }

            }
        }
        /// <summary>
        /// Expands every node with children at all depths so that FindAll can reach their
        /// containers.
        /// </summary>
        private void SearchExpandSubContainers(ItemsControl parentContainer)//불일치시 검색시 펼치기
        {
            foreach (var item in parentContainer.Items)
            {
                TreeViewItem currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if ((currentContainer != null) && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = true;
                    if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                SearchExpandSubContainers(currentContainer);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        SearchExpandSubContainers(currentContainer);
                    }
                }
            }
        }

        //분류코드에 해당하는 트리 노드 찾아 선택
        private void FindFocus_M(string CodeToFind)
        {
            // "-1" (all categories) collapses the tree and expands it again per the view setting,
            // with nothing selected.
            if (CodeToFind == "-1")
            {
                NotExpandSubContainers(trvProt);
                ExpandSubContainers(trvProt);
                return;
            }

            // Codes are padded to 9 characters with '0' before comparing with self_code, e.g.
            // "001" becomes "001000000".
            CodeToFind = CodeToFind.PadRight(9, '0');

            foreach (var item in trvProt.Items)
            {
                TreeViewItem _item = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (_item != null)
                {
                    FindFocus_D(_item, CodeToFind);
                }
            }
        }

        /// <summary>
        /// Searches depth-first through generated containers only, and expands, selects and focuses
        /// each node whose self_code matches.
        /// </summary>
        private void FindFocus_D(ItemsControl items, string CodeToFind)
        {
            foreach (var item in items.Items)
            {
                ItemsControl childControl = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (childControl != null)
                {
                    FindFocus_D(childControl, CodeToFind);
                }

                TreeViewItem treeItem = childControl as TreeViewItem;
                if (treeItem != null && (treeItem.Header as TreeDataObject).self_code == CodeToFind)
                {
                    treeItem.IsExpanded = true;
                    treeItem.IsSelected = true;
                    treeItem.Focus();
                }
            }
        }
        #endregion


        #region [Tree Event]
        //분류별 보기 펼치기
        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            // The expander state is saved before ExpanderTree reads it back from the config.
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
            ExpanderTree();
        }
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            m_cfgForm.SetValue("expander1", expander1.IsExpanded.ToString());
            ExpanderTree();
        }
        private void ExpanderTree()
        {
            // Open: width restored from config (default 230) and the splitter enabled; the tree is
            // built and expanded only the first time, while it has no items.
            if (bool.Parse(m_cfgForm.GetValue("expander1", false.ToString())))
            {
                cdf_Tree.Width = (GridLength)m_glc.ConvertFromString(m_cfgForm.GetValue("cdf_Tree", "230").ToString());
                this.gridSplitter1.IsEnabled = true;
                //트리 첫번째
                if (trvProt.Items.Count == 0)
                {
                    RefreshTree();
                    ExpandSubContainers(trvProt);
                }
            }
            else
            {
                // Closed: a fixed width of 8 and a locked splitter keep the panel a thin strip.
                cdf_Tree.Width = (GridLength)m_glc.ConvertFromString("8");
                //트리그리드 넓이 폭 조정을 잠금
                this.gridSplitter1.IsEnabled = false;
            }
        }

        //트리 노드 클릭
        private void trvProt_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //트리 노드 선택된 item
            if (m_NoSelComboYn == true)
            {
                // Ignored while code is moving the tree to match the combo.
                return;
            }

            // The flag absorbs exactly one change made by this window and is reset here.
            if (this.m_NoSelTreeYn == true)
            {
                m_NoSelTreeYn = false;
                return;
            }

            // The selected item is expected to be a TreeDataObject; tdo is used without a null
            // check.
            TreeDataObject tdo = this.trvProt.SelectedItem as TreeDataObject;

            string Code = tdo.self_code.ToString();

            // Stops cmbFix_SelectionChanged from reacting when the combo value is set below.
            m_NoSelTreeYn = true;
            //comboBox보다 tree가 먼저 오류남 바꾸면 안됨

            if (Code == "")
            {
                // The "all" node has an empty code and maps to the combo's -1 item.
                this.cmbFix.SelectedValue = -1;
            }
            else
            {
                // The code is cut to its level's prefix length: lv 0 keeps 3 characters, lv 1
                // keeps 6, lv 2 keeps 9, e.g. "001002000" at lv 1 becomes "001002".
                switch (tdo.lv)
                {
                    case 0:
                        Code = Code.Substring(0, 3);
                        break;
                    case 1:
                        Code = Code.Substring(0, 6);
                        break;
                    case 2:
                        Code = Code.Substring(0, 9);
                        break;
                }

                this.cmbFix.SelectedValue = Code;
            }

            if (cmbFix.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbFix", cmbFix.SelectedValue.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbFix", m_cfgForm.GetValue("cmbFix", "-1"));
            }

            // The query runs only when the combo accepted the value; an unknown code leaves
            // SelectedValue null and no query.
            if (cmbFix.SelectedValue != null)
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                FindFocus_M(m_cfgForm.GetValue("cmbFix", "-1").ToString());
            }

            // Cleared even if a nested handler already consumed it.
            m_NoSelTreeYn = false;
        }

        private void trvProt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter on the tree moves focus to the grid without changing the category.
                this.dataGrid1.View.Focus();
            }
        }

        //자료설정 변경시 SortChanged 구간 실행
        bool bSortChanged = false;

        //그리드 다중선택 후속처리
        private void dataGrid1_EndSorting(object sender, RoutedEventArgs e)
        {
            // Marks that a sort finished; DataSelect then skips AcceptChanges, and
            // dataGrid1_SelectionChanged may skip one event.
            bSortChanged = true;

        }

        //그리드 다중선택 후속처리
        private void dataview_ColumnHeaderClick(object sender, ColumnHeaderClickEventArgs e)
        {
            // The clicked column's visible index decides whether the next selection event is
            // skipped after the sort.
            this.iVisibleIndex = e.Column.VisibleIndex;
            bSortChanged = true;
        }

        //자료설정 선택된 정비항목즈회 Chk 이벤트 후속처리
        private void chkSelectedOnly_Click(object sender, RoutedEventArgs e)
        {
            // Selected-only mode empties the three search boxes during the query so only the
            // remembered codes limit the result, then restores the texts.
            if (chkSelectedOnly.IsChecked == true)
            {
                string _sFind = txtFind.Text;
                txtFind.Text = string.Empty;
                string _sPname = txtPname.Text;
                txtPname.Text = string.Empty;
                string _sRemarks = txtRemarks.Text;
                txtRemarks.Text = string.Empty;

                // The raised click runs RefreshSheet synchronously, so the boxes are still empty
                // while the query is built.
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

                //쿼리 재탔을 때 텍스트 값이 사라져 복구
                txtFind.Text = _sFind;
                txtPname.Text = _sPname;
                txtRemarks.Text = _sRemarks;
            }
            else
            {
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }



        private void dataview_GotFocus(object sender, RoutedEventArgs e)
        {

            // Opens the editor on the first focus that finds rows and no active editor; after that
            // it does nothing.
            if (m_helper.m_dtTable != null && m_helper.m_dtTable.Rows.Count > 0 && bGotFocusFirst == false)
            {
                if (((TableView)dataGrid1.View).ActiveEditor == null)
                {
                    ((TableView)dataGrid1.View).ShowEditor();
                    bGotFocusFirst = true;
                }
            }
        }

        private void cmbOrderBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the first binding, and with name merging on it allows only index 1 (by
            // name); anything else is reverted with a message.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            if ((this.m_cfgForm.GetValue("정비항목명병합", "false") == true.ToString()))
            {
                if(this.cmbOrderBy.SelectedIndex != 1)
                {
                    ZalneVia.MsgBox.ShowInformation(this, "동일정비항목명으로 통합보기 설정시\n" +
                                                    "정비항목정렬순서는 정비항목순으로 나타납니다.\n동일정비항목명으로 통합보기 설정을 해재바랍니다.", GMod.GetApplicationProductName());
                    // The handler is detached while the index is put back, so the revert does not
                    // run this handler again.
                    cmbOrderBy.SelectionChanged -= cmbOrderBy_SelectionChanged;
                    cmbOrderBy.SelectedIndex = int.Parse(m_cfgForm.GetValue("정렬기준", "0"));
                    cmbOrderBy.SelectionChanged += cmbOrderBy_SelectionChanged;
                    return;
                }
            }

            // A valid choice is saved and the query runs with the new order.
            m_cfgForm.SetValue("정렬기준", cmbOrderBy.SelectedIndex.ToString());
            btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }



        private void txtPname_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the secondary name box runs the query with that filter.
                ControlsUtil.PerformClick(this.btnQuery);
                e.Handled = true;
            }
        }

        private void txtRemarks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the secondary remarks box runs the query with that filter.
                ControlsUtil.PerformClick(this.btnQuery);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the save window in copy mode for the focused row, or for the single selected row
        /// when no row is focused.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            bool bCheckAll = true;
            string _key = this.GetRowKey(this.dataGrid1.View.FocusedRowHandle);

            // With no focused row, a selection of exactly one item supplies the key from its code
            // column.
            if (_key == null && this.dataGrid1.SelectedItems.Count == 1)
            {
                bCheckAll = false;
                foreach (object _DRow in this.dataGrid1.SelectedItems)
                {

                    _key = (_DRow as DataRowView).Row["code"].ToString();
                }
            }

            if (_key == null)
            {
                MessageBox.Show("복사할 자료를 먼저 선택해주세요.");
                return;
            }

            if (bCheckAll)
            {
                DataRow tempRow = m_helper.m_dtTable.Rows[this.dataGrid1.GetListIndexByRowHandle(this.dataGrid1.View.FocusedRowHandle)];
            }
            else
            {
                DataRow tempRow = m_helper.m_dtTable.Rows.Find(_key);
            }

            FixPresetSaveWindow wndSave = new FixPresetSaveWindow(SaveMode.COPY);
            // The copy window is owned by this window's owner, not by this window.
            wndSave.Owner = Owner;

            wndSave.Code = _key;
            // The grid is refreshed through this callback, not from the dialog result.
            wndSave.CallerHandler = SaveWindowHandler;

            bool? ret = wndSave.ShowDialog();
            if (ret == null || ret == false)
            {
                return;
            }
        }


        /// <summary>
        /// Negative handles have no row and give null; otherwise the KeyField value is returned as
        /// text.
        /// </summary>
        private string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0) return null;
            return (((this.dataGrid1.GetRow(_rowHandle) as DataRowView)).Row[this.m_dbObject.KeyField]).ToString();
        }

        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            // Lets the save window reload the saved row in this grid.
            RefreshSheetRow(_code, _saveMode);
        }

        //그리드 고정열 CHK 이벤트 후속처리
        private void chkFixColumn_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is saved as "True" or "False", the same form Window_Loaded
            // compares against.
            this.m_cfgForm.SetValue("chkFixColumn", chkFixColumn.IsChecked.ToString());
            if (chkFixColumn.IsChecked == true)
            {
                SetFixColumn(true);
            }
            else
            {
                SetFixColumn(false);
            }
        }



        /// <summary>
        /// Pins code, category code and name to the left edge or unpins them; the grid must have
        /// columns with those field names.
        /// </summary>
        private void SetFixColumn(bool _bFixYn)
        {
            if(_bFixYn == true)
            {
                this.dataGrid1.Columns.GetColumnByFieldName("code").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                this.dataGrid1.Columns.GetColumnByFieldName("fix_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
                this.dataGrid1.Columns.GetColumnByFieldName("fname").Fixed = DevExpress.Xpf.Grid.FixedStyle.Left;
            }
            else
            {
                this.dataGrid1.Columns.GetColumnByFieldName("fname").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                this.dataGrid1.Columns.GetColumnByFieldName("fix_cate_code").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
                this.dataGrid1.Columns.GetColumnByFieldName("code").Fixed = DevExpress.Xpf.Grid.FixedStyle.None;
            }
        }

        //정비항목명에 따른 정비분류 찾기 후속처리
        private void txtNameSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the category-name box searches the tree.
            if (e.Key == Key.Return)
            {
                FindItem();
            }
        }
        /// <summary>
        /// Filled by FindItem with label texts; FindAll does not select a node whose label matches
        /// an entry here.
        /// </summary>
        private string[] m_FixCategory;
        /// <summary>
        /// Finds categories whose name contains the text and selects a matching tree node; only the
        /// first match in code2 order is used because the loop ends after one row.
        /// </summary>
        private void FindItem()
        {
            string sql;
            // Level-2 names get the same "[count]" suffix as the tree labels, so the name column
            // can match a node's header text.
            sql = @" select case when a.lv = 2 then concat(a.name ,'[',(";
            sql = sql + " select count(*) as cnt from fix_preset_m as p ";
            sql = sql + " INNER JOIN fix_preset_d AS d ON p.code = d.fcode AND ";
            sql = sql + " d.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sql = sql + " AND p.code <> 1  ";
            sql = sql + " AND p.hidden = 0";

            sql = sql + " where p.fix_cate_code = a.code ";
            sql = sql + " ),']') else a.name end AS name, a.name as name_real ";
            sql = sql + " from fix_category a";
            sql = sql + " WHERE a.name like '%" + GVar.Db.AddSlashes(txtNameSearch.Text) + "%'";
            sql = sql + " order by a.code2 asc";

            DataTable dt = GVar.Db.GetDataTable(sql);
            // The array is created new for each search, so earlier results are dropped before
            // FindAll compares against it.
            m_FixCategory = new string[dt.Rows.Count];

            // The whole tree is expanded first so that FindAll can reach containers at every
            // level.
            SearchExpandSubContainers(trvProt);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];

                var _strtemp = dr["name_real"].ToString();

                foreach (var item in trvProt.Items)
                {
                    TreeViewItem _item = trvProt.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                    if (_item != null)
                    {
                        FindAll(_item, dr["name"].ToString());
                    }
                }
                // The matched name is stored only after FindAll has run for this row.
                m_FixCategory[i] = dr["name"].ToString();
                break;
            }
        }

        /// <summary>
        /// Searches every generated container depth-first and selects and focuses nodes whose name
        /// equals the text, unless that text is already in m_FixCategory.
        /// </summary>
        private void FindAll(ItemsControl items, string textToFind)
        {
            bool bSelect = true;
            foreach (var item in items.Items)
            {

                ItemsControl childControl = items.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                if (childControl != null)
                {
                    FindAll(childControl, textToFind);
                }

                TreeViewItem treeItem = childControl as TreeViewItem;
                if (treeItem != null)
                {
                    // The header is read dynamically; it must expose a name property.
                    dynamic header = treeItem.Header;


                    if (header.name == textToFind)
                    {
                        foreach (string temp in m_FixCategory)
                        {
                            if (header.name == temp)
                            {
                                bSelect = false;
                            }
                        }
                        if (bSelect == true)
                        {
                            treeItem.IsSelected = true;
                            treeItem.Focus();
                        }

                    }
                }
            }
        }








        private void cmbViewTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Saves the view level and, after the first query has run, collapses and re-expands
            // the tree to match it.
            if (e.RemovedItems.Count == 0 || cmbViewTree.Items.Count == 0)
            {
                return;
            }

            if (cmbViewTree.SelectedValue != null)
            {
                m_cfgForm.SetValue("cmbViewTree", cmbViewTree.SelectedIndex.ToString());
            }
            else
            {
                m_cfgForm.SetValue("cmbViewTree", m_cfgForm.GetValue("cmbViewTree", "0"));
            }

            //화면이 처음 로드 될때만 적용
            if (this.Search_type == true)
            {
                NotExpandSubContainers(trvProt);
                ExpandSubContainers(trvProt);
            }
        }

        private void chkShowRectangle_Click(object sender, RoutedEventArgs e)
        {
            // Saves the mode and switches selection: checked gives Row mode, unchecked gives
            // checkbox MultipleRow that keeps selection on outside clicks.
            this.m_cfgForm.SetValue("chkShowRectangle", chkShowRectangle.IsChecked.ToString());
            if (chkShowRectangle.IsChecked == true)
            {
                this.dataGrid1.SelectionMode = MultiSelectMode.Row;
                //where자료검색 후 체크박스 모두변환 체크시 자료조회 시 모든 체크를 해제 하도록
                this.dataview.RetainSelectionOnClickOutsideCheckBoxSelector = false;
            }
            else
            {
                this.dataGrid1.SelectionMode = MultiSelectMode.MultipleRow;
                //where자료검색 후 체크박스 모두변환 미체크시 유지sql
                this.dataview.RetainSelectionOnClickOutsideCheckBoxSelector = true;
            }
        }

        private void btnShowRectangleHelp_Click(object sender, RoutedEventArgs e)
        {
            // Explains block selection: dragging over the row-number column selects rows, and Ctrl
            // or Shift clicks add to the selection or select a range but do not drag.
            ZalneVia.MsgBox.ShowInformation("--블록지정기능--\n" +
                                                    "\n" +
                                                    "1. 좌측 순번이 나오는 필드에 마우스 드래그를\n" +
                                                    "   하면 정비항목을 다중선택 할 수 있습니다.\n" +
                                                    "\n" +
                                                    "2. Ctrl버튼 누른 채로는 마우스 드래그가 지원하지 않습니다. \n" +
                                                    "   Ctrl버튼 + 선택은 기존선택값을 유지하고\n   추가로 선택을 할수 있는 기능입니다.\n" +
                                                    "\n" +
                                                    "3. Shift버튼 누른 채로는 마우스 드래그가 지원하지 않습니다. \n" +
                                                    "   Shift버튼 + 선택시 범위선택이 가능합니다. ", "블록지정안내");
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Maximizing limits the height to the work area taken at construction.
            if (this.WindowState == WindowState.Maximized)
            {
                this.MaxHeight = m_dMaxHeight;
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Adds up screen widths in AllScreens order and takes the height of the first screen
            // whose running right edge reaches the window's centre, e.g. two 1920-wide screens
            // with a centre at 2900 pick the second screen.
            int temp = 0;

            foreach (var item in screens)
            {
                temp = temp + item.WorkingArea.Width;

                if (temp >= (this.Left + this.Width / 2))
                {
                    this.MaxHeight = item.WorkingArea.Height;
                    break;
                }
            }
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            // Exports the grid as it is currently shown.
            GMod.ExportToExcel(dataGrid1);
        }

        private void dataGrid1_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the context menu only on a data row whose set_yn is "1"; rows must carry a
            // set_yn column.
            TableViewHitInfo hitInfo = dataview.CalcHitInfo(e.GetPosition(dataview));
            if (hitInfo != null && hitInfo.RowHandle >= 0 && (this.dataGrid1.GetRow(hitInfo.RowHandle) as DataRowView)
                    .Row["set_yn"].ToString() == "1")
            {
                ContextMenu ctxMenu = this.FindResource("gridContextMenu") as ContextMenu;
                if (ctxMenu != null)
                {
                    ctxMenu.PlacementTarget = dataGrid1;
                    ctxMenu.IsOpen = true;
                }
            }
        }

        private void btnTurn_Click(object sender, RoutedEventArgs e)
        {
            // Inverts the selection: the current handles are stored, all rows are selected, and
            // the stored ones are unselected, e.g. {1,3} of 5 rows becomes {0,2,4}.
            int[] selecteds = this.dataGrid1.GetSelectedRowHandles();

            this.dataGrid1.SelectAll();

            for (int i = 0; i < selecteds.Length; i++)
            {
                this.dataGrid1.UnselectItem(selecteds[i]);
            }
        }
        private void btnDeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the grid selection also raises the selection events that update the
            // remembered set.
            this.dataGrid1.UnselectAll();
        }
    }
    #endregion

}
