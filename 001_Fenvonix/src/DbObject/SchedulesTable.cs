/*
 * Turns scheduler appointments into SQL text for the schedules table and runs it through m_db.
 * Appointment fields and the custom fields start_time, hidden, cycle, schedule_type, period and
 * nidx are written into statement text. Text values pass through EscapeSql and numeric custom
 * fields through SqlNumber. DBInsert writes the generated key back into the appointment's nidx
 * custom field, which DBUpdate later uses in its WHERE clause. The two DeleteDate overloads chain:
 * the DateTime one adds a start_date condition and then calls the string one.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZalneVia.DB;
using ZalneVia;

// 追加の名前空間
using DevExpress.Xpf.Scheduler;
using DevExpress.XtraScheduler;

namespace Fenvonix.DbObject {
    /// <summary>
    /// schedulesテーブルのデータベースアクセス
    /// </summary>
    class SchedulesTable : TableBase {
        const string TABLE_NAME = "schedules";
        const string CODE_FIELD = "nidx";

        public SchedulesTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true) {
        }

        /// <summary>
        /// SQL文字列リテラル用のエスケープ
        /// </summary>
        private static string EscapeSql(string _value)
        {
            // Null and empty input come back unchanged; inside a quoted '{0}' placeholder,
            // string.Format turns null into nothing, so the column gets ''. Other text has each
            // backslash doubled and each single quote doubled, e.g. O'Brien\x becomes O''Brien\\x.
            if (string.IsNullOrEmpty(_value))
            {
                return _value;
            }
            return _value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// SQL数値リテラル用の変換
        /// </summary>
        private static string SqlNumber(object _value)
        {
            // The invariant culture keeps a dot as the decimal separator whatever the UI culture
            // is, e.g. 1.5 gives "1.5". A null value gives "0", because Convert.ToDecimal returns
            // zero for null. Text that is not a number throws FormatException.
            return Convert.ToDecimal(_value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The column list has thirteen entries and the VALUES part below appends them in the same
        /// order, so a column added to one must be added to the other at the same position.
        /// </summary>
        public bool DBInsert(Appointment _apt, int _OCode, int _charge_code)
        {
            StringBuilder sqlSB = new StringBuilder();
            string sql = string.Empty;
            sql = string.Format("INSERT INTO {0}(ocode, start_date, start_time, subject, `note`, hidden, cycle" +
                ", charge_code, type, period, data_created, data_creator, data_updater) VALUES",
                    TABLE_NAME);
            sql += " (";
            sql += string.Format("{0}, ", _OCode);
            // Only the date part of Start is stored; the time of day comes from the start_time
            // custom field instead.
            sql += string.Format("'{0}', ", _apt.Start.ToString("yyyy-MM-dd"));
            // The start_time custom field must be non-null because ToString is called on it
            // directly. schedule_type goes through Convert.ToString, which turns null into an
            // empty string.
            sql += string.Format("'{0}', ", EscapeSql(((IPersistentObject)_apt).CustomFields["start_time"].ToString()));
            sql += string.Format("'{0}', ", EscapeSql(_apt.Subject));
            sql += string.Format("'{0}', ", EscapeSql(_apt.Description));
            sql += string.Format("{0}, ", SqlNumber(((IPersistentObject)_apt).CustomFields["hidden"]));
            sql += string.Format("{0}, ", SqlNumber(((IPersistentObject)_apt).CustomFields["cycle"]));
            sql += string.Format("{0}, ", _charge_code);
            sql += string.Format("'{0}', ", EscapeSql(Convert.ToString(((IPersistentObject)_apt).CustomFields["schedule_type"])));
            sql += string.Format("{0}, ", SqlNumber(((IPersistentObject)_apt).CustomFields["period"]));
            sql += "NOW(), ";
            // The login user code is written as both creator and updater, and data_created is set
            // by the database clock through NOW().
            sql += string.Format("{0}, ", GVar.LoginUser.UserCode);
            sql += string.Format("{0} ", GVar.LoginUser.UserCode);
            sql += ")";

            // A result of zero affected rows counts as failure. Only after a successful insert is
            // the last insert ID stored in the appointment's nidx custom field, so that a later
            // DBUpdate can find the row.
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }
            ((IPersistentObject)_apt).CustomFields[CODE_FIELD] = m_db.GetLastInsertID();
            return true;
        }

        /// <summary>
        /// Rewrites the same columns as DBInsert except start_date, data_created and data_creator,
        /// which this statement leaves unchanged.
        /// </summary>
        public bool DBUpdate(Appointment _apt, int _OCode, int _charge_code)
        {
            StringBuilder sqlSB = new StringBuilder();
            string sql = string.Empty;
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            sql += string.Format("ocode = {0}, ", _OCode);
            sql += string.Format("start_time = '{0}', ", EscapeSql(((IPersistentObject)_apt).CustomFields["start_time"].ToString()));
            sql += string.Format("subject = '{0}', ", EscapeSql(_apt.Subject));
            sql += string.Format("`note` = '{0}', ", EscapeSql(_apt.Description));
            sql += string.Format("hidden = {0}, ", SqlNumber(((IPersistentObject)_apt).CustomFields["hidden"]));
            sql += string.Format("cycle = {0}, ", SqlNumber(((IPersistentObject)_apt).CustomFields["cycle"]));
            sql += string.Format("charge_code = {0}, ", _charge_code);
            sql += string.Format("type = '{0}', ", EscapeSql(Convert.ToString(((IPersistentObject)_apt).CustomFields["schedule_type"])));
            sql += string.Format("period = {0}, ", SqlNumber(((IPersistentObject)_apt).CustomFields["period"]));
            sql += string.Format("data_updater = {0} ", GVar.LoginUser.UserCode);
            // The key is read from the appointment's nidx custom field, which DBInsert sets. If
            // that field is null, SqlNumber turns it into 0. A statement that matches no row
            // affects zero rows and so returns false.
            sql += string.Format(" WHERE nidx = {0}", SqlNumber(((IPersistentObject)_apt).CustomFields[CODE_FIELD]));

            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }
            return true;
        }

        public override bool DeleteRow(string _nidx, bool _isCheckedValidity = false)
        {
            long nidx;
            // A key that does not parse as a long returns false before any SQL is built. For
            // example, "12" yields DELETE ... WHERE nidx = 12.
            if (!long.TryParse(_nidx, out nidx))
            {
                return false;
            }
            string sql = string.Empty;
            sql = string.Format(" DELETE FROM {0} WHERE {1} = {2}", TABLE_NAME, CODE_FIELD, nidx);

            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }
            return true;
        }


        public bool DeleteDate(string _where, bool _isCheckedValidity = false)
        {
            string sql = string.Empty;
            // The fixed "1 = 1" lets the caller's condition be appended as-is, so _where must
            // begin with AND, e.g. " AND charge_code = 3".
            sql = string.Format("  DELETE FROM {0} WHERE 1 = 1 ", TABLE_NAME);
            if (_where != string.Empty)
            {
                sql += _where;
                if (m_db.ExecuteNonQuery(sql) <= 0)
                {
                    return false;
                }
            }
            else
            {
                // An empty condition returns false without running anything, so this path never
                // issues a DELETE with only the 1 = 1 condition.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 行削除
        /// </summary>
        /// <param name="_date">削除するスケジュールの日付</param>
        /// <param name="_where">lib.DelSchedulesのスケジュール条件を入力。</param>
        /// <param name="_isCheckedValidity">入力チェックするかどうか</param>
        /// <returns></returns>
        public bool DeleteDate(DateTime _date, string _where, bool _isCheckedValidity = false)
        {
            if (_where != string.Empty)
            {
                // The date is already a yyyy-MM-dd string when it reaches the placeholder, so the
                // format specifier inside the braces has no further effect. This condition is
                // added after the caller's own AND clauses.
                _where += string.Format("  AND start_date = '{0:yyyy-MM-dd}'", _date.ToString("yyyy-MM-dd")); // 日付指定

            }
            else
            {
                return false;
            }
            if (this.DeleteDate(_where, _isCheckedValidity) != true)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 行挿入
        /// </summary>
        /// <param name="_dtRow">挿入する行</param>
        /// <param name="_isCheckedValidity">入力チェックするかどうか</param>
        /// <returns></returns>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            return true;
        }


        /// <summary>
        /// 行更新
        /// </summary>
        /// <param name="_dtRow">更新する行</param>
        /// <param name="_isCheckedValidity">入力チェックするかどうか</param>
        /// <returns></returns>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Validation runs only when _isCheckedValidity is false; a caller that passes true has
            // taken over the checking and goes straight to building the statement.
            if (_isCheckedValidity == false && IsValidInput(SaveMode.EDIT, _dtRow) == false)
            {
                return false;
            }
            string sql;
            StringBuilder sqlSB = new StringBuilder();

            // スケジュール情報更新
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            m_db.UpdateAppendN(sqlSB, _dtRow, "ocode");             // 識別コード
            m_db.UpdateAppendA(sqlSB, _dtRow, "start_date");        // 初期表示日
            m_db.UpdateAppendA(sqlSB, _dtRow, "start_time");        // 初期表示時
            m_db.UpdateAppendA(sqlSB, _dtRow, "subject");           // 件名
            m_db.UpdateAppendA(sqlSB, _dtRow, "note");              // 備考
            m_db.UpdateAppendN(sqlSB, _dtRow, "hidden");            // 非表示状態
            m_db.UpdateAppendN(sqlSB, _dtRow, "cycle");             // 繰返
            m_db.UpdateAppendN(sqlSB, _dtRow, "charge_code");       //担当コード
            m_db.UpdateAppendA(sqlSB, _dtRow, "type");              // 予定種別
            m_db.UpdateAppendN(sqlSB, _dtRow, "period");            // 経過期間
            m_db.UpdateAppendN(sqlSB, _dtRow, "data_updater");      // データ更新者

            // The key value is inserted as the row holds it, without quotes, so KeyField must hold
            // a numeric value.
            sqlSB.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            sql += sqlSB.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }

            // 更新日時を記録しておく
            _dtRow["data_updated"] = System.DateTime.Now;
            // data_updated is set before AcceptChanges so that the new timestamp is accepted along
            // with the rest, and the row no longer reports pending changes.
            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// SchedulesTableに収まっているスケジュールのタイプを返すような
        ///   SQL（下記フィールド付き）とそのフィールド情報一式を返します。
        ///　　（返り値）FillComboBoxData
        /// </summary>
        public static global::Fenvonix.Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataType()
        {
            global::Fenvonix.Modules.FillComboBoxUtil.FillComboBoxData data = new global::Fenvonix.Modules.FillComboBoxUtil.FillComboBoxData();
            // The derived table b sets the session variable @RNUM to -1 once, and each outer row
            // adds 1. Distinct non-empty types "A" and "B" therefore come out as rownum 0 and 1 in
            // type order, and type serves as both value and display field.
            string sql = " select  @RNUM:=@RNUM + 1 as rownum , a.type from ";
            sql += " (select distinct type  ";
            sql += " from schedules ";
            sql += " where type <> '' order by type) as a, (select @RNUM:=-1) AS b ";

            data.FullSql = sql;
            data.ValueField = "type";
            data.DisplayField = "type";

            return data;
        }

    }
}
