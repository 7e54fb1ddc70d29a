/*
 * Multi-value WPF converter that returns true when the first int equals the second plus one,
 * otherwise UnsetValue. It supports one-way binding only.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Fenvonix.BaseClasses
{
    public class MyAlternationEqualityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length == 2 && values[0] is int && values[1] is int)
            {
                // For example, values 3 and 2 give true, and 2 and 2 give false. Non-int or
                // wrong-count input yields UnsetValue, so the binding falls back.
                return object.Equals((int)values[0], ((int)values[1]) + 1);
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
