// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Editors event args, delegates and enums): not served by any registry here.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    /// <summary>Raised when an editor's EditValue changes.</summary>
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public EditValueChangedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>How a drop-down was closed.</summary>
    public enum PopupCloseMode
    {
        Normal
    }

    public delegate void ClosePopupEventHandler(object sender, ClosePopupEventArgs e);

    /// <summary>Raised when an editor's drop-down closes.</summary>
    public class ClosePopupEventArgs : RoutedEventArgs
    {
        public ClosePopupEventArgs(RoutedEvent routedEvent, PopupCloseMode closeMode)
            : base(routedEvent)
        {
            CloseMode = closeMode;
        }

        public PopupCloseMode CloseMode { get; private set; }
    }

    /// <summary>The kind of input mask a text editor applies.</summary>
    public enum MaskType
    {
        None,
        Numeric,
        DateTime
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    /// <summary>Asks the handler whether a value may be accepted; a handler sets IsValid = false to refuse it.</summary>
    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(RoutedEvent routedEvent, object source, object value)
            : base(routedEvent, source)
        {
            Value = value;
            IsValid = true;
        }

        public object Value { get; private set; }
        public bool IsValid { get; set; }
        public object ErrorContent { get; set; }
        public DevExpress.XtraEditors.DXErrorProvider.ErrorType ErrorType { get; set; }
    }
}
