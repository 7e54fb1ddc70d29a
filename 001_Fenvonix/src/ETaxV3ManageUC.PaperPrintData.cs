/*
 * Lays out a paper tax invoice as positioned text cells on a PrintPreviewWindow document, and adds
 * two related actions: opening an XML download page and starting an amended electronic invoice.
 * Print_Header_Data and Print_Product_Data start from the same origin shifted by the shared
 * m_dLeftMargin and m_dUpMargin fields, so their cells line up on one document. Both run the same
 * copy loop, and the pass with index 1 is moved down by one page height. Option fields such as
 * m_bchkTaxZero, m_iDealDateType and m_bchkCPPrn decide which cells get text. KorPad trims or pads
 * header texts to a fixed byte width in code page 949 before they are placed.
 */
namespace Fenvonix
{
    partial class ETaxV3ManageUC
    {
        /// <summary>
        /// 인쇄시 헤더부의 정보 Setting
        /// </summary>
        /// <param name="_wnd"></param>
        /// <param name="_dtTable"></param>
        /// <param name="iPrintType"></param>
        /// <param name="iLoop"></param>
        /// <param name="_iFreeTaxForm"></param>
        private void Print_Header_Data(
            PrintPreviewWindow _wnd,
            System.Data.DataTable _dtTable,
            int iPrintType = 1,
            int iLoop = 1,
            int _iFreeTaxForm = 0
        )
        {
            System.Windows.Media.Color sColorText = System.Windows.Media.Colors.Black;
            // Coordinates start at 25 across and 8 down; the margins are added below, so changing
            // the margins moves every header cell together with the product cells.
            double dLocX = 25;
            double dLocY = 8;
            // The pass with index 1 adds this to dLocY, so with iLoop 2 the second copy of the
            // header is drawn one page height below the first, matching the same shift in
            // Print_Product_Data.
            double isOffSet = 148;  // 페이지 하나 높이
            string sChangeBill = string.Empty;

            dLocX += m_dLeftMargin;
            dLocY += m_dUpMargin;

            // Every header value is read from the first row only, so the table must have at least
            // one row; an empty table makes Rows[0] throw before anything is drawn.
            System.Data.DataRow dr = _dtTable.Rows[0];

            // Each pass draws one full header copy. Only i == 1 adds the offset, so any later pass
            // keeps the position of the second copy.
            for (int i = 0; i < iLoop; i++)
            {
                if (i == 1)
                {
                    dLocY += isOffSet;
                }

                sChangeBill = string.Empty;
                // A 24-character approval number is split into three hyphen-joined groups of eight
                // with a label, e.g. 000011112222333344445555 becomes 승인번호:
                // 00001111-22223333-44445555; any other length, empty included, is printed as
                // stored without the label.
                sChangeBill = dr["changebillappv"].ToString();
                if (sChangeBill != "" && sChangeBill.Length == 24)
                {
                    sChangeBill = "승인번호: " + sChangeBill.Substring(0, 8) + "-" + sChangeBill.Substring(8, 8) + "-" + sChangeBill.Substring(16, 8);
                }
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 36, dLocY + 9.2, 60, 4, sChangeBill, sColorText, 10, System.Windows.TextAlignment.Left, false, false, false, true, true));

