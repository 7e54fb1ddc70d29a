// Stand-in for DevExpress WPF 15.2 (DevExpress.Utils.DefaultBoolean): not served by any registry here.
namespace DevExpress.Utils
{
    /// <summary>A three-state switch: on, off, or the owner's default.</summary>
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
