/*
 * Asks a user for a mobile phone number and an e-mail address, and stores them through a stored
 * procedure on a separate admin MySQL database. The constructor picks the host. Window_Loaded
 * opens the connection and closes the window unless the server reports exactly one pending record
 * for the login. btnSave_Click writes the values and ends the dialog with a true result. Every
 * close path, including the early closes during loading, passes through Window_Closing, which
 * releases the connection.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Fenvonix
{
    /// <summary>
    /// CollectHpOrMailWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CollectHpOrMailWindow : Window
    {
        private string m_sLoginId = null;
        private ZalneVia.DB.Database m_AdminDb;

        /// <summary>
        /// This is the default host, used when the named entry in GVar.ServerData is absent or has
        /// an empty host; the other three values go through DecryptAES128 with GVar.CRYPT_KEY
        /// before OpenDB receives them.
        /// </summary>
        private string DB_HOST = "203.0.113.10";
        private string DB_USER = "ENCRYPTED_DB_USER_PLACEHOLDER";
        private string DB_PWD = "ENCRYPTED_DB_PASSWORD_PLACEHOLDER";
        private string DB_NAME = "ENCRYPTED_DB_NAME_PLACEHOLDER";

        public CollectHpOrMailWindow(string sLoginId)
        {
            InitializeComponent();

            m_sLoginId = sLoginId;
            m_AdminDb = new ZalneVia.DB.DbMySQL();

            Fenvonix.Modules.ServerInfo server = GVar.ServerData.GetServerByName("서버점검및긴급공지");

            if (server != null && !string.IsNullOrEmpty(server.host))
            {
                DB_HOST = server.host;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!OpenDb())
            {
                Close();
                return;
            }            

            txtHpno.MaxLength = 20;
            emlEmail.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Local);
                       
            if (!LoadDataTable())
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// Backslashes are doubled first and single quotes second, so O'Neil\ becomes O''Neil\\
        /// inside the quoted CALL argument; Convert.ToString turns a null value into an empty
        /// string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            string sValue = Convert.ToString(value);
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        private bool LoadDataTable()
        {
            string sQuery = string.Empty;
            DataTable dt = null;

            sQuery = string.Format("CALL GetUserNoHpCount('{0}')", EscapeSql(m_sLoginId));
            dt = m_AdminDb.GetDataTable(sQuery, true, true);

            if (dt == null)
            {
                return false;
            }

            // Only a first-row cnt of exactly "1" keeps the window open; zero rows, any other
            // count or a null table make Window_Loaded close it.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["cnt"].ToString() == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        private bool OpenDb()
        {
            try
            {
                if (!m_AdminDb.OpenDB(DB_HOST
                        , ZalneVia.Crypto.DecryptAES128(DB_NAME, GVar.CRYPT_KEY)
                        , ZalneVia.Crypto.DecryptAES128(DB_USER, GVar.CRYPT_KEY)
                        , ZalneVia.Crypto.DecryptAES128(DB_PWD, GVar.CRYPT_KEY), true
                        , ";allow user variables=true;"))
                {
                    m_AdminDb.CloseDB(true);
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void CloseDb()
        {
            m_AdminDb.CloseDB(true);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string sQuery = string.Empty;

            if (txtHpno.Text == "")
            {
                MessageBox.Show("휴대폰 번호를 입력하여 주십시오.", "확인");
                txtHpno.Focus();
                return;
            }

            // The arguments are, in order, phone, e-mail and login id. Setting DialogResult
            // afterwards closes the modal window, which triggers Window_Closing and closes the
            // connection.
            sQuery = string.Format("CALL UpdateUserHp('{0}', '{1}', '{2}')", EscapeSql(txtHpno.Text), EscapeSql(emlEmail.address), EscapeSql(m_sLoginId));
            m_AdminDb.ExecuteNonQuerySilent(sQuery);

            this.DialogResult = (bool?)true;
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CloseDb();
        }
    }
}
