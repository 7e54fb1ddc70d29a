/*
 * Captures a TextBlock as drawing data: a FormattedText built from its text and font settings
 * using the current culture and left-to-right flow, plus the typeface, size, brush and alignment
 * kept separately. Position is not set here; the caller assigns it, as CanvasObjectBorder does.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fenvonix.BaseClasses
{
    // Canvas에 생성된 개체
    public class CanvasObjectText
    {
        private TextBlock _textObj;

        public FormattedText FormattedText { get; internal set; }
        public Point Position { get; internal set; }
        public Point Position_Text { get; internal set; }
        public double LineHeight { get; private set; }
        public Typeface Typeface { get; }
        public double FontSize { get; }
        public Brush Foreground { get; }
        public TextAlignment Alignment { get; private set; }
        public CanvasObjectText(TextBlock textObj) : this(textObj, Rect.Empty)
        {
        }

        public CanvasObjectText(TextBlock textObj, Rect borderRect)
        {
            _textObj = textObj;

            this.FormattedText = new FormattedText(
                textObj.Text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(textObj.FontFamily, textObj.FontStyle, textObj.FontWeight, textObj.FontStretch),
                textObj.FontSize,
                textObj.Foreground);

            // Taken straight from the Canvas attached values with no NaN check, so an unset Left
            // or Top gives NaN here.
            Position_Text = new Point(Canvas.GetLeft(textObj), Canvas.GetTop(textObj));

            Typeface = new Typeface(_textObj.FontFamily, _textObj.FontStyle, _textObj.FontWeight, _textObj.FontStretch);
            FontSize = _textObj.FontSize;
            // The black fallback applies only to this property; the FormattedText above receives
            // the foreground as it is.
            Foreground = _textObj.Foreground ?? Brushes.Black;
            Alignment = _textObj.TextAlignment;
        }

        public TextBlock textObj => _textObj;
    }
}
