/*
 * Lets the user toggle two report options that hide daily and monthly subtotals, stored through
 * the config passed in by the caller. LoadSettings has the helper set each checkbox, and IsChanged
 * compares each checkbox with its Tag as the original value. Save writes both settings only when
 * something changed, and closing with unsaved changes asks for confirmation.
 */
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fenvonix.BaseClasses;

using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
	/// <summary>
	/// CashBookReportOptionWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class CashBookReportOptionWindow : Window
	{
		OptionWindowHelper m_helper;
		IConfigManager m_cfgForm;

		DataTable m_dtTableTabStop;

		public CashBookReportOptionWindow(IConfigManager _cfgForm)
		{
			InitializeComponent();

			// The helper and the window share the caller's config object.
			this.m_helper = new OptionWindowHelper(_cfgForm);
			this.m_cfgForm = _cfgForm;

			this.Title += "(직원별설정)";
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
			{
				Close();
				return;
			}
			InitControls();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// A null Tag means the settings never loaded, so no prompt is shown; answering No
			// cancels the close.
			if (this.DialogResult != true && chkMonthSumHidden.Tag != null && IsChanged() && MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE) == MessageBoxResult.No)
			{
				e.Cancel = true;
				return;
			}

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
			{
				Fenvonix.Modules.ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// Saving is refused with a message when neither checkbox differs from its loaded
			// value.
			if (!IsChanged())
			{
				MsgBox.ShowInformation("수정된 내용이 없습니다.");
				return;
			}

			if (!SaveSettings()) return;

			// The message is shown over the owner because this window closes right after.
			FloatMsg.Show(Fenvonix.Properties.Resources.MSG_SAVE_SUCC, this.Owner, false, 1000);

			this.DialogResult = true;
		}

		bool InitControls()
		{
			LoadSettings();

			return true;
		}


		void LoadSettings()
		{
			m_helper.LoadSettingCheckBox(chkDaySumHidden, "계정별입출현황_일계생략", true);
			m_helper.LoadSettingCheckBox(chkMonthSumHidden, "계정별입출현황_월계생략", true);
		}

		bool IsChanged()
		{
			// Casting Tag to bool relies on LoadSettings having run first.
			if ((bool)chkDaySumHidden.Tag != chkDaySumHidden.IsChecked) return true;
			if ((bool)chkMonthSumHidden.Tag != chkMonthSumHidden.IsChecked) return true;


			return false;
		}

		bool IsValid()
		{
			return true;
		}

		bool SaveSettings()
		{
			if (!IsValid()) return false;

			// These keys match the ones LoadSettings reads, so the next load shows the saved
			// state.
			m_helper.SaveSettingCheckBox(chkDaySumHidden, "계정별입출현황_일계생략");
			m_helper.SaveSettingCheckBox(chkMonthSumHidden, "계정별입출현황_월계생략");


			return true;
		}

	}
}
