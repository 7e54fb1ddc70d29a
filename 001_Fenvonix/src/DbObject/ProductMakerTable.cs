using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data;
using ZalneVia.DB;
using ZalneVia;
using MjWpfControls;
using static Fenvonix.Modules.FillComboBoxUtil;

namespace Fenvonix.DbObject
{
	/// <summary>
	/// 부품메이커테이블
	/// 유효성체크, 참조체크 루틴 등등...
	/// </summary>
	class ProductMakerTable : TableBase
	{
		const string TABLE_NAME = "product_maker";
		const string CODE_FIELD = "code";
		const int CODE_MIN = 1;
		/// <summary>
		/// Maker codes run from 1 to 9999, a narrower range than the category tables use.
		/// </summary>
		const int CODE_MAX = 9999;
		#region GridComboBoxItems
		static DataTable m_dtGridComboBoxItems;
		static bool m_bComboItemsChanged = false;
		#endregion GridComboBoxItems

		/// <summary>
		/// 생성자
		/// </summary>
		public ProductMakerTable(Database _db)
			//: base(_db, "tabel명", "코드성 필드명", "자동증가 여부")
			: base(_db, TABLE_NAME, CODE_FIELD, true)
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
			int code = GetNewCode(_dtRow, CODE_MAX);//1~9999
			if (code <= 0)
			{
				return false;
			}

			// 쿼리 생성
			StringBuilder sqlValues = new StringBuilder();
			string sql = string.Format("INSERT INTO {0} (code, name, remarks, data_created, data_creator, data_updater) VALUES (", TableName);
			// 필드값 영역
			m_db.InsertAppendN(sqlValues, code);									// code
			m_db.InsertAppendA(sqlValues, _dtRow["name"]);							// name
			m_db.InsertAppendA(sqlValues, _dtRow["remarks"]);						// remarks
			m_db.InsertAppendN(sqlValues, "NOW()");									// data_created
			m_db.InsertAppendN(sqlValues, _dtRow["data_creator"]);					// data_creator
			m_db.InsertAppendN(sqlValues, _dtRow["data_updater"]);					// data_updater

			sqlValues.Append(")");	// values값을 닫아 준다.
			// 필드값 영역 끝

			sql += sqlValues.ToString();

			// 실행
			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 자료 수정하기 (main)
		/// </summary>
		/// <param name="_dtRow">수정할 자료행</param>
		/// <param name="_isCheckedValidity">변수 유효성 미리 체크여부 설정</param>
		/// <returns>성공여부</returns>
		public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			// 유효성 검사
			if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
			{
				return false;
			}

			// 쿼리 생성
			StringBuilder sqlValues = new StringBuilder();
			string sql = string.Format("UPDATE {0} SET ", TableName);
			// 필드값 영역
			m_db.UpdateAppendA(sqlValues, _dtRow, "name");							// name
			m_db.UpdateAppendA(sqlValues, _dtRow, "remarks");						// remarks
			m_db.UpdateAppendN(sqlValues, _dtRow, "data_updater");					// data_updater
			sqlValues.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);	// where
			// 필드값 영역 끝

			sql += sqlValues.ToString();

