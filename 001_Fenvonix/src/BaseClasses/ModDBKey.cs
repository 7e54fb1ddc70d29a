/*
 * Checks whether this program may run, in two ways: an online certificate looked up in a MySQL
 * table, and a USB lock device. CheckOnlineCert opens a connection with the static credentials set
 * up by the static constructor. It reads a global on/off switch and may ask the user for an ID. It
 * then finds the user's row for the app, issues a key if none exists yet, and compares the server
 * key with the key the caller holds. CheckUsbLockYn is independent and only talks to the lock
 * device through ModUsbKeyLock.
 */
namespace Fenvonix.BaseClasses
{
    using System;
    using System.Data;
    using System.Windows;
    using ZalneVia;
    using ZalneVia.DB;
    using System.Text;

    public static class ModDBKey
    {
        /// <summary>
        /// Used only as the suffix of the local config entry name, so the last applied key is read
        /// from "certkey_20".
        /// </summary>
        public const int CNT_DBCERT = 20;

        /// <summary>
        /// Connection settings shared by every CheckOnlineCert call; the name, user and password
        /// are passed through DecryptAES128 with GVar.CRYPT_KEY before use.
        /// </summary>
        static string DB_HOST;
        static string DB_USER;
        static string DB_PWD;
        static string DB_NAME;


        /// <summary>
        /// Fills in default connection values, then lets a server entry named "DB인증" replace the
        /// host, but only when that entry exists and has a non-empty host.
        /// </summary>
        static ModDBKey()
        {
            DB_HOST = "203.0.113.10";
            DB_USER = "<ENCRYPTED_DB_USER>";
            DB_PWD = "<ENCRYPTED_DB_PASSWORD>";
            DB_NAME = "<ENCRYPTED_DB_NAME>";

            Modules.ServerInfo oSvr = GVar.ServerData.GetServerByName("DB인증");
            if (oSvr != null && !string.IsNullOrEmpty(oSvr.host))
            {
                DB_HOST = oSvr.host;
            }
        }

