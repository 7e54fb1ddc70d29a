/*
 * Computes the points earned on a slip from an amount and a percentage rate, checks the points
 * used against the balance, and shows the remaining total. Before showing the window, the caller
 * sets the public fields: the point mode, the amount, the cash flag and the cash-receipt cap. On
 * load, SetSaveRate fills the rate boxes while m_bEditModeYn is still false, so the TextChanged
 * handlers return early. The flag is then switched on and the balance is computed once. From then
 * on, editing a rate recomputes the earned points and then the balance, while editing the earned
 * or used points recomputes only the balance.
 */
namespace Fenvonix
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Text.RegularExpressions;

    using Fenvonix.Modules;
    using ZalneVia;


    /// <summary>
    /// RecvPayPointWindow.xaml에 대한 상호 작용 논리
    /// </summary>

    public partial class RecvPayPointWindow : Window
    {
        private IConfigManager m_cfgForm;
               
        public int Ccode { get; set; }
        /// <summary>
        /// A value of 1 takes the rates from GVar.ConfigDB. Any other value zeroes and disables the
        /// rate and earned-point boxes.
        /// </summary>
        public int m_iPointIndex { get; set; }


        /// <summary>
        /// Gates CalPoint and CalSavePoint so that text set during construction and rate setup
        /// triggers no calculation or message.
        /// </summary>
        private bool m_bEditModeYn = false;

        /// <summary>
        /// When true, earned points use the cash rate and used points are also capped by
        /// m_dCashReceipt. When false, the credit rate applies.
        /// </summary>
        public bool   m_bCashSaveYn = false;

        public double m_dAmount { get; set; }
        /// <summary>
        /// Both fields are reset to 0 on load and filled again only for mode 1.
        /// </summary>
        private double m_dPointCash = 0;
        private double m_dPointCard = 0;

        public double m_dCashReceipt = 0; // 전표 정보: 사용할 수 잇는 포인트

        public double m_dPreSavePoint = 0; // 전표 정보: 적립된 포인트
        public double m_dPreUsePoint = 0;  // 전표 정보: 사용한 포인트

        public RecvPayPointWindow()
        {
            // The flag is false before InitializeComponent, so TextChanged events raised while the
            // XAML loads do nothing.
            this.m_bEditModeYn = false;
            InitializeComponent();
            this.m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GMod.WindowLoadedCommon(this, this.m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            this.m_dPointCash = 0;
            this.m_dPointCard = 0;

            // This runs before the flag is set, so the earned-point box is not recomputed here.
            // The first CalPoint uses whatever txtSave_Point already holds.
            SetSaveRate();

            this.m_bEditModeYn = true;

            // Captures the used points as they are when the window opens, with commas removed,
            // e.g. "1,500" becomes 1500.
            this.m_dPreUsePoint = GMod.ConvertToDouble(this.txtUse_Point.Text.Replace(",",""));

            CalPoint();

            // This lock applies after the rates are set, even when mode 1 enabled the rate boxes.
            if (GVar.Auth.PointEditLimit == true)
            {
                this.txtPtPct_Cash.IsEnabled = false;
                this.txtPtPct_Credit.IsEnabled = false;
            }
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // F2 with no modifier key acts like the Save button.
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, this.m_cfgForm);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void SetSaveRate()
        {
            double dCashRate = 0;
            double dCreditRate = 0;        
               
            switch (m_iPointIndex)
            {
                case 1:
                    dCashRate = GVar.ConfigDB.PointCashRate;
                    dCreditRate = GVar.ConfigDB.PointCardRate;
                    
                    this.m_dPointCash = dCashRate;
                    this.m_dPointCard = dCreditRate;

                    ((TextBox)this.txtPtPct_Cash).Text = dCashRate.ToString();
                    ((TextBox)this.txtPtPct_Credit).Text = dCreditRate.ToString();
                    break;

                default:
                    ((TextBox)this.txtPtPct_Cash).Text = (0).ToString();
                    ((TextBox)this.txtPtPct_Credit).Text = (0).ToString();

                    ((TextBox)this.txtPtPct_Cash).IsEnabled = false;
                    ((TextBox)this.txtPtPct_Credit).IsEnabled = false;
                    ((TextBox)this.txtSave_Point).IsEnabled = false;

                    // The message panel appears for every mode other than 1, but its text is set
                    // only for mode 0.
                    dckPointMsg.Visibility = System.Windows.Visibility.Visible;
                    if (m_iPointIndex == 0)
                    {
                        this.labPointMsg.Content = "※ 해당 거래처는 포인트를 사용하지 않습니다.";
                    }                
                    break;
            }
        }

        private void CalPoint()
        {
            if (this.m_bEditModeYn == false)
            {
                return;
            }

            double dPtPct_Cash = 0;
            double dPtPct_Credit = 0;

            double dPrev_Point = 0;
            double dSave_Point = 0;
            double dUse_Point = 0;

            double dUseAbled_Point = 0;
            double dRemain_Point = 0;
      
            if (((TextBox)this.txtPtPct_Cash).Text != "")
            {
                string strPtPct_Cash = ((TextBox)this.txtPtPct_Cash).Text;
                // The \D filter only requires at least one digit. Double.Parse still needs the
                // whole text to be a valid number, e.g. "1.5" gives 1.5.
                if (Regex.Replace(strPtPct_Cash, @"\D", "") != "")
                {
                    dPtPct_Cash = Double.Parse(((TextBox)this.txtPtPct_Cash).Text.ToString());
                }                
            }

            if (((TextBox)this.txtPtPct_Credit).Text != "")
            {
                string strPtPct_Credit = ((TextBox)this.txtPtPct_Credit).Text;
                if (Regex.Replace(strPtPct_Credit, @"\D", "") != "")
                {
                    dPtPct_Credit = Double.Parse(((TextBox)this.txtPtPct_Credit).Text.ToString());
                }                
            }

            // This box is not checked for empty text. Empty text simply has no digits, so the
            // previous balance stays 0.
            string strPrev_Point = ((TextBox)this.txtPrev_Point).Text;
            if (Regex.Replace(strPrev_Point, @"\D", "") != "")
            {
                dPrev_Point = Double.Parse(((TextBox)this.txtPrev_Point).Text.ToString());
            }

            if (((TextBox)this.txtSave_Point).Text != "")
            {
                string strSave_Point = ((TextBox)this.txtSave_Point).Text;
                if (Regex.Replace(strSave_Point, @"\D", "") != "")
                {
                    dSave_Point = Double.Parse(((TextBox)this.txtSave_Point).Text.ToString());
                }                
            }

            if (((TextBox)this.txtUse_Point).Text != "")
            {
                string strUse_Point = ((TextBox)this.txtUse_Point).Text;
                if (Regex.Replace(strUse_Point, @"\D", "") != "")
                {
                    dUse_Point = Double.Parse(((TextBox)this.txtUse_Point).Text.ToString());
                }
                
            }

            // The usable points exclude the points earned on this slip, e.g. a previous balance of
            // 5000 with 1200 used leaves 3800. Using 6000 would give -1000 and be rejected.
            dUseAbled_Point = dPrev_Point - dUse_Point;


            if (dUseAbled_Point < 0)
            {
                // Resetting the used points to "0" raises TextChanged, which reruns CalPoint with
                // 0 used and refreshes the totals before this call returns.
                MessageBox.Show("사용가능한 포인트 범위를 넘었습니다.\n\n가용포인트: " + string.Format("{0:#,##0}", dPrev_Point), "확인");

                ((TextBox)this.txtUse_Point).Text = "0";
                ((TextBox)this.txtUse_Point).Focus();
                return;
            }
            // A second cap applies only to cash slips with a positive receipt value, e.g. a cap of
            // 2000 rejects 2500 used even when the balance is 5000.
            if (m_bCashSaveYn == true && m_dCashReceipt > 0)
            {
                if (dUse_Point > m_dCashReceipt)
                {
                    MessageBox.Show("사용가능한 포인트 범위를 넘었습니다.\n\n가용포인트: " + string.Format("{0:#,##0}", m_dCashReceipt), "확인");

                    ((TextBox)this.txtUse_Point).Text = "0";
                    ((TextBox)this.txtUse_Point).Focus();
                    return;
                }
            }
            // The remainder adds the earned points, e.g. 5000 + 300 − 1200 = 4100.
            dRemain_Point = dPrev_Point + dSave_Point - dUse_Point;
            ((TextBox)this.txtRemain_Point).Text = dRemain_Point.ToString();
            ((TextBox)this.txtUseAbled_Point).Text = dUseAbled_Point.ToString();
        }

        private void txtPtPct_Cash_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writing txtSave_Point inside CalSavePoint already triggers CalPoint through its
            // handler, so the balance is computed twice with the same inputs.
            CalSavePoint();
            CalPoint();
        }

        private void txtPtPct_Credit_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalSavePoint();
            CalPoint();
        }
        private void txtSave_Point_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalPoint();
        }

        private void txtUse_Point_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalPoint();
        }

        /// <summary>
        /// The earned points are the amount times the chosen rate in percent, e.g. 30000 at 1%
        /// gives 300. Rate text that does not parse as a number counts as 0.
        /// </summary>
        private void CalSavePoint()
        {
            if (this.m_bEditModeYn == false)
            {
                return;
            }

            double dPtPct_Cash  = 0;
            double dPtPct_Credit = 0;

            if (((TextBox)this.txtPtPct_Cash).Text != "")
            {
                Double.TryParse(((TextBox)this.txtPtPct_Cash).Text.ToString(), out dPtPct_Cash);
                
            }

            if (((TextBox)this.txtPtPct_Credit).Text != "")
            {
                Double.TryParse(((TextBox)this.txtPtPct_Credit).Text.ToString(), out dPtPct_Credit);
            }

            // The rate comes from the cash or credit box according to m_bCashSaveYn, e.g. an
            // amount of 30000 with a credit rate of 2 gives 600 when the flag is false.
            if (m_bCashSaveYn == false)
            {
                ((TextBox)this.txtSave_Point).Text = (m_dAmount * (dPtPct_Credit / 100)).ToString();
            }
            else
            {
                ((TextBox)this.txtSave_Point).Text = (m_dAmount * (dPtPct_Cash / 100)).ToString();
            }
        }
    }
}
