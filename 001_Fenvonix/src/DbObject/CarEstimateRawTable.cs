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
    /// 견적서 부품 상세
    /// </summary>
    // 1. 테이블명 선언
    class CarEstimateRawTable : TableBase
    {
        /// <summary>
        /// Parts lines hang under a line of this detail table, so a row is keyed by midx, seq and
        /// wseq together.
        /// </summary>
        public const string MST_TABLE_NAME = "car_estimate_d";
        public const string TABLE_NAME = "car_estimate_w";

        private const string MAST_CODE = "midx";
        private const string MAST_SEQ = "seq";
        private const string DET_SEQ = "wseq";


        //테이블명, 마스터 코드 필드명, 마스터 코드에 대한 AutoNumber 여부, 사용 하는 경우 마스터 시퀀스 필드명, 다른 마스터의 해당 값 엑세스 불가 여부
        // 테이블명, 마스터 시퀀스 필드명, 마스터 시퀀스 필드의 AutoNumber 여부, 사용하는 경우 마스터 시퀀스 필드명, 다른 디테일 시퀀스 엑세스 불가 여부
        // 테이블명, 마스터 시퀀스 필드명, 마스터 시퀀스 필드의 AutoNumber 여부, 사용하는 경우 서브 시퀀스(상세 시퀀스)필드 필드명, 다른 디테일 시퀀스 엑세스 불가 여부
        //2. 컨스트럭터 선언
        public CarEstimateRawTable(Database _db)
            : base(_db, TABLE_NAME, MAST_CODE, true, MAST_SEQ, true, DET_SEQ, true)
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
            // This must be read before a new wseq is taken, because the insert below changes what
            // the check would see.
            bool isInsertedMid = IsMidInsertedRow_Key3(_dtRow);

            // A result of zero or below means no sequence could be taken, and the insert stops
            // before any SQL runs.
            int rowID = GetNewDtlSeq_Key3(_dtRow, "", "", "");

            if (rowID <= 0) { return false; }

            if (isInsertedMid)
            {
                // The title line link is written before the parts row itself, using the same new
                // wseq.
                InsertMidRow_Key3(rowID, _dtRow, 1); // 제목줄 연결 추가
            }

            StringBuilder sbInsert;
            // The column list and the append calls below must stay in the same order and count, or
            // values land in the wrong columns.
            string sql = string.Format("INSERT INTO {0} (midx, seq, wseq, pcode, pname, pnorm, punit, pstate, qty, price, sup_amt, vat, dc, tot_amt, tax_type, remarks,"
            + "data_created, data_creator,data_updater) VALUES (", TABLE_NAME);
            sbInsert = new StringBuilder();

                                 
            m_db.InsertAppendN(sbInsert, _dtRow[MAST_CODE]); //midx
            m_db.InsertAppendN(sbInsert, _dtRow[MAST_SEQ]);//seq
            m_db.InsertAppendN(sbInsert, rowID);//wseq
            m_db.InsertAppendN(sbInsert, _dtRow["pcode"]);
            m_db.InsertAppendA(sbInsert, _dtRow["pname"]);

            m_db.InsertAppendA(sbInsert, _dtRow["pnorm"]);
            m_db.InsertAppendA(sbInsert, _dtRow["punit"]);
            m_db.InsertAppendN(sbInsert, _dtRow["pstate"]);
            m_db.InsertAppendN(sbInsert, _dtRow["qty"]);
            m_db.InsertAppendN(sbInsert, _dtRow["price"]);
            m_db.InsertAppendN(sbInsert, _dtRow["sup_amt"]);

            m_db.InsertAppendN(sbInsert, _dtRow["vat"]);
            m_db.InsertAppendN(sbInsert, _dtRow["dc"]);
            m_db.InsertAppendN(sbInsert, _dtRow["tot_amt"]);
            m_db.InsertAppendN(sbInsert, _dtRow["tax_type"]);
            m_db.InsertAppendA(sbInsert, _dtRow["remarks"]);
            // The creation time is taken from the database clock. The in-memory row gets the local
            // clock further down, so the two may differ slightly.
            m_db.InsertAppendN(sbInsert, "NOW()");
            m_db.InsertAppendN(sbInsert, _dtRow["data_creator"]);
            m_db.InsertAppendN(sbInsert, _dtRow["data_updater"]);
            sbInsert.Append(")");
            sql += sbInsert.ToString();

            if (m_db.ExecuteNonQuery(sql) <= 0) { return false; }


            // The new wseq is written back so that later update or delete calls on this row hit
            // the stored record.
            _dtRow[KeyField3] = rowID; // 입력된 행의 ID를 설정해줌
            DateTime time = DateTime.Now;
            _dtRow["data_created"] = time;
            _dtRow["data_updated"] = time;
            // Accepting changes marks the row as saved, so the same row is not inserted again on
            // the next save pass.
            _dtRow.AcceptChanges();



            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) { return false; }

            string sql;
            StringBuilder sbUpdate = new StringBuilder();
            sql = string.Format("UPDATE {0} SET ", TABLE_NAME);
            m_db.UpdateAppendN(sbUpdate, _dtRow, "pcode");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "pname");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "pnorm");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "punit");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "pstate");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "qty");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "price");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "sup_amt");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "vat");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "dc");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "tot_amt");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "tax_type");
            m_db.UpdateAppendA(sbUpdate, _dtRow, "remarks");
            m_db.UpdateAppendN(sbUpdate, _dtRow, "data_updater");
            // All three keys are needed. Without wseq, one update would overwrite every parts line
            // under the same midx and seq.
            sbUpdate.AppendFormat(" WHERE {0}={1} AND {2}={3} AND {4}={5}", KeyField, _dtRow[KeyField], KeyField2, _dtRow[KeyField2], KeyField3, _dtRow[KeyField3]);
            sql += sbUpdate.ToString();

            // No matched row counts as a failure, so the row keeps its pending changes.
            if (m_db.ExecuteNonQuery(sql) <= 0) { return false; }

            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();
            return true;
        }

        // 4. Delete 선언
        // _mastCode : 삭제할 레코드의 마스터 코드
        // _detCode : 상세 코드(해당 테이블에 DetCode가 있는 경우만 사용)
        // _isCheckedValidity : InsertRow가 호출된 시점에서 IsValidDelete를 체크했는가(ex.RowGridUtil에서는 수정쪽을 호출 했을 때)
        public override bool DeleteRow(string _mastCode, string _mastSeq, string _detSeq, bool _isCheckedValidity = false)
        {
            // Only midx and seq reach the delete check. The wseq is not looked at before the
            // delete.
            if (!_isCheckedValidity && !IsValidDelete(_mastCode, _mastSeq)) { return false; }

            // Only the single parts line that matches all three keys is removed.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _mastCode,
                                                   KeyField2, _mastSeq, KeyField3, _detSeq) <= 0)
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

            // These length limits are checked only in the app. A change to a column size needs the
            // same number changed here.
            if (!IsValidCaseMaxLength("부품명", "pname", _dtRow, 100)) { return false; }
            if (!IsValidCaseMaxLength("부품규격", "pnorm", _dtRow, 100)) { return false; }
            if (!IsValidCaseMaxLength("단위", "punit", _dtRow, 10)) { return false; }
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
