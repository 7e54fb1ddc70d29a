/*
 * Fetches server address settings from the configured checker URL over HTTP and saves the returned
 * data as a JSON file beside the executable. The request carries the version found in that file
 * and an optional user name. LoadServerData reads the same file into a ServerDataInfo, so calling
 * UpdateSettingFile first lets the load see fresh data. Both methods report failure through their
 * return value instead of throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Fenvonix.Modules
{
    public static class ServerAddressUtil
    {
        private static string phpUrl { get { return Properties.Settings.Default.ServerAddressCheckerUrl; } }
        private const string jsonFileName = "server_address_setting.json";

        /// <summary>
        /// Used only to parse the server response, where null values and unknown members are
        /// ignored; the local file is parsed with default settings.
        /// </summary>
        private static JsonSerializerSettings jsonSerializerSetting;

        static ServerAddressUtil()
        {
            jsonSerializerSetting = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };
        }

        /// <summary>
        /// 서버주소 설정 파일 업데이트
        /// </summary>
        /// <param name="_user">공장명</param>
        /// <returns>업데이트 결과(성공:true,실패:false)</returns>
        public static bool UpdateSettingFile(string _user = "")
        {
            // 현재 파일 버전 확인
            string fileVersion = string.Empty;
            string serverAddressSettingFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, jsonFileName);
            // With no file, the version stays empty and the request omits ver. An existing file
            // that cannot be read or parsed makes the method return false before any network call.
            if (File.Exists(serverAddressSettingFilePath))
            {
                try
                {
                    dynamic file = JsonConvert.DeserializeObject(File.ReadAllText(serverAddressSettingFilePath, Encoding.UTF8));
                    // A missing ver property yields null, which the empty checks below treat like
                    // no version.
                    fileVersion = file.ver;
                }
                catch
                {
                    return false;
                }
            }

            // The user separator depends on whether ver was added. Version "3" with user "A" gives
            // ?ver=3&user=A, while no version with user "A" gives ?user=A.
            string requestUrl = string.IsNullOrEmpty(fileVersion) ? phpUrl : phpUrl + "?ver=" + fileVersion;
            if(!string.IsNullOrEmpty(_user))
            {
                requestUrl += string.IsNullOrEmpty(fileVersion) ? "?user=" + _user : "&user=" + _user;
            }

            // 업데이트 체크
            try
            {
                // UriBuilder replaces the scheme and port of the configured URL, so the request
                // goes to plain HTTP on port 80 whatever the setting holds.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(requestUrl) { Port = 80, Scheme = "http" }.Uri.ToString());
                request.Timeout = 3000; // 3초
                request.Method = "GET";
                request.ContentType = "application/json;charset=UTF-8";

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse throws for error statuses, which lands in the catch below;
                    // success codes other than 200 fall through to the false return.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // 받아온 데이터 가공
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            Encoding encoding = Encoding.GetEncoding("utf-8");
                            using (StreamReader responseStreamReader = new StreamReader(responseStream, encoding))
                            {
                                dynamic responseData = JsonConvert.DeserializeObject(responseStreamReader.ReadToEnd(), jsonSerializerSetting);
                                // Only the data member of a response whose success is true is
                                // written, indented, replacing the whole file; otherwise the file
                                // is not touched.
                                if (responseData.success == true)
                                {
                                    string serializedData = JsonConvert.SerializeObject(responseData.data, Formatting.Indented);
                                    File.WriteAllText(serverAddressSettingFilePath, serializedData, Encoding.UTF8);
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 서버정보 읽기
        /// </summary>
        /// <returns>서버정보</returns>
        public static ServerDataInfo LoadServerData()
        {
            try
            {
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, jsonFileName);
                // A missing file, or any read or parse error, yields a newly constructed
                // ServerDataInfo so callers get default values rather than an exception.
                if (!File.Exists(filePath))
                {
                    return new ServerDataInfo();
                }

                return JsonConvert.DeserializeObject<ServerDataInfo>(File.ReadAllText(filePath, Encoding.UTF8));
            }
            catch
            {
                return new ServerDataInfo();
            }
        }
    }
}
