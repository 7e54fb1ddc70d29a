/*
 * Search box for manage screens, made of a combo of SearchItem fields and a text box, which
 * together produce one SQL condition string. Setting fills the combo, restores the last chosen
 * index from the config store and then links the store. After that, every selection change is
 * saved. Pressing Enter raises Query, and handlers then call GetSQL. GetSQL returns an empty
 * string when no item is selected or the text is blank. Otherwise it builds an equality test or a
 * LIKE pattern through MakeCondition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;

namespace Fenvonix.UserControls
{
    /// <summary>
    /// 관리 화면의 검색 상자: 검색 항목을 고르고 검색어를 넣으면 WHERE 조건(GetSQL)을 만든다.
    /// 검색어에서 Enter 를 누르면 Query 가 일어난다. 고른 항목은 화면 설정에 저장한다.
    /// </summary>
    public class SearchManageBox : UserControl
    {
        public const string KEY_ITEM = "검색항목";

        /// <summary>
        /// 검색 항목. _isExact 면 값이 같은 자료(숫자 코드 등), 아니면 검색어를 포함하는 자료를 찾는다.
        /// </summary>
        public class SearchItem
        {
            public string Field { get; private set; }
            public string Title { get; private set; }
            public bool IsExact { get; private set; }

            public SearchItem(string _field, string _title, bool _isExact = true)
            {
                Field = _field;
                Title = _title;
                IsExact = _isExact;
            }

            public override string ToString()
            {
                return Title;
            }
        }

        private readonly ComboBox m_cmb;
        private readonly TextBox m_txt;
        private IConfigManager m_cfg;

        /// <summary>
        /// 검색어에서 Enter 를 눌렀을 때
        /// </summary>
        public event EventHandler Query;

        public SearchManageBox()
        {
            m_cmb = new ComboBox { MinWidth = 80, Margin = new Thickness(0, 0, 4, 0) };
            m_txt = new TextBox { MinWidth = 120, VerticalContentAlignment = VerticalAlignment.Center };

            var panel = new DockPanel();
            DockPanel.SetDock(m_cmb, Dock.Left);
            panel.Children.Add(m_cmb);
            panel.Children.Add(m_txt);
            Content = panel;

            m_cmb.SelectionChanged += (s, e) =>
            {
                // Only a real selection is saved. The -1 index raised when the items are cleared
                // is skipped.
                if (m_cfg != null && m_cmb.SelectedIndex >= 0)
                    m_cfg.SetValue(KEY_ITEM, m_cmb.SelectedIndex.ToString());
            };
            m_txt.KeyDown += (s, e) =>
            {
                // Query carries no data; subscribers read the input through GetSQL or SearchText.
                if (e.Key == Key.Enter) Query?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// 검색 항목을 채우고, 저장된 항목(없으면 _defaultIndex)을 고른다.
        /// </summary>
        public void Setting(System.Collections.IEnumerable _items, int _defaultIndex, IConfigManager _cfg)
        {
            // The store is detached while the combo is refilled and a selection is made. This
            // keeps the SelectionChanged handler from writing the interim index back as the saved
            // item. It is linked again only at the end.
            m_cfg = null;
            m_cmb.Items.Clear();
            // Each element must be a SearchItem; any other type makes the cast in this foreach
            // throw.
            foreach (SearchItem item in _items) m_cmb.Items.Add(item);

            int index = _defaultIndex;
            if (_cfg != null)
            {
                int saved;
                if (int.TryParse(_cfg.GetValue(KEY_ITEM, _defaultIndex.ToString()), out saved)) index = saved;
            }
            // An out-of-range index falls back to the first item, or to no selection when the list
            // is empty. For example, a saved 5 with three items selects 0.
            if (index < 0 || index >= m_cmb.Items.Count) index = (m_cmb.Items.Count > 0) ? 0 : -1;
            m_cmb.SelectedIndex = index;
            m_cfg = _cfg;
        }

        public string SearchText
        {
            get { return m_txt.Text; }
            set { m_txt.Text = value; }
        }

        /// <summary>
        /// 검색어가 없으면 true
        /// </summary>
        public bool IsEmpty()
        {
            // Also true when nothing is selected, which makes GetSQL return an empty string.
            return string.IsNullOrWhiteSpace(m_txt.Text) || !(m_cmb.SelectedItem is SearchItem);
        }

        /// <summary>
        /// 고른 항목과 검색어로 만든 조건 (예: a.name LIKE '%부품%')
        /// </summary>
        public string GetSQL()
        {
            var item = m_cmb.SelectedItem as SearchItem;
            if (item == null || IsEmpty()) return string.Empty;
            return MakeCondition(item, m_txt.Text.Trim());
        }

        public static string MakeCondition(SearchItem _item, string _text)
        {
            // Backslashes and single quotes are doubled for use inside a quoted SQL literal, so
            // O'Brien becomes O''Brien.
            string escaped = _text.Replace("\\", "\\\\").Replace("'", "''");
            if (_item.IsExact)
            {
                double d;
                // Exact items compare as numbers when the raw text parses under the invariant
                // culture. For example, 007 gives Field = 7 without quotes. Because
                // NumberStyles.Any is used, 1,000 also parses as 1000. Text that does not parse is
                // compared as a quoted string.
                if (double.TryParse(_text, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                    return string.Format("{0} = {1}", _item.Field, d.ToString(CultureInfo.InvariantCulture));
                return string.Format("{0} = '{1}'", _item.Field, escaped);
            }
            // For partial matches, % and _ get a backslash so they match literally, and the text
            // is then wrapped in % on both sides. For example, 50% becomes LIKE '%50\%%'.
            escaped = escaped.Replace("%", "\\%").Replace("_", "\\_");
            return string.Format("{0} LIKE '%{1}%'", _item.Field, escaped);
        }
    }
}
