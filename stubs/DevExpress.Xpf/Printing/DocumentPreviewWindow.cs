// Stand-in for DevExpress WPF 15.2 (DevExpress.Xpf.Printing.DocumentPreviewWindow): not served by any registry here.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Utils.Localization;

namespace DevExpress.Xpf.Printing
{
    /// <summary>Shows the pages of its Model's report one under another, with Print and Print direct buttons.</summary>
    public class DocumentPreviewWindow : Window
    {
        /// <summary>
        /// Builds the whole preview once each time Model is set, with a toolbar holding only Print
        /// and Quick Print above the report's pages stacked in a scroll view; DevExpress's own
        /// window also offers zoom, navigation and export.
        /// </summary>
        private XtraReportPreviewModel m_model;

        public XtraReportPreviewModel Model
        {
            get { return m_model; }
            set
            {
                m_model = value;
                Content = m_model != null ? CreateView(m_model) : null;
            }
        }

        private static UIElement CreateView(XtraReportPreviewModel model)
        {
            Button print = new Button { Content = XtraLocalizer<PrintingStringId>.GetText(PrintingStringId.Print) };
            print.Click += (s, e) => model.ExecutePrint();
            Button printDirect = new Button { Content = XtraLocalizer<PrintingStringId>.GetText(PrintingStringId.PrintDirect) };
            printDirect.Click += (s, e) => model.ExecutePrintDirect();
            ToolBar bar = new ToolBar();
            bar.Items.Add(print);
            bar.Items.Add(printDirect);

            FixedDocument document = model.Document;
            StackPanel pages = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
            for (int i = 0; i < document.Pages.Count; i++)
            {
                DocumentPageView view = new DocumentPageView { DocumentPaginator = document.DocumentPaginator, PageNumber = i };
                pages.Children.Add(new Border
                {
                    Child = view,
                    Background = Brushes.White,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Margin = new Thickness(10)
                });
            }
            ScrollViewer scroll = new ScrollViewer
            {
                Content = pages,
                Background = Brushes.DarkGray,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
            };

            DockPanel root = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            root.Children.Add(bar);
            root.Children.Add(scroll);
            return root;
        }
    }
}
