/*
 * Edits VAT settings held in an Options object: the VAT rounding mode chosen from a radio group,
 * the VAT rate, two further rounding modes and a fixed VAT type flag. LoadSettings builds the main
 * radio array and fills the controls. IsValid checks the rate only when it has changed, and
 * IsChanged reports any difference from Options. Save writes each differing value with SetValue
 * and updates the Options property only when the write returns true. The two extra radio arrays
 * are null-checked at every use, so their settings are skipped while the arrays are unset.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Fenvonix.DbObject;
using ZalneVia;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// PrefPanel_07_DB.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class PrefPanel_07_DB : UserControl, IPreferences
    {
        Options m_configDB;
        /// <summary>
        /// Radio groups whose checked index is stored as an integer setting; only the first is
        /// built in LoadSettings.
        /// </summary>
        RadioButton[] m_radioButtons1, m_radioTaxOneButtons1, m_radioAmtOneButtons1;

        public PrefPanel_07_DB(Options _configDB)
        {
            InitializeComponent();
            m_configDB = _configDB;
        }

        public bool IsValid()
        {
            double _vatRate = Convert.ToDouble(txtVatRate.Value);
            // Both checks run only when the rate differs, so an unchanged rate passes even for the
            // restricted database user or when the stored value is out of range.
            if (_vatRate != m_configDB.OptVatPercent)
            {
                // 공용DB는 바꿀 수 없도록 한다.
                if (GVar.Db.DbUser == "mj")
                {
                    MsgBox.ShowInformation("공용DB는 부가세율 설정을 변경 할 수 없습니다.", "");
                    return false;
                }

                // 유효범위체크
                if (_vatRate < 0 || _vatRate > 99)
                {
                    // The bounds are inclusive: 0 and 99 pass, while -1 or 99.5 fail and block
                    // saving.
                    MsgBox.ShowInformation("부가세율 설정 가능 범위는 0% ~ 99%까지 입니다.", "");
                    return false;
                }
            }
            return true;
        }

        public bool IsChanged()
        {
            // 변경사항이 있는지 판단.
            if (ControlsUtil.GetRadioButtonCheckedIndex(m_radioButtons1) != m_configDB.OptTaxRoundType)
                return true;
            // Exact double comparison of the parsed value, so 10.0 against a stored 10 is not a
            // change.
            if (Convert.ToDouble(txtVatRate.Value) != m_configDB.OptVatPercent)
                return true;
            if (m_radioAmtOneButtons1 != null && ControlsUtil.GetRadioButtonCheckedIndex(m_radioAmtOneButtons1) != m_configDB.OptAmtOneRoundType)
                return true;
            if (m_radioTaxOneButtons1 != null && ControlsUtil.GetRadioButtonCheckedIndex(m_radioTaxOneButtons1) != m_configDB.OptTaxOneRoundType)
                return true;
            // OptVatTypeFix is an int flag; 1 matches a checked box and any other value matches an
            // unchecked one.
            if (chkVattypeFix.IsChecked != (m_configDB.OptVatTypeFix == 1))
                return true;

            return false;
        }

        public void Save()
        {
            int _selectedRadio;
            // The assignment inside the condition keeps the index for the write below, and the
            // same variable is reused for the later radio groups.
            if ((_selectedRadio = ControlsUtil.GetRadioButtonCheckedIndex(m_radioButtons1)) != m_configDB.OptTaxRoundType)
            {
                if (m_configDB.SetValue("부가세반올림처리", _selectedRadio.ToString()))
                {
                    m_configDB.OptTaxRoundType = _selectedRadio;
                }
            }
            double _vatRate = Convert.ToDouble(txtVatRate.Value);
            if (_vatRate != m_configDB.OptVatPercent)
            {
                // double.ToString() formats using the current culture, so the stored text follows
                // that culture's number format.
                if (m_configDB.SetValue("부가세율", _vatRate.ToString()))
                {
                    m_configDB.OptVatPercent = _vatRate;

                    // This restart notice is shown only after a successful write.
                    MsgBox.ShowInformation("부가세율 수정 시 접속된 모든 기기(PC, 스마트폰 등)를 재시작해야 합니다.", "");
                }
            }
            if (m_radioAmtOneButtons1 != null && (_selectedRadio = ControlsUtil.GetRadioButtonCheckedIndex(m_radioAmtOneButtons1)) != m_configDB.OptAmtOneRoundType)
            {
                if (m_configDB.SetValue("공급가액원단위반올림처리", _selectedRadio.ToString()))
                {
                    m_configDB.OptAmtOneRoundType = _selectedRadio;
                }
            }
            if (m_radioTaxOneButtons1 != null && (_selectedRadio = ControlsUtil.GetRadioButtonCheckedIndex(m_radioTaxOneButtons1)) != m_configDB.OptTaxOneRoundType)
            {
                if (m_configDB.SetValue("부가세원단위반올림처리", _selectedRadio.ToString()))
                {
                    m_configDB.OptTaxOneRoundType = _selectedRadio;
                }
            }
            if (chkVattypeFix.IsChecked != (m_configDB.OptVatTypeFix == 1))
            {
                if (m_configDB.SetValue("부가세구분고정", (chkVattypeFix.IsChecked == true) ? "1" : "0"))
                {
                    // Convert.ToInt32 of a bool gives 1 for true and 0 for false, matching the "1"
                    // or "0" just written.
                    m_configDB.OptVatTypeFix = Convert.ToInt32((bool)chkVattypeFix.IsChecked);
                }
            }
        }

        public void LoadSettings()
        {
            m_radioButtons1 = new RadioButton[] { radioButton11, radioButton12, radioButton13 };
            ControlsUtil.SetRadioButtonCheckedIndex(m_radioButtons1, m_configDB.OptTaxRoundType);
            PrefPanelHelper.DisplayDefaultIndicator(radioButton11, true);

            txtVatRate.Text = m_configDB.OptVatPercent.ToString();
            // The rate box is enabled here only for admin users; for others it keeps the state set
            // in the markup.
            if (GVar.LoginUser.IsAdmin)
                txtVatRate.IsEnabled = true;

            // The rate panel is made visible only when the UI language is not Korean.
            if (Properties.Settings.Default.Language != "ko-KR")
                pnlVatRate.Visibility = Visibility.Visible;

            // Reads the flag from GVar.ConfigDB with "0" as the default, not from m_configDB,
            // while IsChanged and Save compare the checkbox against m_configDB.OptVatTypeFix.
            chkVattypeFix.IsChecked = GVar.ConfigDB.GetValue("부가세구분고정", "0").ToString() == "1";
        }

        private void btnVattypeFix_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("매입/정비 등록, 거래처 수정창만 해당됩니다.", "");
        }
    }
}
