/*
 * Runs the product search without showing a window. It queries product_m joined to its per-office
 * detail, categories, maker, tax name, work id and main supplier, and returns the matches as a
 * DataTable with quantity columns added. GetProdFindTable clears the outcome flags, SetEnvironment
 * loads configuration and searchable fields, and RefreshSheet wraps GetSqlSelect with filters and
 * sorting, can add per-storehouse stock columns, and stores the rows. A search text with no match
 * can trigger a Yes/No/Cancel prompt. All state is static and shared, so each search overwrites
 * the previous one, and callers read m_ReturnYn, m_SelectEmptyYn and m_SelectEmptyReturnTable
 * afterwards.
 */
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

using Fenvonix.UserControls;

namespace Fenvonix.BaseClasses
{
    public static class ModProdFind
    {
        /// <summary>
        /// Current search parameters, replaced by SetEnvironment on each call and by GetSqlSelect
        /// when it is given a non-null argument.
        /// </summary>
        private static ProductFindWindow.Params m_parms;
        private static FindSetupWindow m_FindSetupWindow;
        private static IConfigManager m_cfgForm;
        private static SearchLimitBox searchLimitBox;
        private static DataTable m_ReturnTable;
        /// <summary>
        /// When true, RefreshSheet also requires b.hidden = 0 on the office detail row.
        /// SetEnvironment(object) reloads it from DB config on every search, so a value set through
        /// the bool overload lasts only until the next search.
        /// </summary>
        private static bool m_bOfficeProdView;
        /// <summary>
        /// Office whose product_d rows, storehouses and stock are used: Ocode when positive,
        /// otherwise the login user's office.
        /// </summary>
        private static int m_iOcode;
        /// <summary>
        /// True after an automatic single-hit pick or a Cancel answer; RefreshSheet does nothing
        /// while it is set.
        /// </summary>
        public static bool m_ReturnYn;
        /// <summary>
        /// Set only when the user answered No and DataSelectEmpty loaded the code-1 row into
        /// m_SelectEmptyReturnTable.
        /// </summary>
        public static bool m_SelectEmptyYn;
        public static DataTable m_SelectEmptyReturnTable;

        

        /// <summary>
        /// Returns the query result, which can have zero rows. When a non-empty search text finds
        /// nothing and adding is allowed, the answer picks the outcome: Yes gives SHOW_ADDNEW, No
        /// gives SHOW_PRODADDNEW plus the renamed code-1 row, and Cancel sets m_ReturnYn.
        /// </summary>
        public static DataTable GetProdFindTable(object _parms)
        {
            // Static flags must be cleared first, otherwise a previous result would carry over and
            // RefreshSheet would skip its query.
            m_ReturnTable = null;
            m_ReturnYn = false;
            m_SelectEmptyYn = false;

            SetEnvironment(_parms);

            RefreshSheet();
            if (m_parms.FindText != string.Empty && m_ReturnTable != null && m_ReturnTable.Rows.Count == 0 && m_parms.IsAllowProdAddNew)
            {
                MessageBoxResult rtn = MsgBox.ShowYesNoCancel("[" + m_parms.FindText + "] " + "부품" + "은(는) 등록되어 있지 않습니다." + "\n\n"
                                + "부품 기초등록을 하고 전표를 등록하려면 [예]를" + "\n"
                                + "기초등록을 하지 않고 전표를 등록하려면 [아니요]를" + "\n"
                                + "등록을 취소하실려면 [취소]를 누르세요.", "부품 검색");
                if (rtn == MessageBoxResult.Yes)
                {
                    m_parms.m_FindResultReturn = FindWindowParamsBase.FindResult.SHOW_ADDNEW;
                }
                else if (rtn == MessageBoxResult.No)
                {
                    m_parms.m_FindResultReturn = FindWindowParamsBase.FindResult.SHOW_PRODADDNEW;

                    if (DataSelectEmpty())
                    {
                        m_SelectEmptyYn = true;
                    }
                }
                else
                {
                    m_ReturnYn = true;
                }
                m_parms.m_FindResultReturnYn = true;
            }

            return m_ReturnTable;
        }

