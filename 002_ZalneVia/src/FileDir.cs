using System;
using System.IO;
using System.Security.Cryptography;

using System.Security.Permissions;

using System.Windows;



namespace ZalneVia
{
    /// <summary>
    /// 파일 및 폴더 관련 함수모음 클래스
    /// </summary>
    public static class FileDir
    {
        /// <summary>
        /// 인자로 넘겨받은 폴더(디렉토리)가 없을 경우 생성
        /// </summary>
        /// <param name="dirPath"></param>
        public static bool CreateDirectoryIfNotExist(string dirPath)
        {
            // Returns true only when it created the folder. CreateDirectory also creates any
            // missing parent folders.
            if (!Directory.Exists(dirPath))
            {
                //폴더 생성
                Directory.CreateDirectory(dirPath);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 파일 사이즈 (int Byte)
        /// </summary>
        /// <param name="filePath">파일 경로</param>
        /// <returns>Byte 형식의 파일 사이즈</returns>
        public static long GetFileSize(string filePath)
        {
            // -1 marks both a missing file and a read error, and the value alone does not tell
            // them apart. Read errors also show a message box.
            if (!File.Exists(filePath))
            {
                return -1;
            }

            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                return fi.Length;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + filePath, "GetFileSize Error");
                return -1;
            }
        }

        /// <summary>
        /// 바이트(long) Byte 형식의 숫자를 인간이 받아들이기 쉬운 형식으로 문자열화
        /// </summary>
        /// <param name="nbytes">Byte 형태의 파일 사이즈</param>
        /// <returns>파일 사이즈를 읽기 쉬운 크기변환 문자열로 반환</returns>
        public static string GetFileSizeHuman(long nbytes)
        {
            string result = "0 Bytes";
            // 1024 * 1024 * 1024 = 1073741824 still fits in an int, and the divisors equal 1024³
            // and 1024². KB uses integer division, so 1536 bytes gives "1 KB". MB and GB keep up
            // to two decimals: 1572864 bytes gives "1.5 MB".
            if (nbytes >= (1024 * 1024 * 1024))
                result = String.Format("{0:##.##}", nbytes / 1.073741824E+09) + " GB";
            else if (nbytes >= (1024 * 1024))
                result = String.Format("{0:##.##}", nbytes / 1.048576E+06) + " MB";
            else if (nbytes >= 1024)
                result = String.Format("{0:##.##}", nbytes / 1024) + " KB";
            else
                result = nbytes.ToString() + " Bytes";

            return result;
        }

        /// <summary>
        /// 파일 버젼 구하기
        /// </summary>
        /// <param name="sFilePath">파일경로</param>
        /// <returns>파일버젼</returns>
        public static string GetFileVersion(string sFilePath)
        {
            string result = "";
            try
            {
                // FileVersion is null when the file has no version resource. Errors show a message
                // box and return "".
                result = System.Diagnostics.FileVersionInfo.GetVersionInfo(sFilePath).FileVersion;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                return "";
            }
            return result;
        }

        /// <summary>
        /// 재귀적으로 폴더, 파일을 지운다.
        /// </summary>
        /// <param name="target_dir">폴더경로</param>
        public static void DeleteDirectory(string target_dir)
        {
            // 폴더안에 있는 파일을 이름을 불러온다 디렉토리 기준
            string[] files = Directory.GetFiles(target_dir);
            // 폴더안에 있는 서브 폴더의 이름을 불러온다.
            string[] dirs = Directory.GetDirectories(target_dir);

            // 모든 파일의 속성을 FileAttributes.Normal 로 바꿔 읽기 전용을 해제 한다.
            // 그래야 강제로 다 지울 수 있음
            // file 폴더 안에 파일이 다 지움
            foreach (string file in files)
            {
                // Exceptions are not caught, so a locked file stops the deletion partway and
                // leaves the remaining entries in place.
                System.IO.File.SetAttributes(file, FileAttributes.Normal);
                System.IO.File.Delete(file);
            }

            // dir 폴더 안에 폴더 이름을 갖고 오고 재귀(Recursion) 함수를 사용하여 그 폴더 안에 파일을 다 지움
            foreach (string dir in dirs)
            {
                // Subfolders are emptied first because the final non-recursive Directory.Delete
                // throws on a folder that is not empty.
                DeleteDirectory(dir);
            }

            //결국 마지막에는 target_dir 폴더만 남아 있으니 그 폴더 까지 지우며 함수는 끝난다. 결국 지정한 폴더는 남지 않게 된다. 

            Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// 지정된 경로에서 파일을 읽어온다.(반환값 Byte[])
        /// </summary>
        /// <param name="_filePath">파일을 포함하는 경로</param>
        /// <param name="_errMessage">오류메세지-오류가 없는 경우 string.Empty </param>
        /// <param name="_maxFileSize">허용되는 전체 파일사이즈.(기본값 0 : 무시)</param>
        /// <returns>전체 파일의 byte[] 값을 반환</returns>
        public static byte[] ReadFileAllBytes(string _filePath, out string _errMessage, long _maxFileSize=0)
        {
            _errMessage = string.Empty;

            if (!File.Exists(_filePath))
            {
                _errMessage = string.Format(ZalneVia.Properties.Resources.Str015, _filePath);
                return null;
            }
            else
            {
                // A limit of 0 disables the size check. A negative limit makes every file count as
                // too large.
                if (_maxFileSize != 0)
                {
                    FileInfo _finfo = new FileInfo(_filePath);
                    if( (_finfo.Length > _maxFileSize) || (_finfo.Length < 0) ){
                        _errMessage = string.Format(ZalneVia.Properties.Resources.Str016, GetFileSizeHuman(_maxFileSize), _filePath);
                        return null;
                    }
                }                
                // Exceptions from reading, such as a locked or inaccessible file, are not caught.
                // They reach the caller instead of being reported through _errMessage.
                return System.IO.File.ReadAllBytes(_filePath);
            }
        }
    }
}
