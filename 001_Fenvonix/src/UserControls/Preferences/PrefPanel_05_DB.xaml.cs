/*
 * Shows and saves three stock settings held in an Options object: a pair of alert checkboxes
 * packed into one integer, a stock-sharing flag and a flag that blocks stock moves when stock is
 * short. LoadSettings fills the checkboxes and must run before IsChanged or Save, because it
 * stores the alert baseline in each alert checkbox's Tag and the later casts of Tag to bool need
 * it set. Save writes each differing value through SetValue and updates the matching Options
 * property only when SetValue returns true.
 */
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
    /// PrefPanel_05_DB.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class PrefPanel_05_DB : UserControl, IPreferences
    {
        /// <summary>
        /// Options instance passed in by the caller; every read and write in this panel goes
        /// through it.
        /// </summary>
        private Options m_configDB;

        public PrefPanel_05_DB(Options _configDB)
        {
            InitializeComponent();
            m_configDB = _configDB;
        }

        public bool IsValid() { return true; }
        public bool IsChanged()
        {
            // The alert checkboxes are compared with the state captured in their Tag at load time,
            // while the other two checkboxes are compared with the Options properties directly.
            if ((bool)chkStockAlert1.Tag != chkStockAlert1.IsChecked || (bool)chkStockAlert2.Tag != chkStockAlert2.IsChecked)
                return true;
            if (chkStockShare.IsChecked != m_configDB.OptUseStockShare)
                return true;
            if (chkStockCurrentOutDontMove.IsChecked != m_configDB.OptStockCurrentOutDontMove)
                return true;
            return false;
        }
        public void Save()
        {
            if ((bool)chkStockAlert1.Tag != chkStockAlert1.IsChecked || (bool)chkStockAlert2.Tag != chkStockAlert2.IsChecked)
            {
                // Packs the two checkboxes into bits: the first box adds 1 and the second adds 2,
                // so both checked gives 3 and only the second gives 2.
                int i = 0;
                if ((bool)chkStockAlert1.IsChecked) i++;
                if ((bool)chkStockAlert2.IsChecked) i += 2;

                if (m_configDB.SetValue("적정재고부족알림", i.ToString()))
                {
                    // Set only after SetValue returns true, so a failed write leaves the property
                    // at its old value.
                    m_configDB.OptStockAlert = i;
                }
            }
            if (chkStockShare.IsChecked != m_configDB.OptUseStockShare)
            {
                if (m_configDB.SetValue("사업장재고공유", (chkStockShare.IsChecked == true) ? "1" : "0"))
                {
                    m_configDB.OptUseStockShare = (bool)chkStockShare.IsChecked;
                }
            }
            if (chkStockCurrentOutDontMove.IsChecked != m_configDB.OptStockCurrentOutDontMove)
            {
                if (m_configDB.SetValue("재고이동시재고없는경우이동불가", (chkStockCurrentOutDontMove.IsChecked == true) ? "1" : "0"))
                {
                    m_configDB.OptStockCurrentOutDontMove = (bool)chkStockCurrentOutDontMove.IsChecked;
                }
            }
        }

        public void LoadSettings()
        {
            // Unpacks the bit value written by Save; a value outside 0 to 3 matches no case and
            // leaves both checkboxes in whatever state they already had.
            switch (m_configDB.OptStockAlert)
            {
                case 0: // Empty
                    chkStockAlert1.IsChecked = false;
                    chkStockAlert2.IsChecked = false;
                    break;
                case 1:
                    chkStockAlert1.IsChecked = true;
                    chkStockAlert2.IsChecked = false;
                    break;
                case 2:
                    chkStockAlert1.IsChecked = false;
                    chkStockAlert2.IsChecked = true;
                    break;
                case 3: // Both
                    chkStockAlert1.IsChecked = true;
                    chkStockAlert2.IsChecked = true;
                    break;
            }
            // These baselines are what IsChanged and Save compare against for the alert
            // checkboxes.
            chkStockAlert1.Tag = chkStockAlert1.IsChecked;
            chkStockAlert2.Tag = chkStockAlert2.IsChecked;

            PrefPanelHelper.DisplayDefaultIndicator(chkStockAlert1, true);
            PrefPanelHelper.DisplayDefaultIndicator(chkStockAlert2, true);

            chkStockShare.IsChecked = m_configDB.OptUseStockShare;
            PrefPanelHelper.DisplayDefaultIndicator(chkStockShare, false);

            chkStockCurrentOutDontMove.IsChecked = m_configDB.OptStockCurrentOutDontMove;
            PrefPanelHelper.DisplayDefaultIndicator(chkStockCurrentOutDontMove, false);
        }

        /// <summary>
        /// Help button handler that shows a fixed information message about the stock-sharing
        /// option.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("전사업장 재고공유란?" + "\n\n" +
                "정비/매입등록창, 부품검색창등에 재고량을 보여줄때" + "\n" +
                "모든 사업장(본사,지사,대리점등)의 재고량을 합산하여 보여주는 기능입니다.", "");
        }

        private void btnHelp2_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("재고부족 시 재고이동 제한이란?" + "\n\n" +
                "창고간 재고 이동, 창고간 재고 이동 계획," + "\n" +
                "재고이동 엑셀 가져오기에서 창고에 재고가 부족한 경우" + "\n" +
                "재고이동을 제한하는 기능입니다.", "");
        }
    }
}
