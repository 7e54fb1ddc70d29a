using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZalneVia;
using MjWpfControls;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenvonix.DbObject;
namespace Fenvonix.UserControls.Preferences
{
	/// <summary>
	/// PrefPanel_SMS_DB.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class PrefPanel_SMS_DB : UserControl, BaseClasses.IPreferences
	{
		private Options m_configDB;
	
		public PrefPanel_SMS_DB(Options _configDB)
		{
			InitializeComponent();
			m_configDB = _configDB;
		}

		#region IPreferences
		/// <summary>
		/// Each Tag holds the value LoadSettings put there, so a difference means the user edited
		/// it; a text box Tag that is still null throws here.
		/// </summary>
		public bool IsChanged()
		{
			// 문자
			if (txtSMSComplete.Tag.ToString() != txtSMSComplete.Text) return true;
			if (txtSMSReserve.Tag.ToString() != txtSMSReserve.Text) return true;
			if (!txtSMSID.Text.ToString().Equals(txtSMSID.Tag.ToString())) return true;
			if (!txtSMSPwd.Password.ToString().Equals(txtSMSPwd.Tag.ToString())) return true;
			// cboSender.Tag is set only when a saved sender matched an item, and SelectedValue is
			// null when the list stayed empty; either null compares as an empty string.
			if (!Convert.ToString(cboSender.Tag).Equals(Convert.ToString(cboSender.SelectedValue))) return true;

			return false;
		}

		public bool IsValid()
		{
			return true;
		}

		public void LoadSettings()
		{
			// 문자발송
			txtSMSComplete.Text		= m_configDB.GetValue("SMS_정비완료_문구", "[정비완료]\n{차번호} 고객님 정비가 완료되었습니다.\n편하신 시간에 방문부탁드립니다.\n- {사업장명} -");
			txtSMSComplete.Tag		= txtSMSComplete.Text;
			txtSMSReserve.Text		= m_configDB.GetValue("SMS_예약접수_문구", "[예약접수안내]\n{차번호} 고객님 {예약시간} 예약이 접수되었습니다.\n시간내 방문하시기 바랍니다.\n- {사업장명} -");
			txtSMSReserve.Tag		= txtSMSReserve.Text;
			txtSMSID.Text = m_configDB.GetValue("SMSID", "");
			txtSMSID.Tag = txtSMSID.Text;
			// The password is stored AES-encrypted under GVar.CRYPT_KEY and must be written back
			// with the same key in Save.
			txtSMSPwd.Password = Crypto.DecryptAES128(m_configDB.GetValue("SMSPWD", ""), GVar.CRYPT_KEY);
			txtSMSPwd.Tag = txtSMSPwd.Password;
			// The sender list must be filled before the saved number is selected, otherwise the
			// selection cannot match any item.
			setCboSenderData();
			cboSender.SelectedValue = m_configDB.GetValue("SMS보내는휴대폰", "");
			if(cboSender.SelectedValue != null)
				cboSender.Tag = cboSender.SelectedValue.ToString();

		}

		public void Save()
		{
			// 문자발송

			m_configDB.SetValue("SMS_정비완료_문구", txtSMSComplete.Text);
			m_configDB.SetValue("SMS_예약접수_문구", txtSMSReserve.Text);
			m_configDB.SetValue("SMSID", txtSMSID.Text.ToString());
			m_configDB.SetValue("SMSPWD", Crypto.EncryptAES128(txtSMSPwd.Password.ToString(), GVar.CRYPT_KEY));
			// Keeps the stored number when no sender is selected, for example when the account check
			// returned no numbers.
			if (cboSender.SelectedValue != null)
				m_configDB.SetValue("SMS보내는휴대폰", cboSender.SelectedValue.ToString());
		}

		#endregion

		/// <summary>
		/// Checks the account, then refreshes the sender list from the possibly new ID and
		/// password.
		/// </summary>
		private void btnCheck_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(txtSMSID.Text))
			{
				MsgBox.ShowInformation("ID를 입력해주십시오");
				return;
			}

			if (string.IsNullOrEmpty(txtSMSPwd.Password))
			{
				MsgBox.ShowInformation("PW를 입력해주십시오");
				return;
			}

			string sResult;

			if (!GetRegistrationInfo(txtSMSID.Text, txtSMSPwd.Password, out sResult))
				MsgBox.ShowInformation("문자전송 계정 정보가 일치하지 않습니다. \r\n다시 확인해주십시오");
			else
				MsgBox.ShowInformation("문자전송 계정이 확인되었습니다.");

