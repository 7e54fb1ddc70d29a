// Stand-in for DevExpress WPF 15.2 scheduler (XAML namespace map): not served by any registry here.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/scheduler", "DevExpress.Xpf.Scheduler")]
