/*
 * Loads a user's SMTP mail settings into a form and lets the user edit, test and save them, with a
 * guard against closing while edits are unsaved. InitControls fetches a DataTable by UserId and
 * fills the controls from its first row, which m_dtTable keeps for the life of the window.
 * AssignData writes the controls back into that same row, and both saving and closing depend on
 * it. Saving validates, assigns and passes the row to ModETax_OpenNet.UpdateMemberRow. Closing
 * assigns and then checks the row state for changes. Host names map to combo indexes 0–3 in three
 * separate places that must stay in step.
 */
using Fenvonix.BaseClasses;
using Fenvonix.DbObject;
using Fenvonix.Modules;
using ZalneVia;
using MjWpfForms;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
    public partial class EmailSMTPOptionWindow : Window
    {
        /// <summary>
        /// Holds the settings loaded for UserId. Only row 0 is read and written, and every method
        /// that touches it assumes InitControls found at least one row.
        /// </summary>
        private DataTable m_dtTable;

        #region PROPERTIES

        /// <summary>
        /// Must be set before the window loads, because InitControls passes it to the settings
        /// query.
        /// </summary>
        public string UserId { get; set; }
        public double CompSn { get; set; }

        #endregion PROPERTIES

        #region LOADED & CLOSING EVENT

        /// <summary>
        /// 생성자 -> Window_Loaded
        /// </summary>
        public EmailSMTPOptionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 로드 됫을때
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitControls();
        }

        /// <summary>
        /// 컨트롤 초기화 및 데이터 세팅(Window_Loaded)
        /// </summary>
        private void InitControls()
        {
            //이메일 SMTP 설정정보 가져오기
            m_dtTable = ModETax_OpenNet.GetSmtpInfoDataTable(UserId);

            // When no row comes back, DialogResult is set to true before closing. This makes the
            // Closing handler skip its unsaved-changes check, which would otherwise index into the
            // missing row.
            if (m_dtTable == null || m_dtTable.Rows.Count == 0)
            {
                MessageBox.Show("전자세금계산서 계정 확인 중 오류가 발행하였습니다.\n\n잠시후 다시 시도하여 주시기 바랍니다.", "확인");
                DialogResult = true;
                this.Close();
                return;
            }

            DataRow drLoad = m_dtTable.Rows[0];
            //전송방법
            if (drLoad["mail_tran_type"].ToString() == "0")
            {
                rdoTran_type0.IsChecked = true;
                // The click handler is called directly because setting IsChecked in code raises
                // Checked, not Click, and this handler is what hides or shows the SMTP detail
                // rows.
                rdoTran_type_Click(rdoTran_type0, new RoutedEventArgs());
            }
            else
            {
                rdoTran_type1.IsChecked = true;
                rdoTran_type_Click(rdoTran_type1, new RoutedEventArgs());
            }
            //전송할 메일주소
            if (!string.IsNullOrEmpty(drLoad["mail_from"].ToString())) { txtFromAddr.Text = drLoad["mail_from"].ToString(); }
            //메일서버
            var list = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();
            list.Add(new System.Collections.Generic.KeyValuePair<int, string>(0, "[네이버] smtp.naver.com"));
            list.Add(new System.Collections.Generic.KeyValuePair<int, string>(1, "[다음] smtp.daum.net"));
            list.Add(new System.Collections.Generic.KeyValuePair<int, string>(2, "[구글] smtp.gmail.com"));
            list.Add(new System.Collections.Generic.KeyValuePair<int, string>(3, "[카카오] smtp.kakao.com"));

            // The four fixed entries take indexes 0 to 3, which match the switch below and the
            // index switches in AssignData and btnSendTest_Click.
            cmbHost.ItemsSource = list;
            string smtpHost = drLoad["mail_host"].ToString();
            switch (smtpHost)
            {
                case "smtp.naver.com":
                    cmbHost.SelectedIndex = 0;
                    break;

                case "smtp.daum.net":
                    cmbHost.SelectedIndex = 1;
                    break;

                case "smtp.gmail.com":
                    cmbHost.SelectedIndex = 2;
                    break;

                case "smtp.kakao.com":
                    cmbHost.SelectedIndex = 3;
                    break;

                default:
                    // A stored host outside the four known names is appended as index 4 so it can
                    // still be selected. On save or test, the default branches use cmbHost.Text
                    // instead of a fixed name.
                    list.Add(new System.Collections.Generic.KeyValuePair<int, string>(4, drLoad["mail_host"].ToString()));
                    cmbHost.SelectedIndex = 4;
                    break;
            }
            //포트
            if (drLoad["mail_port"].ToString() == "0")
            {
                rdoPort0.IsChecked = true;
            }
            else
            {
                rdoPort1.IsChecked = true;
            }
            //이메일 ID
            if (!string.IsNullOrEmpty(drLoad["mail_user_id"].ToString())) { txtID.Text = drLoad["mail_user_id"].ToString(); }
            //비밀번호
            if (!string.IsNullOrEmpty(drLoad["mail_user_pass"].ToString())) { txtPassWord.Password = drLoad["mail_user_pass"].ToString(); }
            //구글사용여부
            if (drLoad["mail_gmail_yn"].ToString() == "0")
            {
                this.rdoGmail_yn0.IsChecked = true;
            }
            else
            {
                rdoGmail_yn1.IsChecked = true;
            }
        }

        /// <summary>
        /// 창 닫히기 전
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult이 true이면 저장한 것이므로 이하 구문을 무시합니다.
            if (DialogResult != true && AssignData() && m_dtTable.Rows[0].RowState == DataRowState.Modified)
            {
                if (MsgBox.ShowYesNo(this, Properties.Resources.MSG_NOT_SAVED_CLOSE, "닫기 확인", false) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        #endregion LOADED & CLOSING EVENT

        #region EVENT PROCEDURE

        /// <summary>
        /// 닫기 버튼 클릭
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 저장 버튼 클릭
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsValid()) { return; }

            if (!AssignData()) { return; }

            // On a failed update the window stays open with the edited row still in memory, so a
            // second save retries the same values.
            if (!ModETax_OpenNet.UpdateMemberRow(m_dtTable.Rows[0]))
            {
                MessageBox.Show(Properties.Resources.MSG_SAVE_FAIL);
                return;
            }

            FloatMsg.Show(Properties.Resources.MSG_SAVE_SUCC, this.Owner, false, 1000);
            // Setting DialogResult closes the window, and because it is true the Closing handler
            // skips its unsaved-changes prompt.
            DialogResult = true;
        }

        /// <summary>
        /// Copies every control into row 0 through TableBase.ChangedAssign and returns true on
        /// every path. The radio-button flags come from GMod.ConvertToInt of the second button's
        /// checked state, which mirrors the "0" checks in InitControls.
        /// </summary>
        private bool AssignData()
        {
            DataRow drLoad = m_dtTable.Rows[0];
            #region m_dtTable에 바인딩 처리

            //메일서버
            string smtpHost = string.Empty;
            // Uses the same index-to-host mapping as InitControls. Index 4, or a typed host that
            // selects nothing, falls through to cmbHost.Text.
            switch (cmbHost.SelectedIndex)
            {
                case 0:
                    smtpHost = "smtp.naver.com";
                    break;

                case 1:
                    smtpHost = "smtp.daum.net";
                    break;

                case 2:
                    smtpHost = "smtp.gmail.com";
                    break;

                case 3:
                    smtpHost = "smtp.kakao.com";
                    break;

                default:
                    smtpHost = cmbHost.Text;
                    break;
            }
            TableBase.ChangedAssign(drLoad, "mail_tran_type", GMod.ConvertToInt(rdoTran_type1.IsChecked));
            TableBase.ChangedAssign(drLoad, "mail_from", txtFromAddr.Text);
            TableBase.ChangedAssign(drLoad, "mail_host", smtpHost);
            TableBase.ChangedAssign(drLoad, "mail_port", GMod.ConvertToInt(rdoPort1.IsChecked));
            TableBase.ChangedAssign(drLoad, "mail_user_id", txtID.Text);
            TableBase.ChangedAssign(drLoad, "mail_user_pass", txtPassWord.Password);
            TableBase.ChangedAssign(drLoad, "mail_gmail_yn", GMod.ConvertToInt(rdoGmail_yn1.IsChecked));
            #endregion m_dtTable에 바인딩 처리

            return true;
        }

        /// <summary>
        /// 현재 입력된 값이 저장할 수 있는 데이터인지 확인합니다.(저장버튼 Click 에서 호출)
        /// </summary>
        private bool IsValid()
        {
            // When the first transfer option is chosen the SMTP fields are hidden, so none of them
            // are checked and empty values can be saved.
            if (rdoTran_type0.IsChecked == true)
            {
                return true;
            }

            // The emptiness checks run first and stop at the first gap. The address format check
            // comes last, so an empty address is reported as missing rather than malformed.
            if (txtFromAddr.Text == string.Empty)
            {
                MsgBox.ShowExclamation(this, "전송 메일주소가 입력되지 않았습니다.", "");
                return false;
            }
            if (txtID.Text == string.Empty)
            {
                MsgBox.ShowExclamation(this, "이메일 ID가 입력되지 않았습니다.", "");
                return false;
            }
            if (txtPassWord.Password == string.Empty)
            {
                MsgBox.ShowExclamation(this, "비밀번호가 입력되지 않았습니다.", "");
                return false;
            }
            if (cmbHost.Text == string.Empty)
            {
                MsgBox.ShowExclamation(this, "전송 메일서버가 선택되지 않았습니다.", "");
                return false;
            }
            if (!DataVerify.IsValidEmail(txtFromAddr.Text))
            {
                MessageBox.Show("전송 메일 형식이 잘못되었습니다.", "확인");
                txtFromAddr.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 단축키 이벤트 event
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Keys pressed with any modifier, such as Shift+Escape, are left unhandled so
                    // they keep their normal behaviour.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    // Escape and F2 go through the buttons' click paths, so the same validation
                    // and close prompt apply as with the mouse.
                    ControlsUtil.PerformClick(btnCancel);
                    e.Handled = true;
                    break;

                case Key.F2:
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.None) { return; }
                    ControlsUtil.PerformClick(btnSave);
                    e.Handled = true;
                    break;
            }
        }

        private void cmbHost_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Gmail is flagged either by the fixed index 2 or by text equal to "smtp.gmail.com".
            // The comparison is case-sensitive, so "SMTP.GMAIL.COM" checks the first Gmail button.
            if (cmbHost.SelectedIndex == 2 || cmbHost.Text.Equals("smtp.gmail.com"))
            {
                this.rdoGmail_yn1.IsChecked = true;
            }
            else
            {
                this.rdoGmail_yn0.IsChecked = true;
            }
        }

        private void rdoTran_type_Click(object sender, RoutedEventArgs e)
        {
            if (rdoTran_type0.IsChecked == true)
            {
                // Zero height collapses the six detail rows. Star height gives each row an equal
                // share of the remaining space when they are shown.
                row1.Height = new GridLength(0);
                row2.Height = new GridLength(0);
                row3.Height = new GridLength(0);
                row4.Height = new GridLength(0);
                row5.Height = new GridLength(0);
                row6.Height = new GridLength(0);
            }
            else
            {
                row1.Height = new GridLength(1, GridUnitType.Star);
                row2.Height = new GridLength(1, GridUnitType.Star);
                row3.Height = new GridLength(1, GridUnitType.Star);
                row4.Height = new GridLength(1, GridUnitType.Star);
                row5.Height = new GridLength(1, GridUnitType.Star);
                row6.Height = new GridLength(1, GridUnitType.Star);
            }
        }

        private void btnSendTest_Click(object sender, RoutedEventArgs e)
        {
            // Checks the same three fields as IsValid but not the host or the address format, and
            // runs whichever transfer option is selected.
            if (txtFromAddr.Text == string.Empty)
            {
                ZalneVia.MsgBox.ShowExclamation(this, "보내는 메일주소가 입력되지 않았습니다.", "");
                return;
            }
            if (txtID.Text == string.Empty)
            {
                ZalneVia.MsgBox.ShowExclamation(this, "이메일 ID가 입력되지 않았습니다.", "");
                return;
            }
            if (txtPassWord.Password == string.Empty)
            {
                ZalneVia.MsgBox.ShowExclamation(this, "비밀번호가 입력되지 않았습니다.", "");
                return;
            }

            #region 전송할 각 정보 설정

            string tmpEmailHost = string.Empty;

            int smtpPort = 0;
            string smtpSender = string.Empty;
            string smtpUserId = string.Empty;
            string smtpUserPass = string.Empty;

            switch (cmbHost.SelectedIndex)
            {
                case 0:
                    tmpEmailHost = "smtp.naver.com";
                    break;

                case 1:
                    tmpEmailHost = "smtp.daum.net";
                    break;

                case 2:
                    tmpEmailHost = "smtp.gmail.com";
                    break;

                case 3:
                    tmpEmailHost = "smtp.kakao.com";
                    break;

                default:
                    tmpEmailHost = cmbHost.Text;
                    break;
            }
            // Only the second port button maps to 587. Any other state, including neither button
            // checked, gives 465.
            smtpPort = (rdoPort1.IsChecked == true) ? 587 : 465;
            smtpSender = txtFromAddr.Text;
            smtpUserId = txtID.Text;
            smtpUserPass = txtPassWord.Password;
            #endregion 전송할 각 정보 설정

            // The test window receives the values on screen, not the saved row, so unsaved edits
            // can be tested before saving.
            new SendEmailTestWindow(
                tmpEmailHost
                , smtpPort
                , smtpSender
                , smtpUserId
                , smtpUserPass) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Starts the help page through the shell so the system's default handler opens it.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(@"https://vendor.example/manage/guide_view.php?code=95") { UseShellExecute = true });
        }

        #endregion EVENT PROCEDURE
    }
}
