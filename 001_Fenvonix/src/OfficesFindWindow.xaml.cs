/*
 * A lookup window for offices: it lists rows from the offices table and hands the chosen row or
 * rows back to the caller through the IFindWindow methods. The constructor picks the parameters,
 * builds the table object, the user configs, the find-setup window and a shared helper. On Loaded
 * the grid and the search fields are set up, and on ContentRendered the first query runs. Each
 * query is a select from GetSqlSelect plus filters from RefreshSheet, run by the helper. Add and
 * edit open OfficesSaveWindow and then refresh only the affected row.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfForms;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    /// <summary>
    /// OfficesFindWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OfficesFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Query filters passed in by the caller; FindText and IsAllowMultiSelect come from the
        /// base class.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public Params(string _findText = "")
                : base(_findText, "")
            {
            }

            /// <summary>
            /// When false, RefreshSheet adds the filter a.hidden = 0.
            /// </summary>
            public bool IsShowHiddenData { get; set; }
            /// <summary>
            /// Takes effect only when GVar.ConfigDB.AddonOfficesDirector is also true; the list is
            /// then limited to a.officestype = 1.
            /// </summary>
            public bool IsAgencyYn { get; set; }
            /// <summary>
            /// Drives both the join in GetSqlSelect and the c.ocode filter in RefreshSheet, which
            /// refers to alias c, so the two must stay in step.
            /// </summary>
            public bool IsOfficeXOffice { get; set; }
        }

        Params m_parms;

        FindWindowHelper m_helper;

        /// <summary>
        /// Created in the constructor, but its search fields are added only in Window_Loaded; it is
        /// closed in Window_Closing.
        /// </summary>
        FindSetupWindow m_FindSetupWindow;

        OfficesTable m_dbObject;

        /// <summary>
        /// The form config is keyed by the class name, and the grid and find-setup configs are
        /// keyed by this config's ID.
        /// </summary>
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;

        public OfficesFindWindow(object _parms)
        {
            InitializeComponent();

            // 매개변수 초기화
            if (_parms == null || !(_parms is Params))
            {
                m_parms = new Params();
            }
            else
            {
                m_parms = (Params)_parms;
            }

            var formName = this.GetType().Name;

            m_dbObject = new OfficesTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(formName);

            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // The find-setup config key is the form config ID followed by "_FindSetup".
            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup"));

            // Must run last, because the helper is given the grid, the table object, the setup
            // window and the config built above.
            m_helper = new FindWindowHelper(this, dataGrid1, "사업장", m_dbObject, m_FindSetupWindow, m_cfgForm);
        }

        #region Event Handler

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step fails, the window closes before the grid or the search
            // fields are set up.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            searchLimitBox.Setting(m_cfgForm);

            InitSpread();

            // Columns are registered before LoadRecentSetting so that the saved setup can refer to
            // them: the code matches exactly, and the two name columns match by containment.
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.Equals, false);
            m_FindSetupWindow.AddA("a.comp_name", "상호명", FindSetupWindow.OperatorType.Contain, true);
            m_FindSetupWindow.AddA("a.ceo_name", "대표자명", FindSetupWindow.OperatorType.Contain, true);

            m_FindSetupWindow.LoadRecentSetting();

            m_FindSetupWindow.Owner = this;

            // Filled here so that the first query in Window_ContentRendered already searches with
            // the caller's text.
            this.txtFind.Text = m_parms.FindText;
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);
            cmbColDataCreator.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);
            cmbColDataUpdater.ItemsSource = EmployeesTable.GetGridComboBoxItems(GVar.Db);

            // The caller's IsAllowMultiSelect chooses the grid's selection mode.
            if (m_parms.IsAllowMultiSelect)
            {
                m_helper.InitMultiSelectGrid();
            }
            else
            {
                m_helper.InitOneSelectGrid();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs with _isFirstQuery true before the helper decides how the
            // window proceeds.
            RefreshSheet(true);

            // CLOSE closes at once and SELECTED selects. SHOW_ADDNEW opens the add dialog, selects
            // the new row only if it was saved, and closes either way. Any other result falls
            // through to the focus setup.
            switch (m_helper.FormShownCommon(m_parms))
            {
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    return;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    return;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    if (DataAdd())
                    {
                        DataSelect();
                    }
                    this.Close();
                    return;
            }

            // 기본 커서를 텍스트박스에 위치시키도록 설정
            if (bool.Parse(m_cfgForm.GetValue("기본커서사용여부", false.ToString())) && GMod.ConvertToInt(m_cfgForm.GetValue("기본커서위치", "0")) == 0)
            {
                txtFind.Focus();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The setup window is closed, then the common closing step runs with the form config,
            // then the grid layout is saved.
            m_FindSetupWindow.Close();
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only with no modifier held: F2 add, F3 edit, F5 query, Esc close. Each
            // one goes through its button's click, so it follows the same path as the mouse.
            switch (e.Key)
            {
                case Key.F2:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnAdd);
                        e.Handled = true;
                    }
                    break;
                case Key.F3:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnEdit);
                        e.Handled = true;
                    }
                    break;
                case Key.F5:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnClose);
                        e.Handled = true;
                    }
                    break;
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

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataAdd();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            this.DataEdit(dataGrid1.View.FocusedRowHandle);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog(btnFindSetup);
        }

        private void dataview_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects a row.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            ControlsUtil.PerformClick(this.btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Handled is set before the click so that the grid does not also process Enter.
                e.Handled = true;
                ControlsUtil.PerformClick(btnSelect);
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }

        #endregion


        private string GetSqlSelect()
        {
            // The inner join drops any office whose office_cate_code has no office_category row.
            // With IsOfficeXOffice set, the join to office_x_office is appended.
            string sqlFrom = "SELECT a.*, b.name AS cate_name FROM offices AS a INNER JOIN office_category b ON b.code = a.office_cate_code";
            if (m_parms.IsOfficeXOffice)
            {
                sqlFrom += " INNER JOIN office_x_office AS c " +
                           "  ON a.code = c.sub_ocode ";
            }
            return sqlFrom;
        }

        private void RefreshSheet(bool _isFirstQuery = false)
        {
            // Each filter starts with " AND ", so the helper receives a fragment to append. With
            // default params and a login office code of 12 but IsOfficeXOffice set, it is " AND
            // a.hidden = 0 AND c.ocode = 12".
            string sqlWhere = string.Empty;

            if (!this.m_parms.IsShowHiddenData)
            {
                sqlWhere += " AND a.hidden = 0";
            }

            if(m_parms.IsAgencyYn && GVar.ConfigDB.AddonOfficesDirector)
            {
                sqlWhere += " AND a.officestype = 1";
            }

            if (m_parms.IsOfficeXOffice)
            {
                sqlWhere += " AND c.ocode = " + GVar.LoginUser.OfficeCode;
            }

            // Read on every query, with "False" as the default, so a change in the option window
            // applies to the next search.
            bool isIgnoreSpace = bool.Parse(m_cfgForm.GetValue("검색시공백무시", "False"));
            m_helper.RefreshSheetCommon(GetSqlSelect(), sqlWhere, txtFind.Text, searchLimitBox, _isFirstQuery, "", false, "", "", null, false, isIgnoreSpace);
        }

        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            // Reuses the same select, so a refreshed row has the joined cate_name column like the
            // rest of the grid.
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode, "");
        }

        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        private bool DataAdd()
        {
            OfficesSaveWindow frmSaveWindow = new OfficesSaveWindow(SaveMode.ADDNEW);
            frmSaveWindow.Owner = this;
            // The add dialog is prefilled with the current search text; a cancelled dialog returns
            // false and leaves the grid untouched.
            frmSaveWindow.AddNewDefaultText = this.txtFind.Text;
            if (frmSaveWindow.ShowDialog() != true)
            {
                return false;
            }

            RefreshSheetRow(frmSaveWindow.Code, SaveMode.ADDNEW); // 마지막에 추가한 행이 포커스되도록

            return true;
        }

        private bool DataEdit(int _rowHandle)
        {
            // A null key means no row is focused; the user is told and nothing opens.
            string code = m_helper.GetRowKey(_rowHandle);

            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            OfficesSaveWindow frmSaveWindow = new OfficesSaveWindow(SaveMode.EDIT);
            frmSaveWindow.Owner = this;
            frmSaveWindow.Code = code;
            // The row is refreshed only when the dialog returns true.
            if (frmSaveWindow.ShowDialog() != true)
            {
                return false;
            }
            RefreshSheetRow(code, SaveMode.EDIT);

            return true;
        }

        #region MiddleLayer

        /// <summary>
        /// Read by the caller after the window closes; the helper holds the selection.
        /// </summary>
        public DataRow GetResultRow()
        {
            return m_helper.GetResultRowCommon();
        }

        /// <summary>
        /// Returns the helper's selected table, the result form that suits multi-select.
        /// </summary>
        public DataTable GetResultTable()
        {
            return m_helper.SelectedDataTable;
        }

        public string GetResultCallType()
        {
            return m_helper.CallType;
        }

        private void visibleSetOfOfflineMode()
        {
            btnAdd.Visibility = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;
        }
        #endregion

        private void btnOption_Click(object sender, RoutedEventArgs e)
        {

            OfficesFindOptionWindow frmOptionWindow = new OfficesFindOptionWindow(m_cfgForm);
            frmOptionWindow.Owner = this;
            // Only on OK does the search-limit box re-read the form config; on cancel or close
            // nothing is reloaded.
            bool? result = frmOptionWindow.ShowDialog();

            if (result != true)
            {
                return;
            }

            searchLimitBox.Setting(m_cfgForm);
        }
    }
}
