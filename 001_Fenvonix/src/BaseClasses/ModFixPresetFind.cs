/*
 * Runs the maintenance-preset search without showing a window. It queries fix_preset_m joined to
 * its per-office detail, its category and the translated tax-type name, and returns the matches as
 * a DataTable. GetFixPresetFindTable drives each call: it clears the outcome flags, SetEnvironment
 * loads user config and the searchable fields, and RefreshSheet wraps GetSqlSelect with WHERE and
 * ORDER BY clauses and stores the rows. When a search text finds nothing, a Yes/No/Cancel prompt
 * picks the follow-up. All state sits in static fields, so each call overwrites the last one's
 * parameters and results, and callers read m_ReturnYn, m_SelectEmptyYn and
 * m_SelectEmptyReturnTable after it returns.
 */
using ZalneVia;
using MjWpfForms;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvonix.UserControls;

namespace Fenvonix.BaseClasses
{
    public static class ModFixPresetFind
    {
        /// <summary>
        /// Parameters of the current search. SetEnvironment replaces them on every call, and
        /// GetSqlSelect also replaces them when it is given a non-null argument.
        /// </summary>
        static FixPresetFindWindow.Params m_parms;
        /// <summary>
        /// Result of RefreshSheet: either the whole result set or, for an automatic single hit, a
        /// one-row copy.
        /// </summary>
        static DataTable m_ReturnTable;
        /// <summary>
        /// True after a single match was picked automatically or the user cancelled the not-found
        /// prompt. RefreshSheet returns at once while it is true, so GetFixPresetFindTable must
        /// reset it before searching.
        /// </summary>
        public static bool m_ReturnYn;
        /// <summary>
        /// Set only when the user answered No and DataSelectEmpty found the code-1 row;
        /// m_SelectEmptyReturnTable then holds that row with its name replaced by the search text.
        /// </summary>
        public static bool m_SelectEmptyYn;
        public static DataTable m_SelectEmptyReturnTable;
        
        /// <summary>
        /// The result is the query's table, which can have zero rows. Example: FindText "abc" with
        /// no match and IsAllowProdAddNew true shows the prompt. Yes sets SHOW_ADDNEW, No sets
        /// SHOW_PRODADDNEW and loads the code-1 row, and Cancel sets m_ReturnYn.
        /// </summary>
        public static DataTable GetFixPresetFindTable(object _parms)
        {
            // These flags are static, so they must be cleared first or the previous search's
            // outcome would carry over and make RefreshSheet skip its query.
            m_ReturnTable = null;
            m_ReturnYn = false;
            m_SelectEmptyYn = false;

            SetEnvironment(_parms);

            RefreshSheet();
            // The prompt appears only when the search text is non-empty, the query ran and
            // returned no rows, and the caller allows adding new items.
            if (m_parms.FindText != string.Empty && m_ReturnTable != null && m_ReturnTable.Rows.Count == 0 && m_parms.IsAllowProdAddNew)
            {
                MessageBoxResult rtn = MsgBox.ShowYesNoCancel("[" + m_parms.FindText + "] " + "정비항목" + "은(는) 등록되어 있지 않습니다." + "\n\n"
                                + "정비항목 기초등록을 하고 전표를 등록하려면 [예]를" + "\n"
                                + "기초등록을 하지 않고 전표를 등록하려면 [아니요]를" + "\n"
                                + "등록을 취소하실려면 [취소]를 누르세요.", "정비항목 검색");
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

                // Marks that m_FindResultReturn was set by the prompt; this happens for all three
                // answers.
                m_parms.m_FindResultReturnYn = true;
            }

            return m_ReturnTable;
        }

