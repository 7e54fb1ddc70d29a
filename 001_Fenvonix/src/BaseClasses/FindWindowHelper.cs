/*
 * Runs the lookup flow of a find window over a DevExpress grid. One of the RefreshSheetCommon
 * overloads fills the shared m_dtTable, keys it on the database object's key field and binds it to
 * the grid. FormShownCommon then reads the row count to tell the caller whether to pick the single
 * row, show the dialog, open registration or close. DataSelectCommon copies the chosen rows into
 * SelectedDataTable and closes the window, and RefreshSheetRowCommon re-reads one saved record
 * back into the bound table. FindWindowParamsBase carries the caller's options, and
 * FullNameConverter joins two strings for a binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using ZalneVia.DB;
using DevExpress.Xpf.Grid;
using System.Data.Common;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// Holds the window, grid, database object and setup window for one find dialog. m_dtTable and
    /// m_parms are shared between calls, so a refresh has to run before FormShownCommon, and
    /// FormShownCommon has to run before DataSelectCommon.
    /// </summary>
    class FindWindowHelper
    {
        /// <summary>
        /// 선택된 DataTable를 반환합니다...
        /// </summary>
        public DataTable SelectedDataTable { get; set; }

        public string CallType { get; set; }

        /// <summary>
        /// Builds the search condition from the typed word and the fields chosen in the setup
        /// window.
        /// </summary>
        private MjWpfForms.FindSetupWindow m_FindSetupWindow;
        private Fenvonix.DbObject.TableBase m_dbObject;
        private ZalneVia.IConfigManager m_cfgForm;
        /// <summary>
        /// Optional callback that adds local columns to every table this helper loads, both full
        /// refreshes and single-row reloads, so their schemas stay alike.
        /// </summary>
        private AddLocalColumnsHandler m_addLocalColumnsHandler;

        private Window m_window;
        private MjWpfControls.MjDataGrid m_dataGrid;
        private string m_caption;
        /// <summary>
        /// Table alias used in the default "alias.code" filter and ORDER BY; it defaults to "a".
        /// </summary>
        private string m_tblAlias;
        private FindWindowParamsBase m_parms;

        /// <summary>
        /// One row per storehouse of the login user's office, filled by InitStoreHouses; its row
        /// count sets how many addstore_N columns are added.
        /// </summary>
        private DataTable m_dtStoreHouses;
        /// <summary>
        /// Table bound to the grid. Each refresh disposes and replaces it, and each refresh sets a
        /// primary key on the key field that Rows.Find relies on.
        /// </summary>
        public DataTable m_dtTable { get; set; }

        /// <summary>
        /// NORMAL is an alias of NONE, so both are 0 and CLOSE through SHOW_PRODADDNEW are 1 to 5,
        /// the same numbering as FindWindowParamsBase.FindResult.
        /// </summary>
        public enum FindResult
        {
            NONE, NORMAL = NONE, CLOSE, SELECTED, SHOW_DIALOG, SHOW_ADDNEW, SHOW_PRODADDNEW
        }

        /// <summary>
        /// Only stores its arguments. Nothing is queried here, so m_dtTable stays unset until a
        /// RefreshSheetCommon overload runs.
        /// </summary>
        public FindWindowHelper(Window _win, MjWpfControls.MjDataGrid _mjDataGrid, string _caption,
            Fenvonix.DbObject.TableBase _dbObject, MjWpfForms.FindSetupWindow _setupWindow, IConfigManager _config,
            string _tblAlias = "a", AddLocalColumnsHandler _addLocalColumnsHandler = null)
        {
            m_window = _win;
            m_dataGrid = _mjDataGrid;
            m_caption = _caption;
            m_dbObject = _dbObject;
            m_FindSetupWindow = _setupWindow;
            m_cfgForm = _config;
            m_tblAlias = _tblAlias;
            m_addLocalColumnsHandler = _addLocalColumnsHandler;
        }

        private static DataTable m_dtMutilPrice;

        /// <summary>
        /// Chooses the next step from the row count of the already loaded m_dtTable. With exactly
        /// one row and a find text or IsFilterCCode set, it returns SELECTED unless the PC config
        /// flag is "True". With zero rows the outcome depends on the find text and the add-new
        /// options. Any other count falls to SHOW_DIALOG. It also stores _parms for
        /// DataSelectCommon.
        /// </summary>
        public FindResult FormShownCommon(FindWindowParamsBase _parms, string _sErrorMessage = "")
        {
            m_parms = _parms;

            if (m_dtTable.Rows.Count == 1)
            {
                if (!string.IsNullOrEmpty(_parms.FindText) || _parms.IsFilterCCode)
                {
                    // The config value is parsed with bool.Parse and defaults to "False" when
                    // missing, so in that case a single hit is taken without showing the list.
                    if (!bool.Parse(GVar.ConfigPC.GetValue("부품검색시1건활성화", "False")))
                    {
                        return FindResult.SELECTED;
                    }

                }
            }

            if (m_dtTable.Rows.Count == 0)
            {
                // With no find text and nothing loaded, the user is told and the dialog is still
                // shown; a non-empty _sErrorMessage replaces the default text.
                if (string.IsNullOrEmpty(_parms.FindText))
                {
                    if (_sErrorMessage == "")
                    {
                        MessageBox.Show("등록된 자료가 한건도 없습니다.");
                    }
                    else
                    {
                        MessageBox.Show(_sErrorMessage);
                    }
                    return FindResult.SHOW_DIALOG;
                }
                else if (_parms.IsAllowAddNew)
                {
                    if (MsgBox.ShowYesNo(string.Format("[{0}] {1}은(는) 등록되어 있지 않습니다.\n신규 등록하겠습니까?", _parms.FindText, m_caption), m_caption + " 검색") == MessageBoxResult.Yes)
                    {
                        return FindResult.SHOW_ADDNEW;
                    }
                    else
                    {
                        return FindResult.CLOSE;
                    }
                }
                else if (_parms.IsAllowProdAddNew)
                {
                    // Inside the product window no prompt is shown. If the caller set
                    // m_FindResultReturnYn, its preset result is returned; otherwise control falls
                    // through to SHOW_DIALOG below.
                    if (m_window.GetType() == typeof(ProductFindWindow))
                    {
                        if (_parms.m_FindResultReturnYn)
                        {
                            // The cast goes by integer value between the two enums; their
                            // numbering matches, so for example CLOSE (1) stays CLOSE.
                            return (FindResult)_parms.m_FindResultReturn;
                        }
                    }
                    else
                    {
                        // Three-way prompt: Yes opens basic registration (SHOW_ADDNEW), No goes on
                        // without it (SHOW_PRODADDNEW), and Cancel or any other answer closes.
                        MessageBoxResult mbr = MsgBox.ShowYesNoCancel(
                        string.Format("[{0}] {1}은(는) 등록되어 있지 않습니다.\n\n" +
                                      "{1} 기초등록을 하고 전표를 등록하려면 [예]를\n" +
                                      "기초등록을 하지 않고 전표를 등록하려면 [아니요]를\n" +
                                      "등록을 취소하실려면 [취소]를 누르세요."
                                      , _parms.FindText, m_caption), m_caption + " 검색", 1);
                        if (mbr == MessageBoxResult.Yes)
                            return FindResult.SHOW_ADDNEW;
                        if (mbr == MessageBoxResult.No)
                            return FindResult.SHOW_PRODADDNEW;
                        
                        return FindResult.CLOSE;
                    }

                }
                else
                {                    
                    return FindResult.CLOSE;
                }
            }

            return FindResult.SHOW_DIALOG;
        }

        /// <summary>
        /// Copies the user's choice into SelectedDataTable, a clone of m_dtTable's schema, by
        /// looking up each row's key through Rows.Find. On success it sets DialogResult and closes
        /// the window; it returns false after a message when nothing is chosen.
        /// </summary>
        public bool DataSelectCommon()
        {
            if (!m_parms.IsAllowMultiSelect)
            {
                // In single-select mode only the focused row counts; a negative handle means no
                // data row has focus.
                int iFocusedRowHandle = m_dataGrid.View.FocusedRowHandle;
                if (iFocusedRowHandle < 0)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }

                SelectedDataTable = m_dtTable.Clone();
                string code = GetRowKey(iFocusedRowHandle);
                if (code == null)
                {
                    MessageBox.Show("선택된 자료가 없습니다.");
                    return false;
                }
                // Rows.Find needs the primary key set during refresh and looks the row up by the
                // key string read from the grid.
                SelectedDataTable.ImportRow(m_dtTable.Rows.Find(code));
            }
            else
            {
                // If no checkbox rows are ticked, the focused row is selected first, so a focused
                // row alone is enough to confirm in multi-select mode.
                if (m_dataGrid.SelectedItems.Count == 0)
                {
                    if (m_dataGrid.View.FocusedRowHandle < 0)
                    {
                        MessageBox.Show("선택된 자료가 없습니다.");
                        return false;
                    }

                    m_dataGrid.SelectItem(m_dataGrid.View.FocusedRowHandle);
                }

                SelectedDataTable = m_dtTable.Clone();
                foreach (DataRowView drv in m_dataGrid.SelectedItems)
                {
                    // The key is read from the grid's DataRowView and matched back into m_dtTable,
                    // so rows come out in grid selection order.
                    string code = drv.Row[m_dbObject.KeyField].ToString();
                    if (code == null)
                    {
                        MessageBox.Show("선택된 자료가 없습니다.");
                        return false;
                    }
                    SelectedDataTable.ImportRow(m_dtTable.Rows.Find(code));
                }
            }

            // WPF accepts DialogResult only on a window opened with ShowDialog; setting it also
            // ends that modal call.
            m_window.DialogResult = true;
            m_window.Close();
            return true;
        }

        /// <summary>
        /// Returns the key field of the grid row at _rowHandle as a string, or null for a negative
        /// handle.
        /// </summary>
        public string GetRowKey(int _rowHandle)
        {
            if (_rowHandle < 0)
            {
                return null;
            }

            return (m_dataGrid.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        /// <summary>
        /// Reloads one record after a save and merges it into the bound table. The record is found
        /// by alias.code, or by _columnname when one is given, and _code is inserted into the SQL
        /// text as it stands. Only the first result row is used, and nothing happens when the query
        /// returns no rows.
        /// </summary>
        public void RefreshSheetRowCommon(String _sqlSelect, string _code, SaveMode _savemode, string _columnname = "", bool _bAddProdctCol = false, bool _bStoreHouses = false, int _iBizMode = 1)
        {
            String sql;

            
            if (_columnname == string.Empty)
            {
                sql = string.Format("{0} WHERE {1}.code = {2}", _sqlSelect, m_tblAlias, _code);
            }
            else
            {
                sql = string.Format("{0} WHERE {1} = {2}", _sqlSelect, _columnname, _code);
            }
            DataTable dt = GVar.Db.GetDataTable(sql);




            if (dt == null || dt.Rows.Count < 1)
            {
                return;
            }

            if (_bAddProdctCol)
            {
                // qty and jqty are added with default 0, so the imported row carries them with a
                // value.
                DataColumn dc1 = new DataColumn("qty", typeof(double));
                dc1.DefaultValue = (double)(0);
                dt.Columns.Add(dc1);                
                DataColumn dc2 = new DataColumn("jqty", typeof(double));
                dc2.DefaultValue = (double)(0);
                dt.Columns.Add(dc2);
            }

            if (_bStoreHouses)
            {
                InitStoreHouses();
                DataColumn dc;
                // One column per storehouse, numbered from 1: with three storehouses this adds
                // addstore_1, addstore_2 and addstore_3, each defaulting to 0.
                for (int iStores = 1; iStores <= m_dtStoreHouses.Rows.Count; iStores++)
                {
                    dc = new DataColumn("addstore_" + iStores.ToString(), typeof(double));
                    dc.DefaultValue = (double)(0);
                    dt.Columns.Add(dc);
                }

            }

            if (m_addLocalColumnsHandler != null)
            {
                m_addLocalColumnsHandler(dt);
            }

            var dr = dt.Rows[0];

            switch (_savemode)
            {
                case SaveMode.ADDNEW:
                case SaveMode.COPY:

                    // ADDNEW and COPY append the row. When it is the only row, it becomes the
                    // grid's selected item.
                    m_dtTable.ImportRow(dr);

                    if (m_dtTable.Rows.Count == 1)
                    {
                        m_dataGrid.SelectedItem = m_dataGrid.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    }

                    break;

                case SaveMode.EDIT:
                    // EDIT writes the fresh values over the matching row already in m_dtTable;
                    // save modes other than the three listed change nothing.
                    GVar.Db.DataRowOverwrite(dr, m_dtTable);
                    break;
            }
        }

        /// <summary>
        /// Builds the list query from _sqlSelect, the search condition and _sqlWhere, runs it,
        /// rebinds the grid and reselects previously chosen codes. Every condition piece is joined
        /// with a leading " AND", and the first four characters are cut off before "WHERE" is
        /// added, so _sqlWhere must start with " AND" (or be empty) for the SQL to be well-formed.
        /// </summary>
        public void RefreshSheetCommon(String _sqlSelect, string _sqlWhere, string _findWord, Fenvonix.UserControls.SearchLimitBox _searchLimitBox,
            bool isFirstQuery = false, string _orderBy = "", bool _IsAllowProdAddNew = false, string _FindSetupAdd = "",
            string sOldCodeKey = "", List<string> sOldCodeList = null, bool bOnlyCheckItem = false, bool _isIgnoreSpace = false,
            bool _isNoAliasUse = false,bool _isSpaceCut = false,bool _bFocustYn = true)
        {
            string sql;
            string sWhere = string.Empty;
            string codelist = string.Empty;

            // Joins the previous codes with commas for an IN list: ["10","12"] becomes "10,12".
            if (sOldCodeList != null)
            {
                foreach (string item in sOldCodeList)
                {
                    if (codelist != string.Empty)
                        codelist += ",";

                    codelist += item;
                }
            }
            
            sql = _sqlSelect;

            // The typed-word condition is skipped entirely in product add-new mode or when no
            // search field is chosen in the setup window.
            if (!_IsAllowProdAddNew)
            {
                if(_findWord != string.Empty && m_FindSetupWindow.SelCount() > 0)
                {
                    sWhere += " AND (" + m_FindSetupWindow.GetSQL(_findWord, _isIgnoreSpace,_isSpaceCut);
                    if (_findWord.Contains(@"\"))
                    {
                        // Only when the word contains a backslash, each run of eight backslashes
                        // in the condition is collapsed to four.
                        sWhere = sWhere.Replace("\\\\\\\\\\\\\\\\", "\\\\\\\\");
                    }
                    if (_FindSetupAdd != string.Empty)
                    {
                        sWhere += _FindSetupAdd;
                    }
                    sWhere += ")";
                    
                }
            }

            sWhere += _sqlWhere;

            // In check-only mode the query filters just by the previous codes and ignores both the
            // search and _sqlWhere. With no codes, the condition "= -1" is used in place of the IN
            // list.
            if(bOnlyCheckItem)
            {
                if (codelist != "")
                {
                    sql += string.Format(" WHERE {0} in ({1})"
                              , sOldCodeKey, codelist);
                }
                else
                {
                    sql += string.Format(" WHERE {0} = -1"
                                                    , sOldCodeKey);
                }
            }
            else if(!string.IsNullOrEmpty(sWhere))
            {
                // Example: sWhere " AND (name LIKE ...) AND a.use = 1" becomes " WHERE (name LIKE
                // ...) AND a.use = 1".
                sql += " WHERE" + sWhere.Substring(4);
            }

            if (_orderBy == string.Empty)
            {
                if (_isNoAliasUse)
                    sql += " ORDER BY 1";
                else
                    sql += " ORDER BY " + m_tblAlias + ".code";
            }
            else
            {
                sql += " ORDER BY " + _orderBy;
            }

            // The row limit applies only when a limit box is given and ticked.
            if (_searchLimitBox != null && _searchLimitBox.IsChecked)
                sql = GVar.Db.MakeSqlLimit(sql, _searchLimitBox.GetIntValue());

            if(m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(sql, true, false);

            if (m_addLocalColumnsHandler != null)
            {
                m_addLocalColumnsHandler(m_dtTable);
            }

            // The key is set after the local columns are added. DataSelectCommon's Rows.Find
            // depends on it.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] {m_dbObject.KeyField});
            m_dataGrid.ItemsSource = m_dtTable;

            if (codelist != string.Empty)
            {
                // Each previous code selects at most one row. A matched code is removed from the
                // caller's list, so the list only keeps codes that were not found. The break
                // leaves the foreach right after the removal.
                for (int i = 0; i < m_dtTable.Rows.Count; i++)
                {
                    foreach (string item in sOldCodeList)
                    {
                        if (m_dtTable.Rows[i]["code"].ToString().Equals(item))
                        {
                            m_dataGrid.SelectItem(i);
                            sOldCodeList.Remove(item);
                            break;
                        }
                    }
                }
            }

            // A zero result shows a short floating message unless this is the first query.
            // Otherwise the grid gets focus, unless _bFocustYn is false.
            if (m_dtTable.Rows.Count == 0)
            {
                if (!isFirstQuery)
                {
                    MjWpfForms.FloatMsg.Show("검색된 결과가 없습니다.", false, 1000);
                }
            }
            else
            {
                if(_bFocustYn)
                    m_dataGrid.View.Focus();
            }
        }

        /// <summary>
        /// dt에 custom query를 입력하여 조회 (부품창고조회 가능)
        /// </summary>
        public void RefreshSheetCommon(String _sql, bool isFirstQuery = false)
        {
            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = GVar.Db.GetDataTable(_sql, true, false);

            if (m_addLocalColumnsHandler != null)
            {
                m_addLocalColumnsHandler(m_dtTable);
            }

            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { m_dbObject.KeyField });
            m_dataGrid.ItemsSource = m_dtTable;

            if (m_dtTable.Rows.Count == 0)
            {
                if (!isFirstQuery)
                {
                    MjWpfForms.FloatMsg.Show("검색된 결과가 없습니다.", false, 1000);
                }
            }
            else
            {
                m_dataGrid.View.Focus();
            }
        }
        /// <summary>
        /// dt에 DataTable을 입력하여 조회 
        /// </summary>
        public void RefreshSheetCommon(DataTable _dtTable, bool isFirstQuery = false)
        {
            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }

            m_dtTable = _dtTable.Copy();

            if (m_addLocalColumnsHandler != null)
            {
                m_addLocalColumnsHandler(m_dtTable);
            }

            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { m_dbObject.KeyField });
            m_dataGrid.ItemsSource = m_dtTable;

            if (m_dtTable.Rows.Count == 0)
            {
                if (!isFirstQuery)
                {
                    MjWpfForms.FloatMsg.Show("검색된 결과가 없습니다.", false, 1000);
                }
            }
            else
            {
                m_dataGrid.View.Focus();
            }
        }

        /// <summary>
        /// Returns the first selected row, or null when nothing was confirmed; in multi-select mode
        /// the other rows are left out.
        /// </summary>
        public DataRow GetResultRowCommon()
        {
            if (SelectedDataTable != null && SelectedDataTable.Rows.Count > 0)
            {
                return SelectedDataTable.Rows[0];
            }

            return null;
        }

        /// <summary>
        /// Turns on multi-row selection with a checkbox column. The cast expects the grid's view to
        /// be a TableView and throws otherwise.
        /// </summary>
        public void InitMultiSelectGrid()
        {
            m_dataGrid.SelectionMode = MultiSelectMode.MultipleRow;
            ((TableView)m_dataGrid.View).ShowCheckBoxSelectorColumn = true;
        }

        /// <summary>
        /// Turns off multi-row selection and hides the checkbox column, so DataSelectCommon works
        /// from the focused row.
        /// </summary>
        public void InitOneSelectGrid()
        {
            m_dataGrid.SelectionMode = MultiSelectMode.None;
            ((TableView)m_dataGrid.View).RetainSelectionOnClickOutsideCheckBoxSelector = true;
            ((TableView)m_dataGrid.View).ShowCheckBoxSelectorColumn = false;
        }

        /// <summary>
        /// Loads the login user's office storehouses, ordered by code; the office code is inserted
        /// into the SQL text.
        /// </summary>
        private void InitStoreHouses()
        {
            string sql = string.Empty;
            
            sql = "";
            sql = "SELECT b.code, b.name";
            sql += " FROM office_x_storehouse AS a";
            sql += " INNER JOIN storehouses AS b ON a.scode = b.code";
            sql += " WHERE";
            sql += " a.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            sql += " ORDER BY b.code";

            m_dtStoreHouses = GVar.Db.GetDataTable(sql);

            
        }


    }

    /// <summary>
    /// Options the caller sets before FormShownCommon and DataSelectCommon read them: find text,
    /// multi-select, add-new modes and a preset result.
    /// </summary>
    public class FindWindowParamsBase
    {
        /// <summary>
        /// Same numbering as FindWindowHelper.FindResult (NONE 0 to SHOW_PRODADDNEW 5), which lets
        /// m_FindResultReturn be cast across.
        /// </summary>
        public enum FindResult
        {
            NONE, CLOSE, SELECTED, SHOW_DIALOG, SHOW_ADDNEW, SHOW_PRODADDNEW
        }

        /// <summary>
        /// Returned, after the cast, by FormShownCommon in the product window when
        /// m_FindResultReturnYn is true and nothing was found.
        /// </summary>
        public FindResult m_FindResultReturn;

        public string FindText { get; set; }
        ///<summary>
        ///<para>true 다중 선택 가능</para>
        ///<para>default false</para>
        ///</summary>
        public bool IsAllowMultiSelect { get; set; }
        ///<summary>
        ///<para>true 자료가 한건도 없을때 검색창을 띄우지 않고 바로 신규등록창을 띄움</para>
        ///<para>default false</para>
        ///</summary>
        public bool IsAllowAddNew { get; set; }
        ///<summary>
        ///<para>true 부품신규 등록 시 사용</para>
        ///<para>default false</para>
        ///</summary>
        public bool IsAllowProdAddNew { get; set; }
        /// <summary>
        /// <para>부품 신규 등록 시 창고수량을 보이기 하기 위한 테이블</para>
        /// </summary>
        public DataTable IsProdAddDtTable { get; set; }
        /// <summary>
        /// <para>부품 다중 검색 모드시 선택한 코드를 #으로 구분하여 저장하는 변수</para>
        /// </summary>
        public string ResultMutiCode { get; set; }

        /// <summary>
        /// <para>신규 등록창에서 멀티버튼만 사용하여 닫기</para>
        /// </summary>
        public bool IsMultiButtonOnly { get; set; }

        /// <summary>
        /// <para>호출타입 구분</para>
        /// </summary>
        public string sCallType { get; set; }
        /// <summary>
        /// <para>커스텀 코드</para>
        /// </summary>
        public string CustomExtra1 { get; set; }
        /// <summary>
        /// <para>커스텀 코드</para>
        /// </summary>
        public string CustomExtra2 { get; set; }
        /// <summary>
        /// <para>품번검색에서 모토 버튼 호출연부 </para>
        /// </summary>
        public bool IsMootoProdSerch { get; set; }
        /// <summary>
        /// <para>테마 변경</para>
        /// </summary>
        public string ThemeName { get; set; }
        /// <summary>
        /// <para>부품검색창에 단건만 검색하여 넘기기</para>
        /// </summary>
        public bool IsFindOneProd { get; set; }
        /// <summary>
        /// Only FindText is set here; every flag starts false and every other property starts null.
        /// </summary>
        public FindWindowParamsBase(string _findText = "", string _sErrorMessage = "")
        {
            FindText = _findText;
        }

        /// <summary>
        /// <para>코드 조회시 선택 창을 띄우지 않고 바로 선택한 값을 반환함</para>
        /// <para>파라미터 클래스에 값을 셋팅해주지 않으면 기본값 fale</para>
        /// <para>default false</para>
        /// </summary>
        public bool m_FindResultReturnYn { get; set; }
        /// <summary>
        /// <para>bool m_xxxxFind 메서드에만 사용가능하며 바로 _c코드를 찾아서 returen 값을 사용한다</para>
        /// <para>만약, 찾는 _c코드의 정보들이 여러개 일 경우에는 창을 띄워 자료를 보여준다</para>
        /// </summary>
        public bool IsFilterCCode { get; set; }


    }

    /// <summary>
    /// Joins two string values with one space: "Kim" and "Min" give "Kim Min". It returns null
    /// unless there are exactly two values and both are strings.
    /// </summary>
    public class FullNameConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 2 || !(values[0] is string) || !(values[1] is string))
            {
                return null;
            }

            return string.Format("{0} {1}", values[0], values[1]);
        }

        /// <summary>
        /// One-way only: any attempt to convert back throws NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
