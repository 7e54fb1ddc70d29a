/*
 * Prints the grid's visible columns and rows as a flow-document table, and exports them to Excel.
 * PrintDialog picks one of three routes: send straight to the default printer, show a preview
 * window with its own Print button, or show the system print dialog. Each route builds its
 * document through BuildPrintDocument, which reads the view's visible columns, its visible
 * non-group rows and TotalSummary. When bSavePrintContentData is set, the orientation is read from
 * m_cfg and written back under LayoutKey plus a fixed suffix. ExportToExcel asks for a file name,
 * hands the view to the DevExpress exporter, then opens the file or reports success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using Microsoft.Win32;

namespace MjWpfControls
{
    public partial class MjDataGrid
    {
        // ------------------------------------------------------------ 인쇄

        /// <summary>
        /// 보이는 열과 행을 표로 인쇄한다. 머리글(제목, 왼쪽/가운데/오른쪽 글자)은 _content에서,
        /// 글자 크기는 mjdatagridprintoption에서 온다. _isPreview면 미리보기 창을 먼저 띄우고,
        /// printDirectly면 미리보기와 인쇄 창 없이 기본 프린터로 보낸다. _isFitToPageWidth면 열 너비를
        /// 용지 너비에 맞춘다. 열 합계는 표 아래 한 줄로 인쇄하는데, IsPrintSummaryFitRight면 오른쪽에 모아,
        /// 아니면 각 열 아래에 둔다. 뒤의 선택값들(_options)은 이 인쇄에서 쓰지 않는다.
        /// </summary>
        public bool PrintDialog(MjDataGridPrintContent _content, bool _isPreview = true, Window _owner = null,
            bool _isFitToPageWidth = false, bool printDirectly = false, bool IsPrintSummaryFitRight = false,
            params bool[] _options)
        {
            // The stored orientation overrides _content.IsLandscape only when saving is enabled,
            // m_cfg exists and LayoutKey is set. The stored text is compared with "True", so any
            // other text means portrait.
            bool landscape = _content.IsLandscape;
            string orientationKey = LayoutKey + ".인쇄가로";
            if (_content.bSavePrintContentData && m_cfg != null && !string.IsNullOrEmpty(LayoutKey))
                landscape = m_cfg.GetValue(orientationKey, landscape.ToString()) == true.ToString();

            // A PrintDialog that is never shown still supplies a PrintTicket and a printable area,
            // so this route prints without any window. It returns before the save step, so the
            // orientation is not stored here.
            if (printDirectly)
            {
                var dlg = new System.Windows.Controls.PrintDialog();
                dlg.PrintTicket.PageOrientation = landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
                FlowDocument doc = BuildPrintDocument(_content, dlg.PrintableAreaWidth, dlg.PrintableAreaHeight, _isFitToPageWidth, IsPrintSummaryFitRight);
                dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, _content.Header.Title ?? "인쇄");
                return true;
            }

            if (_isPreview)
            {
                // Set by the Print button handler and read after ShowDialog returns, so it tells
                // whether the user printed or just closed the preview.
                bool printed = false;
                Window preview = new Window
                {
                    Title = "인쇄 미리보기 - " + _content.Header.Title,
                    Owner = _owner ?? Window.GetWindow(m_owner ?? this),
                    Width = 900,
                    Height = 700,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                };
                // The preview page is a fixed 793 by 1122 units, swapped when landscape, because
                // the printer's printable area is only known after the print dialog.
                var viewer = new FlowDocumentPageViewer
                {
                    Document = BuildPrintDocument(_content, landscape ? 1122 : 793, landscape ? 793 : 1122, _isFitToPageWidth, IsPrintSummaryFitRight),
                };
                var btnPrint = new Button { Content = "인쇄(_P)", Width = 90, Margin = new Thickness(4) };
                var btnClose = new Button { Content = "닫기", Width = 90, Margin = new Thickness(4), IsCancel = true };
                btnPrint.Click += (s, e) =>
                {
                    // landscape goes by ref, so an orientation the user changes in the print
                    // dialog reaches the save step below.
                    printed = SendToPrinter(_content, ref landscape, _isFitToPageWidth, IsPrintSummaryFitRight);
                    if (printed) preview.Close();
                };
                btnClose.Click += (s, e) => preview.Close();
                var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
                bar.Children.Add(btnPrint);
                bar.Children.Add(btnClose);
                var dock = new DockPanel();
                DockPanel.SetDock(bar, Dock.Bottom);
                dock.Children.Add(bar);
                dock.Children.Add(viewer);
                preview.Content = dock;
                preview.ShowDialog();
                // Closing the preview without printing returns false and leaves the stored
                // orientation unchanged.
                if (!printed) return false;
            }
            else if (!SendToPrinter(_content, ref landscape, _isFitToPageWidth, IsPrintSummaryFitRight))
                return false;

            // Reached only after a print went out; stores "True" or "False" for the next call.
            if (_content.bSavePrintContentData && m_cfg != null && !string.IsNullOrEmpty(LayoutKey))
                m_cfg.SetValue(orientationKey, landscape.ToString());
            return true;
        }

        private bool SendToPrinter(MjDataGridPrintContent _content, ref bool _landscape, bool _isFitToPageWidth, bool _isSummaryRight)
        {
            // Seeds the dialog with the current orientation. After OK, the ticket's orientation is
            // read back, so a change made in the dialog wins.
            var dlg = new System.Windows.Controls.PrintDialog();
            dlg.PrintTicket.PageOrientation = _landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            if (dlg.ShowDialog() != true)
                return false;

            _landscape = dlg.PrintTicket.PageOrientation == PageOrientation.Landscape;
            FlowDocument doc = BuildPrintDocument(_content, dlg.PrintableAreaWidth, dlg.PrintableAreaHeight, _isFitToPageWidth, _isSummaryRight);
            dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, _content.Header.Title ?? "인쇄");
            return true;
        }

        /// <summary>
        /// Adds the title, a header line and the data table in that order. _pageWidth and
        /// _pageHeight are in WPF units of 1/96 inch. Setting ColumnWidth to the page width keeps
        /// the text in one column.
        /// </summary>
        private FlowDocument BuildPrintDocument(MjDataGridPrintContent _content, double _pageWidth, double _pageHeight, bool _isFitToPageWidth, bool _isSummaryRight)
        {
            // The print option's size is in points and is converted by 96/72, so a 9 pt setting
            // becomes 12 units. The title below is 1.6 times that, 19.2.
            var doc = new FlowDocument
            {
                PageWidth = _pageWidth,
                PageHeight = _pageHeight,
                ColumnWidth = _pageWidth,
                PagePadding = new Thickness(40),
                FontSize = m_printOption.PrintTextFont * 96.0 / 72.0,
                FontFamily = FontFamily,
            };

            MjDataGridPrintContent.PrintHeader h = _content.Header;
            if (!string.IsNullOrEmpty(h.Title))
                doc.Blocks.Add(new Paragraph(new Run(h.Title)) { TextAlignment = TextAlignment.Center, FontSize = doc.FontSize * 1.6, FontWeight = FontWeights.Bold });

            var headerLine = new Table { CellSpacing = 0 };
            var headerGroup = new TableRowGroup();
            var headerRow = new TableRow();
            headerRow.Cells.Add(new TableCell(new Paragraph(new Run(h.LeftText ?? string.Empty))) { TextAlignment = TextAlignment.Left });
            // With LeftHeaderOnly the header row has a single cell, so the center and right texts
            // are not printed even when set.
            if (!_content.LeftHeaderOnly)
            {
                headerRow.Cells.Add(new TableCell(new Paragraph(new Run(h.CenterText ?? string.Empty))) { TextAlignment = TextAlignment.Center });
                headerRow.Cells.Add(new TableCell(new Paragraph(new Run(h.RightText ?? string.Empty))) { TextAlignment = TextAlignment.Right });
            }
            headerGroup.Rows.Add(headerRow);
            headerLine.RowGroups.Add(headerGroup);
            doc.Blocks.Add(headerLine);

            IList<GridColumn> columns = View.VisibleColumns;
            // Columns with no measured width (ActualWidth 0 or less) count as 80 units, both in
            // this total and in the loop below.
            double total = columns.Sum(c => c.ActualWidth > 0 ? c.ActualWidth : 80);
            // Subtracts the 40-unit page padding on each side.
            double usable = _pageWidth - 80;
            var table = new Table { CellSpacing = 0, BorderBrush = Brushes.Black, BorderThickness = new Thickness(0.5) };
            foreach (GridColumn c in columns)
            {
                double w = c.ActualWidth > 0 ? c.ActualWidth : 80;
                // Widths are scaled by usable/total when fitting is requested, which can also
                // widen a narrow grid, or when the grid is wider than the page. For example, page
                // 793 gives usable 713, and columns of 300 and 500 (total 800) become 267.375 and
                // 445.625. Otherwise the screen widths are kept.
                table.Columns.Add(new TableColumn { Width = new GridLength(_isFitToPageWidth || total > usable ? w * usable / total : w) });
            }

            var group = new TableRowGroup();
            var head = new TableRow { Background = Brushes.LightGray, FontWeight = FontWeights.Bold };
            foreach (GridColumn c in columns)
                head.Cells.Add(PrintCell(Convert.ToString(c.HeaderCaption), TextAlignment.Center));
            group.Rows.Add(head);

            // Walks rows by visible index in the view's order and skips group rows, so only data
            // rows are printed.
            for (int i = 0; i < VisibleRowCount; i++)
            {
                int handle = GetRowHandleByVisibleIndex(i);
                if (IsGroupRowHandle(handle))
                    continue;
                var row = new TableRow();
                foreach (GridColumn c in columns)
                {
                    object value = GetCellValue(handle, c);
                    // Alignment comes from the raw value type while the text comes from the
                    // display text, so a formatted number still prints right-aligned.
                    bool isNumber = value is decimal || value is double || value is float || value is int || value is long || value is short;
                    row.Cells.Add(PrintCell(GetCellDisplayText(handle, c), isNumber ? TextAlignment.Right : TextAlignment.Left));
                }
                group.Rows.Add(row);
            }

            // 열 합계(TotalSummary)
            var sums = columns.Select(c => TotalSummary.Where(i => i.FieldName == c.FieldName)
                .Select(i => SummaryText(i)).FirstOrDefault()).ToList();
            // sums holds one entry per visible column in header order, null where the column has
            // no Sum or Count item. The total row is added only when at least one entry has a
            // value.
            if (sums.Any(t => t != null))
            {
                var sumRow = new TableRow { FontWeight = FontWeights.Bold };
                if (_isSummaryRight)
                {
                    // Right mode joins "caption: value" pairs with four spaces into one cell
                    // spanning every column, for example "Qty: 12    Amount: 3,400".
                    var cell = PrintCell(string.Join("    ", columns.Select((c, n) => sums[n] == null ? null : Convert.ToString(c.HeaderCaption) + ": " + sums[n]).Where(t => t != null)), TextAlignment.Right);
                    cell.ColumnSpan = Math.Max(1, columns.Count);
                    sumRow.Cells.Add(cell);
                }
                else
                {
                    // Column mode puts one cell under each column in header order; null sums
                    // become empty cells through PrintCell.
                    foreach (string t in sums)
                        sumRow.Cells.Add(PrintCell(t, TextAlignment.Right));
                }
                group.Rows.Add(sumRow);
            }

            table.RowGroups.Add(group);
            doc.Blocks.Add(table);
            return doc;
        }

        /// <summary>보이는 행들의 합 또는 건수(합계 항목의 표시 형식으로). 그 밖의 종류는 null.</summary>
        private string SummaryText(GridSummaryItem _item)
        {
            // Any summary type other than Sum or Count yields null, which leaves that column's
            // total blank.
            if (_item.SummaryType != DevExpress.Data.SummaryItemType.Sum && _item.SummaryType != DevExpress.Data.SummaryItemType.Count)
                return null;
            decimal sum = 0m;
            int count = 0;
            // Recomputes over the same visible data rows the table prints, skipping group rows.
            for (int i = 0; i < VisibleRowCount; i++)
            {
                int handle = GetRowHandleByVisibleIndex(i);
                if (IsGroupRowHandle(handle)) continue;
                count++;
                object v = GetCellValue(handle, _item.FieldName);
                if (v != null && !(v is DBNull))
                {
                    decimal d;
                    // Each value is turned into text and parsed with the current culture; values
                    // that do not parse are skipped rather than failing.
                    if (decimal.TryParse(Convert.ToString(v), out d)) sum += d;
                }
            }
            // Count is boxed as int and Sum as decimal, so DisplayFormat is applied to the
            // matching type; for example "#,##0" turns a sum of 1234.4 into "1,234" under comma
            // grouping.
            object value = _item.SummaryType == DevExpress.Data.SummaryItemType.Count ? (object)count : sum;
            return string.IsNullOrEmpty(_item.DisplayFormat) ? Convert.ToString(value) : ((IFormattable)value).ToString(_item.DisplayFormat, null);
        }

        private static TableCell PrintCell(string _text, TextAlignment _alignment)
        {
            // Null text becomes an empty cell, so every row keeps one cell per column.
            return new TableCell(new Paragraph(new Run(_text ?? string.Empty)))
            {
                TextAlignment = _alignment,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0.5),
                Padding = new Thickness(2, 1, 2, 1),
            };
        }

        // ------------------------------------------------------------ 엑셀

        /// <summary>
        /// 보이는 열과 행을 엑셀 파일로 내보낸다. 저장 위치는 파일 저장 창에서 고르고(_fileName이 기본 이름),
        /// _isXlsx면 .xlsx, 아니면 .xls로 쓴다. _isOpenExcel이면 다 쓴 파일을 연다.
        /// _exportOptionsEx(XlsxExportOptionsEx/XlsExportOptionsEx)가 있으면 그 설정과 칸 꾸미기를 쓴다.
        /// 인쇄 허용, 소계 색, 칸 합치기, 밴드 머리글, 소수 표시, 제목 줄 값은 이 내보내기에서 쓰지 않는다.
        /// </summary>
        public bool ExportToExcel(bool _isSkipMsgBox, bool _isOpenExcel, bool _isXlsx, string _fileName,
            bool _isAllowPrinting, bool _isAllowSubTotalColor, bool _isMergeCells, bool _isShowBandsHeader, object _bandOptions,
            bool _isShowDecimalPlace, bool _isTitle, string _title, string _subTitle, bool _isXlsxFormat, object _exportOptionsEx)
        {
            // The extension is appended to _fileName for the default name, so a name that already
            // ends in one gets it twice.
            string ext = _isXlsx ? ".xlsx" : ".xls";
            var dlg = new SaveFileDialog
            {
                FileName = _fileName + ext,
                DefaultExt = ext,
                Filter = _isXlsx ? "Excel 통합 문서 (*.xlsx)|*.xlsx" : "Excel 97-2003 통합 문서 (*.xls)|*.xls",
            };
            // Cancelling the save dialog returns false with no message.
            if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                return false;

            try
            {
                // An options object of the other format, or of any other type, falls back to
                // default options for the chosen format.
                if (_isXlsx)
                    View.ExportToXlsx(dlg.FileName, _exportOptionsEx as XlsxExportOptions ?? new XlsxExportOptions());
                else
                    View.ExportToXls(dlg.FileName, _exportOptionsEx as XlsExportOptions ?? new XlsExportOptions());
            }
            catch (IOException ex)
            {
                // Only IOException is caught, for example a file held open elsewhere; it shows a
                // warning and returns false.
                MessageBox.Show("파일을 저장하지 못했습니다.\n" + ex.Message, "엑셀 내보내기", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // UseShellExecute opens the file with the program registered for its extension. When
            // the file is opened, no success message is shown.
            if (_isOpenExcel)
                Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
            else if (!_isSkipMsgBox)
                MessageBox.Show("엑셀 파일로 저장했습니다.\n" + dlg.FileName, "엑셀 내보내기", MessageBoxButton.OK, MessageBoxImage.Information);
            return true;
        }
    }
}