        /// <summary>
        /// Reads the code-1 preset row, which RefreshSheet excludes from normal searches, for Ocode
        /// or else the login user's office, then writes the search text into its name column. When
        /// that row is missing it shows an error box and returns false, leaving the table empty.
        /// </summary>
        private static bool DataSelectEmpty()
        {
            string sRtnSql = string.Empty;
            sRtnSql = @"SELECT  a.*, b.*, c.*, "
                    + @" h.name as tax_name, a.code AS fcode";

            sRtnSql += @" FROM fix_preset_m as a";
            sRtnSql += @" INNER JOIN fix_preset_d as b ON a.code = b.fcode ";
            sRtnSql += @" INNER JOIN fix_category as c on a.fix_cate_code = c.code ";
            sRtnSql += @" INNER JOIN " + GMod.GetTransTable("code_dictionary") + @" as h on b.tax_type = h.code and h.cate_code = 5" + GMod.GetTransWhr("h");

            string sWhere = string.Empty;
            sWhere += " WHERE a.code = 1";
            // Same office rule as m_iOcode: a positive Ocode wins, otherwise the login user's
            // office.
            if (m_parms.Ocode > 0) { sWhere += " AND b.ocode = " + m_parms.Ocode.ToString(); }
            else { sWhere += " AND b.ocode = " + GVar.LoginUser.OfficeCode.ToString(); }

            m_SelectEmptyReturnTable = GVar.Db.GetDataTable(sRtnSql + sWhere);

            if (m_SelectEmptyReturnTable.Rows.Count == 0)
            {
                MessageBox.Show("임의정비항목 등록시 오류가 발생하였습니다!", "확인");
                return false;
            }

            m_SelectEmptyReturnTable.Rows[0]["name"] = m_parms.FindText.ToString();
            // Commits the rename so the row stays in the Unchanged state.
            m_SelectEmptyReturnTable.AcceptChanges();

            return true;
        }

        static IConfigManager m_cfgForm;
        static FindSetupWindow m_FindSetupWindow;
        static SearchLimitBox searchLimitBox;

        #region "Set Environment"

        /// <summary>
        /// Must run before RefreshSheet, which reads the config, the search-field setup, the limit
        /// box, m_parms and m_iOcode set here. A null argument becomes default Params with an empty
        /// search text.
        /// </summary>
        static void SetEnvironment(object _parms)
        {
            m_cfgForm = GMod.GetUserConfig("FixPresetFindWindow", 1);
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));

            searchLimitBox = new SearchLimitBox();
            searchLimitBox.Name = "searchLimitBox";
            searchLimitBox.Setting(m_cfgForm);

            if (_parms == null)
            {
                m_parms = new FixPresetFindWindow.Params("");
            }
            else
            {
                m_parms = (FixPresetFindWindow.Params)_parms;
            }
            
            if (m_parms.Ocode > 0)  { m_iOcode = m_parms.Ocode; }
            else                    { m_iOcode = GVar.LoginUser.OfficeCode; }

