// Stand-in for DevExpress WPF 15.2 (DevExpress.XtraEditors.DXErrorProvider.ErrorType): not served by any registry here.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>How serious a validation error is.</summary>
    public enum ErrorType
    {
        Default,
        Critical
    }
}
