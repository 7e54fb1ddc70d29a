/*
 * Maps the fix_setting table, whose records hold a name, start and end times, an interval with a
 * count, seven day flags day0 to day6 and a hidden flag. InsertRow reads back the code the
 * database generates and writes it into the row with fresh timestamps. UpdateRow rewrites every
 * editable column by code. DeleteRow runs IsValidDelete first, which refuses code 1 and any code
 * still referenced by offices.fix_code or fix_setting_except.setting_code. LoadDataTable and
 * GetSelectQuery read one record by code, and DataFind wires the find window and GetName into
 * IFindBox.
 */
using System;
using System.Linq;
using System.Windows;
using System.Data;
using System.Text;

using ZalneVia;
using ZalneVia.DB;

using Fenvonix;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// Summary description for FixSettingTable
    /// </summary>
    class FixSettingTable : TableBase
    {
        #region Constants

        private const string TABLE_NAME    = "fix_setting";
        private const string CODE_FIELD    = "code";

        #endregion

        #region Properties
        public bool IsSkipLog { get; set; }
        #endregion

        public bool _isStockAlertOff = true;

        #region Construct, Destruct
        public FixSettingTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
            IsSkipLog    = false;
        }
        
        #endregion

        #region override Etc
        /// <summary>
        /// Adds no defaults beyond what base.GetNewRow sets.
        /// </summary>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            DataRow drA    = base.GetNewRow(_dtTable);

            return drA;
        }

        #endregion
        #region Methods
        public static string GetName(string _code, Database _db)
        {
            // Backslashes are doubled first, then each single quote is doubled, so _code stays
            // inside the quoted literal. A null _code formats as an empty string, giving code =
            // ''.
            string strQ    = string.Format("select name from {0} where code = '{1}'", TABLE_NAME, _code?.Replace("\\", "\\\\").Replace("'", "''"));
            string strName    = _db.ExecuteScalar(strQ);

            return strName;
        }
        #endregion

        #region IO Methods
        override public bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {            
            // The validity check runs before the parse, so a non-numeric code still goes through
            // IsValidDelete before being refused here.
            if(!_isCheckedValidity && !this.IsValidDelete(_code)) return false;
            if (!long.TryParse(_code, out long code)) return false;
            
            var strQ    = string.Empty;

            strQ    = string.Format(" DELETE FROM {0} WHERE code = {1}", TABLE_NAME, code);

            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;
            return true;
        }

        override public bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {            
            StringBuilder strQVals    = new StringBuilder();
            string strQ    = string.Empty;

            // The code column is left out because the database generates it, and InsertRow reads
            // it back after the insert. Backticks quote interval because MySQL treats it as a
            // keyword.
            strQ    = string.Format("INSERT INTO {0}(name, start_time, end_time, `interval`, interval_cnt, remarks, hidden,day0, day1, day2, day3, day4, day5, day6, data_created, data_creator, data_updater", TABLE_NAME);
            strQ    += ") VALUES (";
            m_db.InsertAppendA(strQVals, _dtRow["name"]);
            m_db.InsertAppendA(strQVals, _dtRow["start_time"]);
            m_db.InsertAppendA(strQVals, _dtRow["end_time"]);
            m_db.InsertAppendN(strQVals, _dtRow["interval"]);
            m_db.InsertAppendN(strQVals, _dtRow["interval_cnt"]);
            m_db.InsertAppendA(strQVals, _dtRow["remarks"]);
            m_db.InsertAppendN(strQVals, _dtRow["hidden"]);
            m_db.InsertAppendN(strQVals, _dtRow["day0"]);
            m_db.InsertAppendN(strQVals, _dtRow["day1"]);
            m_db.InsertAppendN(strQVals, _dtRow["day2"]);
            m_db.InsertAppendN(strQVals, _dtRow["day3"]);
            m_db.InsertAppendN(strQVals, _dtRow["day4"]);
            m_db.InsertAppendN(strQVals, _dtRow["day5"]);
            m_db.InsertAppendN(strQVals, _dtRow["day6"]);
            // data_created receives the SQL function NOW() instead of a value from the row.
            m_db.InsertAppendN(strQVals, "NOW()");
            m_db.InsertAppendN(strQVals, _dtRow["data_creator"]);
            m_db.InsertAppendN(strQVals, _dtRow["data_updater"]);
            strQVals.Append(")");
            strQ    += strQVals.ToString();

            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;

            // Writes the generated code into KeyField and sets local timestamps. AcceptChanges
            // then marks the row Unchanged so the next save does not insert it again.
            int iLastIns    = GVar.Db.GetLastInsertID();
            _dtRow[KeyField]    = iLastIns;

            var dtNow        = DateTime.Now;
            _dtRow["data_created"]    = dtNow;
            _dtRow["data_updated"]    = dtNow;
            _dtRow.AcceptChanges();
            return true;
        }

        override public bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {            
           
            // The code must parse as a long because it becomes the WHERE value. A new row whose
            // code is still DBNull returns false here.
            if (!long.TryParse(Convert.ToString(_dtRow[CODE_FIELD]), out long code)) return false;

            StringBuilder strQVals    = new StringBuilder();
            string strQ    = string.Empty;

            strQ    = string.Format("UPDATE {0} SET ", TABLE_NAME);
            m_db.UpdateAppendA(strQVals, "name", _dtRow["name"]);
            m_db.UpdateAppendA(strQVals, "start_time", _dtRow["start_time"]);
            m_db.UpdateAppendA(strQVals, "end_time", _dtRow["end_time"]);
            // The column name carries backticks for the same keyword reason as in InsertRow.
            m_db.UpdateAppendN(strQVals, "`interval`", _dtRow["interval"]);
            m_db.UpdateAppendN(strQVals, "interval_cnt", _dtRow["interval_cnt"]);
            m_db.UpdateAppendN(strQVals, "hidden", _dtRow["hidden"]);
            m_db.UpdateAppendA(strQVals, "remarks", _dtRow["remarks"]);
            m_db.UpdateAppendN(strQVals, "data_updater", _dtRow["data_updater"]);
            m_db.UpdateAppendN(strQVals, "day0", _dtRow["day0"]);
            m_db.UpdateAppendN(strQVals, "day1", _dtRow["day1"]);
            m_db.UpdateAppendN(strQVals, "day2", _dtRow["day2"]);
            m_db.UpdateAppendN(strQVals, "day3", _dtRow["day3"]);
            m_db.UpdateAppendN(strQVals, "day4", _dtRow["day4"]);
            m_db.UpdateAppendN(strQVals, "day5", _dtRow["day5"]);
            m_db.UpdateAppendN(strQVals, "day6", _dtRow["day6"]);
            strQVals.AppendFormat(" WHERE code = {0}", code);
            strQ    += strQVals.ToString();

            if (m_db.ExecuteNonQuery(strQ) <= 0) return false;

            _dtRow["data_updated"]    = DateTime.Now;
            return true;
        }

       public bool LoadDataTable(out DataTable dataTable, string _code = "-1")
        {
            // The code is only checked for parsing here and is passed on as the original string,
            // which GetSelectQuery places unquoted in the WHERE clause. The default "-1" selects
            // by code -1.
            if (!long.TryParse(_code, out _))
            {
                dataTable = null;
                return false;
            }

            dataTable = GVar.Db.GetDataTable(this.GetSelectQuery(_code));
            
            // A null table from GetDataTable is reported as false, while an empty table still
            // returns true.
            if (dataTable == null)
                return false;

            return true;
        }

        /// <summary>
        /// Builds the single-record select and relies on LoadDataTable having checked that _code is
        /// numeric.
        /// </summary>
        private string GetSelectQuery(string _code)
        {
            var strQ    = string.Empty;
            strQ    += "SELECT s.code, s.name, s.start_time, s.end_time";
            strQ    += ", s.interval, s.interval_cnt";
            strQ    += ", s.remarks, s.hidden";
            strQ    += ", s.data_created, s.data_creator, s.data_updated, s.data_updater";
            strQ    += ", s.day0, s.day1, s.day2, s.day3, s.day4, s.day5, s.day6 ";
            strQ    += " FROM fix_setting AS s";
            strQ    += string.Format(" WHERE s.code = {0}", _code);

            return strQ;
    }

        /// <summary>
        /// 새 Row 에 컬럼이 있으면 그 값을, 없으면 이전 Row 의 값을 가져오기.
        /// </summary>
        public static object GetValueRows(DataRow newRow, DataRow oldRow, string columnName)
        {
            // Column presence, not value, decides, so a new row that has the column returns its
            // value even when it is DBNull. For example, if both rows have name and only oldRow
            // has remarks, name comes from newRow and remarks from oldRow. A column in neither row
            // returns null.
            if (newRow != null && newRow.Table.Columns.Contains(columnName))
                return newRow[columnName];

            if (oldRow != null && oldRow.Table.Columns.Contains(columnName))
                return oldRow[columnName];

            return null;
        }

        #endregion

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            //=============================================
            // 공통
            //=============================================
            //------------------------------------
            // 공통 체크
            //------------------------------------
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;

            //------------------------------------
            // Not Null 체크
            //------------------------------------
            // 정비 명
            if (!this.IsValidCaseRequired("정비 구분명", "name", _dtRow)) return false;

            //------------------------------------
            // Data 형식별 체크
            //------------------------------------
            if (!this.IsValidCaseMaxLength("정비 구분명", "name", _dtRow, 100)) return false;
            if (!this.IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

            //------------------------------------
            // Saving Mode 별 체크.
            //------------------------------------
            // 신규추가
            if (_saveMode == SaveMode.ADDNEW)
            {
                // 코드
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    // On insert, a code the user supplied must not already exist. A null code is
                    // left for the database to generate.
                    if (!this.IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) return false;
                }
            }
            // 수정
            else
            {
            }

            // 성공
            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code)) return false;
            // Code 1 is a built-in record and can never be deleted; the user is told so in a
            // message box.
            if (_code == "1")
            {
                MessageBox.Show("시스템의 기본 자료이므로 삭제할 수 없습니다.");
                return false;
            }

            // Each row names a child table, its column holding this code, and a label for
            // IsOkForeignKeyChecks. A setting still used by offices or by exception dates cannot
            // be deleted.
            var lstChilds = new string[,]
            {
                {"offices", "fix_code", "예약정비번호"},
                {"fix_setting_except", "setting_code", "예약 정비 제외일"}
            };
            if (!IsOkForeignKeyChecks(_code, lstChilds))return false;

            return true;
        }
        /// <summary>
        /// IFindBox bridge: it opens FixSettingFindWindow, returns code and name from the chosen
        /// row, and resolves a code to a name through GetName.
        /// </summary>
        internal class DataFind : IFindBox
        {
            #region IFindBox 멤버

            public Window GetFindWindow(dynamic _parms)
            {
                return new FixSettingFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams()
            {
                return new FixSettingFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["name"].ToString();
            }

            public string GetNameByCode(string _code, Database _db)
            {
                return GetName(_code, _db);
            }

            #endregion
        }
    }
}
