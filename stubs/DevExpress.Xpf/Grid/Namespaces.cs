// Stand-in for DevExpress WPF 15.2 (the namespaces DevExpress.Xpf.Grid.TreeList, DevExpress.Xpf.Grid.Printing and
// DevExpress.Xpf.Editors.Validation): not served by any registry here. The program imports these namespaces but
// uses none of their types; each holds only this marker so that the imports resolve.
namespace DevExpress.Xpf.Grid.TreeList
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Grid.Printing
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevExpress.Xpf.Editors.Validation
{
    internal static class NamespaceMarker
    {
    }
}
