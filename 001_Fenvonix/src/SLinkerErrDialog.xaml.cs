/*
 * Shows a list of per-item results in a grid for the caller to review, with a total message under
 * it. The caller builds the dialog with a numeric type, fills m_dtTable and m_TotalMsg, then shows
 * it. On load, the stored form and grid settings are applied, the first column's header is picked
 * from the type, and the table is bound. Closing saves the window state and the grid layout.
 */
using System.Windows;
using System.Data;
using MjWpfControls;
using ZalneVia;
using DevExpress.Xpf.Grid;
using System.ComponentModel;

namespace Fenvonix
{
    public partial class SLinkerErrDialog : Window
    {
        /// <summary>
        /// Form settings are keyed by the class name. Grid settings are keyed by the form settings'
        /// ID, so both follow the same window.
        /// </summary>
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        /// <summary>
        /// Bound only once, in Window_Loaded. It must be assigned before the window is shown,
        /// because a later assignment is not pushed to the grid.
        /// </summary>
        public DataTable m_dtTable { get; set; }
        public string m_TotalMsg { get; set; }

        /// <summary>
        /// The code handles values 0 to 19. Any other value keeps the column header defined in
        /// XAML.
        /// </summary>
        public int m_iDialogType = 0; //0:샵링커 주문번호 1:천년 부품코드

        /// <summary>m_iDialogType 값 (예약번호 = 19)</summary>
        public enum TableType
        {
            RESERVEOVERHEADER = 19,
        }

        public SLinkerErrDialog(int _iDialogType = 0)
        {
            InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            // This depends on m_cfgForm, so the two lookups must stay in this order.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_iDialogType = _iDialogType;
            // It is reset here, so a table set through the property after construction is the one
            // that gets displayed.
            m_dtTable = null;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the common load step reports failure, the window closes before the grid is set up
            // or bound.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            // Styling and headers are set before binding, so the data is drawn with the final
            // column setup.
            InitSpread();
            RefreshSheet();

            btnSelect.Focus();
        }

        private void InitSpread()
        {
            MjDataGridStyleBuilder _sbl = new MjDataGridStyleBuilder();
            _sbl.DefaultRowHeight = 50;
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.CUSTOMER,
                                                            _sbl, true);

            // Only col_midx changes with the type, except type 13, which also renames col_msg.
            // Types 3 and 10 give the same header.
            if (m_iDialogType == 0)
            {
                col_midx.Header = "샵링커 주문번호";
            }
            else if (m_iDialogType == 1)
            {
                col_midx.Header = "천년 부품코드";
            }
            else if (m_iDialogType == 2)
            {
                col_midx.Header = "승인번호";
            }
            else if (m_iDialogType == 3)
            {
                col_midx.Header = "주문번호";
            }
            else if (m_iDialogType == 4)
            {
                col_midx.Header = "부품정보";
            }
            else if (m_iDialogType == 5)
            {
                col_midx.Header = "포장LOT번호";
            }
            else if (m_iDialogType == 6)
            {
                col_midx.Header = "관리번호";
            }
            else if (m_iDialogType == 7)
            {
                col_midx.Header = "위치";
            }
            else if (m_iDialogType == 8)
            {
                col_midx.Header = "정비번호";
            }
            else if (m_iDialogType == 9)
            {
                col_midx.Header = "대기송장번호";
            }
            else if (m_iDialogType == 10)
            {
                col_midx.Header = "주문번호";
            }
            else if (m_iDialogType == 11)
            {
                col_midx.Header = "회계 전표번호";
            }
            else if (m_iDialogType == 12)
            {
                col_midx.Header = "묶음번호";
            }
            else if (m_iDialogType == 13)
            {
                col_midx.Header = "전표번호";
                col_msg.Header = "결과";
            }
            else if (m_iDialogType == 14)
            {
                col_midx.Header = "송장번호";
            }
            else if (m_iDialogType == 15)
            {
                col_midx.Header = "전표번호 및 거래처명";
            }
            else if (m_iDialogType == 16)
            {
                col_midx.Header = "거래처정보";
            }
            else if (m_iDialogType == 17)
            {
                col_midx.Header = "거래번호";
            }
            else if (m_iDialogType == 18)
            {
                col_midx.Header = "국토부신고";
            }
            else if (m_iDialogType == 19)
            {
                col_midx.Header = "예약번호";
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            // The grid layout is saved after the common closing step and uses m_cfgGrid from the
            // constructor.
            dataGrid1.MjSaveLayout();
        }

        private void RefreshSheet()
        {
            dataGrid1.ItemsSource = m_dtTable;
            labTotal.Content = this.m_TotalMsg;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window also closes it, so no explicit Close is
            // needed.
            this.DialogResult = true;
        }
    }
}
