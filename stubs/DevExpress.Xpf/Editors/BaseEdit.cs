// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Editors.BaseEdit, ButtonInfo, GlyphKind): not served by any registry here.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// The editor a grid cell opens (a grid view's ActiveEditor): it holds the input control that the
    /// column's EditSettings make, and EditValue is the value being edited.
    /// </summary>
    public class BaseEdit : ContentControl
    {
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Bubble, typeof(EditValueChangedEventHandler), typeof(BaseEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        /// <summary>Selects all the text of the input, when it holds text.</summary>
        public void SelectAll()
        {
            var box = FindText(Content as DependencyObject);
            if (box != null)
                box.SelectAll();
        }

        static TextBox FindText(DependencyObject d)
        {
            if (d == null)
                return null;
            if (d is TextBox tb)
                return tb;
            if (d is ComboBox cb)
                return cb.Template == null ? null : cb.Template.FindName("PART_EditableTextBox", cb) as TextBox;
            foreach (object child in LogicalTreeHelper.GetChildren(d))
            {
                var found = FindText(child as DependencyObject);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this && Content is UIElement input)
                input.Focus();
        }

        static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseEdit)d).RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, e.OldValue, e.NewValue));
        }
    }

    /// <summary>The picture a ButtonInfo shows.</summary>
    public enum GlyphKind
    {
        Regular,
        Search,
        Cancel
    }

    /// <summary>An extra button of a button editor; Click is raised when it is pressed.</summary>
    public class ButtonInfo : DependencyObject
    {
        public static readonly DependencyProperty GlyphKindProperty =
            DependencyProperty.Register("GlyphKind", typeof(GlyphKind), typeof(ButtonInfo), new PropertyMetadata(GlyphKind.Regular));

        public GlyphKind GlyphKind
        {
            get { return (GlyphKind)GetValue(GlyphKindProperty); }
            set { SetValue(GlyphKindProperty, value); }
        }

        public event RoutedEventHandler Click;

        internal void RaiseClick(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(sender, e);
        }

        /// <summary>The caption drawn on the button for its glyph.</summary>
        internal string Caption
        {
            get
            {
                switch (GlyphKind)
                {
                    case GlyphKind.Cancel: return "✕";
                    case GlyphKind.Search: return "🔍";
                    default: return "…";
                }
            }
        }
    }
}
