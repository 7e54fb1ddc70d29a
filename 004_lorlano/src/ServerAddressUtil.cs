/*
 * Keeps a local JSON file of server addresses in step with a remote checker and reads it back as
 * typed objects. UpdateSettingFile reads the version from the local file and calls the checker URL
 * from the settings with that version and an optional user. If the response reports success, it
 * writes the response's data section over the file; any failure returns false. LoadServerData then
 * deserialises the file into ServerDataInfo, and falls back to an empty instance with version
 * "0.0" when the file is missing or unreadable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace lorlano
{
    /// <summary>
    /// One named server with a main host and two backup hosts; each defaults to an empty string
    /// when the JSON leaves the field out.
    /// </summary>
    public class ServerInfo
    {
        public string name { get; set; } = String.Empty;
        public string host { get; set; } = String.Empty;
        public string host_back { get; set; } = String.Empty;
        public string host_back2 { get; set; } = String.Empty;
    }

    public class ServerDataInfo
    {
        public string ver { get; set; }
        public List<ServerInfo> servers { get; set; }

        /// <summary>
        /// Defaults match the fallback used when no file can be read: version "0.0" and an empty
        /// server list.
        /// </summary>
        public ServerDataInfo()
        {
            ver = "0.0";
            servers = new List<ServerInfo>();
        }
        public ServerInfo GetServerByName(string _name)
        {
            // Returns the first server whose name matches exactly, or null when none does.
            return this.servers.FirstOrDefault(s => s.name == _name);
        }
    }

    public static class ServerAddressUtil
    {
        private static String phpUrl { get { return Properties.Settings.Default.ServerAddressCheckerUrl; } }
        private const String jsonFileName = @"server_address_setting.json";
        /// <summary>
        /// Used for the checker's response so that null values and unknown members are skipped
        /// during parsing.
        /// </summary>
        private static JsonSerializerSettings jsonSerializerSetting;

        static ServerAddressUtil()
        {
            jsonSerializerSetting = new JsonSerializerSettings();
            jsonSerializerSetting.NullValueHandling = NullValueHandling.Ignore;
            jsonSerializerSetting.MissingMemberHandling = MissingMemberHandling.Ignore;
        }

        public static bool UpdateSettingFile(string _user = "")
        {

            //현재버전정보가져오기
            string currentVer = string.Empty;
            // The file sits next to the executable; an existing file that cannot be read or parsed
            // stops the update with false instead of downloading a new one.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, jsonFileName);
            if (File.Exists(path))
            {
                try
                {
                    dynamic currentJsonData = JsonConvert.DeserializeObject(File.ReadAllText(path, Encoding.UTF8));
                    currentVer = currentJsonData.ver;
                }
                catch
                {
                    return false;
                }
            }//end of if(file.exist(path))


            //url 버전체크
            var url = string.Empty;
            // The query is built by hand: version 1.2 and user abc give "?ver=1.2&user=abc"; with
            // no local version only "?user=abc" is added.
            if (!String.IsNullOrEmpty(currentVer))
            {
                url = phpUrl + "?" + "ver=" + currentVer;
            }
            else
            {
                url = phpUrl;
            }//end of if ; else

            if (!String.IsNullOrEmpty(_user))
            {
                url = url + (String.IsNullOrEmpty(currentVer) ? "?" : "&") + "user=" + _user;
            }

            try
            {
                UriBuilder uriBuilder = new UriBuilder(url);
                // Scheme and port are forced to http and 80, whatever the configured URL says.
                uriBuilder.Scheme = "http";
                uriBuilder.Port = 80;

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri.ToString());
                // A 3000 ms timeout keeps an unreachable checker from stalling the caller for
                // long; the exception it throws ends in the catch and returns false.
                httpWebRequest.Timeout = 3000;
                httpWebRequest.Method = "GET";
                httpWebRequest.ContentType = "application/json;charset=UTF-8";

                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (var responseStream = httpWebResponse.GetResponseStream())
                        {
                            System.Text.Encoding textEncoding = System.Text.Encoding.GetEncoding("utf-8");
                            using (var streamReader = new System.IO.StreamReader(responseStream, textEncoding))
                            {
                                dynamic jsonData = JsonConvert.DeserializeObject(streamReader.ReadToEnd(), jsonSerializerSetting);

                                // Only the response's data member is saved, indented; its ver is
                                // what the next call reads and sends back.
                                if (jsonData.success == true)
                                {
                                    string jsonDataFormat = JsonConvert.SerializeObject(jsonData.data, Newtonsoft.Json.Formatting.Indented);
                                    File.WriteAllText(path, jsonDataFormat, Encoding.UTF8);
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }//end of if ; else                                
                            }//end of Stream streamReader
                        }//end of Stream responseStream = httpWebResponse.GetResponseStream()
                    }
                    else
                    {
                        return false;
                    }
                }//end of HttpWebResponse
            }
            catch
            {
                return false;
            }//end of try ~ catch
        }

        public static ServerDataInfo LoadServerData()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, jsonFileName);
                if (!File.Exists(path))
                    return new ServerDataInfo();
                // The file is expected to hold the ver and servers members written by
                // UpdateSettingFile.
                return JsonConvert.DeserializeObject<ServerDataInfo>(File.ReadAllText(path, Encoding.UTF8));
            }
            catch
            {
                return new ServerDataInfo();
            }
        }
    }
}
