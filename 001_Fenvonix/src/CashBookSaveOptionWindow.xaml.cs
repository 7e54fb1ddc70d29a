/*
 * Shows and saves per-user options for the cash book screen, such as grid tab stops, check boxes
 * and combo boxes, which are read from and written to configuration through OptionWindowHelper and
 * GVar.ConfigDB. On load the window runs the shared GMod check, fills the auto-settlement account
 * and bank lists, and then InitControls builds the tab-stop table and LoadSettings reads each
 * value. IsChanged treats each control's Tag as its loaded value and compares it with the current
 * state. Saving through the button or F2 and closing without saving both depend on that
 * comparison. A successful save sets DialogResult, so closing then skips the unsaved-changes
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using Fenvonix.Properties;
using ZalneVia;
using MjWpfForms;

namespace Fenvonix
{
	public partial class CashBookSaveOptionWindow : Window
	{
		/// <summary>
		/// Does the per-setting load and save work for this window; it is built from the same
		/// config manager that is kept in m_cfgForm.
		/// </summary>
		OptionWindowHelper m_helper;
		/// <summary>
		/// Passed to GMod's shared load and closing routines.
		/// </summary>
		private IConfigManager m_cfgForm;

		// 하단 수동 탭스탑에 사용됨
		DataTable m_dtTableTabStop;

		public CashBookSaveOptionWindow(IConfigManager _cfgForm)
		{
			InitializeComponent();

			m_helper = new OptionWindowHelper(_cfgForm);
            m_cfgForm = _cfgForm;

            // Appends a fixed suffix to whatever title the XAML sets.
            this.Title += "(직원별설정)";
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// If the shared load check fails, the window closes before InitControls runs, so
			// m_dtTableTabStop stays null and Window_Closing skips the change check.
			if (!GMod.WindowLoadedCommon(this, m_cfgForm))
			{
				Close();
				return;
			}

            //자동정산
		    FillComboBoxUtil.Fill(cmbDepositAccountSub, CashBookAccountsTable.GetFillComboBoxDataWithParam(BizMode.BUY), FillComboBoxUtil.TopItemType.NONE);

            // The deposit-account list is filled with BizMode.BUY data, while the fee-account list
            // uses BizMode.SALE data.
            FillComboBoxUtil.Fill(cmbFeeAccountSub, CashBookAccountsTable.GetFillComboBoxDataWithParam(BizMode.SALE), FillComboBoxUtil.TopItemType.NONE);

            FillComboBoxUtil.Fill(cmbDepositAccount, BankbookTable.GetFillComboBoxData_Detail(false), FillComboBoxUtil.TopItemType.NONE);

            // The add-on flag decides whether the credit-card auto-settlement option is shown;
            // when it is off, the option panel is collapsed.
            if (GVar.ConfigDB.AddonAutoCRCardRecv)
            {
                chkiCRCardRecvUse.IsEnabled = true;
                stp_CRCardRecvUse.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                chkiCRCardRecvUse.IsChecked = false;

                stp_CRCardRecvUse.Visibility = System.Windows.Visibility.Collapsed;
            }
            chkiCRCardRecvUse.Tag = false;

			// Runs after the combo boxes are filled, so any selection restored by LoadSettings can
			// match an existing item.
			InitControls();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// The prompt is only shown when the window is closing without a successful save and
			// the tab-stop table exists, because IsChanged reads Rows[0] of that table.
			if (DialogResult != true && m_dtTableTabStop != null)
			{
				if (IsChanged())
				{
					// Answering No cancels the close and returns early, so the shared closing
					// routine does not run.
					if (MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE, "") == MessageBoxResult.No)
					{
						e.Cancel = true;
						return;
					}
				}
			}

			GMod.WindowClosingCommon(this, m_cfgForm);
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// F2 counts only without modifier keys, and it goes through the Save button's click
			// path so the change check applies.
			if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
			{
				ControlsUtil.PerformClick(btnSave);
				e.Handled = true;
			}
		}

		#region >> Func : 저장관련

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// A save with nothing changed only shows a message; it writes nothing and leaves the
			// window open.
			if (IsChanged() == false)
			{
				MsgBox.ShowInformation("수정된 내용이 없습니다.");
				return;
			}

			if (SaveSettings() == false)
				return;

			FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, Owner);
			// Setting DialogResult to true closes the dialog, and Window_Closing then skips the
			// unsaved-changes prompt.
			this.DialogResult = true;
		}

		#endregion

		private bool InitControls()
		{
			// The table is created fresh here, and its non-null state marks that the controls have
			// been initialised.
			m_dtTableTabStop = new DataTable();
			m_helper.InitColumnTabStop(dataGrid1, m_dtTableTabStop);

			LoadSettings();

			return true;
		}

		private void LoadSettings()
		{
			// 수동 TabStop 설정
			m_helper.LoadSettingColumnTabStop(dataGrid1, m_dtTableTabStop, "MainGrid_TabStop", "sdate;subname;acntname;detail;outlay;income");

			// 수금포함
			m_helper.LoadSettingCheckBox(chkSaleInclude, "수금포함", false);

			// 수금포함방식
			m_helper.LoadSettingComboBoxIndex(cmbSaleIncludeType, "수금포함방식", 0.ToString());

			// 카드제외
			m_helper.LoadSettingCheckBox(chkCardExclude, "카드제외", false);

			// 전표수정묻지않기
			m_helper.LoadSettingCheckBox(chkEditNoMsg, "전표수정묻지않기", true);
            //자동정산
		    m_helper.LoadSettingComboBox(cmbDepositAccountSub, "자동정산_입금계정과목");

            //신용카드자동정산사용
            chkiCRCardRecvUse.IsChecked = GVar.ConfigDB.GetValue("신용카드자동정산사용_" + GVar.LoginUser.OfficeCodeStr) == "True";
            // Stores the loaded state as a bool in Tag, which IsChanged compares against. The same
            // key suffixed with the office code is written again in SaveSettings.
            chkiCRCardRecvUse.Tag = chkiCRCardRecvUse.IsChecked == true;

		    m_helper.LoadSettingCheckBox(chkFeeincluded, "수수료포함");

            // 마이너스금액반대로표기
            m_helper.LoadSettingCheckBox(chkMinusReverse, "마이너스금액반대로표기");

            // 신규등록-송금수수료 포함
            m_helper.LoadSettingComboBox(cmbFeeAccountSub, "자동정산_수수료계정과목");

            // 신규등록-송금수수료 은행
            m_helper.LoadSettingComboBox(cmbDepositAccount, "자동정산_은행");

            // 신규일자설정사용
            m_helper.LoadSettingCheckBox(chkNewSlipDateType, "신규등록일자설정사용");

            // 신규일자설정사용
            m_helper.LoadSettingComboBoxIndex(cmbNewSlipDateType, "신규등록일자설정");

            // 카드제외 구분
            m_helper.LoadSettingComboBoxIndex(cmbCardExclude, "카드제외상세");

            //수동조회
            m_helper.LoadSettingCheckBox(chkManualView, "경비입출관리_수동조회");

            //경비입출 : 검색 순서 설정
            var itemsSource = new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, "일자")
            };
            // The list holds a single entry with key 0, set before the saved index is applied.
            cmbAddSearch.ItemsSource = itemsSource;

		    m_helper.LoadSettingComboBoxIndex(cmbAddSearch, "경비기본커서위치");


            m_helper.LoadSettingCheckBox(chkAddSearch, "경비기본커서사용여부");
            // The combo box is enabled only while the check box is ticked after loading.
            cmbAddSearch.IsEnabled = (bool)chkAddSearch.IsChecked;
        }

		#region >> Func : 변경된 값 검사

		bool IsChanged()
		{
			// 수동 TabStop 설정
			if (m_dtTableTabStop.Rows[0].RowState == DataRowState.Modified)
				return true;

			// 수금포함
			if ((bool)chkSaleInclude.Tag != chkSaleInclude.IsChecked)
				return true;

			// 수금포함방식
			if ((int)cmbSaleIncludeType.Tag != cmbSaleIncludeType.SelectedIndex)
				return true;

			// 카드제외
			if ((bool)chkCardExclude.Tag != chkCardExclude.IsChecked)
				return true;

            if ((bool)chkEditNoMsg.Tag != chkEditNoMsg.IsChecked)
                return true;

            if ((bool)chkiCRCardRecvUse.Tag != chkiCRCardRecvUse.IsChecked)
                return true;
            // The three auto-settlement combo boxes count as changes only while credit-card auto
            // settlement is ticked.
            if (chkiCRCardRecvUse.IsChecked == true)
            {
                // These Tags go through Convert.ToInt32 rather than a direct cast, so a null Tag
                // compares as index 0.
                if (Convert.ToInt32(cmbDepositAccountSub.Tag) != cmbDepositAccountSub.SelectedIndex)
                    return true;
                if (Convert.ToInt32(cmbFeeAccountSub.Tag) != cmbFeeAccountSub.SelectedIndex)
                    return true;
                if (Convert.ToInt32(cmbDepositAccount.Tag) != cmbDepositAccount.SelectedIndex)
                    return true;
            }
            if ((bool)chkFeeincluded.Tag != chkFeeincluded.IsChecked)
                return true;

            // 마이너스금액반대로표기
            if ((bool)chkMinusReverse.Tag != chkMinusReverse.IsChecked)
                return true;

            // 신규등록일자설정사용
            if ((bool)chkNewSlipDateType.Tag != chkNewSlipDateType.IsChecked)
                return true;

            // 신규등록일자설정
            if ((int)cmbNewSlipDateType.Tag != cmbNewSlipDateType.SelectedIndex)
                return true;

            // 카드제외 구분
            if ((int)cmbCardExclude.Tag != cmbCardExclude.SelectedIndex)
                return true;

            if ((bool)chkManualView.Tag != chkManualView.IsChecked)
                return true;

            if ((int)cmbAddSearch.Tag != cmbAddSearch.SelectedIndex)
                return true;

            if ((bool)chkAddSearch.Tag != chkAddSearch.IsChecked)
                return true;
			return false;
		}

		#endregion

		#region >> Func : 설정 저장

		/// <summary>
		/// Returns true in every case, so SaveSettings never stops at this check.
		/// </summary>
		private bool IsValid()
		{
			return true;
		}

		private bool SaveSettings()
		{
			if (IsValid() == false)
				return false;

			// 수동 TabStop 설정
			m_helper.SaveSettingColumnTabStop(m_dtTableTabStop, "MainGrid_TabStop");

			// 수금포함
			m_helper.SaveSettingCheckBox(chkSaleInclude, "수금포함");

			// 수금포함방식
			m_helper.SaveSettingComboBoxIndex(cmbSaleIncludeType, "수금포함방식");

			// 카드제외
			m_helper.SaveSettingCheckBox(chkCardExclude, "카드제외");

			// 전표수정묻지않기
			m_helper.SaveSettingCheckBox(chkEditNoMsg, "전표수정묻지않기");

		    // 수수료포함
            m_helper.SaveSettingCheckBox(chkFeeincluded, "수수료포함");

            // Auto-settlement values are saved only when the add-on is enabled; otherwise their
            // stored values are left untouched.
            if (GVar.ConfigDB.AddonAutoCRCardRecv)
            {
                // 자동정산_입금계정과목
                m_helper.SaveSettingComboBox(cmbDepositAccountSub, "자동정산_입금계정과목");

                // 자동정산_수수료계정과목
                m_helper.SaveSettingComboBox(cmbFeeAccountSub, "자동정산_수수료계정과목");

                // 자동정산_은행
                m_helper.SaveSettingComboBox(cmbDepositAccount, "자동정산_은행");
                
                // Concatenating the nullable bool with "" gives "True" or "False", which is the
                // form LoadSettings compares against.
                GVar.ConfigDB.SetValue("신용카드자동정산사용_" + GVar.LoginUser.OfficeCodeStr, chkiCRCardRecvUse.IsChecked + "");
                // SelectedItem must be a DataRowView with a "code" column. With no selection the
                // value is not written.
                if (cmbDepositAccountSub.SelectedItem != null)
                    GVar.ConfigDB.SetValue("자동정산_입금계정과목", ((DataRowView)cmbDepositAccountSub.SelectedItem)["code"].ToString());
                // These direct writes come after the helper's saves of the same keys and store the
                // selected row's "code" value under each key.
                if (cmbFeeAccountSub.SelectedItem != null)
                    GVar.ConfigDB.SetValue("자동정산_수수료계정과목", ((DataRowView)cmbFeeAccountSub.SelectedItem)["code"].ToString());
                // With no bank selected, no bank value is written.
                if (cmbDepositAccount.SelectedItem != null)
                {
                    // For the bank, the selected row's "nidx" column is stored rather than "code".
                    GVar.ConfigDB.SetValue("자동정산_은행", ((DataRowView)cmbDepositAccount.SelectedItem)["nidx"].ToString());
                }
            }
            
            // 마이너스금액반대로표기
            m_helper.SaveSettingCheckBox(chkMinusReverse, "마이너스금액반대로표기");

            // 신규등록일자설정사용
            m_helper.SaveSettingCheckBox(chkNewSlipDateType, "신규등록일자설정사용");

            // 신규등록일자설정
            m_helper.SaveSettingComboBoxIndex(cmbNewSlipDateType, "신규등록일자설정");

            // 카드제외 구분
            m_helper.SaveSettingComboBoxIndex(cmbCardExclude, "카드제외상세");

            // 수동조회
            m_helper.SaveSettingCheckBox(chkManualView, "경비입출관리_수동조회");

            // Stores the selected index of the single-entry search list together with whether it
            // is in use.
            m_helper.SaveSettingComboBoxIndex(cmbAddSearch, "경비기본커서위치");

            m_helper.SaveSettingCheckBox(chkAddSearch, "경비기본커서사용여부");
            return true;
		}

		#endregion

        #region ETC
        /// <summary>
        /// Each mouse move over the check box passes it with a fixed label string to
        /// GMod.MsgDevelopmentNumber, and what is shown is decided there.
        /// </summary>
        private void chkMinusReverse_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#18420, #18528");
        }

        #endregion ETC

        #region ETC
        private void chkNewSlipToday_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#19820, #19820");
        }
        #endregion

        /// <summary>
        /// Shows a fixed message that explains the manual-view option: the screen does not search
        /// on load, and the search button must be pressed.
        /// </summary>
        private void bntManualView_Click(object sender, RoutedEventArgs e)
        {
            MsgBox.ShowInformation("화면 로드 시 자동으로 조회되지 않고 \r\n조회버튼을 눌러야 조회될 수 있는 기능입니다.", "확인");            
        }

        private void chkManualView_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#21815");
        }

        private void chkNewSlipDateType_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#22842");
        }
    }
}
