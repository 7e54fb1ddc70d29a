/*
 * Sends print jobs to a receipt or memo printer over a serial port. Each print call builds a
 * string of control characters and text, encodes it with code page 51949 and writes the bytes to
 * the shared static m_SerialPort. One of the two open methods must run first: it swaps in a
 * freshly configured port and closes the previous one. After that, any number of print calls can
 * follow before ClosePortSerial. GetHexString turns each hex code in the command sequences into
 * the single character the printer receives.
 */
using System;
using System.IO.Ports;
using System.Windows;

namespace Fenvonix.BaseClasses
{
    public static class ModSerialPrint
    {
        #region === 전역변수 ==================================================
        /// <summary>
        /// Port that every print method writes to; each open call replaces it with a new instance
        /// rather than reusing it.
        /// </summary>
        public static SerialPort m_SerialPort;
        public static SerialPort m_SerialPort2;
        public static SerialPort m_SerialPort3;
        /// <summary>
        /// Holds the port being replaced so it can be closed before the new one is opened on what
        /// may be the same COM name.
        /// </summary>
        private static SerialPort m_oldSerialPort;
        public static SerialPort m_oldSerialPort2;
        public static SerialPort m_oldSerialPort3;
        public static bool m_bPrintSucc1 = false;
        public static bool m_bPrintSucc2 = false;
        public static bool m_bPrintSucc3 = false;
        public static int m_iPrintCheckMidx = 0;
        public static string[] m_sTextStack = new string[200];
        /// <summary>
        /// Set back to zero by OpenPortSerial after a successful open.
        /// </summary>
        private static int iTextCnt = 0;
        #endregion

