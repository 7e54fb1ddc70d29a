/*
 * A lookup dialog that lists the customer records linked to one product through product_buy,
 * filtered by the Ocode and Pcode passed in Params. The constructor builds the table object, the
 * form, grid and search-tool config managers, and a FindSetupWindow, then hands them all to a
 * FindWindowHelper. That helper runs the query, the selection and the result hand-back. On load
 * the window passes the common permission check and styles the grid. After rendering it runs the
 * first query and lets FormShownCommon decide whether to close, select at once or stay open.
 * Callers read the outcome through GetResultRow, GetResultTable and GetResultCallType.
 */
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;

using ZalneVia;
using MjWpfForms;
using Fenvonix;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// 품목_주매입처 검색창
    /// </summary>
    public partial class ProductBuyCodeFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// 창 호출시 전달할 매개변수 묶음
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            /// <summary>
            /// Ocode and Pcode go straight into the WHERE clause of RefreshSheet, and both start at
            /// 0, so a default Params only matches rows whose ocode and pcode are 0.
            /// </summary>
            public int Ocode { get; set; }
            public int Pcode { get; set; }

            /// <summary>
            /// The search text passes through to the base class, and the second base argument here
            /// is always an empty string.
            /// </summary>
            public Params(string _findText = "") : base(_findText, "")
            {
                this.Ocode = 0;
                this.Pcode = 0;
            }
        }

        // DB 관리 객체
        private ProductBuyCodeTable m_dbObject;

        // 창 설정정보 관리 객체 (화면/컬럼/검색도구)
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;
        private FindWindowHelper m_helper; // 메인화면 여부에 따라 기능이 달라지므로 따로 클래스를 인스턴스로 만들어서 열어준다.
        private FindSetupWindow m_FindSetupWindow; // 데이터 검색 도구 (작업 편의상 열때부터 인스턴스를 만든다.)

        // 창 호출시 전달할 매개변수
        private Params m_parms;
        
        /// <summary>
        /// 품목_주매입처 검색창
        /// </summary>
        public ProductBuyCodeFindWindow(object _parms)
        {
            //------------------------------------------------------------
            // [내장 객체 초기화]
            //------------------------------------------------------------
            InitializeComponent(); // 창 초기화

            //------------------------------------------------------------
            // 매개변수 초기화
            //------------------------------------------------------------
            if (_parms == null || (_parms is Params) == false)
            {
                // A null argument, or one of any other type, falls back to defaults: empty search
                // text and Ocode and Pcode of 0. The window still opens, but it queries for 0/0.
                m_parms = new Params();
            }
            else
            {
                m_parms = (Params)_parms;
            }
            //------------------------------------------------------------

            //------------------------------------------------------------
            // [create object]
            //------------------------------------------------------------
            string windowName = this.GetType().Name;

            // All queries go through the shared GVar.Db connection.
            m_dbObject = new ProductBuyCodeTable(GVar.Db);

            // 창 설정정보 관리 객체 - (MjWpfFmWrapper를 사용하여 isAllowPinMode까지 처리하면 좋겠지만 일부 특수한 창인 경우 막아야될 때도 있어 그래서 각 창의 Window_Loaded에서 덜렁 처리하는 형식)
            m_cfgForm = GMod.GetUserConfig(windowName, 1);
            // The grid config is keyed by the form config's ID, so m_cfgForm must exist first; the
            // search tool's config uses the same ID with "_FindSetup" appended.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // 데이터 검색 도구 객체
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            //------------------------------------------------------------

            //------------------------------------------------------------
            // [helper 객체]
            //------------------------------------------------------------
            m_helper = new FindWindowHelper(this, dataGrid1, "주 매입처 검색창", m_dbObject, m_FindSetupWindow, m_cfgForm, "a");
            //------------------------------------------------------------
        }
        //==================================================================================
        //==================================================================================
        #region [Window 기본]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // InitControls returns false when the common load check (permission) fails, and the
            // window then closes before any query runs.
            if (InitControls() == false)
            {
                this.Close(); return;
            }
        }

        private void InitSpread()
        {
            // Read-only grid with no custom summary, laid out from the saved grid config.
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.READ_ONLY, MjWpfControls.MjDataGrid.CustomSummaryType.NONE, true, null);
        }

        /// <summary>
        /// 창이 열린 후 (읽기 전용)
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The grid is filled before FormShownCommon is asked, so that call runs with the first
            // result set already loaded.
            RefreshSheet(true);

            switch (m_helper.FormShownCommon(m_parms))
            {
                // CLOSE and SHOW_ADDNEW both just close this window; SELECTED completes the
                // selection without user input.
                case FindWindowHelper.FindResult.CLOSE:
                    Close(); break;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect(); break;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    Close(); break;
                default: // CONTINUE: 아무것도 하지 말자.
                    break;
            }
        }

        /// <summary>
        /// 창 닫기
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The search tool is closed first, then the common closing work runs, then the grid
            // layout is saved.
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon(this, m_cfgForm);

            dataGrid1.MjSaveLayout(); // 목록 설정정보 저장 (반드시 창이 닫히기 전에 해야한다!)
        }
        #endregion [Window 기본]
        //==================================================================================
        //==================================================================================
        #region [Event Handler]
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Escape or F5 pressed with any modifier is left unhandled so it reaches other
                    // handlers unchanged.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    // PerformClick routes the key through the button's click handler, so keyboard
                    // and mouse share one path.
                    ControlsUtil.PerformClick(btnClose);
                    e.Handled = true;
                    break;

                case Key.F5: // 조회하기
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) break;
                    // F5 re-runs the same query as the Query button.
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// 검색하기
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Re-runs the query with the current Params; the product filter does not change
            // between runs.
            RefreshSheet(false);
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Selection is delegated to the helper, which owns the chosen row and table.
            DataSelect();
        }

        /// <summary>
        /// 닫기
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing triggers Window_Closing, which saves settings.
            this.Close();
        }

        /// <summary>
        /// 마우스 더블 클릭 시
        /// </summary>
        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects; right or middle double-clicks do nothing.
            if (e.ChangedButton != MouseButton.Left) return; // 왼쪽 버튼 아니면 무시
            // Goes through btnSelect so double-click, Enter and the button all share one selection
            // path.
            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is marked handled before clicking Select, so the grid itself does not also
            // process the key.
            if (e.Key == Key.Enter) { e.Handled = true; ControlsUtil.PerformClick(btnSelect); }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the query like F5 and the Query button.
            if (e.Key == Key.Enter) { e.Handled = true; ControlsUtil.PerformClick(btnQuery); }
        }
        #endregion [Event Handler]
        //==================================================================================
        //==================================================================================
        #region [User Functions]
        /// <summary>
        /// 컨트롤 초기화
        /// </summary>
        private bool InitControls()
        {
            //------------------------------------------------------------
            // [권한 부여]
            //----------------------------------------------------------
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false) return false;

            // The grid is styled only after the permission check has passed.
            InitSpread();

            // The initial search text from Params is shown in the box.
            txtFind.Text = m_parms.FindText;
            //------------------------------------------------------------

            return true;
        }

        /// <summary>
        /// 데이터 조회해서 시트 출력 
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            string findText = txtFind.Text.Trim(); // 2단계 조회일 경우에만 사용
            //----------------------------------------------------------------------
            // Master Data 
            //----------------------------------------------------------------------
            StringBuilder SQL = new StringBuilder();
            // The customer's code, name and code1 come from the join below, so a product_buy row
            // without a matching customers.code is not listed.
            SQL.Append("SELECT a.ocode, a.pcode, a.ccode, b.comp_name, b.code1 ");
            SQL.Append(" FROM product_buy AS a");
            SQL.Append(" INNER JOIN customers AS b ON a.ccode=b.code");
            // Ocode and Pcode are ints formatted into the text. For example, Ocode 3 and Pcode 120
            // give " WHERE a.ocode = 3   AND a.pcode = 120".
            SQL.AppendFormat(" WHERE a.ocode = {0}", m_parms.Ocode);
            SQL.AppendFormat("   AND a.pcode = {0}", m_parms.Pcode);
            // Rows with the higher main_yn value come first, then rows are sorted by customer
            // code.
            SQL.Append(" ORDER BY a.main_yn DESC, b.code");
            //----------------------------------------------------------------------

            // 조회
            m_helper.RefreshSheetCommon(SQL.ToString(), false);
        }

        /// <summary>
        /// 선택하기 (공통)
        /// </summary>
        /// <returns>정상적 완료 여부</returns>
        bool DataSelect()
        {
            // The return value tells whether the selection finished; Window_ContentRendered and
            // btnSelect_Click ignore it.
            return m_helper.DataSelectCommon();
        }

        /// <summary>
        /// 선택한 행의 DataRow Return
        /// - DataRow가 추가/변경 되었을 경우엔 ImportRow를 사용해서 가져가자
        /// </summary>
        public DataRow GetResultRow()
        {
            // Reads the chosen row from helper state; no query runs here.
            return m_helper.GetResultRowCommon();
        }

        /// <summary>
        /// 선택된 데이터 Return
        /// </summary>
        public DataTable GetResultTable()
        {
            // Returns the table the helper holds as the selection result.
            return m_helper.SelectedDataTable;
        }

        /// <summary>
        /// Call type Return
        /// </summary>
        public string GetResultCallType()
        {
            // Returns the call type recorded by the helper.
            return m_helper.CallType;
        }
        #endregion [User Functions]
        //==================================================================================
    }
}
