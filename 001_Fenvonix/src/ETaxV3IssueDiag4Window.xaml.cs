/*
 * Shows a tax invoice for review before printing. The invoice's header fields come from the first
 * row of a DataTable, and the whole table is bound to a grid as line items. The constructor loads
 * form and grid settings and decides whether the paper-side combo box is shown. Window_Loaded runs
 * shared load logic, sets up the grid's number columns, restores the saved combo choice, and then
 * fills the sheet. The Select button stores the chosen print type in the public m_iPrintType and
 * closes with DialogResult true, so the caller reads that field after ShowDialog.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using MjWpfControls;


namespace Fenvonix
{
    public partial class ETaxV3IssueDiag4Window : Window
    {
        IConfigManager m_cfgForm;
        /// <summary>
        /// Grid settings are looked up by the form config's ID, so they must be loaded after
        /// m_cfgForm.
        /// </summary>
        IConfigManager m_cfgGrid;
        DataTable m_dtTable;

        /// <summary>
        /// Read by the caller after the dialog closes. It is only set when Select is clicked;
        /// otherwise it stays 0.
        /// </summary>
        public int m_iPrintType = 0;

        public ETaxV3IssueDiag4Window(DataTable _m_dtTable, bool bUpDownPrint = false)
        {
            InitializeComponent();
            m_cfgForm  = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid  = GMod.GetUserGridConfig(m_cfgForm.GetID());

            m_dtTable = _m_dtTable;

            // The paper-side combo box appears only when the caller passes true.
            if (bUpDownPrint == true)
            {
                cmbPaperUpDown.Visibility = Visibility.Visible;
            }
            else
            {
                cmbPaperUpDown.Visibility = Visibility.Collapsed;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load routine refuses the window, it closes before any data is read.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }

            if (GVar.ConfigPC.GetValue("기능제한_세금계산서테스트서버사용", "0") == "1")
            {
                this.Title += "_Test Server";
            }

            InitSpread();

            // Restores the last saved combo index, defaulting to "1". A stored value that is not a
            // number makes int.Parse throw.
            cmbPaperUpDown.SelectedIndex = int.Parse(m_cfgForm.GetValue("전자세금계산서_윗면만인쇄", "1"));

            // This check runs after grid setup and combo restore. On null it shows a message and
            // leaves the window open with empty fields.
            if(m_dtTable == null)
            {
                MessageBox.Show("데이터조회시 오류가 발생하였습니다!", "확인");
                return;
            }

            RefreshSheet();
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this, MjWpfControls.MjDataGrid.MjDataGridStyle.NotScrollable);
            // Decimal places for quantity and for price-like columns come from the database-wide
            // options.
            dataGrid1.SetColumnTypeNumber("qty", GVar.ConfigDB.OptQtyDecNum);
            dataGrid1.SetColumnTypeNumber("price", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("sup_amt", GVar.ConfigDB.OptPriceDecNum);
            dataGrid1.SetColumnTypeNumber("vat", GVar.ConfigDB.OptPriceDecNum);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void RefreshSheet()
        {
            // All rows feed the grid, but every header field below reads row 0 only, so an empty
            // table throws at Rows[0].
            dataGrid1.ItemsSource = m_dtTable;

            String COL_STR = String.Empty;

            string col_val = "";
            COL_STR = "";
            COL_STR = m_dtTable.Rows[0]["changebillappv"].ToString();
            if (COL_STR != "")
            {
                // Splits a non-empty value into three 8-character groups joined by dashes. Any
                // value shorter than 24 characters throws.
                COL_STR = COL_STR.Substring(0, 8) + "-" + COL_STR.Substring(8, 8) + "-" + COL_STR.Substring(16, 8);
            }
            LabTaxCngAPPV.Content = COL_STR;

            COL_STR = String.Empty;
            COL_STR = m_dtTable.Rows[0]["o_comp_sn"].ToString();
            if (COL_STR != "")
            {
                // A 10-digit number becomes 3-2-5, e.g. "1234567890" gives "123-45-67890". A
                // 13-digit number becomes 6-7. Any other length is shown unchanged.
                if (COL_STR.Length == 10)
                {
                    COL_STR = COL_STR.Substring(0, 3) + "-" + COL_STR.Substring(3, 2) + "-" + COL_STR.Substring(5, 5);
                }
                else if (COL_STR.Length == 13)
                {
                    COL_STR = COL_STR.Substring(0, 6) + "-" + COL_STR.Substring(6, 7);
                }
            }
            txt_o_comp_sn.Text = COL_STR;   // 공급자사업자등록번호
            txt_o_comp_name.Text = m_dtTable.Rows[0]["o_comp_name"].ToString();   // 공급자상호
            txt_o_ceo_name.Text = m_dtTable.Rows[0]["o_ceo_name"].ToString();   // 공급자대표자명
            txt_o_sub_comp_sn.Text = m_dtTable.Rows[0]["o_sub_comp_sn"].ToString();   // 공급자종사업장번호
            txt_o_addr.Text = m_dtTable.Rows[0]["o_addr"].ToString();   // 공급자사업장주소
            txt_o_biz_status.Text = m_dtTable.Rows[0]["o_biz_status"].ToString();   // 공급자업태
            txt_o_biz_item.Text = m_dtTable.Rows[0]["o_biz_item"].ToString();   // 공급자종목

            COL_STR = String.Empty;
            // The buyer's number gets the same length-based dash formatting as the supplier's.
            COL_STR = m_dtTable.Rows[0]["c_comp_sn"].ToString();
            if (COL_STR != "")
            {
                if (COL_STR.Length == 10)
                {
                    COL_STR = COL_STR.Substring(0, 3) + "-" + COL_STR.Substring(3, 2) + "-" + COL_STR.Substring(5, 5);
                }
                else if (COL_STR.Length == 13)
                {
                    COL_STR = COL_STR.Substring(0, 6) + "-" + COL_STR.Substring(6, 7);
                }
            }
            txt_c_comp_sn.Text = COL_STR;   // 공급받는자사업자등록번호
            txt_c_comp_name.Text = m_dtTable.Rows[0]["c_comp_name"].ToString();    // 공급받는자상호
            txt_c_ceo_name.Text = m_dtTable.Rows[0]["c_ceo_name"].ToString();   // 공급받는자대표자명
            txt_c_sub_comp_sn.Text = m_dtTable.Rows[0]["c_sub_comp"].ToString();    // 공급받는자종사업장번호
            txt_c_addr.Text = m_dtTable.Rows[0]["c_addr"].ToString();   // 공급받는자사업장주소
            txt_c_biz_status.Text = m_dtTable.Rows[0]["c_biz_status"].ToString();   // 공급받는자업태
            txt_c_biz_item.Text = m_dtTable.Rows[0]["c_biz_item"].ToString();   // 공급받는자종목

            // The date string is parsed with the current culture and shown as yyyy-MM-dd. An empty
            // or unparsable value throws.
            txt_writedate.Text = Convert.ToDateTime(m_dtTable.Rows[0]["writedate"].ToString()).ToString("yyyy-MM-dd");   // 작성일자

            txt_sup_amt_sum.Text = m_dtTable.Rows[0]["sup_amt_sum"].ToString();   // 공급가액합계
            txt_vat_sum.Text = m_dtTable.Rows[0]["vat_sum"].ToString();   // 부가세합계
            txt_remarks_m.Text = m_dtTable.Rows[0]["remarks_m"].ToString();   // 비고

            COL_STR = String.Empty;
            col_val = m_dtTable.Rows[0]["changereason"].ToString(); //수정사유
            // Codes other than "01" to "06" leave the reason text empty.
            switch (col_val)
            {
                case "01":
                    COL_STR = "기재사항 착오";
                    break;
                case "02":
                    COL_STR = "공급가액 변동";
                    break;
                case "03":
                    COL_STR = "재화환입";
                    break;
                case "04":
                    COL_STR = "계약의 해제";
                    break;
                case "05":
                    COL_STR = "내국신용장 개설";
                    break;
                case "06":
                    COL_STR = "이중발행 정정";
                    break;
            }
            txt_changereason.Text = COL_STR;    // 수정사유
            // The grand total is supply amount plus VAT, parsed as Double; e.g. 10000 and 1000
            // give "11000". An empty field makes Double.Parse throw.
            txt_sum_total.Text = (Double.Parse(m_dtTable.Rows[0]["sup_amt_sum"].ToString()) + Double.Parse(m_dtTable.Rows[0]["vat_sum"].ToString())).ToString();

            COL_STR = String.Empty;
            col_val = m_dtTable.Rows[0]["recved_yn"].ToString();   // 영수/청구
            // "00" and "02" both show as a claim and "01" as a receipt. Any other code leaves the
            // field blank.
            switch (col_val)
            {
                case "00":
                    COL_STR = "청구";
                    break;
                case "01":
                    COL_STR = "영수";
                    break;
                case "02":
                    COL_STR = "청구";
                    break;
            }
            txt_recved_yn.Text = COL_STR;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // When the combo box is hidden, print type 1 is used regardless of its index.
            if (cmbPaperUpDown.Visibility == Visibility.Visible)
            {
                m_iPrintType = cmbPaperUpDown.SelectedIndex;
            }
            else
            {
                m_iPrintType = 1;
            }

            this.DialogResult = true;
        }

        private void cmbPaperUpDown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes without a routed event are ignored and not saved.
            if (e.RoutedEvent == null)
            {
                return;
            }

            // Saves under the same key that Window_Loaded reads, so the choice is restored the
            // next time the window opens.
            m_cfgForm.SetValue("전자세금계산서_윗면만인쇄", cmbPaperUpDown.SelectedIndex.ToString());
        }
    }
}
