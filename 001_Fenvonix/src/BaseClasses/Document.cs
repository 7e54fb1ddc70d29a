/*
 * Holds an ordered list of pages and a cursor marking the current page. The line, text, border and
 * image add methods all forward to whichever page the cursor points at, so a page must exist
 * before anything is added. AddPage inserts a blank page and moves the cursor onto it.
 * ClearAllPages empties every page, then the list, and resets the cursor to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenvonix.BaseClasses
{
    public class Document
    {
        private int currentPageIndex = 0;
        private List<Page> pageList = new List<Page>();

        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            // The setter does no range check, so an invalid index only fails later, when
            // CurrentPage is read.
            set { currentPageIndex = value; }
        }

        public Page CurrentPage
        {
            get
            {
                // On an empty document or with an out-of-range cursor, the list indexer throws
                // ArgumentOutOfRangeException.
                return pageList[currentPageIndex];
            }
        }

        public int PageCount
        {
            get { return pageList.Count; }
        }

        /// <summary>
        /// 페이지를 추가합니다.
        /// </summary>
        /// <param name="location">페이지의 위치</param>
        public void AddPage(int location)
        {
            Page page = new Page();
            // The location may be 0 through PageCount inclusive; with 3 pages, location 3 appends
            // at the end and location 0 puts the new page first.
            pageList.Insert(location, page);
            currentPageIndex = location;
        }

        /// <summary>
        /// 페이지에 선을 추가합니다.
        /// </summary>
        /// <param name="_Line">추가할 Object</param>
        public void AddLine(System.Windows.Shapes.Line _Line)
        {
            CurrentPage.AddLine(_Line);
        }


        /// <summary>
        /// 페이지에 글자를 추가합니다.
        /// </summary>
        /// <param name="_Text">추가할 TextBlock</param>
        public void AddText(System.Windows.Controls.TextBlock _Text)
        {
            CurrentPage.AddText(_Text);
        }

        /// <summary>
        /// 페이지에 테두리를 추가합니다.
        /// </summary>
        /// <param name="_Border">추가할 Border</param>
        public void AddBorder(System.Windows.Controls.Border _Border)
        {
            CurrentPage.AddBorder(_Border);
        }

        /// <summary>
        /// 페이지에 이미지를 추가합니다.
        /// </summary>
        /// <param name="_Image">추가할 Image</param>
        public void AddImage(System.Windows.Controls.Image _Image)
        {
            CurrentPage.AddImage(_Image);
        }

        public void ClearAllPages()
        {
            foreach (var page in pageList)
            {
                page.ClearAllObjects();
            }
            pageList.Clear();
            currentPageIndex = 0;
        }

        /// <summary>
        /// Returns the internal list itself, so callers that modify it change the document
        /// directly.
        /// </summary>
        public List<Page> PageList
        {
            get { return pageList; }
        }

        public Page GetPageAt(int index)
        {
            // Unlike CurrentPage, this gives an explicit ArgumentOutOfRangeException naming the
            // index parameter.
            if (index < 0 || index >= pageList.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            return pageList[index];
        }
    }
}
