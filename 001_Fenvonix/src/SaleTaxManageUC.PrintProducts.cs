/*
 * Lays out the product lines of a printed sales tax document by adding positioned text cells to
 * the preview window's document, one cell per column, for each row of m_dtTable_Print. Rows 0 to 2
 * each get their own line; when there are four or more rows, rows 3 onward are folded into a
 * single fourth line that shows summed quantity, supply amount and VAT. A marker text cell is then
 * placed below the last line drawn. m_iUpDown picks the layout: values 1 and 2 draw one copy, and
 * any other value draws the same block twice, the second shifted down by limit_up. The print
 * table, the margins and the m_b and m_i option fields must all be set before the call.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using ZalneVia.Email;
using DevExpress.Data;
using ICSharpCode.SharpZipLib.Zip;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Editors.Validation;


namespace Fenvonix
{
    /// <summary>
    /// SaleTaxManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /// <summary>
        /// Draws every product row of m_dtTable_Print into _wnd.Document through AddBorder, with
        /// cells built by _wnd.Border from an x, a y, a width, a height, the text, the colour, a
        /// font size and an alignment. The print table must have the columns dealdate, dealmonth,
        /// pname, unit, qty, price, sup_amt, vat, tax_type and remarks2. tax_type must parse as an
        /// int and the numeric columns as doubles where parsed, or int.Parse or double.Parse throws
        /// and no later cells are added. The method returns nothing; the result is only the cells
        /// added to the document.
        /// </summary>
        private void Print_Product_Data(PrintPreviewWindow _wnd)
        {
            // Every cell is drawn in this one colour; changing it here recolours the whole product
            // block.
            System.Windows.Media.Color _color = Colors.Black;                    // default color
            // Left edge of the block, in the same coordinate units that Border takes; each column
            // is placed at a fixed offset from this value.
            double _dLeft = 25;                               // start position x
            double _dUp = 8;                                 // start position y
            // Vertical distance between the two copies drawn by the last branch. Branches 1 and 2
            // do not read it.
            double limit_up = 148;
            // User margins shift the whole block. They are added once, before any branch, so every
            // cell moves by the same amount.
            _dLeft += m_dLeftMargin;
            _dUp += m_dUpMargin;

            int _iDataCnt = 0;
            // With zero rows no cell is added in any loop, and only the marker is drawn, at line
            // index 0.
            _iDataCnt = m_dtTable_Print.Rows.Count;
            // Running totals for the folded fourth line. They are reset at row 3 and added to for
            // each row after it, so values left from an earlier pass of the two-copy loop are
            // never carried over.
            double tot_qty = 0;
            double tot_price = 0;
            double tot_sup_amt = 0;
            double tot_vat = 0;
            // _sDealDate, _sPname and _uint hold the text of the folded line. _sDate is rebuilt
            // for each row that gets its own line.
            string _sDealDate = string.Empty;
            string _sPname = string.Empty;
            string _sDate = string.Empty;
            string _uint = string.Empty;

            // Single-copy layout. Branch 2 below repeats it with the same offsets, sizes and
            // rules.
            if (m_iUpDown == 1)
            {
                // Line pitch is 8.5 while each cell is 9 tall, so neighbouring lines overlap by
                // 0.5.
                double dtHeight = 8.5;
                // Rows are visited in table order, so the table's row order sets the printed order
                // and decides which rows fall into the folded line.
                for (int i = 0; i < _iDataCnt; i++)
                {
                    DataRow dr = m_dtTable_Print.Rows[i];
                    // Date column mode: 0 gives an empty date, 1 gives dealdate, 2 gives dealmonth
                    // followed by a month suffix. Any other value leaves _sDate as it was, which
                    // is the previous row's date, or empty on the first row.
                    if (m_iDealDateType == 0)
                        _sDate = string.Empty;
                    else if (m_iDealDateType == 1)
                        _sDate = dr["dealdate"].ToString();
                    else if (m_iDealDateType == 2)
                        _sDate = dr["dealmonth"].ToString() + "월";

                    // Rows 0, 1 and 2 each get their own line at line index i.
                    if (i < 3)
                    {
                        // Date cell: x = _dLeft + 0.8, width 9.5, centred. With zero margins, row
                        // 1 gives x 25.8 and y 8 + 67.5 + 8.5 = 84.
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * i), 9.5, 9, _sDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        // The product name is the only cell here that uses m_dFontSize; every
                        // other cell is fixed at size 12. Its width of 52 starts at offset 11.5
                        // and ends at 63.5, where the unit column begins.
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * i), 52, 9, dr["pname"].ToString(), _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                        // Unit text is centred in an 8-wide column; the raw column text is used as
                        // it is.
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * i), 8, 9, dr["unit"].ToString(), _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        // SetComma's result is compared with "0": when it matches, the quantity
                        // cell gets empty text instead of a zero. The same rule is applied to
                        // price on the next line, but not to supply amount.
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * i), 16.5, 9, (_wnd.SetComma(dr["qty"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["qty"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * i), 24.5, 9, (_wnd.SetComma(dr["price"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["price"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        // The supply amount cell is drawn for every row with its own line, even
                        // when the formatted value is zero.
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * i), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                        // The last column depends on the row's tax type. A nonzero tax_type puts
                        // VAT there; zero puts the remarks2 text there, and only when
                        // m_bchkUseSaleBigo is set.
                        if (int.Parse(dr["tax_type"].ToString()) != 0)
                        {
                            // With m_bchkTaxZero set, VAT is printed even when it is zero.
                            // Otherwise the cell is drawn only when vat is not DBNull and parses
                            // to a nonzero value, so a DBNull vat leaves the column blank rather
                            // than throwing.
                            if (m_bchkTaxZero)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            else if (dr["vat"] != DBNull.Value && double.Parse(dr["vat"].ToString()) != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                        else
                        {
                            // For rows whose tax_type is 0, this column shows remarks2 instead of
                            // VAT, right-aligned in the same 28.5-wide cell.
                            if (m_bchkUseSaleBigo)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                    }
                    else if (_iDataCnt < 4)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * i), 9.5, 9, _sDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * i), 52, 9, dr["pname"].ToString(), _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * i), 8, 9, dr["unit"].ToString(), _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * i), 16.5, 9, (_wnd.SetComma(dr["qty"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["qty"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * i), 24.5, 9, (_wnd.SetComma(dr["price"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["price"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * i), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                        if (int.Parse(dr["tax_type"].ToString()) != 0)
                        {
                            if (m_bchkTaxZero)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            else if (dr["vat"] != DBNull.Value && double.Parse(dr["vat"].ToString()) != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                        else
                        {
                            if (m_bchkUseSaleBigo)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                    }
                    else
                    {
                        // Row 3 is the first row folded into line index 3. It seeds the name, the
                        // unit and all four totals with its own values, replacing anything left
                        // from earlier.
                        if (i == 3)
                        {
                            // The folded line's date is reset for every folded row. It ends up
                            // holding the last row's date, and the month suffix is added under
                            // mode 2.
                            if (m_iDealDateType == 0)
                                _sDealDate = string.Empty;
                            else if (m_iDealDateType == 1)
                                _sDealDate = dr["dealdate"].ToString();
                            else if (m_iDealDateType == 2)
                                _sDealDate = dr["dealmonth"].ToString() + "월";


                            // Only row 3's product name is kept; the later rows add to the totals
                            // but contribute no name text.
                            _sPname = dr["pname"].ToString();
                            // These parses have no DBNull check. qty, price, sup_amt and vat must
                            // all be numeric in every folded row, or double.Parse throws and the
                            // folded line is never drawn.
                            tot_qty = double.Parse(dr["qty"].ToString());
                            tot_price = double.Parse(dr["price"].ToString());
                            tot_sup_amt = double.Parse(dr["sup_amt"].ToString());
                            tot_vat = double.Parse(dr["vat"].ToString());
                            // Row 3's unit is kept, but it is shown only when row 3 is the only
                            // folded row.
                            _uint = dr["unit"].ToString();
                        }
                        else
                        {
                            // Rows 4 and later refresh the date and add to the totals; the name
                            // and unit stay as row 3 set them.
                            if (m_iDealDateType == 0)
                                _sDealDate = string.Empty;
                            else if (m_iDealDateType == 1)
                                _sDealDate = dr["dealdate"].ToString();
                            else if (m_iDealDateType == 2)
                                _sDealDate = dr["dealmonth"].ToString() + "월";

                            // Sums are simple double additions. For example, qty values 2, 3 and 5
                            // in rows 3 to 5 give tot_qty 10.
                            tot_qty += double.Parse(dr["qty"].ToString());
                            tot_price += double.Parse(dr["price"].ToString());
                            tot_sup_amt += double.Parse(dr["sup_amt"].ToString());
                            tot_vat += double.Parse(dr["vat"].ToString());
                        }

                        // The folded line is drawn once, after the last row has been added, so the
                        // totals cover rows 3 through _iDataCnt − 1.
                        if (i == _iDataCnt - 1)
                        {
                            // The suffix count is _iDataCnt − 4, which is the number of folded
                            // rows beyond row 3. For example, with 6 rows, rows 3, 4 and 5 fold
                            // together, and row 3's name is followed by "외 2건". With exactly 4
                            // rows the count is 0 and the name is left unchanged.
                            if (_iDataCnt - 4 != 0)
                                _sPname += "외 " + (_iDataCnt - 4).ToString() + "건";

                            // The folded line is pinned at line index 3 no matter how many rows
                            // feed into it. With zero margins its y is 8 + 67.5 + 25.5 = 101.
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * 3), 9.5, 9, _sDealDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * 3), 52, 9, _sPname, _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));

                            // When more than one row is folded, the unit cell is drawn with empty
                            // text and row 3's unit is not shown. With a single folded row, its
                            // unit appears as it would on a normal line.
                            if (_iDataCnt - 4 != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * 3), 8, 9, string.Empty, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            else
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * 3), 8, 9, _uint, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));

                            // Summed quantity follows the same rule as a single row: when SetComma
                            // of the total gives "0", the cell is left empty.
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * 3), 16.5, 9, (_wnd.SetComma(tot_qty.ToString()).Equals("0") ? string.Empty : _wnd.SetComma(tot_qty.ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            // The summed price is shown only when exactly one row is folded, where
                            // it equals that row's price. Otherwise the price cell gets empty
                            // text.
                            if (_iDataCnt - 4 != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * 3), 24.5, 9, string.Empty, _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            else
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * 3), 24.5, 9, _wnd.SetComma(tot_price.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            // The supply amount total is always shown for the folded line,
                            // including a total of zero.
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * 3), 27, 9, _wnd.SetComma(tot_sup_amt.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            // The tax type of the last folded row alone decides whether the folded
                            // line shows summed VAT or that row's remarks2, even when earlier
                            // folded rows have a different tax_type.
                            if (int.Parse(dr["tax_type"].ToString()) != 0)
                            {
                                // Summed VAT is printed when m_bchkTaxZero is set, or when the
                                // total is nonzero. For example, VAT of 100 and −100 sum to 0 and
                                // print nothing unless the flag is set.
                                if (m_bchkTaxZero)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, _wnd.SetComma(tot_vat.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                else if (tot_vat != 0)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, _wnd.SetComma(tot_vat.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                            else
                            {
                                // The remarks text comes from the last folded row only.
                                if (m_bchkUseSaleBigo)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                        }
                    }
                }
                // Marker placement: with 0 to 3 rows it goes at line index _iDataCnt, directly
                // under the last printed line; with four or more it goes at index 4, under the
                // folded line. Its x of _dLeft + 11 and width 52 sit over the product name column,
                // at font size 14.
                if (_iDataCnt < 4)
                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11, _dUp + 67.5 + (dtHeight * _iDataCnt), 52, 9, "====이하여백====", _color, 14, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                else
                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11, _dUp + 67.5 + (dtHeight * 4), 52, 9, "====이하여백====", _color, 14, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
            }
            else if (m_iUpDown == 2)
            {
                // Same layout as branch 1: the same cells, offsets, folding into line index 3 and
                // marker placement, driven by loop index k.
                double dtHeight = 8.5;
                // k plays the role of i in branch 1; the row order of m_dtTable_Print decides
                // which rows are printed separately and which are folded.
                for (int k = 0; k < _iDataCnt; k++)
                {
                    DataRow dr = m_dtTable_Print.Rows[k];
                    if (m_iDealDateType == 0)
                        _sDate = string.Empty;
                    else if (m_iDealDateType == 1)
                        _sDate = dr["dealdate"].ToString();
                    else if (m_iDealDateType == 2)
                        _sDate = dr["dealmonth"].ToString() + "월";

                    // Rows 0 to 2 are drawn one per line at line index k, with the same column
                    // rules as branch 1.
                    if (k < 3)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * k), 9.5, 9, _sDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * k), 52, 9, dr["pname"].ToString(), _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * k), 8, 9, dr["unit"].ToString(), _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * k), 16.5, 9, (_wnd.SetComma(dr["qty"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["qty"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * k), 24.5, 9, (_wnd.SetComma(dr["price"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["price"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * k), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                        // A nonzero tax_type selects the VAT column; a tax_type of 0 selects
                        // remarks2, gated by m_bchkUseSaleBigo.
                        if (int.Parse(dr["tax_type"].ToString()) != 0)
                        {
                            // A VAT cell is drawn when m_bchkTaxZero is set or when vat is present
                            // and nonzero; DBNull is tested before parsing.
                            if (m_bchkTaxZero)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * k), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            else if (dr["vat"] != DBNull.Value && double.Parse(dr["vat"].ToString()) != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * k), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                        else
                        {
                            if (m_bchkUseSaleBigo)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * k), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                    }
                    else if (_iDataCnt < 4)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * k), 9.5, 9, _sDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * k), 52, 9, dr["pname"].ToString(), _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * k), 8, 9, dr["unit"].ToString(), _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * k), 16.5, 9, (_wnd.SetComma(dr["qty"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["qty"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * k), 24.5, 9, (_wnd.SetComma(dr["price"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["price"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * k), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                        if (int.Parse(dr["tax_type"].ToString()) != 0)
                        {
                            if (m_bchkTaxZero)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * k), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            else if (dr["vat"] != DBNull.Value && double.Parse(dr["vat"].ToString()) != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * k), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                        }
                        else
                        {
                            if (m_bchkUseSaleBigo)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * k), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                        }
                    }
                    else
                    {
                        // Row 3 starts the folded line, overwriting the name, the unit and the
                        // totals.
                        if (k == 3)
                        {
                            if (m_iDealDateType == 0)
                                _sDealDate = string.Empty;
                            else if (m_iDealDateType == 1)
                                _sDealDate = dr["dealdate"].ToString();
                            else if (m_iDealDateType == 2)
                                _sDealDate = dr["dealmonth"].ToString() + "월";


                            // Only row 3's name goes into the folded line; the suffix is added
                            // when the last row is reached.
                            _sPname = dr["pname"].ToString();
                            tot_qty = double.Parse(dr["qty"].ToString());
                            tot_price = double.Parse(dr["price"].ToString());
                            tot_sup_amt = double.Parse(dr["sup_amt"].ToString());
                            // vat is parsed without a DBNull check, so each folded row needs a
                            // numeric vat.
                            tot_vat = double.Parse(dr["vat"].ToString());
                            _uint = dr["unit"].ToString();
                        }
                        else
                        {
                            // Later folded rows overwrite the date, so the folded line shows the
                            // date of the last row.
                            if (m_iDealDateType == 0)
                                _sDealDate = string.Empty;
                            else if (m_iDealDateType == 1)
                                _sDealDate = dr["dealdate"].ToString();
                            else if (m_iDealDateType == 2)
                                _sDealDate = dr["dealmonth"].ToString() + "월";

                            // Totals for quantity, price, supply amount and VAT grow by each later
                            // row's parsed values.
                            tot_qty += double.Parse(dr["qty"].ToString());
                            tot_price += double.Parse(dr["price"].ToString());
                            tot_sup_amt += double.Parse(dr["sup_amt"].ToString());
                            tot_vat += double.Parse(dr["vat"].ToString());
                        }

                        // Drawing is deferred to the last row, so that all folded rows are counted
                        // in the totals.
                        if (k == _iDataCnt - 1)
                        {
                            // The suffix count excludes row 3 itself. For example, with 5 rows it
                            // is 1, and the name is followed by "외 1건".
                            if (_iDataCnt - 4 != 0)
                                _sPname += "외 " + (_iDataCnt - 4).ToString() + "건";

                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * 3), 9.5, 9, _sDealDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * 3), 52, 9, _sPname, _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));

                            // Unit and price are left empty for a multi-row fold; a single folded
                            // row shows its own unit and price.
                            if (_iDataCnt - 4 != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * 3), 8, 9, string.Empty, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            else
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * 3), 8, 9, _uint, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));

                            // An empty quantity cell is drawn when the summed quantity formats as
                            // "0".
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * 3), 16.5, 9, (_wnd.SetComma(tot_qty.ToString()).Equals("0") ? string.Empty : _wnd.SetComma(tot_qty.ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            if (_iDataCnt - 4 != 0)
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * 3), 24.5, 9, string.Empty, _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            else
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * 3), 24.5, 9, _wnd.SetComma(tot_price.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            // The summed supply amount is drawn unconditionally at line index 3.
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * 3), 27, 9, _wnd.SetComma(tot_sup_amt.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            // The final row's tax_type selects VAT or remarks2 for the whole
                            // folded line.
                            if (int.Parse(dr["tax_type"].ToString()) != 0)
                            {
                                // Summed VAT shows when m_bchkTaxZero is set or when the sum is
                                // nonzero.
                                if (m_bchkTaxZero)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, _wnd.SetComma(tot_vat.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                else if (tot_vat != 0)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, _wnd.SetComma(tot_vat.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                            else
                            {
                                // The folded line's remarks come from the row being processed at
                                // the end, which is the last table row.
                                if (m_bchkUseSaleBigo)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                        }
                    }
                }
                // With fewer than 4 rows the marker follows the last line; otherwise it sits one
                // pitch below the folded line.
                if (_iDataCnt < 4)
                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11, _dUp + 67.5 + (dtHeight * _iDataCnt), 52, 9, "====이하여백====", _color, 14, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                else
                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11, _dUp + 67.5 + (dtHeight * 4), 52, 9, "====이하여백====", _color, 14, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
            }
            else
            {
                // Any m_iUpDown other than 1 or 2 draws the whole product block twice in one
                // document. Both passes read the same rows, so the two copies carry identical
                // content.
                for (int row = 0; row < 2; row++)
                {
                    // Before the second pass the top edge moves down by limit_up (148). With zero
                    // margins, the second copy's first line is at y 8 + 148 + 67.5 = 223.5. The
                    // shift is added to _dUp itself, so every later y in that pass includes it.
                    if (row == 1)
                        _dUp += limit_up;
                    // Same 8.5 line pitch as the single-copy branches, so both copies have the
                    // same internal spacing.
                    double dtHeight = 8.5;
                    // The inner loop restarts at row 0 for each pass. The folded-line state is
                    // reseeded at row 3 on each pass, so the second copy does not double its
                    // totals.
                    for (int i = 0; i < _iDataCnt; i++)
                    {
                        DataRow dr = m_dtTable_Print.Rows[i];
                        if (m_iDealDateType == 0)
                            _sDate = string.Empty;
                        else if (m_iDealDateType == 1)
                            _sDate = dr["dealdate"].ToString();
                        else if (m_iDealDateType == 2)
                            _sDate = dr["dealmonth"].ToString() + "월";

                        // Rows 0 to 2 are printed separately in each copy at line index i,
                        // relative to the current _dUp.
                        if (i < 3)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * i), 9.5, 9, _sDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * i), 52, 9, dr["pname"].ToString(), _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * i), 8, 9, dr["unit"].ToString(), _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * i), 16.5, 9, (_wnd.SetComma(dr["qty"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["qty"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * i), 24.5, 9, (_wnd.SetComma(dr["price"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["price"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * i), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            // Each row's tax_type decides between the VAT cell and the remarks
                            // cell, as in the single-copy branches.
                            if (int.Parse(dr["tax_type"].ToString()) != 0)
                            {
                                // VAT is shown when m_bchkTaxZero is set, or when vat is present
                                // and parses to a nonzero value.
                                if (m_bchkTaxZero)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                else if (dr["vat"] != DBNull.Value && double.Parse(dr["vat"].ToString()) != 0)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                            else
                            {
                                if (m_bchkUseSaleBigo)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                        }
                        else if (_iDataCnt < 4)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * i), 9.5, 9, _sDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * i), 52, 9, dr["pname"].ToString(), _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * i), 8, 9, dr["unit"].ToString(), _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * i), 16.5, 9, (_wnd.SetComma(dr["qty"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["qty"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * i), 24.5, 9, (_wnd.SetComma(dr["price"].ToString()).Equals("0") ? string.Empty : _wnd.SetComma(dr["price"].ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * i), 27, 9, _wnd.SetComma(dr["sup_amt"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            if (int.Parse(dr["tax_type"].ToString()) != 0)
                            {
                                if (m_bchkTaxZero)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                else if (dr["vat"] != DBNull.Value && double.Parse(dr["vat"].ToString()) != 0)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, _wnd.SetComma(dr["vat"].ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                            }
                            else
                            {
                                if (m_bchkUseSaleBigo)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * i), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                            }
                        }
                        else
                        {
                            // From row 3 onward, rows fold into line index 3 of the current copy.
                            if (i == 3)
                            {
                                if (m_iDealDateType == 0)
                                    _sDealDate = string.Empty;
                                else if (m_iDealDateType == 1)
                                    _sDealDate = dr["dealdate"].ToString();
                                else if (m_iDealDateType == 2)
                                    _sDealDate = dr["dealmonth"].ToString() + "월";


                                // Row 3's name and unit become the folded line's base text for
                                // this pass.
                                _sPname = dr["pname"].ToString();
                                tot_qty = double.Parse(dr["qty"].ToString());
                                tot_price = double.Parse(dr["price"].ToString());
                                tot_sup_amt = double.Parse(dr["sup_amt"].ToString());
                                // Seeding from row 3 replaces the totals the first pass left, so
                                // each copy sums only its own pass.
                                tot_vat = double.Parse(dr["vat"].ToString());
                                _uint = dr["unit"].ToString();
                            }
                            else
                            {
                                if (m_iDealDateType == 0)
                                    _sDealDate = string.Empty;
                                else if (m_iDealDateType == 1)
                                    _sDealDate = dr["dealdate"].ToString();
                                else if (m_iDealDateType == 2)
                                    _sDealDate = dr["dealmonth"].ToString() + "월";

                                // Each later row adds its parsed values; a non-numeric value
                                // throws, and that copy's folded line is not drawn.
                                tot_qty += double.Parse(dr["qty"].ToString());
                                tot_price += double.Parse(dr["price"].ToString());
                                tot_sup_amt += double.Parse(dr["sup_amt"].ToString());
                                tot_vat += double.Parse(dr["vat"].ToString());
                            }

                            // The folded line for this copy is drawn once the last row of the pass
                            // is reached.
                            if (i == _iDataCnt - 1)
                            {
                                // The suffix is appended again in the second pass. This works
                                // because _sPname was reset from row 3 at the start of that pass's
                                // fold.
                                if (_iDataCnt - 4 != 0)
                                    _sPname += "외 " + (_iDataCnt - 4).ToString() + "건";

                                // The folded line sits at line index 3, offset by the current
                                // _dUp, so in the second copy it lands 148 lower.
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 0.8, _dUp + 67.5 + (dtHeight * 3), 9.5, 9, _sDealDate, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11.5, _dUp + 67.5 + (dtHeight * 3), 52, 9, _sPname, _color, m_dFontSize, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center));
                                // A multi-row fold leaves the unit blank; a single folded row
                                // keeps row 3's unit.
                                if (_iDataCnt - 4 != 0)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * 3), 8, 9, string.Empty, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                                else
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 63.5, _dUp + 67.5 + (dtHeight * 3), 8, 9, _uint, _color, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));

                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 72.5, _dUp + 67.5 + (dtHeight * 3), 16.5, 9, (_wnd.SetComma(tot_qty.ToString()).Equals("0") ? string.Empty : _wnd.SetComma(tot_qty.ToString())), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                                // The price is shown only when exactly one row is folded.
                                if (_iDataCnt - 4 != 0)
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * 3), 24.5, 9, string.Empty, _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                else
                                    _wnd.Document.AddBorder(_wnd.Border(_dLeft + 90, _dUp + 67.5 + (dtHeight * 3), 24.5, 9, _wnd.SetComma(tot_price.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));

                                _wnd.Document.AddBorder(_wnd.Border(_dLeft + 115.5, _dUp + 67.5 + (dtHeight * 3), 27, 9, _wnd.SetComma(tot_sup_amt.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                // The last row's tax_type decides the final column of the folded
                                // line in each copy.
                                if (int.Parse(dr["tax_type"].ToString()) != 0)
                                {
                                    // Summed VAT is drawn when m_bchkTaxZero is set or the sum is
                                    // nonzero.
                                    if (m_bchkTaxZero)
                                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, _wnd.SetComma(tot_vat.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                    else if (tot_vat != 0)
                                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, _wnd.SetComma(tot_vat.ToString()), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                }
                                else
                                {
                                    // With tax_type 0 on the last row, its remarks2 is shown when
                                    // m_bchkUseSaleBigo is set.
                                    if (m_bchkUseSaleBigo)
                                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 143.5, _dUp + 67.5 + (dtHeight * 3), 28.5, 9, dr["remarks2"].ToString(), _color, 12, TextAlignment.Right, false, false, false, true, true, "", VerticalAlignment.Center));
                                }
                            }
                        }
                    }
                    // Each copy gets its own marker, placed the same way as in the single-copy
                    // layout but relative to the shifted _dUp in the second pass.
                    if (_iDataCnt < 4)
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11, _dUp + 67.5 + (dtHeight * _iDataCnt), 52, 9, "====이하여백====", _color, 14, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                    else
                        _wnd.Document.AddBorder(_wnd.Border(_dLeft + 11, _dUp + 67.5 + (dtHeight * 4), 52, 9, "====이하여백====", _color, 14, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center));
                }
            }
        }

    }
}
