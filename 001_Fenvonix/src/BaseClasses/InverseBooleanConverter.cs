/*
 * WPF binding converter that negates a bool. Any non-bool input, including null, yields false.
 * ConvertBack throws NotSupportedException, so the converter fits only one-way bindings.
 */
using System;
using System.Windows.Data;

namespace Fenvonix.BaseClasses
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanConverter : IValueConverter
    {
        #region IValueConverter 멤버

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
            {
                Boolean b = (Boolean)value;
                return !b;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
