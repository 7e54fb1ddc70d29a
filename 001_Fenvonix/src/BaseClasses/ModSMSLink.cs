using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using MjWpfForms;
using System.Windows;
using MjWpfForms.PhpBridge;
using ZalneVia;

namespace Fenvonix.BaseClasses
{
	#region DevLog

	/// <summary>
	/// <para>설명 : 외부SMS 서비스 연동 ModLib</para>
	/// <para>DATE : 2016-08-30</para>
	/// </summary>
	public static class ModSMSLink
	{
		#region === SMS전송프로그램 변수가 있어야 한다. ============
		/// <summary>
		/// The external SMS program and its two input files all live in the application folder.
		/// </summary>
		private static string m_sSmsProgramName = System.Windows.Forms.Application.StartupPath + @"\lorlano.exe";
		/// <summary>
		/// Each line of this file is a name and a phone number separated by a comma.
		/// </summary>
		private static string m_sTextFileName = System.Windows.Forms.Application.StartupPath + @"\\ExternTelNo.txt"; //받는사람,번호 형식으로 작성해야 한다.
		private static string m_sMsgFileName = System.Windows.Forms.Application.StartupPath + @"\\ExternSMSMsg.txt"; //문자메시지 내용
		#endregion


		/// <summary>
		/// <para>설명 : SHOWWINDOW 프로그램을 보여주는 옵션</para>
		/// <para>DATE : 2016-08-31</para>
		/// </summary>
		public static int m_iSW_SHOWNORMAL = 1;

		#region SHELLEXECUTEINFO 구조체

		/// <summary>
		/// <para>설명 : SHELLEXECUTEINFO 구조체</para>
		/// <para>DATE : 2016-07-29</para>
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class SHELLEXECUTEINFO
		{
			public int cbSize = 60;
			public int fMask;
			public int hwnd;
			public string lpVerb;
			public string lpFile;
			public string lpParameters;
			public string lpDirectory;
			public int nShow;
			public int hInstApp;
			public int lpIDList;
			public string lpClass;
			public int hkeyClass;
			public int dwHotKey;
			public int hIcon;
			public int hProcess;
		} 
		#endregion

		#region 함수선언 부분

		/// <summary>
		/// <para>설명 : 파일처리를 할 수 있다.2</para>
		/// <para>DATE : 2016-08-31</para>
		/// </summary>
		[DllImport("Shell32.dll")]
		private static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHELLEXECUTEINFO psfi, uint cbFileInfo, SHELLEXECUTEINFO uFlags);

		/// <summary>
		/// <para>설명 : 파일처리를 할 수 있다.</para>
		/// <para>DATE : 2016-07-29</para>
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern int ShellExecute(
			 int hwnd,
			 string lpOperation,
			 string lpFile,
			 string lpParameters,
			 string lpDirectory,
			 int nShowcmd
			 );

		/// <summary>
		/// <para>설명 : 옵션에따라 보내고자 하는번호를 보낸다.</para>
		/// <para>DATE : 2017-04-17</para>
		/// </summary>
		/// <param name="sHpno"></param>
		/// <param name="sName"></param>
		/// <returns></returns>
		public static bool TransSms(string sHpno, string sName = "", string sMsg = "")
		{
			string sTxt = string.Empty;
			bool bSucc = false;
			string sParam = string.Empty;
			string sTextFileName = m_sTextFileName;
			string sMsgFileName = m_sMsgFileName;

			// Nothing is sent and no files are written when the external program is missing.
			if (File.Exists(m_sSmsProgramName) == false)
			{
				MsgBox.ShowInformation("문자전송 프로그램이 존재하지 않습니다.", "설치 확인");
				return false;
			}

			// With a blank number the user can still open the program. In that case no recipient
			// file is passed to it.
			if (sHpno.Trim() == string.Empty)
			{
				bSucc = false;
				if (MsgBox.ShowYesNo("전화번호가 입력되지 않았습니다." + "\n" +
					"그래도 문자프로그램을 실행하시겠습니까?", GMod.GetApplicationProductName(), false) == MessageBoxResult.No)
					return false;
			}
			else
				bSucc = true;

			if (bSucc == true)
			{
				if (System.IO.File.Exists(m_sTextFileName) == true)
					System.IO.File.Delete(m_sTextFileName);

				// Separator characters are removed from the name so it cannot split the
				// "name,number" line or the ";"-joined argument list.
				sName = sName.Replace(";", " ");
				sName = sName.Replace(":", " ");
				sName = sName.Replace(",", " ");

				sTxt = sName + "," + sHpno;
				// The file is deleted first, so AppendAllText leaves exactly one recipient line.
				System.IO.File.AppendAllText(m_sTextFileName, sTxt + Environment.NewLine);
			}
			else
			{
				sTextFileName = string.Empty;
			}
			
			if (sMsg != string.Empty)
			{
				if (System.IO.File.Exists(m_sMsgFileName) == true)
					System.IO.File.Delete(m_sMsgFileName);

				// The message file is written in EUC-KR, the same encoding used to count message
				// bytes.
				Encoding enc = Encoding.GetEncoding("euc-kr");

				System.IO.File.AppendAllText(m_sMsgFileName, sMsg + Environment.NewLine, enc);
			}
			else
				sMsgFileName = string.Empty;

			// The argument is built as recipient file then message file, joined by ";". Either
			// part is omitted when it is empty.
			if (sTextFileName == string.Empty)
			{
				if (sMsgFileName == string.Empty)
					sParam = string.Empty;
				else
					sParam = " " + sMsgFileName;//연결프로그램이 텍스트파일을 중복으로 받을수 있기때문에 공백을 인수로준다.(이렇게되면 폼에처리때문에 의도치 않게 처리됨.)
			}
			else
			{
				if (sMsgFileName == string.Empty)
					sParam = sTextFileName;
				else
					sParam = sTextFileName + ";" + sMsgFileName;
				
			}

			// The return value of ShellExecute is ignored. True means only that a launch was
			// attempted.
			ShellExecute(0, "Open", m_sSmsProgramName, sParam, System.Windows.Forms.Application.StartupPath, m_iSW_SHOWNORMAL);

			return true;
		} 
		#endregion

