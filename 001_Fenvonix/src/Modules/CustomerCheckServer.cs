/*
 * Syncs a customer's stored app login with a remote web service and checks whether an app ID is
 * still free there. SyncData reads the customer's ID, password and update_version from the
 * database, sends them through CarSyncService.LoginAsync, and shows a notice when the server
 * reports a newer version than the local one. CheckDuplicateId posts the ID in the query string
 * and reads the reply body as a yes/no answer. CarSyncService keeps one static HttpClient with a
 * 30-second timeout and returns LoginResult or ApiResult objects rather than throwing on
 * communication errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalneVia.DB;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Windows;
using Fenvonix.DbObject;

// 사장님앱 + 차량등록 연동
namespace Fenvonix.Modules
{
	internal class CustomerCheckServer
	{
		private static string MJ_URL = "https://ord.vendor.example/chapos/";

		/// <summary>
		/// 앱에 존재하는 고객 정보를 서버와 동기화
		/// </summary>
		/// <param name="ccode">고객 코드</param>
		/// <param name="name">고객 명(최초 회원가입 때는 DB에 정보가 없어서 보내줌)</param>
		/// <param name="hp">번호(최초 회원가입 때는 DB에 정보가 없어서 보내줌)</param>
		/// <param name="inputType">0: 계약 생성, 1: 신규 가입(Default)</param>
		/// <returns></returns>
		public async Task SyncData(string ccode, string name = "", string hp = "", string inputType = "1", string newPw = "")
		{
			// 차량 데이터 DB 가져옴
			DataTable dt = CustomersTable.GetCustomerIdPw(ccode, GVar.Db);

			// If the code has no row, there is nothing to sync, so the method returns without
			// contacting the server.
			if (dt == null || dt.Rows.Count == 0)
				return;

			// 업체 코드(cid) 고유 값: DB의 database 이름을 Key로 사용
			string cid = GVar.Db.DbUser;
			string cus_id = dt.Rows[0]["cus_id"].ToString();
			// A non-empty newPw is sent instead of the stored password, so a password that was
			// just changed can be used before the database holds it.
			string upass = string.IsNullOrEmpty(newPw) == false ? newPw : dt.Rows[0]["cus_passwd"].ToString();
			int localVersion = GMod.ConvertToInt(dt.Rows[0]["update_version"]);

			// Both an ID and a password are required; if either is empty, the method returns
			// without notice.
			if (string.IsNullOrEmpty(cus_id) || string.IsNullOrEmpty(upass))
				return;

			var service = new CarSyncService();

			var result = await service.LoginAsync(cid, cus_id, upass, name, hp, inputType);

			if (result.IsSuccess)
			{
				int serverVersion = GMod.ConvertToInt(result.ServerVersion);

				// The notice appears only when the server is ahead. For example, local 3 and
				// server 5 shows it, while 5 and 5 does not. A failed login shows nothing.
				if (localVersion < serverVersion)
					ZalneVia.MsgBox.ShowInformation("고객 정보가 서버 데이터와 동기화 처리 되었습니다.");
			}
		}

		/// <summary>
		/// 앱에서 신규 회원가입 시 중복 ID 확인
		/// </summary>
		/// <param name="userId">ID</param>
		/// <returns>중복 ID: false, 신규 ID: true</returns>
		public bool CheckDuplicateId(string userId)
		{
			try
			{
				var client = new HttpClient();
				// An empty ID is reported as not available, and no request is sent.
				if (string.IsNullOrEmpty(userId))
				{
					return false;
				}
				string url = MJ_URL + "ajax_checkid.php";
				url += $"?cus_id={userId}";
				var response = client.PostAsync(url, null).Result;

				if (response.IsSuccessStatusCode)
				{
					// The body is trimmed and lowercased before the comparison, so "TRUE\n" counts
					// as a free ID. Any other body, or a non-success status, returns false.
					var result = response.Content.ReadAsStringAsync().GetAwaiter().GetResult().Trim().ToLower();
					return result == "true";
				}
				return false;
			}
			catch (Exception ex)
			{
				// Exceptions are logged to the console and return false, which callers cannot tell
				// apart from a duplicate ID.
				Console.WriteLine("에러 발생: " + ex.Message);
				return false;
			}
		}



		// DTO Models
		public class LoginResult
		{
			public bool IsSuccess { get; set; }
			public string Message { get; set; }
			public string LoginOk { get; set; }
			public string ReturnUrl { get; set; }
			public string CkId { get; set; }
			public int ServerVersion { get; set; }
		}

		public class ApiResult
		{
			public bool IsSuccess { get; set; }
			public string Message { get; set; }
		}
		
		public class CarSyncService
		{
			/// <summary>
			/// Static, so every CarSyncService instance shares this client and its timeout.
			/// </summary>
			private static readonly HttpClient _client = new HttpClient
			{
				Timeout = TimeSpan.FromSeconds(30)
			};

			private readonly string _baseUrl;

			/// <summary>
			/// TrimEnd followed by "/" leaves exactly one trailing slash, whether or not MJ_URL
			/// already ends with one.
			/// </summary>
			public CarSyncService()
			{
				// MJ_URL 끝에 '/' 붙여서 경로 조합
				_baseUrl = MJ_URL.TrimEnd('/') + "/";
			}

			#region 로그인 (ajax_loginprocess.php)

			public async Task<LoginResult> LoginAsync(string cid, string uid, string upass, string name = "", string hp="", string inputType = "1")
			{
				var formData = new FormUrlEncodedContent(new[]
				{
					new KeyValuePair<string, string>("cid", cid),
					new KeyValuePair<string, string>("uid", uid),
					new KeyValuePair<string, string>("upass", upass),
					new KeyValuePair<string, string>("cus_name", name),
					new KeyValuePair<string, string>("cus_hp", hp),
					new KeyValuePair<string, string>("input_type", inputType)
				});

				try
				{
					var response = await _client.PostAsync(_baseUrl + "ajax_loginprocess.php", formData);
					string xml = await response.Content.ReadAsStringAsync();
					xml = xml.Trim();

					// PHP notice/warning(BOM+PHP 배너 등)이 XML 앞에 섞여도 <output>부터 파싱
					if (xml.Contains("<output>"))
					{
						// Text before <output> is cut off so XElement.Parse sees that element as
						// the root. A body without the tag is parsed unchanged, and a parse error
						// goes to the catch block.
						int idx = xml.IndexOf("<output>");
						xml = xml.Substring(idx);
					}

					XElement doc = XElement.Parse(xml);

					// A missing login_ok element counts as "N", so only an explicit "Y" is treated
					// as success.
					string loginOk = doc.Element("login_ok")?.Value ?? "N";
					return new LoginResult
					{
						IsSuccess = loginOk == "Y",
						LoginOk = loginOk,
						Message = doc.Element("msg")?.Value ?? "",
						ReturnUrl = doc.Element("rtn_url")?.Value ?? "",
						CkId = doc.Element("ck_id")?.Value ?? "",
						ServerVersion = GMod.ConvertToInt(doc.Element("update_version")?.Value)
					};
				}
				catch (Exception ex)
				{
					// Only IsSuccess and Message are set here; the other string fields stay null
					// and ServerVersion stays 0.
					return new LoginResult { IsSuccess = false, Message = "통신 오류: " + ex.Message };
				}
			}

			#endregion

			#region 회원가입 (ajax_joinprocess.php)

			public async Task<ApiResult> RegisterAsync(string cid, string cusId, string cusName, string cusPasswd, string cusHp, string cusCarnum)
			{
				var formData = new FormUrlEncodedContent(new[]
				{
					new KeyValuePair<string, string>("cid",        cid),
					new KeyValuePair<string, string>("cus_id",     cusId),
					new KeyValuePair<string, string>("cus_name",   cusName),
					new KeyValuePair<string, string>("cus_passwd", cusPasswd),
					new KeyValuePair<string, string>("cus_hp",     cusHp),
					new KeyValuePair<string, string>("cus_carnum", cusCarnum ?? "")
				});

				try
				{
					var response = await _client.PostAsync(_baseUrl + "ajax_joinprocess.php", formData);
					string result = (await response.Content.ReadAsStringAsync()).Trim();

					// Any reply other than "success" (case ignored) is a failure, and the server's
					// text is passed back as the Message.
					if (!result.Equals("success", StringComparison.OrdinalIgnoreCase))
						return new ApiResult { IsSuccess = false, Message = result };

					return new ApiResult { IsSuccess = true, Message = "회원가입 완료" };
				}
				catch (Exception ex)
				{
					return new ApiResult { IsSuccess = false, Message = "통신 오류: " + ex.Message };
				}
			}

			#endregion
		}
	}
}
