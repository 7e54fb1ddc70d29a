/*
 * Stores the parts attached to a sale line in sale_d_prod, keyed by midx, seq and subseq. Each
 * write also keeps two side effects in step: the customer's sale balance through
 * CustomersTable.UpdateCurrentBalance, and warehouse stock through StockCurrentTable.UpdateQty.
 * Insert adds tot_amt and issues qty from stock, update applies only the differences from the
 * row's Original values, and delete reads the stored row first so it can reverse both. Insert and
 * update take the sale master row as _parm to learn the customer and the office.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;

namespace Fenvonix.DbObject
{
    class SaleDetProdTable : TableBase
    {
        public bool IsSkipLog { get; set; }

        /// <summary>
        /// midx and seq match the sale_d line, as the delete query's join shows, and subseq is the
        /// third key.
        /// </summary>
        public SaleDetProdTable(ZalneVia.DB.Database _db)
            : base(_db, "sale_d_prod", "midx", true, "seq", true, "subseq", true)
        {
            IsSkipLog = false;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return GetNewRow_Key3(_dtTable, -1);
        }
        public override DataRow GetNewRow(DataTable _dtTable, int _insertPos)
        {
            DataRow newRow = base.GetNewRow_Key3(_dtTable, _insertPos);
            // New rows start with tax_type set to DBNull, replacing whatever value the base row
            // creation gave it.
            newRow["tax_type"] = DBNull.Value;
            return newRow;
        }

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (!base.IsValidInput(_saveMode, _dtRow))
                return false;

            // Checks stop at the first failure. Part and warehouse codes are required; name and
            // spec are limited to 100 and remarks to 500. qty must lie within ±999,999,999, and
            // price and tot_amt within ±999,999,999,999.
            if (!IsValidCaseRequired("부품", "pcode", _dtRow)) return false;
            if (!IsValidCaseRequired("창고", "scode", _dtRow)) return false;

            if (!IsValidCaseMaxLength("부품명", "pname", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("부품규격", "pnorm", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 500)) return false;

            if (!IsValidCaseRange("수량", "qty", _dtRow, -999999999, 999999999)) return false;
            if (!IsValidCaseRange("단가", "price", _dtRow, -999999999999, 999999999999)) return false;
            if (!IsValidCaseRange("합계금액", "tot_amt", _dtRow, -999999999999, 999999999999)) return false;
            return true;
        }

        public override bool InsertRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, bool _isCreatedTime = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                return false;
            }

            // _parm must be the sale master row. If it is not a DataRow, _dr is null, and the
            // balance and stock step throws NullReferenceException after the insert has already
            // run.
            DataRow _dr = _parm as DataRow;
            
            StringBuilder sbQueryPart = new StringBuilder();
            String sql;

            bool isMidInserted = IsMidInsertedRow_Key3(_dtRow);

            // The new subseq is allocated for the row; a value of 0 or less stops before any SQL.
            // midx and seq are written exactly as the row holds them.
            int newSeq = GetNewDtlSeq_Key3(_dtRow, "", "", "");
            if (newSeq <= 0) return false;

            if (isMidInserted)
            {
                InsertMidRow_Key3(newSeq, _dtRow);
            }

            sbQueryPart.Clear();
            sql = "INSERT INTO " + TableName + " (midx, seq, subseq, pcode, scode, pname, pnorm, punit, pstate, tax_type, " +
                  "qty, price, sup_amt, vat, dc, tot_amt";

            sql += ", data_created, data_creator, data_updater";

            sql += ") VALUES (";
            m_db.InsertAppendN(sbQueryPart, _dtRow["midx"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["seq"]);
            m_db.InsertAppendN(sbQueryPart, newSeq);
            m_db.InsertAppendN(sbQueryPart, _dtRow["pcode"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["scode"]);
            
            m_db.InsertAppendA(sbQueryPart, _dtRow["pname"]);
            m_db.InsertAppendA(sbQueryPart, _dtRow["pnorm"]);
            m_db.InsertAppendA(sbQueryPart, _dtRow["punit"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["pstate"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["tax_type"]);
            
            m_db.InsertAppendN(sbQueryPart, _dtRow["qty"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["price"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["sup_amt"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["vat"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["dc"]);
            m_db.InsertAppendN(sbQueryPart, _dtRow["tot_amt"]);
            
            m_db.InsertAppendN(sbQueryPart, "NOW()");
            // Creator and updater are always the logged-in user, not values taken from the row.
            m_db.InsertAppendN(sbQueryPart, GVar.LoginUser.UserCode);
            m_db.InsertAppendN(sbQueryPart, GVar.LoginUser.UserCode);

            sbQueryPart.Append(")");
            sql += sbQueryPart.ToString();
            sbQueryPart.Clear();
            // A result of 0 or less returns false before any balance or stock change.
            if (m_db.ExecuteNonQuerySilent(sql) <= 0)
            {
                return false;
            }

            // Writes the allocated subseq back as the third key. AcceptChanges then makes the
            // current values the Original version that UpdateRow later compares against.
            _dtRow[KeyField3] = newSeq;
            _dtRow["data_created"] = DateTime.Now;
            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();

            //재고관리
            int ccode = GMod.ConvertToInt(_dr["ccode"]);

            int pcode = GMod.ConvertToInt(_dtRow["pcode"]);
            int scode = GMod.ConvertToInt(_dtRow["scode"]);
            int ocode = GMod.ConvertToInt(_dr["ocode"]);

            // The receivable grows by tot_amt and qty leaves stock at the row's warehouse in the
            // master's office. For example, 3 units totalling 30000 add 30000 to the balance and
            // apply -3 to stock. tot_amt is unboxed with (double), so it must hold a Double.
            double qty = GMod.ConvertToDouble(_dtRow["qty"]);

            // 미수금
            CustomersTable.UpdateCurrentBalance(m_db, ccode, (double)_dtRow["tot_amt"], BizMode.SALE, 0, ocode);

            // 매출로 인한 출고

            StockCurrentTable.UpdateQty(m_db, pcode, qty * -1, scode, ocode, true);


            return true;
        }


        public override bool UpdateRow(DataRow _dtRow, object _parm, bool _isCheckedValidity = false, DataInputPath _dataInputPath = DataInputPath.NONE)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow))
            {
                return false;
            }

            String sql;

            // ccode and ocode come from the current sale master row and are used both to reverse
            // the old values and to apply the new ones.
            DataRow _dr = _parm as DataRow;
            int ccode = (int)_dr["ccode"];
            int ocode = (int)_dr["ocode"];

            // Original values must be read before the update and before AcceptChanges. The row
            // needs an Original version, as a loaded or accepted row has, or these reads throw.
            int oldPcode = (int)_dtRow["pcode", DataRowVersion.Original];
            int oldScode = (int)_dtRow["scode", DataRowVersion.Original];

            double oldQty = (double)_dtRow["qty", DataRowVersion.Original];
            double oldTot = (double)_dtRow["tot_amt", DataRowVersion.Original];

            StringBuilder sbQueryPart = new StringBuilder();

            sql = "UPDATE " + TableName + " SET ";
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "pcode");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "scode");
            

            m_db.UpdateAppendA(sbQueryPart, _dtRow, "pname");
            m_db.UpdateAppendA(sbQueryPart, _dtRow, "pnorm");
            m_db.UpdateAppendA(sbQueryPart, _dtRow, "punit");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "pstate");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "tax_type");

            m_db.UpdateAppendN(sbQueryPart, _dtRow, "qty");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "price");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "sup_amt");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "vat");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "dc");
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "tot_amt");
            
            m_db.UpdateAppendN(sbQueryPart, _dtRow, "data_updater");

            sbQueryPart.AppendFormat(" WHERE {0}={1} AND {2}={3} AND {4}={5}",
                KeyField, _dtRow[KeyField],
                KeyField2, _dtRow[KeyField2],
                KeyField3, _dtRow[KeyField3]);
            //////////////////////////  데이터 입력 쿼리문 끝///////////////////////            
            sql += sbQueryPart.ToString();

            // On failure, nothing in the balance or stock has changed and the row keeps its edits.
            if (m_db.ExecuteNonQuery(sql) <= 0)
            {
                return false;
            }
            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();

            //재고관리
            int pcode = (int)_dtRow["pcode"];
            int scode = (int)_dtRow["scode"];

            double qty = (double)_dtRow["qty"];
            double tot = (double)_dtRow["tot_amt"];
            double diff = (qty - oldQty);
            // Only the difference reaches the balance: an old total of 30000 and a new one of
            // 36000 give +6000, and a lower total gives a negative adjustment.
            double tot_diff = tot - oldTot;

            // 미수금
            CustomersTable.UpdateCurrentBalance(m_db, ccode, tot_diff, BizMode.SALE, 0, ocode);

            #region 수정처리...

            // 매출로 인한 출고

            if (pcode == oldPcode)
            {
                // Same part and warehouse: only the quantity change moves stock, negated. Old 3
                // and new 5 apply -2, and an unchanged qty makes no call.
                if (scode == oldScode)
                {
                    if (qty != oldQty)
                    {
                        StockCurrentTable.UpdateQty(m_db, pcode, diff * -1, scode, ocode, true);
                    }
                }
                else
                {
                    // Warehouse changed: the old quantity goes back to the old warehouse and the
                    // full new quantity is taken from the new one.
                    StockCurrentTable.UpdateQty(m_db, pcode, oldQty, oldScode, ocode, true);
                    StockCurrentTable.UpdateQty(m_db, pcode, qty * -1, scode, ocode, true);
                }
            }
            else
            {
                // Part changed: the old part is returned to its old warehouse and the new part is
                // issued at the new warehouse, whether or not the warehouse changed too.
                StockCurrentTable.UpdateQty(m_db, oldPcode, oldQty, oldScode, ocode, true);
                StockCurrentTable.UpdateQty(m_db, pcode, qty * -1, scode, ocode, true);
            }
            #endregion
            return true;
        }


        public override bool IsValidDelete(string _mastCode, string _detCode, string _subDetCode)
        {
            // Only the base master-level check runs; the detail and sub-detail keys are not
            // examined.
            if (!base.IsValidDelete(_mastCode))
                return false;

            return true;
        }


        public override bool DeleteRow(string _mastCode, string _detSeq, string _subDet, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_mastCode, _detSeq, _subDet))
            {
                return false;
            }

            long mastNo, detNo, subNo;
            // A key that does not parse as a long returns false before the database is touched.
            // The parsed numbers also keep the lookup query numeric.
            if (!long.TryParse(_mastCode, out mastNo) || !long.TryParse(_detSeq, out detNo) || !long.TryParse(_subDet, out subNo))
                return false;

            // 미수금 삭제
            String sql = "SELECT m.ccode, m.ocode, dp.* " +
                            " FROM sale_m m" +
                            " INNER JOIN sale_d d ON m.midx = d.midx" +
                            " INNER JOIN sale_d_prod dp ON (d.midx = dp.midx AND d.seq = dp.seq)" +
                            " WHERE dp.midx = " + mastNo + " AND dp.seq = " + detNo + " AND dp.subseq = " + subNo;

            // The stored row is read before deleting, because the reversal needs its ccode, ocode,
            // part, warehouse, qty and tot_amt. If no row is found, the method returns false.
            DataRow dr = m_db.GetDataRow(sql);
            if (dr == null)
                return false;

            int ccode = (int)dr["ccode"];
            int ocode = (int)dr["ocode"];
            int scode = (int)dr["scode"];
            int pcode = (int)dr["pcode"];
            double qty = (double)dr["qty"];
            // After a successful delete, the balance is lowered by tot and qty is returned to
            // stock; 3 units totalling 30000 apply -30000 and +3. If the delete fails, neither
            // changes.
            double tot = (double)dr["tot_amt"];


            if (m_db.ExecuteDeleteN(TableName,
                                    KeyField, _mastCode,
                                    KeyField2, _detSeq,
                                    KeyField3, _subDet)
                                    <= 0)
            {
                System.Windows.MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            // 미수금
            CustomersTable.UpdateCurrentBalance(m_db, ccode, tot * -1, BizMode.SALE, 0, ocode);

            // 매출로 인한 입고
            StockCurrentTable.UpdateQty(m_db, pcode, qty, scode, ocode, true);

            return true;
        }

    }
}
