/*
 * Shows credit card records from the credit_card table in a searchable grid so a caller can pick
 * one, and lets the user add or edit cards through dialogs along the way. The constructor builds
 * the options, the config managers, the search-setup window and a FindWindowHelper, and most later
 * work is handed to that helper. Window_Loaded registers the searchable columns and styles the
 * window. Window_ContentRendered runs the first query and then acts on the helper's FindResult.
 * After the window closes, the caller reads the chosen row, table or call type through the three
 * public Get methods.
 */
using System;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.Modules;
using Fenvonix.DbObject;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using DevExpress.Xpf.Grid;

namespace Fenvonix
{
    /// <summary>
    /// CreditCardFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CreditCardFindWindow : Window, BaseClasses.IFindWindow
    {
        /// <summary>
        /// Caller options for the window. The defaults are BUY mode, office code 0, adding allowed
        /// and single selection.
        /// </summary>
        public class Params : BaseClasses.FindWindowParamsBase
        {
            public bool IsShowHiddenData { get; set; }
            public BizMode BizMode { get; set; }
            public int Ocode { get; set; }

            public Params(string _findText = "")
                : base(_findText, "")
            {
                this.BizMode = BizMode.BUY;
                // An Ocode of 0 or below makes RefreshSheet filter by the logged-in user's office
                // instead.
                Ocode = 0;
                IsAllowAddNew = true;
                IsAllowMultiSelect = false;
            }
        }

        Params m_parms;
        BaseClasses.FindWindowHelper m_helper;

        FindSetupWindow m_FindSetupWindow;
        CreditCardTable m_dbObject;
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        
        #region Window_Loaded

        public CreditCardFindWindow(object _parms)
        {
            InitializeComponent();

            // A null argument, or one of any other type such as a plain string, is replaced by
            // default Params with empty find text, so m_parms is never null.
            if (_parms == null || _parms is Params == false)
                m_parms = new Params("");
            else
                m_parms = (Params)_parms;

            // The type name is the config key. The grid config and the search-setup config both
            // hang off the form config's ID, the latter with a "_FindSetup" suffix.
            string formKey = this.GetType().Name;
            m_dbObject = new CreditCardTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(formKey, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));
            // The helper takes m_dbObject, m_FindSetupWindow and m_cfgForm, so it must be built
            // after them. The trailing "a" matches the table alias used in GetSqlSelect.
            m_helper = new BaseClasses.FindWindowHelper(this, dataGrid1,
                "신용카드",
                m_dbObject,
                m_FindSetupWindow,
                m_cfgForm,
                "a");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load check fails, the window closes before any search column or grid
            // style is set up.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }
            searchLimitBox.Setting(m_cfgForm);
            InitSpread();

            // Every column name carries the alias "a" so it fits the query from GetSqlSelect. The
            // columns are added before LoadRecentSetting runs.
            m_FindSetupWindow.AddN("a.nidx", "코드", FindSetupWindow.OperatorType.equal, false);
            m_FindSetupWindow.AddA("a.name", "카드명", FindSetupWindow.OperatorType.equal_or_contain, true);
            m_FindSetupWindow.AddA("a.cardnumber", "카드번호", FindSetupWindow.OperatorType.equal_or_contain, true);
            m_FindSetupWindow.AddN("a.fee", "수수료율", FindSetupWindow.OperatorType.equal_or_contain, true);
            m_FindSetupWindow.AddN("a.setday", "결제일수", FindSetupWindow.OperatorType.equal_or_contain, true);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.equal_or_contain, true);

            m_FindSetupWindow.LoadRecentSetting();
            m_FindSetupWindow.Owner = this;
            this.txtFind.Text = m_parms.FindText;

