using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ZalneVia;
using DevExpress.Xpf.Grid;
using MjWpfForms;
using Fenvonix.Properties;

using Fenvonix.Modules;


namespace Fenvonix
{
  public partial class SaleImmdTaxFindWindow : Window
	{
    #region -- Member --
    private readonly string MST_TABLE_NAME;
    private readonly string DET_TABLE_NAME;
    private DataTable m_dtTable;
    public int m_ocode;
    private IConfigManager m_cfgForm;
    private IConfigManager m_cfgGrid;

    /// <summary>
    /// Selected master index
    /// 선택된 마스터 번호
    /// </summary>
    public int ResultMasterIdx { get; private set; }

    #endregion -------------------
    #region -- Win override --
    /// <summary>
    /// Instantiation.
    /// 인스턴스 초기화.
    /// </summary>
    public SaleImmdTaxFindWindow()
    {
      InitializeComponent();
      // -1 marks "nothing chosen" for the caller.
      ResultMasterIdx = -1;
      MST_TABLE_NAME = "sale_tax_m";
      DET_TABLE_NAME = "sale_tax_d";
      m_cfgForm = GMod.GetUserConfig(
                      this.GetType().Name,
                      1);
      // The grid settings are keyed by the form config's ID, so the form config must be loaded
      // first.
      m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
    }

    #endregion -------------------
    #region -- Event处理 --
    /// <summary>
    /// Loading when form
    /// 화면 로드 이벤트
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // If the common load step or control setup fails the window closes before it is rendered.
      if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
      {
        Close();
        return;
      }

      if (InitControls() == false)
      {
        Close();
        return;
      }
    }

    /// <summary>
    /// Window shown handle event
    /// 창을 열었을 때 이벤트 처리
    /// </summary>
    private void Window_ContentRendered(object sender, EventArgs e)
    {
      // The first query runs only after the content is shown, so the date term and office box are
      // already set up.
      RefreshSheet();
    }

    /// <summary>
    /// 창 닫을 때 이벤트 처리
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      GMod.WindowClosingCommon(this, m_cfgForm);

