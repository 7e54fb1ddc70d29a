/*
 * A modal window hosting the DaumBrowser WebBrowser, which loads the search page at the given
 * address and exposes a handler object to that page's script. The two constructors differ only in
 * the handler type they accept. After each navigation, SetSilent reaches the underlying browser
 * through COM and turns on its Silent property, which suppresses its dialog boxes such as script
 * error prompts.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Runtime.InteropServices;

namespace MjWpfForms.ZipCode
{
    /// <summary>
    /// PostCodeSearchByDaum.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PostCodeSearchByDaum : Window
    {
        #region - Public

        public PostCodeSearchByDaum(PostCodeHandler handle, string address)
        {
            InitializeComponent();
            // Navigated fires once a document has loaded, so Silent is applied to each new
            // document; before navigation Document is null.
            this.DaumBrowser.Navigated += delegate (object s, System.Windows.Navigation.NavigationEventArgs e) { SetSilent(this.DaumBrowser, true); };
            // Page script reaches the handler's public methods through window.external.
            this.DaumBrowser.ObjectForScripting = handle;
            this.DaumBrowser.Navigate(address);

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public PostCodeSearchByDaum(PostCodeHandler2 handle, string address)
        {
            InitializeComponent();
            this.DaumBrowser.Navigated += delegate (object s, System.Windows.Navigation.NavigationEventArgs e) { SetSilent(this.DaumBrowser, true); };
            this.DaumBrowser.ObjectForScripting = handle;
            this.DaumBrowser.Navigate(address);

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #endregion

        #region - Private

        /// <summary>
        /// Casts the document to IOleServiceProvider, asks it for the browser object under the
        /// IWebBrowserApp service id with the IWebBrowser2 interface id, and sets Silent through
        /// late binding. Every failure is swallowed, so the page still shows with default dialogs.
        /// </summary>
        private static void SetSilent(WebBrowser browser, bool silent)
        {
            try
            {
                IOleServiceProvider sp = browser.Document as IOleServiceProvider;
                if (sp != null)
                {
                    Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                    Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E");

                    object webBrowser;
                    sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                    if (webBrowser != null)
                    {
                        webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.SetProperty, null, webBrowser, new object[] { silent });
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Imported COM interface; PreserveSig makes QueryService return its HRESULT instead of
        /// throwing on failure.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)]out object ppvObject);
        }
        #endregion
    }
}
