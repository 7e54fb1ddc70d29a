/*
 * Reads and writes parts stored as one product_m row per part and one product_d row per part and
 * office, along with opening stock rows and a change log in product_log. Inserts write the master
 * row, copy its generated key back into the caller's DataRow, then add a detail row for each
 * office. Updates run the master, detail and buy_d steps in order and stop at the first failure.
 * Many logged edits snapshot rows with GetUpdateQueryResult before and after the SQL, diff them
 * with CompareBeforeAfter and pass the result to WriteUpdatedLog. Those steps share the snapshot
 * fields and the static columnList, window_name and remarks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using System.Collections.Concurrent;
using System.Xml.Linq;
using System.IO;
using System.Windows.Forms;
using System.Net.Http;
using System.Diagnostics;
using System.Globalization;

using ZalneVia;
using ZalneVia.DB;
using MjWpfForms;
using Fenvonix;
using Fenvonix.Modules;
using Fenvonix.BaseClasses;

using Clipboard = System.Windows.Clipboard;
using ListBox = System.Windows.Controls.ListBox;
using DataGrid = System.Windows.Controls.DataGrid;
using FormsKeyEventArgs = System.Windows.Forms.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using WpfWindow = System.Windows.Window;
using WpfKeyEventArgs = System.Windows.Input.KeyEventArgs;
using Path = System.IO.Path;
using Application = System.Windows.Application;
using Label = System.Windows.Controls.Label;
using SyncTask = System.Threading.Tasks.Task;

namespace Fenvonix.DbObject
{
    /// <summary>
    /// 부품 Table Class(Mast + det)
    /// ocode
    /// 1 = 본사
    /// </summary>
    class ProductTable: TableBase
    {
        #region Table/KeyField
        /// <summary>
        /// Bounds passed to IsValidCaseRange when a new row carries its own key. GetNewCode also
        /// uses CODE_MAX as the point where its search window is pinned to 999999.
        /// </summary>
        const int CODE_MIN = 1;
		const int CODE_MAX = 1000000;
        /// <summary>
        /// The master table and its key column go to TableBase through the constructor, and the
        /// master UPDATE and DELETE statements below key on MAST_TABLE_PK.
        /// </summary>
        const string MAST_TABLE_NAME = "product_m";
        const string MAST_TABLE_PK = "code";

        /// <summary>
        /// Detail rows are keyed by pcode (the master code), and most detail updates also filter on
        /// ocode so that only one office's row changes.
        /// </summary>
        const string DET_TABLE_NAME = "product_d";
        const string DET_TABLE_PK = "pcode";

        /// <summary>
        /// Category table used for the combo box data and as the lookup for prod_cate_code when
        /// change text is built. CompareBeforeAfter also has a dedicated branch for it.
        /// </summary>
        const string CAT_TABLE_NAME = "product_category";
        const string CAT_TABLE_PK = "code";

        /// <summary>
        /// The log inserts further down spell product_log directly in their SQL text.
        /// </summary>
        const string LOG_TABLE_NAME = "product_log";

        /// <summary>
        /// 테이블명 (화면에서 쓰는 이름)
        /// </summary>
        public static class T
        {
            /// <summary>
            /// Exposes the detail table name to other classes, because a const declared without a
            /// modifier in a class, like DET_TABLE_NAME, is private.
            /// </summary>
            public const string TABLE_NAME_d = DET_TABLE_NAME;
        }
        #endregion

        #region column관련 명칭 그룹
        /// <summary>
        /// Static list shared by every instance and by the static SaveBasePrice. Each method that
        /// fills it clears it first, and it holds the columns that the list overload of
        /// GetUpdateQueryResult snapshots as name/content pairs.
        /// </summary>
        public static List<string> columnList = new List<string>();
        /// <summary>
        /// 로그에서 사용하지 않을 컬럼명 
        /// </summary>
        public static List<string> exceptColumnList = new List<string>() { "data_created", "data_creator", "data_updated", "data_updater" };
        #endregion

        /// <summary>
        /// Before and after snapshots plus the diff produced from them, kept in fields between the
        /// steps of one update. Most update methods set them back to null at the end, so a later
        /// call never compares against rows from an earlier one.
        /// </summary>
        public DataTable GetBeforeTable = null;
        public DataTable GetAfterTable = null;
        public DataTable GetProductLogTable = null;

        /// <summary>
        /// When true, IsValidInput skips the duplicate check on name. The duplicate check on code1
        /// still runs.
        /// </summary>
        public bool IsStopValidCaseUniqName;

        public static int isOptimum = 0; // 0: no. 1:yes..

        #region property(윈도우/수정이유명칭)
        /// <summary>
        /// Static context strings that every log insert writes as windowname and remarks.
        /// CompareBeforeAfter and WriteDeletedLog assign remarks while they run, and
        /// WriteUpdatedConfigLog clears it after writing.
        /// </summary>
        public static string window_name { get; set; }
        public static string remarks { get; set; }
        #endregion

        /// <summary>
        /// Binds TableBase to the master table and its key column. All other tables are addressed
        /// by name in the SQL built below.
        /// </summary>
        public ProductTable(Database _db)
            : base(_db, MAST_TABLE_NAME, MAST_TABLE_PK, true)
        {

        }

        #region Insert
        /// <summary>
        /// The master insert must run first. It stores the generated key in _dtRow[KeyField], and
        /// the detail insert reads _dtRow["code"] as pcode, so both must name the same column.
        /// Either step returning false ends the call with false. A master row written before a
        /// failed detail insert is left in the database.
        /// </summary>
        public override bool InsertRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // _isCheckedValidity lets a caller that has already run IsValidInput in ADDNEW mode
            // skip a second run.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            // 부품마스터 저장
            if (!InsertProdductMastTable(_dtRow)) return false;
            // 부품Detail 저장
            if (!InsertProdductDetTable(_dtRow)) return false;

            // 종료
            return true;
        }

        /// <summary>
        /// Inserts one product_m row from the DataRow, then reads the database-generated key and
        /// writes it back into the row, so later steps and the caller see the real code.
        /// </summary>
        bool InsertProdductMastTable(DataRow _dtRow)
        {
            string query = string.Empty;
            StringBuilder sb = new StringBuilder();

            // The column list and the values appended to sb must match in count and order. There
            // are 17 columns here and 17 appended values, and the closing parenthesis is added
            // only after the last value.
            query =       "INSERT INTO product_m (";

            query +=      "code1, code2, prod_cate_code, prod_cate_code2, prod_cate_code3, name, norm,";
            query +=      "tax_yn, unit,";
            query +=      "stock_mng_yn, hidden, remarks, maker_code,";
            query +=      "molit_work_id_code, ";
            query +=      "data_created, data_creator, data_updater";
            query +=      ") VALUES (";

            // An empty code1 goes through the null branch instead of being written as an empty
            // string.
            if (_dtRow["code1"].ToString() != string.Empty)
            {
                m_db.InsertAppendA(sb, _dtRow["code1"]);
            }
            else
            {
                m_db.InsertAppendA(sb, null);
            }
            m_db.InsertAppendA(sb, _dtRow["code2"]);
            m_db.InsertAppendN(sb, _dtRow["prod_cate_code"]);
            m_db.InsertAppendN(sb, _dtRow["prod_cate_code2"]);
            m_db.InsertAppendN(sb, _dtRow["prod_cate_code3"]);
            m_db.InsertAppendA(sb, _dtRow["name"]);
            m_db.InsertAppendA(sb, _dtRow["norm"]);
                                                               
            m_db.InsertAppendN(sb, _dtRow["tax_yn"]);
            m_db.InsertAppendA(sb, _dtRow["unit"]);
            m_db.InsertAppendN(sb, _dtRow["stock_mng_yn"]);
            m_db.InsertAppendN(sb, _dtRow["hidden"]);
            m_db.InsertAppendA(sb, _dtRow["remarks"]);
            m_db.InsertAppendN(sb, _dtRow["maker_code"]);
            m_db.InsertAppendN(sb, _dtRow["molit_work_id_code"]);
            // The text NOW() is passed as the value for data_created. data_updated is not in this
            // column list.
            m_db.InsertAppendN(sb, "NOW()");
            m_db.InsertAppendN(sb, _dtRow["data_creator"]);
            m_db.InsertAppendN(sb, _dtRow["data_updater"]);

            sb.Append(")");

            query += sb.ToString();

            // An affected-row count of zero or less is treated as failure, and GetLastInsertID is
            // not read in that case.
            if (m_db.ExecuteNonQuery(query) <= 0) return false;

            // The new key is copied into the caller's row here. InsertProdductDetTable and the
            // caller's later code depend on it.
            int code = m_db.GetLastInsertID();
            _dtRow[KeyField] = code;

            return true;
        }

        /// <summary>
        /// Adds one product_d row for every distinct office code, so every office gets its own
        /// price row for the new part. The three prices come from the same DataRow for all offices.
        /// </summary>
        bool InsertProdductDetTable(DataRow _dtRow)
        {
            DataTable dt;
            string query = string.Empty;
            bool result = false;

            // GROUP BY code gives one row per office code. With no offices the method returns
            // false before any detail row is written.
            query = "select code from offices group by code";

            dt = m_db.GetDataTable(query);
            if (dt.Rows.Count == 0)
                return false;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtr = dt.Rows[i];
                query = string.Empty;

                StringBuilder sb = new StringBuilder();

                query += "INSERT INTO product_d (";
                query += "pcode, ocode, buyprice, saleprice, baseprice,";
                query += "cust_buy_code_d, data_updater, hidden";

                query +=      ") VALUES (";
                m_db.InsertAppendN(sb, _dtRow["code"]);
                m_db.InsertAppendN(sb, dtr["code"]);

                m_db.InsertAppendN(sb, _dtRow["buyprice"]);
                m_db.InsertAppendN(sb, _dtRow["saleprice"]);
                m_db.InsertAppendN(sb, _dtRow["baseprice"]);

                // Only the office whose code equals the row's ocode receives the main supplier
                // code. Every other office gets null, and a supplier value of "0" also becomes
                // null. Both casts need the columns to hold boxed int values.
                if((int)dtr["code"] == (int)_dtRow["ocode"]) // 현재 사업장만 적용
                {
                    if(_dtRow["cust_buy_code_d"].ToString() != "0")
                        m_db.InsertAppendN(sb, _dtRow["cust_buy_code_d"]);
                    else m_db.InsertAppendN(sb, null);
                }
                else m_db.InsertAppendN(sb, null);

                m_db.InsertAppendN(sb, _dtRow["data_updater"]);

                // 로그인한 사업장만 사용, 나머지 사업장은 숨김
                if (bool.Parse(GVar.ConfigDB.GetValue("로그인한사업장만지정", "False")))
                {
                    if (GMod.ConvertToInt(dtr["code"].ToString()) == GVar.LoginUser.OfficeCode)
                        m_db.InsertAppendN(sb, 0);
                    else m_db.InsertAppendN(sb, 1);
                }
                else m_db.InsertAppendN(sb, 0);

                sb.Append(")");

                query += sb.ToString();

                // The first failing insert stops the loop and returns false, and offices already
                // inserted keep their rows. Because an empty office list already returned above,
                // at least one pass runs, so result is always assigned by the time the loop ends.
                if (m_db.ExecuteNonQuery(query) <= 0)
                {
                    result = false;
                    break;
                }
                else result = true;
            }

            return result;
        }
        #endregion

        #region 부품일괄 등록에서 기초재고 부분 추가
        /// <summary>
        /// 부품일괄입력 val 등록
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool InsertRowsStockBegin(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Writes opening stock for the part: first the stock_begin row, then the matching
            // stock_current row. Both use the login user's office and storehouse 1 with quantity
            // 0, and a failure in the first step skips the second.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.ADDNEW, _dtRow)) return false;

            if (!InsertStockBeginTable(_dtRow)) return false;
            if (!InsertStockCurrentTable(_dtRow)) return false;

            return true;
        }

        /// <summary>
        /// Inserts the period-0 opening stock row. Its yyyymm = 0 and price values are what
        /// UpdateStockbeginTable later matches on.
        /// </summary>
        bool InsertStockBeginTable(DataRow _dtRow)
        {
            string query = string.Empty;
            bool result = false;

            query = string.Empty;
            // The values are concatenated straight into the SQL, so pcode must already hold the
            // generated numeric code from the master insert.
            query = "INSERT INTO stock_begin (yyyymm, pcode, ocode, scode, qty, price,";
            query += "data_created, data_creator,data_updater) VALUES (";
            query += "  0";
            query += ", " + _dtRow["code"];
            query += ", " + GVar.LoginUser.OfficeCode;
            query += ", 1";
            query += ", " + 0;

            // Double.Parse throws on an empty or non-numeric buyprice. A zero price is written as
            // the literal 0, and any other price is appended as the row's value text.
            if (Double.Parse(_dtRow["buyprice"].ToString()) != 0)
            {
                query += ", " + _dtRow["buyprice"];
            }
            else { query += ", 0"; }

            query += ", NOW()";
            // The same login user code is written as both data_creator and data_updater.
            query += ", " + GVar.LoginUser.UserCode;
            query += ", " + GVar.LoginUser.UserCode;
            query += " )";

            if (m_db.ExecuteNonQuery(query) <= 0)
            {
                result = false;
            }
            else result = true;

            return result;
        }

        /// <summary>
        /// Creates the stock_current row for the same part, office and storehouse 1 with quantity 0
        /// and data_updated set by NOW().
        /// </summary>
        bool InsertStockCurrentTable(DataRow _dtRow)
        {
            string query = string.Empty;
            bool result = false;

            query = string.Empty;
            query = "INSERT INTO stock_current (pcode, ocode, scode, qty, data_updated)";
            query += " VALUES (";
            query += " " + _dtRow["code"];
            query += ", " + GVar.LoginUser.OfficeCode;
            query += ", 1";
            query += ", " + 0;
            query += ", NOW()";
            query += " )";

            if (m_db.ExecuteNonQuery(query) <= 0)
            {
                result = false;
            }
            else result = true;

            return result;
        }
        #endregion

        #region Update

        /// <summary>
        /// Runs the master, detail and buy_d steps in that order and returns false at the first
        /// step that fails. The image upload step runs only after all three succeed and only when
        /// its config flag is on. Its outcome does not change the return value.
        /// </summary>
        public override bool UpdateRow(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            if (!UpdateProductMastTable(_dtRow)) return false;
            if (!UpdateProductDetTable(_dtRow)) return false;
            if (!UpdateRelationTable(_dtRow)) return false;

            // bool.Parse throws if the stored config text is not True or False in any letter case.
            if (bool.Parse(GVar.ConfigDB.GetValue("부품이미지웹공유", "False")))
                UpLoadProd(_dtRow);
            return true;
        }

        /// <summary>
        /// Walks every column whose Current value differs from its Original value, builds change
        /// text with GetRowColumnName_Main, and joins the non-empty pieces with ", " into
        /// sBeforeData.
        /// </summary>
        public void WriteUpdatedLog_Main(DataRow _dtRow)
        {
            string sBeforeData = string.Empty, sAfterData = string.Empty;

            for (int j = 0; j < _dtRow.Table.Columns.Count; j++)
            {
                // Equals compares the boxed values by value, so DBNull against DBNull counts as
                // unchanged. Reading the Original version throws on a row that has none, such as a
                // newly added row.
                if (!_dtRow[_dtRow.Table.Columns[j].ColumnName, DataRowVersion.Current].Equals(_dtRow[_dtRow.Table.Columns[j].ColumnName, DataRowVersion.Original]))
                {
                    if (sBeforeData == string.Empty)
                    {
                        // The row's ocode is parsed with int.Parse, so it must hold a numeric
                        // value.
                        sBeforeData = GetRowColumnName_Main(_dtRow, int.Parse(_dtRow["ocode"].ToString()), _dtRow.Table.Columns[j].ColumnName);
                    }
                    else
                    {
                        string temp = string.Empty;
                        temp = GetRowColumnName_Main(_dtRow, int.Parse(_dtRow["ocode"].ToString()), _dtRow.Table.Columns[j].ColumnName);

                        if (temp != "")
                        {
                            sBeforeData = sBeforeData + ", " + temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same walk as WriteUpdatedLog_Main. The first changed column is described
        /// through GetRowColumnName_TotalOffice with _iOcode, and each later column through
        /// GetRowColumnName_Main with the row's own ocode.
        /// </summary>
        public void WriteUpdatedLog_TotalOffice(DataRow _dtRow, int _iOcode)
        {
            string sBeforeData = string.Empty, sAfterData = string.Empty;

            for (int j = 0; j < _dtRow.Table.Columns.Count; j++)
            {
                if (!_dtRow[_dtRow.Table.Columns[j].ColumnName, DataRowVersion.Current].Equals(_dtRow[_dtRow.Table.Columns[j].ColumnName, DataRowVersion.Original]))
                {
                    if (sBeforeData == string.Empty)
                    {
                        sBeforeData = GetRowColumnName_TotalOffice(_dtRow, _iOcode, _dtRow.Table.Columns[j].ColumnName);
                    }
                    else
                    {
                        string temp = string.Empty;
                        // Pieces that come back empty are left out, so unchanged text or columns
                        // outside the switch add no separator.
                        temp = GetRowColumnName_Main(_dtRow, int.Parse(_dtRow["ocode"].ToString()), _dtRow.Table.Columns[j].ColumnName);
                        if(temp != "")
                        {
                            sBeforeData = sBeforeData + ", " + temp;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Turns one changed column into a line such as "[부품명] 변경전:A, 변경후:B" when name changes from
        /// A to B. Columns that hold codes are resolved to names with one query per version, and
        /// price and supplier labels carry the office's comp_name in parentheses. An empty string
        /// means no visible change.
        /// </summary>
        string GetRowColumnName_Main(DataRow _nRow, int _iOcode, string _sCname)
        {
            string query = string.Empty;

            string rColumn = string.Empty;
            string rBeforeData = string.Empty;
            string rAfterData = string.Empty;
            string compName = string.Empty;

            // The office name is queried on every call, even for columns whose label does not use
            // it.
            compName = GVar.Db.ExecuteScalar("SELECT a.comp_name FROM offices AS a WHERE a.code = " + _iOcode.ToString());

            switch (_sCname)
            {
                case "code1" :
                    rColumn = "부품코드";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "code2" :
                    rColumn = "관리코드";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "name" :
                    rColumn = "부품명";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "norm" :
                    rColumn = "규격";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "prod_cate_code" :
                    rColumn = "부품분류";

                    // An empty Original value, as with DBNull, skips the lookup and leaves the
                    // before text empty, so a change from nothing to a category shows only the new
                    // name.
                    if (_nRow[_sCname, DataRowVersion.Original].ToString() != "")
                    {
                        rBeforeData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_category AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Original].ToString());
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() != "")
                    {
                        rAfterData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_category AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Current].ToString());
                    }

                    break;

                case "prod_cate_code2":
                    rColumn = "부품그룹1";

                    if (_nRow[_sCname, DataRowVersion.Original].ToString() != "")
                    {
                        rBeforeData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_category2 AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Original].ToString());
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() != "")
                    {
                        rAfterData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_category2 AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Current].ToString());
                    } 

                    break;

                case "prod_cate_code3":
                    rColumn = "부품그룹2";

                    if (_nRow[_sCname, DataRowVersion.Original].ToString() != "")
                    {
                        rBeforeData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_category3 AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Original].ToString());
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() != "")
                    {
                        rAfterData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_category3 AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Current].ToString());
                    } 

                    break;

                case "remarks" :
                    rColumn = "비고";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "maker_code" :
                    rColumn = "메이커";

                    if (_nRow[_sCname, DataRowVersion.Original].ToString() != "")
                    {
                        rBeforeData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_maker AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Original].ToString());
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() != "")
                    {
                        rAfterData = GVar.Db.ExecuteScalar("SELECT a.name FROM product_maker AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Current].ToString());
                    }
			
                    break;

                case "stock_mng_yn" :
                    rColumn = "재고관리";

                    // Any value other than the exact text False, including an empty value, is
                    // shown as managed.
                    if (_nRow[_sCname, DataRowVersion.Original].ToString() == "False")
                    {
                        rBeforeData = "관리안함(비재고)";
                    }
                    else{rBeforeData = "관리함";}

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() == "False")
                    {
                        rAfterData = "관리안함(비재고)";
                    }
                    else{rAfterData = "관리함";}

                    break;

                case "tax_yn" :
                    rColumn = "부가세";

                    // The values 0, 1 and 2 map to tax-exempt, taxable and zero-rated labels. Any
                    // other value leaves that side's text empty.
                    if (_nRow[_sCname, DataRowVersion.Original].ToString() == "0")
                    {
                        rBeforeData = "면세";
                    }else if(_nRow[_sCname, DataRowVersion.Original].ToString() == "1")
                    {
                        rBeforeData = "과세";
                    }else if (_nRow[_sCname, DataRowVersion.Original].ToString() == "2")
                    {
                        rBeforeData = "영세";
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() == "0")
                    {
                        rAfterData = "면세";
                    }
                    else if (_nRow[_sCname, DataRowVersion.Current].ToString() == "1")
                    {
                        rAfterData = "과세";
                    }
                    else if (_nRow[_sCname, DataRowVersion.Current].ToString() == "2")
                    {
                        rAfterData = "영세";
                    }

                    break;

                case "unit":
                    rColumn = "단위";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "baseprice" :
                    // Each label becomes "(office name) label", so the same column changed for two
                    // offices produces two distinguishable lines.
                    rColumn = "(" + compName + ") 기준단가";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "buyprice" :
                    rColumn = "(" + compName + ") 매입단가";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "saleprice" :
                    rColumn = "(" + compName + ") 정비단가";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "cust_buy_code_d" :
                    rColumn = "(" + compName + ") 주매입처";

                    if (_nRow[_sCname, DataRowVersion.Original].ToString() != "")
                    {
                        rBeforeData = GVar.Db.ExecuteScalar("SELECT a.comp_name FROM customers AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Original].ToString());
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() != "")
                    {
                        rAfterData = GVar.Db.ExecuteScalar("SELECT a.comp_name FROM customers AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Current].ToString());
                    }

                    break;
            }

            // The comparison is on the rendered text, not the raw values. Two codes that resolve
            // to the same name produce no line, and a column outside the switch has both texts
            // empty, so it also returns an empty string.
            if (rBeforeData != rAfterData)
            {
                rColumn = "[" + rColumn + "] 변경전:" + rBeforeData + ", 변경후:" + rAfterData;
            }
            else
            {
                rColumn = string.Empty;
            }

            return rColumn;
        }

        /// <summary>
        /// Reduced form of GetRowColumnName_Main that covers only the per-office detail columns
        /// (three prices and the main supplier), labelled with the name of the office passed in.
        /// Any other column returns an empty string.
        /// </summary>
        string GetRowColumnName_TotalOffice(DataRow _nRow, int _iOcode, string _sCname)
        {
            string query = string.Empty;

            string rColumn = string.Empty;
            string rBeforeData = string.Empty;
            string rAfterData = string.Empty;
            string compName = string.Empty;

            compName = GVar.Db.ExecuteScalar("SELECT a.comp_name FROM offices AS a WHERE a.code = " + _iOcode.ToString());


            switch (_sCname)
            {
                case "baseprice":
                    rColumn = "(" + compName + ") 기준단가";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "buyprice":
                    rColumn = "(" + compName + ") 매입단가";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "saleprice":
                    rColumn = "(" + compName + ") 정비단가";
                    rBeforeData = _nRow[_sCname, DataRowVersion.Original].ToString();
                    rAfterData = _nRow[_sCname, DataRowVersion.Current].ToString();

                    break;

                case "cust_buy_code_d":
                    rColumn = "(" + compName + ") 주매입처";

                    if (_nRow[_sCname, DataRowVersion.Original].ToString() != "")
                    {
                        rBeforeData = GVar.Db.ExecuteScalar("SELECT a.comp_name FROM customers AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Original].ToString());
                    }

                    if (_nRow[_sCname, DataRowVersion.Current].ToString() != "")
                    {
                        rAfterData = GVar.Db.ExecuteScalar("SELECT a.comp_name FROM customers AS a WHERE a.code = " + _nRow[_sCname, DataRowVersion.Current].ToString());
                    }

                    break;
            }

            if (rBeforeData != rAfterData)
            {
                rColumn = "[" + rColumn + "] 변경전:" + rBeforeData + ", 변경후:" + rAfterData;
            }
            else
            {
                rColumn = string.Empty;
            }

            return rColumn;
        }

        /// <summary>
        /// 일괄변경부분
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        public bool UpdateRow_Mutil(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Batch-edit save. After the usual validation it requires both account codes and shows
            // LastInvalidErrMessage when one is missing. It then runs the same three update steps
            // as UpdateRow and flags the upload step as a batch save.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            // These two required-field checks run even when _isCheckedValidity is true, so a
            // pre-validated row can still be rejected here.
            if (!IsValidCaseRequired("정비 계정과목", "acnt_code_sale", _dtRow))
            {
                MessageBox.Show(LastInvalidErrMessage);
                return false;
            }

            if (!IsValidCaseRequired("매입 계정과목", "acnt_code_buy", _dtRow))
            { 
                MessageBox.Show(LastInvalidErrMessage);
                return false;
            }

            if (!UpdateProductMastTable(_dtRow)) return false;
            if (!UpdateProductDetTable(_dtRow)) return false;
            if (!UpdateRelationTable(_dtRow)) return false;

            if (bool.Parse(GVar.ConfigDB.GetValue("부품이미지웹공유", "False")))
                UpLoadProd(_dtRow, _bMutilSaveYn: true);

            return true;
        }

        /// <summary>
        /// 기초재고 수정
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool UpdateRowStockBegin(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Changes only the opening stock price. Master and detail rows are not touched.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            if (!UpdateStockbeginTable(_dtRow)) return false;

            return true;
        }

        /// <summary>
        /// Writes every editable master column from the row, not only the changed ones, keyed by
        /// code. It then logs each changed column from the row's Original and Current versions. The
        /// log runs only after a successful update, and its result is ignored.
        /// </summary>
        bool UpdateProductMastTable(DataRow _dtRow)
        {
            string query = string.Empty;
            StringBuilder sb = new StringBuilder();

            query = "UPDATE product_m SET ";

            // An empty code1 is stored as null instead of an empty string, the same rule the
            // insert uses.
            if (_dtRow["code1"].ToString() != string.Empty)
            {
                m_db.UpdateAppendA(sb, _dtRow, "code1");
            }
            else
            {
                m_db.UpdateAppendA(sb, "code1", null);
            }

            m_db.UpdateAppendA(sb, _dtRow, "code2");
            m_db.UpdateAppendN(sb, _dtRow, "prod_cate_code");
            m_db.UpdateAppendN(sb, _dtRow, "prod_cate_code2");
            m_db.UpdateAppendN(sb, _dtRow, "prod_cate_code3");
            m_db.UpdateAppendA(sb, _dtRow, "name");
            m_db.UpdateAppendA(sb, _dtRow, "norm");
            
            m_db.UpdateAppendN(sb, _dtRow, "tax_yn");
            m_db.UpdateAppendA(sb, _dtRow, "unit");
            m_db.UpdateAppendN(sb, _dtRow, "stock_mng_yn");
            m_db.UpdateAppendN(sb, _dtRow, "hidden");
            m_db.UpdateAppendA(sb, _dtRow, "remarks");
            m_db.UpdateAppendN(sb, _dtRow, "maker_code");
            m_db.UpdateAppendN(sb, _dtRow, "molit_work_id_code");
            // data_updater comes from the row, while data_updated is not in this SET list.
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            // The WHERE clause is appended to the same builder right after the SET pairs, so it
            // must come last.
            sb.AppendFormat(" WHERE {0}={1}", MAST_TABLE_PK, _dtRow[MAST_TABLE_PK]);

            query += sb.ToString();

            if (m_db.ExecuteNonQuery(query) <= 0) return false;

            // WriteUpdatedLog returns without writing unless the row's RowState is Modified.
            // AcceptChanges must therefore not be called on the row before this point, or the
            // change history needed for the log is lost.
            WriteUpdatedLog(_dtRow, MAST_TABLE_NAME, window_name, remarks);
            return true;
        }

        /// <summary>
        /// Updates the price and supplier columns of the detail row for the row's own office only,
        /// then logs the changed columns the same way the master step does.
        /// </summary>
        bool UpdateProductDetTable(DataRow _dtRow)
        {
            string query = string.Empty;
            string queryTemp = string.Empty;
            StringBuilder sb = new StringBuilder();

            query = "UPDATE product_d SET ";
            
            m_db.UpdateAppendN(sb, _dtRow, "buyprice");
            m_db.UpdateAppendN(sb, _dtRow, "saleprice");
            m_db.UpdateAppendN(sb, _dtRow, "baseprice");

            // A non-empty, non-zero supplier code is written only if customers has that code
            // either shared (custshare = 1) or owned by this office with custshare = 0. If the
            // count is "0", the column is left out of the SET list and keeps its stored value.
            if (_dtRow["cust_buy_code_d"].ToString() != "" && _dtRow["cust_buy_code_d"].ToString() != "0")
            {
                queryTemp = "SELECT count(a.code) FROM customers AS a WHERE ((a.ocode = " + _dtRow["ocode"] + " AND a.custshare = 0) OR (a.custshare = 1))";
                queryTemp += " AND a.code = " + _dtRow["cust_buy_code_d"].ToString();

                if (GVar.Db.ExecuteScalar(queryTemp) != "0")
                {
                    m_db.UpdateAppendN(sb, _dtRow, "cust_buy_code_d");
                }
            }
            else
            {
                // An empty or "0" supplier code clears the column to null.
                m_db.UpdateAppendN(sb, "cust_buy_code_d", null);
            }

            m_db.UpdateAppendN(sb, _dtRow, "data_updater");
            // data_updated is set explicitly for the detail row, and the text NOW() is passed as
            // its value.
            m_db.UpdateAppendN(sb, "data_updated", "NOW()");

            // pcode and ocode together select exactly one office's row, so the prices in the
            // DataRow land only on that office.
            sb.AppendFormat(" WHERE {0}={1} and {2}={3}", DET_TABLE_PK, _dtRow["code"], "ocode", _dtRow["ocode"]);

            query += sb.ToString();
            if (m_db.ExecuteNonQuery(query) <= 0) return false;

            WriteUpdatedLog(_dtRow, DET_TABLE_NAME, window_name, remarks);
            return true;
        }

        /// <summary>
        /// Fills in the price of the period-0 stock_begin row only while that row's price is still
        /// 0. Once a price is set, later edits leave it alone.
        /// </summary>
        bool UpdateStockbeginTable(DataRow _dtRow)
        {
            string query = string.Empty;
            bool result = false;

            // A zero buyprice skips the query entirely and counts as success. Double.Parse throws
            // on an empty value.
            if (Double.Parse(_dtRow["buyprice"].ToString()) != 0)
            {
                query = "UPDATE stock_begin SET ";
                query += " price = '" + _dtRow["buyprice"] + "'";
                query += " WHERE pcode = " + _dtRow["code"];
                query += " and yyyymm = 0";
                // Because of this filter, a stock_begin row that already has a price matches
                // nothing, and the < 0 check below still treats zero affected rows as success.
                query += " and price = 0";

                if(m_db.ExecuteNonQuery(query) < 0)
                {
                    result = false;
                }else{result = true;}
            }else{result = true;}

            return result;
        }

        /// <summary>
        /// Copies a changed part name or norm into buy_d rows for this part, so purchase lines show
        /// the current text. It returns true when there is nothing to copy.
        /// </summary>
        bool UpdateRelationTable(DataRow _dtRow)
        {
            string query = string.Empty;
            string sWhat = string.Empty;
            bool result = false;

            try
            {
                // A row with no Original version makes the indexer throw, and the catch returns
                // true. A DBNull Original name or norm also returns true, so brand-new or
                // half-filled rows skip propagation.
                if (_dtRow["name", DataRowVersion.Original] == DBNull.Value || _dtRow["norm", DataRowVersion.Original] == DBNull.Value) return true;
            }
#pragma warning disable
            catch(Exception)
#pragma warning restore
            {
                return true;
            }

            if (_dtRow["name"] != _dtRow["name", DataRowVersion.Original]
                    || _dtRow["norm"] != _dtRow["norm", DataRowVersion.Original])
            {
                // The loop makes a single pass with i = 0, which sets sWhat to buy_d, the only
                // table updated here.
                for (int i = 0; i < 1; i++)
                {
                    if (i == 0)
                        sWhat = "buy_d";

                    if (_dtRow["name"] != _dtRow["name", DataRowVersion.Original])
                    {
                        //'(따옴표)처리
                        string sNtemp = GVar.Db.AddSlashes(_dtRow["name"]);

                        query = "UPDATE " + sWhat + " SET ";
                        query += " pname = '" + sNtemp + "'";
                        // Assigning data_updated to itself puts the column in the SET list with
                        // its stored value, so the purchase lines keep their existing data_updated
                        // value.
                        query += " , data_updated = data_updated ";
                        query += " WHERE pcode = " + _dtRow["code"];

                        // Only a negative result counts as failure. A part with no purchase lines
                        // updates zero rows and still succeeds.
                        if (m_db.ExecuteNonQuery(query) < 0)
                        {
                            result = false;
                            break;
                        }
                        else
                        {
                            result = true;
                        }
                    }

                    if (_dtRow["norm"] != _dtRow["norm", DataRowVersion.Original])
                    {
                        query = "UPDATE " + sWhat + " SET ";
                        query += " pnorm = '" + GVar.Db.AddSlashes(_dtRow["norm"]) + "'";
                        query += " , data_updated = data_updated ";
                        query += " WHERE pcode = " + _dtRow["code"];
                        // Only lines still holding the old norm are updated, so lines whose norm
                        // was edited on their own keep their text.
                        query += " AND pnorm = '" + GVar.Db.AddSlashes(_dtRow["norm", DataRowVersion.Original]) + "'";

                        if (m_db.ExecuteNonQuery(query) < 0)
                        {
                            result = false;
                            break;
                        }else
                        {
                            result = true;
                        }
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Sets hidden and data_updater on the detail rows of every office for this part, since
        /// there is no ocode filter. Zero matched rows still returns true, and no change log is
        /// written.
        /// </summary>
        public bool UpdateProductDetTable_TotalHidden(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string query = string.Empty;
            StringBuilder sb = new StringBuilder();

            query = "UPDATE product_d SET ";
            m_db.UpdateAppendN(sb, _dtRow, "hidden");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            // The part is identified by _dtRow["code"], so the row must carry the master code in a
            // column named code.
            sb.AppendFormat(" WHERE {0}={1}", DET_TABLE_PK, _dtRow["code"]);

            query += sb.ToString();
            if (m_db.ExecuteNonQuery(query) < 0) return false;

            return true;
        }

        /// <summary>
        /// Writes the row's three prices to the detail rows of every office for this part, logging
        /// a before/after diff. The result of the UPDATE is returned only after logging and after
        /// the shared snapshot fields are cleared.
        /// </summary>
        public bool UpdateProductDetTable_TotalOffice(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string query = string.Empty;
            bool result = false;

            query = "select code from offices group by code";

            if (m_db.GetDataTable(query).Rows.Count == 0)
                return false;

            // An ocode and scode of 0 mean no office or storehouse filter, so the snapshot holds
            // the detail rows of all offices. The row must have a pcode column here, while the
            // UPDATE below keys on its code column.
            GetBeforeTable = GetUpdateQueryResult(DET_TABLE_NAME, int.Parse(_dtRow[DET_TABLE_PK].ToString()), 0, 0);

            string query2 = string.Empty;

            StringBuilder sbtemp = new StringBuilder();


          
            query2 = "UPDATE product_d SET ";
            m_db.UpdateAppendN(sbtemp, _dtRow, "buyprice");
            m_db.UpdateAppendN(sbtemp, _dtRow, "saleprice");
            m_db.UpdateAppendN(sbtemp, _dtRow, "baseprice");
            m_db.UpdateAppendN(sbtemp, _dtRow, "data_updater");

            sbtemp.AppendFormat(" WHERE {0} = {1} ", DET_TABLE_PK, _dtRow["code"]);

            query2 += sbtemp.ToString();

            if (m_db.ExecuteNonQuery(query2) <= 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }


            // The after snapshot is read only when a before snapshot exists. GetUpdateQueryResult
            // returns null when logging is switched off in config, which skips every log step
            // below.
            if (GetBeforeTable != null)
            {
                GetAfterTable = GetUpdateQueryResult(DET_TABLE_NAME, int.Parse(_dtRow[DET_TABLE_PK].ToString()), 0, 0);
            }

            if (GetBeforeTable != null && GetBeforeTable.Rows.Count > 0 && GetAfterTable != null && GetAfterTable.Rows.Count > 0)
            {
                // Passing false selects the row-by-row comparison in CompareBeforeAfter. It
                // matches before and after rows on pcode and office and reports each differing
                // column.
                GetProductLogTable = CompareBeforeAfter(GetBeforeTable, GetAfterTable, int.Parse(_dtRow[DET_TABLE_PK].ToString()), 0, false);
            }

            if (GetProductLogTable != null && GetProductLogTable.Rows.Count > 0)
            {
                // This static overload takes the whole diff table and writes all its rows in one
                // INSERT.
                WriteUpdatedLog_TotalOffice(GetProductLogTable, DET_TABLE_NAME, window_name, remarks);
            }

            GetBeforeTable = null;
            GetAfterTable = null;
            GetProductLogTable = null;

            if (result) return true;
            else return false;
        }

        /// <summary>
        /// Moves the part to another prod_cate_code and logs the move as a single name/content
        /// change on product_m.
        /// </summary>
        public bool UpdateRow_Move(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string query = "";
            StringBuilder sb = new StringBuilder();

            // columnList is rebuilt to hold only the column that this method changes, so the
            // snapshot contains a single pair.
            columnList.Clear();
            columnList.Add("prod_cate_code");

            //체크항목 비포
            if (columnList.Count > 0)
            {
                // For product_m the list overload filters on code alone. The office code passed
                // here is used only by CompareBeforeAfter to choose which offices get a log row.
                GetBeforeTable = GetUpdateQueryResult(MAST_TABLE_NAME, 
                    columnList, 
                    int.Parse(_dtRow["code"].ToString()), 
                    GVar.LoginUser.OfficeCode, 
                    0);
            }

            query = "UPDATE product_m SET ";
            m_db.UpdateAppendN(sb, _dtRow, "prod_cate_code");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            sb.AppendFormat(" WHERE {0}={1}", "code", _dtRow["code"]);

            query += sb.ToString();
            if (m_db.ExecuteNonQuery(query) <= 0) return false;

            //체크항목 애프터
            if(columnList.Count > 0 && GetBeforeTable != null)
            {
                GetAfterTable = GetUpdateQueryResult(MAST_TABLE_NAME,
                    columnList,
                    int.Parse(_dtRow["code"].ToString()),
                    GVar.LoginUser.OfficeCode,
                    0);
            }

            if (GetBeforeTable != null && GetBeforeTable.Rows.Count > 0 && GetAfterTable != null && GetAfterTable.Rows.Count > 0)
            {
                // Passing MAST_TABLE_NAME makes CompareBeforeAfter show old and new category codes
                // as "[code]name" from product_category, for example "[12]Filters".
                GetProductLogTable = CompareBeforeAfter(GetBeforeTable, 
                    GetAfterTable, 
                    int.Parse(_dtRow["code"].ToString()), 
                    GVar.LoginUser.OfficeCode,
                    true,
                    MAST_TABLE_NAME);
            }

            if (GetProductLogTable != null && GetProductLogTable.Rows.Count > 0)
            {
                foreach (DataRow dtRow in GetProductLogTable.Rows)
                {
                    // _isQueryUpt true tells WriteUpdatedLog to read name, before_data and
                    // after_data from the diff row instead of comparing DataRow versions.
                    WriteUpdatedLog(dtRow, MAST_TABLE_NAME, window_name, remarks, true);
                }
            }

            // Clearing the shared fields and columnList keeps this move's snapshots out of the
            // next call on this instance or on any caller of the static list.
            GetBeforeTable = null;
            GetAfterTable = null;
            GetProductLogTable = null;

            columnList.Clear();
            return true;
        }

        /// <summary>
        /// 숨김체크여부로그
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <param name="_isCheckedValidity"></param>
        /// <returns></returns>
        public bool UpdateProductHidden(DataRow _dtRow, bool _isCheckedValidity = false)
        {
            // Updates the prices and hidden flag of one office's detail row and logs each changed
            // column from a before/after snapshot of that row.
            if (!_isCheckedValidity && !IsValidInput(SaveMode.EDIT, _dtRow)) return false;

            string query = string.Empty;
            StringBuilder sb = new StringBuilder();

            // Both pcode and ocode are passed, so the snapshot and the later diff cover this
            // office's row only.
            GetBeforeTable = GetUpdateQueryResult(DET_TABLE_NAME, int.Parse(_dtRow["code"].ToString()), int.Parse(_dtRow["ocode"].ToString()), 0);

            query = "UPDATE product_d SET ";
            m_db.UpdateAppendN(sb, _dtRow, "buyprice");
            m_db.UpdateAppendN(sb, _dtRow, "saleprice");
            m_db.UpdateAppendN(sb, _dtRow, "baseprice");
            m_db.UpdateAppendN(sb, _dtRow, "hidden");
            m_db.UpdateAppendN(sb, _dtRow, "data_updater");

            sb.AppendFormat(" WHERE {0} = {1} and {2} = {3}", DET_TABLE_PK, _dtRow["code"], "ocode", _dtRow["ocode"]);

            query += sb.ToString();

            // Zero affected rows returns false before the after snapshot is taken, so nothing is
            // logged for a row that does not exist.
            if (m_db.ExecuteNonQuery(query) <= 0) return false;

            GetAfterTable = GetUpdateQueryResult(DET_TABLE_NAME, int.Parse(_dtRow["code"].ToString()), int.Parse(_dtRow["ocode"].ToString()), 0);

            if (GetBeforeTable != null && GetBeforeTable.Rows.Count > 0 && GetAfterTable != null && GetAfterTable.Rows.Count > 0)
            {
                GetProductLogTable = CompareBeforeAfter(GetBeforeTable, GetAfterTable, int.Parse(_dtRow["code"].ToString()), int.Parse(_dtRow["ocode"].ToString()), false);
            }

            if (GetProductLogTable != null && GetProductLogTable.Rows.Count > 0)
            {
                foreach (DataRow dtRow in GetProductLogTable.Rows)
                {
                    WriteUpdatedLog(dtRow, DET_TABLE_NAME, window_name, remarks, true);
                }
            }  

            return true;
        }

        #region Delete
        /// <summary>
        /// Deletes the stock and detail rows keyed by pcode, then the master row, writing a delete
        /// log only when the master delete succeeds.
        /// </summary>
        public override bool DeleteRow(string _code, bool _isCheckedValidity = false)
        {
            if (!_isCheckedValidity && !IsValidDelete(_code)) return false;

            // The results of these four child deletes are not checked. Only the master delete
            // decides success.
            m_db.ExecuteDeleteN("stock_check", DET_TABLE_PK, _code);
            m_db.ExecuteDeleteN("stock_begin", DET_TABLE_PK, _code);
            m_db.ExecuteDeleteN("stock_current", DET_TABLE_PK, _code);
            m_db.ExecuteDeleteN(DET_TABLE_NAME, DET_TABLE_PK, _code);
            string query = string.Format("SELECT code1 FROM {0} WHERE code = {1}", MAST_TABLE_NAME, _code);
            m_db.ExecuteScalar(query);

            // The snapshot is read before the master delete because the row no longer exists
            // afterwards. GetDeleteQueryResult adds the login office code as the ocode that the
            // log needs.
            GetBeforeTable = GetDeleteQueryResult(MAST_TABLE_NAME, int.Parse(_code), 0, 0);

            if (m_db.ExecuteDeleteN(MAST_TABLE_NAME, MAST_TABLE_PK, _code) <= 0)
            {
                MessageBox.Show("자료를 삭제 할 수 없습니다.\n참조자료가 존재하거나, 삭제도중 오류가 발생했습니다.");
                return false;
            }

            // WriteDeletedLog requires code1, name, code2 and ocode in the snapshot, and the
            // product_m branch of GetDeleteQueryResult provides them.
            WriteDeletedLog(GetBeforeTable, MAST_TABLE_NAME);

            return true; 
        }
        #endregion

        #region IsValid
        /// <summary>
        /// Refuses deletion of part code 1 and of any part that the tables listed below still
        /// reference. The base rule runs first.
        /// </summary>
        public override bool IsValidDelete(string _code)
        {
            if (!base.IsValidDelete(_code)) return false;
            if (_code == "1")
            {
                MessageBox.Show("시스템의 기본 자료이므로 수정만 가능합니다.");
                return false;
            }

            // Each entry gives the table, the column that holds the part code, and the screen name
            // that IsOkForeignKeyChecks uses for the table.
            string[,] tableKeys =
            {
                {"buy_d", DET_TABLE_PK, "매입관리"},
                {"sale_d_prod", DET_TABLE_PK, "정비관리"}, // 판매/정비관리에서 검사
                {"stock_check", DET_TABLE_PK, "재고실사관리"},
                {"stock_edit", DET_TABLE_PK, "재고조정관리"},
				{"fix_preset_set", DET_TABLE_PK, "정비 프리셋 부품목록" }
            };

            if (!IsOkForeignKeyChecks(_code, tableKeys)) return false;

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: base rules, maximum lengths,
        /// required fields, a unique code1, an optionally unique name, then the range and
        /// uniqueness of a key typed in on a new row.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _dtRow)
        {
            if(!base.IsValidInput(_saveMode, _dtRow)) return false;
            if (!IsValidFieldMaxLength(_dtRow)) return false;

            if (!IsValidCaseRequired("부품코드", "code1", _dtRow)) return false;
            if (!IsValidCaseRequired("부품명", "name", _dtRow)) return false;
            if (!IsValidCaseRequired("부품분류코드", "prod_cate_code", _dtRow)) return false;
            if (!IsValidCaseRequired("부품그룹1코드", "prod_cate_code2", _dtRow)) return false;
            if (!IsValidCaseRequired("부품그룹2코드", "prod_cate_code3", _dtRow)) return false;
            if (!IsValidCaseRequired("매입단가", "buyprice", _dtRow)) return false;
            if (!IsValidCaseRequired("정비단가", "saleprice", _dtRow)) return false;

            if (!IsValidCaseUniq("부품코드", "code1", _dtRow, false, true, _saveMode, "", false, false)) return false;

            // The two name checks differ only in their fifth argument. COPY passes false and every
            // other mode passes true.
            if (!IsStopValidCaseUniqName)
            {
                if (_saveMode == SaveMode.COPY)
                {
                    if (!IsValidCaseUniq("부품명", "name", _dtRow, true, false, _saveMode, "", false, false)) return false;
                }
                else if (!IsValidCaseUniq("부품명", "name", _dtRow, true, true, _saveMode, "", false, false)) return false;
            }

            if (_saveMode == SaveMode.ADDNEW)
            {
                // A DBNull key is left for the database to generate, so range and uniqueness are
                // checked only when a key was supplied.
                if (_dtRow[KeyField] != System.DBNull.Value)
                {
                    if (!IsValidCaseRange("코드", KeyField, _dtRow, CODE_MIN, CODE_MAX)) return false;
                    if (!IsValidCaseUniq("코드", KeyField, _dtRow, false, false, _saveMode, "", false, false)) return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Four-argument duplicate check. Outside COPY mode an unchanged field passes without a
        /// query, and an empty value always passes. When IsExistRow finds a match, the user is
        /// asked to confirm: Yes returns true, and No (the default button) returns false.
        /// </summary>
        bool IsValidCaseUniq(string _title, string _field, DataRow _dtRow, SaveMode _saveMode)
        {
            if (_saveMode != SaveMode.COPY)
            {
                if (!IsModifiedRowItem(_dtRow, _field)) return true;
            }

            string temp = _dtRow[_field].ToString();
            string sqlQuery = string.Empty;
            string dbQuery = string.Empty;

            if (_saveMode == SaveMode.EDIT)
            {
                sqlQuery = string.Format("{0} <> {1}", KeyField, _dtRow[KeyField]);
                sqlQuery += string.Format(" AND {0}", dbQuery);
            }

            if (_saveMode == SaveMode.ADDNEW)
            {
                sqlQuery += string.Format("{0}", dbQuery);
            }

            if (_saveMode == SaveMode.COPY)
            {
                sqlQuery += string.Format("{0}", dbQuery);
            }

            // The empty check comes after the filter is built but before any database call, so an
            // empty field never reaches IsExistRow.
            if (string.IsNullOrEmpty(temp)) return true;

            if (GVar.Db.IsExistRow(TableName, sqlQuery))
            {
                if (MessageBox.Show(string.Format("『{0}』는 이미 등록된 {1}입니다.\n그래도, 등록하시겠습니까?", temp, _title), string.Format("동일 {0} 발견", _title), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    return true;
                }
            }
            else return true;

            return false;
        }

        /// <summary>
        /// Returns false when IsExistRow finds a row in table for the given filter. An empty
        /// fieldValue returns true without a query.
        /// </summary>
        bool IsUniq(string table, string fieldName, string fieldValue, string sqlWhere)
        {
            if (string.IsNullOrEmpty(fieldValue)) return true;

            string sql = string.Empty;

            if (!string.IsNullOrWhiteSpace(sqlWhere))
                sql += sqlWhere;
            
            if (GVar.Db.IsExistRow(table, sql))
                return false;
            return true;
        }

        /// <summary>
        /// Per-field length limits, checked in this order. The limit of 6 on code1 matches the
        /// six-digit codes that GetNewCode produces.
        /// </summary>
        bool IsValidFieldMaxLength(DataRow _dtRow)
        {
            if (!IsValidCaseMaxLength("코드", "code1", _dtRow, 6)) return false;
            if (!IsValidCaseMaxLength("관리코드", "code2", _dtRow, 30)) return false;
            if (!IsValidCaseMaxLength("부품명", "name", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("규격", "norm", _dtRow, 100)) return false;
            if (!IsValidCaseMaxLength("단위", "unit", _dtRow, 10)) return false;
            if (!IsValidCaseMaxLength("비고", "remarks", _dtRow, 100)) return false;

            return true;
        }

        /// <summary>
        /// Returns the base class's new row unchanged.
        /// </summary>
        public override DataRow GetNewRow(DataTable _dtTable)
        {
            return base.GetNewRow(_dtTable);
        }
        #endregion

        #region Static

        /// <summary>
        /// Returns a part's name for its master code. _code is placed in the SQL text as-is, so it
        /// must be a numeric string.
        /// </summary>
        public static string GetName(string _code, Database _db)
        {
            string query = string.Format("select name from {0} where code = {1}", MAST_TABLE_NAME, _code);
            return _db.ExecuteScalar(query);
        }

        /// <summary>
        /// Combo source for categories at level 2, ordered by code2, with code as the value and
        /// name as the display text.
        /// </summary>
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxData()
        {
            return new FillComboBoxUtil.FillComboBoxData() { TableName = CAT_TABLE_NAME, ValueField = "code", DisplayField = "name", SqlWhere = "lv = 2", SqlOrderBy = "code2 asc" };
        }

        /// <summary>
        /// Returns {buyprice, saleprice, baseprice} for one part and office, for example {1000,
        /// 1500, 1200}. All three stay 0 when no detail row exists, and each cast needs the column
        /// to come back as a double.
        /// </summary>
        public static double[] GetAllPrices(Database _db, int _code, int _ocode)
        {
            double[] result = new double[3];
            string query = "SELECT buyprice, saleprice, baseprice FROM product_d WHERE pcode = " + _code + " AND ocode = " + _ocode;

            DataRow dtRh = _db.GetDataRow(query);
            if (dtRh != null)
            {
                result[0] = (double)dtRh["buyprice"];
                result[1] = (double)dtRh["saleprice"];
                result[2] = (double)dtRh["baseprice"];
            }
            return result;
        }

        /// <summary>
        /// _priceKind 0, 1 and 2 select buyprice, saleprice and baseprice. Any other value throws
        /// IndexOutOfRangeException. A null scalar result returns 0.
        /// </summary>
        public static double GetPrice(Database _db, int _code, int _ocode, int _priceKind)
        {
            string[] Field = new[] { "buyprice", "saleprice", "baseprice" };

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SELECT {0} FROM product_d", Field[_priceKind]);
            sb.AppendFormat(" WHERE pcode = {0}", _code);
            sb.AppendFormat(" AND ocode = {0}", _ocode);

            object result = _db.ExecuteScalarObject(sb.ToString());

            if (result == null) return 0;

            return (double)result;
        }
        #endregion

        #region Public-method

        /// <summary>
        /// Returns the next six-digit code1. When code 999999 already exists, it scans blocks of
        /// 10000 codes upward from 000001 and takes the highest used code in the first block that
        /// is not full. For example, if 1–10000 is full and 10001–20000 reaches 12345, the result
        /// is 012346. Otherwise GetNextCodeNum picks the code.
        /// </summary>
        public string GetNewCode()
        {
            string str_Code = string.Empty;
            string strQuery = string.Empty;

            // 부품코드가 순차적으로 진행 되면 체크
            strQuery = string.Format("SELECT code1 as cnt FROM product_m WHERE code1='999999'");
            object oCntCode = GVar.Db.ExecuteScalarObject(strQuery);

            // This branch runs only when the lookup returned code 999999. Any other result goes to
            // GetNextCodeNum below.
            if (GMod.ConvertToInt(oCntCode) > 0)
            {
                if (oCntCode.ToString() == "999999")
                {
                    int intStart = 1;
                    int intEnd = 10000;

                    // At most 100 blocks are scanned, covering 1 to 1000000. Once intEnd reaches
                    // CODE_MAX, the block end is pinned to 999999.
                    for (int i = 0; i < 100; i++)
                    {
                        string strQuery1 = string.Format("SELECT MAX(code1) FROM product_m WHERE code1 between '{0}' and '{1}'", string.Format("{0:000000}", intStart), string.Format("{0:000000}", intEnd));
                        object oCode = GVar.Db.ExecuteScalarObject(strQuery1);

                        if (GMod.ConvertToInt(oCode.ToString()) == 0)
                        {
                            // An empty block returns its start minus one. For block 20001–30000
                            // with no codes, oCntCode becomes "020000", so the new code is 020001.
                            oCntCode = string.Format("{0:000000}", intStart - 1);
                            break;
                        }
                        else
                        {
                            // A block whose highest code is below its end still has room after
                            // that code. A block ending exactly at its end moves the window up by
                            // 10000.
                            if (GMod.ConvertToInt(oCode.ToString()) < intEnd)
                            {
                                oCntCode = oCode;
                                break;
                            }
                            else
                            {
                                intStart = intStart + 10000;
                                intEnd = intEnd + 10000;

                                if (intEnd >= CODE_MAX)
                                {
                                    intEnd = 999999;
                                }
                            }
                        }
                    }
                }

                // If all 100 blocks are full, oCntCode is still "999999" here, giving 1000000,
                // which has seven digits and is unchanged by PadLeft.
                int iNumCode = int.Parse(oCntCode.ToString());
                iNumCode = iNumCode + 1;

                // PadLeft restores the leading zeros that int parsing dropped, for example 12346
                // becomes "012346".
                str_Code = iNumCode.ToString().PadLeft(6, '0');
            }
            else
            {
                // A second call covers an empty result from the block search.
                str_Code = m_db.GetNextCodeNum(MAST_TABLE_NAME, "code1", 6, "");
            }

            if (str_Code == string.Empty)
            {
                str_Code = m_db.GetNextCodeNum(MAST_TABLE_NAME, "code1", 6, "");
            }

            return str_Code;
        }

        /// <summary>
        /// Finds the master code for an exact name and norm match, with quotes escaped by
        /// AddSlashes. No match returns 1, the same code that IsValidDelete refuses to delete.
        /// </summary>
        public static int GetPCodeByName(string _name, string _norm, Database _db)
        {
            string query = string.Format("SELECT code FROM product_m WHERE name = '{0}' AND norm = '{1}'", _db.AddSlashes(_name), _db.AddSlashes(_norm));

            string ret = _db.ExecuteScalar(query);
            if (ret == string.Empty) return 1;

            return Convert.ToInt32(ret);
        }

        /// <summary>
        /// Returns false only when GetDataTable returns null. An empty table still returns true.
        /// </summary>
        public Boolean LoadDataTable(out DataTable dataTable, string _code = "-1")
        {
            dataTable = GVar.Db.GetDataTable(GetSelectQuery(_code));
            if (dataTable == null) return false;
            return true;
        }

        /// <summary>
        /// Joins each master row with its detail row for office 1 only. Because the join is inner,
        /// a part without an office-1 detail row is not returned.
        /// </summary>
        string GetSelectQuery(string _code)
        {
			// 본사만 해당
            string query = string.Empty
                                    + " select a.*, "
                                    + " b.pcode, b.ocode, b.buyprice, b.saleprice, b.baseprice,"
                                    + "b.cust_buy_code_d "
                                    + " from "
                                    + "product_m as a "
                                    + "inner join product_d as b on (a.code = b.pcode and b.ocode = 1) "
									+ string.Format(" WHERE a.code = {0}", _code);

                               
            return query;
        }
        #endregion
        /// <summary>
        /// Unit combo source. The CASE puts code 0 before all other units, which are then ordered
        /// by name.
        /// </summary>
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataUnit()
        {
            FillComboBoxUtil.FillComboBoxData data = new FillComboBoxUtil.FillComboBoxData();
            string query = " SELECT code AS unitvalue, name AS unitdisplay ";
            query += " FROM product_unit ";
            query += "  ORDER BY (CASE code WHEN 0 THEN 1 ELSE 2 END), name";
            data.FullSql = query;
            data.ValueField = "unitvalue";
            data.DisplayField = "unitdisplay";
            data.SqlOrderBy = "unitdisplay";
            return data;
        }

        #region 단가 지정.
        /// <summary>
        /// Adds to product_unit every distinct non-empty unit name used in product_m that is not
        /// listed there yet. Each insert runs on its own, without a result check.
        /// </summary>
        private static void SetUnit()
        {
            string query = " SELECT unit AS unitvalue ";
            query += " FROM product_m ";
            query += " WHERE unit <> '' ";
            query += " GROUP BY unit";

            DataTable dtUnit = GVar.Db.GetDataTable(query);

            query = " SELECT code, name ";
            query += " FROM product_unit ";

            DataTable dtUnitType = GVar.Db.GetDataTable(query);

            foreach (DataRow dtG in dtUnit.Rows)
            {
                // The DataTable filter doubles single quotes, while the SQL insert escapes with
                // AddSlashes, so a unit such as O'ring matches correctly in both places.
                if (dtUnitType.Select(" name = '" + dtG["unitvalue"].ToString().Replace("'", "''") + "'").Length == 0)
                {
                    query = " INSERT INTO product_unit ";
                    query += " ( name, data_created) VALUES (";
                    query += "'" + GVar.Db.AddSlashes(dtG["unitvalue"].ToString()) + "', NOW() )";
                    GVar.Db.ExecuteNonQuery(query);
                }
            }
        }



        /// <summary>
        /// Saves a new buy or sale price for one part and logs the change. The price goes to the
        /// login office only, or to every office when the all-offices config flag is on.
        /// </summary>
        public static bool SaveBasePrice(Database _db, double _Amount, int _Pcode, BizMode _BizMode)
        {
            // Without buy-price edit permission, Buy mode returns true without writing, so callers
            // continue as if the save succeeded.
            if (!GVar.Auth.IsEditBuyPrice && _BizMode == BizMode.Buy)
            {
                return true;
            }

            string query = string.Empty;
            bool bAllBizconfig;

            // Only the exact stored text False turns all-offices mode off. Any other value turns
            // it on.
            if(GVar.ConfigDB.GetValue("부품모든사업장적용(일반)", false.ToString()) == false.ToString())
            {
                bAllBizconfig = false;
            }
            else
            {
                bAllBizconfig = true;
            }

            int iBiz = 0;
            OfficesTable officetable = new OfficesTable(_db);
            // The office count decides whether the all-offices warning below is shown.
            iBiz = GVar.Db.GetRowCount(officetable.TableName);

            // Local snapshot tables are used because this static method cannot reach the instance
            // fields of the same names.
            DataTable GetBeforeTable = null;
            DataTable GetAfterTable = null;
            DataTable GetProductLogTable = null;

            // columnList is the shared static list, so it is cleared and refilled with the single
            // price column that this mode changes.
            columnList.Clear();


            if (_BizMode == BizMode.Buy)
            {
                columnList.Add("buyprice");
            }
            else
            {
                columnList.Add("saleprice");
            }

            int iOcode = 0;
            // An iOcode of 0 means no office filter for the snapshots and one log row per office
            // in CompareBeforeAfter.
            if (!bAllBizconfig)
                iOcode = GVar.LoginUser.OfficeCode;
            else
                iOcode = 0;

			if (columnList.Count > 0)
				GetBeforeTable = GetUpdateQueryResult(DET_TABLE_NAME, columnList, _Pcode, iOcode);


            query = "UPDATE product_d SET ";

            if (_BizMode == BizMode.Buy)
            {
                query += " buyprice = " + _Amount;
            }
            else
            {
                query += " saleprice = " + _Amount;
            }

            query += " ,data_updater = " + GVar.LoginUser.UserCode;
            query += " where pcode = " + _Pcode;
            
            // With all-offices mode on and more than one office, an OK-only notice is shown before
            // the update runs. The update still runs after the notice closes.
            if(bAllBizconfig)
            {
                if(iBiz > 1) // 사업장이 2개 이상이면
                {
                    MessageBox.Show("변경한 단가는 다른 사업장에도 적용됩니다.\n만약 변경을 원치 않을 경우 부품등록창의\n[모든 사업장에 적용]의 체크를 해제하세요.", "기본단가변경");
                }
            }else
            {
                query += " and ocode = " + GVar.LoginUser.OfficeCode;
            }

            

            // Zero affected rows returns false before the after snapshot is taken, so no log is
            // written.
            if (_db.ExecuteNonQuery(query) <= 0)
            {
                return false;
            }


            if (columnList.Count > 0 && GetBeforeTable != null)
            {
                GetAfterTable = GetUpdateQueryResult(DET_TABLE_NAME,
                    columnList,
                    _Pcode,
                    iOcode,
                    0);
            }

            if (GetBeforeTable != null && GetBeforeTable.Rows.Count > 0 && GetAfterTable != null && GetAfterTable.Rows.Count > 0)
            {
                // The update-type comparison repeats each changed price for every office that
                // matches iOcode, which is all offices when iOcode is 0.
                GetProductLogTable = CompareBeforeAfter(GetBeforeTable, GetAfterTable, _Pcode, iOcode, true);
            }

            if (GetProductLogTable != null && GetProductLogTable.Rows.Count > 0)
            {
                foreach (DataRow dtRow in GetProductLogTable.Rows)
                {
                    WriteUpdatedLog(dtRow, DET_TABLE_NAME, window_name, remarks, true);
                }
            }

            columnList.Clear();

            return true;
        }
        #endregion

        #region 숫자만 계산 1부터5까지 (정비기준정보 -> 프리셋 용)
        /// <summary>
        /// Fixed combo list with the values 2, 3, 4 and 5 built from dual, where value and display
        /// text are the same.
        /// </summary>
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataCnt()
        {
            FillComboBoxUtil.FillComboBoxData data = new FillComboBoxUtil.FillComboBoxData();
            string query = " select " +
                " a.unitvalue, a.unitdisplay " +
                " from " +
                " (select '2' as unitvalue, '2' as unitdisplay from dual " +
                " union all " +
                " select '3' as unitvalue, '3' as unitdisplay from dual " +
                " union all " +
                " select '4' as unitvalue, '4' as unitdisplay from dual " +
                " union all " +
                " select '5' as unitvalue, '5' as unitdisplay from dual) a " +
                " group by a.unitvalue, a.unitdisplay ";
            data.FullSql = query;
            data.ValueField = "unitvalue";
            data.DisplayField = "unitdisplay";
            return data;
        }

        /// <summary>
        /// Fixed combo list with the values 1, 3, 5 and 7 built the same way.
        /// </summary>
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataCnt_Pda()
        {
            FillComboBoxUtil.FillComboBoxData data = new FillComboBoxUtil.FillComboBoxData();
            string query = " select " +
                " a.unitvalue, a.unitdisplay " +
                " from " +
                " (select '1' as unitvalue, '1' as unitdisplay from dual " +
                " union all " +
                " select '3' as unitvalue, '3' as unitdisplay from dual " +
                " union all " +
                " select '5' as unitvalue, '5' as unitdisplay from dual " +
                " union all " +
                " select '7' as unitvalue, '7' as unitdisplay from dual) a " +
                " group by a.unitvalue, a.unitdisplay ";
            data.FullSql = query;
            data.ValueField = "unitvalue";
            data.DisplayField = "unitdisplay";
            return data;
        }
        #endregion

        /// <summary>
        /// When the row has a pic1_change column, checks pic1_change through pic6_change for the
        /// value 1. All six columns must then exist and hold integers, or int.Parse or the indexer
        /// throws.
        /// </summary>
        void UpLoadProd(DataRow _dtRow, bool _bMutilSaveYn = false)
        {
            bool bUpLoadFile = false;

            if (_dtRow.Table.Columns.Contains("pic1_change"))
            {
                for (int i = 1; i <= 6; i++)
                {
                    if (!bUpLoadFile && int.Parse(_dtRow["pic" + i + "_change"].ToString()) == 1)
                        bUpLoadFile = true;
                }
            }
        }

        /// <summary>
        /// A path without the text "file" gets C:\ in front, for example "img\a.png" becomes
        /// "C:\img\a.png". Contains is case-sensitive, so "File" is also prefixed.
        /// </summary>
        public static string GetImageUri(string _sUri)
        {
            string uri = string.Empty;

            if (!_sUri.Contains("file"))
            {
                uri = "C:\\" + _sUri;
            }
            else
            {
                uri = _sUri;
            }
            return uri;
        }
        #region Static

        /// <summary>
        /// Static cache of set_yn by part code. Entries are added and never removed in this class,
        /// so a cached value is not refreshed from the database.
        /// </summary>
        static Dictionary<int, sbyte> ProductsSetYnVals = new Dictionary<int, sbyte>();

        /// <summary>
        /// _pcode에 해당하는 SetYn값을 반환합니다.
        /// </summary>
        /// <param name="_pcode"></param>
        /// <returns>0: 찾을수 없음</returns>
        public static int GetSetYn(int _pcode, Database _db = null)
        {
            // Checks the cache first. On a miss it queries set_yn through the given database, or
            // GVar.Db when none is passed.
            sbyte setYnVal;
            if (ProductsSetYnVals.TryGetValue(_pcode, out setYnVal))
                return setYnVal;
            if (_db == null)
                _db = GVar.Db;

            string query = string.Format("SELECT set_yn FROM product_m WHERE code = {0}", _pcode);

            object result = _db.ExecuteScalarObject(query);

            // A null result returns 0 without caching, so the next call queries again.
            // Convert.ToSByte throws on a DBNull value.
            if (result == null)
                return 0;

            setYnVal = Convert.ToSByte(result);
            ProductsSetYnVals.Add(_pcode, setYnVal);
            return setYnVal;
        }
        #endregion

        /// <summary>
        /// Combo source from slinker_code for one category, showing "[code] name" while keeping the
        /// bare name as real_name.
        /// </summary>
        public static FillComboBoxUtil.FillComboBoxData GetFillSaleStatus(int _iType)
        {
            FillComboBoxUtil.FillComboBoxData data = new FillComboBoxUtil.FillComboBoxData();
            string query = "SELECT a.code, name AS real_name, CONCAT('[', code, '] ', name) AS name";
            query += " FROM slinker_code AS a ";
            query += " WHERE ";
            query += " a.cate_code = " + _iType;
            query += " ORDER BY a.code ";

            data.FullSql = query;
            data.ValueField = "code";
            data.DisplayField = "name";
            return data;
        }


        /// <summary>
        /// Find-box adapter for parts. It opens ProductFindWindow, starts with an empty search
        /// parameter, and reads code and name from the chosen row.
        /// </summary>
        public class DataFind : IFindBox
        {
            public WpfWindow GetFindWindow(object _parms)
            {
                return new ProductFindWindow(_parms);
            }

            public FindWindowParamsBase GetFindParams()
            {
                return new ProductFindWindow.Params("");
            }

            public void SetFindedData(out string _code, out string _name, DataRow _dtRow)
            {
                _code = _dtRow["code"].ToString();
                _name = _dtRow["name"].ToString();
            }

            /// <summary>
            /// Shared by all DataFind instances, with -1 as the starting value.
            /// </summary>
            static double _ApplyPrice = -1;
            public static double ApplyPrice
            {
                get => _ApplyPrice;
                set => _ApplyPrice = value;
            }


            /// <summary>
            /// Uses the master-table name lookup above.
            /// </summary>
            public string GetNameByCode(string _code, Database _db)
            {
                return GetName(_code, _db);
            }
        }

        /// <summary>
        /// 판매/정비금액기준에 따라정비단가를 저장합니다.
        /// 0: 수동단가, 1: 기본단가
        /// 옵션에 추가로 부품번호와 사업장을 지정할수 있습니다.
        /// </summary>
        /// <param name="dt"></param>
        public static void inputPriceType(DataRow dt, int type, string add = "", int multiPriceNo = 0, BizMode _biz_type = BizMode.BOTH)
        {
            // Writes a price label into the row's pricetype column: 0 gives 수동단가, 1 gives 기본단가,
            // and any other value gives an empty string. A non-empty add is appended in
            // parentheses.
            string sPriceType = string.Empty;

            switch (type)
            {
                case 0:
                    dt["pricetype"] = "수동단가";
                    break;
                case 1:
                    dt["pricetype"] = "기본단가";
                    break;
                default:
                    dt["pricetype"] = "";
                    break;
            }

            // For example, type 1 with add "A" stores "기본단가(A)", while type 5 with add "A" stores
            // "(A)".
            if (add != "")
                dt["pricetype"] = dt["pricetype"]?.ToString() + "(" + add + ")";
        }


        /// <summary>
        /// Same mapping as the DataRow overload, returned as a string instead of written into a
        /// row.
        /// </summary>
        public static string inputPriceType(int type, string add = "", int multino = 0, BizMode bizMode = BizMode.BOTH)
        {
            string sPriceType = string.Empty;

            switch (type)
            {
                case 0:
                    sPriceType = "수동단가";
                    break;
                case 1:
                    sPriceType = "기본단가";
                    break;
                default:
                    sPriceType = "";
                    break;
            }

            if (add != "")
                sPriceType = sPriceType + "(" + add + ")";

            return sPriceType;
        }


        #region 로그 기록
        /// <summary>
        /// Builds one multi-row INSERT into product_log and runs it once. In row mode it logs each
        /// changed column of a Modified row that exists in the table's schema. In pair mode
        /// (_isQueryUpt) it logs one diff row's name, before_data and after_data. Any exception
        /// returns false.
        /// </summary>
        public static bool WriteUpdatedLog(DataRow _dtRow, string _table, string _windowname, string _remarks, bool _isQueryUpt = false)
        {
            try
            {
                #region 로그미설정시 체크
                // The value "1" for this config key turns logging off, and the method returns
                // false without writing.
                if(GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return false;
                }
                #endregion

                if (_dtRow == null) return false;
                // Row mode logs only rows in the Modified state. Added, Unchanged or accepted rows
                // return false.
                if (!_isQueryUpt && _dtRow.RowState != DataRowState.Modified) return false;

                string query = string.Empty;
                StringBuilder sb = new StringBuilder();

                Database _db = GVar.Db;

                // The schema rows give both the allowed column names and their COLUMN_COMMENT,
                // which GetProductBeforeAfterData parses for value labels.
                DataTable dt = _db.GetDbSchema("COLUMNS", _table);
                if (dt == null) return false;

                // There are 19 columns here, and each value group below appends 19 values in the
                // same order.
                query = "INSERT INTO product_log (";
                query += "part, pcode, ocode, pcode1, pname, table_name, columns, before_data, after_data, windowname, remarks,";
                query += " pcode2, ";
                query += "pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";

                string cName = string.Empty;
                string sBeforeData = string.Empty;
                string sAfterData = string.Empty;
                string pCode1 = string.Empty;
                string pName = string.Empty;
                string pCode2 = string.Empty;

                //출력창 이름
                string wName = string.Empty;

                // Walks up the call stack and keeps the first declaring class whose name contains
                // neither Table nor GVar, normally the screen that started the save. If every
                // frame matches, the class of the last frame is kept.
                StackTrace stackTrace = new StackTrace();
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    wName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name; // 클래스명
                    if (!wName.Contains("Table") && !wName.Contains("GVar"))
                        break;
                }

                if (!_isQueryUpt)
                {
                    for (int nCol = 0; nCol < _dtRow.Table.Columns.Count; nCol++)
                    {
                        cName = _dtRow.Table.Columns[nCol].ColumnName;

                        bool isPass = false;
                        // Matching uses Contains, so any column whose name includes one of the
                        // audit names, not only an exact match, is skipped.
                        foreach(string sExceptColumn in exceptColumnList)
                        {
                            if (cName.Contains(sExceptColumn))
                                isPass = true;
                        }

                        if(!isPass)
                        {
                            // 수정 전 자료null 이 아니고
                            if (_dtRow[nCol, DataRowVersion.Original] != null)
                            {
                                //수정한 사항이 있으면..
                                if (!_dtRow[nCol, DataRowVersion.Current].Equals(_dtRow[nCol, DataRowVersion.Original]))
                                {
                                    // A change from empty to "0" and a change from empty to empty
                                    // are not logged. For example, a DBNull Original with a
                                    // Current of 0 produces no entry.
                                    if (!(string.IsNullOrEmpty(_dtRow[nCol, DataRowVersion.Original].ToString()) && _dtRow[nCol, DataRowVersion.Current].ToString() == "0"))
                                    {
                                        if (!(string.IsNullOrEmpty(_dtRow[nCol, DataRowVersion.Original].ToString()) && string.IsNullOrEmpty(_dtRow[nCol, DataRowVersion.Current].ToString())))
                                        {
                                            // Columns absent from the table's schema, such as
                                            // joined or computed columns in the DataRow, are
                                            // skipped.
                                            DataRow[] drCheckColumns = dt.Select(string.Format("COLUMN_NAME = '{0}'", cName));

                                            if (drCheckColumns == null || drCheckColumns.Length == 0) continue;

                                            // The office column of product_d identifies the row,
                                            // so a change to it is not logged as data.
                                            if (_table == DET_TABLE_NAME && cName == "ocode") // ocode는 로그에서 제외
                                                continue;

                                            GetProductBeforeAfterData(_dtRow, _table, cName, drCheckColumns[0]["COLUMN_COMMENT"].ToString(), out sBeforeData, out sAfterData);

                                            // Both texts come back empty for product_d's
                                            // cust_buy_code_d and hidden columns and when logging
                                            // is off, so no entry is written for them.
                                            if (string.IsNullOrEmpty(sBeforeData) && string.IsNullOrEmpty(sAfterData))
                                            {
                                                continue;
                                            }
                                            // Price and quantity columns get thousands separators
                                            // before storage. Other columns pass through
                                            // unchanged.
                                            sBeforeData = ConverNumValue(_table, cName, sBeforeData);
                                            sAfterData = ConverNumValue(_table, cName, sAfterData);

                                            // The part's code1, name and code2 are read from the
                                            // row's pcode column, so a row without pcode makes the
                                            // indexer throw, and the catch returns false.
                                            DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, name, code2 FROM product_m WHERE CODE = {0}", _dtRow[DET_TABLE_PK].ToString()));
                                            if (drPw != null)
                                            {
                                                pCode1 = drPw["code1"].ToString();
                                                pName = drPw["name"].ToString();
                                                pCode2 = drPw["code2"].ToString();
                                            }

                                            _remarks = string.IsNullOrEmpty(_remarks) ? string.Empty : _remarks;

                                            sb.Clear();

                                            query += "(";
                                            _db.InsertAppendN(sb, 0); // 본사 0 고정
                                            _db.InsertAppendN(sb, _dtRow[DET_TABLE_PK]);
                                            _db.InsertAppendN(sb, _dtRow["ocode"]);
                                            _db.InsertAppendA(sb, pCode1);
                                            _db.InsertAppendA(sb, pName);
                                            _db.InsertAppendA(sb, _table);
                                            _db.InsertAppendA(sb, cName);
                                            _db.InsertAppendA(sb, sBeforeData);
                                            _db.InsertAppendA(sb, sAfterData);
                                            _db.InsertAppendA(sb, wName);
                                            _db.InsertAppendA(sb, _remarks);
                                            _db.InsertAppendA(sb, pCode2);
                                            _db.InsertAppendA(sb, GVar.MyPC.MacAddress);
                                            _db.InsertAppendA(sb, GVar.MyPC.ExternalIPAddress);
                                            _db.InsertAppendA(sb, GVar.MyPC.MyComputerName);
                                            _db.InsertAppendA(sb, GVar.AppVer);
                                            _db.InsertAppendN(sb, 20);
                                            _db.InsertAppendN(sb, "NOW()");
                                            _db.InsertAppendN(sb, GVar.LoginUser.UserCode);
                                            // Each value group ends with "),". The single trailing
                                            // comma is cut off once, just before the INSERT runs.
                                            sb.Append("),");

                                            query += sb.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Pair mode writes one entry from the diff row. CompareBeforeAfter adds a row
                    // only when its before and after texts differ.
                    if (_dtRow["before_data"] != _dtRow["after_data"])
                    {
                        cName = _dtRow["name"].ToString();
                        sBeforeData = _dtRow["before_data"].ToString();
                        sAfterData = _dtRow["after_data"].ToString();

                        if (cName != null)
                        {
                            // For hidden, the text True is shown as 체크 and any other text as 체크해제.
                            if (cName == "hidden")
                            {
                                if (_dtRow["before_data"].ToString() == "True")
                                    sBeforeData = "체크";
                                else
                                    sBeforeData = "체크해제";

                                if (_dtRow["after_data"].ToString() == "True")
                                    sAfterData = "체크";
                                else
                                    sAfterData = "체크해제";
                            }
                        }

                        sBeforeData = ConverNumValue(_table, cName, sBeforeData);
                        sAfterData = ConverNumValue(_table, cName, sAfterData);

                        DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, name, code2 FROM product_m WHERE CODE = {0}", _dtRow[DET_TABLE_PK].ToString()));
                        if (drPw != null)
                        {
                            pCode1 = drPw["code1"].ToString();
                            pName = drPw["name"].ToString();
                            pCode2 = drPw["code2"].ToString();
                        }

                        _remarks = string.IsNullOrEmpty(_remarks) ? string.Empty : _remarks;

                        sb.Clear();

                        query += "(";
                        _db.InsertAppendN(sb, 0); // 본사 0 고정
                        _db.InsertAppendN(sb, _dtRow[DET_TABLE_PK]);
                        _db.InsertAppendN(sb, _dtRow["ocode"]);
                        _db.InsertAppendA(sb, pCode1);
                        _db.InsertAppendA(sb, pName);
                        _db.InsertAppendA(sb, _table);
                        _db.InsertAppendA(sb, cName);
                        _db.InsertAppendA(sb, sBeforeData);
                        _db.InsertAppendA(sb, sAfterData);
                        _db.InsertAppendA(sb, wName);
                        _db.InsertAppendA(sb, _remarks);
                        _db.InsertAppendA(sb, pCode2);
                        _db.InsertAppendA(sb, GVar.MyPC.MacAddress);
                        _db.InsertAppendA(sb, GVar.MyPC.ExternalIPAddress);
                        _db.InsertAppendA(sb, GVar.MyPC.MyComputerName);
                        _db.InsertAppendA(sb, GVar.AppVer);
                        _db.InsertAppendN(sb, 20);
                        _db.InsertAppendN(sb, "NOW()");
                        _db.InsertAppendN(sb, GVar.LoginUser.UserCode);
                        sb.Append("),");

                        query += sb.ToString();
                    }
                }

                // An empty builder means no value group was appended, so no INSERT runs, and the
                // method returns true.
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    // Removes the final comma left by the last "),".
                    query = query.Substring(0, query.Length - 1);

                    if (_db.ExecuteNonQuery(query) <= 0) return false;

                    sb.Clear();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 부품삭제 시 로그
        /// _dataTable 에는 code1, name 컬럼이 포함되어 있어야 한다.
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="_table"></param>
        /// <returns></returns>
        public bool WriteDeletedLog(DataTable dataTable, string _table)
        {
            // Writes delete entries into product_log from a snapshot table. For product_buy, every
            // supplier row is folded into one entry written on the last row. For other tables,
            // each row becomes its own entry with empty column name and after_data. The snapshot
            // needs code1, name, code2 and ocode columns.
            try
            {
                #region 로그미설정시 체크
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return false;
                }
                #endregion

                // Logging is skipped for a null or empty snapshot, which is also what
                // GetDeleteQueryResult returns when logging is off.
                if (dataTable == null || dataTable.Rows.Count == 0) return false;
                string query = string.Empty;
                StringBuilder sb = new StringBuilder();

                if (m_db.GetDbSchema("COLUMNS", _table) == null) return false;

                query = "INSERT INTO product_log (";
                query += "part, pcode, ocode, pcode1, pname, table_name, columns, before_data, after_data, windowname, remarks,";
                query += " pcode2, ";
                query += "pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";

                string keyField = string.Empty;

                // pcode is preferred over code as the key column. With neither present, keyField
                // stays empty, the row indexer throws, and the catch returns false.
                if (dataTable.Columns.Contains(DET_TABLE_PK))
                {
                    keyField = DET_TABLE_PK;
                }
                else if (dataTable.Columns.Contains("code"))
                {
                    keyField = "code";
                }

                //출력창 이름
                string wName = string.Empty;

                StackTrace stackTrace = new StackTrace();
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    wName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name; // 클래스명
                    if (!wName.Contains("Table") && !wName.Contains("GVar"))
                        break;
                }

                bool isSave = true;
                string sBeforeData = string.Empty;
                string pCode1 = string.Empty;
                string pName = string.Empty;

                DataRow drPw;

                for (int nRow = 0; nRow < dataTable.Rows.Count; nRow++)
                {
                    // For product_buy, pName holds a fixed label that is written into the columns
                    // field of the single folded entry.
                    if (_table != null && _table == "product_buy")
                    {
                        pName = "주매입처";

                        drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, comp_alias FROM customers WHERE CODE = {0}", dataTable.Rows[nRow]["ccode"].ToString()));

                        // The main supplier's entry is prefixed with (주). For example, main
                        // supplier C1/X and supplier C2/Y fold into "(주)[C1]X,[C2]Y" once the
                        // trailing comma is removed.
                        if (Convert.ToBoolean(dataTable.Rows[nRow]["main_yn"].ToString()))
                        {
                            sBeforeData += "(주)";
                        }

                        sBeforeData = sBeforeData + "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString() + ",";

                        // Only the last row sets isSave, so the folded text is written once, with
                        // the key, ocode and part fields taken from that last row.
                        if (nRow == dataTable.Rows.Count - 1)
                        {
                            isSave = true;
                            sBeforeData = sBeforeData.Length > 2 ? sBeforeData.Substring(0, sBeforeData.Length - 1) : sBeforeData;
                        }
                        else
                        {
                            isSave = false;
                        }
                    }

                    if (isSave)
                    {
                        // The static remarks is used for these entries, and a null value is
                        // normalised to empty.
                        remarks = string.IsNullOrEmpty(remarks) ? string.Empty : remarks;

                        sb.Clear();

                        query += "(";
                        m_db.InsertAppendN(sb, 1); // 본사 1 고정
                        m_db.InsertAppendN(sb, dataTable.Rows[nRow][keyField].ToString());
                        m_db.InsertAppendN(sb, dataTable.Rows[nRow]["ocode"].ToString());
                        m_db.InsertAppendA(sb, dataTable.Rows[nRow]["code1"].ToString());
                        m_db.InsertAppendA(sb, dataTable.Rows[nRow]["name"].ToString());
                        m_db.InsertAppendA(sb, _table);
                        m_db.InsertAppendA(sb, pName);  // cName
                        m_db.InsertAppendA(sb, sBeforeData); // sBeforeData
                        m_db.InsertAppendA(sb, ""); // sAfterData
                        m_db.InsertAppendA(sb, wName);
                        m_db.InsertAppendA(sb, remarks);
                        m_db.InsertAppendA(sb, dataTable.Rows[nRow]["code2"].ToString());
                        m_db.InsertAppendA(sb, GVar.MyPC.MacAddress);
                        m_db.InsertAppendA(sb, GVar.MyPC.ExternalIPAddress);
                        m_db.InsertAppendA(sb, GVar.MyPC.MyComputerName);
                        m_db.InsertAppendA(sb, GVar.AppVer);
                        m_db.InsertAppendN(sb, 20);
                        m_db.InsertAppendN(sb, "NOW()");
                        m_db.InsertAppendN(sb, GVar.LoginUser.UserCode);
                        sb.Append("),");

                        query += sb.ToString();
                    }
                }

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    query = query.Substring(0, query.Length - 1);

                    if (m_db.ExecuteNonQuery(query) <= 0) return false;

                    sb.Clear();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renders one column's Original and Current values as readable text. Code columns of
        /// product_m are resolved to "[code]name". Other columns use their schema comment when it
        /// ends with a key:label list, otherwise their raw text. Boolean and SByte values then get
        /// checked/unchecked wording. Any exception yields two empty strings.
        /// </summary>
        static void GetProductBeforeAfterData(DataRow _dataRow, string _table, string _columns, string _comment, out string _before_data, out string _after_data)
        {
            try
            {
                string beforeData = string.Empty;
                string afterData = string.Empty;
                string enableTable = string.Empty;
                string query = string.Empty;
                string where = string.Empty;

                #region 로그미설정시 체크
                // When logging is off, both outputs are empty, so WriteUpdatedLog skips the
                // column.
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    _before_data = string.Empty;
                    _after_data = string.Empty;
                    return;
                }
                #endregion

                // Only these four master columns hold codes from a lookup table, and their text
                // comes from that table instead of the comment.
                if (_table == MAST_TABLE_NAME && _columns != null)
                {
                    switch (_columns)
                    {
                        case "prod_cate_code":
                            enableTable = CAT_TABLE_NAME;
                            break;

                        case "prod_cate_code2":
                            enableTable = "product_category2";
                            break;

                        case "prod_cate_code3":
                            enableTable = "product_category3";
                            break;

                        case "maker_code":
                            enableTable = "product_maker";
                            break;
                    }
                }

                // Returning two empty strings here makes WriteUpdatedLog drop these two detail
                // columns.
                if (_table == DET_TABLE_NAME && _columns != null)
                {
                    if (_columns == "cust_buy_code_d" || _columns == "hidden")
                    {
                        _before_data = string.Empty;
                        _after_data = string.Empty;
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(enableTable))
                {
                    // The lookup yields text such as "[3]Brake" for code 3 named Brake. An empty
                    // Original or Current value skips its lookup and leaves that side empty.
                    query = " SELECT CONCAT('[', a.code, ']', a.name)";
                    query += string.Format(" FROM {0} AS a ", enableTable);

                    if (!string.IsNullOrEmpty(_dataRow[_columns, DataRowVersion.Original].ToString()))
                    {
                        where = string.Empty;
                        where = string.Format(" WHERE a.code = {0}", _dataRow[_columns, DataRowVersion.Original].ToString());
                        beforeData = GVar.Db.ExecuteScalar(query + where);
                    }

                    if (!string.IsNullOrEmpty(_dataRow[_columns, DataRowVersion.Current].ToString()))
                    {
                        where = string.Empty;
                        where = string.Format(" WHERE a.code = {0}", _dataRow[_columns, DataRowVersion.Current].ToString());
                        afterData = GVar.Db.ExecuteScalar(query + where);
                    }
                }
                else
                {
                    #region comment 분석
                    int index = -1;
                    if (!string.IsNullOrEmpty(_comment) && _comment.Length > 0)
                    {
                        // index is the later of the last "(" and the last "{", or -1 when neither
                        // appears. For "Use (0:No,1:Yes)", index points at the "(".
                        index = _comment.LastIndexOf("(") > _comment.LastIndexOf("{") ? _comment.LastIndexOf("(") : _comment.LastIndexOf("{");
                    }
                    
                    if (index < 0)
                    {
                        // BitConverter splits the int into bytes in the machine's byte order, and
                        // they are taken as A, R, G, B. On a little-endian machine 0x11223344
                        // gives bytes 44, 33, 22, 11, which prints as #44332211. Both versions
                        // must hold boxed ints.
                        if(_columns == "color_code")
                        {
                            var color = BitConverter.GetBytes((int)_dataRow[_columns, DataRowVersion.Original]);
                            System.Windows.Media.Color wpfcolor = new System.Windows.Media.Color();
                            wpfcolor.A = color[0];
                            wpfcolor.R = color[1];
                            wpfcolor.G = color[2];
                            wpfcolor.B = color[3];
                            beforeData = wpfcolor.ToString();

                            var colorAfter = BitConverter.GetBytes((int)_dataRow[_columns, DataRowVersion.Current]);
                            System.Windows.Media.Color wpfcolorAfter = new System.Windows.Media.Color();
                            wpfcolorAfter.A = colorAfter[0];
                            wpfcolorAfter.R = colorAfter[1];
                            wpfcolorAfter.G = colorAfter[2];
                            wpfcolorAfter.B = colorAfter[3];
                            afterData = wpfcolorAfter.ToString();
                        }
                        else
                        {
                            beforeData = _dataRow[_columns, DataRowVersion.Original].ToString();
                            afterData = _dataRow[_columns, DataRowVersion.Current].ToString();
                        }

                    }
                    else
                    {
                        // For "Use (0:No,1:Yes)", the text after "(" is "0:No,1:Yes)". Trimming
                        // gives "0:No,1:Yes", which splits into the entries "0:No" and "1:Yes".
                        _comment = _comment.Substring(index + 1);
                        _comment = _comment.Trim(new char[] {')', '}', ' '});

                        string[] comment = _comment.Split(new string[] { "," }, StringSplitOptions.None);

                        DataTable dt = new DataTable();
                        DataColumn dtCol = null;

                        dtCol = new DataColumn("key", typeof(string));
                        dt.Columns.Add(dtCol);
                        dtCol = new DataColumn("value", typeof(string));
                        dt.Columns.Add(dtCol);
                        if (comment != null && comment.Length != 0)
                        {
                            for(int i = 0; i < comment.Length; i++)
                            {
                                if(comment[i].Contains(":"))
                                {
                                    // Entries without ":" are ignored. Only the first two parts
                                    // are kept, so "1:a:b" maps key 1 to the label a.
                                    string[] inValue = comment[i].Trim().Split(new string[] { ":" }, StringSplitOptions.None);
                                    dt.Rows.Add(new object[] { inValue[0], inValue[1] });
                                }
                            }

                            DataRow[] drValue;
                            // A Boolean value is looked up as key 0 or 1. The type test uses the
                            // Current value, so a DBNull Current sends even a boolean column down
                            // the text path.
                            if (_dataRow[_columns].GetType().Name == "Boolean")
                            {
                                drValue = dt.Select(string.Format("key = '{0}'", Convert.ToInt32(Convert.ToBoolean(_dataRow[_columns, DataRowVersion.Original].ToString()))));
                            }
                            else
                            {
                                drValue = dt.Select(string.Format("key = '{0}'", _dataRow[_columns, DataRowVersion.Original].ToString()));
                            }

                            
                            // Exactly one matching key gives "[key]label", for example "[1]Yes".
                            // No match, or more than one, falls back to the raw value.
                            if(drValue.Length == 1)
                            {
                                beforeData = "[" + drValue[0].ItemArray[0].ToString() + "]" + drValue[0].ItemArray[1].ToString();
                            }else
                            {
                                beforeData = _dataRow[_columns, DataRowVersion.Original].ToString();
                            }
                            
                            if(_dataRow[_columns].GetType().Name == "Boolean")
                            {
                                drValue = dt.Select(string.Format("key = '{0}'", Convert.ToInt32(Convert.ToBoolean(_dataRow[_columns, DataRowVersion.Current].ToString()))));
                            }
                            else
                            {
                                drValue = dt.Select(string.Format("key = '{0}'", _dataRow[_columns, DataRowVersion.Current].ToString()));
                            }

                            
                            if(drValue.Length == 1)
                            {
                                afterData = "[" + drValue[0].ItemArray[0].ToString() + "]" + drValue[0].ItemArray[1].ToString();
                            }else
                            {
                                afterData = _dataRow[_columns, DataRowVersion.Current].ToString();
                            }
                        }
                    }
                    #endregion

                    #region 주석에 의해 체크해제라고 표시되므로 다시 수정해준다
                    // Only text still equal to the raw value is reworded: True becomes 체크 and
                    // anything else 체크해제. A label from the comment, such as "[1]Yes", is kept. An
                    // empty text is rebuilt from the value itself.
                    if(_dataRow[_columns].GetType().Name == "Boolean" || _dataRow[_columns].GetType().Name == "SByte")
                    {
                        if (beforeData == _dataRow[_columns, DataRowVersion.Original].ToString())
                        {
                            if (beforeData == "True")
                                beforeData = "체크";
                            else
                                beforeData = "체크해제";
                        }else
                        {
                            if(string.IsNullOrEmpty(beforeData))
                            {
                                if (_dataRow[_columns].GetType().Name == "Boolean")
                                {
                                    if (Convert.ToBoolean(_dataRow[_columns, DataRowVersion.Original].ToString()))
                                        beforeData = "체크";
                                    else
                                        beforeData = "체크해제";
                                }else
                                {
                                    // For SByte values, any non-zero number counts as checked.
                                    // int.Parse throws on an empty value, which the outer catch
                                    // turns into empty outputs.
                                    if (Convert.ToBoolean(int.Parse(_dataRow[_columns, DataRowVersion.Original].ToString())) == true)
                                        beforeData = "체크";
                                    else
                                        beforeData = "체크해제";
                                }
                            }
                        }

                        if (afterData == _dataRow[_columns, DataRowVersion.Current].ToString())
                        {
                            if (afterData == "True")
                                afterData = "체크";
                            else
                                afterData = "체크해제";
                        }else
                        {
                            if(string.IsNullOrEmpty(afterData))
                            {
                                if (_dataRow[_columns].GetType().Name == "Boolean")
                                {
                                    if (Convert.ToBoolean(_dataRow[_columns, DataRowVersion.Current].ToString()))
                                        afterData = "체크";
                                    else
                                        afterData = "체크해제";
                                }else
                                {
                                    if (Convert.ToBoolean(int.Parse(_dataRow[_columns, DataRowVersion.Current].ToString())) == true)
                                        afterData = "체크";
                                    else
                                        afterData = "체크해제";
                                }
                            }
                        }
                    }
                    #endregion
                }

                _before_data = beforeData;
                _after_data = afterData;
            }
            catch (Exception )
            {
                _before_data = string.Empty;
                _after_data = string.Empty;
            }
        }

        /// <summary>
        /// Snapshots whole rows. product_m and product_category are read by code, and other tables
        /// by pcode with optional ocode and scode filters, where 0 means no filter. Returns null
        /// when logging is off or the table name is empty, and shows a message box and returns null
        /// on error.
        /// </summary>
        public static DataTable GetUpdateQueryResult(string _table, int _pcode = 0, int _ocode = 0, int _scode = 0)
        {
            try
            {
                #region 로그미설정시 체크
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return null;
                }
                #endregion

                if (string.IsNullOrEmpty(_table)) return null;

                string query = string.Empty;
                string where = string.Empty;

                query += " SELECT a.*";
                where = string.Format(" FROM {0} AS a", _table);

                // The master and category tables are read by their own code, so _ocode and _scode
                // have no effect for them.
                if (_table == MAST_TABLE_NAME || _table == CAT_TABLE_NAME)
                {
                    where += string.Format(" WHERE a.code = {0}", _pcode);
                }
                else
                {
                    // With _pcode 0, no WHERE clause is added, so the whole table is read.
                    if (_pcode != 0)
                    {
                        where += string.Format(" WHERE a.pcode = {0}", _pcode);
                        if (_ocode != 0) { where += string.Format(" AND a.ocode = {0}", _ocode); }
                        if (_scode != 0) { where += string.Format(" AND a.scode = {0}", _scode); }
                    }
                }

                query += where;

                return GVar.Db.GetDataTable(query);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Snapshots selected columns as name/content rows. Each column gets a SELECT returning its
        /// name and its value cast to text, and the SELECTs are joined with UNION. For example,
        /// buyprice and saleprice of part 7 give ("buyprice", "1000") and ("saleprice", "1500").
        /// </summary>
        public static DataTable GetUpdateQueryResult(string _table, List<string> _columns, int _pcode, int _ocode = 0, int _scode = 0)
        {
            try
            {
                #region 로그미설정시 체크
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return null;
                }
                #endregion

                if (string.IsNullOrEmpty(_table)) return null;
                if (_columns.Count == 0) return null;

                string query = string.Empty;
                string where = string.Empty;

                // product_d and product_buy are filtered by pcode and optional ocode. Every other
                // table is filtered by code alone.
                for (int i = 0; i < _columns.Count; i++)
                {
                    query += string.Format(" SELECT '{0}' AS name, CAST({0} AS char) AS content ", _columns[i].ToString());
                    query += string.Format(" FROM {0}", _table);
                    if (_table != null)
                    {
                        if (_table == DET_TABLE_NAME || _table == "product_buy")
                        {
                            query += string.Format(" WHERE pcode = {0}", _pcode);
                            if (_ocode != 0)
                            {
                                query += string.Format(" AND ocode = {0}", _ocode);
                            }
                        }
                        else
                        {
                            query += string.Format(" WHERE code = {0}", _pcode);
                        }
                    }
                    else
                    {
                        query += string.Format(" WHERE code = {0}", _pcode);
                    }

                    // UNION removes duplicate rows, so several offices holding the same value for
                    // one column collapse into a single pair.
                    if (i != _columns.Count - 1)
                    {
                        query += " UNION ";
                    }
                }

                return GVar.Db.GetDataTable(query);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Snapshots rows just before a delete. Returns null when logging is off or the table name
        /// is empty, and shows a message box and returns null on error.
        /// </summary>
        public static DataTable GetDeleteQueryResult(string _table, int _pcode = 0, int _ocode = 0, int _scode = 0)
        {
            try
            {
                #region 로그미설정시 체크
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return null;
                }
                #endregion

                if (string.IsNullOrEmpty(_table)) return null;

                string query = string.Empty;
                string where = string.Empty;

                query += " SELECT a.*";
                where = string.Format(" FROM {0} AS a", _table);

                if (_table != null)
                {
                    switch(_table)
                    {
                        case MAST_TABLE_NAME:
                            // The login office code is added as an ocode column so that
                            // WriteDeletedLog can fill its ocode field for master rows.
                            query += ",'" + GVar.LoginUser.OfficeCode.ToString() + "' AS ocode ";
                            where += string.Format(" WHERE a.code = {0}", _pcode);
                            break;

                        case "product_buy":
                            // For product_buy, the part's code1 and name are joined in from
                            // product_m, giving WriteDeletedLog the columns it reads.
                            query += ",b.code1, b.name ";
                            where += " INNER JOIN product_m AS b ON a.pcode = b.code";
                            where += string.Format(" WHERE a.pcode = {0}", _pcode);
                            break;
                    }
                }

                if (_ocode != 0) { where += string.Format(" AND a.ocode = {0}", _ocode); }
                if (_scode != 0) { where += string.Format(" AND a.scode = {0}", _scode); }

                query += where;

                return GVar.Db.GetDataTable(query);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Turns before and after snapshots into a table of pcode, ocode, ccode, scode, name,
        /// before_data and after_data, one row per change. Update type pairs name/content
        /// snapshots. Row type compares whole rows column by column, with special handling when
        /// _tableName is product_buy or product_category. Any exception returns null.
        /// </summary>
        public static DataTable CompareBeforeAfter(DataTable _beforeTable, DataTable _afterTable, int _pcode, int _ocode = 0, bool _isUpdateType = true, string _tableName = "", int _subcode = 0)
        {
            try
            {
                if (_beforeTable == null && _afterTable == null) return null;

                // The copies let the audit columns be removed below without changing the caller's
                // tables.
                DataTable beforeTable = _beforeTable.Copy();
                DataTable afterTable = _afterTable.Copy();

                DataTable dt = new DataTable();
                dt.Columns.Add(DET_TABLE_PK);
                dt.Columns.Add("ocode");
                dt.Columns.Add("ccode");
                dt.Columns.Add("scode");

                dt.Columns.Add("name");
                dt.Columns.Add("before_data");
                dt.Columns.Add("after_data");

                int ccode = 0;
                int scode = 0;

                if (_isUpdateType)
                {
                    if (beforeTable == null || afterTable == null) return null;

                    // Left join on the column name pairs each before value with its after value.
                    // The grouping that follows removes duplicate name/before/after triples.
                    var query2 = from table_b in beforeTable.AsEnumerable()
                                 join table_a in afterTable.AsEnumerable() on table_b.Field<string>("name") equals table_a.Field<string>("name") into dAB
                                 from table_c in dAB.DefaultIfEmpty()
                                 select new { name = table_b.Field<string>("name"), before_data = table_b.Field<string>("content"), after_data = table_c.Field<string>("content") };

                    var query3 =
                                from data in query2
                                group data by new { data.name, data.before_data, data.after_data } into g
                                select new { g.Key.name, g.Key.before_data, g.Key.after_data, datas = g.ToList() };

                    if (query3 == null) return null;

                    //전체사업장처리
                    string dbQuery = "SELECT code FROM offices ";
                    // With _ocode 0, every office code is read, and each changed pair is repeated
                    // once per office. For example, one price change with three offices gives
                    // three rows.
                    if (_ocode != 0)
                    {
                        dbQuery += string.Format(" WHERE code = {0}", _ocode);
                    }
                    dbQuery += " GROUP BY code ";

                    DataTable dtOffices = GVar.Db.GetDataTable(dbQuery);

                    if (dtOffices == null || dtOffices.Rows.Count == 0) return null;

                    for (int nCol = 0; nCol < dtOffices.Rows.Count; nCol++)
                    {
                        foreach (var rs in query3)
                        {
                            string sBeforeData = string.Empty;
                            string sAfterData = string.Empty;

                            if (rs.before_data != rs.after_data)
                            {
                                // Category codes are shown as "[code]name". A code with no
                                // category row leaves drPw null, and the catch then makes the
                                // whole compare return null.
                                if (_tableName == MAST_TABLE_NAME && rs.name == "prod_cate_code")
                                {
                                    DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT name FROM product_category WHERE CODE = {0}", rs.before_data));
                                    sBeforeData = "[" + rs.before_data + "]" + drPw["name"].ToString();

                                    drPw = GVar.Db.GetDataRow(string.Format("SELECT name FROM product_category WHERE CODE = {0}", rs.after_data));
                                    sAfterData = "[" + rs.after_data + "]" + drPw["name"].ToString();
                                }
                                else
                                {
                                    sBeforeData = rs.before_data;
                                    sAfterData = rs.after_data;
                                }

                                DataRow drNew = dt.NewRow();

                                drNew[DET_TABLE_PK] = _pcode;
                                drNew["ocode"] = dtOffices.Rows[nCol]["code"].ToString();
                                drNew["ccode"] = ccode;
                                drNew["scode"] = scode;
                                drNew["name"] = rs.name;
                                drNew["before_data"] = sBeforeData;
                                drNew["after_data"] = sAfterData;

                                dt.Rows.Add(drNew);
                            }
                        }
                    }
                }
                else
                {
                    if (beforeTable == null && afterTable == null) return null;

                    // The audit columns are removed from both copies so that a changed timestamp
                    // or updater alone never counts as a change.
                    foreach (string exceptColumn in exceptColumnList)
                    {
                        if (beforeTable.Columns.Contains(exceptColumn))
                        {
                            beforeTable.Columns.Remove(exceptColumn);
                        }
                        
                        if (afterTable.Columns.Contains(exceptColumn))
                        {
                            afterTable.Columns.Remove(exceptColumn);
                        }
                    }

                    #region 다중테이블
                    DataTable dtcheckeRsult = beforeTable.Clone();
                    DataTable dtcheckB = beforeTable.Clone();

                    // Except keeps after rows that have no identical before row, which means
                    // changed or new rows.
                    var rsCheck = afterTable.AsEnumerable().Except(beforeTable.AsEnumerable(), DataRowComparer.Default);

                    if (rsCheck != null && rsCheck.Count() > 0)
                    {
                        dtcheckeRsult = rsCheck.CopyToDataTable();
                    }

                    if (!string.IsNullOrEmpty(_tableName))
                    {
                        // The distinct union of both snapshots is the working set that the
                        // multi-table branch consumes, removing rows once they are handled.
                        dtcheckB = beforeTable.AsEnumerable().Union(afterTable.AsEnumerable(), DataRowComparer.Default).Distinct().CopyToDataTable();
                    }
                    #endregion

                    // pcode is preferred over code as the key used to match before and after rows.
                    string colKeyName = string.Empty;

                    if(beforeTable.Columns.Contains(DET_TABLE_PK))
                    {
                        colKeyName = DET_TABLE_PK;
                    }
                    else if(beforeTable.Columns.Contains("code"))
                    {
                        colKeyName = "code";
                    }

                    bool isContinue = false;
                    string getBefore = string.Empty;
                    string getAfter = string.Empty;
                    string enableTable = string.Empty;

                    // Loops over each column and, inside it, over each before row. Columns not
                    // present in dtcheckB are skipped.
                    foreach (DataColumn dtCol in beforeTable.Columns) // 각 열 만큼
                    {
                        foreach (DataRow dtRow in beforeTable.Rows)
                        {
                            if (!dtcheckB.Columns.Contains(dtCol.ColumnName.ToString()))
                                continue;

                            #region 다중테이블인 경우
                            if (!string.IsNullOrEmpty(_tableName))
                            {
                                switch (_tableName)
                                {
                                    // For product_buy, a main_yn change on a supplier row adds
                                    // that supplier's before and after entries to the running text
                                    // and records the new main supplier in remarks. Rows handled
                                    // here are then deleted from dtcheckB.
                                    case "product_buy":
                                        isContinue = true;
                                        if (dtCol.ColumnName.ToString() == "main_yn")
                                        {
                                            if (dtcheckeRsult == null || dtcheckeRsult.Rows.Count == 0) continue;
                                            DataRow[] drLocal = dtcheckeRsult.Select("ccode = " + dtRow["ccode"].ToString());

                                            if (drLocal == null || drLocal.Length == 0) continue;

                                            for (int nLocal = 0; nLocal < drLocal.Length; nLocal++)
                                            {
                                                if (dtRow["main_yn"].ToString() != drLocal[nLocal]["main_yn"].ToString())
                                                {
                                                    remarks = string.Empty;

                                                    if (dtRow["main_yn"].ToString() == "True")
                                                    {
                                                        getBefore += "(주)";
                                                    }

                                                    DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, comp_alias FROM customers WHERE CODE = {0}", dtRow["ccode"].ToString()));

                                                    getBefore = getBefore + "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString() + ",";

                                                    if (drLocal[nLocal]["main_yn"].ToString() == "True")
                                                    {
                                                        getAfter += "(주)";
                                                    }

                                                    drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, comp_alias FROM customers WHERE CODE = {0}", drLocal[nLocal]["ccode"].ToString()));

                                                    getAfter = getAfter + "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString() + ",";

                                                    if (drLocal[nLocal]["main_yn"].ToString() == "True")
                                                    {
                                                        remarks = "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString();
                                                    }

                                                    enableTable = dtCol.ColumnName.ToString();
                                                }
                                            }

                                            if (dtcheckB.Rows.Count > 0)
                                            {
                                                foreach (DataRow dtRow2 in dtcheckB.Rows)
                                                {
                                                    if (dtRow2["ccode"].ToString() == dtRow["ccode"].ToString())
                                                    {
                                                        dtRow2.Delete();
                                                    }
                                                }
                                                dtcheckB.AcceptChanges();
                                            }
                                        }

                                        ccode = int.Parse(dtRow["ccode"].ToString()); // 추가될 데이터 : 고객테이블.
                                        break;

                                    // A category move is described as "[대]…[중]…[소]…" from the
                                    // cate1_name, cate2_name and name columns, which both
                                    // snapshots must contain.
                                    case CAT_TABLE_NAME: // 디자인 분류일 경우 디자인/도료 비교
                                        isContinue = true;
                                        if(dtcheckeRsult == null || dtcheckeRsult.Rows.Count == 0) continue;
                                        foreach (DataRow dtRow2 in dtcheckeRsult.Rows)
                                        {
                                            if (dtRow[dtCol.ColumnName].ToString() != dtRow2[dtCol.ColumnName].ToString())
                                            {
                                                getBefore = "[대]" + dtRow["cate1_name"].ToString() + "[중]" + dtRow["cate2_name"].ToString() + "[소]" + dtRow["name"].ToString();
                                                getAfter = "[대]" + dtRow2["cate1_name"].ToString() + "[중]" + dtRow2["cate2_name"].ToString() + "[소]" + dtRow2["name"].ToString();
                                                enableTable = "부품 분류 이동";
                                            }
                                        }
                                        break;
                                }
                            }
                            #endregion
                            #region 일반테이블인 경우
                            else
                            {
                                // Before and after rows are paired on the key column. Pairs whose
                                // ocode differs are skipped, and each remaining differing column
                                // adds one row unless both texts are empty.
                                foreach (DataRow dtRow2 in dtcheckeRsult.Rows)
                                {
                                    if (string.IsNullOrEmpty(colKeyName) || dtRow[colKeyName].ToString() == dtRow2[colKeyName].ToString())
                                    {
                                        bool eq = false;
                                        if (beforeTable.Columns.Contains("ocode"))
                                        {
                                            if (dtRow["ocode"].ToString() != dtRow2["ocode"].ToString())
                                            {
                                                eq = true;
                                            }
                                        }

                                        if (!eq)
                                        {
                                            if (dtRow[dtCol.ColumnName].ToString() != dtRow2[dtCol.ColumnName].ToString())
                                            {
                                                _pcode = int.Parse(dtRow[colKeyName].ToString());
                                                getBefore = dtRow[dtCol.ColumnName].ToString();
                                                getAfter = dtRow2[dtCol.ColumnName].ToString();

                                                if (beforeTable.Columns.Contains("ocode"))
                                                {
                                                    _ocode = int.Parse(dtRow["ocode"].ToString());
                                                }

                                                if (!isContinue)
                                                {
                                                    DataRow drNew = dt.NewRow();

                                                    drNew[DET_TABLE_PK] = _pcode;
                                                    drNew["ocode"] = _ocode;
                                                    drNew["ccode"] = ccode;
                                                    drNew["scode"] = scode;
                                                    drNew["name"] = dtCol.ColumnName.ToString();
                                                    drNew["before_data"] = getBefore;
                                                    drNew["after_data"] = getAfter;

                                                    //before_data와 after_data값 둘다 공백이면 추가하지 않음
                                                    if (!string.IsNullOrEmpty(getBefore) || !string.IsNullOrEmpty(getAfter))
                                                    {
                                                        dt.Rows.Add(drNew);

                                                        getBefore = string.Empty;
                                                        getAfter = string.Empty;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }

                    #region 다중테이블 로그작성 부분.
                    // Rows left in dtcheckB, such as suppliers added or removed, are turned into
                    // before or after entries. Each schema column other than the primary key and
                    // the audit columns drives one pass.
                    if (!string.IsNullOrEmpty(_tableName) && dtcheckB.Rows.Count > 0)
                    {
                        DataTable dtTemp = GVar.Db.GetDbSchema("COLUMNS", _tableName);
                        if (dtTemp == null) return null;

                        string excepts = string.Empty;
                        foreach (string exceptColumn in ProductTable.exceptColumnList)
                        {
                            excepts += ", '" + exceptColumn + "'";
                        }
                        // Builds the exclusion list. ", 'a', 'b'" becomes " 'a', 'b'" after the
                        // leading comma is cut off.
                        excepts = excepts.Substring(1, excepts.Length - 1);

                        // Only non-key, non-audit schema columns of the table take part in the
                        // passes below.
                        DataRow[] drColumns = dtTemp.Select(string.Format("COLUMN_KEY <> 'PRI' AND COLUMN_NAME NOT IN ({0})", excepts));

                        if (drColumns == null || drColumns.Length == 0)
                            return null;

                        foreach (DataRow dtRow in dtcheckB.Rows)
                        {
                            for (int i = 0; i < drColumns.Length; i++)
                            {
                                switch (_tableName)
                                {
                                    case "product_buy":
                                        isContinue = true;
                                        // A supplier found only in the after snapshot goes into
                                        // the after text, and one found only in the before
                                        // snapshot goes into the before text.
                                        DataRow[] drBefore = beforeTable.Select("ccode = " + dtRow["ccode"].ToString() + " and main_yn = " + dtRow["main_yn"].ToString());
                                        DataRow[] drAfter = afterTable.Select("ccode = " + dtRow["ccode"].ToString() + "and main_yn = " + dtRow["main_yn"].ToString());

                                        if (drBefore == null || drBefore.Length == 0)
                                        {
                                            if (drAfter != null && drAfter.Length != 0)
                                            {
                                                getBefore = getBefore == null ? "" : getBefore;

                                                if (dtRow["main_yn"].ToString() == "True")
                                                {
                                                    getAfter += "(주)";
                                                }

                                                DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, comp_alias FROM customers WHERE CODE = {0}", dtRow["ccode"].ToString()));
                                                getAfter = getAfter + "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString() + ",";

                                                if (drAfter[0]["main_yn"].ToString() == "True")
                                                {
                                                    remarks = "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (drAfter == null || drAfter.Length == 0)
                                            {
                                                if (dtRow["main_yn"].ToString() == "True")
                                                {
                                                    getBefore += "(주)";
                                                }
                                                
                                                DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, comp_alias FROM customers WHERE CODE = {0}", dtRow["ccode"].ToString()));
                                                getBefore = getBefore + "[" + drPw["code1"].ToString() + "]" + drPw["comp_alias"].ToString() + ",";
                                                getAfter = getAfter == null ? "" : getAfter;
                                            }
                                        }
                                        enableTable = drColumns[i]["column_name"].ToString();
                                        ccode = int.Parse(dtRow["ccode"].ToString());
                                        break;
                                }
                            }
                        }
                    }

                    // isContinue is set only by the multi-table branches. It adds one final row
                    // that holds the accumulated before and after texts, with their trailing
                    // commas removed.
                    if (isContinue)
                    {
                        if (getBefore.Length > 0 && getBefore.Substring(getBefore.Length - 1) == ",")
                        {
                            getBefore = getBefore.Length > 2 ? getBefore.Substring(0, getBefore.Length - 1) : getBefore;
                        }

                        if (getAfter.Length > 0 && getAfter.Substring(getAfter.Length - 1) == ",")
                        {
                            getAfter = getAfter.Length > 2 ? getAfter.Substring(0, getAfter.Length - 1) : getAfter;
                        }

                        DataRow drNew = dt.NewRow();

                        drNew[DET_TABLE_PK] = _pcode;
                        drNew["ocode"] = _ocode;
                        drNew["ccode"] = ccode;
                        drNew["scode"] = scode;
                        drNew["name"] = enableTable;
                        drNew["before_data"] = getBefore;
                        drNew["after_data"] = getAfter;

                        //before_data와 after_data값 둘다 공백이면 추가하지 않음
                        if (!string.IsNullOrEmpty(getBefore) || !string.IsNullOrEmpty(getAfter))
                        {
                            dt.Rows.Add(drNew);
                        }
                    }
                    #endregion
                }

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds thousands separators to the listed numeric columns of product_m and to the three
        /// price columns of product_d. Empty input and every other column are returned unchanged.
        /// </summary>
        static string ConverNumValue(string _table, string _columns, string _data)
        {
            string result = string.Empty;
            result = _data;

            if (string.IsNullOrEmpty(_table) || string.IsNullOrEmpty(_columns) || string.IsNullOrEmpty(_data)) return result;

            bool isEnbale = false;

            if (_table != null)
            {
                switch(_table)
                {
                    case MAST_TABLE_NAME:
                        if (_columns == null) break;
                        switch(_columns)
                        {
                            case "boru_qty":
                            case "box_qty":
                            case "prod_wt":
                            case "bowlpackqty":
                            case "hmh_pack_price":
                                isEnbale = true;
                                break;

                            case "hmh_freeze_price":
                                isEnbale = true;
                                break;

                            case "hmh_prod_volume":
                                isEnbale = true;
                                break;

                        }
                        break;

                    case DET_TABLE_NAME:
                        if (_columns != null)
                        {
                            switch (_columns)
                            {
                                case "buyprice":
                                case "saleprice":
                                case "baseprice":
                                    isEnbale = true;
                                    break;
                            }
                        }
                        break;
                }
            }

            if (isEnbale)
            {
                result = SetComma(_data);
            }

            return result;
        }

        /// <summary>
        /// Formats the integer part with group separators and keeps the decimal part as written.
        /// "1234567.50" becomes "1,234,567.50" under a culture that groups with commas.
        /// Double.Parse and the format use the current culture.
        /// </summary>
        static string SetComma(string argNum)
        {
            string result = string.Empty;

            // Only the text between the first and second dot is kept as the decimal part.
            if (argNum.Contains("."))
            {
                int decimalLength = argNum.Substring(argNum.IndexOf('.')).Length;
                char[] cha = new char[] { '.' };

                string[] number = argNum.Split(cha);
                string my_format = string.Format("{0:#,0}", Double.Parse(number[0]));

                result = string.Format("{0}.{1}", my_format, number[1]);
            }
            else
            {
                string my_format = string.Format("{0:#,0}", Double.Parse(argNum));
                result = string.Format("{0}", my_format);
            }

            return result;
        }

        /// <summary>
        /// Logs checkbox-style setting changes for one part and the login office. The text True
        /// becomes 체크 and anything else 체크해제. table_name is left empty, and the static remarks is
        /// cleared after writing.
        /// </summary>
        public static bool WriteUpdatedConfigLog(DataTable _dtTable, int _pcode)
        {
            try
            {
                #region 로그미설정시 체크
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return false;
                }
                #endregion

                if (_dtTable == null || _dtTable.Rows.Count == 0) return false;
                string query = string.Empty;
                StringBuilder sb = new StringBuilder();

                Database _db = GVar.Db;

                query = "INSERT INTO product_log (";
                query += "part, pcode, ocode, pcode1, pname, table_name, columns, before_data, after_data, windowname, remarks,";
                query += "pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";

                string cName = string.Empty;
                string sBeforeData = string.Empty;
                string sAfterData = string.Empty;
                string pCode1 = string.Empty;
                string pName = string.Empty;
                string sRemarks = string.Empty;

                //출력창 이름
                string wName = string.Empty;

                StackTrace stackTrace = new StackTrace();
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    wName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name; // 클래스명
                    if (!wName.Contains("Table") && !wName.Contains("GVar"))
                        break;
                }

                // Only rows whose before_data and after_data texts differ produce an entry, and
                // all entries go into one INSERT.
                for (int nCol = 0; nCol < _dtTable.Rows.Count; nCol++)
                {
                    if (!_dtTable.Rows[nCol]["before_data"].ToString().Equals(_dtTable.Rows[nCol]["after_data"].ToString()))
                    {
                        cName = _dtTable.Rows[nCol]["name"].ToString();
                        // The wording is applied to every logged row, so this method suits
                        // true/false values only.
                        if (_dtTable.Rows[nCol]["before_data"].ToString() == "True")
                            sBeforeData = "체크";
                        else
                            sBeforeData = "체크해제";

                        if (_dtTable.Rows[nCol]["after_data"].ToString() == "True")
                            sAfterData = "체크";
                        else
                            sAfterData = "체크해제";

                        DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, name FROM product_m WHERE CODE = {0}", _pcode));
                        if (drPw != null)
                        {
                            pCode1 = drPw["code1"].ToString();
                            pName = drPw["name"].ToString();
                        }

                        sRemarks = string.IsNullOrEmpty(sRemarks) ? string.Empty : sRemarks;

                        sb.Clear();

                        query += "(";
                        _db.InsertAppendN(sb, 0); // 본사 0 고정
                        _db.InsertAppendN(sb, _pcode);
                        _db.InsertAppendN(sb, GVar.LoginUser.OfficeCode);
                        _db.InsertAppendA(sb, pCode1);
                        _db.InsertAppendA(sb, pName);
                        _db.InsertAppendA(sb, string.Empty);
                        _db.InsertAppendA(sb, cName);
                        _db.InsertAppendA(sb, sBeforeData);
                        _db.InsertAppendA(sb, sAfterData);
                        _db.InsertAppendA(sb, wName);
                        _db.InsertAppendA(sb, sRemarks);
                        _db.InsertAppendA(sb, GVar.MyPC.MacAddress);
                        _db.InsertAppendA(sb, GVar.MyPC.ExternalIPAddress);
                        _db.InsertAppendA(sb, GVar.MyPC.MyComputerName);
                        _db.InsertAppendA(sb, GVar.AppVer);
                        _db.InsertAppendN(sb, 20);
                        _db.InsertAppendN(sb, "NOW()");
                        _db.InsertAppendN(sb, GVar.LoginUser.UserCode);
                        sb.Append("),");

                        query += sb.ToString();
                    }
                }

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    query = query.Substring(0, query.Length - 1);

                    if (_db.ExecuteNonQuery(query) <= 0) return false;

                    sb.Clear();
                }

                // remarks is cleared here so that a later log does not reuse this change's
                // remarks.
                remarks = string.Empty;

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        #endregion

        #region 로그관련 그룹
        /// <summary>
        /// Returns a fixed table that maps three column names to display labels for the log
        /// screens.
        /// </summary>
        static public DataTable ReturnRenameComment()
        {
            DataTable dt = new DataTable();
            DataColumn dtCol = null;

            dtCol = new DataColumn("name", typeof(string));
            dt.Columns.Add(dtCol);
            dtCol = new DataColumn("comment", typeof(string));
            dt.Columns.Add(dtCol);

            dt.Rows.Add(new object[] { "hidden", "관리안함(숨김)" });
            dt.Rows.Add(new object[] { "pos_main_yn", "POS 메인부품 적용" });
            dt.Rows.Add(new object[] { "eord_hidden", "자료숨김" });

            return dt;
        }
		#endregion

		#region 재고
        #region 재고 업데이트
        /// <summary>
        /// Inserts stock_current rows with quantity 0 for storehouse and part combinations that
        /// have none yet. The combinations come from office_x_storehouse crossed with product_m.
        /// Rows that already exist are not touched, so repeated runs add nothing new.
        /// </summary>
        public static void InsertStockBase(Database _db, string _sKey, int _iType)
        {
            string query = string.Empty;

            query = "INSERT INTO stock_current(pcode, ocode, scode, qty)";
            query += " SELECT";

            query += " a.pcode, a.ocode, a.scode, IFNULL(b.qty, 0) AS qty";
            query += " FROM";

            query += " (SELECT b.code AS pcode, a.ocode, a.scode";
            query += " FROM office_x_storehouse AS a, product_m AS b";
            query += " WHERE";

            query += " 1 = 1";

            // _iType 0 filters by part code, 1 by office and 2 by storehouse. Any other value
            // covers every combination. _sKey is placed in the SQL as-is and must be numeric.
            if (_iType == 0)
            {
                query += " AND b.code = " + _sKey;
            }
            else if (_iType == 1)
            {
                query += " AND a.ocode = " + _sKey;
            }
            else if (_iType == 2)
            {
                query += " AND a.scode = " + _sKey;
            }

            query += " ORDER BY b.code, a.ocode, a.scode) AS a";

            // The left join with b.qty IS NULL keeps only combinations that have no existing
            // stock_current row, so IFNULL always yields 0 for the rows inserted.
            query += " LEFT JOIN stock_current AS b ON a.pcode = b.pcode AND a.ocode = b.ocode AND a.scode = b.scode";
            query += " WHERE";
            query += " b.qty IS NULL";

            _db.ExecuteNonQuerySilent(query);
        }
        #endregion
        #endregion

        #region 본사사용
        /// <summary>
        /// 숨김(관리안함)부분 및 일괄변경 체크해제.
        /// </summary>
        /// <param name="_dtRow"></param>
        /// <returns></returns>
        public bool UpdateProductDetTable_Muti_TotalOffice(DataRow _dtRow)
        {
            // Writes the row's three prices to each office's detail row, one office at a time,
            // snapshotting and logging each office separately. The first failed update stops the
            // loop and returns false. Offices processed before it keep the new prices and their
            // log entries.
            DataTable dt;
            string query = string.Empty;
            bool result = false;

            string keyField = "code";

            result = false;

            query = "select code from offices group by code";

            dt = m_db.GetDataTable(query);
            if (dt.Rows.Count == 0)
                return false;

            columnList.Clear();

            columnList.Add("buyprice");
            columnList.Add("saleprice");
            columnList.Add("baseprice");
            columnList.Add("sale_charge_code");

            // When the row has no code column but has pcode, pcode becomes the key column for the
            // snapshots and the WHERE clause.
            if (!_dtRow.Table.Columns.Contains("code") && _dtRow.Table.Columns.Contains(DET_TABLE_PK))
            {
                keyField = DET_TABLE_PK;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dtr = dt.Rows[i];
                query = string.Empty;

                StringBuilder sb = new StringBuilder();

                // The snapshot is filtered to this part and this office, so each office's log rows
                // reflect only its own change.
                if (columnList.Count > 0)
                {
                    GetBeforeTable = GetUpdateQueryResult(DET_TABLE_NAME, columnList, int.Parse(_dtRow[keyField].ToString()), int.Parse(dtr["code"].ToString()), 0);
                }

                query = "UPDATE product_d SET ";                
                m_db.UpdateAppendN(sb, _dtRow, "buyprice");
                m_db.UpdateAppendN(sb, _dtRow, "saleprice");
                m_db.UpdateAppendN(sb, _dtRow, "baseprice");
                m_db.UpdateAppendN(sb, _dtRow, "data_updater");

                // pcode and ocode together limit the update to one office per pass.
                sb.AppendFormat(" WHERE {0} = {1} and {2} = {3}", DET_TABLE_PK, _dtRow[keyField], "ocode", dtr["code"]);

                query += sb.ToString();
                

                if (m_db.ExecuteNonQuery(query) <= 0)
                {
                    result = false;
                    break;
                }else
                {
                    result = true;
                    
                }

                if (columnList.Count > 0 && GetBeforeTable != null)
                {
                    GetAfterTable = GetUpdateQueryResult(DET_TABLE_NAME, columnList, int.Parse(_dtRow[keyField].ToString()), int.Parse(dtr["code"].ToString()), 0);
                }

                if (GetBeforeTable != null && GetBeforeTable.Rows.Count > 0 && GetAfterTable != null && GetAfterTable.Rows.Count > 0)
                {
                    GetProductLogTable = CompareBeforeAfter(GetBeforeTable, GetAfterTable, int.Parse(_dtRow[keyField].ToString()), int.Parse(dtr["code"].ToString()), true);
                }

                if (GetProductLogTable != null && GetProductLogTable.Rows.Count > 0)
                {
                    foreach (DataRow dtRow in GetProductLogTable.Rows)
                    {
                        WriteUpdatedLog(dtRow, DET_TABLE_NAME, window_name, remarks, true);
                    }
                }

                GetBeforeTable = null;
                GetAfterTable = null;
                GetProductLogTable = null;

                // result is true for every pass that reaches this point. A failed update leaves
                // through the break above with result false.
                result = true;
            }

            if (result) return true;
            else return false;
        }

        /// <summary>
        /// 본사사용체크(기본값,주매입처) 로그
        /// </summary>
        /// <param name="_dtTable"></param>
        /// <param name="_table"></param>
        /// <returns></returns>
        public static bool WriteUpdatedLog_TotalOffice(DataTable _dtTable, string _table, string _windowname, string _remarks)
        {
            // Writes every row of a diff table into product_log in one INSERT. Missing ccode and
            // scode columns are added. The column order here puts pcode2 right after pcode1, and
            // the value groups follow that order.
            try
            {
                #region 로그미설정시 체크
                if (GVar.ConfigDB.GetValue("부품정보수정/삭제시로그미기록", "0") == "1")
                {
                    return false;
                }
                #endregion

                if (_dtTable == null) return false;
                string query = string.Empty;
                StringBuilder sb = new StringBuilder();

                Database _db = GVar.Db;
                DataTable dt = _db.GetDbSchema("COLUMNS", _table);

                if (dt == null) return false;

                query = "INSERT INTO product_log (";
                query += "part, pcode, ocode, pcode1, pcode2, pname, table_name, columns, before_data, after_data, windowname, remarks,";
                query += "pc_mac, pc_ip, pc_name, app_ver, app_code, data_created, data_creator) VALUES ";

                string cName = string.Empty;
                string sBeforeData = string.Empty;
                string sAfterData = string.Empty;
                string pCode1 = string.Empty;
                string pName = string.Empty;
                string pCode2 = string.Empty;

                foreach (DataRow dtRow in _dtTable.Rows)
                {
                    // The added column is set to 0 only on the row being processed. Later rows
                    // read DBNull, which the empty checks below treat as 0.
                    if (!_dtTable.Columns.Contains("ccode"))
                    {
                        _dtTable.Columns.Add("ccode");
                        dtRow["ccode"] = 0;
                    }

                    if (!_dtTable.Columns.Contains("scode"))
                    {
                        _dtTable.Columns.Add("scode");
                        dtRow["scode"] = 0;
                    }

                    int iCcode = 0;
                    int iScode = 0;

                    if (!string.IsNullOrEmpty(dtRow["ccode"].ToString()))
                        iCcode = int.Parse(dtRow["ccode"].ToString());

                    if (!string.IsNullOrEmpty(dtRow["scode"].ToString()))
                        iScode = int.Parse(dtRow["scode"].ToString());

                    string wName = string.Empty;

                    // The screen name is found again for each row by walking the call stack,
                    // skipping classes whose names contain Table or GVar.
                    StackTrace stackTrace = new StackTrace();
                    for (int i = 0; i < stackTrace.FrameCount; i++)
                    {
                        wName = stackTrace.GetFrame(i).GetMethod().DeclaringType.Name; // 클래스명
                        if (!wName.Contains("Table") && !wName.Contains("GVar"))
                            break;
                    }

                    if (dtRow["before_data"] != dtRow["after_data"])
                    {
                        cName = dtRow["name"].ToString();
                        sBeforeData = dtRow["before_data"].ToString();
                        sAfterData = dtRow["after_data"].ToString();

                        if(!string.IsNullOrEmpty(dtRow["ccode"].ToString()))
                            iCcode = int.Parse(dtRow["ccode"].ToString());

                        if (!string.IsNullOrEmpty(dtRow["scode"].ToString()))
                            iScode = int.Parse(dtRow["scode"].ToString());

                        sBeforeData = ConverNumValue(_table, cName, sBeforeData);
                        sAfterData = ConverNumValue(_table, cName, sAfterData);

                        // Each row's pcode is used to read code1, name and code2. When no master
                        // row is found, the values from the previous row are kept.
                        DataRow drPw = GVar.Db.GetDataRow(string.Format("SELECT code1, name, code2 FROM product_m WHERE CODE = {0}", dtRow[DET_TABLE_PK].ToString()));
                        if (drPw != null)
                        {
                            pCode1 = drPw["code1"].ToString();
                            pName = drPw["name"].ToString();
                            pCode2 = drPw["code2"].ToString();
                        }

                        _remarks = string.IsNullOrEmpty(_remarks) ? string.Empty : _remarks;

                        sb.Clear();

                        query += "(";
                        _db.InsertAppendN(sb, 0); // 본사 0 고정
                        _db.InsertAppendN(sb, dtRow[DET_TABLE_PK]);
                        _db.InsertAppendN(sb, dtRow["ocode"]);
                        _db.InsertAppendA(sb, pCode1);
                        _db.InsertAppendA(sb, pCode2);
                        _db.InsertAppendA(sb, pName);
                        _db.InsertAppendA(sb, _table);
                        _db.InsertAppendA(sb, cName);
                        _db.InsertAppendA(sb, sBeforeData);
                        _db.InsertAppendA(sb, sAfterData);
                        _db.InsertAppendA(sb, wName);
                        _db.InsertAppendA(sb, _remarks);
                        _db.InsertAppendA(sb, GVar.MyPC.MacAddress);
                        _db.InsertAppendA(sb, GVar.MyPC.ExternalIPAddress);
                        _db.InsertAppendA(sb, GVar.MyPC.MyComputerName);
                        _db.InsertAppendA(sb, GVar.AppVer);
                        _db.InsertAppendN(sb, 20);
                        _db.InsertAppendN(sb, "NOW()");
                        _db.InsertAppendN(sb, GVar.LoginUser.UserCode);
                        sb.Append("),");

                        query += sb.ToString();
                    }
                }


                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    query = query.Substring(0, query.Length - 1);

                    if (_db.ExecuteNonQuery(query) <= 0) return false;

                    sb.Clear();
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }   
        }
        #endregion

        /// <summary>
        /// 기본정보부분 일괄적용부분에 추가
        /// </summary>
        /// <param name="_expression"></param>
        /// <returns></returns>
        private static bool IsNumeric(object _expression)
        {
            // Empty text is not numeric. Otherwise any invariant-culture number style passes, so
            // "1,000" and " 12.5 " return true. ToString on a null argument throws.
            if (_expression.ToString() == "") return false;

            double test;
            return double.TryParse(Convert.ToString(_expression), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out test);
        }

        /// <summary>
        /// 기본정보부분(일괄부분)
        /// 콤보박스부분 변경 4지선다.
        /// </summary>
        /// <returns></returns>
        public static FillComboBoxUtil.FillComboBoxData GetFillComboBoxDataMolitWorkId()
        {
            // Combo source that shows "[work_id] name", stores code as the value and keeps the
            // bare name as real_name.
            FillComboBoxUtil.FillComboBoxData data = new FillComboBoxUtil.FillComboBoxData();

            string query = "SELECT a.code, a.name AS real_name, CONCAT('[', a.work_id, '] ', a.name) AS name";
            query += " FROM molit_work_id AS a ";
            query += " ORDER BY a.code ";

            data.FullSql = query;
            data.ValueField = "code";
            data.DisplayField = "name";
            return data;
        }
    }//end of class
}
