// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.DocumentPanel): not served by any registry here.
using System.Windows;

namespace DevExpress.Xpf.Docking
{
    /// <summary>One document (a screen) shown as a tab of a DocumentGroup.</summary>
    public class DocumentPanel : BaseLayoutItem
    {
        /// <summary>The screen the panel shows.</summary>
        public UIElement Control
        {
            get { return Content as UIElement; }
        }
    }
}
