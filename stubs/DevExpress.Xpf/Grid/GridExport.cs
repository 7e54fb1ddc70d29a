// Stand-in for DevExpress WPF 15.2 (the Excel export of a grid view): not served by any registry here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using DevExpress.Export;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Writes the shown columns (headers first) and shown rows of a view to Excel: .xlsx as an Office Open
    /// XML workbook, .xls as an Excel 2003 XML workbook. Numbers stay numbers; other values are written as
    /// the text the cell shows. The ...OptionsEx CustomizeCell handlers may colour each data cell's text.
    /// </summary>
    static class GridExport
    {
        sealed class Cell
        {
            public object Value;
            public string Text;
            public Color FontColor;
        }

        static List<string> Headers(DataViewBase view)
        {
            return view.VisibleColumns.Select(c => Convert.ToString(c.HeaderCaption, CultureInfo.CurrentCulture)).ToList();
        }

        static List<List<Cell>> Rows(DataViewBase view, Action<CustomizeCellEventArgs> customize)
        {
            var grid = view.GridOwner;
            var columns = view.VisibleColumns;
            var rows = new List<List<Cell>>();
            if (grid == null)
                return rows;
            for (int handle = 0; handle < grid.ShownCount; handle++)
            {
                var cells = new List<Cell>();
                foreach (var column in columns)
                {
                    object value = grid.GetCellValue(handle, column);
                    var cell = new Cell { Value = value, Text = grid.DisplayText(handle, column, value), FontColor = Color.Empty };
                    if (customize != null)
                    {
                        var args = new CustomizeCellEventArgs(grid.GetListIndexByRowHandle(handle));
                        customize(args);
                        // Only the font colour of the handler's formatting reaches the file.
                        // DevExpress also applies the other formatting a CustomizeCell handler
                        // sets, such as the back colour or bold text.
                        cell.FontColor = args.Formatting.Font.Color;
                    }
                    cells.Add(cell);
                }
                rows.Add(cells);
            }
            return rows;
        }

        static bool IsNumeric(Cell cell)
        {
            return cell.Value != null && ValueComparer.IsNumber(cell.Value) && cell.Text.Length > 0
                && decimal.TryParse(cell.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out _);
        }

        static string Number(Cell cell)
        {
            return Convert.ToDecimal(cell.Value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        static string Esc(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }

        static string ColumnName(int index)
        {
            string name = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
                name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }

        /// <summary>
        /// Of the options, only ShowGridLines is read, the sheet is always named Sheet1, and only
        /// headers and data rows are written. DevExpress's data-aware export also honours the other
        /// options, such as the sheet name, and writes group rows and total summaries.
        /// </summary>
        public static void WriteXlsx(DataViewBase view, string path, XlsxExportOptions options)
        {
            var ex = options as XlsxExportOptionsEx;
            var headers = Headers(view);
            var rows = Rows(view, ex == null ? (Action<CustomizeCellEventArgs>)null : ex.RaiseCustomizeCell);
            var colors = rows.SelectMany(r => r).Select(c => c.FontColor).Where(c => !c.IsEmpty).Distinct().ToList();

            var sheet = new StringBuilder();
            sheet.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            sheet.Append("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">");
            sheet.AppendFormat("<sheetViews><sheetView workbookViewId=\"0\" showGridLines=\"{0}\"/></sheetViews>", options == null || options.ShowGridLines ? 1 : 0);
            sheet.Append("<sheetData>");
            sheet.Append("<row r=\"1\">");
            for (int c = 0; c < headers.Count; c++)
                sheet.AppendFormat("<c r=\"{0}1\" t=\"inlineStr\" s=\"1\"><is><t>{1}</t></is></c>", ColumnName(c), Esc(headers[c]));
            sheet.Append("</row>");
            for (int r = 0; r < rows.Count; r++)
            {
                sheet.AppendFormat("<row r=\"{0}\">", r + 2);
                for (int c = 0; c < rows[r].Count; c++)
                {
                    var cell = rows[r][c];
                    string reference = ColumnName(c) + (r + 2);
                    string style = cell.FontColor.IsEmpty ? string.Empty : " s=\"" + (colors.IndexOf(cell.FontColor) + 2) + "\"";
                    // Values that are not numbers, dates among them, are written as the cell's
                    // shown text. DevExpress's data-aware export keeps a date as a date value in
                    // the cell.
                    if (IsNumeric(cell))
                        sheet.AppendFormat("<c r=\"{0}\"{1}><v>{2}</v></c>", reference, style, Number(cell));
                    else
                        sheet.AppendFormat("<c r=\"{0}\" t=\"inlineStr\"{1}><is><t xml:space=\"preserve\">{2}</t></is></c>", reference, style, Esc(cell.Text));
                }
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");

            var styles = new StringBuilder();
            styles.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            styles.Append("<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">");
            styles.AppendFormat("<fonts count=\"{0}\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font><font><b/><sz val=\"11\"/><name val=\"Calibri\"/></font>", colors.Count + 2);
            foreach (var color in colors)
                styles.AppendFormat("<font><sz val=\"11\"/><color rgb=\"FF{0:X2}{1:X2}{2:X2}\"/><name val=\"Calibri\"/></font>", color.R, color.G, color.B);
            styles.Append("</fonts><fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>");
            styles.Append("<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>");
            styles.Append("<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>");
            styles.AppendFormat("<cellXfs count=\"{0}\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/><xf numFmtId=\"0\" fontId=\"1\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/>", colors.Count + 2);
            for (int i = 0; i < colors.Count; i++)
                styles.AppendFormat("<xf numFmtId=\"0\" fontId=\"{0}\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/>", i + 2);
            styles.Append("</cellXfs></styleSheet>");

            if (File.Exists(path))
                File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Add(zip, "[Content_Types].xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/></Types>");
                Add(zip, "_rels/.rels",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add(zip, "xl/workbook.xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" " +
                    "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Add(zip, "xl/_rels/workbook.xml.rels",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/>" +
                    "<Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/></Relationships>");
                Add(zip, "xl/worksheets/sheet1.xml", sheet.ToString());
                Add(zip, "xl/styles.xml", styles.ToString());
            }
        }

        static void Add(ZipArchive zip, string name, string content)
        {
            var entry = zip.CreateEntry(name);
            using (var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
                writer.Write(content);
        }

        /// <summary>
        /// For .xls, DevExpress writes a binary Excel 97-2003 workbook. This stub writes an Excel
        /// 2003 XML spreadsheet under that name instead.
        /// </summary>
        public static void WriteXls(DataViewBase view, string path, XlsExportOptions options)
        {
            var ex = options as XlsExportOptionsEx;
            var headers = Headers(view);
            var rows = Rows(view, ex == null ? (Action<CustomizeCellEventArgs>)null : ex.RaiseCustomizeCell);
            var colors = rows.SelectMany(r => r).Select(c => c.FontColor).Where(c => !c.IsEmpty).Distinct().ToList();

            var xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><?mso-application progid=\"Excel.Sheet\"?>");
            xml.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
            xml.Append("<Styles><Style ss:ID=\"h\"><Font ss:Bold=\"1\"/></Style>");
            for (int i = 0; i < colors.Count; i++)
                xml.AppendFormat("<Style ss:ID=\"c{0}\"><Font ss:Color=\"#{1:X2}{2:X2}{3:X2}\"/></Style>", i, colors[i].R, colors[i].G, colors[i].B);
            xml.Append("</Styles><Worksheet ss:Name=\"Sheet1\"><Table><Row>");
            foreach (var header in headers)
                xml.AppendFormat("<Cell ss:StyleID=\"h\"><Data ss:Type=\"String\">{0}</Data></Cell>", Esc(header));
            xml.Append("</Row>");
            foreach (var row in rows)
            {
                xml.Append("<Row>");
                foreach (var cell in row)
                {
                    string style = cell.FontColor.IsEmpty ? string.Empty : " ss:StyleID=\"c" + colors.IndexOf(cell.FontColor) + "\"";
                    if (IsNumeric(cell))
                        xml.AppendFormat("<Cell{0}><Data ss:Type=\"Number\">{1}</Data></Cell>", style, Number(cell));
                    else
                        xml.AppendFormat("<Cell{0}><Data ss:Type=\"String\">{1}</Data></Cell>", style, Esc(cell.Text));
                }
                xml.Append("</Row>");
            }
            xml.Append("</Table>");
            xml.AppendFormat("<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">{0}</WorksheetOptions>", options == null || options.ShowGridLines ? string.Empty : "<DoNotDisplayGridlines/>");
            xml.Append("</Worksheet></Workbook>");
            File.WriteAllText(path, xml.ToString(), new UTF8Encoding(false));
        }
    }
}
