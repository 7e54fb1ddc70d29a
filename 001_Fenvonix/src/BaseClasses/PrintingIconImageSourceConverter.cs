/*
 * WPF binding converter that maps a bar item name to a 32x32 DevExpress printing resource image.
 * Only the name's letters are kept and placed in an Images/BarItems path, which the resource
 * extension then resolves; a value that is not a string gives null.
 */
using DevExpress.Xpf.Printing;
using System;
using System.Windows.Data;

namespace Fenvonix.BaseClasses
{
    public class PrintingIconImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var barItemName = value as string;
            if (barItemName == null)
            {
                return null;
            }
            // For example, "Print Preview!" becomes "PrintPreview", giving
            // Images/BarItems/PrintPreview_32x32.png.
            var name = System.Text.RegularExpressions.Regex.Replace(barItemName, "[^a-zA-Z]", string.Empty);
            var imageName = "Images/BarItems/" + name + "_32x32.png";

            var resourceImageExt = new PrintingResourceImageExtension { ResourceName = imageName };

            return resourceImageExt.ProvideValue(null);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