                // With seal printing on, a 15 by 15 cell in the supplier block receives a seal
                // image path. m_iSealKInd 0 looks the path up through the offices table; any other
                // value reads the path directly from PC config.
                if (m_bchkSeal)
                {
                    if (m_iSealKInd == 0)
                    {
                        // The office code comes from PC config and defaults to the logged-in
                        // user's office code; int.Parse throws if the stored value is not a
                        // number.
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 74.5, dLocY + 18, 15, 15, Fenvonix.DbObject.OfficesTable.GetSealFilePath(GVar.Db, int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_사업장설정", GVar.LoginUser.OfficeCode.ToString())))
                            , sColorText, 14, System.Windows.TextAlignment.Center, false, true, false, true, true));
                    }
                    else
                    {
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 74.5, dLocY + 18, 15, 15, GVar.ConfigPC.GetValue("세금계산서인쇄_도장", "").ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, true, false, true, true));
                    }
                }

                double dOffset;
                dOffset = 4.2;

                // The supplier block (number, name, representative, address, business type and
                // item) is drawn only when m_bchkCPPrn is set, while the buyer block below is
                // always drawn.
                if (m_bchkCPPrn)
                {
                    sChangeBill = string.Empty;
                    sChangeBill = dr["o_comp_sn"].ToString();
                    // A 10-digit business number is grouped 3-2-5, e.g. 1234567890 becomes
                    // 123-45-67890; a 13-digit number is grouped 6-7; any other length prints as
                    // stored.
                    if (sChangeBill != "")
                    {
                        if (sChangeBill.Length == 10)
                        {
                            sChangeBill = sChangeBill.Substring(0, 3) + "-" + sChangeBill.Substring(3, 2) + "-" + sChangeBill.Substring(5, 5);
                        }
                        else if (sChangeBill.Length == 13)
                        {
                            sChangeBill = sChangeBill.Substring(0, 6) + "-" + sChangeBill.Substring(6, 7);
                        }
                    }

                    // 사업자번호
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 21.50, dLocY + 13, 62.5, 9, sChangeBill, sColorText, 16, System.Windows.TextAlignment.Center, true, false, false, true, true));
                    // 회사명
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 21.50, dLocY + 20.8, 38, 9, KorPad(dr["o_comp_name"].ToString(), 43, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                    // 대표자명
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 63.8, dLocY + 20.8, 16, 9, KorPad(dr["o_ceo_name"].ToString(), 20, false), sColorText, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                    // 사업장주소
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 21.50, dLocY + 29.5, 62.5, 9, KorPad(dr["o_addr"].ToString(), 78, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                    // 업태
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 21.50, dLocY + 37.62, 27, 9, KorPad(dr["o_biz_status"].ToString(), 32, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                    // 업종
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 53.5, dLocY + 37.62, 31, 9, KorPad(dr["o_biz_item"].ToString(), 37, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                }

                sChangeBill = string.Empty;
                // The buyer number uses the same grouping as the supplier number: 10 digits as
                // 3-2-5, 13 digits as 6-7, anything else unchanged.
                sChangeBill = dr["c_comp_sn"].ToString();
                if (sChangeBill != "")
                {
                    if (sChangeBill.Length == 10)
                    {
                        sChangeBill = sChangeBill.Substring(0, 3) + "-" + sChangeBill.Substring(3, 2) + "-" + sChangeBill.Substring(5, 5);
                    }
                    else if (sChangeBill.Length == 13)
                    {
                        sChangeBill = sChangeBill.Substring(0, 6) + "-" + sChangeBill.Substring(6, 7);
                    }
                }

                // 사업자번호
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 106.5, dLocY + 13, 66, 9, sChangeBill, sColorText, 16, System.Windows.TextAlignment.Center, true, false, false, true, true));
                // 회사명
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 106.5, dLocY + 20.8, 38, 9, KorPad(dr["c_comp_name"].ToString(), 45, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                // 대표자명
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 149, dLocY + 20.8, 18, 9, KorPad(dr["c_ceo_name"].ToString(), 20, false), sColorText, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                // 사업장주소
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 106.5, dLocY + 29.5, 66, 9, KorPad(dr["c_addr"].ToString(), 82, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                // 업태
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 106.5, dLocY + 37.62, 27, 9, KorPad(dr["c_biz_status"].ToString(), 32, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));
                // 업종
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 138, dLocY + 37.62, 34.5, 9, KorPad(dr["c_biz_item"].ToString(), 32, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));

                // 작성일자
                if (m_iPrintDateType == 1)
                {
                    // Date type 1 fills year, month and day cells side by side. Type 2 fills only
                    // year and month. Any other value leaves the date cells empty.
                    _wnd.Document.AddBorder(_wnd.Border(dLocX, dLocY + 55, 9.3, 8.5, dr["writeyear"].ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 9.8, dLocY + 55, 7.9, 8.5, dr["writemonth"].ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 18.2, dLocY + 55, 8, 8.5, dr["writeyday"].ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                }
                else if(m_iPrintDateType == 2)
                {
                    _wnd.Document.AddBorder(_wnd.Border(dLocX, dLocY + 55, 9.3, 8.5, dr["writeyear"].ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 9.8, dLocY + 55, 7.9, 8.5, dr["writemonth"].ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                }

                int iNullCount;
                iNullCount = 0;
                // Counts the unused places in the 11-place supply amount grid, e.g. 1500000 has 7
                // digits, so 4 is printed. The value goes through long, which drops leading zeros
                // before counting, and long.Parse throws on an empty or decimal string.
                iNullCount = 11 - long.Parse(dr["sup_amt_sum"].ToString()).ToString().Length;

                _wnd.Document.AddBorder(_wnd.Border(dLocX + 27, dLocY + 55, 11.50, 8.5, iNullCount.ToString(), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));

                dOffset = 4.25;
                // Each of the 11 cells gets one character of the amount, right-aligned by PadLeft
                // and placed 4.25 apart from x+39. For example 1500000 becomes seven digits after
                // four spaces, so cells 0 to 3 are blank and cell 4 holds 1. A string longer than
                // 11 characters is not padded, and only its first 11 characters print.
                for (int k = 0; k < 11; k++)
                {
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 39 + (dOffset * k), dLocY + 55, 4, 8.5, dr["sup_amt_sum"].ToString().PadLeft(11, ' ').Substring(k, 1), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                }

                // On the free form (_iFreeTaxForm 1) no VAT digits are drawn at all, whatever the
                // VAT amount.
                if (_iFreeTaxForm != 1) // 무료양식이 아닌 경우
                {
                    // With m_bchkTaxZero the VAT digits print even for zero; otherwise a zero VAT
                    // leaves all ten cells blank. The VAT grid has 10 places from x+85.5 with the
                    // same 4.25 step as the supply grid.
                    if (m_bchkTaxZero)
                    {
                        for (int k = 0; k < 10; k++)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(dLocX + 85.5 + (dOffset * k), dLocY + 55, 4, 8.5, dr["vat_sum"].ToString().PadLeft(10, ' ').Substring(k, 1), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                        }
                    }
                    else
                    {
                        if (dr["vat_sum"] != null)
                        {
                            // double.Parse throws on an empty or non-numeric vat_sum, so a value
                            // must be present on this path.
                            if (double.Parse(dr["vat_sum"].ToString()) != 0)
                            {
                                for (int k = 0; k < 10; k++)
                                {
                                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 85.5 + (dOffset * k), dLocY + 55, 4, 8.5, dr["vat_sum"].ToString().PadLeft(10, ' ').Substring(k, 1), sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                                }
                            }
                        }
                    }
                }

                // The remark box shows remarks_m only when m_bchkPrintBigo is set; otherwise it
                // starts empty.
                sChangeBill = string.Empty;
                if (m_bchkPrintBigo)
                {
                    sChangeBill = dr["remarks_m"].ToString();
                }

                if (dr["changereason"].ToString() != null)
                {
                    // Codes 01 to 06 replace any remark with the matching amendment reason: entry
                    // error, change in supply amount, returned goods, contract cancellation,
                    // opening of a local letter of credit, and correction of a duplicate issue.
                    // Any other code leaves the remark text as it was.
                    switch (dr["changereason"].ToString())
                    {
                        case "01":
                            sChangeBill = "수정사유 : 기재사항 착오";
                            break;
                        case "02":
                            sChangeBill = "수정사유 : 공급가액 변동";
                            break;
                        case "03":
                            sChangeBill = "수정사유 : 재화환입";
                            break;
                        case "04":
                            sChangeBill = "수정사유 : 계약의 해제";
                            break;
                        case "05":
                            sChangeBill = "수정사유 : 내국신용장 개설";
                            break;
                        case "06":
                            sChangeBill = "수정사유 : 이중발행 정정";
                            break;
                    }
                }
                // KorPad limits the text to 84 bytes in code page 949, padding shorter text with
                // trailing spaces, so it fits the 44.5-wide remark box.
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 127.8, dLocY + 51, 44.5, 12.7, KorPad(sChangeBill, 84, false), sColorText, 12, System.Windows.TextAlignment.Left, false, false, false, true, true));


                // 합게액
                double dTotalSup;
                dTotalSup = 0;
                // The total is supply plus VAT, e.g. 1500000 + 150000 = 1650000. It is passed
                // through SetComma and printed right-aligned after the won sign. The cash, check,
                // note and credit cells after it are drawn with empty text.
                dTotalSup = GMod.ConvertToDouble(dr["sup_amt_sum"].ToString()) + GMod.ConvertToDouble(dr["vat_sum"].ToString());

                _wnd.Document.AddBorder(_wnd.Border(dLocX + 1, dLocY + 114.5, 25, 7, "￦" + _wnd.SetComma(dTotalSup.ToString()), sColorText, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                // 현금
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 27, dLocY + 114.5, 25.5, 7, "", sColorText, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                // 수표
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 53.8, dLocY + 114.5, 25.5, 7, "", sColorText, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                // 어음
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 80, dLocY + 114.5, 25.5, 7, "", sColorText, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                // 외상미수금
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 107, dLocY + 114.5, 26, 7, "", sColorText, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));


                // 영수/청구
                string sSelectedItem;

                // A recved_yn value of 01 prints 영수 (receipt); any other value, empty included,
                // prints 청구 (claim).
                if (dr["recved_yn"].ToString() == "01")
                {
                    sSelectedItem = "영수";
                }
                else
                {
                    sSelectedItem = "청구";
                }
                _wnd.Document.AddBorder(_wnd.Border(dLocX + 152, dLocY + 112.5, 14.5, 7, sSelectedItem, sColorText, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
            }
        }

        /// <summary>
        /// 인쇄시 상품부의 정보 Setting
        /// </summary>
        /// <param name="_wnd"></param>
        /// <param name="_dtTable"></param>
        /// <param name="iPrintType"></param>
        /// <param name="iLoop"></param>
        /// <param name="_iFreeTaxForm"></param>
        private void Print_Product_Data(
            PrintPreviewWindow _wnd,
            System.Data.DataTable _dtTable,
            int iPrintType = 1,
            int iLoop = 1,
            int _iFreeTaxForm = 0
        )
        {
            System.Windows.Media.Color sColorLine = System.Windows.Media.Colors.Black;
            double dLocX = 25;
            double dLocY = 8;
            double isOffSet = 148;  // 페이지 하나 높이

            // Same origin and margin shift as the header, so item lines fall under the header
            // cells drawn on the same document.
            dLocX += m_dLeftMargin;
            dLocY += m_dUpMargin;

            int iRowCount;
            iRowCount = 0;
            // At most four item lines are printed: rows 0 to 2 as they are, and every row from
            // index 3 onward folded into one summary line.
            iRowCount = _dtTable.Rows.Count;

            double dSum_Qty;
            double dSum_price;
            double dSum_SupAmt;
            double dSum_vat;
            string sSum_Month;
            string sSum_pName;
            // These running totals are declared outside the copy loop; the i == 3 branch reseeds
            // them on each pass, so the second copy does not add onto the first copy's sums.
            dSum_Qty = 0; dSum_price = 0; dSum_SupAmt = 0; dSum_vat = 0;
            sSum_Month = string.Empty;
            sSum_pName = string.Empty;

            string sMonth, sUnit;
            sMonth = string.Empty;
            sUnit = string.Empty;

            for (int j = 0; j < iLoop; j++)
            {
                // Same shift as in the header: the pass with index 1 moves down one page height.
                if (j == 1)
                {
                    dLocY += isOffSet;
                }
                double dOffSetHeight;
                // Row i lands at y + 67.5 + 8.5 × i, e.g. row 2 at y + 84.5 and the summary slot 3
                // at y + 93.
                dOffSetHeight = 8.5;

                for (int i = 0; i < iRowCount; i++)
                {
                    System.Data.DataRow dr = _dtTable.Rows[i];

                    // m_iDealDateType picks the month cell: 0 leaves it blank, 1 uses dealdate2,
                    // and 2 uses dealmonth with 월 appended, e.g. 3 becomes 3월. Other values keep
                    // the text from the previous row.
                    if (m_iDealDateType == 0)
                        sMonth = string.Empty;
                    else if (m_iDealDateType == 1)
                        sMonth = dr["dealdate2"].ToString();
                    else if (m_iDealDateType == 2)
                        sMonth = dr["dealmonth"].ToString() + "월";


                    // The first three rows are printed as they are, one cell per field. The item
                    // name uses the configurable m_dFontSize, while the other cells use fixed
                    // sizes.
                    if (i < 3)
                    {
                        // 월
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 0.8, dLocY + 67.5 + (dOffSetHeight * i), 9.5, 9, sMonth, sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                        // 품목
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 11.5, dLocY + 67.5 + (dOffSetHeight * i), 52, 9, dr["pname"].ToString(), sColorLine, m_dFontSize, System.Windows.TextAlignment.Left, false, false, false, true, true));
                        // 단위
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 63.5, dLocY + 67.5 + (dOffSetHeight * i), 8, 9, dr["unit"].ToString(), sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                        // 수량
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 72.5, dLocY + 67.5 + (dOffSetHeight * i), 16.5, 9, _wnd.SetComma(dr["qty"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                        // 단가
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 90, dLocY + 67.5 + (dOffSetHeight * i), 24.5, 9, _wnd.SetComma(dr["price"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                        // 공급가액
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 115.5, dLocY + 67.5 + (dOffSetHeight * i), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                        // VAT follows the header rule: never on the free form, always with
                        // m_bchkTaxZero, and otherwise only when the row's VAT is not zero.
                        if (_iFreeTaxForm != 1) // 무료양식이 아닌 경우
                        {
                            // 부가세액
                            if (m_bchkTaxZero)
                            {
                                _wnd.Document.AddBorder(_wnd.Border(dLocX + 143.5, dLocY + 67.5 + (dOffSetHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                            }
                            else
                            {
                                if (dr["vat"] != null)
                                {
                                    // double.Parse throws on an empty or non-numeric vat column.
                                    if (double.Parse(dr["vat"].ToString()) != 0)
                                    {
                                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 143.5, dLocY + 67.5 + (dOffSetHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                                    }
                                }
                            }
                        }
                    }
                    else if (iRowCount < 4)  // 축약할 필요가 없는 작은 거래명세서
                    {
                        // 월
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 0.8, dLocY + 67.5 + (dOffSetHeight * i), 9.5, 9, sMonth, sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                        // 품목
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 11.5, dLocY + 67.5 + (dOffSetHeight * i), 52, 9, dr["pname"].ToString(), sColorLine, m_dFontSize, System.Windows.TextAlignment.Left, false, false, false, true, true));
                        // 단위
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 63.5, dLocY + 67.5 + (dOffSetHeight * i), 8, 9, dr["unit"].ToString(), sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                        // 수량
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 72.5, dLocY + 67.5 + (dOffSetHeight * i), 16.5, 9, _wnd.SetComma(dr["qty"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                        // 단가
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 90, dLocY + 67.5 + (dOffSetHeight * i), 24.5, 9, _wnd.SetComma(dr["price"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                        // 공급가액
                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 115.5, dLocY + 67.5 + (dOffSetHeight * i), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                        if (_iFreeTaxForm != 1) // 무료양식이 아닌 경우
                        {
                            // 부가세액
                            if (m_bchkTaxZero)
                            {
                                _wnd.Document.AddBorder(_wnd.Border(dLocX + 143.5, dLocY + 67.5 + (dOffSetHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                            }
                            else
                            {
                                if (dr["vat"] != null)
                                {
                                    if (double.Parse(dr["vat"].ToString()) != 0)
                                    {
                                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 143.5, dLocY + 67.5 + (dOffSetHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                                    }
                                }
                            }
                        }
                    }
                    else // 4줄 이상으로 축약해야 하는 거래명세서
                    {
                        // 건수가 4건 이상인 경우
                        if (i == 3)
                        {
                            // 첫 번째 Record 값 변수 초기화 
                            if (m_iDealDateType == 0)
                                sSum_Month = string.Empty;
                            else if (m_iDealDateType == 1)
                                sSum_Month = dr["dealdate2"].ToString();
                            else if (m_iDealDateType == 2)
                                sSum_Month = dr["dealmonth"].ToString() + "월";
                            
                            // Row 3 seeds the summary: its name and unit, and its quantity, price,
                            // supply amount and VAT as starting totals. double.Parse throws if any
                            // of these columns is empty.
                            sSum_pName = dr["pname"].ToString();
                            dSum_Qty = double.Parse(dr["qty"].ToString());
                            dSum_price = double.Parse(dr["price"].ToString());
                            dSum_SupAmt = double.Parse(dr["sup_amt"].ToString());
                            dSum_vat = double.Parse(dr["vat"].ToString());
                            sUnit = dr["unit"].ToString();
                        }
                        else // 나머지 Record 인 경우
                        {
                            // 값 누적
                            if (m_iDealDateType == 0)
                                sSum_Month = string.Empty;
                            else if (m_iDealDateType == 1)
                                sSum_Month = dr["dealdate2"].ToString();
                            else if (m_iDealDateType == 2)
                                sSum_Month = dr["dealmonth"].ToString() + "월";

                            // Rows after index 3 add to the totals. The month is overwritten on
                            // each row, so the summary shows the last row's month. Price is summed
                            // as well, but it prints only when the summary covers a single row.
                            dSum_Qty += double.Parse(dr["qty"].ToString());
                            dSum_price += double.Parse(dr["price"].ToString());
                            dSum_SupAmt += double.Parse(dr["sup_amt"].ToString());
                            dSum_vat += double.Parse(dr["vat"].ToString());
                        }

                        // The summary line is drawn once, after the last row has been added, and
                        // always in slot 3.
                        if (i == (iRowCount - 1))
                        {
                            if (iRowCount - 4 != 0)
                            {
                                // With 6 rows, rows 3 to 5 are summed and the name becomes row 3's
                                // name followed by 외 2건 (and 2 more), since iRowCount - 4 = 2.
                                // With exactly 4 rows no suffix is added.
                                sSum_pName = sSum_pName + "외 " + (iRowCount - 4).ToString() + "건";
                            }
                            // 월
                            _wnd.Document.AddBorder(_wnd.Border(dLocX + 0.8, dLocY + 67.5 + (dOffSetHeight * 3), 9.5, 9, sSum_Month, sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                            // 품목
                            _wnd.Document.AddBorder(_wnd.Border(dLocX + 11.5, dLocY + 67.5 + (dOffSetHeight * 3), 52, 9, sSum_pName, sColorLine, m_dFontSize, System.Windows.TextAlignment.Left, false, false, false, true, true));
                            // 단위
                            if ((iRowCount - 4) != 0)
                            {
                                // When more than one row was merged the unit cell is drawn empty;
                                // with exactly four rows the fourth row's own unit prints.
                                _wnd.Document.AddBorder(_wnd.Border(dLocX + 63.5, dLocY + 67.5 + (dOffSetHeight * 3), 8, 9, "", sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                            }
                            else
                            {
                                _wnd.Document.AddBorder(_wnd.Border(dLocX + 63.5, dLocY + 67.5 + (dOffSetHeight * 3), 8, 9, sUnit, sColorLine, 12, System.Windows.TextAlignment.Center, false, false, false, true, true));
                            }
                            // 수량
                            _wnd.Document.AddBorder(_wnd.Border(dLocX + 72.5, dLocY + 67.5 + (dOffSetHeight * 3), 16.5, 9, _wnd.SetComma(dSum_Qty.ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                            // 단가
                            if ((iRowCount - 4) != 0)
                            {
                                // The unit price is left empty for a merged line, because a sum of
                                // prices is not a single price; with exactly four rows the fourth
                                // row's price prints.
                                _wnd.Document.AddBorder(_wnd.Border(dLocX + 90, dLocY + 67.5 + (dOffSetHeight * 3), 24.5, 9, "", sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                            }
                            else
                            {
                                _wnd.Document.AddBorder(_wnd.Border(dLocX + 90, dLocY + 67.5 + (dOffSetHeight * 3), 24.5, 9, _wnd.SetComma(dSum_price.ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                            }
                            // 공급가액
                            _wnd.Document.AddBorder(_wnd.Border(dLocX + 115.5, dLocY + 67.5 + (dOffSetHeight * 3), 27, 9, _wnd.SetComma(dSum_SupAmt.ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));

                            if (_iFreeTaxForm != 1) // 무료양식이 아닌 경우
                            {
                                // 부가세액
                                if (m_bchkTaxZero)
                                {
                                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 143.5, dLocY + 67.5 + (dOffSetHeight * 3), 28.5, 9, _wnd.SetComma(dSum_vat.ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                                }
                                else
                                {
                                    // The summary uses the same zero rule as single rows, but
                                    // tests the summed VAT instead of a column value.
                                    if (dSum_vat != 0)
                                    {
                                        _wnd.Document.AddBorder(_wnd.Border(dLocX + 143.5, dLocY + 67.5 + (dOffSetHeight * 3), 28.5, 9, _wnd.SetComma(dSum_vat.ToString()), sColorLine, 12, System.Windows.TextAlignment.Right, false, false, false, true, true));
                                    }
                                }
                            }
                        }
                    }
                }
                // The end-of-items marker takes the first free slot. After 2 rows it lands in slot
                // 2, with no rows in slot 0, and with four or more rows in slot 4, just under the
                // summary line.
                if (iRowCount < 4)
                {
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 11, dLocY + 67.5 + (dOffSetHeight * iRowCount), 52, 9, "====이하여백====", sColorLine, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                }
                else
                {
                    _wnd.Document.AddBorder(_wnd.Border(dLocX + 11, dLocY + 67.5 + (dOffSetHeight * 4), 52, 9, "====이하여백====", sColorLine, 14, System.Windows.TextAlignment.Center, false, false, false, true, true));
                }
            }
        }

        /// <summary>
        /// XML 파일 다운로드 기능
        /// 승인번호, 관리번호, 발행일자, 사업자번호를 넘겨 다운로드 페이지를 연다.
        /// </summary>
        private void DownLoadXml()
        {
            string _sDBHost;
            string _sQuery;
            string _sUrl;
            _sQuery = string.Empty;
            _sUrl = string.Empty;
            string _strAppNo;
            string _strManNo;
            string _strCompanyNum;
            string _strDate;

            _sDBHost = string.Empty;
            _strAppNo = string.Empty; _strManNo = string.Empty; _strDate = string.Empty;
            _strCompanyNum = string.Empty;

            // Reads the row focused in dataGrid1. If no row is focused, or the row is not a
            // DataRowView, dr is null and the next field access throws.
            System.Data.DataRowView dr = dataGrid1.GetRow(dataGrid1.View.FocusedRowHandle) as System.Data.DataRowView;

            // The page is reached on this host at port 7000 through downloadXML.jsp.
            _sDBHost = Fenvonix.BaseClasses.ModETax_OpenNet.EBILL_DB_HOST;

            _strAppNo = dr.Row["etaxbil_appv_no"].ToString();
            _strManNo = dr.Row["srvc_busn_mgmt_no"].ToString();
            System.DateTime dtdeal;
            // isu_date is cast straight to DateTime and formatted as yyyyMMdd, so a null database
            // value throws here.
            dtdeal = (System.DateTime)dr.Row["isu_date"];
            _strDate = dtdeal.ToString("yyyyMMdd");

            // The supplier number is taken from the text box with its hyphens removed, e.g.
            // 123-45-67890 becomes 1234567890.
            _strCompanyNum = txtOCompSn.Text.Replace("-", "");
            // The query carries the approval number, the management number, the issue date and the
            // business number, in that order, as appvNo, srvCode, isuDate and CompanyNum.
            _sQuery = string.Format("appvNo={0}&srvCode={1}&isuDate={2}&CompanyNum={3}", _strAppNo, _strManNo, _strDate, _strCompanyNum);

            _sUrl = "http://" + _sDBHost + ":7000/downloadXML.jsp";
            _sUrl = _sUrl + "?" + _sQuery;

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = _sUrl;
            process.StartInfo.CreateNoWindow = false;

            // With shell execute the operating system opens the URL with its default handler,
            // normally a web browser, instead of starting it as a program.
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }


        /// <summary>
        /// 지정된 길이만큼 본문내용을 출력한다.
        /// </summary>
        /// <param name="text">출력할 내용</param>
        /// <param name="length">지정길이</param>
        /// <param name="isLeftPad">false = 왼쪽찍기, true = 오른쪽찍기</param>
        /// <returns></returns>
        private string KorPad(string text, int length, bool isLeftPad)
        {
            // A zero length returns empty text at once, before any buffer is built.
            if (length == 0)
            {
                return "";
            }

            byte[] arrTargetByte, arrResultByte;

            // The result always has exactly length bytes in the Korean code page 949,
            // pre-filled with spaces, so a short text comes back padded to the full field width.
            arrResultByte = new byte[length];
            for (int i = 0; i < arrResultByte.Length; i++)
            {
                arrResultByte[i] = System.Text.Encoding.GetEncoding(949).GetBytes(" ")[0];
            }

            // A null text yields a field made only of spaces, e.g. length 4 returns four spaces.
            if (text == null)
            {
                return System.Text.Encoding.GetEncoding(949).GetString(arrResultByte, 0, arrResultByte.Length);
            }
            // If encoding fails, empty text is returned instead of a padded field.
            try
            {
                arrTargetByte = System.Text.Encoding.GetEncoding(949).GetBytes(text);
            }
            catch (System.Exception)
            {
                return "";
            }

            // Width is counted in bytes, so a Hangul syllable takes two. Text that fits is copied
            // to the right end when isLeftPad is true and to the left end otherwise: AB in 5 bytes
            // gives three spaces then AB, or AB then three spaces.
            if (arrTargetByte.Length <= length)
            {
                if (isLeftPad)
                {
                    System.Array.Copy(arrTargetByte, 0, arrResultByte, length - arrTargetByte.Length, arrTargetByte.Length);
                }
                else
                {
                    System.Array.Copy(arrTargetByte, 0, arrResultByte, 0, arrTargetByte.Length);
                }
            }
            else
            {
                // Longer text is cut to length bytes. To avoid splitting a two-byte character,
                // this counts the bytes with the high bit set that run backward from the last kept
                // byte.
                int tempCount = 0;

                for (int i = length - 1; i >= 0; i--)
                {
                    if ((arrTargetByte[i] & 0x80) == 0)
                    {
                        break;
                    }
                    tempCount++;
                }

                // An odd run means the last kept byte starts a character whose second byte was cut
                // off, so that byte becomes a space. For example 가나다 is 6 bytes; with length 5 the
                // run is 5, which is odd, so the result is 가나 followed by a space. The rule relies
                // on both bytes of such characters having the high bit set.
                if (tempCount % 2 == 1)
                {
                    arrTargetByte[length - 1] = System.Text.Encoding.GetEncoding(949).GetBytes(" ")[0];
                }

                // Exactly length bytes are copied, so the result has the field's full width and
                // needs no padding.
                System.Array.Copy(arrTargetByte, 0, arrResultByte, 0, length);
            }

            try
            {
                // Decoding the byte buffer back with code page 949 returns the fixed-width text; a
                // decoding failure returns empty text.
                return System.Text.Encoding.GetEncoding(949).GetString(arrResultByte, 0, arrResultByte.Length);
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 수정 전자세금계산서 발행
        /// </summary>
        /// <param name="sender" type="object"></param>
        /// <param name="e" type="System.Windows.RoutedEventArgs"></param>
        private void btnChangeETax2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string sOptionCode = string.Empty;
            string sOutResult = string.Empty;

            // The handler stops silently at the first failed check: input permission for this
            // control's type, then ChangeETax_Validation, then CheckPgm_Validation called with
            // false.
            if (!GVar.Auth.CheckAuth(this.GetType().Name, Fenvonix.DbObject.AuthorityType.INPUT))
            {
                return;
            }

            // 예외체크 (전체 기능 체크)
            if (!ChangeETax_Validation())
            {
                return;
            }

            // 예외체크 (프로그램 연동 체크)
            if (!CheckPgm_Validation(false, out sOutResult))
            {
                return;
            }

            // The amendment option is chosen in a modal dialog; the code continues only after the
            // dialog closes.
            ETaxV3IssueDiag3Window diag = new ETaxV3IssueDiag3Window();
            diag.Owner = Owner;

            // 수정 전자세금계산서 발행을 선택하게 하는 기능
            if (diag.ShowDialog() == true)
            {
                // Only an accepted dialog with a non-empty m_sOptionCode starts the amendment.
                // Cancelling, closing or an empty code does nothing, and the code is passed
                // unchanged to ETax2_Change.
                sOptionCode = diag.m_sOptionCode;


                if (sOptionCode != "")
                {
                    ETax2_Change(sOptionCode);
                }

            }
        }


    }
}
