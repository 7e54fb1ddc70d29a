// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.LayoutGroup): not served by any registry here.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// A group of layout items. A plain group (such as the layout root) shows its items side by
    /// side; DocumentGroup shows them as tabs.
    /// </summary>
    public class LayoutGroup : BaseLayoutItem
    {
        private readonly List<BaseLayoutItem> m_items = new List<BaseLayoutItem>();
        private UniformGrid m_host;

        /// <summary>Set on the group that is a manager's LayoutRoot.</summary>
        internal DockLayoutManager Manager { get; set; }

        internal IList<BaseLayoutItem> Items
        {
            get { return m_items; }
        }

        public bool HasVisibleItems
        {
            // Every item of a group is shown, side by side or as a tab.
            get { return m_items.Count > 0; }
        }

        public void Add(BaseLayoutItem item)
        {
            Insert(m_items.Count, item);
        }

        public void Insert(int index, BaseLayoutItem item)
        {
            if (index < 0) index = 0;
            if (index > m_items.Count) index = m_items.Count;
            m_items.Insert(index, item);
            item.Parent = this;
            OnItemInserted(index, item);
        }

        internal void Remove(BaseLayoutItem item)
        {
            if (!m_items.Remove(item)) return;
            item.Parent = null;
            OnItemRemoved(item);
        }

        protected virtual void OnItemInserted(int index, BaseLayoutItem item)
        {
            if (m_host == null)
            {
                m_host = new UniformGrid { Rows = 1 };
                Content = m_host;
            }
            m_host.Children.Insert(index, item);
        }

        protected virtual void OnItemRemoved(BaseLayoutItem item)
        {
            m_host.Children.Remove(item);
        }
    }
}