            // Only BUY gets the BUY background. Every other mode falls through to the SALE
            // background.
            if (m_parms.BizMode == BizMode.BUY)
                ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.BUY);
            else
                ControlsUtil.SetDocumentPanelBackground(backPanel, BizMode.SALE);

            // Multi-select switches the grid to multiple rows and shows a 30-wide checkbox
            // selector column.
            if (m_parms.IsAllowMultiSelect)
            {
                dataGrid1.SelectionMode = MultiSelectMode.MultipleRow;
                dataview.CheckBoxSelectorColumnWidth = 30;
                dataview.ShowCheckBoxSelectorColumn = true;
            }
        }
        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.UserControl, MjDataGrid.CustomSummaryType.NONE, true);

            // The creator and updater combo columns each get their own item list from
            // EmployeesTable.
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The grid is filled before the helper's decision, so a SELECTED result is handled
            // with the rows this query loaded.
            RefreshSheet(true);

            switch (m_helper.FormShownCommon(m_parms))
            {
                case BaseClasses.FindWindowHelper.FindResult.CLOSE:
                    Close();
                    return;

                case BaseClasses.FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    return;

                case BaseClasses.FindWindowHelper.FindResult.SHOW_ADDNEW:
                    // Adding from here requires INPUT authority on "CreditCardManageUC". Without
                    // it the window closes. Otherwise a saved card is selected, and the window
                    // closes whether or not the dialog was saved.
                    if (GVar.Auth.CheckAuth("CreditCardManageUC", AuthorityType.INPUT, false, true) == false)
                    {
                        Close();
                        return;
                    }
                    if (DataAdd())
                        DataSelect();
                    Close();
                    return;
            }
            // The search box is focused only when the config turns the default cursor on and its
            // position is 0. Missing values read as false and 0.
            if (Boolean.Parse(m_cfgForm.GetValue("기본커서사용여부", false.ToString())) && GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0")) == 0)
            {
                this.txtFind.Focus();
            }
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes the owned search-setup window, then saves the common window state and the
            // grid layout.
            m_FindSetupWindow.Close();
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each shortcut works only with no modifier keys: Esc closes, F2 adds, F3 edits and F5
            // queries. Each one goes through PerformClick, so it reaches the same handler as
            // clicking the button.
            switch (e.Key)
            {
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(this.btnClose);
                    e.Handled = true;
                    break;

                case Key.F2:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(this.btnAdd);
                    e.Handled = true;
                    break;

                case Key.F3:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(this.btnEdit);
                    e.Handled = true;
                    break;

                case Key.F5:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                        break;
                    ControlsUtil.PerformClick(this.btnQuery);
                    e.Handled = true;
                    break;
            }
        }
        #endregion

        #region 버튼 클릭
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet(false);
        }
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edits the focused row. DataEdit shows a message when that row has no key.
            DataEdit(dataGrid1.View.FocusedRowHandle);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(this.btnFindSetup, HorizontalAlignment.Center);
        }
        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;
            ControlsUtil.PerformClick(this.btnSelect);
        }
        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter is marked handled before the click, so the grid does not also act on it.
                e.Handled = true;                
                ControlsUtil.PerformClick(this.btnSelect);
            }
        }
        #endregion

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            ControlsUtil.PerformClick(btnQuery);
            e.Handled = true;
        }

        private string GetSqlSelect()
        {
            // Returns a query with no WHERE, because RefreshSheet's filter pieces each start with
            // " AND". A biztype of 0 gets one label and any other value gets the other. The fee
            // shows four decimals plus a percent sign, so 2.5 displays as "2.5000%".
            return @" select " +
                   @" a.nidx,  " +
                   @" case when a.biztype = 0 then '지불' else '입금' end as bizname, " +
                   @" a.name, " +
                   @" a.cardnumber, " +
                   @" CONCAT(FORMAT(a.fee,4),'%') as fee," +
                   @" a.setday, " +
                   @" a.remarks, " +
                   @" a.hidden, " +
                   @" a.data_created, " +
                   @" a.data_creator, " +
                   @" a.data_updated, " +
                   @" a.data_updater " +
                   @" from  " +
                   @" credit_card as a  ";
        }
        /// <summary>
        /// With defaults and a login office of 3, addWhere becomes " AND a.hidden = 0 AND a.ocode =
        /// 3 AND a.biztype &lt;&gt; " followed by the integer value of BizMode.SALE.
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            string addWhere = string.Empty;
            if (m_parms.IsShowHiddenData == false) addWhere += " AND a.hidden = 0";
            if (m_parms.Ocode > 0)
                addWhere += " AND a.ocode = " + m_parms.Ocode.ToString();
            else
                addWhere += " AND a.ocode = " + GVar.LoginUser.OfficeCode.ToString();
            // BUY mode drops SALE rows and SALE mode drops BUY rows. Any other mode adds no
            // biztype filter.
            if (m_parms.BizMode == BizMode.BUY)
                addWhere += string.Format(" AND a.biztype <> {0}", (int)BizMode.SALE);
            else if (m_parms.BizMode == BizMode.SALE)
                addWhere += string.Format(" AND a.biztype <> {0}", (int)BizMode.BUY);

            // A missing config value reads as "False", so blanks count in the search unless the
            // user enables the option.
            bool ignoreBlank = Boolean.Parse(m_cfgForm.GetValue("검색시공백무시", "False"));

            // a.nidx is passed as the key column, the same key GetRowKey and RefreshSheetRow use.
            m_helper.RefreshSheetCommon(GetSqlSelect(), addWhere, txtFind.Text, searchLimitBox, _isFirstQuery, "a.nidx", false, "", "", null, false, ignoreBlank, false, false, true);
        }

        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reloads only the single saved row, by its nidx code, instead of re-running the whole
            // query.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode, "a.nidx", false, false, 1);
        }

        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        private bool DataAdd()
        {
            // The new card always uses the login office, not m_parms.Ocode. The name field is
            // prefilled with the caller's find text.
            int ocode = GVar.LoginUser.OfficeCode;

            var win = new CreditCardSaveWindow(SaveMode.ADDNEW, ocode);
            win.Owner = this;
            win.BizType = m_parms.BizMode;
            win.txtName.Text = m_parms.FindText;
            // A cancelled or closed dialog returns false and leaves the grid unchanged.
            if (win.ShowDialog() != true)
                return false;

            string code = win.Code;
            RefreshSheetRow(code, SaveMode.ADDNEW);

            return true;
        }

        private bool DataEdit(int _rowHandle)
        {
            // GetRowKey returns null when the handle points at no data row, for example when
            // nothing is focused.
            string code = m_helper.GetRowKey(_rowHandle);
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            int ocode = GVar.LoginUser.OfficeCode;

            var win = new CreditCardSaveWindow(SaveMode.EDIT, ocode);
            win.Owner = this;
            win.Code = code;
            if (win.ShowDialog() != true)
                return false;

            RefreshSheetRow(code, SaveMode.EDIT);

            return true;
        }

        public DataRow GetResultRow()
        {
            // Read by the caller after the window closes, through the IFindWindow interface.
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

        private void cmbCreditCard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the first selection, which removes no items, and any change while the list is
            // empty.
            if (e.RemovedItems.Count == 0)
                return;
            if (cmbCreditCard.Items.Count == 0)
                return;

            // Stores the chosen value in the form config. Without one, the value already stored is
            // kept, with "-1" when none exists.
            if (cmbCreditCard.SelectedValue != null)
                m_cfgForm.SetValue("cmbCreditCard", cmbCreditCard.SelectedValue.ToString());
            else
                m_cfgForm.SetValue("cmbCreditCard", m_cfgForm.GetValue("cmbCreditCard", "-1"));

            // Raising Click on btnQuery re-runs the query with the new choice.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            var win = new CreditCardFindOptionWindow(m_cfgForm);
            win.Owner = this;
            if (win.ShowDialog() != true)
                return;
            // After the option dialog is confirmed, the search limit is read again from the config
            // the dialog was given.
            searchLimitBox.Setting(m_cfgForm);
        }
    }
}
