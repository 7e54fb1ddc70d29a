/*
 * Data preference page that sets how many decimal places quantities, unit prices and amounts use.
 * Each combo's SelectedIndex is itself the decimal count. LoadSettings selects the counts cached
 * on the Options object, IsChanged compares against them, and Save writes changed counts to the
 * store and updates the cache only when the write succeeds. The public static m_iQtyPoint follows
 * the quantity combo as it changes, so the pending quantity precision is readable from outside the
 * class before saving.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using ZalneVia;
using Fenvonix.BaseClasses;


namespace Fenvonix.UserControls.Preferences
{
    /// <summary>
    /// 데이터설정
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class PrefPanel_02_DB : UserControl, IPreferences
    {
        #region " private : 변수 "

        private Fenvonix.DbObject.Options m_configDB;

        /// <summary>
        /// Static, so one value covers every instance: the last loaded or user-selected quantity
        /// decimal count.
        /// </summary>
        public static int m_iQtyPoint;

        #endregion


        #region " initialize "
        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="_configDB"></param>
        public PrefPanel_02_DB(Fenvonix.DbObject.Options _configDB)
        {
            InitializeComponent();
            m_configDB = _configDB;
        }

        #endregion


        #region " interface : IPreferences "

        public bool IsValid()
        {
            // SelectedIndex -1 means nothing is selected. The checks stop at the first empty combo
            // and show its message.
            if (cmbQty.SelectedIndex == -1)
            {
                MessageBox.Show("수량 소수점 설정이 잘못되었습니다.");
                return false;
            }

            if (cmbPrice.SelectedIndex == -1)
            {
                MessageBox.Show("단가 소수점 설정이 잘못되었습니다.");
                return false;
            }

            if (cmbAmt.SelectedIndex == -1)
            {
                MessageBox.Show("금액 소수점 설정이 잘못되었습니다.");
                return false;
            }
            
            return true;
        }

        public bool IsChanged()
        {
            if (cmbQty.SelectedIndex != m_configDB.OptQtyDecNum)
                return true;

            if (cmbPrice.SelectedIndex != m_configDB.OptPriceDecNum)
                return true;

            if (cmbAmt.SelectedIndex != m_configDB.OptAmtDecNum)
                return true;
            
            return false;
        }

        public void Save()
        {
            // 수량소수점
            if (cmbQty.SelectedIndex != m_configDB.OptQtyDecNum)
            {
                // OptQtyDecNum is updated only if SetValue reports success, so a failed write
                // still shows up as a change on the next IsChanged.
                if (m_configDB.SetValue("수량소수점수", cmbQty.SelectedIndex.ToString()))
                    m_configDB.OptQtyDecNum = cmbQty.SelectedIndex;

                // ON수량소수점수 is capped at the new quantity count, and a missing value reads as "0".
                // Example: with a stored 3, a new count of 2 lowers it to 2, while a new count of
                // 4 leaves it at 3.
                if(cmbQty.SelectedIndex < Convert.ToInt32(m_configDB.GetValue("ON수량소수점수","0")))
                    m_configDB.SetValue("ON수량소수점수", cmbQty.SelectedIndex.ToString());
            }

            // 단가소수점
            if (cmbPrice.SelectedIndex != m_configDB.OptPriceDecNum)
            {
                if (m_configDB.SetValue("단가소수점수", cmbPrice.SelectedIndex.ToString()))
                    m_configDB.OptPriceDecNum = cmbPrice.SelectedIndex;
            }

            // 금액소수점
            if (cmbAmt.SelectedIndex != m_configDB.OptAmtDecNum)
            {
                if (m_configDB.SetValue("금액소수점수", cmbAmt.SelectedIndex.ToString()))
                    m_configDB.OptAmtDecNum = cmbAmt.SelectedIndex;
            }
        }


        /// <summary>
        /// 옵션설정
        /// </summary>
        public void LoadSettings()
        {
            cmbQty.SelectedIndex = m_configDB.OptQtyDecNum;
            PrefPanelHelper.DisplayDefaultIndicator(cmbQty, 0);

            cmbPrice.SelectedIndex = m_configDB.OptPriceDecNum;
            PrefPanelHelper.DisplayDefaultIndicator(cmbPrice, 0);

            cmbAmt.SelectedIndex = m_configDB.OptAmtDecNum;
            PrefPanelHelper.DisplayDefaultIndicator(cmbAmt, 0);
            
            m_iQtyPoint = m_configDB.OptQtyDecNum;
        }
        #endregion


        private void cmbQty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty RemovedItems means the combo went from no selection to one, as on first
            // load. LoadSettings sets m_iQtyPoint itself in that case.
            if (e.RemovedItems.Count == 0)
                return;

            m_iQtyPoint = cmbQty.SelectedIndex;

        }
    }
}