        /// <summary>
        /// Loads the code-1 product row, which RefreshSheet excludes from searches, with the main
        /// supplier, tax and work-id names. The query selects constant qty and jqty columns of 0,
        /// so the caller always gets these columns. If the row is missing, an error box is shown
        /// and false is returned.
        /// </summary>
        private static bool DataSelectEmpty()
        {
            //1. 부품불명과 동일하게 쿼리 조회 > m_SelectEmptyReturnTable
            //2. 조회한 행(부품불명)에 QTY는 1로, 부품명에 FindText를 넣어줌.
            string sRtnSql = string.Empty;
            sRtnSql = @"SELECT  a.*, b.*, c.* , d.comp_name as cust_buy_name, 0 as qty, "
                    + @" 0 as jqty, "
                    + @" h.name as tax_name, '' as maker_code_name, '0' as lastyn";
            sRtnSql += @", mwi.work_id AS molit_work_id, mwi.name AS molit_work_id_name";

            sRtnSql += @" FROM product_m as a";
            sRtnSql += @" INNER JOIN product_d as b ON a.code = b.pcode ";
            sRtnSql += @" INNER JOIN product_category as c on a.prod_cate_code = c.code ";
            sRtnSql += @" INNER JOIN " + GMod.GetTransTable("code_dictionary") + @" as h on a.tax_yn = h.code and h.cate_code = 4" + GMod.GetTransWhr("h");
            sRtnSql += @" LEFT JOIN customers as d on b.cust_buy_code_d = d.code ";
            sRtnSql += @" LEFT JOIN molit_work_id mwi ON mwi.code = a.molit_work_id_code";

            string sWhere = string.Empty;
            sWhere += " WHERE a.code = 1";
            // Office rule matches m_iOcode: a positive Ocode wins, otherwise the login user's
            // office.
            if (m_parms.Ocode > 0)  { sWhere += " AND b.ocode = " + m_parms.Ocode.ToString(); }
            else                    { sWhere += " AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString(); }

            m_SelectEmptyReturnTable = GVar.Db.GetDataTable(sRtnSql + sWhere);

            if (m_SelectEmptyReturnTable.Rows.Count == 0)
            {
                MessageBox.Show("임의부품 등록시 오류가 발생하였습니다!", "확인");
                return false;
            }

            DataRow dtrow = m_SelectEmptyReturnTable.Rows[0];
            // qty becomes 1 unless the caller asked for zero default quantities, in which case it
            // keeps the selected 0.
            if (!m_parms.IsQtyDefaultZero)
            {
                dtrow["qty"] = 1;
            }
            dtrow["name"] = m_parms.FindText.ToString();
            m_SelectEmptyReturnTable.AcceptChanges();
            
            return true;
        }

        #region "Set Environment"

        /// <summary>
        /// Must run before RefreshSheet. It sets the config, search fields, limit box, parameters,
        /// office, and the two flags for office-hidden filtering and storehouse columns. A null
        /// argument becomes default Params with an empty search text.
        /// </summary>
        static void SetEnvironment(object _parms)
        {
            m_cfgForm = GMod.GetUserConfig("ProductFindWindow", 1);
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            m_bOfficeProdView = bool.Parse(GVar.ConfigDB.GetValue("사업장별지정부품만검색", "False"));
            m_bStoreHouses = bool.Parse(GVar.ConfigPC.GetValue("부품검색시창고별재고", "False"));

            searchLimitBox = new SearchLimitBox();
            searchLimitBox.Name = "searchLimitBox";
            searchLimitBox.Setting(m_cfgForm);

            if (_parms == null)
            {
                m_parms = new ProductFindWindow.Params("");
            }
            else
            {
                m_parms = (ProductFindWindow.Params)_parms;
            }

            if (m_parms.Ocode > 0)      { m_iOcode = m_parms.Ocode; }
            else                        { m_iOcode = GVar.LoginUser.OfficeCode; }

            // Six searchable columns. The two codes and the supplier name use NumberStr and the
            // rest use Text; LoadRecentSetting restores the user's last selection.
            m_FindSetupWindow.AddA("a.code1", "부품코드", FindSetupWindow.OperatorType.NumberStr, true);
            m_FindSetupWindow.AddA("a.code2", "관리코드", FindSetupWindow.OperatorType.NumberStr, true);
            m_FindSetupWindow.AddA("a.name", "부품명", FindSetupWindow.OperatorType.Text, true);
            m_FindSetupWindow.AddA("a.norm", "규격", FindSetupWindow.OperatorType.Text, true);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.Text, true);
            m_FindSetupWindow.AddA("d.comp_name", "주매입처명", FindSetupWindow.OperatorType.NumberStr, true);
            m_FindSetupWindow.LoadRecentSetting();
        }

