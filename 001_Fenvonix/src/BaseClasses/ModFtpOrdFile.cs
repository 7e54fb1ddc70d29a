/*
 * Uploads and deletes the web-order logo on a separate FTP server whose connection values are
 * fixed in FtpInitialize rather than read from the license. The logo sits in the user folder under
 * a fixed remote root as DbUser_logo plus an extension. A DbUser_logo.txt companion holds that
 * extension as its text. Each upload reconnects, while the delete reuses a client if one is
 * already held.
 */
using DevExpress.Xpf.Grid;
using MjWpfForms;
using System;
using System.Data;
using System.IO;

namespace Fenvonix.BaseClasses
{
    public static class ModFtpOrdFile
    {
        /// <summary>
        /// Connection values and the shared client, set by isFtpConnectionChaLogo on each connect.
        /// </summary>
        private static string m_sFtpServerIP = string.Empty;
        private static string m_sFtpUserID = string.Empty;
        private static string m_sFtpPassword = string.Empty;
        private static string m_sFtpPort = string.Empty;
        private static string m_sFtpRemot = string.Empty;
        private static FtpUtils m_UtilFtp;
        private static string m_sFtpPath = string.Empty;
        private static string m_sFtpPath_Head = string.Empty;
        private static bool m_bConnection = false;

        /// <summary>
        /// Logo folder name appended to the fixed remote root.
        /// </summary>
        private static string m_sFtpHead_Logo = "user";

        /// <summary>웹발주로고삭제</summary>
        public static void FileDelete_ChaLogo()
        {
            // Connects only when no client exists and otherwise reuses the held one. Deletes both
            // the image (extension from 예약사이트_로고_확장자, png by default) and the .txt companion.
            if (m_UtilFtp == null
                && !isFtpConnectionChaLogo()) { return; }

            string sFilename = GVar.Db.DbUser +"_logo."+ GVar.ConfigDB.GetValue("예약사이트_로고_확장자", "png");


            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Logo;
            string sfilename = m_sFtpPath + "\\" + sFilename;
            string sFullFilename = m_sFtpPath + "/" + sFilename;

            string sFilename_Check = GVar.Db.DbUser + "_logo.txt";
            string sfilename_Check = m_sFtpPath + "\\" + sFilename_Check;
            string sFullFilename_Check = m_sFtpPath + "/" + sFilename_Check;


            if (m_UtilFtp.IsFTPFileExsit(sFullFilename))
            {                
                m_UtilFtp.DeleteFTP(sfilename);
            }


            if (m_UtilFtp.IsFTPFileExsit(sFullFilename_Check))
            {
                m_UtilFtp.DeleteFTP(sfilename_Check);
            }
        }

        /// <summary>웹발주로고업로드</summary>
        public static bool Upload_ChaLogo(string _imgRoot, string _fileExt)
        {
            // Returns false only when the connection probe fails; a missing local file still
            // returns true with nothing uploaded.
            if (!isFtpConnectionChaLogo()) { return false; }


            WaitDialog waitDlg = new WaitDialog(System.Windows.Application.Current.MainWindow, "로그이미지 업로드중");

            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Logo;
            System.Uri req = new Uri(GetImageUri(_imgRoot));
            if (File.Exists(req.LocalPath))
            {
                string sFilename = GVar.Db.DbUser + "_logo."+ _fileExt;
                string sFilename_Check = GVar.Db.DbUser + "_logo.txt";


                // Copies are written beside the source under the target names, uploaded with an
                // empty remote name, and removed in finally even when an upload throws.
                string sDirectory = Path.GetDirectoryName(req.LocalPath);                
                string sNewFilename = Path.Combine(sDirectory, sFilename);                
                string sNewFilename_Check = Path.Combine(sDirectory, sFilename_Check);

                try
                {
                    File.Copy(req.LocalPath, sNewFilename, true);
                    m_UtilFtp.Upload(m_sFtpPath, sNewFilename, "", true);

                    // The companion text file holds just the extension, such as jpg.
                    File.WriteAllText(sNewFilename_Check, _fileExt);
                    m_UtilFtp.Upload(m_sFtpPath, sNewFilename_Check, "", true);
                }
                finally
                {
                    if (File.Exists(sNewFilename))
                    {
                        File.Delete(sNewFilename);
                    }

                    if (File.Exists(sNewFilename_Check))
                    {
                        File.Delete(sNewFilename_Check);
                    }
                }
            }

            if (waitDlg != null ) { waitDlg.Close(); waitDlg = null; }

            return true;
        }

        /// <summary>
        /// Probes the root and creates the user folder if absent; it does not set m_sFtpPath.
        /// </summary>
        private static bool isFtpConnectionChaLogo()
        {
            string sRtnMsg = "서버에 접속되어 있지 않습니다!";
            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sRtnMsg);

            if (!m_bConnection) { return false; }

            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead_Logo;
            if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot
                , m_sFtpHead_Logo))
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }

            return true;
        }

        /// <summary>
        /// Fixed connection values; the remote root already ends with a slash, so the folder name
        /// can be appended directly.
        /// </summary>
        private static void FtpInitialize()
        {
            m_sFtpServerIP = "203.0.113.231";  
            m_sFtpUserID = "<FTP_USER_ID>";
            m_sFtpPassword = "<FTP_PASSWORD>";
            m_sFtpPort = "21";
            m_sFtpRemot = "/chapos/images/";
        }


        /// <summary>
        /// 이미지 Uri 설정
        /// </summary>
        /// <param name="_sUri"></param>
        /// <returns></returns>
        public static string GetImageUri(string _sUri)
        {
            // A bare name becomes a path under C:\, so logo.png gives C:\logo.png; a value
            // containing a backslash passes through unchanged.
            string sImageUri = string.Empty;
            if (!_sUri.Contains(@"\")) { sImageUri = @"C:" + @"\" + _sUri; }
            else { sImageUri = _sUri; }

            return sImageUri;
        }


    }
}
