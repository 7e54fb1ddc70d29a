using ZalneVia.DB;
using System;
using System.Data;
using System.Text;
using Fenvonix.Properties;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;
using System.Windows;
using ZalneVia;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 작업지시서 상세
    /// </summary>
    // 1. 테이블명 선언
    class CarWorkOrdDetTable : TableBase
    {
        /// <summary>
        /// Work order repair items, keyed by midx and seq. Parts lines in car_workord_w sit under
        /// each item.
        /// </summary>
        public const string MST_TABLE_NAME = "car_workord_m";
        public const string TABLE_NAME = "car_workord_d";
        public const string TABLE_DET_NAME = "car_workord_w";

        private const string MAST_CODE = "midx";
        private const string DET_SEQ = "seq";


        //테이블명, 마스터 코드 필드명, 마스터 코드에 대한 AutoNumber 여부, 사용 하는 경우 마스터 시퀀스 필드명, 다른 마스터의 해당 값 엑세스 불가 여부
        // 테이블명, 마스터 시퀀스 필드명, 마스터 시퀀스 필드의 AutoNumber 여부, 사용하는 경우 마스터 시퀀스 필드명, 다른 디테일 시퀀스 엑세스 불가 여부
        // 테이블명, 마스터 시퀀스 필드명, 마스터 시퀀스 필드의 AutoNumber 여부, 사용하는 경우 서브 시퀀스(상세 시퀀스)필드 필드명, 다른 디테일 시퀀스 엑세스 불가 여부
        //2. 컨스트럭터 선언
        public CarWorkOrdDetTable(Database _db)
            : base(_db, TABLE_NAME, MAST_CODE, true, DET_SEQ, true)
        {
        }

        // 3. Insert, Update 선언
        // _dtRow : 삽입 및 수정될 레코드, _parm : 기타 인수
        // _isCheckedValidity : InsertRow가 호출된 시점에서 IsValidInput을 체크했는가
        // _isCreatedTime : InsertRow가 호출된 경우 Insert를 하는데 DB 서버 시간을 이용할지 여부(그렇지 않으면 입력된 DataRow의 입력 또는 수정 시간을 입력
        public override bool InsertRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false)
        {
            // 입력값 체크 
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) { return false; }
            // This is the two-key form of the check used by the parts tables, with no third
            // sequence.
            bool isInsertedMid = IsMidInsertedRow(_dtRow);

            // The new seq becomes this item's key, and parts lines later hang under it.
            int rowID = GetNewDtlSeq(_dtRow, "", "");

            if (rowID <= 0) { return false; }

            if (isInsertedMid)
            {
                InsertMidRow(rowID, _dtRow, 1); // 제목줄 연결 추가
            }

            StringBuilder sbInsert;
            // The append calls below must keep this column order and count.
            string sql = string.Format("INSERT INTO {0} ( midx, seq, fcode,  fname, comment, tax_type, price, sup_amt, vat, dc, tot_amt, vendoryn, vendorbigo, remarks,"
            + "data_created, data_creator,data_updater) VALUES (", TABLE_NAME);
            sbInsert = new StringBuilder();
                                 
            m_db.InsertAppendN(sbInsert, _dtRow[MAST_CODE]); //midx
            m_db.InsertAppendN(sbInsert, rowID);//seq
            m_db.InsertAppendN(sbInsert, _dtRow["fcode"]);
            m_db.InsertAppendA(sbInsert, _dtRow["fname"]);

            m_db.InsertAppendA(sbInsert, _dtRow["comment"]);
            m_db.InsertAppendN(sbInsert, _dtRow["tax_type"]);
            m_db.InsertAppendN(sbInsert, _dtRow["price"]);
            m_db.InsertAppendN(sbInsert, _dtRow["sup_amt"]);
            m_db.InsertAppendN(sbInsert, _dtRow["vat"]);
            m_db.InsertAppendN(sbInsert, _dtRow["dc"]);

            m_db.InsertAppendN(sbInsert, _dtRow["tot_amt"]);
            m_db.InsertAppendN(sbInsert, _dtRow["vendoryn"]);
            m_db.InsertAppendA(sbInsert, _dtRow["vendorbigo"]);
            m_db.InsertAppendA(sbInsert, _dtRow["remarks"]);
            m_db.InsertAppendN(sbInsert, "NOW()");
            m_db.InsertAppendN(sbInsert, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbInsert, _dtRow["data_updater"]);
            sbInsert.Append(")");
            sql += sbInsert.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0) { return false; }


            // The new key is written back into seq, which is KeyField2 here.
            _dtRow[KeyField2] = rowID; // 입력된 행의 ID를 설정해줌
            DateTime time = DateTime.Now;
            _dtRow["data_created"] = time;
            _dtRow["data_updated"] = time;
            _dtRow.AcceptChanges();



            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }

            string sql;
            StringBuilder sbUpdate = new StringBuilder();
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            m_db.UpdateAppendN(sbUpdate, _dtRow, "fcode");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "fname");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "comment");

            m_db.UpdateAppendN(sbUpdate, _dtRow, "tax_type");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "price");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "sup_amt");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "vat");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "dc");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "tot_amt");

            m_db.UpdateAppendN(sbUpdate, _dtRow, "vendoryn");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "vendorbigo");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "remarks");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "data_updater");
            // Both keys are needed, or the update would touch every item of the work order.
            sbUpdate.AppendFormat(" WHERE {0}={1} AND {2}={3}", KeyField, _dtRow[KeyField], KeyField2, _dtRow[KeyField2]);
            sql += sbUpdate.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0) { return false; }

            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();
            return true;
        }

        // 4. Delete 선언
        // _mastCode : 삭제할 레코드의 마스터 코드
        // _detCode : 상세 코드(해당 테이블에 DetCode가 있는 경우만 사용)
        // _isCheckedValidity : InsertRow가 호출된 시점에서 IsValidDelete를 체크했는가(ex.RowGridUtil에서는 수정쪽을 호출 했을 때)
        public override bool DeleteRow(string _mastCode, string _detSeq, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_mastCode, _detSeq)) { return false; }
            // Child parts lines under this item are deleted first, so none are left without a
            // parent. Its result is not checked, because an item may have no parts at all.
            m_db.ExecuteDeleteN(TABLE_DET_NAME, KeyField, _mastCode, KeyField2, _detSeq);
            // Only a failure to remove the item itself counts as a failed delete.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _mastCode, KeyField2, _detSeq) <= 0)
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

            // These limits must match the column sizes in the database.
            if (!IsValidCaseMaxLength("정비명", "fname", _dtRow, 50)) { return false; }
            if (!IsValidCaseMaxLength("정비내용", "comment", _dtRow, 200)) { return false; }

            if (!IsValidCaseMaxLength("외주비고", "vendorbigo", _dtRow, 200)) { return false; }
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) { return false; }

            return true;
        }

        public override bool IsValidDelete(string _mastCode, string _detCode)
        {
            if (!base.IsValidDelete(_mastCode)) { return false; }

            return true;
        }

        // 6. 체인지 데이타 
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }
    }
}
