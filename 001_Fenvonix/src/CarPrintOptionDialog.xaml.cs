/*
 * Lets the user pick a printer and top and left margins for one of three print kinds, chosen by
 * the mode passed to the constructor. On load it fills the printer list from the installed
 * printers, then preselects the stored printer and margins for that mode. When the window closes
 * with DialogResult true (Save button or F2), it writes the choices back into the application
 * settings and saves them. Closing any other way leaves the stored settings unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing.Printing;
using System.Printing;
using MjWpfControls;
using ZalneVia;
using Fenvonix.Modules;


namespace Fenvonix {
	/// <summary>
	/// CarPrintOptionDialog.xaml에 대한 상호 작용 논리
	/// </summary>
	[DesignTimeVisible(false)]
	public partial class CarPrintOptionDialog : Window {
		#region 멤버필드
		private IConfigManager m_cfgForm = null;
		/// <summary>
		/// Chooses which settings group LoadSettings and SaveSettings use; a mode outside the three
		/// handled values loads an empty printer and "0" margins, and saves nothing but still calls
		/// Save().
		/// </summary>
		private PrintDialogMode m_Mode;
		#endregion


		#region 생성자
		public CarPrintOptionDialog(IConfigManager cfgForm, PrintDialogMode _m_Mode) {
			InitializeComponent();

			this.m_cfgForm = cfgForm;
			this.m_Mode = _m_Mode;
		}
		#endregion


		#region 메소드
		/// <summary>
		/// The combo must be filled before LoadSettings sets SelectedValue, or the stored printer
		/// name would have no item to match.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			InitControls();
			LoadSettings();
		}


		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Only an accepting close saves; btnClose or the window's close box leave DialogResult
			// not true, so edits are dropped.
			if(this.DialogResult == true) {
				SaveSettings();
			}
		}


		private void InitControls() {
			// Items are plain printer-name strings, matching what LoadSettings selects by and
			// SaveSettings stores.
			foreach(String sPrinter in PrinterSettings.InstalledPrinters) {
				this.cmbPrinter.Items.Add(sPrinter);
			}
		}


		private void LoadSettings() {
			string sPrinterKey = string.Empty;
			string strUpMargin = "0";
			string strLeftMargin = "0";

			if(this.m_Mode == PrintDialogMode.WORKORD) {
				sPrinterKey = Properties.Settings.Default.Printer_WorkOrd;

				strUpMargin = Properties.Settings.Default.Printer_WorkOrd_UpMargin;
				strLeftMargin = Properties.Settings.Default.Printer_WorkOrd_LeftMargin;
			} else if(this.m_Mode == PrintDialogMode.ESTIMATE) {
				sPrinterKey = Properties.Settings.Default.Printer_Estimate;

				strUpMargin = Properties.Settings.Default.Printer_Estimate_UpMargin;
				strLeftMargin = Properties.Settings.Default.Printer_Estimate_LeftMargin;
			} else if(this.m_Mode == PrintDialogMode.SERVICE) {
				sPrinterKey = Properties.Settings.Default.Printer_WorkReceipt;

				strUpMargin = Properties.Settings.Default.Printer_WorkReceipt_UpMargin;
				strLeftMargin = Properties.Settings.Default.Printer_WorkReceipt_LeftMargin;
			}

			// A stored name takes priority; only an empty one falls back to the local default
			// print queue, and only when GMod.DrivePrintYn() is true.
			if(string.IsNullOrEmpty(sPrinterKey) && GMod.DrivePrintYn()) {
				LocalPrintServer objPrintServer = new LocalPrintServer();
				PrintQueue objPrintQueue = objPrintServer.DefaultPrintQueue;
				sPrinterKey = objPrintQueue.FullName;
			}

			// 초기선택
			this.cmbPrinter.SelectedValue = sPrinterKey;
			
			this.txtUpMargin.Text = strUpMargin;
			this.txtLeftMargin.Text = strLeftMargin;
		}
		

		private void SaveSettings() {
			// Convert.ToString turns a null SelectedItem into an empty string, so saving with no
			// printer stores "", which the next LoadSettings treats as unset.
			string sPrinter = Convert.ToString(this.cmbPrinter.SelectedItem);

			if(this.m_Mode == PrintDialogMode.WORKORD) {
				Properties.Settings.Default.Printer_WorkOrd = sPrinter;

				Properties.Settings.Default.Printer_WorkOrd_UpMargin = this.txtUpMargin.Text;
				Properties.Settings.Default.Printer_WorkOrd_LeftMargin = this.txtLeftMargin.Text;
			} else if(this.m_Mode == PrintDialogMode.ESTIMATE) {
				Properties.Settings.Default.Printer_Estimate = sPrinter;

				Properties.Settings.Default.Printer_Estimate_UpMargin = this.txtUpMargin.Text;
				Properties.Settings.Default.Printer_Estimate_LeftMargin = this.txtLeftMargin.Text;
			} else if(this.m_Mode == PrintDialogMode.SERVICE) {
				Properties.Settings.Default.Printer_WorkReceipt = sPrinter;

				Properties.Settings.Default.Printer_WorkReceipt_UpMargin = this.txtUpMargin.Text;
				Properties.Settings.Default.Printer_WorkReceipt_LeftMargin = this.txtLeftMargin.Text;
			}
			Properties.Settings.Default.Save();
		}


		private void btnSave_Click(object sender, RoutedEventArgs e) {
			// Setting DialogResult closes the modal window, which runs Window_Closing and so
			// SaveSettings.
			this.DialogResult = true;
		}


		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			switch(e.Key) {
				case Key.F2:	// 저장
					// F2 with any modifier held is passed through unhandled.
					if(e.KeyboardDevice.Modifiers == ModifierKeys.None) {
						ControlsUtil.PerformClick(this.btnSave);
						e.Handled = true;
					}
					break;
			}
		}
		

		private void btnClose_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}
		#endregion
	}
}
