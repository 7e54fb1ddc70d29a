/*
 * Writes order master rows into one of two master tables, chosen by BizMode together with its
 * matching detail table, by building SQL text through the Database append helpers. Each write path
 * runs IsValidInput first unless the caller passes true to say validation already ran. It then
 * executes the statement and, on success, writes the generated key or timestamps back into the
 * DataRow and calls AcceptChanges. UpdateField and UpdateConsignee issue partial UPDATEs keyed by
 * midx. DeleteEmptyMaster removes a master that has no detail rows, and the static
 * GetWaitOrderAmount sums detail amounts whose out_tot_qty is zero for one customer over the last
 * 365 days.
 */
using ZalneVia.DB;
using ZalneVia;
using System;
using System.Data;
using System.Windows;
using System.Text;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 주문 마스터
    /// </summary>
    internal class SaleOrderMstTable : TableBase
    {
        /// <summary>
        /// Parallel arrays indexed by (int)BizMode, so the same index must pair a master table with
        /// its own detail table. A mode whose integer value is 1 selects sale_ord_m and sale_ord_d,
        /// and any value outside 0..1 throws IndexOutOfRangeException in the constructor.
        /// </summary>
        static string[] TABLE_NAMES = { "buy_ord_m", "sale_ord_m"};
        static string[] TABLE_DET_NAMES = { "buy_ord_d", "sale_ord_d" };

        /// <summary>
        /// Resolved once in the constructor from the mode, so every statement built by one instance
        /// targets the same master and detail pair.
        /// </summary>
        readonly string TABLE_NAME;
        readonly string TABLE_DET_NAME;
        const string CODE_FIELD = "midx";

        BizMode m_bizMode;

        /// <summary>
        /// Set by the caller before InsertRow. When true, the row's own data_created is inserted
        /// and kept; otherwise the database's NOW() is used and the local value is replaced.
        /// </summary>
        public bool isOldCreated = false;
        
        /// <summary>
        /// 생성자. _bizMode가 지정된 DbXXXTable을 얻는다.
        /// </summary>        
        public SaleOrderMstTable(Database _db, BizMode _bizMode) : base(_db, TABLE_NAMES[(int)_bizMode], CODE_FIELD,
            true)
        {
            m_bizMode = _bizMode;
            TABLE_NAME = TABLE_NAMES[(int)m_bizMode];
            TABLE_DET_NAME = TABLE_DET_NAMES[(int)m_bizMode];
        }

        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Passing true skips IsValidInput entirely, so the caller takes over the
            // required-field and length checks.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            string sqlCmd;
            StringBuilder appendCmd = new StringBuilder();

            sqlCmd = string.Format("INSERT INTO {0}", TABLE_NAME);
            // The column list and the append calls below must stay in the same order and count, 22
            // values in all; adding a column means adding one append at the matching position.
            sqlCmd += " (orddate, deliverydate, route, ordstate, ccode, ocode, charge_code, input_type," +
                      " remarks, gcode," +
                      " consignee_name, consignee_zipcode, consignee_addr_m, consignee_addr_d," +
                      " consignee_telno, consignee_hpno, transport_msg, freight_term, tracking_number" +
                      ", data_created, data_creator, data_updater";
            sqlCmd += ") VALUES (";

            m_db.InsertAppendD(appendCmd, _dtRow["orddate"]);
            m_db.InsertAppendD(appendCmd, _dtRow["deliverydate"]);

            m_db.InsertAppendN(appendCmd, _dtRow["route"]);
            m_db.InsertAppendN(appendCmd, _dtRow["ordstate"]);
            m_db.InsertAppendN(appendCmd, _dtRow["ccode"]);
            m_db.InsertAppendN(appendCmd, _dtRow["ocode"]);
            m_db.InsertAppendN(appendCmd, _dtRow["charge_code"]);
            m_db.InsertAppendN(appendCmd, _dtRow["input_type"]);

            m_db.InsertAppendA(appendCmd, _dtRow["remarks"]);
            m_db.InsertAppendN(appendCmd, _dtRow["gcode"]);

            m_db.InsertAppendA(appendCmd, _dtRow["consignee_name"]);
            m_db.InsertAppendA(appendCmd, _dtRow["consignee_zipcode"]);
            m_db.InsertAppendA(appendCmd, _dtRow["consignee_addr_m"]);
            m_db.InsertAppendA(appendCmd, _dtRow["consignee_addr_d"]);
            m_db.InsertAppendA(appendCmd, _dtRow["consignee_telno"]);
            m_db.InsertAppendA(appendCmd, _dtRow["consignee_hpno"]);
            m_db.InsertAppendA(appendCmd, _dtRow["transport_msg"]);
            m_db.InsertAppendN(appendCmd, _dtRow["freight_term"]);
            m_db.InsertAppendA(appendCmd, _dtRow["tracking_number"]);

            if (isOldCreated)
            {
                // The stored timestamp is reformatted as yyyy-MM-dd HH:mm:ss and goes through
                // InsertAppendA like the text columns. An empty data_created cannot be converted,
                // and Convert.ToDateTime throws.
                m_db.InsertAppendA(appendCmd, Convert.ToDateTime(_dtRow["data_created"].ToString())
                    .ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                // The literal NOW() is passed through InsertAppendN, the helper used for the
                // numeric columns, which leaves the creation time to the database clock.
                m_db.InsertAppendN(appendCmd, "NOW()");
            }

            m_db.InsertAppendN(appendCmd, _dtRow["data_creator"]);
            m_db.InsertAppendN(appendCmd, _dtRow["data_updater"]);

            appendCmd.Append(")");

            // insert into table: reg
            sqlCmd += appendCmd.ToString();
            // Zero affected rows counts as failure; the DataRow then keeps its pending changes and
            // no key is written back.
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            // update KeyField
            int lastID = m_db.GetLastInsertID();
            // GetLastInsertID is read straight after the INSERT on the same Database object so
            // that the new midx lands in the row's key column.
            _dtRow[KeyField] = lastID;

            // These local timestamps come from the client clock, so they can differ slightly from
            // the NOW() stored in the table.
            var now = DateTime.Now;
            if (isOldCreated == false)
            {
                _dtRow["data_created"] = now;
            }

            _dtRow["data_updated"] = now;

            // AcceptChanges marks the row unchanged so that later change tracking does not treat
            // the insert as still pending.
            _dtRow.AcceptChanges();
            
            return true;
        }

        /// <summary>
        /// Master 필드를 한 개씩 갱신하고 싶을 때.
        /// </summary>
        public bool UpdateField(DataRow _dtRow, string _fieldName, bool _isCheckedValidity = false)
        {
            // The whole row is validated as an edit even though only one field is written, so an
            // unrelated invalid field blocks this update.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string sqlCmd;
            StringBuilder appendCmd = new StringBuilder();

            sqlCmd = string.Format("UPDATE {0} SET ", TABLE_NAME);
            // The field name picks the helper for its SET entry: D for the two date columns, N for
            // the listed code, state and flag columns, and A for the rest through default.
            switch (_fieldName)
            {
                // These names append nothing here, so the statement sets only data_updater, which
                // still refreshes that column and the local data_updated.
                case "dealdate":
                case "dlvdate":
                case "cp_combobigo":
                case "cp_del_status":
                case "ask_delivery_type":
                case "ask_shipping_type":
                case "ask_price":
                case "ask_ship_charge":
                case "ask_special_charge":
                case "ask_etc_charge":
                case "ask_packing":
                case "ask_memo":
                    break;
                case "orddate":
                case "deliverydate":
                    m_db.UpdateAppendD(appendCmd, _dtRow, _fieldName);
                    break;
                case "route":
                case "ordstate":
                case "ccode":
                case "charge_code":
                case "charge_code_delivery":
                case "freight_term":
                case "gcode":
                    m_db.UpdateAppendN(appendCmd, _dtRow, _fieldName);
                    break;
                // Writing tools_returned also writes tools_return_user from the same row in the
                // same statement.
                case "tools_returned":  /* 장비회수 여부 */
                    m_db.UpdateAppendN(appendCmd, _dtRow, _fieldName);
                    m_db.UpdateAppendN(appendCmd, _dtRow, "tools_return_user");
                    break;
                case "data_updated":
                    // This overload takes the column name and the literal NOW(), so the database
                    // sets the time and the row's value is not used.
                    m_db.UpdateAppendN(appendCmd, "data_updated", "NOW()");
                    break;
                case "attachment_moto":
                    m_db.UpdateAppendA(appendCmd, _dtRow, _fieldName);
                    break;
                case "invoiceno_moto":
                    m_db.UpdateAppendA(appendCmd, _dtRow, _fieldName);
                    break;
                case "dealtime":
                    m_db.UpdateAppendA(appendCmd, _dtRow, _fieldName);
                    break;
                case "print_moto_yn":
                    m_db.UpdateAppendN(appendCmd, _dtRow, _fieldName);
                    break;
                case "purchasetype_mooto":
                    m_db.UpdateAppendN(appendCmd, _dtRow, _fieldName);
                    break;
                case "returnyn_mooto":
                    m_db.UpdateAppendN(appendCmd, _dtRow, _fieldName);
                    break;
                case "wori_doortype":
                    m_db.UpdateAppendN(appendCmd, _dtRow, _fieldName);
                    break;
                default:
                    m_db.UpdateAppendA(appendCmd, _dtRow, _fieldName);
                    break;
            }

            // Changing ccode also writes gcode from the row, so the row must already hold the
            // matching gcode. For example, UpdateField(row, "ccode") sets ccode, gcode and
            // data_updater in one UPDATE.
            if (_fieldName == "ccode")
            {
                // 거래처 갱신 시 그룹도 갱신
                m_db.UpdateAppendN(appendCmd, _dtRow, "gcode");
            }

            m_db.UpdateAppendN(appendCmd, _dtRow, "data_updater");

            // The key value is formatted straight into the WHERE clause, so the row must already
            // carry its midx from an earlier insert or load.
            appendCmd.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

            sqlCmd += appendCmd.ToString();
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            // When data_updated itself was the target, the local value is left alone because the
            // stored value came from the database NOW().
            if (_fieldName != "data_updated")
            {
                _dtRow["data_updated"] = DateTime.Now;
            }
            _dtRow.AcceptChanges();

            return true;
        }

        /// <summary>
        /// Rewrites all eight shipping columns plus data_updater in one UPDATE, so each of them
        /// must hold its intended value, not only the ones that changed.
        /// </summary>
        public bool UpdateConsignee(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string sqlCmd;
            StringBuilder appendCmd = new StringBuilder();

            sqlCmd = string.Format("UPDATE {0} SET ", TABLE_NAME);

            m_db.UpdateAppendA(appendCmd, _dtRow, "consignee_name");
            m_db.UpdateAppendA(appendCmd, _dtRow, "tracking_number");
            m_db.UpdateAppendA(appendCmd, _dtRow, "consignee_telno");
            m_db.UpdateAppendA(appendCmd, _dtRow, "consignee_hpno");
            m_db.UpdateAppendA(appendCmd, _dtRow, "consignee_zipcode");
            m_db.UpdateAppendA(appendCmd, _dtRow, "consignee_addr_m");
            m_db.UpdateAppendA(appendCmd, _dtRow, "consignee_addr_d");
            m_db.UpdateAppendA(appendCmd, _dtRow, "transport_msg");
            m_db.UpdateAppendN(appendCmd, _dtRow, "data_updater");
            
            appendCmd.AppendFormat(" WHERE {0}={1}", KeyField, _dtRow[KeyField]);

            sqlCmd += appendCmd.ToString();
            if (m_db.ExecuteNonQuery(sqlCmd) <= 0) return false;

            _dtRow["data_updated"] = DateTime.Now;
            _dtRow.AcceptChanges();

            return true;
        }

        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code)) return false;

            // ERP에서는 무조건 기본키로 삭제함.
            if (m_db.ExecuteDeleteN(TableName, KeyField, _code) <= 0)
            {
                // A delete that affects no rows is reported through a message box, so this method
                // shows UI and returns false instead of throwing.
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            return true;
        }

        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            // Checks run in order and stop at the first failure: base rules, then the three
            // required fields, then maximum lengths, then the zipcode format.
            if (!base.IsValidInput(_saveMode, _dtRow)) return false;

            if (!IsValidCaseRequired("주문일자", "orddate", _dtRow)) return false;
            if (!IsValidCaseRequired("납품예정일자", "deliverydate", _dtRow)) return false;
            if (!IsValidCaseRequired("거래처", "ccode", _dtRow)) return false;

            // Each number is the limit passed to IsValidCaseMaxLength, for example 7 for
            // consignee_zipcode and 500 for remarks.
            if (!IsValidCaseMaxLength("주문비고", "remarks", _dtRow, 500)) return false;

            if (!IsValidCaseMaxLength("받는 사람", "consignee_name", _dtRow, 70)) return false;
            if (!IsValidCaseMaxLength("배송지 우편번호", "consignee_zipcode", _dtRow, 7)) return false;
            if (!IsValidCaseMaxLength("배송지 주소 동명", "consignee_addr_m", _dtRow, 150)) return false;
            if (!IsValidCaseMaxLength("배송지 주소 번지", "consignee_addr_d", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("받는 사람 전화번호", "consignee_telno", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("받는 사람 휴대전화번호", "consignee_hpno", _dtRow, 20)) return false;
            if (!IsValidCaseMaxLength("배송 메모", "transport_msg", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("운송장번호", "tracking_number", _dtRow, 50)) return false;

            if (!IsValidFormat(ZalneVia.DataVerify.IsValidZipCode, "배송지 우편번호", "consignee_zipcode", _dtRow, true)) return false;

            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code)) return false;
            return true;
        }

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }

        // 상세가 없는 마스터 레코드 삭제
        public void DeleteEmptyMaster(int _midx)
        {
            // Deletes the master with this midx only when no row in the paired detail table shares
            // that midx. A master that still has details is left untouched, and the affected-row
            // count is ignored.
            string sql = string.Format("DELETE a FROM {0} AS a WHERE a.midx = {1} AND NOT EXISTS (SELECT 1 FROM {2} AS b WHERE a.midx = b.midx)", TABLE_NAME, _midx, TABLE_DET_NAME);
            m_db.ExecuteNonQuery(sql);
            
        }

        // 최근 1년간 미출고 주문 금액 반환
        public static double GetWaitOrderAmount(Database _db, BizMode _bizMode, int _custCode)
        {
            // The window starts at midnight 365 days before today, and the >= comparison includes
            // that first day.
            DateTime start = DateTime.Today.AddDays(-365);

            StringBuilder sbSQL = new StringBuilder();

            sbSQL.AppendFormat("SELECT SUM(d.tot_amt)");
            sbSQL.AppendFormat(" FROM {0} AS m", TABLE_NAMES[(int)_bizMode]);
            sbSQL.AppendFormat(" INNER JOIN {0} AS d ON m.midx = d.midx", TABLE_DET_NAMES[(int)_bizMode]);
            sbSQL.AppendFormat(" WHERE m.orddate >= '{0}'", Fenvonix.Modules.DateTimeUtil.GetDate(start));
            sbSQL.AppendFormat(" AND m.ccode = {0}", _custCode);
            // Only detail lines whose out_tot_qty is exactly zero are summed; a line with any
            // outgoing quantity is left out as a whole.
            sbSQL.AppendFormat(" AND d.out_tot_qty = 0");

            object obj = _db.ExecuteScalarObject(sbSQL.ToString());
            // With no matching rows, SUM yields NULL, so both null and DBNull are mapped to 0.
            if (obj == null || obj == DBNull.Value) return 0;

            // The value is unboxed directly, so this cast succeeds only when the scalar arrives
            // boxed as a double.
            return (double)obj;
        }
    }
}
