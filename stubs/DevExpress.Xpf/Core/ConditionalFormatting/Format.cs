// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Core.ConditionalFormatting.Format): not served by any registry here.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.ConditionalFormatting
{
    /// <summary>The look that a grid format condition gives to the cells it matches.</summary>
    public class Format : Freezable
    {
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(Format), new PropertyMetadata(null));

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new Format();
        }
    }
}
