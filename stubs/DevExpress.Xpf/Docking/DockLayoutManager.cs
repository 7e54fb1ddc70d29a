// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.DockLayoutManager): not served by any registry here.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    /// <summary>
    /// Hosts a layout of groups and document panels (LayoutRoot) over its Background, and raises
    /// the closing, closed and activated events of the items its DockController closes and
    /// activates.
    /// </summary>
    [ContentProperty("LayoutRoot")]
    public class DockLayoutManager : ContentControl
    {
        public static readonly DependencyProperty LayoutRootProperty =
            DependencyProperty.Register("LayoutRoot", typeof(LayoutGroup), typeof(DockLayoutManager),
                new PropertyMetadata(null, OnLayoutRootChanged));

        private static readonly ControlTemplate s_template = CreateTemplate();

        public DockLayoutManager()
        {
            Template = s_template;
            DockController = new DockController(this);
            DecomposedItems = new ObservableCollection<BaseLayoutItem>();
            ContextMenuCustomizations = new BarManagerActionCollection();
            LayoutRoot = new LayoutGroup();
        }

        public LayoutGroup LayoutRoot
        {
            get { return (LayoutGroup)GetValue(LayoutRootProperty); }
            set { SetValue(LayoutRootProperty, value); }
        }

        public DockController DockController { get; private set; }

        /// <summary>Items taken out of the layout but kept by the manager.</summary>
        public ObservableCollection<BaseLayoutItem> DecomposedItems { get; private set; }

        /// <summary>
        /// Changes asked for the manager's own item menus. The stand-in builds no menus of its own,
        /// so the actions are only kept.
        /// </summary>
        public BarManagerActionCollection ContextMenuCustomizations { get; private set; }

        public event DockItemCancelEventHandler DockItemClosing;
        public event DockItemClosedEventHandler DockItemClosed;
        public event DockItemActivatedEventHandler DockItemActivated;

        internal bool RaiseItemClosing(BaseLayoutItem item)
        {
            ItemCancelEventArgs e = new ItemCancelEventArgs(item);
            DockItemClosing?.Invoke(this, e);
            return !e.Cancel;
        }

        internal void RaiseItemClosed(BaseLayoutItem item)
        {
            DockItemClosed?.Invoke(this, new DockItemClosedEventArgs(item));
        }

        internal void RaiseItemActivated(BaseLayoutItem item, BaseLayoutItem oldItem)
        {
            DockItemActivated?.Invoke(this, new DockItemActivatedEventArgs(item, oldItem));
        }

        private static void OnLayoutRootChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DockLayoutManager manager = (DockLayoutManager)d;
            LayoutGroup oldRoot = e.OldValue as LayoutGroup;
            LayoutGroup newRoot = e.NewValue as LayoutGroup;
            if (oldRoot != null) oldRoot.Manager = null;
            if (newRoot != null)
            {
                newRoot.Manager = manager;
                // The root stands for the empty layout: it is the active item while no document is.
                newRoot.IsActive = manager.DockController.ActiveItem == null;
            }
            manager.Content = newRoot;
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            ControlTemplate template = new ControlTemplate(typeof(DockLayoutManager)) { VisualTree = border };
            template.Seal();
            return template;
        }
    }
}
