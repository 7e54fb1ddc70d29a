// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Editors.ComboBoxEdit, ComboBoxEditItem, style settings): not served by any registry here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
    /// <summary>The look and behaviour a ComboBoxEdit takes; the plain one is a single-choice drop-down.</summary>
    public class BaseEditStyleSettings : DependencyObject
    {
    }

    /// <summary>Turns a ComboBoxEdit into a list of check boxes: several items can be chosen at once.</summary>
    public class CheckedComboBoxStyleSettings : BaseEditStyleSettings
    {
    }

    /// <summary>A fixed item of a combo box: the text shown and the value it stands for.</summary>
    public class ComboBoxEditItem : DependencyObject
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ComboBoxEditItem), new PropertyMetadata(null));

        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register("EditValue", typeof(object), typeof(ComboBoxEditItem), new PropertyMetadata(null));

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public override string ToString()
        {
            return Convert.ToString(Content, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// A combo box whose EditValue is the ValueMember of the chosen item (or the item itself when no
    /// ValueMember is set). With CheckedComboBoxStyleSettings each item has a check box; SelectedItems
    /// holds the checked items and EditValue is a List&lt;object&gt; of their values.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Bubble, typeof(EditValueChangedEventHandler), typeof(ComboBoxEdit));

        public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent(
            "PopupClosed", RoutingStrategy.Bubble, typeof(ClosePopupEventHandler), typeof(ComboBoxEdit));

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(ComboBoxEdit), new PropertyMetadata(null, OnMembersChanged));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            "ValueMember", typeof(string), typeof(ComboBoxEdit), new PropertyMetadata(null, OnMembersChanged));

        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            "IsTextEditable", typeof(bool), typeof(ComboBoxEdit), new PropertyMetadata(true, OnIsTextEditableChanged));

        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(
            "StyleSettings", typeof(BaseEditStyleSettings), typeof(ComboBoxEdit), new PropertyMetadata(null, OnStyleSettingsChanged));

        /// <summary>
        /// Mask, MaskType and MaskUseAsDisplayFormat are only stored in this stub, and nothing
        /// reads them, so typed text is neither restricted nor formatted; DevExpress editors apply
        /// the mask to input and, with MaskUseAsDisplayFormat, to the shown text.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(ComboBoxEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(ComboBoxEdit), new PropertyMetadata(MaskType.None));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(ComboBoxEdit), new PropertyMetadata(false));

        static readonly DependencyProperty CheckVersionProperty = DependencyProperty.Register(
            "CheckVersion", typeof(int), typeof(ComboBoxEdit), new PropertyMetadata(0));

        readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        bool _syncing;

        /// <summary>
        /// Unlike DevExpress's ComboBoxEdit, which is built on its own editor classes, this stub is
        /// a WPF ComboBox made editable, so it also carries plain ComboBox members such as
        /// IsEditable and DisplayMemberPath.
        /// </summary>
        public ComboBoxEdit()
        {
            IsEditable = true;
            AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
            AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnEditableTextChanged));
        }

        /// <summary>Text typed that matches no item is the value itself.</summary>
        void OnEditableTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_syncing || IsChecked || !IsEditable || SelectedItem != null)
                return;
            _syncing = true;
            EditValue = string.IsNullOrEmpty(Text) ? null : Text;
            _syncing = false;
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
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

        public bool IsTextEditable
        {
            get { return (bool)GetValue(IsTextEditableProperty); }
            set { SetValue(IsTextEditableProperty, value); }
        }

        public BaseEditStyleSettings StyleSettings
        {
            get { return (BaseEditStyleSettings)GetValue(StyleSettingsProperty); }
            set { SetValue(StyleSettingsProperty, value); }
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

        /// <summary>The checked items (check-box style), or the chosen item.</summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>The item behind EditValue: the chosen item, or with check boxes the one checked item (a list when several are).</summary>
        public object SelectedItemValue
        {
            get
            {
                if (!IsChecked)
                    return SelectedItem;
                if (_selectedItems.Count == 1)
                    return _selectedItems[0];
                return _selectedItems.Count == 0 ? null : new List<object>(_selectedItems);
            }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public event ClosePopupEventHandler PopupClosed
        {
            add { AddHandler(PopupClosedEvent, value); }
            remove { RemoveHandler(PopupClosedEvent, value); }
        }

        bool IsChecked
        {
            get { return StyleSettings is CheckedComboBoxStyleSettings; }
        }

        /// <summary>Checks every item (check-box style).</summary>
        public void SelectAllItems()
        {
            SetCheckedItems(Items.Cast<object>());
        }

        /// <summary>Clears every check (check-box style) or the choice.</summary>
        public void UnselectAllItems()
        {
            if (IsChecked)
                SetCheckedItems(Enumerable.Empty<object>());
            else
                SelectedIndex = -1;
        }

        object ValueOf(object item)
        {
            if (item == null)
                return null;
            if (item is ComboBoxEditItem cbi)
                return cbi.EditValue;
            if (string.IsNullOrEmpty(ValueMember))
                return item;
            if (item is System.Data.DataRowView drv)
                return drv.Row.Table.Columns.Contains(ValueMember) ? drv[ValueMember] : null;
            var prop = System.ComponentModel.TypeDescriptor.GetProperties(item).Find(ValueMember, true);
            return prop == null ? null : prop.GetValue(item);
        }

        static bool SameValue(object a, object b)
        {
            if (Equals(a, b))
                return true;
            if (a == null || b == null || a is DBNull || b is DBNull)
                return false;
            return string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }

        void SetCheckedItems(IEnumerable<object> items)
        {
            var list = items.ToList();
            _syncing = true;
            _selectedItems.Clear();
            foreach (var item in list)
                _selectedItems.Add(item);
            SelectedItem = list.FirstOrDefault();
            _syncing = false;
            SetValue(CheckVersionProperty, (int)GetValue(CheckVersionProperty) + 1);
            EditValue = list.Select(ValueOf).ToList();
        }

        static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cmb = (ComboBoxEdit)d;
            if (!cmb._syncing)
            {
                cmb._syncing = true;
                if (cmb.IsChecked)
                {
                    var values = e.NewValue as IEnumerable;
                    if (e.NewValue == null || e.NewValue is string)
                        values = e.NewValue == null ? new object[0] : new[] { e.NewValue };
                    var wanted = values.Cast<object>().ToList();
                    cmb._selectedItems.Clear();
                    foreach (var item in cmb.Items)
                        if (wanted.Any(v => SameValue(v, cmb.ValueOf(item))))
                            cmb._selectedItems.Add(item);
                    cmb.SelectedItem = cmb._selectedItems.FirstOrDefault();
                    cmb.SetValue(CheckVersionProperty, (int)cmb.GetValue(CheckVersionProperty) + 1);
                }
                else
                {
                    object found = null;
                    foreach (var item in cmb.Items)
                        if (SameValue(e.NewValue, cmb.ValueOf(item))) { found = item; break; }
                    cmb.SelectedItem = found;
                    if (found == null && cmb.IsEditable && e.NewValue != null)
                        cmb.Text = Convert.ToString(e.NewValue, CultureInfo.CurrentCulture);
                }
                cmb._syncing = false;
            }
            cmb.RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, e.OldValue, e.NewValue));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_syncing || IsChecked)
                return;
            _syncing = true;
            _selectedItems.Clear();
            if (SelectedItem != null)
                _selectedItems.Add(SelectedItem);
            EditValue = ValueOf(SelectedItem);
            _syncing = false;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // Every close is reported as PopupCloseMode.Normal in this stub, and the enum here has
            // no other value; DevExpress also reports a cancelled close, for example one by
            // Escape, as Cancel.
            RaiseEvent(new ClosePopupEventArgs(PopupClosedEvent, PopupCloseMode.Normal));
        }

        void OnItemCheckChanged(object sender, RoutedEventArgs e)
        {
            if (_syncing || !IsChecked || !(e.OriginalSource is CheckBox box))
                return;
            object item = box.DataContext;
            var items = Items.Cast<object>().Where(i => i == item ? box.IsChecked == true : _selectedItems.Contains(i));
            SetCheckedItems(items);
        }

        static void OnMembersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxEdit)d).ApplyTemplateOfItems();
        }

        static void OnIsTextEditableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxEdit)d).IsEditable = (bool)e.NewValue && !((ComboBoxEdit)d).IsChecked;
        }

        static void OnStyleSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cmb = (ComboBoxEdit)d;
            cmb.IsEditable = cmb.IsTextEditable && !cmb.IsChecked;
            cmb.ApplyTemplateOfItems();
        }

        /// <summary>Shows DisplayMember of each item; with check boxes, a check box per item.</summary>
        void ApplyTemplateOfItems()
        {
            string display = DisplayMember;
            if (!IsChecked)
            {
                ItemTemplate = null;
                DisplayMemberPath = display;
                SelectedValuePath = ValueMember;
                return;
            }
            DisplayMemberPath = null;
            var box = new FrameworkElementFactory(typeof(CheckBox));
            box.SetBinding(ContentControl.ContentProperty, new Binding(string.IsNullOrEmpty(display) ? "" : display));
            var isChecked = new MultiBinding { Converter = new CheckedConverter(this), Mode = BindingMode.OneWay };
            isChecked.Bindings.Add(new Binding());
            isChecked.Bindings.Add(new Binding { Path = new PropertyPath(CheckVersionProperty), Source = this });
            box.SetBinding(ToggleButton.IsCheckedProperty, isChecked);
            ItemTemplate = new DataTemplate { VisualTree = box };
        }

        sealed class CheckedConverter : IMultiValueConverter
        {
            readonly ComboBoxEdit _owner;

            public CheckedConverter(ComboBoxEdit owner)
            {
                _owner = owner;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                return _owner._selectedItems.Contains(values[0]);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
