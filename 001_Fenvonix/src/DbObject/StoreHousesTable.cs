/*
 * Manages storehouse records: validated insert, update and delete, plus lookups that other screens
 * use to name or pick a storehouse. An insert writes the storehouse row and then a link row in
 * office_x_storehouse that ties it to an office. Names are kept in a shared MemoryCache dictionary
 * under "StoreHousesTable.Names", which GetName fills and extends and UpdateRow corrects after a
 * rename. Static helpers build combo-box SQL, find an office's first visible storehouse with a
 * 30-second cache, and DataFind adapts the table to the find-window interface.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Caching;
using System.Text;
using System.Windows;

using Fenvonix.BaseClasses;
using static Fenvonix.Modules.FillComboBoxUtil;

using ZalneVia.DB;

namespace Fenvonix.DbObject
{
	class StoreHousesTable : TableBase
	{
		const string TABLE_NAME = "storehouses";
		const string CODE_FIELD = "code";
		
		/// <summary>
		/// Allowed range for a code typed in by hand on insert; IsValidInput enforces it, and the
		/// same upper bound is passed to GetNewCode.
		/// </summary>
		const int CODE_MIN = 1;
		const int CODE_MAX = 9999;
		
		/// <summary>
		/// One-shot office override for the next insert: -1 means link the new storehouse to the
		/// logged-in user's office, while any other value is used once and then reset to -1 by
		/// InsertXOffice.
		/// </summary>
		public int Office_code = -1;

		public StoreHousesTable(Database _db)
			: base(_db, TABLE_NAME, CODE_FIELD, true)
		{ }

		/// <summary>
		/// When _isCheckedValidity is true the caller has already validated, so validation is
		/// skipped. The storehouse row is written before its office link, and the first failing
		/// step makes the method return false.
		/// </summary>
		public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity)
				if (!IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

			if(!InsertStorehouses(_dtRow)) return false;
			if(!InsertXOffice(_dtRow)) return false;

			return true;
		}

		bool InsertStorehouses(DataRow _dtRow)
		{
			// A result of zero or less means no code could be assigned, and nothing is inserted.
			int nNewCode = GetNewCode(_dtRow, CODE_MAX);
			if (nNewCode <= 0) return false;

			string sql;
			StringBuilder sbValues = new StringBuilder();

			// The column list and the values appended below must stay in the same order;
			// store_cate_code is added to both only when AddonStoreGroup is on, which keeps the
			// counts equal.
			sql ="INSERT INTO storehouses (code, name, zipcode, addr_m, addr_d, telno, faxno, hpno, hidden, ";
			if (GVar.ConfigDB.AddonStoreGroup)
			{
				sql += " store_cate_code,";
			}
			sql += " remarks, data_created, data_creator, data_updater " +
				") VALUES (";
			m_db.InsertAppendN(sbValues, nNewCode);
			m_db.InsertAppendA(sbValues, _dtRow["name"]);
			m_db.InsertAppendA(sbValues, _dtRow["zipcode"]);
			m_db.InsertAppendA(sbValues, _dtRow["addr_m"]);
			m_db.InsertAppendA(sbValues, _dtRow["addr_d"]);
			m_db.InsertAppendA(sbValues, _dtRow["telno"]);
			m_db.InsertAppendA(sbValues, _dtRow["faxno"]);
			m_db.InsertAppendA(sbValues, _dtRow["hpno"]);
			m_db.InsertAppendN(sbValues, _dtRow["hidden"]);
			if(GVar.ConfigDB.AddonStoreGroup)
			{
				m_db.InsertAppendN(sbValues, _dtRow["store_cate_code"]);
			}
			m_db.InsertAppendA(sbValues, _dtRow["remarks"]);
			// data_created is stamped from the database clock; data_updater is taken from the row
			// like data_creator.
			m_db.InsertAppendN(sbValues, "NOW()");
			m_db.InsertAppendN(sbValues, _dtRow["data_creator"]);
			m_db.InsertAppendN(sbValues, _dtRow["data_updater"]);

			sbValues.Append(")");

			sql += sbValues.ToString();

			if (m_db.ExecuteNonQuery(sql) <= 0) return false;

			return true;
		}

		/// <summary>
		/// Reads the storehouse code back from the row, so the row's code field must hold the
		/// inserted storehouse's code when this runs.
		/// </summary>
		bool InsertXOffice(DataRow _dtRow)
		{
			string sql;
			StringBuilder sbValues = new StringBuilder();
			sql = "INSERT INTO office_x_storehouse (ocode, scode) VALUES (";

			if (Office_code == -1)
			{ // -1 이라면 속한 office_code
				m_db.InsertAppendN(sbValues, GVar.LoginUser.OfficeCode);
			}
			else
			{ // -1이 아니면 창고을 추가 했을 때 modeless 대화분의 콤보박스에서 가져옴, insert 이후 (-1로 초기화)
				m_db.InsertAppendN(sbValues, Office_code);
				Office_code = -1;
			}

			m_db.InsertAppendN(sbValues, _dtRow[CODE_FIELD]);

			sbValues.Append(")");

			sql += sbValues.ToString();
			if (m_db.ExecuteNonQuery(sql) <= 0) return false;

			return true;
		}

		/// <summary>
		/// Only the listed columns are written; data_created and data_creator are left as they
		/// were. The row is matched on the key field.
		/// </summary>
		public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity)
				if (!IsValidInput(SaveMode.EDIT, _dtRow)) return false;

			string sql;
			StringBuilder sbBody = new StringBuilder();

			sql = "UPDATE storehouses SET ";

			// update구문 생성 후 값이 없으면 null 값을 넣는다.
			m_db.UpdateAppendA(sbBody, _dtRow, "name");
			m_db.UpdateAppendA(sbBody, _dtRow, "zipcode");
			m_db.UpdateAppendA(sbBody, _dtRow, "addr_m");
			m_db.UpdateAppendA(sbBody, _dtRow, "addr_d");
			m_db.UpdateAppendA(sbBody, _dtRow, "telno");
			m_db.UpdateAppendA(sbBody, _dtRow, "faxno");
			m_db.UpdateAppendA(sbBody, _dtRow, "hpno");
			m_db.UpdateAppendN(sbBody, _dtRow, "hidden");
			if(GVar.ConfigDB.AddonStoreGroup)
				m_db.UpdateAppendN(sbBody, _dtRow, "store_cate_code");
			m_db.UpdateAppendA(sbBody, _dtRow, "remarks");
			m_db.UpdateAppendN(sbBody, _dtRow, "data_updater");

			sbBody.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

			sql += sbBody.ToString();

			if (m_db.ExecuteNonQuery(sql) <= 0) return false;

			// After a successful update, the cached name map is corrected only when it is already
			// loaded, already holds this code, and the name has changed. Writing it back with Set
			// restarts the 10-minute expiry.
			ObjectCache cache = MemoryCache.Default;
			Dictionary<int, string> mapStorehouse = cache["StoreHousesTable.Names"] as Dictionary<int, string>;
			if (mapStorehouse != null)
			{
				string sNameOld;
				if (mapStorehouse.TryGetValue((int)_dtRow[KeyField], out sNameOld))
				{
					string sNameNew = _dtRow["name"].ToString();
					if (sNameOld != sNameNew)
					{
						mapStorehouse[(int)_dtRow[KeyField]] = sNameNew;
						CacheItemPolicy policy = new CacheItemPolicy();
						policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10);

						cache.Set("StoreHousesTable.Names", mapStorehouse, policy);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Link rows and current-stock rows for the storehouse are removed first. Only the count
		/// from deleting the storehouse row itself decides whether the transaction commits or is
		/// rolled back with an error message.
		/// </summary>
		public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity)
				if (!IsValidDelete(_code)) return false;

			//IsValidDelete에서 삭제 할 수 없는 관계가 있으면 거기서 빠져나가겠지만,
			//빠져나가지 않았다면! 확장창고 테이블은 자기가 꼭 지워줌.
			using (DbTransaction t = m_db.BeginTransaction())
			{
				m_db.ExecuteDeleteN("office_x_storehouse", "scode", _code);
				m_db.ExecuteDeleteN("stock_current", "scode", _code);

				if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
				{
					t.Rollback();
					MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
					return false;
				}
				t.Commit();
			}

			return true;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: base checks, required name, maximum
		/// lengths, zip code format, and unique name.
		/// </summary>
		public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
		{
			if (!base.IsValidInput(_saveMode, _dtRow)) return false;
			if (!IsValidCaseRequired("창고명", "name", _dtRow)) return false;
			if (!IsValidCaseMaxLength("창고명", "name", _dtRow, 70)) return false;
			if (!IsValidCaseMaxLength("우편번호", "zipcode", _dtRow, 7)) return false;
			if (!IsValidCaseMaxLength("주소동명", "addr_m", _dtRow, 150)) return false;
			if (!IsValidCaseMaxLength("주소번지", "addr_d", _dtRow, 100)) return false;
			if (!IsValidCaseMaxLength("전화번호", "telno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("팩스번호", "faxno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("휴대전화", "hpno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

			if (!IsValidFormat(ZalneVia.DataVerify.IsValidZipCode, "우편번호", "zipcode", _dtRow, true)) return false;

			if (!IsValidCaseUniq("창고명", "name", _dtRow, true, true, _saveMode, "", false)) return false;

			// 숨김- 창고가 담당자테이블에 있으면 숨김불가
			string[,] codaConnectors =
				{
					{"employees",	"scode",	"사원테이블"},
				};
			// Hiding is checked only when the row's hidden value prints as "True". A storehouse
			// still referenced by employees.scode cannot be hidden.
			if (_dtRow["hidden"].ToString() == "True")
				if (!IsOkHiddenChecks(_dtRow[CODE_FIELD].ToString(), codaConnectors)) return false;

			if (_saveMode == SaveMode.ADDNEW)
			{
				// A new row with no code is left for GetNewCode to number. A code given by hand
				// must lie in 1..9999 and must not already exist.
				if (_dtRow[KeyField] != DBNull.Value)
				{
					if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
					if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) return false;
				}
			}

			return true;
		}

		public override bool IsValidDelete(string _code)
		{
			if (!base.IsValidDelete(_code)) return false;
			// Storehouse code "1" can never be deleted, only edited.
			if (_code == "1")
			{
				MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
				return false;
			}

			// 외부키 체크
			string[,] codaConnectors =
            {
                {"buy_d", "scode", "매입전표"},
                {"employees", "scode", "사원테이블"},
                {"sale_d_prod", "scode", "정비전표"},
                {"stock_begin", "scode", "기초재고테이블"},
                {"stock_check", "scode", "재고실사테이블"},
                {"stock_edit", "scode", "재고조정테이블"},
            };
			// Deletion is refused while any of these tables still references the code through
			// scode.
			if (!IsOkForeignKeyChecks(_code, codaConnectors, true)) return false;

			return true;
		}

		public override DataRow GetNewRow(DataTable _dtTable)
		{
			return base.GetNewRow(_dtTable);
		}

		/// <summary>
		/// Looks up a storehouse name through the shared cache. On the first call the whole table
		/// is loaded through GVar.Db and cached for 10 minutes. Later misses query the single code
		/// through _db and add it to the map. An unknown code returns null, because TryGetValue
		/// sets its out value to null when the key is missing.
		/// </summary>
		public static string GetName(string _code, Database _db)
		{
			string sql;

			string sRetName = string.Empty;

			ObjectCache cache = MemoryCache.Default;
			Dictionary<int, string> mapStorehouse = cache["StoreHousesTable.Names"] as Dictionary<int, string>;
			if (mapStorehouse == null)
			{
				sql = string.Format("SELECT code, name FROM {0}", TABLE_NAME);
				DataTable dtTable = GVar.Db.GetDataTable(sql);

				mapStorehouse = new Dictionary<int, string>();
				foreach (DataRow drRow in dtTable.Rows)
				{
					// Assumes the code column is read as int; the cast and the int.Parse calls
					// below tie the cache keys to integer codes.
					mapStorehouse.Add((int)drRow[CODE_FIELD], drRow["name"].ToString());
				}

				CacheItemPolicy policy = new CacheItemPolicy();
				policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10);

				// Add does not replace an entry that already exists under this key.
				cache.Add("StoreHousesTable.Names", mapStorehouse, policy);

				mapStorehouse.TryGetValue(int.Parse(_code), out sRetName);
			}
			else
			{
				if (mapStorehouse.TryGetValue(int.Parse(_code), out sRetName))
					return sRetName;

				sql = string.Format("select name from {0} where code = {1}", TABLE_NAME, _code);
				object objName = _db.ExecuteScalarObject(sql);
				if (objName != null)
				{
					sRetName = objName.ToString();
					mapStorehouse.Add(int.Parse(_code), sRetName);

					CacheItemPolicy policy = new CacheItemPolicy();
					policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10);

					cache.Set("StoreHousesTable.Names", mapStorehouse, policy);
				}
			}

			return sRetName;
		}

		/// <summary>
		/// Builds, but does not run, the SQL for a combo box of visible storehouses displayed as
		/// "[code] name"; code 3 named "Main" shows as "[3] Main". An _officeCode above zero
		/// restricts the list to that office's linked storehouses. An empty _sOrder sorts by code.
		/// </summary>
		public static FillComboBoxData GetFillComboBoxData(int _officeCode, string _sOrder = "")
		{
			FillComboBoxData fdResult = new FillComboBoxData();
			fdResult.ValueField = CODE_FIELD;
			fdResult.DisplayField = "name";

			string sql = "SELECT s.code, CONCAT('[', s.code, '] ', s.name) as name FROM storehouses s";

			if (_officeCode > 0)
			{
				sql += string.Format(" INNER JOIN office_x_storehouse os ON (os.scode = s.code AND os.ocode = {0})", _officeCode);
			}

			sql += " WHERE s.hidden = 0";

			if (_sOrder != "") sql = sql + " ORDER BY " + _sOrder;
			else sql += " ORDER BY s.code";

			fdResult.FullSql = sql;


			return fdResult;
		}

		/// <summary>
		/// _officeCodes is appended right after "os.ocode ", so the caller supplies the operator
		/// and its operand, for example "IN (1,2)". DISTINCT keeps a storehouse linked to several
		/// of those offices from showing up more than once.
		/// </summary>
		public static FillComboBoxData GetFillComboBoxMultiData(string _officeCodes, string _sOrder = "")
		{
			FillComboBoxData fdResult = new FillComboBoxData();
			fdResult.ValueField = CODE_FIELD;
			fdResult.DisplayField = "name";

			string sql = "SELECT distinct s.code, CONCAT('[', s.code, '] ', s.name) as name FROM storehouses s";

			if (!string.IsNullOrEmpty(_officeCodes))
			{
				sql += string.Format(" INNER JOIN office_x_storehouse os ON (os.scode = s.code AND os.ocode {0})", _officeCodes);
			}

			sql += " WHERE s.hidden = 0";

			if (_sOrder != "") sql = sql + " ORDER BY " + _sOrder;
			else sql += " ORDER BY s.code";

			fdResult.FullSql = sql;


			return fdResult;
		}

		/// <summary>
		/// Returns the lowest-coded visible storehouse linked to the office, with its name in the
		/// out parameter. When none exists, it returns -1 and the placeholder name.
		/// </summary>
		public static int GetFirstData(Database _db, int _officeCode, out string _storehouseName, bool _bMakeYn = false)
		{
			string sql;
			sql = "SELECT s.code, s.name FROM storehouses s";

			sql += string.Format(" INNER JOIN office_x_storehouse os ON (os.scode = s.code AND os.ocode = {0})", _officeCode);

			sql += " WHERE s.hidden = 0";
			
			sql += " ORDER BY s.code ";
			
			sql += " LIMIT 0, 1";

			int nCode;
			DataTable dt = _db.GetDataTable(sql);
			if (dt == null || dt.Rows.Count < 1)
			{
				nCode = -1;
				_storehouseName = "(미지정)";
			}
			else
			{
				nCode = (int)dt.Rows[0][CODE_FIELD];
				_storehouseName = dt.Rows[0]["name"].ToString();
			}

			if (dt != null)
				dt.Dispose();

			return nCode;
		}

		public static int GetFirstDataInCache(Database _db, int _officeCode, out string _storehouseName)
		{
			// Each office gets its own cache key, and a -1 result is cached as well. Both stay for
			// 30 seconds, so a storehouse added or hidden during that time is not seen until the
			// entry expires.
			string key = string.Format("StoreHousesTable.GetFirstDataInCache.{0}", _officeCode);
			ObjectCache cache = MemoryCache.Default;

			object ret = cache[key];
			if (ret == null)
			{
				int nStoreCode = GetFirstData(_db, _officeCode, out _storehouseName);
				var kvp = new KeyValuePair<int, string>(nStoreCode, _storehouseName);

				CacheItemPolicy policy = new CacheItemPolicy();
				policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddSeconds(30);

				cache.Add(key, kvp, policy);

				return nStoreCode;
			}

			// A cache hit returns the stored pair without touching the database.
			KeyValuePair<int, string> kvpRet = (KeyValuePair<int, string>)ret;
			_storehouseName = kvpRet.Value;
			return kvpRet.Key;
		}

		/// <summary>
		/// Convenience overload for callers that need only the code.
		/// </summary>
		public static int GetFirstDataInCache(Database _db, int _officeCode)
		{
			string sStorehouseName;
			return GetFirstDataInCache(_db, _officeCode, out sStorehouseName);
		}

		/// <summary>
		/// Connects the storehouse find window to the generic find box: it opens the window,
		/// supplies empty search parameters, pulls code and name from a chosen row, and resolves
		/// names through the cached GetName.
		/// </summary>
		internal class DataFind : IFindBox
		{
			public Window GetFindWindow(object _parms)
			{
				return new StoreHousesFindWindow(_parms);
			}
			public Fenvonix.BaseClasses.FindWindowParamsBase GetFindParams()
			{
				return new StoreHousesFindWindow.Params("");
			}
			public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
			{
				_code = _dtRow[CODE_FIELD].ToString();
				_name = _dtRow["name"].ToString();
			}

			public string GetNameByCode(string _code, Database _db)
			{
				return StoreHousesTable.GetName(_code, _db);
			}
		}
	}
}
