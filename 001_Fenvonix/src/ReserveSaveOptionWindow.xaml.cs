/*
 * Shows the reservation save option dialog. It holds check boxes for which entry fields the Tab
 * key stops on, a grid of per-column tab stops, and several search and customer switches, each
 * read from and written to config through an OptionWindowHelper. On load, the common window check
 * must pass before the tab-stop table is built and settings are read. Save or F2 writes every
 * setting, but only when at least one differs from its loaded value. Closing with unsaved edits
 * asks for confirmation.
 */
using System.Windows;
using System.Windows.Input;
using ZalneVia;
using System.Data;
using MjWpfForms;
using Fenvonix.Modules;
using System.ComponentModel;
using Fenvonix.BaseClasses;

namespace Fenvonix
{
    public partial class ReserveSaveOptionWindow : Window
    {
        private OptionWindowHelper m_helper;
        private IConfigManager m_cfgForm;
        private BizMode m_bizMode;

        /// <summary>
        /// Backs dataGrid1's column tab-stop settings and stays null until InitControls runs, which
        /// Window_Closing depends on.
        /// </summary>
        private DataTable m_dtTableTabStop;

        private IConfigManager m_cfgGrid;

        public ReserveSaveOptionWindow(IConfigManager _cfgForm)
        {
            InitializeComponent();

            m_helper = new OptionWindowHelper(_cfgForm);

            m_cfgForm = _cfgForm;
            m_bizMode = BizMode.SALE;

            // Grid config is looked up by this window's class name, so renaming the class changes
            // which stored config is used.
            m_cfgGrid = GMod.GetUserGridConfig(this.GetType().Name);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load check fails, the window closes before InitControls, leaving
            // m_dtTableTabStop null.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            InitControls();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The null check covers a window closed from Window_Loaded before the table existed,
            // since IsChanged reads Rows[0] and would throw; DialogResult true means a save is
            // closing the window.
            if (this.DialogResult != true && m_dtTableTabStop != null && IsChanged() && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "", false) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // A bare F2 saves through PerformClick, so the no-change check and save path are
                // the same as clicking.
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
                return;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsChanged())
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.", "");
                return;
            }

            if (!SaveSettings()) return;

            FloatMsg.Show("자료가 저장되었습니다.", Owner);

            // Setting DialogResult closes the dialog, and Window_Closing then skips the prompt
            // because the result is true.
            this.DialogResult = true;
        }

        private bool InitControls()
        {
            // 순차입력 테이블
            m_dtTableTabStop = new DataTable();
            // The helper sets up the grid and this table first, because LoadSettingColumnTabStop
            // fills the same table and grid just after.
            m_helper.InitColumnTabStop(dataGrid1, m_dtTableTabStop);

            LoadSettings();
            return true;
        }

        private void LoadSettings()
        {
            m_helper.LoadSettingCheckBox(chkTabStop_ReserveDate, "TabStop_예약일자", false);
            m_helper.LoadSettingCheckBox(chkTabStop_StartTime, "TabStop_예약시작시간", false);
            m_helper.LoadSettingCheckBox(chkTabStop_EndTime, "TabStop_예약종료시간", false);
            m_helper.LoadSettingCheckBox(chkTabStop_Remarks, "TabStop_비고", false);
            // The last argument is a semicolon-separated list of column names passed as-is to the
            // helper; the key matches the one SaveSettingColumnTabStop writes.
            m_helper.LoadSettingColumnTabStop(dataGrid1, m_dtTableTabStop, "MainGrid_TabStop", "fix_name;gong_amt");

            m_helper.LoadSettingCheckBox(chkFindKeepCust, "전표검색거래처유지", false);
            // This box passes true where every other box here passes false.
            m_helper.LoadSettingCheckBox(chkCustClear, "거래처변경시_새전표", true);
            m_helper.LoadSettingCheckBox(chkExportSelRows, "선택자료만일괄정비", false);
            m_helper.LoadSettingCheckBox(chkPNameAlert, "예약정비중복알림", false);
            m_helper.LoadSettingCheckBox(chkKeepFindWin, "검색창유지", false);
        }

        private bool IsChanged()
        {
            if ((bool)chkTabStop_ReserveDate.Tag != chkTabStop_ReserveDate.IsChecked)
                return true;
            if ((bool)chkTabStop_StartTime.Tag != chkTabStop_StartTime.IsChecked)
                return true;
            if ((bool)chkTabStop_EndTime.Tag != chkTabStop_EndTime.IsChecked)
                return true;
            if ((bool)chkTabStop_Remarks.Tag != chkTabStop_Remarks.IsChecked)
                return true;
            // Tab-stop edits are detected only through the first row's RowState becoming Modified,
            // so the table must hold at least one row when this runs.
            if (m_dtTableTabStop.Rows[0].RowState == DataRowState.Modified)
                return true;
            if ((bool)chkCustClear.Tag != chkCustClear.IsChecked)
                return true;
            if ((bool)chkFindKeepCust.Tag != chkFindKeepCust.IsChecked)
                return true;
            if ((bool)chkKeepFindWin.Tag != chkKeepFindWin.IsChecked)
                return true;

            if ((bool)chkExportSelRows.Tag != chkExportSelRows.IsChecked)
                return true;
            if ((bool)chkPNameAlert.Tag != chkPNameAlert.IsChecked)
                return true;
            return false;
        }

        private bool IsValid()
        {            
            return true;
        }

        private bool SaveSettings()
        {
            // Returning false here makes btnSave_Click stop before the saved message and before
            // closing.
            if (!IsValid()) return false;

            m_helper.SaveSettingCheckBox(chkTabStop_ReserveDate, "TabStop_예약일자");
            m_helper.SaveSettingCheckBox(chkTabStop_StartTime, "TabStop_예약시작시간");
            m_helper.SaveSettingCheckBox(chkTabStop_EndTime, "TabStop_예약종료시간");
            m_helper.SaveSettingCheckBox(chkTabStop_Remarks, "TabStop_비고");
            // Saved from the table rather than the grid, under the same key LoadSettings reads.
            m_helper.SaveSettingColumnTabStop(m_dtTableTabStop, "MainGrid_TabStop");

            m_helper.SaveSettingCheckBox(chkCustClear, "거래처변경시_새전표");
            m_helper.SaveSettingCheckBox(chkFindKeepCust, "전표검색거래처유지");
            m_helper.SaveSettingCheckBox(chkKeepFindWin, "검색창유지");
            m_helper.SaveSettingCheckBox(chkExportSelRows, "선택자료만일괄정비");
            m_helper.SaveSettingCheckBox(chkPNameAlert, "예약정비중복알림");
            return true;
        }
    }
}
