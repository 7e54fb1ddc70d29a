/*
 * Edits four invoice-advertising options: two check boxes and two text fields. Their values are
 * loaded from GVar.ConfigDB and saved through the Options instance passed to the constructor.
 * LoadSettings must run before IsChanged, because it copies each loaded value into the control's
 * Tag and IsChanged compares the current value against that Tag. The direct-input check box
 * decides whether the two text rows are visible, both at load and on click. The static
 * PrintOptionControl reference lets other code call ShowADCheck on the most recently built panel.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Properties;
using ZalneVia;
using MjWpfControls;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix.UserControls.Preferences
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class PrefPanel_15_DB : UserControl, IPreferences
    {
        /// <summary>
        /// Builds the invoice advertising panel over the given option store; both option groups are
        /// shown only when GMod.IsRalnetiaOffice() returns true and are collapsed otherwise.
        /// </summary>
        public PrefPanel_15_DB(Options _configDB)
        {
            InitializeComponent();
            PrintOptionControl = this;
            m_configDB = _configDB;

            if (GMod.IsRalnetiaOffice() == true)
            {
                spMjView.Visibility = Visibility.Visible;
                spMjEdit.Visibility = Visibility.Visible;
            }
            else
            {
                spMjView.Visibility = Visibility.Collapsed;
                spMjEdit.Visibility = Visibility.Collapsed;
            }
        }


        private Options m_configDB;
        /// <summary>
        /// Holds the most recently constructed panel, assigned in the constructor, so ShowADCheck
        /// can be reached without an instance reference; it can make spMjView visible even after
        /// the constructor collapsed it.
        /// </summary>
        public static PrefPanel_15_DB PrintOptionControl;
        #region IPreferences 멤버
        public bool IsValid()
        {
            return true;
        }
        public bool IsChanged()
        {
            // Each Tag holds the value captured in LoadSettings; the first of the four controls
            // that differs from its Tag returns true at once.
            if ((bool)chkSlipBottomMjView.Tag != chkSlipBottomMjView.IsChecked) { return true; }
            if ((bool)chkSlipBottomMjEdit.Tag != chkSlipBottomMjEdit.IsChecked) { return true; }
            if (txtSlipBottomMj_From.Tag.ToString() != txtSlipBottomMj_From.Text) { return true; }
            if (txtSlipBottomMj_To.Tag.ToString() != txtSlipBottomMj_To.Text) { return true; }

            return false;
        }
        public void Save()
        {
            // IsChecked.ToString() writes "True" or "False", the same form that bool.Parse reads
            // back in LoadSettings.
            m_configDB.SetValue("엠제이광고표시안함", chkSlipBottomMjView.IsChecked.ToString());
            m_configDB.SetValue("엠제이광고직접입력", chkSlipBottomMjEdit.IsChecked.ToString());
            m_configDB.SetValue("명세표광고_공급자", txtSlipBottomMj_From.Text);
            m_configDB.SetValue("명세표광고_공급받는자", txtSlipBottomMj_To.Text);
        }
        public void LoadSettings()
        {
            {
                // With no stored value, the default "False" leaves the box unchecked; the result
                // is then copied to Tag as the baseline for IsChanged.
                chkSlipBottomMjView.IsChecked = bool.Parse(GVar.ConfigDB.GetValue("엠제이광고표시안함", "False"));
                chkSlipBottomMjView.Tag = chkSlipBottomMjView.IsChecked;
                PrefPanelHelper.DisplayDefaultIndicator(chkSlipBottomMjView, false);

                chkSlipBottomMjEdit.IsChecked = bool.Parse(GVar.ConfigDB.GetValue("엠제이광고직접입력", "False"));
                chkSlipBottomMjEdit.Tag = chkSlipBottomMjEdit.IsChecked;
                PrefPanelHelper.DisplayDefaultIndicator(chkSlipBottomMjEdit, false);

                txtSlipBottomMj_From.Text = GVar.ConfigDB.GetValue("명세표광고_공급자", "");
                txtSlipBottomMj_From.Tag = txtSlipBottomMj_From.Text;

                txtSlipBottomMj_To.Text = GVar.ConfigDB.GetValue("명세표광고_공급받는자", "");
                txtSlipBottomMj_To.Tag = txtSlipBottomMj_To.Text;


                // The text rows are shown only while direct input is checked, which is the same
                // rule chkSlipBottomMjEdit_Click applies when the user toggles the box.
                if (chkSlipBottomMjEdit.IsChecked == true)
                {
                    dpSlipBottomMj_From.Visibility = Visibility.Visible;
                    dpSlipBottomMj_To.Visibility = Visibility.Visible;
                }
                else
                {
                    dpSlipBottomMj_From.Visibility = Visibility.Collapsed;
                    dpSlipBottomMj_To.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion


        private void chkSlipBottomMjEdit_Click(object sender, RoutedEventArgs e)
        {
            if (chkSlipBottomMjEdit.IsChecked == true)
            {
                dpSlipBottomMj_From.Visibility = Visibility.Visible;
                dpSlipBottomMj_To.Visibility = Visibility.Visible;
            }
            else
            {
                dpSlipBottomMj_From.Visibility = Visibility.Collapsed;
                dpSlipBottomMj_To.Visibility = Visibility.Collapsed;
            }
        }
        private void chkSlipBottomMjEdit_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#18646");
        }

        public void ShowADCheck()
        {
            spMjView.Visibility = Visibility.Visible;
        }
    }
}
