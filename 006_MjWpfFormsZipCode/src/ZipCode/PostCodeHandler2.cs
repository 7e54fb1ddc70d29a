/*
 * Runs the same search flow as PostCodeHandler but keeps the result in string properties instead
 * of writing to text boxes, so callers without controls can read it after the dialog closes.
 * OpenDaumPostBrowser shows the modal window and stores its Close method. The page script's call
 * to throwWebToCsharp_data fills ZipCodeValue and AddrM, sets IsPostCodeSearchOk and closes the
 * window through that delegate. PingTest waits 500 ms and reports failure without showing a
 * message.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Windows = System.Windows;

using Newtonsoft.Json;

namespace MjWpfForms.ZipCode
{
    [ComVisible(true)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:명명 스타일", Justification = "<보류 중>")]
    public class PostCodeHandler2
    {
        private PostCodeData _pcData;

        private PostCodeSearchByDaum _postCodeBrowser;
        private Action _closeBrowser;   // 검색창 닫기 (결과 처리에 WPF 형식이 나오지 않게 따로 둔다)
        private string _postCodeURL;
        private string _wasServerURI;
        public bool IsPostCodeSearchOk;

        /// <summary>
        /// Starts as an empty string from the constructor, so callers never read null before a
        /// search.
        /// </summary>
        public string ZipCodeValue { get; private set; }

        public string AddrM { get; private set; }

        public string AddrD { get; private set; }
        


        public PostCodeHandler2()
        {
            ZipCodeValue = string.Empty;
            AddrM = string.Empty;
            AddrD = string.Empty ;
            _postCodeURL = "http://postcode.example/api/PostCodeSearchByDaum.php";
            _wasServerURI = "postcode.example";
        }

        public void OpenDaumPostBrowser()
        {
            _postCodeBrowser = new PostCodeSearchByDaum(this, _postCodeURL);
            // Stored before ShowDialog because ShowDialog blocks, and the script callback that
            // needs to close the window runs while it is open.
            _closeBrowser = _postCodeBrowser.Close;
            _postCodeBrowser.ShowDialog();
        }

        public bool PingTest()
        {
            bool test = false;

            try
            {
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                System.Net.NetworkInformation.PingReply reply = ping.Send(_wasServerURI, 500);

                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) { test = true; }
                return test;
            }
            catch (System.Net.NetworkInformation.PingException)
            {
                // Unlike PostCodeHandler no message box is shown here; the caller reports the
                // failure.
                return test;
            }
        }

        public void throwWebToCsharp_data(object data)
        {
            _pcData = JsonConvert.DeserializeObject<PostCodeData>(Convert.ToString(data));

            if (_pcData.userSelectedType == "R")//도로명
            {
                // No building name is appended in this version, only the plain road address.
                if (_pcData.userLanguageType == "K") { AddrM = _pcData.roadAddress; }
                else { AddrM = _pcData.roadAddressEnglish; }
            }
            else
            {
                if (_pcData.userLanguageType == "K") { AddrM = _pcData.jibunAddress; }
                else { AddrM = _pcData.jibunAddressEnglish; }
            }

            ZipCodeValue = _pcData.zonecode;

            IsPostCodeSearchOk = true;            
            // If throwWebToCsharp_data runs without OpenDaumPostBrowser having been called, there
            // is no window to close.
            if (_closeBrowser != null) _closeBrowser();
        }

        public void throwWebToCsharp_size(object width, object height)
        {

        }
    }
}
