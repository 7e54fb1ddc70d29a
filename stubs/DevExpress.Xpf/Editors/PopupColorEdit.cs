// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Editors.PopupColorEdit): not served by any registry here.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DevExpress.Xpf.Editors
{
    /// <summary>A drop-down of colour swatches; Color is the chosen colour.</summary>
    public class PopupColorEdit : ComboBox
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(PopupColorEdit),
            new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        bool _syncing;

        public PopupColorEdit()
        {
            // This stub's drop-down lists only the named colours of WPF's Colors class, each
            // colour once, drawn as plain swatches; DevExpress's PopupColorEdit shows its own
            // colour palettes and lets a custom colour be picked.
            ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => (Color)p.GetValue(null)).Distinct().ToList();
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(FrameworkElement.WidthProperty, 40.0);
            swatch.SetValue(FrameworkElement.HeightProperty, 14.0);
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding { Converter = new ColorToBrush() });
            ItemTemplate = new DataTemplate { VisualTree = swatch };
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>Takes the colour back to none.</summary>
        public void Clear()
        {
            Color = Colors.Transparent;
        }

        static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (PopupColorEdit)d;
            if (edit._syncing)
                return;
            edit._syncing = true;
            edit.SelectedItem = edit.Items.Contains(e.NewValue) ? e.NewValue : null;
            edit._syncing = false;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_syncing || !(SelectedItem is Color c))
                return;
            _syncing = true;
            Color = c;
            _syncing = false;
        }

        sealed class ColorToBrush : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is Color c ? new SolidColorBrush(c) : null;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is SolidColorBrush b ? b.Color : Colors.Transparent;
            }
        }
    }
}
