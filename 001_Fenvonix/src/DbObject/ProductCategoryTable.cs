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
	/// 부품분류표에 대한 입/출력, 참조, 체크 도구들...
	/// 다른 모듈들을 사용 할 수 있음.
	/// </summary>
	class ProductCategoryTable : TableBase
	{
		const int CODE_MIN = 1;					// 부품분류 코드 최소값
		const int CODE_MAX = 999999999;          // 부품분류 코드 최대값

		/// <summary>
		/// 부품분류표 - 생성자
		/// </summary>
		public ProductCategoryTable(Database _db)
			//: base(_db, "tabel명", "코드성 필드명", "자동증가 여부")
			: base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)		// product_category, code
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
			// Anything below 1 from GetNewCode means no code could be assigned, and the insert
			// stops.
			if (code <= 0)
			{
				return false;
			}
			// 부품분류 정보 삽입
			if (!InsertProdductCategoryTable(_dtRow, code))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 부품분류 정보 삽입 
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <param name="_code"></param>
		/// <returns></returns>
		private bool InsertProdductCategoryTable(DataRow _dtRow, int _code)
		{
			string sql = string.Empty;
			StringBuilder sqlValues = new StringBuilder();

			sql = "INSERT INTO product_category (";
			sql += " code, parent_code, code2, name, lv, cate1_name, cate2_name, remarks";
			sql += " , data_created, data_creator, data_updater";
			sql += " , sort";
			sql += " ) VALUES (";

			m_db.InsertAppendN(sqlValues, _code);                               // code
			// A parent_code of 0 is stored as null for first-level rows; int.Parse throws on
			// DBNull or non-numeric text.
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
			m_db.InsertAppendN(sqlValues, "NOW()");                                 // data_created
			m_db.InsertAppendN(sqlValues, _dtRow["data_creator"]);                      // data_creator
			m_db.InsertAppendN(sqlValues, _dtRow["data_updater"]);                      // data_updater
			// sort is appended as quoted text, matching the empty-string test used in the ORDER BY
			// queries.
			m_db.InsertAppendA(sqlValues, _dtRow["sort"]);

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
		/// 부품분류 수정하기 (main)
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
			// 부품분류표 수정
			if (!UpdateProductCategoryTable(_dtRow))
			{
				return false;
			}
			// 하위 부품분류 분류명 수정
			if (!UpdateProductCategoryItemTable(_dtRow))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 부품분류표 데이터 수정 (main)
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <returns></returns>
		private bool UpdateProductCategoryTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			StringBuilder sqlValues = new StringBuilder();
			sql = "UPDATE product_category SET ";
			#region sqlValues 필드값

			m_db.UpdateAppendA(sqlValues, _dtRow, "name");							// 부품분류명
			m_db.UpdateAppendA(sqlValues, _dtRow, "cate1_name");					// 1차분류명
			m_db.UpdateAppendA(sqlValues, _dtRow, "cate2_name");					// 2차분류명
			m_db.UpdateAppendA(sqlValues, _dtRow, "remarks");						// 비고
			m_db.UpdateAppendN(sqlValues, _dtRow, "data_updater");					// 수정자
			m_db.UpdateAppendA(sqlValues, _dtRow, "sort");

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
		/// 하위 부품분류의 분류명 수정하기 (main)
		/// </summary>
		/// <param name="_dtRow"></param>
		/// <returns></returns>
		private bool UpdateProductCategoryItemTable(DataRow _dtRow)
		{
			string sql = string.Empty;
			string lv = _dtRow["lv"].ToString();
			if (lv == "0")
			{// 1차 분류
				sql = "UPDATE product_category SET ";
				// Matches the grandchildren and, via union all, the direct children; the derived
				// table "a" lets the same table be both read and updated.
				string where = string.Empty;
				where = "  where ";
				where += " code in ( ";
				where += " select a.code from ( ";
				where += " select code from product_category ";
				where += " where ";
				where += " parent_code in ( ";
				where += " select code from product_category ";
				where += " where  ";
				where += " code in (select code from product_category ";
				where += " where ";
				where += " parent_code = {0})) ";
				where += " union all ";
				where += " select code from product_category ";
				where += " where ";
				where += " code in (select code from product_category ";
				where += " where ";
				where += " parent_code = {0})) a) ";
				StringBuilder updateFields = new StringBuilder();
				// Backslashes and single quotes are doubled so the name cannot end the quoted
				// literal early.
				updateFields.AppendFormat(" {0} = '{1}'", "cate1_name", _dtRow["name"].ToString().Replace("\\", "\\\\").Replace("'", "''"));
				updateFields.AppendFormat(where, _dtRow[MAST_TABLE_PK]);
				sql += updateFields.ToString();
				// 실행
				if (m_db.ExecuteNonQuery(sql) < 0)
				{
					return false;
				}
			}
			else if (_dtRow["lv"].ToString() == "1")
			{ // 2차 분류
				string sql1 = string.Empty;
				sql1 = "UPDATE product_category SET ";
				StringBuilder updateFields1 = new StringBuilder();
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

			// Listing product_category.parent_code blocks deletion of a category that still has
			// child categories.
			string[,] searchTable = new string[,]
			{
				{"product_m", "prod_cate_code", "부품관리"},
				{"product_category", "parent_code", "부품분류" },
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

			if (!IsValidCaseRequired("부품분류명", "name", _dtRow))
			{
				return false;
			}

			if (!IsValidCaseUniq("부품분류명", "name", _dtRow, true, true, _saveMode, "", false, false))
			{
				return false;
			}

			#region AddNew / Edit
			if (_saveMode == SaveMode.ADDNEW)
			{
				#region AddNew Validity
				// A DBNull code is assigned later by GetNewCode, so only a preset code is range-
				// and uniqueness-checked.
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
			if (!base.IsValidCaseMaxLength("부품명", "name", _dtRow, 50))		return false;	// 부품명
			if (!base.IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))		return false;	// 비고
			// sort is capped at 3 characters, keeping it within the 999 used as the fallback for
			// blank values.
			if (!base.IsValidCaseMaxLength("정렬순서", "sort", _dtRow, 3))		return false;	// 정렬순서
																							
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
			string sql = string.Format(@"select name from {0} where code = {1}", MAST_TABLE_NAME, code);
			return _db.ExecuteScalar(sql, false);
		}

		/* 콤보박스 가져오기 */
		public static FillComboBoxData GetFillComboBoxData()
		{
			FillComboBoxData fillData = new FillComboBoxData();

			var sql = "";

			sql = " select ";
			sql += " case lv ";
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

			sql += " from product_category ";
			// Sorting on the first 6 code2 characters and then lv keeps each parent above its
			// children; within a level, sort orders siblings, with blanks last as 999.
			sql += " ORDER BY substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";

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
			sql += "product_category AS a ";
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
			// Returns -1 when there are no third-level rows, or when the query returns no table.
			strsql += " ifnull(min(code),-1) as ret ";
			strsql += " from product_category ";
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
		/* 전체 부품분류 리스트 보기 */
		public static FillComboBoxData GetFillComboBoxData_AllPCategory()
		{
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

			sql += " from product_category ";
			sql += " ORDER BY substring(code2, 1, 6), lv, CAST(case when sort='' then 999 ELSE sort end AS unsigned), substring(code2, 7, 9) ";

			fillData.FullSql = sql;
			fillData.ValueField = MAST_TABLE_PK;
			fillData.DisplayField = "name";

			return fillData;
		}
		//////////////////////////////////////////////////////////////////////////
		/* Code Values */
		private const string MAST_TABLE_NAME = "product_category";
		private const string MAST_TABLE_PK = "code";

		/// <summary>
		/// 부품분류 찾기 창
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
				return ProductCategoryTable.GetName(_code, _db);
			}
		}
	}
}
