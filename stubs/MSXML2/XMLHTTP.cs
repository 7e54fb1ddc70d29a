// Stand-in for the MSXML2 COM library's XMLHTTP request (Interop.MSXML2): not served by any
// registry here. It sends the request with HttpClient; only the members the e-tax module calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace MSXML2
{
    public interface IXMLHTTPRequest
    {
        void open(string bstrMethod, string bstrUrl, object varAsync, object bstrUser, object bstrPassword);
        void setRequestHeader(string bstrHeader, string bstrValue);
        void send(object varBody);
        string responseText { get; }
    }

    public class XMLHTTP : IXMLHTTPRequest
    {
        private string m_method;
        private string m_url;
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();

        public string responseText { get; private set; }

        /// <summary>
        /// varAsync, bstrUser and bstrPassword are ignored here: send always waits for the reply
        /// and sends no credentials, while MSXML2 returns from send at once when varAsync is true.
        /// </summary>
        public void open(string bstrMethod, string bstrUrl, object varAsync, object bstrUser, object bstrPassword)
        {
            m_method = bstrMethod;
            m_url = bstrUrl;
            m_headers.Clear();
            responseText = null;
        }

        public void setRequestHeader(string bstrHeader, string bstrValue)
        {
            m_headers[bstrHeader] = bstrValue;
        }

        public void send(object varBody)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(new HttpMethod(m_method), m_url))
            {
                string contentType = null;
                foreach (var header in m_headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        contentType = header.Value;
                    else
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                if (varBody != null)
                    request.Content = new StringContent(varBody.ToString(), Encoding.UTF8, contentType ?? "text/plain");

                using (var response = client.Send(request))
                using (var reader = new System.IO.StreamReader(response.Content.ReadAsStream()))
                    responseText = reader.ReadToEnd();
            }
        }
    }
}
