// Stand-in for DevExpress WPF 15.2 (namespaces that the program imports but takes no type from): not served by any registry here.
// A namespace exists in an assembly only through a type in it, so each holds one internal, unused marker.
namespace DevExpress.Xpf.Printing.Native { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting.Native { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting.Preview { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting.Localization { internal static class NamespaceMarker { } }
namespace DevExpress.XtraPrinting.BarCode { internal static class NamespaceMarker { } }
