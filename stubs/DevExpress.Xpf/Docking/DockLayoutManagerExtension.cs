// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.DockLayoutManagerExtension): not served by any registry here.
using System.Collections.Generic;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Finds the items of a manager's layout.</summary>
    public static class DockLayoutManagerExtension
    {
        /// <summary>Every item of the layout: the root first, then each group followed by its items.</summary>
        public static BaseLayoutItem[] GetItems(this DockLayoutManager manager)
        {
            List<BaseLayoutItem> items = new List<BaseLayoutItem>();
            if (manager.LayoutRoot != null) Collect(manager.LayoutRoot, items);
            return items.ToArray();
        }

        /// <summary>The layout item with the given Name, or null.</summary>
        public static BaseLayoutItem GetItem(this DockLayoutManager manager, string name)
        {
            foreach (BaseLayoutItem item in GetItems(manager))
            {
                if (item.Name == name) return item;
            }
            return null;
        }

        private static void Collect(BaseLayoutItem item, List<BaseLayoutItem> items)
        {
            items.Add(item);
            LayoutGroup group = item as LayoutGroup;
            if (group == null) return;
            foreach (BaseLayoutItem child in group.Items)
            {
                Collect(child, items);
            }
        }
    }
}
