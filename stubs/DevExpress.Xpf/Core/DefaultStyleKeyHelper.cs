// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Core.DefaultStyleKeyHelper): not served by any registry here.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>Reads and writes an element's DefaultStyleKey from outside the element.</summary>
    public static class DefaultStyleKeyHelper
    {
        private static readonly DependencyProperty DefaultStyleKeyProperty = StyleKeyReader.Key;

        public static object GetDefaultStyleKey(FrameworkElement element)
        {
            return element.GetValue(DefaultStyleKeyProperty);
        }

        public static void SetDefaultStyleKey(FrameworkElement element, object key)
        {
            element.SetValue(DefaultStyleKeyProperty, key);
        }

        // FrameworkElement.DefaultStyleKeyProperty is protected; a subclass hands it out.
        private sealed class StyleKeyReader : FrameworkElement
        {
            internal static DependencyProperty Key
            {
                get { return DefaultStyleKeyProperty; }
            }
        }
    }
}
