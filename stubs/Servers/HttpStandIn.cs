// Stand-in for a web server: an HttpListener on 127.0.0.1 that answers each request from the subclass's routes.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    public abstract class HttpStandIn : IDisposable
    {
        readonly HttpListener m_Listener = new HttpListener();

        protected HttpStandIn(int port)
        {
            Url = "http://127.0.0.1:" + port;
            m_Listener.Prefixes.Add(Url + "/");
            m_Listener.Start();
            Task.Run(Listen);
        }

        public string Url { get; }

        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Respond(context);
            }
        }

        /// <summary>Answers a request: by default, the JSON that Handle computes from its text.</summary>
        protected virtual void Respond(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            int status;
            string answer;
            lock (this)
            {
                (status, answer) = Handle(context.Request, body);
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The status and the body that answer a request.</summary>
        protected abstract (int, string) Handle(HttpListenerRequest request, string body);

        public void Dispose() => m_Listener.Close();
    }
}
