/*
 * Lists stored settings rows from a table given by the caller and returns the chosen row's
 * "settings" value. Enter, a left double-click or the Select button all go through DataSelect.
 * DataSelect reads the focused row, puts its value in ResultData and closes with DialogResult
 * true.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ZalneVia;
using MjWpfControls;

namespace Fenvonix
{
    public partial class SettingsRestoreWindow : Window
    {
        /// <summary>
        /// Starts empty and stays empty unless a row is selected, so closing without a choice
        /// returns an empty string.
        /// </summary>
        public string ResultData { get; private set; }
        DataTable m_dtTable = null;

        public SettingsRestoreWindow(DataTable _tbl)
        {
            InitializeComponent();
            m_dtTable = _tbl;
            ResultData = string.Empty;
        }
        #region << 1. 윈도우 이벤트 >>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitSpread();

            // 로딩
            dataGrid1.ItemsSource = m_dtTable;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        #endregion
        #region << 9.  Spread Init>>
        private void InitSpread()
        {
        }


        #endregion

        #region << 11  Spread event>>

        //선택 버튼 이벤트
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DataSelect();
        }

        //종료 버튼 이벤트
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void dataview_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only the left button selects. Other buttons keep their default grid behavior.
            if (e.ChangedButton != MouseButton.Left)
                return;
            Modules.ControlsUtil.PerformClick(btnSelect);
        }

        #endregion

        private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The key is marked handled before the click, so the grid does not also act on
                // Enter, for example by moving to the next row.
                e.Handled = true;
                Modules.ControlsUtil.PerformClick(btnSelect);
            }
        }

        private void DataSelect()
        {
            int n = dataview.FocusedRowHandle;
            // A negative handle means no data row is focused, for example in an empty grid. The
            // window stays open.
            if (n < 0)
            {
                System.Windows.MessageBox.Show("선택된 자료가 없습니다.");
                return;
            }
            DataRowView drv = dataGrid1.GetRow(n) as DataRowView;
            if (drv == null)
            {
                System.Windows.MessageBox.Show("선택된 자료가 없습니다.");
                return;
            }
            // The table must contain a "settings" column. A DBNull value converts to an empty
            // string.
            ResultData = drv.Row["settings"].ToString();

            this.DialogResult = true;
        }
    }
}
