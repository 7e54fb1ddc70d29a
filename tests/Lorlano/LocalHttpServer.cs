/*
 * Runs a one-shot HTTP listener on the loopback address for tests. The constructor binds a port
 * and starts listening, then queues a background task that accepts exactly one request. That task
 * records the request's method, path with query and UTF-8 body, and answers with the given text as
 * JSON. Tests trigger their request and then call WaitServed, so the recorded properties are read
 * only after the task has set them. Dispose closes the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Fenvonix.Tests.Lorlano
{
    /// <summary>
    /// 127.0.0.1 에서 요청 하나에 정해진 답을 주고, 받은 요청을 남긴다.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The background task that serves the one request; it completes after writing the answer,
        /// and WaitServed blocks on it.
        /// </summary>
        private readonly Task serving;

        public int Port { get; }
        public string Method { get; private set; }
        public string PathAndQuery { get; private set; }
        public string Body { get; private set; }

        public LocalHttpServer(string answer, int port = 0)
        {
            // A port of 0 means "pick one": FreePort asks the OS for a free port. Callers that
            // need a fixed port, such as 80, pass it in.
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            // The listener is started before the task is queued, so a request sent right after the
            // constructor returns finds the prefix already registered.
            listener.Start();
            serving = Task.Run(() =>
            {
                // GetContext blocks the pool thread until the first request arrives; only that one
                // request is handled.
                HttpListenerContext ctx = listener.GetContext();
                Method = ctx.Request.HttpMethod;
                PathAndQuery = ctx.Request.Url.PathAndQuery;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    Body = reader.ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "application/json;charset=UTF-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            });
        }

        /// <summary>요청을 다 받을 때까지 기다린다.</summary>
        public void WaitServed()
        {
            // Waiting on the task makes the values it wrote visible to the caller. After 10
            // seconds without a completed request, the test fails with the given message.
            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)), "no request came");
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is stopped again so
            // HttpListener can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
