/*
 * Lays out the fields of a tax invoice form on a print preview. The config keys name 세금계산서인쇄.
 * Print_Header_Data reads the first row of m_dtTable_Print and adds one positioned, bordered text
 * box per field to _wnd.Document, using _wnd.Border and AddBorder. Class fields set elsewhere
 * decide which fields appear and where: m_iUpDown, the m_bchk flags, m_iSealKInd, m_iPrintDateType
 * and the two margins. m_iUpDown 1 draws one copy with the receiving-side contact line, 2 draws
 * one copy with the sending-side line, and any other value draws both copies on one page, the
 * second 148 units lower. Serial, supply and VAT values are split into one character per cell, so
 * those row strings must be at least as long as their loops.
 */
using ZalneVia;
using System.Data;
using System.Windows;
using MjWpfControls;
using System.Printing;
using DevExpress.Xpf.Printing;
using System.Windows.Media;
using System.Windows.Markup;
using Fenvonix.DbObject;

namespace Fenvonix
{
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /// <summary>
        /// Builds every field of the form from one DataRow, in a fixed order, with no return value.
        /// Each field is a Border whose first four numbers are x, y, width and height relative to
        /// the two origins below. Later fields are added after earlier ones, so boxes that overlap,
        /// such as remarks and the VAT cells, stack in that order.
        /// </summary>
        private void Print_Header_Data(PrintPreviewWindow _wnd)
        {
            // Every box on the form uses this one black text colour.
            Color tColor = Colors.Black;
            // Horizontal origin: every x below is an offset from this value.
            double _LastLineLeft = 25.0d;
            // Vertical origin: every y below is an offset from this value. In the two-copy branch
            // it is moved by _BLineLeft before the second pass.
            double _FLineLeft = 8.0d;
            double _BLineLeft = 148.0d; //2장 프린트 시 두번째 장 Y좌표값을 적용합니다.
            // The margins are added once, before any field is placed, so the whole form shifts as
            // a unit. With m_dLeftMargin 2 and m_dUpMargin 3, the origin becomes x 27, y 11.
            _LastLineLeft += m_dLeftMargin;
            _FLineLeft += m_dUpMargin;

            // Only the first row is read, so the table needs at least one row when this runs.
            DataRow dr = m_dtTable_Print.Rows[0];

            // Set from tax_type below and used only to pick the position and width of the remarks
            // box.
            bool bTaxYn = false;

            // Any non-zero tax_type counts as taxed. int.Parse throws if the column does not hold
            // integer text.
            if (int.Parse(dr["tax_type"].ToString()) == 0)
            {
                bTaxYn = false;
            }
            else
            {
                bTaxYn = true;
            }
            if (m_iUpDown == 1) //상
            {
                // Receiving-side phone and fax go in one line at the top-left of the form, at the
                // unshifted y.
                if (m_bchk_Phone) //수신
                {
                    string tLine6 = "[수신 T:" + dr["telno"].ToString()
                        + " F:" + dr["faxno"].ToString() + "]";
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1d, _FLineLeft, 80.0d, 4.0d, tLine6, tColor, 11.0d, TextAlignment.Left));
                }
                // The 담당자 line sits 130 below the origin. Only this branch and the first pass of
                // the two-copy branch draw it.
                if (m_bchkDamDang)
                {
                    string tLine7 = "담당자 : " + dr["tax_charge_name"].ToString();

                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1d, _FLineLeft + 130d, 80.0d, 5d, tLine7, tColor, 11.0d, TextAlignment.Left));
                }


                // The two book numbers go in 8-wide cells at x+147 and x+160, on the top row.
                if (m_bchkPrnBookNo)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 147d, _FLineLeft, 8.0d, 6.5d, dr["bookno1"].ToString(), tColor, 14.0d, TextAlignment.Center, false));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 160d, _FLineLeft, 8.0d, 6.5d, dr["bookno2"].ToString(), tColor, 14.0d, TextAlignment.Center, false));
                }
                // The seal image box is 15 by 15 at x+74.5, y+18. The trailing true argument is
                // passed only for the seal boxes.
                if (m_bchkSeal)
                {
                    // Kind 0 asks OfficesTable for the seal of the office stored under the
                    // 세금계산서인쇄_사업장설정 key, defaulting to the logged-in user's office code. int.Parse
                    // throws if that setting is not an integer.
                    if (m_iSealKInd == 0)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 74.5d, _FLineLeft + 18d, 15, 15, OfficesTable.GetSealFilePath(GVar.Db, int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_사업장설정", GVar.LoginUser.OfficeCode.ToString()))), tColor, 14d, TextAlignment.Center, false, true));
                    }
                    else
                    {
                        // Any other kind takes the seal value straight from the 세금계산서인쇄_도장
                        // setting.
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 74.5d, _FLineLeft + 18d, 15, 15, GVar.ConfigPC.GetValue("세금계산서인쇄_도장", "").ToString(), tColor, 14d, TextAlignment.Center, false, true));
                    }
                }
                // Pitch equals cell width (4.2), so the six serial cells abut with no gap.
                double _3x = 4.2;
                if (m_bchkPrnSerial)
                {
                    // One character of taxsn per cell, at x+147, 151.2, 155.4, 159.6, 163.8 and
                    // 168. Substring throws if taxsn has fewer than six characters.
                    for (int i = 0; i < 6; i++)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 147d + (_3x * i), _FLineLeft + 6.5d, 4.2, 6d, dr["taxsn"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center, false));
                    }
                }
                if (m_bchkCPPrn)
                {
                    // A DBNull value also becomes "" through ToString, so a missing sub number
                    // takes this branch and prints the number alone.
                    if (dr["sub_ocomp_sn"].ToString() == "") //종사업장번호가 없음
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 13d, 62.5d, 9d, dr["ocomp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                    }
                    else //종사업장번호가 있음
                    {
                        // With a sub number, both are joined as "number/sub" in the same 62.5-wide
                        // box.
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 13d, 62.5d, 9d, dr["ocomp_sn"].ToString() + "/" + dr["sub_ocomp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                    }
                    // Each KorPad call gets its own limit (43, 20, 78, 32, 37 here), matched to
                    // the box it fills. Keep them in step if a box width changes.
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 20.8d, 38d, 9d, KorPad(dr["ocomp_name"].ToString(), 43, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 63.8d, _FLineLeft + 20.8d, 16d, 9d, KorPad(dr["oceo_name"].ToString(), 20, false), tColor, 11.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 29.5d, 62.5d, 9d, KorPad(dr["oaddr"].ToString(), 78, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 37.62d, 27d, 9d, KorPad(dr["obiz_status"].ToString(), 32, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 53.5d, _FLineLeft + 37.62d, 31d, 9d, KorPad(dr["obiz_item"].ToString(), 37, false), tColor, 11.0d, TextAlignment.Left));
                }

                // The comp_* block on the right half (x+106.5 onward) is always drawn and does not
                // depend on m_bchkCPPrn. It uses the same sub-number rule as above.
                if (dr["sub_comp_sn"].ToString() == "") //종사업장번호가 없음
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 13d, 66d, 9d, dr["comp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                }
                else //종사업장번호가 있음
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 13d, 66d, 9d, dr["comp_sn"].ToString() + "/" + dr["sub_comp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                }
                // The limits on this side (45, 20, 82, 32, 40) differ slightly from the left block
                // because the boxes are wider.
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 20.8d, 38d, 9d, KorPad(dr["comp_name"].ToString(), 45, false), tColor, 11d, TextAlignment.Left));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 149d, _FLineLeft + 20.8d, 18d, 9d, KorPad(dr["ceo_name"].ToString(), 20, false), tColor, 11.0d, TextAlignment.Center));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 29.5d, 66d, 9d, KorPad(dr["addr"].ToString(), 82, false), tColor, 11.0d, TextAlignment.Left));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 37.62d, 27d, 9d, KorPad(dr["biz_status"].ToString(), 32, false), tColor, 11.0d, TextAlignment.Left));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 138d, _FLineLeft + 37.62d, 34.5d, 9d, KorPad(dr["biz_item"].ToString(), 40, false), tColor, 11.0d, TextAlignment.Left));

                // Type 1 prints year, month and day in three boxes on the y+55 row. Type 2 leaves
                // out the day. Any other value prints no date.
                if (m_iPrintDateType == 1)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft, _FLineLeft + 55d, 9.3d, 8.5d, dr["writeyear"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 9.8d, _FLineLeft + 55d, 7.9d, 8.5d, dr["writemonth"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 18.2d, _FLineLeft + 55d, 8d, 8.5d, dr["writeyday"].ToString(), tColor, 14.0d, TextAlignment.Center));
                }
                else if (m_iPrintDateType == 2)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft, _FLineLeft + 55d, 9.3d, 8.5d, dr["writeyear"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 9.8d, _FLineLeft + 55d, 7.9d, 8.5d, dr["writemonth"].ToString(), tColor, 14.0d, TextAlignment.Center));
                }

                int length;
                length = 0;
                // Counts the cells left blank by the supply amount. long.Parse drops leading
                // spaces or zeros. If total_sup holds 1234567 right-aligned in 11 characters, the
                // parsed value has 7 digits, so 11 - 7 = 4 is printed. A non-numeric total_sup
                // throws.
                length = 11 - long.Parse(dr["total_sup"].ToString()).ToString().Length;


                // The blank-cell count goes in its own 11.5-wide box just left of the digit cells.
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 27, _FLineLeft + 55, 11.5, 8.5, length.ToString(), tColor, 14.0d, TextAlignment.Center));
                double _2x = 4.25;
                // Eleven 4-wide cells at a 4.25 pitch run from x+39 to x+81.5, one character of
                // total_sup each, including its padding. Substring throws if the string is shorter
                // than 11.
                for (int i = 0; i < 11; i++)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 39 + (_2x * i), _FLineLeft + 55, 4, 8.5, dr["total_sup"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center));
                }
                // VAT digits are drawn only for a taxed row. For tax_type 0 the VAT area stays
                // empty and the remarks box below widens into it.
                if (int.Parse(dr["tax_type"].ToString()) != 0)
                {
                    // With m_bchkTaxZero set, the ten VAT cells are printed even when the amount
                    // is zero.
                    if (m_bchkTaxZero)
                    {
                        double _3x1 = 4.25;
                        // Ten cells at a 4.25 pitch start at x+85.5. The last starts at x+123.75
                        // and ends at x+127.75. total_vat must have at least ten characters.
                        for (int i = 0; i < 10; i++)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 85.5 + (_3x1 * i), _FLineLeft + 55, 4, 8.5, dr["total_vat"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center));
                        }
                    }
                    else if (dr["total_vat"] != null && double.Parse(dr["total_vat"].ToString()) != 0)
                    {
                        // This branch is reached only when total_vat parses to a non-zero number.
                        // double.Parse throws on non-numeric text. The cells are the same as in
                        // the zero-tax case.
                        double _3x1 = 4.25;
                        for (int i = 0; i < 10; i++)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 85.5 + (_3x1 * i), _FLineLeft + 55, 4, 8.5, dr["total_vat"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center));
                        }
                    }
                }
                // Remarks go 51 below the origin and are 12.7 high, so they overlap the y+55
                // amount row.
                if (m_bchkPrintBigo)
                {
                    // Untaxed rows get the wide box from x+86.3 (86 wide), covering the unused VAT
                    // area. Taxed rows start at x+127.8, just past the last VAT cell edge at
                    // 127.75, with width 44.5. The same 84 limit is passed to KorPad in both.
                    if (!bTaxYn)
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 86.3d, _FLineLeft + 51d, 86d, 12.7d, KorPad(dr["remarks"].ToString(), 84, false), tColor, 12d, TextAlignment.Left));
                    else
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 127.8d, _FLineLeft + 51d, 44.5d, 12.7d, KorPad(dr["remarks"].ToString(), 84, false), tColor, 12d, TextAlignment.Left));
                }

                // The grand total is prefixed with ￦ and formatted by SetComma, right-aligned in a
                // 25-wide box on the y+114.5 row.
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1, _FLineLeft + 114.5, 25, 7, "￦" + _wnd.SetComma(dr["total"].ToString()), tColor, 12.0d, TextAlignment.Right));

                // Four bordered boxes with no text continue the same row at x+27, 53.8, 80 and
                // 107, leaving those cells blank.
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 27, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 53.8, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 80, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 107, _FLineLeft + 114.5, 26, 7.0d, "", tColor, 12.0d, TextAlignment.Right));

                // recved_name sits 2 higher than the total row, at y+112.5, in 14-point text
                // centred in a 14.5-wide box.
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 152d, _FLineLeft + 112.5, 14.5, 7.0d, dr["recved_name"].ToString(), tColor, 14.0d, TextAlignment.Center));
            }
            else if (m_iUpDown == 2)//하
            {
                // Sending-side contact line from otelno1 and ofaxno, in the same box used by the
                // receiving line in the first branch. This branch has no 담당자 line.
                if (m_bchk_Phone) //송신
                {
                    string tLine6 = "[송신 T:" + dr["otelno1"].ToString()
                        + " F:" + dr["ofaxno"].ToString() + "]";
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1d, _FLineLeft, 80.0d, 4.0d, tLine6, tColor, 11.0d, TextAlignment.Left));
                }

                // From here on the fields, positions and rules match the first branch, because
                // this branch prints the same form without the receiving-side extras.
                if (m_bchkPrnBookNo)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 147d, _FLineLeft, 8.0d, 6.5d, dr["bookno1"].ToString(), tColor, 14.0d, TextAlignment.Center, false));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 160d, _FLineLeft, 8.0d, 6.5d, dr["bookno2"].ToString(), tColor, 14.0d, TextAlignment.Center, false));
                }
                if (m_bchkSeal)
                {
                    if (m_iSealKInd == 0)
                    {
                        // Same seal choice as above: kind 0 resolves the configured office seal,
                        // and any other kind uses the stored setting.
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 74.5d, _FLineLeft + 18d, 15, 15, OfficesTable.GetSealFilePath(GVar.Db, int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_사업장설정", GVar.LoginUser.OfficeCode.ToString()))), tColor, 14d, TextAlignment.Center, false, true));
                    }
                    else
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 74.5d, _FLineLeft + 18d, 15, 15, GVar.ConfigPC.GetValue("세금계산서인쇄_도장", "").ToString(), tColor, 14d, TextAlignment.Center, false, true));
                    }
                }
                double _3x = 4.2;
                if (m_bchkPrnSerial)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        // As above, taxsn needs at least six characters.
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 147d + (_3x * i), _FLineLeft + 6.5d, 4.2, 6d, dr["taxsn"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center, false));
                    }
                }
                if (m_bchkCPPrn)
                {
                    // A missing sub number prints the registration number alone. Otherwise both
                    // are joined with "/".
                    if (dr["sub_ocomp_sn"].ToString() == "") //종사업장번호가 없음
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 13d, 62.5d, 9d, dr["ocomp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                    }
                    else //종사업장번호가 있음
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 13d, 62.5d, 9d, dr["ocomp_sn"].ToString() + "/" + dr["sub_ocomp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                    }
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 20.8d, 38d, 9d, KorPad(dr["ocomp_name"].ToString(), 43, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 63.8d, _FLineLeft + 20.8d, 16d, 9d, KorPad(dr["oceo_name"].ToString(), 20, false), tColor, 11.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 29.5d, 62.5d, 9d, KorPad(dr["oaddr"].ToString(), 78, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 37.62d, 27d, 9d, KorPad(dr["obiz_status"].ToString(), 32, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 53.5d, _FLineLeft + 37.62d, 31d, 9d, KorPad(dr["obiz_item"].ToString(), 37, false), tColor, 11.0d, TextAlignment.Left));
                }

                // The comp_* block is always drawn, as in the first branch.
                if (dr["sub_comp_sn"].ToString() == "") //종사업장번호가 없음
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 13d, 66d, 9d, dr["comp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                }
                else //종사업장번호가 있음
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 13d, 66d, 9d, dr["comp_sn"].ToString() + "/" + dr["sub_comp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                }

                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 20.8d, 38d, 9d, KorPad(dr["comp_name"].ToString(), 45, false), tColor, 11d, TextAlignment.Left));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 149d, _FLineLeft + 20.8d, 18d, 9d, KorPad(dr["ceo_name"].ToString(), 20, false), tColor, 11.0d, TextAlignment.Center));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 29.5d, 66d, 9d, KorPad(dr["addr"].ToString(), 82, false), tColor, 11.0d, TextAlignment.Left));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 37.62d, 27d, 9d, KorPad(dr["biz_status"].ToString(), 32, false), tColor, 11.0d, TextAlignment.Left));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 138d, _FLineLeft + 37.62d, 34.5d, 9d, KorPad(dr["biz_item"].ToString(), 40, false), tColor, 11.0d, TextAlignment.Left));

                if (m_iPrintDateType == 1)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft, _FLineLeft + 55d, 9.3d, 8.5d, dr["writeyear"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 9.8d, _FLineLeft + 55d, 7.9d, 8.5d, dr["writemonth"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 18.2d, _FLineLeft + 55d, 8d, 8.5d, dr["writeyday"].ToString(), tColor, 14.0d, TextAlignment.Center));
                }
                else if (m_iPrintDateType == 2)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft, _FLineLeft + 55d, 9.3d, 8.5d, dr["writeyear"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 9.8d, _FLineLeft + 55d, 7.9d, 8.5d, dr["writemonth"].ToString(), tColor, 14.0d, TextAlignment.Center));
                }

                int length;
                length = 0;
                // Same blank-cell count as in the first branch. For example, a value with 9 digits
                // prints 2.
                length = 11 - long.Parse(dr["total_sup"].ToString()).ToString().Length;


                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 27, _FLineLeft + 55, 11.5, 8.5, length.ToString(), tColor, 14.0d, TextAlignment.Center));
                double _2x = 4.25;
                // total_sup must have at least 11 characters here too.
                for (int i = 0; i < 11; i++)
                {
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 39 + (_2x * i), _FLineLeft + 55, 4, 8.5, dr["total_sup"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center));
                }
                if (int.Parse(dr["tax_type"].ToString()) != 0)
                {
                    // Zero-tax printing and the non-zero VAT test behave as in the first branch.
                    if (m_bchkTaxZero)
                    {
                        double _3x1 = 4.25;
                        for (int i = 0; i < 10; i++)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 85.5 + (_3x1 * i), _FLineLeft + 55, 4, 8.5, dr["total_vat"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center));
                        }
                    }
                    else if (dr["total_vat"] != null && double.Parse(dr["total_vat"].ToString()) != 0)
                    {
                        double _3x1 = 4.25;
                        for (int i = 0; i < 10; i++)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 85.5 + (_3x1 * i), _FLineLeft + 55, 4, 8.5, dr["total_vat"].ToString().Substring(i, 1), tColor, 14.0d, TextAlignment.Center));
                        }
                    }
                }
                if (m_bchkPrintBigo)
                {
                    // The remarks box position follows tax_type exactly as above.
                    if (!bTaxYn)
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 86.3d, _FLineLeft + 51d, 86d, 12.7d, KorPad(dr["remarks"].ToString(), 84, false), tColor, 12d, TextAlignment.Left));
                    else
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 127.8d, _FLineLeft + 51d, 44.5d, 12.7d, KorPad(dr["remarks"].ToString(), 84, false), tColor, 12d, TextAlignment.Left));
                }

                // The total row and the recved_name box repeat the first branch's layout.
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1, _FLineLeft + 114.5, 25, 7, "￦" + _wnd.SetComma(dr["total"].ToString()), tColor, 12.0d, TextAlignment.Right));

                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 27, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 53.8, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 80, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 107, _FLineLeft + 114.5, 26, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 152d, _FLineLeft + 112.5, 14.5, 7.0d, dr["recved_name"].ToString(), tColor, 14.0d, TextAlignment.Center));
            }
            else //모두
            {
                // Draws the same form twice on one page. Pass 0 is the receiving-side copy and
                // pass 1 the sending-side copy.
                for (int i = 0; i < 2; i++)
                {
                    // The shift happens once, on pass 1, by changing the local origin itself, so
                    // every later y in that pass is 148 lower. With m_dUpMargin 0, the first copy
                    // starts at y 8 and the second at y 156.
                    if (i == 1)
                        _FLineLeft = _FLineLeft + _BLineLeft;

                    // Pass 0 gets the receiving phone and fax line, like the single-copy branch 1.
                    if (m_bchk_Phone && i == 0) //수신
                    {
                        string tLine6 = "[수신 T:" + dr["telno"].ToString()
                                  + " F:" + dr["faxno"].ToString() + "]";
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1d, _FLineLeft, 80.0d, 4.0d, tLine6, tColor, 11.0d, TextAlignment.Left));
                    }
                    // Pass 1 gets the sending line from otelno1 and ofaxno, like branch 2.
                    if (m_bchk_Phone && i == 1)//송신
                    {
                        string tLine6 = "[송신 T:" + dr["otelno1"].ToString()
                                  + " F:" + dr["ofaxno"].ToString() + "]";
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1d, _FLineLeft, 80.0d, 4.0d, tLine6, tColor, 11.0d, TextAlignment.Left));
                    }

                    // 담당자 appears only on the first copy.
                    if (m_bchkDamDang && i == 0)
                    {
                        string tLine7 = "담당자 : " + dr["tax_charge_name"].ToString();
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1d, _FLineLeft + 130d, 80.0d, 5d, tLine7, tColor, 11.0d, TextAlignment.Left));
                    }

                    if (m_bchkPrnBookNo)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 147d, _FLineLeft, 8.0d, 6.5d, dr["bookno1"].ToString(), tColor, 14.0d, TextAlignment.Center, false));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 160d, _FLineLeft, 8.0d, 6.5d, dr["bookno2"].ToString(), tColor, 14.0d, TextAlignment.Center, false));
                    }
                    if (m_bchkSeal)
                    {
                        if (m_iSealKInd == 0)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 74.5d, _FLineLeft + 18d, 15, 15, OfficesTable.GetSealFilePath(GVar.Db, int.Parse(GVar.ConfigPC.GetValue("세금계산서인쇄_사업장설정", GVar.LoginUser.OfficeCode.ToString()))), tColor, 14d, TextAlignment.Center, false, true));
                        }
                        else
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 74.5d, _FLineLeft + 18d, 15, 15, GVar.ConfigPC.GetValue("세금계산서인쇄_도장", "").ToString(), tColor, 14d, TextAlignment.Center, false, true));
                        }
                    }
                    double _3x = 4.2;
                    if (m_bchkPrnSerial)
                    {
                        // Uses j because i is the copy counter. Each copy prints all six taxsn
                        // characters again.
                        for (int j = 0; j < 6; j++)
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 147d + (_3x * j), _FLineLeft + 6.5d, 4.2, 6d, dr["taxsn"].ToString().Substring(j, 1), tColor, 14.0d, TextAlignment.Center, false));
                        }
                    }
                    if (m_bchkCPPrn)
                    {
                        // Both copies draw the left-side ocomp_* block when m_bchkCPPrn is set,
                        // with the same sub-number rule.
                        if (dr["sub_ocomp_sn"].ToString() == "") //종사업장번호가 없음
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 13d, 62.5d, 9d, dr["ocomp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                        }
                        else //종사업장번호가 있음
                        {
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 13d, 62.5d, 9d, dr["ocomp_sn"].ToString() + "/" + dr["sub_ocomp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                        }
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 20.8d, 38d, 9d, KorPad(dr["ocomp_name"].ToString(), 43, false), tColor, 11.0d, TextAlignment.Left));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 63.8d, _FLineLeft + 20.8d, 16d, 9d, KorPad(dr["oceo_name"].ToString(), 20, false), tColor, 11.0d, TextAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 29.5d, 62.5d, 9d, KorPad(dr["oaddr"].ToString(), 78, false), tColor, 11.0d, TextAlignment.Left));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 21.5d, _FLineLeft + 37.62d, 27d, 9d, KorPad(dr["obiz_status"].ToString(), 32, false), tColor, 11.0d, TextAlignment.Left));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 53.5d, _FLineLeft + 37.62d, 31d, 9d, KorPad(dr["obiz_item"].ToString(), 37, false), tColor, 11.0d, TextAlignment.Left));
                    }

                    // The right-side comp_* block is drawn on both copies without a flag.
                    if (dr["sub_comp_sn"].ToString() == "") //종사업장번호가 없음
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 13d, 66d, 9d, dr["comp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                    }
                    else //종사업장번호가 있음
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 13d, 66d, 9d, dr["comp_sn"].ToString() + "/" + dr["sub_comp_sn"].ToString(), tColor, 16d, TextAlignment.Center, true));
                    }
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 20.8d, 38d, 9d, KorPad(dr["comp_name"].ToString(), 45, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 149d, _FLineLeft + 20.8d, 18d, 9d, KorPad(dr["ceo_name"].ToString(), 20, false), tColor, 11.0d, TextAlignment.Center));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 29.5d, 66d, 9d, KorPad(dr["addr"].ToString(), 82, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 106.5d, _FLineLeft + 37.62d, 27d, 9d, KorPad(dr["biz_status"].ToString(), 32, false), tColor, 11.0d, TextAlignment.Left));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 138d, _FLineLeft + 37.62d, 34.5d, 9d, KorPad(dr["biz_item"].ToString(), 40, false), tColor, 11.0d, TextAlignment.Left));

                    // The date rule is the same as in the single-copy branches: type 1 prints
                    // three boxes, type 2 prints two, and other types print none.
                    if (m_iPrintDateType == 1)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft, _FLineLeft + 55d, 9.3d, 8.5d, dr["writeyear"].ToString(), tColor, 14.0d, TextAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 9.8d, _FLineLeft + 55d, 7.9d, 8.5d, dr["writemonth"].ToString(), tColor, 14.0d, TextAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 18.2d, _FLineLeft + 55d, 8d, 8.5d, dr["writeyday"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    }
                    else if (m_iPrintDateType == 2)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft, _FLineLeft + 55d, 9.3d, 8.5d, dr["writeyear"].ToString(), tColor, 14.0d, TextAlignment.Center));
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 9.8d, _FLineLeft + 55d, 7.9d, 8.5d, dr["writemonth"].ToString(), tColor, 14.0d, TextAlignment.Center));
                    }

                    int length;
                    length = 0;
                    // The blank count is recomputed on each pass, from the same row, so both
                    // copies show the same value.
                    length = 11 - long.Parse(dr["total_sup"].ToString()).ToString().Length;

                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 27, _FLineLeft + 55, 11.5, 8.5, length.ToString(), tColor, 14.0d, TextAlignment.Center));
                    double _2x = 4.25;
                    for (int j = 0; j < 11; j++)
                    {
                        _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 39 + (_2x * j), _FLineLeft + 55, 4, 8.5, dr["total_sup"].ToString().Substring(j, 1), tColor, 14.0d, TextAlignment.Center));
                    }
                    // VAT cells follow the same tax_type and zero-tax rules on both copies.
                    if (int.Parse(dr["tax_type"].ToString()) != 0)
                    {
                        if (m_bchkTaxZero)
                        {
                            double _3x1 = 4.25;
                            for (int j = 0; j < 10; j++)
                            {
                                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 85.5 + (_3x1 * j), _FLineLeft + 55, 4, 8.5, dr["total_vat"].ToString().Substring(j, 1), tColor, 14.0d, TextAlignment.Center));
                            }
                        }
                        else if (dr["total_vat"] != null && double.Parse(dr["total_vat"].ToString()) != 0)
                        {
                            double _3x1 = 4.25;
                            for (int j = 0; j < 10; j++)
                            {
                                _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 85.5 + (_3x1 * j), _FLineLeft + 55, 4, 8.5, dr["total_vat"].ToString().Substring(j, 1), tColor, 14.0d, TextAlignment.Center));
                            }
                        }
                    }
                    if (m_bchkPrintBigo)
                    {
                        // Only this branch can replace the remarks with a bank account.
                        string text = string.Empty;
                        // When the bankbook option is on and m_sBankAccount is not empty, 계좌번호 and
                        // the account are printed instead of the row's remarks, on both copies.
                        // Unlike the remarks, this text is not passed through KorPad.
                        if (m_bBigoBankbookYn && m_sBankAccount != "")
                        {
                            text = "계좌번호 : " + m_sBankAccount;
                        }
                        else
                            text = KorPad(dr["remarks"].ToString(), 84, false);

                        // The box choice still follows tax_type: wide from x+86.3 when untaxed,
                        // narrow from x+127.8 when taxed.
                        if (!bTaxYn)
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 86.3d, _FLineLeft + 51d, 86d, 12.7d, text, tColor, 12d, TextAlignment.Left));
                        else
                            _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 127.8d, _FLineLeft + 51d, 44.5d, 12.7d, text, tColor, 12d, TextAlignment.Left));
                    }

                    // The total, the four blank boxes and recved_name repeat on each copy at the
                    // shifted y.
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 1, _FLineLeft + 114.5, 25, 7, "￦" + _wnd.SetComma(dr["total"].ToString()), tColor, 12.0d, TextAlignment.Right));

                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 27, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 53.8, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 80, _FLineLeft + 114.5, 25.5, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 107, _FLineLeft + 114.5, 26, 7.0d, "", tColor, 12.0d, TextAlignment.Right));
                    _wnd.Document.AddBorder(_wnd.Border(_LastLineLeft + 152d, _FLineLeft + 112.5, 14.5, 7.0d, dr["recved_name"].ToString(), tColor, 14.0d, TextAlignment.Center));
                }
            }
        }
    }
}