        /// <summary>
        /// Returns one of the codes listed below. _sInsuerid returns the ID actually used, which
        /// may come from the dialog. _iInCertKey returns the server key when one is issued or
        /// matched through the config, and otherwise keeps the caller's value. Every exit path
        /// closes the connection first.
        /// </summary>
        public static int CheckOnlineCert(int _iAppId, string _sUserId, int _iOutNewKey, out string _sInsuerid, out int _iInCertKey)
        {
            /* -1 : 인증키 다름 */
            /*  1 : 정상 */
            /*  0 : 인증사용 중지 */
            /*  2 : 인증 ID 입력 취소 */
            /*  3 : 오류 */
            /*  4 : 인증 ID 없음 */


            _sInsuerid = _sUserId;
            _iInCertKey = _iOutNewKey;
            // Stays 3 unless a later branch changes it, so a failed open, failed query, disabled
            // service or missing setup row all report 3.
            int iRet = 3;       /* Error */
            string sQry = string.Empty;
            DataTable oCert = null;

            int icertkey = 0;
            bool binscert = false;

            Database oCertDb = new DbMySQL();
            if (!oCertDb.OpenDB(DB_HOST, Crypto.DecryptAES128(DB_NAME, GVar.CRYPT_KEY), Crypto.DecryptAES128(DB_USER, GVar.CRYPT_KEY), Crypto.DecryptAES128(DB_PWD, GVar.CRYPT_KEY), true, ";allow user variables=true;"))
            {
                oCertDb.CloseDB(true);
                return iRet;
            }

            sQry = "SELECT act FROM dbcertsetup";
            oCert = oCertDb.GetDataTable(sQry);
            if (oCert == null)
            {
                oCertDb.CloseDB(true);
                return iRet;
            }
            if (oCert.Rows.Count > 0)
            {
                // Only the first row's act is read; 0 means the service is switched off.
                if (int.Parse(oCert.Rows[0]["act"].ToString()) == 0)
                {
                    oCertDb.CloseDB(true);
                    return iRet;        // 인증 서비스 비활성
                }
            }
            else
            {
                oCertDb.CloseDB(true);
                return iRet;        // 인증 서비스 설정 안됨
            }

            // An empty ID opens the registration dialog. If the dialog is cancelled or returns an
            // empty ID, the method returns 2.
            if (_sUserId == "")
            {
                RegOnlineIDWindow oWin = new RegOnlineIDWindow();
                oWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? bResult = oWin.ShowDialog();
                if (bResult == true)
                {
                    _sUserId = oWin.m_sLogId;
                    _sInsuerid = oWin.m_sLogId;
                }

                if (_sUserId == "")
                {
                    iRet = 2;   /* ID 입력 취소 */
                    oCertDb.CloseDB(true);
                    return iRet;
                }
            }

            sQry = "SELECT * FROM dbcertlist WHERE uid = '" + oCertDb.AddSlashes(_sUserId) + "' and  appid = " + _iAppId.ToString();

            oCert = null;
            oCert = oCertDb.GetDataTable(sQry);

            if (oCert.Rows.Count > 0)
            {
                DataRow dr = oCert.Rows[0];
                string sRecertdate = dr["recertdate"].ToString();
                binscert = true;

                // A stat of 1 gives 0 and a stat of 2 gives 1, and both return at once. A stat of
                // 0, or any other value, goes on to the key comparison below.
                switch (int.Parse(dr["stat"].ToString()))
                {
                    case 0:
                        icertkey = int.Parse(dr["ikey"].ToString());
                        // A stored key of 0 means no key has been issued, so a new one is
                        // generated, saved to the row, and logged in dbcert_history together with
                        // the caller's key and this PC's MAC, external IP and name.
                        if (icertkey == 0)
                        {
                            icertkey = NewCertKey();
                            sQry = "";
                            sQry += "UPDATE dbcertlist";
                            sQry += " SET ikey = " + icertkey.ToString();
                            sQry += " WHERE uid = '" + oCertDb.AddSlashes(_sUserId) + "'";
                            sQry += " AND appid = " + _iAppId.ToString();
                            if (oCertDb.ExecuteNonQuery(sQry) > 0)
                            {
                                string C_ICP_COMP_NM = GVar.MyPC.MyComputerName;
                                string C_ICP_IP = GVar.MyPC.ExternalIPAddress;
                                string C_ICP_MAC_ADDRESS = GVar.MyPC.MacAddress;
                                sQry = "INSERT INTO dbcert_history";
                                sQry += " (uid, appid, ikey, pc_ikey, cert_pc_mac, cert_pc_ip, cert_pc_name) VALUES (";
                                sQry += "'" + oCertDb.AddSlashes(_sUserId) + "'";
                                sQry += ", " + _iAppId.ToString();
                                sQry += ", " + icertkey.ToString();
                                sQry += ", " + _iOutNewKey.ToString();
                                sQry += ",'" + oCertDb.AddSlashes(C_ICP_MAC_ADDRESS) + "'";
                                sQry += ",'" + oCertDb.AddSlashes(C_ICP_IP) + "'";
                                sQry += ",'" + oCertDb.AddSlashes(C_ICP_COMP_NM) + "'";
                                sQry += ")";
                                oCertDb.ExecuteNonQuery(sQry);

                                // Setting the local copy to the new key makes the comparison below
                                // succeed, so a freshly issued key ends in UpdateVer and a return
                                // of 1.
                                _iOutNewKey = icertkey;
                                _iInCertKey = icertkey;
                            }
                            else
                            {
                                MessageBox.Show("온라인 인증도중 오류발생! 인증키를 저장할 수 없습니다.", "확인");
                                oCertDb.CloseDB(true);
                                return iRet;
                            }
                        }
                        break;
                    case 1:
                        iRet = 0;
                        break;
                    case 2:
                        iRet = 1;	// 관리자가 바로 인증해줬을때..
                        break;
                    default:
                        break;
                }

                if (iRet == 0 || iRet == 1)
                {
                    oCertDb.CloseDB(true);
                    return iRet;
                }
            }
            else
            {
                oCertDb.CloseDB(true);
                return 4;
            }


            // 인증키가 틀리면????
            if (icertkey != _iOutNewKey)
            {
                string sLastkey = string.Empty;
                sLastkey = GVar.ConfigDB.GetValue("certkey_" + CNT_DBCERT.ToString(), "");    // 마지막 적용된 키가 같으면 그냥....
                if (sLastkey == "") sLastkey = "0";

                if (icertkey == int.Parse(sLastkey))
                {
                    _iOutNewKey = icertkey;
                    _iInCertKey = icertkey;
                    iRet = 1;
                    oCertDb.CloseDB(true);
                    return iRet;
                }
                iRet = -1;
                oCertDb.CloseDB(true);
                return -1;
            }

            // PC 인증
            if (binscert) UpdateVer(_iAppId, _sUserId, oCertDb);
            iRet = 1;
            oCertDb.CloseDB(true);
            return iRet;
        }



