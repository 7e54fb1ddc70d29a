using System.ComponentModel;
using System.Windows.Controls;
using Fenvonix.BaseClasses;

namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 환경설정 [기능제한] 패널 (OptionsWindow 에서 생성). 이 패널이 저장하는 설정 항목은 없다.
    /// </summary>
    [DesignTimeVisible(false)]
    public class PrefPanel_13_DB : UserControl, IPreferences
    {
        private Fenvonix.DbObject.Options m_config;

        public PrefPanel_13_DB(Fenvonix.DbObject.Options _configDB)
        {
            m_config = _configDB;
        }

        public bool IsValid() { return true; }
        public bool IsChanged() { return false; }
        public void Save() { }
        public void LoadSettings() { }
    }
}
