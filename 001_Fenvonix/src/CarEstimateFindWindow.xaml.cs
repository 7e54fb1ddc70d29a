/*
 * Provides a modal lookup for car estimates. On load it applies the shared window settings, sets
 * the date range to today and styles both grids. After the first render it queries master rows for
 * m_ocode within that range. Each change of the current master row reloads that estimate's detail
 * lines into the lower grid. A double-click, Enter or the select button stores the row's midx in
 * ResultMasterIdx and sets DialogResult, which ends ShowDialog. The caller assigns m_ocode before
 * showing the window and reads ResultMasterIdx afterwards.
 */
using ZalneVia;
using MjWpfForms;
using MjWpfControls;
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Fenvonix.Modules;
using Fenvonix.Properties;

namespace Fenvonix
{
    /// <summary>
    /// 자동차견적서 찾기 Window
    /// Window.ShowDialog() 으로 띄워야 함.
    /// </summary>
    public partial class CarEstimateFindWindow : Window
    {
        // constant value ..........
        private readonly string  MST_TABLE_NAME;
        /// <summary>
        /// The two table names are assigned once in the constructor and are inserted directly into
        /// the master and detail SELECT statements.
        /// </summary>
        private readonly string  DET_TABLE_NAME;
        // property ..........

        /// <summary>
        /// 찾기 결과값 팝업창에서 선택한 레코드의 master idx
        /// </summary>
        public int ResultMasterIdx  { get; private set; }

        // field ..........
        private DataTable  m_dtMast;
        /// <summary>
        /// Holds the detail rows bound to dataGrid2. ClearDetailGrids empties it in place, and
        /// RefreshSheet2_1 disposes it and replaces it.
        /// </summary>
        private DataTable  m_dtDet;

        /// <summary>
        /// The owner code that filters the master query. It stays 0 unless the caller assigns it
        /// before the window renders.
        /// </summary>
        public int  m_ocode;

        /// <summary>
        /// The form settings are keyed by this window's type name, and the grid settings are keyed
        /// by the form settings' ID. Both grids share m_cfgGrid.
        /// </summary>
        private IConfigManager  m_cfgForm;
        private IConfigManager  m_cfgGrid;

        /// <summary>
        /// 생성자
        /// </summary>
        public CarEstimateFindWindow()
        {
            InitializeComponent();  // WPF용 InitializeComponent() 실행
            
            // form 로딩시 조회할 레코드번호 클리어
            ResultMasterIdx = -1;

            MST_TABLE_NAME = "car_estimate_m";
            DET_TABLE_NAME = "car_estimate_d";

            // This must run before the next line, because the grid configuration is looked up by
            // the ID this call returns.
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        #region [TopForm - event]

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before any control is initialised.
            if ( !GMod.WindowLoadedCommon(this, m_cfgForm) )
            {
                Close();
                return;
            }

            if ( !InitControls() )
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// The first master query runs here, after the window has been drawn, and not in
        /// Window_Loaded.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            RefreshSheet();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch ( e.Key )
            {
            case Key.F5:
                // Only a plain F5 triggers a query; F5 with a modifier key passes through
                // unhandled.
                if ( ModifierKeys.None == e.KeyboardDevice.Modifiers )
                {
                    ControlsUtil.PerformClick(btnQuery);
                    e.Handled = true;
                }
                break;
            case Key.Escape:
                if ( ModifierKeys.None == e.KeyboardDevice.Modifiers )
                {
                    ControlsUtil.PerformClick(btnClose);
                    e.Handled = true;
                }
                break;
            }
        }

        /// <summary>
        /// Saves the shared window settings and then the master grid's column layout.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            
            dataGrid1.MjSaveLayout();
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click counts as a selection.
            if ( MouseButton.Left != e.ChangedButton )  return;

            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Enter key is marked handled before selecting, so the grid does not process it as
            // well.
            if ( e.Key == Key.Return )
            {
                e.Handled = true;

                ControlsUtil.PerformClick(btnSelect);
            }
        }

        /// <summary>
        /// NewItem is null when the grid has no current row, for example after a requery returns
        /// nothing. The detail rows are then emptied.
        /// </summary>
        private void dataGrid1_CurrentItemChanged(object sender, DevExpress.Xpf.Grid.CurrentItemChangedEventArgs e)
        {
            if ( null == e.NewItem )
            {
                ClearDetailGrids();
                return;
            }

            RefreshSheet2(e.NewItem as DataRowView);
        }

