// Stand-in for DevExpress WPF 15.2 (DevExpress.Export.CustomizeCellEventArgs): not served by any registry here.
using System.Drawing;

namespace DevExpress.Export
{
    public delegate void CustomizeCellEventHandler(CustomizeCellEventArgs e);

    /// <summary>One cell being written by an Excel export; a handler may change its Formatting.</summary>
    public class CustomizeCellEventArgs
    {
        public CustomizeCellEventArgs(int dataSourceRowIndex)
        {
            DataSourceRowIndex = dataSourceRowIndex;
            Formatting = new XlFormattingObject();
        }

        /// <summary>Index of the cell's row in the grid's data source (its list index).</summary>
        public int DataSourceRowIndex { get; private set; }

        public XlFormattingObject Formatting { get; private set; }
    }

    /// <summary>The look of an exported cell.</summary>
    public class XlFormattingObject
    {
        public XlFormattingObject()
        {
            Font = new XlFont();
        }

        public XlFont Font { get; private set; }
    }

    public class XlFont
    {
        /// <summary>Text colour; Color.Empty keeps the sheet's default.</summary>
        public Color Color { get; set; }
    }
}
