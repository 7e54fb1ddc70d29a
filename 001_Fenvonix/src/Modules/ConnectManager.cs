using System.Linq;
using System.Text;
using System.Windows;
using Fenvonix.DbObject;
using ZalneVia.DB;

namespace Fenvonix.Modules
{
	internal class ConnectManager
	{
		private LicenseInfo m_license;
		private Database m_db;
		private bool m_mjConnectExclude;

		public int LastInsertedConnectionID { get; private set; }

		public ConnectManager(LicenseInfo _license, Database _db, bool _mjConnectExclude)
		{
			m_license = _license;
			m_db = _db;
			m_mjConnectExclude = _mjConnectExclude;
			LastInsertedConnectionID = -1;

			DeleteOldConnectionList();
		}

		/// <summary>
		/// 라이센스 사용자 수 확인하고 전접속 서버 정리
		/// </summary>
		/// <param name="_win"></param>
		/// <returns></returns>
		public bool CheckLicenseUserCount(Window _win)
		{
			//로그인 화면에 로고 클릭으로 동접 강제 끊기
			if (m_mjConnectExclude && GMod.IsRalnetiaOffice())
				return true;

			// Concurrent users are counted only on MySQL; other databases always pass.
			if (m_db.GetType() != typeof(DbMySQL))
				return true;

			DbMySQL dbmysql = (DbMySQL)m_db;
			int dbConnUsers = m_db.GetConnectUsersCount(0, true);

			// -1: 접속자 수를 세지 못함. 통과시키지 않고 아래 접속자 확인창에서 다시 센다.
			if (dbConnUsers >= 0 && dbConnUsers <= m_license.UserLicenseNum)
				return true;

			// DB Sleep Process Kill (X분 경과된 Sleep 메시지만 끊기)
			int killedCnt = dbmysql.KillSleepProcess(m_license.DbSleepTimeOut, dbConnUsers - m_license.UserLicenseNum, true);
			// E.g. 7 users against a licence of 5 with 2 killed leaves 5, which is within the
			// limit.
			if (dbConnUsers >= 0 && dbConnUsers - killedCnt <= m_license.UserLicenseNum)
			{
				m_db.MsgLogWrite($"#[동접초과해제] {dbConnUsers}/{m_license.UserLicenseNum}(killed:{killedCnt})");
				return true;
			}

			m_db.MsgLogWrite($"#[동접초과] {dbConnUsers}/{m_license.UserLicenseNum}(killed:{killedCnt})");
			var dialog = new ConnectedUsersExceedDialog(dbConnUsers - killedCnt);
			dialog.Owner = _win;
			var result = dialog.ShowDialog();

			// Declining the dialog shuts the whole application down.
			if (result != true)
			{
				Application.Current.Shutdown();
				return false;
			}

			return true;
		}

		/// <summary>
		/// 로그인 했을 때 접속자 명단에 사용자 추가
		/// </summary>
		/// <returns></returns>
		public bool InsertConnectionList()
		{
			// The server connection ID identifies this session in connection_list.
			int conn_id = m_db.GetConnectionID();
			// Before login the row is recorded with employee code 0.
			int emp_code = (GVar.LoginUser == null ? 0 : GVar.LoginUser.UserCode);

			// INSERT INTO connection_list (conn_id, emp_code, login_dttm, pc_mac, pc_ip, pc_name, app_ver, app_code) VALUES ($conn_id, $emp_code, NOW(), '$pc_mac', '$pc_ip', '$pc_name', '$app_ver', 20)
			string sql;
			StringBuilder sbVars = new StringBuilder();

			sql = "INSERT INTO connection_list (conn_id, emp_code, login_dttm, pc_mac, pc_ip, pc_name, app_ver, app_code) VALUES (";
			m_db.InsertAppendN(sbVars, conn_id);
			m_db.InsertAppendN(sbVars, emp_code);
			m_db.InsertAppendN(sbVars, "NOW()");
			m_db.InsertAppendA(sbVars, GVar.MyPC.MacAddress);
			m_db.InsertAppendA(sbVars, GVar.MyPC.ExternalIPAddress);
			m_db.InsertAppendA(sbVars, GVar.MyPC.MyComputerName);
			m_db.InsertAppendA(sbVars, GVar.AppVer);
			// Application code 20 is written with every row.
			m_db.InsertAppendN(sbVars, 20);
			sbVars.Append(")");

			sql += sbVars.ToString();

			// INSERT 에러 던지지 않게 처리
			if (m_db.ExecuteNonQuerySilent(sql) <= 0)
				return false;

			LastInsertedConnectionID = conn_id;
			return true;
		}

		/// <summary>
		/// 로그인 정보 업데이트
		/// </summary>
		/// <returns></returns>
		public bool UpdateLoginInfo()
		{
			int conn_id = m_db.GetConnectionID();
			// If the connection changed since the last insert, for example after a reconnect, a
			// new row is written instead of updating the old one.
			if (conn_id != LastInsertedConnectionID)
				return InsertConnectionList();

			string sql;
			StringBuilder sbVars = new StringBuilder();

			sql = "UPDATE connection_list SET ";
			// Assumes a logged-in user; a null LoginUser throws here.
			m_db.UpdateAppendN(sbVars, "emp_code", GVar.LoginUser.UserCode);
			m_db.UpdateAppendN(sbVars, "login_dttm", "NOW()");
			sbVars.AppendFormat(" WHERE conn_id={0}", conn_id);
			sql += sbVars.ToString();

			if (m_db.ExecuteNonQuery(sql) <= 0)
				return false;

			return true;
		}

		/// <summary>
		/// 접속자 명단에서 사용자 삭제
		/// </summary>
		/// <param name="_connID">접속 번호</param>
		/// <returns>삭제된 명단 건수</returns>
		public int DeleteConnectionList(int _connID)
		{
			return m_db.ExecuteNonQuerySilent(string.Format("DELETE FROM connection_list WHERE conn_id = {0}", _connID));
		}

		/// <summary>
		/// 접속자 명단에서 10일이 지난 정보 삭제
		/// </summary>
		/// <returns>삭제된 명단 건수</returns>
		public int DeleteOldConnectionList()
		{
			// Also runs on every construction, so rows older than 10 days are pruned at startup.
			return m_db.ExecuteNonQuerySilent("DELETE FROM connection_list WHERE login_dttm < NOW() - INTERVAL 10 DAY");
		}

		/// <summary>
		/// 하나의 프로그램이 여러 Connection을 사용할 때 연관된 Connection 끊기
		/// </summary>
		/// <param name="_connID">Connection ID</param>
		/// <returns>성공: true, 실패: false</returns>
		public bool KillConnection(int _connID)
		{
			StringBuilder sbWhere = new StringBuilder();
			sbWhere.AppendFormat("`id` = {0}", _connID);
			sbWhere.Append(" AND `COMMAND` = 'Sleep'");

			// Only a connection that is currently sleeping is killed, so a running query is never
			// interrupted.
			if (m_db.GetRowCount("information_schema.PROCESSLIST", sbWhere.ToString()) <= 0)
				return false;

			m_db.ExecuteNonQuery("KILL " + _connID);
			return true;
		}
	}
}
