/*
 * Shows a window whose embedded browser wb1 is sized to the given width and height, titled with
 * the given text and navigated to the given address.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using MjWpfControls;
using Fenvonix;
using Fenvonix.Modules;

// 인터넷 창으로 도움말 보여주
namespace Fenvonix
{
    public partial class ETaxV3HelpWindow : Window
    {        
        /// <summary>
        /// 생성자
        /// </summary> 
        public ETaxV3HelpWindow(string _url, double _width, double _height, string _title)
        {
            InitializeComponent();
            this.Title = _title;
            wb1.Width = _width;
            wb1.Height = _height;
            this.wb1.Navigate(_url);
        }
    }
}
