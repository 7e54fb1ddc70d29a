/*
 * Maintains multi_price rows, which are price entries keyed by nidx and identified by office
 * (ocode), product (pcode) and level (seq). It also supplies the price-level lists shown in combo
 * boxes. InsertRow and UpdateRow write one row each; UpdateRow and DeleteRow also take before and
 * after snapshots through a private ProductTable instance and write change logs from them.
 * UpdateProductDetTable_TotalOffice copies one price row to every other office, inserting or
 * updating per office. UpdateRow_Product saves product_m and then product_d fields from one
 * combined row. The static list builders read labels from multi_price_name and use the highest seq
 * in multi_price to decide how many levels to offer, never fewer than five.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using ZalneVia;
using ZalneVia.DB;

using Fenvonix.Modules;

namespace Fenvonix.DbObject
{
    internal class MultpriceTable : TableBase
    {

        //생략가능한 기본정보 입력
        private const int NIDX_MIN = 1;
        private const int NIDX_MAX = 1000000;
        /// <summary>
        /// This instance is built on GVar.Db, not on the _db passed to the constructor. Its
        /// GetBeforeTable, GetAfterTable and GetProductLogTable properties hold scratch data
        /// between taking a snapshot and writing the log.
        /// </summary>
        private ProductTable m_dbObject = new ProductTable(GVar.Db);

        // product_m                       product_d
        // code = pcode
        private const string MAST_TABLE_NAME = "product_m";
        /// <summary>
        /// The value "code" is also reused as the column name of office rows and of the combo table
        /// built in GetComboBoxMultiPriceList_Mooto, because those columns are named code too.
        /// </summary>
        private const string MAST_TABLE_PK = "code";

        private const string DET_TABLE_NAME = "product_d";
        private const string DET_TABLE_PK = "pcode";

        private const string CAT_TABLE_NAME = "multi_price";
        private const string CAT_TABLE_PK = "nidx";


        public MultpriceTable(Database _db)
            : base(_db, CAT_TABLE_NAME, CAT_TABLE_PK, true)
        {

        }


        #region 제품 multi_price table 변경

        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Only the length of remarks is validated. The same rule guards the update and the
            // all-office copy.
            if (_isCheckedValidity == false && this.IsValidInput_MutitPrice(_dtRow) == false)
            {
                return false;
            }


            // nidx is not in the column list. The database assigns it, and it is read back after
            // the insert.
            string strInsertSql = "INSERT INTO multi_price (";
            strInsertSql += "ocode, biztype, pcode, seq, price, price_type, remarks, ";
            strInsertSql += "data_created, data_creator, data_updater";
            strInsertSql += ") VALUES (";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            m_db.InsertAppendN(sb, _dtRow["ocode"]);
            m_db.InsertAppendN(sb, _dtRow["biztype"]);
            m_db.InsertAppendN(sb, _dtRow[DET_TABLE_PK]);
            m_db.InsertAppendN(sb, _dtRow["seq"]);
            m_db.InsertAppendN(sb, _dtRow["price"]);
            m_db.InsertAppendN(sb, _dtRow["price_type"]);
            m_db.InsertAppendA(sb, _dtRow["remarks"]);

            m_db.InsertAppendN(sb, "NOW()");

            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);

            sb.Append(")");
            strInsertSql += sb.ToString();

            //디비에 레코드추가
            if (m_db.ExecuteNonQuery(strInsertSql) <= 0)
            {
                return false;
            }

            // The generated nidx is written back into the caller's DataRow, so a later update or
            // delete of that row can target it.
            int last_insertion_id = m_db.GetLastInsertID();
            _dtRow[CAT_TABLE_PK] = last_insertion_id;




            // Once a price row exists, the shared empty flag for MultiPrice is cleared. The flag
            // is only written when it was set, so later inserts leave it alone.
            if (FnPrice.EmptyChecker.IsEmpty(FnPrice.EmptyChecker.CheckTables.MultiPrice))
            {//비어있는 상태였다면
                FnPrice.EmptyChecker.SetIsEmptyValue(FnPrice.EmptyChecker.CheckTables.MultiPrice, false);
            }


            return true;
        }


        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (_isCheckedValidity == false && this.IsValidInput_MutitPrice(_dtRow) == false)
            {
                return false;
            }

            // These direct casts need Int32 values in the columns; DBNull or another numeric type
            // throws InvalidCastException before any SQL runs. Together the three values pick the
            // row used for the before and after snapshots taken around the update.
            int nPcode = (int)_dtRow[DET_TABLE_PK];
            int nOcode = (int)_dtRow["ocode"];
            int nSeq = (int)_dtRow["seq"];
            //변경 전
            m_dbObject.GetBeforeTable = ProductTable.GetUpdateQueryResult(CAT_TABLE_NAME, nPcode, nOcode, nSeq);

            #region update query를 만들고 실행한다.
            // remarks is not in this SET list, so an update never changes it. The row is matched
            // by nidx, while ocode, pcode and seq can all be rewritten.
            string strUpdateSql = "UPDATE multi_price SET ";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            m_db.UpdateAppendA(sb, _dtRow, "ocode");
            m_db.UpdateAppendA(sb, _dtRow, "biztype");
            m_db.UpdateAppendA(sb, _dtRow, DET_TABLE_PK);
            m_db.UpdateAppendN(sb, _dtRow, "seq");
            m_db.UpdateAppendN(sb, _dtRow, "price");
            m_db.UpdateAppendN(sb, _dtRow, "price_type");
            
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            
            sb.AppendFormat(" WHERE {0} = {1}", CAT_TABLE_PK, _dtRow[CAT_TABLE_PK]);
            strUpdateSql += sb.ToString();



            //디비에 레코드 업데이트
            if (m_db.ExecuteNonQuery(strUpdateSql) <= 0)
            {
                return false;
            }


            //변경 후
            m_dbObject.GetAfterTable = ProductTable.GetUpdateQueryResult(CAT_TABLE_NAME, nPcode, nOcode, nSeq);
            // The comparison only runs when the after snapshot has rows. Each row
            // CompareBeforeAfter returns is then passed to WriteUpdatedLog.
            if (m_dbObject.GetAfterTable != null && m_dbObject.GetAfterTable.Rows.Count > 0)
            {
                m_dbObject.GetProductLogTable = ProductTable.CompareBeforeAfter(m_dbObject.GetBeforeTable, m_dbObject.GetAfterTable, nPcode, nOcode, false, CAT_TABLE_NAME);
            }

            if (m_dbObject.GetProductLogTable != null && m_dbObject.GetProductLogTable.Rows.Count > 0)
            {
                foreach (DataRow dt in m_dbObject.GetProductLogTable.Rows)
                {
                    // window_name and remarks are static on ProductTable, so whatever screen set
                    // them before this call supplies the source and note for every log row.
                    ProductTable.WriteUpdatedLog(dt, CAT_TABLE_NAME, ProductTable.window_name, ProductTable.remarks);
                }
            }

            // Clearing the scratch tables and the static window_name and remarks after logging
            // keeps them from carrying into the next logged change.
            m_dbObject.GetBeforeTable = null;
            m_dbObject.GetAfterTable = null;
            m_dbObject.GetProductLogTable = null;
            ProductTable.window_name = string.Empty;
            ProductTable.remarks = string.Empty;

            #endregion update query를 만들고 실행한다.


            return true;
        }
        #endregion

        #region 제품 product_d table 변경

        public bool UpdateProductDetTable_TotalOffice(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (_isCheckedValidity == false && this.IsValidInput_MutitPrice(_dtRow) == false)
            {
                return false;
            }

            DataTable dtOffice;
            string strSql = string.Empty;            
            string ocode = string.Empty;
            bool isStatus = false;

            // group by code gives one row per distinct office code. With no offices at all, the
            // method returns false at once.
            strSql = "select code from offices group by code";
            dtOffice = m_db.GetDataTable(strSql, true);

            if (dtOffice.Rows.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < dtOffice.Rows.Count; i++)
            {
                DataRow dt = dtOffice.Rows[i];

                // The row's own office is skipped. Every other office gets a copy of biztype,
                // pcode, seq, price and price_type.
                if (_dtRow["ocode"].ToString() != dt[MAST_TABLE_PK].ToString())
                {
                    ocode = string.Empty;

                    strSql = "SELECT a.nidx";
                    strSql += " FROM multi_price AS a";
                    strSql += " WHERE";
                    strSql += " a.ocode = " + dt[MAST_TABLE_PK].ToString();
                    strSql += " AND a.pcode = " + _dtRow[DET_TABLE_PK].ToString();
                    strSql += " AND a.seq = " + _dtRow["seq"].ToString();

                    // The ExecuteScalar result is used as text. An empty string means this office
                    // has no multi_price row for the product and seq yet; otherwise it holds that
                    // row's nidx.
                    ocode = GVar.Db.ExecuteScalar(strSql);                   

                    if (ocode == "")
                    {//총거래처에 내역이 없으면 INSERT

                        string strInsertSql = "INSERT INTO multi_price (";
                        strInsertSql += "ocode, biztype, pcode, seq, price, price_type, remarks, ";
                        strInsertSql += "data_created, data_creator, data_updater";
                        strInsertSql += ") VALUES (";

                        System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                        // The target office code replaces the row's own ocode; every other value
                        // comes from _dtRow.
                        m_db.InsertAppendN(sb1, dt[MAST_TABLE_PK].ToString());
                        m_db.InsertAppendN(sb1, _dtRow["biztype"]);
                        m_db.InsertAppendN(sb1, _dtRow[DET_TABLE_PK]);
                        m_db.InsertAppendN(sb1, _dtRow["seq"]);
                        m_db.InsertAppendN(sb1, _dtRow["price"]);
                        m_db.InsertAppendN(sb1, _dtRow["price_type"]);
                        m_db.InsertAppendA(sb1, _dtRow["remarks"]);
                        m_db.InsertAppendN(sb1, "NOW()");
                        m_db.InsertAppendN(sb1, _dtRow["data_creator"]);
                        m_db.InsertAppendN(sb1, _dtRow["data_updater"]);

                        sb1.Append(")");
                        strInsertSql += sb1.ToString();

                        //디비에 레코드추가
                        if (m_db.ExecuteNonQuery(strInsertSql) <= 0)
                        {
                            // A failed insert stops the loop and the method returns false. Offices
                            // handled earlier in the loop stay written.
                            isStatus = false;
                            break;
                        }
                        isStatus = true;
                    }
                    else
                    {//총거래처에 내역이 있으면 UPDATE
                        string strUpdateSql = "UPDATE multi_price SET ";
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();

                        m_db.UpdateAppendA(sb, _dtRow, "biztype");
                        m_db.UpdateAppendA(sb, _dtRow, DET_TABLE_PK);
                        m_db.UpdateAppendN(sb, _dtRow, "seq");
                        m_db.UpdateAppendN(sb, _dtRow, "price");
                        m_db.UpdateAppendN(sb, _dtRow, "price_type");
                        m_db.UpdateAppendN(sb, _dtRow, "data_updater");
                        // The UPDATE is matched by the nidx found above and leaves ocode
                        // unchanged. pcode and seq in the SET list equal the values used in the
                        // lookup.
                        sb.AppendFormat(" WHERE {0} = {1}", CAT_TABLE_PK, ocode);
                        strUpdateSql += sb.ToString();
                        

                        //디비에 레코드 업데이트
                        if (m_db.ExecuteNonQuery(strUpdateSql) <= 0)
                        {
                            // As with the insert, a failed update ends the loop with false, after
                            // earlier offices were already written.
                            isStatus = false;
                            break;
                        }
                        isStatus = true;

                    }
                }
            }



            // isStatus is true only when at least one other office was written and no write
            // failed. For example, when the only office is the row's own, nothing runs and the
            // result is false.
            if (isStatus)
            {
                return true;
            }


            return false;

        }





        public bool UpdateRow_Product(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // IsValidInput_new runs even when _isCheckedValidity is true, but its failure stops
            // the save only when the flag is false.
            if (this.IsValidInput_new(_dtRow) == false && _isCheckedValidity == false)
            {
                return false;
            }

            // product_m is written before product_d. If the second update fails, the first has
            // already run and the method still returns false.
            if (this.UpdateProductMastTable(_dtRow) == false)
            {
                return false;
            }

            if (this.UpdateProductDetTable(_dtRow) == false)
            {
                return false;
            }
            


            return true;

        }




        private bool UpdateProductMastTable(DataRow _dtRow)
        {
            string strUpdateSql = string.Empty;

            strUpdateSql = "UPDATE product_m SET ";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            m_db.UpdateAppendA(sb, _dtRow, "code2");
            m_db.UpdateAppendA(sb, _dtRow, "norm");
            m_db.UpdateAppendA(sb, _dtRow, "pce_bcode1");
            m_db.UpdateAppendN(sb, _dtRow, "packqty");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            // product_m is matched by code. data_updater is set along with code2, norm, pce_bcode1
            // and packqty.
            sb.AppendFormat(" WHERE {0} = {1}", MAST_TABLE_PK, _dtRow[MAST_TABLE_PK]);
            strUpdateSql += sb.ToString();


            if (m_db.ExecuteNonQuery(strUpdateSql) <= 0)
            {
                return false;
            }

            return true;

        }


        private bool UpdateProductDetTable(DataRow _dtRow)
        {
            string strUpdateSql = string.Empty;


            strUpdateSql = "UPDATE product_d SET ";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            m_db.UpdateAppendN(sb, _dtRow, "buyprice");
            m_db.UpdateAppendN(sb, _dtRow, "saleprice");
            m_db.UpdateAppendN(sb, _dtRow, "baseprice");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            // The detail row is matched on pcode equal to the row's code and on the row's ocode,
            // so only that office's buy, sale and base prices change.
            sb.AppendFormat(" WHERE {0} = {1} and {2} = {3}", DET_TABLE_PK, _dtRow[MAST_TABLE_PK], "ocode", _dtRow["ocode"]);
            strUpdateSql += sb.ToString();
            

            if (m_db.ExecuteNonQuery(strUpdateSql) <= 0)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Only length limits are checked here: code2 up to 30 characters and pce_bcode1 up to 50.
        /// </summary>
        public bool IsValidInput_new(DataRow _dtRow)
        {

            if (IsValidCaseMaxLength("관리코드", "code2", _dtRow, 30) == false)
            {
                return false;
            }

            if (IsValidCaseMaxLength("낱개바코드1", "pce_bcode1", _dtRow, 50) == false)
            {
                return false;
            }

            return true;
        }

        #endregion



        public bool IsValidInput_MutitPrice(DataRow _dtRow)
        {

            if (IsValidCaseMaxLength("비고", "remarks", _dtRow, 100) == false)
            {
                return false;
            }

            return true;
        }



        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            #region 유효체크
            if (_isCheckedValidity == false && IsValidDelete(_code) == false)
            {
                return false;
            }
            #endregion
            
            //변경 전
            m_dbObject.GetBeforeTable = ProductTable.GetDeleteQueryResult(CAT_TABLE_NAME, int.Parse(_code), 0, 0);

            #region delete 실행

            // The before snapshot taken just above must be read while the row still exists. It
            // uses int.Parse, which throws for a non-numeric _code before anything is deleted.
            if (m_db.ExecuteDeleteN(CAT_TABLE_NAME, CAT_TABLE_PK, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }
            #endregion delete 실행

            // The delete log is written only after a successful delete, and only when the snapshot
            // found rows.
            if (m_dbObject.GetBeforeTable != null && m_dbObject.GetBeforeTable.Rows.Count > 0)
            {
                m_dbObject.WriteDeletedLog(m_dbObject.GetBeforeTable, CAT_TABLE_NAME);
            }

            return true;
        }

        public static void GetFillComboBoxMultiPrice(System.Windows.Controls.ComboBox _cmb, BizMode _bizmode, int _Selectindex = 0)
        {

            // Items are KeyValuePairs and the combo shows their Value text. SelectedIndex comes
            // from the parameter, and the default 0 selects the base-price entry.
            _cmb.ItemsSource = GetComboBoxMultiPriceList(_bizmode);
            _cmb.DisplayMemberPath = "Value";

            if (_Selectindex == 0)
            {
                _cmb.SelectedIndex = 0;
            }
            else 
            {
                _cmb.SelectedIndex = _Selectindex;
            }

        }


        public static List<KeyValuePair<int, string>> GetComboBoxMultiPriceList(BizMode _bizmode)
        {

            // BOTH is read as SALE, and the enum's int value goes straight into the SQL filter on
            // biztype.
            if (_bizmode == BizMode.BOTH)
            {
                _bizmode = BizMode.SALE;
            }

            //판매다단가명
            string strSql = "select seq, CASE pricename WHEN '' THEN CONCAT(CAST(seq AS CHAR),'번 단가') ELSE pricename END AS pricename from multi_price_name " +
                            "  where  biztype = " + ((int)_bizmode).ToString() + " order by seq asc ";

            // The query itself turns an empty pricename into the numbered label, which is the same
            // form the code below uses when no row exists.
            DataTable dtTable = GVar.Db.GetDataTable(strSql);

            //판매다단가 개수 / 최소 5(행추가 버튼이 없이 무조건 5개 까지 나와야함)

            string strSql1 = " select ifnull(max(seq),0) as max_num from multi_price " +
                            "   where   " +
                            "   biztype = " + ((int)_bizmode).ToString();

            // max_num is the highest seq used for this biztype, or 0 when there is none. For
            // example, 3 gives 5 levels and 8 gives 8.
            int iMaxNum = int.Parse(GVar.Db.GetDataTable(strSql1).Rows[0]["max_num"].ToString());

            if (iMaxNum < 6) iMaxNum = 5;// 무조건 5개 까지 보여주기

            if (dtTable.Rows.Count > 0)
            {
                //판매다단가명
                List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
                list.Add(new KeyValuePair<int, string>(0, "기본단가"));

                for (int i = 1; i <= iMaxNum; i++)
                {
                    DataRow dr = null;
                    // Names are taken by position in the seq-ordered result, not matched on seq.
                    // With names stored for seq 1, 2 and 4, entry 3 shows the name of seq 4 and
                    // entry 4 falls back to its numbered label. Names beyond iMaxNum are ignored.
                    if (dtTable.Rows.Count >= i)
                    {
                        dr = dtTable.Rows[i - 1];
                    }
                    else
                    {
                        dr = null;
                    }

                    if (dr != null)
                    {
                        list.Add(new KeyValuePair<int, string>(i, dr["pricename"].ToString()));
                    }
                    else
                    {
                        list.Add(new KeyValuePair<int, string>(i, i.ToString() + "번 단가"));
                    }

                }


                return list;
            }
            else
            {



                // With no names stored, the list is the base entry plus numbered labels
                // 1..iMaxNum. This is the same result the first branch gives when every name is
                // missing.
                List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
                list.Add(new KeyValuePair<int, string>(0, "기본단가"));

                for (int i = 1; i <= iMaxNum; i++)
                {
                    list.Add(new KeyValuePair<int, string>(i, i.ToString() + "번 단가"));
                }

                return list;

            }

        }



        //판매다단가명 가져오기
        public static string GetMultiPriceName(BizMode _bizmode, int _iSeq)
        {
            string strMultiPriceName = "";
            
            if (_bizmode == BizMode.BOTH)
            {
                _bizmode = BizMode.SALE;
            }

            //판매다단가명
            string strSql = "select seq, CASE pricename WHEN '' THEN CONCAT(CAST(seq AS CHAR),'번 단가') ELSE pricename END AS pricename from multi_price_name " +
                            "  where  biztype = " + ((int)_bizmode).ToString() + " and seq = " + _iSeq.ToString() + " order by seq asc ";
            
            DataTable dtTable = GVar.Db.GetDataTable(strSql);

            // A row is found only when multi_price_name has an entry for this biztype and seq.
            // Otherwise seq 0 gets the base-price label and any other seq gets its numbered label.
            if (dtTable.Rows.Count > 0)
            {
                strMultiPriceName = dtTable.Rows[0]["pricename"].ToString();
                return strMultiPriceName;
            }
            else
            {
                if (_iSeq == 0)
                {
                    strMultiPriceName = "기본단가";
                }
                else
                {
                    strMultiPriceName = _iSeq.ToString() + "번 단가";
                }
            }

            return strMultiPriceName;

        }


        #region 다단가를 콤보박스에 보여지도록 Datatable로 return
        public static DataTable GetComboBoxMultiPriceList_Mooto(BizMode _bizmode)
        {
            string strSql = string.Empty;


            if (_bizmode == BizMode.BOTH)
            {
                _bizmode = BizMode.SALE;
            }

            //판매다단가명
            strSql = "select seq, CASE pricename WHEN '' THEN CONCAT(CAST(seq AS CHAR),'번 단가') ELSE pricename END AS pricename from multi_price_name " +
                            "   where  biztype = " + ((int)_bizmode).ToString() + " order by seq asc ";

            DataTable dtTable = GVar.Db.GetDataTable(strSql);

            //판매다단가 개수 / 최소 5(행추가 버튼이 없이 무조건 5개 까지 나와야함)

            string strSql1 = " select ifnull(max(seq),0) as max_num from multi_price " +
                            "   where    " +
                            "   biztype = " + ((int)_bizmode).ToString();

            int iMaxNum = int.Parse(GVar.Db.GetDataTable(strSql1).Rows[0]["max_num"].ToString());

            if (iMaxNum < 6)
            {
                iMaxNum = 5;// 무조건 5개 까지 보여주기
            }

            // The query's filter on nidx -1 is used to obtain a table with the columns code and
            // name. The rows added below stay in memory and are not written back here.
            DataTable dtCode = GVar.Db.GetDataTable("SELECT a.nidx AS code, '' AS name FROM multi_price AS a WHERE a.nidx = -1");


            if (dtTable.Rows.Count > 0)
            {
                // Unlike the list version, key 0 here is a placeholder entry rather than the base
                // price. Keys 1..iMaxNum follow with the same positional naming as
                // GetComboBoxMultiPriceList.
                DataRow NewRow = dtCode.NewRow();

                NewRow[MAST_TABLE_PK] = 0;

                NewRow["name"] = "선택";

                dtCode.Rows.Add(NewRow);


                for (int i = 1; i <= iMaxNum; i++)
                {
                    DataRow dr = null;
                    if (dtTable.Rows.Count >= i)
                    {
                        dr = dtTable.Rows[i - 1];
                    }
                    else
                    {
                        dr = null;
                    }

                    if (dr != null)
                    {
                        DataRow NewRow1 = dtCode.NewRow();

                        NewRow1[MAST_TABLE_PK] = i;

                        NewRow1["name"] = dr["pricename"].ToString();

                        dtCode.Rows.Add(NewRow1);
                        
                    }
                    else
                    {
                        DataRow NewRow2 = dtCode.NewRow();

                        NewRow2[MAST_TABLE_PK] = i;
                    
                        NewRow2["name"] = i.ToString() + "번 단가";

                        dtCode.Rows.Add(NewRow2);
                    }

                }


                return dtCode;
            }
            else
            {
                DataRow NewRow = dtCode.NewRow();

                NewRow[MAST_TABLE_PK] = 0;

                NewRow["name"] = "선택";

                dtCode.Rows.Add(NewRow);


                for (int i = 1; i <= iMaxNum; i++)
                {
                    DataRow NewRow1 = dtCode.NewRow();

                    NewRow1[MAST_TABLE_PK] = i;
                    
                    NewRow1["name"] = i.ToString() + "번 단가";

                    dtCode.Rows.Add(NewRow1);
                }

                return dtCode;

            }

        }
        #endregion






    }


}
