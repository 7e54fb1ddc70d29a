/*
 * Shows the connections that count against the concurrent-user license and lets the user retry
 * once other sessions are gone. The constructor takes the caller's connection count, Window_Loaded
 * fills the message labels and styles the grid, and ContentRendered runs a first refresh. Each
 * retry, from the button or F5, first asks the database to kill sleeping sessions, waits, then
 * re-reads information_schema.PROCESSLIST. The dialog closes with a true result only when the live
 * count fits GVar.License.UserLicenseNum; closing any other way asks whether to quit the program.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MjWpfForms;
using DevExpress.Xpf.Grid;
using ZalneVia;
using ZalneVia.DB;

namespace Fenvonix
{
    /// <summary>
    /// ConnectedUsersExceedDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ConnectedUsersExceedDialog : Window
    {
        IConfigManager m_cfgForm;
        IConfigManager m_cfgGrid;
        /// <summary>
        /// Starts as the caller's count and is replaced by the row count of each PROCESSLIST query.
        /// </summary>
        int m_connectedCount = 0;

        public ConnectedUsersExceedDialog(int connectedCount)
        {
            InitializeComponent();

            m_connectedCount = connectedCount;

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            RefreshSheet(true);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            InitControls();
            InitSpread();
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A true DialogResult means a retry found the count within the license, so the quit
            // confirmation is skipped; answering No cancels the close.
            if (this.DialogResult != true)
            {
                if (ZalneVia.MsgBox.ShowYesNo("정말 프로그램을 종료하시겠습니까?", "종료") == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            if(!RefreshSheet(false))
            {
                return;
            }

            this.DialogResult = true;
        }

        private bool InitControls()
        {
            string sMsg = string.Format("최대 동시 접속자 수를 초과하였습니다.(현재 PC 포함)\n허용된 동시 접속자수는 {0}인입니다.\n\n다른 PC의 접속을 종료해야 사용가능하며 프로그램이 비정상 종료된 경우 약 5분 후 접속 가능합니다.\n\n동시 접속자수를 추가하시려면 아래 연락처로 문의바랍니다.\n문의전화(가온정보 고객센터): 1500-0000", GVar.License.UserLicenseNum);
            lblMsg.Content = sMsg;
            
            lblID.Content = GVar.License.RegisterID;

            return true;
        }

        /// <summary>
        /// Returns true when the connection count fits the license. Returns false when the query
        /// fails or too many connections remain; in the second case the grid is filled. With
        /// _isFirst set, no sessions are killed and there is no wait.
        /// </summary>
        private bool RefreshSheet(bool _isFirst)
        {
            DbMySQL db = (DbMySQL)(GVar.Db);

            if (!_isFirst)
            {
                // Forces at least one session to be targeted: with a license of 3 and a stale
                // count of 3, the count becomes 4 and KillSleepProcess is asked for 4 - 3 = 1
                // session.
                if (m_connectedCount <= GVar.License.UserLicenseNum)
                {
                    m_connectedCount = GVar.License.UserLicenseNum + 1;
                }

                db.KillSleepProcess(GVar.License.DbSleepTimeOut, m_connectedCount - GVar.License.UserLicenseNum);

                // 위에서 호출한 자동으로 연결이 끊어진 연결은 MySQL에서 연결이 끊어진 것으로 판단하지만,
                // 실제로는 연결이 끊어진 PC가 인터넷 문제 등으로 끊겼는지 다시 연결이 될지 모흐는 상태이다.
                // 그런 이유로 다시 연결이 되어도 아직 연결이 끊어지지 않은 것으로 보이게 된다.
                // 그래서 다시 연결이 될때까지 잠깐 기다린다.
                WaitDialog wait = new MjWpfForms.WaitDialog(this, "접속자 확인중...");
                System.Threading.Thread.Sleep(2 * 1000);
                wait.Close();
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT `id`, `Host`, `Command`, `Time` FROM information_schema.PROCESSLIST");
            sb.AppendFormat(" WHERE `DB` = '{0}'", GVar.Db.DbName);
            sb.AppendFormat(" AND `USER` = '{0}'", GVar.Db.DbUser);
            sb.AppendFormat(" AND `COMMAND` <> 'Killed'", new object[] { });

            // Connections whose Time has reached the license's sleep timeout are left out of the
            // count.
            sb.AppendFormat(" AND `TIME` < {0}", GVar.License.DbSleepTimeOut);

            if(GVar.MJ_CONNECT_EXCLUDE)
            {
                // string.Format leaves %% unchanged, and in a LIKE pattern it matches the same as
                // a single %, so any host entry made of that office address, a colon and any port
                // is excluded.
                sb.AppendFormat(" AND `HOST` NOT LIKE ('{0}:%%')", GVar.DAEGU_OFFICE);
                sb.AppendFormat(" AND `HOST` NOT LIKE ('{0}:%%')", GVar.SEOUL_OFFICE);
            }

            DataTable dt = GVar.Db.GetDataTable(sb.ToString(), true, false);
            if (dt == null)
            {
                return false;
            }

            m_connectedCount = dt.Rows.Count;
            if(m_connectedCount <= GVar.License.UserLicenseNum)
            {
                return true;
            }

            // Making id the primary key lets Rows.Find locate this client's own connection below;
            // the added columns are filled from connection_list.
            GVar.Db.CreateTablePrimaryKey(dt, "id");
            dt.Columns.Add("login_dttm", typeof(DateTime));
            dt.Columns.Add("user_id", typeof(string));
            dt.Columns.Add("user_name", typeof(string));
            dt.Columns.Add("pc_name", typeof(string));
            dt.Columns.Add("pc_mac", typeof(string));

            sb.Clear();
            sb.Append("SELECT c.conn_id, u.login_id AS user_id, u.name AS user_name, c.login_dttm, c.pc_mac, c.pc_ip, c.pc_name FROM connection_list c");
            sb.Append(" INNER JOIN employees u ON c.emp_code = u.code");

            DataTable dt1 = GVar.Db.GetDataTable(sb.ToString(), true, false);
            DataRow row;
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                DataRow row1;

                foreach (DataRow dr in dt.Rows)
                {
                    DataRow[] dr1Temps = dt1.Select(string.Format("conn_id = {0}", dr["id"]));
                    if(dr1Temps == null || dr1Temps.Length == 0)
                    {
                        continue;
                    }
                    // When several connection_list rows share a conn_id, the last one returned is
                    // used; process rows with no match keep empty user columns.
                    row1 = dr1Temps[dr1Temps.Length - 1];
                    dr["login_dttm"] = row1["login_dttm"];
                    dr["user_id"] = row1["user_id"];
                    dr["user_name"] = row1["user_name"];
                    dr["pc_name"] = row1["pc_name"];
                    dr["pc_mac"] = row1["pc_mac"];
                }
            }

            dataGrid1.ItemsSource = dt;

            int connecitonId = GVar.Db.GetConnectionID();
            lblMyConn.Content = connecitonId;

            // Focuses this client's own connection in the grid so the user can tell it apart from
            // the others.
            row = dt.Rows.Find(connecitonId);
            if (row != null)
            {
                int listIndex = dt.Rows.IndexOf(row);
                int nRowHandle = dataGrid1.GetRowHandleByListIndex(listIndex);
                dataview.FocusedRowHandle = nRowHandle;
            }

            // The longest-idle Sleep connection sets the wait estimate. With a sleep timeout of
            // 300 and a MAX(Time) of 120, remainTime is 180 seconds, shown as 3분0초; with no Sleep
            // rows the label is hidden.
            object objRemainTime = dt.Compute("MAX(Time)", "COMMAND = 'Sleep'");
            if(objRemainTime == null || objRemainTime == DBNull.Value)
            {
                lblRemainTime.Visibility = Visibility.Hidden;
            }
            else
            {
                TimeSpan remainTime = new TimeSpan(0, 0, GVar.License.DbSleepTimeOut - Convert.ToInt32(objRemainTime));
                lblRemainTime.Content = string.Format("(비정상 종료된 경우 {0}분{1}초 뒤 접속가능합니다.)", remainTime.Minutes, remainTime.Seconds);
                lblRemainTime.Visibility = Visibility.Visible;
            }

            // Reaching this point means the count still exceeds the license, so the caller keeps
            // the dialog open.
            return false;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5 && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                Modules.ControlsUtil.PerformClick(btnQuery);
                e.Handled = true;
            }
        }
    }
}
