/*
 * Keeps up to three images per customer (columns pic1 to pic3, keyed by code) in step between
 * local files, a local mirror folder and an FTP server laid out as remote root, then a head
 * folder, then one folder per customer code. Every public entry point first fills the shared
 * static credentials, builds a fresh FtpUtils and sets m_sFtpPath to the current customer folder;
 * the private helpers FileDelete, Download_Det and GetEachFileSize only read that folder, so a
 * connecting call must come first. Uploads first delete replaced files, then push changed slots
 * after a quota check. That check compares the file against the license maximum minus the usage
 * reported by an HTTP endpoint. Downloads and ImageSync copy server files into the mirror folder.
 */
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Fenvonix.BaseClasses
{
    public static class ModCustImage
    {
        /// <summary>
        /// Credentials and remote root shared by every member. They stay empty until FtpInitialize,
        /// ImageSync, IsImageFtpConnect or GetFileSize(true) fills them, and each later call simply
        /// overwrites them.
        /// </summary>
        private static string m_sFtpServerIP = string.Empty;
        private static string m_sFtpUserID = string.Empty;
        private static string m_sFtpPassword = string.Empty;
        private static string m_sFtpPort = string.Empty;
        /// <summary>
        /// Remote root, normally stored with a trailing "/". IsImageFtpConnect and ImageSync store
        /// "" when no remote is given, while FtpInitialize still appends "/".
        /// </summary>
        private static string m_sFtpRemot = string.Empty;
        /// <summary>
        /// Built once, at type initialization, from the license registration id plus a fixed
        /// suffix. It names the top folder on the server and is also the id sent to the usage
        /// endpoint in GetFileSize.
        /// </summary>
        private static string m_sFtpHead = GVar.License.RegisterID_Image + "_chapos_cust";

        /// <summary>
        /// Replaced by every connecting routine. Upload_ALL and the private helpers use whichever
        /// instance was assigned last, and it stays null until the first connection.
        /// </summary>
        private static FtpUtils m_UtilFtp;

        /// <summary>
        /// Usually the current customer folder, remote + head + "/" + code; for example, remote
        /// "img/", head "H" and code "42" give "img/H/42". isFileExists sets it to a full file path
        /// instead, so a later helper must reconnect before using it.
        /// </summary>
        private static string m_sFtpPath = string.Empty;
        /// <summary>
        /// Head folder path (remote + head), recomputed by each routine that makes sure the head
        /// folder exists.
        /// </summary>
        private static string m_sFtpPath_Head = string.Empty;

        /// <summary>
        /// Result of the last connection probe.
        /// </summary>
        private static bool m_bConnection = false;

        /// <summary>
        /// Root of the local mirror. Each customer gets a subfolder named by its code, holding
        /// files by their bare names.
        /// </summary>
        private static string m_sLocalFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\이미지파일(거래처)";

        /// <summary>
        /// Replaced by the static constructor before any member can read it. GetFileSize queries
        /// this endpoint for the space already used under the head folder.
        /// </summary>
        private static string m_sFtpCheck = @"https://image2.example/image/du.php";

        static ModCustImage()
        {
            m_sFtpCheck = @"https://" + GVar.IMAGE2_VELMETOR_URL + "/image/du.php";
        }

        /// <summary>
        /// Returns an HTTP-loaded bitmap for a stored image value and customer code, or null when
        /// either is empty or the file is not found on the FTP server.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage Image_Fresh_Url(string _sData, string _sCode)
        {
            string sUrl = string.Empty;
            string sHead = m_sFtpHead + "/";

            // An empty data or code value means there is no image, so no server lookup is made.
            if (_sData == "")
            {
                return null;
            }

            if (_sCode == "")
            {
                return null;
            }

            // Keeps only the text after the last '/'. For example, "x/y/photo.jpg" becomes
            // "photo.jpg". With no '/', LastIndexOf gives -1 and the whole string is kept.
            sUrl = _sData.Substring(_sData.LastIndexOf('/') + 1, _sData.Length - _sData.LastIndexOf('/') - 1);
            // Builds the path relative to the head folder, for example "42/photo.jpg", which is
            // used both for the FTP check and for the HTTP URL.
            sUrl = _sCode + "/" + sUrl;

            // isFileExists reloads credentials and leaves m_sFtpPath pointing at this file rather
            // than at a customer folder.
            if (isFileExists(sUrl) == false)
            {
                return null;
            }

            // The existence check goes over FTP, but the image itself loads over HTTP from
            // IMAGE_VELMETOR_URL under the same head/code/name path.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri("http://" + GVar.IMAGE_VELMETOR_URL + "/" + sHead + sUrl));
        }

        /// <summary>
        /// Connects for the row's code, creating the server folders if needed. It then deletes
        /// replaced files and uploads each changed slot. It returns false only when the connection
        /// probe fails: upload results are not checked, and quota refusals are only collected into
        /// a message.
        /// </summary>
        public static bool Upload(DataRow _nRow, bool _bMutilSaveYn, bool _bShowMsg = true)
        {
            if (isFtpConnection(_nRow) == false)
            {
                return false;
            }

            WaitDialog wd = null;
            // The wait dialog exists only when messages are wanted, and it is closed before any
            // message box is shown.
            if (_bShowMsg == true)
            {
                wd = new WaitDialog(Application.Current.MainWindow, "이미지 업로드 중...");
            }

            string sSizeOverMsg = string.Empty;

            // The pic*_change columns must hold integer text; an empty or DBNull value makes
            // int.Parse throw. All three deletion passes run before any upload, so old files are
            // gone first.
            if (int.Parse(_nRow["pic1_change"].ToString()) == 1)
            {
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

            // The upload pass for slot 1. The stored value is turned into a URI whose LocalPath
            // must be an existing local file; when it is missing, the slot is skipped without any
            // message.
            if (int.Parse(_nRow["pic1_change"].ToString()) == 1 && _nRow["pic1"].ToString() != "")
            {
                Uri thumbnailUri = new Uri(CustomersTable.GetImageUri(_nRow["pic1"].ToString()));
                if (File.Exists(thumbnailUri.LocalPath))
                {
                    // When the new name equals the backup name, fileDeleteYn skipped it. The old
                    // copy is therefore removed from the mirror and from the server here, before
                    // the new file with the same name is uploaded.
                    if (_nRow["pic1"].ToString() == _nRow["pic1_back"].ToString())
                    {
                        FileDelete(_nRow["pic1_back"].ToString(), _nRow["code"].ToString());
                    }

                    // A file over the remaining quota is not uploaded; its slot label is collected
                    // for the message shown at the end.
                    if (CheckUploadYn(thumbnailUri.LocalPath))
                    {
                        m_UtilFtp.Upload(m_sFtpPath, thumbnailUri.LocalPath.ToString(), "", true);
                    }
                    else
                    {
                        sSizeOverMsg += "[이미지1]";
                    }
                }
            }

            // Same steps as slot 1, for slot 2.
            if (int.Parse(_nRow["pic2_change"].ToString()) == 1 && _nRow["pic2"].ToString() != "")
            {
                Uri thumbnailUri = new Uri(CustomersTable.GetImageUri(_nRow["pic2"].ToString()));
                if (File.Exists(thumbnailUri.LocalPath))
                {
                    if (_nRow["pic2"].ToString() == _nRow["pic2_back"].ToString())
                    {
                        FileDelete(_nRow["pic2_back"].ToString(), _nRow["code"].ToString());
                    }

                    if (CheckUploadYn(thumbnailUri.LocalPath))
                    {
                        m_UtilFtp.Upload(m_sFtpPath, thumbnailUri.LocalPath.ToString(), "", true);
                    }
                    else
                    {
                        sSizeOverMsg += "[이미지2]";
                    }
                }
            }

            // Same steps as slot 1, for slot 3.
            if (int.Parse(_nRow["pic3_change"].ToString()) == 1 && _nRow["pic3"].ToString() != "")
            {
                Uri thumbnailUri = new Uri(CustomersTable.GetImageUri(_nRow["pic3"].ToString()));
                if (File.Exists(thumbnailUri.LocalPath))
                {
                    if (_nRow["pic3"].ToString() == _nRow["pic3_back"].ToString())
                    {
                        FileDelete(_nRow["pic3_back"].ToString(), _nRow["code"].ToString());
                    }

                    if (CheckUploadYn(thumbnailUri.LocalPath))
                    {
                        m_UtilFtp.Upload(m_sFtpPath, thumbnailUri.LocalPath.ToString(), "", true);
                    }
                    else
                    {
                        sSizeOverMsg += "[이미지3]";
                    }
                }
            }

            if (_bShowMsg == true && wd != null)
            {
                wd.Close();
                wd = null;
            }

            // In multi-save mode no message is shown, and the call reports success even if some
            // images were refused.
            if (_bMutilSaveYn == true)
            {
                return true;
            }

            if (sSizeOverMsg != "")
            {
                string sFreeSize;
                // Used space comes from the HTTP endpoint, through the same GetFileSizeTrans
                // conversion as CheckUploadYn. Free space is the license maximum minus used space.
                // For example, a maximum of 100 with 120 used gives -20, which is shown as "0".
                double dImageSize = GMod.GetFileSizeTrans(double.Parse(GetFileSize().ToString()), 0);
                double dFreeSize = double.Parse(GVar.License.MaxImageSize.ToString()) - dImageSize;
                if (dFreeSize <= 0)
                {
                    sFreeSize = "0";
                }
                else
                {
                    sFreeSize = GMod.GetFileSizeTrans(dFreeSize, 0).ToString();
                }
                MessageBox.Show("[웹이미지공유] 중 허용 용량을 초과 하였습니다." + "\n" + "\n" + "다음 이미지는 공유가 되지 않습니다." + "\n" + " -" + sSizeOverMsg + "\n" + string.Format("현 시점 허용된 용량은 {0} MB 입니다.", sFreeSize), "확인");
            }

            return true;
        }

        /// <summary>
        /// Only probes the server with freshly loaded credentials; it creates no folders and sets
        /// no customer folder. Upload_ALL uses the client made here without connecting itself, so
        /// this call has to come before it.
        /// </summary>
        public static bool isFtpConnection_ALL()
        {
            string strMsg = "서버에 접속되어 있지 않습니다!";

            FtpInitialize();

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            // The probe's message is filled in but not shown or returned; callers only see the
            // bool.
            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref strMsg);

            if (m_bConnection == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Batch upload for one row, using the client already set up by isFtpConnection_ALL. It
        /// creates the head and code folders itself and then repeats Upload's delete pass. It
        /// returns the first error text it meets, or "OK" when every changed slot is handled. Slots
        /// already sent stay on the server when a later slot fails.
        /// </summary>
        public static string Upload_ALL(DataRow _nRow)
        {
            // The head folder is checked, and created if missing, on every call, so one row per
            // call is enough.
            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            if (m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead) == false)
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }

            // Setting m_sFtpPath here points FileDelete and the uploads below at this customer's
            // folder.
            m_sFtpPath = m_sFtpRemot + m_sFtpHead + "/" + _nRow["code"].ToString();
            if (m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + "/" + _nRow["code"].ToString()) == false)
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            if (int.Parse(_nRow["pic1_change"].ToString()) == 1)
            {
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

            if (int.Parse(_nRow["pic1_change"].ToString()) == 1 && _nRow["pic1"].ToString() != "")
            {
                Uri thumbnailUri = new Uri(CustomersTable.GetImageUri(_nRow["pic1"].ToString()));
                if (File.Exists(thumbnailUri.LocalPath))
                {
                    if (_nRow["pic1"].ToString() == _nRow["pic1_back"].ToString())
                    {
                        FileDelete(_nRow["pic1_back"].ToString(), _nRow["code"].ToString());
                    }

                    if (CheckUploadYn(thumbnailUri.LocalPath))
                    {
                        // Passes false as the last argument and checks the result, unlike Upload.
                        // The first failed transfer ends the batch with a network error message.
                        if (m_UtilFtp.Upload(m_sFtpPath, thumbnailUri.LocalPath.ToString(), "", false) == false)
                        {
                            return "[이미지1] FTP 전송중 문제가 발생하였습니다." + "네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                    }
                    else
                    {
                        return "[이미지1] 저장가능한 용량을 초과합니다.";
                    }
                }
                else
                {
                    // The original local file is gone, so the copy kept in the mirror folder under
                    // this code is uploaded instead.
                    string sDataImageName = _nRow["pic1"].ToString();
                    string sDataImageNameCut = sDataImageName.Substring(sDataImageName.LastIndexOf('/') + 1, sDataImageName.Length - sDataImageName.LastIndexOf('/') - 1);

                    string sLocalFilePath = m_sLocalFilePath + "\\" + _nRow["code"].ToString() + "\\" + sDataImageNameCut;

                    if (File.Exists(sLocalFilePath) == true)
                    {
                        // For a same-name replace, only the server copy is removed. FileDelete
                        // cannot be used here because it would also delete this mirror file, which
                        // is the upload source.
                        if (_nRow["pic1"].ToString() == _nRow["pic1_back"].ToString())
                        {
                            if (m_UtilFtp.IsFTPFileExsit(m_sFtpPath + "/" + sDataImageNameCut))
                            {
                                m_UtilFtp.DeleteFTP(m_sFtpPath + "\\" + sDataImageNameCut);
                            }
                        }

                        if (CheckUploadYn(sLocalFilePath))
                        {
                            if (m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath, "", false) == false)
                            {
                                return "[이미지1] FTP 전송중 문제가 발생하였습니다." + "네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                        }
                        else
                        {
                            return "[이미지1] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        // When neither the original nor the mirror copy exists, the message
                        // reports the original file's path.
                        return thumbnailUri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                    }
                }
            }

            // Slot 2 follows the same steps as slot 1, with its own error labels.
            if (int.Parse(_nRow["pic2_change"].ToString()) == 1 && _nRow["pic2"].ToString() != "")
            {
                Uri thumbnailUri = new Uri(CustomersTable.GetImageUri(_nRow["pic2"].ToString()));
                if (File.Exists(thumbnailUri.LocalPath))
                {
                    if (_nRow["pic2"].ToString() == _nRow["pic2_back"].ToString())
                    {
                        FileDelete(_nRow["pic2_back"].ToString(), _nRow["code"].ToString());
                    }

                    if (CheckUploadYn(thumbnailUri.LocalPath))
                    {
                        if (m_UtilFtp.Upload(m_sFtpPath, thumbnailUri.LocalPath.ToString(), "", false) == false)
                        {
                            return "[이미지2] FTP 전송중 문제가 발생하였습니다." + "네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                    }
                    else
                    {
                        return "[이미지2] 저장가능한 용량을 초과합니다.";
                    }
                }
                else
                {
                    string sDataImageName = _nRow["pic2"].ToString();
                    string sDataImageNameCut = sDataImageName.Substring(sDataImageName.LastIndexOf('/') + 1, sDataImageName.Length - sDataImageName.LastIndexOf('/') - 1);

                    string sLocalFilePath = m_sLocalFilePath + "\\" + _nRow["code"].ToString() + "\\" + sDataImageNameCut;

                    if (File.Exists(sLocalFilePath) == true)
                    {
                        if (_nRow["pic2"].ToString() == _nRow["pic2_back"].ToString())
                        {
                            if (m_UtilFtp.IsFTPFileExsit(m_sFtpPath + "/" + sDataImageNameCut))
                            {
                                m_UtilFtp.DeleteFTP(m_sFtpPath + "\\" + sDataImageNameCut);
                            }
                        }

                        if (CheckUploadYn(sLocalFilePath))
                        {
                            if (m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath, "", false) == false)
                            {
                                return "[이미지2] FTP 전송중 문제가 발생하였습니다." + "네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                        }
                        else
                        {
                            return "[이미지2] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        return thumbnailUri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                    }
                }
            }

            // Slot 3 follows the same steps as slot 1, with its own error labels.
            if (int.Parse(_nRow["pic3_change"].ToString()) == 1 && _nRow["pic3"].ToString() != "")
            {
                Uri thumbnailUri = new Uri(CustomersTable.GetImageUri(_nRow["pic3"].ToString()));
                if (File.Exists(thumbnailUri.LocalPath))
                {
                    if (_nRow["pic3"].ToString() == _nRow["pic3_back"].ToString())
                    {
                        FileDelete(_nRow["pic3_back"].ToString(), _nRow["code"].ToString());
                    }

                    if (CheckUploadYn(thumbnailUri.LocalPath))
                    {
                        if (m_UtilFtp.Upload(m_sFtpPath, thumbnailUri.LocalPath.ToString(), "", false) == false)
                        {
                            return "[이미지3] FTP 전송중 문제가 발생하였습니다." + "네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                        }
                    }
                    else
                    {
                        return "[이미지3] 저장가능한 용량을 초과합니다.";
                    }
                }
                else
                {
                    string sDataImageName = _nRow["pic3"].ToString();
                    string sDataImageNameCut = sDataImageName.Substring(sDataImageName.LastIndexOf('/') + 1, sDataImageName.Length - sDataImageName.LastIndexOf('/') - 1);

                    string sLocalFilePath = m_sLocalFilePath + "\\" + _nRow["code"].ToString() + "\\" + sDataImageNameCut;

                    if (File.Exists(sLocalFilePath) == true)
                    {
                        if (_nRow["pic3"].ToString() == _nRow["pic3_back"].ToString())
                        {
                            if (m_UtilFtp.IsFTPFileExsit(m_sFtpPath + "/" + sDataImageNameCut))
                            {
                                m_UtilFtp.DeleteFTP(m_sFtpPath + "\\" + sDataImageNameCut);
                            }
                        }

                        if (CheckUploadYn(sLocalFilePath))
                        {
                            if (m_UtilFtp.Upload(m_sFtpPath, sLocalFilePath, "", false) == false)
                            {
                                return "[이미지3] FTP 전송중 문제가 발생하였습니다." + "네트워크 상황 또는 접속정보를 살펴 보시기 바랍니다.";
                            }
                        }
                        else
                        {
                            return "[이미지3] 저장가능한 용량을 초과합니다.";
                        }
                    }
                    else
                    {
                        return thumbnailUri.LocalPath + " 해당 경로에 파일이 존재하지 않습니다.";
                    }
                }
            }

            return "OK";
        }

        /// <summary>
        /// Maps a slot number to its current and backup column names. Callers only pass 1, 2 or 3;
        /// any other value would leave the names empty, and the row indexer would fail.
        /// </summary>
        private static void fileDeleteYn(int _iType, DataRow _nRow)
        {
            string strData = string.Empty;
            string strData2 = string.Empty;

            switch (_iType)
            {
                case 1:
                    strData = "pic1";
                    strData2 = "pic1_back";
                    break;
                case 2:
                    strData = "pic2";
                    strData2 = "pic2_back";
                    break;
                case 3:
                    strData = "pic3";
                    strData2 = "pic3_back";
                    break;
            }

            // Deletes the previous file only when a backup name exists and differs from the
            // current one. For example, pic1 "b.jpg" with pic1_back "a.jpg" deletes a.jpg locally
            // and on the server; equal names are handled by the upload code.
            if (_nRow[strData2].ToString() != "" && _nRow[strData].ToString() != _nRow[strData2].ToString())
            {
                FileDelete(_nRow[strData2].ToString(), _nRow["code"].ToString());
            }
        }

        /// <summary>
        /// Returns the server size of one file in the current customer folder, or 0 when it is
        /// absent. m_sFtpPath must already point at that customer's folder.
        /// </summary>
        private static double GetEachFileSize(string _data, string _code)
        {
            double dSize = 0;
            long lSize = 0;

            string sData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);

            string sFtpPath = m_sFtpPath + "\\" + sData;
            string sFtpPath2 = m_sFtpPath + "/" + sData;

            // Existence is checked on the '/' form of the path, and the size is read from the '\'
            // form.
            if (m_UtilFtp.IsFTPFileExsit(sFtpPath2))
            {
                lSize = m_UtilFtp.GetFileSize(sFtpPath);
                dSize = double.Parse(lSize.ToString());
            }

            return dSize;
        }

        /// <summary>
        /// Connects for the code, which also creates the server folders if they are missing. It
        /// then copies one file into the mirror folder. It returns false when the connection fails
        /// or the file is not on the server; the result of the download call itself is not checked.
        /// </summary>
        public static bool Download(string _data, string _code)
        {
            if (!isFtpConnection(_code))
            {
                return false;
            }

            string sData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);

            string sLocalFilePath = m_sLocalFilePath + "\\" + _code + "\\" + sData;

            string sFtpPath = m_sFtpPath + "\\" + sData;
            string sFtpPath2 = m_sFtpPath + "/" + sData;

            if (!m_UtilFtp.IsFTPFileExsit(sFtpPath2))
            {
                return false;
            }

            m_UtilFtp.Download(sLocalFilePath, sFtpPath);

            return true;
        }

        /// <summary>
        /// Connects once for the code and then fetches every non-null, non-empty entry. It returns
        /// true whenever the connection succeeds, even if some files were missing.
        /// </summary>
        public static bool Download(string[] _data, string _code)
        {
            if (!isFtpConnection(_code))
            {
                return false;
            }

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
        /// Helper shared by Download(string[]) and ImageSync. It relies on the caller having set
        /// m_sFtpPath to this code's folder, and returns true only when the file exists on the
        /// server and the download call has been made.
        /// </summary>
        private static bool Download_Det(string _data, string _code)
        {
            string sData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);

            string sLocalFilePath = m_sLocalFilePath + "\\" + _code + "\\" + sData;

            string sFtpPath = m_sFtpPath + "\\" + sData;
            string sFtpPath2 = m_sFtpPath + "/" + sData;

            if (!m_UtilFtp.IsFTPFileExsit(sFtpPath2))
            {
                return false;
            }

            m_UtilFtp.Download(sLocalFilePath, sFtpPath);

            return true;
        }

        /// <summary>
        /// 거래처 코드에 해당하는 모든 파일을 지운다.
        /// </summary>
        /// <param name="_code">코드</param>
        public static bool FileAllDelete(string _code)
        {
            // The connection step creates the remote customer folder if it is missing, and the
            // folder is then removed along with the local mirror subfolder.
            if (!isFtpConnection(_code))
            {
                return false;
            }

            //여기서 path는 로컬 path
            string sLocalFilePath = m_sLocalFilePath + "\\" + _code;

            if (Directory.Exists(sLocalFilePath) == true)
            {
                FileDir.DeleteDirectory(sLocalFilePath);
            }

            m_UtilFtp.RemoveDir(m_sFtpPath);

            return true;
        }

        /// <summary>
        /// Removes a file by its bare name from both the mirror folder and the current server
        /// folder. Either side is skipped when the file is not there, so deleting twice does
        /// nothing more.
        /// </summary>
        private static void FileDelete(string _data, string _code)
        {
            string sData = _data.Substring(_data.LastIndexOf('/') + 1, _data.Length - _data.LastIndexOf('/') - 1);

            string sLocalFilePath = m_sLocalFilePath + "\\" + _code + "\\" + sData;

            string sFtpPath = m_sFtpPath + "\\" + sData;
            string sFtpPath2 = m_sFtpPath + "/" + sData;

            if (File.Exists(sLocalFilePath))
            {
                FileInfo fi = new FileInfo(sLocalFilePath);
                fi.Delete();
            }

            if (m_UtilFtp.IsFTPFileExsit(sFtpPath2))
            {
                m_UtilFtp.DeleteFTP(sFtpPath);
            }
        }

        /// <summary>
        /// Shared connect step for a row: reload the credentials, build a new client and probe the
        /// root. On success it makes sure the head and code folders exist and sets m_sFtpPath to
        /// the code folder. A failed probe returns false and leaves m_sFtpPath unchanged.
        /// </summary>
        private static bool isFtpConnection(DataRow _nRow)
        {
            string strMsg = "서버에 접속되어 있지 않습니다!";

            FtpInitialize();

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref strMsg);

            if (m_bConnection == false)
            {
                return false;
            }

            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            if (m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead) == false)
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }

            m_sFtpPath = m_sFtpRemot + m_sFtpHead + "/" + _nRow["code"].ToString();
            if (m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + "/" + _nRow["code"].ToString()) == false)
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            return true;
        }

        /// <summary>
        /// Same steps as the DataRow overload, but the customer code is passed directly.
        /// </summary>
        private static bool isFtpConnection(string _sCode)
        {
            string strMsg = "서버에 접속되어 있지 않습니다!";

            FtpInitialize();

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref strMsg);

            if (m_bConnection == false)
            {
                return false;
            }

            m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
            if (m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead) == false)
            {
                m_UtilFtp.MakeDir(m_sFtpPath_Head);
            }

            m_sFtpPath = m_sFtpRemot + m_sFtpHead + "/" + _sCode;
            if (m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + "/" + _sCode) == false)
            {
                m_UtilFtp.MakeDir(m_sFtpPath);
            }

            return true;
        }

        /// <summary>
        /// Chooses the credential source from a config flag that defaults to "1". A value of 1
        /// takes the license server values; any other number takes user-configured values, whose
        /// password is stored AES-encrypted and decrypted here. A non-numeric flag makes int.Parse
        /// throw.
        /// </summary>
        private static void FtpInitialize()
        {
            if (int.Parse(GVar.ConfigDB.GetValue("MJ_FTP서버사용_거래처", "1")) == 1)
            {
                m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                m_sFtpUserID = GVar.License.ImageFtpUserID;
                m_sFtpPassword = GVar.License.ImageFtpPassword;
                m_sFtpPort = GVar.License.ImageFtpPort;
                m_sFtpRemot = GVar.License.ImageFtpRemot + "/";
            }
            else
            {
                m_sFtpServerIP = GVar.ConfigDB.GetValue("사용자FTP_주소_거래처", "");
                m_sFtpUserID = GVar.ConfigDB.GetValue("사용자FTP_ID_거래처", "");
                m_sFtpPassword = Crypto.DecryptAES128(GVar.ConfigDB.GetValue("사용자FTP_PWD_거래처", ""), GVar.CRYPT_KEY);
                m_sFtpPort = GVar.ConfigDB.GetValue("사용자FTP_포트_거래처", "");
                // An empty configured remote still becomes "/" here, unlike in IsImageFtpConnect
                // and ImageSync.
                m_sFtpRemot = GVar.ConfigDB.GetValue("사용자FTP_Remote_거래처", "") + "/";
            }
        }

        /// <summary>
        /// Checks a file relative to the head folder without probing the connection or creating
        /// folders. m_sFtpPath ends up holding a file path rather than a folder.
        /// </summary>
        private static bool isFileExists(string _sUrl)
        {
            bool bResult = false;

            FtpInitialize();

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);
            m_sFtpPath = m_sFtpRemot + m_sFtpHead + "/" + _sUrl;

            if (m_UtilFtp.IsFTPFileExsit(m_sFtpPath) == true)
            {
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Copies each non-empty slot's local file into this customer's mirror folder, so
        /// Upload_ALL can fall back to that copy later.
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
        }

        /// <summary>
        /// Does nothing when the source is missing or a file with the same bare name is already in
        /// the mirror. An existing mirror copy is therefore kept, not refreshed.
        /// </summary>
        private static void FileCopy(string _sUri, string _sCode)
        {
            Uri ImageObj = new Uri(CustomersTable.GetImageUri(_sUri));

            string sDataImageName = _sUri;
            string sDataImageNameCut = sDataImageName.Substring(sDataImageName.LastIndexOf('/') + 1, sDataImageName.Length - sDataImageName.LastIndexOf('/') - 1);

            string sImagePath = ImageObj.LocalPath.ToString();
            string sLocalFilePath = m_sLocalFilePath + "\\" + _sCode;

            if (!File.Exists(sImagePath))
            {
                return;
            }

            FileDir.CreateDirectoryIfNotExist(sLocalFilePath);

            if (File.Exists(sLocalFilePath + "\\" + sDataImageNameCut))
            {
                return;
            }

            File.Copy(sImagePath, sLocalFilePath + "\\" + sDataImageNameCut, true);
        }

        /// <summary>
        /// OnLoad reads the whole image during EndInit, so the source file is not held open
        /// afterwards, and Freeze lets the bitmap be used from other threads. Any failure while
        /// loading returns null instead of throwing.
        /// </summary>
        public static BitmapImage BitmapFromUri(Uri source)
        {
            try
            {
                BitmapImage result = new BitmapImage();
                result.BeginInit();
                result.UriSource = source;
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.EndInit();
                result.Freeze();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 거래처코드 이미지를 싱크 경로의 FTP로부터
        /// </summary>
        public static int ImageSync(bool _bMjFtpYn, string _sJuso = "", string _sId = "", string _sPwd = "", string _sPort = "", string _sRemote = "", bool _bPassive = true)
        {
            string sSql = string.Empty;
            string sCode = string.Empty;
            string strMsg = string.Empty;
            int iCnt = 0;

            DataTable dataCust = null;

            // Selects customers other than code 1 that have at least one non-empty image column,
            // in code order.
            sSql = "select code, pic1, pic2, pic3 from customers ";
            sSql += " where ";
            sSql += " code <> 1 ";
            sSql += " and (pic1 <> '' or pic2 <> '' or pic3 <> '') ";
            sSql += " order by code asc ";

            dataCust = GVar.Db.GetDataTable(sSql, true, false);
            if (dataCust == null)
            {
                return iCnt;
            }

            if (dataCust.Rows.Count > 0)
            {
                // Credentials come either from the license or from the parameters; the config flag
                // used by FtpInitialize is not read here. Like IsImageFtpConnect, it keeps an
                // empty remote as "".
                if (_bMjFtpYn)
                {
                    m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                    m_sFtpUserID = GVar.License.ImageFtpUserID;
                    m_sFtpPassword = GVar.License.ImageFtpPassword;
                    m_sFtpPort = GVar.License.ImageFtpPort;
                    m_sFtpRemot = GVar.License.ImageFtpRemot + "/";
                }
                else
                {
                    m_sFtpServerIP = _sJuso;
                    m_sFtpUserID = _sId;
                    m_sFtpPassword = _sPwd;
                    m_sFtpPort = _sPort;
                    if (_sRemote != "")
                    {
                        m_sFtpRemot = _sRemote + "/";
                    }
                    else
                    {
                        m_sFtpRemot = "";
                    }
                }

                m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

                m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref strMsg);

                // On a failed probe, the probe's message is shown and 0 is returned before any
                // progress dialog opens.
                if (m_bConnection == false)
                {
                    MessageBox.Show(strMsg, "확인");
                    return iCnt;
                }

                m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
                if (m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead) == false)
                {
                    m_UtilFtp.MakeDir(m_sFtpPath_Head);
                }

                ProgressDialog pd = new ProgressDialog();
                pd.Show(Application.Current.MainWindow, "웹 공유이미지 다운로드 중...", dataCust.Rows.Count);

                for (int i = 0; i < dataCust.Rows.Count; i++)
                {
                    DataRow nRow = dataCust.Rows[i];

                    sCode = nRow["code"].ToString();

                    // Each row points m_sFtpPath at its own code folder, creating it if missing,
                    // before Download_Det reads it.
                    m_sFtpPath = m_sFtpRemot + m_sFtpHead + "/" + sCode;
                    if (m_UtilFtp.CheckFtpDir(m_sFtpPath_Head, m_sFtpHead + "/" + sCode) == false)
                    {
                        m_UtilFtp.MakeDir(m_sFtpPath);
                    }

                    if (nRow["pic1"].ToString() != "")
                    {
                        if (Download_Det(nRow["pic1"].ToString(), sCode))
                        {
                            iCnt++;
                        }
                    }
                    if (nRow["pic2"].ToString() != "")
                    {
                        if (Download_Det(nRow["pic2"].ToString(), sCode))
                        {
                            iCnt++;
                        }
                    }
                    if (nRow["pic3"].ToString() != "")
                    {
                        if (Download_Det(nRow["pic3"].ToString(), sCode))
                        {
                            iCnt++;
                        }
                    }

                    // Progress advances once per customer, not once per file.
                    pd.Increase();
                }
                pd.Close();
            }

            return iCnt;
        }

        /// <summary>
        /// Tests the given connection values and returns the probe result, optionally showing the
        /// failure message. These values overwrite the shared credentials and stay in place until
        /// the next call reloads them.
        /// </summary>
        public static bool IsImageFtpConnect(bool _bMjFtpYn, string _sJuso = "", string _sId = "", string _sPwd = "", string _sPort = "", string _sRemote = "", bool _bPassive = true, bool _bMessageYn = true)
        {
            string strMsg = string.Empty;

            m_sFtpServerIP = _sJuso;
            m_sFtpUserID = _sId;
            m_sFtpPassword = _sPwd;
            m_sFtpPort = _sPort;
            if (_sRemote != "")
            {
                m_sFtpRemot = _sRemote + "/";
            }
            else
            {
                m_sFtpRemot = "";
            }

            m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

            m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref strMsg);

            if (m_bConnection == false)
            {
                if (_bMessageYn)
                {
                    MessageBox.Show(strMsg, "확인");
                }
            }

            return m_bConnection;
        }

        /// <summary>
        /// Returns the space used under the head folder as reported by the HTTP endpoint, or 0 when
        /// the reply is empty or anything throws. Only with bFtpInit does it first connect to the
        /// license server and create the head folder, returning 0 when that probe fails.
        /// </summary>
        public static long GetFileSize(bool bFtpInit = false)
        {
            string strMsg = "서버에 접속되어 있지 않습니다!";
            long lResult = 0;

            if (bFtpInit == true)
            {
                m_sFtpServerIP = GVar.License.ImageFtpServerIP;
                m_sFtpUserID = GVar.License.ImageFtpUserID;
                m_sFtpPassword = GVar.License.ImageFtpPassword;
                m_sFtpPort = GVar.License.ImageFtpPort;
                m_sFtpRemot = GVar.License.ImageFtpRemot + "/";

                m_UtilFtp = new FtpUtils(m_sFtpServerIP, m_sFtpUserID, m_sFtpPassword, m_sFtpPort);

                m_bConnection = m_UtilFtp.GetRequest_NoService(m_sFtpRemot, ref strMsg);

                if (m_bConnection == false)
                {
                    return 0;
                }

                m_sFtpPath_Head = m_sFtpRemot + m_sFtpHead;
                if (m_UtilFtp.CheckFtpDir(m_sFtpRemot, m_sFtpHead) == false)
                {
                    m_UtilFtp.MakeDir(m_sFtpPath_Head);
                }
            }

            string strReturnResult = string.Empty;

            try
            {
                strReturnResult = NetUtil.GetWebPostResult(m_sFtpCheck + "?id=" + m_sFtpHead, string.Empty, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, false, "");
                if (strReturnResult.ToString() != "")
                {
                    // A non-empty reply is converted with GMod.ConvertToLong; Upload and
                    // CheckUploadYn both pass this figure through GetFileSizeTrans.
                    lResult = GMod.ConvertToLong(strReturnResult);
                }
            }
            catch (Exception)
            {

            }

            return lResult;
        }

        /// <summary>
        /// Returns whether a local file fits in the remaining quota. When the config flag is 0 (a
        /// user-configured server), there is no limit and the answer is always true.
        /// </summary>
        private static bool CheckUploadYn(string _sPath)
        {
            bool bResult = true;
            double lImageSize = 0;
            double lLeftImageSize = 0;

            double dFilesize = 0;

            //ChapOSFTP를 사용하지 않는다면...
            if (int.Parse(GVar.ConfigDB.GetValue("MJ_FTP서버사용_거래처", "1")) == 0)
            {
                return true;
            }

            // The file size and the used total go through the same GetFileSizeTrans conversion, so
            // they are compared with MaxImageSize on one scale.
            dFilesize = GMod.GetFileSizeTrans(double.Parse(GMod.GetFileSize(_sPath).ToString()), 0);

            // Each check makes a fresh HTTP request, so uploading three images queries the
            // endpoint up to three times. When the request fails, used space counts as 0.
            lImageSize = GMod.GetFileSizeTrans(GetFileSize(), 0);

            lLeftImageSize = double.Parse(GVar.License.MaxImageSize.ToString()) - lImageSize;

            // For example, a maximum of 100, 95 used and a file of 6 leave 5 free; since 6 is
            // greater than 5, the upload is refused.
            if (dFilesize > lLeftImageSize)
            {
                return false;
            }

            return bResult;
        }
    }
}
