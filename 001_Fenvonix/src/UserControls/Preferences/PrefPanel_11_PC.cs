/*
 * Preference panel with two checkboxes kept in a per-PC config store. It works the same way as the
 * other checkbox panels: the array builds the UI once, and each interface method loops over it
 * against the store given to the constructor.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Fenvonix.BaseClasses;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 환경설정 [3-1. 전표] 패널 (OptionsWindow 에서 생성). 정비등록시 첫거래 알림 (PC 설정).
    /// </summary>
    [DesignTimeVisible(false)]
    public class PrefPanel_11_PC : UserControl, IPreferences
    {
        private ZalneVia.IConfigManager m_config;

        /// <summary>
        /// Each entry is one key in the store. Adding a line here adds a row to the panel and
        /// includes it in change checks, saving and loading.
        /// </summary>
        private PrefCheckBox[] m_checks =
        {
            new PrefCheckBox("정비시첫거래부품알림", "정비등록시 첫거래 부품일 경우 알림"),
            new PrefCheckBox("정비시첫거래정비알림", "정비등록시 첫거래 정비일 경우 알림"),
        };

        public PrefPanel_11_PC(ZalneVia.IConfigManager _configFile)
        {
            m_config = _configFile;
            Content = PrefCheckBox.MakePanel(m_checks);
        }

        public bool IsValid() { return true; }
        public bool IsChanged() { return m_checks.Any(c => c.IsChanged(m_config)); }
        public void Save() { foreach (PrefCheckBox c in m_checks) c.Save(m_config); }
        public void LoadSettings() { foreach (PrefCheckBox c in m_checks) c.LoadSettings(m_config); }
    }
}
