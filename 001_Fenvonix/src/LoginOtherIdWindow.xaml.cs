/*
 * Lets a user log in as another employee by choosing or typing a login ID and entering a password.
 * Window_Loaded runs the common load check, fills the combo box and shows the current ID with
 * input forced to uppercase. btnLogin_Click rejects an empty ID or the current ID. It then calls
 * IsLoginOk, which checks the ID against the cached table and the hashed password against the
 * database before loading the new user. A security check and a login-info update follow before the
 * dialog closes with a true result.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fenvonix;

namespace Fenvonix
{
	/// <summary>
	/// LoginOtherIdWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class LoginOtherIdWindow : Window
	{
		/// <summary>
		/// Filled by FillUserIds on load; IsLoginOk reads it to confirm the typed ID is one of the
		/// listed IDs.
		/// </summary>
		private DataTable m_dtUserIdTable;

		/// <summary>
		/// 생성자
		/// </summary>
		public LoginOtherIdWindow() {
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
 			// If the common load check fails, the window closes before any query runs.
 			if (GMod.WindowLoadedCommon(this, null) == false)
			{
				this.Close();
				return;
			}

			FillUserIds();

			this.cmbUserID.Text = GVar.LoginUser.UserID;						// 기존 로그인 ID를 보여준다.
			// cmbUserID 에디트콤보 비편집 속성으로 대문자로만 입력되도록 적용함.
			var textBox = this.cmbUserID.Template.FindName("PART_EditableTextBox", this.cmbUserID) as TextBox;
			if (textBox != null)
			{
				textBox.CharacterCasing = CharacterCasing.Upper;
			}

			this.cmbUserID.Focus();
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
			// Only empty IDs are excluded here, so the current user's own ID stays in the list.
			strSql += " AND e.login_id <> ''";
			strSql += " AND o.hidden = 0";
			strSql += " ORDER BY e.login_id";
			m_dtUserIdTable = GVar.Db.GetDataTable(strSql);
			cmbUserID.ItemsSource = m_dtUserIdTable.DefaultView;
			cmbUserID.DisplayMemberPath = "login_id";
		}

		private void Window_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Escape) {
				this.Close();
			}
		}

		/// <summary>
		/// 사용자 ID로 로그인 한다.
		/// </summary>
		private void btnLogin_Click(object sender, RoutedEventArgs e) {
			// ID가 없으면
			if (this.cmbUserID.Text == string.Empty) {
				MessageBox.Show("아이디를 입력해 주십시요.");
				cmbUserID.Focus();
				return;
			}

			// 현재 로그인한 ID와 동일하면
			if (String.Compare(this.cmbUserID.Text, GVar.LoginUser.UserID, true) == 0) {
				MessageBox.Show("현재 로그인 한 ID와 동일합니다.");
				cmbUserID.Focus();
				return;
			}

			// 로그인 오류 여부를 검토한다.
			if (IsLoginOk() == false) {
				MessageBox.Show("아이디와 암호가 일치하지 않거나, 사용중단 된 아이디입니다.", "로그인 실패");
				this.txtPassword.Focus();
				return;
			}

			// 전체시스템 보안 설정을 검토한다.
			if (GMod.CheckSecurityAll(GVar.LoginUser.UserCode) == false) {
				return;
			}

			GVar.ConnectMng.UpdateLoginInfo();
			Fenvonix.BaseClasses.ModETax_OpenNet.IDinit();

			MjWpfForms.FloatMsg.Show("다른 ID로 로그인하였습니다.");
			DialogResult = true;
		}

		/// <summary>
		/// 로그인 정보과 맞는지 검사한다.
		/// </summary>
		/// <returns>비고: 맞으면 true, 아니면 false를 반환한다.</returns>
		private bool IsLoginOk() {
			// ID검사
			int userIndex = 0;
			// Exact, case-sensitive search; if nothing matches, userIndex ends equal to Rows.Count
			// (e.g. 3 rows, no match gives 3).
			for (int i = 0; i < m_dtUserIdTable.Rows.Count; i++) {
				if (m_dtUserIdTable.Rows[i]["login_id"].ToString() == cmbUserID.Text) {
					break;
				}

				userIndex++;
			}

			if (userIndex == m_dtUserIdTable.Rows.Count) {
				return false;
			}

			// 사용할 쿼리
			string strSql;

			#region 쿼리
			// 사원정보를 가져온다.
			var qs = new System.Text.StringBuilder();
			qs.Append("SELECT e.code FROM employees e");
			qs.Append(" WHERE e.hidden=0");
			qs.AppendFormat(" AND e.login_id = '{0}'", GVar.Db.AddSlashes(cmbUserID.Text));
			// The ID must match and the stored login_passwd must equal the SHA-256 hash of the
			// typed password.
			qs.AppendFormat(" AND e.login_passwd = '{0}'", ZalneVia.Crypto.GetSHA256Hash(this.txtPassword.Password));
			strSql = qs.ToString();
			#endregion

			System.Data.Common.DbDataReader reader;
			if (GVar.Db.ExecuteReader(strSql, out reader) == false)
				return false;

			if (reader.Read() == false) {
				reader.Close();

				return false;
			}

			int userCode = (int)(reader["code"]);
			reader.Close();

			// Written after the credentials match but before LoadLoginUserInfo switches the user.
			GMod.WriteUserLog("◈로그아웃");

			return GMod.LoadLoginUserInfo(userCode);
		}

		private void txtPassword_KeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Enter) {
				// Enter acts as a click on the login button and marks the key handled, so the Caps
				// Lock check runs only for other keys.
				Fenvonix.Modules.ControlsUtil.PerformClick(this.btnLogin);
				e.Handled = true;
				return;
			}

			GMod.CheckCapsLock(sender as PasswordBox);
		}

		/// <summary>
		/// 패스워드를 입력하는 텍스트박스에 포커스를 설정하면 블럭을 설정한다.
		/// </summary>
		private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
			// Selecting everything on focus lets new typing replace the old password.
			txtPassword.SelectAll();
		}

		/// <summary>
		/// 패스워드를 입력하는 텍스트 박스에 포커스를 설정을 방해한다.
		/// </summary>
		private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			Fenvonix.Modules.ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
		}

		private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e) {
			Fenvonix.Modules.ControlsUtil.MyMoveFocus(sender, e, false);
		}
	}
}