      //Save the gird layout
      //그리드 레이아웃 저장
      dataGrid1.MjSaveLayout();
    }

    /// <summary>
    /// Keyboard down handle event
    /// 키보드 입력 처리
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Escape:
          // Only a bare Escape or F5 is handled; with any modifier the key passes on.
          if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            return;

          //press close button 
          ControlsUtil.PerformClick(btnClose);
          e.Handled = true;

        break;
        case Key.F5:
          if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            return;

          //press refresh button 
          ControlsUtil.PerformClick(btnQuery);
          e.Handled = true;
        break;
      }
    }

    /// <summary>
    /// Doubleclick event in grid control
    /// grid 컨트롤 더블클릭 이벤트
    /// </summary>
    private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
    {
      // Only left-button double clicks select.
      if (e.ChangedButton != MouseButton.Left)
        return;

      ControlsUtil.PerformClick(btnSelect);
    }

    /// <summary>
    /// Keyboard down handle event for datagrid
    /// 데이타 그리드 키보드 입력 처리
    /// </summary>
    private void dataGrid1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key != Key.Return)
        return;

      // Enter is marked handled so the grid does not also move to the next row.
      e.Handled = true;

      //press the select button
      //선택 버튼 누르기
      ControlsUtil.PerformClick(btnSelect);
    }

    /// <summary>
    /// Search button event handling
    /// 검색 버튼 이벤트 처리
    /// </summary>
    private void btnQuery_Click(object sender, RoutedEventArgs e)
    {
      RefreshSheet();
    }

    /// <summary>
    /// Select button event handling
    /// 선택 버튼 이벤트 처리
    /// </summary>
    private void btnSelect_Click(object sender, RoutedEventArgs e)
    {
      DataSelect();
    }

    /// <summary>
    /// Close button event handling
    /// 닫기 버튼 이벤트 처리
    /// </summary>
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Radio button click event
    /// 라디오 버튼 클릭 이벤트
    /// </summary>
    private void RadioButton_Click(object sender, RoutedEventArgs e)
    {
      ControlsUtil.PerformClick(btnQuery);
    }

    /// <summary>
    /// FindBox control event handling
    /// FindBox 컨트롤 이벤트 처리
    /// </summary>
    private void fbCustomerOffices_AfterFind(object sender, bool succ)
    {
      // A failed lookup leaves the list as it is.
      if (succ == false)
        return;

      ControlsUtil.PerformClick(btnQuery);
    }

    #endregion -------------------
    #region -- User function --

    /// <summary>
    /// Control initiallizing, this method is network transaction function.
    /// 컨트롤 초기화, 이 메소드는 네트워크 트랜잭션이 발생합니다.
    /// </summary>
    private bool InitControls()
    {
      //Date control initiallizing
      //날짜 컨트롤 초기화
      this.termDealdate.ToDay();

      //Initialization setting for search criteria 1
      //조회 조건 1의 초기화 설정
      var parms = new CustomerOfficesFindWindow.Params("");
      this.fbCustomerOffices.Parms = parms;

    

      //Initialize the spread sheet
      //스프레드시트 초기화
      this.InitSpread();

      return true;
    }

    /// <summary>
    /// Spread sheet initiallizing
    /// 스프레드시트 초기화
    /// </summary>
    private void InitSpread()
    {
      this.dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.FindWindow);
			this.dataGrid1.SetColumnTypeNumber("sum_amt", GVar.ConfigDB.OptAmtDecNum, true);
			this.dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum, true);
			this.dataGrid1.SetColumnTypeNumber("total", GVar.ConfigDB.OptAmtDecNum, true);
    }

    /// <summary>
    /// Numeric value for SQL, anything else becomes NULL
    /// SQL용 숫자 값
    /// </summary>
    private static string SqlNumber(string value)
    {
      long number;
      // Only whole numbers within the long range pass; anything else, including null or
      // overflowing text, becomes NULL.
      return long.TryParse(value, out number) ? number.ToString() : "NULL";
    }

    /// <summary>
    /// Quoted text literal for SQL
    /// SQL용 문자열 리터럴
    /// </summary>
    private static string SqlText(string value)
    {
      // Doubling single quotes keeps a quote in the value inside the literal; null becomes an
      // empty literal.
      return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }

    /// <summary>
    /// Refresh sheet. Retrieval and updates
    /// 조회 및 갱신
    /// </summary>
    private void RefreshSheet()
    {
      #region ----조회----
      var sb = new StringBuilder();

      sb.Append(" select ");
      sb.Append(" a.midx, a.writedate, a.sum_amt, a.vat, a.total,");
      sb.Append(" Case a.cnt when 0 ");
      sb.Append(" then b.pname  ");
      sb.Append(" Else concat(b.pname,' 외 ',a.cnt,'건')  ");
      sb.Append(" END As pname,  ");
      sb.Append(" a.comp_name, a.ccode_o  ");
      sb.Append(" from ");
      sb.Append(" (select ");
      sb.Append(" m.midx as midx, ");
      sb.Append(" m.writedate as writedate, ");
      sb.Append(" c.comp_name as comp_name, ");
      sb.Append(" c.code as ccode_o, ");
      sb.Append(" sum(d.sup_amt) as sum_amt, ");
      sb.Append(" sum(d.vat) as vat, ");
      sb.Append(" sum(d.sup_amt) + sum(d.vat) as total, ");
      // One detail row per invoice is counted here, so cnt is the number of items beyond the
      // first; an invoice with 3 items gives cnt 2 and pname "X 외 2건", one item gives cnt 0 and
      // the bare name.
      sb.Append(" count(*) - 1 as cnt ");
      sb.AppendFormat(" from (({0} as m ", MST_TABLE_NAME);
      sb.AppendFormat(" inner join {0} as d on m.midx = d.midx) ", DET_TABLE_NAME);
      sb.Append(" inner join customer_offices as c on c.code = m.ccode_o) ");
      sb.Append(" where ");
      sb.Append(" m.immd_yn = 1 ");
      // Dates are passed as quoted text, so the range compares as the database casts the text;
      // BETWEEN includes both end dates.
      sb.AppendFormat(" and m.writedate BETWEEN {0} AND {1}", SqlText(this.termDealdate.Text1), SqlText(this.termDealdate.Text2));

      // An empty code means no office filter; any other code is added to both subqueries.
      if (this.fbCustomerOffices.Code != string.Empty)
      {
        // SqlNumber turns a code that is not a whole number into NULL, and "= NULL" matches no
        // row, so a non-numeric code yields an empty list rather than an error.
        sb.AppendFormat(" and m.ccode_o = {0}", SqlNumber(this.fbCustomerOffices.Code));
      }

      // m_ocode is public and read at query time, so the caller must set it before the window is
      // rendered, when the first query runs.
      sb.AppendFormat(" AND m.ocode = {0}", m_ocode);
      sb.Append(" group by m.midx, m.writedate,c.comp_name,c.code) a inner join  ");
      sb.Append(" (select  ");
      sb.Append(" m.midx as midx, ");
      sb.Append(" d.pname as pname ");
      sb.AppendFormat(" from {0} as m ", MST_TABLE_NAME);
      sb.AppendFormat(" inner join {0} as d on m.midx = d.midx ", DET_TABLE_NAME);
      sb.Append(" where ");
      sb.Append(" m.immd_yn = 1 ");
      // Only the seq = 1 detail row supplies the shown item name; an invoice with no seq = 1 row
      // drops out of the inner join and is not listed even when its totals exist.
      sb.Append(" and d.seq = 1 ");
      // The date range, client office and ocode filters are repeated here so this subquery covers
      // the same invoices as the totals subquery above; change both together.
      sb.AppendFormat(" and m.writedate BETWEEN {0} AND {1}", SqlText(this.termDealdate.Text1), SqlText(this.termDealdate.Text2));

      if (this.fbCustomerOffices.Code != string.Empty)
      {
        sb.AppendFormat(" and m.ccode_o = {0}", SqlNumber(this.fbCustomerOffices.Code));
      }
      sb.AppendFormat(" AND m.ocode = {0}", m_ocode);
      sb.Append(" group by m.midx,d.pname) b on  a.midx = b.midx ");
      // Newest invoice first; with the 10-row limit this keeps the ten highest midx values.
      sb.Append(" ORDER BY a.midx DESC");

      var query = sb.ToString();

      // Limit
      if (rdoLimit0.IsChecked == true)
      {
        // The limit is applied to the whole assembled query, after ORDER BY, so it must stay the
        // last step before running it.
        query = GVar.Db.MakeSqlLimit(query, 10);
      }

      // Search
      if (m_dtTable != null)
        m_dtTable.Dispose();

      // The old table is disposed before the new one replaces it as the grid source.
      m_dtTable = GVar.Db.GetDataTable(query, true);
      this.dataGrid1.ItemsSource = m_dtTable;


      // On an empty result the message disappears after about 1000 ms and focus is left where it
      // was.
      if (m_dtTable.Rows.Count == 0)
      {
        FloatMsg.Show(Properties.Resources.MSG_FIND_FAIL, false, 1000);
      }
      else
      {
        this.dataGrid1.View.Focus();
      }
      #endregion -------------------

    }

    /// <summary>
    /// Confirm the selection
    /// 선택 확인
    /// </summary>
    private void DataSelect()
    {
      #region ----예외처리----
      // A negative handle means no data row is focused, for example an empty grid or a group row.
      int focusrow = this.dataview.FocusedRowHandle;
      if (focusrow < 0)
      {
        MessageBox.Show(Properties.Resources.MSG_NOT_SELECT);
        return;
      }
      #endregion -------------------

      //get data row.
      //데이타 행 가져오기.
      DataRowView dr = this.dataGrid1.GetRow(focusrow) as DataRowView;
      if (dr == null)
      {
        MessageBox.Show(Properties.Resources.MSG_NOT_SELECT);
        return;
      }

      //save return value
      //반환 값 저장
			ResultMasterIdx = (int)dr.Row["midx"];      

      // Setting DialogResult closes the modal dialog; ResultMasterIdx stays -1 whenever it closes
      // any other way.
      this.DialogResult = true;
    }
    #endregion -------------------


  }
}
