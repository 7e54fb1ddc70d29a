/*
 * Lays out a tax invoice sheet on a print-preview window's document and then hands a captured copy
 * of it to an email send dialog. Both layout methods draw every field twice, once at the upper
 * position and once 148 units lower, and offset every position by the shared margin fields. The
 * header method reads only the first row of m_dtTable, while the item method walks every row and
 * fits them into four lines, merging from the fourth row on. SendMail prepares a
 * PrintPreviewWindow, has RePrint fill it, turns the result into files and then opens the login
 * and send windows.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.DbObject;
using Microsoft.Win32;
using ZalneVia.Email;
using System.Printing;
using ZalneVia.DB;
using System.Web;

namespace Fenvonix
{
    /// <summary>
    /// 홈택스 > 세금계산서 현황 UC (2019-12-15)
    /// </summary>
    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        /// <summary>
        /// Draws the header and footer cells of the invoice from the first row of m_dtTable, using
        /// the m_bchk flags and the date, seal and VAT options set on this control. Each cell is a
        /// Border added at an absolute position relative to left and top. Every numeric column it
        /// reads, such as tax_type, total_sup and total_vat, is parsed, so a non-numeric value
        /// throws during layout.
        /// </summary>
        void Print_Header_Data(PrintPreviewWindow _wnd)
        {
            Color clrLine = Colors.Black;

            // left는 코드를 유지하기위해 의미없이 설정해줌 (왼쪽으로 여백 주고 시작)
            double left = 25;
            //top
            double top = 8;
            // Vertical distance between the two copies. The second pass of the loop adds it once
            // to top, so with m_dUpMargin at 0 the lower copy starts at 8 + 148 = 156.
            double topLeft = 148;

            // The user-set margins shift every cell, because all positions below are written
            // relative to left and top.
            left += m_dLeftMargin;
            top += m_dUpMargin;

            // Only the first row supplies header values, so the table must hold at least one row
            // or this indexer throws.
            DataRow row = m_dtTable.Rows[0];
            // Pass 0 draws the upper copy and pass 1 the lower copy, with the same cells apart
            // from the phone line and the contact line.
            for (int k = 0; k < 2; k++)
            {
                if (k == 1) top += topLeft;

                //전화
                if (m_bchk_Phone)
                {
                    // The upper copy shows the telno and faxno columns and the lower copy shows
                    // otelno1 and ofaxno, each in an 80 by 4 cell at font size 11.
                    if (k == 0)
                    {
                        string phoneStatus = "[수신 T:" + row["telno"].ToString() + " F:" + row["faxno"].ToString() + "]"; 
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 1.0, top, 80, 4, phoneStatus, clrLine
                            , 11
                            , TextAlignment.Left, false, false, false));
                    }
                    else
                    {
                        string phoneStatus = "[송신 T:" + row["otelno1"].ToString() + " F:" + row["ofaxno"].ToString() + "]";
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 1.0, top, 80, 4, phoneStatus, clrLine
                            , 11
                            , TextAlignment.Left, false, false, false));
                    }                   
                }
                // The contact name appears on the upper copy only, 130 units below its top.
                if (m_bchkDamDang && k == 0)
                {
                    string chargename2 = "담당자 : " + row["tax_charge_name"].ToString();
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 1.0, top + 130, 80, 5, chargename2, clrLine
                        , 11
                        , TextAlignment.Left, false, false, false));
                }
                // The two book-number values go into two 8-wide cells that start 13 units apart,
                // at left + 147 and left + 160.
                if (m_bchkPrnBookNo)
                {
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 147, top, 8, 6.5, row["bookno1"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center, false, false, false));
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 160, top, 8, 6.5, row["bookno2"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center, false, false, false));
                }

                if (m_bchkSeal)
                {
                    // With seal kind 0 the image path comes from the office table. Any other kind
                    // takes the path stored directly in the PC config. In both cases the path is
                    // passed as the cell text, with the second flag set.
                    if (m_iSealKInd == 0)
                    {
                        // The office code comes from the PC config key and falls back to the
                        // logged-in user's office code. int.Parse throws if the stored value is
                        // not numeric.
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 74.5, top + 18.0, 15, 15, OfficesTable.GetSealFilePath(GVar.Db, int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_사업장설정", GVar.LoginUser.OfficeCode.ToString()))), clrLine
                            , 14
                            , TextAlignment.Center, false, true, false));
                    }
                    else
                    {
                        // The config default here is an empty string, so when nothing is
                        // configured an empty path is passed.
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 74.5, top + 18.0, 15, 15, GVar.ConfigPC.GetValue("세금계산서인쇄_도장", ""), clrLine
                            , 14
                            , TextAlignment.Center, false, true, false));
                    }
                }

                double dMove2 = 4.2; // 4.2

                if (m_bchkPrnSerial)
                {
                    // Each of the first six characters of taxsn gets its own cell, 4.2 units
                    // apart. For example, i = 2 lands at left + 147 + 8.4. A taxsn shorter than
                    // six characters makes Substring throw.
                    for (int i = 0; i < 6; i++)
                    {
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 147 + (dMove2 * i), top + 6.5, 4.2, 6, m_dtTable.Rows[0]["taxsn"].ToString().Substring(i, 1), clrLine
                            , 14
                            , TextAlignment.Center, false, false, false));
                    }
                }

                // The supplier block at left + 21.5 is drawn only when this flag is set. It uses
                // the o-prefixed columns, and each text field passes through KorPad with its own
                // limit.
                if (m_bchkCPPrn)
                {
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 21.5, top + 13, 62.5, 9, m_dtTable.Rows[0]["ocomp_sn"].ToString(), clrLine
                        , 16
                        , TextAlignment.Center, true, false, false));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 21.5, top + 20.8, 38, 9, KorPad(m_dtTable.Rows[0]["ocomp_name"].ToString(), 43, false), clrLine
                        , 12
                        , TextAlignment.Left));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 63.8, top + 20.8, 16, 9, KorPad(m_dtTable.Rows[0]["oceo_name"].ToString(), 20, false), clrLine
                        , 12
                        , TextAlignment.Center));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 21.5, top + 29.5, 62.5, 9, KorPad(m_dtTable.Rows[0]["oaddr"].ToString(), 78, false), clrLine
                        , 12
                        , TextAlignment.Left));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 21.5, top + 37.62, 27, 9, KorPad(m_dtTable.Rows[0]["obiz_status"].ToString(), 32, false), clrLine
                        , 12
                        , TextAlignment.Left));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 53.5, top + 37.62, 31, 9, KorPad(m_dtTable.Rows[0]["obiz_item"].ToString(), 37, false), clrLine
                        , 12
                        , TextAlignment.Left));
                }

                // The block at left + 106.5, built from the unprefixed comp_sn, name, address and
                // business columns, is always drawn.
                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 106.5, top + 13, 66, 9, m_dtTable.Rows[0]["comp_sn"].ToString(), clrLine
                    , 16
                    , TextAlignment.Center, true, false, false));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 106.5, top + 20.8, 38, 9, KorPad(m_dtTable.Rows[0]["comp_name"].ToString(), 45, false), clrLine
                    , 12
                    , TextAlignment.Left));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 149.0, top + 20.8, 18, 9, KorPad(m_dtTable.Rows[0]["ceo_name"].ToString(), 20, false), clrLine
                    , 12
                    , TextAlignment.Center));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 106.5, top + 29.5, 66, 9, KorPad(m_dtTable.Rows[0]["addr"].ToString(), 82, false), clrLine
                    , 12
                    , TextAlignment.Left));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 106.5, top + 37.62, 27, 9, KorPad(m_dtTable.Rows[0]["biz_status"].ToString(), 32, false), clrLine
                    , 12
                    , TextAlignment.Left));


                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 138.0, top + 37.62, 34.5, 9, KorPad(m_dtTable.Rows[0]["biz_item"].ToString(), 40, false), clrLine
                    , 12
                    , TextAlignment.Left));

                // Date type 1 prints year, month and day, and type 2 prints only year and month.
                // Any other value leaves the date cells empty.
                if (m_iPrintDateType == 1)
                {
                    //작성일자
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left, top + 55, 9.3, 8.5, m_dtTable.Rows[0]["writeyear"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 9.8, top + 55, 7.9, 8.5, m_dtTable.Rows[0]["writemonth"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 18.2, top + 55, 8, 8.5, m_dtTable.Rows[0]["writeyday"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center));
                }
                else if (m_iPrintDateType == 2)
                {
                    //작성일자
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left, top + 55, 9.3, 8.5, m_dtTable.Rows[0]["writeyear"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center));

                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 9.8, top + 55, 7.9, 8.5, m_dtTable.Rows[0]["writemonth"].ToString(), clrLine
                        , 14
                        , TextAlignment.Center));
                }

                //금액
                int iSt = 0;
                // Counts the unused leading digit boxes out of 11. long.Parse ignores surrounding
                // spaces, so if total_sup holds 12345 padded to eleven characters, the parsed
                // value has 5 digits and iSt is 6. That count is printed in the 11.5-wide cell at
                // left + 27.
                iSt = 11 - long.Parse(m_dtTable.Rows[0]["total_sup"].ToString()).ToString().Length;
                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 27, top + 55, 11.5, 8.5, iSt.ToString(), clrLine
                    , 14
                    , TextAlignment.Center));

                double dMove = 4.25;

                // Prints total_sup one character per box, 4.25 apart, starting at left + 39. This
                // needs the text to be at least eleven characters long, so padding characters fill
                // the leading boxes.
                for (int i = 0; i < 11; i++)
                {
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 39 + (dMove * i), top + 55, 4, 8.5, m_dtTable.Rows[0]["total_sup"].ToString().Substring(i, 1), clrLine
                        , 14
                        , TextAlignment.Center));
                }

                // A tax_type of 0 leaves the VAT boxes entirely blank.
                if (int.Parse(m_dtTable.Rows[0]["tax_type"].ToString()) != 0)
                {
                    // With the zero-tax option on, all ten characters of total_vat are printed
                    // even when the amount is zero.
                    if(m_bchkTaxZero)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            _wnd.Document.AddBorder(
                                _wnd.Border(
                                left + 85.5 + (dMove * i), top + 55, 4, 8.5, m_dtTable.Rows[0]["total_vat"].ToString().Substring(i, 1), clrLine
                                , 14
                                , TextAlignment.Center));
                        }
                    }else if (m_dtTable.Rows[0]["total_vat"] != null && double.Parse(m_dtTable.Rows[0]["total_vat"].ToString()) != 0)
                    {
                        // Without the zero-tax option, the VAT digits appear only when total_vat
                        // parses to a non-zero number. This uses the same ten boxes, which start
                        // at left + 85.5, and the text must be at least ten characters long.
                        for (int i = 0; i < 10; i++)
                        {
                            _wnd.Document.AddBorder(
                                _wnd.Border(
                                left + 85.5 + (dMove * i), top + 55, 4, 8.5, m_dtTable.Rows[0]["total_vat"].ToString().Substring(i, 1), clrLine
                                , 14
                                , TextAlignment.Center));
                        }
                    }
                }
                //적요
                if (m_bchkPrintBigo)
                {
                    // The remarks fill a 44.5 by 12.7 cell and are limited through KorPad with 84.
                    _wnd.Document.AddBorder(
                        _wnd.Border( 
                        left + 127.8, top + 51, 44.5, 12.7, KorPad(m_dtTable.Rows[0]["remarks"].ToString(), 84, false), clrLine
                        , 12
                        , TextAlignment.Left, false, false, false));
                }              

                // The grand total is comma-formatted and printed with a currency sign in the first
                // footer cell.
                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 1, top + 114.5, 25, 7, "￦" + _wnd.SetComma(m_dtTable.Rows[0]["total"].ToString()), clrLine
                    , 12
                    , TextAlignment.Right));

                // This and the next three footer cells are always added with empty text, at x
                // offsets of 27, 53.8, 80 and 107.
                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 27, top + 114.5, 25.5, 7, "", clrLine
                    , 12
                    , TextAlignment.Right));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 53.8, top + 114.5, 25.5, 7, "", clrLine
                    , 12
                    , TextAlignment.Right));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 80.0, top + 114.5, 25.5, 7, "", clrLine
                    , 12
                    , TextAlignment.Right));

                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 107.0, top + 114.5, 26, 7, "", clrLine
                    , 12
                    , TextAlignment.Right));

                // The recipient name sits in the footer at left + 152, two units higher than the
                // amount cells.
                _wnd.Document.AddBorder(
                    _wnd.Border(
                    left + 152, top + 112.5, 14.5, 7, m_dtTable.Rows[0]["recved_name"].ToString(), clrLine
                    , 14
                    , TextAlignment.Center, false, false, false));
            }            
           
        }

        /// <summary>
        /// Draws the item lines of both copies. The first three rows of m_dtTable each get their
        /// own line, 8.5 units apart. From the fourth row on, everything is merged into a single
        /// fourth line, and an end-of-items marker is placed after the last drawn line.
        /// </summary>
        void Print_Product_Data(PrintPreviewWindow _wnd)
        {
            Color clrLine = Colors.Black;

            // left는 코드를 유지하기위해 의미없이 설정해줌 (왼쪽으로 여백 주고 시작)
            double left = 25;

            //top
            double top = 8;
            double topLeft = 148;

            left += m_dLeftMargin;
            top += m_dUpMargin;

            // The row count decides the layout: fewer than four rows are drawn one per line, and
            // four or more use the merged fourth line.
            int iCnt = m_dtTable.Rows.Count;
            // Running totals for the merged fourth line. They are declared outside the copy loop,
            // and each pass resets them when it reaches row index 3.
            double dAmount = 0;
            double dPrice = 0;
            double dSup_amt = 0;
            double dVat = 0;

            string dealdate = string.Empty;
            string strProductName = string.Empty;
            string mmdd = string.Empty;
            string strProductUnit = string.Empty;

            // The second pass shifts top by 148, so the item lines repeat in the lower copy.
            for (int k = 0; k < 2; k++)
            {
                if (k == 1) top += topLeft;

                // Line pitch. Row i is drawn at top + 67.5 + 8.5 * i, so the third row (i = 2)
                // sits 17 units below the first.
                double dMove = 8.5;
                for (int i = 0; i < iCnt; i++)
                {
                    DataRow row = m_dtTable.Rows[i];

                    // Date type 0 leaves the date cell blank, 1 uses dealdate, and 2 uses
                    // dealmonth followed by a month suffix.
                    if (m_iDealDateType == 0)
                        mmdd = string.Empty;
                    else if (m_iDealDateType == 1)
                        mmdd = row["dealdate"].ToString();
                    else if (m_iDealDateType == 2)
                        mmdd = row["dealmonth"].ToString() + "월";

                    // Rows 0 to 2 always get individual lines, whatever the total count. Quantity
                    // and price cells are left blank when their formatted text is "0".
                    if (i < 3)
                    {
                        //월,일
                        _wnd.Document.AddBorder(
                          _wnd.Border(
                          left + 0.8, top + 67.5 + (dMove * i), 9.5, 9, mmdd, clrLine
                    , 12
                    , TextAlignment.Center));

                        //품명
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 11.5, top + 67.5 + (dMove * i), 52, 9, row["pname"].ToString(), clrLine
                            , m_dFontSize
                            , TextAlignment.Left));

                        //단위
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 63.5, top + 67.5 + (dMove * i), 8, 9, row["unit"].ToString(), clrLine
                            , 12
                            , TextAlignment.Center));

                        //수량
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 72.5, top + 67.5 + (dMove * i), 16.5, 9, (_wnd.SetComma(row["qty"].ToString()).Equals("0")) ? string.Empty : _wnd.SetComma(row["qty"].ToString()), clrLine
                            , 12
                            , TextAlignment.Right));

                        //단가
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 90, top + 67.5 + (dMove * i), 24.5, 9, (_wnd.SetComma(row["price"].ToString()).Equals("0")) ? string.Empty : _wnd.SetComma(row["price"].ToString()), clrLine
                            , 12
                            , TextAlignment.Right));

                        //공급가액
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 115.5, top + 67.5 + (dMove * i), 27, 9, _wnd.SetComma(row["sup_amt"].ToString()), clrLine
                            , 12
                            , TextAlignment.Right));

                        //세액
                        if (int.Parse(row["tax_type"].ToString()) != 0)
                        {
                            // The VAT rule matches the header: nothing is printed when tax_type is
                            // 0, the amount is always printed under the zero-tax option, and
                            // otherwise it is printed only when it parses as non-zero.
                            if (m_bchkTaxZero)
                            {
                                _wnd.Document.AddBorder(
                                    _wnd.Border(
                                    left + 143.5, top + 67.5 + (dMove * i), 28.5, 9, _wnd.SetComma(row["vat"].ToString()), clrLine
                                    , 12
                                    , TextAlignment.Right));
                            }else if (row["vat"] != null && double.Parse(row["vat"].ToString()) != 0)
                            {
                                _wnd.Document.AddBorder(
                                    _wnd.Border(
                                    left + 143.5, top + 67.5 + (dMove * i), 28.5, 9, _wnd.SetComma(row["vat"].ToString()), clrLine
                                    , 12
                                    , TextAlignment.Right));
                            }
                        }
                    }
                    else if (iCnt < 4)
                    {
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 0.8, top + 67.5 + (dMove * i), 9.5, 9, mmdd, clrLine
                    , 12
                    , TextAlignment.Center));

                        //품명
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 11.5, top + 67.5 + (dMove * i), 52, 9, row["pname"].ToString(), clrLine
                            , m_dFontSize
                            , TextAlignment.Left));

                        //단위
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 63.5, top + 67.5 + (dMove * i), 8, 9, row["unit"].ToString(), clrLine
                            , 12
                            , TextAlignment.Center));

                        //수량
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 72.5, top + 67.5 + (dMove * i), 16.5, 9, (_wnd.SetComma(row["qty"].ToString()).Equals("0")) ? string.Empty : _wnd.SetComma(row["qty"].ToString()), clrLine
                            , 12
                            , TextAlignment.Right));

                        //단가
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 90, top + 67.5 + (dMove * i), 24.5, 9, (_wnd.SetComma(row["price"].ToString()).Equals("0")) ? string.Empty : _wnd.SetComma(row["price"].ToString()), clrLine
                            , 12
                            , TextAlignment.Right));

                        //공급가액
                        _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 115.5, top + 67.5 + (dMove * i), 27, 9, _wnd.SetComma(row["sup_amt"].ToString()), clrLine
                            , 12
                            , TextAlignment.Right));

                        //세액
                        if (int.Parse(row["tax_type"].ToString()) != 0)
                        {
                            if (m_bchkTaxZero)
                            {
                                _wnd.Document.AddBorder(
                                    _wnd.Border(
                                    left + 143.5, top + 67.5 + (dMove * i), 28.5, 9, _wnd.SetComma(row["vat"].ToString()), clrLine
                                    , 12
                                    , TextAlignment.Right));
                            }
                            else if (row["vat"] != null && double.Parse(row["vat"].ToString()) != 0)
                            {
                                _wnd.Document.AddBorder(
                                    _wnd.Border(
                                    left + 143.5, top + 67.5 + (dMove * i), 28.5, 9, _wnd.SetComma(row["vat"].ToString()), clrLine
                                    , 12
                                    , TextAlignment.Right));
                            }
                        }
                    }
                    else
                    {
                        // Reached only when there are four or more rows. Row index 3 seeds the
                        // merged line with its own name, unit, quantity, price, amount and VAT.
                        if (i == 3)
                        {
                            if (m_iDealDateType == 0)
                                dealdate = string.Empty;
                            else if (m_iDealDateType == 1)
                                dealdate = row["dealdate"].ToString();
                            else if (m_iDealDateType == 2)
                                dealdate = row["dealmonth"].ToString() + "월";

                            // The product name and unit of row 3 are kept for the merged line. The
                            // numeric columns are parsed here, so a non-numeric qty, price,
                            // sup_amt or vat throws.
                            strProductName = row["pname"].ToString();
                            dAmount = double.Parse(row["qty"].ToString());
                            dPrice = double.Parse(row["price"].ToString());
                            dSup_amt = double.Parse(row["sup_amt"].ToString());
                            dVat = double.Parse(row["vat"].ToString());
                            strProductUnit = row["unit"].ToString();
                        }
                        else
                        {
                            // Each later row overwrites the date, so the merged line shows the
                            // date of the last row.
                            if (m_iDealDateType == 0)
                                dealdate = string.Empty;
                            else if (m_iDealDateType == 1)
                                dealdate = row["dealdate"].ToString();
                            else if (m_iDealDateType == 2)
                                dealdate = row["dealmonth"].ToString() + "월";

                            // Quantity, price, amount and VAT are all summed across rows 3 onward.
                            // The summed price is shown only when there is a single merged row.
                            dAmount += double.Parse(row["qty"].ToString());
                            dPrice += double.Parse(row["price"].ToString());
                            dSup_amt += double.Parse(row["sup_amt"].ToString());
                            dVat += double.Parse(row["vat"].ToString());
                        }

                        // On the last row, the merged values are drawn in slot 3, the fourth line.
                        if (i == iCnt - 1)
                        {
                            // With 6 rows, iCnt - 4 is 2, so the name becomes the name of row 3
                            // followed by a suffix with the count 2. With exactly 4 rows, the name
                            // stays unchanged.
                            if (iCnt - 4 != 0)
                                strProductName = strProductName + "외 " + (iCnt - 4).ToString() + "건";

                            _wnd.Document.AddBorder(
                                 _wnd.Border(
                                 left + 0.8, top + 67.5 + (dMove * 3), 9.5, 9, dealdate, clrLine
                        , 12
                        , TextAlignment.Center));

                            //품명
                            _wnd.Document.AddBorder(
                                _wnd.Border(
                                left + 11.5, top + 67.5 + (dMove * 3), 52, 9, strProductName, clrLine
                            , m_dFontSize
                            , TextAlignment.Left));

                            //단위
                            if ((iCnt - 4) != 0)
                            {
                                // When more than one row is merged, the unit cell is drawn empty.
                                _wnd.Document.AddBorder(
                                    _wnd.Border(
                                    left + 63.5, top + 67.5 + (dMove * 3), 8, 9, string.Empty, clrLine
                                    , 12
                                    , TextAlignment.Center));
                            }
                            else
                            {
                                _wnd.Document.AddBorder(
                                   _wnd.Border(
                                   left + 63.5, top + 67.5 + (dMove * 3), 8, 9, strProductUnit, clrLine
                                   , 12
                                   , TextAlignment.Center));
                            }

                            //수량
                            _wnd.Document.AddBorder(
                                _wnd.Border(
                                left + 72.5, top + 67.5 + (dMove * 3), 16.5, 9, (_wnd.SetComma(dAmount.ToString()).Equals("0")) ? string.Empty : _wnd.SetComma(dAmount.ToString()), clrLine
                                , 12
                                , TextAlignment.Right));

                            //단가
                            if ((iCnt - 4) != 0)
                            {
                                // When more than one row is merged, the price cell is drawn empty,
                                // because the sum of unit prices is not shown.
                                _wnd.Document.AddBorder(
                                    _wnd.Border(
                                    left + 90, top + 67.5 + (dMove * 3), 24.5, 9, string.Empty, clrLine
                                    , 12
                                    , TextAlignment.Right));
                            }
                            else
                            {
                                _wnd.Document.AddBorder(
                                     _wnd.Border(
                                     left + 90, top + 67.5 + (dMove * 3), 24.5, 9, _wnd.SetComma(dPrice.ToString()), clrLine
                                     , 12
                                     , TextAlignment.Right));
                            }

                            //공급가액
                            _wnd.Document.AddBorder(
                                _wnd.Border(
                                left + 115.5, top + 67.5 + (dMove * 3), 27, 9, _wnd.SetComma(dSup_amt.ToString()), clrLine
                                , 12
                                , TextAlignment.Right));

                            //세액
                            if (int.Parse(row["tax_type"].ToString()) != 0)
                            {
                                // The tax type is read from the last row, and the merged VAT
                                // follows the same zero-tax rule as the individual lines.
                                if (m_bchkTaxZero)
                                {
                                    _wnd.Document.AddBorder(
                                        _wnd.Border(
                                        left + 143.5, top + 67.5 + (dMove * 3), 28.5, 9, _wnd.SetComma(dVat.ToString()), clrLine
                                        , 12
                                        , TextAlignment.Right));
                                }
                                else if (dVat != 0)
                                {
                                    _wnd.Document.AddBorder(
                                        _wnd.Border(
                                        left + 143.5, top + 67.5 + (dMove * 3), 28.5, 9, _wnd.SetComma(dVat.ToString()), clrLine
                                        , 12
                                        , TextAlignment.Right));
                                }
                            }
                        }
                    }
                }

                // The end marker goes on the line right after the data. For example, with 2 rows
                // it lands at top + 67.5 + 17, and with four or more rows it always lands at slot
                // 4.
                if (iCnt < 4)
                {
                    _wnd.Document.AddBorder(
                            _wnd.Border(
                            left + 11, top + 67.5 + (dMove * iCnt), 52, 9, "====이하여백====", clrLine
                            , 14
                            , TextAlignment.Center));
                }
                else
                {
                    _wnd.Document.AddBorder(
                        _wnd.Border(
                        left + 11, top + 67.5 + (dMove * 4), 52, 9, "====이하여백====", clrLine
                        , 14
                        , TextAlignment.Center));
                }                
            }
        }

        /// <summary>
        /// Builds a preview window, lets RePrint fill it, captures the pages to files and shows the
        /// email login dialog. When bMail is set and the login dialog returns true, it then opens
        /// the send window with the first captured file, a recipient taken from the grid selection
        /// and that customer's contacts.
        /// </summary>
        void SendMail(bool bTempYn =false, bool bMail = false)
        {
            //세금계산서 용지종류 기본값 설정
            string strPrintPaper = string.Empty;
            // This window carries the print flags, the captured file paths and the values that are
            // later copied to the send window.
            PrintPreviewWindow wnd = new PrintPreviewWindow(true);
            wnd.Owner = this.Owner;
            wnd.m_bTaxSendMail = bMail; // 이메일인지 프린터출력인지 체크
            // When GMod.DrivePrintYn returns true, the system's default print queue name becomes
            // the fallback printer.
            if (GMod.DrivePrintYn())
            {
                LocalPrintServer ps = new LocalPrintServer();
                strPrintPaper = ps.DefaultPrintQueue.FullName;
            }
            // A non-empty saved invoice printer setting replaces that fallback.
            if (Fenvonix.Properties.Settings.Default.Printer_ETax == "")
                wnd.m_PrintName = strPrintPaper;
            else
                wnd.m_PrintName = Fenvonix.Properties.Settings.Default.Printer_ETax;
            SetPrnSetting();
            // The email layout choice is read from the PC config, defaulting to 0, and replaces
            // m_iPaperStyle only for email. SetPrnSetting runs first, so this assignment wins over
            // whatever it loaded.
            int iPaperStlye = int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_이메일양식선택", "0"));
            // 이메일버튼의 경우 이메일양식을 따르도록
            if (bMail) m_iPaperStyle = iPaperStlye;

            // Passes the skip-preview option to the window before RePrint runs.
            wnd.m_bPreviewSkip = m_bchkSkipPreview;


            //이메일로 전송하기 위한 플래그
            if (bMail) wnd.m_sendMail = true;

            


            if (bMail)
            {
                // The first row's trade name is handed to the window as its only customer name.
                // CaptureCanvas later receives it.
                wnd.m_sEmail_CustNames = new string[] { m_dtTable.Rows[0]["trade_nm"].ToString() };
            }


            // The wait cursor covers the RePrint call and is reset right after it.
            this.Cursor = System.Windows.Input.Cursors.Wait;

            RePrint(wnd);
                
           

            this.Cursor = System.Windows.Input.Cursors.Arrow;
            // Captures the window's pages with PrintType.Cancel, using the window's page count and
            // customer names. The returned paths become the attachments.
            wnd.m_sEmailPdfPaths =wnd.CaptureCanvas(PrintPreviewWindow.PrintType.Cancel, wnd.m_iEmail_Pages, wnd.m_sEmail_CustNames);

            // The login dialog is shown whether or not bMail is set. Its result only gates the
            // email branch below.
            EmailLoginWindow Ewnd = new EmailLoginWindow();
            Ewnd.Owner = Window.GetWindow(this);
            var ret = Ewnd.ShowDialog();

            //이메일 전송의 경우에만 메일전송창 바로오픈
            if (bMail)
            {
                // Nothing is sent unless the login dialog returned true.
                if (ret == true)
                {
                    int iAuthKind = 0;
                    string[] pdfPaths = null;

                    wnd.Owner = this.Owner;
                    wnd.m_PrintName = Fenvonix.Properties.Settings.Default.Printer_ETax;
                    wnd.m_sendMail = true;
                    pdfPaths = wnd.m_sEmailPdfPaths;

                    string strReceiveEmail = string.Empty;
                    string strCompName = string.Empty;
                    string strVendorCode = string.Empty;
                    // Every selected grid row that has an email address overwrites the three
                    // values, so the last such row in selection order wins. If none has an
                    // address, all three stay empty.
                    foreach (DataRowView drv in this.dataGrid1.SelectedItems)
                    {
                        if (drv["main_tx_offcr_email_addr"].ToString() != string.Empty)
                        {
                            strReceiveEmail = Convert.ToString(drv["main_tx_offcr_email_addr"]);
                            strCompName = Convert.ToString(drv["trade_nm"]);
                            strVendorCode = Convert.ToString(drv["srvc_busn_mgmt_no"]); //국세청 업체 코드

                        }
                    }

                    string strCustCode = string.Empty;

                    // The vendor code is mapped to a customer code through sale_tax_m. With no
                    // vendor code, the customer code stays empty.
                    if (!string.IsNullOrEmpty(strVendorCode))
                    {
                        string sql_code_select = string.Empty;
                        sql_code_select += "SELECT * FROM sale_tax_m";
                        // Single quotes in the vendor code are doubled so they stay inside the SQL
                        // string literal.
                        sql_code_select += " WHERE etax_srvc_no = '" + strVendorCode.Replace("'", "''") + "'";


                        DataTable CodeTable = GVar.Db.GetDataTable(sql_code_select, true, false);

                        if (CodeTable != null && CodeTable.Rows.Count > 0)
                        {
                            // When several rows match, the customer code comes from the first one.
                            strCustCode = CodeTable.Rows[0]["ccode_o"].ToString();

                        }

                    }


                    // Loads the contacts for the resolved customer code, which may be an empty
                    // string.
                    DataTable dtContact = Fenvonix.DbObject.CustomerContactTable.GetDataTableWithCustomerCode(strCustCode);


                    // Only the first captured file is attached, so pdfPaths must hold at least one
                    // entry. The subject is formatted with the logged-in office name.
                    MjWpfForms.Email.SendEmailWindow Wnd = new MjWpfForms.Email.SendEmailWindow(GVar.ConfigEmail, GVar.LoginUser.OfficeName, strCompName
                        , strReceiveEmail, pdfPaths[0], GVar.CRYPT_KEY, iAuthKind, string.Format("[{0}] 국세청 전자계산서 전송취소", GVar.LoginUser.OfficeName), true, "", dtContact,m_cfgGridMail,GVar.ConfigDB.OptMailCap);
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    // 들어갈 값 Set
                    Wnd.Owner = Window.GetWindow(this);
                    // The point and user values that the preview window holds are copied to the
                    // send window before it is shown.
                    Wnd.m_nCurPoint = wnd.m_nCurPoint;
                    Wnd.m_bFixedPoint = wnd.m_bFixedPoint;
                    Wnd.m_sExprieDate = wnd.m_sExprieDate;
                    Wnd.m_sPtUserID = wnd.m_sPtUserID;
                    Wnd.m_sPtUserName = wnd.m_sPtUserName;
                    Wnd.ShowDialog();
                }
            }



        }
    }
}
