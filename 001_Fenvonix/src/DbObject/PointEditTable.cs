/*
 * Records manual point adjustments in point_edit and keeps customers.cur_pt in step with them.
 * Inserting writes the adjustment, stores the generated nidx in the row and adds the point to the
 * customer. Updating rewrites the adjustment; it then applies the difference, or, when the
 * customer changed, takes the old point off the old customer and adds the new point to the new
 * one. DeleteRowNew removes the adjustment and then subtracts its point. Each cur_pt change reads
 * the current value and writes back the computed total. Static helpers read a customer's point
 * index and cash/card rates, and a product's point rate for an office.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using ZalneVia.DB;

namespace Fenvonix.DbObject
{
    class PointEditTable : TableBase
    {
        private const string TABLE_NAME = "point_edit";
        private const string CODE_FIELD = "nidx";

        public PointEditTable(Database _db)
            : base(_db, TABLE_NAME, CODE_FIELD, true)
        {
        }

        #region 추가, 수정, 삭제기능
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Passing _isCheckedValidity as true skips IsValidInput entirely.
            if (_isCheckedValidity == true || IsValidInput(SaveMode.ADDNEW, _dtRow))
            {
                // The adjustment row is written first; if updating the customer total then fails,
                // the point_edit row is deleted again.
                if (!InsertPoint(_dtRow))
                {
                    return false;
                }
                if (!IUpdateCustomersPoint(_dtRow))
                {
                    m_db.ExecuteDeleteN(TABLE_NAME, KeyField, _dtRow[KeyField].ToString());
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        private bool InsertPoint(DataRow _dtRow)
        {
            string query = string.Empty;
            StringBuilder strBuilder = new StringBuilder();

            query = "INSERT INTO point_edit (dealdate, ccode, ocode, point, remarks, data_created, data_creator, data_updater) VALUES (";
            // dealdate is reformatted to yyyy-MM-dd and, like remarks, goes through InsertAppendA.
            // The code and amount columns use InsertAppendN.
            m_db.InsertAppendA(strBuilder, GMod.ConvertToDateTimeString(_dtRow["dealdate"].ToString(), "yyyy-MM-dd"));
            m_db.InsertAppendN(strBuilder, _dtRow["ccode"]);
            m_db.InsertAppendN(strBuilder, _dtRow["ocode"]);
            m_db.InsertAppendN(strBuilder, _dtRow["point"]);
            m_db.InsertAppendA(strBuilder, _dtRow["remarks"]);
            m_db.InsertAppendN(strBuilder, "NOW()");
            m_db.InsertAppendN(strBuilder, _dtRow["data_creator"]);
            m_db.InsertAppendN(strBuilder, _dtRow["data_updater"]);
            strBuilder.Append(")");
            query += strBuilder.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }

            // The generated id is read straight after the INSERT and stored in the row's nidx.
            // InsertRow needs it to delete the row again if the customer update fails.
            int lastID = m_db.GetLastInsertID();
            _dtRow[KeyField] = lastID;
            return true;
        }
        private bool IUpdateCustomersPoint(DataRow _dtRow)
        {
            string query = string.Empty;
            double dResultPoint = 0;

            int ccode;
            // The customer is taken from the row's "code" column, not from "ccode". A value that
            // does not parse as an integer returns false before any query runs.
            if (!int.TryParse(_dtRow["code"].ToString(), out ccode))
            {
                return false;
            }

            query = "select cur_pt from customers where code = " + ccode.ToString();
            // The new total is the stored cur_pt plus the adjustment. For example, cur_pt 120 with
            // point 30 gives 150, and point -30 gives 90.
            dResultPoint = double.Parse(m_db.ExecuteScalar(query, false).ToString()) + double.Parse(_dtRow["point"].ToString());
            query = string.Empty;
            query = " UPDATE customers SET ";
            query = query + " cur_pt = " + dResultPoint.ToString() + ", data_updated = data_updated where code = " + ccode.ToString();
            
            // Only a negative result counts as failure here. An update that affects zero rows
            // still returns true, unlike InsertPoint, which treats zero as failure.
            if (m_db.ExecuteNonQuery(query) < 0)
            {
                return false;
            }
            return true;
        }

        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (_isCheckedValidity == true || IsValidInput(SaveMode.EDIT, _dtRow))
            {
                // The stored ccode is read before UpdatePoint overwrites it. Reading it afterwards
                // would always return the new value.
                object oldCcode = m_db.ExecuteScalar("select ccode from point_edit where " + KeyField + " = " + GMod.ConvertToInt(_dtRow[KeyField]), false);
                if (!UpdatePoint(_dtRow))
                {
                    return false;
                }
                // If the stored customer differs from the row's "code", the old customer loses
                // oldpoint and the new one gains point. Moving an adjustment from customer 7 to
                // customer 9 with oldpoint 50 and point 80 takes 50 from 7 and adds 80 to 9.
                if (oldCcode != null && oldCcode != DBNull.Value && oldCcode.ToString() != _dtRow["code"].ToString())
                {
                    if (!DUpdateCustomersPoint(oldCcode.ToString(), double.Parse(_dtRow["oldpoint"].ToString())))
                    {
                        return false;
                    }
                    if (!IUpdateCustomersPoint(_dtRow))
                    {
                        return false;
                    }
                }
                else if (!UUpdateCustomersPoint(_dtRow))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        private bool UpdatePoint(DataRow _dtRow)
        {
            string query;
            StringBuilder strBuilder = new StringBuilder();

            // The row must carry dealdate, ccode, ocode, point, remarks, data_updater and its
            // nidx. The WHERE clause selects by nidx.
            query = "UPDATE point_edit SET ";
            m_db.UpdateAppendA(strBuilder, _dtRow, "dealdate");
            m_db.UpdateAppendN(strBuilder, _dtRow, "ccode");
            m_db.UpdateAppendN(strBuilder, _dtRow, "ocode");
            m_db.UpdateAppendN(strBuilder, _dtRow, "point");
            m_db.UpdateAppendA(strBuilder, _dtRow, "remarks");
            m_db.UpdateAppendN(strBuilder, _dtRow, "data_updater");
            strBuilder.AppendFormat(" WHERE {0} = {1}", KeyField, GMod.ConvertToInt(_dtRow[KeyField]));
            query += strBuilder.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }
            return true;
        }

        private bool UUpdateCustomersPoint(DataRow _dtRow)
        {
            string query = string.Empty;
            double dEdit_Pt = 0;
            double dResultPoint = 0;

            int ccode;
            if (!int.TryParse(_dtRow["code"].ToString(), out ccode))
            {
                return false;
            }

            query = "select cur_pt from customers where code = " + ccode.ToString();
            double dCurPoint = double.Parse(m_db.ExecuteScalar(query, false).ToString());

            dEdit_Pt = double.Parse(_dtRow["oldpoint"].ToString());
            // Reverses the old amount and applies the new one. For example, cur_pt 200 with
            // oldpoint 50 and point 80 gives 230.
            dResultPoint = dCurPoint - dEdit_Pt + double.Parse(_dtRow["point"].ToString());
            
            query = string.Empty;
            query = " UPDATE customers SET ";
            query = query + " cur_pt = " + dResultPoint.ToString() + ", data_updated = data_updated where code = " + ccode.ToString();

            if (m_db.ExecuteNonQuery(query) < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true without deleting anything. DeleteRowNew is the delete path that also takes
        /// the customer code so the point can be reversed.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            return true;
        }

        public bool DeleteRowNew(string _code, string _ccode, bool _isCheckedValidity = false)
        {
            // The row is read before the delete so its point is still known when cur_pt is
            // adjusted afterwards.
            DataRow dRow = m_db.GetDataRow(TABLE_NAME, KeyField, _code, true);
            double dEdit_Pt = 0;

            dEdit_Pt = GMod.ConvertToDouble(dRow["point"]);

            if (_isCheckedValidity == true || IsValidDelete(_code))
            {
                // The delete must affect a row before any point is subtracted. Otherwise a message
                // box reports the failure and the customer's cur_pt is left untouched.
                if (m_db.ExecuteDeleteN(TABLE_NAME, KeyField, _code) <= 0)
                {
                    MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                    return false;
                }
                // Uses the caller's _ccode, not the ccode stored in the deleted row.
                if (!DUpdateCustomersPoint(_ccode, dEdit_Pt))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        private bool DUpdateCustomersPoint(string _code, double _dEdit_Pt)
        {
            string query = string.Empty;
            double dResultPoint = 0;

            int ccode;
            if (!int.TryParse(_code, out ccode))
            {
                return false;
            }

            query = "select cur_pt from customers where code = " + ccode.ToString();
            // Removes the adjustment from the stored total. For example, cur_pt 150 after deleting
            // point 30 gives 120.
            dResultPoint = double.Parse(m_db.ExecuteScalar(query, false).ToString()) - _dEdit_Pt;

            query = string.Empty;
            query = " UPDATE customers SET ";
            query = query + " cur_pt = " + dResultPoint.ToString() + ", data_updated = data_updated where code = " + ccode.ToString();

            if (m_db.ExecuteNonQuery(query) < 0)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 유효성 체크
        /// <summary>
        /// After the base checks, dealdate and point are required and remarks may hold at most 100
        /// characters.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if (base.IsValidInput(_saveMode, _dtRow) == false)
            {
                return false;
            }

            if (!IsValidCaseRequired("조정일자", "dealdate", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseRequired("조정포인트", "point", _dtRow))
            {
                return false;
            }

            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100))
            {
                return false;
            }
            if (_saveMode == SaveMode.ADDNEW)
            {
                // The uniqueness check runs only when nidx already holds a value. A new row
                // normally has a null nidx until InsertPoint fills it from the generated id.
                if (_dtRow[KeyField] != DBNull.Value)
                {
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override bool IsValidDelete(string _code)
        {
            if (base.IsValidDelete(_code) == false)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region 기타

        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }
        #endregion
        #region 정적함수입니다.

        #region 뿌리1_포인트인덱스 조회
        /// <summary>
        /// 포인트인덱스를 조회한다.
        /// </summary>
        /// <returns></returns>
        public static int GetPointType(Database _db, int _ccode)
        {
            int nPoint_Type = 0;

            // Returns 0 when the customer has no row.
            string query = string.Format("SELECT pt_index FROM customers WHERE code = {0}", _ccode);

            DataTable dt = _db.GetDataTable(query, true);
            if (dt == null || dt.Rows.Count == 0)
            {
                return nPoint_Type;
            }

            nPoint_Type = int.Parse(dt.Rows[0]["pt_index"].ToString());

            return nPoint_Type;
        }
        #endregion

        #region 뿌리2_제품 적립률 조회

        public static double GetProdtPointRate(Database _db, int _pcode, int _ocode)
        {
            double pointrate = 0;

            string query = string.Format("SELECT pointrate FROM product_d WHERE pcode = {0} and  ocode = {1}", _pcode, _ocode);

            DataTable dt = _db.GetDataTable(query, true);
            if (dt == null || dt.Rows.Count == 0)
            {
                return pointrate;
            }


            // An empty or NULL pointrate, whose ToString is empty, counts as 0. The stored
            // percentage is divided by 100, so 5 becomes 0.05.
            pointrate = double.Parse(string.IsNullOrEmpty(dt.Rows[0]["pointrate"].ToString()) ? "0" : dt.Rows[0]["pointrate"].ToString()) / 100;
            
            return pointrate;
        }

        #endregion

        #region 거래처, 적립률

        /// <summary>
        /// 거래처의 현금, 카드 적립률을 조회한다.
        /// </summary>
        /// <returns></returns>
        public static void GetCustomerPointRate(Database _db, int _ccode, out double _ptcash, out double _ptcard)
        {
            // Both outputs are set to 0 first, so each early return leaves zeros instead of
            // unassigned values.
            _ptcash = 0;
            _ptcard = 0;

            string query = string.Format("SELECT pt_cash, pt_card FROM customers WHERE code = {0}", _ccode);

            DataTable dt = _db.GetDataTable(query, true);
            if (dt == null)
            {
                return;
            }

            if (dt.Rows.Count == 0)
            {
                return;
            }

            _ptcash = double.Parse(dt.Rows[0]["pt_cash"].ToString());
            _ptcard = double.Parse(dt.Rows[0]["pt_card"].ToString());
        }
        #endregion
        #endregion

    }
}
