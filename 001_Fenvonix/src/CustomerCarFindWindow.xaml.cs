/*
 * Shows a searchable grid of customer cars and returns the chosen row or rows to the caller
 * through IFindWindow. The constructor reads the caller's Params, or defaults when none are given,
 * and sets up the table object, the per-window configs, the search-field setup window and the
 * helper, then fills in the customer picker. Loaded restores the window state and registers the
 * search fields. ContentRendered runs the first query and then acts on the helper's verdict:
 * close, select, open an add dialog, or wait for input. Add and edit open CustomerCarSaveWindow
 * and refresh only the affected row, and the function keys map onto the buttons.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// CustomerCarFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerCarFindWindow : Window, IFindWindow
    {
        //param member
        Params m_parms;

        //공통으로 사용하는 변수
        FindWindowHelper m_helper;

        /// <summary>
        /// A separate window for choosing search fields and operators. It is closed in
        /// Window_Closing.
        /// </summary>
        MjWpfForms.FindSetupWindow m_FindSetupWindow;

        //멤버관리
        CustomerCarTable m_dbObject;

        //창관리
        IConfigManager m_cfgForm;
        /// <summary>
        /// Grid layout config, keyed by the form config's ID.
        /// </summary>
        IConfigManager m_cfgGrid;

        //본 폼의 member변수와 method를 모두 사용할 수 있다.
        public CustomerCarFindWindow(object _parms)
        {
            InitializeComponent();

            //form parameter수신
            if (_parms == null || !(_parms is Params))
            {
                // A null argument or an object of another type falls back to default Params with
                // empty search text.
                m_parms = new Params(); //디폴트로 설정함
            }
            else
            {
                m_parms = (Params)_parms;
            }

            //멤버관리
            string strPrgID = this.GetType().Name;
            // The config keys below are derived from the class name. The find-setup config uses
            // that ID with "_FindSetup" appended.
            m_dbObject = new CustomerCarTable(GVar.Db);

            //창관리
            m_cfgForm = GMod.GetUserConfig(strPrgID);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

            // "a" matches the alias of customer_car in GetSqlSelect.
            m_helper = new FindWindowHelper(this, dataGrid1,
                "고객차량", m_dbObject, m_FindSetupWindow, m_cfgForm, "a");

            //디폴트 고객
            CustomersFindWindow.Params fb = new CustomersFindWindow.Params();
            // The customer picker is limited to sale-mode customers. Ocode is passed on only when
            // it is non-zero, since 0 means no filter.
            fb.BizMode = BizMode.SALE;

            if ( m_parms.Ocode != 0 )
            {
                fb.Ocode = m_parms.Ocode;
            }

            fbCustomers.Parms = fb;
            // Preselects the caller's customer. RefreshSheet filters by this picker's code.
            fbCustomers.SetTextCode(m_parms.CCode, m_parms.CustomerName);

            if (m_parms.IsCustFix == true)
            {
                // With IsCustFix set, the customer cannot be changed, so every query stays limited
                // to the caller's customer.
                fbCustomers.IsEnabled = false;
            }

        }

        //-----------------------------------------------------
        // 기본 이벤트
        //-----------------------------------------------------

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //창관리 자료 읽기(창크기,최대/최소)
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            // The search limit is applied before the first query, which runs in ContentRendered.
            searchLimitBox.Setting(m_cfgForm);

            // 컨트롤 초기화
            InitSpread();

            //FindSetupWindow컨트롤 초기화
            // 컨트롤명, 설명, or- and-, 모름(업체조회3번째인수는 조합에 따라 달라짐)
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.ALL, false);
            m_FindSetupWindow.AddA("a.number", "차량번호", FindSetupWindow.OperatorType.TYPING, true);

            m_FindSetupWindow.AddA("a.name", "차량명", FindSetupWindow.OperatorType.TYPING, true);
            m_FindSetupWindow.AddA("c.comp_name", "고객명", FindSetupWindow.OperatorType.TYPING, true);

            // Recent settings are loaded only after every field has been registered.
            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;

            //검색텍스트
            txtFind.Text = m_parms.FindText;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);

            Modules.FillComboBoxUtil.Fill(cmbColCarOrigin, GMod.GetCodeDictionary_Dt(21),
                   Modules.FillComboBoxUtil.TopItemType.NONE);

            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // The grid's selection mode follows the caller's request for multiple selection.
            if (m_parms.IsAllowMultiSelect)
            {
                m_helper.InitMultiSelectGrid();
            }
            else
            {
                m_helper.InitOneSelectGrid();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs before FormShownCommon decides what happens next, so a
            // selection decision can use the loaded rows.
            RefreshSheet(true);

            //DB연결여부,기초화면보여질화면 체크함
            FindWindowHelper.FindResult m_isDbEnable = m_helper.FormShownCommon(m_parms);

            //화면 닫기일때
            if (m_isDbEnable == FindWindowHelper.FindResult.CLOSE)
            {
                Close();
                return;
            }

            //자료를 선택하고 닫는 경우
            if (m_isDbEnable == FindWindowHelper.FindResult.SELECTED)
            {
                this.DataSelect();
                return;
            }

            //추가시트를 열면서, 닫는경우
            if (m_isDbEnable == FindWindowHelper.FindResult.SHOW_ADDNEW)
            {
                // The add dialog is opened directly. Its new row is selected only if it was saved,
                // and the window closes either way.
                if (DataAdd())
                {
                    DataSelect();
                }
                this.Close();
                return;
            }

            //검색설정 [기본커서사용여부]
            if (bool.Parse(m_cfgForm.GetValue("기본커서사용여부", Boolean.FalseString)) == true
                && GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0")) == 0) // 검색창
            {
                txtFind.Focus();
            }
        }

        /// <summary>
        /// Closes the owned setup window first, then saves the window state and grid layout.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //검색설정 close
            m_FindSetupWindow.Close();

            //창관리 자료 저장
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        // Escape with no modifier closes the window. Keys not handled here, F4
                        // included, pass through unchanged.
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            Modules.ControlsUtil.PerformClick(btnClose);
                            e.Handled = true;
                        }
                    }
                    break;

                case Key.F2:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            // F2 adds, F3 edits and F5 queries, each only without modifier keys.
                            Modules.ControlsUtil.PerformClick(btnAdd);
                            e.Handled = true;
                        }
                    }
                    break;

                case Key.F3:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            Modules.ControlsUtil.PerformClick(btnEdit);
                            e.Handled = true;
                        }
                    }
                    break;

                case Key.F4:
                    {
                    }
                    break;

                case Key.F5:
                    {
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                        {
                            Modules.ControlsUtil.PerformClick(btnQuery);
                            e.Handled = true;
                        }
                    }
                    break;
            }
            return;

        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        /// <summary>
        /// 선택된 요소를 반환한다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }


        /// <summary>
        /// 신규 자료를 추가한다
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }

        /// <summary>
        /// 선택된 요소를 수정한다
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edits the focused row; DataEdit reports when no row is selected.
            DataEdit(dataGrid1.View.FocusedRowHandle);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            // The setup window is positioned relative to the button.
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            //left column, normal button이 아니면 리턴
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            Fenvonix.Modules.ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Enter is marked handled before the click, so it selects the row instead of being
                // handled by the grid as well.
                e.Handled = true;
                Fenvonix.Modules.ControlsUtil.PerformClick(btnSelect);
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the search box runs the query.
                Fenvonix.Modules.ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        //-----------------------------------------------------
        // 내부함수
        //-----------------------------------------------------

        //SQL 쿼리를 반환한다
        private string GetSqlSelect()
        {
            // Inner joins drop any car whose category or customer row is missing. cname and
            // cate_name are the joined customer and category names.
            string q = "SELECT a.*, c.comp_name as cname, b.name AS cate_name FROM customer_car AS a " +
                "INNER JOIN car_category b ON b.code = a.car_cate_code " +
                "INNER JOIN customers c ON a.ccode = c.code";

            return q;
        }

        /// <summary>
        /// 화면 전체를 다시 그려준다
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // DB용 Where문을 만든다.
            string whereQ = "";
            // Each fragment starts with " AND " so the fragments can be concatenated. For example,
            // code "1203" with Ocode 5 gives " AND a.ccode = 1203 AND c.ocode = 5".
            long ccode;
            // A code that is not numeric adds no customer filter at all.
            if (string.IsNullOrEmpty(fbCustomers.Code) == false && long.TryParse(fbCustomers.Code, out ccode))
            {
                whereQ += " AND a.ccode = " + ccode;
            }

            if(m_parms.Ocode != 0)
            {
                whereQ += string.Format(" AND c.ocode = {0}", m_parms.Ocode);
            }

            // Read from config on every query, so a change made in the option window takes effect
            // on the next search.
            bool _isOTH = bool.Parse(m_cfgForm.GetValue("검색시공백무시", "False"));

            m_helper.RefreshSheetCommon(GetSqlSelect(), whereQ, txtFind.Text, searchLimitBox, _isFirstQuery,
                _isIgnoreSpace: _isOTH);
        }


        /// <summary>
        /// 지정된 행을 다시 갱신한다.
        /// </summary>
        /// <param name="_code"></param>
        /// <returns></returns>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Rereads one row by its code with the same query, so the added or edited car shows up
            // without a full refresh.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode);
        }

        /// <summary>
        /// 선택된 row를 반환하고 닫는다
        /// </summary>
        /// <returns></returns>
        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        /// <summary>
        /// 하나의 자료를 추가한다
        /// </summary>
        private bool DataAdd()
        {
            //창관리
            CustomerCarSaveWindow win = new CustomerCarSaveWindow(SaveMode.ADDNEW);
            win.Owner = this;

            // The new car's form starts with whatever has been typed in the search box.
            win.AddNewDefaultText = this.txtFind.Text;

            // A cancelled dialog leaves the grid unchanged.
            if (win.ShowDialog() != true)
            {
                return false;
            }

            //시트의 행을 갱신한다.
            string code = ((CustomerCarSaveWindow)win).Code;
            // Only the saved row is refreshed, using the code reported by the dialog.
            RefreshSheetRow(code, SaveMode.ADDNEW);

            return true;
        }

        /// <summary>
        /// 하나의 자료를 수정한다
        /// </summary>
        private bool DataEdit(int _rowHandle)
        {
            //row를 읽어본다.
            string code = m_helper.GetRowKey(_rowHandle);
            // A null key means no row is focused. No dialog opens in that case.
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            //창관리
            CustomerCarSaveWindow win = new CustomerCarSaveWindow(SaveMode.EDIT);
            win.Owner = this;

            //수정
            win.Code = code;

            if (win.ShowDialog() != true)
            {
                return false;
            }

            // Refreshes the row with the key it had before editing.
            RefreshSheetRow(code, SaveMode.EDIT);
            return true;
        }

        /// <summary>
        /// 선택된 row를 DataRow로 반환한다
        /// </summary>
        /// <returns>DataRow</returns>
        public DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }

        /// <summary>
        /// 여러개의 결과를 DataTable로 반환한다
        /// </summary>
        public DataTable GetResultTable()
        {
            // Filled by the helper when rows are selected in multi-select mode.
            return m_helper.SelectedDataTable;
        }
        /// <summary>
        /// 화면을 어떻게 호출했는지 그 결과를 얻어간다
        /// </summary>
        /// <returns></returns>
        public string GetResultCallType()
        {
            return m_helper.CallType;
        }

        private void visibleSetOfOfflineMode()
        {
            // Hides the add and edit buttons; their F2 and F3 shortcuts still click the hidden
            // buttons.
            btnAdd.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            CustomerCarFindOptionWindow win = new CustomerCarFindOptionWindow(m_cfgForm);
            win.Owner = this;
            if (win.ShowDialog() != true)
            {
                return;
            }

            // Only the search limit box caches its settings; the other options are read from
            // config when they are used.
            this.searchLimitBox.Setting(m_cfgForm);
        }

        private void fbCustomers_AfterFind(object sender, bool succ)
        {
            //nothing
        }

        /// <summary>
        /// 창 매개변수
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public bool IsShowHiddenData { get; set; }

            /// <summary>
            /// 기본 생성자
            /// </summary>
            /// <param name="_findText">검색 텍스트</param>
            public Params(string _findText = "") : base(_findText)
            {
                //nothing
            }

            /// <summary>
            /// A value of 0 means no filter on the customer's ocode.
            /// </summary>
            public int Ocode { get; set; }

            /// <summary>
            /// Parsed as a number in RefreshSheet; any other text leaves the query unfiltered by
            /// customer.
            /// </summary>
            public string CCode { get; set; }

            public string CustomerName { get; set; }

            /// <summary>
            /// Disables the customer picker so the preset customer stays fixed.
            /// </summary>
            public bool IsCustFix { get; set; }
        }
    }
}
