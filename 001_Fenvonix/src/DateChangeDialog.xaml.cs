/*
 * Lets the user pick a date, defaulting to now, and on OK writes it into one named column of every
 * row of the caller's table. With the parameterless constructor there is no table, so the caller
 * just reads the chosen date after the dialog returns.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;

namespace Fenvonix {
	/// <summary>
	/// DateChangeDialog.xaml에 대한 상호 작용 논리
	/// </summary>

	public partial class DateChangeDialog : Window {
		private IConfigManager m_cfgForm;                                       // 설정관리자 멤버 클래스 인터페이스 참조값
		private DataTable dtTable = null;                                       // 일자를 변경해야 할 데이터 테이블
		private string sChangeDateColumnName = "";

		public DateChangeDialog(string _sChangeDateColumnName, DataTable _dtTable) {
			InitializeComponent();

			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);

			sChangeDateColumnName = _sChangeDateColumnName;
			dtTable = _dtTable;
		}

		/// <summary>
		/// No table is set here, so OK only closes the dialog with DialogResult true.
		/// </summary>
		public DateChangeDialog() {
			InitializeComponent();

			m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
		}

		#region DateChangeDialog_Loaded
		///============================================================================
		/// <summary>
		/// Form 로드
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				Close();
				return;
			}
			InitControls();
		}
		#endregion

		private bool InitControls() {
			dtpDate.DateTime = DateTime.Now;
			return true;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			GMod.WindowClosingCommon(this, m_cfgForm);
		}
		private void btnOK_Click( object sender, RoutedEventArgs e) {
			DateTime cDate = dtpDate.DateTime;

			if (dtTable != null) {
				DataTableUpdate(cDate);
			}
			DialogResult = true;
		}

		private bool DataTableUpdate(DateTime _dDate) {
			for( int i = 0; i < dtTable.Rows.Count; i++) {
				// Every row is overwritten with the same date; an empty table is left unchanged.
				dtTable.Rows[i][sChangeDateColumnName] = _dDate;
			}
			return true;
		}

		public DataTable GetChangeDataTable() {
			return dtTable;
		}

		/// <summary>
		/// Reads the picker on each call, so the caller gets its current date even when no table
		/// was given.
		/// </summary>
		public DateTime GetChangeDateTime() {
			return dtpDate.DateTime;
		}


	}
}
