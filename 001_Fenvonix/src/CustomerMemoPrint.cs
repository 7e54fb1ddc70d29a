/*
 * Prints a customer's memo either on a serial printer or through a print preview window, chosen by
 * the CustomerMemo_PrintType setting. Print splits the memo into lines and collects the print time
 * and logged-in user name. It hands them to one of two methods that lay out the same sequence: a
 * star rule, a title, another rule, time, user, customer, a memo label, the memo lines, then six
 * blank lines. A setting other than 0 or 1 prints nothing.
 */
using Fenvonix.BaseClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Printing;

namespace Fenvonix
{
    public class CustomerMemoPrint
    {
        /// <summary>
        /// Holds the preview window built by the most recent PrintMemoWindow call; each call
        /// replaces it.
        /// </summary>
        private PrintPreviewWindow m_wnd;

        public void Print(Window _win, string _customerName, string _memo)
        {
            string printTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            string userName = GVar.LoginUser.UserName;
            // Removing "\r" before splitting on "\n" makes Windows line endings yield clean lines,
            // so "a\r\nb" becomes ["a", "b"]. An empty memo yields a single empty line.
            string[] memoList = _memo.Replace("\r", "").Split('\n');
            int printType = Fenvonix.Properties.Settings.Default.CustomerMemo_PrintType;
            // Only 0 and 1 are handled; any other stored value leaves the switch with nothing
            // printed.
            switch (printType)
            {
                case 0: //Serial Port출력
                    this.PrintMemoSerial(printTime, userName, _customerName, memoList);
                    break;
                case 1: //Window 공통출력
                    this.PrintMemoWindow(_win, printTime, userName, _customerName, memoList);
                    break;
            }
        }

        private void PrintMemoSerial(string _printTime, string _userName, string _customerName, string[] _memoList)
        {
            // The port is closed afterwards even when opening it failed, because the close call
            // sits outside this check.
            if (ModSerialPrint.OpenPortSerial(true, 1))
            {

                ModSerialPrint.PrintInit();

                //상단 빈공간  : 41개 
                ModSerialPrint.PrintDrawText(" ".PadLeft(41, ' '), true, true, true);

                // The 41-character star rule matches the width of the blank line printed above it.
                ModSerialPrint.PrintDrawText("*".PadLeft(41, '*'), false, false, true);
                ModSerialPrint.PrintDrawText("거래처별 메모", false, false, true);
                ModSerialPrint.PrintDrawText("*".PadLeft(41, '*'), false, false, true);
                ModSerialPrint.PrintDrawText("출력 일시: " + _printTime, false, false, true);
                ModSerialPrint.PrintDrawText("담당자: " + _userName, false, false, true);
                ModSerialPrint.PrintDrawText("거래처: " + _customerName, false, false, true);
                ModSerialPrint.PrintDrawText("메모:", false, false, true);

                for (int i = 0; i < _memoList.Length; i++)
                {
                    ModSerialPrint.PrintDrawText(_memoList[i], false, false, true);
                }
                // Six blank lines follow the memo, the same count the window layout adds.
                for (int i = 0; i < 6; i++)
                {
                    ModSerialPrint.PrintDrawText(" ", false, false, true);
                }

                ModSerialPrint.PrintEnd();
            }
            ModSerialPrint.ClosePortSerial();
        }

        private void PrintMemoWindow(Window _win, string _printTime, string _userName, string _customerName, string[] _memoList)
        {
            // X and Y are the top-left of the next row, and Y grows by each row's height. W and H
            // are the row width and header row height, memoH is the height per wrapped memo line,
            // and memoLength is the character count assumed to fit on one line.
            double X = 3;
            double Y = 3;
            double W = 67;
            double H = 5;
            double memoH = 3.6;
            double memoLength = 21;

            Color printColor = System.Windows.Media.Colors.Black;

            string printerName = string.Empty;
            m_wnd = new PrintPreviewWindow(true);
            m_wnd.Owner = _win;

            // The default queue name is used only when the CustomerMemo_Printer setting is empty.
            // If DrivePrintYn returns false and the setting is empty, the window receives an empty
            // printer name.
            if (GMod.DrivePrintYn())
            {
                printerName = new System.Printing.LocalPrintServer().DefaultPrintQueue.FullName;
            }
            if (Fenvonix.Properties.Settings.Default.CustomerMemo_Printer == "")
            {
                m_wnd.m_PrintName = printerName;
            }
            else
            {
                m_wnd.m_PrintName = Fenvonix.Properties.Settings.Default.CustomerMemo_Printer;
            }

            m_wnd.m_bPreviewSkip = false;   // 미리보기 건너기
            m_wnd.m_PageCount = 1;

            m_wnd.InitializeDocument();
            m_wnd.pageCanvas.Children.Clear();
            
            #region Page 1

            m_wnd.Document.CurrentPageIndex = 0;
            
            #region 제목 부분

            //상단
            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "*".PadLeft(41, '*'), printColor, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            Y += H;

            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "거래처별 메모", printColor, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            Y += H;
            
            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "*".PadLeft(41, '*'), printColor, 12, TextAlignment.Center, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            // Advancing by two rows leaves one empty row between the header rules and the detail
            // lines.
            Y += H * 2.0;

            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "출력 일시: " + _printTime, printColor, 12, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            Y += H;
            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "담당자: " + _userName, printColor, 12, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            Y += H;
            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "거래처: " + _customerName, printColor, 12, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            Y += H;
            m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, "메모:", printColor, 12, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
            Y += H;

            for (int i = 0; i < _memoList.Length; i++)
            {
                // Height grows with the number of 21-character lines the text needs. A
                // 50-character line gives ceil(2.38) = 3, so 3 × 3.6 = 10.8. A 15-character or
                // empty line gets the single height of 3.6.
                double newmemoH = Math.Ceiling((double)(_memoList[i].Length / memoLength)) > 1 ? memoH * Math.Ceiling((double)(_memoList[i].Length / memoLength)) : memoH;
                Border newTextBorder = m_wnd.Border(X, Y, W, newmemoH, _memoList[i], printColor, 12, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center,0,0);
                m_wnd.Document.AddBorder(newTextBorder);

                Y += newmemoH;
            }

            for (int i = 0; i < 6; i++)
            {
                m_wnd.Document.AddBorder(m_wnd.Border(X, Y, W, H, " ", printColor, 12, TextAlignment.Left, false, false, false, true, true, "", VerticalAlignment.Center,0,0));
                Y += H;
            }
            #endregion

            #endregion

            // ShowDialog is modal, so Print does not return until the preview window is closed.
            m_wnd.DrawPage();
            m_wnd.ShowDialog();
        }

    }

}
