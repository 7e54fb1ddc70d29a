/*
 * Captures a Border placed on a Canvas as drawing data: a rectangle, a fill brush, an outline pen,
 * and a wrapper for its child when that child is a TextBlock or an Image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fenvonix.BaseClasses
{
    // Canvas에 생성된 개체
    public class CanvasObjectBorder
    {
        private Border _BorderObj;

        public CanvasObjectImage InnerImage { get; }
        public Brush Brush { get; internal set; }
        public Pen Pen { get; internal set; }
        public Rect Rect { get; internal set; }
        public CanvasObjectText InnerText { get; }

        public CanvasObjectBorder(Border BorderObj)
        {
            _BorderObj = BorderObj;

            var left = Canvas.GetLeft(BorderObj);
            var top = Canvas.GetTop(BorderObj);
            var width = BorderObj.Width;
            var height = BorderObj.Height;

            // Canvas.GetLeft and GetTop return NaN when the attached value was never set; NaN is
            // mapped to 0.
            Rect = new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, width, height);
            Brush = BorderObj.Background ?? Brushes.Transparent;
            // Only the left border thickness sets the pen width. A missing background falls back
            // to a transparent fill and a missing border brush to a black outline.
            Pen = new Pen(BorderObj.BorderBrush ?? Brushes.Black, BorderObj.BorderThickness.Left);

            var innerPadding = BorderObj.Padding; // 내부 여백 고려.

            if (BorderObj.Child is TextBlock InnerText)
            {
                this.InnerText = new CanvasObjectText(InnerText, Rect);

                // Places the text at the border's corner plus padding: a border at (10,20) with
                // padding 4 puts the text at (14,24).
                this.InnerText.Position = new Point(Rect.X + innerPadding.Left, Rect.Y + innerPadding.Top);
            }
            else if (BorderObj.Child is Image InnerImage)
            {
                this.InnerImage = new CanvasObjectImage(InnerImage);
            }
        }

        public Border BorderObj => _BorderObj;
    }
}