        /// <summary>
        /// Fills the unbound columns with text for the 0/1 flags. 0 becomes 미적용 and 1 becomes 적용; a
        /// DB null or any other number gives an empty string. For example, check_insurance = 1
        /// shows 적용.
        /// </summary>
        private void dataGrid1_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if ( e.IsGetData )
            {
                string  strValue = string.Empty;

                if ( e.Column == col_check_insurance_name )
                {
                    if ( DBNull.Value != e.GetListSourceFieldValue("check_insurance") )
                    {
                        int  n = Convert.ToInt32(e.GetListSourceFieldValue("check_insurance"));
                        if ( 0 == n )
                            strValue = "미적용";
                        else if ( 1 == n )
                            strValue = "적용";
                    }

                    e.Value = strValue;
                }
                else if ( e.Column == col_check_normal_name )
                {
                    if ( DBNull.Value != e.GetListSourceFieldValue("check_normal") )
                    {
                        int  n = Convert.ToInt32(e.GetListSourceFieldValue("check_normal"));
                        if ( 0 == n )
                            strValue = "미적용";
                        else if ( 1 == n )
                            strValue = "적용";
                    }

                    e.Value = strValue;
                }
            }
        }
        #endregion

        #region [Tool Bar - event]

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clicking either radio button, such as the row-limit choice, reruns the master query
        /// immediately.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ControlsUtil.PerformClick(btnQuery);
        }
        #endregion

        #region [Controls - event]
        /// <summary>
        /// The query reruns only after a successful customer find.
        /// </summary>
        private void fbCustomer_AfterFind(object sender, bool succ)
        {
            if ( !succ )  return;

            ControlsUtil.PerformClick(btnQuery);
        }

        #endregion

        #region [Init Controls]
        private bool InitControls()
        {
            // The date range is reset to today on every load, so the first query lists today's
            // estimates.
            termEstidate.ToDay();

            InitSpread_Mst();
            InitSpread_Det();

            return true;
        }

        /// <summary>
        /// 마스터(상단) 그리드를 초기화 함.
        /// </summary>
        private void InitSpread_Mst()
        {
            // grid columns 정의 ............
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.NO_ROW_INDICATOR);

            // km is shown with zero decimal places.
            dataGrid1.SetColumnTypeNumber("km", 0);
        }

        /// <summary>
        /// 디테일(하단) 그리드를 초기화 함.
        /// </summary>
        private void InitSpread_Det()
        {
            // grid columns 정의 ............
            dataGrid2.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.NO_ROW_INDICATOR);

            // Unit price uses the configured price precision; discount, supply, VAT and total
            // amounts use the amount precision.
            dataGrid2.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            dataGrid2.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);
            dataGrid2.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);
            dataGrid2.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);
            dataGrid2.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);
        }
        #endregion

        #region [User Defined Methods]

        /// <summary>
        /// DB에서 마스터(상단) 시트 내용을 조회하여 데이터테이블을 셋트한다.
        /// </summary>
        private void RefreshSheet()
        {

            // The INNER JOINs keep only estimates that have a matching customer row and a matching
            // customer_car row.
            StringBuilder  sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" a.midx, a.estidate, c.comp_name, cc.number AS car_number");
            sb.Append(" , a.title, a.vattype, a.km, a.check_insurance");
            sb.Append(" , a.check_normal, a.remarks");

            sb.AppendFormat(" FROM (({0} AS a ", MST_TABLE_NAME);
            sb.Append(" INNER JOIN customers AS c ON a.ccode = c.code)");
            sb.Append(" INNER JOIN customer_car AS cc ON a.car_code = cc.code)");

            sb.Append(" WHERE");
            sb.Append(" 1 = 1");

            // m_ocode is an int and is formatted directly into the SQL. Each date text has its
            // single quotes doubled, so O'x becomes O''x inside the literal.
            sb.AppendFormat(" and a.ocode = {0}", m_ocode);
            sb.AppendFormat(" and a.estidate BETWEEN '{0}' AND '{1}'",
                (termEstidate.Text1 ?? string.Empty).Replace("'", "''"),
                (termEstidate.Text2 ?? string.Empty).Replace("'", "''"));

            sb.Append(" ORDER BY a.midx DESC");

            string  strSql = sb.ToString();
            // IsChecked is a nullable bool, so an indeterminate value counts as unchecked.
            // Combined with ORDER BY midx DESC, the 10-row limit keeps the ten highest midx
            // values.
            if ( true == rdoLimit0.IsChecked )
            {
                strSql = GVar.Db.MakeSqlLimit(strSql, 10);
            }

            // select query 실행, 리턴되는 record set으로 DataTable 채움 ............
            if ( m_dtMast != null )        m_dtMast.Dispose();
            // The previous table is disposed before the new result replaces it, and the grid is
            // then rebound to the new table.
            m_dtMast = GVar.Db.GetDataTable(strSql, true, false);

            // 그리드 설정
            dataGrid1.ItemsSource = m_dtMast;

            // 조건에 맞는 레코드가 없으면 알림
            if ( m_dtMast.Rows.Count == 0 )
            {
                // When no rows match, a notice is shown and focus is left where it was instead of
                // moving to the grid.
                FloatMsg.Show(Properties.Resources.MSG_FIND_FAIL, false, 1000);
                return;
            }

            dataGrid1.View.Focus();
        }

        /// <summary>
        /// 디테일(하단) 시트 내용을 조회하여 데이터테이블을 셋트한다.<br />
        /// </summary>
        /// <param name="_rowv"></param>
        private void RefreshSheet2(DataRowView _rowv)
        {
            // The detail rows are cleared first, so a null row still leaves the lower grid empty.
            ClearDetailGrids();

            if ( _rowv == null )  return;

            // 마스터 조회 결과에서 master idx 값을 읽음
            int  idx = (int)_rowv["midx"];

            // The detail query runs on every change of the current master row.
            RefreshSheet2_1(idx);
        }

        /// <summary>
        /// 디테일(하단) 시트를 모두 지운다.
        /// </summary>
        private void ClearDetailGrids()
        {
            // Clear removes the rows but keeps the same table instance bound to dataGrid2.
            if ( m_dtDet != null )        m_dtDet.Clear();
        }

        /// <summary>
        /// 디테일(하단)그리드를 데이터를 셋트한다.<br />
        /// DB의 세부 테이블에서 조회함
        /// </summary>
        /// <param name="_midx"></param>
        private void RefreshSheet2_1(int _midx)
        {
            StringBuilder  sb = new StringBuilder();
            sb.Append("SELECT d.*");
            sb.AppendFormat(" FROM {0} AS d", DET_TABLE_NAME);
            // _midx is an int and goes straight into the SQL. Lines come back ordered by seq.
            sb.AppendFormat(" WHERE d.midx = {0}", _midx);
            sb.Append(" ORDER BY d.seq");

            string  strSql = sb.ToString();

            // select query 실행, 리턴되는 record set으로 DataTable 채움 ............
            if ( m_dtDet != null )        m_dtDet.Dispose();
            m_dtDet = GVar.Db.GetDataTable(strSql, true, false);

            dataGrid2.ItemsSource = m_dtDet;
        }

        /// <summary>
        /// 상단 그리드에서 선택한 항목을 상위 창(부모 창)에 리턴하고 CarEstimateFindWindow는 닫힘.
        /// </summary>
        private void DataSelect()
        {
            // A negative focused row handle means no data row is focused, for example when the
            // grid is empty.
            int  n = dataview.FocusedRowHandle;

            // 선택한 row가 없으면 리턴
            if ( n < 0 )
            {
                MessageBox.Show(Properties.Resources.MSG_NOT_SELECT);
                return;
            }

            // GetRow : 해당 row를 DataRowView로 리턴해 줌.
            DataRowView  rowv = dataGrid1.GetRow(n) as DataRowView;
            if ( rowv == null )
            {
                MessageBox.Show(Properties.Resources.MSG_NOT_SELECT);
                return;
            }

            // Setting DialogResult to true closes a window shown with ShowDialog and returns true
            // to the caller. Without a selection, ResultMasterIdx keeps the -1 set in the
            // constructor.
            DataRow      row = rowv.Row;

            // 자동차견적서 master idx값을 미리 세팅해 놓음.
            // Form 로딩시 조회할 레코드번호 세팅됨.
            ResultMasterIdx = (int)row["midx"];

            // 팝업창을 띄운 곳에서 모드 입력 구분 처리 완료시
            this.DialogResult = true;
        }
        #endregion
    }
}
