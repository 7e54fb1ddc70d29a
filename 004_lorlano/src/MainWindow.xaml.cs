/*
 * Runs the message-sending screen. It fills recipients and message text from command-line files,
 * loads sender numbers from the server, posts the message, and lists the sent history for a chosen
 * date. Every server call builds the same uid/usign/ctime prefix from LoginWindow's static login
 * fields. Recipients live in m_recvDt, which the grid shows through its default view, so rows
 * added by the argument files or by the detail window appear in the grid at once. m_sDate ties the
 * history list to the detail window opened from it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using ZalneVia;

namespace lorlano
{
    /// <summary>
    /// 문자 전송 화면 (LoginWindow에서 로그인 후 열린다)
    /// </summary>
    public partial class MainWindow : Window
    {
        //웹DB에 요청
        private WebRequestProc webRequestProc = new WebRequestProc();

        //받는 사람 (name, hpno)
        private DataTable m_recvDt = new DataTable();

        //보낸 내역 조회일자 (yyyyMMdd)
        private string m_sDate = "";

        public MainWindow()
        {
            InitializeComponent();

            // Both columns hold strings. Rows are added by position, name first and number second,
            // and the send handler reads "hpno" by name.
            m_recvDt.Columns.Add("name");
            m_recvDt.Columns.Add("hpno");
            dtgRecv.ItemsSource = m_recvDt.DefaultView;
            dpDate.SelectedDate = DateTime.Today;
        }

        //LoginWindow가 닫히며 loginId, loginPw를 채운 뒤에 불린다.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // euc-kr
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            LoadArgFiles();
            setCboSenderData();
        }

        /// <summary>
        /// 실행 인수 "받는사람파일;문자내용파일" 읽기 (Fenvonix ModSMSLink.TransSms, SmsSendWindow)
        /// 받는사람파일은 "이름,번호" 줄, 문자내용파일(ExternSMSMsg.txt)은 euc-kr 이다.
        /// </summary>
        private void LoadArgFiles()
        {
            // The arguments are rejoined with spaces so that a path the shell split at a space
            // becomes whole again before the ';' split.
            string param = string.Join(" ", Environment.GetCommandLineArgs().Skip(1)).Trim();
            if (param == "") return;

            foreach (string file in param.Split(';'))
            {
                string path = file.Trim();
                // Missing files are skipped without a message.
                if (!File.Exists(path)) continue;

                // Only a file with this exact name, in any letter case, is read as message text.
                // Every other file is read as a recipient list.
                if (Path.GetFileName(path).Equals("ExternSMSMsg.txt", StringComparison.OrdinalIgnoreCase))
                {
                    txtMsg.Text = File.ReadAllText(path, Encoding.GetEncoding("euc-kr")).TrimEnd('\r', '\n');
                }
                else
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] item = line.Split(',');
                        // Only lines with exactly one comma are kept, so a blank line or a name
                        // containing a comma is skipped. Values are not trimmed here.
                        if (item.Length == 2) m_recvDt.Rows.Add(item[0], item[1]);
                    }
                }
            }
        }

        /// <summary>
        /// 발신번호(사전등록된 번호) 목록
        /// </summary>
        private void setCboSenderData()
        {
            string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");
            // The password itself is not sent. The sign hashes it together with ctime, and ctime
            // travels alongside it in the request.
            string sign = webRequestProc.getUserSign(LoginWindow.loginPw, ctime);
            string _params = string.Format("&uid={0}&usign={1}&ctime={2}", LoginWindow.loginId, sign, ctime);

            DataTable dt = webRequestProc.GetWebPostResultDt("cert_tels.php", _params, Encoding.UTF8, Encoding.UTF8);
            // On failure the combo box stays empty and no message is shown.
            if (dt == null) return;

            foreach (DataRow row in dt.Rows)
            {
                cboSender.Items.Add(row["telno"].ToString());
            }
            if (cboSender.Items.Count > 0) cboSender.SelectedIndex = 0;
        }

        //문자함 버튼
        private void btnSavedMsg_Click(object sender, RoutedEventArgs e)
        {
            SavedContentsWindow win = new SavedContentsWindow();
            win.Owner = this;
            // The saved-message window hands back a title and a body through this handler, which
            // replaces the current text rather than appending to it.
            win.sendEvent += (sTitle, sMsg) =>
            {
                txtTitle.Text = sTitle;
                txtMsg.Text = sMsg;
            };
            win.ShowDialog();
        }

        //전송 버튼
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Numbers are trimmed and blank rows are dropped. Names are not sent.
            string[] hpnos = m_recvDt.Rows.Cast<DataRow>().Select(r => r["hpno"].ToString().Trim()).Where(s => s != "").ToArray();
            if (hpnos.Length == 0)
            {
                MsgBox.ShowInformation("받는 사람을 입력하세요.", "MJ SMS");
                return;
            }
            if (txtMsg.Text.Trim() == "")
            {
                MsgBox.ShowInformation("보낼 내용을 입력하세요.", "MJ SMS");
                return;
            }

            // 80 byte(euc-kr) 까지는 SMS, 넘으면 MMS
            string msgType = Encoding.GetEncoding("euc-kr").GetByteCount(txtMsg.Text) <= 80 ? "S" : "M";

            string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");
            string sign = webRequestProc.getUserSign(LoginWindow.loginPw, ctime);
            // Only the title and the message are escaped. The sender is the combo box text, and
            // recipients are comma-joined, e.g. "a,b". msg_type is S up to 80 euc-kr bytes (40
            // Hangul characters) and M from 81 bytes.
            string _params = string.Format("&uid={0}&usign={1}&ctime={2}&msg_type={3}&snd_tel={4}&rcv_tels={5}&title={6}&msg={7}",
                LoginWindow.loginId, sign, ctime, msgType, cboSender.Text, string.Join(",", hpnos),
                Uri.EscapeDataString(txtTitle.Text), Uri.EscapeDataString(txtMsg.Text));

            string result = webRequestProc.GetWebPostResultSt("send.php", _params, Encoding.UTF8, Encoding.UTF8);
            // An empty reply means the request itself failed.
            if (result == "")
            {
                MsgBox.ShowError("전송 실패!", "MJ SMS");
                return;
            }

            JObject jobj = JObject.Parse(result);
            // A cd of "0" means success. Any other code shows the server's msg text and leaves the
            // recent list unchanged.
            if (jobj.GetValue("cd").ToString() != "0")
            {
                MsgBox.ShowInformation(jobj.GetValue("msg").ToString(), "MJ SMS");
                return;
            }

            // 최근 보낸 문자 (SavedContentsWindow.SplitTitleMsg가 제목과 본문을 나눈다)
            Properties.Settings.Default.MyRecentSmsContents.Add(txtTitle.Text == "" ? txtMsg.Text : "[제목: " + txtTitle.Text + "]" + txtMsg.Text);
            // The recent entry is persisted only after a successful send.
            Properties.Settings.Default.Save();

            MsgBox.ShowInformation("전송하였습니다.", "MJ SMS");
        }

        //보낸 내역 조회
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The date is kept so that the detail window queries the same date as the list it was
            // opened from, even if the date picker changes afterwards.
            m_sDate = (dpDate.SelectedDate ?? DateTime.Today).ToString("yyyyMMdd");

            string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");
            string sign = webRequestProc.getUserSign(LoginWindow.loginPw, ctime);
            string _params = string.Format("&uid={0}&usign={1}&ctime={2}&date_to={3}", LoginWindow.loginId, sign, ctime, m_sDate);

            DataTable dt = webRequestProc.GetWebPostResultDt("rpt_sent2.php", _params, Encoding.UTF8, Encoding.UTF8);
            if (dt == null)
            {
                MsgBox.ShowError("조회 실패!", "MJ SMS");
                return;
            }
            dtgSent.ItemsSource = dt.DefaultView;
        }

        //보낸 내역의 상세 목록
        private void dtgSent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataRowView row = dtgSent.SelectedItem as DataRowView;
            // Double-clicking with no row selected does nothing.
            if (row == null) return;

            DetailWindow win = new DetailWindow();
            win.Owner = this;
            win.sDate = m_sDate;
            win.typeCode = row["TY_CODE"].ToString();
            win.typeName = row["TY_NAME"].ToString();
            win.msgType = row["MSG_TYPE"].ToString();
            win.bigo = row["BIGO"].ToString();
            win.id = LoginWindow.loginId;
            win.pw = LoginWindow.loginPw;
            win.dtSendEvent += DetailWindow_dtSendEvent;
            win.ShowDialog();
        }

        //번호 가져오기: 상세 목록의 번호를 받는 사람에 더한다.
        private void DetailWindow_dtSendEvent(DataTable returnDt)
        {
            if (returnDt == null) return; // 상세 목록 조회에 실패한 창은 표 없이 보낸다
            foreach (DataRow row in returnDt.Rows)
            {
                // Rows are appended, so a number already in the list can appear twice.
                m_recvDt.Rows.Add(row["RCV_NAME"], row["RCV_PHONE"]);
            }
        }
    }
}
