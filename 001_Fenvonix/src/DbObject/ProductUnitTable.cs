/*
 * Reads and writes the product unit table through the TableBase base. Insert, update and delete
 * each validate first unless the caller says validation already ran, then build their SQL through
 * the database append helpers. Validation adds unit-name rules, code range and uniqueness on top
 * of the base checks, and code 0 can be neither edited nor deleted. Two static helpers serve
 * outside callers: one describes the table for combo-box filling, and one registers a unit name on
 * the fly through the global database.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalneVia;
using ZalneVia.DB;
using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 상품 단위 자료를 다루기 위한 모든 메소드를 포함함
    /// </summary>
    class ProductUnitTable : TableBase
    {
        private const string TABLE_NAME = "product_unit";     // 상품단위 테이블명
        private const string CODE_FIELD = "code";             // 코드 필드
        /// <summary>
        /// This range is checked when a code is typed in on insert, and CODE_MAX is the upper limit
        /// passed to GetNewCode. UnitAdd does not use either bound.
        /// </summary>
        private const int CODE_MIN = 1;                       // 코드값의 범위는 1부터
        private const int CODE_MAX = 9999;                    // 코드값의 범위는 9999까지

        public ProductUnitTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD,true)
        {
        }

        /// <summary>
        /// Inserts with a generated code, not the row's own key value. GetNewCode picks a code up
        /// to CODE_MAX, and a result of 0 or less aborts the insert. The value order must match the
        /// column list in sSqlHead.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            const string sSqlHead = "INSERT INTO {0} (code, name, remarks, use_stop_yn, data_created, data_creator, data_updater) VALUES (";
            string sSql;
            StringBuilder sbSql;
            int iNewCode;

            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.ADDNEW, _dtRow))
                    return false;
            }

            iNewCode = GetNewCode(_dtRow, CODE_MAX);   // 새로 추가되었을 때 사용할 코드를 얻어온다.
            if (iNewCode <= 0) return false;

            sbSql = new StringBuilder();
            sSql = string.Format(sSqlHead, TableName);

            m_db.InsertAppendN(sbSql, iNewCode);
            m_db.InsertAppendA(sbSql, _dtRow["name"]);
            m_db.InsertAppendA(sbSql, _dtRow["remarks"]);
            m_db.InsertAppendN(sbSql, _dtRow["use_stop_yn"]);
            // Passed through the numeric appender so NOW() reaches the SQL unquoted and the
            // database stamps the creation time.
            m_db.InsertAppendN(sbSql, "NOW()");
            m_db.InsertAppendN(sbSql, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbSql, _dtRow["data_updater"]);
            sbSql.Append(")");
            sSql += sbSql.ToString();

            if (m_db.ExecuteNonQuery(sSql) <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Updates only name, remarks, use_stop_yn and data_updater. The code and creation fields
        /// are never changed here.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            const string sSqlHead = "UPDATE {0} SET ";
            string sSql;
            StringBuilder sbSql;

            if (!_isCheckedValidity)
            {
                if (!IsValidInput(SaveMode.EDIT, _dtRow))
                    return false;
            }

            sbSql = new StringBuilder();
            sSql = string.Format(sSqlHead, TableName);

            m_db.UpdateAppendA(sbSql, _dtRow, "name");
            m_db.UpdateAppendA(sbSql, _dtRow, "remarks");
            m_db.UpdateAppendN(sbSql, _dtRow, "use_stop_yn");
            m_db.UpdateAppendN(sbSql, _dtRow, "data_updater");

            // The key value is written unquoted, relying on the code being numeric.
            sbSql.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
            sSql += sbSql.ToString();

            if (m_db.ExecuteNonQuery(sSql) <= 0)
                return false;

            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity)
            {
                if (!IsValidDelete(_code))
                    return false;
            }

            // Zero affected rows counts as failure. The message box is shown here, and the caller
            // only receives false.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false at the first failing check after the base checks. The name is required, at
        /// most 50 characters and unique, and remarks are at most 100 characters.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
                return false;

            #region 입력값 검증

            if (!IsValidCaseRequired("단위명", "name", _dtRow)) return false;
            if (!IsValidCaseMaxLength("단위명", "name", _dtRow, 50)) return false;
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
            if (!IsValidCaseUniq("단위명", "name", _dtRow, false, true, _saveMode)) return false;

            if (_saveMode == SaveMode.ADDNEW)
            {
                if (_dtRow[KeyField] != DBNull.Value) // Key값을 직접 입력한 경우 넘어감.
                {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) return false;
                }
            }
            else if (_saveMode == SaveMode.EDIT)
            {
                // Code 0 is a system row: it can be edited nowhere and deleted nowhere (see
                // IsValidDelete). The check compares the key's text form with "0", whatever its
                // stored type.
                if (Convert.ToString(_dtRow[KeyField]) == "0")
                {
                    LastInvalidErrCode = TableBase.InvalidErrorType.SYSTEM_DATA;
                    LastInvalidErrMessage = "시스템의 기본 자료이므로 수정할 수 없습니다.";
                    LastInvalidErrField = KeyField;
                    return false;
                }
            }

            #endregion

            return true;
        }


        /// <summary>
        /// Adds the code 0 guard after the base delete checks. The message is shown directly to the
        /// user.
        /// </summary>
        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code))
                return false;

            if (_code == "0")
            {
                System.Windows.MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }

            return true;
        }


        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        /// <summary>
        /// FillComboBoxUtil에서 사용하기 위해 FillComboBoxData를 미리 설정해 놓는다.
        /// </summary>
        /// <returns></returns>
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            // 단위 테이블의 코드와 명칭 필드, 테이블 명을 명시하여 comboBox에 사용할 데이터를 만든다.
            FillComboBoxUtil.FillComboBoxData oData = new FillComboBoxUtil.FillComboBoxData
            {
                TableName = TABLE_NAME,
                ValueField = CODE_FIELD,
                DisplayField = "name",
                SqlSelect = "CONCAT('[', code, '] ', name) AS name",
                SqlOrderBy = CODE_FIELD
            };
            // Display text combines code and name, e.g. code 3 named EA shows as "[3] EA". The
            // selected value stays the bare code, and entries are ordered by code.
            return oData;
        }

        /// <summary>
        /// 코드 없는 단위를 단위 테이블에 임의로 등록한다.
        /// </summary>
        /// <returns></returns>
        public static bool UnitAdd(string sUnit)
        {
            // Returns true only when the name was absent and an insert was issued; an empty or
            // existing name returns false. The code comes from GetNextSeq rather than GetNewCode,
            // so CODE_MAX and the validation rules are not applied. Only code, name and
            // data_created are set.
            if (sUnit == string.Empty) return false;

            string sSql;
            sSql = " SELECT code, name FROM product_unit where name = '" + EscapeSql(sUnit) + "'";

            if (GVar.Db.GetDataTable(sSql, true).Rows.Count == 0)
            {

                int iNewCode = GVar.Db.GetNextSeq(TABLE_NAME, CODE_FIELD);

                sSql = " INSERT INTO product_unit ( code, name, data_created) VALUES (";
                sSql += iNewCode.ToString() + ", '" + EscapeSql(sUnit) + "', NOW() )";
                GVar.Db.ExecuteNonQuery(sSql);

                return true;
            }

            return false;
        }

        /// <summary>
        /// SQL 문자열 안에 넣을 값의 작은따옴표를 이스케이프한다.
        /// </summary>
        private static string EscapeSql(string _value)
        {
            // Applies the same quote doubling as Options.EscapeSql, used for the unit name in
            // UnitAdd.
            return _value == null ? _value : _value.Replace("'", "''");
        }
    }
}
