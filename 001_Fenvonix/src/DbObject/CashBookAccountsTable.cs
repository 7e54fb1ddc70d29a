/*
 * Maps rows of the cashbook_accounts table to SQL statements built by appending column values
 * through the Database helper, after the base checks and this class's validation pass. Insert lets
 * the database assign the code, reads it back, writes it and local timestamps into the DataRow,
 * then accepts changes. Delete is refused while cashbook rows still reference the code. Static
 * helpers look up an account's name or section by numeric code and describe combo-box contents,
 * optionally filtered by section. The nested DataFind connects the find window and the name lookup
 * to an edit box.
 */
using ZalneVia.DB;
using System;
using System.Data;
using System.Text;
using Fenvonix.Properties;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;
using System.Windows;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 경비계정관리
    /// </summary>
    class CashBookAccountsTable : TableBase
    {
        // 1. 테이블명 선언
        public const string TABLE_NAME = "cashbook_accounts";
        private const string CODE_FIELD = "code";

        // 2. 컨스트럭터 선언
        public CashBookAccountsTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        // 3. Insert, Update 선언
        // _dtRow : 삽입 및 수정될 레코드
        // _isCheckedValidity : InsertRow가 호출된 시점에서 IsValidInput을 체크했는가
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // 입력값 체크 
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) { return false; }

            string sql;
            StringBuilder sbInsert = new StringBuilder();
            // The column list order must match the append order below: name, section, hidden,
            // data_created, data_creator, data_updater, remarks. `section` is back-quoted here and
            // in UpdateRow and the combo query.
            sql = "INSERT INTO " + TABLE_NAME + " (name, `section`, hidden, data_created, data_creator, data_updater, remarks) VALUES (";

            m_db.InsertAppendA(sbInsert, _dtRow["name"]);
            m_db.InsertAppendN(sbInsert, _dtRow["section"]);
            m_db.InsertAppendN(sbInsert, _dtRow["hidden"]);
            // data_created is filled by the server's NOW(). The DataRow later gets a local
            // DateTime.Now, so the two values can differ slightly.
            m_db.InsertAppendN(sbInsert, "NOW()");
            m_db.InsertAppendN(sbInsert, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbInsert, _dtRow["data_updater"]);
            m_db.InsertAppendA(sbInsert, _dtRow["remarks"]);
            sbInsert.Append(")");
            sql += sbInsert.ToString();

            // Zero affected rows counts as failure and leaves the DataRow untouched, without a
            // code or timestamps.
            if (m_db.ExecuteNonQuery(sql) <= 0) { return false; }

            // The constructor marks the code field as auto-numbered, so the new code is only known
            // from the database. It is read right after the insert, before any other statement
            // runs through m_db.
            int codeID = m_db.GetLastInsertID();
            _dtRow[KeyField] = codeID; // 입력된 행의 ID를 설정해줌
            DateTime time = DateTime.Now;
            _dtRow["data_created"] = time;
            _dtRow["data_updated"] = time;
            // AcceptChanges marks the row Unchanged, so callers no longer see it as an added row
            // needing a save.
            _dtRow.AcceptChanges();
            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }

            string sql;
            StringBuilder sbUpdate = new StringBuilder();
            sql = "UPDATE cashbook_accounts SET ";
            m_db.UpdateAppendA(sbUpdate, _dtRow, "name");
            // This overload takes the column name as written, so the back-quoted `section` goes
            // into the SET clause.
            m_db.UpdateAppendN(sbUpdate, "`section`", _dtRow["section"]);
            m_db.UpdateAppendN(sbUpdate, _dtRow, "hidden");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "remarks");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "data_updater");
            // Only the row's code selects the target. If no row matches, ExecuteNonQuery returns 0
            // and the method returns false.
            sbUpdate.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            sql += sbUpdate.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0) { return false; }

            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();
            return true;
        }

        // 4. Delete 선언
        // _code : 삭제할 레코드의 코드
        // _isCheckedValidity : InsertRow가 호출된 시점에서 IsValidDelete를 체크했는가(ex.RowGridUtil에서는 수정쪽을 호출 했을 때)
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code)) { return false; }


            // Zero deleted rows shows the delete-failed message and returns false.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                MessageBox.Show(Resources.MSG_DEL_FAIL);
                return false;
            }

            return true;
        }

        // 5. 입력데이타 및 삭제Validation 선언
        // 많이 사용하지는 않으므로 convention 은 기술하지 않음.

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow)) { return false; }

            // The required check runs before the length check, so an empty name fails here. A name
            // of 51 characters passes this check and fails the next one.
            if (!IsValidCaseRequired("계정명", "name", _dtRow)) { return false; }
            if (!IsValidCaseMaxLength("계정명", "name", _dtRow, 50)) { return false; }

            //사용하는 '업무구분'에서 동일 계정은 없어야 한다
            if (!IsValidCaseUniq("계정명", "name", _dtRow, false, true, _saveMode, "", false, false)) { return false; }

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code)) { return false; }


            // Each entry gives a referencing table, its column that holds this code, and a display
            // label. An account still used in cashbook.acntcode cannot be deleted.
            string[,] foreignTable = new string[,]
            {
                { "cashbook", "acntcode", "경비관리"},
            };

            if (!IsOkForeignKeyChecks(_code, foreignTable, true)) { return false; }

            return true;
        }

        //6. 체인지 데이타
        //사용하지 않는 경우 base만 리턴하도록
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            DataRow drRow = base.GetNewRow(_dtTable);
            // New rows start in section 1. GetFillComboBoxDataWithParam filters on the same column
            // using the BizMode integer value.
            drRow["section"] = 1; // default: 업무#1
            return drRow;
        }

        // 7. Find 선언 
        // BaseBoxEditText에서 IFindBox를 상속받아 FindBox 형식으로 등록해주면 됨.

        //d. 코드를 입력하고엔터를 쳤을 때 코드에 해당되는 '계정명'을 찾기 위해 호출
        public static string GetName(string _code, Database _db)
        {
            long codeValue;
            // Non-numeric input such as "12a" returns an empty string without querying. Parsing to
            // long also keeps the value in the SQL a plain number.
            if (!long.TryParse(_code, out codeValue)) { return string.Empty; }
            string sql = string.Format("SELECT name FROM {0} WHERE code = {1}", TABLE_NAME, codeValue);
            return _db.ExecuteScalar(sql, false);
        }

        //e. '계정명'입력을 위한 comboBox의 데이터를 채우기 위해 호출
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            // Lists every account, showing name, storing code, and ordered by code.
            return new FillComboBoxUtil.FillComboBoxData() { TableName = TABLE_NAME, ValueField = CODE_FIELD, DisplayField = "name", SqlOrderBy = CODE_FIELD };
        }

        //f. '계정명'입력을 위한 comboBox의 데이터를 채우기 위해 호출(업무구분 파라메터에 따른 계정명)
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataWithParam(BizMode _BizMode)
        {
            FillComboBoxUtil.FillComboBoxData fillComboBoxData = new FillComboBoxUtil.FillComboBoxData();
            fillComboBoxData.ValueField = CODE_FIELD;
            fillComboBoxData.DisplayField = "name";

            //업무구분
			String sql = "select code, name from cashbook_accounts";
            // The integer value of _BizMode picks the section, and accounts are sorted by name.
            // Because FullSql carries the whole query, TableName is left unset.
            sql += " WHERE `section` = " + ((int)_BizMode).ToString();            
            sql += " ORDER BY name";

            fillComboBoxData.FullSql = sql;
            return fillComboBoxData;
        }

        //g. 계정명에 의해서 구분이 되는 섹션코드를 얻기 위해 불러짐.
        public static string GetSection(string _code, Database _db)
        {
            string section = string.Empty;
            long codeValue;
            // Same guard as GetName: a non-numeric code gives an empty section. Otherwise the
            // section value is returned as text.
            if (!long.TryParse(_code, out codeValue)) { return section; }
            string sql = string.Format("SELECT section FROM {0} WHERE code = {1}", TABLE_NAME, codeValue);
            section = _db.ExecuteScalar(sql, false);
            return section;
        }

        //계정명을 찾는 BaseBoxEditText에서 작동.
        internal class DataFind : IFindBox
        {
            public System.Windows.Window GetFindWindow(object _parms)
            {
                return new CashBookAccountsFindWindow(_parms);
            }
            public Fenvonix.BaseClasses.FindWindowParamsBase GetFindParams()
            {
                return new CashBookAccountsFindWindow.Params("");
            }
            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                // The selected row must carry both code and name columns.
                _code = _dtRow[CODE_FIELD].ToString();
                _name = _dtRow["name"].ToString();
            }
            public string GetNameByCode(string _code, Database _db)
            {
                return CashBookAccountsTable.GetName(_code, _db);
            }
        }
    }
}
