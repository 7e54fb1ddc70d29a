/*
 * Shows and saves per-employee settings for the slip-entry screen, in a purchase (BUY) or sale
 * (SALE) flavour chosen at construction. The constructor hides and relabels controls for BUY.
 * Window_Loaded runs the shared load check and then InitControls, which builds the tab-stop table,
 * hides grid columns for the mode, calls LoadSettings through OptionWindowHelper and syncs
 * dependent visibility and enabled states. IsChanged compares each control with the baseline held
 * in its Tag, plus the tab-stop row state. Saving (button or F2) writes every setting back under
 * the same keys and closes with DialogResult true, while closing unsaved with changes asks for
 * confirmation.
 */
using DevExpress.Xpf.Grid;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalneVia;
using MjWpfControls;
using MjWpfForms;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// SaleSaveOptionWindow2.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SaleSaveOptionWindow2 : Window
    {
        #region 클래스 멤버 변수

        /// <summary>
        /// Wraps the same config manager as m_cfgForm and does every per-control load and save, so
        /// both must refer to one configuration.
        /// </summary>
        private OptionWindowHelper m_helper;
        /// <summary>
        /// Used directly for the shared load/close routines and for the raw read of the
        /// date-division value in LoadSettings.
        /// </summary>
        private IConfigManager m_cfgForm;
        /// <summary>
        /// Fixed at construction; it picks which controls are hidden, which grid columns are hidden
        /// and which default tab-stop columns are loaded.
        /// </summary>
        private BizMode m_bizMode;
        /// <summary>
        /// Stays null until InitControls runs, and Window_Closing reads that null as "settings
        /// never loaded" so it skips IsChanged.
        /// </summary>
        private DataTable m_dtTableTabStop;
        #endregion

        /// <summary>
        /// Holds the array reference passed to SetAddCursorMoveSettingColumn as given; the array is
        /// not copied.
        /// </summary>
        private string[] addCursorMoveSettingColumn;

        #region 클래스 초기화
        /// <summary>
        /// The control layout has to exist before the switch, because the BUY branch reads and
        /// rewrites the Content of controls built by InitializeComponent.
        /// </summary>
        public SaleSaveOptionWindow2(IConfigManager _cfgForm, BizMode _bizMode)
        {
            this.InitializeComponent();

            // The helper and the raw manager get the same instance, so values LoadSettings reads
            // through either one come from one store.
            this.m_helper = new OptionWindowHelper(_cfgForm);
            this.m_cfgForm = _cfgForm;
            this.m_bizMode = _bizMode;

            switch (m_bizMode)
            {
                case BizMode.BUY:
                    this.Title = "매입전표등록 환경설정";
                    // These options are hidden for purchase slips, but LoadSettings, IsChanged and
                    // SaveSettings still handle them, so their stored values are read and written
                    // back unchanged.
                    this.chkAutoPublish.Visibility = Visibility.Collapsed;
                    this.btnAutoPublish.Visibility = Visibility.Collapsed;
                    this.chkCloseOpenedWin.Visibility = Visibility.Collapsed;
                    this.chkKeepMidx.Visibility = Visibility.Collapsed;
                    this.chkKeepSlipValue.Visibility = Visibility.Collapsed;

                    // Relabels by plain substring replacement in the existing caption, so a
                    // caption without the searched word stays as it is; Content must be non-null
                    // for ToString to succeed.
                    this.chkKeepFindWin.Content = this.chkKeepFindWin.Content.ToString().Replace("정비", "부품");
                    this.chkFindKeepCust.Content = this.chkFindKeepCust.Content.ToString().Replace("고객차량", "거래처");
                    this.lbStoreHouseDefault.Content = this.lbStoreHouseDefault.Content.ToString().Replace("고객차량", "거래처");
                    this.chkAutoCustMemo.Content = this.chkAutoCustMemo.Content.ToString().Replace("고객차량", "거래처");
                    this.chkKeepCust.Content = this.chkKeepCust.Content.ToString().Replace("고객차량", "거래처");
                    this.chkKeepSlipValue.Content = this.chkKeepSlipValue.Content.ToString().Replace("정비", "부품");
                    this.chkTodayMonthMsg.Content = this.chkTodayMonthMsg.Content.ToString().Replace("정비", "부품");
                    this.chkCategotyVisible.Content = this.chkCategotyVisible.Content.ToString().Replace("정비", "부품");

                    break;
                case BizMode.SALE:
                    break;
                default:
                    // An unknown mode only shows this message; the window is still built and used
                    // with no mode-specific changes.
                    MessageBox.Show("[개발자] 거래구분 인수가 잘못되었습니다.");
                    break;
            }
            // Appended in every mode, after any mode-specific title set above.
            this.Title += "(직원별설정)";
        }
        #endregion
        
        #region 윈도 이벤트 처리

        /// <summary>
        /// 윈도우가 보여지기 시작할 때 이벤트를 처리한다. <br/>
        /// 각 컨트롤의 초기 상태가 설정된다.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When the shared check fails, the window closes before InitControls, so none of the
            // settings are loaded.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                this.Close();
                return;
            }
            InitControls();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A successful save sets DialogResult to true before the close, so the prompt only
            // covers cancels and the window's close button.
            if (DialogResult != true && m_dtTableTabStop != null && this.IsChanged())
            {
                if (MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // Runs for every close that goes ahead, including the one started from Window_Loaded
            // when WindowLoadedCommon fails, before InitControls has run; IsChanged is skipped
            // there because the tab-stop table is still null, so changes to this order need care.
            GMod.WindowClosingCommon(this, m_cfgForm);
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 핫키 : Save
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // Routes F2 through the Save button's click so the shortcut follows the same
                // change check and save path as a mouse click; Shift+F2 or Ctrl+F2 are ignored.
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
            }
        }
        #endregion
        
        #region 버튼 이벤트 처리

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // With nothing changed the window stays open and nothing is written.
            if (IsChanged() == false)
            {
                MsgBox.ShowInformation("수정된 내용이 없습니다.");
                return;
            }
            if (this.SaveSettings() == false)
            {
                return;
            }
            FloatMsg.Show("자료가 저장되었습니다.", this.Owner);
            // Setting DialogResult closes a dialog-shown window, and Window_Closing then skips the
            // unsaved-changes prompt.
            DialogResult = true;
        }
        #endregion

        #region 멤버 함수
        /// <summary>
        /// Must run before IsChanged, which relies on the Tag baselines and the tab-stop table that
        /// LoadSettings fills; it currently always returns true.
        /// </summary>
        private bool InitControls()
        {
            m_dtTableTabStop = new DataTable();
            // The grid and the table are paired here; LoadSettings and SaveSettings later read and
            // write tab-stop choices through this same table.
            m_helper.InitColumnTabStop(dataGrid1, m_dtTableTabStop);

            bool regType = GVar.ConfigPC.GetValue("정비전표등록방식", "0").Equals("0");

            switch (m_bizMode)
            {
                case BizMode.BUY:
                    // Each mode hides the columns that belong to the other mode; an unknown mode
                    // hides none.
                    dataGrid1.SetColumnHidden("fname", true);
                    dataGrid1.SetColumnHidden("fcomment", true);
                    break;
                case BizMode.SALE:
                    dataGrid1.SetColumnHidden("pname", true);
                    dataGrid1.SetColumnHidden("pnorm", true);
                    dataGrid1.SetColumnHidden("qty", true);
                    break;
            }
            this.LoadSettings();

            // These two checks mirror the click handlers for chkSkipPrnOpt and cmbDivision,
            // because loading values in code raises no click, and the initial SelectionChanged is
            // ignored because it has no removed item.
            if (chkSkipPrnOpt.IsChecked == true)
            {
                chkFirstIntenal.Visibility = Visibility.Visible;
            }
            else
            {
                chkFirstIntenal.Visibility = Visibility.Collapsed;
            }

            if (cmbDivision.SelectedIndex == 0)
            {
                lblDivision.Visibility = Visibility.Collapsed;
            }
            else
            {
                lblDivision.Visibility = Visibility.Visible;
            }

            // Mirrors chkAutoPublish_Click and chkRefreshAll_Click: while one of the pair is
            // checked, the other cannot be changed.
            if (chkAutoPublish.IsChecked == true)
            {
                chkRefreshAll.IsEnabled = false;
            }
            else
            {
                chkRefreshAll.IsEnabled = true;
            }

            if (chkRefreshAll.IsChecked == true)
            {
                chkAutoPublish.IsEnabled = false;
            }
            else
            {
                chkAutoPublish.IsEnabled = true;
            }

            return true;
        }
        /// <summary>
        /// Each call passes a config key and a default; SaveSettings must use the identical key
        /// string or the value is written somewhere else and never read back.
        /// </summary>
        private void LoadSettings()
        {
            m_helper.LoadSettingCheckBox(chkTabStop_VatType, "TabStop_세액구분", false);

            switch (m_bizMode)
            {
                case BizMode.BUY:
                    // The default is a semicolon-separated list of grid field names; BUY starts
                    // with the part columns and SALE with the ones InitControls leaves visible for
                    // sale, and an unknown mode loads no tab stops.
                    m_helper.LoadSettingColumnTabStop(dataGrid1, m_dtTableTabStop, "MainGrid_TabStop2", "pname;qty;price");
                    break;
                case BizMode.SALE:
                    m_helper.LoadSettingColumnTabStop(dataGrid1, m_dtTableTabStop, "MainGrid_TabStop2", "fname;fcomment;price");
                    break;
            }
            m_helper.LoadSettingCheckBox(chkKeepCust, "새전표거래처유지2", true);
            m_helper.LoadSettingCheckBox(chkCloseOpenedWin, "새창열때이전창닫기", false);
            m_helper.LoadSettingCheckBox(chkPNameAlert, "부품중복알림", false);
            m_helper.LoadSettingCheckBox(chkSkipPrnOpt, "명세표인쇄옵션생략", false);
            m_helper.LoadSettingCheckBox(chkEditNoMsg, "전표수정묻지않기", false);
            m_helper.LoadSettingCheckBox(chkFindKeepCust, "전표검색거래처유지", false);
            m_helper.LoadSettingCheckBox(chkMultiSelFocus, "다중등록후새줄포커스", false);
            m_helper.LoadSettingCheckBox(chkLockTotal, "합계입력잠금", false);
            m_helper.LoadSettingCheckBox(chkTodayMsg, "오늘자료등록확인", false);
            m_helper.LoadSettingComboBoxIndex(cmbStoreHouseDefault, "창고기본값", "0");
            m_helper.LoadSettingCheckBox(chkAutoToday, "전표오늘일자자동입력", false);
            m_helper.LoadSettingCheckBox(chkReceiptKeep, "명세서발행창유지", true);
            m_helper.LoadSettingCheckBox(chkCharge1, "실적담당에처리자입력", false);
            m_helper.LoadSettingCheckBox(chkSkipAllCustSum, "전체거래처집계생략", true);
            m_helper.LoadSettingCheckBox(chkAutoPublish, "입금등록시내부발행", false);
            m_helper.LoadSettingCheckBox(chkKeepFindWin, "검색창유지", false);
            m_helper.LoadSettingCheckBox(chkKeepMidx, "명세서발행후전표번호유지", false);
            m_helper.LoadSettingCheckBox(chkAutoCustMemo, "거래처메모창자동열기", false);
            m_helper.LoadSettingComboBoxIndex(cmbLastDealNumber, "마지막줄전표번호구하기", "0");
            m_helper.LoadSettingCheckBox(chkLockSupAmtVat, "부가세_공급가액잠금", false);
            // The stored value is read raw and upper-cased so that text such as "True" or "true"
            // counts; in that case index 1 is passed as the default, otherwise index 0.
            string eymd = m_cfgForm.GetValue("전표일자별표기", "0").ToString().ToUpper();
            if (eymd.Equals("TRUE"))
            {
                m_helper.LoadSettingComboBoxIndex(cmbDivision, "전표일자별표기", "1");
            }
            else
            {
               m_helper.LoadSettingComboBoxIndex(cmbDivision, "전표일자별표기", "0");
            }
                       
            m_helper.LoadSettingCheckBox(chkLastReceiptDate, "마지막행(빈칸) 선택 시 마지막 거래일자로 명세서 발행", false);
            m_helper.LoadSettingCheckBox(chkCurBal, "현상계잔액보기", false);
            m_helper.LoadSettingCheckBox(chkTodayMonthMsg, "이번달자료등록확인", false);
            m_helper.LoadSettingCheckBox(chkKeepSlipValue, "전표등록시구분값유지", true);
            m_helper.LoadSettingCheckBox(chkCategotyVisible, "전표분류명표기", true);
            m_helper.LoadSettingCheckBox(chkFirstIntenal, "내부발행후선처리", true);
            m_helper.LoadSettingCheckBox(chkTaxCreateDate, "세금계산서작성일자조회", false);
            m_helper.LoadSettingCheckBox(chkRefreshAll, "새전표새로고침", false);
        }
        /// <summary>
        /// Returns at the first setting whose current value differs from its loaded baseline. Each
        /// Tag is cast straight to bool or int, so a control whose Tag was not set during loading
        /// throws here, and the tab-stop table must have a row at index 0.
        /// </summary>
        private bool IsChanged()
        {
            if ((bool)chkTabStop_VatType.Tag != chkTabStop_VatType.IsChecked)
            {
                return true;
            }
            // The tab-stop choices sit in a single row, so any edit to it marks the whole grid as
            // changed.
            if (m_dtTableTabStop.Rows[0].RowState == DataRowState.Modified)
            {
                return true;
            }
            if ((bool)chkKeepCust.Tag != chkKeepCust.IsChecked)
            {
                return true;
            }
            if ((bool)chkCloseOpenedWin.Tag != chkCloseOpenedWin.IsChecked)
            {
                return true;
            }
            if ((bool)chkPNameAlert.Tag != chkPNameAlert.IsChecked)
            {
                return true;
            }
            if ((bool)chkSkipPrnOpt.Tag != chkSkipPrnOpt.IsChecked)
            {
                return true;
            }
            if ((bool)chkEditNoMsg.Tag != chkEditNoMsg.IsChecked)
            {
                return true;
            }
            if ((bool)chkFindKeepCust.Tag != chkFindKeepCust.IsChecked)
            {
                return true;
            }
            if ((bool)chkMultiSelFocus.Tag != chkMultiSelFocus.IsChecked)
            {
                return true;
            }
            if ((bool)chkLockTotal.Tag != chkLockTotal.IsChecked)
            {
                return true;
            }
            if ((bool)chkTodayMsg.Tag != chkTodayMsg.IsChecked)
            {
                return true;
            }
            // Combo boxes keep an int baseline and compare selected indexes rather than text.
            if ((int)(cmbStoreHouseDefault.Tag) != cmbStoreHouseDefault.SelectedIndex)
            {
                return true;
            }
            if ((bool)chkAutoToday.Tag != chkAutoToday.IsChecked)
            {
                return true;
            }
            if ((bool)chkReceiptKeep.Tag != chkReceiptKeep.IsChecked)
            {
                return true;
            }
            if ((bool)chkCharge1.Tag != chkCharge1.IsChecked)
            {
                return true;
            }
            if ((bool)chkSkipAllCustSum.Tag != chkSkipAllCustSum.IsChecked)
            {
                return true;
            }
            if ((bool)chkAutoPublish.Tag != chkAutoPublish.IsChecked)
            {
                return true;
            }
            if ((bool)chkKeepFindWin.Tag != chkKeepFindWin.IsChecked)
            {
                return true;
            }
            if ((bool)chkKeepMidx.Tag != chkKeepMidx.IsChecked)
            {
                return true;
            }
            if ((bool)chkAutoCustMemo.Tag != chkAutoCustMemo.IsChecked)
            {
                return true;
            }
            if ((int)(cmbLastDealNumber.Tag) != cmbLastDealNumber.SelectedIndex)
            {
                return true;
            }
            if ((bool)chkLockSupAmtVat.Tag != chkLockSupAmtVat.IsChecked)
            {
                return true;
            }
            if ((int)(cmbDivision.Tag) != cmbDivision.SelectedIndex)
            {
                return true;
            }
            if ((bool)chkLastReceiptDate.Tag != chkLastReceiptDate.IsChecked)
            {
                return true;
            }
            if ((bool)chkCurBal.Tag != chkCurBal.IsChecked)
            {
                return true;
            }
            if ((bool)chkTodayMonthMsg.Tag != chkTodayMonthMsg.IsChecked)
            {
                return true;
            }
            if ((bool)chkKeepSlipValue.Tag != chkKeepSlipValue.IsChecked)
            {
                return true;
            }
            
            if ((bool)chkCategotyVisible.Tag != chkCategotyVisible.IsChecked)
            {
                return true;
            }
            if ((bool)chkFirstIntenal.Tag != chkFirstIntenal.IsChecked)
            {
                return true;
            }
            if ((bool)chkTaxCreateDate.Tag != chkTaxCreateDate.IsChecked)
            {
                return true;
            }
            if ((bool)chkRefreshAll.Tag != chkRefreshAll.IsChecked)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// SaveSettings stops when this returns false; as written it accepts every state.
        /// </summary>
        private bool IsValid ()
        {
            return true;
        }

        /// <summary>
        /// Writes every setting whether or not it changed, under the same keys LoadSettings used;
        /// it returns false only when IsValid rejects the input.
        /// </summary>
        private bool SaveSettings()
        {
            if (this.IsValid () == false)
            {
                return false;
            }

            m_helper.SaveSettingCheckBox(chkTabStop_VatType, "TabStop_세액구분");

            // Saved under one key for both modes, while the defaults used when loading differ by
            // mode.
            m_helper.SaveSettingColumnTabStop(m_dtTableTabStop, "MainGrid_TabStop2");

            m_helper.SaveSettingCheckBox(chkKeepCust, "새전표거래처유지2");
            m_helper.SaveSettingCheckBox(chkCloseOpenedWin, "새창열때이전창닫기");
            m_helper.SaveSettingCheckBox(chkPNameAlert, "부품중복알림");
            m_helper.SaveSettingCheckBox(chkSkipPrnOpt, "명세표인쇄옵션생략");
            m_helper.SaveSettingCheckBox(chkEditNoMsg, "전표수정묻지않기");
            m_helper.SaveSettingCheckBox(chkFindKeepCust, "전표검색거래처유지");
            m_helper.SaveSettingCheckBox(chkMultiSelFocus, "다중등록후새줄포커스");
            m_helper.SaveSettingCheckBox(chkLockTotal, "합계입력잠금");
            m_helper.SaveSettingCheckBox(chkTodayMsg, "오늘자료등록확인");
            m_helper.SaveSettingComboBoxIndex(cmbStoreHouseDefault, "창고기본값");
            m_helper.SaveSettingCheckBox(chkAutoToday, "전표오늘일자자동입력");
            m_helper.SaveSettingCheckBox(chkReceiptKeep, "명세서발행창유지");
            m_helper.SaveSettingCheckBox(chkCharge1, "실적담당에처리자입력");
            m_helper.SaveSettingCheckBox(chkSkipAllCustSum, "전체거래처집계생략");
            m_helper.SaveSettingCheckBox(chkAutoPublish, "입금등록시내부발행");
            m_helper.SaveSettingCheckBox(chkKeepFindWin, "검색창유지");
            m_helper.SaveSettingCheckBox(chkKeepMidx, "명세서발행후전표번호유지");
            m_helper.SaveSettingCheckBox(chkAutoCustMemo, "거래처메모창자동열기");
            m_helper.SaveSettingComboBoxIndex(cmbLastDealNumber, "마지막줄전표번호구하기");
            m_helper.SaveSettingCheckBox(chkLockSupAmtVat, "부가세_공급가액잠금");

            // Writes a selected index, even when the value read in LoadSettings was stored as text
            // such as "True".
            m_helper.SaveSettingComboBoxIndex(cmbDivision, "전표일자별표기");
            
            m_helper.SaveSettingCheckBox(chkLastReceiptDate, "마지막행(빈칸) 선택 시 마지막 거래일자로 명세서 발행");
            m_helper.SaveSettingCheckBox(chkCurBal, "현상계잔액보기");
            m_helper.SaveSettingCheckBox(chkTodayMonthMsg, "이번달자료등록확인");
            m_helper.SaveSettingCheckBox(chkKeepSlipValue, "전표등록시구분값유지");

            m_helper.SaveSettingCheckBox(chkCategotyVisible, "전표분류명표기");
            m_helper.SaveSettingCheckBox(chkFirstIntenal, "내부발행후선처리");
            m_helper.SaveSettingCheckBox(chkTaxCreateDate, "세금계산서작성일자조회");
            m_helper.SaveSettingCheckBox(chkRefreshAll, "새전표새로고침");
            return true;
        }
        #endregion

        private void btnAutoPublish_Click(object sender, RoutedEventArgs e)
        {
            // A RoutedEventArgs created without an event has a null RoutedEvent, so calls made
            // that way are ignored.
            if (e.RoutedEvent == null)
            {
                return;
            }
            MsgBox.ShowInformation("해당기능은 입금등록시\n거래명세서가 내부적으로 자동발행되는 기능입니다.");
        }

        private void chkPercentType_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == null)
            {
                return;
            }
        }

        /// <summary>
        /// Shows chkFirstIntenal only while print options are skipped; when hidden it keeps its
        /// value and is still saved.
        /// </summary>
        private void chkSkipPrnOpt_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == null)
            {
                return;
            }

            if (chkSkipPrnOpt.IsChecked == true)
            {
                chkFirstIntenal.Visibility = Visibility.Visible;
            }
            else
            {
                chkFirstIntenal.Visibility = Visibility.Collapsed;
            }
        }
        private void chkCustUptEach_MouseMove(object sender, MouseEventArgs e)
        {
            // Fires on every mouse move over the control and passes the sender with a fixed number
            // string to the shared routine.
            GMod.MsgDevelopmentNumber(sender, "#18489");
        }

        private void btnCustUptEach_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the operating system open the address in the default browser
            // instead of starting it as an executable.
            Process.Start(new ProcessStartInfo("http://vendor.example/manage/guide_view.php?code=78") { UseShellExecute = true });
        }

        private void cmbDivision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection, made while the combo is filled, has no removed item and is
            // skipped; InitControls sets the label's initial state instead.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            // Index 0 hides the label and any other index shows it, matching the check in
            // InitControls.
            if (cmbDivision.SelectedIndex == 0)
            {
                lblDivision.Visibility = Visibility.Collapsed;
            }
            else
            {
                lblDivision.Visibility = Visibility.Visible;
            }
        }

        private void btnRealBalnToDateInfo_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == null)
            {
                return;
            }
            MsgBox.ShowInformation("거래일자 기준 일 때 사용 시 처리속도가 느려질 수 있습니다.");
        }

        private void chkUnRegProdName_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#19275");
        }

        private void btnUnRegProdName_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Replaces any earlier array and keeps the caller's array reference.
        /// </summary>
        public void SetAddCursorMoveSettingColumn(string[] _addCursorMoveSettingColumn)
        {
            addCursorMoveSettingColumn = _addCursorMoveSettingColumn;
        }

        private void chkRefreshAll_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == null)
            {
                return;
            }

            // Checking this box disables chkAutoPublish and unchecking re-enables it;
            // chkAutoPublish_Click does the reverse for this box.
            if (chkRefreshAll.IsChecked == true)
            {
                chkAutoPublish.IsEnabled = false;
            }
            else
            {
                chkAutoPublish.IsEnabled = true;
            }
        }

        private void chkAutoPublish_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent == null)
            {
                return;
            }

            // Checking this box disables chkRefreshAll and unchecking re-enables it; the two
            // handlers together keep either box locked while the other is checked.
            if (chkAutoPublish.IsChecked == true)
            {
                chkRefreshAll.IsEnabled = false;
            }
            else
            {
                chkRefreshAll.IsEnabled = true;
            }
        }

        private void chkRefreshLedge_MouseMove(object sender, MouseEventArgs e)
        {
            // Like the other MouseMove handlers, this passes its sender and a fixed number string
            // to the shared routine on every move.
            GMod.MsgDevelopmentNumber(sender, "#22053");
        }

        private void chkCurBoxQty_MouseMove(object sender, MouseEventArgs e)
        {
            GMod.MsgDevelopmentNumber(sender, "#22284");
        }
    }
}
