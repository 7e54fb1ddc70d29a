/*
 * Searches the current supplier's electronic tax invoices that were transmitted successfully and
 * lets the user pick one as the base for a modified invoice. On load, the date range is widened to
 * whole months and the grid is styled. After rendering, an OpenNet login is required or the window
 * closes. RefreshSheet joins GetSqlSelect with filter conditions from the controls, runs the query
 * on the e-bill MySQL database and binds the rows to the grid. DataSelect checks the focused row
 * and asks ETaxV3IssueDiag3Window for a reason; on confirmation it leaves the approval number,
 * write date and reason in public properties and ends with DialogResult true.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    /// <summary>
    /// 발행이력 where조건
    /// </summary>
    public partial class ETaxV3IssueDiag2Window : Window
    {
        ZalneVia.IConfigManager m_cfgForm = null;
        ZalneVia.IConfigManager m_cfgGrid = null;

        /// <summary>
        /// Result of the last query; the grid binds to it, and it is disposed before each new
        /// query.
        /// </summary>
        System.Data.DataTable m_dtTable;
        FindSetupWindow m_FindSetupWindow;

        ZalneVia.DB.Database EtaxDb = new ZalneVia.DB.DbMySQL();
        /// <summary>
        /// Cached business ID of the supplier; 0 means not looked up yet, so RefreshSheet resolves
        /// it on first use and retries while it stays 0.
        /// </summary>
        long m_nBIZNO_ID;

        /// <summary>
        /// Set by DataSelect for the caller: the approval number of the chosen invoice, its write
        /// date as yyyyMMdd, and the reason code from ETaxV3IssueDiag3Window.
        /// </summary>
        public string m_sTaxCngAPPV { get; set; }
        public string m_sTaxCngDate { get; set; }
        public string m_sTaxCngReason { get; set; }
        /// <summary>
        /// Set by the caller before the window is shown: m_sComNo fills the buyer business number
        /// box on load, and m_sInTaxType is passed on as the new tax type.
        /// </summary>
        public string m_sComNo { get; set; }
        public string m_sInTaxType { get; set; }

        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        public ETaxV3IssueDiag2Window()
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            m_nBIZNO_ID = 0;
        }

        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            // When the PC option for the test server is "1", the title gets a suffix so the user
            // can tell which server is in use.
            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                Title = Title + "_Test Server";
            }

            // Moves the start date to the first of its month by adding 1 - Day days; for example,
            // day 17 plus -16 days gives day 1.
            dtpDate.SelectedDate1 = dtpDate.SelectedDate1.AddDays(1 - dtpDate.SelectedDate1.Day);
            // Moves the end date to the last day of its month: one month is added, then that
            // date's day count is subtracted; for example, March 17 goes to April 17, minus 17
            // days gives March 31.
            dtpDate.SelectedDate2 = dtpDate.SelectedDate2.AddMonths(1).AddDays(-(dtpDate.SelectedDate2.AddMonths(1).Day));
            InitSpread();

            txtCompNo.Text = m_sComNo;
        }

        //***************************************************************************
        /// <summary>
        /// 스프레드 초기화
        /// </summary>
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Section1, MjDataGrid.CustomSummaryType.Count);
            // The three amount columns use the configured price decimal count, so the numbers
            // shown match the rest of the program.
            dataGrid1.SetColumnTypeNumber("sup_amt_sm", GVar.ConfigDB.OptPriceDecNum, true, false, true, false);
            dataGrid1.SetColumnTypeNumber("tx_sm", GVar.ConfigDB.OptPriceDecNum, true, false, true, false);
            dataGrid1.SetColumnTypeNumber("tot_amt", GVar.ConfigDB.OptPriceDecNum, true, false, true, false);
        }

        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Without an OpenNet login the invoice data can't be used, so the window closes.
            if (!Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_LogIn(this.Owner, false))
            {
                this.Close();
            }
            dtpDate.Focus();
        }

        // Window_Closing
        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        //***************************************************************************
        /// <summary>
        /// F5키를 누르면 조회
        /// </summary>
        /// <param name="e"></param>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5 : 조회
            if ((e.Key == Key.F5) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
            {
                Modules.ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;

            }
        }

        #region 컨트롤 이벤트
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

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left double-click selects a row; other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left)
                return;

            Fenvonix.Modules.ControlsUtil.PerformClick(btnSelect);
        }

        //***************************************************************************
        /// <summary>
        /// Enter키 누르면 선택
        /// </summary>
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                Modules.ControlsUtil.PerformClick(btnSelect);
            }


        }
        #endregion

        #region 일반 함수
        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private string GetSqlSelect()
        {
            // Dates are cast to date or datetime, and encoded amounts and names go through DECODE
            // and are cast to signed or char. nts_tx turns snd_status_cd and the send result
            // c.result_cd into a status label: for 'E', an empty result is shown as pending,
            // 'SUC001' as success and any other code as failure with the code; 'S', 'I' and 'D'
            // get their own labels. LEFT JOINs keep invoices with no send result or no app code.
            return @" SELECT   convert(a.write_dt,date) as write_dt,   convert(a.isu_date,datetime) as isu_date,   convert(a.snd_dt,date) as snd_dt,   convert(DECODE(a.dmder_busnid,'12345678'), char) AS dmder_busnid,   a.etaxbil_appv_no,   convert(DECODE(a.sup_amt_sm,'12345678'),SIGNED) AS sup_amt_sm,   convert(DECODE(a.tx_sm,'12345678'),SIGNED) AS tx_sm,   convert(DECODE(a.tot_amt,'12345678'),SIGNED) AS tot_amt,   convert(DECODE(b.trade_nm,'12345678'),char) AS trade_nm,   convert(DECODE(b.chief_nm,'12345678'),char) AS chief_nm,  convert(ifnull(m.APP_CODE,''), char(50)) as app_code, ifnull(d.cde_nm,'') as app_name, a.snd_status_cd,  case when a.snd_status_cd = 'E' then   case when c.result_cd is null or c.result_cd = '' then CONVERT('접수중',CHAR(20))  when c.result_cd = 'SUC001' then CONVERT('전송성공',CHAR(20))  else CONVERT(concat('전송실패(',c.result_cd,')') ,CHAR(20)) end  when  a.snd_status_cd = 'S' then CONVERT('전송요청',CHAR(20))      when  a.snd_status_cd = 'I' then CONVERT('미전송',CHAR(20))      when  a.snd_status_cd = 'D' then   case when c.result_cd is null or c.result_cd = '' then CONVERT('전송취소',CHAR(20))  else CONVERT(concat('전송취소(',c.result_cd,')') ,CHAR(20)) end  else ''  end as nts_tx, a.etaxbil_cl_cd, a.etaxbil_knd_cd FROM tn_eaaa AS a  INNER JOIN tn_eaab AS b ON a.etaxbil_appv_no = b.etaxbil_appv_no AND b.busn_knd_cd = '02'  LEFT JOIN tn_baab AS c ON a.etaxbil_appv_no = c.etaxbil_appv_no AND a.submit_id = c.submit_id  LEFT JOIN tn_eaaa_mjdata AS m ON a.ETAXBIL_APPV_NO = m.ETAXBIL_APPV_NO  LEFT JOIN mj_codes AS d ON m.APP_CODE = d.cde ";
        }

        //***************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void RefreshSheet()
        {
            // Rejects ranges of 366 days or more, so a range can span at most 365 days.
            if ((dtpDate.SelectedDate2.Date - dtpDate.SelectedDate1.Date).TotalDays >= 366)
            {
                System.Windows.MessageBox.Show("기간이 너무 깁니다. 최대 1년까지 가능합니다.", "확인");
                return;
            }

            if(m_nBIZNO_ID == 0)
            {
                // The supplier's business number from OpenNet is mapped to its database ID; all
                // rows are then limited to this supplier.
                m_nBIZNO_ID = Fenvonix.BaseClasses.ModETax_OpenNet.Get_Bizno_Id(Fenvonix.BaseClasses.ModETax_OpenNet.OPNET_GetSaUpNum());
                if (m_nBIZNO_ID == 0)
                {
                    System.Windows.MessageBox.Show("공급자의 사업자 정보를 알 수 없습니다.", "확인");
                    return;
                }
            }

            // Both dates become yyyyMMdd strings so they can be compared with the stored date
            // columns.
            string sDate1 = Convert.ToDateTime(dtpDate.Text1.ToString()).ToString("yyyyMMdd");
            string sDate2 = Convert.ToDateTime(dtpDate.Text2.ToString()).ToString("yyyyMMdd");

            string sSql = GetSqlSelect();

            string sWhere = string.Empty;

            sWhere += string.Format(" and a.SUPLER_BUSNID_ID = {0}", m_nBIZNO_ID);

            // A non-empty approval number overrides every other filter; only the supplier
            // condition and the fixed status conditions still apply.
            if (txtAppvNo.Text != "")
            {
                // Backslashes are doubled before quotes, so the value stays one quoted MySQL
                // string literal.
                sWhere += string.Format(" and a.etaxbil_appv_no = '{0}'", txtAppvNo.Text.Replace("\\", "\\\\").Replace("'", "''"));
            }
            else
            {
                if (cmbDate.SelectedIndex == 0)
                {
                    sWhere += string.Format(" and a.write_dt between '{0}' and '{1}'", sDate1, sDate2);
                }
                else if (cmbDate.SelectedIndex == 1)
                {
                    // isu_date holds a date and time as digits, so the range runs from 000000 on
                    // the first day to 235959 on the last, which covers both whole days.
                    sWhere += string.Format(" and a.isu_date between '{0}' and '{1}'", sDate1 + "000000", sDate2 + "235959");
                }
                else if (cmbDate.SelectedIndex == 2)
                {
                    sWhere += string.Format(" and a.snd_dt between '{0}' and '{1}'", sDate1, sDate2);
                }

                // Index 0 means no type filter; indexes 1 to 6 map to fixed pairs of
                // classification and kind codes.
                if (cmbVatType.SelectedIndex > 0)
                {
                    switch (cmbVatType.SelectedIndex)
                    {
                        case 1:
                            sWhere += @" and a.etaxbil_cl_cd = '01'";
                            sWhere += @" and a.etaxbil_knd_cd = '01'";
                            break;
                        case 2:
                            sWhere += @" and a.etaxbil_cl_cd = '03'";
                            break;
                        case 3:
                            sWhere += @" and a.etaxbil_cl_cd = '01'";
                            sWhere += @" and a.etaxbil_knd_cd = '02'";
                            break;
                        case 4:
                            sWhere += @" and a.etaxbil_cl_cd = '02'";
                            sWhere += @" and a.etaxbil_knd_cd = '01'";
                            break;
                        case 5:
                            sWhere += @" and a.etaxbil_cl_cd = '04'";
                            break;
                        case 6:
                            sWhere += @" and a.etaxbil_cl_cd = '02'";
                            sWhere += @" and a.etaxbil_knd_cd = '02'";
                            break;
                    }
                }

                switch (cmbNts.SelectedIndex)
                {
                    // With "all" selected, cancelled sends ('D') are hidden only when the checkbox
                    // is ticked.
                    case 0:
                        if (chkSendCancel.IsChecked == true)
                        {
                            sWhere += @" and a.snd_status_cd <> 'D'";
                        }
                        break;
                    case 1:
                        sWhere += @" and a.snd_status_cd = 'I'";
                        break;
                    case 2:
                        sWhere += @" and a.snd_status_cd = 'S'";
                        break;
                    case 3:
                        sWhere += @" and a.snd_status_cd = 'E'";
                        sWhere += @" and c.result_cd is null";
                        break;
                    case 4:
                        sWhere += @" and a.snd_status_cd = 'E'";
                        sWhere += @" and c.result_cd = 'SUC001'";
                        break;
                    case 5:
                        sWhere += @" and a.snd_status_cd = 'E'";
                        sWhere += @" and c.result_cd <> 'SUC001'";
                        break;
                    case 6:
                        sWhere += @" and a.snd_status_cd = 'D'";
                        break;
                }

                if (txtCompNo.Text != "")
                {
                    // Dashes are removed from the buyer business number before it is mapped to its
                    // database ID.
                    sWhere += string.Format(" and a.dmder_busnid_id = {0}", Fenvonix.BaseClasses.ModETax_OpenNet.Get_Bizno_Id(txtCompNo.Text.Replace("-", "")));
                }
            }

            //전송성공 건만 조회.
            sWhere += @" and a.snd_status_cd = 'E'";
            // These two conditions are added on every path, so rows that weren't sent and accepted
            // with 'SUC001' never reach the grid, whatever cmbNts says.
            sWhere += @" and c.result_cd = 'SUC001'";

            if (sWhere != string.Empty)
            {
                // Every condition starts with " and"; Substring(4) drops that prefix from the
                // first one, so " and a.X" becomes " WHERE a.X".
                sSql += " WHERE" + sWhere.Substring(4);
            }
            sSql += " ORDER BY a.etaxbil_appv_no";

            if (searchLimitBox.IsChecked)
            {
                // Adds a row limit only when the limit box is checked; the count comes from the
                // box.
                sSql += @" LIMIT 0," + searchLimitBox.GetIntValue().ToString();
            }

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            // The database name, user and password are stored encrypted and are decrypted with
            // AES-128 before connecting; if the connection fails, the method returns and the grid
            // is left unchanged.
            if (!EtaxDb.OpenDB(Fenvonix.BaseClasses.ModETax_OpenNet.EBILL_DB_HOST, ZalneVia.Crypto.DecryptAES128(Fenvonix.BaseClasses.ModETax_OpenNet.EBILL_DB_NAME, GVar.CRYPT_KEY), ZalneVia.Crypto.DecryptAES128(Fenvonix.BaseClasses.ModETax_OpenNet.EBILL_DB_USER, GVar.CRYPT_KEY), ZalneVia.Crypto.DecryptAES128(Fenvonix.BaseClasses.ModETax_OpenNet.EBILL_DB_PWD, GVar.CRYPT_KEY), ";allow user variables=true;"))
            {
                EtaxDb.CloseDB(true);
                return;
            }

            m_dtTable = EtaxDb.GetDataTable(sSql, true, false);
            // The connection is closed right after the query, so each search opens a new one.
            EtaxDb.CloseDB(true);

            // 테이블 표시
            dataGrid1.ItemsSource = m_dtTable;
            // An empty result still replaces the grid's source and shows a short floating message.
            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this, false, 1000);
            }


        }

        //***************************************************************************
        /// <summary>
        /// 선택 버튼 클릭시
        /// </summary>
        private void DataSelect()
        {
            // Stops when the focused row handle is below -1; handle -1 and any non-negative handle
            // go on.
            if (dataGrid1.View.FocusedRowHandle < -1)
            {
                return;
            }

            // Only rows whose computed nts_tx label is the success label can be used as a base for
            // a modified invoice.
            if(dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "nts_tx").ToString() != "전송성공")
            {
                System.Windows.MessageBox.Show("[전송성공]건에 대해서만 [수정계산서발행]이 가능합니다.", "확인");
                return;
            }


            // "20" is compared with the row's app_code; an empty or different code triggers a
            // Yes/No warning before going on.
            string sDefApp = 20.ToString();
            string sAppCode = string.Empty;
            string sAppName = string.Empty;
            string sMsg = string.Empty;

            sAppCode = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "app_code").ToString();
            sAppName = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "app_name").ToString();

            if (sAppCode == "")
            {
                sMsg = "선택된 전자세금계산서는 해당 프로그램에서 발행된 자료가\n\n아닙니다.\n\n그래도 수정세금계산서를 발행하시겠습니까?\n\n※ 최초 발행한 프로그램에서 문제가 발생 될 가능성이 있습니다.";
            }
            else if (sDefApp != sAppCode)
            {
                sMsg = "선택된 전자세금계산서는 해당 프로그램에서 발행된 자료가\n\n아닙니다.\n\n그래도 수정세금계산서를 발행하시겠습니까?\n\n최초 발행한 프로그램: " + sAppName + "\n\n※ 최초 발행한 프로그램에서 문제가 발생 될 가능성이 있습니다.";
            }

            if (sMsg != "")
            {
                // Yes is the default button; only an explicit No cancels the selection.
                if (System.Windows.MessageBoxResult.No == System.Windows.MessageBox.Show(sMsg, "확인", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes))
                {
                    return;
                }
            }




            m_sTaxCngAPPV = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "etaxbil_appv_no").ToString();
            // write_dt is re-parsed and formatted as yyyyMMdd for the caller.
            m_sTaxCngDate = Convert.ToDateTime(dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "write_dt").ToString()).ToString("yyyyMMdd");

            ETaxV3IssueDiag3Window oEtaxV3IssueDiag3Window = new ETaxV3IssueDiag3Window();

            string sType = string.Empty;
            string sclCD = string.Empty;
            string sknCD = string.Empty;

            sclCD = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "etaxbil_cl_cd").ToString();
            sknCD = dataGrid1.GetCellValue(dataGrid1.View.FocusedRowHandle, "etaxbil_knd_cd").ToString();

            // Maps the original invoice to the tax type codes used by ETaxV3IssueDiag3Window:
            // classification 01 or 02 gives "1" and 03 or 04 gives "0". Kind 02 then overrides
            // either value with "2", so classification 01 with kind 02 yields "2".
            if (sclCD == "01" || sclCD == "02")
            {
                sType = "1";
            }
            else if (sclCD == "03" || sclCD == "04")   //면세
            {
                sType = "0";
            }

            if (sknCD == "02")
            {
                sType = "2";
            }

            oEtaxV3IssueDiag3Window.m_sOldTaxType = sType;
            oEtaxV3IssueDiag3Window.m_sNewTaxType = m_sInTaxType;
            // The reason dialog is owned by this window's owner, not by this window.
            oEtaxV3IssueDiag3Window.Owner = this.Owner;
            if (oEtaxV3IssueDiag3Window.ShowDialog() == true)
            {
                m_sTaxCngReason = oEtaxV3IssueDiag3Window.m_sOptionCode;
                // Setting DialogResult closes this window and hands the stored properties to the
                // caller; if the reason dialog is cancelled, this window stays open.
                this.DialogResult = true;
            }
        }

        private void txtAppvNo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Modules.ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        private void txtCompNo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Modules.ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
        #endregion
    }
}
