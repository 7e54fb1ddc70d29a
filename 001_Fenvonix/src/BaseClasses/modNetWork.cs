/*
 * Maps a network share to a local drive through the Windows mpr.dll API and chooses which
 * dbMain.mdb database file the program opens. GetServerDBPath uses the DBS folder on the
 * configured network drive when both network settings are filled in and the file exists there.
 * Otherwise it uses the DBS folder under the program's base directory, and it records which one
 * was chosen in GVar.ClientDBYn.
 */
using Fenvonix.Properties;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace Fenvonix.BaseClasses
{
    public class modNetWork
    {


        /// <summary>
        /// Win32 WNetUseConnection returns 0 (NO_ERROR) on success or a system error code, and
        /// ConnectNetworkDrive passes that value straight back.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Auto)]
        public static extern int WNetUseConnection(IntPtr ownerWindowHandle,
                                            [MarshalAs(UnmanagedType.Struct)] ref NetworkResource networkResource,
                                            string password, string userID,
                                            uint flag, StringBuilder accessNameStringBuilder,
                                            ref int bufferSize, out uint result);

        #region ▶ 네트웍 구조체/함수 정의
        public static int ConnectNetworkDrive(string networkDrive, string shareFolder, string userID, string password)
        {
            NetworkResource networkResource = new NetworkResource();

            // Same value as Win32 RESOURCETYPE_DISK, so the share is connected as a disk rather
            // than a printer.
            const uint TYPE_DISK = 0x00000001;

            networkResource.Type = TYPE_DISK;
            networkResource.LocalName = networkDrive;
            networkResource.RemoteName = shareFolder;
            networkResource.Provider = null;

            // No CONNECT_* options are set, so the mapping is not stored in the user profile for
            // later logons.
            uint flag = 0;

            // The 64-character buffer receives the access name; neither it nor result is read
            // afterwards.
            int bufferSize = 64;
            StringBuilder stringBuilder = new StringBuilder(bufferSize);
            uint result = 0;

            return WNetUseConnection(IntPtr.Zero, ref networkResource, password, userID, flag, stringBuilder, ref bufferSize, out result);
        }
        #endregion

        public static string GetServerDBPath(out bool _bClientDBYn)
        {
            string strResult = string.Empty;
            string strNetworkPath = string.Empty;
            string strNetworkDrive = string.Empty;
            string strClientDBPath = string.Empty;
            string strClientFilePath = string.Empty;

            _bClientDBYn = false;

            //읽어온 공유 DB 경로 (IP 접근)
            strNetworkPath = Settings.Default.DB_NetworkPath;

            //사용할 네트워크 드라이브 경로
            strNetworkDrive = Settings.Default.DB_NetworkDrive;

            // strNetworkPath is only tested for emptiness; the file itself is looked up through
            // the drive, and the literal below puts two backslashes before DBS, so drive "Z:"
            // gives Z:\\DBS\dbMain.mdb.
            if (strNetworkPath != "" && strNetworkDrive != "")
            {
                //연결할 DB 경로
                strClientDBPath = strNetworkDrive + "\\\\DBS\\dbMain.mdb";

                // A missing file on the drive falls back to the local copy, and _bClientDBYn stays
                // false.
                if (!System.IO.File.Exists(strClientDBPath))
                {
                    strClientDBPath = System.AppDomain.CurrentDomain.BaseDirectory + "DBS\\dbMain.mdb";
                }
                else
                {
                    _bClientDBYn = true;
                }

            }
            else
            {
                strClientDBPath = System.AppDomain.CurrentDomain.BaseDirectory + "DBS\\dbMain.mdb";
            }


            // The choice is also published globally so other code can tell which database is in
            // use.
            GVar.ClientDBYn = _bClientDBYn;

            return strClientDBPath;
        }
    }
}
