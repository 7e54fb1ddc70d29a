// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Docking.Base.DockingStringId and DockingLocalizer): not served by any registry here.
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Docking.Base
{
    /// <summary>The texts the docking stand-in shows.</summary>
    public enum DockingStringId
    {
        /// <summary>Tool tip of the close button in a document tab header.</summary>
        ControlButtonClose
    }

    /// <summary>Base of the program's docking localizer (XtraLocalizer&lt;DockingStringId&gt;.Active).</summary>
    public class DockingLocalizer : XtraLocalizer<DockingStringId>
    {
        protected override void PopulateStringTable()
        {
            AddString(DockingStringId.ControlButtonClose, "Close");
        }
    }
}