        #endregion

        #region "SET DataTable"

        /// <summary>
        /// Every condition is appended with a leading " AND", which is cut from the first one when
        /// the WHERE clause is formed. Stock columns are added to the fetched table before the
        /// single-hit check.
        /// </summary>
        static void RefreshSheet()
        {
			if (m_ReturnYn) { return; }

			string sRtnSql;
            string sWhere = string.Empty;
            DataTable dtList = null;

            // Always adds the exclusion of the code-1 row, so sWhere is never empty further down.
            sWhere += " AND a.code <> 1";

            if (!m_parms.IsShowHiddenData)
            {
                sWhere += " AND a.hidden = 0";
            }

            if (m_bOfficeProdView)
            {
                sWhere += " AND b.hidden = 0";
            }

            // With no search text, a positive saved cmbProduct value restricts results to
            // categories whose code2 starts with it; 5 gives LIKE '5%'.
            if (m_parms.FindText == "" && int.Parse(m_cfgForm.GetValue("cmbProduct", "-1")) > 0)
            {
                sWhere += @" AND c.code2 LIKE '" + int.Parse(m_cfgForm.GetValue("cmbProduct", "-1")).ToString() + @"%'";
            }

            // In buy mode, with the PC option on, a nonzero customer and permission to see
            // supplier info, only products listed in product_buy for that customer are kept. This
            // subquery uses the login user's office code.
            if (m_parms.BizMode == BizMode.BUY && bool.Parse(GVar.ConfigPC.GetValue("주매입처부품만검색", "False")) && m_parms.Ccode != 0 && GVar.Auth.IsVisibleCustBuyInfo)
            {
                sWhere += @" AND a.code in ( SELECT pcode FROM product_buy WHERE ocode = " + GVar.LoginUser.OfficeCode.ToString() + @" AND ccode = " + m_parms.Ccode.ToString() + @" ) ";
            }

            bool isSpaceCut = bool.Parse(m_cfgForm.GetValue("부품검색시공백무시", "False"));

            sRtnSql = GetSqlSelect(null, -1, false);

            // Text conditions are added only with a search text and at least one selected field.
            if (m_parms.FindText != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                if (m_parms.IsFindOneProd)
                {
                    // Exact code1 match instead of the field search. Single quotes are doubled so
                    // the text stays inside the literal: A'1 becomes 'A''1'.
                    sWhere += string.Format(" AND a.code1 = '{0}'", m_parms.FindText.Replace("'", "''"));
                }
                else
                {
                    sWhere += @" AND (" + m_FindSetupWindow.GetSQL(m_parms.FindText, isSpaceCut, GVar.ConfigDB.OptSearchSpaceCut) + ")";
                }

                if (m_parms.FindText.Contains("\\"))
                {
                    // When the search text contains a backslash, each run of eight backslash
                    // characters in the condition is reduced to four.
                    sWhere = sWhere.Replace(@"\\\\\\\\", @"\\\\");
                }
            }

            if (!string.IsNullOrEmpty(sWhere))
            {
                // Substring(4) removes the first " AND", e.g. " AND a.code <> 1 AND a.hidden = 0"
                // becomes " WHERE a.code <> 1 AND a.hidden = 0".
                sRtnSql += " WHERE" + sWhere.Substring(4);
            }

            int sort = int.Parse(GMod.GetUserConfig("ProductFindWindow", 1).GetValue("정렬기준", "0"));
            // The saved sort setting runs from 0 to 3; any other value adds no ORDER BY.
            if (sort == 0) { sRtnSql += @" ORDER BY a.code1, a.name, a.norm "; }
            else if (sort == 1) { sRtnSql += @" ORDER BY a.name, a.norm, a.code1 "; }
            else if (sort == 2) { sRtnSql += @" ORDER BY a.code2, a.name, a.norm "; }
            else if (sort == 3) { sRtnSql += @" ORDER BY b.data_updated DESC, a.code1, a.name, a.norm "; }

            if (searchLimitBox != null && searchLimitBox.IsChecked)
            {
                // The limit is applied after ORDER BY, so MakeSqlLimit gets the finished query.
                sRtnSql = GVar.Db.MakeSqlLimit(sRtnSql, searchLimitBox.GetIntValue());
            }

            if (dtList != null) dtList.Dispose();
            dtList = GVar.Db.GetDataTable(sRtnSql);

            // Quantity columns are added with default 0, so every row has them, including the qty
            // that the single-hit branch reads and edits.
            if (dtList != null)
            {
                DataColumn dtc = new DataColumn("qty", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("bowl", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("box", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("piece", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("box_jqty", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("bowl_jqty", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("piece_jqty", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);
                dtc = new DataColumn("jqty", typeof(double)); dtc.DefaultValue = 0;
                dtList.Columns.Add(dtc);

                // Storehouse stock columns are built only when the PC option is on and the
                // storehouse list loaded.
                if (m_bStoreHouses)
                {
                    InitStoreHouses();

                    if (m_dtStoreHouses != null)
                    {
                        int i = 0;
                        int j = 0;
                        string sRtnSql_ = string.Empty;
                        string sWhere_ = string.Empty;
                        DataTable dtList_ = null;

                        j = 1;

                        // Adds one addstore_<code> column per storehouse of the office, in
                        // storehouse-code order; storehouses 3 and 7 give addstore_3 and
                        // addstore_7.
                        for (; j <= m_dtStoreHouses.Rows.Count; j++)
                        {
                            DataRow row = m_dtStoreHouses.Rows[i];

                            if (dtList != null)
                            {
                                dtc = new DataColumn("addstore_" + row["code"].ToString(), typeof(double)); dtc.DefaultValue = 0;
                                dtList.Columns.Add(dtc);
                            }
                            i++;
                        }


                        // Without stock sharing, only this office's stock rows are read. With
                        // sharing, quantities are summed across offices for each product and
                        // storehouse pair.
                        if (!GVar.ConfigDB.OptUseStockShare)
                        {
                            sRtnSql_ = @"SELECT a.pcode, a.ocode, a.scode, a.qty FROM stock_current AS a";
                            sRtnSql_ = sRtnSql_ + @" WHERE a.ocode = " + m_iOcode.ToString();
                        }
                        else
                        {
                            sRtnSql_ = @"SELECT a.pcode, a.scode, SUM(a.qty) AS qty FROM stock_current AS a";
                            sRtnSql_ += @" GROUP BY a.pcode, a.scode";
                        }
                        dtList_ = GVar.Db.GetDataTable(sRtnSql_);
                        if (dtList_ != null && dtList_.Rows.Count > 0)
                        {
                            j = 0;
                            for (; j < dtList.Rows.Count; j++)
                            {
                                DataRow row_d = dtList.Rows[j];

                                // Only products whose stock_mng_yn is true get stock values; the
                                // rest keep 0 in every addstore column.
                                if ((bool)row_d["stock_mng_yn"])
                                {
                                    i = 0;

                                    for (; i < m_dtStoreHouses.Rows.Count; i++)
                                    {
                                        sWhere_ = string.Empty;

                                        // Follows the query above: with sharing there is no office
                                        // condition, since the summed rows carry no ocode.
                                        if (GVar.ConfigDB.OptUseStockShare)
                                        {
                                            sWhere_ += @" 1=1 ";
                                        }
                                        else
                                        {
                                            sWhere_ = sWhere_ + @" ocode = " + m_iOcode.ToString();
                                        }

                                        sWhere_ = sWhere_ + @" AND scode = " + m_dtStoreHouses.Rows[i]["code"].ToString();
                                        sWhere_ = sWhere_ + @" AND pcode = " + row_d["pcode"].ToString();

                                        DataRow[] rows_ = dtList_.Select(sWhere_);
                                        // A quantity is copied only when exactly one stock row
                                        // matches; otherwise the column stays at its default 0.
                                        if (rows_.Length == 1)
                                        {
                                            row_d["addstore_" + m_dtStoreHouses.Rows[i]["code"].ToString()] = double.Parse(rows_[0]["qty"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The key on code is needed by Rows.Find in the single-hit branch.
            GVar.Db.CreateTablePrimaryKey(dtList, new String[] { "code" });

            #region "단일 검색시 리턴"
            // Single hit with the PC option off. The added qty is 0, so it becomes 1, unless
            // IsQtyDefaultZero sets it back to 0. The row is then copied into an empty clone and
            // m_ReturnYn marks an automatic pick.
            if (dtList.Rows.Count == 1 && !bool.Parse(GVar.ConfigPC.GetValue("부품검색시1건활성화", "False")))
            {
                if (int.Parse(dtList.Rows[0]["qty"].ToString()) == 0)
                {
                    dtList.Rows[0]["qty"] = 1;
                }
                if (m_parms.IsQtyDefaultZero) { dtList.Rows[0]["qty"] = 0; }
                dtList.AcceptChanges();

                string code = dtList.Rows[0]["code"].ToString();
                int qty = int.Parse(dtList.Rows[0]["qty"].ToString());

                m_ReturnTable = dtList.Clone();
                m_ReturnTable.ImportRow(dtList.Rows.Find(code));
                m_ReturnYn = true;
            }
            else
            {
                m_ReturnTable = dtList;
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Sets the office-hidden filter flag directly; the next GetProdFindTable call reloads it
        /// from configuration.
        /// </summary>
        public static void SetEnvironment(bool bOfficeProdView)
        {
            m_bOfficeProdView = bOfficeProdView;
        }

        /// <summary>
        /// Returns SELECT, FROM and joins only; the office filter sits in the product_d join
        /// through m_iOcode. A non-null _parms or an ocode other than -1 overwrites the shared
        /// static state.
        /// </summary>
        public static string GetSqlSelect(ProductFindWindow.Params _parms = null, int ocode = -1, bool bStockHide = false)
        {            
            if (_parms != null) { m_parms = _parms; }
            if (ocode != -1) { m_iOcode = ocode; }

            string sRtnSql = string.Empty;

            sRtnSql = @"SELECT a.*,";
            sRtnSql += @" b.pcode, b.ocode, b.buyprice, b.saleprice, b.baseprice,";
            sRtnSql += @" b.data_updated AS data_updated_d, b.data_updater, ";
            sRtnSql += @" b.cust_buy_code_d,";
            sRtnSql += @" c.lv, d.comp_name as cust_buy_name,";
            sRtnSql += @" h.name as tax_name,'' as lastdate, '' as lastqnt , '0' as lastyn, j.name as maker_code_name";
            sRtnSql += @" , c.name as prod_cate_name";
            sRtnSql += @" , c2.name as prod_cate_name2, c3.name as prod_cate_name3";
            sRtnSql += @", mwi.work_id AS molit_work_id, mwi.name AS molit_work_id_name";

            sRtnSql += @" FROM";
            sRtnSql += @" product_m as a";
            sRtnSql += @" INNER JOIN product_d as b ON a.code = b.pcode AND b.ocode = " + m_iOcode.ToString();
            sRtnSql += @" INNER JOIN product_category as c on a.prod_cate_code = c.code";
            sRtnSql += @" INNER JOIN " + GMod.GetTransTable("code_dictionary") + @" as h on a.tax_yn = h.code and h.cate_code = 4" + GMod.GetTransWhr("h");
            // These inner joins drop any product whose maker or second or third category has no
            // matching row; work id and supplier are left joins and may be null.
            sRtnSql += @" INNER JOIN product_maker as j on a.maker_code = j.code ";
            sRtnSql += @" INNER JOIN product_category2 as c2 on a.prod_cate_code2 = c2.code"; 
            sRtnSql += @" INNER JOIN product_category3 as c3 on a.prod_cate_code3 = c3.code";
            sRtnSql += @" LEFT JOIN molit_work_id mwi ON mwi.code = a.molit_work_id_code";
            sRtnSql += @" LEFT JOIN customers as d on b.cust_buy_code_d = d.code ";

            return sRtnSql;
        }

        #region"Stock HouseCode"
        static DataTable m_dtStoreHouses;
        static bool m_bStoreHouses;

        /// <summary>
        /// Loads the code and name of every storehouse linked to m_iOcode, ordered by code.
        /// RefreshSheet relies on this row order both when adding the addstore columns and when
        /// filling them.
        /// </summary>
        private static void InitStoreHouses()
        {
            string sRtnSql = string.Empty;

            sRtnSql = @"";
            sRtnSql = @"SELECT b.code, b.name";
            sRtnSql += @" FROM office_x_storehouse AS a";
            sRtnSql += @" INNER JOIN storehouses AS b ON a.scode = b.code";
            sRtnSql += @" WHERE";
            sRtnSql = sRtnSql + @" a.ocode = " + m_iOcode.ToString();
            sRtnSql += @" ORDER BY b.code";

            m_dtStoreHouses = GVar.Db.GetDataTable(sRtnSql);
        }
        #endregion

        /// <summary>
        /// Computes a price from a multi-price row. price_type 0 uses the row's price as is, 1 adds
        /// it to a base price, and 2 treats it as a percentage of the base price, rounded to the
        /// configured decimals. Example: base 10000, type 2, price 90 gives 9000.
        /// </summary>
        private static double DispRealMPriceInfo(DataRow _dtrow, DataRow _dtrow_multi)
        {
            double dRtnVal = 0.0;
            double db_price = 0;
            double price_type;
            double multi_price;
            int iPriceMod = 1;

            multi_price = double.Parse(_dtrow_multi["price"].ToString());
            price_type = int.Parse(_dtrow_multi["price_type"].ToString());

            // BOTH and SALE read the same sale-side setting and BUY reads the buy-side one. Any
            // other mode keeps iPriceMod 1, which selects saleprice.
            if (m_parms.BizMode == BizMode.BOTH)
            {
                iPriceMod = int.Parse(GVar.ConfigDB.GetValue("다중단가계산기준Sale", "0")); // 정보
            }
            else if (m_parms.BizMode == BizMode.SALE)
            {
                iPriceMod = int.Parse(GVar.ConfigDB.GetValue("다중단가계산기준Sale", "0")); // 매출
            }
            else if (m_parms.BizMode == BizMode.BUY)
            {
                iPriceMod = int.Parse(GVar.ConfigDB.GetValue("다중단가계산기준Buy", "0")); // 매입
            }


            // A setting outside 0-2 leaves the base price at 0.
            switch (iPriceMod)
            {
                case 0:
                    db_price = double.Parse(_dtrow["buyprice"].ToString());
                    break;
                case 1:
                    db_price = double.Parse(_dtrow["saleprice"].ToString());
                    break;
                case 2:
                    db_price = double.Parse(_dtrow["baseprice"].ToString());
                    break;
            }

            // Any other price_type leaves the result at 0.
            if (price_type == 0)
                dRtnVal = multi_price;
            else if (price_type == 1)
                dRtnVal = db_price + multi_price;
            else if (price_type == 2)
                dRtnVal = Math.Round(db_price * (multi_price / 100), GVar.ConfigDB.OptPriceDecNum, MidpointRounding.AwayFromZero);

            #region"단가 끝자리 처리(원자리처리)
            int iCalcMode = 0;
            int iVal = 0;
            int DanMulDigit = 0;
            if (int.TryParse(GVar.ConfigDB.GetValue("원단위처리", "0"), out iVal))
            {
                iCalcMode = iVal; // 원 단위 처리
            }
            if (int.TryParse(GVar.ConfigDB.GetValue("원단위자리수", "0"), out iVal))
            {
                DanMulDigit = iVal;
            }

            // End-digit rounding applies only when price_type isn't 0 and a mode is configured.
            // The unit is 10^(|digits|+1); with digits 0, 1234.5 becomes 1230 under mode 1
            // (round), 1240 under mode 2 (ceiling) and 1230 under mode 3 (floor). Other modes
            // leave the value unchanged.
            if (price_type != 0 && iCalcMode != 0)
            {
                double dPow = Math.Pow(10, Math.Abs(DanMulDigit) + 1);
                switch (iCalcMode)
                {
                    case 1: dRtnVal = Math.Round(dRtnVal / dPow, MidpointRounding.AwayFromZero) * dPow; break;
                    case 2: dRtnVal = Math.Ceiling(dRtnVal / dPow) * dPow; break;
                    case 3: dRtnVal = Math.Floor(dRtnVal / dPow) * dPow; break;
                }
            }
            #endregion
            return dRtnVal;
        }
    }
}