            // The three text columns the search text can match. LoadRecentSetting then restores
            // which of them the user last selected, and RefreshSheet's SelCount depends on that
            // choice.
            m_FindSetupWindow.AddA("a.name", "정비명", FindSetupWindow.OperatorType.Text, true);
            m_FindSetupWindow.AddA("a.comment", "정비설명", FindSetupWindow.OperatorType.Text, true);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.Text, true);

            m_FindSetupWindow.LoadRecentSetting();
        }
        #endregion

        #region "SET DataTable"
        /// <summary>
        /// Each condition is appended with a leading " AND". The first one is later cut off to form
        /// the WHERE clause, and the result goes to m_ReturnTable.
        /// </summary>
        static void RefreshSheet()
        {
            if (m_ReturnYn) { return; }

            string sRtnSql;
            string sWhere = string.Empty;
            DataTable dtList = null;

            // Keeps out the code-1 row used by DataSelectEmpty. Since this condition is always
            // added, sWhere is never empty further down.
            sWhere += " AND a.code <> 1";

            if (!m_parms.IsShowHiddenData)
            {
                sWhere += " AND a.hidden = 0";
            }

            // With no search text, a positive saved cmbProduct value limits results to categories
            // whose code2 starts with it; 12 gives c.code2 LIKE '12%'.
            if (m_parms.FindText == "" && int.Parse(m_cfgForm.GetValue("cmbProduct", "-1")) > 0)
            {
                sWhere += @" AND c.code2 LIKE '" + int.Parse(m_cfgForm.GetValue("cmbProduct", "-1")).ToString() + @"%'";
            }

            bool isSpaceCut = bool.Parse(m_cfgForm.GetValue("정비항목검색시공백무시", "False"));
            sRtnSql = GetSqlSelect(null, -1);

            // Text conditions are added only when there is search text and at least one field is
            // selected; otherwise every row that passes the other filters is returned.
            if (m_parms.FindText != string.Empty && m_FindSetupWindow.SelCount() > 0)
            {
                sWhere += @" AND (" + m_FindSetupWindow.GetSQL(m_parms.FindText, isSpaceCut, GVar.ConfigDB.OptSearchSpaceCut) + ")";
                if (m_parms.FindText.Contains("\\"))
                {
                    // When the search text contains a backslash, each run of eight backslash
                    // characters in the built condition is reduced to four.
                    sWhere = sWhere.Replace(@"\\\\\\\\", @"\\\\");
                }
            }

            if (!string.IsNullOrEmpty(sWhere))
            {
                // Substring(4) removes the first " AND"; " AND a.code <> 1 AND a.hidden = 0"
                // becomes " WHERE a.code <> 1 AND a.hidden = 0".
                sRtnSql += " WHERE" + sWhere.Substring(4);
            }

            // The saved sort setting is 0, 1 or 2; any other value adds no ORDER BY.
            int sort = int.Parse(GMod.GetUserConfig("FixPresetFindWindow", 1).GetValue("정렬기준", "0"));
            if (sort == 0)
            {
                sRtnSql += @" ORDER BY a.code, a.name, a.norm ";
            }
            else if (sort == 1)
            {
                sRtnSql += @" ORDER BY a.name, a.code ";
            }
            else if (sort == 2)
            {
                sRtnSql += @" ORDER BY b.data_updated DESC, a.code, a.name";
            }

            if (searchLimitBox != null && searchLimitBox.IsChecked)
            {
                // The limit is applied last, so MakeSqlLimit receives the complete, sorted query.
                sRtnSql = GVar.Db.MakeSqlLimit(sRtnSql, searchLimitBox.GetIntValue());
            }

            if (dtList != null) dtList.Dispose();
            dtList = GVar.Db.GetDataTable(sRtnSql);

            // The key on code is what lets Rows.Find locate the single hit below.
            GVar.Db.CreateTablePrimaryKey(dtList, new string[] { "code" });
            #region "단일 검색시 리턴"
            // With exactly one row and the PC option off, the row is copied into an empty clone
            // and m_ReturnYn is set, marking an automatic pick. With the option on, the single row
            // is returned like any other result.
            if (dtList.Rows.Count == 1 && !bool.Parse(GVar.ConfigPC.GetValue("정비항목검색시1건활성화", "False")))
            {
                dtList.AcceptChanges();

                string code = dtList.Rows[0]["code"].ToString();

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

        private static int m_iOcode;
        /// <summary>
        /// Returns SELECT, FROM and joins only; the office filter sits in the fix_preset_d join
        /// through m_iOcode. A non-null _parms or an ocode other than -1 overwrites the shared
        /// static state that later searches also use.
        /// </summary>
        public static string GetSqlSelect(FixPresetFindWindow.Params _parms = null, int ocode = -1)
        {
            if (_parms != null) { m_parms = _parms; }
            if (ocode != -1) { m_iOcode = ocode; }

            string sRtnSql = string.Empty;

            sRtnSql = @"SELECT ";
            sRtnSql += @" a.code, a.code AS fcode, a.fix_cate_code, a.name AS fname, a.comment AS fcomment,";
            sRtnSql += @" a.hidden, a.remarks,";
            sRtnSql += @" b.tax_type, b.ocode, b.price, b.fix_time, ";
            sRtnSql += @" b.data_updated, b.data_updater, b.data_updated AS data_updated_d, a.data_created, a.data_creator, ";
            sRtnSql += @" c.lv, h.name AS tax_name, ";
            // car_origin 0 gets the domestic label; any other value gets the imported label.
            sRtnSql += @" CASE WHEN a.car_origin = 0 THEN '국산차' ELSE '수입차' END car_origin_nm, ";
            sRtnSql += @" c.name as prod_cate_name ";
           
            sRtnSql += @" FROM";
            sRtnSql += @" fix_preset_m as a";
            sRtnSql += @" INNER JOIN fix_preset_d as b ON a.code = b.fcode AND b.ocode = " + m_iOcode.ToString();
            sRtnSql += @" INNER JOIN fix_category as c on a.fix_cate_code = c.code";
            sRtnSql += @" INNER JOIN " + GMod.GetTransTable("code_dictionary") + @" as h on b.tax_type = h.code and h.cate_code = 5" + GMod.GetTransWhr("h");

            return sRtnSql;
        }
    }
}
