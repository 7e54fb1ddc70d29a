using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Configuration;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;
using DevExpress.Data;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using MjWpfControls;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using Fenvonix.Properties;
using Fenvonix.UserControls;
using Fenvonix.BaseClasses;
using DevExpress.Xpf.Printing;

namespace Fenvonix
{
    /// <summary>세금계산서관리 - 전자세금</summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        private DataTable m_dtTable = null;
        private IConfigManager m_cfgForm = null;
        private IConfigManager m_cfgGrid = null;
        private IConfigManager m_cfgGridMail = null;
        private FindSetupWindow m_FindSetupWindow = null;
        private Int64 m_nBIZNO_ID = 0;

        private SaleTaxTable m_dbObject = null;
        private ZalneVia.DB.Database EtaxDb = new ZalneVia.DB.DbMySQL();
        // 해당 세금계산서의 적요내용
        private string m_midx_change, m_sTaxCngReason, m_sTaxCngAPPV, m_sTaxCngDate;

        // 국세청 세금계산서 발행관련 변수
        private string m_sTaxSn, m_sBookNo, m_sIsueNo;
        private string m_sOcode_Hide, m_sCcode_Hide;
        private bool m_bchkSMS, m_bchkSeal;
        private int m_iSealKInd;
        private bool m_bchkFreeTaxForm, m_bchkSkipPreview,
            m_bchkPrnSerial, m_bchkPrnBookNo, m_bchkZeroTaxForm,
            m_bchkCPPrn, m_bchkDamDang, m_bchk_Phone;
        private bool m_bchkTaxZero, m_bchkPrintBigo, m_bchkEtaxType;
        private int m_iPaperStyle;
        private double m_dFontSize;
        private double m_dUpMargin, m_dLeftMargin;
        private int m_iPrintDateType, m_iDealDateType;
        private bool m_bDetDateExcept;
        private string m_sBankAccount;
        bool b_BottomMjView;
        private string sIssueTime;
        #region 생성자

        /// <summary>생성자</summary>
        public ETaxV3ManageUC()
        {
            InitializeComponent();
            m_dbObject = new SaleTaxTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_cfgGridMail = GMod.GetUserGridConfig(m_cfgForm.GetID() + "_mail_cust_user_grid");
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            b_BottomMjView = bool.Parse(GVar.ConfigDB.GetValue("엠제이광고표시안함", "False"));
        }