        #region === 함수 선언 부분 ===========================================
        /// <summary>
        /// <para>설명 : 시리얼포트 OPEN</para>
        /// <para>DATE : 2017-08-17</para>
        /// </summary>
        /// <returns>성공(true)/실패(false)</returns>
        public static bool OpenPortSerial(bool bPosNO = false, int _iPrintType = 0)
        {
            if (m_SerialPort != null)
                m_oldSerialPort = m_SerialPort;
            m_SerialPort = null;

            m_SerialPort = new SerialPort();
            // Print type 1 selects the customer memo port and rate; any other value, including the
            // default 0, selects the receipt settings. int.Parse runs outside the try block, so a
            // non-numeric rate setting throws to the caller instead of showing a message box.
            if (_iPrintType == 1)
            {
                m_SerialPort.PortName = Properties.Settings.Default.CustomerMemo_ComPort;
                m_SerialPort.BaudRate = int.Parse(Properties.Settings.Default.CustomerMemo_Rate);
            }
            else
            {
                m_SerialPort.PortName = Properties.Settings.Default.Receipt_ComPort;
                m_SerialPort.BaudRate = int.Parse(Properties.Settings.Default.Receipt_Rate);
            }

            try
            {
                if (m_oldSerialPort != null)
                {
                    if (m_oldSerialPort.IsOpen == true) m_oldSerialPort.Close();
                }
                // If Open fails, the message box shows the exception text and false is returned,
                // with m_SerialPort still holding the unopened port.
                m_SerialPort.Open();
                iTextCnt = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SerialPort Open Error!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// <para>설명 : 시리얼포트 CLOSE</para>
        /// <para>DATE : 2017-08-17</para>
        /// </summary>
        /// <returns>성공(true)/실패(false)</returns>
        public static bool ClosePortSerial()
        {
            // Returns true in every case; it does not check whether the port was open.
            m_SerialPort.Close();

            return true;
        }

        /// <summary>
        /// <para>설명 : 프린트초기화</para>
        /// <para>DATE : 2017-08-17</para>
        /// </summary>
        public static void PrintInit()
        {
            string sPrint = "";
            Byte[] str = null;

            // ESC @ (0x1B 0x40) resets the printer to its default modes.
            sPrint = GetHexString("1B") + GetHexString("40");
            // Code page 51949 is EUC-KR, so characters below 0x80 encode as the same single bytes
            // and the control codes reach the printer as written, while Korean text takes two
            // bytes per character.
            str = System.Text.Encoding.GetEncoding(51949).GetBytes(sPrint);
            m_SerialPort.Write(str, 0, str.Length);
        }

        /// <summary>
        /// <para>설명 : 문자열 출력</para>
        /// <para>DATE : 2017-08-17</para>
        /// </summary>
        public static void PrintDrawText(string sTxt, bool bWidth = false, bool bHeight = false, bool bBigFont = true)
        {
            string sPrint = "";
            Byte[] str = null;

            sPrint = "";
            // GS ! (0x1D 0x21) sets character size: 0x11 doubles width and height, 0x10 width
            // only, 0x01 height only, 0x00 normal.
            if (bBigFont == true)
            {
                if (bWidth == true && bHeight == true)
                    sPrint = sPrint + GetHexString("1D") + GetHexString("21") + GetHexString("11");
                else if (bWidth == false && bHeight == false)
                    sPrint = sPrint + GetHexString("1D") + GetHexString("21") + GetHexString("0");
                else if (bWidth == true)
                    sPrint = sPrint + GetHexString("1D") + GetHexString("21") + GetHexString("10");
                else if (bHeight == true)
                    sPrint = sPrint + GetHexString("1D") + GetHexString("21") + GetHexString("1");

                sPrint += sTxt;
            }
            else
            {
                // In this path ESC ! starts at 0x01, and the width and height flags append further
                // ESC ! commands. With both flags true it sends 0x01, 0x21, 0x11 and then 0x31,
                // and only the last one applies. The mode is set back to 0x01 after the text.
                sPrint = GetHexString("1B") + GetHexString("21") + GetHexString("1");
                if (bWidth == true)
                {
                    sPrint = sPrint + GetHexString("1B") + GetHexString("21") + GetHexString("21");
                }
                if (bHeight == true)
                {
                    sPrint = sPrint + GetHexString("1B") + GetHexString("21") + GetHexString("11");
                }
                if (bWidth == true && bHeight == true)
                {
                    sPrint = sPrint + GetHexString("1B") + GetHexString("21") + GetHexString("31");
                }
                sPrint += sTxt;
                sPrint = sPrint + GetHexString("1B") + GetHexString("21") + GetHexString("1");

            }

            // Every call ends with a newline, so one call prints one line.
            sPrint += "\n";
            str = System.Text.Encoding.GetEncoding(51949).GetBytes(sPrint);
            m_SerialPort.Write(str, 0, str.Length);

        }

        /// <summary>
        /// <para>설명 : 바코드 출력</para>
        /// <para>DATE : 2017-08-18</para>
        /// </summary>
        public static void PrintBarCode(string sTxt, int iLen = -1, int Wsize = 2, int Hsize = 60, int iNum = 3)
        {
            if (sTxt == "") return;
            if (iLen == -1) int.Parse(sTxt.Length.ToString());
            string sPrint = "";
            Byte[] str = null;

            sPrint = "";
            sPrint = sPrint + GetHexString("1B") + GetHexString("21") + GetHexString("1");
            // ESC a 1 centers the barcode, and the matching ESC a 0 at the end returns to left
            // alignment.
            sPrint = sPrint + GetHexString("1B") + GetHexString("61") + GetHexString("1");
            // Each numeric argument is turned into decimal text and then parsed as hex by
            // GetHexString. The default Hsize 60 therefore sends byte 0x60 (96), Wsize 2 sends
            // 0x02 and iNum 3 sends 0x03.
            sPrint = sPrint + GetHexString("1D") + GetHexString("48") + GetHexString(iNum.ToString()); //iNum:바코드 아래 문자열 출력 위치(1,2,3)
            sPrint = sPrint + GetHexString("1D") + GetHexString("68") + GetHexString(Hsize.ToString());
            sPrint = sPrint + GetHexString("1D") + GetHexString("77") + GetHexString(Wsize.ToString());
            // GS k with mode 4 is followed by the barcode data and then the two 0x00 characters
            // appended below.
            sPrint = sPrint + GetHexString("1D") + GetHexString("6B") + GetHexString("4");
            sPrint += sTxt;
            sPrint = sPrint + GetHexString("0") + GetHexString("0");
            sPrint += "\n";
            sPrint = sPrint + GetHexString("1B") + GetHexString("61") + GetHexString("0");

            str = System.Text.Encoding.GetEncoding(51949).GetBytes(sPrint);
            m_SerialPort.Write(str, 0, str.Length);
        }

        /// <summary>
        /// <para>설명 : 앞부분에 마지막 출력라인 한줄 밀어 올리기</para>
        /// <para>DATE : 2017-08-18</para>
        /// </summary>
        public static void PrintEnd()
        {
            string sPrint = "";
            Byte[] str = null;
            sPrint = GetHexString("1B") + GetHexString("69") + "\n";

            str = System.Text.Encoding.GetEncoding(51949).GetBytes(sPrint);
            m_SerialPort.Write(str, 0, str.Length);
        }

        private static string GetHexString(string _sHex)
        {
            string sTot = string.Empty;

            // Parses the text as base 16 and returns the one character with that code point, e.g.
            // "1B" gives ESC (27). Text that is not valid hex throws FormatException.
            sTot = Char.ConvertFromUtf32(Convert.ToInt32(_sHex, 16));

            return sTot;
        }

        /// <summary>
        /// <para>설명 : 시리얼포트 OPEN</para>
        /// <para>DATE : 2017-08-17</para>
        /// </summary>
        /// <returns>성공(true)/실패(false)</returns>
        public static bool OpenPortRecipt()
        {
            // The previous port is kept aside and closed before the new one opens, so this Open
            // call on the same COM name does not fail.
            if (m_SerialPort != null)
                m_oldSerialPort = m_SerialPort;
            m_SerialPort = null;
            m_SerialPort = new SerialPort();

            // Always uses the receipt settings, and unlike OpenPortSerial it leaves iTextCnt
            // unchanged.
            m_SerialPort.PortName = Properties.Settings.Default.Receipt_ComPort;
            m_SerialPort.BaudRate = int.Parse(Properties.Settings.Default.Receipt_Rate);

            try
            {
                if (m_oldSerialPort != null)
                {
                    if (m_oldSerialPort.IsOpen == true) m_oldSerialPort.Close();
                }
                m_SerialPort.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SerialPort Open Error!");
                return false;
            }

            return true;
        }
        #endregion
    }
}
