/*
 * Keeps a per-customer edit lock in customer_lock, one row per customer code and lock type, with
 * the lock type fixed by the mode given to the constructor. LockAcqurie returns a GUID token when
 * the caller already holds the lock, creates it, or takes over one that has gone stale, and null
 * otherwise. RefreshLock renews locktime and ReleaseLock deletes the row; both act only when the
 * token still matches. The insert, update and delete overrides do nothing and report success, so
 * generic table saves never write this table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using ZalneVia.DB;
using System.Text;

namespace Fenvonix.DbObject
{
    internal class CustomerLockTable : TableBase
    {
        private const string TABLE_NAME = "customer_lock";
        private const string CODE_FIELD1 = "ccode";
        private const string CODE_FIELD2 = "lock_type";
        private LockMode m_LockMode;
        /// <summary>
        /// The timeout in minutes comes from configuration when the instance is built. A lock held
        /// by another user for longer than this can be taken over.
        /// </summary>
        private readonly TimeSpan LockTimeout = TimeSpan.FromMinutes(GVar.ConfigDB.OptCustLockTime);

        public CustomerLockTable(Database _db, LockMode _LockMode)
        : base(_db, TABLE_NAME, CODE_FIELD1, true, CODE_FIELD2, true)
        {
            m_LockMode = _LockMode;
        }

        /// <summary>
        /// 신규 레코드(자료) 삽입
        /// </summary>
        /// <param name="_dtRow">신규 레코드(자료)</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
   
            return true;
        }

        /// <summary>
        /// 기존 레코드(자료)에 대해 일부 또는 전체를 수정
        /// </summary>
        /// <param name="_dtRow">수정된 레코드(자료)</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }

        /// <summary>
        /// 기존 레코드(자료) 삭제
        /// </summary>
        /// <param name="_nidx">해당 코드</param>
        /// <param name="_isCheckedValidity">유효성 검사 여부</param>
        /// <returns>성공여부</returns>
        public override bool DeleteRow(string _nidx, bool _isCheckedValidity = false)
        {
            return true;
        }

        /// <summary>
        /// The GUID is created up front and becomes the token only if a row is inserted or taken
        /// over.
        /// </summary>
        public string LockAcqurie(int _iCcode, int _iUserId)
        {
            string sql = string.Empty;
            var suuid = Guid.NewGuid().ToString();
            DataTable dt = null;

            //잠금이 되어있는지 검사하자
            //쿼리를 만들자
            sql = "SELECT";
            sql += " a.ccode, a.lock_type, a.lockuserid, a.lockuuid, a.locktime";
            sql += " FROM customer_lock AS a";
            sql += " WHERE";
            sql += " a.ccode = " + _iCcode.ToString();
            sql += " AND a.lock_type = " + ((int)m_LockMode).ToString();
            dt = m_db.GetDataTable(sql, true, true);
            // A null table means the lookup itself failed, and no lock is given.
            if (dt == null)
                return null;
            // With no row present, an insert claims the lock. If the insert affects no row,
            // control falls through to the final null.
            if (dt.Rows.Count == 0)
            {
                //행이 없을 경우, 새로 행을 만들자
                //쿼리문을 만들자
                var sb = new StringBuilder();
                sql = "INSERT INTO customer_lock (ccode, lock_type, lockuserid, lockuuid, locktime) VALUES (";
                m_db.InsertAppendN(sb, _iCcode);
                m_db.InsertAppendN(sb, (int)m_LockMode);
                m_db.InsertAppendN(sb, _iUserId);
                m_db.InsertAppendA(sb, suuid);
                m_db.InsertAppendN(sb, "NOW()");
                sb.Append(")");
                sql += sb.ToString();

                //쿼리문을 호출해서 결과 값을 가져온다
                if (m_db.ExecuteNonQuerySilent(sql) > 0)
                {
                    return suuid;
                }
            }
            else
            {
                //행이 있으면 검사를 하자

                DataRow drRow = dt.Rows[0];
                var dLockTime = Convert.ToDateTime(drRow["locktime"]);
                var suuidOld = drRow["lockuuid"].ToString();

                //잠금을 검사
                if (int.Parse(drRow["lockuserid"].ToString()) != _iUserId)
                {
                    //잠금된 시각으로부터 얼마나 지났는지 검사해서 N분 이상이면 잠금상태 강제 해제
                    var span = DateTime.Now - dLockTime;
                    // Example: with a ten-minute timeout, a lock set twelve minutes ago is taken
                    // over, while one set five minutes ago returns null.
                    if (span > this.LockTimeout)
                    {
                        var sb = new StringBuilder();
                        sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
                        m_db.UpdateAppendA(sb, "lockuuid", suuid);
                        m_db.UpdateAppendA(sb, "lockuserid", _iUserId);
                        m_db.UpdateAppendN(sb, "locktime", "NOW()");
                        // The WHERE also requires the old token, so if another client changed the
                        // row after it was read, zero rows match and null is returned.
                        sb.AppendFormat(" WHERE {0} = {1} AND {2} = '{3}' AND {4} = {5}", CODE_FIELD1, _iCcode, "lockuuid", suuidOld, CODE_FIELD2, (int)m_LockMode);

                        //쿼리문을 호출해서 결과 값을 가져온다
                        sql += sb.ToString();
                        if (m_db.ExecuteNonQuerySilent(sql) > 0)
                        {
                            return suuid;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    // The lock belongs to another user and has not yet expired. When the same user
                    // asks again, the existing token is returned instead of the new one.
                    return null;
                    }
                    else
                    {
                        //현재 사용자이면 잠금 허용
                        return suuidOld;
                    }
            }
            return null;
        }

        /// <summary>
        /// 현재 사용자가 소유중인 잠금을 갱신
        /// </summary>
        /// <param name="_iCcode"></param>
        /// <param name="_sUuid"></param>
        public bool RefreshLock(int _iCcode, string _sUuid)
        {
            string sql = string.Empty;
            Guid uuid;
            // Text that is not a GUID returns false without a query.
            if (!Guid.TryParse(_sUuid, out uuid))
                return false;

            //후사용자가 다시 잠금 획득을 시도하지 못하도록 잠금 갱신을 수행
            var sb = new StringBuilder();
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            m_db.UpdateAppendN(sb, "locktime", "NOW()");
            // Matches only while the token is still current, so a false result tells the holder
            // the lock was taken over or removed.
            sb.AppendFormat(" WHERE {0} = {1} AND {2} = '{3}' AND {4} = {5}", CODE_FIELD1, _iCcode, "lockuuid", _sUuid, CODE_FIELD2, (int)m_LockMode);

            //쿼리문을 호출해서 결과 값을 가져온다
            sql += sb.ToString();
            if (m_db.ExecuteNonQuerySilent(sql) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 현재 사용자가 기록한 잠금 제거
        /// </summary>
        /// <param name="_iCcode"></param>
        /// <param name="_sUuid"></param>
        public void ReleaseLock(int _iCcode, string _sUuid)
        {
            string sql = string.Empty;
            Guid uuid;
            // Text that is not a GUID skips the delete.
            if (!Guid.TryParse(_sUuid, out uuid))
                return;

            //쿼리를 만들자
            sql = "DELETE FROM customer_lock";
            sql += " WHERE";
            sql += " ccode = " + _iCcode.ToString();
            sql += " AND lockuuid = '" + _sUuid + "'";
            sql += " AND lock_type = " + ((int)m_LockMode).ToString();
            // The result is ignored; if the token no longer matches, nothing is deleted.
            m_db.ExecuteNonQuerySilent(sql);
        }

        //////////////////////////////////////////////////////////////
        public static DataTable GetSLErrEmptyTable()
        {
            // Returns a new empty table with string columns midx and msg.
            var dt = new DataTable
            {
                Columns =
                {
                    new DataColumn("midx", typeof (string)),
                    new DataColumn("msg", typeof (string))
                }
            };
            return dt;
        }
    }
}
