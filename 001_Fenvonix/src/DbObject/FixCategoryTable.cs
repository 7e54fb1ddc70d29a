using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;
using ZalneVia.DB;
using Fenvonix.Modules;
using static Fenvonix.Modules.FillComboBoxUtil;

namespace Fenvonix.DbObject
{
	/// <summary>
	/// 정비분류표에 대한 입/출력, 참조, 체크 도구들...
	/// 다른 모듈들을 사용 할 수 있음.
	/// </summary>
	class FixCategoryTable : TableBase
	{
		const int CODE_MIN = 1;					// 정비분류 코드 최소값
		const int CODE_MAX = 999999999;          // 정비분류 코드 최대값

		/// <summary>
		/// 정비분류표 - 생성자
		/// </summary>
		public FixCategoryTable(Database _db)
			//: base(_db, "tabel명", "코드성 필드명", "자동증가 여부")
			: base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)
		{
		}

		/// <summary>
		/// 자료 추가하기 (main)
		/// </summary>
		/// <param name="_dtRow">삽입할 자료행</param>
		/// <param name="_isCheckedValidity">변수 유효성 미리 체크여부 설정</param>
		/// <returns>성공여부</returns>
		public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			// 유효성 검사
			if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
			{
				return false;
			}
			// 신규코드 채번
			int code = GetNewCode(_dtRow, CODE_MAX);
			// GetNewCode signals failure with zero or a negative value, so anything below 1 stops
			// the insert before any SQL is built.
			if (code <= 0)
			{
				return false;
			}
			// 정비분류표 삽입
			if (!InsertFixCategoryTable(_dtRow, code))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 정비분류표 삽입 처리 (main)
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <param name="_code"></param>
		/// <returns></returns>
		private bool InsertFixCategoryTable(DataRow _dtRow, int _code)
		{
			string sql = string.Empty;
			StringBuilder sqlValues = new StringBuilder();

			sql = "INSERT INTO fix_category (";
			sql += " code, parent_code, code2, name, lv, cate1_name, cate2_name, remarks";
			sql += " , data_created, data_creator, data_updater";
			sql += " ) VALUES (";

			m_db.InsertAppendN(sqlValues, _code);                               // code
			// A parent_code of 0 marks a first-level row and is written as SQL null instead of 0;
			// int.Parse throws if the column is DBNull or not numeric.
			if (int.Parse(_dtRow["parent_code"].ToString()) == 0)
			{
				m_db.InsertAppendN(sqlValues, "null");								// parent_code
			}
			else
			{
				m_db.InsertAppendN(sqlValues, _dtRow["parent_code"]);                   // parent_code
			}
			m_db.InsertAppendA(sqlValues, _dtRow["code2"]);							// code2
			m_db.InsertAppendA(sqlValues, _dtRow["name"]);                          // name
			m_db.InsertAppendN(sqlValues, _dtRow["lv"]);                            // lv
			m_db.InsertAppendA(sqlValues, _dtRow["cate1_name"]);                          // cate1_name
			m_db.InsertAppendA(sqlValues, _dtRow["cate2_name"]);                          // cate2_name
			m_db.InsertAppendA(sqlValues, _dtRow["remarks"]);						// remarks
			// NOW() goes through the numeric append so it reaches the SQL as an expression rather
			// than a quoted string.
			m_db.InsertAppendN(sqlValues, "NOW()");                                 // data_created
			m_db.InsertAppendN(sqlValues, _dtRow["data_creator"]);                      // data_creator
			m_db.InsertAppendN(sqlValues, _dtRow["data_updater"]);                      // data_updater

			// Closes the VALUES list opened in the column string; the appended values must match
			// the eleven listed columns in order.
			sqlValues.Append(")");

			sql += sqlValues.ToString();
			// 실행
			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 정비분류 수정하기 (main)
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <param name="_isCheckedValidity"></param>
		/// <returns></returns>
		public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			// 유효성 검사
			if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
			{
				return false;
			}
			// 정비분류표 수정
			if (!UpdateFixCategoryTable(_dtRow))
			{
				return false;
			}
			// 하위 정비분류 분류명 수정
			if (!UpdateFixCategoryItemTable(_dtRow))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 정비분류표 (main)
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <returns></returns>
		private bool UpdateFixCategoryTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			StringBuilder sqlValues = new StringBuilder();
			sql = "UPDATE fix_category SET ";
			#region sqlValues 필드값

			m_db.UpdateAppendA(sqlValues, _dtRow, "name");							// 정비분류명
			m_db.UpdateAppendA(sqlValues, _dtRow, "cate1_name");					// 정비1차분류명
			m_db.UpdateAppendA(sqlValues, _dtRow, "cate2_name");					// 정비2차분류명
			m_db.UpdateAppendA(sqlValues, _dtRow, "remarks");						// 비고
			m_db.UpdateAppendN(sqlValues, _dtRow, "data_updater");					// 수정자

			// The key is formatted in as it stands, unquoted, so it must hold a numeric code.
			sqlValues.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, _dtRow[MAST_TABLE_PK]);