			setCboSenderData();
		}

		/// <summary>
		/// 보내는 휴대폰 Combo 데이터 바인딩
		/// </summary>
		private void setCboSenderData()
		{
			// Without both credentials the request cannot be signed, so the existing items are
			// left untouched.
			if (string.IsNullOrEmpty(txtSMSID.Text)
				|| string.IsNullOrEmpty(txtSMSPwd.Password))
			{
				return;
			}

			cboSender.Items.Clear();

			JObject ob;
			long count = 0;

			// The signature is SHA1(ctime + SHA1(password)) and ctime is also sent in clear, so
			// the password never travels itself; the server can recompute the hash for that exact
			// timestamp.
			string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");
			string usign = Crypto.GetSHA1Hash(ctime + Crypto.GetSHA1Hash(this.txtSMSPwd.Password));
			string parmters = string.Format("&uid={0}&usign={1}&ctime={2}", txtSMSID.Text, usign, ctime);
			// On a network error GetWebPostResultSt returns an empty string, which leaves the list
			// empty.
			string sRslt = GetWebPostResultSt("cert_tels.php", parmters, Encoding.UTF8, Encoding.UTF8);
			if (sRslt == string.Empty)
				return;
			ob = JObject.Parse(sRslt);
			if (ob.Equals(null))
			{
				count = 0;
			}
			else
			{
				count = ob.Count;
			}
			if (count == 0)
			{
				return;
			}

			// Expects a "table" property holding an array of rows with a "telno" column.
			DataTable tempDt = JsonConvert.DeserializeObject<DataTable>(ob.GetValue("table").ToString());

			if (tempDt != null && tempDt.Rows.Count > 0)
			{
				for(int i =0; i < tempDt.Rows.Count; i++)
				{
					cboSender.Items.Add(tempDt.Rows[i]["telno"]);
				}
				// Selecting the first number overrides no saved choice, because LoadSettings
				// reselects afterwards.
				cboSender.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Posts form-encoded data to the vendor API; any exception comes back as an empty string
		/// instead of being thrown.
		/// </summary>
		private string GetWebPostResultSt(string _url, string _postData, System.Text.Encoding _writeEncode, System.Text.Encoding _readEncode)
		{
			string result = string.Empty;

			try
			{
				byte[] buffer = _writeEncode.GetBytes(_postData);

				WebRequest webReq = WebRequest.Create("https://psms.vendor.example/api/" + _url);

				webReq.Method = "POST";
				webReq.ContentType = "application/x-www-form-urlencoded";
				webReq.ContentLength = buffer.Length;
				Stream stm = webReq.GetRequestStream();
				stm.Write(buffer, 0, buffer.Length);
				stm.Close();

				WebResponse wr = webReq.GetResponse();
				Stream strmresult = wr.GetResponseStream();
				StreamReader srResult = new StreamReader(strmresult, _readEncode);
				result = srResult.ReadToEnd();
				srResult.Close();
				strmresult.Close();
				wr.Close();
			}
			catch (System.Exception)
			{
				return string.Empty;
			}

			return result;
		}

		private bool GetRegistrationInfo(string id, string pwd, out string result)
		{
			JObject ob = null;
			result = string.Empty;

			#region json으로 확인

			string ctime = DateTime.Now.ToString("yyyyMMddHHmmss");
			// Signs with the password box value rather than the pwd argument; callers pass the
			// same value.
			string usign = Crypto.GetSHA1Hash(ctime + Crypto.GetSHA1Hash(txtSMSPwd.Password));
			string url = "login.php";
			string parmters = string.Format("&uid={0}&usign={1}&ctime={2}", id, usign, ctime);
			result = GetWebPostResultSt(url, parmters, Encoding.UTF8, Encoding.UTF8);
			// An empty result is a failed post, so the account is not confirmed.
			if (result == string.Empty)
				return false;

			ob = JObject.Parse(result);

			// A "cd" of "0" means the login succeeded; otherwise the server's "msg" is shown.
			if (ob.GetValue("cd").ToString() != "0")
			{
				MsgBox.ShowInformation(ob.GetValue("msg").ToString(), "Vendor SMS");
				return false;
			}
			#endregion

			// 서버 점검시간
			if (!isServerCheckTime())
			{
				MsgBox.ShowInformation("죄송합니다. 지금은 서버점검 시간입니다.\n매일 오전 04시 ~ 05시(1시간)은\n문자전송 서비스의 정기점검 시간입니다.\n잠시후 이용 바랍니다.", "Vendor SMS");
			}

			return true;
		}

		/// <summary>
		/// 서버 정기 점검시간 체크
		/// </summary>
		/// <returns>false: 정기 점검 시간, true:존</returns>
		public bool isServerCheckTime(bool bLocalTimeCheck = false, bool bSkipTimeSync = false)
		{
			int timeVal = 0;

			// Builds hour and zero-padded minute as HHMM, e.g. 4:07 gives "407" and 407, so the
			// 04:00 to 05:00 window maps to 400 to 500 inclusive.
			timeVal = Convert.ToInt32(DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString().PadLeft(2, '0'));

			if (timeVal >= 400 && timeVal <= 500)
				return false;
			else
				return true;
		}
	}
}