		/// <summary>
		/// <para>설명 : 문자 메시지 구분에 따라 문구 생성</para>
		/// </summary>
		/// <param name="type">0 : 예약접수 / 1 : 정비완료 </param>
		/// <param name="officeNm">사업장명</param>
		/// <param name="carCode"></param>
		/// <param name="resDate"></param>
		/// <param name="resTime"></param>
		/// <returns></returns>
		public static string GetSMSMessage(int type, string officeNm, string carCode, string resDate = "", string resTime = "")
		{
			String msg = string.Empty;
			// An unknown type leaves the message empty. Without a configured value, type 1 takes the
			// same service-complete default as the preferences panel.
			switch (type)
			{
				case 0: msg = GVar.ConfigDB.GetValue("SMS_예약접수_문구", "[예약접수안내]\n{차번호} 고객님 {예약시간} 예약이 접수되었습니다.\n시간내 방문하시기 바랍니다."); break;
				case 1: msg = GVar.ConfigDB.GetValue("SMS_정비완료_문구", "[정비완료]\n{차번호} 고객님 정비가 완료되었습니다.\n편하신 시간에 방문부탁드립니다.\n- {사업장명} -"); break;
				default: break;
			}

			// Placeholders without a matching value are replaced with empty strings.
			return msg.Replace("{차번호}", carCode)
				.Replace("{예약일자}", resDate)
				.Replace("{예약시간}", resTime)
				.Replace("{사업장명}", officeNm);
		}


		/// <summary>
		/// <para>설명 : 문자 메시지 자동 전송</para>
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="toHp">받는 사람 휴대전화 번호</param>
		/// <param name="msg"></param>
		/// <param name="resultMsg"></param>
		/// <returns></returns>
		public static bool SendAutoSms(Window owner, string toHp, string sMsg, out string resultMsg)
		{
			resultMsg = "";

			//1. SMS 계정 정보 가져오기
			string sId = GVar.ConfigDB.GetValue("SMSID", "");
			// The stored password is AES-decrypted with the application key before it is checked
			// or sent.
			string sPw = ZalneVia.Crypto.DecryptAES128(GVar.ConfigDB.GetValue("SMSPWD", ""), GVar.CRYPT_KEY);
			string sPhone = GVar.ConfigDB.GetValue("SMS보내는휴대폰", "");

			if (string.IsNullOrEmpty(sId) || string.IsNullOrEmpty(sPw) || string.IsNullOrEmpty(sPhone))
			{
				resultMsg = "SMS 계정 정보 또는 발신 번호가 설정되지 않았습니다.";
				return false;
			}

			//2. SMS 포인트 가져오기
			long pointSms;
			// A negative point balance is treated as a failed lookup.
			if (PhpBridgeDialog.GetSmsPoint(owner, sId, sPw, out pointSms, false) == false || pointSms < 0)
			{
				resultMsg = "SMS 포인트 정보를 가져오지 못했습니다.";
				return false;
			}

			//3. 문자 보내기
			int lMsg = GetContentLength(sMsg);
			long userPoint;
			bool result = false;

			// Messages of up to 80 EUC-KR bytes go out as SMS, and longer ones as LMS. For
			// example, 40 Korean characters are 80 bytes, so they go as SMS, while 41 need LMS.
			if (lMsg <= 80)
			{
				result = PhpBridgeDialog.SmsSend(owner, sId, sPw, sMsg, sPhone, toHp, AppKinds.CS.ToString(), out userPoint, false);
			}
			else
			{
				result = PhpBridgeDialog.LmsSend(owner, sId, sPw, "", sMsg, sPhone, toHp, AppKinds.CS.ToString(), out userPoint, true);
			}

			if (result == false)
			{
				resultMsg = "문자 전송에 실패하였습니다.";
				return false;
			}

			return true;
		}

		/// <summary>
		/// <para>설명 : 문자 메시지 길이 반환</para>
		/// <para>DATE : 2017-10-08</para>
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		public static int GetContentLength(string msg)
		{
			if (string.IsNullOrEmpty(msg))
				return 0;

			// Korean characters count 2 bytes each and ASCII characters 1 byte, which matches the
			// SMS length limit.
			return Encoding.GetEncoding("euc-kr").GetByteCount(msg);
		}
	}
	#endregion
}
