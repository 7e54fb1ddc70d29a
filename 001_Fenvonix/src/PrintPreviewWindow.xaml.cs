/*
 * Shows a multi-page Document on a WPF canvas and turns it into printer jobs, PNG files, PDF files
 * for mail, or faxes. The caller sets m_PageCount and the mode fields before InitializeDocument,
 * which creates the pages and opens the gate that lets spinner changes draw. Changing
 * pageSpinner's text draws that page through pageSpinner_TextChanged and DrawPage, which copy the
 * page's lines, texts, borders and images onto pageCanvas. Print, CaptureCanvas and
 * btnSaveImage_Click reuse that path, moving CurrentPageIndex and redrawing before they render
 * each page. Layout helpers take millimetres and convert them through Mm2Pixel, and DialogResult
 * carries the outcome back to the caller.
 */
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using MjWpfForms;
using MjWpfForms.PhpBridge;
using PdfSharp.Drawing;
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using IComponentConnector = System.Windows.Markup.IComponentConnector;
using Line = System.Windows.Shapes.Line;
using Page = Fenvonix.BaseClasses.Page;
using Point = System.Windows.Point;
using TextAlignment = System.Windows.TextAlignment;
using MessageBox = System.Windows.MessageBox;
#pragma warning disable 1591

namespace Fenvonix
{
    public partial class PrintPreviewWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Selects the file-name prefix CaptureCanvas gives each PDF; the numbering skips 3.
        /// </summary>
        public enum  PrintType
        {
            BillPrint = 0, CustomerLedger = 1, Estimate = 2, Receipt=4, Cancel=5
        }

        /// <summary>
        /// Changes the system default printer. GetPrinterSettings switches to the chosen queue and
        /// back so that a fresh PrintDialog picks up that queue's ticket; the returned success flag
        /// is not checked there.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(String Name);              //The printer name is in short format,i.e without \\yourserver\
        /// <summary>
        /// Null until InitializeDocument runs; every drawing, capture and print method dereferences
        /// it.
        /// </summary>
        private Document document = null;
        public Document Document
        {
            get
            {
                return document;
            }
        }

        /// <summary>
        /// Per-window user configuration, loaded in the constructor by this type's name and handed
        /// to the shared load and closing routines.
        /// </summary>
        private ZalneVia.IConfigManager m_cfgForm;

        public Canvas PageCanvas
        {
            get { return pageCanvas; }
        }

        public Canvas PageFrame
        {
            get { return pageCanvasFrame; }
        }

        /// <summary>
        /// Number of empty pages InitializeDocument creates; it is also the upper limit that
        /// pageSpinner_TextChanged and btnNextPage_Click enforce.
        /// </summary>
        public int m_PageCount
        {
            get;
            set;
        }

        /// <summary>
        /// Full queue name that Print looks for among local and connected queues; when no queue
        /// matches, the dialog keeps its own default queue. It is empty when no printer is
        /// reported.
        /// </summary>
        public String m_PrintName//프린터명
        {
            get; set;
        }
        
        /// <summary>
        /// DrawPagein adds page lines and texts only while this is true, and DocumentPaginatorEx
        /// receives the same flag.
        /// </summary>
        public bool m_bPrintBack = true; //뒷면을 인쇄할것인지 프린트 미리보기 창 종료 후 인쇄버튼 클릭시 판단해야한다.
        /// <summary>
        /// When true, Window_ContentRendered prints at once, and Print then sets the copy count
        /// directly instead of only when the ticket holds one copy.
        /// </summary>
        public bool m_bPreviewSkip = false; //미리보기를 스킵하고 인쇄를 바로 출력 할 것인지
        /// <summary>
        /// Copy count placed on the print ticket; Print decides per path whether it overrides the
        /// ticket's own count.
        /// </summary>
        public int m_iPrintSheetCount = 1;  //출력 매수
        public String m_sCustName = String.Empty;
        /// <summary>
        /// When non-empty, these two fields override the table and key column that btnShare_Click
        /// links each fax record to.
        /// </summary>
        public String m_sTableName = String.Empty;
        public String m_sColName = String.Empty;
        /// <summary>
        /// Fax number handed to the fax window as its starting value.
        /// </summary>
        public String m_sFaxno = String.Empty;
        public String m_iCcode = String.Empty;
        public bool m_sendMail = false;

        /// <summary>
        /// Stays false until InitializeDocument runs, so spinner text changes made before the
        /// document exists draw nothing.
        /// </summary>
        private bool m_PageLoading; //true로 바꾸면 미리보기 준비 완료
        /// <summary>
        /// Receipt mode gives a narrow, tall canvas and one print job per page. With
        /// Receipt_PrintType 0 it accepts the window without printing here.
        /// </summary>
        public bool m_bRcptPrint = false;

        public long m_nCurPoint; //보유 포인트
        public bool m_bFixedPoint;
        public string m_sExprieDate; //만료일
        public string m_sPtUserID;  //핸드폰 번호
        public string m_sPtUserName; //핸드폰 유저 이름

        public bool m_bTaxSendMail = false;
        /// <summary>
        /// Turns the print button into an issue button that only accepts the window, and hides the
        /// page-range panel.
        /// </summary>
        public bool m_bEtaxPreviewYn = false;
        /// <summary>
        /// Parallel inputs for mail: one customer name and one page count per PDF. m_sEmailPdfPaths
        /// receives the PDF paths CaptureCanvas wrote.
        /// </summary>
        public String[] m_sEmail_CustNames = null;
        public int[] m_iEmail_Pages = null;
        public String[] m_sEmailPdfPaths = null;

        /// <summary>
        /// Parallel arrays that btnShare_Click indexes by PDF: the record key, page count and kind
        /// of each fax. Kind 1 selects the sale or purchase header table, and any other kind
        /// selects the receipt or payment table.
        /// </summary>
        public string[] m_sBizmoashot_Midx = null;
        public int[] m_sBizmoashot_Pages = null;
        public int[] m_sBizmoashot_Ccode = null;
        public int[] m_sBizmoashot_gubun = null;

        /// <summary>
        /// SALE writes biztype 1 and picks the sale-side tables in btnShare_Click; any other mode
        /// writes 0 and picks the purchase side.
        /// </summary>
        public BizMode m_bizmode = BizMode.SALE;
        /// <summary>
        /// When true, btnShare_Click asks for confirmation before it sends.
        /// </summary>
        public Boolean m_bFaxyn = false; //이미팩스를 보낸건지 아닌지

        public Boolean m_bMootoInvoicePrintYn = false; //세금계산서 출력을 위해.
        /// <summary>
        /// Continuous printing disables page navigation in non-receipt mode and leaves the ticket's
        /// copy count untouched in Print's non-receipt paths. It also makes btnSaveImage_Click save
        /// only the pages listed in m_iContinue_Email_Pages.
        /// </summary>
        public Boolean m_bContinuePrintYn = false; //연속 출력
        public int[] m_iContinue_Email_Pages = null; //연속출력 페이지

        /// <summary>
        /// Drag state: the window-relative point where a pan began, and the translation the canvas
        /// had at that moment. Canvas_MouseMove adds the mouse travel to this translation.
        /// </summary>
        private Point m_mousePoint;   //마우스 x, y 좌표
        private TranslateTransform m_originalTransform;
        public String m_bBizMoashotFromTel = "";
        public String m_bBizMoashotToTel = "";
        public PageOrientation m_PageOrientation = PageOrientation.Portrait;   //출력물 가로 , 세로인지
        /// <summary>
        /// Chooses DocumentPaginatorEx, built from the Document and the printable size, over
        /// Paginator. It also skips the Refresh pass before printing.
        /// </summary>
        public bool m_bDocumentPaginatorExYn = false;
        public bool m_bPrintFontChange;
        public int m_iMidx;
        /// <summary>
        /// Loads the window config, then presets m_PrintName to the default print queue when
        /// GMod.DrivePrintYn reports a printer, or to empty otherwise. Passing false hides the
        /// print button.
        /// </summary>
        public PrintPreviewWindow(bool _isShowPrintBtn = true)
        {
            InitializeComponent();
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);

