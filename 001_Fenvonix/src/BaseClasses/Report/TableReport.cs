/*
 * Lays out a printable table report from one master DataTable and one detail DataTable. Subclasses
 * supply only the title and the label-to-column arrays. CreatePages splits the detail rows into
 * pages of RowsPerPage rows. Each page is a StackPanel holding the title, the detail table and a
 * page counter, plus the header fields on the first page and the total fields on the last. Every
 * printed value passes through FormatValue, which blanks missing columns and nulls and formats
 * dates and numbers. Only the first master row is ever read.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraReports.UI;

namespace Fenvonix.BaseClasses.Report
{
    /// <summary>
    /// 표 형식 출력물: 제목, 머리 항목(마스터 첫 행), 내역 표(디테일 행), 합계 항목(마스터 첫 행).
    /// 내역이 한 쪽에 다 들어가지 않으면 다음 쪽으로 넘기고, 합계는 마지막 쪽에 찍는다.
    /// 각 항목은 { 제목, 컬럼명 } 쌍이고, 테이블에 없는 컬럼은 빈칸으로 찍는다.
    /// </summary>
    public abstract class TableReport : XtraReport
    {
        /// <summary>
        /// Fixed number of detail rows per page. Changing it changes the page count and the detail
        /// row ranges together.
        /// </summary>
        private const int RowsPerPage = 30;

        private readonly DataTable m_dtMaster;
        private readonly DataTable m_dtDetail;

        protected TableReport(DataTable _dtMaster, DataTable _dtDetail)
        {
            m_dtMaster = _dtMaster;
            m_dtDetail = _dtDetail;
        }

        protected abstract string ReportTitle { get; }
        protected abstract string[,] HeaderFields { get; }
        protected abstract string[,] DetailColumns { get; }
        /// <summary>
        /// The default has zero rows, so reports that do not override it get an empty grid on the
        /// last page.
        /// </summary>
        protected virtual string[,] TotalFields { get { return new string[0, 2]; } }

        protected override void CreatePages()
        {
            // With no master table, or one with no rows, the header and total grids still print
            // their labels but with blank values.
            DataRow master = (m_dtMaster != null && m_dtMaster.Rows.Count > 0) ? m_dtMaster.Rows[0] : null;
            int rowCount = m_dtDetail == null ? 0 : m_dtDetail.Rows.Count;
            // Rounds up and always yields at least one page. 61 rows give (61+29)/30 = 3 pages,
            // and 0 rows give 1 page.
            int pageCount = Math.Max(1, (rowCount + RowsPerPage - 1) / RowsPerPage);

            for (int page = 0; page < pageCount; page++)
            {
                StackPanel panel = new StackPanel();
                panel.Children.Add(new TextBlock
                {
                    Text = ReportTitle,
                    FontSize = 22,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 12)
                });

                // On a single-page report, this block and the totals block below both run, so one
                // page carries both the header and the totals.
                if (page == 0)
                {
                    panel.Children.Add(FieldGrid(HeaderFields, master));
                }

                // Page 2 of 3 with 61 rows covers rows 30 to 59, and page 3 covers rows 60 to 60.
                // The end is capped at rowCount.
                panel.Children.Add(DetailGrid(page * RowsPerPage, Math.Min(rowCount, (page + 1) * RowsPerPage)));

                if (page == pageCount - 1)
                {
                    panel.Children.Add(FieldGrid(TotalFields, master));
                }

                // The counter is 1-based, so the second of three pages prints "2 / 3".
                panel.Children.Add(new TextBlock
                {
                    Text = string.Format("{0} / {1}", page + 1, pageCount),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 8, 0, 0)
                });

                AddPage(panel);
            }
        }

        private Grid FieldGrid(string[,] _fields, DataRow _row)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 4, 0, 8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            for (int i = 0; i < _fields.GetLength(0); i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                AddCell(grid, i, 0, _fields[i, 0], FontWeights.Bold, TextAlignment.Left);
                // Column 0 holds the bold label, and column 1 holds the formatted value from the
                // first master row.
                AddCell(grid, i, 1, _row == null ? string.Empty : FormatValue(_row, _fields[i, 1]), FontWeights.Normal, TextAlignment.Left);
            }
            return grid;
        }

        private Grid DetailGrid(int _start, int _end)
        {
            string[,] cols = DetailColumns;
            Grid grid = new Grid { Margin = new Thickness(0, 4, 0, 4) };
            for (int c = 0; c < cols.GetLength(0); c++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            // Grid row 0 is always the header, so it prints even when the page has no detail rows.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < cols.GetLength(0); c++)
            {
                AddCell(grid, 0, c, cols[c, 0], FontWeights.Bold, TextAlignment.Center);
            }

            for (int r = _start; r < _end; r++)
            {
                DataRow row = m_dtDetail.Rows[r];
                // Data rows start at grid row 1. Detail row 35 on a page starting at 30 lands in
                // grid row 6.
                int gridRow = r - _start + 1;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                for (int c = 0; c < cols.GetLength(0); c++)
                {
                    object value = row.Table.Columns.Contains(cols[c, 1]) ? row[cols[c, 1]] : null;
                    // Only boxed numeric values are right-aligned. A numeric string such as
                    // "12000" is formatted with separators but stays left-aligned.
                    TextAlignment align = IsNumber(value) ? TextAlignment.Right : TextAlignment.Left;
                    AddCell(grid, gridRow, c, FormatValue(row, cols[c, 1]), FontWeights.Normal, align);
                }
            }
            return grid;
        }

        private static void AddCell(Grid _grid, int _row, int _col, string _text, FontWeight _weight, TextAlignment _align)
        {
            TextBlock cell = new TextBlock
            {
                Text = _text,
                FontWeight = _weight,
                TextAlignment = _align,
                Padding = new Thickness(4, 1, 4, 1)
            };
            Grid.SetRow(cell, _row);
            Grid.SetColumn(cell, _col);
            _grid.Children.Add(cell);
        }

        private static bool IsNumber(object _value)
        {
            // byte and the unsigned integer types are not in this list, so their values are
            // neither right-aligned nor formatted with separators.
            return _value is int || _value is long || _value is short || _value is sbyte || _value is decimal || _value is double || _value is float;
        }

        /// <summary>숫자는 천 단위 구분, 날짜는 yyyy-MM-dd, 숫자 문자열(합계 컬럼)도 천 단위 구분</summary>
        private static string FormatValue(DataRow _row, string _column)
        {
            // A missing column or a DBNull value prints as an empty cell.
            if (!_row.Table.Columns.Contains(_column) || _row[_column] == DBNull.Value)
                return string.Empty;

            object value = _row[_column];
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd");
            if (IsNumber(value))
                return Convert.ToDecimal(value).ToString("#,##0.##");

            string text = value.ToString();
            decimal number;
            // Only string values are parsed, using the current culture. "12000" becomes "12,000",
            // and text such as "A-1" is printed as is.
            if (value is string && decimal.TryParse(text, out number))
                return number.ToString("#,##0.##");
            return text;
        }
    }
}
