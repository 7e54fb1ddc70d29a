// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.BaseLayoutItem): not served by any registry here.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Common base of everything a DockLayoutManager lays out: groups and panels.</summary>
    public abstract class BaseLayoutItem : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(object), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(false));

        /// <summary>Text shown for the item (a document's tab header).</summary>
        public object Caption
        {
            get { return GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>True for the manager's active item; set by its DockController.</summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            internal set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>The layout group that holds this item (null for the layout root).</summary>
        public new LayoutGroup Parent { get; internal set; }

        /// <summary>The manager whose layout holds this item, or null while it is outside one.</summary>
        public DockLayoutManager GetDockLayoutManager()
        {
            BaseLayoutItem item = this;
            while (item.Parent != null)
            {
                item = item.Parent;
            }
            LayoutGroup root = item as LayoutGroup;
            return root != null ? root.Manager : null;
        }
    }
}