			// 실행
			if (m_db.ExecuteNonQuery(sql) <= 0)
			{
				return false;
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

			// Product rows pointing to this maker are deleted first, before the maker row itself;
			// the result of this call is ignored.
			m_db.ExecuteDeleteN("product_m", "maker_code", _code);

			// 삭제작업 시작
			if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
			{
				MessageBox.Show("자료를 삭제 할 수 없습니다.\n" + "참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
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
			if (!base.IsValidInput(_saveMode, _dtRow)) return false;

			if (!IsValidCaseRequired("메이커명", "name", _dtRow)) return false;
			if (!IsValidCaseMaxLength("메이커명", "name", _dtRow, 50)) return false;
			if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
			if (!IsValidCaseUniq("메이커명", "name", _dtRow, false, true, _saveMode, "", false, false)) return false;

			#region AddNew / Edit
			if (_saveMode == SaveMode.ADDNEW)
			{
				#region AddNew Validity
				if (_dtRow[KeyField] != DBNull.Value)
				{
					if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
					if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", false, false)) return false;
				}
				#endregion AddNew Validity
			}
			else if (_saveMode == SaveMode.EDIT)
			{
				#region Edit Validity
				// 0은 시스템자료이기에 수정 불가함.
				if (Convert.ToString(_dtRow[KeyField]) == "0")
				{
					LastInvalidErrCode = InvalidErrorType.SYSTEM_DATA;
					LastInvalidErrMessage = "시스템의 기본 자료이므로 수정할 수 없습니다.";
					LastInvalidErrField = KeyField;

					return false;
				}
				#endregion Edit Validity
			}
			#endregion AddNew / Edit

			return true;
		}

		/// <summary>
		/// 삭제 검사 (main)
		/// </summary>
		/// <param name="_code">삭제대상코드</param>
		/// <returns>삭제가능 : true, 삭제불가 : false</returns>
		public override bool IsValidDelete(string _code)
		{
			if (!base.IsValidDelete(_code)) return false;
			
			// Code 0 is the built-in maker row and can never be deleted.
			if (_code == "0")
			{
				MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
				return false;
			}

			string[,] searchTable = new string[,]
			{ 
				{"product_m","maker_code", "부품"}
			};

			// The extra true argument changes how the foreign-key check runs compared with the
			// category tables.
			if (!base.IsOkForeignKeyChecks(_code, searchTable, true)) return false;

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
		/// 각종 콤보박스에 자료 읽어오기
		/// </summary>
		/// <returns></returns>
		public static FillComboBoxData GetFillComboBoxData()
		{
			FillComboBoxData fillData = new FillComboBoxData();

			// 정렬방식선택
			int iReadOrder = int.Parse(GVar.ConfigPC.GetValue("부품메이커정렬", "0"));

			string fullSql = "SELECT 0 AS torder, code, name as real_name, ";
			
			fullSql += " CONCAT('[', code, '] ', name) AS name ";
			fullSql += " FROM product_maker ";
			fullSql += " WHERE ";
			// Code 0 gets torder 0 so ORDER BY 1 always keeps it at the top, whatever the chosen
			// sort.
			fullSql += " code = 0 UNION ALL ";

			fullSql += " SELECT 1 AS torder, code, name as real_name, ";

			fullSql += " CONCAT('[', code, '] ', name) AS name ";
			fullSql += " FROM product_maker ";
			fullSql += " WHERE ";
			fullSql += " code <> 0 ";
			if(iReadOrder == 0)
			{
				fullSql += " ORDER BY 1, code ";
			}
			else
			{
				fullSql += " ORDER BY 1, real_name ";
			}
			

			fillData.FullSql = fullSql;
			fillData.ValueField = CODE_FIELD;
			fillData.DisplayField = "name";

			return fillData;
		}

		/// <summary> (main)
		/// 그리드 콤보박스에 관한 임시자료테이블을 생성해서 리턴 <br />
		/// 프로그램 시작 또는 DataRefresh 시에 DELETE해야 한다.
		/// </summary>
		/// <param name="_db"></param>
		/// <returns></returns>
		public static DataTable GetGridComboBoxItemsName(Database _db)
		{
			// The table is cached in a static field and rebuilt only when it is missing or marked
			// as changed.
			if (m_dtGridComboBoxItems == null || m_bComboItemsChanged)
			{
				if (m_bComboItemsChanged)
				{
					// 재생성시 기존의 리소스를 해제해준다.
					if (m_dtGridComboBoxItems != null)
						m_dtGridComboBoxItems.Dispose();

					// The flag is cleared before the reload, so a failed query leaves the cache
					// holding whatever GetDataTable returned.
					m_bComboItemsChanged = false;
				}

				StringBuilder sql = new StringBuilder();

				sql.Append("SELECT code, name FROM product_maker");
				sql.Append(" ORDER BY code");

				m_dtGridComboBoxItems = _db.GetDataTable(sql.ToString(), true, false);
			}

			return m_dtGridComboBoxItems;
		}
	}
}