            if (GMod.DrivePrintYn())
            {
                LocalPrintServer lPrintserver = new LocalPrintServer();
                PrintQueue defaultPrintQueue = lPrintserver.DefaultPrintQueue;
                m_PrintName = defaultPrintQueue.FullName;   //프린터 정보를 찾는다.
            }
            else
                m_PrintName = "";

            if (_isShowPrintBtn == false)
                btnPrint.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Replaces any previous document with a fresh one holding m_PageCount pages numbered from
        /// 0, and enables spinner-driven drawing. m_PageCount must be set first; zero yields a
        /// document with no pages.
        /// </summary>
        public void InitializeDocument()
        {
            document = new Document();
            m_PageLoading = true;
            for (int loop = 0; loop < m_PageCount; loop++)
                document.AddPage(loop);
        }


        /// <summary>
        /// Closes at once when the shared load routine refuses. Mail and e-tax modes relabel the
        /// print button and hide the page-range panel, and continuous non-receipt printing disables
        /// page navigation. Receipt mode narrows the canvas, its frame and the print group to a
        /// strip 316.2 wide and 3000 high.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            if (m_sendMail || m_bTaxSendMail || m_bEtaxPreviewYn)
            {
                if(m_bEtaxPreviewYn)
                {
                    lblPrint.Content = "발행";
                    lblClose.Content = "취소(_C)";
                    imgPrint.Source = new BitmapImage(new Uri("/Images/국세청전송_32.png", UriKind.Relative));
                }
                else
                    lblPrint.Content = "메일전송(F2)";

                dplPrintPageSetting.Visibility = Visibility.Collapsed;
            }
            else if(!m_bRcptPrint && m_bContinuePrintYn)
            {
                btnPrevPage.IsEnabled = false;
                btnNextPage.IsEnabled = false;
                pageSpinner.IsEnabled = false;
            }

