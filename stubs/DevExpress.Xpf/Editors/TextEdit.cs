// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Editors.TextEdit): not served by any registry here.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A text box whose EditValue is its value. With MaskType DateTime the typed text is read as a
    /// time/date and kept as text in the Mask pattern ("9:5" becomes "09:05" for HH:mm); with Numeric as
    /// a number. Typed masked text is taken when it is committed (focus leaves or Enter): Validate is
    /// asked first, and a refused value puts the last good value back.
    /// </summary>
    public class TextEdit : TextBox
    {
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Bubble, typeof(EditValueChangedEventHandler), typeof(TextEdit));

        public static readonly RoutedEvent ValidateEvent = EventManager.RegisterRoutedEvent(
            "Validate", RoutingStrategy.Bubble, typeof(ValidationEventHandler), typeof(TextEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(TextEdit), new PropertyMetadata(null, OnMaskChanged));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(TextEdit), new PropertyMetadata(MaskType.None, OnMaskChanged));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(TextEdit), new PropertyMetadata(false, OnMaskChanged));

        bool _syncing;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public MaskType MaskType
        {
            get { return (MaskType)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        public bool MaskUseAsDisplayFormat
        {
            get { return (bool)GetValue(MaskUseAsDisplayFormatProperty); }
            set { SetValue(MaskUseAsDisplayFormatProperty, value); }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public event ValidationEventHandler Validate
        {
            add { AddHandler(ValidateEvent, value); }
            remove { RemoveHandler(ValidateEvent, value); }
        }

        static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TextEdit)d;
            if (!edit._syncing)
            {
                edit._syncing = true;
                edit.Text = edit.FormatValue(e.NewValue);
                edit._syncing = false;
            }
            edit.RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, e.OldValue, e.NewValue));
        }

        static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TextEdit)d;
            edit._syncing = true;
            edit.Text = edit.FormatValue(edit.EditValue);
            edit._syncing = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_syncing)
                return;
            if (MaskType != MaskType.None && IsKeyboardFocusWithin)
                return;     // typed masked text is read when it is committed
            _syncing = true;
            EditValue = MaskType == MaskType.None ? Text : ParseText(Text);
            _syncing = false;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            CommitText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                CommitText();
            base.OnKeyDown(e);
        }

        /// <summary>Reads the typed text as a value, asks Validate, and keeps or refuses it.</summary>
        void CommitText()
        {
            if (MaskType == MaskType.None)
            {
                var check = new ValidationEventArgs(ValidateEvent, this, Text);
                RaiseEvent(check);
                ToolTip = check.IsValid ? null : check.ErrorContent;
                return;
            }
            object value = ParseText(Text);
            var args = new ValidationEventArgs(ValidateEvent, this, value);
            RaiseEvent(args);
            ToolTip = args.IsValid ? null : args.ErrorContent;
            _syncing = true;
            if (args.IsValid)
                EditValue = value;
            Text = FormatValue(EditValue);
            _syncing = false;
        }

        object ParseText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (MaskType == MaskType.DateTime)
            {
                DateTime dt;
                if ((!string.IsNullOrEmpty(Mask) && DateTime.TryParseExact(text, Mask, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                    || DateTime.TryParse(text, out dt))
                    return string.IsNullOrEmpty(Mask) ? dt.ToString(CultureInfo.CurrentCulture) : dt.ToString(Mask, CultureInfo.CurrentCulture);
                return EditValue;
            }
            if (MaskType == MaskType.Numeric)
            {
                decimal d;
                return decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? (object)d : EditValue;
            }
            return text;
        }

        string FormatValue(object value)
        {
            if (value == null)
                return string.Empty;
            // MaskUseAsDisplayFormat is never read here, so the text takes the Mask pattern
            // whether or not it is set; DevExpress applies the mask to the shown text only when
            // MaskUseAsDisplayFormat is true.
            if (!string.IsNullOrEmpty(Mask) && value is IFormattable f && MaskType != MaskType.None)
                return f.ToString(Mask, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
