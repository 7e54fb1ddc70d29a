/*
 * Implements an employee search-and-pick window built around a shared find helper, which runs
 * queries, fills the grid and returns the chosen rows to the caller. The constructor sets up the
 * parameters, per-user configuration, search-setup dialog and helper. Loading registers the
 * searchable columns and adjusts the controls. Once the window is rendered it runs a first query,
 * and the helper's verdict then decides whether to close, select, add or stay open. Query, add and
 * edit all build on the same SELECT text, and the office and hidden-row filters are appended to
 * it.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.UserControls;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class EmployeesFindWindow : Window, IFindWindow
    {
        /// <summary>
        /// Caller options; the constructor falls back to a fresh instance when it gets null or any
        /// other object type.
        /// </summary>
        public class Params : FindWindowParamsBase
        {
            public bool IsShowHiddenData { get; set; }
            /// <summary>
            /// Office filter: -1 turns the office filter off, a positive value filters on that
            /// office, and 0 or any other negative filters on the logged-in user's office.
            /// </summary>
            public int Ocode { get; set; }

            public Params(string _findText = "") : base(_findText)
            {
                IsShowHiddenData = false;
                Ocode = 0;
            }
        }

        private Params m_parms;

        private FindWindowHelper m_helper;
        private FindSetupWindow m_FindSetupWindow;

        private EmployeesTable m_dbObject;
        private IConfigManager m_cfgForm;
        private IConfigManager m_cfgGrid;

        /// <summary>
        /// Keys the form's configuration by the class name, then derives the grid configuration and
        /// the search-setup configuration from that form's ID. The search-setup key has
        /// "_FindSetup" appended to the ID.
        /// </summary>
        public EmployeesFindWindow(object _parms)
        {
            InitializeComponent();

            if (_parms == null ||
                !(_parms is Params))
            {
                m_parms = new Params();
            }
            else
            {
                m_parms = (Params)_parms;
            }

            var cfgKey = this.GetType().Name;

            m_dbObject = new EmployeesTable(GVar.Db);

            m_cfgForm = GMod.GetUserConfig(cfgKey, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_FindSetupWindow = new FindSetupWindow(GVar.Db.DataBaseKind, GMod.GetUserConfig(m_cfgForm.GetID() + "_FindSetup", 1));

            // The trailing "a" matches the employees table alias used in GetSqlSelect and in the
            // column names registered in InitControls.
            m_helper = new FindWindowHelper(this, dataGrid1, "사용자(직원)", m_dbObject,
                                                            m_FindSetupWindow, m_cfgForm, "a");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step or control setup fails, the window closes before any query
            // runs.
            if (!InitControls())
            {
                this.Close();
            }
        }

        private void InitSpread()
        {
            this.dataGrid1.SetMjStyle(this.m_cfgGrid, (Control)this);
            // Single-row grid mode is only set up when the caller did not allow multi-selection.
            if (!m_parms.IsAllowMultiSelect) m_helper.InitOneSelectGrid();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The first query runs before FormShownCommon, so the helper decides with the grid
            // already filled.
            RefreshSheet(true);

            switch (m_helper.FormShownCommon(m_parms))
            {
                case FindWindowHelper.FindResult.CLOSE:
                    this.Close();
                    break;
                case FindWindowHelper.FindResult.SELECTED:
                    DataSelect();
                    break;
                case FindWindowHelper.FindResult.SHOW_ADDNEW:
                    // Adding is only attempted for admin or office-admin users. Non-admins still
                    // fall through to Close, so this branch always ends with the window closed.
                    if (GVar.LoginUser.IsAdminOrOfficeAdmin && DataAdd())
                    {
                        DataSelect();
                    }
                    this.Close();
                    break;
                case FindWindowHelper.FindResult.SHOW_DIALOG:
                    break;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The owned search-setup window is closed first, then the shared closing step runs
            // with the form configuration, and the grid layout is saved last.
            m_FindSetupWindow.Close();

            GMod.WindowClosingCommon((Window)this, m_cfgForm);
            dataGrid1.MjSaveLayout();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2, F3 and F5 act only with no modifier keys held. They go through PerformClick so
            // each key takes the same path as clicking its button.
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
            DataEdit(dataGrid1.View.FocusedRowHandle);
        }

        private void btnFindSetup_Click(object sender, RoutedEventArgs e)
        {
            m_FindSetupWindow.ShowDialog((Control)btnFindSetup);
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click selects, and it goes through the Select button's
            // click path.
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }
            ControlsUtil.PerformClick(btnSelect);
        }

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnSelect);
                e.Handled = true;
            }
        }

        private void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }


        #region 

        // #. control의 설정과 초기값 설정

        private bool InitControls()
        {
            if (!GMod.WindowLoadedCommon((Window)this, m_cfgForm))
            {
                return false;
            }

            // Registers each searchable column with its display label and match operator. Code
            // uses Equal while the text columns use Like. LoadRecentSetting is called only after
            // every column has been added.
            m_FindSetupWindow.AddN("a.code", "코드", FindSetupWindow.OperatorType.Equal, true);
            m_FindSetupWindow.AddA("a.name", "성명", FindSetupWindow.OperatorType.Like, true);
            m_FindSetupWindow.AddA("a.empl_no", "사원번호", FindSetupWindow.OperatorType.Like, false);
            m_FindSetupWindow.AddA("a.telno", "전화번호", FindSetupWindow.OperatorType.Like, true);
            m_FindSetupWindow.AddA("a.hpno", "휴대전화", FindSetupWindow.OperatorType.Like, true);
            m_FindSetupWindow.AddA("a.addr_m", "주소", FindSetupWindow.OperatorType.Like, false);
            m_FindSetupWindow.AddA("a.addr_d", "번지", FindSetupWindow.OperatorType.Like, false);
            m_FindSetupWindow.AddA("a.remarks", "비고", FindSetupWindow.OperatorType.Like, false);
            m_FindSetupWindow.LoadRecentSetting();

            m_FindSetupWindow.Owner = this;
            
            txtFind.Text = m_parms.FindText;

            // Applies the saved result-limit setting before the grid style is set up.
            searchLimitBox.Setting(m_cfgForm);
            InitSpread();

            // Non-admin users lose the Add and Edit buttons. Their F2/F3 shortcuts still call
            // PerformClick on the collapsed buttons.
            if ( !GVar.LoginUser.IsAdminOrOfficeAdmin )
            {
                btnAdd.Visibility  = Visibility.Collapsed;
                btnEdit.Visibility = Visibility.Collapsed;
            }

            return true;
        }

        /// <summary>
        /// All three joins are INNER, so an employee row with no matching office, storehouse or
        /// authority group is never returned.
        /// </summary>
        private string GetSqlSelect()
        {
            string sql = string.Empty;
            sql += "SELECT a.*, ";
            sql += " b.comp_name AS oname, ";
            sql += " c.name AS sname, ";
            sql += " d.name AS auth_user_group_name ";
            sql += " FROM ";
            sql += " employees a";
            sql += " INNER JOIN offices b ON b.code = a.ocode ";
            sql += " INNER JOIN storehouses c ON c.code = a.scode";
            sql += " INNER JOIN authority_user_group d ON d.code = a.auth_group_code ";
            return sql;
        }

        /// <summary>
        /// Every fragment starts with " AND ". Example: with defaults (hidden off, Ocode 0) and a
        /// user in office 7, the clause is " AND a.hidden = 0 AND a.ocode = 7".
        /// </summary>
        private void RefreshSheet(bool _isFirstQuery = false)
        {
            string sqlWhere = string.Empty;

            if (!m_parms.IsShowHiddenData) sqlWhere += " AND a.hidden = 0";

            if ( m_parms.Ocode != -1 )
            {
                if( m_parms.Ocode > 0 )
                {
                    sqlWhere += " AND a.ocode = " + m_parms.Ocode.ToString();
                }
                else
                {
                    sqlWhere += " AND a.ocode = " + GVar.LoginUser.OfficeCode.ToString();
                }
            }

            m_helper.RefreshSheetCommon(GetSqlSelect(), sqlWhere, txtFind.Text, searchLimitBox, _isFirstQuery);
        }

        /// <summary>
        /// Re-reads a single row by code with the same SELECT, so an added or edited employee shows
        /// in the grid without a full requery.
        /// </summary>
        private void RefreshSheetRow(string _code, Fenvonix.SaveMode _savemode)
        {
            m_helper.RefreshSheetRowCommon(GetSqlSelect(), _code, _savemode, "", false, false, 1);
        }

        private bool DataSelect()
        {
            return m_helper.DataSelectCommon();
        }

        /// <summary>
        /// The save dialog gets this window's owner rather than this window. The grid is refreshed
        /// by the returned code only when the dialog result is true.
        /// </summary>
        private bool DataAdd()
        {
            var win = new EmployeesSaveWindow(SaveMode.ADDNEW, true);
            win.Owner = this.Owner;
            win.CallerHandler = new SaveWindowDelegate(SaveWindowHandler);
            if (win.ShowDialog() != true) return false;

            var code = win.Code;

            this.RefreshSheetRow(code, SaveMode.ADDNEW);

            return true; 
        }

        private bool DataEdit(int _rowHandle)
        {
            // A null key means no row is focused. The code "0" is rejected with an information
            // message and never reaches the save dialog.
            var code = m_helper.GetRowKey(_rowHandle);
            if (code == null)
            {
                MessageBox.Show("수정할 자료를 먼저 선택해주세요.");
                return false;
            }

            if ( "0".Equals(code) )
            {
                MsgBox.ShowInformation("[미지정]은 수정할 수 없습니다.");
                return false;
            }

            var win = new EmployeesSaveWindow(SaveMode.EDIT, true);
            win.Owner = this;
            win.Code = code;
            if (win.ShowDialog() != true) return false;

            // The row is refreshed only after the edit dialog returns true.
            this.RefreshSheetRow(code, SaveMode.EDIT);

            return true;
        }

        public DataRow GetResultRow()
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
        /// Handles callbacks from the add dialog. It ignores the passed save mode and always
        /// refreshes the row as ADDNEW.
        /// </summary>
        private void SaveWindowHandler(string _code, SaveMode _saveMode)
        {
            this.RefreshSheetRow(_code, SaveMode.ADDNEW);
        }

        private void visibleSetOfOfflineMode()
        {
            btnAdd.Visibility  = Visibility.Collapsed;
            btnEdit.Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
