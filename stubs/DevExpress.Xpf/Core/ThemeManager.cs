// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Core.ThemeManager): not served by any registry here.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Keeps the theme name given to an element and its children (inherited attached property).
    /// The stand-in draws every control with the system WPF look, so the name is only kept.
    /// </summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty =
            DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static string GetThemeName(DependencyObject obj)
        {
            return (string)obj.GetValue(ThemeNameProperty);
        }

        public static void SetThemeName(DependencyObject obj, string value)
        {
            obj.SetValue(ThemeNameProperty, value);
        }
    }
}
