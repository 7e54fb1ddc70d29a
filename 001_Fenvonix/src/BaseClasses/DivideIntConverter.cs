/*
 * WPF binding converter that turns the bound value into an int and integer-divides it by the int
 * passed as the converter parameter; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Fenvonix.BaseClasses
{
    public class DivideIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int _value = 0;
            try
            {
                _value = System.Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
            // Integer division truncates, so a value of 7 with parameter 2 gives 3; a value that
            // cannot become an int yields 0 instead.
            return (_value) / (int)parameter;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
