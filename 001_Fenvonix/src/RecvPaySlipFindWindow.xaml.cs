/*
 * Lists receive records of one fixed deal type for the logged-in user's office and hands the row
 * the user picks back to the caller. The constructor builds the data object, per-user settings and
 * a find-setup window, then gives them to FindWindowHelper, which runs the queries and the
 * selection. Loading styles the grid, stretches the date range to whole months and registers the
 * search fields. The first query runs only after rendering. Buttons, keys and double clicks all
 * lead to RefreshSheet or DataSelect, and the result getters read the helper's state.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Fenvonix.BaseClasses;
using ZalneVia;
using MjWpfControls;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using MjWpfForms;

namespace Fenvonix
{
    public partial class RecvPaySlipFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Caller options for the search; the constructor starts with Ocode 0 and turns off adding
        /// new records.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public bool IsShowHiddenData { get; set; }
            public int Ocode { get; set; }
            
            public Params(string _findText = "")
                :base(_findText)
            {
                Ocode = 0;
                IsAllowAddNew = false;
            }
        }
        Params m_parms;

        FindWindowHelper m_helper;
        FindSetupWindow m_FindSetupWindow;

        RecvPayTable m_dbObject;        
        ZalneVia.IConfigManager m_cfgForm;
        ZalneVia.IConfigManager m_cfgGrid;

        public RecvPaySlipFindWindow(object _parms)
        {
            InitializeComponent();

            // A null argument or one of another type falls back to default Params, so the cast
            // below cannot fail.
            if (_parms == null || !(_parms is Params))
            {
                m_parms = new Params();
            }
            else
            {
                m_parms = (Params)_parms;
            }

            var sClassName = this.GetType().Name;
            m_dbObject = new RecvPayTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(sClassName, 1);
            // The grid settings are keyed by the form settings' ID, and the find-setup settings by
            // that ID plus a suffix, so each part is saved separately per user.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            // The alias passed last matches the alias of the receive table in GetSqlSelect.
            m_helper = new FindWindowHelper(this, dataGrid1, "상계", m_dbObject, m_FindSetupWindow, m_cfgForm, "m");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load check fails, the window closes and returns, so none of the setup
            // below runs.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            searchLimitBox.Setting(m_cfgForm);
            
            InitSpread();

            // Moves the start date to the first day of its month; for example, 17 March becomes
            // AddDays(1 - 17), which is 1 March.
            dtpDate.SelectedDate1 = dtpDate.SelectedDate1.AddDays(1 - dtpDate.SelectedDate1.Day);
            // Moves the end date to the last day of its month: for 17 March, AddMonths(1) gives 17
            // April, and subtracting 17 days gives 31 March.
            dtpDate.SelectedDate2 = dtpDate.SelectedDate2.AddMonths(1).AddDays(-dtpDate.SelectedDate2.AddMonths(1).Day);

            // The field names use the m and c aliases from GetSqlSelect. AddN adds an exact-match
            // field and AddA adds a Like field.
            m_FindSetupWindow.AddN("m.ccode", "거래처코드", FindSetupWindow.OperatorType.Equal, true);
            m_FindSetupWindow.AddA("c.comp_name", "거래처명", FindSetupWindow.OperatorType.Like, true);
            m_FindSetupWindow.AddA("c.comp_alias", "거래처약칭", FindSetupWindow.OperatorType.Like, true);

            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;
            txtFind.Text = m_parms.FindText;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.뷰어전용헤더있음_더블클릭으로선택, MjDataGrid.CustomSummaryType.Sum);

            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // The three money columns show the configured number of price decimals.
            dataGrid1.SetColumnTypeNumber("amount", GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("dc", GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
            dataGrid1.SetColumnTypeNumber("total", GVar.ConfigDB.OptPriceDecNum, false, false, true, false);
        }

        /// <summary>
        /// ContentRendered comes after Loaded, so the first query, flagged with true, runs on a
        /// styled grid with the adjusted dates.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            RefreshSheet(true);
            m_helper.FormShownCommon(m_parms);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The find-setup window has this window as its owner and is closed here along with it.
            m_FindSetupWindow.Close();
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only F5 with no modifier keys runs the query; F5 with a modifier passes through.
            if (e.Key == Key.F5 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                btnQuery.PerformClick();
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            btnSelect.PerformClick();
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In the grid, Enter selects the current row instead of its usual handling.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                btnSelect.PerformClick();
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                btnQuery.PerformClick();
            }
        }

        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        /// <summary>
        /// The result getters return whatever the helper kept from its last DataSelectCommon call.
        /// </summary>
        public System.Data.DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }

        public DataTable GetResultTable()
        {
            return m_helper.SelectedDataTable;
        }

        public string GetResultCallType()
        {
            return m_helper.CallType;
        }

        /// <summary>
        /// The inner joins drop receive rows that have no matching customer or no code_dictionary
        /// entry in category 6. The left joins keep rows with missing employee, card or bankbook
        /// links, leaving those names null.
        /// </summary>
        private string GetSqlSelect()
        {
            return " SELECT " +
                   " m.nidx, m.dealdate, m.ocode, m.ccode, c.comp_name, " +
                   " c.comp_alias, m.amount, m.dc, m.dealtype, d.name as dealtypename, " +
                   " m.fee, m.total, m.subcode, m.submemo, m.expiredate, " +
                   " m.charge_code, e3.name AS charge_name, " +
                   " m.remarks, m.dealidx, m.input_type, " +
                   " m.card_code, cc.name as card_name, " +
                   " m.bankbook_code, bb.name as bank_name, " +
                   " m.`savepoint`, " +
                   " m.usepoint, " +
                   " m.data_creator, " +
                   " m.data_updater, " +
                   " m.data_updated, m.data_created, m.userstype " +
                   " from receive as m " +
                   " INNER JOIN customers as c ON m.ccode = c.code " +
                   " INNER JOIN " + GMod.GetTransTable("code_dictionary") + " as d on (m.dealtype = d.code and d.cate_code = 6" + GMod.GetTransWhr("d") + ") " +
                   " LEFT JOIN employees as e3 ON m.charge_code = e3.code " +
                   " LEFT JOIN credit_card as cc on m.card_code = cc.nidx " +
                   " LEFT JOIN bankbook as bb on m.bankbook_code = bb.nidx ";
        }

        /// <summary>
        /// Each condition starts with " and" so the helper can append it to its own WHERE clause.
        /// The date picker text, the user's office code and the fixed deal type 4 are placed
        /// straight into the SQL.
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            string sWhere = String.Empty;
            sWhere += String.Format(" and m.dealdate between '{0}' and '{1}'", dtpDate.Text1, dtpDate.Text2);
            sWhere += String.Format(" AND m.ocode = {0}", GVar.LoginUser.OfficeCode);
            sWhere += String.Format(" AND m.dealtype = {0}", 4);

            m_helper.RefreshSheetCommon(GetSqlSelect(), sWhere, txtFind.Text, searchLimitBox, _isFirstQuery);
        }

        /// <summary>
        /// Reuses the same SELECT so that one refreshed row has the same columns as the full grid.
        /// </summary>
        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode);
        }
    }
}
