/*
 * Provides the grid actions for issued electronic invoices: resending the invoice mail, logging in
 * again, downloading XML, opening the points web page, and printing on paper. A double-click on a
 * row loads the bill data and converts it for display. It then shows an issue preview and, if
 * confirmed, adds derived date columns to that table. PaperPrint or PaperPrint_Double then
 * refreshes the print settings from the PC configuration, picks a printer, and draws each page
 * with the background, header and product helpers before showing a print preview.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using MjWpfControls;
using Fenvonix.BaseClasses;
using DevExpress.Xpf.Grid;
using System.Printing;

namespace Fenvonix
{
    public partial class ETaxV3ManageUC : MdiChildCommon, IComponentConnector
    {

        #region [1. Event]

        #region 전자계산서메일재발송 -> ReEamilSend() : 전자계산서 메일 재발송
        /// <summary>
        /// Sends the service management number and the chosen address to OPNET_Command with command
        /// "03". The grid row's address is updated only when the reply is exactly "정상처리", so a
        /// failed resend leaves the stored address as it was.
        /// </summary>
        private void ReEamilSend()
        {
            string my_add = string.Empty, my_form = string.Empty, add = string.Empty;

            // Index 1 of the DB selector is the past database, which this action refuses.
            if (cmbDBtype.SelectedIndex == 1)
            {
                MessageBox.Show("과거DB는 지원하지 않는 기능입니다.");
                return;
            }
            // A negative focused row handle means no data row is focused, so there is nothing to
            // resend.
            if (dataGrid1.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("먼저 전송할 자료를 선택하세요", "확인");
                return;
            }

            DataRowView drv = (dataGrid1.GetRow(dataGrid1.View.FocusedRowHandle) as DataRowView);

         
            //기존에 작성된자료에서 이메일을 가져옴
            my_add = drv.Row["main_tx_offcr_email_addr"].ToString();
         
            my_form = "[" + drv.Row["trade_nm"].ToString() + "] 업체의 메일주소를 입력하세요";
            //입력
            add = MjWpfForms.InputBox.Show(Owner, my_form, string.Empty, "메일 재발송");
            // A cancelled or empty input ends the method without sending anything.
            if (string.IsNullOrEmpty(add)) return;
            if ((add != null) && (add != ""))
                my_add = add;
            if (my_add == "")
                return;

            //전송시작
            if (ModETax_OpenNet.OPNET_Command(drv.Row["srvc_busn_mgmt_no"].ToString()+ "|"  + my_add, "03") == "정상처리")
                drv.Row["main_tx_offcr_email_addr"] = my_add;
        }
        #endregion

        #region 로그인버튼 -> btnReLogin_Click() : 공동인증값 다시 가져오기
        /// <summary>
        /// Nothing is refreshed if the login fails. After a successful login the basic dates are
        /// reloaded, and the sheet is requeried only when manual query mode is off.
        /// </summary>
        private void btnReLogin_Click(object sender, RoutedEventArgs e)
        {
            if (!ModETax_OpenNet.OPNET_LogIn(Owner, true)) 
                return;

            Refresh_BasicDate();

            if (m_bIsManualQuery == false)
                RefreshSheet(string.Empty);
        }

        #endregion

        #region XML파일다운로드 -> btnXmlDownload_Click() : 
        private void btnXmlDownload_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid1.View.FocusedRowHandle < 0)
            {
                MessageBox.Show("먼저 자료를 선택하세요", "확인");
                return;
            }
            // DownLoadXml runs only after a focused row exists and the user answers Yes.
            if (MessageBox.Show("정말 XML파일을 다운로드 받으시겠습니까?", "XML파일 다운로드", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No )
                return;

            // 다운로드
            DownLoadXml();
        }

        #endregion

        // 포인트 리스트
        private void btnPointList_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("포인트 조회를 위한 웹페이지로 이동하시겠습니까?", "확인", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                MessageBoxResult.No)
                return;

            // UseShellExecute must be true so that the address opens in the default browser and is
            // not treated as an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://vendor.example/html/points/pointoutlogin.php") { UseShellExecute = true }); 
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click opens the preview; other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left) return;

            DataTable dataTable = null;

            DataRow dr = ((DataRowView) dataGrid1.GetFocusedRow()).Row;
            m_sTaxCngReason = dr["etaxbil_rvs_cs_cd"].ToString();
            m_sTaxCngAPPV = dr["etaxbil_appv_no"].ToString();
            // The write date is reformatted as eight digits, year then month then day, and
            // Convert.ToDateTime throws if write_dt cannot be parsed.
            m_sTaxCngDate = Convert.ToDateTime(dr["write_dt"].ToString()).ToString("yyyyMMdd");

            // 수정세금계산서 미리보기
            dataTable = ModETax_OpenNet.OPNET_GetBillData(dr["etaxbil_appv_no"].ToString());
            // Working on a copy means the columns that SetEtaxPrintTable adds later change only
            // this copy.
            dataTable = GetEtaxChangeDisPlayTable(dataTable).Copy();

            ETaxV3IssueDiag4Window diag =
                new ETaxV3IssueDiag4Window(dataTable, true)
                {
                    Owner = Owner
                };

            diag.lab1.Visibility = Visibility.Collapsed;
            diag.lab2.Visibility = Visibility.Collapsed;

            string _sTitleType = string.Empty;

            // The invoice kind picks the dialog's label and the title type passed to PaperPrint.
            // Plain kinds give "전자", corrected kinds give "수정 전자", and any other kind keeps an
            // empty title type.
            if (dr["txknd"].ToString() == "면세")
            {
                diag.LabBType.Content = "전자계산서";
                _sTitleType = "전자";
            }
            else if (dr["txknd"].ToString() == "일반세금계산서")
            {
                diag.LabBType.Content = "전자 세금계산서";
                _sTitleType = "전자";
            }
            else if (dr["txknd"].ToString() == "수정 세금계산서")
            {
                diag.LabBType.Content = "수정전자 세금계산서";
                _sTitleType = "수정 전자";
            }
            else if (dr["txknd"].ToString() == "수정 면세")
            {
                diag.LabBType.Content = "수정 전자계산서";
                _sTitleType = "수정 전자";
            }
            else
            {
                diag.LabBType.Content = "세금계산서";
            }

            diag.lab_save.Content = "인쇄(_O)";
            diag.Title = "세금계산서 미리보기";
            // Only an explicit false result stops here. The print type chosen in the dialog
            // (m_iPrintType) then decides how PaperPrint lays out the page.
            if (diag.ShowDialog() == false) return;


            // The date columns must be added before printing, and only once per table, because
            // adding an existing column name throws.
            SetEtaxPrintTable(dataTable);
            PaperPrint(dataTable, diag.m_iPrintType, _sTitleType);
        }

        /// <summary>
        /// Adds five text columns and fills them for every row. The write date is split into year,
        /// month and day. The deal date is written as "MM/dd" plus its month, and the write date is
        /// used when the deal date is empty. For example, a deal date in month 3, day 5 gives
        /// "03/05" and "03". DateTime.Parse throws on an unparseable value.
        /// </summary>
        private void SetEtaxPrintTable(DataTable _mDtTable)
        {
            _mDtTable.Columns.Add("writeyear", typeof(string));
            _mDtTable.Columns.Add("writemonth", typeof(string));
            _mDtTable.Columns.Add("writeyday", typeof(string));
            _mDtTable.Columns.Add("dealdate2", typeof(string));
            _mDtTable.Columns.Add("dealmonth", typeof(string));

            DateTime dt;

            for (int i = 0; i < _mDtTable.Rows.Count; i ++)
            {
                DataRow _drtemp = _mDtTable.Rows[i];
                dt = DateTime.Parse(_drtemp["writedate"].ToString());
                _drtemp["writeyear"] = dt.ToString("yyyy");
                _drtemp["writemonth"] = dt.ToString("MM");
                _drtemp["writeyday"] = dt.ToString("dd");

                if (_drtemp["dealdate"].ToString() == "")
                {
                    dt = DateTime.Parse(_drtemp["writedate"].ToString());
                }
                else
                {
                    dt = DateTime.Parse(_drtemp["dealdate"].ToString());
                }


                _drtemp["dealdate2"] = dt.ToString("MM") + "/" + dt.ToString("dd");
                _drtemp["dealmonth"] = dt.ToString("MM");
            }
        }

        /// <summary>
        /// Reloads every print option from the PC configuration before each print, with defaults
        /// when a key is absent, such as font size 7 and zero margins. bool.Parse, int.Parse and
        /// double.Parse throw if a stored value has the wrong form.
        /// </summary>
        private void SetPrnSetting()
        {
            m_bchkSMS = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_SMS발송", false.ToString()));
            m_bchkSeal = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_도장인쇄여부", false.ToString()));
            m_iSealKInd = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_도장종류", "0"));
            m_bchkFreeTaxForm = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_면세양식", false.ToString()));
            m_bchkSkipPreview = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_미리보기생략", false.ToString()));
            m_bchkPrnSerial = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_일련번호인쇄", false.ToString()));
            m_bchkPrnBookNo = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_책번호인쇄", false.ToString()));
            m_bchkZeroTaxForm = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_영세발행", false.ToString()));
            m_bchkCPPrn = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_공급자정보인쇄", false.ToString()));
            m_bchkDamDang = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_담당자인쇄", false.ToString()));
            m_bchk_Phone = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_공급자", false.ToString()));
            m_bchkTaxZero = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_부가세0표시", false.ToString()));
            m_bchkPrintBigo = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_비고표기", false.ToString()));
            m_bchkEtaxType = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_외 몇건으로 표기", false.ToString()));
            m_iPaperStyle = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_용지선택", "0"));
            m_dFontSize = double.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_상품명폰트", "7"));
            m_dUpMargin = double.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_위쪽여백", "0"));
            m_dLeftMargin = double.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_왼쪽여백", "0"));
            m_bDetDateExcept = bool.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_거래일자표기안함", false.ToString()));
            // The bank account key is built per office code with a "_1" suffix, so each office
            // keeps its own account.
            m_sBankAccount = GVar.ConfigPC.GetValue("세금계산서인쇄_계좌번호_" + GVar.LoginUser.OfficeCode + "_1", "");

            // The print options window (SaleTaxPrintWindow) stores each date mode as its radio
            // button's tag: 0 blank, 1 as-is, 2 year and month (deal date: month) only.
            m_iPrintDateType = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_작성일자rdo", "1"));
            m_iDealDateType = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_거래일자rdo", "1"));
        }

        /// <summary>
        /// Prints two tables as a two-page document, one table per page. Both pages use print type
        /// 1, page count 1 and the "수정 전자" title, and each page gets its own spot-form flag.
        /// </summary>
        private void PaperPrint_Double(DataTable _dtPrint1, DataTable _dtPrint2)
        {
            string _sPrintName = string.Empty;
            PrintPreviewWindow diag = new PrintPreviewWindow(true);
            diag.Owner = Owner;

            // The default print queue is read only when DrivePrintYn allows it, and a non-empty
            // saved Printer_ETax setting always overrides it.
            if (GMod.DrivePrintYn())
            {
                _sPrintName = new LocalPrintServer().DefaultPrintQueue.FullName;
            }
            if (Properties.Settings.Default.Printer_ETax == string.Empty)
            {
                diag.m_PrintName = _sPrintName;
            }
            else
            {
                diag.m_PrintName = Properties.Settings.Default.Printer_ETax;
            }

            //설정정보 setting
            SetPrnSetting();

            // The page count must be set before InitializeDocument so that the document has both
            // pages.
            diag.m_PageCount = 2;
            diag.InitializeDocument();

            diag.m_bPrintBack = true;

            // The first row's tax type decides the form. Codes starting with "03" or "04" select
            // the spot form (flag 1), and anything else gives 0. An empty table or a code shorter
            // than two characters throws.
            string _sTaxtyhpe1 = _dtPrint1.Rows[0]["tax_type"].ToString().Substring(0, 2);

            int _iIsSpotTaxForm1;
            if (_sTaxtyhpe1 == "03" || _sTaxtyhpe1 == "04")
            {
                _iIsSpotTaxForm1 = 1;
            }
            else
            {
                _iIsSpotTaxForm1 = 0;
            }

            string _sTaxtyhpe2 = _dtPrint2.Rows[0]["tax_type"].ToString().Substring(0, 2);

            int _iIsSpotTaxForm2;
            if (_sTaxtyhpe2 == "03" || _sTaxtyhpe2 == "04")
            {
                _iIsSpotTaxForm2 = 1;
            }
            else
            {
                _iIsSpotTaxForm2 = 0;
            }


            for (int i = 0; i < diag.m_PageCount; i++)
            {
                // The canvas is cleared for each page so that elements drawn for the previous page
                // do not carry over.
                diag.pageCanvas.Children.Clear();
                diag.Document.CurrentPageIndex = i;
                _ = diag.Document.CurrentPage;

                if (i == 0)
                {
                    Print_Background(diag, 1, 1, "수정 전자", _iIsSpotTaxForm1);
                    Print_Header_Data(diag, _dtPrint1, 1, 1, _iIsSpotTaxForm1);
                    Print_Product_Data(diag, _dtPrint1, 1, 1, _iIsSpotTaxForm1);
                }
                else
                {
                    Print_Background(diag, 1, 1, "수정 전자", _iIsSpotTaxForm2);
                    Print_Header_Data(diag, _dtPrint2, 1, 1, _iIsSpotTaxForm2);
                    Print_Product_Data(diag, _dtPrint2, 1, 1, _iIsSpotTaxForm2);
                }


                // Renders the canvas just drawn into the current page before moving on to the next
                // page.
                diag.DrawPage();
            }
            diag.ShowDialog();
        }

        /// <summary>
        /// Always builds a single-page document. iPrintType 0 passes a page count of 2 to the
        /// drawing helpers, and any other value passes 1. The defaults are print type 1 and an
        /// empty title type.
        /// </summary>
        private void PaperPrint(DataTable _dtPrint, int iPrintType = 1, string _sLaBType = "")
        {

            string _sPrintName = string.Empty;
            int _iPageCount = 1;
            PrintPreviewWindow diag = new PrintPreviewWindow(true);
            diag.Owner = Owner;

            if (GMod.DrivePrintYn())
            {
                _sPrintName = new LocalPrintServer().DefaultPrintQueue.FullName;
            }
            if (Properties.Settings.Default.Printer_ETax == string.Empty)
            {
                diag.m_PrintName = _sPrintName;
            }
            else
            {
                diag.m_PrintName = Properties.Settings.Default.Printer_ETax;
            }

            //설정정보 setting
            SetPrnSetting();

            diag.m_PageCount = 1;
            diag.InitializeDocument();

            diag.m_bPrintBack = true;

            if (iPrintType == 0)
            {
                _iPageCount = 2;
            }
            else
            {
                _iPageCount = 1;
            }

            // Same spot-form rule as above: a tax type starting with "03" or "04" gives flag 1,
            // and it also needs at least one row and a code of two or more characters.
            string _sTaxtyhpe1 = _dtPrint.Rows[0]["tax_type"].ToString().Substring(0, 2);

            int _iIsSpotTaxForm;
            if (_sTaxtyhpe1 == "03" || _sTaxtyhpe1 == "04")
            {
                _iIsSpotTaxForm = 1;
            }
            else
            {
                _iIsSpotTaxForm = 0;
            }




            for (int i = 0; i < diag.m_PageCount; i++)
            {
                diag.pageCanvas.Children.Clear();
                diag.Document.CurrentPageIndex = i;
                _ = diag.Document.CurrentPage;



                Print_Background(diag, iPrintType, _iPageCount, _sLaBType, _iIsSpotTaxForm);

                Print_Header_Data(diag, _dtPrint, iPrintType, _iPageCount, _iIsSpotTaxForm);
                Print_Product_Data(diag, _dtPrint, iPrintType, _iPageCount, _iIsSpotTaxForm);

                diag.DrawPage();
            }


            // The preview opens modally only after every page has been drawn.
            diag.ShowDialog();
        }

        #endregion

    }
}
