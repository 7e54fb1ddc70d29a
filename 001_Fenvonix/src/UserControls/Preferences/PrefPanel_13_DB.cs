/*
 * Preference panel whose two checkboxes are saved to the database-backed Options object rather
 * than a PC file. Apart from one extra step in Save, it loads, compares and saves like the other
 * checkbox panels. After saving, it copies one key into a boolean property so other code can read
 * it without parsing the string again.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Fenvonix.BaseClasses;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 환경설정 [기능제한] 패널 (OptionsWindow 에서 생성). 기능제한_* DB 설정.
    /// </summary>
    [DesignTimeVisible(false)]
    public class PrefPanel_13_DB : UserControl, IPreferences
    {
        private Fenvonix.DbObject.Options m_config;

        private PrefCheckBox[] m_checks =
        {
            new PrefCheckBox("기능제한_간편로그인", "간편로그인 사용 (관리자)", "1", "0"),
            new PrefCheckBox("기능제한_거래중지", "거래중지 거래처도 관리자는 거래 가능", "1", "0"),
        };

        public PrefPanel_13_DB(Fenvonix.DbObject.Options _configDB)
        {
            m_config = _configDB;
            Content = PrefCheckBox.MakePanel(m_checks);
        }

        public bool IsValid() { return true; }
        public bool IsChanged() { return m_checks.Any(c => c.IsChanged(m_config)); }
        public void Save()
        {
            // The checkboxes are written first, so the GetValue below reads the value just saved.
            // Only an exact "1" sets the flag. A missing key falls back to "0", so it and any
            // other stored text leave the flag false.
            foreach (PrefCheckBox c in m_checks) c.Save(m_config);
            // 거래처 거래중지 확인(CustomersTable.IsSaleStopYn)은 OptAllowTStop 을 읽는다
            m_config.OptAllowTStop = m_config.GetValue("기능제한_거래중지", "0") == "1";
        }
        public void LoadSettings() { foreach (PrefCheckBox c in m_checks) c.LoadSettings(m_config); }
    }
}
