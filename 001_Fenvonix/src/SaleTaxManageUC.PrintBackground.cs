/*
 * Draws the empty printed frame of a tax invoice or invoice form onto a print preview window's
 * document: ruled boxes, column headings and fixed captions, with no field values.
 * Print_Background reads only the first row of m_dtTable_Print. From that row it decides whether
 * the title reads as a tax invoice or a plain invoice (tax_type) and whether it is marked
 * electronic or amended electronic (etax_appv_no, cng_reason). m_iUpDown selects the supplier's
 * copy, the receiver's copy, or both copies stacked with a dashed cut line between them.
 * m_iPaperStyle selects strong or pale ink and how the title is assembled. Every coordinate is an
 * offset from one base point moved by the margin fields, and the same frame geometry is repeated
 * in each branch.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalneVia;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace Fenvonix
{
    public partial class SaleTaxManageUC : MdiChildCommon
    {
        /// <summary>
        /// Only appends shapes and text to _wnd.Document and returns nothing; it never clears the
        /// document, so every call adds another complete frame. It needs m_dtTable_Print to hold at
        /// least one row with etax_appv_no, cng_reason and tax_type columns. Indexing Rows[0]
        /// throws on an empty table, and int.Parse throws when tax_type is not integer text. A
        /// DBNull tax_type becomes "" through ToString, so it also throws. The ink colour, the
        /// title text and the branch taken are all fixed here from that single row and the instance
        /// fields.
        /// </summary>
        private void Print_Background(PrintPreviewWindow _wnd)
        {
            // Ends up holding one of three values: "" (not electronic), "전자" (electronic) or "수정
            // 전자" (amended electronic). Later code compares it against these exact strings to
            // choose title text and placement, so any other spelling would fall through to the
            // plain-title case.
            string IsElectronic = System.String.Empty;
            // True for any non-zero tax_type, so it selects the wider layout with an extra
            // tax-amount column in the amount band and in the item table.
            bool IsTax = false;

            // Only the first row is consulted for the flags. Other rows in m_dtTable_Print have no
            // effect on the frame drawn here.
            DataRow dtrow = null;
            dtrow = m_dtTable_Print.Rows[0];

            // A missing or DBNull approval number converts to "" through ToString, so such rows
            // are treated as non-electronic. A non-empty cng_reason only matters when an approval
            // number is present. Without one, a change reason alone leaves IsElectronic empty.
            if (dtrow["etax_appv_no"].ToString() != "")
            {
                if(dtrow["cng_reason"].ToString() != "")
                    IsElectronic = "수정 전자";
                else
                    IsElectronic = "전자";
            }
            else
                IsElectronic = "";

            // Example: tax_type "0" gives IsTax false (invoice layout), while "1", "2" or "-1" all
            // give true (tax invoice layout). Text such as "1.0" or "" makes int.Parse throw
            // before anything is drawn.
            if (int.Parse(dtrow["tax_type"].ToString()) == 0)
                IsTax = false;
            else
                IsTax = true;



            // Colour for every rule and caption. It is reassigned to blue tones for the receiver's
            // copy, so the two copies differ in ink. Titles and the approval number use
            // Colors.Black in some paths regardless of this value.
            Color WordColor;

            // Paper style 1 gets saturated red. Every other value, including 0, gets the pale pink
            // tone.
            if (m_iPaperStyle == 1)
                WordColor = Colors.Red;
            else
                WordColor = Colors.LightPink;

            // Base point of the frame before margins. The dashed cut line below passes height +
            // 185 as X2 and width + 140 as Y1 and Y2. So height is the horizontal offset and width
            // the vertical one throughout, despite the names.
            double height = 25;
            // With both margins at 0, the frame's rules run from (25, 8) to (25 + 172.5, 8 + 122)
            // = (197.5, 130). The page number text sits at vertical 3, just above the top rule.
            double width = 8;
            // Vertical step between the two stacked copies in the both-copies branch. Example with
            // zero margins: the first frame spans vertical 8 to 130, the cut line sits at 148, and
            // the second frame starts at 8 + 148 = 156 and ends at 278.
            double LineDown = 148;

            // The left margin shifts height and the top margin shifts width, because height is the
            // horizontal axis here. Example: m_dLeftMargin 3 moves every element 3 to the right,
            // so the frame's right edge goes from 197.5 to 200.5.
            height += m_dLeftMargin;
            width += m_dUpMargin;

            // 1 draws only the supplier's keep copy, 2 only the receiver's keep copy, and any
            // other value draws both. In that last case, shared state (width and WordColor) is
            // changed between the two passes.
            if (m_iUpDown == 1) // 상
            {
                // CurrentPageIndex is zero-based, so the first page reads 1. It is placed at width
                // - 5, i.e. above the top rule of the frame.
                _wnd.Document.AddText(_wnd.Text(height, width - 5,"페이지넘버 : "+ (_wnd.Document.CurrentPageIndex + 1).ToString(),WordColor, 10,false));                
                _wnd.Document.AddLine(_wnd.Line(height, width, height + 172.5, width, WordColor, 2)); //상
                _wnd.Document.AddLine(_wnd.Line(height, width + 122, height + 172.5, width + 122, WordColor, 2));//하
                _wnd.Document.AddLine(_wnd.Line(height, width, height, width + 122, WordColor, 2)); //좌
                _wnd.Document.AddLine(_wnd.Line(height + 172.5, width, height + 172.5, width + 122, WordColor, 2));// 우
                // These short rules build the small numbered box in the right end of the header
                // strip. It spans horizontally 147 to 172.5 and vertically 0 to 13, split at 6.5
                // into an upper and a lower row. The upper row is cut at 160, and the lower row at
                // 151.5, 155.5, 164 and 168.
                _wnd.Document.AddLine(_wnd.Line(height + 147, width, height + 147, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 160, width, height + 160, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 147, width + 6.5, height + 172.5, width + 6.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 151.5, width + 6.5, height + 151.5, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 155.5, width + 6.5, height + 155.5, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 164, width + 6.5, height + 164, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 168, width + 6.5, height + 168, width + 13, WordColor, 1));
                // Closes the header strip (0 to 13) that holds the form number, the title and the
                // copy label. Everything below it belongs to the party blocks and tables.
                _wnd.Document.AddLine(_wnd.Line(height, width + 13, height + 172.5, width + 13, WordColor, 1));
                // Form designation printed at the left of the header strip, near its lower half.
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 8.5, "(별지 제11호 서식)", WordColor, 10, false));

                // With style 0 the electronic marker is printed separately in black at a fixed
                // spot and the title stays at horizontal 36. With any other style the marker is
                // merged into a longer title in WordColor. That title starts further left as it
                // grows: 36 plain, 32 or 21 electronic, 29 or 18 amended.
                if (m_iPaperStyle == 0)
                {
                    // The amended marker is longer, so it starts at 12 instead of 25 to keep it
                    // clear of the title at 36. When IsElectronic is "", an empty text element is
                    // still added at 25.
                    if (IsElectronic == "수정 전자")
                        _wnd.Document.AddText(_wnd.Text(height + 12, width + 3, IsElectronic, Colors.Black, 21, true));
                    else
                        _wnd.Document.AddText(_wnd.Text(height + 25, width + 3, IsElectronic, Colors.Black, 21, true));

                    // The plain title is chosen by IsTax alone. The electronic status on this
                    // paper style appears only through the separate black marker above.
                    if (IsTax == false)
                        _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "계       산       서", WordColor, 21, true));
                    else
                        _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "세  금  계  산  서", WordColor, 21, true));
                }
                else
                {
                    // Title selection for non-zero paper styles: IsTax picks the tax invoice or
                    // invoice wording, then IsElectronic picks among amended, electronic and plain
                    // variants, each with its own start offset.
                    if (IsTax == false)
                    {
                        // The longer amended invoice title starts at 29, three units left of the
                        // electronic variant at 32, which is itself four units left of the plain
                        // title at 36.
                        if (IsElectronic == "수정 전자")
                            _wnd.Document.AddText(_wnd.Text(height + 29, width + 3, "수 정 전 자 계  산  서", WordColor, 21, true));
                        else if (IsElectronic == "전자")
                            _wnd.Document.AddText(_wnd.Text(height + 32, width + 3, "전   자   계   산   서", WordColor, 21, true));
                        else
                            _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "계       산       서", WordColor, 21, true));
                    }
                    else
                    {
                        // Tax invoice titles are longer still, so the amended variant starts at 18
                        // and the electronic one at 21. The plain tax invoice title keeps the
                        // common start of 36.
                        if (IsElectronic == "수정 전자")
                            _wnd.Document.AddText(_wnd.Text(height + 18, width + 3, "수 정 전 자 세 금 계 산 서", WordColor, 21, true));
                        else if (IsElectronic == "전자")
                            _wnd.Document.AddText(_wnd.Text(height + 21, width + 3, "전  자  세  금  계  산  서", WordColor, 21, true));
                        else
                            _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "세  금  계  산  서", WordColor, 21, true));
                    }
                }

                // Only an approval number of exactly 24 characters is printed, so Substring can
                // always take three 8-character pieces. A shorter or longer value is silently left
                // off the form.
                if(dtrow["etax_appv_no"].ToString() != "" && dtrow["etax_appv_no"].ToString().Length == 24)
                {
                    // Example: a 24-character value AAAAAAAABBBBBBBBCCCCCCCC prints as
                    // AAAAAAAA-BBBBBBBB-CCCCCCCC. It goes under the title in the lower half of the
                    // header strip, in black.
                    string sEmitNumber = dtrow["etax_appv_no"].ToString();
                    //승인번호(20190823-19062623-5E31730D)
                    _wnd.Document.AddText(_wnd.Text(height + 36, width + 9, "승인번호: " + sEmitNumber.Substring(0,8) + "-" + sEmitNumber.Substring(8,8) + "-" + sEmitNumber.Substring(16,8), Colors.Black, 10, false));
                }

                // The opening and closing brackets at 83.5 and 104.5 frame a two-line copy label.
                // The upper line is at vertical 2 and the lower at 6.5, both within the header
                // strip.
                _wnd.Document.AddText(_wnd.Text(height + 83.5, width + 3, "(", WordColor, 21, true));
                // Marks this frame as the supplier's keep copy. The receiver branch prints a
                // different label at the same spot with a closing bracket two units further right.
                _wnd.Document.AddText(_wnd.Text(height + 86, width + 2, "공  급  자", WordColor, 15, false));
                _wnd.Document.AddText(_wnd.Text(height + 86, width + 6.5, "보  관  용", WordColor, 15, false));
                _wnd.Document.AddText(_wnd.Text(height + 104.5, width + 3, ")", WordColor, 21, true));

                // Row captions for the numbered box drawn earlier: the book-number caption in the
                // upper row and the serial-number caption in the lower row. The two single
                // characters at 156 and 168.5 fall into the upper row's two cells.
                _wnd.Document.AddText(_wnd.Text(height + 131.5, width + 0.5, "책 번 호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 131.5, width + 7, "일련번호", WordColor, 13.1, false));
                _wnd.Document.AddText(_wnd.Text(height + 156, width + 0.5, "권", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 168.5, width + 0.5, "호", WordColor, 14, false));

                // Row pitch of the party blocks. Multiplied by the loop index it gives the row
                // boundaries at 13, 21.5, 30 and 38.5 below the header.
                double side = 8.5;

                // Thick horizontal bounds of the supplier block's first two rows (registration
                // number and name), running horizontally from 5.5 to 84.5. They are at 13 and 30.
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 84.5, width + 13, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 30, height + 84.5, width + 30, WordColor, 2));

                // i = 0..3 gives thin row rules at 13, 21.5, 30 and 38.5. The ones at 13 and 30
                // fall on the thick rules just drawn, so only 21.5 and 38.5 add new divisions.
                for (int i = 0; i < 4; i++)
                    _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13 + side * i, height + 84.5, width + 13 + side * i, WordColor, 1));

                // Same pair of thick rules for the receiver block, which occupies horizontal 90 to
                // 172.5 to the right of the supplier block.
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 172.5, width + 13, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 30, height + 172.5, width + 30, WordColor, 2));

                // Receiver row rules at the same four vertical positions as the supplier's,
                // spanning the receiver's horizontal range.
                for (int i = 0; i < 4; i++)
                    _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13 + side * i, height + 172.5, width + 13 + side * i, WordColor, 1));

                // Full-width rule at 46.5 that closes the party blocks. Below it the date and
                // amount band begins.
                _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 172.5, width + 46.5, WordColor, 1));

                // Rules at constant horizontal positions are the vertical dividers of the party
                // blocks. 5.5 separates the stacked caption strip on the left from the fields, and
                // 84.5 closes the supplier block.
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 5.5, width + 30, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 84.5, width + 13, height + 84.5, width + 30, WordColor, 2));
                // Thin counterparts spanning all four party rows (13 to 46.5), so the caption
                // strip at 5.5 and the closing edge at 84.5 run the full block height.
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 5.5, width + 46.5, WordColor, 1));
                // Ends the label column: captions occupy 5.5 to 21, and values go to the right of
                // it.
                _wnd.Document.AddLine(_wnd.Line(height + 21, width + 13, height + 21, width + 46.5, WordColor, 1));
                // The pair at 48.5 and 53 cuts a small caption cell out of the last row (38.3 to
                // 46.5). The two characters placed at 49 sit inside it.
                _wnd.Document.AddLine(_wnd.Line(height + 48.5, width + 38.3, height + 48.5, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 53, width + 38.3, height + 53, width + 46.5, WordColor, 1));
                // The pair at 59 and 63.5 cuts a caption cell out of the name row (21.5 to 30),
                // where the two characters at 59.3 sit.
                _wnd.Document.AddLine(_wnd.Line(height + 59, width + 21.5, height + 59, width + 30, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 63.5, width + 21.5, height + 63.5, width + 30, WordColor, 1));
                // Closes the supplier block across all rows. The gap from 84.5 to 90 is the strip
                // carrying the receiver's stacked caption.
                _wnd.Document.AddLine(_wnd.Line(height + 84.5, width + 13, height + 84.5, width + 46.5, WordColor, 1));
                // Receiver block starts here. Its dividers copy the supplier's at roughly +85: 106
                // for the label column, 133 and 137.5 for the last-row caption cell, 144 and 148.5
                // for the name-row caption cell.
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 90, width + 30, WordColor, 2));
                // Thin rule over all four receiver rows, matching the supplier's rule at 5.5.
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 90, width + 46.5, WordColor, 1));

                // Ends the receiver's label column, 85 units to the right of the supplier's at 21.
                _wnd.Document.AddLine(_wnd.Line(height + 106, width + 13, height + 106, width + 46.5, WordColor, 1));
                // Caption-cell bounds in the receiver's last row, offset 84.5 from the supplier's
                // 48.5 and 53.
                _wnd.Document.AddLine(_wnd.Line(height + 133, width + 38.3, height + 133, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 137.5, width + 38.3, height + 137.5, width + 46.5, WordColor, 1));
                // Caption-cell bounds in the receiver's name row, offset 85 from the supplier's 59
                // and 63.5.
                _wnd.Document.AddLine(_wnd.Line(height + 144, width + 21.5, height + 144, width + 30, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 148.5, width + 21.5, height + 148.5, width + 30, WordColor, 1));
                // Closes the receiver block at the frame's right edge (172.5) across all rows.
                _wnd.Document.AddLine(_wnd.Line(height + 172.5, width + 13, height + 172.5, width + 46.5, WordColor, 1));

                // Three characters stacked at 17, 27 and 37 down the narrow strip 0 to 5.5,
                // forming a vertical caption for the supplier block.
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 17, "공", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 27, "급", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 37, "자", WordColor, 14, false));
                // Row captions in the label column. Two-part captions are split over two vertical
                // positions so that each pair fits one 8.5-high row: 21 and 25 in the second row,
                // 29.8 and 33.8 in the third.
                _wnd.Document.AddText(_wnd.Text(height + 6, width + 14.5, "등록번호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 21, "상     호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.7, width + 25, "(법인명)", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 29.8, "사 업 장", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.7, width + 33.8, "주    소", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 39.8, "업     태", WordColor, 14, false));
                // Caption inside the name-row cell bounded at 59 and 63.5, with a small seal mark
                // at 79.5 near the block's right end.
                _wnd.Document.AddText(_wnd.Text(height + 59.3, width + 21, "성", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 59.3, width + 25, "명", WordColor, 14, false));
                // Smaller type (10) than the surrounding captions (14) so the seal mark fits
                // beside the name value.
                _wnd.Document.AddText(_wnd.Text(height + 79.5, width + 23.5, "(인)", WordColor, 10, false));
                // Two characters inside the last-row caption cell bounded at 48.5 and 53.
                _wnd.Document.AddText(_wnd.Text(height + 49, width + 37.9, "종", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 49, width + 41.9, "목", WordColor, 14, false));
                // Five characters at 17, 22, 27, 32 and 37 stacked down the receiver's strip at
                // 85.5, within the gap from 84.5 to 90.
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 17, "공", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 22, "급", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 27, "받", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 32, "는", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 37, "자", WordColor, 14, false));
                // Receiver captions copy the supplier's vertical positions, shifted roughly 85 to
                // the right.
                _wnd.Document.AddText(_wnd.Text(height + 90.7, width + 14.5, "등록번호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91, width + 21, "상     호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91.4, width + 25, "(법인명)", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91, width + 29.8, "사 업 장", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91.4, width + 33.8, "주    소", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91, width + 39.8, "업     태", WordColor, 14, false));
                // Receiver name and seal captions at 144.2 and 167, paired with the cell rules at
                // 144 and 148.5.
                _wnd.Document.AddText(_wnd.Text(height + 144.2, width + 21, "성", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 144.2, width + 25, "명", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 167, width + 23.5, "(인)", WordColor, 10, false));
                _wnd.Document.AddText(_wnd.Text(height + 133.5, width + 37.9, "종", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 133.5, width + 41.9, "목", WordColor, 14, false));

                // Thick vertical-band rules at 46.5 and 64 bound the amount band only as far as
                // the amount columns reach. That is 85.5 for an invoice (supply value only) and
                // 127.6 for a tax invoice (supply value plus tax).
                if (IsTax == false)
                {
                    _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 85.5, width + 46.5, WordColor, 2));
                    _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 85.5, width + 64, WordColor, 2));
                }
                else
                {
                    // Tax layout: the heavy box extends to 127.6 to take in the 10 tax-amount
                    // digit cells after the 11 supply-value cells.
                    _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 127.6, width + 46.5, WordColor, 2));
                    _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 127.6, width + 64, WordColor, 2));
                }

                // Thin rule at 51 splits the amount band into a caption row (46.5 to 51) and the
                // digit-label row (51 to 55) across the full frame width.
                _wnd.Document.AddLine(_wnd.Line(height, width + 51, height + 172.5, width + 51, WordColor, 1));

                // The rule at 55 runs only under the digit-label row, as far as the digit cells
                // go: 85.5 for an invoice, 127.6 for a tax invoice.
                if (IsTax == false)
                    _wnd.Document.AddLine(_wnd.Line(height, width + 55, height + 85.5, width + 55, WordColor, 1));
                else
                    _wnd.Document.AddLine(_wnd.Line(height, width + 55, height + 127.6, width + 55, WordColor, 1));

                // Thin full-width rule at 64 that closes the amount band. It also lies under the
                // thick one, which covers only the amount columns.
                _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 172.5, width + 64, WordColor, 1));
                // Year, month and day cells: 0 to 9.5, 9.5 to 18 and 18 to 26.5, starting at row
                // 51 below the caption row.
                _wnd.Document.AddLine(_wnd.Line(height + 9.5, width + 51, height + 9.5, width + 64, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 18, width + 51, height + 18, width + 64, WordColor, 1));
                // This divider spans from 46.5, so it also splits the caption row between the date
                // caption and the supply-value caption.
                _wnd.Document.AddLine(_wnd.Line(height + 26.5, width + 46.5, height + 26.5, width + 64, WordColor, 1));
                // Bounds the blank-count cell (26.5 to 39). The digit cells begin after it.
                _wnd.Document.AddLine(_wnd.Line(height + 39, width + 51, height + 39, width + 64, WordColor, 1));

                // Digit-cell pitch. Rules go at 43.5 + i × 4.2. With i = 0..10 that gives 43.5,
                // 47.7, …, 85.5, so with the cell from 39 to 43.5 there are 11 supply-value digit
                // cells.
                double line = 4.2;
                // The number of digit rules depends on IsTax: 11 rules end the supply value at
                // 85.5, while 21 rules add 10 tax digits ending at 43.5 + 20 × 4.2 = 127.5.
                if (IsTax == false)
                {
                    // Invoice layout: only the supply-value digit cells are drawn.
                    for (int i = 0; i < 11; i++)
                    {
                        // The last rule (i = 10, at 85.5) also runs through the caption row from
                        // 46.5, closing the supply-value caption cell. The others start at 51.
                        if (i == 10)
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 46.5, height + 43.5 + i * line, width + 64, WordColor, 1));
                        else
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 51, height + 43.5 + i * line, width + 64, WordColor, 1));
                    }
                    // Thick closing edge of the invoice's amount box, matching the end of the
                    // thick rules at 46.5 and 64.
                    _wnd.Document.AddLine(_wnd.Line(height + 85.5, width + 46.5, height + 85.5, width + 64, WordColor, 2));
                }
                else
                {
                    // Tax layout: i = 0..20 places rules from 43.5 to 127.5. The cells from 85.5
                    // onward hold the 10 tax-amount digits.
                    for (int i = 0; i < 21; i++)
                    {
                        // i = 10 (85.5) and i = 20 (127.5) run through the caption row as well,
                        // closing the supply-value and tax captions. The other rules only divide
                        // digit cells.
                        if (i == 10 || i == 20)
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 46.5, height + 43.5 + i * line, width + 64, WordColor, 1));
                        else
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 51, height + 43.5 + i * line, width + 64, WordColor, 1));
                    }
                    // Thick closing edge at 127.6, 0.1 past the last thin rule at 127.5, matching
                    // the end of the thick band rules.
                    _wnd.Document.AddLine(_wnd.Line(height + 127.6, width + 46.5, height + 127.6, width + 64, WordColor, 2));
                }

                // Captions in the caption row (46.2) and the label row (50.4): the date caption
                // and its year, month and day labels at 2.8, 11.7 and 20.
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 46.2, "작     성", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 2.8, width + 50.4, "년", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 11.7, width + 50.4, "월", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 20, width + 50.4, "일", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 40, width + 46.2, "공     급     가     액", WordColor, 14, false));
                // Caption of the cell from 26.5 to 39.
                _wnd.Document.AddText(_wnd.Text(height + 27.5, width + 50.4, "공란수", WordColor, 14, false));
                // Eleven place-value labels from 39.4 to 81.4, one per supply-value cell, stepping
                // by about 4.2 to match the digit rules.
                _wnd.Document.AddText(_wnd.Text(height + 39.4, width + 50.4, "백", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 43.8, width + 50.4, "십", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 48, width + 50.4, "억", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 52.2, width + 50.4, "천", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 56.4, width + 50.4, "백", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 60.6, width + 50.4, "십", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 65, width + 50.4, "만", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 69.2, width + 50.4, "천", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 73.3, width + 50.4, "백", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 77.4, width + 50.4, "십", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 81.4, width + 50.4, "일", WordColor, 14, false));

                // Invoice: the whole width after 85.5 is a single remarks area with one widely
                // spaced caption at 110. Tax invoice: ten more place labels for the tax digits,
                // plus a tax caption and a remarks caption after 127.6.
                if (IsTax == false)
                    _wnd.Document.AddText(_wnd.Text(height + 110, width + 46.2, "비                        고", WordColor, 14, false));
                else
                {
                    // Ten labels from 85.8 to 123.3 line up with the tax cells between 85.5 and
                    // 127.5.
                    _wnd.Document.AddText(_wnd.Text(height + 85.8, width + 50.4, "십", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 90, width + 50.4, "억", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 94.2, width + 50.4, "천", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 98.5, width + 50.4, "백", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 102.5, width + 50.4, "십", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 106.8, width + 50.4, "만", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 111, width + 50.4, "천", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 115.2, width + 50.4, "백", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 119.3, width + 50.4, "십", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 123.3, width + 50.4, "일", WordColor, 14, false));
                    // Tax caption centred over the tax digit cells in the caption row.
                    _wnd.Document.AddText(_wnd.Text(height + 96.5, width + 46.2, "세          액", WordColor, 14, false));
                    // Remarks caption placed after the tax cells. The remarks area here is
                    // narrower than in the invoice layout (127.6 to 172.5 versus 85.5 to 172.5).
                    _wnd.Document.AddText(_wnd.Text(height + 140, width + 46.2, "비          고", WordColor, 14, false));
                }

                // Item table: a header row from 64 to 68 followed by five 8.5-high item rows, at
                // 68, 76.5, 85, 93.5, 102 and 110.5.
                _wnd.Document.AddLine(_wnd.Line(height, width + 68, height + 172.5, width + 68, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 76.5, height + 172.5, width + 76.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 85, height + 172.5, width + 85, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 93.5, height + 172.5, width + 93.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 102, height + 172.5, width + 102, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 110.5, height + 172.5, width + 110.5, WordColor, 1));
                // This rule splits the totals band (110.5 to 122) into a caption row and a value
                // row. It stops at 133.5, leaving the closing phrase area to the right undivided.
                _wnd.Document.AddLine(_wnd.Line(height, width + 114.5, height + 133.5, width + 114.5, WordColor, 1));
                // Item column dividers across the table: 0 to 10.9 date, 10.9 to 63.5 item and
                // spec, 63.5 to 72 unit, 72 to 89.7 quantity, 89.7 to 115 unit price, 115 to 143
                // supply value, 143 to 172.5 last column.
                _wnd.Document.AddLine(_wnd.Line(height + 10.9, width + 64, height + 10.9, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 63.5, width + 64, height + 63.5, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 72, width + 64, height + 72, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 89.7, width + 64, height + 89.7, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 115, width + 64, height + 115, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 143, width + 64, height + 143, width + 110.5, WordColor, 1));
                // Totals band columns every 26.5: 0 to 26.5 total, 26.5 to 53 cash, 53 to 79.5
                // cheque, 79.5 to 106 note, 106 to 133.5 receivable. The remainder up to 172.5
                // holds the closing phrase.
                _wnd.Document.AddLine(_wnd.Line(height + 26.5, width + 110.5, height + 26.5, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 53, width + 110.5, height + 53, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 79.5, width + 110.5, height + 79.5, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 106, width + 110.5, height + 106, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 133.5, width + 110.5, height + 133.5, width + 122, WordColor, 1));

                // Item column captions placed at 63.7 so they fall into the 64 to 68 header row.
                // Each one is centred by eye within its column range.
                _wnd.Document.AddText(_wnd.Text(height + 2, width + 63.7, "월일", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 23.6, width + 63.7, "품   목   /   규   격", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 64.4, width + 63.7, "단위", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 76.2, width + 63.7, "수  량", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 96, width + 63.7, "단     가", WordColor, 13, false));
                // Caption for the 115 to 143 column.
                _wnd.Document.AddText(_wnd.Text(height + 120.3, width + 63.7, "공 급 가 액", WordColor, 13, false));

                // The last item column (143 to 172.5) is labelled as remarks for an invoice and as
                // tax for a tax invoice. Only the caption changes; the rule positions are the
                // same.
                if (IsTax == false)
                    _wnd.Document.AddText(_wnd.Text(height + 150.3, width + 63.7, "비       고", WordColor, 13, false));
                else
                    _wnd.Document.AddText(_wnd.Text(height + 150.3, width + 63.7, "세       액", WordColor, 13, false));

                // Totals captions at 110.1 sit in the caption row above the 114.5 rule, one per
                // 26.5-wide column.
                _wnd.Document.AddText(_wnd.Text(height + 4.5, width + 110.1, "합 계 금 액", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 32.3, width + 110.1, "현       금", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 58.8, width + 110.1, "수       표", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.2, width + 110.1, "어       음", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 109.1, width + 110.1, "외 상 미 수 금", WordColor, 13, false));
                // Closing phrase with a run of spaces left as a blank, placed at 113.5 after the
                // 133.5 column end.
                _wnd.Document.AddText(_wnd.Text(height + 136, width + 113.5, "이 금액을           함.", WordColor, 14, false));

                // While b_BottomMjView is false, two fixed strings are added at width + 122, on
                // the frame's bottom rule, at horizontal 2 and 107.8.
                if (!b_BottomMjView)
                {
                    // This call passes no trailing flag, unlike the other Text calls in this
                    // method.
                    _wnd.Document.AddText(_wnd.Text(height + 2, width + 122, "예시소프트 http://vendor.example", WordColor, 14));
                    _wnd.Document.AddText(_wnd.Text(height + 107.8, width + 122, "차포스Pro 문의:1500-0000 vendor.example", WordColor, 11));
                }
            }
            else if (m_iUpDown == 2) //하
            {
                // Receiver copy: paper style 1 gives saturated blue and every other style light
                // blue. This overrides the red or pink chosen earlier.
                if (m_iPaperStyle == 1)
                    WordColor = Colors.Blue;
                else
                    WordColor = Colors.LightBlue;

                // The page number is placed at (height, width - 5), and the bank account sits to
                // its right on the same line above the frame, in line with the title.
                _wnd.Document.AddText(_wnd.Text(height, width - 5, "페이지넘버 : " + (_wnd.Document.CurrentPageIndex + 1).ToString(), WordColor, 10, false));

               

                // The account text is added only when m_sBankAccount is not "". A null value
                // passes this check and prints the label with nothing after it. It sits at 36 on
                // the same line as the page number.
                if (m_sBankAccount != "")
                    _wnd.Document.AddText(_wnd.Text(height + 36, width -5 , "계좌번호 : " + m_sBankAccount, WordColor, 14, false));

                // From here the receiver frame is built with the same rules and captions as the
                // supplier branch, only in blue tones.
                _wnd.Document.AddLine(_wnd.Line(height, width, height + 172.5, width, WordColor, 2)); //상
                _wnd.Document.AddLine(_wnd.Line(height, width + 122, height + 172.5, width + 122, WordColor, 2));//하
                _wnd.Document.AddLine(_wnd.Line(height, width, height, width + 122, WordColor, 2)); //좌
                _wnd.Document.AddLine(_wnd.Line(height + 172.5, width, height + 172.5, width + 122, WordColor, 2));// 우
                // Numbered box in the header strip, identical in position to the supplier copy.
                _wnd.Document.AddLine(_wnd.Line(height + 147, width, height + 147, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 160, width, height + 160, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 147, width + 6.5, height + 172.5, width + 6.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 151.5, width + 6.5, height + 151.5, width + 13, WordColor, 1));                

                _wnd.Document.AddLine(_wnd.Line(height + 155.5, width + 6.5, height + 155.5, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 164, width + 6.5, height + 164, width + 13, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 168, width + 6.5, height + 168, width + 13, WordColor, 1));
                // Header strip boundary at 13.
                _wnd.Document.AddLine(_wnd.Line(height, width + 13, height + 172.5, width + 13, WordColor, 1));
                // Form designation text, same position as on the supplier copy.
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 8.5, "(별지 제11호 서식)", WordColor, 10, false));
                // Title logic matches the supplier branch: style 0 prints a black marker plus a
                // fixed title, and other styles print one merged title.
                if (m_iPaperStyle == 0)
                {
                    if (IsElectronic == "수정 전자")
                        _wnd.Document.AddText(_wnd.Text(height + 12, width + 3, IsElectronic, Colors.Black, 21, true));
                    else
                        _wnd.Document.AddText(_wnd.Text(height + 25, width + 3, IsElectronic, Colors.Black, 21, true));

                    if (IsTax == false)
                        _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "계       산       서", WordColor, 21, true));
                    else
                        _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "세  금  계  산  서", WordColor, 21, true));

                }
                else
                {
                    // Merged title offsets are the same as on the supplier copy: 29, 32 or 36 for
                    // an invoice and 18, 21 or 36 for a tax invoice.
                    if (IsTax == false)
                    {
                        if (IsElectronic == "수정 전자")
                            _wnd.Document.AddText(_wnd.Text(height + 29, width + 3, "수 정 전 자 계  산  서", WordColor, 21, true));
                        else if (IsElectronic == "전자")
                            _wnd.Document.AddText(_wnd.Text(height + 32, width + 3, "전   자   계   산   서", WordColor, 21, true));
                        else
                            _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "계       산       서", WordColor, 21, true));
                    }
                    else
                    {
                        if (IsElectronic == "수정 전자")
                            _wnd.Document.AddText(_wnd.Text(height + 18, width + 3, "수 정 전 자 세 금 계 산 서", WordColor, 21, true));
                        else if (IsElectronic == "전자")
                            _wnd.Document.AddText(_wnd.Text(height + 21, width + 3, "전  자  세  금  계  산  서", WordColor, 21, true));
                        else
                            _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "세  금  계  산  서", WordColor, 21, true));

                    }
                }

                // Printed only for a 24-character approval number, split into three 8-character
                // groups as on the supplier copy.
                if (dtrow["etax_appv_no"].ToString() != "" && dtrow["etax_appv_no"].ToString().Length == 24)
                {
                    string sEmitNumber = dtrow["etax_appv_no"].ToString();
                    //승인번호(20190823-19062623-5E31730D)
                    _wnd.Document.AddText(_wnd.Text(height + 36, width + 9, "승인번호: " + sEmitNumber.Substring(0, 8) + "-" + sEmitNumber.Substring(8, 8) + "-" + sEmitNumber.Substring(16, 8), Colors.Black, 10, false));
                }

                // The opening bracket stays at 83.5 as on the supplier copy.
                _wnd.Document.AddText(_wnd.Text(height + 83.5, width + 3, "(", WordColor, 21, true));
                // Receiver copy label in place of the supplier label.
                _wnd.Document.AddText(_wnd.Text(height + 86, width + 2, "공급받는자", WordColor, 15, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.8, width + 6.5, "보   관   용", WordColor, 15, false));
                // The closing bracket is at 106.5 here, two units further right than the supplier
                // copy's 104.5.
                _wnd.Document.AddText(_wnd.Text(height + 106.5, width + 3, ")", WordColor, 21, true));
                // Captions for the numbered box, same positions as on the supplier copy.
                _wnd.Document.AddText(_wnd.Text(height + 131.5, width + 0.5, "책 번 호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 131.5, width + 7, "일련번호", WordColor, 13.1, false));
                _wnd.Document.AddText(_wnd.Text(height + 156, width + 0.5, "권", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 168.5, width + 0.5, "호", WordColor, 14, false));

                // Same 8.5 row pitch for the party blocks.
                double side = 8.5;

                // Thick rules at 13 and 30 over the supplier block range (5.5 to 84.5).
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 84.5, width + 13, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 30, height + 84.5, width + 30, WordColor, 2));

                // Thin rules at 13, 21.5, 30 and 38.5. The first and third overlap the thick
                // rules.
                for (int i = 0; i < 4; i++)
                    _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13 + side * i, height + 84.5, width + 13 + side * i, WordColor, 1));

                // Receiver block thick rules over 90 to 172.5.
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 172.5, width + 13, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 30, height + 172.5, width + 30, WordColor, 2));

                for (int i = 0; i < 4; i++)
                    _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13 + side * i, height + 172.5, width + 13 + side * i, WordColor, 1));

                // Rule at 46.5 that closes the party blocks.
                _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 172.5, width + 46.5, WordColor, 1));
                // Vertical dividers of both party blocks: caption strip, label column and the two
                // small caption cells in each block.
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 5.5, width + 30, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 84.5, width + 13, height + 84.5, width + 30, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 5.5, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 21, width + 13, height + 21, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 48.5, width + 38.3, height + 48.5, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 53, width + 38.3, height + 53, width + 46.5, WordColor, 1));
                // Name-row caption cell between 59 and 63.5.
                _wnd.Document.AddLine(_wnd.Line(height + 59, width + 21.5, height + 59, width + 30, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 63.5, width + 21.5, height + 63.5, width + 30, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 84.5, width + 13, height + 84.5, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 90, width + 30, WordColor, 2));
                _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 90, width + 46.5, WordColor, 1));
                // Receiver label column ends at 106.
                _wnd.Document.AddLine(_wnd.Line(height + 106, width + 13, height + 106, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 133, width + 38.3, height + 133, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 137.5, width + 38.3, height + 137.5, width + 46.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 144, width + 21.5, height + 144, width + 30, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 148.5, width + 21.5, height + 148.5, width + 30, WordColor, 1));
            
                _wnd.Document.AddLine(_wnd.Line(height + 172.5, width + 13, height + 172.5, width + 46.5, WordColor, 1));

                // Stacked vertical captions and row captions for both party blocks, same
                // coordinates as on the supplier copy.
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 17, "공", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 27, "급", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 1, width + 37, "자", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6, width + 14.5, "등록번호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 21, "상     호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.7, width + 25, "(법인명)", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 29.8, "사 업 장", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.7, width + 33.8, "주    소", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 39.8, "업     태", WordColor, 14, false));
                // Name captions and seal mark for the supplier block.
                _wnd.Document.AddText(_wnd.Text(height + 59.3, width + 21, "성", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 59.3, width + 25, "명", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 79.5, width + 23.5, "(인)", WordColor, 10, false));
                _wnd.Document.AddText(_wnd.Text(height + 49, width + 37.9, "종", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 49, width + 41.9, "목", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 17, "공", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 22, "급", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 27, "받", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 32, "는", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 37, "자", WordColor, 14, false));
                // Receiver row captions, shifted about 85 to the right of the supplier's.
                _wnd.Document.AddText(_wnd.Text(height + 90.7, width + 14.5, "등록번호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91, width + 21, "상     호", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91.4, width + 25, "(법인명)", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91, width + 29.8, "사 업 장", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91.4, width + 33.8, "주    소", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 91, width + 39.8, "업     태", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 144.2, width + 21, "성", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 144.2, width + 25, "명", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 167, width + 23.5, "(인)", WordColor, 10, false));
                _wnd.Document.AddText(_wnd.Text(height + 133.5, width + 37.9, "종", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 133.5, width + 41.9, "목", WordColor, 14, false));

                // The heavy amount box reaches 85.5 or 127.6 depending on IsTax.
                if (IsTax == false)
                {
                    _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 85.5, width + 46.5, WordColor, 2));
                    _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 85.5, width + 64, WordColor, 2));
                }
                else
                {
                    _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 127.6, width + 46.5, WordColor, 2));
                    _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 127.6, width + 64, WordColor, 2));
                }

                // Caption-row and label-row boundaries at 51 and 55.
                _wnd.Document.AddLine(_wnd.Line(height, width + 51, height + 172.5, width + 51, WordColor, 1));

                // The 55 rule stops where the digit cells stop.
                if (IsTax == false)                
                    _wnd.Document.AddLine(_wnd.Line(height, width + 55, height + 85.5, width + 55, WordColor, 1));
                else
                    _wnd.Document.AddLine(_wnd.Line(height, width + 55, height + 127.6, width + 55, WordColor, 1));
                
                // Band edge at 64 and the date, blank-count dividers.
                _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 172.5, width + 64, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 9.5, width + 51, height + 9.5, width + 64, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 18, width + 51, height + 18, width + 64, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 26.5, width + 46.5, height + 26.5, width + 64, WordColor, 1));
                // End of the blank-count cell. Digit cells follow from 39.
                _wnd.Document.AddLine(_wnd.Line(height + 39, width + 51, height + 39, width + 64, WordColor, 1));

                // Same 4.2 digit pitch: rules at 43.5 + i × 4.2.
                double line = 4.2;
                if (IsTax == false)
                {
                    // Eleven rules, 43.5 to 85.5, for the supply-value digits only.
                    for (int i = 0; i < 11; i++)
                    {
                        if (i == 10)
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 46.5, height + 43.5 + i * line, width + 64, WordColor, 1));
                        else
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 51, height + 43.5 + i * line, width + 64, WordColor, 1));
                    }
                    _wnd.Document.AddLine(_wnd.Line(height + 85.5, width + 46.5, height + 85.5, width + 64, WordColor, 2));
                }
                else
                {
                    // Twenty-one rules, 43.5 to 127.5. Indices 10 and 20 also cross the caption
                    // row.
                    for (int i = 0; i < 21; i++)
                    {
                        if (i == 10 || i == 20)
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 46.5, height + 43.5 + i * line, width + 64, WordColor, 1));
                        else
                            _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 51, height + 43.5 + i * line, width + 64, WordColor, 1));
                    }
                    // Thick end of the tax invoice amount box at 127.6.
                    _wnd.Document.AddLine(_wnd.Line(height + 127.6, width + 46.5, height + 127.6, width + 64, WordColor, 2));
                }

                // Date captions in the amount band.
                _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 46.2, "작     성", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 2.8, width + 50.4, "년", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 11.7, width + 50.4, "월", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 20, width + 50.4, "일", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 40, width + 46.2, "공     급     가     액", WordColor, 14, false));
                // Blank-count caption.
                _wnd.Document.AddText(_wnd.Text(height + 27.5, width + 50.4, "공란수", WordColor, 14, false));
                // Eleven supply-value place labels from 39.4 to 81.4.
                _wnd.Document.AddText(_wnd.Text(height + 39.4, width + 50.4, "백", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 43.8, width + 50.4, "십", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 48, width + 50.4, "억", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 52.2, width + 50.4, "천", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 56.4, width + 50.4, "백", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 60.6, width + 50.4, "십", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 65, width + 50.4, "만", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 69.2, width + 50.4, "천", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 73.3, width + 50.4, "백", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 77.4, width + 50.4, "십", WordColor, 14, false));
                _wnd.Document.AddText(_wnd.Text(height + 81.4, width + 50.4, "일", WordColor, 14, false));

                // Remarks caption only for an invoice; tax digit labels plus tax and remarks
                // captions for a tax invoice.
                if (IsTax == false)
                    _wnd.Document.AddText(_wnd.Text(height + 110, width + 46.2, "비                        고", WordColor, 14, false));
                else
                {
                    // Tax place labels from 85.8 to 123.3.
                    _wnd.Document.AddText(_wnd.Text(height + 85.8, width + 50.4, "십", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 90, width + 50.4, "억", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 94.2, width + 50.4, "천", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 98.5, width + 50.4, "백", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 102.5, width + 50.4, "십", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 106.8, width + 50.4, "만", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 111, width + 50.4, "천", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 115.2, width + 50.4, "백", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 119.3, width + 50.4, "십", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 123.3, width + 50.4, "일", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 96.5, width + 46.2, "세          액", WordColor, 14, false));
                    _wnd.Document.AddText(_wnd.Text(height + 140, width + 46.2, "비          고", WordColor, 14, false));
                }

                // Item table rows at 68 to 110.5 in 8.5 steps.
                _wnd.Document.AddLine(_wnd.Line(height, width + 68, height + 172.5, width + 68, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 76.5, height + 172.5, width + 76.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 85, height + 172.5, width + 85, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 93.5, height + 172.5, width + 93.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 102, height + 172.5, width + 102, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height, width + 110.5, height + 172.5, width + 110.5, WordColor, 1));
                // Totals band split, stopping at 133.5.
                _wnd.Document.AddLine(_wnd.Line(height, width + 114.5, height + 133.5, width + 114.5, WordColor, 1));
                // Item column dividers at 10.9, 63.5, 72, 89.7, 115 and 143.
                _wnd.Document.AddLine(_wnd.Line(height + 10.9, width + 64, height + 10.9, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 63.5, width + 64, height + 63.5, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 72, width + 64, height + 72, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 89.7, width + 64, height + 89.7, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 115, width + 64, height + 115, width + 110.5, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 143, width + 64, height + 143, width + 110.5, WordColor, 1));
                // Totals columns every 26.5 up to 133.5.
                _wnd.Document.AddLine(_wnd.Line(height + 26.5, width + 110.5, height + 26.5, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 53, width + 110.5, height + 53, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 79.5, width + 110.5, height + 79.5, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 106, width + 110.5, height + 106, width + 122, WordColor, 1));
                _wnd.Document.AddLine(_wnd.Line(height + 133.5, width + 110.5, height + 133.5, width + 122, WordColor, 1));

                // Item column captions in the header row.
                _wnd.Document.AddText(_wnd.Text(height + 2, width + 63.7, "월일", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 23.6, width + 63.7, "품   목   /   규   격", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 64.4, width + 63.7, "단위", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 76.2, width + 63.7, "수  량", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 96, width + 63.7, "단     가", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 120.3, width + 63.7, "공 급 가 액", WordColor, 13, false));

                // The last column's caption depends on IsTax.
                if (IsTax == false)
                    _wnd.Document.AddText(_wnd.Text(height + 150.3, width + 63.7, "비       고", WordColor, 13, false));
                else
                    _wnd.Document.AddText(_wnd.Text(height + 150.3, width + 63.7, "세       액", WordColor, 13, false));

                // Totals captions.
                _wnd.Document.AddText(_wnd.Text(height + 4.5, width + 110.1, "합 계 금 액", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 32.3, width + 110.1, "현       금", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 58.8, width + 110.1, "수       표", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 85.2, width + 110.1, "어       음", WordColor, 13, false));
                _wnd.Document.AddText(_wnd.Text(height + 109.1, width + 110.1, "외 상 미 수 금", WordColor, 13, false));
                // Closing phrase after the totals columns.
                _wnd.Document.AddText(_wnd.Text(height + 136, width + 113.5, "이 금액을           함.", WordColor, 14, false));

                // Footer strings at the bottom rule when b_BottomMjView is false.
                if (!b_BottomMjView)
                {
                    _wnd.Document.AddText(_wnd.Text(height + 2, width + 122, "예시소프트 http://vendor.example", WordColor, 14));
                    _wnd.Document.AddText(_wnd.Text(height + 107.8, width + 122, "차포스Pro 문의:1500-0000 vendor.example", WordColor, 11));
                }
            }
            else
            {
                // Both-copies branch: the page number is added once, in the first copy's red or
                // pink tone, above the first frame.
                _wnd.Document.AddText(_wnd.Text(height, width - 5,"페이지넘버 : "+ (_wnd.Document.CurrentPageIndex + 1).ToString(),WordColor, 10,false ));
                
                // Each pass adds a line at coordinates that do not use i, so every pass places a
                // line on the same spot. Example: a canvas width of 794 gives passes at 100
                // through 700, seven lines in all. A width of 100 or less adds none.
                for (double i = 100; i < _wnd.pageCanvas.Width; i+=100)
                {
                    // A raw WPF Line is used here instead of _wnd.Line, so the dash pattern can be
                    // set on it directly.
                    System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();

                    // The line runs horizontally from 0 to height + 185, past the frame's right
                    // edge at height + 172.5, across the full form width.
                    line.X1 = PrintPreviewWindow.Mm2Pixel(0);
                    // Vertical position width + 140: 18 below the first frame's bottom rule (width
                    // + 122) and 8 above the second frame's top (width + 148).
                    line.Y1 = PrintPreviewWindow.Mm2Pixel(width + 140);
                    // Unlike the vertical position, this end depends on the left margin through
                    // height.
                    line.X2 = PrintPreviewWindow.Mm2Pixel(height + 185);
                    line.Y2 = PrintPreviewWindow.Mm2Pixel(width + 140);

                    // Drawn in black whatever the paper style, so the cut line never takes the
                    // copy colour.
                    line.Stroke = Brushes.Black;
                    // Dash 4 and gap 3 are measured in multiples of the stroke thickness, which is
                    // left at its default.
                    line.StrokeDashArray = DoubleCollection.Parse("4, 3");

                    // Added to the same document as the frame rules, before the two copies are
                    // drawn.
                    _wnd.Document.AddLine(line);
                }


                    // Two passes draw the two copies. The first keeps the base point and the red
                    // or pink ink. The second mutates width and WordColor, and nothing later
                    // restores them.
                    for (int up = 0; up < 2; ++up)
                    {
                        // Entered only on the second pass, so the first copy uses exactly the same
                        // coordinates as the supplier-only branch.
                        if (up == 1)
                        {
                            // Moves every later element down 148. With zero margins the second
                            // frame's top rule goes from 8 to 156.
                            width += LineDown;

                            // Second copy ink: blue for paper style 1, light blue otherwise, as in
                            // the receiver-only branch.
                            if (m_iPaperStyle == 1)
                                WordColor = Colors.Blue;
                            else
                                WordColor = Colors.LightBlue;
                        }

                      
                        // The account text is added only on the second pass and only when
                        // non-empty. With zero margins it lands at vertical 151, between the cut
                        // line at 148 and the frame at 156, where the first copy has no page
                        // number.
                        if (up == 1 && m_sBankAccount != "")                        
                        _wnd.Document.AddText(_wnd.Text(height, width - 5, "계좌번호 : " + m_sBankAccount, WordColor, 14, false));

                        // Frame outline for the current pass, at the width value set for that
                        // pass.
                        _wnd.Document.AddLine(_wnd.Line(height, width, height + 172.5, width, WordColor, 2)); //상
                        _wnd.Document.AddLine(_wnd.Line(height, width + 122, height + 172.5, width + 122, WordColor, 2));//하
                        _wnd.Document.AddLine(_wnd.Line(height, width, height, width + 122, WordColor, 2)); //좌
                        _wnd.Document.AddLine(_wnd.Line(height + 172.5, width, height + 172.5, width + 122, WordColor, 2));// 우
                        _wnd.Document.AddLine(_wnd.Line(height + 147, width, height + 147, width + 13, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 160, width, height + 160, width + 13, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 147, width + 6.5, height + 172.5, width + 6.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 151.5, width + 6.5, height + 151.5, width + 13, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 155.5, width + 6.5, height + 155.5, width + 13, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 164, width + 6.5, height + 164, width + 13, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 168, width + 6.5, height + 168, width + 13, WordColor, 1));
                        // Header strip boundary at 13 below this copy's top.
                        _wnd.Document.AddLine(_wnd.Line(height, width + 13, height + 172.5, width + 13, WordColor, 1));                       
                        // Form designation for the current copy.
                        _wnd.Document.AddText(_wnd.Text(height + 1, width + 8.5, "(별지 제11호 서식)", WordColor, 10, false));
                        // Same title rules as the single-copy branches, applied independently to
                        // each pass.
                        if (m_iPaperStyle == 0)
                        {
                            if (IsElectronic == "수정 전자")
                                _wnd.Document.AddText(_wnd.Text(height + 12, width + 3, IsElectronic, Colors.Black, 21, true));
                            else
                                _wnd.Document.AddText(_wnd.Text(height + 25, width + 3, IsElectronic, Colors.Black, 21, true));

                            if (IsTax == false)
                                _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "계       산       서", WordColor, 21, true));
                            else
                                _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "세  금  계  산  서", WordColor, 21, true));

                        }
                        else
                        {
                            // Merged title selection by IsTax and IsElectronic, with the same
                            // start offsets.
                            if (IsTax == false)
                            {
                                if (IsElectronic == "수정 전자")
                                    _wnd.Document.AddText(_wnd.Text(height + 29, width + 3, "수 정 전 자 계  산  서", WordColor, 21, true));
                                else if (IsElectronic == "전자")
                                    _wnd.Document.AddText(_wnd.Text(height + 32, width + 3, "전   자   계   산   서", WordColor, 21, true));
                                else
                                    _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "계       산       서", WordColor, 21, true));
                            }
                            else
                            {
                                if (IsElectronic == "수정 전자")
                                    _wnd.Document.AddText(_wnd.Text(height + 18, width + 3, "수 정 전 자 세 금 계 산 서", WordColor, 21, true));
                                else if (IsElectronic == "전자")
                                    _wnd.Document.AddText(_wnd.Text(height + 21, width + 3, "전  자  세  금  계  산  서", WordColor, 21, true));
                                else
                                    _wnd.Document.AddText(_wnd.Text(height + 36, width + 3, "세  금  계  산  서", WordColor, 21, true));
                            }
                        }

                        // The approval number appears on both copies when it is exactly 24
                        // characters long.
                        if (dtrow["etax_appv_no"].ToString() != "" && dtrow["etax_appv_no"].ToString().Length == 24)
                        {
                            string sEmitNumber = dtrow["etax_appv_no"].ToString();
                            //승인번호(20190823-19062623-5E31730D)
                            _wnd.Document.AddText(_wnd.Text(height + 36, width + 9, "승인번호: " + sEmitNumber.Substring(0, 8) + "-" + sEmitNumber.Substring(8, 8) + "-" + sEmitNumber.Substring(16, 8), Colors.Black, 10, false));
                        }


                    // The opening bracket is shared by both passes. Only the label and the closing
                    // bracket depend on which copy is being drawn.
                    _wnd.Document.AddText(_wnd.Text(height + 83.5, width + 3, "(", WordColor, 21, true));

                        // The first pass labels the supplier copy with its closing bracket at
                        // 104.5. The second pass uses the receiver label with the bracket at
                        // 106.5.
                        if (up == 0)
                        {
                            _wnd.Document.AddText(_wnd.Text(height + 86, width + 2, "공  급  자", WordColor, 15, false));
                            _wnd.Document.AddText(_wnd.Text(height + 86, width + 6.5, "보  관  용", WordColor, 15, false));
                            _wnd.Document.AddText(_wnd.Text(height + 104.5, width + 3, ")", WordColor, 21, true));
                        }
                        else
                        {
                            // Receiver label for the second pass.
                            _wnd.Document.AddText(_wnd.Text(height + 86, width + 2, "공급받는자", WordColor, 15, false));
                            _wnd.Document.AddText(_wnd.Text(height + 85.8, width + 6.5, "보   관   용", WordColor, 15, false));
                            // Closing bracket two units right of the supplier copy's position.
                            _wnd.Document.AddText(_wnd.Text(height + 106.5, width + 3, ")", WordColor, 21, true));
                        }

                        // Numbered box captions for the current copy.
                        _wnd.Document.AddText(_wnd.Text(height + 131.5, width + 0.5, "책 번 호", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 131.5, width + 7, "일련번호", WordColor, 13.1, false));
                        _wnd.Document.AddText(_wnd.Text(height + 156, width + 0.5, "권", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 168.5, width + 0.5, "호", WordColor, 14, false));

                        // Row pitch for the party blocks in this pass.
                        double side = 8.5;

                        _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 84.5, width + 13, WordColor, 2));
                        _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 30, height + 84.5, width + 30, WordColor, 2));

                        // Row rules at 13, 21.5, 30 and 38.5 for the supplier block.
                        for (int i = 0; i < 4; i++)
                            _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13 + side * i, height + 84.5, width + 13 + side * i, WordColor, 1));

                        _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 172.5, width + 13, WordColor, 2));
                        _wnd.Document.AddLine(_wnd.Line(height + 90, width + 30, height + 172.5, width + 30, WordColor, 2));

                        // Same row rules over the receiver block range.
                        for (int i = 0; i < 4; i++)
                            _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13 + side * i, height + 172.5, width + 13 + side * i, WordColor, 1));

                        // Party blocks end at 46.5.
                        _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 172.5, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 5.5, width + 30, WordColor, 2));
                        _wnd.Document.AddLine(_wnd.Line(height + 84.5, width + 13, height + 84.5, width + 30, WordColor, 2));
                        // Dividers of the party blocks: 5.5 caption strip, 21 label column, 84.5
                        // block end.
                        _wnd.Document.AddLine(_wnd.Line(height + 5.5, width + 13, height + 5.5, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 21, width + 13, height + 21, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 48.5, width + 38.3, height + 48.5, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 53, width + 38.3, height + 53, width + 46.5, WordColor, 1));
                        // Name-row caption cell bounds.
                        _wnd.Document.AddLine(_wnd.Line(height + 59, width + 21.5, height + 59, width + 30, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 63.5, width + 21.5, height + 63.5, width + 30, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 84.5, width + 13, height + 84.5, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 90, width + 30, WordColor, 2));
                        _wnd.Document.AddLine(_wnd.Line(height + 90, width + 13, height + 90, width + 46.5, WordColor, 1));
                        // Receiver block dividers at about +85.
                        _wnd.Document.AddLine(_wnd.Line(height + 106, width + 13, height + 106, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 133, width + 38.3, height + 133, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 137.5, width + 38.3, height + 137.5, width + 46.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 144, width + 21.5, height + 144, width + 30, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 148.5, width + 21.5, height + 148.5, width + 30, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 172.5, width + 13, height + 172.5, width + 46.5, WordColor, 1));
                        // Party block captions for the current copy.
                        _wnd.Document.AddText(_wnd.Text(height + 1, width + 17, "공", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 1, width + 27, "급", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 1, width + 37, "자", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 6, width + 14.5, "등록번호", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 21, "상     호", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 6.7, width + 25, "(법인명)", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 29.8, "사 업 장", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 6.7, width + 33.8, "주    소", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 39.8, "업     태", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 59.3, width + 21, "성", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 59.3, width + 25, "명", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 79.5, width + 23.5, "(인)", WordColor, 10, false));
                        _wnd.Document.AddText(_wnd.Text(height + 49, width + 37.9, "종", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 49, width + 41.9, "목", WordColor, 14, false));
                        // Receiver stacked caption in the 84.5 to 90 strip.
                        _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 17, "공", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 22, "급", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 27, "받", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 32, "는", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 85.5, width + 37, "자", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 90.7, width + 14.5, "등록번호", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 91, width + 21, "상     호", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 91.4, width + 25, "(법인명)", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 91, width + 29.8, "사 업 장", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 91.4, width + 33.8, "주    소", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 91, width + 39.8, "업     태", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 144.2, width + 21, "성", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 144.2, width + 25, "명", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 167, width + 23.5, "(인)", WordColor, 10, false));
                        _wnd.Document.AddText(_wnd.Text(height + 133.5, width + 37.9, "종", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 133.5, width + 41.9, "목", WordColor, 14, false));

                        // Amount box length chosen by IsTax: 85.5 or 127.6.
                        if (IsTax == false)
                        {
                            _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 85.5, width + 46.5, WordColor, 2));
                            _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 85.5, width + 64, WordColor, 2));
                        }
                        else
                        {
                            _wnd.Document.AddLine(_wnd.Line(height, width + 46.5, height + 127.6, width + 46.5, WordColor, 2));
                            _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 127.6, width + 64, WordColor, 2));
                        }

                        // Caption-row divider at 51.
                        _wnd.Document.AddLine(_wnd.Line(height, width + 51, height + 172.5, width + 51, WordColor, 1));

                        // The label-row divider at 55 follows the digit range.
                        if (IsTax == false)
                            _wnd.Document.AddLine(_wnd.Line(height, width + 55, height + 85.5, width + 55, WordColor, 1));
                        else
                            _wnd.Document.AddLine(_wnd.Line(height, width + 55, height + 127.6, width + 55, WordColor, 1));

                        _wnd.Document.AddLine(_wnd.Line(height, width + 64, height + 172.5, width + 64, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 9.5, width + 51, height + 9.5, width + 64, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 18, width + 51, height + 18, width + 64, WordColor, 1));
                        // Starts at 46.5, splitting the caption row between date and amount.
                        _wnd.Document.AddLine(_wnd.Line(height + 26.5, width + 46.5, height + 26.5, width + 64, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 39, width + 51, height + 39, width + 64, WordColor, 1));

                        // Digit pitch 4.2, as in the other branches.
                        double line = 4.2;
                        if (IsTax == false)
                        {
                            // Invoice: 11 digit rules ending at 85.5, the last one through the
                            // caption row.
                            for (int i = 0; i < 11; i++)
                            {
                                if (i == 10)
                                    _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 46.5, height + 43.5 + i * line, width + 64, WordColor, 1));
                                else
                                    _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 51, height + 43.5 + i * line, width + 64, WordColor, 1));
                            }
                            _wnd.Document.AddLine(_wnd.Line(height + 85.5, width + 46.5, height + 85.5, width + 64, WordColor, 2));
                        }
                        else
                        {
                            // Tax invoice: 21 rules ending at 127.5. Indices 10 and 20 cross the
                            // caption row.
                            for (int i = 0; i < 21; i++)
                            {
                                if (i == 10 || i == 20)
                                    _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 46.5, height + 43.5 + i * line, width + 64, WordColor, 1));
                                else
                                    _wnd.Document.AddLine(_wnd.Line(height + 43.5 + i * line, width + 51, height + 43.5 + i * line, width + 64, WordColor, 1));
                            }
                            // Heavy end of the tax invoice amount box.
                            _wnd.Document.AddLine(_wnd.Line(height + 127.6, width + 46.5, height + 127.6, width + 64, WordColor, 2));
                        }

                        // Date captions for the current copy.
                        _wnd.Document.AddText(_wnd.Text(height + 6.3, width + 46.2, "작     성", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 2.8, width + 50.4, "년", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 11.7, width + 50.4, "월", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 20, width + 50.4, "일", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 40, width + 46.2, "공     급     가     액", WordColor, 14, false));
                        // Blank-count caption.
                        _wnd.Document.AddText(_wnd.Text(height + 27.5, width + 50.4, "공란수", WordColor, 14, false));
                        // Supply-value place labels, 39.4 to 81.4.
                        _wnd.Document.AddText(_wnd.Text(height + 39.4, width + 50.4, "백", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 43.8, width + 50.4, "십", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 48, width + 50.4, "억", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 52.2, width + 50.4, "천", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 56.4, width + 50.4, "백", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 60.6, width + 50.4, "십", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 65, width + 50.4, "만", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 69.2, width + 50.4, "천", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 73.3, width + 50.4, "백", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 77.4, width + 50.4, "십", WordColor, 14, false));
                        _wnd.Document.AddText(_wnd.Text(height + 81.4, width + 50.4, "일", WordColor, 14, false));

                        // Remarks-only ending for an invoice; tax digits and captions for a tax
                        // invoice.
                        if (IsTax == false)
                            _wnd.Document.AddText(_wnd.Text(height + 110, width + 46.2, "비                        고", WordColor, 14, false));
                        else
                        {
                            // Tax place labels from 85.8 to 123.3.
                            _wnd.Document.AddText(_wnd.Text(height + 85.8, width + 50.4, "십", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 90, width + 50.4, "억", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 94.2, width + 50.4, "천", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 98.5, width + 50.4, "백", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 102.5, width + 50.4, "십", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 106.8, width + 50.4, "만", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 111, width + 50.4, "천", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 115.2, width + 50.4, "백", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 119.3, width + 50.4, "십", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 123.3, width + 50.4, "일", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 96.5, width + 46.2, "세          액", WordColor, 14, false));
                            _wnd.Document.AddText(_wnd.Text(height + 140, width + 46.2, "비          고", WordColor, 14, false));
                        }

                        // Item table rows for the current copy.
                        _wnd.Document.AddLine(_wnd.Line(height, width + 68, height + 172.5, width + 68, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height, width + 76.5, height + 172.5, width + 76.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height, width + 85, height + 172.5, width + 85, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height, width + 93.5, height + 172.5, width + 93.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height, width + 102, height + 172.5, width + 102, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height, width + 110.5, height + 172.5, width + 110.5, WordColor, 1));
                        // Totals band split up to 133.5.
                        _wnd.Document.AddLine(_wnd.Line(height, width + 114.5, height + 133.5, width + 114.5, WordColor, 1));
                        // Item column dividers.
                        _wnd.Document.AddLine(_wnd.Line(height + 10.9, width + 64, height + 10.9, width + 110.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 63.5, width + 64, height + 63.5, width + 110.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 72, width + 64, height + 72, width + 110.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 89.7, width + 64, height + 89.7, width + 110.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 115, width + 64, height + 115, width + 110.5, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 143, width + 64, height + 143, width + 110.5, WordColor, 1));
                        // Totals columns every 26.5.
                        _wnd.Document.AddLine(_wnd.Line(height + 26.5, width + 110.5, height + 26.5, width + 122, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 53, width + 110.5, height + 53, width + 122, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 79.5, width + 110.5, height + 79.5, width + 122, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 106, width + 110.5, height + 106, width + 122, WordColor, 1));
                        _wnd.Document.AddLine(_wnd.Line(height + 133.5, width + 110.5, height + 133.5, width + 122, WordColor, 1));

                        // Item column captions.
                        _wnd.Document.AddText(_wnd.Text(height + 2, width + 63.7, "월일", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 23.6, width + 63.7, "품   목   /   규   격", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 64.4, width + 63.7, "단위", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 76.2, width + 63.7, "수  량", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 96, width + 63.7, "단     가", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 120.3, width + 63.7, "공 급 가 액", WordColor, 13, false));

                        // The last item column caption depends on IsTax.
                        if (IsTax == false)
                            _wnd.Document.AddText(_wnd.Text(height + 150.3, width + 63.7, "비       고", WordColor, 13, false));
                        else
                            _wnd.Document.AddText(_wnd.Text(height + 150.3, width + 63.7, "세       액", WordColor, 13, false));

                        // Totals captions for the current copy.
                        _wnd.Document.AddText(_wnd.Text(height + 4.5, width + 110.1, "합 계 금 액", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 32.3, width + 110.1, "현       금", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 58.8, width + 110.1, "수       표", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 85.2, width + 110.1, "어       음", WordColor, 13, false));
                        _wnd.Document.AddText(_wnd.Text(height + 109.1, width + 110.1, "외 상 미 수 금", WordColor, 13, false));
                        // Closing phrase for the current copy.
                        _wnd.Document.AddText(_wnd.Text(height + 136, width + 113.5, "이 금액을           함.", WordColor, 14, false));

                        // Checked on each pass, so when b_BottomMjView is false the footer strings
                        // appear under both copies.
                        if (!b_BottomMjView)
                        {
                            // On the second pass these land at width + 122 after the 148 shift,
                            // i.e. on the second frame's bottom rule.
                            _wnd.Document.AddText(_wnd.Text(height + 2, width + 122, "예시소프트 http://vendor.example", WordColor, 14));
                            _wnd.Document.AddText(_wnd.Text(height + 107.8, width + 122, "차포스Pro 문의:1500-0000 vendor.example", WordColor, 11));
                        }
                    }
                }
            }
        }
	}
