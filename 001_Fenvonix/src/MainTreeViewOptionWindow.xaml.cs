/*
 * Lets the user choose which main menu tree items to hide. On load it reads the comma-separated
 * names from the config and walks the given TreeView recursively, adding one indented checkbox per
 * item, checked when its Name is listed and with the Name kept in Tag. Save gathers the names of
 * the checked boxes, writes them back comma-joined under the same key and closes with DialogResult
 * true. The tree itself is not changed here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;

namespace Fenvonix
{
    /// <summary>
    /// 메인 메뉴 트리에서 숨길 메뉴를 고른다. 고른 트리항목 이름들은 "TreeViewMenu_HiddenItems" 에 쉼표로 저장된다.
    /// </summary>
    public partial class MainTreeViewOptionWindow : Window
    {
        private IConfigManager m_cfgForm;
        private TreeView m_trvMenu;

        public MainTreeViewOptionWindow(IConfigManager _cfgForm, TreeView _trvMenu)
        {
            InitializeComponent();
            m_cfgForm = _cfgForm;
            m_trvMenu = _trvMenu;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty setting splits into a single empty string, so no named item is checked.
            string[] hiddenItems = m_cfgForm.GetValue("TreeViewMenu_HiddenItems", string.Empty).Split(',');
            AddItems(m_trvMenu.Items, 0, hiddenItems);
        }

        private void AddItems(ItemCollection _items, int _depth, string[] _hiddenItems)
        {
            // Every entry in the tree's Items must be a TreeViewItem for this cast to succeed.
            foreach (TreeViewItem item in _items)
            {
                CheckBox chk = new CheckBox
                {
                    Content = GetItemText(item),
                    Tag = item.Name,
                    IsChecked = _hiddenItems.Contains(item.Name),
                    Margin = new Thickness(_depth * 16, 1, 0, 1)
                };
                lstMenu.Items.Add(chk);

                // Children are added right after their parent, so the flat list keeps tree order.
                if (item.HasItems) AddItems(item.Items, _depth + 1, _hiddenItems);
            }
        }

        // 트리항목 머리글(StackPanel: 아이콘 + Label)의 글자
        private static object GetItemText(TreeViewItem _item)
        {
            // Uses the Label text inside a StackPanel header; any other header falls back to the
            // item's Name.
            StackPanel sp = _item.Header as StackPanel;
            Label lbl = (sp == null) ? null : sp.Children.OfType<Label>().FirstOrDefault();
            return (lbl == null) ? _item.Name : lbl.Content;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            List<string> hidden = new List<string>();
            foreach (CheckBox chk in lstMenu.Items)
            {
                // Tag holds the item Name set in AddItems, so saved entries match the names
                // compared on load.
                if (chk.IsChecked == true) hidden.Add(chk.Tag.ToString());
            }
            m_cfgForm.SetValue("TreeViewMenu_HiddenItems", string.Join(",", hidden));
            DialogResult = true;
        }
    }
}