			sql += sqlValues.ToString();
			#endregion sqlValues 필드값

			// 실행
			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 하위 정비분류의 분류명 수정하기 (main)
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <returns></returns>
		private bool UpdateFixCategoryItemTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			// lv compares as text: "0" is a first-level row, "1" second-level; any other level has
			// no children to rename and returns true.
			string lv = _dtRow["lv"].ToString();
			if (lv == "0")
			{// 1차 분류
				sql = "UPDATE fix_category SET ";
				// The where clause selects the grandchildren (children of the children) and,
				// through union all, the direct children of this code; the derived table "a" wraps
				// the subquery so the same table can be updated while it is read.
				string where = string.Empty;
				where = "  where ";
				where += " code in ( ";
				where += " select a.code from ( ";
				where += " select code from fix_category ";
				where += " where ";
				where += " parent_code in ( ";
				where += " select code from fix_category ";
				where += " where  ";
				where += " code in (select code from fix_category ";
				where += " where ";
				where += " parent_code = {0})) ";
				where += " union all ";
				where += " select code from fix_category ";
				where += " where ";
				where += " code in (select code from fix_category ";
				where += " where ";
				where += " parent_code = {0})) a) ";

				StringBuilder updateFields = new StringBuilder();
				// Backslashes are doubled and single quotes doubled so the name stays inside the
				// quoted literal.
				updateFields.AppendFormat(" {0} = '{1}'", "cate1_name", _dtRow["name"].ToString().Replace("\\", "\\\\").Replace("'", "''"));
				// The where text is used as the format string, so both {0} placeholders take this
				// row's code.
				updateFields.AppendFormat(where, _dtRow[MAST_TABLE_PK]);
				sql += updateFields.ToString();
				// 실행
				if (m_db.ExecuteNonQuery(sql) < 0)
				{
					return false;
				}
			}
			else if (lv == "1")
			{ // 2차 분류
				string sql1 = string.Empty;
				sql1 = "UPDATE fix_category SET ";
				StringBuilder updateFields1 = new StringBuilder();
				// A second-level rename only touches its direct children, whose cate2_name copies
				// the parent's name.
				updateFields1.AppendFormat(" {0} = '{1}'", "cate2_name", _dtRow["name"].ToString().Replace("\\", "\\\\").Replace("'", "''"));
				updateFields1.AppendFormat(" WHERE {0}={1}", "parent_code", _dtRow[MAST_TABLE_PK]);
				sql1 += updateFields1.ToString();
				// 실행
				if (m_db.ExecuteNonQuery(sql1) < 0)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 자료 삭제하기 (main) KeyField값을 키로 하여 삭제
		/// </summary>
		/// <param name="_code">삭제 대상 코드</param>
		/// <param name="_isCheckedValidity">변수 유효성 미리 체크여부 설정</param>
		/// <returns>성공여부</returns>
		public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
		{
			// 유효성 검사
			if (!_isCheckedValidity && !IsValidDelete(_code))
			{
				return false;
			}

			// 삭제작업 시작
			if (m_db.ExecuteDeleteN(MAST_TABLE_NAME, MAST_TABLE_PK, _code) <= 0)
			{
				MessageBox.Show("자료를 삭제 할 수 없습니다.\n" + "참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// 자료 삭제 가능성 체크 또는 FAIL메세지 (isDisplayMessage가 있음)
		/// </summary>
		/// <param name="_code">삭제 대상 코드</param>
		/// <returns>삭제가 가능할 땐 true, 삭제하면 안될 때 false</returns>
		public override bool IsValidDelete(string _code)
		{
			if (!base.IsValidDelete(_code))
			{
				return false;
			}

			// 분류코드 1은 시스템자료이기에, 삭제하지 못하게 막는다.
			if (_code == "1")
			{
				MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
				return false;
			}
			// Each row holds referencing table, referencing column and the screen name used in the
			// refusal message.
			string[,] searchTable = new string[,]
			{
				{ "fix_preset_m", "fix_cate_code", "정비등록관리" }
			};
			if (!base.IsOkForeignKeyChecks(_code, searchTable))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 입력값 검사하기 (main)
		/// </summary>
		/// <param name="_saveMode">SaveMode.ADDNEW or SaveMode.EDIT</param>
		/// <returns></returns>
		public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
		{
			// 기본 코드 체크
			if (!base.IsValidInput(_saveMode, _dtRow))
			{
				return false;
			}
			// MAX LENGTH 체크
			if (!IsValidFieldMaxLength(_dtRow))
			{
				return false;
			}

			if (!IsValidCaseRequired("정비분류명", "name", _dtRow))
			{
				return false;
			}
			// Name uniqueness is checked on both add and edit; the code checks below run only for
			// a new row carrying a preset code.
			if (!IsValidCaseUniq("정비분류명", "name", _dtRow, true, true, _saveMode, "", false, false))
			{
				return false;
			}

			#region AddNew / Edit
			if (_saveMode == SaveMode.ADDNEW)
			{
				#region AddNew Validity
				// A DBNull code means the number will be assigned by GetNewCode, so range and
				// uniqueness checks are skipped.
				if (_dtRow[KeyField] != DBNull.Value)
				{
					if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX))
					{
						return false;
					}
					if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", false, false))
					{
						return false;
					}
				}
				#endregion AddNew Validity
			}
			#endregion AddNew / Edit
			return true;
		}


		/// <summary>
		/// 최대 길이 체크 (sub)
		/// </summary>
		/// <param name="_dtRow">체크할 자료행</param>
		/// <returns>True/False</returns>
		private bool IsValidFieldMaxLength(DataRow _dtRow)
		{
			// 1. 코드 BARCODE는 MAX LENGTH 의미가 없음.

			if (!base.IsValidCaseMaxLength("정비명", "name", _dtRow, 50))		return false;	// 정비명
			if (!base.IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))		return false;	// 비고
			return true;
		}

		/// <summary>
		/// NewRow(신규행) 가져오기 (main)
		/// </summary>
		/// <param name="_dtTable"></param>
		/// <returns></returns>
		public override DataRow GetNewRow(DataTable _dtTable)
		{
			return base.GetNewRow(_dtTable);
		}


		/// <summary>
		/// 해당 코드의 분류명 가져오기 (main)
		/// </summary>
		/// <param name="_code"></param>
		/// <param name="_db"></param>
		/// <returns></returns>
		public static string GetName(string _code, Database _db)
		{
			long code;
			if (!long.TryParse(_code, out code))
			{
				return string.Empty;
			}
			// code comes from long.TryParse, so only a number reaches the SQL text; non-numeric
			// input returns an empty string without a query.
			string sql = string.Format(@"select name from {0} where code = {1}", MAST_TABLE_NAME, code);
			return _db.ExecuteScalar(sql, false);
		}

		/* 콤보박스 자료 읽어오기 (main) */
		/// <summary>
		/// 각종 콤보박스에 자료 읽어오기
		/// </summary>
		/// <returns></returns>
		public static FillComboBoxData GetFillComboBoxData()
		{
			FillComboBoxData fillData = new FillComboBoxData();
			string sql = string.Empty;

			sql = " select ";
			sql += " case lv ";
			// code2 is read as three 3-character segments, one per level: a first-level row shows
			// its first 3 characters, a second-level row its first 6, a third-level row all of
			// them. For code2 "001002003" at level 2 the label is "    003 name".
			sql += " when 0 then left(code2,3) ";
			sql += " when 1 then left(code2,6) ";
			sql += " when 2 then code2 ";
			sql += " else ";
			sql += " code2 ";
			sql += " end as code2_sub, ";

			sql += " case lv  ";
			sql += " when 0 then concat(left(code2,3),' ',name) ";
			sql += " when 1 then concat('  ',mid(code2,4,3),' ',name) ";
			sql += " when 2 then concat('    ',right(code2,3),' ',name)  ";
			sql += " else  ";
			sql += " name ";
			sql += " end as name ";
			sql += " from fix_category ";

			// Sorting on the first 6 characters and then lv places each parent before its
			// children, so the list reads as an indented tree.
			sql += " ORDER BY substring(code2, 1, 6), lv, substring(code2, 7, 9) ";

			fillData.FullSql = sql;
			fillData.ValueField = "code2_sub";
			fillData.DisplayField = "name";

			return fillData;
		}

		/* lv 값을 넘겨주면 lv 별 콤보박스를 리턴 시켜준다. */
		public static FillComboBoxData GetFillComboBoxData(int _lv)
		{
			FillComboBoxData fillData = new FillComboBoxData();

			string sql = " SELECT * ";
			sql += "FROM ";
			sql += "fix_category AS a ";
			sql += "WHERE lv = " + _lv.ToString();

			fillData.FullSql = sql;
			fillData.ValueField = "code2";
			fillData.DisplayField = "name";
			fillData.SqlOrderBy = "code2";

			return fillData;
		}

		/* 최소값 넘겨주는 함수 */
		public static string GetCateGoryMinValue()
		{
			string strsql = string.Empty;
			string ret = "-1";

			DataTable dt = null;
			strsql = "";
			strsql += " select ";
			// -1 comes back when no third-level row exists; the same -1 is returned when the query
			// yields no table.
			strsql += " ifnull(min(code),-1) as ret ";
			strsql += " from fix_category ";
			strsql += " where ";
			strsql += " lv = 2 ";

			dt = GVar.Db.GetDataTable(strsql, true, false);
			if (dt == null)
			{
				return ret;
			}

			if (dt.Rows.Count == 1)
			{
				ret = dt.Rows[0]["ret"].ToString();
			}

			return ret;
		}
		/* 지점별 정비분류 리스트 보기 */
		public static FillComboBoxData GetFillComboBoxData_OfficePCategory(bool bOfficeXP = true, int _iOcode = -1)
		{
			// iStatus is fixed at 0, so the branch below always lists every third-level category
			// and bOfficeXP and iOcode have no effect on the SQL.
			int iStatus = 0; // 0 이 DB 처음상태입니다

			int iOcode;
			if (_iOcode == -1)
			{
				iOcode = GVar.LoginUser.OfficeCode;
			}
			else
			{
				iOcode = _iOcode;
			}
			FillComboBoxData fillData = new FillComboBoxData();

			string sql = "";

			if (iStatus != 0)
			{
				sql = "SELECT ";
				sql += "p.code as code, p.name as name ";
				sql += "FROM ";
				sql += "fix_category AS p ";
				sql += "INNER JOIN office_x_fix_category AS x ";
				sql += "ON p.code = x.prod_cate_code ";
				sql += "WHERE lv = 2 AND x.ocode = " + iOcode.ToString();
			}
			else
			{
				sql = "SELECT ";
				sql += "code, name ";
				sql += "FROM ";
				sql += "fix_category AS p ";
				sql += "WHERE lv = 2";
			}

			fillData.FullSql = sql;
			fillData.DisplayField = "name";
			fillData.ValueField = MAST_TABLE_PK;
			fillData.SqlOrderBy = "p.code2 asc";
			return fillData;
		}

		public static FillComboBoxData GetFillComboBoxData_AllPCategory(int _iOcode = -1)
		{

			// iOcode stays -1 when a caller passes a code, and it is not used in the query.
			int iOcode = -1;
			if (_iOcode == -1)
			{
				iOcode = GVar.LoginUser.OfficeCode;
			}
			FillComboBoxData fillData = new FillComboBoxData();

			string sql = "";
			sql = " select code, lv";
			sql += " , case lv  ";
			sql += " when 0 then concat(left(code2,3),' ',name) ";
			sql += " when 1 then concat('  ',mid(code2,4,3),' ',name) ";
			sql += " when 2 then concat('    ',right(code2,3),' ',name)  ";
			sql += " else  ";
			sql += " name ";
			sql += " end as name ";
			sql += " from fix_category ";
			// A blank sort value is treated as 999 so unsorted rows fall after numbered ones
			// within the same parent and level.
			sql += " ORDER BY substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";

			fillData.FullSql = sql;
			fillData.ValueField = MAST_TABLE_PK;
			fillData.DisplayField = "name";

			return fillData;
		}
		//////////////////////////////////////////////////////////////////////////
		/* Code Values */
		private const string MAST_TABLE_NAME = "fix_category";
		private const string MAST_TABLE_PK = "code";

		/// <summary>
		/// 정비분류 찾기 창
		/// </summary>
		internal class DataFind : BaseClasses.IFindBox
		{
			public Window GetFindWindow(Object _parms)
			{
				return new CategoryFindWindow(_parms);
			}
			public BaseClasses.FindWindowParamsBase GetFindParams()
			{
				return new CategoryFindWindow.Params("");
			}
			public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
			{
				_code = _dtRow[MAST_TABLE_PK].ToString();
				_name = _dtRow["name"].ToString();
			}
			public string GetNameByCode(string _code, Database _db)
			{
				return FixCategoryTable.GetName(_code, _db);
			}
		}
	}
}
