/*
 * Edits and persists the customer memo print options: serial (COM) port output with port and baud
 * rate, or a printer picked from the installed printers. Window_Loaded fills the combos, then
 * LoadSettings copies the application settings into the controls and shows only the controls for
 * the chosen output type. The same show/hide rule runs again in radioPrintType_Click whenever the
 * output type changes. Saving, by button or F2, writes the controls back to the settings and sets
 * DialogResult. The test print saves the port and rate first, then prints a sample through
 * ModSerialPrint.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing.Printing;
using System.Printing;
using MjWpfControls;
using Fenvonix.BaseClasses;
using Fenvonix.Modules;

namespace Fenvonix
{
    /// <summary>
    /// CustomerMemoOptionsWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CustomerMemoOptionsWindow : System.Windows.Window
    {
        ZalneVia.IConfigManager m_cfgForm;

        // 출력방식
        private RadioButton[] m_RadioPrintType;

        // COM 출력방식
        private RadioButton[] m_RadioSType;

        public CustomerMemoOptionsWindow(ZalneVia.IConfigManager _cfgForm)
        {
            this.InitializeComponent();

            m_cfgForm = _cfgForm;

            // Both arrays must be built after InitializeComponent, because the named radio fields
            // are only assigned by that call.
            m_RadioPrintType = new RadioButton[] { this.radioPrintType1, this.radioPrintType2 };
            m_RadioSType = new RadioButton[] { this.radioSType1, this.radioSType2 };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before InitControls runs, so the
            // combos stay empty and no settings are loaded.
            if (GMod.WindowLoadedCommon(this, m_cfgForm) == false)
            {
                this.Close();
                return;
            }

            // 콤보 구성
            InitControls();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is null or false unless btnSave succeeded, so every other way of
            // closing asks first. Answering No cancels the close and also skips
            // WindowClosingCommon.
            if (this.DialogResult != true)
            {
                // 취소로 닫힘
                if (ZalneVia.MsgBox.ShowYesNo(this, "변경된 내용이 저장되지 않았습니다. 정말 닫으시겠습니까?") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 with no modifier keys goes through the Save button's click, so it takes the same
            // path as a mouse click. The key is marked handled so the focused control does not
            // also receive it.
            if (e.Key == Key.F2 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // 자료저장
                ControlsUtil.PerformClick(this.btnSave);
                e.Handled = true;
                return;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // 자료저장
            if (SaveSettings() == false)
            {
                return;
            }

            MjWpfForms.FloatMsg.Show("자료가 저장되었습니다.", this.Owner);

            // Setting DialogResult to true closes the dialog, and Window_Closing then skips the
            // unsaved-changes prompt.
            this.DialogResult = true;
        }

        /// <summary>
        /// 옵션 컨트롤 초기화
        /// </summary>
        /// <returns></returns>
        private bool InitControls()
        {
            // 콤보(COM1~9) 설정
            {
                // The port and rate combos are cleared before filling so they never hold duplicate
                // entries. The printer list below is only appended to.
                this.cmbSPort.Items.Clear();

                this.cmbSPort.Items.Add("COM1");
                this.cmbSPort.Items.Add("COM2");
                this.cmbSPort.Items.Add("COM3");
                this.cmbSPort.Items.Add("COM4");
                this.cmbSPort.Items.Add("COM5");
                this.cmbSPort.Items.Add("COM6");
                this.cmbSPort.Items.Add("COM7");
                this.cmbSPort.Items.Add("COM8");
                this.cmbSPort.Items.Add("COM9");
            }

            // 콤보(75~128000) 설정
            {
                this.cmbBPS.Items.Clear();

                this.cmbBPS.Items.Add("75");
                this.cmbBPS.Items.Add("110");
                this.cmbBPS.Items.Add("134");
                this.cmbBPS.Items.Add("150");
                this.cmbBPS.Items.Add("300");
                this.cmbBPS.Items.Add("600");
                this.cmbBPS.Items.Add("1200");
                this.cmbBPS.Items.Add("1800");
                this.cmbBPS.Items.Add("2400");
                this.cmbBPS.Items.Add("4800");
                this.cmbBPS.Items.Add("7200");
                this.cmbBPS.Items.Add("9600");
                this.cmbBPS.Items.Add("14400");
                this.cmbBPS.Items.Add("19200");
                this.cmbBPS.Items.Add("38400");
                this.cmbBPS.Items.Add("57600");
                this.cmbBPS.Items.Add("115200");
                this.cmbBPS.Items.Add("128000");
            }

            // PC에 설치된 프린터 목록을 불러온다.
            foreach (string iPrinter in PrinterSettings.InstalledPrinters)
            {
                this.cmbPrinter.Items.Add(iPrinter);
            }

            // 옵션정보 로드
            LoadSettings();

            // Always returns true, and Window_Loaded ignores the result.
            return true;
        }

        /// <summary>
        /// 옵션정보 로드
        /// </summary>
        private void LoadSettings()
        {
            // 출력방식
            if (Fenvonix.Properties.Settings.Default.CustomerMemo_PrintType == 0)
            {
                this.radioPrintType1.IsChecked = true;
            }
            else
            {
                this.radioPrintType2.IsChecked = true;
            }

            // 출력방식 초기화
            if (this.radioPrintType1.IsChecked == true)
            {
                // COM 출력방식 숨김, 통신포트 표시
                this.radioSType1.Visibility = Visibility.Collapsed;
                this.radioSType2.Visibility = Visibility.Collapsed;
                this.cmbSPort.Visibility = Visibility.Visible;
                this.cmbBPS.Visibility = Visibility.Visible;
                this.btnTestPrint.Visibility = Visibility.Visible;
                this.lbSPort.Visibility = Visibility.Visible;
                this.lbBPS.Visibility = Visibility.Visible;

                // 프린터 숨김
                this.lbPrinter.Visibility = Visibility.Collapsed;
                this.cmbPrinter.Visibility = Visibility.Collapsed;
            }
            else
            {
                // COM 출력방식, 통신포트 숨김
                this.radioSType1.Visibility = Visibility.Collapsed;
                this.radioSType2.Visibility = Visibility.Collapsed;
                this.cmbSPort.Visibility = Visibility.Collapsed;
                this.cmbBPS.Visibility = Visibility.Collapsed;
                this.btnTestPrint.Visibility = Visibility.Collapsed;
                this.lbSPort.Visibility = Visibility.Collapsed;
                this.lbBPS.Visibility = Visibility.Collapsed;

                // 프린터 표시
                this.lbPrinter.Visibility = Visibility.Visible;
                this.cmbPrinter.Visibility = Visibility.Visible;
            }

            // COM 출력방식
            if (Fenvonix.Properties.Settings.Default.CustomerMemo_CC_Type == 0)
            {
                this.radioSType1.IsChecked = true;
            }
            else
            {
                this.radioSType2.IsChecked = true;
            }

            // 통신포트
            this.cmbSPort.Text = Fenvonix.Properties.Settings.Default.CustomerMemo_ComPort;

            // 통신속도
            this.cmbBPS.Text = Fenvonix.Properties.Settings.Default.CustomerMemo_Rate;

            // 프린터
            // 드라이브 이용의 경우 프린터명 얻기
            string sPrintDefaultName = string.Empty;

            // When GMod.DrivePrintYn is false, the fallback name stays empty.
            if (GMod.DrivePrintYn() == true)
            {
                sPrintDefaultName = new LocalPrintServer().DefaultPrintQueue.FullName;
            }

            // An empty stored printer means none was chosen, so the local print server's default
            // queue name is tried instead. For example, a default queue named "P1" selects "P1"
            // only if "P1" is among the installed printer strings.
            if (Fenvonix.Properties.Settings.Default.CustomerMemo_Printer == "")
            {
                this.cmbPrinter.SelectedItem = sPrintDefaultName;
            }
            else
            {
                this.cmbPrinter.SelectedItem = Fenvonix.Properties.Settings.Default.CustomerMemo_Printer;
            }
        }

        /// <summary>
        /// 데이터유효성체크(true:통과)
        /// </summary>
        /// <returns></returns>
        private bool IsValid()
        {
            // Always returns true, so the check in SaveSettings never stops a save.
            return true;
        }

        /// <summary>
        /// 옵션정보 저장(true:성공, false:실패)
        /// </summary>
        /// <returns></returns>
        private bool SaveSettings()
        {
            // 데이터유효성 체크
            if (IsValid() == false)
            {
                return false;
            }

            // 출력방식
            for (int i = 0; i < m_RadioPrintType.Length; i++)
            {
                if (m_RadioPrintType[i].IsChecked == true)
                {
                    Fenvonix.Properties.Settings.Default.CustomerMemo_PrintType = i;
                    break;
                }
            }

            // COM 출력방식
            for (int i = 0; i < m_RadioSType.Length; i++)
            {
                if (m_RadioSType[i].IsChecked == true)
                {
                    Fenvonix.Properties.Settings.Default.CustomerMemo_CC_Type = i;
                    break;
                }
            }

            // The combo text is saved as shown, including a typed value not in the list or an
            // empty string.
            Fenvonix.Properties.Settings.Default.CustomerMemo_ComPort = this.cmbSPort.Text.ToString();
            Fenvonix.Properties.Settings.Default.CustomerMemo_Rate = this.cmbBPS.Text.ToString();
            Fenvonix.Properties.Settings.Default.CustomerMemo_Printer = this.cmbPrinter.Text.ToString();
            
            // 설정옵션 저장
            Fenvonix.Properties.Settings.Default.Save();

            return true;
        }

        /// <summary>
        /// 라듸오 버튼 눌렀을 경우
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioPrintType_Click(object sender, RoutedEventArgs e)
        {
            // This applies the same visibility rule as LoadSettings. Serial output shows the port,
            // rate and test print controls; printer output shows only the printer picker.
            if (this.radioPrintType1.IsChecked == true)
            {
                // COM 출력방식 숨김, 통신포트 표시
                this.radioSType1.Visibility = Visibility.Collapsed;
                this.radioSType2.Visibility = Visibility.Collapsed;
                this.cmbSPort.Visibility = Visibility.Visible;
                this.cmbBPS.Visibility = Visibility.Visible;
                this.btnTestPrint.Visibility = Visibility.Visible;
                this.lbSPort.Visibility = Visibility.Visible;
                this.lbBPS.Visibility = Visibility.Visible;

                // 프린터 숨김
                this.lbPrinter.Visibility = Visibility.Collapsed;
                this.cmbPrinter.Visibility = Visibility.Collapsed;
            }
            else
            {
                // COM 출력방식, 통신포트 숨김
                this.radioSType1.Visibility = Visibility.Collapsed;
                this.radioSType2.Visibility = Visibility.Collapsed;
                this.cmbSPort.Visibility = Visibility.Collapsed;
                this.cmbBPS.Visibility = Visibility.Collapsed;
                this.btnTestPrint.Visibility = Visibility.Collapsed;
                this.lbSPort.Visibility = Visibility.Collapsed;
                this.lbBPS.Visibility = Visibility.Collapsed;

                // 프린터 표시
                this.lbPrinter.Visibility = Visibility.Visible;
                this.cmbPrinter.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 테스트 프린트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTestPrint_Click(object sender, RoutedEventArgs e)
        {
            // The port and rate are saved before the port is opened, so they stay saved even if
            // the dialog is later cancelled.
            Fenvonix.Properties.Settings.Default.CustomerMemo_ComPort = this.cmbSPort.Text.ToString();
            Fenvonix.Properties.Settings.Default.CustomerMemo_Rate = this.cmbBPS.Text.ToString();
            Fenvonix.Properties.Settings.Default.Save();

            // COM포트 오픈
            if (ModSerialPrint.OpenPortSerial(true, 1))
            {
                // 제어코드 출력일 경우 초기화를 해준다.
                ModSerialPrint.PrintInit();

                // PadLeft(41) on a one-character string gives a 41-character line: 41 spaces here,
                // and 41 dashes in the divider lines.
                ModSerialPrint.PrintDrawText(" ".PadLeft(41, ' '), true, true);
                ModSerialPrint.PrintDrawText("-".PadLeft(41, '-'));
                ModSerialPrint.PrintDrawText("출력 테스트!! : 정상출력");
                ModSerialPrint.PrintDrawText("출력 일시: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                ModSerialPrint.PrintDrawText("출력 방식 : 제어코드방식");
                ModSerialPrint.PrintDrawText("통신 포트: " + this.cmbSPort.Text.ToString());
                ModSerialPrint.PrintDrawText("통신 속도: " + this.cmbBPS.Text.ToString());
                ModSerialPrint.PrintDrawText("-".PadLeft(41, '-'));

                // 6줄을 강제 Skip 한다.
                for (int LF = 0; LF < 6; LF++)
                {
                    ModSerialPrint.PrintDrawText(" ");
                }
                ModSerialPrint.PrintEnd();
            }

            // COM 포트 Close
            ModSerialPrint.ClosePortSerial();
        }
    }
}
