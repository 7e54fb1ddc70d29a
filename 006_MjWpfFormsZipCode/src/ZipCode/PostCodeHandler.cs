/*
 * Connects a modal search window to WPF text boxes. OpenDaumPostBrowser shows PostCodeSearchByDaum
 * with this object as the page's scripting object and blocks until the window closes. While it is
 * open, page script calls throwWebToCsharp_data with a JSON result. That method picks the main
 * address by selection type and language, writes it and the zone code into the boxes, sets
 * IsPostCodeSearchOk and closes the window. Callers run PingTest first so the window is only
 * opened when the server answers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

using Newtonsoft.Json;

namespace MjWpfForms.ZipCode
{
    /// <summary>
    /// ComVisible is needed because the WebBrowser control rejects an ObjectForScripting whose
    /// class is not visible to COM.
    /// </summary>
    [ComVisible(true)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:명명 스타일", Justification = "<보류 중>")]
    public class PostCodeHandler
    {
        private PostCodeData _pcData;

        /// <summary>
        /// Set by OpenDaumPostBrowser and closed by throwWebToCsharp_data, so a result can only be
        /// handled after the window has been opened.
        /// </summary>
        private  PostCodeSearchByDaum _postCodeBrowser;
        private TextBox             _zipCode;
        private TextBox             _addrM;
        private TextBox             _addrD;
        private string              _postCodeURL;
        private string              _wasServerURI;
        /// <summary>
        /// Stays false unless a result arrives, so callers read it after the modal dialog returns
        /// to tell a pick from a cancel.
        /// </summary>
        public bool                 IsPostCodeSearchOk;

        public PostCodeHandler(TextBox zipCode, TextBox addrM, TextBox addrD = null)
        {
            _zipCode        = zipCode;
            _addrM          = addrM;
            _addrD          = addrD;
            _postCodeURL    = "http://postcode.example/api/PostCodeSearchByDaum.php";
            _wasServerURI   = "postcode.example";
        }

        public void OpenDaumPostBrowser()
        {
            _postCodeBrowser = new PostCodeSearchByDaum(this, _postCodeURL);
            // ShowDialog blocks until the window closes, either by the user or by
            // throwWebToCsharp_data.
            _postCodeBrowser.ShowDialog();
        }

        public bool PingTest()
        {
            bool test = false;

            try
            {
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                // Waits up to 1000 ms; a timeout gives a non-Success status and returns false,
                // while an unresolvable host throws PingException, which is caught below.
                System.Net.NetworkInformation.PingReply reply = ping.Send(_wasServerURI, 1000);

                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) { test = true; }
                return test;
            }
            catch (System.Net.NetworkInformation.PingException se) { MessageBox.Show(se.Message, "우편번호 PingTest"); return test; }
        }

        public void throwWebToCsharp_data(object data)
        {
            // The script value is turned into a string before being deserialized into
            // PostCodeData.
            _pcData = JsonConvert.DeserializeObject<PostCodeData>(Convert.ToString(data));

            // Only "R" selects the road-name fields; any other value falls through to the jibun
            // fields.
            if (_pcData.userSelectedType == "R")//도로명
            {
                if (_pcData.userLanguageType == "K") 
                {
                    _addrM.Text  = _pcData.roadAddress;
                    // For Korean road addresses a non-empty building name is appended in
                    // parentheses, e.g. "A-ro 1" with "Tower" becomes "A-ro 1 (Tower)".
                    if (!_pcData.buildingName.Equals("")) { _addrM.Text = _addrM.Text + " (" + _pcData.buildingName + ")"; }
                }
                else                                 { _addrM.Text = _pcData.roadAddressEnglish; }
            }
            else
            {
                if (_pcData.userLanguageType == "K") { _addrM.Text = _pcData.jibunAddress; }
                else                                 { _addrM.Text = _pcData.jibunAddressEnglish; }
            }

            _zipCode.Text   = _pcData.zonecode;

            
            IsPostCodeSearchOk = true;            
            // Closing the window ends ShowDialog in OpenDaumPostBrowser, which returns control to
            // the caller.
            _postCodeBrowser.Close();
        }

        public void throwWebToCsharp_size(object width, object height)
        {

        }
    }
}
