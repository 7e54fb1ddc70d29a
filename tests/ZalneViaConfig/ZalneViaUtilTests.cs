/*
 * Checks three helpers: a recent list that keeps the newest entries first, byte length and cutting
 * that count a Korean letter as two bytes, and the numeric order of the OsKind values.
 */
using System.Collections.Generic;
using Xunit;
using ZalneVia;

namespace Fenvonix.Tests.ZalneViaConfig
{
    public class ZalneViaUtilTests
    {
        // LoginWindow: recent login IDs kept in Settings as one string
        [Fact]
        public void RecentIdsMoveToFrontAndSurviveSaving()
        {
            List<string> list = RecentListUtil.LoadList("kim|lee|park");
            RecentListUtil.Insert(list, "park");
            RecentListUtil.Insert(list, "choi");
            // Insert moves an existing entry to the front instead of adding a duplicate: park
            // leaves the end, then choi goes in front of it.
            Assert.Equal(new[] { "choi", "park", "kim", "lee" }, list);

            for (int i = 0; i < 20; i++) RecentListUtil.Insert(list, "user" + i);
            // After the 20 inserts above, the list is capped at MAX_COUNT with the newest entry
            // first, and GetString followed by LoadList reproduces it.
            Assert.Equal(RecentListUtil.MAX_COUNT, list.Count);
            Assert.Equal("user19", list[0]);

            Assert.Equal(list, RecentListUtil.LoadList(RecentListUtil.GetString(list)));
            Assert.Empty(RecentListUtil.LoadList(""));
        }

        // ModETax_OpenNet: length limits and SMS text cut count Korean letters as 2 bytes
        [Fact]
        public void KoreanCountsTwoBytesAndCutNeverSplitsALetter()
        {
            Assert.Equal(7, StringUtil.GetKoreanLength("AB한글C"));
            // A, B and 한 take 4 bytes. Adding 글 would make 6, which is over the limit of 5, so the
            // cut stops before it.
            Assert.Equal("AB한", StringUtil.GetWordByByte("AB한글C", 5));
            Assert.Equal("AB한글", StringUtil.GetWordByByte("AB한글C", 6));
            Assert.Equal("", StringUtil.GetWordByByte(null, 10));
        }

        // LoginWindow warns when (int)GVar.MyPC.OS < 80: XP and older only
        [Fact]
        public void OsKindBelow80IsWindowsXpOrOlder()
        {
            Assert.True((int)MyPC.OsKind.WinXP < 80);
            Assert.True((int)MyPC.OsKind.Win2003 < 80);
            Assert.False((int)MyPC.OsKind.WinVista < 80);
            Assert.False((int)MyPC.OsKind.Win10 < 80);
        }
    }
}
