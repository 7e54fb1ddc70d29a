/*
 * Stores and maintains office (business site) records in the offices table, on top of the shared
 * TableBase helpers. Each insert, update and delete first runs the matching validation unless the
 * caller says it already did. A new office also gets price rows copied from office 1, a default
 * storehouse and, with the multi-office addon, relationship rows. A delete first removes
 * storehouses used only by this office, then the dependent rows, then the office itself. Name
 * lookups share a MemoryCache entry "OfficesTable.Names" with UpdateRow, and the static row count
 * is refreshed after each insert and delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.Caching;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
	/// <summary>
	/// Table wrapper for offices, keyed on the integer column code; each instance works through the
	/// Database passed to its constructor (m_db).
	/// </summary>
	class OfficesTable : TableBase
	{
		const string TABLE_NAME = "offices";
		const string CODE_FIELD = "code";
		/// <summary>
		/// Valid range for an office code: GetNewCode is capped at CODE_MAX, and a code supplied on
		/// insert must fall within CODE_MIN..CODE_MAX (10000 is rejected).
		/// </summary>
		const int CODE_MIN = 1;
		const int CODE_MAX = 9999;

		public OfficesTable(Database _db) : base(_db, TABLE_NAME, CODE_FIELD, true)
		{
			
		}
		
		/// <summary>
		/// Returns true once the offices row is written; the return values of the follow-up steps
		/// (price copy, storehouse, relationships) are not checked. Pass true for
		/// _isCheckedValidity only when IsValidInput(ADDNEW) has already passed.
		/// </summary>
		public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

			// 코드 구하기
			int nNewCode = GetNewCode(_dtRow, CODE_MAX, "");
			// A code of zero or less means no new code could be produced, so nothing is inserted.
			if (nNewCode <= 0) return false;
			
			// SQL 만들기
			string sql;
			StringBuilder sbColAndVal = new StringBuilder();

			// The column list and the value calls below must stay in the same order and count; any
			// column added here needs its value appended at the matching position.
			sql = "INSERT INTO offices (code, office_cate_code, fix_code, comp_name, ceo_name, comp_sn, sub_comp_sn, imprmn_entnum, zipcode, addr_m, addr_d,";
			sql += "biz_status, biz_item, telno1, telno2, faxno, hpno, opendate, hidden, remarks, email, tax_charge_name, tax_charge_hpno,";
			sql += "tax_charge_email, seal_img1, seal_img1_type, data_created, data_creator, data_updater";
			// officestype exists in the statement only when the addon flag is on; the same flag
			// guards its value further down so both lists stay aligned.
			if (GVar.ConfigDB.AddonOfficesDirector) sql += ", officestype";
			sql += ", color_code";

			sql += ") VALUES (";

			// The key is always the freshly generated code, never the row's own code value.
			m_db.InsertAppendN(sbColAndVal, nNewCode);
			m_db.InsertAppendN(sbColAndVal, _dtRow["office_cate_code"]);
			m_db.InsertAppendN(sbColAndVal, _dtRow["fix_code"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["comp_name"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["ceo_name"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["comp_sn"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["sub_comp_sn"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["imprmn_entnum"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["zipcode"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["addr_m"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["addr_d"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["biz_status"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["biz_item"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["telno1"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["telno2"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["faxno"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["hpno"]);
			m_db.InsertAppendD(sbColAndVal, _dtRow["opendate"]);
			m_db.InsertAppendN(sbColAndVal, _dtRow["hidden"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["remarks"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["email"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["tax_charge_name"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["tax_charge_hpno"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["tax_charge_email"]);
			// The image bytes are not written into the SQL text; only the placeholder goes in, and
			// it is bound to the row's seal_img1 value as a DbParameter.
			m_db.InsertAppendN(sbColAndVal, "@seal_img1");
			m_db.InsertAppendA(sbColAndVal, _dtRow["seal_img1_type"]);
			// NOW() stamps data_created from the database server clock rather than the client's.
			m_db.InsertAppendN(sbColAndVal, "NOW()");
			m_db.InsertAppendN(sbColAndVal, _dtRow["data_creator"]);
			m_db.InsertAppendN(sbColAndVal, _dtRow["data_updater"]);

			if (GVar.ConfigDB.AddonOfficesDirector)
				m_db.InsertAppendN(sbColAndVal, _dtRow["officestype"]);
			m_db.InsertAppendA(sbColAndVal, _dtRow["color_code"]);

			// Closes the VALUES list opened at the end of the column list.
			sbColAndVal.Append(")");

			sql += sbColAndVal.ToString();

			// 파라미터 값			
			DbParameter[] parms = new DbParameter[1];
			parms[0] = m_db.CreateDbParameter("@seal_img1", _dtRow["seal_img1"]);
			
			// 쿼리 실행
			if (m_db.ExecuteNonQuery(sql, parms) <= 0)
				return false;

			// 캐시 갱신
			GetCountAll(m_db, true);

			// 제품가격 관련 레코드 새로 생성 시킴. ocode 값이 1인 값을 복제해서 만든다.
			CreateProductDetail(nNewCode);

			// 기본 창고 생성
			CreateDefaultStoreHouse(nNewCode, _dtRow);

			// 사업장 사업장 - 멀티 사업장 설정 추가시 업체 기본관계 설정
			if (GVar.ConfigDB.AddonOfficesDirector)
				CreateOfficeXOffice(nNewCode);

			return true;
		}

		/// <summary>
		/// Seeds the new office's per-office prices by copying every product_d and fix_preset_d row
		/// of office 1 with ocode replaced; for example, 3 product rows of office 1 become 3 rows
		/// with ocode 5 for a new office 5. Only a negative result counts as failure, so copying
		/// zero rows from an empty office 1 still succeeds.
		/// </summary>
		private bool CreateProductDetail(int _newCode)
		{
			string sql = "INSERT INTO product_d (pcode, ocode, buyprice, saleprice, baseprice, hidden, data_updater) ";
			sql += "SELECT pcode, " + _newCode.ToString() + ", buyprice, saleprice, baseprice, hidden, data_updater FROM product_d WHERE ocode = 1";
			if (m_db.ExecuteNonQuery(sql) < 0) return false;

			// 정비항목(임의정비 포함)도 사업장마다 한 행씩: ocode 1의 값을 복제
			sql = "INSERT INTO fix_preset_d (fcode, ocode, tax_type, fix_time, price, data_updater) ";
			// The new code is bound as @ocode here, while the product_d copy above places it
			// directly in the SQL text.
			sql += "SELECT fcode, @ocode, tax_type, fix_time, price, data_updater FROM fix_preset_d WHERE ocode = 1";
			if (m_db.ExecuteNonQuery(sql, new DbParameter[] { m_db.CreateDbParameter("@ocode", _newCode) }) < 0) return false;

			return true;
		}

		/// <summary>
		/// Builds a storehouse row through StoreHousesTable so its defaults and validation apply,
		/// names it after the company plus a fixed suffix, and inserts it. On a validation failure
		/// it shows the reason in a message box and returns false.
		/// </summary>
		private bool CreateDefaultStoreHouse(int _officeCode, DataRow _officeDtRow)
		{
			StoreHousesTable table = new StoreHousesTable(m_db);

			// GetNewRow adds the initialised row to this empty table, so it is read back as
			// Rows[0] below.
			DataTable dtTable = m_db.GetEmptyDataTable("storehouses");
			// 값 초기화
			table.GetNewRow(dtTable);

			// 창고 사업장번호 지정
			table.Office_code = _officeCode;
			DataRow dtRow = dtTable.Rows[0];

			// 이름 부여. 대체적으로 저장후 새DB 다운로드 할때 foreign key 의 이름값을 업체명 과 같게하는게 적합하다
			TableBase.ChangedAssign(dtRow, "name", _officeDtRow["comp_name"].ToString() + " 창고");

			// 데이터 검증
			if (!table.IsValidInput(SaveMode.ADDNEW, dtRow))
			{
				string msg = "기본 창고 생성 실패!";
				if (table.LastInvalidErrMessage != string.Empty) msg += "\n\n" + table.LastInvalidErrMessage;
				MessageBox.Show(msg);
				return false;
			}

			// Both creator and updater take the office row's data_creator, so the storehouse is
			// attributed to whoever created the office.
			dtRow["data_creator"] = _officeDtRow["data_creator"].ToString();
			dtRow["data_updater"] = _officeDtRow["data_creator"].ToString();

			// 자료 저장
			if (!table.InsertRow(dtRow, true)) return false;

			return true;
		}

		/// <summary>
		/// Writes every editable column plus data_updater for the row's key; code, data_created and
		/// data_creator are not in the SET list, so they keep their stored values. On success it
		/// patches the cached name if the company name changed.
		/// </summary>
		public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

			// SQL 만들기
			string sql;
			StringBuilder sbColAndVal = new StringBuilder();

			sql = "UPDATE offices SET ";

			m_db.UpdateAppendN(sbColAndVal, _dtRow, "office_cate_code");
			m_db.UpdateAppendN(sbColAndVal, _dtRow, "fix_code");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "comp_name");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "ceo_name");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "comp_sn");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "sub_comp_sn");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "imprmn_entnum");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "zipcode");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "addr_m");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "addr_d");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "biz_status");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "biz_item");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "telno1");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "telno2");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "faxno");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "hpno");
			m_db.UpdateAppendD(sbColAndVal, _dtRow, "opendate");
			m_db.UpdateAppendN(sbColAndVal, _dtRow, "hidden");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "remarks");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "email");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "tax_charge_name");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "tax_charge_hpno");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "tax_charge_email");
			// The seal image is bound as the @seal_img1 parameter, as in InsertRow, instead of
			// being read through the row helper.
			m_db.UpdateAppendN(sbColAndVal, "seal_img1", "@seal_img1");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "seal_img1_type");
			m_db.UpdateAppendN(sbColAndVal, _dtRow, "data_updater");
			if (GVar.ConfigDB.AddonOfficesDirector)
				m_db.UpdateAppendN(sbColAndVal, _dtRow, "officestype");
			m_db.UpdateAppendA(sbColAndVal, _dtRow, "color_code");

			// WHERE 절
			sbColAndVal.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);
			
			sql += sbColAndVal.ToString();

			// 파라미터 값			
			DbParameter[] parms = new DbParameter[1];
			parms[0] = m_db.CreateDbParameter("@seal_img1", _dtRow["seal_img1"]);

			// 쿼리 실행
			if (m_db.ExecuteNonQuery(sql, parms) <= 0) return false;

			// 캐시데이터 갱신
			ObjectCache cache = MemoryCache.Default;
			// The cache may be missing or expired; then nothing is patched and GetName reloads
			// every name on its next call.
			Dictionary<int, string> dicCodeName = cache["OfficesTable.Names"] as Dictionary<int, string>;
			string strName;
			// Only a code that is already cached is updated, and the key column is cast to int, so
			// it must hold an integer.
			if (dicCodeName != null && dicCodeName.TryGetValue((int)_dtRow[KeyField], out strName))
			{
				string strNewName = _dtRow["comp_name"].ToString();
				if (strName != strNewName)
				{
					// The cached dictionary is changed in place and then stored again with Set,
					// which restarts its 10-minute lifetime.
					dicCodeName[(int)_dtRow[KeyField]] = strNewName;
					CacheItemPolicy policy = new CacheItemPolicy();
					policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10.0);
					cache.Set("OfficesTable.Names", dicCodeName, policy);
				}
			}

			return true;
		}

		/// <summary>
		/// Deletes an office together with its exclusive storehouses and the rows of the dependent
		/// tables listed below. Only the final delete of the offices row decides the result; the
		/// dependent deletes are run without checking their counts.
		/// </summary>
		public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
		{
			if (!_isCheckedValidity && !IsValidDelete(_code)) return false;

			int nCode;
			if (!int.TryParse(_code, out nCode)) return false;

			// 다른 사업장에 공용으로 사용하는 창고는 지우면안됨, 본인사업장에만 속한 창고는 같이 삭제
			string sql = "SELECT a.scode FROM office_x_storehouse a INNER JOIN ";
			// Keeps only storehouses linked to exactly one office. If scode 7 is linked to offices
			// 3 and 4, it is grouped with count 2 and survives; scode 8, linked only to 3, is
			// deleted with office 3.
			sql += "(SELECT scode FROM office_x_storehouse GROUP BY scode HAVING COUNT(*) = 1) b ON a.scode = b.scode ";
			sql += "WHERE a.ocode = " + nCode.ToString();

			DataTable dtTable = m_db.GetDataTable(sql);
			if (dtTable != null)
			{
				StoreHousesTable houseTable = new StoreHousesTable(m_db);

				foreach (DataRow dtRow in dtTable.Rows)
				{
					// Storehouse validation is skipped because IsValidDelete already runs
					// StoreHousesTable.IsValidDelete on the same set of storehouses.
					if (!houseTable.DeleteRow(dtRow["scode"].ToString(), true))
					{
						MessageBox.Show("사업장에 소속된 창고를 삭제할 수 없습니다.\n창고 삭제가 가능해야 사업장을 삭제 할 수 있습니다.");
						// The result table is disposed on both the failure and the success path.
						dtTable.Dispose();
						return false;
					}
				}

				dtTable.Dispose();
			}

			// 삭제순서는 주의해서 할것. StockTable.DeleteRow 주석참고

			// 입고 초기치 재고
			m_db.ExecuteDeleteN("stock_begin", "ocode", _code);

			// 현재고
			m_db.ExecuteDeleteN("stock_current", "ocode", _code);

			// 제품가격
			m_db.ExecuteDeleteN("product_d", "ocode", _code);

			// 정비항목 가격
			m_db.ExecuteDeleteN("fix_preset_d", "ocode", _code);

			// 사업장 창고
			m_db.ExecuteDeleteN("office_x_storehouse", "ocode", _code);

			// 재고 체크
			m_db.ExecuteDeleteN("stock_check", "ocode", _code);

			// 재고 보정
			m_db.ExecuteDeleteN("stock_edit", "ocode", _code);

			// 신용카드
			m_db.ExecuteDeleteN("credit_card", "ocode", _code);

			// 포인트 적립/차감 로그
			m_db.ExecuteDeleteN("point_edit", "ocode", _code);

			// 부품 입고 자료
			m_db.ExecuteDeleteN("product_buy", "ocode", _code);

			// 자료삭제
			int nDelRow = m_db.ExecuteDeleteN(TableName, KeyField, _code);
			// Zero rows deleted means the row was still referenced or the delete failed; the
			// dependent rows removed above stay deleted.
			if (nDelRow <= 0)
			{
				MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
				return false;
			}

			// 캐시 갱신
			GetCountAll(m_db, true);

			return true;
		}

		/// <summary>
		/// Checks run in order: base rules, required fields, maximum lengths, formats, uniqueness,
		/// then code rules on insert. Each check returns false at the first failure.
		/// </summary>
		public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
		{
			if (!base.IsValidInput(_saveMode, _dtRow)) return false;

			// 필수항목
			if (!IsValidCaseRequired("상호명", "comp_name", _dtRow)) return false;
			if (!IsValidCaseRequired("정비업체번호", "imprmn_entnum", _dtRow)) return false;
			if (!IsValidCaseRequired("전화번호1", "telno1", _dtRow)) return false;

			// 예약정비
			if (!IsValidCaseRequired("예약정비", "fix_code", _dtRow)) return false;

			// 값 길이
			if (!IsValidCaseMaxLength("상호명", "comp_name", _dtRow, 70)) return false;
			if (!IsValidCaseMaxLength("대표자명", "ceo_name", _dtRow, 30)) return false;
			// OptOverCompSn raises the business-number length limit from 14 to 20 characters.
			if (!GVar.ConfigDB.OptOverCompSn)
			{
				if (!IsValidCaseMaxLength("사업자번호", "comp_sn", _dtRow, 14)) return false;
			}
			else
			{
				if (!IsValidCaseMaxLength("사업자번호", "comp_sn", _dtRow, 20)) return false;
			}
			if (!IsValidCaseMaxLength("종사업장번호", "sub_comp_sn", _dtRow, 4)) return false;
			if (!IsValidCaseMaxLength("정비업체번호", "imprmn_entnum", _dtRow, 14)) return false;
			if (!IsValidCaseMaxLength("우편번호", "zipcode", _dtRow, 7)) return false;
			if (!IsValidCaseMaxLength("주소동명", "addr_m", _dtRow, 150)) return false;
			if (!IsValidCaseMaxLength("주소번지", "addr_d", _dtRow, 100)) return false;
			if (!IsValidCaseMaxLength("업태", "biz_status", _dtRow, 40)) return false;
			if (!IsValidCaseMaxLength("종목", "biz_item", _dtRow, 40)) return false;
			if (!IsValidCaseMaxLength("전화번호1", "telno1", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("전화번호2", "telno2", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("팩스번호", "faxno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("휴대전화", "hpno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;
			if (!IsValidCaseMaxLength("이메일", "email", _dtRow, 50)) return false;
			if (!IsValidCaseMaxLength("계산서 담당자명", "tax_charge_name", _dtRow, 30)) return false;
			if (!IsValidCaseMaxLength("계산서 담당자 휴대전화", "tax_charge_hpno", _dtRow, 20)) return false;
			if (!IsValidCaseMaxLength("계산서 담당자 이메일", "tax_charge_email", _dtRow, 50)) return false;

			// 값 형식
			if (!IsSkipValidation("comp_sn"))
			{
				if (!IsValidFormat(ZalneVia.DataVerify.IsValidSaUpJuMinNumb, "사업자번호", "comp_sn", _dtRow, true)) return false;
			}
			if (!IsValidFormatSubCompSn("종사업장번호", "sub_comp_sn", _dtRow)) return false;
			if (!IsValidFormat(ZalneVia.DataVerify.IsValidZipCode, "우편번호", "zipcode", _dtRow, true)) return false;
			if (!IsValidFormat(ZalneVia.DataVerify.IsValidEmail, "이메일", "email", _dtRow, true)) return false;
			if (!IsValidFormat(ZalneVia.DataVerify.IsValidEmail, "계산서 담당자 이메일", "tax_charge_email", _dtRow, true)) return false;

			// 값 중복, 유니크
			if (!IsValidCaseUniq("상호명", "comp_name", _dtRow, true, true, _saveMode)) return false;
			if (!IsValidCaseUniq("사업자번호", "comp_sn", _dtRow, true, true, _saveMode)) return false;

			// 추가시 검증
			if (_saveMode == SaveMode.ADDNEW)
			{
				// A null code is allowed on insert because InsertRow generates one; only an
				// explicitly supplied code is range-checked and checked for uniqueness.
				if (_dtRow[KeyField] != DBNull.Value)
				{
					if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
					if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode)) return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Refuses to delete office "1", offices still referenced by any listed table, and offices
		/// whose exclusive storehouses cannot themselves be deleted. DeleteRow relies on these
		/// checks when it passes true to the storehouse deletes.
		/// </summary>
		public override bool IsValidDelete(string _code)
		{
			if (!base.IsValidDelete(_code)) return false;

			// 기본 데이터이므로 수정만 가능하고 삭제는 안된다.
			if (_code == "1")
			{
				MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
				return false;
			}

			// 다음 데이터베이스테이블, 컬럼명, 에러시 보여줄 사용자용 테이블명. 따로 등록하지 않은 테이블은 Fk 체크를 하지 않는다. 
			string[,] tableInfos = 
			{
				  { "bankbook", "ocode", "계좌" }
				, { "buy_m", "ocode", "매입" }
				, { "cashbook", "ocode", "경비관리" }
				, { "customers", "ocode", "거래처" }
				, { "employees", "ocode", "사용자(직원)" }
				, { "payment", "ocode", "출금" }
				, { "receive", "ocode", "입금" }
				, { "sale_m", "ocode", "정비" }
				, { "depart", "ocode", "부서" }
			};
			
			// Stops at the first listed table holding rows with this ocode; tables not in the list
			// are not checked.
			if (!IsOkForeignKeyChecks(_code, tableInfos, true)) return false;

			int nCode;
			if (!int.TryParse(_code, out nCode)) return false;

			// 다른 사업장에 공용으로 사용하는 창고는 지우면안됨, 본인사업장에만 속한 창고는 같이 삭제
			string sql = "SELECT a.scode FROM office_x_storehouse a INNER JOIN ";
			// Same exclusive-storehouse query as in DeleteRow, so both methods check and delete
			// the same set of storehouses.
			sql += "(SELECT scode FROM office_x_storehouse GROUP BY scode HAVING COUNT(*) = 1) b ON a.scode = b.scode ";
			sql += "WHERE a.ocode = " + nCode.ToString();

			DataTable dtTable = m_db.GetDataTable(sql);
			if (dtTable != null)
			{
				StoreHousesTable houseTable = new StoreHousesTable(m_db);

				foreach (DataRow dtRow in dtTable.Rows)
				{
					if (!houseTable.IsValidDelete(dtRow["scode"].ToString()))
					{
						MessageBox.Show("사업장에 소속된 창고를 삭제할 수 없습니다.\n창고 삭제가 가능해야 사업장을 삭제 할 수 있습니다.");
						dtTable.Dispose();
						return false;
					}
				}

				dtTable.Dispose();
			}

			return true;
		}
		
		/// <summary>
		/// Starts from the base defaults and sets the open date to today.
		/// </summary>
		public override DataRow GetNewRow(DataTable _dtTable)
		{
			DataRow dtRow = base.GetNewRow(_dtTable);

			dtRow["opendate"] = DateTime.Today;

			// 사업자번호, 우편번호, 이메일에 대한 ChangedAssign은 해당 각 XAML wiindow에서 해주어야한다.
			// 이유는 윈도우가 사라지고 TableBase 객체 생명주기가 끝난후에 값대입 효과를 내야 각 창의 Db 업로드시 사용 못하게 할 수 있다.

			return dtRow;
		}

		/// <summary>
		/// Cache-aside lookup from code to company name. On a cold cache it loads every office,
		/// hidden ones included, and caches them for 10 minutes. On a warm cache a missing code is
		/// fetched on its own and added. An unknown code returns null, because TryGetValue
		/// overwrites the empty default with null; _code must parse as an integer.
		/// </summary>
		public static string GetName(string _code, Database _db)
		{
			string sql;
			string strName = string.Empty;

			// 캐시 전체 통째로 불러오고 캐시 갱신하기 - 사업장 삭제시 달라진 캐시내용 바로 적용 위함
			ObjectCache cache = MemoryCache.Default;
			Dictionary<int, string> dicCodeName = cache["OfficesTable.Names"] as Dictionary<int, string>;
			if (dicCodeName == null)
			{
				sql = string.Format("SELECT code, comp_name FROM {0}", TABLE_NAME);
				DataTable dtTable = GVar.Db.GetDataTable(sql);

				dicCodeName = new Dictionary<int, string>();
				foreach (DataRow dtRow in dtTable.Rows)
				{
					dicCodeName.Add((int)dtRow[CODE_FIELD], dtRow["comp_name"].ToString());
				}

				CacheItemPolicy policy = new CacheItemPolicy();
				policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10.0);
				// Add stores the dictionary only when the key is not already in the cache.
				cache.Add("OfficesTable.Names", dicCodeName, policy);

				dicCodeName.TryGetValue(int.Parse(_code), out strName);
			}
			// 통째로 불러와져서 캐시에 있을대 -> 캐시에 없는 값이면, 캐시정보 갱신없이 하나만 따로 불러오기
			else
			{
				// A cache hit returns immediately without touching the expiry.
				if (dicCodeName.TryGetValue(int.Parse(_code), out strName)) return strName;				

				// sql의 hidden을 where에서 제거한 이유는 hidden 정보에 대한것은 어차피 IsValidDelete 단계에서 조사하기 때문
				sql = string.Format("select comp_name from {0} where code = {1}", TABLE_NAME, _code);
				object objRes = _db.ExecuteScalarObject(sql);
				if (objRes != null)
				{
					strName = objRes.ToString();
					// The single fetched name is added, and the entry is stored again with a fresh
					// 10-minute expiry.
					dicCodeName.Add(int.Parse(_code), strName);

					CacheItemPolicy policy = new CacheItemPolicy();
					policy.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(10.0);
					cache.Set("OfficesTable.Names", dicCodeName, policy);
				}
			}

			return strName;
		}

		/// <summary>
		/// GetFillComboBoxData 의 _iType 값
		/// </summary>
		public enum SpecialValue
		{
			NONE = 0
		}
		/// <summary>
		/// The value 1 matches the literal officestype = 1 filter used by GetFillComboBoxData type
		/// 2.
		/// </summary>
		public enum OfficeType { DIRECT_OFFICE = 1 }
		public enum Division { ALL = 0, HQ = 1 }

		/// <summary>
		/// Describes the office combo box source; each option shows as "[code] name", e.g. code 3
		/// named A shows "[3] A". Type 0 lists all offices, type 1 lists offices linked to the
		/// logged-in user's office through office_x_office.sub_ocode, and type 2 lists offices with
		/// officestype 1. Any other type returns an empty spec.
		/// </summary>
		public static Modules.FillComboBoxUtil.FillComboBoxData GetFillComboBoxData(bool _isFillHiddenData = false, int _iType = 0)
		{
			string strSql = string.Empty;
			Modules.FillComboBoxUtil.FillComboBoxData eFillComboBoxData = new Modules.FillComboBoxUtil.FillComboBoxData();
			if (_iType == 0)
			{
				eFillComboBoxData.TableName = TABLE_NAME;
				eFillComboBoxData.ValueField = CODE_FIELD;
				eFillComboBoxData.DisplayField = "comp_name";
				eFillComboBoxData.SqlSelect = "CONCAT('[', code, '] ', comp_name) AS comp_name";
				// Hidden offices are left out unless the caller asks for them; the same rule is
				// applied in the full-SQL variants below.
				if (!_isFillHiddenData) eFillComboBoxData.SqlWhere = "hidden = 0";
				eFillComboBoxData.SqlOrderBy = CODE_FIELD;
			}
			else if (_iType == 1)
			{
				strSql = "";
				strSql = "SELECT a.code, CONCAT('[', a.code, '] ', a.comp_name) AS comp_name";
				strSql += " FROM offices AS a";
				strSql += " INNER JOIN office_x_office AS b ON a.code = b.sub_ocode";
				strSql += " WHERE";
				strSql += " b.ocode = " + GVar.LoginUser.OfficeCode;
				if (!_isFillHiddenData) strSql += " AND a.hidden = 0";
				strSql += " ORDER BY a.code";
				eFillComboBoxData.FullSql = strSql;
				eFillComboBoxData.ValueField = CODE_FIELD;
				eFillComboBoxData.DisplayField = "comp_name";
			}
			else if (_iType == 2)
			{
				// 그룹
				strSql = "";
				strSql = "SELECT a.code, CONCAT('[', a.code, '] ', a.comp_name) AS comp_name";
				strSql += " FROM offices AS a";
				strSql += " WHERE";
				strSql += " a.officestype = 1";
				if (!_isFillHiddenData) strSql += " AND a.hidden = 0";
				strSql += " ORDER BY a.code";
				eFillComboBoxData.FullSql = strSql;
				eFillComboBoxData.ValueField = CODE_FIELD;
				eFillComboBoxData.DisplayField = "comp_name";
			}
			
			return eFillComboBoxData;
		}

		/// <summary>
		/// Cached total of offices, shared by all instances; -1 means not yet counted.
		/// </summary>
		private static int m_countAll = -1;
		public static int GetCountAll(Database _db, bool _isRefresh = false)
		{
			if (_isRefresh || m_countAll == -1)
			{
				// An empty filter counts every row, hidden offices included.
				m_countAll = _db.GetRowCount(TABLE_NAME, "");
			}

			return m_countAll;
		}

		/// <summary>
		/// Adapter that lets the shared find box search offices, returning code and company name
		/// from the selected row.
		/// </summary>
		public class DataFind : BaseClasses.IFindBox
		{
			public Window GetFindWindow(object _parms)
			{
				return new OfficesFindWindow(_parms);
			}

			public BaseClasses.FindWindowParamsBase GetFindParams()
			{
				return new OfficesFindWindow.Params(string.Empty);
			}
			
			public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
			{
				_code = _dtRow[CODE_FIELD].ToString();
				_name = _dtRow["comp_name"].ToString();
			}

			public string GetNameByCode(string _code, Database _db)
			{
				return OfficesTable.GetName(_code, _db);
			}
		}
			
		// 										'downloads/위치&이름.jpg'
		// 도장 파일 다운로드후 FMS 경로 (절대경로는  \\ + UpDownPath(/도 받아들인다) + FMS file path) 형태로 나온다
		public static string GetSealFilePath(Database _db, DataRow _dtRow)
		{
			if (_dtRow["seal_img1"] == DBNull.Value) return string.Empty;

			// CODE_FIELD == KeyField
			string fullPath = GetDownloadFileFullPath(_dtRow["seal_img1_type"].ToString(), _db.DbName, TABLE_NAME, "seal_img1", _dtRow[CODE_FIELD].ToString());

			if (GetFileFromBlob((byte[])_dtRow["seal_img1"], fullPath, (DateTime)_dtRow["data_updated"]))
			{
				return fullPath;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns null rather than empty on failure. It first reads only the image type and server
		/// update time; if the file on disk is already current it returns the path without fetching
		/// the image bytes.
		/// </summary>
		public static string GetSealFilePath(Database _db, int _officeCode)
		{
			// 이미지 확장자 타입, 서버시간에 따른 수정시간 얻기
			string sql = string.Format("SELECT seal_img1_type, data_updated FROM offices WHERE code = {0} AND seal_img1 IS NOT NULL", _officeCode);
			DataRow dtRow = _db.GetDataRow(sql);
			if (dtRow == null || dtRow["seal_img1_type"].ToString() == string.Empty) return null;

			// The server-side update time is passed to both the freshness check and the file
			// write.
			DateTime dataUpdated = (DateTime)dtRow["data_updated"];

			// 파일 최신 수정 체크
			string fullPath = GetDownloadFileFullPath(dtRow["seal_img1_type"].ToString(), _db.DbName, TABLE_NAME, "seal_img1", _officeCode.ToString());
			if (IsLastUpdatedFile(fullPath, dataUpdated)) return fullPath;

			// 쿼리
			sql = string.Format("SELECT seal_img1 FROM offices WHERE code = {0}", _officeCode);
			object seal = _db.ExecuteScalarObject(sql);
			if (dtRow == null || seal == DBNull.Value) return null;

			// 이미지를 FMS파일로 쓰기 반환
			if (GetFileFromBlob((byte[])seal, fullPath, dataUpdated)) return fullPath;

			return null;
		}

		/// <summary>
		/// The image is cleared first, so a missing or unreadable seal leaves the control empty.
		/// </summary>
		public static void GetSealToImage(Database _db, int _officeCode, Image _imgControl)
		{
			_imgControl.Source = null;

			// 도장 바이너리 배열
			byte[] array = GetSealArray(_db, _officeCode);
			if (array == null) return;

			// 학인 출력
			BlobToImage(array, _imgControl);
		}

		/// <summary>
		/// Gets the path through GetSealFilePath, which creates or refreshes the file when needed,
		/// then reads the bytes; a read exception is reported through GMod.ExceptionCommon and
		/// gives null.
		/// </summary>
		public static byte[] GetSealArray(Database _db, int _officeCode)
		{
			// 파일 경로
			string fullPath = GetSealFilePath(_db, _officeCode);
			if (fullPath == null) return null;

			// 파일 읽기
			byte[] array = null;
			try
			{
				array = File.ReadAllBytes(fullPath);
			}
			catch (Exception except)
			{
				GMod.ExceptionCommon(except);
				return null;
			}
			
			return array;
		}

        #region 멀티 사업장 설정 추가(Office_X_Office)
        // Office_X_Office 업체별 사업장 관계 설정
        private static void CreateOfficeXOffice(int _newCode)
        {
            // 자기 자신 관계 추가
            string sql = string.Empty;
            sql = "";
            sql += "INSERT INTO `office_x_office` (`ocode`, `sub_ocode`, `maintype`)";
            sql += "VALUES (";
            sql += " " + _newCode.ToString();
            sql += ", " + _newCode.ToString();
            sql += ", 0)";
            GVar.Db.ExecuteNonQuerySilent(sql);

            // 관리자(운영사) 관계 추가
            sql = "";
            sql += "INSERT INTO `office_x_office` (`ocode`, `sub_ocode`, `maintype`)";
            sql += "VALUES (";
            sql += " 1";
            sql += ", " + _newCode.ToString();
            sql += ", 0)";
            GVar.Db.ExecuteNonQuerySilent(sql);
        }

        // Office_X_Office 업체 사업장 관계 삭제(본인 데이터만 삭제)
        public static void DeleteOfficeXOffice(int _iCode, int _iType)
        {
            string sql = string.Empty;

            if (_iType == 0)
            {
                sql = "ocode = " + _iCode.ToString();
                sql += " AND maintype = 1";
                // Rows are counted first, so the DELETE runs only when a matching link exists.
                if (GVar.Db.GetRowCount("office_x_office", sql) > 0)
                {
                    sql = "DELETE";
                    sql += " FROM office_x_office";
                    sql += " WHERE";
                    sql += " ocode = " + _iCode.ToString();
                    sql += " AND maintype = 1";
                    GVar.Db.ExecuteNonQuerySilent(sql);
                }
            }
            else if (_iType == 1)
            {
                sql = "sub_ocode = " + _iCode.ToString();
                sql += " AND maintype = 1";
                if (GVar.Db.GetRowCount("office_x_office", sql) > 0)
                {
                    sql = "DELETE";
                    sql += " FROM office_x_office";
                    sql += " WHERE";
                    sql += " sub_ocode = " + _iCode.ToString();
                    sql += " AND maintype = 1";
                    GVar.Db.ExecuteNonQuerySilent(sql);
                }
            }
        }

        // 업체별 사업장 정보 가져옵니다
        public static DataRow GetOfficeInfo(int _ocode, Database _db)
        {
            // Returns all columns, including the seal image, for the given code.
            string sql = string.Format("SELECT * FROM offices WHERE code = {0}", _ocode);
            return _db.GetDataRow(sql);
        }
        #endregion
    }

}
