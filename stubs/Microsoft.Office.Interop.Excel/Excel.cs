// Stand-in for Microsoft Excel's interop types (Microsoft.Office.Interop.Excel): Excel is a host
// program that is not rebuilt here. Only the members that GMod's Excel export calls, so that the
// program compiles; the objects themselves come from an installed Excel at run time.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFilterOperator { xlAnd = 1 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    public enum XlFileFormat { xlExcel8 = 56 }

    public interface Application
    {
        Workbooks Workbooks { get; }
        Sheets Sheets { get; }
        bool Visible { get; set; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Add(object template);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
        void SaveAs(object fileName, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode,
            object conflictResolution, object addToMru, object textCodepage, object textVisualLayout, object local);
    }

    public interface Sheets : IEnumerable
    {
        object Add(object before, object after, object count, object type);
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Range Columns { get; }
        Range Range { get; }
    }

    public interface Worksheet : _Worksheet
    {
    }

    public interface Range
    {
        dynamic this[object rowIndex, object columnIndex] { get; set; }
        object NumberFormat { get; set; }
        object ColumnWidth { get; set; }
        object AutoFilter(object field, object criteria1, XlAutoFilterOperator op, object criteria2, object visibleDropDown);
    }
}
