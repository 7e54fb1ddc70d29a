/*
 * Network management window. After the common load check, it shows the licensed user count and
 * this PC's connection id. It then fills the grid with every connection_list row, newest login
 * first. The query button reruns the same query.
 */
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace Fenvonix
{
    /// <summary>
    /// 메뉴 [네트워크 관리]: 등록된 네트워크 사용자 수와 접속한 PC 목록(connection_list)을 보여준다.
    /// </summary>
    public partial class ToolNtSetupWindow : Window
    {
        public ToolNtSetupWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this))
            {
                Close();
                return;
            }

            lblLicense.Content = GVar.License.UserLicenseNum.ToString() + "인용";
            lblMyConn.Content = GVar.Db.GetConnectionID();
            RefreshList();
        }

        private void RefreshList()
        {
            string sql = "SELECT c.conn_id, c.login_dttm, u.login_id AS user_id, u.name AS user_name, c.pc_name, c.pc_ip, c.pc_mac";
            sql += " FROM connection_list c";
            // LEFT JOIN keeps connections whose emp_code matches no employee; their user id and
            // name come back empty.
            sql += " LEFT JOIN employees u ON c.emp_code = u.code";
            sql += " ORDER BY c.login_dttm DESC";

            DataTable dt = GVar.Db.GetDataTable(sql);
            dataGrid1.ItemsSource = (dt == null) ? null : dt.DefaultView;
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this);
        }
    }
}
