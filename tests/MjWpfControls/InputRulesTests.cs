/*
 * Tests the text rules used by the numeric, masked and date inputs. NumberRules parses and formats
 * grouped numbers, checks typed characters, steps integer text and builds grid format strings.
 * TextRules checks company numbers, applies length masks and builds the empty-input message.
 * DateRules turns edit values into dates and month ranges. Every call is static on plain values,
 * so no control is created.
 */
using System;
using MjWpfControls;
using Xunit;

namespace Fenvonix.Tests.MjWpfControls
{
    // MjNumericBox / NumericUpDownTextBox / MjTextBox / MjTextBoxMaskBehavior 가 쓰는 글자 규칙
    public class NumberRulesTests
    {
        [Fact]
        public void Value_reads_formatted_text_and_falls_back_to_zero()
        {
            // Commas are read as group separators and the fraction is kept.
            Assert.Equal(1234567.5m, NumberRules.ParseValue("1,234,567.5"));
            Assert.Equal(-300m, NumberRules.ParseValue("-300"));
            Assert.Equal(0m, NumberRules.ParseValue(""));
            // Text that is not a number gives 0 instead of throwing.
            Assert.Equal(0m, NumberRules.ParseValue("abc"));
        }

        [Fact]
        public void Format_groups_thousands_and_rounds_to_decimal_places()
        {
            // With 0 places, "15000.0000" loses its fraction and gains a group separator.
            Assert.Equal("15,000", NumberRules.Format("15000.0000", 0));
            // 1234.567 rounded to 2 places is 1234.57, then grouped.
            Assert.Equal("1,234.57", NumberRules.Format("1234.567", 2));
            Assert.Equal("0", NumberRules.Format("0", 2));          // 0은 "0" 그대로(끝의 0을 쓰지 않음)
            Assert.Equal("1.8", NumberRules.Format("1.8", -1));      // 자리를 정하지 않으면 소수를 그대로
            Assert.Equal("-", NumberRules.Format("-", 0));           // 숫자가 아니면 그대로
        }

        [Fact]
        public void Only_number_characters_are_accepted()
        {
            Assert.True(NumberRules.IsNumberInput("-1,234.5"));
            Assert.False(NumberRules.IsNumberInput("1a"));
        }

        [Fact]
        public void Up_down_step_keeps_padding_and_stops_at_zero()
        {
            // The input's width is kept, so "00" plus 1 is "01". A wider result grows ("9" to
            // "10"), stepping down stops at "0", and empty text counts as 0.
            Assert.Equal("01", NumberRules.StepInteger("00", 1));
            Assert.Equal("0", NumberRules.StepInteger("0", -1));
            Assert.Equal("10", NumberRules.StepInteger("9", 1));
            Assert.Equal("1", NumberRules.StepInteger("", 1));
        }
    }

    public class TextRulesTests
    {
        [Fact]
        public void Company_number_accepts_letters_only_when_over_comp_sn()
        {
            // Without the flag only digits and hyphens pass. With it letters pass too, but other
            // symbols such as '#' still fail.
            Assert.True(TextRules.IsCompSnText("123-45-67890", false));
            Assert.False(TextRules.IsCompSnText("AB12", false));
            Assert.True(TextRules.IsCompSnText("AB12-9", true));
            Assert.False(TextRules.IsCompSnText("12#", true));
        }

        [Fact]
        public void Mask_upper_cases_cuts_and_inserts_delimiters()
        {
            // The bracketed list gives the length of each group between delimiters.
            int[] groups = TextRules.ParseMaskLength("[6,4,2]");
            Assert.Equal(new[] { 6, 4, 2 }, groups);
            // The 15 characters are cut to 6 + 4 + 2 = 12 and split into groups: "261213-0001-02".
            Assert.Equal("261213-0001-02", TextRules.ApplyMask("261213000102999", "CU", "-", groups));
            // Text that already has its delimiter and is shorter than the full mask is left as
            // typed.
            Assert.Equal("261213-00", TextRules.ApplyMask("261213-00", "CU", "-", groups));
            // A single group of 12 inserts no delimiter, and "CU" upper-cases the letters.
            Assert.Equal("ABC", TextRules.ApplyMask("abc", "CU", "-", TextRules.ParseMaskLength("[12]")));
        }

        [Fact]
        public void Empty_control_check()
        {
            Assert.True(TextRules.IsBlank("  "));
            Assert.Equal("코드을(를) 입력하세요.", TextRules.EmptyInputMessage("코드"));
        }
    }

    public class DateRulesTests
    {
        [Fact]
        public void Edit_value_is_read_as_a_date_without_time()
        {
            // Strings and DateTime values are both accepted and the time of day is dropped. Null,
            // DBNull and empty give null, while unparseable text throws FormatException.
            Assert.Equal(new DateTime(2026, 12, 13), DateRules.ToDate("2026-12-13"));
            Assert.Equal(new DateTime(2026, 12, 13), DateRules.ToDate(new DateTime(2026, 12, 13, 15, 30, 0)));
            Assert.Null(DateRules.ToDate(null));
            Assert.Null(DateRules.ToDate(DBNull.Value));
            Assert.Null(DateRules.ToDate(""));
            Assert.Throws<FormatException>(() => DateRules.ToDate("not a date"));
        }

        [Fact]
        public void Date_text_is_iso_day()
        {
            // The date is written as year-month-day, and null gives an empty string.
            Assert.Equal("2026-01-05", DateRules.ToText(new DateTime(2026, 1, 5, 10, 0, 0)));
            Assert.Equal(string.Empty, DateRules.ToText(null));
        }

        [Fact]
        public void This_month_runs_from_first_to_last_day()
        {
            DateTime first, last;
            // 2028 is a leap year, so February runs to the 29th.
            DateRules.ThisMonth(new DateTime(2028, 2, 17), out first, out last);
            Assert.Equal(new DateTime(2028, 2, 1), first);
            Assert.Equal(new DateTime(2028, 2, 29), last);
        }
    }
}

namespace Fenvonix.Tests.MjWpfControls
{
    public class GridFormatTests
    {
        [Fact]
        public void Number_column_format_fixes_decimals_and_can_blank_zero()
        {
            // Invariant culture keeps the comma and dot independent of the machine's settings.
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            string fmt = NumberRules.GridDisplayFormat(2, true);
            Assert.Equal("1,234.50", 1234.5m.ToString(fmt, ci));
            string noZero = NumberRules.GridDisplayFormat(0, false);
            // With false as the second argument, zero formats as empty text; negative values still
            // show a minus sign and grouping.
            Assert.Equal("", 0m.ToString(noZero, ci));
            Assert.Equal("-1,000", (-1000m).ToString(noZero, ci));
            // The value 10 shows as 10.00%, so the number is displayed as it is, not scaled by
            // 100.
            Assert.Equal("10.00%", 10m.ToString(NumberRules.GridPercentFormat(2), ci));
        }
    }
}
