/*
 * Draws the blank pre-printed frame of an invoice or tax invoice onto a print preview page. The
 * frame is ruled lines, fixed headings and field labels; the invoice data itself is not written
 * here. Print_Background reads only the first row of m_dtTable: etax_appv_no and cng_reason choose
 * the title wording, and tax_type decides whether the tax-amount columns appear. Colours come from
 * m_iPaperStyle, m_dLeftMargin and m_dUpMargin shift every position, and m_sBankAccount and
 * b_BottomMjView add optional text. The same form is drawn twice per page, the supplier's copy on
 * top and the recipient's copy 148 lower, each added as shapes to _wnd.Document.
 */
using ZalneVia;
using ZalneVia.DB;
using MjWpfControls;
using MjWpfForms;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Fenvonix
{
    /// <summary>
    /// ETaxV3ManageUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        /// <summary>
        /// Only adds lines and text to _wnd.Document for the fixed parts of the form. m_dtTable
        /// must hold at least one row, because Rows[0] is read with no check.
        /// </summary>
        private void Print_Background(PrintPreviewWindow _wnd)
        {
            // sAppvText selects the title prefix. It is "수정 전자" (amended electronic) when the row
            // has both an approval number and an amendment reason, and "전자" (electronic) when it
            // has only an approval number. It stays empty when etax_appv_no is empty. The exact
            // strings are compared again further down, so changing them here means changing those
            // comparisons too.
            string sAppvText = string.Empty;
            // ToString on a DBNull column yields an empty string, so a null approval number or
            // reason counts as not set.
            System.Data.DataRow r = m_dtTable.Rows[0];
            if (r["etax_appv_no"].ToString() != "")
            {
                // An amendment reason without an approval number is ignored, because this check is
                // only reached when etax_appv_no is non-empty.
                if (r["cng_reason"].ToString() != "")
                {
                    sAppvText = "수정 전자";
                }
                else
                {
                    sAppvText = "전자";
                }
            }
            else
            {
                sAppvText = "";
            }

            // tax_type 0 gives the plain invoice layout: title "계산서" and no tax columns. Any other
            // integer gives the tax invoice layout with a tax amount block. int.Parse throws if
            // the column is empty or not an integer string.
            bool bSawon = false;
            if (int.Parse(r["tax_type"].ToString()) == 0)
                bSawon = false;
            else
                bSawon = true;

            // Paper style 1 uses saturated red for the supplier's copy and blue for the
            // recipient's copy; any other value uses light pink and light blue. The colour is
            // switched once, at the start of the second copy.
            Color colorText;
            if (m_iPaperStyle == 1)
                colorText = Colors.Red;
            else
                colorText = Colors.LightPink;

            // fStartLeft and fCommonTop1 are the origin of the current copy. Every later
            // coordinate is an offset from them, so moving the whole form only needs these values
            // or the margin fields.
            double fStartLeft = 25;
            double fCommonTop1 = 8;
            // Vertical distance between the tops of the two copies. Each copy's outer box is 122
            // high, which leaves 26 between the bottom of the first copy and the top of the
            // second.
            const double fTopWidth = 148;

            // With both margins at zero, the first copy's top-left corner is at (25, 8). A left
            // margin of 3 moves it to (28, 8) and shifts both copies equally, since they share
            // fStartLeft.
            fStartLeft += m_dLeftMargin;
            fCommonTop1 += m_dUpMargin;
            // Dashed cut line between the copies at fCommonTop1 + 140, which is 18 below the first
            // copy's bottom (122) and 8 above the second copy's top (148). It is computed before
            // the loop advances fCommonTop1, so it follows the first copy. Unlike the rest of the
            // form, it builds a WPF Line directly and converts with Mm2Pixel itself.
            for (double x = 100; x < _wnd.pageCanvas.Width; x += 100)
            {
                Line line = new Line();
                // Starts at horizontal 0 rather than at fStartLeft, so the left margin moves only
                // the line's end (fStartLeft + 185), not its start.
                line.X1 = PrintPreviewWindow.Mm2Pixel(0);
                line.Y1 = PrintPreviewWindow.Mm2Pixel(fCommonTop1 + 140);
                line.X2 = PrintPreviewWindow.Mm2Pixel(fStartLeft + 185);
                line.Y2 = PrintPreviewWindow.Mm2Pixel(fCommonTop1 + 140);
                line.Stroke = System.Windows.Media.Brushes.Black;
                line.StrokeDashArray = DoubleCollection.Parse("4, 3"); //점선 그리기
                _wnd.Document.AddLine(line);

            }
            // The page number sits 5 above the first copy's box. CurrentPageIndex is zero-based,
            // hence the + 1, so the first page shows 1.
            _wnd.Document.AddText(_wnd.Text(fStartLeft, fCommonTop1 - 5, "페이지넘버 : " + (_wnd.Document.CurrentPageIndex + 1).ToString(), colorText, 10));

            // Everything inside this loop is positioned relative to fCommonTop1, so the second
            // pass repeats the identical frame 148 lower in the second colour.
            for (int i = 0; i < 2; i++) //공급자 보관용, 공급받는자 보관용
            {
                // This must run before any drawing in the second pass. Otherwise that pass would
                // draw over the first copy, or in the first copy's colour.
                if (i == 1)
                {
                    fCommonTop1 += fTopWidth;
                    if (m_iPaperStyle == 1)
                        colorText = Colors.Blue;
                    else
                        colorText = Colors.LightBlue;
                }
                // The bank account line appears only above the recipient's copy, and only when
                // m_sBankAccount is non-empty. It uses the same spot, 5 above the box, that the
                // page number uses for the first copy.
                if (i == 1 && m_sBankAccount != "")
                {
                    _wnd.Document.AddText(_wnd.Text(fStartLeft, fCommonTop1 - 5, "계좌번호 : " + m_sBankAccount, colorText, 10));
                }
                //테두리
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1, fStartLeft + 172.5, fCommonTop1, colorText, 2));
                // The outer frame of each copy is 172.5 wide and 122 high, drawn at thickness 2.
                // The top edge is the line just above this one.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 122, fStartLeft + 172.5, fCommonTop1 + 122, colorText, 2));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1, fStartLeft, fCommonTop1 + 122, colorText, 2));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 172.5, fCommonTop1, fStartLeft + 172.5, fCommonTop1 + 122, colorText, 2));

            //승인번호
            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 147, fCommonTop1, fStartLeft + 147, fCommonTop1 + 13, colorText, 1)); //세로선
            // Approval-number box in the top-right corner. Its columns are at 147, 160 and the
            // right edge, it is 13 high, and a horizontal line at 6.5 splits it in two. The upper
            // half holds the "책 번 호", "권" and "호" labels; the lower half, labelled "일련번호", is cut
            // into narrower cells.
            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 160, fCommonTop1, fStartLeft + 160, fCommonTop1 + 13, colorText, 1));

            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 147, fCommonTop1 + 6.5, fStartLeft + 172.5, fCommonTop1 + 6.5, colorText, 1)); //가로선
            // Lower-half cells run 147–151.5–155.5–160–164–168–172.5, giving six cells of 4 to 4.5
            // wide.
            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 151.5, fCommonTop1 + 6.5, fStartLeft + 151.5, fCommonTop1 + 13, colorText, 1));
            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 155.5, fCommonTop1 + 6.5, fStartLeft + 155.5, fCommonTop1 + 13, colorText, 1));
            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 164, fCommonTop1 + 6.5, fStartLeft + 164, fCommonTop1 + 13, colorText, 1));
            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 168, fCommonTop1 + 6.5, fStartLeft + 168, fCommonTop1 + 13, colorText, 1));

            // Bottom of the title band. Everything above 13 is title and approval box; the two
            // party blocks start at this line.
            _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 13, fStartLeft + 172.5, fCommonTop1 + 13, colorText, 1)); //제일 윗쪽

            // The form number label sits at the lower left of the title band, below the title text
            // drawn at 3.
            _wnd.Document.AddText(_wnd.Text(fStartLeft + 1, fCommonTop1 + 8.5, "(별지 제11호 서식)", colorText, 10));
            // Paper style 0 draws the electronic prefix separately in black, then the base title
            // in colour at 36. In this style the prefix is added even when sAppvText is empty. Any
            // other style draws one combined coloured title instead.
            if (m_iPaperStyle == 0) //정양식일때
            {
                // The longer amended prefix starts at 12 instead of 25, so it ends before the
                // title that starts at 36.
                if (sAppvText == "수정 전자")
                {
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 12, fCommonTop1 + 3, sAppvText, Colors.Black, 21, true));
                }
                else
                {
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 25, fCommonTop1 + 3, sAppvText, Colors.Black, 21, true));
                }
                if (!bSawon)
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 36, fCommonTop1 + 3, "계       산       서", colorText, 21, true));
                else
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 36, fCommonTop1 + 3, "세  금  계  산  서", colorText, 21, true));
            }
            else //간이양식일때
            {
                // Combined-title x offsets shrink as the string grows. Plain invoice uses 36,
                // electronic 32 and amended 29. Tax invoice uses 36, electronic 21 and amended 18.
                if (!bSawon)
                {
                    if (sAppvText == "수정 전자")
                    {
                        _wnd.Document.AddText(_wnd.Text(fStartLeft + 29, fCommonTop1 + 3, "수 정 전 자 계  산  서", colorText, 21, true));
                    }
                    else if (sAppvText == "전자")
                    {
                        _wnd.Document.AddText(_wnd.Text(fStartLeft + 32, fCommonTop1 + 3, "전   자   계   산   서", colorText, 21, true));
                    }
                    else
                    {
                        _wnd.Document.AddText(_wnd.Text(fStartLeft + 36, fCommonTop1 + 3, "계       산       서", colorText, 21, true));
                    }
                }
                else
                {
                    if (sAppvText == "수정 전자")
                    {
                        _wnd.Document.AddText(_wnd.Text(fStartLeft + 18, fCommonTop1 + 3, "수 정 전 자 세 금 계 산 서", colorText, 21, true));
                    }
                    else if (sAppvText == "전자")
                    {
                        _wnd.Document.AddText(_wnd.Text(fStartLeft + 21, fCommonTop1 + 3, "전  자  세  금  계  산  서", colorText, 21, true));
                    }
                    else
                    {
                        _wnd.Document.AddText(_wnd.Text(fStartLeft + 36, fCommonTop1 + 3, "세  금  계  산  서", colorText, 21, true));
                    }
                }
            }
            // Copy label in parentheses to the right of the title. "(" is at 83.5 and the label
            // text at 86, split over two lines at 2 and 6.5 down. ")" is at 104.5 for the
            // supplier's copy and at 106.5 for the recipient's copy, whose wider "공급받는자" needs the
            // extra 2.
            _wnd.Document.AddText(_wnd.Text(fStartLeft + 83.5, fCommonTop1 + 3, "(", colorText, 21, true));
            if (i == 0)
            {
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 86, fCommonTop1 + 2, "공  급  자", colorText, 15, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 86, fCommonTop1 + 6.5, "보  관  용", colorText, 15, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 104.5, fCommonTop1 + 3, ")", colorText, 21, true));
            }
            else
            {
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 86, fCommonTop1 + 2, "공급받는자", colorText, 15, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.8, fCommonTop1 + 6.5, "보   관   용", colorText, 15, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 106.5, fCommonTop1 + 3, ")", colorText, 21, true));
            }

            // The book-number and serial-number labels start at 131.5, just left of the box's 147
            // column. The unit words "권" and "호" go inside the upper cells.
            _wnd.Document.AddText(_wnd.Text(fStartLeft + 131.5, fCommonTop1 + .5, "책 번 호", colorText, 14, false));
            _wnd.Document.AddText(_wnd.Text(fStartLeft + 131.5, fCommonTop1 + 7, "일련번호", colorText, 13.1, false));
            _wnd.Document.AddText(_wnd.Text(fStartLeft + 156, fCommonTop1 + .5, "권", colorText, 14, false));
            _wnd.Document.AddText(_wnd.Text(fStartLeft + 168.5, fCommonTop1 + .5, "호", colorText, 14, false));
                // Row pitch of the party blocks. The loops below draw horizontal lines at 13,
                // 21.5, 30 and 38.5 below the copy's top, that is loop 0 to 3 times 8.5 added to
                // 13.
                double iDistance = 8.5;
                // The supplier block spans 5.5 to 84.5. The thick lines at 13 and 30, together
                // with the thick verticals drawn later, box the first two rows in bold.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 5.5, fCommonTop1 + 13, fStartLeft + 84.5, fCommonTop1 + 13, colorText, 2));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 5.5, fCommonTop1 + 30, fStartLeft + 84.5, fCommonTop1 + 30, colorText, 2));
                for (int loop = 0; loop < 4; loop++)
                {
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft + 5.5, fCommonTop1 + 13 + (iDistance * loop), fStartLeft + 84.5, fCommonTop1 + 13 + (iDistance * loop), colorText, 1));
                }
                // The recipient block mirrors the supplier block from 90 to 172.5 with the same
                // rows. The gap from 84.5 to 90 holds the recipient's vertical caption.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 90, fCommonTop1 + 13, fStartLeft + 172.5, fCommonTop1 + 13, colorText, 2));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 90, fCommonTop1 + 30, fStartLeft + 172.5, fCommonTop1 + 30, colorText, 2));
                for (int loop = 0; loop < 4; loop++)
                {
                        _wnd.Document.AddLine(_wnd.Line(fStartLeft + 90, fCommonTop1 + 13 + (iDistance * loop), fStartLeft + 172.5, fCommonTop1 + 13 + (iDistance * loop), colorText, 1));
                }
                // Bottom of both party blocks across the full width; the amount section starts at
                // 46.5.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 46.5, fStartLeft + 172.5, fCommonTop1 + 46.5, colorText, 1));

                // Thick verticals outline the bold region from 13 to 30. Thin ones from 13 to 46.5
                // separate the caption strip (0–5.5), the label column (5.5–21) and the values.
                // Short ones at 48.5/53 (from 38.3) and at 59/63.5 (21.5–30) form the small label
                // cells for "종목" and "성명".
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 5.5, fCommonTop1 + 13, fStartLeft + 5.5, fCommonTop1 + 30, colorText, 2));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 84.5, fCommonTop1 + 13, fStartLeft + 84.5, fCommonTop1 + 30, colorText, 2));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 5.5, fCommonTop1 + 13, fStartLeft + 5.5, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 21, fCommonTop1 + 13, fStartLeft + 21, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 48.5, fCommonTop1 + 38.3, fStartLeft + 48.5, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 53, fCommonTop1 + 38.3, fStartLeft + 53, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 59, fCommonTop1 + 21.5, fStartLeft + 59, fCommonTop1 + 30, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 63.5, fCommonTop1 + 21.5, fStartLeft + 63.5, fCommonTop1 + 30, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 84.5, fCommonTop1 + 13, fStartLeft + 84.5, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 90, fCommonTop1 + 13, fStartLeft + 90, fCommonTop1 + 30, colorText, 2));

                // The recipient uses the same column structure shifted by 84.5: 106, then
                // 133/137.5, then 144/148.5, and the right edge at 172.5.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 90, fCommonTop1 + 13, fStartLeft + 90, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 106, fCommonTop1 + 13, fStartLeft + 106, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 133, fCommonTop1 + 38.3, fStartLeft + 133, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 137.5, fCommonTop1 + 38.3, fStartLeft + 137.5, fCommonTop1 + 46.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 144, fCommonTop1 + 21.5, fStartLeft + 144, fCommonTop1 + 30, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 148.5, fCommonTop1 + 21.5, fStartLeft + 148.5, fCommonTop1 + 30, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 172.5, fCommonTop1 + 13, fStartLeft + 172.5, fCommonTop1 + 46.5, colorText, 1));

                // The three-character caption is stacked at 17, 27 and 37 inside the 0–5.5 strip.
                // The recipient's five-character caption below uses a tighter step of 5, from 17
                // to 37.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 1, fCommonTop1 + 17, "공", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 1, fCommonTop1 + 27, "급", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 1, fCommonTop1 + 37, "자", colorText, 14, false));
                // Each label's top (14.5, 21/25, 29.8/33.8, 39.8) places it inside one of the
                // 8.5-high rows that start at 13. Two-line labels are split over two tops.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6, fCommonTop1 + 14.5, "등록번호", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6.3, fCommonTop1 + 21, "상     호", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6.7, fCommonTop1 + 25, "(법인명)", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6.3, fCommonTop1 + 29.8, "사 업 장", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6.7, fCommonTop1 + 33.8, "주    소", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6.3, fCommonTop1 + 39.8, "업     태", colorText, 14, false));

                // The name label sits in the 59–63.5 cell and the seal mark "(인)" at the block's
                // right end. The "종목" label goes in the 48.5–53 cell of the last row.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 59.3, fCommonTop1 + 21, "성", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 59.3, fCommonTop1 + 25, "명", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 79.5, fCommonTop1 + 23.5, "(인)", colorText, 10, false));

                _wnd.Document.AddText(_wnd.Text(fStartLeft + 49, fCommonTop1 + 37.9, "종", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 49, fCommonTop1 + 41.9, "목", colorText, 14, false));

                // The recipient labels repeat the supplier labels at an x offset of about 84.7;
                // only the caption differs.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.5, fCommonTop1 + 17, "공", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.5, fCommonTop1 + 22, "급", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.5, fCommonTop1 + 27, "받", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.5, fCommonTop1 + 32, "는", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.5, fCommonTop1 + 37, "자", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 90.7, fCommonTop1 + 14.5, "등록번호", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 91, fCommonTop1 + 21, "상     호", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 91.4, fCommonTop1 + 25, "(법인명)", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 91, fCommonTop1 + 29.8, "사 업 장", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 91.4, fCommonTop1 + 33.8, "주    소", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 91, fCommonTop1 + 39.8, "업     태", colorText, 14, false));

                _wnd.Document.AddText(_wnd.Text(fStartLeft + 144.2, fCommonTop1 + 21, "성", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 144.2, fCommonTop1 + 25, "명", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 167, fCommonTop1 + 23.5, "(인)", colorText, 10, false));

                _wnd.Document.AddText(_wnd.Text(fStartLeft + 133.5, fCommonTop1 + 37.9, "종", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 133.5, fCommonTop1 + 41.9, "목", colorText, 14, false));

                // Amount section outline. The thick lines at 46.5 and 64 cover only the supply
                // amount in the invoice layout (ending at 85.5). In the tax invoice layout they
                // also cover the tax amount (ending at 127.6).
                if (!bSawon)
                {
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 46.5, fStartLeft + 85.5, fCommonTop1 + 46.5, colorText, 2));
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 64, fStartLeft + 85.5, fCommonTop1 + 64, colorText, 2));
                }
                else
                {
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 46.5, fStartLeft + 127.6, fCommonTop1 + 46.5, colorText, 2));
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 64, fStartLeft + 127.6, fCommonTop1 + 64, colorText, 2));
                }
                // The header split at 51 runs across the full width. The line at 55 separates the
                // digit-label row from the value row only under the amount digits.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 51, fStartLeft + 172.5, fCommonTop1 + 51, colorText, 1));
                if (!bSawon)
                {
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 55, fStartLeft + 85.5, fCommonTop1 + 55, colorText, 1));
                }
                else
                {
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 55, fStartLeft + 127.6, fCommonTop1 + 55, colorText, 1));
                }
                // Thin bottom of the amount section across the full width, extending past where
                // the thick line above stops.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 64, fStartLeft + 172.5, fCommonTop1 + 64, colorText, 1));

                // Date cells: year 0–9.5, month 9.5–18, day 18–26.5. The range from 26.5 to 39 is
                // the blank-count cell "공란수", and the digit columns start at 39.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 9.5, fCommonTop1 + 51, fStartLeft + 9.5, fCommonTop1 + 64, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 18, fCommonTop1 + 51, fStartLeft + 18, fCommonTop1 + 64, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 26.5, fCommonTop1 + 46.5, fStartLeft + 26.5, fCommonTop1 + 64, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 39, fCommonTop1 + 51, fStartLeft + 39, fCommonTop1 + 64, colorText, 1));
                // Digit column pitch. With 43.5 + 4.2 * loop, loop 0 gives 43.5 and loop 10 gives
                // 85.5. The cell 39–43.5 plus the ten cells up to 85.5 make 11 cells, one per
                // place label from 백억 down to 일.
                iDistance = 4.2;
                if (!bSawon)
                {
                    for (int loop = 0; loop < 11; loop++)
                    {
                        if (loop == 10)
                        {
                            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 46.5, fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 64, colorText, 1));
                        }
                        else
                        {
                            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 51, fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 64, colorText, 1));
                        }
                    }
                    // Thick right edge of the invoice layout's amount block, at the point where
                    // its thick horizontal lines end.
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft + 85.5, fCommonTop1 + 46.5, fStartLeft + 85.5, fCommonTop1 + 64, colorText, 2));
                }
                else
                {
                    // The same pitch continues here: loop 20 gives 43.5 + 84 = 127.5. That adds
                    // ten cells from 85.5 to 127.5 for the tax amount's place values, 십억 down to
                    // 일.
                    for (int loop = 0; loop < 21; loop++)
                    {
                        if (loop == 10 || loop == 20)
                        {
                            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 46.5, fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 64, colorText, 1));
                        }
                        else
                        {
                            _wnd.Document.AddLine(_wnd.Line(fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 51, fStartLeft + 43.5 + iDistance * loop, fCommonTop1 + 64, colorText, 1));
                        }

                    }
                    // Thick right edge of the tax amount block, at the point where the thick
                    // horizontal lines end (127.6).
                    _wnd.Document.AddLine(_wnd.Line(fStartLeft + 127.6, fCommonTop1 + 46.5, fStartLeft + 127.6, fCommonTop1 + 64, colorText, 2));
                }
                // The amount headings sit at 46.2 and 50.4, just above the lines at 51 and 55. The
                // digit labels below step by about 4.2 to match the column pitch, for example
                // 43.8, 48 and 52.2.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 6.3, fCommonTop1 + 46.2, "작     성", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 2.8, fCommonTop1 + 50.4, "년", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 11.7, fCommonTop1 + 50.4, "월", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 20, fCommonTop1 + 50.4, "일", colorText, 14, false));

                _wnd.Document.AddText(_wnd.Text(fStartLeft + 40, fCommonTop1 + 46.2, "공     급     가     액", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 27.5, fCommonTop1 + 50.4, "공란수", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 39.4, fCommonTop1 + 50.4, "백", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 43.8, fCommonTop1 + 50.4, "십", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 48, fCommonTop1 + 50.4, "억", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 52.2, fCommonTop1 + 50.4, "천", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 56.4, fCommonTop1 + 50.4, "백", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 60.6, fCommonTop1 + 50.4, "십", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 65, fCommonTop1 + 50.4, "만", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 69.2, fCommonTop1 + 50.4, "천", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 73.3, fCommonTop1 + 50.4, "백", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 77.4, fCommonTop1 + 50.4, "십", colorText, 14, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 81.4, fCommonTop1 + 50.4, "일", colorText, 14, false));
                // The invoice layout uses the rest of the row as one remarks cell. The tax invoice
                // layout instead adds the ten tax digit labels from 85.8 to 123.3, a "세액" heading
                // over them, and a narrower remarks heading at 140.
                if (!bSawon)
                {
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 110, fCommonTop1 + 46.2, "비                        고", colorText, 14, false));
                }
                else
                {
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.8, fCommonTop1 + 50.4, "십", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 90, fCommonTop1 + 50.4, "억", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 94.2, fCommonTop1 + 50.4, "천", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 98.5, fCommonTop1 + 50.4, "백", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 102.5, fCommonTop1 + 50.4, "십", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 106.8, fCommonTop1 + 50.4, "만", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 111, fCommonTop1 + 50.4, "천", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 115.2, fCommonTop1 + 50.4, "백", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 119.3, fCommonTop1 + 50.4, "십", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 123.3, fCommonTop1 + 50.4, "일", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 96.5, fCommonTop1 + 46.2, "세          액", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 140, fCommonTop1 + 46.2, "비          고", colorText, 14, false));
                }
                // Item table: a heading row from 64 to 68, then four item rows of 8.5 each, with
                // lines at 76.5, 85, 93.5, 102 and 110.5.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 68, fStartLeft + 172.5, fCommonTop1 + 68, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 76.5, fStartLeft + 172.5, fCommonTop1 + 76.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 85, fStartLeft + 172.5, fCommonTop1 + 85, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 93.5, fStartLeft + 172.5, fCommonTop1 + 93.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 102, fStartLeft + 172.5, fCommonTop1 + 102, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 110.5, fStartLeft + 172.5, fCommonTop1 + 110.5, colorText, 1));

                // This line stops at 133.5. It splits the totals area into a label row and a value
                // row only under the five payment columns, leaving the last cell whole for the
                // closing sentence.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft, fCommonTop1 + 114.5, fStartLeft + 133.5, fCommonTop1 + 114.5, colorText, 1));

                // Item columns: date 0–10.9, item/spec 10.9–63.5, unit 63.5–72, quantity 72–89.7,
                // unit price 89.7–115 and supply amount 115–143. The last column, 143–172.5, takes
                // a heading that depends on the layout.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 10.9, fCommonTop1 + 64, fStartLeft + 10.9, fCommonTop1 + 110.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 63.5, fCommonTop1 + 64, fStartLeft + 63.5, fCommonTop1 + 110.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 72, fCommonTop1 + 64, fStartLeft + 72, fCommonTop1 + 110.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 89.7, fCommonTop1 + 64, fStartLeft + 89.7, fCommonTop1 + 110.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 115, fCommonTop1 + 64, fStartLeft + 115, fCommonTop1 + 110.5, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 143, fCommonTop1 + 64, fStartLeft + 143, fCommonTop1 + 110.5, colorText, 1));

                // Totals row columns every 26.5 (0, 26.5, 53, 79.5, 106) plus one at 133.5. These
                // give five cells for total, cash, cheque, note and receivable, followed by the
                // closing cell.
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 26.5, fCommonTop1 + 110.5, fStartLeft + 26.5, fCommonTop1 + 122, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 53, fCommonTop1 + 110.5, fStartLeft + 53, fCommonTop1 + 122, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 79.5, fCommonTop1 + 110.5, fStartLeft + 79.5, fCommonTop1 + 122, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 106, fCommonTop1 + 110.5, fStartLeft + 106, fCommonTop1 + 122, colorText, 1));
                _wnd.Document.AddLine(_wnd.Line(fStartLeft + 133.5, fCommonTop1 + 110.5, fStartLeft + 133.5, fCommonTop1 + 122, colorText, 1));

                // The item headings start at 63.7 so they fall within the 64–68 heading row. Their
                // size, 13, is slightly smaller than the 14 used in the party blocks.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 2, fCommonTop1 + 63.7, "월일", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 23.6, fCommonTop1 + 63.7, "품   목   /   규   격", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 64.4, fCommonTop1 + 63.7, "단위", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 76.2, fCommonTop1 + 63.7, "수  량", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 96, fCommonTop1 + 63.7, "단     가", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 120.3, fCommonTop1 + 63.7, "공 급 가 액", colorText, 13, false));
                // The last item column is titled remarks in the invoice layout and tax amount in
                // the tax invoice layout, matching the choice made in the amount header.
                if (!bSawon)
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 150.3, fCommonTop1 + 63.7, "비       고", colorText, 13, false));
                else
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 150.3, fCommonTop1 + 63.7, "세       액", colorText, 13, false));

                _wnd.Document.AddText(_wnd.Text(fStartLeft + 4.5, fCommonTop1 + 110.1, "합 계 금 액", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 32.3, fCommonTop1 + 110.1, "현       금", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 58.8, fCommonTop1 + 110.1, "수       표", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 85.2, fCommonTop1 + 110.1, "어       음", colorText, 13, false));
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 109.1, fCommonTop1 + 110.1, "외 상 미 수 금", colorText, 13, false));

                // The run of spaces leaves blank room inside the closing sentence, in the cell to
                // the right of 133.5.
                _wnd.Document.AddText(_wnd.Text(fStartLeft + 136, fCommonTop1 + 113.5, "이 금액을           함.", colorText, 14, false));

                // Footer text starts at the copy's bottom edge (122). Because this check is inside
                // the loop, when b_BottomMjView is false both copies get the two footer lines.
                if (!b_BottomMjView)
                {
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 2, fCommonTop1 + 122, "샘플벤더 http://vendor.example", colorText, 14, false));
                    _wnd.Document.AddText(_wnd.Text(fStartLeft + 107.8, fCommonTop1 + 122, "차포스Pro 문의:0000-0000 vendor.example", colorText, 11, false));
                }
            }
        }
    }
}
