/*
 * Draws the fixed, data-free background of a paper tax invoice onto a print preview page, using
 * lines and text placed at millimetre offsets from a top-left origin built from the member margins
 * m_dLeftMargin and m_dUpMargin. The method first adds a dashed tear line and a page-number
 * caption, then loops iLoop times to draw one full form frame per pass, moving down and switching
 * to blue for the second pass. Its arguments pick the ink colour (iPrintType), the copy headings,
 * the title wording (m_iPaperStyle, _sLaBType, _iFreeTaxForm) and whether the tax-amount columns
 * exist. Member flags m_sBankAccount and b_BottomMjView add or suppress an account caption and a
 * footer.
 */
namespace Fenvonix
{
    using ZalneVia;
    using DevExpress.XtraPrinting;
    using PdfSharp.Drawing;
    using PdfSharp.Drawing.Layout;
    using PdfSharp.Pdf;

    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Data.SqlTypes;
    using System.Windows.Interop;
    using ICSharpCode.SharpZipLib.Zip;
    using Newtonsoft.Json;

    #region ETaxV3ManageUC

    public partial class ETaxV3ManageUC : MdiChildCommon
    {
        //--------------[출력 관련]---------------------------------------------------------
        #region [출력 관련]

        void Print_Background(PrintPreviewWindow _wnd , int iPrintType = 1, int iLoop = 1, string _sLaBType = "", int _iFreeTaxForm = 0)
        {
            // Form ink colour: red by default, blue only when iPrintType is 2; the second pass of
            // the loop below turns blue regardless.
            Color color = Colors.Red;
            if (iPrintType == 2) color = Colors.Blue;

            // Base origin of the first form in millimetres, before the user margins are added.
            double left = 25;
            double top = 8;
            #region

            // Vertical distance from the top of the first form to the top of the second. The frame
            // is 122 mm tall, so the two copies are 26 mm apart.
            double iNextPage = 148;

            // Margins shift every element drawn afterwards, because all coordinates below are
            // offsets from these two values.
            left = left + m_dLeftMargin;
            top = top + m_dUpMargin;

            // Each pass adds a WPF Line with the same coordinates, horizontal at top + 140 mm.
            // With m_dUpMargin 0 that is at 148, between the first frame's bottom (8 + 122 = 130)
            // and the second frame's top (8 + 148 = 156). The canvas width sets how many passes
            // run.
            for (double dDot = 100; dDot < _wnd.pageCanvas.Width; dDot = dDot + 100)
            {
                Line line = new Line();
                line.X1 = PrintPreviewWindow.Mm2Pixel(0);
                line.Y1 = PrintPreviewWindow.Mm2Pixel(top + 140);
                line.X2 = PrintPreviewWindow.Mm2Pixel(left + 185);
                line.Y2 = PrintPreviewWindow.Mm2Pixel(top + 140);
                line.Stroke = Brushes.Black;
                // Dash pattern of 4 units drawn and 3 units skipped, so the separator prints as a
                // cut line rather than a solid rule.
                line.StrokeDashArray = DoubleCollection.Parse("4, 3");
                _wnd.Document.AddLine(line);
            }
            // CurrentPageIndex is zero-based, hence the + 1. The caption sits 5 mm above the first
            // frame.
            _wnd.Document.AddText(_wnd.Text(left, top - 5, "페이지넘버 : " + (_wnd.Document.CurrentPageIndex + 1).ToString(), color, 10));
            #endregion

            // One pass per invoice copy. Pass 0 draws at the original top. Pass 1 moves down by
            // iNextPage and forces blue.
            for (int i = 0; i < iLoop; i++)
            {
                // Only i == 1 shifts top, so any pass after the second draws at the same position
                // as the second.
                if (i == 1)
                {
                    top = top + iNextPage;
                    color = Colors.Blue;
                }


                if (i == 1)
                {
                    // The second copy shows the account as plain text above its frame whenever
                    // m_sBankAccount is non-empty.
                    if (m_sBankAccount != "") { _wnd.Document.AddText(_wnd.Text(left, top - 5, "계좌번호 : " + m_sBankAccount, color, 10)); }
                }
                else
                {
                    // On the first copy the account appears only for iPrintType 2, inside a
                    // bordered box. Both branches skip an empty string.
                    if (iPrintType == 2)
                        if (m_sBankAccount != "")
                        {
                            // Box starts 112 mm from the frame's left edge and is 60 mm wide, so
                            // it ends near the frame's right edge at 172.5. The text is
                            // right-aligned inside it.
                            _wnd.Document.AddBorder(_wnd.Border(left + 112, top - 5, 60, 4, "계좌번호 : " + m_sBankAccount, color, 10, System.Windows.TextAlignment.Right, false, false, false, true, true));
                        }
                }


                //기존 기본 폼
                _wnd.Document.AddLine(_wnd.Line(left, top, left + 172.5, top, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left, top + 122, left + 172.5, top + 122, color, 2));

                // Together with the two horizontal edges above, the thick vertical edges close the
                // outer frame of 172.5 by 122 mm.
                _wnd.Document.AddLine(_wnd.Line(left, top, left, top + 122, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left + 172.5, top, left + 172.5, top + 122, color, 2));

                // Top-right number box from x 147 to 172.5 and y 0 to 13, split at 6.5 into two
                // rows. The lower row gets extra dividers at 151.5, 155.5, 164 and 168 to form
                // small cells.
                _wnd.Document.AddLine(_wnd.Line(left + 147, top, left + 147, top + 13, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 160, top, left + 160, top + 13, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 147, top + 6.5, left + 172.5, top + 6.5, color, 1));

                _wnd.Document.AddLine(_wnd.Line(left + 151.5, top + 6.5, left + 151.5, top + 13, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 155.5, top + 6.5, left + 155.5, top + 13, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 164, top + 6.5, left + 164, top + 13, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 168, top + 6.5, left + 168, top + 13, color, 1));

                _wnd.Document.AddLine(_wnd.Line(left, top + 13, left + 172.5, top + 13, color, 1));

                // The form-number caption is drawn inside the header strip at its left edge.
                _wnd.Document.AddText(_wnd.Text(left + 1, top + 8.5, "(별지 제11호 서식)", color, 10));

                // Paper style 0 prints _sLaBType as a separate black prefix before a colour title.
                // Any other style prints one combined title in the form colour.
                if (m_iPaperStyle == 0)
                {
                    // The amended prefix is wider, so it starts at x 12 instead of 25 to end
                    // before the title at x 36.
                    if (_sLaBType == "수정 전자")
                    {
                        _wnd.Document.AddText(_wnd.Text(left + 12, top + 3, _sLaBType, Colors.Black, 21, true));
                    }
                    else
                    {
                        _wnd.Document.AddText(_wnd.Text(left + 25, top + 3, _sLaBType, Colors.Black, 21, true));
                    }

                    // _iFreeTaxForm 1 selects the title without tax, matching the layout below
                    // where the tax-amount columns are left out.
                    if(_iFreeTaxForm == 1)
                    {
                        _wnd.Document.AddText(_wnd.Text(left + 36, top + 3, "계       산       서", color, 21, true));
                    }
                    else
                    {
                        _wnd.Document.AddText(_wnd.Text(left + 36, top + 3, "세  금  계  산  서", color, 21, true));
                    }
                }
                else
                {
                   
                    // Each combined title has its own start x (29, 32, 18, 21) so that titles of
                    // different lengths stay clear of the opening parenthesis at 83.5.
                    if (_iFreeTaxForm == 1)
                    {
                        if(_sLaBType == "수정 전자")
                        {
                            _wnd.Document.AddText(_wnd.Text(left + 29, top + 3, "수 정 전 자 계  산  서", color, 21, true));
                        }
                        else
                        {
                            _wnd.Document.AddText(_wnd.Text(left + 32, top + 3, "전   자   계   산   서", color, 21, true));
                        }
                    }
                    else
                    {
                        if(_sLaBType == "수정 전자")
                        {
                            _wnd.Document.AddText(_wnd.Text(left + 18, top + 3, "수 정 전 자 세 금 계 산 서", color, 21, true));
                        }
                        else {
                            _wnd.Document.AddText(_wnd.Text(left + 21, top + 3, "전  자  세  금  계  산  서", color, 21, true));
                        }                        
                    }
                }

                // A large bracket around the two-line copy heading (whose copy, then the word for
                // kept copy).
                _wnd.Document.AddText(_wnd.Text(left + 83.5, top + 3, "(", color, 21, true));
                // The first copy is headed as the supplier's copy unless iPrintType is 2, in which
                // case it is the recipient's. The second copy is always the recipient's. So
                // iPrintType 1 with iLoop 2 gives a red supplier copy above a blue recipient copy.
                if (i == 0)
                {
                    if (iPrintType == 2)
                    {
                        _wnd.Document.AddText(_wnd.Text(left + 86, top + 2, "공급받는자", color, 15, false));
                    }
                    else
                    {
                        _wnd.Document.AddText(_wnd.Text(left + 86, top + 2, "공  급  자", color, 15, false));
                    }

                    _wnd.Document.AddText(_wnd.Text(left + 86, top + 6.5, "보  관  용", color, 15, false));
                    // The closing bracket is at 104.5 here but at 106.5 for the second copy, whose
                    // more widely spaced heading is longer.
                    _wnd.Document.AddText(_wnd.Text(left + 104.5, top + 3, ")", color, 21, true));
                }
                else
                {
                    // The second copy's lower heading line starts at 85.8 and has extra spaces,
                    // which is why its closing bracket moves right.
                    _wnd.Document.AddText(_wnd.Text(left + 86, top + 2, "공급받는자", color, 15, false));
                    _wnd.Document.AddText(_wnd.Text(left + 85.8, top + 6.5, "보   관   용", color, 15, false));
                    _wnd.Document.AddText(_wnd.Text(left + 106.5, top + 3, ")", color, 21, true));
                }

                // Labels for the book-number and serial-number boxes drawn in the header's right
                // side.
                _wnd.Document.AddText(_wnd.Text(left + 131.5, top + 0.5, "책 번 호", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 131.5, top + 7, "일련번호", color, 13.1, false));
                _wnd.Document.AddText(_wnd.Text(left + 156, top + 0.5, "권", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 168.5, top + 0.5, "호", color, 14, false));

                // Row pitch of the party blocks. The loop lines fall at 13, 21.5, 30 and 38.5.
                // Together with the thick lines at 13 and 30 and the line at 46.5, they make four
                // rows per party.
                double iHeight = 8.5;
                _wnd.Document.AddLine(_wnd.Line(left + 5.5, top + 13, left + 84.5, top + 13, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left + 5.5, top + 30, left + 84.5, top + 30, color, 2));
                // Supplier block spans x 5.5 to 84.5. The recipient block below repeats the same
                // rows from x 90 to 172.5.
                for (int i_ = 0; i_ < 4; i_++)
                {
                    _wnd.Document.AddLine(_wnd.Line(left + 5.5, top + 13 + (iHeight * i_), left + 84.5, top + 13 + (iHeight * i_), color, 1));
                }

                _wnd.Document.AddLine(_wnd.Line(left + 90, top + 13, left + 172.5, top + 13, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left + 90, top + 30, left + 172.5, top + 30, color, 2));
                for (int i_ = 0; i_ < 4; i_++)
                {
                    _wnd.Document.AddLine(_wnd.Line(left + 90, top + 13 + (iHeight * i_), left + 172.5, top + 13 + (iHeight * i_), color, 1));
                }

                // This line closes both party blocks. The verticals that follow divide label
                // columns (5.5 to 21 and 90 to 106) and the name and item sub-cells, which sit in
                // rows 21.5 to 30 and 38.3 to 46.5.
                _wnd.Document.AddLine(_wnd.Line(left, top + 46.5, left + 172.5, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 5.5, top + 13, left + 5.5, top + 30, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left + 84.5, top + 13, left + 84.5, top + 30, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left + 5.5, top + 13, left + 5.5, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 21, top + 13, left + 21, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 48.5, top + 38.3, left + 48.5, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 53, top + 38.3, left + 53, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 59, top + 21.5, left + 59, top + 30, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 63.5, top + 21.5, left + 63.5, top + 30, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 84.5, top + 13, left + 84.5, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 90, top + 13, left + 90, top + 30, color, 2));
                _wnd.Document.AddLine(_wnd.Line(left + 90, top + 13, left + 90, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 106, top + 13, left + 106, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 133, top + 38.3, left + 133, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 137.5, top + 38.3, left + 137.5, top + 46.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 144, top + 21.5, left + 144, top + 30, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 148.5, top + 21.5, left + 148.5, top + 30, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 172.5, top + 13, left + 172.5, top + 46.5, color, 1));

                // Supplier side: a vertical three-character block heading in the 5.5 mm left
                // strip, then row labels in the 5.5 to 21 column, the name label at x 59, a seal
                // mark at the row end and the item-type label at x 49.
                _wnd.Document.AddText(_wnd.Text(left + 1, top + 17, "공", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 1, top + 27, "급", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 1, top + 37, "자", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 6, top + 14.5, "등록번호", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 6.3, top + 21, "상     호", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 6.7, top + 25, "(법인명)", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 6.3, top + 29.8, "사 업 장", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 6.7, top + 33.8, "주    소", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 6.3, top + 39.8, "업     태", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 59.3, top + 21.0, "성", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 59.3, top + 25, "명", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 79.5, top + 23.5, "(인)", color, 10, false));

                _wnd.Document.AddText(_wnd.Text(left + 49, top + 37.9, "종", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 49, top + 41.9, "목", color, 14, false));

                // Recipient side mirrors the supplier labels, shifted into the strip at x 84.5 to
                // 90 and the block starting at 90. Its block heading has five characters, stacked
                // 5 mm apart.
                _wnd.Document.AddText(_wnd.Text(left + 85.5, top + 17, "공", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 85.5, top + 22, "급", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 85.5, top + 27, "받", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 85.5, top + 32, "는", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 85.5, top + 37, "자", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 90.7, top + 14.5, "등록번호", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 91, top + 21, "상     호", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 91.4, top + 25, "(법인명)", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 91, top + 29.8, "사 업 장", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 91.4, top + 33.8, "주    소", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 91, top + 39.8, "업     태", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 144.2, top + 21, "성", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 144.2, top + 25, "명", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 167, top + 23.5, "(인)", color, 10, false));
                _wnd.Document.AddText(_wnd.Text(left + 133.5, top + 37.9, "종", color, 14, false));
                _wnd.Document.AddText(_wnd.Text(left + 133.5, top + 41.9, "목", color, 14, false));

                // The amounts band (y 46.5 to 64) has a thick border only as far as the amount
                // columns reach. That is x 85.5 without the tax column and x 127.6 with it.
                if (_iFreeTaxForm == 1)
                {
                    _wnd.Document.AddLine(_wnd.Line(left, top + 46.5, left + 85.5, top + 46.5, color, 2));
                    _wnd.Document.AddLine(_wnd.Line(left, top + 64, left + 85.5, top + 64, color, 2));
                }
                else
                {
                    _wnd.Document.AddLine(_wnd.Line(left, top + 46.5, left + 127.6, top + 46.5, color, 2));
                    _wnd.Document.AddLine(_wnd.Line(left, top + 64, left + 127.6, top + 64, color, 2));
                }

                
                // Thin line splitting the amounts band into a heading row (46.5 to 51) and a
                // digit-label row. The line at 55 below separates digit labels from digit cells.
                _wnd.Document.AddLine(_wnd.Line(left, top + 51, left + 172.5, top + 51, color, 1));

                if(_iFreeTaxForm == 1)
                {
                    _wnd.Document.AddLine(_wnd.Line(left, top + 55, left + 85.5, top + 55, color, 1));
                }
                else
                {
                    _wnd.Document.AddLine(_wnd.Line(left, top + 55, left + 127.6, top + 55, color, 1));
                }

                // This full-width thin line also runs under the remarks area, which the thick line
                // above leaves open.
                _wnd.Document.AddLine(_wnd.Line(left, top + 64, left + 172.5, top + 64, color, 1));

                // Date cells for year, month and day end at 9.5, 18 and 26.5. The line at 26.5
                // runs full height to separate the date block. The cell from 26.5 to 39 holds the
                // blank-count label.
                _wnd.Document.AddLine(_wnd.Line(left + 9.5, top + 51, left + 9.5, top + 64, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 18, top + 51, left + 18, top + 64, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 26.5, top + 46.5, left + 26.5, top + 64, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 39, top + 51, left + 39, top + 64, color, 1));

                // Digit cell width is 4.2 mm. Cell i_ starts at 43.5 + 4.2 × i_, so i_ = 10 lands
                // at 85.5 and i_ = 20 at 127.5, next to the thick border at 127.6.
                iHeight = 4.2;
                if(_iFreeTaxForm == 1)
                {
                    // Only the supply-amount digits are drawn here, in ten cells from 43.5 to 85.5
                    // plus the 39 to 43.5 cell. At i_ = 10 the divider runs full height to close
                    // the column.
                    for (int i_ = 0; i_ < 11; i_++)
                    {
                        if (i_ == 10)
                        {
                            _wnd.Document.AddLine(_wnd.Line(left + 43.5 + (iHeight * i_), top + 46.5, left + 43.5 + (iHeight * i_), top + 64, color, 1));
                        }
                        else
                        {
                            _wnd.Document.AddLine(_wnd.Line(left + 43.5 + (iHeight * i_), top + 51, left + 43.5 + (iHeight * i_), top + 64, color, 1));
                        }
                    }

                    _wnd.Document.AddLine(_wnd.Line(left + 85.5, top + 46.5, left + 85.5, top + 64, color, 2));
                }
                else
                {
                    // With tax, 20 cells follow the first one. Full-height dividers at i_ = 10 and
                    // i_ = 20 separate supply amount from tax, and tax from remarks.
                    for (int i_ = 0; i_ < 21; i_++)
                    {
                        if (i_ == 10 || i_ == 20)
                        {
                            _wnd.Document.AddLine(_wnd.Line(left + 43.5 + (iHeight * i_), top + 46.5, left + 43.5 + (iHeight * i_), top + 64, color, 1));
                        }
                        else
                        {
                            _wnd.Document.AddLine(_wnd.Line(left + 43.5 + (iHeight * i_), top + 51, left + 43.5 + (iHeight * i_), top + 64, color, 1));
                        }
                    }

                    // Thick right border of the tax-amount column, matching the 127.6 end of the
                    // thick horizontal lines.
                    _wnd.Document.AddLine(_wnd.Line(left + 127.6, top + 46.5, left + 127.6, top + 64, color, 2));
                }


                // Labels for the date-written heading and its year, month and day cells, one per
                // cell opened by the dividers at 9.5, 18 and 26.5.
                _wnd.Document.AddText(_wnd.Text(left + 6.3, top + 46.2, "작     성", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 2.8, top + 50.4, "년", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 11.7, top + 50.4, "월", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 20, top + 50.4, "일", color, 14));

                _wnd.Document.AddText(_wnd.Text(left + 40, top + 46.2, "공     급     가     액", color, 14));
                // Eleven place-value labels run from x 39.4 to 81.4, one per supply-amount cell.
                // Each sits about 4.2 mm after the previous one to match the cell grid.
                _wnd.Document.AddText(_wnd.Text(left + 27.5, top + 50.4, "공란수", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 39.4, top + 50.4, "백", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 43.8, top + 50.4, "십", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 48, top + 50.4, "억", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 52.2, top + 50.4, "천", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 56.4, top + 50.4, "백", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 60.6, top + 50.4, "십", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 65, top + 50.4, "만", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 69.2, top + 50.4, "천", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 73.3, top + 50.4, "백", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 77.4, top + 50.4, "십", color, 14));
                _wnd.Document.AddText(_wnd.Text(left + 81.4, top + 50.4, "일", color, 14));
                
                
                // Without tax, remarks take over the space at 110. With tax, ten more place labels
                // fill cells 85.5 to 127.5, and the tax and remarks headings sit above them.
                if (_iFreeTaxForm == 1)
                {
                    _wnd.Document.AddText(_wnd.Text(left + 110, top + 46.2, "비                        고", color, 14));
                }
                else
                {
                    _wnd.Document.AddText(_wnd.Text(left + 85.8, top + 50.4, "십", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 90, top + 50.4, "억", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 94.2, top + 50.4, "천", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 98.5, top + 50.4, "백", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 102.5, top + 50.4, "십", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 106.8, top + 50.4, "만", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 111, top + 50.4, "천", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 115.2, top + 50.4, "백", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 119.3, top + 50.4, "십", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 123.3, top + 50.4, "일", color, 14));

                    _wnd.Document.AddText(_wnd.Text(left + 96.5, top + 46.2, "세          액", color, 14));
                    _wnd.Document.AddText(_wnd.Text(left + 140, top + 46.2, "비          고", color, 14));
                }

                //세금계산서 - 품목 표
                _wnd.Document.AddLine(_wnd.Line(left, top + 68, left + 172.5, top + 68, color, 1));
                // Item table rows: a header strip from 64 to 68, then four item rows 8.5 mm tall
                // ending at 110.5. The strip from 110.5 to 114.5 holds the totals labels only up
                // to x 133.5.
                _wnd.Document.AddLine(_wnd.Line(left, top + 76.5, left + 172.5, top + 76.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left, top + 85, left + 172.5, top + 85, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left, top + 93.5, left + 172.5, top + 93.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left, top + 102, left + 172.5, top + 102, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left, top + 110.5, left + 172.5, top + 110.5, color, 1));
                // This line stops at 133.5 so the closing phrase in the last totals cell spans
                // both of its rows.
                _wnd.Document.AddLine(_wnd.Line(left, top + 114.5, left + 133.5, top + 114.5, color, 1));

                // Six item-column dividers run from 64 to 110.5, giving date, item, unit,
                // quantity, unit price, supply amount and a last column.
                _wnd.Document.AddLine(_wnd.Line(left + 10.9, top + 64, left + 10.9, top + 110.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 63.5, top + 64, left + 63.5, top + 110.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 72, top + 64, left + 72, top + 110.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 89.7, top + 64, left + 89.7, top + 110.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 115, top + 64, left + 115, top + 110.5, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 143, top + 64, left + 143, top + 110.5, color, 1));
                // Totals row dividers at 26.5-mm steps (26.5, 53, 79.5, 106) plus 133.5, which
                // makes five label cells and the closing cell.
                _wnd.Document.AddLine(_wnd.Line(left + 26.5, top + 110.5, left + 26.5, top + 122, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 53, top + 110.5, left + 53, top + 122, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 79.5, top + 110.5, left + 79.5, top + 122, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 106, top + 110.5, left + 106, top + 122, color, 1));
                _wnd.Document.AddLine(_wnd.Line(left + 133.5, top + 110.5, left + 133.5, top + 122, color, 1));

                _wnd.Document.AddText(_wnd.Text(left + 2, top + 63.7, "월일", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 23.6, top + 63.7, "품   목   /   규   격", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 64.4, top + 63.7, "단위", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 76.2, top + 63.7, "수  량", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 96, top + 63.7, "단     가", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 120.3, top + 63.7, "공 급 가 액", color, 13, false));
                
                // The last item column is headed remarks on the tax-free form and tax amount
                // otherwise, in line with the amounts band above.
                if (_iFreeTaxForm == 1)
                {
                    _wnd.Document.AddText(_wnd.Text(left + 150.3, top + 63.7, "비       고", color, 13, false));
                }
                else
                {
                    _wnd.Document.AddText(_wnd.Text(left + 150.3, top + 63.7, "세       액", color, 13, false));
                }

                // Totals labels sit just above the 110.5 rule with the same offset as the header
                // labels at 63.7.
                _wnd.Document.AddText(_wnd.Text(left + 4.5, top + 110.1, "합 계 금 액", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 32.3, top + 110.1, "현       금", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 58.8, top + 110.1, "수       표", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 85.2, top + 110.1, "어       음", color, 13, false));
                _wnd.Document.AddText(_wnd.Text(left + 109.1, top + 110.1, "외 상 미 수 금", color, 13, false));
                // The gap in this phrase is left blank on the printed form; this code fills no
                // word into it.
                _wnd.Document.AddText(_wnd.Text(left + 136, top + 113.5, "이 금액을           함.", color, 14, false));

                // When b_BottomMjView is false, two lines of vendor contact text are printed
                // directly under the frame's bottom edge at top + 122.
                if (!b_BottomMjView)
                {
                    _wnd.Document.AddText(_wnd.Text(left + 2, top + 122, "예시소프트 http://vendor.example", color, 14, false));
                    _wnd.Document.AddText(_wnd.Text(left + 107.8, top + 122, "차포스Pro 문의:0000-0000 vendor.example", color, 11, false));
                }
            }

        }
        #endregion
    }
    #endregion
}
