using DevExpress.Xpf.Docking.Base;

namespace MjWpfControls
{
    /// <summary>도킹(문서 탭) 글자의 한국어판. App.AppInit에서 Active로 건다.</summary>
    public class CustomDockingLocalizer : DockingLocalizer
    {
        protected override void PopulateStringTable()
        {
            base.PopulateStringTable();
            AddString(DockingStringId.ControlButtonClose, "닫기");
        }
    }
}
