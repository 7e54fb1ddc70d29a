/*
 * Option dialog for the office search form: LoadSettings reads values from the given config into
 * the controls, and each control's Tag keeps its loaded value. IsChanged compares each control
 * against its Tag. Save, or F2, writes the settings and sets DialogResult; closing unsaved asks
 * for confirmation when something changed.
 */
using Fenvonix.BaseClasses;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvonix
{
	public partial class OfficesFindOptionWindow : Window
	{
		/// <summary>
		/// Bound to the same config as m_cfgForm, so loaded and saved values share its storage.
		/// </summary>
		private OptionWindowHelper m_helper;
		private IConfigManager m_cfgForm;

		public OfficesFindOptionWindow(IConfigManager _cfgForm)
		{
			InitializeComponent();
			m_helper = new OptionWindowHelper(_cfgForm);
			this.m_cfgForm = _cfgForm;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (!GMod.WindowLoadedCommon(this, m_cfgForm))
			{
				this.Close();
				return;
			}

			this.InitControls();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// The changed check only runs when the dialog was not saved and chkCheckSpace's Tag is
			// set, because IsChanged casts the Tag values.
			if (this.DialogResult != true && this.chkCheckSpace.Tag != null)
			{
				if (IsChanged() && MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?", "", false) == MessageBoxResult.No)
				{
					e.Cancel = true;
					return;
				}
			}

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			Key key = e.Key;
			switch (key)
			{
				case Key.F2:
					// Plain F2 acts as the Save button; with any modifier it is ignored.
					if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						ControlsUtil.PerformClick(btnSave);
						e.Handled = true;
					}
					break;
			}
		}

		#region "컨트롤 공통이벤트"
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// An unchanged dialog shows a message and stays open; a successful save sets
			// DialogResult, which closes it.
			if (!this.IsChanged())
			{
				MsgBox.ShowInformation("수정된 내용이 없습니다.", "");
				return;
			}

			if (!this.SaveSettings())
			{
				return;
			}

			FloatMsg.Show("자료가 저장되었습니다.", this.Owner, false, 1000);
			this.DialogResult = true;
		}

		#endregion
		#region "메서드"
		private bool InitControls()
		{
			this.LoadSettings();
			return true;
		}

		private void LoadSettings()
		{
			//입력모드
			List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
			list.Add(new KeyValuePair<int, string>(0, "검색창"));
			// The cursor-position combo has one entry, index 0, which is also the default.
			cmbAddSearch.ItemsSource = list;
			m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "기본커서위치", "0", null);

			//기본커서
			m_helper.LoadSettingCheckBox(chkAddSearch, "기본커서사용여부", false, null);
			// The combo is usable only while its checkbox is checked; chkAddSearch_Click keeps
			// this in sync afterwards.
			cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;


			//조회제힌
			this.searchLimitBox.Setting(m_cfgForm);
			// Snapshot of the search-limit state for IsChanged.
			this.searchLimitBox.Tag = new searchLimitBoxTag()
			{
				bIsChecked = this.searchLimitBox.IsChecked,
				iValue = this.searchLimitBox.Value
			};

			//공백무시 
			m_helper.LoadSettingCheckBox(chkCheckSpace, "검색시공백무시", false, null);
		}

		/// <summary>
		/// 변경됐는지?
		/// </summary>
		/// <returns></returns>
		private bool IsChanged()
		{
			//기본커서
			if ((bool)this.chkAddSearch.Tag != this.chkAddSearch.IsChecked)
			{
				return true;
			}
			if ((int)this.cmbAddSearch.Tag != this.cmbAddSearch.SelectedIndex)
			{
				return true;
			}

			//조회제한
			searchLimitBoxTag stag = (searchLimitBoxTag)this.searchLimitBox.Tag;
			// Checked state and value of the search-limit box are compared with the snapshot taken
			// in LoadSettings.
			if (stag.bIsChecked != this.searchLimitBox.IsChecked)
			{
				return true;
			}
			if (stag.iValue != this.searchLimitBox.Value)
			{
				return true;
			}

			//공백무시 
			if ((bool)this.chkCheckSpace.Tag != this.chkCheckSpace.IsChecked)
			{
				return true;
			}

			return false;
		}

		private bool IsValid()
		{
			return true;
		}

		private bool SaveSettings()
		{
			if (!this.IsValid())
			{
				return false;
			}

			// Keys match those in LoadSettings, so the next load reads back what is written here.
			m_helper.SaveSettingCheckBox(chkAddSearch, "기본커서사용여부", null);
			m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "기본커서위치", null);
			m_helper.SaveSettingCheckBox(chkCheckSpace, "검색시공백무시", null);
			return true;
		}

		#endregion
		#region "내부클래스"
		/// <summary>
		/// Holds the search-limit box's loaded checked state and value.
		/// </summary>
		private class searchLimitBoxTag
		{
			public bool bIsChecked { get; set; }
			public decimal iValue { get; set; }
		}

		private void chkAddSearch_Click(object sender, RoutedEventArgs e)
		{
			cmbAddSearch.IsEnabled = chkAddSearch.IsChecked.Value;
		}
		#endregion

	}
}
