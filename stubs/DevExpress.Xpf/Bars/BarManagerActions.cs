// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Bars bar manager actions): not served by any registry here.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Bars
{
    /// <summary>A change to a built-in menu, applied by the control that owns the menu.</summary>
    public abstract class BarManagerControllerActionBase
    {
    }

    /// <summary>Takes the built-in menu item called ItemName out of the menu.</summary>
    public class RemoveBarItemAndLinkAction : BarManagerControllerActionBase
    {
        public string ItemName { get; set; }
    }

    public class BarManagerActionCollection : Collection<BarManagerControllerActionBase>
    {
    }
}
