// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraPrinting.Page and PageList): not served by any registry here.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Documents;

namespace DevExpress.XtraPrinting
{
    /// <summary>One printed page of a report: a fixed page of the paper's size.</summary>
    public class Page
    {
        internal Page(FixedPage visual)
        {
            Visual = visual;
        }

        internal FixedPage Visual { get; private set; }
    }

    /// <summary>The pages of a report, in print order.</summary>
    public class PageList : Collection<Page>
    {
        /// <summary>Appends the pages (for example another report's pages, to print them together).</summary>
        public void AddRange(IEnumerable<Page> pages)
        {
            foreach (Page page in new List<Page>(pages))
            {
                Add(page);
            }
        }
    }
}
