// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.Base event args and handlers): not served by any registry here.
using System;
using System.ComponentModel;

namespace DevExpress.Xpf.Docking.Base
{
    /// <summary>A layout item is about to close; setting Cancel keeps it open.</summary>
    public class ItemCancelEventArgs : CancelEventArgs
    {
        public ItemCancelEventArgs(BaseLayoutItem item)
        {
            Item = item;
        }

        public BaseLayoutItem Item { get; private set; }
    }

    public delegate void DockItemCancelEventHandler(object sender, ItemCancelEventArgs e);

    /// <summary>Item became the active item; OldItem was active before it (or null).</summary>
    public class DockItemActivatedEventArgs : EventArgs
    {
        public DockItemActivatedEventArgs(BaseLayoutItem item, BaseLayoutItem oldItem)
        {
            Item = item;
            OldItem = oldItem;
        }

        public BaseLayoutItem Item { get; private set; }
        public BaseLayoutItem OldItem { get; private set; }
    }

    public delegate void DockItemActivatedEventHandler(object sender, DockItemActivatedEventArgs ea);

    /// <summary>Item has been closed and taken out of the layout.</summary>
    public class DockItemClosedEventArgs : EventArgs
    {
        public DockItemClosedEventArgs(BaseLayoutItem item)
        {
            Item = item;
        }

        public BaseLayoutItem Item { get; private set; }
    }

    public delegate void DockItemClosedEventHandler(object sender, DockItemClosedEventArgs e);
}