        #region LOCAL..

        /// <summary>
        /// Turns four random bytes into a uint, scales it to the range [0, 1) by dividing by 2^32,
        /// and floors 9999 times that value, giving 0 to 9998. For example, a value near 0.5 gives
        /// 4999.
        /// </summary>
        static private int NewCertKey()
        {
            byte[] buf = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(buf);
            }
            double dRand = BitConverter.ToUInt32(buf, 0) / ((double)uint.MaxValue + 1);
            return int.Parse(Math.Floor(9999 * dRand).ToString());
        }

        /// <summary>
        /// Writes GVar.AppVer and GVar.DbVer to the dbcertlist row matching the user and app. It
        /// uses the connection the caller opened and leaves it open.
        /// </summary>
        static private void UpdateVer(int _iAppId, string _sUserId, Database _CertDb)
        {
            string sQry = string.Empty;
            sQry = "";
            sQry += "update dbcertlist set";
            sQry += " pver = '" + GVar.AppVer + "'";
            sQry += " , dbver = '" + GVar.DbVer + "'";
            sQry += " where";
            sQry += " uid = '" + _CertDb.AddSlashes(_sUserId) + "'";
            sQry += " and appid = " + _iAppId.ToString();
            _CertDb.ExecuteNonQuery(sQry);
        }

        #endregion

        #region USB 관련..
        /// <summary>
        /// USB 차키 사용여부에 따라...
        /// </summary>
        /// <param name="_iAppId"></param>
        /// <returns></returns>
        public static bool CheckUsbLockYn(int _iAppId)
        {
            bool isUsbKey = false;
            try
            {
                // The app id is padded to two digits, so app 5 gives "05" followed by the fixed
                // suffix. This string is sent to the device as its password.
                string sPassKey = _iAppId.ToString().PadLeft(2, '0') + "<USB_LOCK_PASSKEY>";

                int hLockDeviceID = 0;
                long lResult;

                // If device 0 cannot be opened, the method returns false without calling LC_close,
                // since no handle was obtained.
                if (ModUsbKeyLock.LC_open(0, 0, ref hLockDeviceID) != ModUsbKeyLock.LC_SUCCESS)
                {
                    return false;
                }

                // The pass key is sent in the system default encoding with mode 2, and only
                // LC_SUCCESS counts as the key being present.
                lResult = ModUsbKeyLock.LC_passwd(hLockDeviceID, 2, Encoding.Default.GetBytes(sPassKey));

                if (lResult == ModUsbKeyLock.LC_SUCCESS)
                {
                    isUsbKey = true;
                }
                ModUsbKeyLock.LC_close(hLockDeviceID);
            }
            catch (Exception)
            {

                // Any exception from the device calls is reported as no key present.
                return false;
            }


            return isUsbKey;
        }
        #endregion
    }
}
