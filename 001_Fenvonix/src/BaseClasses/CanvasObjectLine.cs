/*
 * Captures a Line shape as drawing data: its two endpoints in the line's own X1/Y1/X2/Y2
 * coordinates with no Canvas offset added, and a pen from its stroke, which is black when no
 * stroke is set.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Fenvonix.BaseClasses
{
    // Canvas에 생성된 개체
    public class CanvasObjectLine
    {
        private Line _lineObj;

        public CanvasObjectLine(Line lineObj)
        {
            _lineObj = lineObj;

            this.StartPoint = new Point(_lineObj.X1, _lineObj.Y1);
            this.EndPoint = new Point(lineObj.X2, _lineObj.Y2);
            this.Pen = new Pen(_lineObj.Stroke ?? Brushes.Black, _lineObj.StrokeThickness);
        }

        public Line lineObj => _lineObj; 
        public Point EndPoint { get; internal set; }
        public Point StartPoint { get; internal set; }
        public Pen Pen { get; internal set; }
    }
}
