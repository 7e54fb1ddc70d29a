/*
 * Collects the options for marking a reservation's unfinished items as maintenance-complete: a
 * processing date, automatic creation of maintenance slips, binding slips for the same customer,
 * jumping to the maintenance screen, automatic parts registration, and an employee. Both
 * constructors go through SetInitDialog, which builds the controls and loads this form's user
 * config. Window_Loaded then restores the saved choices into the controls. OK checks the date
 * against the last closing date, copies the control state into the Result properties, writes the
 * choices back to config and sets DialogResult.
 */
using ZalneVia;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Fenvonix
{
	/// <summary>
	/// ReserveSaveFixAllDialog.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class ReserveSaveFixAllDialog : Window
	{
		IConfigManager m_cfgForm;
		BizMode m_bizMode;

		DataRow m_masterRow;
		RadioButton[] m_rdoDateTypes;
		private bool m_bResultJumpToSaleCollapsed;
		/// <summary>
		/// Stays false when the first constructor is used, so InitControls then hides the export
		/// checkbox.
		/// </summary>
		private bool m_bExportToSaleVisible;
		public DateTime ResultDate { get; private set; }
		public bool ResultIsExportSale { get; private set; }
		public bool ResultIsBindSale { get; private set; }
		public bool ResultJumpToSale { get; private set; }
		public int ResultEmp { get; private set; }
		public int ResultRdoDateTypes { get; private set; }
		public bool ResultInsertProd { get; private set; }
		public int ResultCcode { get; set; }
		public int ResultCarCode { get; set; }

		public ReserveSaveFixAllDialog(DataRow _mastRow, bool _isExportToSaleAll = true)
		{
			SetInitDialog(_mastRow);

			stp_employee.Visibility = Visibility.Hidden;

			// This constructor always hides the employee picker; the flag only picks the title and
			// the message text.
			if(_isExportToSaleAll)
			{
				Title = "선택정비완료 처리";
				rname.Content = "선택된 예약내역의 미완료건을 모두 정비완료처리합니다.";
			}
			else
			{
				Title = "일괄정비완료 처리";
				rname.Content = "※ 예약내역의 미완료건을 모두 정비완료처리합니다.";
			}
		}

		public ReserveSaveFixAllDialog(DataRow _mastRow, bool _bResultJumpToSaleVisible, bool _bExportToSaleVisible = true)
		{
			SetInitDialog(_mastRow);
			m_bResultJumpToSaleCollapsed = _bResultJumpToSaleVisible;
			m_bExportToSaleVisible = _bExportToSaleVisible;
			stp_employee.Visibility = Visibility.Visible;
		}

		private void SetInitDialog(DataRow _mastRow)
		{
			// Must run before the radio buttons are gathered below, since they are created by the
			// XAML.
			InitializeComponent();
			m_masterRow = _mastRow;
			m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
			m_rdoDateTypes = new RadioButton[] { rdoDateType1, rdoDateType2 };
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

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			if (SaveSettings() == false)
				return;

			DialogResult = true;
		}

		private bool InitControls()
		{
			int dateIndex;
			// A missing setting gives index 0, the "today" option. Checking a radio button raises
			// rdoDateTypes_Checked, which sets dtpDate.
			dateIndex = Convert.ToInt32(m_cfgForm.GetValue("일자옵션Index", "0"));
			Modules.ControlsUtil.SetRadioButtonCheckedIndex(m_rdoDateTypes, dateIndex);

			if(m_bExportToSaleVisible == false)
			{
				chkExportToSale.Visibility = Visibility.Hidden;
			}

			chkExportToSale.IsChecked = (m_cfgForm.GetValue("정비전표자동생성", "True") == "True");
			chkJumpToSale.IsChecked = (m_cfgForm.GetValue("정비화면으로이동", "False") == "True");
			chkBindSale.IsChecked = (m_cfgForm.GetValue("정비전표자동생성_동일거래처묶기", "False") == "True");

			// Binding slips only makes sense when slips are exported, so the bind option is
			// cleared and hidden.
			if(chkExportToSale.IsChecked == false)
			{
				chkBindSale.IsChecked = false;
				chkBindSale.Visibility = Visibility.Hidden;
			}

			chkInsertProd.IsChecked = (m_cfgForm.GetValue("부품자동등록", "False") == "True");

			return true;
		}

		private bool IsValid()
		{
			// Uses <= 0, so a date equal to the closing date is rejected as well as any earlier
			// date.
			if (dtpDate.DateTime.CompareTo(GVar.ConfigDB.LastClosingDate) <= 0)
			{
				MsgBox.ShowInformation(string.Format("처리일자가 마감된 일자입니다.\n마감일자:{0}", Modules.DateTimeUtil.GetDate(GVar.ConfigDB.LastClosingDate)), "");
				return false;
			}

			return true;
		}

		bool SaveSettings()
		{
			if (IsValid() == false)
			{
				return false;
			}

			ResultDate = dtpDate.DateTime;
			ResultIsExportSale = chkExportToSale.IsChecked.Value;
			ResultJumpToSale = chkJumpToSale.IsChecked.Value;
			ResultIsBindSale = chkBindSale.IsChecked.Value;
			ResultInsertProd = chkInsertProd.IsChecked.Value;
			ResultEmp = fbEmployee.GetCodeToInt(0);
			// Index 0 means today and index 1 means the reservation date, matching the order of
			// m_rdoDateTypes.
			ResultRdoDateTypes = int.Parse(Modules.ControlsUtil.GetRadioButtonCheckedIndex(m_rdoDateTypes).ToString());

			m_cfgForm.SetValue("정비전표자동생성", chkExportToSale.IsChecked.ToString());
			m_cfgForm.SetValue("정비화면으로이동", chkJumpToSale.IsChecked.ToString());
			m_cfgForm.SetValue("정비전표자동생성_동일거래처묶기", chkBindSale.IsChecked.ToString());
			m_cfgForm.SetValue("부품자동등록", chkInsertProd.IsChecked.ToString());

			return true;
		}

		private void rdoDateTypes_Checked(object sender, RoutedEventArgs e)
		{
			RadioButton rdo = sender as RadioButton;
			if (rdo == null)
				return;

			if (rdo.Name == "rdoDateType1")
			{
				dtpDate.ToDay();
			}
			else if (rdo.Name == "rdoDateType2")
			{
				// The reservation date is read as text from the master row and parsed back into a
				// DateTime.
				dtpDate.DateTime = Convert.ToDateTime(m_masterRow["reserve_date"].ToString());
			}
			else
			{
				dtpDate.ToDay();
			}

			// Saves the index only while the window is active, so selections made while it is not
			// active are not written to config.
			if (IsActive == true)
				m_cfgForm.SetValue("일자옵션Index", Modules.ControlsUtil.GetRadioButtonCheckedIndex(m_rdoDateTypes).ToString());
		}

		private void chkExportToSale_Click(object sender, RoutedEventArgs e)
		{
			if(chkExportToSale.IsChecked == false)
			{
				// Answering No restores the check, which re-raises the Checked handler, and
				// returns without saving the setting.
				if(MsgBox.ShowYesNo(string.Format("정말 [{0}]을 해제하시겠습니까?\n\n해제시 완납처리해도 정비전표가 생성되지 않습니다.", chkExportToSale.Content), "", false)==MessageBoxResult.No)
				{
					chkExportToSale.IsChecked = true;
					return;
				}
			}

			m_cfgForm.SetValue("정비전표자동생성", chkExportToSale.IsChecked.ToString());
		}

		private void chkExportToSale_Checked(object sender, RoutedEventArgs e)
		{
			// groupboxSale can still be null if this fires while the XAML is being loaded.
			if (groupboxSale == null) return;
			groupboxSale.Visibility = Visibility.Visible;
			chkBindSale.Visibility = Visibility.Visible;
		}

		private void chkExportToSale_Unchecked(object sender, RoutedEventArgs e)
		{
			if (groupboxSale == null) return;
			groupboxSale.Visibility = Visibility.Hidden;
			// Clearing the check here keeps ResultIsBindSale false whenever export is off.
			chkBindSale.IsChecked = false;
			chkBindSale.Visibility = Visibility.Hidden;
		}

		private void chkJumpToSale_Click(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue("정비화면으로이동", chkJumpToSale.IsChecked.ToString());
		}

		private void chkBindSale_Click(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue("정비전표자동생성_동일거래처묶기", chkBindSale.IsChecked.ToString());
		}

		private void chkInsertProd_Click(object sender, RoutedEventArgs e)
		{
			m_cfgForm.SetValue("부품자동등록", chkInsertProd.IsChecked.ToString());
		}
	}
}
