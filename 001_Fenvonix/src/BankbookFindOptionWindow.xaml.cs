using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

using ZalneVia;
using MjWpfForms;
using System.Windows.Controls;

namespace Fenvonix
{
	public partial class BankbookFindOptionWindow : Window
	{
		private Fenvonix.BaseClasses.OptionWindowHelper m_helper;

		// 이 폼의 설정은 같은 종류의 이 폼끼리 공유한다
		private IConfigManager m_cfgForm;

		/// <summary>
		/// Snapshot of the search limit box as loaded, which IsChanged compares against.
		/// </summary>
		private class searchLimitBoxTag
		{
			public bool bIsChecked { get; set; }
			public decimal iValue { get; set; }
		}

		public BankbookFindOptionWindow(IConfigManager _cfgForm)
		{
			InitializeComponent();

            m_helper = new Fenvonix.BaseClasses.OptionWindowHelper(_cfgForm);

			m_cfgForm = _cfgForm;

		}

		#region 윈도우 이벤트
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm)) {
				Close();
				return;
			}

			InitControls();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// DialogResult is nullable, so anything other than true counts as closing without
			// saving.
			if (DialogResult != true && cmbSortType.Tag != null) {
				if (IsChanged()) {	// 변경된 내용이 있을 때
					if (ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "", false) == MessageBoxResult.No) {
						e.Cancel = true;	// 윈도우 닫기 취소
						return;
					}
				}
			}

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None) {	// 저장
				Fenvonix.Modules.ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}
		#endregion

		#region 버튼 이벤트
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// An unchanged form is not saved, and the dialog stays open.
			if (!IsChanged()) {
				ZalneVia.MsgBox.ShowInformation("수정된 내용이 없습니다.");
				return;
			}

			if (!SaveSettings()) { return; }

			FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
			DialogResult = true;
		}
		#endregion

		#region 초기화 - InitControls()
		/// <summary>
		/// 각 종 컨트롤 초기화
		/// </summary>
		private bool InitControls()
		{
			// 설정값 불러오기
			LoadSettings();

			return true;
		}
		#endregion

		#region 설정 불러오기 - LoadSettings()
		private void LoadSettings()
		{
			// [ComboBox] [기본커서 위치] 아이템 세팅
			var cmbAddSearchSource = new List<KeyValuePair<int, string>>();
			cmbAddSearchSource.Add(new KeyValuePair<int, string>(0, "검색창"));
			cmbAddSearch.ItemsSource = cmbAddSearchSource;

			m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0");

            // [CheckBox] 기본커서 사용 여부
            m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부", false);

            // [CheckBox] [기본 커서 위치 사용] 체크 여부에 따라 활성화
            cmbAddSearch.IsEnabled = (bool)chkAddSearch.IsChecked;

            // [SearchLimitBox] 설정
            searchLimitBox.Setting(m_cfgForm);
			// Taken after Setting, so the baseline is the stored values rather than the control
			// defaults.
			searchLimitBox.Tag = new searchLimitBoxTag() {
				bIsChecked = searchLimitBox.IsChecked,
				iValue = searchLimitBox.Value,
			};

            // [CheckBox] 검색시 공백을 체크하지 않음 여부
            m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시", false);

			// [ComboBox] 통장 검색 정렬방법
			m_helper.LoadSettingComboBoxIndex(cmbSortType, "통장검색_정렬방법", "0");
		}
		#endregion

		#region 수정된 내용이 있는지 여부
		/// <summary>
		/// 수정된 내용이 있는지 여부
		/// </summary>
		private bool IsChanged()
		{
			// [CheckBox] 기본커서 사용 여부
			if ((bool)chkAddSearch.Tag != chkAddSearch.IsChecked) {
				return true;
			}

			// [ComboBox] [기본 커서 위치]
			if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex) {
				return true;
			}

			// [SearechLimitBox] 동일여부
			var prevData = (searchLimitBoxTag)searchLimitBox.Tag;
			if (prevData.bIsChecked != searchLimitBox.IsChecked) {
				return true;
			}
			// The value is decimal, so 10 and 10.0 compare as equal.
			if (prevData.iValue != searchLimitBox.Value) {
				return true;
			}

			// [CheckBox] 검색시 공백을 체크하지 않음 여부
			if ((bool)chkCheckSpace.Tag != chkCheckSpace.IsChecked) {
				return true;
			}

			// [ComboBox] 통장 검색 정렬방법
			if ((int)cmbSortType.Tag != cmbSortType.SelectedIndex) {
				return true;
			}

			return false;
		}
		#endregion

		#region 입력값 점검 - IsValid()
		private bool IsValid()
		{
			return true;
		}
		#endregion

		#region 설정 저장하기 - SaveSettings()
		/// <summary>
		/// 설정값 저장하기
		/// </summary>
		private bool SaveSettings()
		{
			if (!IsValid()) { return false; }

			// [CheckBox] 기본커서사용여부
			m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부");

			// [ComboBox] [기본 커서 위치 사용]
			m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치");

			// [CheckBox] 검색시 공백을 체크하지 않음 여부
			m_helper.SaveSettingCheckBox(chkCheckSpace, "검색시공백무시");

			// [ComboBox] 통장 검색 정렬방법
			m_helper.SaveSettingComboBoxIndex(cmbSortType, "통장검색_정렬방법");

			return true;
		}
		#endregion

		/// <summary>
		/// Keeps the combo box enabled only while default cursor use is on, the same rule applied
		/// at load.
		/// </summary>
		private void chkAddSearch_Click(object sender, RoutedEventArgs e)
		{
			// [CheckBox] [기본 커서 위치 사용] 체크 여부에 따라 활성화
			cmbAddSearch.IsEnabled = (bool)chkAddSearch.IsChecked;
		}
	}
}