        #endregion
        bool m_bRemoveQuesion = false;
        bool m_bRemove = false;
        bool m_bIsManualQuery = false;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!LoadedCommon(m_cfgForm)) { Close(); return; }
            dtpDate.SelectedDate1 = dtpDate.SelectedDate1.AddDays(1 - dtpDate.SelectedDate1.Day);
            dtpDate.SelectedDate2 = dtpDate.SelectedDate2.AddMonths(1).AddDays(-dtpDate.SelectedDate2.AddMonths(1).Day);

            searchLimitBox.Setting(m_cfgForm);

            m_bIsManualQuery = bool.Parse(m_cfgForm.GetValue("국세청_전자세금계산서_로그인_자동조회_사용안함", bool.FalseString));

            cmbCName.SelectedIndex = int.Parse(m_cfgForm.GetValue("거래처명_검색조건", "0"));

            if (m_cfgForm.GetValue("chkDBChk", true.ToString()) == false.ToString())
                chkDBChk.IsChecked = false;
            else
                chkDBChk.IsChecked = true;

            InitSpread();
        }


        private void Refresh_BasicDate()
        {
            Int64 nCurPoint = 0;

                if (MjWpfForms.PhpBridge.PhpBridgeDialog.GetCurTotalPoint(this.Owner, Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetUserID(),
                    out nCurPoint,false) == false)
                {
                    MessageBox.Show("잔여포인트를 가져오지 못하였습니다.", "확인");
                    nCurPoint = 0;
                }

                txtPoint.Text = nCurPoint.ToString("#.##0");    //노트5 때문에 쉼표를 구분자로 사용할 수 없음

            txtCeriDate.Text = Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetCertifiDate();  //인증서 만료일
            txtOCompSn.Text = Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_FormatNumb(Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetSaUpNum());    //공급자 사업자번호

            #region 사용기간만료일
#if true

                 m_nBIZNO_ID = Fenvonix.BaseClasses.ModETax_OpenNet.Get_Bizno_Id(Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetSaUpNum());

            string strDate = string.Empty;
            EmailLoginWindow elw = new EmailLoginWindow();
            strDate = elw.MJCash_GetExpireDate(Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetUserID()).ToString("yyyy-MM-dd");


            if (strDate != "1900-01-01")
            {
                dpExpireDate.Visibility = System.Windows.Visibility.Visible;
                txtExpireDate.Text = strDate;
            }
            else
            {
                dpExpireDate.Visibility = System.Windows.Visibility.Collapsed;
            }
#endif
            #endregion
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this,
                MjWpfControls.MjDataGrid.MjDataGridStyle.BASIC_SELECT_MULTI,
                MjWpfControls.MjDataGrid.CustomSummaryType.UNTI_SUM_HEADER,
                true);

            //////////////////////////////////////////////////////////////////////////

            dataGrid1.SetColumnTypeNumber("sup_amt_sm", 0);
            dataGrid1.SetColumnTypeNumber("tx_sm", 0);
            dataGrid1.SetColumnTypeNumber("tot_amt", 0);
            dataGrid1.AddTotalSummary("sup_amt_sm", 0, SummaryItemType.Custom);
            dataGrid1.AddTotalSummary("tx_sm", 0, SummaryItemType.Custom);
            dataGrid1.AddTotalSummary("tot_amt", 0, SummaryItemType.Custom);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (GVar.Auth.CheckAuth(this.GetType().Name, AuthorityType.VIEW_OR_USE) == false)
            {
                Close();
                return;
            }

            if (ModETax_OpenNet.OPNET_LogIn(this.Owner) == false) { Close(); return; }

            Refresh_BasicDate();
            dtpDate.Focus();

            // 국세청 시스템에 1000건씩 받은 후
            // 마무리 조회 해주어야만 조회가 종료된다.
            // 마무리 조회후 조회 후 팝업에서 수동으로 닫기가 안됨.
            // 그래서 이부분 추가
            // 최초 시작 시 조회부터 자동으로 시작 한다.
            if (m_dtTable == null && m_bIsManualQuery == false)
                btnQuery.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void Window_Closing(object sender, DevExpress.Xpf.Docking.Base.ItemCancelEventArgs e)
        {
            m_FindSetupWindow.Close();
            ClosingCommon(m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F4: //삭제
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel); e.Handled = true;
                    }
                    break;
                case Key.F5: //조회
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery); e.Handled = true;
                    }
                    break;
                case Key.Escape: //종료
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose); e.Handled = true;
                    }
                    break;
                case Key.F7: //인쇄
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint); e.Handled = true;
                    }
                    break;
                case Key.F8: //엑셀
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcel); e.Handled = true;
                    }
                    break;
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (GVar.Auth.GetValue("(GV)PrintYn", AuthorityType.VIEW_OR_USE) == false)
            {
                MsgBox.ShowInformation("[인쇄] 권한이 없습니다.\n프로그램 관리자에게 사용권한에 대해 문의바랍니다.");
                return;
            }

            MjWpfControls.MjDataGridPrintContent contents = new MjWpfControls.MjDataGridPrintContent();
            contents.Header.Title = this.Title;
            contents.Header.LeftText = GVar.LoginUser.OfficeName;
            contents.IsLandscape = true;

            dataGrid1.PrintDialog(contents, false);
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid1);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //
        private void RefreshSheet(string _sEtax_no = "")
        {
            dataGrid1.SelectedItems.Clear();

            string strWriteDateS, strWriteDateE, strSql, sWhere;

            strWriteDateS = Convert.ToDateTime(dtpDate.Text1.ToString()).ToString("yyyyMMdd");
            strWriteDateE = Convert.ToDateTime(dtpDate.Text2.ToString()).ToString("yyyyMMdd");


            strSql = GetSqlSelect();
            sWhere = string.Empty;


            if (_sEtax_no != "")
            {
                sWhere += string.Format(" and a.ETAXBIL_APPV_NO in ({0})", _sEtax_no);
                sWhere += string.Format(" and a.SUPLER_BUSNID_ID = {0}", m_nBIZNO_ID);    // 사업자번호
            }
            else
            {
                sWhere += string.Format(" and a.SUPLER_BUSNID_ID = {0}", m_nBIZNO_ID);    // 사업자번호

                if (txtAppvNo.Text != "")
                {
                    string sAppvNo = txtAppvNo.Text.Replace("\\", "\\\\").Replace("'", "''");
                    if (cmbTaxNoType.SelectedIndex == 0)
                    {
                        sWhere += string.Format(" and a.etaxbil_appv_no = '{0}'", sAppvNo);
                    }
                    else
                    {
                        sWhere += string.Format(" and a.srvc_busn_mgmt_no = '{0}'", sAppvNo);
                    }
                }
                else
                {
                    if (cmbDate.SelectedIndex == 0)
                    {
                        sWhere += string.Format(" and a.write_dt between '{0}' and '{1}'", strWriteDateS, strWriteDateE);
                    }
                    else if (cmbDate.SelectedIndex == 1)
                    {
                        sWhere += string.Format(" and a.isu_date between '{0}' and '{1}'", strWriteDateS + "000000", strWriteDateE + "235959");
                    }
                    else if (cmbDate.SelectedIndex == 2)
                    {
                        sWhere += string.Format(" and a.snd_dt between '{0}' and '{1}'", strWriteDateS, strWriteDateE);
                    }

                    //계산서종류에 따른 체크
                    if (cmbVatType.SelectedIndex > 0)
                    {
                        switch (cmbVatType.SelectedIndex)
                        {
                            case 1:     //세금계산서
                                sWhere += " and a.etaxbil_cl_cd = '01'";
                                sWhere += " and a.etaxbil_knd_cd = '01'";
                                break;
                            case 2:     //세금계산서(원본정발)
                                sWhere += " and a.etaxbil_cl_cd = '03'";
                                break;
                            case 3:     //영세율세금계산서
                                sWhere += " and a.etaxbil_cl_cd = '01'";
                                sWhere += " and a.etaxbil_knd_cd = '02'";
                                break;
                            case 4:     //수입세금계산서
                                sWhere += " and a.etaxbil_cl_cd = '02'";
                                sWhere += " and a.etaxbil_knd_cd = '01'";
                                break;
                            case 5:     //계산서건
                                sWhere += " and a.etaxbil_cl_cd = '04'";
                                break;
                            case 6:     //영세율계산서
                                sWhere += " and a.etaxbil_cl_cd = '02'";
                                sWhere += " and a.etaxbil_knd_cd = '02'";
                                break;
                        }
                    }
                    //전송 상태에 따른 체크
                    switch (cmbNts.SelectedIndex)
                    {
                        case 0: //전체
                            if (chkSendCancel.IsChecked == true)
                            {
                                sWhere += " and a.snd_status_cd <> 'D'";
                            }
                            break;
                        case 1: //미전송
                            sWhere += " and a.snd_status_cd = 'I'";
                            break;
                        case 2:
                            sWhere += " and a.snd_status_cd = 'S'";
                            break;
                        case 3: //전송중
                            sWhere += " and a.snd_status_cd = 'E'";
                            sWhere += " and c.result_cd is null";
                            break;
                        case 4: //전송완료
                            sWhere += " and a.snd_status_cd = 'E'";
                            sWhere += " and c.result_cd = 'SUC001'";
                            break;
                        case 5: //전송실패
                            sWhere += " and a.snd_status_cd = 'E'";
                            sWhere += " and c.result_cd <> 'SUC001'";
                            break;
                        case 6: //전송취소
                            sWhere += " and a.snd_status_cd = 'D'";
                            break;
                    }

                    //수신 상태에 따른 체크
                    if (cmbStatus.SelectedIndex > 0)
                    {
                        switch (cmbStatus.SelectedIndex)
                        {
                            case 1: //미확인
                                sWhere += " and a.email_check='0'";
                                break;
                            case 2: //수신확인
                                sWhere += " and a.email_check<>'0'";
                                break;
                        }
                    }

                    if (txtCCompSn.Text != "")
                    {
                        sWhere += string.Format(" and a.dmder_busnid_id = {0}", ModETax_OpenNet.Get_Bizno_Id(txtCCompSn.Text.Replace("-", "")));
                    }
                }
            }

            if (sWhere != string.Empty)
            {
                strSql += " WHERE" + sWhere.Substring(4);
            }
            if (searchLimitBox.IsChecked)
            {
                strSql = EtaxDb.MakeSqlLimit(strSql, searchLimitBox.GetIntValue());
            }

            if (m_dtTable != null) m_dtTable.Dispose();

            if (cmbDBtype.SelectedIndex == 0)
            {
                if (EtaxDb.OpenDB(
                    ModETax_OpenNet.EBILL_DB_HOST,
                    Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_NAME, GVar.CRYPT_KEY),
                    Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_USER, GVar.CRYPT_KEY),
                    Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_PWD, GVar.CRYPT_KEY),
                    ";allow user variables=true;"
                    ) == false) { EtaxDb.CloseDB(); return; }
            }
            else
            {
                if (EtaxDb.OpenDB(
                ModETax_OpenNet.EBILL_DB_HOST,
                Crypto.DecryptAES128(ModETax_OpenNet.EBILL_OLD_DB_NAME, GVar.CRYPT_KEY),
                Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_USER, GVar.CRYPT_KEY),
                Crypto.DecryptAES128(ModETax_OpenNet.EBILL_DB_PWD, GVar.CRYPT_KEY),
                ";allow user variables=true;"
                ) == false) { EtaxDb.CloseDB(); return; }

            }

            try
            {
                m_dtTable = EtaxDb.GetDataTable(strSql, false, true);
            }
            catch (Exception eq)
            {
                m_dtTable = null;
                if (eq.Message.Contains("Timeout expired."))
                {
                    MessageBox.Show("응답시간이 초과였습니다. \r\n조회범위를 줄이거나 잠시 후 다시 시도해주시기 바랍니다.");
                }
                else
                {
                    MessageBox.Show("조회결과를 가져오는데 실패하였습니다.");
                }
            }

            // 거래처명 조건 검색
            if (txtCName.Text != "" && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                DataTable dt = m_dtTable.Clone();
                string sFilter = string.Empty;
                string sCName = txtCName.Text.Replace("'", "''");
                if (cmbCName.SelectedIndex == 0)
                {
                    sFilter = " trade_nm = '" + sCName + "'";
                }
                else if (cmbCName.SelectedIndex == 1)
                {
                    sFilter = " trade_nm like '*" + sCName + "*'";
                }
                else if (cmbCName.SelectedIndex == 2)
                {
                    sFilter = " trade_nm like '*" + sCName + "'";
                }
                else if (cmbCName.SelectedIndex == 3)
                {
                    sFilter = " trade_nm like '" + sCName + "*'";
                }
                DataRow[] dr = m_dtTable.Select(sFilter);
                if (dr.Length == 0)
                {
                    m_dtTable.Clear();
                }
                else
                {
                    for (int i = 0; i < dr.Length; i++)
                    {
                        dt.ImportRow(dr[i]);
                    }
                    m_dtTable = null;
                    m_dtTable = dt.Copy();
                }

            }
            // 종사업장번호 검색
            if (txtSupBdNo.Text != "" && m_dtTable != null && m_dtTable.Rows.Count > 0)
            {
                DataTable dt = m_dtTable.Clone();
                string sFilter = " supler_sub_bd_no like '*" + txtSupBdNo.Text.Replace("'", "''") + "*' ";
                
                DataRow[] dr = m_dtTable.Select(sFilter);
                if (dr.Length == 0)
                {
                    m_dtTable.Clear();
                }
                else
                {
                    for (int i = 0; i < dr.Length; i++)
                    {
                        dt.ImportRow(dr[i]);
                    }
                    m_dtTable = null;
                    m_dtTable = dt.Copy();
                }
            }

            if (m_dtTable != null)
            {
                var tax_midxColumn = new DataColumn("tax_midx", typeof(int));
                tax_midxColumn.DefaultValue = -1;
                m_dtTable.Columns.Add(tax_midxColumn);

                var dbcheckColumn = new DataColumn("dbcheck", typeof(int));
                dbcheckColumn.DefaultValue = 0;
                m_dtTable.Columns.Add(dbcheckColumn);

                //DBチェック
                if (m_dtTable.Rows.Count > 0)
                {
                    if (chkDBChk.IsChecked == true)
                        ViewInDBCheack();
                }
            }

	    dataGrid1.ItemsSource = m_dtTable;

            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
                FloatMsg.Show(Fenvonix.Properties.Resources.MSG_ROWS_ZERO, this);

            EtaxDb.CloseDB();
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }



        #region 세금계산서쿼리
        private string GetSqlSelect()
        {
            return
                " select " +
                "   case when concat(a.RCPT_RQEST_TP_CD) = '01' then CONVERT('영수',CHAR(50)) " +
                "else " +
                "   CONVERT('청구',CHAR(50)) end as rcpt_rqestnm, " +
                "   a.srvc_busn_mgmt_no, " +
                "   convert(a.write_dt,date) as write_dt, " +
                "   convert(a.isu_date,datetime) as isu_date, " +
                "   convert(a.snd_dt,date) as snd_dt, " +
                "   convert(decode(a.dmder_busnid,'12345678'), char(20)) as dmder_busnid, " +
                "   a.dmder_sub_bd_no, " +  //종사업자 번호
                "   a.etaxbil_appv_no, " +
                "   a.etaxbil_note, " +
                "   convert(decode(a.sup_amt_sm,'12345678'), SIGNED) as sup_amt_sm, " +
                "   convert(decode(a.tx_sm,'12345678'), SIGNED) as tx_sm, " +
                "   convert(decode(a.tot_amt,'12345678'), SIGNED) as tot_amt, " +
                "   convert(decode(b.trade_nm,'12345678'), char(50)) as trade_nm, " +
                "   convert(decode(b.chief_nm,'12345678'), char(50)) as chief_nm, " +
                "   a.snd_status_cd, " +
                "   a.email_check, " +
                "   b.main_tx_offcr_email_addr, " +
                "   c.result_cd, " +
                "   a.etaxbil_cl_cd, " +
                "   a.etaxbil_knd_cd, " +
                "   a.etaxbil_rvs_cs_cd, " +
                "   p.thng_nm, " + //품목명
                "   case when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0101' then CONVERT('일반세금계산서',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0102' then CONVERT('영세율',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0103' then CONVERT('위수탁',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0104' then CONVERT('수입',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0105' then CONVERT('영세율 위수탁',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0201' then CONVERT('수정 세금계산서',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0202' then CONVERT('수정 영세율',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0203' then CONVERT('수정 위수탁',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0204' then CONVERT('수정 수입',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0205' then CONVERT('수정 영세율 위수탁',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0301' then CONVERT('면세',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0303' then CONVERT('위수탁(면세)',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0304' then CONVERT('수입(면세)',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0401' then CONVERT('수정 면세' ,CHAR(50))" +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0403' then CONVERT('수정 위수탁 면세',CHAR(50))  " +
                "   when concat(a.etaxbil_cl_cd,a.etaxbil_knd_cd) = '0404' then CONVERT('수정 수입 면세',CHAR(50))  " +
                "   else CONVERT('',CHAR(50))" +
                " end as txknd, " +
                "   case " +
                "   when a.etaxbil_rvs_cs_cd = '01' then CONVERT('기재사항 착오',CHAR(20)) " +
                "   when a.etaxbil_rvs_cs_cd = '02' then CONVERT('공급가액 변동',CHAR(20)) " +
                "   when a.etaxbil_rvs_cs_cd = '03' then CONVERT('재화환입',CHAR(20)) " +
                "   when a.etaxbil_rvs_cs_cd = '04' then CONVERT('계약의 해제',CHAR(20)) " +
                "   when a.etaxbil_rvs_cs_cd = '05' then CONVERT('내국신용장 개설',CHAR(20)) " +
                "   when a.etaxbil_rvs_cs_cd = '06' then CONVERT('이중발행 정정',CHAR(20)) " +
                "   else " +
                "   CONVERT('',CHAR(20)) " +
                "end as etaxbil_rvs_cs_nm, " +
                "   case " +
                "   when a.email_check = '0' then CONVERT('미확인',CHAR(20)) " +
                "   else " +
                "   CONVERT('수신확인',CHAR(20)) " +
                "end as email_stat, " +
                "   case when a.snd_status_cd = 'E' then  " +
                "   case " +
                "    when c.result_cd is null or c.result_cd = '' then CONVERT('접수중',CHAR(20))" +
                "    when c.result_cd = 'SUC001' then CONVERT('전송성공',CHAR(20))" +
                "    else CONVERT(concat('전송실패(',c.result_cd,')') ,CHAR(20))" +
                "   end " +
                "   when  a.snd_status_cd = 'S' then CONVERT('전송요청',CHAR(20))     " +
                "   when  a.snd_status_cd = 'I' then CONVERT('미전송',CHAR(20))      " +
                "   when  a.snd_status_cd = 'D' then  " +
                "   case " +
                "    when c.result_cd is null or c.result_cd = '' then CONVERT('전송취소',CHAR(20)) " +
                "    else CONVERT(concat('전송취소(',c.result_cd,')') ,CHAR(20))" +
                "   end " +
                "   else '' " +
                "  end as nts_tx, " +
                "  '0' as dupcheck, " +
                "  convert(ifnull(m.APP_CODE,''), char(50)) as app_code, " + 
                "  ifnull(d.cde_nm,'') as app_name " +
                "  , 'False' as indbcheck " +
                "  , a.supler_sub_bd_no " +
                " from tn_eaaa as a " +
                "  inner join tn_eaab as b on a.etaxbil_appv_no = b.etaxbil_appv_no and b.busn_knd_cd = '02' " +
                "  left join tn_eaac as p on a.etaxbil_appv_no = p.etaxbil_appv_no and p.thng_seqno = 1 " + //품목명
                "  left join tn_baab as c on a.etaxbil_appv_no = c.etaxbil_appv_no and a.submit_id = c.submit_id " +
                "  LEFT JOIN tn_eaaa_mjdata AS m ON a.ETAXBIL_APPV_NO = m.ETAXBIL_APPV_NO " +
                "  LEFT JOIN mj_codes AS d ON m.APP_CODE = d.cde "; 

        }
        #endregion

    }
}
