/*
 * Tests plain rules behind the grid control. GridLayoutRules turns a list of column layouts into
 * config text and back, and gives an empty list for empty or truncated text. SubTotalRows inserts
 * summary rows into a DataTable. AddMulti, AddSingle and AddGrand share one HashSet of summary
 * rows, so each later pass leaves earlier summary rows out of its sums.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MjWpfControls;
using Xunit;

namespace Fenvonix.Tests.MjWpfControls
{
    // MjDataGrid의 레이아웃 저장(MjSaveLayout/SetMjStyle)과 소계/합계 행 규칙
    public class GridLayoutRulesTests
    {
        [Fact]
        public void Layout_round_trips_through_config_text()
        {
            // The second column is hidden with VisibleIndex -1, and the first has a fractional
            // width, so the round trip must keep both.
            var cols = new List<ColumnLayout>
            {
                new ColumnLayout { FieldName = "code", Width = 80.5, VisibleIndex = 1, Visible = true },
                new ColumnLayout { FieldName = "name", Width = 120, VisibleIndex = -1, Visible = false },
            };
            List<ColumnLayout> back = GridLayoutRules.FromXml(GridLayoutRules.ToXml(cols));

            Assert.Equal(2, back.Count);
            Assert.Equal("code", back[0].FieldName);
            Assert.Equal(80.5, back[0].Width);
            Assert.Equal(1, back[0].VisibleIndex);
            Assert.False(back[1].Visible);
        }

        [Fact]
        public void Empty_or_broken_config_gives_no_layout()
        {
            Assert.Empty(GridLayoutRules.FromXml(""));
            // Truncated XML must give an empty list rather than an exception.
            Assert.Empty(GridLayoutRules.FromXml("<Layout><Column FieldName="));
        }
    }

    public class SubTotalRowsTests
    {
        /// <summary>
        /// Four rows: A/01 with 10 and 5, A/02 with 1, and B/01 with 7. The incomes total 23.
        /// </summary>
        static DataTable Book()
        {
            var dt = new DataTable();
            dt.Columns.Add("acntname", typeof(string));
            dt.Columns.Add("sdate", typeof(string));
            dt.Columns.Add("subname", typeof(string));
            dt.Columns.Add("income", typeof(decimal));
            dt.Rows.Add("A", "01", "x", 10m);
            dt.Rows.Add("A", "01", "y", 5m);
            dt.Rows.Add("A", "02", "z", 1m);
            dt.Rows.Add("B", "01", "w", 7m);
            return dt;
        }

        [Fact]
        public void Multi_subtotal_follows_each_group_with_sums_and_copied_fields()
        {
            DataTable dt = Book();
            var sums = new HashSet<DataRow>();
            // Grouping by acntname plus sdate gives three groups (A/01, A/02, B/01), hence 3 rows
            // added. The label goes into subname, and acntname is copied into each summary row.
            int n = SubTotalRows.AddMulti(dt, sums, new[] { "acntname", "sdate" }, new[] { "income" }, "[일계]", "subname",
                "", "", false, "", null, "", null, false, new[] { "acntname" });

            Assert.Equal(3, n);
            string[] order = dt.Rows.Cast<DataRow>().Select(r => r["subname"] + ":" + r["income"]).ToArray();
            // Each group is followed by its sum: A/01 is 10 + 5 = 15, A/02 is 1, B/01 is 7.
            Assert.Equal(new[] { "x:10", "y:5", "[일계]:15", "z:1", "[일계]:1", "w:7", "[일계]:7" }, order);
            Assert.Equal("A", dt.Rows[2]["acntname"]);
        }

        [Fact]
        public void Later_subtotals_and_grand_total_skip_earlier_summary_rows()
        {
            DataTable dt = Book();
            var sums = new HashSet<DataRow>();
            SubTotalRows.AddMulti(dt, sums, new[] { "acntname", "sdate" }, new[] { "income" }, "[일계]", "subname",
                "", "", false, "", null, "", null, false, new[] { "acntname" });
            // The AddMulti rows are in sums, so the A subtotal is 10 + 5 + 1 = 16, not 32 with the
            // day totals counted again. The label is joined onto the group value, giving "A [소계]".
            SubTotalRows.AddSingle(dt, sums, "acntname", new[] { "income" }, "[소계]", "", true);
            DataRow total = SubTotalRows.AddGrand(dt, sums, "acntname", new[] { "income" }, "[합계]");

            DataRow subA = dt.Rows.Cast<DataRow>().Single(r => (string)r["acntname"] == "A [소계]");
            Assert.Equal(16m, subA["income"]);
            // Indexes 0 to 4 hold x, y, the first day total, z and the second day total, so the A
            // subtotal lands at index 5.
            Assert.Equal(5, dt.Rows.IndexOf(subA));        // A 묶음(일계 포함) 바로 뒤
            // Only data rows count: 10 + 5 + 1 + 7 = 23.
            Assert.Equal(23m, total["income"]);
            Assert.Same(total, dt.Rows[dt.Rows.Count - 1]);
        }
    }
}
