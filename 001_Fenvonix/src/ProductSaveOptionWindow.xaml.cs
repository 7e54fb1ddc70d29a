/*
 * A settings dialog for parts management that loads six stored options into radio buttons, combo
 * boxes and check boxes through OptionWindowHelper and writes them back when saved. Loading runs
 * once the window has loaded. IsChanged compares the controls with the stored state, and both the
 * save button and the closing prompt rely on it. A successful save sets DialogResult, which closes
 * the window without the unsaved-changes prompt.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using MjWpfControls;
using MjWpfForms;
using ZalneVia;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix {
	public partial class ProductSaveOptionWindow : Window {
		OptionWindowHelper m_helper;
		IConfigManager m_cfgForm;
		/// <summary>
		/// The three VAT radio buttons are loaded, saved and compared as one group.
		/// </summary>
		RadioButton[] m_VatRadioArr;
		bool m_loaded = false;
		public ProductSaveOptionWindow(IConfigManager _cfgForm) {
			InitializeComponent();
			m_helper = new OptionWindowHelper(_cfgForm);
			m_cfgForm = _cfgForm;
			m_VatRadioArr = new RadioButton[] { radioVat1 , radioVat2, radioVat3 };

			this.Title+="(직원별설정)";
		}
		#region 윈도우
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			// If the common load check fails, the window closes before InitControls runs, so
			// m_loaded stays false.
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				this.Close();
				return;
			}
			InitControls();
			m_loaded = true;
		}
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// m_loaded keeps IsChanged from reading controls that were never loaded. A save sets
			// DialogResult to true, so closing after it skips the prompt.
			if (this.DialogResult != true && m_loaded && IsChanged()) {
				if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "", false) == MessageBoxResult.No) {
					e.Cancel = true;
					return;
				}
			}
			GMod.WindowClosingCommon(this, m_cfgForm);
		}
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {
			// Only F2 with no modifier key acts as the save button.
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {
				ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}
		#endregion

		private void btnSave_Click(object sender, RoutedEventArgs e) {
			// With nothing changed, the window stays open and saving is skipped.
			if (!IsChanged()) {
				MsgBox.ShowInformation("수정된 내용이 없습니다.", "");
				return;
			}
			if (!SaveSettings()) {
				return;
			}
			FloatMsg.Show("자료가 저장되었습니다.", Owner, false, 1000);
			// Setting DialogResult closes a window shown with ShowDialog, and Window_Closing then
			// sees true.
			this.DialogResult = true;
		}

		// 컨트롤 초기화
		private bool InitControls() {
			LoadSettings();
			return true;
		}
		private void LoadSettings() {
			// Each key and default here must match the key used in SaveSettings and in IsChanged.
			m_helper.LoadSettingRadioButton(m_VatRadioArr, "부품관리설정_VAT구분", "1", null);
			m_helper.LoadSettingComboBoxIndex(cmbStorehousesType, "기본창고기준", "0", null);
			m_helper.LoadSettingCheckBox(chkShowStorehouses, "부품관리_창고별_재고_확인", false, null);
			m_helper.LoadSettingComboBoxIndex(cmbStorehousesOfficeType, "부품관리_창고별_재고_확인_사업장", "0", null);
			// The office combo box is enabled only while the storehouse stock check box is
			// checked. chkShowStorehouses_Click applies the same rule after each click.
			cmbStorehousesOfficeType.IsEnabled = (chkShowStorehouses.IsChecked==true);
			m_helper.LoadSettingCheckBox(chkManualView, "부품관리_수동조회", false, null);
			m_helper.LoadSettingCheckBox(chkCheckSpace, "부품관리_검색시공백무시", false, null);
		}
		// 마지막으로 불러온 상태와 변경되었는지 비교
		private bool IsChanged() {
			// The VAT choice is checked against the stored value with its default "1". The other
			// controls are checked against their Tag.
			if (m_cfgForm.GetValue("부품관리설정_VAT구분", "1") != ControlsUtil.GetCheckedRadioButtonTag(m_VatRadioArr)) {
				return true;
			}
			if ((int)cmbStorehousesType.Tag != cmbStorehousesType.SelectedIndex) {
				return true;
			}
			// IsChecked is a nullable bool, so an unset check box counts as changed.
			if ((bool)chkShowStorehouses.Tag != chkShowStorehouses.IsChecked) {
				return true;
			}
			if ((int)cmbStorehousesOfficeType.Tag != cmbStorehousesOfficeType.SelectedIndex) {
				return true;
			}
			if ((bool)chkManualView.Tag != chkManualView.IsChecked) {
				return true;
			}
			if ((bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked) {
				return true;
			}
			return false;
		}

		private bool IsValid() {
			return true;
		}

		private bool SaveSettings() {
			if (!IsValid()) {
				return false;
			}

			// Uses the same keys as LoadSettings, so a reopened dialog shows what was saved here.
			m_helper.SaveSettingRadioButton(m_VatRadioArr, "부품관리설정_VAT구분", null);
			m_helper.SaveSettingComboBoxIndex(cmbStorehousesType, "기본창고기준", null);
			m_helper.SaveSettingCheckBox(chkShowStorehouses, "부품관리_창고별_재고_확인", null);
			m_helper.SaveSettingComboBoxIndex(cmbStorehousesOfficeType, "부품관리_창고별_재고_확인_사업장", null);
			m_helper.SaveSettingCheckBox(chkManualView, "부품관리_수동조회", null);
			m_helper.SaveSettingCheckBox(chkCheckSpace, "부품관리_검색시공백무시", null);
			return true;
		}

		private void chkShowStorehouses_Click(object sender, RoutedEventArgs e) {
			cmbStorehousesOfficeType.IsEnabled = (chkShowStorehouses.IsChecked == true);
		}

		private void bntLoadPlaceAll_Click(object sender, RoutedEventArgs e) {
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://guide.example/manage/guide_view.php?code=98") { UseShellExecute = true });
		}

		private void bntManualView_Click(object sender, RoutedEventArgs e) {
			MsgBox.ShowInformation("화면 로드 시 자동으로 조회되지 않고 \r\n조회버튼을 눌러야 조회될 수 있는 기능입니다.", "확인");
		}

		private void chkManualView_MouseMove(object sender, MouseEventArgs e) {
			GMod.MsgDevelopmentNumber(sender, "#21815");
		}

		private void bntCheckSpace_Click(object sender, RoutedEventArgs e) {
			MsgBox.ShowInformation("부품관리 화면 통합검색 시 \r\n공백을 무시하고 조회할 수 있는 기능입니다.", "확인");
		}

		private void chkCheckSpace_MouseMove(object sender, MouseEventArgs e) {
			GMod.MsgDevelopmentNumber(sender, "#22110");
		}
	}
}
