// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Editors.Settings: the editor settings a grid column carries): not served by any registry here.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>
    /// What editor a grid column opens and how its cells show their values. CreateInput makes the input
    /// control of a cell editor, bound two-way to the editor's EditValue; GetDisplayText gives a cell's text.
    /// </summary>
    public abstract class BaseEditSettings : DependencyObject
    {
        public static readonly DependencyProperty DisplayFormatProperty = DependencyProperty.Register(
            "DisplayFormat", typeof(string), typeof(BaseEditSettings), new PropertyMetadata(null, OnSettingChanged));

        /// <summary>Raised when a setting that changes how cells look changed.</summary>
        internal event EventHandler Changed;

        internal static void OnSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseEditSettings)d).Changed?.Invoke(d, EventArgs.Empty);
        }

        public string DisplayFormat
        {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }

        internal abstract FrameworkElement CreateInput(BaseEdit editor);

        internal virtual string GetDisplayText(object value)
        {
            return FormatValue(value, DisplayFormat);
        }

        internal static string FormatValue(object value, string format)
        {
            if (value == null || value is DBNull)
                return string.Empty;
            if (!string.IsNullOrEmpty(format))
            {
                if (format.Contains("{0"))
                    return string.Format(CultureInfo.CurrentCulture, format, value);
                if (value is IFormattable f)
                    return f.ToString(format, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        internal static Binding EditValueBinding(BaseEdit editor)
        {
            return new Binding("EditValue") { Source = editor, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }
    }

    /// <summary>A plain text box in the cell.</summary>
    public class TextEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
            "TextWrapping", typeof(TextWrapping), typeof(TextEditSettings), new PropertyMetadata(TextWrapping.NoWrap, OnSettingChanged));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        internal override FrameworkElement CreateInput(BaseEdit editor)
        {
            var box = new TextBox { TextWrapping = TextWrapping, BorderThickness = new Thickness(0) };
            box.SetBinding(TextBox.TextProperty, EditValueBinding(editor));
            return box;
        }
    }

    /// <summary>A text box with buttons; the default button raises DefaultButtonClick, each of Buttons its own Click.</summary>
    [ContentProperty("Buttons")]
    public class ButtonEditSettings : TextEditSettings
    {
        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            "IsTextEditable", typeof(bool), typeof(ButtonEditSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register(
            "AllowDefaultButton", typeof(bool), typeof(ButtonEditSettings), new PropertyMetadata(true));

        readonly ObservableCollection<ButtonInfo> _buttons = new ObservableCollection<ButtonInfo>();

        public bool IsTextEditable
        {
            get { return (bool)GetValue(IsTextEditableProperty); }
            set { SetValue(IsTextEditableProperty, value); }
        }

        public bool AllowDefaultButton
        {
            get { return (bool)GetValue(AllowDefaultButtonProperty); }
            set { SetValue(AllowDefaultButtonProperty, value); }
        }

        public ObservableCollection<ButtonInfo> Buttons
        {
            get { return _buttons; }
        }

        public event RoutedEventHandler DefaultButtonClick;

        internal override FrameworkElement CreateInput(BaseEdit editor)
        {
            var panel = new DockPanel { LastChildFill = true };
            if (AllowDefaultButton)
                panel.Children.Add(MakeButton("…", (s, e) => DefaultButtonClick?.Invoke(s, e)));
            foreach (var info in _buttons)
            {
                var b = info;
                panel.Children.Add(MakeButton(b.Caption, b.RaiseClick));
            }
            var box = new TextBox { IsReadOnly = !IsTextEditable, TextWrapping = TextWrapping, BorderThickness = new Thickness(0) };
            box.SetBinding(TextBox.TextProperty, EditValueBinding(editor));
            panel.Children.Add(box);
            return panel;
        }

        static Button MakeButton(string caption, RoutedEventHandler click)
        {
            var button = new Button { Content = caption, Focusable = false, MinWidth = 18 };
            DockPanel.SetDock(button, Dock.Right);
            button.Click += click;
            return button;
        }
    }

    /// <summary>A drop-down list in the cell; the cell shows the DisplayMember of the item whose ValueMember is its value.</summary>
    [ContentProperty("Items")]
    public class ComboBoxEditSettings : ButtonEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(ComboBoxEditSettings), new PropertyMetadata(null, OnSettingChanged));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(ComboBoxEditSettings), new PropertyMetadata(null, OnSettingChanged));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            "ValueMember", typeof(string), typeof(ComboBoxEditSettings), new PropertyMetadata(null, OnSettingChanged));

        readonly ObservableCollection<object> _items = new ObservableCollection<object>();

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        public ObservableCollection<object> Items
        {
            get { return _items; }
        }

        IEnumerable Source
        {
            get { return (ItemsSource as IEnumerable) ?? _items; }
        }

        /// <summary>
        /// The combo box made here gets neither the Buttons nor the DefaultButtonClick it inherits
        /// from ButtonEditSettings, unlike DevExpress, where a combo box editor also shows the
        /// extra buttons of its settings.
        /// </summary>
        internal override FrameworkElement CreateInput(BaseEdit editor)
        {
            var cmb = new ComboBoxEdit { IsTextEditable = IsTextEditable };
            if (ItemsSource == null && _items.Count > 0)
            {
                cmb.DisplayMember = "Content";
                cmb.ValueMember = "EditValue";
            }
            else
            {
                cmb.DisplayMember = DisplayMember;
                cmb.ValueMember = ValueMember;
            }
            cmb.ItemsSource = Source;
            cmb.SetBinding(ComboBoxEdit.EditValueProperty, EditValueBinding(editor));
            return cmb;
        }

        internal override string GetDisplayText(object value)
        {
            foreach (object item in Source)
            {
                object itemValue, itemText;
                if (item is ComboBoxEditItem cbi)
                {
                    itemValue = cbi.EditValue;
                    itemText = cbi.Content;
                }
                else
                {
                    itemValue = Member(item, ValueMember);
                    itemText = Member(item, DisplayMember);
                }
                if (Equals(itemValue, value) || (value != null && itemValue != null &&
                    Convert.ToString(itemValue, CultureInfo.InvariantCulture) == Convert.ToString(value, CultureInfo.InvariantCulture)))
                    return FormatValue(itemText, DisplayFormat);
            }
            return base.GetDisplayText(value);
        }

        static object Member(object item, string member)
        {
            if (string.IsNullOrEmpty(member) || item == null)
                return item;
            if (item is System.Data.DataRowView drv)
                return drv.Row.Table.Columns.Contains(member) ? drv[member] : null;
            var prop = System.ComponentModel.TypeDescriptor.GetProperties(item).Find(member, true);
            return prop == null ? null : prop.GetValue(item);
        }
    }

    /// <summary>A date picker in the cell.</summary>
    public class DateEditSettings : ButtonEditSettings
    {
        /// <summary>
        /// This stub's date editor is WPF's DatePicker, so the Buttons, AllowDefaultButton,
        /// IsTextEditable and DisplayFormat it inherits have no effect while editing; DevExpress's
        /// date editor is a button editor that keeps them.
        /// </summary>
        internal override FrameworkElement CreateInput(BaseEdit editor)
        {
            var picker = new DatePicker();
            picker.SetBinding(DatePicker.SelectedDateProperty, EditValueBinding(editor));
            return picker;
        }
    }

    /// <summary>A check box in the cell; the cell value is read as true/false and written back in its own type.</summary>
    public class CheckEditSettings : BaseEditSettings
    {
        internal override FrameworkElement CreateInput(BaseEdit editor)
        {
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            var binding = EditValueBinding(editor);
            binding.Converter = new BoolValueConverter(editor.EditValue);
            box.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
            return box;
        }

        /// <summary>
        /// When it is not being edited, a check-box cell in this stub shows a check-mark character
        /// or nothing; the DevExpress grid draws an actual check box in such a cell.
        /// </summary>
        internal override string GetDisplayText(object value)
        {
            return BoolValueConverter.ToBool(value) ? "✔" : string.Empty;
        }

        sealed class BoolValueConverter : IValueConverter
        {
            readonly Type _valueType;

            public BoolValueConverter(object sample)
            {
                _valueType = sample == null || sample is DBNull ? typeof(bool) : sample.GetType();
            }

            internal static bool ToBool(object value)
            {
                if (value == null || value is DBNull)
                    return false;
                if (value is bool b)
                    return b;
                if (value is string s)
                    return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "y", StringComparison.OrdinalIgnoreCase);
                try { return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0; }
                catch (FormatException) { return false; }
                catch (InvalidCastException) { return false; }
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ToBool(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                bool on = value is bool b && b;
                if (_valueType == typeof(bool))
                    return on;
                if (_valueType == typeof(string))
                    return on ? "1" : "0";
                return System.Convert.ChangeType(on ? 1 : 0, _valueType, CultureInfo.InvariantCulture);
            }
        }
    }
}
