/*
 * Lets the current user switch to another employee's login ID by picking it from a list, with no
 * password entry. On load, and on each Enter in the ID text box, FillUserIds queries visible
 * employees in visible offices and binds their IDs to the list. It leaves out empty IDs and the
 * current user's ID, and filters by the typed text if there is any. A mouse press on a list item
 * passes that item's login_id to DoLogin. DoLogin uses IsLoginOk to find the employee code and
 * load that user's info, then refreshes login state and closes the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Fenvonix
{
	/// <summary>
	/// LoginFreeWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class LoginFreeWindow : Window
	{
		/// <summary>
		/// 생성자
		/// </summary>
		public LoginFreeWindow() {
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			FillUserIds();
		}

		private void Window_ContentRendered(object sender, EventArgs e) {
		}

		/// <summary>
		/// ID목록을 보여준다.
		/// </summary>
		private void FillUserIds() {
			string strSql = string.Empty;
			strSql += "SELECT e.login_id";
			strSql += " FROM employees AS e";
			strSql += " INNER JOIN offices AS o ON (e.ocode = o.code)";
			strSql += " WHERE e.hidden = 0";
			// Leaves out empty IDs and the current user's own ID, so the list only offers other
			// accounts to switch to.
			strSql += " AND e.login_id NOT IN ('', '" + GVar.Db.AddSlashes(GVar.LoginUser.UserID) + "')";
			if (txtLoginId.Text != string.Empty) {
				// The filter is added only when text was typed; typing "KIM" keeps any login_id
				// containing KIM anywhere.
				strSql += " AND e.login_id LIKE '%" + GMod.CnvSQLData(txtLoginId.Text, false) + "%'";
			}
			strSql += " AND o.hidden = 0";
			strSql += " ORDER BY e.login_id";

			System.Data.DataTable dtUserIdTable = GVar.Db.GetDataTable(strSql);
			lstUserID.ItemsSource = dtUserIdTable.DefaultView;
			lstUserID.DisplayMemberPath = "login_id";

			txtLoginId.Focus();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				this.Close();
			}
		}

		/// <summary>
		/// 사용자 ID로 로그인 한다.
		/// </summary>
		private void DoLogin(string _loginID) {
			// The comparison ignores case, so "admin" and "ADMIN" both count as the current ID and
			// are rejected.
			if (String.Compare(_loginID, GVar.LoginUser.UserID, true) == 0) {
				MessageBox.Show("현재 로그인 한 ID와 동일합니다.");
				return;
			}

			// 로그인 오류 여부를 검토한다.
			if (IsLoginOk(_loginID) == false) {
				MessageBox.Show("로그인을 실패하였습니다.", "로그인 실패");
				return;
			}

			// These run only after IsLoginOk has loaded the new user's info, so they act on the
			// switched user.
			GVar.ConnectMng.UpdateLoginInfo();
			Fenvonix.BaseClasses.ModETax_OpenNet.IDinit();

			MjWpfForms.FloatMsg.Show("다른 ID로 로그인하였습니다.");
			DialogResult = true;
		}

		/// <summary>
		/// 로그인 정보과 맞는지 검사한다.
		/// </summary>
		/// <returns>비고: 맞으면 true, 아니면 false를 반환한다.</returns>
		private bool IsLoginOk(string _loginID) {
			// 사용할 쿼리

			#region 쿼리
			// 사원정보를 가져온다.
			var qs = new System.Text.StringBuilder();
			qs.Append("SELECT e.code FROM employees e");
			qs.Append(" WHERE e.hidden=0");
			qs.AppendFormat(" AND e.login_id = '{0}'", GVar.Db.AddSlashes(_loginID));
			string strSql = qs.ToString();
			#endregion

			System.Data.Common.DbDataReader reader;
			if (GVar.Db.ExecuteReader(strSql, out reader) == false)
				return false;

			// No row means no visible employee has this ID; the reader is closed on this path and
			// on the success path.
			if (reader.Read() == false) {
				reader.Close();
				return false;
			}

			int userCode = (int)(reader["code"]);
			reader.Close();
			return GMod.LoadLoginUserInfo(userCode);
		}

		private void lstUserID_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			DependencyObject source = e.OriginalSource as DependencyObject;
			// ContainerFromElement finds the ListBoxItem that holds the clicked element; a press
			// on empty space gives null and is ignored.
			System.Windows.Controls.ListBoxItem item = System.Windows.Controls.ItemsControl.ContainerFromElement(this.lstUserID, source) as System.Windows.Controls.ListBoxItem;

			if (item != null) {
				System.Data.DataRowView row = item.DataContext as System.Data.DataRowView;
				if (row == null) {
					return;
				}

				// This fires on mouse-down for any button, before the list selection changes.
				DoLogin(row["login_id"].ToString());
			}
		}

		private void txtLoginId_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key != Key.Enter) {
				return;
			}

			FillUserIds();
		}
	}
}
