/*
 * Combines several bound values into one bool for a MultiBinding. The parameter OR, in any letter
 * case, yields true if any value is true; anything else, including no parameter, requires all
 * values to be true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Fenvonix.BaseClasses
{
    public class BooleanLogicConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool values such as null or DependencyProperty.UnsetValue count as false. With
            // no values at all, AND gives true and OR gives false.
            var bools = values.Select(v => v is bool b && b);
            if ((parameter as string ?? "AND").ToUpper() == "OR")
                return bools.Any(v => v);
            else
                // default to 'AND'
                return bools.All(v => v);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
