/*
 * Binding converter that yields true when the bound value's string form is non-empty and false
 * when it is null or empty. targetType and parameter are ignored, and ConvertBack throws, so it
 * works only in one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// 스트링 값 비교하여 TRUE/FALSE 값 생성 
    /// </summary>
    public class StringComparisonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            string test = value?.ToString() ?? "";
            return !(string.IsNullOrEmpty(test));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
