/*
 * Static entry points for the post code search. Each ShowDialog overload pings the server, opens
 * the search window only if the ping succeeds, and returns whether a result was picked. The text
 * box overloads let the handler write into the controls and then move focus; the out overload
 * copies strings from PostCodeHandler2. FindZipCodeSub instead drives ZipCodeWindow with search
 * text and reads its results.
 */
using System.Windows;
using System.Windows.Controls;

namespace MjWpfForms.ZipCode
{
    public static class ZipCodeFinder
    {
        /// <summary>
        /// On success focus moves to the address box; on cancel or no connection it returns to the
        /// zip code box so the user can retry.
        /// </summary>
        public static bool ShowDialog(TextBox ctlZipCode, TextBox CtlAddr)
        {
            PostCodeHandler handler = new PostCodeHandler(ctlZipCode, CtlAddr);

            if (handler.PingTest())
            {
                handler.OpenDaumPostBrowser();
                if (handler.IsPostCodeSearchOk)     { CtlAddr.Focus();    return true; }
                else                                { ctlZipCode.Focus(); return false; }
            }
            MessageBox.Show("우편번호 검색 기능은 인터넷이 연결되어 있을 때만 동작합니다. \n인터넷 연결을 확인해주세요.", "우편번호 검색");
            ctlZipCode.Focus();
            return false;
        }
        public static bool ShowDialog(TextBox ctlZipCode, TextBox ctlAddr1, TextBox ctlAddr2)
        {
            // After a pick, focus goes to the second address box, since the handler fills only the
            // main address and zip code.
            PostCodeHandler handler = new PostCodeHandler(ctlZipCode, ctlAddr1, ctlAddr2);
            if (handler.PingTest())
            {
                handler.OpenDaumPostBrowser();
                if (handler.IsPostCodeSearchOk)     { ctlAddr2.Focus(); return true; }
                else                                { ctlZipCode.Focus(); return false; }
            }
            MessageBox.Show("우편번호 검색 기능은 인터넷이 연결되어 있을 때만 동작합니다. \n인터넷 연결을 확인해주세요.", "우편번호 검색");
            ctlZipCode.Focus();
            return false;
        }

        public static bool ShowDialog(out string zipcode, out string addr1, out string addr2)
        {
            // Out parameters are set first, so they stay empty on every false return.
            zipcode = string.Empty;
            addr1 = string.Empty;
            addr2 = string.Empty;

            PostCodeHandler2 handler = new PostCodeHandler2();
            if (handler.PingTest())
            {
                handler.OpenDaumPostBrowser();
                if (handler.IsPostCodeSearchOk)
                {
                    zipcode = handler.ZipCodeValue;
                    addr1 = handler.AddrM;
                    addr2 = handler.AddrD;
                    return true; 
                }
                else { return false; }
            }
            // No focus is changed here, since this overload has no controls.
            MessageBox.Show("우편번호 검색 기능은 인터넷이 연결되어 있을 때만 동작합니다. \n인터넷 연결을 확인해주세요.", "우편번호 검색");            
            return false;
        }

        private static bool FindZipCodeSub(string sFind, ref string outCode, ref string outAddr)
        {
            // 우편번호 검색창을 호출하여 outCode 및 outAddr을 얻어온다.
            ZipCodeWindow Form = new ZipCodeWindow();
            // LastTabIndex 0 puts the search text into txtDong; any other value puts it into
            // txtRoad.
            if (Form.LastTabIndex == 0) Form.txtDong.Text = sFind;
            else Form.txtRoad.Text = sFind;

            // ShowDialog returns a nullable bool; only true copies the results, otherwise the ref
            // arguments keep their incoming values.
            if (Form.ShowDialog() == true)
            {
                outCode = Form.ResultPostCode;
                outAddr = Form.ResultAddr;
                return true;
            }
            else
                return false;

        }
    }
}
