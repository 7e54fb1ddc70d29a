using System.ComponentModel;
using System.Windows.Controls;
using Fenvonix.BaseClasses;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 환경설정 [전표] 패널 (OptionsWindow 에서 생성). 이 패널이 저장하는 설정 항목은 없다.
    /// </summary>
    [DesignTimeVisible(false)]
    public class PrefPanel_11_PC : UserControl, IPreferences
    {
        private ZalneVia.IConfigManager m_config;

        public PrefPanel_11_PC(ZalneVia.IConfigManager _configFile)
        {
            m_config = _configFile;
        }

        public bool IsValid() { return true; }
        public bool IsChanged() { return false; }
        public void Save() { }
        public void LoadSettings() { }
    }
}
