/*
 * Preference panel that shows a fixed list of checkboxes, each tied to a key in a per-PC config
 * store, and handles them as a group. The constructor builds the visible panel from the array.
 * IsChanged, Save and LoadSettings each loop over that same array against the stored config.
 * IsChanged is true as soon as one checkbox differs, and IsValid always passes.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Fenvonix.BaseClasses;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 환경설정 [상품] 패널 (OptionsWindow 에서 생성). 부품검색창과 부품 관련 PC 설정.
    /// </summary>
    [DesignTimeVisible(false)]
    public class PrefPanel_09_PC : UserControl, IPreferences
    {
        /// <summary>
        /// Store passed in by the owner; every checkbox reads and writes its own key through it.
        /// </summary>
        private ZalneVia.IConfigManager m_config;

        private PrefCheckBox[] m_checks =
        {
            new PrefCheckBox("부품검색시1건활성화", "부품검색 결과가 1건이어도 검색창에서 선택"),
            new PrefCheckBox("부품검색시창고별재고", "부품검색시 창고별 재고 보기"),
            new PrefCheckBox("주매입처부품만검색", "매입등록시 주매입처 부품만 검색"),
            new PrefCheckBox("거래처직전거래부품", "부품검색시 거래처 직전 거래부품 표시"),
            new PrefCheckBox("거래처예전거래부품", "부품검색시 거래처 예전 거래부품 표시"),
            new PrefCheckBox("부품메이커정렬", "부품메이커 이름순 정렬", "1", "0"),
            new PrefCheckBox("실시간원가표시", "실시간 원가 표시"),
        };

        public PrefPanel_09_PC(ZalneVia.IConfigManager _configFile)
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
