/*
 * Registers a product license in one of three modes fixed at construction: a basic license, a
 * network license for a chosen number of users, or a PDA-link license with an optional expiry
 * date. Window_Loaded sets the title and shows the password panel plus the bottom panel for the
 * mode; for network and PDA modes it also fills the user-count combo. btnOK_Click sends control to
 * the matching Reg method. Each Reg method checks the input, derives a numeric key, turns it into
 * the expected code with GetSerialNumber using the major and minor parts of GVar.AppVer, and
 * compares that to the typed code as strings. A successful basic registration writes to
 * application Settings, while network and PDA registrations write to GVar.ConfigDB.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

using Fenvonix.DbObject;
using Fenvonix.Modules;
using MjWpfControls;

using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix
{
    public partial class RegManageWindow : Window
    {
        /// <summary>
        /// Selects which panel layout and which registration routine apply; COMMON has no case in
        /// Window_Loaded or btnOK_Click, so in that mode the panels keep their XAML state and OK
        /// does nothing.
        /// </summary>
        public enum RegMode { BASIC = 0, NETWORK, PDA, COMMON }
        RegMode m_RegMode;
        /// <summary>
        /// Set from the constructor argument, which defaults to true when the caller omits it.
        /// </summary>
        public bool m_Hidden_Yn = false;

        /// <summary>
        /// Only stores the mode and flag; the panel layout is applied later in Window_Loaded.
        /// </summary>
        public RegManageWindow(RegMode _RegMode, bool _bHidden_Yn = true)
        {
            InitializeComponent();

            m_RegMode = _RegMode;
            m_Hidden_Yn = _bHidden_Yn;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Every case collapses dcp_Text and shows dcp_Pass; the cases differ in the title and
            // in which of the three bottom panels is visible.
            switch (m_RegMode)
            {
                case RegMode.BASIC:
                    Title = "정품 등록 [Ver." + GVar.AppVer + "]";
                    dcp_Text.Visibility = Visibility.Collapsed;
                    dcp_Pass.Visibility = Visibility.Visible;
                    dcp_bottom_basic.Visibility = Visibility.Visible;
                    dcp_bottom_net.Visibility = Visibility.Collapsed;
                    dcp_bottom_pda.Visibility = Visibility.Collapsed;
                    break;
                case RegMode.NETWORK:
                    Title = "네트워크 정품 등록 [Ver." + GVar.AppVer + "]";
                    dcp_Text.Visibility = Visibility.Collapsed;
                    dcp_Pass.Visibility = Visibility.Visible;
                    dcp_bottom_basic.Visibility = Visibility.Collapsed;
                    dcp_bottom_net.Visibility = Visibility.Visible;
                    dcp_bottom_pda.Visibility = Visibility.Collapsed;

                    FillComboBoxUtil.Fill(cmbUserNum_Net, ProductTable.GetFillComboBoxDataCnt(), FillComboBoxUtil.TopItemType.NONE);
                    // With TopItemType.NONE, index 1 is the second row returned by
                    // GetFillComboBoxDataCnt; the PDA case below starts at index 0 instead.
                    cmbUserNum_Net.SelectedIndex = 1;
                    break;
                case RegMode.PDA:
                    Title = "PDA연동 정품 등록 [Ver." + GVar.AppVer + "]";
                    dcp_Text.Visibility = Visibility.Collapsed;
                    dcp_Pass.Visibility = Visibility.Visible;
                    dcp_bottom_basic.Visibility = Visibility.Collapsed;
                    dcp_bottom_net.Visibility = Visibility.Collapsed;
                    dcp_bottom_pda.Visibility = Visibility.Visible;

                    FillComboBoxUtil.Fill(cmbUserNum_Pda, ProductTable.GetFillComboBoxDataCnt_Pda(), FillComboBoxUtil.TopItemType.NONE);
                    cmbUserNum_Pda.SelectedIndex = 0;
                    // The picker starts at today, but RegPda saves its value only when chkLimit is
                    // checked.
                    dtpdate_Pda.DateTime = DateTime.Now;
                    break;
            }
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter raises Click on btnOK so the same registration routine runs as for a mouse
            // click; Handled stops the key going further, and other keys fall through to the
            // caps-lock check.
            if (e.Key == Key.Return)
            {
                btnOK.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
                return;
            }
            GMod.CheckCapsLock(this.txtPassword);
        }

        private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.txtPassword.SelectAll();
        }

        private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
        }

        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ControlsUtil.MyMoveFocus(sender, e, false);
        }

        private void chkLimit_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the date picker enabled only while the limit box is checked, matching what
            // RegPda reads when it saves.
            dtpdate_Pda.IsEnabled = chkLimit.IsChecked.Value;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            switch (m_RegMode)
            {
                case RegMode.BASIC:
                    RegBasic();
                    break;
                case RegMode.NETWORK:
                    RegNetWork();
                    break;
                case RegMode.PDA:
                    RegPda();
                    break;
            }
        }

        private void btnNowBuy_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://vendor.example/html/millennium/buy.php") { UseShellExecute = true });
        }

        private void RegBasic()
        {
            string sPass = string.Empty;
            string sSerialNum = string.Empty;
            string sReg = string.Empty;
            string sRet = string.Empty;

            sPass = this.txtPassword.Password;

            // A blank or whitespace-only code is rejected before any key is computed; the trim is
            // used only for this test.
            if (sPass.Trim() == "")
            {
                MessageBox.Show("인증번호가 입력되지 않았습니다.", "확인");
                this.txtPassword.Focus();
                return;
            }

            // The expected code depends on this key and on GVar.AppVer, so a code that matches one
            // major.minor version does not match another.
            sSerialNum = GetSerialNumber(6786700);

            // Exact string comparison, so surrounding spaces in the typed code make it fail; an
            // empty result from a failed GetSerialNumber never matches because blank input was
            // already rejected.
            if (sPass == sSerialNum)
            {
                sReg = "7619";
            }
            else
            {
                MessageBox.Show("제품버전과 인증번호가 일치하지 않습니다.\n\n버전에 맞는 인증번호를 입력하세요.", "등록실패");
                this.txtPassword.Focus();
                return;
            }

            // Properties의 내용을 rdp 파일의 역할로 대체함. 
            GVar.License.IsDemoUser = false;
            // Settings.Save persists the code and the registration marker; IsDemoUser is only
            // changed in memory.
            Fenvonix.Properties.Settings.Default.Serialnum = sPass;
            Fenvonix.Properties.Settings.Default.BRegistration = sReg;
            Fenvonix.Properties.Settings.Default.Save();
            MessageBox.Show("정품등록이 완료되었습니다.\n\n감사합니다.", "등록완료");

            // A basic registration clears the barcode and POS flags, which RegPda sets for
            // barcode.
            GVar.License.IsBarcodeLicensed = false;
            GVar.License.IsPosLicensed = false;

            // Closes without setting DialogResult, unlike RegNetWork, so a ShowDialog caller gets
            // no true result here.
            Close();
        }

        private void RegNetWork()
        {
            string sPass = string.Empty;
            string sSerialNum = string.Empty;
            int nNuser = 0;

            sPass = this.txtPassword.Password;

            if (sPass.Trim() == "")
            {
                MessageBox.Show("인증번호가 입력되지 않았습니다.", "확인");
                this.txtPassword.Focus();
                return;
            }

            // The count must be non-empty and numeric before Convert.ToInt32 runs below.
            if (cmbUserNum_Net.Text == "")
            {
                MessageBox.Show("사용인원을 입력하여 주십시오.", "확인");
                cmbUserNum_Net.Focus();
                return;
            }

            if (!GMod.IsValidateNumber(cmbUserNum_Net.Text))
            {
                MessageBox.Show("사용인원은 숫자로 등록하여 주십시오.", "확인");
                cmbUserNum_Net.Focus();
                return;
            }

            nNuser = Convert.ToInt32(cmbUserNum_Net.Text);
            // Key is 5874900 plus n times 10 to the n; for n = 2 that is 5874900 + 200 = 5875100.
            // Math.Pow returns a double, and for counts large enough to pass decimal's range
            // Convert.ToDecimal throws OverflowException.
            decimal nKey = 5874900 + Convert.ToDecimal(Math.Pow(10, nNuser) * nNuser);
            sSerialNum = GetSerialNumber(nKey);

            if (sPass != sSerialNum)
            {
                MessageBox.Show("제품버전과 인증번호가 일치하지 않습니다.\n\n제품버전에 맞는 인증번호를 입력하세요.", "등록실패");
                txtPassword.Focus();
                return;
            }

            // Runs only after the code matches; the count and key are rewritten only when they
            // differ from the stored values, whose defaults are "1" and "0".
            GVar.ConfigDB.SetValue("NetWork", "5917");
            if (GVar.ConfigDB.GetValue("ulimit", "1") != cmbUserNum_Net.Text)
            {
                GVar.ConfigDB.SetValue("ulimit", cmbUserNum_Net.Text);
            }
            if (GVar.ConfigDB.GetValue("ulimitsn", "0") != nKey.ToString())
            {
                GVar.ConfigDB.SetValue("ulimitsn", nKey.ToString());
            }

            MessageBox.Show("네트워크" + cmbUserNum_Net.Text + "인용 정품등록이 완료되었습니다.\n\n감사합니다.", "등록완료");
            // Setting DialogResult to true reports success to a ShowDialog caller and closes the
            // window.
            DialogResult = true;
        }

        private void RegPda()
        {
            string sPass = string.Empty;
            string sSerialNum = string.Empty;
            int nNuser = 0;

            sPass = txtPassword.Password;

            if (sPass.Trim() == "")
            {
                MessageBox.Show("인증번호가 입력되지 않았습니다.", "확인");
                this.txtPassword.Focus();
                return;
            }

            if (cmbUserNum_Pda.Text == "")
            {
                MessageBox.Show("사용인원을 입력하여 주십시오.", "확인");
                this.cmbUserNum_Pda.Focus();
                return;
            }

            if (!GMod.IsValidateNumber(cmbUserNum_Pda.Text))
            {
                MessageBox.Show("사용인원은 숫자로 등록하여 주십시오.", "확인");
                this.cmbUserNum_Pda.Focus();
                return;
            }

            nNuser = Convert.ToInt32(cmbUserNum_Pda.Text);

            // PDA mode uses one extra power of ten; for n = 2 the key is 3172900 + 1000 × 2 =
            // 3174900.
            decimal nKey = 3172900 + Convert.ToDecimal(Math.Pow(10, nNuser + 1) * nNuser);
            sSerialNum = GetSerialNumber(nKey);

            if (sPass != sSerialNum)
            {
                MessageBox.Show("제품버전과 인증번호가 일치하지 않습니다.\n\n제품버전에 맞는 인증번호를 입력하세요.", "등록실패");
                txtPassword.Focus();
                return;
            }

            if (GVar.ConfigDB.GetValue("pdaregnum", "0") != cmbUserNum_Pda.Text)
            {
                GVar.ConfigDB.SetValue("pdaregnum", cmbUserNum_Pda.Text);
            }

            if (GVar.ConfigDB.GetValue("pdaregnumsn", "0") != nKey.ToString())
            {
                GVar.ConfigDB.SetValue("pdaregnumsn", nKey.ToString());
            }

            // With the limit checked the expiry is stored as yyyy-MM-dd; otherwise an empty string
            // is stored, replacing any earlier date.
            if (chkLimit.IsChecked == true)
            {
                GVar.ConfigDB.SetValue("pdareg기한", dtpdate_Pda.DateTime.ToString("yyyy-MM-dd"));
            }
            else
            {
                GVar.ConfigDB.SetValue("pdareg기한", "");
            }


            MessageBox.Show("PDA연동" + cmbUserNum_Pda.Text + "인용 정품등록이 완료되었습니다.\n\n감사합니다.", "등록완료");


            // Set only in memory; the stored PDA values above are what remain after restart.
            GVar.License.IsBarcodeLicensed = true;

            Close();
        }

        /// <summary>
        /// Splits AppVer on '.' and uses the first part as a whole multiplier and the second,
        /// padded to two digits, as a fraction. For "3.5" with key 1000: "05" gives 0.05, and 1000
        /// × 0.05 + 1000 × 3 = 3050. Parts after the second are ignored. A version with no dot or
        /// with non-numeric parts throws inside the try, shows the message and returns an empty
        /// string.
        /// </summary>
        private string GetSerialNumber(decimal _fKey)
        {
            string suSerialNum = string.Empty;
            string suCarType = string.Empty;
            string suVersion = string.Empty;

            try
            {
                string[] sVer = GVar.AppVer.Split('.');

                suCarType = sVer[0];
                // Padding makes "5" read as 0.05 and "50" as 0.50, so those minors give different
                // codes; a three-digit minor such as "123" stays 0.123.
                suVersion = sVer[1].PadLeft(2, '0');

                decimal fVer = decimal.Parse("0." + suVersion);

                // Math.Round on a decimal rounds to the nearest integer with ties going to the
                // even value, and the result has no decimal point.
                suSerialNum = Math.Round((decimal)(_fKey * fVer + _fKey * decimal.Parse(suCarType))).ToString();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Reg Receive Error!");
                return (suSerialNum);
            }

            return (suSerialNum);
        }
    }
}
