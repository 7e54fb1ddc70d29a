/*
 * Opens a registration web page in the embedded browser and posts details that identify this PC.
 * The constructor loads a per-window user config, which the GMod common load and closing helpers
 * both receive; if the load helper returns false, the window closes before any navigation. The
 * form body carries the MAC address joined to the drive serial, the app code padded to three
 * digits, the PC name, the OS name and a screen size of zero by zero.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix
{
    public partial class RegistrationWindow : Window
    {
        /// <summary>
        /// Sent as "020" after PadLeft(3, '0').
        /// </summary>
        public int m_iAppid;
        IConfigManager m_cfgForm = null;

        public RegistrationWindow()
        {
            InitializeComponent();

            // The config is keyed by this class's name.
            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_iAppid = 20;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string sParam = string.Empty;
            string sUrl = string.Empty;
            string sMacAddress = string.Empty;

            Title = Title + " [Ver." + GVar.AppVer + "]";

            System.Text.Encoding EncodingString = System.Text.Encoding.UTF8;

            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            // The two identifiers are joined with no separator between them.
            sMacAddress = GVar.MyPC.MacAddress + ZalneVia.MyPC.GetDriveSerialNumber("");       // f(16진수)	LOCAL 디스크 시리얼 넘버
            
            sParam = String.Format("parm_user_mac={0}&parm_app_code={1}&parm_pc_name={2}&parm_os_type={3}&parm_screen_w={4}&parm_screen_h={5}",
                                               sMacAddress,                                              //-. 맥 넘버
                                               m_iAppid.ToString().PadLeft(3, '0'),                      //- 등록코드
                                               GVar.MyPC.MyComputerName,                                 //- 사용자 PC명(사용자 pc 명)
                                               MyPC.GetOSName(GVar.MyPC.OS),                            //- OS
                                               "0",                                                      //- 해상도 Width
                                               "0")                                                      //- 해상도 Height
                                               ;

            sUrl = "http://" + GVar.WEB_WWW_RALNETIA_URL + "/html/ProgramRegist/jasan_rgst.php";

            // Passing post bytes and a form content-type header makes Navigate send a POST instead
            // of a GET.
            byte[] byteArray = EncodingString.GetBytes(sParam);

            Web1.Navigate(new Uri(sUrl), String.Empty, byteArray, "Content-Type: application/x-www-form-urlencoded");
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hands the config object from the constructor to GMod's common closing helper,
            // pairing with WindowLoadedCommon.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }
    }
}