            if (m_bRcptPrint)
            {
                pageCanvasFrame.Width = 316.2;
                pageCanvas.Width = 316.2;
                gdPrintGroup.Width = 316.2;
                pageCanvasFrame.Height = 3000;
                pageCanvas.Height = 3000;
                gdPrintGroup.Height = 3000;
            }
        }
        /// <summary>
        /// Hands the config back to the shared closing routine, pairing it with the load routine in
        /// Window_Loaded.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }


        /// <summary>
        /// F2 and F7 without modifiers act as the print button. Marking the event handled stops the
        /// tunnelling key from reaching the focused control.
        /// </summary>
        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                case Key.F7:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnPrint);
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Setting the spinner to 1 draws the first page through pageSpinner_TextChanged. In
        /// preview-skip mode the window then prints at once. The exception is receipt mode with
        /// Receipt_PrintType 0, which closes with a true result without printing here.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            pageSpinner.Text = "1";
            
            if (m_bPreviewSkip)
            {
                if(m_bRcptPrint && Fenvonix.Properties.Settings.Default.Receipt_PrintType == 0 )
                {
                    DialogResult = true;
                    Close();
                    return;
                }
                Print();
            }
        }

        /// <summary>
        /// Converts millimetres to device units at the DPI held in the PrintControl setting. With a
        /// setting of 96, an A4 width of 210 mm gives 210 × 96 / 25.4 ≈ 793.7.
        /// </summary>
        public static double Mm2Pixel(double _dMM)
        {
            
            double dDpiAsMillimeters = Properties.Settings.Default.PrintControl / 25.4;    //적용될 DPI 변경부분
            return _dMM * dDpiAsMillimeters;
        }

        /// <summary>
        /// Builds a line whose end points are given in millimetres; the thickness is used in device
        /// units as given.
        /// </summary>
        public Line Line(double x1, double y1, double x2, double y2, Color color, int iThick = 1)
        {
            return new Line
            {
                StrokeThickness = iThick,
                Stroke = new SolidColorBrush(color),
                X1 = Mm2Pixel(x1),
                X2 = Mm2Pixel(x2),
                Y1 = Mm2Pixel(y1),
                Y2 = Mm2Pixel(y2),
            };
        }

        /// <summary>
        /// Places a text block at a millimetre position; the font size is not converted. An empty
        /// font name keeps the inherited font.
        /// </summary>
        public TextBlock Text(double x, double y, string text, Color color, double isize = 12, bool bold = false,string bFontName = "")
        {
            FontFamily familyFont = null;
            TextBlock txtBlock = new TextBlock();
            if (bFontName != "")
            {
                familyFont = new FontFamily(bFontName);
                txtBlock.FontFamily = familyFont;
            }

           
            txtBlock.Text = text;
            txtBlock.Foreground = new SolidColorBrush(color);
            txtBlock.FontSize = isize;
            txtBlock.FontWeight = FontWeights.Normal;
            if (bold)
                txtBlock.FontWeight = FontWeights.Bold;

            

            Canvas.SetLeft(txtBlock, Mm2Pixel(x));
            Canvas.SetTop(txtBlock, Mm2Pixel(y));


            return txtBlock;
        }

       
        
        //x, y, 가로 세로, 제목, 색상, 폰트 크기 , text 정렬 방식, 진하겐, 이미지 여부, 텍스트 배경색상, 폰트사이즈 높이, 폰트사이즈 넓이, 글씨 잘림 여부
        public Border Border(double x, double y, double w, double h, string text, Color color, double isize = 12
            , TextAlignment textalignment = TextAlignment.Left, bool bold = false, bool bitmap = false, bool bBack = false, bool bWrap = true, bool bFamilyFont = true, string bFontName = "", VerticalAlignment VerticalMent = VerticalAlignment.Center, double iXsizeUp = 0, double iYsizeUp = 0, string sign_nidx = "0"
            ,bool bBackGround = false, bool bBorderBrushYn = false,bool bBackGroundNOOpacity = false, bool bBorderRenderTransformYn = false
            , System.Drawing.Bitmap bitmap_img = null)
        {
            // An explicit font name wins. Otherwise an alternate font is used only for one
            // database user with m_bPrintFontChange set, and the default font for everyone else.
            // The chosen font reaches the text only when bFamilyFont is true.
            FontFamily familyFont = null;
            if (bFontName != "")
                familyFont = new FontFamily(bFontName);
            else
            {
                if (GVar.Db.DbUser == "dralenia2019" && m_bPrintFontChange)
                    familyFont = new FontFamily("Arial");
                else
                    familyFont = new FontFamily("굴림체");
            }
           
            // The border is the returned element. Its 2-unit black outline is added only with
            // bBorderBrushYn.
            Border border = new Border();
            if (bBorderBrushYn)
            {
                border.BorderThickness = new Thickness(2);
                border.BorderBrush = System.Windows.Media.Brushes.Black;
            }

            var textBlock = new TextBlock();
            // In text mode the text block carries the content and all styling, and becomes the
            // border's only child.
            if (!bitmap)
            {
                textBlock.Text = text;
                textBlock.Foreground = new SolidColorBrush(color);
                textBlock.FontSize = isize;
                if (bFamilyFont)
                    textBlock.FontFamily = familyFont;

                textBlock.FontWeight = FontWeights.Normal;
                if (bWrap)
                    textBlock.TextWrapping = TextWrapping.Wrap;
                else
                    textBlock.TextWrapping = TextWrapping.NoWrap;

                if (bold)
                    textBlock.FontWeight = FontWeights.Bold;
                textBlock.TextAlignment = textalignment;
                // bBack paints the text background in the same colour as the text.
                if (bBack)
                    textBlock.Background = new SolidColorBrush(color);

                // bBackGround also fills the border with the text colour. Without
                // bBackGroundNOOpacity, both brushes get 0.1 opacity, which gives a faint tinted
                // box holding faint text.
                if(bBackGround)
                {
                    if(bBackGroundNOOpacity)
                    {
                        textBlock.Foreground = new SolidColorBrush(color);
                        border.Background = new SolidColorBrush(color); ;
                    }
                    else
                    {
                        textBlock.Foreground = new SolidColorBrush(color);
                        textBlock.Foreground.Opacity = 0.1;
                        border.Background = new SolidColorBrush(color);
                        border.Background.Opacity = 0.1;
                    }
                }

                textBlock.VerticalAlignment = VerticalMent;

                // Any non-zero factor enables scaling, and both factors are applied as given, so
                // 1.5 and 0 stretch X by half and scale Y to nothing. The transform goes on the
                // text, or on the whole border with bBorderRenderTransformYn. A render transform
                // does not change the layout size.
                if (iXsizeUp != 0 || iYsizeUp != 0)
                {
                    ScaleTransform scaleTransform = new ScaleTransform();
                    scaleTransform.ScaleX = iXsizeUp;
                    scaleTransform.ScaleY = iYsizeUp;

                    if (!bBorderRenderTransformYn)
                        textBlock.RenderTransform = scaleTransform;
                    else
                        border.RenderTransform = scaleTransform;
                }

                border.Child = textBlock;
            }
            else
            {
                // Image mode draws only when a System.Drawing bitmap is passed. The bitmap is
                // converted to a frozen WPF image and stretched to the border's size.
                if (bitmap_img != null)
                {
                    BitmapImage bitmapImage = ConvertBitmapToBitmapImage(bitmap_img);
                    Image img = new Image();
                    img.Source = bitmapImage;
                    img.Stretch = Stretch.Fill;
                    border.Child = img;
                }
                else
                {
                    if (text != null && text != string.Empty && File.Exists(new Uri(text).LocalPath) && iXsizeUp == 0)
                    {
                    }
                }
            }
            // Size and position are converted from millimetres after the content is built, so they
            // apply to text and image borders alike.
            border.Width = Mm2Pixel(w);
            border.Height = Mm2Pixel(h);
            Canvas.SetLeft(border, Mm2Pixel(x));
            Canvas.SetTop(border, Mm2Pixel(y));

            // sign_nidx must parse as an integer, or int.Parse throws; any positive key loads a
            // signature. The stored base64 text is decoded and re-saved as sign.png in a Sign
            // folder under the program folder, replacing the previous file, then loaded back.
            if (int.Parse(sign_nidx) > 0)
            {
                string Get_sign_img_qry = "SELECT sign FROM sign_img WHERE nidx = " + sign_nidx;
                byte[] imageBytes = Convert.FromBase64String(GVar.Db.GetDataRow(Get_sign_img_qry)["sign"].ToString());

                using (MemoryStream ms = new MemoryStream(imageBytes))
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms))
                {
                    string sFolderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sign");
                    Directory.CreateDirectory(sFolderPath);

                    string sIconPath = System.IO.Path.Combine(sFolderPath, "sign.png");
                    bmp.Save(sIconPath, System.Drawing.Imaging.ImageFormat.Png);

                    Uri imageUri = new Uri(sIconPath);
                    BitmapImage imgBitmap = new BitmapImage();

                    imgBitmap.BeginInit();
                    // OnLoad reads the file fully at EndInit, so the file is not held open.
                    // IgnoreImageCache forces a fresh read because every signature reuses the same
                    // path, and Freeze makes the image immutable.
                    imgBitmap.CacheOption = BitmapCacheOption.OnLoad;
                    imgBitmap.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                    imgBitmap.UriSource = imageUri;
                    imgBitmap.EndInit();
                    imgBitmap.Freeze();

                    // The first signature goes to imgSeal3 and every later one to imgSeal4, so a
                    // third call replaces the second. Each is sized 30 × 120 mm and shifted 20 mm
                    // left and 5 mm up from the border's position; the returned border gets no
                    // image.
                    if (imgSeal3.Source == null)
                    {
                        imgSeal3.Source = imgBitmap;
                        imgSeal3.Width = Mm2Pixel(30);
                        imgSeal3.Height = Mm2Pixel(120);
                        imgSeal3.RenderTransform = new TranslateTransform(Mm2Pixel(x-20), Mm2Pixel(y-5));
                    }
                    else
                    {
                        imgSeal4.Source = imgBitmap;
                        imgSeal4.Width = Mm2Pixel(30);
                        imgSeal4.Height = Mm2Pixel(120);
                        imgSeal4.RenderTransform = new TranslateTransform(Mm2Pixel(x - 20), Mm2Pixel(y - 5));
                    }
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            
            return border;
        }

        
        public Image Image(double x, double y, double w, double h, string text, Color color, double isize = 12
           , TextAlignment textalignment = TextAlignment.Left, bool bold = false, bool bitmap = false, bool bBack = false, bool bWrap = true, bool bFamilyFont = true)
        {
            Image img = new Image();
            if (text != null && text != string.Empty)
            {
                Uri url = new Uri(text);
                bool bolret = File.Exists(url.LocalPath);
            }

            img.Width = Mm2Pixel(w);
            img.Height = Mm2Pixel(h);
            Canvas.SetLeft(img, Mm2Pixel(x));
            Canvas.SetTop(img, Mm2Pixel(y));

           

            return img;
        }

        /// <summary>
        /// Adds thousands separators to the integer part and keeps any decimal part exactly as
        /// written, without rounding. 1234567 gives 1,234,567, and 1234.50 gives 1,234.50. Null
        /// input throws, and so does empty or non-numeric input.
        /// </summary>
        public String SetComma(String argNum)
        {
            String result = string.Empty;

            if (argNum.Contains("."))
            {
                int iLength = argNum.Substring(argNum.IndexOf('.')).Length;
                char[] spliter = { '.' };
                string[] remainder = argNum.Split(spliter);

                string sFormat1 = string.Format("{0:#,0}", double.Parse(remainder[0]));
                // A value between -1 and 0, such as -0.5, has an integer part of zero, so the
                // minus sign is prefixed to the formatted integer part explicitly.
                if (double.Parse(argNum) < 0 && double.Parse(argNum) > -1)
                    sFormat1 = "-" + sFormat1;
                result = String.Format("{0}.{1}", sFormat1, remainder[1]);
            }
            else
            {
                string sFormat1 = string.Format("{0:#,0}", double.Parse(argNum));
                result = string.Format("{0}", sFormat1);
            }

            return result;
        }

        /// <summary>
        /// Draws the page the spinner shows, but only after InitializeDocument has run. Values
        /// above m_PageCount are rewritten to the last page and values below 1 to 1, and then the
        /// 1-based number becomes the 0-based CurrentPageIndex. A FormatException is ignored,
        /// leaving the current drawing in place.
        /// </summary>
        private void pageSpinner_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (m_PageLoading)
                {
                    if (m_PageCount < pageSpinner.Value)
                        pageSpinner.Text = m_PageCount.ToString();
                    if (pageSpinner.Value <= 0)
                        pageSpinner.Text = "1";

                    document.CurrentPageIndex = (int)pageSpinner.Value - 1;
                    DrawPage();
                }
            }
            catch (System.FormatException)
            {
                ;
            }
        }

        /// <summary>
        /// Clears pageCanvas and draws page _page, counted from 0. Lines and texts appear only with
        /// m_bPrintBack; borders and images always appear. A full collection runs on every
        /// hundredth page and on the last one, so with 250 pages it runs at indexes 99, 199 and
        /// 249.
        /// </summary>
        public void DrawPagein(int _page)
        {
            pageCanvas.Children.Clear();
            int iPageCount = document.PageCount;
            if ((_page + 1) % 100 == 0 || _page + 1 == iPageCount)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            document.CurrentPageIndex = _page;
            Page page = document.CurrentPage;

            bool bExistsBackImage = false;

            if (m_bPrintBack)
                bExistsBackImage = true;

            if (bExistsBackImage)
            {
                foreach (CanvasObjectLine lineObj in page._CanvasLineList)
                    pageCanvas.Children.Add(lineObj.lineObj);

                foreach (CanvasObjectText textObj in page._CanvasTextList)
                    pageCanvas.Children.Add(textObj.textObj);
            }
            


            foreach (CanvasObjectBorder borderObj in page._CanvasBorderList)
                pageCanvas.Children.Add(borderObj.BorderObj);


            foreach (CanvasObjectImage ImageObj in page._CanvasImageList)
                pageCanvas.Children.Add(ImageObj.ImageObj);
        }
        /// <summary>
        /// Redraws the current page from scratch. Children are added as lines, then texts, then
        /// borders, then images, and later children paint on top, so images cover borders and
        /// borders cover text. A forced collection runs when the 1-based page number is a multiple
        /// of 100.
        /// </summary>
        public void DrawPage()
        {
            pageCanvas.Children.Clear();
            if ((document.CurrentPageIndex + 1) % 100 == 0)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            Page page = document.CurrentPage;        
            
            foreach (CanvasObjectLine lineObj in page._CanvasLineList)
                pageCanvas.Children.Add(lineObj.lineObj);

            foreach (CanvasObjectText textObj in page._CanvasTextList)
                pageCanvas.Children.Add(textObj.textObj);

            foreach (CanvasObjectBorder borderObj in page._CanvasBorderList)
                pageCanvas.Children.Add(borderObj.BorderObj);


            foreach (CanvasObjectImage ImageObj in page._CanvasImageList)
                pageCanvas.Children.Add(ImageObj.ImageObj);
            
        }

        /// <summary>
        /// Performs the same steps as DrawPage, in the same order.
        /// </summary>
        public void DrawPageRender()
        {
            pageCanvas.Children.Clear();
            if ((document.CurrentPageIndex + 1) % 100 == 0)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            Page page = document.CurrentPage;

            foreach (CanvasObjectLine lineObj in page._CanvasLineList)
                pageCanvas.Children.Add(lineObj.lineObj);

            foreach (CanvasObjectText textObj in page._CanvasTextList)
                pageCanvas.Children.Add(textObj.textObj);

            foreach (CanvasObjectBorder borderObj in page._CanvasBorderList)
                pageCanvas.Children.Add(borderObj.BorderObj);


            foreach (CanvasObjectImage ImageObj in page._CanvasImageList)
                pageCanvas.Children.Add(ImageObj.ImageObj);
        }

        /// <summary>
        /// Walks the spinner through every page from 1 to the last, so pageSpinner_TextChanged
        /// draws each page in turn. It pumps the dispatcher after each step so the drawing and the
        /// progress dialog update. Print runs it before it builds a plain Paginator, and it leaves
        /// the last page on screen.
        /// </summary>
        public void Refresh()
        {
            int iPageCount = document.PageCount;
            ProgressDialog pDlg = new ProgressDialog();
            pDlg.Show(Owner, "인쇄형식으로 변환중...", iPageCount);
            for (int i = 1; i <= iPageCount; i++)
            {
                pageSpinner.Text = i.ToString();
                UiHelper.DoEvents();
                pDlg.Increase();
            }
            pDlg.Close();
        }
        /// <summary>
        /// Resets zoom and pan first, then acts by mode. E-tax preview accepts and closes, and mail
        /// mode writes PDFs, restores the shown page and closes with the login result. Receipt mode
        /// with Receipt_PrintType 0 accepts without printing, and anything else prints. The flags
        /// are tested in that order, so e-tax wins over mail.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            StBaseSet();

            if (m_bEtaxPreviewYn)
            {
                DialogResult = true;
                Close();
                return;
            }
 
            else if (m_sendMail)
            {
                int _PageCount = document.PageCount;
                // CaptureCanvas moves the current page, so the index is saved to redraw the page
                // the user was viewing.
                int _iPage = document.CurrentPageIndex;
                m_sEmailPdfPaths = CaptureCanvas(PrintType.Receipt, m_iEmail_Pages, m_sEmail_CustNames);

                if (_PageCount > 1)
                {
                    document.CurrentPageIndex = _iPage;
                    DrawPage();
                }

                EmailLoginWindow EmailWnd = new EmailLoginWindow();
                EmailWnd.Owner = this;
                bool? result = EmailWnd.ShowDialog();
                if (result == true)
                {
                    // After a successful login, the point balance, expiry and user details are
                    // copied into this window's public fields.
                    m_nCurPoint = EmailWnd.m_nCurPoint;
                    m_bFixedPoint = EmailWnd.m_bFixedPoint;
                    m_sExprieDate = EmailWnd.m_sExprieDate;
                    m_sPtUserID = EmailWnd.m_sPtUserID;
                    m_sPtUserName = EmailWnd.m_sPtUserName;

                    DialogResult = true;
                }
                else
                    DialogResult = false;
                Close();
            }
            else if (m_bRcptPrint && Fenvonix.Properties.Settings.Default.Receipt_PrintType == 0)
            {
                DialogResult = true;
                Close();
            }
            else
            {
                Print();
            }

            // Runs after every branch, including those that closed the window. If the
            // BarcodeImages folder under the program folder exists, it is deleted with all its
            // contents.
            string folderPath = String.Empty;
            folderPath = AppDomain.CurrentDomain.BaseDirectory + "BarcodeImages";
            DirectoryInfo barCodeDi = new DirectoryInfo(folderPath);
            if (barCodeDi.Exists)
                Directory.Delete(folderPath, true);
        }
        /// <summary>
        /// Returns a copy of the ticket that a PrintDialog would use for printer. A new PrintDialog
        /// opens on the system default queue. So when printer differs, the default is switched to
        /// it, a second dialog reads its ticket, and the old default is restored. Any exception
        /// falls back to a copy of the queue's current job ticket.
        /// </summary>
        private static PrintTicket GetPrinterSettings(PrintQueue printer)
        {
            try
            {
                var dlg = new System.Windows.Controls.PrintDialog();
                var selectName = printer.FullName;
                var currName = dlg.PrintQueue.FullName;
                PrintTicket pt;
                if (currName != selectName)
                {
                    SetDefaultPrinter(selectName);
                    dlg = new System.Windows.Controls.PrintDialog();
                    pt = dlg.PrintTicket;
                    SetDefaultPrinter(currName);
                }
                else
                    pt = dlg.PrintTicket;
                return pt.Clone();
            }
            catch
            {
                return printer.CurrentJobSettings.CurrentPrintTicket.Clone();
            }
        }

        /// <summary>
        /// Sends the document to the printer. With no printer reported, it shows a message and
        /// returns a true result. Otherwise it minimises the window, redraws every page unless
        /// DocumentPaginatorEx is used, picks the queue named by m_PrintName with its ticket, sets
        /// the page range and prints. Pages are cleared afterwards whether printing succeeded or
        /// threw; the early no-printer return skips that step.
        /// </summary>
        private void Print()
        {
            WaitDialog pDlg = null;
            try
            {
                if (!GMod.DrivePrintYn())
                {
                    MessageBox.Show("설치된 프린터가 없기 때문에 인쇄는 되지 않습니다.", "확인");
                    DialogResult = true;
                    return;
                }
                if (this.WindowState == WindowState.Normal || this.WindowState == WindowState.Maximized)
                    this.WindowState = WindowState.Minimized;

                if (!m_bDocumentPaginatorExYn)
                    Refresh();

                var dialog = new System.Windows.Controls.PrintDialog();
                dialog.PageRangeSelection = PageRangeSelection.AllPages;
                dialog.UserPageRangeEnabled = true;

                PrintServer printServer = new PrintServer();
                EnumeratedPrintQueueTypes[] queueAttributes = { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections };

                foreach (PrintQueue printQueue in printServer.GetPrintQueues(queueAttributes))
                {
                    if (printQueue.FullName == m_PrintName)
                    {
                        System.Printing.PrintTicket pt = new System.Printing.PrintTicket();
                        pt = GetPrinterSettings(printQueue);
                        dialog.PrintQueue = printQueue;
                        dialog.PrintTicket = pt;                           
                        break;
                    }
                }

                // An empty start box means page 1, and an empty end box means the last page.
                // Non-numeric text makes int.Parse throw, which the catch reports. These numbers
                // drive the receipt loops even when chkPrintPageSetting is unchecked.
                int iFirstNum = 0, iEndNum = 0;
                if (txtSPage.Text.ToString().Equals(string.Empty))
                    iFirstNum = 1;
                else
                    iFirstNum = int.Parse(txtSPage.Text.ToString());

                if (txtEPage.Text.ToString().Equals(string.Empty))
                    iEndNum = document.PageCount;
                else
                    iEndNum = int.Parse(txtEPage.Text.ToString());

                // With the range box unchecked, the whole document is printed; for 12 pages that
                // is 1 to 12.
                if (chkPrintPageSetting.IsChecked == true)
                {
                    dialog.PageRange = new System.Windows.Controls.PageRange(iFirstNum, iEndNum);
                }
                else
                    dialog.PageRange = new System.Windows.Controls.PageRange(1, document.PageCount);

                DialogResult = true;

                Document Docs = Document;
                // The printable size taken from the chosen ticket is passed to
                // DocumentPaginatorEx.
                Size size = new System.Windows.Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                pDlg = new WaitDialog(Application.Current.MainWindow, "프린터로 전송중...");
                System.Windows.Documents.DocumentPaginator paginator = null;

                if (m_bPreviewSkip)
                {
                    #region "m_bPreviewSkip"
                    // Non-receipt output is one print job for the whole range. The copy count is
                    // forced to m_iPrintSheetCount unless continuous printing is on.
                    if (!m_bRcptPrint)
                    {
                        if (!m_bDocumentPaginatorExYn)
                            paginator = new Paginator(this, dialog.PageRange);
                        else
                            paginator = new DocumentPaginatorEx(this, Docs, dialog.PageRange, size, m_bPrintBack);
                        if (!m_bContinuePrintYn)
                        {
                            dialog.PrintTicket.CopyCount = m_iPrintSheetCount;
                        }
                        dialog.PrintDocument(paginator, "인쇄");
                    }
                    else
                    {
                        //영수식 인쇄로 인하여 시간단축을 위해 별도의 과정을 거침
                        for (int i = iFirstNum; i <= iEndNum; i++)
                        {
                            // Receipt output sends one job per page, so a range of 2 to 4 gives
                            // three jobs, each with the copy count forced.
                            dialog.PageRange = new System.Windows.Controls.PageRange(i, i);
                            if (!m_bDocumentPaginatorExYn)
                                paginator = new Paginator(this, dialog.PageRange);
                            else
                                paginator = new DocumentPaginatorEx(this, Docs, dialog.PageRange, size, m_bPrintBack);
                            dialog.PrintTicket.CopyCount = m_iPrintSheetCount;
                            dialog.PrintDocument(paginator, "인쇄");
                        }
                    }
                    #endregion
                }
                else
                {
                    #region "m_bPreviewSkip not"
                    if (!m_bRcptPrint)
                    {
                        if (!m_bDocumentPaginatorExYn)
                            paginator = new Paginator(this, dialog.PageRange);
                        else
                            paginator = new DocumentPaginatorEx(this, Docs, dialog.PageRange, size, m_bPrintBack);

                        // Here m_iPrintSheetCount replaces only a ticket copy count of exactly 1,
                        // so a larger count already on the ticket stays.
                        if (!m_bContinuePrintYn)
                        {
                            if (dialog.PrintTicket.CopyCount == 1)
                            {
                                dialog.PrintTicket.CopyCount = m_iPrintSheetCount;
                            }
                        }

                        dialog.PrintDocument(paginator, "인쇄");
                    
                    }
                    else
                    {
                        //영수식 인쇄로 인하여 시간단축을 위해 별도의 과정을 거침
                        for (int i = iFirstNum; i <= iEndNum; i++)
                        {
                            dialog.PageRange = new System.Windows.Controls.PageRange(i, i);
                            if (!m_bDocumentPaginatorExYn)
                                paginator = new Paginator(this, dialog.PageRange);
                            else
                                paginator = new DocumentPaginatorEx(this, Docs, dialog.PageRange, size, m_bPrintBack);

                            // The ticket persists across iterations. After the first page replaces
                            // a count of 1, later pages find the new count and keep it.
                            if (dialog.PrintTicket.CopyCount == 1)
                                dialog.PrintTicket.CopyCount = m_iPrintSheetCount;
                            dialog.PrintDocument(paginator, "인쇄");
                        }
                    }
                    #endregion
                }

                if (pDlg != null)
                {
                    pDlg.Close();
                    pDlg = null;
                }
            }
            catch (Exception ex)
            {
                // On failure the wait dialog is closed and the error text is shown. Pages are
                // cleared here and again after the catch.
                if (pDlg != null)
                {
                    pDlg.Close();
                    pDlg = null;
                }
                System.Windows.MessageBox.Show("인쇄 중 오류가 발생했습니다."+"\n"+ex.Message);
                if (Document != null)
                    Document.ClearAllPages();
            }
            //print 작업 끝나면 전체 캐쉬 삭제한다.
            if (Document != null)
                Document.ClearAllPages();
        }
        /// <summary>
        /// Removes the nine characters that Windows forbids in file names from each non-empty
        /// entry. The array is changed in place and the same array is returned, so the caller's
        /// names come back cleaned; a null entry throws.
        /// </summary>
        public string[] SpecialCharChange(string[] _value)
        {
            for (int i = 0; i < _value.Length; i++)
            {
                if (_value[i] != "")
                {
                    _value[i] = _value[i].Replace(@"\", "");
                    _value[i] = _value[i].Replace("/", "");
                    _value[i] = _value[i].Replace(":", "");
                    _value[i] = _value[i].Replace("?", "");
                    _value[i] = _value[i].Replace("<", "");
                    _value[i] = _value[i].Replace(">", "");
                    _value[i] = _value[i].Replace("|", "");
                    _value[i] = _value[i].Replace("\"", "");
                    _value[i] = _value[i].Replace("*", "");
                }
            }
            return _value;
        }

        /// <summary>
        /// Renders pages to PNG files and packs them into one A4 PDF per company name, or into a
        /// single PDF when no names are given, and returns the PDF paths in name order. Pages are
        /// taken in sequence across PDFs: with counts {2, 1} and names {A, B}, A gets pages 1–2 and
        /// B gets page 3. Without counts, each PDF takes the document's page count.
        /// </summary>
        public string[] CaptureCanvas(PrintType _type, int[] _pageCount = null, string[] _comp_name = null)
        {
            string emailFileFolderPath = AppDomain.CurrentDomain.BaseDirectory + "ExpBillPrint";
            if (!System.IO.Directory.Exists(emailFileFolderPath))
            {
                System.IO.Directory.CreateDirectory(emailFileFolderPath);
            }


            // Shared PNG name prefix for this call, stamped to the second.
            string png_path = emailFileFolderPath + "\\Exp" + DateTime.Now.ToString("yyMMdd_HHmmss");
            ArrayList aPngFiles = new ArrayList();
            int _iPage = 0;
            if (_comp_name != null)
                SpecialCharChange(_comp_name);
            int iCompCount = _comp_name == null ? 1 : _comp_name.Length;
            string[] pdf_path = new string[iCompCount];
            int j = 0;
            string type_path = string.Empty;
            if (_type == PrintType.BillPrint)
                type_path = "청구서_";
            else if (_type == PrintType.CustomerLedger) //원장
                type_path = "원장_";
            else if (_type == PrintType.Estimate)
                type_path = "견적서_";
            else if (_type == PrintType.Receipt)
                type_path = "거래명세서_";
            else if (_type == PrintType.Cancel)
                type_path = "거래명세서_발행취소_";

            // Each PDF name is the type prefix, then the company name or a temp marker, then a
            // timestamp.
            if (_comp_name == null)
                pdf_path[0] = emailFileFolderPath + @"\" + type_path + "temp_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".pdf";
            else
            {
                if (_comp_name.Length == 1)
                {
                    pdf_path[0] = emailFileFolderPath + @"\" + type_path + _comp_name[0] + "_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".pdf";
                }
                else
                {
                    foreach (string pdf_path_sub3 in _comp_name)
                    {
                        pdf_path[j++] = emailFileFolderPath + @"\" + type_path + pdf_path_sub3 + "_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".pdf";
                    }
                }
            }


            for (int z = 0; z < iCompCount; z++)
            {

                int _CaptureCnt = 0;
                if (_pageCount == null)
                    _CaptureCnt = document.PageCount;
                else
                    _CaptureCnt = _pageCount[z];

                // The PNG list is reset for each PDF, so each PDF holds only its own pages.
                if (aPngFiles != null)
                    aPngFiles.Clear();


                for (int i = 0; i < _CaptureCnt; i++)
                {
                    string pngfilename = png_path;
                    
                    int Width = (int)pageCanvas.Width;
                    int Height = (int)pageCanvas.Height;
                    // _iPage keeps counting across PDFs, which is what makes the page split
                    // sequential.
                    document.CurrentPageIndex = _iPage++;
                    DrawPage();
                    // Measure and Arrange bring the canvas layout up to date before the frame is
                    // rendered at 96 DPI, one bitmap pixel per device unit.
                    RenderTargetBitmap rtb = new RenderTargetBitmap(Width, Height, 96, 96, PixelFormats.Pbgra32);
                    pageCanvas.Measure(new Size((int)pageCanvas.Width, (int)pageCanvas.Height));
                    pageCanvas.Arrange(new Rect(new Size((int)pageCanvas.Width, (int)pageCanvas.Height)));
                    rtb.Render(pageCanvasFrame);

                    var pngEncoder = new PngBitmapEncoder();
                    pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                    rtb.Freeze();
                    // With a company name and a multi-page document, PNGs are named prefix_A_1,
                    // prefix_A_2, and so on. Without a name they carry the 1-based overall page
                    // number, and a one-page document without a name uses the bare prefix.
                    if (_comp_name != null && _comp_name[z] != string.Empty)
                    {
                        if (document.PageCount > 1)
                            pngfilename += "_" + _comp_name[z] + "_" + (i + 1).ToString();
                        else
                            pngfilename += "_" + _comp_name[z];
                    }
                    else if (document.PageCount > 1)
                        pngfilename += "_" + _iPage.ToString();
                    
                    pngfilename += ".png";

                    aPngFiles.Add(pngfilename);
                    
                    // CreateNew throws an IOException when a file of that name already exists.
                    using (var stm = new FileStream(pngfilename, FileMode.CreateNew, FileAccess.Write))
                    {
                        pngEncoder.Save(stm);
                        stm.Close();
                        stm.Dispose();
                    }

                    GC.SuppressFinalize(pngEncoder);
                }

                PdfSharp.Pdf.PdfDocument pdf_doc = new PdfSharp.Pdf.PdfDocument();

                // This is the ratio of physical to logical screen width, such as 1920 / 1536 =
                // 1.25 at 120 DPI. Each PNG is redrawn that much larger before it goes into the
                // PDF.
                double ratio = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;

                foreach (string img_path in aPngFiles)
                {
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(img_path))
                    {
                        System.Drawing.Bitmap btta = new System.Drawing.Bitmap((int)(img.Width * ratio), (int)(img.Height * ratio));
                        System.Drawing.Graphics.FromImage(btta).DrawImage(img, new System.Drawing.Rectangle(0, 0, (int)(pageCanvas.Width * ratio), (int)(pageCanvas.Height * ratio)),
                            new System.Drawing.Rectangle(0, 0, img.Width, img.Height), System.Drawing.GraphicsUnit.Pixel);

                        // Every PDF page is A4, 210 × 297 mm, with the image drawn from its
                        // top-left corner at the image's own size.
                        PdfSharp.Pdf.PdfPage pdf_page = new PdfSharp.Pdf.PdfPage();
                        pdf_page.Width = XUnit.FromMillimeter(210);
                        pdf_page.Height = XUnit.FromMillimeter(297);
                        pdf_doc.AddPage(pdf_page);

                        System.IO.MemoryStream pngStream = new System.IO.MemoryStream();
                        btta.Save(pngStream, System.Drawing.Imaging.ImageFormat.Png);
                        XImage image = XImage.FromStream(pngStream);
                        XGraphics.FromPdfPage(pdf_page).DrawImage(image, 0, 0);
                    }
                }
                // Writes the PDF to pdf_path[z]; the PNG files remain in the folder.
                pdf_doc.Save(pdf_path[z]);
                pdf_doc.Close();
            }


            return pdf_path;
        }

        /// <summary>
        /// Deletes the BarcodeImages folder just as btnPrint_Click does, then sets a false result.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

            string folderPath = String.Empty;
            folderPath = AppDomain.CurrentDomain.BaseDirectory + "BarcodeImages";
            DirectoryInfo barCodeDi = new DirectoryInfo(folderPath);
            if (barCodeDi.Exists)
                Directory.Delete(folderPath, true);

            DialogResult = false;
        }

        /// <summary>
        /// Each click scales the preview by 1.1 on both axes, so two clicks give 1.21.
        /// btnMinus_Click divides by the same factor, so one click of each restores 1.
        /// </summary>
        private void btnPlus_Click(object sender, RoutedEventArgs e)
        {
            double _fDest = 1.1;
            st.ScaleX *= _fDest;
            st.ScaleY *= _fDest;
        }

        private void btnMinus_Click(object sender, RoutedEventArgs e)
        {
            double _fDest = 1.1;
            st.ScaleX /= _fDest;
            st.ScaleY /= _fDest;
        }

        private void btnBase_Click(object sender, RoutedEventArgs e)
        {
            StBaseSet();
        }

        /// <summary>
        /// Resets zoom to 1 and pan to the origin. When pageCanvas has no TranslateTransform, a
        /// new, unattached one is zeroed instead, and the canvas is unchanged.
        /// </summary>
        private void StBaseSet()
        {
            st.ScaleX = 1;
            st.ScaleY = 1;
            this.m_originalTransform = this.pageCanvas.RenderTransform as TranslateTransform ?? new TranslateTransform();
            this.m_originalTransform.X = 0;
            this.m_originalTransform.Y = 0;
        }

        private void chkMagnifying_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The page-range boxes are editable only while the box is checked; Print reads the
        /// checkbox state again.
        /// </summary>
        private void chkPrintPageSetting_Click(object sender, RoutedEventArgs e)
        {
            if (chkPrintPageSetting.IsChecked == true)
            {
                txtSPage.IsEnabled = true;
                txtEPage.IsEnabled = true;
            }
            else
            {
                txtSPage.IsEnabled = false;
                txtEPage.IsEnabled = false;
            }
        }

        private void txtSPage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSPage.Text.ToString().Equals(string.Empty))
                return;
            int iSPageChk, iEPageChk;
            if (!int.TryParse(txtSPage.Text.ToString(), out iSPageChk))
                return;
            // The start page is clamped to 1 to the page count, and the end page is raised to
            // match the start page when it is empty or smaller. Non-numeric text is ignored.
            if (int.Parse(txtSPage.Text.ToString()) > document.PageCount)
            {
                MessageBox.Show("총 페이지 수 보다 큰 수 입니다.\n\n마지막 페이지 번호: " + document.PageCount.ToString());
                txtSPage.Text = document.PageCount.ToString();
            }
            // Only the exact text 0 is raised to 1. Forms such as 00 parse to 0 but pass
            // unchanged.
            if (txtSPage.Text.Equals("0"))
                txtSPage.Text = "1";

            if (txtEPage.Text.ToString().Equals(string.Empty))
            {
                txtEPage.Text = txtSPage.Text;
                return;
            }

            if (!int.TryParse(txtEPage.Text.ToString(), out iEPageChk))
                return;

            if (int.Parse(txtSPage.Text.ToString()) > int.Parse(txtEPage.Text.ToString()))
            {
                txtEPage.Text = txtSPage.Text;
                return;
            }
        }

        /// <summary>
        /// Keeps the range ordered by pulling the start page down to the end page, so start 5 and
        /// end 3 make start 3. An end of 0 becomes 1. Empty or non-numeric text in either box stops
        /// the check, and the end page is not capped at the page count here.
        /// </summary>
        private void txtEPage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEPage.Text.ToString().Equals(string.Empty))
                return;
            int iSPageChk, iEPageChk;
            if (!int.TryParse(txtEPage.Text.ToString(), out iEPageChk))
                return;
            if (txtEPage.Text.Equals("0"))
                txtEPage.Text = "1";

            if (txtSPage.Text.ToString().Equals(string.Empty))
                return;
            if (!int.TryParse(txtSPage.Text.ToString(), out iSPageChk))
                return;

            if (int.Parse(txtSPage.Text.ToString()) > int.Parse(txtEPage.Text.ToString()))
                txtSPage.Text = txtEPage.Text;
        }

        /// <summary>
        /// Steps back one page by rewriting the spinner text, which draws the page through
        /// pageSpinner_TextChanged. On page 1 nothing happens.
        /// </summary>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            int _iPage = GMod.ConvertToInt(pageSpinner.Text.ToString()) - 1;
            if (_iPage < 1)
                return;

            pageSpinner.Text = _iPage.ToString();
        }

        /// <summary>
        /// Steps forward one page the same way; beyond m_PageCount nothing happens.
        /// </summary>
        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            int _iPage = GMod.ConvertToInt(pageSpinner.Text.ToString()) + 1;
            if (_iPage > m_PageCount)
                return;

            pageSpinner.Text = _iPage.ToString();
        }

        /// <summary>
        /// Saves pages as PNG files at three times the on-screen resolution. A one-page document
        /// saves the canvas as it is under the chosen name. With several pages, each is redrawn and
        /// saved with a two-digit suffix, so report.png over three pages gives report_01.png to
        /// report_03.png. Existing files are overwritten, and the page shown before is redrawn at
        /// the end.
        /// </summary>
        private void btnSaveImage_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss"); // Default file name
            dlg.DefaultExt = ".png"; // Default file extension
            dlg.RestoreDirectory = true;
            dlg.Filter = "png|*.png"; // Filter files by extension

            // Show save file dialog box
            
            double _iSizeMul = 3;  //고정 3배
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                int iPage = document.PageCount;
                int _iPage = document.CurrentPageIndex;
                string saveFilename = dlg.FileName;
                if (!m_bContinuePrintYn)
                {
                    for (int i = 0; i < iPage; i++)
                    {
                        if (iPage > 1)
                        {
                            saveFilename = dlg.FileName.Substring(0, dlg.FileName.LastIndexOf(".")) + "_" + (i + 1).ToString().PadLeft(2, '0') + dlg.FileName.Substring(dlg.FileName.LastIndexOf("."));
                            document.CurrentPageIndex = i;
                            DrawPage();
                        }

                        // pageCanvas는 WPF에서 이미지 또는 그래픽 요소들이 표시되는 캔버스 컨트롤을 의미
                        int width = (int)(pageCanvas.ActualWidth * _iSizeMul);
                        int height = (int)(pageCanvas.ActualHeight * _iSizeMul);
                       
                        // Tripling both the pixel size and the DPI renders the same layout at 288
                        // DPI, so an 800-wide canvas yields an image 2400 pixels wide.
                        RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96 * _iSizeMul, 96 * _iSizeMul, PixelFormats.Pbgra32);
                        pageCanvas.Measure(new Size((int)pageCanvas.Width, (int)pageCanvas.Height));
                        pageCanvas.Arrange(new Rect(new Size((int)pageCanvas.Width, (int)pageCanvas.Height)));
                        rtb.Render(pageCanvasFrame);
                     
                        PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                        pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                        rtb.Freeze();

                        using (FileStream stm = new FileStream(saveFilename, FileMode.Create, FileAccess.Write))
                        {
                            pngEncoder.Save(stm);
                            stm.Close();
                            stm.Dispose();
                        }

                        pngEncoder.Frames.Clear();
                        rtb = null;
                        pngEncoder = null;
                        // Forces a collection at indexes 0, 5, 10 and so on to release the large
                        // bitmaps.
                        if (i % 5 == 0)
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                    }
                }
                else
                {
                    int iPageIndex = 0;
                    for (int i = 0; i < iPage; i++)
                    {
                        // m_iContinue_Email_Pages must be set in this mode, since Contains on a
                        // null array throws. Listed indexes are saved with consecutive numbers, so
                        // indexes 0 and 2 give _01 and _02.
                        if (m_iContinue_Email_Pages.Contains(i))
                        {
                            if (iPage > 1)
                            {
                                saveFilename = dlg.FileName.Substring(0, dlg.FileName.LastIndexOf(".")) + "_" + (iPageIndex + 1).ToString().PadLeft(2, '0') + dlg.FileName.Substring(dlg.FileName.LastIndexOf("."));
                                document.CurrentPageIndex = i;
                                DrawPage();
                            }

                            // pageCanvas는 WPF에서 이미지 또는 그래픽 요소들이 표시되는 캔버스 컨트롤을 의미
                            int width = (int)(pageCanvas.ActualWidth * _iSizeMul);
                            int height = (int)(pageCanvas.ActualHeight * _iSizeMul);
                         
                            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96 * _iSizeMul, 96 * _iSizeMul, PixelFormats.Pbgra32);
                            pageCanvas.Measure(new Size((int)pageCanvas.Width, (int)pageCanvas.Height));
                            pageCanvas.Arrange(new Rect(new Size((int)pageCanvas.Width, (int)pageCanvas.Height)));
                            rtb.Render(pageCanvasFrame);

                            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                            pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                            rtb.Freeze();

                            using (FileStream stm = new FileStream(saveFilename, FileMode.Create, FileAccess.Write))
                            {
                                pngEncoder.Save(stm);
                                stm.Close();
                                stm.Dispose();
                            }
                            pngEncoder.Frames.Clear();
                            rtb = null;
                            pngEncoder = null;
                            if (i % 5 == 0)
                            {
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }
                            iPageIndex++;
                        }
                    }
                }
                if (iPage > 1)
                {
                    document.CurrentPageIndex = _iPage;
                    DrawPage();
                }
            }
        }

        /// <summary>
        /// Round-trips the bitmap through PNG in memory. OnLoad makes EndInit decode the whole
        /// stream, so the BitmapImage stays usable after the using block disposes the stream.
        /// Freeze makes it immutable.
        /// </summary>
        private BitmapImage ConvertBitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                memoryStream.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();  // 비트맵 이미지를 동기화하여 해제할 수 있도록 설정

                return bitmapImage;
            }
        }
        /// <summary>
        /// Starts a pan only for the left button while zoomed in past 1. It records the
        /// window-relative mouse point and the canvas's current translation, then captures the
        /// mouse so moves outside the canvas still arrive.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && this.st.ScaleX > 1)
            {
                Canvas canvas = sender as Canvas; // 마우스 이벤트가 발생한 Canvas 얻기

                this.m_mousePoint = e.GetPosition(this);
                this.m_originalTransform = canvas.RenderTransform as TranslateTransform ?? new TranslateTransform();
                canvas.CaptureMouse();
                Mouse.OverrideCursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// While the mouse is captured, the new translation is the start translation plus the mouse
        /// travel. For example, a start X of 10 and a move from 100 to 130 give X 40.
        /// </summary>
        private void Canvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Canvas canvas = sender as Canvas; // 마우스 이벤트가 발생한 Canvas 얻기

            if (canvas.IsMouseCaptured)
            {
                var pos = e.GetPosition(this);
                var dx = this.m_originalTransform.X + (pos.X - this.m_mousePoint.X);
                var dy = this.m_originalTransform.Y + (pos.Y - this.m_mousePoint.Y);
                canvas.RenderTransform = new TranslateTransform(dx, dy);
            }
        }

        /// <summary>
        /// Ends the pan and restores the default cursor.
        /// </summary>
        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Canvas canvas = sender as Canvas; // 마우스 이벤트가 발생한 Canvas 얻기

            if (canvas.IsMouseCaptured)
            {
                canvas.ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Faxes the preview. It confirms when m_bFaxyn marks an earlier send, logs in through the
        /// login window in fax mode, reloads the point balance and asks for sender and recipient
        /// numbers. It then renders one PDF per record, checks the balance, and records, links,
        /// sends and charges each PDF in turn. Cancelling either dialog ends the method without a
        /// message.
        /// </summary>
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            String bFaxNo = string.Empty;
            string sresult = string.Empty;
            if (m_bFaxyn)
            {
                if (ZalneVia.MsgBox.ShowYesNo("이미 전송한 내역이 포함되어 있습니다. 전송하시겠습니까?", "확인", false) == MessageBoxResult.No)
                    return;
            }
            EmailLoginWindow LogonWnd = new EmailLoginWindow();
            LogonWnd.Owner = this;
            LogonWnd.m_bChkLogin = true;
            LogonWnd.Title = "웹팩스 발송 서비스 로그인";
            LogonWnd.dpNoticeCS.Visibility = Visibility.Collapsed;
            LogonWnd.lbNotice1.Content = "웹팩스 발송 서비스 도입 문의";
            LogonWnd.chkAutoLogin.Visibility = Visibility.Visible;
            LogonWnd.m_bFax = true;
            bool? result = LogonWnd.ShowDialog();
            if (result == true)
            {
                m_nCurPoint = LogonWnd.m_nCurPoint;
                m_bFixedPoint = LogonWnd.m_bFixedPoint;
                m_sExprieDate = LogonWnd.m_sExprieDate;
                m_sPtUserID = LogonWnd.m_sPtUserID;
                m_sPtUserName = LogonWnd.m_sPtUserName;

                // The balance taken from the login window is replaced by a fresh value written
                // into m_nCurPoint.
                PhpBridgeDialog.GetCurTotalPoint(this.Owner, m_sPtUserID, out m_nCurPoint, false);

                BizMoashotWindow _wndBizmoashot = new BizMoashotWindow(GVar.ConfigDB, "", m_sFaxno, "", 0);
                _wndBizmoashot.Owner = Window.GetWindow(this);

                _wndBizmoashot.m_nCurPoint = m_nCurPoint;
                _wndBizmoashot.m_bFixedPoint = m_bFixedPoint;
                _wndBizmoashot.m_sExprieDate = m_sExprieDate;
                _wndBizmoashot.m_sPtUserID = m_sPtUserID;
                _wndBizmoashot.m_sPtUserName = m_sPtUserName;

               
                result = _wndBizmoashot.ShowDialog();
                if (result == true)
                {
                    this.m_bBizMoashotFromTel = _wndBizmoashot.m_FromTel;
                    this.m_bBizMoashotToTel = _wndBizmoashot.m_ToTel;
                    int iPageCount = document.PageCount;
                    // Renders one PDF per entry of m_sBizmoashot_Midx, each with its page count
                    // from m_sBizmoashot_Pages; the kind array is indexed the same way.
                    string[] strCapture = CaptureCanvas(PrintType.Receipt, m_sBizmoashot_Pages, m_sBizmoashot_Midx);


                    ProgressDialog pDlg = new ProgressDialog();

                    pDlg.Show(Owner, "팩스 접수중입니다.", strCapture.Length);

                   

                    int tel_result = -1;
                    string priceResult;
                    double sendfeesum = 0;
                    // The fee is the first comma-separated field of the price reply times the
                    // whole document's page count, so a price of 40 over 3 pages needs 120. If the
                    // price cannot be fetched, the method stops before anything is written.
                    if (PhpBridgeDialog.GetPrice(this, m_sPtUserID, 6, out priceResult, false))
                        sendfeesum = double.Parse(priceResult.Split(',')[0]) * iPageCount;     //처음 한번 계산한 금액
                    else
                    {
                        pDlg.Close();
                        MessageBox.Show("팩스 서비스 정보를 확인할 수 없습니다.", "확인");
                        return;
                    }
                    // A fixed-point account skips the balance check.
                    if (!m_bFixedPoint && m_nCurPoint < sendfeesum)
                    {
                        pDlg.Close();
                        MessageBox.Show("잔여포인트가 부족해서 팩스를 보낼 수 없습니다.잔여 포인트: " + m_nCurPoint.ToString()+"\n\n필요 포인트:"+ sendfeesum.ToString(), "확인");
                        return;
                    }

                    string sResult = string.Empty;
                    // Before the recipient number goes into SQL text, backslashes are removed and
                    // single quotes are doubled. The fax call still receives the raw number.
                    string sToTelSql = (m_bBizMoashotToTel ?? string.Empty).Replace("\\", "").Replace("'", "''");
                    for (int i = 0; i < strCapture.Length; i++)
                    {
                        sresult = string.Empty;
                        // Each row stores the kind, sale (1) or purchase (0), the record key, the
                        // recipient, the user code and the current time. It also stores a fee
                        // computed from the whole document's page count.
                        sresult = string.Format("INSERT INTO bizmoashot (gubun, biztype, midx, type, faxno, data_creator, data_created, usepoint) Values ({0}", m_sBizmoashot_gubun[i]);
                        if (m_bizmode == BizMode.SALE)
                            sresult += ", 1";
                        else
                            sresult += ", 0";

                        sresult += string.Format(", {0}, 1, '{1}', {2}, NOW(), {3})", m_sBizmoashot_Midx[i], sToTelSql, GVar.LoginUser.UserCode,
                            double.Parse(priceResult.Split(',')[0]) * iPageCount);
                        GVar.Db.ExecuteNonQuery(sresult);
                        // The new row's id links the source record and names the fax job.
                        int iLastInserID = GVar.Db.GetLastInsertID();

                        sresult = string.Empty;
                        string tablename = string.Empty;
                        string colname = string.Empty;
                        // Kind 1 links a sale or purchase header by midx, and any other kind links
                        // a receipt or payment by nidx. m_sTableName and m_sColName, when set,
                        // override both choices.
                        if (m_sBizmoashot_gubun[i] == 1)
                        {
                            if (m_bizmode == BizMode.SALE)
                                tablename = "sale_m";
                            else
                                tablename = "buy_m";

                            colname = "midx";
                        }
                        else
                        {
                            if (m_bizmode == BizMode.SALE)
                                tablename = "receive";
                            else
                                tablename = "payment";
                            colname = "nidx";
                        }

                        if (m_sTableName != string.Empty)
                            tablename = m_sTableName;

                        if (m_sColName != string.Empty)
                            colname = m_sColName;

                        sresult = string.Format("UPDATE {0} SET bizmoa_code = {1} WHERE {2} = {3}", tablename, iLastInserID, colname, m_sBizmoashot_Midx[i]);
                        GVar.Db.ExecuteNonQuerySilent(sresult);

                        // The 64-bit or 32-bit send function is picked to match the process. It
                        // receives the sender, the recipient, the PDF path and a job title made of
                        // the database user, two underscores and the row id. A result of 0 counts
                        // as accepted.
                        if (GVar.is64Bit)
                            tel_result = BaseClasses.BizMoashot.MoashotSendFAX_64("ralnetia", ZalneVia.Crypto.DecryptAES128(GVar.BIZMOA_PW, GVar.CRYPT_KEY), m_bBizMoashotFromTel, m_bBizMoashotToTel, strCapture[i], GVar.Db.DbUser + "__" + iLastInserID.ToString(), m_sPtUserID, "");
                        else
                            tel_result = BaseClasses.BizMoashot.MoashotSendFAX("ralnetia", ZalneVia.Crypto.DecryptAES128(GVar.BIZMOA_PW, GVar.CRYPT_KEY), m_bBizMoashotFromTel, m_bBizMoashotToTel, strCapture[i], GVar.Db.DbUser + "__" + iLastInserID.ToString(), m_sPtUserID, "");

                        if (tel_result == 0)
                        {
                            // Points are charged per record at the price times that record's own
                            // page count. If charging fails, the row is flagged for refund and the
                            // loop stops, so later PDFs are not sent. On success the job title is
                            // stored on the row.
                            if (!PhpBridgeDialog.UseTotalPointSave(this, m_sPtUserID, double.Parse(priceResult.Split(',')[0]) * m_sBizmoashot_Pages[i], 6,
                            iLastInserID.ToString(), m_sCustName + " " + m_bBizMoashotToTel + " 명세서", out sResult, false))
                            {
                                MessageBox.Show("통합포인트 차감시 오류가 발생하였습니다.","확인");
                                sresult = string.Format("UPDATE bizmoashot SET refund_yn = 1 WHERE code = {0}", iLastInserID);
                                GVar.Db.ExecuteNonQuery(sresult);
                                pDlg.Close();
                                return;
                            }
                            else
                            {
                                sresult = string.Format("UPDATE bizmoashot SET titlename = '{0}' WHERE code = {1}", GVar.Db.DbUser + "__" + iLastInserID.ToString(), iLastInserID);
                                GVar.Db.ExecuteNonQuery(sresult);
                            }
                        }
                        else
                        {
                            // A rejected send marks the row with result 2 and flags it for refund,
                            // and the loop moves on to the next PDF.
                            sresult = string.Format("UPDATE bizmoashot SET result = 2, refund_yn = 1 WHERE code = {0}", iLastInserID);
                            GVar.Db.ExecuteNonQuery(sresult);
                        }
                        pDlg.Increase();

                    }
                    pDlg.Close();

                    MessageBox.Show("팩스 접수가 완료되었습니다.", "확인");

                }
            }
        }

        /// <summary>
        /// Shows a fixed explanation of the fax feature.
        /// </summary>
        private void btnhelp_Click(object sender, RoutedEventArgs e)
        {
            ZalneVia.MsgBox.ShowInformation("미리보기화면의 내용을 팩스로 보낼수 있는 기능입니다. \r\n1장에 50포인트가 필요합니다.", "");
        }
    }
}
