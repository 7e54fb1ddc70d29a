/*
 * Collects the lines, texts, borders and images of one printed page in four lists and copies them
 * onto a WPF Canvas on demand. Each Add method wraps its element in the matching canvas-object
 * type. ClearAllObjects empties the lists, and RenderTo replaces a canvas's children with the
 * stored elements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;


namespace Fenvonix.BaseClasses
{
    public class Page
    {
        /// <summary>
        /// Each list keeps insertion order, and RenderTo adds the elements in that same order.
        /// </summary>
        private List<CanvasObjectLine> CanvasLineList = new List<CanvasObjectLine>();
        private List<CanvasObjectText> CanvasTextList = new List<CanvasObjectText>();
        private List<CanvasObjectBorder> CanvasBorderList = new List<CanvasObjectBorder>();
        private List<CanvasObjectImage> CanvasImageList = new List<CanvasObjectImage>();

        public List<CanvasObjectLine> _CanvasLineList
        {
            get { return CanvasLineList; }
        }
        public void AddLine(Line _Line)
        {
            CanvasObjectLine canvasLine = new CanvasObjectLine(_Line);
            _CanvasLineList.Add(canvasLine);
        }

        public List<CanvasObjectText> _CanvasTextList
        {
            get { return CanvasTextList; }
        }
        /// <summary>
        /// When borderRect has a value, the text wrapper is built with that rectangle; otherwise it
        /// is built without one.
        /// </summary>
        public void AddText(TextBlock _Text, Rect? borderRect = null)
        {
            CanvasObjectText canvasText = borderRect.HasValue ? new CanvasObjectText(_Text, borderRect.Value) : new CanvasObjectText(_Text);
            _CanvasTextList.Add(canvasText);
        }

        public List<CanvasObjectBorder> _CanvasBorderList
        {
            get { return CanvasBorderList; }
        }
        public void AddBorder(Border _Border)
        {
            CanvasObjectBorder canvasText = new CanvasObjectBorder(_Border);
            _CanvasBorderList.Add(canvasText);
        }

        public List<CanvasObjectImage> _CanvasImageList
        {
            get { return CanvasImageList; }
        }
        public void AddImage(Image _Image)
        {
            CanvasObjectImage canvasText = new CanvasObjectImage(_Image);
            _CanvasImageList.Add(canvasText);
        }

        /// <summary>
        /// Only empties the lists; a canvas that was already rendered keeps its children until
        /// RenderTo runs on it again.
        /// </summary>
        public void ClearAllObjects()
        {
            CanvasLineList.Clear();
            CanvasTextList.Clear();
            CanvasBorderList.Clear();
            CanvasImageList.Clear();
        }

        /// <summary>
        /// Clears the canvas first, then adds lines, texts, borders and images in that order. With
        /// equal ZIndex a later child draws on top, so images cover borders, and borders cover
        /// texts and lines.
        /// </summary>
        public void RenderTo(Canvas canvas)
        {
            canvas.Children.Clear();

            foreach (var canvasLine in _CanvasLineList)
            {
                canvas.Children.Add(canvasLine.lineObj);
            }

            foreach (var canvasText in _CanvasTextList)
            {
                canvas.Children.Add(canvasText.textObj);
            }

            foreach (var canvasBorder in _CanvasBorderList)
            {
                canvas.Children.Add(canvasBorder.BorderObj);
            }

            foreach (var canvasImage in _CanvasImageList)
            {
                canvas.Children.Add(canvasImage.ImageObj);
            }
        }
    }
}
