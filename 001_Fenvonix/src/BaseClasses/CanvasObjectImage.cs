/*
 * Captures an Image on a Canvas as drawing data: a rectangle from its position and explicit
 * Width/Height, its source, and the source's pixel size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fenvonix.BaseClasses
{
    // Canvas에 생성된 개체
    public class CanvasObjectImage
    {
        private Image _ImageObj;

        public ImageSource ImageSource { get; internal set; }
        public Size OriginalSize
        {
            get
            {
                // Pixel dimensions are reported only for bitmap sources. A vector source such as a
                // DrawingImage, or a null source, gives 0 by 0.
                if (ImageSource is BitmapSource imageSource)
                {
                    return new Size(imageSource.PixelWidth, imageSource.PixelHeight);
                }
                else
                {
                    return new Size(0, 0);
                }
            }
        }
        public Rect Rect { get; internal set; }

        public CanvasObjectImage(Image ImageObj)
        {
            _ImageObj = ImageObj;

            double left = 0, top = 0;

            // When the render transform is a TranslateTransform, its offset takes precedence over
            // the Canvas attached position; an unset Canvas value (NaN) becomes 0 below.
            if (ImageObj.RenderTransform is TranslateTransform transform)
            {
                left = transform.X;
                top = transform.Y;
            }
            else
            {
                left = Canvas.GetLeft(ImageObj);
                top = Canvas.GetTop(ImageObj);
            }

            var width = ImageObj.Width;
            var height = ImageObj.Height;

            Rect = new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top, width, height);
            ImageSource = ImageObj.Source;
        }

        public Image ImageObj => _ImageObj;
    }
}
