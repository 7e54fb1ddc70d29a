// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.DocumentGroup and ClosePageButtonShowMode): not served by any registry here.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Where a document group shows close buttons.</summary>
    public enum ClosePageButtonShowMode
    {
        Default,
        InAllTabPageHeaders
    }

    /// <summary>
    /// Shows its documents as tabs: a tab strip on top and the selected document below. Every
    /// document stays in the visual tree (the others are collapsed), so a screen is loaded once
    /// and keeps its state while another tab is in front (TabContentCacheMode.CacheAllTabs).
    /// </summary>
    public class DocumentGroup : LayoutGroup
    {
        private readonly TabControl m_tabs = new TabControl();
        private readonly System.Windows.Controls.Grid m_documents = new System.Windows.Controls.Grid();
        private bool m_inserting;

        public DocumentGroup()
        {
            m_tabs.VerticalAlignment = VerticalAlignment.Top;
            m_tabs.SelectionChanged += OnTabSelectionChanged;
            DockPanel.SetDock(m_tabs, Dock.Top);
            DockPanel root = new DockPanel();
            root.Children.Add(m_tabs);
            root.Children.Add(m_documents);
            Content = root;
        }

        public TabContentCacheMode TabContentCacheMode { get; set; }

        public ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }

        /// <summary>Index of the tab in front, -1 when the group is empty.</summary>
        public int SelectedTabIndex
        {
            get { return m_tabs.SelectedIndex; }
        }

        internal void Select(BaseLayoutItem item)
        {
            int index = Items.IndexOf(item);
            if (index >= 0) m_tabs.SelectedIndex = index;
        }

        protected override void OnItemInserted(int index, BaseLayoutItem item)
        {
            m_documents.Children.Add(item);
            item.Visibility = Visibility.Collapsed;
            // A tab the control selects by itself while being filled is shown, not activated:
            // the caller activates the new document once it is set up.
            m_inserting = true;
            try
            {
                m_tabs.Items.Insert(index, new TabItem { Header = CreateHeader(item), Tag = item });
            }
            finally
            {
                m_inserting = false;
            }
        }

        protected override void OnItemRemoved(BaseLayoutItem item)
        {
            m_documents.Children.Remove(item);
            for (int i = 0; i < m_tabs.Items.Count; i++)
            {
                if (((TabItem)m_tabs.Items[i]).Tag == item)
                {
                    m_tabs.Items.RemoveAt(i);
                    // The neighbouring tab comes to front (and becomes active).
                    if (m_tabs.SelectedIndex < 0 && m_tabs.Items.Count > 0)
                        m_tabs.SelectedIndex = System.Math.Min(i, m_tabs.Items.Count - 1);
                    break;
                }
            }
        }

        private object CreateHeader(BaseLayoutItem item)
        {
            TextBlock caption = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            caption.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Caption") { Source = item });
            if (ClosePageButtonShowMode != ClosePageButtonShowMode.InAllTabPageHeaders)
            {
                return caption;
            }
            Button close = new Button
            {
                Content = "\u00D7",
                Margin = new Thickness(6, 0, 0, 0),
                Padding = new Thickness(3, 0, 3, 0),
                ToolTip = XtraLocalizer<DockingStringId>.GetText(DockingStringId.ControlButtonClose)
            };
            close.Click += (s, e) =>
            {
                DockLayoutManager manager = item.GetDockLayoutManager();
                if (manager != null) manager.DockController.Close(item);
            };
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(caption);
            header.Children.Add(close);
            return header;
        }

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selectors inside the documents bubble their SelectionChanged through here too.
            if (e.OriginalSource != m_tabs) return;
            TabItem tab = m_tabs.SelectedItem as TabItem;
            BaseLayoutItem selected = tab != null ? (BaseLayoutItem)tab.Tag : null;
            foreach (UIElement document in m_documents.Children)
            {
                document.Visibility = document == selected ? Visibility.Visible : Visibility.Collapsed;
            }
            DockLayoutManager manager = GetDockLayoutManager();
            if (selected != null && manager != null && !m_inserting)
            {
                manager.DockController.Activate(selected);
            }
        }
    }
}
