  /*
   * Runs a WPF MDI child screen that restores its search and print options from per-user settings
   * and prepares two data grids. The constructor creates the SaleTaxTable database object and
   * three config managers. Window_Loaded then runs LoadedCommon and InitControls, which fills the
   * office combo, restores checkbox, radio and combo states, fills two multi-select type combos
   * and finally calls InitSpread. Window_ContentRendered checks the VIEW_OR_USE authority and may
   * run SetResultNoFirst once. Window_Closing hands m_cfgForm to ClosingCommon and saves both grid
   * layouts.
   */
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Diagnostics.Eventing.Reader;
  using System.Security.Cryptography;
  using System.Windows;
  using System.Windows.Controls;
  using Fenvonix.DbObject;
  using Fenvonix.Modules;
  using ZalneVia;
  using ZalneVia.DB;
  using MjWpfControls;

  namespace Fenvonix
  {
    /// <summary>
    /// SaleTaxManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class SaleTaxManageUC : MdiChildCommon
    {
      #region Field
    
    /// <summary>
    /// These three numbers are set to -1 in the constructor, before InitializeComponent runs.
    /// </summary>
    int m_key_code;
    int m_SaleMastNO;
    int m_SaleMastUpdateNo;
    SaleTaxTable m_dbObject;
    private DataTable m_dtTable_Temp_Select;
    private DataTable m_dtTable_Select;
    private DataTable m_dtTable_Select_Back;
    private System.Data.DataTable m_dtTable;
    private DataTable m_dtTable_Print;
    private DataTable m_dtTable_From;
    private DataTable m_dtTable_To;

    string m_sKey_Mutil = string.Empty;
    string m_sSel_Stand = string.Empty;
    string m_sSel_Take = string.Empty;
    /// <summary>
    /// When m_sPaDate is not empty, InitControls passes this pair to DateTime.Parse for dtpDate and
    /// then clears both, so the preset range is applied only once. A non-empty m_sPaDate with an
    /// unparseable m_ePaDate makes DateTime.Parse throw FormatException.
    /// </summary>
    string m_sPaDate = string.Empty;
    string m_ePaDate = string.Empty;
    /// <summary>
    /// The constructor sets this to "". When it is not empty, InitControls preselects this code in
    /// cmbOffice instead of the logged-in user's office code.
    /// </summary>
    string m_sOcode = string.Empty;

    string m_sPrnno;            // 출력번호 문자열
    string m_sPrnno_Succ;// 출력번호 문자열

    string s_SubComp = string.Empty;        // 종사업장번호
    private  string m_sPname_TaxY = string.Empty;        // 과세품목명
    private string m_sPname_TaxN = string.Empty;        // 면세품목명

    /// <summary>
    /// m_cfgForm is keyed by the runtime type name. Both grid config managers are keyed by
    /// m_cfgForm.GetID(), so the form config must be created first.
    /// </summary>
    ZalneVia.IConfigManager m_cfgForm;
    ZalneVia.IConfigManager m_cfgGrid;

    bool m_bETaxLogin;                      // 국세청 전송용 로그인 체크

    private ConcurrentBag<int> m_MidxBag;
    private string sIssueTime;
    private int iLogWritten = 0;

    private DataTable[] m_dtTable_Print_email;
    #endregion

    #region Event

    private int m_iKey_Cnt;

    /// <summary>
    /// InitControls sets this to 1, 2 or 3 to match rdoVatType_Empty, rdoVatType_In or
    /// rdoVatType_Out.
    /// </summary>
    private int m_vattype;
    /// <summary>
    /// This is copied from m_vattype right after the default of 1 is set and before saved settings
    /// are applied, so after InitControls it holds 1.
    /// </summary>
    private int m_vattype_before;
    private bool m_ChangeOcodeSearchYn;
    private bool m_bSelectSumViewYn;
    private CustomerOfficesFindWindow.Params m_parm_cust;
    private bool isImmdYn;

    #region UI설정값

    private bool m_bPrnSum;
    private int m_iCard_yn;
    private int m_iRecveid_yn;

    private bool m_bWritedate_yn;
    private System.DateTime m_dWritedate;
    private bool m_bDealdate_yn;
    private System.DateTime m_dDealdate;

    private int m_PrnCnt;
    private bool m_bchkSMS;
    private bool m_bchkSeal;
    private int m_iSealKInd;
    private bool m_bchkFreeTaxForm;
    private bool m_bchkSkipPreview;
    private bool m_bchkPrnSerial;
    private bool m_bchkPrnBookNo;
    private bool m_bchkZeroTaxForm;
    private bool m_bchkCPPrn;
    private bool m_bchkDamDang;
    private bool m_bchkDamDangConfirmation;
    private bool m_bchk_Phone;
    private bool m_bchkTaxZero;
    private bool m_bchkPrintBigo;
    private bool m_bchkUseSaleBigo;
    private bool m_bchkEtaxType;
    private int m_iPaperStyle;
    private int m_iPaperStyle_Email;

    private double m_dFontSize;
    private double m_dUpMargin;
    private double m_dLeftMargin;
    private int m_iPrintDateType;
    private int m_iDealDateType;
    private bool m_bDetDateExcept;
    private bool m_bBigoBankbookYn;
    private string m_sBankAccount;
    private bool m_bchkPrintETaxRemarks;
    private bool m_ShowSingleProdInfo;
    private bool m_HiddenZipCode;

    #endregion 

    #region 상단설정 

    private int m_iUpDown;
    private int t_iUpDown;

    private bool m_bTaxKindChange;
    private string m_sTaxCngReason;
    private string m_sTaxCngAPPV;
    private string m_sTaxCngDate;
    private string m_sOriginTaxtype;
    private string m_midx_change;
    private string m_sTaxSn;
    private string m_sBookNo;
    private string m_sIsueNo;

    private string m_sOcode_Hide;
    private string m_sCcode_Hide;
    private int m_iTaxclassification;
    private bool m_Ismail;

    #endregion

    private bool m_bSingleCust_yn;
    private bool b_BottomMjView;
    private IConfigManager m_cfgGridMail;
    /// <summary>
    /// When true, Window_ContentRendered calls SetResultNoFirst(true) and resets this to false, so
    /// that call happens at most once per true setting.
    /// </summary>
    private bool m_bSetResultFirstYn=false;
    private bool m_bSmsQuesion;
    private bool m_bNameQuesion;
    private bool m_bEmailQuesion;

    /// <summary>
    /// Reads the advertisement flag and sets the key numbers before InitializeComponent. It creates
    /// the database object and config managers after it. The mail grid config uses the form ID plus
    /// a suffix, so its layout is stored apart from m_cfgGrid.
    /// </summary>
    public SaleTaxManageUC()
    {
      // bool.Parse accepts only "True" or "False" (ignoring case and surrounding spaces). Any
      // other stored text throws FormatException in the constructor.
      b_BottomMjView = bool.Parse(GVar.ConfigDB.GetValue("엠제이광고표시안함", "False"));
      this.m_key_code = -1;
      this.m_SaleMastNO = -1;
      this.m_SaleMastUpdateNo = -1;
      InitializeComponent();
      this.m_dbObject = new SaleTaxTable(GVar.Db);
      this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
      this.m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
      this.m_cfgGridMail = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_mail_cust_user_grid");
      m_ChangeOcodeSearchYn = true;
      m_sOcode = "";
      m_bSelectSumViewYn = true;
      m_bSetResultFirstYn = false;
      this.m_parm_cust = new CustomerOfficesFindWindow.Params();
      m_bSelectSumViewYn = true;
    }

    /// <summary>
    /// If LoadedCommon returns false, the screen closes and InitControls never runs.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      if (LoadedCommon(m_cfgForm) == false)
      {
        this.Close();
        return;
      }

      InitControls();
    }

    /// <summary>
    /// Saved settings are compared as strings against bool.ToString(), which gives "True" or
    /// "False". The match is case-sensitive, so a stored "true" does not count as checked. A
    /// missing key falls back to "False".
    /// </summary>
    private void InitControls()
    {
      this.m_parm_cust.IsAllowMultiSelect = true;
      this.fbCustomerOffices.Parms = this.m_parm_cust;

      if (m_sPaDate != string.Empty)
      {
        dtpDate.SelectedDate1 = DateTime.Parse(m_sPaDate);
        dtpDate.SelectedDate2 = DateTime.Parse(m_ePaDate);
        m_sPaDate = string.Empty;
        m_ePaDate = string.Empty;
      }

      // AddonOfficesDirector decides whether GetFillComboBoxData gets 1 or 0. The last argument of
      // Fill is the office code to preselect.
      if (m_sOcode != "") // 사업장-스케줄-계산서 이동 시
      {
        if (GVar.ConfigDB.AddonOfficesDirector == true)
          FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.NONE, m_sOcode);
        else
          FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.NONE, m_sOcode);
      }
      else
      {
        if (GVar.ConfigDB.AddonOfficesDirector == true)
          FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 1), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);
        else
          FillComboBoxUtil.Fill(cmbOffice, OfficesTable.GetFillComboBoxData(false, 0), FillComboBoxUtil.TopItemType.NONE, GVar.LoginUser.OfficeCode);
      }

      // Stand is applied after Take, so if both were saved as "True", the Stand assignment runs
      // last.
      if (m_cfgForm.GetValue("rdoRePrn_Take", false.ToString()) == true.ToString())
      {
        rdoRePrn_Take.IsChecked = true;
      }
      if (m_cfgForm.GetValue("rdoRePrn_Stand", false.ToString()) == true.ToString())
      {
        rdoRePrn_Stand.IsChecked = true;
      }

      // The "False" branch also catches a missing key. Only this branch calls SetStartSerial, and
      // any other stored string takes the else branch.
      if (m_cfgForm.GetValue("chkAutoSn", false.ToString()) == false.ToString())
      {
        this.chkAutoSn.IsChecked = false;
        SetStartSerial();
      }
      else
      {
        this.chkAutoSn.IsChecked = true;
      }

      // The three number boxes can be edited only while automatic numbering is off. IsChecked was
      // just set to a non-null value, so the bool cast cannot fail here.
      this.txtTaxSn.IsEnabled = !(bool)this.chkAutoSn.IsChecked;
      this.txtBookNo.IsEnabled = !(bool)this.chkAutoSn.IsChecked;
      this.txtIsueNo.IsEnabled = !(bool)this.chkAutoSn.IsChecked;

      // Sets the default VAT option first, so the screen has one even when chkVatRemain is off or
      // no VAT option was saved.
      this.rdoVatType_Empty.IsChecked = true;
      m_vattype = 1;

      m_vattype_before = m_vattype;

      // The three checks run in order and later matches overwrite earlier ones. For example, if In
      // and Out were both saved as "True", m_vattype ends as 3.
      if (bool.Parse(m_cfgForm.GetValue("chkVatRemain", "False")) == true)
      {
        if (m_cfgForm.GetValue("rdoVatType_Empty", false.ToString()) == true.ToString())
        {
          this.rdoVatType_Empty.IsChecked = true;
          m_vattype = 1;
        }

        if (m_cfgForm.GetValue("rdoVatType_In", false.ToString()) == true.ToString())
        {
          this.rdoVatType_In.IsChecked = true;
          m_vattype = 2;
        }

        if (m_cfgForm.GetValue("rdoVatType_Out", false.ToString()) == true.ToString())
        {
          this.rdoVatType_Out.IsChecked = true;
          m_vattype = 3;
        }
      }

      // The same pattern as chkAutoSn is used here and for the next two checkboxes: "False" or a
      // missing key leaves the box unchecked, and any other string checks it.
      if (m_cfgForm.GetValue("chkNoCompNo", false.ToString()) == false.ToString())
      {
        this.chkNoCompNo.IsChecked = false;
      }
      else
      {
        this.chkNoCompNo.IsChecked = true;
      }

      if (m_cfgForm.GetValue("chkNoTaxChangeYn", false.ToString()) == false.ToString())
      {
        this.chkNoTaxChangeYn.IsChecked = false;
      }
      else
      {
        this.chkNoTaxChangeYn.IsChecked = true;
      }
      if (m_cfgForm.GetValue("chkZeroTaxChangeYn", false.ToString()) == false.ToString())
      {
        this.chkZeroTaxChangeYn.IsChecked = false;
      }
      else
      {
        this.chkZeroTaxChangeYn.IsChecked = true;
      }

      // bool.Parse throws if this setting holds anything other than "True" or "False".
      if (bool.Parse(m_cfgForm.GetValue("매출세금계산서_조회시소계숨김", "False")) == true)
      {
        chkHideGroup.IsChecked = true;
      }

      // Each combo index falls back to 0 when the stored text is not an integer. For example,
      // "abc" gives SelectedIndex 0.
      int iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("결제구분", "0"), out iCmb) == false) iCmb = 0;
      this.cmbCardType.SelectedIndex = iCmb;

      iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("발행구분", "0"), out iCmb) == false) iCmb = 0;
      this.cmbPublishType.SelectedIndex = iCmb;

      iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("cmb0Skip", "0"), out iCmb) == false) iCmb = 0;
      this.cmb0Skip.SelectedIndex = iCmb;

      iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("정렬구분", "0"), out iCmb) == false) iCmb = 0;
      this.cmbOrderType.SelectedIndex = iCmb;

      iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("정렬차순", "0"), out iCmb) == false) iCmb = 0;
      this.cmbOrderIng.SelectedIndex = iCmb;

      iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("정렬구분_P", "0"), out iCmb) == false) iCmb = 0;
      this.cmbOrderType_p.SelectedIndex = iCmb;

      iCmb = 0;
      if (int.TryParse(m_cfgForm.GetValue("정렬차순_P", "0"), out iCmb) == false) iCmb = 0;
      this.cmbOrderIng_p.SelectedIndex = iCmb;

      // rdoGrid_Sum stays checked if it was already checked before this line, even when nothing
      // was saved. rdoGrid_Detail is restored only when that is not the case.
      if (m_cfgForm.GetValue("rdoGrid_Sum", false.ToString()) == true.ToString() || this.rdoGrid_Sum.IsChecked == true)
        this.rdoGrid_Sum.IsChecked = true;
      else if (m_cfgForm.GetValue("rdoGrid_Detail", false.ToString()) == true.ToString())
        this.rdoGrid_Detail.IsChecked = true;

      // Each combo gets its own list with the same five TaxptypeType entries. Calling
      // SelectAllItems then selects all five on both combos at start.
      List<KeyValuePair<int, string>> taxptypeStand = new List<KeyValuePair<int, string>>();
      taxptypeStand.Add(new KeyValuePair<int, string>((int)TaxptypeType.NONE, "미지정"));
      taxptypeStand.Add(new KeyValuePair<int, string>((int)TaxptypeType.PAPER, "종이발행"));
      taxptypeStand.Add(new KeyValuePair<int, string>((int)TaxptypeType.EMAIL, "이메일발행"));
      taxptypeStand.Add(new KeyValuePair<int, string>((int)TaxptypeType.ETAX, "국세청전송"));
      taxptypeStand.Add(new KeyValuePair<int, string>((int)TaxptypeType.HOLD, "계산서미발행"));

      cmbTaxptype_Stand.ItemsSource = taxptypeStand;
      this.cmbTaxptype_Stand.SelectAllItems();

      List<KeyValuePair<int, string>> taxptypeTake = new List<KeyValuePair<int, string>>();
      taxptypeTake.Add(new KeyValuePair<int, string>((int)TaxptypeType.NONE, "미지정"));
      taxptypeTake.Add(new KeyValuePair<int, string>((int)TaxptypeType.PAPER, "종이발행"));
      taxptypeTake.Add(new KeyValuePair<int, string>((int)TaxptypeType.EMAIL, "이메일발행"));
      taxptypeTake.Add(new KeyValuePair<int, string>((int)TaxptypeType.ETAX, "국세청전송"));
      taxptypeTake.Add(new KeyValuePair<int, string>((int)TaxptypeType.HOLD, "계산서미발행"));

      cmbTaxptype_Take.ItemsSource = taxptypeTake;
      this.cmbTaxptype_Take.SelectAllItems();

      // The expander state is restored with bool.Parse, which throws on a stored value that is not
      // a boolean.
      this.expander1.IsExpanded = bool.Parse(this.m_cfgForm.GetValue("expander1", bool.FalseString));
      this.searchLimitBox.Setting(m_cfgForm);
      // Set_Form runs before InitSpread, so it acts before the grids get their number formats and
      // summaries.
      Set_Form();
      this.InitSpread();

    }

    /// <summary>
    /// Sets up the query grid first, then the selection grid.
    /// </summary>
    private void InitSpread()
    {
      InitSpread_1();
      InitSpread_2();
    }


    /// <summary>
    /// Uses the QUERY style with m_cfgGrid. Decimal places for quantity, price and amount columns
    /// come from ConfigDB. Group and total summaries cover only qty, sup_amt, vat and tot_amt, so
    /// price and dc are formatted but not summed.
    /// </summary>
    private void InitSpread_1()
    {
      // 기본 스프레드 설정
      this.dataGrid1.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.QUERY);

      // Each of the two employee combo columns gets its own list from a separate call.
      this.cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
      this.cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

      dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum);   // 수량
      dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
      dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);   // 공급가액
      dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);   // 부가세
      dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptAmtDecNum);   // 할인
      dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);

      dataGrid1.AddGroupSummary("qty", GVar.ConfigDB.OptQtyDecNum);   // 수량
      dataGrid1.AddGroupSummary("sup_amt", GVar.ConfigDB.OptAmtDecNum);   // 공급가액
      dataGrid1.AddGroupSummary("vat", GVar.ConfigDB.OptAmtDecNum);   // 부가세
      dataGrid1.AddGroupSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);// 합계

      dataGrid1.AddTotalSummary("qty", GVar.ConfigDB.OptQtyDecNum);   // 수량
      dataGrid1.AddTotalSummary("sup_amt", GVar.ConfigDB.OptAmtDecNum);   // 공급가액
      dataGrid1.AddTotalSummary("vat", GVar.ConfigDB.OptAmtDecNum);   // 부가세
      dataGrid1.AddTotalSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);// 합계

    }

    /// <summary>
    /// Uses the EDIT style and the same m_cfgGrid manager as dataGrid1. It formats five columns (no
    /// dc) and sums the same four columns.
    /// </summary>
    private void InitSpread_2()
    {
      // 기본 스프레드 설정
      this.dataGrid1_Select.SetMjStyle(this.m_cfgGrid, this, MjDataGrid.MjDataGridStyle.EDIT);

      dataGrid1_Select.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum);   // 수량
      dataGrid1_Select.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
      dataGrid1_Select.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptAmtDecNum);   // 공급가액
      dataGrid1_Select.SetColumnTypeNumber("vat", GVar.ConfigDB.OptAmtDecNum);   // 부가세
      dataGrid1_Select.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptAmtDecNum);

      dataGrid1_Select.AddGroupSummary("qty", GVar.ConfigDB.OptQtyDecNum);   // 수량
      dataGrid1_Select.AddGroupSummary("sup_amt", GVar.ConfigDB.OptAmtDecNum);   // 공급가액
      dataGrid1_Select.AddGroupSummary("vat", GVar.ConfigDB.OptAmtDecNum);   // 부가세
      dataGrid1_Select.AddGroupSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);// 합계

      dataGrid1_Select.AddTotalSummary("qty", GVar.ConfigDB.OptQtyDecNum);   // 수량
      dataGrid1_Select.AddTotalSummary("sup_amt", GVar.ConfigDB.OptAmtDecNum);   // 공급가액
      dataGrid1_Select.AddTotalSummary("vat", GVar.ConfigDB.OptAmtDecNum);   // 부가세
      dataGrid1_Select.AddTotalSummary("tot_amt", GVar.ConfigDB.OptAmtDecNum);// 합계

    }

    /// <summary>
    /// The authority check runs after rendering, and a failed check closes the screen before focus
    /// moves or SetResultNoFirst can run.
    /// </summary>
    void Window_ContentRendered(object sender, EventArgs e)
    {
      if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE) == false)
      {
        this.Close();
        return;
      }

      this.dtpDate.Focus();
      if (m_bSetResultFirstYn == true)
      {
        SetResultNoFirst(true);
        m_bSetResultFirstYn = false;
      }
    }

    /// <summary>
    /// Passes the form config to ClosingCommon, then saves the layouts of both grids.
    /// </summary>
    private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
    {
      ClosingCommon(m_cfgForm);

      this.dataGrid1.MjSaveLayout();
      this.dataGrid1_Select.MjSaveLayout();


    }




    #endregion
  }
}
