using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalneVia
{
    /// <summary>
    /// 이 PC 의 정보 (OS, 컴퓨터명, IP, MAC, 디스크 시리얼) 를 구하는 함수모음
    /// </summary>
    public static class MyPC
    {
        /// <summary>
        /// 윈도우 종류. 값의 크기가 OS 의 신구 순서이다 (80 미만 = 윈도우XP 이하).
        /// </summary>
        public enum OsKind : int
        {
            Unknown = 0,
            Win2000 = 50,
            WinXP = 60,
            Win2003 = 70,
            WinVista = 80,
            Win7 = 90,
            Win8 = 100,
            Win81 = 110,
            Win10 = 120,
            Win11 = 130
        }

        /// <summary>
        /// 외부(공인) IP 를 알려주는 웹페이지. 요청한 곳의 IP 를 본문으로 돌려준다.
        /// </summary>
        const string EXTERNAL_IP_URL = "http://vendor.example/myip.php";

        /// <summary>
        /// 현재 윈도우 종류
        /// </summary>
        public static OsKind GetOS()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return OsKind.Unknown;

            Version v = Environment.OSVersion.Version;

            if (v.Major >= 10)
                return v.Build >= 22000 ? OsKind.Win11 : OsKind.Win10;
            if (v.Major == 6)
            {
                switch (v.Minor)
                {
                    case 0: return OsKind.WinVista;
                    case 1: return OsKind.Win7;
                    case 2: return OsKind.Win8;
                    default: return OsKind.Win81;
                }
            }
            if (v.Major == 5)
            {
                switch (v.Minor)
                {
                    case 0: return OsKind.Win2000;
                    case 1: return OsKind.WinXP;
                    default: return OsKind.Win2003;
                }
            }
            return OsKind.Unknown;
        }

        /// <summary>
        /// 윈도우 종류의 표시이름
        /// </summary>
        public static string GetOSName(OsKind _os)
        {
            switch (_os)
            {
                case OsKind.Win2000: return "Windows 2000";
                case OsKind.WinXP: return "Windows XP";
                case OsKind.Win2003: return "Windows Server 2003";
                case OsKind.WinVista: return "Windows Vista";
                case OsKind.Win7: return "Windows 7";
                case OsKind.Win8: return "Windows 8";
                case OsKind.Win81: return "Windows 8.1";
                case OsKind.Win10: return "Windows 10";
                case OsKind.Win11: return "Windows 11";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// 64비트 OS 인가?
        /// </summary>
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// 컴퓨터 이름
        /// </summary>
        public static string GetMyComputerName()
        {
            return Environment.MachineName;
        }

        // 동작중인 (루프백이 아닌) 네트워크 어댑터의 MAC 주소들 (예: 001122AABBCC)
        static List<string> GetMacAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                         && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => m != string.Empty)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// 첫번째 네트워크 어댑터의 MAC 주소 (없으면 빈 문자열)
        /// </summary>
        public static string GetMacAddress()
        {
            return GetMacAddresses().FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// 모든 네트워크 어댑터의 MAC 주소를 ',' 로 이은 문자열
        /// </summary>
        public static string GetMacAddressList()
        {
            return string.Join(",", GetMacAddresses());
        }

        /// <summary>
        /// 이 PC 의 (루프백이 아닌) IPv4 주소 (없으면 빈 문자열)
        /// </summary>
        public static string GetLocalIPAddress()
        {
            try
            {
                IPAddress ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                return ip == null ? string.Empty : ip.ToString();
            }
            catch (SocketException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 외부(공인) IP. 알아내지 못하면 빈 문자열.
        /// </summary>
        public static string GetExternalIPAddress()
        {
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) })
                {
                    string result = client.GetStringAsync(EXTERNAL_IP_URL).GetAwaiter().GetResult().Trim();
                    IPAddress ip;
                    return IPAddress.TryParse(result, out ip) ? ip.ToString() : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>
        /// 디스크 볼륨 시리얼 번호 (16진수 문자열). 읽지 못하면 빈 문자열.
        /// </summary>
        /// <param name="_drive">드라이브 (예: "C"). 공백이면 윈도우가 설치된 드라이브</param>
        public static string GetDriveSerialNumber(string _drive)
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return string.Empty;

            string root = string.IsNullOrEmpty(_drive)
                ? Path.GetPathRoot(Environment.SystemDirectory)
                : _drive.TrimEnd(':', '\\') + @":\";

            uint serial, maxLen, flags;
            if (!GetVolumeInformation(root, null, 0, out serial, out maxLen, out flags, null, 0))
                return string.Empty;

            return serial.ToString("X");
        }
    }
}
