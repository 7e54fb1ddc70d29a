/*
 * Keeps each product's up to six photos (row columns pic1 to pic6) in step with an FTP image
 * store. Files live under a remote head folder named from the license image registration id, with
 * one subfolder per product code. The members share static state: credentials, one FtpUtils client
 * and m_sFtpPath, the current product folder. Callers set these through FtpInitialize and
 * isFtpConnection, or by direct assignment in ImageSync, IsImageFtpConnect and GetFileSize.
 * Uploads first delete replaced files, then check free space against the license maximum, then
 * transfer. A local cache folder holds per-code copies used as an upload fallback and as the
 * download target.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// Every field is static, so the whole process has one set. Each call leaves behind the
    /// connection and folder that the next call sees.
    /// </summary>
    public static class ModProdImage
	{
        
        /// <summary>
        /// Connection settings are written by FtpInitialize, ImageSync, IsImageFtpConnect and
        /// GetFileSize(true). FtpInitialize always leaves m_sFtpRemot ending in '/', so a head
        /// folder name can be appended directly.
        /// </summary>
        private static string m_sFtpServerIP = string.Empty;
        private static string m_sFtpUserID = string.Empty;
        private static string m_sFtpPassword = string.Empty;
        private static string m_sFtpPort = string.Empty;
        private static string m_sFtpRemot = string.Empty;
        /// <summary>
        /// This is both the head folder name and the id sent to the size page. It is computed when
        /// the type is first touched, so GVar.License must already be set by then or the type
        /// initializer throws.
        /// </summary>
        private static string m_sFtpHead = GVar.License.RegisterID_Image + "_chapos";

        /// <summary>
        /// The single shared FTP client, replaced by each connection routine. It talks to whichever
        /// server the latest of those calls configured.
        /// </summary>
        private static FtpUtils m_UtilFtp;
        /// <summary>
        /// Holds the current product folder, built as remote root + head + '/' + code. It is set by
        /// isFtpConnection, Upload_ALL and ImageSync, but isFileExists sets it to a full file path
        /// instead.
        /// </summary>
        private static string m_sFtpPath = string.Empty;
        private static string m_sFtpPath_Head = string.Empty;

        /// <summary>
        /// Result of the latest GetRequest_NoService login check.
        /// </summary>
        private static bool m_bConnection = false;
        /// <summary>
        /// Local cache root beside the executable. Each product code gets a subfolder that holds
        /// copies made by FileCopy and files fetched by Download and Download_Det.
        /// </summary>
        private static string m_sLocalFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\이미지파일";
        /// <summary>
        /// The static constructor overwrites this with the size page on the
        /// GVar.IMAGE2_VELMETOR_URL host before any member runs.
        /// </summary>
        private static string m_sFtpCheck = @"http://image2.example/image/du.php";


        /// <summary>
        /// Field initializers, including m_sFtpHead, run before this body, once per process.
        /// </summary>
        static ModProdImage()
        {
            // 이미지 용량 확인 주소를 설정
            m_sFtpCheck = @"http://" + GVar.IMAGE2_VELMETOR_URL + @"/image/du.php";
        }

        /// <summary>
        /// 현재 파일의 사이즈 검사
        /// </summary>
        /// <param name="_sPath"></param>
        /// <returns></returns>
        private static bool CheckUploadYn(string _sPath)
        {
            // bCheck is never reassigned, so reaching the final return means the file fits.
            bool bCheck = true;
            double dUpCheck = 0; // 올린요량 
            double dCurrentUsability = 0; // 현재용량

            // A stored value of 0 selects the user-configured server (see FtpInitialize). No quota
            // applies there, so every file is accepted. int.Parse throws if the stored text is not
            // an integer.
            if (int.Parse(GVar.ConfigDB.GetValue("MJ_FTP서버사용", "1")) == 0)
                return true;//사용자 서버이면 

            // The candidate file size and the used size below both go through
            // GMod.GetFileSizeTrans with the same second argument, so they are compared in the
            // same unit.
            double dbFileSize = GMod.GetFileSizeTrans(double.Parse(GMod.GetFileSize(_sPath).ToString()), 0);

            // GetFileSize() runs without reconnecting and only queries the size page over HTTP. An
            // empty reply or a failed request counts as 0 used.
            dUpCheck = GMod.GetFileSizeTrans(GetFileSize(), 0);
            dCurrentUsability = double.Parse((GVar.License.MaxImageSize).ToString()) - dUpCheck;   //사용가능한 용량   

            // Example: a maximum of 100 with 95 used leaves 5. A file converting to 6 is refused,
            // while one converting to exactly 5 passes, because the test is strictly greater.
            if (dbFileSize > dCurrentUsability)
            {
                return false;
            }

            return bCheck;
        }
	

		/// <summary>
		/// Returns a web image only when the file exists on the FTP store. The name after the last
		/// '/' in _sData is placed under _sCode in the head folder. Example: 'a/b/c.jpg' with code
		/// '7' is checked as head/7/c.jpg and then loaded from the GVar.IMAGE_VELMETOR_URL host.
		/// </summary>
		public static BitmapImage Image_Fresh_Url( string _sData, string _sCode)
		{
		    string sFileData = string.Empty;
            string sPathHead = m_sFtpHead + @"/";

            // An empty data string or code means no image, so null is returned before any FTP
            // work.
            if (_sData == "")
                return null;

            if (_sCode == "")
                return null;

	        // Keeps the text after the last '/'. With no '/', LastIndexOf gives -1 and the whole
	        // string is kept. Example: in 'a/b/c.jpg' the last '/' is at 3, so the start is 4 and
	        // the length is 9 - 3 - 1 = 5, giving 'c.jpg'.
	        sFileData = _sData.Substring(_sData.LastIndexOf('/') + 1, _sData.Length - _sData.LastIndexOf('/') - 1);

	        sFileData = _sCode +@"/" +  sFileData;

            // isFileExists builds a fresh client and leaves m_sFtpPath pointing at this file. A
            // missing remote file yields null instead of a URL that cannot load.
            if (!isFileExists(sFileData))
                return null;

            // The bitmap source is an HTTP URI, so WPF fetches the image from the web host, not
            // through the FTP client.
            return new BitmapImage(new Uri(@"http://" + GVar.IMAGE_VELMETOR_URL + @"/" + sPathHead + sFileData));
        }


        /// <summary>
        /// 변경된 제품사진을 ftp에 올리는 함수
        /// </summary>
        public static bool Upload(DataRow _nRow, bool _bMutilSaveYn, bool _bShowMsg = true) 
        { 
		    // Logs in and makes sure the head folder and the row's code folder exist, leaving
		    // m_sFtpPath on that folder. Without a connection nothing is deleted or sent.
		    if (!isFtpConnection(_nRow))
                return false;

            WaitDialog dlg = null;

            // The wait dialog exists only when _bShowMsg is true and is closed after all six slots
            // are processed.
            if (_bShowMsg)
                dlg = new WaitDialog(Application.Current.MainWindow, "이미지 업로드 중...");

            // sTempUpLoadFail collects one tag per image refused for space. bUpLoadOk turns false
            // on any failed transfer and never returns to true.
            string sTempUpLoadFail = string.Empty;
            bool bUpLoadOk = true;
            //기존파일이 있었으면 삭제 

            if (int.Parse(_nRow["pic1_change"].ToString()) == 1)
            {
                // Every slot whose pic*_change flag is 1 first has its previous file removed when
                // the stored name changed. All six removals run before any upload starts.
                // int.Parse throws if a flag column is empty.
                fileDeleteYn(1, _nRow);
                
            }

            if (int.Parse(_nRow["pic2_change"].ToString()) == 1)
            {
                fileDeleteYn(2, _nRow);
                
            }

            if (int.Parse(_nRow["pic3_change"].ToString()) == 1)
            {
                fileDeleteYn(3, _nRow);
                
            }

            if (int.Parse(_nRow["pic4_change"].ToString()) == 1)
            {
                fileDeleteYn(4, _nRow);
                
            }

            if (int.Parse(_nRow["pic5_change"].ToString()) == 1)
            {
                fileDeleteYn(5, _nRow);
                
            }

            if (int.Parse(_nRow["pic6_change"].ToString()) == 1)
            {
                fileDeleteYn(6, _nRow);
            }

            // The second pass uploads each changed slot. An empty name, or a file missing on disk,
            // is skipped without any note.
            if (int.Parse(_nRow["pic1_change"].ToString()) == 1)
            {
                if (_nRow["pic1"].ToString() != "")
                {
                    // ProductTable.GetImageUri turns the stored name into a URI whose LocalPath
                    // must name a file on this machine.
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic1"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        // When the new name equals the backup name, fileDeleteYn left it alone.
                        // The old copy with that name is therefore removed here, from the cache
                        // and the server, before the new file is sent.
                        if (_nRow["pic1"].ToString() == _nRow["pic1_back"].ToString())
                            FileDelete(_nRow["pic1_back"].ToString(), _nRow["code"].ToString());

                        // A refusal for space does not stop the loop. The slot is only tagged for
                        // the message shown later.
                        if (CheckUploadYn(uri.LocalPath))
                        {
                            // Upload failures make this method return false, and only quota
                            // refusals reach the message.
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", true))
                                bUpLoadOk = false;
                        }
                        else
                        {
                            // Tags accumulate in slot order. Example: slots 1 and 3 refused give
                            // "[이미지1][이미지3]".
                            sTempUpLoadFail = sTempUpLoadFail + "[이미지1]";
                        }
                    }
                }
            }
            

            // Slots 2 to 6 repeat the slot 1 steps with their own columns and tags.
            if (int.Parse(_nRow["pic2_change"].ToString()) == 1)
            {
                if (_nRow["pic2"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic2"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic2"].ToString() == _nRow["pic2_back"].ToString())
                            FileDelete(_nRow["pic2_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", true))
                                bUpLoadOk = false;
                        }
                        else
                        {
                            sTempUpLoadFail = sTempUpLoadFail + "[이미지2]";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic3_change"].ToString()) == 1)
            {
                if (_nRow["pic3"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic3"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic3"].ToString() == _nRow["pic3_back"].ToString())
                            FileDelete(_nRow["pic3_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath,  uri.LocalPath.ToString(),"", true))
                                bUpLoadOk = false;
                        }
                        else
                        {
                            sTempUpLoadFail = sTempUpLoadFail + "[이미지3]";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic4_change"].ToString()) == 1)
            {
                if (_nRow["pic4"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic4"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic4"].ToString() == _nRow["pic4_back"].ToString())
                            FileDelete(_nRow["pic4_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(),"", true))
                                bUpLoadOk = false;
                        }
                        else
                        {
                            sTempUpLoadFail = sTempUpLoadFail + "[이미지4]";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic5_change"].ToString()) == 1)
            {
                if (_nRow["pic5"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic5"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic5"].ToString() == _nRow["pic5_back"].ToString())
                            FileDelete(_nRow["pic5_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", true))
                                bUpLoadOk = false;
                        }
                        else
                        {
                            sTempUpLoadFail = sTempUpLoadFail + "[이미지5]";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic6_change"].ToString()) == 1)
            {
                if (_nRow["pic6"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic6"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic6"].ToString() == _nRow["pic6_back"].ToString())
                            FileDelete(_nRow["pic6_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", true))
                                bUpLoadOk = false;
                        }
                        else
                        {
                            sTempUpLoadFail = sTempUpLoadFail + "[이미지6]";
                        }
                    }
                }
            }



            // The dialog is closed before either return below and before the space message can
            // appear.
            if (_bShowMsg && dlg != null)
            {
                dlg.Close();
                dlg = null;
            }

            //다중 저장일때는 메세지 안띄움 
            if (_bMutilSaveYn==true)
                return bUpLoadOk;
            // Reached only for single saves. When _bMutilSaveYn is true the method returns first,
            // so batch saves never see this prompt.
            if (sTempUpLoadFail != "")
            {
                string sTempUpLoadComment = string.Empty;

                // Asks the size page again after this round of uploads. A remainder of zero or
                // less is shown as 0; otherwise the converted remainder is shown.
                double dCurrentCapacity = GMod.GetFileSizeTrans(double.Parse((GetFileSize()).ToString()), 0);
                double dRemainCapacity = double.Parse((GVar.License.MaxImageSize).ToString()) - dCurrentCapacity;//남아있는 용랑

                if (dRemainCapacity <= 0)
                    sTempUpLoadComment = "0";
                else
                    sTempUpLoadComment = GMod.GetFileSizeTrans(dRemainCapacity, 0).ToString();

                // Refused slots alone leave bUpLoadOk true, so the method can return true after
                // showing this message.
                MessageBox.Show("[웹이미지공유] 중 허용 용량을 초과 하였습니다.\n\n" +
                                "다음 이미지는 공유가 되지 않습니다.\n" + " -" + sTempUpLoadFail +
                                "\n" + $"현 시점 허용된 용량은 {sTempUpLoadComment} MB 입니다.", "확인");
            }
            return bUpLoadOk;
        }

        /// <summary>
        /// FTP 연결테스트
        /// </summary>
        /// <returns></returns>
        public static bool isFtpConnection_ALL()
        {
            // Reloads settings, creates a new client and logs in, but creates no folders.
            // Upload_ALL uses the m_UtilFtp built here without connecting itself, so this call
            // must come first. sErr is filled by the login call but not shown.
            string sErr = "서버에 접속되어 있지 않습니다!";

            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            //로그인체크
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sErr);
            // m_bConnection keeps this result for the shared state as well.
            if (!m_bConnection)
            {
                return false;
            }
            return true;

        }

        /// <summary>
		/// 제품사진을 ftp에 올리는 함수
		/// </summary>
		/// <param name="_nRow"></param>
		/// <returns></returns>
		public static string Upload_ALL(DataRow _nRow)
        {
            //헤드경로체크 (차포스)
            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            // Folder setup matches isFtpConnection without the login. For each row it ensures the
            // head and code folders exist and points m_sFtpPath at the code folder.
            if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }
            //경로체크 (사업자코드)
            m_sFtpPath = m_sFtpRemot + m_sFtpHead + @"/" + _nRow["code"].ToString();
            // The existence check passes the parent path and a name relative to the remote root,
            // head/code.
            if (!m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + @"/" + _nRow["code"].ToString()))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }




            //기존파일이 있었으면 삭제 

            if (int.Parse(_nRow["pic1_change"].ToString()) == 1)
            {
                // Same removal pass as Upload. Afterwards slots are handled in order, and the
                // first failure ends the method with a message naming that slot, leaving later
                // slots unsent.
                fileDeleteYn(1, _nRow);
                
            }

            if (int.Parse(_nRow["pic2_change"].ToString()) == 1)
            {
                fileDeleteYn(2, _nRow);
                
            }

            if (int.Parse(_nRow["pic3_change"].ToString()) == 1)
            {
                fileDeleteYn(3, _nRow);
                
            }

            if (int.Parse(_nRow["pic4_change"].ToString()) == 1)
            {
                fileDeleteYn(4, _nRow);
                
            }

            if (int.Parse(_nRow["pic5_change"].ToString()) == 1)
            {
                fileDeleteYn(5, _nRow);
                
            }

            if (int.Parse(_nRow["pic6_change"].ToString()) == 1)
            {
                fileDeleteYn(6, _nRow);
            }


            // Unlike Upload, every problem here returns at once, and a missing source file has a
            // cache fallback.
            if (int.Parse(_nRow["pic1_change"].ToString()) == 1)
            {
                if (_nRow["pic1"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic1"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic1"].ToString() == _nRow["pic1_back"].ToString())
                            FileDelete(_nRow["pic1_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            // A failed transfer returns immediately. Slots already sent stay on
                            // the server.
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", false))
                                return "[이미지1] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                        else
                        {
                            return "[이미지1] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        // When the original file is gone, the copy kept by FileCopy in the cache
                        // folder for this code is used instead.
                        string sCopyFilePath = _nRow["pic1"].ToString();
                        // Takes the name after the last '/', as in Image_Fresh_Url. Example:
                        // 'x/y/p.png' gives 'p.png', so the cache path becomes root\code\p.png.
                        string sFileName = sCopyFilePath.Substring(sCopyFilePath.LastIndexOf('/') + 1, sCopyFilePath.Length - sCopyFilePath.LastIndexOf("/") - 1);
                        string sLocalFilePath = m_sLocalFilePath + @"\" + _nRow["code"].ToString() + @"\" + sFileName;
                        if (System.IO.File.Exists(sLocalFilePath))
                        {
                            // If the name is unchanged and a remote copy exists, that server file
                            // is removed before the cached one is sent. The cache file stays,
                            // because it is the source.
                            if (_nRow["pic1"].ToString() == _nRow["pic1_back"].ToString() && m_UtilFtp.IsFTPFileExsit(m_sFtpPath + @"/" + sFileName))
                                m_UtilFtp.DeleteFTP(m_sFtpPath + @"\" + sFileName);

                            if (CheckUploadYn(sLocalFilePath))
                            {
                                if (!m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath.ToString(), "",false))
                                    return "[이미지1] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                            else
                            {
                                return "[이미지1] 저장가능한 용량을 초과합니다.";
                            }
                        }
                        else
                        {
                            // Neither the original nor the cached copy exists. The message names
                            // the original path only.
                            return uri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                        }
                    }
                }
            }


            // Slots 2 to 6 repeat the slot 1 steps and messages with their own columns.
            if (int.Parse(_nRow["pic2_change"].ToString()) == 1)
            {
                if (_nRow["pic2"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic2"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic2"].ToString() == _nRow["pic2_back"].ToString())
                            FileDelete(_nRow["pic2_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", false))
                                return "[이미지2] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                        else
                        {
                            return "[이미지2] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        string sCopyFilePath = _nRow["pic2"].ToString();
                        string sFileName = sCopyFilePath.Substring(sCopyFilePath.LastIndexOf('/') + 1, sCopyFilePath.Length - sCopyFilePath.LastIndexOf("/") - 1);
                        string sLocalFilePath = m_sLocalFilePath + @"\" + _nRow["code"].ToString() + @"\" + sFileName;
                        if (System.IO.File.Exists(sLocalFilePath))
                        {
                            if (_nRow["pic2"].ToString() == _nRow["pic2_back"].ToString() && m_UtilFtp.IsFTPFileExsit(m_sFtpPath + @"/" + sFileName))
                                m_UtilFtp.DeleteFTP(m_sFtpPath + @"\" + sFileName);

                            if (CheckUploadYn(sLocalFilePath))
                            {
                                if (!m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath.ToString(), "",false))
                                    return "[이미지2] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                            else
                            {
                                return "[이미지2] 저장가능한 용량을 초과합니다.";
                            }
                        }
                        else
                        {
                            return uri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic3_change"].ToString()) == 1)
            {
                if (_nRow["pic3"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic3"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic3"].ToString() == _nRow["pic3_back"].ToString())
                            FileDelete(_nRow["pic3_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", false))
                                return "[이미지3] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                        else
                        {
                            return "[이미지3] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        string sCopyFilePath = _nRow["pic3"].ToString();
                        string sFileName = sCopyFilePath.Substring(sCopyFilePath.LastIndexOf('/') + 1, sCopyFilePath.Length - sCopyFilePath.LastIndexOf("/") - 1);
                        string sLocalFilePath = m_sLocalFilePath + @"\" + _nRow["code"].ToString() + @"\" + sFileName;
                        if (System.IO.File.Exists(sLocalFilePath))
                        {
                            if (_nRow["pic3"].ToString() == _nRow["pic3_back"].ToString() && m_UtilFtp.IsFTPFileExsit(m_sFtpPath + @"/" + sFileName))
                                m_UtilFtp.DeleteFTP(m_sFtpPath + @"\" + sFileName);

                            if (CheckUploadYn(sLocalFilePath))
                            {
                                if (!m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath.ToString(), "", false))
                                    return "[이미지3] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                            else
                            {
                                return "[이미지3] 저장가능한 용량을 초과합니다.";
                            }
                        }
                        else
                        {
                            return uri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic4_change"].ToString()) == 1)
            {
                if (_nRow["pic4"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic4"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic4"].ToString() == _nRow["pic4_back"].ToString())
                            FileDelete(_nRow["pic4_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", false))
                                return "[이미지4] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                        else
                        {
                            return "[이미지4] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        string sCopyFilePath = _nRow["pic4"].ToString();
                        string sFileName = sCopyFilePath.Substring(sCopyFilePath.LastIndexOf('/') + 1, sCopyFilePath.Length - sCopyFilePath.LastIndexOf("/") - 1);
                        string sLocalFilePath = m_sLocalFilePath + @"\" + _nRow["code"].ToString() + @"\" + sFileName;
                        if (System.IO.File.Exists(sLocalFilePath))
                        {
                            if (_nRow["pic4"].ToString() == _nRow["pic4_back"].ToString() && m_UtilFtp.IsFTPFileExsit(m_sFtpPath + @"/" + sFileName))
                                m_UtilFtp.DeleteFTP(m_sFtpPath + @"\" + sFileName);

                            if (CheckUploadYn(sLocalFilePath))
                            {
                                if (!m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath.ToString(), "", false))
                                    return "[이미지4] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                            else
                            {
                                return "[이미지4] 저장가능한 용량을 초과합니다.";
                            }
                        }
                        else
                        {
                            return uri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic5_change"].ToString()) == 1)
            {
                if (_nRow["pic5"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic5"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic5"].ToString() == _nRow["pic5_back"].ToString())
                            FileDelete(_nRow["pic5_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", false))
                                return "[이미지5] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                        else
                        {
                            return "[이미지5] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        string sCopyFilePath = _nRow["pic5"].ToString();
                        string sFileName = sCopyFilePath.Substring(sCopyFilePath.LastIndexOf('/') + 1, sCopyFilePath.Length - sCopyFilePath.LastIndexOf("/") - 1);
                        string sLocalFilePath = m_sLocalFilePath + @"\" + _nRow["code"].ToString() + @"\" + sFileName;
                        if (System.IO.File.Exists(sLocalFilePath))
                        {
                            if (_nRow["pic5"].ToString() == _nRow["pic5_back"].ToString() && m_UtilFtp.IsFTPFileExsit(m_sFtpPath + @"/" + sFileName))
                                m_UtilFtp.DeleteFTP(m_sFtpPath + @"\" + sFileName);

                            if (CheckUploadYn(sLocalFilePath))
                            {
                                if (!m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath.ToString(), "", false))
                                    return "[이미지5] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                            else
                            {
                                return "[이미지5] 저장가능한 용량을 초과합니다.";
                            }
                        }
                        else
                        {
                            return uri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                        }
                    }
                }
            }


            if (int.Parse(_nRow["pic6_change"].ToString()) == 1)
            {
                if (_nRow["pic6"].ToString() != "")
                {
                    Uri uri = new Uri(ProductTable.GetImageUri(_nRow["pic6"].ToString()));
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        if (_nRow["pic6"].ToString() == _nRow["pic6_back"].ToString())
                            FileDelete(_nRow["pic6_back"].ToString(), _nRow["code"].ToString());

                        if (CheckUploadYn(uri.LocalPath))
                        {
                            if (!m_UtilFtp.Upload(m_sFtpPath, uri.LocalPath.ToString(), "", false))
                                return "[이미지6] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                        else
                        {
                            return "[이미지6] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        string sCopyFilePath = _nRow["pic6"].ToString();
                        string sFileName = sCopyFilePath.Substring(sCopyFilePath.LastIndexOf('/') + 1, sCopyFilePath.Length - sCopyFilePath.LastIndexOf("/") - 1);
                        string sLocalFilePath = m_sLocalFilePath + @"\" + _nRow["code"].ToString() + @"\" + sFileName;
                        if (System.IO.File.Exists(sLocalFilePath))
                        {
                            if (_nRow["pic6"].ToString() == _nRow["pic6_back"].ToString() && m_UtilFtp.IsFTPFileExsit(m_sFtpPath + @"/" + sFileName))
                                m_UtilFtp.DeleteFTP(m_sFtpPath + @"\" + sFileName);

                            if (CheckUploadYn(sLocalFilePath))
                            {
                                if (!m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath.ToString(), "", false))
                                    return "[이미지6] FTP 전송중 문제가 발생하였습니다.네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                            else
                            {
                                return "[이미지6] 저장가능한 용량을 초과합니다.";
                            }
                        }
                        else
                        {
                            return uri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                        }
                    }
                }
            }

            // Any other return value is the message for the first slot that failed.
            return "OK";
		}



        /// <summary>
        /// 상품사진을 FTP 에 올리기 전에
        /// 기존에 있던 사진을 삭제하는 부분
        /// </summary>
        /// <param name="_iType"></param>
        /// <param name="_nRow"></param>
        private static void fileDeleteYn(int _iType, DataRow _nRow)
        {
            //기존파일이 있었으면 삭제 
            string sFileName = string.Empty;
            string sBackName = string.Empty;

            // Maps slot numbers 1 to 6 onto their current and backup column names. Any other
            // number leaves both names empty, and the DataRow lookups below then throw
            // ArgumentException.
            switch (_iType)
            {
                case 1:
                    sFileName = "pic1";
                    sBackName = "pic1_back";
                    break;
                case 2:
                    sFileName = "pic2";
                    sBackName = "pic2_back";
                    break;
                case 3:
                    sFileName = "pic3";
                    sBackName = "pic3_back";
                    break;
                case 4:
                    sFileName = "pic4";
                    sBackName = "pic4_back";
                    break;
                case 5:
                    sFileName = "pic5";
                    sBackName = "pic5_back";
                    break;
                case 6:
                    sFileName = "pic6";
                    sBackName = "pic6_back";
                    break;
            }

            // Deletes only when a backup name exists and differs from the current one, that is,
            // when the photo was replaced or cleared. Example: pic2 'x/new.jpg' with pic2_back
            // 'x/old.jpg' removes old.jpg. Equal names are handled by the upload pass.
            if (_nRow[sBackName].ToString() != "" && _nRow[sFileName].ToString() != _nRow[sBackName].ToString())//이전 이미지 있으면 
            {
                FileDelete(_nRow[sBackName].ToString(), _nRow["code"].ToString());
                return;
            }
        }

        /// <summary>
        /// Returns the remote size of the file named after the last '/' in _data, inside the folder
        /// m_sFtpPath already points at. The result is 0 when the file is absent.
        /// </summary>
        private static double GetEachFileSize(string _data, string _code)
		{
			double dbSize = 0;
			long lLength=0;

			string sFileData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);
            
            string sFtpPath = m_sFtpPath + @"\" + sFileData;
            string sFileZipData = m_sFtpPath + @"/" +sFileData;

			if (m_UtilFtp.IsFTPFileExsit(sFileZipData))
            {
                lLength = m_UtilFtp.GetFileSize(sFtpPath);
                dbSize = double.Parse(lLength.ToString());

				return dbSize;
			}
			return dbSize;
		}

		/// <summary>
		/// Connects for _code, which also creates the remote code folder if it is missing. It then
		/// fetches one file into the cache folder for that code.
		/// </summary>
		public static bool Download(string _data, string _code)
		{
			if (!isFtpConnection(_code))
                return false;

            string sFileData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);
            
            string sFtpPath = m_sLocalFilePath + @"\" + _code + "\\" + sFileData;
            string sBoxPath = m_sFtpPath + @"\" + sFileData;
            string sFileZipData = m_sFtpPath + @"/" + sFileData;

            // Returns false when the remote file is absent. Otherwise it returns true once the
            // download has been requested.
            if (!m_UtilFtp.IsFTPFileExsit(sFileZipData))
                return false;

            m_UtilFtp.Download(sFtpPath, sBoxPath);

			return true;
		}

		/// <summary>
		/// One connection serves the whole array. Null and empty entries are skipped. The result is
		/// false only when the connection fails, even if some files were not on the server.
		/// </summary>
		public static bool Download(string[] _data, string _code)
		{
			if (!isFtpConnection(_code))
                return false;

			for (int i = 0; i < _data.Length; i++)
			{
				if (_data[i] != "" && _data[i] != null)
				{
					Download_Det(_data[i], _code);
				}
			}
			return true;
		}

		/// <summary>
		/// Shared worker for the array Download and ImageSync. It expects m_UtilFtp and m_sFtpPath
		/// to be set up for _code already. The local target is root\code\file.
		/// </summary>
		private static bool Download_Det(string _data, string _code)
		{
			string sFileData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);
            
            string sFtpPath = m_sLocalFilePath + @"\" + _code + "\\" + sFileData;
            string sBoxPath = m_sFtpPath + @"\" + sFileData;
            string sFileZipData = m_sFtpPath + @"/" + sFileData;

            if (!m_UtilFtp.IsFTPFileExsit(sFileZipData))
                return false;

            m_UtilFtp.Download(sFtpPath, sBoxPath);

			return true;
		}

		/// <summary>
		/// Removes the product's whole cache folder and its remote folder. isFtpConnection creates
		/// the remote folder first if it did not exist, so RemoveDir gets a folder that was at
		/// least asked into existence.
		/// </summary>
		public static bool FileAllDelete(string _code)
		{
			if (!isFtpConnection(_code))
                return false;
            
            string sFtpPath = m_sLocalFilePath + @"\" + _code;
            if (Directory.Exists(sFtpPath))
            {
                FileDir.DeleteDirectory(sFtpPath);
            }

            m_UtilFtp.RemoveDir(m_sFtpPath);


            return true;
		}

        /// <summary>
        /// Removes one file, named after the last '/' in _data, from the cache for _code and from
        /// the folder in m_sFtpPath. Each side is checked first, so a copy missing in either place
        /// is skipped. Its callers run after m_sFtpPath was set for the same code.
        /// </summary>
        private static void FileDelete(string _data, string _code)
        { 
			string sFileData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);
            
            string sFtpPath = m_sLocalFilePath + @"\" + _code + "\\" + sFileData;
            string sBoxPath = m_sFtpPath + @"\" + sFileData;
            string sFileZipData = m_sFtpPath + @"/" + sFileData;
             
            //로컬에 있는 파일 삭제
            if (File.Exists(sFtpPath))
            {
                // Deletes only the cached copy. The source file that ProductTable points at is not
                // touched.
                new FileInfo(sFtpPath).Delete();
            }
            //FTP에 있으면 삭제.....
            if (m_UtilFtp.IsFTPFileExsit(sFileZipData))
            {
                m_UtilFtp.DeleteFTP(sBoxPath);
            }
        }


        /// <summary>
        /// Reloads settings, creates a new client, logs in, then ensures the head folder and this
        /// row's code folder exist. On login failure it returns false and leaves m_sFtpPath as the
        /// previous call set it.
        /// </summary>
        private static bool isFtpConnection(DataRow _nRow)
        {
            string sErr = "서버에 접속되어 있지 않습니다!";

            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            //로그인체크
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sErr);
            if (!m_bConnection)
            {
                return false;
            }
            //헤드경로체크 (차포스)
            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }
            //경로체크 (사업자코드)
            m_sFtpPath = m_sFtpRemot + m_sFtpHead +@"/"+ _nRow["code"].ToString();
            // Example: remote root 'img/' and code '7' give m_sFtpPath_Head 'img/' + head and
            // m_sFtpPath 'img/' + head + '/7'.
            if (!m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + @"/" + _nRow["code"].ToString()))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }
            return true;

        }
        /// <summary>
        /// Same steps as the DataRow overload, with the code passed in directly.
        /// </summary>
        private static bool isFtpConnection(string _sCode)
        {
            string sErr = "서버에 접속되어 있지 않습니다!";
            FtpInitialize();
            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            //로그인체크
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sErr);
            if (!m_bConnection)
            {
                return false;
            }
            
            //헤드경로체크 (차포스)
            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead))
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }
            //경로체크 (사업자코드)
            m_sFtpPath = m_sFtpRemot + m_sFtpHead + @"/" + _sCode;
            if (!m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + @"/" + _sCode))
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }
            return true;

        }
        /// <summary>
        /// FTP 관련 변수 초기화
        /// </summary>
        static void FtpInitialize()
        {
            // Setting 1, also the default when the setting is missing, selects the license-issued
            // image server. Any other value selects the user-configured server.
            if (int.Parse(GVar.ConfigDB.GetValue("MJ_FTP서버사용", "1")) == 1)
            {
                m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                m_sFtpUserID = GVar.License.ImageFtpUserID;
                m_sFtpPassword = GVar.License.ImageFtpPassword;
                m_sFtpPort = GVar.License.ImageFtpPort;
                m_sFtpRemot = GVar.License.ImageFtpRemot + @"/";
            }
            else
            {
                m_sFtpServerIP = GVar.ConfigDB.GetValue("사용자FTP_주소", "");
                m_sFtpUserID = GVar.ConfigDB.GetValue("사용자FTP_ID", "");
                // The user password is stored encrypted and is decrypted with GVar.CRYPT_KEY. Both
                // branches append '/', so an empty configured remote root becomes '/'.
                m_sFtpPassword = Crypto.DecryptAES128(GVar.ConfigDB.GetValue("사용자FTP_PWD", ""), GVar.CRYPT_KEY);
                m_sFtpPort = GVar.ConfigDB.GetValue("사용자FTP_포트", "");
                m_sFtpRemot = GVar.ConfigDB.GetValue("사용자FTP_Remote", "") + @"/";
            }
        }

        /// <summary>
        /// Checks one remote file below the head folder with a fresh client and no login check.
        /// Here _sUrl is a 'code/file' path.
        /// </summary>
        private static bool isFileExists(string _sUrl)
        {
            bool bCheck = false;
            FtpInitialize();

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            // Leaves m_sFtpPath holding this file path. The entry points that need a folder set it
            // again before using it.
            m_sFtpPath = m_sFtpRemot + m_sFtpHead + @"/" + _sUrl;

            if (m_UtilFtp.IsFTPFileExsit(m_sFtpPath))
                bCheck = true;

            return bCheck;

        
        }



        /// <summary>
        /// Copies each non-empty photo of the row into the cache folder for its code. These copies
        /// are what Upload_ALL falls back to when an original file disappears.
        /// </summary>
        public static void SaveImageFile(DataRow _nRow)
        {
            string sCode = _nRow["code"].ToString();

            if (_nRow["pic1"].ToString() != "")
            {
                FileCopy(_nRow["pic1"].ToString(), sCode);
            }

            if (_nRow["pic2"].ToString() != "")
            {
                FileCopy(_nRow["pic2"].ToString(), sCode);
            }

            if (_nRow["pic3"].ToString() != "")
            {
                FileCopy(_nRow["pic3"].ToString(), sCode);
            }

            if (_nRow["pic4"].ToString() != "")
            {
                FileCopy(_nRow["pic4"].ToString(), sCode);
            }

            if (_nRow["pic5"].ToString() != "")
            {
                FileCopy(_nRow["pic5"].ToString(), sCode);
            }

            if (_nRow["pic6"].ToString() != "")
            {
                FileCopy(_nRow["pic6"].ToString(), sCode);
            }

        }

        private static void FileCopy(string _sUri, string _sCode)
        {
            // The source path comes from the same GetImageUri conversion that the upload methods
            // use.
            Uri uri = new Uri(ProductTable.GetImageUri(_sUri));

            string sFileName = _sUri.Substring(_sUri.LastIndexOf('/') + 1, _sUri.Length - _sUri.LastIndexOf("/") - 1);
            string sCopyFilePath = uri.LocalPath.ToString();
            string sFileLocalData = m_sLocalFilePath + "\\" + _sCode;

            // A missing source leaves the cache untouched, and no folder is created.
            if (!File.Exists(sCopyFilePath))
                return;

            //폴더가 없을시 생성
            FileDir.CreateDirectoryIfNotExist(sFileLocalData);

            // A file already cached under the same name is kept, so File.Copy runs only when no
            // copy of that name exists yet.
            if (File.Exists(sFileLocalData + @"\" + sFileName)==true)
                return;//이미 계열별로 지정된 경우에는 그대로 둔다

            File.Copy(sCopyFilePath, sFileLocalData + @"\" + sFileName, true);

        }

        public static BitmapImage BitmapFromUri(Uri source)
        {
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = source;
                // OnLoad reads the whole image during EndInit. The source is therefore not held
                // open afterwards, and any load error is raised inside this try.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // End the initialization.
                bitmap.EndInit();
                // Freezes the BitmapImage so that it can be used on another thread.
                // Freezable Objects, such as BitmapImage, have a ReadOnly state that 
                // prevents modification. Freeze makes an object immutable.
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                // Any failure, such as a missing or unreadable file, yields null instead of an
                // exception.
                return null;
            }

        }

        public static int ImageSync(bool _bMjFtpYn, string _sJuso = "", string _sId = "", string _sPwd = "", string _sPort = "", string _sRemote = "", bool _bPassive = true)
        {
            string sQuery;
            string sErr = string.Empty;

            int iCount = 0;
            DataTable dt = null;

            // Selects every product except code 1 that has at least one photo name, ordered by
            // code. Only the code and the six photo columns are read.
            sQuery = "select code, pic1, pic2, pic3, pic4, pic5, pic6 from product_m ";
            sQuery += " where ";
            sQuery += " code <> 1 ";
            sQuery += " and (pic1 <> '' or pic2 <> '' or pic3 <> '' or pic4 <> '' or pic5 <> '' or pic6 <> '') ";
            sQuery += " order by code asc ";

            // A null table, or a table with no rows, returns 0 without connecting.
            dt = GVar.Db.GetDataTable(sQuery,true,false);

            if (dt == null)
                return iCount;

            if (dt.Rows.Count > 0)
            {
                // _bMjFtpYn selects the license-issued server. Otherwise the passed values are
                // used as given.
                if(_bMjFtpYn)
                {
                    m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                    m_sFtpUserID = GVar.License.ImageFtpUserID;
                    m_sFtpPassword = GVar.License.ImageFtpPassword;
                    m_sFtpPort = GVar.License.ImageFtpPort;
                    m_sFtpRemot = GVar.License.ImageFtpRemot + @"/";
                }
                else
                {
                    m_sFtpServerIP = _sJuso;
                    m_sFtpUserID = _sId;
                    m_sFtpPassword = _sPwd;
                    m_sFtpPort = _sPort;
                    // Unlike FtpInitialize, an empty remote root stays empty here instead of
                    // becoming '/'.
                    if (_sRemote != "")
                        m_sFtpRemot = _sRemote + @"/";
                    else
                        m_sFtpRemot = "";
                }

                m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

                //로그인체크
                m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sErr);
                // On a login failure the client's error text is shown and 0 is returned.
                if (!m_bConnection)
                {
                    MessageBox.Show(sErr, "확인");
                    return iCount;

                }
                //헤드경로체크 (차포스)
                m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;

                if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead))
                {
                    m_UtilFtp.MakeDir(m_sFtpPath_Head);
                }

                // The progress dialog advances once per product row, not once per file.
                ProgressDialog dlg = new ProgressDialog();
                dlg.Show(Application.Current.MainWindow, "웹 공유이미지 다운로드 중...", dt.Rows.Count);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];

                    string sCode = row["code"].ToString();

                    //경로체크 (계열별)
                    m_sFtpPath = m_sFtpRemot + m_sFtpHead + @"/" + sCode;
                    // Points m_sFtpPath at this row's code folder, which Download_Det relies on. A
                    // missing folder is created, even for products with no files on the server.
                    if (!m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + @"/" + sCode))
                    {
                        m_UtilFtp.MakeDir(m_sFtpPath);
                    }


                    // A slot counts only when its remote file existed. Example: a row with pic1
                    // and pic3 set, where only pic3 is on the server, adds 1.
                    if (row["pic1"].ToString() != "")
                    {
                        if (Download_Det(row["pic1"].ToString(), sCode))
                            iCount = iCount + 1;
                    }

                    if (row["pic2"].ToString() != "")
                    {
                        if (Download_Det(row["pic2"].ToString(), sCode))
                            iCount = iCount + 1;
                    }

                    if (row["pic3"].ToString() != "")
                    {
                        if (Download_Det(row["pic3"].ToString(), sCode))
                            iCount = iCount + 1;
                    }

                    if (row["pic4"].ToString() != "")
                    {
                        if (Download_Det(row["pic4"].ToString(), sCode))
                            iCount = iCount + 1;
                    }
                    if (row["pic5"].ToString() != "")
                    {
                        if (Download_Det(row["pic5"].ToString(), sCode))
                            iCount = iCount + 1;
                    }

                    if (row["pic6"].ToString() != "")
                    {
                        if (Download_Det(row["pic6"].ToString(), sCode))
                            iCount = iCount + 1;
                    }
                    dlg.Increase();
                }

                // The returned count is the total of files fetched across all rows, and may be 0.
                dlg.Close();
            }

            return iCount;
            
        }

        /// <summary>
        /// 이미지 ftp에 접속하는 부분
        /// </summary>
        /// <returns></returns>
        public static bool IsImageFtpConnect(bool _bMjFtpYn, string _sJuso = "", string _sId = "", string _sPwd = "", string _sPort = "", string _sRemote = "", bool _bPassive = true, bool _bMessageYn = true)
        {
            string sErr = string.Empty;
            
            // The shared settings come from the arguments alone. The client built here stays in
            // place for later calls even when login fails.
            m_sFtpServerIP = _sJuso;
            m_sFtpUserID = _sId;
            m_sFtpPassword = _sPwd;
            m_sFtpPort = _sPort;
            if (_sRemote != "")
                m_sFtpRemot = _sRemote + @"/";
            else
                m_sFtpRemot = "";

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            //로그인체크
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sErr);
            // Login errors are shown only when _bMessageYn is true. The connection result is
            // returned either way.
            if (!m_bConnection)
            {
                if (_bMessageYn)
                {
                    MessageBox.Show(sErr, "확인");
                }
            }

            return m_bConnection;

        }

        public static long GetFileSize(bool bFtpInit=false)
        {
            string sErr = "서버에 접속되어 있지 않습니다!";

            long lLength=0;

            // With bFtpInit true, the shared connection is first reset to the license-issued
            // server and the head folder is ensured. If login fails, 0 is returned without
            // querying sizes.
            if (bFtpInit)
            {
                m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                m_sFtpUserID = GVar.License.ImageFtpUserID;
                m_sFtpPassword = GVar.License.ImageFtpPassword;
                m_sFtpPort = GVar.License.ImageFtpPort;
                m_sFtpRemot = GVar.License.ImageFtpRemot + @"/";
                m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

                //로그인체크
                m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref sErr);
                if (!m_bConnection)
                {
                    return 0;

                }
                //헤드경로체크 (차포스)
                m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
                if (!m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead))
                {
                    m_UtilFtp.MakeDir(m_sFtpPath_Head);
                }
            }
                      
            string sDiscMax = string.Empty;
            try
            {
                // The id parameter is the head folder name. A non-empty reply is converted by
                // GMod.ConvertToLong, while an empty reply or any exception leaves 0.
                sDiscMax = NetUtil.GetWebPostResult(m_sFtpCheck +"?id="+ m_sFtpHead, string.Empty, Encoding.UTF8, Encoding.UTF8);

                if (sDiscMax.ToString() != "")
                {
                    lLength = GMod.ConvertToLong(sDiscMax);//바이트로 바꾸어 그대로 반환
                }
            }
            catch (Exception)
            {
            }
            // This is the used-space figure that CheckUploadYn and Upload subtract from
            // GVar.License.MaxImageSize.
            return lLength;

        }

    }
}
