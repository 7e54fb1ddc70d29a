// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Printing.PrintingResourceImageExtension): not served by any registry here.
using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace DevExpress.Xpf.Printing
{
    /// <summary>An image kept as a resource of the printing assembly, by its path (ResourceName).</summary>
    public class PrintingResourceImageExtension : MarkupExtension
    {
        public string ResourceName { get; set; }

        /// <summary>The image, or null when the assembly holds no resource of that name.</summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Uri uri = new Uri("pack://application:,,,/" + typeof(PrintingResourceImageExtension).Assembly.GetName().Name
                + ";component/" + ResourceName, UriKind.Absolute);
            try
            {
                using (Stream stream = Application.GetResourceStream(uri).Stream)
                {
                    return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
