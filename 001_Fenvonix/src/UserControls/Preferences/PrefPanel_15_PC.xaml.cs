/*
 * Edits one print scale value kept in application Settings. It is shown in a combo box whose Tag
 * holds the loaded value, so IsChanged and Save can compare numerically.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Properties;
using ZalneVia;
using MjWpfControls;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix.UserControls.Preferences
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class PrefPanel_15_PC : UserControl, IPreferences
    {
        public PrefPanel_15_PC(ZalneVia.IConfigManager _configFile)
        {
            InitializeComponent();
            m_configFile = _configFile;
        }

        private ZalneVia.IConfigManager m_configFile;

        #region IPreferences 멤버
        public bool IsValid()
        {
            //화면이 너무 작을 경우 자동화하기(70%~200%)
            double v = GMod.ConvertToDouble(cmbPrintControl.Text);
            // Out-of-range input is corrected rather than rejected: for example, 50 or 250 becomes
            // "96", and validation still returns true.
            if (v < 70 || v > 200)
            {
                cmbPrintControl.Text = "96";
            }
            return true;
        }
        public bool IsChanged()
        {
            double v = GMod.ConvertToDouble(cmbPrintControl.Text);
            // The comparison is numeric, so "96" and "96.0" count as the same value.
            if (GMod.ConvertToDouble(cmbPrintControl.Tag.ToString()) != v)
            {
                return true;
            }

            return false;
        }
        public void Save()
        {
            //화면이 너무 작을 경우 자동화하기
            double v = GMod.ConvertToDouble(cmbPrintControl.Text);
            if (GMod.ConvertToDouble(cmbPrintControl.Tag.ToString()) != v)
            {
                Settings.Default.PrintControl = v;
            }
            // Settings are persisted even when PrintControl was not changed.
            Settings.Default.Save();
        }
        public void LoadSettings()
        {
            cmbPrintControl.Text = Settings.Default.PrintControl.ToString();
            // Tag stores the number itself; IsChanged and Save turn it back into text and convert
            // it again.
            cmbPrintControl.Tag = Settings.Default.PrintControl;
            PrefPanelHelper.DisplayDefaultIndicator(cmbPrintControl, "96", true);
        }
        #endregion
    }
}
