/*
 * Turns a list of column shapes into one compact XML string and back, so a grid's column order,
 * width and visibility can be kept as a single text value. ToXml writes one Column element per
 * entry under a Layout root. FromXml reads them back in the same order and returns an empty list
 * when the text is blank or any element fails to read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace MjWpfControls
{
    /// <summary>그리드 열 하나의 저장된 모양: 순서, 너비, 보이기.</summary>
    public class ColumnLayout
    {
        public string FieldName { get; set; }
        public double Width { get; set; }
        public int VisibleIndex { get; set; }
        public bool Visible { get; set; }
    }

    /// <summary>
    /// 그리드 열 모양을 글자(XML)로 저장하고 다시 읽는다. IConfigManager에 그리드 이름을 키로 넣는 값이다.
    /// </summary>
    public static class GridLayoutRules
    {
        public static string ToXml(IEnumerable<ColumnLayout> _columns)
        {
            var root = new XElement("Layout");
            foreach (ColumnLayout c in _columns)
            {
                // Width uses the round-trip "R" format with the invariant culture, so FromXml,
                // which also parses with the invariant culture, gets back the same double on any
                // locale; 120.5 is always written as "120.5".
                root.Add(new XElement("Column",
                    new XAttribute("FieldName", c.FieldName ?? string.Empty),
                    new XAttribute("Width", c.Width.ToString("R", CultureInfo.InvariantCulture)),
                    new XAttribute("VisibleIndex", c.VisibleIndex),
                    new XAttribute("Visible", c.Visible)));
            }
            // DisableFormatting keeps the result on one line with no indentation.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>저장된 글자를 읽는다. 비었거나 읽을 수 없는 글자면 빈 목록(기본 모양 그대로).</summary>
        public static List<ColumnLayout> FromXml(string _xml)
        {
            var list = new List<ColumnLayout>();
            if (string.IsNullOrWhiteSpace(_xml))
                return list;

            try
            {
                XElement root = XElement.Parse(_xml);
                foreach (XElement e in root.Elements("Column"))
                {
                    list.Add(new ColumnLayout
                    {
                        FieldName = (string)e.Attribute("FieldName"),
                        Width = double.Parse((string)e.Attribute("Width"), CultureInfo.InvariantCulture),
                        VisibleIndex = (int)e.Attribute("VisibleIndex"),
                        Visible = (bool)e.Attribute("Visible"),
                    });
                }
            }
            catch (Exception)
            {
                // A missing Width, VisibleIndex or Visible attribute, or text that is not valid
                // XML, throws inside the loop. Clearing drops any columns already read, so the
                // caller gets all columns or none.
                list.Clear();
            }
            return list;
        }
    }
}
