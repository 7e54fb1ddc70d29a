/*
 * Brings the main database schema up to LAST_DB_VER_NO. CheckDBpatch reads the current version
 * from db_version and returns at once when it matches. When the server is newer, it refuses.
 * Otherwise it asks the user, then checks a 'main_' row in db_version_history, which acts as a
 * lock naming the PC running the update, and calls DbPatchStart. DbPatchStart waits until no other
 * users are connected, inserts that lock row and applies each missing Patch_vN in ascending order,
 * recording every step through UpdateVerValue. CheckDBpatch then renames the lock row to 'main'.
 * When patching stops early, the static IsAppUpgrading and IsPreAppUpgrading flags are left set
 * for code elsewhere to read.
 */
using System;
using System.Data;

using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix
{
    /// <summary>
    /// DB 버전 확인 및 패치
    /// </summary>
    class AppDbPatch
    {
        /// <summary>
        /// IsAppUpgrading is set when the user agrees to reinstall because the server database is
        /// newer. IsPreAppUpgrading is set when the user declines or cancels the patch.
        /// </summary>
        public static bool IsAppUpgrading;
        public static bool IsPreAppUpgrading;

        /// <summary>
        /// DbPatchStart raises the version one step at a time up to this number, so raising it
        /// needs a matching Patch_vN block. LAST_DB_VER_NAME is shown to users and stored in the
        /// lock row.
        /// </summary>
        public const int LAST_DB_VER_NO = 4;
        private const string LAST_DB_VER_NAME = "26.04.29";

        #region DB_DEFAULT_EMPTY

        /// <summary>
        /// "''"
        /// </summary>
        private const string DB_DEFAULT_EMPTY = "''";

        #endregion


        #region 컬럼 타입명

        /// <summary>
        /// "TINYINT"
        /// </summary>
        private const string DB_TYPE_TINYINT = "TINYINT";

        /// <summary>
        /// "TINYINT(1)"
        /// </summary>
        private const string DB_TYPE_TINYINT1 = "TINYINT(1)";

        #endregion

        /// <summary>
        /// Set at the start of CheckDBpatch and used by every other method here, so CheckDBpatch
        /// must run first.
        /// </summary>
        private ZalneVia.DB.Database m_db;
        private string m_myPCName;

        /// <summary>
        /// True when this PC left its own lock row behind. DbPatchStart then skips inserting a new
        /// lock row.
        /// </summary>
        private bool m_bReTryMode;

        public bool CheckDBpatch(ZalneVia.DB.Database _db)
        {
            string strSql;
            int iDBver = 0;
            string verName = string.Empty;
            bool bPreApp = false;
            DataRow dr = null;


            GVar.DbVer = LAST_DB_VER_NO.ToString();


            m_db = _db;
            m_myPCName = MyPC.GetMyComputerName();
            // The PC name is cut to at most 50 characters before being compared with, or stored
            // in, worker_pc_name.
            if (m_myPCName.Length > 50)
                m_myPCName = m_myPCName.Substring(0, 50);

            // The LEFT JOIN still returns ver when no history row matches. A missing ver_name is
            // shown as "(UNKNOWN)", and a missing 'main' row aborts.
            strSql = "SELECT a.ver, b.ver_name FROM db_version a LEFT JOIN db_version_history b ON a.code = b.code AND a.ver = b.ver WHERE a.code='main'";
            dr = m_db.GetDataRow(strSql);
            if (dr == null)
            {
                System.Windows.MessageBox.Show("데이터베이스 버전을 알 수 없습니다.");
                return false;
            }
            iDBver = (int)dr["ver"];
            verName = (dr["ver_name"] == DBNull.Value) ? "(UNKNOWN)" :dr["ver_name"].ToString();
            GVar.DbCurVer = iDBver.ToString();

            // On office PCs, AddonRegisterWindow opens whenever the versions differ, before either
            // branch below.
            if (iDBver != LAST_DB_VER_NO && GMod.IsRalnetiaOffice())
            {
                new AddonRegisterWindow { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen }.ShowDialog();
            }

            //옛날버전 B1재설치
            if (iDBver == LAST_DB_VER_NO)
            {
                return true;
            }
            else if (iDBver > LAST_DB_VER_NO)
            {
                // The server database is newer than this build. The user can only agree to
                // reinstall or quit, and both paths return false.
                if (MsgBox.ShowYesNo("지금 접속중인 제품의 버전이 최신버전 보다 낮습니다.\n최신버전으로 재설치 후 접속이 가능합니다.\n\n" +
                    String.Format(" - 서버 DB 버전 : {0} {1}\n", verName, iDBver) +
                    String.Format(" - 현재 DB 버전 : {0}\n\n", LAST_DB_VER_NAME, LAST_DB_VER_NO) +
                    "지금 재설치 하시겠습니까?", 
                    "프로그램 업데이트") ==  System.Windows.MessageBoxResult.Yes)
                {
                    IsAppUpgrading = true;
                }
                return false;
            }

            //최신버전 설치
            strSql = string.Empty;
            strSql += String.Format("▣ 잠깐 ▣\r\n\r\n[기존버전]설치 또는 [최신버전]설치가 가능합니다.\r\n[기존버전]설치는 [해당PC만] 재설치 후 사용가능합니다.\r\n[최신버전]설치는 사용중인 [모든PC]를 [종료] 후 재설치 하셔야 합니다.\r\n\r\n▶기존DB버전: {0} ({1})\r\n▶최신DB버전: {2} ({3})\r\n\r\n어떤 버전으로 업데이트 하시겠습니까?", verName, iDBver, LAST_DB_VER_NAME, LAST_DB_VER_NO);
            // Dialog mode 0 offers the choice of version. A false or null result stops patching.
            // IsPreAppUpgrading is set, except on an office PC closed through b_MjCloseBtn.
            var wndDbUpdateCur = new DbUpdateCurDialog(0);
            wndDbUpdateCur.m_sMsg = strSql;
            wndDbUpdateCur.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            if(GMod.IsRalnetiaOffice())
            {
                wndDbUpdateCur.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
            }
            var rtn = wndDbUpdateCur.ShowDialog();
            if(rtn == false || rtn == null)
            {
                if(GMod.IsRalnetiaOffice() && wndDbUpdateCur.b_MjCloseBtn)
                {
                    IsPreAppUpgrading = false;
                }
                else
                {
                    IsPreAppUpgrading = true;
                }
                return false;
            }

            // The worker_pc_name of the 'main_' row is the PC holding the update lock. When it
            // matches this PC, an earlier patch from here was interrupted and is retried.
            string sbeforedb = m_db.ExecuteScalar("SELECT worker_pc_name FROM db_version_history WHERE code='main_'", false);
            if (sbeforedb == m_myPCName)
            {
                System.Windows.MessageBox.Show("[DB업데이트] 중 비정상적으로 종료되었습니다.");
                m_bReTryMode = true;
                m_db.MsgLogWrite("[DB PATCH ERR] 비정상 종료후 재시도!");
            }
            else
            {
                // Another PC holds the lock, so this one waits.
                if (sbeforedb != string.Empty)
                {
                    System.Windows.MessageBox.Show(string.Format(
                        "[{0}] 컴퓨터에서 DB 업데이트를 진행 중입니다. 잠시 후 다시 시작 바랍니다.", sbeforedb));
                    return false;
                }

                strSql = "SELECT ver FROM db_version WHERE code='main'";
                // With no lock, the version is read again in case another PC finished patching
                // after the first read; for example, a value of "4" now returns true without
                // patching.
                if (LAST_DB_VER_NO.ToString() == m_db.ExecuteScalar(strSql, false))
                {
                    return true;
                }
            }

            // Patching starts from iDBver as read at the top, which in retry mode is the last step
            // completed.
            if (DbPatchStart(iDBver) == false)
            {
                return false;
            }

            // DB패치 종료시
            strSql = "UPDATE db_version_history SET code = 'main' WHERE code = 'main_'";
            // Renaming 'main_' to 'main' releases the lock. The row then serves as the history
            // entry for the final version, which the LEFT JOIN above picks up as its ver_name.
            m_db.ExecuteNonQuery(strSql);

            if (bPreApp)
            {
                System.Windows.MessageBox.Show("프로그램이 종료됩니다. 재시작 해주세요.");
            }

            return true;
        }

        /// <summary>
        /// 버전값을 업데이트 한다.
        /// </summary>
        /// <param name="_verValue"></param>
        /// <returns></returns>
        private bool UpdateVerValue(int _verValue)
        {
            // Records each completed step in db_version. Intermediate versions also get a history
            // row with the placeholder name "00.00.00". The final version gets none, because the
            // lock row becomes its history entry.
            string strSql = "UPDATE db_version SET ver = " + _verValue.ToString() + " WHERE code = 'main'";
            m_db.ExecuteNonQuery(strSql);

            if (_verValue < LAST_DB_VER_NO)
            {
                strSql = String.Format("INSERT INTO db_version_history (code, ver, ver_name, worker_pc_name, data_created) VALUES ('{0}', {1}, '{2}', '{3}', {4})",
                    "main", _verValue, "00.00.00", m_db.AddSlashes(m_myPCName), "NOW()");
                m_db.ExecuteNonQuery(strSql);
            }

            return true;
        }

        private bool DbPatchStart(int _curVer)
        {
            string strSql = string.Empty;
            int iConnUserCount;

            // Repeats until this is the only connection. User "mj" skips the wait entirely.
            while (true)
            {
                if (GVar.Db.DbUser == "mj")
                    break;

                iConnUserCount = GVar.Db.GetConnectUsersCount(0, true);
                if (iConnUserCount <= 1)
                    break;

                string sql = string.Empty;
                sql += "SELECT `id`, `Host`, `Command`, `Time`";
                // Lists the other sessions on this database under the same user, leaving out
                // killed sessions and the two office hosts. The LIKE pattern matches any "ip:port"
                // host.
                sql += " FROM information_schema.`PROCESSLIST`";
                sql += " WHERE `DB` = '" + GVar.Db.AddSlashes(GVar.Db.DbName) + "'";
                sql += " AND `USER` = '" + GVar.Db.AddSlashes(GVar.Db.DbUser) + "'";
                sql += " AND `COMMAND` <> 'Killed'";
                sql += " AND `HOST` NOT LIKE ('" + GVar.DAEGU_OFFICE + ":%%')";
                sql += " AND `HOST` NOT LIKE ('" + GVar.SEOUL_OFFICE + ":%%')";
                var dt1 = GVar.Db.GetDataTable(sql, true, false);
                GVar.Db.CreateTablePrimaryKey(dt1, new string[] { "id" });

                dt1.Columns.Add("login_dttm", typeof(DateTime));
                dt1.Columns.Add("user_id", typeof(string));
                dt1.Columns.Add("user_name", typeof(string));
                dt1.Columns.Add("pc_name", typeof(string));
                dt1.Columns.Add("pc_mac", typeof(string));

                sql = string.Empty;
                sql += "SELECT c.conn_id, u.login_id AS user_id, u.name AS user_name, c.login_dttm, c.pc_mac, c.pc_ip, c.pc_name";
                sql += " FROM connection_list c";
                sql += " INNER JOIN employees u ON c.emp_code = u.code";
                var dt2 = GVar.Db.GetDataTable(sql, true, false);
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt1.Rows)
                    {
                        // Matches process ids to connection_list.conn_id. When several rows match,
                        // the last one supplies the user and PC details.
                        var r = dt2.Select(string.Format("conn_id = {0}", dr["id"]));
                        if (r != null && r.Length > 0)
                        {
                            dr["login_dttm"] = r[r.Length - 1]["login_dttm"];
                            dr["user_id"] = r[r.Length - 1]["user_id"];
                            dr["user_name"] = r[r.Length - 1]["user_name"];
                            dr["pc_name"] = r[r.Length - 1]["pc_name"];
                            dr["pc_mac"] = r[r.Length - 1]["pc_mac"];
                        }
                    }
                }


                strSql = string.Empty;
                strSql += String.Format("다른PC에서 실행중인 프로그램이 있어 설치가 불가능 합니다.\r\n모든PC의 프로그램을 종료 후 다시 시도해 주세요.\r\n\r\n현재 접속자수: {0} 명", iConnUserCount);

                strSql += "\n\n----------------------------\n";
                strSql += "PC명 (아이피) - 사용자명 (ID)\n";
                foreach (DataRow dr in dt1.Rows)
                {
                    strSql += string.Format("{0} ({1}) - {2} ({3})\n", dr["pc_name"], dr["Host"], dr["user_name"], dr["user_id"]);
                }
                strSql += "----------------------------\n";

                // Dialog mode 1 lists who is still connected. True checks again, false stops, and
                // the window's close button (null) also stops; both stopping paths set
                // IsPreAppUpgrading.
                var rtn = new DbUpdateCurDialog(1)
                {
                    m_sMsg = strSql,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                }.ShowDialog();

                if (!rtn.HasValue) //윈도우 우측상단 닫기 버튼을 누른 경우
                {
                    IsPreAppUpgrading = true;
                    return false;
                }

                if (rtn.Value != false)
                {
                    continue;
                }

                IsPreAppUpgrading = true;
                return false;
            }

            // The lock row is inserted only on a fresh attempt. If the insert fails, patching
            // stops before any schema change.
            if (m_bReTryMode == false)
            {
                strSql = String.Format(
                    "INSERT INTO db_version_history (code, ver, ver_name, worker_pc_name, data_created) VALUES ('{0}', {1}, '{2}', '{3}', {4})",
                    "main_", LAST_DB_VER_NO, LAST_DB_VER_NAME, m_db.AddSlashes(m_myPCName), "NOW()");
                if (m_db.ExecuteNonQuery(strSql) <= 0)
                {
                    System.Windows.MessageBox.Show("DB 업데이트 준비 중 오류가 발생했습니다.");
                    return false;
                }
            }

            #region ■ v2

            // For example, _curVer 2 skips v2 and runs v3 then v4, recording 3 and then 4. A stop
            // between steps leaves db_version at the last completed step with the lock row still
            // present, so the next start on this PC retries from there.
            if (_curVer < 2)
            {
                if (Patch_v2() == false || UpdateVerValue(2) == false)
                {
                    return false;
                }
            }

            #endregion

            #region ■ v3

            if (_curVer < 3)
            {
                if (Patch_v3() == false || UpdateVerValue(3) == false)
                {
                    return false;
                }
            }

            #endregion

            #region ■ v4

            if (_curVer < 4)
            {
                if (Patch_v4() == false || UpdateVerValue(4) == false)
                {
                    return false;
                }
            }

            #endregion

            return true;
        }

        #region ■ Patch v2
        /// <summary>
        /// DB패치 v2
        /// </summary>
        private bool Patch_v2()
        {
            // Makes car_code nullable with the same definition in both receive and receive_log.
            string strSql = "ALTER TABLE `receive`";
            strSql += " MODIFY COLUMN `car_code` INT(11) NULL DEFAULT NULL COMMENT '차량번호코드'";
            m_db.ExecuteNonQuery(strSql);

            strSql = "ALTER TABLE `receive_log`";
            strSql += " MODIFY COLUMN `car_code` INT(11) NULL DEFAULT NULL COMMENT '차량번호코드'";
            m_db.ExecuteNonQuery(strSql);

            return true;
        }
        #endregion

        #region ■ Patch v3
        /// <summary>
        /// DB패치 v3
        /// </summary>
        private bool Patch_v3()
        {
            string strSql = string.Empty;

            // A single ALTER adds day0 (Sunday) to day6 (Saturday) as workday flags. Sunday
            // defaults to 0 and the other days to 1.
            strSql = " ALTER TABLE `fix_setting`";

            strSql += " ADD COLUMN `day0` TINYINT(1) NOT NULL DEFAULT '0' COMMENT '근무요일설정(일요일)', ";
            strSql += " ADD COLUMN `day1` TINYINT(1) NOT NULL DEFAULT '1' COMMENT '근무요일설정(월요일)', ";
            strSql += " ADD COLUMN `day2` TINYINT(1) NOT NULL DEFAULT '1' COMMENT '근무요일설정(화요일)', ";
            strSql += " ADD COLUMN `day3` TINYINT(1) NOT NULL DEFAULT '1' COMMENT '근무요일설정(수요일)', ";
            strSql += " ADD COLUMN `day4` TINYINT(1) NOT NULL DEFAULT '1' COMMENT '근무요일설정(목요일)', ";
            strSql += " ADD COLUMN `day5` TINYINT(1) NOT NULL DEFAULT '1' COMMENT '근무요일설정(금요일)', ";
            strSql += " ADD COLUMN `day6` TINYINT(1) NOT NULL DEFAULT '1' COMMENT '근무요일설정(토요일)' ";

            m_db.ExecuteNonQuery(strSql);

            // Adds autoyn to fix_setting_except through AddColumn, defaulting to 0.
            m_db.AddColumn(false, "fix_setting_except", "autoyn", DB_TYPE_TINYINT1, false, "0", "자동등록여부(0:일반, 1:자동)");

            return true;
        }

        #endregion

        #region ■ Patch v4
        /// <summary>
        /// DB패치 v4
        /// </summary>
        private bool Patch_v4()
        {
            string strSql = string.Empty;

            // Adds three columns through AddColumn. car_number defaults to an empty string via
            // DB_DEFAULT_EMPTY.
            m_db.AddColumn(false, "customers", "update_version", "INT(11)", false, "0", "업데이트버전");
            m_db.AddColumn(false, "sale_m", "car_number", "VARCHAR(50)", false, DB_DEFAULT_EMPTY, "차량번호");
            m_db.AddColumn(false, "customer_car", "hidden", DB_TYPE_TINYINT1, false, "0", "자료숨김");
            
            return true;
        }

        #endregion

    }
}
