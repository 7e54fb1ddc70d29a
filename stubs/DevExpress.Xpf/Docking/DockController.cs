// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking DockController): not served by any registry here.
namespace DevExpress.Xpf.Docking
{
    /// <summary>Activates and closes the items of one DockLayoutManager.</summary>
    public class DockController
    {
        private readonly DockLayoutManager m_manager;

        internal DockController(DockLayoutManager manager)
        {
            m_manager = manager;
        }

        /// <summary>The active document, or null when none is.</summary>
        public BaseLayoutItem ActiveItem { get; private set; }

        public void Activate(BaseLayoutItem item)
        {
            if (item == null || item == ActiveItem) return;
            BaseLayoutItem oldItem = ActiveItem;
            if (oldItem != null) oldItem.IsActive = false;
            ActiveItem = item;
            item.IsActive = true;
            if (m_manager.LayoutRoot != null) m_manager.LayoutRoot.IsActive = false;
            DocumentGroup group = item.Parent as DocumentGroup;
            if (group != null) group.Select(item);
            m_manager.RaiseItemActivated(item, oldItem);
        }

        /// <summary>
        /// Asks the DockItemClosing handlers, then takes the item out of the layout and raises
        /// DockItemClosed. False when a handler cancelled.
        /// </summary>
        public bool Close(BaseLayoutItem item)
        {
            if (!m_manager.RaiseItemClosing(item)) return false;

            if (item == ActiveItem)
            {
                item.IsActive = false;
                ActiveItem = null;
            }
            LayoutGroup group = item.Parent;
            if (group != null)
            {
                // Taking the front tab away brings another one forward, which activates it.
                group.Remove(item);
                if (group is DocumentGroup && !group.HasVisibleItems && group.Parent != null)
                {
                    group.Parent.Remove(group);
                }
            }
            if (ActiveItem == null && m_manager.LayoutRoot != null)
            {
                m_manager.LayoutRoot.IsActive = true;
            }
            m_manager.RaiseItemClosed(item);
            return true;
        }
    }
}
