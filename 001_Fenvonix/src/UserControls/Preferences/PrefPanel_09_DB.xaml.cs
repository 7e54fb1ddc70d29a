/*
 * Edits product search and entry settings stored as string values in an Options object: office and
 * customer part filters, a per-part main store, hiding parts for the logged-in office, an
 * admin-only part-code edit permission and a quantity entry limit. LoadSettings reads each key,
 * treats only the exact string "True" as checked, and keeps the loaded value in each control's
 * Tag. IsChanged and Save compare the current state with those Tags, so LoadSettings must run
 * first or the bool casts on null Tags throw. Save writes through SetValue only and leaves the
 * Tags and Options properties as they are.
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
    /// PrefPanel_09_DB.xaml에 대한 상호 작용 논리
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class PrefPanel_09_DB : UserControl, IPreferences
    {
        Options m_configDB;

        public PrefPanel_09_DB(Options _configDB)
        {
            InitializeComponent();
            m_configDB = _configDB;
        }
        public bool IsValid() { return true; }
        public bool IsChanged()
        {
            if ((bool)chkProdFilterByOffice.Tag != chkProdFilterByOffice.IsChecked)
                return true;
            if ((bool)chkProdCategoryFilterByOffice.Tag != chkProdCategoryFilterByOffice.IsChecked)
                return true;
            if ((bool)chkProdFilterByCust.Tag != chkProdFilterByCust.IsChecked)
                return true;
            if ((bool)chkProdCategoryFilterByCust.Tag != chkProdCategoryFilterByCust.IsChecked)
                return true;
            if ((bool)chkProdScode.Tag != chkProdScode.IsChecked)
                return true;
            if ((bool)chkProductOnlyOfficeHidden.Tag != chkProductOnlyOfficeHidden.IsChecked)
                return true;
            // 관리자권한일때만 보이므로..
            if (GVar.LoginUser.IsAdmin)
            {
                // This checkbox gets a Tag only when LoadSettings runs for an admin, so it is read
                // under the same condition; for other users its Tag is null and the cast would
                // throw.
                if ((bool)chkProdCode1ChangeYn.Tag != chkProdCode1ChangeYn.IsChecked)
                    return true;
            }
            if ((bool)chkProdScode.Tag != chkProdScode.IsChecked)
                return true;
            // Compared as text, so "05" against a loaded "5" counts as a change.
            if (txtLimitQty.Tag.ToString() != txtLimitQty.Text.ToString())
                return true;
            return false;
        }
        public void Save()
        {
            if ((bool)chkProdFilterByOffice.Tag != chkProdFilterByOffice.IsChecked)
            {
                // For a checked or unchecked box, bool?.ToString() gives "True" or "False", the
                // exact strings LoadSettings compares against.
                m_configDB.SetValue("사업장별지정부품만검색", chkProdFilterByOffice.IsChecked.ToString());
            }
            if ((bool)chkProdCategoryFilterByOffice.Tag != chkProdCategoryFilterByOffice.IsChecked)
            {
                m_configDB.SetValue("사업장별지정부품소분류만검색", chkProdCategoryFilterByOffice.IsChecked.ToString());
            }
            if ((bool)chkProdFilterByCust.Tag != chkProdFilterByCust.IsChecked)
            {
                m_configDB.SetValue("거래처별지정부품만검색", chkProdFilterByCust.IsChecked.ToString());
            }
            if ((bool)chkProdCategoryFilterByCust.Tag != chkProdCategoryFilterByCust.IsChecked)
            {
                m_configDB.SetValue("거래처별지정부품소분류만검색", chkProdCategoryFilterByCust.IsChecked.ToString());
            }
            // The quantity limit is written on every Save, changed or not, as the raw text with no
            // number check.
            m_configDB.SetValue("수량입력제한", txtLimitQty.Text);
            if ((bool)chkProductOnlyOfficeHidden.Tag != chkProductOnlyOfficeHidden.IsChecked)
            {
                m_configDB.SetValue("로그인한사업장만지정", chkProductOnlyOfficeHidden.IsChecked.ToString());
            }
            // Same admin guard as in IsChanged: for non-admins this checkbox is never loaded and
            // its Tag stays unset.
            if (GVar.LoginUser.IsAdmin)
            {
                if ((bool)chkProdCode1ChangeYn.Tag != chkProdCode1ChangeYn.IsChecked)
                {
                    m_configDB.SetValue("부품코드수정허용", chkProdCode1ChangeYn.IsChecked.ToString());
                }
            }
            if ((bool)chkProdScode.Tag != chkProdScode.IsChecked)
            {
                m_configDB.SetValue("부품별주창고지정", chkProdScode.IsChecked.ToString());
            }
        }

        public void LoadSettings()
        {
            // Only the exact string "True" checks the box; "true", "1" or the "False" default
            // argument leave it unchecked.
            chkProdFilterByOffice.IsChecked = m_configDB.GetValue("사업장별지정부품만검색","False") == "True";
            chkProdFilterByOffice.Tag = chkProdFilterByOffice.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(chkProdFilterByOffice, false);

            chkProdCategoryFilterByOffice.IsChecked = m_configDB.GetValue("사업장별지정부품소분류만검색", "False") == "True";
            chkProdCategoryFilterByOffice.Tag = chkProdCategoryFilterByOffice.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(chkProdCategoryFilterByOffice, false);

            chkProdFilterByCust.IsChecked = m_configDB.GetValue("거래처별지정부품만검색", "False") == "True";
            chkProdFilterByCust.Tag = chkProdFilterByCust.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(chkProdFilterByCust, false);

            chkProdCategoryFilterByCust.IsChecked = m_configDB.GetValue("거래처별지정부품소분류만검색", "False") == "True";
            chkProdCategoryFilterByCust.Tag = chkProdCategoryFilterByCust.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(chkProdCategoryFilterByCust, false);

            chkProdScode.IsChecked = m_configDB.GetValue("부품별주창고지정", "False") == "True";
            chkProdScode.Tag = chkProdScode.IsChecked;

            chkProductOnlyOfficeHidden.IsChecked = m_configDB.GetValue("로그인한사업장만지정", "False") == "True";
            chkProductOnlyOfficeHidden.Tag = chkProductOnlyOfficeHidden.IsChecked;
            PrefPanelHelper.DisplayDefaultIndicator(chkProductOnlyOfficeHidden, false);
            // Shown and loaded only for admins; for other users it keeps its markup visibility and
            // its Tag stays null.
            if (GVar.LoginUser.IsAdmin)
            {
                chkProdCode1ChangeYn.Visibility = Visibility.Visible;
                chkProdCode1ChangeYn.IsChecked = m_configDB.GetValue("부품코드수정허용", "False") == "True";
                chkProdCode1ChangeYn.Tag = chkProdCode1ChangeYn.IsChecked;
                PrefPanelHelper.DisplayDefaultIndicator(chkProdCode1ChangeYn, false);
            }
            // Passes "0" as the default, and the Tag keeps the loaded text so IsChanged can detect
            // edits.
            txtLimitQty.Text = m_configDB.GetValue("수량입력제한", "0");
            txtLimitQty.Tag = txtLimitQty.Text;
        }

        private void btnProdScode_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("사업장별 부품 입/출고창고 설정을 할 경우\n" +
                                       "매입/출 등록 시 부품의 등록된 입/출고 창고로\n 전표가 등록됩니다.", "확인");
        }

        /// <summary>
        /// Checking the per-part main store box disables two store-fix checkboxes elsewhere in the
        /// same window, and unchecking it enables them again; both are looked up by Name in the
        /// window's logical tree.
        /// </summary>
        private void chkProdScode_Click(object sender, RoutedEventArgs e)
        {
            // True when the box is unchecked or indeterminate, which is when the store-fix
            // checkboxes should stay usable.
            bool _isFixed = chkProdScode.IsChecked != true;
            var _window = Window.GetWindow(this);
            // If the panel is not hosted in a window yet, nothing changes; a store-fix checkbox
            // that is not found is skipped the same way.
            if (_window == null) return;
            var _chkFixUserStore = LogicalTreeHelper.FindLogicalNode(_window, "chkFixUserStore") as CheckBox;
            if (_chkFixUserStore != null)
                _chkFixUserStore.IsEnabled = _isFixed;
            var _chkFixUserStoreAdmin = LogicalTreeHelper.FindLogicalNode(_window, "chkFixUserStoreAdmin") as CheckBox;
            if (_chkFixUserStoreAdmin != null)
                _chkFixUserStoreAdmin.IsEnabled = _isFixed;
        }

        /// <summary>
        /// Help button handler that shows which screens the quantity entry limit applies to.
        /// </summary>
        private void btnQLimitQty_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("전표에 일정 수량 이상 입력을 제한합니다.\n\n" +
                                   "적용화면\n" +
                                    "견적서, 매입/정비등록, 재고이동, POS", "확인");
        }
    }
}
