/*
 * Moves image attachments between this machine and an image FTP server whose host, account and
 * root folder come from GVar.License. Each public operation first reconnects through
 * isFtpConnection or a logo/notice variant. That reconnect rebuilds m_UtilFtp and sets m_sFtpPath
 * to the remote root plus the per-license head folder. Later steps read that shared path, and the
 * logo, notice and existence helpers overwrite it. Remote names are a prefix from GetSegmentName,
 * a record code, an underscore and the local file name. Uploads check a size quota read over HTTP
 * by GetFileSize, and logos are read back over HTTP from FTP_HOST.
 */
using MjWpfForms;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;




namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// All state is static and shared by every caller, so the last connect or path switch decides
    /// which folder the next call works in.
    /// </summary>
    public static class ModFtpFile
    {
        
        /// <summary>
        /// Connection settings stay empty until FtpInitialize copies them from GVar.License on each
        /// connect.
        /// </summary>
        private static string m_sFtpServerIP ;
        private static string m_sFtpUserID ;
        private static string m_sFtpPassword ;
        private static string m_sFtpPort ;
        private static string m_sFtpRemot ;

        /// <summary>
        /// The remote folder for record attachments is built in the static constructor from the
        /// license image ID; it is also sent as the id in the quota query.
        /// </summary>
        private static string m_sFtpHead;       // 고유번호_발주복수서버통합화
        private static string m_sFtpHead_Logo ;
        private static string m_sFtpHead_Notice;
        /// <summary>
        /// Each connect and existence helper replaces this client, so it holds only the one made by
        /// the most recent such call.
        /// </summary>
        private static FtpUtils m_UtilFtp;

        /// <summary>
        /// This is the current remote working folder. Connects set it to the root plus m_sFtpHead,
        /// and the logo and notice paths switch it to their folders. isFileExists and
        /// isFileExists_Logo leave a full file path in it.
        /// </summary>
        private static string m_sFtpPath = string.Empty;
        private static string m_sFtpPath_Head = string.Empty;
        private static bool m_bConnection = false;

        /// <summary>
        /// Local folder under the application base directory that receives downloaded and copied
        /// attachments.
        /// </summary>
        private static string m_sLocalFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\첨부파일";
        private static string m_sFtpCheck = "http://images.vendor.example/image/du.php";

        /// <summary>
        /// Host used to build the logo HTTP URL; the static constructor replaces it when a
        /// configured server entry supplies a host.
        /// </summary>
        private static string FTP_HOST = "203.0.113.214";


        /// <summary>
        /// 정적필드 수동 초기화 🙋
        /// </summary>
        static ModFtpFile()
        {
            m_sFtpServerIP = string.Empty;
            m_sFtpUserID = string.Empty;
            m_sFtpPassword = string.Empty;
            m_sFtpPort = string.Empty;
            m_sFtpRemot = string.Empty;
            // The head folder names carry the license image ID, so each license gets its own
            // remote folders. The static constructor reads the ID once, at first use of the class,
            // so later license changes do not reach these names.
            m_sFtpHead = GVar.License.RegisterID_Image + "_chapos_File";
            m_sFtpHead_Logo = GVar.License.RegisterID_Image + "_chapos_Logo";
            m_sFtpHead_Notice = GVar.License.RegisterID_Image + "_chapos/notice";

            m_sFtpPath = string.Empty;
            m_sFtpPath_Head = string.Empty;
            m_bConnection = false;

            m_sLocalFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\첨부파일";
            m_sFtpCheck = "http://images.vendor.example/image/du.php";

            FTP_HOST = "203.0.113.214";

            // A server entry with a non-empty host overrides the default FTP_HOST; a null entry or
            // an empty host keeps the default.
            var sv = GVar.ServerData.GetServerByName("이미지FTP");
            if(sv != null && !string.IsNullOrEmpty(sv.host))
            {
                FTP_HOST = sv.host;
            }

            // The quota endpoint is rebuilt from IMAGE2_VELMETOR_URL, which replaces the address
            // assigned above.
            m_sFtpCheck = "http://" + GVar.IMAGE2_VELMETOR_URL + "/image/du.php";
        }


        /// <summary>
        /// Uploads a record's current attachment when its change-flag column is 1; _isType picks
        /// the column names, and eOrder and eNotice share the same ones. Returns false only when
        /// the FTP connection fails. If the quota refuses the image, it still returns true and,
        /// unless _bMutilSaveYn is set, shows a message naming the refused image and the remaining
        /// allowance.
        /// </summary>
        public static bool Upload(DataRow _nRow, bool _bMutilSaveYn, int _isType, BizMode _bizmode)
        {
            string sOldFile = string.Empty;
            string sFlag = string.Empty;
            string sBackFile = string.Empty;

            // Any _isType outside these three cases leaves the column names empty, so the DataRow
            // lookups below throw.
            switch (_isType)
            {
                case (int)ModFtpFile_isType.eOrder:
                    sOldFile = "attachment_moto";
                    sFlag = "attachment_moto_change";
                    sBackFile = "attachment_moto_back";
                    break;

                case (int)ModFtpFile_isType.eNotice:
                    sOldFile = "attachment_moto";
                    sFlag = "attachment_moto_change";
                    sBackFile = "attachment_moto_back";
                    break;

                case (int)ModFtpFile_isType.eDailyNotice:
                    sOldFile = "addfile";
                    sFlag = "addfile_change";
                    sBackFile = "addfile_back";
                     break;
            }



            if (!isFtpConnection(_nRow)) { return false; }

            
            
            WaitDialog waitDlg = new WaitDialog(System.Windows.Application.Current.MainWindow, "첨부파일 업로드중");

            #region ftp file upload

            string sFilename = string.Empty;
            string sfilename = string.Empty;
            string sReturnFilenameImage = string.Empty;




            // The flag column must hold integer text, or int.Parse throws. A flag of 1 first
            // removes a stale backup file through fileDeleteYn.
            if (int.Parse(_nRow[sFlag].ToString()) == 1)
            {
                fileDeleteYn(1, _nRow,_isType,_bizmode);
            }
            
            if (int.Parse(_nRow[sFlag].ToString()) == 1 && _nRow[sOldFile].ToString() != "")
            {
                // GetImageUri turns a bare name into a path under C:\, and LocalPath gives the
                // file-system form that File.Exists checks.
                System.Uri req = new Uri(GetImageUri(_nRow[sOldFile].ToString()));
                if (File.Exists(req.LocalPath))
                {
                    // The previous backup file is deleted locally and on FTP before the new
                    // upload; type 1 keys it by midx, other types by nidx.
                    if (_nRow[sBackFile].ToString() != "")
                    {
                        if (_isType == 1)
                        { FileDelete(_nRow[sBackFile].ToString(), _nRow["midx"].ToString(), _isType, _bizmode); }
                        else
                        { FileDelete(_nRow[sBackFile].ToString(), _nRow["nidx"].ToString(), _isType, _bizmode); }
                    }

                    // The upload happens only if CheckUploadYn finds the file fits in the
                    // remaining quota.
                    if (CheckUploadYn(req.LocalPath))
                    {
                        // Keeps the text after the last backslash, so D:\img\a.jpg gives a.jpg;
                        // for an eOrder record in SALE mode with code 15, the remote name becomes
                        // OrdS_15_a.jpg.
                        sFilename = req.LocalPath.ToString().Substring(req.LocalPath.ToString().LastIndexOf("\\") + 1, req.LocalPath.ToString().Length - req.LocalPath.ToString().LastIndexOf("\\") - 1);
                        if (_isType == 1)
                        { sFilename = GetSegmentName(_isType, _bizmode) + _nRow["midx"].ToString() + "_" + sFilename; }
                        else
                        { sFilename = GetSegmentName(_isType, _bizmode) + _nRow["nidx"].ToString() + "_" + sFilename; }


                        // Uploads into m_sFtpPath, which isFtpConnection has just set to the
                        // attachment head folder.
                        m_UtilFtp.Upload(m_sFtpPath, req.LocalPath.ToString(), sFilename, true);
                    }
                    else
                    {
                        // Records the refused image so the quota message below can name it.
                        sReturnFilenameImage = sReturnFilenameImage + "[이미지1]";
                    }
                }
            }

            #endregion



            if (waitDlg != null) { waitDlg.Close(); waitDlg = null; }

            // Batch saves return here, before the quota message.
            if (_bMutilSaveYn) { return true; }


            
            if (sReturnFilenameImage != "")
            {
                string sImgSize = "";
                double sRtnSize = 0;
                double sRtnSizeSet = 0;
                // The remaining allowance is MaxImageSize minus the used size from GetFileSize,
                // with the used size converted by GetFileSizeTrans with 0. A result at or below
                // zero displays as 0; otherwise the leftover is converted again for display.
                sRtnSize = GMod.GetFileSizeTrans(double.Parse(ModFtpFile.GetFileSize().ToString()), 0);
                sRtnSizeSet = double.Parse(GVar.License.MaxImageSize.ToString()) - sRtnSize;
                if (sRtnSizeSet <= 0) { sImgSize = "0"; }
                else { sImgSize = GMod.GetFileSizeTrans(sRtnSizeSet, 0).ToString(); }


                MessageBox.Show("[웹이미지공유] 중 허용 용량을 초과 하였습니다.\n\n다음 이미지는 공유가 되지 않습니다.\n -" + sReturnFilenameImage + "\n" + string.Format("현 시점 허용된 용량은 {0} MB 입니다.", sImgSize), "확인");
            }


            return true;
        }

        /// <summary>
        /// Replaces the logo image. It connects, switches m_sFtpPath to the logo folder (creating
        /// it if absent), removes the existing logo when the 발주퀵_로고 config entry is set, and
        /// uploads the local file. Returns true even when the local file does not exist, and no
        /// quota check applies.
        /// </summary>
        public static bool Upload_Logo(string _imgRoot)
        {
            if (!isFtpConnection((DataRow)null)) { return false; }
            


            WaitDialog waitDlg = new WaitDialog(System.Windows.Application.Current.MainWindow, "첨부파일 업로드중");



            #region ftp file upload


            string sFilename = string.Empty;
            string sReturnFilenameImage = string.Empty;


            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Logo;


            // 경로가 없으면 경로를 만들어준다.
            if (!m_UtilFtp.CheckFtpDir(m_sFtpPath
               , m_sFtpHead_Logo))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            if (!string.IsNullOrEmpty(GVar.ConfigDB.GetValue("발주퀵_로고", "")))
            {
                fileDeleteYn_Logo();
            }


            System.Uri req = new Uri(GetImageUri(_imgRoot));
            if (File.Exists(req.LocalPath))
            {
                if (!string.IsNullOrEmpty(GVar.ConfigDB.GetValue("발주퀵_로고", ""))) { FileDelete_Logo(); }

                // The remote name uses the database user and the configured extension (png by
                // default), not the local file name; a user named shop gives shop_logo.png.
                sFilename = GVar.Db.DbUser +"_logo."+ GVar.ConfigDB.GetValue("발주퀵_로고_확장자", "png");

                m_UtilFtp.Upload(m_sFtpPath, req.LocalPath.ToString(), sFilename, true);
            }

            #endregion



            if (waitDlg != null) { waitDlg.Close(); waitDlg = null; }


            

            return true;
        }

        /// <summary>
        /// Follows the same steps as Upload_Logo for the notice folder, keyed on the ON이미지공지사항
        /// config entry. The file is stored under the fixed name notice_img with no extension, so
        /// every upload targets the same remote name.
        /// </summary>
        public static bool Upload_Notice(string _imgRoot)
        {
            if (!isFtpConnection((DataRow)null)) { return false; }



            WaitDialog waitDlg = new WaitDialog(System.Windows.Application.Current.MainWindow, "첨부파일 업로드중");



            #region ftp file upload


            string sFilename = string.Empty;
            string sReturnFilenameImage = string.Empty;


            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Notice;


            // 경로가 없으면 경로를 만들어준다.
            if (!m_UtilFtp.CheckFtpDir(m_sFtpPath
               , m_sFtpHead_Notice))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            if (!string.IsNullOrEmpty(GVar.ConfigDB.GetValue("ON이미지공지사항", "")))
            {
                fileDeleteYn_Notice();
            }


            System.Uri req = new Uri(GetImageUri(_imgRoot));
            if (File.Exists(req.LocalPath))
            {
                if (!string.IsNullOrEmpty(GVar.ConfigDB.GetValue("ON이미지공지사항", ""))) { FileDelete_Notice(); }

                sFilename = "notice_img";

                m_UtilFtp.Upload(m_sFtpPath, req.LocalPath.ToString(), sFilename, true);
            }

            #endregion



            if (waitDlg != null) { waitDlg.Close(); waitDlg = null; }


            return true;
        }


        /// <summary>
        /// Returns the logo as a BitmapImage loaded over HTTP from FTP_HOST under /image/ plus the
        /// logo folder. Returns null when the logo config entry is empty or the FTP check finds no
        /// such file.
        /// </summary>
        public static BitmapImage Image_Fresh_Url_Logo()
        {
            string sFilename = string.Empty;
            string sDirec = m_sFtpHead_Logo + "/";
            string sRtn = string.Empty;



            if(string.IsNullOrEmpty( GVar.ConfigDB.GetValue("발주퀵_로고","")))
            {
                return null;
            }


            // The file name is the config value plus its configured extension; a value of
            // shop_logo with extension png gives shop_logo.png.
            sFilename = GVar.ConfigDB.GetValue("발주퀵_로고", "")+"."+ GVar.ConfigDB.GetValue("발주퀵_로고_확장자", "png");
            // isFileExists_Logo reconnects and leaves the full logo file path in m_sFtpPath.
            if (!isFileExists_Logo(sFilename))
            {
                return null;
            }
            return new BitmapImage(new Uri("http://" + FTP_HOST + "/image/" + sDirec + sFilename));
        }

        /// <summary>
        /// 첨부파일이 있을경우 기존 첨부파일을 삭제처리함.
        /// </summary>
        /// <param name="_iType"></param>
        private static void fileDeleteYn(int _iType, DataRow _nRow,int _isType, BizMode _bizmode)
        {
            // Deletes the backup file locally and on FTP only when the row has a backup name that
            // differs from its current attachment; an empty or equal name leaves both in place.
            string sOldFile = string.Empty;
            string sBackFile = string.Empty;

            switch (_isType)
            {
                case (int)ModFtpFile_isType.eOrder:
                    sOldFile = "attachment_moto";                
                    sBackFile = "attachment_moto_back";
                    break;

                case (int)ModFtpFile_isType.eNotice:
                    sOldFile = "attachment_moto";
                    sBackFile = "attachment_moto_back";
                    break;

                case (int)ModFtpFile_isType.eDailyNotice:
                    sOldFile = "addfile";                
                    sBackFile = "addfile_back";
                    break;
            }

            if (_nRow[sBackFile].ToString() != "" && _nRow[sOldFile].ToString() != _nRow[sBackFile].ToString())
            {
                if (_isType == 1) { FileDelete(_nRow[sBackFile].ToString(), _nRow["midx"].ToString(), _isType, _bizmode); }
                else { FileDelete(_nRow[sBackFile].ToString(), _nRow["nidx"].ToString(), _isType, _bizmode); }
            }

        }
        /// <summary>
        /// Deletes the logo only when the logo config entry is non-empty.
        /// </summary>
        private static void fileDeleteYn_Logo()
        {
                    if (!string.IsNullOrEmpty( GVar.ConfigDB.GetValue("발주퀵_로고", "")))
                    {
                        FileDelete_Logo();
                    }
        }

        /// <summary>
        /// Deletes the notice image only when the notice config entry is non-empty.
        /// </summary>
        private static void fileDeleteYn_Notice()
        {
            if (!string.IsNullOrEmpty(GVar.ConfigDB.GetValue("ON이미지공지사항", "")))
            {
                FileDelete_Notice();
            }
        }

        /// <summary>
        /// Returns the FTP size of the prefixed remote name, or 0 when the file is absent. It does
        /// not connect, so m_UtilFtp and m_sFtpPath must already be set by an earlier connect.
        /// </summary>
        private static double GetEachFileSize(string _data, string _code, int _isType, BizMode _bizmode)
        {
            double sRtnSize = 0;
            long lSize = 0;


            string Filename = _data.Substring(_data.LastIndexOf(@"\") + 1, _data.Length - _data.LastIndexOf(@"\") - 1);


            Filename = GetSegmentName(_isType, _bizmode) + _code + "_" + Filename;


            string sLocalFilePath = m_sLocalFilePath + @"\" + Filename;
            // The backslash form goes to FtpUtils for size, download and delete, while the slash
            // form is used for the existence check.
            string filename = m_sFtpPath + @"\" + Filename;
            string fullfilename = m_sFtpPath + "/" + Filename;

            if (m_UtilFtp.IsFTPFileExsit(fullfilename))
            {
                lSize = m_UtilFtp.GetFileSize(filename);
                sRtnSize = double.Parse(lSize.ToString());
            }

            return sRtnSize;
        }

        /// <summary>
        /// Downloads one attachment into the local attachments folder under its prefixed name; code
        /// 7 with D:\x\b.png under eDailyNotice gives DailyNotice_7_b.png. Returns false when the
        /// connection fails or the remote file is missing.
        /// </summary>
        public static bool Download(string _data, string _code, int _isType, BizMode _bizmode)
        {
            if (!isFtpConnection(_code)) { return false; }


            


            string Filename = _data.Substring(_data.LastIndexOf(@"\") + 1, _data.Length - _data.LastIndexOf(@"\") - 1);




            Filename = GetSegmentName(_isType, _bizmode) + _code + "_" + Filename;




            string sLocalFilePath = m_sLocalFilePath + @"\" + Filename;
            string filename = m_sFtpPath + @"\" + Filename;
            string fullfilename = m_sFtpPath + "/" + Filename;

            if (!m_UtilFtp.IsFTPFileExsit(fullfilename)) { return false; }

            m_UtilFtp.Download(sLocalFilePath, filename);

            return true;
        }

        /// <summary>
        /// Downloads each non-null, non-empty entry and ignores individual misses; the result is
        /// true once the connection succeeds.
        /// </summary>
        public static bool Download(string[] _data, string _code, int _isType, BizMode _bizmode)
        {
            if (!isFtpConnection(_code)) { return false; }

            for (int i = 0; i < _data.Length; i++)
            {
                if (_data[i] != "" && _data[i] != null)
                {
                    Download_Det(_data[i], _code, _isType, _bizmode);
                }
            }

            return true;
        }

        /// <summary>
        /// Per-file step of the array overload; it relies on the connection and m_sFtpPath the
        /// caller has just set.
        /// </summary>
        private static bool Download_Det(string _data, string _code, int _isType, BizMode _bizmode)
        {
            string Filename = _data.Substring(_data.LastIndexOf(@"\") + 1, _data.Length - _data.LastIndexOf(@"\") - 1);
            Filename = GetSegmentName(_isType, _bizmode) + _code + "_" + Filename;

            string sLocalFilePath = m_sLocalFilePath + @"\" + Filename;
            string filename = m_sFtpPath + @"\" + Filename;
            string fullfilename = m_sFtpPath + "/" + Filename;

            if (!m_UtilFtp.IsFTPFileExsit(fullfilename)) { return false; }

            m_UtilFtp.Download(sLocalFilePath, filename);

            return true;
        }

        /// <summary>
        /// Deletes the whole local attachments folder, then removes the remote folder held in
        /// m_sFtpPath, which the connect has just set to the attachment head folder.
        /// </summary>
        public static bool FileAllDelete(string _code)
        {
            if (!isFtpConnection(_code)) { return false; }

            string sDirectory = m_sLocalFilePath;
            if (Directory.Exists(sDirectory))
            {
                ZalneVia.FileDir.DeleteDirectory(sDirectory);
            }

            m_UtilFtp.RemoveDir(m_sFtpPath);

            return true;
        }

        public static void FileDelete(string _data, string _code, int _isType, BizMode _bizmode)
        {
            // Connects only when no client exists yet; otherwise it reuses the client and the
            // m_sFtpPath left by the previous call.
            if (m_UtilFtp == null
                && !isFtpConnection(_code))
            { return; }

            string Filename = _data.Substring(_data.LastIndexOf(@"\") + 1, _data.Length - _data.LastIndexOf(@"\") - 1);
            // Falls back to the attachment head folder only when no earlier call has set a path.
            if (m_sFtpPath == "") { m_sFtpPath = m_sFtpRemot + m_sFtpHead; }

            Filename = GetSegmentName(_isType, _bizmode) + _code + "_" + Filename;


            string sLocalFilePath = m_sLocalFilePath + @"\" + Filename;
            string filename = m_sFtpPath + "\\" + Filename;
            string fullfilename = m_sFtpPath + "/" + Filename;


            // The local copy is deleted first; the remote delete happens only if the FTP check
            // finds the file.
            if (System.IO.File.Exists(sLocalFilePath))
            {
                System.IO.FileInfo nInfoFile = new System.IO.FileInfo(sLocalFilePath);
                nInfoFile.Delete();
            }

            if (m_UtilFtp.IsFTPFileExsit(fullfilename))
            {
                m_UtilFtp.DeleteFTP(filename);
            }

        }

        /// <summary>
        /// Deletes DbUser_logo with the configured extension from the logo folder, leaving
        /// m_sFtpPath pointing at that folder.
        /// </summary>
        public static void FileDelete_Logo()
        {
            DataRow nRow = null;
            if (m_UtilFtp == null
                && !isFtpConnection(nRow))
            { return; }

            string sFilename =  GVar.Db.DbUser +"_logo."+ GVar.ConfigDB.GetValue("발주퀵_로고_확장자", "png");


            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Logo;
            string sLocalFilePath = m_sLocalFilePath + @"\" + sFilename;
            string sfilename = m_sFtpPath + @"\" + sFilename;
            string sFullFilename = m_sFtpPath + "/" + sFilename;

            if (m_UtilFtp.IsFTPFileExsit(sFullFilename))
            {
                m_UtilFtp.DeleteFTP(sfilename);
            }
        }

        /// <summary>
        /// Deletes the fixed notice file name from the notice folder, switching m_sFtpPath to it.
        /// </summary>
        public static void FileDelete_Notice()
        {
            DataRow nRow = null;
            if (m_UtilFtp == null
                && !isFtpConnection(nRow))
            { return; }

            string sFilename = "Notice_img";


            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Notice;
            string sLocalFilePath = m_sLocalFilePath + @"\" + sFilename;
            string sfilename = m_sFtpPath + @"\" + sFilename;
            string sFullFilename = m_sFtpPath + "/" + sFilename;

            if (m_UtilFtp.IsFTPFileExsit(sFullFilename))
            {
                m_UtilFtp.DeleteFTP(sfilename);
            }
        }

        /// <summary>
        /// Reloads the settings, builds a new FtpUtils and probes the remote root; on failure it
        /// returns false and leaves m_bConnection false. On success it makes sure the head folder
        /// exists and sets both m_sFtpPath_Head and m_sFtpPath to the root plus m_sFtpHead, which
        /// callers rely on.
        /// </summary>
        private static bool isFtpConnection(DataRow _nRow)
        {
            string sRtnMsg = "서버에 접속되어 있지 않습니다!";
            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sRtnMsg);

            if (!m_bConnection) { return false; }

            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            // The first check looks for the head folder in the root and the second looks under the
            // head path; either miss creates the same folder.
            if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot
                , m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }

            m_sFtpPath = m_sFtpRemot + m_sFtpHead;
            if(!m_UtilFtp.CheckFtpDir(m_sFtpPath_Head
                , m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            return true;
        }

        /// <summary>
        /// Runs the same connect-and-prepare steps as the DataRow overload, for callers that hold
        /// only a code string.
        /// </summary>
        private static bool isFtpConnection(string _sCode)
        {
            string sRtnMsg = "서버에 접속되어 있지 않습니다!";
            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sRtnMsg);

            if (!m_bConnection) { return false; }

            m_sFtpPath_Head = m_sFtpRemot +m_sFtpHead ;
            if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot
                , m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }

            m_sFtpPath = m_sFtpRemot + m_sFtpHead;
            if (!m_UtilFtp.CheckFtpDir(m_sFtpPath_Head
                , m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            return true;
        }


        /// <summary>
        /// Copies the image FTP settings from the license; the remote root gets a trailing slash so
        /// folder names can be appended directly.
        /// </summary>
        private static void FtpInitialize()
        {
            m_sFtpServerIP = GVar.License.ImageFtpServerIP;
            m_sFtpUserID = GVar.License.ImageFtpUserID;
            m_sFtpPassword = GVar.License.ImageFtpPassword;
            m_sFtpPort = GVar.License.ImageFtpPort;
            m_sFtpRemot = GVar.License.ImageFtpRemot + "/";
            
        }


        /// <summary>
        /// Checks a path relative to the attachment head folder. It builds a fresh client without
        /// probing the server and leaves the full file path in m_sFtpPath.
        /// </summary>
        private static bool isFileExists(string _sUrl)
        {
            bool sRtn = false;

            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);
            m_sFtpPath = m_sFtpRemot + m_sFtpHead + "/" + _sUrl;

            if(m_UtilFtp.IsFTPFileExsit(m_sFtpPath))
            {
                sRtn = true;
            }

            return sRtn;
        }

        /// <summary>
        /// Logo-folder counterpart of isFileExists, used by Image_Fresh_Url_Logo.
        /// </summary>
        private static bool isFileExists_Logo(string _sUrl)
        {
            bool sRtn = false;

            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);
            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Logo + "/" + _sUrl;

            if (m_UtilFtp.IsFTPFileExsit(m_sFtpPath))
            {
                sRtn = true;
            }

            return sRtn;
        }


        /// <summary>
        /// Copies a local source file into the attachments folder under its prefixed name, creating
        /// the folder if needed. Does nothing when the source is missing or the destination already
        /// exists.
        /// </summary>
        private static void FileCopy(string _sUri, string _sCode, int _isType, BizMode _bizmode)
        {
            System.Uri req = new Uri(GetImageUri(_sUri));
            string sFilename = _sUri.Substring(_sUri.LastIndexOf(@"\") + 1, _sUri.Length - _sUri.LastIndexOf(@"\") - 1);
            string sRs = req.LocalPath.ToString();
            sFilename = GetSegmentName(_isType, _bizmode) + _sCode + "_" + sFilename;
            string sLocalFilePath = m_sLocalFilePath;

            if (!File.Exists(sRs)) { return; }

            ZalneVia.FileDir.CreateDirectoryIfNotExist(sLocalFilePath);

            if (File.Exists(sLocalFilePath + "\\" + sFilename)) { return; }

            File.Copy(sRs, sLocalFilePath + "\\" + sFilename, true);
        }


        /// <summary>
        /// Returns the used storage that the quota endpoint reports for m_sFtpHead. Returns 0 when
        /// the response is empty, the request throws, or the optional reconnect fails. With
        /// bFtpInit it first reloads the settings, probes the server and ensures the head folder
        /// exists, without touching m_sFtpPath.
        /// </summary>
        public static long GetFileSize(bool bFtpInit= false)
        {
            string sRtnMsg = "서버에 접속되어 있지 않습니다!";

            long sFileSize_san = 0;


            if (bFtpInit)
            {
                m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                m_sFtpUserID = GVar.License.ImageFtpUserID;
                m_sFtpPassword = GVar.License.ImageFtpPassword;
                m_sFtpPort = GVar.License.ImageFtpPort;
                m_sFtpRemot = GVar.License.ImageFtpRemot + "/";


                m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

                m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sRtnMsg);
                if (!m_bConnection) { return 0L; }
                m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;

                if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead))
                {
                    m_UtilFtp.MakeDir(m_sFtpPath_Head);
                }
            }

           


            
            string return_value = string.Empty;

            try
            {
                var url = m_sFtpCheck + "?id=" + m_sFtpHead;
                // Posts an empty body with UTF-8 in both directions; GMod.ConvertToLong converts
                // the response text.
                return_value = Modules.NetUtil.GetWebPostResult(url, string.Empty, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, false, "");

                if (return_value.ToString() != "" )
                {
                    sFileSize_san = GMod.ConvertToLong(return_value);
                }
            }

            catch (Exception) { }


            return sFileSize_san;
        }



        /// <summary>
        /// Returns true when the file fits in what is left of MaxImageSize after the used size. The
        /// file size and used size both go through GetFileSizeTrans with 0 before the comparison:
        /// allowance 100, used 95 and file 6 gives 6 &gt; 5, so the result is false.
        /// </summary>
        private static bool CheckUploadYn(string _sPath)
        {
            bool bRtn = true;
            double sRtnSize = 0;
            double sRtnSizeSet = 0;

            double iplus_size = 0;

            // A 사용자FTP_주소 value of 1, which is also the default, skips the quota check entirely; a
            // non-numeric value makes int.Parse throw.
            if (int.Parse(GVar.ConfigDB.GetValue("사용자FTP_주소", "1")) == 1) { return true; }


            iplus_size = GMod.GetFileSizeTrans(double.Parse(GMod.GetFileSize(_sPath).ToString()), 0);
            sRtnSize = GMod.GetFileSizeTrans(GetFileSize(), 0);
            sRtnSizeSet = double.Parse(GVar.License.MaxImageSize.ToString()) - sRtnSize;

            if (iplus_size > sRtnSizeSet) { return false; }

            return bRtn;
        }


        /// <summary>
        /// 이미지 Uri 설정
        /// </summary>
        /// <param name="_sUri"></param>
        /// <returns></returns>
        public static string GetImageUri(string _sUri)
        {
            // A value with no backslash becomes a file under C:\, so a.png gives C:\a.png;
            // anything containing a backslash passes through unchanged. A null argument throws at
            // Contains.
            string sImageUri = string.Empty;
            if (!_sUri.Contains(@"\")) { sImageUri = @"C:" + @"\" + _sUri; }
            else { sImageUri = _sUri; }

            return sImageUri;
        }

        /// <summary>
        /// Gives OrdS_ or OrdB_ for eOrder and NoticeS_ or NoticeB_ for eNotice, with S for SALE
        /// and B for any other mode. Gives DailyNotice_ for eDailyNotice in every mode, and an
        /// empty prefix for any other value.
        /// </summary>
        public static string GetSegmentName(int _isType, BizMode _bizmode)
        {
            string sRtn = string.Empty;

            switch(_isType)
            {
                case (int)ModFtpFile_isType.eOrder:
                    if (_bizmode == BizMode.SALE) { sRtn = @"OrdS_"; }
                    else { sRtn = @"OrdB_"; }
                    break;

                case (int)ModFtpFile_isType.eNotice:
                    if (_bizmode == BizMode.SALE) { sRtn = @"NoticeS_"; }
                    else { sRtn = @"NoticeB_"; }
                    break;

                case (int)ModFtpFile_isType.eDailyNotice:
                    sRtn = @"DailyNotice_";
                    break;
            }

            return sRtn;
        }


        /// <summary>웹발주로고삭제</summary>
        public static void FileDelete_ChaLogo()
        {
            // Deletes the logo image (named with the 예약사이트_로고_확장자 extension) and its
            // DbUser_logo.txt companion from the logo folder. Like FileDelete, it connects only
            // when no client exists yet.
            DataRow nRow = null;
            if (m_UtilFtp == null
                && !isFtpConnection(nRow)) { return; }

            string sFilename = GVar.Db.DbUser + "_logo."+ GVar.ConfigDB.GetValue("예약사이트_로고_확장자", "png");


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
            // Uploads the logo as DbUser_logo plus _fileExt, together with a DbUser_logo.txt whose
            // content is the extension. Returns false only when the connection fails.
            if (!isFtpConnectionChaLogo()) { return false; }


            WaitDialog waitDlg = new WaitDialog(System.Windows.Application.Current.MainWindow, "로그이미지 업로드중");

            m_sFtpPath = m_sFtpRemot + m_sFtpHead_Logo;
            System.Uri req = new Uri(GetImageUri(_imgRoot));
            if (File.Exists(req.LocalPath))
            {
                string sFilename = GVar.Db.DbUser + "_logo." + _fileExt;
                string sFilename_Check = GVar.Db.DbUser + "_logo.txt";


                // Both files are first written beside the source under their target names and
                // uploaded with an empty remote name. The finally block deletes those local copies
                // whether or not the uploads succeed.
                string sDirectory = Path.GetDirectoryName(req.LocalPath);
                string sNewFilename = Path.Combine(sDirectory, sFilename);
                string sNewFilename_Check = Path.Combine(sDirectory, sFilename_Check);

                try
                {
                    File.Copy(req.LocalPath, sNewFilename, true);
                    m_UtilFtp.Upload(m_sFtpPath, sNewFilename, "", true);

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
        /// Connects like isFtpConnection but prepares only the logo folder and does not set
        /// m_sFtpPath; Upload_ChaLogo sets it afterwards.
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
    }
}
