/*
 * Edits the top and left print margins for tax invoices and picks the printer for them. The
 * constructor gets a config store keyed by the caller's window name. On load, the shared loader
 * must succeed before the margins are read, with "0" as the default. The printer list is then
 * filled and a printer is selected. Saving, by button or F2, writes the margins to that store and
 * the printer to the application settings, then closes with a true result. The printer group is
 * hidden when the caller name is "SaleTaxPrintWindow".
 */
using ZalneVia;

namespace Fenvonix
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Fenvonix.Modules;
    using Fenvonix.Properties;
    using System.Drawing.Printing;
    using System.Printing;
    using MjWpfControls;

    public partial class SaleTaxMarginWindow : Window
    {
        #region Field(s)
        string m_WindowName = string.Empty;
        IConfigManager m_cfgForm = null;
        public SaleTaxMarginWindow(string _m_WindowName)
        {
            InitializeComponent();
            m_WindowName = _m_WindowName;
            // Because the key is the caller-supplied name, each caller name keeps its own margin
            // values.
            m_cfgForm = GMod.GetUserConfig(_m_WindowName, 1);
        }
        #endregion

        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared loader returns false, the window closes before any config value is
            // read.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            //세금계산서 인쇄여백 설정
            txtUpMargin.Text = m_cfgForm.GetValue("txtUpMargin", "0");
            txtLeftMargin.Text = m_cfgForm.GetValue("txtLeftMargin", "0");
            txtUpMargin.Focus();
            //프린터 설정
            SetPrint();

            //거래명세서에서 바로 띄워질 경우 Print 설정 선택하지 못하도록
            if (m_WindowName == "SaleTaxPrintWindow")
            {
                grb_Print.Visibility = Visibility.Collapsed;
            }
            else
            {
                grb_Print.Visibility = Visibility.Visible;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F2 - Save
            if (e.Key == System.Windows.Input.Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // Only F2 with no modifier keys triggers this. It runs the same handler as a
                // click, and Handled stops the key from going any further.
                ControlsUtil.PerformClick(btnSave);
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The texts are stored exactly as typed, with no numeric check here.
            m_cfgForm.SetValue("txtUpMargin", this.txtUpMargin.Text.ToString());
            m_cfgForm.SetValue("txtLeftMargin", this.txtLeftMargin.Text.ToString());

            // If no printer is selected, the saved printer setting is left as it was.
            if (cmbPrint_Setting.SelectedItem != null)
            {
                Settings.Default.Printer_Tax = cmbPrint_Setting.SelectedItem.ToString();
                Settings.Default.Save();
            }

            // For a window opened with ShowDialog, setting DialogResult closes it, and Closing
            // then runs the shared closing step.
            this.DialogResult = true;

        }
        #endregion

        private void cmbPrint_Setting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty when the selection goes from nothing to an item, as in
            // SetPrint's first assignment. So restoring the saved printer does not write the
            // settings again; only a change from an existing selection saves.
            if (e.RemovedItems.Count == 0)
                return;

            if (cmbPrint_Setting.SelectedItem != null)
            {
                Settings.Default.Printer_Tax = cmbPrint_Setting.SelectedItem.ToString();
                Settings.Default.Save();
            }
        }

        private void SetPrint()
        {
            string defPrinterStr = string.Empty;
            //프린터 리스트
            foreach (String strPrinter in PrinterSettings.InstalledPrinters)
            {
                cmbPrint_Setting.Items.Add(strPrinter);
            }

            //디폴트 프린터 
            if (GMod.DrivePrintYn())
            {
                // Without this check, defPrinterStr stays empty.
                LocalPrintServer print = new LocalPrintServer();
                defPrinterStr = print.DefaultPrintQueue.FullName;
            }

            //프린터 설정
            if (Settings.Default.Printer_Tax == "")
            {
                // An empty saved setting falls back to the default printer name. An empty name, or
                // a saved name that is not installed, matches no string item, so no printer is
                // selected.
                cmbPrint_Setting.SelectedItem = defPrinterStr;
            }
            else
            {
                cmbPrint_Setting.SelectedItem = Settings.Default.Printer_Tax;
            }
        }
    }
}
